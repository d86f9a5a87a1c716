/*
 * Base class for the sync requests that gives each one a DeviceId.
 */
namespace Torronex.Mobile.Core.Sync
{
    public class Request
    {
        public string DeviceId { get; set; }
    }
}
