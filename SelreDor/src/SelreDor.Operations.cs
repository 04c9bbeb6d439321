/*
 * Exposes server operations as public methods on the partial SelreDor class, each a thin wrapper
 * that forwards its arguments to a business or cache type and returns that result unchanged. Every
 * method runs BypassCrossDomain first and then makes its call, sometimes adding fixed arguments
 * such as -1 or false, or building an object first. Each catches ApplicationException, derived
 * types included, and rethrows it as FaultException<ApplicationException> with the original
 * exception as detail, its message as the fault reason and the code "Sender"; exceptions of any
 * other type leave the method as they are. These methods keep no state of their own; shared data
 * they read or replace lives in SdlCache, such as Products, which ResetProductCache sets to null
 * and ReloadProducts refills.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using BelraBex;
using SBase;

namespace SelreDor {

    public partial class SelreDor {

        /// <summary>
        /// Forwards the accommodation flag, product ID, linked-extras flag and delete-all flag to
        /// the month-rate object's own Save and returns its bool; pMonthRates is taken by ref, so
        /// the caller's variable reflects whatever state Save leaves it in.
        /// </summary>
        public bool SaveMonthRates(ref SdhMonthRates pMonthRates, bool pIsAccom, int pProductID, bool pIsLinkedRateExtras, bool pDeleteAll) {
            try {
                BypassCrossDomain();
                return pMonthRates.Save(pIsAccom, pProductID, pIsLinkedRateExtras, pDeleteAll);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Gives Save the previous unit count, pOldNumUnits, next to the object's current values;
        /// unlike the ref saves in this class, the stock record is a plain parameter and only the
        /// returned bool reports the outcome.
        /// </summary>
        public bool SaveGoodsOnHand(GoodsOnHand pGoodsOnHand, int pOldNumUnits) {
            try {
                BypassCrossDomain();
                return pGoodsOnHand.Save(pOldNumUnits);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the venue record through its own Save and returns that bool; the ref parameter
        /// lets the caller keep the instance as Save leaves it.
        /// </summary>
        public bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo) {
            try {
                BypassCrossDomain();
                return pVenueInfo.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the check-in app field list straight from the static
        /// SdlVenueInfo.GetCheckInAppFieldsData; SaveCheckInAppFieldsData below writes such a list
        /// back.
        /// </summary>
        public List<SdlVenueInfo.CheckInAppFieldsData> GetCheckInAppFieldsData() {
            try {
                BypassCrossDomain();
                return SdlVenueInfo.GetCheckInAppFieldsData();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Writes the field list through SdlVenueInfo.SaveCheckInAppFieldsData and returns nothing,
        /// so a failure reaches the caller only as an exception, an ApplicationException arriving
        /// as a fault.
        /// </summary>
        public void SaveCheckInAppFieldsData(List<SdlVenueInfo.CheckInAppFieldsData> pFieldsData) {
            try {
                BypassCrossDomain();
                SdlVenueInfo.SaveCheckInAppFieldsData(pFieldsData);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Looks up a survey by its review ID string and passes -1 in the numeric survey ID slot of
        /// SdlContact.GetSurvey.
        /// </summary>
        public Structs.Survey GetSurvey(string pBDCReviewID) {
            try {
                BypassCrossDomain();
                return SdlContact.GetSurvey(pBDCReviewID, -1);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Counterpart of GetSurvey with the slots swapped: the review ID slot gets an empty string
        /// and the numeric slot gets pSurveyID.
        /// </summary>
        public Structs.Survey GetSurvey1(int pSurveyID) {
            try {
                BypassCrossDomain();
                return SdlContact.GetSurvey("", pSurveyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the note with the acting user's ID passed to SdlNote.Save and returns its bool;
        /// the note is not a ref parameter here.
        /// </summary>
        public bool SaveNote(SdlNote pNote, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return pNote.Save(pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Nothing is loaded here beyond what the parameterless SdhBankPayments constructor does;
        /// the constructor runs inside the try, so an ApplicationException it throws still becomes
        /// a fault.
        /// </summary>
        public SdhBankPayments LoadBankPayments() {
            try {
                BypassCrossDomain();
                return new SdhBankPayments();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Delegates reference generation for the given BankswitchType to
        /// SdhBankPayments.RandomRefNumber and returns its string unchanged.
        /// </summary>
        public string GetRandomReferenceNumber(Enums.BankswitchType pType) {
            try {
                BypassCrossDomain();
                return SdhBankPayments.RandomRefNumber(pType);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the value BelraBex.SHD.PMS2SHD.GetePayID gives for pVenueID; the namespace path
        /// is spelled out in full at the call.
        /// </summary>
        public string GetePayID(int pVenueID) {
            try {
                BypassCrossDomain();
                return BelraBex.SHD.PMS2SHD.GetePayID(pVenueID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the bool from the payment object's own Save; the object is a plain parameter,
        /// not ref.
        /// </summary>
        public bool SaveBankPayment(SdhBankPayments pBankPayment) {
            try {
                BypassCrossDomain();
                return pBankPayment.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reads the forex date from the cached SdlCache.ActiveVenue; SetVenueForexRate below
        /// writes a date through a venue object the caller passes in.
        /// </summary>
        public DateTime GetForexDate() {
            try {
                BypassCrossDomain();
                return SdlCache.ActiveVenue.GetForexDate();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdhCurrency from its parameterless constructor; SaveCurrency and
        /// DeleteCurrency below act on such an object.
        /// </summary>
        public SdhCurrency LoadCurrency() {
            try {
                BypassCrossDomain();
                return new SdhCurrency();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the currency and returns Save's bool; the ref parameter hands the caller the
        /// instance as Save left it.
        /// </summary>
        public bool SaveCurrency(ref SdhCurrency pCurrency) {
            try {
                BypassCrossDomain();
                return pCurrency.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Always reports true once SetForexDate returns, since that call gives no result; failure
        /// shows only as an exception. It acts on the caller's venue object, not on the
        /// SdlCache.ActiveVenue that GetForexDate reads.
        /// </summary>
        public bool SetVenueForexRate(ref SdlVenueInfo pVenueInfo, DateTime pDate) {
            try {
                BypassCrossDomain();
                pVenueInfo.SetForexDate(pDate);
                return true;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the bool from the currency object's own Delete.
        /// </summary>
        public bool DeleteCurrency(SdhCurrency pCurrency) {
            try {
                BypassCrossDomain();
                return pCurrency.Delete();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Builds the favourites set for one user through the SdlReportFavorites(int) constructor;
        /// the header methods below take this object back by ref together with the user ID.
        /// </summary>
        public SdlReportFavorites LoadReportFavourites(int pUserID) {
            try {
                BypassCrossDomain();
                return new SdlReportFavorites(pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves every favourite for pUserID through SaveAll and returns its bool; by ref, so the
        /// caller keeps the instance as SaveAll leaves it.
        /// </summary>
        public bool SaveAllReportFavorites(ref SdlReportFavorites pReportFavorites, int pUserID) {
            try {
                BypassCrossDomain();
                return pReportFavorites.SaveAll(pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Adds report pReportID through the struct's own AddReport; taking it by ref means the
        /// caller's copy reflects the change whether Structs.ReportStruct is a value type or a
        /// reference type.
        /// </summary>
        public bool AddReport(ref Structs.ReportStruct pReportStruct, int pReportID) {
            try {
                BypassCrossDomain();
                return pReportStruct.AddReport(pReportID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same shape as AddReport, calling RemoveReport(pReportID) on the caller's report struct
        /// by ref and returning its bool.
        /// </summary>
        public bool RemoveReport(ref Structs.ReportStruct pReportStruct, int pReportID) {
            try {
                BypassCrossDomain();
                return pReportStruct.RemoveReport(pReportID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Adds a favourites header for pUserID through AddHeader and returns its bool; the ref
        /// lets the new header state reach the caller.
        /// </summary>
        public bool AddReportHeader(ref SdlReportFavorites pReportFavorites, int pUserID) {
            try {
                BypassCrossDomain();
                return pReportFavorites.AddHeader(pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Removes header pReportFavoriteID for pUserID through RemoveHeader; both IDs go through
        /// as given and the bool is returned.
        /// </summary>
        public bool RemoveReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, int pUserID) {
            try {
                BypassCrossDomain();
                return pReportFavorites.RemoveHeader(pReportFavoriteID, pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Renames header pReportFavoriteID to pName for pUserID; RenameHeader gives no result, so
        /// this method has no success value and failure shows only as an exception.
        /// </summary>
        public void RenameReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, string pName, int pUserID) {
            try {
                BypassCrossDomain();
                pReportFavorites.RenameHeader(pReportFavoriteID, pName, pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Fetches debtor ledger report data for one reconciliation ID from SdlMonthEnds; the
        /// deposit and guest ledger methods below make the same call for their ledgers.
        /// </summary>
        public Structs.AccountingReconStruct GetDebtorLedgerReportData(int pReconID) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.GetDebtorLedgerReportData(pReconID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Deposit ledger counterpart of GetDebtorLedgerReportData: the same reconciliation ID goes
        /// in and an AccountingReconStruct comes back.
        /// </summary>
        public Structs.AccountingReconStruct GetDepositLedgerReportData(int pReconID) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.GetDepositLedgerReportData(pReconID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Guest ledger counterpart, again keyed only by pReconID.
        /// </summary>
        public Structs.AccountingReconStruct GetGuestLedgerReportData(int pReconID) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.GetGuestLedgerReportData(pReconID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reconciliation ID, the month-end flag and the three opening balances
        /// pGL_Opening, pTB_Opening and pHotel_Opening in that order; all three are decimal, so a
        /// swapped order would still compile and write the wrong balance.
        /// </summary>
        public bool UpdateTBBalances(int pReconID, bool pIsMonthEnd, decimal pGL_Opening, decimal pTB_Opening, decimal pHotel_Opening) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.UpdateTBBalances(pReconID, pIsMonthEnd, pGL_Opening, pTB_Opening, pHotel_Opening);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Sets the opening and debtor-ledger opening balances for pReconID; both are decimal, so
        /// their order here is all that ties each value to its slot in
        /// SdlMonthEnds.UpdateReconBalances.
        /// </summary>
        public bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.UpdateReconBalances(pReconID, pOpeningBalance, pDebtorLedgerOpening);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// The callee is SdlMonthEnds.GetAccountingLedgerBalances, which takes the ledger struct by
        /// ref; the ref chain carries the filled values back to the caller along with the bool.
        /// </summary>
        public bool GetAccountingReconBalances(ref Structs.AccountingReconStruct pAccountingLedger) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.GetAccountingLedgerBalances(ref pAccountingLedger);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Asks SdhInvoice.IsValidInvoiceDate whether pDateTime may be used as an invoice date and
        /// returns the answer as is.
        /// </summary>
        public bool IsValidInvoiceDate(DateTime pDateTime) {
            try {
                BypassCrossDomain();
                return SdhInvoice.IsValidInvoiceDate(pDateTime);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls ReservationRates.DeleteReservationRates with only the reservation ID and returns
        /// its bool.
        /// </summary>
        public bool DeleteReservationDayRates(int pReservationID) {
            try {
                BypassCrossDomain();
                return ReservationRates.DeleteReservationRates(pReservationID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlMonthEnds.MustPerformDayEnd's answer; no arguments are passed, so the caller
        /// has no say in what is checked.
        /// </summary>
        public bool MustPerformDayEnd() {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.MustPerformDayEnd();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the export data for one accounting type and reconciliation;
        /// AccountingSummarySalesExport below calls the same SdlMonthEnds method itself before
        /// exporting.
        /// </summary>
        public Structs.AccountingExportStruct GetAcountingSummaryData(Enums.ReportAccountingType pType, int pReconID) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.GetAcountingSummaryData(pType, pReconID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Creates an SdlPastelExport for this one call and passes it the GRV invoices, the
        /// invoices and the date; the instance is dropped once its bool is returned.
        /// </summary>
        public bool AccountingSummarySuppliersExport(List<Structs.AccountingGRVInvoices> pGRVInvoices, List<SdhInvoice> pInvoices, DateTime pDate) {
            try {
                BypassCrossDomain();
                return new SdlPastelExport().AccountingSummarySuppliersExport(pGRVInvoices, pInvoices, pDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Works in two steps on the server: it loads the summary for pAccountingType and pReconID,
        /// then exports only its Transactions and ExportDate through a new SdlPastelExport. Unlike
        /// AccountingSummarySalesExport1, it does not set RecondID on the exporter.
        /// </summary>
        public bool AccountingSummarySalesExport(Enums.ReportAccountingType pAccountingType, int pReconID) {
            try {
                BypassCrossDomain();
                // If this load throws an ApplicationException, no export is attempted and the
                // caller receives a fault.
                Structs.AccountingExportStruct lData = SdlMonthEnds.GetAcountingSummaryData(pAccountingType, pReconID);
                return new SdlPastelExport().AccountingSummarySalesExport(lData.Transactions, lData.ExportDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uses data the caller already holds, so nothing is reloaded; the object initializer sets
        /// RecondID to pReconID before AccountingSummarySalesExport runs on that same instance.
        /// </summary>
        public bool AccountingSummarySalesExport1(Structs.AccountingExportStruct pData, int pReconID) {
            try {
                BypassCrossDomain();
                return new SdlPastelExport() { RecondID = pReconID }.AccountingSummarySalesExport(pData.Transactions, pData.ExportDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reservation ID, date, reason text and acting user to
        /// SdhTransaction.CancelDayRateTransactionsForDate in that order and returns its bool.
        /// </summary>
        public bool CancelDayRateTransactionsForDate(int pReservationID, DateTime pForDate, string pReason, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhTransaction.CancelDayRateTransactionsForDate(pReservationID, pForDate, pReason, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Forwards the reservation ID, pEntireGroup as given and the acting user to
        /// SdhReservation.ConvertToWaitlist.
        /// </summary>
        public bool ConvertToWaitlist(int pReservationID, bool pEntireGroup, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhReservation.ConvertToWaitlist(pReservationID, pEntireGroup, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Fixes the first argument of SdhDebtor.GetVerificationTransactionsDataTable to false and
        /// passes the verify struct through; several methods below pin the same leading false on
        /// their callees.
        /// </summary>
        public DataTable GetVerificationTransactionsDataTable(Structs.TransactionsVerifyStruct pTransVerify) {
            try {
                BypassCrossDomain();
                return SdhDebtor.GetVerificationTransactionsDataTable(false, pTransVerify);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns every reservation transaction as a DataTable from SdhDebtor; no filter arguments
        /// are passed.
        /// </summary>
        public DataTable GetAllReservationsTransactionsDataTable() {
            try {
                BypassCrossDomain();
                return SdhDebtor.GetAllReservationTransactionsDataTable();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Forwards the caller's filters with a leading false added.
        /// GetActiveOutReservationsDataTable reuses the same callee with fixed values in place of
        /// most of these filters.
        /// </summary>
        public DataTable GetReservationDebtorsByResStatusDataTable(bool pVerifyZeroValueAccom, int pReservationStatusID, int pAccountID, DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return SdhDebtor.GetResDebtorsByResStatusDataTable(false, pVerifyZeroValueAccom, pReservationStatusID, pAccountID, pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads stock takes through the one-argument StockTakeSchedule.LoadStockTakes;
        /// GetIncompleteStockTakesDataTable uses a longer overload that adds an SQL filter.
        /// </summary>
        public DataTable GetStockTakesDataTable(bool pActive) {
            try {
                BypassCrossDomain();
                return StockTakeSchedule.LoadStockTakes(pActive);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the transaction ID list, the target POS tab ID and the acting user to
        /// SdhTransaction.TransferTransToPOS.
        /// </summary>
        public bool TransferTransactionToPOS(List<int> pTransactionIDs, int pPosTabID, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhTransaction.TransferTransToPOS(pTransactionIDs, pPosTabID, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns every dashboard item from Dashboard.LoadAllDashboardItems;
        /// GetUserDashboardItemsSetup returns the per-user list.
        /// </summary>
        public List<Structs.DashboardItem> LoadAllDashboardItems() {
            try {
                BypassCrossDomain();
                return Dashboard.LoadAllDashboardItems();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the date range straight to Dashboard.GetAllReservationsSummary; no order check
        /// between start and end happens here.
        /// </summary>
        public List<Dashboard.AllReservationsStruct> GetAllReservationsDashboardSummary(DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return Dashboard.GetAllReservationsSummary(pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Arrivals and departures summary for the range, built by
        /// Dashboard.GetArrivalDeparturesSummary.
        /// </summary>
        public List<Dashboard.ArrivalsDeparturesStruct> GetArrivalDeparturesDashboardSummary(DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return Dashboard.GetArrivalDeparturesSummary(pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// The ReservationBreakdownType value and the date range are handed to
        /// Dashboard.GetReservationsBreakdownData unchanged.
        /// </summary>
        public List<Dashboard.ReservationsBreakdownModel> GetReservationsBreakdownDashboardData(Enums.ReservationBreakdownType pResType, DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return Dashboard.GetReservationsBreakdownData(pResType, pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Income analysis for a day-end ID and date range; pIncludeCompTypes goes through as the
        /// fourth argument.
        /// </summary>
        public Dashboard.IncomeAnalysisModel GetIncomeAnalysisDashboardData(int pDayEndID, DateTime pStartDate, DateTime pEndDate, bool pIncludeCompTypes) {
            try {
                BypassCrossDomain();
                return Dashboard.GetIncomeAnalysisData(pDayEndID, pStartDate, pEndDate, pIncludeCompTypes);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Occupancy analysis rows for the range from Dashboard.GetOccupancyAnalysisData.
        /// </summary>
        public List<Dashboard.OccupancyAnalysisModel> GetOccupancyAnalysisDashboardData(DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return Dashboard.GetOccupancyAnalysisData(pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Revenue report for a product type and range; the commission flag sits second, before the
        /// dates, in both this signature and the callee's.
        /// </summary>
        public Dashboard.RevenueReportModel GetRevenueReportDashboardData(int pProductType, bool pIncludeCommission, DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return Dashboard.GetRevenueReportData(pProductType, pIncludeCommission, pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the dashboard items set up for pUserID through Dashboard.GetUserDashboardItems.
        /// </summary>
        public List<Structs.DashboardItem> GetUserDashboardItemsSetup(int pUserID) {
            try {
                BypassCrossDomain();
                return Dashboard.GetUserDashboardItems(pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Management alerts for the range come back as one Dashboard.ManagementAlerts object.
        /// </summary>
        public Dashboard.ManagementAlerts GetDashboardManagementAlerts(DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return Dashboard.GetManagementAlerts(pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes a leading false and casts the callee's result to
        /// List&lt;Structs.UnInvoicedCheckedOutReservations&gt;; an InvalidCastException from that
        /// cast is not an ApplicationException, so it would leave without becoming a fault.
        /// </summary>
        public List<Structs.UnInvoicedCheckedOutReservations> GetUnInvoicedCheckedOutResers(DateTime pStartDate, bool pInclActiveOut, bool pInclInHouse) {
            try {
                BypassCrossDomain();
                return (List<Structs.UnInvoicedCheckedOutReservations>)SdhReservation.GetUnInvoicedCheckedOutResers(false, pStartDate, pInclActiveOut, pInclInHouse);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reuses GetResDebtorsByResStatusDataTable with both flags false, the ActiveOut status
        /// cast to int and -1 as the account ID, so only the date range varies;
        /// GetReservationDebtorsByResStatusDataTable lets the caller set each of these.
        /// </summary>
        public DataTable GetActiveOutReservationsDataTable(DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return SdhDebtor.GetResDebtorsByResStatusDataTable(false, false, (int)Enums.ReservationStatus.ActiveOut, -1, pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Notes out of date at pDate, with false passed first and the Dashboard result cast to
        /// List&lt;SdlNote&gt;, as in the other dashboard list methods here.
        /// </summary>
        public List<SdlNote> GetOutOfDateNotes(DateTime pDate) {
            try {
                BypassCrossDomain();
                return (List<SdlNote>)Dashboard.GetOutOfDateNotes(false, pDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Super users from Dashboard.GetSuperUsers(false), cast to List&lt;SdlUser&gt;.
        /// </summary>
        public List<SdlUser> GetSuperUsers() {
            try {
                BypassCrossDomain();
                return (List<SdlUser>)Dashboard.GetSuperUsers(false);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Rate names for pDate from Dashboard.GetExpiryRates, with the same leading false and list
        /// cast.
        /// </summary>
        public List<SdhRateName> GetExpiryRates(DateTime pDate) {
            try {
                BypassCrossDomain();
                return (List<SdhRateName>)Dashboard.GetExpiryRates(false, pDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        public DataTable GetIncompleteStockTakesDataTable(DateTime pDate) {
            try {
                BypassCrossDomain();
                // A completed schedule due by pDate whose mismatched row has IsTransCreated false
                // gives ISNULL(false, true) = false, and false <> true keeps it; a schedule with
                // no mismatched row gives ISNULL(NULL, true) = true and is left out.
                return StockTakeSchedule.LoadStockTakes(true, " AND IsCompleted=" + Utils.SQLBoolean(true) + " AND ScheduledDateTime<=@Date" + " AND ISNULL((SELECT TOP 1 IsTransCreated FROM SdlStockTake WHERE SdlStockTake.ScheduleID=SdlStockSchedule.ScheduleID AND BalanceAvailable <> UnitsRecorded)," + Utils.SQLBoolean(true) + ")<>" + Utils.SQLBoolean(true), pDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Products without a cost price as of pDate, from Dashboard with a leading false and cast
        /// to the model list.
        /// </summary>
        public List<Dashboard.ProductNoCostPriceModel> GetProductsNoCostPrice(DateTime pDate) {
            try {
                BypassCrossDomain();
                return (List<Dashboard.ProductNoCostPriceModel>)Dashboard.GetProductsNoCostPrice(false, pDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Opens a new PosSocketAPI for this single call and returns its in-house guest list; the
        /// instance is discarded afterwards.
        /// </summary>
        public List<Structs.POSRemoteResInHouseGuests> GetPosRemoteInHouseReservations() {
            try {
                BypassCrossDomain();
                return new PosSocketAPI().GetInHouseGuests();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Unprocessed products for a reservation, account and contact from
        /// SdhPosTab.GetResUnProcessedProducts; the three IDs go in the given order.
        /// </summary>
        public List<Structs.ReservationProductDetails> GetReservationsUnProcessedProducts(int pResID, int pAccID, int pContactID) {
            try {
                BypassCrossDomain();
                return SdhPosTab.GetResUnProcessedProducts(pResID, pAccID, pContactID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same per-call PosSocketAPI pattern as GetPosRemoteInHouseReservations, returning the
        /// remote accounts.
        /// </summary>
        public List<Structs.POSRemoteResAccount> GetPosRemoteAccounts() {
            try {
                BypassCrossDomain();
                return new PosSocketAPI().GetAccounts();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Posts the tab through a new PosSocketAPI. pErrMessage is ref in this signature but is
        /// passed to PostTable as out, so any incoming value is ignored and PostTable sets it on
        /// every normal return.
        /// </summary>
        public bool PostPosTabToRemoteServer(SdhPosTab pPosTab, int pResID, string pAccNumber, ref string pErrMessage, Dictionary<int, int> pSwappedTransactions) {
            try {
                BypassCrossDomain();
                return new PosSocketAPI().PostTable(pPosTab, pResID, pAccNumber, out pErrMessage, pSwappedTransactions);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns CanBeUsed from a freshly built PosSocketAPI, so the answer reflects whatever
        /// that constructor sets up at call time.
        /// </summary>
        public bool PosRemoteServerCanBeUsed() {
            try {
                BypassCrossDomain();
                return new PosSocketAPI().CanBeUsed;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls the instance method LoadAll on a throwaway SdlCashDenominations with
        /// pIncludeInActive and returns its list.
        /// </summary>
        public List<SdlCashDenominations> LoadAllCashDemoninations(bool pIncludeInActive) {
            try {
                BypassCrossDomain();
                return new SdlCashDenominations().LoadAll(pIncludeInActive);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns Load's result for pCashDenominationID, not the instance constructed to call it.
        /// </summary>
        public SdlCashDenominations LoadCashDemonination(int pCashDenominationID) {
            try {
                BypassCrossDomain();
                return new SdlCashDenominations().Load(pCashDenominationID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the denomination with the acting user ID and returns Save's bool; by ref, the
        /// caller keeps the instance as Save leaves it.
        /// </summary>
        public bool SaveCashDemonination(ref SdlCashDenominations pCashDemonination, int pActiveUser) {
            try {
                BypassCrossDomain();
                return pCashDemonination.Save(pActiveUser);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads one modifier rule by ID through the static SdlModifierRules.Load(int).
        /// </summary>
        public SdlModifierRules LoadModifierRule(int pActiveRuleID) {
            try {
                BypassCrossDomain();
                return SdlModifierRules.Load(pActiveRuleID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// The parameterless static Load overload returns the list; which rules it picks is decided
        /// inside SdlModifierRules.
        /// </summary>
        public List<SdlModifierRules> LoadModifierRules() {
            try {
                BypassCrossDomain();
                return SdlModifierRules.Load();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls LoadAll with -1 in the product slot and the inactive flag;
        /// LoadProductModifierRules puts a real product ID in that slot.
        /// </summary>
        public List<SdlModifierRules> LoadAllModifierRules(bool pInclInActive) {
            try {
                BypassCrossDomain();
                return SdlModifierRules.LoadAll(-1, pInclInActive);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same call as LoadAllModifierRules, LoadAll(-1, pInclInActive), under a separate name.
        /// </summary>
        public List<SdlModifierRules> LoadAllModifierRulesWeb(bool pInclInActive) {
            try {
                BypassCrossDomain();
                return SdlModifierRules.LoadAll(-1, pInclInActive);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Rules for one product: pProductID fills the slot that the two LoadAll wrappers above set
        /// to -1.
        /// </summary>
        public List<SdlModifierRules> LoadProductModifierRules(int pProductID, bool pInclInActive) {
            try {
                BypassCrossDomain();
                return SdlModifierRules.LoadAll(pProductID, pInclInActive);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the rule with the acting user ID and returns Save's bool; the ref keeps the
        /// caller's instance in step.
        /// </summary>
        public bool SaveModifierRule(ref SdlModifierRules pModifierRule, int pActiveUser) {
            try {
                BypassCrossDomain();
                return pModifierRule.Save(pActiveUser);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads one POS rate rule by ID through SdlPOSRateRules.Load(int).
        /// </summary>
        public SdlPOSRateRules LoadPOSRateRule(int pActiveRuleID) {
            try {
                BypassCrossDomain();
                return SdlPOSRateRules.Load(pActiveRuleID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the list from the parameterless static Load overload.
        /// </summary>
        public List<SdlPOSRateRules> LoadPOSRateRules() {
            try {
                BypassCrossDomain();
                return SdlPOSRateRules.Load();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Full LoadAll call with the caller's product ID, category flag, inactive flag and
        /// terminal number; the two wrappers below fix the first two to -1 and false.
        /// </summary>
        public List<SdlPOSRateRules> LoadPOSRateRules1(int pProductID, bool pIsCatogary, bool pInclInActive, string pTerminalNo) {
            try {
                BypassCrossDomain();
                return SdlPOSRateRules.LoadAll(pProductID, pIsCatogary, pInclInActive, pTerminalNo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// LoadAll(-1, false, ...), so only the inactive flag and terminal number vary.
        /// </summary>
        public List<SdlPOSRateRules> LoadAllPOSRateRules(bool pInclInActive, string pTerminalNo) {
            try {
                BypassCrossDomain();
                return SdlPOSRateRules.LoadAll(-1, false, pInclInActive, pTerminalNo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same arguments as LoadAllPOSRateRules: -1, false, the inactive flag and the terminal
        /// number.
        /// </summary>
        public List<SdlPOSRateRules> LoadAllPOSRateRulesWeb(bool pInclInActive, string pTerminalNo) {
            try {
                BypassCrossDomain();
                return SdlPOSRateRules.LoadAll(-1, false, pInclInActive, pTerminalNo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the POS rate rule for the acting user and returns Save's bool; the ref carries the
        /// instance back.
        /// </summary>
        public bool SavePOSRateRule(ref SdlPOSRateRules pPOSRateRule, int pActiveUser) {
            try {
                BypassCrossDomain();
                return pPOSRateRule.Save(pActiveUser);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns what Load gives when called on a new AutoCancelReservations, not the constructed
        /// object itself.
        /// </summary>
        public AutoCancelReservations LoadAutoCancelReservationsData() {
            try {
                BypassCrossDomain();
                return new AutoCancelReservations().Load();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the auto-cancel settings through the object's own Save and returns its bool.
        /// </summary>
        public bool SaveAutoCancelReservationsData(AutoCancelReservations pAutoCancelReservationData) {
            try {
                BypassCrossDomain();
                return pAutoCancelReservationData.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Has no parameters and returns nothing; the pass itself runs in DoAutoCancelReservations.
        /// </summary>
        public void AutoCancelReservations() {
            try {
                BypassCrossDomain();
                // The BelraBex prefix is required: inside this class the bare name
                // AutoCancelReservations would bind to this method, not to the type.
                BelraBex.AutoCancelReservations.DoAutoCancelReservations();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Builds the document in two ordered steps: the SdhHTMLDoc(int) constructor takes
        /// pHTMLDocID, then AddVariables receives that ID again with the reservation, contact,
        /// account, invoice and user IDs plus the doc type, invoice type, group, email and
        /// environment settings.
        /// </summary>
        public SdhHTMLDoc LoadHTMLDocWithVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, Enums.Environment pEnvironment) {
            try {
                BypassCrossDomain();
                SdhHTMLDoc lHTMLDoc = new SdhHTMLDoc(pHTMLDocID);
                lHTMLDoc.AddVariables(pHTMLDocID, pReservationID, pContactID, pAccountID, pInvoiceID, pActiveUserID, pHTMLDocType, pInvoiceType, pUseGroupPax, pEmail, pEnvironment);
                // The document is returned only after AddVariables has run, so the caller gets it
                // with the variables applied.
                return lHTMLDoc;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Sends the caller's email struct through SdlMapiEmail.SendServer and returns its bool.
        /// </summary>
        public bool SendEmail(Structs.Email pEmail) {
            try {
                BypassCrossDomain();
                return SdlMapiEmail.SendServer(pEmail);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Searches delivery contacts with the given criteria through
        /// PosDelivery.PosDeliverySearchContact.
        /// </summary>
        public List<Structs.DeliveryContact> PosDeliveryPersonSearch(Structs.ContactSearchCriteria pCriteria) {
            try {
                BypassCrossDomain();
                return PosDelivery.PosDeliverySearchContact(pCriteria);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Deliveries for pContactID, with pCount passed through to
        /// PosDelivery.LoadContactDeliveries.
        /// </summary>
        public List<PosDelivery> LoadPosDeliveries(int pContactID, int pCount) {
            try {
                BypassCrossDomain();
                return PosDelivery.LoadContactDeliveries(pContactID, pCount);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Finds a delivery by its POS tab ID; LoadPosDelivery1 looks one up by delivery ID
        /// instead.
        /// </summary>
        public PosDelivery LoadPosDelivery(int pPosTabID) {
            try {
                BypassCrossDomain();
                return PosDelivery.LoadByPosTabID(pPosTabID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Finds a delivery by pDeliveryID through PosDelivery.LoadByDeliveryID.
        /// </summary>
        public PosDelivery LoadPosDelivery1(int pDeliveryID) {
            try {
                BypassCrossDomain();
                return PosDelivery.LoadByDeliveryID(pDeliveryID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Save is called for its effect and DeliveryID is read afterwards, so the int returned is
        /// the ID the object holds once Save has run.
        /// </summary>
        public int SavePosDelivery(PosDelivery pPosDelivery, int pActiveUserID) {
            try {
                BypassCrossDomain();
                pPosDelivery.Save(pActiveUserID);
                return pPosDelivery.DeliveryID;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reads CurrencySymbol from SdlCache.ActiveVenueFromDB, a different cache property from
        /// the SdlCache.ActiveVenue that GetActiveVenue returns.
        /// </summary>
        public string GetCurrencySymbol() {
            try {
                BypassCrossDomain();
                return SdlCache.ActiveVenueFromDB.CurrencySymbol;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the transaction, recipe and storage area IDs with a decimal quantity to
        /// Recipes.SaveRecipeSalesData.
        /// </summary>
        public bool SaveRecipeSalesData(int pTransactionID, int pRecipeID, int pStorageAreaID, decimal pQuantity) {
            try {
                BypassCrossDomain();
                return Recipes.SaveRecipeSalesData(pTransactionID, pRecipeID, pStorageAreaID, pQuantity);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// The out message is first in this signature but last in SdlMonthEnds.CanExport, so the
        /// arguments are reordered at the call; the callee must set pMessage on every normal
        /// return.
        /// </summary>
        public bool CanExport(out string pMessage, Enums.ReportAccountingType pReportAccountingType, int pExportID) {
            try {
                BypassCrossDomain();
                return SdlMonthEnds.CanExport(pReportAccountingType, pExportID, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the order number string produced by
        /// GoodsReceivedHeader.GenerateNewInternalOrderNumber.
        /// </summary>
        public string GenerateNewInternalOrderNumber() {
            try {
                BypassCrossDomain();
                return GoodsReceivedHeader.GenerateNewInternalOrderNumber();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Room rate details for the listed rate name IDs from SdhMonthRates.GetRoomRateInfo.
        /// </summary>
        public List<Structs.RoomRateInfo> GetRoomRateInfo(List<int> pRateNameIDs) {
            try {
                BypassCrossDomain();
                return SdhMonthRates.GetRoomRateInfo(pRateNameIDs);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls loadall on a new SdlGLCode with an empty string argument and returns the resulting
        /// list.
        /// </summary>
        public List<SdlGLCode> LoadGLCodes() {
            try {
                BypassCrossDomain();
                return new SdlGLCode().loadall("");
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the caller's struct to SdhBankPayments.GetPayGateURL and returns the URL string
        /// it builds.
        /// </summary>
        public string GetPayGateURL(Structs.PayGateStruct pPayGateStruct) {
            try {
                BypassCrossDomain();
                return SdhBankPayments.GetPayGateURL(pPayGateStruct);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Currency choices as combo structs from SuhZapperInterFace.getZapperCurrencies.
        /// </summary>
        public List<Structs.ComboStruct> GetZapperCurrencies() {
            try {
                BypassCrossDomain();
                return SuhZapperInterFace.getZapperCurrencies();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns one SdhTransaction for the site and POS tab; the site ID is a long despite the
        /// name pSiteIDint.
        /// </summary>
        public SdhTransaction GetZapperPayments(long pSiteIDint, int pPosTabID) {
            try {
                BypassCrossDomain();
                return SuhZapperInterFace.GetZapperPayments(pSiteIDint, pPosTabID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Wraps the QR image in a new SdlImage for the caller.
        /// </summary>
        public SdlImage GetZapperQRCode(List<SdhTransaction> pTrans, decimal pBalDue, long pSiteID) {
            try {
                BypassCrossDomain();
                SdlImage lImage = new SdlImage();
                // The cast uses as, so a result that is not a System.Drawing.Bitmap leaves Image
                // null instead of throwing.
                lImage.Image = SuhZapperInterFace.GetZapperQRCode(pTrans, pBalDue, pSiteID) as System.Drawing.Bitmap;
                return lImage;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the acting user to SdhReservation.DoAutoMoveTempBookings and returns nothing, so
        /// callers learn of failure only through an exception.
        /// </summary>
        public void DoAutoMoveTempBookings(int pActiveUserID) {
            try {
                BypassCrossDomain();
                SdhReservation.DoAutoMoveTempBookings(pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Outstanding balance rows for the date range and status ID, straight from
        /// SdhReservation.GetOutstandingBalanceReportData.
        /// </summary>
        public List<Structs.OutstandingBalanceReportData> GetOutstandingBalanceReportData(DateTime pStartDate, DateTime pEndDate, int pReservationStatusID) {
            try {
                BypassCrossDomain();
                return SdhReservation.GetOutstandingBalanceReportData(pStartDate, pEndDate, pReservationStatusID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls SdlContact.RetrieveBDCGuestReviews, which fills the out message, and returns its
        /// bool.
        /// </summary>
        public bool RetrieveBDCGuestReviews(out string pMessage) {
            try {
                BypassCrossDomain();
                return SdlContact.RetrieveBDCGuestReviews(out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same out-message pattern through SdlContact.RetrieveBDCGRPropertyScores.
        /// </summary>
        public bool RetrieveBDCGRPropertyScores(out string pMessage) {
            try {
                BypassCrossDomain();
                return SdlContact.RetrieveBDCGRPropertyScores(out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the survey struct and acting user to SdlContact.ReplyToBDCReview; pMessage is
        /// first in this signature and last at the call.
        /// </summary>
        public bool ReplyToBDCReview(out string pMessage, Structs.Survey pSurvey, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdlContact.ReplyToBDCReview(pSurvey, pActiveUserID, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the acting user to StockClose.CloseStock and returns its bool.
        /// </summary>
        public bool CloseStock(int pActiveUserID) {
            try {
                BypassCrossDomain();
                return StockClose.CloseStock(pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the closing stock list items from StockClose.GetClosingStockList.
        /// </summary>
        public List<StockClose.StockCloseListItem> GetClosingStockList() {
            try {
                BypassCrossDomain();
                return StockClose.GetClosingStockList();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Report rows for one closing list ID, with the storage area and product IDs passed
        /// through; the row type is declared in StockCloseDetails though the call goes to
        /// StockClose.
        /// </summary>
        public List<StockCloseDetails.StockCloseByStorageAreaStruct> GetStockCloseReportData(int pClosingStockListID, int pStorageAreaID, int pProductID) {
            try {
                BypassCrossDomain();
                return StockClose.GetStockCloseReportData(pClosingStockListID, pStorageAreaID, pProductID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the account ID and a decimal total to SdlAccount.CreditLimitExceeded and returns
        /// its answer.
        /// </summary>
        public bool CreditLimitExceeded(int pAccID, decimal pTotal) {
            try {
                BypassCrossDomain();
                return SdlAccount.CreditLimitExceeded(pAccID, pTotal);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the account, the POS terminal ID and the acting user to
        /// SdhPosTab.PosPrintCreditLimit and returns its bool.
        /// </summary>
        public bool PosPrintCreditLimit(int pAccID, int pPOSTerminalID, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhPosTab.PosPrintCreditLimit(pAccID, pPOSTerminalID, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Checks by the web reservation number string, not by an internal reservation ID.
        /// </summary>
        public bool CheckCCReported(string pWebresNumber) {
            try {
                BypassCrossDomain();
                return SdhReservation.CheckCCReported(pWebresNumber);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Forwards the reservation, report type and pOriginalDateDepart to the static
        /// SdhReservation.CanReportToBookingCom.
        /// </summary>
        public bool CanReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, DateTime pOriginalDateDepart) {
            try {
                BypassCrossDomain();
                return SdhReservation.CanReportToBookingCom(pRes, pReportType, pOriginalDateDepart);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reports through the reservation object the caller already holds; ReportToBookingCom1
        /// loads a fresh one by ID instead.
        /// </summary>
        public bool ReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees) {
            try {
                BypassCrossDomain();
                return pRes.ReportToBookingCom(pReportType, pWaiveNoShowFees);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads the reservation by ID into a new SdhReservation before reporting, so the report
        /// runs on the stored record rather than on any copy the caller holds.
        /// </summary>
        public bool ReportToBookingCom1(int pResID, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees) {
            try {
                BypassCrossDomain();
                SdhReservation lRes = new SdhReservation();
                lRes.Load(pResID);
                return lRes.ReportToBookingCom(pReportType, pWaiveNoShowFees);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the deleted-tables flag, the created-on flag, the date range and the acting user
        /// to SdhPosTab.LoadPosTabs in the callee's order.
        /// </summary>
        public List<SdhPosTab> LoadPosTabs(bool pShowDeletedTables, bool pCreatedOn, DateTime pStartDate, DateTime pEndDate, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhPosTab.LoadPosTabs(pShowDeletedTables, pCreatedOn, pStartDate, pEndDate, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the transaction ID and amount to SdhTransaction.RefundBPayPayment and returns its
        /// response struct.
        /// </summary>
        public Structs.MessagesResponseStruct RefundBPayPayment(int pTranID, decimal pAmount) {
            try {
                BypassCrossDomain();
                return SdhTransaction.RefundBPayPayment(pTranID, pAmount);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Stock planner products for a terminal number from StockPlanner.LoadStockPlannerProducts.
        /// </summary>
        public List<Structs.StockPlannerProduct> LoadStockPlannerProducts(string pTerminalNo) {
            try {
                BypassCrossDomain();
                return StockPlanner.LoadStockPlannerProducts(pTerminalNo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the venue, channel property and hotel code to
        /// ChannelManagement.PullBookingComHotel; the out message moves from first to last position
        /// at the call.
        /// </summary>
        public Structs.ChannelsStruct PullBookingComHotel(out string pMessage, int pVenueID, int ChannelPropertyID, string pHotelCode) {
            try {
                BypassCrossDomain();
                return ChannelManagement.PullBookingComHotel(pVenueID, ChannelPropertyID, pHotelCode, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Channel settings for the venue from ChannelManagement.GetVenueChannelInfos.
        /// </summary>
        public Structs.VenueChannelInfos GetVenueChannelInfos(int pVenueID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.GetVenueChannelInfos(pVenueID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Web products for a venue and channel from WebProduct.GetWebProducts.
        /// </summary>
        public List<WebProduct> GetWebProducts(int pVenueID, int pChannelID) {
            try {
                BypassCrossDomain();
                return WebProduct.GetWebProducts(pVenueID, pChannelID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Specials for the venue through the nested ChannelManagement.ChannelManagementLordalia
        /// class.
        /// </summary>
        public List<Structs.LordaliaSpecial> GetAllSpecials(int pVenueID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetAllSpecials(pVenueID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Web specials for the venue from the same nested class.
        /// </summary>
        public List<SdlChannelVenueSpecial> GetWebSpecials(int pVenueID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetWebSpecials(pVenueID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Room-type facilities with no venue or property filter passed.
        /// </summary>
        public List<WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities() {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetAllRoomTypeFacilities();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Policy setups for a venue and channel property.
        /// </summary>
        public List<WebRoomType.PolicySetup> GetPolicySetups(int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetPolicySetups(pVenueID, pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Promotions for a venue and channel property; UploadBDCPromotions sends such a list back.
        /// </summary>
        public List<BDCPromotion> GetBDCPromotions(int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetBDCPromotions(pVenueID, pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uploads the promotion list; the callee fills pMessage, which is declared first here and
        /// passed last.
        /// </summary>
        public bool UploadBDCPromotions(out string pMessage, List<BDCPromotion> pBDCPromotions) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.UploadBDCPromotions(pBDCPromotions, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Opportunities for a venue and channel property.
        /// </summary>
        public List<BDCOpportunity> GetBDCOpportunities(int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetBDCOpportunities(pVenueID, pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uploads one opportunity with the same out-message pattern.
        /// </summary>
        public bool UploadOpportunity(out string pMessage, BDCOpportunity pBDCOpportunity) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.UploadOpportunity(pBDCOpportunity, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the nested class's bool for the venue and channel property.
        /// </summary>
        public bool GetBookingComCAPIAuthorised(int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetBookingComCAPIAuthorised(pVenueID, pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Hotel code string for a channel property.
        /// </summary>
        public string GetHotelCode(int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.GetHotelCode(pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uploads room type info for the channel property with the interface user ID; the message
        /// is out.
        /// </summary>
        public bool UploadBookingComRoomTypeInfo(out string pMessage, ChannelProperty pChannelProperty, int pInterfaceUserID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.UploadBookingComRoomTypeInfo(pChannelProperty, pInterfaceUserID, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uploads rate info by channel property ID alone, with the message out.
        /// </summary>
        public bool UploadBookingComRateInfo(out string pMessage, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.UploadBookingComRateInfo(pChannelPropertyID, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes pCheckType through unchanged with the channel property ID; the message is out.
        /// </summary>
        public bool CheckBookingComVenueStatus(out string pMessage, int pChannelPropertyID, string pCheckType) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementLordalia.CheckBookingComVenueStatus(pChannelPropertyID, pCheckType, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Web room types through the nested ChannelManagement.ChannelManagementRooms class.
        /// </summary>
        public List<WebRoomType> GetWebRoomTypes(int pVenueID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementRooms.GetWebRoomTypes(pVenueID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Goes through the outer ChannelManagement class with a rate name and channel ID, unlike
        /// UploadBookingComRateInfo, which uses the nested class and a channel property ID.
        /// </summary>
        public bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UploadRateInfo(pRateNameID, pChannelID, pOwnWebsiteChannel, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uploads policy setups through ChannelManagementRooms; pToBookingCom goes through with
        /// the venue and channel property IDs.
        /// </summary>
        public bool UploadPolicySetups(out string pMessage, List<WebRoomType.PolicySetup> pPolicies, bool pToBookingCom, int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.ChannelManagementRooms.UploadPolicySetups(pPolicies, pToBookingCom, pVenueID, pChannelPropertyID, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// pChannelProperty is passed on by ref, so any change the callee makes to it, or a
        /// replacement object, reaches the caller; pMessage moves from second to last position at
        /// the call.
        /// </summary>
        public bool UploadBookingComVenueInfo(ref ChannelProperty pChannelProperty, out string pMessage, string pGeneralFirstname, string pGeneralLastname, List<string> pPaymentTypes, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UploadBookingComVenueInfo(ref pChannelProperty, pGeneralFirstname, pGeneralLastname, pPaymentTypes, pActiveUserID, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uploads a list of gallery images in one call; UploadGalleryImage below sends a single
        /// image.
        /// </summary>
        public bool UploadGalleryImages(List<SdlImage> pImages, int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UploadGalleryImages(pImages, pVenueID, pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Single-image counterpart of UploadGalleryImages.
        /// </summary>
        public bool UploadGalleryImage(SdlImage pImage, int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UploadGalleryImage(pImage, pVenueID, pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Deletes the gallery images for a venue and channel property through
        /// ChannelManagement.DeleteGalleryImages.
        /// </summary>
        public bool DeleteGalleryImages1(int pVenueID, int pChannelPropertyID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.DeleteGalleryImages(pVenueID, pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uploads the web room type with its image struct; the message is out.
        /// </summary>
        public bool UploadRoomTypeInfo(out string pMessage, WebRoomType pWebRoomType, Structs.RoomTypeImageStruct pImages) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UploadRoomTypeInfo(pWebRoomType, pImages, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Takes VenueID, ChannelID and ChannelPropertyID off the channel property and passes them
        /// with the acting user in the callee's order, the property ID last; a null
        /// pChannelProperty throws NullReferenceException, which is not turned into a fault.
        /// </summary>
        public Structs.ResponseStruct UploadVenueChannelRates(List<Structs.RatesSetup> pRatesSetup, ChannelProperty pChannelProperty, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UploadVenueChannelRates(pRatesSetup, pChannelProperty.VenueID, pChannelProperty.ChannelID, pActiveUserID, pChannelProperty.ChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the channel property and product type IDs to
        /// ChannelManagement.RemoveRoomTypeFromProperty; the message is out.
        /// </summary>
        public bool RemoveRoomTypeFromProperty(out string pMessage, int pChannelPropertyID, int pProductTypeID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.RemoveRoomTypeFromProperty(pChannelPropertyID, pProductTypeID, out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the property name and acting user along with the two IDs to
        /// ChannelManagement.RemoveChannelProperty.
        /// </summary>
        public bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID, string pPropertyName, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.RemoveChannelProperty(pChannelPropertyID, pVenueID, pPropertyName, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Gives the callee both the old and the new hotel code together with the property's IDs,
        /// name and acting user.
        /// </summary>
        public bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pPropertyName, string pOldHotelCode, string pHotelCode, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UpdatePropertyHotelcode(pChannelPropertyID, pVenueID, pPropertyName, pOldHotelCode, pHotelCode, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Two outs, the message and the property ID, are both filled by the callee and move after
        /// the property object at the call.
        /// </summary>
        public bool SaveChannelPropertyInfo(out string pMessage, out int pChannelPropertyID, ChannelProperty pChannelProperty) {
            try {
                BypassCrossDomain();
                return ChannelManagement.SaveChannelPropertyInfo(pChannelProperty, out pMessage, out pChannelPropertyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Converts the list to an array with ToArray for the callee; a null list throws
        /// NullReferenceException before the call.
        /// </summary>
        public bool UploadVenueChannels(out string pMessage, List<Structs.VenueChannelInfo> pVenueChannels) {
            try {
                BypassCrossDomain();
                return ChannelManagement.UploadVenueChannels(pVenueChannels.ToArray(), out pMessage);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Asks GoodsOnHand.StorageAreaHasStock about the storage area and returns its answer.
        /// </summary>
        public bool StorageAreaHasStock(int pStorageAreaID) {
            try {
                BypassCrossDomain();
                return GoodsOnHand.StorageAreaHasStock(pStorageAreaID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Web link data for a reservation and contact; pIsRegForm goes through to
        /// GuestOnlineAccount.GetWebLinkData.
        /// </summary>
        public Structs.GOSWebLinkData GetGOSWebLinkData(int pResID, int pContactID, bool pIsRegForm) {
            try {
                BypassCrossDomain();
                return GuestOnlineAccount.GetWebLinkData(pResID, pContactID, pIsRegForm);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// All seven values go to StockLoss.Save in order; SaveStockLossWeb below makes the same
        /// call with differently named parameters.
        /// </summary>
        public bool SaveStockLoss(int pOriginalTransactionID, int pProductID, int pStorageAreaID, int pSalesDepartmentID, int pPosTabID, decimal pQuantity, string pReason) {
            try {
                BypassCrossDomain();
                return StockLoss.Save(pOriginalTransactionID, pProductID, pStorageAreaID, pSalesDepartmentID, pPosTabID, pQuantity, pReason);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same forwarding to StockLoss.Save as SaveStockLoss.
        /// </summary>
        public bool SaveStockLossWeb(int originalTransactionId, int productId, int storageAreaId, int salesDepartmentId, int posTabId, decimal quantity, string reason) {
            try {
                BypassCrossDomain();
                return StockLoss.Save(originalTransactionId, productId, storageAreaId, salesDepartmentId, posTabId, quantity, reason);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// The assignment of null to SdlCache.Products is the only action here; ReloadProducts
        /// assigns a freshly loaded list instead.
        /// </summary>
        public void ResetProductCache() {
            try {
                BypassCrossDomain();
                SdlCache.Products = null;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the version of the assembly this code runs in, read through reflection.
        /// </summary>
        public Version GetServerVersion() {
            try {
                BypassCrossDomain();
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes that same server assembly version to JalvaVel.FTPClient.GetUpgradeInfo; pFileName
        /// is ref so the callee can read and change it, while pFileData is out and must be set by
        /// the callee on a normal return.
        /// </summary>
        public void GetUpgradeInfo(ref string pFileName, out byte[] pFileData) {
            try {
                BypassCrossDomain();
                JalvaVel.FTPClient.GetUpgradeInfo(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, ref pFileName, out pFileData);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls RemoveMonthRates on a new SdhMonthRates with the product, product type and rate
        /// name IDs.
        /// </summary>
        public bool RemoveMonthRate(int pProductID, int pProductTypeID, int pRateNameID) {
            try {
                BypassCrossDomain();
                return new SdhMonthRates().RemoveMonthRates(pProductID, pProductTypeID, pRateNameID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the three IDs, pMonths and pPrice to AddNewProductRates on a new SdhMonthRates
        /// and returns nothing.
        /// </summary>
        public void UpdateProductMonthRate(int pProductID, int pProductTypeID, int pRateNameID, int pMonths, decimal pPrice) {
            try {
                BypassCrossDomain();
                new SdhMonthRates().AddNewProductRates(pProductID, pProductTypeID, pRateNameID, pMonths, pPrice);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Adds a product to stock-take schedule pScheduleID for the acting user through
        /// StockTakeSchedule.AddProductToStockList.
        /// </summary>
        public bool AddProductToStockList(int pScheduleID, int pActiveUserID, int pProductID) {
            try {
                BypassCrossDomain();
                return StockTakeSchedule.AddProductToStockList(pScheduleID, pActiveUserID, pProductID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Removes a product from the schedule through
        /// StockTakeSchedule.RemoveProductFromStockList.
        /// </summary>
        public bool RemoveProductFromStockList(int pScheduleID, int pProductID) {
            try {
                BypassCrossDomain();
                return StockTakeSchedule.RemoveProductFromStockList(pScheduleID, pProductID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Sets the recipe cost through Recipes.UpdateRecipeCost; no result is returned.
        /// </summary>
        public void UpdateRecipeCost(int pRecipeID, decimal pCost) {
            try {
                BypassCrossDomain();
                Recipes.UpdateRecipeCost(pRecipeID, pCost);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Schedule IDs for the date range from StockTakeSchedule.GetStockScheduleIDs.
        /// </summary>
        public List<int> GetStockTakeScheduleIDs(DateTime pStartDate, DateTime pEndDate) {
            try {
                BypassCrossDomain();
                return StockTakeSchedule.GetStockScheduleIDs(pStartDate, pEndDate);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlAccountingExports.GetLastClosedAccountingDate with no arguments.
        /// </summary>
        public DateTime GetLastClosedAccountingDate() {
            try {
                BypassCrossDomain();
                return SdlAccountingExports.GetLastClosedAccountingDate();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Closed accounting date for one export ID.
        /// </summary>
        public DateTime GetClosedAccountingDate(int pExportID) {
            try {
                BypassCrossDomain();
                return SdlAccountingExports.GetClosedAccountingDate(pExportID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the transfer struct through GoodsOnHand.SaveStockTransferInfo.
        /// </summary>
        public bool SaveStockTransferInfo(Structs.StockTransferInfo pStockTranferInfo) {
            try {
                BypassCrossDomain();
                return GoodsOnHand.SaveStockTransferInfo(pStockTranferInfo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the invoice date and acting user to SdhReservation.InvoiceAllHistory.
        /// </summary>
        public bool InvoiceAllHistoryTransactions(DateTime pInvDate, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhReservation.InvoiceAllHistory(pInvDate, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same date and user passed to SdhReservation.InvoiceAllHistoryCancellationFees.
        /// </summary>
        public bool InvoiceAllHistoryCancellationFees(DateTime pInvDate, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhReservation.InvoiceAllHistoryCancellationFees(pInvDate, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls SdlAccountingExports.ClearMBO with no arguments and returns nothing.
        /// </summary>
        public void ClearMBO() {
            try {
                BypassCrossDomain();
                SdlAccountingExports.ClearMBO();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls SdlAccountingExports.ClearLastExport with no arguments and returns nothing.
        /// </summary>
        public void ClearLastAccountingExport() {
            try {
                BypassCrossDomain();
                SdlAccountingExports.ClearLastExport();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// pInvDetailsList goes by ref to SdhDebtor.LoadInvoiceDetailsForGuestOrAcc, so whatever
        /// the callee does to the list, or to the variable itself, reaches the caller.
        /// </summary>
        public void LoadInvoiceDetailsForGuestOrAcc(int pResID, int pID, bool pIsAccount, ref List<Structs.InvoiceDetailsStruct> pInvDetailsList, bool pOnlyAllocated, bool pGroup) {
            try {
                BypassCrossDomain();
                SdhDebtor.LoadInvoiceDetailsForGuestOrAcc(pResID, pID, pIsAccount, ref pInvDetailsList, pOnlyAllocated, pGroup);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdhTransaction.IsAccommodationChargeInvoiced for reservation pResID.
        /// </summary>
        public bool IsAccommodationChargeInvoiced(int pResID) {
            try {
                BypassCrossDomain();
                return SdhTransaction.IsAccommodationChargeInvoiced(pResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the recipe struct through Recipes.SaveRecipe.
        /// </summary>
        public bool SaveRecipe(Structs.RecipeStruct pRecipe) {
            try {
                BypassCrossDomain();
                return Recipes.SaveRecipe(pRecipe);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// HTML docs for the given active flag from SdhHTMLDoc.LoadHTMLDocs.
        /// </summary>
        public List<SdhHTMLDoc> LoadHTMLDocs(bool pIsActive) {
            try {
                BypassCrossDomain();
                return SdhHTMLDoc.LoadHTMLDocs(pIsActive);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// One doc through the SdhHTMLDoc(int) constructor, without the AddVariables step that
        /// LoadHTMLDocWithVariables adds.
        /// </summary>
        public SdhHTMLDoc LoadHTMLDoc(int pHTMLDocID) {
            try {
                BypassCrossDomain();
                return new SdhHTMLDoc(pHTMLDocID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the doc and returns Save's bool; the ref keeps the caller's instance in step.
        /// </summary>
        public bool SaveHTMLDoc(ref SdhHTMLDoc pHTMLDoc) {
            try {
                BypassCrossDomain();
                return pHTMLDoc.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the product, quantity and storage area to SdhProduct.GetProductCurrentCostPrice
        /// and returns its decimal.
        /// </summary>
        public decimal GetProductCurrentCostPrice(SdhProduct pProduct, decimal pQty, int pStorageArea) {
            try {
                BypassCrossDomain();
                return SdhProduct.GetProductCurrentCostPrice(pProduct, pQty, pStorageArea);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls SdhPosTab.UpdateGoodsOnHandForPosOrders with no arguments.
        /// </summary>
        public void UpdateGoodsOnHandForPosOrders() {
            try {
                BypassCrossDomain();
                SdhPosTab.UpdateGoodsOnHandForPosOrders();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Parameter order differs from the callee's: the details struct moves first at the call
        /// and both out flags follow; PrintPosOrder must set each of them on a normal return.
        /// </summary>
        public bool PosPrintOrders(out bool printError, out bool combinedPrinterNotFound, Structs.POSPrintDetails printDetails) {
            try {
                BypassCrossDomain();
                return SdhPosTab.PrintPosOrder(printDetails, out printError, out combinedPrinterNotFound);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Takes the print details as JSON text so a caller without the struct type can send them,
        /// and returns the three results as a plain list.
        /// </summary>
        public List<object> PosPrintOrdersWeb(string printDetails) {
            try {
                BypassCrossDomain();
                bool lPrintError, lCombinedPrinterNotFound;
                // Newtonsoft.Json turns the text into Structs.POSPrintDetails; malformed JSON
                // throws a JSON exception, not an ApplicationException, so it is not turned into a
                // fault.
                bool lPrinted = SdhPosTab.PrintPosOrder(Newtonsoft.Json.JsonConvert.DeserializeObject<Structs.POSPrintDetails>(printDetails), out lPrintError, out lCombinedPrinterNotFound);
                // The order is printed, print error, combined printer not found; a print that
                // succeeded with neither problem comes back as [true, false, false].
                return new List<object>() { lPrinted, lPrintError, lCombinedPrinterNotFound };
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the transaction, the terminal and the user name string to
        /// SdhPosTab.PosPrintPayOut.
        /// </summary>
        public bool PosPrintPayOut(SdhTransaction pTran, SdhTerminal pPosTerminal, string pUserName) {
            try {
                BypassCrossDomain();
                return SdhPosTab.PosPrintPayOut(pTran, pPosTerminal, pUserName);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Forwards the device info to Devices.Save and returns its DeviceExecuteInfo.
        /// </summary>
        public Devices.DeviceExecuteInfo InsertNewDevice(Devices.DeviceInfo pDeviceInfo) {
            try {
                BypassCrossDomain();
                return Devices.Save(pDeviceInfo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the backup name to JalvaVel.FTPClient.DownloadBackupFile; nothing is returned, so
        /// success is shown only by the lack of an exception.
        /// </summary>
        public void DownloadBackupFile(string pBackupName) {
            try {
                BypassCrossDomain();
                JalvaVel.FTPClient.DownloadBackupFile(pBackupName);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// The backup listing for the venue comes back as one string from FTPClient.GetWebBackups.
        /// </summary>
        public string GetWebBackups(int pVenueID) {
            try {
                BypassCrossDomain();
                return JalvaVel.FTPClient.GetWebBackups(pVenueID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes uID to SdlCache.ActivateUser and returns its bool.
        /// </summary>
        public bool ActivateUser(int uID) {
            try {
                BypassCrossDomain();
                return SdlCache.ActivateUser(uID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Adds an activity log entry with the description, category, tag and user ID.
        /// </summary>
        public void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID) {
            try {
                BypassCrossDomain();
                SdlActivityLog.AddActivity(pDescription, pCategory, pTag, pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Counts on the cached active venue for the dates and time strings, with ignoreResID
        /// passed through; the result is a list of ints.
        /// </summary>
        public List<int> CountReservationsOnAllProducts(DateTime arrive, DateTime depart, string startTime, string endTime, int ignoreResID) {
            try {
                BypassCrossDomain();
                return SdlCache.ActiveVenue.CountReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Hands the table name and where text unchanged to Utils.CountRows; CountRows1 adds a date
        /// value and its parameter name.
        /// </summary>
        public int CountRows(string pTableName, string pWhereStr) {
            try {
                BypassCrossDomain();
                return Utils.CountRows(pTableName, pWhereStr);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Account name string from SdlAccount.GetName.
        /// </summary>
        public string GetAccountName(int pAccountID) {
            try {
                BypassCrossDomain();
                return SdlAccount.GetName(pAccountID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the literal SdAccounts to SdlCache.GetSharedTableName and returns the name it
        /// gives back.
        /// </summary>
        public string GetAccountTableName() {
            try {
                BypassCrossDomain();
                return SdlCache.GetSharedTableName("SdAccounts");
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Same lookup with the literal SdContacts.
        /// </summary>
        public string GetContactTableName() {
            try {
                BypassCrossDomain();
                return SdlCache.GetSharedTableName("SdContacts");
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Name and surname as one string from SdlContact.GetNameSurname.
        /// </summary>
        public string GetContactNameSurname(int pContactID) {
            try {
                BypassCrossDomain();
                return SdlContact.GetNameSurname(pContactID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the cached SdlCache.ActiveVenue object itself.
        /// </summary>
        public SdlVenueInfo GetActiveVenue() {
            try {
                BypassCrossDomain();
                return SdlCache.ActiveVenue;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Fills a new ArrivalDepartureDateStruct for the caller.
        /// </summary>
        public Structs.ArrivalDepartureDateStruct GetArrivalDepartureDate(int pProductID, DateTime pDate) {
            try {
                BypassCrossDomain();
                Structs.ArrivalDepartureDateStruct lDates = new Structs.ArrivalDepartureDateStruct();
                // Both struct fields are passed as out arguments, so the callee writes ArrivalDate
                // and DepartureDate straight into lDates before it is returned.
                SdhReservation.GetArrivalDepartureDate(pProductID, pDate, out lDates.ArrivalDate, out lDates.DepartureDate);
                return lDates;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Balance in one storage area from
        /// SdhProducts.GetCurrentBalanceInStorageAreaForSmaillerUnit.
        /// </summary>
        public decimal GetCurrentBalanceInStorageAreaForSmaillerUnit(int pProductID, int pStorageAreaID) {
            try {
                BypassCrossDomain();
                return SdhProducts.GetCurrentBalanceInStorageAreaForSmaillerUnit(pProductID, pStorageAreaID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Balance across storage areas from SdhProducts.GetCurrentBalanceInAllStorageAreas.
        /// </summary>
        public decimal GetProductBalanceInAllStorageAreas(int pProductID) {
            try {
                BypassCrossDomain();
                return SdhProducts.GetCurrentBalanceInAllStorageAreas(pProductID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Balance in one storage area from SdhProducts.GetCurrentBalanceInStorageArea.
        /// </summary>
        public decimal GetProductBalanceInStorageArea(int pProductID, int pStorageAreaID) {
            try {
                BypassCrossDomain();
                return SdhProducts.GetCurrentBalanceInStorageArea(pProductID, pStorageAreaID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupTitles; this getter and the lookup getters below add no filter
        /// or copy of their own.
        /// </summary>
        public SdlLookupList GetLookupTitles() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupTitles;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reads SdlCache.LuLookupTitlesActive rather than the full title list.
        /// </summary>
        public SdlLookupList GetLookupTitlesActive() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupTitlesActive;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupPOSRevenueIDs.
        /// </summary>
        public SdlLookupList GetLookupPOSRevenueIDs() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupPOSRevenueIDs;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupCCardTypes.
        /// </summary>
        public SdlLookupList GetLookupCCardTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupCCardTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupRelationshipTypes.
        /// </summary>
        public SdlLookupList GetLookupRelationshipTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupRelationshipTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupLanguages.
        /// </summary>
        public SdlLookupList GetLookupLanguages() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupLanguages;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupBankAccountTypes.
        /// </summary>
        public SdlLookupList GetLookupBankAccountTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupBankAccountTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupEthnicities.
        /// </summary>
        public SdlLookupList GetLookupEthnicities() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupEthnicities;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuLookupReligions.
        /// </summary>
        public SdlLookupList GetLookupReligions() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupReligions;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reads SdlCache.LuLookupStatus, singular, though the method name is plural.
        /// </summary>
        public SdlLookupList GetLookupStatuses() {
            try {
                BypassCrossDomain();
                return SdlCache.LuLookupStatus;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the status ID of reservation pResID as an int.
        /// </summary>
        public int GetReservationStatus(int pResID) {
            try {
                BypassCrossDomain();
                return SdhReservation.GetReservationStatus(pResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns System.Environment.MachineName, the name of the computer this server process
        /// runs on.
        /// </summary>
        public string GetServerComputerName() {
            try {
                BypassCrossDomain();
                return System.Environment.MachineName;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuAccountTypes; this and the list getters below hand back an SdlCache
        /// property with no work of their own.
        /// </summary>
        public List<SdlAccountType> LoadAllAccountTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.LuAccountTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the account structs in SdlCache.Accounts.
        /// </summary>
        public List<Structs.AccountsStruct> LoadAllAccounts() {
            try {
                BypassCrossDomain();
                return SdlCache.Accounts;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.AppSecurities.
        /// </summary>
        public List<Structs.AppSecurityInfo> LoadAllAppSecurities() {
            try {
                BypassCrossDomain();
                return SdlCache.AppSecurities;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Budgets.
        /// </summary>
        public List<SdhBudget> LoadAllBudgets() {
            try {
                BypassCrossDomain();
                return SdlCache.Budgets;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ContactText1s.
        /// </summary>
        public List<SdlContactText1> LoadAllContactText1s() {
            try {
                BypassCrossDomain();
                return SdlCache.ContactText1s;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ContactText2s.
        /// </summary>
        public List<SdlContactText2> LoadAllContactText2s() {
            try {
                BypassCrossDomain();
                return SdlCache.ContactText2s;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.LuContactTypes.
        /// </summary>
        public List<SdlContactType> LoadAllContactTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.LuContactTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Countries.
        /// </summary>
        public List<SdlCountry> LoadAllCountries() {
            try {
                BypassCrossDomain();
                return SdlCache.Countries;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Currencies.
        /// </summary>
        public List<SdhCurrency> LoadAllCurrencies() {
            try {
                BypassCrossDomain();
                return SdlCache.Currencies;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Tables.
        /// </summary>
        public List<Table> LoadAllDatabaseTables() {
            try {
                BypassCrossDomain();
                return SdlCache.Tables;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ExpenseTypes.
        /// </summary>
        public List<SdlExpenseType> LoadAllExpenseTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.ExpenseTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the issue reason strings in SdlCache.IssueReasons.
        /// </summary>
        public List<string> LoadAllIssueReasons() {
            try {
                BypassCrossDomain();
                return SdlCache.IssueReasons;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Levies.
        /// </summary>
        public List<Structs.LevyInfo> LoadAllLevies() {
            try {
                BypassCrossDomain();
                return SdlCache.Levies;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.MarketCategories.
        /// </summary>
        public List<SdlMarketCategory> LoadAllMarketCategories() {
            try {
                BypassCrossDomain();
                return SdlCache.MarketCategories;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.MealCategories.
        /// </summary>
        public List<SdlMealCategory> LoadAllMealCategory() {
            try {
                BypassCrossDomain();
                return SdlCache.MealCategories;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.PaymentDevices, the same list StartPayBayListeners walks.
        /// </summary>
        public List<SdlPaymentDevices> LoadAllPaymentDevices() {
            try {
                BypassCrossDomain();
                return SdlCache.PaymentDevices;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.PaymentTypes.
        /// </summary>
        public List<SdlPaymentType> LoadAllPaymentTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.PaymentTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.PredefinedTables.
        /// </summary>
        public List<PredefinedTable> LoadAllPredefinedTables() {
            try {
                BypassCrossDomain();
                return SdlCache.PredefinedTables;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ProductStatuses.
        /// </summary>
        public List<SdhProductStatus> LoadAllProductStatuses() {
            try {
                BypassCrossDomain();
                return SdlCache.ProductStatuses;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ProductTypes.
        /// </summary>
        public List<SdhProductType> LoadAllProductTypes1() {
            try {
                BypassCrossDomain();
                return SdlCache.ProductTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ProductVolumes.
        /// </summary>
        public List<ProductVolume> LoadAllProductVolumes() {
            try {
                BypassCrossDomain();
                return SdlCache.ProductVolumes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ProductWeights.
        /// </summary>
        public List<ProductWeight> LoadAllProductWeights() {
            try {
                BypassCrossDomain();
                return SdlCache.ProductWeights;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Products, the property that ResetProductCache sets to null and
        /// ReloadProducts refills.
        /// </summary>
        public List<SdhProduct> LoadAllProducts() {
            try {
                BypassCrossDomain();
                return SdlCache.Products;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.RateNames.
        /// </summary>
        public List<SdhRateName> LoadAllRateNames() {
            try {
                BypassCrossDomain();
                return SdlCache.RateNames;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Referals.
        /// </summary>
        public List<SdlReferal> LoadAllReferals1() {
            try {
                BypassCrossDomain();
                return SdlCache.Referals;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ResTypes.
        /// </summary>
        public List<SdlReservationType> LoadAllResTypes() {
            try {
                BypassCrossDomain();
                return SdlCache.ResTypes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ReservationReasons.
        /// </summary>
        public List<SdlReservationReason> LoadAllReservationReasons() {
            try {
                BypassCrossDomain();
                return SdlCache.ReservationReasons;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ReservationStatuses.
        /// </summary>
        public List<SdlReservationStatus> LoadAllReservationStatuses() {
            try {
                BypassCrossDomain();
                return SdlCache.ReservationStatuses;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.ReservationText3s.
        /// </summary>
        public List<SdlReservationTextThree> LoadAllReservationText3s() {
            try {
                BypassCrossDomain();
                return SdlCache.ReservationText3s;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.SellingOptions.
        /// </summary>
        public List<SellingOptions> LoadAllSellingOptions() {
            try {
                BypassCrossDomain();
                return SdlCache.SellingOptions;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.StorageAreas.
        /// </summary>
        public List<StorageArea> LoadAllStorageAreas() {
            try {
                BypassCrossDomain();
                return SdlCache.StorageAreas;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.SubCategories.
        /// </summary>
        public List<SubCategory> LoadAllSubCategories() {
            try {
                BypassCrossDomain();
                return SdlCache.SubCategories;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Taxes.
        /// </summary>
        public List<Structs.TaxInfo> LoadAllTaxes() {
            try {
                BypassCrossDomain();
                return SdlCache.Taxes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Terminals.
        /// </summary>
        public List<SdhTerminal> LoadAllTerminals() {
            try {
                BypassCrossDomain();
                return SdlCache.Terminals;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Users.
        /// </summary>
        public List<SdlUser> LoadAllUsers() {
            try {
                BypassCrossDomain();
                return SdlCache.Users;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.Venues.
        /// </summary>
        public List<SdlVenueInfo> LoadAllVenues() {
            try {
                BypassCrossDomain();
                return SdlCache.Venues;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Automation entries from AutomateCorrespondence.LoadAutomateEntries.
        /// </summary>
        public List<Structs.AutomateEntry> LoadAutomateEntries() {
            try {
                BypassCrossDomain();
                return AutomateCorrespondence.LoadAutomateEntries();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a contact built by the SdlContact(int) constructor.
        /// </summary>
        public SdlContact LoadContact(int pContactID) {
            try {
                BypassCrossDomain();
                return new SdlContact(pContactID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlExpenseType from its parameterless constructor; SaveExpenseType takes
        /// such an object back by ref.
        /// </summary>
        public SdlExpenseType LoadExpenseType() {
            try {
                BypassCrossDomain();
                return new SdlExpenseType();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlCache.InvoiceLayout.
        /// </summary>
        public SdhInvoiceLayout LoadInvoiceLayout() {
            try {
                BypassCrossDomain();
                return SdlCache.InvoiceLayout;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdhProduct from its parameterless constructor; SaveProduct takes such an
        /// object by ref.
        /// </summary>
        public SdhProduct LoadProduct2() {
            try {
                BypassCrossDomain();
                return new SdhProduct();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdhProductStatus from its parameterless constructor.
        /// </summary>
        public SdhProductStatus LoadProductStatus() {
            try {
                BypassCrossDomain();
                return new SdhProductStatus();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdhProductType; SaveProductType takes such an object by ref.
        /// </summary>
        public SdhProductType LoadProductType() {
            try {
                BypassCrossDomain();
                return new SdhProductType();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Room statuses from SdhProductStatuses.LoadRoomStatuses.
        /// </summary>
        public List<Structs.RoomStatusStruct> LoadRoomStatuses() {
            try {
                BypassCrossDomain();
                return SdhProductStatuses.LoadRoomStatuses();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SMSMessage from the LANREVO.SMSService namespace; SendSMS takes one back.
        /// </summary>
        public LANREVO.SMSService.SMSMessage LoadSMSMessage() {
            try {
                BypassCrossDomain();
                return new LANREVO.SMSService.SMSMessage();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SMSRecipient from the same namespace.
        /// </summary>
        public LANREVO.SMSService.SMSRecipient LoadSMSRecipient() {
            try {
                BypassCrossDomain();
                return new LANREVO.SMSService.SMSRecipient();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the app enum value, as an int, to Devices.MayExecuteApp and returns its answer.
        /// </summary>
        public bool MayExecuteApp(int pAppEnumID) {
            try {
                BypassCrossDomain();
                return Devices.MayExecuteApp(pAppEnumID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the product type and the tax ID list to SdhTaxes.PutTaxes; GetTaxIDs below reads
        /// such a list.
        /// </summary>
        public bool PutTaxes(int pProductTypeID, List<int> pTaxIDs) {
            try {
                BypassCrossDomain();
                return SdhTaxes.PutTaxes(pProductTypeID, pTaxIDs);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the expense type and returns Save's bool; ref keeps the caller's instance in step.
        /// </summary>
        public bool SaveExpenseType(ref SdlExpenseType pExpenseType) {
            try {
                BypassCrossDomain();
                return pExpenseType.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the product and returns Save's bool; the product list in SdlCache is not touched
        /// here.
        /// </summary>
        public bool SaveProduct(ref SdhProduct pProduct) {
            try {
                BypassCrossDomain();
                return pProduct.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the product type and returns Save's bool.
        /// </summary>
        public bool SaveProductType(ref SdhProductType pProductType) {
            try {
                BypassCrossDomain();
                return pProductType.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the user and returns Save's bool.
        /// </summary>
        public bool SaveUser(ref SdlUser pUser) {
            try {
                BypassCrossDomain();
                return pUser.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the message, acting user, recipient name and number to
        /// GuestOnlineAccount.SendSMS.
        /// </summary>
        public bool SendSMS(LANREVO.SMSService.SMSMessage pMessage, int pActiveUserID, string pName, string pNumber) {
            try {
                BypassCrossDomain();
                return GuestOnlineAccount.SendSMS(pMessage, pActiveUserID, pName, pNumber);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns ShareContactDatabase from the cached active venue.
        /// </summary>
        public bool ShareContactDataBase() {
            try {
                BypassCrossDomain();
                return SdlCache.ActiveVenue.ShareContactDatabase();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Column list for the named table from Tables.TableColumns.
        /// </summary>
        public List<Column> TableColumns(string pTableName) {
            try {
                BypassCrossDomain();
                return Tables.TableColumns(pTableName);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Adds the contact to the caller's reservation by ref and always returns true once
        /// AddContact returns, since that call gives no result.
        /// </summary>
        public bool AddContact(ref SdhReservation pRes, int pContactID) {
            try {
                BypassCrossDomain();
                pRes.AddContact(pContactID);
                return true;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reservation ID to SRSInterface.AddAvail; RemoveSRSAvailability below calls
        /// RemoveAvail with the same kind of ID.
        /// </summary>
        public void AddSRSAvailability(int pResID) {
            try {
                BypassCrossDomain();
                SRSInterface.AddAvail(pResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Runs AutomateTransactions for the reservation on SdlCache.ActiveVenueFromDB and returns
        /// its AutomateTransConsts value.
        /// </summary>
        public Enums.AutomateTransConsts AutomateVenueTransactions(SdhReservation pRes) {
            try {
                BypassCrossDomain();
                return SdlCache.ActiveVenueFromDB.AutomateTransactions(pRes);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the int from SdlUsers.CRSExist for the user name and last name.
        /// </summary>
        public int CRSUserExist(string pUserName, string pLastname) {
            try {
                BypassCrossDomain();
                return SdlUsers.CRSExist(pUserName, pLastname);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// All six arguments go to SdhTransaction.CancelAllTransactions in the same order.
        /// </summary>
        public bool CancelAllTransactions1(int pResID, bool pIncludeDeposits, string pReason, bool pCancelReservation, int pActiveUserID, bool pUpdateBalances) {
            try {
                BypassCrossDomain();
                return SdhTransaction.CancelAllTransactions(pResID, pIncludeDeposits, pReason, pCancelReservation, pActiveUserID, pUpdateBalances);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reservation and group folio IDs to SdhGroupReservation.ChangeGroupFolio.
        /// </summary>
        public void ChangeGroupFolio(int pResID, int pGroupFolioID) {
            try {
                BypassCrossDomain();
                SdhGroupReservation.ChangeGroupFolio(pResID, pGroupFolioID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the old and new account IDs, the reservation and the acting user to
        /// SdhTransaction.ChangeTransResponsable.
        /// </summary>
        public bool ChangeTransactionResposible(int pOldAccountID, int pNewAccountID, SdhReservation pRes, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdhTransaction.ChangeTransResponsable(pOldAccountID, pNewAccountID, pRes, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the shared database name to Utils.CheckSQLConnection and returns its bool.
        /// </summary>
        public bool CheckSQLConnection(string pSharedDBName) {
            try {
                BypassCrossDomain();
                return Utils.CheckSQLConnection(pSharedDBName);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Completes stock-take schedule pScheduleID for the acting user through
        /// StockTakeSchedule.CompleteStockTake.
        /// </summary>
        public bool CompleteStockTakeSchedule(int pScheduleID, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return StockTakeSchedule.CompleteStockTake(pScheduleID, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Single-product counterpart of CountReservationsOnAllProducts, returning one int.
        /// </summary>
        public int CountReservationsOnProduct1(DateTime arrive, DateTime depart, string startTime, string endTime, int pProductID, int ignoreResID) {
            try {
                BypassCrossDomain();
                return SdlCache.ActiveVenue.CountReservationsOnProduct(arrive, depart, startTime, endTime, pProductID, ignoreResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Date-aware overload of Utils.CountRows: pDate and pDateParameter travel with the table
        /// name and where text.
        /// </summary>
        public int CountRows1(string pTableName, DateTime pDate, string pWhereStr, string pDateParameter) {
            try {
                BypassCrossDomain();
                return Utils.CountRows(pTableName, pDate, pWhereStr, pDateParameter);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reads the destination folder from the current user's registry, with an empty string as
        /// default when the value is missing, then runs the backup through Utils.DataBaseBackup
        /// with the venue ID and the active venue's IsSymDSSlave flag.
        /// </summary>
        public bool DataBaseBackup(out string pBackupFilename, out string pDestDir, int pVenueID) {
            try {
                BypassCrossDomain();
                // Both outs must be assigned before they can be passed by ref, which is why the
                // file name is set here first.
                pBackupFilename = "";
                // The folder chosen in the server window (ShSERVER, registry value BackupPath).
                using (Microsoft.Win32.RegistryKey lKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Lordalia\ShServer"))
                    pDestDir = Convert.ToString(lKey.GetValue("BackupPath", ""));
                // The two outs go by ref to Utils.DataBaseBackup, so the values the caller finally
                // sees are whatever it leaves in them.
                return Utils.DataBaseBackup(pVenueID, SdlCache.ActiveVenue.IsSymDSSlave, ref pDestDir, ref pBackupFilename);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reservation and user IDs to SdhTransaction.DeleteCRSTransactions.
        /// </summary>
        public bool DeleteCRSTransactions(int pResID, int pUserID) {
            try {
                BypassCrossDomain();
                return SdhTransaction.DeleteCRSTransactions(pResID, pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Always returns true once Delete returns, since Delete itself gives no result.
        /// </summary>
        public bool DeleteImage(SdlImage pImage) {
            try {
                BypassCrossDomain();
                pImage.Delete();
                return true;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads the account with the two-argument constructor and scans AccountContacts for the
        /// first contact whose SdlCache.ContactDisplayName, trimmed, equals pContactName exactly;
        /// with no match or no contact list it returns a new empty SdlContact rather than null.
        /// </summary>
        public SdlContact GetAccountContact(int pAccountID, string pContactName) {
            try {
                BypassCrossDomain();
                SdlAccount lAccount = new SdlAccount(pAccountID, true);
                if (lAccount.AccountContacts != null) {
                    foreach (SdlContact lContact in lAccount.AccountContacts) {
                        // Only the display name is trimmed and the comparison is case-sensitive:
                        // "Front Desk " matches "Front Desk", but "front desk" would not match.
                        if (SdlCache.ContactDisplayName(lContact).Trim() == pContactName)
                            return lContact;
                    }
                }
                return new SdlContact();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdhAccountRates.GetCommDeducted for the account and rate name.
        /// </summary>
        public bool GetCommissionDeducted(int pAccountID, int pRateNameID) {
            try {
                BypassCrossDomain();
                return SdhAccountRates.GetCommDeducted(pAccountID, pRateNameID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Commission percentage for the same account and rate name pair, returned as double.
        /// </summary>
        public double GetCommissionPercentage(int pAccountID, int pRateNameID) {
            try {
                BypassCrossDomain();
                return SdhAccountRates.GetCommPercentage(pAccountID, pRateNameID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Contact email string from SdlContact.GetContactEmail.
        /// </summary>
        public string GetContactEmail(int pContactID) {
            try {
                BypassCrossDomain();
                return SdlContact.GetContactEmail(pContactID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the contact ID SdhReservation.GetContactID gives for the reservation.
        /// </summary>
        public int GetContactID(int pResID) {
            try {
                BypassCrossDomain();
                return SdhReservation.GetContactID(pResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Title, name and surname as one string.
        /// </summary>
        public string GetContactTitleNameSurname(int pContactID) {
            try {
                BypassCrossDomain();
                return SdlContact.GetTitleNameSurname(pContactID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Title and surname as one string.
        /// </summary>
        public string GetContactTitleSurname(int pContactID) {
            try {
                BypassCrossDomain();
                return SdlContact.GetTitleSurname(pContactID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Creates a connection only to read DataSource, which SqlConnection takes from its
        /// connection string, so it is never opened; the using block disposes it once the value is
        /// taken.
        /// </summary>
        public string GetDataSource() {
            try {
                BypassCrossDomain();
                using (System.Data.SqlClient.SqlConnection lConn = Utils.newConnection()) {
                    return lConn.DataSource;
                }
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns Utils.DatabaseName as a string.
        /// </summary>
        public string GetDatabaseName() {
            try {
                BypassCrossDomain();
                return Utils.DatabaseName();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Balance across storage areas for a product and an order number from SdhProducts.
        /// </summary>
        public decimal GetGRVProductBalanceInAllStorageAreas(int pProductID, string pOrderNumber) {
            try {
                BypassCrossDomain();
                return SdhProducts.GetGRVProductBalanceInAllStorageAreas(pProductID, pOrderNumber);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Tax infos for levy pLevyID from SdhTaxes.GetLevyTaxInfos.
        /// </summary>
        public List<Structs.TaxInfo> GetLevyTaxInfos(int pLevyID) {
            try {
                BypassCrossDomain();
                return SdhTaxes.GetLevyTaxInfos(pLevyID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Opens a connection of its own and passes it, with null as the third argument, to
        /// SdhProduct.GetProductLastPrice; the using block closes it once the price is returned.
        /// </summary>
        public decimal GetProductLastPrice(int pProductID) {
            try {
                BypassCrossDomain();
                using (System.Data.SqlClient.SqlConnection lConn = Utils.newConnection()) {
                    lConn.Open();
                    return SdhProduct.GetProductLastPrice(pProductID, lConn, null);
                }
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the tax ID SdhTaxes.GetProductTaxID gives for the product.
        /// </summary>
        public int GetProductTaxID(int pProductID) {
            try {
                BypassCrossDomain();
                return SdhTaxes.GetProductTaxID(pProductID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdhTaxes.GetProductTypeTaxIDNumber for the product type.
        /// </summary>
        public int GetProductTypeTaxIDNumber(int pProductTypeID) {
            try {
                BypassCrossDomain();
                return SdhTaxes.GetProductTypeTaxIDNumber(pProductTypeID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Description for a reason ID; GetResReasonID below goes the other way.
        /// </summary>
        public string GetResReasonDescription(int pReasonID) {
            try {
                BypassCrossDomain();
                return SdlReservationReasons.GetResReasonDescription(pReasonID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reason ID for a description string from SdlReservationReasons.GetResReasonID.
        /// </summary>
        public int GetResReasonID(string pDescription) {
            try {
                BypassCrossDomain();
                return SdlReservationReasons.GetResReasonID(pDescription);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Computes the amount on the caller's generator object; the ref keeps any state it changes
        /// visible to the caller.
        /// </summary>
        public decimal GetReservationRateAmount(ref SdhTransactionGenerate pTransactionGenerate, SdhReservation pRes) {
            try {
                BypassCrossDomain();
                return pTransactionGenerate.GetReservationRateAmount(pRes);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// ServerVersion can only be read on an open connection, so it opens one; the text is
        /// parsed as a System.Version and only Major is returned, for example "15.00.2000" gives
        /// 15.
        /// </summary>
        public int GetSQLVersion() {
            try {
                BypassCrossDomain();
                using (System.Data.SqlClient.SqlConnection lConn = Utils.newConnection()) {
                    lConn.Open();
                    return new Version(lConn.ServerVersion).Major;
                }
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reservation IDs from SRSInterface.GetSRSReservations.
        /// </summary>
        public List<int> GetSRSReservations() {
            try {
                BypassCrossDomain();
                return SRSInterface.GetSRSReservations();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Tax IDs for a product type from SdhTaxes.GetTaxIDs.
        /// </summary>
        public List<int> GetTaxIDs(int productTypeID) {
            try {
                BypassCrossDomain();
                return SdhTaxes.GetTaxIDs(productTypeID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Next value of the named sequence from SdlSequence.GetNextValue; each call asks for a new
        /// value.
        /// </summary>
        public int GetnextValueSequence(string pSequenceName) {
            try {
                BypassCrossDomain();
                return SdlSequence.GetNextValue(pSequenceName);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns an SdlContact, not a bool, from SdlContact.GetSearchGuest for the ID, names and
        /// email.
        /// </summary>
        public SdlContact GuestExists(int pContactID, string pFirstname, string pLastname, string pEmail) {
            try {
                BypassCrossDomain();
                return SdlContact.GetSearchGuest(pContactID, pFirstname, pLastname, pEmail);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Initialises the caller's transaction for the given type; the ref carries the result
        /// back.
        /// </summary>
        public void InitialiseTransaction(ref SdhTransaction pTran, Enums.TransactionTypes pTransactionType) {
            try {
                BypassCrossDomain();
                pTran.Initialise(pTransactionType);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdhReservation.IsConferenceReservation for pResID.
        /// </summary>
        public bool IsConferenceReservation(int pResID) {
            try {
                BypassCrossDomain();
                return SdhReservation.IsConferenceReservation(pResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Package check by rate name ID and custom rate ID through SdhRateNames.IsPackage.
        /// </summary>
        public bool IsPackage1(int pRateNameID, int pCustomRateID) {
            try {
                BypassCrossDomain();
                return SdhRateNames.IsPackage(pRateNameID, pCustomRateID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Reads ReservationID, GroupReservationFolio and ConfResID off the reservation and passes
        /// only those three to SdhInvoice.IsResTransInvoiced.
        /// </summary>
        public bool IsReservationTransactionInvoiced(SdhReservation pRes) {
            try {
                BypassCrossDomain();
                return SdhInvoice.IsResTransInvoiced(pRes.ReservationID, pRes.GroupReservationFolio, pRes.ConfResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Account from the one-argument SdlAccount constructor; GetAccountContact uses the
        /// two-argument one with true.
        /// </summary>
        public SdlAccount LoadAccount(int pAccountID) {
            try {
                BypassCrossDomain();
                return new SdlAccount(pAccountID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the SdhAccountRates built for the account by its constructor.
        /// </summary>
        public SdhAccountRates LoadAllAccountRates(int pAccountID) {
            try {
                BypassCrossDomain();
                return new SdhAccountRates(pAccountID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls SdlCache.ServerMustReloadCache and loads nothing itself; ResetCache calls
        /// SdlCache.ResetAll instead.
        /// </summary>
        public void LoadCache() {
            try {
                BypassCrossDomain();
                SdlCache.ServerMustReloadCache();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// ConfTransactionLayout built from the view, reservation, transactions, doc type and sort
        /// flag; LoadTransactionLayout passes the same five to SdhTransactionLayout.
        /// </summary>
        public ConfTransactionLayout LoadConfTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort) {
            try {
                BypassCrossDomain();
                return new ConfTransactionLayout(pView, pRes, pTrans, pHTMLDocType, pDoSort);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlConferenceTypes from its parameterless constructor.
        /// </summary>
        public SdlConferenceTypes LoadConferenceTypes() {
            try {
                BypassCrossDomain();
                return new SdlConferenceTypes();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlContactText1; SaveContactText1 takes one back by ref.
        /// </summary>
        public SdlContactText1 LoadContactText1() {
            try {
                BypassCrossDomain();
                return new SdlContactText1();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlContactText2; SaveContactText2 takes one back by ref.
        /// </summary>
        public SdlContactText2 LoadContactText2() {
            try {
                BypassCrossDomain();
                return new SdlContactText2();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Custom rate from the SdhCustomRate(int) constructor.
        /// </summary>
        public SdhCustomRate LoadCustomRates(int pCustomRateID) {
            try {
                BypassCrossDomain();
                return new SdhCustomRate(pCustomRateID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlGLCode; LoadGLCodes calls loadall on such an instance.
        /// </summary>
        public SdlGLCode LoadGLCode1() {
            try {
                BypassCrossDomain();
                return new SdlGLCode();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new GoodsReceivedHeader; SaveGoodsReceivedHeader takes one back by ref.
        /// </summary>
        public GoodsReceivedHeader LoadGoodsReceivedHeader() {
            try {
                BypassCrossDomain();
                return new GoodsReceivedHeader();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Image from the SdlImage(int) constructor.
        /// </summary>
        public SdlImage LoadImage(int pImageID) {
            try {
                BypassCrossDomain();
                return new SdlImage(pImageID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new empty SdhInvoice; LoadInvoice1 loads an invoice into one.
        /// </summary>
        public SdhInvoice LoadInvoice() {
            try {
                BypassCrossDomain();
                return new SdhInvoice();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads invoice pInvID into the caller's instance by ref and returns Load's bool.
        /// </summary>
        public bool LoadInvoice1(ref SdhInvoice pInvoice, int pInvID) {
            try {
                BypassCrossDomain();
                return pInvoice.Load(pInvID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlMarketCategory; SaveMarketCategory takes one back by ref.
        /// </summary>
        public SdlMarketCategory LoadMarketCategory() {
            try {
                BypassCrossDomain();
                return new SdlMarketCategory();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads the month rates for a rate name, month and year into the caller's object by ref
        /// and returns Load's bool.
        /// </summary>
        public bool LoadMonthRates(ref SdhMonthRates pMonthRates, int pRateNameID, int pMonth, int pYear) {
            try {
                BypassCrossDomain();
                return pMonthRates.Load(pRateNameID, pMonth, pYear);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Note from the SdlNote(int) constructor.
        /// </summary>
        public SdlNote LoadNote(int pNoteID) {
            try {
                BypassCrossDomain();
                return new SdlNote(pNoteID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlReferal; SaveReferal takes one back by ref.
        /// </summary>
        public SdlReferal LoadReferal() {
            try {
                BypassCrossDomain();
                return new SdlReferal();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdhReservation without loading it; LoadReservation1 calls Load on one.
        /// </summary>
        public SdhReservation LoadReservation() {
            try {
                BypassCrossDomain();
                return new SdhReservation();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns the new reservation after Load(pResID) has run on it.
        /// </summary>
        public SdhReservation LoadReservation1(int pResID) {
            try {
                BypassCrossDomain();
                SdhReservation lRes = new SdhReservation();
                lRes.Load(pResID);
                return lRes;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns a new SdlReservationTextThree.
        /// </summary>
        public SdlReservationTextThree LoadReservationText3() {
            try {
                BypassCrossDomain();
                return new SdlReservationTextThree();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// New transaction from the SdhTransaction(TransactionTypes) constructor;
        /// InitialiseTransaction re-initialises an existing one.
        /// </summary>
        public SdhTransaction LoadTransaction(Enums.TransactionTypes pTransactionType) {
            try {
                BypassCrossDomain();
                return new SdhTransaction(pTransactionType);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Loads transaction pTransactionID into the caller's instance by ref and returns Load's
        /// bool.
        /// </summary>
        public bool LoadTransaction1(ref SdhTransaction pTran, int pTransactionID) {
            try {
                BypassCrossDomain();
                return pTran.Load(pTransactionID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Generator built for a terminal number; GetReservationRateAmount works on such an object.
        /// </summary>
        public SdhTransactionGenerate LoadTransactionGenerate(string pTerminalNo) {
            try {
                BypassCrossDomain();
                return new SdhTransactionGenerate(pTerminalNo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// SdhTransactionLayout built from the same five arguments LoadConfTransactionLayout takes.
        /// </summary>
        public SdhTransactionLayout LoadTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort) {
            try {
                BypassCrossDomain();
                return new SdhTransactionLayout(pView, pRes, pTrans, pHTMLDocType, pDoSort);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// User from the SdlUser(int) constructor.
        /// </summary>
        public SdlUser LoadUser(int pUserID) {
            try {
                BypassCrossDomain();
                return new SdlUser(pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the user and app type to SdlUserLogin.LogOut and returns its bool.
        /// </summary>
        public bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType) {
            try {
                BypassCrossDomain();
                return SdlUserLogin.LogOut(pCurrentUserID, pAppType);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the terminal and the list of cash-up strings to SdhPosTab.PrintPosCashUp.
        /// </summary>
        public bool PrintPosCashUp(SdhTerminal pPosTerminal, List<string> pPosCashupItem) {
            try {
                BypassCrossDomain();
                return SdhPosTab.PrintPosCashUp(pPosTerminal, pPosCashupItem);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Assigns SdhProducts.LoadAll to SdlCache.Products and then reads the property back, so
        /// the bool reflects what the getter returns afterwards, not the assigned value directly.
        /// </summary>
        public bool ReloadProducts() {
            try {
                BypassCrossDomain();
                SdlCache.Products = SdhProducts.LoadAll();
                return SdlCache.Products != null;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls SdlOpenReservations.RemoveAllReservations with no arguments.
        /// </summary>
        public void RemoveAllReservations() {
            try {
                BypassCrossDomain();
                SdlOpenReservations.RemoveAllReservations();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Removes one reservation for one user through SdlOpenReservations.RemoveReservation.
        /// </summary>
        public void RemoveReservation(int pResID, int pUserID) {
            try {
                BypassCrossDomain();
                SdlOpenReservations.RemoveReservation(pResID, pUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reservation ID to SRSInterface.RemoveAvail.
        /// </summary>
        public void RemoveSRSAvailability(int pResID) {
            try {
                BypassCrossDomain();
                SRSInterface.RemoveAvail(pResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Forwards the reservation, user ID, pResetToActive and acting user to
        /// SdlOpenReservations.ReservationExist.
        /// </summary>
        public bool ReservationExist(SdhReservation pRes, int pUserID, bool pResetToActive, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return SdlOpenReservations.ReservationExist(pRes, pUserID, pResetToActive, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Calls SdlCache.ResetAll.
        /// </summary>
        public void ResetCache() {
            try {
                BypassCrossDomain();
                SdlCache.ResetAll();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Declares lError only to satisfy Save's out parameter; its value is dropped, so the
        /// caller learns of failure only from the bool or an exception.
        /// </summary>
        public bool SaveAccount(ref SdlAccount pAccount, int pActiveUserID) {
            try {
                BypassCrossDomain();
                object lError;
                return pAccount.Save(pActiveUserID, out lError);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the list by ref to SdlGLCode.SaveAll, so a list the callee replaces reaches the
        /// caller; true is returned whenever SaveAll returns normally.
        /// </summary>
        public bool SaveAllGLCodes(ref List<SdlGLCode> pGLCodes) {
            try {
                BypassCrossDomain();
                SdlGLCode.SaveAll(ref pGLCodes);
                return true;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the original reservation ID to the transaction's SaveCRSInterface and returns its
        /// bool.
        /// </summary>
        public bool SaveCRSInterface(ref SdhTransaction pTran, int pOriginalReserID) {
            try {
                BypassCrossDomain();
                return pTran.SaveCRSInterface(pOriginalReserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the contact with the acting user ID and returns Save's bool.
        /// </summary>
        public bool SaveContact(ref SdlContact pContact, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return pContact.Save(pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the ContactText1 entry and returns Save's bool.
        /// </summary>
        public bool SaveContactText1(ref SdlContactText1 pContactText1) {
            try {
                BypassCrossDomain();
                return pContactText1.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the ContactText2 entry and returns Save's bool.
        /// </summary>
        public bool SaveContactText2(ref SdlContactText2 pContactText2) {
            try {
                BypassCrossDomain();
                return pContactText2.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the custom rate and returns Save's bool.
        /// </summary>
        public bool SaveCustomRates(ref SdhCustomRate pCustomRate) {
            try {
                BypassCrossDomain();
                return pCustomRate.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the detail lines in one call to GoodsReceivedDetails.Save.
        /// </summary>
        public bool SaveGoodsReceivedDetails(List<Structs.DetailsStruct> pDetails) {
            try {
                BypassCrossDomain();
                return GoodsReceivedDetails.Save(pDetails);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the header under pOrderNumber and returns Save's bool.
        /// </summary>
        public bool SaveGoodsReceivedHeader(ref GoodsReceivedHeader pHeader, string pOrderNumber) {
            try {
                BypassCrossDomain();
                return pHeader.Save(pOrderNumber);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the return lines with the acting user through GoodsReturnedDetails.Save.
        /// </summary>
        public bool SaveGoodsReturnedDetails(List<Structs.GoodsReturnDetailsStruct> pDetails, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return GoodsReturnedDetails.Save(pDetails, pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the image and returns Save's bool.
        /// </summary>
        public bool SaveImage(ref SdlImage pImage) {
            try {
                BypassCrossDomain();
                return pImage.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the market category and returns Save's bool.
        /// </summary>
        public bool SaveMarketCategory(ref SdlMarketCategory pMarketCategory) {
            try {
                BypassCrossDomain();
                return pMarketCategory.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// The assignment inside the expression replaces the caller's transaction with the object
        /// SaveNewTransaction returns, and success is TransactionID &gt; 0; a returned ID of 0
        /// gives false, yet pTran still holds the returned object.
        /// </summary>
        public bool SaveNewTransaction(ref SdhTransaction pTran, int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return (pTran = SdhTransaction.SaveNewTransaction(pTran, pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID)).TransactionID > 0;
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the referral and returns Save's bool.
        /// </summary>
        public bool SaveReferal(ref SdlReferal pReferal) {
            try {
                BypassCrossDomain();
                return pReferal.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the reservation with the acting user ID and returns Save's bool.
        /// </summary>
        public bool SaveReservation(ref SdhReservation pRes, int pActiveUserID) {
            try {
                BypassCrossDomain();
                return pRes.Save(pActiveUserID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Saves the ReservationText3 entry and returns Save's bool.
        /// </summary>
        public bool SaveReservationText3(ref SdlReservationTextThree pReservationText3) {
            try {
                BypassCrossDomain();
                return pReservationText3.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Runs SetCRSRateDetails on the caller's reservation by ref and returns the RateInfo list
        /// it builds.
        /// </summary>
        public List<RateInfo> SetCRSRateDetails(ref SdhReservation pRes) {
            try {
                BypassCrossDomain();
                return pRes.SetCRSRateDetails();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reservation ID and the SRS reservation ID to SRSInterface.SetSRSID.
        /// </summary>
        public void SetSRSID(int pResID, int pSRSResID) {
            try {
                BypassCrossDomain();
                SRSInterface.SetSRSID(pResID, pSRSResID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Creates a SuhPayBayInterface for each cached payment device with a positive port that
        /// SdlCache.SocketExist does not already report; the new object is not stored here, so any
        /// listening rests on what its constructor sets up.
        /// </summary>
        public void StartPayBayListeners() {
            try {
                BypassCrossDomain();
                foreach (SdlPaymentDevices lDevice in SdlCache.PaymentDevices) {
                    // For devices on ports 0, 5001 and 5001: port 0 is skipped, the first 5001
                    // gets an interface, and the second is skipped only if SocketExist reports
                    // 5001 by the time it is checked.
                    if (lDevice.PortNumber > 0 && !SdlCache.SocketExist(lDevice.PortNumber))
                        new SuhPayBayInterface(lDevice.PaymentDeviceID, lDevice.PortNumber);
                }
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Returns SdlSharedDatabase.SyncDatabaseInfo's bool.
        /// </summary>
        public bool SyncDatabaseInfo() {
            try {
                BypassCrossDomain();
                return SdlSharedDatabase.SyncDatabaseInfo();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the reservation ID to SdhTransaction.UpdateBalances and returns nothing.
        /// </summary>
        public void UpdateBalances(int pReservationID) {
            try {
                BypassCrossDomain();
                SdhTransaction.UpdateBalances(pReservationID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Updates the CRS address on the caller's venue object by ref.
        /// </summary>
        public void UpdateCRSAddress(ref SdlVenueInfo pVenue, string pUrl) {
            try {
                BypassCrossDomain();
                pVenue.UpdateCRSAddress(pUrl);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Updates the CRS timer speed on the caller's venue object by ref.
        /// </summary>
        public void UpdateCRSTimer(ref SdlVenueInfo pVenue, int pTimerSpeed) {
            try {
                BypassCrossDomain();
                pVenue.UpdateCRSTimer(pTimerSpeed);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Supplies a local string as the ref mapping data; whatever UpdateMapping writes to it is
        /// dropped, and only the bool is returned.
        /// </summary>
        public bool UpdateGLMapping(int pActiveUserID) {
            try {
                BypassCrossDomain();
                string lMappingData = "";
                return SdlAccountingExports.UpdateMapping(pActiveUserID, ref lMappingData);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the order number and both totals, here typed double rather than decimal, to
        /// GoodsReceivedHeader.UpdateOrderTotals.
        /// </summary>
        public bool UpdateOrderTotals(string pOrderNumber, double pOrderTotal, double pOrderTaxTotal) {
            try {
                BypassCrossDomain();
                return GoodsReceivedHeader.UpdateOrderTotals(pOrderNumber, pOrderTotal, pOrderTaxTotal);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// All seven arguments keep the callee's order, and the decimal from
        /// SdhProduct.UpdateStockOnHand is returned as is.
        /// </summary>
        public decimal UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQuantity, bool pCreateVenueTrans, int pActiveUserID, decimal pCostPrice, string pOrderNumber) {
            try {
                BypassCrossDomain();
                return SdhProduct.UpdateStockOnHand(pProductID, pStorageAreaID, pQuantity, pCreateVenueTrans, pActiveUserID, pCostPrice, pOrderNumber);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Passes the two flags to UpdateVenueInfoPMS on the cached active venue.
        /// </summary>
        public void UpdateVenueInfoPMS(bool pSurveyInterfaceActive, bool pMajesticActive) {
            try {
                BypassCrossDomain();
                SdlCache.ActiveVenue.UpdateVenueInfoPMS(pSurveyInterfaceActive, pMajesticActive);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Builds an SdlDBScripts with the shared database name and returns the bool from
        /// ExecuteScripts for the venue.
        /// </summary>
        public bool UpdateDBScripts(int pVenueID, string pSharedDBName, ref bool pDoRestart) {
            try {
                BypassCrossDomain();
                return new SdlDBScripts(pSharedDBName).ExecuteScripts(pVenueID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }
    }
}
