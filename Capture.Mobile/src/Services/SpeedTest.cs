/*
 * Times one GET of the configured speed-test URL and stores the elapsed seconds and an estimated
 * rate in SpeedInfo.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Extensions;

namespace Capture.Mobile.Services
{
    public class SpeedTest
    {
        public SpeedInfo SpeedInfo;

        public async Task StartTest()
        {
            var url = TypedAppConfig.Current.SpeedTestUrl;
            using (var client = new DefaultHttpClient())
            {
                var fileSizeInBytes = (double)1048576;
                double starttime = Environment.TickCount;
                await client.GetAsync(url, HttpMethod.Get);
                double endTime = Environment.TickCount;
                // The file is assumed to be 1 MiB and TickCount counts milliseconds; for example,
                // 2000 ms gives TimeTaken 2 and SpeedInKb round(1048576 / 2 / 1024) = 512.
                SpeedInfo.TimeTaken = Math.Floor(endTime - starttime) / 1000;
                SpeedInfo.SpeedInKb = Math.Round(fileSizeInBytes / SpeedInfo.TimeTaken / 1024);
            }
        }
    }
}
