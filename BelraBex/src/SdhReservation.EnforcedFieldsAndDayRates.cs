/*
 * Checks a reservation's venue-required fields, cancels and re-bills transactions when a
 * deposit-deducting booking is cancelled, and reads pax totals, contacts, conferences, open
 * bookings, free rooms and outstanding balances from the database. It also saves per-day rates and
 * regenerates the charges that follow from them. Most members are static: they build SQL text,
 * open a fresh connection from Utils.newConnection, read the rows, and usually log errors and
 * return a default. Venue settings and lookup lists come from SdlCache, so CheckEnforcedFields and
 * GetAvailableProducts need its active venue loaded. DoAutoMoveTempBookings relies on
 * getFirstAvailRoom, which embeds the @StartDate/@EndDate overlap test from AvailabilityString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SBase;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;

namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// Returns Result true unless a field the active venue marks as required is missing. The
        /// order of checks is: each contact's own fields and car registration, then the contact
        /// texts, the four reservation texts, reason, business source and voucher. CaptionText is
        /// never set here.
        /// </summary>
        public Structs.ResponseStruct CheckEnforcedFields()
        {
            // The result starts as a pass. Each failing check fills MessageText, sets Result false
            // and returns at once, so only the first missing field is ever reported.
            Structs.ResponseStruct result = new Structs.ResponseStruct();
            result.Result = true;
            result.CaptionText = string.Empty;
            result.MessageText = string.Empty;
            // Checked-out and active-out bookings skip every check and always pass.
            if((ReservationStatusID == (int)Enums.ReservationStatus.CheckedOut) || (ReservationStatusID == (int)Enums.ReservationStatus.ActiveOut)) { result.Result = true; return result; }
            // When the venue enforces the fields only at check-in, a booking whose status is below
            // checked-in passes without being checked.
            if((SdlCache.ActiveVenue.EnforceOnCheckIn) && (ReservationStatusID < (int)Enums.ReservationStatus.CheckedIn)) { result.Result = true; return result; }
            // The voucher field is trimmed in place as a side effect of running the checks.
            if(!string.IsNullOrEmpty(mVoucher)) { mVoucher = mVoucher.Trim(); }
            if(Contacts != null)
            {
                for(int i = 0; i < Contacts.Count; i++)
                {
                    SdlContact Contact = this.Contacts[i];
                    string errorMessage = "";
                    if(!Contact.CheckEnforcedFields(out errorMessage))
                    {
                        errorMessage = SdlResources.getValue(errorMessage);
                        result.MessageText = errorMessage;
                        result.Result = false;
                        return result;
                    }
                    // The car registration rule applies only to the contact whose ID equals the
                    // reservation's main ContactID, and only when that ID is positive. Other
                    // contacts may leave CarRegistration1 empty.
                    if((this.ContactID > 0) && (this.ContactID == this.Contacts[i].ContactID) && (SdlCache.ActiveVenue.EnforceCarReg1) && (string.IsNullOrEmpty(this.Contacts[i].CarRegistration1)))
                    {
                        // "strSelDisplay" is a resource format string with one placeholder. Here
                        // the placeholder is filled with the label "Car Reg No.", and the later
                        // checks fill it with the venue's field caption.
                        errorMessage = String.Format(SdlResources.getValue("strSelDisplay"), "Car Reg No.");
                        result.MessageText = errorMessage;
                        result.Result = false;
                        return result;
                    }
                }
            }
            // Every contact must have a positive ContactText1ID, so a single unset contact fails
            // the whole booking. An empty contact list passes, because Any returns false.
            if((SdlCache.ActiveVenue.EnforceContactText1) && (this.Contacts != null))
            {
                if(this.Contacts.Any(C => C.ContactText1ID <= 0))
                {
                    // The message names the field by the venue's configured caption ContactText1,
                    // not by a fixed label.
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisContacts"), SdlCache.ActiveVenue.ContactText1);
                    result.Result = false;
                    return result;
                }
            }
            if((SdlCache.ActiveVenue.EnforceContactText2) && (this.Contacts != null))
            {
                if(this.Contacts.Any(C => C.ContactText2ID <= 0))
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisContacts"), SdlCache.ActiveVenue.ContactText2);
                    result.Result = false;
                    return result;
                }
            }
            if(SdlCache.ActiveVenue.EnforceReservationText1)
            {
                // ReservationText1 is backed by the market category. The category counts as unset
                // when its ID is zero or below, or when the cached category with that ID is the "<
                // Unspecified >" placeholder entry.
                if((this.MarketCatID <= 0) || (SdlCache.MarketCategories.FirstOrDefault(M => M.MarketCategoryID == this.MarketCatID).Name == "< Unspecified >"))
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisplay"), SdlCache.ActiveVenue.ReservationText1);
                    result.Result = false;
                    return result;
                }
            }
            if(SdlCache.ActiveVenue.EnforceReservationText2)
            {
                // ReservationText2 is stored in UserText1, so a null or empty UserText1 fails this
                // rule.
                if(string.IsNullOrEmpty(this.UserText1))
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisplay"), SdlCache.ActiveVenue.ReservationText2);
                    result.Result = false;
                    return result;
                }
            }
            if(SdlCache.ActiveVenue.EnforceReservationText3)
            {
                // Here only a negative ID fails the range test. An ID of 0 gets past it and is
                // then judged by the name of the matching cached entry.
                if((this.ReservationText3ID < 0) || (SdlCache.ReservationText3s.FirstOrDefault(R => R.ReservationText3ID == this.ReservationText3ID).Name == "< Unspecified >"))
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisplay"), SdlCache.ActiveVenue.ReservationText3);
                    result.Result = false;
                    return result;
                }
            }
            if(SdlCache.ActiveVenue.EnforceReservationText4)
            {
                // ReservationText4 is stored in UserText3.
                if(string.IsNullOrEmpty(this.UserText3))
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisplay"), SdlCache.ActiveVenue.ReservationText4);
                    result.Result = false;
                    return result;
                }
            }
            if(SdlCache.ActiveVenue.EnforceReason)
            {
                // Only a negative reason ID counts as missing. Zero passes.
                if(this.ResReasonID < 0)
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisplay"), "Reason");
                    result.Result = false;
                    return result;
                }
            }
            if(SdlCache.ActiveVenue.EnforceBussinessSource)
            {
                // The business source is held in ReferalID. It must be positive and must not be
                // the "< Unspecified >" referral entry.
                if((this.ReferalID <= 0) || (SdlCache.Referals.FirstOrDefault(R => R.ReferalID == this.ReferalID).Name == "< Unspecified >"))
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisplay"), "Business Source");
                    result.Result = false;
                    return result;
                }
            }
            if(SdlCache.ActiveVenue.EnforceVoucherNumber)
            {
                if(string.IsNullOrEmpty(this.Voucher))
                {
                    result.MessageText = String.Format(SdlResources.getValue("strSelDisplay"), "Voucher No.");
                    result.Result = false;
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing and returns true unless GetCommDeducted reports commission deducted for the
        /// booking's other account and rate. Otherwise it cancels the reservation group's live
        /// transactions. When pReverseAll is false, it keeps some of them and posts the remaining
        /// account-side transactions as an invoice on OtherAccID. The return value is then the
        /// result of SaveInvoice.
        /// </summary>
        public static bool ProcessDeductDepositCancelation(SdhReservation pRes, string pReason, bool pProcessGuestPayment, bool pReverseAll, int pActiveUserID)
        {
            if(SdhAccountRates.GetCommDeducted(pRes.OtherAccID, pRes.RateNameID))
            {
                List<SdhTransaction> trans = SdhTransaction.GetResGroupTrans(pRes.ReservationID, false);
                if(trans != null)
                {
                    foreach(SdhTransaction t in trans)
                    {
                        // Transactions that already carry a cancel ID are skipped, so running this
                        // twice does not cancel anything a second time.
                        if(t.CancelTransactionID <= 0)
                        {
                            if(!pReverseAll)
                            {
                                // The transactions kept are: guest-side payments of type 12 with a
                                // negative amount, but only when pProcessGuestPayment is set; and
                                // account-side payments of type 12 with a positive amount or
                                // expense type 2 or 6. For example, AccountID 5, PaymentTypeID 12,
                                // Amount 100 is kept, while the same row with Amount -100 is
                                // cancelled.
                                if(((((t.AccountID <= 0) && (t.PaymentTypeID > 0) && (t.PaymentTypeID == 12)) && pProcessGuestPayment && (t.Amount < 0))) || ((((t.AccountID > 0) && (((t.PaymentTypeID > 0) && (t.PaymentTypeID == 12) && (t.Amount > 0)) || ((t.ExpenseTypeID > 0) && ((t.ExpenseTypeID == 2) || (t.ExpenseTypeID == 6)))))))) { continue; } // dont reverse last transactions: (Depo), (Merch), or (Min Reven)
                            }
                            // With pReverseAll true the filter above is bypassed, so every
                            // uncancelled transaction is cancelled and no invoice is produced.
                            t.CancelTransaction(pReason, pActiveUserID);
                        }
                    }
                }
                if(!pReverseAll)
                {
                    // Re-billing only happens when the booking has an other account to invoice.
                    if(pRes.OtherAccID > 0)
                    {
                        trans = SdhTransaction.GetResGroupTrans(pRes.ReservationID, false);
                        if(trans != null)
                        {
                            SdhInvoice inv = new SdhInvoice();
                            inv.Transactions = new List<SdhTransaction>();
                            foreach(SdhTransaction t in trans)
                            {
                                if(t.CancelTransactionID <= 0)
                                {
                                    if(t.AccountID > 0)
                                    {
                                        if(!((((t.AccountID <= 0) && (t.PaymentTypeID > 0) && (t.PaymentTypeID == 12)) && pProcessGuestPayment && (t.Amount < 0))))
                                        {
                                            // An account-side transaction goes on the invoice
                                            // unless it is a positive type-12 payment or has
                                            // expense type 2 or 6. These are the same kinds kept
                                            // from cancellation above.
                                            if((t.AccountID <= 0) || (((t.PaymentTypeID <= 0) || (t.PaymentTypeID != 12) || (t.Amount <= 0)) && ((t.ExpenseTypeID <= 0) || ((t.ExpenseTypeID != 2) && (t.ExpenseTypeID != 6)))))  // dont include (Depo), (Merch), or (Min Reven) when processing double entry.
                                            {
                                                inv.Transactions.Add(t);
                                            }
                                        }
                                    }
                                }
                            }
                            // The invoice is saved only when at least one transaction qualified.
                            // The error text from SaveInvoice is dropped, so callers see only its
                            // boolean.
                            if((inv.Transactions != null) && (inv.Transactions.Count > 0))
                            {
                                inv.AccountID = pRes.OtherAccID;
                                inv.Comments = "Folio " + pRes.ReservationID.ToString();
                                inv.ReservationID = pRes.ReservationID;
                                string error = string.Empty;
                                return inv.SaveInvoice(pActiveUserID, out error);
                            }
                        }
                    }
                }
            }
            // Reached when commission is not deducted, when everything was reversed, when there is
            // no other account, or when no transaction qualified for the invoice.
            return true;
        }

        /// <summary>
        /// Returns true when an open POS tab exists whose RoomName equals this reservation's ID and
        /// whose account is one of the booking's accounts. Failing that, it checks for an open tab
        /// held by any contact that has an account. Zero or negative IDs give false, as do
        /// exceptions, which are logged.
        /// </summary>
        public static bool ReservationHasInHouseTables(SdhReservation pRes)
        {
            try
            {
                if(pRes.ReservationID <= 0) { return false; }
                // RoomName on the tab is compared with the reservation number, not with a product
                // name. Only tabs charged to some account are counted.
                string sqlstr = " WHERE Closed=" + Utils.SQLBoolean(false) + " AND RoomName=" + pRes.ReservationID.ToString() + " AND AccountID IS NOT NULL ";
                string additional = string.Empty;
                // Builds an OR list of the booking's accounts. For example, OtherAccID 10, AgentID
                // 0 and AgentID2 7 give " AccountID=10 OR  AccountID=7". The separator is only
                // added when an earlier ID was set.
                if(pRes.OtherAccID > 0) { additional = " AccountID=" + pRes.OtherAccID.ToString(); }
                if(pRes.AgentID > 0)
                {
                    if(pRes.OtherAccID > 0) { additional += " OR "; }
                    additional += " AccountID=" + pRes.AgentID.ToString();
                }
                if(pRes.AgentID2 > 0)
                {
                    if(((pRes.OtherAccID > 0) || (pRes.AgentID > 0))) { additional += " OR "; }
                    additional += " AccountID=" + pRes.AgentID2.ToString();
                }
                // With no account IDs set, the first query matches any open tab for this
                // reservation that has a non-null account.
                if(!string.IsNullOrEmpty(additional)) { sqlstr += " AND (" + additional + ")"; }
                if(Utils.CountRows("SdPosTabs", sqlstr) > 0) { return true; }
                if((pRes.Contacts != null) && (pRes.Contacts.Count > 0))
                {
                    // Runs one query per contact and stops at the first open tab found. Contacts
                    // without an account, or with a zero ID, are skipped.
                    foreach(SdlContact C in pRes.Contacts)
                    {
                        if(C.HaveAccount && (C.ContactID > 0))
                        {
                            sqlstr = " WHERE Closed=" + Utils.SQLBoolean(false) + " AND ContactID=" + C.ContactID.ToString() + " AND RoomName=" + pRes.ReservationID.ToString();
                            if(Utils.CountRows("SdPosTabs", sqlstr) > 0) { return true; }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.AddActivity);
            }
            return false;
        }

        /// <summary>
        /// Sums adults and the three child counts over every reservation in the group, with no
        /// active or no-show filter. There is no try/catch, so database errors reach the caller.
        /// </summary>
        public static int GetGroupResPax(int pGroupReservationFolio)
        {
            int pax = 0;
            DataSet dsPaxTotal = new DataSet();
            using(SqlConnection conn = Utils.newConnection())
            {
                StringBuilder qry = new StringBuilder();
                // Unlike GroupReservationsAllHavePax, no ISNULL is applied. A row with any null
                // count adds to NULL, and SQL SUM then ignores that whole row.
                qry.Append("SELECT SUM(Adults + Child1 + Child2 + Child3) FROM SdReservations WHERE Group_ReservationID = " + pGroupReservationFolio.ToString());
                conn.Open();
                using(SqlCommand cmd = new SqlCommand(qry.ToString(), conn))
                {
                    using(SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dsPaxTotal);
                    }
                }
            }

            DataTable dtPaxTotal = new DataTable();
            if((dsPaxTotal != null) && (dsPaxTotal.Tables != null))
            {
                // Fill creates one table for the single SELECT, so the first table holds the sum.
                dtPaxTotal = dsPaxTotal.Tables[0];
            }
            if((dtPaxTotal.Rows != null) && (dtPaxTotal.Rows.Count > 0))
            {
                foreach(DataRow Row in dtPaxTotal.Rows)
                {
                    // SUM always returns one row. If no reservations match, that value is DBNull,
                    // and it is read as 0.
                    pax = (Row[0] == DBNull.Value) ? 0 : Convert.ToInt32(Row[0]);
                }
            }
            return pax;
        }

        /// <summary>
        /// Returns the main contact ID stored on the reservation, or 0 when the query returns no
        /// row.
        /// </summary>
        public static int GetReservationContactID(int pReservationID)
        {
            DataSet dsContactID = new DataSet();
            using(SqlConnection conn = Utils.newConnection())
            {
                StringBuilder qry = new StringBuilder();
                // Contact 1 is left out, so a reservation held on contact 1 gives 0.
                qry.Append("(SELECT ContactID FROM SdReservations WHERE ContactID <> 1 AND ReservationID = " + pReservationID.ToString() + ")");
                conn.Open();
                using(SqlCommand cmd = new SqlCommand(qry.ToString(), conn))
                {
                    using(SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dsContactID);
                    }
                }
            }

            DataTable dtContactID = new DataTable();
            if((dsContactID != null) && (dsContactID.Tables != null))
            {
                dtContactID = dsContactID.Tables[0];
            }
            // Only the first row's first column is read, and zero rows give 0.
            return (dtContactID.Rows.Count > 0) ? Convert.ToInt32(dtContactID.Rows[0][0]) : 0;
        }



        /// <summary>
        /// Goes through each reservation under this gropu number and
        /// checks if the Adults+Childs PAX fields add up to zero
        /// </summary>
        /// <param name="pGroupReservationFolio">This reservation has got to be a group id</param>
        public static bool GroupReservationsAllHavePax(int pGroupReservationFolio)
        {
            try
            {
                // ISNULL turns a missing count into 0, so one null column does not drop the row.
                // Only active, non-no-show group members are summed. The method returns true when
                // that total is above zero, so a single member with pax is enough.
                string query = "SELECT SUM( "
                                + "ISNULL(Adults, 0) + "
                                + "ISNULL(Child1, 0) + "
                                + "ISNULL(Child2, 0) + "
                                + "ISNULL(Child3, 0) ) "
                                + "FROM " + SdlCache.GetSharedTableName("SdReservations")
                                + " WHERE Group_ReservationID=" + pGroupReservationFolio.ToString()
                                + " AND SdReservations.IsActive=" + Utils.SQLBoolean(true)
                                + " AND SdReservations.NoShow=" + Utils.SQLBoolean(false);
                using(SqlConnection conn = Utils.newConnection())
                {
                    using(SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        conn.Open();
                        using(SqlDataReader Reader = cmd.ExecuteReader())
                        {
                            // SUM always yields one row, so the loop returns on its first read.
                            // Errors are logged, and false is returned.
                            if((Reader != null) && (Reader.HasRows))
                            {
                                while(Reader.Read())
                                {
                                    var total = Utils.SQLGetId(Reader, 0);
                                    return (total > 0);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DebugCrash);
            }
            return false;
        }

        /// <summary>
        /// Quickly check if this reservation contains package extras
        /// </summary>
        /// <param name="pResID">that pRes to check</param>
        /// <param name="pUseOriginal">Origianl or Undo</param>
        public static bool HasPackageExtras(int pResID, bool pUseOriginal)
        {
            // Counts transactions that are not cancelled, are tied to a package rate, and have a
            // product ID above 1000.
            string sqlstr = " WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.ProductID IS NOT NULL AND SdTransactions.ProductID > 1000";
            // With pUseOriginal, transactions moved away from this reservation through
            // TransferedFrom_ReservationID are counted as well as those still on it.
            if(pUseOriginal)
            {
                sqlstr += " AND (SdTransactions.TransferedFrom_ReservationID=" + pResID.ToString() + " OR SdTransactions.ReservationID=" + pResID.ToString() + ")";
            }
            else
            {
                sqlstr += " AND SdTransactions.ReservationID=" + pResID.ToString();
            }
            return (SBase.Utils.CountRows("SdTransactions", sqlstr) > 0);
        }

        /// <summary>
        /// Lists free products for the period. The counts returned by
        /// CountReservationsOnAllProducts are matched to SdlCache.Products by list index, and a
        /// count of 0 means free. Only active, visible products of 24-hour types are kept. They
        /// must be conference types when pConference is set and accommodation types otherwise, and
        /// they must belong to the active venue.
        /// </summary>
        public static List<Structs.AvailableProductsStruct> GetAvailableProducts(DateTime pDateArrival, DateTime pDateDeparture, string pStartTime, string pEndTime, int pIgnoreResID, bool pConference)
        {
            List<Structs.AvailableProductsStruct> products = new List<Structs.AvailableProductsStruct>();
            // pIgnoreResID is passed through so a booking's own reservation can be left out of the
            // counts, for example when its dates are being edited.
            List<int> counts = SdlCache.ActiveVenue.CountReservationsOnAllProducts(pDateArrival, pDateDeparture, pStartTime, pEndTime, pIgnoreResID);
            if(counts != null)
            {
                for(int i = 0; i < counts.Count; i++)
                {
                    if(i < SdlCache.Products.Count) // shouldnt need to check this...
                    {
                        SdhProduct prod = SdlCache.Products[i];
                        if((counts[i] == 0) && prod.IsActive && !prod.IsHidden)
                        {
                            SdhProductType type = SdlCache.ProductTypes.FirstOrDefault(pt => pt.ProductTypeID == prod.ProductTypeID);
                            // Products whose type is not marked Is24Hours are skipped, even when
                            // they are free.
                            if((type.ProductTypeID > 0) && (type.Is24Hours))
                            {
                                // Walks the cached types to find the product's type again, then
                                // applies the conference or accommodation filter to it. A wrong
                                // kind continues the loop, but no other entry has the same ID.
                                foreach(SdhProductType T in SdlCache.ProductTypes)
                                {
                                    if(T.ProductTypeID == prod.ProductTypeID)
                                    {
                                        if(pConference)
                                        {
                                            if(T.ProductTypeType != Enums.ProductTypeTypes.IsConference) { continue; }
                                        }
                                        else
                                        {
                                            if(T.ProductTypeType != Enums.ProductTypeTypes.IsAccommodation) { continue; }
                                        }
                                        // A matching type from another venue ends the search
                                        // without adding the product.
                                        if(T.VenueID != SdlCache.ActiveVenue.VenueID) { break; }
                                        // For example, with pConference false, a free, active,
                                        // visible room whose 24-hour accommodation type belongs to
                                        // the active venue is added with its type's ID and name.
                                        products.Add(new Structs.AvailableProductsStruct() { ProductID = prod.ProductID, ProductName = prod.Name, ProductDescription = prod.Description, ProductTypeID = T.ProductTypeID, ProductTypeName = T.Name });
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return products;
        }

        /// <summary>
        /// Returns the IDs of active reservations whose status is neither departed nor cancelled.
        /// IDs of zero or below are dropped. On an error it logs and returns whatever was read up
        /// to that point.
        /// </summary>
        public static List<int> GetOpenResers()
        {
            List<int> reservers = new List<int>();
            try
            {
                string qry = "SELECT ReservationID FROM " + SdlCache.GetSharedTableName("SdReservations")
                        + " WHERE ReservationStatusID <> " + ((int)Enums.ReservationStatus.Departed).ToString()
                        + " AND ReservationStatusID <> " + ((int)Enums.ReservationStatus.Cancelled).ToString()
                        + " AND SdReservations.IsActive=" + Utils.SQLBoolean(true);
                using(SqlConnection conn = Utils.newConnection())
                {
                    using(SqlCommand cmd = new SqlCommand(qry, conn))
                    {
                        conn.Open();
                        using(SqlDataReader Reader = cmd.ExecuteReader())
                        {
                            if((Reader != null) && (Reader.HasRows))
                            {
                                while(Reader.Read())
                                {
                                    int idx = Utils.SQLGetId(Reader, 0);
                                    if(idx > 0) { reservers.Add(idx); }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DebugCrash);
            }
            return reservers;
        }

        /// <summary>
        /// Lists active main conference bookings, meaning IsConference is set and IsConfRoom is
        /// not, that depart today or later. Arrival and departure are returned as text in "dd MMMM
        /// yyyy" form.
        /// </summary>
        public static List<Structs.ConfListStruct> GetActiveConferences()
        {
            List<Structs.ConfListStruct> confs = new List<Structs.ConfListStruct>();
            try
            {
                string qry = "SELECT ReservationID,GroupName,DateArrival,DateDepart FROM SdReservations"
                            + " WHERE IsConference=" + Utils.SQLBoolean(true)
                            + " AND IsConfRoom=" + Utils.SQLBoolean(false)
                            + " AND IsActive=" + Utils.SQLBoolean(true)
                            + " AND DateDepart>=@DateDepart";
                using(SqlConnection conn = Utils.newConnection())
                {
                    using(SqlCommand cmd = new SqlCommand(qry, conn))
                    {
                        // DateTime.Today carries a midnight time, so a conference departing at any
                        // time today still matches.
                        cmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = DateTime.Today;
                        conn.Open();
                        using(SqlDataReader Reader = cmd.ExecuteReader())
                        {
                            if((Reader != null) && (Reader.HasRows))
                            {
                                while(Reader.Read())
                                {
                                    Structs.ConfListStruct conf = new Structs.ConfListStruct();
                                    conf.ReservationID = Utils.SQLGetId(Reader, 0);
                                    conf.GroupName = Utils.SQLGetString(Reader, 1);
                                    conf.DateArrival = Utils.SQLGetDateTime(Reader, 2).ToString("dd MMMM yyyy");
                                    conf.DateDepart = Utils.SQLGetDateTime(Reader, 3).ToString("dd MMMM yyyy");
                                    confs.Add(conf);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DebugCrash);
            }
            return confs;
        }

        /// <summary>
        /// Save the pDayRates and code which date's affected by the changes
        /// reverse any necessary trans
        /// </summary>
        public static Structs.ResponseStruct DoResDayRates(int pReservationID, List<ReservationRates> pDayRates, string pActiveTerminalNo, int pActiveUserID)
        {
            // Result stays false unless the reservation is saved with the new day rates. ID always
            // carries the reservation number.
            Structs.ResponseStruct result = new Structs.ResponseStruct();
            result.ID = pReservationID;
            result.Result = false;
            result.CaptionText = string.Empty;
            result.MessageText = string.Empty;
            // The reservation is loaded from storage so its current day rates can be compared with
            // pDayRates before they are replaced.
            SdhReservation res = new SdhReservation(pReservationID);
            // A null pDayRates list leaves the result false, and nothing is logged or saved.
            if(pDayRates != null)
            {
                List<Structs.TransactionsReversalDetail> TransRevDetail = new List<Structs.TransactionsReversalDetail>();
                // With no stored day rates, every new rate is only logged as added. No day-rate
                // transactions are queued for cancellation.
                if(res.ReservationRates == null)
                {
                    foreach(ReservationRates RR in pDayRates)
                    {
                        SdlActivityLog.AddActivity("Day rate added for " + RR.Date.ToString("dd MMMM yyyy") + " - " + RR.RateName + " for " + RR.Adults.ToString() + " adults and " + ((RR.Child1 + RR.Child2 + RR.Child3).ToString()) + " children.", Enums.ActivityCategory.Reservation, pReservationID, pActiveUserID);
                    }
                } // End if(res.ReservationRates == null)
                else
                {
                    // Old and new rates are paired by calendar date. A new date with no old match,
                    // or an old date missing from the new list, queues no reversal and writes no
                    // log entry.
                    foreach(ReservationRates NewRR in pDayRates)
                    {
                        foreach(ReservationRates oldRR in res.ReservationRates)
                        {
                            if(NewRR.Date.Date == oldRR.Date.Date)
                            {
                                // Same rate, same custom rate, no RateChanged flag and identical
                                // pax means that date is unchanged.
                                if((NewRR.RateNameID == oldRR.RateNameID) && (NewRR.CustomRateID == oldRR.CustomRateID) && (!NewRR.RateChanged) && (NewRR.Adults == oldRR.Adults)
                                            && (NewRR.Child1 == oldRR.Child1) && (NewRR.Child2 == oldRR.Child2) && (NewRR.Child3 == oldRR.Child3)) { break; }
                                // A change of rate is tested before a change of pax, so a date
                                // where both changed is logged once as a rate change. Either case
                                // queues a cancellation of that date's day-rate transactions.
                                if((NewRR.RateNameID != oldRR.RateNameID) || (NewRR.CustomRateID != oldRR.CustomRateID) || (NewRR.RateChanged))
                                {
                                    TransRevDetail.Add(new Structs.TransactionsReversalDetail() { ReservationID = oldRR.ReservationID, Reason = "Day rates were changed.", Date = oldRR.Date });
                                    SdlActivityLog.AddActivity("Day rate changed from " + oldRR.RateName + " to " + NewRR.RateName + " for " + NewRR.Date.ToString("dd MMMM yyyy") + " for " + NewRR.Adults.ToString() + " adults and " + ((NewRR.Child1 + NewRR.Child2 + NewRR.Child3).ToString()) + " children.", Enums.ActivityCategory.Reservation, pReservationID, pActiveUserID);
                                    break;
                                }
                                else if((NewRR.Adults != oldRR.Adults)
                                            || (NewRR.Child1 != oldRR.Child1) || (NewRR.Child2 != oldRR.Child2) || (NewRR.Child3 != oldRR.Child3))
                                {
                                    TransRevDetail.Add(new Structs.TransactionsReversalDetail() { ReservationID = oldRR.ReservationID, Reason = "Day rates pax was changed.", Date = oldRR.Date });
                                    SdlActivityLog.AddActivity("Day rate pax was changed to " + NewRR.Adults.ToString() + " adults and " + ((NewRR.Child1 + NewRR.Child2 + NewRR.Child3).ToString()) + " children for " + NewRR.RateName + " for " + NewRR.Date.ToString("dd MMMM yyyy"), Enums.ActivityCategory.Reservation, pReservationID, pActiveUserID);
                                    break;
                                }
                            }
                        }
                    }
                }
                if(TransRevDetail.Count > 0)
                {
                    // Each queued date has its day-rate transactions cancelled before the new
                    // rates are saved.
                    foreach(Structs.TransactionsReversalDetail revDetail in TransRevDetail)
                    {
                        SdhTransaction.CancelDayRateTransactionsForDate(revDetail.ReservationID, revDetail.Date, revDetail.Reason, pActiveUserID);
                    }
                }
                else
                {
                    // With no reversals queued, accommodation is reversed through ReverseAccom
                    // only when the booking had no stored rates and new ones are supplied. The
                    // errors it reports are ignored.
                    if((res.ReservationRates == null) && (pDayRates.Count > 0))
                    {
                        List<string> errors = null;
                        SdhTransaction.ReverseAccom(res, out errors, "Per Day rates changed", pActiveUserID, true); // Nothing charged yet, so we are free to use the dayrates
                    }
                }
                // The new list replaces the old one wholesale. Dates missing from pDayRates are
                // therefore dropped from the reservation.
                res.ReservationRates = pDayRates;
                if(res.Save(pActiveUserID))
                {
                    result.Result = true;
                    // Charges are regenerated only when the venue's automation setting for this
                    // booking is not None.
                    if(SdlCache.ActiveVenue.AutomateTransactions(res) != Enums.AutomateTransConsts.None)
                    {
                        // A negative GroupReservationFolio marks a booking outside any group, so
                        // only it is charged. Otherwise the whole group is charged from its charge
                        // master, starting at this booking's arrival date.
                        if(res.GroupReservationFolio < 0)
                        {
                            SdhTransactionGenerate TransGen = new SdhTransactionGenerate(pActiveTerminalNo);
                            List<SdhTransaction> TransGenerated = TransGen.ChargeReservation(res, true, res.RateNameID, pActiveUserID, true, true);
                            // When a charge has an amount of zero, it means no rate was found for
                            // that date and room. These charges are gathered into one message that
                            // is shown to the user. They are not treated as a failure, so the
                            // result stays true. Complimentary reservations are left out of this check.
                            if(res.ResTypeID != (int)Enums.ReservationTypes.Complimentary)
                            {
                                if(TransGenerated != null)
                                {
                                    bool noRate = false;
                                    string ErrMessage = "No rate has been defined for the following:\n";
                                    for(int i = 0; i < TransGenerated.Count; i++)
                                    {
                                        if(TransGenerated[i].Amount == 0)
                                        {
                                            noRate = true;
                                            // Each zero-amount charge adds a line of the form
                                            // date, product name and product description to the
                                            // message.
                                            ErrMessage += "\n" + TransGenerated[i].DateEffective.ToString("dd MMMM yyyy") + " - " + SdhProducts.GetProductName(TransGenerated[i].ProductID) + " - " + SdhProducts.GetProductDescription(TransGenerated[i].ProductID);
                                        }
                                    }
                                    if(noRate)
                                    {
                                        result.MessageText = ErrMessage;
                                        result.CaptionText = "Rates";
                                    }
                                }
                            }
                        }
                        else
                        {
                            SdhTransactionGenerate TransGen = new SdhTransactionGenerate(pActiveTerminalNo);
                            TransGen.ChargeGroupReservations(res.GroupReservationFolio, res.ChargeMaster, pActiveUserID, res.DateArrival);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads temp-storage bookings arriving today or later, earliest first. Each is moved to
        /// the first free product of the same type, that product's accommodation is allocated, and
        /// the booking is saved out of temp storage. Bookings with no free product stay where they
        /// are.
        /// </summary>
        public static void DoAutoMoveTempBookings(int pActiveUserID)
        {
            try
            {
                SdhReservation result = new SdhReservation();
                // DATEADD and DATEDIFF from day 0 strip the time from GETDATE, so the cut-off is
                // today's midnight on the database server.
                List<SdhReservation> resos = result.Load("WHERE TempStorage =" + SBase.Utils.SQLBoolean(true) + " AND DateArrival >= DATEADD(dd, DATEDIFF(dd, 0, GETDATE()), 0) ORDER BY DateArrival ASC");
                if(!SdlCache.ListIsNullOrEmpty<SdhReservation>(resos))
                {
                    // Earlier arrivals are placed first. AvailabilityString ignores temp-storage
                    // rows, so a moved booking only blocks its new room for later searches once it
                    // is saved with IsTempStorage false.
                    for(int i = 0; i < resos.Count; i++)
                    {
                        SdhReservation res = resos[i];
                        int prodID = getFirstAvailRoom(SdlCache.getProductTypeID(res.ProductID), res.DateArrival, res.DateDeparture);
                        if(prodID > 0)
                        {
                            string oldProdName, newProdName;
                            // If the move fails, nothing else is done for that booking. An
                            // exception anywhere is logged and ends the run, so the remaining
                            // bookings are skipped.
                            if(SdhReservation.MoveReservationTo(ref res, prodID, true, out oldProdName, out newProdName, false, pActiveUserID))
                            {
                                SdhTransaction.AllocateAccommodation(res.ReservationID, prodID, pActiveUserID);
                                res.IsTempStorage = false;
                                res.Save(pActiveUserID);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DebugCrash);
            }
        }

        /// <summary>
        /// Returns the lowest ProductID of the given type that has no overlapping live reservation,
        /// or -1 when none is free. Errors are logged and then rethrown wrapped in a new exception.
        /// </summary>
        public static int getFirstAvailRoom(int pProductTypeID, DateTime pArrival, DateTime pDeparture)
        {
            int prodID = -1;
            try
            {
                // NOLOCK reads rows without waiting for locks, so uncommitted bookings can count
                // as occupying a room.
                string qry = "SELECT TOP 1 ProductID FROM SdlProducts (NOLOCK) WHERE ProductTypeID=" + pProductTypeID.ToString()
                        + " AND ProductID NOT IN (SELECT ProductID FROM SdReservations (NOLOCK) WHERE " + AvailabilityString() + ")";
                qry += " ORDER BY ProductID ASC";
                using(SqlConnection conn = Utils.newConnection())
                {
                    using(SqlCommand cmd = new SqlCommand(qry, conn))
                    {
                        // Only the date parts are compared. The strict tests in AvailabilityString
                        // let a booking that departs on the new arrival day leave the room free.
                        cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pArrival.Date;
                        cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pDeparture.Date;
                        conn.Open();
                        using(SqlDataReader Reader = cmd.ExecuteReader())
                        {
                            if(Reader.Read())
                            {
                                prodID = Utils.SQLGetId(Reader, 0);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DebugCrash);
                throw new Exception("SdlRoom : Error in Products table, could not get First Available Room...", ex);
            }
            return prodID;
        }

        public static string AvailabilityString()
        {
            return "DateDepart>@StartDate AND DateArrival<@EndDate AND IsActive=" + Utils.SQLBoolean(true) + " AND TempStorage=" + Utils.SQLBoolean(false) + " AND NoShow=" + Utils.SQLBoolean(false);
        }

        /// <summary>
        /// Reads reservations that overlap the period, counting both end days, optionally limited
        /// to one status (-1 means all). Each one's guest and company balances are computed, and
        /// only rows with a positive balance on either side are kept. Errors are logged, and the
        /// list as it stood is returned.
        /// </summary>
        public static List<Structs.OutstandingBalanceReportData> GetOutstandingBalanceReportData(DateTime pStartDate, DateTime pEndDate, int pReservationStatusID)
        {
            List<Structs.OutstandingBalanceReportData> reservers = new List<Structs.OutstandingBalanceReportData>();
            try
            {
                // The product column is built as "Name -  Description", the guest as "Firstname -
                // Lastname" from the first matching contact, and the company from the other
                // account's name.
                string qry = "SELECT ReservationID"
                            + ",(SELECT Name + ' -  ' + Description FROM SdlProducts WITH (NOLOCK) WHERE (ProductID = RES.ProductID))"
                            + ",DateArrival,DateDepart"
                            + ",(SELECT TOP (1) ISNULL(Firstname,'') + ' - ' + ISNULL(Lastname,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " WITH (NOLOCK) WHERE (ContactID = RES.ContactID))"
                            + ",(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WITH (NOLOCK) WHERE (AccountID = RES.Other_AccountID))"
                            + ",(CASE WHEN ((IsConference = " + Utils.SQLBoolean(true) + ") OR (IsConfRoom = " + Utils.SQLBoolean(true) + ")) THEN (select " + Utils.SQLBoolean(true) + ") ELSE (select " + Utils.SQLBoolean(false) + ") END)"
                            + ",(CASE WHEN (Group_ReservationID = NULL) THEN (select " + Utils.SQLBoolean(true) + ") ELSE (select " + Utils.SQLBoolean(false) + ") END)"
                            + " FROM SdReservations RES WITH (NOLOCK) WHERE DateArrival <= @DateDepart AND DateDepart >= @DateArrival";
                if(pReservationStatusID != -1)
                {
                    qry += " AND ReservationStatusID=" + pReservationStatusID.ToString();
                }
                using(SqlConnection conn = Utils.newConnection())
                {
                    using(SqlCommand cmd = new SqlCommand(qry, conn))
                    {
                        cmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pEndDate.Date;
                        cmd.CommandTimeout = 0; // 30s is too short for a year's worth of reservations, extend timeout to infinity!
                        conn.Open();
                        using(SqlDataReader Reader = cmd.ExecuteReader())
                        {
                            while(Reader.Read())
                            {
                                Structs.OutstandingBalanceReportData reservation = new Structs.OutstandingBalanceReportData();
                                reservation.ReservationID = Utils.SQLGetId(Reader, 0);
                                reservation.ProductName = Utils.SQLGetString(Reader, 1);
                                reservation.DateArrival = Utils.SQLGetDateTime(Reader, 2);
                                reservation.DateDepart = Utils.SQLGetDateTime(Reader, 3);
                                reservation.GuestName = Utils.SQLGetString(Reader, 4);
                                reservation.Company = Utils.SQLGetString(Reader, 5);
                                // A NULL flag column is read as false.
                                reservation.IsConference = ((!Reader.IsDBNull(6)) && (Convert.ToBoolean(Reader[6])));
                                reservation.IsGroup = ((!Reader.IsDBNull(7)) && (Convert.ToBoolean(Reader[7])));
                                reservers.Add(reservation);
                            }
                        }
                    }
                }
                if(!SdlCache.ListIsNullOrEmpty<Structs.OutstandingBalanceReportData>(reservers))
                {
                    for(int i = 0; i < reservers.Count; i++)
                    {
                        Structs.OutstandingBalanceReportData reservation = reservers[i];
                        // Conference bookings use the conference balance calculation. Other
                        // bookings pass their group flag to CalcReservationBalance.
                        if(reservers[i].IsConference)
                        {
                            SdhTransaction.CalcReservationBalanceOnConf(reservers[i].ReservationID
                                , ref reservation.BalanceGuest
                                , ref reservation.BalanceCompany
                                );
                        }
                        else
                        {
                            SdhTransaction.CalcReservationBalance(reservers[i].ReservationID
                                , ref reservation.BalanceGuest
                                , ref reservation.BalanceCompany
                                , reservers[i].IsGroup
                                );
                        }
                        // Rows where both balances are zero or negative are removed from the
                        // report.
                        if((reservation.BalanceGuest > 0) || (reservation.BalanceCompany > 0))
                        {
                            reservers[i] = reservation;
                        }
                        else
                        {
                            // After a removal, i is stepped back so the element that moved into
                            // index i is not skipped. For example, removing index 3 of 5 sets i to
                            // 2, the loop raises it to 3, and index 3 now holds the former index
                            // 4.
                            reservers.Remove(reservers[i]);
                            i--; // return to this on the start of this list, avoids index overflows
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DebugCrash);
            }
            return reservers;
        }

        /// <summary>
        /// Returns the name of the product booked on the reservation. It returns an empty string
        /// for a non-positive ID, for no match, or after a logged error.
        /// </summary>
        public static string GetRoomName(int pResID)
        {
            string result = string.Empty;
            if(pResID <= 0) { return result; }
            try
            {
                string qry = "SELECT SdlProducts.Name FROM SdlProducts WITH (NOLOCK) WHERE ProductID = (SELECT ProductID FROM SdReservations WITH (NOLOCK) WHERE ReservationID = " + pResID.ToString() + ")";
                using(SqlConnection conn = Utils.newConnection())
                {
                    using(SqlCommand cmd = new SqlCommand(qry, conn))
                    {
                        conn.Open();
                        using(SqlDataReader Reader = cmd.ExecuteReader())
                        {
                            if(Reader.Read())
                            {
                                result = Utils.SQLGetString(Reader, 0);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DebugCrash);
            }
            return result;
        }

    } // End public class SdhReservation
} // End namespace BelraBex
