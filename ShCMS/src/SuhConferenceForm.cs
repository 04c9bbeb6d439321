/*
 * Turns the reservation edit window into a conference booking by overriding its three hooks and
 * adding a conference type list. The base Load calls LoadReservation and IsBookable, and it calls
 * GetRecords through showReservation. This form's Load fills the type list from that reservation
 * and does nothing while it is null. Each change of the list writes the type straight into
 * Reservation, so the base Save sends it along.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// A conference booking. A new one (ID -1) is made on the date given, with the conference
    /// bookings of that day listed so that the free venues show; a saved one lists its group's
    /// reservations. The conference type is chosen from the active types.
    /// </summary>
    public partial class SuhConferenceForm : ReservationEditForm
    {
        private readonly int mConfID;
        private readonly DateTime mDate;

        public SuhConferenceForm(int pConfID, DateTime pDate) : base("Conference {0}")
        {
            mConfID = pConfID;
            // Only the day is kept, so the new booking and the day query below run from midnight
            // to midnight.
            mDate = pDate.Date;
            InitializeComponent();
        }

        protected override SdhReservation LoadReservation()
        {
            if (mConfID > 0)
                return SdlDB.DBServer.LoadReservation1(mConfID);
            // A new conference is one day long: arrival and departure are both on the given date,
            // at the active venue.
            SdhReservation lConf = SdlDB.DBServer.LoadReservation();
            lConf.IsConference = true;
            lConf.VenueID = SdlCache.ActiveVenueID;
            lConf.DateArrival = mDate;
            lConf.DateDeparture = mDate;
            return lConf;
        }

        protected override bool IsBookable(SdhProduct pProduct)
        {
            // Only conference products are offered, besides the reservation's own.
            return SdlCache.IsConference(pProduct.ProductID);
        }

        protected override DataTable GetRecords()
        {
            // A saved booking lists its group, keyed by GroupReservationFolio when that is set and
            // by its own folio otherwise.
            if (Reservation.ReservationID > 0)
                return ReservationTable(SdlDB.DBServer.GetGroupReservations(Reservation.GroupReservationFolio > 0 ? Reservation.GroupReservationFolio : Reservation.ReservationID));
            // A new booking lists the active conference bookings that touch the day. For the 10th,
            // one from the 9th to the 10th shows, but one from the 11th does not.
            return RecordsForm.Query("SELECT " + RecordsForm.ReservationColumns + " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsConference=@Yes AND R.IsActive=@Yes AND R.DateArrival<@EndDate AND R.DateDepart>=@StartDate ORDER BY R.DateArrival",
                "@Yes", true, "@StartDate", mDate, "@EndDate", mDate.AddDays(1));
        }

        /// <summary>Offers the active conference types and the conference's own.</summary>
        private void SuhConferenceForm_Load(object sender, EventArgs e)
        {
            if (Reservation == null)
                return;
            try
            {
                ConferenceTypeComboBox.Items.Add("");
                foreach (SdlConferenceType lType in SdlDB.DBServer.LoadConferenceTypes().ConferenceTypes ?? new List<SdlConferenceType>())
                    if (lType.IsActive || lType.ConferenceTypeID == Reservation.ConferenceTypeID)
                        ConferenceTypeComboBox.Items.Add(lType);
                ConferenceTypeComboBox.SelectedIndex = 0;
                foreach (object lItem in ConferenceTypeComboBox.Items)
                    if (lItem is SdlConferenceType && ((SdlConferenceType)lItem).ConferenceTypeID == Reservation.ConferenceTypeID)
                        ConferenceTypeComboBox.SelectedItem = lItem;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ConferenceTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Reservation != null)
                Reservation.ConferenceTypeID = ConferenceTypeComboBox.SelectedItem is SdlConferenceType ? ((SdlConferenceType)ConferenceTypeComboBox.SelectedItem).ConferenceTypeID : -1;
        }
    }
}
