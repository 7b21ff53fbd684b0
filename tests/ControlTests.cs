/*
 * Puts SortableListing and ElrobexTreeview controls on a real, shown Form and checks what they do
 * through their mouse handlers. Each test runs on its own instance: the constructor shows a fresh
 * form, and Dispose closes it and releases Ctrl. Input does not come from a real pointer. Show
 * places a control on the form and lets it lay out, and Raise calls the control's protected On*
 * handlers through reflection. WindowClick instead sends window messages through WndProc, and
 * HoldCtrl writes Mono's X11 key-state table. The asserts fix the layout numbers: listing rows sit
 * 3 pixels apart from y 3, and tree rows are 16 pixels high under a 4-pixel top padding.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalmeTro;
using ZalmeTro.Treeview;
using ZalmeTro.Utility;
using Node = ZalmeTro.Treeview.ElrobexTreeview.ElrobexTreeNode;

namespace Tests
{
    /// <summary>
    /// The controls in a real window (Xvfb), driven by the mouse events their handlers take.
    /// </summary>
    public class ControlTests : IDisposable
    {
        private readonly Form _form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(500, 400) };
        /// <summary>
        /// A single blank 16×16 bitmap, shared by all tests, serves as every button image; a row
        /// gets one button per entry in the array it is given.
        /// </summary>
        private static readonly Image Icon = new Bitmap(16, 16);

        public ControlTests()
        {
            _form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The key-state table is held in a static field and shared by the whole process, so
            // Ctrl is released here as well. Otherwise a test that fails between HoldCtrl(true)
            // and HoldCtrl(false) would leave Ctrl held for the tests after it.
            HoldCtrl(false);
            _form.Close();
            _form.Dispose();
        }

        private T Show<T>(T control) where T : Control
        {
            _form.Controls.Add(control);
            // Refresh and then DoEvents, so pending layout and paint messages are handled before a
            // test reads positions or sizes.
            control.Refresh();
            Application.DoEvents();
            return control;
        }

        private static void Raise(Control control, string handler, EventArgs e)
        {
            // The lookup wants a parameter of exactly e's runtime type, so OnMouseDown needs a
            // MouseEventArgs and OnDoubleClick a plain EventArgs. Invoking Control's declaration
            // still runs the control's own override, because the call is virtual.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// The click count is always 1. The delta is the wheel amount: -120 is one notch turned
        /// toward the user (scrolling down), and positive values scroll up.
        /// </summary>
        private static MouseEventArgs Mouse(MouseButtons button, int x, int y, int delta = 0) => new MouseEventArgs(button, 1, x, y, delta);

        /// <summary>
        /// A left click as the window system delivers it: button down, then up, at x, y.
        /// </summary>
        private static void WindowClick(Control control, int x, int y)
        {
            var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            // 0x201 and 0x202 are the Win32 left-button down and up messages, sent in that order.
            foreach (int message in new[] { 0x201, 0x202 })
            {
                // On the down message, wParam 1 marks the left button as held. lParam packs y into
                // the high 16 bits and x into the low 16, so x 5, y 5 gives 0x50005.
                var m = Message.Create(control.Handle, message, (IntPtr)(message == 0x201 ? 1 : 0), (IntPtr)((y << 16) | x));
                wndProc.Invoke(control, new object[] { m });
            }
        }

        private static void Click(Control control, int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Raise(control, "OnMouseDown", Mouse(button, x, y));
            Raise(control, "OnMouseUp", Mouse(button, x, y));
            // Unlike WindowClick, this calls the handlers directly and skips message handling;
            // Refresh repaints the result before the asserts run.
            control.Refresh();
        }

        /// <summary>
        /// Holds Ctrl down or lets it go in Mono's X11 keyboard state, as a key press on the display does.
        /// </summary>
        private static void HoldCtrl(bool down)
        {
            var driver = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            var keyboard = driver.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            // 0x80 is the key-down bit in a key-state table, and 0 clears it.
            keys[(int)Keys.ControlKey] = (byte)(down ? 0x80 : 0);
        }

        private static string[] Codes(SortableListing list) => list.Items.Select(i => i.getCode()).ToArray();

        [Fact]
        public void ListingAddsRemovesLaysOutAndScrollsRows()
        {
            var list = Show(new SortableListing { Size = new Size(300, 200) });
            var scroll = list.Controls.OfType<VScrollBar>().Single();

            list.GroupAdd("g", "Inputs", Color.LightSteelBlue, false, new Image[0], "group tag");
            list.BatchStart();
            for (int i = 0; i < 6; i++)
            {
                list.ItemAdd("c" + i, "Row " + i, Color.Honeydew, true, new[] { Icon }, i);
            }
            // While a batch is open, added rows stay at Top 0; they are only laid out once
            // BatchStop runs.
            Assert.Equal(0, list.Items[3].Top);
            list.BatchStop();
            list.Refresh();

            // The group plus six rows make 7 items. The group takes index 0, so index 3 holds Row
            // 2, whose tag is 2.
            Assert.Equal(7, list.ItemCount());
            Assert.IsType<SortableListingGroup>(list.ItemGet(0));
            Assert.Equal("group tag", list.ItemGet(0).Tag);
            Assert.Equal(2, list.ItemGet(3).Tag);
            Assert.Equal("Row 2", list.ItemGet(3).getDisplayName());
            // Rows stack one step apart from y 3. Width loses 3 pixels of margin on each side,
            // plus the scroll bar's width while the bar shows.
            int step = list.Items[0].Height + 3;
            Assert.Equal(Enumerable.Range(0, 7).Select(i => 3 + i * step), list.Items.Select(i => i.Top));
            Assert.True(scroll.Visible);
            Assert.Equal(300 - 6 - scroll.Width, list.Items[0].Width);

            // One notch moves the bar by 4, so the first row's Top goes from 3 to -1. Two notches
            // on a row move it 8 more, to 12, which shows the row passes the wheel to its list. A
            // +600 delta stops at 0.
            Raise(list, "OnMouseWheel", Mouse(MouseButtons.None, 10, 10, -120));
            Assert.Equal(4, scroll.Value);
            Assert.Equal(-1, list.Items[0].Top);
            Raise(list.Items[2], "OnMouseWheel", Mouse(MouseButtons.None, 10, 10, -240));
            Assert.Equal(12, scroll.Value);
            Raise(list, "OnMouseWheel", Mouse(MouseButtons.None, 10, 10, 600));
            Assert.Equal(0, scroll.Value);

            // Scrolled to the bottom, rows that are removed let the rest move down with the range.
            Raise(list, "OnMouseWheel", Mouse(MouseButtons.None, 10, 10, -12000));
            // Scrolled to the end, removing c0 keeps the last row's bottom 3 pixels above the
            // 200-pixel height.
            list.ItemRemove(list.Items[1]);
            Assert.Equal(200 - 3, list.Items.Last().Bottom);
            // Index 0 is the group at this point, so removing it leaves c1 to c5.
            list.ItemRemove(0);
            Assert.Equal(new[] { "c1", "c2", "c3", "c4", "c5" }, Codes(list));
            Assert.True(scroll.Visible);
            // Removing c5 leaves four rows that fit, so the bar hides. Rows go back to y 3, and
            // the width loses 2 pixels instead of the bar's width.
            list.ItemRemove(4);
            Assert.False(scroll.Visible);
            Assert.Equal(3, list.Items[0].Top);
            Assert.Equal(300 - 6 - 2, list.Items[0].Width);

            // With four rows, index 4 is past the end and -1 is before the start. Both removals
            // change nothing, and ItemGet gives null for either index.
            list.ItemRemove(4);
            list.ItemRemove(-1);
            Assert.Equal(4, list.ItemCount());
            Assert.Null(list.ItemGet(4));
            Assert.Null(list.ItemGet(-1));

            list.ItemsClear();
            Assert.Equal(0, list.ItemCount());
            // Clearing removes the row controls from the listing as well as the items.
            Assert.Empty(list.Controls.OfType<SortableListingItem>());
        }

        [Fact]
        public void DraggingARowMovesItWhereTheLineShows()
        {
            var list = Show(new SortableListing { Size = new Size(300, 300) });
            foreach (var code in new[] { "a", "b", "c", "d" })
            {
                list.ItemAdd(code, code.ToUpper(), Color.Honeydew, true, new Image[0]);
            }
            var moves = new List<SortableListingItemMoveEndEventArgs>();
            list.ItemMoveEnd += (sender, e) => moves.Add((SortableListingItemMoveEndEventArgs)e);
            var a = list.Items[0];

            // Events go in a's own coordinates, so each move subtracts a.Top to place the pointer
            // at list y.
            Raise(a, "OnMouseDown", Mouse(MouseButtons.Left, 20, 10));
            // Rows are laid out every step pixels from y 3; the pointer goes under c's midpoint.
            int step = a.Height + 3;
            int y = 3 + 3 * step - 5;
            Raise(a, "OnMouseMove", Mouse(MouseButtons.Left, 20, y - a.Top));
            // The indicator sits at d's top, in the gap between c and d.
            Assert.Equal(3 + 3 * step, list.IndicatorPosition());
            Raise(a, "OnMouseUp", Mouse(MouseButtons.Left, 20, y - a.Top));

            // Taking a out and inserting it before d gives b, c, a, d. The event reports a's new
            // index, 2, and a moves to the third row's Top.
            Assert.Equal(new[] { "b", "c", "a", "d" }, Codes(list));
            Assert.Same(a, moves.Single().Item);
            Assert.Equal(2, moves.Single().Index);
            Assert.Equal(3 + 2 * step, a.Top);
            // -1 means no indicator is shown after the drop.
            Assert.Equal(-1, list.IndicatorPosition());
        }

        [Fact]
        public void DragRulesOwnSlotAndFixedRows()
        {
            var list = Show(new SortableListing { Size = new Size(300, 300) });
            foreach (var code in new[] { "a", "b", "c" })
            {
                list.ItemAdd(code, code, Color.Honeydew, true, new Image[0]);
            }
            // This row is added with its movable flag false.
            var fixedRow = list.ItemAdd("fixed", "Fixed", Color.Gainsboro, false, new Image[0]);
            int moves = 0;
            list.ItemMoveEnd += (sender, e) => moves++;
            var b = list.Items[1];

            // Dropped in its own slot, or in the slot just below it: nothing moves.
            int step = b.Height + 3;
            // 3 + step + 5 lies inside b's own slot, and 3 + 2 * step + 5 lies in the top of c's
            // slot, right under b. Dropping at either point leaves the order as it was.
            foreach (int y in new[] { 3 + step + 5, 3 + 2 * step + 5 })
            {
                Raise(b, "OnMouseDown", Mouse(MouseButtons.Left, 20, 10));
                Raise(b, "OnMouseMove", Mouse(MouseButtons.Left, 20, y - b.Top));
                Raise(b, "OnMouseUp", Mouse(MouseButtons.Left, 20, y - b.Top));
            }

            // A row that is not movable starts no drag.
            Raise(fixedRow, "OnMouseDown", Mouse(MouseButtons.Left, 20, 10));
            Raise(fixedRow, "OnMouseMove", Mouse(MouseButtons.Left, 20, 5 - fixedRow.Top));
            // No indicator appears while the fixed row is dragged up to y 5.
            Assert.Equal(-1, list.IndicatorPosition());
            Raise(fixedRow, "OnMouseUp", Mouse(MouseButtons.Left, 20, 5 - fixedRow.Top));

            // None of the three drags raised ItemMoveEnd.
            Assert.Equal(0, moves);
            Assert.Equal(new[] { "a", "b", "c", "fixed" }, Codes(list));
        }

        [Fact]
        public void RowButtonsReportTheirIndex()
        {
            var list = Show(new SortableListing { Size = new Size(400, 300) });
            var item = list.ItemAdd("x", "Three buttons", Color.Honeydew, true, new[] { Icon, Icon, Icon });
            var one = list.ItemAdd("y", "One button", Color.Honeydew, true, new[] { Icon });
            var clicks = new List<SortableListingButtonEventArgs>();
            list.ItemButtonClick += (sender, e) => clicks.Add((SortableListingButtonEventArgs)e);
            // Looks up the row's own button controls by name (btn1 to btn3) without searching
            // deeper children.
            Button Find(SortableListingItem row, string name) => (Button)row.Controls.Find(name, false).Single();

            foreach (var name in new[] { "btn1", "btn2", "btn3" })
            {
                // Sent as window messages, so each button's normal click path runs.
                WindowClick(Find(item, name), 5, 5);
            }
            WindowClick(Find(one, "btn1"), 5, 5);

            // ButtonIndex counts from 1, and it restarts at 1 for each row.
            Assert.Equal(new[] { 1, 2, 3, 1 }, clicks.Select(c => c.ButtonIndex));
            Assert.Equal(new[] { item, item, item, one }, clicks.Select(c => c.Item));
            // A row given one image shows only btn1.
            Assert.True(Find(one, "btn1").Visible);
            Assert.False(Find(one, "btn2").Visible);
            Assert.False(Find(one, "btn3").Visible);

            // SetButtonColors counts from 0: index 0 is btn1 and index 2 is btn3. Index 3 matches
            // no button, so its red never appears. btn2 keeps Honeydew, the color the row was
            // given.
            item.SetButtonColors(0, Color.Gray, Color.Orange);
            item.SetButtonColors(2, Color.Gray, Color.Purple);
            item.SetButtonColors(3, Color.Gray, Color.Red);
            Assert.Equal(new[] { Color.Orange, Color.Honeydew, Color.Purple }, new[] { "btn1", "btn2", "btn3" }.Select(n => Find(item, n).FlatAppearance.MouseOverBackColor));
        }

        /// <summary>
        /// Adds the node under parent and returns it so the caller can keep hold of it.
        /// </summary>
        private static Node Add(Node parent, string text, int image = -1)
        {
            var node = new Node { Text = text, ImageIndex = image };
            parent.Add(node);
            return node;
        }

        /// <summary>
        /// Europe (North, South (Lisbon)) and Asia, with images.
        /// </summary>
        private ElrobexTreeview Tree(out Node europe, out Node south, out Node asia)
        {
            // Two blank images, so image indices 0 and 1 are both valid.
            var images = new ImageList();
            images.Images.Add(new Bitmap(16, 16));
            images.Images.Add(new Bitmap(16, 16));
            var tree = new ElrobexTreeview { Size = new Size(220, 120), ImageList = images };
            europe = new Node { Text = "Europe", ImageIndex = 0 };
            asia = new Node { Text = "Asia", ImageIndex = 1 };
            tree.Add(europe);
            tree.Add(asia);
            Add(europe, "North");
            south = Add(europe, "South");
            Add(south, "Lisbon", 1);
            // Nodes are added before Show, so the first layout already includes them.
            return Show(tree);
        }

        [Fact]
        public void TreeExpandsCollapsesAndScrolls()
        {
            var tree = Tree(out Node europe, out Node south, out Node asia);

            // (8, 8) is near the left edge of row 0, Europe, and a click there toggles Europe's
            // expansion.
            Assert.False(europe.IsExpanded);
            Click(tree, 8, 8);
            Assert.True(europe.IsExpanded);
            // VisibleSize counts a node and its shown descendants: Europe, North and South make 3.
            Assert.Equal(3, europe.VisibleSize);
            // y 40 falls in row 2, South. x 24 is 16 pixels right of the x 8 that toggled Europe,
            // one level deeper, and it toggles South; Lisbon then makes 4.
            Click(tree, 24, 2 * 16 + 8);
            Assert.True(south.IsExpanded);
            Assert.Equal(4, europe.VisibleSize);
            Click(tree, 8, 8);
            Assert.False(europe.IsExpanded);
            Assert.Equal(1, europe.VisibleSize);

            // SetExpand(true) expands every node, so Europe shows all four of its rows.
            tree.SetExpand(true);
            tree.Refresh();
            Assert.True(europe.IsExpanded && south.IsExpanded);
            Assert.Equal(4, europe.VisibleSize);
            // Rows: Europe, North, South, Lisbon, Asia; a click on a row's text selects its node.
            Click(tree, 60, 3 * 16 + 8);
            Assert.Equal("Lisbon", tree.SelectedNodes.Single().Text);

            var scroll = tree.Controls.OfType<VScrollBar>().Single();
            Assert.False(scroll.Visible);
            // Ten more top-level rows make 15 rows of 16 pixels, past the 120-pixel height, so the
            // scroll bar shows.
            for (int i = 0; i < 10; i++)
            {
                tree.Add(new Node { Text = "Region " + i });
            }
            tree.Refresh();
            Assert.True(scroll.Visible);
            Raise(tree, "OnMouseWheel", Mouse(MouseButtons.None, 10, 10, -120));
            tree.Refresh();
            // One notch scrolls by the system's wheel-lines setting, counted in rows. The row
            // under y 8 is then the row at that index.
            int lines = SystemInformation.MouseWheelScrollLines;
            Assert.Equal(lines, scroll.Value);
            Click(tree, 60, 8);
            Assert.Equal(new[] { "Europe", "North", "South", "Lisbon", "Asia", "Region 0", "Region 1" }[lines], tree.SelectedNodes.Single().Text);

            tree.SetExpand(false);
            tree.Refresh();
            Assert.Equal(1, europe.VisibleSize);
        }

        [Fact]
        public void TreeSelectsByClickCtrlClickAndRubberBand()
        {
            var tree = Tree(out Node europe, out Node south, out Node asia);
            tree.SetExpand(true);
            tree.Refresh();
            string[] Selected() => tree.SelectedNodes.Select(n => n.Text).ToArray();

            // Row 1 runs from y 20 to 36, under the 4-pixel top padding.
            Click(tree, 60, 16 + 18);
            Assert.Equal(new[] { "North" }, Selected());
            // With Ctrl held, a click toggles its row: South is added, then North is removed.
            HoldCtrl(true);
            Click(tree, 60, 2 * 16 + 8);
            Assert.Equal(new[] { "North", "South" }, Selected());
            Click(tree, 60, 16 + 8);
            Assert.Equal(new[] { "South" }, Selected());
            HoldCtrl(false);

            // A band from the right of row 0 down to a quarter of the way into row 2 takes rows 0 and 1.
            Raise(tree, "OnMouseDown", Mouse(MouseButtons.Left, 150, 2));
            Raise(tree, "OnMouseMove", Mouse(MouseButtons.Left, 40, 40));
            Raise(tree, "OnMouseUp", Mouse(MouseButtons.Left, 40, 40));
            Assert.Equal(new[] { "Europe", "North" }, Selected());

            // A band under 4 pixels is a click on its row.
            Raise(tree, "OnMouseDown", Mouse(MouseButtons.Left, 60, 3 * 16 + 5));
            Raise(tree, "OnMouseMove", Mouse(MouseButtons.Left, 62, 3 * 16 + 7));
            Raise(tree, "OnMouseUp", Mouse(MouseButtons.Left, 62, 3 * 16 + 7));
            Assert.Equal(new[] { "Lisbon" }, Selected());

            // Removing Europe takes Lisbon out of the selection, and the rows it left are empty.
            tree.Remove(europe);
            tree.Refresh();
            Assert.Empty(Selected());
            // y 56 was Lisbon's row. Only Asia remains, in row 0, so nothing lies under that
            // point.
            Click(tree, 60, 3 * 16 + 8);
            Assert.Empty(Selected());
            Click(tree, 60, 8);
            Assert.Equal(new[] { "Asia" }, Selected());
            // Clearing the tree also empties the selection.
            tree.Clear();
            Assert.Empty(Selected());
        }

        [Fact]
        public void TreeCallsBackOnDoubleAndRightClick()
        {
            var tree = Tree(out Node europe, out Node south, out Node asia);
            int doubleClicks = 0;
            var rightClicks = new List<Point>();
            tree.OnDoubleClick = () => doubleClicks++;
            tree.OnRightClick = point => rightClicks.Add(point);

            // With Europe collapsed, row 1 is Asia.
            Click(tree, 60, 16 + 8);
            // A double click is raised, followed by the mouse up that comes after it. The callback
            // runs once, and Asia stays the only selected node.
            Raise(tree, "OnDoubleClick", EventArgs.Empty);
            Raise(tree, "OnMouseUp", Mouse(MouseButtons.Left, 60, 16 + 8));
            Assert.Equal(1, doubleClicks);
            Assert.Same(asia, tree.SelectedNodes.Single());

            // A right click selects the row under the pointer and hands the click point to
            // OnRightClick.
            Click(tree, 60, 8, MouseButtons.Right);
            Assert.Same(europe, tree.SelectedNodes.Single());
            Assert.Equal(new[] { new Point(60, 8) }, rightClicks);
        }
    }
}
