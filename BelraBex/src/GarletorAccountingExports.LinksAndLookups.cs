/*
 * Keeps a local table, GarletorPastelMappings, that links local records (tax, invoice, account,
 * reservation and contact, transaction, GL account, order number and others) to the IDs they have
 * in the external accounting system. It also resolves those IDs against the Sage web API.
 * exludeUploaded builds a SQL filter that skips rows already mapped, addLink writes a mapping
 * after checking for an equal one, and removeLink deletes mappings by remote ID. getSageID pages
 * through a remote list to confirm or find a record's ID, using getCredentials for the venue's
 * accounting system, and drops mappings whose remote record has gone. The methods share the static
 * fields mIsPost, mRePost, mBaseUrl, mApikey, the credential fields and GarletorCache.ActiveVenue.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SBase;

#endregion

namespace BelraBex
{
    public partial class SdlAccountingExports
    {

        /// <summary>
        /// Returns the mapped remote ID for the active venue's supplier tax ID. It returns 0 when
        /// no row matches, when the value is not an int, or on any error, which is logged.
        /// </summary>
        public static int getSupplierTaxTypeID()
        {
            int lType = 0;

            SqlConnection lConn = Utils.newConnection();

            try
            {
                // TOP 1 has no ORDER BY, so if several rows share the tax ID, the server decides
                // which one is returned.
                var strSql = "SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings.taxID=" + GarletorCache.ActiveVenue.PastelSupplierTaxID;
               
                lConn.Open();
                var relInt = new SqlCommand(strSql, lConn).ExecuteScalar();
                // The exact type check means a value read as another numeric type, such as a
                // bigint column returned as long, leaves the result at 0 instead of throwing on
                // the cast.
                if (relInt != null && relInt != DBNull.Value && relInt.GetType() == typeof(int))
                {
                    lType = (int) relInt;
                }

                lConn.Close();

            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.EndUser);
            }

            return lType;

        }

      /// <summary>
      /// Returns a SQL filter fragment that skips rows already mapped in GarletorPastelMappings. It
      /// is empty when not posting or when re-posting, so then all rows are included. pFieldName
      /// and pCompareField are pasted into the SQL as-is.
      /// </summary>
      static string exludeUploaded(string pFieldName,string pCompareField)
        {

            // The filter applies only during a post that is not a re-post.
            if (!mIsPost)
            {
                return "";
            }
            if (mRePost)
            {
                return "";
            }


                // Example: exludeUploaded("InvoiceID", "Invoices.InvoiceID") gives a correlated
                // subquery that is NULL only when no mapping row has that invoice ID. The leading
                // AND means the caller's query must already have a WHERE clause.
                return " AND (SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings." + pFieldName + "=" + pCompareField + ") IS NULL";
           
        }

        /// <summary>
        /// Writes the remote ID into the Pastel_InternalID column with pIsTax false, so the tax ID
        /// goes through SQLSetIdStr like every other ID.
        /// </summary>
        static bool addLink(int pPastel_InternalID, int pTaxID, int pInvoiceID, int pAccountID, int pContactID,
            int pReservationID, int pTransactionID, string pGLAccount, string pOrderNumber, int pLink_TransactionID = -1,
            Guid pInternalGuid = default(Guid), int pPost_InvoiceID = -1, string pInternalCode="")
        {
            return addLink(false, "Pastel_InternalID", pPastel_InternalID, pTaxID, pInvoiceID, pAccountID, pContactID,
                pReservationID, pTransactionID,
                pGLAccount, pOrderNumber, pLink_TransactionID, pInternalGuid, pPost_InvoiceID,pInternalCode);
        }

        /// <summary>
        /// Inserts one mapping row unless a matching one exists. It returns true when a match
        /// exists or the insert affects a row, and false on error or when no numeric ID, Guid or
        /// code is given. -1 marks an ID as not given and "" marks a string as not given.
        /// </summary>
        static bool addLink(bool pIsTax, string pUpdateFieldName, int pPastel_InternalID, int pTaxID, int pInvoiceID,
            int pAccountID, int pContactID, int pReservationID, int pTransactionID,
            string pGLAccount, string pOrderNumber, int pLink_TransactionID, Guid pInternalGuid, int pPost_InvoiceID,
            string pInternalCode = "")
        {
            var lResult = false;

            var lConn = Utils.newConnection();
            try
            {
                // With a non-negative remote ID, only the first local key that is set is checked,
                // in this order: TaxID, InvoiceID, AccountID, ReservationID with ContactID,
                // TransactionID, GLAccount, OrderNumber, Link_TransactionID, Post_InvoiceID.
                // Example: pTaxID -1 and pInvoiceID 42 checks InvoiceID = 42 only, even if
                // pAccountID is also set. When no key is set, no check runs and a row is inserted.
                if (pPastel_InternalID >= 0)
                {
                    if (pTaxID != -1)
                    {
                        if (Utils.CountRows("GarletorPastelMappings", " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID + " AND TaxID = " + pTaxID) > 0)
                        {
                            return true;
                        }
                    }
                    else if (pInvoiceID != -1)
                    {
                        if (Utils.CountRows("GarletorPastelMappings", " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID + " AND InvoiceID = " + pInvoiceID) > 0)
                        {
                            return true;
                        }
                    }
                    else if (pAccountID != -1)
                    {
                        if (
                            Utils.CountRows("GarletorPastelMappings",
                                " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID + " AND AccountID = " +
                                pAccountID) > 0)
                        {
                            return true;
                        }
                    }
                    else if (pReservationID != -1 && pContactID != -1)
                    {
                        if (
                            Utils.CountRows("GarletorPastelMappings",
                                " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID + " AND ReservationID = " +
                                pReservationID + " AND ContactID = " + pContactID) > 0)
                            return true;
                    }
                    else if (pTransactionID != -1)
                    {
                        if (
                            Utils.CountRows("GarletorPastelMappings",
                                " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID + " AND TransactionID = " +
                                pTransactionID) > 0) return true;
                    }
                    else if (pGLAccount != "")
                    {
                        if (
                            Utils.CountRows("GarletorPastelMappings",
                                " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID + " AND GLAccount = " +
                                Utils.SQLString(pGLAccount, true)) > 0) return true;
                    }
                    else if (pOrderNumber != "")
                    {
                        if (
                            Utils.CountRows("GarletorPastelMappings",
                                " WHERE " +
                                pUpdateFieldName + " = " + pPastel_InternalID + " AND OrderNumber = " +
                                Utils.SQLString(pOrderNumber, true)) > 0) return true;
                    }
                    else if (pLink_TransactionID != -1)
                    {
                        if (
                            Utils.CountRows("GarletorPastelMappings",
                                " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID + " AND Link_TransactionID = " +
                                pLink_TransactionID) > 0) return true;
                    }
                    else if (pPost_InvoiceID != -1)
                    {
                        if (
                            Utils.CountRows("GarletorPastelMappings",
                                " WHERE " + pUpdateFieldName + " = " + pPastel_InternalID +
                                " AND Post_InvoiceID = " + pPost_InvoiceID) > 0) return true;
                    }
                }
                else
                {

                    // A negative remote ID means the key is a Guid, or failing that a text code.
                    // The check then matches only the pUpdateFieldName column, not any local key.
                    if (!GarletorCache.GuidIsNullOrEmpty(pInternalGuid))
                    {
                        if (Utils.CountRows("GarletorPastelMappings", " WHERE " + pUpdateFieldName + " = '" + pInternalGuid + "'") >0)
                        {
                            return true;
                        }
                    }
            
            else
                    if (!string.IsNullOrEmpty(pInternalCode))
                    {
                        // Doubling single quotes keeps the code a valid SQL string literal.
                        if (Utils.CountRows("GarletorPastelMappings", " WHERE " + pUpdateFieldName + " = '" + pInternalCode.Replace("'", "''") + "'") > 0)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // Nothing identifies the remote record, so no row is written.
                        return false;
                    }
                }
                lConn.Open();
                var lMappingID = 0;
                // The next MappingID is MAX + 1, or 1 when the table is empty or MAX is not
                // positive. Example: MAX 57 gives 58.
                var lMaxCmd = new SqlCommand("SELECT MAX(MappingID) FROM GarletorPastelMappings",
                    lConn);
                var dr = lMaxCmd.ExecuteReader();

                if (dr.Read())

                    lMappingID = Utils.SQLGetId(dr, 0);
                dr.Close();
                if (lMappingID <= 0)
                    lMappingID = 1;
                else
                    lMappingID += 1;

                // The value stored in pUpdateFieldName follows the same order as the check above:
                // numeric ID first, then Guid, then code.
                var lPastelIDStr = string.Empty;

                if (pPastel_InternalID >= 0)
                {
                    lPastelIDStr = Utils.SQLSetIdStr(pPastel_InternalID);
                }
                else
                    if (!GarletorCache.GuidIsNullOrEmpty(pInternalGuid))
                {
                    lPastelIDStr = "'" + pInternalGuid + "'";
                }
                else
                        if (!string.IsNullOrEmpty(pInternalCode))
                {
                    lPastelIDStr = "'" + pInternalCode.Replace("'", "''") + "'";
                }

                // With pIsTax, the tax ID is written as its plain number; otherwise it goes
                // through SQLSetIdStr like the other IDs. A CommandTimeout of 0 lets the insert
                // wait without limit.
                lResult = (new SqlCommand("INSERT INTO GarletorPastelMappings (MappingID," + pUpdateFieldName + ",TaxID,InvoiceID,AccountID,ContactID,ReservationID,TransactionID,GLAccount,OrderNumber,Link_TransactionID,Post_InvoiceID) VALUES (" +
                                           Utils.SQLSetIdStr(lMappingID) + "," + lPastelIDStr +
                                           "," + (pIsTax ? pTaxID.ToString() : Utils.SQLSetIdStr(pTaxID)) +
                                           "," + Utils.SQLSetIdStr(pInvoiceID) + "," +
                                           Utils.SQLSetIdStr(pAccountID) + "," + Utils.SQLSetIdStr(pContactID) +
                                           "," + Utils.SQLSetIdStr(pReservationID) + "," +
                                           Utils.SQLSetIdStr(pTransactionID) + "," + Utils.SQLString(pGLAccount, true) +
                                           "," + Utils.SQLString(pOrderNumber, true) + "," +
                                           Utils.SQLSetIdStr(pLink_TransactionID) + "," + Utils.SQLSetIdStr(pPost_InvoiceID) +
                                           ")", lConn)
                    {
                        CommandTimeout = 0
                    }).ExecuteNonQuery() > 0;

                lConn.Close();
            }
            catch (Exception ex)
            {
                // Any failure, in the duplicate checks or in the insert, is logged and reported as
                // false.
                Utils.WriteLog(ex, Utils.LogType.EndUser);
                lConn.Close();
                return false;
            }

            return lResult;
        }

        /// <summary>
        /// Deletes every mapping whose Pastel_InternalID equals the given ID, whatever local key it
        /// carries. It returns true if at least one row was removed.
        /// </summary>
        static bool removeLink(int pPastel_InternalID)
        {
            var lResult = false;
            var lConn = Utils.newConnection();
            try
            {
                lConn.Open();
                lResult = new SqlCommand("DELETE FROM GarletorPastelMappings WHERE Pastel_InternalID = " + pPastel_InternalID,lConn){CommandTimeout = 0
}.ExecuteNonQuery() > 0;
                lConn.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.EndUser);
                lConn.Close();
                return false;
            }

            return lResult;
        }

        /// <summary>
        /// Picks API credentials for the venue's accounting system and leaves both empty for any
        /// other system. For Sage One, a venue user name replaces the built-in live or test name,
        /// and the venue password is then used with it even if that password is empty.
        /// </summary>
        static void getCredentials(out string pUserName, out string pPassword)
        {
            pUserName = "";
            pPassword = "";
            if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.SageOneAccounting)
            {
                pUserName = GarletorCache.ActiveVenue.Pastel_UseLiveSystem ? mSageLiveUserName : mSageTestUserName;
                pPassword = mSagePassword;
                if (!string.IsNullOrEmpty(GarletorCache.ActiveVenue.SageUserName))
                {
                    pUserName = GarletorCache.ActiveVenue.SageUserName;
                    pPassword = GarletorCache.ActiveVenue.SagePassword;
                }

            }
            else
                if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Evolution)
            {
                pUserName = mEvolutionUserName;
                pPassword = mEvolutionPassword;
            }


        }
        /// <summary>
        /// Returns the remote ID for pData and may change pData["ID"] along the way. When
        /// pCheckDuplicate is set and the ID is not positive, or the URL is one of the five listed
        /// types, it loads the whole remote list. A positive ID that is missing from that list has
        /// its mappings removed and is reset to 0. A non-positive ID is then looked up by name.
        /// Errors are logged, and whatever ID pData holds at that point is returned.
        /// </summary>
        private static int getSageID(JObject pData, string pRequestUrl, bool pCheckDuplicate)
        {
            try
            {
                if (pCheckDuplicate)
                {
                    if (Convert.ToInt32(pData["ID"]) <= 0 || pRequestUrl.StartsWith("Account/") || pRequestUrl.StartsWith("BankAccount/") || pRequestUrl.StartsWith("TaxType/") || pRequestUrl.StartsWith("CustomerCategory/") || pRequestUrl.StartsWith("Supplier/"))
                    {
                        // Negative IDs are reset to 0, except for tax types, which keep the
                        // negative value but are still looked up by name below.
                        if (Convert.ToInt32(pData["ID"]) < 0 && !pRequestUrl.StartsWith("TaxType/"))
                        {
                            pData["ID"] = 0;
                        }
                        int lPageNo = 0;
                        List<JObject> lData = new List<JObject>();
                        while (true)
                        {
                            // The Save endpoint is turned into its list endpoint by swapping Save
                            // for Get. Pages are read 100 at a time through $skip, so the third
                            // request uses $skip=200.
                            HttpWebRequest lRequest = (HttpWebRequest)WebRequest.Create(mBaseUrl + pRequestUrl.Replace("Save","Get") +
                                                          "?$skip=" + (100 * lPageNo) + "&apikey=" + mApikey +
                                                          "&companyid=" + GarletorCache.ActiveVenue.PastelCompanyID);
                            lPageNo++;
                            string lUserName = "", lPassword = "";
                            getCredentials(out lUserName, out lPassword);
                            lRequest.Credentials = new NetworkCredential(lUserName, lPassword);

                            lRequest.KeepAlive = false;
                            lRequest.Timeout = 100000;
                            lRequest.Method = "GET";
                            using (var lResponse = lRequest.GetResponse())
                            {
                                if (lResponse != null)
                                {
                                    using (var resultStream = lResponse.GetResponseStream())
                                    {
                                        if (resultStream != null)
                                        {
                                            string lStr;

                                            using (var streamReader = new StreamReader(resultStream))
                                            {
                                                lStr = streamReader.ReadToEnd();
                                            }

                                            if (!string.IsNullOrEmpty(lStr))
                                            {
                                                var lJSONObject = JObject.Parse(lStr);
                                                // The loop stops at the first page that reports zero
                                                // results, so it always makes one request past the
                                                // last full page. An empty body, a null stream or a
                                                // null response also ends it.
                                                if ((int)lJSONObject["ReturnedResults"] == 0)
                                                {
                                                    break;
                                                }

                                                lData.AddRange(lJSONObject["Results"].Children<JObject>());
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (lData.Count > 0)
                        {
                            // A positive ID that is absent from the remote list is treated as
                            // stale. Its mapping rows are deleted and the name match below is
                            // tried instead.
                            if (Convert.ToInt32(pData["ID"]) > 0 && lData.FirstOrDefault(o => o["ID"] != null && Convert.ToInt32(o["ID"]) == Convert.ToInt32(pData["ID"])) == null)
                            {
                                removeLink(Convert.ToInt32(pData["ID"]));
                                pData["ID"] = 0;
                            }

                            if (Convert.ToInt32(pData["ID"]) <= 0)
                            {
                                JObject lRecord = null;
                                // Customer categories are matched on Description and every other
                                // type on Name. Matching uses exact string equality, and the first
                                // match wins.
                                if (pRequestUrl.Contains("CustomerCategory"))
                                {
                                    lRecord = lData.FirstOrDefault(o => o["Description"] != null && o["Description"].ToString() == pData["Description"].ToString());
                                }
                                else
                                {
                                    lRecord = lData.FirstOrDefault(o => o["Name"] != null && o["Name"].ToString() == pData["Name"].ToString());
                                }

                                // When nothing matches, the ID stays 0 or negative, and the caller
                                // sees that value.
                                if (lRecord != null)
                                {
                                    pData["ID"] = lRecord["ID"];
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.EndUser);
            }
            // The value is read after any reset or match above, so it reflects the final state of
            // pData.
            return Convert.ToInt32(pData["ID"]);
        }
        
        /// <summary>
        /// Returns the token's text cut to at most maxLength characters, or "" for a null token.
        /// Example: "Guesthouse" with maxLength 5 gives "Guest".
        /// </summary>
        static string GetStringMax(JToken pText, int maxLength)
        {
            var cleanup = "";
            if (pText != null)
            {
                cleanup = pText.ToString();
                            
                if (cleanup.Length > maxLength)
                {
                    cleanup = cleanup.Substring(0, maxLength);
                }

                return cleanup;
            }

            return cleanup;
        }

 
    }
}
