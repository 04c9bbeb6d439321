// Forwarding of the operations in ISelreDor.Reservations.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        /// <summary>
        /// Forwards unchanged to the inherited Channel, and the list comes back exactly as the
        /// service returned it; no filtering or sorting happens on this side.
        /// </summary>
        public System.Collections.Generic.List<SdhReservation> GetGroupReservations(int pGroupReservationFolio) {
            return base.Channel.GetGroupReservations(pGroupReservationFolio);
        }
        
        public System.Collections.Generic.List<SdhTransaction> GetReservationGroupTransactions(int pReservationID, bool pIsGroup) {
            return base.Channel.GetReservationGroupTransactions(pReservationID, pIsGroup);
        }
        
        /// <summary>
        /// Because pRes is passed by ref, the caller's variable afterwards holds the reservation
        /// the channel hands back. The language requires pMessage to be assigned by the channel
        /// call. The bool result is the service's own.
        /// </summary>
        public bool ChangeReservationStatus(ref SdhReservation pRes, int pChangeToStatus, bool pCheckGroup, bool pActiveUserMayCheckout, out string pMessage, bool pEntireGroup, Enums.StatusChangeAllowed pAllowedStatus, int pActiveUserID) {
            return base.Channel.ChangeReservationStatus(ref pRes, pChangeToStatus, pCheckGroup, pActiveUserMayCheckout, out pMessage, pEntireGroup, pAllowedStatus, pActiveUserID);
        }
        
        /// <summary>
        /// The arrival and departure dates travel as strings. Nothing is parsed or checked here, so
        /// their format must be whatever the service reads.
        /// </summary>
        public Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID) {
            return base.Channel.CopyReservation(pRes, pArrivalDate, pDepartureDate, pProdID, pAddResToGroup, pActiveUserID);
        }
    }
}
