/*
 * Runs connectivity checks against the API's diagnostics endpoints: authentication, a plain GET,
 * POST and PUT round trips, a download speed measurement and an image upload. Each check opens its
 * own DefaultHttpClient, swallows exceptions and reports failure through its return value
 * (Guid.Empty, null, false or a zero SpeedInfo) rather than throwing. The image check needs Init
 * to have run first, because Init writes the generated sample JPEG that UploadFile sends. The
 * upload then takes one path on iOS, through a platform session helper, and another elsewhere,
 * through the HTTP client.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.State;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using SkiaSharp;
using Xamarin.Forms;
using Xamvvm;
using Platform = Plugin.DeviceInfo.Abstractions.Platform;

namespace Capture.Mobile.Services
{
    public class DiagnosticService : IDiagnosticService
    {
        /// <summary>
        /// Returns the Guid sent back by the server, or Guid.Empty when the request throws.
        /// </summary>
        public async Task<Guid> AuthTest()
        {
            var response = Guid.Empty;
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    response = await client.GetAsync<Guid>(TypedAppConfig.Current.BaseApiUrl + "diagnostics/authtest", HttpMethod.Get);
                }
                catch (Exception)
                {
                    //already logged by client.GetAsync
                }
            }

            return response;
        }

        /// <summary>
        /// Any failure in the speed test yields a SpeedInfo with zero speed and zero time instead
        /// of an exception.
        /// </summary>
        public async Task<SpeedInfo> DownloadSpeed()
        {
            var speedTest = new SpeedTest();

            try
            {
                await speedTest.StartTest();
            }
            catch (Exception e)
            {
                return new SpeedInfo { SpeedInKb = 0, TimeTaken = 0 };
            }

            return speedTest.SpeedInfo;
        }

        /// <summary>
        /// Returns the organisation summary from the test endpoint, or null when the request
        /// throws.
        /// </summary>
        public async Task<OrganisationSummary> Get()
        {
            OrganisationSummary response = null;
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "diagnostics/test";
                    response = await client.GetAsync<OrganisationSummary>(url, HttpMethod.Get, new Dictionary<string, string>());
                }
                catch (Exception)
                {
                    //already logged by client.GetAsync
                }
            }

            return response;
        }

        /// <summary>
        /// Static fields are resolved once per app domain, so the image helper must be registered
        /// with DependencyService before this class is first used.
        /// </summary>
        readonly static IImageHelper _imageHelper = DependencyService.Get<IImageHelper>();
        /// <summary>
        /// The sample image always lives at the same path under the images base directory, so Init
        /// and UploadFile refer to the same file.
        /// </summary>
        readonly static string _fileToUpload = _imageHelper.GetImagesBaseDirectory() + "/sample.jpg";

        /// <summary>
        /// Returns true only when UploadFile completes without throwing; any exception gives false.
        /// </summary>
        public async Task<bool> ImageTest()
        {
            //upload then download the test image
            try
            {
                await UploadFile();

                return true;
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// Generates and saves the sample image only when it is not already on disk, so repeated
        /// calls reuse the existing file.
        /// </summary>
        public async Task Init()
        {
            if (!_imageHelper.CheckFileExists(_fileToUpload))
                await _imageHelper.SaveImage(GenerateImage(), _fileToUpload);
        }

        /// <summary>
        /// Draws a 1920x1080 white canvas with ten filled circles centred at (960, 540), radii 500
        /// down to 50 in steps of 50, and returns it as JPEG bytes at quality 90.
        /// </summary>
        private byte[] GenerateImage()
        {
            var width = 1920;
            var height = 1080;

            // create the surface
            var imageInfo = new SKBitmap(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul).Info;
            var surface = SKSurface.Create(imageInfo);
            var canvas = surface.Canvas;

            canvas.Clear(SKColors.White);

            var paint = new SKPaint
            {
                StrokeWidth = 3,
                IsAntialias = true,
            };

            // Circles are drawn largest first, so each smaller one paints over the centre of the
            // last, leaving rings 50 px wide (500 to 450 red, 450 to 400 orange-red, and so on,
            // with a solid violet disc of radius 50).
            paint.Color = SKColors.Red;
            canvas.DrawCircle(960, 540, 500, paint);
            paint.Color = SKColors.OrangeRed;
            canvas.DrawCircle(960, 540, 450, paint);
            paint.Color = SKColors.Orange;
            canvas.DrawCircle(960, 540, 400, paint);
            paint.Color = SKColors.Yellow;
            canvas.DrawCircle(960, 540, 350, paint);
            paint.Color = SKColors.GreenYellow;
            canvas.DrawCircle(960, 540, 300, paint);
            paint.Color = SKColors.Green;
            canvas.DrawCircle(960, 540, 250, paint);
            paint.Color = SKColors.Turquoise;
            canvas.DrawCircle(960, 540, 200, paint);
            paint.Color = SKColors.Blue;
            canvas.DrawCircle(960, 540, 150, paint);
            paint.Color = SKColors.Indigo;
            canvas.DrawCircle(960, 540, 100, paint);
            paint.Color = SKColors.Violet;
            canvas.DrawCircle(960, 540, 50, paint);

            // Snapshot, encode and copy into a memory stream produce the byte array that Init
            // saves to disk.
            var image = surface.Snapshot();
            var data = image.Encode(SKEncodedImageFormat.Jpeg, 90);
            var stream = new System.IO.MemoryStream();
            data.SaveTo(stream);

            return stream.ToArray();
        }

        /// <summary>
        /// Builds a RestTaskInfo directly instead of queueing it through AddRestTask. The URL
        /// template has two placeholders, filled from a fresh item id and a fresh dependent id.
        /// </summary>
        private async Task UploadFile()
        {
            using (var client = new DefaultHttpClient())
            {
                var filePaths = new List<string> { _fileToUpload };

                //create dependent task to get image
                var url = TypedAppConfig.Current.BaseApiUrl + "diagnostics/imagetest/{0}/{1}";
                var itemId = Guid.NewGuid();
                var dependentId = Guid.NewGuid();
                // The task itself is created with an empty file list; the real path list is passed
                // separately to the upload calls below.
                var task = new RestTaskInfo(DeviceSettings.Instance.UserId, url, HttpMethod.Post, itemId,  isUpload: true, filePaths: new List<string>(), urlParameters: new[] { itemId.ToString(), dependentId.ToString() });
                // iOS hands the upload to a platform session helper; other platforms upload
                // through the HTTP client.
                if (CrossDeviceInfo.Current.Platform == Platform.iOS)
                {
                    var sessionHelper = DependencyService.Get<ISessionHelper>();
                    // Builds the final request address from the template and task.Values for the
                    // session helper, which receives the address rather than the template.
                    var args = HttpClientExtensions.AddUrlParameters(url, task.Values);

                    var sessionTaskId = sessionHelper.UploadFileAsync(task, args, filePaths);

                    // The upload is registered with the processor under the session task id
                    // returned by the helper; this branch awaits nothing.
                    RestTaskProcessor.Instance.StartUpload(task.Id, sessionTaskId);
                }
                else
                {
                    // No platform session exists here, so a random GUID string serves as the
                    // session id registered before the upload starts.
                    var fileSessionId = Guid.NewGuid().ToString();
                    RestTaskProcessor.Instance.StartUpload(task.Id, fileSessionId);

                    await client.UploadFilesAsync<string>(task, url, filePaths, task.Values);
                }
            }
        }

        /// <summary>
        /// Returns true only when the request completes without throwing.
        /// </summary>
        public async Task<bool> PostTest(Guid postId)
        {
            var success = false;
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // GetAsync takes the HTTP method as an argument, so this issues a POST, with
                    // postId supplied for the {0} placeholder.
                    await client.GetAsync(TypedAppConfig.Current.BaseApiUrl + "diagnostics/posttest/{0}", HttpMethod.Post, postId.ToString());
                    success = true;
                }
                catch (Exception)
                {
                    //already logged by client.GetAsync
                }
            }

            return success;
        }

        /// <summary>
        /// Same pattern as PostTest, but the request is sent as a PUT to the put-test endpoint.
        /// </summary>
        public async Task<bool> PutTest(Guid postId)
        {
            var success = false;
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    await client.GetAsync(TypedAppConfig.Current.BaseApiUrl + "diagnostics/puttest/{0}", HttpMethod.Put, postId.ToString());
                    success = true;
                }
                catch (Exception)
                {
                    //already logged by client.GetAsync
                }
            }

            return success;
        }

        /// <summary>
        /// Plain GET to the hello endpoint; true when no exception is thrown.
        /// </summary>
        public async Task<bool> RequestHello()
        {
            var success = false;
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    await client.GetAsync(TypedAppConfig.Current.BaseApiUrl + "diagnostics/sayhello", HttpMethod.Get);
                    success = true;
                }
                catch (Exception)
                {
                    //already logged by client.GetAsync
                }
            }

            return success;
        }
    }
}
