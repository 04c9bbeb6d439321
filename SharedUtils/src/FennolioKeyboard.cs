/*
 * Builds an on-screen number pad of eleven buttons in code and passes the pressed key's text to
 * the handlers of one static event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SharedUtils
{
    /// <summary>
    /// An on-screen number pad. Each key raises callerButtonClicked with its digit, or "Reset".
    /// </summary>
    public class FennolioKeyboard : UserControl
    {
        public delegate void ButtonClicked(string pNumber);

        /// <summary>
        /// Static, so its handlers hear key presses from every pad instance.
        /// </summary>
        public static event ButtonClicked callerButtonClicked;

        public FennolioKeyboard()
        {
            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "Reset", "0" };

            for (int i = 0; i < keys.Length; i++)
            {
                Button key = new Button();
                key.Text = keys[i];
                key.BackColor = Color.DimGray;
                key.Size = new Size(i == 9 ? 143 : 70, 64);
                // In the bottom row, Reset (i=9) sits at x=0 and is 143 wide, spanning two
                // columns; "0" (i=10) lands at 1*73+73=146, the third column, at y=3*67=201.
                key.Location = new Point((i % 3) * 73 + (i == 10 ? 73 : 0), (i / 3) * 67);
                key.Click += new EventHandler(key_Click);
                Controls.Add(key);
            }
        }

        private void key_Click(object sender, EventArgs e)
        {
            callerButtonClicked?.Invoke(((Button)sender).Text);
        }
    }
}
