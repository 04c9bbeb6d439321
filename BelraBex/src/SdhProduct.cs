/*
 * Keeps one sellable product's settings in memory, writes them to the SdlProducts table, and
 * provides static helpers that move stock and work out cost prices. Save turns the fields into one
 * INSERT or UPDATE statement, then refreshes the product cache, the venue tree and the rate
 * tables. Stock moves go through UpdateStockOnHand, which hands recipes to
 * UpdateRecipeStockOnHand; that method walks the ingredients, calls back into UpdateStockOnHand or
 * itself for each one, and sums the cost it gets back. Deductions draw down SdlGoodsOnHand rows
 * one at a time, in the order GoodsOnHand.GetFirstInGoodsID returns them. Most members read
 * SdlCache for the active venue, the cached products and the product types, so that cache must be
 * loaded before a product is built or saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web.Services.Description;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using MelvaDex = SBase;
using LANREVO;
using Timer = System.Timers.Timer;

namespace BelraBex
{
    /// <summary>
    /// One product row. An ID field holding -1 means "not set": Save writes it through SQLSetIdStr,
    /// which turns any negative number into NULL. IDs whose default is 0 are written as 0. Most
    /// properties only wrap a private field, and their defaults are the field initialisers further
    /// down.
    /// </summary>
    public class SdhProduct
    {
        /// <summary>
        /// Defaults to true, and both the insert and the update write it to the PermitWithinRecipe
        /// column.
        /// </summary>
        public bool PermitWithinRecipe { get => this.mPermitWithinRecipe; set => this.mPermitWithinRecipe = value; }
        /// <summary>
        /// The update writes a value at or below zero as 0. The insert passes it through
        /// SQLSetIdStr, so a negative count is stored as NULL only for a new product.
        /// </summary>
        public int Portions { get { return this.mPortions; } set { this.mPortions = value; } }
        public bool IsPortioned { get { return this.mIsPortioned; } set { this.mIsPortioned = value; } }

        /// <summary>
        /// Save writes these three flags to three independent columns (CanBeSoldAsPortion,
        /// NeverSoldAsPortion, OnlySoldAsPortion) and does not check them against one another. All
        /// three default to false.
        /// </summary>
        public bool CanBeSoldAsPortions { get { return this.mCanBeSoldAsPortions; } set { this.mCanBeSoldAsPortions = value; } }
        public bool NeverSoldAsPortions { get { return this.mNeverSoldAsPortions; } set { this.mNeverSoldAsPortions = value; } }
        public bool OnlySoldAsPortions { get { return this.mOnlySoldAsPortions; } set { this.mOnlySoldAsPortions = value; } }

        /// <summary>
        /// Defaults to -1, so it is stored as NULL until it is set.
        /// </summary>
        public int PortionedProductID { get { return this.mPortionedProductID; } set { this.mPortionedProductID = value; } }

        public bool CanBeSoldAsDouble { get { return this.mCanBeSoldAsDouble; } set { this.mCanBeSoldAsDouble = value; } }

        /// <summary>
        /// Save resets any value below SdlCache.DefaultScaleProductID to -1, which is then stored
        /// as NULL. New values come from GetNextScaleProdID, and ScaleProdIDExist checks them for
        /// clashes.
        /// </summary>
        public int ScaleProductID { get { return this.mScaleProductID;} set{ this.mScaleProductID = value;} }

        /// <summary>
        /// Defaults to 7, and ScaleFont2 below defaults to 3; both are written to columns of the
        /// same name.
        /// </summary>
        public int ScaleFont1 { get { return this.mScaleFont1; } set { this.mScaleFont1 = value; } }

        public int ScaleFont2 { get { return this.mScaleFont2; } set { this.mScaleFont2 = value; } }

        /// <summary>
        /// Stored as Scale_Price. UpdateStockOnHand divides the amount read from a scale barcode by
        /// this value to get the quantity sold, so it must not be zero when such a barcode is
        /// passed in.
        /// </summary>
        public decimal ScaleProductPrice { get { return this.mScaleProductPrice; } set { this.mScaleProductPrice = value; } }

        public int BookingIntervalID { get { return this.mBookingIntervalID; } set { this.mBookingIntervalID = value; } }

        /// <summary>
        /// StartTime and EndTime are free text, and Save writes an empty or null value as NULL.
        /// </summary>
        public string StartTime { get { return this.mStartTime; } set { this.mStartTime = value; } }

        public string EndTime { get { return this.mEndTime; } set { this.mEndTime = value; } }

        /// <summary>
        /// TransExist and Purchased both default to true, and Save writes neither of them.
        /// </summary>
        public bool TransExist { get => mTransExist; set => mTransExist = value; }
        public bool Purchased { get => mPurchased; set => mPurchased = value; }
        public bool MaySwopInPos { get { return this.mMaySwopInPos; } set { this.mMaySwopInPos = value; } }
        /// <summary>
        /// An empty barcode is stored as NULL. The scale barcode that UpdateStockOnHand reads
        /// arrives as a parameter, not from this property.
        /// </summary>
        public string BarCode { get { return this.mBarCode; } set { this.mBarCode = value; } }
        /// <summary>
        /// With MeasurementTypeID 1 or 2, the stock code scales quantities of a bulk product by
        /// 1000 or 1000000. Save also compares this flag with the cached copy, and a product that
        /// becomes bulk is removed from all month rates.
        /// </summary>
        public bool IsBulkProduct { get { return this.mIsBulkProduct; } set { this.mIsBulkProduct = value; } }
        /// <summary>
        /// MeasurementID and MealCategoryID default to 0 and are written as 0, not NULL, because
        /// SQLSetIdStr turns only negative IDs into NULL.
        /// </summary>
        public int MeasurementID { get; set; }

        public int MealCategoryID { get; set; }

        public bool CanBePurchased { get { return this.mCanBePurchased; } set { this.mCanBePurchased = value; } }

        public decimal Price { get { return this.mPrice; } set { this.mPrice = value; } }

        public decimal CostPrice{get;set;}

        /// <summary>
        /// Written only when it is later than SqlDateTime.MinValue, so an unset DateTime leaves the
        /// column out of both the INSERT and the UPDATE.
        /// </summary>
        public DateTime CostPriceDate { get; set; }

        /// <summary>
        /// When above zero, UpdateStockOnHand books every stock move of this product to this
        /// storage area instead of the one passed in.
        /// </summary>
        public int MiniBarStorageAreaID { get { return this.mMiniBarStorageAreaID; } set { this.mMiniBarStorageAreaID = value; } }

        public int MiniBarCategoryID { get { return this.mMiniBarCategoryID; } set { this.mMiniBarCategoryID = value; } }

        /// <summary>
        /// The four extra category IDs default to -1 and are stored as NULL, while SubCategoryID2
        /// to 5 below default to 0 and are stored as 0.
        /// </summary>
        public int CategoryID2 { get { return this.mCategoryID2; } set { this.mCategoryID2 = value; } }
        public int CategoryID3 { get { return this.mCategoryID3; } set { this.mCategoryID3 = value; } }
        public int CategoryID4 { get { return this.mCategoryID4; } set { this.mCategoryID4 = value; } }
        public int CategoryID5 { get { return this.mCategoryID5; } set { this.mCategoryID5 = value; } }

        public int SubCategoryID2 { get { return this.mSubCategoryID2; } set { this.mSubCategoryID2 = value; } }
        public int SubCategoryID3 { get { return this.mSubCategoryID3; } set { this.mSubCategoryID3 = value; } }
        public int SubCategoryID4 { get { return this.mSubCategoryID4; } set { this.mSubCategoryID4 = value; } }
        public int SubCategoryID5 { get { return this.mSubCategoryID5; } set { this.mSubCategoryID5 = value; } }

        public bool OwnWebsiteProduct { get { return mOwnWebsiteProduct; } set { mOwnWebsiteProduct = value; } }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool NeverIssued { get { return mNeverIssued; } set { mNeverIssued = value; } }
        /// <summary>
        /// A small product whose MasterProductID is above zero holds no stock of its own.
        /// UpdateStockOnHand books its moves against the master, and the cost methods scale the
        /// master's price by the SalesQuantity ratio.
        /// </summary>
        public bool IsSmallProduct { get { return mIsSmallProduct; } set { mIsSmallProduct = value; } }
        /// <summary>
        /// Number of stock units one sale uses. UpdateStockOnHand multiplies the quantity sold by
        /// it when it is above zero: 2 sold with SalesQuantity 0.5 moves 1 unit. The recipe code
        /// divides ingredient quantities by it.
        /// </summary>
        public decimal SalesQuantity { get { return mSalesQuantity; } set { mSalesQuantity = value; } }
        /// <summary>
        /// 1 and 2 select the 1000 and 1000000 factors for bulk products in the stock and cost
        /// code. With 0, UpdateStockOnHand moves the quantity exactly as given.
        /// </summary>
        public int MeasurementTypeID { get { return mMeasurementTypeID; } set { mMeasurementTypeID = value; } }

        public int Responsible_UserID { get { return mResponsible_UserID; } set { mResponsible_UserID = value; } }

        public int MasterProductID { get { return mMasterProductID; } set { mMasterProductID = value; } }

        /// <summary>
        /// Backed by mSmallUnitProductID and stored in the SmallUnitProductID column.
        /// </summary>
        public int SmallUnitsProductID { get { return mSmallUnitProductID; } set { mSmallUnitProductID = value; } }

        /// <summary>
        /// Defaults: NeverSoldSmallerUnits is true, while OnlySoldSmallerUnits and
        /// CanBeSoldSmallerUnits are false. Save writes each flag as it stands.
        /// </summary>
        public bool OnlySoldSmallerUnits { get { return mOnlySoldSmallerUnits; } set { mOnlySoldSmallerUnits = value; } }
        public bool NeverSoldSmallerUnits { get { return mNeverSoldSmallerUnits; } set { mNeverSoldSmallerUnits = value; } }
        public bool CanBeSoldSmallerUnits { get { return mCanBeSoldSmallerUnits; } set { mCanBeSoldSmallerUnits = value; } }
        /// <summary>
        /// A recipe is not booked to goods rows under its own ID. UpdateStockOnHand passes it to
        /// UpdateRecipeStockOnHand, which moves the ingredients instead.
        /// </summary>
        public bool IsRecipe { get { return mIsRecipe; } set { mIsRecipe = value; } }

        /// <summary>
        /// Save joins the list with commas, so [2, 5] becomes '2,5', and stores an empty list as
        /// NULL.
        /// </summary>
        public List<int> SellingOptions { get { return mSellingOptions; } set { mSellingOptions = value; } }

        /// <summary>
        /// Stored in ReOrderResponsible_UserID2 and ReOrderResponsible_UserID1 respectively; both
        /// default to -1 and so are stored as NULL.
        /// </summary>
        public int ResponsibleEmployee2ID { get { return mResponsibleEmployee2ID; } set { mResponsibleEmployee2ID = value; } }
        public int ResponsibleEmployee1ID { get { return mResponsibleEmployee1ID; } set { mResponsibleEmployee1ID = value; } }
        public bool NeverSold { get { return mNeverSold; } set { mNeverSold = value; } }
        public int PackagesOnHand { get { return mPackagesOnHand; } set { mPackagesOnHand = value; } }
        public int ReOrderLevel { get { return mReOrderLevel; } set { mReOrderLevel = value; } }
        /// <summary>
        /// Written into the SQL as the text of the double, not as a parameter.
        /// </summary>
        public double ProfitMargin { get { return mProfitMargin; } set { mProfitMargin = value; } }

        public bool TransferPackageOnly { get { return mTransferPackageOnly; } set { mTransferPackageOnly = value; } }

        public int NumUnitsInPackage { get { return mNumUnitsInPackage; } set { mNumUnitsInPackage = value; } }

        public string PackageName { get { return mPackageName; } set { mPackageName = value; } }

        public bool IsStockItem { get { return mIsStockItem; } set { mIsStockItem = value; } }

        public int SubCategoryID { get { return mSubCategoryID; } set { mSubCategoryID = value; } }

        public bool ExcludeFromSurveys { get { return mExcludeFromSurveys; } set { mExcludeFromSurveys = value; } }

        List<int> mStorageAreas = new List<int>();
        /// <summary>
        /// Saved as comma-joined text, the same way as SellingOptions. The list instance is shared
        /// with any ShallowClone.
        /// </summary>
        public List<int> StorageAreas { get { return mStorageAreas; } set { mStorageAreas = value; } }

        /// <summary>
        /// Image1ID to Image4ID default to -1, so they are stored as NULL until set.
        /// </summary>
        public int Image1ID { get { return mImage1ID; } set { mImage1ID = value; } }
        public int Image2ID { get { return mImage2ID; } set { mImage2ID = value; } }
        public int Image3ID { get { return mImage3ID; } set { mImage3ID = value; } }
        public int Image4ID { get { return mImage4ID; } set { mImage4ID = value; } }

        /// <summary>
        /// Save does not write this list.
        /// </summary>
        public List<int> ImageIDs { get { return mImageIDs; } set { mImageIDs = value; } }

        List<int> mSellingOptions = new List<int>();
        List<int> mImageIDs = new List<int>();
        public int ProductID { get { return mProductID; } set { mProductID = value; } }
        public int ProductTypeID { get { return mProductTypeID; } set { mProductTypeID = value; } }
        public int ProductStatusID { get { return mProductStatusID; } set { mProductStatusID = value; } }
        public int VenueID { get { return mVenueID; } set { mVenueID = value; } }
        /// <summary>
        /// SetProductSequence changes this value in place and then saves the product.
        /// </summary>
        public int DisplaySequence { get { return mDispSequence; } set { mDispSequence = value; } }
        public int ImageIndex { get { return mImageIndex; } set { mImageIndex = value; } }

        public bool IsActive { get { return mIsActive; } set { mIsActive = value; } }
        public bool IsTaxable { get { return mIsTaxable; } set { mIsTaxable = value; } }
        public bool IsHidden { get { return mIsHidden; } set { mIsHidden = value; } }
        public bool IsCustomRatePackage { get { return mIsCustomRatePackage; } set { mIsCustomRatePackage = value; } }
        public string Name { get { return mName; } set { mName = value; } }
        public string Description { get { return mDescription; } set { mDescription = value; } }
        public string Postings { get { return mPostings; } set { mPostings = value; } }
        /// <summary>
        /// The foreground colour defaults to 0,0,0 and the background to 255,255,255, and each
        /// channel has its own column.
        /// </summary>
        public byte ForeColorR { get { return mColorForeR; } set { mColorForeR = value; } }
        public byte ForeColorG { get { return mColorForeG; } set { mColorForeG = value; } }
        public byte ForeColorB { get { return mColorForeB; } set { mColorForeB = value; } }
        public byte BackColorR { get { return mColorBackR; } set { mColorBackR = value; } }
        public byte BackColorG { get { return mColorBackG; } set { mColorBackG = value; } }
        public byte BackColorB { get { return mColorBackB; } set { mColorBackB = value; } }
        public DateTime DateCreated { get { return mDateCreated; } set { mDateCreated = value; } }
        public decimal CostPerc { get { return mCostPerc; } set { mCostPerc = value; } }

        /// <summary>
        /// A ProductID of -1 makes Save insert a new row and take a new ID from SdlSequence.
        /// ProductTypeID must be above zero, or Save returns false without touching the database.
        /// Every constructor overwrites VenueID.
        /// </summary>
        int mProductID = -1;
        int mProductTypeID = -1;
        int mProductStatusID = -1;
        int mVenueID = -1;

        Boolean mOwnWebsiteProduct;
        int mImageIndex;
        Boolean mInternetBlocked;

        bool mIsActive = true;
        bool mIsTaxable = true;
        bool mExcludeFromSurveys;
        bool mIsHidden;
        bool mIsCustomRatePackage;
        bool mIsDummy;

        string mName = "";
        string mDescription = "";
        string mPostings = "";
        int mDispSequence;
        byte mColorForeR;
        byte mColorForeG;
        byte mColorForeB;
        byte mColorBackR = 255;
        byte mColorBackG = 255;
        byte mColorBackB = 255;

        /// <summary>
        /// initProductType fills this on first use and keeps it once found.
        /// </summary>
        private SdhProductType mProductType;
        private DateTime mDateCreated;
        private decimal mCostPerc = 0;
   
        string mPackageName = "";
        private int mSubCategoryID;
        private bool mIsStockItem;
        private int mNumUnitsInPackage;
        private bool mTransferPackageOnly;
        private double mProfitMargin;
        private int mReOrderLevel;
        private int mPackagesOnHand;
        private bool mNeverSold;
        private int mResponsibleEmployee1ID = -1;
        private int mResponsibleEmployee2ID = -1;
        private bool mIsRecipe;
        private bool mCanBeSoldSmallerUnits = false;
        private bool mNeverSoldSmallerUnits = true;
        private bool mOnlySoldSmallerUnits = false;
        private int mSmallUnitProductID = -1;
        private int mMasterProductID = -1;
        private int mMeasurementTypeID;
        private decimal mSalesQuantity;
        private bool mIsSmallProduct;
        private int mImage1ID = -1;
        private int mImage2ID = -1;
        private int mImage3ID = -1;
        private int mImage4ID = -1;
        private int mResponsible_UserID = -1;
        private bool mNeverIssued = true;
        private int mSubCategoryID2;
        private int mSubCategoryID3;
        private int mSubCategoryID4;
        private int mSubCategoryID5;
        private int mCategoryID2 = -1;
        private int mCategoryID3 = -1;
        private int mCategoryID4 = -1;
        private int mCategoryID5 = -1;
        private int mMiniBarCategoryID;
        private int mMiniBarStorageAreaID;
        private decimal mPrice;
        private bool mCanBePurchased;
        private bool mIsBulkProduct;
        private string mBarCode = "";
        private int mScaleProductID = -1;
        private int mScaleFont1 = 7;
        private int mScaleFont2 = 3;
        private bool mTransExist = true;
        private bool mMaySwopInPos;
        private string mStartTime;
        private string mEndTime;
        private int mBookingIntervalID;
        private decimal mScaleProductPrice;
        private int mPortionedProductID = -1;
        private bool mCanBeSoldAsDouble;
        private bool mIsPortioned;
        private int mPortions;
        private bool mCanBeSoldAsPortions;
        private bool mNeverSoldAsPortions;
        private bool mOnlySoldAsPortions;
        private bool mPurchased = true;
        private bool mPermitWithinRecipe = true;

        /// <summary>
        /// Auto-property that Save writes to the SoldViaScale column.
        /// </summary>
        public bool SoldViaScale { get; set; }

        /// <summary>
        /// Every constructor reads SdlCache.ActiveVenue, so an active venue must be set before any
        /// product is created.
        /// </summary>
        public SdhProduct(int prodID)
        {
            mProductID = prodID;
            mVenueID = SdlCache.ActiveVenue.VenueID;
        }

        public SdhProduct(int prodTypeID, int prodID)
        {
            mProductTypeID = prodTypeID;
            mProductID = prodID;
            mVenueID = SdlCache.ActiveVenue.VenueID;
        }

        public SdhProduct()
        {
            mVenueID = SdlCache.ActiveVenue.VenueID;
        }

        /// <summary>
        /// MemberwiseClone copies fields only. The clone shares the StorageAreas, SellingOptions
        /// and ImageIDs lists and the cached product type with the original, so a list change made
        /// through one shows in both.
        /// </summary>
        public SdhProduct ShallowClone()
        {
            return (SdhProduct)this.MemberwiseClone();
        }

        /// <summary>
        /// Looks up this product's type in SdlCache.ProductTypes and returns whether that type's
        /// SalesDepartments contain the given department; the first matching type decides. Returns
        /// false when the type is not in the cache.
        /// </summary>
        public bool MaySellProduct(int pSalesDepartmentID)
        {
            foreach (var type in SdlCache.ProductTypes)
            {
                if (this.mProductTypeID == type.ProductTypeID)
                {
                    return type.SalesDepartments.Contains(pSalesDepartmentID);
                }
            }

            return false;
        }

        /// <summary>
        /// Calls Save on pProduct. Returns this instance's ProductID when that save reports
        /// success, and -1 otherwise.
        /// </summary>
        public int SaveWebProduct(SdhProduct pProduct)
        {
            if (pProduct.Save())
            {
                return this.mProductID;
            }

            return -1;
        }

        /// <summary>
        /// Writes this product as one statement and refreshes the caches when it succeeds. Returns
        /// true only when exactly one row was affected, and returns false at once when
        /// ProductTypeID is zero or less. A ProductID of -1 selects the INSERT path, which sets the
        /// new ID and DateCreated on this instance before the statement runs. Database errors are
        /// rethrown, wrapped with the product and type IDs.
        /// </summary>
        public bool Save()
        {
            Boolean result = false;
            Boolean insert = false;
            String sql;
            SqlCommand setCmd;
            SqlConnection setCon = MelvaDex.Utils.newConnection();

            if (mProductTypeID <= 0)
            {
                return false;
            }

            if (mScaleProductID < SdlCache.DefaultScaleProductID)
            {
                mScaleProductID = -1;
            }

            // convert storage area list to string
            String storageAreas = "";
            // From [3, 7, 12] this builds "3,7,12," and then drops the trailing comma. A single
            // entry such as [5] gives "5,", which has length 2 and is trimmed the same way. An
            // empty list stays "", and SQLString stores it as NULL.
            foreach (Int32 i in mStorageAreas)
            {
                storageAreas += i.ToString() + ",";
            }
            if (storageAreas.Length > 1)
            {
                storageAreas = storageAreas.Substring(0, storageAreas.Length - 1);
            }
            // convert selling option list to string
            String sellingOptions = "";   
            foreach (Int32 i in mSellingOptions)
            {
                sellingOptions += i.ToString() + ",";
            }
            if (sellingOptions.Length > 1)
            {
                sellingOptions = sellingOptions.Substring(0, sellingOptions.Length - 1);
            }

            // The ID and DateCreated are set on this instance before the statement runs, and they
            // stay set whatever the result.
            if (mProductID == -1)
            {
                mProductID = SdlSequence.GetNextValue("SdlProducts");
                mDateCreated = DateTime.Now;
                insert = true;
                // The column list and the VALUES list must stay in the same order. CostPriceDate
                // appears in both only when the date is later than SqlDateTime.MinValue, and the
                // same test adds its parameter further down, so all three places must change
                // together. DateCreated is passed as @DateCreated with its time part removed.
                sql = "INSERT INTO SdlProducts (ProductID,ProductTypeID,VenueID,Name,IsActive,IsTaxable,IsHidden,IsDummy,IntBlocked," +
                    "Description,Postings,DispSequence,ColForeR,ColForeG,ColForeB," +
                    "ColBackR,ColBackG,ColBackB,ImageIndex,ProductStatusID,DateCreated,CostPerc,IsCustomRatePackage,Image1ID,Image2ID,Image3ID,Image4ID,ExcludeFromSurveys," +
                    "SubCategoryID,StockItem,PackageName,NumUnitsInPackage,TransferPackageOnly,ProfitMargin,ReOrderLevel," +
                    "PackagesOnHand,NeverSold,ReOrderResponsible_UserID1,ReOrderResponsible_UserID2,StorageAreas,SellingOptions,IsRecipe," +
                    "CanBeSoldSmallerUnits,NeverSoldSmallerUnits,OnlySoldSmallerUnits,SmallUnitProductID,MasterProductID,Responsible_UserID,MeasurementTypeID,SalesQuantity,IsSmallProduct,NeverIssued,OwnWebsiteProduct" +
                    ",SubCategoryID2,SubCategoryID3,SubCategoryID4,SubCategoryID5,CategoryID2,CategoryID3,CategoryID4,CategoryID5,MiniBarCategoryID,MiniBarStorageAreaID,Price,CanBePurchased,IsBulkProduct,MeasurementID,MealCategoryID" +
                    ",BarCode,CostPrice" + (CostPriceDate > SqlDateTime.MinValue.Value ? ",CostPriceDate" : "")+ ",MaySwopInPos,StartTime,EndTime,BookingIntervalID,Scale_ProductID,Scale_Price,ScaleFont1,ScaleFont2,CanBeSoldAsDouble" +
                    ",IsPortioned,Portions,CanBeSoldAsPortion,NeverSoldAsPortion,OnlySoldAsPortion,PortionedProductID,PermitWithinRecipe,SoldViaScale) VALUES (" +
                    MelvaDex.Utils.SQLSetIdStr(this.mProductID) + "," + MelvaDex.Utils.SQLSetIdStr(this.mProductTypeID) + "," + MelvaDex.Utils.SQLSetIdStr(this.mVenueID) + "," + 
                    Tables.SQLString("SdlProducts", "Name", this.mName, false) + "," + MelvaDex.Utils.SQLBoolean(this.mIsActive) + "," + MelvaDex.Utils.SQLBoolean(this.mIsTaxable) + "," + MelvaDex.Utils.SQLBoolean(this.mIsHidden) + "," + MelvaDex.Utils.SQLBoolean(this.mIsDummy) + "," + MelvaDex.Utils.SQLBoolean(this.mInternetBlocked) + "," +
                    Tables.SQLString("SdlProducts", "Description", this.mDescription, true) + "," + Tables.SQLString("SdlProducts", "Description", this.mPostings, true) + "," + MelvaDex.Utils.SQLSetIdParm(this.mDispSequence) + "," +
                    MelvaDex.Utils.SQLSetIdParm(this.mColorForeR) + "," + MelvaDex.Utils.SQLSetIdParm(this.mColorForeG) + "," + MelvaDex.Utils.SQLSetIdParm(this.mColorForeB) + "," +
                    MelvaDex.Utils.SQLSetIdParm(this.mColorBackR) + "," + MelvaDex.Utils.SQLSetIdParm(this.mColorBackG) + "," + MelvaDex.Utils.SQLSetIdParm(this.mColorBackB) + "," +
                    MelvaDex.Utils.SQLSetIdParm(this.mImageIndex) + "," + MelvaDex.Utils.SQLSetIdStr(this.mProductStatusID) + ",@DateCreated," +
                    this.mCostPerc.ToString() + "," + MelvaDex.Utils.SQLBoolean(this.mIsCustomRatePackage)
                    + "," + MelvaDex.Utils.SQLSetIdStr(this.mImage1ID) + "," + MelvaDex.Utils.SQLSetIdStr(mImage2ID) + "," + MelvaDex.Utils.SQLSetIdStr(mImage3ID) + "," + MelvaDex.Utils.SQLSetIdStr(mImage4ID) + "," + MelvaDex.Utils.SQLBoolean(this.mExcludeFromSurveys)
                    + "," + MelvaDex.Utils.SQLSetIdStr(mSubCategoryID) + "," + MelvaDex.Utils.SQLBoolean(this.mIsStockItem)
                    + "," + MelvaDex.Utils.SQLString(mPackageName, true) + "," + MelvaDex.Utils.SQLSetIdStr(mNumUnitsInPackage) + "," + MelvaDex.Utils.SQLBoolean(this.mTransferPackageOnly)
                    + "," + mProfitMargin.ToString() + "," + MelvaDex.Utils.SQLSetIdStr(this.mReOrderLevel)
                    + "," + MelvaDex.Utils.SQLSetIdStr(this.mPackagesOnHand) + "," + MelvaDex.Utils.SQLBoolean(this.mNeverSold)
                    + "," + MelvaDex.Utils.SQLSetIdStr(mResponsibleEmployee1ID) + "," + MelvaDex.Utils.SQLSetIdStr(mResponsibleEmployee2ID)
                    + "," + MelvaDex.Utils.SQLString(storageAreas, true) + "," + MelvaDex.Utils.SQLString(sellingOptions, true) + "," + MelvaDex.Utils.SQLBoolean(this.mIsRecipe)
                    + "," + MelvaDex.Utils.SQLBoolean(this.mCanBeSoldSmallerUnits) + "," + MelvaDex.Utils.SQLBoolean(this.mNeverSoldSmallerUnits) 
                    + "," + MelvaDex.Utils.SQLBoolean(this.mOnlySoldSmallerUnits) + "," + MelvaDex.Utils.SQLSetIdStr(mSmallUnitProductID) + "," + MelvaDex.Utils.SQLSetIdStr(mMasterProductID) + "," +
                    MelvaDex.Utils.SQLSetIdStr(mResponsible_UserID) + "," + MelvaDex.Utils.SQLSetIdStr(mMeasurementTypeID) + "," + mSalesQuantity.ToString()
                    + "," + MelvaDex.Utils.SQLBoolean(mIsSmallProduct) + "," + MelvaDex.Utils.SQLBoolean(mNeverIssued) + "," + MelvaDex.Utils.SQLBoolean(mOwnWebsiteProduct)
                    + "," + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID2) + "," + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID3) + "," + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID4) + "," + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID5)
                    + "," + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID2) + "," + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID3) + "," + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID4) + "," + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID5)
                    + "," + MelvaDex.Utils.SQLSetIdStr(mMiniBarCategoryID) + "," + MelvaDex.Utils.SQLSetIdStr(mMiniBarStorageAreaID) + "," + mPrice.ToString() + "," + MelvaDex.Utils.SQLBoolean(mCanBePurchased)
                    + "," + MelvaDex.Utils.SQLBoolean(mIsBulkProduct) + "," + MelvaDex.Utils.SQLSetIdStr(MeasurementID) + "," + MelvaDex.Utils.SQLSetIdStr(MealCategoryID)
                    + "," + MelvaDex.Utils.SQLString(mBarCode, true) +",@CostPrice" + (CostPriceDate > SqlDateTime.MinValue.Value ? ",@CostPriceDate" : "") + "," + MelvaDex.Utils.SQLBoolean(this.mMaySwopInPos) + "," + MelvaDex.Utils.SQLString(this.mStartTime, true) + "," + MelvaDex.Utils.SQLString(this.mEndTime, true) + "," + MelvaDex.Utils.SQLSetIdStr(this.mBookingIntervalID) + "," + MelvaDex.Utils.SQLSetIdStr(this.mScaleProductID)
                    + "," + this.mScaleProductPrice.ToString() +","+MelvaDex.Utils.SQLSetIdStr(this.mScaleFont1) + "," + MelvaDex.Utils.SQLSetIdStr(this.mScaleFont2) + "," + MelvaDex.Utils.SQLBoolean(this.mCanBeSoldAsDouble)
                    + "," + MelvaDex.Utils.SQLBoolean(this.mIsPortioned) + "," + MelvaDex.Utils.SQLSetIdStr(this.mPortions) + "," + MelvaDex.Utils.SQLBoolean(this.mCanBeSoldAsPortions) + "," + MelvaDex.Utils.SQLBoolean(this.mNeverSoldAsPortions) + "," + MelvaDex.Utils.SQLBoolean(this.mOnlySoldAsPortions) + "," + MelvaDex.Utils.SQLSetIdStr(this.mPortionedProductID) + "," + MelvaDex.Utils.SQLBoolean(this.mPermitWithinRecipe) + "," + 
                    MelvaDex.Utils.SQLBoolean(this.SoldViaScale) + " )";
            }
            else
            {
                // The update leaves DateCreated untouched. It writes Name with SQLString's
                // non-null form, so an empty name becomes '' rather than NULL.
                sql = "UPDATE SdlProducts SET " +
                    "ProductTypeID=" + MelvaDex.Utils.SQLSetIdStr(this.mProductTypeID) + "," + "VenueID=" + MelvaDex.Utils.SQLSetIdStr(this.mVenueID) + "," +
                    "IsActive=" + MelvaDex.Utils.SQLBoolean(this.mIsActive) + "," + "IsTaxable=" + MelvaDex.Utils.SQLBoolean(this.mIsTaxable) + "," +
                    "IntBlocked=" + MelvaDex.Utils.SQLBoolean(this.mInternetBlocked) + "," +
                    "IsHidden=" + MelvaDex.Utils.SQLBoolean(this.mIsHidden) + "," + "IsDummy=" + MelvaDex.Utils.SQLBoolean(this.mIsDummy) + "," +
                    "Name=" + MelvaDex.Utils.SQLString(this.mName, false) + "," +
                    "Description=" + MelvaDex.Utils.SQLString(this.mDescription, true) + "," + "Postings=" + MelvaDex.Utils.SQLString(this.mPostings, true) + "," +
                    "DispSequence=" + MelvaDex.Utils.SQLSetIdParm(this.mDispSequence) + "," +
                    "ColForeR=" + MelvaDex.Utils.SQLSetIdParm(this.mColorForeR) + "," + "ColForeG=" + MelvaDex.Utils.SQLSetIdParm(this.mColorForeG) + "," + "ColForeB=" + MelvaDex.Utils.SQLSetIdParm(this.mColorForeB) + "," +
                    "ColBackR=" + MelvaDex.Utils.SQLSetIdParm(this.mColorBackR) + "," + "ColBackG=" + MelvaDex.Utils.SQLSetIdParm(this.mColorBackG) + "," + "ColBackB=" + MelvaDex.Utils.SQLSetIdParm(this.mColorBackB) + "," +
                    "ImageIndex=" + MelvaDex.Utils.SQLSetIdParm(this.mImageIndex) + "," +
                    "ProductStatusID=" + MelvaDex.Utils.SQLSetIdStr(this.mProductStatusID) + "," +
                    "CostPerc=" + this.mCostPerc.ToString() + "," + "IsCustomRatePackage=" + MelvaDex.Utils.SQLBoolean(this.mIsCustomRatePackage)
                    + "," + "Image1ID=" + MelvaDex.Utils.SQLSetIdStr(this.mImage1ID) + "," + "Image2ID=" + MelvaDex.Utils.SQLSetIdStr(this.mImage2ID) + "," + "Image3ID=" + MelvaDex.Utils.SQLSetIdStr(this.mImage3ID) + "," + "Image4ID=" + MelvaDex.Utils.SQLSetIdStr(this.mImage4ID) + "," + 
                    "ExcludeFromSurveys=" + MelvaDex.Utils.SQLBoolean(this.mExcludeFromSurveys) + "," + "SubCategoryID=" + MelvaDex.Utils.SQLSetIdStr(mSubCategoryID) + "," + "StockItem=" + MelvaDex.Utils.SQLBoolean(this.mIsStockItem)
                    + "," + "PackageName=" + MelvaDex.Utils.SQLString(mPackageName, true) + "," + "NumUnitsInPackage=" + MelvaDex.Utils.SQLSetIdStr(mNumUnitsInPackage) + "," + "TransferPackageOnly=" + MelvaDex.Utils.SQLBoolean(this.mTransferPackageOnly)
                    + "," + "ProfitMargin=" + mProfitMargin.ToString() + "," + "ReOrderLevel=" + MelvaDex.Utils.SQLSetIdStr(this.mReOrderLevel)
                    + "," + "PackagesOnHand=" + MelvaDex.Utils.SQLSetIdStr(this.mPackagesOnHand) + "," + "NeverSold=" + MelvaDex.Utils.SQLBoolean(this.mNeverSold)
                    + "," + "ReOrderResponsible_UserID1=" + MelvaDex.Utils.SQLSetIdStr(mResponsibleEmployee1ID) + "," + "ReOrderResponsible_UserID2=" + MelvaDex.Utils.SQLSetIdStr(mResponsibleEmployee2ID)
                    + "," + "StorageAreas=" + MelvaDex.Utils.SQLString(storageAreas, true) + "," + "SellingOptions=" + MelvaDex.Utils.SQLString(sellingOptions, true) + "," + "IsRecipe=" + MelvaDex.Utils.SQLBoolean(this.mIsRecipe) 
                    + "," + "CanBeSoldSmallerUnits=" + MelvaDex.Utils.SQLBoolean(this.mCanBeSoldSmallerUnits) 
                    + "," + "NeverSoldSmallerUnits="+ MelvaDex.Utils.SQLBoolean(this.mNeverSoldSmallerUnits) + "," + "OnlySoldSmallerUnits=" + MelvaDex.Utils.SQLBoolean(this.mOnlySoldSmallerUnits) + "," + "SmallUnitProductID=" + MelvaDex.Utils.SQLSetIdStr(this.mSmallUnitProductID) 
                    + "," + "MasterProductID=" + MelvaDex.Utils.SQLSetIdStr(this.mMasterProductID) + "," + "Responsible_UserID=" + MelvaDex.Utils.SQLSetIdStr(this.mResponsible_UserID) + "," + "MeasurementTypeID=" + MelvaDex.Utils.SQLSetIdStr(this.mMeasurementTypeID) + "," + "SalesQuantity=" + this.mSalesQuantity.ToString()
                    + "," + "IsSmallProduct=" + MelvaDex.Utils.SQLBoolean(this.mIsSmallProduct) + "," + "NeverIssued=" + MelvaDex.Utils.SQLBoolean(this.mNeverIssued) + "," + "OwnWebsiteProduct=" + MelvaDex.Utils.SQLBoolean(mOwnWebsiteProduct)
                    + "," +"SubCategoryID2=" + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID2) + "," + "SubCategoryID3=" + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID3) + "," + "SubCategoryID4=" + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID4) + "," + "SubCategoryID5=" + MelvaDex.Utils.SQLSetIdStr(this.mSubCategoryID5)
                    + "," + "CategoryID2=" + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID2) + "," + "CategoryID3=" + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID3) + "," + "CategoryID4=" + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID4) + "," + "CategoryID5=" + MelvaDex.Utils.SQLSetIdStr(this.mCategoryID5)
                    + "," + "MiniBarCategoryID=" + MelvaDex.Utils.SQLSetIdStr(mMiniBarCategoryID) + "," + "MiniBarStorageAreaID=" + MelvaDex.Utils.SQLSetIdStr(mMiniBarStorageAreaID) + "," + "Price=" + mPrice.ToString() + "," + "CanBePurchased=" + MelvaDex.Utils.SQLBoolean(mCanBePurchased)
                    + "," + "IsBulkProduct=" + MelvaDex.Utils.SQLBoolean(mIsBulkProduct) + "," + "MeasurementID=" + MelvaDex.Utils.SQLSetIdStr(MeasurementID) + "," + "MealCategoryID=" + MelvaDex.Utils.SQLSetIdStr(MealCategoryID) + "," + "BarCode=" + MelvaDex.Utils.SQLString(mBarCode, true) + 
                     ",CostPrice=@CostPrice" + (CostPriceDate > SqlDateTime.MinValue.Value ? ",CostPriceDate=@CostPriceDate" : "") + "," +
                    "MaySwopInPos=" + MelvaDex.Utils.SQLBoolean(this.mMaySwopInPos) + "," + "StartTime=" + MelvaDex.Utils.SQLString(this.mStartTime, true) + "," + "EndTime=" + MelvaDex.Utils.SQLString(this.mEndTime, true) + "," + "BookingIntervalID=" + MelvaDex.Utils.SQLSetIdStr(this.mBookingIntervalID)
                    + "," + "Scale_ProductID=" + MelvaDex.Utils.SQLSetIdStr(this.mScaleProductID) + "," +
                    "Scale_Price=" + this.mScaleProductPrice.ToString() + ",ScaleFont1=" + MelvaDex.Utils.SQLSetIdStr(this.mScaleFont1) + ",ScaleFont2=" + MelvaDex.Utils.SQLSetIdStr(this.mScaleFont2) + ",CanBeSoldAsDouble=" + MelvaDex.Utils.SQLBoolean(this.mCanBeSoldAsDouble)
                    + ",IsPortioned=" + MelvaDex.Utils.SQLBoolean(this.mIsPortioned) + ",Portions=" + (this.mPortions > 0 ? this.mPortions  : 0).ToString() + ",CanBeSoldAsPortion=" + MelvaDex.Utils.SQLBoolean(this.mCanBeSoldAsPortions) + ",NeverSoldAsPortion=" + MelvaDex.Utils.SQLBoolean(this.mNeverSoldAsPortions) + ",OnlySoldAsPortion=" + MelvaDex.Utils.SQLBoolean(this.mOnlySoldAsPortions) + ",PortionedProductID=" + MelvaDex.Utils.SQLSetIdStr(this.mPortionedProductID) + ",PermitWithinRecipe=" + MelvaDex.Utils.SQLBoolean(this.mPermitWithinRecipe) + ",SoldViaScale=" + MelvaDex.Utils.SQLBoolean(this.SoldViaScale)
                    + " WHERE ProductID=" + MelvaDex.Utils.SQLSetIdStr(this.mProductID);
            }
            // Reads IsBulkProduct from the cached copy before the cache is updated below, so a
            // change from non-bulk to bulk can be detected after the write. When no cached product
            // has this ID, the old value counts as non-bulk.
            bool isCurrentActive = false;
            foreach (SdhProduct cachedProduct in SdlCache.Products)
            {
                if (cachedProduct.ProductID == this.ProductID)
                {
                    isCurrentActive = cachedProduct.IsBulkProduct;
                    break;
                }
            }
            try
            {   
                setCon.Open();
                setCmd = new SqlCommand(sql, setCon);
                // @DateCreated appears only in the INSERT text, so the parameter is added only on
                // that path.
                if(insert)
                {
                    setCmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = mDateCreated.Date;
                }
                if (CostPriceDate > SqlDateTime.MinValue.Value)
                {
                    setCmd.Parameters.Add("@CostPriceDate", SqlDbType.DateTime).Value = this.CostPriceDate;
                }
                // Always added, because both statements refer to @CostPrice.
                setCmd.Parameters.Add("@CostPrice", SqlDbType.Decimal).Value = CostPrice;

                result = (setCmd.ExecuteNonQuery() == 1) ? true : false;
                setCon.Close();
                if (result)
                {
                    // Only a write that succeeded touches the tree, the cache and the rates. An
                    // insert creates a SdlTreeNode for the venue, appends the new product to it
                    // and adds the product to the cache. An update resets the cached entry.
                    if (insert)
                    {
                        // do any action on the tree node too
                        SdlTreeNode node = new SdlTreeNode(this.mVenueID);
                        node.appendNew(0, this.mVenueID, this.mProductTypeID, this.mProductID, -1, this.mName, this.mDescription);

                        // update cache
                        SdhProducts.AddProduct(this);
                    }
                    else
                    {
                        // update cache
                        SdhProducts.ResetProduct(this);
                    }

                    // Raises Utils.AppsDataChanged with the venue ID and "Products" when a handler
                    // is attached.
                    MelvaDex.Utils.AppsProductsChanged(this.mVenueID);

                    // True only when the cached copy was not bulk and this one is: cached false
                    // and now true gives true, while cached true always gives false. Such a
                    // product is removed from all month rates, as is any product that is no longer
                    // active.
                    bool newBulkMenu = !isCurrentActive && this.mIsBulkProduct;

                    if (!this.mIsActive || newBulkMenu)
                    {
                        SdhMonthRates.RemoveProductFromAllRates(this.mProductID);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown after the write, by the tree, cache or rate calls, also land
                // here and are reported as a save failure. Closing a connection that is already
                // closed does not throw.
                setCon.Close();
                throw new Exception("Could not save ProductID=" + this.mProductID.ToString() + " on ProductTypeID=" + this.mProductTypeID.ToString(), e);
            }

            return result;
        }

        /// <summary>
        /// Returns true when the type is already held or is found in SdlCache.ProductTypes. Once
        /// set, the type is not looked up again, so a later change to ProductTypeID does not
        /// refresh it.
        /// </summary>
        bool initProductType()
        {
            if (mProductType != null) return true;
            for (int i = 0; i < SdlCache.ProductTypes.Count; i++)
            {
                if (SdlCache.ProductTypes[i].ProductTypeID == mProductTypeID)
                {
                    mProductType = SdlCache.ProductTypes[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads SdPosSetup for the active venue. Returns -1 when there is no row or the column is
        /// NULL, and rethrows database errors as "Could not get POS ProductID".
        /// </summary>
        public static int GetPOSProductID()
        {
            int productID = -1;

            SqlDataReader datRead;
            SqlConnection setCon = MelvaDex.Utils.newConnection();
            try
            {
                var activeVenue = SdlCache.ActiveVenue;

                SqlCommand selCmd = new SqlCommand("SELECT ProductID FROM SdPosSetup WHERE VenueID=" + activeVenue.VenueID.ToString(), setCon);
                setCon.Open();
                datRead = selCmd.ExecuteReader();
                if (datRead.Read())
                {
                    productID = MelvaDex.Utils.SQLGetId(datRead, 0);
                }
                datRead.Close();
                setCon.Close();
            }
            catch (Exception e)
            {
                setCon.Close();
                throw new Exception("Could not get POS ProductID", e);
            }

            return productID;
        }

        /// <summary>
        /// Works like GetPOSProductID, but reads SdTelSetup.
        /// </summary>
        public static int GetTELProductID()
        {
            int productID = -1;

            SqlDataReader datRead;
            SqlConnection setCon = MelvaDex.Utils.newConnection();
            try
            {
                var activeVenue = SdlCache.ActiveVenue;

                SqlCommand selCmd = new SqlCommand("SELECT ProductID FROM SdTelSetup WHERE VenueID=" + activeVenue.VenueID.ToString(), setCon);
                setCon.Open();
                datRead = selCmd.ExecuteReader();
                if (datRead.Read())
                {
                    productID = MelvaDex.Utils.SQLGetId(datRead, 0);
                }
                datRead.Close();
                setCon.Close();
            }
            catch (Exception e)
            {
                setCon.Close();
                throw new Exception("Could not get TEL ProductID", e);
            }

            return productID;
        }

        /// <summary>
        /// Changes and saves every cached product with this ID, and returns true when at least one
        /// save succeeded. Exceptions from Save propagate to the caller.
        /// </summary>
        public static Boolean SetProductSequence(int pProductID, int pIndex)
        {
            Boolean result = false;

            for (int i = 0; i < SdlCache.Products.Count; i++)
            {
                if (SdlCache.Products[i].ProductID == pProductID)
                {
                    SdhProduct product = SdlCache.Products[i]; // retrieve from cache
                    product.DisplaySequence = pIndex;
                    if (product.Save())
                    {
                        result = true;
                        // The cached entry is the same object that was just changed, so this
                        // assignment stores the same reference again.
                        SdlCache.Products[i] = product; // update cache
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists the active products of the active venue whose type is NonAccommodation or
        /// IsConference, in cache order. Returns an empty list when the product cache is null.
        /// </summary>
        public static List<Structs.ProductDisplaySequence> GetProductDisplaySequences()
        {
            List<Structs.ProductDisplaySequence> lst = new List<Structs.ProductDisplaySequence>();
            Structs.ProductDisplaySequence ds;
            SdhProductType productType;

            if (SdlCache.Products != null)
            {
                foreach(SdhProduct product in SdlCache.Products)
                {
                    productType = SdhProductTypes.getProductType(product.ProductTypeID);
                    ds = new Structs.ProductDisplaySequence();

                    if (product.IsActive && product.VenueID == SdlCache.ActiveVenue.VenueID)
                    {
                        if (productType.ProductTypeType == Enums.ProductTypeTypes.NonAccommodation || productType.ProductTypeType == Enums.ProductTypeTypes.IsConference)
                        {
                            ds.ProductID = product.ProductID;
                            ds.Name = product.Name;
                            ds.Description = product.Description;
                            lst.Add(ds);
                        }
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// Reads the Unit column of one active SdMonthRates row that matches this product, the rate
        /// name, and the current month and year. The column holds comma-separated prices, one per
        /// day, and the entry at index Day - 1 is taken: on day 3, "100,100,120" yields 120.
        /// Returns 0 when no row matches. A list shorter than the day number, or an entry that is
        /// not a number, throws and is rethrown as "Could not get product price".
        /// </summary>
        public static decimal GetProductPrice(int productId, int rateNameId)
        {
            decimal productPrice = 0;

            SqlDataReader datRead;
            SqlConnection setCon = MelvaDex.Utils.newConnection();
            try
            {
                String sql = "SELECT TOP 1 Unit FROM SdMonthRates (NOLOCK) WHERE ProductID=" + productId.ToString() + " AND MonthVal=" + DateTime.Now.Month.ToString()
                    + " AND YearVal=" + DateTime.Now.Year.ToString() + " AND RateNameID=" + rateNameId.ToString() + " AND IsActive=" + MelvaDex.Utils.SQLBoolean(true);
                
                setCon.Open();
                SqlCommand comm = new SqlCommand(sql, setCon);
                datRead = comm.ExecuteReader();
                if (datRead.Read())
                {
                    // Convert.ToDecimal parses the entry using the current culture.
                    productPrice = System.Convert.ToDecimal((MelvaDex.Utils.SQLGetString(datRead, 0)).Split(new char[] { System.Convert.ToChar(",") })[DateTime.Now.Day - 1]);
                }
                datRead.Close();
                setCon.Close();
            }
            catch (Exception e)
            {
                setCon.Close();
                throw new Exception("Could not get product price", e);
            }

            return productPrice;
        }

        /// <summary>
        /// Returns the Directory column of SdPosSetup for the active venue, or "" when there is no
        /// row or the value is NULL.
        /// </summary>
        public static String GetPOSDirectory()
        {
            String directory = "";

            SqlDataReader datRead;
            SqlConnection setCon = MelvaDex.Utils.newConnection();
            try
            {
                var activeVenue = SdlCache.ActiveVenue;

                SqlCommand selCmd = new SqlCommand("SELECT Directory FROM SdPosSetup WHERE VenueID=" + activeVenue.VenueID.ToString(), setCon);
                setCon.Open();
                datRead = selCmd.ExecuteReader();
                if (datRead.Read())
                {
                    directory = MelvaDex.Utils.SQLGetString(datRead, 0);
                }
                datRead.Close();
                setCon.Close();
            }
            catch (Exception e)
            {
                setCon.Close();
                throw new Exception("Could not get POS Directory", e);
            }

            return directory;
        }

        /// <summary>
        /// Returns true only when no active SdReservations row for this product has a status other
        /// than Checkedout, and IsPartOfRecipie also returns true.
        /// </summary>
        public Boolean MayDeactivate()
        {
            Boolean result;
            String where = "WHERE IsActive=" + MelvaDex.Utils.SQLBoolean(true);

            where += " AND ProductID=" + this.ProductID.ToString();
            where += " AND ReservationStatusID<>" + ((int)Enums.ResStatusTypes.Checkedout).ToString();
            result = MelvaDex.Utils.CountRows("SdReservations", where) <= 0;

            if (result)
            {
                result = this.IsPartOfRecipie();
            }

            return result;
        }

        /// <summary>
        /// Returns true when SdlRecipeProductsQty has no row for this ProductID, and false when it
        /// has one or more.
        /// </summary>
        public Boolean IsPartOfRecipie()
        {
            String where = "WHERE ProductID=" + this.ProductID.ToString();
            return MelvaDex.Utils.CountRows("SdlRecipeProductsQty", where) <= 0;
        }

        /// <summary>
        /// Sets commissionAmount to 0 and returns false when ProductID or accountID is zero or
        /// less, or when the product type is not in the cache.
        /// </summary>
        public Boolean getCommission(int accountID, decimal amount, out decimal commissionAmount)
        {
            Double perc = 0; // assume 0% commission

            commissionAmount = 0;
            if (this.mProductID <= 0) return false;
            if (!this.initProductType()) return false;
            if (accountID <= 0) return false;
            SdhAccountRates rate;
            rate = new SdhAccountRates(accountID);

            commissionAmount = Decimal.Divide(amount * (decimal)perc, 100);
            return true;
        }

        /// <summary>
        /// Adds up NumUnitsInPackage over every row with this ProductID and gives 0 when there is
        /// none. A negative ID is written as NULL, and "ProductID=NULL" matches no row in SQL, so
        /// it also gives 0. A NULL column value makes GetInt32 throw, and that is rethrown with the
        /// ID.
        /// </summary>
        public static int GetNumUnitsInPackage(int pProductID)
        {
            int numUnits = 0;
            String sql;
            SqlDataReader datRead;
            SqlConnection setCon = MelvaDex.Utils.newConnection();

            sql = "SELECT NumUnitsInPackage FROM SdlProducts WHERE ProductID=" + MelvaDex.Utils.SQLSetIdStr(pProductID);
            try
            {
                SqlCommand selCmd = new SqlCommand(sql, setCon);
                setCon.Open();
                datRead = selCmd.ExecuteReader();
                while (datRead.Read())
                {
                    numUnits += datRead.GetInt32(0);
                }
                datRead.Close();
                setCon.Close();
            }
            catch (Exception e)
            {
                setCon.Close();
                throw new Exception("Could not get info for ProductID " + pProductID.ToString(), e);
            }

            return numUnits;
        }

        /// <summary>
        /// Get tax percentage of the first goods on hand record for product ID pProductID
        /// returns 0 if does not exist
        /// </summary>
        /// <param name="pProductID"></param>
        /// <returns></returns>
        public static Double GetProductTaxPercentage(int pProductID)
        {
            Double percentageSum = 0;
            int count = 0;
            String sql;
            SqlDataReader datRead;
            SqlConnection setCon = MelvaDex.Utils.newConnection();

            // Only the first row returned is read, and a NULL value there is read as 0.
            sql = "SELECT TaxPerc FROM SdlGoodsOnHand WHERE ProductID=" + MelvaDex.Utils.SQLSetIdStr(pProductID);

            try
            {
                setCon.Open();
                SqlCommand selCmd = new SqlCommand(sql, setCon);
                datRead = selCmd.ExecuteReader();
                if (datRead.Read())
                {
                    percentageSum += MelvaDex.Utils.SQLGetDouble(datRead[0]);
                    count++;
                }
                setCon.Close();
            }
            catch (Exception e)
            {
                throw new Exception("Could not get price for product" + e.Message);
            }

            return percentageSum;
        }

        /// <summary>
        /// Takes the first list entry whose CategoryID equals the recipe's ProductTypeID and
        /// returns its UseRecipeStorageArea flag; returns false when no entry matches.
        /// </summary>
        public static bool UseRecipeStorageArea(List<Structs.CategoryStoragePrinter> pCategoryStoragePrinterList, int pRecipeProductID)
        {
            SdhProduct recipe = SdhProducts.GetProduct(pRecipeProductID);
            List<Structs.CategoryStoragePrinter> areas = pCategoryStoragePrinterList.Where(a => a.CategoryID == recipe.ProductTypeID).ToList();
            return areas != null && areas.Count > 0 ? areas.First().UseRecipeStorageArea : false;
        }

        /// <summary>
        /// Moves stock for every ingredient of recipe pProductID, using the recipe as it stands
        /// now, and returns the summed cost. Stock is deducted when pIsDeductStock is set and added
        /// otherwise. Ingredients listed in pRecipeExclusions are skipped, as are any missing from
        /// the product cache. Nested recipes recurse with the same terminal and exclusions.
        /// </summary>
        public static decimal UpdateRecipeStockOnHand(int pRecipeStorageAreaID, int pQty, int pProductID,
             bool pIsDeductStock, SdhTerminal pTerminal, int pUserId, int pTransactionID = -1, List<int> pRecipeExclusions = null)
        {
            int storageAreaID = pRecipeStorageAreaID;

            List<int> productIds = Recipes.GetRecipeProductIDs(pProductID, DateTime.Now);
            // Without a terminal this is false and no terminal entries are read, so every
            // ingredient uses pRecipeStorageAreaID.
            bool useRecipeStorageArea = pTerminal != null && SdhProduct.UseRecipeStorageArea(pTerminal.CategoryStoragePrinterList, pProductID);
            decimal cost = 0;
            foreach (int proId in productIds)
            {
                int id = proId;
                if (pRecipeExclusions != null && pRecipeExclusions.Count > 0 && pRecipeExclusions.Contains(id))
                    continue;

                SdhProduct recipeProduct = SdlCache.Products.Find(p => { return p.ProductID == id; });

                if (recipeProduct != null)
                {
                    // Both calls read the same quantity; recipeProdTrans is then converted into
                    // stock units below.
                    decimal relationshipQty = Recipes.GetRecipeProductQty(pProductID, id, DateTime.Now);
                    decimal recipeProdTrans = Recipes.GetRecipeProductQty(pProductID, id, DateTime.Now);
                    storageAreaID = pRecipeStorageAreaID;

                    // Converts the recipe quantity into units of the ingredient. A quantity of 30
                    // with SalesQuantity 750 gives 0.04. For a bulk ingredient without a
                    // SalesQuantity, 250 gives 0.25 with MeasurementTypeID 1 and 0.00025 with 2.
                    // Any other case keeps the quantity as read.
                    if (recipeProduct.SalesQuantity > 0)
                    {
                        recipeProdTrans = relationshipQty / recipeProduct.SalesQuantity;
                    }
                    else if (recipeProduct.IsBulkProduct)
                    {
                        if (recipeProduct.MeasurementTypeID == 1)
                            recipeProdTrans = relationshipQty / 1000;
                        else if (recipeProduct.MeasurementTypeID == 2)
                            recipeProdTrans = relationshipQty / 1000000;
                    }

                    // When the recipe's category does not use the recipe storage area, the
                    // ingredient's own category chooses the area, and with several matching
                    // entries the last one wins.
                    if (!useRecipeStorageArea && pTerminal != null)
                    {
                        foreach (var area in pTerminal.CategoryStoragePrinterList.Where(a => a.CategoryID == recipeProduct.ProductTypeID).ToList())
                        {
                            storageAreaID = area.StorageAreaID;
                        }
                    }

                    decimal _cost = 0;
                    // deduct product units from transaction for recipe product
                    if (recipeProduct.IsRecipe)
                    {
                        // Convert.ToInt32 rounds the nested quantity to a whole number, with
                        // halves going to the even number: 3 × 0.5 gives 2, but 2 × 0.25 gives 0.
                        // The nested call receives pRecipeStorageAreaID, not the area chosen
                        // above.
                        _cost += UpdateRecipeStockOnHand(pRecipeStorageAreaID, Convert.ToInt32(pQty * recipeProdTrans), recipeProduct.ProductID, pIsDeductStock, pTerminal, pUserId, pTransactionID, pRecipeExclusions);
                    }
                    else
                        _cost += UpdateStockOnHand(recipeProduct.ProductID, storageAreaID, pQty * recipeProdTrans * (pIsDeductStock ? -1 : 1), false, pUserId, 0, "", "", pTransactionID);

                    // When the stock move reports no cost, the ingredient's last received price is
                    // used instead.
                    if (_cost <= 0)
                    {
                        _cost = GetProductLastPrice(id, MelvaDex.Utils.newConnection(), null);
                    }

                    // An ingredient with no SalesQuantity, or with one larger than the recipe
                    // quantity, adds its cost whole. Otherwise the cost is scaled by the units
                    // used: 1500 against SalesQuantity 750 is 2 units, so a cost of 4 adds 8.
                    if (recipeProduct.SalesQuantity <= 0 || recipeProduct.SalesQuantity > relationshipQty)
                        cost += _cost;
                    else
                        cost += _cost * recipeProdTrans;

                    // Records each ingredient's cost and unit quantity against the transaction and
                    // the recipe.
                    Recipes.SaveRecipeProductSalesData(pTransactionID, pProductID, recipeProduct.ProductID, _cost, recipeProdTrans);
                }
            }

            // Falls back to the recipe's own CostPrice when the ingredients yield no cost.
            if (cost <= 0)
                cost = SdhProducts.GetProduct(pProductID).CostPrice;

            return cost;
        }

        /// <summary>
        /// Used to update either sales store (deducts) or stock store (adds)
        /// 
        /// </summary>
        /// <param name="pProductID"></param>
        /// <param name="pStorageAreaID"></param>
        /// <param name="pQuantity"></param>
        /// <param name="pCreateVenueTrans"></param>
        /// <param name="pActiveUserID"></param>
        /// <param name="pCostPrice"></param>
        /// <param name="pOrderNumber"></param>
        /// <returns></returns>
        public static decimal UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQuantity, bool pCreateVenueTrans, int pActiveUserID, decimal pCostPrice = 0, string pOrderNumber = "", String pBarcode = "", int pTransactionID = -1)
        {
            // Returns 0 without writing anything when the product ID, the quantity or the storage
            // area is missing. A negative pQuantity takes stock out and a positive one adds stock.
            if (pProductID <= 0)
                return 0;

            if (pQuantity == 0)
                return 0;

            if (pStorageAreaID <= 0)
                return 0;

            SdhProduct product = SdhProducts.GetProduct(pProductID);
            // A product that is not a small product, a stock item or a recipe keeps no stock, so 0
            // is returned.
            if (!product.IsSmallProduct && !product.IsStockItem && !product.IsRecipe)
            {
                return 0;
            }

            List<int> products = new List<int>();

            // A recipe moves stock only inside a transaction. The call passes the quantity's
            // absolute value rounded to a whole number, deducts when pQuantity is negative, and
            // passes no terminal, so every ingredient uses pStorageAreaID.
            if (product.IsRecipe)
            {
                if (pTransactionID > 0)
                {
                    return UpdateRecipeStockOnHand(pStorageAreaID, Convert.ToInt32(Math.Abs(pQuantity)), pProductID, pQuantity < 0 ? true : false, null, pActiveUserID, pTransactionID);
                }
                else
                    return 0;     
            }

            // A small product is booked against its master, and nothing moves when the master is
            // found but is not a stock item. The products list always ends up holding exactly one
            // ID, so the loop below runs once.
            if (product.IsSmallProduct && product.MasterProductID > 0)
            {
                SdhProduct master = SdhProducts.GetProduct(product.MasterProductID);

                if (master != null)
                {
                    if (!master.IsStockItem)
                    {
                        return 0;
                    }
                }
                products.Add(product.MasterProductID);
            }
            else
            {
                products.Add(pProductID);
            }

            //Minibar
            if (product.MiniBarStorageAreaID > 0)
                pStorageAreaID = product.MiniBarStorageAreaID;

            decimal cost = 0, scannedQty = 0;

            SqlConnection con = MelvaDex.Utils.newConnection();

            try
            {
                // A scale barcode begins with the venue's ScaleEANCode and is longer than 6
                // characters. The characters after the first six, minus the last one, are read as
                // an amount in hundredths, so "001250" gives 12.50. A parse error is only logged
                // and leaves scannedQty at 0.
                if (!string.IsNullOrEmpty(pBarcode) && pBarcode.Length > 6 && SdlCache.ActiveVenue.ScaleEANCode > 0)
                {
                    if (pBarcode.StartsWith(SdlCache.ActiveVenue.ScaleEANCode.ToString()))
                    {
                        scannedQty = Convert.ToDecimal(pBarcode.Substring(6, pBarcode.Length - 7)) / 100;
                    }
                }
            }
            catch (Exception ex)
            {
                MelvaDex.Utils.WriteLog(ex, MelvaDex.Utils.LogType.File);
            }

            try
            {
                // calculate cost
                con.Open();

                int i = 0;

                foreach (var pid in products)
                {
                    decimal tempcost = 0, quantity = 0;

                    SdhProduct _product = SdhProducts.GetProduct(products[i]);
                    // For a bulk stock product, the quantity sold is converted to base units, so 2
                    // with MeasurementTypeID 1 becomes 2000. Small products are not scaled here.
                    if (_product.IsBulkProduct)
                    {
                        if (_product.MeasurementTypeID == 1)
                        {
                            if (!product.IsSmallProduct && !product.IsRecipe)
                                pQuantity = pQuantity * 1000;
                        }
                        else if (_product.MeasurementTypeID == 2)
                        {
                            if (!product.IsSmallProduct && !product.IsRecipe)
                                pQuantity = pQuantity * 1000000;
                        }
                    }

                    // The quantity moved is pQuantity as given for MeasurementTypeID 0. With no
                    // scale amount it is SalesQuantity × pQuantity, so 3 sold with SalesQuantity
                    // 0.5 moves 1.5. With a scale amount it is that amount, made negative, divided
                    // by ScaleProductPrice: 12.50 at 25 gives -0.5, which becomes -500 when the
                    // stock product's MeasurementTypeID is 1.
                    if (product.MeasurementTypeID == 0)
                        quantity = pQuantity;
                    else if (scannedQty <= 0)
                        quantity = product.SalesQuantity > 0 ? (product.SalesQuantity * pQuantity) : pQuantity;
                    else
                    {
                        quantity = scannedQty * -1 / product.mScaleProductPrice;
                        if (_product.MeasurementTypeID == 1)
                        {
                            if (!product.IsSmallProduct && !product.IsRecipe)
                                quantity = quantity * 1000;
                        }
                        else if (_product.MeasurementTypeID == 2)
                        {
                            if (!product.IsSmallProduct && !product.IsRecipe)
                                quantity = quantity * 1000000;
                        }
                    }

                    // Rounded to 4 decimals before it is written or compared.
                    quantity = Math.Round(quantity, 4);

                    // Counts the goods rows for this product and area; a deduction draws from
                    // existing rows only when there is at least one.
                    int rows = MelvaDex.Utils.CountRows("SdlGoodsOnHand", "WHERE ProductID=" + MelvaDex.Utils.SQLSetIdStr(pid) + " AND StorageAreaID=" + MelvaDex.Utils.SQLSetIdStr(pStorageAreaID));
                    int gProductId = _product.IsSmallProduct && _product.MasterProductID > 0 ? _product.MasterProductID : pid;

                    decimal prodcost = 0;

                    // Takes the absolute quantity from goods rows one at a time. Each pass takes
                    // the row GoodsOnHand.GetFirstInGoodsID returns, removes what it can and
                    // writes the new balance. Needing 5 from rows with balances 3 and 4 sets the
                    // first row to 0 and the second to 2.
                    if (quantity < 0 && rows > 0)
                    {
                        quantity = Math.Abs(quantity);
                        while (quantity > 0)
                        {
                            decimal costPrice = 0;
                            decimal dbQty = 0;
                            var goodsId = GoodsOnHand.GetFirstInGoodsID(pid, pStorageAreaID, pOrderNumber);

                            // When no row is left to draw on, the remainder is booked as a new
                            // goods row with a negative balance, priced at pCostPrice or else the
                            // last received price, and the loop ends.
                            if (goodsId <= 0)
                            {
                                quantity *= -1;
                                int gid = SdlSequence.GetNextValue("SdlGoodsOnHand");
                                // Uses the first tax of the product type; without a tax list, the
                                // default TaxInfo percentage goes into the row.
                                List<int> taxIds = SdhTaxes.GetTaxIDs(product.ProductTypeID);
                                Structs.TaxInfo tax = new Structs.TaxInfo();

                                if (taxIds != null)
                                {
                                    tax = SdhTaxes.GetTaxInfo(taxIds[0]);
                                }

                                string insertRecords = "INSERT INTO SdlGoodsOnHand (GoodsID, ProductID, StorageAreaID, NumUnitsReceived, UnitPrice, TaxPerc, DateTimeReceived, ReceivingUserID, BalanceAvail" + (!string.IsNullOrEmpty(pOrderNumber) ? ",OrderNumber" : "") + ") VALUES (" + gid.ToString() + ", " + MelvaDex.Utils.SQLSetIdStr(gProductId) + ", " + MelvaDex.Utils.SQLSetIdStr(pStorageAreaID) + ", " + quantity + ", @UnitPrice, " + tax.mPercentage.ToString() + ", GETDATE(), " + pActiveUserID.ToString() + ",@BalanceAvail" + (!string.IsNullOrEmpty(pOrderNumber) ? "," + MelvaDex.Utils.SQLString(pOrderNumber, true) : "") + ")";
                                costPrice = pCostPrice > 0 ? pCostPrice : GetProductLastPrice(product.IsSmallProduct && product.MasterProductID > 0 ? product.MasterProductID : product.ProductID, MelvaDex.Utils.newConnection(), null);

                                SqlCommand setCmd = new SqlCommand(insertRecords, con);
                                setCmd.Parameters.Add("@NumUnitsReceived", SqlDbType.Decimal).Value = quantity;
                                setCmd.Parameters.Add("@UnitPrice", SqlDbType.Money).Value = costPrice;
                                setCmd.Parameters.Add("@BalanceAvail", SqlDbType.Decimal).Value = quantity;

                                setCmd.ExecuteNonQuery();

                                dbQty = GoodsOnHand.GetDbBalanceAsUnits(product, Math.Abs(quantity));
                                tempcost += dbQty;
                                prodcost += costPrice * dbQty;

                                break;
                            }

                            var balance = GoodsOnHand.GetStockOnHandForGoodsID(goodsId);

                            decimal deductedStock = 0;
                            // A row holding more than is still needed keeps the difference.
                            // Otherwise the row is emptied and the loop continues with whatever
                            // remains.
                            if (balance > quantity)
                            {
                                balance = balance - quantity;
                                deductedStock = quantity;
                                quantity = 0;
                            }
                            else
                            {
                                quantity = quantity - balance;
                                deductedStock = balance;
                                balance = 0;
                            }

                            // UnitPrice is overwritten only when pCostPrice was given, and the
                            // order number is written only when one was passed.
                            string records = "UPDATE SdlGoodsOnHand SET BalanceAvail=@BalanceAvail" + (pCostPrice > 0 ? ",UnitPrice=@UnitPrice" : "") + (!string.IsNullOrEmpty(pOrderNumber) ? ",OrderNumber=" + MelvaDex.Utils.SQLString(pOrderNumber, true) : "") + " WHERE GoodsID=" + goodsId;

                            SqlCommand setCmd1 = new SqlCommand(records, con);
                            setCmd1.Parameters.Add("@UnitPrice", SqlDbType.Money).Value = pCostPrice > 0 ? pCostPrice : product.CostPrice;
                            setCmd1.Parameters.Add("@BalanceAvail", SqlDbType.Decimal).Value = balance;
                            setCmd1.ExecuteNonQuery();

                            // The row's cost price, or the product's CostPrice when that is zero,
                            // prices the units taken. tempcost counts the units and prodcost
                            // accumulates their value.
                            costPrice = GoodsOnHand.GetCostPriceForGoodID(goodsId, gProductId, pStorageAreaID);
                            costPrice = costPrice > 0 ? costPrice : product.CostPrice;

                            dbQty = GoodsOnHand.GetDbBalanceAsUnits(product, Math.Abs(deductedStock));
                            tempcost += dbQty;
                            prodcost += costPrice * dbQty;

                        }
                    }
                    else
                    {
                        // Additions, and deductions in an area with no goods row yet, insert one
                        // new row that uses the signed quantity as both units received and
                        // balance. RecalcStockOnHand then runs for that product and area.
                        int gid = SdlSequence.GetNextValue("SdlGoodsOnHand");
                        List<int> taxIds = SdhTaxes.GetTaxIDs(product.ProductTypeID);
                        Structs.TaxInfo tax = new Structs.TaxInfo();

                        if (taxIds != null)
                        {
                            tax = SdhTaxes.GetTaxInfo(taxIds[0]);
                        }

                        string records = "INSERT INTO SdlGoodsOnHand (GoodsID, ProductID, StorageAreaID, NumUnitsReceived, UnitPrice, TaxPerc, DateTimeReceived, ReceivingUserID, BalanceAvail" + (!string.IsNullOrEmpty(pOrderNumber) ? ",OrderNumber" : "") + ") VALUES (" + gid.ToString() + ", " + MelvaDex.Utils.SQLSetIdStr(gProductId) + ", " + MelvaDex.Utils.SQLSetIdStr(pStorageAreaID) + ", " + quantity + ", @UnitPrice, " + tax.mPercentage.ToString() + ", GETDATE(), " + pActiveUserID.ToString() + ",@BalanceAvail" + (!string.IsNullOrEmpty(pOrderNumber) ? "," + MelvaDex.Utils.SQLString(pOrderNumber, true) : "") + ")";

                        SqlCommand setCmd = new SqlCommand(records, con);
                        setCmd.Parameters.Add("@NumUnitsReceived", SqlDbType.Decimal).Value = quantity;
                        setCmd.Parameters.Add("@UnitPrice", SqlDbType.Money).Value = pCostPrice > 0 ? pCostPrice : product.CostPrice;
                        setCmd.Parameters.Add("@BalanceAvail", SqlDbType.Decimal).Value = quantity;

                        setCmd.ExecuteNonQuery();

                        decimal dbQty = GoodsOnHand.GetDbBalanceAsUnits(product, Math.Abs(quantity));
                        tempcost += dbQty;
                        prodcost += (pCostPrice > 0 ? pCostPrice : product.CostPrice) * dbQty;

                        ZeroGoodsOnHand(gProductId, pStorageAreaID);
                    }

                    i++;

                    // Turns the value and units moved into a cost. A small product costs its share
                    // of the master: with a non-bulk master, prodcost / master SalesQuantity /
                    // (tempcost / SalesQuantity), and without a master it takes its own CostPrice.
                    // Any other product uses the average prodcost / tempcost, so 2 units at 10 and
                    // 3 at 12 give 56 / 5 = 11.2. It uses the whole prodcost instead when fewer
                    // units moved than one sale uses, or under 1 unit of a bulk product.
                    if (prodcost > 0 && Math.Abs(tempcost) > 0)
                    {
                        if (product.IsSmallProduct)
                        {
                            if (product.MasterProductID <= 0)
                            {
                                cost = product.CostPrice;
                            }
                            else
                            {
                                SdhProduct master = SdhProducts.GetProduct(product.MasterProductID);
                                if (master.IsBulkProduct)
                                {
                                    // For example, prodcost 40 with MeasurementTypeID 1, tempcost
                                    // 500 and SalesQuantity 250 gives 40 / 1000 / 2 = 0.02.
                                    if (master.MeasurementTypeID == 1)
                                        cost = prodcost / 1000 / (tempcost / product.SalesQuantity);
                                    else if (master.MeasurementTypeID == 2)
                                        cost = prodcost / 1000000 / (tempcost / product.SalesQuantity);
                                }
                                else
                                {
                                    if (master.SalesQuantity > 0)
                                        cost = prodcost / master.SalesQuantity / (tempcost / product.SalesQuantity);
                                }
                            }
                        }
                        else
                        {
                            if(tempcost < product.SalesQuantity || (product.IsBulkProduct && tempcost < 1))
                                cost = prodcost;
                            else
                                cost = prodcost / tempcost;
                        }
                    }
                }

                // Runs on every call that gets this far, with or without a transaction.
                String updateTranssql = "UPDATE SdTransactions SET StockUpdated=" + MelvaDex.Utils.SQLBoolean(true) + " WHERE TransactionID=" + pTransactionID;
                SdlCache.GetDataSet(updateTranssql);

                con.Close();
            }
            catch (Exception ex)
            {
                // Logs the error to file and rethrows it with the full inner exception text in the
                // message. The message mentions stock variances only when pCreateVenueTrans is
                // set.
                con.Close();
                MelvaDex.Utils.WriteLog(ex, MelvaDex.Utils.LogType.File);
                throw new Exception("Could not update Goods on Hand" + (pCreateVenueTrans ? " or Save Stock Variances" : "") + " !\n" + ex);
            }

            // The sign is dropped, so callers always get zero or more.
            return Math.Abs(cost);
        }

        /// <summary>
        /// Runs the RecalcStockOnHand stored procedure for one product and storage area; a
        /// CommandTimeout of 0 lets it run without a time limit.
        /// </summary>
        public static void ZeroGoodsOnHand(int pProductID, int pStorageAreaID)
        {
            using (SqlConnection con = MelvaDex.Utils.newConnection())
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("RecalcStockOnHand", con))
                {
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    SqlParameter po = new SqlParameter("@ProductID", System.Data.SqlDbType.Int);
                    po.Value = pProductID;
                    po.Direction = System.Data.ParameterDirection.Input;
                    cmd.Parameters.Add(po);

                    po = new SqlParameter("@StorageAreaID", System.Data.SqlDbType.Int);
                    po.Value = pStorageAreaID;
                    po.Direction = System.Data.ParameterDirection.Input;
                    cmd.Parameters.Add(po);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the most recent UnitPrice received for the product, taking the higher price when
        /// several receipts share the same time. Gives 0 when there is no receipt, the price is
        /// NULL, or no connection is passed. Without a transaction the connection is opened and
        /// closed here, so it must be passed in closed; with a transaction it must already be open.
        /// </summary>
        public static decimal GetProductLastPrice(int pProductID, SqlConnection pSql, SqlTransaction pSqlTran)
        {
            if (pSql == null)
            {
                return 0;
            }

            decimal price = 0;
            String sql;
            SqlDataReader setRead;
            
            sql = "SELECT TOP 1 detail.UnitPrice FROM SdlGoodsReceivedDetail AS detail WITH (NOLOCK) INNER JOIN SdlGoodsReceivedHeader AS header ON detail.OrderNumber=header.OrderNumber WHERE detail.ProductID=" +
                MelvaDex.Utils.SQLSetIdStr(pProductID) + " ORDER BY DateTimeReceived DESC, detail.UnitPrice DESC";

            try
            {
                if (pSqlTran == null)
                {
                    pSql.Open();
                }

                SqlCommand setCmd = new SqlCommand(sql, pSql, pSqlTran);
                setRead = setCmd.ExecuteReader();
                if (setRead.Read())
                {
                    price = (setRead[0] == DBNull.Value) ? 0 : setRead.GetDecimal(0);
                }
                setRead.Close();
                
                if (pSqlTran == null)
                {
                    pSql.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get last price for product! " + ex);
            }

            return price;
        }

        /// <summary>
        /// Estimates a cost from goods rows with a positive balance, in ascending GoodsID order, in
        /// one area when pStorageAreaID is above zero and in all areas otherwise. It adds up the
        /// unit prices of rows until their balances cover the quantity, then returns the plain
        /// average. Needing 5 from rows (price 10, balance 3) and (price 12, balance 4) gives (10 +
        /// 12) / 2 = 11. A small product reads its master's rows and is then priced by the
        /// SalesQuantity ratio.
        /// </summary>
        public static decimal GetProductCurrentCostPrice(SdhProduct pProduct, decimal pQty, int pStorageAreaID = -1)
        {
            decimal price = 0;
            decimal remains = pQty; //what we sell, what we take from db is remained in price

            int pid = pProduct.IsSmallProduct ? pProduct.MasterProductID : pProduct.ProductID;

            try
            {
                // MeasurementTypeID 2 multiplies the needed quantity by 1000 before it is compared
                // with row balances.
                if (pProduct.MeasurementTypeID == 2/*l*/)
                    remains = pQty * 1000;

                String sql = "SELECT UnitPrice,BalanceAvail FROM SdlGoodsOnHand WHERE BalanceAvail > 0 AND ProductID=@ProductID" + (pStorageAreaID > 0 ? " AND StorageAreaID=@StorageAreaID" : "") + " ORDER BY GoodsID";

                using (SqlConnection conn = MelvaDex.Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        SqlParameter paramSys = new SqlParameter("@ProductID", SqlDbType.Int);
                        paramSys.Value = pid;
                        paramSys.Direction = ParameterDirection.Input;
                        cmd.Parameters.Add(paramSys);

                        // This parameter is always added, but the SQL refers to it only when the
                        // storage area filter is included.
                        paramSys = new SqlParameter("@StorageAreaID", SqlDbType.Int);
                        paramSys.Value = pStorageAreaID;
                        paramSys.Direction = ParameterDirection.Input;
                        cmd.Parameters.Add(paramSys);

                        conn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr != null && dr.HasRows)
                            {
                                int c = 0;
                                decimal balance = 0;
                                while (dr.Read())
                                {
                                    price += MelvaDex.Utils.SQLGetDecimal(dr, 0);
                                    balance = MelvaDex.Utils.SQLGetDecimal(dr, 1);

                                    c++;

                                    remains -= balance;

                                    if (remains <= 0)
                                        break;
                                }

                                if (c > 0)
                                    price = price / c;

                                // When rows were found but their average is zero, the last
                                // received price under this product's own ID is used.
                                if (price <= 0)
                                    price = SdhProduct.GetProductLastPrice(pProduct.ProductID, MelvaDex.Utils.newConnection(), null);
                            }
                        }
                    }
                }

                // a smaller unit costs its share of the master product's price
                if (pProduct.IsSmallProduct && pProduct.MasterProductID > 0)
                {
                    SdhProduct master = SdhProducts.GetProduct(pProduct.MasterProductID);
                    // A small product with SalesQuantity 250 and a bulk master with
                    // MeasurementTypeID 1 at price 40 costs 250 / 1000 × 40 = 10. With a non-bulk
                    // master whose SalesQuantity is 750, it costs 250 / 750 of the price. A zero
                    // price falls back to the master's CostPrice.
                    if (master.IsBulkProduct)
                    {
                        if (master.MeasurementTypeID == 1)
                            price = pProduct.SalesQuantity/1000 *(price > 0 ? price : master.CostPrice);
                        else if (master.MeasurementTypeID == 2)
                            price = pProduct.SalesQuantity/1000000 * (price > 0 ? price : master.CostPrice);
                    }
                    else
                    {
                        if (master.SalesQuantity > 0)
                            price = (pProduct.SalesQuantity / master.SalesQuantity) * (price > 0 ? price : master.CostPrice);
                    }
                }
                else if (price <= 0 && !pProduct.IsSmallProduct)
                    price = pProduct.CostPrice;
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting product current cost price", ex);
            }

            return price;
        }

        /// <summary>
        /// Returns the plain average of every received UnitPrice above zero for the product, so 10,
        /// 0 and 14 give 12. Gives 0 when there is none or no connection is passed. A closed
        /// connection is opened and closed here and an open one is left open, except that an error
        /// closes it.
        /// </summary>
        public static decimal GetProductAveragePrice(int pProductID, SqlConnection pSql, SqlTransaction pSqlTran = null)
        {
            if (pSql == null)
            {
                return 0;
            }

            decimal average = 0;
            String sql;
            int c = 0;
            SqlDataReader setRead;
            bool close = false;

            sql = "SELECT detail.UnitPrice FROM SdlGoodsReceivedDetail AS detail INNER JOIN SdlGoodsReceivedHeader AS header ON detail.OrderNumber=header.OrderNumber WHERE detail.ProductID=" +
                MelvaDex.Utils.SQLSetIdStr(pProductID) + " ORDER BY DateTimeReceived DESC";

            try
            {
                if (pSql.State == ConnectionState.Closed)
                {
                    pSql.Open();
                    close = true;
                }

                SqlCommand setCmd = new SqlCommand(sql, pSql, pSqlTran);
                setRead = setCmd.ExecuteReader();
                while (setRead.Read())
                {
                    if (setRead[0] != DBNull.Value && setRead.GetDecimal(0) > 0)
                    {
                        average += setRead.GetDecimal(0);
                        c++;
                    }
                }

                if (c > 0)
                    average /= c;

                setRead.Close();

                if (close)
                    pSql.Close();
            }
            catch (Exception ex)
            {
                pSql.Close();
                throw new Exception("Could not get average price for product! " + ex.Message);
            }

            return average;
        }

        /// <summary>
        /// Sets UnitPrice to 0 on every goods row of the product in all storage areas. A negative
        /// ID is written as NULL and so matches no row.
        /// </summary>
        public static void ResetProductCostPrice(int pProductID)
        {
            string sql = "";
            SqlConnection con = MelvaDex.Utils.newConnection();

            sql = "UPDATE SdlGoodsOnHand SET UnitPrice=0 WHERE ProductID=" + MelvaDex.Utils.SQLSetIdStr(pProductID);

            try
            {
                con.Open();
                SqlCommand selCmd = new SqlCommand(sql, con);
                selCmd.ExecuteNonQuery();
                con.Close();
            }
            catch (Exception ex)
            {
                con.Close();
                throw new Exception("Could not reset Product Cost Price", ex);
            }
        }

        /// <summary>
        /// Returns, as text, one more than the highest Scale_ProductID among products of scale
        /// product types, and never less than "1000". A maximum of 1042 gives "1043", while no
        /// value (read as -1) or any value under 1000 gives "1000".
        /// </summary>
        public static String GetNextScaleProdID()
        {
            int maxScaleProdID = -1;
            String newScaleProdID = "";

            String sql = "";

            sql = "SELECT MAX(Scale_ProductID) FROM SdlProducts (NOLOCK) WHERE ProductTypeID IN " +
                 "(SELECT ProductTypeID FROM SdlProductTypes (NOLOCK) WHERE ProductTypeType = " +
                 System.Convert.ToInt32(Enums.ProdTypeTypes.IsScaleProduct).ToString() + ")";

            try
            {
                using (SqlConnection conn = MelvaDex.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        using (SqlDataReader datRead = cmd.ExecuteReader())
                        {
                            if (datRead.Read())
                            {
                                maxScaleProdID = MelvaDex.Utils.SQLGetId(datRead, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not Get Next Scale Product ID", ex);
            }

            if (maxScaleProdID >= 1000)
            {
                newScaleProdID = (maxScaleProdID + 1).ToString();
            }
            else
            {
                newScaleProdID = "1000";
            }

            return newScaleProdID;
        }

        /// <summary>
        /// The product itself is excluded, so keeping its own scale ID does not count as a clash.
        /// </summary>
        public static Boolean ScaleProdIDExist(int pScaleProdID, int pProductID)
        {
            return MelvaDex.Utils.CountRows("SdlProducts", "WHERE Scale_ProductID=" + pScaleProdID.ToString() + " AND ProductID <> " + pProductID.ToString()) > 0;
        }

        /// <summary>
        /// Writes only ProductStatusID, directly to the database and without changing the product
        /// cache. Returns true when exactly one row changed; errors are logged to file and
        /// rethrown.
        /// </summary>
        public static Boolean UpdateProductStatus(int pProductID, int pProductStatusID)
        {
            Boolean result = false;

            try
            {
                System.Text.StringBuilder sql = new System.Text.StringBuilder();
                sql.Append("UPDATE SdlProducts SET");
                sql.Append(" ProductStatusID=" + MelvaDex.Utils.SQLSetIdStr(pProductStatusID));
                sql.Append(" WHERE ProductID=" + MelvaDex.Utils.SQLSetIdStr(pProductID));
                using (SqlConnection conn = MelvaDex.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql.ToString(), conn))
                    {
                        result = cmd.ExecuteNonQuery() == 1 ? true : false;
                    }
                }
            }
            catch (Exception ex)
            {
                MelvaDex.Utils.WriteLog(ex, MelvaDex.Utils.LogType.File);
                throw new Exception("Could not Update Product Status, (ProductID=" + pProductID.ToString() + " ,StatusID=" + pProductStatusID.ToString() + ")", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns true when any cached product of this type is active, and false when the product
        /// cache is null.
        /// </summary>
        public static Boolean CheckProductsOnProductType(int pProductTypeID)
        {
            bool isProducts = false;
            if (SdlCache.Products != null)
            {
                foreach (SdhProduct products in SdlCache.Products)
                {
                    if (products.ProductTypeID == pProductTypeID && products.IsActive)
                    {
                        isProducts = true;
                        break;
                    }
                }
            }

            return isProducts;
        }

        /// <summary>
        /// pResStatus and pPrevResStatusID are counted from ResStatusTypes.Unknown, so each enum
        /// value is shifted by Unknown before comparison. Nothing happens for PartOfPackage,
        /// Unknown, an unchanged status, or a product that cannot be found.
        /// </summary>
        public static bool DoProductStatus(int pProductID, int pResStatus, int pPrevResStatusID)
        {
            if ((pResStatus == (int)Enums.ResStatusTypes.PartOfPackage - (int)Enums.ResStatusTypes.Unknown) || (pResStatus == (int)Enums.ResStatusTypes.Unknown - (int)Enums.ResStatusTypes.Unknown) || pPrevResStatusID == pResStatus)
                return false;

            SdhProduct product = SdhProducts.GetProduct(pProductID);
            if (product == null)
                return false;

            int productStatusId = -1;

            // Takes a product status, other than the product's current one, that is flagged
            // OnCheckIn when the reservation becomes Confirmed, or OnCheckOut when it becomes
            // Checkedin or Checkedout. Every status that passes this filter has one of the two
            // flags set, so the first one that passes is taken.
            foreach (SdhProductStatus ps in SdlCache.ProductStatuses.Where(a => ((a.OnCheckIn && pResStatus == (int)Enums.ResStatusTypes.Confirmed - (int)Enums.ResStatusTypes.Unknown) || (a.OnCheckOut && (pResStatus == (int)Enums.ResStatusTypes.Checkedin - (int)Enums.ResStatusTypes.Unknown || pResStatus == (int)Enums.ResStatusTypes.Checkedout - (int)Enums.ResStatusTypes.Unknown))) && a.ProductStatusID != product.ProductStatusID))
            {
                if (ps.OnCheckIn)
                {
                    productStatusId = ps.ProductStatusID;
                    break;
                }
                else if (ps.OnCheckOut)
                {
                    productStatusId = ps.ProductStatusID;
                    break;
                }
            }

            if (productStatusId < 0)
                return false;

            // Saves the product, then reloads the whole product cache from SdhProducts.LoadAll; a
            // return of true means a new status was chosen.
            product.ProductStatusID = productStatusId;
            product.Save();
            SdlCache.Products = SdhProducts.LoadAll();

            return true;
        }
    }
}
