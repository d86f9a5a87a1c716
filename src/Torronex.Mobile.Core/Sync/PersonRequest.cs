/*
 * Request for people that carries only the DeviceId inherited from Request.
 */
namespace Torronex.Mobile.Core.Sync
{
    public class PersonRequest : Request
    {

    }
}
