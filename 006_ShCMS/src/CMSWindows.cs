using System;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using static JalvaVel.LordaliaWCF.Enums;

namespace ShCMS
{
    /// <summary>
    /// A conference booking with the rooms and venues of its group; for a new booking (ID -1) the
    /// conference bookings of the chosen day, so that the free venues show.
    /// </summary>
    public class SuhConferenceForm : RecordsForm
    {
        private readonly int mConfID;
        private readonly DateTime mDate;

        public SuhConferenceForm(int pConfID, DateTime pDate)
            : base(pConfID > 0 ? "Conference " + pConfID : "Conference bookings on " + pDate.ToShortDateString(), "Folio", false)
        {
            mConfID = pConfID;
            mDate = pDate.Date;
        }

        protected override DataTable GetRecords()
        {
            if (mConfID > 0)
                return Query("SELECT " + ReservationColumns + "," + ReservationTotal + " AS Total FROM SdReservations R (NOLOCK) WHERE R.ReservationID=@ID OR R.Group_ReservationID=@ID ORDER BY R.DateArrival",
                    "@ID", mConfID);
            return Query("SELECT " + ReservationColumns + " FROM SdReservations R (NOLOCK) WHERE R.IsConference=@Yes AND R.IsActive=@Yes AND R.DateArrival<@EndDate AND R.DateDepart>=@StartDate ORDER BY R.DateArrival",
                "@Yes", true, "@StartDate", mDate, "@EndDate", mDate.AddDays(1));
        }
    }

    /// <summary>Every active reservation.</summary>
    public class SuhAllReservations : RecordsForm
    {
        public enum FormType
        {
            All
        }

        public SuhAllReservations(FormType pType) : base("All Reservations", "Folio", false)
        {
        }

        protected override DataTable GetRecords()
        {
            return Query("SELECT " + ReservationColumns + ",R.ReservationStatusID AS Status FROM SdReservations R (NOLOCK) WHERE R.IsActive=@Yes AND R.VenueID=@VenueID ORDER BY R.DateArrival DESC", "@Yes", true);
        }

        protected override void OpenRecord(int pID)
        {
            SdlDB.OpenResForm(new ShSkins.SuhReserSkin1(pID, Text), pID);
        }
    }

    /// <summary>Reservations of a status, latest first; a double-click hands the folio to the main window.</summary>
    public class ReservationsByStatusForm : RecordsForm
    {
        private readonly string mWhere;
        private readonly object[] mParams;

        protected ReservationsByStatusForm(string pTitle, string pWhere, params object[] pParams) : base(pTitle, "Folio", false)
        {
            mWhere = pWhere;
            mParams = pParams;
        }

        protected override DataTable GetRecords()
        {
            return Query("SELECT " + ReservationColumns + "," + ReservationTotal + " AS Total FROM SdReservations R (NOLOCK) WHERE R.IsActive=@Yes AND R.VenueID=@VenueID AND " + mWhere + " ORDER BY R.DateDepart DESC",
                mParams);
        }
    }

    /// <summary>The reservations that have checked out.</summary>
    public class FennolioReservationHistory : ReservationsByStatusForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public FennolioReservationHistory()
            : base("Reservation History", "R.ReservationStatusID=@Status", "@Yes", true, "@Status", (int)ReservationStatusConsts.CheckedOut)
        {
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }

    /// <summary>The guests in house who depart today or should have departed.</summary>
    public class SuhQuickCheckOut : ReservationsByStatusForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public SuhQuickCheckOut()
            : base("Quick Check Out", "R.ReservationStatusID=@Status AND R.DateDepart<@Tomorrow", "@Yes", true, "@Status", (int)ReservationStatusConsts.InHouse, "@Tomorrow", DateTime.Today.AddDays(1))
        {
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }

    /// <summary>
    /// The conference bookings to copy from; a double-click opens the chosen one in the main
    /// window, where it is copied.
    /// </summary>
    public class FennolioCopyConf : ReservationsByStatusForm
    {
        public delegate void openConfFunc(int pReservationID);
        public static event openConfFunc callOpenResFunc;

        public FennolioCopyConf() : base("Copy Conference", "R.IsConference=@Yes AND R.Group_ReservationID IS NULL", "@Yes", true)
        {
        }

        protected override void OpenRecord(int pID)
        {
            if (callOpenResFunc != null)
                callOpenResFunc(pID);
        }
    }
}
