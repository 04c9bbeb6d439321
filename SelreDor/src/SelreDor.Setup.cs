/*
 * Setup, quote and period-end operations of the SelreDor service, in the same shape as the
 * reservation ones: BypassCrossDomain first, then the work, with an ApplicationException turned
 * into a FaultException. The three Save methods call the passed object's own Save. SetWebChecked2
 * and SaveQuote add an activity-log entry only after their step succeeds. The day-end and
 * month-end methods pass their arguments to SdlMonthEnds.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    public partial class SelreDor {

        public bool SaveReservationType(ref SdlReservationType pResType) {
            try {
                BypassCrossDomain();
                // pResType is not reassigned here, and the bool is Save's own result; the two Save
                // methods below work the same way.
                return pResType.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public bool SaveReservationStatus(ref SdlReservationStatus pResStatus) {
            try {
                BypassCrossDomain();
                return pResStatus.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public bool SavePaymentType(ref SdlPaymentType pPayType) {
            try {
                BypassCrossDomain();
                return pPayType.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        // As the Web API's SetWebChecked2: the checked channel bookings leave the online list.
        public bool SetWebChecked2(int pActiveUserID, List<int> pResIDs) {
            try {
                BypassCrossDomain();
                // If SetWebChecked reports failure, nothing is logged and false goes back; on
                // success one activity entry covers the whole list, however many IDs it holds.
                if (!SdhReservation.SetWebChecked(pResIDs))
                    return false;
                SdlActivityLog.AddActivity("User removed online reservation(s)", Enums.ActivityCategory.Reservations, -1, pActiveUserID);
                return true;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public void UpdateDayEndID(int pReconID, bool pIncludeAccomm, DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock) {
            try {
                BypassCrossDomain();
                // Returns nothing, so a failure reaches the caller only as an exception, made a
                // fault when it is an ApplicationException.
                SdlMonthEnds.UpdateDayEndID(pReconID, pIncludeAccomm, pReconDate, pCreatedUserID, pDoClosingStock);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public void UpdateMonthEndID(int pMonthEndID, DateTime pMonthEndDate, SdlUser pActiveUser) {
            try {
                BypassCrossDomain();
                SdlMonthEnds.UpdateMonthEndID(pMonthEndID, pMonthEndDate, pActiveUser);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public SdhQuote LoadQuote(int pQuoteID, Enums.ShAppTypes pCurrentApp) {
            try {
                BypassCrossDomain();
                // Loading happens in the SdhQuote constructor; no check of the result is made
                // here.
                return new SdhQuote(pQuoteID, pCurrentApp);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        // As the Web API's SaveQuote: the quote's number, or -1 when it was not saved.
        public int SaveQuote(SdhQuote pQuote, int pActiveUserID) {
            try {
                BypassCrossDomain();
                // The test is made before Save, whose run may change QuoteID. A quote with QuoteID
                // 0 or below counts as new and, once saved with number 57, is logged as "User
                // created quote # 57", and 57 is returned. An existing quote is saved without a
                // log entry. A failed Save returns -1 and logs nothing.
                bool lIsNew = pQuote.QuoteID <= 0;
                if (!pQuote.Save())
                    return -1;
                if (lIsNew)
                    SdlActivityLog.AddActivity("User created " + (pQuote.IsWaitlist ? "waitlist" : "quote") + " # " + pQuote.QuoteID.ToString(),
                        Enums.ActivityCategory.ChangeReservation, -1, pActiveUserID);
                return pQuote.QuoteID;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }
    }
}
