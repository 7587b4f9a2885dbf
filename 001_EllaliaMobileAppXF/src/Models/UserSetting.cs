/*
 * sqlite-net row that holds a setting Value as text, tagged by a numeric AccountNumber and a
 * SettingType, with an auto-incremented Id.
 */
using SQLite;

namespace Ellalia.Mobile.AppXF.Models
{
    public class UserSetting
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public double AccountNumber { get; set; }

        public int SettingType { get; set; }

        public string Value { get; set; }
    }
}
