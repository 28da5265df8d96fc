/*
 * Pairs a post id with a date for that post.
 */
using System;
namespace Capture.Mobile.Shared.ReadModels
{
	public class PostAvailability
	{
		public Guid PostId { get; set;}
		public DateTime PostDate { get; set; }
	}
}
