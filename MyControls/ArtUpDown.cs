/*
 * Declares a paint-handler delegate taking UpDownButtonPaintEventArgs, plus enums for control
 * states and gradient directions.
 */
using System.Windows.Forms;

namespace MyControls
{
    public delegate void UpDownButtonPaintEventHandler(object sender, UpDownButtonPaintEventArgs e);
    /// <summary>
    /// Internal, so it is usable only inside this assembly.
    /// </summary>
    internal enum ControlState
    {
        Normal,
        Hover,
        Pressed,
        Focused
    }
    public enum GradientMode
    {
        Vertical,

        VerticalCenter,

        Horizontal,

        HorizontalCenter,

        Diagonal,
    }
}
