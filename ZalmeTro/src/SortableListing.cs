/*
 * Lays out item controls as a vertical stack of equal-height rows with a pixel-based scrollbar,
 * and lets one row be dragged to a new place. Adding, removing, scrolling and resizing all run
 * ItemsReposition, which recomputes each row's location, the scrollbar range and
 * positionalIndexes. BatchStart and BatchStop put that work off until the end of a batch. A drag
 * begins when an item calls CustomDragStart, and mouse moves feed SetCustomDragPosition.
 * IndicatorPosition maps the pointer's y to a drop slot, which Paint draws as a line. On mouse up,
 * CustomDragStop moves the item in the list and raises ItemMoveEnd.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZalmeTro.Properties;

using ZalmeTro.Utility;

namespace ZalmeTro
{
    public class SortableListing : UserControl
    {
        private const int verticalPadding = 3;
        private const int verticalItemPadding = 3;
        private const int horizontalPadding = 3;
        /// <summary>
        /// True while ItemsReposition assigns scrollbar values, so the ValueChanged those
        /// assignments raise does not start a second reposition.
        /// </summary>
        public bool isPositioning = false;
        /// <summary>
        /// While set, ItemsReposition returns at once, so many adds cost one layout pass.
        /// </summary>
        private bool inBatch = false;
        /// <summary>
        /// Item being dragged, or null when no drag is active; the drop indicator is drawn only
        /// while it is set.
        /// </summary>
        private SortableListingItem draggie = null;
        private int lastDragY = 0;
        /// <summary>
        /// Drop slot from 0 to Count, where Count means after the last row; written by
        /// IndicatorPosition and read by CustomDragStop.
        /// </summary>
        private int lastDragIndex = 0;
        private IContainer components;
        private VScrollBar vScroll;
        private List<SortableListingItem> items = new List<SortableListingItem>();

        /// <summary>
        /// Colour of the 2-pixel drop indicator line drawn in Paint.
        /// </summary>
        public Color draggieBarColor = Color.FromArgb(255, 203, 203, 203);

        /// <summary>
        /// For each row, its bottom edge plus the row gap, in control coordinates after scrolling;
        /// rebuilt on every reposition.
        /// </summary>
        private List<int> positionalIndexes = new List<int>();

        /// <summary>
        /// Indicator y from the previous mouse move, kept so the control repaints only when the
        /// slot changes.
        /// </summary>
        private int lastDraggieIndicator = -1;

        /// <summary>
        /// Returns the live list, so adding to it directly skips Controls.Add and repositioning.
        /// </summary>
        public List<SortableListingItem> Items
        {
            get { return items; }
        }

        public event EventHandler ItemButtonClick;

        public event EventHandler ItemMoveEnd;

        public SortableListing()
        {
            // With no items yet, ItemsReposition only resets and hides the scrollbar.
            InitializeComponent();
            ItemsReposition();

            MouseWheel += SortableListing_MouseWheel;
        }

        public void OnMouseWheelEvent(MouseEventArgs e)
        {
            // Scroll units are pixels, and integer division makes one standard wheel notch move
            // one pixel; a partial notch moves none.
            int value = vScroll.Value - e.Delta / SystemInformation.MouseWheelScrollDelta;
            if (value < 0)
            {
                value = 0;
            }
            if (value > vScroll.Maximum)
            {
                value = vScroll.Maximum;
            }

            vScroll.Value = value;
        }

        public void SortableListing_MouseWheel(object sender, MouseEventArgs e)
        {
            // One notch moves four pixels; a Delta of +240 gives value minus 8, clamped to
            // 0..Maximum.
            int value = vScroll.Value - (e.Delta / SystemInformation.MouseWheelScrollDelta) * 4;
            if (value < 0)
            {
                value = 0;
            }
            if (value > vScroll.Maximum)
            {
                value = vScroll.Maximum;
            }

            vScroll.Value = value;
        }

        public void BatchStart()
        {
            inBatch = true;
        }

        public void BatchStop()
        {
            // Clearing the flag first lets the single deferred reposition actually run.
            inBatch = false;
            ItemsReposition();
        }

        public void GroupAdd(string code, string name, Color color, bool isEditable, Image[] icons, object tag = null)
        {
            var item = new SortableListingGroup(this, code, name, color, isEditable, icons);
            item.Tag = tag;

            items.Add(item);

            Controls.Add(item);
            ItemsReposition();

        }

        /// <summary>
        /// Unlike GroupAdd, this returns the created item so the caller can keep a reference to it.
        /// </summary>
        public SortableListingItem ItemAdd(string code, string name, Color color, bool isEditable, Image[] icons, object tag = null)
        {
            var item = new SortableListingItem(this, code, name, color, isEditable, icons);
            item.Tag = tag;

            items.Add(item);

            Controls.Add(item);
            ItemsReposition();

            return item;
        }

        /// <summary>
        /// Every row takes the first row's height and the same width, and rows sit at fixed steps
        /// of height plus gap, moved up by the scroll value.
        /// </summary>
        private void ItemsReposition()
        {
            if (inBatch)
            {
                return;
            }

            if (items.Count == 0)
            {
                vScroll.Minimum = 0;
                vScroll.Value = 0;
                vScroll.Maximum = 0;
                vScroll.Visible = false;
                return;
            }

            vScroll.Location = new Point(Width - vScroll.Width, 0);
            vScroll.Height = Height;

            isPositioning = true;

            // Example: three rows of height 30 give a total height of 3 + 3 × 33 = 102.
            int itemHeight = this.items[0].Size.Height;

            int totalHeight = verticalPadding;
            for (int i = 0; i < this.items.Count; i++)
            {
                totalHeight += itemHeight + verticalItemPadding;
            }

            int scrollMargin = 2;
            int itemWidth = this.Size.Width - horizontalPadding * 2 - scrollMargin;
            // When rows overflow, the width leaves room for the scrollbar instead of the 2-pixel
            // margin.
            if (totalHeight > Height)
            {
                itemWidth = this.Size.Width - horizontalPadding * 2 - vScroll.Width;
            }

            // The scroll value is first brought within the range set below, so the rows are
            // placed with the value that the scrollbar keeps.
            int scrollValue = totalHeight > Height ? Math.Min(vScroll.Value, totalHeight - Height) : 0;
            int nextHeight = verticalPadding;
            positionalIndexes.Clear();
            for (int i = 0; i < this.items.Count; i++)
            {
                var item = this.items[i];
                item.Location = new Point(horizontalPadding, nextHeight - scrollValue);
                item.Size = new Size(itemWidth, itemHeight);
                nextHeight += itemHeight + verticalItemPadding;

                // With scroll 0, rows of 30 give the values 36, 69, 102, …
                positionalIndexes.Add(nextHeight - scrollValue);
            }

            if (nextHeight > Height)
            {
                // Example: 102 pixels of rows in an 80-pixel control give a Maximum of 22; with
                // LargeChange 1, Value can reach it.
                int scrollMaximum = nextHeight - Height;
                if (vScroll.Maximum != scrollMaximum)
                {
                    vScroll.Maximum = scrollMaximum;
                }
                vScroll.Visible = true;
            } else
            {
                vScroll.Minimum = 0;
                vScroll.Value = 0;
                vScroll.Maximum = 0;
                vScroll.Visible = false;
            }

            isPositioning = false;

            // Repaints so the drop indicator is redrawn against the new row positions.
            Invalidate();
        }

        /// <summary>
        /// Removes every row without repositioning, so the scrollbar keeps its range until the next
        /// layout pass.
        /// </summary>
        public void ItemsClear()
        {
            for (int i = 0; i < this.items.Count; i++)
            {
                var item = this.items[i];
                Controls.Remove(item);
            }
            this.items.Clear();
        }

        public int ItemCount()
        {
            return items.Count;
        }

        public void ItemRemove(SortableListingItem item)
        {
            Controls.Remove(item);
            this.items.Remove(item);
            ItemsReposition();
        }

        /// <summary>
        /// An out-of-range index removes nothing, but the layout is still recomputed.
        /// </summary>
        public void ItemRemove(int index)
        {
            if (index >= 0 && index < items.Count)
            {
                var item = this.items[index];

                Controls.Remove(item);
                this.items.RemoveAt(index);
            }
            ItemsReposition();
        }

        /// <summary>
        /// Called by an item when one of its buttons is clicked; the item is both the sender and
        /// the Item in the args.
        /// </summary>
        internal void ItemEdit(SortableListingItem item, int buttonIndex)
        {
            if (ItemButtonClick != null)
            {
                var eventArgs = new SortableListingButtonEventArgs()
                {
                    ButtonIndex = buttonIndex,
                    Item = item
                };

                ItemButtonClick(item, eventArgs);
            }
        }

        /// <summary>
        /// Position is a y coordinate in this control; the method invalidates only when the
        /// computed indicator line moves.
        /// </summary>
        public void SetCustomDragPosition(int position)
        {
            lastDragY = position;

            int nextIndicatorValue = IndicatorPosition();

            if (nextIndicatorValue != lastDraggieIndicator)
            {
                Invalidate();
            }

            lastDraggieIndicator = nextIndicatorValue;
        }

        /// <summary>
        /// Finds the first row whose threshold, positionalIndexes[i] minus half a row height, lies
        /// below the pointer. With rows of 30 and scroll 0, the thresholds are 21, 54, 87, so y =
        /// 40 gives slot 1. The method then returns 3 − scroll + 33 × 1 = 36. It returns -1 when
        /// nothing is being dragged.
        /// </summary>
        public int IndicatorPosition()
        {
            if (draggie != null && items.Count > 0)
            {
                int itemHeight = this.items[0].Size.Height;

                int calculatedDragIndex = -1;
                for (int i = 0; i < items.Count; i++)
                {
                    if (lastDragY < positionalIndexes[i] - (itemHeight / 2))
                    {
                        calculatedDragIndex = i;
                        break;
                    }
                }

                if (calculatedDragIndex == -1)
                {
                    calculatedDragIndex = items.Count;
                }

                // A side effect: Paint and mouse moves keep the slot current for CustomDragStop.
                lastDragIndex = calculatedDragIndex;

                int totalHeight = verticalPadding - vScroll.Value;
                int precedingItemHeights = (itemHeight + verticalItemPadding) * calculatedDragIndex;

                return totalHeight + precedingItemHeights;
            }

            return -1;
        }

        private void SortableListing_MouseMove(object sender, MouseEventArgs e)
        {
            SetCustomDragPosition(e.Y);
        }

        internal void CustomDragStart(SortableListingItem item)
        {
            draggie = item;
        }

        private void SortableListing_Paint(object sender, PaintEventArgs e)
        {
            if (draggie != null && items.Count > 0)
            {
                int nextIndicatorValue = IndicatorPosition();

                using (Pen pen = new Pen(draggieBarColor, 2.0f))
                {
                    // The line sits 2 pixels above the slot's top edge and stops short of the
                    // scrollbar.
                    e.Graphics.DrawLine(pen, new Point(2, nextIndicatorValue - 2), new Point(Width - horizontalPadding - vScroll.Width + 1, nextIndicatorValue - 2));
                }
            }
        }

        internal void CustomDragStop()
        {
            if (draggie == null)
            {
                return;
            }
            int itemIndex = items.IndexOf(draggie);

            // Removing the item first shifts later slots up by one. Example: moving item 0 to slot
            // 2 inserts it at index 1.
            int newDragIndex = itemIndex < lastDragIndex ? lastDragIndex - 1 : lastDragIndex;

            // Dropping on its own slot or the one just below it changes nothing, so no ItemMoveEnd
            // is raised.
            if (newDragIndex == itemIndex)
            {
                draggie = null;
                ItemsReposition();
                return;
            }

            items.Remove(draggie);
            items.Insert(newDragIndex, draggie);

            // Builds a new list without null entries, which also replaces the reference that Items
            // hands out.
            items = items.Where(x => x != null).ToList();
            ItemsReposition();

            if (ItemMoveEnd != null)
            {
                var eventArgs = new SortableListingItemMoveEndEventArgs()
                {
                    Index = items.IndexOf(draggie),
                    Item = draggie
                };

                ItemMoveEnd(draggie, eventArgs);
            }
            draggie = null;
        }

        private void vScroll_ValueChanged(object sender, EventArgs e)
        {
            // Runs only for scrolling by the user or the wheel, not for values set during layout.
            if (!isPositioning)
            {
                ItemsReposition();
            }
        }

        private void SortableListing_MouseUp(object sender, MouseEventArgs e)
        {
            CustomDragStop();
        }

        private void SortableListing_Resize(object sender, EventArgs e)
        {
            ItemsReposition();
        }

        /// <summary>
        /// Returns null instead of throwing when i is outside 0..Count−1.
        /// </summary>
        public SortableListingItem ItemGet(int i)
        {
            if (i < 0)
            {
                return null;
            }

            if (i >= items.Count)
            {
                return null;
            }

            return items[i];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LargeChange is 1 so that Maximum is itself a reachable Value. This wires the paint,
        /// mouse and resize handlers the drag logic depends on.
        /// </summary>
        private void InitializeComponent()
        {
            this.vScroll = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            //
            // vScroll
            //
            this.vScroll.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScroll.LargeChange = 1;
            this.vScroll.Location = new System.Drawing.Point(331, 0);
            this.vScroll.Name = "vScroll";
            this.vScroll.Size = new System.Drawing.Size(17, 452);
            this.vScroll.TabIndex = 0;
            this.vScroll.ValueChanged += new System.EventHandler(this.vScroll_ValueChanged);
            //
            // SortableListing
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vScroll);
            this.Name = "SortableListing";
            this.Size = new System.Drawing.Size(348, 452);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SortableListing_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SortableListing_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SortableListing_MouseUp);
            this.Resize += new System.EventHandler(this.SortableListing_Resize);
            this.ResumeLayout(false);

        }
    }
}
