/*
 * Prices reservations, group and conference bookings, quotes and single products into charge
 * transactions, and works out reservation deposits from the same pricing. The public Charge
 * methods fill a ChargeInfo and call the list-returning genTrans. That method either loops over
 * per-day reservation rates or charges the whole stay through genDayRateTrans or genTrans2, which
 * step through stay dates and call the per-date genTrans. The per-date genTrans prices through
 * getPrice, adds tax and appends to mTrans, while getPrice resolves custom or monthly rates and
 * builds lines through addTran and addChargeTran into mChargeTransactions. Those lists and the
 * rate and levy caches live on the instance, so each run clears mTrans first and reads the result
 * after its per-date calls finish. GenerateLevyTran splits levies out of an amount, and the
 * deposit methods sum generated amounts and store the result on the reservation.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Linq;

using SBase;

namespace BelraBex
{
    /// <summary>
    /// Transaction Generation Routines
    /// </summary>
    public class SdhTransactionGenerate
    {
        #region Definition
        /// <summary>
        /// Set only by the bool constructor. When true, genTrans2 skips stay dates after today
        /// unless the active venue has GenerateAllDays set.
        /// </summary>
        private bool mFromDayEnd;
        /// <summary>
        /// Compared with the incoming rate name before mLevies is reused. While it is zero or less,
        /// getPrice and getPriceWeb reload the levies on every call.
        /// </summary>
        private int mRateNameID = -1;
        /// <summary>
        /// Accumulates the lines the per-date genTrans adds. The per-date genTrans only appends, so
        /// each run must clear this list first; genDayRateTrans, genTrans2 and the deposit code
        /// read it back after their loops.
        /// </summary>
        private List<SdhTransaction> mTrans;
        /// <summary>
        /// Cached custom rate, reloaded by getPrice or getPriceWeb when its CustomRateID differs
        /// from the one requested, so consecutive days on the same custom rate load it once.
        /// </summary>
        private SdhCustomRate mCustomRate;
        /// <summary>
        /// Cached month of rates for one rate name. The pricing methods rebuild it when the first
        /// row's rate name, month or year no longer matches the date being priced.
        /// </summary>
        private SdhMonthRates mMonthRates;
        /// <summary>
        /// Levies for the rate name being priced. They are passed to GenerateLevyTran when a line
        /// comes from the casual sale wizard.
        /// </summary>
        private List<Structs.RateLevyInfo> mLevies;
        /// <summary>
        /// Lines built by the latest getPrice or getPriceWeb call. The call resets the list at its
        /// start; the per-date genTrans then taxes and copies its positive-quantity entries into
        /// mTrans.
        /// </summary>
        public List<SdhTransaction> mChargeTransactions;
        /// <summary>
        /// When non-null, addTran records each product, date and reservation it charges in
        /// mCheckLevyGenerated.
        /// </summary>
        private List<SdhTransaction> mLevyTrans;
        public List<SdhTransaction> LevyTrans { get { return mLevyTrans; } set { mLevyTrans = value; } }
        /// <summary>
        /// addTran stamps mPOSTerminalID on non-accommodation lines and mTerminalID on
        /// accommodation lines. genTransExtended also puts mTerminalID on every saved transaction
        /// when it is set.
        /// </summary>
        private string mPOSTerminalID = string.Empty, mTerminalID = string.Empty;
        /// <summary>
        /// Copied from the ChargeInfo by the per-date genTrans so that getPrice can pass the quote
        /// flag to TranExist when it checks for package extras already charged.
        /// </summary>
        private bool mIsQuote;
        /// <summary>
        /// mQuoteID is set by both ChargeQuote overloads. mOriginalResID is set by the per-date
        /// genTrans; when positive, getPrice checks for existing package extras against it rather
        /// than the charged reservation.
        /// </summary>
        private int mQuoteID = -1, mOriginalResID = -1;
        /// <summary>
        /// ChargeReservation replaces this value for conference rooms with the terminal found on
        /// the conference's transactions. The new value stays on the instance for later calls.
        /// </summary>
        public string TerminalID { get { return mTerminalID; } set { mTerminalID = value; } }
        public string POSTerminalID { get { return mPOSTerminalID; } set { mPOSTerminalID = value; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public SdhTransactionGenerate()
        {
            mFromDayEnd = false;
            mQuoteID = -1;
        }
        /// <summary>
        /// Sets the terminal stamped on accommodation lines and saved transactions; day-end mode
        /// stays off.
        /// </summary>
        public SdhTransactionGenerate(string pAciveTerminalID)
        {
            mTerminalID = pAciveTerminalID;
            mFromDayEnd = false;
            mQuoteID = -1;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pFromDayEnd"></param>
        public SdhTransactionGenerate(bool pFromDayEnd)
        {
            // Day-end mode limits genTrans2 to dates up to today.
            mFromDayEnd = pFromDayEnd;
            mQuoteID = -1;
        }
        #endregion

        #region Charge Routine

        #region Charge Product
        /// <summary>
        /// Copies the reservation's occupancy, stay dates, custom rate and per-day rates into a
        /// ChargeInfo. The product, rate name, effective date and account are taken from the
        /// arguments, and only that one effective date is priced.
        /// </summary>
        public List<SdhTransaction> ChargeProduct(SdhReservation pRes, int pProdID, int pRateNameID, DateTime pEffectiveDate, int pAccID)
        {
            Structs.ChargeInfo tmpCI = new Structs.ChargeInfo
            {
                ProductID = pProdID,
                RateNameID = pRateNameID,
                EffectiveDate = pEffectiveDate,
                ChargeTo_AccountID = pAccID,
                Adults = pRes.Adults,
                Child1 = pRes.Child1,
                Child2 = pRes.Child2,
                Child3 = pRes.Child3,
                ConfResID = pRes.ConfResID,
                CustomRateID = pRes.CustomRateID,
                IsConfRoom = pRes.IsConfRoom,
                ForceLongStayRule = pRes.ForceLongStayRule,
                DateArrival = pRes.DateArrival,
                DateDeparture = pRes.DateDeparture,
                IsTempStorage = pRes.IsTempStorage,
                ChargeTo_ReservationID = pRes.ReservationID,
                ReservationRates = pRes.ReservationRates
            };

            return ChargeProduct(tmpCI);
        }

        /// <summary>
        /// Prices a single effective date through the per-date genTrans and returns mTrans. mTrans
        /// is cleared first, so the result holds only this call's lines, and nothing is saved.
        /// </summary>
        public List<SdhTransaction> ChargeProduct(Structs.ChargeInfo pChargeInfo)
        {
            mTrans = null;

            Structs.ChargeInfo tmpChargeInfo = pChargeInfo;
            pChargeInfo.DoSave = false;
            pChargeInfo.IsQuote = false;
            // Passing false for pAutoBill lets the rate type decide the pricing route for
            // non-package, non-accommodation products; counter 0 makes quantity-based package
            // extras count as a first day.
            genTrans(tmpChargeInfo, pChargeInfo.EffectiveDate, false, 0);
            return mTrans;
        }
        #endregion

        #region ChargeReservation

        /// <summary>
        /// Defaults used when a reservation row may be missing: ids are -1, occupants zero and
        /// dates SqlDateTime.MinValue. With ProductID left at -1, getPrice returns before building
        /// anything.
        /// </summary>
        private Structs.ChargeInfo initStruct()
        {
            Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo();
            tmpChargeInfo.ChargeTo_AccountID = -1;
            tmpChargeInfo.ChargeTo_ReservationID = -1;
            tmpChargeInfo.Original_ReservationID = -1;
            tmpChargeInfo.ProductID = -1;
            tmpChargeInfo.RateNameID = -1;
            tmpChargeInfo.Adults = 0;
            tmpChargeInfo.Child1 = 0;
            tmpChargeInfo.Child2 = 0;
            tmpChargeInfo.Child3 = 0;
            tmpChargeInfo.ConfResID = -1;
            tmpChargeInfo.CustomRateID = -1;
            tmpChargeInfo.DateArrival = SqlDateTime.MinValue.Value;
            tmpChargeInfo.DateDeparture = SqlDateTime.MinValue.Value;
            tmpChargeInfo.IsTempStorage = false;
            tmpChargeInfo.IsConfRoom = false;
            tmpChargeInfo.DoSave = false;
            tmpChargeInfo.IsQuote = false;
            tmpChargeInfo.ForceLongStayRule = false;
            tmpChargeInfo.ReservationRates = null;
            return tmpChargeInfo;
        }

        /// <summary>
        /// Loads a reservation's charging fields straight from SdReservations and charges its stay.
        /// If no row matches, the initStruct defaults remain and no lines are priced. Existing
        /// transactions are checked per date, so dates already charged are skipped.
        /// </summary>
        public List<SdhTransaction> chargeReservation(int pResID, bool pDoSave, int pActiveUserID)
        {
            Structs.ChargeInfo tmpChargeInfo = initStruct();
            using (SqlConnection dbConnection = SBase.Utils.newConnection())
            {
                try
                {
                    // The reader indexes below depend on this column order: 0 is Agent_AccountID
                    // through to 12, TempStorage.
                    string tmpCommandText = "SELECT TOP 1 Agent_AccountID,ProductID,RateNameID,Adults,Child1,Child2,Child3,Conf_ReservationID,CustomRateID,DateArrival,DateDepart,IsConfRoom,TempStorage FROM SdReservations WHERE ReservationID=@ResID";
                    dbConnection.Open();
                    SqlCommand mySqlCommand = new SqlCommand(tmpCommandText, dbConnection);
                    mySqlCommand.Parameters.Add("@ResID", SqlDbType.Int).Value = pResID;
                    SqlDataReader dataReader = mySqlCommand.ExecuteReader();
                    // Only the first matching row is read; without one the fields keep the
                    // initStruct values.
                    if (dataReader.Read())
                    {
                        tmpChargeInfo.ChargeTo_AccountID = SBase.Utils.SQLGetId(dataReader,0); //accoutnID
                        tmpChargeInfo.ProductID = SBase.Utils.SQLGetId(dataReader,1);
                        tmpChargeInfo.RateNameID = SBase.Utils.SQLGetId(dataReader,2);
                        tmpChargeInfo.Adults = dataReader.GetInt16(3);
                        tmpChargeInfo.Child1 = dataReader.GetInt16(4);
                        tmpChargeInfo.Child2 = dataReader.GetInt16(5);
                        tmpChargeInfo.Child3 = dataReader.GetInt16(6);
                        tmpChargeInfo.ConfResID = SBase.Utils.SQLGetId(dataReader,7);
                        tmpChargeInfo.CustomRateID = SBase.Utils.SQLGetId(dataReader,8);
                        tmpChargeInfo.DateArrival = dataReader.GetDateTime(9);
                        tmpChargeInfo.DateDeparture = dataReader.GetDateTime(10);
                        tmpChargeInfo.IsConfRoom = dataReader.GetBoolean(11);
                        tmpChargeInfo.IsTempStorage = dataReader.GetBoolean(12);
                    }
                    dataReader.Close();
                    dbConnection.Close();
                }
                catch (Exception ex)
                {
                    // A failed load is rethrown with the original exception as the inner one, so
                    // no charging happens.
                    dbConnection.Close();
                    throw new Exception("Could not load reservation details", ex);
                }
            }


            // Both the charged and the original reservation are the one requested, so this route
            // never redirects charges to a conference.
            tmpChargeInfo.ChargeTo_ReservationID = pResID;
            tmpChargeInfo.Original_ReservationID = pResID;
            tmpChargeInfo.DoSave = pDoSave;
            tmpChargeInfo.IsQuote = false;
            // A reservation with no rate name is priced at the venue's default reservation rate.
            if (tmpChargeInfo.RateNameID <= 0)
            {
                tmpChargeInfo.RateNameID = SdlCache.ActiveVenue.DefaultReservationRateNameID;
            }
            // Passing true makes both day loops skip dates that already hold a transaction for
            // this product.
            return genTrans(tmpChargeInfo, pActiveUserID, true, false);


        }
        /// <summary>
        /// Returns the terminal of the first transaction found for the conference reservation. It
        /// falls back to the instance's current mTerminalID when none exists or the query fails.
        /// </summary>
        public string getConfTerminalID(int pConfResID)
        {
            string tmpSQL;
            string tmpTerminalID = mTerminalID;
            Structs.ChargeInfo tmpChargeInfo = initStruct();

            try
            {
                // NOLOCK reads without taking shared locks, so this lookup does not wait on
                // transactions being written.
                tmpSQL = "SELECT TOP 1 TerminalID FROM SdTransactions (NOLOCK) WHERE ReservationID = @ConfResID";
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(tmpSQL, conn))
                    {
                        cmd.Parameters.Add("@ConfResID", SqlDbType.Int).Value = pConfResID;
                        conn.Open();
                        using (SqlDataReader tmpReader = cmd.ExecuteReader())
                        {
                            if (tmpReader.Read())
                            {
                                tmpTerminalID = SBase.Utils.SQLGetString(tmpReader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not thrown; the caller still gets the fallback terminal.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }

            return tmpTerminalID;
        }
        /// <summary>
        /// Charges one reservation from its in-memory state. Charges go to the conference
        /// reservation when this is a conference room, or when it belongs to a conference and
        /// ChargeConference is set: ReservationID 500, ConfResID 420 and ChargeConference true
        /// charge to 420. Original_ReservationID keeps 500.
        /// </summary>
        public List<SdhTransaction> ChargeReservation(SdhReservation pRes, bool pDoSave, int pRateNameID, int pActiveUserID, bool pCheckTranExist, bool pNoLongStay = false)
        {
            Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo
            {
                ChargeTo_AccountID = pRes.AgentID,
                ChargeTo_ReservationID = pRes.IsConfRoom || (pRes.ConfResID > 0 && pRes.ChargeConference) ? pRes.ConfResID : pRes.ReservationID,
                Original_ReservationID = pRes.ReservationID,
                ProductID = pRes.ProductID,
                RateNameID = pRateNameID,
                Adults = pRes.Adults,
                Child1 = pRes.Child1,
                Child2 = pRes.Child2,
                Child3 = pRes.Child3,
                ConfResID = pRes.ConfResID,
                ChargeConference=pRes.ChargeConference,
                CustomRateID = pRes.CustomRateID,
                DateArrival = pRes.DateArrival,
                DateDeparture = pRes.DateDeparture,
                IsConfRoom = pRes.IsConfRoom,
                IsTempStorage=pRes.IsTempStorage,
                DoSave = pDoSave,
                IsQuote = false,
                ReservationRates = pRes.ReservationRates
            };
            // Conference rooms take the conference's terminal so their lines match those already
            // on the conference.
            if(pRes.IsConfRoom)
            {
                TerminalID = getConfTerminalID(pRes.ConfResID);
            }

            return genTrans(tmpChargeInfo, pActiveUserID, pCheckTranExist, pNoLongStay);
        }
        #endregion

        #region ChargeQuote
        /// <summary>
        /// Prices every accommodation product of a quote as quote lines that are never saved,
        /// because DoSave is false. The per-product lists are concatenated in product order.
        /// </summary>
        public List<SdhTransaction> ChargeQuote(SdhQuote pQuote, int pActiveUserID)
        {
            mQuoteID = pQuote.QuoteID;
            List<SdhTransaction> tmpTrans = new List<SdhTransaction>();

            for (int i = 0; i < pQuote.AccProducts.Count; i++)
            {
                // Conference products use their own rate name and custom rate; other products use
                // the quote-level ones. Each product's own arrival and departure dates set its
                // stay.
                Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo
                {
                    ChargeTo_AccountID = pQuote.OtherAccID,
                    ChargeTo_ReservationID = pQuote.QuoteID,
                    Original_ReservationID = pQuote.QuoteID,
                    ProductID = pQuote.AccProducts[i].ProductID,
                    RateNameID = SdlCache.IsConference(pQuote.AccProducts[i].ProductID) ? pQuote.AccProducts[i].RateNameID : pQuote.RateNameID,
                    Adults = pQuote.AccProducts[i].Adults,
                    Child1 = pQuote.AccProducts[i].Child1,
                    Child2 = pQuote.AccProducts[i].Child2,
                    Child3 = pQuote.AccProducts[i].Child3,
                    ConfResID = -1,
                    CustomRateID = SdlCache.IsConference(pQuote.AccProducts[i].ProductID) ? pQuote.AccProducts[i].CustomRateNameID : pQuote.CustomRateID,
                    DateArrival = pQuote.AccProducts[i].ArrivalDate,
                    DateDeparture = pQuote.AccProducts[i].DepartureDate,
                    IsConfRoom = false,
                    IsTempStorage = false,
                    DoSave = false,
                    IsQuote = true,
                    ForceLongStayRule = false,
                    ReservationRates=pQuote.AccProducts[i].ReservationRates
                };

                // The list-returning genTrans always returns a list, possibly empty, so AddRange
                // gets no null.
                tmpTrans.AddRange(genTrans(tmpChargeInfo, pActiveUserID, true, false));
            }

            return tmpTrans;
        }

        /// <summary>
        /// Prices a reservation as quote lines under the given quote id. IsQuote also passes the
        /// quote flag to TranExist while existing lines are checked.
        /// </summary>
        public List<SdhTransaction> ChargeQuote(SdhReservation pRes, int pActiveUserID, int pQuoteID)
        {
            Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo
            {
                ChargeTo_AccountID = pRes.AgentID,
                ChargeTo_ReservationID = pRes.ReservationID,
                Original_ReservationID = pRes.ReservationID,
                ProductID = pRes.ProductID,
                RateNameID = pRes.RateNameID,
                Adults = pRes.Adults,
                Child1 = pRes.Child1,
                Child2 = pRes.Child2,
                Child3 = pRes.Child3,
                ConfResID = pRes.ConfResID,
                CustomRateID = pRes.CustomRateID,
                DateArrival = pRes.DateArrival,
                DateDeparture = pRes.DateDeparture,
                IsConfRoom = pRes.IsConfRoom,
                IsTempStorage = pRes.IsTempStorage,
                DoSave = false,
                IsQuote = true,
                ForceLongStayRule = pRes.ForceLongStayRule,
                ReservationRates = pRes.ReservationRates
            };

            mQuoteID = pQuoteID;
            return genTrans(tmpChargeInfo, pActiveUserID, true, false);
        }
        #endregion

        #region ChargeReservationForInvoice
        /// <summary>
        /// Builds the full invoice set for a reservation without saving. Conferences and grouped
        /// reservations charged to the master go through chargeGroup for the whole group. Others
        /// get their own lines totalled by quantity and split into levy lines, plus a commission
        /// expense when invoicing the other account.
        /// </summary>
        public List<SdhTransaction> ChargeReservationForInvoice(SdhReservation pRes, Structs.BillAccount pSelectedBillAccount, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            Structs.ChargeInfo tmpChargeInfo;
            List<SdhTransaction> tmpTrans;

            // Conference reservations are always invoiced as a group.
            if (pRes.IsConference)
            {
                tmpTrans = chargeGroup(pRes, pRes.ChargeMaster, false, true, pActiveUserID, pOriginalDateArrival);
                return tmpTrans;
            }

            // A member whose group charges the master is swapped for the master reservation, so
            // the invoice covers the whole group.
            if (pRes.GroupReservationFolio > 0 && pRes.ChargeMaster)
            {
                if (pRes.ReservationID != pRes.GroupReservationFolio)
                {
                    pRes = new SdhReservation(pRes.GroupReservationFolio);
                }

                tmpTrans = chargeGroup(pRes, pRes.ChargeMaster, false, true, pActiveUserID, pOriginalDateArrival);
                return tmpTrans;
            }

            // A conference room is charged on its conference; any other reservation is charged on
            // itself.
            tmpChargeInfo = new Structs.ChargeInfo
            {
                ChargeTo_AccountID = pRes.AgentID,
                ChargeTo_ReservationID = pRes.IsConfRoom ? pRes.ConfResID : pRes.ReservationID,
                Original_ReservationID = pRes.ReservationID,
                ProductID = pRes.ProductID,
                RateNameID = pRes.RateNameID,
                Adults = pRes.Adults,
                Child1 = pRes.Child1,
                Child2 = pRes.Child2,
                Child3 = pRes.Child3,
                ConfResID = pRes.ConfResID,
                CustomRateID = pRes.CustomRateID,
                DateArrival = pRes.DateArrival,
                DateDeparture = pRes.DateDeparture,
                IsConfRoom = pRes.IsConfRoom,
                IsTempStorage = pRes.IsTempStorage,
                DoSave = false,
                IsQuote = false,
                ForceLongStayRule = pRes.ForceLongStayRule,
                ReservationRates=pRes.ReservationRates
            };

            // False skips the existence check, so every date is priced even if already posted; the
            // invoice shows the whole stay.
            tmpTrans = genTrans(tmpChargeInfo, pActiveUserID, false, false);
            if (tmpTrans != null)
            {
                // Amount and Tax1 become line totals: an amount of 50 and tax of 7.50 at quantity
                // 2 become 100 and 15.
                for (int i = 0; i < tmpTrans.Count; i++)
                {
                    tmpTrans[i].Tax1 = tmpTrans[i].Tax1 * tmpTrans[i].Quantity;
                    tmpTrans[i].Amount = tmpTrans[i].Amount * tmpTrans[i].Quantity;
                }

                // The count is taken before levy lines are appended, so levies added inside the
                // loop are not split again.
                int tmpTranCount = tmpTrans.Count;
                for (int i = 0; i < tmpTranCount; i++)
                {
                    decimal tmpNetAmount = 0;
                    decimal tmpTaxAmount = 0;
                    // GenerateLevyTrans returns the levy lines and the amount and tax left on the
                    // source line, which replace the line's values.
                    List<SdhTransaction> tmpLevyTrans = SdhTransaction.GenerateLevyTrans(tmpTrans[i], ref tmpNetAmount, ref tmpTaxAmount);
                    tmpTrans[i].Amount = tmpNetAmount;
                    tmpTrans[i].Tax1 = tmpTaxAmount;

                    if (tmpLevyTrans != null)
                    {
                        foreach (SdhTransaction tmpTran in tmpLevyTrans)
                        {
                            // Links each levy to its source line by its 1-based position in this
                            // list, because unsaved lines have no transaction id yet.
                            tmpTran.LevySource_TransactionID = i + 1;
                            tmpTran.ReservationID = tmpTrans[i].ReservationID;
                            tmpTran.AccountID = tmpTrans[i].AccountID;
                            tmpTran.ConfResID=tmpTrans[i].ConfResID;
                            tmpTran.ContactID = tmpTrans[i].ContactID;
                            SdhTransaction.AddTranToTranArray(tmpTran, ref tmpTrans);
                        }
                    }
                }
            }

            // Commission is added only when the invoice is for the reservation's other account.
            if (pRes.OtherAccID > 0 && pRes.OtherAccID == pSelectedBillAccount.AccountID)
            {
                SdhTransaction tmpTran = new SdhTransaction(Enums.TransactionTypes.Expense);
                tmpTran.AccountID = pRes.OtherAccID;

                // SetCommissionValues fills the expense from the reservation and the lines built
                // so far and returns the terminal to stamp on it.
                tmpTran.TerminalID = SdhCommission.SetCommissionValues(ref tmpTran, pRes, tmpTrans);

                // A zero commission produces no line.
                if (tmpTran.Amount != decimal.Zero)
                {
                    SdhTransaction.AddTranToTranArray(tmpTran, ref tmpTrans);
                }
            }

            return tmpTrans;
        }
        #endregion

        #region ChargeGroup

        /// <summary>
        /// Charges and saves the whole group, not for invoice.
        /// </summary>
        public List<SdhTransaction> ChargeGroupReservations(SdhReservation pMasterRes, bool pAllocateMaster, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            return ChargeGroupReservations(pMasterRes, pAllocateMaster, true, pActiveUserID, pOriginalDateArrival);
        }

        /// <summary>
        /// Loads the master reservation by id and charges and saves its group.
        /// </summary>
        public List<SdhTransaction> ChargeGroupReservations(int pGroupID, bool pAllocateMaster, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            return ChargeGroupReservations(new SdhReservation(pGroupID), pAllocateMaster, true, pActiveUserID, pOriginalDateArrival);
        }

        /// <summary>
        /// Same as the above, with saving controlled by pDoSave.
        /// </summary>
        public List<SdhTransaction> ChargeGroupReservations(SdhReservation pMasterRes, bool pAllocateMaster, bool pDoSave, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            return chargeGroup(pMasterRes, pAllocateMaster, pDoSave, false, pActiveUserID, pOriginalDateArrival);
        }

        /// <summary>
        /// Charges every reservation of a group or conference. With the conference route active,
        /// lines go to the conference reservation; with pAllocateMaster they go to the master;
        /// otherwise each reservation is charged to itself. When saving, the charged reservation's
        /// dates are checked. For invoices, lines are totalled by quantity and a commission expense
        /// for the master's other account may be appended.
        /// </summary>
        private List<SdhTransaction> chargeGroup(SdhReservation pMasterRes, bool pAllocateMaster, bool pDoSave, bool pForInvoice, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo();
            List<string> tmpCancelledTranIDs = null;
            List<SdhTransaction> tmpTrans = null;
            List<SdhTransaction> rTranList = null;
            int tmpConfResID = -1;
            List<Structs.ReserInfo> tmpResers = null;
            SdhReservation tmpConfRoomRes = null;

            // The conference reservation is loaded only when the master charges its conference and
            // has one.
            if (pMasterRes.ChargeConference)
            {
                if (pMasterRes.ConfResID > 0)
                {
                    tmpConfRoomRes = new SdhReservation(pMasterRes.ConfResID);
                }
            }

            if (tmpConfRoomRes != null)
            {
                tmpResers = getGroupResers(tmpConfRoomRes);
            }
            else
            {
                tmpResers = getGroupResers(pMasterRes);
            }
            
            // The first conference reservation found sets the ConfResID kept on member lines.
            foreach (Structs.ReserInfo tmpReser in tmpResers)
            {
                if (tmpReser.IsConference)
                {
                    tmpConfResID = tmpReser.ConfResID;
                    break;
                }
            }

            foreach (Structs.ReserInfo tmpReser in tmpResers)
            {
                tmpChargeInfo.Original_ReservationID = tmpReser.ReservationID;
                tmpChargeInfo.ProductID = tmpReser.ProductID;
                tmpChargeInfo.RateNameID = tmpReser.RateNameID;
                tmpChargeInfo.Adults = tmpReser.Adults;
                tmpChargeInfo.Child1 = tmpReser.Child1;
                tmpChargeInfo.Child2 = tmpReser.Child2;
                tmpChargeInfo.Child3 = tmpReser.Child3;
                // Reservations outside that conference lose their ConfResID, so their lines carry
                // -1.
                if (tmpReser.IsConference || tmpConfResID == tmpReser.ConfResID)
                    tmpChargeInfo.ConfResID = tmpReser.ConfResID; 
                else
                    tmpChargeInfo.ConfResID = -1;
                tmpChargeInfo.CustomRateID = tmpReser.CustomRateID;
                tmpChargeInfo.DateArrival = tmpReser.DateArrival;
                tmpChargeInfo.DateDeparture = tmpReser.DateDeparture;
                tmpChargeInfo.IsConfRoom = tmpReser.IsConfRoom;
                tmpChargeInfo.IsTempStorage = tmpReser.IsTempStorage;
                tmpChargeInfo.DoSave = pDoSave;
                tmpChargeInfo.IsQuote = false;
                tmpChargeInfo.ReservationRates = tmpReser.ReservationRates;

                // If conference room generate room related extras and rates on conference reservation
                if (pMasterRes.ChargeConference & pAllocateMaster && tmpConfRoomRes != null)
                {
                    tmpChargeInfo.ChargeTo_AccountID = tmpConfRoomRes.AgentID;
                    tmpChargeInfo.ChargeTo_ReservationID = tmpConfRoomRes.ReservationID;
                    tmpChargeInfo.ForceLongStayRule = tmpConfRoomRes.ForceLongStayRule;
                    // Existing transactions are checked, so dates already charged are skipped.
                    tmpTrans = genTrans(tmpChargeInfo, pActiveUserID, true, false);
                    if (pDoSave)
                    {
                        // Dates are checked against the conference reservation's own stay.
                        SdhTransaction.CheckTransactionDates(tmpConfRoomRes.ReservationID, tmpConfRoomRes.Is24Hours, tmpConfRoomRes.IsConfRoom, tmpConfRoomRes.IsConference, tmpConfRoomRes.DateArrival, tmpConfRoomRes.DateDeparture, tmpTrans, out tmpCancelledTranIDs, pActiveUserID, pOriginalDateArrival);
                    }
                    SdhTransaction.AddTransToTranArray(tmpTrans, ref rTranList);
                }

                // else generate conference rate and extras on master reservation
                else if (pAllocateMaster)
                {
                    // The master's account, reservation and long-stay flag are used for every
                    // member's lines.
                    tmpChargeInfo.ChargeTo_AccountID = pMasterRes.AgentID;
                    tmpChargeInfo.ChargeTo_ReservationID = pMasterRes.ReservationID;
                    tmpChargeInfo.ForceLongStayRule = pMasterRes.ForceLongStayRule;
                    tmpTrans = genTrans(tmpChargeInfo, pActiveUserID, true, false);
                    if (pDoSave)
                    {
                        SdhTransaction.CheckTransactionDates(pMasterRes.ReservationID, pMasterRes.Is24Hours, pMasterRes.IsConfRoom, pMasterRes.IsConference, pMasterRes.DateArrival, pMasterRes.DateDeparture, tmpTrans, out tmpCancelledTranIDs, pActiveUserID, pOriginalDateArrival);
                    }
                    SdhTransaction.AddTransToTranArray(tmpTrans, ref rTranList);
                }
                else
                {
                    // Each member is charged to itself, but the master's ForceLongStayRule still
                    // applies.
                    tmpChargeInfo.ChargeTo_AccountID = tmpReser.AgentID;
                    tmpChargeInfo.ChargeTo_ReservationID = tmpReser.ReservationID;
                    tmpChargeInfo.ForceLongStayRule = pMasterRes.ForceLongStayRule;
                    tmpTrans = genTrans(tmpChargeInfo, pActiveUserID, true, false);
                    if (pDoSave)
                    {
                        SdhTransaction.CheckTransactionDates(tmpReser.ReservationID, tmpReser.Is24Hours, tmpReser.IsConfRoom, tmpReser.IsConference, tmpReser.DateArrival, tmpReser.DateDeparture, tmpTrans, out tmpCancelledTranIDs, pActiveUserID, pOriginalDateArrival);
                    }
                    SdhTransaction.AddTransToTranArray(tmpTrans, ref rTranList);
                }
            }

            // Totals by quantity as in ChargeReservationForInvoice, but no levy split runs here.
            if (pForInvoice && rTranList != null)
            {
                for (int i = 0; i < rTranList.Count; i++)
                {
                    rTranList[i].Tax1 = rTranList[i].Tax1 * rTranList[i].Quantity;
                    rTranList[i].Amount = rTranList[i].Amount * rTranList[i].Quantity;
                }
                // Unlike the single-reservation route, the commission does not depend on a
                // selected bill account.
                if (pMasterRes.OtherAccID > 0)
                {
                    SdhTransaction tmpTran = new SdhTransaction(Enums.TransactionTypes.Expense);
                    tmpTran.AccountID = pMasterRes.OtherAccID;

                    tmpTran.TerminalID = SdhCommission.SetCommissionValues(ref tmpTran, pMasterRes, rTranList);

                    if (tmpTran.Amount != decimal.Zero)
                    {
                        SdhTransaction.AddTranToTranArray(tmpTran, ref rTranList);
                    }
                }
            }
            return rTranList;
        }

        /// <summary>
        /// Charges each prepared ChargeInfo with existence checks and concatenates the results.
        /// Lists are added in input order; an empty input gives back null.
        /// </summary>
        public List<SdhTransaction> GetGroupChargeInfosTrans(List<Structs.ChargeInfo> pGroupChargeInfos, int pActiveUserID)
        {
            List<SdhTransaction> tmpTrans = null;

            foreach (Structs.ChargeInfo tmpCI in pGroupChargeInfos)
            {
                SdhTransaction.AddTransToTranArray(genTrans(tmpCI, pActiveUserID, true, false), ref tmpTrans);
            }

            return tmpTrans;
        }

        /// <summary>
        /// Charges and saves one member of a group. Lines go to the master when the master charges
        /// the master or the member is a conference room; otherwise they go to the member. In
        /// either case they go to the conference when one exists and the member's ChargeConference
        /// is set, and dates are checked against the charged reservation.
        /// </summary>
        public void ChargeGroupReservation(SdhReservation pMasterRes, SdhReservation pRes, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo();

            tmpChargeInfo.Original_ReservationID = pRes.ReservationID;
            tmpChargeInfo.ProductID = pRes.ProductID;
            tmpChargeInfo.RateNameID = pRes.RateNameID;
            tmpChargeInfo.Adults = pRes.Adults;
            tmpChargeInfo.Child1 = pRes.Child1;
            tmpChargeInfo.Child2 = pRes.Child2;
            tmpChargeInfo.Child3 = pRes.Child3;
            if (pRes.ConfResID > 0)
                tmpChargeInfo.ConfResID = pRes.ConfResID;
            else
                tmpChargeInfo.ConfResID = -1;
            tmpChargeInfo.CustomRateID = pRes.CustomRateID;
            tmpChargeInfo.DateArrival = pRes.DateArrival;
            tmpChargeInfo.DateDeparture = pRes.DateDeparture;
            tmpChargeInfo.IsConfRoom = pRes.IsConfRoom;
            tmpChargeInfo.IsTempStorage = pRes.IsTempStorage;
            tmpChargeInfo.DoSave = true;
            tmpChargeInfo.IsQuote = false;
            tmpChargeInfo.ReservationRates = pRes.ReservationRates;

            // The conference test uses the master's ConfResID but the member's ChargeConference
            // flag.
            if (pMasterRes.ChargeMaster || pRes.IsConfRoom)
            {
                tmpChargeInfo.ChargeTo_AccountID = pMasterRes.AgentID;
                tmpChargeInfo.ChargeTo_ReservationID = pMasterRes.ConfResID > 0 && pRes.ChargeConference ? pMasterRes.ConfResID : pMasterRes.ReservationID;
                tmpChargeInfo.ForceLongStayRule = pMasterRes.ForceLongStayRule;
                SdhTransaction.CheckTransactionDates(pMasterRes, genTrans(tmpChargeInfo, pActiveUserID, true, false), pActiveUserID, pOriginalDateArrival);
            }
            else
            {
                tmpChargeInfo.ChargeTo_AccountID = pRes.AgentID;
                tmpChargeInfo.ChargeTo_ReservationID = pRes.ConfResID > 0 && pRes.ChargeConference ? pRes.ConfResID : pRes.ReservationID;
                tmpChargeInfo.ForceLongStayRule = pMasterRes.ForceLongStayRule;
                SdhTransaction.CheckTransactionDates(pRes, genTrans(tmpChargeInfo, pActiveUserID, true, false), pActiveUserID, pOriginalDateArrival);
            }
        }
        #endregion

        /// <summary>
        /// Applies the conference redirect to a prepared ChargeInfo before charging it, keeping any
        /// other ChargeTo_ReservationID.
        /// </summary>
        public List<SdhTransaction> ChargeReservation(Structs.ChargeInfo pChargeInfo, int pActiveUserID, bool pCheckTranExist, bool pNoLongStay)
        {
            pChargeInfo.ChargeTo_ReservationID = pChargeInfo.IsConfRoom || (pChargeInfo.ConfResID > 0 && pChargeInfo.ChargeConference) ? pChargeInfo.ConfResID : pChargeInfo.ChargeTo_ReservationID;
            return genTrans(pChargeInfo, pActiveUserID, pCheckTranExist, pNoLongStay);
        }
        #endregion

        #region General Charge Routine

        #region GenTrans
        /// <summary>
        /// Entry point for all per-stay charging. With per-day reservation rates, each rate entry
        /// is priced as a single date through genTransExtended with its own counter, and mTrans
        /// ends up holding every line. Without them, the whole stay is priced once with counter -1
        /// through genTrans2. The returned list is never null.
        /// </summary>
        private List<SdhTransaction> genTrans(Structs.ChargeInfo pChargeInfo, int pActiveUserID, bool pCheckTranExist, bool pNoLongStay = false)
        {
            mTrans = null;
            List<SdhTransaction> tmpAllTrans = new List<SdhTransaction>();
            List<SdhTransaction> tmpTrans;

            if (pChargeInfo.ReservationRates != null && pChargeInfo.ReservationRates.Count > 0)
            {
                int tmpCounter = 0;
                int tmpLastRateNameID = -1;
                // Entries are ordered by rate name so the counter restarts per rate: entries A, A,
                // B get counters 0, 1, 0.
                foreach (ReservationRates tmpRR in pChargeInfo.ReservationRates.OrderBy(tmpRate => tmpRate.RateNameID).ToList())
                {
                    mTrans = null;
                    // The counter marks the first day of each rate, where quantity-based package
                    // extras are charged.
                    if (tmpLastRateNameID != tmpRR.RateNameID)
                    {
                        tmpCounter = 0;
                    }
                    tmpLastRateNameID = tmpRR.RateNameID;
                    pChargeInfo.RateNameID = tmpRR.RateNameID;
                    pChargeInfo.CustomRateID = tmpRR.CustomRateID;
                    pChargeInfo.DateArrival = tmpRR.Date;
                    pChargeInfo.DateDeparture = tmpRR.Date;
                    pChargeInfo.Adults = tmpRR.Adults;
                    pChargeInfo.Child1 = Convert.ToInt16(tmpRR.Child1);
                    pChargeInfo.Child2 = Convert.ToInt16(tmpRR.Child2);
                    pChargeInfo.Child3 = Convert.ToInt16(tmpRR.Child3);
                    tmpTrans = genTransExtended(pChargeInfo, pActiveUserID, pCheckTranExist, pNoLongStay, tmpCounter++);
                    if (tmpTrans != null)
                    {
                        tmpAllTrans.AddRange(tmpTrans);
                    }
                }
                // After the loop, mTrans holds the lines of all rate entries instead of only the
                // last one.
                mTrans = tmpAllTrans;
            }
            else
            {
                tmpTrans = genTransExtended(pChargeInfo, pActiveUserID, pCheckTranExist, pNoLongStay, -1);
                if (tmpTrans != null)
                {
                    tmpAllTrans.AddRange(tmpTrans);
                }
            }
            return tmpAllTrans;
        }

        /// <summary>
        /// Runs the per-day or whole-stay generator and then either saves the lines or only tags
        /// them. Saving is refused for quotes and for zero occupants, returning null. When saving,
        /// Amount and Tax1 become line totals and each line is created against the charged account
        /// and reservation.
        /// </summary>
        private List<SdhTransaction> genTransExtended(Structs.ChargeInfo pChargeInfo, int pActiveUserID, bool pCheckTranExist, bool pNoLongStay, int pCounter = -1)
        {
            List<SdhTransaction> tmpTrans;

            if (pChargeInfo.DoSave)
            {
                if (pChargeInfo.IsQuote) { return null; }
                // A stay with no adults or children of any category produces no saved lines.
                if (pChargeInfo.Adults + pChargeInfo.Child1 + pChargeInfo.Child2 + pChargeInfo.Child3 == 0) { return null; }
                
                if (pCounter >= 0)
                {
                    tmpTrans = genDayRateTrans(pChargeInfo, pCheckTranExist, pNoLongStay, pCounter);
                }
                else
                {
                    tmpTrans = genTrans2(pChargeInfo, pCheckTranExist, pNoLongStay);
                }

                if (tmpTrans != null)
                {
                    for (int i = 0; i < tmpTrans.Count; i++)
                    {
                        // The instance terminal overrides whatever terminal the line already
                        // carries.
                        if (!string.IsNullOrEmpty(mTerminalID))
                        {
                            tmpTrans[i].TerminalID = mTerminalID;
                        }
                        // The quantity is folded into the amounts before saving: 80 at quantity 3
                        // saves as 240.
                        tmpTrans[i].Tax1 = tmpTrans[i].Tax1 * tmpTrans[i].Quantity;
                        tmpTrans[i].Amount = tmpTrans[i].Amount * tmpTrans[i].Quantity;

                        tmpTrans[i].Create(pChargeInfo.ChargeTo_AccountID, pChargeInfo.ChargeTo_ReservationID, pChargeInfo.Original_ReservationID, tmpTrans[i].ProductID, tmpTrans[i].PaymentTypeID, false, false, false, false, pActiveUserID);
                    }
                }
                return tmpTrans;
            }

            // Unsaved lines keep per-unit amounts and never use the no-long-stay tax option.
            if (pCounter >= 0)
            {
                tmpTrans = genDayRateTrans(pChargeInfo, pCheckTranExist, false, pCounter);
            }
            else
            {
                tmpTrans= genTrans2(pChargeInfo, pCheckTranExist, false);
            }
            if (tmpTrans != null)
            {
                for (int i = 0; i < tmpTrans.Count; i++)
                {
                    // Unsaved lines carry the original reservation so callers can tell members
                    // apart after charges are redirected.
                    tmpTrans[i].OriginalReservationID = pChargeInfo.Original_ReservationID;
                }
            }
            return tmpTrans;

        }

        /// <summary>
        /// Prices every date of a single rate entry with the same counter. It returns null when
        /// there is no reservation to charge or no dates. Otherwise it returns mTrans, which also
        /// holds earlier lines since the last reset.
        /// </summary>
        private List<SdhTransaction> genDayRateTrans(Structs.ChargeInfo pChargeInfo, bool pCheckTranExist, bool pNoLongStay, int pCount)
        {
            if (pChargeInfo.ChargeTo_ReservationID <= 0) { return null; }

            List<DateTime> tmpDates = SdlCache.GetDates(pChargeInfo.DateArrival, pChargeInfo.DateDeparture, pChargeInfo.IsConfRoom );

            if (tmpDates == null) { return null; }

            for (int i = 0; i < tmpDates.Count; i++)
            {
                if (pCheckTranExist)
                {
                    // The check is against the original reservation and the charged one, so a date
                    // already posted for this product is left alone.
                    if (!SdhTransaction.TranExist(pChargeInfo.ProductID, pChargeInfo.ChargeTo_ReservationID, tmpDates[i], pChargeInfo.IsQuote, pChargeInfo.Original_ReservationID))
                    {
                        genTrans(pChargeInfo, tmpDates[i], true, pCount, pNoLongStay);
                    }
                }
                else
                {
                    genTrans(pChargeInfo, tmpDates[i], true, pCount, false);
                }
            }
            return mTrans;
        }


        /// <summary>
        /// Prices every stay date with a day counter that starts at 0. In day-end mode without
        /// GenerateAllDays, dates after today are skipped but still counted, so the counter stays
        /// aligned with the stay. A stay of yesterday, today and tomorrow prices counters 0 and 1
        /// and skips 2.
        /// </summary>
        private List<SdhTransaction> genTrans2(Structs.ChargeInfo pChargeInfo, bool pCheckTranExist, bool pNoLongStay=false)
        {
            int tmpCounter = 0;

            if (pChargeInfo.ChargeTo_ReservationID <= 0) { return null; }

            List<DateTime> tmpDates = SdlCache.GetDates(pChargeInfo.DateArrival, pChargeInfo.DateDeparture, pChargeInfo.IsConfRoom);

            if (tmpDates == null) { return null; }

            for (int i = 0; i < tmpDates.Count; i++)
            {

                // Skipped dates advance the counter but add nothing.
                if (mFromDayEnd && !SdlCache.ActiveVenue.GenerateAllDays)
                {
                    if (tmpDates[i].Date > DateTime.Today.Date)
                    {
                        tmpCounter++;
                        continue;
                    }
                }

                if (pCheckTranExist)
                {
                    if (!SdhTransaction.TranExist(pChargeInfo.ProductID, pChargeInfo.ChargeTo_ReservationID, tmpDates[i], pChargeInfo.IsQuote, pChargeInfo.Original_ReservationID))
                    {
                        genTrans(pChargeInfo, tmpDates[i], true, tmpCounter, pNoLongStay);
                    }
                }
                else
                {
                    genTrans(pChargeInfo, tmpDates[i], true, tmpCounter, false);
                }
                // The counter advances whether or not the date was already charged, so package
                // first-day rules use the stay position.
                tmpCounter++;
            }
            return mTrans;
        }

        /// <summary>
        /// Create collection of transactions which need to be charged
        /// </summary>
        /// <param name="pChargeInfo.ChargeTo_ReservationID">Reservation to charge</param>
        /// <param name="pChargeInfo.ChargeTo_AccountID">Account to charge</param>
        /// <param name="pChargeInfo.Original_ReservationID">Original reservation</param>
        /// <param name="pChargeInfo.ProductID">Product to charge</param>
        /// <param name="pChargeInfo.RateNameID">Rate to use for rate structure</param>
        /// <param name="pChargeInfo.DateArrival">Arrival date</param>
        /// <param name="pChargeInfo.DateDeparture">Departure date</param>
        /// <param name="pChargeInfo.Adults">Amount of adults</param>
        /// <param name="pChargeInfo.Child1">Amount of child1</param>
        /// <param name="pChargeInfo.Child2">Amount of child2</param>
        /// <param name="pChargeInfo.Child3">Amount of child3</param>
        /// <param name="pChargeInfo.EffectiveDate">PLU product effective date</param>
        /// <param name="pChargeInfo.DoSave">Save transaction to be generated</param>
        /// <param name="pChargeInfo.IsQuote">Make quote transactions</param>
        /// <param name="pChargeInfo.ConfResID">The conference reservation id to be passed to each transaction</param>
        /// <param name="pChargeInfo.CustomRateID">The custom rate id</param>
        /// <param name="pChargeInfo.IsConfRoom">It is for a conference room</param>
        /// <param name="pCounter">Counter to know which day is being dealt with, -1 to not reference</param>
        private void genTrans(Structs.ChargeInfo pChargeInfo, DateTime pEffectiveDate, bool pAutoBill, int pCounter, bool pNoLongStay = false)
        {
            // Only make transaction if rate set
            int i;
            // Dates with no rate name produce nothing and leave mChargeTransactions untouched.
            if (pChargeInfo.RateNameID > 0)
            {
                mIsQuote = pChargeInfo.IsQuote;
                // The original reservation id also primes the levy record that the next addTran
                // call consumes.
                mOriginalResID = mOriginalResIDForLevy= pChargeInfo.Original_ReservationID;

                // Get rate structure type
                if (pAutoBill)
                {
                    // Auto-billing always prices through the sliding route, passing the day
                    // counter.
                    GetSlidingPrice(pChargeInfo.RateNameID, pChargeInfo.ProductID, pEffectiveDate, pChargeInfo.Adults, pChargeInfo.Child1, pChargeInfo.Child2, pChargeInfo.Child3, pCounter, pChargeInfo.ChargeTo_ReservationID, pChargeInfo.CustomRateID);
                }
                else
                {
                    // Packages and anything not flagged non-accommodation take the sliding route;
                    // otherwise the month's rate type for the product picks per unit, per person
                    // or sliding.
                    if (SdhRateNames.IsPackage(pChargeInfo.RateNameID) || !SdhProducts.IsNonAccommodation(pChargeInfo.ProductID))
                    {
                        GetSlidingPrice(pChargeInfo.RateNameID, pChargeInfo.ProductID, pEffectiveDate, pChargeInfo.Adults, pChargeInfo.Child1, pChargeInfo.Child2, pChargeInfo.Child3, pCounter, pChargeInfo.ChargeTo_ReservationID, pChargeInfo.CustomRateID);
                    }
                    else
                    {
                        Enums.RateTypeConsts tmpRateType = SdhMonthRates.GetRateType(pChargeInfo.ProductID, pChargeInfo.RateNameID, pEffectiveDate);
                        if (tmpRateType == Enums.RateTypeConsts.perUnit)
                        {
                            // Per-unit pricing charges one unit with no children and counter 0.
                            GetPerUnitPrice(pChargeInfo.RateNameID, pChargeInfo.ProductID, pEffectiveDate, pChargeInfo.ChargeTo_ReservationID, pChargeInfo.CustomRateID);
                        }
                        else if (tmpRateType == Enums.RateTypeConsts.perPerson)
                        {
                            GetPerPersonPrice(pChargeInfo.RateNameID, pChargeInfo.ProductID, pEffectiveDate, pChargeInfo.Adults, pChargeInfo.Child1, pChargeInfo.Child2, pChargeInfo.Child3, pChargeInfo.ChargeTo_ReservationID, pChargeInfo.CustomRateID, false);
                        }
                        else if (tmpRateType == Enums.RateTypeConsts.Sliding)
                        {
                            GetSlidingPrice(pChargeInfo.RateNameID, pChargeInfo.ProductID, pEffectiveDate, pChargeInfo.Adults, pChargeInfo.Child1, pChargeInfo.Child2, pChargeInfo.Child3, pCounter, pChargeInfo.ChargeTo_ReservationID, pChargeInfo.CustomRateID);
                        }
                    }
                }
                // Add tax
                if (mChargeTransactions != null)
                {
                    // Lines from getPrice are retaxed here with the stay's arrival and departure,
                    // which the long-stay rule can depend on.
                    for (i = 0; i < mChargeTransactions.Count; i++)
                    {
                        // Zero-quantity lines are neither taxed nor added to mTrans.
                        if (mChargeTransactions[i].Quantity > 0)
                        {
                            List<Structs.TaxInfo> tmpTaxes = null;

                            // Tax settings come from the product's type, else the levy, else the
                            // expense type. A line with none of these keeps the tax set when it
                            // was built.
                            if (mChargeTransactions[i].ProductID > 0)
                            {
                                tmpTaxes = SdhTaxes.GetTaxInfos(SdhProducts.GetProductTypeID(mChargeTransactions[i].ProductID), pChargeInfo.ChargeTo_ReservationID);
                            }
                            else if (mChargeTransactions[i].LevyID > 0)
                            {
                                tmpTaxes = SdhTaxes.GetLevyTaxInfos(mChargeTransactions[i].LevyID);
                            }
                            else if (mChargeTransactions[i].ExpenseTypeID > 0)
                            {
                                tmpTaxes = SdhTaxes.GetExpenseTaxInfos(mChargeTransactions[i].ExpenseTypeID);
                            }

                            if (tmpTaxes != null)
                            {
                                for (int j = 0; j < tmpTaxes.Count; j++)
                                {
                                    // Only the first tax is applied, and only when active; later
                                    // entries are ignored.
                                    if (j == 0 && tmpTaxes[j].mIsActive)
                                    {
                                        mChargeTransactions[i].Tax1ID = tmpTaxes[j].mTaxID;
                                        bool tmpIsLongStay;

                                        // The returned long-stay flag picks the rule percentage
                                        // over the normal one for Tax1Perc.
                                        mChargeTransactions[i].Tax1 = SdhTransaction.CalcTax(mChargeTransactions[i].Amount, tmpTaxes[j].mTaxID, mChargeTransactions[i].ProductID, mChargeTransactions[i].RateNameID, pChargeInfo.DateArrival, pChargeInfo.DateDeparture, out tmpIsLongStay, pChargeInfo.ForceLongStayRule, pNoLongStay);
                                        mChargeTransactions[i].Tax1Perc = tmpIsLongStay ? tmpTaxes[j].mRulePercentage : tmpTaxes[j].mPercentage;
                                        mChargeTransactions[i].IsLongStay = tmpIsLongStay;
                                    }
                                }
                            }
                            // Lines are stamped with the charged account, reservation and
                            // conference before joining mTrans.
                            mChargeTransactions[i].AccountID = pChargeInfo.ChargeTo_AccountID;
                            mChargeTransactions[i].ConfResID = pChargeInfo.ConfResID;
                            mChargeTransactions[i].ReservationID = pChargeInfo.ChargeTo_ReservationID;

                            SdhTransaction.AddTranToTranArray(mChargeTransactions[i], ref mTrans);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the effective date of a package meal extra one day later when its meal category is
        /// not charged on arrival: an arrival-day extra is dated the next day. Nothing changes
        /// unless all ids are positive, the rate is a package, the booked product is accommodation
        /// and the extra is not.
        /// </summary>
        private void checkMealCategoryChargeOnArrival(int pAccProductID, int pRateProductID, int pPackageRateID, ref DateTime pEffectiveDate)
        {
            if (pPackageRateID <= 0 || pRateProductID <= 0 || pAccProductID <= 0) { return; }
            if (!SdhRateNames.IsPackage(pPackageRateID)) { return; }
            if (!SdhProducts.IsAccommodation(pAccProductID)) { return; }
            if (SdhProducts.IsAccommodation(pRateProductID)) { return; }
            SdlMealCategory tmpMP = SdlMealCategories.GetMealCategory(pRateProductID);
            if (tmpMP == null) { return; }
            if (tmpMP.ChargeOnArrival == false)
            {
                pEffectiveDate = pEffectiveDate.AddDays(1);
            }
        }
        #endregion

        #region GetRates

        /// <summary>
        /// Per-person price with quantity 1 and no repeat price, passing the casual-sale flag so
        /// levies are generated for per-guest lines.
        /// </summary>
        public void GetPerPersonPrice(int pRateNameID, int productID, DateTime effectiveDate, int pAdults, Int16 pChild1, Int16 pChild2, Int16 pChild3, int pReservationID, int pCustomRateID, bool pIsFromCasualSaleWizard)
        {
            getPrice(pRateNameID, productID, effectiveDate, pAdults, pChild1, pChild2, pChild3, 0, false, pReservationID, pCustomRateID, pIsFromCasualSaleWizard, 1, decimal.MinusOne);
        }
        /// <summary>
        /// pSummarize is passed on to getPrice with default quantity and repeat price.
        /// </summary>
        public void GetPerPersonPrice(int pRateNameID, int productID, DateTime effectiveDate, int pAdults, Int16 pChild1, Int16 pChild2, Int16 pChild3, bool pSummarize, int pReservationID, int pCustomRateID)
        {
            getPrice(pRateNameID, productID, effectiveDate, pAdults, pChild1, pChild2, pChild3, 0, pSummarize, pReservationID, pCustomRateID, false);



        }
        /// <summary>
        /// Sliding price: the day counter controls whether quantity-based package extras are
        /// charged.
        /// </summary>
        public void GetSlidingPrice(int pRateNameID, int productID, DateTime effectiveDate, int pAdults, Int16 pChild1, Int16 pChild2, Int16 pChild3, int counter, int pReservationID, int pCustomRateID)
        {
            getPrice(pRateNameID, productID, effectiveDate, pAdults, pChild1, pChild2, pChild3, counter, false, pReservationID, pCustomRateID, false);
        }
        /// <summary>
        /// Prices one unit: one adult, no children, counter 0.
        /// </summary>
        public void GetPerUnitPrice(int pRateNameID, int productID, DateTime effectiveDate, int pReservationID, int pCustomRateID)
        {
            getPrice(pRateNameID, productID, effectiveDate, 1, 0, 0, 0, 0, false, pReservationID, pCustomRateID, false);
        }
        /// <summary>
        /// Per-unit price that lets a non-accommodation unit line use pQty and a fixed price when
        /// pRepeatPrice is zero or more.
        /// </summary>
        public void GetPerUnitPrice(int pRateNameID, int productID, DateTime effectiveDate, bool pSummarize, int pReservationID, int pCustomRateID, Int16 pQty, decimal pRepeatPrice)
        {
            getPrice(pRateNameID, productID, effectiveDate, 1, 0, 0, 0, 0, pSummarize, pReservationID, pCustomRateID, false, pQty, pRepeatPrice);
        }

        /// <summary>
        /// Returns the priced lines for one date without the meal-category date shift or
        /// existing-transaction checks that getPrice applies. A custom rate is used for any product
        /// not flagged non-accommodation. The list is also left in mChargeTransactions; a
        /// non-positive product id returns null.
        /// </summary>
        public List<SdhTransaction> getPriceWeb(int pRateNameID, int productID, DateTime effectiveDate, int pAdults, Int16 pChild1, Int16 pChild2, Int16 pChild3, int counter, bool pSummarize, int pReservationID, int pCustomRateID, bool pIsFromCasualSaleWizard, short pQty=1,decimal pRepeatPrice=-1)
        {
            mChargeTransactions = null;
            if (productID <= 0) { return mChargeTransactions; }
            if (mLevies == null || mRateNameID <= 0 || mRateNameID != pRateNameID)
            {
                mLevies = SdhLevies.GetLevies(pRateNameID);
            }

            //handle custom rate
            if (pCustomRateID > 0)
            {
                if (!SdhProducts.IsNonAccommodation(productID))
                {
                    if (mCustomRate == null || mCustomRate.CustomRateID != pCustomRateID)
                    {
                        mCustomRate = new SdhCustomRate(pCustomRateID);
                    }
                    Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, mCustomRate);
                    if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                    {
                        if (mCustomRate.RateType == 0) { addTran(true, tmpRate.Adult, 1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, mCustomRate.IsPackage, false); }
                        else
                        {
                            if (pAdults > 0) { addTran(true, tmpRate.Adult, (Int16)pAdults, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild1 > 0) { addTran(true, tmpRate.Child1, pChild1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild2 > 0) { addTran(true, tmpRate.Child2, pChild2, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild3 > 0) { addTran(true, tmpRate.Child3, pChild3, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, mCustomRate.IsPackage, false); }
                        }
                    }

                    if (mCustomRate.IsPackage && mCustomRate.ExtraProducts != null)
                    {
                        foreach (Structs.ExtraProduct tmpEP in mCustomRate.ExtraProducts)
                        {
                            if (pAdults > 0) { addTran(false, tmpEP.Unit, (Int16)pAdults, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild1 > 0) { addTran(false, tmpEP.ChildrenAmount > 0 ? tmpEP.ChildrenAmount : tmpEP.Unit, pChild1, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild2 > 0) { addTran(false, tmpEP.ChildrenAmount > 0 ? tmpEP.ChildrenAmount : tmpEP.Unit, pChild2, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild3 > 0) { addTran(false, tmpEP.ChildrenAmount > 0 ? tmpEP.ChildrenAmount : tmpEP.Unit, pChild3, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, mCustomRate.IsPackage, false); }
                        }
                    }
                    return mChargeTransactions;
                }
            }

            if (mMonthRates == null)
            {
                mMonthRates = new SdhMonthRates(effectiveDate.Month, effectiveDate.Year, pRateNameID);
            }
            else
            {
                if (mMonthRates.mRateVals == null)
                {
                    mMonthRates = new SdhMonthRates(effectiveDate.Month, effectiveDate.Year, pRateNameID);
                }
                else
                {
                    if ( mMonthRates.mRateVals[0].mRateNameID != pRateNameID || 
                        mMonthRates.mRateVals[0].mMonth != effectiveDate.Month || 
                        mMonthRates.mRateVals[0].mYear != effectiveDate.Year)
                    {
                        mMonthRates = new SdhMonthRates(effectiveDate.Month, effectiveDate.Year, pRateNameID);
                    }
                }
            }
            if (mMonthRates == null) { return mChargeTransactions; }
            if (mMonthRates.mRateVals == null) { return mChargeTransactions; }
            if (mMonthRates.mRateVals.Count <= 0) { return mChargeTransactions; }
            int tmpProductTypeID = -1;
            for (int i = 0; i < mMonthRates.mRateVals.Count; i++)
            {
                if (mMonthRates.mRateVals[i].mMonth == effectiveDate.Month && mMonthRates.mRateVals[i].mYear == effectiveDate.Year)
                {
                    if (SdhRateNames.IsPackage(pRateNameID))
                    {
                        if (i == 0)
                        {
                            tmpProductTypeID = SdhProducts.GetProductTypeID(productID);
                            for (int j = 0; j < mMonthRates.mRateVals.Count; j++)
                            {
                                if (!SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && mMonthRates.mRateVals[j].mProductTypeID > 0 && tmpProductTypeID == mMonthRates.mRateVals[j].mProductTypeID )
                                {
                                    Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[j]);
                                    if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                                    {
                                        if (mMonthRates.mRateVals[j].mRateType == 0) { addTran(true, tmpRate.Adult, 1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, false); break; }
                                        else
                                        {
                                            if (pAdults > 0) { addTran(true, tmpRate.Adult, (Int16)pAdults, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, false); }
                                            if (pChild1 > 0) { addTran(true, tmpRate.Child1, pChild1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, false); }
                                            if (pChild2 > 0) { addTran(true, tmpRate.Child2, pChild2, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, false); }
                                            if (pChild3 > 0) { addTran(true, tmpRate.Child3, pChild3, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, false); break; }
                                        }
                                    }
                                    break;

                                }
                            }
                        }
                        if (mMonthRates.mRateVals[i].mProductID > 0)
                        {
                            if (mMonthRates.mRateVals[i].mQuantity[effectiveDate.Day - 1] == 0)
                            {
                                productID = mMonthRates.mRateVals[i].mProductID;

                                Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);

                                if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                                {
                                    if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(false, tmpRate.Adult, 1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, false); }
                                    else
                                    {
                                        if (pAdults > 0) { addTran(false, tmpRate.Adult, (Int16)pAdults, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, -1, false); }
                                        if (pChild1 > 0) { addTran(false, tmpRate.Child1, pChild1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, -1, false); }
                                        if (pChild2 > 0) { addTran(false, tmpRate.Child2, pChild2, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, -1, false); }
                                        if (pChild3 > 0) { addTran(false, tmpRate.Child3, pChild3, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, -1, false); }
                                    }
                                }
                            }
                            else
                            {
                                if (counter < 1)
                                {

                                    productID = mMonthRates.mRateVals[i].mProductID;

                                    Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);

                                    if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                                    {
                                        Int16 tmpQty = (Int16)mMonthRates.mRateVals[i].mQuantity[effectiveDate.Day - 1];
                                        if (tmpQty > 0)
                                        {
                                            if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(false, tmpRate.Adult, tmpQty, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, -1, false); }
                                            else
                                            {
                                                if (pAdults * tmpQty > 0) { addTran(false, tmpRate.Adult, Convert.ToInt16(pAdults * tmpQty), productID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, -1, false); }
                                                if (pChild1 * tmpQty > 0) { addTran(false, tmpRate.Child1, Convert.ToInt16(pChild1 * tmpQty), productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, -1, false); }
                                                if (pChild2 * tmpQty > 0) { addTran(false, tmpRate.Child2, Convert.ToInt16(pChild2 * tmpQty), productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, -1, false); }
                                                if (pChild3 * tmpQty > 0) { addTran(false, tmpRate.Child3, Convert.ToInt16(pChild3 * tmpQty), productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, -1, false); }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        tmpProductTypeID = SdhProducts.GetProductTypeID(productID);
                        if (!SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && mMonthRates.mRateVals[i].mProductTypeID > 0)
                        {
                            if (mMonthRates.mRateVals[i].mProductTypeID == tmpProductTypeID)
                            {
                                Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);
                                if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                                {
                                    if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(true, tmpRate.Adult, 1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, false); }
                                    else
                                    {
                                        if (pAdults > 0) { addTran(true, tmpRate.Adult, (Int16)pAdults, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, false); }
                                        if (pChild1 > 0) { addTran(true, tmpRate.Child1, pChild1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, false); }
                                        if (pChild2 > 0) { addTran(true, tmpRate.Child2, pChild2, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, false); }
                                        if (pChild3 > 0) { addTran(true, tmpRate.Child3, pChild3, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, false); }
                                    }
                                }
                                break;

                            }
                        }
                        else if (SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && mMonthRates.mRateVals[i].mProductID > 0 && mMonthRates.mRateVals[i].mProductID == productID)
                        {
                            Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);
                            if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                            {
                                // A repeat price of zero or more replaces the rate's unit amount;
                                // -1, the default, keeps the rate.
                                if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(false, pRepeatPrice>=0? pRepeatPrice : tmpRate.Adult, pQty, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, -1, false); }
                                else
                                {
                                    if (pAdults > 0) { addTran(false, tmpRate.Adult, (Int16)pAdults, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, -1, pIsFromCasualSaleWizard); }
                                    if (pChild1 > 0) { addTran(false, tmpRate.Child1, pChild1, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, -1, pIsFromCasualSaleWizard); }
                                    if (pChild2 > 0) { addTran(false, tmpRate.Child2, pChild2, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, -1, pIsFromCasualSaleWizard); }
                                    if (pChild3 > 0) { addTran(false, tmpRate.Child3, pChild3, productID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, -1, pIsFromCasualSaleWizard); }
                                }
                            }
                            break;
                        }
                    }
                }
            }
            return mChargeTransactions;
        }
        /// <summary>
        /// Builds mChargeTransactions for one product on one date. A custom rate wins for
        /// accommodation and conference products. Otherwise the cached month rates are searched:
        /// package rates add the accommodation line plus per-guest or quantity-based extras, and
        /// other rates match an accommodation row by product type or a non-accommodation row by
        /// product id.
        /// </summary>
        private void getPrice(int pRateNameID, int pProductID, DateTime effectiveDate, int pAdults, Int16 pChild1, Int16 pChild2, Int16 pChild3, int counter, bool pSummarize, int pReservationID, int pCustomRateID, bool pIsFromCasualSaleWizard, Int16 pQty=1, decimal pRepeatPrice = -1)
        {
            // Cleared first, so the caller sees only this date's lines, or null when nothing
            // applies.
            mChargeTransactions = null;
            if (pProductID <= 0) { return; }

            int tmpProductID = pProductID;
            // The original date is kept because the meal-category check can move effectiveDate
            // forward for individual extras.
            DateTime tmpEffectiveDate = effectiveDate;

            // Levies are reloaded when none are cached or the rate name differs from mRateNameID.
            if (mLevies == null || mRateNameID <= 0 || mRateNameID != pRateNameID)
            {
                mLevies = SdhLevies.GetLevies(pRateNameID);
            }

            //handle custom rate
            if (pCustomRateID > 0)
            {
                // Custom rates apply only to accommodation and conference products; others fall
                // through to the month rates.
                if (SdhProducts.IsAccommodation(tmpProductID) || SdhProducts.IsConference(tmpProductID))
                {
                    if (mCustomRate == null || mCustomRate.CustomRateID != pCustomRateID)
                    {
                        mCustomRate = new SdhCustomRate(pCustomRateID);
                    }
                    // The four amounts are checked as a sum: rows summing below zero produce no
                    // accommodation lines.
                    Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, mCustomRate);
                    if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                    {
                        // Rate type 0 charges one unit at the unit amount; other types add one
                        // line per guest category present.
                        if (mCustomRate.RateType == 0) { addTran(true, tmpRate.Adult, 1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, mCustomRate.IsPackage, false); }
                        else
                        {
                            if (pAdults > 0) { addTran(true, tmpRate.Adult, (Int16)pAdults, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild1 > 0) { addTran(true, tmpRate.Child1, pChild1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild2 > 0) { addTran(true, tmpRate.Child2, pChild2, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild3 > 0) { addTran(true, tmpRate.Child3, pChild3, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, mCustomRate.IsPackage, false); }
                        }
                    }

                    // Package extras are charged per head: adults at the unit amount, children at
                    // ChildrenAmount when positive, else the unit amount. Two adults and one child
                    // on an extra with Unit 12 and ChildrenAmount 6 give 2 × 12 and 1 × 6.
                    if (mCustomRate.IsPackage && mCustomRate.ExtraProducts != null)
                    {
                        foreach (Structs.ExtraProduct tmpEP in mCustomRate.ExtraProducts)
                        {
                            effectiveDate = tmpEffectiveDate;
                            // Each extra starts from the original date before its own
                            // meal-category shift, so one shift does not carry into the next
                            // extra.
                            checkMealCategoryChargeOnArrival(pProductID, tmpEP.ProductID, pRateNameID, ref effectiveDate);
                            if (pAdults > 0) { addTran(false, tmpEP.Unit, (Int16)pAdults, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild1 > 0) { addTran(false, tmpEP.ChildrenAmount > 0 ? tmpEP.ChildrenAmount : tmpEP.Unit, pChild1, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild2 > 0) { addTran(false, tmpEP.ChildrenAmount > 0 ? tmpEP.ChildrenAmount : tmpEP.Unit, pChild2, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, mCustomRate.IsPackage, false); }
                            if (pChild3 > 0) { addTran(false, tmpEP.ChildrenAmount > 0 ? tmpEP.ChildrenAmount : tmpEP.Unit, pChild3, tmpEP.ProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, mCustomRate.IsPackage, false); }
                        }
                    }
                    // A custom rate skips the month rates completely.
                    return;
                }
            }

            // The cache is rebuilt only when absent, empty or for another rate, month or year; a
            // stay crossing a month end reloads on the first day of the new month.
            if (mMonthRates == null)
            {
                mMonthRates = new SdhMonthRates(effectiveDate.Month, effectiveDate.Year, pRateNameID);
            }
            else
            {
                if (mMonthRates.mRateVals == null)
                {
                    mMonthRates = new SdhMonthRates(effectiveDate.Month, effectiveDate.Year, pRateNameID);
                }
                else
                {
                    if ( mMonthRates.mRateVals[0].mRateNameID != pRateNameID || 
                        mMonthRates.mRateVals[0].mMonth != effectiveDate.Month || 
                        mMonthRates.mRateVals[0].mYear != effectiveDate.Year)
                    {
                        mMonthRates = new SdhMonthRates(effectiveDate.Month, effectiveDate.Year, pRateNameID);
                    }
                }
            }
            // No rate rows means no lines.
            if (mMonthRates == null) { return; }
            if (mMonthRates.mRateVals == null) { return; }
            if (mMonthRates.mRateVals.Count <= 0) { return; }
            int tmpProductTypeID = -1;
            for (int i = 0; i < mMonthRates.mRateVals.Count; i++)
            {
                // Restores the date each row, undoing any shift made for the previous extra.
                effectiveDate = tmpEffectiveDate;
                if (mMonthRates.mRateVals[i].mMonth == effectiveDate.Month && mMonthRates.mRateVals[i].mYear == effectiveDate.Year)
                {
                    // Rows for other months or years are skipped.
                    if (SdhRateNames.IsPackage(pRateNameID))
                    {
                        // The accommodation line is added once, while on the first row: the first
                        // row with the product's accommodation type sets the price.
                        if (i == 0)
                        {
                            tmpProductTypeID = SdhProducts.GetProductTypeID(tmpProductID);
                            for (int j = 0; j < mMonthRates.mRateVals.Count; j++)
                            {
                                if (!SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && mMonthRates.mRateVals[j].mProductTypeID > 0 && tmpProductTypeID == mMonthRates.mRateVals[j].mProductTypeID)
                                {
                                    Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[j]);

                                    if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                                    {
                                        if (mMonthRates.mRateVals[j].mRateType == 0) { addTran(true, tmpRate.Adult, 1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, false); break; }
                                        else
                                        {
                                            if (pAdults > 0) { addTran(true, tmpRate.Adult, (Int16)pAdults, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, false); }
                                            if (pChild1 > 0) { addTran(true, tmpRate.Child1, pChild1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, false); }
                                            if (pChild2 > 0) { addTran(true, tmpRate.Child2, pChild2, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, false); }
                                            if (pChild3 > 0) { addTran(true, tmpRate.Child3, pChild3, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, false); break; }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        // Extra rows must name a product, and MayChargePackageExtra must accept
                        // the booked product with the row's first ChargeExtrasOn value.
                        if (mMonthRates.mRateVals[i].mProductID > 0 && mMonthRates.MayChargePackageExtra(pProductID, mMonthRates.mRateVals[i].mChargeExtrasOn[0]))
                        {
                            checkMealCategoryChargeOnArrival(pProductID, mMonthRates.mRateVals[i].mProductID, pRateNameID, ref effectiveDate);
                            // A zero quantity for the day means the extra is charged every day per
                            // guest; a positive quantity charges that many per guest on the first
                            // day only.
                            if (mMonthRates.mRateVals[i].mQuantity[effectiveDate.Day - 1] == 0)
                            {
                                tmpProductID = mMonthRates.mRateVals[i].mProductID;

                                // Extras already posted for this date, against the original
                                // reservation when known, are not charged again.
                                if (!SdhTransaction.TranExist(tmpProductID, mOriginalResID > 0 ? mOriginalResID : pReservationID, effectiveDate, mIsQuote, mOriginalResID))
                                {
                                    Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);

                                    if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(false, tmpRate.Adult, 1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, false); }
                                    else
                                    {
                                        if (pAdults > 0) { addTran(false, tmpRate.Adult, (Int16)pAdults, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, -1, false); }
                                        if (pChild1 > 0) { addTran(false, tmpRate.Child1, pChild1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, -1, false); }
                                        if (pChild2 > 0) { addTran(false, tmpRate.Child2, pChild2, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, -1, false); }
                                        if (pChild3 > 0) { addTran(false, tmpRate.Child3, pChild3, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, -1, false); }
                                    }
                                }
                            }
                            else
                            {
                                // Counter 0 is the first day of the stay or rate entry, so
                                // quantity extras are charged once per stay or per rate.
                                if (counter < 1) {

                                    tmpProductID = mMonthRates.mRateVals[i].mProductID;

                                    if (!SdhTransaction.TranExist(tmpProductID, mOriginalResID > 0 ? mOriginalResID : pReservationID, effectiveDate, mIsQuote, mOriginalResID))
                                    {
                                        Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);

                                        Int16 tmpQty = (Int16)mMonthRates.mRateVals[i].mQuantity[effectiveDate.Day - 1];
                                        if (tmpQty > 0)
                                        {
                                            if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(false, tmpRate.Adult, tmpQty, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, -1, false); }
                                            else
                                            {
                                                // The quantity multiplies per guest: 2 adults with a
                                                // day quantity of 3 give one adult line of 6.
                                                if (pAdults * tmpQty > 0) { addTran(false, tmpRate.Adult, Convert.ToInt16(pAdults * tmpQty), tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, -1, false); }
                                                if (pChild1 * tmpQty > 0) { addTran(false, tmpRate.Child1, Convert.ToInt16(pChild1 * tmpQty), tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, -1, false); }
                                                if (pChild2 * tmpQty > 0) { addTran(false, tmpRate.Child2, Convert.ToInt16(pChild2 * tmpQty), tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, -1, false); }
                                                if (pChild3 * tmpQty > 0) { addTran(false, tmpRate.Child3, Convert.ToInt16(pChild3 * tmpQty), tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, -1, false); }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-package rates: accommodation products match rows by product type,
                        // non-accommodation products by exact product id.
                        tmpProductTypeID = SdhProducts.GetProductTypeID(tmpProductID);
                        if (!SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && mMonthRates.mRateVals[i].mProductTypeID > 0)
                        {
                            if (mMonthRates.mRateVals[i].mProductTypeID == tmpProductTypeID)
                            {
                                Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);
                                if (tmpRate.Adult + tmpRate.Child1 + tmpRate.Child2 + tmpRate.Child3 >= 0)
                                {
                                    // Unit rates return after their single line, so no later rows
                                    // are read.
                                    if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(true, tmpRate.Adult, 1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, pReservationID, false); return; }
                                    else
                                    {
                                        if (pAdults > 0) { addTran(true, tmpRate.Adult, (Int16)pAdults, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, pReservationID, false); }
                                        if (pChild1 > 0) { addTran(true, tmpRate.Child1, pChild1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, pReservationID, false); }
                                        if (pChild2 > 0) { addTran(true, tmpRate.Child2, pChild2, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, pReservationID, false); }
                                        if (pChild3 > 0) { addTran(true, tmpRate.Child3, pChild3, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, pReservationID, false); return; }
                                    }
                                }
                                break;

                            }
                        }
                        else if (SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && mMonthRates.mRateVals[i].mProductID > 0 && mMonthRates.mRateVals[i].mProductID == tmpProductID)
                        {
                            // Non-accommodation lines have no sum check and can carry the
                            // casual-sale flag, which makes addChargeTran generate levies.
                            Structs.RateAmmountValuesStruct tmpRate = getRateAmount(pAdults, effectiveDate, mMonthRates.mRateVals[i]);
                            if (mMonthRates.mRateVals[i].mRateType == 0) { addTran(false, pRepeatPrice >= 0 ? pRepeatPrice : tmpRate.Adult, pQty, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Unit, -1, false); }
                            else
                            {
                                if (pAdults > 0) { addTran(false, tmpRate.Adult, (Int16)pAdults, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Adults, -1, pIsFromCasualSaleWizard); }
                                if (pChild1 > 0) { addTran(false, tmpRate.Child1, pChild1, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child1, -1, pIsFromCasualSaleWizard); }
                                if (pChild2 > 0) { addTran(false, tmpRate.Child2, pChild2, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child2, -1, pIsFromCasualSaleWizard); }
                                if (pChild3 > 0) { addTran(false, tmpRate.Child3, pChild3, tmpProductID, pRateNameID, effectiveDate, Enums.GuestTypes.Child3, -1, pIsFromCasualSaleWizard); }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks custom-rate amounts for the adult count. Type 2 picks the adult amount for 1 to 8
        /// adults, or the 9+ amount from 9 up, plus fixed child amounts. Type 1 gives per-person
        /// amounts, and type 0 the unit amount with zero children. Three adults on type 2 take
        /// Adult3.
        /// </summary>
        private static Structs.RateAmmountValuesStruct getRateAmount(int pAdults, SdhCustomRate pRateInfo)
        {
            Structs.RateAmmountValuesStruct tmpAmt = new Structs.RateAmmountValuesStruct();

            if (pRateInfo.RateType == 2)
            {
                switch (pAdults)
                {
                    case 1:
                        tmpAmt.Adult = pRateInfo.Adult1;
                        break;
                    case 2:
                        tmpAmt.Adult = pRateInfo.Adult2;
                        break;
                    case 3:
                        tmpAmt.Adult = pRateInfo.Adult3;
                        break;
                    case 4:
                        tmpAmt.Adult = pRateInfo.Adult4;
                        break;
                    case 5:
                        tmpAmt.Adult = pRateInfo.Adult5;
                        break;
                    case 6:
                        tmpAmt.Adult = pRateInfo.Adult6;
                        break;
                    case 7:
                        tmpAmt.Adult = pRateInfo.Adult7;
                        break;
                    case 8:
                        tmpAmt.Adult = pRateInfo.Adult8;
                        break;
                }
                // Nine or more adults all use the same amount; fewer than one adult assigns no
                // adult amount.
                if (pAdults >= 9)
                {
                    tmpAmt.Adult = pRateInfo.Adult9p;
                }
                tmpAmt.Child1 = pRateInfo.Child1;
                tmpAmt.Child2 = pRateInfo.Child2;
                tmpAmt.Child3 = pRateInfo.Child3;
            }
            else if (pRateInfo.RateType == 1)
            {
                tmpAmt.Adult = pRateInfo.Adultpp;
                tmpAmt.Child1 = pRateInfo.Child1pp;
                tmpAmt.Child2 = pRateInfo.Child2pp;
                tmpAmt.Child3 = pRateInfo.Child3pp;
            }
            else if (pRateInfo.RateType == 0)
            {
                tmpAmt.Adult = pRateInfo.Unit;
                tmpAmt.Child1 = 0;
                tmpAmt.Child2 = 0;
                tmpAmt.Child3 = 0;
            }
            return tmpAmt;
        }

        /// <summary>
        /// Same selection as the custom-rate version, but each amount is an array indexed by day of
        /// month: the 15th reads element 14.
        /// </summary>
        public static Structs.RateAmmountValuesStruct getRateAmount(int pAdults, DateTime pEffectiveDate, SdhMonthRates.kRateVals pRateInfo)
        {
            Structs.RateAmmountValuesStruct tmpAmt = new Structs.RateAmmountValuesStruct();

            // Zero-based day index into the month arrays, so the arrays must cover the days of the
            // month.
            int tmpDay = pEffectiveDate.Day - 1;

            if (pRateInfo.mRateType == 2)
            {
                switch (pAdults)
                {
                    case 1:
                        tmpAmt.Adult = pRateInfo.mAdult1[tmpDay];
                        break;
                    case 2:
                        tmpAmt.Adult = pRateInfo.mAdult2[tmpDay];
                        break;
                    case 3:
                        tmpAmt.Adult = pRateInfo.mAdult3[tmpDay];
                        break;
                    case 4:
                        tmpAmt.Adult = pRateInfo.mAdult4[tmpDay];
                        break;
                    case 5:
                        tmpAmt.Adult = pRateInfo.mAdult5[tmpDay];
                        break;
                    case 6:
                        tmpAmt.Adult = pRateInfo.mAdult6[tmpDay];
                        break;
                    case 7:
                        tmpAmt.Adult = pRateInfo.mAdult7[tmpDay];
                        break;
                    case 8:
                        tmpAmt.Adult = pRateInfo.mAdult8[tmpDay];
                        break;
                }
                if (pAdults >= 9)
                {
                    tmpAmt.Adult = pRateInfo.mAdult9p[tmpDay];
                }
                tmpAmt.Child1 = pRateInfo.mChild1[tmpDay];
                tmpAmt.Child2 = pRateInfo.mChild2[tmpDay];
                tmpAmt.Child3 = pRateInfo.mChild3[tmpDay];
            }
            else if (pRateInfo.mRateType == 1)
            {
                tmpAmt.Adult = pRateInfo.mAdultpp[tmpDay];
                tmpAmt.Child1 = pRateInfo.mChild1pp[tmpDay];
                tmpAmt.Child2 = pRateInfo.mChild2pp[tmpDay];
                tmpAmt.Child3 = pRateInfo.mChild3pp[tmpDay];
            }
            else if (pRateInfo.mRateType == 0)
            {
                tmpAmt.Adult = pRateInfo.mUnit[tmpDay];
                tmpAmt.Child1 = 0;
                tmpAmt.Child2 = 0;
                tmpAmt.Child3 = 0;
            }
            return tmpAmt;
        }
        #endregion        

        #region AddChargeTran
        /// <summary>
        /// Adds one line to mChargeTransactions by building a new list from the old entries plus
        /// the new line. For casual-sale lines, levies are generated first and the line's amount is
        /// reduced to what remains after the levies are taken out.
        /// </summary>
        private void addChargeTran(SdhTransaction pChargeTran, bool pIsFromCasualSaleWizard)
        {
            List<SdhTransaction> tmpChargeTrans = null;
            if (mChargeTransactions == null)
            {
                mChargeTransactions = new List<SdhTransaction>();

                // The levy split uses the cached levies and instance terminal, and the line's own
                // quantity, reservation, product and date.
                if (pIsFromCasualSaleWizard)
                {
                    decimal tmpAmt = pChargeTran.Amount;
                    pChargeTran.LevyTrans = GenerateLevyTran(ref tmpAmt, pChargeTran.Quantity, pChargeTran.ReservationID, pChargeTran.ProductID, pChargeTran.DateEffective, mLevies, mTerminalID);
                    pChargeTran.Amount = tmpAmt;
                }

                mChargeTransactions.Add(pChargeTran);
            }
            else
            {
                if (mChargeTransactions.Count > 0)
                {
                    tmpChargeTrans = new List<SdhTransaction>();
                    for (int i = 0; i < mChargeTransactions.Count; i++)
                    {
                        tmpChargeTrans.Add(mChargeTransactions[i]);
                    }

                    if (pIsFromCasualSaleWizard)
                    {
                        decimal tmpAmt = pChargeTran.Amount;
                        pChargeTran.LevyTrans = GenerateLevyTran(ref tmpAmt, pChargeTran.Quantity, pChargeTran.ReservationID, pChargeTran.ProductID, pChargeTran.DateEffective, mLevies, mTerminalID);
                        pChargeTran.Amount = tmpAmt;
                    }

                    tmpChargeTrans.Add(pChargeTran);
                }
            }
            if (tmpChargeTrans != null)
            {
                mChargeTransactions = tmpChargeTrans;
            }
        }
        #endregion AddChargeTran

        #region Levy

        /// <summary>
        /// Records a product and date already charged. GenerateLevyTran matches entries on product
        /// and date only, ignoring ResID.
        /// </summary>
        public struct checkLevyGenerated
        {
            public int ResID;
            public DateTime DateTime;
            public int ProdID;
        }

        private List<checkLevyGenerated> mCheckLevyGenerated = new List<checkLevyGenerated>();
        /// <summary>
        /// Set by the per-date genTrans; addTran uses it once for the levy record and then resets
        /// it to -1.
        /// </summary>
        private int mOriginalResIDForLevy = -1;

        /// <summary>
        /// Splits levies out of an amount and returns the levy lines, or null. Type 1 levies are
        /// deducted from the amount, type 3 levies are charged on top, and type 2 levies are
        /// inclusive and reverse-calculated together with the product's first tax. pNewAccomAmount
        /// returns what is left for the product itself.
        /// </summary>
        public static List<SdhTransaction>GenerateLevyTran(ref decimal pNewAccomAmount, int pQty, int pResID, int pProductID, DateTime pEffectiveDate, List<Structs.RateLevyInfo> pLevies, string mTerminalID, List<checkLevyGenerated> pCheckLevyGenerated = null, int pOriginalResIDForLevy = -1)
        {
            decimal tmpOriginalAmt = pNewAccomAmount;
            // A zero amount yields no levies.
            if (pNewAccomAmount == decimal.Zero) { return null; }

            List<SdhTransaction> rLevyTransactions = new List<SdhTransaction>();
            SdhTransaction tmpLevyTran;
            bool tmpIsLongStay = false;
            double tmpPercetage = 0;
            decimal tmpLevyAmount = 0;
            if (pLevies != null && pLevies.Count > 0)
            {
                SdhProduct tmp1 = SdhProducts.GetProduct(pProductID);
                int tmpProductTypeID = tmp1 == null ? -1 : tmp1.ProductTypeID;
                // The product's first tax percentage is used by the inclusive calculation below.
                List<Structs.TaxInfo> productTaxInfo = SdhTaxes.GetTaxInfos(tmpProductTypeID, pResID);
                for (int i = 0; i < pLevies.Count; i++)
                {
                    // Accommodation-only levies are skipped for non-accommodation products, as are
                    // inactive levies.
                    if (SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && pLevies[i].mLevyInfo.mAccomOnly)
                    {
                        continue;
                    }
                    if (pLevies[i].mLevyInfo.mIsActive == false) { continue; }
                    tmpLevyTran = new SdhTransaction(Enums.TransactionTypes.Income);
                    // Negative amounts produce no type 1 or type 3 levies.
                    if (tmpOriginalAmt >= 0)
                    {
                        if (pLevies[i].mLevyInfo.mAccomOnly && SdhProducts.IsTypeNonAccommodation(tmpProductTypeID))
                        {
                            continue;
                        }

                        tmpLevyAmount = (decimal)pLevies[i].mLevyInfo.mAmount;
                        switch (pLevies[i].mLevyRateType)
                        {  //it's not exclusive nor inclusive
                            case 1:
                                if (pLevies[i].mLevyInfo.mAmountType == Enums.LevyAmountTypes.Percentage)
                                {
                                    // Percentages use the original amount: 200 at 10% gives a levy
                                    // of 20 and leaves 180.
                                    tmpLevyAmount = tmpOriginalAmt * tmpLevyAmount / 100;
                                    tmpLevyTran.Quantity = 1;
                                    pNewAccomAmount = pNewAccomAmount - tmpLevyAmount;
                                }
                                else
                                {
                                    bool tmpAlreadyRaised = false;
                                    if (pCheckLevyGenerated != null && pCheckLevyGenerated.Count > 0)
                                    {
                                        foreach (checkLevyGenerated tmpChk in pCheckLevyGenerated)
                                        {
                                            if (tmpChk.ProdID == pProductID && tmpChk.DateTime == pEffectiveDate)
                                            {
                                                // Only this levy is skipped, so levies already
                                                // built in this call are kept. The same happens at
                                                // the database check below.
                                                tmpAlreadyRaised = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (tmpAlreadyRaised) { continue; }

                                    if (pResID > 0)
                                    {
                                        // A fixed levy is also skipped when the reservation, or
                                        // the original one when given, already has an uncancelled
                                        // levy line for this date in SdTransactions.
                                        if (SBase.Utils.CountRows("SdTransactions", pEffectiveDate, " WHERE LevyID IS NOT NULL AND Cancel_TransactionID IS NULL AND TransferedFrom_ReservationID=" + (pOriginalResIDForLevy > 0 ? pOriginalResIDForLevy : pResID) + " AND DateEffective=@DateEff", "@DateEff") > 0)
                                        {
                                             continue;
                                        }
                                    }

                                    // A fixed levy is spread over the quantity: a levy of 30 at
                                    // quantity 3 reduces the per-unit amount by 10.
                                    pNewAccomAmount = pNewAccomAmount - tmpLevyAmount / (pQty <= 0 ? 1 : pQty);
                                }
                                if (tmpLevyAmount >= 0)
                                {
                                    tmpLevyTran = new SdhTransaction(Enums.TransactionTypes.Income);
                                    tmpLevyTran.ProductID = -1;
                                    tmpLevyTran.Amount = tmpLevyAmount;
                                    tmpLevyTran.DateEffective = pEffectiveDate;
                                    tmpLevyTran.LevyID = pLevies[i].mLevyInfo.mLevyID;
                                    tmpLevyTran.Comments = pLevies[i].mLevyInfo.mDescription + " (" + (tmp1 == null ? "" : tmp1.Name) + ")";
                                    tmpLevyTran.Quantity = 1;
                                    tmpLevyTran.ReservationID = pResID;
                                    tmpLevyTran.TerminalID = mTerminalID;
                                    if (pLevies[i].mTaxes != null && pLevies[i].mTaxes.Count > 0 && pLevies[i].mTaxes[0].mIsActive)
                                    {
                                        tmpLevyTran.Tax1ID = pLevies[i].mTaxes[0].mTaxID;
                                        tmpLevyTran.Tax1 = SdhTransaction.CalcTax(tmpLevyAmount, pLevies[i].mTaxes[0].mTaxID, tmpLevyTran.RateNameID, out tmpIsLongStay);
                                        tmpLevyTran.Tax1Perc = pLevies[i].mTaxes[0].mPercentage;
                                        tmpLevyTran.IsLongStay = tmpIsLongStay;
                                    }
                                    rLevyTransactions.Add(tmpLevyTran);
                                }
                                break;
                            // Inclusive percentages are only summed here; their lines come from
                            // the inclusive pass. Fixed inclusive levies produce nothing.
                            case 2:// incl
                                if (pLevies[i].mLevyInfo.mAmountType == Enums.LevyAmountTypes.Percentage)
                                {
                                    tmpPercetage += pLevies[i].mLevyInfo.mAmount;
                                }
                                else
                                {
                                    tmpLevyAmount = 0;
                                }
                                break;
                            // Exclusive levies are added on top, so pNewAccomAmount is not
                            // reduced.
                            case 3://excl
                                if (pLevies[i].mLevyInfo.mAmountType == Enums.LevyAmountTypes.Percentage)
                                {
                                    tmpLevyAmount = tmpOriginalAmt * tmpLevyAmount / 100;
                                    tmpLevyTran.Quantity = 1;
                                }
                                if (tmpLevyAmount >= 0)
                                {
                                    tmpLevyTran = new SdhTransaction(Enums.TransactionTypes.Income);
                                    tmpLevyTran.ProductID = -1;
                                    tmpLevyTran.Amount = tmpLevyAmount;
                                    tmpLevyTran.DateEffective = pEffectiveDate;
                                    tmpLevyTran.LevyID = pLevies[i].mLevyInfo.mLevyID;
                                    tmpLevyTran.Comments = pLevies[i].mLevyInfo.mDescription + " (" + (tmp1 == null ? "" : tmp1.Name) + ")";
                                    tmpLevyTran.Quantity = 1;
                                    tmpLevyTran.ReservationID = pResID;
                                    if (pLevies[i].mTaxes != null && pLevies[i].mTaxes.Count > 0 && pLevies[i].mTaxes[0].mIsActive)
                                    {
                                        tmpLevyTran.Tax1ID = pLevies[i].mTaxes[0].mTaxID;
                                        tmpLevyTran.Tax1 = SdhTransaction.CalcTax(tmpLevyAmount, pLevies[i].mTaxes[0].mTaxID, tmpLevyTran.RateNameID, out tmpIsLongStay);
                                        tmpLevyTran.Tax1Perc = pLevies[i].mTaxes[0].mPercentage;
                                        tmpLevyTran.IsLongStay = tmpIsLongStay;
                                    }
                                    rLevyTransactions.Add(tmpLevyTran);
                                }
                                break;
                        }
                    }
                }

                #region ~ Inclusive ~
                // The inclusive pass runs only when the first levy is inclusive.
                if (pLevies[0].mLevyRateType == 2)
                {
                    decimal tmpNewAccAmt = tmpOriginalAmt;
                    tmpPercetage += productTaxInfo == null || productTaxInfo.Count == 0 ? 0 : productTaxInfo[0].mPercentage;

                    // Removes levies and tax together from the gross: 115 with a 5% levy and 15%
                    // tax gives 115 − 115 × 20 / 120 ≈ 95.83 net.
                    tmpNewAccAmt = tmpOriginalAmt - tmpOriginalAmt * Convert.ToDecimal(tmpPercetage) / Convert.ToDecimal(tmpPercetage + 100);
                    if (productTaxInfo != null && productTaxInfo.Count > 0)
                    {
                        // The product keeps net plus its tax: 95.83 + 14.38 ≈ 110.21, and the levy
                        // line below takes 95.83 × 5% ≈ 4.79, so the parts again sum to 115.
                        pNewAccomAmount = tmpNewAccAmt + tmpNewAccAmt / 100 * Convert.ToDecimal(productTaxInfo[0].mPercentage);
                    }
                    else
                    {
                        pNewAccomAmount = tmpNewAccAmt;
                    }
                    for (int i = 0; i < pLevies.Count; i++)
                    {

                        if (SdhProducts.IsTypeNonAccommodation(tmpProductTypeID) && pLevies[i].mLevyInfo.mAccomOnly)
                        {
                            continue;
                        }

                        if (pLevies[i].mLevyInfo.mIsActive == false) { continue; }
                        if (pLevies[i].mLevyRateType != 2) { continue; }

                        // Inclusive levies are always read as percentages of the net amount.
                        tmpLevyAmount = tmpNewAccAmt * (decimal)pLevies[i].mLevyInfo.mAmount / 100; //Levy Amount should be Percentage 

                        if (tmpLevyAmount >= 0)
                        {
                            tmpLevyTran = new SdhTransaction(Enums.TransactionTypes.Income);
                            tmpLevyTran.ProductID = -1;
                            tmpLevyTran.Amount = tmpLevyAmount;
                            tmpLevyTran.DateEffective = pEffectiveDate;
                            tmpLevyTran.LevyID = pLevies[i].mLevyInfo.mLevyID;
                            tmpLevyTran.Comments = pLevies[i].mLevyInfo.mDescription + " (" + (tmp1 == null ? "" : tmp1.Name) + ")";
                            tmpLevyTran.Quantity = 1;
                            tmpLevyTran.ReservationID = pResID;
                            if (pLevies[i].mTaxes != null && pLevies[i].mTaxes.Count > 0 && pLevies[i].mTaxes[0].mIsActive)
                            {
                                tmpLevyTran.Tax1ID = pLevies[i].mTaxes[0].mTaxID;
                                tmpLevyTran.Tax1 = SdhTransaction.CalcTax(tmpLevyAmount, pLevies[i].mTaxes[0].mTaxID, tmpLevyTran.RateNameID, out tmpIsLongStay);
                                tmpLevyTran.Tax1Perc = pLevies[i].mTaxes[0].mPercentage;
                                tmpLevyTran.IsLongStay = tmpIsLongStay;
                            }
                            rLevyTransactions.Add(tmpLevyTran);
                        }
                    }


                }
                #endregion ~ Inclusive ~

                // The caller receives a new list holding the levy lines; no lines gives null.
                if (rLevyTransactions.Count > 0)
                {
                    List<SdhTransaction> tmpLevyTransactions = new List<SdhTransaction>();
                    for (int i = 0; i < rLevyTransactions.Count; i++)
                    {
                        tmpLevyTransactions.Add(rLevyTransactions[i]);
                    }
                    return tmpLevyTransactions;
                }
            }
            return null;
        }

        #endregion Levy

        #region AddTrans
        /// <summary>
        /// Defaults the package flag to true, so package rates always mark their lines with
        /// PackageID.
        /// </summary>
        private void addTran(bool pIsAccom, decimal pTmpAmount, Int16 pQty, int pProductID, int pRateNameID, DateTime pEffectiveDate, Enums.GuestTypes pTypeOfGuest, int pReservationID, bool pIsFromCasualSalesWizard)
        {
            addTran(pIsAccom, pTmpAmount, pQty, pProductID, pRateNameID, pEffectiveDate, pTypeOfGuest, pReservationID, true, pIsFromCasualSalesWizard);
        }
        /// <summary>
        /// Builds one charge line: it looks up the product, applies the product type's first active
        /// tax, sets guest counts from the guest type and package fields, and hands the line to
        /// addChargeTran. Non-positive product ids add nothing.
        /// </summary>
        private void addTran(bool pIsAccom, decimal pTmpAmount, Int16 pQty, int pProductID, int pRateNameID, DateTime pEffectiveDate, Enums.GuestTypes pTypeOfGuest, int pReservationID, bool pIsPackage, bool pIsFromCasualSalesWizard)
        {
            if (pProductID <= 0) { return; }

            int tmpTax1ID = -1; //tax1id
            decimal tmpTax1Amount = 0;
            double tmpTaxPerc = 0;
            bool tmpIsLongStay = false;

            // ~ Update LevyTran ~
            if (mLevyTrans != null)
            {
                // The record takes the original reservation when one was primed by genTrans, else
                // the reservation passed here.
                mCheckLevyGenerated.Add(new checkLevyGenerated()
                {
                    ResID = mOriginalResIDForLevy > 0 ? mOriginalResIDForLevy : pReservationID,
                    DateTime = pEffectiveDate,
                    ProdID = pProductID
                });
            }
            // Reset so only the first line after each genTrans uses the original reservation.
            mOriginalResIDForLevy = -1;
            // ~ Update LevyTran ~

            SdhProduct tmpProduct = SdhProducts.GetProduct(pProductID);
            // Taxes depend on the product type and reservation; the product lookup must succeed
            // for this to run.
            List<Structs.TaxInfo> tmpTaxes = SdhTaxes.GetTaxInfos(tmpProduct.ProductTypeID, pReservationID);
            
            if (tmpTaxes != null && tmpTaxes.Count > 0 && tmpTaxes[0].mIsActive)
            {
                tmpTax1ID = tmpTaxes[0].mTaxID;
                // This tax uses only the effective date; the per-date genTrans later recalculates
                // it with the stay dates.
                tmpTax1Amount = SdhTransaction.CalcTax(pTmpAmount, tmpTaxes[0].mTaxID, pProductID, pRateNameID, pEffectiveDate, out tmpIsLongStay);
                tmpTaxPerc = tmpIsLongStay ? tmpTaxes[0].mRulePercentage : tmpTaxes[0].mPercentage;
            }

            SdhTransaction tmpChargeTran = new SdhTransaction(Enums.TransactionTypes.Income);
            tmpChargeTran.ProductID = pProductID;
            tmpChargeTran.Comments = tmpProduct.Description;
            tmpChargeTran.DateEffective = pEffectiveDate;
            tmpChargeTran.Quantity = pQty;
            tmpChargeTran.Amount = pTmpAmount;
            tmpChargeTran.Tax1 = tmpTax1Amount;
            tmpChargeTran.Tax1ID = tmpTax1ID;
            tmpChargeTran.Tax1Perc = tmpTaxPerc;
            tmpChargeTran.IsLongStay = tmpIsLongStay;
            tmpChargeTran.LevyID = -1;
            tmpChargeTran.RateNameID = pRateNameID;

            // POS terminals go on extras and accommodation terminals on accommodation lines, each
            // only when set.
            if (!pIsAccom && !string.IsNullOrEmpty(mPOSTerminalID))
            {
                tmpChargeTran.POSTerminalID = mPOSTerminalID;
            }
            if (pIsAccom && !string.IsNullOrEmpty(mTerminalID))
            {
                tmpChargeTran.TerminalID = mTerminalID;
            }
            tmpChargeTran.Adults = 0;
            tmpChargeTran.Child1 = 0;
            tmpChargeTran.Child2 = 0;
            tmpChargeTran.Child3 = 0;
            // Guest counts are zeroed first, so only the priced category carries the quantity.
            switch (pTypeOfGuest)
            {
                case Enums.GuestTypes.Unit:
                    // Unit lines store -2 in Adults instead of a head count.
                    tmpChargeTran.Adults = -2;
                    break;
                case Enums.GuestTypes.Adults:
                    tmpChargeTran.Adults = pQty;
                    break;
                case Enums.GuestTypes.Child1:
                    tmpChargeTran.Child1 = pQty;
                    break;
                case Enums.GuestTypes.Child2:
                    tmpChargeTran.Child2 = pQty;
                    break;
                case Enums.GuestTypes.Child3:
                    tmpChargeTran.Child3 = pQty;
                    break;
            }
            // Package lines record the package and product type in PackageID and CategoryID.
            if (pIsPackage && SdhRateNames.IsPackage(pRateNameID))
            {
                tmpChargeTran.PackageID = pRateNameID;
                tmpChargeTran.CategoryID = tmpProduct.ProductTypeID;
            }
            else
            {
                tmpChargeTran.RateNameID = pRateNameID;
            }

            addChargeTran(tmpChargeTran, pIsFromCasualSalesWizard);
        }
        #endregion
        #endregion 
        
        #region Deposit

        #region GetReservationRealTimeRateAmount
        /// <summary>
        /// Prices the reservation at its other account's real-time rate name and returns the full
        /// total, without the deposit filters.
        /// </summary>
        public decimal GetReservationRealTimeRateAmount(SdhReservation pRes)
        {
            int tmpRateNameID = SdlAccount.GetRealTimeRateNameID(pRes.OtherAccID);
            return GetRateAmount(pRes, tmpRateNameID, false);
        }
        #endregion

        #region UpdateReservationDeposit
        /// <summary>
        /// Recalculates and saves a reservation's deposit. Ungrouped non-conference reservations
        /// price their own stay. Conferences and master-charged groups price every member's dates
        /// against this reservation. The deposit is the percentage of the filtered total, and other
        /// group members' deposits are then reset.
        /// </summary>
        public Structs.ReservationDepositValues UpdateReservationDeposit(ref SdhReservation pRes, int pActiveUserID)
        {
            decimal tmpAmount = 0;

            // A member of a group charged to the master is replaced by the master, so the deposit
            // sits on the master.
            if (!pRes.IsConference && pRes.GroupReservationFolio > 0 && pRes.ChargeMaster)
            {
                if (pRes.ReservationID != pRes.GroupReservationFolio)
                {
                    pRes = new SdhReservation(pRes.GroupReservationFolio);
                }
            }

            // True for ungrouped non-conference reservations and for members whose group does not
            // charge the master.
            if (!pRes.IsConference && (pRes.GroupReservationFolio <= 0 || !pRes.ChargeMaster))
            {
                tmpAmount = GetRateAmount(pRes, pRes.RateNameID, true);
            }
            else
            {
                //Group Reservations (Conf or contains bkgs) :: work out deposit amount on all reservations (rooms) on it

                Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo();
                int tmpCounter = 0;
                // mTrans collects every member's lines across the loop, so it is cleared once
                // before it.
                mTrans = null;

                List<Structs.ReserInfo> tmpResers = getGroupResers(pRes);
                foreach (Structs.ReserInfo tmpReser in tmpResers)
                {
                    tmpChargeInfo.Original_ReservationID = tmpReser.ReservationID;
                    tmpChargeInfo.ProductID = tmpReser.ProductID;
                    tmpChargeInfo.RateNameID = tmpReser.RateNameID;
                    tmpChargeInfo.Adults = tmpReser.Adults;
                    tmpChargeInfo.Child1 = tmpReser.Child1;
                    tmpChargeInfo.Child2 = tmpReser.Child2;
                    tmpChargeInfo.Child3 = tmpReser.Child3;
                    tmpChargeInfo.ConfResID = tmpReser.ConfResID;
                    tmpChargeInfo.CustomRateID = tmpReser.CustomRateID;
                    tmpChargeInfo.DateArrival = tmpReser.DateArrival;
                    tmpChargeInfo.DateDeparture = tmpReser.DateDeparture;
                    tmpChargeInfo.IsConfRoom = tmpReser.IsConfRoom;
                    tmpChargeInfo.IsTempStorage = tmpReser.IsTempStorage;
                    tmpChargeInfo.DoSave = false;
                    tmpChargeInfo.IsQuote = false;
                    tmpChargeInfo.ReservationRates = tmpReser.ReservationRates;
                    tmpChargeInfo.ForceLongStayRule = pRes.ForceLongStayRule;
                    tmpChargeInfo.ChargeTo_AccountID = pRes.AgentID;
                    tmpChargeInfo.ChargeTo_ReservationID = pRes.ReservationID;

                    tmpCounter = 0;

                    List<DateTime> tmpDates = SdlCache.GetDates(tmpChargeInfo.DateArrival, tmpChargeInfo.DateDeparture, tmpChargeInfo.IsConfRoom);

                    if (tmpDates != null)
                    {
                        for (int i = 0; i < tmpDates.Count; i++)
                        {
                            // The counter restarts per member, so each member's first day gets
                            // quantity-based package extras.
                            genTrans(tmpChargeInfo, tmpDates[i], true, tmpCounter, false);
                            tmpCounter++;
                        }
                    }
                }

                #region Check Trans amounts to determine Deposit Amount
                if (mTrans != null)
                {
                    for (int i = 0; i < mTrans.Count; i++)
                    {
                        // Lines here hold per-unit amounts, so the total multiplies by quantity.
                        if (includeToDeposit(pRes.IsConference, mTrans[i]))
                        {
                            tmpAmount += (mTrans[i].Amount * mTrans[i].Quantity);
                        }
                    }

                    if (SdlCache.ActiveVenue.DepositLessComm)
                    {
                        double tmpPerc = SdhAccountRates.GetCommPercentage(pRes.OtherAccID, pRes.RateNameID);
                        if (tmpPerc > 0)
                        {
                            // Deducts commission: 1000 with 10% commission leaves 900.
                            tmpAmount += (decimal)((float)tmpAmount * tmpPerc / 100) * decimal.MinusOne;
                        }
                    }
                }
                #endregion
            }

            pRes.DepositDate = getDepositDate(pRes);
            pRes.DepositPercentage = SdhReservation.GetDepositPerc(pRes);
            // The deposit is the percentage of the total: 30% of 900 gives 270.
            pRes.DepositAmount = (decimal)(pRes.DepositPercentage / 100) * (tmpAmount);

            // Saved before the members are reset, so the master keeps its new values.
            pRes.Save(pActiveUserID);

            if (!pRes.IsConference && pRes.GroupReservationFolio > 0 && pRes.ChargeMaster)
            {
                // Other members get a zero deposit so the group is not charged twice.
                resetGroupDepositValues(pRes.GroupReservationFolio);
            }

            return new Structs.ReservationDepositValues()
            {
                ReservationID = pRes.ReservationID,
                DepositAmount = pRes.DepositAmount,
                DepositDate = pRes.DepositDate,
                DepositPercentage = pRes.DepositPercentage,
                VenueID = pRes.VenueID
            };
        }
        #endregion

        #region resetGroupDepositValues
        /// <summary>
        /// Clears deposits on every group member except the master: amount 0, due today, venue
        /// default percentage.
        /// </summary>
        private void resetGroupDepositValues(int pMasterResID)
        {
            string tmpSQL = "UPDATE SdReservations SET DepositAmount=@DepositAmount, DepositDate=@DepositDate, DepositPercentage=@DepositPercentage WHERE ReservationID<>@MasterResID AND Group_ReservationID=@MasterResID";

            using (SqlConnection tmpConn = SBase.Utils.newConnection())
            {
                try
                {
                    tmpConn.Open();
                    SqlCommand tmpCmd = new SqlCommand(tmpSQL, tmpConn);
                    tmpCmd.Parameters.Add("@DepositAmount", SqlDbType.Decimal).Value = 0;
                    tmpCmd.Parameters.Add("@DepositDate", SqlDbType.DateTime).Value = DateTime.Today.Date;
                    tmpCmd.Parameters.Add("@DepositPercentage", SqlDbType.Float).Value = SdlCache.ActiveVenue.DepositPercentage;
                    tmpCmd.Parameters.Add("@MasterResID", SqlDbType.Int).Value = pMasterResID;
                    tmpCmd.ExecuteNonQuery();
                    tmpConn.Close();
                }
                catch (Exception e)
                {
                    tmpConn.Close();
                    throw new Exception("Could not update the deposit details", e);
                }
            }
        }
        #endregion

        #region includeToDeposit
        /// <summary>
        /// Decides whether a generated line counts towards the deposit. Payment lines never count.
        /// Expense lines count only when deposits are less commission, and then only commission
        /// expenses. The venue's accommodation-only settings then exclude extras, using the
        /// conference setting for conferences.
        /// </summary>
        private bool includeToDeposit(bool pIsConference, SdhTransaction pTran)
        {
            if (pTran.PaymentTypeID > 0) { return false; }
            if (pTran.ExpenseTypeID > 0)
            {
                if (!SdlCache.ActiveVenue.DepositLessComm)
                {
                    return false;
                }
                else
                {
                    return pTran.ExpenseTypeID == Enums.ExpenseTypes.Commission;
                }
            }

            if (pIsConference)
            {
                // For conferences with ConfDepositAccomConfOnly, lines without a product or with a
                // non-accommodation product are left out.
                if (SdlCache.ActiveVenue.ConfDepositAccomConfOnly && (pTran.ProductID <= 0 || SdhProducts.IsNonAccommodation(pTran.ProductID)))
                {
                    return false;
                }
            }
            else
            {
                // For other reservations with DepositAccomOnly, anything that is not accommodation
                // is left out.
                if (SdlCache.ActiveVenue.DepositAccomOnly)
                {
                    if (pTran.ProductID <= 0 || !SdhProducts.IsAccommodation(pTran.ProductID))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region getDepositDate
        /// <summary>
        /// Works out the deposit due date from venue settings and clamps it. Conferences count
        /// ConfDepositDue from arrival when it is zero or less, otherwise from creation. Other
        /// reservations use DepositDateType: 0 from arrival, 1 from creation, 2 from the first
        /// accommodation transaction.
        /// </summary>
        private DateTime getDepositDate(SdhReservation pRes)
        {
            DateTime tmp = SqlDateTime.MinValue.Value;

            if (pRes.IsConference)
            {
                // A negative offset counts back: −21 from an arrival on day 30 gives day 9.
                if (SdlCache.ActiveVenue.ConfDepositDue <= 0)
                {
                    tmp = pRes.DateArrival.AddDays(SdlCache.ActiveVenue.ConfDepositDue);
                }
                else
                {
                    tmp = pRes.DateCreated.AddDays(SdlCache.ActiveVenue.ConfDepositDue);
                }
            }
            else
            {
                if (SdlCache.ActiveVenue.DepositDateType == 0)
                {
                    tmp = pRes.DateArrival.AddDays(SdlCache.ActiveVenue.DepositDue);
                }
                else if (SdlCache.ActiveVenue.DepositDateType == 1)
                {
                    tmp = pRes.DateCreated.AddDays(SdlCache.ActiveVenue.DepositDue);
                }
                else if (SdlCache.ActiveVenue.DepositDateType == 2)
                {
                    // The offset is not added when the first accommodation date returned is today.
                    tmp = SdhTransaction.GetFirstAccomTranDate(pRes.ReservationID, pRes.ProductID);
                    if (tmp != DateTime.Today)
                    {
                        tmp = tmp.AddDays(SdlCache.ActiveVenue.DepositDue);
                    }
                }
            }

            // A due date on or after departure falls back to the arrival date.
            if (tmp >= pRes.DateDeparture)
            {
                tmp = pRes.DateArrival;
            }
            // Dates outside SQL Server's datetime range become today.
            if (tmp > SqlDateTime.MaxValue.Value)
            {
                tmp = DateTime.Today;
            }
            if (tmp < SqlDateTime.MinValue.Value)
            {
                tmp = DateTime.Today;
            }

            return tmp;

        }
        #endregion

        #region GetGroupRateAmount
        /// <summary>
        /// Returns a reservation's rate total from SdReservations for the active venue, ignoring
        /// no-shows and inactive rows. For a group master that charges the master, the sum of every
        /// group member's RateTotal is returned. No matching row gives 0.
        /// </summary>
        public static decimal GetGroupRateAmount(int pReservationID)
        {
            decimal tmpAmt = 0;
            // The CASE picks the group sum only when the reservation is its own group master.
            string tmpSQL = "SELECT CASE WHEN(SdReservations.ReservationID=SdReservations.Group_ReservationID AND SdReservations.Group_ReservationID IS NOT NULL AND SdReservations.ChargeMaster = " + SBase.Utils.SQLBoolean(true) + ") THEN (SELECT SUM(tmpR.RateTotal) FROM SdReservations AS tmpR WHERE tmpR.Group_ReservationID=SdReservations.Group_ReservationID) ELSE (SdReservations.RateTotal) end AS RateAmount FROM SdReservations WHERE ReservationID=@ResID AND NoShow=" + SBase.Utils.SQLBoolean(false) + " AND SdReservations.VenueID=@VenueID AND IsActive=" + SBase.Utils.SQLBoolean(true);

            using (SqlConnection tmpConn = SBase.Utils.newConnection())
            {
                try
                {
                    tmpConn.Open();
                    SqlCommand tmpCmd = new SqlCommand(tmpSQL, tmpConn);
                    tmpCmd.Parameters.Add("@ResID", SqlDbType.Int).Value = pReservationID;
                    tmpCmd.Parameters.AddWithValue("@VenueID", SdlCache.ActiveVenue.VenueID);
                    SqlDataReader tmpReader = tmpCmd.ExecuteReader();

                    if (tmpReader.Read())
                    {
                        tmpAmt = SBase.Utils.SQLGetDecimal(tmpReader, 0);
                    }
                    tmpReader.Close();
                    tmpConn.Close();
                }
                catch (Exception e)
                {
                    tmpConn.Close();
                    throw new Exception("Could not load group reservation rate amount...", e);
                }
            }
            return tmpAmt;
        }
        #endregion

        #region GetReservationRateAmount
        /// <summary>
        /// Full generated total at the reservation's own rate, without deposit filters.
        /// </summary>
        public decimal GetReservationRateAmount(SdhReservation pRes)
        {
            return GetRateAmount(pRes, pRes.RateNameID, false);
        }

        /// <summary>
        /// Generates the reservation's charges without saving and totals them. Per-day rates price
        /// each entry's date with a counter running across all entries; otherwise every stay date
        /// is priced. With pDeposit, lines are filtered by includeToDeposit and commission may be
        /// deducted.
        /// </summary>
        private decimal GetRateAmount(SdhReservation pRes, int pRateNameID, bool pDeposit)
        {
            mTrans = null;
            int tmpCounter = 0;
            decimal tmpAmt = 0;
            SdhTransaction tmpRateTran = new SdhTransaction(Enums.TransactionTypes.Income);

            if (pRes == null) { return tmpAmt; }

            Structs.ChargeInfo tmpChargeInfo = new Structs.ChargeInfo();
            tmpChargeInfo.RateNameID = pRateNameID;
            tmpChargeInfo.ChargeTo_AccountID = pRes.AgentID;
            tmpChargeInfo.ChargeTo_ReservationID = pRes.ReservationID;
            tmpChargeInfo.Original_ReservationID = pRes.ReservationID;
            tmpChargeInfo.ProductID = pRes.ProductID;
            tmpChargeInfo.Adults = pRes.Adults;
            tmpChargeInfo.Child1 = pRes.Child1;
            tmpChargeInfo.Child2 = pRes.Child2;
            tmpChargeInfo.Child3 = pRes.Child3;
            tmpChargeInfo.ConfResID = pRes.ConfResID;
            tmpChargeInfo.CustomRateID = pRes.CustomRateID;
            tmpChargeInfo.DateArrival = pRes.DateArrival;
            tmpChargeInfo.DateDeparture = pRes.DateDeparture;
            tmpChargeInfo.IsConfRoom = pRes.IsConfRoom;
            tmpChargeInfo.IsTempStorage = pRes.IsTempStorage;
            tmpChargeInfo.DoSave = false;
            tmpChargeInfo.IsQuote = false;
            tmpChargeInfo.ForceLongStayRule = pRes.ForceLongStayRule;
            tmpChargeInfo.ReservationRates = pRes.ReservationRates;


            // Unlike the list-returning genTrans, entries keep their stored order and the counter
            // never restarts.
            if (pRes.ReservationRates != null && pRes.ReservationRates.Count > 0)
            {
                foreach (ReservationRates tmpRR in pRes.ReservationRates)
                {
                    tmpChargeInfo.RateNameID = tmpRR.RateNameID;
                    tmpChargeInfo.CustomRateID = tmpRR.CustomRateID;
                    tmpChargeInfo.DateArrival = tmpRR.Date;
                    tmpChargeInfo.DateDeparture = tmpRR.Date;
                    tmpChargeInfo.Adults = Convert.ToInt16(tmpRR.Adults);
                    tmpChargeInfo.Child1 = Convert.ToInt16(tmpRR.Child1);
                    tmpChargeInfo.Child2 = Convert.ToInt16(tmpRR.Child2);
                    tmpChargeInfo.Child3 = Convert.ToInt16(tmpRR.Child3);
                    genTrans(tmpChargeInfo, tmpChargeInfo.DateArrival, true, tmpCounter, false);
                    tmpCounter++;
                }
            }
            else
            {

                // No dates means a total of 0.
                List<DateTime> tmpDates = SdlCache.GetDates(tmpChargeInfo.DateArrival, tmpChargeInfo.DateDeparture, tmpChargeInfo.IsConfRoom);

                if (tmpDates == null) { return tmpAmt; }

                for (int i = 0; i < tmpDates.Count; i++)
                {
                    genTrans(tmpChargeInfo, tmpDates[i], true, tmpCounter, false);
                    tmpCounter++;
                }
            }


            #region Check Trans amounts to determine Deposit Amount
            // Lines hold per-unit amounts here: 2 adults at 80 give 160.
            if (mTrans != null)
            {
                for (int i = 0; i < mTrans.Count; i++)
                {
                    if (!pDeposit)
                    {
                        tmpAmt += (mTrans[i].Amount * mTrans[i].Quantity);
                    }
                    else
                    {
                        if (includeToDeposit(pRes.IsConference, mTrans[i]))
                        {
                            tmpAmt += (mTrans[i].Amount * mTrans[i].Quantity);
                        }
                    }
                }

                // Commission is deducted only for deposits and only when the venue sets
                // DepositLessComm.
                if (pDeposit && SdlCache.ActiveVenue.DepositLessComm)
                {
                    double tmpPerc = SdhAccountRates.GetCommPercentage(pRes.OtherAccID, pRes.RateNameID);
                    if (tmpPerc > 0)
                    {
                        tmpAmt += (decimal)((float)tmpAmt * tmpPerc / 100) * decimal.MinusOne;
                    }
                }
            }
            #endregion
            return tmpAmt;
        }
        #endregion

        #region getGroupResers
        /// <summary>
        /// Loads the charging fields of every active reservation in a conference or group.
        /// Conferences filter by the conference reservation, groups by the group master. A
        /// reservation that is neither returns an empty list.
        /// </summary>
        private List<Structs.ReserInfo> getGroupResers(SdhReservation pRes)
        {
            Structs.ReserInfo tmpReser;
            List<Structs.ReserInfo> tmpResers = new List<Structs.ReserInfo>();

            if (!pRes.IsConference && pRes.GroupReservationFolio <= 0) { return tmpResers; }

            string tmpSQL;
            using (SqlConnection dbConnection = SBase.Utils.newConnection())
            {
                try
                {
                    // Reader indexes below follow this column order, from ProductID at 0 to
                    // ChargeMaster at 16.
                    tmpSQL = "SELECT ProductID,RateNameID,Adults,Child1,Child2,Child3,Conf_ReservationID,CustomRateID,DateArrival,DateDepart,IsConfRoom,ReservationID,Agent_AccountID,Is24Hours,IsConference,TempStorage,ChargeMaster FROM SdReservations WHERE IsActive=" + SBase.Utils.SQLBoolean(true); 
                    if (pRes.IsConference)
                    {
                        tmpSQL += " AND Conf_ReservationID=@FilterResID";
                    }
                    else
                    {
                        tmpSQL += " AND Group_ReservationID=@FilterResID";
                    }

                    dbConnection.Open();
                    SqlCommand tmpDBCommand2 = new SqlCommand(tmpSQL, dbConnection);
                    // The filter value must match the branch that built the WHERE clause.
                    tmpDBCommand2.Parameters.Add("@FilterResID", SqlDbType.Int).Value = pRes.IsConference ? pRes.ConfResID : pRes.GroupReservationFolio;
                    SqlDataReader tmpDBReader = tmpDBCommand2.ExecuteReader();
                    while (tmpDBReader.Read())
                    {
                        tmpReser = new Structs.ReserInfo();
                        tmpReser.ProductID = SBase.Utils.SQLGetId(tmpDBReader, 0);
                        tmpReser.RateNameID = SBase.Utils.SQLGetId(tmpDBReader, 1);
                        tmpReser.Adults = tmpDBReader.GetInt16(2);
                        tmpReser.Child1 = tmpDBReader.GetInt16(3);
                        tmpReser.Child2 = tmpDBReader.GetInt16(4);
                        tmpReser.Child3 = tmpDBReader.GetInt16(5);
                        tmpReser.ConfResID = SBase.Utils.SQLGetId(tmpDBReader, 6);
                        tmpReser.CustomRateID = SBase.Utils.SQLGetId(tmpDBReader, 7);
                        tmpReser.DateArrival = tmpDBReader.GetDateTime(8);
                        tmpReser.DateDeparture = tmpDBReader.GetDateTime(9);
                        tmpReser.IsConfRoom = tmpDBReader.GetBoolean(10);
                        tmpReser.ReservationID = SBase.Utils.SQLGetId(tmpDBReader, 11);
                        tmpReser.AgentID = SBase.Utils.SQLGetId(tmpDBReader, 12);
                        tmpReser.Is24Hours = tmpDBReader.GetBoolean(13);
                        tmpReser.IsConference = tmpDBReader.GetBoolean(14);
                        tmpReser.IsTempStorage = tmpDBReader.GetBoolean(15);
                        tmpReser.ChargeMaster = tmpDBReader.GetBoolean(16);
                        // Members with no rate name are priced at the venue's default reservation
                        // rate.
                        if (tmpReser.RateNameID <= 0)
                        {
                            tmpReser.RateNameID = SdlCache.ActiveVenue.DefaultReservationRateNameID;
                        }
                        // Each member's per-day rates are loaded as well, one extra load per row.
                        tmpReser.ReservationRates = ReservationRates.LoadReservationRates(tmpReser.ReservationID);
                        tmpResers.Add(tmpReser);
                    }
                    tmpDBReader.Close();
                    dbConnection.Close();

                }
                catch (Exception ex)
                {
                    dbConnection.Close();
                    throw new Exception("Could not load the reservation details", ex);
                }
            }
            return tmpResers;
        }
        #endregion
        #endregion
    }
}
