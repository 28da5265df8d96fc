/*
 * Singleton store of photo book details. PhotoBookAdded events add or replace items, and
 * SynchroniseAll replaces the whole state with what the photo book service returns. State is saved
 * after each change the store observes.
 */
using System;
using System.Threading.Tasks;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;
using System.Reactive.Linq;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.State.PhotoBooks.Events;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.PhotoBooks
{
    public class PhotoBookStore : Store<PhotoBookDetail>
    {
        private readonly IPhotoBookService _photoBookService;

        private PhotoBookStore() : base()
        {
            _photoBookService = new PhotoBookService();
            
            // Each emission of the store's own observable triggers SaveState, so changes made by
            // On or SynchroniseAll are persisted without callers saving them.
            ObservableExtensions.Subscribe(this.Observe(), async p =>
            {
                await SaveState();
            });
        }

        private static readonly PhotoBookStore _instance = new PhotoBookStore();

        public static Task<PhotoBookStore> Instance => GetInitialisedInstance(_instance);

        /// <summary>
        /// An event whose PhotoBook is null is ignored; otherwise an item with the same identity is
        /// replaced rather than duplicated.
        /// </summary>
        public void On(PhotoBookAdded ev)
        {
            if (ev.PhotoBook != null)
            {
                AddOrReplaceItem(ev.PhotoBook);
            }
        }
        
        public override async Task SynchroniseAll()
        {
            var photoBooks = await _photoBookService.GetPhotoBooks();
            // A null or empty result from the service leaves the current state as it is rather
            // than clearing it.
            if (photoBooks?.Count > 0)
            {
                await SetState(photoBooks);
            }
        }
    }
}
