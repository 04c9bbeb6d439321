// Forwarding of the operations in ISelreDor.Setup.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        /// <summary>
        /// The Save methods here pass their record by ref, so after the call the caller's variable
        /// holds the instance the channel returns. The bool result comes straight from the service.
        /// </summary>
        public bool SaveReservationType(ref SdlReservationType pResType) {
            return base.Channel.SaveReservationType(ref pResType);
        }
        
        public bool SaveReservationStatus(ref SdlReservationStatus pResStatus) {
            return base.Channel.SaveReservationStatus(ref pResStatus);
        }
        
        public bool SavePaymentType(ref SdlPaymentType pPayType) {
            return base.Channel.SavePaymentType(ref pPayType);
        }
        
        /// <summary>
        /// The whole list of reservation IDs goes in a single call rather than one call per ID.
        /// </summary>
        public bool SetWebChecked2(int pActiveUserID, System.Collections.Generic.List<int> pResIDs) {
            return base.Channel.SetWebChecked2(pActiveUserID, pResIDs);
        }
        
        /// <summary>
        /// Returns nothing to check; the reconciliation arguments are only forwarded, and the
        /// closing-stock flag is passed through as given.
        /// </summary>
        public void UpdateDayEndID(int pReconID, bool pIncludeAccomm, System.DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock) {
            base.Channel.UpdateDayEndID(pReconID, pIncludeAccomm, pReconDate, pCreatedUserID, pDoClosingStock);
        }
        
        /// <summary>
        /// Takes the whole SdlUser object, not just a user ID like the neighbouring calls.
        /// </summary>
        public void UpdateMonthEndID(int pMonthEndID, System.DateTime pMonthEndDate, SdlUser pActiveUser) {
            base.Channel.UpdateMonthEndID(pMonthEndID, pMonthEndDate, pActiveUser);
        }
        
        public SdhQuote LoadQuote(int pQuoteID, Enums.ShAppTypes pCurrentApp) {
            return base.Channel.LoadQuote(pQuoteID, pCurrentApp);
        }
        
        /// <summary>
        /// The int result is passed straight back from the service; this side gives it no meaning.
        /// </summary>
        public int SaveQuote(SdhQuote pQuote, int pActiveUserID) {
            return base.Channel.SaveQuote(pQuote, pActiveUserID);
        }
    }
}
