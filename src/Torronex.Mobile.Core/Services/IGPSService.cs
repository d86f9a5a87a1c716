/*
 * Contract for GPS capture: Start begins it, Stop returns the Location, and HasLocation and
 * OnComplete report progress.
 */
using System;

namespace Torronex.Mobile.Core.Services
{
    public interface IGPSService
    {
        void Start();
        Location Stop();
        bool HasLocation { get; }
        event EventHandler OnComplete;
    }
}
