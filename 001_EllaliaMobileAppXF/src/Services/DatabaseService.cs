/*
 * Wraps one SQLite connection to a file in the app's local data folder. The connection is opened
 * on first use, and every operation holds one lock. InitDataService creates the tables the app
 * caches. Services read and replace those tables through the generic methods, and a replacement
 * usually runs inside RunInTransaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Ellalia.Mobile.AppXF.Models;
using SQLite;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// The app's local SQLite database, kept in a file of the app's data folder.
    /// </summary>
    public class DatabaseService : IDatabaseService
    {
        private const string DatabaseFileName = "ellalia.db3";

        /// <summary>
        /// Guards both the lazy connection creation and every use of the connection, so only one
        /// thread touches it at a time.
        /// </summary>
        private readonly object _lock = new object();
        private SQLiteConnection _connection;

        private SQLiteConnection Connection
        {
            get
            {
                lock (_lock)
                {
                    // The connection is created only once, on the first access, and later accesses
                    // return the same instance.
                    if (_connection == null)
                    {
                        var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        // Creates the folder if it is missing. The database file cannot be created
                        // without it.
                        Directory.CreateDirectory(folder);
                        _connection = new SQLiteConnection(Path.Combine(folder, DatabaseFileName));
                    }
                    return _connection;
                }
            }
        }

        /// <summary>
        /// Creates each of the five tables if it is missing. This must run before reads, because
        /// SQLite fails on a table that was never created.
        /// </summary>
        public void InitDataService()
        {
            lock (_lock)
            {
                Connection.CreateTable<VELLELORCountry>();
                Connection.CreateTable<VELLELORLanguage>();
                Connection.CreateTable<VELLELORCategory>();
                Connection.CreateTable<UserSetting>();
                Connection.CreateTable<InvoiceSeriesData>();
            }
        }

        public List<T> GetAll<T>() where T : new()
        {
            lock (_lock) return Connection.Table<T>().ToList();
        }

        public T GetFirstOrDefault<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            lock (_lock) return Connection.Table<T>().Where(predicate).FirstOrDefault();
        }

        public T GetLastOrDefault<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            // Loads every matching row into a list and takes the last one, in the order the table
            // returns them. It returns the default when nothing matches.
            lock (_lock) return Connection.Table<T>().Where(predicate).ToList().LastOrDefault();
        }

        public int Count<T>() where T : new()
        {
            lock (_lock) return Connection.Table<T>().Count();
        }

        /// <summary>
        /// Returns the number of rows sqlite-net reports as added.
        /// </summary>
        public int Insert<T>(T item)
        {
            lock (_lock) return Connection.Insert(item);
        }

        public int Update<T>(T item)
        {
            lock (_lock) return Connection.Update(item);
        }

        /// <summary>
        /// Dropping the table discards all its rows, so callers insert the replacement rows
        /// afterwards, as CategoryService and CountryService do within a transaction.
        /// </summary>
        public void RecreateTable<T>() where T : new()
        {
            lock (_lock)
            {
                Connection.DropTable<T>();
                Connection.CreateTable<T>();
            }
        }

        /// <summary>
        /// The lock is held for the whole action. The action's own calls to this service take the
        /// same lock again, which C# locks allow on the same thread, while other threads wait until
        /// the transaction ends. An exception rolls the transaction back and is rethrown.
        /// </summary>
        public void RunInTransaction(Action action)
        {
            lock (_lock) Connection.RunInTransaction(action);
        }
    }
}
