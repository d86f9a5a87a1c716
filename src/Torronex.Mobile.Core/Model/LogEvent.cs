/*
 * Local table row for one logged event with an auto-incremented key; photo and GPS are kept as
 * text alongside the event code and an OnServer flag.
 */
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using System;

namespace Torronex.Mobile.Core.Model
{
    public class LogEvent
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public int PersonId { get; set; }
        public DateTime LogDateTime { get; set; }
        public string EventCode { get; set; }
        public bool OnServer { get; set; }
        public string DeviceId { get; set; }
        public string Photo { get; set; }
        public string GPS { get; set; }
        }

}
