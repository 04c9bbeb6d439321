/*
 * Adds reservation and group operations to the shared service contract, so clients call them
 * through the same endpoint and contract name as the data-access and setup operations.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    // Operations the client's reservation and conference windows (ShCMS) call.
    public partial interface ISelreDor {

        [OperationContract]
        List<SdhReservation> GetGroupReservations(int pGroupReservationFolio);

        [OperationContract]
        List<SdhTransaction> GetReservationGroupTransactions(int pReservationID, bool pIsGroup);

        /// <summary>
        /// The ref reservation and the out message both come back in the reply, so the caller ends
        /// up with the server's copy.
        /// </summary>
        [OperationContract]
        bool ChangeReservationStatus(ref SdhReservation pRes, int pChangeToStatus, bool pCheckGroup, bool pActiveUserMayCheckout, out string pMessage, bool pEntireGroup, Enums.StatusChangeAllowed pAllowedStatus, int pActiveUserID);

        [OperationContract]
        Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID);
    }
}
