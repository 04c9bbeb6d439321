using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace LanteLio
{
    /// <summary>
    /// A lookup table of the support database (ID, Description), loaded once by its class's
    /// constructor into a list shared by the process.
    /// </summary>
    public abstract class LookupList
    {
        private static readonly Dictionary<string, List<KeyValuePair<int, string>>> mLists = new Dictionary<string, List<KeyValuePair<int, string>>>();

        protected LookupList(string pTableName)
        {
            List<KeyValuePair<int, string>> lItems = new List<KeyValuePair<int, string>>();
            using (OleDbConnection lConn = DBCommands.newConnection())
            {
                lConn.Open();
                using (OleDbDataReader lReader = new OleDbCommand("SELECT * FROM " + pTableName, lConn).ExecuteReader())
                    while (lReader.Read())
                        lItems.Add(new KeyValuePair<int, string>(DBCommands.SQLGetId(lReader, 0), DBCommands.SQLGetString(lReader, 1)));
            }
            lock (mLists) mLists[pTableName] = lItems;
        }
    }

    public class ContactMethods : LookupList { public ContactMethods() : base("ContactMethods") { } }
    public class TicketPriorities : LookupList { public TicketPriorities() : base("TicketPriorities") { } }
    public class TicketStatuses : LookupList { public TicketStatuses() : base("TicketStatuses") { } }
    public class VenueStatuses : LookupList { public VenueStatuses() : base("VenueStatuses") { } }
    public class ProspectStatuses : LookupList { public ProspectStatuses() : base("ProspectStatuses") { } }
    public class ContactTypes : LookupList { public ContactTypes() : base("ContactTypes") { } }
    public class SupportAreas : LookupList { public SupportAreas() : base("SupportAreas") { } }
    public class SdlCountries : LookupList { public SdlCountries() : base("SdlCountries") { } }
    public class PaymentMethods : LookupList { public PaymentMethods() : base("PaymentMethods") { } }
    public class Partners : LookupList { public Partners() : base("Partners") { } }
    public class Products : LookupList { public Products() : base("Products") { } }

    /// <summary>The support desk's users, loaded by the constructor.</summary>
    public class Users
    {
        public class User
        {
            public int UserID;
            public string FirstName;
            public string LastName;
        }

        private static List<User> mUsers = new List<User>();

        public Users()
        {
            List<User> lUsers = new List<User>();
            using (OleDbConnection lConn = DBCommands.newConnection())
            {
                lConn.Open();
                using (OleDbDataReader lReader = new OleDbCommand("SELECT UserID, FirstName, LastName FROM Users", lConn).ExecuteReader())
                    while (lReader.Read())
                        lUsers.Add(new User { UserID = DBCommands.SQLGetId(lReader, 0), FirstName = DBCommands.SQLGetString(lReader, 1), LastName = DBCommands.SQLGetString(lReader, 2) });
            }
            mUsers = lUsers;
        }

        /// <summary>The loaded user of that ID, or null.</summary>
        public static User getUser(int pUserID)
        {
            return mUsers.Find(u => u.UserID == pUserID);
        }
    }
}
