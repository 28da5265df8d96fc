/*
 * Arrangement of a photo book: a fixed id and type, a title and cover image that can be replaced,
 * and the list of posts it contains.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PhotoBookLayout
	{
		public PhotoBookLayout(Guid id, PhotoBookType photoBookType, string title, PhotoBookImage coverImage, List<PhotoBookPost> posts)
		{
			Id = id;
			PhotoBookType = photoBookType;
			Title = title;
			CoverImage = coverImage;
			// Null becomes an empty list, so callers can add posts without a null check.
			Posts = posts ?? new List<PhotoBookPost>();
		}

		public Guid Id { get; }

		public PhotoBookType PhotoBookType { get; }

		public string Title { get; set; }

		public PhotoBookImage CoverImage { get; set; }

		public List<PhotoBookPost> Posts { get; }
	}
}
