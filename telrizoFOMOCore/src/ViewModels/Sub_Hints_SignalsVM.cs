/*
 * Turns the hint DTOs from SignalServices.GetHints into UI list items, one per DTO and in the same
 * order. Prepare stores a list given to it alongside the parent HomeVM.
 */
using MvvmCross.Commands;
using System.Threading.Tasks;
using System.Collections.Generic;
using telrizo.FOMO.Core.Services;
using telrizo.FOMO.Core.DTO;
using System;
using telrizo.FOMO.Core.UIModels;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_Hints_SignalsVM : _BaseSubViewVM<HomeVM, List<UISignalListItem>>
    {
        public static async Task<List<UISignalListItem>> LoadData()
        {
            List<UISignalListItem> RS = new List<UISignalListItem>();
            // The service call is awaited directly rather than wrapped in Task.Run as the news
            // loaders are.
            foreach (HintData dto in await SignalServices.GetHints())
                RS.Add(new UISignalListItem(dto));
            return RS;
        }

        public List<UISignalListItem> Collection { get; private set; }
        public HomeVM ParentVM => base.ParentVM as HomeVM;
        public override void Prepare(Pair<HomeVM, List<UISignalListItem>> parameter)
        {
            base.Prepare(parameter);
            Collection = parameter.Param;
        }
    }
}
