/*
 * Request to send one log event identified by PIN, with GPS text and image bytes added to the
 * inherited DeviceId.
 */
using System;

namespace Torronex.Mobile.Core.Sync
{
    public class AddLogRequest :Request
    {
        public string PIN { get; set; }
        public string EventCode { get; set; }
        public DateTime LogDateTime { get; set; }

        public string GPS { get; set; }

        public byte[] image { get; set; }
    }

}
