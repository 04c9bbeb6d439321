/*
 * Records which contact a POS tab is delivered to, together with special requirements, in
 * SdPosDeliveries, and searches contacts for delivery orders. Save inserts or updates the row,
 * then renames the tab after the contact and, on update, moves the tab's transactions to the new
 * contact. Every load method returns a PosDelivery whose IDs stay -1 when no row is found or the
 * query fails, so callers test DeliveryID rather than null. The contact search builds its WHERE
 * text and its SQL parameters in two separate methods that must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


using SBase;

namespace BelraBex
{
    public class PosDelivery
    {
        #region Properties

        public Int32 DeliveryID { get; set; }
        public Int32 PosTabID { get; set; }
        public Int32 ContactID { get; set; }
        public DateTime DateCreated { get; set; }
        public String SpecialRequirements { get; set; }

        #endregion
        #region Init

        /// <summary>
        /// Defaults of -1 mark a delivery that is neither saved nor loaded; Save treats DeliveryID
        /// &gt; 0 as an update.
        /// </summary>
        public PosDelivery()
        {
            this.DeliveryID = -1;
            this.PosTabID = -1;
            this.ContactID = -1;
            this.DateCreated = DateTime.MinValue;
            this.SpecialRequirements = String.Empty;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns whether the SdPosDeliveries row was written; the tab rename and contact transfer
        /// that follow do not change the result. Exceptions are logged and give false.
        /// </summary>
        public Boolean Save(Int32 pActiveUserID)
        {
            String lSql = String.Empty;
            Boolean lSaved = false;
            PosDelivery lTabDelivery = null;
            // A tab, a contact and a user are all required; any ID of zero or below returns false
            // with nothing written.
            if (this.PosTabID <= 0 || this.ContactID <= 0 || pActiveUserID <= 0)
            {
                return lSaved;
            }
            Boolean lUpdate = (this.DeliveryID > 0);
            try
            {
                if (lUpdate)
                {
                    // The stored row is reloaded first. When no row has this DeliveryID, the
                    // loaded object carries -1, the UPDATE matches nothing and Save returns false.
                    // Only ContactID and SpecialRequirements change; PosTabID and DateCreated keep
                    // their stored values.
                    lTabDelivery = PosDelivery.LoadByDeliveryID(this.DeliveryID);
                    lSql = "UPDATE SdPosDeliveries SET ContactID=" + Utils.SQLSetIdStr(this.ContactID) + " ,SpecialRequirements=" + Utils.SQLString(this.SpecialRequirements, true) + " WHERE DeliveryID=" + lTabDelivery.DeliveryID.ToString();
                }
                else
                {
                    // The new ID is taken from the sequence and written back to this object before
                    // the INSERT, so it stays set even if the INSERT then fails. DateCreated is
                    // filled by GETDATE() on the server, and this object's DateCreated is not
                    // refreshed.
                    DeliveryID = SdlSequence.GetNextValue("SdPosDeliveries");
                    lSql = "INSERT INTO SdPosDeliveries (DeliveryID, PosTabID, ContactID, DateCreated, SpecialRequirements) VALUES ( " + Utils.SQLSetIdStr(DeliveryID) + " ," + Utils.SQLSetIdStr(this.PosTabID) + " ," + Utils.SQLSetIdStr(this.ContactID) + " ,GETDATE() ," + Utils.SQLString(this.SpecialRequirements, true) + ")";
                }
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                    {
                        lSaved = (lCmd.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
            }
            if (lSaved)
            {
                // The tab is reloaded and its ContactID switched to the delivery's contact,
                // whichever path saved the row.
                SdhPosTab lTab = new SdhPosTab();
                lTab.Load(this.PosTabID);
                SdlContact lContact = SdlContact.getContact(this.ContactID);
                lTab.ContactID = lContact.ContactID;
                if (lUpdate)
                {
                    if (lTabDelivery != null)
                    {
                        // The tab name is kept up to and including its first dash, and the
                        // contact's name is put after it, so "Table 4 - Ann Lee" becomes "Table 4
                        // - Bob Ray". A name without a dash, or one starting with a dash, is saved
                        // unchanged.
                        if (lTab.Name.IndexOf('-') > 0)
                        {
                            lTab.Name = lTab.Name.Substring(0, lTab.Name.IndexOf('-') + 1) + " " + (lContact.Firstname + " " + lContact.Lastname).Trim();
                        }
                        // Save()[0] is read as a boolean; only when the tab save reports true is
                        // the change logged and the tab's transactions moved to the new contact.
                        if (Convert.ToBoolean(lTab.Save()[0]))
                        {
                            SdlActivityLog.AddActivity("POS Delivery Table was updated: " + SdhPosTab.GetName(PosTabID), Enums.ActivityCategory.POS, PosTabID, pActiveUserID);
                            transferContactTransactions(pActiveUserID, this.ContactID, this.PosTabID);
                        }
                    }
                }
                else
                {
                    // A new delivery appends " - " and the trimmed full name, so "Table 4" becomes
                    // "Table 4 - Ann Lee". This supplies the dash the update path later looks for.
                    lTab.Name = lTab.Name + " - " + (lContact.Firstname + " " + lContact.Lastname).Trim();
                    if (Convert.ToBoolean(lTab.Save()[0]))
                    {
                        SdlActivityLog.AddActivity("User created a new Delivery: " + SdhPosTab.GetName(PosTabID), Enums.ActivityCategory.POS, PosTabID, pActiveUserID);
                    }
                }
            }
            return lSaved;
        }

        /// <summary>
        /// Reassigns every transaction on the tab to pNewContactID through EditTransaction, each
        /// with a comment naming the previous and the new contact. The old name is read per
        /// transaction, so transactions that had different contacts get different comments.
        /// </summary>
        private void transferContactTransactions(Int32 pActiveUserID, Int32 pNewContactID, Int32 pPosTabID)
        {
            List<SdhTransaction> lList = SdhTransaction.LoadPosTableTransactions(pPosTabID);
            if (lList.Count > 0)
            {
                String lComments = String.Empty;
                foreach (SdhTransaction lItem in lList)
                {
                    lComments = "Contact changed from " + SdlContact.GetNameSurname(lItem.ContactID) + " to " + SdlContact.GetNameSurname(pNewContactID);
                    lItem.ContactID = pNewContactID;
                    lItem.EditTransaction(lComments, pActiveUserID, false, false);
                }
            }
        }

        /// <summary>
        /// Returns the contact's deliveries newest DeliveryID first, limited to pCount rows when
        /// pCount is positive and unlimited otherwise. Only closed, non-deleted tabs with at least
        /// one printed, non-cancelled transaction qualify. On error, whatever rows were read so
        /// far, possibly none, are returned.
        /// </summary>
        public static List<PosDelivery> LoadContactDeliveries(Int32 pContactID, Int32 pCount)
        {
            String lSql = String.Empty;
            List<PosDelivery> lResults = new List<PosDelivery>();
            try
            {
                lSql = (pCount > 0 ? "SELECT TOP " + pCount.ToString() : "SELECT");

                // The SUM of qualifying TransactionIDs is NULL when the tab has none, which fails
                // the > 0 test, so the subquery acts as an existence check for positive IDs.
                lSql += " D.DeliveryID, D.PosTabID, D.ContactID, D.DateCreated, D.SpecialRequirements" +
                        " FROM SdPosDeliveries D INNER JOIN SdPosTabs ON D.PosTabID=SdPosTabs.PosTabID" +
                        " WHERE D.ContactID=" + pContactID.ToString() +
                            " AND SdPosTabs.IsDeleted=" + Utils.SQLBoolean(false) +
                            " AND SdPosTabs.Closed=" + Utils.SQLBoolean(true) +
                            " AND ((SELECT SUM(T.TransactionID) FROM SdTransactions AS T WHERE T.PosTabID=SdPosTabs.PosTabID" +
                                                " AND T.Cancel_TransactionID IS NULL AND T.IsPOSPrinted=" + Utils.SQLBoolean(true) + ") > 0)" +
                        " ORDER BY DeliveryID DESC";

                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                    {
                        using (SqlDataReader lRdr = lCmd.ExecuteReader())
                        {
                            PosDelivery lItem;
                            Int32 i = 0;
                            while (lRdr.Read())
                            {
                                i = 0;
                                lItem = new PosDelivery();
                                // Columns are read by position, so the reader indices must follow
                                // the SELECT order above.
                                lItem.DeliveryID = Utils.SQLGetId(lRdr, i);
                                lItem.PosTabID = Utils.SQLGetId(lRdr, ++i);
                                lItem.ContactID = Utils.SQLGetId(lRdr, ++i);
                                lItem.DateCreated = Utils.SQLGetDateTime(lRdr, ++i);
                                lItem.SpecialRequirements = Utils.SQLGetString(lRdr, ++i);
                                lResults.Add(lItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
            }
            return lResults;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Finds the delivery for a tab and contact pair, then loads it in full by DeliveryID with
        /// a second query. With no match or on error, the default object with DeliveryID -1 comes
        /// back; with several matches, the first row read is used.
        /// </summary>
        public static PosDelivery Load(Int32 pPosTabID, Int32 pContactID)
        {
            String lSql = String.Empty;
            PosDelivery lResult = new PosDelivery();
            try
            {
                lSql = "SELECT DeliveryID FROM SdPosDeliveries WHERE PosTabID=" + pPosTabID.ToString() + " AND ContactID=" + pContactID.ToString();
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                    {
                        using (SqlDataReader lRdr = lCmd.ExecuteReader())
                        {
                            if (lRdr.Read())
                            {
                                Int32 lDeliveryID = Utils.SQLGetId(lRdr, 0);
                                if (lDeliveryID >= 0)
                                {
                                    lResult = PosDelivery.LoadByDeliveryID(lDeliveryID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
            }
            return lResult;
        }

        public static PosDelivery LoadByPosTabID(Int32 pPosTabID)
        {
            return loadByWhereStr("WHERE PosTabID=" + pPosTabID.ToString());
        }

        public static PosDelivery LoadByDeliveryID(Int32 pDeliveryID)
        {
            return loadByWhereStr("WHERE DeliveryID=" + pDeliveryID.ToString());
        }

        /// <summary>
        /// Runs the given WHERE clause and fills the result from the first row only. With no row or
        /// on error, the default PosDelivery with -1 IDs is returned, never null.
        /// </summary>
        private static PosDelivery loadByWhereStr(String pWhereStr)
        {
            String lSql = String.Empty;
            PosDelivery lResult = new PosDelivery();
            try
            {
                lSql = "SELECT DeliveryID, PosTabID, ContactID, DateCreated, SpecialRequirements FROM SdPosDeliveries " + pWhereStr;
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                    {
                        using (SqlDataReader lRdr = lCmd.ExecuteReader())
                        {
                            Int32 i = 0;
                            if (lRdr.Read())
                            {
                                i = 0;
                                lResult = new PosDelivery();
                                lResult.DeliveryID = Utils.SQLGetId(lRdr, i);
                                lResult.PosTabID = Utils.SQLGetId(lRdr, ++i);
                                lResult.ContactID = Utils.SQLGetId(lRdr, ++i);
                                lResult.DateCreated = Utils.SQLGetDateTime(lRdr, ++i);
                                lResult.SpecialRequirements = Utils.SQLGetString(lRdr, ++i);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
            }
            return lResult;
        }

        /// <summary>
        /// Trims the value and swaps the ASCII apostrophe for the typographic right quote, so
        /// "O'Neil" is searched as "O’Neil" and only matches values stored with that character.
        /// </summary>
        private static String cleanSearchStr(String pStr)
        {
            return pStr.Trim().Replace("'", "’");
        }

        /// <summary>
        /// Adds a contains pattern, "%value%", only for non-empty values. contactSearchWhereStr
        /// references a parameter under the same condition, so each placeholder name in the SQL has
        /// a matching parameter.
        /// </summary>
        private static void addSearchParameter(SqlCommand pCmd, String pName, String pValue)
        {
            if (!String.IsNullOrEmpty(pValue))
            {
                pCmd.Parameters.AddWithValue(pName, "%" + cleanSearchStr(pValue) + "%");
            }
        }

        #region Contact Management

        /// <summary>
        /// Returns contacts matching any given criterion, each with the date of its latest
        /// delivery. An empty list comes back when the criteria are rejected or the query fails.
        /// </summary>
        public static List<Structs.DeliveryContact> PosDeliverySearchContact(Structs.ContactSearchCriteria pCriteria)
        {
            List<Structs.DeliveryContact> lList = new List<Structs.DeliveryContact>();
            String lSql = String.Empty;
            String lMessage = String.Empty;
            // The last column is a correlated subquery for the newest delivery's DateCreated, read
            // into PreviousOrder. NOLOCK lets it read the deliveries table without waiting on
            // locks.
            lSql = "SELECT DISTINCT " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID," + SdlCache.GetSharedTableName("SdlTitles") + ".Name," +
            "Firstname," + "Lastname," +
            SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell," +
            SdlCache.GetSharedTableName("SdContacts") + ".TelNumberHome," +
            SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress," +
            SdlCache.GetSharedTableName("SdContacts") + ".AddressHomeAddress," +
            SdlCache.GetSharedTableName("SdContacts") + ".RedFlag," +
            "(SELECT TOP 1 DateCreated FROM SdPosDeliveries WITH (NOLOCK) WHERE SdPosDeliveries.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID ORDER BY SdPosDeliveries.DateCreated DESC)" +
            " FROM " + SdlCache.GetSharedTableName("SdContacts") + " LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdlTitles") + " ON " + SdlCache.GetSharedTableName("SdlTitles") + ".TitleID=" + SdlCache.GetSharedTableName("SdContacts") + ".TitleID "
            ;
            lSql += contactSearchWhereStr(pCriteria, out lMessage);
            // A non-empty message means contactSearchWhereStr rejected the criteria, so no query
            // runs.
            if (!String.IsNullOrEmpty(lMessage))
            {
                return new List<Structs.DeliveryContact>();
            }
            try
            {
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                    {
                        addSearchParameter(lCmd, "@FirstName", pCriteria.FirstName);
                        addSearchParameter(lCmd, "@LastName", pCriteria.LastName);
                        addSearchParameter(lCmd, "@CellNumber", pCriteria.CellNumber);
                        addSearchParameter(lCmd, "@TelNumber", pCriteria.TelNumber);
                        addSearchParameter(lCmd, "@EmailAddress", pCriteria.EmailAddress);
                        addSearchParameter(lCmd, "@Province", pCriteria.Address.Province);
                        addSearchParameter(lCmd, "@City", pCriteria.Address.City);
                        addSearchParameter(lCmd, "@StreetAddress", pCriteria.Address.StreetAddress);
                        addSearchParameter(lCmd, "@Code", pCriteria.Address.Code);
                        using (SqlDataReader lRdr = lCmd.ExecuteReader())
                        {
                            Structs.DeliveryContact lItem;
                            Int32 i = 0;
                            while (lRdr.Read())
                            {
                                i = 0;
                                lItem = new Structs.DeliveryContact();
                                lItem.ContactID = Utils.SQLGetId(lRdr, i);
                                lItem.Title = Utils.SQLGetString(lRdr, ++i);
                                lItem.FirstName = Utils.SQLGetString(lRdr, ++i);
                                lItem.LastName = Utils.SQLGetString(lRdr, ++i);
                                lItem.CellNo = Utils.SQLGetString(lRdr, ++i);
                                lItem.TelNo = Utils.SQLGetString(lRdr, ++i);
                                lItem.Email = Utils.SQLGetString(lRdr, ++i);
                                lItem.StreetAddress = Utils.SQLGetString(lRdr, ++i);
                                // RedFlag is read as the BlackListed flag.
                                lItem.BlackListed = Utils.SQLGetBoolean(lRdr, ++i);
                                lItem.PreviousOrder = Utils.SQLGetDateTime(lRdr, ++i);
                                lList.Add(lItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
            }
            return lList;
        }

        /// <summary>
        /// Builds the WHERE and ORDER BY text. A negative TitleID puts the resource value for
        /// "strSpecifyCrit" in pOutMessage and returns an empty string.
        /// </summary>
        private static String contactSearchWhereStr(Structs.ContactSearchCriteria pCriteria, out String pOutMessage)
        {
            String lSql = String.Empty;
            pOutMessage = String.Empty;
            Boolean lAdded = false;
            if (pCriteria.TitleID < 0)
            {
                pOutMessage = SdlResources.getValue("strSpecifyCrit");
                return String.Empty;
            }
            lSql = String.Empty;
            // Contacts with the first name 'Blocked', the last name 'Out of Service', ContactID 1,
            // or inactive are always excluded, whatever the criteria.
            lSql += " WHERE Firstname <> 'Blocked'";

            lSql += " AND Lastname <> 'Out of Service' ";
            lSql += " AND " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID != 1 AND " + SdlCache.GetSharedTableName("SdContacts") + ".IsActive=" + Utils.SQLBoolean(true);
            // Criteria inside the brackets are joined with OR, so a contact matching the first
            // name alone is returned even if the city differs. lAdded decides whether an OR is
            // needed before each test added.
            lSql += " AND (";
            if (!String.IsNullOrEmpty(pCriteria.FirstName))
            {
                lSql += SdlCache.GetSharedTableName("SdContacts") + ".Firstname LIKE @FirstName";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.LastName))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".Lastname LIKE @LastName";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.CellNumber))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell LIKE @CellNumber";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.TelNumber))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberHome LIKE @TelNumber";
                // The one TelNumber value is tested against both the home and the work number.
                lSql += " OR " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberWork LIKE @TelNumber";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.EmailAddress))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress LIKE @EmailAddress";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.Address.Province))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".AddressHomeProv LIKE @Province";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.Address.City))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".AddressHomeCity LIKE @City";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.Address.StreetAddress))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".AddressHomeAddress LIKE @StreetAddress";
                lAdded = true;
            }
            if (!String.IsNullOrEmpty(pCriteria.Address.Code))
            {
                lSql += (lAdded ? " OR " : "") + SdlCache.GetSharedTableName("SdContacts") + ".AddressHomeCode LIKE @Code";
                lAdded = true;
            }
            lSql += ")";
            // Results come back in ascending ContactID order.
            lSql += " ORDER BY " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID";

            return lSql;
        }
        #endregion
        #endregion
    }
}
