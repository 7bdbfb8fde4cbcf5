/*
 * Builds one display item for a frame report. The report constructor makes a heading from the data
 * type and data time, a "sent at" line from the report time, and a body listing each market pair
 * with its signal reports. The parameterless constructor gives a hidden, empty item. MainContent
 * is computed from MainContentObject on its first read and then cached.
 */
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.DTO;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using IBot.Data;

namespace telrizo.FOMO.Core {
    public class UIFilterSetNotificationItem : MvxViewModel {
        String SetNotiId;
        public string OrgSetName;
        float _visible;
        public float Visible { get { return _visible; } set { SetProperty(ref _visible, value); } }
        string _sn;
        public string SetName { get { return _sn; } set { SetProperty(ref _sn, value); } }
        string _tm;
        public string Time { get { return _tm; } set { SetProperty(ref _tm, value); } }

        public string MainContentObject;
        string _mc;
        public string MainContent { get { if (_mc == null) { _mc = MainContentObject?.ToString() ?? "?"; } return _mc; } }

        public UIFilterSetNotificationItem() {
            Visible = 0;
            OrgSetName = "";
            SetName = "";
            Time = "";
            MainContentObject = "";
        }

        public UIFilterSetNotificationItem(DBCtx db, DBFrameReport i) {
            Visible = 1;

            SetName = (DataType)i.DataType + " : " + i.DataTime.ToLocalTime().ToString("HH:mm");
            Time = "sent at " + i.ReportTime.ToLocalTime().ToString("HH:mm");

            var mainContent = "";
            foreach (var market in i.GetMarketReportContent()) {
                string s;
                var raw = market.PairName;
                // Pads the slash, so "BTC/USDT" becomes "BTC / USDT". If the pair name is null,
                // the catch keeps it and the line stays empty.
                try { s = raw.Replace("/", " / "); } catch { s = raw; }
                mainContent += $"\n{s}";
                foreach (var sig in market.SignalReports) {
                    // Each signal goes on its own line, indented four spaces, with its exchanges
                    // joined by "; ". For example, a signal with two exchanges gives "    Name (A;
                    // B)".
                    mainContent += $"\n    {sig.SignalConfigName} ({String.Join("; ", sig.Exchanges)})";
                }
            }
            MainContentObject = mainContent ?? "";
        }
    }
}
