/*
 * Event data naming a filter and a market whose state changed, with flags that tell whether the
 * points, the satisfied state, or both changed.
 */
using System;

namespace IBot.Data
{
    public class FilterStateChangedEventArgs : EventArgs
    {
        public Filter Filter { get; private set; }
        public Market Market { get; private set; }
        public bool IsPointChanged { get; private set; }
        public bool IsSatisfactoryChanged { get; private set; }

        internal FilterStateChangedEventArgs(Filter filter, Market market, bool isPointChanged, bool isSatisfactoryChanged)
        {
            this.Filter = filter;
            this.Market = market;
            this.IsPointChanged = isPointChanged;
            this.IsSatisfactoryChanged = isSatisfactoryChanged;
        }
    }
}
