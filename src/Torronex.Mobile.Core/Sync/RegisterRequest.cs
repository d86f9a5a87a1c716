/*
 * Registration request that carries credentials, a name and a device type alongside the inherited
 * DeviceId.
 */
namespace Torronex.Mobile.Core.Sync
{
    public class RegisterRequest : Request
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public DeviceType DeviceType { get; set; }
    }
}
