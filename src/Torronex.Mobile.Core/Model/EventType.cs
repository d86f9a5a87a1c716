/*
 * Stored kind of log event with an explicit Id; App inserts IN as 1 and OUT as 2.
 */
using Cirrious.MvvmCross.Community.Plugins.Sqlite;

namespace Torronex.Mobile.Core.Model
{
    public class EventType
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }

}
