/*
 * Builds one row of the sortable list: a coloured rounded background, a name label, a grip label
 * and up to three icon buttons taken from the icons array. Presses on the row, its name label or
 * its grip label start a drag in the parent list, moves with the left button held report the
 * pointer's Y in list coordinates, and releases end the drag. Button clicks and wheel turns are
 * passed to the parent as well. A drag needs CustomDragStart before SetCustomDragPosition, because
 * the parent computes no insertion line while no row is being dragged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ZalmeTro.Properties;
using ZalmeTro.Utility;

namespace ZalmeTro
{
    /// <summary>
    /// One coloured rounded row with a label and up to three icon buttons. Mouse events are
    /// forwarded to the parent list, which owns the drag state.
    /// </summary>
    public class SortableListingItem : UserControl
    {
        /// <summary>
        /// Set once in the constructor; every handler below calls through it, so a null parent
        /// would make them throw.
        /// </summary>
        internal SortableListing parent;

        internal string displayName;
        internal string code;

        internal Color color;
        /// <summary>
        /// When false, the mouse-down handlers return before starting a drag and the cursor stays
        /// an arrow.
        /// </summary>
        internal bool isMovable;

        /// <summary>
        /// Entries 0, 1 and 2 become the images of btn1, btn2 and btn3.
        /// </summary>
        readonly Image[] icons;

        private IContainer components;
        internal Label lblDraggie;
        internal Label labelName;
        private SortableListingButton btn1;
        private SortableListingButton btn2;
        private SortableListingButton btn3;

        /// <summary>
        /// The index here is 0-based (0 is btn1), while the ButtonIndex that clicks report is
        /// 1-based (btn1 reports 1).
        /// </summary>
        public void SetButtonColors(int buttonIndex, Color defaultColor, Color hoverColor)
        {
            SortableListingButton btn = null;

            switch (buttonIndex)
            {
                case 0:
                    btn = btn1;
                    break;
                case 1:
                    btn = btn2;
                    break;
                case 2:
                    btn = btn3;
                    break;
            }

            // Any index other than 0, 1 or 2 leaves btn null, so the call changes nothing.
            if (btn == null)
            {
                return;
            }

            btn.BackColor = defaultColor;
            btn.FlatAppearance.MouseOverBackColor = hoverColor;
        }

        public SortableListingItem(SortableListing parent, string code, string name, Color color, bool isMovable, Image[] icons)
        {
            this.parent = parent;

            this.displayName = name;
            this.code = code;
            this.color = color;
            this.isMovable = isMovable;

            // Must run before the label, cursor and button settings below, because it is what
            // creates those controls.
            InitializeComponent();

            if (this.isMovable)
            {
                labelName.Cursor = Cursors.SizeAll;
                Cursor = Cursors.SizeAll;
            }
            else
            {
                labelName.Cursor = Cursors.Arrow;
                Cursor = Cursors.Arrow;
            }
            labelName.Text = displayName;

            this.icons = icons;

            // Hover and pressed colours match the row colour, so the flat buttons show no
            // highlight.
            btn1.FlatAppearance.MouseOverBackColor = this.color;
            btn1.FlatAppearance.MouseDownBackColor = this.color;

            btn2.FlatAppearance.MouseOverBackColor = this.color;
            btn2.FlatAppearance.MouseDownBackColor = this.color;

            btn3.FlatAppearance.MouseOverBackColor = this.color;
            btn3.FlatAppearance.MouseDownBackColor = this.color;

            // icons must not be null; an array shorter than three hides the buttons that have no
            // image.
            if (this.icons.Length >= 1)
            {
                btn1.Image = this.icons[0];
            }
            else
            {
                btn1.Visible = false;
            }

            if (this.icons.Length >= 2)
            {
                btn2.Image = this.icons[1];
            }
            else
            {
                btn2.Visible = false;
            }

            if (this.icons.Length >= 3)
            {
                btn3.Image = this.icons[2];
            }
            else
            {
                btn3.Visible = false;
            }

            // Wheel turns over a row reach the row and not the list, so they are passed on and the
            // list scrolls four units per notch.
            MouseWheel += SortableListingItem_MouseWheel;
        }

        private void SortableListingItem_MouseWheel(object sender, MouseEventArgs e)
        {
            parent.SortableListing_MouseWheel(sender, e);
        }

        public string getCode()
        {
            return code;
        }

        public string getDisplayName()
        {
            return displayName;
        }

        /// <summary>
        /// Fills the whole row with the row colour; the name and grip labels are transparent, so
        /// the colour shows behind them.
        /// </summary>
        private void SortableListingItem_Paint(object sender, PaintEventArgs e)
        {
            using (var path = RoundedRectangle.Create(0, 0, Width, Height, 3))
            {
                using (Brush brush = new SolidBrush(color))
                {
                    e.Graphics.FillPath(brush, path);
                }
            }
        }

        private GraphicsPath GetRoundPath(RectangleF Rect, int radius)
        {
            float borderSize = 2.75f;

            float r2 = radius / 2f;
            GraphicsPath GraphPath = new GraphicsPath();

            GraphPath.AddArc(Rect.X + borderSize, Rect.Y + borderSize, radius, radius, 180, 90);
            GraphPath.AddLine(Rect.X + r2 + borderSize, Rect.Y + borderSize, Rect.Width - r2 - borderSize, Rect.Y + borderSize);

            GraphPath.AddArc(Rect.X + Rect.Width - radius - borderSize, Rect.Y + borderSize, radius, radius, 270, 90);
            GraphPath.AddLine(Rect.Width - borderSize, Rect.Y + r2, Rect.Width - borderSize, Rect.Height - r2 - borderSize);

            GraphPath.AddArc(Rect.X + Rect.Width - radius - borderSize, Rect.Y + Rect.Height - radius - borderSize, radius, radius, 0, 90);
            GraphPath.AddLine(Rect.Width - r2 - borderSize, Rect.Height - borderSize, Rect.X + r2 - borderSize, Rect.Height - borderSize);

            GraphPath.AddArc(Rect.X + borderSize, Rect.Y + Rect.Height - radius - borderSize, radius, radius, 90, 90);
            GraphPath.AddLine(Rect.X + borderSize, Rect.Height - r2 - borderSize, Rect.X + borderSize, Rect.Y + r2 + borderSize);

            // Builds a rounded outline inset by 2.75 pixels on each side; radius is the diameter
            // of each corner arc.
            GraphPath.CloseFigure();
            return GraphPath;
        }

        /// <summary>
        /// Button 2 reports index 2, button 1 reports 1 and button 3 reports 3, so ButtonIndex is
        /// 1-based.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            parent.ItemEdit(this, 2);
        }

        /// <summary>
        /// btn1's click reports 1 to the parent.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            parent.ItemEdit(this, 1);
        }

        private void SortableListingItem_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// CustomDragStart comes first: with no dragged row the parent returns -1 for the indicator
        /// and would not repaint.
        /// </summary>
        private void SortableListingItem_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMovable)
            {
                return;
            }

            parent.CustomDragStart(this);
            // Adds the row's own Y to the pointer Y to give list coordinates; the parent's drop
            // calculation depends on this.
            parent.SetCustomDragPosition(Location.Y + e.Y);
        }

        private void SortableListingItem_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Also wired to the grip label's MouseMove. Only moves with the left button held are
        /// reported, so hovering does not move the insertion line.
        /// </summary>
        private void SortableListingItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                parent.SetCustomDragPosition(Location.Y + e.Y);
            }
        }
        private void labelName_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The label sits inside the row, so its offset is added too, giving list
                // coordinates.
                parent.SetCustomDragPosition(Location.Y + labelName.Location.Y + e.Y);
            }
        }

        private void labelName_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMovable)
            {
                return;
            }

            parent.CustomDragStart(this);
            // The label's offset is added, as in labelName_MouseMove.
            parent.SetCustomDragPosition(Location.Y + labelName.Location.Y + e.Y);
        }

        /// <summary>
        /// The grip label starts the same drag as a press on the row body.
        /// </summary>
        private void lblDraggie_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMovable)
            {
                return;
            }

            parent.CustomDragStart(this);
            parent.SetCustomDragPosition(Location.Y + e.Y);
        }

        /// <summary>
        /// Wired to the row, its name label and its grip label. The control pressed keeps the mouse
        /// until release, so the release lands here even if the pointer has moved over another row.
        /// </summary>
        private void SortableListingItem_MouseUp(object sender, MouseEventArgs e)
        {
            parent.CustomDragStop();
        }

        /// <summary>
        /// btn3's click reports 3 to the parent.
        /// </summary>
        private void btn3_Click(object sender, EventArgs e)
        {
            parent.ItemEdit(this, 3);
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
        /// The designer size of 390 by 38 gives the row height that the parent reads from its first
        /// row. The buttons are anchored right and the name label left and right, so when the
        /// parent narrows or widens a row the buttons stay at its right edge and long names end in
        /// an ellipsis. The designer images are replaced, or their buttons hidden, from the icons
        /// array in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelName = new System.Windows.Forms.Label();
            this.lblDraggie = new System.Windows.Forms.Label();
            this.btn3 = new ZalmeTro.SortableListingButton();
            this.btn2 = new ZalmeTro.SortableListingButton();
            this.btn1 = new ZalmeTro.SortableListingButton();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelName.AutoEllipsis = true;
            this.labelName.BackColor = System.Drawing.Color.Transparent;
            this.labelName.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.labelName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelName.Location = new System.Drawing.Point(29, 9);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(329, 17);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Item Description";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelName_MouseDown);
            this.labelName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labelName_MouseMove);
            this.labelName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SortableListingItem_MouseUp);
            // 
            // lblDraggie
            // 
            this.lblDraggie.BackColor = System.Drawing.Color.Transparent;
            this.lblDraggie.Image = global::ZalmeTro.Properties.Resources.grid_small_dot;
            this.lblDraggie.Location = new System.Drawing.Point(8, 9);
            this.lblDraggie.Name = "lblDraggie";
            this.lblDraggie.Size = new System.Drawing.Size(15, 18);
            this.lblDraggie.TabIndex = 3;
            this.lblDraggie.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblDraggie_MouseDown);
            this.lblDraggie.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SortableListingItem_MouseMove);
            this.lblDraggie.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SortableListingItem_MouseUp);
            // 
            // btn3
            // 
            this.btn3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btn3.BackColor = System.Drawing.Color.Transparent;
            this.btn3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn3.FlatAppearance.BorderSize = 0;
            this.btn3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn3.Image = global::ZalmeTro.Properties.Resources.pencil;
            this.btn3.Location = new System.Drawing.Point(318, 10);
            this.btn3.Name = "btn3";
            this.btn3.Size = new System.Drawing.Size(17, 18);
            this.btn3.TabIndex = 4;
            this.btn3.UseVisualStyleBackColor = false;
            this.btn3.Click += new System.EventHandler(this.btn3_Click);
            // 
            // btn2
            // 
            this.btn2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btn2.BackColor = System.Drawing.Color.Transparent;
            this.btn2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn2.FlatAppearance.BorderSize = 0;
            this.btn2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn2.Image = global::ZalmeTro.Properties.Resources.pencil;
            this.btn2.Location = new System.Drawing.Point(341, 10);
            this.btn2.Name = "btn2";
            this.btn2.Size = new System.Drawing.Size(17, 18);
            this.btn2.TabIndex = 2;
            this.btn2.UseVisualStyleBackColor = false;
            this.btn2.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btn1
            // 
            this.btn1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btn1.BackColor = System.Drawing.Color.Transparent;
            this.btn1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn1.FlatAppearance.BorderSize = 0;
            this.btn1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn1.Image = global::ZalmeTro.Properties.Resources.close;
            this.btn1.Location = new System.Drawing.Point(364, 10);
            this.btn1.Name = "btn1";
            this.btn1.Size = new System.Drawing.Size(17, 18);
            this.btn1.TabIndex = 1;
            this.btn1.UseVisualStyleBackColor = false;
            this.btn1.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // SortableListingItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn3);
            this.Controls.Add(this.lblDraggie);
            this.Controls.Add(this.btn2);
            this.Controls.Add(this.btn1);
            this.Controls.Add(this.labelName);
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.Name = "SortableListingItem";
            this.Size = new System.Drawing.Size(390, 38);
            this.Load += new System.EventHandler(this.SortableListingItem_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SortableListingItem_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SortableListingItem_MouseDown);
            this.MouseLeave += new System.EventHandler(this.SortableListingItem_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SortableListingItem_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SortableListingItem_MouseUp);
            this.ResumeLayout(false);

        }
    }
}
