/*
 * Loads what a room-booking calendar grid draws. Rooms and room statuses come from the in-memory
 * SdlCache, filtered to the active venue. Reservations, allocations and waitlist quotes come from
 * SQL Server for a date window. Every loader is static, builds a new list of small structs on each
 * call and keeps no state, so SdlCache (active venue, products, product types and statuses,
 * reservation statuses) must already be filled before any call. Reservation colours are settled in
 * a fixed order: a base from the 24-hour flag and status, then an optional per-reservation colour,
 * then inversion for tentative bookings. The three database loaders and the room loader rethrow
 * any failure as a new Exception that wraps the original.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Text;

namespace BelraBex
{
    /// <summary>
    /// Groups the calendar's data structs and their static loaders. The structs are plain value
    /// types, so an edited copy taken from a list does not change the list entry.
    /// </summary>
    public class CalendarClass
    {
        public struct CalendarReservation
        {
            public int ReservationID;
            /// <summary>
            /// Filled from the Group_ReservationID column.
            /// </summary>
            public int GroupReservationFolio;
            public int ProductID;
            public int ReservationStatusID;
            public DateTime DateArrival;
            /// <summary>
            /// Filled from the DateDepart column.
            /// </summary>
            public DateTime DateDeparture;
            public Int16 Adults;
            public Int16 Child1;
            public Int16 Child2;
            public Int16 Child3;
            /// <summary>
            /// By the time a reservation leaves the loader, the two colours are the final display
            /// colours after status, special-colour and tentative rules, not the raw stored
            /// columns.
            /// </summary>
            public Color ForeColor;
            public Color BackColor;
            public bool IsSpecialColor;
            public string FirstName;
            public string LastName;
            public bool Is24Hours;
            public bool IsTentative;
            public string GroupName;
            public decimal BalanceGuest;
            public decimal BalanceCompany;
            public string Remarks;
            /// <summary>
            /// Name of the linked product, read through a correlated subquery on SdlProducts.
            /// </summary>
            public string RoomName;
            public int ContactID;
            public SdlReservationStatus ReservationStatus;
        };
        public struct CalendarRoom
        {
            public int ProductID;
            public string Name;
            public string Description;
            public int ProductTypeID;
            public string ProductTypeName;
            public string ProductTypeDescription;
            /// <summary>
            /// White unless the product has a matching product status, in which case it takes that
            /// status's back colour.
            /// </summary>
            public Color StatusColor;
            public Color ForeColor;
            public Color BackColor;
            /// <summary>
            /// Copied from the product's DisplaySequence and used as the sort key for the room
            /// list.
            /// </summary>
            public int DisplayIndex;
        };
        public struct CalendarAllocation
        {
            public int AllocationID;
            public int ProductID;
            public DateTime FromDate;
            public DateTime ToDate;
        };
        public struct CalendarWaitlist
        {
            public int WaitlistID;
            public DateTime DateArrival;
            public DateTime DateDeparture;
        };
        public struct CalendarRoomStatus
        {
            public int ProductStatusID;
            public string Name;
            public string Description;
            public Color ForeColor;
            public Color BackColor;
        };
        public struct CalendarProperties
        {
            // Unique profile for each calendar user
            public int UserID;
            public bool Draw3D;
            public bool ShowName;
            public bool ShowSurname;
            public bool ShowGroupNames;
            public CalendarThemes Theme;
            public int CellSize;
            public int RoomDescSize;
            public int RoomsVisibleSimultaneously;
        };
        public enum CalendarThemes
        {
            /// <summary>
            /// Explicit values start at 1, so a default-initialised field (0) matches neither
            /// theme.
            /// </summary>
            Classic = 1,
            Modern = 2
        };

        /// <summary>
        /// Returns only rooms that are active, not hidden, belong to the active venue and have an
        /// accommodation product type, ordered by display index.
        /// </summary>
        public static List<CalendarRoom> LoadAllRooms()
        {
            List<CalendarRoom> rooms = new List<CalendarRoom>();
            try
            {
                foreach (SdhProduct R in SdlCache.Products)
                {
                    if (R.IsActive == true && R.IsHidden == false
                        && R.VenueID == SdlCache.ActiveVenue.VenueID
                        && SdlCache.IsTypeAccommodation(R.ProductTypeID))
                    {
                        CalendarRoom x = new CalendarRoom();
                        x.ProductID = R.ProductID;
                        x.ProductTypeID = R.ProductTypeID;
                        x.Name = R.Name;
                        x.Description = R.Description;
                        // Default used when the product has a negative status ID, the status list
                        // is null, or no status matches.
                        x.StatusColor = Color.FromArgb(0, 255, 255, 255); // White
                        x.ForeColor = Color.FromArgb(0, R.ForeColorR, R.ForeColorG, R.ForeColorB);
                        x.BackColor = Color.FromArgb(0, R.BackColorR, R.BackColorG, R.BackColorB);
                        // A negative ProductStatusID skips the lookup, and a null status list is
                        // tolerated here. ProductTypes has no such null check.
                        if (R.ProductStatusID >= 0 && SdlCache.ProductStatuses != null)
                        {
                            foreach (SdhProductStatus STATUS in SdlCache.ProductStatuses)
                            {
                                if (R.ProductStatusID == STATUS.ProductStatusID)
                                {
                                    x.StatusColor = Color.FromArgb(0, STATUS.BackColorR, STATUS.BackColorG, STATUS.BackColorB);
                                    break;
                                }
                            }
                        }
                        // Placeholder kept when no product type has this room's type ID.
                        x.ProductTypeName = "?";
                        x.ProductTypeDescription = "?";
                        foreach (SdhProductType TYPE in SdlCache.ProductTypes)
                        {
                            if (TYPE.ProductTypeID == R.ProductTypeID)
                            {
                                x.ProductTypeName = TYPE.Name;
                                x.ProductTypeDescription = TYPE.Description;
                                break;
                            }
                        }
                        x.DisplayIndex = R.DisplaySequence;
                        rooms.Add(x);
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure, including one in the cache lookups, so callers see a single
                // message with the cause as inner exception.
                throw new Exception("Could not get Calendar Rooms", ex);
            }
            // Sort by display index
            return rooms.OrderBy(R => R.DisplayIndex).ToList();
        }
        /// <summary>
        /// Returns reservations in the active venue that overlap the window, are active, not
        /// no-show, not in temporary storage and booked on one of the given products. A negative
        /// pResStatusID means any status. pInternetOnly keeps only rows with a web reservation
        /// number.
        /// </summary>
        public static List<CalendarReservation> LoadAllReservations(int pResStatusID, DateTime pStartDate, DateTime pEndDate, bool pInternetOnly, List<int> pProductIDs)
        {
            List<CalendarReservation> reservations = new List<CalendarReservation>();
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("SELECT");
                SQL.Append(" ReservationID");
                SQL.Append(",Group_ReservationID");
                SQL.Append(",ProductID");
                SQL.Append(",ReservationStatusID");
                SQL.Append(",DateArrival");
                SQL.Append(",DateDepart");
                SQL.Append(",Adults");
                SQL.Append(",Child1");
                SQL.Append(",Child2");
                SQL.Append(",Child3");
                SQL.Append(",ColForeR");
                SQL.Append(",ColForeG");
                SQL.Append(",ColForeB");
                SQL.Append(",ColBackR");
                SQL.Append(",ColBackG");
                SQL.Append(",ColBackB");
                SQL.Append(",SpecialColor");
                SQL.Append(",Firstname");
                SQL.Append(",Lastname");
                SQL.Append(",Is24Hours");
                SQL.Append(",IsTentative");
                SQL.Append(",GroupName");
                SQL.Append(",BalanceGuest");
                SQL.Append(",BalanceCompany");
                SQL.Append(",Remarks");
                // Column 25 is the room name. It is looked up per row so the product table does
                // not need its own join.
                SQL.Append(",(SELECT P.Name FROM SdlProducts P WHERE P.ProductID = SdReservations.ProductID)");
                SQL.Append(",SdReservations.ContactID ");
                SQL.Append(" FROM SdReservations");
                // The contacts table name is resolved by SdlCache.GetSharedTableName, and the
                // inner join drops reservations whose contact row is absent.
                SQL.Append(" INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " ON SdReservations.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID ");
                SQL.Append(" WHERE DateArrival<=DateDepart AND SdReservations.NoShow=" + SBase.Utils.SQLBoolean(false));
                SQL.Append(" AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true));
                SQL.Append(" AND SdReservations.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString());
                SQL.Append(" AND TempStorage=" + SBase.Utils.SQLBoolean(false));
                // Overlap test with the parameters crossed on purpose: @DateDepart holds the
                // window start and @DateArrival holds the window end. For a window from day 10 to
                // day 12, a stay from day 8 to day 10 is excluded because its departure is not
                // after day 10. A stay from day 12 to day 14 is included because it arrives on or
                // before day 12.
                SQL.Append(" AND DateDepart>@DateDepart AND DateArrival<=@DateArrival AND ProductID IS NOT NULL");
                // The product IDs are joined into a literal list, so a list of 4 and 7 becomes IN
                // (4,7).
                SQL.Append(" AND SdReservations.ProductID IN (" + string.Join(",", pProductIDs.Select(x => x.ToString()).ToArray()) + ")");

                if (pResStatusID >= 0)
                {
                    SQL.Append(" AND SdReservations.ReservationStatusID=" + pResStatusID.ToString());
                }
                if (pInternetOnly == true)
                {
                    SQL.Append(" AND SdReservations.WebResNumber IS NOT NULL");
                }
                using (SqlConnection cn = SBase.Utils.newConnection())
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL.ToString(), cn))
                    {
                        // Only the date part is sent, so times on the window bounds are ignored.
                        cmd.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pEndDate.Date;
                        cmd.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pStartDate.Date;

                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                CalendarReservation x = new CalendarReservation();
                                // Ordinals below follow the SELECT column order exactly. Adding or
                                // moving a column means renumbering every read after it.
                                x.ReservationID = SBase.Utils.SQLGetId(rdr, 0);
                                x.GroupReservationFolio = SBase.Utils.SQLGetId(rdr, 1);
                                x.ProductID = SBase.Utils.SQLGetId(rdr, 2);
                                x.ReservationStatusID = SBase.Utils.SQLGetId(rdr, 3);
                                x.DateArrival = SBase.Utils.SQLGetDateTime(rdr, 4);
                                x.DateDeparture = SBase.Utils.SQLGetDateTime(rdr, 5);
                                // Read directly with GetInt16, so these columns must be smallint;
                                // a database null here throws and aborts the whole load.
                                x.Adults = rdr.GetInt16(6);
                                x.Child1 = rdr.GetInt16(7);
                                x.Child2 = rdr.GetInt16(8);
                                x.Child3 = rdr.GetInt16(9);
                                // Provisional values that the colour rules below always overwrite.
                                // The raw columns are read again only when the special colour is
                                // allowed.
                                x.ForeColor = Color.FromArgb(0, rdr.GetByte(10), rdr.GetByte(11), rdr.GetByte(12));
                                x.BackColor = Color.FromArgb(0, rdr.GetByte(13), rdr.GetByte(14), rdr.GetByte(15));
                                x.IsSpecialColor = rdr.GetBoolean(16);
                                x.FirstName = SBase.Utils.SQLGetString(rdr, 17);
                                x.LastName = SBase.Utils.SQLGetString(rdr, 18);
                                x.Is24Hours = rdr.GetBoolean(19);
                                x.IsTentative = rdr.GetBoolean(20);
                                x.GroupName = SBase.Utils.SQLGetString(rdr, 21);
                                // Load the balance if data is null
                                if (rdr.IsDBNull(22) || rdr.IsDBNull(23))
                                {
                                    // Both balances start at zero and are recomputed together by
                                    // UpdateBalances for this reservation when either stored value
                                    // is null. This happens row by row while the reader is still
                                    // open.
                                    decimal BalanceGuest = 0;
                                    decimal BalanceCompany = 0;
                                    SdhTransaction.UpdateBalances(x.ReservationID, ref BalanceGuest, ref BalanceCompany);
                                    x.BalanceGuest = BalanceGuest;
                                    x.BalanceCompany = BalanceCompany;
                                }
                                else
                                {
                                    x.BalanceGuest = SBase.Utils.SQLGetDecimal(rdr, 22);
                                    x.BalanceCompany = SBase.Utils.SQLGetDecimal(rdr, 23);
                                }
                                x.Remarks = SBase.Utils.SQLGetString(rdr, 24);
                                x.RoomName = SBase.Utils.SQLGetString(rdr, 25);
                                x.ContactID = SBase.Utils.SQLGetId(rdr, 26);
                                // Linear search of the cached statuses. It yields null when no
                                // status has this ID.
                                SdlReservationStatus status = getReservationStatus(x.ReservationStatusID);
                                x.ReservationStatus = status;
                                // Reservations that are not 24-hour get fixed
                                // black-on-antique-white colours. 24-hour ones take the font and
                                // fill colours of their status.
                                if (x.Is24Hours == false)
                                {
                                    x.ForeColor = Color.FromArgb(0, Color.Black.B, Color.Black.G, Color.Black.R);
                                    x.BackColor = Color.FromArgb(0, Color.AntiqueWhite.B, Color.AntiqueWhite.G, Color.AntiqueWhite.R);
                                }
                                else
                                {
                                    x.ForeColor = Color.FromArgb(0, status.ColFontR, status.ColFontG, status.ColFontB);
                                    x.BackColor = Color.FromArgb(0, status.ColFillR, status.ColFillG, status.ColFillB);
                                }
                                if (x.IsSpecialColor == true)
                                {
                                    // Statuses below 3 always keep their own colour. From 3
                                    // upwards the stored colour is used only when the venue's
                                    // ResetReserColor is off.
                                    bool AllowSpecialColor = true;
                                    if (x.ReservationStatusID < 3) // 0=Unconfirmed, 1=Confirmed, 2=Checked-In
                                    {
                                        AllowSpecialColor = true;
                                    }
                                    // 3=Checked-out, 4=Cancelled, 5=Staff, 7=Checked-Out w/o Payment, 10=No-Show
                                    else if (x.ReservationStatusID >= 3)
                                    {
                                        AllowSpecialColor = (SdlCache.ActiveVenue.ResetReserColor == false) ? true : false;
                                    }
                                    if (AllowSpecialColor == true)
                                    {
                                        // Restores the reservation's stored colours over the
                                        // status-based ones chosen above.
                                        x.ForeColor = Color.FromArgb(0, rdr.GetByte(10), rdr.GetByte(11), rdr.GetByte(12));
                                        x.BackColor = Color.FromArgb(0, rdr.GetByte(13), rdr.GetByte(14), rdr.GetByte(15));
                                    }
                                }
                                // Tenative reservations have inverted colours.
                                if (x.IsTentative == true)
                                {
                                    // Runs last, so whichever colours were chosen above, including
                                    // a special colour, are swapped. A tentative booking with
                                    // white text on blue is shown as blue text on white.
                                    Color foreTemp = Color.FromArgb(0, x.ForeColor.R, x.ForeColor.G, x.ForeColor.B);
                                    Color backTemp = Color.FromArgb(0, x.BackColor.R, x.BackColor.G, x.BackColor.B);
                                    x.ForeColor = backTemp;
                                    x.BackColor = foreTemp;
                                }
                                reservations.Add(x);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is the same for any failure while building, querying or reading, and
                // the cause is kept as the inner exception.
                throw new Exception("Could not get Reservation ReasonID", ex);
            }
            return reservations;
        }

        /// <summary>
        /// Returns the first cached status whose ID matches, or null when none does.
        /// </summary>
        private static SdlReservationStatus getReservationStatus(int pReservationStatusID)
        {
            foreach (SdlReservationStatus RESSTAT in SdlCache.ReservationStatuses)
            {
                if (RESSTAT.ReservationStatusID == pReservationStatusID)
                {
                    return RESSTAT;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns allocations for the active venue that overlap the window, ordered by product ID.
        /// Products are not filtered here.
        /// </summary>
        public static List<CalendarAllocation> LoadAllAllocations(DateTime pStartDate, DateTime pEndDate)
        {
            List<CalendarAllocation> ALLOCATIONS = new List<CalendarAllocation>();
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("SELECT");
                SQL.Append(" AllocationID");
                SQL.Append(",ProductID");
                SQL.Append(",FromDate");
                SQL.Append(",ToDate");
                SQL.Append(" FROM SdAllocations");
                SQL.Append(" WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString());
                // Same crossed-parameter overlap rule as reservations: @ToDate holds the window
                // start and @FromDate the window end, so an allocation ending exactly on the start
                // day is left out.
                SQL.Append(" AND ToDate>@ToDate AND FromDate<=@FromDate ORDER BY ProductID");
                using (SqlConnection cn = SBase.Utils.newConnection())
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL.ToString(), cn))
                    {
                        // Date parts only, as with reservations.
                        cmd.Parameters.Add("@FromDate", System.Data.SqlDbType.DateTime).Value = pEndDate.Date;
                        cmd.Parameters.Add("@ToDate", System.Data.SqlDbType.DateTime).Value = pStartDate.Date;

                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                CalendarAllocation ALLOCATION = new CalendarAllocation();
                                ALLOCATION.AllocationID = SBase.Utils.SQLGetId(rdr, 0);
                                ALLOCATION.ProductID = SBase.Utils.SQLGetId(rdr, 1);
                                ALLOCATION.FromDate = SBase.Utils.SQLGetDateTime(rdr, 2);
                                ALLOCATION.ToDate = SBase.Utils.SQLGetDateTime(rdr, 3);
                                ALLOCATIONS.Add(ALLOCATION);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped, with the original exception kept as the inner
                // exception.
                throw new Exception("Could not get Reservation ReasonID", ex);
            }
            return ALLOCATIONS;
        }
        /// <summary>
        /// Returns quotes flagged both active and waitlist that overlap the window. Each quote's ID
        /// is stored as the waitlist ID.
        /// </summary>
        public static List<CalendarWaitlist> LoadAllWaitlists(DateTime pStartDate, DateTime pEndDate)
        {
            List<CalendarWaitlist> WAITLISTS = new List<CalendarWaitlist>();
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("SELECT");
                SQL.Append(" QuoteID");
                SQL.Append(",DateArrival");
                SQL.Append(",DateDeparture");
                SQL.Append(" FROM SdQuotes");
                SQL.Append(" WHERE IsActive=" + SBase.Utils.SQLBoolean(true));
                SQL.Append(" AND IsWaitlist=" + SBase.Utils.SQLBoolean(true));
                // A quote departing on the window's start day is excluded, and one arriving on its
                // end day is included.
                SQL.Append(" AND DateDeparture>@DateDeparture AND DateArrival<=@DateArrival");
                using (SqlConnection cn = SBase.Utils.newConnection())
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL.ToString(), cn))
                    {
                        // Only the date parts of the window bounds are sent.
                        cmd.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pEndDate.Date;
                        cmd.Parameters.Add("@DateDeparture", System.Data.SqlDbType.DateTime).Value = pStartDate.Date;
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                CalendarWaitlist WAITLIST = new CalendarWaitlist();
                                WAITLIST.WaitlistID = SBase.Utils.SQLGetId(rdr, 0);
                                WAITLIST.DateArrival = SBase.Utils.SQLGetDateTime(rdr, 1);
                                WAITLIST.DateDeparture = SBase.Utils.SQLGetDateTime(rdr, 2);
                                WAITLISTS.Add(WAITLIST);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get Reservation ReasonID", ex);
            }
            return WAITLISTS;
        }
        /// <summary>
        /// Builds display entries for the cached product statuses that are active, in cache order.
        /// This method has no try/catch, so any exception reaches the caller unwrapped.
        /// </summary>
        public static List<CalendarRoomStatus> GetRoomStatuses()
        {
            List<CalendarRoomStatus> STATUSES = new List<CalendarRoomStatus>();
            // Filters inline, so inactive statuses never appear, even though LoadAllRooms still
            // colours rooms by them.
            foreach (SdhProductStatus STATUS in SdlCache.ProductStatuses.Where(S => S.IsActive).ToList())
            {
                CalendarRoomStatus CRS = new CalendarRoomStatus();
                CRS.ProductStatusID = STATUS.ProductStatusID;
                CRS.Name = STATUS.Name;
                CRS.Description = STATUS.Description;
                CRS.ForeColor = Color.FromArgb(0, STATUS.ForeColorR, STATUS.ForeColorG, STATUS.ForeColorB);
                CRS.BackColor = Color.FromArgb(0, STATUS.BackColorR, STATUS.BackColorG, STATUS.BackColorB);
                STATUSES.Add(CRS);
            }
            return STATUSES;
        }
        /// <summary>
        /// Delegates to SdlUser; the returned struct is a copy of that user's display settings.
        /// </summary>
        public static CalendarProperties GetUsersCalendarProperties(int pUserID)
        {
            return SdlUser.GetCalendarProperties(pUserID);
        }
        /// <summary>
        /// Delegates to SdlUser and passes back its success flag unchanged.
        /// </summary>
        public static bool SaveUsersCalendarProperties(CalendarProperties pCalendarProperties)
        {
            return SdlUser.SaveCalendarProperties(pCalendarProperties);
        }
    }
}
