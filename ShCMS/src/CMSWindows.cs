/*
 * Reservation list windows built on RecordsForm: each supplies the query that fills its list
 * through GetRecords and the double-click action through OpenRecord. ReservationsByStatusForm
 * keeps a WHERE fragment and its parameters for subclasses. The history list, one such subclass,
 * passes the chosen folio to whatever handler is subscribed to its static event.
 */
using System;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using static JalvaVel.LordaliaWCF.Enums;

namespace ShCMS
{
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
            // Active reservations of the venue, newest arrival first, with the raw status ID as
            // the Status column; only @Yes is bound in this call.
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
            // mWhere follows AND after the active and venue filters, so a subclass can only narrow
            // the list; rows come latest departure first.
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
            // With no subscriber, a double-click does nothing.
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }
}
