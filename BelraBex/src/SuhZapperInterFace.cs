/*
 * Polls a Zapper payment endpoint for invoices tied to open POS tabs, records each confirmed
 * payment as a transaction, and builds QR codes for new invoices. The constructor initializes the
 * Zapper library with the active venue's settings and starts a background thread that runs
 * GetZapperPayments for good. GetZapperPayments turns tabs into invoice references,
 * getPaymentByReference fetches and parses each payment, and the loop saves it, adds any tip and
 * voucher, then may close the tab and its basket. Payment responses are kept as lines in a text
 * file per reference beside the executable: getPaymentByReference appends to it and
 * removePaymentFromFile trims it from the front. GetZapperQRCode builds an invoice whose reference
 * uses the same format the poller later looks up.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using Newtonsoft.Json.Linq;

using SBase;
using LanteLio;
using Zapper.QRCode;
using Zapper.Payments;

using System.Data.Odbc;
using System.Linq;

namespace BelraBex
{
    public class SuhZapperInterFace
    {
        /// <summary>
        /// Chooses how an ID becomes an invoice reference and which record is loaded for it: POS
        /// means a POS tab ID and the reference is the tab name, RES means a reservation ID and the
        /// reference is "RES_" plus the ID.
        /// </summary>
        private enum ReferenceType
        {
            POS = 1,
            RES = 2
        }

        /// <summary>
        /// One item to poll for; ID is a tab or reservation ID according to ReferenceType.
        /// </summary>
        private struct ZapperReference
        {
            public Int32 ID;
            public ReferenceType ReferenceType;
        }

        /// <summary>
        /// Holds one payment as parsed from the JSON response. A missing JSON field leaves an empty
        /// string, zero or -1, and an empty PaymentStatus means no usable response was found.
        /// </summary>
        private struct Payment
        {
            public Int32 PaymentID;
            public String MerchantOrderID;
            public DateTime PaymentDate;
            public String ZapperID;
            public Decimal PaidAmount;
            public Decimal InvoicedAmount;
            public Decimal TipAmount;
            public Decimal ZapperAmount;
            public Decimal MerchantAmount;
            public Decimal TotalVoucherAmount;
            public String CustomerFullName;
            public String CurrencyIso;
            public String PaymentStatus;
        }

        /// <summary>
        /// pSiteID goes both to the library setup and to the polling thread. The thread is a
        /// background thread at below-normal priority, so it does not keep the process alive on
        /// exit. With the default tab ID it polls every open tab and never returns.
        /// </summary>
        public SuhZapperInterFace(Int64 pSiteID)
        {
            Zapper.Setup.Initialize(SdlCache.ActiveVenue.ZapperMerchantID, pSiteID, SdlCache.ActiveVenue.ZapperKey, SdlCache.ActiveVenue.ZapperToken, SdlCache.ActiveVenue.ZapperCurrencyID, "");

            Thread vThread = new Thread(() =>
            {
                GetZapperPayments(pSiteID);
            });

            vThread.Priority = ThreadPriority.BelowNormal;
            vThread.IsBackground = true;
            vThread.Start();
        }

        /// <summary>
        /// With pPosTabID at or below zero the outer loop never ends and the method runs for as
        /// long as its thread does. With a positive tab ID it polls only that tab and returns after
        /// one cycle, giving the saved transaction or null when nothing was recorded. Errors inside
        /// a cycle are logged and the loop continues; only an error outside the loop is logged and
        /// rethrown.
        /// </summary>
        public static SdhTransaction GetZapperPayments(Int64 pSiteID, Int32 pPosTabID = -1)
        {
            SdhTransaction rPayment = null;

            try
            {
                new PaymentService().AutoConfirm = false;

                while(true)
                {
                    try
                    {
                        // Waits one minute before every poll, including the first, so a single-tab
                        // call takes at least that long to return.
                        Thread.Sleep(60000);//60000
                        List<ZapperReference> vRefs = getZapperReferences(pPosTabID);

                        if(!SdlCache.ListIsNullOrEmpty(vRefs))
                        {
                            foreach(ZapperReference vRef in vRefs)
                            {
                                // Reset per reference so a single-tab call returns null unless
                                // this reference produced a saved payment.
                                rPayment = null;

                                try
                                {
                                    String vReference = String.Empty;

                                    if(vRef.ReferenceType == ReferenceType.POS)
                                    {
                                        // Tab references use the tab name; a tab without a name is
                                        // skipped and nothing is fetched for it.
                                        vReference = SdhPosTab.GetName(vRef.ID);

                                        if(String.IsNullOrEmpty(vReference))
                                            continue;

                                        // Spaces become underscores to match the reference written
                                        // by GetZapperQRCode, so a tab named "Table 5" is looked
                                        // up as "Table_5".
                                        vReference = vReference.Replace(' ', '_');
                                    }
                                    else
                                        vReference = $"RES_{vRef.ID}";

                                    Payment vPayment = getPaymentByReference(vReference);

                                    // Only a payment in the Listening status is recorded. Any
                                    // other non-empty status drops the stored response, and an
                                    // empty status leaves the file as it is, so the reference is
                                    // tried again next minute.
                                    if (vPayment.PaymentStatus == Zapper.Common.Enums.ReceiptStatus.Listening.ToString())
                                    {
                                        // Keeps the same payment from being recorded twice: if an
                                        // uncancelled transaction already carries this ZapperID,
                                        // the stored response is dropped instead. Single quotes
                                        // are doubled so the ID fits inside the SQL string
                                        // literal.
                                        if(Utils.CountRows("SdTransactions", $" WHERE Cancel_TransactionID IS NULL AND ZapperID='{vPayment.ZapperID.Replace("'", "''")}'") <= 0)
                                        {
                                            SdhPosTab vPosTab = new SdhPosTab();
                                            SdhReservation vReservationForRooms = new SdhReservation();

                                            // The record must load for its reference type;
                                            // otherwise nothing is saved and the stored response
                                            // stays for a later cycle.
                                            if((vRef.ReferenceType == ReferenceType.POS && vPosTab.Load(vRef.ID)) || (vRef.ReferenceType == ReferenceType.RES && vReservationForRooms.Load(vRef.ID)))
                                            {
                                                rPayment = new SdhTransaction(Enums.TransactionTypes.Income);
                                                rPayment.PaymentTypeID = (Int32)Enums.PaymentTypes.Zapper;
                                                // Payments are stored as negative amounts, so a paid
                                                // amount of 150.00 becomes -150.00 and lowers the
                                                // sum that GetTabBalanceFromDatabase returns for the
                                                // tab.
                                                rPayment.Amount = (-1) * vPayment.PaidAmount;
                                                rPayment.DateCreated = vPayment.PaymentDate;
                                                rPayment.BankDate = vPayment.PaymentDate;
                                                rPayment.DateEffective = vPayment.PaymentDate;
                                                rPayment.IsPOSPrinted = true;

                                                if(vRef.ReferenceType == ReferenceType.POS)
                                                {
                                                    rPayment.PosTabID = vPosTab.PosTabID;
                                                    rPayment.AccountID = vPosTab.AccountID;
                                                    rPayment.ContactID = vPosTab.ContactID;

                                                    // The first room linked to the tab sets the
                                                    // reservation, but an external reservation ID above
                                                    // zero takes precedence because it is assigned
                                                    // second.
                                                    if(!SdlCache.ListIsNullOrEmpty(vPosTab.Rooms))
                                                        rPayment.ReservationID = vPosTab.Rooms[0];

                                                    if (vPosTab.ExternalReservationID > 0)
                                                        rPayment.ReservationID = vPosTab.ExternalReservationID;
                                                }
                                                else if(vRef.ReferenceType == ReferenceType.RES)
                                                {
                                                    // For a reservation the agent is the account. When
                                                    // there is an agent its main contact is used,
                                                    // otherwise the reservation's own contact.
                                                    rPayment.AccountID = vReservationForRooms.AgentID;

                                                    if(vReservationForRooms.AgentID > 0)
                                                    {
                                                        SdlContact vContact = SdlAccount.GetMainContact(vReservationForRooms.AgentID);
                                                        rPayment.ContactID = vContact.ContactID;
                                                    }
                                                    else
                                                        rPayment.ContactID = vReservationForRooms.ContactID;

                                                    rPayment.ReservationID = vRef.ID;
                                                }

                                                rPayment.ZapperID = vPayment.ZapperID;

                                                // The transaction is saved as a cash sale only when
                                                // it has neither an account nor a reservation. If
                                                // saving fails the reference is skipped and its
                                                // stored response kept, so the next cycle tries
                                                // again.
                                                if(!rPayment.SaveNew(rPayment.AccountID, rPayment.ReservationID, -1, rPayment.PaymentTypeID, rPayment.AccountID <= 0 && !(rPayment.ReservationID > 0), SdlCache.ActiveVenue.InterfaceUserID))
                                                    continue;

                                                // The gratuity and the voucher are added only after
                                                // the payment itself has saved, because both attach
                                                // to the saved transaction. AddGratuity changes the
                                                // object it is given, so it gets a shallow copy and
                                                // rPayment keeps the payment values.
                                                if(vPayment.TipAmount > 0)
                                                    SdhTransaction.AddGratuity((SdhTransaction)typeof(Object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(rPayment, null), vPayment.TipAmount);

                                                // A voucher is recorded as a separate expense row
                                                // built from the saved payment; its save result is
                                                // not checked here.
                                                if(vPayment.TotalVoucherAmount > 0)
                                                    addZapperVoucher(rPayment, vPayment.TotalVoucherAmount);

                                                // Removes the first stored line for this reference
                                                // once the payment is recorded, leaving any later
                                                // responses for the following cycles.
                                                removePaymentFromFile(vReference);

                                                if(vRef.ReferenceType == ReferenceType.POS)
                                                {
                                                    // The balance is cut, not rounded, to two decimals
                                                    // before it is compared with zero. For example,
                                                    // 0.004 gives 0.4, which truncates to 0, so the tab
                                                    // counts as settled; 0.01 stays 0.01 and the tab
                                                    // stays open. The basket is closed only when
                                                    // CloseTable saved the tab.
                                                    if(Math.Truncate(GetTabBalanceFromDatabase(vRef.ID) * 100) / 100 == 0 && CloseTable(ref vPosTab))
                                                        CloseBasket(vPayment);

                                                    // A docket is printed for the tab after every
                                                    // recorded POS payment, whether or not the tab was
                                                    // closed.
                                                    SdhPosTab.PosPrintDocket(out String vOutputFile, vPosTab, SdlCache.ActiveVenue.InterfaceUserID, pSiteID);

                                                    // A single-tab call returns as soon as its payment
                                                    // is recorded.
                                                    if (pPosTabID > 0)
                                                        return rPayment;
                                                }
                                            }
                                        }
                                        else
                                            removePaymentFromFile(vReference);
                                    }
                                    else if(!String.IsNullOrEmpty(vPayment.PaymentStatus))
                                        removePaymentFromFile(vReference);
                                }
                                catch(Exception ex)
                                {
                                    Utils.WriteLog(ex, Utils.LogType.Zapper);
                                }
                            }
                        }

                        if (pPosTabID > 0)
                            return rPayment;
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteLog(ex, Utils.LogType.Zapper);
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Zapper);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the voucher amount as its own refund expense row next to the payment and returns
        /// the result of SaveNew.
        /// </summary>
        private static Boolean addZapperVoucher(SdhTransaction pTran, Decimal pAmount)
        {
            // This is a shallow copy of the caller's rPayment, so rPayment keeps the payment
            // values. Setting TransactionID to -1 makes SaveNew write a second row rather than
            // update the payment.
            SdhTransaction vPayment = (SdhTransaction)typeof(Object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pTran, null);
            // The fields changed here turn the copied payment into an expense: no levy, payment
            // type or product, a refund expense type and a quantity of one.
            vPayment.TransactionType = Enums.TransactionTypes.Expense;
            vPayment.Comments = "Zapper Voucher";
            vPayment.TransactionID = -1;
            vPayment.LevyID = vPayment.PaymentTypeID = vPayment.ProductID = -1;
            vPayment.ExpenseTypeID = (Int32)Enums.ExpenseTypes.Refund;
            vPayment.AmountInclLevies = 0.0M;
            // The voucher amount is negated like the payment itself, so a voucher of 20 is saved
            // as -20.
            vPayment.Amount = (-1) * pAmount;
            vPayment.Quantity = 1;
            vPayment.DateEffective = DateTime.Now;
            // Tip_UserID takes the user of the payment row this voucher was copied from.
            vPayment.Tip_UserID = pTran.UserID;
            vPayment.IsPOSPrinted = true;

            List<Structs.TaxInfo> vTaxInfos = SdlCache.GetExpenseTaxInfos((Int32)Enums.ExpenseTypes.Refund);

            if(vTaxInfos != null)
            {
                // Only the first tax entry is used, and only when it is active; the i == 0 check
                // passes over every later entry.
                for(Int32 i = 0; i < vTaxInfos.Count; i++)
                {
                    if (i == 0 && vTaxInfos[i].mIsActive)
                    {
                        vPayment.Tax1ID = vTaxInfos[i].mTaxID;

                        // The tax is worked out on the negative voucher amount for today's date,
                        // and the long-stay flag from that calculation is stored on the row.
                        vPayment.Tax1 = SdlCache.CalculateTax(out Boolean vIsLongStay, vPayment.Amount, vTaxInfos[i].mTaxID, vPayment.ProductID, DateTime.Now.Date, false, vPayment.RateNameID);
                        vPayment.Tax1Perc = vTaxInfos[i].mPercentage;
                        vPayment.IsLongStay = vIsLongStay;
                    }
                }
            }

            return vPayment.SaveNew(vPayment.AccountID, vPayment.ReservationID, vPayment.ProductID, vPayment.PaymentTypeID, vPayment.IsCashSale, vPayment.UserID);
        }

        /// <summary>
        /// Builds the list of items to poll: the given tab when pPosTabID is positive, otherwise
        /// every open tab. Only POS references are produced here. On error it logs and returns
        /// whatever references were gathered so far, possibly none.
        /// </summary>
        private static List<ZapperReference> getZapperReferences(Int32 pPosTabID)
        {
            List<ZapperReference> rReferences = new List<ZapperReference>();

            try
            {
                List<Int32> vPostabIDs = (pPosTabID <= 0) ? SdhPosTab.GetOpenPostabIDs() : new List<Int32>() { pPosTabID };

                if(!SdlCache.ListIsNullOrEmpty(vPostabIDs))
                {
                    foreach(Int32 vPostabID in vPostabIDs)
                        rReferences.Add(new ZapperReference() { ID = vPostabID, ReferenceType = ReferenceType.POS });
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Zapper);
            }

            return rReferences;
        }

        /// <summary>
        /// Treats the reference's text file as a queue of stored responses and drops its first
        /// line. Reading stops at the first empty line, so nothing after a blank line is kept. When
        /// no line remains the file is deleted rather than left empty, and a missing file is left
        /// alone.
        /// </summary>
        private static void removePaymentFromFile(String reference)
        {
            try
            {
                // Uses the same path that getPaymentByReference writes to.
                String vFile = Application.StartupPath + "/" + reference + ".txt";

                if(File.Exists(vFile))
                {
                    List<String> vPayments = new List<String>();

                    using (StreamReader vReader = new StreamReader(vFile))
                    {
                        Boolean vIsFirstLine = true;
                        String vLine = vReader.ReadLine();

                        while(!String.IsNullOrEmpty(vLine))
                        {
                            if(!vIsFirstLine)
                                vPayments.Add(vLine);

                            vIsFirstLine = false;
                            vLine = vReader.ReadLine();
                        }
                    }

                    if(SdlCache.ListIsNullOrEmpty(vPayments))
                    {
                        File.Delete(vFile);
                        return;
                    }

                    // Rewrites the whole file, with append set to false, holding only the
                    // remaining lines.
                    using (StreamWriter vWriter = new StreamWriter(vFile, false))
                    {
                        for(Int32 i = 0; i < vPayments.Count; i++)
                            vWriter.WriteLine(vPayments[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Zapper);
            }
        }

        /// <summary>
        /// Sums the uncancelled transactions on the tab that belong to neither a reservation nor an
        /// account. A tag of zero or below, or any database error, gives 0, which GetZapperPayments
        /// reads as a settled tab.
        /// </summary>
        public static Decimal GetTabBalanceFromDatabase(Int32 pTag)
        {
            Decimal rTabBalance = 0.0M;

            try
            {
                if (pTag > 0)
                {
                    String vSQL = "SELECT SUM(Amount) FROM SdTransactions WHERE PosTabID=" + pTag.ToString() + " AND Cancel_TransactionID IS NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.AccountID IS NULL";

                    using (SqlConnection vConnection = Utils.newConnection())
                    {
                        using (SqlCommand vCommand = new SqlCommand(vSQL, vConnection))
                        {
                            vConnection.Open();

                            using (SqlDataReader vReader = vCommand.ExecuteReader())
                            {
                                if (vReader.Read())
                                    rTabBalance = Utils.SQLGetDecimal(vReader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Database);
                rTabBalance = 0.0M;
            }

            return rTabBalance;
        }

        /// <summary>
        /// Marks the tab closed by the interface user, releases any user holding it, and saves it;
        /// pIsDeleted also sets IsDeleted. Only when the first item of the save result reports
        /// success does it stamp the interface user as Originator_UserID on every uncancelled
        /// transaction of the tab. Returns whether the tab saved.
        /// </summary>
        public static Boolean CloseTable(ref SdhPosTab pPosTab, Boolean pIsDeleted = false)
        {
            Boolean rSaved = false;
            pPosTab.Closed_UserID = SdlCache.ActiveVenue.InterfaceUserID;
            pPosTab.Closed_Date = DateTime.Now;
            pPosTab.Closed = true;
            pPosTab.IsDeleted = pIsDeleted;
            pPosTab.HeldByUserID = -1;

            List<Object> vSaveResult = pPosTab.Save();

            if ((Boolean)vSaveResult[0])
            {
                String vSQL = @"UPDATE SdTransactions SET Originator_UserID=" + SdlCache.ActiveVenue.InterfaceUserID.ToString() + " WHERE PosTabID=" + pPosTab.PosTabID.ToString() + " AND Cancel_TransactionID IS NULL";

                using (SqlConnection vConnection = Utils.newConnection())
                {
                    using (SqlCommand vCommand = new SqlCommand(vSQL, vConnection))
                    {
                        vConnection.Open();
                        // A timeout of 0 lets the update run without a time limit.
                        vCommand.CommandTimeout = 0;
                        vCommand.ExecuteNonQuery();
                    }
                }

                rSaved = true;
            }

            return rSaved;
        }

        /// <summary>
        /// Posts the payment's MerchantOrderId with an OrderStatus of "Saved" to BasketClosed,
        /// using the configured host and its port when one is set.
        /// </summary>
        private static Boolean CloseBasket(Payment pPayment)
        {
            String vUrl = SdlCache.ActiveVenue.ZapperIP;

            if (SdlCache.ActiveVenue.ZapperPort > 0)
                vUrl = vUrl + ":" + SdlCache.ActiveVenue.ZapperPort.ToString();

            JObject vRequest = new JObject();
            vRequest["MerchantOrderId"] = pPayment.MerchantOrderID;
            vRequest["OrderStatus"] = "Saved";

            String vResponse = WebRequests.DoWebRequest(new WebRequests.RequestStruct() { Data = vRequest.ToString(), AuthorizeHeader = false, ContentType = "application/json", Method = "POST", LogType = Utils.LogType.Zapper, URL = "http://" + vUrl + "/BasketClosed" });
            return false;
        }

        /// <summary>
        /// Asks the endpoint for the payment made against an invoice reference. A JSON object
        /// response is appended to the reference's file and then parsed; otherwise the first stored
        /// line of the file is parsed instead. With neither a valid response nor a file, an empty
        /// payment is returned. Any error, including a bad PaymentDate, is logged and gives a
        /// payment with an empty PaymentStatus.
        /// </summary>
        private static Payment getPaymentByReference(String reference)
        {
            String vUrl = SdlCache.ActiveVenue.ZapperIP;

            if (SdlCache.ActiveVenue.ZapperPort > 0)
                vUrl = vUrl + ":" + SdlCache.ActiveVenue.ZapperPort.ToString();

            Payment rPayment = new Payment() { PaymentStatus = String.Empty };

            try
            {
                String response = WebRequests.DoWebRequest(new WebRequests.RequestStruct() { AuthorizeHeader = false, ContentType = "application/json", Method = "GET", LogType = Utils.LogType.Zapper, URL = "http://" + vUrl + "/v1/invoice/" + reference + "/payment" });
                String fileName = Application.StartupPath + "/" + reference + ".txt";

                // Only a body starting with "{" counts as a payment; anything else, such as an
                // empty body, falls back to the file.
                if(!String.IsNullOrEmpty(response) && response.StartsWith("{"))
                    using (StreamWriter vWriter = new StreamWriter(fileName, true))
                        vWriter.WriteLine(response);
                else if (File.Exists(fileName))
                    using (StreamReader vReader = new StreamReader(fileName))
                        response = vReader.ReadLine();
                else
                    return rPayment;

                if (!String.IsNullOrEmpty(response) && response.StartsWith("{"))
                {
                    JObject obj = JObject.Parse(response);
                    // Each missing field gets a default of -1, zero or an empty string instead of
                    // failing.
                    rPayment.PaymentID = obj["PaymentId"] == null ? -1 : (Int32)obj["PaymentId"];
                    rPayment.MerchantOrderID = obj["MerchantOrderId"] == null ? String.Empty : obj["MerchantOrderId"].ToString();

                    try
                    {
                        // A missing PaymentDate becomes the smallest SQL date value, so it can
                        // still be stored in a SQL datetime column.
                        rPayment.PaymentDate = (obj["PaymentDate"] != null) ? DateTime.Parse(obj["PaymentDate"].ToString()) : SqlDateTime.MinValue.Value;
                    }
                    catch (Exception ex)
                    {
                        // The raw date text is logged to the exception log before rethrowing, and
                        // the outer catch then turns the error into an empty payment.
                        Utils.WriteLog(new Exception("PaymentDate : " + obj["PaymentDate"].ToString(), ex), Utils.LogType.ZapperException);
                        throw ex;
                    }

                    rPayment.ZapperID = obj["ZapperId"] == null ? "" : obj["ZapperId"].ToString();
                    // Amounts are read with the "en" culture, so a value such as 12.50 keeps its
                    // decimal point whatever the machine's culture.
                    rPayment.PaidAmount = obj["PaidAmount"] == null ? 0 : Convert.ToDecimal(obj["PaidAmount"], CultureInfo.GetCultureInfo("en"));
                    rPayment.InvoicedAmount = obj["InvoicedAmount"] == null ? 0 : Convert.ToDecimal(obj["InvoicedAmount"], CultureInfo.GetCultureInfo("en"));
                    rPayment.TipAmount = obj["TipAmount"] == null ? 0 : Convert.ToDecimal(obj["TipAmount"], CultureInfo.GetCultureInfo("en"));
                    rPayment.ZapperAmount = obj["ZapperAmount"] == null ? 0 : Convert.ToDecimal(obj["ZapperAmount"], CultureInfo.GetCultureInfo("en"));
                    rPayment.MerchantAmount = obj["MerchantAmount"] == null ? 0 : Convert.ToDecimal(obj["MerchantAmount"], CultureInfo.GetCultureInfo("en"));
                    rPayment.TotalVoucherAmount = obj["TotalVoucherAmount"] == null ? 0 : Convert.ToDecimal(obj["TotalVoucherAmount"], CultureInfo.GetCultureInfo("en"));
                    rPayment.CustomerFullName = obj["CustomerFullName"] == null ? String.Empty : obj["CustomerFullName"].ToString();
                    rPayment.CurrencyIso = obj["CurrencyIso"] == null ? String.Empty : obj["CurrencyIso"].ToString();
                    rPayment.PaymentStatus = obj["PaymentStatus"] == null ? String.Empty : obj["PaymentStatus"].ToString();
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Zapper);
                return new Payment() { PaymentStatus = String.Empty };
            }

            return rPayment;
        }

        /// <summary>
        /// Releases what the Zapper library set up in the constructor.
        /// </summary>
        public static void StopListener()
        {
            Zapper.Setup.Uninitialize();
        }

        /// <summary>
        /// Lists every value of the library's currency enum as a combo item, with the name as its
        /// text and the numeric value as its ID.
        /// </summary>
        public static List<Structs.ComboStruct> getZapperCurrencies()
        {
            Zapper.QRCode.Enums.Currency[] vCurrencies = (Zapper.QRCode.Enums.Currency[])Enum.GetValues(typeof(Zapper.QRCode.Enums.Currency)).Cast<Zapper.QRCode.Enums.Currency>();
            List<Structs.ComboStruct> vComboCurrencies = new List<Structs.ComboStruct>();

            for(Int32 i = 0; i < vCurrencies.Length; i++)
                vComboCurrencies.Add(new Structs.ComboStruct() { Text = vCurrencies[i].ToString(), ID = (Int32)vCurrencies[i] });

            return vComboCurrencies;
        }

        /// <summary>
        /// Builds a Zapper invoice for the given lines and returns its QR code. It returns null
        /// when the balance due is zero or less, when the response or its base64Code is empty, or
        /// on any error. The order of calls matters: reset clears the site's invoice, each line is
        /// then posted, and the total is posted last and returns the code.
        /// </summary>
        public static Image GetZapperQRCode(List<SdhTransaction> pTrans, Decimal pBalDue, Int64 pSiteID)
        {
            Image rImage = null;

            if(pBalDue <= 0)
                return rImage;

            try
            {
                String vUrl = SdlCache.ActiveVenue.ZapperIP;

                if (SdlCache.ActiveVenue.ZapperPort > 0)
                    vUrl = vUrl + ":" + SdlCache.ActiveVenue.ZapperPort.ToString();

                String vResponse = WebRequests.DoWebRequest(new WebRequests.RequestStruct()
                {
                    AuthorizeHeader = false,
                    ContentType = "application/json",
                    Method = "POST",
                    LogType = Utils.LogType.Zapper,
                    URL = String.Format("http://{0}/v1/sites/{1}/invoice/reset", vUrl, pSiteID)
                });

                for (Int32 i = 0; i < pTrans.Count; i++)
                {
                    JObject vPayment = new JObject();
                    vPayment["itemName"] = pTrans[i].Comments;
                    vPayment["itemQuantity"] = pTrans[i].Quantity;
                    // Prices go as whole cents, rounded down. A unit price of 12.345 becomes 1234,
                    // and with a quantity of 3 the total is 3702.
                    vPayment["itemPrice"] = Convert.ToInt32(Math.Floor(pTrans[i].UnitPrice * 100));
                    vPayment["totalPrice"] = (Convert.ToInt32(Math.Floor(pTrans[i].UnitPrice * 100)) * pTrans[i].Quantity);

                    vResponse = WebRequests.DoWebRequest(new WebRequests.RequestStruct()
                    {
                        AuthorizeHeader = false,
                        ContentType = "application/json",
                        Method = "POST",
                        LogType = Utils.LogType.Zapper,
                        URL = String.Format("http://{0}/v1/sites/{1}/invoice/line", vUrl, pSiteID),
                        Data = SdlCache.ConvertJsonToString(vPayment)
                    });
                }

                // Unlike the line prices, the total is sent as the balance due itself, not in
                // cents.
                JObject vJPayment = new JObject();
                vJPayment["amount"] = pBalDue;

                // The reference comes from the first line: the tab name with spaces replaced by
                // underscores, or "RES_" plus the reservation ID, matching what GetZapperPayments
                // looks up. An empty list throws here, and the catch makes the method return null.
                if (pTrans[0].PosTabID > 0)
                    vJPayment["reference"] = SdhPosTab.GetName(pTrans[0].PosTabID).Replace(' ', '_');
                else
                    vJPayment["reference"] = $"RES_{pTrans[0].ReservationID}";

                vResponse = WebRequests.DoWebRequest(new WebRequests.RequestStruct()
                {
                    AuthorizeHeader = false,
                    ContentType = "application/json",
                    Method = "POST",
                    LogType = Utils.LogType.Zapper,
                    URL = String.Format("http://{0}/v1/sites/{1}/invoice/total", vUrl, pSiteID),
                    Data = SdlCache.ConvertJsonToString(vJPayment),
                    Accept = "application/json"
                });

                if (String.IsNullOrEmpty(vResponse))
                    return null;

                JObject vCode = JObject.Parse(vResponse);
                String vBase64 = vCode["base64Code"] == null ? "" : vCode["base64Code"].ToString();

                if (String.IsNullOrEmpty(vBase64))
                    return null;

                // base64Code is decoded to bytes and read as UTF-8 text, and that text becomes the
                // QR payload.
                Byte[] vCodeBytes = Convert.FromBase64String(vBase64);
                String vBase64String = Encoding.UTF8.GetString(vCodeBytes);

                var vBarcodeWriter = new ZXing.BarcodeWriter();
                vBarcodeWriter.Format = ZXing.BarcodeFormat.QR_CODE;
                // The QR image is drawn at 200 by 200 pixels.
                vBarcodeWriter.Options.Width = vBarcodeWriter.Options.Height = 200;
                rImage = vBarcodeWriter.Write(vBase64String);
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Zapper);
            }

            return rImage;
        }
    }
}
