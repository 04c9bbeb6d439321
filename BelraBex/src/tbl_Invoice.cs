/*
 * Covers three invoice tasks. SdhInvoiceDataSet loads one invoice row from SdInvoices and its
 * transaction links from SxInvoiceTransactions into a DataSet, lets callers edit them, and writes
 * the changes back through adapters whose commands SqlCommandBuilder derives from the select text.
 * SdhInvoiceLayout keeps the SlInvoiceLayout list of products and product types in memory, adds or
 * blanks entries there, and on Save rewrites the whole table from the list. SdhInvoiceSearch turns
 * search criteria into a query on invoice IDs and loads each match as an SdhInvoice. New IDs for
 * invoices and layout rows come from SdlSequence.
 */
using SBase;
using System;
using System.Data;
using System.Data.SqlClient;

namespace BelraBex
{
    /// <summary>
    /// Only the constructor taking an invoice ID creates the data set and both adapters; after the
    /// parameterless constructor SaveInv has none to use.
    /// </summary>
    public class SdhInvoiceDataSet
    {
        private DataSet mInvDataSet;
        private SqlDataAdapter mInvDataAdapter;
        private SqlDataAdapter mTranDataAdapter;
        private string mInvStr;
        private string mTranStr;

        /// <summary>
        /// Callers edit the "invoice" and "trans" tables through this property; SaveInv writes
        /// those two tables by name.
        /// </summary>
        public DataSet InvDataSet
        {
            get { return mInvDataSet; }
            set { mInvDataSet = value; }
        }

        #region Construction

        public SdhInvoiceDataSet(int pInvID, int pActiveUserID)
        {
            this.initInv(pInvID, pActiveUserID);
        }

        public SdhInvoiceDataSet()
        {
        }

        #endregion

        #region Init Functions

        /// <summary>
        /// Both adapters share one connection. Fill opens it when it is closed and closes it again
        /// afterwards, so no explicit Open is needed here.
        /// </summary>
        private void initInv(int pInvID, int pActiveUserID)
        {
            SqlConnection conn = Utils.newConnection();
            mInvDataSet = new DataSet();
            mInvStr = this.selectInvStr(pInvID);
            mInvDataAdapter = new SqlDataAdapter(mInvStr, conn);
            mTranStr = this.selectTranStr(pInvID);
            mTranDataAdapter = new SqlDataAdapter(mTranStr, conn);

            mInvDataAdapter.Fill(mInvDataSet, "invoice");
            mTranDataAdapter.Fill(mInvDataSet, "trans");
            // Each SqlCommandBuilder attaches itself to its adapter and supplies INSERT, UPDATE
            // and DELETE commands when Update runs, so the builder objects need not be kept.
            // Generating UPDATE and DELETE requires the select to return a key column.
            new SqlCommandBuilder(mInvDataAdapter);
            new SqlCommandBuilder(mTranDataAdapter);

            // An ID with no invoice gives an empty table, so a new row from addInvRow is added;
            // its InvoiceID of -1 is what makes SaveInv assign a real ID.
            if (mInvDataSet.Tables["invoice"].Rows.Count <= 0)
                mInvDataSet.Tables["invoice"].Rows.Add(this.addInvRow(pActiveUserID));
        }

        #endregion

        #region Save Functions

        /// <summary>
        /// Writes nothing unless there is at least one transaction row and one invoice row. Any
        /// invoice row whose InvoiceID is DBNull or not positive first gets the next SdInvoices
        /// sequence value in column 0.
        /// </summary>
        public void SaveInv()
        {
            SqlConnection conn = Utils.newConnection();
            if (mInvDataSet.Tables["trans"].Rows.Count <= 0)
                return;

            if (mInvDataSet.Tables["invoice"].Rows.Count <= 0)
                return;

            foreach (DataRow row in mInvDataSet.Tables["invoice"].Rows)
            {
                if (row.ItemArray[0] == System.DBNull.Value)
                {
                    object o = SdlSequence.GetNextValue("SdInvoices");
                    this.updateInvRow(row, o, 0);
                }
                else if ((int)row.ItemArray[0] <= 0)
                {
                    object o2 = SdlSequence.GetNextValue("SdInvoices");
                    this.updateInvRow(row, o2, 0);
                }
            }

            // The invoice table is written before the transaction links, so the invoice row is
            // stored before the link rows carrying its InvoiceID.
            mInvDataAdapter.Update(mInvDataSet, "invoice");
            mTranDataAdapter.Update(mInvDataSet, "trans");

        }

