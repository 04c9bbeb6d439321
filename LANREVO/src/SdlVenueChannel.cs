/*
 * Holds one venue's settings for one channel, mirroring a row of SdVenueChannels, plus the rate
 * names linked to that pair in SxChannelRates. load resets the mapped fields and reads the row. It
 * then reads the rate list and the contract flag. save writes the row back by deleting it and
 * inserting it again inside one transaction. The static update helpers load a fresh instance,
 * change a few fields and save it, so fields they do not touch keep their stored values. Other
 * static methods look up, delete or read rows in SdVenueChannels, SxChannelRates and SXRateCodes
 * by venue and channel ID.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace LANREVO
{
    #region Classes

    /// <summary>
    /// Serializable, so a serialized copy carries every field, including the rate list. IDs use -1
    /// for "not set". load, save, Delete and loadChannelRateNames all treat an ID of zero or less
    /// as invalid.
    /// </summary>
    [Serializable()]
    public class SdlVenueChannel
    {
        #region Variables

        /// <summary>
        /// Starts at -1 and is restored to -1 by initNew. save refuses to write while this or
        /// mChannelID is zero or below.
        /// </summary>
        private int mVenueID = -1;
        private int mChannelID = -1;

        /// <summary>
        /// Read with GetFloat and written as SqlDbType.Real, so it stays single precision end to
        /// end. A null column loads as 0.
        /// </summary>
        private float mCommissionPerc = 0.0f;
        /// <summary>
        /// Both commission amounts are read through SdlDB.SQLGetDecimal and written as
        /// SqlDbType.Decimal parameters.
        /// </summary>
        private decimal mCommAmount = 0;
        private decimal mCommMonthly = 0;

        /// <summary>
        /// Handled the same way as the commission percentage: real in both directions, and 0 when
        /// the column is null.
        /// </summary>
        private float mDepositPerc = 0.0f;

        /// <summary>
        /// First rate slot. Every update helper sets the name and its ID together.
        /// </summary>
        private int mRateNameID = -1;
        /// <summary>
        /// Company counterpart of slot one, stored in its own CompanyRateName columns.
        /// </summary>
        private int mCompanyRateNameID = -1;

        /// <summary>
        /// save refuses to write while this is zero or less. load sets it to 2 when it builds a
        /// default record for the channels it lets through without a row.
        /// </summary>
        private int mIntegratorID = -1;

        /// <summary>
        /// initNew restores this default. The update helpers replace it only when given a non-empty
        /// symbol, which they trim first.
        /// </summary>
        private string mCurrencySymbol = "R";
        private string mRateName = "";
        private string mCompanyRateName = "";
        private string mIncludedPriceText = "";
        private string mCompanyIncludedPriceText = "";
        /// <summary>
        /// Also the key that GetFaceBookChannelIDVenueID searches on, first in SdVenueChannels and
        /// then in SdChannels.
        /// </summary>
        private string mFacebookPageID = "";
        /// <summary>
        /// Not selected by load, not written by save and not reset by initNew. It keeps whatever
        /// value the instance last had, even across a reload.
        /// </summary>
        private bool mSpecialsApply = false;
        /// <summary>
        /// Replaced by load with the rows from SxChannelRates for this venue and channel. save
        /// never writes it back.
        /// </summary>
        private List<VenueChannelRatesStruct> mRates = new List<VenueChannelRatesStruct>();

        /// <summary>
        /// Slots two to four repeat slot one's name, included-price text and ID. Their database
        /// columns are spelled IncludedInPriceText, not IncludedPriceText.
        /// </summary>
        private string mRateName2 = "";
        private string mIncludedPriceText2 = "";
        private int mRateNameID2 = -1;
        private string mRateName3 = "";
        private string mIncludedPriceText3 = "";
        private int mRateNameID3 = -1;
        private string mRateName4 = "";
        private string mIncludedPriceText4 = "";
        private int mRateNameID4 = -1;

        /// <summary>
        /// Company versions of slots two to four, saved and loaded alongside the venue slots.
        /// </summary>
        private string mCompanyRateName2 = "";
        private string mCompanyIncludedPriceText2 = "";
        private int mCompanyRateNameID2 = -1;
        private string mCompanyRateName3 = "";
        private string mCompanyIncludedPriceText3 = "";
        private int mCompanyRateNameID3 = -1;
        private string mCompanyRateName4 = "";
        private string mCompanyIncludedPriceText4 = "";
        private int mCompanyRateNameID4 = -1;
        /// <summary>
        /// Like SpecialsApply, these flags are neither loaded, saved nor reset by initNew.
        /// </summary>
        private bool mSpecialsApply2 = false;
        private bool mSpecialsApply3 = false;
        private bool mSpecialsApply4 = false;

        /// <summary>
        /// Public as well as exposed through AcceptedContract. load fills it from ChannelContracts
        /// only when a row was found, and save does not write it.
        /// </summary>
        public bool mAcceptedContract = false;

        /// <summary>
        /// The minimum-stay and close-on-arrival/departure fields live only in memory. load and
        /// save never touch them, and initNew leaves them as they were.
        /// </summary>
        private int mMinimumStay = 0;
        private int mMinimumStay2 = 0;
        private int mMinimumStay3 = 0;
        private int mMinimumStay4 = 0;
        private bool mCloseOnArrival = false;
        private bool mCloseOnArrival2 = false;
        private bool mCloseOnArrival3 = false;
        private bool mCloseOnArrival4 = false;
        private bool mCloseOnDeparture = false;
        private bool mCloseOnDeparture2 = false;
        private bool mCloseOnDeparture3 = false;
        private bool mCloseOnDeparture4 = false;

        /// <summary>
        /// Read from column 33 by load and written as a bit by save. SaveCommissions reads the same
        /// column directly, without building an instance.
        /// </summary>
        public bool SaveComms { get; set; }
        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the same public field, so setting either one changes both.
        /// </summary>
        public bool AcceptedContract
        {
            get { return mAcceptedContract; }
            set { mAcceptedContract = value; }
        }

        public string FacebookPageID
        {
            get { return mFacebookPageID; }
            set { mFacebookPageID = value; }
        }

        public int CompanyRateNameID
        {
            get { return mCompanyRateNameID; }
            set { mCompanyRateNameID = value; }
        }

        public int RateNameID
        {
            get { return mRateNameID; }
            set { mRateNameID = value; }
        }

        public int VenueID
        {
            get { return mVenueID; }
            set { mVenueID = value; }
        }

        public int ChannelID
        {
            get { return mChannelID; }
            set { mChannelID = value; }
        }

        public int IntegratorID
        {
            get { return mIntegratorID; }
            set { mIntegratorID = value; }
        }

        public float CommissionPerc
        {
            get { return mCommissionPerc; }
            set { mCommissionPerc = value; }
        }

        public decimal CommAmount
        {
            get { return mCommAmount; }
            set { mCommAmount = value; }
        }

        public decimal CommMonthly
        {
            get { return mCommMonthly; }
            set { mCommMonthly = value; }
        }

        public float DepositPerc
        {
            get { return mDepositPerc; }
            set { mDepositPerc = value; }
        }

        public string CurrencySymbol
        {
            get { return mCurrencySymbol; }
            set { mCurrencySymbol = value; }
        }

        public string RateName
        {
            get { return mRateName; }
            set { mRateName = value; }
        }

        public string CompanyRateName
        {
            get { return mCompanyRateName; }
            set { mCompanyRateName = value; }
        }

        public string IncludedPriceText
        {
            get { return mIncludedPriceText; }
            set { mIncludedPriceText = value; }
        }

        public string CompanyIncludedPriceText
        {
            get { return mCompanyIncludedPriceText; }
            set { mCompanyIncludedPriceText = value; }
        }

        public bool SpecialsApply
        {
            get { return mSpecialsApply; }
            set { mSpecialsApply = value; }
        }

        public bool SpecialsApply2
        {
            get { return mSpecialsApply2; }
            set { mSpecialsApply2 = value; }
        }

        public bool SpecialsApply3
        {
            get { return mSpecialsApply3; }
            set { mSpecialsApply3 = value; }
        }

        public bool SpecialsApply4
        {
            get { return mSpecialsApply4; }
            set { mSpecialsApply4 = value; }
        }

        public string RateName2
        {
            get { return mRateName2; }
            set { mRateName2 = value; }
        }

        public string IncludedPriceText2
        {
            get { return mIncludedPriceText2; }
            set { mIncludedPriceText2 = value; }
        }

        public int RateNameID2
        {
            get { return mRateNameID2; }
            set { mRateNameID2 = value; }
        }

        public string RateName3
        {
            get { return mRateName3; }
            set { mRateName3 = value; }
        }

        public string IncludedPriceText3
        {
            get { return mIncludedPriceText3; }
            set { mIncludedPriceText3 = value; }
        }

        public int RateNameID3
        {
            get { return mRateNameID3; }
            set { mRateNameID3 = value; }
        }

        public string RateName4
        {
            get { return mRateName4; }
            set { mRateName4 = value; }
        }

        public string IncludedPriceText4
        {
            get { return mIncludedPriceText4; }
            set { mIncludedPriceText4 = value; }
        }

        public int RateNameID4
        {
            get { return mRateNameID4; }
            set { mRateNameID4 = value; }
        }

        public string CompanyRateName2
        {
            get { return mCompanyRateName2; }
            set { mCompanyRateName2 = value; }
        }

        public string CompanyIncludedPriceText2
        {
            get { return mCompanyIncludedPriceText2; }
            set { mCompanyIncludedPriceText2 = value; }
        }

        public int CompanyRateNameID2
        {
            get { return mCompanyRateNameID2; }
            set { mCompanyRateNameID2 = value; }
        }

        public string CompanyRateName3
        {
            get { return mCompanyRateName3; }
            set { mCompanyRateName3 = value; }
        }

        public string CompanyIncludedPriceText3
        {
            get { return mCompanyIncludedPriceText3; }
            set { mCompanyIncludedPriceText3 = value; }
        }

        public int CompanyRateNameID3
        {
            get { return mCompanyRateNameID3; }
            set { mCompanyRateNameID3 = value; }
        }

        public string CompanyRateName4
        {
            get { return mCompanyRateName4; }
            set { mCompanyRateName4 = value; }
        }

        public string CompanyIncludedPriceText4
        {
            get { return mCompanyIncludedPriceText4; }
            set { mCompanyIncludedPriceText4 = value; }
        }

        public int CompanyRateNameID4
        {
            get { return mCompanyRateNameID4; }
            set { mCompanyRateNameID4 = value; }
        }

        /// <summary>
        /// Setting replaces the list reference. The next load discards it for a freshly read list.
        /// </summary>
        public List<VenueChannelRatesStruct> Rates
        {
            get { return mRates; }
            set { mRates = value; }
        }

        /// <summary>
        /// Like the fields behind them, these values are not part of load or save.
        /// </summary>
        public int MinimumStay
        {
            get { return mMinimumStay; }
            set { mMinimumStay = value; }
        }

        public int MinimumStay2
        {
            get { return mMinimumStay2; }
            set { mMinimumStay2 = value; }
        }

        public int MinimumStay3
        {
            get { return mMinimumStay3; }
            set { mMinimumStay3 = value; }
        }

        public int MinimumStay4
        {
            get { return mMinimumStay4; }
            set { mMinimumStay4 = value; }
        }

        public bool CloseOnArrival
        {
            get { return mCloseOnArrival; }
            set { mCloseOnArrival = value; }
        }

        public bool CloseOnArrival2
        {
            get { return mCloseOnArrival2; }
            set { mCloseOnArrival2 = value; }
        }

        public bool CloseOnArrival3
        {
            get { return mCloseOnArrival3; }
            set { mCloseOnArrival3 = value; }
        }

        public bool CloseOnArrival4
        {
            get { return mCloseOnArrival4; }
            set { mCloseOnArrival4 = value; }
        }

        public bool CloseOnDeparture
        {
            get { return mCloseOnDeparture; }
            set { mCloseOnDeparture = value; }
        }

        public bool CloseOnDeparture2
        {
            get { return mCloseOnDeparture2; }
            set { mCloseOnDeparture2 = value; }
        }

        public bool CloseOnDeparture3
        {
            get { return mCloseOnDeparture3; }
            set { mCloseOnDeparture3 = value; }
        }

        public bool CloseOnDeparture4
        {
            get { return mCloseOnDeparture4; }
            set { mCloseOnDeparture4 = value; }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Puts back the defaults of every field that load reads, plus AcceptedContract, SaveComms
        /// and a new empty rate list. The SpecialsApply, MinimumStay and CloseOn* fields are not
        /// reset.
        /// </summary>
        private void initNew()
        {
            mVenueID = -1;
            mChannelID = -1;

            mRateNameID = -1;
            mCompanyRateNameID = -1;
            mIntegratorID = -1;

            mCommissionPerc = 0.0f;
            mCommAmount = 0;
            mCommMonthly = 0;
            mDepositPerc = 0.0f;
            mCurrencySymbol = "R";

            mRateName = "";
            mCompanyRateName = "";
            mIncludedPriceText = "";
            mCompanyIncludedPriceText = "";
            mFacebookPageID = "";
            mRateName2 = "";
            mIncludedPriceText2 = "";
            mRateNameID2 = -1;
            mRateName3 = "";
            mIncludedPriceText3 = "";
            mRateNameID3 = -1;
            mRateName4 = "";
            mIncludedPriceText4 = "";
            mRateNameID4 = -1;

            mCompanyRateName2 = "";
            mCompanyIncludedPriceText2 = "";
            mCompanyRateNameID2 = -1;
            mCompanyRateName3 = "";
            mCompanyIncludedPriceText3 = "";
            mCompanyRateNameID3 = -1;
            mCompanyRateName4 = "";
            mCompanyIncludedPriceText4 = "";
            mCompanyRateNameID4 = -1;

            mAcceptedContract = false;
            SaveComms = false;

            mRates = new List<VenueChannelRatesStruct>();
        }

        /// <summary>
        /// Fills the instance from SdVenueChannels for one venue and channel. It returns true when
        /// a row exists, or when the channel is one of the IDs that may go without a row. Errors
        /// are logged and rethrown wrapped.
        /// </summary>
        public Boolean load(int pChannelID, int pVenueID)
        {
            Boolean lResult = false;
            SqlDataReader lSQLReader;

            // Resets before the argument check. A call with bad IDs therefore still clears the
            // object, and a missing row leaves defaults rather than values from an earlier load.
            initNew();

            // Returns before opening any connection, leaving the defaults that initNew set.
            if (pChannelID <= 0 || pVenueID <= 0)
            {
                return false;
            }

            SqlConnection lConn = SdlDB.newConnection();
            try
            {
                // The select order fixes the ordinals read below, with SaveComms at index 33. A
                // column inserted in the middle would shift every later index.
                string lSQL = "SELECT VenueID,ChannelID,IntegratorID,CommissionPerc,CommAmount,CommMonthly,DepositPerc,CurrencySymbol,IncludedPriceText,RateName,RateNameID," +
                                     "CompanyRateName,CompanyRateNameID,CompanyIncludedPriceText,FacebookPageID,RateName2 ,IncludedInPriceText2 ,RateNameID2 ,RateName3 ,IncludedInPriceText3 ,RateNameID3 ,RateName4 ,IncludedInPriceText4,RateNameID4," +
                                     "CompanyRateName2,CompanyIncludedPriceText2,CompanyRateNameID2,CompanyRateName3,CompanyIncludedPriceText3,CompanyRateNameID3,CompanyRateName4,CompanyIncludedPriceText4,CompanyRateNameID4,SaveComms " +
                              "FROM SdVenueChannels (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = " + pChannelID.ToString();
                // This connection is closed by hand, both after reading and in the catch, rather
                // than by a using block.
                lConn.Open();
                SqlCommand lSQLCommand = new SqlCommand(lSQL, lConn);
                lSQLReader = lSQLCommand.ExecuteReader();

                // If several rows match, each one overwrites the fields and the last one read
                // wins. lResult turns true on the first row.
                while (lSQLReader.Read())
                {
                    lResult = true;

                    mVenueID = SdlDB.SQLGetId(lSQLReader, 0);
                    mChannelID = SdlDB.SQLGetId(lSQLReader, 1);
                    mIntegratorID = SdlDB.SQLGetId(lSQLReader, 2);
                    // GetFloat works only on a real column. The IsDBNull test maps a null to 0.
                    mCommissionPerc = lSQLReader.IsDBNull(3) ? 0.0f : lSQLReader.GetFloat(3);
                    mCommAmount = SdlDB.SQLGetDecimal(lSQLReader, 4);
                    mCommMonthly = SdlDB.SQLGetDecimal(lSQLReader, 5);
                    mDepositPerc = lSQLReader.IsDBNull(6) ? 0.0f : lSQLReader.GetFloat(6);
                    mCurrencySymbol = SdlDB.SQLGetString(lSQLReader, 7);
                    mIncludedPriceText = SdlDB.SQLGetString(lSQLReader, 8);

                    mRateName = SdlDB.SQLGetString(lSQLReader, 9);
                    mRateNameID = SdlDB.SQLGetId(lSQLReader, 10);

                    mCompanyRateName = SdlDB.SQLGetString(lSQLReader, 11);
                    mCompanyRateNameID = SdlDB.SQLGetId(lSQLReader, 12);
                    mCompanyIncludedPriceText = SdlDB.SQLGetString(lSQLReader, 13);
                    mFacebookPageID = SdlDB.SQLGetString(lSQLReader, 14);

                    mRateName2 = SdlDB.SQLGetString(lSQLReader, 15);
                    mIncludedPriceText2 = SdlDB.SQLGetString(lSQLReader, 16);
                    mRateNameID2 = SdlDB.SQLGetId(lSQLReader, 17);
                    mRateName3 = SdlDB.SQLGetString(lSQLReader, 18);
                    mIncludedPriceText3 = SdlDB.SQLGetString(lSQLReader, 19);
                    mRateNameID3 = SdlDB.SQLGetId(lSQLReader, 20);
                    mRateName4 = SdlDB.SQLGetString(lSQLReader, 21);
                    mIncludedPriceText4 = SdlDB.SQLGetString(lSQLReader, 22);
                    mRateNameID4 = SdlDB.SQLGetId(lSQLReader, 23);

                    mCompanyRateName2 = SdlDB.SQLGetString(lSQLReader, 24);
                    mCompanyIncludedPriceText2 = SdlDB.SQLGetString(lSQLReader, 25);
                    mCompanyRateNameID2 = SdlDB.SQLGetId(lSQLReader, 26);
                    mCompanyRateName3 = SdlDB.SQLGetString(lSQLReader, 27);
                    mCompanyIncludedPriceText3 = SdlDB.SQLGetString(lSQLReader, 28);
                    mCompanyRateNameID3 = SdlDB.SQLGetId(lSQLReader, 29);
                    mCompanyRateName4 = SdlDB.SQLGetString(lSQLReader, 30);
                    mCompanyIncludedPriceText4 = SdlDB.SQLGetString(lSQLReader, 31);
                    mCompanyRateNameID4 = SdlDB.SQLGetId(lSQLReader, 32);

                    // The short-circuit keeps GetBoolean away from a null value, so a null flag
                    // loads as false.
                    SaveComms = !lSQLReader.IsDBNull(33) && lSQLReader.GetBoolean(33);
                }
                // Closed on the success path only. The catch closes the connection itself.
                lSQLReader.Close();
                lConn.Close();

                // Runs after the row is read, because it queries by mVenueID and mChannelID. When
                // no row was found those are still -1 and the list comes back empty. That includes
                // the default channels below, whose IDs are set only after this call.
                mRates = loadChannelRateNames();

                // The contract flag is looked up only for a real row. On the default path it stays
                // false from initNew.
                if (lResult == true)
                {
                    //get AcceptedContract
                    mAcceptedContract = ChannelContracts.GetContractAgreement(mVenueID, mChannelID);
                }
                
                // Reached only when no row matched. For any other channel, load returns false here
                // with every field at its initNew default.
                if (lResult == false)
                {
                    // For these channel IDs a missing row still yields a usable record. For
                    // example, load(84, 10) with no row returns true with VenueID 10, ChannelID
                    // 84, IntegratorID 2, an empty rate list and AcceptedContract false. A later
                    // save would then insert a new row built from these defaults.
                    if (pChannelID == 84 || pChannelID == 52 || pChannelID == 157 || pChannelID == 12 || pChannelID == 293) // Our Web Site / AddOn
                    {
                        //NB Must always have channelid/venueid for managements or ANALYTICS
                        lResult = true;
                        mVenueID = pVenueID;
                        mChannelID = pChannelID;
                        mIntegratorID = 2;
                    }
                }
            }
            catch (Exception e)
            {
                // The venue ID logged is whatever mVenueID held when the error struck. That is -1
                // if no row had been read yet.
                lConn.Close();
                SdlDB.WriteLog(e, mVenueID, SdlDB.LogType.System);
                // The original exception, including one already wrapped by loadChannelRateNames,
                // becomes the inner exception.
                throw(new Exception("Error loading SdVenueChannels: \n",e));
            }

            // True means a row was read, or the channel is one of the listed defaults.
            return lResult;
        }

        /// <summary>
        /// Reads every SxChannelRates row for the instance's venue and channel into a new list, in
        /// the order the reader returns them. It depends on mVenueID and mChannelID having been set
        /// by load first.
        /// </summary>
        private List<VenueChannelRatesStruct> loadChannelRateNames()
        {
            List<VenueChannelRatesStruct> lResult = new List<VenueChannelRatesStruct>();
            try
            {
                // With unset IDs, as after a load that found no row, the result is an empty list
                // with no query run.
                if (mVenueID <= 0 || mChannelID <= 0)
                {
                    return lResult;
                }

                // Only RateName and RateNameID are selected besides the key columns. The
                // ChannelPropertyID written by UpdateChannelManagementRateInfo is not read back.
                string lSQL = "SELECT VenueID,ChannelID,RateName,RateNameID FROM SxChannelRates (NOLOCK) WHERE VenueID = " + mVenueID.ToString() + " AND ChannelID = " + mChannelID.ToString();
                using (SqlConnection lConn = SdlDB.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lSQLCommand = new SqlCommand(lSQL, lConn))
                    {
                        using (SqlDataReader lSQLReader = lSQLCommand.ExecuteReader())
                        {
                            while (lSQLReader.Read())
                            {
                                // Each row becomes one new entry, so duplicate rows in the table
                                // give duplicate entries.
                                VenueChannelRatesStruct lItem = new VenueChannelRatesStruct();
                                lItem.VenueID = SdlDB.SQLGetId(lSQLReader, 0);
                                lItem.ChannelID = SdlDB.SQLGetId(lSQLReader, 1);
                                lItem.RateName = SdlDB.SQLGetString(lSQLReader, 2);
                                lItem.RateNameID = SdlDB.SQLGetId(lSQLReader, 3);

                                lResult.Add(lItem);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The wrapped exception propagates into load's catch, which logs it a second time
                // and wraps it once more.
                SdlDB.WriteLog(e, mVenueID, SdlDB.LogType.System);
                throw(new Exception("Error loading VenueChannels Rates : \n",e));
            }

            return lResult;
        }

        /// <summary>
        /// Replaces the stored row for this venue and channel with the current field values. It
        /// returns false without writing when an ID is invalid, true after a commit, and throws on
        /// any database error.
        /// </summary>
        public bool save()
        {
            try
            {
                // The invalid case is logged but not thrown. Callers must check the return value
                // to notice that nothing was written.
                if ((mVenueID <= 0 || mChannelID <= 0 || mIntegratorID <= 0))
                {
                    SdlDB.WriteLog("VenueID, ChannelID OR IntegratorID invalid. | VenueID: " + mVenueID.ToString() + " | ChannelID: " + mChannelID.ToString() + " | IntegratorID: " + mIntegratorID.ToString(), mVenueID, SdlDB.LogType.System, false);
                    return false;
                }
                // Declared outside the inner try so the catch can roll back only when
                // BeginTransaction was reached. A failure inside Open leaves it null.
                SqlTransaction lTransaction = null;

                using (SqlConnection lConn = SdlDB.newConnection())
                {
                    try
                    {
                        
                        lConn.Open();
                        // The delete and insert share this transaction, so readers never see the
                        // pair removed without its replacement once the transaction commits.
                        lTransaction = lConn.BeginTransaction();

                        //Delete old record if exists
                        using (SqlCommand lSQLCommand = new SqlCommand("DELETE FROM SdVenueChannels WHERE VenueID = " + mVenueID.ToString() + " AND ChannelID = " + mChannelID.ToString(), lConn))
                        {
                            // Each command must be given the transaction. SqlClient refuses to run
                            // a command on a connection that has a pending local transaction
                            // unless the command is enlisted in it.
                            lSQLCommand.Transaction = lTransaction;
                            lSQLCommand.ExecuteNonQuery();
                        }

                        // Together with the delete, this rewrites the whole row from the fields.
                        // Anything in the old row that is not in this column list is not carried
                        // over.
                        using (SqlCommand lSQLCommand = new SqlCommand("INSERT INTO SdVenueChannels (VenueID,ChannelID,IntegratorID,CommissionPerc,CommAmount,CommMonthly,DepositPerc,CurrencySymbol,IncludedPriceText,RateName,RateNameID," +
                                                                       "CompanyRateName,CompanyRateNameID,CompanyIncludedPriceText,FacebookPageID,RateName2 ,IncludedInPriceText2 ,RateNameID2 ,RateName3 ,IncludedInPriceText3 ,RateNameID3 ,RateName4 ,IncludedInPriceText4 ,RateNameID4 ," +
                                                                       "CompanyRateName2  ,CompanyIncludedPriceText2  ,CompanyRateNameID2  ,CompanyRateName3  ,CompanyIncludedPriceText3  ,CompanyRateNameID3  ,CompanyRateName4  ,CompanyIncludedPriceText4  ,CompanyRateNameID4  ,SaveComms ) " +
                                       "VALUES (@VenueID,@ChannelID,@IntegratorID,@CommissionPerc,@CommAmount,@CommMonthly,@DepositPerc,@CurrencySymbol,@IncludedPriceText,@RateName,@RateNameID,@CompanyRateName,@CompanyRateNameID,@CompanyIncludedPriceText,@FacebookPageID," +
                                                                       "@RateName2,@IncludedInPriceText2,@RateNameID2,@RateName3,@IncludedInPriceText3,@RateNameID3,@RateName4,@IncludedInPriceText4,@RateNameID4,@CompanyRateName2,@CompanyIncludedPriceText2,@CompanyRateNameID2," +
                                                                       "@CompanyRateName3,@CompanyIncludedPriceText3,@CompanyRateNameID3,@CompanyRateName4,@CompanyIncludedPriceText4,@CompanyRateNameID4,@SaveComms)", lConn))
                        {

                            // Every ID goes through SdlDB.SQLSetIdParm, and every string goes
                            // through SdlDB.setStringPar, rather than being passed raw.
                            lSQLCommand.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mVenueID);
                            lSQLCommand.Parameters.Add("@ChannelID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mChannelID);
                            lSQLCommand.Parameters.Add("@IntegratorID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mIntegratorID);
                            lSQLCommand.Parameters.Add("@CommissionPerc", SqlDbType.Real).Value = mCommissionPerc;
                            lSQLCommand.Parameters.Add("@CommAmount", SqlDbType.Decimal).Value = mCommAmount;
                            lSQLCommand.Parameters.Add("@CommMonthly", SqlDbType.Decimal).Value = mCommMonthly;
                            lSQLCommand.Parameters.Add("@DepositPerc", SqlDbType.Real).Value = mDepositPerc;
                            lSQLCommand.Parameters.Add("@CurrencySymbol", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCurrencySymbol, true);
                            lSQLCommand.Parameters.Add("@IncludedPriceText", SqlDbType.VarChar).Value = SdlDB.setStringPar(mIncludedPriceText, true);
                            lSQLCommand.Parameters.Add("@RateName", SqlDbType.VarChar).Value = SdlDB.setStringPar(mRateName, true);
                            lSQLCommand.Parameters.Add("@RateNameID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mRateNameID);

                            lSQLCommand.Parameters.Add("@CompanyRateName", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyRateName, true);
                            lSQLCommand.Parameters.Add("@CompanyRateNameID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mCompanyRateNameID);
                            lSQLCommand.Parameters.Add("@CompanyIncludedPriceText", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyIncludedPriceText, true);
                            lSQLCommand.Parameters.Add("@FacebookPageID", SqlDbType.VarChar).Value = SdlDB.setStringPar(mFacebookPageID, true);

                            lSQLCommand.Parameters.Add("@RateName2", SqlDbType.VarChar).Value = SdlDB.setStringPar(mRateName2, true);
                            lSQLCommand.Parameters.Add("@IncludedInPriceText2", SqlDbType.VarChar).Value = SdlDB.setStringPar(mIncludedPriceText2, true);
                            lSQLCommand.Parameters.Add("@RateNameID2", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mRateNameID2);
                            lSQLCommand.Parameters.Add("@RateName3", SqlDbType.VarChar).Value = SdlDB.setStringPar(mRateName3, true);
                            lSQLCommand.Parameters.Add("@IncludedInPriceText3", SqlDbType.VarChar).Value = SdlDB.setStringPar(mIncludedPriceText3, true);
                            lSQLCommand.Parameters.Add("@RateNameID3", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mRateNameID3);
                            lSQLCommand.Parameters.Add("@RateName4", SqlDbType.VarChar).Value = SdlDB.setStringPar(mRateName4, true);
                            lSQLCommand.Parameters.Add("@IncludedInPriceText4", SqlDbType.VarChar).Value = SdlDB.setStringPar(mIncludedPriceText4, true);
                            lSQLCommand.Parameters.Add("@RateNameID4", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mRateNameID4);

                            lSQLCommand.Parameters.Add("@CompanyRateName2", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyRateName2, true);
                            lSQLCommand.Parameters.Add("@CompanyIncludedPriceText2", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyIncludedPriceText2, true);
                            lSQLCommand.Parameters.Add("@CompanyRateNameID2", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mCompanyRateNameID2);
                            lSQLCommand.Parameters.Add("@CompanyRateName3", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyRateName3, true);
                            lSQLCommand.Parameters.Add("@CompanyIncludedPriceText3", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyIncludedPriceText3, true);
                            lSQLCommand.Parameters.Add("@CompanyRateNameID3", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mCompanyRateNameID3);
                            lSQLCommand.Parameters.Add("@CompanyRateName4", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyRateName4, true);
                            lSQLCommand.Parameters.Add("@CompanyIncludedPriceText4", SqlDbType.VarChar).Value = SdlDB.setStringPar(mCompanyIncludedPriceText4, true);
                            lSQLCommand.Parameters.Add("@CompanyRateNameID4", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mCompanyRateNameID4);


                            // Written as a bit, matching the GetBoolean read in load and
                            // SaveCommissions.
                            lSQLCommand.Parameters.Add("@SaveComms", SqlDbType.Bit).Value = SaveComms;

                            lSQLCommand.Transaction = lTransaction;

                            lSQLCommand.ExecuteNonQuery();
                        }
                        
                        // Only the commit makes the delete visible. A failure before it is rolled
                        // back in the catch, leaving the old row in place.
                        lTransaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // Logged here first, then rethrown with a fixed message that the outer
                        // catch recognises.
                        SdlDB.APIWriteLog(mVenueID, e, SdlDB.LogType.System);
                        if (lTransaction  != null)
                        {
                            lTransaction.Rollback();

                        }
                        // This message text is exactly what the outer catch compares against to
                        // avoid logging the same failure twice.
                        throw new Exception("Error saving SdlChannel ID " + mChannelID.ToString(), e); 
                    }
                }
            }
            catch(Exception ex)
            {
                // Example: saving ChannelID 7 fails in the insert. The inner catch logs and throws
                // "Error saving SdlChannel ID 7", this test matches, and the second log is
                // skipped. A failure before the inner try, such as in SdlDB.newConnection, does
                // not match and is logged here.
                if (ex.Message != "Error saving SdlChannel ID " + mChannelID.ToString()) 
                {
                    SdlDB.APIWriteLog(mVenueID, ex, SdlDB.LogType.System);
                }
                // Always rethrows, so the caller receives the inner wrapper wrapped once more.
                throw new Exception("Error saving SdlChannel ID " + mChannelID.ToString(), ex);
            }
            // Reached only after a successful commit.
            return true;
        }

        /// <summary>
        /// Deletes the SdVenueChannels row for one venue and channel. It does not touch
        /// SxChannelRates or SXRateCodes.
        /// </summary>
        public static Boolean Delete(int pChannelID, int pVenueID)
        {
            // IDs of zero or below return false with no query.
            if (pChannelID <= 0 || pVenueID <= 0)
            {
                return false;
            }

            try
            {
                string lSQL = "DELETE FROM SdVenueChannels WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = " + pChannelID.ToString();
                using (SqlConnection lConn = SdlDB.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lSQLCommand = new SqlCommand(lSQL, lConn))
                    {
                        // A log entry is written only when a row was actually removed. It is built
                        // from an Exception object but is not thrown.
                        if (lSQLCommand.ExecuteNonQuery() > 0)
                        {
                            SdlDB.APIWriteLog(pVenueID, new Exception("Venue unauthorised for Channel with ID " + pChannelID.ToString()), SdlDB.LogType.System);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, pVenueID, SdlDB.LogType.System);
                throw (new Exception("Error deleting Channel \n", e));
            }

            // True even when no row matched. Only the ID check returns false, and database errors
            // are thrown.
            return true;
        }

        /// <summary>
        /// Updates slot one's rate names and price texts, and optionally the currency symbol, for a
        /// venue and channel. It first saves an SdhRateName when a description is given. Failures
        /// in either step are logged and end in false, never thrown.
        /// </summary>
        public static Boolean UpdateRateInfo(int pChannelID, int pVenueID, string pPriceText, string pRateName, int pRateNameID, string pCompanyPriceText, string pCompanyRateName, int pCompanyRateNameID, string pRateDesc = "", bool pIsPackage = false, string pCurrencySymbol = "")
        {
            try
            {
                // Without a description, the SdhRateName record is left alone and only the channel
                // row is updated.
                if (!string.IsNullOrEmpty(pRateDesc))
                {
                    SdhRateName lRateName = new SdhRateName();
                    lRateName.RateNameID = pRateNameID;
                    // Trim on a null pRateName throws, and the catch below logs the error and
                    // carries on to the channel update.
                    lRateName.Name = pRateName.Trim();
                    lRateName.Description = pRateDesc.Trim();
                    lRateName.IsMonthRate = true;
                    lRateName.IsInternet = false;
                    lRateName.IsPackage = pIsPackage;
                    lRateName.HasChanged = true;
                    lRateName.IsActive = true;
                    lRateName.VenueID = pVenueID;
                    lRateName.ChannelID = pChannelID;
                    lRateName.ConfOnlyRate = false; ;
                    // The result of this save is ignored. Only the channel save decides the return
                    // value.
                    lRateName.save();
                }
            }
            catch (Exception e)
            {
                // Errors from the rate-name step are logged and swallowed so the channel row is
                // still updated.
                SdlDB.WriteLog("Error Uploading SdhRateName Info for ChannelID: " + pChannelID.ToString() + " | RateNameID: " + pRateNameID.ToString() + " | Error: " + e?.ToString(), pVenueID, SdlDB.LogType.System, false);
            }

            try
            {
                SdlVenueChannel lVChannel = new SdlVenueChannel();
                // Loading first means every field not set below, such as commissions, SaveComms
                // and slots two to four, keeps its stored value. save rewrites the whole row, so
                // those values would otherwise be lost. A false load, for a channel with no row
                // outside the default list, skips the save and returns false.
                if (lVChannel.load(pChannelID, pVenueID) == true)
                {
                    if (!string.IsNullOrEmpty(pCurrencySymbol))
                    {
                        lVChannel.CurrencySymbol = pCurrencySymbol.Trim();
                    }
                    // Stored untrimmed here, while the SdhRateName record above gets the trimmed
                    // name.
                    lVChannel.RateName = pRateName;
                    lVChannel.RateNameID = pRateNameID;
                    lVChannel.CompanyRateName = pCompanyRateName;
                    lVChannel.CompanyRateNameID = pCompanyRateNameID;
                    lVChannel.IncludedPriceText = pPriceText;
                    lVChannel.CompanyIncludedPriceText = pCompanyPriceText;
                    lVChannel.VenueID = pVenueID;
                    lVChannel.ChannelID = pChannelID;
                    // Returns false without writing if the loaded IntegratorID is not positive. A
                    // database error thrown by save is logged by the catch below.
                    return lVChannel.save();
                }
            }
            catch (Exception e)
            {
                SdlDB.WriteLog("Error Uploading SdlVenueChannel Info for ChannelID: " + pChannelID.ToString() + " | RateNameID: " + pRateNameID.ToString() + " | Error: " + e?.ToString(), pVenueID, SdlDB.LogType.System, false);
            }

            // Reached when load returned false or when either step threw.
            return false;
        }

        /// <summary>
        /// Saves an SdhRateName, rewrites the channel row with an optional new currency symbol,
        /// then adds a row to SxChannelRates. Each step runs only if the one before succeeded.
        /// Unlike UpdateRateInfo, exceptions here are logged and rethrown.
        /// </summary>
        public static Boolean UpdateChannelManagementRateInfo(int pChannelID, int pVenueID, string pRateName, int pRateNameID, string pRateDesc = "", bool pIsPackage = false, string pCurrencySymbol = "", int pChannelPropertyID = -1)
        {
            string lSQL = "";

            bool lSaveResult = false;

            try
            {
                // An empty description skips the rate-name save, leaves lSaveResult false and
                // makes the method return false with nothing written.
                if (!string.IsNullOrEmpty(pRateDesc))
                {
                    SdhRateName lRateName = new SdhRateName();
                    lRateName.RateNameID = pRateNameID;
                    lRateName.Name = pRateName.Trim();
                    lRateName.Description = pRateDesc.Trim();
                    lRateName.IsMonthRate = true;
                    lRateName.IsInternet = false;
                    lRateName.IsPackage = pIsPackage;
                    lRateName.HasChanged = true;
                    lRateName.IsActive = true;
                    lRateName.VenueID = pVenueID;
                    lRateName.ChannelID = pChannelID;
                    lRateName.ConfOnlyRate = false; 
                    // The SdhRateName save result gates every later step.
                    lSaveResult = lRateName.save();
                }

                if (!lSaveResult)
                {
                    return false;
                }

                lSaveResult = false;

                // Only the currency symbol may change. The rest of the row is rewritten exactly as
                // loaded.
                SdlVenueChannel lVChannel = new SdlVenueChannel();
                if (lVChannel.load(pChannelID, pVenueID) == true)
                {
                    if (!string.IsNullOrEmpty(pCurrencySymbol))
                    {
                        lVChannel.CurrencySymbol = pCurrencySymbol.Trim();
                    }
                    // Fails when no row exists (unless the channel is a default one) or when the
                    // loaded IntegratorID is not positive.
                    lSaveResult = lVChannel.save();
                }

                if (!lSaveResult)
                {
                    return false;
                }

                lSaveResult = false;

                if (pChannelID <= 0 || pVenueID <= 0)
                {
                    return false;
                }

                // Any non-positive property ID is normalised to -1 before being passed to
                // SQLSetIdParm.
                if (pChannelPropertyID <= 0)
                {
                    pChannelPropertyID = -1;
                }


                // Inserts without checking for an existing row. Calling this again for the same
                // rate adds another row, and RemoveChannelManagementRates deletes them all for the
                // pair.
                lSQL = "INSERT INTO SxChannelRates (VenueID,ChannelID,RateName,RateNameID,ChannelPropertyID ) " +
                        "VALUES (@VenueID,@ChannelID,@RateName,@RateNameID,@ChannelPropertyID)";

                    // Here the command is created before the connection is opened, and only the
                    // connection is disposed by a using block.
                    using (SqlConnection lConn = SdlDB.newConnection())
                    {
                        SqlCommand lSQLCommand = new SqlCommand(lSQL, lConn);
                        lSQLCommand.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                        lSQLCommand.Parameters.Add("@ChannelID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pChannelID);
                        lSQLCommand.Parameters.Add("@RateName", SqlDbType.VarChar).Value = SdlDB.setStringPar(pRateName, true);
                        lSQLCommand.Parameters.Add("@RateNameID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pRateNameID);
                        lSQLCommand.Parameters.Add("@ChannelPropertyID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pChannelPropertyID);

                        lConn.Open();
                        lSQLCommand.ExecuteNonQuery();
                    }

            }
            catch (Exception e)
            {
                // Any failure, including one thrown by the SdhRateName or channel save, is logged
                // and rethrown with the channel ID in the message.
                SdlDB.WriteLog(e, pVenueID, SdlDB.LogType.System);
                throw (new Exception("Error saving SxChannelRates, ID : " + pChannelID.ToString(), e));
            }

            // True only when all three steps ran.
            return true;
        }

        //Own Website still Uses Old way
        public static Boolean UpdateRateInfoOwnWebsite(SdlVenueChannel pOwnWebsiteChannel, int pChannelID, int pVenueID, string pRateDesc, string pRateDesc2, string pRateDesc3, string pRateDesc4, bool pIsPackage, bool pIsPackage2, bool pIsPackage3, bool pIsPackage4)
        {
            // Saves up to four SdhRateName records taken from pOwnWebsiteChannel's slots. It then
            // copies every slot's names, IDs and price texts onto a freshly loaded channel row and
            // saves it. Any error in either stage is swallowed without logging, and the method
            // returns false.
            try
            {
                // Only a non-empty first description lets any of the four rate-name records be
                // saved. With it empty, slots two to four are skipped even if they have
                // descriptions.
                if (!string.IsNullOrEmpty(pRateDesc))
                {
                    SdhRateName lRateName;
                    // Inside the outer check pRateDesc is non-empty, so slot one is always saved.
                    // Slots two to four are saved when they have an ID, a description or a name.
                    if (pOwnWebsiteChannel.RateNameID > 0 || !string.IsNullOrEmpty(pRateDesc) || !string.IsNullOrEmpty(pOwnWebsiteChannel.RateName))
                    {
                        lRateName = new SdhRateName();
                        lRateName.RateNameID = pOwnWebsiteChannel.RateNameID;
                        lRateName.Name = pOwnWebsiteChannel.RateName.Trim();
                        lRateName.Description = pRateDesc.Trim();
                        lRateName.IsMonthRate = true;
                        lRateName.IsInternet = false;
                        lRateName.IsPackage = pIsPackage;
                        lRateName.HasChanged = true;
                        lRateName.IsActive = true;
                        lRateName.VenueID = pVenueID;
                        lRateName.ChannelID = pChannelID;
                        lRateName.ConfOnlyRate = false;
                        lRateName.save();
                    }

                    // Trim throws on a null name or description. The empty catch below swallows
                    // it, so any later slots are skipped with nothing logged.
                    if (pOwnWebsiteChannel.RateNameID2 > 0 || !string.IsNullOrEmpty(pRateDesc2) || !string.IsNullOrEmpty(pOwnWebsiteChannel.RateName2))
                    {
                        lRateName = new SdhRateName();
                        lRateName.RateNameID = pOwnWebsiteChannel.RateNameID2;
                        lRateName.Name = pOwnWebsiteChannel.RateName2.Trim();
                        lRateName.Description = pRateDesc2.Trim();
                        lRateName.IsMonthRate = true;
                        lRateName.IsInternet = false;
                        lRateName.IsPackage = pIsPackage2;
                        lRateName.HasChanged = true;
                        lRateName.IsActive = true;
                        lRateName.VenueID = pVenueID;
                        lRateName.ChannelID = pChannelID;
                        lRateName.ConfOnlyRate = false;
                        lRateName.save();
                    }

                    if (pOwnWebsiteChannel.RateNameID3 > 0 || !string.IsNullOrEmpty(pRateDesc3) || !string.IsNullOrEmpty(pOwnWebsiteChannel.RateName3))
                    {
                        lRateName = new SdhRateName();
                        lRateName.RateNameID = pOwnWebsiteChannel.RateNameID3;
                        lRateName.Name = pOwnWebsiteChannel.RateName3.Trim();
                        lRateName.Description = pRateDesc3.Trim();
                        lRateName.IsMonthRate = true;
                        lRateName.IsInternet = false;
                        lRateName.IsPackage = pIsPackage3;
                        lRateName.HasChanged = true;
                        lRateName.IsActive = true;
                        lRateName.VenueID = pVenueID;
                        lRateName.ChannelID = pChannelID;
                        lRateName.ConfOnlyRate = false;
                        lRateName.save();
                    }

                    if (pOwnWebsiteChannel.RateNameID4 > 0 || !string.IsNullOrEmpty(pRateDesc4) || !string.IsNullOrEmpty(pOwnWebsiteChannel.RateName4))
                    {
                        lRateName = new SdhRateName();
                        lRateName.RateNameID = pOwnWebsiteChannel.RateNameID4;
                        lRateName.Name = pOwnWebsiteChannel.RateName4.Trim();
                        lRateName.Description = pRateDesc4.Trim();
                        lRateName.IsMonthRate = true;
                        lRateName.IsInternet = false;
                        lRateName.IsPackage = pIsPackage4;
                        lRateName.HasChanged = true;
                        lRateName.IsActive = true;
                        lRateName.VenueID = pVenueID;
                        lRateName.ChannelID = pChannelID;
                        lRateName.ConfOnlyRate = false;
                        lRateName.save();
                    }
                }
            }
            catch
            {

            }

            // The channel update runs even when the rate-name stage stopped early.
            try
            {
                SdlVenueChannel lVChannel = new SdlVenueChannel();
                // Loading first keeps columns that are not copied below, such as commissions,
                // IntegratorID and SaveComms. The FacebookPageID is kept too.
                if (lVChannel.load(pChannelID, pVenueID) == true)
                {


                    // An empty symbol on the source object keeps the stored one.
                    if (!string.IsNullOrEmpty(pOwnWebsiteChannel.CurrencySymbol))
                    {
                        lVChannel.CurrencySymbol = pOwnWebsiteChannel.CurrencySymbol.Trim();
                    }

                    // All four venue and company slots are copied as they stand, without trimming.
                    lVChannel.RateName = pOwnWebsiteChannel.RateName;
                    lVChannel.RateNameID = pOwnWebsiteChannel.RateNameID;
                    lVChannel.CompanyRateName = pOwnWebsiteChannel.CompanyRateName;
                    lVChannel.CompanyRateNameID = pOwnWebsiteChannel.CompanyRateNameID;
                    lVChannel.IncludedPriceText = pOwnWebsiteChannel.IncludedPriceText;
                    lVChannel.CompanyIncludedPriceText = pOwnWebsiteChannel.CompanyIncludedPriceText;

                    lVChannel.RateName2 = pOwnWebsiteChannel.RateName2;
                    lVChannel.RateNameID2 = pOwnWebsiteChannel.RateNameID2;
                    lVChannel.CompanyRateName2 = pOwnWebsiteChannel.CompanyRateName2;
                    lVChannel.CompanyRateNameID2 = pOwnWebsiteChannel.CompanyRateNameID2;
                    lVChannel.IncludedPriceText2 = pOwnWebsiteChannel.IncludedPriceText2;
                    lVChannel.CompanyIncludedPriceText2 = pOwnWebsiteChannel.CompanyIncludedPriceText2;

                    lVChannel.RateName3 = pOwnWebsiteChannel.RateName3;
                    lVChannel.RateNameID3 = pOwnWebsiteChannel.RateNameID3;
                    lVChannel.CompanyRateName3 = pOwnWebsiteChannel.CompanyRateName3;
                    lVChannel.CompanyRateNameID3 = pOwnWebsiteChannel.CompanyRateNameID3;
                    lVChannel.IncludedPriceText3 = pOwnWebsiteChannel.IncludedPriceText3;
                    lVChannel.CompanyIncludedPriceText3 = pOwnWebsiteChannel.CompanyIncludedPriceText3;

                    lVChannel.RateName4 = pOwnWebsiteChannel.RateName4;
                    lVChannel.RateNameID4 = pOwnWebsiteChannel.RateNameID4;
                    lVChannel.CompanyRateName4 = pOwnWebsiteChannel.CompanyRateName4;
                    lVChannel.CompanyRateNameID4 = pOwnWebsiteChannel.CompanyRateNameID4;
                    lVChannel.IncludedPriceText4 = pOwnWebsiteChannel.IncludedPriceText4;
                    lVChannel.CompanyIncludedPriceText4 = pOwnWebsiteChannel.CompanyIncludedPriceText4;


                    // Reasserts the requested IDs, which load has already set on success.
                    lVChannel.VenueID = pVenueID;
                    lVChannel.ChannelID = pChannelID;
                    // save throws on database errors, and the empty catch below turns that into
                    // false.
                    return lVChannel.save();
                }
            }
            catch
            {
            }
            // Also the result when load found nothing for this pair.
            return false;
        }

        /// <summary>
        /// Finds the channel, and if possible the venue, that own a Facebook page ID. Both outputs
        /// are -1 when nothing matches. Errors are logged and rethrown.
        /// </summary>
        public static void GetFaceBookChannelIDVenueID(string pFaceBookPageID, out int pChannelID, out int pVenueID)
        {
            // Outputs are set up front so they are defined on every path, including the throw.
            pChannelID = -1;
            pVenueID = -1;

            SqlDataReader lSQLReader;
            SqlConnection lConn = SdlDB.newConnection();
            try
            {
                lConn.Open();
                SqlCommand lSQLCommand = new SqlCommand("SELECT ChannelID, VenueID FROM SdVenueChannels (NOLOCK) WHERE FacebookPageID=@FacebookPageID", lConn);
                // A null page ID is searched as an empty string.
                lSQLCommand.Parameters.Add("@FacebookPageID", SqlDbType.VarChar).Value = pFaceBookPageID ?? "";
                lSQLReader = lSQLCommand.ExecuteReader();
                // Only the first matching row is used, even if several venues carry the same page
                // ID.
                if (lSQLReader.Read())
                {
                    pChannelID = SdlDB.SQLGetId(lSQLReader, 0);
                    pVenueID = SdlDB.SQLGetId(lSQLReader, 1);
                }
                else
                {
                    // The first reader must be closed before another command runs on the same
                    // connection. Here only the channel is known, so pVenueID stays -1.
                    lSQLReader.Close();
                    lSQLCommand = new SqlCommand("SELECT ChannelID FROM SdChannels WHERE FacebookPageID=@FacebookPageID", lConn);
                    lSQLCommand.Parameters.Add("@FacebookPageID", SqlDbType.VarChar).Value = pFaceBookPageID ?? "";
                    lSQLReader = lSQLCommand.ExecuteReader();
                    if (lSQLReader.Read())
                    {
                        pChannelID = SdlDB.SQLGetId(lSQLReader, 0);
                    }
                }
                lSQLReader.Close();
                lConn.Close();
            }
            catch (Exception e)
            {
                // The venue ID logged is -1 unless the first query found a row before the error.
                lConn.Close();
                SdlDB.WriteLog(e, pVenueID, SdlDB.LogType.System);
                throw (new Exception("SdlRoom : Error in Channel table, could not load Channel name...", e));
            }
        }

        /// <summary>
        /// Deletes every SxChannelRates row for the venue and channel. The IDs are not checked. It
        /// returns true or throws after logging.
        /// </summary>
        public static bool RemoveChannelManagementRates(int pChannelID, int pVenueID)
        {
            SqlConnection lConn = SdlDB.newConnection();
            try
            {
                lConn.Open();
                SqlCommand lSQLCommand = new SqlCommand("DELETE FROM SxChannelRates WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = " + pChannelID.ToString(), lConn);
                lSQLCommand.ExecuteNonQuery();

                lConn.Close();
            }
            catch(Exception e)
            {
                lConn.Close();
                SdlDB.WriteLog(e, pVenueID, SdlDB.LogType.System);
                throw (new Exception("SxChannelRates : Error in SxChannelRates table, could not Remove Rates...",e));
            }
            return true;
        }

        /// <summary>
        /// Deletes the SXRateCodes rows for the venue and channel whose RateNameID no longer
        /// appears in SxChannelRates for that pair. It returns true or throws after logging.
        /// </summary>
        public static bool RemoveChannelManagementRateCodes(int pChannelID, int pVenueID)
        {
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                {
                    // If this runs after RemoveChannelManagementRates, the subquery is empty and
                    // every rate code for the pair is deleted. Under standard SQL null handling, a
                    // NULL RateNameID in the subquery makes NOT IN match nothing, so no rows are
                    // deleted.
                    using (SqlCommand lSQLCommand = new SqlCommand("DELETE FROM SXRateCodes WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = " + pChannelID.ToString() + " AND SXRateCodes.RateNameID NOT IN (SELECT SxChannelRates.RateNameID FROM SxChannelRates WITH (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = " + pChannelID.ToString() + ")", lConn))
                    {
                        lConn.Open();
                        lSQLCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, pVenueID, SdlDB.LogType.System);
                throw (new Exception("SxChannelRates : Error in SxChannelRates table, could not Remove Rates...", e));
            }
            return true;
        }

        /// <summary>
        /// Reads only the SaveComms flag stored for one venue and channel, without loading the rest
        /// of the row or writing anything.
        /// </summary>
        public static bool SaveCommissions(int pChannelID, int pVenueID)
        {
            bool lResult = false;
            try
            {

                using (SqlConnection lConn = SdlDB.newConnection())
                {
                    using (SqlCommand lCmd = new SqlCommand("SELECT SaveComms FROM SdVenueChannels WITH (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = " + pChannelID.ToString(), lConn))
                    {
                        lConn.Open();
                        using (SqlDataReader lReader = lCmd.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                // No row, a null value or a false value all give false.
                                lResult = (!lReader.IsDBNull(0) && lReader.GetBoolean(0));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed read is reported as false, the same
                // as an unset flag.
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
            }
            return lResult;
        }

        #endregion
    }

    #endregion
}
