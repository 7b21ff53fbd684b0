/*
 * Draws a tree of nodes on a UserControl by hand and turns mouse input into selection, expansion,
 * rubber-band selection and drag-and-drop. Root nodes sit in a list, and each node holds its child
 * list, a parent link, an expanded flag and a cached count of the rows it occupies. OnPaint walks
 * the expanded tree depth-first from the scroll offset. It draws the connector lines straight away
 * and queues text, images and expand boxes to draw afterwards. It also records which node fills
 * each on-screen row in _visibleNodes, and the mouse handlers hit-test against that map, so clicks
 * resolve against the last paint. Structural changes set _invalidateCount so the next paint
 * recounts the rows that size the vertical scrollbar, while BeginUpdate and EndUpdate hold back
 * painting during batches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalmeTro.Treeview
{
    /// <summary>
    /// Paint and mouse handling share the row map, the selection list and the drag flags below, so
    /// a handler only sees the layout that the latest OnPaint produced.
    /// </summary>
    public class ElrobexTreeview : UserControl
    {
        /// <summary>
        /// True between BeginUpdate and EndUpdate; OnPaint returns without drawing, and Add and
        /// Remove skip their Invalidate.
        /// </summary>
        private bool _updating = false;
        /// <summary>
        /// Total rows of every expanded branch, summed from each root's CalculateSize; recomputed
        /// in OnPaint only when _invalidateCount is set, and used for the vertical scrollbar
        /// maximum.
        /// </summary>
        private int _visibleCount = 0;
        /// <summary>
        /// One slot per on-screen row, holding the node drawn there and the x of its expand box;
        /// slot 0 is the first row under the top padding, and rows above the top are never stored.
        /// </summary>
        private VisibleNode[] _visibleNodes;
        /// <summary>
        /// Slot count of _visibleNodes at the last paint, compared with the new row count to decide
        /// whether to reallocate.
        /// </summary>
        private int _currentVisibleNodes = 0;
        /// <summary>
        /// Kept in step with each node's Selected flag; every handler that changes one changes the
        /// other.
        /// </summary>
        private List<ElrobexTreeNode> _selectedNodes = new List<ElrobexTreeNode>();
        /// <summary>
        /// Only root nodes; children are reached through each node's child list.
        /// </summary>
        private List<ElrobexTreeNode> _nodes = new List<ElrobexTreeNode>();
        /// <summary>
        /// Row height in pixels; it must stay positive, since OnPaint and every mouse handler
        /// divide by it to turn a y into a row.
        /// </summary>
        private int _itemHeight = 16;
        private int _itemIndent = 16;
        /// <summary>
        /// Fill behind selected labels; the brushes below are built from these colors at each
        /// paint.
        /// </summary>
        private Color _selectedColor = Color.FromArgb(0, 120, 215);
        private Color _backgroundColor = Color.White;
        private Color _textColor = Color.Black;
        private Color _selectedTextColor = Color.White;
        private Color _lineColor = Color.Silver;
        private Color _handleColor = Color.White;
        /// <summary>
        /// Alpha 100 makes the rubber-band fill translucent over the rows.
        /// </summary>
        private Color _dragColor = Color.FromArgb(100, 0, 120, 215);
        /// <summary>
        /// Pens and brushes are created at the start of every OnPaint from the current colors and
        /// disposed at its end, so DrawBox, which uses them, must only run inside a paint.
        /// </summary>
        private Pen _linePen;
        private Pen _dashedPen;
        private Brush _bgBrush;
        private Brush _handleBrush;
        private Brush _textBrush;
        private Brush _selectedTextBrush;
        private Brush _selectedBrush;
        private Brush _draggingBrush;
        /// <summary>
        /// Distance from the start of a label back to its expand box; at depth 0 with default sizes
        /// the text starts at 2 + 0 + 16 = 18, so the box sits at x 6.
        /// </summary>
        private const int EXPAND_OFFSET = 12;
        /// <summary>
        /// Half the box size, used to centre the box on the row and to put the plus and minus
        /// strokes through its middle.
        /// </summary>
        private const int BOX_HEIGHT_DIV_2 = 5;
        private const int BOX_SIZE = 10;
        /// <summary>
        /// The setter builds a Font at half the value, so 16 gives an 8-point font in the current
        /// family; the field's starting value has no effect until the setter runs.
        /// </summary>
        [Description("Amount of indent applied to a new node depth")]
        public int FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                var size = _fontSize / 2;
                this.Font = new Font(this.Font.Name, size);
                Invalidate();
            }
        }
        [Description("Height of each node")]
        public int NodeHeight
        {
            get => _itemHeight;
            set
            {
                _itemHeight = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Pixels added to a label's x for each level of depth.
        /// </summary>
        [Description("Amount of indent applied to a new node depth")]
        public int DepthIndent
        {
            get => _itemIndent;
            set
            {
                _itemIndent = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Each color setter only stores its value and repaints; the new color is picked up when
        /// OnPaint rebuilds the brushes.
        /// </summary>
        [DefaultValue(typeof(Color), "100, 0, 120, 215"), Description("Color of drag background")]
        public Color DragColor
        {
            get => _dragColor;
            set
            {
                _dragColor = value;
                Invalidate();
            }
        }
        [DefaultValue(typeof(Color), "White"), Description("Color of lines")]
        public Color HandleColor
        {
            get => _handleColor;
            set
            {
                _handleColor = value;
                Invalidate();
            }
        }
        [DefaultValue(typeof(Color), "Silver"), Description("Color of lines")]
        public Color LineColor
        {
            get => _lineColor;
            set
            {
                _lineColor = value;
                Invalidate();
            }
        }
        [DefaultValue(typeof(Color), "0, 120, 215"), Description("Background color of selected items")]
        public Color SelectedColor
        {
            get => _selectedColor;
            set
            {
                _selectedColor = value;
                Invalidate();
            }
        }
        [DefaultValue(typeof(Color), "White"), Description("Background color of treeview")]
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                Invalidate();
            }
        }
        [DefaultValue(typeof(Color), "Black"), Description("Font Color")]
        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                Invalidate();
            }
        }
        [DefaultValue(typeof(Color), "White"), Description("Font Color for selected items")]
        public Color SelectedTextColor
        {
            get => _selectedTextColor;
            set
            {
                _selectedTextColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Centres labels vertically in their row; horizontal alignment stays at the default.
        /// </summary>
        private StringFormat CenterFormat = new StringFormat
        {
            LineAlignment = StringAlignment.Center
        };
        /// <summary>
        /// Stored by the FontSize setter; the Font itself carries the halved size.
        /// </summary>
        private int _fontSize = 16;
        /// <summary>
        /// Top margin before the first row; mouse handlers subtract it before dividing by row
        /// height.
        /// </summary>
        private int _paddingY = 4;
        /// <summary>
        /// Left margin for labels, also counted twice in the horizontal scrollbar range.
        /// </summary>
        private int _paddingX = 2;
        /// <summary>
        /// Starts true so the first paint counts rows; set again by Add, Remove, SetExpand and node
        /// changes that alter how many rows show.
        /// </summary>
        private bool _invalidateCount = true;
        /// <summary>
        /// Returns the live list rather than a copy, and the same list is handed to DoDragDrop as
        /// drag data.
        /// </summary>
        public List<ElrobexTreeNode> SelectedNodes => _selectedNodes;
        /// <summary>
        /// Must be set whenever any node has an ImageIndex above -1, because OnPaint reads its
        /// ImageSize and draws from it.
        /// </summary>
        public ImageList ImageList { get; set; }
        /// <summary>
        /// InitializeComponent has to run first, because it creates the two scrollbars whose Scroll
        /// events are wired here.
        /// </summary>
        public ElrobexTreeview()
        {
            InitializeComponent();
            MouseUp += ElrobexTreeview_MouseUp;
            MouseDown += ElrobexTreeview_MouseDown;
            MouseMove += ElrobexTreeview_MouseMove;
            QueryContinueDrag += ElrobexTreeview_QueryContinueDrag;
            MouseWheel += ElrobexTreeview_MouseWheel;
            DoubleClick += ElrobexTreeview_DoubleClick;
            scrollVert.Scroll += ScrollVert_Scroll;
            scrollHorizontal.Scroll += ScrollHorizontal_Scroll;
            Resize += ElrobexTreeview_Resize;
        }

        /// <summary>
        /// A size change alters the row slot count and both scrollbar ranges, which are only worked
        /// out during paint.
        /// </summary>
        private void ElrobexTreeview_Resize(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Each full wheel notch moves by the system's scroll-line count of rows; for example a
        /// delta of -120 with 3 lines adds 3 to the value. Because of integer division, a delta
        /// under one notch moves nothing. The result is clamped to 0 through Maximum.
        /// </summary>
        private void ElrobexTreeview_MouseWheel(object sender, MouseEventArgs e)
        {
            var value = scrollVert.Value - (e.Delta / SystemInformation.MouseWheelScrollDelta * SystemInformation.MouseWheelScrollLines);
            if (value < 0)
            {
                value = 0;
            }
            if (value >= scrollVert.Maximum)
            {
                value = scrollVert.Maximum;
            }

            // Setting Value in code raises no Scroll event, so the repaint is requested directly
            // below.
            scrollVert.Value = value;

            Invalidate();
        }

        /// <summary>
        /// OnPaint reads the scrollbar value itself, so a repaint is all a scroll needs.
        /// </summary>
        private void ScrollVert_Scroll(object sender, ScrollEventArgs e)
        {
            Invalidate();
        }

        private void ScrollHorizontal_Scroll(object sender, ScrollEventArgs e)
        {
            Invalidate();
        }
        /// <summary>
        /// Rubber-band rectangle in client coordinates, rebuilt by CalculateDragSize on each mouse
        /// move.
        /// </summary>
        private Rectangle _selectRect;
        private Point _startDrag;
        /// <summary>
        /// Latest pointer position during a rubber-band drag; the opposite corner to _startDrag.
        /// </summary>
        private Point _lastMousePosition;
        /// <summary>
        /// True while the left button moves after a press that did not land on a selected node;
        /// cleared in MouseUp.
        /// </summary>
        private bool _dragging = false;
        /// <summary>
        /// Called with the client location after a right click lands on a label.
        /// </summary>
        public Action<Point> OnRightClick;
        /// <summary>
        /// Called from MouseUp after a double click, and only when exactly one node is selected.
        /// </summary>
        public Action OnDoubleClick;
        /// <summary>
        /// The selected node under the pointer at MouseDown, or null; when it is set, a left-button
        /// move starts drag-and-drop instead of a rubber band.
        /// </summary>
        ElrobexTreeNode _mouseDownNode;
        /// <summary>
        /// Normalises the two corners into a rectangle with positive size; a start of (50,40) and a
        /// pointer at (20,70) give x 20, y 40, width 30, height 30.
        /// </summary>
        private void CalculateDragSize()
        {
            Point topLeft = _startDrag;

            // Calculate the top-left corner of the rectangle.
            if (_lastMousePosition.X < _startDrag.X)
            {
                topLeft.X = _lastMousePosition.X;
            }
            if (_lastMousePosition.Y < _startDrag.Y)
            {
                topLeft.Y = _lastMousePosition.Y;
            }

            // Create the selection rectangle.
            _selectRect = new Rectangle(topLeft.X, topLeft.Y,
                Math.Abs(_startDrag.X - _lastMousePosition.X),
                Math.Abs(_startDrag.Y - _lastMousePosition.Y));
        }
        /// <summary>
        /// The weak back-reference lets node-level Add and SetExpanded flag a recount without the
        /// node keeping the control alive. Only the root gets it here, and its descendants get it
        /// when the paint walk reaches them.
        /// </summary>
        public void Add(ElrobexTreeNode item)
        {
            item._treeview = new WeakReference<ElrobexTreeview>(this);
            _nodes.Add(item);
            _invalidateCount = true;
            if (!_updating)
            {
                Invalidate();
            }
        }
        /// <summary>
        /// Only roots are held in _nodes, so for any other node that list is left unchanged, but
        /// the selection pruning below runs either way.
        /// </summary>
        public void Remove(ElrobexTreeNode item)
        {
            _nodes.Remove(item);
            // The removed node and its descendants leave the selection.
            foreach (var node in _selectedNodes.ToList())
            {
                var ancestor = node;
                // Climbs the parent chain; it stops on item when node is item or lies below it,
                // and on null otherwise.
                while (ancestor != null && ancestor != item)
                {
                    ancestor = ancestor._parent;
                }
                if (ancestor != null)
                {
                    node.Selected = false;
                    _selectedNodes.Remove(node);
                }
            }
            _invalidateCount = true;
            if (!_updating)
            {
                Invalidate();
            }
        }
        /// <summary>
        /// Sets the flag on every node of every root inside one update, so there is a single
        /// repaint. The nodes' cached sizes are refreshed by the recount that _invalidateCount
        /// triggers in the next paint.
        /// </summary>
        public void SetExpand(bool expanded)
        {
            try
            {
                BeginUpdate();
                for (int i = 0; i < _nodes.Count; i++)
                {
                    _nodes[i].SetExpand(expanded);
                }

                _invalidateCount = true;
            }
            finally
            {
                EndUpdate();
            }
        }
        /// <summary>
        /// The selection is cleared first, while its nodes still carry their flags; then each
        /// root's subtree is unlinked and the root list emptied, with one repaint at EndUpdate.
        /// </summary>
        public void Clear()
        {
            try
            {
                BeginUpdate();
                ClearSelection();
                for (int i = 0; i < _nodes.Count; i++)
                {
                    _nodes[i].Clear();
                }

                _nodes.Clear();
            }
            finally
            {
                EndUpdate();
            }
        }
        /// <summary>
        /// No nesting count: a single EndUpdate ends any number of BeginUpdate calls.
        /// </summary>
        public void BeginUpdate()
        {
            _updating = true;
        }
        public void EndUpdate()
        {
            _updating = false;
            Invalidate();
        }
        /// <summary>
        /// Builds the hit-test map and draws in the same pass, so the row map always matches what
        /// is on screen after a paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if(_updating)
            {
                return;
            }

            // The recount walks every root through CalculateSize, which also refreshes each node's
            // cached _visibleSize used below for connector lengths.
            if (_invalidateCount)
            {
                _invalidateCount = false;
                var visible = 0;
                for(int i= 0; i < _nodes.Count; i++)
                {
                    visible += _nodes[i].CalculateSize();
                }
                _visibleCount = visible;
            }

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            _bgBrush = new SolidBrush(BackgroundColor);
            _textBrush = new SolidBrush(TextColor);
            _selectedTextBrush = new SolidBrush(SelectedTextColor);
            _selectedBrush = new SolidBrush(SelectedColor);
            _draggingBrush = new SolidBrush(_dragColor);
            _handleBrush = new SolidBrush(_handleColor);
            _linePen = new Pen(_lineColor, 1);
            _dashedPen = new Pen(_lineColor, 1);
            _dashedPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            e.Graphics.FillRectangle(_bgBrush, new RectangleF(0, 0, Width, Height));
            var isOverVisible = false;
            var visibleNodeCount = 0;
            // Y of the first node walked; rows scrolled past get negative y. With a scroll value
            // of 3 and 16-pixel rows this is 4 - 48 = -44, so the fourth node lands at y 4.
            var startY = _paddingY - (scrollVert.Value * _itemHeight);
            // Whole rows that fit plus one for a partly shown row; a height of 150 with 16-pixel
            // rows gives 9 + 1 = 10 slots.
            var visibleRows = Math.Max(1, Height / _itemHeight) + 1;
            // The row map is reallocated only when the slot count changes; otherwise it is
            // cleared, so no entry from an earlier paint is left.
            if(_visibleNodes == null || _currentVisibleNodes != visibleRows)
            {
                _visibleNodes = new VisibleNode[visibleRows];
            }
            else
            {
                Array.Clear(_visibleNodes, 0, _visibleNodes.Length);
            }
            _currentVisibleNodes = visibleRows;
            var row = 0;
            var maxWidth = 0;
            var center = _itemHeight / 2;
            // Labels, images and boxes are queued and drawn after every connector line, so they
            // cover the lines that pass under them.
            var renderingTrunk = new List<Renderable>();
            // Only the very first node walked starts its vertical line at its own centre instead
            // of reaching up into the row above.
            var firstNode = true;
            for (int i = 0; i < _nodes.Count; i++)
            {
                // Depth-first walk with an explicit stack, one root at a time, so deep trees need
                // no recursion. Children are pushed last first, so they are painted in their order.
                Stack<ElrobexTreeNode> stack = new Stack<ElrobexTreeNode>();
                stack.Push(_nodes[i]);
                while (stack.Count > 0)
                {
                    var item = stack.Pop();
                    // Every node that is walked gets the back-reference, including children added
                    // after their root was added, so their later changes can flag a recount.
                    item._treeview = new WeakReference<ElrobexTreeview>(this);
                    if (item._expanded && item._children != null)
                    {
                        foreach (var child in Enumerable.Reverse(item._children))
                        {
                            // Depth is assigned here from the parent during each paint; roots keep
                            // their stored depth, which starts at 0.
                            child._depth = item._depth + 1;
                            stack.Push(child);
                        }
                    }
                    // Slot index counted from the first scrolled row; nodes above it clamp to 0
                    // but are never stored, because their startY is negative. With a scroll value
                    // of 3, the fourth node walked gets slot 0.
                    var zeroRow = Math.Max(0, visibleNodeCount - scrollVert.Value);
                    visibleNodeCount++;

                    // X where the image or label starts; depth 2 with indent 16, padding 2 and no
                    // horizontal scroll gives 2 + 32 + 16 = 50, putting the box at 38.
                    var textOffset = _paddingX + (item._depth * _itemIndent) + _itemIndent - scrollHorizontal.Value;
                    var isChild = item._parent != null;
                    var lineOffset = textOffset - EXPAND_OFFSET;
                    if (startY >= 0)
                    {
                        _visibleNodes[zeroRow] = new VisibleNode
                        {
                            Node = item,
                            BoxLocation = lineOffset
                        };
                    }

                    // The box spans textOffset - 12 to textOffset - 2, so this x runs through its
                    // centre.
                    var lineX = textOffset - 7;
                    var lineY = startY + center;
                    if (startY >= 0)
                    {
                        if (isChild)
                        {
                            // Short horizontal stub from the parent's vertical line into this
                            // child's row.
                            e.Graphics.DrawLine(_dashedPen, lineX, lineY, lineX + 8, lineY);
                        }
                    }

                    // Vertical lines run from the row above down to the centre of the node's last
                    // visible descendant, which is lineY plus (_visibleSize - 1) rows. They are
                    // drawn even for rows above the top, and DrawLine clips them, so a branch
                    // scrolled partly off keeps its line.
                    if (!isChild)
                    {
                        if (firstNode)
                        {
                            DrawLine(e.Graphics, _dashedPen, lineX,
                                lineY,
                                lineX,
                                lineY + (_itemHeight * item._visibleSize) - _itemHeight);
                        }
                        else
                        {
                            DrawLine(e.Graphics, _dashedPen, lineX,
                                lineY - _itemHeight,
                                lineX,
                                lineY + (_itemHeight * item._visibleSize) - _itemHeight);
                        }
                    }
                    else
                    {
                        // A child with siblings draws the full span; an only child gets just a
                        // short segment from 8 pixels below the row above down to its own centre.
                        if (item._parent._children.Count > 1)
                        {
                            DrawLine(e.Graphics, _dashedPen, lineX,
                                lineY - _itemHeight,
                                lineX,
                                lineY + (_itemHeight * item._visibleSize) - _itemHeight);
                        }
                        else if (item._parent._children.Count == 1)
                        {
                            DrawLine(e.Graphics, _dashedPen, lineX,
                                lineY - _itemHeight + 8,
                                lineX,
                                lineY);
                        }
                    }

                    if (startY >= 0)
                    {
                        var imageOffset = 2;
                        // Any index above -1 needs ImageList to be set; the label is then pushed
                        // right by the image width plus 2.
                        if (item.ImageIndex > -1)
                        {
                            imageOffset = ImageList.ImageSize.Width + 2;

                            renderingTrunk.Add(new RenderableImage
                            {
                                X = textOffset + 2,
                                Y = startY + center - ImageList.ImageSize.Height / 2,
                                ImageIndex = item.ImageIndex
                            });
                        }
                        var txtSize = e.Graphics.MeasureString(item.Text, Font);
                        // Adds the horizontal scroll back so the width is measured in content
                        // terms; the widest row drawn in this paint decides the horizontal
                        // scrollbar.
                        var useWidth = (int)txtSize.Width + 2 + textOffset + imageOffset + scrollHorizontal.Value;
                        if (useWidth >= maxWidth)
                        {
                            maxWidth = useWidth;
                        }
                        renderingTrunk.Add(new RenderableString
                        {
                            X = textOffset + imageOffset,
                            Y = startY,
                            Width = (int)txtSize.Width + 2,
                            Height = _itemHeight,
                            Selected = item.Selected,
                            Text = item.Text
                        });
                        // A node with a child list gets a plus or minus box; a root without one
                        // gets a blank box, and a child without one gets none.
                        if (item._children == null)
                        {
                            if (!isChild)
                            {
                                renderingTrunk.Add(new RenderableBox
                                {
                                    X = lineOffset,
                                    Y = startY + center - BOX_HEIGHT_DIV_2,
                                    Blank = true
                                });
                            }
                        }
                        else
                        {
                            renderingTrunk.Add(new RenderableBox
                            {
                                X = lineOffset,
                                Y = startY + center - BOX_HEIGHT_DIV_2,
                                Expanded = item._expanded
                            });
                        }
                    }
                    startY += _itemHeight;
                    row++;
                    firstNode = false;
                    // Stops once the next row would start below the bottom padding or the slot
                    // index has reached the array length; the flag then shows the vertical
                    // scrollbar and breaks the outer loop as well.
                    if (startY >= Height - _paddingY || zeroRow >= visibleRows)
                    {
                        isOverVisible = true;
                        break;
                    }
                }
                if (isOverVisible)
                {
                    break;
                }
            }
            // Draws the queued items in walk order, so a node's image comes before its label and
            // box.
            for (var i = 0; i < renderingTrunk.Count; i++)
            {
                if (renderingTrunk[i] is RenderableString realString)
                {
                    // Filling the label's background first hides any connector line running under
                    // the text.
                    e.Graphics.FillRectangle(_bgBrush, new Rectangle(realString.X, realString.Y, realString.Width, realString.Height));
                    if (realString.Selected)
                    {
                        e.Graphics.FillRectangle(_selectedBrush,
                            new Rectangle(realString.X,
                                realString.Y,
                                realString.Width,
                                realString.Height - 1));
                        e.Graphics.DrawRectangle(_dashedPen,
                            new Rectangle(realString.X,
                                realString.Y,
                                realString.Width,
                                realString.Height - 1));
                        e.Graphics.DrawString(realString.Text, Font, _selectedTextBrush, new Rectangle(realString.X, realString.Y, realString.Width, realString.Height), CenterFormat);
                    }
                    else
                    {
                        e.Graphics.DrawString(realString.Text, Font, _textBrush, new Rectangle(realString.X, realString.Y, realString.Width, realString.Height), CenterFormat);
                    }
                }
                else if (renderingTrunk[i] is RenderableImage realImage)
                {
                    e.Graphics.FillRectangle(_bgBrush, new Rectangle(realImage.X, realImage.Y, ImageList.ImageSize.Width, ImageList.ImageSize.Height));
                    ImageList.Draw(e.Graphics, realImage.X, realImage.Y, realImage.ImageIndex);
                }
                else if (renderingTrunk[i] is RenderableBox realBox)
                {
                    DrawBox(realBox.X, realBox.Y, e.Graphics, realBox.Expanded, realBox.Blank);
                }
            }
            // The rubber band is drawn only when the drag did not start on a selected node, since
            // such a drag is a drag-and-drop instead.
            if (_dragging && _mouseDownNode == null)
            {
                e.Graphics.FillRectangle(_draggingBrush, _selectRect);
                e.Graphics.DrawRectangle(_dashedPen, _selectRect);
            }
            // Shown once the widest row overflows; the range is the overflow plus both paddings
            // plus the vertical scrollbar width. For example 300 - 200 + 4 + 17 = 121 when the
            // widest row is 300 on a 200-pixel control.
            if (maxWidth >= Width + 2 - _paddingX)
            {
                var scrollVal = maxWidth - Width + _paddingX + _paddingX + (scrollVert.Visible ? scrollVert.Width : 0);
                if (!scrollHorizontal.Visible)
                {
                    scrollHorizontal.Visible = true;
                }
                if (scrollHorizontal.Maximum != scrollVal)
                {
                    scrollHorizontal.Maximum = scrollVal;
                    scrollHorizontal.Invalidate();
                }
            }
            else
            {
                // Hiding also resets the value, so labels are drawn unshifted again.
                if (scrollHorizontal.Visible)
                {
                    scrollHorizontal.Value = 0;
                    scrollHorizontal.Maximum = 0;
                    scrollHorizontal.Visible = false;
                }
            }

            // Shown when the walk stopped early or filled every slot; the range is total rows
            // minus slots plus 1, so 40 rows on 10 slots gives 31. LargeChange of 1 lets Value
            // reach Maximum.
            if (isOverVisible || row >= visibleRows)
            {
                if (!scrollVert.Visible)
                {
                    // Jumps back to the top when the bar first appears.
                    scrollVert.Visible = true;
                    scrollVert.Value = 0;
                }
                var max = Math.Max(0, (_visibleCount - _currentVisibleNodes) + 1);
                if (scrollVert.Maximum != max)
                {
                    scrollVert.Maximum = max;
                    scrollVert.Invalidate();
                }
            }
            else
            {
                if (scrollVert.Visible)
                {
                    scrollVert.Visible = false;
                    scrollVert.Value = 0;
                    scrollVert.Maximum = 0;
                }
            }

            // Frees the pens and brushes built at the start of this paint.
            foreach (var resource in new IDisposable[] { _bgBrush, _textBrush, _selectedTextBrush, _selectedBrush, _draggingBrush, _handleBrush, _linePen, _dashedPen })
            {
                resource.Dispose();
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Skips a line lying wholly above or below the control and clamps its ends to the client
        /// height; callers pass vertical lines from top to bottom, so only y1 is raised and only y2
        /// lowered.
        /// </summary>
        private void DrawLine(Graphics g, Pen pen, int x1, int y1, int x2, int y2)
        {
            if (y1 >= Height || y2 <= 0)
            {
                return;
            }
            else
            {
                if (y1 < 0)
                {
                    y1 = 0;
                }
                if(y2 > Height)
                {
                    y2 = Height;
                }
                g.DrawLine(pen, x1, y1, x2, y2);
            }
        }

        /// <summary>
        /// Clears both the nodes' flags and the list, then repaints.
        /// </summary>
        private void ClearSelection()
        {
            foreach(var node in _selectedNodes)
            {
                node.Selected = false;
            }
            _selectedNodes.Clear();
            Invalidate();
        }

        /// <summary>
        /// The position comes from the MouseUp of the first click, which WinForms raises before
        /// DoubleClick. This handler only sets a flag, and the MouseUp that follows consumes it and
        /// skips its normal click handling.
        /// </summary>
        private void ElrobexTreeview_DoubleClick(object sender, EventArgs e)
        {
            var row = (int)Math.Floor((_lastClickedPosition.Y - _paddingY) / (double)_itemHeight);
            if (row < 0 || row > _visibleNodes.Length - 1)
            {
                ClearSelection();
                return;
            }
            var visible = _visibleNodes[row];
            if (visible.Node == null)
            {
                ClearSelection();
                return;
            }
            // Only a double click on the label area counts; the box and indent, which sit left of
            // BoxLocation + 16, are ignored.
            if (_lastClickedPosition.X >= visible.BoxLocation + 16)
            {
                _doubleClicked = true;
            }
        }

        /// <summary>
        /// Set while DoDragDrop runs so MouseMove ignores further moves; cleared by the next
        /// MouseDown or MouseUp or by a cancel in QueryContinueDrag.
        /// </summary>
        private bool _isDragDropping = false;
        private bool _doubleClicked = false;
        private Point _lastClickedPosition;
        /// <summary>
        /// Three paths: a pending double click, the end of a rubber band at least 4 pixels each
        /// way, or an ordinary click resolved through the row map.
        /// </summary>
        private void ElrobexTreeview_MouseUp(object sender, MouseEventArgs e)
        {
            _lastClickedPosition = e.Location;
            _isDragDropping = false;
            if (_doubleClicked)
            {
                _doubleClicked = false;
                if (OnDoubleClick != null)
                {
                    if(_selectedNodes.Count == 1)
                    {
                        OnDoubleClick();
                    }
                }
                return;
            }
            // Bands smaller than 4 by 4 pixels are treated as plain clicks in the else branch.
            if (_dragging && _selectRect.Width >= 4 && _selectRect.Height >= 4)
            {
                _dragging = false;
                Invalidate();
                // Only a left-button band that did not start on a selected node selects rows.
                if (_mouseDownNode == null && e.Button == MouseButtons.Left)
                {
                    // The top edge maps to a row by floor; for example 37 with padding 4 and
                    // 16-pixel rows gives row 2, clamped into the map.
                    double top = (_selectRect.Top - _paddingY) / (double)_itemHeight;
                    var startIndex = Math.Max(0, (int)Math.Floor(top));
                    if (startIndex >= _visibleNodes.Length)
                    {
                        startIndex = _visibleNodes.Length - 1;
                    }

                    double bottom = (_selectRect.Bottom - _paddingY) / (double)_itemHeight;
                    var endIndex = Math.Max(0, (int)Math.Floor(bottom));
                    // The bottom row is dropped unless the rectangle reaches more than half way
                    // into it; for example a bottom of 44 with rows of 16 under the 4-pixel top
                    // padding gives 2.5, so row 2 is left out.
                    if (bottom - endIndex <= 0.5)
                    {
                        endIndex--;
                    }
                    if (endIndex >= _visibleNodes.Length)
                    {
                        endIndex = _visibleNodes.Length - 1;
                    }

                    // Exactly Control must be held to add to the selection; any other modifier
                    // combination replaces it.
                    if (ModifierKeys != Keys.Control)
                    {
                        ClearSelection();
                    }

                    // Nodes already selected are skipped, so the list gets no duplicates.
                    for (var i = startIndex; i <= endIndex; i++)
                    {
                        var node = _visibleNodes[i];
                        if (node.Node != null)
                        {
                            var hasBox = node.Node._children != null;
                            // A row counts only if the band reaches its label; for nodes with a
                            // child list that starts 16 pixels past the box.
                            var nodeBoxLocation = hasBox ? node.BoxLocation + 16 : node.BoxLocation;
                            if (_selectRect.Right >= nodeBoxLocation)
                            {
                                if (!node.Node.Selected)
                                {
                                    _selectedNodes.Add(node.Node);
                                    node.Node.Selected = true;
                                }
                            }
                        }
                    }
                    Invalidate();
                    return;
                }
            }
            else
            {
                // A drag too small for a band ends the band and falls through to ordinary click
                // handling.
                if (_dragging)
                {
                    _dragging = false;
                    Invalidate();
                }
                // Same mapping as the band: y 37 with padding 4 and 16-pixel rows lands in row 2;
                // a row outside the map or with no node clears the selection.
                var row = (int)Math.Floor((e.Y - _paddingY) / (double)_itemHeight);
                if (row < 0 || row > _visibleNodes.Length - 1)
                {
                    ClearSelection();
                    return;
                }
                var visible = _visibleNodes[row];
                if (visible.Node == null)
                {
                    ClearSelection();
                    return;
                }
                var isParent = visible.Node._children != null;
                // A right click on an already selected label keeps the whole selection for the
                // callback; on an unselected label it first makes that node the only selection.
                if (e.Button == MouseButtons.Right)
                {
                    var nodeBoxLocation = isParent ? visible.BoxLocation + 16 : visible.BoxLocation;
                    if (e.X >= nodeBoxLocation)
                    {
                        if (visible.Node.Selected)
                        {
                            if (OnRightClick != null)
                            {
                                OnRightClick(e.Location);
                                return;
                            }
                        }
                        else
                        {
                            foreach (var node in _selectedNodes)
                            {
                                node.Selected = false;
                            }
                            _selectedNodes.Clear();
                            _selectedNodes.Add(visible.Node);
                            visible.Node.Selected = true;
                            Invalidate();
                            if (OnRightClick != null)
                            {
                                OnRightClick(e.Location);
                                return;
                            }
                        }
                    }
                }
                else if (e.Button == MouseButtons.Left)
                {
                    // A left click within the box's horizontal span toggles expansion without
                    // touching the selection; only x is tested, so anywhere in the row's height
                    // counts.
                    if (isParent && e.X >= visible.BoxLocation && e.X <= visible.BoxLocation + BOX_SIZE)
                    {
                        visible.Node.SetExpanded(!visible.Node._expanded);
                        Invalidate();
                        return;
                    }
                    var nodeBoxLocation = visible.BoxLocation + 16;
                    // Clicks in the indent left of the label area do nothing.
                    if (e.X >= nodeBoxLocation)
                    {
                        // Ctrl-click on a selected node deselects it; on an unselected node it
                        // falls through and adds it.
                        if (ModifierKeys == Keys.Control)
                        {
                            if (visible.Node.Selected)
                            {
                                visible.Node.Selected = false;
                                _selectedNodes.Remove(visible.Node);
                                Invalidate();
                                return;
                            }
                        }
                        else
                        {
                            // A plain click on a selected node narrows a multi-selection to that
                            // node; if it is already the only one, the click toggles its
                            // expansion.
                            if (visible.Node.Selected)
                            {
                                if (_selectedNodes.Count > 1)
                                {
                                    ClearSelection();
                                    _selectedNodes.Add(visible.Node);
                                    visible.Node.Selected = true;
                                    Invalidate();
                                    return;
                                }
                                visible.Node.SetExpanded(!visible.Node._expanded);
                                Invalidate();
                                return;
                            }
                            // A plain click on an unselected node replaces the whole selection
                            // with it.
                            foreach (var node in _selectedNodes)
                            {
                                node.Selected = false;
                            }
                            _selectedNodes.Clear();

                        }
                        _selectedNodes.Add(visible.Node);
                        visible.Node.Selected = true;
                        Invalidate();
                    }
                }

            }
            return;
        }

        /// <summary>
        /// Records the drag start and decides in advance whether a following move is drag-and-drop
        /// or a rubber band, from the row map of the last paint.
        /// </summary>
        private void ElrobexTreeview_MouseDown(object sender, MouseEventArgs e)
        {
            _startDrag = e.Location;
            _mouseDownNode = null;
            _isDragDropping = false;
            var row = (int)Math.Floor((e.Y - _paddingY) / (double)_itemHeight);
            if (row < 0 || row > _visibleNodes.Length - 1)
            {
                return;
            }
            var visible = _visibleNodes[row];
            if (visible.Node != null && visible.Node.Selected)
            {
                _mouseDownNode = visible.Node;
            }
        }
        /// <summary>
        /// Screen working-area origin captured when drag-and-drop starts; it is subtracted from the
        /// cursor before comparing with the form's bounds.
        /// </summary>
        Point screenOffset;
        /// <summary>
        /// Cancels drag-and-drop once the pointer leaves the desktop bounds of the form holding the
        /// control.
        /// </summary>
        private void ElrobexTreeview_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            ElrobexTreeview treeview = sender as ElrobexTreeview;

            if (treeview != null)
            {
                // Let's get a reference to the Form that this control (if it's on one)
                var form = treeview.FindForm();

                // Let's now determine if the mouse pointer is 
                // outside of the bounds of the form...
                if (Control.MousePosition.X - screenOffset.X < form.DesktopBounds.Left ||
                    Control.MousePosition.X - screenOffset.X > form.DesktopBounds.Right ||
                    Control.MousePosition.Y - screenOffset.Y < form.DesktopBounds.Top ||
                    Control.MousePosition.Y - screenOffset.Y > form.DesktopBounds.Bottom)
                {
                    // If so, then we'll cancel this
                    // drag/drop operation completely...
                    e.Action = DragAction.Cancel;
                    _isDragDropping = false;
                }
            }
        }

        /// <summary>
        /// Moves with the left button either start drag-and-drop of the selection or grow the
        /// rubber band.
        /// </summary>
        private void ElrobexTreeview_MouseMove(object sender, MouseEventArgs e)
        {
            if(_isDragDropping)
            {
                return;
            }
            if(e.Button == MouseButtons.Left)
            {
                if (_mouseDownNode != null)
                {
                    _isDragDropping = true;
                    screenOffset = SystemInformation.WorkingArea.Location;
                    // DoDragDrop blocks until the drop finishes or is cancelled, and the live
                    // selected list is the data offered.
                    this.DoDragDrop(SelectedNodes, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
                    return;
                }
                // The first move only starts the band and computes its rectangle from the
                // MouseDown point.
                if (!_dragging)
                {
                    _dragging = true;
                    _lastMousePosition = e.Location;
                    CalculateDragSize();
                    Invalidate();
                    return;
                }

                // Skips the recompute and repaint when the pointer has not moved.
                if (_lastMousePosition != e.Location)
                {
                    _lastMousePosition = e.Location;
                    CalculateDragSize();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Three looks: blank with a dotted outline for roots without children, a minus for
        /// expanded nodes and a plus for collapsed ones; the strokes run 2 to 8 pixels inside the
        /// square.
        /// </summary>
        private void DrawBox(int x, int y, Graphics g, bool expanded = false, bool blank = false)
        {
            if (blank)
            {
                g.FillRectangle(_handleBrush, new Rectangle(x, y, BOX_SIZE, BOX_SIZE));
                g.DrawRectangle(_dashedPen, new Rectangle(x, y, BOX_SIZE, BOX_SIZE));
                return;
            }
            if (expanded)
            {
                g.FillRectangle(_handleBrush, new Rectangle(x, y, BOX_SIZE, BOX_SIZE));
                g.DrawRectangle(_linePen, new Rectangle(x, y, BOX_SIZE, BOX_SIZE));
                g.DrawLine(_linePen, x + 2, y + BOX_HEIGHT_DIV_2, x + 8, y + BOX_HEIGHT_DIV_2);
                return;
            }
            g.FillRectangle(_handleBrush, new Rectangle(x, y, BOX_SIZE, BOX_SIZE));
            g.DrawRectangle(_linePen, new Rectangle(x, y, BOX_SIZE, BOX_SIZE));
            g.DrawLine(_linePen, x + BOX_HEIGHT_DIV_2, y + 2, x + BOX_HEIGHT_DIV_2, y + 8);
            g.DrawLine(_linePen, x + 2, y + BOX_HEIGHT_DIV_2, x + 8, y + BOX_HEIGHT_DIV_2);
        }
        /// <summary>
        /// Tree node: its links, flags and cached row count are read and written directly by the
        /// control during paint and mouse handling.
        /// </summary>
        public class ElrobexTreeNode
        {
            public string Text;
            public object Value;
            public int ImageIndex = -1;

            /// <summary>
            /// Written by OnPaint from the parent's depth each time the node is walked.
            /// </summary>
            protected internal int _depth;
            /// <summary>
            /// Must match membership in the control's selected list; the control's handlers change
            /// both together.
            /// </summary>
            protected internal bool Selected;
            /// <summary>
            /// Weak link to the owning control, set when the node is added as a root or first
            /// walked in a paint; null before that.
            /// </summary>
            protected internal WeakReference<ElrobexTreeview> _treeview;
            protected internal List<ElrobexTreeNode> _children;
            /// <summary>
            /// Exposes the live list, which is null until the first child is added.
            /// </summary>
            protected internal List<ElrobexTreeNode> Children => _children;
            protected internal ElrobexTreeNode _parent;
            protected internal bool _expanded;

            /// <summary>
            /// Rows this node and its expanded descendants take up, refreshed by CalculateSize and
            /// read by OnPaint to size connector lines.
            /// </summary>
            protected internal int _visibleSize = 1;
            public int VisibleSize => _visibleSize;
            public bool IsExpanded => _expanded;

            /// <summary>
            /// Unlinks this node's whole subtree with an explicit stack, clearing each descendant's
            /// parent and child list, then drops its own child list.
            /// </summary>
            public void Clear()
            {
                _parent = null;

                if(_children != null)
                {
                    for(int i = 0; i < _children.Count; i++)
                    {
                        var stack = new Stack<ElrobexTreeNode>();
                        stack.Push(_children[i]);
                        while(stack.Count > 0)
                        {
                            var item = stack.Pop();
                            item._parent = null;
                            if (item._children != null)
                            {
                                foreach (var child in item._children)
                                {
                                    stack.Push(child);
                                }
                                item._children = null;
                            }
                        }
                    }

                    _children = null;
                }
            }
            /// <summary>
            /// Sets the flag on this node and on every descendant, using a stack per child. It does
            /// not flag a recount itself; the control's SetExpand does that.
            /// </summary>
            protected internal void SetExpand(bool expanded)
            {
                _expanded = expanded;
                if (_children != null)
                {
                    for (int i = 0; i < _children.Count; i++)
                    {
                        var stack = new Stack<ElrobexTreeNode>();
                        stack.Push(_children[i]);
                        while (stack.Count > 0)
                        {
                            var item = stack.Pop();
                            item._expanded = expanded;
                            if (item._children != null)
                            {
                                foreach (var child in item._children)
                                {
                                    stack.Push(child);
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Creates the child list on first use and sets the parent link; duplicates are not
            /// checked. The owning control, if still alive, is flagged to recount rows.
            /// </summary>
            public void Add(ElrobexTreeNode child)
            {
                if (_children == null)
                {
                    _children = new List<ElrobexTreeNode>();
                }
                child._parent = this;
                _children.Add(child);
                if (_treeview != null)
                {
                    if (_treeview.TryGetTarget(out var result))
                    {
                        result._invalidateCount = true;
                    }
                }
            }
            /// <summary>
            /// Toggles only this node and refreshes its own cached size; ancestors' sizes catch up
            /// in the recount the flag triggers at the next paint.
            /// </summary>
            protected internal void SetExpanded(bool expanded)
            {
                _expanded = expanded;
                if (_treeview != null)
                {
                    if (_treeview.TryGetTarget(out var result))
                    {
                        result._invalidateCount = true;
                    }
                }
                _visibleSize = CalculateSize();
            }
            /// <summary>
            /// Counts this node plus all visible descendants and stores it; a collapsed or
            /// childless node counts as 1.
            /// </summary>
            protected internal int CalculateSize()
            {
                // Worked case: an expanded node with two leaf children and one expanded child that
                // holds one leaf gives 1 + 1 + 1 + (1 + 1) = 5.
                if (_children == null || _children.Count == 0 || !_expanded)
                {
                    _visibleSize = 1;
                    return 1;
                }
                var size = 1;
                for (int i = 0; i < _children.Count; i++)
                {
                    size += _children[i].CalculateSize();
                }
                _visibleSize = size;
                return size;
            }
        }
        /// <summary>
        /// A queued label with its row rectangle and selected state, filled in the first paint pass
        /// and drawn in the second.
        /// </summary>
        protected class RenderableString : Renderable
        {
            public string Text { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public int X { get; set; }
            public int Y { get; set; }
            public bool Selected { get; set; }
        }
        /// <summary>
        /// A queued expand box; Blank overrides Expanded in DrawBox.
        /// </summary>
        protected class RenderableBox : Renderable
        {
            public int X { get; set; }
            public int Y { get; set; }
            public bool Expanded { get; set; }
            public bool Blank { get; set; }
        }
        protected class RenderableImage : Renderable
        {
            public int X { get; set; }
            public int Y { get; set; }
            public int ImageIndex { get; set; }
        }
        /// <summary>
        /// Common shape of the queued paint items; the second pass tells them apart by type.
        /// </summary>
        protected interface Renderable
        {
            int X { get; set; }
            int Y { get; set; }
        }

        /// <summary>
        /// A struct, so Array.Clear leaves each slot with a null Node, which the handlers treat as
        /// an empty row.
        /// </summary>
        private struct VisibleNode
        {
            public ElrobexTreeNode Node;
            public int BoxLocation;

            public VisibleNode(ElrobexTreeNode node, int boxLocation)
            {
                Node = node;
                BoxLocation = boxLocation;
            }
        }

        /// <summary>
        /// The scrollbars sit in the Controls collection, which the base Dispose releases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both scrollbars are docked and hidden until OnPaint finds overflow, and their
        /// LargeChange of 1 lets Value reach Maximum. Double buffering keeps each full repaint from
        /// flickering.
        /// </summary>
        private void InitializeComponent()
        {
            this.scrollVert = new System.Windows.Forms.VScrollBar();
            this.scrollHorizontal = new System.Windows.Forms.HScrollBar();
            this.SuspendLayout();
            // 
            // scrollVert
            // 
            this.scrollVert.Dock = System.Windows.Forms.DockStyle.Right;
            this.scrollVert.LargeChange = 1;
            this.scrollVert.Location = new System.Drawing.Point(133, 0);
            this.scrollVert.Name = "scrollVert";
            this.scrollVert.Size = new System.Drawing.Size(17, 150);
            this.scrollVert.TabIndex = 0;
            this.scrollVert.Visible = false;
            // 
            // scrollHorizontal
            // 
            this.scrollHorizontal.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.scrollHorizontal.LargeChange = 1;
            this.scrollHorizontal.Location = new System.Drawing.Point(0, 133);
            this.scrollHorizontal.Name = "scrollHorizontal";
            this.scrollHorizontal.Size = new System.Drawing.Size(133, 17);
            this.scrollHorizontal.TabIndex = 1;
            this.scrollHorizontal.Visible = false;
            // 
            // ElrobexTreeview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.scrollHorizontal);
            this.Controls.Add(this.scrollVert);
            this.DoubleBuffered = true;
            this.Name = "ElrobexTreeview";
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Its value counts rows scrolled off the top, not pixels.
        /// </summary>
        private VScrollBar scrollVert;
        /// <summary>
        /// Its value counts pixels, subtracted from each label's x.
        /// </summary>
        private HScrollBar scrollHorizontal;
    }
}
