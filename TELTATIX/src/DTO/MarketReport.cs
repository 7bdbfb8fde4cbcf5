using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TELTATIX.DTO
{
	/// <summary>
	/// DTO class for report indicators of a frame
	/// </summary>
	[DataContract]
	public class FrameReport
	{
		/// <summary>
		/// Frame name
		/// </summary>
		[DataMember]
		public string Frame { get; set; }
		/// <summary>
		/// Indicators
		/// </summary>
		[DataMember]
		public Dictionary<string, string> Indicators { get; set; }

		/// <summary>
		/// Convert to text format
		/// </summary>
		/// <returns>Text format</returns>
		public override string ToString()
		{
			// Indicator keys and values must not contain ';' or ':', which are the separators in
			// this form.
			return Frame + ";" + string.Join(";", Indicators.Select(i => i.Key + ":" + i.Value));
		}

		/// <summary>
		/// Parse a data to FrameReport
		/// </summary>
		/// <param name="data">Source data</param>
		/// <returns>FrameReport</returns>
		public static FrameReport Parse(string data)
		{
			// Both separators are split as one, so the frame name followed by key/value pairs must
			// give an odd number of parts.
			var parts = data.Split(new char[] { ';', ':' });

			if (parts.Length < 1 || parts.Length % 2 != 1)
				return null;

			var item = new FrameReport() { Frame = parts[0], Indicators = new Dictionary<string, string>() };

			for (int i = 1; i < parts.Length; i += 2)
				item.Indicators[parts[i]] = parts[i + 1];

			return item;
		}
	}

	/// <summary>
	/// DTO class for report
	/// </summary>
	[DataContract]
	public class MarketReport
	{
		/// <summary>
		/// Market symbol
		/// </summary>
		[DataMember]
		public string Market { get; set; }
		/// <summary>
		/// Base coin symbol
		/// </summary>
		[DataMember]
		public string Base { get; set; }
		/// <summary>
		/// Exchange short name
		/// </summary>
		[DataMember]
		public string Exchange { get; set; }
		/// <summary>
		/// Data time in unix seconds
		/// </summary>
		[DataMember]
		public int DataTimeStamp { get; private set; }
		/// <summary>
		/// Report time in unix seconds
		/// </summary>
		[DataMember]
		public int ReportTimeStamp { get; private set; }
		/// <summary>
		/// Symbol list time in unix seconds
		/// </summary>
		[DataMember]
		public int ListTimeStamp { get; private set; }
		/// <summary>
		/// Time frames
		/// </summary>
		[DataMember]
		public List<FrameReport> Frames { get; set; }
		/// <summary>
		/// Data time
		/// </summary>
		public DateTime DataTime
        {
            get => _UnixStamp.AddSeconds(DataTimeStamp);

            // The cast truncates to whole seconds and overflows for times outside the int range of
            // unix seconds.
            set => DataTimeStamp = (int)(value - _UnixStamp).TotalSeconds;
        }
		/// <summary>
		/// Report time
		/// </summary>
		public DateTime ReportTime
        {
            get => _UnixStamp.AddSeconds(ReportTimeStamp);

            set => ReportTimeStamp = (int)(value - _UnixStamp).TotalSeconds;
        }
		/// <summary>
		/// List snapshot time
		/// </summary>
		public DateTime ListTime
        {
            get => _UnixStamp.AddSeconds(ListTimeStamp);

            set => ListTimeStamp = (int)(value - _UnixStamp).TotalSeconds;
        }
		/// <summary>
		/// A time stamp used to calculate offsets
		/// </summary>
		private static DateTime _UnixStamp = new DateTime(1970, 1, 1, 0, 0, 0, 0);

		/// <summary>
		/// Convert to text format
		/// </summary>
		/// <returns>Text format</returns>
		public override string ToString()
		{
			// The data and report times are written as offsets from the list time to keep the text
			// short; Parse adds them back.
			return string.Join("/", Market, Base, Exchange, DataTimeStamp - ListTimeStamp, ReportTimeStamp - ListTimeStamp, ListTimeStamp) +
				((Frames?.Count ?? 0) == 0 ? "" : ("/" + string.Join("/", Frames.Select(i => i.ToString()))));
		}

		/// <summary>
		/// Parse a data to MarketReport
		/// </summary>
		/// <param name="data">Source data</param>
		/// <returns>MarketReport</returns>
		public static MarketReport Parse(string data)
		{
			// Fields 3 to 5 must be integers: the data offset, the report offset and the list
			// time.
			var parts = data.Split('/');

			if (parts.Length < 6 || !int.TryParse(parts[3], out int dataStamp) || !int.TryParse(parts[4], out int reportStamp) || !int.TryParse(parts[5], out int listStamp))
				return null;

			var item = new MarketReport() { Market = parts[0], Base = parts[1], Exchange = parts[2], DataTimeStamp = dataStamp + listStamp, ReportTimeStamp = reportStamp + listStamp, ListTimeStamp = listStamp };

			if (parts.Length > 6)
			{
				item.Frames = new List<FrameReport>();

				for (int i = 6; i < parts.Length; ++i)
                {
					var frame = FrameReport.Parse(parts[i]);

					// Frame sections that do not parse are skipped, not treated as an error.
					if (frame != null)
						item.Frames.Add(frame);
                }
			}

			return item;
		}
	}
}
