/*
 * Reads and writes rows of the GarletorGLCodes table, which tie a general-ledger account to a
 * venue and to a product, payment type, expense type or levy. An SdlGLCode instance works as a
 * cursor: loadall overwrites the instance's own fields for each row read and adds a shallow copy
 * of it to the returned list, so afterwards the instance holds the last row. Load narrows the
 * query by one id and reports whether anything matched. The static getters each open their own
 * connection and read one column for one id. SaveAll replaces the whole table from a list, and
 * EmptyCodesExist reports whether any active item still lacks a mapping.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System;
using System.Collections.Generic;
using System.Text;
using SBase;

namespace BelraBex {
    /// <summary>
    /// One row of GarletorGLCodes: a general-ledger account tied to one venue and to at most one
    /// product, payment type, expense type or levy, with -1 meaning unset.
    /// </summary>
    public class SdlGLCode {

        /// <summary>
        /// -1 until a row is loaded, 0 after loadall starts, and replaced by a fresh sequence value
        /// each time SaveAll inserts this code.
        /// </summary>
        private int mGLCodeID;
        private string mGLAccount = "";
        private string mGLAccountDescription = "";
        private int mVenueID;
        private int mProductID;
        private int mLevyID;
        private int mPaymentTypeID;
        private int mExpenseTypeID;
        private string mDefaultAccount = "";
        private string mReverseAccount = "";
        private bool mGenerateReversal;
        private string mAccountingSystem = "";
        /// <summary>
        /// Only the constructor resets this; Initialise leaves it as it is.
        /// </summary>
        private DateTime mCreated = DateTime.MinValue.Date;
        /// <summary>
        /// Filled only by loadall, from the first GarletorPastelMappings row with the same
        /// GLAccount; SaveAll does not write it.
        /// </summary>
        private int mGLPastelID;

        /// <summary>
        /// Written and read like the other optional ids, through Utils.SQLSetIdStr on save and
        /// Utils.SQLGetId on load.
        /// </summary>
        private int mPurchase_ProductID;
        

        #region Properties

        public int GLCodeID {
            get {
                return mGLCodeID;
            }
            set {
                mGLCodeID = value;
            }
        }

        public string GLAccount {
            get {
                return mGLAccount;
            }
            set {
                mGLAccount = value;
            }
        }

        public string GLAccountDescription {
            get {
                return mGLAccountDescription;
            }
            set {
                mGLAccountDescription = value;
            }
        }

        public string DefaultAccount {
            get {
                return mDefaultAccount;
            }
            set {
                mDefaultAccount = value;
            }
        }

        public string ReverseAccount {
            get {
                return mReverseAccount;
            }
            set {
                mReverseAccount = value;
            }
        }

        public bool GenerateReversal {
            get {
                return mGenerateReversal;
            }
            set {
                mGenerateReversal = value;
            }
        }

        public int VenueID {
            get {
                return mVenueID;
            }
            set {
                mVenueID = value;
            }
        }

        public int ProductID {
            get {
                return mProductID;
            }
            set {
                mProductID = value;
            }
        }

        public int LevyID {
            get {
                return mLevyID;
            }
            set {
                mLevyID = value;
            }
        }

        public int PaymentTypeID {
            get {
                return mPaymentTypeID;
            }
            set {
                mPaymentTypeID = value;
            }
        }

        public int ExpenseTypeID {
            get {
                return mExpenseTypeID;
            }
            set {
                mExpenseTypeID = value;
            }
        }

        public string AccountingSystem {
            get {
                return mAccountingSystem;
            }
            set {
                mAccountingSystem = value;
            }
        }

        public DateTime Created {
            get {
                return mCreated;
            }
            set {
                mCreated = value;
            }
        }

        public int GLPastelID {
            get {
                return mGLPastelID;
            }
            set {
                mGLPastelID = value;
            }
        }

        /// <summary>
        /// Like mGLPastelID, this comes from the mapping table through loadall and is not saved
        /// with the code.
        /// </summary>
        Guid mInternalGUID = Guid.Empty;
        public Guid InternalGUID {
            get { return mInternalGUID; }
            set { mInternalGUID = value; }
        }

        #endregion

        public int Purchase_ProductID {
            get {
                return mPurchase_ProductID;
            }
            set {
                mPurchase_ProductID = value;
            }
        }

        /// <summary>
        /// Sets every id to -1, then Initialise replaces the venue with the active venue, so
        /// constructing one requires GarletorCache.ActiveVenue to be set.
        /// </summary>
        public SdlGLCode() : base() {

            mGLCodeID = -1;
            mGLAccount = "";
            mGLAccountDescription = "";
            mVenueID = -1;
            mProductID = -1;
            mLevyID = -1;
            mPaymentTypeID = -1;
            mExpenseTypeID = -1;
            mDefaultAccount = "";
            mReverseAccount = "";
            mAccountingSystem = "";
            // Initialise does not reset Created, so it is set here; a later reload that finds no
            // rows keeps whatever Created held before.
            mCreated = DateTime.MinValue.Date;
            mGLPastelID = -1;
            mInternalGUID = Guid.Empty;

            mPurchase_ProductID = -1;
            // Runs after the field resets above and overwrites VenueID with the active venue's id,
            // so the -1 above never survives construction.
            Initialise();

        }

        /// <summary>
        /// Resets the fields to the "unset" state before a load; it also clears GenerateReversal,
        /// which the constructor leaves at false by default.
        /// </summary>
        public void Initialise() {

            mGLCodeID = -1;
            mGLAccount = "";
            mGLAccountDescription = "";
            // Throws if GarletorCache.ActiveVenue is null, so both construction and loadall depend
            // on an active venue.
            mVenueID = GarletorCache.ActiveVenue.VenueID;
            mProductID = -1;
            mLevyID = -1;
            mPaymentTypeID = -1;
            mExpenseTypeID = -1;
            mDefaultAccount = "";
            mReverseAccount = "";
            mGenerateReversal = false;
            mAccountingSystem = "";
            mGLPastelID = -1;
            mInternalGUID = Guid.Empty;

            mPurchase_ProductID = -1;
        }

        /// <summary>
        /// Only the first positive id, in the order product, payment, expense, levy, is used as the
        /// filter; the others are ignored.
        /// </summary>
        public bool Load(int productID, int paymentID, int expenseID, int levyID) {
            return load(-1, productID, paymentID, expenseID, levyID);
        }

        /// <summary>
        /// On success this instance holds the matching row's values.
        /// </summary>
        public bool Load(int pGLCodeID) {
            return load(pGLCodeID, -1, -1, -1, -1);
        }

        /// <summary>
        /// Returns true when at least one row matched; the instance then holds the last matching
        /// row, because loadall overwrites its fields.
        /// </summary>
        private bool load(int pGLCodeID, int pProductID, int pPaymentID, int pExpenseID, int pLevyID) {

            // With every id zero or negative no filter would be built and the whole table would
            // load, so this returns false without querying.
            if (pGLCodeID <= 0 && pProductID <= 0 && pPaymentID <= 0 && pExpenseID <= 0 && pLevyID <= 0) {
                return false;
            }

            bool loaded = false;

            string sql = string.Empty;
            try {

                // Exactly one WHERE clause is built, with GLCodeID checked first, so Load(5)
                // filters on GLCodeID=5 alone.
                if (pGLCodeID > 0) {
                    sql += " WHERE GLCodeID=" + pGLCodeID.ToString();

                } else if (pProductID > 0) {
                    sql += " WHERE ProductID=" + pProductID.ToString();
                } else if (pPaymentID > 0) {
                    sql += " WHERE PaymentTypeID=" + pPaymentID.ToString();
                } else if (pExpenseID > 0) {
                    sql += " WHERE ExpenseTypeID=" + pExpenseID.ToString();
                } else if (pLevyID > 0) {
                    sql += " WHERE LevyID=" + pLevyID.ToString();
                }
                // Any exception from loadall is logged at debug level and turns into a false
                // result rather than propagating to the caller.
                loaded = !GarletorCache.ListIsNullOrEmpty<SdlGLCode>(loadall(sql));

            } catch (Exception ex) {
                Utils.WriteLog(ex, Utils.LogType.Debug);
            }

            return loaded;
        }

        /// <summary>
        /// pWhere is appended verbatim after the FROM clause, so it must be empty or start with a
        /// space and a full SQL clause such as " WHERE ProductID=3".
        /// </summary>
        public List<SdlGLCode> loadall(string pWhere) {

            List<SdlGLCode> theList = new List<SdlGLCode>();

            // If no rows come back the instance keeps these reset values with GLCodeID 0, which
            // lets a caller tell "queried, nothing found" from a fresh object's -1.
            Initialise();
            mGLCodeID = 0;
            try {
                // Columns 13 and 14 are correlated subqueries that pick the first
                // GarletorPastelMappings row whose GLAccount matches this code's account, giving
                // null when there is none.
                string sql = @"SELECT  GLCodeID,GLAccount,GLAccountDescription,DefaultAccount,VenueID,ExpenseTypeID,ProductID,LevyID,PaymentTypeID,ReverseAccount,GenerateReversal,AccountingSystem,Created,(SELECT TOP 1 GarletorPastelMappings.Pastel_InternalID FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount),(SELECT TOP 1 GarletorPastelMappings.InternalGUID FROM GarletorPastelMappings WHERE GarletorPastelMappings.GLAccount=GarletorGLCodes.GLAccount),Purchase_ProductID FROM GarletorGLCodes " + pWhere;
                using (var cn = Utils.newConnection()) {
                    using (var command = new SqlCommand(sql, cn)) {
                        cn.Open();
                        using (var dr = command.ExecuteReader()) {
                            // Each pass overwrites this instance's own fields; the clone at the
                            // end of the loop is what keeps one row's values apart from the next.
                            while (dr.Read()) {

                                mGLCodeID = dr.GetInt32(0);
                                // GLAccount is read without a null check, so a null account throws
                                // here and surfaces as the wrapped exception below.
                                mGLAccount = dr.GetString(1);
                                if (dr.IsDBNull(2)) {
                                    mGLAccountDescription = "";
                                } else {
                                    mGLAccountDescription = dr.GetString(2).Trim();
                                }
                                if (dr.IsDBNull(3)) {
                                    mDefaultAccount = "";
                                } else {
                                    mDefaultAccount = dr.GetString(3).Trim();
                                }
                                // Id columns go through Utils.SQLGetId rather than GetInt32, since
                                // ExpenseTypeID, ProductID, LevyID and PaymentTypeID are each
                                // optional on a row.
                                mVenueID = Utils.SQLGetId(dr, 4);
                                mExpenseTypeID = Utils.SQLGetId(dr, 5);
                                mProductID = Utils.SQLGetId(dr, 6);
                                mLevyID = Utils.SQLGetId(dr, 7);
                                mPaymentTypeID = Utils.SQLGetId(dr, 8);
                                if (dr.IsDBNull(9)) {
                                    mReverseAccount = "";
                                } else {
                                    mReverseAccount = dr.GetString(9).Trim();
                                }
                                // GenerateReversal is read without a null check and must be
                                // non-null in every row.
                                mGenerateReversal = dr.GetBoolean(10);
                                if (dr.IsDBNull(11)) {
                                    mAccountingSystem = "";
                                } else {
                                    mAccountingSystem = dr.GetString(11).Trim();
                                }
                                // A null Created becomes SqlDateTime.MinValue, not the
                                // DateTime.MinValue.Date that the constructor and GetGLCreatedDate
                                // use.
                                mCreated = (dr.IsDBNull(12)) ? SqlDateTime.MinValue.Value : dr.GetDateTime(12);
                                // A missing mapping gives a null subquery result, which SQLGetId
                                // turns into this code's unset id.
                                mGLPastelID = Utils.SQLGetId(dr, 13);
                                mInternalGUID = (dr.IsDBNull(14) ? Guid.Empty : dr.GetGuid(14));
                                mPurchase_ProductID = Utils.SQLGetId(dr, 15);

                                // MemberwiseClone makes a shallow copy; every field is a value
                                // type or an immutable string, so the copy does not change when
                                // the next row overwrites this instance.
                                theList.Add((SdlGLCode)this.MemberwiseClone());
                            }
                        }
                    }
                }

            } catch (Exception ex) {
                // Any failure, whether opening the connection, running the query or reading a
                // column, is rethrown wrapped, so callers other than load must handle it.
                throw new Exception("Could not load the GL Code", ex);
            }

            return theList;
        }

        /// <summary>
        /// Returns the first matching GLCodeID, or -1 when there is no match, filtering on the
        /// first positive id in the order product, payment, expense, levy.
        /// </summary>
        public static int GetGLCodeID(int productID, int paymentID, int expenseID, int levyID) {

            int id = -1;

            string strSQL;
            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                // When no id is positive no WHERE clause is added, and the result is the GLCodeID
                // of whichever row the server returns first.
                strSQL = "SELECT GLCodeID FROM GarletorGLCodes";

                if (productID > 0) {
                    strSQL = strSQL + " WHERE ProductID=" + productID.ToString();

                } else if (paymentID > 0) {
                    strSQL = strSQL + " WHERE PaymentTypeID=" + paymentID.ToString();

                } else if (expenseID > 0) {
                    strSQL = strSQL + " WHERE ExpenseTypeID=" + expenseID.ToString();

                } else if (levyID > 0) {
                    strSQL = strSQL + " WHERE LevyID=" + levyID.ToString();

                }

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                // Only the first row is read, so if several codes share the same product or type,
                // which one comes back depends on the server's row order.
                if (dr.Read()) {
                    id = dr.GetInt32(0);
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return id;
        }

        /// <summary>
        /// Returns "" when no row has this id; a null GLAccount makes GetString throw, and that
        /// comes back as the wrapped exception.
        /// </summary>
        public static string GetGLAccount(int pGLCodeID) {

            string det = "";

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                string strSQL = "SELECT GLAccount FROM GarletorGLCodes WHERE GLCodeID=" + pGLCodeID.ToString();

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                if (dr.Read()) {
                    det = dr.GetString(0).Trim();
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return det;
        }

        /// <summary>
        /// Returns "" both when no row matches and when the description is null, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public static string GetGLAccountDescription(int pGLCodeID) {

            string det = "";

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                string strSQL = "SELECT GLAccountDescription FROM GarletorGLCodes WHERE GLCodeID=" + pGLCodeID.ToString();

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                if (dr.Read()) {
                    if (dr.IsDBNull(0)) {
                        det = "";
                    } else {
                        det = dr.GetString(0).Trim();
                    }
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return det;
        }

        /// <summary>
        /// Same pattern as GetGLAccountDescription, for DefaultAccount: trimmed text, or "" when
        /// the row or the value is missing.
        /// </summary>
        public static string GetDefaultAccount(int pCodeID) {

            string det = "";

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                string strSQL = "SELECT DefaultAccount FROM GarletorGLCodes WHERE GLCodeID=" + pCodeID.ToString();

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                if (dr.Read()) {
                    if (dr.IsDBNull(0)) {
                        det = "";
                    } else {
                        det = dr.GetString(0).Trim();
                    }
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return det;
        }

        /// <summary>
        /// Same pattern for ReverseAccount; SaveAll stores a blank reverse account as NULL, which
        /// this reads back as "".
        /// </summary>
        public static string GetReverseAccount(int pCodeID) {

            string det = "";

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                string strSQL = "SELECT ReverseAccount FROM GarletorGLCodes WHERE GLCodeID=" + pCodeID.ToString();

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                if (dr.Read()) {
                    if (dr.IsDBNull(0)) {
                        det = "";
                    } else {
                        det = dr.GetString(0).Trim();
                    }
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return det;
        }

        /// <summary>
        /// Looks up through the mapping table, not GarletorGLCodes; -1 when there is no mapping or
        /// its id is null.
        /// </summary>
        public static int GetGLPastelID(string pGLAccount) {

            int id = -1;

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                string strSQL = "SELECT Pastel_InternalID FROM GarletorPastelMappings WHERE GLAccount=@GLAccount";

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                // Unlike the other getters, the account is passed as a parameter; null is sent as
                // "", which matches only accounts stored as empty strings.
                cmdCheck.Parameters.AddWithValue("@GLAccount", pGLAccount ?? "");
                dr = cmdCheck.ExecuteReader();
                if (dr.Read()) {
                    // If several mappings share the account, the first row returned is used, as in
                    // loadall's subquery.
                    id = (dr.IsDBNull(0)) ? -1 : dr.GetInt32(0);
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return id;
        }

        /// <summary>
        /// Returns the date part only, for example a Created of 2 March 14:30 gives 2 March 00:00;
        /// a missing row or a null value gives DateTime.MinValue.Date.
        /// </summary>
        public static DateTime GetGLCreatedDate(int pGLCodeID) {

            DateTime date = DateTime.MinValue.Date;

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                string strSQL = "SELECT Created FROM GarletorGLCodes WHERE GLCodeID=" + pGLCodeID.ToString();

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                if (dr.Read()) {
                    if (!dr.IsDBNull(0)) {
                        date = dr.GetDateTime(0).Date;
                    }
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return date;
        }

        /// <summary>
        /// Returns false when the id has no row; a null GenerateReversal makes GetBoolean throw,
        /// and that is wrapped like the other read errors.
        /// </summary>
        public static bool GetGenerateReversal(int pCodeID) {

            bool reversal = false;

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try {

                string strSQL = "SELECT GenerateReversal FROM GarletorGLCodes WHERE GLCodeID=" + pCodeID.ToString();

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                if (dr.Read()) {
                    reversal = dr.GetBoolean(0);
                }
                dr.Close();
                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check value", ex);
            }

            return reversal;
        }

        /// <summary>
        /// Replaces the whole table: every existing row is deleted, then each code in the list with
        /// a non-blank GLAccount is inserted under a new id.
        /// </summary>
        public static void SaveAll(ref List<SdlGLCode> pGLCodes) {

            string strSQL;

            SqlConnection cn = Utils.newConnection();
            cn.Open();
            try {

                // The delete and the inserts run as separate commands on one connection with no
                // transaction, so an insert that fails leaves the table holding only the rows
                // inserted before it.
                strSQL = "DELETE FROM GarletorGLCodes";
                new SqlCommand(strSQL, cn).ExecuteNonQuery();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not delete GLCodes", ex);
            }

            // A null or empty list leaves the table empty after the delete.
            if (pGLCodes != null && pGLCodes.Count > 0) {

                for (int n = 0; n <= pGLCodes.Count - 1; n++) {

                    // Codes with a null or whitespace-only account are skipped; they are not saved
                    // and keep their old GLCodeID.
                    if (pGLCodes[n].GLAccount != null && pGLCodes[n].GLAccount.Trim() != "") {

                        // The new id is written back into the list's object, so after the call the
                        // caller's codes carry the ids now stored in the table.
                        pGLCodes[n].mGLCodeID = GarletorSequence.GetNextValue("GarletorGLCodes");

                        // Created, GLPastelID and InternalGUID are not written; VenueID is written
                        // as its plain number, while the other ids go through Utils.SQLSetIdStr; a
                        // blank ReverseAccount becomes NULL, and otherwise it is trimmed with
                        // single quotes doubled, so O'Neil is stored as 'O''Neil'.
                        strSQL = "INSERT INTO GarletorGLCodes (GLCodeID,GLAccount,GLAccountDescription,DefaultAccount,VenueID,ExpenseTypeID,ProductID,LevyID,PaymentTypeID,ReverseAccount,GenerateReversal,AccountingSystem,Purchase_ProductID) VALUES (" + Utils.SQLSetIdStr(pGLCodes[n].mGLCodeID) + "," + Utils.SQLString(pGLCodes[n].mGLAccount, true) + "," + Utils.SQLString(pGLCodes[n].mGLAccountDescription, true) + "," + Utils.SQLString(pGLCodes[n].mDefaultAccount, true) + "," + pGLCodes[n].mVenueID.ToString() + "," + Utils.SQLSetIdStr(pGLCodes[n].mExpenseTypeID) + "," + Utils.SQLSetIdStr(pGLCodes[n].mProductID) + "," + Utils.SQLSetIdStr(pGLCodes[n].mLevyID) + "," + Utils.SQLSetIdStr(pGLCodes[n].mPaymentTypeID) + "," + (((pGLCodes[n].mReverseAccount == null) || (pGLCodes[n].mReverseAccount.Trim().Length == 0)) ? "NULL" : "'" + pGLCodes[n].mReverseAccount.Trim().Replace("'", "''") + "'") + "," + Utils.SQLBoolean(pGLCodes[n].mGenerateReversal) + "," + Utils.SQLString(pGLCodes[n].mAccountingSystem, true) + "," + Utils.SQLSetIdStr(pGLCodes[n].mPurchase_ProductID) + ")";
                        try {
                            new SqlCommand(strSQL, cn).ExecuteNonQuery();
                        } catch (Exception ex) {
                            // The connection is closed before rethrowing; the message names the id
                            // that failed, which is the id just taken from the sequence.
                            cn.Close();
                            throw new Exception("Could not save GLCodeID=" + pGLCodes[n].mGLCodeID.ToString(), ex);
                        }
                    }
                }
            }
            cn.Close();
        }

        /// <summary>
        /// Returns true when any mapping is missing or incomplete, adding up four kinds of gap and
        /// forcing true when the table is empty.
        /// </summary>
        public static bool EmptyCodesExist() {

            // Check if all the payments types, expense types, professional levies and service levies has GL codes

            int count = 0;

            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();
            try {

                // DISTINCT over GarletorGLCodes gives one row when the table has rows and none
                // when it is empty; products flagged NeverSold are left out.
                string strSQL = "SELECT DISTINCT" +
                                " (SELECT COUNT(*) AS Expr1" +
                                 " FROM GarletorPaymentTypes" +
                                 " WHERE (PaymentTypeID NOT IN" +
                                  " (SELECT PaymentTypeID" +
                                    " FROM GarletorGLCodes AS GarletorGLCodes_1" +
                                     " WHERE (PaymentTypeID = GarletorPaymentTypes.PaymentTypeID))) AND (IsActive =" + Utils.SQLBoolean(true) + ")) AS Expr1," +
                                " (SELECT COUNT(*) AS Expr1" +
                                 " FROM GarletorProducts" +
                                 " WHERE NeverSold = " + Utils.SQLBoolean(false) + " AND (ProductID NOT IN" +
                                  " (SELECT ProductID" +
                                    " FROM GarletorGLCodes AS GarletorGLCodes_2" +
                                     " WHERE (ProductID = GarletorProducts.ProductID))) AND (IsActive = " + Utils.SQLBoolean(true) + ")) AS Expr2," +
                                " (SELECT COUNT(*) AS Expr1" +
                                 " FROM GarletorLevies" +
                                 " WHERE (LevyID NOT IN" +
                                  " (SELECT LevyID" +
                                    " FROM GarletorGLCodes AS GarletorGLCodes_3" +
                                     " WHERE (LevyID = GarletorLevies.LevyID))) AND (IsActive = " + Utils.SQLBoolean(true) + ")) AS Expr3," +
                                " (SELECT COUNT(*) AS Expr1" +
                                 " FROM GarletorExpenseTypes" +
                                 " WHERE (ExpenseTypeID NOT IN" +
                                  " (SELECT ExpenseTypeID" +
                                    " FROM GarletorGLCodes AS GarletorGLCodes_4" +
                                     " WHERE (ExpenseTypeID = GarletorExpenseTypes.ExpenseTypeID))) AND (IsActive = " + Utils.SQLBoolean(true) + ")) AS Expr4" +
                                " FROM GarletorGLCodes";

                cn.Open();
                var cmdCheck = new SqlCommand(strSQL, cn);
                dr = cmdCheck.ExecuteReader();
                // When GarletorGLCodes is empty, DISTINCT yields no row and nothing is added here;
                // the final query below covers that case.
                if (dr.Read()) {
                    // Payment types count as missing only when the active venue does not exclude
                    // payments from the Pastel export, so an unmapped payment type alone gives
                    // false when PastelExcludePayments is true.
                    if (GarletorCache.ActiveVenue.PastelExcludePayments == false) {
                        count = count + dr.GetInt32(0);
                    }
                    count = count + dr.GetInt32(1);
                    count = count + dr.GetInt32(2);
                    count = count + dr.GetInt32(3);
                }
                dr.Close();


                // Existing rows with no account or no description also count as gaps, for example
                // two unmapped products plus one row with a null description give a count of 3.
                strSQL = "SELECT COUNT(*) FROM GarletorGLCodes WHERE GLAccount IS NULL OR GLAccountDescription IS NULL";
                var cmdCheck1 = new SqlCommand(strSQL, cn);
                dr = cmdCheck1.ExecuteReader();
                if (dr.Read()) {
                    count = count + dr.GetInt32(0);
                }
                dr.Close();


                // An empty table is treated as having gaps even when there are no active items to
                // map.
                strSQL = "SELECT COUNT(*) FROM GarletorGLCodes";
                var cmdCheck2 = new SqlCommand(strSQL, cn);
                dr = cmdCheck2.ExecuteReader();
                if (dr.Read()) {
                    if (dr.GetInt32(0) == 0) {
                        // Setting rather than adding is enough here, because with no rows the two
                        // earlier queries contributed nothing.
                        count = 1;
                    }
                }
                dr.Close();


                cn.Close();

            } catch (Exception ex) {
                cn.Close();
                throw new Exception("Could not check values", ex);
            }

            // Only whether the total is positive is returned, not the total itself.
            return (count > 0);
        }

    }
}
