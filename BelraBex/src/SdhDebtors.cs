/*
 * Builds an agent ageing summary for one agent account by filling four Structs.Function records,
 * one each for in-house, confirmed, provisional and active-out reservations, with the number of
 * active reservations and the summed transaction amount. Building with an ID, or calling
 * initialise, stores AccountID and, only for a positive ID, runs load. load calls one builder per
 * status. Each builder starts from the blank record made by initFunc, stamps the status and a
 * description, then fills the count and amount through getCount and getAmount. Each of those opens
 * its own connection and runs one query, so a load costs eight database round trips.
 */
using System;

namespace BelraBex
{
    /// <summary>
    /// A class used for the Agent ageing
    /// Gets the reservation counts and outstanding amounts per reservation status
    /// 
    /// </summary>
    public class SdhDebtors
    {
        #region Local classes, structs, enums and variables placeholder

        /// <summary>
        /// -1 means no account. It stays -1 after the parameterless constructor until initialise or
        /// the setter changes it.
        /// </summary>
        private int mAccountID = -1;
        /// <summary>
        /// These four records are assigned only by load or by their setters. With a non-positive ID
        /// they keep whatever default their type gives them.
        /// </summary>
        private Structs.Function mInhouseRes;
        private Structs.Function mProvisionalRes;
        private Structs.Function mConfirmedRes;
        private Structs.Function mActiveoutRes;

        #endregion

        #region Access fuctions
        /// <summary>
        /// Setting this only stores the ID and reruns no queries, so the four records keep the
        /// totals of whatever account was last loaded; call initialise to refresh them.
        /// </summary>
        public int AccountID
        {
            set { mAccountID = value; }
            get { return mAccountID; }
        }
        public Structs.Function InhouseRes
        {
            set { mInhouseRes = value; }
            get { return mInhouseRes; }
        }
        public Structs.Function ProvisionalRes
        {
            set { mProvisionalRes = value; }
            get { return mProvisionalRes; }
        }
        public Structs.Function ConfirmedRes
        {
            set { mConfirmedRes = value; }
            get { return mConfirmedRes; }
        }
        public Structs.Function ActiveoutRes
        {
            set { mActiveoutRes = value; }
            get { return mActiveoutRes; }
        }
        #endregion

        #region Constructor / Destructor Region
        /// <summary>
        /// Runs the database queries during construction when accountID is positive, so
        /// construction can throw the wrapped exception from getCount or getAmount.
        /// </summary>
        public SdhDebtors(int accountID)
        {
            initialise(accountID);
        }
        /// <summary>
        /// Leaves AccountID at -1 and loads nothing; callers fill the object through initialise or
        /// the setters.
        /// </summary>
        public SdhDebtors()
        {
        }
        #endregion

        #region Interface Routines

