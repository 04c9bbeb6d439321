/*
 * Reads and writes JPEG images kept in the SdImages table, fills ComboBox lookup lists from
 * database tables, and describes user tables and their columns from the SQL Server system catalog.
 * SdlImage decodes a row's bytes into a Bitmap and writes it back as JPEG bytes. The gallery set
 * is replaced as a whole inside one transaction. SdlLookupList queries its table as soon as its
 * full constructor runs and binds the resulting elements to a ComboBox. Tables finds Table entries
 * in GarletorCache.Tables, reads their columns on first use, and trims string values to each
 * column's stored length before they go into SQL text or parameters.
 */
using SBase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace BelraBex
{
    /// <summary>
    /// Holds one SdImages row in memory: its id, the decoded Bitmap and the flags stored with it.
    /// An ImageID of zero or less means the object has no row yet, and doSave uses that to choose
    /// insert over update.
    /// </summary>
    public class SdlImage
    {
        private int mImageID = -1;
        private Bitmap mImage = null;
        private Guid mWebGUID = Guid.Empty;
        private bool mIsGalleryImage = false;
        private int mBDCTagID = -1;

        public bool IsGalleryImage
        {
            get { return mIsGalleryImage; }
            set { mIsGalleryImage = value; }
        }

        public Guid WebGUID
        {
            get { return mWebGUID; }
            set { mWebGUID = value; }

        }
        
        public int ImageID
        {
            get { return mImageID; }
            set { mImageID = value; }
        }

        public Bitmap Image
        {
            get { return mImage; }
            set { mImage = value; }
        }

        public int BDCTagID
        {
            get { return mBDCTagID; }
            set { mBDCTagID = value; }
        }


        public bool IsMain { get; set; }

        public SdlImage()
        {
            Initialise();
        }

        /// <summary>
        /// Only a positive id is loaded. Zero or a negative id gives the same empty object as the
        /// default constructor. Load exceptions reach the caller.
        /// </summary>
        public SdlImage(int pImgID)
        {
            if (pImgID > 0)
                Load(pImgID);
            else
                Initialise();
        }

        /// <summary>
        /// Resets only the id, the Bitmap and the GUID. IsGalleryImage, BDCTagID and IsMain keep
        /// their values, so a Load that finds no row leaves them as they were.
        /// </summary>
        public void Initialise()
        {
            mImageID = -1;
            mImage = null;
            mWebGUID = Guid.Empty;
        }

        /// <summary>
        /// Returns true when a row with that id exists, and false when none does or the id is not
        /// positive. On success every stored column replaces the object's values. An error in the
        /// query or in decoding sets ImageID to -1 and is rethrown, wrapped as "Could not load
        /// image".
        /// </summary>
        public bool Load(int pImgID)
        {
            bool result = false;

            SqlDataReader r;
            SqlConnection conn = Utils.newConnection();
            // The reset runs before the id check, so even a rejected id clears the current image
            // and id.
            Initialise();
            if (pImgID <= 0) return false;
            try
            {
                string SQLString = "SELECT TOP 1 ImageID,FileSize,FileData,WebGUIDno,BDCTagID,IsMain FROM SdImages WHERE ImageID=" + pImgID.ToString();
                conn.Open();
                SqlCommand login = new SqlCommand(SQLString, conn);
                r = login.ExecuteReader();

                if (r.Read())
                {
                    result = true;

                    mImageID = Utils.SQLGetId(r, 0);

                    // FileSize, not the length of the stored blob, decides how many bytes are
                    // copied. For example, FileSize 2048 copies bytes 0 to 2047 of FileData.
                    int dataLength = (r.IsDBNull(1)) ? -1 : r.GetInt32(1);
                    byte[] data1 = new byte[dataLength];
                    r.GetBytes(2, 0, data1, 0, dataLength);

                    // The stream is not disposed, because a Bitmap built from a stream needs that
                    // stream for the Bitmap's whole lifetime.
                    MemoryStream IStream = new MemoryStream(data1);
                    mImage = new Bitmap(IStream);
                    mWebGUID = r.IsDBNull(3) ? System.Guid.Empty : r.GetGuid(3);
                    mBDCTagID = Utils.SQLGetId(r, 4);

                    IsMain = Utils.SQLGetBoolean(r, 5);
                }

                r.Close(); conn.Close();
            }
            catch (Exception e)
            {
                // Marks the object as unsaved, so a later Save after a failed load inserts a new
                // row instead of updating.
                ImageID = -1;
                conn.Close();
                throw new Exception("Could not load image", e);
            }
            return result;
        }


        /// <summary>
        /// Removes every row whose IsGalleryImage is true. Errors close the connection and are
        /// rethrown, wrapped as "Could not delete GalleryImages".
        /// </summary>
        public static void DeleteGalleryImages()
        {
            SqlConnection conn = Utils.newConnection();
            try
            {
                conn.Open();
                string sqlCommand = "DELETE FROM SdImages WHERE IsGalleryImage=" + Utils.SQLBoolean(true);
                SqlCommand command = new SqlCommand(sqlCommand, conn);
                command.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception("Could not delete GalleryImages", e);
            }
        }

        /// <summary>
        /// Replaces the whole gallery set. Inside one transaction it deletes all gallery rows, then
        /// inserts one row per list entry. It returns true only after the commit. A failure is
        /// logged, rolled back and reported as false rather than thrown, so none of the deletes or
        /// inserts remain.
        /// </summary>
        public static bool SaveGalleryImages(List<SdlImage> pImages)
        {
            try
            {
                string sqlCommand;
                SqlTransaction transaction = null;
                using (SqlConnection conn = Utils.newConnection())
                {
                    try
                    {
                        conn.Open();
                        // The transaction exists only once Open has succeeded, which is why the
                        // catch checks it for null before rolling back.
                        transaction = conn.BeginTransaction();
                        sqlCommand = "DELETE FROM SdImages WHERE IsGalleryImage=" + Utils.SQLBoolean(true);
                        using (SqlCommand command1 = new SqlCommand(sqlCommand, conn))
                        {
                            command1.Transaction = transaction;
                            command1.ExecuteNonQuery();
                        }
                        sqlCommand = "INSERT INTO SdImages (ImageID,FileSize,FileData,WebGUIDno,IsGalleryImage,BDCTagID,IsMain) VALUES (@ImageID,@FileSize,@FileData,@WebGUIDno,@IsGalleryImage,@BDCTagID,@IsMain)";
                        // Each row keeps the ImageID already on the image, and no id is drawn from
                        // GarletorSequence here as doSave does. IsGalleryImage is written from
                        // each object, so an entry with false is stored outside the set the next
                        // delete removes.
                        for (int i = 0; i < pImages.Count; i++)
                        {
                            // Every image is re-encoded as JPEG. A null Image throws inside
                            // ConvertToByteArray, and that rolls back the whole set.
                            byte[] imageData = ConvertToByteArray(pImages[i].Image);

                            using (SqlCommand command = new SqlCommand(sqlCommand, conn))
                            {
                                command.Parameters.Add("@ImageID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pImages[i].mImageID);
                                command.Parameters.Add("@FileSize", SqlDbType.Int).Value = imageData.Length;
                                command.Parameters.Add("@FileData", SqlDbType.VarBinary).Value = imageData;
                                command.Parameters.Add("@WebGUIDno", SqlDbType.UniqueIdentifier).Value = pImages[i].WebGUID;
                                command.Parameters.Add("@IsGalleryImage", SqlDbType.Bit).Value = pImages[i].IsGalleryImage;
                                command.Parameters.Add("@BDCTagID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pImages[i].mBDCTagID);
                                command.Parameters.Add("@IsMain", SqlDbType.Bit).Value = pImages[i].IsMain;
                                command.Transaction = transaction;
                                command.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteLog(ex, Utils.LogType.Error);
                        if (transaction != null) transaction.Rollback();
                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteLog(e, Utils.LogType.Error);
            }
            return false;
        }


        /// <summary>
        /// TagID becomes ImageID and Tag2ID becomes BDCTagID. The result is always flagged as a
        /// gallery image, and its WebGUID stays Empty.
        /// </summary>
        public static SdlImage Map(LANREVO.SdlImage.ImageStruct pImage)
        {
            return new SdlImage() { Image = pImage.Image, BDCTagID = pImage.Tag2ID, ImageID = pImage.TagID, IsMain = pImage.IsMain,IsGalleryImage = true};
        }

        /// <summary>
        /// Reads every gallery row and decodes it the same way Load does. IsGalleryImage is not
        /// read, so it stays false on each returned object. Any error discards the partial list and
        /// is rethrown, wrapped as "Could not load Gallery Images".
        /// </summary>
        public static List<SdlImage> LoadGalleryImages()
        {
            SqlDataReader r;
            SqlConnection conn = Utils.newConnection();
            List<SdlImage> result = new List<SdlImage>();
            try
            {
                // The NOLOCK hint reads without taking shared locks, so rows from an uncommitted
                // SaveGalleryImages transaction can show up.
                string SQLString = "SELECT ImageID,FileSize,FileData,WebGUIDno,BDCTagID,IsMain FROM SdImages (NOLOCK) WHERE IsGalleryImage= " + Utils.SQLBoolean(true);
                conn.Open();
                SqlCommand login = new SqlCommand(SQLString, conn);
                r = login.ExecuteReader();
                while (r.Read())
                {
                    SdlImage i = new SdlImage();

                    i.ImageID = Utils.SQLGetId(r, 0);

                    int dataLength = (r.IsDBNull(1)) ? -1 : r.GetInt32(1);
                    byte[] data1 = new byte[dataLength];
                    r.GetBytes(2, 0, data1, 0, dataLength);

                    MemoryStream IStream = new MemoryStream(data1);
                    i.Image = new Bitmap(IStream);
                    i.WebGUID = r.IsDBNull(3) ? System.Guid.Empty : r.GetGuid(3);
                    i.BDCTagID = Utils.SQLGetId(r, 4);
                    i.IsMain = Utils.SQLGetBoolean(r, 5);

                    result.Add(i);
                }
                r.Close(); conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception("Could not load Gallery Images", e);
            }
            return result;
        }

        /// <summary>
        /// pRresetOnWeb matters only when an existing row is updated: true clears WebGUID to Empty
        /// before it is written. The parameterless Save passes true.
        /// </summary>
        public bool Save(bool pRresetOnWeb)
        {
            return doSave(pRresetOnWeb);
        }

        public bool Save()
        {
            return doSave(true);
        }

        /// <summary>
        /// Saves the image as JPEG. A new image (ImageID 0 or less) gets its next id from
        /// GarletorSequence and is inserted; an existing one is updated in place. It returns false
        /// only when there is no image.
        /// </summary>
        private bool doSave(bool pRresetOnWeb)
        {
            SqlConnection conn = Utils.newConnection();
            // With no Bitmap the method returns false before any connection is opened.
            if (mImage == null) return false;
            MemoryStream stream = new MemoryStream();
            // The image is always stored as JPEG, whatever format it was loaded in, so every save
            // re-encodes it lossily.
            mImage.Save(stream, ImageFormat.Jpeg);
            byte[] imageData = new byte[stream.Length];
            imageData = stream.ToArray();
            if (mImageID <= 0)
            {
                // A new row always starts with an Empty WebGUID, whatever pRresetOnWeb is.
                mWebGUID = Guid.Empty;
                conn.Open();
                // The id is taken and stored in mImageID before the insert runs. For example, an
                // object with id -1 gets, say, 57, row 57 is inserted, and later saves update row
                // 57. If the insert fails, mImageID still holds 57, so the next Save takes the
                // update path.
                mImageID = GarletorSequence.GetNextValue("SdImages");
                SqlCommand insert = new SqlCommand("INSERT INTO SdImages (ImageID,FileSize,FileData,WebGUIDno,IsGalleryImage,BDCTagID,IsMain) VALUES (@ImageID,@FileSize,@FileData,@WebGUIDno,@IsGalleryImage,@BDCTagID,@IsMain)", conn);
                insert.Parameters.Add("@ImageID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mImageID);
                insert.Parameters.Add("@FileSize", SqlDbType.Int).Value = imageData.Length;
                insert.Parameters.Add("@FileData", SqlDbType.VarBinary).Value = imageData;
                insert.Parameters.Add("@WebGUIDno", SqlDbType.UniqueIdentifier).Value = WebGUID;
                insert.Parameters.Add("@IsGalleryImage", SqlDbType.Bit).Value = IsGalleryImage;
                insert.Parameters.Add("@BDCTagID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mBDCTagID);
                insert.Parameters.Add("@IsMain", SqlDbType.Bit).Value = IsMain;
                insert.ExecuteNonQuery();
                conn.Close();
            }
            else
            {
                if (pRresetOnWeb) mWebGUID = Guid.Empty;
                conn.Open();
                // The update does not write IsGalleryImage, so an existing row keeps its stored
                // flag whatever the object holds.
                SqlCommand update = new SqlCommand("UPDATE SdImages SET FileSize=@FileSize,FileData=@FileData,WebGUIDno=@WebGUIDno,BDCTagID=@BDCTagID,IsMain=@IsMain WHERE ImageID = " + mImageID.ToString(), conn);
                update.Parameters.Add("@FileSize", SqlDbType.Int).Value = imageData.Length;
                update.Parameters.Add("@FileData", SqlDbType.VarBinary).Value = imageData;
                update.Parameters.Add("@WebGUIDno", SqlDbType.UniqueIdentifier).Value = WebGUID;
                update.Parameters.Add("@BDCTagID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mBDCTagID);
                update.Parameters.Add("@IsMain", SqlDbType.Bit).Value = IsMain;
                update.ExecuteNonQuery();
                conn.Close();
            }
            return true;
        }

        /// <summary>
        /// Deletes the row only when the id is positive. The object keeps its ImageID and Bitmap
        /// afterwards, so a later Save takes the update path against the removed row.
        /// </summary>
        public void Delete()
        {
            SqlConnection conn = Utils.newConnection();
            if (mImageID > 0)
            {
                conn.Open();
                SqlCommand delete = new SqlCommand("DELETE FROM SdImages WHERE ImageID=" + mImageID.ToString(), conn);
                delete.ExecuteNonQuery();
                conn.Close();
            }
        }


        /// <summary>
        /// Returns null for an id that is not positive or not found. Errors from Load reach the
        /// caller.
        /// </summary>
        public static Bitmap GetBitmap(int pImgID)
        {
            if (pImgID <= 0) return null;

            SdlImage image = new SdlImage();
            image.Load(pImgID);
            return image.Image;

        }

        /// <summary>
        /// Encodes the Bitmap as JPEG bytes, the same encoding doSave uses, so gallery rows and
        /// single saves store the same format.
        /// </summary>
        public static byte[] ConvertToByteArray(Bitmap pImage)
        {
            byte[] imageData;
            using (MemoryStream stream = new MemoryStream())
            {
                pImage.Save(stream, ImageFormat.Jpeg);
                imageData = new byte[stream.Length];
                imageData = stream.ToArray();
            }
            return imageData;
        }
    }

    /// <summary>
    /// An id and name pair shown in a ComboBox. The ComboBox reads val as the item value and name
    /// as the displayed text.
    /// </summary>
    public class SdlLookupElement
    {
        private string mName;
        private int mID;
        private bool mIsActive;

        public SdlLookupElement(int ID, string Name, bool IsActive = false)
        {
            mName = Name;
            mID = ID;
            mIsActive = IsActive;
        }

        public SdlLookupElement()
        {

        }


        public string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        /// <summary>
        /// val exposes the id boxed as object for the ComboBox ValueMember. Setting it to anything
        /// that is not a boxed int throws InvalidCastException.
        /// </summary>
        public virtual object val
        {
            get { return mID; }
            set { mID = (int)value; }
        }

        public int ID
        {
            get { return mID; }
            set { mID = value; }
        }

    }

    /// <summary>
    /// A list of lookup elements read from one table. The parameterless constructor leaves the list
    /// null until initialize runs or the list property is set.
    /// </summary>
    public class SdlLookupList
    {
        private List<SdlLookupElement> mList;
        private string mTableName;
        private string mIDColumn;
        private string mNameColumn;
        private string mOrderClause;
        private string mWhereClause;

        public SdlLookupList()
        {
        }

        /// <summary>
        /// The query runs inside the constructor, so database errors from load reach whoever
        /// creates the list.
        /// </summary>
        public SdlLookupList(string tableName, string idColumn, string nameColumn, string whereClause, string orderClause)
        {
            mTableName = tableName;
            mIDColumn = idColumn;
            mNameColumn = nameColumn;
            mOrderClause = orderClause;
            mWhereClause = whereClause;
            load();
        }

        /// <summary>
        /// Replaces any current list with a new empty one and always returns true.
        /// </summary>
        public bool initialize(Type listType)
        {
            mList = new List<SdlLookupElement>();
            return true;
        }

        /// <summary>
        /// Puts the new element at index 0 so it appears first, then rebinds the ComboBox so the
        /// new item shows. The list must already exist.
        /// </summary>
        public void insertTopValue(ComboBox cb, int ID, string name, bool IsActive)
        {
            SdlLookupElement element = new SdlLookupElement(ID, name, IsActive);
            // Contains uses reference equality here, since SdlLookupElement does not override
            // Equals. A freshly created element never matches, so this check never stops a
            // duplicate insert.
            if (mList.Contains(element)) return;
            this.mList.Insert(0, element);
            dataBind(cb);
        }

        /// <summary>
        /// The ComboBox binds "val" as its value and "name" as its text. These strings must match
        /// the property names on SdlLookupElement.
        /// </summary>
        private void dataBind(ComboBox cb)
        {
            cb.DataSource = this.list;
            cb.ValueMember = "val";
            cb.DisplayMember = "name";
            // Clearing DataBindings removes property bindings on the control itself. The
            // DataSource, ValueMember and DisplayMember set above stay in place.
            cb.DataBindings.Clear();
        }

        public List<SdlLookupElement> list
        {
            get { return mList; }
            set { mList = value; }
        }


        /// <summary>
        /// Virtual, so a subclass can replace the query. Column 0 is read with GetInt32 and column
        /// 1 with GetString, so the id column must be an int and a NULL name throws.
        /// </summary>
        protected virtual void load()
        {
            string pconString;
            SqlDataReader linesDR;
            SqlConnection cidConn = Utils.newConnection();
            initialize(typeof(SdlLookupElement));
            // Only SdlTitles is read with an IsActive column; every other table gets IsActive
            // false. The where and order clauses are passed in as complete SQL text, including
            // their keywords.
            if (mTableName == "SdlTitles")
                pconString = "SELECT " + mIDColumn + "," + mNameColumn + ", IsActive FROM " + mTableName + " " + mWhereClause + " " + mOrderClause;
            else
                pconString = "SELECT " + mIDColumn + "," + mNameColumn + " FROM " + mTableName + " " + mWhereClause + " " + mOrderClause;
            cidConn.Open();
            SqlCommand cmdLines = new SqlCommand(pconString, cidConn);

            linesDR = cmdLines.ExecuteReader();

            while (linesDR.Read())
            {
                if (mTableName == "SdlTitles")
                    mList.Add(new SdlLookupElement(linesDR.GetInt32(0), linesDR.GetString(1), linesDR.GetBoolean(2)));
                else
                    mList.Add(new SdlLookupElement(linesDR.GetInt32(0), linesDR.GetString(1), false));
            }

            linesDR.Close(); cidConn.Close();
        }

    }

    /// <summary>
    /// One table column as ReadTable fills it. mDataType holds the INFORMATION_SCHEMA type name.
    /// mLength is in characters for nvarchar and nchar, and is 0 or less for max types. mColumnID
    /// stays -1 until read.
    /// </summary>
    public class Column
    {
        public int mColumnID;
        public string mName;
        public string mDisplayName;
        public string mDataType;
        public Enums.KeyType mKeyType;
        public int mLength;
        public bool mIsNullable;
        public bool mReadOnly;

        public Column()
        {
            mColumnID = -1;
            mReadOnly = false;
        }

        /// <summary>
        /// Returns the full .NET type name as a string. For example, "int" gives "System.Int32" and
        /// "varbinary" gives "System.Byte[]". The comparisons are case-sensitive, and any unlisted
        /// name, such as "date" or "INT", falls through to "System.String".
        /// </summary>
        public string GetCodeDataType()
        {
            if (this.mDataType == "int")
                return typeof(System.Int32).ToString();
            else if (this.mDataType == "varchar")
                return typeof(System.String).ToString();
            else if (this.mDataType == "nvarchar")
                return typeof(System.String).ToString();
            else if (this.mDataType == "char")
                return typeof(System.String).ToString();
            else if (this.mDataType == "smallint")
                return typeof(System.Int16).ToString();
            else if (this.mDataType == "datetime")
                return typeof(System.DateTime).ToString();
            else if (this.mDataType == "varbinary")
                return typeof(System.Byte[]).ToString();
            else if (this.mDataType == "money")
                return typeof(System.Decimal).ToString();
            else if (this.mDataType == "decimal")
                return typeof(System.Decimal).ToString();
            else if (this.mDataType == "bit")
                return typeof(System.Boolean).ToString();
            else if (this.mDataType == "timestamp")
                return typeof(System.Byte[]).ToString();
            else if (this.mDataType == "binary")
                return typeof(System.Byte[]).ToString();
            else if (this.mDataType == "numeric")
                return typeof(System.Decimal).ToString();
            else if (this.mDataType == "smallmoney")
                return typeof(System.Decimal).ToString();
            else if (this.mDataType == "bigint")
                return typeof(System.Int64).ToString();
            else if (this.mDataType == "float")
                return typeof(System.Double).ToString();
            else if (this.mDataType == "real")
                return typeof(System.Single).ToString();
            else if (this.mDataType == "text")
                return typeof(System.String).ToString();
            else if (this.mDataType == "tinyint")
                return typeof(System.Byte).ToString();
            else if (this.mDataType == "smalldatetime")
                return typeof(System.DateTime).ToString();
            else if (this.mDataType == "image")
                return typeof(System.Byte[]).ToString();
            else if (this.mDataType == "uniqueidentifier")
                return typeof(System.Guid).ToString();
            else if (this.mDataType == "sql_variant")
                return typeof(System.Object).ToString();
            else if (this.mDataType == "ntext")
                return typeof(System.String).ToString();
            else if (this.mDataType == "nchar")
                return typeof(System.String).ToString();
            else if (this.mDataType == "sysname")
                return typeof(System.String).ToString();
            else
                return typeof(System.String).ToString();
        }

        /// <summary>
        /// Most names map to the SqlDbType of the same name, except these: "numeric" gives Decimal,
        /// "smalldatetime" gives DateTime, "ntext" gives VarChar, "nchar" gives Char, and "sysname"
        /// or any unlisted name gives Variant.
        /// </summary>
        public SqlDbType GetOleDBDataType()
        {
            if (this.mDataType == "int")
                return System.Data.SqlDbType.Int;
            else if (this.mDataType == "varchar")
                return System.Data.SqlDbType.VarChar;
            else if (this.mDataType == "nvarchar")
                return System.Data.SqlDbType.NVarChar;
            else if (this.mDataType == "char")
                return System.Data.SqlDbType.Char;
            else if (this.mDataType == "smallint")
                return System.Data.SqlDbType.SmallInt;
            else if (this.mDataType == "datetime")
                return System.Data.SqlDbType.DateTime;
            else if (this.mDataType == "varbinary")
                return System.Data.SqlDbType.VarBinary;
            else if (this.mDataType == "money")
                return System.Data.SqlDbType.Money;
            else if (this.mDataType == "decimal")
                return System.Data.SqlDbType.Decimal;
            else if (this.mDataType == "timestamp")
                return System.Data.SqlDbType.Timestamp;
            else if (this.mDataType == "binary")
                return System.Data.SqlDbType.Binary;
            else if (this.mDataType == "numeric")
                return System.Data.SqlDbType.Decimal;
            else if (this.mDataType == "smallmoney")
                return System.Data.SqlDbType.SmallMoney;
            else if (this.mDataType == "bigint")
                return System.Data.SqlDbType.BigInt;
            else if (this.mDataType == "float")
                return System.Data.SqlDbType.Float;
            else if (this.mDataType == "bit")
                return System.Data.SqlDbType.Bit;
            else if (this.mDataType == "real")
                return System.Data.SqlDbType.Real;
            else if (this.mDataType == "text")
                return System.Data.SqlDbType.Text;
            else if (this.mDataType == "tinyint")
                return System.Data.SqlDbType.TinyInt;
            else if (this.mDataType == "smalldatetime")
                return System.Data.SqlDbType.DateTime;
            else if (this.mDataType == "image")
                return System.Data.SqlDbType.Image;
            else if (this.mDataType == "uniqueidentifier")
                return System.Data.SqlDbType.UniqueIdentifier;
            else if (this.mDataType == "sql_variant")
                return System.Data.SqlDbType.Variant;
            else if (this.mDataType == "ntext")
                return System.Data.SqlDbType.VarChar;
            else if (this.mDataType == "nchar")
                return System.Data.SqlDbType.Char;
            else if (this.mDataType == "sysname")
                return System.Data.SqlDbType.Variant;
            else
                return System.Data.SqlDbType.Variant;
        }
    }

    /// <summary>
    /// Each method forwards to the public mColumns list.
    /// </summary>
    public class Columns
    {
        public List<Column> mColumns;

        public Columns()
        {

        }

        public void Add(Column pValue)
        {
            this.mColumns.Add(pValue);
        }

        public int IndexOf(Column pValue)
        {
            return this.mColumns.IndexOf(pValue);
        }

        public void Insert(int index, Column pValue)
        {
            this.mColumns.Insert(index, pValue);
        }

        public void Remove(Column pValue)
        {
            this.mColumns.Remove(pValue);
        }

        public void RemoveAt(int pIndex)
        {
            this.mColumns.RemoveAt(pIndex);
        }

        public bool Contains(Column pValue)
        {
            return this.mColumns.Contains(pValue);
        }

        public void Clear()
        {
            this.mColumns.Clear();
        }

        /// <summary>
        /// Returning the list's enumerator is enough for foreach to work directly over a Columns
        /// instance.
        /// </summary>
        public List<Column>.Enumerator GetEnumerator()
        {
            return this.mColumns.GetEnumerator();
        }
    }

    /// <summary>
    /// Static helpers over the cached table list in GarletorCache.Tables.
    /// </summary>
    public class Tables
    {
        /// <summary>
        /// Matches the table name exactly and case-sensitively. Columns are read from the database
        /// only when the cached list is null or empty, so a table that yields no columns is queried
        /// again on every call. The cached list itself is returned, so changes to it change the
        /// cache.
        /// </summary>
        public static List<Column> TableColumns(string pTableName)
        {
            foreach (Table T in GarletorCache.Tables)
            {
                if (T.mName == pTableName)
                {
                    if ((T.mColumns == null) || (T.mColumns.Count <= 0)) T.ReadColumns(pTableName);
                    return T.mColumns;
                }
            }
            // Returns null for a table not in GarletorCache.Tables. DBColumnLength and ColumnExist
            // loop over this result directly, so an unknown table name throws there.
            return null;
        }

        /// <summary>
        /// Prepares a value for a SqlParameter: no quotes are added and apostrophes are replaced
        /// rather than escaped.
        /// </summary>
        public static string SQLStringParm(string pTableName, string pColumnName, string pString, bool pMayNull)
        {
            return setStringPar(pTableName, pColumnName, pString, pMayNull);
        }

        /// <summary>
        /// Prepares a value to be pasted into SQL text as a quoted literal.
        /// </summary>
        public static string SQLString(string pTableName, string pColumnName, string pString, bool pMayNull)
        {
            return setString(true, pTableName, pColumnName, pString, pMayNull);
        }

        /// <summary>
        /// A null or empty value gives "'?'" for a column that may not be null and the literal NULL
        /// otherwise. Anything else is trimmed, cut to the column length, trimmed again, has its
        /// quotes doubled and is wrapped in quotes. With length 5, " O'Brien " becomes "O'Bri",
        /// then "O''Bri", then "'O''Bri'". Truncation runs before doubling, so the limit counts the
        /// original characters.
        /// </summary>
        private static string setString(bool addQuotes, string pTableName, string pColumnName, string pString, bool pMayNull)
        {
            if (pString == null || pString.Length <= 0)
                if (!pMayNull)
                    return "'?'";
                else
                    return "NULL";

            string r = pString.Trim();

            int CL = DBColumnLength(pTableName, pColumnName);
            // A length of 0 or less skips truncation. This covers max columns, where max_length -1
            // gives -1, or 0 after the nvarchar halving, since -1 / 2 is 0 in integer division.
            if (CL > 0)
            {
                r = (r.Length > CL) ? r.Substring(0, CL).Trim() : r.Trim();
            }

            r = r.Trim().Replace("'", "''");
            if (addQuotes) r = "'" + r + "'";
            return r;
        }

        /// <summary>
        /// A null or empty value returns at once, with no column lookup.
        /// </summary>
        private static string setStringPar(string pTableName, string pColumnName, string pString, bool pMayNull)
        {
            if (pString == null || pString.Length <= 0)
                if (!pMayNull)
                    return "";
                else
                    return DBNull.Value.ToString();

            string r = pString.Trim();

            int CL = DBColumnLength(pTableName, pColumnName);
            if (CL > 0)
            {
                r = (r.Length > CL) ? r.Substring(0, CL).Trim() : r.Trim();
            }

            // Straight apostrophes become the typographic right single quote instead of being
            // doubled. For example, "O'Brien" is stored as "O’Brien", so the stored text differs
            // from the input.
            r = r.Replace("'", "’");
            return r;
        }

        /// <summary>
        /// Returns the first exactly matching column's length, or 200 when the table has no such
        /// column. An unknown table gives a null list from TableColumns, which makes the foreach
        /// throw.
        /// </summary>
        public static int DBColumnLength(string pTableName, string pColumnName)
        {
            foreach (Column Col in Tables.TableColumns(pTableName))
            {
                if (Col.mName == pColumnName)
                    return Col.mLength;
            }
            return 200;
        }

        /// <summary>
        /// The match is exact and case-sensitive. An unknown table throws here as it does in
        /// DBColumnLength.
        /// </summary>
        public static bool ColumnExist(string pTableName, string pColumnName)
        {
            foreach (Column Col in Tables.TableColumns(pTableName))
            {
                if (Col.mName == pColumnName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when no cached table matches. Unlike TableColumns, this never triggers a
        /// column read.
        /// </summary>
        public static Table GetTable(string pTableName)
        {
            return GarletorCache.Tables.Where(T => T.Name == pTableName).FirstOrDefault();
        }

        /// <summary>
        /// Lists user tables (type 'U') ordered by name, with empty column lists that TableColumns
        /// fills on first use. In LIKE the underscore matches any single character, so 'sym_%' and
        /// 'dba_%' exclude every name that starts with "sym" or "dba" and has at least one more
        /// character.
        /// </summary>
        public static List<Table> LoadAll()
        {
            SqlConnection conn = Utils.newConnection();
            List<Table> result = null;
            result = new List<Table>();

            SqlCommand cmdRead = new SqlCommand("SELECT Tables.create_date AS CreatedDate,Tables.modify_date AS ModifiedDate,Tables.name AS TableName FROM SYS.OBJECTS Tables WHERE TYPE = 'U' AND Tables.name NOT LIKE 'dtproperties' AND Tables.name NOT LIKE 'sym_%' AND Tables.name NOT LIKE 'dba_%' ORDER BY TableName", conn);

            conn.Open();

            SqlDataReader DReader = cmdRead.ExecuteReader();
            int xCounter = 0;
            while (DReader.Read())
            {
                Table item = new Table();
                item.mCreatedDate = Utils.SQLGetDateTime(DReader, 0);
                item.mModifiedDate = Utils.SQLGetDateTime(DReader, 1);
                item.mName = Utils.SQLGetString(DReader, 2);
                result.Add(item);
                xCounter = xCounter + 1;
            }
            DReader.Close(); conn.Close();
            return result;
        }

    }

    /// <summary>
    /// Its column list starts empty rather than null, and TableColumns treats an empty list as not
    /// yet read.
    /// </summary>
    public class Table
    {
        public string mName;
        public DateTime mCreatedDate;
        public DateTime mModifiedDate;
        public List<Column> mColumns;

        public string Name
        {
            get { return this.mName; }
            set { this.mName = value; }
        }

        public Table()
        {
            mColumns = new List<Column>();
        }

        /// <summary>
        /// Reads only the columns, leaving the name and dates as they are.
        /// </summary>
        public bool ReadColumns(string pTableName)
        {
            return this.ReadTable(pTableName, true);
        }

        /// <summary>
        /// Reads one row per column, ordered by column_id. DataType comes from INFORMATION_SCHEMA,
        /// matched by table and column name only. The column list is reset first, so any error
        /// returns false with only the columns read before the failure.
        /// </summary>
        public bool ReadTable(string pTableName, bool pColumnsOnly)
        {
            SqlConnection conn = Utils.newConnection();
            mColumns = new List<Column>();
            bool isFirst = true;
            try
            {
                string SQLString = "SELECT DTable.create_date AS CreatedDate,DTable.modify_date AS ModifiedDate,DTable.name AS TableName,DTColumn.column_id AS ColumnID,DTColumn.name AS ColumnName,(SELECT DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = DTable.name AND COLUMN_NAME = DTColumn.name) AS DataType,DTColumn.is_identity AS IsIdentity,CAST(DTColumn.max_length AS INT) AS MaxLength,DTColumn.is_nullable AS IsNullable FROM SYS.OBJECTS DTable INNER JOIN sys.columns DTColumn ON DTColumn.OBJECT_ID = DTable.OBJECT_ID WHERE TYPE = 'U' AND DTable.name != 'dtproperties' AND DTable.name =" + Utils.SQLString(pTableName, false) + " ORDER BY ColumnID";
                conn.Open();
                SqlCommand cmdRead = new SqlCommand(SQLString, conn);
                SqlDataReader DReader = cmdRead.ExecuteReader();

                Column VC;
                while (DReader.Read())
                {
                    // The name and dates come from the first row, and only when a full read is
                    // requested.
                    if ((isFirst == true) && (pColumnsOnly == false))
                    {
                        mCreatedDate = Utils.SQLGetDateTime(DReader, 0);
                        mModifiedDate = Utils.SQLGetDateTime(DReader, 1);
                        mName = DReader.GetString(2);
                    }
                    VC = new Column();
                    VC.mColumnID = Utils.SQLGetId(DReader, 3);
                    VC.mName = DReader.GetString(4);
                    VC.mDataType = DReader.GetString(5);

                    // Only the first column by column_id is marked as a key: AutoInc if it is
                    // an identity column, otherwise Sequence. Every later column is Data.
                    if (isFirst == true)
                    {
                        isFirst = false;
                        VC.mKeyType = (DReader.GetBoolean(6) == true ? BelraBex.Enums.KeyType.AutoInc : BelraBex.Enums.KeyType.Sequence);
                    }
                    else
                        VC.mKeyType = Enums.KeyType.Data;
                    VC.mLength = Utils.SQLGetId(DReader, 7);
                    // max_length is in bytes, and nvarchar and nchar use two bytes per character,
                    // so the value is halved. For example, nvarchar(50) has max_length 100, which
                    // gives 50.
                    if ((VC.mDataType.ToLower() == System.Data.SqlDbType.NVarChar.ToString().ToLower()) || (VC.mDataType.ToLower() == System.Data.SqlDbType.NChar.ToString().ToLower()))
                    {
                        VC.mLength = VC.mLength / 2;
                    }
                    VC.mIsNullable = DReader.GetBoolean(8);
                    mColumns.Add(VC);
                }
                DReader.Close(); conn.Close();
                return true;
            }
            catch
            {
                conn.Close();
                return false;
            }
        }
    }
}
