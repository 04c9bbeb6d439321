/*
 * Builds one JSON object per supplier account that has goods-received records in the chosen export
 * window, and returns them in pObjList. The window is picked by pReportAccountingType: for
 * CloseAndPost it is a condition on the start and end export IDs, and for DayEnd and MonthEnd it
 * is the span between the previous and current closing dates. When pDoPost is set and the venue
 * does not use Xero, each object is posted to "Supplier/Save" and the ID that comes back is stored
 * through addLink. Failures are reported through pMessage and a false return.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Management;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// pObjList is replaced with a new list at the start, so a false return can still leave it
        /// holding the suppliers built before the failure.
        /// </summary>
        public static bool Suppliers(
            bool pDoPost,
            ref List<JObject> pObjList,
            int pStartExportID,
            int pExportID,
            out String pMessage,
            Enums.ReportAccountingType pReportAccountingType = Enums.ReportAccountingType.CloseAndPost
            )
        {
            mIsPost = pDoPost;
            pMessage = "";
            JObject lObj = new JObject();
            pObjList = new List<JObject>();

            //SQL
            String lSQL = "";
            SqlConnection lConn = SBase.Utils.newConnection();
            try
            {
                //VENDORS
                lSQL = @"SELECT AccountID,Name,VATRegNo,Email,AddrWebURL,TelNumberCell,TelNumberWork,FaxNumberWork," +
                @"AddressPostalAddress,AddressPostalCity,AddressPostalCode,AddressPostalProv,AddressPostalCntryID," +
                @"AccountNumber,(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + @" WHERE " + SdlCache.GetSharedTableName("SdContacts") + @".ContactID=" + SdlCache.GetSharedTableName("SdAccounts") + @".ContactID)," +
                @"(SELECT SdlPastelMappings.Pastel_Supplier_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_Supplier_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=" + SdlCache.GetSharedTableName("SdAccounts") + @".AccountID)," +
                @"(SELECT SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=" + SdlCache.GetSharedTableName("SdAccounts") + @".AccountID) " +
                @"FROM " + SdlCache.GetSharedTableName("SdAccounts") + @" WHERE AccountID IN ";
                // The subquery limits the result to suppliers named on goods-received headers,
                // other than the venue's own account. Its closing parenthesis is added after the
                // window filter below.
                lSQL += @"(SELECT SupplierID FROM SdlGoodsReceivedHeader WHERE SupplierID IS NOT NULL AND SupplierID <> " + SdlCache.ActiveVenue.AccountID.ToString();


                switch (pReportAccountingType)
                {
                    case Enums.ReportAccountingType.CloseAndPost:
                        // getIDString builds the CloseAndPost condition from pStartExportID and
                        // pExportID.
                        lSQL += " AND " + getIDString(pStartExportID, pExportID);
                        break;
                    case Enums.ReportAccountingType.DayEnd:
                        // The lower bound is the date of the newest sales recon with an ID below
                        // pExportID, and it is exclusive. If no such recon exists, the IS NULL
                        // branch lets every earlier receipt through. For example, with pExportID
                        // 42 and recon 41 present, the window covers receipts after recon 41's
                        // date up to and including recon 42's date.
                        lSQL += " AND (((SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pExportID.ToString() + " ORDER BY SalesReconID DESC) IS NULL) OR (SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pExportID.ToString() + " ORDER BY SalesReconID DESC)))";
                        lSQL += " AND (SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID = " + pExportID.ToString() + "))";
                        break;
                    case Enums.ReportAccountingType.MonthEnd:
                        // The month-end window works the same way, using SdlMonthEnds IDs and
                        // dates. Any other report type adds no date filter.
                        lSQL += " AND (((SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pExportID.ToString() + " ORDER BY MonthEndID DESC) IS NULL) OR (SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pExportID.ToString() + " ORDER BY MonthEndID DESC)))";
                        lSQL += " AND (SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT MonthEndDate FROM SdlMonthEnds WHERE MonthEndID = " + pExportID.ToString() + "))";
                        break;
                }

                lSQL += ")";

                lConn.Open();
                SqlCommand lCmd = new SqlCommand(lSQL, lConn);
                // A timeout of 0 lets the query run with no time limit.
                lCmd.CommandTimeout = 0;
                SqlDataReader lRead = lCmd.ExecuteReader();
                while (lRead.Read())
                {
                    lObj = new JObject();
                    lObj["AccountID"] = SBase.Utils.SQLGetId(lRead, 0);
                    lObj["Name"] = SBase.Utils.SQLGetString(lRead, 1);
                    lObj["TaxReference"] = SBase.Utils.SQLGetString(lRead, 2);
                    lObj["Email"] = SBase.ValidateText.VerifyEmail(SBase.Utils.SQLGetString(lRead, 3));
                    lObj["WebAddress"] = SBase.Utils.SQLGetString(lRead, 4);
                    lObj["Mobile"] = SBase.Utils.SQLGetString(lRead, 5);
                    lObj["Telephone"] = SBase.Utils.SQLGetString(lRead, 6);
                    lObj["Fax"] = SBase.Utils.SQLGetString(lRead, 7);
                    // Each postal line is read through SQLGetStringMax with a limit of 99.
                    lObj["PostalAddress01"] = SBase.Utils.SQLGetStringMax(lRead, 8, 99);
                    lObj["PostalAddress02"] = SBase.Utils.SQLGetStringMax(lRead, 9, 99);
                    lObj["PostalAddress03"] = SBase.Utils.SQLGetStringMax(lRead, 10, 99);
                    lObj["PostalAddress04"] = SBase.Utils.SQLGetStringMax(lRead, 11, 99);
                    // The country ID column is turned into a country string through the cache.
                    lObj["PostalAddress05"] = SdlCache.GetCountryString(SBase.Utils.SQLGetId(lRead, 12));
                    lObj["AccountNumber"] = SBase.Utils.SQLGetString(lRead, 13);
                    if (!string.IsNullOrEmpty(lObj["AccountNumber"].ToString()))
                    {
                        // When an account number exists, it replaces the company name in the
                        // exported Name.
                        lObj["Name"] = lObj["AccountNumber"];
                    }
                    // This is the contact's first and last name joined by a space, with ISNULL
                    // turning a missing part into an empty string.
                    lObj["ContactName"] = SBase.Utils.SQLGetString(lRead, 14);
                    int lID = SBase.Utils.SQLGetId(lRead, 15);
                    // Column 15 is the supplier ID from an existing mapping. Any value that is not
                    // above zero, such as -1, is sent as 0.
                    lObj["ID"] = lID > 0 ? lID : 0;
                    lObj["InternalGuid"] = SBase.Utils.SQLGetGuid(lRead, 16);
                    lObj["Active"] = true;
                    lObj["AutoAllocateToOldestInvoice"] = false;
                    // The email has already passed through VerifyEmail. An empty result means
                    // Print, and anything else means Both.
                    if (string.IsNullOrEmpty(lObj["Email"].ToString()))
                    {
                        lObj["CommunicationMethod"] = (int)CommunicationMethod.Print;
                    }
                    else
                    {
                        lObj["CommunicationMethod"] = (int)CommunicationMethod.Both;
                    }

                    //ADD
                    if ((int)lObj["AccountID"] != SdlCache.ActiveVenue.AccountID)
                    {
                        pObjList.Add(lObj);
                    }
                }
                // The reader and connection are closed before posting, since the posting loop does
                // not use lConn.
                lRead.Close();
                lConn.Close();


                //SEND
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    // Suppliers are posted in list order. The first failed post returns false with
                    // the response text, and suppliers earlier in the list stay posted and mapped.
                    foreach (JObject lSupp in pObjList)
                    {

                        String lJSON = "";
                        if (!getWebResponse("Supplier/Save", lSupp, ref lJSON, pExportID, true))
                        {
                            pMessage = lJSON;
                            return false;
                        }
                        // The "ID" in the response is the remote supplier ID, which is saved by
                        // the mapping step below.
                        lObj = JObject.Parse(lJSON);

                        //MAP
                        if (!addLink(
                            false,
                            "Pastel_Supplier_InternalID",
                            (int)lObj["ID"],
                            -1, -1,
                            (int)lSupp["AccountID"],
                            -1, -1,
                            -1, "", "",
                            -1, Guid.Empty, -1, ""
                            ))
                        {
                            // addLink stores that remote ID under Pastel_Supplier_InternalID for
                            // this AccountID. If it fails, the loop stops.
                            pMessage = "Could not map object";
                            return false;
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // This catch also receives errors from parsing the response or reading its "ID".
                // The message is returned, the error is logged as an SQL error, and the connection
                // is closed.
                pMessage = ex.Message;
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.SQL);
                lConn.Close();
                return false;
            }
            // This also returns true when nothing was posted, either because pDoPost was false or
            // because the venue uses Xero.
            return true;
        }
    }
}
