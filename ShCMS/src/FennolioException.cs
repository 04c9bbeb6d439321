using System;
using System.Windows.Forms;
using JalvaVel;

namespace ShCMS
{
    /// <summary>Reports an exception the program cannot go on from: it is logged and shown with its causes.</summary>
    public class FennolioException
    {
        public static void showException(Exception pEx, IWin32Window pOwner, string pTitle)
        {
            SdlDB.WriteLog(pEx, SdlDB.LogType.Exception);
            string lText = pEx.Message;
            for (Exception lInner = pEx.InnerException; lInner != null; lInner = lInner.InnerException)
                lText += "\n\n" + lInner.Message;
            MessageBox.Show(pOwner, lText, pTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
