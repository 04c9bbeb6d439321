/*
 * Draws a read-only grid with one row per active conference product and one column per day,
 * starting today. rePaint rebuilds the columns and rows and reads the overlapping conference
 * bookings of the venue in one query. It writes each booking's group name and folio into every day
 * cell the booking covers, and keeps the folio in the cell's Tag for the double-click handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// The conference calendar of the main window: a row per conference venue, a column per day
    /// from today, each day cell holding the booking of that venue. The view sets how many days
    /// show; a double-click on a booking opens it through callOpenResFunc.
    /// </summary>
    public class SuhConferences : UserControl
    {
        public delegate void openConfFunc(int pReservationID);
        public static event openConfFunc callOpenResFunc;

        /// <summary>
        /// View lengths in days; mView indexes this array.
        /// </summary>
        private static readonly int[] mViewDays = { 7, 14, 31 };
        private readonly DataGridView mCalendarGrid = new DataGridView();
        private int mView;

        public SuhConferences()
        {
            mCalendarGrid.Name = "CalendarGrid";
            mCalendarGrid.Dock = DockStyle.Fill;
            mCalendarGrid.ReadOnly = true;
            mCalendarGrid.AllowUserToAddRows = false;
            mCalendarGrid.AllowUserToDeleteRows = false;
            mCalendarGrid.RowHeadersWidth = 160;
            mCalendarGrid.CellDoubleClick += new DataGridViewCellEventHandler(mCalendarGrid_CellDoubleClick);
            Controls.Add(mCalendarGrid);
        }

        /// <summary>Number of days the calendar shows.</summary>
        private int Days
        {
            get { return mViewDays[mView]; }
        }

        /// <summary>Shows the calendar in view pView.</summary>
        public void rePaint(int pView)
        {
            // The view is wrapped into the array: stepping on from 31 days (index 2) with +1 gives
            // 3 % 3 = 0, back to 7 days.
            mView = Math.Abs(pView) % mViewDays.Length;
            rePaint();
        }

        /// <summary>Moves pStep views on and shows the calendar.</summary>
        public void changeView(int pStep)
        {
            rePaint(mView + pStep);
        }

        /// <summary>Reads the conference bookings of the days shown and draws them.</summary>
        public void rePaint()
        {
            DateTime lStart = DateTime.Today;
            mCalendarGrid.Rows.Clear();
            mCalendarGrid.Columns.Clear();
            for (int lDay = 0; lDay < Days; lDay++)
                mCalendarGrid.Columns.Add("Day" + lDay, lStart.AddDays(lDay).ToString("ddd dd MMM"));

            // Rows follow this list's order, and FindIndex below relies on it to map a product to
            // its row.
            List<SdhProduct> lVenues = SdlCache.Products.Where(P => P.IsActive && SdlCache.IsConference(P.ProductID)).ToList();
            foreach (SdhProduct lVenue in lVenues)
                mCalendarGrid.Rows[mCalendarGrid.Rows.Add()].HeaderCell.Value = lVenue.Description;
            // With no venues there are no rows, so the query is skipped.
            if (lVenues.Count == 0)
                return;

            DataTable lBookings = RecordsForm.Query("SELECT R.ReservationID,R.ProductID,R.DateArrival,R.DateDepart,R.GroupName FROM SdReservations R (NOLOCK)" +
                " WHERE R.IsConference=@Yes AND R.IsActive=@Yes AND R.VenueID=@VenueID AND R.DateArrival<@EndDate AND R.DateDepart>=@StartDate ORDER BY R.DateArrival",
                "@Yes", true, "@StartDate", lStart, "@EndDate", lStart.AddDays(Days));
            if (lBookings == null)
                return;
            foreach (DataRow lBooking in lBookings.Rows)
            {
                int lRow = lVenues.FindIndex(P => P.ProductID == SdlDB.SQLGetId(lBooking["ProductID"]));
                // Bookings of products that have no row, such as inactive ones, are skipped.
                if (lRow < 0)
                    continue;
                int lID = SdlDB.SQLGetId(lBooking["ReservationID"]);
                string lText = SdlDB.SQLGetString(lBooking["GroupName"]);
                // Days are clipped to the view: a booking arriving two days ago and departing
                // tomorrow fills columns 0 and 1. The departure day itself is filled.
                int lFirst = Math.Max(0, (SdlDB.SQLGetDateTime(lBooking["DateArrival"]).Date - lStart).Days);
                int lLast = Math.Min(Days - 1, (SdlDB.SQLGetDateTime(lBooking["DateDepart"]).Date - lStart).Days);
                for (int lDay = lFirst; lDay <= lLast; lDay++)
                {
                    DataGridViewCell lCell = mCalendarGrid.Rows[lRow].Cells[lDay];
                    // A later booking in the same cell overwrites an earlier one, and a booking
                    // without a group name shows as "Folio (id)".
                    lCell.Value = (lText.Length > 0 ? lText : "Folio") + " (" + lID + ")";
                    lCell.Tag = lID;
                }
            }
        }

        private void mCalendarGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells have index -1, and empty cells have no int Tag, so in both cases
            // nothing opens.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            object lTag = mCalendarGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
            if (lTag is int && callOpenResFunc != null)
                callOpenResFunc((int)lTag);
        }
    }
}
