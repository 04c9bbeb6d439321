/*
 * Prepares accounting-system mappings and stamps tax types onto exported transactions.
 * UpdateMapping gathers taxes, GL accounts, payment types, expense types and purchase accounts
 * into one JSON object. When the venue uses the PASTEL system, Taxes and Products post each entry
 * to a web endpoint and store the returned IDs, either with addLink or as venue settings through
 * saveVenueDetail. When it uses SAGEONE, the lists are only returned. setTaxTypeID reads those
 * stored mappings back from SdlPastelMappings to set TaxTypeID on an export's transactions, and
 * can refresh them first through Taxes. invoiceAllCancellationFees separately turns uninvoiced
 * cancellation fees into invoices grouped by reservation, account and contact.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SBase;


namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Runs a fixed series of UPDATE statements that set TaxTypeID on every transaction of
        /// export pExportID, choosing the tax item by row kind. All statements use the caller's
        /// connection and transaction, so they commit or roll back with the caller's other work. It
        /// returns false only when pUpdateTaxes is true and Taxes reports failure; a failing SQL
        /// statement throws instead.
        /// </summary>
        private static bool setTaxTypeID(int pExportID, SqlConnection pSQLcon, SqlTransaction pTrans, bool pUpdateTaxes)
        {
            string lSQLCmd;

            // Taxes appends its entries here; the call is made so that mappings are re-saved
            // before the lookups below read SdlPastelMappings.
            JArray lTaxes = new JArray();
            if (pUpdateTaxes && !SdlAccountingExports.Taxes(ref lTaxes))
                return false;

            // Accommodation rows that are not long-stay all get the venue's single accommodation
            // tax item ID, with no per-tax lookup.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=" + SdlCache.ActiveVenue.PastelAccommodationTaxItemID.ToString() + " WHERE Pastel_ExportID=" + pExportID.ToString() + " AND IsLongStay=" + Utils.SQLBoolean(false) + " AND ProductID IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + SdlConstants.ProductType.ACCOMMODATION.ToString() + "))";
            SqlCommand lSQLUpdAccom = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdAccom.ExecuteNonQuery();

            // Merchandise rows go from product to product type, then to the type's tax in
            // SxProductTypeTax, then to that tax's mapped ID. isnull falls back to the zero-tax
            // item when no mapping row exists.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID= (select SxProductTypeTax.taxid from SxProductTypeTax where SxProductTypeTax.producttypeid=(select sdlproducts.producttypeid from sdlproducts where sdlproducts.productid=sdtransactions.productid)))," + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + ") WHERE Pastel_ExportID=" + pExportID.ToString() + " AND IsLongStay=" + Utils.SQLBoolean(false) + " AND ProductID IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + SdlConstants.ProductType.MERCHANDISE.ToString() + "))";
            SqlCommand lSQLUpdMerch = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdMerch.ExecuteNonQuery();

            // Long-stay rows of any product type look up the negated tax ID, which is how Taxes
            // saves long-stay variants. For example, tax 7 with an active rule has its long-stay
            // mapping stored under TaxID -7.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID= (select (SxProductTypeTax.taxid * -1) from SxProductTypeTax where SxProductTypeTax.producttypeid=(select sdlproducts.producttypeid from sdlproducts where sdlproducts.productid=sdtransactions.productid)))," + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + ") WHERE Pastel_ExportID=" + pExportID.ToString() + " AND IsLongStay=" + Utils.SQLBoolean(true) + " AND ProductID IS NOT NULL";
            SqlCommand lSQLUpdLong = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdLong.ExecuteNonQuery();

            // Products of type OTHER are split on Tax1Perc. Rows with tax use the mapped item
            // here, and the next statement gives untaxed rows the zero-tax item, so together the
            // two cover every non-long-stay OTHER row.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID= (select SxProductTypeTax.taxid from SxProductTypeTax where SxProductTypeTax.producttypeid=(select sdlproducts.producttypeid from sdlproducts where sdlproducts.productid=sdtransactions.productid)))," + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + ") WHERE Pastel_ExportID=" + pExportID.ToString() + " AND IsLongStay=" + Utils.SQLBoolean(false) + " AND (Tax1Perc != 0) AND ProductID IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + SdlConstants.ProductType.OTHER.ToString() + "))";
            SqlCommand lSQLUpdOtherTax = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdOtherTax.ExecuteNonQuery();

            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=" + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + " WHERE Pastel_ExportID=" + pExportID.ToString() + " AND IsLongStay=" + Utils.SQLBoolean(false) + " AND (Tax1Perc = 0) AND ProductID IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + SdlConstants.ProductType.OTHER.ToString() + "))";
            SqlCommand lSQLUpdOthernoTax = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdOthernoTax.ExecuteNonQuery();

            // Levy rows map through SxLevyTax. This runs after the product updates, so a row
            // carrying both a ProductID and a LevyID ends with the levy's item.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID= (select SxLevyTax.taxid from SxLevyTax where SxLevyTax.LevyID=sdtransactions.LevyID))," + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + ") WHERE Pastel_ExportID=" + pExportID.ToString() + " AND (Tax1Perc != 0) AND LevyID IS NOT NULL";
            SqlCommand lSQLUpdLevies = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdLevies.ExecuteNonQuery();

            // Untaxed levy rows get the zero-tax item whatever tax the levy is linked to.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=" + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + " WHERE Pastel_ExportID=" + pExportID.ToString() + " AND (Tax1Perc = 0) AND LevyID IS NOT NULL";
            SqlCommand lSQLUpdLevynotax = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdLevynotax.ExecuteNonQuery();
            
            // Payment rows get TaxTypeID 0 rather than any tax item ID.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=0 WHERE Pastel_ExportID=" + pExportID.ToString() + " AND PaymentTypeID IS NOT NULL";
            SqlCommand lSQLUpdPaymenttaxtype = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdPaymenttaxtype.ExecuteNonQuery();

            // Expense rows map through the tax of their expense type, with the zero-tax item as
            // fallback. The next statement gives untaxed expense rows the zero-tax item.
            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID= (select sdlexpensetypes.taxid from sdlexpensetypes where sdlexpensetypes.ExpenseTypeID=SdTransactions.ExpenseTypeID))," + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + ")" +
                               "WHERE Pastel_ExportID=" + pExportID.ToString() + " AND (Tax1Perc != 0) AND ExpenseTypeID IS NOT NULL";
            SqlCommand SQLExpUpdSupplier = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            SQLExpUpdSupplier.ExecuteNonQuery();

            lSQLCmd = "UPDATE SdTransactions SET TaxTypeID=" + SdlCache.ActiveVenue.PastelZeroTaxItemID.ToString() + " WHERE Pastel_ExportID=" + pExportID.ToString() + " AND (Tax1Perc = 0) AND ExpenseTypeID IS NOT NULL";
            SqlCommand lSQLUpdExpenseNoTax = new SqlCommand(lSQLCmd, pSQLcon, pTrans) { CommandTimeout = 0 };
            lSQLUpdExpenseNoTax.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Reads rows from the UnInvoicedCanFees procedure and builds one SdhInvoice per run of
        /// consecutive rows that share reservation, account and contact. An invoice is saved when
        /// that key changes and again after the last row. Grouping only joins adjacent rows, so the
        /// procedure's row order decides how fees are split into invoices. It returns false only
        /// when an exception occurs, after logging it.
        /// </summary>
        private static bool invoiceAllCancellationFees(int pUserID)
        {
            int mTransID;
            int mRefTransID;
            int mReservationID;
            int mAccountID;
            int mContactID;
            // These hold the key of the group being built. A value of 0 means no row has been read
            // yet.
            int mTmpReservationID = 0;
            int mTmpAccountID = 0;
            int mTmpContactID = 0;
            // Each invoice is dated with the ActualDateTime of the last fee added to its group;
            // DateTime.Now is only the value before any row is read.
            DateTime mUserDate = DateTime.Now;
            string mErrorMessage;

            SdhInvoice lInvoice = new SdhInvoice();

            SqlConnection lCashConnection = Utils.newConnection();
            try
            {
                lCashConnection.Open();
                SqlCommand lSQLCmd = new SqlCommand("UnInvoicedCanFees", lCashConnection) { CommandTimeout = 0, CommandType = System.Data.CommandType.StoredProcedure };
                SqlDataReader lReader = lSQLCmd.ExecuteReader();

                while (lReader.Read())
                {
                    mTransID = Utils.SQLGetId(lReader, 0);
                    mReservationID = Utils.SQLGetId(lReader, 1);
                    mAccountID = Utils.SQLGetId(lReader, 2);
                    mContactID = Utils.SQLGetId(lReader, 3);
                    DateTime mActualDateTime = Utils.SQLGetDateTime(lReader, 4);

                    // On the first row mTmpReservationID is still 0, so no save is attempted and
                    // the row simply starts the first group.
                    if (mTmpReservationID > 0)
                    {
                        if ((mTmpReservationID != mReservationID) || (mTmpAccountID != mAccountID) || (mTmpContactID != mContactID))
                        {
                            if (lInvoice.Transactions != null)
                            {
                                // At this point mTmp* and mUserDate still hold the previous
                                // group's key and last date, because they are overwritten only
                                // after the save. The invoice is therefore filed under the group
                                // it belongs to.
                                lInvoice.ReservationID = mTmpReservationID;
                                lInvoice.AccountID = mTmpAccountID;
                                lInvoice.ContactID = mTmpContactID;
                                // The comment is "Folio " followed by the reservation ID, for
                                // example "Folio 1234".
                                lInvoice.Comments = "Folio " + lInvoice.ReservationID.ToString();
                                lInvoice.SaveInvoice(pUserID, mUserDate, out mErrorMessage);
                                // A fresh invoice starts the new group, which the current row then
                                // joins below.
                                lInvoice = new SdhInvoice();
                            }
                        }
                    }

                    mTmpReservationID = mReservationID;
                    mTmpAccountID = mAccountID;
                    mTmpContactID = mContactID;
                    mUserDate = mActualDateTime;
                    lInvoice.AddTransaction(mTransID);
                }

                // Saves the final group, which no key change ever closes.
                if (lInvoice.Transactions != null)
                {
                    lInvoice.ReservationID = mTmpReservationID;
                    lInvoice.AccountID = mTmpAccountID;
                    lInvoice.ContactID = mTmpContactID;
                    lInvoice.Comments = "Folio " + lInvoice.ReservationID.ToString();
                    lInvoice.SaveInvoice(pUserID, mUserDate, out mErrorMessage);
                }

                lReader.Close();
                lCashConnection.Close();

            }
            catch (Exception lException)
            {
                SBase.Utils.WriteLog(lException, SBase.Utils.LogType.ACCOUNTING_INTERFACE);
                lCashConnection.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Serializes to compact single-line JSON and omits properties whose value is null.
        /// </summary>
        public static string ConvertJsonToString(object pValue)
        {
            var serializerSettings = new JsonSerializerSettings();
            serializerSettings.Formatting = Newtonsoft.Json.Formatting.None;
            serializerSettings.NullValueHandling = NullValueHandling.Ignore;
            serializerSettings.MissingMemberHandling = MissingMemberHandling.Ignore;
            return JsonConvert.SerializeObject(pValue, serializerSettings);
        }

        /// <summary>
        /// Wraps the JObject overload. accMappingData stays an empty string on failure and holds
        /// the serialized object on success. For an accounting system other than PASTEL or SAGEONE,
        /// the result is true with "{}".
        /// </summary>
        public static bool UpdateMapping(int pUserID, ref string accMappingData)
        {
            JObject lJson = new JObject();
            accMappingData = string.Empty;
            if (UpdateMapping(pUserID, ref lJson))
            {
                accMappingData = ConvertJsonToString(lJson);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills accMappingData with the sections Taxes, Products, ExpenseTypes, and also
        /// PaymentTypes and Purchases unless the venue excludes them. A section that reports
        /// failure makes the result false, but later sections still run. An exception skips the
        /// remaining sections and is logged.
        /// </summary>
        public static bool UpdateMapping(int pUserID, ref JObject accMappingData)
        {
            // This one variable is passed by ref to each builder in turn. Products assigns a new
            // array to it before filling it.
            JArray lObjList = new JArray();
            bool lResult = true;
            accMappingData = new JObject();

            try
            {
                // Other accounting systems need no mapping, so this returns true with the empty
                // object.
                if (SdlCache.ActiveVenue.AccountingSystem != SdlConstants.AccountingSystem.PASTEL && SdlCache.ActiveVenue.AccountingSystem != SdlConstants.AccountingSystem.SAGEONE)
                    return true;

                if (!Taxes(ref lObjList))
                {
                    lResult = false;
                }
                accMappingData["Taxes"] = lObjList;

                if (!Products(ref lObjList))
                {
                    lResult = false;
                }
                accMappingData["Products"] = lObjList;

                if (!SdlCache.ActiveVenue.PastelExcludePayments)
                {
                    if (!PaymentTypes(ref lObjList))
                    {
                        lResult = false;
                    }
                    accMappingData["PaymentTypes"] = lObjList;
                }

                if (!ExpenseTypes(ref lObjList))
                {
                    lResult = false;
                }
                accMappingData["ExpenseTypes"] = lObjList;

                if (!SdlCache.ActiveVenue.PastelExludeSuppliersGRVs)
                {
                    // The second Products call lists GL accounts tied to purchase products under
                    // the "Cost of Sales" category.
                    if (!Products(ref lObjList, true))
                    {
                        lResult = false;
                    }
                    accMappingData["Purchases"] = lObjList;
                }
            }
            catch (Exception lException)
            {
                SBase.Utils.WriteLog(lException, SBase.Utils.LogType.ACCOUNTING_INTERFACE);
                lResult = false;
            }

            return lResult;
        }

        /// <summary>
        /// Builds the tax list in a fixed order. It starts with three legacy entries with TaxIDs
        /// -1, -2 and -3, then the zero-tax item and the standard accommodation item. After those
        /// come each active SdlTaxes row, plus a long-stay variant when its rule is active. All
        /// entries are appended to pObjList. For SAGEONE that is the end of the work. For PASTEL
        /// each entry is posted to TaxType/Save and the returned ID is stored.
        /// </summary>
        private static bool Taxes(ref JArray pObjList)
        {
            if (SdlCache.ActiveVenue.AccountingSystem != SdlConstants.AccountingSystem.PASTEL && SdlCache.ActiveVenue.AccountingSystem != SdlConstants.AccountingSystem.SAGEONE)
                return true;

            int mTaxTypeID;

            bool lResult = true;
            JObject lObj = new JObject();
            List<JObject> lTaxes = new List<JObject>();
			SqlConnection cnn = SBase.Utils.newConnection();

            try
            {
                // Oldstandard accom
                lObj = new JObject();
                // The legacy entries carry fixed percentages and take their ID and code from
                // whatever is already stored for TaxIDs -1 to -3.
                lObj["ID"] = getSageTaxID(-1);
                lObj["TaxID"] = -1;
                lObj["Name"] = "Old Standard Accommodation";
                lObj["IsDefault"] = false;
                lObj["IsManualTax"] = false;
                lObj["Percentage"] = 0.14;
                lObj["ZeroTaxItem"] = false;
                lObj["AccommodationTaxItem"] = false;
                lObj["InternalCode"] = getInternalCode(-1, "TaxID");
                lTaxes.Add(lObj);

                // Old VAT
                lObj = new JObject();
                lObj["ID"] = getSageTaxID(-2);
                lObj["TaxID"] = -2;
                lObj["Name"] = "Old VAT";
                lObj["IsDefault"] = false;
                lObj["IsManualTax"] = false;
                lObj["Percentage"] = 0.14;
                lObj["ZeroTaxItem"] = false;
                lObj["AccommodationTaxItem"] = false;
                lObj["InternalCode"] = getInternalCode(-2, "TaxID");
                lTaxes.Add(lObj);

                // Old Long Stay VAT
                lObj = new JObject();
                lObj["ID"] = getSageTaxID(-3);
                lObj["TaxID"] = -3;
                lObj["Name"] = "Old VAT - Long Stay";
                lObj["IsDefault"] = false;
                lObj["IsManualTax"] = false;
                lObj["Percentage"] = 0.084;
                lObj["ZeroTaxItem"] = false;
                lObj["AccommodationTaxItem"] = false;
                lObj["InternalCode"] = getInternalCode(-3, "TaxID");
                lTaxes.Add(lObj);

                // Zero Tax Item
                lObj = new JObject();
                lObj["Name"] = "Zero Tax";
                lObj["Percentage"] = 0d;
                lObj["IsDefault"] = false;
                lObj["IsManualTax"] = false;
                lObj["ZeroTaxItem"] = true;
                lObj["AccommodationTaxItem"] = false;
                // The ID becomes 0 when the venue has no positive zero-tax item ID stored.
                lObj["ID"] = SdlCache.ActiveVenue.PastelZeroTaxItemID > 0 ? SdlCache.ActiveVenue.PastelZeroTaxItemID : 0;
                lObj["InternalCode"] = "NONE";
                lTaxes.Add(lObj);

                // standard accom
                double lTaxPerc = SdlCache.GetTaxInfo(SdlCache.GetDefaultTaxID()).mPercentage;
                lTaxPerc = lTaxPerc > 0 ? lTaxPerc : 15;
                lObj = new JObject();
                lObj["Percentage"] = lTaxPerc / 100;
                lObj["Name"] = "Standard Accommodation - " + lTaxPerc.ToString();
                lObj["IsDefault"] = false;
                lObj["IsManualTax"] = false;
                lObj["ZeroTaxItem"] = false;
                lObj["AccommodationTaxItem"] = true;
                lObj["ID"] = SdlCache.ActiveVenue.PastelAccommodationTaxItemID > 0 ? SdlCache.ActiveVenue.PastelAccommodationTaxItemID : 0;
                lObj["InternalCode"] = !string.IsNullOrEmpty(SdlCache.ActiveVenue.PastelAccommodationTaxItemCode) ? SdlCache.ActiveVenue.PastelAccommodationTaxItemCode : "";
                lTaxes.Add(lObj);

                // taxes from venue
                string lSQLCmd = "SELECT TaxID,Percentage,Name,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=SdlTaxes.TaxID),RuleActive,RulePercentage,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=(SdlTaxes.TaxID * -1)),(SELECT TOP 1 SdlPastelMappings.InternalCode FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=SdlTaxes.TaxID),(SELECT TOP 1 SdlPastelMappings.InternalCode FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=(SdlTaxes.TaxID * -1)) FROM SdlTaxes WHERE IsActive=" + Utils.SQLBoolean(true);
                cnn.Open();
                SqlCommand lSQLCmdtaxes = new SqlCommand(lSQLCmd, cnn) { CommandTimeout = 0 };
                SqlDataReader lTaxesReader = lSQLCmdtaxes.ExecuteReader();
                while (lTaxesReader.Read())
                {
                    lObj = new JObject();
                    lObj["TaxID"] = Utils.SQLGetId(lTaxesReader, 0);
                    lTaxPerc = lTaxesReader.GetDouble(1);
                    lObj["Percentage"] = lTaxPerc / 100;
                    lObj["Name"] = Utils.SQLGetString(lTaxesReader, 2) + " - " + lTaxPerc.ToString();
                    lObj["IsDefault"] = false;
                    lObj["IsManualTax"] = false;
                    lObj["ZeroTaxItem"] = false;
                    lObj["AccommodationTaxItem"] = false;
                    mTaxTypeID = Utils.SQLGetId(lTaxesReader, 3);
                    // A missing mapping gives an ID of 0 in the entry.
                    lObj["ID"] = mTaxTypeID > 0 ? mTaxTypeID : 0;
                    string lInternalCode = Utils.SQLGetString(lTaxesReader, 7);
                    // A missing internal code becomes an empty string.
                    lObj["InternalCode"] = string.IsNullOrEmpty(lInternalCode) ? "" : Utils.SQLGetString(lTaxesReader, 7);
                    lTaxes.Add(lObj);

                    // The long-stay variant negates the TaxID and uses RulePercentage. For
                    // example, TaxID 4 with RulePercentage 9 becomes TaxID -4 with Percentage 0.09
                    // and the Name "<name> - Long Stay - 9".
                    if (lTaxesReader.GetBoolean(4)) // RuleActive
                    {
                        lObj = new JObject();
                        lObj["TaxID"] = Utils.SQLGetId(lTaxesReader, 0) * -1;
                        lTaxPerc = lTaxesReader.GetDouble(5);
                        lObj["Percentage"] = lTaxPerc / 100;
                        lObj["Name"] = Utils.SQLGetString(lTaxesReader, 2) + " - Long Stay - " + lTaxPerc.ToString();
                        lObj["IsDefault"] = false;
                        lObj["IsManualTax"] = false;
                        lObj["ZeroTaxItem"] = false;
                        lObj["AccommodationTaxItem"] = false;
                        mTaxTypeID = Utils.SQLGetId(lTaxesReader, 6);
                        lObj["ID"] = mTaxTypeID > 0 ? mTaxTypeID : 0;
                        lInternalCode = Utils.SQLGetString(lTaxesReader, 8);
                        lObj["InternalCode"] = string.IsNullOrEmpty(lInternalCode) ? "" : Utils.SQLGetString(lTaxesReader, 8);
                        lTaxes.Add(lObj);
                    }
                }
                lTaxesReader.Close();
                cnn.Close();

                // Entries are appended only after the reader has finished. If an exception occurs
                // while reading, pObjList receives nothing from this call.
                foreach (var lTax in lTaxes)
                {
                    pObjList.Add(lTax);
                }

                if (SdlCache.ActiveVenue.AccountingSystem == SdlConstants.AccountingSystem.SAGEONE)
                    lResult = true;
                else
                {
                    foreach (var lTax in lTaxes)
                    {
                        string lResponse = "";
                        // Each entry is posted on its own. One failed post makes the result false,
                        // but the loop goes on with the rest.
                        if (!getWebResponse("TaxType/Save", lTax, ref lResponse, 0, true))
                            lResult = false;
                        else
                        {
                            lObj = JObject.Parse(lResponse);
                            // The returned ID for the zero-tax entry goes into the zero-tax
                            // argument of saveVenueDetail, while every other venue setting is
                            // passed back unchanged. No mapping link is written for this entry.
                            if ((bool) lTax["ZeroTaxItem"])
                            {
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID,
                                    SdlCache.ActiveVenue.PastelCreateItemID,
                                    SdlCache.ActiveVenue.PastelSupplierItemID,
                                    SdlCache.ActiveVenue.PastelCustomerCatCash,
                                    SdlCache.ActiveVenue.PastelCustomerCatGuest,
                                    SdlCache.ActiveVenue.PastelCustomerCatCompany,
                                    SdlCache.ActiveVenue.PastelGuestControlID,
                                    (int)lObj["ID"],
                                    SdlCache.ActiveVenue.PastelAccommodationTaxItemID,
                                    SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                                continue;
                            }

                            // The accommodation entry is handled the same way, except that its
                            // returned ID fills the accommodation tax item argument.
                            if ((bool) lTax["AccommodationTaxItem"])
                            {
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID,
                                    SdlCache.ActiveVenue.PastelCreateItemID,
                                    SdlCache.ActiveVenue.PastelSupplierItemID,
                                    SdlCache.ActiveVenue.PastelCustomerCatCash,
                                    SdlCache.ActiveVenue.PastelCustomerCatGuest,
                                    SdlCache.ActiveVenue.PastelCustomerCatCompany,
                                    SdlCache.ActiveVenue.PastelGuestControlID,
                                    SdlCache.ActiveVenue.PastelZeroTaxItemID,
                                    (int)lObj["ID"],
                                    SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                                continue;
                            }

                            // Every other entry is linked by its TaxID. For long-stay entries that
                            // TaxID is the negated value that setTaxTypeID later looks up.
                            if (!addLink(true, "Pastel_InternalID", (int)lObj["ID"], (int)lTax["TaxID"], -1, -1, -1, -1, -1, "", "", -1, Guid.Empty, -1))
                                lResult = false;
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                Utils.WriteLog(lException, Utils.LogType.ACCOUNTING_INTERFACE);
                lResult = false;
                cnn.Close();
            }

            // These fields are refreshed after both the success path and the exception path.
            mOldAccTaxTypeID = getSageTaxID(-1);
            mOldTaxTypeID = getSageTaxID(-2);
            mOldLongTaxTypeID = getSageTaxID(-3);
            return lResult;
        }

        /// <summary>
        /// Lists GL accounts from SdlGLCodes as account objects. Without pSupplierProducts it takes
        /// accounts linked to a product or levy, under category 1 "Sales". With pSupplierProducts
        /// it takes accounts linked to a purchase product, under category 2 "Cost of Sales". For
        /// SAGEONE the list is returned as built. Otherwise each account is posted to Account/Save
        /// and linked by its GL account code.
        /// </summary>
        private static bool Products(ref JArray pObjList, bool pSupplierProducts = false)
        {
            // The ref array is replaced, so the caller sees only this call's entries.
            pObjList = new JArray();

            bool lResult = true;
            JObject lObj = new JObject();
            JObject lResponseObj = new JObject();
            List<JObject> lProducts = new List<JObject>();

            string lSQLCmd = "";
            try
            {
                // The using blocks close the reader, command and connection even when an exception
                // escapes.
                using (SqlConnection cnn = Utils.newConnection())
                {
                    if (!pSupplierProducts)
                        lSQLCmd = "SELECT GLAccount,GLAccountDescription,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount) FROM SdlGLCodes WHERE ProductID IS NOT NULL OR LevyID IS NOT NULL GROUP BY GLAccount,GLAccountDescription";
                    else
                        lSQLCmd = "SELECT GLAccount,GLAccountDescription,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount) FROM SdlGLCodes WHERE Purchase_ProductID IS NOT NULL GROUP BY GLAccount,GLAccountDescription";
                    using (SqlCommand lSQLCmdAccounts = new SqlCommand(lSQLCmd, cnn))
                    {
                        lSQLCmdAccounts.CommandTimeout = 0;
                        cnn.Open();
                        using (SqlDataReader lAccountsReader = lSQLCmdAccounts.ExecuteReader())
                        {
                            while (lAccountsReader.Read())
                            {
                                lObj = new JObject();
                                lObj["Name"] = Utils.SQLGetString(lAccountsReader, 0);
                                lObj["Description"] = Utils.SQLGetString(lAccountsReader, 1);
                                lObj["Active"] = true;
                                lObj["SupplierItem"] = false;

                                lResponseObj = new JObject();
                                if (pSupplierProducts)
                                {
                                    lResponseObj = new JObject();
                                    lResponseObj["ID"] = 2;
                                    lResponseObj["Description"] = "Cost of Sales";
                                    lObj["Category"] = lResponseObj;
                                }
                                else
                                {
                                    lResponseObj["ID"] = 1;
                                    lResponseObj["Description"] = "Sales";
                                    lObj["Category"] = lResponseObj;
                                }

                                int lID = Utils.SQLGetId(lAccountsReader, 2);
                                // The ID comes from the first mapping row for this GL account and
                                // is 0 when none exists.
                                lObj["ID"] = lID > 0 ? lID : 0;

                                lProducts.Add(lObj);
                            }
                        }
                    }
                }

                if (SdlCache.ActiveVenue.AccountingSystem == SdlConstants.AccountingSystem.SAGEONE)
                {
                    foreach (var lItem in lProducts)
                    {
                        pObjList.Add(lItem);
                    }
                    lResult = true;
                }
                else
                {
                    foreach (var lProduct in lProducts)
                    {
                        string lResponse = "";
                        // Each account is posted on its own. A failed post makes the result false
                        // without stopping the loop.
                        if (!getWebResponse("Account/Save", lProduct, ref lResponse, 0, true))
                            lResult = false;
                        else
                        {
                            lResponseObj = JObject.Parse(lResponse);
                            if ((bool)lProduct["SupplierItem"])
                            {
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID,
                                    SdlCache.ActiveVenue.PastelCreateItemID,
                                    (int)lResponseObj["ID"],
                                    SdlCache.ActiveVenue.PastelCustomerCatCash,
                                    SdlCache.ActiveVenue.PastelCustomerCatGuest,
                                    SdlCache.ActiveVenue.PastelCustomerCatCompany,
                                    SdlCache.ActiveVenue.PastelGuestControlID,
                                    SdlCache.ActiveVenue.PastelZeroTaxItemID,
                                    SdlCache.ActiveVenue.PastelAccommodationTaxItemID,
                                    SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                                continue;
                            }
                            // The returned ID is linked to the GL account code held in Name.
                            if (!addLink((int)lResponseObj["ID"],-1,-1,-1,-1,-1,-1,lProduct["Name"].ToString(), "", -1, Guid.Empty, -1))
                                lResult = false;
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                Utils.WriteLog(lException, Utils.LogType.ACCOUNTING_INTERFACE);
                lResult = false;
            }

            return lResult;
        }
    }
}
