/*
 * Contract for a biometric check of a Person: Start begins it and OnCompleted reports the boolean
 * outcome.
 */
using Torronex.Mobile.Core.Model;

namespace Torronex.Mobile.Core.Services
{
    public delegate void Finished(bool result);

    public interface IBiometricService
    {
        bool IsSupported { get; }
        string BiometricType { get; }
        void Start(Person person);
        event Finished OnCompleted;
    }
}
