/*
 * Holds one payment device record (ID, model, name, port) and reads, writes and deletes it in the
 * PaymentDevices table. Loading reuses the calling instance as a scratch buffer: each row is
 * written into its fields and a shallow copy is added to the result, so after a load the instance
 * holds the last row read. Saving inserts with an ID from SdlSequence when the ID is not positive,
 * otherwise updates, and then reloads SdlCache.PaymentDevices. Database errors are logged rather
 * than thrown, so callers see them only as an empty list or false.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlPaymentDevices
    {
        int mPaymentDeviceID;
        int mModelID;
        string mName;
        int mPortNumber;

        public int PaymentDeviceID
        {
            get { return mPaymentDeviceID; }
            set { mPaymentDeviceID = value; }
        }

        public int ModelID
        {
            get { return mModelID; }
            set { mModelID = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public int PortNumber
        {
            get { return mPortNumber; }
            set { mPortNumber = value; }
        }

        public SdlPaymentDevices()
        {
            initNew();
        }

        /// <summary>
        /// ID -1 marks an unsaved device, which doSave inserts. ModelID starts at 1.
        /// </summary>
        private void initNew()
        {
            PaymentDeviceID = -1;
            ModelID = 1;
            Name = "";
            PortNumber = 0;
        }

        public bool Save()
        {
            return this.doSave();
        }

        /// <summary>
        /// Fills this instance from the matching row and returns it. If no row matches, the fields
        /// keep whatever they held before. An ID of 0 or less resets the fields to the defaults
        /// instead.
        /// </summary>
        public SdlPaymentDevices Load(int pPaymentDeviceID)
        {
            if (pPaymentDeviceID > 0)
                Load(" WHERE PaymentDeviceID=" + pPaymentDeviceID);
            else
                initNew();

            return this;
        }

        /// <summary>
        /// pWhere is appended to the SELECT as it stands, so it must start with WHERE or be empty.
        /// If reading fails partway, the rows read so far are returned.
        /// </summary>
        public List<SdlPaymentDevices> Load(string pWhere)
        {
            List<SdlPaymentDevices> lResult = new List<SdlPaymentDevices>();
            try
            {
                string lQuery = "SELECT PaymentDeviceID,ModelID,Name,PortNumber FROM PaymentDevices (NOLOCK) " + pWhere;
                using (SqlConnection lConn = Utils.newConnection())
                {
                    using (SqlCommand lCMD = new SqlCommand(lQuery, lConn))
                    {
                        lConn.Open();
                        using (SqlDataReader ldr = lCMD.ExecuteReader())
                        {
                            while (ldr.Read())
                            {
                                mPaymentDeviceID = Utils.SQLGetId(ldr, 0);
                                mModelID = Utils.SQLGetId(ldr, 1);
                                mName = Utils.SQLGetString(ldr, 2);
                                mPortNumber = Utils.SQLGetId(ldr, 3);
                                // MemberwiseClone is enough because every field is an int or a
                                // string, so later rows that overwrite this instance do not change
                                // earlier copies.
                                lResult.Add((SdlPaymentDevices)this.MemberwiseClone());
                            }
                        }
                    }
                }
            }
            catch (Exception lEx)
            {
                Utils.WriteLog(lEx, Utils.LogType.Database);
            }
            return lResult;
        }

        /// <summary>
        /// A throwaway instance is used because Load overwrites the fields of the instance it runs
        /// on.
        /// </summary>
        public static List<SdlPaymentDevices> LoadAll()
        {
            SdlPaymentDevices lDevice = new SdlPaymentDevices();
            return lDevice.Load("");
        }

        /// <summary>
        /// Uses only the argument, not this instance's ID. Returns false for an ID of 0 or less,
        /// when no row matches, or after a logged error.
        /// </summary>
        public bool Delete(int pPaymentDeviceID)
        {
            bool lResult = false;
            if (pPaymentDeviceID <= 0)
                return lResult;

            try
            {
                string lSQL = "DELETE FROM PaymentDevices WHERE PaymentDeviceID=" + pPaymentDeviceID;
                using (SqlConnection lConn = Utils.newConnection())
                {
                    using (SqlCommand lCMD = new SqlCommand(lSQL, lConn))
                    {
                        lConn.Open();
                        lResult = lCMD.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception lEx)
            {
                Utils.WriteLog(lEx, Utils.LogType.Database);
            }
            return lResult;
        }

        public static int CountDevicePort(int pPortNumber, int pPaymentDeviceID)
        {
            // Counts other devices on a port, leaving out the given device. For example, port 3
            // with ID 7 counts the devices on port 3 other than device 7, while a new device with
            // ID -1 leaves out nothing.
            return Utils.CountRows("PaymentDevices", "WHERE PortNumber = " + pPortNumber + " AND PaymentDeviceID <> " + pPaymentDeviceID);
        }

        private bool doSave()
        {
            bool lResult = false;
            // Kept so that a failed insert can put back the unsaved ID.
            int lOldID = mPaymentDeviceID;
            try
            {
                string lSQL = string.Empty;
                if (mPaymentDeviceID <= 0)
                {
                    // The sequence value is taken before the INSERT runs, so a failed insert still
                    // uses it up.
                    mPaymentDeviceID = SdlSequence.GetNextValue("PaymentDevices");
                    lSQL = "INSERT INTO PaymentDevices (PaymentDeviceID,ModelID,Name,PortNumber) VALUES (@PaymentDeviceID,@ModelID,@Name,@PortNumber)";
                }
                else lSQL = "UPDATE PaymentDevices SET ModelID=@ModelID,Name=@Name,PortNumber=@PortNumber WHERE PaymentDeviceID=@PaymentDeviceID";
                using (SqlConnection lConn = Utils.newConnection())
                {
                    using (SqlCommand lCMD = new SqlCommand(lSQL, lConn))
                    {
                        lCMD.Parameters.Add("@PaymentDeviceID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(mPaymentDeviceID);
                        lCMD.Parameters.Add("@ModelID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(mModelID);
                        lCMD.Parameters.Add("@Name", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mName, false);
                        lCMD.Parameters.Add("@PortNumber", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(mPortNumber);
                        lConn.Open();
                        lResult = lCMD.ExecuteNonQuery() > 0;
                    }
                }
                // Runs after both inserts and updates, even when no row was affected, but is
                // skipped when the write throws.
                SdlCache.PaymentDevices = SdlPaymentDevices.LoadAll();
            }
            catch (Exception lEx)
            {
                Utils.WriteLog(lEx, Utils.LogType.Database);
            }
            // Restores the old ID only after a failed insert, so the next Save inserts again with
            // a fresh sequence value instead of updating a row that does not exist.
            if (!lResult && lOldID <= 0)
                mPaymentDeviceID = lOldID;
            return lResult;
        }
    }
}
