// Forwarding of the operations in ISelreDor.ZenviDex.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        /// <summary>
        /// The Save, Add, Remove and Rename calls below take the favourites object by ref. After
        /// each change, the caller's variable holds the instance the channel returns.
        /// </summary>
        public SdlReportFavorites LoadReportFavourites(int pUserID) {
            return base.Channel.LoadReportFavourites(pUserID);
        }
        
        public bool SaveAllReportFavorites(ref SdlReportFavorites pReportFavorites, int pUserID) {
            return base.Channel.SaveAllReportFavorites(ref pReportFavorites, pUserID);
        }
        
        /// <summary>
        /// AddReport and RemoveReport take the ReportStruct by ref together with the report ID to
        /// add or remove.
        /// </summary>
        public bool AddReport(ref Structs.ReportStruct pReportStruct, int pReportID) {
            return base.Channel.AddReport(ref pReportStruct, pReportID);
        }
        
        public bool RemoveReport(ref Structs.ReportStruct pReportStruct, int pReportID) {
            return base.Channel.RemoveReport(ref pReportStruct, pReportID);
        }
        
        public bool AddReportHeader(ref SdlReportFavorites pReportFavorites, int pUserID) {
            return base.Channel.AddReportHeader(ref pReportFavorites, pUserID);
        }
        
        public bool RemoveReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, int pUserID) {
            return base.Channel.RemoveReportHeader(ref pReportFavorites, pReportFavoriteID, pUserID);
        }
        
        /// <summary>
        /// Returns nothing, so the renamed header reaches the caller only through the ref
        /// pReportFavorites.
        /// </summary>
        public void RenameReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, string pName, int pUserID) {
            base.Channel.RenameReportHeader(ref pReportFavorites, pReportFavoriteID, pName, pUserID);
        }
    }
}
