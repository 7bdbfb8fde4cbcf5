/*
 * Defines the SQLite-backed Entity Framework Core context and the entity classes behind its ten
 * tables, along with the mappings between each entity and its transfer object. Entities built on
 * BaseDBModel receive an externally supplied ID through ForceID when they are built from a DTO or
 * by a constructor. The news, category-link and video entities declare their own int or string
 * keys, which the database does not generate, so callers must supply them. Market reports are
 * stored as JSON text and parsed back on read, and the refiner constructor serializes its content
 * object the same way. Enum-valued fields are kept as int columns and cast at the mapping
 * boundary.
 */
using Microsoft.EntityFrameworkCore;
using System;
using PelneVan.DB;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using PelneVan.Core;
using Newtonsoft.Json;

namespace telrizo.FOMO.Core.DB
{
    //-- https://www.entityframeworktutorial.net/efcore/entity-framework-core.aspx
    //-- https://docs.microsoft.com/en-us/ef/core/miscellaneous/connection-strings
    //-- https://www.connectionstrings.com/xamarin-forms-sqlite-entity-framework-core/
    //-- Query: https://www.entityframeworktutorial.net/efcore/do-crud-using-ef-core.aspx
    public class DBCtx : BaseDBContext_SQLite<DBCtx>
	{
		//--Tables
		public DbSet<DBEditorSignal> EditorSignals { get; set; }
        public DbSet<DBFrameReport> FrameReports { get; set; }
		public DbSet<DBNewsCateLink> NewsCateLinks { get; set; }
		public DbSet<DBNewsCate> NewsCates { get; set; }
		public DbSet<DBNewsItem> NewsItems { get; set; }
		public DbSet<DBRefinerSet> RefinerSets { get; set; }
		public DbSet<DBSignalConfig> SignalConfigs { get; set; }
		public DbSet<DBSignalNotification> SignalNotifications { get; set; }
		public DbSet<DBExchangeNotifycation> ExchangeNotifycations { get; set; }
		public DbSet<DBYTVideo> YTVideos { get; set; }
	}

