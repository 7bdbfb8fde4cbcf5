/*
 * Transfer form of a video record. Every field matches a DBYTVideo property by name and type, and
 * DBYTVideo.FromDTO copies each one across directly.
 */
using System;

namespace telrizo.FOMO.Core.DTO
{
	public class YTVideoData
	{
		public string Id { get; set; }
		public string Author { get; set; }
		public DateTime UploadDate { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Thumb_LowRes { get; set; }
		public string Thumb_MediumRes { get; set; }
		public string Thumb_HighRes { get; set; }
		public string Thumb_StandardRes { get; set; }
		public string Thumb_MaxRes { get; set; }
		public double Duration { get; set; }
		public string Keywords { get; set; }
		public long ViewCount { get; set; }
		public long LikeCount { get; set; }
		public long DislikeCount { get; set; }
		public double AverageRating { get; set; }
	}
}
