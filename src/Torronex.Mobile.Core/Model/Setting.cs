using Cirrious.MvvmCross.Community.Plugins.Sqlite;

namespace Torronex.Mobile.Core.Model
{
    public class Setting
    {
        /// <summary>
        /// SQLite generates Id, and Name has no unique constraint, so names can repeat.
        /// </summary>
        [AutoIncrement]
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
