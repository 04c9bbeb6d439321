/*
 * Stores, loads and applies booking restrictions (closed, closed on arrival or departure, minimum
 * and maximum stay, advance) per venue, channel, product type and rate, and turns them into
 * date-ranged messages. load reads SdRateRules rows into the Rule struct, ConvertRule wraps them
 * as RateRule objects for writing back through SaveRateRule and save, and bundleRateRules splits a
 * window into BundleMessage pieces. setWebUpdated marks rows as sent, then calls
 * DeactivateOldRules to switch off or trim older rules of the opposing value; every save clears
 * Updated again. PassesRateRules and PassesRateRule return an empty string when a stay is allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Web;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Text;
using System.IO.Pipes;
using System.IO.Ports;
using System.Security.Cryptography;

namespace LANREVO
{
    /// <summary>
    /// Instance properties mirror one SdRateRules row for writing; reads mostly go through the Rule
    /// struct, and ConvertRule bridges the two.
    /// </summary>
    [Serializable]
    public class RateRule
    {


        /// <summary>
        /// Returned by both PassesRateRule methods when an argument is out of range or an exception
        /// is caught, so a caller sees a refusal rather than an error.
        /// </summary>
        private static string mDefaultRateRuleMessage = "Rate Rule requirements not met !";



        public int VenueID
        {
            get;
            set;
        }

        public int ChannelID
        {
            get;
            set;
        }
        /// <summary>
        /// Written to the RuleType column as its integer value, and ConvertRule casts the stored
        /// int back, so the enum numbers must stay in line with what the table holds.
        /// </summary>
        public SdlDB.RateRuleType Type
        {
            get;
            set;
        }
        public DateTime FromDate
        {
            get;
            set;
        }
        public DateTime ToDate
        {
            get;
            set;
        }
        public int ProductTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// Held as object, but save stores it through Convert.ToInt32, so it must be convertible:
        /// true becomes 1 and false 0, matching ClosedRule, while stay rules keep their night
        /// count. SaveRateRule refuses a null Value.
        /// </summary>
        public object Value
        {
            get;
            set;
        }
        public int PublicRateID
        {
            get;
            set;
        }
        public int CompanyRateID
        {
            get;
            set;
        }
        /// <summary>
        /// Zero or less makes save insert a new row; a positive ID makes it update that row.
        /// DeactivateOldRules sets -1 to force an insert of a remainder rule.
        /// </summary>
        public int RateRuleID
        {
            get;
            set;
        }
        /// <summary>
        /// save writes an empty string when this is null.
        /// </summary>
        public string OffsetType
        {
            get;
            set;
        }
        /// <summary>
        /// Ignored on insert: save writes true whenever RateRuleID is zero or less, so only an
        /// update can store an inactive rule.
        /// </summary>
        public bool IsActive
        {
            get;
            set;
        }
        /// <summary>
        /// save does not read this; it writes false to the Updated column on every insert and
        /// update, and only setWebUpdated sets the column to true.
        /// </summary>
        public bool Updated
        {
            get;
            set;
        }
        /// <summary>
        /// Neither save nor ConvertRule carries this value; the column is written only by
        /// setWebUpdated.
        /// </summary>
        public DateTime DateUpdated
        {
            get;
            set;
        }


        /// <summary>
        /// Numeric meaning of RuleValue for the closed-type rules; setRuleMessage treats only 1 as
        /// closed, so any other value counts as open.
        /// </summary>
        public enum ClosedRule
        {
            closed = 1,
            Open = 0
        }

        /// <summary>
        /// A value type with public fields: reading one out of a List gives a copy, so a change
        /// must be written back to the list slot, as bundleClosedRateRules does.
        /// </summary>
        [Serializable]
        public struct Rule
        {
            public int RateRuleID;
            public int ProductTypeID;
            public int VenueID;
            public int ChannelID;
            /// <summary>
            /// For closed-type rules a ClosedRule value, 1 or 0; for stay rules the number of
            /// nights.
            /// </summary>
            public int RuleValue;
            public DateTime FromDate;
            public DateTime ToDate;
            public int RuleType;
            /// <summary>
            /// False until setWebUpdated marks the row; getRateRules without a channel filters on
            /// this to find rules still to be sent.
            /// </summary>
            public bool Updated;
            public int PublicRateID;
            public int CompanyRateID;
            /// <summary>
            /// Set to the current time by every save, so an edited rule counts as newer than the
            /// rules it overlaps when bundleClosedRateRules compares them.
            /// </summary>
            public DateTime DateCreated;
            public string OffsetType;
            public bool IsActive;
            /// <summary>
            /// load does not select this column, so loaded rules keep DateTime.MinValue here.
            /// </summary>
            public DateTime DateUpdated;
        }




        public RateRule()
        {

        }
        /// <summary>
        /// Refreshes availability for a venue over a date range. With both a product type and a
        /// channel above zero it updates that single product. Otherwise it takes the rooms
        /// SdlRoom.LoadAll returns for the venue and channel arguments and updates each product
        /// type once, using the ProductID of the first room met for that type. Example: rooms of
        /// types 4, 4 and 7 lead to two updates.
        /// </summary>
        public static void ResetAvail(int pVenueID, DateTime pStartDate, DateTime pEndDate, SdlReservation.SyncType pSyncType, int pProductTypeID = -1, int pChannelID = -1)
        {
            if (pProductTypeID > 0 && pChannelID > 0)
            {
                SdlReservation.UpdateAvail(pStartDate, pEndDate, SdlRoom.getProductID(pProductTypeID, pVenueID, pChannelID), pVenueID, pSyncType);
            }
            else
            {
                SdlRoom[] lRooms = SdlRoom.LoadAll(pVenueID, pChannelID, true);
                // Holds boxed product type IDs; ArrayList.Contains compares them with Equals, so
                // equal ints match.
                ArrayList lProductType = new ArrayList();
                // A null room array leaves availability untouched.
                if (lRooms != null)
                    foreach (SdlRoom lRoom in lRooms)
                        if (!lProductType.Contains(lRoom.ProductTypeID))
                        {
                            SdlReservation.UpdateAvail(pStartDate, pEndDate, lRoom.ProductID, pVenueID, pSyncType);
                            lProductType.Add(lRoom.ProductTypeID);
                        }
            }
        }

        /// <summary>
        /// Builds an unsaved rule (RateRuleID 0) with RuleType 0 and RuleValue equal to
        /// ClosedRule.Open over the given range; getRateRuleClosed returns it when no closed rule
        /// is found, so its callers get at least one entry.
        /// </summary>
        public static Rule CreateOpenRule(int pVenueID, DateTime pStartDate, DateTime pEndDate, int pProductTypeID, int pChannelID)
        {
            return new Rule { ChannelID = pChannelID, VenueID = pVenueID, ProductTypeID = pProductTypeID, RuleType = 0, RuleValue = 0, FromDate = pStartDate, ToDate = pEndDate };

        }

        /// <summary>
        /// Fills pVenueCodes from SdlVenues.getVenueCodes for five channel values, passing the
        /// matching sync type, and leaves it as the caller passed it for any other channel. Three
        /// channel values then pass whatever the codes hold; every other channel passes only when
        /// both UserName and Password are non-empty.
        /// </summary>
        static bool ConfigValid(SdlDB.ChannelID Integrator, ref SdlVenues.VenueCodes pVenueCodes, int pVenueID)
        {
            switch (Integrator)
            {
                case SdlDB.ChannelID.BookingCom:
                    pVenueCodes = SdlVenues.getVenueCodes(pVenueID, SdlReservation.SyncType.BookingCom);
                    break;
                case SdlDB.ChannelID.Expedia:
                    pVenueCodes = SdlVenues.getVenueCodes(pVenueID, SdlReservation.SyncType.Expedia);
                    break;
                case SdlDB.ChannelID.eRes:
                    pVenueCodes = SdlVenues.getVenueCodes(pVenueID, SdlReservation.SyncType.eRes);
                    break;
                case SdlDB.ChannelID.Agoda:
                    pVenueCodes = SdlVenues.getVenueCodes(pVenueID, SdlReservation.SyncType.Agoda);
                    break;
                case SdlDB.ChannelID.SiteMinder:
                    pVenueCodes = SdlVenues.getVenueCodes(pVenueID, SdlReservation.SyncType.SiteMinder);
                    break;
            }

            switch (Integrator)
            {
                case SdlDB.ChannelID.SiteMinder:
                case SdlDB.ChannelID.NBridge:
                case SdlDB.ChannelID.Agoda:
                    return true;
            }

            if (!string.IsNullOrEmpty(pVenueCodes.UserName) && !string.IsNullOrEmpty(pVenueCodes.Password))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins the rule type text with both dates in "d MMMM yyyy" form, which uses the current
        /// culture's month names; a type with no text gives a string starting with " from ".
        /// </summary>
        public override string ToString()
        {
            return GetRuleTypeText(this.Type) + " from " + this.FromDate.ToString("d MMMM yyyy") + " to " + this.ToDate.ToString("d MMMM yyyy") + ".";
        }

        /// <summary>
        /// Maps each handled RateRuleType to display text; any value without a case falls to
        /// default and yields an empty string.
        /// </summary>
        string GetRuleTypeText(SdlDB.RateRuleType Type)
        {
            string lRuleTypeText = "";
            switch (Type)
            {


                case SdlDB.RateRuleType.Closed:
                    lRuleTypeText = "Close Room";
                    break;
                case SdlDB.RateRuleType.MinimumStay:
                    lRuleTypeText = "Minimum Length of Stay";
                    break;
                case SdlDB.RateRuleType.MaximumStay:
                    lRuleTypeText = "Maximum Length of Stay";
                    break;
                case SdlDB.RateRuleType.ClosedOnArrival:
                    lRuleTypeText = "Closed on Arrival";
                    break;
                case SdlDB.RateRuleType.ClosedOnDeparture:
                    lRuleTypeText = "Closed on Departure";
                    break;
                case SdlDB.RateRuleType.MinAdvance:
                    lRuleTypeText = "Minimum Advance";
                    break;
                case SdlDB.RateRuleType.MaxAdvance:
                    lRuleTypeText = "Maximum Advance";
                    break;
                default:
                    break;
            }
            return lRuleTypeText;
        }
        /// <summary>
        /// What a channel needs to connect; GetIntegratorCodes leaves any field it does not set at
        /// null.
        /// </summary>
        public struct IntegratorCodes { public string UserName; public string Password; public String URL; }

        /// <summary>
        /// Fills the user name, password and URL for the given channel and returns them; a channel
        /// with no case gets an all-null struct, some cases set no URL, and pvenueID is not read.
        /// </summary>
        public static IntegratorCodes GetIntegratorCodes(SdlDB.ChannelID Integrator, int pvenueID = -1)
        {

            IntegratorCodes rInfo = new IntegratorCodes();
            switch (Integrator)
            {
                case SdlDB.ChannelID.SiteMinder:
                    // SdlDB.IsLordaliaPC() picks between two credential pairs; the URL is the same
                    // in both branches.
                    if (SdlDB.IsLordaliaPC())
                    {
                        rInfo.Password = "YOUR_SITEMINDER_TEST_PASSWORD";
                        rInfo.UserName = "YOUR_SITEMINDER_TEST_USERNAME";
                        rInfo.URL = "https://cmtpi.siteminder.com/pmsxchangev2/services/LORDALIA";
                    }
                    else
                    {
                        rInfo.Password = "YOUR_SITEMINDER_PASSWORD";
                        rInfo.UserName = "YOUR_SITEMINDER_USERNAME";
                        rInfo.URL = "https://cmtpi.siteminder.com/pmsxchangev2/services/LORDALIA";
                    }
                    break;
                case SdlDB.ChannelID.BookingCom:
                    rInfo.Password = "YOUR_BOOKINGCOM_PASSWORD";
                    rInfo.UserName = "YOUR_BOOKINGCOM_USERNAME";
                    break;
                case SdlDB.ChannelID.HostelWorld:
                    rInfo.Password = "YOUR_HOSTELWORLD_PASSWORD";
                    rInfo.UserName = "";
                    break;
                case SdlDB.ChannelID.MyAllocator:
                    rInfo.Password = "YOUR_MYALLOCATOR_PASSWORD";
                    rInfo.UserName = "YOUR_MYALLOCATOR_USERNAME";
                    rInfo.URL = "https://api.myallocator.com/pms/v201804/json/ARIUpdate";
                    break;
            }
            return rInfo;
        }
        /// <summary>
        /// An instance method because two channel cases look up the address for this.VenueID
        /// through SdlVenues; two others use fixed addresses and the rest return an empty string.
        /// </summary>
        private String GetIntegratorURL(SdlDB.ChannelID pIntegrator)
        {
            String lIURL = "";
            switch (pIntegrator)
            {
                case SdlDB.ChannelID.BookingCom:
                    lIURL = "https://supply-xml.booking.com/hotels/xml/availability";
                    break;
                case SdlDB.ChannelID.Expedia:
                    lIURL = "https://services.expediapartnercentral.com/eqc/ar";
                    break;
                case SdlDB.ChannelID.SiteMinder:
                    lIURL = SdlVenues.getSiteMinderServiceURL(this.VenueID);
                    break;
                case SdlDB.ChannelID.Agoda:
                    lIURL = SdlVenues.GetServiceURL(this.VenueID, SdlReservation.SyncType.Agoda);
                    break;
                default:
                    break;
            }

            return lIURL;
        }
        /// <summary>
        /// Days ahead a channel accepts, counted from today. Most cases take a calendar span and
        /// subtract five days, so the result follows month and leap-year lengths: one year gives
        /// 360 or 361 days, two years 725 or 726, sixteen months about 480. Two cases return fixed
        /// counts, and any channel without a case gets the one-year figure.
        /// </summary>
        public static int getMaxDays(int pChannelID)
        {
            switch (pChannelID)
            {
                case (int)SdlDB.ChannelID.SiteMinder: return 445;
                case (int)SdlDB.ChannelID.BookingCom:
                    return (DateTime.Today.AddMonths(16).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.Expedia:
                    return (DateTime.Today.AddYears(2).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.eRes:
                    return (DateTime.Today.AddYears(1).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.Agoda:
                    return (DateTime.Today.AddYears(3).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.NBridge:
                    return (DateTime.Today.AddYears(1).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.TravelClick:
                    return (DateTime.Today.AddYears(5).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.HBooking:
                    return (DateTime.Today.AddYears(2).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.HostelWorld:
                    return 745;
                case (int)SdlDB.ChannelID.MyAllocator:
                    return (DateTime.Today.AddYears(2).AddDays(-5) - DateTime.Today).Days;
                case (int)SdlDB.ChannelID.TripConnect:
                    return (DateTime.Today.AddYears(3).AddDays(-5) - DateTime.Today).Days;
                default:
                    return (DateTime.Today.AddYears(1).AddDays(-5) - DateTime.Today).Days;
            }
        }
        /// <summary>
        /// Refuses to write when the venue, channel or product type ID is below 1 or Value is null,
        /// logging and returning false; otherwise the result is save's, which throws on a database
        /// error rather than returning false.
        /// </summary>
        public bool SaveRateRule()
        {
            if (this.VenueID < 1 || this.ChannelID < 1 || this.FromDate == null || this.ToDate == null || this.ProductTypeID < 1 || this.Value == null)
            {
                SdlDB.WriteLog("Some Rate Rule fields missing", VenueID, SdlDB.LogType.System, false);
                return false;
            }
            return this.save();
        }


        #region RateRules

        /// <summary>
        /// Marks one stored rule as sent by setting Updated to true and DateUpdated to now on the
        /// row matching the rule's venue, ID and channel; returns true when a row changed. Database
        /// errors are logged and rethrown wrapped. Unlike the list overload it does not call
        /// DeactivateOldRules.
        /// </summary>
        public static bool setWebUpdated(Rule pRule)
        {
            String lSQL = "";

            Boolean WebSaved = false;
            String lWhereStatement = "VenueID= " + pRule.VenueID.ToString() + " AND RateRuleID =" + pRule.RateRuleID.ToString() + " AND ChannelID=" + pRule.ChannelID.ToString();
            try
            {

                lSQL = "UPDATE SdRateRules SET Updated=@Updated ,DateUpdated=@DateUpdated WHERE " + lWhereStatement;


                using (SqlConnection rRateRules = SdlDB.newConnection())
                {
                    using (SqlCommand rSelectCommand = new SqlCommand(lSQL, rRateRules))
                    {
                        rSelectCommand.Parameters.Add("@Updated", SqlDbType.Bit).Value = true;
                        rSelectCommand.Parameters.Add("@DateUpdated", SqlDbType.DateTime).Value = DateTime.Now;
                        rRateRules.Open();
                        WebSaved = (rSelectCommand.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, -1, SdlDB.LogType.System);
                throw new System.Exception("Could not load the RateRules", lE);
            }

            return WebSaved;
        }

        /// <summary>
        /// Builds the match for a delete and hands it to the three-argument overload. In the
        /// own-website case the text is a full DELETE statement, but that overload builds its own
        /// WHERE then and does not read pWhere, so the string here matters only in the other case.
        /// </summary>
        public static bool DeleteRateRule(Rule pRule, bool pIsOwnWebsite = false)
        {
            String lWhereStatement = string.Empty;
            if (pIsOwnWebsite)
            {
                lWhereStatement = "DELETE FROM SdRateRules WHERE VenueID = " + pRule.VenueID.ToString() + " AND RuleType = " + pRule.RuleType.ToString() + " AND ChannelID = " + pRule.ChannelID.ToString() + " AND RuleValue = " + pRule.RuleValue.ToString()
                                 + " AND FromDate = @StartDate AND ToDate = @EndDate AND PublicRateID = "
                                 + pRule.PublicRateID.ToString() + " AND CompanyRateID = " + pRule.CompanyRateID.ToString() + " And ProductTypeID = " + pRule.ProductTypeID.ToString();
            }
            else
            {
                // Picks active rows of the opposing value lying wholly inside the rule's range for
                // the same venue, type, channel, public rate and product. Convert.ToBoolean turns
                // any non-zero RuleValue into true, so a value of 1 looks for rows holding
                // SQLBoolean(false). The text starts with a space because the overload appends it
                // straight after its SET clause.
                lWhereStatement = " WHERE VenueID = " + pRule.VenueID.ToString() + " AND RuleType = " + pRule.RuleType.ToString() + " AND ChannelID = " + pRule.ChannelID.ToString() + " AND RuleValue = " + SdlDB.SQLBoolean(!Convert.ToBoolean(pRule.RuleValue))
                                 + " AND FromDate >= @StartDate AND ToDate <= @EndDate AND PublicRateID = "
                                 + pRule.PublicRateID.ToString() + " And ProductTypeID = " + pRule.ProductTypeID.ToString() + " AND IsActive=" + SdlDB.SQLBoolean(true);
            }

            return DeleteRateRule(pRule, pIsOwnWebsite, lWhereStatement);

        }

        /// <summary>
        /// Own-website rules are removed outright: rows matching every field, including the exact
        /// start and end dates, are counted and deleted only when the count is positive. Any other
        /// rule is switched off by setting IsActive to false on the rows pWhere selects, so pWhere
        /// must begin with a space and WHERE. Returns true when the final statement changed a row;
        /// with no match nothing runs and the result is false.
        /// </summary>
        public static bool DeleteRateRule(Rule pRule, bool pIsOwnWebsite, String pWhere)
        {
            Boolean albSaved = false;


            try
            {
                String lWhereStatement = string.Empty;
                if (pIsOwnWebsite)
                {
                    lWhereStatement = "WHERE VenueID = " + pRule.VenueID.ToString() + " AND RuleType = " + pRule.RuleType.ToString() + " AND ChannelID = " + pRule.ChannelID.ToString() + " AND RuleValue = " + pRule.RuleValue.ToString()
                                       + " AND FromDate = @StartDate AND ToDate = @EndDate AND PublicRateID = "
                                       + pRule.PublicRateID.ToString() + " AND CompanyRateID = " + pRule.CompanyRateID.ToString() + " And ProductTypeID = " + pRule.ProductTypeID.ToString();
                }
                using (SqlConnection rRateRules = SdlDB.newConnection())
                {
                    rRateRules.Open();
                    String lSQL = String.Empty;

                    if (pIsOwnWebsite)
                    {
                        // The count runs on the same open connection, and its reader is disposed
                        // before the DELETE command executes on that connection.
                        using (SqlCommand rSelectCommand = new SqlCommand("SELECT COUNT(*) FROM SdRateRules (NOLOCK) " + lWhereStatement, rRateRules))
                        {
                            rSelectCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pRule.FromDate;
                            rSelectCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pRule.ToDate;

                            using (SqlDataReader lReader3 = rSelectCommand.ExecuteReader())
                            {
                                if (lReader3.Read())
                                {
                                    if (lReader3.GetInt32(0) > 0)
                                    {
                                        lSQL = "DELETE FROM SdRateRules " + lWhereStatement;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        lSQL = "UPDATE SdRateRules SET IsActive=" + SdlDB.SQLBoolean(false) + pWhere;
                    }
                    if (!string.IsNullOrEmpty(lSQL))
                    {
                        using (SqlCommand rSelectCommand = new SqlCommand(lSQL, rRateRules))
                        {
                            // Both possible statements refer to @StartDate and @EndDate, so the
                            // rule's dates are bound here in either case.
                            rSelectCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pRule.FromDate;
                            rSelectCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pRule.ToDate;
                            albSaved = (rSelectCommand.ExecuteNonQuery() > 0);
                        }
                    }
                }
            }
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, -1, SdlDB.LogType.System);
                throw new System.Exception("Could not Delete the RateRules", lE);
            }

            return albSaved;
        }

        /// <summary>
        /// Marks a batch of rules as sent in one UPDATE and, when any row changed, runs
        /// DeactivateOldRules for every rule in the batch. Venue and channel come from the first
        /// rule, so the list must not be empty and should hold a single venue and channel. Each
        /// save inside DeactivateOldRules writes Updated as false, so the rows it touches count as
        /// unsent again.
        /// </summary>
        public static bool setWebUpdated(List<Rule> pRules)
        {
            String lSQL = "";

            Boolean WebSaved = false;
            // For rule IDs 5 and 9 the loop and the closing step give "RateRuleID in ( '5' , '9' )
            // AND ChannelID=" followed by the first rule's channel.
            String lWhereStatement = "VenueID= '" + pRules[0].VenueID.ToString() + "' AND RateRuleID in ( ";


            for (int i = 0; i < pRules.Count; i++)
            {
                if (i == 0)
                {
                    lWhereStatement = lWhereStatement + "'" + pRules[i].RateRuleID.ToString() + "'";
                }
                else
                {
                    lWhereStatement = lWhereStatement + " , '" + pRules[i].RateRuleID.ToString() + "'";
                }
            }
            lWhereStatement = lWhereStatement + " ) AND ChannelID=" + pRules[0].ChannelID.ToString();
            try
            {

                lSQL = "UPDATE SdRateRules SET Updated=@Updated ,DateUpdated=@DateUpdated WHERE " + lWhereStatement;


                using (SqlConnection rRateRules = SdlDB.newConnection())
                {
                    using (SqlCommand rSelectCommand = new SqlCommand(lSQL, rRateRules))
                    {
                        rSelectCommand.Parameters.Add("@Updated", SqlDbType.Bit).Value = true;
                        rSelectCommand.Parameters.Add("@DateUpdated", SqlDbType.DateTime).Value = DateTime.Now;
                        rRateRules.Open();
                        WebSaved = (rSelectCommand.ExecuteNonQuery() > 0);
                    }
                }
                // Deactivation runs only after the batch update changed rows; an exception from it
                // is logged and rethrown like a database error.
                if (WebSaved)
                {
                    for (int i = 0; i < pRules.Count; i++)
                    {
                        DeactivateOldRules(pRules[i]);
                    }
                }
            }
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, -1, SdlDB.LogType.System);
                throw new System.Exception("Could not load the RateRules", lE);
            }

            return WebSaved;
        }



        /// <summary>
        /// The shorter overloads pass -1 for each filter they lack; the full overload switches off
        /// any ID filter that is zero or less.
        /// </summary>
        public static List<Rule> getRateRules(int pVenueID, bool pIncludeAdvance = true)
        {
            return getRateRules(pVenueID, -1, -1, -1, pIncludeAdvance);
        }
        public static List<Rule> getRateRules(int pVenueID, int pChannelID, bool pIncludeAdvance = true)
        {
            return getRateRules(pVenueID, pChannelID, -1, -1, pIncludeAdvance);
        }
        public static List<Rule> getRateRules(int pVenueID, int pChannelID, int pRateNameID, bool pIncludeAdvance = true, bool pIncludeInactive = false)
        {
            return getRateRules(pVenueID, pChannelID, pRateNameID, -1, pIncludeAdvance, pIncludeInactive);
        }
        /// <summary>
        /// Builds the filter step by step. The start parameter holds the current time, so only
        /// rules ending after now are returned. Without a positive channel ID the channel filter is
        /// replaced by Updated = false, giving rules setWebUpdated has not yet marked. A rate name
        /// ID matches either the public or the company rate column. Rows are ordered by product
        /// type then start date, the order in which bundleRateRules collects start dates.
        /// </summary>
        public static List<Rule> getRateRules(int pVenueID, int pChannelID, int pRateNameID, int pProductTypeID, bool pIncludeAdvance = true, bool pIncludeInactive = false)
        {


            List<SqlParameter> sParms = new List<SqlParameter>();
            String lWhereStatement = "";
            sParms.Add(new SqlParameter("@startDate", SqlDbType.DateTime));
            sParms[0].Value = DateTime.Now;
            lWhereStatement = "WHERE VenueID= " + pVenueID.ToString();
            if (pChannelID > 0)
            {
                lWhereStatement = lWhereStatement + " AND ChannelID= " + pChannelID.ToString();
            }
            else
            {
                lWhereStatement = lWhereStatement + " AND Updated=@Updated";
                // Index 1 holds the Updated parameter only in this branch; the start parameter is
                // always index 0.
                sParms.Add(new SqlParameter("@Updated", SqlDbType.Bit));
                sParms[1].Value = false;
            }

            if (pRateNameID > 0)
            {
                lWhereStatement = lWhereStatement + " AND (PublicRateID = " + pRateNameID.ToString() + " OR CompanyRateID=" + pRateNameID.ToString() + ")";
            }
            if (pProductTypeID > 0)
            {
                lWhereStatement = lWhereStatement + " AND ProductTypeID = " + pProductTypeID.ToString();
            }
            lWhereStatement = lWhereStatement + " AND ToDate>@startDate";

            // Leaves out both MinAdvance and MaxAdvance types.
            if (!pIncludeAdvance)
            {
                lWhereStatement = lWhereStatement + " AND RuleType <> " + ((int)SdlDB.RateRuleType.MinAdvance).ToString() + " AND RuleType <> " + ((int)SdlDB.RateRuleType.MaxAdvance).ToString();
            }
            if (!pIncludeInactive)
            {
                lWhereStatement = lWhereStatement + " AND Isactive = " + SdlDB.SQLBoolean(true);
            }
            // The ORDER BY rides on the WHERE text because load appends its argument straight
            // after the FROM clause.
            lWhereStatement = lWhereStatement +
            "\tORDER BY ProductTypeID, FromDate ";

            return RateRule.load(lWhereStatement, sParms);
        }
        /// <summary>
        /// Returns closed rules for one channel and product that overlap the range (starting on or
        /// before pEndDate and ending on or after pStartDate), plus, with a positive pRateRuleID,
        /// the row with that ID whatever its type, channel or dates. Inactive rows are not filtered
        /// out here. When nothing matches, a single open rule from CreateOpenRule covers the whole
        /// range. Example: range days 1–10 and a closed rule days 8–15 overlap, so that rule is
        /// returned.
        /// </summary>
        public static List<Rule> getRateRuleClosed(int pVenueID, DateTime pStartDate, DateTime pEndDate, int pProductTypeID, int pChannelID, int pRateRuleID = 0)
        {

            List<SqlParameter> sParms = new List<SqlParameter>();
            String lWhereStatement = "";
            List<Rule> lRateRules = new List<Rule>();
            sParms.Add(new SqlParameter("@startDate", SqlDbType.DateTime));
            sParms[0].Value = pStartDate;
            sParms.Add(new SqlParameter("@endDate", SqlDbType.DateTime));
            sParms[1].Value = pEndDate;
            lWhereStatement = "WHERE VenueID= " + pVenueID.ToString();

            // The opening parenthesis is closed before ORDER BY so the optional OR sits beside the
            // whole closed-rule group.
            lWhereStatement = lWhereStatement + " AND ((RuleType=" + ((int)SdlDB.RateRuleType.Closed).ToString() + " AND ChannelID=" + pChannelID.ToString() + " AND FromDate<=@endDate AND ToDate>=@startDate AND ProductTypeID = " + pProductTypeID.ToString() + ") ";
            if (pRateRuleID > 0)
            {
                lWhereStatement = lWhereStatement + "OR RateRuleID = " + pRateRuleID.ToString();
            }
            lWhereStatement = lWhereStatement + ") ORDER BY FromDate";

            lRateRules = RateRule.load(lWhereStatement, sParms);
            if (lRateRules.Count == 0)
            {
                lRateRules.Add(CreateOpenRule(pVenueID, pStartDate, pEndDate, pProductTypeID, pChannelID));

            }

            return lRateRules;

        }
        /// <summary>
        /// Copies the row fields a save needs into a RateRule; Updated, DateCreated and DateUpdated
        /// are not carried, so save applies its own values for them.
        /// </summary>
        public static RateRule ConvertRule(Rule pRule)
        {
            return new RateRule
            {
                RateRuleID = pRule.RateRuleID,
                ChannelID = pRule.ChannelID,
                CompanyRateID = pRule.CompanyRateID,
                FromDate = pRule.FromDate,

                OffsetType = pRule.OffsetType,
                ProductTypeID = pRule.ProductTypeID,
                PublicRateID = pRule.PublicRateID,
                ToDate = pRule.ToDate,
                Type = (SdlDB.RateRuleType)pRule.RuleType,
                Value = pRule.RuleValue,
                VenueID = pRule.VenueID,
                IsActive = pRule.IsActive
            };
        }
        /// <summary>
        /// Runs a SELECT of the fixed column list with pWhere appended after FROM, so pWhere holds
        /// the WHERE and any ORDER BY. Each SqlParameter passed joins this command's collection and
        /// cannot then be added to another command. Rows whose ToDate is before today are skipped
        /// after reading, even when the query let them through. Errors are logged and rethrown
        /// wrapped.
        /// </summary>
        private static List<Rule> load(string pWhere, List<SqlParameter> pParms = null)
        {
            String lSQL = "";
            Rule lRateRule = new Rule();
            List<Rule> lRateRules = new List<Rule>();
            try
            {

                lSQL = "SELECT RateRuleID,ProductTypeID,VenueID,ChannelID,RuleValue,FromDate,ToDate,RuleType,Updated,PublicRateID,CompanyRateID,DateCreated,OffsetType,IsActive" +
                    " FROM SdRateRules (NOLOCK) " + pWhere;

                using (SqlConnection rRateRules = SdlDB.newConnection())
                {
                    using (SqlCommand rSelectCommand = new SqlCommand(lSQL, rRateRules))
                    {
                        if (pParms != null)
                            foreach (SqlParameter lParm in pParms)
                                rSelectCommand.Parameters.Add(lParm);

                        rRateRules.Open();
                        using (SqlDataReader lReader = rSelectCommand.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                // A new struct for every row; the ordinals below follow the SELECT
                                // column order, so the two must change together.
                                lRateRule = new Rule();
                                lRateRule.RateRuleID = SdlDB.SQLGetId(lReader, 0);
                                lRateRule.ProductTypeID = SdlDB.SQLGetId(lReader, 1);
                                lRateRule.VenueID = SdlDB.SQLGetId(lReader, 2);
                                lRateRule.ChannelID = SdlDB.SQLGetId(lReader, 3);
                                lRateRule.RuleValue = SdlDB.SQLGetId(lReader, 4);
                                lRateRule.FromDate = SdlDB.SQLGetDateTime(lReader[5]);
                                lRateRule.ToDate = SdlDB.SQLGetDateTime(lReader[6]);
                                if (lRateRule.ToDate < DateTime.Today)
                                    continue;
                                lRateRule.RuleType = SdlDB.SQLGetId(lReader, 7);
                                lRateRule.Updated = lReader.GetBoolean(8);
                                lRateRule.PublicRateID = SdlDB.SQLGetId(lReader, 9);
                                lRateRule.CompanyRateID = SdlDB.SQLGetId(lReader, 10);
                                lRateRule.DateCreated = SdlDB.SQLGetDateTime(lReader[11]);
                                lRateRule.OffsetType = SdlDB.SQLGetString(lReader, 12);
                                lRateRule.IsActive = lReader.GetBoolean(13);
                                lRateRules.Add(lRateRule);
                            }	// while
                        }	//Using Reader
                    }	// using command
                }	// using connection
            }	// try
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, -1, SdlDB.LogType.System);
                throw new System.Exception("Could not load the RateRules", lE);
            }

            return lRateRules;
        }
        /// <summary>
        /// Clears older rules that the given rule overrides for the same venue, type, channel,
        /// public rate and product. First each active rule of an opposing value lying wholly inside
        /// the new range is saved as inactive. Then each active one still overlapping is saved
        /// inactive, with its part outside the new range saved as a new active row. A failed save
        /// stops that phase's loop and sets the result to false; an exception is logged and
        /// rethrown.
        /// </summary>
        public static bool DeactivateOldRules(Rule pRule)
        {
            String lWhereStatement = string.Empty;
            bool albSaved = false;
            try
            {
                lWhereStatement = " WHERE VenueID = " + pRule.VenueID.ToString() + " AND RuleType = " + pRule.RuleType.ToString() + " AND ChannelID = " + pRule.ChannelID.ToString()
                                 + " AND FromDate >= @StartDate AND ToDate <= @EndDate AND PublicRateID = "
                                 + pRule.PublicRateID.ToString() + " And ProductTypeID = " + pRule.ProductTypeID.ToString() + " AND IsActive=" + SdlDB.SQLBoolean(true);
                // For closed-type rules the opposing value is the other boolean, via
                // Convert.ToBoolean, so a new closed rule (1) picks out stored open rows. For stay
                // and other types any differing value counts: a new minimum stay of 3 picks out
                // stored values 2 or 4.
                switch (pRule.RuleType)
                {
                    case (int)SdlDB.RateRuleType.Closed:
                    case (int)SdlDB.RateRuleType.ClosedOnArrival:
                    case (int)SdlDB.RateRuleType.ClosedOnDeparture:
                        lWhereStatement = lWhereStatement + " AND RuleValue = " + SdlDB.SQLBoolean(!Convert.ToBoolean(pRule.RuleValue));
                        break;
                    default:
                        lWhereStatement = lWhereStatement + " AND RuleValue <> " + pRule.RuleValue.ToString();
                        break;
                }

                #region Inside New Dates

                List<SqlParameter> lParms = new List<SqlParameter>();
                lParms.Add(new SqlParameter("@startDate", SqlDbType.DateTime));
                // Only the date part is bound, matching save, which stores dates without a time.
                lParms[0].Value = pRule.FromDate.Date;
                lParms.Add(new SqlParameter("@EndDate", SqlDbType.DateTime));
                lParms[1].Value = pRule.ToDate.Date;


                List<Rule> lRules = RateRule.load(lWhereStatement, lParms);

                // Each match is saved with IsActive false, and save updates its row by RateRuleID.
                // Those rows are then no longer active, so the overlap query below does not find
                // them again.
                if (!SdlDB.ListIsNullOrEmpty<Rule>(lRules))
                {
                    albSaved = true;
                    for (int i = 0; i < lRules.Count; i++)
                    {
                        RateRule lExistingRule = RateRule.ConvertRule(lRules[i]);
                        lExistingRule.IsActive = false;
                        if (!lExistingRule.SaveRateRule())
                        {
                            albSaved = false;
                            break;
                        }
                    }
                }
                #endregion
                #region Overlapping Dates
                // Overlap test: an old rule starting on or before the new end and ending on or
                // after the new start. Example: a new rule for days 5–10 catches old rules 1–7 and
                // 8–20 but not 11–20.
                lWhereStatement = " WHERE VenueID = " + pRule.VenueID.ToString() + " AND RuleType = " + pRule.RuleType.ToString() + " AND ChannelID = " + pRule.ChannelID.ToString()
                                  + " AND ToDate >= @StartDate AND FromDate <= @EndDate AND PublicRateID = "
                                  + pRule.PublicRateID.ToString() + " And ProductTypeID = " + pRule.ProductTypeID.ToString() + " AND IsActive=" + SdlDB.SQLBoolean(true);
                switch (pRule.RuleType)
                {
                    case (int)SdlDB.RateRuleType.Closed:
                    case (int)SdlDB.RateRuleType.ClosedOnArrival:
                    case (int)SdlDB.RateRuleType.ClosedOnDeparture:
                        lWhereStatement = lWhereStatement + " AND RuleValue = " + SdlDB.SQLBoolean(!Convert.ToBoolean(pRule.RuleValue));
                        break;
                    default:
                        lWhereStatement = lWhereStatement + " AND RuleValue <> " + pRule.RuleValue.ToString();
                        break;
                }
                // The first command still holds lParms, so the second one gets copies.
                lRules = RateRule.load(lWhereStatement, lParms.ConvertAll(lParm => (SqlParameter)((ICloneable)lParm).Clone()));

                if (!SdlDB.ListIsNullOrEmpty<Rule>(lRules))
                {
                    albSaved = true;
                    for (int i = 0; i < lRules.Count; i++)
                    {
                        RateRule lExistingRule = RateRule.ConvertRule(lRules[i]);
                        lExistingRule.IsActive = false;
                        DateTime lFromDate = lExistingRule.FromDate;
                        DateTime lToDate = lExistingRule.ToDate;
                        // The part of the old rule after the new range is kept as a new row,
                        // or the part before it when the old rule ends inside the new range.
                        // Example: old 1–20 against new 5–10 gives a row 11–20; old 1–7 gives 1–4.
                        if (lExistingRule.ToDate > pRule.ToDate)
                        {
                            lFromDate = pRule.ToDate.AddDays(1);
                        }
                        else if (lExistingRule.ToDate >= pRule.FromDate)
                        {
                            lToDate = pRule.FromDate.AddDays(-1);
                        }
                        // A remainder is saved only when its start is not after its end.
                        if (lFromDate <= lToDate)
                        {
                            // The copy keeps the old row's type, value, rates and active flag;
                            // RateRuleID -1 makes save insert it as a new row stamped with the
                            // current time.
                            RateRule lNewRule = RateRule.ConvertRule(lRules[i]);
                            lNewRule.FromDate = lFromDate;
                            lNewRule.ToDate = lToDate;
                            lNewRule.RateRuleID = -1;
                            if (!lNewRule.SaveRateRule())
                            {
                                albSaved = false;
                                break;
                            }
                        }
                        // The old row is saved as inactive only after its remainder row is
                        // written; a failure at either save stops the loop.
                        if (!lExistingRule.SaveRateRule())
                        {
                            albSaved = false;
                            break;
                        }
                    }

                }

                #endregion
            }	// try
            catch (Exception lE)
            {
                albSaved = false;
                SdlDB.WriteLog(lE, -1, SdlDB.LogType.System);
                throw new System.Exception("Could not de-activate the RateRules", lE);
            }

            return albSaved;
        }
        /// <summary>
        /// Resolves overlaps between closed-type rules before bundling. Where an older rule and a
        /// newer rule of the other value overlap for the same product and public rate, the newer
        /// one wins. pRateRules is changed in place, so the caller's list sees the trimmed dates,
        /// without the older rules that the newer ones cover whole.
        /// </summary>
        public static List<SdhRate.BundleMessage> bundleClosedRateRules(List<Rule> pRateRules, DateTime pStartDate, DateTime pEndDate, int pProductTypeID)
        {
            // The window and product form the template BundleMessage passed to bundleRateRules at
            // the end.
            SdhRate.BundleMessage lRate = new SdhRate.BundleMessage();
            lRate.ProductTypeID = pProductTypeID;
            lRate.StartDate = pStartDate;
            lRate.EndDate = pEndDate;
            List<Int32> lToRemove = new List<int>();

            // lRates is a snapshot of the original dates: each rule in pRateRules is trimmed
            // against the newer rules' untrimmed ranges, while its own trims build up across the
            // inner loop.
            Rule[] lRates = new Rule[pRateRules.Count];
            pRateRules.CopyTo(lRates, 0);
            Rule lRule = new Rule();
            for (int i = 0; i < pRateRules.Count; i++)
            {
                for (int j = 0; j < lRates.Length; j++)
                {
                    // A pair qualifies when the IDs and values differ, product type and public
                    // rate agree, rule i was created earlier and the ranges overlap inclusively.
                    if (pRateRules[i].RateRuleID != lRates[j].RateRuleID
                     && pRateRules[i].RuleValue != lRates[j].RuleValue
                     && pRateRules[i].ProductTypeID == lRates[j].ProductTypeID
                     && pRateRules[i].PublicRateID == lRates[j].PublicRateID
                     && pRateRules[i].DateCreated < lRates[j].DateCreated
                     && pRateRules[i].ToDate >= lRates[j].FromDate
                     && pRateRules[i].FromDate <= lRates[j].ToDate)
                    {
                        // An older rule with exactly the same range as a newer one is dropped, and
                        // the inner loop stops for it.
                        if (pRateRules[i].FromDate == lRates[j].FromDate && pRateRules[i].ToDate == lRates[j].ToDate)
                        {
                            lToRemove.Add(pRateRules[i].RateRuleID);
                            break;
                        }
                        lRule = pRateRules[i];
                        // Example: an older rule for days 1–10 against a newer one for 6–15 keeps
                        // its start, since 1 lies outside 6–15, and its end 10 lies inside, so it
                        // becomes 1–5. An older rule for 8–20 against the same newer rule becomes
                        // 16–20.
                        if (lRule.FromDate <= lRates[j].ToDate && lRule.FromDate >= lRates[j].FromDate)
                        {
                            lRule.FromDate = lRates[j].ToDate.AddDays(1);
                        }
                        if (lRule.ToDate >= lRates[j].FromDate && lRule.ToDate <= lRates[j].ToDate)
                        {
                            lRule.ToDate = lRates[j].FromDate.AddDays(-1);
                        }
                        pRateRules[i] = lRule;
                        // A rule squeezed to a start after its end is queued for removal.
                        if (pRateRules[i].FromDate > pRateRules[i].ToDate)
                        {
                            lToRemove.Add(pRateRules[i].RateRuleID);
                        }
                    }
                }
            }
            // Removal goes by RateRuleID, so every entry sharing a queued ID leaves the list.
            pRateRules.RemoveAll(lRemoved => lToRemove.Contains(lRemoved.RateRuleID));

            return RateRule.bundleRateRules(pRateRules, lRate);
        }
        /// <summary>
        /// Builds the template BundleMessage from the window and product, then splits the window as
        /// the two-argument overload does.
        /// </summary>
        public static List<SdhRate.BundleMessage> bundleRateRules(List<Rule> pRateRules, DateTime pStartDate, DateTime pEndDate, int pProductTypeID)
        {
            SdhRate.BundleMessage lRate = new SdhRate.BundleMessage();
            lRate.ProductTypeID = pProductTypeID;
            lRate.StartDate = pStartDate;
            lRate.EndDate = pEndDate;
            return RateRule.bundleRateRules(pRateRules, lRate);
        }
        /// <summary>
        /// Splits the window from pRate.StartDate to pRate.EndDate at the boundaries of the rules
        /// for pRate.ProductTypeID and returns one BundleMessage per piece, carrying the
        /// restrictions of every rule of that product that covers the whole piece. Start boundaries
        /// are rule start dates inside the window, moved up to today when earlier; end boundaries
        /// are rule end dates before the window's end, plus the window's end.
        /// </summary>
        public static List<SdhRate.BundleMessage> bundleRateRules(List<Rule> pRateRules, SdhRate.BundleMessage pRate)
        {
            List<SdhRate.BundleMessage> lRates = new List<SdhRate.BundleMessage>();
            SdhRate.BundleMessage lRateMessage = new SdhRate.BundleMessage();
            Rule lNnewRule = new Rule();

            List<Rule> lRules = new List<Rule>();

            DateTime lEndDate = DateTime.MinValue;

            List<DateTime> lDates2 = new List<DateTime>();
            List<DateTime> lCurentDates = new List<DateTime>();


            // Each matching rule adds at most one start date and one end date. The inner scan
            // takes the smallest ToDate below the window end that is not yet in lDates2, drawing
            // on all rules in the list whatever their product, so lDates2 fills in rising order;
            // when none is left, the window end is added.
            for (int i = 0; i < pRateRules.Count; i++)
            {
                if (pRateRules[i].ProductTypeID == pRate.ProductTypeID)
                {
                    DateTime CurrentDate = pRateRules[i].FromDate;
                    if (pRateRules[i].FromDate < DateTime.Today)
                    {
                        CurrentDate = DateTime.Today;
                    }
                    if (CurrentDate >= pRate.StartDate && CurrentDate <= pRate.EndDate && !lCurentDates.Contains(CurrentDate))
                    {
                        lCurentDates.Add(CurrentDate);
                    }
                    lEndDate = pRate.EndDate;
                    for (int j = 0; j < pRateRules.Count; j++)
                    {
                        if (!lDates2.Contains(pRateRules[j].ToDate) && pRateRules[j].ToDate < lEndDate)
                        {
                            lEndDate = pRateRules[j].ToDate;
                        }
                    }
                    if (!lDates2.Contains(lEndDate))
                    {
                        lDates2.Add(lEndDate);
                    }
                }
            }
            if (!lDates2.Contains(pRate.EndDate))
            {
                lDates2.Add(pRate.EndDate);
            }
            // With no start date inside the window, the window's own start is used, so the split
            // loop below still produces pieces.
            if (lCurentDates.Count <= 0)
            {
                lCurentDates.Add(pRate.StartDate);
            }
            // Example with window days 1–10, today before day 1, a closed rule for 3–5 and a
            // minimum stay rule for 7–12: start dates are 3 and 7, end dates 5 and 10. The loop
            // emits 1–2 before start 3, 3–5 at end 5, 6–6 before start 7, then 7–10 at the window
            // end.
            lNnewRule.FromDate = pRate.StartDate;
            for (int i = 0; i < lCurentDates.Count; i++)
            {
                // A gap between the running start and the next start date becomes its own piece,
                // ending the day before.
                if (lCurentDates[i] > lNnewRule.FromDate)
                {
                    lNnewRule.ToDate = lCurentDates[i].AddDays(-1);
                    lRules.Add(lNnewRule);
                    lNnewRule.FromDate = lCurentDates[i];
                }
                int j = 0;
                // For every start but the last, end dates are taken only while they fall before
                // the next start; for the last start all of them are scanned. End dates before the
                // running start were already used and are skipped.
                for (; j < lDates2.Count && (i + 1 < lCurentDates.Count ? lDates2[j] < lCurentDates[i + 1] : true); j++)
                {
                    if (lDates2[j] >= lNnewRule.FromDate)
                    {
                        lNnewRule.ToDate = lDates2[j];
                        lRules.Add(lNnewRule);
                        lNnewRule.FromDate = lDates2[j].AddDays(1);
                    }
                }
                if (j >= lDates2.Count && i + 1 < lCurentDates.Count && lNnewRule.FromDate <= lCurentDates[i + 1])
                {
                    lNnewRule.ToDate = lCurentDates[i];
                    lRules.Add(lNnewRule);
                    lNnewRule.FromDate = lCurentDates[i].AddDays(1);
                }
                if (i + 1 >= lCurentDates.Count)
                {
                    for (; j < lDates2.Count; j++)
                    {
                        if (lDates2[j] >= lNnewRule.FromDate)
                        {
                            lNnewRule.ToDate = lDates2[j];
                            lRules.Add(lNnewRule);
                            lNnewRule.FromDate = lDates2[j].AddDays(1);
                        }
                    }
                }

            }
            // Each piece starts from the defaults of setRuleMessage() and takes the restrictions
            // of each rule of the product that contains it from start to end; a rule covering only
            // part of a piece adds nothing. In the example above, piece 3–5 is closed, piece 7–10
            // carries the minimum stay, and 1–2 and 6–6 stay open.
            for (int i = 0; i < lRules.Count; i++)
            {
                lRateMessage = setRuleMessage();
                for (int x = 0; x < pRateRules.Count; x++)
                {
                    if (pRateRules[x].ProductTypeID == pRate.ProductTypeID)
                    {
                        if (lRules[i].FromDate >= pRateRules[x].FromDate && lRules[i].FromDate <= pRateRules[x].ToDate && lRules[i].ToDate >= pRateRules[x].FromDate && lRules[i].ToDate <= pRateRules[x].ToDate)
                        {
                            setRuleMessage(pRateRules[x], ref lRateMessage);
                        }
                        // Venue, channel and product are taken from the first rule of the product
                        // seen, whether or not it covers the piece.
                        if (lRateMessage.VenueID <= 0)
                        {
                            lRateMessage.VenueID = pRateRules[x].VenueID;
                        }
                        if (lRateMessage.ChannelID <= 0)
                        {
                            lRateMessage.ChannelID = pRateRules[x].ChannelID;
                        }
                        if (lRateMessage.ProductTypeID <= 0)
                        {
                            lRateMessage.ProductTypeID = pRateRules[x].ProductTypeID;
                        }

                    }
                }
                lRateMessage.StartDate = lRules[i].FromDate;
                lRateMessage.EndDate = lRules[i].ToDate;
                lRates.Add(lRateMessage);
            }

            return lRates;
        }
        /// <summary>
        /// Applies one rule to a message. Closed-type rules set their flag to whether RuleValue
        /// equals ClosedRule.closed, so a later open rule clears a flag set by an earlier one; stay
        /// rules set the limit and its upload flag. Advance and other types change nothing.
        /// </summary>
        private static void setRuleMessage(Rule rule, ref SdhRate.BundleMessage ruleMessage)
        {
            switch (rule.RuleType)
            {
                case (int)SdlDB.RateRuleType.Closed:
                    ruleMessage.Closed = (rule.RuleValue == (int)ClosedRule.closed);
                    break;
                case (int)SdlDB.RateRuleType.ClosedOnArrival:
                    ruleMessage.COA = (rule.RuleValue == (int)ClosedRule.closed);
                    break;
                case (int)SdlDB.RateRuleType.ClosedOnDeparture:
                    ruleMessage.COD = (rule.RuleValue == (int)ClosedRule.closed);
                    break;
                case (int)SdlDB.RateRuleType.MaximumStay:
                    ruleMessage.UploadMaxLOS = true;
                    ruleMessage.MaxLos = rule.RuleValue;
                    break;
                case (int)SdlDB.RateRuleType.MinimumStay:
                    ruleMessage.UploadMinLOS = true;
                    ruleMessage.MinLos = rule.RuleValue;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// A fresh message with every closed flag off and both stay limits at zero, which
        /// PassesRateRules reads as no limit.
        /// </summary>
        private static SdhRate.BundleMessage setRuleMessage()
        {
            SdhRate.BundleMessage lRule = new SdhRate.BundleMessage();
            lRule.Closed = false;
            lRule.COA = false;
            lRule.COD = false;
            lRule.MaxLos = 0;
            lRule.MinLos = 0;
            return lRule;
        }
        /// <summary>
        /// Inserts when RateRuleID is zero or less, otherwise updates that row, writing every
        /// column from the instance. Dates are stored without a time, Updated is written as false
        /// and DateCreated as the current time on every call. The new ID of an inserted row is not
        /// read back into RateRuleID. Returns true when a row was affected; errors are logged and
        /// rethrown wrapped.
        /// </summary>
        private bool save()
        {
            String lSQL = string.Empty;
            bool albSaved = false;

            try
            {
                if (RateRuleID <= 0)
                {

                    lSQL = "INSERT INTO SdRateRules (ProductTypeID,VenueID,ChannelID,RuleValue,FromDate,ToDate,RuleType,PublicRateID,CompanyRateID,Updated,DateCreated,OffsetType,IsActive) VALUES (@ProductTypeID,@VenueID,@ChannelID,@RuleValue,@FromDate,@ToDate,@RuleType,@PublicRateID,@CompanyRateID,@Updated,@DateCreated,@OffsetType,@IsActive)";
                }
                else
                {

                    lSQL = "UPDATE SdRateRules SET ProductTypeID=@ProductTypeID,VenueID=@VenueID,ChannelID=@ChannelID,RuleValue=@RuleValue,FromDate=@FromDate,ToDate=@ToDate,RuleType=@RuleType,PublicRateID=@PublicRateID,CompanyRateID=@CompanyRateID,Updated=@Updated,DateCreated=@DateCreated,OffsetType=@OffsetType,IsActive=@IsActive WHERE RateRuleID =" + RateRuleID.ToString();

                }

                using (SqlConnection rRateRules = SdlDB.newConnection())
                {
                    using (SqlCommand rInsertCommand = new SqlCommand(lSQL, rRateRules))
                    {

                        rInsertCommand.Parameters.Add("@FromDate", SqlDbType.DateTime).Value = this.FromDate.Date;
                        rInsertCommand.Parameters.Add("@ToDate", SqlDbType.DateTime).Value = this.ToDate.Date;
                        rInsertCommand.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = this.ProductTypeID;
                        rInsertCommand.Parameters.Add("@VenueID", SqlDbType.Int).Value = this.VenueID;
                        rInsertCommand.Parameters.Add("@ChannelID", SqlDbType.Int).Value = this.ChannelID;
                        // Convert.ToInt32 throws for a Value it cannot convert, which lands in the
                        // catch below.
                        rInsertCommand.Parameters.Add("@RuleValue", SqlDbType.Int).Value = Convert.ToInt32(this.Value);
                        rInsertCommand.Parameters.Add("@RuleType", SqlDbType.Int).Value = (int)this.Type;
                        rInsertCommand.Parameters.Add("@PublicRateID", SqlDbType.Int).Value = this.PublicRateID;
                        rInsertCommand.Parameters.Add("@CompanyRateID", SqlDbType.Int).Value = this.CompanyRateID;
                        rInsertCommand.Parameters.Add("@Updated", SqlDbType.Bit).Value = false;
                        rInsertCommand.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = DateTime.Now;
                        rInsertCommand.Parameters.Add("@OffsetType", SqlDbType.NVarChar).Value = this.OffsetType != null ? this.OffsetType : "";
                        rInsertCommand.Parameters.Add("@IsActive", SqlDbType.Bit).Value = this.RateRuleID <= 0 || this.IsActive;
                        rRateRules.Open();
                        albSaved = (rInsertCommand.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, -1, SdlDB.LogType.System);
                throw new System.Exception("Could not save the RateRule", lE);
            }

            return albSaved;
        }

        #endregion


        #region HostelWorld

        /// <summary>
        /// Returns the lowercase hex SHA-1 of the user name, shared key and password joined by two
        /// dashes and encoded as UTF-8, which is 40 characters. An exception is logged and an empty
        /// string returned.
        /// </summary>
        public static String getHostelWorldSignature(String pUserName, String pPassWord)
        {
            String lSig = String.Empty;

            try
            {
                String lSharedKey = "YOUR_HOSTELWORLD_SHARED_KEY";
                using (SHA1Managed sha1 = new SHA1Managed())
                {
                    lSig = BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(pUserName + "--" + lSharedKey + "--" + pPassWord))).Replace("-", string.Empty).ToLower();
                }
            }
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, -1, SdlDB.LogType.System);
            }

            return lSig;
        }
        /// <summary>
        /// Random.Next excludes its upper bound, so the token is a four-digit number from 1000 to
        /// 9998.
        /// </summary>
        public static String getEchotoken()
        {
            return new Random().Next(1000, 9999).ToString();
        }
        /// <summary>
        /// Builds the local time as year-month-dayThour:minute:00 with a whole-hour offset. Seconds
        /// are written as 00 and the offset's minutes are dropped. Example: 9:05 local time at
        /// offset +2 gives ...T09:05:00+02:00, and an offset of +5:30 is written +05:00.
        /// </summary>
        public static String getTimeStamp()
        {
            String lTimeStamp = "";
            String lHoursSinceGMT = "";
            TimeSpan lOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            if (lOffset >= TimeSpan.Zero)
            {
                lHoursSinceGMT = "+" + (lOffset.Hours > 9 ? lOffset.Hours.ToString() : "0" + lOffset.Hours.ToString());
            }
            else
            {
                // A negative one-digit hour gets "-0" plus its absolute value, while -10 and
                // beyond already carry their sign: -5 gives -05 and -11 gives -11.
                lHoursSinceGMT = lOffset.Hours < -9 ? lOffset.Hours.ToString() : "-0" + (-lOffset.Hours).ToString();
            }
            lTimeStamp = lTimeStamp + (DateTime.Now.Date.Year <= 9 ? "0" + DateTime.Now.Date.Year.ToString() : DateTime.Now.Date.Year.ToString()) + "-" + (DateTime.Now.Date.Month <= 9 ? "0" + DateTime.Now.Date.Month.ToString() : DateTime.Now.Date.Month.ToString()) + "-" + (DateTime.Now.Day <= 9 ? "0" + DateTime.Now.Date.Day.ToString() : DateTime.Now.Date.Day.ToString()) + "T" + (DateTime.Now.Hour <= 9 ? "0" + DateTime.Now.Hour.ToString() : DateTime.Now.Hour.ToString())+ ":" + (DateTime.Now.Minute <= 9 ? "0" + DateTime.Now.Minute.ToString() : DateTime.Now.Minute.ToString()) + ":00"   //TIme Stamp Without seconds  
            + lHoursSinceGMT + ":00";  // Time stamp + Offset time
            return lTimeStamp;
        }
        #endregion

        /// <summary>
        /// Checks a stay against the stored rules for one channel, rate and product and returns an
        /// empty string when it passes, otherwise the first refusal found. Active rules ending
        /// after now are bundled over arrival to departure, and the pieces are checked in date
        /// order. Non-positive IDs, an unset date or an exception give mDefaultRateRuleMessage.
        /// pPublicRate is not read.
        /// </summary>
        public static String PassesRateRules(int pVenueID, int pChannelID, int pRateNameID, int pProductTypeID, DateTime pArrivalDate, DateTime pDepartureDate, bool pPublicRate = true)
        {
            String lMessage = string.Empty;
            if (pVenueID <= 0 || pChannelID <= 0 || pRateNameID <= 0 || pProductTypeID <= 0 ||
                pArrivalDate == DateTime.MinValue || pDepartureDate == DateTime.MinValue)
            {
                return mDefaultRateRuleMessage;
            }

            try
            {
                List<SdhRate.BundleMessage> ltemp = RateRule.bundleRateRules(RateRule.getRateRules(pVenueID, pChannelID, pRateNameID, pProductTypeID, true, false), pArrivalDate, pDepartureDate, pProductTypeID);
                if (ltemp.Count > 0)
                {
                    foreach (SdhRate.BundleMessage lRule in ltemp)
                    {
                        // A closed piece is reported only when it is not also closed on arrival or
                        // departure; those flags take precedence and stop the scan with their own
                        // messages. The flags are checked on every piece, not only on the arrival
                        // or departure day.
                        if (lRule.Closed && !lRule.COA && !lRule.COD)
                        {
                            lMessage = "Room is Closed for selected dates.";
                            break;
                        }
                        else if (lRule.COA)
                        {
                            lMessage = "Room can not Arrive on selected date.";
                            break;
                        }
                        else if (lRule.COD)
                        {
                            lMessage = "Room can not Depart on selected date.";
                            break;
                        }
                        // Nights are the whole days between arrival and departure. Example: MaxLos
                        // 3 refuses a four-night stay; MinLos 3 refuses a two-night stay and
                        // reports 2 nights, MinLos minus one. Zero means no limit.
                        if (lRule.MaxLos != 0 && lRule.MaxLos < (pDepartureDate - pArrivalDate).TotalDays)
                        {
                            lMessage = "Room can not be booked if the length of stay exceeds " + lRule.MaxLos.ToString() + " bed night/s.";
                            SdlDB.WriteLog(lMessage + "\npArrivalDate : " + pArrivalDate.ToString() + "\npDepartureDate : " + pDepartureDate.ToString(), pVenueID, SdlDB.LogType.Debug, false);
                            break;
                        }
                        else if (lRule.MinLos != 0 && lRule.MinLos > (pDepartureDate - pArrivalDate).TotalDays)
                        {
                            lMessage = "Room can not be booked if the length of stay does not exceed " + (lRule.MinLos - 1).ToString() + " bed night/s.";
                            SdlDB.WriteLog(lMessage + "\npArrivalDate : " + pArrivalDate.ToString() + "\npDepartureDate : " + pDepartureDate.ToString(), pVenueID, SdlDB.LogType.Debug, false);
                            break;
                        }
                    }
                }
            }
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, pVenueID, SdlDB.LogType.System);
                return mDefaultRateRuleMessage;
            }
            return lMessage;
        }

        /// <summary>
        /// Checks a stay against a single rule and returns an empty string when it passes. Closed
        /// looks for any overlap of the stay with the rule's dates, the arrival and departure rules
        /// test that one date inside the range, and stay limits apply only when arrival falls from
        /// FromDate up to, but not on, ToDate. Closed-type rules with value 0 and unhandled types
        /// pass.
        /// </summary>
        public static String PassesRateRule(RateRule.Rule pRateRule, int pVenueID, int pChannelID, DateTime pArrivalDate, DateTime pDepartureDate
            , bool pPublicRate = true)
        {
            String lMessage = string.Empty;
            if (pRateRule.RuleType < 0 || pVenueID <= 0 || pChannelID <= 0 ||
                pArrivalDate == DateTime.MinValue || pDepartureDate == DateTime.MinValue)
            {
                return mDefaultRateRuleMessage;
            }

            try
            {
                switch (pRateRule.RuleType)
                {
                    case (int)SdlDB.RateRuleType.Closed:
                        if (Convert.ToBoolean(pRateRule.RuleValue))
                        {
                            // The overlap is inclusive, so a departure on the rule's first day
                            // counts. Example: a rule for days 10–12 refuses a stay from day 8 to
                            // day 10.
                            if (pArrivalDate <= pRateRule.ToDate && pDepartureDate >= pRateRule.FromDate)
                            {
                                lMessage = "Room is Closed for selected dates.";
                            }
                        }
                        break;
                    case (int)SdlDB.RateRuleType.ClosedOnArrival:
                        if (Convert.ToBoolean(pRateRule.RuleValue))
                        {
                            if (pArrivalDate <= pRateRule.ToDate && pArrivalDate >= pRateRule.FromDate)
                            {
                                lMessage = "Room can not Arrive between " + pRateRule.FromDate.Date.ToString("dd MMMM yyyy") + " and " + pRateRule.ToDate.Date.ToString("dd MMMM yyyy");
                            }
                        }
                        break;
                    case (int)SdlDB.RateRuleType.ClosedOnDeparture:
                        if (Convert.ToBoolean(pRateRule.RuleValue))
                        {
                            if (pDepartureDate <= pRateRule.ToDate && pDepartureDate >= pRateRule.FromDate)
                            {
                                lMessage = "Room can not Depart between " + pRateRule.FromDate.Date.ToString("dd MMMM yyyy") + " and " + pRateRule.ToDate.Date.ToString("dd MMMM yyyy");
                            }
                        }
                        break;
                    case (int)SdlDB.RateRuleType.MaximumStay:
                        // Example: a rule for days 1–10 with value 3 refuses an arrival on day 5
                        // for four nights but does not apply to an arrival on day 10.
                        if (pArrivalDate < pRateRule.ToDate && pArrivalDate >= pRateRule.FromDate)
                        {
                            if (pRateRule.RuleValue < (pDepartureDate - pArrivalDate).TotalDays)
                            {
                                lMessage = "Room can not be booked if the length of stay exceeds " + pRateRule.RuleValue.ToString() + " bed night/s.";
                            }
                        }
                        break;
                    case (int)SdlDB.RateRuleType.MinimumStay:
                        if (pArrivalDate < pRateRule.ToDate && pArrivalDate >= pRateRule.FromDate)
                        {
                            if (pRateRule.RuleValue > (pDepartureDate - pArrivalDate).TotalDays)
                            {
                                lMessage = "Room can not be booked if the length of stay does not exceed " + (pRateRule.RuleValue - 1).ToString() + " bed night/s.";
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception lE)
            {
                SdlDB.WriteLog(lE, pVenueID, SdlDB.LogType.System);
                return mDefaultRateRuleMessage;
            }

            return lMessage;
        }
    }
}
