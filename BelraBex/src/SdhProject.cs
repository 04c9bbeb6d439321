
/*
 * Creates the shared resources and, when there is an active venue, the users, rate names, invoice
 * layout and refresh list.
 */
namespace BelraBex
{
    /// <summary>
    /// Summary description for the main Project object
    /// </summary>
    public class SdhProject
    {
        /// <summary>
        /// Both fields are static, so each new SdhProject replaces the values that every instance
        /// sees.
        /// </summary>
        private static SBase.SdlResources mResources;
        private static GarletorRefresh mRefreshes;


        public SdhProject()
        {
            mResources = new SBase.SdlResources();
            // Without an active venue, the refresh list keeps its earlier value.
            if (GarletorCache.ActiveVenue == null) 
                return;
            new GarletorUsers();
            new SdhRateNames();
            new SdhInvoiceLayout();
            mRefreshes = new GarletorRefresh();
        }

        public void close()
        {
        }

        public GarletorRefresh refreshList
        {
            get { return mRefreshes; }
            set { mRefreshes = value; }
        }
    }
}