	/// <summary>
	/// Stores an editor-issued signal, with prices and targets kept as short strings as received
	/// rather than parsed into numbers.
	/// </summary>
	public class DBEditorSignal : BaseDBModel<DBEditorSignal>
	{
		[Column(TypeName = "datetime2(7)")]
		public DateTime CreatedOn { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string CoinName { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string Exchange { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string Buy { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string ShortTermTarget { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string MiddleTermTarget { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string LongTermTarget { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string StopLoss { get; set; }

		/// <summary>
		/// Copies every field from the DTO one to one, then hands the DTO's ID to ForceID after the
		/// initializer has run.
		/// </summary>
		public static DBEditorSignal FromDTO(telrizo.FOMO.DTO.SignalData da)
		{
			DBEditorSignal d = new DBEditorSignal()
			{
				CreatedOn = da.CreatedOn,
				CoinName = da.CoinName,
				Exchange = da.Exchange,
				Buy = da.Buy,
				ShortTermTarget =da.ShortTermTarget,
				MiddleTermTarget = da.MiddleTermTarget,
				LongTermTarget = da.LongTermTarget,
				StopLoss = da.StopLoss,
			};
			d.ForceID(da.ID);
			return d;
		}
	}

	/// <summary>
	/// One market report snapshot for a user: the report entries live in MarketReportContent as a
	/// JSON array, and the data type is stored as its enum's int value.
	/// </summary>
	public class DBFrameReport : BaseDBModel<DBFrameReport>
    {
        [Column(TypeName = "nvarchar(10)")]
        public long UserID { get; set; }

        [Column(TypeName = "datetime2(7)")]
        public DateTime ReportTime { get; set; }

        [Column(TypeName = "datetime2(7)")]
        public DateTime DataTime { get; set; }

        [Column(TypeName="int")]
		public int DataType { get; set; }

        [Column(TypeName = "text")]
		public string MarketReportContent { get; set; }

		/// <summary>
		/// Parses the stored JSON back into report entries. Any exception during parsing is shown
		/// through CoreApp.DoToastNoti and an empty array is returned, so ToDTO still yields a
		/// report with no entries instead of throwing.
		/// </summary>
		public telrizo.FOMO.DTO.MarketReportData[] GetMarketReportContent()
		{
			try
			{
				return JsonConvert.DeserializeObject< telrizo.FOMO.DTO.MarketReportData[] >(MarketReportContent);
			}
			catch (Exception exp)
			{
				CoreApp.DoToastNoti(exp);
				return new telrizo.FOMO.DTO.MarketReportData[0];
			}
		}

		public DBFrameReport() { }

        /// <summary>
        /// Casts the data type enum to int for the int column. No ID is set here.
        /// </summary>
        public DBFrameReport(long userId, DateTime reportTime, DateTime dataTime, IBot.Data.DataType dataType, string marketReportContent)
        {
            UserID = userId;
            ReportTime = reportTime;
            DataTime = dataTime;
            DataType = (int)dataType;
            MarketReportContent = marketReportContent;
        }

        /// <summary>
        /// Forces the DTO's ID first and copies the scalar fields. It then serializes the
        /// MarketReports array to JSON, the same form that GetMarketReportContent reads back.
        /// </summary>
        public static DBFrameReport FromDTO(telrizo.FOMO.DTO.FrameReportData frd)
        {
            DBFrameReport d = new DBFrameReport();
            d.ForceID(frd.ID);

            d.UserID = frd.UserID;
            d.ReportTime = frd.ReportTime;
            d.DataTime = frd.DataTime;
            d.DataType = (int)frd.DataType;

			foreach (var p in frd.MarketReports)
            {
                var f = p._BaseName;
            }

            d.MarketReportContent = JsonConvert.SerializeObject(frd.MarketReports);

            return d;
        }

        /// <summary>
        /// Casts the stored int back to the DataType enum and rebuilds the entries from their JSON
        /// through GetMarketReportContent, so a parse failure gives an empty MarketReports array.
        /// </summary>
        public telrizo.FOMO.DTO.FrameReportData ToDTO()
        {
            return new telrizo.FOMO.DTO.FrameReportData()
            {
                ID = base.ID,
                UserID = this.UserID,
                ReportTime = this.ReportTime,
                DataTime = this.DataTime,
                DataType = (IBot.Data.DataType)this.DataType,
				MarketReports = this.GetMarketReportContent()
			};
        }

		/// <summary>
		/// Shows the data time in local time followed by the data type's enum name. A stored int
		/// with no matching enum member prints as the number, e.g. 5 gives "09:30 : 5".
		/// </summary>
		public override string ToString()
		{
			// A 24-hour clock, so 14:05 local time shows as "14:05".
			return string.Format("{0} : {1}", DataTime.ToLocalTime().ToString("HH:mm"), (IBot.Data.DataType)DataType);
		}
	}

	/// <summary>
	/// Joins a news post to a category. The primary key is text built by the constructor, not
	/// generated by the database, so a given post and category pair maps to a single key.
	/// </summary>
	public class DBNewsCateLink
	{
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		[Key]
		[Column(TypeName = "nvarchar(100)")]
		public string PostCateId { get; set; }

		[Column(TypeName = "int")]
		public int CateId { get; set; }

		[Column(TypeName = "int")]
		public int PostId { get; set; }

		public DBNewsCateLink() { }

		public DBNewsCateLink(int postId, int cateId)
		{
			// Example: post 12 in category 3 gives the key "12_3". The underscore keeps post 1 in
			// category 23 ("1_23") from colliding with it.
			PostCateId = postId + "_" + cateId;
			PostId = postId;
			CateId = cateId;
		}

		/// <summary>
		/// The composite key is not carried into the DTO, only the two IDs, from which the key can
		/// be rebuilt.
		/// </summary>
		public telrizo.FOMO.DTO.NewsCateLinkData ToDTO()
		{
			return new telrizo.FOMO.DTO.NewsCateLinkData()
			{
				CateId = CateId,
				PostId = PostId
			};
		}

	}

	/// <summary>
	/// A news category keyed by TermId, which comes with the data and is not generated by the
	/// database.
	/// </summary>
	public class DBNewsCate
	{
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		[Column(TypeName = "int")]
		public int TermId { get; set; }

		[Column(TypeName = "int")]
		public int ParentId { get; set; }

		[Column(TypeName = "text")]
		public string SafeName { get; set; }

		[Column(TypeName = "text")]
		public string Slug { get; set; }

		[Column(TypeName = "text")]
		public string Description { get; set; }

		public static DBNewsCate FromDTO(telrizo.FOMO.DTO.NewsCateData d)
		{
			return new DBNewsCate()
			{
				TermId = d.TermId,
				ParentId = d.ParentId,
				SafeName = d.SafeName,
				Slug = d.Slug,
				Description = d.Description
			};
		}

		public telrizo.FOMO.DTO.NewsCateData ToDTO()
		{
			return new telrizo.FOMO.DTO.NewsCateData()
			{
				TermId = this.TermId,
				ParentId = this.ParentId,
				SafeName = this.SafeName,
				Slug = this.Slug,
				Description = this.Description
			};
		}

		/// <summary>
		/// Overwrites every column from the other instance, TermId included, so the receiving
		/// entity becomes a full copy of it.
		/// </summary>
		internal void UpdateFrom(DBNewsCate cat)
		{
			this.TermId = cat.TermId;
			this.ParentId = cat.ParentId;
			this.SafeName = cat.SafeName;
			this.Slug = cat.Slug;
			this.Description = cat.Description;
		}
	}

	/// <summary>
	/// A news listing keyed by the PostId that comes with the data. The database does not generate
	/// it.
	/// </summary>
	public class DBNewsItem
	{
		[Column(TypeName = "int")]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		[Key]
		public int PostId { get; set; }

		[Column(TypeName = "text")]
		public string Title { get; set; }

		[Column(TypeName = "text")]
		public string Thumb { get; set; }

		[Column(TypeName = "text")]
		public string Source { get; set; }

		[Column(TypeName = "text")]
		public string Permalink { get; set; }

		[Column(TypeName = "text")]
		public string SafeName { get; set; }

		public static DBNewsItem FromDTO(telrizo.FOMO.DTO.NewsListingData d)
		{
			return new DBNewsItem()
			{
				PostId = d.PostId,
				Title = d.Title,
				Thumb = d.Thumb,
				Permalink = d.Permalink,
				SafeName = d.SafeName,
				Source = d.Source,
			};
		}

		/// <summary>
		/// Overwrites all six columns from the other item, PostId included.
		/// </summary>
		internal void UpdateFrom(DBNewsItem item)
		{
			PostId = item.PostId;
			Title = item.Title;
			Thumb = item.Thumb;
			Permalink = item.Permalink;
			SafeName = item.SafeName;
			Source = item.Source;
		}

		public telrizo.FOMO.DTO.NewsListingData ToDTO()
		{
			return new telrizo.FOMO.DTO.NewsListingData()
			{
				PostId = this.PostId,
				Title = this.Title,
				Thumb = this.Thumb,
				Permalink = this.Permalink,
				SafeName = this.SafeName,
				Source = this.Source,
			};
		}

	}

	/// <summary>
	/// A user's saved refiner set, with Purposes and State persisted as int columns.
	/// </summary>
	public class DBRefinerSet : BaseDBModel<DBRefinerSet>, IBusinessObject
	{
		[Column(TypeName = "BIGINT")]
		public long UserID { get; set; }

		[Column(TypeName = "int")]
		public int Purposes { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string Name { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string ContentDataName { get; set; }

		[Column(TypeName = "text")]
		public string ContentData { get; set; }

		[Column(TypeName = "int")]
		public int StateI { get; set; }

		/// <summary>
		/// Not a column: on each access it converts to or from StateI, so it always agrees with the
		/// stored value.
		/// </summary>
		[NotMapped]
		public BusinessStates State { get { return (BusinessStates)StateI; } set { StateI = (int)value; } }

		[Column(TypeName = "int")]
		public int Version { get; set; }


		/// <summary>
		/// Converts the DTO's purpose enum to int through GetPurposeInt and passes the DTO's Id to
		/// ForceID.
		/// </summary>
		public static DBRefinerSet FromDTO(telrizo.FOMO.Core.DTO.RefinerSetData fs)
		{
			DBRefinerSet d = new DBRefinerSet()
			{
				UserID=fs.UserID, Purposes=fs.GetPurposeInt(), Name=fs.Name, ContentDataName=fs.ContentDataName,
				ContentData=fs.ContentData, State=fs.State, Version=fs.Version
			};
			d.ForceID(fs.Id);
			return d;
		}

		/// <summary>
		/// Purpose is restored with SetPurposeInt after the initializer, because the DTO exposes it
		/// only as an enum.
		/// </summary>
		public telrizo.FOMO.Core.DTO.RefinerSetData ToDTO()
		{
			var d= new DTO.RefinerSetData()
			{
				Id=ID, UserID=UserID, Name=Name, ContentDataName=ContentDataName, ContentData=ContentData, State=State, Version=Version
			};
			d.SetPurposeInt(Purposes);
			return d;
		}

		/// <summary>
		/// Compares the five editable fields and writes them only when at least one differs,
		/// returning whether anything changed. UserID and Purposes are never compared or copied.
		/// Example: if only Version differs, 2 against 3, the result is true and all five fields
		/// are rewritten from the DTO.
		/// </summary>
		internal bool UpdateWith(DTO.RefinerSetData da)
		{
			bool isCh= Name!=da.Name || State!=da.State || Version!=da.Version 
				|| ContentDataName!=da.ContentDataName || ContentData!=da.ContentData;
			if (!isCh) { return false; }
			Name=da.Name;
			ContentDataName=da.ContentDataName;
			ContentData=da.ContentData;
			State=da.State;
			Version=da.Version;
			return true;
		}

		public DBRefinerSet() { }

		/// <summary>
		/// Serializes the content object to JSON for the ContentData text column. State and Version
		/// keep their zero defaults, and no ID is forced.
		/// </summary>
		public DBRefinerSet(long userID, DTO.RefinerPurposes purposes, string name, string contentDataName,
			UIModels.RefinerSetContentData_SumSignal_v1 contentData)
		{
			UserID =userID;
			Purposes = (int)purposes;
			Name = name;
			ContentDataName = contentDataName;
			ContentData = Newtonsoft.Json.JsonConvert.SerializeObject(contentData);
		}

	}

	public class DBSignalConfig : BaseDBModel<DBSignalConfig>
	{
		[Column(TypeName = "nvarchar(10)")]
		public string Name { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string NotificationWith { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string Base { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string Market { get; set; }

		[Column(TypeName = "text")]
		public string Condition { get; set; }

		/// <summary>
		/// Copies the five configuration columns and passes the DTO's Id to ForceID. ToDTO copies
		/// the same five back along with ID.
		/// </summary>
		public static DBSignalConfig FromDTO(telrizo.FOMO.DTO.SignalConfigData fs)
		{
			DBSignalConfig d = new DBSignalConfig()
			{
				Name=fs.Name, NotificationWith=fs.NotificationWith, Base=fs.Base, Market=fs.Market, Condition=fs.Condition,
			};
			d.ForceID(fs.Id);
			return d;
		}

		public telrizo.FOMO.DTO.SignalConfigData ToDTO()
		{
			return new telrizo.FOMO.DTO.SignalConfigData()
			{
				Id=ID, Name=Name, NotificationWith=NotificationWith, Base=Base, Market=Market, Condition=Condition,
			};
		}


	}

	public class DBSignalNotification : BaseDBModel<DBSignalNotification>
	{
		public DBSignalNotification() { }
		/// <summary>
		/// Passes the id to ForceID and fills every column except UserId, which stays null.
		/// </summary>
		public DBSignalNotification(long id, string exchangePairDicContent, long setId, string setName, DateTime time
			, DateTime frameTime)
		{
			ForceID(id);
			ExchangePairDicContent = exchangePairDicContent;
			SetId = setId;
			SetName = setName;
			Time = time;
			FrameTime = frameTime;
		}

		[Column(TypeName = "nvarchar(10)")]
		public string UserId { get; set; }

		[Column(TypeName = "datetime2(7)")]
		public DateTime Time { get; set; }

		[Column(TypeName = "datetime2(7)")]
		public DateTime FrameTime { get; set; }

		[Column(TypeName="BIGINT")]
		public long SetId { get; set; }

		[Column(TypeName="nvarchar(10)")]
		public string SetName { get; set; }

		[Column(TypeName="text")]
		public string ExchangePairDicContent { get; set; }
	}

	public class DBExchangeNotifycation : BaseDBModel<DBExchangeNotifycation>
	{
		public DBExchangeNotifycation() { }
		/// <summary>
		/// The parameter order is market, base, exchange, which differs from the property order,
		/// and the id goes through ForceID.
		/// </summary>
		public DBExchangeNotifycation(long Id, string markC, string baseC, string exch)
		{
			ForceID(Id);
			MarketC = markC;
			BaseC = baseC;
			Exchange = exch;
		}

		[Column(TypeName = "nvarchar(100)")]
		public string Exchange { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string MarketC { get; set; }

		[Column(TypeName = "nvarchar(10)")]
		public string BaseC { get; set; }

	}

	/// <summary>
	/// A video record keyed by its string Id, which comes with the video data and is not generated
	/// by the database.
	/// </summary>
	public class DBYTVideo
	{
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		[Column(TypeName = "nvarchar(100)")]
		public string Id { get; set; }

		[Column(TypeName = "nvarchar(100)")]
		public string Author { get; set; }

		[Column(TypeName = "datetime2(7)")]
		public DateTime UploadDate { get; set; }

		[Column(TypeName = "nvarchar(100)")]
		public string Title { get; set; }

		[Column(TypeName = "text")]
		public string Description { get; set; }

		[Column(TypeName = "nvarchar(500)")]
		public string Thumb_LowRes { get; set; }

		[Column(TypeName = "nvarchar(500)")]
		public string Thumb_MediumRes { get; set; }
		[Column(TypeName = "nvarchar(500)")]
		public string Thumb_HighRes { get; set; }
		[Column(TypeName = "nvarchar(500)")]
		public string Thumb_StandardRes { get; set; }
		[Column(TypeName = "nvarchar(500)")]
		public string Thumb_MaxRes { get; set; }

		[Column(TypeName = "BIGINT")]
		public double Duration { get; set; }

		[Column(TypeName = "nvarchar(500)")]
		public string Keywords { get; set; }

		[Column(TypeName = "BIGINT")]
		public long ViewCount { get; set; }

		[Column(TypeName = "BIGINT")]
		public long LikeCount { get; set; }

		[Column(TypeName = "BIGINT")]
		public long DislikeCount { get; set; }

		[Column(TypeName = "BIGINT")]
		public double AverageRating { get; set; }

		/// <summary>
		/// Copies all sixteen fields one to one from YTVideoData.
		/// </summary>
		public static DBYTVideo FromDTO(telrizo.FOMO.Core.DTO.YTVideoData da)
		{
			return new DBYTVideo()
			{
				Id=da.Id,
				Author=da.Author,
				UploadDate=da.UploadDate,
				Title=da.Title,
				Description=da.Description,
				Thumb_LowRes=da.Thumb_LowRes,
				Thumb_MediumRes=da.Thumb_MediumRes,
				Thumb_HighRes=da.Thumb_HighRes,
				Thumb_StandardRes=da.Thumb_StandardRes,
				Thumb_MaxRes=da.Thumb_MaxRes,
				Duration =da.Duration,
				Keywords=da.Keywords,
				ViewCount=da.ViewCount,
				LikeCount=da.LikeCount,
				DislikeCount=da.DislikeCount,
				AverageRating=da.AverageRating,
			};
		}
	}
}
