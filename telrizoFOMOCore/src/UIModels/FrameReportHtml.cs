/*
 * Turns a frame report into an HTML card holding a tree of markets, bots and exchanges, and
 * narrows a list of such cards to the filter options that are checked. Each constructor builds its
 * children and registers itself in one dictionary, passed down by reference, under a key made from
 * its ancestors' keys plus its own name. Rendering walks the tree top-down. At each level it
 * renders FilterChildren when ApplyFilter has set them, otherwise all Children. State is set from
 * outside and only picks colours.
 */
using PelneVan.Core;
using telrizo.FOMO.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.UIModels
{
  /// <summary>
  /// Root node. DIC is filled by every node built under this frame, so one lookup reaches a node at
  /// any depth.
  /// </summary>
  public class FrameReportHtml
  {
    public string dataType;
    public string dataTime;
    public string reportTime;
    public List<MarketReportHtml> Children = new List<MarketReportHtml>();
    public Dictionary<string, IStates> DIC = new Dictionary<string, IStates>();
    /// <summary>
    /// Null until ApplyFilter keeps this frame; once set, ToHtml renders only these markets.
    /// </summary>
    public List<MarketReportHtml> FilterChildren;

    public FrameReportHtml(FrameReportData frd)
    {
      dataType = frd.DataType.ToString();
      // Both times are converted to local time and reduced to hours and minutes, so different days
      // at the same clock time give the same string.
      dataTime = frd.DataTime.ToLocalTime().ToString("HH:mm");
      reportTime = frd.ReportTime.ToLocalTime().ToString("HH:mm");

      // dataTime starts every composite key below this frame. For example, time "09:15", pair
      // "AB", bot "X" and exchange "ex" give the keys "09:15AB", "09:15ABX" and "09:15ABXex".
      var parKey = dataTime;
      foreach (var item in frd.MarketReports)
      {
        var mr = new MarketReportHtml(item, parKey, ref DIC);
        // The market is also stored under the bare pair name, where a later market with the same
        // name replaces it.
        DIC[item.PairName] = mr;
        Children.Add(mr);
      }
    }

    public States State { get; set; }

    public string ToHtml()
    {
      // NoData leaves the card unstyled; New and every other state each get their own background
      // colour.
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

    /// <summary>
    /// A null or empty set means that filter is not in use, so every value passes.
    /// </summary>
    private static bool TrueOrContains(HashSet<string> hash, string val)
    {
      if (!(hash?.Count > 0)) return true;
      return hash.Contains(val);
    }

    /// <summary>
    /// Builds one set of accepted titles per filter dimension, then prunes frames, markets, bots
    /// and exchanges, keeping a node only if at least one child survives. It writes FilterChildren
    /// onto the objects in all, so the returned frames are those same instances and render in
    /// filtered form.
    /// </summary>
    public static async Task<List<FrameReportHtml>> ApplyFilter(RefinerSetContentData_SumSignal_v1 refiner, string marketCoinToDisplay, List<FrameReportHtml> all)
    {
      var result = new List<FrameReportHtml>();

      var hsFrame = new HashSet<string>(refiner.Frames.Where(p => p.Checked).Select(p => p.Title));
      // A non-null marketCoinToDisplay replaces the checked market options with that single value.
      var hsMark = marketCoinToDisplay != null ? new HashSet<string> { marketCoinToDisplay }
                   : new HashSet<string>(refiner.MarkCs.Where(p => p.Checked).Select(p => p.Title));
      var hsBase = new HashSet<string>(refiner.BaseCs.Where(p => p.Checked).Select(p => p.Title));
      var hsBot = new HashSet<string>(refiner.Bots.Where(p => p.Checked).Select(p => p.Title));
      // Exchange titles get the same code conversion and lower-casing as ExchangeHtml.exch, so the
      // two compare equal.
      var hsExch = new HashSet<string>(refiner.Exchs.Where(p => p.Checked).Select(p => p.Title.ToExchangeCode().ToLower()));

      // Frame
      IEnumerable<FrameReportHtml> fil_frames = null;
      // With NewsOnly set, only frames whose State is New pass, whether or not any frame types are
      // checked.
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
                // A bot with no matching exchange is dropped, and its own FilterChildren is left
                // unchanged.
                if (excs.Count > 0)
                {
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
        // Frames with no surviving market are left out of the result.
        if (mks.Count > 0)
        {
          frr.FilterChildren = mks;
          result.Add(frr);
        }
      }

      return result;
    }
  }

  /// <summary>
  /// Second tree level, one node per entry in MarketReports. marketName and baseName are the values
  /// the market and base filters test.
  /// </summary>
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
        // The bot's short key falls back from SignalConfigName to SignalConfigID to a tick count
        // since Const.BeginOfTime followed by "?". A later bot with the same key replaces the
        // earlier one.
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

  /// <summary>
  /// Third level, one node per signal report. Its exchange codes are lower-cased so they match the
  /// exchange filter set.
  /// </summary>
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
        var exc = item.ToExchangeCode().ToLower();
        var x = new ExchangeHtml(exc, bKey, ref DIC);
        // Also stored under the bare exchange code, which every bot shares, so that key holds the
        // last exchange built with that code.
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
  /// Leaf node. It registers under the bot's key plus its code and renders as a right-floated span.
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
      return $"<span class=\"bot\" style=\"{st} float:right;\">{exch}</span>";
    }
  }
}
