/*
 * Holds a time taken and a speed in kilobytes, both as doubles.
 */
using Plugin.Connectivity;

namespace Capture.Mobile.Services
{
    public struct SpeedInfo
    {
        public double TimeTaken;
        public double SpeedInKb;
    }
}
