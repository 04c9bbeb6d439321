/*
 * Exposes reservation operations of the SelreDor service. Each method calls BypassCrossDomain
 * first, then hands its arguments unchanged to a static method of SdhGroupReservation,
 * SdhTransaction or SdhReservation, and returns that method's result as it is. An
 * ApplicationException from either step is rethrown as a FaultException. Any other exception type
 * passes through untouched, because only ApplicationException and its subclasses are caught.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    public partial class SelreDor {

        public List<SdhReservation> GetGroupReservations(int pGroupReservationFolio) {
            try {
                BypassCrossDomain();
                return SdhGroupReservation.GetGroupResers(pGroupReservationFolio);
            } catch (ApplicationException oEx) {
                // The fault carries the original exception as its detail, its message as the
                // reason and Sender as the code; every method in both service files builds it the
                // same way.
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public List<SdhTransaction> GetReservationGroupTransactions(int pReservationID, bool pIsGroup) {
            try {
                BypassCrossDomain();
                return SdhTransaction.GetResGroupTrans(pReservationID, pIsGroup);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public bool ChangeReservationStatus(ref SdhReservation pRes, int pChangeToStatus, bool pCheckGroup, bool pActiveUserMayCheckout, out string pMessage, bool pEntireGroup, Enums.StatusChangeAllowed pAllowedStatus, int pActiveUserID) {
            try {
                BypassCrossDomain();
                // pRes and pMessage are passed straight through, so whatever
                // SdhReservation.ChangeReservationStatus assigns to them is what this method's
                // caller receives; if it throws, the caller gets the fault instead of a message.
                return SdhReservation.ChangeReservationStatus(ref pRes, pChangeToStatus, pCheckGroup, pActiveUserMayCheckout, out pMessage, pEntireGroup, pAllowedStatus, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID) {
            try {
                BypassCrossDomain();
                // The dates go through as the strings received; no parsing or checking of them
                // happens here.
                return SdhGroupReservation.CopyReservation(pRes, pArrivalDate, pDepartureDate, pProdID, pAddResToGroup, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }
    }
}
