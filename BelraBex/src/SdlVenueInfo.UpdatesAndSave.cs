/*
 * Reads and writes venue-level settings for the SdVenues row of one venue and keeps the
 * process-wide SdlCache in step. Two static helpers copy fields from the cached database venue
 * into flat structs: general venue information and deposit settings. The instance methods each
 * change one setting, or a pair of default rates, on this object and write it to SdVenues by
 * VenueID. After a successful write they put this object back into SdlCache.ActiveVenue, but only
 * when an active venue is already cached. Support status is fetched from a web service on a worker
 * thread, stored in mVenueSupport and the database, and then parsed by the support and suspension
 * checks.
 */
using System;
using System.Data;
using System.Text;
using System.Threading;
using System.Data.SqlClient;
using System.Net;
using System.Runtime.Serialization.Json;
using SBase;
using System.Linq;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        #region Statics

        /// <summary>
        /// Builds the active venue struct from SdlCache.ActiveVenueFromDB, not from a fresh query.
        /// VenueID comes from the argument, every other field from the cached venue, except that
        /// the GOA and eGuest flags come from Devices.MayExecuteApp. A null cached venue makes the
        /// first property read throw a NullReferenceException.
        /// </summary>
        public static ActiveVenueInfoStruct GetActiveVenueInfoFromDB(int pVenueID)
        {
            // All of the values below are read from this one cached instance, so they reflect its
            // state at the time of the call.
            SdlVenueInfo svi = SdlCache.ActiveVenueFromDB;

            ActiveVenueInfoStruct venueInfo = new ActiveVenueInfoStruct()
            {
                VenueID = pVenueID
                ,
                AccountID = svi.AccountID
                ,
                Name = svi.Name
                ,
                Child1Text = svi.Child1Text
                ,
                Child2Text = svi.Child2Text
                ,
                Child3Text = svi.Child3Text
                ,
                ContactText1 = svi.ContactText1
                ,
                ContactText2 = svi.ContactText2
                ,
                ReservationText1 = svi.ReservationText1
                ,
                ReservationText2 = svi.ReservationText2
                ,
                ReservationText3 = svi.ReservationText3
                ,
                ReservationText4 = svi.ReservationText4
                ,
                DefaultTitleID = svi.DefaultTitleID
                ,
                CMSTimeArrive = svi.CMSTimeArrive
                ,
                CMSTimeDepart = svi.CMSTimeDepart
                ,
                TimeArrive = svi.TimeArrive
                ,
                TimeDepart = svi.TimeDepart
                ,
                CurrencySymbol = svi.CurrencySymbol
                ,
                AltCurrencyName = svi.AlternativeCurrencyName
                ,
                TentativeText = svi.TentativeText
                ,
                AltCurrencyActivated = svi.ActivateForeignCurrency
                ,
                DefaultRateNameID = svi.DefaultRateNameID
                ,
                DefaultReservationRateNameID = svi.DefaultReservationRateNameID
                ,
                DefaultConferenceReservationRateNameID = svi.DefaultConferenceRateNameID
                ,
                ContactDatabaseName = svi.ContactDatabaseName
                ,
                PromptReason = svi.PromptReason
                ,
                SurveyActive = svi.SurveyActive
                ,
                SurveyManualControl = svi.SurveyManualControl
                ,
                ConfDepositPercentage = svi.ConfDepositPercentage
                ,
                DepositPercentage = svi.DepositPercentage
                ,
                AccountingSystem = svi.AccountingSystem
                ,
                ManageByInvoiceControl = svi.ManageByInvoiceControl
                ,
                BOSinCMS = svi.BOSinCMS
                ,
                ServerNo = svi.ServerNo
                ,
                ESDActive = svi.ESDActive
                ,
                VenueType = svi.VenueType
                ,
                AllowInvoiceCancel = svi.AllowInvoiceCancel
                ,
                AllowTransReverseAny = svi.AllowTransReverseAny
                ,
                AllowTransEditAny = svi.AllowTransEditAny
                ,
                CommAutomate = svi.CommAutomate
                ,
                ActiveOutsInPOS = svi.ActiveOutsInPOS
                ,
                SingleGroupContact = svi.SingleGroupContact
                ,
                PayNowID = svi.PayNowID
                ,
                IDPrefix = svi.IDPrefix
                ,
                ReplicateOptionsMaster = svi.ReplicateOptionsMaster
                ,
                ReplicateOptionsSlave1 = svi.ReplicateOptionsSlave1
                ,
                ReplicateOptionsSlave2 = svi.ReplicateOptionsSlave2
                ,
                DefaultCMSCalenderView = svi.DefaultCMSCalenderView
                ,
                CalendarDisplay = svi.CalendarDisplay
                ,
                ForceDayEndDays = svi.ForceDayEndDays
                ,
                AllowSMSWebservice = svi.AllowSMSWebservice
                ,
                AllowGOAWebservice = Devices.MayExecuteApp((int)Enums.ShAppTypes.GOA)
                ,
                AllowEGuest = Devices.MayExecuteApp((int)Enums.ShAppTypes.eGuest)
                ,
                ShareContactDatabase = svi.ShareContactDatabase()
                ,
                InterfaceUserID = svi.InterfaceUserID
                ,
                VATRegNo = svi.VATRegNo
                ,
                AutoCancelReservations = svi.AutoCancelReservations
                ,
                CancelReservationWithPayments = svi.CancelReservationWithPayments
                ,
                ForceDepositPayment = svi.ForceDepositPayment
                ,
                EnforceBussinessSource = svi.EnforceBussinessSource
                ,
                PayGateCompanyID = svi.PayGateCompanyID
                ,
                PayGatePassword = svi.PayGatePassword
                ,
                SaveCancelAsNoShow = svi.SaveCancelAsNoShow
                ,
                ForceTaxSelection = svi.ForceTaxSelection
                ,
                AllocateSupervisorPaymentsToWaiter = svi.AllocateSupervisorPaymentsToWaiter
                ,
                DefaultCountryID = svi.DefaultCountryID
                ,
                EmployeeDoNotify = svi.EmployeeDoNotify
                ,
                EmployeeNotifyID = svi.EmployeeNotifyID
                ,
                PromptCashup = svi.PromptCashup
                ,
                KeyCardProvider = svi.KeyCardProvider
                ,
                PreventNonZeroCutCard = svi.PreventNonZeroCutCard
            };

            return venueInfo;
        }

        /// <summary>
        /// Returns deposit settings copied from the cached database venue. An ID below 1 returns
        /// the default struct, with zero, false and null fields, and does not touch the cache. Any
        /// exception during the copy is logged and rethrown wrapped, with the venue ID in the
        /// message.
        /// </summary>
        public static Structs.VenueDepositDetails GetVenueDepositDetails(int pVenueID)
        {
            Structs.VenueDepositDetails vdd = default(Structs.VenueDepositDetails);
            // Example: pVenueID 0 or -5 returns the empty struct at once, so callers cannot tell
            // it apart from a venue with no deposit settings.
            if (pVenueID < 1)
            {
                return vdd;
            }

            try
            {
                SdlVenueInfo svi = SdlCache.ActiveVenueFromDB;

                vdd = new Structs.VenueDepositDetails()
                {
                    DepositPercentage = svi.DepositPercentage
                    ,
                    DepositDue = svi.DepositDue
                    ,
                    ForceDeposit = svi.ForceDeposit
                    ,
                    ForceDepositPayment = svi.ForceDepositPayment
                    ,
                    ConfDepositPercentage = svi.ConfDepositPercentage
                    ,
                    DepositDateType = svi.DepositDateType
                    ,
                    DepositAccType = svi.mDepositAccType
                    ,
                    DepositLessComm = svi.DepositLessComm
                    ,
                    DepositMessage = svi.DepositMessage
                    ,
                    DepositHeader = svi.DepositHeader
                    ,
                    DepositBanking = svi.DepositBanking
                    ,
                    DepositCancel = svi.DepositCancel
                    ,
                    DepositAccomOnly = svi.DepositAccomOnly
                    ,
                    ConfDepositAccomConfOnly = svi.ConfDepositAccomConfOnly
                    ,
                    ConfDepositDue = svi.ConfDepositDue
                    ,
                    DepositPackage = svi.DepositPackage
                    ,
                    PastelDepositCode = svi.PastelDepositCode
                    ,
                    PastelDepositDescription = svi.PastelDepositDescription
                    ,
                    SecurityDeposit = svi.SecurityDeposit
                    ,
                    SecurityDepositAmount = svi.SecurityDepositAmount
                    ,
                    DepositFormat = svi.DepositFormat
                    ,
                    WordDepositTemplate = svi.WordDepositTemplate
                    ,
                    SecurityDepositCollectMethod = svi.SecurityDepositCollectMethod
                    ,
                    SecurityDepositCollectWhen = svi.SecurityDepositCollectWhen
                    ,
                    SecurityDepositCollectNumDays = svi.SecurityDepositCollectNumDays
                    ,
                    SecurityDepositReturnMethod = svi.SecurityDepositReturnMethod
                    ,
                    SecurityDepositReturnWhen = svi.SecurityDepositReturnWhen
                };
            }
            catch (Exception ex)
            {
                // The original exception is logged here before it is wrapped, so the log keeps the
                // inner stack trace.
                Utils.WriteLog(ex, Utils.LogType.CatchException);
                throw new Exception("Could not load deposit details for VenueID=" + pVenueID.ToString(), ex);
            }

            return vdd;
        }

        #endregion Statics

        #region Functions

        /// <summary>
        /// Creating and saving share doSave. Create passes the caller's venue ID with true, while
        /// Save passes mVenueID with false.
        /// </summary>
        public bool Create(int pVenueID)
        {
            return doSave(pVenueID, true);
        }

        /// <summary>
        /// Returns false when the support status code is not zero, and then pMessage starts with
        /// the fixed "Functionality unavailable" text, followed by any service message after a
        /// blank line. When the check passes, pMessage can still hold the service message, so
        /// callers should test the text as well as the bool.
        /// </summary>
        public bool CheckSupportAgreement(out string pMessage)
        {
            bool result = true;
            string message = "";

            pMessage = "";
            if (!getVenueSupport(out message))
            {
                // Example: a status of "01 Licence expired" gives the fixed text, two newlines and
                // then "Licence expired". A status of "01" gives only the fixed text.
                if (message.Length > 0)
                {
                    message = "Functionality unavailable, Please contact the Lordalia support office for more details.\n\n" + message + "";
                }
                else
                {
                    message = "Functionality unavailable, Please contact the Lordalia support office for more details.";
                }
                result = false;
            }

            // On the passing path this still copies a service message. For example, "00 Renewal
            // due" returns true with pMessage "Renewal due".
            if (message.Length > 0)
            {
                pMessage = message;
            }

            return result;
        }

        /// <summary>
        /// Starts a background refresh of the support status, then parses mVenueSupport as it is at
        /// this moment. The refresh runs on its own thread, so its result may not be in the field
        /// yet. Format: the first two characters are a numeric status code, the third is skipped,
        /// and the rest is the message.
        /// </summary>
        private bool getVenueSupport(out string message)
        {
            // Call function to update VenueSupport
            UpdateVenueSupport();

            message = "";
            mVenueSupport = mVenueSupport.Trim();
            // An empty or blank status counts as supported and returns true with no message.
            if (mVenueSupport.Length > 0)
            {
                if (mVenueSupport.Length > 3)
                {
                    // Example: "00 All good" has length 11, so the message is Substring(3, 8),
                    // which is "All good".
                    message = mVenueSupport.Substring(3, mVenueSupport.Length - 3);
                }

                int support;
                // Unlike IsVenueSuspended, the parse here has no try block. A one-character status
                // or a non-numeric prefix throws out of this method, and out of
                // CheckSupportAgreement.
                support = Convert.ToInt32(mVenueSupport.Substring(0, 2));
                return (support == 0);
            }

            return true;
        }


        /// <summary>
        /// Same refresh and parse as getVenueSupport, but it reports suspension, status code 2,
        /// rather than support, status code 0. Any other code, an empty status or an unparsable
        /// prefix returns false. The message after the third character is still passed out.
        /// </summary>
        public bool IsVenueSuspended(out string message)
        {
            // Call function to update VenueSupport
            UpdateVenueSupport();

            message = "";
            mVenueSupport = mVenueSupport.Trim();
            bool isSuspended;

            if (mVenueSupport.Length > 0)
            {
                if (mVenueSupport.Length > 3)
                {
                    message = mVenueSupport.Substring(3, mVenueSupport.Length - 3);
                }

                try
                {
                    // Substring and Convert both sit inside the try, so a status like "X" (too
                    // short) or "ab text" (not numeric) is treated as not suspended instead of
                    // throwing.
                    int support = Convert.ToInt32(mVenueSupport.Substring(0, 2));
                    isSuspended = (support == 2);
                }
                catch
                {
                    isSuspended = false;
                }
            }
            else
            {
                return false;
            }

            return isSuspended;
        }

        /// <summary>
        /// Writes only the date part of pForexDate to the venue's ForexDate column. It does nothing
        /// at all, not even the database write, when no active venue is cached.
        /// </summary>
        public void SetForexDate(DateTime pForexDate)
        {
            if (SdlCache.ActiveVenue != null)
            {
                SqlConnection Conn = Utils.newConnection();
                try
                {
                    string SQLStr = "UPDATE SdVenues SET ForexDate=@ForexDate WHERE VenueID=" + mVenueID.ToString();
                    Conn.Open();
                    SqlCommand command = new SqlCommand(SQLStr, Conn);
                    // The date is sent as a typed parameter, and .Date drops the time, so 14:30 on
                    // a day is stored as midnight of that day.
                    command.Parameters.Add("@ForexDate", System.Data.SqlDbType.DateTime).Value = pForexDate.Date;
                    command.ExecuteNonQuery();
                    Conn.Close();

                    if (SdlCache.ActiveVenue != null)
                    {
                        // Puts this instance back into the cache so readers of
                        // SdlCache.ActiveVenue see this object. The inner null check means a cache
                        // that was empty stays empty.
                        SdlCache.ActiveVenue = this;
                    }
                }
                catch (Exception e)
                {
                    // The connection is closed on the failure path too. The error is logged and
                    // then rethrown with a fixed message that keeps the original as its inner
                    // exception.
                    Conn.Close();
                    Utils.WriteLog(e, Utils.LogType.CatchException);
                    throw new Exception("Could not change the Forex Date", e);
                }
            }
        }

        /// <summary>
        /// Reads ForexDate for mVenueID straight from SdVenues on each call, and returns it without
        /// a time part. It falls back to today when no active venue is cached, when no row matches,
        /// or when the column is NULL.
        /// </summary>
        public DateTime GetForexDate()
        {
            DateTime forexDate = DateTime.Today;

            if (SdlCache.ActiveVenue != null)
            {
                SqlConnection Conn = Utils.newConnection();
                try
                {
                    string SQLStr = "SELECT ForexDate FROM SdVenues WHERE VenueID=" + mVenueID.ToString();
                    SqlCommand command = new SqlCommand(SQLStr, Conn);
                    Conn.Open();
                    SqlDataReader Reader = command.ExecuteReader();
                    if (Reader.Read())
                    {
                        // Column 0 is checked for DBNull first, because GetDateTime throws on a
                        // NULL value.
                        forexDate = (Reader.IsDBNull(0)) ? DateTime.Today : Reader.GetDateTime(0);
                    }
                    Reader.Close();
                    Conn.Close();
                }
                catch (Exception e)
                {
                    Conn.Close();
                    Utils.WriteLog(e, Utils.LogType.CatchException);
                    throw new Exception("Could not load the Forex Date", e);
                }
            }

            return forexDate.Date;
        }

        /// <summary>
        /// Stores the new default rate ID on this object, writes it to RateNameID for this venue
        /// and refreshes the cache. Unlike SetDefaultReservationRate, it runs no validation on the
        /// rate. It skips everything when no active venue is cached.
        /// </summary>
        public void SetDefaultRate(int pRateNameID)
        {
            if (SdlCache.ActiveVenue != null)
            {
                SqlConnection Conn = Utils.newConnection();
                try
                {
                    mDefaultRateNameID = pRateNameID;
                    SqlCommand command = new SqlCommand("UPDATE SdVenues SET RateNameID=" + Utils.SQLSetIdStr(mDefaultRateNameID) + " WHERE VenueID=" + mVenueID.ToString(), Conn);
                    Conn.Open();
                    command.ExecuteNonQuery();
                    Conn.Close();
                    if (SdlCache.ActiveVenue != null)
                    {
                        SdlCache.ActiveVenue = this;
                    }
                }
                catch (Exception e)
                {
                    Conn.Close();
                    Utils.WriteLog(e, Utils.LogType.CatchException);
                    throw new Exception("Could not change the default rate", e);
                }
            }
        }

        /// <summary>
        /// Validates the rate with doDefaultReservationRateChecks, then writes it to
        /// Conference_RateNameID or Reservation_RateNameID depending on pIsConference. With no
        /// cached active venue it returns Result false with empty texts and checks nothing. A
        /// failed check is returned unchanged, so its caption and message reach the caller.
        /// </summary>
        public Structs.ResponseStruct SetDefaultReservationRate(int pRateNameID, bool pIsConference)
        {
            Structs.ResponseStruct response = new Structs.ResponseStruct() { ID = pRateNameID, Result = false, CaptionText = string.Empty, MessageText = string.Empty };
            if (SdlCache.ActiveVenue != null)
            {
                response = doDefaultReservationRateChecks(pRateNameID, pIsConference);
                if (response.Result == false)
                {
                    return response;
                }
                string sqlstr = "";
                SqlConnection Conn = Utils.newConnection();
                try
                {
                    // Only the field that matches the column being updated is changed, so the
                    // other default rate on this object keeps its value.
                    if (pIsConference)
                    {
                        mDefaultConferenceRateNameID = pRateNameID;
                    }
                    else
                    {
                        mDefaultReservationRateNameID = pRateNameID;
                    }
                    sqlstr = "UPDATE SdVenues SET";
                    if (pIsConference)
                    {
                        sqlstr += " Conference_RateNameID=" + Utils.SQLSetIdStr(mDefaultConferenceRateNameID);
                    }
                    else
                    {
                        sqlstr += " Reservation_RateNameID=" + Utils.SQLSetIdStr(mDefaultReservationRateNameID);
                    }
                    sqlstr += " WHERE VenueID=" + mVenueID.ToString();
                    SqlCommand command = new SqlCommand(sqlstr, Conn);
                    Conn.Open();
                    // Result is true only when the UPDATE touched at least one row. If no SdVenues
                    // row has mVenueID, the call returns false without throwing, even though the
                    // field above was already changed.
                    response.Result = command.ExecuteNonQuery() > 0;
                    Conn.Close();
                    if (SdlCache.ActiveVenue != null)
                    {
                        SdlCache.ActiveVenue = this;
                    }
                }
                catch (Exception e)
                {
                    Conn.Close();
                    Utils.WriteLog(e, Utils.LogType.CatchException);
                    throw new Exception("Could not change the " + (pIsConference ? "Conference" : "Accommodation") + " default rate", e);
                }
            }

            return response;
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns at the first failure, with a resource-based
        /// caption and message: an active venue must be cached, a conference rate may not equal the
        /// current reservation default, a matching month rate must be active, and the rate must
        /// have values that cover the needed product types. Result stays true only if every check
        /// passes.
        /// </summary>
        public Structs.ResponseStruct doDefaultReservationRateChecks(int pRateNameID, bool pIsConference)
        {
            bool success = true;
            bool found = false;
            Structs.ResponseStruct resp = new Structs.ResponseStruct() { ID = pRateNameID, Result = true, CaptionText = string.Empty, MessageText = string.Empty };

            if (SdlCache.ActiveVenue == null)
            {
                resp.Result = false;
                resp.CaptionText = "";
                resp.MessageText = "";
                return resp;
            }

            // The comparison runs only for conference rates. Setting a reservation rate equal to
            // the current conference default is not rejected here.
            if (pIsConference && SdlCache.ActiveVenue.DefaultReservationRateNameID == pRateNameID)
            {
                resp.Result = false;
                resp.CaptionText = SBase.SdlResources.getValue("strPack");
                resp.MessageText = "\"Conference Default Rate\" cannot be the same as \"Reservation Default Rate\" !";
                return resp;
            }

            // check if the rate is active
            if (SdlCache.RateNames != null)
            {
                // Only month rates with a matching ID are checked. If no such rate is in the
                // cached list, or the list is null, this check passes and the next one decides.
                foreach (SdhRateName rateName in SdlCache.RateNames)
                {
                    if (rateName.IsMonthRate && rateName.RateNameID == pRateNameID)
                    {
                        if (!rateName.IsActive)
                        {
                            resp.Result = false;
                            resp.CaptionText = SBase.SdlResources.getValue("strRate");
                            resp.MessageText = SBase.SdlResources.getValue("strFirstActRate");
                            return resp;
                        }
                        break;
                    }
                }
            }

            // check whether the rate covers the product types
            SdhMonthRates rate = new SdhMonthRates(DateTime.Today.Month, DateTime.Today.Year, pRateNameID);
            if (rate.mRateVals == null || rate.mRateVals.Count <= 0)
            {
                resp.Result = false;
                resp.CaptionText = SBase.SdlResources.getValue("strDefaultRate");
                resp.MessageText = SBase.SdlResources.getValue("strResDefRateTable") + "\n\n" + SBase.SdlResources.getValue("strCorrReSelect");
                return resp;
            }

            // With no cached product types there is nothing to check against, so this case is
            // rejected with the same message as an empty rate table.
            if (SdlCache.ProductTypes == null || SdlCache.ProductTypes.Count <= 0)
            {
                resp.Result = false;
                resp.CaptionText = SBase.SdlResources.getValue("strDefaultRate");
                resp.MessageText = SBase.SdlResources.getValue("strResDefRateTable") + "\n\n" + SBase.SdlResources.getValue("strCorrReSelect");
                return resp;
            }

            foreach (SdhProductType productType in SdlCache.ProductTypes)
            {
                // Only active product types of the requested kind are checked: conference types
                // for a conference rate and accommodation types otherwise. Inactive types and
                // types of the other kind are ignored.
                if (productType.IsActive && (pIsConference ? productType.IsConference : productType.IsAccommodation))
                {
                    found = false;
                    for (int n = 0; n < rate.mRateVals.Count; n++)
                    {
                        if (rate.mRateVals[n].mProductTypeID == productType.ProductTypeID)
                        {
                            found = true;
                            success = true;
                            break;
                        }
                    }

                    // Example: active accommodation types 1 and 2 against rate values that only
                    // have type 1. Type 1 is found, type 2 is not, so the loop stops and the rate
                    // is rejected.
                    if (!found)
                    {
                        success = false;
                        break;
                    }

                    if (success)
                    {
                        continue;
                    }
                }
            }

            if (!success)
            {
                resp.Result = false;
                resp.CaptionText = SBase.SdlResources.getValue("strDefaultRate");
                resp.MessageText = SBase.SdlResources.getValue("strResDefRateTable") + "\n\n" + SBase.SdlResources.getValue("strCorrReSelect");
                return resp;
            }

            return resp;
        }

        /// <summary>
        /// This and the other Update* setters below follow one pattern. Set the field, write that
        /// one column for mVenueID, and refresh the cache if an active venue is cached. On failure,
        /// close the connection, log, and throw a wrapped exception. Unlike the Set* methods above,
        /// they write even when no active venue is cached.
        /// </summary>
        public void UpdateCRSActive(bool pIsActive)
        {
            SqlConnection Conn = Utils.newConnection();
            try
            {
                mCRSActive = pIsActive;

                SqlCommand command = new SqlCommand("UPDATE SdVenues SET CRSActive=" + Utils.SQLBoolean(mCRSActive) + " WHERE VenueID=" + mVenueID.ToString(), Conn);
                Conn.Open();
                command.ExecuteNonQuery();
                Conn.Close();

                if (SdlCache.ActiveVenue != null)
                {
                    SdlCache.ActiveVenue = this;
                }
            }
            catch (Exception e)
            {
                Conn.Close();
                Utils.WriteLog(e, Utils.LogType.CatchException);
                throw new Exception("Could not change the CRS setting", e);
            }
        }

        public void UpdateCRSTimer(int timerSpeed)
        {
            SqlConnection Conn = Utils.newConnection();
            try
            {
                mCRSTimerSpeed = timerSpeed;

                SqlCommand command = new SqlCommand("UPDATE SdVenues SET CRSTimerSpeed=" + Utils.SQLSetIdStr(mCRSTimerSpeed) + " WHERE VenueID=" + mVenueID.ToString(), Conn);
                Conn.Open();
                command.ExecuteNonQuery();
                Conn.Close();

                if (SdlCache.ActiveVenue != null)
                {
                    SdlCache.ActiveVenue = this;
                }
            }
            catch (Exception e)
            {
                Conn.Close();
                Utils.WriteLog(e, Utils.LogType.CatchException);
                throw new Exception("Could not change the CRS setting", e);
            }
        }

        public void UpdateCRSAddress(string pUrl)
        {
            SqlConnection Conn = Utils.newConnection();
            try
            {
                mCRSAddress = pUrl;

                // The value goes through Tables.SQLString with the table and column names, not
                // through a command parameter.
                SqlCommand command = new SqlCommand("UPDATE SdVenues SET CRSAddress=" + Tables.SQLString("SdVenues", "CRSAddress", mCRSAddress, true) + " WHERE VenueID=" + mVenueID.ToString(), Conn);

                Conn.Open();
                command.ExecuteNonQuery();
                Conn.Close();

                if (SdlCache.ActiveVenue != null)
                {
                    SdlCache.ActiveVenue = this;
                }
            }
            catch (Exception e)
            {
                Conn.Close();
                Utils.WriteLog(e, Utils.LogType.CatchException);
                throw new Exception("Could not change the CRS setting", e);
            }
        }

        public void UpdateExportPath(string exportPath)
        {
            SqlConnection Conn = Utils.newConnection();
            try
            {
                mExportPath = exportPath;

                SqlCommand command = new SqlCommand("UPDATE SdVenues SET ExportPath = @ExportPath WHERE VenueID=" + mVenueID.ToString(), Conn);
                // The path is sent as a parameter and trimmed only for the database, so
                // mExportPath keeps any surrounding spaces. A null path throws inside the try and
                // comes out as the wrapped "export path" exception.
                command.Parameters.AddWithValue("@ExportPath", mExportPath.Trim());
                Conn.Open();
                command.ExecuteNonQuery();
                Conn.Close();
                if (SdlCache.ActiveVenue != null)
                {
                    SdlCache.ActiveVenue = this;
                }
            }
            catch (Exception e)
            {
                Conn.Close();
                Utils.WriteLog(e, Utils.LogType.CatchException);
                throw new Exception("Could not change the export path", e);
            }
        }

        public void UpdatePortNo(int portNumber)
        {
            SqlConnection Conn = Utils.newConnection();
            try
            {
                mSrvPortNo = portNumber;

                SqlCommand command = new SqlCommand("UPDATE SdVenues SET SrvPortNo=" + mSrvPortNo.ToString() + " WHERE VenueID=" + mVenueID.ToString(), Conn);

                Conn.Open();
                command.ExecuteNonQuery();
                Conn.Close();

                if (SdlCache.ActiveVenue != null)
                {
                    SdlCache.ActiveVenue = this;
                }
            }
            catch (Exception e)
            {
                Conn.Close();
                Utils.WriteLog(e, Utils.LogType.CatchException);
                throw new Exception("Could not change the port number", e);
            }
        }

        /// <summary>
        /// Returns at once. The download and the database write run on a new thread, which is a
        /// foreground thread by default and can keep the process alive until it ends. The request
        /// address carries the venue ID and the current local time. The reply is decoded as ASCII
        /// and trimmed before it is stored.
        /// </summary>
        public void UpdateVenueSupport()
        {
            Thread Thr = new Thread(() =>
            {
                try
                {
                    string URL = "https://www.lordalia.example/download/ShVerify.asp?pLink=" + mVenueID.ToString() + "&pDateTime=" + DateTime.Now.ToString();
                    WebClient Client = new WebClient();
                    UpdateVenueSupport(Encoding.ASCII.GetString(Client.DownloadData(URL)).Trim());
                }
                catch { }
            });

            Thr.Start();
        }

        /// <summary>
        /// Stores the raw support status and writes it to the VenueSupport column. When called from
        /// the parameterless overload it runs on the worker thread, so it can change mVenueSupport
        /// while the calling thread is parsing the old value.
        /// </summary>
        public void UpdateVenueSupport(string venueSupport)
        {
            SqlConnection Conn = Utils.newConnection();
            try
            {
                mVenueSupport = venueSupport;

                SqlCommand command = new SqlCommand("UPDATE SdVenues SET VenueSupport=" + Utils.SQLString(mVenueSupport, true) + " WHERE VenueID=" + mVenueID.ToString(), Conn);
                Conn.Open();
                command.ExecuteNonQuery();
                Conn.Close();
                if (SdlCache.ActiveVenue != null)
                {
                    SdlCache.ActiveVenue = this;
                }
            }
            catch (Exception e)
            {
                Conn.Close();
                Utils.WriteLog(e, Utils.LogType.CatchException);
                throw new Exception("Could not change the venue support", e);
            }
        }

        /// <summary>
        /// Saves this venue under its own mVenueID, with false as the second argument to doSave,
        /// unlike Create.
        /// </summary>
        public bool Save()
        {
            return doSave(mVenueID, false);
        }
        #endregion Functions
    }
}
