/*
 * A header row that reuses the item row with its drag handle hidden and its name label moved left
 * in a semibold font.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalmeTro
{
    public class SortableListingGroup : SortableListingItem
    {
        public SortableListingGroup(SortableListing parent, string code, string name, Color color, bool isEditable, Image[] icons) : base(parent, code, name, color, isEditable, icons)
        {
            this.lblDraggie.Visible = false;

            labelName.Location = new Point(11, labelName.Location.Y);
            labelName.Font = new Font("Segoe UI Semibold", 9f);
        }
    }
}
