/*
 * Base reply type that holds a status with an error code, and the registration reply that adds a
 * device identifier and a URL.
 */
namespace Torronex.Mobile.Core.Sync
{
    public class ResponseStatus
    {
        public string ErrorCode { get; set; }
    }

    public class Response
    {
        public ResponseStatus ResponseStatus { get; set; }
    }

    public class RegisterResponse: Response
    {
        public string DeviceId { get; set; }
        public string Url { get; set; }
    }
}
