using System;
using System.Collections.Generic;
using System.Linq;
using IBot.Data;
using telrizo.FOMO.Core;

namespace telrizo.FOMO.DTO
{
	/// <summary>
	/// One frame's signal report for a user: the markets whose signals fired in that frame.
	/// </summary>
	public class FrameReportData
	{
		public long ID { get; set; }
		public long UserID { get; set; }
		public DateTime ReportTime { get; set; }
		public DateTime DataTime { get; set; }
		public DataType DataType { get; set; }
		public MarketReportData[] MarketReports { get; set; }
	}

	/// <summary>
	/// Frame report as the backend sends it: Pairs maps "Coin/Base" to signal config id to
	/// exchanges; the config names are left out and filled in by ToFull.
	/// </summary>
	public class FrameReportDataTrimmed
	{
		public long ID { get; set; }
		public long UserID { get; set; }
		public DateTime ReportTime { get; set; }
		public DateTime DataTime { get; set; }
		public DataType DataType { get; set; }
		public Dictionary<string, Dictionary<long, string[]>> Pairs { get; set; }

		/// <summary>
		/// Names come from the signal configs last fetched; an unknown id reads "?" + id, as in the
		/// summary.
		/// </summary>
		public static FrameReportData[] ToFull(FrameReportDataTrimmed[] trimmed)
		{
			return (trimmed ?? new FrameReportDataTrimmed[0]).Select(t => new FrameReportData()
			{
				ID = t.ID, UserID = t.UserID, ReportTime = t.ReportTime, DataTime = t.DataTime, DataType = t.DataType,
				MarketReports = (t.Pairs ?? new Dictionary<string, Dictionary<long, string[]>>()).Select(p => new MarketReportData()
				{
					PairName = p.Key,
					SignalReports = p.Value.Select(s => new SignalReportData()
					{
						SignalConfigID = s.Key,
						SignalConfigName = BackEndServices.botDic.ContainsKey(s.Key) ? BackEndServices.botDic[s.Key].Name : "?" + s.Key,
						Exchanges = s.Value
					}).ToArray()
				}).ToArray()
			}).ToArray();
		}
	}

	/// <summary>
	/// One "Coin/Base" pair in a frame report; the coin and base are read from PairName.
	/// </summary>
	public class MarketReportData
	{
		public string PairName { get; set; }
		public string _MarketName => PairName?.Split('/').First().Trim();
		public string _BaseName => PairName?.Split('/').Last().Trim();
		public SignalReportData[] SignalReports { get; set; }
	}

	public class SignalReportData
	{
		public string SignalConfigName { get; set; }
		public long SignalConfigID { get; set; }
		public string[] Exchanges { get; set; }
	}

	/// <summary>
	/// The coin summary of /reports/get_sum_product.
	/// </summary>
	public class SumReportData
	{
		public IBot.DTO.Summary Summary { get; set; }
	}
}
