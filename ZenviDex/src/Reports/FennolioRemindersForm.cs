using System;

namespace ZenviDex
{
    /// <summary>
    /// Reminders (SdNotes) falling due in the chosen range.
    /// </summary>
    public class FennolioRemindersForm : ReportGridForm
    {
        public FennolioRemindersForm() : base("Reminders")
        {
        }

        public FennolioRemindersForm(DateTime pStartDate, DateTime pEndDate) : this()
        {
            StartDateTimePicker.Value = pStartDate;
            EndDateTimePicker.Value = pEndDate;
        }

        protected override string GetSql()
        {
            return "SELECT N.DueDate," + UserName("N.UserID") + " AS UserName,N.ReservationID AS Folio," + GuestName("N.ContactID") + " AS Contact," +
                AccountName("N.AccountID") + " AS Account,N.Description,N.Reminded FROM SdNotes N (NOLOCK) " +
                "WHERE N.DueDate >= @StartDate AND N.DueDate <= @EndDate ORDER BY N.DueDate";
        }
    }
}
