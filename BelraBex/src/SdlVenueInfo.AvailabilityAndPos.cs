/*
 * Reads and writes venue data: free accommodation rooms for a date range, grouped by product type
 * or listed per product, plus venue type, payment gateway credentials, POS settings, void reasons
 * and check-in app field settings. Each method opens its own connection from
 * SBase.Utils.newConnection, runs one command, fills a list or struct from the reader and closes
 * the connection. The two room queries filter on the instance's VenueID. LoadPosVenueDetails takes
 * the venue ID from SdlCache.ActiveVenue, so that cache must be set before it is called. On
 * failure most methods close the connection, log and throw a wrapping exception; GetPayGateID
 * instead logs and returns its defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {

        /// <summary>
        /// Value type holding a venue's settings; assigning or passing it copies every field, so
        /// edits to one copy do not reach the others.
        /// </summary>
        public struct ActiveVenueInfoStruct
        {
            public int VenueID;
            public int AccountID;
            public string Name;
            public string Child1Text;
            public string Child2Text;
            public string Child3Text;
            public string ContactText1;
            public string ContactText2;
            public string ReservationText1;
            public string ReservationText2;
            public string ReservationText3;
            public string ReservationText4;
            public string CMSTimeArrive;
            public string CMSTimeDepart;
            public string TimeArrive;
            public string TimeDepart;
            public string CurrencySymbol;
            public string AltCurrencyName;
            public string TentativeText;
            public int DefaultTitleID;
            public bool AltCurrencyActivated;
            public int DefaultRateNameID;
            public int DefaultReservationRateNameID;
            public int DefaultConferenceReservationRateNameID;
            public string ContactDatabaseName;
            public bool PromptReason;
            public bool SurveyActive;
            public bool SurveyManualControl;
            public float ConfDepositPercentage;
            public float DepositPercentage;
            public int AccountingSystem;
            public bool ManageByInvoiceControl;
            public bool BOSinCMS;
            public int ServerNo;
            public bool ESDActive;
            public string VenueType;
            public bool AllowInvoiceCancel;
            public bool AllowTransReverseAny;
            public bool AllowTransEditAny;
            public bool CommAutomate;
            public bool ActiveOutsInPOS;
            public bool SingleGroupContact;
            public int PayNowID;
            public int IDPrefix;
            public bool AllowSMSWebservice;
            public bool AllowGOAWebservice;
            public bool AllowEGuest;
            public int ReplicateOptionsMaster;
            public int ReplicateOptionsSlave1;
            public int ReplicateOptionsSlave2;
            public int DefaultCMSCalenderView;
            public string CalendarDisplay;
            public int ForceDayEndDays;
            public int InterfaceUserID;
            public string VATRegNo;
            public bool AutoCancelReservations;
            public bool ShareContactDatabase;
            public bool CancelReservationWithPayments;
            public bool ForceDepositPayment;
            public bool EnforceBussinessSource;
            public long PayGateCompanyID; // ProtX
            public string PayGatePassword; // ProtX
            public bool SaveCancelAsNoShow;
            public bool ForceTaxSelection;
            public bool AllocateSupervisorPaymentsToWaiter;
            public int DefaultCountryID;
            public bool EmployeeDoNotify;
            public int EmployeeNotifyID;
            public bool PromptCashup;
            public int KeyCardProvider;
            public bool PreventNonZeroCutCard;

        }

        /// <summary>
        /// Subset of venue settings returned by LoadPosVenueDetails; when no venue row is found
        /// every field keeps its default: VenueId 0, PromptReason false and null texts.
        /// </summary>
        public struct PosVenueDetails
        {
            public int VenueId;
            public bool PromptReason;
            public string Child1Text;
            public string Child2Text;
            public string Child3Text;
        }

        /// <summary>
        /// Returns one entry per accommodation product type that has at least one free room for the
        /// stay, with that type's free product IDs, room names and count. The SQL keeps active,
        /// non-hidden products of this venue whose type is an active 24-hour accommodation type and
        /// that have no overlapping active, non-conference, non-no-show, non-temporary 24-hour
        /// reservation; the loop then folds consecutive rows of one type into one entry.
        /// </summary>
        public List<Structs.AvailableProductType> GetAvailProductTypes(DateTime pStartDate, DateTime pEndDate)
        {
            int productTypeID = 0, productID = 0;
            string room = "";

            //get all product types that have rooms available during this period
            List<Structs.AvailableProductType> ret = new List<Structs.AvailableProductType>();
            // Accumulator for the current product type; ProductTypeID -1 means nothing has been
            // collected yet, so real type IDs are taken to be positive.
            Structs.AvailableProductType artx;

            SqlConnection cn = SBase.Utils.newConnection();

            try
            {
                artx.ProductID = new List<int>();
                artx.Count = 0;
                artx.Rooms = new List<string>();
                artx.Description = "";
                artx.ProductTypeID = -1;

                SqlCommand cmd = new SqlCommand("SELECT ProductID,ProductTypeID,Name,Description FROM SdlProducts " +
                                                "WHERE VenueID = " + VenueID.ToString() + " AND IsActive = " + SBase.Utils.SQLBoolean(true) + " " +
                                                "AND IsHidden = " + SBase.Utils.SQLBoolean(false) + " AND ProductID NOT IN (SELECT ProductID FROM SdReservations WHERE " +
                                                "DateDepart > @DateDepart AND DateArrival <= @DateArrival AND VenueID = " + VenueID.ToString() + " " +
                                                "AND SdReservations.Is24Hours=" + SBase.Utils.SQLBoolean(true) + " AND TempStorage = " + SBase.Utils.SQLBoolean(false) + " " +
                                                "AND NoShow = " + SBase.Utils.SQLBoolean(false) + " AND IsActive = " + SBase.Utils.SQLBoolean(true) +
                                                " AND IsConference = " + SBase.Utils.SQLBoolean(false) + ") AND " +
                                                "ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() +
                                                " AND VenueID = " + VenueID.ToString() + " AND Is24Hours=" + SBase.Utils.SQLBoolean(true) + " AND IsActive = " + SBase.Utils.SQLBoolean(true) + ") ORDER BY ProductTypeID, Description", cn);
                // A reservation blocks a room when it departs after the first night and arrives on
                // or before the last night. For a stay from the 10th to the 13th the parameters
                // are the 10th and the 12th: a booking arriving on the 13th or departing on the
                // 10th leaves the room free, while one from the 12th to the 14th blocks it.
                cmd.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pStartDate.Date;
                cmd.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pEndDate.AddDays(-1).Date;

                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    productID = SBase.Utils.SQLGetId(dr, 0);
                    productTypeID = SBase.Utils.SQLGetId(dr, 1);
                    room = SBase.Utils.SQLGetString(dr, 2);

                    // Grouping relies on consecutive rows sharing a product type. The query orders
                    // by ProductTypeID first, so all rows of a type arrive together.
                    if (artx.ProductTypeID > 0 && artx.ProductTypeID != productTypeID)
                    {
                        // Adding copies the struct, but the copy still refers to the same two
                        // lists, so new lists are created below; reusing them would make the
                        // stored entry pick up the next type's rooms as well.
                        ret.Add(artx);

                        artx.ProductID = new List<int>();
                        artx.Count = 0;
                        artx.Rooms = new List<string>();
                        artx.Description = "";
                        artx.ProductTypeID = -1;
                    }

                    artx.ProductID.Add(productID);
                    artx.Count = artx.Count + 1;
                    artx.Rooms.Add(room);
                    // Overwritten on every row, so the entry keeps the description of the last
                    // room of its type in Description order.
                    artx.Description = SBase.Utils.SQLGetString(dr, 3);
                    artx.ProductTypeID = productTypeID;

                }

                // Adds the last group. With no rows the sentinel is still -1, and an empty list is
                // returned.
                if (artx.ProductTypeID > 0)
                {
                    ret.Add(artx);
                }

                dr.Close();
                cn.Close();

            }
            catch (Exception er)
            {
                cn.Close();
                SBase.Utils.WriteLog(er, SBase.Utils.LogType.Error);
                throw new Exception("Could not count product types", er);
            }

            return ret;
        }

        /// <summary>
        /// Returns the same free rooms as GetAvailProductTypes, filtered by the same SQL, but as
        /// one entry per product ordered by product description, with Rooms holding the room name.
        /// </summary>
        public List<Structs.AllAvailableRooms> GetAvailableRooms(DateTime pStartDate, DateTime pEndDate)
        {
            int productID = 0;

            //get all product types that have rooms available during this period
            List<Structs.AllAvailableRooms> ret = new List<Structs.AllAvailableRooms>();
            // Accumulator for the current product; ProductID -1 marks it empty. Rows merge only
            // when adjacent rows share a ProductID, and since the query sorts by Description, the
            // same ID separated by other rows would give separate entries.
            Structs.AllAvailableRooms artx;

            SqlConnection cn = SBase.Utils.newConnection();

            try
            {

                artx.Count = 0;
                artx.Rooms = "";
                artx.Description = "";
                artx.ProductID = -1;

                SqlCommand cmd = new SqlCommand("SELECT ProductID,Name,Description FROM SdlProducts " +
                                                "WHERE VenueID = " + VenueID.ToString() + " AND IsActive = " + SBase.Utils.SQLBoolean(true) + " " +
                                                "AND IsHidden = " + SBase.Utils.SQLBoolean(false) + " AND ProductID NOT IN (SELECT ProductID FROM SdReservations WHERE " +
                                                "DateDepart > @DateDepart AND DateArrival <= @DateArrival AND VenueID = " + VenueID.ToString() + " " +
                                                "AND SdReservations.Is24Hours=" + SBase.Utils.SQLBoolean(true) + " AND TempStorage = " + SBase.Utils.SQLBoolean(false) + " " +
                                                "AND NoShow = " + SBase.Utils.SQLBoolean(false) + " AND IsActive = " + SBase.Utils.SQLBoolean(true) +
                                                " AND IsConference = " + SBase.Utils.SQLBoolean(false) + ") AND " +
                                                "ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() +
                                                " AND VenueID = " + VenueID.ToString() + " AND Is24Hours=" + SBase.Utils.SQLBoolean(true) + " AND IsActive = " + SBase.Utils.SQLBoolean(true) + ") ORDER BY Description", cn);
                cmd.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pStartDate.Date;
                cmd.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pEndDate.AddDays(-1).Date;

                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    productID = SBase.Utils.SQLGetId(dr, 0);

                    if (artx.ProductID > 0 && artx.ProductID != productID)
                    {
                        ret.Add(artx);

                        artx.Count = 0;
                        artx.Rooms = "";
                        artx.Description = "";
                        artx.ProductID = -1;
                    }

                    artx.Count = artx.Count + 1;
                    // Names of merged rows are appended with no separator; for a single row, Rooms
                    // is that room's name and Count is 1.
                    artx.Rooms = artx.Rooms + ((SBase.Utils.SQLGetString(dr, 1)));
                    artx.Description = SBase.Utils.SQLGetString(dr, 2);
                    artx.ProductID = productID;
                }

                // Adds the final product; with no rows the list stays empty.
                if (artx.ProductID > 0)
                {
                    ret.Add(artx);
                }

                dr.Close();
                cn.Close();

            }
            catch (Exception er)
            {
                cn.Close();
                SBase.Utils.WriteLog(er, SBase.Utils.LogType.Error);
                throw new Exception("Could not count product types", er);
            }

            return ret;
        }

        /// <summary>
        /// Returns the VenueType text of the given venue, or an empty string when no row matches or
        /// the column is NULL.
        /// </summary>
        public static string GetVenueType(int pVenueID)
        {
            string ret = "";

            SqlConnection cn = SBase.Utils.newConnection();

            try
            {
                SqlCommand cmd = new SqlCommand("SELECT VenueType FROM SdVenues WHERE VenueID=" + pVenueID.ToString(), cn);

                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    ret = dr.IsDBNull(0) ? "" : dr.GetString(0);
                }
                dr.Close();
                cn.Close();
            }
            catch (Exception er)
            {
                cn.Close();
                SBase.Utils.WriteLog(er, SBase.Utils.LogType.Error);
                throw new Exception("Could not load venueType", er);
            }

            return ret;
        }

        /// <summary>
        /// Reads the gateway company ID and password from the first row the database yields with a
        /// positive VenueID; there is no ORDER BY. Returns -1 and an empty password when no row is
        /// read. Exceptions are only logged to the ProtX log type and not rethrown, so callers
        /// check for -1 instead of catching.
        /// </summary>
        public static long GetPayGateID(out string pPassword)
        {
            long pgID = -1;
            pPassword = string.Empty;

            try
            {
                // NOLOCK makes SQL Server read without shared locks, so uncommitted values can be
                // returned.
                string query = $"SELECT PayGateCompanyID, PayGatePassword FROM SdVenues (NOLOCK) " +
                    $"WHERE VenueID > 0";

                using (SqlConnection cn = SBase.Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(query, cn))
                    {
                        cn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                pgID = SBase.Utils.SQLGetLongId(dr, 0);
                                pPassword = SBase.Utils.SQLGetString(dr, 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ProtX);
            }

            return pgID;
        }

        /// <summary>
        /// Loads the reason prompt flag and child label texts for the venue held in
        /// SdlCache.ActiveVenue. GetBoolean throws on a NULL PromptReason, and that reaches the
        /// caller as the wrapped exception.
        /// </summary>
        public static PosVenueDetails LoadPosVenueDetails()
        {
            PosVenueDetails ret = new PosVenueDetails();

            SqlConnection cn = SBase.Utils.newConnection();

            try
            {
                SqlCommand cmd = new SqlCommand("SELECT TOP 1 VenueID ,PromptReason,Child1Text,Child2Text,Child3Text FROM SdVenues WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString(), cn);

                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    ret.VenueId = SBase.Utils.SQLGetId(dr, 0);
                    ret.PromptReason = dr.GetBoolean(1);
                    ret.Child1Text = SBase.Utils.SQLGetString(dr, 2);
                    ret.Child2Text = SBase.Utils.SQLGetString(dr, 3);
                    ret.Child3Text = SBase.Utils.SQLGetString(dr, 4);
                }
                dr.Close();
                cn.Close();
            }
            catch (Exception er)
            {
                cn.Close();
                SBase.Utils.WriteLog(er, SBase.Utils.LogType.Error);
                throw new Exception("Could not load POS venue details", er);
            }

            return ret;

        }

        /// <summary>
        /// Returns the text of every active void reason, across all venues, in the order the
        /// database yields them; the list is empty when none are active.
        /// </summary>
        public static List<string> LoadVoidReasons()
        {
            List<string> ret = new List<string>();

            SqlConnection cn = SBase.Utils.newConnection();

            try
            {
                SqlCommand cmd = new SqlCommand("SELECT POSVoidReason FROM SdlPOSVoidReasons WHERE IsActive=" + SBase.Utils.SQLBoolean(true), cn);

                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    ret.Add(SBase.Utils.SQLGetString(dr, 0));
                }
                dr.Close();
                cn.Close();
            }
            catch (Exception er)
            {
                cn.Close();
                SBase.Utils.WriteLog(er, SBase.Utils.LogType.Error);
                throw new Exception("Could not load void reasons", er);
            
            }

            return ret;

        }

        /// <summary>
        /// One check-in app field setting. GetCheckInAppFieldsData fills all five members, while
        /// SaveCheckInAppFieldsData writes back only Visible and Enforced for the matching
        /// CheckInFieldID.
        /// </summary>
        public struct CheckInAppFieldsData
        {
            public int CheckInFieldID;
            public bool Visible;
            public bool Enforced;
            public string Description;
            public int DisplayOrder;
        }

        /// <summary>
        /// Reads every SlCheckInFields row with no filter or ORDER BY, so the list is not sorted by
        /// DisplayOrder. GetBoolean and GetString throw on a NULL Visible, Enforced or Description,
        /// which ends in the wrapped exception.
        /// </summary>
        public static List<CheckInAppFieldsData> GetCheckInAppFieldsData()
        {
            SqlDataReader dr;

            SqlConnection cn = SBase.Utils.newConnection();
            CheckInAppFieldsData checkInAppFields;
            List<CheckInAppFieldsData> ret = new List<CheckInAppFieldsData>();
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT CheckInFieldID, Visible, Enforced, Description, " +
                    "DisplayOrder FROM SlCheckInFields", cn);
                
                cn.Open();
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    checkInAppFields = new CheckInAppFieldsData();
                    checkInAppFields.CheckInFieldID = SBase.Utils.SQLGetId(dr, 0);
                    checkInAppFields.Visible = dr.GetBoolean(1);
                    checkInAppFields.Enforced = dr.GetBoolean(2);
                    checkInAppFields.Description = dr.GetString(3);
                    checkInAppFields.DisplayOrder = SBase.Utils.SQLGetId(dr, 4);

                    ret.Add(checkInAppFields);
                }
                dr.Close();
                cn.Close();

                return ret;
            }
            catch (Exception ex)
            {
                cn.Close();
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Could not load CheckIn App Fields Data", ex);
            }
        }

        /// <summary>
        /// Writes Visible and Enforced for each item as a batch of UPDATE statements sent in one
        /// command. Description and DisplayOrder in the items are not written, and an ID with no
        /// matching row changes nothing.
        /// </summary>
        public static void SaveCheckInAppFieldsData(List<CheckInAppFieldsData> fieldsData)
        {
            string queryBuilder = "";

            SqlConnection cn = SBase.Utils.newConnection();
            try
            {
                // For two items with IDs 3 and 5, the text becomes two UPDATE statements separated
                // by a space, ending in CheckInFieldID=3 and CheckInFieldID=5. An empty list
                // leaves the text empty, which SqlCommand refuses to execute, so the call ends in
                // the wrapped exception.
                for (int i = 0; i < fieldsData.Count; i++)
                {
                    queryBuilder += "UPDATE SlCheckInFields SET Visible=" + SBase.Utils.SQLBoolean(fieldsData[i].Visible) + "," +
                    " Enforced=" + SBase.Utils.SQLBoolean(fieldsData[i].Enforced) + " WHERE CheckInFieldID=" + fieldsData[i].CheckInFieldID + " ";
                }

                cn.Open();
                SqlCommand cmd = new SqlCommand(queryBuilder, cn);               
                cmd.ExecuteNonQuery();

                cn.Close();

            }
            catch (Exception ex)
            {
                cn.Close();
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Could not save CheckIn App Fields Data", ex);
            }
        }

    }
}
