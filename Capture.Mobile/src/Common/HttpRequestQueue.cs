/*
 * Declares a public class whose only member is an empty constructor.
 */
namespace Capture.Mobile.Common {
    public class HttpRequestQueue {
        public HttpRequestQueue() {
        }
    }
}
