/*
 * Returns either the whole account list or the whole contact list, with no range or venue filter;
 * the report name chooses which, and it also sets the title.
 */
namespace ZenviDex
{
    /// <summary>
    /// The contact list or the account list.
    /// </summary>
    public class SuhContacts : ReportGridForm
    {
        public enum ReportName { Contacts, Accounts }

        private ReportName mReportName;

        public SuhContacts(ReportName pReportName) : base(pReportName == ReportName.Contacts ? "Contacts" : "Accounts")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            // Accounts sort by name and include their active flag; contacts below sort by last
            // name, then first name.
            if (mReportName == ReportName.Accounts)
                return "SELECT A.AccountID,A.AccountNumber,A.Name,A.Email,A.TelNumberWork,A.TelNumberCell,A.AddressPostalAddress,A.AddressPostalCity,A.AddressPostalCode,A.IsActive " +
                    "FROM " + Accounts + " A (NOLOCK) ORDER BY A.Name";

            return "SELECT C.ContactID,C.FirstName,C.LastName,C.EmailAddress,C.TelNumberCell,C.TelNumberHome,C.TelNumberWork,C.AddressPostalAddress,C.AddressPostalCity,C.AddressPostalCode " +
                "FROM " + Contacts + " C (NOLOCK) ORDER BY C.LastName,C.FirstName";
        }
    }
}
