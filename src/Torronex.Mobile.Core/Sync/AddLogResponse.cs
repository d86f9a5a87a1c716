/*
 * Reply to an add-log request that adds a server identifier to the shared status.
 */
namespace Torronex.Mobile.Core.Sync
{
    public class AddLogResponse : Response
    {
        public string ServerId { get; set; }
    }
}
