/*
 * Carries a string payload together with a success flag, both freely settable.
 */
namespace Capture.Mobile.Services.LocalModels
{
    public class BaseResponse
    {
        public string Data { get; set; }
        public bool Success { get; set; }
    }
}
