// Stand-in for the Torronex server SDK's model (Torronex.API.Model, Torronex.API.Requests).
using System;

namespace Torronex.API.Model
{
    public enum PersonStatus
    {
        Visible,
        Hidden,
    }

    public class Person
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PIN { get; set; }
        /// <summary>The image id of the person's photo.</summary>
        public string Photo { get; set; }
        public byte[] ImageData { get; set; }
        public PersonStatus Status { get; set; }
    }

    public class LogEvent
    {
        public string EventType { get; set; }
        public string EmployeeIdentifier { get; set; }
        public DateTime LogDateTime { get; set; }
        public string GPS { get; set; }
        public byte[] Image { get; set; }
    }
}

namespace Torronex.API.Requests
{
    public enum DeviceType
    {
        Android,
    }
}
