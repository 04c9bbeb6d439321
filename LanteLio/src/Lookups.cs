using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace LanteLio
{
    // The support database's lookup tables that the Cache constructor names; nothing reads their rows, so
    // nothing is loaded for them.
    public class ContactMethods { }
    public class TicketPriorities { }
    public class TicketStatuses { }
    public class VenueStatuses { }
    public class ProspectStatuses { }
    public class ContactTypes { }
    public class SupportAreas { }
    public class SdlCountries { }
    public class PaymentMethods { }
    public class Partners { }
    public class Products { }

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
