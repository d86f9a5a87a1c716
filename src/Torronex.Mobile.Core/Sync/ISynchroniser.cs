/*
 * Contract for a synchroniser that is started and stopped explicitly and raises OnUpdate;
 * DeviceType holds one value.
 */
namespace Torronex.Mobile.Core.Sync
{
    public enum DeviceType
    {
        Moblle,
    }

    public delegate void UpdateEvent();

    public interface ISynchroniser
    {
        void Start();
        void Stop();

        event UpdateEvent OnUpdate;
    }
}
