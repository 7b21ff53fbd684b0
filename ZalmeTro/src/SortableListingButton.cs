/*
 * A button that cannot take keyboard focus when clicked.
 */
using System.Windows.Forms;

namespace ZalmeTro
{
    public class SortableListingButton : Button
    {
        public SortableListingButton()
        {
            SetStyle(ControlStyles.Selectable, false);
        }
    }
}
