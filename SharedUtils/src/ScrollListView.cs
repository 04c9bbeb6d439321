using System;
using System.Windows.Forms;

namespace SharedUtils
{
    /// <summary>
    /// A ListView that raises Scroll when it is scrolled, by its scroll bars or the mouse wheel.
    /// </summary>
    public class ScrollListView : ListView
    {
        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;
        private const int WM_MOUSEWHEEL = 0x20A;

        public event EventHandler Scroll;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL)
            {
                Scroll?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
