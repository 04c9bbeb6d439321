// Operations of the client contract that the client's tables setup, online reservations, day end,
// month end and quote windows (ShCMS) call.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        /// <summary>
        /// The record is passed by reference, so changes the server makes while saving are copied
        /// back into the caller's object. The same applies to the two saves below.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveReservationType(ref SdlReservationType pResType);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveReservationStatus(ref SdlReservationStatus pResStatus);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SavePaymentType(ref SdlPaymentType pPayType);
        
        /// <summary>
        /// Takes a whole list of reservation IDs in one call rather than one call per reservation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool SetWebChecked2(int pActiveUserID, System.Collections.Generic.List<int> pResIDs);
        
        /// <summary>
        /// Although it returns nothing, the operation is request-reply. The caller waits for the
        /// server and receives its faults, and the same holds for UpdateMonthEndID below.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateDayEndID(int pReconID, bool pIncludeAccomm, System.DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateMonthEndID(int pMonthEndID, System.DateTime pMonthEndDate, SdlUser pActiveUser);
        
        /// <summary>
        /// A quote is loaded together with the application asking for it. SaveQuote below returns
        /// an int to the caller.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        SdhQuote LoadQuote(int pQuoteID, Enums.ShAppTypes pCurrentApp);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SaveQuote(SdhQuote pQuote, int pActiveUserID);
    }
}
