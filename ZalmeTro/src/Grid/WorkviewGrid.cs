/*
 * Sets up a Windows Forms user control: the constructor runs InitializeComponent, which sets
 * font-based scaling and a default size and subscribes the control's paint, resize, mouse and key
 * events to its own private handlers. Dispose releases the components container when one exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalmeTro.Grid
{
    internal interface WorkviewGridInterface 
    {
        void GridReset();
        void GridInvalidate();
        void SetDefinition();
    }

    public class WorkviewGrid : UserControl
    {
        private System.ComponentModel.IContainer components;

        public WorkviewGrid()
        {
            // Handlers are attached only here, so skipping this call leaves none of them
            // subscribed.
            InitializeComponent();
        }

        private void WorkviewGrid_Paint(object sender, PaintEventArgs e)
        {
        }

        private void WorkviewGrid_Resize(object sender, EventArgs e)
        {
        }

        private void WorkviewGrid_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void WorkviewGrid_MouseUp(object sender, MouseEventArgs e)
        {
        }

        private void WorkviewGrid_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }

        private void WorkviewGrid_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void WorkviewGrid_KeyUp(object sender, KeyEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null unless set elsewhere;
            // the check prevents a NullReferenceException.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // Basic control layout
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "WorkviewGrid";
            this.Size = new System.Drawing.Size(930, 524);

            // Event wiring
            this.Paint += WorkviewGrid_Paint;
            this.KeyDown += WorkviewGrid_KeyDown;
            this.KeyUp += WorkviewGrid_KeyUp;
            this.MouseDown += WorkviewGrid_MouseDown;
            this.MouseUp += WorkviewGrid_MouseUp;
            this.PreviewKeyDown += WorkviewGrid_PreviewKeyDown;
            this.Resize += WorkviewGrid_Resize;

            this.ResumeLayout(false);
        }
    }
}
