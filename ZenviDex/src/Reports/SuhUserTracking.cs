namespace ZenviDex
{
    /// <summary>
    /// What each user did in the chosen range: entries of the activity log per user and day.
    /// </summary>
    public class SuhUserTracking : ReportGridForm
    {
        public enum ReportName { UserTracking }

        public SuhUserTracking(ReportName pReportName) : base("User Tracking")
        {
        }

        protected override string GetSql()
        {
            return "SELECT " + UserName("A.UserID") + " AS UserName,CAST(A.ActionDate AS DATE) AS Day,MIN(A.ActionDate) AS FirstAction,MAX(A.ActionDate) AS LastAction,COUNT(*) AS Actions " +
                "FROM SdActivities A (NOLOCK) WHERE A.ActionDate >= @StartDate AND A.ActionDate <= @EndDate GROUP BY A.UserID,CAST(A.ActionDate AS DATE) ORDER BY UserName,Day";
        }
    }
}
