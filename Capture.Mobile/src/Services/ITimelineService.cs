/*
 * Declares a synchronous lookup that returns a post detail view model for a post id.
 */
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Views;
using System;

namespace Capture.Mobile.Services
{
	public interface ITimelineService
	{
		PostDetailModel GetPostDetailModel(Guid postId);
	}
}
