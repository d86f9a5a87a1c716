/*
 * Coordinate pair as a value type; the private Zero returns the default, with both coordinates 0.
 */
namespace Torronex.Mobile.Core.Services
{
    public struct Location
    {
        public double Longitude { get; set; }

        public double Latitude { get; set; }

        private static Location Zero
        {
            get { return new Location(); }
        }
    }
}
