/*
 * Event announcing a photo book, keyed by the book's own Id, with a flag saying whether the
 * addition should also be pushed to the server.
 */
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.PhotoBooks.Events
{
    public class PhotoBookAdded : Event
    {
        public readonly PhotoBookDetail PhotoBook;
        public readonly bool PushToServer;

        public PhotoBookAdded(PhotoBookDetail photoBook, bool pushToServer)
        {
            Id = photoBook.Id;
            PhotoBook = photoBook;
            PushToServer = pushToServer;
        }
    }
}
