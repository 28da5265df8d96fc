/*
 * One post in a photo book: fixed id and dates, a title and notes that each carry their own
 * display flag as PhotoBookText, the images shown with it and a favourite mark, while the post's
 * own display flag sits in the DisplayItem base.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PhotoBookPost : DisplayItem
	{
		public PhotoBookPost(
			Guid postId,
			DateTime dateCreated,
			DateTime dateRecorded,
			PhotoBookText title,
			PhotoBookText notes,
			List<PhotoBookImage> images,
			bool isFavourite,
			bool display)
			: base(display)
		{
			PostId = postId;
			DateCreated = dateCreated;
			DateRecorded = dateRecorded;
			Title = title;
			Notes = notes;
			Images = images ?? new List<PhotoBookImage>();
			IsFavourite = isFavourite;
		}

		public Guid PostId { get; }

		public DateTime DateCreated { get; }

		public DateTime DateRecorded { get; }

		public PhotoBookText Title { get; set; }

		public PhotoBookText Notes { get; set; }

		public List<PhotoBookImage> Images { get; }

		public bool IsFavourite { get; set; }
	}
}
