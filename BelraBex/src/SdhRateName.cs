/*
 * Holds one rate name record in memory and writes it to the SdlRateNames table through Save. Save
 * turns the two ID lists into comma-separated text and builds an INSERT or UPDATE statement. A
 * RateNameID of zero or less means the row is new: it gets an ID from SdlSequence and is forced
 * active. After the write, a new package gets a tree node, an inactive rate is removed from all
 * accounts, and SdhRateNames.Reload is called, in that order. Any failure is rethrown wrapped with
 * the ID in its message.
 */
using System;
using System.Collections.Generic;

namespace BelraBex {
    public class SdhRateName {
        private int mRateNameID;
        private int mVenueID;
        private bool mIsActive;
        private bool mIsPackage;
        private bool mIsInternet;
        /// <summary>
        /// Saved into the HasChanged column as it stands; nothing in this class sets it apart from
        /// its property.
        /// </summary>
        private bool mHasChanged;
        private bool mIsMonthRate;
        private DateTime mLastDate;
        private string mName;
        private string mDescription;
        private Guid mWebGUID;
        private bool mConfOnlyRate;
        private string mPackageDetails;
        /// <summary>
        /// Passed through SBase.Utils.SQLSetIdStr on save, as is mLinkedWithRuleID, rather than
        /// written as a plain number.
        /// </summary>
        private int mLinkedRateID;
        private int mLinkedWithRuleID;


        public int LinkedRateID {
            get {
                return mLinkedRateID;
            }
            set {
                mLinkedRateID = value;
            }
        }
        public int LinkedWithRuleID {
            get {
                return mLinkedWithRuleID;
            }
            set {
                mLinkedWithRuleID = value;
            }
        }

        /// <summary>
        /// Save joins this list into the ProductIDs column, so it must not be null: setting it to
        /// null makes Save throw in its foreach. ProductTypeIDs follows the same rule.
        /// </summary>
        public List<int> ProductIDs { get; set; }

        public List<int> ProductTypeIDs { get; set; }
        public bool ConfOnlyRate {
            get {
                return mConfOnlyRate;
            }
            set {
                mConfOnlyRate = value;
            }
        }

