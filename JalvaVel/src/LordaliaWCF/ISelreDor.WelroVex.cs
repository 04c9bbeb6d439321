// Operations of the client contract that WelroVex (client setup and stock forms) calls.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        /// <summary>
        /// Passed by reference, so the venue info the caller holds afterwards is the copy the
        /// server returns.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo);
        
        /// <summary>
        /// Pairs with SaveCheckInAppFieldsData below: the list read here is edited and then sent
        /// back whole.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlVenueInfo.CheckInAppFieldsData> GetCheckInAppFieldsData();
        
        [System.ServiceModel.OperationContractAttribute()]
        void SaveCheckInAppFieldsData(System.Collections.Generic.List<SdlVenueInfo.CheckInAppFieldsData> pFieldsData);
        
        /// <summary>
        /// Looks a survey up by a string review ID. GetSurvey1 below takes a numeric survey ID
        /// instead.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        Structs.Survey GetSurvey(string pBDCReviewID);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.Survey GetSurvey1(int pSurveyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveNote(SdlNote pNote, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhBankPayments LoadBankPayments();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetRandomReferenceNumber(Enums.BankswitchType pType);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetePayID(int pVenueID);
        
        /// <summary>
        /// The payment goes by value, so anything the server changes on it does not return. Only
        /// the bool comes back.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveBankPayment(SdhBankPayments pBankPayment);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.DateTime GetForexDate();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhCurrency LoadCurrency();
        
        /// <summary>
        /// SaveCurrency passes the currency by reference and returns the server's copy.
        /// DeleteCurrency below passes it by value.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveCurrency(ref SdhCurrency pCurrency);
        
        /// <summary>
        /// Passed by reference, so the venue info comes back updated for the given date.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool SetVenueForexRate(ref SdlVenueInfo pVenueInfo, System.DateTime pDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool DeleteCurrency(SdhCurrency pCurrency);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID);
    }
}
