/*
 * Maps rows of the SdNotes table to SdlNote objects and back, using ADO.NET against SQL Server.
 * One shared SELECT from getNotesSQLStr feeds Load and the three static list loaders. Each of them
 * reads columns by fixed position and builds a display text from whichever linked entity ID is
 * set. Save inserts or updates one row from the fields. In memory an ID of -1 means no link, and
 * the loaders turn NULL columns into -1, empty strings or false. The other static methods run
 * set-based statements: existence checks, moving quote notes to a reservation, completing notes,
 * and checking or deleting employee-group notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace BelraBex
{
    /// <summary>
    /// One note row plus display values joined in from related tables. Only the columns named in
    /// Save's statements are written back. Assigned-user names, entity text, group name and creator
    /// name are filled only by the loaders.
    /// </summary>
    public class SdlNote
    {
        #region Private Members

        /// <summary>
        /// Every ID field starts at -1, meaning no link. The methods here test IDs with &gt; 0 or
        /// &lt;= 0, so 0 is also treated as unset.
        /// </summary>
        private int mNoteID = -1;
        private string mDescription;
        private int mUserID = -1;
        private int mReservationID = -1;
        private int mNoteEntityID = -1;
        /// <summary>
        /// Display text built by the loaders from the linked reservation, contact, account, quote
        /// or user; Save never writes it.
        /// </summary>
        private string mEntityText;
        private DateTime mDueDate;
        /// <summary>
        /// First and last name of the assigned user (UserID), read through subqueries in the shared
        /// SELECT; Save does not write them.
        /// </summary>
        private string mFirstName;
        private string mLastName;
        /// <summary>
        /// Mirrors the Reminded bit column. LoadAll filters on it through its pReminded argument,
        /// and several other queries select only rows where it is unset.
        /// </summary>
        private bool mIsReminded;
        private int mContactID = -1;
        private int mAccountID = -1;
        /// <summary>
        /// Creator of the note; Save sets it from the active user only when inserting.
        /// </summary>
        private int mUserCreatedID = -1;
        private int mQuoteID = -1;
        private int mEmployeeGroupID = -1;
        /// <summary>
        /// Filled only by the loaders, and only when no reservation, contact, account, quote or
        /// user link takes priority.
        /// </summary>
        private string mEmployeeGroupName;
        /// <summary>
        /// When true, the user filters in LoadAll also return this group note to every member of
        /// its employee group.
        /// </summary>
        private bool mFirstEmployeeCompletes;
        /// <summary>
        /// Points at another NoteID; RemoveGroupNote deletes rows whose NoteID or MasterNoteID
        /// matches the IDs it is given.
        /// </summary>
        private int mMasterNoteID = -1;
        /// <summary>
        /// Creator's display name, looked up in SdlCache.Users by getCeratedByUserName rather than
        /// read from the database row.
        /// </summary>
        private string mCreatedByName;

        #endregion

        #region Public Properties
        /// <summary>
        /// Saved as NVarChar through SBase.Utils.SQLStringPar; Load and LoadAll read it back as
        /// string.Empty when the column is NULL.
        /// </summary>
        public string BDCReviewID { get; set; }
        public int MasterNoteID
        {
            get { return mMasterNoteID; }
            set { mMasterNoteID = value; }
        }
        public bool FirstEmployeeCompletes
        {
              get { return this.mFirstEmployeeCompletes; }
              set { this.mFirstEmployeeCompletes = value; }
          }
        public string EmployeeGroupName
        {
            get { return mEmployeeGroupName; }
            set { mEmployeeGroupName = value; }
        }
        public int EmployeeGroupID
        {
            get { return this.mEmployeeGroupID; }
            set { this.mEmployeeGroupID = value; }
        }
        public int UserCreatedID
        {
            get { return this.mUserCreatedID; }
            set { this.mUserCreatedID = value; }
        }
        /// <summary>
        /// Setting this has no effect on the database, since Save does not include it.
        /// </summary>
        public string EntityText
        {
              get { return this.mEntityText; }
              set { this.mEntityText = value; }
          }
        public int NoteEntityID
        {
              get { return this.mNoteEntityID; }
              set { this.mNoteEntityID = value; }
          }
        public int AccountID
        {
              get { return this.mAccountID; }
              set { this.mAccountID = value; }
          }
        public int QuoteID
        {
            get { return this.mQuoteID; }
            set { this.mQuoteID = value; }
        }
        public int ContactID
        {
            get { return this.mContactID; }
            set { this.mContactID = value; }
        }
        public bool IsReminded
        {
            get { return this.mIsReminded; }
            set { this.mIsReminded = value; }
        }
        /// <summary>
        /// Setting a positive value makes the next Save update the row with that NoteID instead of
        /// inserting a new one.
        /// </summary>
        public int NoteID
        {
            get { return this.mNoteID; }
            set { this.mNoteID = value; }
        }
        public string Description
        {
            get { return this.mDescription; }
            set { this.mDescription = value; }
        }
        public int UserID
        {
            get { return this.mUserID; }
            set { this.mUserID = value; }
        }
        /// <summary>
        /// The loaders give a reservation link precedence over every other link when they build
        /// EntityText.
        /// </summary>
        public int ReservationID
        {
            get { return this.mReservationID; }
            set { this.mReservationID = value; }
        }
        /// <summary>
        /// Save writes it as-is. The list loaders compare it against midnight of a day, so its time
        /// part decides whether a note falls on that day.
        /// </summary>
        public DateTime DueDate
        {
            get { return this.mDueDate; }
            set { this.mDueDate = value;
            }
        }
        public string FirstName
        {
            get { return this.mFirstName; }
            set { this.mFirstName = value; }
        }
        /// <summary>
        /// Last name of the assigned user from SdUsers, not of the creator.
        /// </summary>
        public string Lastname
        {
            get { return this.mLastName; }
            set { this.mLastName = value; }
        }
        public string CreatedByName
        {
            get { return mCreatedByName; }
            set { mCreatedByName = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// A positive ID loads that row. If no row matches, Load returns false and the result is
        /// ignored here. Because initialise is skipped, the string fields then stay null rather
        /// than empty. Zero or negative IDs give a blank note. Database errors from Load propagate
        /// as its wrapped exception.
        /// </summary>
        public SdlNote(int pNoteID)
        {
            if (pNoteID > 0)
            {
                this.Load(pNoteID);
            }
            else
            {
                this.initialise();
            }
        }
        /// <summary>
        /// Blank note with every field at its unset value.
        /// </summary>
        public SdlNote()
        {
            this.initialise();
        }
        /// <summary>
        /// Resets every field to its unset value: -1 for IDs, empty strings, false flags and the
        /// current time as due date. The list loaders rely on this before they overwrite fields
        /// from the reader.
        /// </summary>
        private void initialise()
        {
            this.mNoteID = -1;
            this.mDescription = "";
            this.mEntityText = "";
            this.mUserID = -1;
            this.mReservationID = -1;
            this.mNoteEntityID = -1;
            this.mDueDate = DateTime.Now;
            this.mFirstName = "";
            this.mLastName = "";
            this.mIsReminded = false;
            this.mContactID = -1;
            this.mAccountID = -1;
            this.mUserCreatedID = -1;
            this.mQuoteID = -1;
            this.mEmployeeGroupID = -1;
            this.mEmployeeGroupName = "";
            this.mFirstEmployeeCompletes = false;
            this.mMasterNoteID = -1;
            this.mCreatedByName = string.Empty;
            this.BDCReviewID = string.Empty;
        }

        #endregion

        #region Save Sql
        /// <summary>
        /// Inserts when mNoteID is zero or negative, otherwise updates the row with that NoteID.
        /// Returns true when the statement touched at least one row.
        /// </summary>
        public bool Save(int pActiveUserID)
        {
            string lSql = "";
            SqlConnection lConnection = SBase.Utils.newConnection();

            try
            {
                // A new note gets its key from SdlSequence before the insert, so the object
                // already carries that ID and its creator when the statement runs. A second Save
                // on the same object then takes the update branch.
                if (this.mNoteID <= 0)
                {
                    this.mNoteID = SdlSequence.GetNextValue("SdNotes");
                    this.mUserCreatedID = pActiveUserID;

                    lSql = "Insert Into SdNotes(Description,UserID,ReservationID,DueDate,Reminded,ContactID,AccountID,QuoteID,UserCreatedID,NoteID,EmployeeGroupID,FirstEmployeeCompletes,MasterNoteID,BDCReviewID)";
                    lSql += "VALUES(@Description,@UserID,@ReservationID,@DueDate,@Reminded,@ContactID,@AccountID,@QuoteID,@UserCreatedID,@NoteID,@EmployeeGroupID,@FirstEmployeeCompletes,@MasterNoteID,@BDCReviewID)";
                }
                else
                {
                    // The update rewrites every stored column, UserCreatedID included. The creator
                    // loaded from the row must therefore stay on the object, or the stored creator
                    // is overwritten.
                    lSql = "Update SdNotes Set Description=@Description,UserID=@UserID,ReservationID=@ReservationID,DueDate=@DueDate,Reminded=@Reminded,ContactID=@ContactID,AccountID=@AccountID,QuoteID=@QuoteID,UserCreatedID=@UserCreatedID,EmployeeGroupID=@EmployeeGroupID,FirstEmployeeCompletes=@FirstEmployeeCompletes,MasterNoteID=@MasterNoteID,BDCReviewID=@BDCReviewID";
                    lSql += " Where NoteID=@NoteID";

                }

                SqlCommand lCommand = new SqlCommand(lSql, lConnection);
                lCommand.CommandType = CommandType.Text;

                // Opening before the parameters are added is fine, because ADO.NET sends them only
                // when ExecuteNonQuery runs.
                lConnection.Open();
              
                lCommand.Parameters.Add("@Description", SqlDbType.VarChar).Value = this.mDescription;
                // Every foreign-key ID goes through SBase.Utils.SQLSetIdParm rather than being
                // bound directly, so the -1 unset value is converted the same way for each column.
                lCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mUserID);
                lCommand.Parameters.Add("@ReservationID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mReservationID);
                lCommand.Parameters.Add("@DueDate", SqlDbType.DateTime).Value = this.mDueDate;
                lCommand.Parameters.Add("@Reminded", SqlDbType.Bit).Value = this.mIsReminded;
                lCommand.Parameters.Add("@ContactID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mContactID);
                lCommand.Parameters.Add("@AccountID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mAccountID);
                lCommand.Parameters.Add("@QuoteID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mQuoteID);
                lCommand.Parameters.Add("@UserCreatedID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mUserCreatedID);
                lCommand.Parameters.Add("@EmployeeGroupID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mEmployeeGroupID);
                lCommand.Parameters.Add("@FirstEmployeeCompletes", SqlDbType.Bit).Value = this.mFirstEmployeeCompletes;
                lCommand.Parameters.Add("@MasterNoteID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mMasterNoteID);

                // @NoteID is the new key in the insert and the WHERE key in the update.
                lCommand.Parameters.Add("@NoteID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(this.mNoteID);
                lCommand.Parameters.Add("@BDCReviewID", SqlDbType.NVarChar).Value = SBase.Utils.SQLStringPar(BDCReviewID, true);
                                
                // An update that matches no row returns false instead of throwing.
                bool lRetVal = lCommand.ExecuteNonQuery() > 0;
                lConnection.Close();

                return lRetVal;
            }
            catch (Exception ex)
            {
                // Errors are logged, the connection is closed and the exception is rethrown
                // wrapped, so callers see failures as exceptions rather than as false.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                lConnection.Close();
                throw new Exception("Could not save the note to the database...", ex);
            }
        }
        #endregion

        #region Load Sql
        /// <summary>
        /// Builds the shared SELECT without a WHERE clause; callers append their own. Readers
        /// depend on these column positions: 0 NoteID, 1 Description, 2 UserID, 3 ReservationID, 4
        /// DueDate, 5-6 assigned user's names, 7 Reminded, 8 ContactID, 9 AccountID, 10 QuoteID, 11
        /// reservation text, 12 contact name, 13 account name, 14 quote text, 15 UserCreatedID, 16
        /// EmployeeGroupID, 17 group name, 18 member list, 19 FirstEmployeeCompletes, 20
        /// MasterNoteID, 21 BDCReviewID. Inserting a column shifts every index after it.
        /// </summary>
        private static string getNotesSQLStr()
        {
            StringBuilder lSqlStr = new StringBuilder();
            lSqlStr.Append("SELECT NoteID");
            lSqlStr.Append(",Description");
            lSqlStr.Append(",UserID");
            lSqlStr.Append(",ReservationID");
            lSqlStr.Append(",DueDate");
            // These correlated subqueries give NULL when UserID is NULL or matches no user, and
            // the readers turn that into empty strings.
            lSqlStr.Append(",(SELECT U.Firstname FROM SdUsers AS U WHERE U.UserID = SdNotes.UserID)");
            lSqlStr.Append(",(SELECT U.Lastname FROM SdUsers AS U WHERE U.UserID = SdNotes.UserID)");
            lSqlStr.Append(",Reminded");
            lSqlStr.Append(",ContactID");
            lSqlStr.Append(",AccountID");
            lSqlStr.Append(",QuoteID");
            // Column 11 depends on the reservation type. Reservations with IsConference or
            // IsConfRoom true show ' - Conf ' plus the group name; all others show ' - Room ' plus
            // the product name and the contact name. In SQL Server, string + NULL gives NULL, so
            // one missing part blanks the whole text.
            lSqlStr.Append(",(CASE WHEN");
            lSqlStr.Append(" ((SELECT IsConference FROM SdReservations WHERE ReservationID = SdNotes.ReservationID) = " + SBase.Utils.SQLBoolean(true) + ") OR ((SELECT IsConfRoom FROM SdReservations WHERE ReservationID = SdNotes.ReservationID) = " + SBase.Utils.SQLBoolean(true) + ")");
            lSqlStr.Append(" THEN ' - Conf ' + (SELECT GroupName FROM SdReservations WHERE ReservationID = SdNotes.ReservationID)");
            // Contact and account table names come from SdlCache.GetSharedTableName at run time.
            // ISNULL guards only the first name, so a NULL last name still makes the name NULL.
            lSqlStr.Append(" ELSE ' - Room ' + (SELECT Name FROM SdlProducts WHERE ProductID = (SELECT ProductID FROM SdReservations WHERE ReservationID = SdNotes.ReservationID)) +' ' + (SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = (SELECT ContactID FROM SdReservations WHERE ReservationID = SdNotes.ReservationID))");
            lSqlStr.Append(" END)");
            lSqlStr.Append(",(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdNotes.ContactID)");
            lSqlStr.Append(",(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdNotes.AccountID)");
            // Column 14 is ' - (Quote) ' plus the quote's contact name. The loaders prefix the
            // QuoteID, so QuoteID 17 gives '17 - (Quote) ' followed by the name.
            lSqlStr.Append(",' - (Quote) ' + (SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = (SELECT ContactID FROM SdQuotes WHERE QuoteID = SdNotes.QuoteID))");
            lSqlStr.Append(",UserCreatedID");
            lSqlStr.Append(",EmployeeGroupID");
            lSqlStr.Append(",(SELECT G.GroupName FROM SdlEmployeeGroups G WHERE G.EmployeeGroupID=SdNotes.EmployeeGroupID)");
            // Column 18 joins the names of the group's members with FOR XML PATH(''). Each member
            // adds 'Firstname Lastname, ', so the result ends with ', '.
            lSqlStr.Append(",(SELECT CAST((SELECT U.Firstname + ' ' + U.Lastname FROM SdUsers U WHERE U.UserID = Sx.UserID) AS NVARCHAR) + ', ' as [text()] FROM SxEmployeeGroups Sx WHERE Sx.EmployeeGroupID = SdNotes.EmployeeGroupID  FOR XML PATH(''))");
            lSqlStr.Append(",FirstEmployeeCompletes");
            lSqlStr.Append(",MasterNoteID");
            lSqlStr.Append(",BDCReviewID");
            lSqlStr.Append(" FROM SdNotes");
            return lSqlStr.ToString();
        
        }

        /// <summary>
        /// Loads a note from the database...
        /// </summary>
        /// <param name="pNoteID">the id of the note</param>
        /// <returns>true/false on sucessful load</returns>
        public bool Load(int pNoteID)
        {
            // Zero or negative IDs return false without touching the database or the object's
            // fields. Otherwise the method returns true only when a row was found and copied into
            // this object.
            if (pNoteID <= 0) return false;
            bool lLoaded = false;

            try
            {
                // The ID is an int, so its string form holds only digits and a sign.
                string lSqlStr =  getNotesSQLStr() + " WHERE NoteID=" +  pNoteID.ToString();
                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lCommand = new SqlCommand(lSqlStr, lConnection))
                    {
                        using (SqlDataReader reader = lCommand.ExecuteReader())
                        {
                            // Only the first row is read; if none is returned, lLoaded stays false
                            // and no field changes.
                            if (reader.Read())
                            {
                                // Each nullable column maps to the same unset values initialise
                                // uses: -1, an empty string or false.
                                this.mNoteID = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                                this.mDescription = reader.IsDBNull(1) ? "" : reader.GetString(1);
                                this.mUserID = reader.IsDBNull(2) ? -1 : reader.GetInt32(2);
                                this.mReservationID = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
                                this.mDueDate = reader.GetDateTime(4);
                                this.mFirstName = reader.IsDBNull(5) ? "" : reader.GetString(5);
                                this.mLastName = reader.IsDBNull(6) ? "" : reader.GetString(6);
                                this.IsReminded = reader.IsDBNull(7) ? false : reader.GetBoolean(7);
                                this.mContactID = reader.IsDBNull(8) ? -1 : reader.GetInt32(8);
                                this.mAccountID = reader.IsDBNull(9) ? -1 : reader.GetInt32(9);
                                this.mQuoteID = reader.IsDBNull(10) ? -1 : reader.GetInt32(10);
                                // The group ID is read before the branches below because the group
                                // branch tests it.
                                this.mEmployeeGroupID = reader.IsDBNull(16) ? -1 : reader.GetInt32(16);

                                // Priority runs reservation, contact, account, quote, user, then
                                // group, and the first positive ID decides. For example,
                                // ReservationID 42 with column 11 equal to ' - Conf Sales' gives
                                // '42 - Conf Sales', even when a contact is also linked.
                                if (this.mReservationID > 0)
                                {
                                    this.mEntityText = this.mReservationID.ToString() + (reader.IsDBNull(11) ? "" : reader.GetString(11));
                                }
                                else if (this.mContactID > 0)
                                {
                                    this.mEntityText = (reader.IsDBNull(12) ? "" : reader.GetString(12));
                                }
                                else if (this.mAccountID > 0)
                                {
                                    this.mEntityText = (reader.IsDBNull(13) ? "" : reader.GetString(13));
                                }
                                else if (this.mQuoteID > 0)
                                {
                                    this.mEntityText = this.mQuoteID.ToString() + (reader.IsDBNull(14) ? "" : reader.GetString(14));
                                }
                                else if (this.mUserID > 0)
                                {
                                    // A note linked only to a user gets the fixed text 'User'.
                                    this.mEntityText = ("User");
                                }
                                else if (this.mEmployeeGroupID > 0)
                                {
                                    // This branch fills the group name instead of the entity text,
                                    // so mEntityText keeps its previous value. When Load is
                                    // reached through the constructor, that value is null.
                                    this.mEmployeeGroupName = (reader.IsDBNull(17) ? "" : reader.GetString(17));
                                   
                                }
                                else
                                {
                                    this.mEntityText = "";
                                }
                                this.mUserCreatedID = reader.IsDBNull(15) ? -1 : reader.GetInt32(15);
                                this.mFirstEmployeeCompletes = reader.IsDBNull(19) ? false : reader.GetBoolean(19);
                                this.mMasterNoteID = reader.IsDBNull(20) ? -1 : reader.GetInt32(20);
                                BDCReviewID = reader.IsDBNull(21) ? string.Empty : reader.GetString(21);
                                // The creator's name comes from the in-memory user cache; a
                                // creator missing there yields an empty name.
                                mCreatedByName = getCeratedByUserName(mUserCreatedID);
                                lLoaded = true;
                            }
                        }
                    }
                }
                return lLoaded;
            }
            catch (Exception ex)
            {
              
                // The wrapped exception carries the original cause. Nothing is logged here, unlike
                // Save.
                throw new Exception("Could not load note...", ex);
            }
        }

        /// <summary>
        /// Scans SdlCache.Users and returns the first user with a matching ID as 'Firstname
        /// Lastname', trimmed. An empty first name leaves just the last name. Returns string.Empty
        /// when no user matches, which includes -1.
        /// </summary>
        private static string getCeratedByUserName(int pUserCreatedID)
        {
            string CreateUserName = string.Empty;
            foreach (SdlUser lUser in SdlCache.Users)
            {
                              
                if (lUser.UserID == pUserCreatedID)
                {
                    
                    CreateUserName = (lUser.Firstname + " " + lUser.Lastname).Trim();
                    break;
                }
            }
            
            return CreateUserName;
        }


        /// <summary>
        /// Loads all the notes out of the database based on the criteria
        /// </summary>
        /// <returns>List of Notes</returns>
        public static System.Collections.Generic.List<SdlNote> LoadAll(int pUserID, bool pReminded, bool pDailyReminder, Enums.NoteEntity pNoteEntity, int pEntityID, DateTime? pActiveDate = null)
        {

            // Returns null rather than an empty list when nothing matches, so callers must check
            // for null. The other list loaders in this class return empty lists.
            string lWhereClause = "";
            System.Collections.Generic.List<SdlNote> lNotesList = new System.Collections.Generic.List<SdlNote>();

            try
            {
                // Where Clause...
                if (pUserID > 0)
                {
                    // With a user, a note qualifies if it is assigned to that user, or assigned to
                    // nobody and no group, or if it is a group note with FirstEmployeeCompletes
                    // set and the user belongs to that group. In every case Reminded must equal
                    // pReminded.
                    lWhereClause = " WHERE (UserID =" + pUserID.ToString() + " OR (UserID IS NULL AND EmployeeGroupID IS NULL) OR (SdNotes.FirstEmployeeCompletes= " + SBase.Utils.SQLBoolean(true) + " AND " + pUserID.ToString() + " IN (SELECT SxEmployeeGroups.UserID FROM SxEmployeeGroups WHERE SxEmployeeGroups.EmployeeGroupID = SdNotes.EmployeeGroupID)) ) AND Reminded = " + SBase.Utils.SQLBoolean(pReminded);
                }
                else
                {
                    // With no user (0 or less), only the Reminded filter applies, so notes of
                    // every user and group can be returned.
                    lWhereClause = " WHERE Reminded = " + SBase.Utils.SQLBoolean(pReminded);
                }

                // Entity filters are ANDed onto the user filter; None adds nothing.
                if (pNoteEntity != Enums.NoteEntity.None)
                {
                    switch (pNoteEntity)
                    {
                        case Enums.NoteEntity.Reservation:
                            lWhereClause += " AND ReservationID = " + pEntityID.ToString();
                            break;
                        case Enums.NoteEntity.Contact:
                            lWhereClause += " AND ContactID = " + pEntityID.ToString();
                            break;
                        case Enums.NoteEntity.Company:
                            lWhereClause += " AND AccountID = " + pEntityID.ToString();
                            break;
                        case Enums.NoteEntity.Quote:
                            lWhereClause += " AND QuoteID = " + pEntityID.ToString();
                            break;
                        case Enums.NoteEntity.User:
                            // The User kind uses the same group-membership test as above. It also
                            // requires the note not to be linked to a reservation, contact,
                            // account or quote.
                            lWhereClause += " AND (UserID = " + pEntityID.ToString() + "  OR (SdNotes.FirstEmployeeCompletes= " + SBase.Utils.SQLBoolean(true) + " AND " + pEntityID.ToString() + " IN (SELECT SxEmployeeGroups.UserID FROM SxEmployeeGroups WHERE SxEmployeeGroups.EmployeeGroupID = SdNotes.EmployeeGroupID)) )  AND ReservationID IS NULL AND ContactID IS NULL AND AccountID IS NULL AND QuoteID IS NULL";
                            break;
                        case Enums.NoteEntity.EmployeeGroups:
                            lWhereClause += " AND EmployeeGroupID = " + pEntityID.ToString();
                            break;
                    }

                }

                // Append Today Dates
                if (pDailyReminder)
                {
                    // Both flags add the same condition; they differ only in the value bound
                    // below.
                    lWhereClause += " AND DueDate <= @DueDate";
                }
                else if (pActiveDate.HasValue)
                {
                    lWhereClause += " AND DueDate <= @DueDate";
                }

                // The WHERE clause follows the shared SELECT, which ends with FROM SdNotes, so
                // unqualified columns refer to that table.
                string lSqlStr = getNotesSQLStr() + lWhereClause;

                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lCommand = new SqlCommand(lSqlStr, lConnection))
                    {
                        // @DueDate is always bound, even when the SQL does not use it. pActiveDate
                        // keeps its time of day, while the default is midnight today. So with
                        // pDailyReminder and no date, a note due at 09:00 today is excluded and
                        // one due yesterday is included.
                        lCommand.Parameters.Add("@DueDate", SqlDbType.DateTime).Value = pActiveDate.HasValue ? pActiveDate : DateTime.Now.Date;

                        using (SqlDataReader reader = lCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Constructing with -1 runs initialise, so every field starts at
                                // its unset value and the group-only branch leaves mEntityText
                                // empty.
                                SdlNote lNote = new SdlNote(-1);
                                lNote.mNoteID = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                                lNote.mDescription = reader.IsDBNull(1) ? "" : reader.GetString(1);
                                lNote.mUserID = reader.IsDBNull(2) ? -1 : reader.GetInt32(2);
                                lNote.mReservationID = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
                                lNote.mDueDate = reader.GetDateTime(4);
                                lNote.mFirstName = reader.IsDBNull(5) ? "" : reader.GetString(5);
                                lNote.mLastName = reader.IsDBNull(6) ? "" : reader.GetString(6);
                                lNote.mIsReminded = reader.IsDBNull(7) ? false : reader.GetBoolean(7);
                                lNote.mContactID = reader.IsDBNull(8) ? -1 : reader.GetInt32(8);
                                lNote.mAccountID = reader.IsDBNull(9) ? -1 : reader.GetInt32(9);
                                lNote.mQuoteID = reader.IsDBNull(10) ? -1 : reader.GetInt32(10);
                                lNote.mEmployeeGroupID = reader.IsDBNull(16) ? -1 : reader.GetInt32(16);

                                if (lNote.mReservationID > 0)
                                {
                                    lNote.mEntityText = lNote.mReservationID.ToString() + (reader.IsDBNull(11) ? "" : reader.GetString(11));
                                }
                                else if (lNote.mContactID > 0)
                                {
                                    lNote.mEntityText = (reader.IsDBNull(12) ? "" : reader.GetString(12));
                                }
                                else if (lNote.mAccountID > 0)
                                {
                                    lNote.mEntityText = (reader.IsDBNull(13) ? "" : reader.GetString(13));
                                }
                                else if (lNote.mQuoteID > 0)
                                {
                                    lNote.mEntityText = lNote.QuoteID.ToString() + (reader.IsDBNull(14) ? "" : reader.GetString(14));
                                }
                                else if (lNote.mEmployeeGroupID > 0 && lNote.UserID <= 0)
                                {
                                    // The group branch is checked before the user branch, but only
                                    // when no user is set. A note with both a user and a group
                                    // therefore still shows 'User', which matches Load's result.
                                    lNote.mEmployeeGroupName = (reader.IsDBNull(17) ? "" : reader.GetString(17));                                
                                }
                                else if (lNote.mUserID > 0)
                                {
                                    lNote.EntityText = ("User");
                                }
                                else
                                {
                                    lNote.mEntityText = "";
                                }

                                lNote.mUserCreatedID = reader.IsDBNull(15) ? -1 : reader.GetInt32(15);

                                lNote.mFirstEmployeeCompletes = reader.IsDBNull(19) ? false : reader.GetBoolean(19);
                                lNote.mMasterNoteID = reader.IsDBNull(20) ? -1 : reader.GetInt32(20);
                                lNote.BDCReviewID = reader.IsDBNull(21) ? string.Empty : reader.GetString(21);

                                lNote.mCreatedByName = getCeratedByUserName(lNote.mUserCreatedID);
                                lNotesList.Add(lNote);                                
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
               

                throw new Exception("Could not load the notes out of the database...", ex);
            }

            return (lNotesList.Count > 0 ? lNotesList : null);
        }

        /// <summary>
        /// Loads the Overdue Notes out the database
        /// </summary>
        /// <returns>A list of Overdue notes</returns>
        public static System.Collections.Generic.List<SdlNote> LoadAllOverdue(int pUserID, DateTime pDate)
        {


            // Returns open notes due at or before midnight of pDate, optionally only those whose
            // UserID equals pUserID. Unlike LoadAll, the user filter ignores group membership and
            // unassigned notes, and an empty result is an empty list.
            System.Collections.Generic.List<SdlNote> lNotesList = new System.Collections.Generic.List<SdlNote>();

            try
            {
                string  lSqlStr =  getNotesSQLStr() + " WHERE Reminded = " + SBase.Utils.SQLBoolean(false) + " AND DueDate <= @DueDate" + (pUserID > 0 ? " AND UserID=" + pUserID.ToString() : "");

                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lCommand = new SqlCommand(lSqlStr, lConnection))
                    {
                        // pDate.Date drops the time, so notes due later on pDate itself are not
                        // included.
                        lCommand.Parameters.Add("@DueDate", SqlDbType.DateTime).Value = pDate.Date;

                        using (SqlDataReader reader = lCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                SdlNote lNote = new SdlNote(-1);

                                lNote.mNoteID = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                                lNote.mDescription = reader.IsDBNull(1) ? "" : reader.GetString(1);
                                lNote.mUserID = reader.IsDBNull(2) ? -1 : reader.GetInt32(2);
                                lNote.mReservationID = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
                                lNote.mDueDate = reader.GetDateTime(4);
                                lNote.mFirstName = reader.IsDBNull(5) ? "" : reader.GetString(5);
                                lNote.mLastName = reader.IsDBNull(6) ? "" : reader.GetString(6);
                                lNote.mIsReminded = reader.IsDBNull(7) ? false : reader.GetBoolean(7);
                                lNote.mContactID = reader.IsDBNull(8) ? -1 : reader.GetInt32(8);
                                lNote.mAccountID = reader.IsDBNull(9) ? -1 : reader.GetInt32(9);
                                lNote.mQuoteID = reader.IsDBNull(10) ? -1 : reader.GetInt32(10);
                                lNote.mEmployeeGroupID = reader.IsDBNull(16) ? -1 : reader.GetInt32(16);

                                // The same entity-text priority as LoadAll applies here, including
                                // the group check before the user check.
                                if (lNote.mReservationID > 0)
                                {
                                    lNote.mEntityText = lNote.mReservationID.ToString() + (reader.IsDBNull(11) ? "" : reader.GetString(11));
                                }
                                else if (lNote.mContactID > 0)
                                {
                                    lNote.mEntityText = (reader.IsDBNull(12) ? "" : reader.GetString(12));
                                }
                                else if (lNote.mAccountID > 0)
                                {
                                    lNote.mEntityText = (reader.IsDBNull(13) ? "" : reader.GetString(13));
                                }
                                else if (lNote.mQuoteID > 0)
                                {
                                    lNote.mEntityText = lNote.mQuoteID.ToString() + (reader.IsDBNull(14) ? "" : reader.GetString(14));
                                }
                                else if (lNote.mEmployeeGroupID > 0 && lNote.UserID <= 0)
                                {
                                    lNote.mEmployeeGroupName = (reader.IsDBNull(17) ? "" : reader.GetString(17));
                                }
                                else if (lNote.mUserID > 0)
                                {
                                    lNote.EntityText = ("User");
                                }
                                else
                                {
                                    lNote.mEntityText = "";
                                }

                                lNote.mUserCreatedID = reader.IsDBNull(15) ? -1 : reader.GetInt32(15);
                                lNote.mFirstEmployeeCompletes = reader.IsDBNull(19) ? false : reader.GetBoolean(19);
                                lNote.mMasterNoteID = reader.IsDBNull(20) ? -1 : reader.GetInt32(20);

                                lNote.mCreatedByName = getCeratedByUserName(lNote.mUserCreatedID);
                                lNotesList.Add(lNote);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the Overdue notes out of the database...", ex);
            }


            return lNotesList;
        }

        /// <summary>
        /// Load all notes regardless who or anything else
        /// </summary>
        /// <param name="pUserID">User the note is assigned to, to 0</param>
        /// <param name="pDate">Date the note is due</param>
        /// <returns>Set of all notes</returns>
        public static System.Collections.Generic.List<SdlNote> LoadAllNotes(int pUserID, DateTime pDate)
        {

            // Returns open notes, optionally for one due day and one assigned user. A pDate of
            // DateTime.MinValue disables the date filter, and a pUserID of 0 or less disables the
            // user filter.
            System.Collections.Generic.List<SdlNote> lNotesList = new System.Collections.Generic.List<SdlNote>();

            try
            {
                // The date test is equality with midnight of pDate, so only notes whose DueDate
                // has no time part match that day.
                string lSqlStr =  getNotesSQLStr() + " WHERE Reminded=" + SBase.Utils.SQLBoolean(false) + (pDate != DateTime.MinValue ? " AND DueDate = @DueDate" : "") + (pUserID > 0 ? " AND UserID=" + pUserID.ToString() : "");

                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lCommand = new SqlCommand(lSqlStr, lConnection))
                    {
                        // The parameter is bound only when the SQL above contains it, so both
                        // tests must change together.
                        if (pDate != DateTime.MinValue)
                        {
                            lCommand.Parameters.Add("@DueDate", SqlDbType.DateTime).Value = pDate.Date;
                        }

                        using (SqlDataReader reader = lCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                SdlNote lNote = new SdlNote(-1);
                                lNote.mNoteID = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                                lNote.mDescription = reader.IsDBNull(1) ? "" : reader.GetString(1);
                                lNote.mUserID = reader.IsDBNull(2) ? -1 : reader.GetInt32(2);
                                lNote.mReservationID = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
                                lNote.mDueDate = reader.GetDateTime(4);
                                lNote.mFirstName = reader.IsDBNull(5) ? "" : reader.GetString(5);
                                lNote.mLastName = reader.IsDBNull(6) ? "" : reader.GetString(6);
                                lNote.mIsReminded = reader.IsDBNull(7) ? false : reader.GetBoolean(7);
                                lNote.mContactID = reader.IsDBNull(8) ? -1 : reader.GetInt32(8);
                                lNote.mAccountID = reader.IsDBNull(9) ? -1 : reader.GetInt32(9);
                                lNote.mQuoteID = reader.IsDBNull(10) ? -1 : reader.GetInt32(10);
                                lNote.mEmployeeGroupID = reader.IsDBNull(16) ? -1 : reader.GetInt32(16);

                                // The same entity-text priority as LoadAll applies here.
                                if (lNote.mReservationID > 0)
                                {
                                    lNote.mEntityText = lNote.mReservationID.ToString() + (reader.IsDBNull(11) ? "" : reader.GetString(11));
                                }
                                else if (lNote.mContactID > 0)
                                {
                                    lNote.mEntityText = (reader.IsDBNull(12) ? "" : reader.GetString(12));
                                }
                                else if (lNote.mAccountID > 0)
                                {
                                    lNote.mEntityText = (reader.IsDBNull(13) ? "" : reader.GetString(13));
                                }
                                else if (lNote.mQuoteID > 0)
                                {
                                    lNote.mEntityText = lNote.QuoteID.ToString() + (reader.IsDBNull(14) ? "" : reader.GetString(14));
                                }
                                else if (lNote.mEmployeeGroupID > 0 && lNote.UserID <= 0)
                                {
                                    lNote.mEmployeeGroupName = (reader.IsDBNull(17) ? "" : reader.GetString(17));
                                }
                                else if (lNote.mUserID > 0)
                                {
                                    lNote.EntityText = ("User");
                                }
                                else
                                {
                                    lNote.mEntityText = "";
                                }

                                lNote.mUserCreatedID = reader.IsDBNull(15) ? -1 : reader.GetInt32(15);
                                lNote.mFirstEmployeeCompletes = reader.IsDBNull(19) ? false : reader.GetBoolean(19);
                                lNote.mMasterNoteID = reader.IsDBNull(20) ? -1 : reader.GetInt32(20);
                                lNote.mCreatedByName = getCeratedByUserName(lNote.mUserCreatedID);
                                lNotesList.Add(lNote);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the Overdue notes out of the database...", ex);
            }


            return lNotesList;
        }

        /// <summary>
        /// Returns true when at least one open note (Reminded unset) is linked to the given entity,
        /// checked through SBase.Utils.RowsExist on SdNotes. For the User kind, only notes assigned
        /// directly to that user, with no reservation, contact, account or quote, count. Group
        /// membership is not considered, unlike LoadAll.
        /// </summary>
        public static bool Exist(int pEntityID, Enums.NoteEntity pNoteEntity)
        {
            string lWhereClause = "";
          

            lWhereClause = " WHERE Reminded = " + SBase.Utils.SQLBoolean(false);

            // With None, only the Reminded filter remains, so any open note at all makes the
            // result true.
            if (pNoteEntity != Enums.NoteEntity.None)
            {
                switch (pNoteEntity)
                {
                    case Enums.NoteEntity.Reservation:
                        lWhereClause += " AND ReservationID = " + pEntityID.ToString();
                        break;
                    case Enums.NoteEntity.Contact:
                        lWhereClause += " AND ContactID = " + pEntityID.ToString();
                        break;
                    case Enums.NoteEntity.Company:
                        lWhereClause += " AND AccountID = " + pEntityID.ToString();
                        break;
                    case Enums.NoteEntity.Quote:
                        lWhereClause += " AND QuoteID = " + pEntityID.ToString();
                        break;
                    case Enums.NoteEntity.User:
                        lWhereClause += " AND UserID = " + pEntityID.ToString() + " AND ReservationID IS NULL AND ContactID IS NULL AND AccountID IS NULL AND QuoteID IS NULL";
                        break;
                }
            }

            return SBase.Utils.RowsExist("SdNotes", "NoteID", lWhereClause);
        }

        /// <summary>
        /// Transfers notes from a quote to a reservation 
        /// </summary>
        /// <param name="pQuoteID">The Quote ID that need to be transferd</param>
        /// <param name="pReservationID">The Reservation the quote needs to be transferd to</param>
        /// <returns>True if transfer is successfully</returns>
        public static bool TransferNoteFromQuoteToReservation(int pQuoteID, int pReservationID)
        {
            // Moves every note of the quote to the reservation and sets QuoteID to the value
            // SQLSetIdParm gives for -1, the same value Save sends for an unset ID. Returns true
            // when any row changed. A quote ID of 0 or less returns false without opening the
            // connection.
            string lSqlStr = "";
            bool lRetVal = false;

            SqlConnection lConnection = SBase.Utils.newConnection();

            try
            {
                lSqlStr = "UPDATE SdNotes SET ReservationID=@ReservationID,QuoteID=@QuoteID WHERE QuoteID=@QuoteIDWhere";

                if (pQuoteID > 0)
                {
                    SqlCommand lCommand = new SqlCommand(lSqlStr, lConnection);
                    lCommand.CommandType = CommandType.Text;


                    lConnection.Open();
                    lCommand.Parameters.Add("@ReservationID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(pReservationID);
                    lCommand.Parameters.Add("@QuoteID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(-1);
                    // A separate @QuoteIDWhere is needed because @QuoteID already holds the new
                    // value being written.
                    lCommand.Parameters.Add("@QuoteIDWhere", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(pQuoteID);

                    lRetVal = lCommand.ExecuteNonQuery() > 0;
                    lConnection.Close();
                }
            }
            catch (Exception ex)
            {
                lRetVal = false;
                lConnection.Close();
                // Failures close the connection and rethrow the exception wrapped, as Save does.
                throw new Exception("Could not transfer note from quote to reservation...", ex);
            }

            return lRetVal;
        }
        #endregion
        /// <summary>
        /// Mark note/s as complete
        /// </summary>
        /// <param name="pNoteIDs">List of NoteIDs</param>
        /// <returns>True/False</returns>
        public static bool MarkCompleted(List<int> pNoteIDs)
        {
            bool lRetVal = false;
            // Null or empty input returns false without running a query.
            if (pNoteIDs == null || pNoteIDs.Count <= 0)
            {
                return false;
            }
            try
            {
                // One statement completes all the IDs. Each description gets ' - Note completed
                // on' plus today's server date in style 103 (dd/mm/yyyy), and Reminded is set. For
                // example, IDs [3, 7] give 'WHERE NoteID IN (3,7)'. A repeated ID updates its row
                // once. The list holds ints, so only digits and minus signs enter the SQL.
                string lSql = "UPDATE SdNotes SET Description=(Description + ' - Note completed on' + CONVERT(VARCHAR(10), GETDATE(), 103)), Reminded=" + SBase.Utils.SQLBoolean(true) + " WHERE NoteID IN (" + string.Join(",", pNoteIDs.Select(x => x.ToString()).ToArray()) + ")";
                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lCommand = new SqlCommand(lSql, lConnection))
                    {
                        // True when at least one listed note existed and was updated.
                        lRetVal = (lCommand.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not Complete Notes...", ex);
            }
            return lRetVal;

        }

        /// <summary>
        /// Counts the group's open notes: MarkCompleted sets Reminded, so open notes have it unset.
        /// </summary>
        public static bool ActiveNotesOnGroup(int pEmployeeGroupID)
        {
            // Returns true when the count of open notes for the group is above zero.
            bool lRetVal = false;
            try
            {
                string lSql = "SELECT COUNT(NoteID) FROM SdNotes WHERE Reminded=" + SBase.Utils.SQLBoolean(false) + " AND EmployeeGroupID=" + pEmployeeGroupID.ToString();
                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lCommand = new SqlCommand(lSql, lConnection))
                    {
                        using (SqlDataReader lReader = lCommand.ExecuteReader())
                        {
                            // COUNT always returns exactly one row; a group with no open notes
                            // yields 0 and therefore false.
                            if (lReader.HasRows && lReader.Read())
                            {
                                lRetVal = (SBase.Utils.SQLGetId(lReader, 0) > 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                // Any error is logged and returns true, so a failed check reads as 'the group
                // still has open notes'.
                lRetVal = true;
            }
            return lRetVal;

        }

        /// <summary>
        /// Deletes, within one employee group, the rows whose NoteID or MasterNoteID equals
        /// pMasterNoteID or pNoteID. For example, group 5, master 10 and note 12 removes rows of
        /// group 5 with NoteID 10 or 12, plus rows pointing to 10 or 12 through MasterNoteID. Rows
        /// of other groups are kept.
        /// </summary>
        public static bool RemoveGroupNote(int pEmployeeGroupID, int pMasterNoteID, int pNoteID)
        {
            bool lRetVal = false;
            try
            {
                string lSql = "DELETE FROM SdNotes WHERE EmployeeGroupID = " + pEmployeeGroupID.ToString() + " AND (NoteID = " + pMasterNoteID.ToString() + " OR MasterNoteID = " + pMasterNoteID.ToString() + " OR NoteID = " + pNoteID.ToString() + " OR MasterNoteID = " + pNoteID.ToString() + ")";
                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lCommand = new SqlCommand(lSql, lConnection))
                    {
                        // True when anything was deleted. Errors are logged and return false
                        // instead of throwing, unlike Save and the loaders.
                        lRetVal = (lCommand.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                lRetVal = false;
            }
            return lRetVal;
        }


       
    }
}
