using System;
using System.Collections.Generic;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    // Operations of the client contract that the client's tables setup, online reservations, day
    // end, month end and quote windows call (client: JalvaVel.LordaliaWCF ISelreDor.Setup.cs).
    public partial interface ISelreDor {

        [OperationContract]
        bool SaveReservationType(ref SdlReservationType pResType);

        [OperationContract]
        bool SaveReservationStatus(ref SdlReservationStatus pResStatus);

        [OperationContract]
        bool SavePaymentType(ref SdlPaymentType pPayType);

        [OperationContract]
        bool SetWebChecked2(int pActiveUserID, List<int> pResIDs);

        [OperationContract]
        void UpdateDayEndID(int pReconID, bool pIncludeAccomm, DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock);

        [OperationContract]
        void UpdateMonthEndID(int pMonthEndID, DateTime pMonthEndDate, SdlUser pActiveUser);

        [OperationContract]
        SdhQuote LoadQuote(int pQuoteID, Enums.ShAppTypes pCurrentApp);

        [OperationContract]
        int SaveQuote(SdhQuote pQuote, int pActiveUserID);
    }
}
