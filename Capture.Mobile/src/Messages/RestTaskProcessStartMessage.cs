/*
 * A message class with no data; its type alone identifies the notification.
 */
namespace Capture.Mobile.Messages
{
    public class RestTaskProcessStartMessage
    {
        public RestTaskProcessStartMessage()
        {
        }
    }
}
