using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Services;
using System.Security.Cryptography;
using SBase;
using BelraBex;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        #region Items methods

        /// <summary>
        /// Gathers the bank-account records for payment types. For Xero it returns them to the
        /// caller through pObjList. For every other system it posts each one to "BankAccount/Save"
        /// and links the returned ID to the GL account name. The result is false if any post or
        /// link fails, but the loop still carries on through the remaining records.
        /// </summary>
        private static bool PaymentTypes(ref JArray pObjList)
        {
            // pObjList is replaced with a new empty array and filled only in the Xero branch, so
            // for other systems the caller always gets an empty array back.
            pObjList = new JArray();
            bool result = true;
            JObject obj = new JObject();
            List<JObject> objList = new List<JObject>();
            SqlConnection conn = Utils.newConnection();
            try
            {
                conn.Open();
                // Returns one row per distinct GLAccount and description among GL codes that have
                // a PaymentTypeID. The two correlated subqueries put the first mapped internal ID
                // in column 2 and the first mapped InternalGuid in column 3. A CommandTimeout of 0
                // lets the query run with no time limit.
                SqlDataReader reader = new SqlCommand("SELECT GLAccount,GLAccountDescription,(SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount),(SELECT TOP 1 GarletorPastelMappings.InternalGuid FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount) FROM GarletorGLCodes WHERE PaymentTypeID IS NOT NULL GROUP BY GLAccount,GLAccountDescription", conn) { CommandTimeout = 0 }.ExecuteReader();
                while (reader.Read())
                {
                    obj = new JObject();
                    obj["Name"] = Utils.SQLGetString(reader, 0);
                    obj["XeroCode"] = obj["Name"];
                    obj["Description"] = Utils.SQLGetString(reader, 1);
                    obj["BankName"] = obj["Name"];
                    obj["Active"] = true;
                    obj["Default"] = false;
                    // Any ID that is not above zero is sent as 0. For example, a stored -1 becomes
                    // 0 in the object that is posted.
                    int id = Utils.SQLGetId(reader, 2);
                    obj["ID"] = id > 0 ? id : 0;
                    obj["InternalGuid"] = Utils.SQLGetGuid(reader, 3);
                    objList.Add(obj);
                }
                reader.Close();
                // Same column layout as the query above, but filtered to ExpenseTypeID 6. Because
                // the next line uses if rather than while, only the first account returned is
                // added, even when several match.
                reader = new SqlCommand("SELECT GLAccount,GLAccountDescription,(SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount),(SELECT TOP 1 GarletorPastelMappings.InternalGuid FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount) FROM GarletorGLCodes WHERE ExpenseTypeID IS NOT NULL AND ExpenseTypeID = " + 6 + " GROUP BY GLAccount,GLAccountDescription", conn) { CommandTimeout = 0 }.ExecuteReader();
                if (reader.Read())
                {
                    obj = new JObject();
                    obj["Name"] = Utils.SQLGetString(reader, 0);
                    obj["Description"] = Utils.SQLGetString(reader, 1);
                    obj["BankName"] = obj["Name"];
                    obj["XeroCode"] = obj["Name"];
                    obj["Active"] = true;
                    obj["Default"] = false;
                    int id = Utils.SQLGetId(reader, 2);
                    obj["ID"] = id > 0 ? id : 0;
                    obj["InternalGuid"] = Utils.SQLGetGuid(reader, 3);
                    objList.Add(obj);
                }
                reader.Close();
                // The connection is closed before any web call, so the posting loop below holds no
                // database connection.
                conn.Close();
                //POST
                if (GarletorCache.ActiveVenue.AccountingSystem == (int)AccountingSystems.Xero)
                {
                    // Xero records are passed back to the caller as they are, without calling
                    // "BankAccount/Save" or addLink.
                    foreach (JObject obj2 in objList)
                        pObjList.Add(obj2);
                    result = true;
                }
                else
                {
                    foreach (JObject obj2 in objList)
                    {
                        string str = "";
                        // A failed save only sets result to false; the loop goes on, so one bad
                        // account does not stop the others from being posted.
                        if (!getWebResponse("BankAccount/Save", obj2, ref str))
                        {
                            result = false;
                        }
                        else
                        {
                            obj = JObject.Parse(str);
                            // The response is parsed as JSON and its ID is linked to the GL
                            // account name. All other link slots are -1, and the last argument is
                            // an empty string.
                            if (!addLink((int)obj["ID"], -1, -1, -1, -1, -1, -1, (obj2["Name"]).ToString(), ""))
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure or a missing ID in a response, is
                // logged and turns the result into false. Accounts that were posted before the
                // exception stay posted.
                Utils.WriteLog(ex, Utils.LogType.Error);
                result = false;
                conn.Close();
            }

            return result;
        }

        /// <summary>
        /// Builds the account items in three groups. The first is a fixed "Opening Balance" item in
        /// category 1, "Sales". The second is at most one GL account with ExpenseTypeID 2, in
        /// category 2, "Cost of Sales". The third is one item per remaining GL account, apart from
        /// ExpenseTypeIDs 2 and 6, in category 4, "Expenses". Xero gets the list back unposted;
        /// other systems post each item to "Account/Save".
        /// </summary>
        private static bool ExpenseTypes(ref JArray pObjList)
        {
            pObjList = new JArray();
            bool result = true;
            JObject obj = new JObject();
            JObject obj2 = new JObject();
            List<JObject> objList = new List<JObject>();

            SqlConnection conn = Utils.newConnection();
            try
            {
                conn.Open();
                SqlDataReader reader;
                obj2 = new JObject();
                obj2["Name"] = "Opening Balance";
                obj2["XeroCode"] = "Open Bal";
                obj2["Description"] = obj2["Name"];
                obj2["Active"] = true;
                obj2["OpeningBalanceItem"] = true;
                obj = new JObject();
                obj["ID"] = 1;
                obj["Description"] = "Sales";
                obj2["Category"] = obj;
                // The opening balance item reuses the venue's stored create-item ID and Guid, so a
                // repeat save targets the same record. When nothing is stored yet, it falls back
                // to 0 and Guid.Empty.
                obj2["ID"] = GarletorCache.ActiveVenue.PastelCreateItemID > 0 ? GarletorCache.ActiveVenue.PastelCreateItemID : 0;
                obj2["InternalGuid"] = !GarletorCache.GuidIsNullOrEmpty(GarletorCache.ActiveVenue.PastelCreateItemGuid) ? GarletorCache.ActiveVenue.PastelCreateItemGuid : Guid.Empty;
                objList.Add(obj2);
                //
                reader = new SqlCommand("SELECT GLAccount,GLAccountDescription,(SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount),(SELECT TOP 1 GarletorPastelMappings.InternalGuid FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount) FROM GarletorGLCodes WHERE ExpenseTypeID IS NOT NULL AND ExpenseTypeID = " + 2 + " GROUP BY GLAccount,GLAccountDescription", conn) { CommandTimeout = 0 }.ExecuteReader();
                // The query above is read with if, not while, so only the first ExpenseTypeID 2
                // account becomes a Cost of Sales item.
                if (reader.Read())
                {
                    obj2 = new JObject();
                    obj2["Name"] = Utils.SQLGetString(reader, 0);
                    obj2["XeroCode"] = obj2["Name"];
                    obj2["Description"] = Utils.SQLGetString(reader, 1);
                    obj2["Active"] = true;
                    obj2["OpeningBalanceItem"] = false;
                    obj = new JObject();
                    obj["ID"] = 2;
                    obj["Description"] = "Cost of Sales";
                    obj2["Category"] = obj;
                    int id = Utils.SQLGetId(reader, 2);
                    obj2["ID"] = id > 0 ? id : 0;
                    obj2["InternalGuid"] = Utils.SQLGetGuid(reader, 3);
                    objList.Add(obj2);
                }
                reader.Close();
                //
                reader = new SqlCommand("SELECT GLAccount,GLAccountDescription,(SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount),(SELECT TOP 1 GarletorPastelMappings.InternalGuid FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount),(SELECT TOP 1 GarletorExpenseTypes.ExpenseTypeID FROM GarletorExpenseTypes WHERE (GarletorExpenseTypes.ExpenseTypeID in (SELECT G.ExpenseTypeID FROM GarletorGLCodes G WHERE G.GLAccount=GarletorGLCodes.GLAccount)) AND ((GarletorExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + " AND GarletorExpenseTypes.ExpenseTypeID<>" + (int)Enums.ExpenseTypes.GrvsInvoices + " AND GarletorExpenseTypes.ExpenseTypeID<>" + (int)Enums.ExpenseTypes.Refund + " ) OR (GarletorExpenseTypes.ExpenseTypeID=" + (int)Enums.ExpenseTypes.ManagementFee + " OR GarletorExpenseTypes.ExpenseTypeID=" + (int)Enums.ExpenseTypes.PurchaseOrders + " OR GarletorExpenseTypes.ExpenseTypeID=" + (int)Enums.ExpenseTypes.PettyCash + " OR GarletorExpenseTypes.ExpenseTypeID=" + (int)Enums.ExpenseTypes.GuestRefund + " ))) FROM GarletorGLCodes WHERE ExpenseTypeID IS NOT NULL AND ExpenseTypeID <> " + 2 + " AND ExpenseTypeID <> " + 6 + " GROUP BY GLAccount,GLAccountDescription", conn) { CommandTimeout = 0 }.ExecuteReader();
                // Column 4 of the query above holds the first expense type linked to the GL
                // account that qualifies. It qualifies if it has ShowRefund set and is neither
                // GrvsInvoices nor Refund, or if it is ManagementFee, PurchaseOrders, PettyCash or
                // GuestRefund. It is empty when no linked type qualifies.
                string s;
                while (reader.Read())
                {
                    obj2 = new JObject();
                    s = Utils.SQLGetString(reader, 0);
                    obj2["Name"] = s;
                    obj2["Description"] = Utils.SQLGetString(reader, 1);
                    // In this group only, XeroCode is cut to its first 10 characters. For example,
                    // "Maintenance Costs" (17 characters) becomes "Maintenanc". Null, empty, or
                    // short names are kept unchanged.
                    obj2["XeroCode"] = string.IsNullOrEmpty(s) || s.Length <= 10 ? s : s.Substring(0, 10);
                    obj2["Active"] = true;
                    obj2["OpeningBalanceItem"] = false;
                    obj = new JObject();
                    obj["ID"] = 4;
                    obj["Description"] = "Expenses";
                    obj2["Category"] = obj;
                    int id = Utils.SQLGetId(reader, 2);
                    // PostAsPayment is true only when column 4 yields an ID above zero, that is,
                    // when one of the qualifying expense types above is linked to this GL account.
                    obj2["PostAsPayment"] = Utils.SQLGetId(reader, 4) > 0;
                    obj2["BankName"] = obj2["Name"];
                    obj2["ID"] = id > 0 ? id : 0;
                    obj2["InternalGuid"] = Utils.SQLGetGuid(reader, 3);
                    objList.Add(obj2);
                }
                reader.Close();
                // The connection is closed before posting, as in PaymentTypes.
                conn.Close();
                //POST
                if (GarletorCache.ActiveVenue.AccountingSystem == (int)AccountingSystems.Xero)
                {
                    foreach (JObject item in objList)
                        pObjList.Add(item);
                    result = true;
                }
                else
                {
                    foreach (JObject item in objList)
                    {
                        string str = "";
                        // A failed "Account/Save" sets result to false, and the loop moves on to
                        // the next item.
                        if (!getWebResponse("Account/Save", item, ref str))
                        {
                            result = false;
                        }
                        else
                        {
                            obj = JObject.Parse(str);
                            // The opening balance item is not linked by name. Its returned ID is
                            // stored as the venue's create-item ID through saveVenueDetail, which
                            // passes every other venue setting back unchanged. saveVenueDetail's
                            // return value is not checked, so it never changes result.
                            if ((bool)item["OpeningBalanceItem"])
                            {
                                saveVenueDetail(GarletorCache.ActiveVenue.PastelCashSaleID, (int)obj["ID"], GarletorCache.ActiveVenue.PastelSupplierItemID, GarletorCache.ActiveVenue.PastelCustomerCatCash, GarletorCache.ActiveVenue.PastelCustomerCatGuest,
                                    GarletorCache.ActiveVenue.PastelCustomerCatCompany, GarletorCache.ActiveVenue.PastelGuestControlID,
                                    GarletorCache.ActiveVenue.PastelZeroTaxItemID, GarletorCache.ActiveVenue.PastelAccommodationTaxItemID, GarletorCache.ActiveVenue.PastelPayoutSuppAccountID);
                            }
                            else if (!addLink((int)obj["ID"], -1, -1, -1, -1, -1, -1, (item["Name"]).ToString(), ""))
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
                result = false;
                conn.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns the first Pastel_InternalID mapped to the given TaxID. It returns 0 when no row
        /// matches or when the query throws; an exception is logged and not rethrown.
        /// </summary>
        private static int getSageTaxID(int pTaxID)
        {
            int result = 0;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings.TaxID=" + pTaxID;
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    result = Utils.SQLGetId(reader, 0);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return result;
        }

        /// <summary>
        /// Looks up InternalCode in the row where the column named by the caller equals pTaxID.
        /// This lets one method serve any ID-valued mapping column. An empty column name returns ""
        /// without opening a connection.
        /// </summary>
        private static string getInternalCode(int pTaxID, string pDBFieldName)
        {
            if (string.IsNullOrEmpty(pDBFieldName))
                return "";
            string result = "";
            SqlConnection conn = Utils.newConnection();
            try
            {
                // The column name is inserted into the SQL text as it is, so pDBFieldName must be
                // a real column of GarletorPastelMappings. When no row matches or the query fails,
                // the result is an empty string.
                string sql = "SELECT TOP 1 GarletorPastelMappings.InternalCode FROM GarletorPastelMappings WHERE GarletorPastelMappings." + pDBFieldName + "=" + pTaxID;
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    result = Utils.SQLGetString(reader, 0);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return result;
        }

        /// <summary>
        /// Guid counterpart of getInternalCode. It returns Guid.Empty for an empty column name,
        /// when no row matches, or when the query fails (the failure is logged).
        /// </summary>
        private static Guid getInternalGuid(int pTaxID, string pDBFieldName)
        {
            if (string.IsNullOrEmpty(pDBFieldName))
                return Guid.Empty;
            Guid result = Guid.Empty;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT TOP 1 GarletorPastelMappings.InternalGuid FROM GarletorPastelMappings WHERE GarletorPastelMappings." + pDBFieldName + "=" + pTaxID;
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    result = Utils.SQLGetGuid(reader, 0);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return result;
        }

        /// <summary>
        /// Chooses the tax type ID to use for a rate. A 14.0 rate goes to the stored accommodation
        /// or standard tax type, if that is above zero. An 8.4 rate goes to the stored long-term
        /// type, if that is above zero. Otherwise pTaxID is used when both it and the rate are
        /// positive, and the venue's zero-tax item is used when they are not. For example, pTaxID 5
        /// at 15 gives 5, and pTaxID 5 at 0 gives PastelZeroTaxItemID.
        /// </summary>
        private static int getTaxTypeID(int pTaxID, double pTaxPerc)
        {
            // The rate is compared exactly, so 14.0 takes this branch but 13.99 goes straight to
            // the checks below.
            if (pTaxPerc == 14.0)
            {
                // If the accommodation tax item has no stored old type (mOldAccTaxTypeID is 0 or
                // less), the code does not fall back to mOldTaxTypeID. It continues to the 8.4
                // check and then returns pTaxID.
                if (pTaxID == GarletorCache.ActiveVenue.PastelAccommodationTaxItemID)
                {
                    if (mOldAccTaxTypeID > 0) return mOldAccTaxTypeID;
                }
                else if (mOldTaxTypeID > 0) return mOldTaxTypeID;
            }
            if (mOldLongTaxTypeID > 0 && pTaxPerc == 8.4) return mOldLongTaxTypeID;
            if (pTaxID > 0 && pTaxPerc > 0)
                return pTaxID;
            else
                return GarletorCache.ActiveVenue.PastelZeroTaxItemID;
        }

        #endregion

        #region Export Methods
        /// <summary>
        /// Posts one export. First, for any system other than PastelPartner, tax types are set
        /// inside a transaction. Then sections are posted in a fixed order: debtors and tax
        /// invoices always; payments unless excluded; and, for export IDs above 1, suppliers,
        /// supplier invoices, credit notes, payment allocations and expense allocations. The first
        /// section that fails returns false with its message, and sections already posted are not
        /// undone.
        /// </summary>
        public static bool PostToSage(int pExportID, out string pMessage)
        {
            SqlTransaction trans = null;
            SqlConnection conn = Utils.newConnection();
            if (GarletorCache.ActiveVenue.AccountingSystem != (int)AccountingSystems.PastelPartner)
            {
                try
                {
                    conn.Open();
                    trans = conn.BeginTransaction();
                    // setTaxTypeID runs on its own connection and transaction. It is committed
                    // only when it reports success; a false result is turned into an exception so
                    // that the catch block rolls it back.
                    if (setTaxTypeID(pExportID, conn, trans, true))
                    {
                        if (trans != null)
                            trans.Commit();
                        conn.Close();
                    }
                    else
                    {
                        throw new Exception("Could not save taxes");
                    }
                }
                catch (Exception ex)
                {
                    if (trans != null)
                        trans.Rollback();
                    conn.Close();
                    pMessage = ex.Message;
                    // The static posting flags are cleared so that later calls do not see this
                    // export as being posted.
                    mIsPost = mRePost = false;
                    Utils.WriteLog(ex, Utils.LogType.Error);
                    return false;
                }
            }
            try
            {
                pMessage = "";
                mIsPost = true;
                // An export counts as a repost when its ID is above 1 and its
                // GarletorAccountingExports row already has a DateExported. Export ID 1 is never
                // treated as a repost.
                mRePost = pExportID > 1 && Utils.CountRows("GarletorAccountingExports", "WHERE DateExported IS NOT NULL AND AccountingExportID=" + pExportID) > 0;
                // For PastelPartner a repost does nothing and still reports success.
                if (mRePost && GarletorCache.ActiveVenue.AccountingSystem == (int)AccountingSystems.PastelPartner)
                    return true;
                List<JObject> objList = new List<JObject>();
                // objList2 is passed only to CreditNotes and is not read afterwards.
                List<JObject> objList2 = new List<JObject>();
                if (!Debtors(true, ref objList, pExportID, pExportID, out pMessage))
                    return false;
                if (!TaxInvoices(true, ref objList, false, pExportID, pExportID, out pMessage))
                    return false;
                // A repost sends only debtors and tax invoices. Payments, the supplier-side
                // sections and the posting date are sent only on a first post.
                if (!mRePost)
                {
                    if (!GarletorCache.ActiveVenue.PastelExcludePayments && !Payments(true, ref objList, pExportID, pExportID, out pMessage))
                        return false;
                    // Export ID 1 posts only debtors, tax invoices and payments. The supplier,
                    // credit-note and allocation sections start from export ID 2.
                    if (pExportID > 1)
                    {
                        if (!GarletorCache.ActiveVenue.PastelExludeSuppliersGRVs && !Suppliers(true, ref objList, pExportID, pExportID, out pMessage, Enums.ReportAccountingType.CloseAndPost))
                            return false;
                        if (!GarletorCache.ActiveVenue.PastelExludeSuppliersGRVs && !SupplierInvoices(true, ref objList, pExportID, pExportID, out pMessage))
                            return false;
                        if (!CreditNotes(true, ref objList, ref objList2, false, pExportID, pExportID, out pMessage))
                            return false;
                        if (!GarletorCache.ActiveVenue.PastelExcludePayments && !PaymentAllocations(true, ref objList, pExportID, pExportID, out pMessage))
                            return false;
                        if (!ExpenseAllocations(true, ref objList, pExportID, pExportID, out pMessage))
                            return false;
                    }
                    // The posting date is saved only after every section of a first post has
                    // succeeded.
                    SavePostingDate(pExportID, Enums.ReportAccountingType.CloseAndPost);
                }
                mIsPost = mRePost = false;
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                mIsPost = mRePost = false;
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same filter as the overload below, but without a table prefix.
        /// </summary>
        private static string getIDString(int pStartExportID, int pExportID)
        {
            return getIDString("",pStartExportID, pExportID);
        }
        /// <summary>
        /// Builds the SQL condition on Pastel_ExportID, either for a single export or for an
        /// inclusive range. For example, ("T", 3, 3) gives "T.Pastel_ExportID=3", and ("", 3, 5)
        /// gives "Pastel_ExportID &gt;= 3 AND Pastel_ExportID &lt;= 5".
        /// </summary>
        private static string getIDString(string pTable, int pStartExportID, int pExportID)
        {
            if (string.IsNullOrEmpty(pTable))
                pTable = "";
            else
                pTable += ".";
            if (pStartExportID == pExportID)
            {
                return pTable + "Pastel_ExportID=" + pExportID;
            }
            else
            {
                return pTable + "Pastel_ExportID >= " + pStartExportID + " AND " + pTable + "Pastel_ExportID <= " + pExportID;
            }
        }
        #region Debtors

        /// <summary>
        /// Makes sure a guest customer category exists, then builds the guest-control customer. For
        /// non-Xero systems it posts the customer and records the returned ID in the venue details.
        /// For Xero it returns the objects in pObjList without posting them. This overload is
        /// separate from the one that PostToSage calls.
        /// </summary>
        public static bool Debtors(int pExportID, ref List<JObject> pObjList, out string pMessage)
        {
            string resp = pMessage = string.Empty;
            JObject tmpObj = new JObject();
            pObjList = new List<JObject>();

            // The guest category is created only for non-Xero systems, and only when no positive
            // category ID is stored. The stored ID (0 or less) is sent as the ID, and the returned
            // ID becomes the venue's guest category through saveVenueDetail.
            if ((GarletorCache.ActiveVenue.PastelCustomerCatGuest <= 0) && (GarletorCache.ActiveVenue.AccountingSystem != (int)AccountingSystems.Xero))
            {
                resp = "";
                tmpObj = new JObject();
                tmpObj["ID"] = GarletorCache.ActiveVenue.PastelCustomerCatGuest;
                tmpObj["Description"] = "Guest";
                // If creating the category fails, the method stops with the response text as the
                // message, so no customer is posted.
                if (!getWebResponse("CustomerCategory/Save", tmpObj, ref resp, pExportID))
                {
                    pMessage = resp;
                    return false;
                }
                tmpObj = JObject.Parse(resp);
                saveVenueDetail(GarletorCache.ActiveVenue.PastelCashSaleID, GarletorCache.ActiveVenue.PastelCreateItemID,
                    GarletorCache.ActiveVenue.PastelSupplierItemID, GarletorCache.ActiveVenue.PastelCustomerCatCash, (int)tmpObj["ID"],
                    GarletorCache.ActiveVenue.PastelCustomerCatCompany, GarletorCache.ActiveVenue.PastelGuestControlID,
                    GarletorCache.ActiveVenue.PastelZeroTaxItemID, GarletorCache.ActiveVenue.PastelAccommodationTaxItemID, GarletorCache.ActiveVenue.PastelPayoutSuppAccountID);
            }

            // AccountID, ReservationID and ContactID are -1, and CashSale is false, so the posting
            // loop sends this customer down the guest-control branch rather than the link
            // branches. The stored control ID is reused, or 0 is used when none is positive.
            tmpObj = new JObject();
            tmpObj["CashSale"] = false;
            tmpObj["GuestControl"] = true;
            tmpObj["AccountID"] = -1;
            tmpObj["ReservationID"] = -1;
            tmpObj["ContactID"] = -1;
            tmpObj["ContactName"] = GarletorCache.ActiveVenue.PastelDebtorControlAccount;
            tmpObj["Category"] = new JObject(new JProperty("ID", (GarletorCache.ActiveVenue.PastelCustomerCatGuest)));
            tmpObj["ID"] = (GarletorCache.ActiveVenue.PastelGuestControlID > 0) ? GarletorCache.ActiveVenue.PastelGuestControlID : 0;
            tmpObj["Active"] = true;
            tmpObj["EnableCustomerZone"] = false;
            tmpObj["AutoAllocateToOldestInvoice"] = false;
            tmpObj["CommunicationMethod"] = (int)CommunicationMethod.Print;
            tmpObj["Name"] = GarletorCache.ActiveVenue.PastelDebtorControlAccount;
            tmpObj["AccountNumber"] = "";
            tmpObj["TaxReference"] = "";
            tmpObj["Email"] = "";
            tmpObj["Mobile"] = "";
            tmpObj["Telephone"] = "";
            tmpObj["Fax"] = "";
            tmpObj["PostalAddress01"] = "";
            tmpObj["PostalAddress02"] = "";
            tmpObj["PostalAddress03"] = "";
            tmpObj["PostalAddress04"] = "";
            tmpObj["PostalAddress05"] = "";
            pObjList.Add(tmpObj);

            // For Xero, a control contact that carries the stored Guid is also added to
            // pObjList.
            if (GarletorCache.ActiveVenue.AccountingSystem == (int)AccountingSystems.Xero)
            {
                tmpObj = new JObject();
                tmpObj["GuestControl"] = true;
                tmpObj["ContactName"] = GarletorCache.ActiveVenue.PastelDebtorControlAccount;
                tmpObj["InternalGuid"] = GarletorCache.ActiveVenue.PastelDebtorControlGuid;
                tmpObj["Name"] = tmpObj["ContactName"];
                tmpObj["Active"] = true;
                pObjList.Add(tmpObj);
            }

            // In this branch the list holds only the guest-control customer built above, so the
            // loop posts one customer.
            if (GarletorCache.ActiveVenue.AccountingSystem != (int)AccountingSystems.Xero)
            {
                foreach (JObject obj2 in pObjList)
                {
                    //POST
                    resp = "";
                    // The first failed save ends the method with the response text as pMessage.
                    if (!getWebResponse("Customer/Save", obj2, ref resp, pExportID))
                    {
                        pMessage = resp;
                        return false;
                    }
                    tmpObj = JObject.Parse(resp);
                    // The returned ID is stored according to the object's flags: guest control
                    // first, then cash sale. Anything else is linked by account or reservation.
                    if ((bool)obj2["GuestControl"])
                    {
                        saveVenueDetail(GarletorCache.ActiveVenue.PastelCashSaleID, GarletorCache.ActiveVenue.PastelCreateItemID,
                            GarletorCache.ActiveVenue.PastelSupplierItemID, GarletorCache.ActiveVenue.PastelCustomerCatCash, GarletorCache.ActiveVenue.PastelCustomerCatGuest,
                            GarletorCache.ActiveVenue.PastelCustomerCatCompany, (int)tmpObj["ID"], GarletorCache.ActiveVenue.PastelZeroTaxItemID,
                            GarletorCache.ActiveVenue.PastelAccommodationTaxItemID, GarletorCache.ActiveVenue.PastelPayoutSuppAccountID);
                    }
                    else if ((bool)obj2["CashSale"])
                    {
                        saveVenueDetail((int)tmpObj["ID"], GarletorCache.ActiveVenue.PastelCreateItemID, GarletorCache.ActiveVenue.PastelSupplierItemID,
                            GarletorCache.ActiveVenue.PastelCustomerCatCash, GarletorCache.ActiveVenue.PastelCustomerCatGuest, GarletorCache.ActiveVenue.PastelCustomerCatCompany,
                            GarletorCache.ActiveVenue.PastelGuestControlID, GarletorCache.ActiveVenue.PastelZeroTaxItemID,
                        GarletorCache.ActiveVenue.PastelAccommodationTaxItemID, GarletorCache.ActiveVenue.PastelPayoutSuppAccountID);
                    }
                    else
                    {
                        // An account link takes precedence; a reservation link is made only when
                        // there is no positive AccountID. The reservation link records both the
                        // contact ID and the reservation ID.
                        if ((int)obj2["AccountID"] > 0)
                        {
                            if (!addLink((int)tmpObj["ID"], -1, -1, (int)obj2["AccountID"], -1, -1, -1, "", ""))
                            {
                                pMessage = "Could not map object";
                                return false;
                            }
                        }
                        else if ((int)obj2["ReservationID"] > 0)
                        {
                            if (!addLink((int)tmpObj["ID"], -1, -1, -1, (int)obj2["ContactID"], (int)obj2["ReservationID"], -1, "", ""))
                            {
                                pMessage = "Could not map object";
                                return false;
                            }
                        }
                    }
                }
            }
            // For Xero this returns true with two control objects in pObjList and nothing posted.
            return true;
        }
        #endregion

        #endregion
    }
}
