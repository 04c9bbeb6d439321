/*
 * Tracks which devices run which application types in table Devices, and decides from the active
 * venue's license serial whether an application may run. MayExecuteApp Base64-decodes the serial,
 * splits it on '|', checks the venue name against a code rebuilt from the first segment, checks
 * the expiry in the fifth segment, and looks for the application type among the "type-amount"
 * segments after it. When a MAC address is given, it removes that device's existing row and counts
 * the rest against the purchased amount. This is why Save calls it first and then inserts a fresh
 * row. The other methods list, count and group the stored rows.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using SBase;
using LanteLio;

namespace BelraBex
{
    public partial class Devices
    {
        /// <summary>
        /// One Devices row: the sequence ID, the application type code and the device MAC address.
        /// </summary>
        public struct DeviceInfo
        {
            public int PrimaryID;
            public int AppType;
            public string MacAddress;
        }

        /// <summary>
        /// Outcome of the license check: MayExecute, plus the message to show when it is false; the
        /// message is empty when the app is allowed.
        /// </summary>
        public struct DeviceExecuteInfo
        {
            public bool MayExecute;
            public string ExecuteMessage;
        }
        
        /// <summary>
        /// Runs the license check first and returns its result unchanged when denied, without
        /// writing to the table. Because a passing check has already deleted any row for this MAC
        /// and type, the insert below re-registers the device rather than adding a duplicate.
        /// </summary>
        public static DeviceExecuteInfo Save(DeviceInfo pDeviceInfo)
        {
            DeviceExecuteInfo mDeviceExecuteInfo = MayExecuteApp(pDeviceInfo);
            if (!mDeviceExecuteInfo.MayExecute)
                return mDeviceExecuteInfo;

            string sql = string.Empty;
            SqlConnection myConnection = Utils.newConnection();
            // An empty MAC or a non-positive type is only logged; the check result is returned as
            // it stands and no row is written.
            if (string.IsNullOrEmpty(pDeviceInfo.MacAddress) || pDeviceInfo.AppType <= 0)
            {
                Utils.WriteLog("Device Info NOT VALID (AppType: " + pDeviceInfo.AppType.ToString() + 
                    " MacAddress: " + pDeviceInfo.MacAddress + ")", null, "Devices");
                return mDeviceExecuteInfo;
            }

            try
            { 
                // The new PrimaryID comes from SdlSequence for "Devices", and the MAC goes in as a
                // trimmed Char(50) parameter.
                SqlCommand myCommand = new SqlCommand("INSERT INTO Devices (PrimaryID, AppType, MacAddress) VALUES ( " + 
                                        Utils.SQLSetIdStr(SdlSequence.GetNextValue("Devices")) + "," + 
                                        Utils.SQLSetIdStr(pDeviceInfo.AppType) + ",@MAC)", 
                                        myConnection);
                myCommand.Parameters.Add("@MAC", System.Data.SqlDbType.Char, 50).Value = pDeviceInfo.MacAddress.Trim();
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            } catch (Exception ex) {
                Utils.WriteLog("Could not save Device Info (AppType: " + pDeviceInfo.AppType.ToString() + " MacAddress: " + 
                    pDeviceInfo.MacAddress + ")", ex, "Devices");

                // Failures are logged with the device details and rethrown wrapped; the finally
                // block closes the connection on every path.
                throw new Exception("Could not save Device Info", ex);
            } finally{
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return mDeviceExecuteInfo;
        }

        /// <summary>
        /// Deletes every row for this MAC and application type and returns true if at least one was
        /// removed. Invalid input is logged and returns false before any connection is created.
        /// </summary>
        public static bool Remove(string pMacAddr, int pAppType)
        {
            if (string.IsNullOrEmpty(pMacAddr) || pAppType <= 0)
            {
                Utils.WriteLog("Remove Device Info NOT VALID (AppType: " + pAppType.ToString() + 
                    " MacAddress: " + pMacAddr + ")", null, "Devices");
                return false;
            }

            bool mResult = false;
            string sql = string.Empty;
            SqlConnection myConnection = Utils.newConnection();

            try{
                // Only the MAC is parameterised; the type is an int, so its ToString holds digits
                // and an optional minus sign.
                SqlCommand myCommand = new SqlCommand("DELETE FROM Devices WHERE MacAddress=@MAC AND AppType=" + pAppType.ToString(), myConnection);
                myCommand.Parameters.Add("@MAC", System.Data.SqlDbType.Char, 50).Value = pMacAddr;
                myConnection.Open();
                mResult = myCommand.ExecuteNonQuery() > 0;
                myConnection.Close();
            } catch (Exception ex) {
                Utils.WriteLog("Could not DELETE Device Info (MacAddress: " + pMacAddr + " AppType:" + pAppType.ToString() + ")", ex, "Devices");

                throw new Exception("Could not save Device Info", ex);
            } finally{
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return mResult;
        }

        /// <summary>
        /// Reads every Devices row into a list in the order the reader returns them; an empty table
        /// gives an empty list.
        /// </summary>
        public static List<DeviceInfo> LoadAll()
        {
            string sqlCmd = string.Empty;
            SqlConnection myConnection = Utils.newConnection();
            SqlDataReader myDataReader;
            List<DeviceInfo> mList = new List<DeviceInfo>();
            DeviceInfo mInfo;

            try
            {
                SqlCommand myCommand = new SqlCommand("SELECT PrimaryID,AppType,MacAddress FROM Devices", myConnection);
                myConnection.Open();

                // Retrieve the resultset from the database
                myDataReader = myCommand.ExecuteReader();
                if (myDataReader.HasRows) {
                    while (myDataReader.Read()) {
                            mInfo = new DeviceInfo();
                            mInfo.PrimaryID = Utils.SQLGetId(myDataReader, 0);
                            mInfo.AppType = Utils.SQLGetId(myDataReader, 1);
                            mInfo.MacAddress = Utils.SQLGetString(myDataReader, 2);
                            mList.Add(mInfo);
                    }
                }
            } catch (Exception ex) {
                throw new Exception("Could not LoadAll Device Info",  ex);
            } finally {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return mList;
        }

        /// <summary>
        /// Counts devices per stored application type. Each type code is turned into a product enum
        /// by SdlSerial.getProductCodeEnum and kept only when that value is defined in
        /// Enums.ShAppTypes, so rows with unrecognised types are left out.
        /// </summary>
        public static List<ProductCountStruct> GetAllAppTypeCount()
        {
            string sqlCmd = string.Empty;
            SqlConnection myConnection = Utils.newConnection();
            SqlDataReader myDataReader;
            List<ProductCountStruct> mList = new List<ProductCountStruct>();
            ProductCountStruct mItem;

            try
            {
                SqlCommand myCommand = new SqlCommand("SELECT AppType,COUNT(*) FROM Devices GROUP BY AppType", myConnection);
                myConnection.Open();

                myDataReader = myCommand.ExecuteReader();
                if (myDataReader.HasRows) {
                    while (myDataReader.Read()) {
                        Enums.ShAppTypes mEnum = SdlSerial.getProductCodeEnum(Utils.SQLGetId(myDataReader, 0).ToString());
                        if (Enum.IsDefined(typeof(Enums.ShAppTypes), mEnum)) {
                            mItem = new ProductCountStruct();
                            mItem.EnumID = (int)mEnum;
                            mItem.ProductCode = mEnum.ToString();
                            mItem.Count = Utils.SQLGetId(myDataReader, 1);
                            mList.Add(mItem);
                        }
                    }
                }
            } catch (Exception ex) {
                throw new Exception("Could not LoadAll Device Info",  ex);
            } finally {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return mList;

        }

        /// <summary>
        /// COUNT(*) always returns one row, so the result is the number of devices with this type,
        /// or 0 when there are none.
        /// </summary>
        public static int GetAppCount(int pAppEnumID)
        {
            string sqlCmd = string.Empty;
            SqlConnection myConnection = Utils.newConnection();
            SqlDataReader myDataReader;
            
            int mResult = 0;

            try
            {
                SqlCommand myCommand = new SqlCommand("SELECT COUNT(*) FROM Devices WHERE AppType=" + pAppEnumID.ToString(), myConnection);
                myConnection.Open();

                myDataReader = myCommand.ExecuteReader();
                if (myDataReader.HasRows && myDataReader.Read())
                     mResult = Utils.SQLGetId(myDataReader, 0);
                
            } catch (Exception ex) {
                throw new Exception("Could not LoadAll Device Info",  ex);
            } finally {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }

            return mResult;

        }

        /// <summary>
        /// Overload without a MAC address: only the serial, venue name, expiry and product presence
        /// are checked. Device removal and the amount limit are skipped because both need a MAC.
        /// </summary>
        public static bool MayExecuteApp(int pAppEnumID)
        {
            return MayExecuteApp(new DeviceInfo() { AppType = pAppEnumID }).MayExecute;
        }

        /// <summary>
        /// Starts as allowed and returns early with MayExecute false and a message at the first
        /// failed check; reaching the end means every check passed.
        /// </summary>
        public static DeviceExecuteInfo MayExecuteApp(DeviceInfo pDeviceInfo)
        {
            DeviceExecuteInfo mExecuteInfo = new DeviceExecuteInfo();
            mExecuteInfo.MayExecute = true;
            mExecuteInfo.ExecuteMessage = "";

            string mProductDecrypted = "";
            DateTime mDate = DateTime.Today;

            // Decode serial number
            string mSerialDecrypted = DecodeSerial(SdlCache.ActiveVenue.ExpireValue);
            // Empty when the serial is not valid Base64, so an empty or malformed venue serial is
            // refused before any splitting.
            if(String.IsNullOrEmpty(mSerialDecrypted))
            {
                mExecuteInfo.MayExecute = false;
                mExecuteInfo.ExecuteMessage = "Serial number not valid for this venue.\n\nPlease contact Lordalia support.";
                return mExecuteInfo;
            }

            // Substring serial Information
	        string[] mSubstringSerial = SubstringSerial(mSerialDecrypted);

            // Any exception inside, such as a short segment, a non-numeric field or an impossible
            // date, is caught below and turned into a refusal instead of propagating.
            try
            {
                //Ensure we don't get an exception
                if (mSubstringSerial.Length <= 3)
                {
                    mExecuteInfo.MayExecute = false;
                    mExecuteInfo.ExecuteMessage = "Serial number not valid for this venue.\n\nPlease contact Lordalia support.";
                    return mExecuteInfo;
                }

                // Reconstruct product code part
                mProductDecrypted = "";
                // Rebuilds a four-character code from the first segment, taking its characters in
                // the order 3, 0, 2, 1; for example "abcd" gives "dacb". VenueNameMatchesSerial
                // repeats the same reordering.
                mProductDecrypted += mSubstringSerial[0].Substring(3,1);
                mProductDecrypted += mSubstringSerial[0].Substring(0,1);
                mProductDecrypted += mSubstringSerial[0].Substring(2,1);
                mProductDecrypted += mSubstringSerial[0].Substring(1,1);

                // Compare product code to name.  Should be able to handle conferencing vs conference as an example
                if (!VenueNameMatchesSerial(mSubstringSerial, SdlCache.ActiveVenue.Name))
                {
                    mExecuteInfo.MayExecute = false;
                    mExecuteInfo.ExecuteMessage = "Serial number not valid for this venue.\n\nPlease contact Lordalia support.";
                    return mExecuteInfo;
                }

                // Compare date to today's date
                int mDay = Convert.ToInt32(mSubstringSerial[4].Substring(0,2));
                int mMonth = Convert.ToInt32(mSubstringSerial[4].Substring(3,2));
                int mYear = Convert.ToInt32(mSubstringSerial[4].Substring(6,4));
                mDate = new DateTime(mYear, mMonth, mDay);
                // Only a date strictly before today counts as expired, so the serial still works
                // on its expiry day.
                if (mDate.Date < DateTime.Now.Date)
                {
                    mExecuteInfo.MayExecute = false;
                    mExecuteInfo.ExecuteMessage = "Your " + (SdlCache.ActiveVenue.IsTrail ? " trial " : " serial number ") + "has expired.\n\nPlease contact Lordalia support.";
                    return mExecuteInfo;
                }


                if (mSubstringSerial.Length > 4)
                {
                    String[] mProductAmount;
                    char[] mDelimiter = "-".ToCharArray();
                    mProductAmount = new string[0];
                    bool mFound = false;

                    // Segments from the sixth onward are "type-amount" pairs split on '-'. The
                    // loop stops at the first pair whose type equals the requested AppType and
                    // leaves its parts in mProductAmount; with exactly five segments it never runs
                    // and the type counts as not found.
                    for (int i = 5; i < mSubstringSerial.Length; i++)
                    {
                        mProductAmount = mSubstringSerial[i].Split(mDelimiter);
                        if (pDeviceInfo.AppType == Convert.ToInt32(mProductAmount[0]))
                        {
                            mFound = true;
                            break;
                        }
                    }

                    if (mFound)
                    {
                        // Found Product Type in serial.
                        if (mProductAmount.Length > 0 && !String.IsNullOrEmpty(pDeviceInfo.MacAddress))
                        {
                            // The device's own row is removed before counting, so a device that is
                            // already registered does not take up a slot against itself.
                            Remove(pDeviceInfo.MacAddress, pDeviceInfo.AppType);
                            int mProductCount = GetAppCount(pDeviceInfo.AppType);
                            
                            // If not 0 (FREE) you have purchased some.
                            // If AMOUNT is 0 then UNLIMITED

                            if (Convert.ToInt32(mProductAmount[1]) != 0 && mProductCount + 1 > Convert.ToInt32(mProductAmount[1]))
                            {
                                mExecuteInfo.MayExecute = false;
                                mExecuteInfo.ExecuteMessage = "You have reached your limit for this product.\n\nPlease contact Lordalia support.";
                                return mExecuteInfo;
                            }
                        }
                    }
                    else
                    {
                        // Product Type not part of serial.
                        mExecuteInfo.MayExecute = false;
                        mExecuteInfo.ExecuteMessage = "You are not registered for this product.\n\nThere may be an error with your license key, please contact Lordalia support.";
                        return mExecuteInfo;
                    }
                }
                else
                {
                    // Product Type not part of serial.
                    mExecuteInfo.MayExecute = false;
                    mExecuteInfo.ExecuteMessage = "You are not registered for any products.\n\nThere may be an error with your license key, please contact Lordalia support.";
                    return mExecuteInfo;
                }
            }

            catch (Exception ex)
            {
                // The exception is logged before being replaced by the generic refusal message.
                Utils.WriteLog(ex);
                mExecuteInfo.MayExecute = false;
                mExecuteInfo.ExecuteMessage = "Could not validate serial number for this venue.\n\nPlease contact Lordalia support.";
                return mExecuteInfo;
            }

            // No exceptions, product check out ok.
            return mExecuteInfo;        
        }

        #region Encrypting Serial

        /// <summary>
        /// Returns false when the text is null or not valid Base64, since Convert.FromBase64String
        /// throws for both; the decoded string itself is discarded.
        /// </summary>
        public static bool ValidEncryptedSerial(string pSerial)
        {
            try {
               byte[] encodedDataAsBytes = Convert.FromBase64String(pSerial);
               string returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
            }
            catch(Exception ex) {
               Utils.WriteLog(ex);
               return false;
            }
            return true;
        }

        /// <summary>
        /// Base64-decodes the serial and reads the bytes as UTF-8. Invalid input yields an empty
        /// string instead of an exception, and MayExecuteApp treats that as a refusal.
        /// </summary>
        public static string DecodeSerial(string pEncryptedSerial)
        {
            String mDecryptedResult = "";
            if (ValidEncryptedSerial(pEncryptedSerial))
            {
                // Decode serial number
                byte[] encodedDataAsBytes = Convert.FromBase64String(pEncryptedSerial);
                mDecryptedResult = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
            }
            return mDecryptedResult;
        }

        /// <summary>
        /// Split keeps empty parts, so the fixed segment positions that MayExecuteApp reads stay in
        /// place.
        /// </summary>
        public static string[] SubstringSerial(string pDecryptedSerial)
        {
            // Separate serial number into components by | pipe symbol
            char mDelimiter = '|';
            return pDecryptedSerial.Split(mDelimiter);

        }

        /// <summary>
        /// Throws if the first segment has fewer than four characters or the venue name is null;
        /// MayExecuteApp calls this inside its try, so either case becomes a refusal.
        /// </summary>
        public static bool VenueNameMatchesSerial(string[] pSubstringSerial, string pVenueName)
        {
            // Reconstruct product code part
            string mProductDecrypted = "";
            mProductDecrypted += pSubstringSerial[0].Substring(3,1);
            mProductDecrypted += pSubstringSerial[0].Substring(0,1);
            mProductDecrypted += pSubstringSerial[0].Substring(2,1);
            mProductDecrypted += pSubstringSerial[0].Substring(1,1);

            return pVenueName.StartsWith(mProductDecrypted);
        }

        #endregion //Encrypting Serial
    }
}
