/*
 * Loads signal report items from the back end, narrows them with a static refiner and coin shared
 * by all instances, and joins them into one HTML string for the view. Prepare starts a load with
 * fresh data. LoadDatas builds the refiner if it is missing or empty, fetches reports when pullNew
 * is set, filters them, then waits for the view to attach Loaded before publishing on the UI
 * thread.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.DTO;

namespace telrizo.FOMO.Core.ViewModels
{
	public class Sub_SingleCoin_SignalsVM : _BaseSubViewVM<CoinReportHomeVM>
	{
		public CoinReportHomeVM ParentVM { get { return base.ParentVM as CoinReportHomeVM; } }
		public static string MarketCoinToDisplay;
		public string CurrentHtmlString;
		public Action<string> Loaded;
		public Action OnFiltered;

		public List<FrameReportHtml> ALL_HTMLS = new List<FrameReportHtml>();
		public override void Prepare(CoinReportHomeVM parameter)
		{
			base.Prepare(parameter);
			LoadDatas(true);
		}

		public static RefinerSetContentData_SumSignal_v1 Refiner;
		public async Task LoadDatas(bool pullNew, bool test = false)
		{
			IsLoading = true;
			// With no refiner yet and no coin set, the full list passes through unfiltered:
			// Refiner null and coin null give filterWasNull true.
			bool filterWasNull = Refiner == null;

			if(MarketCoinToDisplay != null)
			{ 
				filterWasNull = false;
			}

			if (Refiner == null || !Refiner.HasValues)
			{
				var botDs = await BackEndServices.GetSignalConfigs(null);
				HashSet<string> baseCs = new HashSet<string>();
				HashSet<string> exchs = new HashSet<string>();
				HashSet<string> frames = new HashSet<string>();
				HashSet<string> markCs = new HashSet<string>();

				// The four sets are read on a worker thread, and each becomes a list of refiner
				// items alongside the bot configs.
				await Task.Run(() =>
				{
					baseCs = DalsaVikDataServices.GetBases();
					exchs = DalsaVikDataServices.GetExchs();
					frames = BackEndServices.GetFrames();
					markCs = DalsaVikDataServices.GetMarks();
				});

				Refiner = new RefinerSetContentData_SumSignal_v1(false,
					botDs.Select(p => new RefinerItemData(p.Id, p.Name, true)).ToArray(),
					markCs.Select(p => new RefinerItemData(p)).ToArray(),
					baseCs.Select(p => new RefinerItemData(p)).ToArray(),
					exchs.Select(p => new RefinerItemData(p)).ToArray(),
					frames.Select(p => new RefinerItemData(p)).ToArray());
			}

			if (pullNew)
				ALL_HTMLS = await BackEndServices.GetReportHtml(true);

			var filteredData = ALL_HTMLS;
			if (test == false && filterWasNull == false)
				if (ALL_HTMLS.Count > 0)
					if (Refiner.NeedFilter() || MarketCoinToDisplay != null)
						filteredData = await FrameReportHtml.ApplyFilter(Refiner, MarketCoinToDisplay, ALL_HTMLS);

			var reportStr = GetReportHtmlString(filteredData);

			// Polls every 30 ms until the view has attached its Loaded handler.
			while (Loaded == null)
				await Task.Delay(30);

			CurrentHtmlString = (reportStr?.Replace("╚", "\"") ?? "");

			// Only fresh pulls notify the view; a refilter only updates CurrentHtmlString.
			if (pullNew) CoreApp.DoInUIThread(() => Loaded?.Invoke(CurrentHtmlString));

			IsLoading = false;
		}
		public static string GetReportHtmlString(List<FrameReportHtml> htmls)
		{
			var s = Html.PushReportStyle
						+ Html.PushReportBodyStart;

			// Items are appended in list order between the body start and end markup.
			foreach (var i in htmls)
				s += i.ToHtml();

			s += Html.PushReportBodyEnd;

			return s;
		}

		public virtual IMvxCommand OpenFilterCommand
		{
			get
			{
				return new MvxCommand(async () =>
				{
					CoreApp.LocalNotify("TODO", "Sub_SingleCoin_SignalsVM:122", null, LocalNotifyingPurpose.Debug);
				});
			}
		}
	}
}
