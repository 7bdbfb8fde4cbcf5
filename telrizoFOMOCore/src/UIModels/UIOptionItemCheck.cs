/*
 * Bindable checkbox row built from a RefinerItemData, holding a check state, a title and an id.
 */
using System;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Core.UIModels
{
    public class UIOptionItemCheck : MvxViewModel
    {
        bool _ck;
        public bool Checked
        {
            get => _ck;
            set { SetProperty(ref _ck, value, nameof(Checked)); }
        }

        string _ti;
        public string Title
        {
            get => _ti;
            set { SetProperty(ref _ti, value, nameof(Title)); }
        }

        public UIOptionItemCheck(RefinerItemData p)
        {
            ExtraId = p.ExtraId;
            Title = p.Title;
            Checked = p.Checked;
            // Uppercased copy of the title, taken once; later Title changes do not update it, and
            // a null title leaves it null.
            SearchString = Title?.ToUpper();
        }

        public long ExtraId;

        public string SearchString;
    }
}
