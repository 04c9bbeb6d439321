/*
 * Reads and edits profile classes, the instances that belong to them, and the links between
 * contacts and instances. Each table name comes from SdlCache.GetSharedTableName. Instances point
 * to their class through ProfileClassID, and a contact is tied to an instance through a
 * SxContactProfileInstance row whose LinkID comes from SdlSequence. Each public write method
 * creates a new connection and passes it to a private counterpart that opens and closes it. Every
 * method wraps a failure in a new Exception that carries the original. The loaders fill a list
 * passed by reference and return whether at least one row was read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using SBase;

namespace BelraBex
{
    public class SdlProfiles
    {
        public SdlProfiles() { }

        #region class for information
        /// <summary>
        /// One row of the class table. mID is -1 when the id column is NULL, and mEnableMulti
        /// mirrors MultipleSelect, with NULL read as false.
        /// </summary>
        public class profileClass
        {
            public string mName;
            public int mID;
            public bool mEnableMulti;
        }

        /// <summary>
        /// One instance row, holding only its name and id; the owning class id is not kept.
        /// </summary>
        public class profileInstance
        {
            public string mName;
            public int mID;
        }

        #endregion class for information

        /// <summary>
        /// Puts a new list into the caller's variable, so any other reference to the old list is
        /// left unchanged. The result is sorted by ProfileClassID. An empty table gives an empty
        /// list and false.
        /// </summary>
        static public bool LoadClasses(ref List<profileClass> classes)
        {
            bool result = false;

            profileClass pClass;
            string SQLcmd;
            SqlConnection pSQLcon = Utils.newConnection();

            classes = new List<profileClass>();
            classes.Clear();

            SQLcmd = "SELECT [Name], ProfileClassID, MultipleSelect FROM " + SdlCache.GetSharedTableName("SdlProfileClasses") + " ORDER BY ProfileClassID";
            try
            {
                pSQLcon.Open();
                SqlCommand pSQLCommand = new SqlCommand(SQLcmd, pSQLcon);
                SqlDataReader pSQLrdr = pSQLCommand.ExecuteReader();
                while (pSQLrdr.Read())
                {
                    pClass = new profileClass();
                    //get class name
                    pClass.mName = pSQLrdr.IsDBNull(0) ? "" : pSQLrdr.GetString(0);
                    //class id
                    pClass.mID = pSQLrdr.IsDBNull(1) ? -1 : Utils.SQLGetId(pSQLrdr, 1);
                    //multi select
                    pClass.mEnableMulti = pSQLrdr.IsDBNull(2) ? false : pSQLrdr.GetBoolean(2);
                    classes.Add(pClass);
                    // Set once any row is read, so the return value means "at least one class
                    // exists", not "all rows loaded".
                    result = true;
                }
                pSQLrdr.Close();
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not load LoadClasses", mException);
            }
            return result;
        }
        /// <summary>
        /// Returns every instance whose ProfileClassID equals classID, in no guaranteed order
        /// because the query has no ORDER BY. A class with no instances gives an empty list and
        /// false.
        /// </summary>
        static public bool LoadInstances(int classID, ref List<profileInstance> instances)
        {
            bool result = false;

            profileInstance pInstance;
            SqlConnection pSQLcon = Utils.newConnection();
            string SQLcmd;
            try
            {
                instances = new List<profileInstance>();
                instances.Clear();
                SQLcmd = "SELECT [Name], ProfileInstanceID FROM " + SdlCache.GetSharedTableName("SdlProfileInstances") + " WHERE ProfileClassID = " + classID.ToString();

                pSQLcon.Open();
                SqlCommand pSQLCommand = new SqlCommand(SQLcmd, pSQLcon);
                SqlDataReader pSQLrdr = pSQLCommand.ExecuteReader();
                while (pSQLrdr.Read())
                {
                    pInstance = new profileInstance();
                    pInstance.mName = pSQLrdr.IsDBNull(0) ? "" : pSQLrdr.GetString(0);
                    pInstance.mID = pSQLrdr.IsDBNull(1) ? -1 : Utils.SQLGetId(pSQLrdr, 1);
                    instances.Add(pInstance);
                    result = true;
                }
                pSQLrdr.Close();
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not LoadInstances", mException);
            }
            return result;
        }

        /// <summary>
        /// Returns the name of the instance whose ProfileInstanceID matches the string passed in,
        /// or "" when no row matches. A null argument is sent as DBNull, which matches no row, so
        /// it also gives "". If several rows match, the last one read wins.
        /// </summary>
        static public string LoadInstanceName(string instanceID)
        {
            string InstanceName = "";

            SqlConnection pSQLcon = Utils.newConnection();
            try
            {
                string SQLcmd = "SELECT [Name] FROM " + SdlCache.GetSharedTableName("SdlProfileInstances") + " WHERE ProfileInstanceID = @ProfileInstanceID";

                pSQLcon.Open();
                SqlCommand pSQLCommand = new SqlCommand(SQLcmd, pSQLcon);
                pSQLCommand.Parameters.AddWithValue("@ProfileInstanceID", (object)instanceID ?? DBNull.Value);
                SqlDataReader pSQLrdr = pSQLCommand.ExecuteReader();
                while (pSQLrdr.Read())
                {
                    InstanceName = pSQLrdr.IsDBNull(0) ? "" : pSQLrdr.GetString(0);
                }
                pSQLrdr.Close();
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not LoadInstanceName", mException);
            }
            return InstanceName;
        }

        /// <summary>
        /// Unlike the other loaders, this one clears and refills the caller's list in place. The
        /// list must therefore be non-null, and a null list fails before the try block, so that
        /// error is not wrapped. It fills in the instance ids linked to the contact, with -1 for
        /// NULL ids.
        /// </summary>
        static public bool LoadInstanceValues(int contactID, ref List<int> instances)
        {
            bool result = false;

            int instanceID;
            SqlConnection pSQLcon = Utils.newConnection();
            instances.Clear();
            try
            {
                string SQLcmd = "SELECT ProfileInstanceID FROM " + SdlCache.GetSharedTableName("SxContactProfileInstance") + " WHERE ContactID = " + contactID.ToString();

                pSQLcon.Open();
                SqlCommand pSQLCommand = new SqlCommand(SQLcmd, pSQLcon);
                SqlDataReader pSQLrdr = pSQLCommand.ExecuteReader();
                while (pSQLrdr.Read())
                {
                    instanceID = pSQLrdr.IsDBNull(0) ? -1 : Utils.SQLGetId(pSQLrdr, 0);
                    instances.Add(instanceID);
                    result = true;
                }
                pSQLrdr.Close();
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not LoadInstanceValues", mException);
            }
            return result;
        }

        /// <summary>
        /// Public wrapper that supplies a fresh connection. The private overload returns true when
        /// at least one class row was renamed, and false for an unknown classID.
        /// </summary>
        static public bool Class_Rename(int classID, string name)
        {
            return Class_Rename(classID, name, Utils.newConnection());
        }
        static private bool Class_Rename(int classID, string name, SqlConnection pSQLcon)
        {
            bool result = false;

            try
            {
                pSQLcon.Open();

                SqlCommand pSQLcmdInsert = new SqlCommand("UPDATE " + SdlCache.GetSharedTableName("SdlProfileClasses") + " SET [Name] = @Name WHERE ProfileClassID = " + classID.ToString(), pSQLcon);
                pSQLcmdInsert.Parameters.Add("@Name", SqlDbType.VarChar).Value = name;
                result = pSQLcmdInsert.ExecuteNonQuery() > 0;
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not Class_Rename", mException);
            }
            return result;
        }

        /// <summary>
        /// Sets the MultipleSelect bit that LoadClasses returns as mEnableMulti; returns false when
        /// no class has this id.
        /// </summary>
        static public bool Class_ChangeMulti(int classID, bool multi)
        {
            return class_ChangeMulti(classID, multi, Utils.newConnection());
        }
        static private bool class_ChangeMulti(int classID, bool multi, SqlConnection pSQLcon)
        {
            bool result = false;

            try
            {
                pSQLcon.Open();

                SqlCommand pSQLcmdInsert = new SqlCommand("UPDATE " + SdlCache.GetSharedTableName("SdlProfileClasses") + " SET MultipleSelect = @MultipleSelect WHERE ProfileClassID = " + classID.ToString(), pSQLcon);
                pSQLcmdInsert.Parameters.Add("@MultipleSelect", SqlDbType.Bit).Value = multi;
                result = pSQLcmdInsert.ExecuteNonQuery() > 0;
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not class_ChangeMulti", mException);
            }
            return result;
        }



        /// <summary>
        /// Renames one instance by id; returns true only if a row was updated.
        /// </summary>
        static public bool Instance_Rename(int instanceID, string name)
        {
            return instance_Rename(instanceID, name, Utils.newConnection());
        }
        static private bool instance_Rename(int instanceID, string name, SqlConnection pSQLcon)
        {
            bool result = false;

            try
            {
                pSQLcon.Open();

                SqlCommand pSQLcmdInsert = new SqlCommand("UPDATE " + SdlCache.GetSharedTableName("SdlProfileInstances") + " SET [Name] = @Name WHERE ProfileInstanceID = " + instanceID.ToString(), pSQLcon);
                pSQLcmdInsert.Parameters.Add("@Name", SqlDbType.VarChar).Value = name;
                result = pSQLcmdInsert.ExecuteNonQuery() > 0;
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not instance_Rename", mException);
            }
            return result;
        }

        /// <summary>
        /// Applies the difference between two id lists to a contact's links. Ids only in
        /// newInstances get a new link row, ids only in oldInstances lose theirs, and ids in both
        /// are left alone. Example: old {1,2} and new {2,3} inserts a link for 3 and deletes the
        /// link for 1.
        /// </summary>
        static public bool SaveInstanceValues(int contactID, List<int> oldInstances, List<int> newInstances)
        {
            return saveInstanceValues(contactID, oldInstances, newInstances, Utils.newConnection());
        }
        /// <summary>
        /// The result reflects only the last statement that ran, and it stays false when the lists
        /// hold the same ids. Each statement opens and closes the shared connection, and there is
        /// no transaction, so an exception partway through leaves the earlier inserts and deletes
        /// in place.
        /// </summary>
        static private bool saveInstanceValues(int contactID, List<int> oldInstances, List<int> newInstances, SqlConnection pSQLcon)
        {
            bool result = false;

            int linkID;
            try
            {
                foreach (int instanceID in newInstances)
                {
                    // Membership is checked only against oldInstances, so an id that appears twice
                    // in newInstances and not in oldInstances is inserted once for each time it
                    // appears.
                    if (!oldInstances.Contains(instanceID))
                    {
                        pSQLcon.Open();
                        linkID = SdlSequence.GetNextValue("SxContactProfileInstance");
                        // A negative sequence value skips this insert without error and leaves
                        // result unchanged.
                        if (linkID >= 0)
                        {
                            SqlCommand pSQLcmdInsert = new SqlCommand("INSERT INTO " + SdlCache.GetSharedTableName("SxContactProfileInstance") + " (LinkID, ContactID, ProfileInstanceID) " +
                                                                        " VALUES (@LinkID,@ContactID,@ProfileInstanceID)", pSQLcon);
                            pSQLcmdInsert.Parameters.Add("@LinkID", SqlDbType.Int).Value = Utils.SQLSetIdParm(linkID);
                            pSQLcmdInsert.Parameters.Add("@ContactID", SqlDbType.Int).Value = Utils.SQLSetIdParm(contactID);
                            pSQLcmdInsert.Parameters.Add("@ProfileInstanceID", SqlDbType.Int).Value = Utils.SQLSetIdParm(instanceID);
                            result = pSQLcmdInsert.ExecuteNonQuery() > 0;
                        }
                        pSQLcon.Close();
                    }
                }
                foreach (int instanceID in oldInstances)
                {
                    if (!newInstances.Contains(instanceID))
                    {
                        pSQLcon.Open();
                        // Removes every link row for this contact and instance pair, not just one.
                        SqlCommand pSQLcmdDelete = new SqlCommand("DELETE FROM " + SdlCache.GetSharedTableName("SxContactProfileInstance") + " WHERE ContactID = " + contactID.ToString() + "AND ProfileInstanceID = " + instanceID.ToString(), pSQLcon);
                        result = pSQLcmdDelete.ExecuteNonQuery() > 0;
                        pSQLcon.Close();
                    }
                }
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not saveInstanceValues", mException);
            }
            return result;
        }

        static public bool Instance_Delete(int instanceID)
        {
            return instance_Delete(instanceID, Utils.newConnection());
        }
        /// <summary>
        /// Removes the instance's contact links first, then the instance row, with the connection
        /// closed and reopened between them. The returned value comes only from the second delete,
        /// so it is true when the instance row existed, whether or not it had links. With no
        /// transaction, a failure in the second delete leaves the links already removed.
        /// </summary>
        static private bool instance_Delete(int instanceID, SqlConnection pSQLcon)
        {
            bool result = false;

            try
            {
                pSQLcon.Open();
                SqlCommand pSQLcmdDelete = new SqlCommand("DELETE FROM " + SdlCache.GetSharedTableName("SxContactProfileInstance") + " WHERE ProfileInstanceID = " + instanceID.ToString(), pSQLcon);
                result = pSQLcmdDelete.ExecuteNonQuery() > 0;

                pSQLcon.Close();
                pSQLcon.Open();

                SqlCommand pSQLcmdDelete2 = new SqlCommand("DELETE FROM " + SdlCache.GetSharedTableName("SdlProfileInstances") + " WHERE ProfileInstanceID = " + instanceID.ToString(), pSQLcon);
                result = pSQLcmdDelete2.ExecuteNonQuery() > 0;
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not instance_Delete", mException);
            }
            return result;
        }
        static public bool Class_Delete(int classID)
        {
            return class_Delete(classID, Utils.newConnection());
        }
        /// <summary>
        /// Deletes only the class row; the class's instances and their contact links are not
        /// touched here.
        /// </summary>
        static private bool class_Delete(int classID, SqlConnection pSQLcon)
        {
            bool result = false;

            try
            {
                pSQLcon.Open();
                SqlCommand pSQLcmdDelete = new SqlCommand("DELETE FROM " + SdlCache.GetSharedTableName("SdlProfileClasses") + " WHERE ProfileClassID = " + classID.ToString(), pSQLcon);
                result = pSQLcmdDelete.ExecuteNonQuery() > 0;
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not class_Delete", mException);
            }
            return result;
        }

        static public bool InsertClass(string name)
        {
            return insertClass(name, Utils.newConnection());
        }
        /// <summary>
        /// The new class gets an id from the sequence and only a name; MultipleSelect is left to
        /// the table, and LoadClasses reads a NULL there as false. A negative sequence value means
        /// nothing is inserted and false is returned.
        /// </summary>
        static private bool insertClass(string name, SqlConnection pSQLcon)
        {
            bool result = false;

            try
            {
                pSQLcon.Open();
                int classID = SdlSequence.GetNextValue("SdlProfileClasses");
                if (classID >= 0)
                {
                    SqlCommand pSQLcmdInsert = new SqlCommand("INSERT INTO " + SdlCache.GetSharedTableName("SdlProfileClasses") + " (ProfileClassID, [Name]) " +
                                                                    " VALUES (@ProfileClassID,@Name)", pSQLcon);
                    pSQLcmdInsert.Parameters.Add("@ProfileClassID", SqlDbType.Int).Value = Utils.SQLSetIdParm(classID);
                    pSQLcmdInsert.Parameters.Add("@Name", SqlDbType.VarChar).Value = name;
                    result = pSQLcmdInsert.ExecuteNonQuery() > 0;
                }
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not insert Class", mException);
            }
            return result;
        }

        static public bool InsertInstance(string name, int classID)
        {
            return insertInstance(name, classID, Utils.newConnection());
        }
        /// <summary>
        /// Same pattern as insertClass, with the new instance tied to classID; false when the
        /// sequence value is negative or no row was inserted.
        /// </summary>
        static private bool insertInstance(string name, int classID, SqlConnection pSQLcon)
        {
            bool result = false;

            try
            {
                pSQLcon.Open();
                int instanceID = SdlSequence.GetNextValue("SdlProfileInstances");
                if (instanceID >= 0)
                {
                    SqlCommand pSQLcmdInsert = new SqlCommand("INSERT INTO " + SdlCache.GetSharedTableName("SdlProfileInstances") + " (ProfileInstanceID, [Name], ProfileClassID) " +
                                                                    " VALUES (@ProfileInstanceID,@Name,@ProfileClassID)", pSQLcon);
                    pSQLcmdInsert.Parameters.Add("@ProfileInstanceID", SqlDbType.Int).Value = Utils.SQLSetIdParm(instanceID);
                    pSQLcmdInsert.Parameters.Add("@Name", SqlDbType.VarChar).Value = name;
                    pSQLcmdInsert.Parameters.Add("@ProfileClassID", SqlDbType.Int).Value = Utils.SQLSetIdParm(classID);
                    result = pSQLcmdInsert.ExecuteNonQuery() > 0;
                }
                pSQLcon.Close();
            }
            catch (Exception mException)
            {
                pSQLcon.Close();
                throw new Exception("Could not get insertInstance", mException);
            }
            return result;
        }

    }
}
