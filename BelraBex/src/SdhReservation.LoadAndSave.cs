/*
 * Reads reservations from the database and writes them back. doLoad runs a caller-supplied SELECT,
 * reuses this object as a scratch record for each row, and adds a snapshot copy of it to the
 * result list. Contacts and rates load on a worker thread while the main thread reads columns by
 * position. Save runs the optional checks, takes a copy built from the stored ID before saving,
 * and after a successful save queues activity-log entries on a background thread and calls
 * SRSInterface.AddAvail.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using SBase;

namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// Returns one snapshot per row returned by pSQLstr, or an empty list when the query
        /// returns nothing. Columns are read by position, so the SELECT must return them in exactly
        /// the order used below. As a side effect this instance is left holding the values of the
        /// last row.
        /// </summary>
        private List<SdhReservation> doLoad(string pSQLstr)
        {
            var lItems = new List<SdhReservation>();

            // A null or empty query returns an empty list at once, without opening a connection or
            // resetting mReservationID.
            if (string.IsNullOrEmpty(pSQLstr))
            {
                return lItems;
            }

            SqlDataReader lRdr;
            // The connection is created outside the try block but opened inside it, so a failure
            // to open still reaches the catch, which closes it and logs.
            SqlConnection lCN = Utils.newConnection();

            // If the query returns no rows, this object's ID stays -1.
            mReservationID = -1;

            try
            {
                lCN.Open();
                var lCmd = new SqlCommand(pSQLstr, lCN);
                lRdr = lCmd.ExecuteReader();

                while (lRdr.Read())
                {
                    Initialise();

                    // The ID must be set before the worker thread starts, because the thread
                    // passes mReservationID to LoadReservationRates.
                    mReservationID = lRdr.GetInt32(0);
                    // Loads contacts and rates in parallel with the column reads below. The Join
                    // near the end of the loop waits for it, so both values are in place before
                    // the object is copied.
                    Thread contactThr =
                        new Thread(delegate ()
                        {
                            mContacts = loadReservationContacts();

                            mReservationRates = BelraBex.ReservationRates.LoadReservationRates(mReservationID);
                        }
                    );
                    contactThr.Start();

                    mResTypeID = Utils.SQLGetId(lRdr, 1);
                    mVenueID = lRdr.GetInt32(2);
                    mContactID = Utils.SQLGetId(lRdr, 3);
                    mOtherAccID = Utils.SQLGetId(lRdr, 4);
                    mAgentID = Utils.SQLGetId(lRdr, 5);
                    mGroupResID = Utils.SQLGetId(lRdr, 6);
                    mUserID = lRdr.GetInt32(7);
                    mProductID = Utils.SQLGetId(lRdr, 8);
                    mReferalID = Utils.SQLGetId(lRdr, 9);

                    mRateNameID = Utils.SQLGetId(lRdr, 10);

                    // A missing or non-positive rate name falls back to the active venue's
                    // default. If no venue is active, the value is kept as read.
                    if (mRateNameID <= 0 && GarletorCache.ActiveVenue != null) { 
                        mRateNameID = GarletorCache.ActiveVenue.DefaultReservationRateNameID;
                    }

                    mReservationStatusID = lRdr.GetInt32(11);
                    mDateCreated = lRdr.GetDateTime(12);
                    mDateArrival = lRdr.GetDateTime(13);
                    mDateDeparture = lRdr.GetDateTime(14);
                    mAdults = lRdr.GetInt16(15);
                    mChild1 = lRdr.GetInt16(16);
                    mChild2 = lRdr.GetInt16(17);
                    mChild3 = lRdr.GetInt16(18);
                    mDepositAmount = lRdr.GetDecimal(19);
                    // Resets all eight text fields to empty before the null-guarded reads. A null
                    // column therefore yields "" rather than a value left over from the previous
                    // row.
                    mWebResNumber = mGroupName = mVATRegNo = mAttention = mVoucher = mRemarks = mETA = mETD = "";
                    if (!lRdr.IsDBNull(20)) mGroupName = lRdr.GetString(20);
                    if (!lRdr.IsDBNull(21)) mVATRegNo = lRdr.GetString(21);
                    if (!lRdr.IsDBNull(22)) mWebResNumber = lRdr.GetString(22);
                    if (!lRdr.IsDBNull(23)) mAttention = lRdr.GetString(23);
                    if (!lRdr.IsDBNull(24)) mVoucher = lRdr.GetString(24);
                    if (!lRdr.IsDBNull(25)) mRemarks = lRdr.GetString(25);
                    if (!lRdr.IsDBNull(26)) mETA = lRdr.GetString(26);
                    if (!lRdr.IsDBNull(27)) mETD = lRdr.GetString(27);
                    // A null deposit percentage becomes 0. The non-nullable reads (GetBoolean,
                    // GetInt32 and the like) throw if their column is null.
                    mDepositPercentage = lRdr.IsDBNull(28) ? 0 : lRdr.GetFloat(28);
                    mIsSpecialColor = lRdr.GetBoolean(29);
                    mIsTempStorage = lRdr.GetBoolean(30);
                    ForecolorR = lRdr.GetByte(31);
                    ForecolorG = lRdr.GetByte(32);
                    ForecolorB = lRdr.GetByte(33);
                    BackcolorR = lRdr.GetByte(34);
                    BackcolorG = lRdr.GetByte(35);
                    BackcolorB = lRdr.GetByte(36);
                    mStartTime = mEndTime = "";
                    if (!lRdr.IsDBNull(37)) mStartTime = lRdr.GetString(37);
                    if (!lRdr.IsDBNull(38)) mEndTime = lRdr.GetString(38);
                    mIsActive = lRdr.GetBoolean(39);
                    mIs24Hours = lRdr.GetBoolean(40);
                    mAgentAsked = lRdr.GetBoolean(41);
                    mGuestPays = lRdr.GetBoolean(42);
                    mIsConverted = lRdr.GetBoolean(43);
                    mIgnoreAuto = lRdr.GetBoolean(44);
                    mBookedByContactID = Utils.SQLGetId(lRdr, 45);
                    // A null cancel date is replaced by the current time, not left empty.
                    mCancelDate = lRdr.IsDBNull(46) ? DateTime.Now : lRdr.GetDateTime(46);
                    mCancelReason = Utils.SQLGetString(lRdr, 47);
                    mCancelByUserID = Utils.SQLGetId(lRdr, 48);
                    mNoMove = lRdr.GetBoolean(49);
                    mUserText1 = mUserText3 = "";
                    if (!lRdr.IsDBNull(50)) mUserText1 = lRdr.GetString(50);
                    if (!lRdr.IsDBNull(52)) mUserText3 = lRdr.GetString(52);
                    // When the market category column is null, mMarketCatID is not assigned and
                    // keeps its previous value.
                    if (!lRdr.IsDBNull(53)) mMarketCatID = Utils.SQLGetId(lRdr, 53);
                    mConfResID = Utils.SQLGetId(lRdr, 54);
                    mIsConfRoom = lRdr.GetBoolean(55);
                    mIsTentative = lRdr.GetBoolean(56);
                    mConferenceTypeID = Utils.SQLGetId(lRdr, 57);
                    mIsConference = lRdr.GetBoolean(58);
                    mCommRecalc = lRdr.GetBoolean(59);
                    mConfDepositDate = lRdr.IsDBNull(60) ? DateTime.Now : lRdr.GetDateTime(60);
                    // The deposit date is clamped so it never falls after arrival. For example,
                    // with arrival on day 10 and a stored deposit date of day 12, the value
                    // becomes day 10.
                    if (mConfDepositDate.Date > mDateArrival) mConfDepositDate = mDateArrival;
                    mConfPaymentDate = lRdr.IsDBNull(61) ? DateTime.Now : lRdr.GetDateTime(61);
                    mConfDepositAmount = lRdr.IsDBNull(62) ? 0 : lRdr.GetDecimal(62);
                    mConfPaymentAmount = lRdr.IsDBNull(63) ? 0 : lRdr.GetDecimal(63);
                    mConfDepositPercentage = lRdr.IsDBNull(64) ? 0 : lRdr.GetFloat(64);
                    mConfPaymentPercentage = lRdr.IsDBNull(65) ? 0 : lRdr.GetFloat(65);
                    mIntChecked = lRdr.GetBoolean(66);
                    mDepositRecalc = lRdr.GetBoolean(67);
                    mPaymentContactID = Utils.SQLGetId(lRdr, 68);
                    // If either stored balance is null, both balances are recomputed through
                    // SdhTransaction.UpdateBalances, which writes into the fields by ref.
                    // Otherwise both are taken from the row.
                    if (lRdr.IsDBNull(69) || lRdr.IsDBNull(70))
                    {
                        SdhTransaction.UpdateBalances(mReservationID, ref mBalanceGuest, ref mBalanceCompany);
                    }
                    else
                    {
                        mBalanceGuest = lRdr.GetDecimal(69);
                        mBalanceCompany = lRdr.GetDecimal(70);
                    }
                    mResponsibleUserID = Utils.SQLGetId(lRdr, 71);
                    mWebGUID = lRdr.IsDBNull(72) ? Guid.Empty : lRdr.GetGuid(72);
                    mWebGroupGUID = lRdr.IsDBNull(73) ? Guid.Empty : lRdr.GetGuid(73);
                    // A null hold expiry becomes DateTime.MaxValue.
                    mHoldExpire = lRdr.IsDBNull(74) ? DateTime.MaxValue : lRdr.GetDateTime(74);
                    mChargeMaster = lRdr.GetBoolean(79);
                    mResReasonID = Utils.SQLGetId(lRdr, 80);
                    mNoShow = lRdr.GetBoolean(81);
                    mAcceptPrice = lRdr.GetBoolean(82);
                    mCommissionRecalc = lRdr.GetBoolean(83);
                    mDepositDate = lRdr.IsDBNull(84) ? DateTime.Now : lRdr.GetDateTime(84);
                    if (mDepositDate.Date > mDateArrival) mDepositDate = mDateArrival;
                    mDisableMovingRooms = lRdr.GetBoolean(85);
                    mDisableDates = lRdr.GetBoolean(86);
                    mCRSFolio = Utils.SQLGetId(lRdr, 87);
                    mInternationalGroundHandler = lRdr.IsDBNull(88) ? "" : lRdr.GetString(88);
                    mLocalGroundHandler = lRdr.IsDBNull(89) ? "" : lRdr.GetString(89);
                    mPricePerDayChild1 = lRdr.IsDBNull(90) ? 0 : lRdr.GetDecimal(90);
                    mPricePerDayChild2 = lRdr.IsDBNull(91) ? 0 : lRdr.GetDecimal(91);
                    mPricePerDayChild3 = lRdr.IsDBNull(92) ? 0 : lRdr.GetDecimal(92);
                    mPricePerDayExtraAdult = lRdr.IsDBNull(93) ? 0 : lRdr.GetDecimal(93);
                    mPricePerDaySingle = lRdr.IsDBNull(94) ? 0 : lRdr.GetDecimal(94);
                    mPricePerDayUnit = lRdr.IsDBNull(95) ? 0 : lRdr.GetDecimal(95);
                    mAccommodationTotal = lRdr.IsDBNull(96) ? 0 : lRdr.GetDecimal(96);
                    mAgentID2 = Utils.SQLGetId(lRdr, 97);
                    // A null CRS group becomes -1.
                    mCRS_GroupID = lRdr.IsDBNull(98) ? -1 : lRdr.GetInt32(98);
                    // In this !IsDBNull && GetBoolean pattern, a null flag reads as false.
                    mCRS_MustCancelBooking = !lRdr.IsDBNull(99) && lRdr.GetBoolean(99);
                    mAutomateGroupCharges = !lRdr.IsDBNull(100) && lRdr.GetBoolean(100);
                    // A null sharing price becomes -1, unlike the other per-day prices, which
                    // default to 0.
                    mPricePerDaySharing = lRdr.IsDBNull(101) ? -1 : lRdr.GetDecimal(101);
                    mCreatedBy = lRdr.IsDBNull(102) ? "" : lRdr.GetString(102);
                    mChannelID = Utils.SQLGetId(lRdr, 103);
                    mNoChargeChild1 = !lRdr.IsDBNull(104) && lRdr.GetBoolean(104);
                    mNoChargeChild2 = !lRdr.IsDBNull(105) && lRdr.GetBoolean(105);
                    mNoChargeChild3 = !lRdr.IsDBNull(106) && lRdr.GetBoolean(106);
                    mNoChargeSingleAdult = !lRdr.IsDBNull(107) && lRdr.GetBoolean(107);
                    mNoChargeSharingAdult = !lRdr.IsDBNull(108) && lRdr.GetBoolean(108);
                    mNoChargeExtraAdult = !lRdr.IsDBNull(109) && lRdr.GetBoolean(109);
                    mNoChargeUnitPrice = !lRdr.IsDBNull(110) && lRdr.GetBoolean(110);
                    mDisableCancelRooms = !lRdr.IsDBNull(111) && lRdr.GetBoolean(111);
                    mDisableSplitRooms = !lRdr.IsDBNull(112) && lRdr.GetBoolean(112);
                    mDisableRemoveFromGroup = !lRdr.IsDBNull(113) && lRdr.GetBoolean(113);
                    mPOSBlock = lRdr.GetBoolean(115);
                    mCustomRateID = Utils.SQLGetId(lRdr, 116);
                    mRateTotal = lRdr.IsDBNull(117) ? 0 : lRdr.GetDecimal(117);
                    mIntTourOperatorID = Utils.SQLGetId(lRdr, 118);
                    mFromVenueID = Utils.SQLGetId(lRdr, 120);
                    mOnlineCommissionPerc = lRdr.IsDBNull(121) ? 0 : lRdr.GetFloat(121);
                    mOnlineCommissionAmount = Utils.SQLGetDecimal(lRdr, 122);
                    mOnlineDepositTotal = Utils.SQLGetDecimal(lRdr, 123);
                    mOnlineCommissionDeducted = !lRdr.IsDBNull(124) && lRdr.GetBoolean(124);
                    mFromOwnWebsite = !lRdr.IsDBNull(125) && lRdr.GetBoolean(125);
                    mSurveyManualControl = !lRdr.IsDBNull(126) && lRdr.GetBoolean(126);
                    mSurveyUploaded = lRdr.GetBoolean(127);
                    mCustomDeposit = lRdr.GetBoolean(128);
                    mForceLongStayRule = lRdr.GetBoolean(129);
                    mExcludeCommission = lRdr.GetBoolean(130);

                    // As with the market category, a null value leaves the existing field
                    // unchanged.
                    if (!lRdr.IsDBNull(131))
                    {
                        mReservationText3ID = Utils.SQLGetId(lRdr, 131);
                    }

                    mCurrencyRate = Utils.SQLGetDecimal(lRdr, 132);
                    mCurrencyDateTime = Utils.SQLGetDateTime(lRdr, 133);
                    mSplit_ReservationID = Utils.SQLGetId(lRdr, 134);
                    mChargeConf = !lRdr.IsDBNull(135) && lRdr.GetBoolean(135);

                    KeyCardCreated = !lRdr.IsDBNull(136) && lRdr.GetBoolean(136);
                    ExcludeLocalPricePDF = !lRdr.IsDBNull(137) && lRdr.GetBoolean(137);

                    // A null auto-cancel date is stored as DateTime.MaxValue. The block below uses
                    // that value to detect "flag set but no date".
                    AutoCancelDate = lRdr.IsDBNull(138) ? DateTime.MaxValue : lRdr.GetDateTime(138);
                    IsAutoCancel = !lRdr.IsDBNull(139) && lRdr.GetBoolean(139);
                    // Derives the cancel date from the auto-cancel settings. By created date it
                    // adds CancelDays. Otherwise it counts back from arrival: with CancelDays 3
                    // and arrival on day 10, the result is day 7.
                    if (AutoCancelDate == DateTime.MaxValue && IsAutoCancel)
                    {
                        var acc = AutoCancelReservations.StaticLoad();
                        DateTime acDate;
                        if (acc.ByCreatedDate)
                        {
                            acDate = DateCreated.AddDays(acc.CancelDays);
                        }
                        else
                        {
                            acDate = mDateArrival.AddDays(-acc.CancelDays);
                        }
                        AutoCancelDate = acDate;
                    }

                    HasVirtualCardPayment = !lRdr.IsDBNull(140) && lRdr.GetBoolean(140);

                    // A zero or negative status is normalised to 0.
                    if (ReservationStatusID <= 0)
                    {
                        ReservationStatusID = 0;
                    }
                    // Fills blank arrival, departure, start and end times from the active venue.
                    // Conference rooms take the CMS times, and all other reservations take the
                    // standard times. Values read from the row are never overwritten.
                    if (GarletorCache.ActiveVenue != null)
                    {
                        // Set Defaults From Venue
                        if (mIsConfRoom)
                        {
                            if (mETA == null || mETA == "")
                            {
                                mETA = GarletorCache.ActiveVenue.CMSTimeArrive;
                            }

                            if (mETD == null || mETD == "")
                            {
                                mETD = GarletorCache.ActiveVenue.CMSTimeDepart;
                            }

                            if (mStartTime == null || mStartTime == "")
                            {
                                mStartTime = GarletorCache.ActiveVenue.CMSTimeArrive;
                            }

                            if (mEndTime == null || mEndTime == "")
                            {
                                mEndTime = GarletorCache.ActiveVenue.CMSTimeDepart;
                            }
                        }
                        else
                        {
                            if (mETA == null || mETA == "")
                            {
                                mETA = GarletorCache.ActiveVenue.TimeArrive;
                            }

                            if (mETD == null || mETD == "")
                            {
                                mETD = GarletorCache.ActiveVenue.TimeDepart;
                            }

                            if (mStartTime == null || mStartTime == "")
                            {
                                mStartTime = GarletorCache.ActiveVenue.TimeArrive;
                            }

                            if (mEndTime == null || mEndTime == "")
                            {
                                mEndTime = GarletorCache.ActiveVenue.TimeDepart;
                            }
                        }

                    }

                    // Waits for the contacts and rates thread so that the copies made below
                    // include its results.
                    contactThr.Join();

                    // MemberwiseClone makes a shallow copy, so reference fields such as contacts
                    // and rates are shared with this object. OriginalClass is set first, which
                    // means the list copy also carries the reference to this pre-edit snapshot.
                    this.OriginalClass = (SdhReservation)this.MemberwiseClone();
                    // Each row gets its own copy because this instance is overwritten on the next
                    // iteration.
                    lItems.Add((SdhReservation)this.MemberwiseClone());
                }

                lRdr.Close();
                lCN.Close();
            }
            catch (Exception vEx)
            {
                // On any failure the connection is closed and the error is logged. The exception
                // is then rethrown wrapped, keeping the original message and carrying the original
                // as inner exception.
                lCN.Close();
                Utils.WriteLog(vEx, Utils.LogType.Error);
                throw new Exception(vEx.Message, vEx);
            }

            return lItems;
        }

        #region Conversion
        /// <summary>
        /// Stores the reservation under the given folio number and saves it with pCreated as the
        /// created time. The first doSave argument is true here, whereas the instance Save passes
        /// false.
        /// </summary>
        public bool InsertFromConvertion(int pFolio, DateTime pCreated, int pActiveUserID)
        {
            this.mReservationID = pFolio;
            return doSave(true, pCreated, pActiveUserID);
        }

        /// <summary>
        /// Saves without running DoAllChecks, so this path succeeds or fails on the database save
        /// alone.
        /// </summary>
        public static Structs.ResponseStruct SaveCancelledReservation(SdhReservation pRes, int pActiveUserID)
        {
            return Save(pRes, pActiveUserID, false);
        }

        /// <summary>
        /// Returns a response carrying the saved ID on success. When doChecks is true and
        /// DoAllChecks fails, that response is returned unchanged and nothing is saved.
        /// </summary>
        public static Structs.ResponseStruct Save(SdhReservation pRes, int pActiveUserID, bool doChecks = true)
        {
            // Starts with empty caption and message, so a save without checks reports empty texts.
            // When checks run and pass, their texts are passed through to the success response.
            Structs.ResponseStruct response = default(Structs.ResponseStruct);
            response.CaptionText = "";
            response.MessageText = "";
            // Do Checks
            if (doChecks)
            {
                response = pRes.DoAllChecks();

                if (!response.Result)
                {
                    return response;
                }
            }

            // Built from the stored ID before the save, so GetActivityLogs can compare the
            // pre-save state with pRes.
            var originalRes = new SdhReservation(pRes.ReservationID);

            if (pRes.Save(pActiveUserID))
            {
                var logItems = GetActivityLogs(originalRes, pRes);

                if (logItems != null && logItems.Count > 0)
                {
                    // The log entries are written on a thread that is never joined. The method
                    // returns, and AddAvail runs, without waiting for logging to finish.
                    Thread logThr =
                        new Thread(delegate ()
                        {
                            for (int i = 0; i < logItems.Count; i++)
                            {
                                GarletorActivityLog.AddActivity(
                                    logItems[i],
                                    Enums.ActivityCategory.Reservation,
                                    pRes.ReservationID,
                                    pActiveUserID
                                );
                            }
                        }
                    );
                    logThr.Start();
                }

                // Runs only after a successful save, whether or not there were log entries.
                SRSInterface.AddAvail(pRes.ReservationID);
                return new Structs.ResponseStruct() { Result = true, ID = pRes.ReservationID, CaptionText = response.CaptionText, MessageText = response.MessageText };
            }
            else
            {
                // On failure the response carries a fixed message and no ID, and no log or
                // availability call is made.
                return new Structs.ResponseStruct() { Result = false, MessageText = "Reservation Save Failed" };
            }
        }

        public bool Save(int pActiveUserID)
        {

            // Saves with the current time as the created argument and false as the first doSave
            // argument.
            return doSave(false, DateTime.Now, pActiveUserID);
        }
        #endregion
    }
}
