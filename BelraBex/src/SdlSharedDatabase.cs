/*
 * Copies contact and account records from this venue's own database into a shared contact
 * database, then rewrites local foreign keys so that both sides use the shared IDs.
 * SyncDatabaseInfo opens two connections held in static fields. It first copies missing lookup
 * rows and builds local-to-shared ID maps. It then runs a contact pass and an account pass, each
 * on a worker thread that the caller joins. Unmatched rows are inserted on the shared side under
 * IDs drawn from SdlSequence. Matched rows whose IDs differ trigger UPDATE batches over every
 * local column holding that key, guarded by temporary Merged_ flag columns that are added, reset
 * between passes and dropped at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using SBase;

namespace BelraBex
{
    public class SdlSharedDatabase
    {
        /// <summary>
        /// Name of the shared database, taken from the active venue; it qualifies the target table
        /// in the contact and account INSERT statements.
        /// </summary>
        private static string mSharedDBName = "";
        /// <summary>
        /// Holds the INSERT prefix for the current contact; rebuilt for every contact because each
        /// build embeds a newly drawn sequence ID.
        /// </summary>
        private static string mCreateContactSQLString = "";
        /// <summary>
        /// Holds the INSERT prefix for the current account; rebuilt per account for the same reason
        /// as the contact string.
        /// </summary>
        private static string mCreateAccountSQLString = "";
        /// <summary>
        /// Connection to the shared database; every insert and update of shared rows runs on it.
        /// </summary>
        private static SqlConnection mMasterSQLCon = null;
        /// <summary>
        /// Connection to this venue's own database; reads of local rows, the Merged_ column
        /// statements and the ID-rewriting batches run on it.
        /// </summary>
        private static SqlConnection mSlaveSQLCon = null;
        /// <summary>
        /// Venue server number; values above 1 make the copy paths write image, rate and user IDs
        /// into per-server columns suffixed with this number.
        /// </summary>
        private static int mServerNo = -1;
        /// <summary>
        /// When non-null, executeSlaveDBCommand enlists its batches in it, and SyncDatabaseInfo
        /// rolls it back after a failure.
        /// </summary>
        private static SqlTransaction mSQLTransaction = null;
        /// <summary>
        /// Table list loaded lazily from SdlCache.Tables by the first method that needs it, then
        /// reused by every later schema walk.
        /// </summary>
        private static List<Table> mDatabaseTables = null;
        /// <summary>
        /// Hand-off slot for an exception thrown on a worker thread; cleared before each pass and
        /// rethrown by startSynchronization on the calling thread.
        /// </summary>
        private static Exception mThreadException = null;

        #region Structures

        /// <summary>
        /// One row of the name join between local and shared SdAccounts: MasterAccountID is the
        /// shared ID, AccountID the local one, and the four remaining IDs are local values destined
        /// for per-server columns.
        /// </summary>
        private struct AccountSyncStruct
        {
            public int AccountID;
            public string AccountName;
            public int MasterAccountID;
            public int RateNameID;
            public int RealTime_RateNameID;
            public int Responsible_UserID;
            public int PosAccRateNameID;
        }

        /// <summary>
        /// Local contact fields used to find a matching shared contact; ImageID is carried so that
        /// the per-server image column can be filled on a match.
        /// </summary>
        private struct ContactSyncStruct
        {
            public int ContactID;
            public string FirstName;
            public string LastName;
            public string Email;
            public string CellNumber;
            public int ImageID;
        }

        /// <summary>
        /// Receives the ID columns returned by an INSERT ... OUTPUT clause. The contact path fills
        /// the contact and lookup fields; the account path fills AccountID, three lookups and the
        /// four rate and user fields. Any field not read keeps its default of 0.
        /// </summary>
        private struct SecondaryTablesDataSyncStruct
        {
            public int ContactID;
            public int TitleID;
            public int ContactText1ID;
            public int ContactText2ID;
            public int RelationshipTypeID;
            public int LanguageID;
            public int EthnicityID;
            public int ReligionID;
            public int StatusID;
            public int ImageID;

            //Accounts
            public int AccountID;
            public int RateNameID;
            public int RealTime_RateNameID;
            public int Responsible_UserID;
            public int PosAccRateNameID;

            public int CountryID;
            public int CCardTypeID;
            public int BankAccountTypeID;
        }
        #endregion

        #region Sync Database Info
        /// <summary>
        /// Runs the full sync. It returns false when sharing is off, when both connections name the
        /// same database, or when the connection check between passes fails. On an exception it
        /// logs the error, rolls back any open transaction, drops the Merged_ columns and blanks
        /// the venue's ContactDatabaseName in the cache. The finally block drops the Merged_
        /// columns and closes both connections on every path, including after the return inside the
        /// try block.
        /// </summary>
        public static bool SyncDatabaseInfo()
        {
            bool lSyncWasAbsolutelySuccessfull = false;
            try
            {
                if (!SdlCache.ActiveVenue.ShareContactDatabase())
                {
                    SBase.Utils.WriteLog("There is no shared database name specified. Please verify whether details are correct and try again.", SBase.Utils.LogType.EXCEPTION);
                    return false;
                }

                mServerNo = SdlCache.ActiveVenue.ServerNo;
                mSharedDBName = SdlCache.ActiveVenue.ContactDatabaseName;
                mMasterSQLCon = SBase.Utils.newSharedContactsConnection(mSharedDBName);
                mSlaveSQLCon = SBase.Utils.newConnection();

                // Compares the database names case-insensitively. The same name on both
                // connections would make the sync read from and write into one database, so the
                // shared name is blanked in the cache before the method returns false.
                if (mMasterSQLCon.Database.ToString().ToLower() == mSlaveSQLCon.Database.ToString().ToLower())
                {
                    SBase.Utils.WriteLog("The shared database name is incorrect.The server is trying to sync data to the same database. From '" + mSlaveSQLCon.Database.ToString() + "' To '" + mMasterSQLCon.Database.ToString() + "'.", SBase.Utils.LogType.EXCEPTION);
                    SdlCache.ActiveVenue.ContactDatabaseName = "";
                    return false;
                }

                // Lookup rows must be copied and mapped before the contact pass, because
                // updateMasterContactLinkIDs reads the maps this fills.
                getSecondaryTablesData();
                // The contact pass runs first; its addMergedCollumns call creates the flag columns
                // that the account pass later resets.
                lSyncWasAbsolutelySuccessfull = startSynchronization(true);
                if (lSyncWasAbsolutelySuccessfull)
                {
                    // Checked between passes, so the account pass is not started against a shared
                    // database that does not answer.
                    if (!SBase.Utils.CheckSQLConnection(mSharedDBName))
                    {
                        SBase.Utils.WriteLog("Could not connect to shared Database, '" + mSharedDBName + "'.", SBase.Utils.LogType.EXCEPTION);
                        lSyncWasAbsolutelySuccessfull = false;
                    }

                    if (lSyncWasAbsolutelySuccessfull)
                        lSyncWasAbsolutelySuccessfull = startSynchronization(false);
                }
                // The finally block still runs after this return, so cleanup happens on the
                // success path too.
                return lSyncWasAbsolutelySuccessfull;
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.EXCEPTION);
                try
                {
                    // The rollback covers only work enlisted through executeSlaveDBCommand;
                    // inserts and updates made on the shared connection are not part of this
                    // transaction.
                    if (mSQLTransaction != null)
                    {
                        mSQLTransaction.Rollback();
                        mSQLTransaction.Dispose();
                    }
                    removeMergedCollumns();
                }
                catch (Exception x)
                {
                    SBase.Utils.WriteLog(x, SBase.Utils.LogType.EXCEPTION);
                }
                // The shared name is cleared in the cached venue after any failure, as in the
                // same-database case above.
                SdlCache.ActiveVenue.ContactDatabaseName = "";
            }
            finally
            {
                // Runs on success as well, so the temporary Merged_ columns are removed from the
                // local schema. If the catch block has already dropped them, this second drop
                // fails and removeMergedCollumns only logs it.
                removeMergedCollumns();

                if (mMasterSQLCon != null && mMasterSQLCon.State == ConnectionState.Open)
                    mMasterSQLCon.Close();
                if (mSlaveSQLCon != null && mSlaveSQLCon.State == ConnectionState.Open)
                    mSlaveSQLCon.Close();
            }
            return lSyncWasAbsolutelySuccessfull;
        }

        #region threading
        /// <summary>
        /// Runs the contact pass (true) or the account pass (false) on a new thread with Highest
        /// priority and blocks on Join until that thread finishes, so the passes never overlap with
        /// each other or with the caller. The worker stores any exception in mThreadException.
        /// Rethrowing it here is what routes it into SyncDatabaseInfo's catch block, because an
        /// exception escaping a worker thread would not reach that block. The method returns true
        /// whenever no exception was stored.
        /// </summary>
        private static bool startSynchronization(bool pContacts)
        {
            System.Threading.Thread lTheThread;
            if (pContacts)
                lTheThread = new System.Threading.Thread(new System.Threading.ThreadStart(syncContacts));
            else
                lTheThread = new System.Threading.Thread(new System.Threading.ThreadStart(syncAccounts));

            lTheThread.Priority = System.Threading.ThreadPriority.Highest;
            // Cleared first, so an exception left over from an earlier pass is not rethrown after
            // a successful one.
            mThreadException = null;
            lTheThread.Start();
            // Join returns only after the worker ends, so mThreadException is read after the
            // worker has finished writing it.
            lTheThread.Join();

            if (mThreadException != null)
                throw mThreadException;

            return true;
        }

        #endregion

        #region Info Sync
        #region Contacts
        /// <summary>
        /// Contact pass. Each local contact is looked up on the shared side. A miss inserts a copy.
        /// A hit writes the per-server image column and, when the shared ID differs from the local
        /// one, rewrites every local reference from the local ID to the shared ID. Any exception
        /// ends the loop and is parked in mThreadException for the joining thread.
        /// </summary>
        private static void syncContacts()
        {
            try
            {
                int lMasterDBContactID;
                List<ContactSyncStruct> lSlaveDBContactIDs = loadContactsSyncInfo();

                // Flag columns are added even when there are no contacts, so the account pass can
                // reset and use them.
                addMergedCollumns();
                if (lSlaveDBContactIDs != null && lSlaveDBContactIDs.Count > 0)
                {
                    foreach (ContactSyncStruct lInfoStruct in lSlaveDBContactIDs)
                    {
                        // A result of -1 (no match) or 0 sends the contact down the insert branch.
                        lMasterDBContactID = checkContactOnMasterDB(lInfoStruct);
                        if (lMasterDBContactID <= 0)
                            lMasterDBContactID = createNewMasterContact(lInfoStruct.ContactID);//Create New Contact on Master DB
                        else
                        {
                            updateExistingMasterContactLinkIDs(lInfoStruct, lMasterDBContactID);
                            // Example: local contact 42 matching shared contact 1234 produces
                            // UPDATE statements changing 42 to 1234 in every local contact key
                            // column; a contact whose two IDs already agree needs no rewrite.
                            if (lMasterDBContactID != lInfoStruct.ContactID)
                                updateSlaveDBContactIDs(lMasterDBContactID, lInfoStruct.ContactID);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                mThreadException = e;
            }
        }

        /// <summary>
        /// Reads every local contact in the column order produced by
        /// getContactSyncSQLString(false): 0 ContactID, 1 Lastname, 2 Firstname, 3 EmailAddress, 4
        /// TelNumberCell, 5 ImageID. The reader is closed before returning so the connection is
        /// free for later commands. With no rows the result is an empty list, never null.
        /// </summary>
        private static List<ContactSyncStruct> loadContactsSyncInfo()
        {
            List<ContactSyncStruct> lSlaveDBContactIDs = new List<ContactSyncStruct>();
            ContactSyncStruct lSyncInfo;

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();


            SqlCommand lContactCmd = new SqlCommand(getContactSyncSQLString(), mSlaveSQLCon);
            SqlDataReader lContactR = lContactCmd.ExecuteReader();
            while (lContactR.Read())
            {
                lSyncInfo = new ContactSyncStruct();
                lSyncInfo.ContactID = SBase.Utils.SQLGetId(lContactR, 0);
                lSyncInfo.LastName = SBase.Utils.SQLGetString(lContactR, 1);
                lSyncInfo.FirstName = SBase.Utils.SQLGetString(lContactR, 2);
                lSyncInfo.Email = SBase.Utils.SQLGetString(lContactR, 3);
                lSyncInfo.CellNumber = SBase.Utils.SQLGetString(lContactR, 4);
                lSyncInfo.ImageID = SBase.Utils.SQLGetId(lContactR, 5);
                lSlaveDBContactIDs.Add(lSyncInfo);
            }
            lContactR.Close();
            return lSlaveDBContactIDs;
        }

        /// <summary>
        /// With pDistinct false, this returns the load query "SELECT
        /// ContactID,Lastname,Firstname,EmailAddress,TelNumberCell,ImageID FROM SdContacts". With
        /// pDistinct true, it returns "SELECT TOP 1 ContactID FROM SdContacts", the base to which
        /// checkContactOnMasterDB appends its WHERE clause.
        /// </summary>
        private static string getContactSyncSQLString(bool pDistinct = false)
        {
            string lSqlString = "SELECT" + (pDistinct ? " TOP 1" : "") + " ContactID";
            if (!pDistinct)
                lSqlString += ",Lastname,Firstname,EmailAddress,TelNumberCell,ImageID";
            lSqlString += " FROM SdContacts";
            return lSqlString;
        }

        /// <summary>
        /// Returns the first shared ContactID whose Lastname equals the local one, or -1 when
        /// nothing matches. The match is narrowed by Firstname, EmailAddress and TelNumberCell only
        /// for those fields that are non-empty locally. Example: a local contact with a last and
        /// first name but an empty email and cell number matches the first shared contact with
        /// those two names, whatever that contact's email is. TOP 1 picks a single row when several
        /// match.
        /// </summary>
        private static int checkContactOnMasterDB(ContactSyncStruct pContactInfo)
        {
            int lMasterID = -1;
            string lContactSyncSQLString = getContactSyncSQLString(true);
            if (mMasterSQLCon.State == ConnectionState.Closed)
                mMasterSQLCon.Open();

            // The last name is always part of the match, even when it is empty locally.
            lContactSyncSQLString += " WHERE Lastname=@Lastname";

            if (!string.IsNullOrEmpty(pContactInfo.FirstName))
                lContactSyncSQLString += " AND Firstname=@Firstname";

            if (!string.IsNullOrEmpty(pContactInfo.Email))
                lContactSyncSQLString += " AND EmailAddress=@EmailAddress";

            if (!string.IsNullOrEmpty(pContactInfo.CellNumber))
                lContactSyncSQLString += " AND TelNumberCell=@TelNumberCell";

            // All four parameters are added whatever the WHERE clause ends up using, so the query
            // text and the parameter list are built independently.
            SqlCommand lSqlCmd = new SqlCommand(lContactSyncSQLString, mMasterSQLCon);
            lSqlCmd.Parameters.Add("@Lastname", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Lastname", pContactInfo.LastName, false);
            lSqlCmd.Parameters.Add("@Firstname", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Firstname", pContactInfo.FirstName, true);
            lSqlCmd.Parameters.Add("@EmailAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "EmailAddress", pContactInfo.Email, true);
            lSqlCmd.Parameters.Add("@TelNumberCell", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "TelNumberCell", pContactInfo.CellNumber, true);

            SqlDataReader lReader = lSqlCmd.ExecuteReader();
            if (lReader.Read())
                lMasterID = SBase.Utils.SQLGetId(lReader, 0);

            lReader.Close();
            return lMasterID;
        }

        /// <summary>
        /// Copies one local contact into the shared SdContacts and returns the new shared ID, or
        /// -1. The local ID appended to the prefix completes its WHERE clause. The OUTPUT clause
        /// returns ContactID, TitleID, ContactText1ID, ContactText2ID, CCardTypeID,
        /// RelationshipTypeID, LanguageID, BankAccountTypeID, EthnicityID, ReligionID, StatusID,
        /// CountryID and ImageID, in that order, matching the reads below. These copied values are
        /// still local lookup IDs, so updateMasterContactLinkIDs translates them next.
        /// </summary>
        private static int createNewMasterContact(int pSlaveContactID)
        {
            // Rebuilt for each contact because each build draws a new ID from the shared sequence.
            mCreateContactSQLString = getContactTableInsertString();

            if (string.IsNullOrEmpty(mCreateContactSQLString))
                return -1;

            SqlCommand lSqlCmd = new SqlCommand(mCreateContactSQLString + pSlaveContactID.ToString(), mMasterSQLCon);
            SqlDataReader lContactSqlReader = lSqlCmd.ExecuteReader();
            SecondaryTablesDataSyncStruct lSyncData = new SecondaryTablesDataSyncStruct();
            if (lContactSqlReader.Read())
            {
                lSyncData.ContactID = SBase.Utils.SQLGetId(lContactSqlReader, 0);
                lSyncData.TitleID = SBase.Utils.SQLGetId(lContactSqlReader, 1);
                lSyncData.ContactText1ID = SBase.Utils.SQLGetId(lContactSqlReader, 2);
                lSyncData.ContactText2ID = SBase.Utils.SQLGetId(lContactSqlReader, 3);
                lSyncData.CCardTypeID = SBase.Utils.SQLGetId(lContactSqlReader, 4);
                lSyncData.RelationshipTypeID = SBase.Utils.SQLGetId(lContactSqlReader, 5);
                lSyncData.LanguageID = SBase.Utils.SQLGetId(lContactSqlReader, 6);
                lSyncData.BankAccountTypeID = SBase.Utils.SQLGetId(lContactSqlReader, 7);
                lSyncData.EthnicityID = SBase.Utils.SQLGetId(lContactSqlReader, 8);
                lSyncData.ReligionID = SBase.Utils.SQLGetId(lContactSqlReader, 9);
                lSyncData.StatusID = SBase.Utils.SQLGetId(lContactSqlReader, 10);
                lSyncData.CountryID = SBase.Utils.SQLGetId(lContactSqlReader, 11);
                lSyncData.ImageID = SBase.Utils.SQLGetId(lContactSqlReader, 12);
            }

            // The reader must be closed before updateMasterContactLinkIDs runs more commands on
            // the same shared connection.
            lContactSqlReader.Close();
            updateMasterContactLinkIDs(lSyncData, pSlaveContactID);
            // When the local row was not found, ContactID keeps its default of 0 and the method
            // returns -1.
            if (lSyncData.ContactID <= 0)
                return -1;
            return lSyncData.ContactID;
        }

        /// <summary>
        /// Builds the INSERT ... SELECT prefix that copies one SdContacts row across databases.
        /// Columns come from the SdContacts schema, excluding ContactID and any column containing
        /// "_ContactID", as a list with a leading comma. Example with sequence value 1234: "INSERT
        /// INTO &lt;shared&gt;.dbo.SdContacts (ContactID,Lastname,...) OUTPUT inserted.ContactID,
        /// ... SELECT 1234,Lastname,... FROM &lt;local&gt;.dbo.SdContacts WHERE
        /// &lt;local&gt;.dbo.SdContacts.ContactID =". The caller then appends the local ID.
        /// </summary>
        private static string getContactTableInsertString()
        {
            if (mDatabaseTables == null)
                mDatabaseTables = SdlCache.Tables;

            StringBuilder lColBuilder = new StringBuilder();
            StringBuilder lInsertSQLBuilder = new StringBuilder();
            int lNewID;
            //Build All the table columns to be imported
            foreach (Table lTable in mDatabaseTables)
            {
                if (lTable.mName.Trim().ToUpper().Substring(0, 2) == "SV")
                    continue;//Don't Get Data from SV Tables

                if (lTable.mName != "SdContacts")
                    continue; //Only Get the Contact Table

                foreach (Column lColumn in Tables.TableColumns(lTable.mName))
                {
                    //Exlude the ContactID primary Key
                    if (lColumn.mName == "ContactID")
                        continue;

                    //Exlude other Contact Foreign Keys
                    if (lColumn.mName.IndexOf("_ContactID") >= 0)
                        continue;

                    // Skips a column name that is already in the list.
                    if (lColBuilder.ToString().Contains(lColumn.mName + ",") || lColBuilder.ToString().Contains("," + lColumn.mName) || lColBuilder.ToString().Contains("," + lColumn.mName + ","))
                        continue;

                    if (lTable.mName == "SdContacts")
                        lColBuilder.Append("," + lColumn.mName);
                }
            }

            // Drawn from the shared database's sequence on every call, so each built string
            // inserts under its own new ID.
            lNewID = SdlSequence.GetNextValue("SdContacts", mMasterSQLCon);

            //Build the Insert SQL strings 
            lInsertSQLBuilder.Append("INSERT INTO " + mSharedDBName.ToString().Trim() + ".dbo.SdContacts (");

            // The list already begins with a comma, so appending it after ContactID gives a valid
            // column list. The same list is reused in the SELECT, so inserted and selected columns
            // line up one to one.
            lInsertSQLBuilder.Append("ContactID" + lColBuilder.ToString());
            lInsertSQLBuilder.Append(") OUTPUT inserted.ContactID, inserted.TitleID, inserted.ContactText1ID, inserted.ContactText2ID, inserted.CCardTypeID, inserted.RelationshipTypeID, inserted.LanguageID, inserted.BankAccountTypeID, inserted.EthnicityID, inserted.ReligionID, inserted.StatusID, inserted.CountryID, inserted.ImageID ");
            lInsertSQLBuilder.Append("SELECT " + lNewID.ToString() + lColBuilder.ToString() + " FROM " + SBase.Utils.DatabaseName() + ".dbo.SdContacts WHERE " + SBase.Utils.DatabaseName() + ".dbo.SdContacts.ContactID =");

            return lInsertSQLBuilder.ToString();
        }

        /// <summary>
        /// Rewrites a freshly copied shared contact so that it refers to shared IDs, and links it
        /// to its profile instances. For each lookup map, it finds the pair whose key equals the
        /// copied ID and appends an assignment when the shared value differs. IDs below 1000 are
        /// absent from every map and stay as copied. Example: a copied TitleID of 1005 with the
        /// pair (1005, 1012) adds ",TitleID=1012". Returns true when nothing needed updating, and
        /// false when the UPDATE touched no row.
        /// </summary>
        private static bool updateMasterContactLinkIDs(SecondaryTablesDataSyncStruct pSyncInfo, int pSlaveContactID)
        {
            string lUpdateSQLStr = "";
            // On server numbers above 1, the image reference moves into a per-server column and
            // the shared ImageID is nulled. Example: server 3 and image 17 give ",ImageID = NULL
            // ,ImageID_3=17".
            if (mServerNo > 1)
            {
                if (pSyncInfo.ImageID > 0)
                    lUpdateSQLStr += ",ImageID = NULL ,ImageID_" + mServerNo.ToString() + "=" + pSyncInfo.ImageID.ToString();
            }

            //Update TitleID
            foreach (KeyValuePair<int, int> lKeyPair in mTitles)
            {
                if (pSyncInfo.TitleID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",TitleID=" + lKeyPair.Value.ToString();
                    // The break keeps one assignment per column even when the map holds two pairs
                    // with the same key, which happens when two shared rows have the same name.
                    break;
                }
            }

            //Update ContactText1ID
            foreach (KeyValuePair<int, int> lKeyPair in mContactText1s)
            {
                if (pSyncInfo.ContactText1ID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",ContactText1ID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update ContactText2ID
            foreach (KeyValuePair<int, int> lKeyPair in mContactText2s)
            {
                if (pSyncInfo.ContactText2ID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",ContactText2ID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update CCTypeID
            foreach (KeyValuePair<int, int> lKeyPair in mCCTypes)
            {
                if (pSyncInfo.CCardTypeID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",CCardTypeID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update RelationshipTypeID
            foreach (KeyValuePair<int, int> lKeyPair in mRelationshipTypes)
            {
                if (pSyncInfo.RelationshipTypeID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",RelationshipTypeID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update LanguageID
            foreach (KeyValuePair<int, int> lKeyPair in mLanguages)
            {
                if (pSyncInfo.LanguageID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",LanguageID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update BankAccountTypeID
            foreach (KeyValuePair<int, int> lKeyPair in mBankAccountTypes)
            {
                if (pSyncInfo.BankAccountTypeID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",BankAccountTypeID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update EthnicityID
            foreach (KeyValuePair<int, int> lKeyPair in mEthnicities)
            {
                if (pSyncInfo.EthnicityID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",EthnicityID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update ReligionID
            foreach (KeyValuePair<int, int> lKeyPair in mReligions)
            {
                if (pSyncInfo.ReligionID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",ReligionID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update StatusID
            foreach (KeyValuePair<int, int> lKeyPair in mStatuses)
            {
                if (pSyncInfo.StatusID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",StatusID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update CountryID
            foreach (KeyValuePair<int, int> lKeyPair in mCountries)
            {
                if (pSyncInfo.CountryID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",CountryID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update ProfileInstances
            List<int> lSlaveContactProfileInstances = new List<int>();
            // Link rows are read from the local database by the local contact ID, because the
            // shared copy has no links yet.
            SqlCommand lProfileInstancesCmd = new SqlCommand("SELECT ProfileInstanceID FROM SxContactProfileInstance WHERE ContactID = " + pSlaveContactID.ToString(), mSlaveSQLCon);
            SqlDataReader lSxPRofileInstanceR = lProfileInstancesCmd.ExecuteReader();
            while (lSxPRofileInstanceR.Read())
                lSlaveContactProfileInstances.Add(SBase.Utils.SQLGetId(lSxPRofileInstanceR, 0));
            lSxPRofileInstanceR.Close();

            //Insert for the new contact just imported the ProfileInstance Table Links
            if (lSlaveContactProfileInstances.Count > 0)
            {
                foreach (int lSlaveContactProfileInstance in lSlaveContactProfileInstances)
                {
                    // Only profile instances present in mProfileInstances are linked. Each gets a
                    // new LinkID from the shared sequence, the mapped shared instance ID and the
                    // new shared ContactID.
                    foreach (KeyValuePair<int, int> lKeyPair in mProfileInstances)
                    {
                        if (lKeyPair.Key == lSlaveContactProfileInstance)
                        {
                            string lSxContactProfileInstanceInsertString = "INSERT INTO SxContactProfileInstance (LinkID, ContactID, ProfileInstanceID) "
                                                                         + " VALUES (@LinkID,@ContactID,@ProfileInstanceID)";
                            int lLinkID = SdlSequence.GetNextValue("SxContactProfileInstance", mMasterSQLCon);
                            SqlCommand lContactProfileInstanceInsertCmd = new SqlCommand(lSxContactProfileInstanceInsertString, mMasterSQLCon);
                            lContactProfileInstanceInsertCmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(lLinkID);
                            lContactProfileInstanceInsertCmd.Parameters.Add("@ContactID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(pSyncInfo.ContactID);
                            lContactProfileInstanceInsertCmd.Parameters.Add("@ProfileInstanceID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(lKeyPair.Value);
                            lContactProfileInstanceInsertCmd.ExecuteNonQuery();
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(lUpdateSQLStr))
                return true;

            // Every fragment begins with a comma, so stripping the first one leaves a valid SET
            // list.
            if (lUpdateSQLStr.StartsWith(","))
                lUpdateSQLStr = lUpdateSQLStr.Substring(1);

            // The WHERE clause uses the shared ID returned by the insert, not the local one.
            lUpdateSQLStr = "UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET " + lUpdateSQLStr + " WHERE ContactID = " + pSyncInfo.ContactID.ToString();
            SqlCommand lSqlCmd = new SqlCommand(lUpdateSQLStr, mMasterSQLCon);

            if (mMasterSQLCon.State == ConnectionState.Closed)
                mMasterSQLCon.Open();

            if (lSqlCmd.ExecuteNonQuery() <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Used when the local contact already has a shared counterpart. Only the per-server image
        /// column is written, and the shared ImageID is left as it is. Example: server 2, local
        /// image 9 and shared contact 1234 give "UPDATE ... SET ImageID_2=9 WHERE ContactID =
        /// 1234". On server 1, or with no image, nothing runs and true is returned.
        /// </summary>
        private static bool updateExistingMasterContactLinkIDs(ContactSyncStruct pSlaveContactInfo, int pMasterContactID)
        {
            string lUpdateSQLStr = "";
            if (mServerNo > 1 && pSlaveContactInfo.ImageID > 0)
                lUpdateSQLStr += ",ImageID_" + mServerNo.ToString() + "=" + pSlaveContactInfo.ImageID.ToString();

            if (string.IsNullOrEmpty(lUpdateSQLStr))
                return true;

            if (lUpdateSQLStr.StartsWith(","))
                lUpdateSQLStr = lUpdateSQLStr.Substring(1);

            lUpdateSQLStr = "UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET " + lUpdateSQLStr + " WHERE ContactID = " + pMasterContactID.ToString();
            SqlCommand lSqlCmd = new SqlCommand(lUpdateSQLStr, mMasterSQLCon);

            if (mMasterSQLCon.State == ConnectionState.Closed)
                mMasterSQLCon.Open();

            if (lSqlCmd.ExecuteNonQuery() <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Rewrites every local reference from one contact ID to another in a single batch on the
        /// local connection. It covers each non-SV table's ContactID column and every column
        /// containing "_ContactID". On SdContacts itself, only the "_ContactID" columns are
        /// rewritten, so the contact row keeps its own key. Always returns true; failures surface
        /// as exceptions from executeSlaveDBCommand.
        /// </summary>
        private static bool updateSlaveDBContactIDs(int pNewContactID, int pOldContactID)
        {
            if (mDatabaseTables == null)
                mDatabaseTables = SdlCache.Tables;

            StringBuilder lUpdateAllSQLStringBuilder = new StringBuilder();
            foreach (Table lTable in mDatabaseTables)
            {
                if (lTable.mName.Trim().ToUpper().Substring(0, 2) == "SV")
                    continue;//Don't Get Data from SV Tables

                //Get the table's Column Names
                foreach (Column lColumn in Tables.TableColumns(lTable.mName))
                {
                    // Columns are chosen by name alone: ContactID itself, or any name containing
                    // "_ContactID".
                    if (lColumn.mName != "ContactID" && lColumn.mName.IndexOf("_ContactID") < 0)
                        continue;//No ContactForeignKey

                    //Secondary (Data Holding) tables, skip the Contact table
                    if (lTable.mName != "SdContacts")
                        lUpdateAllSQLStringBuilder.Append(getUpdateDBString(lTable.mName, lColumn.mName, pNewContactID, pOldContactID)).AppendLine();
                    else
                    {
                        //On Contact Table, update other Foreign Contact Keys
                        if (lColumn.mName.IndexOf("_ContactID") >= 0)
                            lUpdateAllSQLStringBuilder.Append(getUpdateDBString(lTable.mName, lColumn.mName, pNewContactID, pOldContactID)).AppendLine();
                    }
                }
            }

            // All statements go in one round trip. The Merged_ guard in each statement keeps rows
            // that an earlier rewrite already moved from being moved again.
            executeSlaveDBCommand(lUpdateAllSQLStringBuilder.ToString());
            return true;
        }
        #endregion

        #region Accounts
        /// <summary>
        /// Account pass. Both lists are read before anything changes: accounts whose Name already
        /// exists on the shared side under a different ID, and accounts whose Name is missing
        /// there. Existing matches get their per-server columns written and their local references
        /// moved to the shared ID. Missing accounts are copied, then remapped the same way when the
        /// new ID differs. Exceptions are parked in mThreadException for the joining thread.
        /// </summary>
        private static void syncAccounts()
        {
            try
            {
                int lMasterDBAccountID;
                List<AccountSyncStruct> lSlaveDBAccountInfos = loadExistingAccountSyncInfo();
                List<int> lSlaveDBAccountIDs = loadNonExistingAccountIDs();

                // Clears every Merged_ flag set during the contact pass, so account rewrites start
                // with all flags false; the columns themselves were added by syncContacts.
                resetMergedCollumns();
                if (lSlaveDBAccountInfos != null && lSlaveDBAccountInfos.Count > 0)
                {
                    foreach (AccountSyncStruct lSlaveDBAccInfo in lSlaveDBAccountInfos)
                    {
                        updateExistingMasterAccountLinkIDs(lSlaveDBAccInfo);
                        if (lSlaveDBAccInfo.MasterAccountID != lSlaveDBAccInfo.AccountID)
                            updateSlaveDBAccountIDs(lSlaveDBAccInfo.MasterAccountID, lSlaveDBAccInfo.AccountID);
                    }
                }

                if (lSlaveDBAccountIDs != null && lSlaveDBAccountIDs.Count > 0)
                {
                    foreach (int lSlaveDBAccID in lSlaveDBAccountIDs)
                    {
                        lMasterDBAccountID = createNewMasterAccount(lSlaveDBAccID);
                        // createNewMasterAccount returns -1 when no row was inserted, which skips
                        // the rewrite.
                        if (lMasterDBAccountID > 0)
                        {
                            if (lMasterDBAccountID != lSlaveDBAccID)
                                updateSlaveDBAccountIDs(lMasterDBAccountID, lSlaveDBAccID);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                mThreadException = e;
            }
        }
        /// <summary>
        /// Reads the name-join rows in the column order of getAccountSyncSQLString(false): 0 shared
        /// AccountID, 1 Name, 2 local AccountID, 3 RateNameID, 4 RealTime_RateNameID, 5
        /// Responsible_UserID, 6 PosAccRateNameID. The last four come from the local row.
        /// </summary>
        private static List<AccountSyncStruct> loadExistingAccountSyncInfo()
        {
            List<AccountSyncStruct> lSlaveDBAccountIDs = new List<AccountSyncStruct>();
            AccountSyncStruct lSyncInfo;

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();


            SqlCommand lAccCmd = new SqlCommand(getAccountSyncSQLString(false), mSlaveSQLCon);
            SqlDataReader lAccR = lAccCmd.ExecuteReader();
            while (lAccR.Read())
            {
                lSyncInfo = new AccountSyncStruct();
                lSyncInfo.MasterAccountID = SBase.Utils.SQLGetId(lAccR, 0);
                lSyncInfo.AccountName = SBase.Utils.SQLGetString(lAccR, 1);
                lSyncInfo.AccountID = SBase.Utils.SQLGetId(lAccR, 2);
                lSyncInfo.RateNameID = SBase.Utils.SQLGetId(lAccR, 3);
                lSyncInfo.RealTime_RateNameID = SBase.Utils.SQLGetId(lAccR, 4);
                lSyncInfo.Responsible_UserID = SBase.Utils.SQLGetId(lAccR, 5);
                lSyncInfo.PosAccRateNameID = SBase.Utils.SQLGetId(lAccR, 6);

                lSlaveDBAccountIDs.Add(lSyncInfo);
            }
            lAccR.Close();
            return lSlaveDBAccountIDs;
        }

        /// <summary>
        /// Returns the local AccountIDs whose Name is absent from the shared SdAccounts; the list
        /// is empty when every name is present.
        /// </summary>
        private static List<int> loadNonExistingAccountIDs()
        {
            int lAccountID;
            List<int> lSlaveDBAccountIDs = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lAccCmd = new SqlCommand(getAccountSyncSQLString(true), mSlaveSQLCon);
            SqlDataReader lAccR = lAccCmd.ExecuteReader();
            while (lAccR.Read())
            {
                lAccountID = SBase.Utils.SQLGetId(lAccR, 0);
                lSlaveDBAccountIDs.Add(lAccountID);
            }
            lAccR.Close();
            return lSlaveDBAccountIDs;
        }

        /// <summary>
        /// With nonExisting true, this gives the NOT IN query for names missing on the shared side.
        /// With nonExisting false, it gives an inner join on Name that keeps only pairs whose IDs
        /// differ, so an account that already has the same name and ID on both sides appears in
        /// neither list. Example: local "Bar" 17 and shared "Bar" 40 yield the row (40, "Bar", 17,
        /// ...), while local "Bar" 40 with shared "Bar" 40 yields none.
        /// </summary>
        private static string getAccountSyncSQLString(bool nonExisting = false)
        {
            string lSqlString = "";
            if (nonExisting)
            {
                lSqlString = " SELECT AccountID FROM SdAccounts WHERE SdAccounts.Name NOT IN (SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + ")";
            }
            else
            {
                lSqlString = " SELECT DISTINCT MasterDB.AccountID,MasterDB.Name,SlaveDB.AccountID,SlaveDB.RateNameID,SlaveDB.RealTime_RateNameID,SlaveDB.Responsible_UserID,SlaveDB.PosAccRateNameID FROM ";
                lSqlString += SdlCache.GetSharedTableName("SdAccounts") + " AS MasterDB INNER JOIN SdAccounts AS SlaveDB ON MasterDB.Name = SlaveDB.Name WHERE MasterDB.AccountID != SlaveDB.AccountID";
            }


            return lSqlString;
        }
        /// <summary>
        /// Copies one local account into the shared SdAccounts and returns the new shared ID, or
        /// -1. The OUTPUT order is AccountID, CountryID, CCardTypeID, BankAccountTypeID,
        /// RateNameID, RealTime_RateNameID, Responsible_UserID, PosAccRateNameID, matching the
        /// reads below. The copied values are then translated or moved by
        /// updateMasterAccountLinkIDs.
        /// </summary>
        private static int createNewMasterAccount(int pSlaveAccountID)
        {
            // Rebuilt per account because each build takes a new sequence ID.
            mCreateAccountSQLString = getAccountTableInsertString();

            if (string.IsNullOrEmpty(mCreateAccountSQLString))
                return -1;

            SqlCommand lSqlCmd = new SqlCommand(mCreateAccountSQLString + pSlaveAccountID.ToString(), mMasterSQLCon);
            SqlDataReader lSqlReader = lSqlCmd.ExecuteReader();
            SecondaryTablesDataSyncStruct lSyncData = new SecondaryTablesDataSyncStruct();
            if (lSqlReader.Read())
            {
                lSyncData.AccountID = SBase.Utils.SQLGetId(lSqlReader, 0);
                lSyncData.CountryID = SBase.Utils.SQLGetId(lSqlReader, 1);
                lSyncData.CCardTypeID = SBase.Utils.SQLGetId(lSqlReader, 2);
                lSyncData.BankAccountTypeID = SBase.Utils.SQLGetId(lSqlReader, 3);
                lSyncData.RateNameID = SBase.Utils.SQLGetId(lSqlReader, 4);
                lSyncData.RealTime_RateNameID = SBase.Utils.SQLGetId(lSqlReader, 5);
                lSyncData.Responsible_UserID = SBase.Utils.SQLGetId(lSqlReader, 6);
                lSyncData.PosAccRateNameID = SBase.Utils.SQLGetId(lSqlReader, 7);
            }

            // Closed before updateMasterAccountLinkIDs issues its UPDATE on the same shared
            // connection.
            lSqlReader.Close();
            updateMasterAccountLinkIDs(lSyncData);
            if (lSyncData.AccountID <= 0)
                return -1;
            return lSyncData.AccountID;
        }

        /// <summary>
        /// Builds the INSERT ... SELECT prefix for SdAccounts the same way the contact builder
        /// does, excluding AccountID and any column containing "_AccountID". The string ends in
        /// "AccountID =", so the local ID appended by the caller completes the WHERE clause.
        /// </summary>
        private static string getAccountTableInsertString()
        {
            if (mDatabaseTables == null)
                mDatabaseTables = SdlCache.Tables;

            StringBuilder lColBuilder = new StringBuilder();
            StringBuilder lInsertSQLBuilder = new StringBuilder();
            int lNewID;
            //Build All the table columns to be imported
            foreach (Table lTable in mDatabaseTables)
            {
                if (lTable.mName.Trim().ToUpper().Substring(0, 2) == "SV")
                    continue;//Don't Get Data from SV Tables

                if (lTable.mName != "SdAccounts")
                    continue; //Only Get the Account Table

                foreach (Column lColumn in Tables.TableColumns(lTable.mName))
                {
                    //Exlude the AccountID primary Key
                    if (lColumn.mName == "AccountID")
                        continue;

                    //Exlude other Account Foreign Keys
                    if (lColumn.mName.IndexOf("_AccountID") >= 0)
                        continue;

                    if (lColBuilder.ToString().Contains(lColumn.mName + ",") || lColBuilder.ToString().Contains("," + lColumn.mName) || lColBuilder.ToString().Contains("," + lColumn.mName + ","))
                        continue;

                    if (lTable.mName == "SdAccounts")
                        lColBuilder.Append("," + lColumn.mName);
                }
            }

            // A new shared sequence value per call gives each copied account its own key.
            lNewID = SdlSequence.GetNextValue("SdAccounts", mMasterSQLCon);

            //Build the Insert SQL strings 
            lInsertSQLBuilder.Append("INSERT INTO " + mSharedDBName.ToString().Trim() + ".dbo.SdAccounts (");

            lInsertSQLBuilder.Append("AccountID" + lColBuilder.ToString());
            // There is no trailing space here; the next fragment begins with one.
            lInsertSQLBuilder.Append(") OUTPUT inserted.AccountID, inserted.CountryID, inserted.CCardTypeID, inserted.BankAccountTypeID, inserted.RateNameID, inserted.RealTime_RateNameID, inserted.Responsible_UserID, inserted.PosAccRateNameID");
            lInsertSQLBuilder.Append(" SELECT " + lNewID.ToString() + lColBuilder.ToString() + " FROM " + SBase.Utils.DatabaseName() + ".dbo.SdAccounts WHERE " + SBase.Utils.DatabaseName() + ".dbo.SdAccounts.AccountID =");

            return lInsertSQLBuilder.ToString();
        }

        /// <summary>
        /// Translates the lookup IDs of a newly copied shared account. On server numbers above 1,
        /// each of the four rate and user IDs that is positive moves into its per-server column,
        /// and the shared column is nulled. Example: server 2 with RateNameID 5 adds ",RateNameID =
        /// NULL ,RateNameID_2=5". Country, card type and bank account type are mapped through their
        /// lists when the shared ID differs. Returns true when nothing needed updating.
        /// </summary>
        private static bool updateMasterAccountLinkIDs(SecondaryTablesDataSyncStruct pSyncInfo)
        {
            string lUpdateSQLStr = "";
            if (mServerNo > 1)
            {
                if (pSyncInfo.RateNameID > 0)
                    lUpdateSQLStr += ",RateNameID = NULL ,RateNameID_" + mServerNo.ToString() + "=" + pSyncInfo.RateNameID.ToString();

                if (pSyncInfo.RealTime_RateNameID > 0)
                    lUpdateSQLStr += ",RealTime_RateNameID = NULL ,RealTime_RateNameID_" + mServerNo.ToString() + "=" + pSyncInfo.RealTime_RateNameID.ToString();

                if (pSyncInfo.Responsible_UserID > 0)
                    lUpdateSQLStr += ",Responsible_UserID = NULL ,Responsible_UserID_" + mServerNo.ToString() + "=" + pSyncInfo.Responsible_UserID.ToString();

                if (pSyncInfo.PosAccRateNameID > 0)
                    lUpdateSQLStr += ",PosAccRateNameID = NULL ,PosAccRateNameID_" + mServerNo.ToString() + "=" + pSyncInfo.PosAccRateNameID.ToString();
            }

            //Update CountryID
            foreach (KeyValuePair<int, int> lKeyPair in mCountries)
            {
                if (pSyncInfo.CountryID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",CountryID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update CCTypeID
            foreach (KeyValuePair<int, int> lKeyPair in mCCTypes)
            {
                if (pSyncInfo.CCardTypeID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",CCardTypeID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            //Update BankAccountTypeID
            foreach (KeyValuePair<int, int> lKeyPair in mBankAccountTypes)
            {
                if (pSyncInfo.BankAccountTypeID == lKeyPair.Key && lKeyPair.Key != lKeyPair.Value)
                {
                    lUpdateSQLStr += ",BankAccountTypeID=" + lKeyPair.Value.ToString();
                    break;
                }
            }

            if (string.IsNullOrEmpty(lUpdateSQLStr))
                return true;

            if (lUpdateSQLStr.StartsWith(","))
                lUpdateSQLStr = lUpdateSQLStr.Substring(1);

            // Targets the shared AccountID returned by the insert.
            lUpdateSQLStr = "UPDATE " + SdlCache.GetSharedTableName("SdAccounts") + " SET " + lUpdateSQLStr + " WHERE AccountID = " + pSyncInfo.AccountID.ToString();
            SqlCommand lSqlCmd = new SqlCommand(lUpdateSQLStr, mMasterSQLCon);

            if (mMasterSQLCon.State == ConnectionState.Closed)
                mMasterSQLCon.Open();

            if (lSqlCmd.ExecuteNonQuery() <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// For an account that already exists on the shared side, this writes only the local rate
        /// and user IDs into the per-server columns of the shared row identified by
        /// MasterAccountID. Shared columns are not nulled and lookup IDs are not translated.
        /// Example: server 3, Responsible_UserID 8 and shared account 40 give "SET
        /// Responsible_UserID_3=8 WHERE AccountID = 40".
        /// </summary>
        private static bool updateExistingMasterAccountLinkIDs(AccountSyncStruct pSlaveAccountInfo)
        {
            string lUpdateSQLStr = "";
            if (mServerNo > 1)
            {
                if (pSlaveAccountInfo.RateNameID > 0)
                    lUpdateSQLStr += ",RateNameID_" + mServerNo.ToString() + "=" + pSlaveAccountInfo.RateNameID.ToString();

                if (pSlaveAccountInfo.RealTime_RateNameID > 0)
                    lUpdateSQLStr += ",RealTime_RateNameID_" + mServerNo.ToString() + "=" + pSlaveAccountInfo.RealTime_RateNameID.ToString();

                if (pSlaveAccountInfo.Responsible_UserID > 0)
                    lUpdateSQLStr += ",Responsible_UserID_" + mServerNo.ToString() + "=" + pSlaveAccountInfo.Responsible_UserID.ToString();

                if (pSlaveAccountInfo.PosAccRateNameID > 0)
                    lUpdateSQLStr += ",PosAccRateNameID_" + mServerNo.ToString() + "=" + pSlaveAccountInfo.PosAccRateNameID.ToString();
            }

            if (string.IsNullOrEmpty(lUpdateSQLStr))
                return true;

            if (lUpdateSQLStr.StartsWith(","))
                lUpdateSQLStr = lUpdateSQLStr.Substring(1);

            lUpdateSQLStr = "UPDATE " + SdlCache.GetSharedTableName("SdAccounts") + " SET " + lUpdateSQLStr + " WHERE AccountID = " + pSlaveAccountInfo.MasterAccountID.ToString();
            SqlCommand lSqlCmd = new SqlCommand(lUpdateSQLStr, mMasterSQLCon);

            if (mMasterSQLCon.State == ConnectionState.Closed)
                mMasterSQLCon.Open();

            if (lSqlCmd.ExecuteNonQuery() <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Account counterpart of updateSlaveDBContactIDs. One batch rewrites every local AccountID
        /// and "_AccountID" column from the old ID to the new one, except SdAccounts.AccountID
        /// itself, which is skipped because that table only has its "_AccountID" columns rewritten.
        /// </summary>
        private static bool updateSlaveDBAccountIDs(int pNewAccountID, int pOldAccountID)
        {
            if (mDatabaseTables == null)
                mDatabaseTables = SdlCache.Tables;

            StringBuilder lUpdateAllSQLStringBuilder = new StringBuilder();
            foreach (Table lTable in mDatabaseTables)
            {
                if (lTable.mName.Trim().ToUpper().Substring(0, 2) == "SV")
                    continue;//Don't Get Data from SV Tables

                //Get the table's Column Names
                foreach (Column lColumn in Tables.TableColumns(lTable.mName))
                {
                    if (lColumn.mName != "AccountID" && lColumn.mName.IndexOf("_AccountID") < 0)
                        continue;//No AccountForeignKey

                    //Secondary (Data Holding) tables, skip the Account table
                    if (lTable.mName != "SdAccounts")
                        lUpdateAllSQLStringBuilder.Append(getUpdateDBString(lTable.mName, lColumn.mName, pNewAccountID, pOldAccountID)).AppendLine();
                    else
                    {
                        //On Account Table, update other Foreign Account Keys
                        if (lColumn.mName.IndexOf("_AccountID") >= 0)
                            lUpdateAllSQLStringBuilder.Append(getUpdateDBString(lTable.mName, lColumn.mName, pNewAccountID, pOldAccountID)).AppendLine();
                    }
                }
            }

            executeSlaveDBCommand(lUpdateAllSQLStringBuilder.ToString());
            return true;
        }
        #endregion

        #region General
        /// <summary>
        /// Builds one guarded rewrite statement. For table T, column AccountID, new ID 40 and old
        /// ID 17, it yields "UPDATE T SET AccountID=&lt;40&gt;,Merged_AccountID=&lt;true&gt; WHERE
        /// AccountID=17 AND (Merged_AccountID IS NULL OR Merged_AccountID = &lt;false&gt;);". The
        /// SBase helpers format the ID and boolean literals. The flag stops chained moves: if 17
        /// becomes 40 and a later rewrite moves 40 to 55, rows that were 17 are already flagged and
        /// stay at 40.
        /// </summary>
        private static string getUpdateDBString(string pTableName, string pColumnName, int pNewID, int pOldID)
        {
            return " UPDATE " + pTableName + " SET " + pColumnName + "=" + SBase.Utils.SQLSetIdStr(pNewID) + ",Merged_" + pColumnName + "=" + SBase.Utils.SQLBoolean(true) +
                   " WHERE " + pColumnName + "=" + pOldID.ToString() + " AND (Merged_" + pColumnName + " IS NULL OR Merged_" + pColumnName + " = " + SBase.Utils.SQLBoolean(false) + ");";
        }

        /// <summary>
        /// Runs a batch on the local connection, opening it when closed and enlisting in
        /// mSQLTransaction when one is set. CommandTimeout 0 removes the ADO.NET time limit,
        /// because a single batch can touch every table. Returns false only when ExecuteNonQuery
        /// reports 0 rows. For a batch, that figure is the sum over its statements, and a batch
        /// made only of statements such as ALTER TABLE reports -1.
        /// </summary>
        private static bool executeSlaveDBCommand(string pUpdateSQLStr)
        {
            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lUpdateCmd;
            if (mSQLTransaction == null)
                lUpdateCmd = new SqlCommand(pUpdateSQLStr, mSlaveSQLCon);
            else
                lUpdateCmd = new SqlCommand(pUpdateSQLStr, mSlaveSQLCon, mSQLTransaction);

            lUpdateCmd.CommandTimeout = 0;
            if (lUpdateCmd.ExecuteNonQuery() == 0)
                return false;
            return true;
        }
        /// <summary>
        /// Adds a BIT column Merged_&lt;col&gt; next to every account and contact key column. This
        /// must run before any statement from getUpdateDBString, which references these columns.
        /// </summary>
        private static void addMergedCollumns()
        {
            mergedCols(true, false);
        }

        /// <summary>
        /// Sets every flag column to false, keeping the columns in place.
        /// </summary>
        private static void resetMergedCollumns()
        {
            mergedCols(false, true);
        }
        /// <summary>
        /// Drops the flag columns and logs on error instead of throwing. A failed drop, for example
        /// when the columns were never added or are already gone, therefore cannot replace the
        /// original exception or break the finally block in SyncDatabaseInfo.
        /// </summary>
        private static void removeMergedCollumns()
        {
            try
            {
                mergedCols(false, false);
            }
            catch
            {
                SBase.Utils.WriteLog("Could not remove 'Merged' Columns.", SBase.Utils.LogType.EXCEPTION);
            }
        }
        /// <summary>
        /// pAdd takes priority over pReset; when both are false, the columns are dropped. The
        /// selection matches the rewrite methods: every non-SV table, and every column named
        /// AccountID or ContactID or containing "_AccountID" or "_ContactID". All statements are
        /// sent to the local database as one batch.
        /// </summary>
        private static void mergedCols(bool pAdd, bool pReset)
        {
            if (mDatabaseTables == null)
                mDatabaseTables = SdlCache.Tables;

            StringBuilder lAllBuilder = new StringBuilder();
            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            foreach (Table lTable in mDatabaseTables)
            {
                if (lTable.mName.Trim().ToUpper().Substring(0, 2) == "SV")
                    continue;//Don't Get Data from SV Tables
                foreach (Column lColumn in Tables.TableColumns(lTable.mName))
                {
                    if (lColumn.mName == "AccountID" || lColumn.mName.IndexOf("_AccountID") >= 0 || lColumn.mName == "ContactID" || lColumn.mName.IndexOf("_ContactID") >= 0)
                    {
                        lAllBuilder.Append(getMergeSQL(pAdd, pReset, lTable.mName, lColumn.mName));
                    }
                }
            }
            executeSlaveDBCommand(lAllBuilder.ToString());
        }

        /// <summary>
        /// Example for table SdAccounts and column AccountID: add gives " ALTER TABLE SdAccounts
        /// ADD Merged_AccountID BIT;", reset gives an UPDATE setting Merged_AccountID to the false
        /// literal, and drop gives " ALTER TABLE SdAccounts DROP COLUMN Merged_AccountID ; ".
        /// </summary>
        private static string getMergeSQL(bool pAdd, bool pReset, string pTableName, string pColName)
        {
            if (pAdd)
                return " ALTER TABLE " + pTableName + " ADD Merged_" + pColName + " BIT;";
            else if (pReset)
                return " UPDATE " + pTableName + " SET Merged_" + pColName + " = " + SBase.Utils.SQLBoolean(false) + ";";
            else
                return " ALTER TABLE " + pTableName + " DROP COLUMN Merged_" + pColName + " ; ";
        }
        //This functions creates New Account or Contact Records on the Master Shared DB
        private static int insertIntoMasterDatabaseTable(string pSQLInsertStr)
        {
            int lNewID = -1;

            if (string.IsNullOrEmpty(pSQLInsertStr))
                return lNewID;

            SqlCommand lInsertCmd = new SqlCommand(pSQLInsertStr, mMasterSQLCon);

            lNewID = (int)lInsertCmd.ExecuteScalar();

            return lNewID;
        }

        /// <summary>
        /// Loads the lookup tables in a fixed order. ProfileClasses must come before
        /// ProfileInstances, because createNewMasterProfileInstance reads mProfileClasses to
        /// translate the class of each copied instance. The catch only rethrows, so the exception
        /// reaches SyncDatabaseInfo unchanged.
        /// </summary>
        private static void getSecondaryTablesData()
        {
            try
            {
                getTitleInfo();
                getContactTextsInfo();
                getCCTypesInfo();
                getRelationshipTypesInfo();
                getLanguagesInfo();
                getBankAccountTypesInfo();
                getEthnicitiesInfo();
                getReligionsInfo();
                getStatusesInfo();
                getCountriesInfo();
                getProfileClassesInfo();
                getProfileInstancesInfo();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Titles
        /// <summary>
        /// Pairs of (local TitleID, shared TitleID) for titles with the same Name, both IDs at
        /// least 1000. Rebuilt by getTitleInfo on every sync and read by
        /// updateMasterContactLinkIDs.
        /// </summary>
        private static List<KeyValuePair<int, int>> mTitles;

        /// <summary>
        /// Copies missing titles first and builds the map afterwards, so titles inserted in this
        /// run also appear in it. Example: local title 1003, whose name is absent from the shared
        /// table, is inserted under the next sequence ID, say 1020, and the map then holds (1003,
        /// 1020). The insert results are not kept, because the join rebuilds the pairs.
        /// </summary>
        private static void getTitleInfo()
        {
            List<int> lNonExistingTitles = getNonExistingData("SdlTitles", "TitleID");

            if (lNonExistingTitles != null && lNonExistingTitles.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingTitles)
                {
                    createNewMasterTitle(aSlaveID);
                }
            }
            mTitles = getExistingTitles();
        }

        private static List<int> getNonExistingTitles()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.TitleID FROM SdlTitles ST WHERE ST.TitleID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlTitles") + " MT WHERE MT.TitleID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }
        /// <summary>
        /// Joins local and shared titles on Name and keeps column 0 (local ID) and column 2 (shared
        /// ID). Rows below 1000 on either side are excluded, so built-in low IDs are never
        /// remapped.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingTitles()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.TitleID AS SlaveTitleID,MT.Name,MT.TitleID AS MasterTitleID FROM SdlTitles ST INNER JOIN " + SdlCache.GetSharedTableName("SdlTitles") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.TitleID >= 1000 AND ST.TitleID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Appends the local ID to the generic insert prefix and returns the new shared ID from the
        /// OUTPUT clause, or -1 when the prefix is empty.
        /// </summary>
        private static int createNewMasterTitle(int pSlaveTitleID)
        {
            string lInsertSQLStr = getTableInsertString("SdlTitles", "TitleID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveTitleID.ToString());
        }
        #endregion

        #region ContactTexts
        /// <summary>
        /// Maps for the two contact-text lookup tables, each keyed by local ID with the shared ID
        /// as value; read by updateMasterContactLinkIDs.
        /// </summary>
        private static List<KeyValuePair<int, int>> mContactText1s;
        private static List<KeyValuePair<int, int>> mContactText2s;

        /// <summary>
        /// Handles both contact-text tables with the same copy-then-map order. The bool argument
        /// selects SdlContactText1s or SdlContactText2s and the matching key column throughout.
        /// </summary>
        private static void getContactTextsInfo()
        {
            List<int> lNonExistingContactText1s = getNonExistingContactTexts(true);
            if (lNonExistingContactText1s != null && lNonExistingContactText1s.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingContactText1s)
                {
                    createNewMasterContactTexts(true, aSlaveID);
                }
            }
            mContactText1s = getExistingContactTexts(true);

            List<int> lNonExistingContactText2s = getNonExistingContactTexts(false);
            if (lNonExistingContactText2s != null && lNonExistingContactText2s.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingContactText2s)
                {
                    createNewMasterContactTexts(false, aSlaveID);
                }
            }
            mContactText2s = getExistingContactTexts(false);
        }

        /// <summary>
        /// Same query as getNonExistingData, with the table and key chosen by the flag: local rows
        /// at or above 1000 whose Name has no shared row at or above 1000.
        /// </summary>
        private static List<int> getNonExistingContactTexts(bool pContactText1s)
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            string lTableName = pContactText1s ? "SdlContactText1s" : "SdlContactText2s";
            string lFieldName = pContactText1s ? "ContactText1ID" : "ContactText2ID";
            SqlCommand lCmd = new SqlCommand("SELECT ST." + lFieldName + " FROM " + lTableName + " ST WHERE ST." + lFieldName + " >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName(lTableName) + " MT WHERE MT." + lFieldName + " >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Joins the selected contact-text table with its shared copy on Name and returns (local
        /// ID, shared ID) pairs, both at least 1000.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingContactTexts(bool pContactText1s)
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();
            string lTableName = pContactText1s ? "SdlContactText1s" : "SdlContactText2s";
            string lFieldName = pContactText1s ? "ContactText1ID" : "ContactText2ID";

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST." + lFieldName + ",MT.Name,MT." + lFieldName + " FROM " + lTableName + " ST INNER JOIN " + SdlCache.GetSharedTableName(lTableName) +
                                             " MT ON ST.Name = MT.Name WHERE(MT." + lFieldName + " >= 1000 AND ST." + lFieldName + " >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one row of the selected contact-text table and returns its new shared ID, or -1
        /// when no insert prefix was built.
        /// </summary>
        private static int createNewMasterContactTexts(bool pContactText1s, int pSlaveContactTextID)
        {
            string lInsertSQLStr = getTableInsertString(pContactText1s ? "SdlContactText1s" : "SdlContactText2s", pContactText1s ? "ContactText1ID" : "ContactText2ID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveContactTextID.ToString());
        }
        #endregion

        #region CCTypes
        /// <summary>
        /// Card-type map (local ID to shared ID); read when translating both copied contacts and
        /// copied accounts.
        /// </summary>
        private static List<KeyValuePair<int, int>> mCCTypes;

        /// <summary>
        /// Copies card types missing on the shared side, then rebuilds mCCTypes so that the new
        /// rows are included.
        /// </summary>
        private static void getCCTypesInfo()
        {
            List<int> lNonExistingCCTypes = getNonExistingData("SdlCCardTypes", "CCardTypeID");

            if (lNonExistingCCTypes != null && lNonExistingCCTypes.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingCCTypes)
                {
                    createNewMasterCCType(aSlaveID);
                }
            }
            mCCTypes = getExistingCCTypes();
        }

        private static List<int> getNonExistingCCTypes()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.CCardTypeID FROM SdlCCardTypes ST WHERE ST.CCardTypeID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlCCardTypes") + " MT WHERE MT.CCardTypeID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlCCardTypes returning (local ID, shared ID) pairs, both at least 1000.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingCCTypes()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.CCardTypeID,MT.Name,MT.CCardTypeID FROM SdlCCardTypes ST INNER JOIN " + SdlCache.GetSharedTableName("SdlCCardTypes") + " MT " +
                                             "ON ST.Name = MT.Name WHERE(MT.CCardTypeID >= 1000 AND ST.CCardTypeID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one card type by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterCCType(int pSlaveCCTypeID)
        {
            string lInsertSQLStr = getTableInsertString("SdlCCardTypes", "CCardTypeID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveCCTypeID.ToString());
        }
        #endregion

        #region RelationshipTypes
        /// <summary>
        /// Relationship-type map (local ID to shared ID); read only by the contact translation.
        /// </summary>
        private static List<KeyValuePair<int, int>> mRelationshipTypes;

        /// <summary>
        /// Copies relationship types missing on the shared side, then rebuilds the map.
        /// </summary>
        private static void getRelationshipTypesInfo()
        {
            List<int> lNonExistingRelationshipTypes = getNonExistingData("SdlRelationshipTypes", "RelationshipTypeID");

            if (lNonExistingRelationshipTypes != null && lNonExistingRelationshipTypes.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingRelationshipTypes)
                {
                    createNewMasterRelationshipType(aSlaveID);
                }
            }
            mRelationshipTypes = getExistingRelationshipTypes();
        }

        private static List<int> getNonExistingRelationshipTypes()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.RelationshipTypeID FROM SdlRelationshipTypes ST WHERE ST.RelationshipTypeID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlRelationshipTypes") + " MT WHERE MT.RelationshipTypeID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlRelationshipTypes returning (local ID, shared ID) pairs.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingRelationshipTypes()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.RelationshipTypeID,MT.Name,MT.RelationshipTypeID FROM SdlRelationshipTypes ST INNER JOIN " + SdlCache.GetSharedTableName("SdlRelationshipTypes") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.RelationshipTypeID >= 1000 AND ST.RelationshipTypeID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one relationship type by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterRelationshipType(int pSlaveRelationshipTypeID)
        {
            string lInsertSQLStr = getTableInsertString("SdlRelationshipTypes", "RelationshipTypeID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveRelationshipTypeID.ToString());
        }
        #endregion

        #region Languages
        /// <summary>
        /// Language map (local ID to shared ID); read by the contact translation.
        /// </summary>
        private static List<KeyValuePair<int, int>> mLanguages;

        /// <summary>
        /// Copies languages missing on the shared side, then rebuilds mLanguages.
        /// </summary>
        private static void getLanguagesInfo()
        {
            List<int> lNonExistingLanguages = getNonExistingData("SdlLanguages", "LanguageID");

            if (lNonExistingLanguages != null && lNonExistingLanguages.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingLanguages)
                {
                    createNewMasterLanguage(aSlaveID);
                }
            }
            mLanguages = getExistingLanguages();
        }

        private static List<int> getNonExistingLanguages()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.LanguageID FROM SdlLanguages ST WHERE ST.LanguageID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlLanguages") + " MT WHERE MT.LanguageID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlLanguages returning (local ID, shared ID) pairs, both at least 1000.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingLanguages()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.LanguageID,MT.Name,MT.LanguageID FROM SdlLanguages ST INNER JOIN " + SdlCache.GetSharedTableName("SdlLanguages") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.LanguageID >= 1000 AND ST.LanguageID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one language by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterLanguage(int pSlaveLanguageID)
        {
            string lInsertSQLStr = getTableInsertString("SdlLanguages", "LanguageID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveLanguageID.ToString());
        }
        #endregion

        #region BankAccountTypes
        /// <summary>
        /// Bank-account-type map; read when translating both contacts and accounts.
        /// </summary>
        private static List<KeyValuePair<int, int>> mBankAccountTypes;

        /// <summary>
        /// Copies bank account types missing on the shared side, then rebuilds the map.
        /// </summary>
        private static void getBankAccountTypesInfo()
        {
            List<int> lNonExistingBankAccountTypes = getNonExistingData("SdlBankAccountTypes", "BankAccountTypeID");

            if (lNonExistingBankAccountTypes != null && lNonExistingBankAccountTypes.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingBankAccountTypes)
                {
                    createNewMasterBankAccountType(aSlaveID);
                }
            }
            mBankAccountTypes = getExistingBankAccountTypes();
        }

        private static List<int> getNonExistingBankAccountTypes()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.BankAccountTypeID FROM SdlBankAccountTypes ST WHERE ST.BankAccountTypeID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlBankAccountTypes") + " MT WHERE MT.BankAccountTypeID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlBankAccountTypes returning (local ID, shared ID) pairs.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingBankAccountTypes()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.BankAccountTypeID,MT.Name,MT.BankAccountTypeID FROM SdlBankAccountTypes ST INNER JOIN " + SdlCache.GetSharedTableName("SdlBankAccountTypes") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.BankAccountTypeID >= 1000 AND ST.BankAccountTypeID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one bank account type by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterBankAccountType(int pSlaveBankAccountTypeID)
        {
            string lInsertSQLStr = getTableInsertString("SdlBankAccountTypes", "BankAccountTypeID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveBankAccountTypeID.ToString());
        }
        #endregion

        #region Ethnicities
        /// <summary>
        /// Ethnicity map (local ID to shared ID); read by the contact translation.
        /// </summary>
        private static List<KeyValuePair<int, int>> mEthnicities;

        /// <summary>
        /// Copies ethnicities missing on the shared side, then rebuilds mEthnicities.
        /// </summary>
        private static void getEthnicitiesInfo()
        {
            List<int> lNonExistingStatuses = getNonExistingData("SdlEthnicities", "EthnicityID");

            if (lNonExistingStatuses != null && lNonExistingStatuses.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingStatuses)
                {
                    createNewMasterEthnicitie(aSlaveID);
                }
            }
            mEthnicities = getExistingEthnicities();
        }

        private static List<int> getNonExistingEthnicities()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.EthnicityID FROM SdlEthnicities ST WHERE ST.EthnicityID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlEthnicities") + " MT WHERE MT.EthnicityID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlEthnicities returning (local ID, shared ID) pairs.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingEthnicities()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.EthnicityID,MT.Name,MT.EthnicityID FROM SdlEthnicities ST INNER JOIN " + SdlCache.GetSharedTableName("SdlEthnicities") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.EthnicityID >= 1000 AND ST.EthnicityID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one ethnicity by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterEthnicitie(int pSlaveEthnicitieID)
        {
            string lInsertSQLStr = getTableInsertString("SdlEthnicities", "EthnicityID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveEthnicitieID.ToString());
        }
        #endregion

        #region Religions
        /// <summary>
        /// Religion map (local ID to shared ID); read by the contact translation.
        /// </summary>
        private static List<KeyValuePair<int, int>> mReligions;

        /// <summary>
        /// Copies religions missing on the shared side, then rebuilds mReligions.
        /// </summary>
        private static void getReligionsInfo()
        {
            List<int> lNonExistingStatuses = getNonExistingData("SdlReligions", "ReligionID");

            if (lNonExistingStatuses != null && lNonExistingStatuses.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingStatuses)
                {
                    createNewMasterReligion(aSlaveID);
                }
            }
            mReligions = getExistingReligions();
        }

        private static List<int> getNonExistingReligions()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.ReligionID FROM SdlReligions ST WHERE ST.ReligionID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlReligions") + " MT WHERE MT.ReligionID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlReligions returning (local ID, shared ID) pairs.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingReligions()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.ReligionID,MT.Name,MT.ReligionID FROM SdlReligions ST INNER JOIN " + SdlCache.GetSharedTableName("SdlReligions") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.ReligionID >= 1000 AND ST.ReligionID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one religion by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterReligion(int pSlaveReligionID)
        {
            string lInsertSQLStr = getTableInsertString("SdlReligions", "ReligionID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveReligionID.ToString());
        }
        #endregion

        #region Statuses
        /// <summary>
        /// Status map built from SlStatus (local ID to shared ID); read by the contact translation.
        /// </summary>
        private static List<KeyValuePair<int, int>> mStatuses;

        /// <summary>
        /// Copies statuses missing on the shared side, then rebuilds mStatuses.
        /// </summary>
        private static void getStatusesInfo()
        {
            List<int> lNonExistingStatuses = getNonExistingData("SlStatus", "StatusID");

            if (lNonExistingStatuses != null && lNonExistingStatuses.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingStatuses)
                {
                    createNewMasterStatus(aSlaveID);
                }
            }
            mStatuses = getExistingStatuses();
        }

        private static List<int> getNonExistingStatuses()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.StatusID FROM SlStatus ST WHERE ST.StatusID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SlStatus") + " MT WHERE MT.StatusID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SlStatus returning (local ID, shared ID) pairs, both at least 1000.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingStatuses()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.StatusID,MT.Name,MT.StatusID FROM SlStatus ST INNER JOIN " + SdlCache.GetSharedTableName("SlStatus") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.StatusID >= 1000 AND ST.StatusID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one status by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterStatus(int pSlaveStatusID)
        {
            string lInsertSQLStr = getTableInsertString("SlStatus", "StatusID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveStatusID.ToString());
        }
        #endregion

        #region Countries
        /// <summary>
        /// Country map built from SlCountries; read when translating both contacts and accounts.
        /// </summary>
        private static List<KeyValuePair<int, int>> mCountries;

        /// <summary>
        /// Copies countries missing on the shared side, then rebuilds mCountries.
        /// </summary>
        private static void getCountriesInfo()
        {
            List<int> lNonExistingCountries = getNonExistingData("SlCountries", "CountryID");

            if (lNonExistingCountries != null && lNonExistingCountries.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingCountries)
                {
                    createNewMasterCountry(aSlaveID);
                }
            }
            mCountries = getExistingCountries();
        }

        private static List<int> getNonExistingCountries()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.CountryID FROM SlCountries ST WHERE ST.CountryID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SlCountries") + " MT WHERE MT.CountryID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SlCountries returning (local ID, shared ID) pairs.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingCountries()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.CountryID,MT.Name,MT.CountryID FROM SlCountries ST INNER JOIN " + SdlCache.GetSharedTableName("SlCountries") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.CountryID >= 1000 AND ST.CountryID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one country by local ID and returns the shared ID.
        /// </summary>
        private static int createNewMasterCountry(int pSlaveCountryID)
        {
            string lInsertSQLStr = getTableInsertString("SlCountries", "CountryID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveCountryID.ToString());
        }
        #endregion

        #region ProfileClasses
        /// <summary>
        /// Profile-class map; read only while copying profile instances, so it must be filled
        /// before getProfileInstancesInfo runs.
        /// </summary>
        private static List<KeyValuePair<int, int>> mProfileClasses;

        /// <summary>
        /// Copies profile classes missing on the shared side, then rebuilds mProfileClasses.
        /// </summary>
        private static void getProfileClassesInfo()
        {
            List<int> lNonExistingProfileClasses = getNonExistingData("SdlProfileClasses", "ProfileClassID");

            if (lNonExistingProfileClasses != null && lNonExistingProfileClasses.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingProfileClasses)
                {
                    createNewMasterProfileClass(aSlaveID);
                }
            }
            mProfileClasses = getExistingProfileClasses();
        }

        private static List<int> getNonExistingProfileClasses()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.ProfileClassID FROM SdlProfileClasses ST WHERE ST.ProfileClassID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlProfileClasses") + " MT WHERE MT.ProfileClassID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlProfileClasses returning (local ID, shared ID) pairs.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingProfileClasses()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.ProfileClassID,MT.Name,MT.ProfileClassID FROM SdlProfileClasses ST INNER JOIN " + SdlCache.GetSharedTableName("SdlProfileClasses") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.ProfileClassID >= 1000 AND ST.ProfileClassID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        private static int createNewMasterProfileClass(int pSlaveProfileClassID)
        {
            string lInsertSQLStr = getTableInsertString("SdlProfileClasses", "ProfileClassID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            return executeMasterInsertSQL(lInsertSQLStr + pSlaveProfileClassID.ToString());
        }
        #endregion

        #region ProfileInstances
        /// <summary>
        /// Profile-instance map; read by updateMasterContactLinkIDs when linking a newly copied
        /// contact.
        /// </summary>
        private static List<KeyValuePair<int, int>> mProfileInstances;

        /// <summary>
        /// Copies missing profile instances, each with its class translated, then rebuilds
        /// mProfileInstances.
        /// </summary>
        private static void getProfileInstancesInfo()
        {
            List<int> lNonExistingProfileInstances = getNonExistingData("SdlProfileInstances", "ProfileInstanceID");

            if (lNonExistingProfileInstances != null && lNonExistingProfileInstances.Count > 0)
            {
                foreach (int aSlaveID in lNonExistingProfileInstances)
                {
                    createNewMasterProfileInstance(aSlaveID);
                }
            }
            mProfileInstances = getExistingProfileInstances();
        }

        private static List<int> getNonExistingProfileInstances()
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.ProfileInstanceID FROM SdlProfileInstances ST WHERE ST.ProfileInstanceID >= 1000 AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName("SdlProfileInstances") + " MT WHERE MT.ProfileInstanceID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Name join on SdlProfileInstances returning (local ID, shared ID) pairs.
        /// </summary>
        private static List<KeyValuePair<int, int>> getExistingProfileInstances()
        {
            KeyValuePair<int, int> lKeyPair;
            List<KeyValuePair<int, int>> lList = new List<KeyValuePair<int, int>>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();

            SqlCommand lCmd = new SqlCommand("SELECT ST.ProfileInstanceID,MT.Name,MT.ProfileInstanceID FROM SdlProfileInstances ST INNER JOIN " + SdlCache.GetSharedTableName("SdlProfileInstances") + " MT " +
                                             "ON ST.Name = MT.Name WHERE (MT.ProfileInstanceID >= 1000 AND ST.ProfileInstanceID >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lKeyPair = new KeyValuePair<int, int>(SBase.Utils.SQLGetId(lReader, 0), SBase.Utils.SQLGetId(lReader, 2));
                lList.Add(lKeyPair);
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Copies one local profile instance and translates its class. For this table, the insert
        /// prefix also outputs ProfileClassID, read as column 1. That value was copied from the
        /// local row, so it is looked up among the keys of mProfileClasses and replaced by the
        /// mapped shared class ID when the two differ. Returns the new shared instance ID, or -1
        /// when no row came back.
        /// </summary>
        private static int createNewMasterProfileInstance(int pSlaveProfileInstanceID)
        {
            string lInsertSQLStr = getTableInsertString("SdlProfileInstances", "ProfileInstanceID");

            if (string.IsNullOrEmpty(lInsertSQLStr))
                return -1;

            lInsertSQLStr += pSlaveProfileInstanceID.ToString();
            int lNewMasterDBProfileInstanceID = -1;
            int lMasterDBProfileClassID = -1;

            SqlCommand lSqlCmd = new SqlCommand(lInsertSQLStr, mMasterSQLCon);

            if (mMasterSQLCon.State == ConnectionState.Closed)
                mMasterSQLCon.Open();

            SqlDataReader lDataReader = lSqlCmd.ExecuteReader();
            if (lDataReader.Read())
            {
                lNewMasterDBProfileInstanceID = SBase.Utils.SQLGetId(lDataReader, 0);
                lMasterDBProfileClassID = SBase.Utils.SQLGetId(lDataReader, 1);
            }
            lDataReader.Close();

            //Check Profile Class ID
            if (lMasterDBProfileClassID > -1 && lNewMasterDBProfileInstanceID > -1 && mProfileClasses != null)
            {
                foreach (KeyValuePair<int, int> lKeyPair in mProfileClasses)
                {
                    if (lKeyPair.Key == lMasterDBProfileClassID)
                    {
                        // An identity pair means the class ID is already valid on the shared side,
                        // so no update is needed.
                        if (lKeyPair.Key == lKeyPair.Value)
                            break;
                        else
                        {
                            SqlCommand lUpdateCmd = new SqlCommand("UPDATE SdlProfileInstances SET ProfileClassID=" + lKeyPair.Value.ToString() + " WHERE ProfileInstanceID=" + lNewMasterDBProfileInstanceID.ToString(), mMasterSQLCon);
                            if (mMasterSQLCon.State == ConnectionState.Closed)
                                mMasterSQLCon.Open();

                            lUpdateCmd.ExecuteNonQuery();
                            break;
                        }
                    }
                }
            }

            return lNewMasterDBProfileInstanceID;
        }
        #endregion

        #region Reusable Functions
        /// <summary>
        /// Returns the local IDs of rows at or above 1000 whose Name does not occur among shared
        /// rows at or above 1000; ST is the local table and MT the shared one. Example: local rows
        /// (999 "A"), (1001 "B") and (1002 "C") against shared (1005 "B") return only 1002, since
        /// 999 is below the threshold and "B" already exists.
        /// </summary>
        private static List<int> getNonExistingData(string pTableName, string pFieldName)
        {
            List<int> lList = new List<int>();

            if (mSlaveSQLCon.State == ConnectionState.Closed)
                mSlaveSQLCon.Open();
            SqlCommand lCmd = new SqlCommand("SELECT ST." + pFieldName + " FROM " + pTableName + " ST WHERE ST." + pFieldName + " >= 1000 " +
                                             "AND ST.Name NOT IN (SELECT MT.Name FROM " + SdlCache.GetSharedTableName(pTableName) + " MT WHERE MT." + pFieldName + " >= 1000)", mSlaveSQLCon);
            SqlDataReader lReader = lCmd.ExecuteReader();

            while (lReader.Read())
            {
                lList.Add(SBase.Utils.SQLGetId(lReader, 0));
            }

            lReader.Close();

            return lList;
        }

        /// <summary>
        /// Generic prefix builder for lookup tables. It has no SV check; the name filter alone
        /// picks the table. Columns exclude the key and any column containing "_" plus the key
        /// name. Example for SdlTitles with key TitleID and sequence value 1020: "INSERT INTO
        /// &lt;shared SdlTitles&gt; (TitleID,Name,...) OUTPUT inserted.TitleID SELECT 1020,Name,...
        /// FROM &lt;local&gt;.dbo.SdlTitles WHERE &lt;local&gt;.dbo.SdlTitles.TitleID= ". The
        /// caller completes it with the local ID.
        /// </summary>
        private static string getTableInsertString(string pTableName, string pFieldName)
        {
            if (mDatabaseTables == null)
                mDatabaseTables = SdlCache.Tables;

            StringBuilder lColBuilder = new StringBuilder();
            StringBuilder lInsertSQLBuilder = new StringBuilder();
            int lNewID;

            //Build All the table columns to be imported
            foreach (Table lTable in mDatabaseTables)
            {
                if (lTable.mName != pTableName)
                    continue; //Only Get the given Table

                foreach (Column lColumn in Tables.TableColumns(lTable.mName))
                {
                    //Exlude the Primary Key
                    if (lColumn.mName == pFieldName)
                        continue;

                    //Exlude other Foreign Keys
                    if (lColumn.mName.IndexOf("_" + pFieldName) >= 0)
                        continue;

                    if (lColBuilder.ToString().Contains(lColumn.mName + ",") || lColBuilder.ToString().Contains("," + lColumn.mName) || lColBuilder.ToString().Contains("," + lColumn.mName + ","))
                        continue;

                    if (lTable.mName == pTableName)
                        lColBuilder.Append("," + lColumn.mName);
                }
            }

            // A new ID is drawn per call, so each copied lookup row gets its own shared key.
            lNewID = SdlSequence.GetNextValue(pTableName, mMasterSQLCon);

            //Build the Insert SQL strings 
            lInsertSQLBuilder.Append("INSERT INTO " + SdlCache.GetSharedTableName(pTableName) + " (");

            lInsertSQLBuilder.Append(pFieldName + lColBuilder.ToString());
            lInsertSQLBuilder.Append(") OUTPUT inserted." + pFieldName);

            // Profile instances also return their class ID, so that createNewMasterProfileInstance
            // can translate it.
            if (pTableName == "SdlProfileInstances")
                lInsertSQLBuilder.Append(",inserted.ProfileClassID");

            lInsertSQLBuilder.Append(" SELECT " + lNewID.ToString() + lColBuilder.ToString() + " FROM " + SBase.Utils.DatabaseName() + ".dbo." + pTableName + " WHERE " + SBase.Utils.DatabaseName() + ".dbo." + pTableName + "." + pFieldName + "= ");

            return lInsertSQLBuilder.ToString();
        }

        /// <summary>
        /// Runs a completed insert on the shared connection and returns the first OUTPUT column,
        /// which is the new key. When no row was inserted, ExecuteScalar returns null and the int
        /// cast throws; the exception then reaches SyncDatabaseInfo's catch through
        /// getSecondaryTablesData.
        /// </summary>
        private static int executeMasterInsertSQL(string pMasterSQLInsertString)
        {
            int lReturn = -1;

            if (string.IsNullOrEmpty(pMasterSQLInsertString))
                return lReturn;

            SqlCommand lCmd = new SqlCommand(pMasterSQLInsertString, mMasterSQLCon);

            if (mMasterSQLCon.State == ConnectionState.Closed)
                mMasterSQLCon.Open();

            lReturn = (int)lCmd.ExecuteScalar();

            return lReturn;
        }
        #endregion
        #endregion
        #endregion
    }
}
