using System;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// Represents the event to delete an item from the store.
    /// </summary>
    public class DeleteItemFromStoreEvent : Event
    {
        public DeleteItemFromStoreEvent(Guid id)
        {
            // The event Id carries the identifier of the stored item to delete.
            Id = id;
        }
    }
}
