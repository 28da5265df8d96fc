/*
 * Event carrying the new share-with-proxies setting as a boolean, with the given id set as the
 * event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class PostShareWithProxiesUpdated : Event
    {
        public readonly bool ShareWithProxies;

        public PostShareWithProxiesUpdated(Guid id, bool shareWithProxies)
        {
            Id = id;
            ShareWithProxies = shareWithProxies;
        }
    }
}
