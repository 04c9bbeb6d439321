/*
 * Adds reservation-level transaction queries and bulk operations to SdhTransaction. getBalance and
 * getAllTransactions match folio or conference reservation rows, and either account-billed or
 * unbilled rows. GetTransactionHistory turns a reservation's transactions, cancelled ones
 * included, into display rows with descriptions and user names.
 * ReAllocateTransactionsToBillingAccount moves selected transactions to another folio, account or
 * contact, then updates the original reservation's balances. SplitBillingAccountTransactions
 * creates split copies of each selected uninvoiced transaction and cancels the original.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SBase;

namespace BelraBex {
	public partial class SdhTransaction {
		#region Enumerations

		public enum UpdateType {
			Folio		= 0,
			Product		= 1,
			PaymentType	= 2
		}

		#endregion

		#region Public Structures

		public struct PosRevenueStruct {
			public int PosRevenueID;
			public string Name;
			public bool IsActive;
			public bool Accomodation;
			public bool Conference;
			public bool POS;
		}

		#endregion




		#region Structures

		public struct sTransDispInfo {
			public int mReservationID;
			public int mOriginalReservationID;
			public int mTransactionID;
			public int mAccountID;
			public int mContactID;
			public int mProductID;
			public int mLevyID;
			public int mPaymentTypeID;
			public int mExpenseTypeID;
			public int mPackageID;
			public int mRateNameID;
			public int mCategoryID;
			public DateTime mDateEffective;
			public DateTime mDateCapture;
			public DateTime mBankDate;
			public string mBankDateShort;
			public string mBankDateLong;
			public string mDateEffectiveShort;
			public string mDateCaptureShort;
			public string mDateEffectiveLong;
			public string mDateCaptureLong;
			public string mRoom;
			public string mName;
			public string mDescription;
			public string mAllocated;
			public string mUser;
			public string mReceipt;
			public string mInvoice;
			public short mQuantity;
			public decimal mTax;
			public decimal mAmount;
			public decimal mUnitPrice;
			public decimal mLevies;
			public string mTerminalID;
			public decimal mLevyTaxes;
			public List<SdhTransaction> mTransacts;
			public int mIsNonAccom;
		}


		#endregion

		#region Variables

		public static bool MayCalculateBalance = true;
		#endregion

		/// <summary>
		/// Sums Amount over the reservation's non-cancelled transactions. Conference reservations
		/// match Conf_ReservationID and others match ReservationID. pAccount true counts only rows
		/// billed to an account, false only rows with no account.
		/// </summary>
		public static decimal getBalance(SdhReservation pRes, bool pAccount) {
			decimal dCheck = Convert.ToDecimal(0);
			try {
				String s = "SELECT SUM(Amount) FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL";
				if (pRes.IsConference) {
					s += " AND SdTransactions.Conf_ReservationID = " + pRes.ReservationID;
				} else {
					s += " AND SdTransactions.ReservationID = " + pRes.ReservationID;
				}
				if (pAccount) {
					s += " AND SdTransactions.AccountID IS NOT NULL";
				} else {
					s += " AND SdTransactions.AccountID IS NULL";
				}

				DataSet ds = new DataSet();
				using (SqlConnection cn = Utils.newConnection()) {
					cn.Open();
					using (var sqlCmd = new SqlCommand(s, cn))
					using (var da = new SqlDataAdapter(sqlCmd)) {
						da.Fill(ds);
					}
				}

				DataTable table = new DataTable();
				if (ds != null && ds.Tables != null) {
					table = ds.Tables[0];
				}

				if (table.Rows != null) {
					// SUM yields one row, so the first non-null value is taken and the loop stops;
					// a null sum, as when no rows match, gives 0.
					foreach (DataRow row in table.Rows) {
						if (!Convert.IsDBNull(row[0])) {
							dCheck = Convert.ToDecimal(row[0]);
							break;
						} else {
							dCheck = 0;
						}
					}
				}
			}
			catch (Exception ex) {
				throw new Exception("Could not get the balance", ex);
			}
			return dCheck;
		}

		/// <summary>
		/// A pAccID above zero selects that account's transactions; zero or below selects those
		/// with no account, the same split getBalance makes with its flag. Cancelled transactions
		/// are excluded.
		/// </summary>
		public static List<SdhTransaction> getAllTransactions(SdhReservation pRes, int pAccID) {
			String sConds = " WHERE SdTransactions.Cancel_TransactionID IS NULL" + (pAccID > 0 ? " AND SdTransactions.AccountID=" + pAccID : " AND SdTransactions.AccountID IS NULL");
			if (pRes.IsConference) {
				sConds += " AND SdTransactions.Conf_ReservationID = " + pRes.ReservationID;
			} else {
				sConds += " AND SdTransactions.ReservationID = " + pRes.ReservationID;
			}
			// Created only to call LoadTransactions with the built condition.
			SdhTransaction tWalker = new SdhTransaction(Enums.TransactionTypes.Income);
			return tWalker.LoadTransactions(sConds);
		}

		public static List<Structs.HistoryTransaction> GetTransactionHistory(int pReservationID) {
			List<Structs.HistoryTransaction> lHistoryTrans = new List<Structs.HistoryTransaction>();

			SdhTransaction tQuery = new SdhTransaction(Enums.TransactionTypes.Income);
			// With no cancel filter, cancelled transactions are included, oldest created first.
			string s1 = " WHERE SdTransactions.ReservationID=" + Utils.SQLSetIdStr(pReservationID);
			const string s2 = "ORDER BY SdTransactions.DateCreated";
			List<SdhTransaction> lTransactions = tQuery.LoadTransactions(s1, s2);

			if (lTransactions != null) {
				foreach (SdhTransaction tWalker in lTransactions) {
					Structs.HistoryTransaction tRow = new Structs.HistoryTransaction();

					tRow.ReservationID = tWalker.ReservationID;

					// The description comes from the first positive ID, checked in the order
					// product, expense type, payment type, levy. If none is positive, Description
					// is not set.
					if (tWalker.ProductID > 0) {
						tRow.ProductID = tWalker.ProductID;
						tRow.Description = SdhProducts.GetProductName(tWalker.ProductID) + " - " + SdhProducts.GetProductDescription(tWalker.ProductID);
					} else {
						if (tWalker.ExpenseTypeID > 0) {
							tRow.ExpenseTypeID = tWalker.ExpenseTypeID;
							tRow.Description = SdlExpenseTypes.GetExpenseTypeName(tWalker.ExpenseTypeID) + " - " + SdlExpenseTypes.GetExpenseTypeDescription(tWalker.ExpenseTypeID);
						} else {
							if (tWalker.PaymentTypeID > 0) {
								tRow.PaymentTypeID = tWalker.PaymentTypeID;
								tRow.Description = SdlPaymentTypes.GetPaymentTypeName(tWalker.PaymentTypeID) + " - " + SdlPaymentTypes.GetPaymentTypeDescription(tWalker.PaymentTypeID);
							} else {
								if (tWalker.LevyID > 0) {
									tRow.LevyID = tWalker.LevyID;
									tRow.Description = SdhLevies.GetLevyName(tWalker.LevyID) + " - " + SdhLevies.GetLevyDescription(tWalker.LevyID);
								}
							}
						}
					}

					tRow.EffectiveDate = tWalker.DateEffective;
					// Only rows with a payment type carry a bank date; other rows get
					// DateTime.MinValue.
					if (tWalker.PaymentTypeID > 0) {
						tRow.BankDate = tWalker.BankDate;
					} else {
						tRow.BankDate = DateTime.MinValue;
					}
					tRow.Comments = tWalker.Comments;

					// Cancelled rows show when they were changed; the others show when they were
					// created.
					if (tWalker.IsCancelled) {
						tRow.ActionDate = tWalker.DateChanged;
					} else {
						tRow.ActionDate = tWalker.DateCreated;
					}

					tRow.Amount = tWalker.Amount;

					SdlUser sdlWalkUser = SdlUsers.getUserFromUserID(tWalker.UserID);
					tRow.CreatedUserID = tWalker.UserID;
					// A user ID with no matching user is shown as Unknown instead of failing.
					if (sdlWalkUser == null) {
						tRow.CreatedUserName = "Unknown";
					} else {
						tRow.CreatedUserName = SdlUsers.getUserFirstLastName(sdlWalkUser.UserID);
					}

					// With no change user (ID zero or below), ChangeUserID is left unset and the
					// name is empty.
					if (tWalker.ChangeByUserID > 0) {
						sdlWalkUser = SdlUsers.getUserFromUserID(tWalker.ChangeByUserID);
						tRow.ChangeUserID = tWalker.ChangeByUserID;
						if (sdlWalkUser == null) {
							tRow.ChangeUserName = "Unknown";
						} else {
							tRow.ChangeUserName = SdlUsers.getUserFirstLastName(sdlWalkUser.UserID);
						}
					} else {
						tRow.ChangeUserName = "";
					}

					// The change reason is shown only for cancelled rows.
					if (tWalker.IsCancelled) {
						tRow.ChangeReason = tWalker.ChangeReason;
					} else {
						tRow.ChangeReason = "";
					}

					tRow.TransactionID = tWalker.TransactionID;
					tRow.IsCancelled = tWalker.IsCancelled;
					lHistoryTrans.Add(tRow);
				}

			}
			return lHistoryTrans;
		}

		/// <summary>
		/// Re-Allocate a transaction or a list of transactions to the Folio / Account / Billing Account selected.
		/// </summary>
		public static bool ReAllocateTransactionsToBillingAccount(Structs.ReAllocateTransData pData, int pOrigionalReservationID, int pActiveUserID) {
			try {
				// A ReservationID of zero or below makes no change and returns false.
				if (pData.ReservationID > 0) {
					SdlContact contTemp = null;
					string sTempBillingAccName = string.Empty;
					// The account name or contact is looked up once, and only when staying on the
					// same folio, for the log text below; a move to another folio logs the folio
					// number instead.
					if (pData.ReservationID == pOrigionalReservationID) {
						if (pData.AccountID > -1) {
							sTempBillingAccName = SdlAccount.GetName(pData.AccountID);
						} else {
							contTemp = SdlContact.getContact(pData.ContactID);
						}
					}

					List<SdhTransaction> lTrans = new SdhTransaction().LoadTransactions
						("WHERE SdTransactions.TransactionID IN (" + string.Join(", ", pData.TransactionIDs.Select(x => x.ToString()).ToArray()) + ")");

					foreach (SdhTransaction tTran in lTrans) {
						// Three cases choose the TransferTrans overload. A different folio with a
						// different account or contact moves folio and billing together. A
						// different folio with the same billing moves the folio only. The same
						// folio changes only the account or contact. Example: original 100, target
						// 200, same account and contact takes the middle branch.
						if (pOrigionalReservationID != pData.ReservationID && (tTran.AccountID != pData.AccountID || tTran.ContactID != pData.ContactID)) {
							TransferTrans(tTran.TransactionID, pData.ContactID, pData.AccountID, pData.ReservationID, pActiveUserID);
						} else {
							if (pOrigionalReservationID != pData.ReservationID) {
								TransferTrans(tTran.TransactionID, pData.ReservationID, pData.IsConference, pActiveUserID);
							} else {
								TransferTrans(tTran.TransactionID, pData.ContactID, pData.AccountID, pActiveUserID);
							}
						}

						string sText = "";
						if (pData.ReservationID == pOrigionalReservationID) {
							if (pData.AccountID > -1) {
								sText = " to the account " + sTempBillingAccName;
							} else {
								sText = " to the contact " + contTemp.Firstname + " " + contTemp.Lastname;
							}
						} else {
							sText = " to the folio " + pData.ReservationID;
						}

						SdlActivityLog.AddActivity("User re-allocated " + tTran.Comments + sText, Enums.ActivityCategory.Reservation, pOrigionalReservationID, pActiveUserID);
					}
					// Balances are updated once, for the original reservation, after every
					// selected transaction has been moved.
					UpdateBalances(pOrigionalReservationID);
				} else {
					return false;
				}

			} catch (Exception ex) {
				throw new Exception("Could not Re-Allocate Transactions To Billing Account", ex);
			}

			return true;
		}

		/// <summary>
		/// Splits the transaction(s) by the percentages / add on cost as per the request
		/// </summary>
		public static bool SplitBillingAccountTransactions(Structs.SplitTransData pData, int pActiveUserID) {
			try {
				SdhReservation sdlRes = new SdhReservation(pData.ReservationID);
				List<SdhTransaction> lTrans = new SdhTransaction().LoadTransactions
						("WHERE SdTransactions.TransactionID IN (" + string.Join(", ", pData.TransactionIDs.Select(x => x.ToString()).ToArray()) + ")");

				// Transactions with levies count their amount including levies, so a fixed-amount
				// split becomes a percentage of this combined total.
				decimal ldSplitTotal = lTrans.Sum(T => T.AmountInclLevies != 0 ? T.AmountInclLevies : T.Amount);
				float lfValue = 0, lfTotValue = 0;
				int liTran = 0;
				bool lbSplit = false;

				short liSplitQuantity = 1;
				bool lbFirstTrans = true;

				if (lTrans != null) {
					//go and split the current transaction according to the details provided
					foreach (SdhTransaction tTran in lTrans) {
						//don't split an invoiced transaction
						if (!IsInvoiced(tTran.TransactionID)) {
							// These counters reset for each transaction, but lbFirstTrans is reset
							// only once per call.
							liTran = 0;
							lfTotValue = 0;
							lbSplit = false;
							//go and split the number of transactions, creates a new transaction
							foreach (Structs.SplitTransData.SplitBillAccounts tSplit in pData.BillAccounts) {
								liSplitQuantity = 1;
								lfValue = 0;
								if (tSplit.SplitValue > 0) {
									if (pData.Percentage) {
										lfValue = (float)Convert.ToDouble(tSplit.SplitValue);
									} else {
										// A fixed amount becomes a percentage of the absolute
										// total, so a negative total still gives positive shares.
										// Example: 250 of a total of -1000 gives 25.
										lfValue = (float)(Convert.ToDecimal(tSplit.SplitValue) / Math.Abs(ldSplitTotal) * 100);
									}
									if (lfValue > 0) {
										// A POS tab transaction with more than one item splits its
										// quantity by the percentage. The first split made in the
										// call rounds up, so 3 items at 50% give 1.5, stored as 2;
										// later splits truncate, so 1.5 becomes 1.
										if (tTran.PosTabID > 0) {
											if (tTran.Quantity > 1) {
												float lfQty = tTran.Quantity * (lfValue / 100);
												// Round up, since qty is short
												if (lbFirstTrans) {
													if (lfQty % 1 == 0) {
														lfQty = Convert.ToInt16(lfQty);
													} else {
														lfQty = (short)((short)lfQty + 1);
													}
												}

												liSplitQuantity = (short)lfQty;

											}
										} else {
											// Other transactions keep quantity 1, except the share
											// that brings the running total to 100% (rounded to
											// one decimal), which takes the remaining quantity,
											// never less than 1. Example: quantity 5 split 40/60
											// gives the first share 1 and the second 5 - 1 = 4.
											if ((float)Math.Round((lfTotValue + lfValue), 1) == 100) {
												if (tTran.Quantity - liTran < 1) {
													liSplitQuantity = 1;
												} else {
													liSplitQuantity = (short)(tTran.Quantity - liTran);
												}
											}
										}

										tTran.Split(lfValue, tSplit.ContactID, tSplit.AccountID, liSplitQuantity, sdlRes.DateArrival, sdlRes.DateDeparture, pActiveUserID, sdlRes.ForceLongStayRule, lbFirstTrans);
										liTran++;
										lfTotValue = lfTotValue + lfValue;
										lbSplit = true; //set bool split, cancel current transaction
										lbFirstTrans = false;
									}
								}
							}
							// The original is cancelled only if at least one share was created, so
							// a request with no positive split values leaves it untouched.
							if (lbSplit) {
								tTran.CancelTransaction("Transaction split between accounts", pActiveUserID);
								SdlActivityLog.AddActivity("User split transaction between two accounts", Enums.ActivityCategory.Reservation, sdlRes.ReservationID, pActiveUserID);
							}
						}

					}
				}
			} catch (Exception ex) {
				throw new Exception("Could not Split Transactions between Billing Accounts", ex);
			}
			return true;
		}
	}
	//end class
}
