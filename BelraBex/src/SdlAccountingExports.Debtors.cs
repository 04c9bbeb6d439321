/*
 * Builds the customer records that are exported to an external accounting system as JSON objects,
 * and optionally posts them to it. When posting to systems other than Evolution or Xero, Debtors
 * first makes sure the cash, guest and company customer categories exist remotely, storing each
 * new ID through saveVenueDetail. It then gathers a cash-sale customer, one customer per account
 * touched in the export range, and either a single guest-control customer or one customer per
 * reservation contact. When posting to a system other than Xero, each record is sent to
 * Customer/Save and the returned ID is kept either in the venue settings or as a mapping through
 * addLink. miscSupplier follows the same build-then-post pattern for a single "Misc" supplier.
 */
using Newtonsoft.Json.Linq;
using SBase;
using LANREVO;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using JsonConverters;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns true when every step succeeds. On a remote failure it returns false with the raw
        /// response in pMessage; on an exception it logs and returns false with pMessage left
        /// empty. pObjList is always replaced with a new list, so anything the caller passed in is
        /// discarded. pStartExportID and pExportID bound the invoices and transactions through
        /// getIDString, and pExportID is also passed to each getWebResponse call.
        /// </summary>
        public static bool Debtors(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage)
        {
            // Records the post flag in the class-level mIsPost field before any query or remote
            // call runs.
            mIsPost = pDoPost;
            pMessage = "";
            string lRawResult = "";
            JObject objClass = new JObject();
            pObjList = new List<JObject>();
            // The connection is created outside the try block so the catch block can close it; it
            // is only opened just before the account query.
            SqlConnection lConnection = Utils.newConnection();

            try
            {
                // Categories are created remotely only when posting, and only for accounting
                // systems other than Evolution and Xero.
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Evolution && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    // A non-positive stored ID means the cash category has no remote counterpart
                    // yet, so that ID is sent with a description to CustomerCategory/Save and the
                    // ID in the parsed response is kept.
                    if (SdlCache.ActiveVenue.PastelCustomerCatCash <= 0)
                    {
                        lRawResult = "";
                        objClass = new JObject();
                        objClass["ID"] = SdlCache.ActiveVenue.PastelCustomerCatCash;
                        objClass["Description"] = "Cash Sale";
                        if (!getWebResponse("CustomerCategory/Save", objClass, ref lRawResult, pExportID, true))
                        {
                            pMessage = lRawResult;
                            return false;
                        }
                        objClass = JObject.Parse(lRawResult);
                        // saveVenueDetail takes all ten venue IDs by position, so only the fourth
                        // argument (cash category) changes here and the other nine are passed
                        // through unchanged. The same positional layout is used in every call in
                        // this file: first the cash-sale customer, fourth to sixth the cash, guest
                        // and company categories, seventh the guest control, and last the payout
                        // supplier account.
                        saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID, SdlCache.ActiveVenue.PastelCreateItemID, SdlCache.ActiveVenue.PastelSupplierItemID, (int)objClass["ID"],
                            SdlCache.ActiveVenue.PastelCustomerCatGuest, SdlCache.ActiveVenue.PastelCustomerCatCompany, SdlCache.ActiveVenue.PastelGuestControlID, SdlCache.ActiveVenue.PastelZeroTaxItemID, 
                            SdlCache.ActiveVenue.PastelAccommodationTaxItemID, SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                    }
                    // Same step for the guest category; its returned ID goes in the fifth argument
                    // of saveVenueDetail.
                    if (SdlCache.ActiveVenue.PastelCustomerCatGuest <= 0)
                    {
                        lRawResult = "";
                        objClass = new JObject();
                        objClass["ID"] = SdlCache.ActiveVenue.PastelCustomerCatGuest;
                        objClass["Description"] = "Guest";
                        if (!getWebResponse("CustomerCategory/Save", objClass, ref lRawResult, pExportID, true))
                        {
                            pMessage = lRawResult;
                            return false;
                        }
                        objClass = JObject.Parse(lRawResult);
                        saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID, SdlCache.ActiveVenue.PastelCreateItemID, SdlCache.ActiveVenue.PastelSupplierItemID, SdlCache.ActiveVenue.PastelCustomerCatCash,
                            (int)objClass["ID"], SdlCache.ActiveVenue.PastelCustomerCatCompany, SdlCache.ActiveVenue.PastelGuestControlID, SdlCache.ActiveVenue.PastelZeroTaxItemID, 
                            SdlCache.ActiveVenue.PastelAccommodationTaxItemID, SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                    }
                    // Same step for the company category; its returned ID goes in the sixth
                    // argument.
                    if (SdlCache.ActiveVenue.PastelCustomerCatCompany <= 0)
                    {
                        lRawResult = "";
                        objClass = new JObject();
                        objClass["ID"] = SdlCache.ActiveVenue.PastelCustomerCatCompany;
                        objClass["Description"] = "Company";
                        if (!getWebResponse("CustomerCategory/Save", objClass, ref lRawResult, pExportID, true))
                        {
                            pMessage = lRawResult;
                            return false;
                        }

                        objClass = JObject.Parse(lRawResult);
                        saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID, SdlCache.ActiveVenue.PastelCreateItemID, SdlCache.ActiveVenue.PastelSupplierItemID, SdlCache.ActiveVenue.PastelCustomerCatCash,
                            SdlCache.ActiveVenue.PastelCustomerCatGuest, (int)objClass["ID"], SdlCache.ActiveVenue.PastelGuestControlID, SdlCache.ActiveVenue.PastelZeroTaxItemID, 
                            SdlCache.ActiveVenue.PastelAccommodationTaxItemID, SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                    }
                }

                // The cash-sale customer is added when no cash-sale ID is stored yet, and always
                // for Xero. It is the only record that carries the venue's stored InternalGuid.
                if (SdlCache.ActiveVenue.PastelCashSaleID <= 0 || SdlCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Xero)
                {
                    objClass = new JObject();
                    objClass["CashSale"] = true;
                    objClass["GuestControl"] = false;
                    objClass["AccountID"] = -1;
                    objClass["ReservationID"] = -1;
                    objClass["Active"] = true;
                    objClass["Name"] = "Cash Sales";
                    objClass["ID"] = SdlCache.ActiveVenue.PastelCashSaleID;
                    objClass["InternalGuid"] = SdlCache.ActiveVenue.PastelCashSaleGuid;
                    objClass["CommunicationMethod"] = (int)CommunicationMethod.None;
                    objClass["EnableCustomerZone"] = false;
                    objClass["AutoAllocateToOldestInvoice"] = false;
                    objClass["AccountNumber"] = "";
                    objClass["TaxReference"] = "";
                    objClass["Email"] = "";
                    objClass["Mobile"] = "";
                    objClass["Telephone"] = "";
                    objClass["Fax"] = "";
                    objClass["PostalAddress01"] = "";
                    objClass["PostalAddress02"] = "";
                    objClass["PostalAddress03"] = "";
                    objClass["PostalAddress04"] = "";
                    objClass["PostalAddress05"] = "";
                    // The category is a nested object holding only an ID, here the cash-sale
                    // category.
                    objClass["Category"] = new JObject(
                                                new JProperty("ID", SdlCache.ActiveVenue.PastelCustomerCatCash)
                                              );
                    pObjList.Add(objClass);
                }

                //Accounts
                lConnection.Open();
                // Selects every account referenced by an invoice or transaction that passes the
                // getIDString condition, plus the venue's own account. Column 14 is the contact
                // name of the account's ContactID, falling back to the first contact whose
                // AccountID matches; the inner ISNULLs turn a missing first name into " Doe"
                // rather than null. Columns 15 and 16 hold the first non-null external ID and GUID
                // from SdlPastelMappings, looked up separately. A CommandTimeout of 0 lets the
                // query run with no time limit.
                SqlDataReader lReaderA = new SqlCommand("SELECT AccountID,Name,VATRegNo,Email,AddrWebURL,TelNumberCell,TelNumberWork,FaxNumberWork,AddressPostalAddress,AddressPostalCity,AddressPostalCode,AddressPostalProv,AddressPostalCntryID,AccountNumber,"
                                                        +"ISNULL((SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=" + SdlCache.GetSharedTableName("SdAccounts") + ".ContactID), (SELECT TOP 1 ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".AccountID=" + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID)),"
                                                        + "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=" + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID),"
                                                        + "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=" + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID) "
                                                        + "FROM " + SdlCache.GetSharedTableName("SdAccounts")
                                                        +" WHERE ((AccountID IN (SELECT AccountID FROM SdInvoices WHERE AccountID IS NOT NULL AND "+getIDString(pStartExportID,pExportID)+"))"
                                                        + " OR (AccountID IN (SELECT AccountID FROM SdTransactions WHERE AccountID IS NOT NULL AND " + getIDString(pStartExportID, pExportID) + "))"
                                                        + " OR (AccountID=" + SdlCache.ActiveVenue.AccountID + "))", lConnection) { CommandTimeout = 0 }.ExecuteReader();
                // Each account row becomes a customer in the company category, with AccountID set
                // so that it can be linked after posting.
                while (lReaderA.Read())
                {
                    objClass = new JObject();
                    objClass["CashSale"] = false;
                    objClass["GuestControl"] = false;
                    objClass["ReservationID"] = -1;
                    objClass["AccountID"] = Utils.SQLGetId(lReaderA, 0);
                    objClass["Name"] = Utils.SQLGetString(lReaderA, 1);
                    objClass["TaxReference"] = Utils.SQLGetString(lReaderA, 2);
                    objClass["Email"] = ValidateText.VerifyEmail(Utils.SQLGetString(lReaderA, 3));
                    objClass["WebAddress"] = Utils.SQLGetString(lReaderA, 4);
                    objClass["Mobile"] = Utils.SQLGetString(lReaderA, 5);
                    objClass["Telephone"] = Utils.SQLGetString(lReaderA, 6);
                    objClass["Fax"] = Utils.SQLGetString(lReaderA, 7);
                    // The first four postal lines are read with a limit of 99, while the fifth
                    // holds the country name looked up from the country ID in column 12.
                    objClass["PostalAddress01"] = Utils.SQLGetStringMax(lReaderA, 8, 99);
                    objClass["PostalAddress02"] = Utils.SQLGetStringMax(lReaderA, 9, 99);
                    objClass["PostalAddress03"] = Utils.SQLGetStringMax(lReaderA, 10, 99);
                    objClass["PostalAddress04"] = Utils.SQLGetStringMax(lReaderA, 11, 99);
                    objClass["PostalAddress05"] = SdlCache.GetCountryString(Utils.SQLGetId(lReaderA, 12));
                    objClass["AccountNumber"] = Utils.SQLGetString(lReaderA, 13);
                    objClass["ContactName"] = Utils.SQLGetString(lReaderA, 14);
                    objClass["Category"] = new JObject(
                                                new JProperty("ID", SdlCache.ActiveVenue.PastelCustomerCatCompany)
                                              );
                    int id = Utils.SQLGetId(lReaderA, 15);
                    // A non-positive mapping ID is sent as 0, so an account with no mapping row
                    // goes out with ID 0.
                    objClass["ID"] = id > 0 ? id : 0;
                    objClass["InternalGuid"] = Utils.SQLGetGuid(lReaderA, 16);
                    objClass["Active"] = true;
                    objClass["EnableCustomerZone"] = false;
                    objClass["AutoAllocateToOldestInvoice"] = false;

                    // Accounts whose verified email is empty get Print as the communication
                    // method; all others get Both.
                    if(string.IsNullOrEmpty(objClass["Email"].ToString()))
                    {
                        objClass["CommunicationMethod"] = (int)CommunicationMethod.Print;
                    }
                    else
                    {
                        objClass["CommunicationMethod"] = (int)CommunicationMethod.Both;
                    }

                    pObjList.Add(objClass);
                }
                // The reader is closed before the reservation query because a SqlConnection
                // without MARS allows only one open reader at a time.
                lReaderA.Close();

                //Guest Control & Reservations
                if (SdlCache.ActiveVenue.PostSummary && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Evolution)
                {
                    // When the venue posts summaries and the system is not Evolution, one
                    // guest-control customer stands in for all reservation guests. Otherwise,
                    // including Evolution with PostSummary set, the else branch builds one
                    // customer per reservation contact.
                    objClass = new JObject();
                    objClass["CashSale"] = false;
                    objClass["GuestControl"] = true;
                    objClass["AccountID"] = -1;
                    objClass["ReservationID"] = -1;
                    objClass["ContactID"] = -1;
                    objClass["ContactName"] = SdlCache.ActiveVenue.PastelGuestControlAccount;
                    objClass["Category"] = new JObject(
                                                new JProperty("ID", SdlCache.ActiveVenue.PastelCustomerCatGuest)
                                              );
                    // A stored guest-control ID is reused only when positive; otherwise 0 is sent.
                    objClass["ID"] = SdlCache.ActiveVenue.PastelGuestControlID > 0 ? SdlCache.ActiveVenue.PastelGuestControlID : 0;
                    objClass["Active"] = true;
                    objClass["EnableCustomerZone"] = false;
                    objClass["AutoAllocateToOldestInvoice"] = false;
                    objClass["CommunicationMethod"] = (int)CommunicationMethod.Print;
                    objClass["Name"] = SdlCache.ActiveVenue.PastelGuestControlAccount;
                    objClass["AccountNumber"] = "";
                    objClass["TaxReference"] = "";
                    objClass["Email"] = "";
                    objClass["Mobile"] = "";
                    objClass["Telephone"] = "";
                    objClass["Fax"] = "";
                    objClass["PostalAddress01"] = "";
                    objClass["PostalAddress02"] = "";
                    objClass["PostalAddress03"] = "";
                    objClass["PostalAddress04"] = "";
                    objClass["PostalAddress05"] = "";

                    pObjList.Add(objClass);
                }
                else
                {
                    // Selects each reservation and contact pair that has an invoice or transaction
                    // in the export range with no AccountID, matched on that same contact. Columns
                    // 12 and 13 come from the mapping row matching both ReservationID and
                    // ContactID. Unlike the account query, there is no IS NOT NULL filter, so the
                    // chosen row may hold a null ID or GUID.
                    SqlDataReader lReaderR = new SqlCommand("SELECT SdReservations.ReservationID,SxReservationContacts.ContactID,EmailAddress,TelNumberCell,TelNumberHome,FaxNumberHome,AddressPostalAddress,AddressPostalCity,AddressPostalCode,AddressPostalProv,AddressPostalCntryID,ISNULL(FirstName,'') + ' ' + ISNULL(LastName,''),"
                                                            + "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SxReservationContacts.ReservationID AND SdlPastelMappings.ContactID=SxReservationContacts.ContactID),"
                                                            + "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SxReservationContacts.ReservationID AND SdlPastelMappings.ContactID=SxReservationContacts.ContactID) "
                                                            +"FROM SdReservations INNER JOIN SxReservationContacts ON SdReservations.ReservationID=SxReservationContacts.ReservationID INNER JOIN "+SdlCache.GetSharedTableName("SdContacts")+" ON SxReservationContacts.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID"
                                                            +" WHERE ((SdReservations.ReservationID IN (SELECT ReservationID FROM SdInvoices WHERE ReservationID IS NOT NULL AND AccountID IS NULL AND ContactID=SxReservationContacts.ContactID AND " + getIDString( pStartExportID, pExportID) + "))" 
                                                            + " OR (SdReservations.ReservationID IN (SELECT ReservationID FROM SdTransactions WHERE ReservationID IS NOT NULL AND AccountID IS NULL AND ContactID=SxReservationContacts.ContactID AND " + getIDString(pStartExportID, pExportID) + ")))", lConnection) { CommandTimeout = 0 }.ExecuteReader();
                    while (lReaderR.Read())
                    {
                        objClass = new JObject();
                        objClass["CashSale"] = false;
                        objClass["GuestControl"] = false;
                        objClass["AccountID"] = -1;
                        // These records carry AccountID -1 and a positive ReservationID and
                        // ContactID, which later selects the reservation branch of addLink.
                        objClass["ReservationID"] = Utils.SQLGetId(lReaderR, 0);
                        objClass["ContactID"] = Utils.SQLGetId(lReaderR, 1);
                        objClass["Email"] = ValidateText.VerifyEmail(Utils.SQLGetString(lReaderR, 2));
                        objClass["Mobile"] = Utils.SQLGetString(lReaderR, 3);
                        objClass["Telephone"] = Utils.SQLGetString(lReaderR, 4);
                        objClass["Fax"] = Utils.SQLGetString(lReaderR, 5);
                        objClass["PostalAddress01"] = Utils.SQLGetStringMax(lReaderR, 6, 99);
                        objClass["PostalAddress02"] = Utils.SQLGetStringMax(lReaderR, 7, 99);
                        objClass["PostalAddress03"] = Utils.SQLGetStringMax(lReaderR, 8, 99);
                        objClass["PostalAddress04"] = Utils.SQLGetStringMax(lReaderR, 9, 99);
                        objClass["PostalAddress05"] = SdlCache.GetCountryString(Utils.SQLGetId(lReaderR, 10));
                        objClass["ContactName"] = Utils.SQLGetString(lReaderR, 11);
                        objClass["Category"] = new JObject(
                                                    new JProperty("ID", SdlCache.ActiveVenue.PastelCustomerCatGuest)
                                                  );
                        int id = Utils.SQLGetId(lReaderR, 12);
                        // As with accounts, a missing or non-positive mapping ID is sent as 0.
                        objClass["ID"] = id > 0 ? id : 0;
                        objClass["InternalGuid"] = Utils.SQLGetGuid(lReaderR, 13);
                        objClass["Active"] = true;
                        objClass["EnableCustomerZone"] = false;
                        objClass["AutoAllocateToOldestInvoice"] = false;

                        if (string.IsNullOrEmpty(objClass["Email"].ToString()))
                        {
                            objClass["CommunicationMethod"] = (int)CommunicationMethod.Print;
                        }
                        else
                        {
                            objClass["CommunicationMethod"] = (int)CommunicationMethod.Both;
                        }

                        // The name joins the reservation ID and contact name, for example
                        // reservation 1234 with contact "Jane Doe" gives "1234/Jane Doe".
                        objClass["Name"] = objClass["ReservationID"]?.ToString() + "/" + objClass["ContactName"]?.ToString();
                        objClass["AccountNumber"] = "";
                        objClass["TaxReference"] = "";

                        pObjList.Add(objClass);
                    }
                    lReaderR.Close();
                }
                // The connection is closed before any customer is posted, so it is not held open
                // during the web calls.
                lConnection.Close();

                // Customers are posted for every system except Xero, including Evolution, which
                // was skipped for category creation. They go in list order: the cash sale, then
                // accounts, then guest control or reservation contacts. The loop stops at the
                // first failure, and saves and links made before that point stay in place.
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    foreach (var c in pObjList)
                    {
                        lRawResult = "";
                        if (!getWebResponse("Customer/Save", c, ref lRawResult, pExportID, true))
                        {
                            pMessage = lRawResult;
                            return false;
                        }
                        // The response is parsed only to read the ID assigned by the remote
                        // system.
                        objClass = JObject.Parse(lRawResult);

                        // The guest-control record's new ID is stored in the seventh slot of the
                        // venue settings.
                        if ((bool)c["GuestControl"])
                        {
                            saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID, SdlCache.ActiveVenue.PastelCreateItemID, SdlCache.ActiveVenue.PastelSupplierItemID, SdlCache.ActiveVenue.PastelCustomerCatCash,
                                SdlCache.ActiveVenue.PastelCustomerCatGuest, SdlCache.ActiveVenue.PastelCustomerCatCompany, (int)objClass["ID"], SdlCache.ActiveVenue.PastelZeroTaxItemID, 
                                SdlCache.ActiveVenue.PastelAccommodationTaxItemID, SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                        }
                        else if((bool)c["CashSale"])
                        {
                            // The cash-sale record's new ID replaces the first argument,
                            // PastelCashSaleID.
                            saveVenueDetail((int)objClass["ID"], SdlCache.ActiveVenue.PastelCreateItemID, SdlCache.ActiveVenue.PastelSupplierItemID, SdlCache.ActiveVenue.PastelCustomerCatCash,
                                SdlCache.ActiveVenue.PastelCustomerCatGuest, SdlCache.ActiveVenue.PastelCustomerCatCompany, SdlCache.ActiveVenue.PastelGuestControlID, SdlCache.ActiveVenue.PastelZeroTaxItemID, 
                                SdlCache.ActiveVenue.PastelAccommodationTaxItemID, SdlCache.ActiveVenue.PastelPayoutSuppAccountID);
                        }
                        else
                        {
                            // Account customers are linked by AccountID, and reservation customers
                            // by ContactID and ReservationID in the addLink argument positions. A
                            // record with neither ID positive is posted but not linked.
                            if((int)c["AccountID"] > 0)
                            { 
                                if (!addLink((int)objClass["ID"], -1, -1, (int)c["AccountID"], -1, -1, -1, "", "", -1, Guid.Empty, -1, ""))
                                {
                                    pMessage = "Could not map object";
                                    return false;
                                } 
                            }
                            else if ((int)c["ReservationID"] > 0 && !addLink((int)objClass["ID"], -1, -1, -1, (int)c["ContactID"], (int)c["ReservationID"], -1, "", "", -1, Guid.Empty, -1, ""))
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
                // The raw response is logged first when present, since the exception may have come
                // from parsing it. The method then returns false with pMessage still empty.
                if (!string.IsNullOrEmpty(lRawResult))
                {
                    Utils.WriteLog(lRawResult, Utils.LogType.Error);
                }
                Utils.WriteLog(ex, Utils.LogType.Error);
                lConnection.Close();
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Builds the single "Misc" supplier record and, when posting to a system other than Xero,
        /// saves it through Supplier/Save. The returned ID is then stored as the payout supplier
        /// account. objClass returns the built record, or the parsed response after a successful
        /// post. The method returns false with the raw response on a remote failure, or after
        /// logging on an exception.
        /// </summary>
        private static bool miscSupplier(bool pDoPost, int pExportID, out string pMessage, out JObject objClass)
        {
            pMessage = string.Empty;
            objClass = new JObject();

            //Misc Supplier
            try
            {
                objClass["AccountID"] = -1;
                objClass["TaxReference"] = "";
                objClass["Email"] = "";
                objClass["WebAddress"] = "";
                objClass["Mobile"] = "";
                objClass["Telephone"] = "";
                objClass["Fax"] = "";
                objClass["PostalAddress01"] = "";
                objClass["PostalAddress02"] = "";
                objClass["PostalAddress03"] = "";
                objClass["PostalAddress04"] = "";
                objClass["PostalAddress05"] = "";
                objClass["AccountNumber"] = "Misc";
                // Name is copied from AccountNumber, so both are "Misc".
                objClass["Name"] = objClass["AccountNumber"];
                objClass["ContactName"] = "Misc";
                // A stored payout supplier ID is reused only when positive; otherwise 0 is sent.
                objClass["ID"] = SdlCache.ActiveVenue.PastelPayoutSuppAccountID > 0 ? SdlCache.ActiveVenue.PastelPayoutSuppAccountID : 0;
                objClass["Active"] = true;
                objClass["AutoAllocateToOldestInvoice"] = false;
                // Because Email was set to "" above, this check selects Print.
                if (string.IsNullOrEmpty(objClass["Email"].ToString()))
                {
                    objClass["CommunicationMethod"] = (int)CommunicationMethod.Print;
                }
                else
                {
                    objClass["CommunicationMethod"] = (int)CommunicationMethod.Both;
                }

                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    string lRawResult = "";
                    if(!getWebResponse("Supplier/Save", objClass, ref lRawResult, pExportID, true))
                    {
                        pMessage = lRawResult;
                        return false;
                    }
                    // objClass is replaced by the response, so the caller receives the supplier as
                    // saved, including its assigned ID.
                    objClass = JObject.Parse(lRawResult);
                    // Only the last argument, the payout supplier account, is replaced. The other
                    // nine venue IDs are passed through unchanged.
                    saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleID, SdlCache.ActiveVenue.PastelCreateItemID, SdlCache.ActiveVenue.PastelSupplierItemID, SdlCache.ActiveVenue.PastelCustomerCatCash, 
                        SdlCache.ActiveVenue.PastelCustomerCatGuest, SdlCache.ActiveVenue.PastelCustomerCatCompany, SdlCache.ActiveVenue.PastelGuestControlID, SdlCache.ActiveVenue.PastelZeroTaxItemID, SdlCache.ActiveVenue.PastelAccommodationTaxItemID, (int)objClass["ID"]);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }

            return true;
        }
    }
}
