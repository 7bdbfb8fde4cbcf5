using MvvmCross.ViewModels;
using System.Collections.Generic;

namespace telrizo.FOMO.Core.UIModels
{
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
