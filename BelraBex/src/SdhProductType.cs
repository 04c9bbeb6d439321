/*
 * Holds one product type's settings in memory and writes them to the GarletorProductTypes table.
 * Most properties only wrap a private field. The exceptions are ProductTypeType, which also clears
 * Is24Hours, and IsAccommodation and IsConference, which are read from ProductTypeType. Save runs
 * an INSERT when ProductTypeID is -1 and an UPDATE otherwise, building the SQL from the fields.
 * When exactly one row is affected, it rebuilds the shared cache through SdhProductTypes.LoadAll
 * and notifies other apps. SaveWebProductType wraps Save to return the ID, and the two integer
 * lists are stored as comma-joined text that LoadAll splits back apart.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using static BelraBex.Structs;
using SBase;

namespace BelraBex
{
    public class SdhProductType
    {
        /// <summary>
        /// Pairs a facility ID with its description text; instances are held in the Facilities
        /// list.
        /// </summary>
        public struct RoomTypeFacility
        {
            public int RoomTypeFacilityID;
            public string Description;
        }

        #region Private State Variables

        /// <summary>
        /// -1 marks a product type that is not yet in the database; Save then draws a new ID from
        /// GarletorSequence and inserts instead of updating.
        /// </summary>
        private int mProductTypeID = -1;
        /// <summary>
        /// Save refuses to run while this is still -1, returning false before any SQL is built or
        /// executed.
        /// </summary>
        private int mVenueID = -1;
        /// <summary>
        /// The default of 2 is the same value LoadAll uses for a null MaxPax column and getMaxPax
        /// returns for an unknown ID.
        /// </summary>
        private int mMaxPax = 2;

        /// <summary>
        /// Values of 0 or below are replaced by 2 when a new row is inserted; an update writes the
        /// value as it stands.
        /// </summary>
        private int mImageIndex = -1;
        private bool mIsActive = true;
        /// <summary>
        /// The ProductTypeType setter clears Is24Hours for any value other than this default.
        /// </summary>
        private Enums.ProductTypeTypes mProductTypeType = Enums.ProductTypeTypes.NonAccommodation;
        private string mPrinter = "";
        private string mName = "";
        private string mDescription = "";
        private string mInternetDescription = "";

        private bool mIs24Hours = true;
        private int mGrading = 0;
        private bool mInternetBlocked = false;
        private bool mBlockPOS = false;
        private Guid mWebGUID = Guid.Empty;

        /// <summary>
        /// Overwritten with the current time when a new row is inserted, but only the date part is
        /// sent to the database, so the stored value is midnight of that day.
        /// </summary>
        private DateTime mDateCreated = DateTime.Now;
        private string meResRoomCode = "";
        private string mIn1RoomCode = "";

        private bool mUseCustomReport = false;
        private string mCustomReportPath = "";

        /// <summary>
        /// Defaults to 06:00 today, the same value LoadAll uses when the DisplayDateTime column is
        /// null.
        /// </summary>
        private DateTime mDisplayDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 6, 0, 0);
        private int mImage1ID = -1;
        private int mImage2ID = -1;
        private int mImage3ID = -1;
        private int mImage4ID = -1;
        private bool mAlwaysVisible = false;
        /// <summary>
        /// Saved as comma-joined text, for example [3, 7] becomes "3,7", and split back into
        /// integers by LoadAll.
        /// </summary>
        private List<int> mSalesDepartments = new List<int>();
        /// <summary>
        /// Stored in the same comma-joined form as mSalesDepartments.
        /// </summary>
        private List<int> mStorageAreas = new List<int>();
        private string mChildPolicy = "";
        private bool mIsMiniBar = false;
        private bool mPlateControl = false;

        // Extra
        private string mVideoLink = "";
        private List<RoomTypeFacility> mFacilities = new List<RoomTypeFacility>();

        #endregion Private State Variables

        /// <summary>
        /// Every other field keeps its initializer, so a new instance counts as unsaved (ID -1) and
        /// Save returns false until VenueID is set.
        /// </summary>
        public SdhProductType()
        {
            mProductTypeID = -1;
            mVenueID = -1;
        }

        #region Public Methods

        public bool PlateControl
        {
            get { return mPlateControl; }
            set { mPlateControl = value; }
        }

        public bool IsMiniBar
        {
            get { return mIsMiniBar; }
            set { mIsMiniBar = value; }
        }

        public bool AlwaysVisible
        {
            get { return mAlwaysVisible; }
            set { mAlwaysVisible = value; }
        }

        public DateTime DisplayDateTime
        {
            get { return mDisplayDateTime; }
            set { mDisplayDateTime = value; }
        }

        public int Image1ID
        {
            get { return mImage1ID; }
            set { mImage1ID = value; }
        }

        public int Image2ID
        {
            get { return mImage2ID; }
            set { mImage2ID = value; }
        }

        public int Image3ID
        {
            get { return mImage3ID; }
            set { mImage3ID = value; }
        }

        public int Image4ID
        {
            get { return mImage4ID; }
            set { mImage4ID = value; }
        }

        public string VideoLink
        {
            get { return mVideoLink; }
            set { mVideoLink = value; }
        }

        public bool UseCustomReport
        {
            get { return mUseCustomReport; }
            set { mUseCustomReport = value; }
        }

        public string CustomReportPath
        {
            get { return mCustomReportPath; }
            set { mCustomReportPath = value; }
        }

        public string eResRoomCode
        {
            get { return meResRoomCode; }
            set { meResRoomCode = value; }
        }

        public string In1RoomCode
        {
            get { return mIn1RoomCode; }
            set { mIn1RoomCode = value; }
        }

        public Guid WebGUID
        {
            get { return mWebGUID; }
            set { mWebGUID = value; }
        }

        public int ProductTypeID
        {
            get { return mProductTypeID; }
            set { mProductTypeID = value; }
        }

        public int Grading
        {
            get { return mGrading; }
            set { mGrading = value; }
        }

        public int MaxPax
        {
            get { return mMaxPax; }
            set { mMaxPax = value; }
        }


        /// <summary>
        /// Setting any value other than NonAccommodation forces Is24Hours to false, and setting
        /// NonAccommodation later does not turn it back on. Where Is24Hours is assigned before this
        /// property, as in LoadAll and CopyProductType, the assigned value survives only for
        /// NonAccommodation types.
        /// </summary>
        public Enums.ProductTypeTypes ProductTypeType
        {
            get { return mProductTypeType; }
            set
            {
                mProductTypeType = value;
                if (mProductTypeType != Enums.ProductTypeTypes.NonAccommodation)  
                {
                    mIs24Hours = false;
                }
            }
        }

        public int VenueID
        {
            get { return mVenueID; }
            set { mVenueID = value; }
        }

        public int ImageIndex
        {
            get { return mImageIndex; }
            set { mImageIndex = value; }
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        public bool Is24Hours
        {
            get { return mIs24Hours; }
            set { mIs24Hours = value; }
        }

        public bool IsInternetBlocked
        {
            get { return mInternetBlocked; }
            set { mInternetBlocked = value; }
        }

        public string InternetDescription
        {
            get { return mInternetDescription; }
            set { mInternetDescription = value; }
        }

        /// <summary>
        /// Derived from ProductTypeType; the setter discards the assigned value, so the only way to
        /// change this is through ProductTypeType.
        /// </summary>
        public bool IsAccommodation
        {
            get { return mProductTypeType == Enums.ProductTypeTypes.IsAccommodation; }
            set { }
        }

        /// <summary>
        /// Derived from ProductTypeType in the same way as IsAccommodation; assigning to it has no
        /// effect.
        /// </summary>
        public bool IsConference
        {
            get { return mProductTypeType == Enums.ProductTypeTypes.IsConference; }
            set { }
        }


        public string Printer
        {
            get { return mPrinter; }
            set { mPrinter = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public bool BlockPOS
        {
            get { return mBlockPOS; }
            set { mBlockPOS = value; }
        }

        public DateTime DateCreated
        {
            get { return mDateCreated; }
            set { mDateCreated = value; }
        }

        /// <summary>
        /// The getter hands out the stored list itself, so a caller that adds to it changes what
        /// the next Save writes.
        /// </summary>
        public List<int> SalesDepartments
        {
            get { return mSalesDepartments; }
            set { mSalesDepartments = value; }
        }

        public List<int> StorageAreas
        {
            get { return mStorageAreas; }
            set { mStorageAreas = value; }
        }

        public string ChildPolicy
        {
            get { return mChildPolicy; }
            set { mChildPolicy = value; }
        }

        public List<RoomTypeFacility> Facilities
        {
            get { return mFacilities; }
            set { mFacilities = value; }
        }

        #endregion Public Methods

        #region State Operations

        /// <summary>
        /// Returns ProductTypeID when Save succeeds, which for a new type is the freshly assigned
        /// sequence value, or -1 when Save returns false. Exceptions from Save pass through
        /// unchanged.
        /// </summary>
        public int SaveWebProductType()
        {
            //Save a new product type from web return product type id else return -1
            if (Save())
            {
                return mProductTypeID;
            }

            return -1;
        }

        /// <summary>
        /// Writes the object with a single INSERT or UPDATE and returns true only when exactly one
        /// row is affected. On success it adds a tree node for a new type and replaces
        /// GarletorCache.ProductTypes with a fresh LoadAll. It also calls Utils.AppsProductsChanged
        /// for the venue and, for an inactive type, removes it from all month rates. A failure
        /// closes the connection and is rethrown wrapped with the product type ID.
        /// </summary>
        public bool Save()
        {
            bool vResult = false;
            bool isNew = false;

            SqlConnection vConnection = Utils.newConnection();

            string vSqlString;

            // The venue check comes before the list joining and any SQL, so an object without a
            // venue is never written.
            if (mVenueID == -1)
            {
                return false;
            }

            // Concat the Sales department
            string vSalesDeps = "";

            foreach (int dep in this.mSalesDepartments)
            {
                vSalesDeps += dep.ToString() + ",";
            }

            // Drops the trailing comma: a single department 5 gives "5," and then "5", while an
            // empty list stays "" and is stored as an empty string.
            if (vSalesDeps.Length > 1)
            {
                vSalesDeps = vSalesDeps.Substring(0, vSalesDeps.Length - 1);
            }

            // Concat the Storage Areas
            string vStorageAreas = "";

            foreach (int dep in this.mStorageAreas)
            {
                vStorageAreas += dep.ToString() + ",";
            }

            // Same trimming as the sales departments; for example, areas [2, 9] become "2,9," and
            // then "2,9".
            if (vStorageAreas.Length > 1)
            {
                vStorageAreas = vStorageAreas.Substring(0, vStorageAreas.Length - 1);
            }


            if (mProductTypeID == -1)
            {
                // The ID is taken from the sequence before the INSERT runs, so the new row, the
                // tree node and the tax links made by callers all use this value.
                mProductTypeID = GarletorSequence.GetNextValue("GarletorProductTypes");
                mDateCreated = DateTime.Now;
                isNew = true;

                if (mImageIndex <= 0)
                    mImageIndex = 2;

                // Values follow the column list in order. DateCreated and DisplayDateTime are
                // bound as parameters below, and the remaining values are formatted into the text
                // by the Utils and Tables helpers.
                vSqlString = "INSERT INTO GarletorProductTypes ( ProductTypeID,VenueID,ProductTypeType,Is24Hours,IsActive,IntBlocked,Printer,Name,Description,IntDesc,ImageIndex,BlockPOS,WebGUIDno,MaxPax,Grading,eResRoomCode,In1RoomCode,DateCreated,UseCustomReport,CustomReportPath,Image1ID,Image2ID,Image3ID,Image4ID,VideoLink,AlwaysVisible,DisplayDateTime,SalesDepartments,StorageAreas,IsMiniBar,ChildPolicy ,PlateControl) VALUES (" +
                     Utils.SQLSetIdStr(mProductTypeID) + "," +
                     Utils.SQLSetIdStr(mVenueID) + "," +
                     ((int)mProductTypeType).ToString() + "," +
                     Utils.SQLBoolean(mIs24Hours) + "," +
                     Utils.SQLBoolean(mIsActive) + "," +
                     Utils.SQLBoolean(mInternetBlocked) + "," +
                     Tables.SQLString("GarletorProductTypes", "Printer", mPrinter, true) + "," +
                     Tables.SQLString("GarletorProductTypes", "Name", mName, false) + "," +
                     Tables.SQLString("GarletorProductTypes", "Description", mDescription, true) + "," +
                     Tables.SQLString("GarletorProductTypes", "IntDesc", mInternetDescription, true) + "," +
                     mImageIndex.ToString() + "," +
                     Utils.SQLBoolean(mBlockPOS) + "," +
                     "'" + mWebGUID.ToString() + "'," +
                     mMaxPax.ToString() + "," +
                     mGrading.ToString() + "," +
                     Tables.SQLString("GarletorProductTypes", "eResRoomCode", meResRoomCode, true) + "," +
                     Tables.SQLString("GarletorProductTypes", "In1RoomCode", mIn1RoomCode, true) + "," +
                     "@DateCreated" + "," +
                     Utils.SQLBoolean(mUseCustomReport) + "," +
                     Tables.SQLString("GarletorProductTypes", "CustomReportPath", mCustomReportPath, true) + "," +
                     Utils.SQLSetIdStr(mImage1ID) + "," +
                     Utils.SQLSetIdStr(mImage2ID) + "," +
                     Utils.SQLSetIdStr(mImage3ID) + "," +
                     Utils.SQLSetIdStr(mImage4ID) + "," +
                     Utils.SQLString(mVideoLink, true) + "," +
                    Utils.SQLBoolean(mAlwaysVisible) + "," +
                     "@DisplayDateTime," +
                    Utils.SQLString(vSalesDeps, true) + "," +
                    Utils.SQLString(vStorageAreas, true) + "," +
                    Utils.SQLBoolean(mIsMiniBar) + "," +
                    Utils.SQLString(mChildPolicy, true) + "," +
                    Utils.SQLBoolean(mPlateControl) + 
                    ")";
            }
            else
            {
                // Sets every INSERT column except ProductTypeID and DateCreated, so an update
                // never changes the stored creation date. VideoLink is bound through @VideoLink
                // here instead of being formatted into the text.
                vSqlString = "UPDATE GarletorProductTypes SET " +
                     " VenueID=" + Utils.SQLSetIdStr(mVenueID) + "," +
                     "ProductTypeType=" + ((int)mProductTypeType).ToString()  +  "," +
                     "Is24Hours=" + Utils.SQLBoolean(mIs24Hours) + "," +
                     "IsActive=" + Utils.SQLBoolean(mIsActive) + "," +
                     "IntBlocked=" + Utils.SQLBoolean(mInternetBlocked) + "," +
                     "Printer=" + Tables.SQLString("GarletorProductTypes", "Printer", mPrinter, true) + "," +
                     "Name=" + Tables.SQLString("GarletorProductTypes", "Name", mName, false) + "," +
                     "Description=" + Tables.SQLString("GarletorProductTypes", "Description", mDescription, true) + "," +
                     "IntDesc=" + Tables.SQLString("GarletorProductTypes", "IntDesc", mInternetDescription, true) + "," +
                     "ImageIndex=" + mImageIndex.ToString() + "," +
                     "BlockPOS=" + Utils.SQLBoolean(mBlockPOS) + "," +
                     "WebGUIDno='" + mWebGUID.ToString() + "'," +
                     "MaxPax=" + mMaxPax.ToString() + "," +
                     "Grading=" + mGrading.ToString() + "," +
                     "eResRoomCode=" + Tables.SQLString("GarletorProductTypes", "eResRoomCode", meResRoomCode, true) + "," +
                     "In1RoomCode=" + Tables.SQLString("GarletorProductTypes", "In1RoomCode", mIn1RoomCode, true) + "," +
                     "UseCustomReport=" + Utils.SQLBoolean(mUseCustomReport) + "," +
                     "CustomReportPath=" + Tables.SQLString("GarletorProductTypes", "CustomReportPath", mCustomReportPath, true) + "," +
                     "Image1ID=" + Utils.SQLSetIdStr(mImage1ID) + "," +
                     "Image2ID=" + Utils.SQLSetIdStr(mImage2ID) + "," +
                     "Image3ID=" + Utils.SQLSetIdStr(mImage3ID) + "," +
                     "Image4ID=" + Utils.SQLSetIdStr(mImage4ID) + "," +
                     "VideoLink=@VideoLink," +
                    "AlwaysVisible=" + Utils.SQLBoolean(mAlwaysVisible) + "," +
                     "DisplayDateTime=@DisplayDateTime," +
                     "SalesDepartments=" + Utils.SQLString(vSalesDeps, true) + "," +
                     "StorageAreas=" + Utils.SQLString(vStorageAreas, true) + "," +
                     "IsMiniBar=" + Utils.SQLBoolean(mIsMiniBar) + "," +
                     "ChildPolicy=" + Utils.SQLString(mChildPolicy, true) + "," +
                     "PlateControl=" + Utils.SQLBoolean(mPlateControl) +

                    " WHERE ProductTypeID=" + mProductTypeID.ToString();
            }
            try
            {
                vConnection.Open();
                SqlCommand vCommand = new SqlCommand(vSqlString, vConnection);

                // The parameters added must match the placeholders in the chosen statement.
                // @DateCreated appears only in the INSERT and @VideoLink only in the UPDATE, while
                // @DisplayDateTime appears in both.
                if (isNew)
                    vCommand.Parameters.Add("@DateCreated", System.Data.SqlDbType.DateTime).Value = mDateCreated.Date;
                else
                    vCommand.Parameters.Add("@VideoLink", System.Data.SqlDbType.NVarChar).Value = mVideoLink.ToString().Trim();

                vCommand.Parameters.Add("@DisplayDateTime", System.Data.SqlDbType.DateTime).Value = mDisplayDateTime;

                // A result of zero rows, such as an UPDATE whose ProductTypeID is not in the
                // table, gives false and skips all the follow-up steps below.
                vResult = vCommand.ExecuteNonQuery() == 1;
                vConnection.Close();

                if (vResult)
                {
                    if (isNew)
                    {
                        // Only a newly inserted type gets a tree node; updates leave the existing
                        // tree as it is.
                        GarletorTreeNode vTreeNode = new GarletorTreeNode(mVenueID);

                        vTreeNode.appendNew(0, mVenueID, mProductTypeID, -1, -1, mName, mDescription);
                    }

                    //This reloads the product types
                    GarletorCache.ProductTypes = SdhProductTypes.LoadAll();

                    // tell the pos and reception to reload it's cache 
                    Utils.AppsProductsChanged(mVenueID);

                    //remove the rates for product type which is inactive
                    if (!mIsActive)
                        SdhMonthRates.RemoveProductTypeFromAllRates(mProductTypeID);

                }
            }
            catch (Exception e)
            {
                // The Close after ExecuteNonQuery is skipped when any step throws, so the
                // connection is closed here as well. The original exception is kept as
                // InnerException.
                vConnection.Close();
                throw new System.Exception("Could not save ProductTypeID=" + mProductTypeID.ToString(), e);
            }

            return vResult;
        }

        #endregion State Operations


    }
}
