using System;

namespace telrizo.FOMO.DTO
{
	/// <summary>
	/// Mirrored by DBNewsCate.
	/// </summary>
	public class NewsCateData
	{
		public int TermId { get; set; }
		public int ParentId { get; set; }
		public string SafeName { get; set; }
		public string Slug { get; set; }
		public string Description { get; set; }
	}

	public class NewsCateLinkData
	{
		public int CateId { get; set; }
		public int PostId { get; set; }
	}

	/// <summary>
	/// Mirrored by DBNewsItem.
	/// </summary>
	public class NewsListingData
	{
		public int PostId { get; set; }
		public string Title { get; set; }
		public string Thumb { get; set; }
		public string Source { get; set; }
		public string Permalink { get; set; }
		public string SafeName { get; set; }
	}

	/// <summary>
	/// New posts of /content/news with their categories and category links.
	/// </summary>
	public class NewsPackage
	{
		public NewsCateLinkData[] CateLinks { get; set; }
		public NewsCateData[] Cates { get; set; }
		public NewsListingData[] Listings { get; set; }

		public bool HasValue() => CateLinks?.Length > 0 || Cates?.Length > 0 || Listings?.Length > 0;
	}
}
