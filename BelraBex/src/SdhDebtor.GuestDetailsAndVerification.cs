/*
 * Static helpers that read debtor, invoice and transaction data for reservations and build
 * verification lists of transactions still waiting for an invoice. Each method opens its own
 * connection from Utils.newConnection, builds SQL text from its arguments and maps reader rows
 * into Structs types or returns a DataTable. LoadGuestDebtorDetailsForReservation fills several
 * lists on a caller's ref struct in a fixed order over one connection, closing each reader before
 * the next command runs. The two verification methods build the same query and differ only in
 * output form, and the zero-value accommodation mode and GetAllReservationTransactionsDataTable
 * hand query building to getVerificationTransStatusSQLString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using SBase;
using static BelraBex.Structs;

namespace BelraBex
{
	#region " [SdhDebtor] Class - "

	/// <summary>
	/// Data Structure to manage Account (debtor) data
	/// </summary>
	public partial class SdhDebtor
	{
		/// <summary>
		/// Fills the invoice, payment, expense and allocation lists on pResAllocDetails for one
		/// reservation, scoped to an account when pAccountID is positive and otherwise to a guest
		/// contact; statement mode also reloads expenses and adds commissions. Any failure closes
		/// the connection and is rethrown wrapped with the original as inner exception.
		/// </summary>
		public static void LoadGuestDebtorDetailsForReservation(int pResID, int pContactID, int pAccountID, ref ReservationAllocateDetails pResAllocDetails)
		{
			// && binds tighter than ||, so this returns when the reservation id is not positive or
			// when both contact and account ids are not positive. For example, pResID 5,
			// pContactID 0 and pAccountID 7 pass and filter by account. On return the lists on the
			// struct are left untouched.
			if (pResID <= 0 || pContactID <= 0 && pAccountID <= 0)
			{
				return;
			}

			SqlConnection acConn = Utils.newConnection();
			try
			{
				acConn.Open();

				// Load Invoices with the category totals
                

                pResAllocDetails.DebtorInvoices = new List<DebtorInvoice>();

                // Per-invoice sums over links that are not cancelled and whose transaction is not
                // cancelled: Charges takes transactions with neither a payment nor an expense
                // type, Payments those with a payment type, Expenses those with an expense type,
                // and Total every unallocated link of any kind. With pAccountID 0 and pContactID
                // 12 the filter reads "SdInvoices.ContactID = 12". Guest and account names come
                // from tables named through SdlCache.GetSharedTableName.
                SqlCommand acs = new SqlCommand("SELECT SdInvoices.InvoiceID,SdInvoices.IssueDate,SdInvoices.Comments,(SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NULL AND t.ExpenseTypeID IS NULL) AS Charges,IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NOT NULL), 0) AS Payments,IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.ExpenseTypeID IS NOT NULL), 0) AS Expenses,IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " AND i.IsAllocated=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID), 0) AS Total,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT ISNULL(C.FirstName,'') + ' ' + C.LastName FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE ContactID=SdReservations.ContactID),SdInvoices.ReservationID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=SdReservations.Agent_AccountID),(SELECT Voucher FROM SdReservations WHERE SdReservations.ReservationID = SdInvoices.ReservationID) FROM SdInvoices " + " FULL OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID" + " WHERE SdInvoices.ReservationID = " + pResID.ToString() + " AND " + (pAccountID > 0 ? "SdInvoices.AccountID = " + pAccountID.ToString() : "SdInvoices.ContactID = " + pContactID.ToString()) + " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " ORDER BY SdInvoices.IssueDate", acConn);
                SqlDataReader acSR = acs.ExecuteReader();

                while (acSR.Read())
                {
                    DebtorInvoice acDI;
                    // Column ordinals must match the SELECT list above. A null arrival or
                    // departure becomes SqlDateTime.MinValue.Value, which is 1 January 1753, not
                    // DateTime.MinValue.
                    acDI = new DebtorInvoice()
                    {
                        mInvoiceID = Utils.SQLGetId(acSR, 0), mDate = acSR.GetDateTime(1), mDescription = Utils.SQLGetString(acSR, 2), mCharges = Utils.SQLGetDecimal(acSR, 3), mPayments = Utils.SQLGetDecimal(acSR, 4), mExpenses = Utils.SQLGetDecimal(acSR, 5), mTotal = Utils.SQLGetDecimal(acSR, 6), mArrivalDate = (acSR.IsDBNull(7) ? SqlDateTime.MinValue.Value : acSR.GetDateTime(7)), mDateDeparture = (acSR.IsDBNull(8) ? SqlDateTime.MinValue.Value : acSR.GetDateTime(8)), mGuestName = Utils.SQLGetString(acSR, 9), mReservationID = Utils.SQLGetId(acSR, 10), mPayResp = Utils.SQLGetString(acSR, 11), mVoucher = Utils.SQLGetString(acSR, 12)
                    };
                    
                    pResAllocDetails.DebtorInvoices.Add(acDI);
                }
                // A SqlConnection allows only one open reader unless multiple active result sets
                // are enabled, so each reader is closed before the next command runs on acConn.
                acSR.Close();

                // Load Payments
                pResAllocDetails.DebtorPayments = new List<DebtorTrans>();

                // Payments for the reservation not linked to an invoice through a live,
                // unallocated link, so a payment already posted as an invoice line is left out. On
                // the contact path AccountID IS NULL also drops transactions billed to an account,
                // a condition the invoice query above does not add.
                SqlCommand acr = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID FROM SdTransactions WHERE SdTransactions.ReservationID = " + pResID.ToString() + " AND " + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL") + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY BankDate", acConn);
                acSR = acr.ExecuteReader();

                while (acSR.Read())
                {
                    Structs.DebtorTrans acDT;
                    acDT = new Structs.DebtorTrans()
                    {
                        mTransactionID = Utils.SQLGetId(acSR, 0), mDate = acSR.GetDateTime(1), mDescription = Utils.SQLGetString(acSR, 2), mAmount = Utils.SQLGetDecimal(acSR, 3), mReservationID = Utils.SQLGetId(acSR, 4), mType = Enums.TransType.Pay
                    };
                    pResAllocDetails.DebtorPayments.Add(acDT);
                }
                acSR.Close();

                // Load Expenses
                pResAllocDetails.DebtorExpenses = new List<DebtorTrans>();

                // Same selection as the payments query but for expense-typed transactions, ordered
                // by effective date, and also reading CreditNotePaid and ExpenseTypeID.
                SqlCommand acq = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID,SdTransactions.CreditNotePaid,SdTransactions.ExpenseTypeID FROM SdTransactions WHERE SdTransactions.ReservationID = " + pResID.ToString() + " AND " + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL") + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY DateEffective", acConn);
                acSR = acq.ExecuteReader();

                while (acSR.Read())
                {
                    Structs.DebtorTrans acDT;
                    acDT = new Structs.DebtorTrans()
                    {
                        mTransactionID = Utils.SQLGetId(acSR, 0), mDate = acSR.GetDateTime(1), mDescription = Utils.SQLGetString(acSR, 2), mAmount = Utils.SQLGetDecimal(acSR, 3), mReservationID = Utils.SQLGetId(acSR, 4), mCreditNotePaid = acSR.GetBoolean(5), mExpenseTypeID = Utils.SQLGetId(acSR, 6), mType = Enums.TransType.Expense
                    };
                    pResAllocDetails.DebtorExpenses.Add(acDT);
                }
                acSR.Close();
                

                pResAllocDetails.PaymentAllocations = new List<DebtorTrans>();
                // Allocation links on the reservation's live invoices that are flagged both
                // IsPayment and IsAllocated, for payment- or expense-typed transactions. The
                // repeated IsCancelled and IsPayment conditions at the end do not change the
                // result.
                SqlCommand acp = new SqlCommand("SELECT SxInvoiceTransaction.TransactionID,SxInvoiceTransaction.InvoiceID,SxInvoiceTransaction.Amount,SdTransactions.Comments,SdTransactions.ExpenseTypeID FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID WHERE SdInvoices.ReservationID=" + pResID.ToString() + " AND " + (pAccountID > 0 ? "SdInvoices.AccountID=" + pAccountID.ToString() : "SdInvoices.ContactID=" + pContactID.ToString()) + " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + " AND SdTransactions.Cancel_TransactionID IS NULL AND (SdTransactions.PaymentTypeID IS NOT NULL OR  (SdTransactions.ExpenseTypeID IS NOT NULL)) AND IsAllocated=" + Utils.SQLBoolean(true) + " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true), acConn);
                acSR = acp.ExecuteReader();

                while (acSR.Read())
                {
                    Structs.DebtorTrans acDT;
                    // The query returns no date, so mDate is fixed at the SQL minimum. A positive
                    // expense type id in column 4 marks the row as Expense and any other value as
                    // Pay.
                    acDT = new Structs.DebtorTrans()
                    {
                        mTransactionID = Utils.SQLGetId(acSR, 0), mDate = SqlDateTime.MinValue.Value, mDescription = Utils.SQLGetString(acSR, 3), mAmount = Utils.SQLGetDecimal(acSR, 2), mInvoiceID = Utils.SQLGetId(acSR, 1), mType = (Utils.SQLGetId(acSR, 4) > 0 ? Enums.TransType.Expense : Enums.TransType.Pay)
                    };
                    pResAllocDetails.PaymentAllocations.Add(acDT);
                }
                acSR.Close();


                //getting Commissions for statement only.
                if (pResAllocDetails.IsStatement == true)
                {
                    //Load Expenses
                    pResAllocDetails.DebtorExpenses = new List<DebtorTrans>();

                    // Runs only when IsStatement is true and replaces the DebtorExpenses list
                    // built above with the same selection, except that ExpenseTypeID is not read,
                    // so mExpenseTypeID keeps its default on these rows.
                    SqlCommand aco = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID,SdTransactions.CreditNotePaid FROM SdTransactions WHERE SdTransactions.ReservationID=" + pResID.ToString() + " AND " + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL") + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY DateEffective", acConn);
                    acSR = aco.ExecuteReader();

                    while (acSR.Read())
                    {
                        Structs.DebtorTrans acDT;
                        acDT = new Structs.DebtorTrans()
                        {
                            mTransactionID = Utils.SQLGetId(acSR, 0), mDate = acSR.GetDateTime(1), mDescription = Utils.SQLGetString(acSR, 2), mAmount = Utils.SQLGetDecimal(acSR, 3), mReservationID = Utils.SQLGetId(acSR, 4), mCreditNotePaid = acSR.GetBoolean(5), mType = Enums.TransType.Expense
                        };
                        pResAllocDetails.DebtorExpenses.Add(acDT);
                    }
                    acSR.Close();


                    //Load Commisions Paid
                    pResAllocDetails.DebtorCommisionsPaid = new List<DebtorCommTrans>();

                    // Takes expense transactions of type 2 or 6, or of type 14 only when
                    // CommissionPaid is set, excluding those posted to invoices as above. The paid
                    // date comes from the transaction whose Comm_TransactionID points back to this
                    // one. As a scalar subquery it must find at most one such row, or SQL Server
                    // raises an error.
                    SqlCommand acn = new SqlCommand("SELECT SdTransactions.DateEffective,(SELECT PaidTrans.DateCreated FROM SdTransactions PaidTrans WHERE PaidTrans.Comm_TransactionID=SdTransactions.TransactionID),SdTransactions.Comments,SdTransactions.Amount,SdTransactions.CommissionPaid FROM SdTransactions WHERE SdTransactions.ReservationID = " + pResID.ToString() + " AND " + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL") + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + 2.ToString() + " OR SdTransactions.ExpenseTypeID = " + 6.ToString() + " OR (SdTransactions.ExpenseTypeID = " + 14.ToString() + " AND CommissionPaid=" + Utils.SQLBoolean(true) + ")) AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY SdTransactions.TransactionID", acConn);
                    acSR = acn.ExecuteReader();

                    while (acSR.Read())
                    {
                        Structs.DebtorCommTrans acDT;
                        // When no paying transaction exists, the paid date falls back to today's
                        // date rather than staying empty.
                        acDT = new Structs.DebtorCommTrans()
                        {
                            mDate = acSR.GetDateTime(0), mDatePaid = (acSR.IsDBNull(1) ? System.DateTime.Today : acSR.GetDateTime(1)), mDescription = Utils.SQLGetString(acSR, 2), mAmount = Utils.SQLGetDecimal(acSR, 3), mIsPaid = acSR.GetBoolean(4)
                        };
                        pResAllocDetails.DebtorCommisionsPaid.Add(acDT);
                    }
                    acSR.Close();
                }
                acConn.Close();
			}
			catch (Exception e)
			{
                acConn.Close();
				throw new Exception("Could not load details", e);
			}
		}

		/// <summary>
		/// Appends one totals row per live invoice to pInvDetailsList without clearing it first. A
		/// positive pResID filters by reservation, or by Group_ReservationID when pGroup is set. A
		/// positive pID filters by AccountID or ContactID depending on pIsAccount. When both ids
		/// are 0, every non-cancelled invoice is returned.
		/// </summary>
		public static void LoadInvoiceDetailsForGuestOrAcc(int pResID, int pID, bool pIsAccount, ref List<InvoiceDetailsStruct> pInvDetailsList, bool pOnlyAllocated, bool pGroup)
		{
			SqlConnection acConn = Utils.newConnection();
			// Open is called outside the try block, so a failure to connect reaches the caller
			// unwrapped.
			acConn.Open();
			// Load Invoices with the four category totals
			try
			{
                // With pOnlyAllocated the Payments and Expenses sums count only allocated links.
                // Expenses always skip write-off transactions. Total counts unallocated links of
                // any kind. The columns come back as Payments, Expenses, Total and Charges, in a
                // different order from the invoice query in the method above.
                SqlCommand acs = new SqlCommand("SELECT SdInvoices.InvoiceID,IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i (nolock) INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID " + " WHERE i.IsCancelled=  0 AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NOT NULL" + (pOnlyAllocated ? " AND i.IsAllocated=" + Utils.SQLBoolean(true) : "") + " )" + ", 0) AS Payments," + "ISNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i (nolock) INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID" + " WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.ExpenseTypeID IS NOT NULL" + (pOnlyAllocated ? " AND i.IsAllocated=" + Utils.SQLBoolean(true) : "") + " AND t.WriteOff_InvoiceID IS NULL), 0) AS Expenses," + "IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i (nolock) INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " AND i.IsAllocated=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID), 0) AS Total," + "ISNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i (nolock) INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NULL AND t.ExpenseTypeID IS NULL), 0) AS Charges" + " FROM SdInvoices (nolock) " + " FULL OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID" + " WHERE SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + (pResID > 0 ? (pGroup ? " AND SdReservations.Group_ReservationID=" + pResID.ToString() : " AND SdInvoices.ReservationID=" + pResID.ToString()) : "") + (pID > 0 ? (pIsAccount ? " AND SdInvoices.AccountID = " + pID.ToString() : " AND SdInvoices.ContactID = " + pID.ToString()) : "") + " ORDER BY SdInvoices.IssueDate", acConn);
				SqlDataReader acSR = acs.ExecuteReader();

				while (acSR.Read())
				{
					Structs.InvoiceDetailsStruct acIDS = new Structs.InvoiceDetailsStruct()
					{
						InvoiceID = Utils.SQLGetId(acSR, 0), Payments = Utils.SQLGetDecimal(acSR, 1), Expenses = Utils.SQLGetDecimal(acSR, 2), Total = Utils.SQLGetDecimal(acSR, 3), Charges = Utils.SQLGetDecimal(acSR, 4)
					};

					pInvDetailsList.Add(acIDS);
				}
			}
			catch (Exception e)
			{
                acConn.Close();
				throw new Exception("Could not load invoices for guest or account", e);
			}
			
			acConn.Close();
		}

		/// <summary>
		/// Builds one of two queries. The default mode lists, or with pDoCount counts, transactions
		/// on departed reservations that are on no live invoice link. The zero-value accommodation
		/// mode uses the status SQL and passes true as its third argument when either date is
		/// unset. Rows are returned as a DataTable.
		/// </summary>
		public static DataTable GetVerificationTransactionsDataTable(bool pDoCount, TransactionsVerifyStruct pTransVerify)
		{
			DataTable acRecordSet = new DataTable();

			StringBuilder acSQLBld = new StringBuilder();

			try
			{
				if (pTransVerify.pVerifyZeroValueAccom == false)
				{
					if (pDoCount)
					{
						acSQLBld.Append("SELECT COUNT(T.ReservationID)");
					}
					else
					{
						acSQLBld.Append("SELECT T.ReservationID");
						acSQLBld.Append(",ISNULL((SELECT A.Name FROM SdAccounts A (NOLOCK) WHERE A.AccountID = T.AccountID),'Guest')");
						acSQLBld.Append(",CASE WHEN T.PaymentTypeID IS NOT NULL THEN (SELECT P.Name FROM SdlPaymentTypes P WHERE P.PaymentTypeID = T.PaymentTypeID) ELSE (SELECT E.Name FROM SdlExpenseTypes E WHERE E.ExpenseTypeID = T.ExpenseTypeID) END");
						acSQLBld.Append(",T.Amount");
					}
					acSQLBld.Append(" FROM SdTransactions T (NOLOCK)");
					// Inactive or missing reservations make the DateDepart subquery yield NULL,
					// and the comparison with GETDATE() then drops the row.
					acSQLBld.Append(" WHERE T.Cancel_TransactionID IS NULL AND T.ReservationID IS NOT NULL");
					acSQLBld.Append(" AND (SELECT R.DateDepart FROM SdReservations R (NOLOCK) WHERE R.IsActive = " + Utils.SQLBoolean(true) + " AND R.ReservationID = T.ReservationID) < GETDATE()");

					// With both flags set either type qualifies, and with one flag only that type
					// qualifies. With neither flag no type filter is added, so charge transactions
					// are listed as well.
					if (pTransVerify.pPayments && pTransVerify.pExpenses)
					{
						acSQLBld.Append(" AND ((T.PaymentTypeID IS NOT NULL) OR (T.ExpenseTypeID IS NOT NULL))");
					}
					else if (pTransVerify.pPayments)
					{
						acSQLBld.Append(" AND T.PaymentTypeID IS NOT NULL");
					}
					else if (pTransVerify.pExpenses)
					{
						acSQLBld.Append(" AND T.ExpenseTypeID IS NOT NULL");
					}

					acSQLBld.Append(" AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + Utils.SQLBoolean(false) + ")");

					// A start date left at DateTime.MinValue adds no date bound. Otherwise only
					// transactions effective on or before that date are kept.
					if (pTransVerify.pStartDate.Date != DateTime.MinValue.Date)
					{
						acSQLBld.Append(" AND T.DateEffective <= @DateArrival");
					}

					if (!pDoCount)
					{
						acSQLBld.Append(" ORDER BY T.AccountID,T.ReservationID");
					}
				}
				else
				{
					// Status Sql String
					acSQLBld.Append(getVerificationTransStatusSQLString(false, pDoCount, (pTransVerify.pStartDate.Date == DateTime.MinValue.Date || pTransVerify.pEndDate.Date == DateTime.MinValue.Date)));
				}

				using (SqlConnection acConn = Utils.newConnection())
				{
					acConn.Open();

					using (SqlCommand acSQLCommand = new SqlCommand(acSQLBld.ToString(), acConn))
					{
						// Raises the command timeout from the SqlCommand default of 30 seconds to
						// 60.
						acSQLCommand.CommandTimeout = 60;

						// @DateArrival is added even when the text does not use it.
						// DateTime.MinValue is below the SQL datetime range, so an unset date is
						// sent as SqlDateTime.MinValue.Value instead.
						SqlParameter arrParm = acSQLCommand.Parameters.Add("@DateArrival", SqlDbType.DateTime);
						arrParm.Value = (pTransVerify.pStartDate.Date == DateTime.MinValue ? SqlDateTime.MinValue.Value : pTransVerify.pStartDate.Date);

						// Only the status query takes an end date, so @DateDepart is bound only in
						// that mode, with the same substitution for an unset date.
						if (pTransVerify.pVerifyZeroValueAccom)
						{
							SqlParameter depParm = acSQLCommand.Parameters.Add("@DateDepart", SqlDbType.DateTime);
							depParm.Value = (pTransVerify.pEndDate.Date == DateTime.MinValue ? SqlDateTime.MinValue.Value : pTransVerify.pEndDate.Date);
						}
					
						DataSet acDSet = new DataSet();
						using (SqlDataAdapter acSQLAdapter = new SqlDataAdapter(acSQLCommand))
						{
							acSQLAdapter.Fill(acDSet);
						}

						// When the fill yields no table, the empty DataTable created at the start
						// is returned.
						if ((acDSet != null) && (acDSet.Tables != null) && (acDSet.Tables.Count > 0))
						{
							acRecordSet = acDSet.Tables[0];
						}
					}
				}
			}
			catch (Exception ee)
			{
				throw new Exception("BelraBex.SdhDebtors : Error getting Verification Transactions DataSet...", ee);
			}

			return acRecordSet;
		}

		/// <summary>
		/// Runs the same queries as GetVerificationTransactionsDataTable, but reads rows into
		/// VerifyTransactionsStruct values. This command keeps the default timeout.
		/// </summary>
		public static List<VerifyTransactionsStruct> GetWebVerificationTransactions(bool pDoCount, TransactionsVerifyStruct pTransVerify)
		{
			List<VerifyTransactionsStruct> returnList = new List<VerifyTransactionsStruct>();

			VerifyTransactionsStruct returnStruct = new VerifyTransactionsStruct();
			SqlDataReader myReader;

			StringBuilder acSQLBld = new StringBuilder();


			try
			{
				if (pTransVerify.pVerifyZeroValueAccom == false)
				{
					if (pDoCount)
					{
						acSQLBld.Append("SELECT COUNT(T.ReservationID)");
					}
					else
					{
						acSQLBld.Append("SELECT T.ReservationID");
						acSQLBld.Append(",ISNULL((SELECT A.Name FROM SdAccounts A (NOLOCK) WHERE A.AccountID = T.AccountID),'Guest')");
						acSQLBld.Append(",CASE WHEN T.PaymentTypeID IS NOT NULL THEN (SELECT P.Name FROM SdlPaymentTypes P WHERE P.PaymentTypeID = T.PaymentTypeID) ELSE (SELECT E.Name FROM SdlExpenseTypes E WHERE E.ExpenseTypeID = T.ExpenseTypeID) END");
						acSQLBld.Append(",T.Amount");
					}
					acSQLBld.Append(" FROM SdTransactions T (NOLOCK)");
					acSQLBld.Append(" WHERE T.Cancel_TransactionID IS NULL AND T.ReservationID IS NOT NULL");
					acSQLBld.Append(" AND (SELECT R.DateDepart FROM SdReservations R (NOLOCK) WHERE R.IsActive = " + Utils.SQLBoolean(true) + " AND R.ReservationID = T.ReservationID) < GETDATE()");

					if (pTransVerify.pPayments && pTransVerify.pExpenses)
					{
						acSQLBld.Append(" AND ((T.PaymentTypeID IS NOT NULL) OR (T.ExpenseTypeID IS NOT NULL))");
					}
					else if (pTransVerify.pPayments)
					{
						acSQLBld.Append(" AND T.PaymentTypeID IS NOT NULL");
					}
					else if (pTransVerify.pExpenses)
					{
						acSQLBld.Append(" AND T.ExpenseTypeID IS NOT NULL");
					}

					acSQLBld.Append(" AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + Utils.SQLBoolean(false) + ")");

					if (pTransVerify.pStartDate.Date != DateTime.MinValue.Date)
					{
						acSQLBld.Append(" AND T.DateEffective <= @DateArrival");
					}

					if (!pDoCount)
					{
						acSQLBld.Append(" ORDER BY T.AccountID,T.ReservationID");
					}
				}
				else
				{
                    // Status Sql String
                    acSQLBld.Append(getVerificationTransStatusSQLString(false, pDoCount, (pTransVerify.pStartDate.Date == DateTime.MinValue.Date || pTransVerify.pEndDate.Date == DateTime.MinValue.Date)));
				}

				using (SqlConnection acConn = Utils.newConnection())
				{
					acConn.Open();

					using (SqlCommand acSQLCommand = new SqlCommand(acSQLBld.ToString(), acConn))
					{
						SqlParameter arrParm = acSQLCommand.Parameters.Add("@DateArrival", SqlDbType.DateTime);
						arrParm.Value = (pTransVerify.pStartDate.Date == DateTime.MinValue ? SqlDateTime.MinValue.Value : pTransVerify.pStartDate.Date);

						if (pTransVerify.pVerifyZeroValueAccom)
						{
							SqlParameter depParm = acSQLCommand.Parameters.Add("@DateDepart", SqlDbType.DateTime);
							depParm.Value = (pTransVerify.pEndDate.Date == DateTime.MinValue ? SqlDateTime.MinValue.Value : pTransVerify.pEndDate.Date);
						}

                        myReader = acSQLCommand.ExecuteReader();

                        while (myReader.Read())
						{
							// A new struct per row keeps each list entry separate. The one created
							// before the loop is only a placeholder.
							returnStruct = new VerifyTransactionsStruct();

							// Count mode is checked first, so with pDoCount the count from column
							// 0 lands in ReservationID even in zero-value mode.
							if (pDoCount)
							{
								returnStruct.ReservationID = Utils.SQLGetId(myReader, 0);
							}
							else if (pTransVerify.pVerifyZeroValueAccom)
							{
								// Status rows leave column 0 unread and map columns 1 to 4. A
								// Reservations value read as -1 is stored as 0.
								returnStruct.StatusID = Utils.SQLGetId(myReader, 1);
								returnStruct.Status = Utils.SQLGetString(myReader, 2);
								returnStruct.Reservations = (Utils.SQLGetId(myReader, 3) == -1 ? 0 : Utils.SQLGetId(myReader, 3));
								returnStruct.AmountDuo = Utils.SQLGetDecimal(myReader, 4);
							}
							else
							{
								returnStruct.ReservationID = Utils.SQLGetId(myReader, 0);
								returnStruct.DebtorName = Utils.SQLGetString(myReader, 1);
								returnStruct.ReservationType = Utils.SQLGetString(myReader, 2);
								returnStruct.AmountDuo = Utils.SQLGetDecimal(myReader, 3);
							}


							returnList.Add(returnStruct);
						}
					}
				}
			}
			catch (Exception ee)
			{
				throw new Exception("BelraBex.SdhDebtors : Error getting Verification Transactions DataSet...", ee);
			}

			return returnList;
		}


		/// <summary>
		/// Returns the status query built with its first flag true as a DataTable, with no date
		/// parameters and no count mode. When the fill yields no table, it returns an empty table.
		/// </summary>
		public static DataTable GetAllReservationTransactionsDataTable()
		{
			DataTable acRecordSet = new DataTable();

			StringBuilder acSQLBld = new StringBuilder();

			try
			{
                

                // Status Sql String
                acSQLBld.Append(getVerificationTransStatusSQLString(true, false, false));

				using (SqlConnection acConn = Utils.newConnection())
				{
					acConn.Open();

					using (SqlCommand acSQLCommand = new SqlCommand(acSQLBld.ToString(), acConn))
					{
						DataSet acDSet = new DataSet();
						using (SqlDataAdapter acSQLAdapter = new SqlDataAdapter(acSQLCommand))
						{
							acSQLAdapter.Fill(acDSet);
						}

						if ((acDSet != null) && (acDSet.Tables != null) && (acDSet.Tables.Count > 0))
						{
							acRecordSet = acDSet.Tables[0];
						}
					}
				}
			}
			catch (Exception ee)
			{
				throw new Exception("BelraBex.SdhDebtors : Error getting Verification Transactions DataSet...", ee);
			}

			return acRecordSet;
		}

	}

	#endregion
}
