/*
 * View model for one coin's detailed report: a title row built from three price changes, plus one
 * row per bot with its scores. The constructor fills the title's prices and colors.
 * AddUIBotEntries is called once per bot to add a row and add its scores to running totals.
 * FindAvg must run after the last entry to set the title's average scores, its highlight color and
 * its padded title text.
 */
using IBot.Data;
using telrizo.FOMO.Core.DB;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;

namespace telrizo.FOMO.Core.UIModels
{
    public class UICoinReportDetailed : MvxViewModel
    {
        string _marketC;
        public string MarketC
        {
            get => _marketC;
            set { SetProperty(ref _marketC, value, nameof(MarketC)); }
        }
        public string BaseC;
        public string Exch;
        public float? PriM5 { get; set; }
        public float? PriH1 { get; set; }
        public float? PriD1 { get; set; }
        public HashSet<string> FitBases;
        public HashSet<string> FitExchanges;

        public UICoinReportDetailed(string mkC, string basC, string exch,
            float? priM5, float? priH1, float? priD1,
            Monitorable? maxAvgAt,
            float? maxAvgAtPoint,
            HashSet<string> fitBases,
            HashSet<string> fitExchanges)
        {
            MarketC = mkC;
            BaseC = basC;
            Exch = exch;
            PriM5 = priM5;
            PriH1 = priH1;
            PriD1 = priD1;

            SMaxAvgAt = maxAvgAt;
            FitBases = fitBases;
            FitExchanges = fitExchanges;

            UITitle = new UICoinReport(false);
            // The minus sign is stripped because the sign shows through the color from ToColor; a
            // null price shows "...".
            UITitle.M5Pri = PriM5?.ToString().Replace("-", "") ?? "...";
            UITitle.H1Pri = PriH1?.ToString().Replace("-", "") ?? "...";
            UITitle.D1Pri = PriD1?.ToString().Replace("-", "") ?? "...";

            UITitle.ColorM5 = ToColor(PriM5);
            UITitle.ColorH1 = ToColor(PriH1);
            UITitle.ColorD1 = ToColor(PriD1);
            UITitle.ColorMain = "#00000000";

            UITitle.SetDetail(this);
        }

        /// <summary>
        /// Null compares false both ways, so null and zero both fall through to the last color.
        /// </summary>
        static string ToColor(float? val)
        {
            if (val < 0) return "#d11758";
            else if (val > 0) return "#1cb563";
            return "#8e8e8e";
        }

        UICoinReport UITitle;
        public List<UICoinReport> UIBotEntries = new List<UICoinReport>();
        public UICoinReport GetUITitle()
        {
            return UITitle;
        }
        internal void AddUIBotEntries(long botId, string name, float? m5Pt, float? h1Pt, float? d1Pt)
        {
            UIBotEntries.Add(new UICoinReport(false)
            {
                Title = name,
                M5Point = (m5Pt == null || m5Pt == 0) ? "" : Math.Round(m5Pt.Value / 10).ToString("00"),
                H1Point = (h1Pt == null || h1Pt == 0) ? "" : Math.Round(h1Pt.Value / 10).ToString("00"),
                D1Point = (d1Pt == null || d1Pt == 0) ? "" : Math.Round(d1Pt.Value / 10).ToString("00"),
                ColorMain = "#000000"
            });
            UIBotEntries[UIBotEntries.Count - 1].SetDetail(this);

            botCount++;
            // A missing score counts as -1 in the totals while 0 counts as 0, so the two affect
            // the averages differently even though both show an empty cell.
            m5Pt ??= -1;
            h1Pt ??= -1;
            d1Pt ??= -1;
            totM5Pt += m5Pt.Value;
            totH1Pt += h1Pt.Value;
            totD1Pt += d1Pt.Value;
        }

        public Monitorable? SMaxAvgAt;
        int botCount = 0;
        float totM5Pt = 0;
        float totH1Pt = 0;
        float totD1Pt = 0;

        public float AvgM5Pt = 0, AvgH1Pt = 0, AvgD1Pt = 0;
        internal void FindAvg()
        {
            // With no entries, botCount is 0 and each average becomes NaN, which is not equal to
            // 0, so the title shows NaN formatted as text.
            AvgM5Pt = totM5Pt / botCount;
            AvgH1Pt = totH1Pt / botCount;
            AvgD1Pt = totD1Pt / botCount;
            UITitle.M5Point = AvgM5Pt != 0 ? Math.Round(AvgM5Pt / 10).ToString("00") : "";
            UITitle.H1Point = AvgH1Pt != 0 ? Math.Round(AvgH1Pt / 10).ToString("00") : "";
            UITitle.D1Point = AvgD1Pt != 0 ? Math.Round(AvgD1Pt / 10).ToString("00") : "";

            var vrHB = "#bf5b8d";
            var vrMB = "#00000000";
            // Null or any other value keeps the first color.
            switch (SMaxAvgAt)
            {
                case Monitorable.M5:
                    vrHB = "#297057";
                    break;
                case Monitorable.H1:
                    vrHB = "#594d6d";
                    break;
                case Monitorable.D1:
                    vrHB = "#724c5b";
                    break;
            }
            UITitle.ColorMain = vrHB;
            foreach (var x in UIBotEntries) x.ColorMain = vrMB;

            var vrMarketC = "  " + MarketC;
            // A null SMaxAvgAt gives an empty string here.
            var vrMarketAP = SMaxAvgAt.ToString();
            var vrNameV = "";
            // Pads so that the market, the spaces and the period label span 14 characters; for
            // example, "  BTC" (5) and "M5" (2) get 7 spaces, and nothing is added when the text
            // is already longer.
            for (int i = 0; i < 14 - (vrMarketC.Length + vrMarketAP.Length); i++) vrNameV += " ";

            var vrBaseC = BaseC;
            var vrBaseEx = Exch.ToExchangeCode().ToLower();
            var vrBaseV = "";
            for (int i = 0; i < 13 - (vrBaseC.Length + vrBaseEx.Length); i++) vrBaseV += " ";
            UITitle.Title = vrMarketC + vrNameV + vrMarketAP + "       " + vrBaseC + vrBaseV + vrBaseEx;
        }
    }
}
