/*
 * Builds the query for one CRM task report over notes due in the chosen range. GetSql first adds
 * @Today as the current date at midnight, which the pending, outstanding and cancelled filters
 * compare against; the report name then picks the filter and the ordering.
 */
namespace ZenviDex
{
    /// <summary>
    /// CRM tasks (SdNotes) due in the chosen range: all, pending (not yet due), outstanding
    /// (overdue), completed (reminded) or cancelled (reminded and never due). The campaign lists
    /// show the master tasks with the tasks that follow them.
    /// </summary>
    public class SuhCRM : ReportGridForm
    {
        public enum ReportName { TasksAll, TasksPending, TasksCompleted, TasksCancelled, TasksOutstanding, CampaignList, CampaignDetailedList }

        private ReportName mReportName;

        public SuhCRM(ReportName pReportName) : base("CRM")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            AddParam("@Today", System.Data.SqlDbType.DateTime, System.DateTime.Today);
            string select = "SELECT N.NoteID,N.DueDate," + UserName("N.UserID") + " AS AssignedTo," + UserName("N.UserCreatedID") + " AS CreatedBy,N.ReservationID AS Folio," +
                GuestName("N.ContactID") + " AS Contact," + AccountName("N.AccountID") + " AS Account,N.Description,N.Reminded";
            string where = " FROM SdNotes N (NOLOCK) WHERE N.DueDate >= @StartDate AND N.DueDate <= @EndDate";

            switch (mReportName)
            {
                case ReportName.TasksPending:
                    // A task due today at 09:00 counts as pending, because @Today is midnight of
                    // the same day.
                    return select + where + " AND N.Reminded=@No AND N.DueDate >= @Today ORDER BY N.DueDate";
                case ReportName.TasksOutstanding:
                    return select + where + " AND N.Reminded=@No AND N.DueDate < @Today ORDER BY N.DueDate";
                case ReportName.TasksCompleted:
                    return select + where + " AND N.Reminded=@Yes ORDER BY N.DueDate";
                case ReportName.TasksCancelled:
                    return select + where + " AND N.Reminded=@Yes AND N.DueDate > @Today ORDER BY N.DueDate";
                case ReportName.CampaignList:
                    // A campaign is a note with no master; its Tasks count takes every note that
                    // points at it, whether or not that note falls in the range.
                    return "SELECT N.NoteID,N.DueDate,N.Description,(SELECT COUNT(*) FROM SdNotes F (NOLOCK) WHERE F.MasterNoteID=N.NoteID) AS Tasks" +
                        where + " AND N.MasterNoteID IS NULL ORDER BY N.DueDate";
                case ReportName.CampaignDetailedList:
                    // Sorting by the master ID, or by the note's own ID when it has no master,
                    // keeps a master and its followers together: master 5 and a task whose master
                    // is 5 both sort under 5.
                    return select + ",N.MasterNoteID" + where + " ORDER BY ISNULL(N.MasterNoteID,N.NoteID),N.DueDate";
                default:
                    return select + where + " ORDER BY N.DueDate";
            }
        }
    }
}
