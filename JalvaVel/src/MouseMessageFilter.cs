/*
 * Turns each mouse-move message from the application's message loop into a static MouseMove event
 * with the cursor's screen position, and lets the message pass on.
 */
using System.Windows.Forms;
using Drawing = System.Drawing;

namespace JalvaVel
{
    public class MouseMessageFilter : IMessageFilter
    {
        private const int WM_MOUSEMOVE = 0x0200;

        /// <summary>
        /// The empty delegate lets MouseMove be raised without a null check when nothing has
        /// subscribed.
        /// </summary>
        public static event MouseEventHandler MouseMove = delegate { };

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE)
            {
                Drawing.Point position = Control.MousePosition;
                MouseMove(null, new MouseEventArgs(MouseButtons.None, 0, position.X, position.Y, 0));
            }

            // Returning false lets the message still reach its target control.
            return false;
        }
    }
}
