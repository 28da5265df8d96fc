/*
 * Hands out a new PostDetailModel for a post id on every call, holding no state of its own.
 */
using Capture.Mobile.Views;
using System;

namespace Capture.Mobile.Services
{
    public class TimelineService : ITimelineService
    {
        public PostDetailModel GetPostDetailModel(Guid postId)
        {
            return new PostDetailModel(postId);
        }
    }
}
