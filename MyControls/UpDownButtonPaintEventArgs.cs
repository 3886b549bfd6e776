using System.Drawing;
using System.Windows.Forms;

namespace MyControls
{
    /// <summary>
    /// The paint arguments of an up-down button.
    /// </summary>
    public class UpDownButtonPaintEventArgs : PaintEventArgs
    {
        public UpDownButtonPaintEventArgs(Graphics graphics, Rectangle clipRect)
            : base(graphics, clipRect)
        {
        }
    }
}
