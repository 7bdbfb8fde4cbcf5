/*
 * A bindable row for one coin's report. Every text and colour property raises a change through
 * SetProperty, which covers the title, the main colour, the M5, H1 and D1 colours, their Pri and
 * Point texts, and the base and exchange counts. MarketC, InFrame, IsBlank and the detail are
 * plain members that raise no change.
 */
using MvvmCross.ViewModels;
using System.Collections.Generic;

namespace telrizo.FOMO.Core.UIModels
{
  public class UICoinReport : MvxViewModel
  {
    public enum Frame { NA, M5, H1, D1 };

    private string _title; public string Title { get => _title; set => SetProperty(ref _title, value); }
    private string _colorMain; public string ColorMain { get => _colorMain; set => SetProperty(ref _colorMain, value); }
    private string _colorM5; public string ColorM5 { get => _colorM5; set => SetProperty(ref _colorM5, value); }
    private string _m5Pri; public string M5Pri { get => _m5Pri; set => SetProperty(ref _m5Pri, value); }
    private string _colorH1; public string ColorH1 { get => _colorH1; set => SetProperty(ref _colorH1, value); }
    private string _h1Pri; public string H1Pri { get => _h1Pri; set => SetProperty(ref _h1Pri, value); }
    private string _colorD1; public string ColorD1 { get => _colorD1; set => SetProperty(ref _colorD1, value); }
    private string _d1Pri; public string D1Pri { get => _d1Pri; set => SetProperty(ref _d1Pri, value); }
    private string _m5Point; public string M5Point { get => _m5Point; set => SetProperty(ref _m5Point, value); }
    private string _h1Point; public string H1Point { get => _h1Point; set => SetProperty(ref _h1Point, value); }
    private string _d1Point; public string D1Point { get => _d1Point; set => SetProperty(ref _d1Point, value); }
    private string _baseCount; public string BaseCount { get => _baseCount; set => SetProperty(ref _baseCount, value); }
    private string _exchCount; public string ExchCount { get => _exchCount; set => SetProperty(ref _exchCount, value); }

    public string MarketC;
    public Frame InFrame;
    /// <summary>
    /// Read and set only through GetDetail and SetDetail. Setting it does not notify bindings.
    /// </summary>
    private UICoinReportDetailed Detail;
    public UICoinReportDetailed GetDetail() => Detail;
    public void SetDetail(UICoinReportDetailed val) => Detail = val;

    public bool IsBlank;
    private List<string> bases = new List<string>();

    /// <summary>
    /// A new row is not blank unless isBlank is passed as true.
    /// </summary>
    public UICoinReport(bool isBlank = false)
    {
      IsBlank = isBlank;
      // All four colours start at the all-zero colour value, while the Pri and Point texts stay
      // null until they are set.
      Title = ""; ColorH1 = ColorD1 = ColorMain = ColorM5 = "#00000000";
    }
  }
}
