using System.Windows.Forms;

namespace JalvaVel
{
    /// <summary>
    /// Base form of the client and server windows.
    /// </summary>
    public class FormTemplate : Form
    {
    }
}