        /// <summary>
        /// The RateNameId
        ///<para>Primary Key</para>
        /// </summary>
        public int RateNameID {
            get {
                return mRateNameID;
            }
            set {
                mRateNameID = value;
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
        public bool IsActive {
            get {
                return mIsActive;
            }
            set {
                mIsActive = value;
            }
        }
        public bool IsPackage {
            get {
                return mIsPackage;
            }
            set {
                mIsPackage = value;
            }
        }
        public bool IsInternet {
            get {
                return mIsInternet;
            }
            set {
                mIsInternet = value;
            }
        }

        public bool HasChanged {
            get {
                return mHasChanged;
            }
            set {
                mHasChanged = value;
            }
        }
        public bool IsMonthRate {
            get {
                return mIsMonthRate;
            }
            set {
                mIsMonthRate = value;
            }
        }

        public DateTime LastDate {
            get {
                return mLastDate;
            }
            set {
                mLastDate = value;
            }
        }

        public string Name {
            get {
                return mName;
            }
            set {
                mName = value;
            }
        }
        public string Description {
            get {
                return mDescription;
            }
            set {
                mDescription = value;
            }
        }

        public Guid WebGUID {
            get {
                return mWebGUID;
            }
            set {
                mWebGUID = value;
            }
        }
        public string PackageDetails {
            get {
                return mPackageDetails;
            }
            set {
                mPackageDetails = value;
            }
        }


        /// <summary>
        /// Creates both lists empty so Save can enumerate them. Every other field keeps its
        /// default, so RateNameID is 0 and the first Save inserts.
        /// </summary>
        public SdhRateName(){
            ProductIDs = new List<int>();
            ProductTypeIDs = new List<int>();
        }

        /// <summary>
        /// Returns true when the statement affected at least one row. An UPDATE that matches no row
        /// returns false without throwing, and the follow-up steps still run.
        /// </summary>
        public bool Save() {
            bool isNew = false;
            bool isUpdated = false;
            string theQuery;
            System.Data.SqlClient.SqlConnection conn = SBase.Utils.newConnection();
            string productIDStr = "";
            string productTypeIDStr = "";


            // Each ID is added with a leading comma, which is cut off below. For example, [3, 7]
            // becomes ",3,7" and then "3,7"; an empty list stays "" and is saved through SQLString
            // like any other value.
            foreach (int productID in ProductIDs) {
                productIDStr += "," + productID.ToString();
            }
            foreach (int productTypeID in ProductTypeIDs) {
                productTypeIDStr += "," + productTypeID.ToString();
            }

            if (!string.IsNullOrEmpty(productIDStr)) {
                productIDStr = productIDStr.Substring(1);
            }

            if (!string.IsNullOrEmpty(productTypeIDStr)) {
                productTypeIDStr = productTypeIDStr.Substring(1);
            }


            // A new row is always saved as active, so the inactive-rate cleanup further down can
            // only run when an existing row is updated.
            if (mRateNameID <= 0) {
                isNew = true;
                mIsActive = true;
                // The ID is taken from the sequence before the insert runs, and is cleared again
                // if the insert fails so a later Save inserts afresh.
                mRateNameID = SdlSequence.GetNextValue("SdlRateNames");
                theQuery = "INSERT INTO SdlRateNames (RateNameID,VenueID,IsActive,Name," +
                    "Description,IsPackage,IsInternet,HasChanged,WebGUIDno,IsMonthRate," +
                    "ConfOnlyRate,ProductIDs,ProductTypeIDs,PackageDetails,LinkedRateID,LinkedWithRuleID";
                // Column values follow the same order as the column list above, so both must
                // change together. The GUID is quoted by hand because Guid.ToString gives only hex
                // digits and hyphens.
                theQuery += ") VALUES (" + mRateNameID.ToString() + "," +
                    mVenueID.ToString() + "," +
                    SBase.Utils.SQLBoolean(mIsActive) + "," +
                    SBase.Utils.SQLString(mName, false) + "," +
                    SBase.Utils.SQLString(mDescription, true) + "," +
                    SBase.Utils.SQLBoolean(mIsPackage) + "," +
                    SBase.Utils.SQLBoolean(mIsInternet) + "," +
                    SBase.Utils.SQLBoolean(mHasChanged) + ",'" +
                    mWebGUID.ToString() + "'," +
                    SBase.Utils.SQLBoolean(mIsMonthRate) + "," +
                    SBase.Utils.SQLBoolean(mConfOnlyRate) + "," +
                    SBase.Utils.SQLString(productIDStr, true) + "," +
                    SBase.Utils.SQLString(productTypeIDStr, true) + "," +
                    SBase.Utils.SQLString(mPackageDetails, true) + "," +
                    SBase.Utils.SQLSetIdStr(mLinkedRateID) + "," +
                    SBase.Utils.SQLSetIdStr(mLinkedWithRuleID) + ")";

            }
            else {
                // Every column is rewritten on each update, keyed by RateNameID.
                theQuery = "UPDATE SdlRateNames SET " +
                " VenueID=" + mVenueID.ToString() +
                ",IsActive=" + SBase.Utils.SQLBoolean(mIsActive) +
                ",Name=" + SBase.Utils.SQLString(mName, false) +
                ",Description=" + SBase.Utils.SQLString(mDescription, true) +
                ",IsPackage="+ SBase.Utils.SQLBoolean(mIsPackage) +
                ",IsInternet=" + SBase.Utils.SQLBoolean(mIsInternet) +
                ",HasChanged=" + SBase.Utils.SQLBoolean(mHasChanged) +
                ",WebGUIDno='" + mWebGUID.ToString() + "'" +
                ",IsMonthRate=" + SBase.Utils.SQLBoolean(mIsMonthRate) +
                ",ConfOnlyRate=" + SBase.Utils.SQLBoolean(mConfOnlyRate) +
                ",ProductIDs=" + SBase.Utils.SQLString(productIDStr, true) +
                ",ProductTypeIDs=" + SBase.Utils.SQLString(productTypeIDStr, true) +
                ",PackageDetails=" + SBase.Utils.SQLString(mPackageDetails, true) +
                ",LinkedRateID=" + SBase.Utils.SQLSetIdStr(mLinkedRateID) +
                ",LinkedWithRuleID=" + SBase.Utils.SQLSetIdStr(mLinkedWithRuleID) +
                " WHERE RateNameID=" + mRateNameID.ToString();
            }
            try {
                // The connection is opened here and closed straight after the statement runs,
                // before the tree, account and reload steps.
                conn.Open();
                System.Data.SqlClient.SqlCommand updateCommand = new System.Data.SqlClient.SqlCommand(theQuery, conn);
                isUpdated = updateCommand.ExecuteNonQuery() > 0;
                conn.Close();
                //if we need to save this as a package then add itto the tree
                if (isNew && mIsPackage) {
                    SdlTreeNode node = new SdlTreeNode(mVenueID);
                    node.appendNew(0, mVenueID, -1, -1, mRateNameID, mName, mDescription);
                }
                // This runs on every save of an inactive rate, not only when IsActive has just
                // changed.
                if (!IsActive) {
                    SdhAccountRates.DeleteRateFromAllAccounts(RateNameID);
                }
                // Reached only after the write and both follow-up steps succeed; an exception in
                // any of them skips it.
                SdhRateNames.Reload();
            }
            catch (System.Exception ex) {
                // Failures here include errors in the tree, account and reload steps after the row
                // was already written. In that case isUpdated is true, so a new row keeps its ID,
                // and a retry then updates it rather than inserting a duplicate.
                conn.Close();
                Exception error = new Exception("Error saving RateNameID" + mRateNameID.ToString(), ex);
                if (isNew && !isUpdated) {
                    mRateNameID = 0;
                }
                throw error;
            }
            return isUpdated;
        }
    }
}
