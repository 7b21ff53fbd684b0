/*
 * Carries the moved row and its final index after a drag.
 */
using System;

namespace ZalmeTro.Utility
{
    public class SortableListingItemMoveEndEventArgs : EventArgs
    {
        public SortableListingItem Item { get; set; }
        public int Index { get; set; }
        public bool Cancel { get; set; }
    }
}
