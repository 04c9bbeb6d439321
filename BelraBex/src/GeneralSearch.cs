/*
 * Runs a single lookup, either by ID or by a typed key, against invoices, reservations, contacts
 * or cached company accounts, and returns small result structs. The constructor cleans up the key,
 * and setSearchCriteria then stores exactly one of three things: a contact ID, an account ID or a
 * search key. Invoice, Reservation, Person and Company each read that stored state when the caller
 * invokes them. Invoice and Reservation build SQL that filters by the ID or by a numeric key, and
 * they throw before querying when the key is not numeric. Person prefix-matches names through a
 * SQL parameter, and Company filters the in-memory account cache.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using SBase;

using static BelraBex.Structs;

namespace BelraBex
{
    public class GeneralSearch
    {
        /// <summary>
        /// One matched invoice. InvoiceNumber is filled from the InvoiceID column.
        /// </summary>
        public struct GeneralSearchInvoice
        {
            public int InvoiceNumber;
            public string Comments;
            public DateTime IssueDate;
        }

        /// <summary>
        /// One matched reservation row. Folio holds ReservationID, and MainContact is filled from
        /// the joined contact and title rows.
        /// </summary>
        public struct GeneralSearchBooking
        {
            public int Folio;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            /// <summary>
            /// This is the inverse of the reservation's IsActive column.
            /// </summary>
            public bool IsCancelled;
            /// <summary>
            /// The sum of adult and child counts. It is -1 when that sum is null in the database.
            /// </summary>
            public int Pax;
            public decimal Balance;
            public bool IsConference;
            public GeneralSearchPerson MainContact;
        }

        /// <summary>
        /// Shared by Person and Company results. For companies, Name holds the account name,
        /// Surname holds the account type name and AccountID is set, while ContactID keeps its
        /// default of 0.
        /// </summary>
        public struct GeneralSearchPerson
        {
            public int ContactID;
            public int AccountID;
            public string Title;
            public string Name;
            public string Surname;
            public string Email;
            public string CellNumber;
        }

        /// <summary>
        /// Numbered from 1, with one value for each public search method of this class.
        /// </summary>
        public enum SearchType
        {
            Invoice = 1,
            Person = 2,
            Company = 3,
            Reservation = 4

        }

        private int mContactID;
        private int mAccountID;
        private string mSearchKey = string.Empty;

        /// <summary>
        /// True when either ID is positive. The constructor starts both at -1, so a search with no
        /// ID provided always falls back to the key.
        /// </summary>
        private bool mIsSearchByID
        { get { return (mContactID > 0 || mAccountID > 0); } }


        /// <summary>
        /// The key gets its apostrophes replaced with a typographic one before storage. A null or
        /// empty key passes through unchanged.
        /// </summary>
        public GeneralSearch(string pKey
        , int pContactID
        , int pAccountID)
        {
            // These defaults make the search count as key-based unless setSearchCriteria stores a
            // positive ID.
            mSearchKey = string.Empty;
            mContactID = -1;
            mAccountID = -1;

            if (!String.IsNullOrEmpty(pKey))
            {
                pKey = pKey.Trim().Replace("'", "’");
            }

            this.setSearchCriteria(pKey
            , pContactID
            , pAccountID);
        }

        /// <summary>
        /// Stores either one ID or the key, never both. A positive contact ID takes precedence, so
        /// passing contact 5 and account 9 stores only the contact.
        /// </summary>
        private void setSearchCriteria(string pKey
        , int pContactID
        , int pAccountID)
        {
            //id's are, if they are provided atr all, provided together with search key
            //we have to see if the key search have been specifically made
            if (pContactID > 0 || pAccountID > 0)
            {

                if (pContactID > 0)
                {
                    mContactID = pContactID;
                }
                else
                {
                    mAccountID = pAccountID;
                }
                // An ID search leaves mSearchKey empty, so Person then matches every name and
                // Company every active account.
                return;
            }

            // A non-numeric key is kept as the trimmed text, which Person and Company use for
            // prefix matching.
            mSearchKey = pKey;

            //check if it is a number that the search key represents
            if (isNumberSearckKey(pKey))
            {
                // Numeric keys are reduced to their floor, so "12.7" becomes "12" and "-3.5"
                // becomes "-4". This makes the key usable as an integer ID in the SQL built by
                // Invoice and Reservation.
                decimal lKeyInteger = 0;
                decimal lDecimal;
                if (Decimal.TryParse(pKey
                   , out lDecimal))
                {
                    lKeyInteger = Math.Floor(lDecimal);

                }
                mSearchKey = lKeyInteger.ToString();
            }
        }//method ends

        /// <summary>
        /// True only for a non-empty string that Decimal.TryParse accepts.
        /// </summary>
        private bool isNumberSearckKey(string pKey)
        {
            decimal lNumber;
            if (!string.IsNullOrEmpty(pKey)
            && Decimal.TryParse(pKey, out lNumber))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns invoices that are not cancelled, matched by contact, by account or by invoice
        /// number. Errors while querying are logged, and the method returns the rows read up to
        /// that point.
        /// </summary>
        public List<GeneralSearchInvoice> Invoice()
        {
            List<GeneralSearchInvoice> lResultStruct = new List<GeneralSearchInvoice>();

            //select new records
			string lSqlString
			= "SELECT InvoiceID"
			+ " ,Comments"
			+ " ,IssueDate"
			+ " FROM SdInvoices"
			+ " WHERE IsCancelled=" + Utils.SQLBoolean(false);

            if (this.mIsSearchByID)
            {

                // As in setSearchCriteria, the contact filter wins whenever a contact ID is set.
                if (this.mContactID > 0)
                {
                    lSqlString += " AND ContactID=" + Utils.SQLSetIdStr(this.mContactID);
                }
                else
                {
                    lSqlString += " AND AccountID=" + Utils.SQLSetIdStr(this.mAccountID);
                }
            }
            else
            {
                // This check is outside the try block, so a non-numeric key reaches the caller as
                // an exception instead of being logged.
                if (!isNumberSearckKey(mSearchKey))
                {
                    throw new Exception("Expecting number but received a string");
                }

                //the number search key represent the invoice number
                lSqlString += " AND InvoiceID = " + mSearchKey;
            }

            try
            {
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    lConnection.Open();
                    using (SqlCommand lCommand = new SqlCommand(lSqlString, lConnection))
                    {
                        using (SqlDataReader lReader = lCommand.ExecuteReader())
                        {
                            GeneralSearchInvoice lStruct;
                            while (lReader.Read())
                            {
                                lStruct = new GeneralSearchInvoice();

                                // Column indexes 0 to 2 follow the order of the SELECT list above.
                                lStruct.InvoiceNumber = Utils.SQLGetId(lReader, 0);
                                lStruct.Comments = Utils.SQLGetString(lReader, 1);
                                lStruct.IssueDate = Utils.SQLGetDateTime(lReader, 2);

                                lResultStruct.Add(lStruct);
                            }//while
                        }//using datareader
                    }//using lCommand
                }   //using connection
            }//try
            catch (Exception ex)
            {
                // A failure here ends reading early. The caller receives whatever invoices were
                // added before it, possibly none.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return lResultStruct;
        }//method

        /// <summary>
        /// Returns reservations for the active venue that are neither void nor conference-room
        /// bookings. The key is matched against four reservation number columns, and the account ID
        /// against both the other-account and agent-account columns.
        /// </summary>
        public List<GeneralSearchBooking> Reservation()
        {
            List<GeneralSearchBooking> lResultStruct = new List<GeneralSearchBooking>();

            //select new records
			string lSqlString
			= "SELECT DISTINCT(R.ReservationID)"
			+ " ,R.DateArrival"
			+ " ,R.DateDepart"
			+ " ,R.IsActive"
			+ " ,(R.Adults + R.Child1 + R.Child2 + R.Child3) AS Pax"
			+ " ,(R.BalanceGuest + R.BalanceCompany) AS Balance,"
			+ " R.IsConference"
			+ " ,T.Name"
			+ " ,C.ContactID"
			+ " ,C.Firstname"
			+ " ,C.Lastname"
			+ " ,C.TelNumberCell"
			+ " ,C.EmailAddress"
			+ " FROM SdReservations AS R "
			+ " INNER JOIN SdContacts AS C ON R.ContactID=C.ContactID "
			+ " LEFT OUTER JOIN SdlTitles AS T ON T.TitleID=C.TitleID"
			+ " WHERE R.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString()
			+ " AND ReservationStatusID != " + ((int)Enums.ReservationStatus.Void).ToString()
			+ " AND R.IsConfRoom = " + Utils.SQLBoolean(false);

            // Contact search uses the reservation's own ContactID. Account search accepts the
            // account as either the other party or the agent.
            if (this.mIsSearchByID)
            {

                if (this.mContactID > 0)
                {
                    lSqlString += " AND R.ContactID=" + Utils.SQLSetIdStr(this.mContactID);
                }
                else
                {
                    lSqlString += " AND ( R.Other_AccountID=" + Utils.SQLSetIdStr(this.mAccountID)
                    + " OR R.Agent_AccountID=" + Utils.SQLSetIdStr(this.mAccountID) + ")";
                }
            }
            else
            {
                // As in Invoice, this throw happens before the try block and is not logged.
                if (!isNumberSearckKey(mSearchKey))
                {
                    throw new Exception("Expecting number but received a string");
                }

                // One numeric key finds a reservation by its own ID, its group or conference
                // parent ID, or its CRS folio.
                lSqlString += " AND ( R.ReservationID = " + mSearchKey
                + " OR R.Group_ReservationID = " + mSearchKey
                + " OR R.Conf_ReservationID = " + mSearchKey
                + " OR R.CRSFolio = " + mSearchKey
                + " )";
            }

            try
            {
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    lConnection.Open();
                    using (SqlCommand lCommand = new SqlCommand(lSqlString, lConnection))
                    {
                        using (SqlDataReader lReader = lCommand.ExecuteReader())
                        {
                            int lCountSQLFields = 0;
                            while (lReader.Read())
                            {
                                // The column counter restarts for each row. The object
                                // initializers below run in written order, so each ++ steps to the
                                // next SELECT column: 0 for ReservationID up to 12 for
                                // EmailAddress. Reordering the assignments would read the wrong
                                // columns.
                                lCountSQLFields = 0;
                                GeneralSearchBooking lStruct = new GeneralSearchBooking()
                                {
                                    Folio = Utils.SQLGetId(lReader, lCountSQLFields),
                                    DateArrival = Utils.SQLGetDateTime(lReader, ++lCountSQLFields),
                                    DateDeparture = Utils.SQLGetDateTime(lReader, ++lCountSQLFields),
                                    IsCancelled = !Utils.SQLGetBoolean(lReader, ++lCountSQLFields),
                                    Pax = (lReader.IsDBNull(++lCountSQLFields) ? (-1) : lReader.GetInt16(lCountSQLFields)),
                                    Balance = Utils.SQLGetDecimal(lReader, ++lCountSQLFields),
                                    IsConference = Utils.SQLGetBoolean(lReader, ++lCountSQLFields),
                                    MainContact = new GeneralSearchPerson()
                                    {
                                        Title = Utils.SQLGetString(lReader, ++lCountSQLFields),
                                        ContactID = Utils.SQLGetId(lReader, ++lCountSQLFields),
                                        Name = Utils.SQLGetString(lReader, ++lCountSQLFields),
                                        Surname = Utils.SQLGetString(lReader, ++lCountSQLFields),
                                        CellNumber = Utils.SQLGetString(lReader, ++lCountSQLFields),
                                        Email = Utils.SQLGetString(lReader, ++lCountSQLFields)
                                    }
                                };
                                lResultStruct.Add(lStruct);
                            }//while
                        }//using datareader
                    }//using lCommand
                }   //using connection
            }//try
            catch (Exception ex)
            {
                // As in Invoice, an error leaves the list holding only the rows already read.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return lResultStruct;
        }//method


        /// <summary>
        /// Returns active contacts whose first name, last name or "first last" starts with the
        /// search key, ordered by first and last name. The blocked, out-of-service and general
        /// placeholder contacts are excluded. The stored ID fields are not used here.
        /// </summary>
        public List<GeneralSearchPerson> Person()
        {
            List<GeneralSearchPerson> lResultStruct = new List<GeneralSearchPerson>();

            string lSdContactsName = SdlCache.GetSharedTableName("SdContacts");//all contacts (guests and companies) resideom master db in hotels that belong to chains or on each hotel database
            // Table names come from SdlCache, so the query text is assembled from them instead of
            // using fixed names.
            string lSdlTitlesName = SdlCache.GetSharedTableName("SdlTitles");

			//select new records
			string lSqlString
			= "SELECT  DISTINCT " + lSdContactsName + ".ContactID,"
			+ lSdlTitlesName + ".Name,Firstname,Lastname,"
			+ lSdContactsName + ".TelNumberCell,"
			+ lSdContactsName + ".EmailAddress"
			+ " FROM " + lSdContactsName
			+ " LEFT OUTER JOIN " + lSdlTitlesName
			+ " ON " + lSdlTitlesName + ".TitleID=" + lSdContactsName + ".TitleID "
			+ " WHERE Firstname <> 'Blocked' "
			+ " AND Lastname <> 'Out of Service' "
			+ " AND " + lSdContactsName + ".ContactID != " + ((int)SdlContact.SpecialContactIDs.GeneralContact).ToString() //do not include the general contact
			+ " AND " + lSdContactsName + ".IsActive=" + Utils.SQLBoolean(true)
			+ " AND ("
			+ lSdContactsName + ".Firstname LIKE @SearchKey + '%'"
			+ " OR " + lSdContactsName + ".Lastname LIKE @SearchKey + '%'"
			+ " OR ((ISNULL(SdContacts.Firstname, '') + ' ' + ISNULL(SdContacts.Lastname, '')) LIKE @SearchKey + '%')"
			+ " )"
			+ " ORDER BY " + lSdContactsName + ".Firstname"
			+ "," + lSdContactsName + ".Lastname";

            try
            {
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    lConnection.Open();
                    using (SqlCommand lCommand = new SqlCommand(lSqlString, lConnection))
                    {
                        // The key is bound as a parameter. An empty or null key becomes '' and
                        // each pattern becomes '%'. The full-name expression is never null, so
                        // every contact that passes the other filters matches.
                        lCommand.Parameters.AddWithValue("@SearchKey", mSearchKey ?? string.Empty);
                        using (SqlDataReader lReader = lCommand.ExecuteReader())
                        {
                            GeneralSearchPerson lStruct;
                            int lCountSQLFields = 0;
                            while (lReader.Read())
                            {
                                lCountSQLFields = 0;
                                lStruct = new GeneralSearchPerson();
                                // The counter walks the SELECT list in order: ContactID, title
                                // Name, Firstname, Lastname, TelNumberCell, EmailAddress.
                                lStruct.ContactID = Utils.SQLGetId(lReader, lCountSQLFields);
                                lStruct.Title = Utils.SQLGetString(lReader, ++lCountSQLFields);
                                lStruct.Name = Utils.SQLGetString(lReader, ++lCountSQLFields);
                                lStruct.Surname = Utils.SQLGetString(lReader, ++lCountSQLFields);
                                lStruct.CellNumber = Utils.SQLGetString(lReader, ++lCountSQLFields);
                                lStruct.Email = Utils.SQLGetString(lReader, ++lCountSQLFields);

                                lResultStruct.Add(lStruct);
                            }//while
                        }//using datareader
                    }//using lCommand
                }   //using connection
            }//try
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return lResultStruct;
        }//method

        /// <summary>
        /// Searches the cached account list instead of the database, so no SQL runs and nothing is
        /// logged. Results come back ordered by account name because the cache is sorted before
        /// filtering.
        /// </summary>
        public List<GeneralSearchPerson> Company()
        {
            List<GeneralSearchPerson> lResultStruct = new List<GeneralSearchPerson>();

            GeneralSearchPerson lStruct;

            foreach (AccountsStruct A in SdlCache.Accounts.OrderBy(A => A.mName))
            {
                // The match is a case-insensitive prefix match on the account name, and only
                // active accounts are kept. For example, key "bel" matches "Belmont Travel".
                if (A.mIsActive && A.mName.ToLower().StartsWith(mSearchKey.ToLower()))
                {
                    lStruct = new GeneralSearchPerson();
                    lStruct.Name = A.mName;
                    // The account type name is found by matching the account's type ID in the
                    // cached account type list.
                    lStruct.Surname = SdlCache.LuAccountTypes.First(b => b.AccountTypeID == A.mAccountTypeID).Name;  // Overloaded on purpose
                    lStruct.AccountID = A.mAccountID;

                    lResultStruct.Add(lStruct);
                }
            }

            return lResultStruct;
        }//method

    }//class
}//namespace
