/*
 * Reads, writes and deletes rows of SxReservationRates, where each row prices one night for either
 * a reservation or a quote product. The static Load and Delete helpers each create a throwaway
 * instance and call its instance method with the matching pIsQuote flag. Load uses the instance's
 * own properties as a scratch buffer for each row it reads and adds a shallow clone of them to the
 * result list. Save decides between INSERT and UPDATE from LinkID, and takes a new key from
 * SdlSequence before inserting, so a saved object holds its key and its next Save updates that
 * row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace BelraBex
{
    //One link per night
    public class ReservationRates
    {
        /// <summary>
        /// Row key; a value of zero or less means the row is not stored yet, which makes Save
        /// insert.
        /// </summary>
        public int LinkID { get; set; }
        /// <summary>
        /// The night this row prices; Load returns rows in ascending order of this value.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// A row is looked up under one of these two keys: Load and Delete use QuoteProductID when
        /// pIsQuote is true, otherwise ReservationID.
        /// </summary>
        public int ReservationID { get; set; }
        public int QuoteProductID { get; set; }

        public string RateName { get; set; }
        public int RateNameID { get; set; }
        public int CustomRateID { get; set; }

        /// <summary>
        /// Guest counts, read with SQLGetId and written as Int parameters; -1 until set or loaded.
        /// </summary>
        public int Adults { get; set; }
        public int Child1 { get; set; }
        public int Child2 { get; set; }
        public int Child3 { get; set; }

        /// <summary>
        /// Neither read by Load nor written by Save; each loaded clone carries whatever value the
        /// loading instance held.
        /// </summary>
        public bool RateChanged { get; set; }

        /// <summary>
        /// Every id and count starts at -1 as the unset marker; LinkID = -1 is what sends Save down
        /// the INSERT path and makes Delete() return false.
        /// </summary>
        public ReservationRates()
        {
            LinkID = -1;
            Date = DateTime.Now;

            ReservationID = -1;
            QuoteProductID = -1;

            RateNameID = -1;
            CustomRateID = -1;
            RateName = "";

            Adults = -1;
            Child1 = -1;
            Child2 = -1;
            Child3 = -1;

            RateChanged = false;
        }

        /// <summary>
        /// Runs Load on a fresh instance, so the caller's objects are untouched; returns null when
        /// the reservation has no nights.
        /// </summary>
        public static List<ReservationRates> LoadReservationRates(int pReservationID)
        {
            ReservationRates v_Rates = new ReservationRates();
            return v_Rates.Load(pReservationID, false);
        }

        public static List<ReservationRates> LoadQuoteRates(int QuoteProductID)
        {
            ReservationRates v_Rates = new ReservationRates();
            return v_Rates.Load(QuoteProductID, true);
        }

        /// <summary>
        /// pReservationID holds a quote product id when pIsQuote is true; the id is added to the
        /// SQL text as a number rather than as a parameter.
        /// </summary>
        public List<ReservationRates> Load(int pReservationID, bool pIsQuote)
        {
            string v_SqlVal;
            ReservationRates v_ReservationRate;
            List<ReservationRates> v_ReservationRates = new List<ReservationRates>();

            try
            {
                v_SqlVal = "SELECT";
                v_SqlVal += " LinkID" +
                            ",Date" +
                            ",ReservationID" +
                            ",QuoteProductID" +
                            ",RateName" +
                            ",RateNameID" +
                            ",CustomRateID" +
                            ",Adults" +
                            ",Child1" +
                            ",Child2" +
                            ",Child3" +
                            " FROM SxReservationRates WHERE ";
                // Chooses the WHERE column from pIsQuote, e.g. (42, true) gives
                // "QuoteProductID=42".
                v_SqlVal += pIsQuote ? "QuoteProductID="+ pReservationID.ToString() : "ReservationID="+pReservationID.ToString();
                // Sorting by Date gives the returned list in night order, earliest first.
                v_SqlVal +=" ORDER BY DATE ASC";

                using (SqlConnection v_Connection = SBase.Utils.newConnection())
                {
                    using (SqlCommand v_SqlCommand = new SqlCommand(v_SqlVal, v_Connection))
                    {
                        v_Connection.Open();
                        using (SqlDataReader v_Reader = v_SqlCommand.ExecuteReader())
                        {
                            if (v_Reader != null)
                            {
                                if (v_Reader.HasRows)
                                {
                                    while (v_Reader.Read())
                                    {
                                        // Each row overwrites this instance's properties, so once
                                        // Load finishes the instance holds the values of the last
                                        // row read.
                                        LinkID = SBase.Utils.SQLGetId(v_Reader, 0);
                                        Date = SBase.Utils.SQLGetDateTime(v_Reader, 1);

                                        ReservationID = SBase.Utils.SQLGetId(v_Reader, 2);
                                        QuoteProductID = SBase.Utils.SQLGetId(v_Reader, 3);

                                        RateName = SBase.Utils.SQLGetString(v_Reader, 4);
                                        RateNameID = SBase.Utils.SQLGetId(v_Reader, 5);
                                        CustomRateID = SBase.Utils.SQLGetId(v_Reader, 6);
                                        Adults = SBase.Utils.SQLGetId(v_Reader, 7);
                                        Child1 = SBase.Utils.SQLGetId(v_Reader, 8);
                                        Child2 = SBase.Utils.SQLGetId(v_Reader, 9);
                                        Child3 = SBase.Utils.SQLGetId(v_Reader, 10);

                                        v_ReservationRate = new ReservationRates();
                                        // MemberwiseClone copies the current field values; the
                                        // strings are shared but immutable, so later rows
                                        // overwriting this instance leave the copy already added
                                        // unchanged.
                                        v_ReservationRate = (ReservationRates)this.MemberwiseClone();
                                        v_ReservationRates.Add(v_ReservationRate);
                                    }
                                }
                            }
                       }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including from opening the connection, is rethrown with the quote
                // or reservation id, keeping the original as the inner exception.
                throw new Exception("Could not load the reservation rates for " + (pIsQuote ? "Quote - ":"Reservation - ") + pReservationID.ToString(), ex);
            }

            // An empty result is returned as null, not as an empty list, so callers must check for
            // null.
            if (v_ReservationRates.Count > 0)
            {
                return v_ReservationRates;
            }

            return null;
        }

        /// <summary>
        /// Writes this one night; returns true when the statement affected at least one row, so an
        /// UPDATE whose LinkID matches no row returns false.
        /// </summary>
        public bool Save()
        {
            string v_SqlVal;
            bool v_ReturnValue = false;

            try
            {
                // The INSERT lists LinkID explicitly, so the key must be set before execution.
                if (LinkID <= 0)
                    v_SqlVal = " INSERT INTO SxReservationRates" +
                        " ( LinkID" +
                                ",Date" +
                                ",ReservationID" +
                                ",QuoteProductID" +
                                ",RateName" +
                                ",RateNameID" +
                                ",CustomRateID" +
                                ",Adults" +
                                ",Child1" +
                                ",Child2" +
                                ",Child3" +
                            ")" +
                        " VALUES (@LinkID" +
                                ",@Date" +
                                ",@ReservationID" +
                                ",@QuoteProductID" +
                                ",@RateName" +
                                ",@RateNameID" +
                                ",@CustomRateID" +
                                ",@Adults" +
                                ",@Child1" +
                                ",@Child2" +
                                ",@Child3" +
                            ")";
                else
                    v_SqlVal = "UPDATE SxReservationRates SET" +
                                " Date=@Date" +
                                ",ReservationID=@ReservationID" +
                                ",QuoteProductID=@QuoteProductID" +
                                ",RateName=@RateName" +
                                ",RateNameID=@RateNameID" +
                                ",CustomRateID=@CustomRateID" +
                                ",Adults=@Adults" +
                                ",Child1=@Child1" +
                                ",Child2=@Child2" +
                                ",Child3=@Child3" +
                            " WHERE" +
                            " LinkID=@LinkID";

                using (SqlConnection v_Connection = SBase.Utils.newConnection())
                {
                    using (SqlCommand v_cmd = new SqlCommand(v_SqlVal, v_Connection))
                    {
                        // The new key is assigned before the parameters are bound so @LinkID
                        // carries it; if the command then fails, LinkID keeps this value and a
                        // later Save takes the UPDATE path.
                        if (LinkID <= 0) LinkID = SdlSequence.GetNextValue("SxReservationRates");

                        v_cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = LinkID;
                        v_cmd.Parameters.Add("@Date", SqlDbType.DateTime).Value = Date;

                        v_cmd.Parameters.Add("@ReservationID", SqlDbType.Int).Value = ReservationID;
                        v_cmd.Parameters.Add("@QuoteProductID", SqlDbType.Int).Value = QuoteProductID;

                        v_cmd.Parameters.Add("@RateName", SqlDbType.NVarChar).Value = RateName;
                        v_cmd.Parameters.Add("@RateNameID", SqlDbType.Int).Value = RateNameID;
                        v_cmd.Parameters.Add("@CustomRateID", SqlDbType.Int).Value = CustomRateID;
                        v_cmd.Parameters.Add("@Adults", SqlDbType.Int).Value = Adults;
                        v_cmd.Parameters.Add("@Child1", SqlDbType.Int).Value = Child1;
                        v_cmd.Parameters.Add("@Child2", SqlDbType.Int).Value = Child2;
                        v_cmd.Parameters.Add("@Child3", SqlDbType.Int).Value = Child3;

                        v_Connection.Open();
                        v_ReturnValue = (v_cmd.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message shows the quote id when QuoteProductID is positive, otherwise the
                // reservation id.
                throw new Exception("Could not load the reservation rates for " + (QuoteProductID > 0 ? "Quote - "+QuoteProductID.ToString() : "Reservation - " + ReservationID.ToString()), ex);
            }
            return v_ReturnValue;
        }

        /// <summary>
        /// Removes every night stored under the reservation id; returns true if any row was
        /// deleted.
        /// </summary>
        public static bool DeleteReservationRates(int pReservationID)
        {
            ReservationRates v_Rates = new ReservationRates();
            return v_Rates.Delete(pReservationID, false);
        }

        /// <summary>
        /// Same as DeleteReservationRates, but matches the id against QuoteProductID.
        /// </summary>
        public static bool DeleteQuoteRates(int pReservationID)
        {
            ReservationRates v_Rates = new ReservationRates();
            return v_Rates.Delete(pReservationID, true);
        }

        /// <summary>
        /// Deletes only this single night by its LinkID. A LinkID of -1 means the line was never
        /// saved, so nothing is deleted and false is returned.
        /// </summary>
        public bool Delete()
        {
            if (LinkID <= -1) return false;
            return Delete(-1,false,LinkID);
        }

        /// <summary>
        /// A pLinkID above -1 wins: only that row is deleted and pReservationID and pIsQuote are
        /// ignored in the WHERE clause.
        /// </summary>
        public bool Delete(int pReservationID,bool pIsQuote, int pLinkID=-1)
        {
            string v_SqlVal;
            bool v_ReturnValue = false;

            try
            {
                // For example (7, true) gives "QuoteProductID=@ReservationID" bound to 7, while
                // (-1, false, 15) gives "LinkID=@LinkID" bound to 15.
                v_SqlVal = "DELETE FROM SxReservationRates WHERE "+(pLinkID>-1? " LinkID=@LinkID" : (pIsQuote ? "QuoteProductID":"ReservationID")+"=@ReservationID");

                using (SqlConnection v_Connection = SBase.Utils.newConnection())
                {
                    using (SqlCommand v_cmd = new SqlCommand(v_SqlVal, v_Connection))
                    {
                        // Both parameters are always bound; the statement refers to only one of
                        // them.
                        v_cmd.Parameters.Add("@ReservationID", SqlDbType.Int).Value = pReservationID;
                        v_cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = pLinkID;

                        v_Connection.Open();
                        v_ReturnValue = (v_cmd.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not delete the reservation rates for " + (pIsQuote ? "Quote - " : "Reservation - ") + pReservationID.ToString(), ex);
            }

            return v_ReturnValue;
        }
    }
}
