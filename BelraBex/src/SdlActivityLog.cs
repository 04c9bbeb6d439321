/*
 * Records and reads user activity entries in the SdActivities table and shapes them for display.
 * AddActivity and AddGroupActivity both funnel into addActivity, which takes a new ID from
 * SdlSequence and inserts one row stamped with the current time. GetActivities builds its WHERE
 * clause from whichever filter is given and returns raw rows. ActivitiesLoadWeb then filters those
 * rows by user and category and labels them with category names. LoadCategories supplies the
 * category choices, including the -1 "All" entry that ActivitiesLoadWeb treats as no filter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;
using static BelraBex.Structs;
using Newtonsoft.Json.Linq;

namespace BelraBex
{
    public class SdlActivityLog
    {

        /// <summary>
        /// Filter precedence: a positive pResID wins and matches Reservation or Conference rows
        /// tagged with that ID. Otherwise a non-empty pTableName matches POS rows whose description
        /// contains 'Table : ' followed by the name. Otherwise only the date range applies.
        /// pSearchDates matters only in the first two branches; the third always filters by date.
        /// </summary>
        public static List<ActivityDetails> GetActivities(DateTime pStart, DateTime pEnd, int pResID, string pTableName, bool pSearchDates)
        {
            List<ActivityDetails> activities = new List<ActivityDetails>();
            ActivityDetails activity = new ActivityDetails();
            SqlCommand vCmd;
            SqlConnection vConn = Utils.newConnection();
            try
            {
                SqlDataReader dr;
                String Qry = "SELECT UserID, Description, ActionDate, Category, Tag";
                if (!String.IsNullOrEmpty(pTableName))
                {
                    // The UserName column exists only for the ORDER BY in the table-name branch.
                    // The reader never reads it; names are looked up per row instead.
                    Qry += ",(SELECT ISNULL(FirstName,'') + ISNULL(LastName,'') FROM SdUsers WHERE SdUsers.UserID = SdActivities.UserID) AS UserName";
                }
                Qry += " FROM SdActivities";
                // This branch has no ORDER BY, so row order is left to the database.
                if (pResID > 0)
                {
                    Qry += " WHERE ((Category=@Category OR Category=@CategoryConf) AND Tag=@ResID)";
                    if (pSearchDates)
                    {
                        Qry += " AND (ActionDate >= @Start AND ActionDate <= @End)";
                    }
                }
                else if (!String.IsNullOrEmpty(pTableName))
                {
                    // The pattern is concatenated in SQL from the parameter, so the table name
                    // stays out of the query text. Any % or _ in the name still acts as a
                    // wildcard.
                    Qry += " WHERE (Description LIKE '%Table : ' + @TableName + '%' AND Category=@Category)";
                    if (pSearchDates)
                    {
                        Qry += " AND (ActionDate >= @Start AND ActionDate <= @End)";
                    }
                    Qry += " ORDER BY UserName,ActionDate";
                }
                else
                {
                    Qry += " WHERE (ActionDate >= @Start AND ActionDate <= @End) ORDER BY UserID,ActionDate DESC,Category,Tag DESC";
                }
                
                vConn.Open();
                vCmd = new SqlCommand(Qry, vConn);
                if (pResID > 0)
                {
                    // Both categories are bound, so entries for the tag logged as either
                    // Reservation or Conference are returned together.
                    vCmd.Parameters.Add("@Category", SqlDbType.Int).Value = (int)Enums.ActivityCategory.Reservation;
                    vCmd.Parameters.Add("@CategoryConf", SqlDbType.Int).Value = (int)Enums.ActivityCategory.Conference;
                    vCmd.Parameters.Add("@ResID", SqlDbType.Int).Value = pResID;
                }
                else if (!String.IsNullOrEmpty(pTableName))
                {
                    vCmd.Parameters.Add("@Category", SqlDbType.Int).Value = (int)Enums.ActivityCategory.POS;
                    vCmd.Parameters.Add("@TableName", SqlDbType.NVarChar).Value = pTableName;
                }
                // @Start and @End are always added, even when the query text does not use them.
                // The end bound is pushed to the last millisecond of pEnd's day so that later
                // times on that day are included: an end at 14:00 becomes 23:59:59.999 of the same
                // day.
                vCmd.Parameters.Add("@Start", SqlDbType.DateTime).Value = pStart.Date;
                vCmd.Parameters.Add("@End", SqlDbType.DateTime).Value = pEnd.Date.AddDays(1).AddMilliseconds(-1);
                dr = vCmd.ExecuteReader();
                while (dr.Read())
                {
                    activity = new ActivityDetails();
                    activity.UserID = Utils.SQLGetId(dr,0);
                    // The name comes from a separate SdlUsers lookup for every row, not from the
                    // query result.
                    activity.UserName = SdlUsers.getUserFirstLastName(activity.UserID);
                    activity.Description = Utils.SQLGetString(dr, 1);
                    activity.ActionDate = Utils.SQLGetDateTime(dr, 2);
                    activity.Category = Utils.SQLGetId(dr, 3);
                    activity.Tag = Utils.SQLGetId(dr, 4);
                    activities.Add(activity);
                }
                dr.Close();
                vConn.Close();
            }
            catch (Exception ex)
            {
                vConn.Close();
                throw new System.Exception("Could not load activity details", ex);
            }
            return activities;
        }

        public struct AddActivityData
        {
            public string Description { get; set; }
            public Enums.ActivityCategory Category { get; set; }
            public int Tag { get; set; }
            public int ActiveUserID { get; set; }
        }

        /// <summary>
        /// Public entry that writes a single activity row through addActivity.
        /// </summary>
        public static void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID)
        {
            addActivity(pDescription, pCategory, pTag, pUserID);
        }

        //This method writes all the activities for the main reservatio and the related reservations for a group
        public static void AddGroupActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID)
        {
            // A null result writes nothing and raises no error. Otherwise one row is written per
            // returned ID, each tagged with that ID rather than with pTag.
            List<int> ResIDs = SdhGroupReservation.GetGroupResIDs(pTag);
            if (ResIDs != null)
            {
                foreach (int id in ResIDs)
                {
                    addActivity(pDescription, pCategory, id, pUserID);
                }
            }
        }
        /// <summary>
        /// User, category and tag are formatted into the SQL text through Utils.SQLSetIdStr, and
        /// the description through Tables.SQLString. Only ActionDate is a parameter, set to the
        /// server's local time. The ID is taken from SdlSequence before the connection opens.
        /// Failures close the connection and are rethrown wrapped.
        /// </summary>
        private static void addActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID)
        {
            SqlConnection vConn = Utils.newConnection();
            try
            {
                int newID = SdlSequence.GetNextValue("SdActivities");
                String vQry = "INSERT INTO SdActivities (ActivityID,UserID,Description,ActionDate,Category,Tag)";
                vQry += " VALUES(" + Utils.SQLSetIdStr(newID) + "," + Utils.SQLSetIdStr(pUserID) + "," + Tables.SQLString("SdActivities", "Description", pDescription, false) + ",@ActionDate," + Utils.SQLSetIdStr((int)pCategory) + "," + Utils.SQLSetIdStr(pTag) + ")";
                vConn.Open();
                SqlCommand vCmd = new SqlCommand(vQry, vConn);
                vCmd.Parameters.Add("@ActionDate", SqlDbType.DateTime).Value = DateTime.Now;
                vCmd.ExecuteNonQuery();
                vConn.Close();
            }
            catch (Exception vEx)
            {
                vConn.Close();
                throw new System.Exception("Could not save activity details", vEx);
            }
        }

        public struct ActivityDatatableView
        {
            public int UserID;
            public string Description;
            public DateTime ActionDate;
            public string UserName;
            public int Category;
            public string CategoryName;
            public object Tag; 
        }

        public struct Categories
        {
            public int CategoryID;
            public string CategoryName;
        }

        /// <summary>
        /// Builds a fixed list that starts with -1 "All", which ActivitiesLoadWeb reads as no
        /// category filter. For the POSAdmin app, Conference and Reservation are left out, giving
        /// ten entries. Every other app gets all twelve entries in the order shown.
        /// </summary>
        public static List<Categories> LoadCategories(Enums.ShAppTypes pCurrentApp)
        {
            List<Categories> lstCategories = new List<Categories>();
            try
            {
                Categories Cat = new Categories();
                Cat.CategoryID = -1;
                Cat.CategoryName = "All";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.POS;
                Cat.CategoryName = "POS";
                lstCategories.Add(Cat);


                if (pCurrentApp != Enums.ShAppTypes.POSAdmin)
                {
                    Cat = new Categories();
                    Cat.CategoryID = (int)Enums.ActivityCategory.Conference;
                    Cat.CategoryName = "Conference";
                    lstCategories.Add(Cat);

                    Cat = new Categories();
                    Cat.CategoryID = (int)Enums.ActivityCategory.Reservation;
                    Cat.CategoryName = "Reservation";
                    lstCategories.Add(Cat);
                }

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.System;
                Cat.CategoryName = "System";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.Transaction;
                Cat.CategoryName = "Transaction";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.Contact;
                Cat.CategoryName = "Contact";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.Invoice;
                Cat.CategoryName = "Invoice";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.Stock;
                Cat.CategoryName = "Stock";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.Rates;
                Cat.CategoryName = "Rates";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.Account;
                Cat.CategoryName = "Account";
                lstCategories.Add(Cat);

                Cat = new Categories();
                Cat.CategoryID = (int)Enums.ActivityCategory.Reviews;
                Cat.CategoryName = "Reviews";
                lstCategories.Add(Cat);

                return lstCategories;
            }
            catch (Exception ex)
            {
                throw new System.Exception("Could not load Catagories", ex);
            }
        }

        /// <summary>
        /// Keeps an activity when its user matches or pUserID is zero or less, and its category
        /// matches or pCategoryID is negative. For example, user 0 with category -1 keeps every
        /// row, while user 7 with category -1 keeps only that user's rows. A category not handled
        /// below leaves CategoryName null. A null pActivities throws inside the loop and is
        /// rethrown wrapped.
        /// </summary>
        public static List<ActivityDatatableView> ActivitiesLoadWeb(List<ActivityDetails> pActivities,int pCategoryID,int pUserID)
        {
            try
            {
                List<ActivityDatatableView> lstActivities = new List<ActivityDatatableView>();
                ActivityDatatableView InvRow;


                foreach (ActivityDetails act in pActivities)
                {
                    InvRow = new ActivityDatatableView();
                    if ((act.UserID == pUserID || pUserID <= 0) && (act.Category == pCategoryID || pCategoryID < 0))
                    {
                        InvRow.UserName = act.UserName;
                        InvRow.ActionDate = act.ActionDate;
                        InvRow.Tag = (act.Tag > 0) ? act.Tag.ToString() : "";

                        // The category name is chosen by comparing the stored integer against each
                        // enum value in turn; the first match sets the label.
                        if (act.Category == (int)Enums.ActivityCategory.POS)
                        {
                            InvRow.CategoryName = "POS";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Reservation)
                        {
                            InvRow.CategoryName = "Reservation";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.System)
                        {
                            InvRow.CategoryName = "System";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Transaction)
                        {
                            InvRow.CategoryName = "Transaction";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Contact)
                        {
                            InvRow.CategoryName = "Contact";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Invoice)
                        {
                            InvRow.CategoryName = "Invoice";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Conference)
                        {
                            InvRow.CategoryName = "Conference";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Stock)
                        {
                            InvRow.CategoryName = "Stock";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Rates)
                        {
                            InvRow.CategoryName = "Rates";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Account)
                        {
                            InvRow.CategoryName = "Account";
                        }
                        else if (act.Category == (int)Enums.ActivityCategory.Reviews)
                        {
                            InvRow.CategoryName = "Reviews";
                        }
                        // Description and Category are copied for every kept row whether or not a
                        // label was found.
                        InvRow.Description = act.Description;
                        InvRow.Category = act.Category;
                        InvRow.Tag = act.Tag;
                        lstActivities.Add(InvRow);

                    }
                }
                return lstActivities;
            }
            catch (Exception Ex)
            {
                throw new System.Exception("Could not load list",Ex);
            }
        }
    }
}
