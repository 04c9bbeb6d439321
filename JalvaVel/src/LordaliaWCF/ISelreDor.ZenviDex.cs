// Operations of the client contract that ZenviDex (the report centre) calls.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        /// <summary>
        /// Favourites are loaded per user. SaveAllReportFavorites below sends the whole set back by
        /// reference, together with the user ID.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        SdlReportFavorites LoadReportFavourites(int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveAllReportFavorites(ref SdlReportFavorites pReportFavorites, int pUserID);
        
        /// <summary>
        /// The report struct travels by reference, so the caller's copy reflects the server's
        /// result after the add, and likewise after the remove below.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool AddReport(ref Structs.ReportStruct pReportStruct, int pReportID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RemoveReport(ref Structs.ReportStruct pReportStruct, int pReportID);
        
        /// <summary>
        /// The header operations all take the favourites set by reference. Even the void rename
        /// waits for the reply that carries the updated set back.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool AddReportHeader(ref SdlReportFavorites pReportFavorites, int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RemoveReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void RenameReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, string pName, int pUserID);
    }
}
