/*
 * Builds supplier-invoice export objects from goods-received headers and their detail lines, and
 * can post them to the accounting web service. SupplierInvoices runs one header query. For each
 * header it runs a parameterised detail query on the same connection, which groups received items
 * by GL account and tax percentage into a Lines array. When posting, orders already uploaded are
 * filtered out, and unless the venue uses PastelPartner each object is sent to
 * "SupplierInvoice/Save". The returned ID is then linked to the order number through addLink.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SBase;
using Zapper;
using Zapper.Payments;
using Zapper.Common;
using System.Web;
namespace BelraBex
{
    public partial class SdlAccountingExports
    {

        #region Supplier Invoices

        /// <summary>
        /// Returns true when every header was exported, and also when posting is skipped. Returns
        /// false on a failed web call, a failed link, or any exception. A positive pAccountID
        /// limits the export to that one supplier.
        /// </summary>
        public static bool SupplierInvoices(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            // Records the post mode in the class-wide static field before any other work.
            mIsPost = pDoPost;
            pMessage = "";
            var lastObj = new JObject();
            var recordObj = new JObject();
            // Any list the caller passed in is discarded and replaced with a fresh one.
            pObjList = new List<JObject>();
            var strSQL = "";
            var dataCon = Utils.newConnection();
            try
            {
                // The reads below depend on column position: 0 order number, 1 date received, 2
                // invoice number, 3 supplier Pastel ID, 4 order Pastel ID, 9 account number, 10
                // supplier ID, 11 delivery cost, 12 discount, 13 and 14 supplier and order guids,
                // 15 supplier ID, 16 name. Inserting a column shifts every later ordinal.
                strSQL = "SELECT OrderNumber,DateTimeReceived,InvoiceNumber,"
                    + "(SELECT SdlPastelMappings.Pastel_Supplier_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_Supplier_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdlGoodsReceivedHeader.supplierid),"
                    + "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.OrderNumber=SdlGoodsReceivedHeader.OrderNumber),"
                    + "InvoiceAmount,InvTaxTotal,InvoiceTaxPerc,"
                    + "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=" + SdlCache.ActiveVenue.PastelSupplierTaxID.ToString() + "),"
                    + "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdlGoodsReceivedHeader.SupplierID),"
                    + "SdlGoodsReceivedHeader.SupplierID,DeliveryCost,DiscountAmount,"
                    + "(SELECT SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=SdlGoodsReceivedHeader.supplierid),"
                    + "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.OrderNumber=SdlGoodsReceivedHeader.OrderNumber),"
                    + " SdlGoodsReceivedHeader.supplierid,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdlGoodsReceivedHeader.SupplierID) "
                    + "FROM SdlGoodsReceivedHeader "
                    + "WHERE SupplierID IS NOT NULL AND SupplierID <> " + SdlCache.ActiveVenue.AccountID.ToString() + (pAccountID > 0 ? " AND SdlGoodsReceivedHeader.SupplierID=" + pAccountID.ToString() : "")
                    + " AND " + getIDString(pStartExportID, pExportID);
                if (pDoPost)
                {
                    // Only when posting, a clause is appended that drops orders already recorded
                    // as uploaded, so a re-run does not post them twice.
                    strSQL += exludeUploaded("OrderNumber", "SdlGoodsReceivedHeader.OrderNumber");
                }

                dataCon.Open();

                // A CommandTimeout of 0 lets the header query run without a time limit.
                var reader = new SqlCommand(strSQL, dataCon) { CommandTimeout = 0 }.ExecuteReader(); ;
                while (reader.Read())
                {
                    // Column 10 is the supplier ID. This repeats the SQL exclusion of the active
                    // venue's own account.
                    if (Utils.SQLGetId(reader, 10) != SdlCache.ActiveVenue.AccountID)
                    {
                        recordObj = new JObject();
                        var invoiceNo = Utils.SQLGetString(reader, 0);
                        // Headers with an empty order number produce no object at all.
                        if (!string.IsNullOrEmpty(invoiceNo))
                        {
                            //Get Invoice Number
                            recordObj["OrderNumber"] = invoiceNo;
                            recordObj["Date"] = Utils.SQLGetDateTime(reader, 1);
                            // The due date is the receive date, and the reference is the order
                            // number.
                            recordObj["DueDate"] = recordObj["Date"];
                            recordObj["Reference"] = recordObj["OrderNumber"];
                            recordObj["InvoiceNumber"] = Utils.SQLGetString(reader, 2);
                            recordObj["SupplierId"] = Utils.SQLGetId(reader, 3);
                            recordObj["AccID"] = Utils.SQLGetId(reader, 15);
                            recordObj["SupplierName"] = Utils.SQLGetString(reader, 16);
                            recordObj["AccountNumber"] = Utils.SQLGetString(reader, 9);
                            // When the supplier has an account number, it replaces the name in
                            // SupplierName.
                            if (!string.IsNullOrEmpty(recordObj["AccountNumber"].ToString()))
                            {
                                recordObj["SupplierName"] = recordObj["AccountNumber"];
                            }
                            recordObj["DeliveryFee"] = Utils.SQLGetDecimal(reader, 11);
                            // The discount is sent negated, so a stored 15.00 becomes -15.00.
                            recordObj["Discount"] = Utils.SQLGetDecimal(reader, 12) * -1;
                            var invID = Utils.SQLGetId(reader, 4);
                            // An order with no mapped Pastel ID, read as zero or less, is sent
                            // with ID 0.
                            recordObj["ID"] = invID > 0 ? invID : 0;
                            recordObj["SupplierGuid"] = Utils.SQLGetGuid(reader, 13);
                            recordObj["InternalGuid"] = Utils.SQLGetGuid(reader, 14);
                            recordObj["Inclusive"] = true;

                            //Get GL Codes
                            var linesArr = new JArray();
                            // Each result row is one invoice line per GL account and tax
                            // percentage. Its column 4 sums unit price times (received minus
                            // returned), plus discount. For example, price 10, received 5,
                            // returned 1 and discount -2 give 38. Because of the LEFT JOIN,
                            // products without a GL code fall into a group with a null account.
                            strSQL = "SELECT "
                                + "SdlGoodsReceivedDetail.OrderNumber,"
                                + "SdlGLCodes.GLAccount,"
                                + "SdlGLCodes.GLAccountDescription,"
                                + "SdlGoodsReceivedDetail.TaxPerc,"
                                + "SUM((ISNULL(SdlGoodsReceivedDetail.UnitPrice,0) * (ISNULL(SdlGoodsReceivedDetail.NumUnitsReceived,0) - ISNULL(SdlGoodsReceivedDetail.NumUnitsReturned,0))) + ISNULL(SdlGoodsReceivedDetail.Discount,0)),"
                                + "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount),"
                                + "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount),"
                                + "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=" + SdlCache.ActiveVenue.PastelSupplierTaxID.ToString() + ")"
                                + ",(SELECT TOP 1 SdlPastelMappings.InternalCode FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID= "
                                + SdlCache.ActiveVenue.PastelSupplierTaxID.ToString()
                                + " ) FROM SdlGoodsReceivedDetail "
                                + "LEFT OUTER JOIN SdlGLCodes ON SdlGLCodes.Purchase_ProductID = SdlGoodsReceivedDetail.ProductID "
                                + "INNER JOIN SdlGoodsReceivedHeader ON SdlGoodsReceivedHeader.OrderNumber = SdlGoodsReceivedDetail.OrderNumber "
                                + "WHERE SdlGoodsReceivedDetail.OrderNumber IS NOT NULL AND SdlGoodsReceivedDetail.OrderNumber = @OrderNumber GROUP BY "
                                + "SdlGoodsReceivedDetail.OrderNumber,"
                                + "SdlGLCodes.GLAccount,"
                                + "SdlGLCodes.GLAccountDescription,"
                                + "SdlGoodsReceivedDetail.TaxPerc";
                            using (var detailSqlCmd = new SqlCommand(strSQL, dataCon))
                            {
                                // The order number is passed as a parameter rather than
                                // concatenated into the SQL.
                                detailSqlCmd.Parameters.AddWithValue("@OrderNumber", invoiceNo);
                                using (var detailReader = detailSqlCmd.ExecuteReader())
                                {
                                    while (detailReader.Read())
                                    {
                                        lastObj = new JObject();
                                        lastObj["LineType"] = 1;
                                        lastObj["Code"] = Utils.SQLGetString(detailReader, 1);
                                        lastObj["Description"] = Utils.SQLGetString(detailReader, 2);
                                        // Each grouped line is sent as quantity 1, with the group
                                        // total as its unit price.
                                        lastObj["Quantity"] = 1;
                                        lastObj["SelectionId"] = Utils.SQLGetId(detailReader, 5);
                                        lastObj["SelectionGuid"] = Utils.SQLGetGuid(detailReader, 6);

                                        var excTotal = Convert.ToDecimal(Utils.SQLGetDouble(detailReader[4]));
                                        var itemTax = Utils.SQLGetDouble(detailReader[3]);
                                        // The inclusive total is the exclusive total times (100 +
                                        // tax) / 100. For example, 38 at 15 gives 43.70.
                                        decimal incTotal = excTotal * (decimal)((100 + itemTax) / 100);

                                        //Rounding off to 2 decllmals to eliminate "character encountered issue"
                                        incTotal = Math.Round(incTotal, 2, MidpointRounding.AwayFromZero);
                                        // Both totals are rounded before Tax is taken as their
                                        // difference. This keeps Exclusive plus Tax exactly equal
                                        // to Total.
                                        excTotal = Math.Round(excTotal, 2, MidpointRounding.AwayFromZero);
                                        
                                        lastObj["Total"] = incTotal;
                                        lastObj["UnitPriceInclusive"] = lastObj["Total"];

                                        lastObj["Exclusive"] = excTotal;
                                        lastObj["UnitPriceExclusive"] = lastObj["Exclusive"];
                                        lastObj["Tax"] = incTotal - excTotal;
                                        // Defaults describe a zero-tax line, using the venue's
                                        // zero-tax item.
                                        lastObj["TaxPercentageNonDivided"] = 0;
                                        lastObj["TaxPercentage"] = 0;
                                        lastObj["TaxTypeId"] = SdlCache.ActiveVenue.PastelZeroTaxItemID;
                                        lastObj["TaxTypeCode"] = "NONE";
                                        // Tax details are filled only when the rounded tax is
                                        // positive; zero or negative lines keep NONE. At 15
                                        // percent, TaxPercentage becomes 0.15, and the type ID
                                        // comes from getTaxTypeID using the mapped tax ID and 15.
                                        if ((decimal)lastObj["Tax"] > 0)
                                        {
                                            lastObj["TaxPercentageNonDivided"] = itemTax;
                                            lastObj["TaxPercentage"] = itemTax / 100;
                                            int pastelTaxId = Utils.SQLGetId(detailReader, 7);
                                            lastObj["TaxTypeId"] = getTaxTypeID(pastelTaxId, Convert.ToDouble(lastObj["TaxPercentageNonDivided"]));
                                            lastObj["TaxTypeCode"] = Utils.SQLGetString(detailReader, 8);
                                        }
                                        linesArr.Add(lastObj);
                                    }
                                }
                            }
                            // Lines is always set, even as an empty array when the order has no
                            // detail rows.
                            recordObj["Lines"] = linesArr;
                            pObjList.Add(recordObj);
                        }
                    }
                }
                // Reading finishes and the connection closes before any web calls are made.
                reader.Close();
                dataCon.Close();
                if (pDoPost)
                {
                    // For PastelPartner the objects are built and returned, but nothing is posted
                    // or linked.
                    if (SdlCache.ActiveVenue.AccountingSystem != (int)AccountingSystems.PastelPartner)//Not Supported
                    {
                        foreach (var pObj in pObjList)
                        {
                            string webResponse = "";
                            // The first failed save stops the loop and returns its response as the
                            // message. Invoices posted earlier in the loop keep their links.
                            if (!getWebResponse("SupplierInvoice/Save", fixSageQTYBug(pObj), ref webResponse, pExportID, false))
                            {
                                pMessage = webResponse;
                                return false;
                            }
                            // The service reply must be JSON with an ID. That ID is linked to the
                            // order number, with every other link field left at -1, empty or
                            // Guid.Empty.
                            recordObj = JObject.Parse(webResponse);

                            if (!addLink((int)recordObj["ID"], -1, -1, -1, -1, -1, -1, "", pObj["OrderNumber"].ToString(), -1, Guid.Empty, -1))
                            {
                                pMessage = "Could not map object";
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, pMessage stays empty and pObjList keeps whatever objects were
                // built before the failure.
                Utils.WriteLog(ex);
                dataCon.Close();
                return false;
            }
            return true;
        }
        #endregion
    }
}
