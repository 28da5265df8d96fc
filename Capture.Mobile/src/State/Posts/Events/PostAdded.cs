/*
 * Event announcing a post together with its upload information, keyed by the post's own Id, with a
 * flag saying whether the addition should also be pushed to the server.
 */
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.Shared.ReadModels;

namespace Capture.Mobile.State.Posts.Events
{
    public class PostAdded : Event
    {
        public readonly PostDetailWithUploadInfo Post;
        public readonly bool PushToServer;

        public PostAdded(PostDetailWithUploadInfo post, bool pushToServer)
        {
            Id = post.Id;
            Post = post;
            PushToServer = pushToServer;
        }
    }
}
