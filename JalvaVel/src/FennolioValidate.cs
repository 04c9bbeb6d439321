using System.Windows.Forms;

namespace JalvaVel
{
    /// <summary>
    /// Checks the values typed into the client's text boxes. The main window creates the one
    /// instance at its start; the other windows reach it through mFennolioValidate.
    /// </summary>
    public class FennolioValidate
    {
        public static FennolioValidate mFennolioValidate;

        public FennolioValidate()
        {
            mFennolioValidate = this;
        }

        /// <summary>pValid comes back true when the box holds a number.</summary>
        public void IsDouble(TextBox pTextBox, ref bool pValid)
        {
            double lValue;
            pValid = double.TryParse(pTextBox.Text.Trim(), out lValue);
        }
    }
}
