namespace ZenviDex
{
    /// <summary>
    /// SMS messages sent to guests in the chosen range, as the activity log records them.
    /// </summary>
    public class SuhSMSs : ReportGridForm
    {
        public SuhSMSs() : base("SMS Report")
        {
        }

        protected override string GetSql()
        {
            return "SELECT A.ActionDate," + UserName("A.UserID") + " AS UserName,A.Tag AS Folio,A.Description FROM SdActivities A (NOLOCK) " +
                "WHERE A.Description LIKE '%SMS%' AND A.ActionDate >= @StartDate AND A.ActionDate <= @EndDate ORDER BY A.ActionDate";
        }
    }
}
