// Operations of the client contract that the reservation and conference windows of ShCMS call.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        /// <summary>
        /// Returns every reservation of one group folio as a list.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhReservation> GetGroupReservations(int pGroupReservationFolio);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhTransaction> GetReservationGroupTransactions(int pReservationID, bool pIsGroup);
        
        /// <summary>
        /// Because pRes is passed by reference, the reservation comes back as the server left it
        /// after the change. The server's explanation returns in pMessage.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool ChangeReservationStatus(ref SdhReservation pRes, int pChangeToStatus, bool pCheckGroup, bool pActiveUserMayCheckout, out string pMessage, bool pEntireGroup, Enums.StatusChangeAllowed pAllowedStatus, int pActiveUserID);
        
        /// <summary>
        /// Arrival and departure travel as strings, not DateTime. The outcome and any message come
        /// back in the ResponseStruct.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID);
    }
}
