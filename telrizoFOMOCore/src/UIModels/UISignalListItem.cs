/*
 * View models for signal lists. UISignalListItem turns a stored editor signal or a HintData into a
 * coin name, a local time and one multi-line text body. TestItem is a bindable title used for the
 * Items collection, which starts with three fixed entries.
 */
using telrizo.FOMO.Core.DB;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace telrizo.FOMO.Core.UIModels
{
    public class TestItem : MvxViewModel
    {
        string _cn;
        public string Title
        {
            get => _cn;
            set { SetProperty(ref _cn, value, nameof(Title)); }
        }

        public TestItem(string v)
        {
            Title = v;
        }
    }
    public class UISignalListItem : MvxViewModel
    {
        DateTime _tm;
        public DateTime Time
        {
            get => _tm;
            set
            {
                // ToLocalTime treats a value of unspecified kind as UTC and leaves a local value
                // unchanged, so setting an already converted value does not shift it twice.
                value = value.ToLocalTime();
                SetProperty(ref _tm, value, nameof(Time));
            }
        }

        string _cn;
        public string CoinName
        {
            get => _cn;
            set { SetProperty(ref _cn, value, nameof(CoinName)); }
        }


        string _bd;
        public string Body
        {
            get => _bd;
            set { SetProperty(ref _bd, value, nameof(Body)); }
        }

        ObservableCollection<TestItem> _d = new ObservableCollection<TestItem>
        {
            new TestItem("AAA"),
            new TestItem("BBB"),
            new TestItem("CCC"),
        };
        /// <summary>
        /// Replacing the whole collection raises a change for Items; changes inside it are reported
        /// by the collection itself.
        /// </summary>
        public ObservableCollection<TestItem> Items { get => _d; set { _d = value; RaisePropertyChanged(() => Items); } }

        public UISignalListItem()
        {
        }

        public UISignalListItem(DBEditorSignal i)
        {
            CoinName = i.CoinName;
            Time = i.CreatedOn;
            // Fields are separated by blank lines, and StopLoss is formatted with the current
            // culture; both constructors build the same text.
            var xVR = $"Exchange: {i.Exchange}";
            xVR += $"\n\nBUY: {i.Buy}";
            xVR += $"\n\nShort Term Target: {i.ShortTermTarget}";
            xVR += $"\n\nMiddle Term Target: {i.MiddleTermTarget}";
            xVR += $"\n\nLong Term Target: {i.LongTermTarget}";
            xVR += $"\n\nStop Loss: {i.StopLoss}";
            Body = xVR;
        }

        public UISignalListItem(DTO.HintData i)
        {
            CoinName = i.CoinName;
            Time = i.CreatedOn;
            var xVR = $"Exchange: {i.Exchange}";
            xVR += $"\n\nBUY: {i.Buy}";
            xVR += $"\n\nShort Term Target: {i.ShortTermTarget}";
            xVR += $"\n\nMiddle Term Target: {i.MiddleTermTarget}";
            xVR += $"\n\nLong Term Target: {i.LongTermTarget}";
            xVR += $"\n\nStop Loss: {i.StopLoss}";
            Body = xVR;
        }
    }
}
