/*
 * Carries the clicked row and which of its buttons was pressed.
 */
using System;

namespace ZalmeTro.Utility
{
    public class SortableListingButtonEventArgs : EventArgs
    {
        public SortableListingItem Item { get; set; }
        public int ButtonIndex { get; set; }
    }
}
