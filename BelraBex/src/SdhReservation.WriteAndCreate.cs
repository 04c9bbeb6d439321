/*
 * Saves a reservation and creates new ones from wizard input. doSave skips the write when the
 * object still matches its OriginalClass snapshot. Otherwise it builds one INSERT or UPDATE for
 * SdReservations, mixing values written into the SQL text with date and currency values sent as
 * parameters. It runs the command only after the active venue's availability check allows it, and
 * only on success does it notify listeners, queue availability, save contacts and rates, and
 * refresh the snapshot. CreateNewReservation builds one reservation per selected room with the
 * master product first, links multi-room bookings through a shared folio, and returns the first
 * saved ID or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using MelvaDex = SBase;

namespace BelraBex
{
    public partial class SdhReservation
    {

        /// <summary>
        /// Writes this reservation to SdReservations and returns whether a row was written.
        /// forceInsert makes it insert using the ID already held instead of drawing a new one.
        /// created becomes DateCreated on inserts and stamps a newly chosen currency rate.
        /// pActiveUserID is passed on to the contact save. A refused availability check or an
        /// inactive venue returns false without an exception; any exception is wrapped and
        /// rethrown.
        /// </summary>
        private bool doSave ( bool forceInsert, DateTime created, int pActiveUserID )
        {

            // The ID is captured before the insert path can replace it, so the availability test
            // below sees the reservation as it was before this save.
            int tOldResID = mReservationID;
            // Saved is the result returned at the end. It is reset here so a write that never runs
            // reports false.
            Saved = false;
            bool isInsert = false;

            string tQueryString;
            
            SqlCommand tCommand;
            // The connection is created now but opened only after the command text is complete, so
            // the early return below never opens it.
            SqlConnection tConnection = MelvaDex.Utils.newConnection();

            bool updAvail;

            try
            {
                // Compares every property with the snapshot taken after the last successful save.
                // If nothing has changed, the method counts it as success and does no database
                // work, no notification and no follow-up saves.
                bool tClassesEqual = SdlCache.ClassPropertiesEqual(this, OriginalClass);

                if( tClassesEqual )
                {
                    return true;
                }

                // The 24-hour flag is reloaded from the product before the SQL is built. Any value
                // set on the object is overwritten, and this fresh value both goes into the row
                // and picks the availability branch further down.
                mIs24Hours = SdhProducts.Is24Hours ( mProductID );

                // Worked out before any SQL runs and before a new ID is assigned. The result is
                // used only after a successful write, to decide whether SRSInterface.AddAvail is
                // called.
                updAvail = UpdateAvailability && willChangeAvailability ( tOldResID );
                
                DateTime tFullDate;

                // The insert path is taken when forced or when the reservation has no positive ID.
                // For example, ID 0 gets the next value from the SdReservations sequence, while a
                // forced insert with ID 750 keeps 750.
                if( forceInsert || mReservationID <= 0 )
                {
                    isInsert = true;

                    // Under forceInsert the ID is left as the caller set it, so it must already be
                    // unique in the table.
                    if( !forceInsert )
                    {
                        mReservationID = SdlSequence.GetNextValue ( "SdReservations" );
                    }

                    // A conference booking that is not yet linked to a conference reservation
                    // becomes its own conference parent, using the ID just assigned.
                    if( mIsConference && mConfResID <= 0 )
                    {
                        mConfResID = mReservationID;
                    }

                    // When the venue's forex date is later than arrival, the rate is refreshed.
                    // For example, a forex date of the 10th and an arrival on the 8th takes the
                    // alternative currency's current rate, or 0 if there is none, stamped with
                    // created. Otherwise the rate already on the object is inserted as it is.
                    tFullDate = SdlCache.ActiveVenue.GetForexDate();
                    if( tFullDate.Date > DateArrival.Date )
                    {
                        SdhCurrency tAltCurr = null;
                        tAltCurr = SdlCache.GetAltCurrency ();
                        if ( tAltCurr != null )
                        {
                            mCurrencyRate = tAltCurr.ExchangeRate;
                            mCurrencyDateTime = created;
                        }
                        else
                        {
                            mCurrencyRate = 0.0M;
                            mCurrencyDateTime = created;
                        }
                    }

                    if( mIsAutoCancel )
                    {
                        // DateTime.MaxValue marks an auto-cancel date that is not yet set, so a
                        // date set by the caller is kept. The date is worked out only on inserts.
                        if( AutoCancelDate == DateTime.MaxValue )
                        {
                            AutoCancelReservations tAutoCancel = AutoCancelReservations.StaticLoad ();
                            // With 3 cancel days, counting by created date turns a creation on the
                            // 1st into the 4th. Counting from arrival turns an arrival on the 10th
                            // into the 7th.
                            AutoCancelDate = tAutoCancel.ByCreatedDate ? mDateCreated.AddDays ( tAutoCancel.CancelDays ) : mDateArrival.AddDays ( -tAutoCancel.CancelDays );
                        }
                    }
                    
                    // The column list and the VALUES list must stay in exactly the same order. IDs
                    // go through SQLSetIdStr, flags through SQLBoolean, and text through
                    // Tables.SQLString with its table and column names. Every @name placeholder
                    // needs a matching parameter added below, or the command fails when it runs.
                    tQueryString = "INSERT INTO SdReservations (" +
                            "ReservationID,ReservationTypeID,ReservationReasonID,ConferenceTypeID,VenueID,ContactID,Other_AccountID,Agent_AccountID,Agent2_AccountID," +
                            "Group_ReservationID,Account_ContactID,Payment_ContactID,UserID,Responsible_UserID,ProductID,ReferalID,RateNameID,ReservationStatusID,Conf_ReservationID," +
                            "DateCreated,DateArrival,DateDepart," +
                            "DepositAmount,DepositPercentage,Adults,Child1,Child2,Child3," +
                            "SpecialColor,TempStorage,ColForeR,ColForeG,ColForeB,ColBackR,ColBackG,ColBackB," +
                            "WebGUIDno,WebGroupGUIDno,WebResNumber,Attention,Voucher,UserField1,UserField3,GroupName,VATRegNo,ETA,ETD,Remarks,StartTime,EndTime," +
                            "IsActive,IsConference,IsConfRoom,Is24Hours,NoMove,NoShow,AcceptPrice,CommissionRecalc,AgentAsked,GuestPays,IsConverted,IsTentative,IgnoreAuto,CommRecalc," +
                            "HoldExpire,CancelDate,CancelReason,Cancel_UserID,MarketCategoryID,ReservationText3ID,DepositDate,ConfDepositDate," +
                            "ConfPaymentdate,ConfDepositAmount,ConfPaymentAmount,ConfDepositPercentage,ConfPaymentPercentage,IntChecked,DepositRecalc," +
                            "ChargeMaster,DisableMovingRooms,DisableADdates,CRSFolio,InternationalGroundHandler,LocalGroundHandler," +
                            "PricePerdayChild1,PricePerdayChild2,PricePerdayChild3,PricePerdayExtraAdult,PricePerdaySingle,PricePerdayUnit,AccomodationTotal,CRS_GroupID," +
                            "CRS_MustCancell,AutomateGroupCharges,PricePerDaySharing,CreatedBy,ChannelID,NoChargeChild1,NoChargeChild2," +
                            "NoChargeChild3,NoChargeSingleAdult,NoChargeSharingAdult,NoChargeExtraAdult,NoChargeUnitPrice,DisableCancelRooms,DisableSplitRooms," +
                            "DisableRemoveFromGroup,POSBlock,CustomRateID,RateTotal," +
                            "IntTourOperatorID,FromVenueID," +
                            "OnlineCommissionPerc,OnlineCommissionAmount,OnlineDepositTotal,OnlineCommissionDeducted,FromOwnWebsite," +
                            "SurveyManualControl,CustomDeposit,ForceLongStayRule,ExcludeCommission,CurrencyRate,CurrencyDateTime,Split_ReservationID," +
                            "KeyCardCreated,ExcludeLocalPricePDF,AutoCancelDate,IsAutoCancel,HasVirtualCardPayment" +
                            ") VALUES (" +
                            
                            MelvaDex.Utils.SQLSetIdStr(mReservationID) + "," + MelvaDex.Utils.SQLSetIdStr(mResTypeID) + "," + MelvaDex.Utils.SQLSetIdStr(mResReasonID) + "," + MelvaDex.Utils.SQLSetIdStr(mConferenceTypeID) + "," + MelvaDex.Utils.SQLSetIdStr(mVenueID) + "," + 
                            MelvaDex.Utils.SQLSetIdStr(mContactID) + "," + MelvaDex.Utils.SQLSetIdStr(mOtherAccID) + "," + MelvaDex.Utils.SQLSetIdStr(mAgentID) + "," + MelvaDex.Utils.SQLSetIdStr(mAgentID2) + "," + 
                            MelvaDex.Utils.SQLSetIdStr(mGroupResID) + "," + MelvaDex.Utils.SQLSetIdStr(mBookedByContactID) + "," + MelvaDex.Utils.SQLSetIdStr(mPaymentContactID) + "," + 
                            MelvaDex.Utils.SQLSetIdStr(mUserID) + "," + MelvaDex.Utils.SQLSetIdStr(mResponsibleUserID) + "," + MelvaDex.Utils.SQLSetIdStr(mProductID) + "," + MelvaDex.Utils.SQLSetIdStr(mReferalID) + "," + MelvaDex.Utils.SQLSetIdStr(mRateNameID) + "," + 
                            MelvaDex.Utils.SQLSetIdStr(mReservationStatusID) + "," +
                            MelvaDex.Utils.SQLSetIdStr(mConfResID) + "," +
                            
                            "@DateCreated,@DateArrival,@DateDepart,"+
                
                            mDepositAmount.ToString("0.00") + "," + mDepositPercentage.ToString() + "," + mAdults.ToString() + "," + mChild1.ToString() + "," + mChild2.ToString() + "," + mChild3.ToString() + "," + 
                            MelvaDex.Utils.SQLBoolean(mIsSpecialColor) + "," + MelvaDex.Utils.SQLBoolean(mIsTempStorage) + "," + 
                            mColorForeR.ToString() + "," + mColorForeG.ToString() + "," + mColorForeB.ToString() + "," + mColorBackR.ToString() + "," + mColorBackG.ToString() + "," + mColorBackB.ToString() + "," +
                            "'" + mWebGUID.ToString() + "','" + mWebGroupGUID.ToString() + "'," +
                                        Tables.SQLString ( "SdReservations", "WebResNumber", mWebResNumber, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "Attention", mAttention, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "Voucher", mVoucher, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "UserField1", mUserText1, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "UserField3", mUserText3, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "GroupName", mGroupName, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "VATRegNo", mVATRegNo, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "ETA", mETA, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "ETD", mETD, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "Remarks", mRemarks.Replace ( "\r", "" ), true ) + "," +
                                        Tables.SQLString ( "SdReservations", "StartTime", mStartTime, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "EndTime", mEndTime, true ) + "," +
                                        MelvaDex.Utils.SQLBoolean(mIsActive) + "," + MelvaDex.Utils.SQLBoolean(mIsConference) + "," + MelvaDex.Utils.SQLBoolean(mIsConfRoom) + "," + 
                                        MelvaDex.Utils.SQLBoolean(mIs24Hours) + "," + MelvaDex.Utils.SQLBoolean(mNoMove) + "," + MelvaDex.Utils.SQLBoolean(mNoShow) + ","+ 
                                        MelvaDex.Utils.SQLBoolean(mAcceptPrice) + "," + MelvaDex.Utils.SQLBoolean(mCommissionRecalc) + "," + 
                                        MelvaDex.Utils.SQLBoolean(mAgentAsked) + "," + MelvaDex.Utils.SQLBoolean(mGuestPays) + "," + MelvaDex.Utils.SQLBoolean(mIsConverted) + "," + 
                                        MelvaDex.Utils.SQLBoolean(mIsTentative) + "," + MelvaDex.Utils.SQLBoolean(mIgnoreAuto) + "," + MelvaDex.Utils.SQLBoolean(mCommRecalc) + "," +
                                        "@HoldExpire,"+
                                        "@CancelDate," +
                                        Tables.SQLString ( "SdReservations", "CancelReason", mCancelReason, true ) + "," +
                                        MelvaDex.Utils.SQLSetIdStr(mCancelByUserID) + "," + MelvaDex.Utils.SQLSetIdStr(mMarketCatID)+ "," + MelvaDex.Utils.SQLSetIdStr(mReservationText3ID) + "," + 
                                        "@DepositDate," +
                                        "@ConfDepositDate," +
                                        "@ConfPaymentDate," +
                                        mConfDepositAmount.ToString("0.00") + "," + mConfPaymentAmount.ToString("0.00") + "," + mConfDepositPercentage.ToString() + "," +
                                        mConfPaymentPercentage.ToString() + "," + MelvaDex.Utils.SQLBoolean(mIntChecked) + "," + MelvaDex.Utils.SQLBoolean(mDepositRecalc) + "," + MelvaDex.Utils.SQLBoolean(mChargeMaster) + "," +
                                        MelvaDex.Utils.SQLBoolean(mDisableMovingRooms) + "," +
                                        MelvaDex.Utils.SQLBoolean(mDisableDates) + "," +
                                        MelvaDex.Utils.SQLSetIdStr(mCRSFolio) + "," +
                                        Tables.SQLString ( "SdReservations", "InternationalGroundHandler", mInternationalGroundHandler, true ) + "," +
                                        Tables.SQLString ( "SdReservations", "LocalGroundHandler", mLocalGroundHandler, true ) + "," +
                                        mPricePerDayChild1.ToString() + "," + mPricePerDayChild2.ToString() + "," + mPricePerDayChild3.ToString() + "," + 
                                        mPricePerDayExtraAdult.ToString() + "," + mPricePerDaySingle.ToString() + "," + mPricePerDayUnit.ToString() + "," + 
                                        mAccommodationTotal.ToString() + "," + mCRS_GroupID.ToString() + "," + 
                                        MelvaDex.Utils.SQLBoolean(mCRS_MustCancelBooking) + "," + MelvaDex.Utils.SQLBoolean(mAutomateGroupCharges) + "," + mPricePerDaySharing.ToString() + "," + 
                                        Tables.SQLString ( "SdReservations", "CreatedBy", mCreatedBy, true ) + "," + MelvaDex.Utils.SQLSetIdStr(mChannelID) + "," +
                                        MelvaDex.Utils.SQLBoolean ( mNoChargeChild1 ) + "," + MelvaDex.Utils.SQLBoolean ( mNoChargeChild2 ) + "," + MelvaDex.Utils.SQLBoolean ( mNoChargeChild3 ) + "," + MelvaDex.Utils.SQLBoolean ( mNoChargeSingleAdult ) + "," +
                                        MelvaDex.Utils.SQLBoolean ( mNoChargeSharingAdult ) + "," + MelvaDex.Utils.SQLBoolean ( mNoChargeExtraAdult ) + "," + MelvaDex.Utils.SQLBoolean ( mNoChargeUnitPrice ) + "," +
                                        MelvaDex.Utils.SQLBoolean ( mDisableCancelRooms ) + "," + MelvaDex.Utils.SQLBoolean ( mDisableSplitRooms ) + "," + MelvaDex.Utils.SQLBoolean ( mDisableRemoveFromGroup ) + "," +
                                        MelvaDex.Utils.SQLBoolean ( mPOSBlock ) + "," + MelvaDex.Utils.SQLSetIdStr ( mCustomRateID ) + "," + mRateTotal.ToString() + "," +
                                        MelvaDex.Utils.SQLSetIdStr ( mIntTourOperatorID ) + "," + MelvaDex.Utils.SQLSetIdStr ( mFromVenueID ) + "," +
                                        mOnlineCommissionPerc.ToString() + "," + mOnlineCommissionAmount.ToString ( "0.00" ) + "," + mOnlineDepositTotal.ToString ( "0.00" ) + "," +
                                        MelvaDex.Utils.SQLBoolean ( mOnlineCommissionDeducted ) + "," + MelvaDex.Utils.SQLBoolean ( mFromOwnWebsite ) + "," +
                                        MelvaDex.Utils.SQLBoolean ( mSurveyManualControl ) + "," + MelvaDex.Utils.SQLBoolean ( mCustomDeposit ) + "," +
                                        MelvaDex.Utils.SQLBoolean ( mForceLongStayRule ) + "," + MelvaDex.Utils.SQLBoolean ( mExcludeCommission ) + "," +
                                        "@CurrencyRate," + "@CurrencyDateTime," + MelvaDex.Utils.SQLSetIdStr ( mSplit_ReservationID ) + "," + MelvaDex.Utils.SQLBoolean(KeyCardCreated) + "," + MelvaDex.Utils.SQLBoolean(ExcludeLocalPricePDF) + "," +
                                        "@AutoCancelDate," + MelvaDex.Utils.SQLBoolean(IsAutoCancel) + "," +
                                        MelvaDex.Utils.SQLBoolean(HasVirtualCardPayment) +
                                        ")";
                }
                else
                {
                    // The UPDATE sets the same columns except ReservationID and DateCreated, so
                    // the creation date written on insert is never changed here. It targets the
                    // row by the current ID. A column added to the INSERT must be added here too,
                    // or edits to it will not persist.
                    tQueryString = "UPDATE SdReservations SET " +
                        "ReservationTypeID=" + MelvaDex.Utils.SQLSetIdStr(mResTypeID) + ",ReservationReasonID=" + MelvaDex.Utils.SQLSetIdStr(mResReasonID) + ",ConferenceTypeID=" + MelvaDex.Utils.SQLSetIdStr(mConferenceTypeID) + ",VenueID=" + MelvaDex.Utils.SQLSetIdStr(mVenueID) + ",ContactID=" +
                        MelvaDex.Utils.SQLSetIdStr(mContactID) + ",Other_AccountID=" + MelvaDex.Utils.SQLSetIdStr(mOtherAccID) + ",Agent_AccountID=" + MelvaDex.Utils.SQLSetIdStr(mAgentID) + ",Agent2_AccountID=" +
                        MelvaDex.Utils.SQLSetIdStr(mAgentID2) + ",Group_ReservationID=" + MelvaDex.Utils.SQLSetIdStr(mGroupResID) + ",Account_ContactID=" + MelvaDex.Utils.SQLSetIdStr(mBookedByContactID) + ",Payment_ContactID=" +
                        MelvaDex.Utils.SQLSetIdStr(mPaymentContactID) + ",UserID=" + MelvaDex.Utils.SQLSetIdStr(mUserID) + ",Responsible_UserID=" + MelvaDex.Utils.SQLSetIdStr(mResponsibleUserID) + ",ProductID=" + MelvaDex.Utils.SQLSetIdStr(mProductID) + "," +
                        "ReferalID=" + MelvaDex.Utils.SQLSetIdStr(mReferalID) + ",RateNameID=" + MelvaDex.Utils.SQLSetIdStr(mRateNameID) + ",ReservationStatusID=" + MelvaDex.Utils.SQLSetIdStr(mReservationStatusID) + ",Conf_ReservationID=" +
                        MelvaDex.Utils.SQLSetIdStr(mConfResID) + "," +
                        "DateArrival=@DateArrival,DateDepart=@DateDepart," +
                        "DepositAmount=" + mDepositAmount.ToString() + ",DepositPercentage=" + mDepositPercentage.ToString() + ",Adults=" + mAdults.ToString() + ",Child1=" + mChild1.ToString() + ",Child2=" + mChild2.ToString() + ",Child3=" + mChild3.ToString() + "," +
                        "SpecialColor=" + MelvaDex.Utils.SQLBoolean(mIsSpecialColor) + ",TempStorage=" + MelvaDex.Utils.SQLBoolean(mIsTempStorage) + ",ColForeR=" + mColorForeR.ToString() + ",ColForeG=" + mColorForeG.ToString() + "," +
                        "ColForeB=" + mColorForeB.ToString() + ",ColBackR=" + mColorBackR.ToString() + ",ColBackG=" + mColorBackG.ToString() + ",ColBackB=" + mColorBackB.ToString() + ","+ 
                        "GroupName=" +  Tables.SQLString ( "SdReservations", "GroupName", mGroupName, true ) + "," +
                        "VATRegNo=" + Tables.SQLString ( "SdReservations", "VATRegNo", mVATRegNo, true ) + "," +
                        "WebGUIDno='" + mWebGUID.ToString() + "',WebGroupGUIDno='" + mWebGroupGUID.ToString() + "',WebResNumber=" + Tables.SQLString ( "SdReservations", "WebResNumber", mWebResNumber, true ) + "," +
                        "Attention=" + Tables.SQLString ( "SdReservations", "Attention", mAttention, true ) + ",Voucher=" + Tables.SQLString ( "SdReservations", "Voucher", mVoucher, true ) + "," +
                        "UserField1=" + Tables.SQLString ( "SdReservations", "UserField1", mUserText1, true ) + ",UserField3=" + Tables.SQLString ( "SdReservations", "UserField3", mUserText3, true ) + "," +
                        "ETA=" + Tables.SQLString ( "SdReservations", "ETA", mETA, true ) + ",ETD=" + Tables.SQLString ( "SdReservations", "ETD", mETD, true ) + ",Remarks=" + Tables.SQLString ( "SdReservations", "Remarks", mRemarks, true ) + ","+
                        "StartTime=" + Tables.SQLString ( "SdReservations", "StartTime", mStartTime, true ) + ",EndTime=" + Tables.SQLString ( "SdReservations", "EndTime", mEndTime, true ) + ","+
                        "IsActive=" + MelvaDex.Utils.SQLBoolean(mIsActive) + ","+
                        "IsConference=" + MelvaDex.Utils.SQLBoolean(mIsConference) + ",IsConfRoom=" + MelvaDex.Utils.SQLBoolean(mIsConfRoom) + "," +
                        "IsTentative=" + MelvaDex.Utils.SQLBoolean(mIsTentative) + ",CommRecalc=" + MelvaDex.Utils.SQLBoolean(mCommRecalc)+ "," +
                        "Is24Hours=" + MelvaDex.Utils.SQLBoolean(mIs24Hours) + "," +
                        "NoMove=" + MelvaDex.Utils.SQLBoolean(mNoMove) + ",NoShow=" + MelvaDex.Utils.SQLBoolean(mNoShow) + ",AcceptPrice=" + MelvaDex.Utils.SQLBoolean(mAcceptPrice) + "," +
                        "CommissionRecalc=" + MelvaDex.Utils.SQLBoolean(mCommissionRecalc) + ",AgentAsked=" + MelvaDex.Utils.SQLBoolean(mAgentAsked) + ",GuestPays=" + MelvaDex.Utils.SQLBoolean(mGuestPays) + "," +
                        "IsConverted=" + MelvaDex.Utils.SQLBoolean(mIsConverted) + "," +
                        "IgnoreAuto=" + MelvaDex.Utils.SQLBoolean(mIgnoreAuto) + ","+
                        "HoldExpire=" + 
                            "@HoldExpire,"+
                        "CancelDate=@CancelDate,"+
                        "CancelReason=" + Tables.SQLString ( "SdReservations", "CancelReason", mCancelReason, true ) + ",Cancel_UserID=" + MelvaDex.Utils.SQLSetIdStr(mCancelByUserID) + "," +
                        "MarketCategoryID=" + MelvaDex.Utils.SQLSetIdStr(mMarketCatID) + ",ReservationText3ID=" + MelvaDex.Utils.SQLSetIdStr(mReservationText3ID) + ","+
                        "DepositDate=@DepositDate," + 
                        "ConfDepositDate=@ConfDepositDate," + 
                        "ConfPaymentdate=@ConfPaymentDate," + 
                        "ConfDepositAmount=" + mConfDepositAmount.ToString() + ",ConfPaymentAmount=" + mConfPaymentAmount.ToString() + ",ConfDepositPercentage=" + mConfDepositPercentage.ToString() + "," +
                        "ConfPaymentPercentage=" + mConfPaymentPercentage.ToString() + ",IntChecked=" + MelvaDex.Utils.SQLBoolean(mIntChecked) + ",DepositRecalc=" + MelvaDex.Utils.SQLBoolean(mDepositRecalc) + "," +
                        "ChargeMaster=" + MelvaDex.Utils.SQLBoolean(mChargeMaster) + ",DisableMovingRooms=" + MelvaDex.Utils.SQLBoolean(DisableMovingRooms) + ",DisableADdates=" + MelvaDex.Utils.SQLBoolean(DisableDates) + "," +
                        "CRSFolio=" + MelvaDex.Utils.SQLSetIdStr(mCRSFolio) + "," + 
                        "InternationalGroundHandler =" + Tables.SQLString ( "SdReservations", "InternationalGroundHandler", mInternationalGroundHandler, true ) + ",LocalGroundHandler =" + Tables.SQLString ( "SdReservations", "LocalGroundHandler", mLocalGroundHandler, true ) + "," +
                        "PricePerdayChild1 =" + mPricePerDayChild1.ToString() + ",PricePerdayChild2 =" + mPricePerDayChild2.ToString() + ",PricePerdayChild3 =" + mPricePerDayChild3.ToString() + "," +
                        "PricePerdayExtraAdult =" + mPricePerDayExtraAdult.ToString() + ",PricePerdaySingle =" + mPricePerDaySingle.ToString() + ",PricePerdayUnit =" + mPricePerDayUnit.ToString() + "," +
                        "AccomodationTotal =" + mAccommodationTotal.ToString() + ",CRS_GroupID=" + mCRS_GroupID.ToString() + ",CRS_MustCancell=" + MelvaDex.Utils.SQLBoolean(mCRS_MustCancelBooking) + ",AutomateGroupCharges=" + MelvaDex.Utils.SQLBoolean(mAutomateGroupCharges) + "," +
                        "PricePerDaySharing=" + mPricePerDaySharing.ToString() + ",CreatedBy=" + Tables.SQLString ( "SdReservations", "CreatedBy", mCreatedBy, true ) + ",ChannelID=" + MelvaDex.Utils.SQLSetIdStr(mChannelID) + ","+
                        "NoChargeChild1=" + MelvaDex.Utils.SQLBoolean(mNoChargeChild1) + ",NoChargeChild2=" + MelvaDex.Utils.SQLBoolean(mNoChargeChild2) + ",NoChargeChild3=" + MelvaDex.Utils.SQLBoolean(mNoChargeChild3) + "," +
                        "NoChargeSingleAdult=" + MelvaDex.Utils.SQLBoolean(mNoChargeSingleAdult) + ",NoChargeSharingAdult=" + MelvaDex.Utils.SQLBoolean(mNoChargeSharingAdult) + ",NoChargeExtraAdult=" + MelvaDex.Utils.SQLBoolean(mNoChargeExtraAdult) + "," +
                        "NoChargeUnitPrice=" + MelvaDex.Utils.SQLBoolean(mNoChargeUnitPrice) + ",DisableCancelRooms=" + MelvaDex.Utils.SQLBoolean(mDisableCancelRooms) + ",DisableSplitRooms=" + MelvaDex.Utils.SQLBoolean(mDisableSplitRooms) + "," +
                        "DisableRemoveFromGroup=" + MelvaDex.Utils.SQLBoolean(mDisableRemoveFromGroup) + ",POSBlock=" + MelvaDex.Utils.SQLBoolean(mPOSBlock) + ",CustomRateID=" + MelvaDex.Utils.SQLSetIdStr(mCustomRateID) + "," +
                        "RateTotal=" + mRateTotal.ToString() + "," +
                        "IntTourOperatorID=" + MelvaDex.Utils.SQLSetIdStr(mIntTourOperatorID) + ",FromVenueID=" + MelvaDex.Utils.SQLSetIdStr(mFromVenueID) +","+

                        "OnlineCommissionPerc="+mOnlineCommissionPerc.ToString() + ","+
                        "OnlineCommissionAmount="+mOnlineCommissionAmount.ToString ( "0.00" ) + ","+
                        "OnlineDepositTotal="+mOnlineDepositTotal.ToString ( "0.00" ) + ","+
                        "OnlineCommissionDeducted="+MelvaDex.Utils.SQLBoolean(mOnlineCommissionDeducted) + ","+
                        "FromOwnWebsite="+MelvaDex.Utils.SQLBoolean(mFromOwnWebsite) + "," +
                        "SurveyManualControl=" + MelvaDex.Utils.SQLBoolean(mSurveyManualControl) + ",CustomDeposit=" + MelvaDex.Utils.SQLBoolean(mCustomDeposit) + ","+
                        "ForceLongStayRule=" + MelvaDex.Utils.SQLBoolean(mForceLongStayRule) + ",ExcludeCommission=" + MelvaDex.Utils.SQLBoolean(mExcludeCommission) + "," +
                        "CurrencyRate=@CurrencyRate,CurrencyDateTime=@CurrencyDateTime,Split_ReservationID=" + MelvaDex.Utils.SQLSetIdStr(mSplit_ReservationID) + ","+
                        "KeyCardCreated=" + MelvaDex.Utils.SQLBoolean(KeyCardCreated) + ",ExcludeLocalPricePDF=" + MelvaDex.Utils.SQLBoolean(ExcludeLocalPricePDF) + "," +
                        "AutoCancelDate=@AutoCancelDate," +
                        "IsAutoCancel=" + MelvaDex.Utils.SQLBoolean(IsAutoCancel) + ",HasVirtualCardPayment=" + MelvaDex.Utils.SQLBoolean(HasVirtualCardPayment) +
                        " WHERE ReservationID=" + mReservationID.ToString();
                }

                // Opened only now, so anything that throws while the SQL is built still reaches
                // the catch, and its Close call is harmless on a connection that was never opened.
                tConnection.Open ();
                tCommand = new SqlCommand ( tQueryString, tConnection );

                // @DateCreated appears only in the INSERT text, so it is added only for inserts.
                // mDateCreated is updated at the same time to match the stored value.
                if ( isInsert )
                {
                    mDateCreated = created;
                    tCommand.Parameters.Add ( "@DateCreated", SqlDbType.DateTime ).Value = created;
                }

                // Arrival and departure are stored as dates only. Any time of day on the fields is
                // dropped in the database, though not on the object.
                tCommand.Parameters.Add ( "@DateArrival", SqlDbType.DateTime ).Value = mDateArrival.Date;
                tCommand.Parameters.Add ( "@DateDepart", SqlDbType.DateTime ).Value = mDateDeparture.Date;

                // DateTime.MaxValue means no hold is set and is stored as NULL. Any other value,
                // time included, is written as it is.
                if( mHoldExpire == DateTime.MaxValue )
                {
                    tCommand.Parameters.Add ( "@HoldExpire", SqlDbType.DateTime ).Value = DBNull.Value;
                }
                else
                {
                    tCommand.Parameters.Add ( "@HoldExpire", SqlDbType.DateTime ).Value = mHoldExpire;
                }

                // A deposit date after arrival is capped at arrival before it is written, so the
                // stored row, the in-memory copy and the snapshot agree.
                if ( mConfDepositDate.Date > mDateArrival )
                {
                    mConfDepositDate = mDateArrival;
                }

                if( mDepositDate.Date > mDateArrival )
                {
                    mDepositDate = mDateArrival;
                }

                // Cancel, deposit and conference payment dates are stored without their time. The
                // auto-cancel date and currency timestamp are written exactly as held, with no
                // MaxValue-to-NULL mapping.
                tCommand.Parameters.Add ( "@CancelDate", SqlDbType.DateTime ).Value = mCancelDate.Date;
                tCommand.Parameters.Add ( "@DepositDate", SqlDbType.DateTime ).Value = mDepositDate.Date;
                tCommand.Parameters.Add ( "@ConfDepositDate", SqlDbType.DateTime ).Value = mConfDepositDate.Date;
                tCommand.Parameters.Add ( "@ConfPaymentDate", SqlDbType.DateTime ).Value = mConfPaymentDate.Date;

                tCommand.Parameters.Add ( "@CurrencyRate", SqlDbType.Decimal ).Value = mCurrencyRate;
                tCommand.Parameters.Add ( "@CurrencyDateTime", SqlDbType.DateTime ).Value = mCurrencyDateTime;
                tCommand.Parameters.Add ( "@AutoCancelDate", SqlDbType.DateTime ).Value = AutoCancelDate;

                // With no active venue, none of the branches runs, nothing is written, and Saved
                // stays false. The connection is still opened and closed.
                if ( SdlCache.ActiveVenue != null )
                {
                    // Only the no-show and temporary-storage paths write without a check. Every
                    // other path writes only if CountReservationsOnProduct returns zero or less. A
                    // non-zero count leaves Saved false and the method returns false without an
                    // exception.
                    if ( mNoShow )
                    {
                        // For No Show Reservations there is no need to check Venue availability....
                        Saved = tCommand.ExecuteNonQuery() == 1;
                    }
                    else if( mIs24Hours )
                    {
                        // Within 24-hour products, temporary storage bypasses the availability
                        // count entirely.
                        if ( mIsTempStorage )
                        {
                            // For Temp Storages (Conference Packages) there is no need to check Venue availability....
                            Saved = tCommand.ExecuteNonQuery() == 1;
                        }
                        else
                        {
                            // The 24-hour check uses the ETA and ETD strings as the time window,
                            // together with the product and this reservation's own ID.
                            if ( SdlCache.ActiveVenue.CountReservationsOnProduct ( mDateArrival, mDateDeparture, mETA, mETD, mProductID, mReservationID ) <= 0 )
                            {
                                // Venue is ok, commit and save....
                                Saved = tCommand.ExecuteNonQuery() == 1;
                            }
                        }                    
                    }
                    else
                    {
                        // The start time comes from the StartTime property and the end time from
                        // the mEndTime field. Both are strings converted only for conference
                        // rooms.
                        string tStartTime = StartTime;
                        string tEndTime = mEndTime;

                        // For conference rooms the window is narrowed by one second at each end
                        // before counting. For example, 08:00:00 to 12:00:00 becomes 08:00:01 to
                        // 11:59:59, and an end of 00:00:00 becomes 23:59:59. A time string
                        // Convert.ToDateTime cannot parse throws and is wrapped by the catch
                        // below.
                        if( IsConfRoom )
                        {
                            tFullDate = Convert.ToDateTime ( tStartTime );
                            tFullDate = tFullDate.AddSeconds ( 1.0 );
                            tStartTime = tFullDate.TimeOfDay.ToString ();

                            tFullDate = Convert.ToDateTime ( tEndTime );
                            tFullDate = tFullDate.AddSeconds ( -1.0 );
                            tEndTime = tFullDate.TimeOfDay.ToString ();
                        }

                        if ( SdlCache.ActiveVenue.CountReservationsOnProduct ( mDateArrival, mDateDeparture, tStartTime, tEndTime, mProductID, mReservationID ) <= 0 )
                        {
                            // Venue is ok, commit and save....
                            Saved = tCommand.ExecuteNonQuery() == 1;
                        }
                    }
                }

                // Closed before the follow-up steps, so none of them runs on this connection.
                tConnection.Close ();

                if( Saved )
                {
                    // Listeners hear about the product only after a successful write. The flag is
                    // true for every status ID except 2.
                    if( evBlockRoomTell != null )
                    {
                        try
                        {
                            evBlockRoomTell ( mProductID, mReservationStatusID != 2 );
                        }
                        catch
                        {
                            // Nothing, sync lost - check out in use and under maintenance in all windows
                        }
                    }

                    // Uses the current ID, which for an insert is the newly assigned one, not the
                    // ID captured at the start.
                    if( updAvail )
                    {
                        SRSInterface.AddAvail ( mReservationID );
                    }

                    // Contacts and rates are saved only after the reservation row exists, and only
                    // when it was written. A failure in either is caught below and rethrown, while
                    // the reservation row already written stays in the table because no
                    // transaction wraps these steps.
                    saveReservationContacts ( pActiveUserID );
                    saveReservationRates ();

                    OriginalClass = (SdhReservation)this.MemberwiseClone();
                }

                // Called after every pass that reaches this point, whether or not a row was
                // written. It is skipped on the early unchanged return and when an exception is
                // thrown.
                MelvaDex.Utils.AppsBookingsChanged ( mVenueID );
            }
            catch ( Exception tE )
            {
                // Every failure, from SQL building, availability checks or follow-up saves,
                // becomes one exception with the original kept as the inner exception.
                tConnection.Close();
                throw new Exception ( "Could not save reservation", tE );
            }

            // True only when ExecuteNonQuery reported exactly one affected row. A match on zero or
            // several rows returns false.
            return Saved;
        }


        /// <summary>
        /// Builds and saves one reservation per selected room, then automates charges where the
        /// venue requires it. Returns the ID of the first reservation that saved, which also serves
        /// as the group folio, or -1 if none saved.
        /// </summary>
        public static int CreateNewReservation ( Structs.NewReservationWizardDetails pResDetails, int pMasterProductID, string pActiveTerminalID )
        {
            // Both stay at -1 until the first successful save. After that they hold its ID for the
            // rest of the loop.
            int tGroupResID = -1;
            int tGroupFolioID = -1;

            // Starts true and becomes false permanently after any failed save. It is never set
            // back to true.
            bool tSaved = true;
            
            SdhReservation tReservation = null;

            // Ordering by the boolean descending puts rooms whose product equals the master first,
            // because true sorts after false, and the ordering keeps the rest in their original
            // order. For example, rooms A, M, B with master M are processed as M, A, B, so the
            // master room's reservation becomes the group folio.
            foreach ( Structs.SelectedRoomsDetails tRoomResDetails in pResDetails.SelectedRooms.OrderByDescending ( ro => ( ro.ProductID == pMasterProductID ) ).ToList() )
            {
                tReservation = new SdhReservation ();
                // Each room gets a new reservation object with its own contact list holding one
                // contact built from the wizard's contact ID.
                tReservation.Contacts = new List<SdlContact> ();

                SdlContact tContact = new SdlContact ( pResDetails.ContactID );

                tReservation.ProductID = tRoomResDetails.ProductID;
                tReservation.DateArrival = pResDetails.StartDate;
                tReservation.DateDeparture = pResDetails.EndDate;

                // Convert.ToInt16 throws OverflowException for guest counts outside the Int16
                // range.
                tReservation.Adults = Convert.ToInt16 ( tRoomResDetails.Adults );
                tReservation.Child1 = Convert.ToInt16 ( tRoomResDetails.Child1 );
                tReservation.Child2 = Convert.ToInt16 ( tRoomResDetails.Child2 );
                tReservation.Child3 = Convert.ToInt16 ( tRoomResDetails.Child3 );

                // Accommodation products take the venue's standard arrival and departure times.
                // Any other product takes the venue's CMS times. Both ETA/ETD and Start/EndTime
                // are set from the same pair.
                if ( SdlCache.IsAccommodation ( tRoomResDetails.ProductID ) )
                {
                    tReservation.ETA = SdlCache.ActiveVenue.TimeArrive;
                    tReservation.ETD = SdlCache.ActiveVenue.TimeDepart;
                    tReservation.StartTime = SdlCache.ActiveVenue.TimeArrive;
                    tReservation.EndTime = SdlCache.ActiveVenue.TimeDepart;
                }
                else
                {
                    tReservation.ETA = SdlCache.ActiveVenue.CMSTimeArrive;
                    tReservation.ETD = SdlCache.ActiveVenue.CMSTimeDepart;
                    tReservation.StartTime = SdlCache.ActiveVenue.CMSTimeArrive;
                    tReservation.EndTime = SdlCache.ActiveVenue.CMSTimeDepart;
                }
                // Set to true here, but doSave reloads this flag from the product before writing.
                tReservation.Is24Hours = true;
                tReservation.GroupName = pResDetails.GroupName;
                tReservation.AgentAsked = true;
                // The wizard's account fills both the other-account and agent fields.
                tReservation.OtherAccID = pResDetails.Account.mAccountID;
                tReservation.UserID = pResDetails.ActiveUserID;
                tReservation.AgentID = pResDetails.Account.mAccountID;

                // A custom rate stores RateNameID 1 alongside the custom rate ID. Without one, the
                // custom rate ID is -1 and the wizard's rate name is used.
                if ( pResDetails.CustomRateNameID > 0 )
                {
                    tReservation.RateNameID = 1;
                    tReservation.CustomRateID = pResDetails.CustomRateNameID;
                }
                else
                {
                    tReservation.CustomRateID = -1;
                    tReservation.RateNameID = pResDetails.RateNameID;
                }

                tReservation.ChargeMaster = pResDetails.ChargedMaster;
                // Every room's reservation starts with the same ID from the wizard details.
                tReservation.ReservationID = pResDetails.ReservationID;

                tReservation.Contacts.Add ( tContact );

                // With more than one room, each reservation is saved once here to get an ID before
                // its folio link is set, and saved again below with the link in place.
                if ( pResDetails.SelectedRooms.Count > 1 )
                {
                    // The contact is chosen again for every room, so without a single group
                    // contact a new contact named after the group is saved once per room.
                    if ( SdlCache.ActiveVenue.SingleGroupContact )
                    {
                        // Single Group Contact => ContactID = 1, otherwise a new contact named after the group
                        tContact.ContactID = 1;
                    }
                    else
                    {
                        tContact.ContactID = -1;
                        tContact.Lastname = pResDetails.GroupName;
                        tContact.Save ( pResDetails.ActiveUserID );
                    }

                    // The contact's ID after its own save, or 1 in the single-contact case,
                    // becomes the reservation's contact.
                    tReservation.ContactID = tContact.ContactID;

                    tReservation.Save ( pResDetails.ActiveUserID );

                    // The first room in the group points its folio at its own new ID. Later rooms
                    // point at the first saved room. For example, if the first room saves as 501
                    // and the second as 502, both get folio 501.
                    if ( tGroupResID > 0 )
                    {
                        tReservation.GroupReservationFolio = tGroupFolioID;
                    }
                    else
                    {
                        tReservation.GroupReservationFolio = tReservation.ReservationID;
                    }
                }
                else
                {
                    // A single-room booking keeps the wizard's contact directly and is saved only
                    // once, below.
                    tReservation.ContactID = pResDetails.ContactID;
                }

                // Only the first successful save sets the group IDs. Later successes leave them
                // unchanged, and a failure only clears tSaved.
                if ( tReservation.Save ( pResDetails.ActiveUserID ) )
                {
                    if ( tGroupResID <= 0 )
                    {
                        tGroupResID = tReservation.ReservationID;
                        tGroupFolioID = tReservation.ReservationID;
                    }
                }
                else
                {
                    tSaved = false;
                }

                // Charges are automated when every save so far has succeeded, or when at least one
                // earlier room was saved. This check runs again for every room.
                if ( tSaved || tGroupResID > 0 )
                {
                    //if there is a saved reservation => automate transactions
                    if ( SdlCache.ActiveVenue.AutomateTransactions ( tReservation ) == Enums.AutomateTransConsts.Always )
                    {
                        // The generator is tied to the terminal that created the booking.
                        SdhTransactionGenerate tTransactionGenerate = new SdhTransactionGenerate ( pActiveTerminalID );

                        if ( pResDetails.SelectedRooms.Count > 1 )
                        {

                            SdhTransactionGenerate tGroupTransActionGenerate = new SdhTransactionGenerate ();

                            // For multi-room bookings the whole group is charged through the group
                            // ID, using the current room's charge-master flag and arrival date.
                            // This happens on every room whose check passes, not once per group.
                            tTransactionGenerate.ChargeGroupReservations ( tGroupResID, tReservation.ChargeMaster, pResDetails.ActiveUserID, tReservation.DateArrival );
                        }
                        else
                        {
                            SdhTransactionGenerate tTransactionGenerateGroup = new SdhTransactionGenerate ();

                            // A single-room booking is charged directly with its own rate name and
                            // the wizard's user.
                            tTransactionGenerate.ChargeReservation ( tReservation, true, tReservation.RateNameID, pResDetails.ActiveUserID, false, false );
                        }
                    }
                }

            }

            // -1 means no room's reservation saved. Otherwise the caller gets the first saved ID,
            // which is also the group folio for multi-room bookings.
            if ( tGroupResID <= 0 )
            {
                return -1;
            }
            else
            {
                return tGroupResID;
            }
        }
    }
}
