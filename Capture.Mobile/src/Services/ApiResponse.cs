/*
 * Wraps the outcome of an operation as a success flag plus a message, with two factories that fix
 * the flag.
 */
namespace Capture.Mobile.Services
{
    public class ApiResponse
    {
        public readonly bool Success;
        public readonly string Message;
        public ApiResponse(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public static ApiResponse SuccessResponse()
        {
            // Success responses carry a null Message; only error responses set one.
            return new ApiResponse(true, null);
        }

        public static ApiResponse ErrorResponse(string message)
        {
            return new ApiResponse(false, message);
        }
    }
}