        /// <summary>
        /// Sets one of the eight invoice columns (0 to 7, in the order of selectInvStr) to val,
        /// keeps the other seven by copying them from the row, and assigns all eight at once. For
        /// example, position 0 with val 42 on a row [-1, -1, -1, 5, ...] gives [42, -1, -1, 5,
        /// ...].
        /// </summary>
        public void updateInvRow(DataRow row, object val, int position)
        {
            object[] obj = new object[8];
            switch (position)
            {
                case 0:
                    obj[0] = val;
                    break;
                case 1:
                    obj[1] = val;
                    break;
                case 2:
                    obj[2] = val;
                    break;
                case 3:
                    obj[3] = val;
                    break;
                case 4:
                    obj[4] = val;
                    break;
                case 5:
                    obj[5] = val;
                    break;
                case 6:
                    obj[6] = val;
                    break;
                case 7:
                    obj[7] = val;
                    break;
                default:
                    break;
            }

            // Only slots still null are filled from the row. A null val, or a position outside 0
            // to 7, therefore leaves every column as it was.
            for (int i = 0; i < obj.Length; i++)
            {
                if (obj[i] == null)
                {
                    obj[i] = row.ItemArray[i];
                }
            }

            row.ItemArray = obj;

        }

        /// <summary>
        /// Values follow the column order InvoiceID, ReservationID, AccountID, UserID, VenueID,
        /// Comments, IssueDate, DateCreated. IssueDate is today at midnight, and DateCreated is the
        /// current time.
        /// </summary>
        private object[] addInvRow(int pActiveUserID)
        {
            object[] val = { -1, -1, -1, pActiveUserID, SdlCache.ActiveVenue.VenueID, "", DateTime.Now.Date , DateTime.Now };
            return val;
        }

        #endregion
    
        /// <summary>
        /// The column order here fixes the positions used by updateInvRow and addInvRow.
        /// </summary>
        private string selectInvStr(int pInvID)
        {
            return "SELECT InvoiceID,ReservationID,AccountID,UserID,VenueID,Comments,IssueDate,DateCreated FROM SdInvoices WHERE InvoiceID=" + pInvID.ToString();
        }

        private string selectTranStr(int pInvID)
        {
            return "SELECT LinkID,InvoiceID,TransactionID,IsPayment,Amount FROM SxInvoiceTransactions WHERE InvoiceID=" + pInvID.ToString(); ;
        }

    }

    /// <summary>
    /// Entries added through AddNewProductID or AddNewProductTypeID name either a product (product
    /// type -1) or a product type (product -1) and carry layout ID -1 until Save assigns one.
    /// </summary>
    public class SdhInvoiceLayout
    {
        private System.Collections.Generic.List<Structs.InvoiceLayoutInfo> mInvoiceLayouts;

        public System.Collections.Generic.List<Structs.InvoiceLayoutInfo> InvoiceLayouts
        {
            get { return mInvoiceLayouts; }
            set { mInvoiceLayouts = value; }
        }

        public SdhInvoiceLayout()
        {
            // mInvoiceLayouts is always null at this point, so construction always reads the
            // table.
            if (mInvoiceLayouts == null) this.LoadAll();
        }

        /// <summary>
        /// Replaces the list with the table's rows, in whatever order the database returns them.
        /// The list is replaced before the query runs, so after a failure it is left empty.
        /// </summary>
        public void LoadAll()
        {
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            mInvoiceLayouts = new System.Collections.Generic.List<Structs.InvoiceLayoutInfo>();
            try
            {
                string getLayout = "SELECT  InvoiceLayoutID,ProductID,ProductTypeID FROM SlInvoiceLayout";

                SqlCommand cmd = new SqlCommand(getLayout, conn);
                conn.Open();
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    Structs.InvoiceLayoutInfo line = new Structs.InvoiceLayoutInfo();
                    do
                    {
                        line = new Structs.InvoiceLayoutInfo();
                        line.mInvoiceLayoutID = Utils.SQLGetId(reader, 0);
                        line.mProductID = Utils.SQLGetId(reader, 1);
                        line.mProductTypeID = Utils.SQLGetId(reader, 2);
                        this.mInvoiceLayouts.Add(line);

                    } while (reader.Read());
                }
                reader.Close();
                conn.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load the Invoice Layout", ex);
            }
        }

