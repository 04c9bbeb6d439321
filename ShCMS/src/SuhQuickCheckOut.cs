using System;
using System.Linq;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;

namespace ShCMS
{
    /// <summary>
    /// The guests in house who depart today or should have departed. Check Out checks the chosen
    /// one out as the client's check-out rule (SdlCache.AllowCheckOut) allows: checked out, or
    /// Active Out when the user agrees to it; a double-click hands the folio to the main window.
    /// </summary>
    public partial class SuhQuickCheckOut : ReservationsByStatusForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public SuhQuickCheckOut()
            : base("Quick Check Out", "R.ReservationStatusID=@Status AND R.DateDepart<@Tomorrow", "@Yes", true, "@Status", (int)ReservationStatusConsts.InHouse, "@Tomorrow", DateTime.Today.AddDays(1))
        {
            InitializeComponent();
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }

        private void CheckOutButton_Click(object sender, EventArgs e)
        {
            int lResID = SelectedID;
            if (lResID < 1)
                return;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SdhReservation lRes = SdlDB.DBServer.LoadReservation1(lResID);
                StatusChangeAllowed lAllowed = SdlCache.AllowCheckOut(lResID, false, lRes.IsConference);
                string lMessage = "";
                string lKeys;
                if (lAllowed != StatusChangeAllowed.None && !SdlDB.DBServer.ChangeReservationStatus(ref lRes, (int)ReservationStatusConsts.CheckedOut, false, SdlCache.ActiveUser.IsSuperUser,
                    out lKeys, false, lAllowed, SdlCache.ActiveUserID))
                    lMessage = string.IsNullOrEmpty(lKeys) ? "Reservation could not be saved !" : string.Join(". ", lKeys.Split(',').Select(SdlResources.getValue));
                if (!string.IsNullOrEmpty(lMessage))
                    MessageBox.Show(this, lMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                LoadRecords();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }
    }
}
