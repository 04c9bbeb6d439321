/*
 * Reads and edits the billing and front-desk data of reservations in SQL Server. It covers which
 * contacts and accounts can be billed, which reservations are no-shows or due to check in or out,
 * and how conference reservations link to extra bill accounts. Most queries build their SQL text,
 * open their own connection from Utils.newConnection, map reader columns by position into Structs
 * records, and rethrow any failure wrapped in a new Exception with a short message. Only
 * RemoveContact and AddConfBillAccount use instance state: the contact list in mContacts and the
 * reservation ID in mReservationID. Bill-account records hold either an account or a contact, and
 * the remove methods choose AccountID first when it is above zero.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using SBase;
#pragma warning disable CS1591

namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// Removes every entry of mContacts whose ContactID matches and stores a newly built list
        /// in the field, without changing the old list object. A null field stays null. When the
        /// list holds just the one matching contact, contactList is never built, so the field
        /// becomes null rather than an empty list. An empty list, or a list where several entries
        /// all match, ends as an empty list instead. Duplicate IDs are all removed.
        /// </summary>
        public void RemoveContact(int contactID)
        {
            List<SdlContact> contactList = null;

            if (this.mContacts == null) return;

            // Example: [7] with contactID 7 skips this block and stores null; [7, 9] with
            // contactID 7 builds [9]; [9] with contactID 7 builds a new list holding 9.
            if (this.mContacts.Count != 1 || this.mContacts[0].ContactID != contactID)
            {
                contactList = new List<SdlContact>();

                // Entries keep their original order in the new list.
                for (int i = 0; i < this.mContacts.Count; i++)
                {
                    if (this.mContacts[i].ContactID != contactID)
                    {
                        contactList.Add(this.mContacts[i]);
                    }
                }
            }
            this.mContacts = contactList;
        }

        /// <summary>
        /// Lists who can be billed for a reservation. The list starts with each linked contact
        /// flagged HaveAccount, then the reservation's Agent, Other and Agent2 accounts, then the
        /// active venue's own account when it applies. Contact entries carry AccountID -1 and
        /// account entries carry ContactID -1, so each entry has exactly one usable ID. Each of the
        /// two queries opens its own connection. Any failure, including one from the venue count,
        /// is rethrown wrapped as "Could not load Bill Account". A reservation with no matching
        /// rows gives an empty list.
        /// </summary>
        public static List<Structs.BillAccount> GetBillingAccounts(int pReservationID)
        {
            List<Structs.BillAccount> paymentAccts = new List<Structs.BillAccount>();

            try
            {
                // Column 0 is the linked contact and column 1 is that contact's first and last
                // name joined by a space, which becomes DisplayText. Column 2 is the reservation's
                // main contact, used only for ordering.
                string strSQL = " SELECT RC.ContactID,(SELECT (C.Firstname + ' ' + C.Lastname) FROM SdContacts C WHERE C.ContactID=RC.ContactID),(SELECT R.ContactID FROM SdReservations R WHERE R.ReservationID=RC.ReservationID)  AS MainContactID FROM SxReservationContacts RC WHERE RC.HaveAccount=" + Utils.SQLBoolean(true) + " AND RC.ReservationID=" + pReservationID.ToString() + " ORDER BY MainContactID DESC";

                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(strSQL, conn))
                    {
                        conn.Open();

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            // An empty result leaves the list empty, and the method still goes on
                            // to the accounts query.
                            if (reader != null && reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // AccountID -1 marks this entry as a contact rather than an
                                    // account.
                                    paymentAccts.Add(new Structs.BillAccount()
                                    {
                                        AccountID = -1,
                                        ContactID = Utils.SQLGetId(reader, 0),
                                        DisplayText = Utils.SQLGetString(reader, 1)
                                    });
                                }
                            }
                        }
                    }
                }

                // Reads the single reservation row. Column 7 is IsActive, and each account ID in
                // columns 1, 3 and 5 is followed by that account's name in the next column.
                strSQL = "SELECT R.ContactID,R.Other_AccountID,(SELECT A.[Name] FROM SdAccounts A WHERE A.AccountID=R.Other_AccountID),R.Agent_AccountID,(SELECT A.[Name] FROM SdAccounts A WHERE A.AccountID=R.Agent_AccountID),R.Agent2_AccountID,(SELECT A.[Name] FROM SdAccounts A WHERE A.AccountID=R.Agent2_AccountID),R.IsActive FROM SdReservations R WHERE R.ReservationID=" + pReservationID.ToString();

                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(strSQL, conn))
                    {
                        conn.Open();

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            // Only the first row is read. When the reservation does not exist, no
                            // account entry and no venue entry is added.
                            if (reader != null && reader.HasRows == true && reader.Read() == true)
                            {
                                int intOther_AccountID = Utils.SQLGetId(reader, 1);
                                int intAgent_AccountID = Utils.SQLGetId(reader, 3);
                                int intAgent2_AccountID = Utils.SQLGetId(reader, 5);

                                // Entries are added in the order Agent, Other, Agent2, and an
                                // account equal to one already added is skipped. Example: Other 5,
                                // Agent 5, Agent2 9 gives an Agent entry for 5 and an Agent2 entry
                                // for 9. IDs of zero or below add nothing.
                                if (intAgent_AccountID > 0)
                                {
                                    paymentAccts.Add(new Structs.BillAccount()
                                    {
                                        ContactID = -1,
                                        AccountID = intAgent_AccountID,
                                        DisplayText = Utils.SQLGetString(reader, 4)
                                    });
                                }
                                if ((intOther_AccountID > 0) && (intOther_AccountID != intAgent_AccountID))
                                {
                                    paymentAccts.Add(new Structs.BillAccount()
                                    {
                                        ContactID = -1,
                                        AccountID = intOther_AccountID,
                                        DisplayText = Utils.SQLGetString(reader, 2)
                                    });
                                }
                                if ((intAgent2_AccountID > 0) && (intAgent2_AccountID != intOther_AccountID) && (intAgent2_AccountID != intAgent_AccountID))
                                {
                                    paymentAccts.Add(new Structs.BillAccount()
                                    {
                                        ContactID = -1,
                                        AccountID = intAgent2_AccountID,
                                        DisplayText = Utils.SQLGetString(reader, 6)
                                    });
                                }

                                // The venue account is offered only for an active reservation that
                                // already has at least one uncancelled transaction posted to
                                // SdlCache.ActiveVenue.AccountID. Its DisplayText is the venue
                                // name taken from the cache, not read from SdAccounts.
                                if (Utils.SQLGetBoolean(reader, 7) == true)
                                {
                                    // CountRows receives the table name and a WHERE clause with
                                    // the venue account and reservation IDs written into the text.
                                    if ((Utils.CountRows("SdTransactions", " WHERE Cancel_TransactionID IS NULL AND AccountID=" + SdlCache.ActiveVenue.AccountID.ToString() + " AND ReservationID =" + pReservationID.ToString()) > 0))
                                    {
                                        paymentAccts.Add(new Structs.BillAccount()
                                        {
                                            ContactID = -1,
                                            AccountID = SdlCache.ActiveVenue.AccountID,
                                            DisplayText = SdlCache.ActiveVenue.Name
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Could not load Bill Account", exc);
            }

            return paymentAccts;
        }

        /// <summary>
        /// Lists active reservations marked NoShow, each with its room text, main contact name,
        /// status and money totals. pByArrivalDate limits the list to arrivals on or after
        /// pArrivalDate; otherwise pArrivalDate is not used. pByBalance drops reservations whose
        /// balance is exactly zero. The totals come from subqueries in one SQL statement, while
        /// room text and status come from per-row lookups through SdhProducts and SdlCache.
        /// Failures are rethrown wrapped as "Could not load No Shows".
        /// </summary>
        public static List<Structs.NoShowReservations> NoShowsReservations(bool pByArrivalDate, bool pByBalance, DateTime pArrivalDate)
        {
            int intReservationID = -1;
            int intProductID = -1;
            int intReservationStatusID = -1;
            decimal decBalance = decimal.Zero;

            string strSQL = "";
            List<Structs.NoShowReservations> listNoShowReservations = new List<Structs.NoShowReservations>();
            
            try
            {
                // Reader columns are 0 ReservationID, 1 ProductID, 2 main contact first and last
                // name, 3 GroupName, 4 arrival, 5 departure and 6 status ID. The subqueries below
                // add 7 charges, 8 expenses, 9 payments and 10 balance, and the reading loop
                // depends on these positions. The contacts table name comes from
                // SdlCache.GetSharedTableName.
                strSQL = "SELECT SdReservations.ReservationID,SdReservations.ProductID," + SdlCache.GetSharedTableName("SdContacts") + ".Firstname + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname,SdReservations.GroupName,SdReservations.DateArrival,SdReservations.DateDepart,ReservationStatusID";
                // Charges are uncancelled transactions on a product or a levy. ISNULL makes a
                // reservation without such transactions read as 0 rather than NULL.
                strSQL += ",(SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL))";  //Charges
                // Expenses are uncancelled transactions that carry an ExpenseTypeID.
                strSQL += ",(SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL)";

                //Include Allocated Invoices to Folio Payment
                string strAllocatedFolioPayment = "SELECT ISNULL(SUM(SxInvoiceTransaction.Amount), 0) FROM SxInvoiceTransaction INNER JOIN " +
                    "SdInvoices ON SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID INNER JOIN " +
                    "SdTransactions ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +
                    "WHERE (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.ReservationID IS NOT NULL) " +
                    "AND (SdInvoices.ReservationID = SdReservations.ReservationID) AND (SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ") " +
                    "AND (SdTransactions.Cancel_TransactionID IS NULL) " +
                    "AND (SdTransactions.PaymentTypeID IS NOT NULL) AND (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ") " +
                    "AND (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.ReservationID IS NOT NULL) " +
                    "AND (SdInvoices.ReservationID = SdReservations.ReservationID) AND (SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ") " +
                    "OR (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.ReservationID IS NOT NULL) " +
                    "AND (SdInvoices.ReservationID = SdReservations.ReservationID) AND (SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ") " +
                    "AND (SdTransactions.Cancel_TransactionID IS NULL) " +
                    "AND (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ") " +
                    "AND (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.AccountID IS NOT NULL) AND (SdInvoices.ReservationID IS NOT NULL) " +
                    "AND (SdInvoices.ReservationID = SdReservations.ReservationID) AND (SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ") " +
                    "AND (SdTransactions.ExpenseTypeID IS NOT NULL)";

                // Payments are uncancelled transactions that carry a PaymentTypeID. This text is
                // used twice: as column 9 and inside the balance.
                string strFolioPayment = "(SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL )";

                strSQL = strSQL + "," + strFolioPayment;  //Payments

                // Balance adds three sums: uncancelled transactions with no PaymentTypeID, the
                // payments of column 9, and the allocated invoice payments. In that last subquery
                // AND binds tighter than OR. It therefore sums SxInvoiceTransaction amounts that
                // are allocated, marked as payment and not cancelled, on an uncancelled invoice
                // that has an account and belongs to this reservation, whose uncancelled
                // transaction has either a PaymentTypeID or an ExpenseTypeID. Example: a
                // non-payment sum of 500 and a payment sum of -500 with no allocations give 0.
                string strBalance = "((SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE SdTransactions.ReservationID=SdReservations.ReservationID  AND SdTransactions.PaymentTypeID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL) + " +
                    "(" + strFolioPayment + ") + (" + strAllocatedFolioPayment + "))";

                strSQL = strSQL + "," + strBalance;  //Balance

                // Only reservations with NoShow and IsActive set are listed. The inner join drops
                // a reservation whose main contact has no row in the contacts table.
                strSQL = strSQL + " FROM SdReservations INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " ON SdReservations.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID WHERE NoShow=" + Utils.SQLBoolean(true) + " AND SdReservations.IsActive=" + Utils.SQLBoolean(true);
                // The arrival filter is always part of the SQL; only the parameter value changes
                // with pByArrivalDate.
                strSQL = strSQL + " AND SdReservations.DateArrival>=@DateArrival";

                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(strSQL, conn))
                    {
                        if (pByArrivalDate == true)
                        {
                            // This is the only place pArrivalDate is used.
                            command.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pArrivalDate;
                        }
                        else
                        {
                            // Without date filtering the parameter is the smallest value a SQL
                            // Server datetime can hold, so no non-null arrival date is excluded. A
                            // NULL DateArrival still fails the >= test.
                            command.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                        }

                        conn.Open();

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Structs.NoShowReservations noShowReservations = new Structs.NoShowReservations();

                                // Balance is read before the other columns so that a zero-balance
                                // row can be skipped when pByBalance is set. With pByBalance false
                                // every row is kept.
                                decBalance = Utils.SQLGetDecimal(reader, 10);
                                if ((pByBalance == false) || (decBalance != 0))
                                {
                                    intReservationID = Utils.SQLGetId(reader, 0);
                                    intProductID = Utils.SQLGetId(reader, 1);
                                    noShowReservations.ReservationID = intReservationID;
                                    // Room text is the product name and description joined by " -
                                    // ", looked up per row from the product ID.
                                    noShowReservations.Room = SdhProducts.GetProductName(intProductID) + " - " + SdhProducts.GetProductDescription(intProductID);
                                    noShowReservations.Name = Utils.SQLGetString(reader, 2);
                                    noShowReservations.GroupName = Utils.SQLGetString(reader, 3);
                                    noShowReservations.Arrival = Utils.SQLGetDateTime(reader, 4);
                                    noShowReservations.Departure = Utils.SQLGetDateTime(reader, 5);
                                    intReservationStatusID = Utils.SQLGetId(reader, 6);
                                    noShowReservations.ReservationStatusID = intReservationStatusID;
                                    // The status text is the Description of the cached status
                                    // record for this ID.
                                    noShowReservations.Status = SdlCache.GetReservationStatus(intReservationStatusID).Description;
                                    noShowReservations.Charges = Utils.SQLGetDecimal(reader, 7);
                                    noShowReservations.Expenses = Utils.SQLGetDecimal(reader, 8);
                                    noShowReservations.Payments = Utils.SQLGetDecimal(reader, 9);
                                    noShowReservations.Balance = decBalance;
                                    listNoShowReservations.Add(noShowReservations);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Could not load No Shows", exc);
            }

            return listNoShowReservations;
        }

        /// <summary>
        /// Lists active, non-no-show reservations arriving on pArrivalDate that are not yet checked
        /// in, checked out or cancelled. With pCheckAllGuests the join runs through
        /// SxReservationContacts and gives one entry per linked contact, so a reservation with
        /// three guests appears three times. Otherwise only the reservation's main contact is
        /// joined and each reservation appears once. Failures are rethrown wrapped as "Could not
        /// load reservations".
        /// </summary>
        public static List<Structs.ReadyForCheckInReservations> loadReadyForCheckInReservations(DateTime pArrivalDate, bool pCheckAllGuests)
        {
            string strSQL = "";
            List<Structs.ReadyForCheckInReservations> listReadyForCheckInReservations = new List<Structs.ReadyForCheckInReservations>();

            try
            {
                strSQL = "SELECT A.ReservationID,A.ProductID,C.ContactID,C.Firstname,C.Lastname,A.Remarks,A.GroupName,A.DateArrival,A.DateDepart FROM SdReservations A";

                if (pCheckAllGuests == true)
                {
                    strSQL = strSQL + " INNER JOIN SxReservationContacts X ON A.ReservationID = X.ReservationID INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C ON X.ContactID = C.ContactID";
                }
                else
                {
                    strSQL = strSQL + " INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C ON A.ContactID=C.ContactID";
                }

                // DateArrival is compared with = on a datetime, so pArrivalDate must match the
                // stored value including its time part. The excluded status IDs are written into
                // the SQL text from the enum values.
                strSQL = strSQL + " WHERE A.DateArrival=@DateArrival AND A.ReservationStatusID<>" + ((int)Enums.ReservationStatus.CheckedIn).ToString() + " AND A.ReservationStatusID<>" + ((int)Enums.ReservationStatus.CheckedOut).ToString() + " AND A.ReservationStatusID<>" + ((int)Enums.ReservationStatus.Cancel_Deleted).ToString() + " AND A.NoShow=" + Utils.SQLBoolean(false) + " AND A.IsActive=" + Utils.SQLBoolean(true);

                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(strSQL, conn))
                    {
                        // Only the arrival date is passed as a parameter; every other filter value
                        // is already in the SQL text.
                        command.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pArrivalDate;

                        conn.Open();

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            // Columns are 0 reservation, 1 product, 2 contact, 3 first name, 4
                            // last name, 5 remarks, 6 group, 7 arrival and 8 departure. The room
                            // text is built from the product in the same way as for no-shows.
                            while (reader.Read())
                            {
                                Structs.ReadyForCheckInReservations tmpReadyForCheckInReservations = new Structs.ReadyForCheckInReservations();
                                tmpReadyForCheckInReservations.ReservationID = Utils.SQLGetId(reader, 0);
                                tmpReadyForCheckInReservations.ProductID = Utils.SQLGetId(reader, 1);
                                tmpReadyForCheckInReservations.ContactID = Utils.SQLGetId(reader, 2);
                                tmpReadyForCheckInReservations.RoomName = SdhProducts.GetProductName(tmpReadyForCheckInReservations.ProductID) + " - " + SdhProducts.GetProductDescription(tmpReadyForCheckInReservations.ProductID);
                                tmpReadyForCheckInReservations.FirstName = Utils.SQLGetString(reader, 3);
                                tmpReadyForCheckInReservations.LastName = Utils.SQLGetString(reader, 4);
                                tmpReadyForCheckInReservations.Remarks = Utils.SQLGetString(reader, 5);
                                tmpReadyForCheckInReservations.GroupName = Utils.SQLGetString(reader, 6);
                                tmpReadyForCheckInReservations.ArrivalDate = Utils.SQLGetDateTime(reader, 7);
                                tmpReadyForCheckInReservations.DepartureDate = Utils.SQLGetDateTime(reader, 8);
                                listReadyForCheckInReservations.Add(tmpReadyForCheckInReservations);
                            }
                        }
                    }
                }

                return listReadyForCheckInReservations;
            }
            catch (Exception exc)
            {
                throw new Exception("Could not load reservations", exc);
            }
        }

        /// <summary>
        /// Lists the bills to settle for reservations departing on pDepartureDate that are not
        /// checked out, exported or cancelled, leaving out reservations flagged IsConfRoom. The
        /// query returns one row per linked contact: for a non-conference reservation only contacts
        /// flagged HaveAccount, for a conference reservation every linked contact. The first row of
        /// a reservation expands into entries for its distinct accounts, plus, for conference
        /// reservations, one entry per link in SxReservationBillAccounts. Each further row of the
        /// same reservation adds one entry for that row's contact. Failures are rethrown wrapped as
        /// "Could not find reservations".
        /// </summary>
        public static List<Structs.ReadyForCheckOutReservations> loadReadyForCheckOutReservations(DateTime pDepartureDate)
        {
            string strSQL = "";
            int int_ReservationID;
            bool IsConference;
            string strRoom, strGuestName;

            // Holds the reservation IDs already expanded, so the account entries of a reservation
            // are built only from its first row.
            List<int> selectedRes = new List<int>();
            List<Structs.ReadyForCheckOutReservations> listReadyForCheckOutReservations = new List<Structs.ReadyForCheckOutReservations>();

            try
            {
                // Columns are 0 reservation, 1 IsConference, 2 and 3 product name and description,
                // 4 arrival, 5 departure, 6 the row's contact, 7 to 9 the Other, Agent and Agent2
                // account IDs, 10 group name, and 11 and 12 the row contact's first and last name.
                // Then come uncancelled transaction sums: 13 for the row contact with no account,
                // and 14, 15 and 16 for Other, Agent and Agent2. These SUMs have no ISNULL, so
                // they are NULL when no transaction matches.
                strSQL = "SELECT SdReservations.ReservationID,SdReservations.IsConference,SdlProducts.Name,SdlProducts.Description,SdReservations.DateArrival,SdReservations.DateDepart,SxReservationContacts.ContactID,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.Agent2_AccountID,SdReservations.GroupName,(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID),(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID),(SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID=SdReservations.ReservationID AND SdTransactions.AccountID IS NULL AND SdTransactions.ContactID=SxReservationContacts.ContactID AND SdTransactions.Cancel_TransactionID IS NULL),(SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID=SdReservations.ReservationID AND SdTransactions.AccountID=SdReservations.Other_AccountID AND SdTransactions.Cancel_TransactionID IS NULL),(SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID=SdReservations.ReservationID AND SdTransactions.AccountID=SdReservations.Agent_AccountID AND SdTransactions.Cancel_TransactionID IS NULL),(SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID=SdReservations.ReservationID AND SdTransactions.AccountID=SdReservations.Agent2_AccountID AND SdTransactions.Cancel_TransactionID IS NULL) ";
                // The full outer join keeps reservations with no matching product. Product rows
                // with no reservation have NULL reservation columns and fail the WHERE tests
                // below. The inner join drops a reservation with no linked contacts.
                strSQL = strSQL + "FROM SdReservations INNER JOIN SxReservationContacts ON SxReservationContacts.ReservationID=SdReservations.ReservationID FULL OUTER JOIN SdlProducts ON SdlProducts.ProductID=SdReservations.ProductID ";

                // DateDepart is compared with = on a datetime, so the time part must match as
                // well.
                strSQL = strSQL + "WHERE SdReservations.IsActive=" + Utils.SQLBoolean(true) + " AND SdReservations.IsConfRoom=" + Utils.SQLBoolean(false) + " AND (SdReservations.IsConference=" + Utils.SQLBoolean(true) + " OR (SdReservations.IsConference=" + Utils.SQLBoolean(false) + " AND SxReservationContacts.HaveAccount=" + Utils.SQLBoolean(true) + ")) AND SdReservations.DateDepart=@DateDepart AND SdReservations.ReservationStatusID<>" + ((int)Enums.ReservationStatus.CheckedOut).ToString() + " AND SdReservations.ReservationStatusID<>" + ((int)Enums.ReservationStatus.Export).ToString() + " AND SdReservations.ReservationStatusID<>" + ((int)Enums.ReservationStatus.Cancel_Deleted).ToString();

                using (SqlConnection cnn = Utils.newConnection())
                {
                    using (SqlCommand cmdCommand = new SqlCommand(strSQL, cnn))
                    {
                        cmdCommand.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pDepartureDate;

                        cnn.Open();

                        using (SqlDataReader reader = cmdCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A new entry is started for each row. On the first row of a
                                // reservation it is filled, added and refilled once per further
                                // account or link, and its last filling is added at the end of the
                                // loop body.
                                Structs.ReadyForCheckOutReservations tmpRFCOR = new Structs.ReadyForCheckOutReservations();

                                int_ReservationID = Utils.SQLGetId(reader, 0);
                                IsConference = Utils.SQLGetBoolean(reader, 1);
                                // Room is the product name and description, each trimmed, joined
                                // by " - ".
                                strRoom = Utils.SQLGetString(reader, 2).Trim() + " - " + Utils.SQLGetString(reader, 3).Trim();
                                DateTime ArrivalDate = Utils.SQLGetDateTime(reader, 4);
                                DateTime DepartureDate = Utils.SQLGetDateTime(reader, 5);
                                strGuestName = Utils.SQLGetString(reader, 10).Trim(); //used to get group name

                                decimal SubAccountBalance = Utils.SQLGetDecimal(reader, 13);
                                decimal decOtherBalance = Utils.SQLGetDecimal(reader, 14);
                                decimal decAgentBalance = Utils.SQLGetDecimal(reader, 15);
                                decimal decAgent2Balance = Utils.SQLGetDecimal(reader, 16);

                                // This is the first row seen for this reservation, so its account
                                // entries are built here.
                                if (selectedRes.Contains(int_ReservationID) == false)
                                {
                                    selectedRes.Add(int_ReservationID);

                                    // For a conference, the first entry is the Other account with
                                    // the column 14 balance when Other is set. Otherwise it is the
                                    // row's contact, named "first - last", with the column 13
                                    // balance. Room is the fixed text "Conference" and Group is
                                    // empty.
                                    if (IsConference == true)
                                    {
                                        // An entry named after the account still keeps the row's
                                        // contact as its ContactID.
                                        int intOtherID = Utils.SQLGetId(reader, 7);
                                        if (intOtherID > 0)
                                        {
                                            tmpRFCOR.ReservationID = int_ReservationID;
                                            tmpRFCOR.ContactID = Utils.SQLGetId(reader, 6);
                                            tmpRFCOR.Room = "Conference";
                                            tmpRFCOR.Name = SdlAccount.GetName(Utils.SQLGetId(reader, 7));
                                            tmpRFCOR.Group = "";
                                            tmpRFCOR.ArrivalDate = ArrivalDate;
                                            tmpRFCOR.DepartureDate = DepartureDate;
                                            tmpRFCOR.Balance = decOtherBalance;
                                        }
                                        else
                                        {
                                            tmpRFCOR.ReservationID = int_ReservationID;
                                            tmpRFCOR.ContactID = Utils.SQLGetId(reader, 6);
                                            tmpRFCOR.Room = "Conference";
                                            tmpRFCOR.Name = Utils.SQLGetString(reader, 11).Trim() + " - " + Utils.SQLGetString(reader, 12).Trim();
                                            tmpRFCOR.Group = "";
                                            tmpRFCOR.ArrivalDate = ArrivalDate;
                                            tmpRFCOR.DepartureDate = DepartureDate;
                                            tmpRFCOR.Balance = SubAccountBalance;
                                        }

                                        int intAgentID = Utils.SQLGetId(reader, 8);
                                        // An Agent account equal to the Other account is skipped,
                                        // so the same account is not taken twice. Each further
                                        // account or bill link adds the entry before it to the
                                        // list; the last one is added below.
                                        if ((intAgentID > 0) && (intOtherID != intAgentID))
                                        {
                                            listReadyForCheckOutReservations.Add(tmpRFCOR);
                                            tmpRFCOR.ReservationID = int_ReservationID;
                                            tmpRFCOR.ContactID = Utils.SQLGetId(reader, 6);
                                            tmpRFCOR.Room = "Conference";
                                            tmpRFCOR.Name = SdlAccount.GetName(intAgentID);
                                            tmpRFCOR.Group = "";
                                            tmpRFCOR.ArrivalDate = ArrivalDate;
                                            tmpRFCOR.DepartureDate = DepartureDate;
                                            tmpRFCOR.Balance = decAgentBalance;
                                        }

                                        //Check the conference bill account table
                                        strSQL = "SELECT S.ContactID,S.AccountID FROM SxReservationBillAccounts S WHERE S.ReservationID=" + Utils.SQLSetIdParm(int_ReservationID) + " AND " +
                                                 "(S.ContactID IN (SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID=S.ContactID) OR " +
                                                 "S.AccountID IN (SELECT AccountID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A WHERE A.AccountID=S.AccountID))";

                                        // The bill links are read on their own connection while
                                        // the outer reader is still open on cnn. A link is kept
                                        // only when its contact or account exists in the shared
                                        // contacts or accounts table. Agent2 is not looked at for
                                        // conference reservations.
                                        using (SqlConnection cnn2 = Utils.newConnection())
                                        {
                                            using (SqlCommand cmdCommand2 = new SqlCommand(strSQL, cnn2))
                                            {
                                                cnn2.Open();

                                                using (SqlDataReader reader2 = cmdCommand2.ExecuteReader())
                                                {
                                                    // Each link first adds the pending entry and then
                                                    // refills it with balance 0. It is named after the
                                                    // link's account, or, when no account is set, after
                                                    // the contact as "first - last". If neither ID is
                                                    // above zero or the contact is not found, Name keeps
                                                    // its earlier text. Example: Other 5, Agent 8 and
                                                    // two links make the list receive four entries for
                                                    // this row, the last added at the end of the loop
                                                    // body.
                                                    while (reader2.Read())
                                                    {
                                                        listReadyForCheckOutReservations.Add(tmpRFCOR);
                                                        // AccountID wins over ContactID when a link has
                                                        // both.
                                                        if (Utils.SQLGetId(reader2, 1) > 0) //AccountID
                                                        {
                                                            tmpRFCOR.Name = SdlAccount.GetName(Utils.SQLGetId(reader2, 1));
                                                        }
                                                        else if (Utils.SQLGetId(reader2, 0) > 0) //ContactID
                                                        {
                                                            SdlContact tmpContact = SdlContact.getContact(Utils.SQLGetId(reader2, 0));
                                                            if (tmpContact != null) tmpRFCOR.Name = tmpContact.Firstname + " - " + tmpContact.Lastname;
                                                        }

                                                        tmpRFCOR.ReservationID = int_ReservationID;
                                                        tmpRFCOR.ContactID = Utils.SQLGetId(reader, 6);
                                                        tmpRFCOR.Room = "Conference";
                                                        tmpRFCOR.Group = "";
                                                        tmpRFCOR.ArrivalDate = ArrivalDate;
                                                        tmpRFCOR.DepartureDate = DepartureDate;
                                                        tmpRFCOR.Balance = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a non-conference reservation, each account entry is
                                        // added at once with ContactID -1, the room text and the
                                        // group name. Agent is skipped when equal to Other, and
                                        // Agent2 when equal to either. Example: Other 0, Agent 4,
                                        // Agent2 4 gives one account entry, for 4, with the Agent
                                        // balance.
                                        int intOtherID = Utils.SQLGetId(reader, 7);
                                        if (intOtherID > 0)
                                        {
                                            tmpRFCOR.ReservationID = int_ReservationID;
                                            tmpRFCOR.ContactID = -1;
                                            tmpRFCOR.Room = strRoom;
                                            tmpRFCOR.Name = SdlAccount.GetName(Utils.SQLGetId(reader, 7));
                                            tmpRFCOR.Group = strGuestName;
                                            tmpRFCOR.ArrivalDate = ArrivalDate;
                                            tmpRFCOR.DepartureDate = DepartureDate;
                                            tmpRFCOR.Balance = decOtherBalance;
                                            listReadyForCheckOutReservations.Add(tmpRFCOR);
                                        }

                                        int intAgentID = Utils.SQLGetId(reader, 8);
                                        if ((intAgentID > 0) && (intOtherID != intAgentID))
                                        {
                                            tmpRFCOR.ReservationID = int_ReservationID;
                                            tmpRFCOR.ContactID = -1;
                                            tmpRFCOR.Room = strRoom;
                                            tmpRFCOR.Name = SdlAccount.GetName(Utils.SQLGetId(reader, 8));
                                            tmpRFCOR.Group = strGuestName;
                                            tmpRFCOR.ArrivalDate = ArrivalDate;
                                            tmpRFCOR.DepartureDate = DepartureDate;
                                            tmpRFCOR.Balance = decAgentBalance;
                                            listReadyForCheckOutReservations.Add(tmpRFCOR);
                                        }

                                        int intAgent2ID = Utils.SQLGetId(reader, 9);
                                        if ((intAgent2ID > 0) && (intAgent2ID != intOtherID) && (intAgent2ID != intAgentID))
                                        {
                                            tmpRFCOR.ReservationID = int_ReservationID;
                                            tmpRFCOR.ContactID = -1;
                                            tmpRFCOR.Room = strRoom;
                                            tmpRFCOR.Name = SdlAccount.GetName(Utils.SQLGetId(reader, 9));
                                            tmpRFCOR.Group = strGuestName;
                                            tmpRFCOR.ArrivalDate = ArrivalDate;
                                            tmpRFCOR.DepartureDate = DepartureDate;
                                            tmpRFCOR.Balance = decAgent2Balance;
                                            listReadyForCheckOutReservations.Add(tmpRFCOR);
                                        }

                                        // The row's own contact becomes the last entry, added at
                                        // the end of the loop body with the column 13 balance.
                                        tmpRFCOR.ReservationID = int_ReservationID;
                                        tmpRFCOR.ContactID = Utils.SQLGetId(reader, 6);
                                        tmpRFCOR.Room = strRoom;
                                        tmpRFCOR.Name = Utils.SQLGetString(reader, 11).Trim() + " - " + Utils.SQLGetString(reader, 12).Trim();
                                        tmpRFCOR.Group = strGuestName;
                                        tmpRFCOR.ArrivalDate = ArrivalDate;
                                        tmpRFCOR.DepartureDate = DepartureDate;
                                        tmpRFCOR.Balance = SubAccountBalance;
                                    }
                                }
                                else
                                {
                                    if (IsConference == true)
                                    {
                                        tmpRFCOR.Group = "";
                                        tmpRFCOR.Name = strGuestName;
                                    }
                                    else
                                    {
                                        tmpRFCOR.Name = Utils.SQLGetString(reader, 11).Trim() + " - " + Utils.SQLGetString(reader, 12).Trim();
                                    }
                                    // Each later row of an expanded reservation adds one entry for
                                    // the row's contact. It is named "first - last", carries its
                                    // column 13 balance, and gets the product room text and group
                                    // name, including for a conference.
                                    tmpRFCOR.ReservationID = int_ReservationID;
                                    tmpRFCOR.ContactID = Utils.SQLGetId(reader, 6);
                                    tmpRFCOR.Room = strRoom;
                                    tmpRFCOR.Name = Utils.SQLGetString(reader, 11).Trim() + " - " + Utils.SQLGetString(reader, 12).Trim();
                                    tmpRFCOR.Group = strGuestName;
                                    tmpRFCOR.ArrivalDate = ArrivalDate;
                                    tmpRFCOR.DepartureDate = DepartureDate;
                                    tmpRFCOR.Balance = SubAccountBalance;
                                }

                                // Every row adds its pending entry here, so each row yields at
                                // least one entry.
                                listReadyForCheckOutReservations.Add(tmpRFCOR);
                            }
                        }
                    }
                }

                return listReadyForCheckOutReservations;
            }
            catch (Exception exc)
            {
                throw new Exception("Could not find reservations", exc);
            }
        }

        /// <summary>
        /// Reads every SxReservationBillAccounts link of the reservation. Each link is named by its
        /// account when AccountID is above zero, otherwise by the contact's name from
        /// SdlContact.GetNameSurname. One BillAccount variable is reused across rows and refilled
        /// before each Add. A reservation without links gives an empty list. The connection is
        /// closed both on success and in the catch, and failures are rethrown wrapped as "Could not
        /// load Conf Bill Account".
        /// </summary>
        public static List<Structs.BillAccount> GetConfBillAccounts(int pReservationID)
        {
            Structs.BillAccount tmpConfBillAccount = new Structs.BillAccount();
            List<Structs.BillAccount> cbaln = new List<Structs.BillAccount>();

            SqlConnection sqlConn = Utils.newConnection();
            SqlDataReader sqlReader;

            try
            {
                // Column 0 is AccountID and column 1 is ContactID, the reverse of the order used
                // by the INSERT in AddConfBillAccount.
                string strSQL = "SELECT AccountID,ContactID FROM SxReservationBillAccounts WHERE ReservationID=" + pReservationID.ToString();
                sqlConn.Open();
                SqlCommand sqlCommand = new SqlCommand(strSQL, sqlConn);
                sqlReader = sqlCommand.ExecuteReader();
                while (sqlReader.Read())
                {
                    tmpConfBillAccount.AccountID = Utils.SQLGetId(sqlReader, 0);
                    tmpConfBillAccount.ContactID = Utils.SQLGetId(sqlReader, 1);
                    // An AccountID of zero or below falls back to the contact name.
                    if (tmpConfBillAccount.AccountID > 0)
                        tmpConfBillAccount.DisplayText = SdlAccount.GetName(tmpConfBillAccount.AccountID);
                    else
                        tmpConfBillAccount.DisplayText = SdlContact.GetNameSurname(tmpConfBillAccount.ContactID);

                    cbaln.Add(tmpConfBillAccount);
                }
                sqlReader.Close();
                sqlConn.Close();
            }
            catch (Exception exc)
            {
                sqlConn.Close();

                throw new Exception("Could not load Conf Bill Account", exc);
            }

            return cbaln;
        }

        /// <summary>
        /// Links a bill target to this reservation, mReservationID, as a new row in
        /// SxReservationBillAccounts, and returns true when the insert affected a row. The LinkID
        /// comes from SdlSequence.GetNextValue for that table, taken after the connection opens and
        /// before the insert. Both IDs of pBillAccount are stored as given, so the caller decides
        /// which one is set. Failures close the connection and are rethrown as "Could not save Bill
        /// Account".
        /// </summary>
        public bool AddConfBillAccount(Structs.BillAccount pBillAccount)
        {
            bool inserted = false;

            int tmpLinkID = -1;

            SqlConnection sqlConn = Utils.newConnection();
            try
            {
                sqlConn.Open();

                tmpLinkID = SdlSequence.GetNextValue("SxReservationBillAccounts");

                // Each of the four IDs is formatted into the SQL text by Utils.SQLSetIdStr.
                string strSQL = "INSERT INTO SxReservationBillAccounts (LinkID,ReservationID,ContactID,AccountID) VALUES (" +
                    Utils.SQLSetIdStr(tmpLinkID) + "," +
                    Utils.SQLSetIdStr(this.mReservationID) + "," +
                    Utils.SQLSetIdStr(pBillAccount.ContactID) + "," +
                    Utils.SQLSetIdStr(pBillAccount.AccountID) + ")";

                // The result is true only when the INSERT reports at least one affected row.
                inserted = (new SqlCommand(strSQL, sqlConn).ExecuteNonQuery() > 0);

                sqlConn.Close();
            }
            catch (Exception exc)
            {
                sqlConn.Close();

                throw new Exception("Could not save Bill Account", exc);
            }

            return inserted;
        }

        /// <summary>
        /// Removes an account's link to a reservation by delegating with ContactID -1. With
        /// pAccountID of zero or below, the delegate takes its contact branch and the DELETE
        /// matches ContactID -1.
        /// </summary>
        public static bool RemoveConfBillAccount(int pAccountID, int pReservationID)
        {
            Structs.BillAccount tmpBillAccount = new Structs.BillAccount()
            {
                AccountID = pAccountID,
                ContactID = -1,
                DisplayText = ""
            };

            return RemoveConfBillAccount(tmpBillAccount, pReservationID);
        }

        /// <summary>
        /// Deletes the reservation's links to one target: by AccountID when it is above zero,
        /// otherwise by ContactID, so AccountID wins when both are set. Every matching row is
        /// removed, duplicates included, and the result is true when at least one row was deleted.
        /// Failures close the connection and are rethrown as "Could not delete Bill Account".
        /// </summary>
        public static bool RemoveConfBillAccount(Structs.BillAccount pBillAccount, int pReservationID)
        {
            bool deleted = false;

            SqlConnection sqlConn = Utils.newConnection();
            try
            {
                string strSQL = "DELETE FROM SxReservationBillAccounts WHERE ReservationID=" + pReservationID.ToString();

                if (pBillAccount.AccountID > 0)
                    strSQL += " AND AccountID=" + pBillAccount.AccountID.ToString();
                else
                    strSQL += " AND ContactID=" + pBillAccount.ContactID.ToString();

                sqlConn.Open();
                deleted = (new SqlCommand(strSQL, sqlConn).ExecuteNonQuery() > 0);
                sqlConn.Close();
            }
            catch (Exception exc)
            {
                sqlConn.Close();

                throw new Exception("Could not delete Bill Account", exc);
            }

            return deleted;
        }

        /// <summary>
        /// Counts the reservation's uncancelled, not transferred transactions at the active venue
        /// whose product's type is accommodation. Utils.CountRows receives the table name and the
        /// text that follows it: two joins to SdlProducts and SdlProductTypes, then the WHERE
        /// clause. A transaction without a matching product drops out at the inner join.
        /// </summary>
        public static int GetActiveAccomTransactions(int pResID)
        {
            string dateparms = " INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN " +
                               "SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID " +
                               "WHERE SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() +
                               " AND SdTransactions.ReservationID=" + pResID.ToString() +
                               " AND SdTransactions.ProductID IS NOT NULL" +
                               " AND SdTransactions.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() +
                               " AND SdTransactions.IsTransferred=" + Utils.SQLBoolean(false) +
                               " AND SdTransactions.Cancel_TransactionID IS NULL";

            return Utils.CountRows("SdTransactions", dateparms);
        }

        /// <summary>
        /// Clears CRS_GroupID and CRSFolio on reservations. pWhere is appended to the UPDATE
        /// unchanged, so it must start with a space and its own WHERE, for example " WHERE
        /// ReservationID=12". The default empty string clears both columns on every reservation.
        /// Failures are logged as Fatal and then rethrown wrapped as "Could not Update Reservation
        /// details".
        /// </summary>
        public static void ResetCRSIDs(string pWhere = "")
        {
            try
            {
                using (SqlConnection conn = Utils.newConnection())
                {
                    string sql = "UPDATE SdReservations SET CRS_GroupID = NULL, CRSFolio = NULL" + pWhere;

                    conn.Open();

                    using (SqlCommand command = new SqlCommand(sql, conn))
                    {
                        // The affected-row count is not read, so the method gives no sign of how
                        // many reservations changed.
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is logged before the wrapped one is thrown, so it is
                // recorded even when a caller catches the wrapper.
                Utils.WriteLog(ex, Utils.LogType.Fatal);
                throw new Exception("Could not Update Reservation details", ex);
            }
        }
    }
}
