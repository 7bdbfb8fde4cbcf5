/*
 * Holds one filter preset of type SumSignal_v1. It keeps five groups of checkable items (bots,
 * base coins, market coins, exchanges, frames) and a news-only flag. NeedFilter asks whether any
 * item is unchecked. HasValues asks whether both bases and exchanges have entries.
 */
using System.Linq;

namespace telrizo.FOMO.Core.UIModels
{
  public class RefinerItemData
  {
    public RefinerItemData() { }
    public RefinerItemData(string title) { Title = title; }
    public RefinerItemData(long extraId, string title, bool checkd = true) { ExtraId = extraId; Title = title; Checked = checkd; }

    public string Title { get; set; }
    public long ExtraId { get; set; }
    /// <summary>
    /// Items start checked, so a new item passes the filter.
    /// </summary>
    public bool Checked { get; set; } = true;

    public override string ToString() => $"{Checked} - {Title}";
  }

  public class RefinerSetContentData_SumSignal_v1 : IHasDataTypeName
  {
    /// <summary>
    /// The type name that identifies this content layout, shared by every instance.
    /// </summary>
    public static string StaticDataTypeName = "SumSignal_v1";
    public string DataTypeName => StaticDataTypeName;

    public bool NewsOnly { get; set; }

    public RefinerItemData[] Bots { get; set; }
    public RefinerItemData[] BaseCs { get; set; }
    public RefinerItemData[] MarkCs { get; set; }
    public RefinerItemData[] Exchs { get; set; }
    public RefinerItemData[] Frames { get; set; }

    /// <summary>
    /// Empty groups, not nulls, so NeedFilter can run on a new preset.
    /// </summary>
    public RefinerSetContentData_SumSignal_v1()
    {
      NewsOnly = false;
      Bots = new RefinerItemData[] { };
      MarkCs = new RefinerItemData[] { };
      BaseCs = new RefinerItemData[] { };
      Exchs = new RefinerItemData[] { };
      Frames = new RefinerItemData[] { };
    }

    /// <summary>
    /// The arrays are stored as they are passed, so later edits to them show in the preset.
    /// </summary>
    public RefinerSetContentData_SumSignal_v1(bool newsOnly, RefinerItemData[] selectedBots, RefinerItemData[] selectedMarkC, RefinerItemData[] selectedBaseC, RefinerItemData[] selectedExch, RefinerItemData[] selectedFrames)
    {
      NewsOnly = newsOnly;
      Bots = selectedBots;
      MarkCs = selectedMarkC;
      BaseCs = selectedBaseC;
      Exchs = selectedExch;
      Frames = selectedFrames;
    }
    /// <summary>
    /// Market coins and frames start empty here.
    /// </summary>
    public RefinerSetContentData_SumSignal_v1(RefinerItemData[] bots, RefinerItemData[] baseCs, RefinerItemData[] exchs) : this(false, bots, new RefinerItemData[0], baseCs, exchs, new RefinerItemData[0]) { }

    public RefinerSetContentData_SumSignal_v1(RefinerItemData[] baseCs, RefinerItemData[] exchs) : this(false, new RefinerItemData[0], new RefinerItemData[0], baseCs, exchs, new RefinerItemData[0]) { }

    /// <summary>
    /// A null or empty group counts as length 0. For example, two bases and no exchanges give
    /// false.
    /// </summary>
    public bool HasValues => (BaseCs?.Length ?? 0) > 0 && (Exchs?.Length ?? 0) > 0;

    /// <summary>
    /// True once any item in any group is unchecked. With all items checked, or all groups empty,
    /// it is false. Each group must be non-null here.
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
}
