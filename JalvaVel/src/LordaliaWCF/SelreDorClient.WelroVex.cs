// Forwarding of the operations in ISelreDor.WelroVex.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        /// <summary>
        /// pVenueInfo is passed by ref, so the caller's variable is replaced by the instance the
        /// channel returns.
        /// </summary>
        public bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo) {
            return base.Channel.SaveVenueInfo(ref pVenueInfo);
        }
        
        /// <summary>
        /// Reads and writes use the same list type, so a list read here can be handed back to
        /// SaveCheckInAppFieldsData.
        /// </summary>
        public System.Collections.Generic.List<SdlVenueInfo.CheckInAppFieldsData> GetCheckInAppFieldsData() {
            return base.Channel.GetCheckInAppFieldsData();
        }
        
        public void SaveCheckInAppFieldsData(System.Collections.Generic.List<SdlVenueInfo.CheckInAppFieldsData> pFieldsData) {
            base.Channel.SaveCheckInAppFieldsData(pFieldsData);
        }
        
        /// <summary>
        /// There are two survey lookups: this one takes a string review ID, and GetSurvey1 below
        /// takes an int survey ID. Both return the service's Structs.Survey.
        /// </summary>
        public Structs.Survey GetSurvey(string pBDCReviewID) {
            return base.Channel.GetSurvey(pBDCReviewID);
        }
        
        public Structs.Survey GetSurvey1(int pSurveyID) {
            return base.Channel.GetSurvey1(pSurveyID);
        }
        
        public bool SaveNote(SdlNote pNote, int pActiveUserID) {
            return base.Channel.SaveNote(pNote, pActiveUserID);
        }
        
        public SdhBankPayments LoadBankPayments() {
            return base.Channel.LoadBankPayments();
        }
        
        /// <summary>
        /// The BankswitchType is only forwarded; the reference number is made by the service, not
        /// on this side.
        /// </summary>
        public string GetRandomReferenceNumber(Enums.BankswitchType pType) {
            return base.Channel.GetRandomReferenceNumber(pType);
        }
        
        public string GetePayID(int pVenueID) {
            return base.Channel.GetePayID(pVenueID);
        }
        
        public bool SaveBankPayment(SdhBankPayments pBankPayment) {
            return base.Channel.SaveBankPayment(pBankPayment);
        }
        
        public System.DateTime GetForexDate() {
            return base.Channel.GetForexDate();
        }
        
        public SdhCurrency LoadCurrency() {
            return base.Channel.LoadCurrency();
        }
        
        /// <summary>
        /// SaveCurrency and SetVenueForexRate take their object by ref, so the caller sees the
        /// instance returned by the channel. DeleteCurrency below takes it by value and leaves the
        /// caller's variable untouched.
        /// </summary>
        public bool SaveCurrency(ref SdhCurrency pCurrency) {
            return base.Channel.SaveCurrency(ref pCurrency);
        }
        
        public bool SetVenueForexRate(ref SdlVenueInfo pVenueInfo, System.DateTime pDate) {
            return base.Channel.SetVenueForexRate(ref pVenueInfo, pDate);
        }
        
        public bool DeleteCurrency(SdhCurrency pCurrency) {
            return base.Channel.DeleteCurrency(pCurrency);
        }
        
        /// <summary>
        /// Both the own-website flag and the channel ID are forwarded. The bool result comes from
        /// the service.
        /// </summary>
        public bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID) {
            return base.Channel.UploadRateInfo(pRateNameID, pChannelID, pOwnWebsiteChannel, pActiveUserID);
        }
    }
}