        /// <summary>
        /// Calculates the outstading balances
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns>None, However the properties should be populated</returns>
        public void initialise(int accountID)
        {
            // The ID is stored before the check, so initialise(0) after initialise(42) makes
            // AccountID read 0 while the records still hold account 42's totals.
            mAccountID = accountID;
            if (accountID > 0)
                load(accountID);
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Initialse a Structs.Function object
        /// </summary>
        /// <returns>Structs.Function</returns>
        private Structs.Function initFunc()
        {
            // Gives every builder the same baseline of Unspecified, an empty description and zero
            // count and amount, so each builder only overwrites what it knows.
            var frec = new Structs.Function();
            frec.mFunction = Enums.functions.Unspecified;
            frec.mDescription = "";
            frec.mCount = 0;
            frec.mAmount = 0;
            return frec;
        }

        /// <summary>
        /// Initialse a reservation structure
        /// </summary>
        /// <returns>Structs.Reservations</returns>
        private Structs.Reservations initRes()
        {
            // Blank reservation record: ID -1, empty texts, zero amount, and arrival and departure
            // both set to the current local time.
            var resrec = new Structs.Reservations();
            resrec.mReservationID = -1;
            resrec.mGuestName = "";
            resrec.mProductDetails = "";
            resrec.mArrival = DateTime.Now;
            resrec.mDeparture = DateTime.Now;
            resrec.mAmount = 0;
            return resrec;
        }

        /// <summary>
        /// Loads the outstanding balances
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns></returns>
        private void load(int accountID)
        {
            // Repeats the positive-ID check so no query runs for zero or negative IDs, whichever
            // path calls load.
            if (accountID <= 0)
                return;

            // The builders run in this order, and each assignment happens as soon as its builder
            // returns. If a later query throws, the records already assigned keep their new values
            // and the rest keep their old ones.
            mInhouseRes = inhouse(accountID);
            mConfirmedRes = confirmed(accountID);
            mProvisionalRes = provisional(accountID);
            mActiveoutRes = activeout(accountID);
            return;
        }

        /// <summary>
        /// Inhouse Structs.Reservations Routine
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns>Structs.Function</returns>
        private Structs.Function inhouse(int accountID)
        {
            // Count and amount come from two separate queries on two separate connections, so they
            // are not read from one snapshot of the data.
            var frec = initFunc();
            frec.mFunction = Enums.functions.Inhouse;
            frec.mDescription = "Inhouse Structs.Reservations";
            // Counts in-house reservations for the agent, while the amount sums that agent's
            // transactions on those reservations.
            frec.mCount = getCount(accountID, Enums.functions.Inhouse);
            frec.mAmount = getAmount(accountID, Enums.functions.Inhouse);
            return frec;
        }

        /// <summary>
        /// Confirmed Structs.Reservations Routine
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns>Structs.Function</returns>
        private Structs.Function confirmed(int accountID)
        {
            // Same pattern as inhouse, with the Confirmed function and reservation status.
            var frec = initFunc();
            frec.mFunction = Enums.functions.Confirmed;
            frec.mDescription = "Confirmed Structs.Reservations";
            frec.mCount = getCount(accountID, Enums.functions.Confirmed);
            frec.mAmount = getAmount(accountID, Enums.functions.Confirmed);
            return frec;
        }

        /// <summary>
        /// Provisional Structs.Reservations Routine
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns>Structs.Function</returns>
        private Structs.Function provisional(int accountID)
        {
            // Same pattern as inhouse, with the Provisional function and reservation status.
            var frec = initFunc();
            frec.mFunction = Enums.functions.Provisional;
            frec.mDescription = "Provisional Structs.Reservations";
            frec.mCount = getCount(accountID, Enums.functions.Provisional);
            frec.mAmount = getAmount(accountID, Enums.functions.Provisional);
            return frec;
        }

        /// <summary>
        /// Activeout Structs.Reservations Routine
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns>Structs.Function</returns>
        private Structs.Function activeout(int accountID)
        {
            // Same pattern as inhouse, with the Activeout function and the ActiveOut reservation
            // status.
            var frec = initFunc();
            frec.mFunction = Enums.functions.Activeout;
            frec.mDescription = "Active Out Structs.Reservations";
            frec.mCount = getCount(accountID, Enums.functions.Activeout);
            frec.mAmount = getAmount(accountID, Enums.functions.Activeout);
            return frec;
        }

        /// <summary>
        /// Gets the Structs.Reservations count
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="functionType"></param>
        /// <returns>int</returns>
        private int getCount(int accountID, Enums.functions functionType)
        {
            // Stays 0 if the reader returns no row.
            var retCount = 0;
            string sql = "";

            System.Data.SqlClient.SqlDataReader Dr;
            // A fresh connection per call; it is opened inside the try and closed on both the
            // success and the failure path.
            var strCon = SBase.Utils.newConnection();

            // The four cases differ only in the status ID. Any other function type, such as
            // Unspecified, leaves sql empty, so ExecuteReader throws and the catch wraps the
            // error.
            switch (functionType)
            {
                case Enums.functions.Inhouse:
                    // Counts each reservation once, when its status matches, it is flagged active
                    // by whatever literal SBase.Utils.SQLBoolean(true) yields, and its agent
                    // account is accountID. For example, account 42 with two active in-house
                    // reservations gives 2.
                    sql =
                        "SELECT COUNT(DISTINCT SdReservations.ReservationID) " +
                        "FROM SdReservations " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.InHouse).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString();
                    break;
                case Enums.functions.Provisional:
                    sql =
                        "SELECT COUNT(DISTINCT SdReservations.ReservationID) " +
                        "FROM SdReservations " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.Provisional).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString();
                    break;
                case Enums.functions.Confirmed:
                    sql =
                        "SELECT COUNT(DISTINCT SdReservations.ReservationID) " +
                        "FROM SdReservations " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.Confirmed).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString();
                    break;
                case Enums.functions.Activeout:
                    sql =
                        "SELECT COUNT(DISTINCT SdReservations.ReservationID) " +
                        "FROM SdReservations " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.ActiveOut).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString();
                    break;
            }

            try
            {
                var Cmd = new System.Data.SqlClient.SqlCommand(sql, strCon);
                strCon.Open();
                Dr = Cmd.ExecuteReader();
                if (Dr.Read())
                {
                    // COUNT always yields one row, so the NULL guard only matters if the query is
                    // changed to an aggregate that can return NULL.
                    retCount = Dr.IsDBNull(0) ? 0 : Dr.GetInt32(0);
                }


                Dr.Close();
                strCon.Close();
            }
            catch (Exception ex)
            {
                strCon.Close();
                // Callers get a plain Exception whose InnerException holds the original SQL or
                // connection error.
                throw new Exception("Gould not do count", ex);
            }
            return retCount;
        }

        /// <summary>
        /// Gets the amount
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="functionType"></param>
        /// <returns>decimal</returns>
        private decimal getAmount(int accountID, Enums.functions functionType)
        {
            // Stays 0 when no row is read or the sum is NULL.
            decimal dAmount = 0;
            string sql = "";

            System.Data.SqlClient.SqlDataReader Dr;
            var strCon = SBase.Utils.newConnection();

            // Mirrors the switch in getCount; an unmatched function type leaves sql empty and ends
            // in the wrapped exception.
            switch (functionType)
            {
                case Enums.functions.Inhouse:
                    // Sums transactions joined to their reservation. The reservation must have the
                    // status, be active and belong to the agent. The transaction must also be
                    // posted to the same account and have no Cancel_TransactionID. Example:
                    // account 42 has an in-house reservation with transactions of 100, -30, and 50
                    // where the 50 has a Cancel_TransactionID. The result is 70.
                    sql =
                        "SELECT SUM(SdTransactions.Amount) " +
                        "FROM SdTransactions " +
                        "INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.InHouse).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString() + " " +
                        "AND SdTransactions.AccountID=" + accountID.ToString();
                    break;
                case Enums.functions.Provisional:
                    sql =
                        "SELECT SUM(SdTransactions.Amount) " +
                        "FROM SdTransactions " +
                        "INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.Provisional).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString() + " " +
                        "AND SdTransactions.AccountID=" + accountID.ToString();
                    break;
                case Enums.functions.Confirmed:
                    sql =
                        "SELECT SUM(SdTransactions.Amount) " +
                        "FROM SdTransactions " +
                        "INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.Confirmed).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString() + " " +
                        "AND SdTransactions.AccountID=" + accountID.ToString();
                    break;
                case Enums.functions.Activeout:
                    sql =
                        "SELECT SUM(SdTransactions.Amount) " +
                        "FROM SdTransactions " +
                        "INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID " +
                        "WHERE SdReservations.ReservationStatusID=" + ((int)Enums.ReservationStatus.ActiveOut).ToString() + " " +
                        "AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) + " " +
                        "AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdReservations.Agent_AccountID=" + accountID.ToString() + " " +
                        "AND SdTransactions.AccountID=" + accountID.ToString();
                    break;
            }

            try
            {
                var Cmd = new System.Data.SqlClient.SqlCommand(sql, strCon);
                strCon.Open();
                Dr = Cmd.ExecuteReader();
                if (Dr.Read())
                {
                    // SUM over no matching rows returns NULL, which becomes 0, so an agent with
                    // reservations but no qualifying transactions shows a count with a zero
                    // amount.
                    dAmount = Dr.IsDBNull(0) ? 0 : Dr.GetDecimal(0);
                }

                Dr.Close();
                strCon.Close();
            }
            catch (Exception ex)
            {
                strCon.Close();
                // Wraps the original error as the inner exception, with the same message getCount
                // uses.
                throw new Exception("Gould not do count", ex);
            }
            return dAmount;
        }

        #endregion
    }
}