        /// <summary>
        /// Deletes every SlInvoiceLayout row, then inserts each entry that names a positive product
        /// or product type; entries blanked to -1/-1 by the Remove methods are dropped this way.
        /// Each inserted entry gets a new layout ID from SdlSequence, which is written back into
        /// the list. It returns true when the list is null or empty, leaving the table empty, and
        /// false if any insert writes no row.
        /// </summary>
        public bool Save()
        {
            bool success = false;
            SqlConnection conn = Utils.newConnection();
            string delete = "DELETE FROM SlInvoiceLayout";
            // The delete runs outside the try and commits on its own, so an error here is not
            // wrapped, and a later insert failure leaves the table partly rebuilt.
            conn.Open();
            new SqlCommand(delete, conn).ExecuteNonQuery();
            conn.Close();
            if (mInvoiceLayouts == null || mInvoiceLayouts.Count <= 0) return true;
            try
            {
                success = true;
                conn.Open();
                for (int i = 0; i < mInvoiceLayouts.Count; i++)
                {
                    if (mInvoiceLayouts[i].mProductID > 0 || mInvoiceLayouts[i].mProductTypeID > 0)
                    {
                        Structs.InvoiceLayoutInfo invoiceLayoutInfo = mInvoiceLayouts[i];
                        invoiceLayoutInfo.mInvoiceLayoutID = SdlSequence.GetNextValue("SlInvoiceLayout");
                        mInvoiceLayouts[i] = invoiceLayoutInfo;
                        // With no column list the values fill the table's columns in order: layout
                        // ID, product ID, product type ID.
                        string InvoiceLayout = "INSERT INTO SlInvoiceLayout VALUES (" + this.mInvoiceLayouts[i].mInvoiceLayoutID.ToString() + "," + Utils.SQLSetIdStr(this.mInvoiceLayouts[i].mProductID) + "," + Utils.SQLSetIdStr(this.mInvoiceLayouts[i].mProductTypeID) + ")";

                        if (new SqlCommand(InvoiceLayout, conn).ExecuteNonQuery() < 1)
                        {
                            success = false;
                        }
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not save Invoice layout", ex);
            }
            return success;
        }

        /// <summary>
        /// Returns false and adds nothing if the product is already listed or its product type is,
        /// so a product already covered by its type is not added separately. Otherwise it appends
        /// an entry with product type -1.
        /// </summary>
        public bool AddNewProductID(int pProductID)
        {

            if (!this.SummariseProduct(pProductID))
            {
                return false;
            }

            this.addToArray(pProductID, -1);

            return true;
        }

        /// <summary>
        /// Checks only the type itself; products of that type already in the list stay as they are.
        /// </summary>
        public bool AddNewProductTypeID(int pProductTypeID)
        {
            if (!this.summariseProductType(pProductTypeID))
            {
                return false;
            }

            this.addToArray(-1, pProductTypeID);
            return true;
        }

        /// <summary>
        /// Blanks every matching entry to -1/-1 instead of removing it, and Save then skips those
        /// entries. It returns true if any matched. Passing -1 matches every type-only entry and
        /// every blanked entry, since those store -1 as their product ID.
        /// </summary>
        public bool RemoveProductID(int pProductID)
        {
            bool remove = false;
            if (mInvoiceLayouts == null) return false;
            for (int i = 0; i < mInvoiceLayouts.Count; i++)
            {
                if (mInvoiceLayouts[i].mProductID == pProductID)
                {
                    Structs.InvoiceLayoutInfo invoiceLayoutInfo = mInvoiceLayouts[i];
                    invoiceLayoutInfo.mProductID = -1;
                    invoiceLayoutInfo.mProductTypeID = -1;
                    mInvoiceLayouts[i] = invoiceLayoutInfo;
                    remove = true;
                }
            }

            return remove;
        }

        /// <summary>
        /// Blanks every entry with this product type the same way RemoveProductID does.
        /// </summary>
        public bool RemoveProductTypeID(int productTypeID)
        {
            bool remove = false;
            if (mInvoiceLayouts == null) return false;
            for (int i = 0; i < mInvoiceLayouts.Count; i++)
            {
                if (mInvoiceLayouts[i].mProductTypeID == productTypeID)
                {
                    Structs.InvoiceLayoutInfo invoiceLayoutInfo = mInvoiceLayouts[i];
                    invoiceLayoutInfo.mProductID = -1;
                    invoiceLayoutInfo.mProductTypeID = -1;
                    mInvoiceLayouts[i] = invoiceLayoutInfo;
                    remove = true;
                }
            }

            return remove;
        }


        #region Private Functions

        /// <summary>
        /// Returns true when the product may be added, meaning neither the product nor its product
        /// type from SdhProducts.GetProductTypeID is listed. With no list at all it returns true
        /// without looking up the type.
        /// </summary>
        public bool SummariseProduct(int productID)
        {
            if (mInvoiceLayouts == null) return true;

            for (int i = 0; i < mInvoiceLayouts.Count; i++)
            {
                if (mInvoiceLayouts[i].mProductID == productID)
                {
                    return false;
                }
            }

            if (!this.summariseProductType(SdhProducts.GetProductTypeID(productID)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when no entry carries this product type, or when there is no list.
        /// </summary>
        private bool summariseProductType(int productTypeID)
        {
            if (mInvoiceLayouts == null) return true;

            for (int i = 0; i < mInvoiceLayouts.Count; i++)
            {
                if (mInvoiceLayouts[i].mProductTypeID == productTypeID)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Appends one entry with layout ID -1 and the given product and type IDs.
        /// </summary>
        private void addToArray(int productID, int productTypeID)
        {
            Structs.InvoiceLayoutInfo[] tempArray = null;

            // A null or empty list is replaced by a new list holding just the new entry.
            if (mInvoiceLayouts == null || mInvoiceLayouts.Count <= 0)
            {
                mInvoiceLayouts = new System.Collections.Generic.List<Structs.InvoiceLayoutInfo>();
                Structs.InvoiceLayoutInfo invl2 = new Structs.InvoiceLayoutInfo();
                invl2.mInvoiceLayoutID = -1;
                invl2.mProductID = productID;
                invl2.mProductTypeID = productTypeID;
                mInvoiceLayouts.Add(invl2);
            }
            else if (mInvoiceLayouts.Count > 0)
            {
                // Copies the entries into an array one slot longer and fills the last slot, which
                // gives the same result as adding at the end. For example, with 2 entries the
                // array has 3 slots and slot 2 gets the new values.
                tempArray = new Structs.InvoiceLayoutInfo[mInvoiceLayouts.Count + 1];
                for (int i = 0; i < mInvoiceLayouts.Count; i++)
                {
                    tempArray[i] = mInvoiceLayouts[i];
                }
                tempArray[mInvoiceLayouts.Count].mInvoiceLayoutID = -1;
                tempArray[mInvoiceLayouts.Count].mProductID = productID;
                tempArray[mInvoiceLayouts.Count].mProductTypeID = productTypeID;
            }

            if (tempArray != null) mInvoiceLayouts = new System.Collections.Generic.List<Structs.InvoiceLayoutInfo>(tempArray);
        }
        #endregion
    }

    public class SdhInvoiceSearch
    {
        public SdhInvoiceSearch()
        {
        }

        /// <summary>
        /// Returns criteria that match every invoice. IDs of -1 and empty names add no filters,
        /// because SearchInvoices filters only on positive IDs and non-blank names, and mOnDate
        /// false turns the date range off.
        /// </summary>
        public static Structs.Criteria InitCriteria()
        {
            Structs.Criteria searchFor;
            searchFor.mAccountID = -1;
            searchFor.mInvoiceID = -1;
            searchFor.mReservationID = -1;
            searchFor.mFirstName = "";
            searchFor.mLastName = "";
            searchFor.mOnDate = false;
            searchFor.mFromDate = DateTime.Now;
            searchFor.mToDate = DateTime.Now;
            return searchFor;
        }

        /// <summary>
        /// Finds invoices with neither an account nor a reservation whose IssueDate runs from
        /// midnight of start's day to end exactly as passed, since end is not truncated. IssueDate
        /// values set by addInvRow fall at midnight, so an end at midnight still includes that
        /// day's invoices. It returns null when nothing matches.
        /// </summary>
        public static System.Collections.Generic.List<SdhInvoice> SearchCasualInvoices(System.DateTime start, System.DateTime end)
        {
            System.Collections.Generic.List<SdhInvoice> invoiceArray = null;

            SqlConnection conn = Utils.newConnection();
            try
            {
                // Because ReservationID must be NULL, the outer joins never find a reservation or
                // contact in this query.
                string search = "SELECT SdInvoices.InvoiceID FROM SdInvoices LEFT OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " ON SdReservations.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID WHERE SdInvoices.InvoiceID IS NOT NULL AND SdInvoices.AccountID IS NULL AND SdInvoices.ReservationID IS NULL AND SdInvoices.IssueDate>=@FromDate AND SdInvoices.IssueDate<=@ToDate";

                conn.Open();
                SqlCommand cmd = new SqlCommand(search, conn);
                cmd.Parameters.Add("@FromDate", SqlDbType.DateTime).Value = start.Date;
                cmd.Parameters.Add("@ToDate", SqlDbType.DateTime).Value = end;
                System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    SdhInvoiceSearch.buildInvArr(Utils.SQLGetId(reader, 0), ref invoiceArray);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not search for invoices", ex);
            }
            return invoiceArray;

        }

        /// <summary>
        /// A positive mInvoiceID selects just that invoice and ignores every other criterion;
        /// otherwise each set criterion is added with AND. It returns null when nothing matches.
        /// </summary>
        public static System.Collections.Generic.List<SdhInvoice> SearchInvoices(Structs.Criteria pSearch)
        {
            System.Collections.Generic.List<SdhInvoice> invoiceArray = null;
            string search;

            SqlConnection conn = Utils.newConnection();
            try
            {
                if (pSearch.mInvoiceID > 0)
                {
                    search = "SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.InvoiceID=" + pSearch.mInvoiceID.ToString();
                }
                else
                {
                    search = "SELECT SdInvoices.InvoiceID FROM SdInvoices LEFT OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " ON SdReservations.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID WHERE SdInvoices.InvoiceID IS NOT NULL";

                    // Names match as substrings through LIKE with % on both sides, against the
                    // contacts table name given by SdlCache. An invoice with no reservation has
                    // NULL names, so any name filter excludes it.
                    if (pSearch.mFirstName.Trim().Length > 0)
                    {
                        search += " AND " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname LIKE @FirstName";
                    }

                    if (pSearch.mLastName.Trim().Length > 0)
                    {
                        search += " AND " + SdlCache.GetSharedTableName("SdContacts") + ".LastName LIKE @LastName";
                    }

                    if (pSearch.mAccountID > 0)
                    {
                        search += " AND SdInvoices.AccountID=" + pSearch.mAccountID.ToString();
                    }

                    if (pSearch.mReservationID > 0)
                    {
                        search += " AND SdInvoices.ReservationID=" + pSearch.mReservationID.ToString();
                    }

                    if (pSearch.mOnDate)
                    {
                        search += " AND SdInvoices.IssueDate>=@FromDate AND SdInvoices.IssueDate<=@ToDate";
                    }
                }

                SqlCommand cmd = new SqlCommand(search, conn);

                // Parameters are added under the same conditions as the clauses above; both must
                // change together, or the command will lack a parameter it names.
                if (pSearch.mInvoiceID <= 0)
                {
                    if (pSearch.mFirstName.Trim().Length > 0)
                    {
                        cmd.Parameters.Add("@FirstName", SqlDbType.NVarChar).Value = "%" + pSearch.mFirstName.Trim() + "%";
                    }

                    if (pSearch.mLastName.Trim().Length > 0)
                    {
                        cmd.Parameters.Add("@LastName", SqlDbType.NVarChar).Value = "%" + pSearch.mLastName.Trim() + "%";
                    }
                }

                if (pSearch.mOnDate && pSearch.mInvoiceID <= 0)
                {
                    // The from date is cut to midnight, but the to date is used as given.
                    cmd.Parameters.Add("@FromDate", SqlDbType.DateTime).Value = pSearch.mFromDate.Date;
                    cmd.Parameters.Add("@ToDate", SqlDbType.DateTime).Value = pSearch.mToDate;
                }

                conn.Open();

                System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    SdhInvoiceSearch.buildInvArr(Utils.SQLGetId(reader, 0), ref invoiceArray);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not search for invoices", ex);
            }

            return invoiceArray;
        }

        /// <summary>
        /// Loads the invoice through SdhInvoice.Load and appends it. When a list already exists, it
        /// copies that list into a new one with the invoice at the end and points the caller's
        /// variable at it through ref. For example, with 2 invoices the caller ends up holding a
        /// new 3-item list, still in reader order.
        /// </summary>
        private static void buildInvArr(int pInvID, ref System.Collections.Generic.List<SdhInvoice> pInvArr)
        {

            System.Collections.Generic.List<SdhInvoice> tempArray = null;
            SdhInvoice invoice = new SdhInvoice();
            invoice.Load(pInvID);
            if (pInvArr == null)
            {
                pInvArr = new System.Collections.Generic.List<SdhInvoice>();
                pInvArr.Add(invoice);
            }
            else
            {
                tempArray = new System.Collections.Generic.List<SdhInvoice>();
                for (int i = 0; i < pInvArr.Count; i++)
                {
                    tempArray.Add(pInvArr[i]);
                }
                tempArray.Add(invoice);
            }
            if (tempArray != null) pInvArr = tempArray;
        }
    }
}
