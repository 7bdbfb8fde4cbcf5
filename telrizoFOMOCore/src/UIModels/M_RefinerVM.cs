using PelneVan.Core;
using telrizo.FOMO.DTO;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.UIModels
{
  /// <summary>
  /// One report frame turned into an HTML card, with a tree of market, bot and exchange nodes
  /// beneath it.
  /// </summary>
  public class FrameReportHtml
  {
    public string dataType;
    public string dataTime;
    public string reportTime;
    public List<MarketReportHtml> Children = new List<MarketReportHtml>();
    /// <summary>
    /// Flat index of every node in the tree. Some keys are concatenated paths and some are bare
    /// names, so a later entry with the same key overwrites an earlier one.
    /// </summary>
    public Dictionary<string, IStates> DIC = new Dictionary<string, IStates>();
    /// <summary>
    /// When null, the unfiltered Children are rendered. ApplyFilter sets this to narrow what the
    /// card shows.
    /// </summary>
    public List<MarketReportHtml> FilterChildren;

    public FrameReportHtml(FrameReportData frd)
    {
      dataType = frd.DataType.ToString();
      dataTime = frd.DataTime.ToLocalTime().ToString("HH:mm");
      reportTime = frd.ReportTime.ToLocalTime().ToString("HH:mm");

      // The keys are built from the formatted time text, so two frames with the same minute
      // produce the same key prefix.
      var parKey = dataTime;
      foreach (var item in frd.MarketReports)
      {
        var mr = new MarketReportHtml(item, parKey, ref DIC);
        // This overwrites the path-keyed entry the child just added under dataTime+pairName with a
        // bare pair-name key.
        DIC[item.PairName] = mr;
        Children.Add(mr);
      }
    }

    public States State { get; set; }

    public string ToHtml()
    {
      // No data shows no background, New shows white, and anything else shows red.
      var stt = State == States.NoData ? null
                : State == States.New ? "#fff"
                : "#f00"; // Old
      var r = stt == null ? "<div class=\"card\" >" : $"<div class=\"card\" style=\"background-color: {stt}\" > ";
      r += $"<div class=\"title\">{dataType} : {dataTime}</div>";
      r += $"<div class=\"time\">sent at {reportTime}</div>";
      r += $"<br>";
      r += $"<div class=\"body\">";
      if (FilterChildren != null)
        foreach (var item in FilterChildren) r += item.ToHtml();
      else
        foreach (var item in Children) r += item.ToHtml();

      r += $"</div></div>";
      return r;
    }

    private static bool TrueOrContains(HashSet<string> hash, string val)
    {
      // An empty or null set means "no restriction", so every value passes.
      if (!(hash?.Count > 0)) return true;
      return hash.Contains(val);
    }

    /// <summary>
    /// Returns only frames that still have at least one market, bot and exchange after filtering.
    /// marketCoinToDisplay, when not null, replaces the checked market-coin list.
    /// </summary>
    public static async Task<List<FrameReportHtml>> ApplyFilter(RefinerSetContentData_SumSignal_v1 refiner, string marketCoinToDisplay, List<FrameReportHtml> all)
    {
      var result = new List<FrameReportHtml>();

      var hsFrame = new HashSet<string>(refiner.Frames.Where(p => p.Checked).Select(p => p.Title));
      var hsMark = marketCoinToDisplay != null ? new HashSet<string> { marketCoinToDisplay }
                   : new HashSet<string>(refiner.MarkCs.Where(p => p.Checked).Select(p => p.Title));
      var hsBase = new HashSet<string>(refiner.BaseCs.Where(p => p.Checked).Select(p => p.Title));
      var hsBot = new HashSet<string>(refiner.Bots.Where(p => p.Checked).Select(p => p.Title));
      // Exchange titles are converted to codes so they compare with ExchangeHtml.exch, which is
      // also a code, on the lowercase side.
      var hsExch = new HashSet<string>(refiner.Exchs.Where(p => p.Checked).Select(p => p.Title.ToExchangeCode().ToLower()));

      // Frame
      IEnumerable<FrameReportHtml> fil_frames = null;
      if (hsFrame?.Count > 0)
        fil_frames = refiner.NewsOnly ? all.Where(p => p.State == States.New && hsFrame.Contains(p.dataType))
                                      : all.Where(p => hsFrame.Contains(p.dataType));
      else
        fil_frames = refiner.NewsOnly ? all.Where(p => p.State == States.New) : all;

      foreach (var frr in fil_frames)
      {
        var mks = new List<MarketReportHtml>();
        var fil_mks = frr.Children.Where(p => TrueOrContains(hsMark, p.marketName) && TrueOrContains(hsBase, p.baseName));
        if (fil_mks != null)
        {
          foreach (var mkr in fil_mks)
          {
            var bots = new List<BotReportHtml>();
            var fil_bot = mkr.Children.Where(p => TrueOrContains(hsBot, p.botName));
            if (fil_bot != null)
            {
              foreach (var botr in fil_bot)
              {
                var excs = new HashSet<ExchangeHtml>();
                var fil_exch = botr.Children.Where(p => TrueOrContains(hsExch, p.exch.ToLower()));
                if (fil_exch != null)
                {
                  foreach (var excr in fil_exch) excs.Add(excr);
                }
                if (excs.Count > 0)
                {
                  // This mutates the shared input objects. A bot or market that is filtered out
                  // keeps its FilterChildren from the previous call.
                  botr.FilterChildren = excs;
                  bots.Add(botr);
                }
              }
            }
            if (bots.Count > 0)
            {
              mkr.FilterChildren = bots;
              mks.Add(mkr);
            }
          }
        }
        if (mks.Count > 0)
        {
          frr.FilterChildren = mks;
          result.Add(frr);
        }
      }

      return result;
    }
  }

  public class MarketReportHtml : IStates
  {
    public string pairName;
    public string marketName { get; }
    public string baseName { get; }
    public List<BotReportHtml> Children;
    public List<BotReportHtml> FilterChildren;
    public MarketReportHtml(MarketReportData mrd, string parentKey, ref Dictionary<string, IStates> DIC)
    {
      Children = new List<BotReportHtml>();
      pairName = mrd.PairName;
      marketName = mrd._MarketName;
      baseName = mrd._BaseName;

      var xKey = parentKey + pairName;
      DIC[xKey] = this;
      foreach (var item in mrd.SignalReports)
      {
        var x = new BotReportHtml(item, xKey, ref DIC);
        // The key falls back from the name to the id, then to a tick count since Const.BeginOfTime
        // plus "?", so the key is never null.
        DIC[item?.SignalConfigName ?? item?.SignalConfigID.ToString() ?? $"{(DateTime.Now - Const.BeginOfTime).Ticks}?"] = x;
        Children.Add(x);
      }
    }

    public States State { get; set; }

    public string ToHtml()
    {
      var stt = State == States.NoData ? null
                : State == States.New ? "#008c43"
                : "#af0025"; // Old
      var st = stt == null ? "" : $"style=\"color: {stt}\"";
      var r = $"<br/><span class=\"market\" {st} >{pairName}</span>";
      if (FilterChildren != null)
        foreach (var item in FilterChildren) r += item.ToHtml();
      else
        foreach (var item in Children) r += item.ToHtml();
      return r;
    }
  }

  public class BotReportHtml : IStates
  {
    public string botName;
    public HashSet<ExchangeHtml> Children = new HashSet<ExchangeHtml>();
    public HashSet<ExchangeHtml> FilterChildren;
    public BotReportHtml(SignalReportData brd, string parentKey, ref Dictionary<string, IStates> DIC)
    {
      botName = brd.SignalConfigName;

      var bKey = parentKey + botName;
      DIC[bKey] = this;
      foreach (var item in brd.Exchanges)
      {
        // Exchange codes are lowercased here, so the filter lowercases as well.
        var exc = item.ToExchangeCode().ToLower();
        var x = new ExchangeHtml(exc, bKey, ref DIC);
        // The bare code key means the last bot that has a given exchange wins this entry.
        DIC[exc] = x;
        Children.Add(x);
      }
    }

    public States State { get; set; }

    public string ToHtml()
    {
      var stt = State == States.NoData ? null
                  : State == States.New ? "#008c43"
                  : "#af0025"; // Old
      var st = stt == null ? "" : $"style=\"color: {stt}\"";
      var r = $"<br/><span class=\"bot\" {st} >{botName}</span>";
      if (FilterChildren != null)
        foreach (var item in FilterChildren) r += item.ToHtml();
      else
        foreach (var item in Children) r += item.ToHtml();
      return r;
    }
  }

  /// <summary>
  /// Leaf node whose colour follows its State. Its text is floated right, next to the bot's line.
  /// </summary>
  public class ExchangeHtml : IStates
  {
    public string exch;
    public ExchangeHtml(string exc, string parentKey, ref Dictionary<string, IStates> DIC)
    {
      exch = exc;
      DIC[parentKey + exc] = this;
    }

    public States State { get; set; }

    public string ToHtml()
    {
      var stt = State == States.NoData ? null
                  : State == States.New ? "#008c43"
                  : "#af0025"; // Old
      var st = stt == null ? "" : $"color: {stt};";
      var r = $"<span class=\"bot\" style=\"{st} float:right;\">{exch}</span>";
      return r;
    }
  }

  public class RefinerItemData
  {
    public RefinerItemData() { }
    public RefinerItemData(string title) { Title = title; }
    public RefinerItemData(long extraId, string title, bool checkd = true) { ExtraId = extraId; Title = title; Checked = checkd; }

    public string Title { get; set; }
    public long ExtraId { get; set; }
    /// <summary>
    /// New items default to checked, so an empty refiner filters nothing out.
    /// </summary>
    public bool Checked { get; set; } = true;

    public override string ToString() => $"{Checked} - {Title}";
  }

  public class RefinerSetContentData_SumSignal_v1 : IHasDataTypeName
  {
    public static string StaticDataTypeName = "SumSignal_v1";
    public string DataTypeName => StaticDataTypeName;

    public bool NewsOnly { get; set; }

    public RefinerItemData[] Bots { get; set; }
    public RefinerItemData[] BaseCs { get; set; }
    public RefinerItemData[] MarkCs { get; set; }
    public RefinerItemData[] Exchs { get; set; }
    public RefinerItemData[] Frames { get; set; }

    public RefinerSetContentData_SumSignal_v1()
    {
      NewsOnly = false;
      Bots = new RefinerItemData[] { };
      MarkCs = new RefinerItemData[] { };
      BaseCs = new RefinerItemData[] { };
      Exchs = new RefinerItemData[] { };
      Frames = new RefinerItemData[] { };
    }

    public RefinerSetContentData_SumSignal_v1(bool newsOnly, RefinerItemData[] selectedBots, RefinerItemData[] selectedMarkC, RefinerItemData[] selectedBaseC, RefinerItemData[] selectedExch, RefinerItemData[] selectedFrames)
    {
      NewsOnly = newsOnly;
      Bots = selectedBots;
      MarkCs = selectedMarkC;
      BaseCs = selectedBaseC;
      Exchs = selectedExch;
      Frames = selectedFrames;
    }
    public RefinerSetContentData_SumSignal_v1(RefinerItemData[] bots, RefinerItemData[] baseCs, RefinerItemData[] exchs) : this(false, bots, new RefinerItemData[0], baseCs, exchs, new RefinerItemData[0]) { }

    public RefinerSetContentData_SumSignal_v1(RefinerItemData[] baseCs, RefinerItemData[] exchs) : this(false, new RefinerItemData[0], new RefinerItemData[0], baseCs, exchs, new RefinerItemData[0]) { }

    /// <summary>
    /// Only base coins and exchanges count toward HasValues. Bots, markets and frames may be empty.
    /// </summary>
    public bool HasValues => (BaseCs?.Length ?? 0) > 0 && (Exchs?.Length ?? 0) > 0;

    /// <summary>
    /// True when any item in any list is unchecked. This throws if a list was set to null through
    /// the six-argument constructor.
    /// </summary>
    public bool NeedFilter()
    {
      return MarkCs.Any(p => !p.Checked)
            || BaseCs.Any(p => !p.Checked)
            || Exchs.Any(p => !p.Checked)
            || Bots.Any(p => !p.Checked)
            || Frames.Any(p => !p.Checked);
    }
  }

  public class UICoinReport : MvxViewModel
  {
    public enum Frame { NA, M5, H1, D1 };

    private string _1; public string Title { get => _1; set => SetProperty(ref _1, value); }
    private string _2; public string ColorMain { get => _2; set => SetProperty(ref _2, value); }
    private string _4; public string ColorM5 { get => _4; set => SetProperty(ref _4, value); }
    private string _5; public string M5Pri { get => _5; set => SetProperty(ref _5, value); }
    private string _6; public string ColorH1 { get => _6; set => SetProperty(ref _6, value); }
    private string _7; public string H1Pri { get => _7; set => SetProperty(ref _7, value); }
    private string _8; public string ColorD1 { get => _8; set => SetProperty(ref _8, value); }
    private string _9; public string D1Pri { get => _9; set => SetProperty(ref _9, value); }
    private string _10; public string M5Point { get => _10; set => SetProperty(ref _10, value); }
    private string _11; public string H1Point { get => _11; set => SetProperty(ref _11, value); }
    private string _12; public string D1Point { get => _12; set => SetProperty(ref _12, value); }
    private string _13; public string BaseCount { get => _13; set => SetProperty(ref _13, value); }
    private string _14; public string ExchCount { get => _14; set => SetProperty(ref _14, value); }

    public string MarketC;
    public Frame InFrame;
    private UICoinReportDetailed Detail;
    public UICoinReportDetailed GetDetail() => Detail;
    public void SetDetail(UICoinReportDetailed val) => Detail = val;

    public bool IsBlank;
    private List<string> bases = new List<string>();

    public UICoinReport(bool isBlank = false)
    {
      IsBlank = isBlank;
      // "#00000000" is an ARGB colour with zero alpha, which makes it transparent until a real
      // colour is set.
      Title = ""; ColorH1 = ColorD1 = ColorMain = ColorM5 = "#00000000";
    }
  }
}
