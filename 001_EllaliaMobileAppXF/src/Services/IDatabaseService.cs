/*
 * Generic access to the local SQLite cache, with reads, writes, table replacement and
 * transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// The app's local database of cached rows.
    /// </summary>
    public interface IDatabaseService
    {
        /// <summary>
        /// Creates the tables, and it must run before the other methods use them.
        /// </summary>
        void InitDataService();

        List<T> GetAll<T>() where T : new();

        T GetFirstOrDefault<T>(Expression<Func<T, bool>> predicate) where T : new();

        T GetLastOrDefault<T>(Expression<Func<T, bool>> predicate) where T : new();

        int Count<T>() where T : new();

        int Insert<T>(T item);

        int Update<T>(T item);

        void RecreateTable<T>() where T : new();

        /// <summary>
        /// Runs the action as one transaction, so replacing a table and inserting its rows succeed
        /// or roll back together.
        /// </summary>
        void RunInTransaction(Action action);
    }
}
