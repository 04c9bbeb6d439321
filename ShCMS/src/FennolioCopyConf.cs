using System;
using System.Globalization;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// The conference bookings to copy from. Copy makes a copy of the chosen one on the arrival and
    /// departure dates chosen (SdhGroupReservation.CopyReservation on the server), saves it as a
    /// conference of the same group name in the active venue and opens it in the main window; a
    /// double-click opens the chosen one there.
    /// </summary>
    public partial class FennolioCopyConf : ReservationsByStatusForm
    {
        public delegate void openConfFunc(int pReservationID);
        public static event openConfFunc callOpenResFunc;

        public FennolioCopyConf() : base("Copy Conference", "R.IsConference=@Yes AND R.Group_ReservationID IS NULL", "@Yes", true)
        {
            InitializeComponent();
        }

        protected override void OpenRecord(int pID)
        {
            if (callOpenResFunc != null)
                callOpenResFunc(pID);
        }

        private void CopyButton_Click(object sender, EventArgs e)
        {
            int lConfID = SelectedID;
            if (lConfID < 1)
                return;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SdhReservation lConf = SdlDB.DBServer.LoadReservation1(lConfID);
                // The copy keeps the times of day of the booking it is made from.
                string lArrival = (ArrivalDateTimePicker.Value.Date + lConf.DateArrival.TimeOfDay).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                string lDeparture = (DepartureDateTimePicker.Value.Date + lConf.DateDeparture.TimeOfDay).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                Structs.ResponseStruct lCopy = SdlDB.DBServer.CopyReservation(lConf, lArrival, lDeparture, lConf.ProductID, false, SdlCache.ActiveUserID);
                // CopyReservation answers the source's own ID when it fails inside.
                SdhReservation lNew = lCopy.Result && lCopy.ID != lConfID ? SdlDB.DBServer.LoadReservation1(lCopy.ID) : null;
                if (lNew != null)
                {
                    // The copy is a conference of the source's group name and type, in this venue.
                    lNew.IsConference = true;
                    lNew.GroupName = lConf.GroupName;
                    lNew.ConferenceTypeID = lConf.ConferenceTypeID;
                    lNew.VenueID = SdlCache.ActiveVenueID;
                }
                if (!lCopy.Result)
                    MessageBox.Show(this, lCopy.MessageText, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                else if (lNew == null || !SdlDB.DBServer.SaveReservation(ref lNew, SdlCache.ActiveUserID))
                    MessageBox.Show(this, "Reservation could not be saved !", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                {
                    LoadRecords();
                    OpenRecord(lNew.ReservationID);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }
    }
}
