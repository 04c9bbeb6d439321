/*
 * Manages stock-take schedules in SdlStockSchedule and their per-product lines in SdlStockTake.
 * The usual flow: a schedule is created for a storage area and a date, and products are added to
 * or removed from its list. Next the list is stamped as created, and each product's count is
 * recorded together with the system balance at that moment. Finally the schedule is marked
 * completed. Deleting only flags a schedule inactive. The read methods return schedules for
 * display or by taken-date range. Every method opens and closes its own connection, and no steps
 * share a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Data.SqlClient;

namespace BelraBex
{
    /// <summary>
    /// The instance holds one schedule's details. SaveStockSchedule reads only StorageAreaID and
    /// ScheduleDate from it; the static methods work by schedule ID instead.
    /// </summary>
    public class StockTakeSchedule
    {
        /// <summary>
        /// -1 marks an ID that has not been set.
        /// </summary>
        private int mStorageAreaID = -1;
        private DateTime mScheduleDate;
        private DateTime mStockListCreatedDate;
        private int mStockListUserID = -1;
        private DateTime mStockTakenDate;
        private int mStockTakenUserID = -1;

        public int StorageAreaID
        {
            get { return mStorageAreaID; }
            set { mStorageAreaID = value; }
        }

        public DateTime ScheduleDate
        {
            get { return mScheduleDate; }
            set { mScheduleDate = value; }
        }

        public DateTime StockListCreatedDate
        {
            get { return mStockListCreatedDate; }
            set { mStockListCreatedDate = value; }
        }

        public int StockListUserID
        {
            get { return mStockListUserID; }
            set { mStockListUserID = value; }
        }

        public DateTime StockTakenDate
        {
            get { return mStockTakenDate; }
            set { mStockTakenDate = value; }
        }

        public int StockTakenUserID
        {
            get { return mStockTakenUserID; }
            set { mStockTakenUserID = value; }
        }

        public bool SaveStockSchedule()
        {
            bool OK = false;

            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();
            // The new schedule's ID comes from SdlSequence and is not stored back on this
            // instance.
            int ScheduleID = SdlSequence.GetNextValue("SdlStockSchedule");
            // Only the area and the scheduled date are written here. SaveStockList and
            // CompleteStockTake fill in the list-created and stock-taken columns later.
            sql = "INSERT INTO SdlStockSchedule (ScheduleID,StorageAreaID,ScheduledDateTime) VALUES (" + SBase.Utils.SQLSetIdStr(ScheduleID) + "," + SBase.Utils.SQLSetIdStr(mStorageAreaID) + ",@ScheduleDate)";
            try
            {
                myConn.Open();
                SqlCommand cmd = new SqlCommand(sql, myConn);
                cmd.Parameters.Add("@ScheduleDate", SqlDbType.DateTime).Value = mScheduleDate;
                cmd.ExecuteNonQuery();

                myConn.Close();
                OK = true;
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not save Stock Take Schedule", ex);
            }

            return OK;
        }

        /// <summary>
        /// Stamps the schedule with the current time and the user as the list's creator; no lines
        /// are written here. The method returns true even if no schedule has that ID, because the
        /// affected-row count is not checked.
        /// </summary>
        public static bool SaveStockList(int pScheduleID, int pActiveUserID, int pProductTypeStoreageAreasID)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();

            sql = "UPDATE SdlStockSchedule SET StockListCreatedDateTime=@CreatedDate,StockListUserID=" + SBase.Utils.SQLSetIdStr(pActiveUserID) + " WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID);
            try
            {
                myConn.Open();

                SqlCommand cmd = new SqlCommand(sql, myConn);
                cmd.Parameters.Add("@CreatedDate", SqlDbType.DateTime).Value = DateTime.Now;
                cmd.ExecuteNonQuery();
                myConn.Close();
                OK = true;

            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not save Stock Take List", ex);
            }
            return OK;
        }

        public static bool RemoveProductFromStockList(int pScheduleID, int pProductID)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();


            // Deletes every line for this product in the schedule. Returns false when nothing
            // matched.
            sql = "DELETE FROM SdlStockTake WHERE ScheduleID=" + SBase.Utils.SQLSetIdParm(pScheduleID)
                + " AND ProductID=" + SBase.Utils.SQLSetIdParm(pProductID);
            try
            {
                myConn.Open();

                OK = new SqlCommand(sql, myConn).ExecuteNonQuery() > 0;
                myConn.Close();

            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not remove product from Stock Take List", ex);
            }
            return OK;
        }

        /// <summary>
        /// The new line copies the schedule's storage area and scheduled date. Product type and
        /// subcategory are taken from the product lookups.
        /// </summary>
        public static bool AddProductToStockList(int pScheduleID, int pActiveUserID, int pProductID)
        {
            bool OK = false;
            int StorageAreaID = -1;
            DateTime ScheduleDate = DateTime.MinValue;
            string sql = "";
            SqlDataReader dr;
            SqlConnection myConn = SBase.Utils.newConnection();

            sql = "SELECT StorageAreaID, ScheduledDateTime FROM SdlStockSchedule "
                + " WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID);
            try
            {
                myConn.Open();
                SqlCommand cmd = new SqlCommand(sql, myConn);
                dr = cmd.ExecuteReader();
                // When the schedule does not exist, StorageAreaID stays -1 and the method returns
                // false below without inserting anything.
                if (dr.HasRows)
                {
                    dr.Read();
                    StorageAreaID = SBase.Utils.SQLGetId(dr, 0);
                    ScheduleDate = SBase.Utils.SQLGetDateTime(dr, 1);
                }
                // The connection is closed here and opened again for the insert.
                myConn.Close();

            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not load details for schedule " + pScheduleID.ToString(), ex);
            }
            if (StorageAreaID == -1)
            {
                return false;
            }

            int StockTakeID = SdlSequence.GetNextValue("SdlStockTake");


            // Unlike the lines built by CreateStockList, this insert leaves BalanceAvailable
            // unset. SaveStockTakeRecording fills it in when the count is recorded.
            sql = "INSERT INTO SdlStockTake (StockTakeID,ScheduleID,StorageAreaID,ScheduledDateTime,ProductTypeID,SubCategoryID,ProductID)"
                + "VALUES(" + SBase.Utils.SQLSetIdStr(StockTakeID) + "," + SBase.Utils.SQLSetIdStr(pScheduleID)
                + "," + SBase.Utils.SQLSetIdStr(StorageAreaID) + ",@ScheduleDate," + SBase.Utils.SQLSetIdStr(SdhProducts.GetProductTypeID(pProductID))
                + "," + SdhProducts.GetProduct(pProductID).SubCategoryID.ToString() + "," + SBase.Utils.SQLSetIdStr(pProductID) + ")";
            try
            {
                myConn.Open();

                SqlCommand cmd = new SqlCommand(sql, myConn);
                cmd.Parameters.Add("@ScheduleDate", SqlDbType.DateTime).Value = ScheduleDate;
                cmd.ExecuteNonQuery();
                myConn.Close();
                OK = true;

            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not create Stock Take List", ex);
            }
            return OK;
        }

        /// <summary>
        /// Marks the schedule completed. The taken date defaults to now when pStockTakenDate is
        /// null, which lets a caller give an earlier date.
        /// </summary>
        public static bool CompleteStockTake(int pScheduleID, int pActiveUserID, DateTime? pStockTakenDate = null)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();

            sql = "UPDATE SdlStockSchedule SET StockTakenDateTime=@TakenDate,StockTakenUserID=" + SBase.Utils.SQLSetIdStr(pActiveUserID)
                +" ,IsCompleted=" + SBase.Utils.SQLBoolean(true) + " WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID);
            try
            {
                myConn.Open();
                SqlCommand cmd = new SqlCommand(sql, myConn);
                cmd.Parameters.Add("@TakenDate", SqlDbType.DateTime).Value = pStockTakenDate ?? DateTime.Now;
                cmd.ExecuteNonQuery();
                myConn.Close();
                OK = true;
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not save Stock Take", ex);
            }
            return OK;
        }

        public static DataTable LoadStockTakes(bool pActive, string pSQLWhere = "", DateTime? pDate = null)
        {
            DataTable dt = new DataTable();
            try
            {
                var sql = new StringBuilder();
                sql.Append("SELECT");
                sql.Append("(SELECT SdlStorageAreas.Name FROM SdlStorageAreas WHERE SdlStorageAreas.AreaID = SdlStockSchedule.StorageAreaID)");
                sql.Append(",ScheduledDateTime");
                sql.Append(",StockListCreatedDateTime");
                sql.Append(",(SELECT SdUsers.Firstname + ' ' + SdUsers.Lastname FROM SdUsers WHERE SdUsers.UserID=SdlStockSchedule.StockListUserID)");
                sql.Append(",StockTakenDateTime");
                sql.Append(",(SELECT SdUsers.Firstname + ' ' + SdUsers.Lastname FROM SdUsers WHERE SdUsers.UserID=SdlStockSchedule.StockTakenUserID)");
                sql.Append(",ScheduleID");
                sql.Append(",IsCompleted");
                // Reads IsTransCreated from one line whose recorded units differ from its
                // available balance. When no such line exists, ISNULL returns true.
                sql.Append(",ISNULL((SELECT TOP 1 IsTransCreated FROM SdlStockTake WHERE SdlStockTake.ScheduleID=SdlStockSchedule.ScheduleID AND BalanceAvailable <> UnitsRecorded),").Append(SBase.Utils.SQLBoolean(true)).Append(")");
                sql.Append(",SdlStockSchedule.StorageAreaID");
                sql.Append(" FROM SdlStockSchedule");
                sql.Append(" WHERE IsActive=").Append(SBase.Utils.SQLBoolean(pActive)).Append(pSQLWhere);
                sql.Append(" ORDER BY ScheduleID DESC");

                using (var myConn = SBase.Utils.newConnection())
                {
                    myConn.Open();
                    using (var cmd = new SqlCommand(sql.ToString(), myConn))
                    {
                        // A CommandTimeout of 0 lets the query run with no time limit.
                        cmd.CommandTimeout = 0;
                        if (pDate != null)
                        {
                            cmd.Parameters.Add("@Date", SqlDbType.DateTime).Value = Convert.ToDateTime(pDate);
                        }
                        var ds = new DataSet();
                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                        // If the fill returns no table, the empty DataTable created at the start
                        // is returned.
                        if ((ds != null) && (ds.Tables != null) && (ds.Tables.Count > 0))
                        {
                            dt = ds.Tables[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load Stock Take List", ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns false both for a schedule that is not completed and for an ID with no row.
        /// </summary>
        public static bool IsCompleted(int pScheduleID)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();
            SqlDataReader dr;

            sql = "SELECT IsCompleted FROM SdlStockSchedule WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID);
            try
            {
                myConn.Open();

                SqlCommand cmd = new SqlCommand(sql, myConn);
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    OK = Convert.ToBoolean( dr[0]);
                }
                myConn.Close();

            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not find Stock List #" + pScheduleID.ToString(), ex);
            }
            return OK;
        }

        public static bool DeleteSchedule(int pScheduleID)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();

            // Continues only when exactly one row has this ID; otherwise it returns false without
            // writing.
            if (SBase.Utils.CountRows("SdlStockSchedule", "WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID)) != 1)
            {
                return false;
            }
            // This is a soft delete: the row stays with IsActive false, so LoadStockTakes(true) no
            // longer returns it.
            sql = "UPDATE SdlStockSchedule SET IsActive=" + SBase.Utils.SQLBoolean(false) + " WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID);
            try
            {
                myConn.Open();
                OK = new SqlCommand(sql, myConn).ExecuteNonQuery() == 1;

                myConn.Close();
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not delete Stock List", ex);
            }

            return OK;
        }

        /// <summary>
        /// Builds a schedule's whole list from the cached products that are active stock items and
        /// belong to the given storage area. All qualifying lines go into one INSERT statement.
        /// </summary>
        static private bool CreateStockList(int pScheduleID, int pActiveUserID, int pStorageAreaID, DateTime pScheduleDate, int pProductTypeStoreageAreasID)
        {
            bool OK = false;
            bool HadProducts = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();

            sql = "INSERT INTO SdlStockTake (StockTakeID,ScheduleID,StorageAreaID,ScheduledDateTime,ProductTypeID,SubCategoryID,ProductID,BalanceAvailable)";
            foreach (SdhProduct Prd in SdlCache.Products)
            {
                if (Prd.IsActive)
                {
                    if (Prd.IsStockItem)
                    {

                        // Starts from the product's main type and then checks category IDs 2 to 5
                        // in order. A later category whose first storage area is the requested one
                        // replaces the earlier choice. For example, if categories 3 and 5 both
                        // match, category 5's type is used.
                        SdhProductType pt = SdhProductTypes.getProductType(Prd.ProductTypeID);
                        SdhProductType pt2 = new SdhProductType();
                        SdhProductType pt3 = new SdhProductType();
                        SdhProductType pt4 = new SdhProductType();
                        SdhProductType pt5 = new SdhProductType();
                        if (Prd.CategoryID2 > 0)
                        {
                            pt2 = SdhProductTypes.getProductType(Prd.CategoryID2);
                            if (pt2.StorageAreas.Count > 0 && pt2.StorageAreas[0] == pStorageAreaID)
                            {
                                pt = pt2;
                            }
                        }
                        if (Prd.CategoryID3 > 0)
                        {
                            pt3 = SdhProductTypes.getProductType(Prd.CategoryID3);
                            if (pt3.StorageAreas.Count > 0 && pt3.StorageAreas[0] == pStorageAreaID)
                            {
                                pt = pt3;
                            }
                        }
                        if (Prd.CategoryID4 > 0)
                        {
                            pt4 = SdhProductTypes.getProductType(Prd.CategoryID4);
                            if (pt4.StorageAreas.Count > 0 && pt4.StorageAreas[0] == pStorageAreaID)
                            {
                                pt = pt4;
                            }
                        }
                        if (Prd.CategoryID5 > 0)
                        {
                            pt5 = SdhProductTypes.getProductType(Prd.CategoryID5);
                            if (pt5.StorageAreas.Count > 0 && pt5.StorageAreas[0] == pStorageAreaID)
                            {
                                pt = pt5;
                            }
                        }

                        // A product is included only when the chosen type's first storage area is
                        // the requested one. Any other areas in the type's list are ignored.
                        if (pt.StorageAreas.Count >= 1 && pt.StorageAreas[0] == pStorageAreaID)
                        {
                            // Each included product takes its own sequence value. Its balance in
                            // the area is captured as it stands when the list is created.
                            int StockTakeID = SdlSequence.GetNextValue("SdlStockTake");
                            decimal BalanceAvailable = SdhProducts.GetCurrentBalanceInStorageArea(Prd.ProductID, pStorageAreaID);
                            // Each product adds a SELECT of literal values followed by UNION ALL.
                            // Together they form one INSERT ... SELECT statement covering every
                            // line.
                            sql = sql + " SELECT " + SBase.Utils.SQLSetIdStr(StockTakeID) + "," + SBase.Utils.SQLSetIdStr(pScheduleID) + "," + SBase.Utils.SQLSetIdStr(pStorageAreaID)
                                + ",@ScheduleDate," + SBase.Utils.SQLSetIdStr(Prd.ProductTypeID) + "," + Prd.SubCategoryID.ToString() + "," + SBase.Utils.SQLSetIdStr(Prd.ProductID) + ","
                                + BalanceAvailable.ToString(System.Globalization.CultureInfo.InvariantCulture) + " UNION ALL ";
                            HadProducts = true;
                        }
                    }
                }
            }
            // Removes the trailing " UNION ALL ", which is 11 characters. When no product
            // qualified, the trimmed text is never executed because HadProducts stays false.
            sql = sql.Substring(0, sql.Length - 11);
            if (HadProducts)
            {
                try
                {
                    myConn.Open();

                    SqlCommand cmd = new SqlCommand(sql, myConn);
                    cmd.Parameters.Add("@ScheduleDate", SqlDbType.DateTime).Value = pScheduleDate;
                    cmd.ExecuteNonQuery();
                    myConn.Close();
                    OK = true;
                }
                catch (Exception ex)
                {
                    myConn.Close();
                    throw new Exception("Could not create Stock Take List", ex);
                }
            }
            // Returns false with no database write when no product qualified.
            return OK;
        }

        public static bool SaveStockTakeRecording(int pScheduleID, int pProductID, int pUserID, DateTime pDate, decimal pUnitsRecorded, int pStorageAreaID)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();
            // The schedule must already have at least one line; otherwise it returns false without
            // writing.
            if (SBase.Utils.CountRows("SdlStockTake", "WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID)) <= 0)
            {
                return false;
            }

            // The balance is read again at recording time and overwrites the value stored when the
            // list was created. The difference from UnitsRecorded therefore compares against stock
            // at the moment of counting.
            decimal BalanceAvailable = SdhProducts.GetCurrentBalanceInStorageArea(pProductID, pStorageAreaID);
            sql = "UPDATE SdlStockTake SET StockTakeDateTime=@Date,UserID=" + SBase.Utils.SQLSetIdStr(pUserID) + ",UnitsRecorded=" + pUnitsRecorded.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + ",BalanceAvailable=" + BalanceAvailable.ToString(System.Globalization.CultureInfo.InvariantCulture) + " WHERE ScheduleID=" + SBase.Utils.SQLSetIdStr(pScheduleID) + " AND ProductID=" + SBase.Utils.SQLSetIdStr(pProductID);
            try
            {
                myConn.Open();
                SqlCommand cmd = new SqlCommand(sql, myConn);
                cmd.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate;
                // False when the product has no line in this schedule. In that case nothing is
                // updated and the exclusion step is skipped.
                OK = cmd.ExecuteNonQuery() > 0;

                //exclude the stock level update transactions
                if (OK)
                {
                    try
                    {
                        //the date effective and cancel_.. criteria prevent updating the wrong transaction, since the datechanged is used as the date record to exclude;
                        //without them cancelled transactions would be suppressed and the actual stock would seem to disappear
                        sql = "UPDATE SdTransactions SET StockExcluded=" + SBase.Utils.SQLBoolean(true) + " WHERE ((SdTransactions.ProductID=" + pProductID.ToString()
                            + " AND SdTransactions.StorageAreaID=(SELECT StorageAreaID FROM SdlStockTake (NOLOCK) WHERE ScheduleID=" + pScheduleID.ToString()
                            + " AND ((SdlStockTake.ProductID=" + pProductID.ToString() + ") OR (SdlStockTake.ProductID=(SELECT ISNULL(ProductID,-1) FROM SdlProducts (NOLOCK)"
                            + " WHERE SmallUnitProductID=" + pProductID.ToString() + "))))) OR (SdTransactions.ProductID=(SELECT ISNULL(SmallUnitProductID,-1) FROM SdlProducts (NOLOCK)"
                            + " WHERE ProductID=" + pProductID.ToString() + ") AND SdTransactions.StorageAreaID=(SELECT StorageAreaID FROM SdlStockTake (NOLOCK) WHERE ScheduleID=" + pScheduleID.ToString()
                            +" AND ProductID=" + pProductID.ToString() + "))) AND (SdTransactions.Quantity > 0) AND (SdTransactions.ProductID IN"
                            +" (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.StockItem=" + SBase.Utils.SQLBoolean(true) + " OR SdlProducts.IsRecipe=" + SBase.Utils.SQLBoolean(true)
                            +" OR SdlProducts.IsSmallProduct=" + SBase.Utils.SQLBoolean(true) + ")) AND (SdTransactions.StockExcluded=" + SBase.Utils.SQLBoolean(false) + ") AND "
                            +"(((SdTransactions.StockUpdated=" + SBase.Utils.SQLBoolean(true) + ") AND (SdTransactions.Cancel_TransactionID IS NOT NULL)"
                            +" AND (SdTransactions.DateEffective<=DateChanged) AND (DateChanged<=@Date) AND (TransactionID < Cancel_TransactionID)) OR ((SdTransactions.StockUpdated=" + SBase.Utils.SQLBoolean(false)
                            +") AND (SdTransactions.Cancel_TransactionID IS NULL) AND (SdTransactions.DateEffective<=@Date)))";


                        // Runs on the same open connection. Any error in this step is caught and
                        // ignored, so the recorded count stays saved and OK remains true.
                        SqlCommand ccmd = new SqlCommand(sql, myConn);
                        ccmd.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate;
                        ccmd.ExecuteNonQuery();
                    }
                    catch { }
                }
                myConn.Close();
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not save Stock Take Recording", ex);
            }
            return OK;
        }

        /// <summary>
        /// Returns only schedules that have a stock-taken date, active or not, in ID order. The
        /// range covers whole days: from midnight at the start of pStartDate to 23:59:59 at the end
        /// of pEndDate.
        /// </summary>
        public static List<int> GetStockScheduleIDs(DateTime pStartDate, DateTime pEndDate)
        {
            List<int> mList = new List<int>();
            SqlDataReader dr;
            SqlConnection myConn = SBase.Utils.newConnection();

            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ScheduleID FROM SdlStockSchedule WHERE StockTakenDateTime IS NOT NULL"
                    + " AND StockTakenDateTime>=@StartDate AND StockTakenDateTime<=@EndDate ORDER BY ScheduleID", myConn);
                cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.Date.AddDays(1).AddSeconds(-1);

                myConn.Open();
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    mList.Add(SBase.Utils.SQLGetId(dr, 0));
                }
                dr.Close();
                myConn.Close();
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not load all the Levies", ex);
            }

            return mList;
        }
    }
}
