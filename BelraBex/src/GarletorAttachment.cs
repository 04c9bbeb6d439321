/*
 * Stores and retrieves file attachments tied to a reservation, account, contact or POS tab. Each
 * attachment has a metadata row in SdFileAttachments, and its bytes sit either in that row's Data
 * column or in a file named "<id>-<FileName>" under the Attachments folder beside the executable.
 * Load reads the row and takes the bytes from Data when DataLength is positive, otherwise from
 * disk; if the file is missing, Load deletes the row and resets the object. Save takes a new id
 * from GarletorSequence, inserts the row without bytes, then writes the file. AttachmentPath
 * builds every disk path used here.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace BelraBex
{
	/// <summary>
	/// Holds one attachment row plus its bytes; -1 in an id field means unset, as set by the field
	/// initialisers and Initialise.
	/// </summary>
	public class SdlAttachment
	{
		/// <summary>
		/// Base64 image text; only the static Save reads it, turning it into PNG bytes in FileData
		/// when it is non-empty.
		/// </summary>
		private string mStringData = "";
        /// <summary>
        /// Reset to false at the start of each instance Save and set true only when the insert
        /// reports an affected row.
        /// </summary>
        public bool Saved { get; set; }
        private string  mFileName = "";
		private int mAttachmentID = -1;
		private int mReservationID = -1;
		private int mPosTabID = -1;
		private int mAccountID  = -1;
		private byte[] mFileData;
		private int mUserID = -1;
		/// <summary>
		/// Kept apart from FileData: LoadAttachments filters on this value, while the instance Save
		/// writes mFileData.Length bytes.
		/// </summary>
		private int mFileDataLength = 0;
		private DateTime mDateCreated = DateTime.Now;
		private int mContactID = -1;

		public int AccountID
		{
			get
			{
				return mAccountID;
			}

			set
			{
				mAccountID = value;
			}
		}

		public string FileName
		{
			get
			{
				return mFileName;
			}

			set
			{
				mFileName = value;
			}
		}

		public int AttachmentID
		{
			get
			{
				return mAttachmentID;
			}

			set
			{
				mAttachmentID = value;
			}
		}
        public string StringData
        {
            get
            {
                return mStringData;
            }

            set
            {
                mStringData = value;
            }
        }
		public byte[] FileData
		{
			get
			{
				return mFileData;
			}

			set
			{
				mFileData = value;
			}
		}

		public int FileDataLength
		{
			get
			{
				return mFileDataLength;
			}

			set
			{
				mFileDataLength = value;
			}
		}

		public int ReservationID
		{
			get
			{
				return mReservationID;
			}

			set
			{
				mReservationID = value;
			}
		}

		public int PosTabID
		{
			get
			{
				return mPosTabID;
			}

			set
			{
				mPosTabID = value;
			}
		}

		public int ContactID
		{
			get
			{
				return mContactID;
			}

			set
			{
				mContactID = value;
			}
		}

		public int UserID
		{
			get
			{
				return mUserID;
			}

			set
			{
				mUserID = value;
			}
		}

		public DateTime DateCreated
		{
			get
			{
				return mDateCreated;
			}

			set
			{
				mDateCreated = value;
			}
		}

		public SdlAttachment()
		{
			Initialise();
		}

		/// <summary>
		/// Ids of zero or below give a blank object through Initialise; positive ids go to Load.
		/// </summary>
		public SdlAttachment(int pAttachmentID)
		{
			if (pAttachmentID > 0)
			{
				Load(pAttachmentID);
			}
			else
			{
				Initialise();
			}
		}

		/// <summary>
		/// Leaves mAccountID, mStringData and Saved as they were, so a reset object still carries
		/// them.
		/// </summary>
		public void Initialise()
		{
			mFileData = null;
			mFileName = "";
			mAttachmentID = -1;
			mFileDataLength = 0;
			mReservationID = -1;
			mPosTabID = -1;
			mContactID = -1;
			mUserID = -1;
			mDateCreated = DateTime.Now;
		}

		/// <summary>
		/// Uses only the first key that is zero or above, in the order reservation, account,
		/// contact, and ignores the rest. For example, pResID=0 with pAccountID=5 searches
		/// ReservationID=0. If all three keys are negative, the result is an empty list. Ids are
		/// gathered first and the connection is closed; then each id is loaded through the
		/// constructor, which opens its own connection.
		/// </summary>
		public static List<SdlAttachment> LoadAttachments(int pResID, int pAccountID, int pContactID)
		{
			
			List<int> attids = new List<int>();

			List<SdlAttachment> attachments = new List<SdlAttachment>();
			if (pResID >= 0)
			{
				string sql = "SELECT AttachmentID FROM SdFileAttachments WHERE ReservationID=" + pResID.ToString();
				SqlConnection conn = SBase.Utils.newConnection();
				try
				{
					conn.Open();
					SqlCommand cmd = new SqlCommand(sql, conn);
					SqlDataReader dr = cmd.ExecuteReader();

					while (dr.Read())
					{
						// A null id becomes -1, which the constructor turns into a blank
						// attachment; the final filter then drops it.
						attids.Add((dr.IsDBNull(0)) ? -1 : SBase.Utils.SQLGetId(dr, 0));
					}
					dr.Close();
					conn.Close();
				}
				catch (Exception e)
				{
					conn.Close();
					throw new Exception("Could not load attachments", e);
				}

				foreach (int id in attids)
				{
					attachments.Add(new SdlAttachment(id));
				}
			}
			else if (pAccountID >= 0)
			{
				string sql = "SELECT AttachmentID FROM SdFileAttachments WHERE AccountID=" + pAccountID.ToString();
				SqlConnection conn = SBase.Utils.newConnection();
				try
				{
					conn.Open();
					SqlCommand cmd = new SqlCommand(sql, conn);
					SqlDataReader dr = cmd.ExecuteReader();

					while (dr.Read())
					{
						attids.Add((dr.IsDBNull(0)) ? -1 : SBase.Utils.SQLGetId(dr, 0));
					}
					dr.Close();
					conn.Close();
				}
				catch (Exception e)
				{
					conn.Close();
					throw new Exception("Could not load attachments", e);
				}

				foreach (int id in attids)
				{
					attachments.Add(new SdlAttachment(id));
				}
			}
            else if (pContactID >= 0)
            {
                string sql = "SELECT AttachmentID FROM SdFileAttachments WHERE ContactID=" + pContactID.ToString();
                SqlConnection conn = SBase.Utils.newConnection();
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(sql, conn);
                    SqlDataReader dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        attids.Add((dr.IsDBNull(0)) ? -1 : SBase.Utils.SQLGetId(dr, 0));
                    }
                    dr.Close();
                    conn.Close();
                }
                catch (Exception e)
                {
                    conn.Close();
                    throw new Exception("Could not load attachments", e);
                }

                foreach (int id in attids)
                {
                    attachments.Add(new SdlAttachment(id));
                }
            }

			// Drops blank attachments and those whose file was missing, because Load has reset
			// them to a length of 0.
			return attachments.Where(a => a.FileDataLength > 0).ToList();
		}

		/// <summary>
		/// Resolves the folder to a full path and ensures it ends with a separator, so the prefix
		/// check cannot match a sibling such as "Attachments2". For example, folder
		/// "C:\App\Attachments", id 42 and name "a.pdf" give "C:\App\Attachments\42-a.pdf". A name
		/// like "..\x" resolves outside the folder and throws IOException. The comparison ignores
		/// case.
		/// </summary>
		private static string AttachmentPath(string pFolder, int pAttachmentID, string pFileName)
		{
			string folder = Path.GetFullPath(pFolder);
			if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				folder += Path.DirectorySeparatorChar;
			}
			string path = Path.GetFullPath(Path.Combine(folder, pAttachmentID.ToString() + "-" + pFileName));
			if (!path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
			{
				throw new IOException("Attachment file name is not valid");
			}
			return path;
		}

		/// <summary>
		/// Returns true only when a row was removed. The activity log entry is written only for a
		/// positive user id, so Load passes -2 to delete silently. Any failure, including from
		/// File.Delete, is rethrown wrapped as "Could not delete attachment".
		/// </summary>
		public static bool Delete(int pAttachmentID, int pReservationID, string pFileName, int pActiveUserID)
		{
			bool flag = false;
			SqlConnection conn = SBase.Utils.newConnection();
			try
			{
				if (!Directory.Exists(Application.StartupPath + "\\Attachments")) //don't expect this to be necessary
				{
					Directory.CreateDirectory(Application.StartupPath + "\\Attachments");
				}
				// The path is built before the row is deleted, so a rejected file name throws
				// while the row still exists.
				string attachmentPath = AttachmentPath(Application.StartupPath + "\\Attachments\\", pAttachmentID, pFileName);
				conn.Open();
				SqlCommand sqlCommand = new SqlCommand("DELETE FROM SdFileAttachments WHERE AttachmentID=@AttachmentID", conn);
				sqlCommand.Parameters.Add("@AttachmentID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(pAttachmentID);
				flag = sqlCommand.ExecuteNonQuery() > 0;
				conn.Close();
				if (flag)
				{
					if (pActiveUserID > 0)
					{
						GarletorActivityLog.AddActivity("Attachment deleted - Folio : " + pReservationID.ToString() + " (" + pFileName + ")", Enums.ActivityCategory.System, -1,  pActiveUserID);
					}

					// Runs after the row is gone; File.Delete does not throw when the file itself
					// is absent.
					File.Delete(attachmentPath);
				}
			}
			catch (Exception e)
			{
				conn.Close();
				throw new Exception("Could not delete attachment", e);
			}
			return flag;
		}

		/// <summary>
		/// A negative id leaves the object unchanged. When no row matches, the fields keep their
		/// earlier values and the disk lookup runs with them.
		/// </summary>
		public void Load(int pAttachmentID)
		{
			if (pAttachmentID >= 0)
			{
				bool usedFileSystem = false;
				string sql = "SELECT AttachmentID, FileName, ReservationID, AccountID, UserID, DateCreated, ContactID, PosTabID, DataLength, Data FROM SdFileAttachments WHERE AttachmentID = " + pAttachmentID.ToString();
				SqlConnection conn = SBase.Utils.newConnection();
				try
				{
					if (!Directory.Exists(Application.StartupPath + "\\Attachments")) //don't expect this to be necessary
					{
						Directory.CreateDirectory(Application.StartupPath + "\\Attachments");
					}
					conn.Open();
					SqlCommand cmd = new SqlCommand(sql, conn);
					SqlDataReader dr = cmd.ExecuteReader();
					if (dr.Read())
					{
						mAttachmentID = SBase.Utils.SQLGetId(dr, 0);
						mFileName = (dr.IsDBNull(1)) ? "" : dr.GetString(1);
						mReservationID = SBase.Utils.SQLGetId(dr, 2);
                        mAccountID = SBase.Utils.SQLGetId(dr, 3);
						mUserID = SBase.Utils.SQLGetId(dr, 4);
						mDateCreated = dr.GetDateTime(5);
						mContactID = SBase.Utils.SQLGetId(dr, 6);
						mPosTabID = SBase.Utils.SQLGetId(dr, 7);
						// Zero or null DataLength means the bytes are not in the row; a positive
						// length reads exactly that many bytes from the Data column.
						mFileDataLength = (dr.IsDBNull(8)) ? 0 : dr.GetInt32(8);
						if (mFileDataLength > 0)
						{
							usedFileSystem = true;
							mFileData = new byte[mFileDataLength];
							if (mFileDataLength > 0)
							{
								dr.GetBytes(9, 0L, mFileData, 0, mFileDataLength);
							}
						}
					}
					dr.Close();
					conn.Close();
					// Only rows without stored bytes reach this branch; rows written by the
					// instance Save always come here.
					if (!usedFileSystem)//mFileDataLength=0  i.e. it was not in the db
					{
						string attachmentsFolderPath = Application.StartupPath + "\\Attachments\\";

						// When GarletorCache.IsLordaliaDevelopmentPC() returns true, files are
						// read from this fixed folder instead of the application folder.
						if (GarletorCache.IsLordaliaDevelopmentPC())
                        {
							attachmentsFolderPath = @"C:\Program Files (x86)\IIS Express\Attachments\";
						}

						string attachmentPath = AttachmentPath(attachmentsFolderPath, mAttachmentID, mFileName);
						if (System.IO.File.Exists(attachmentPath))
						{
							// Reads the whole file with one Read call into a buffer sized from the
							// file length cast to int.
							FileStream _FileStream = new FileStream(attachmentPath, System.IO.FileMode.Open);
							mFileDataLength = (int)_FileStream.Length;
							mFileData = new byte[mFileDataLength];
							_FileStream.Read(mFileData, 0, mFileDataLength);
							_FileStream.Close();
						}
						else
						{
							// Delete always builds its path from the application's Attachments
							// folder, even when the lookup above used the fixed folder. After the
							// row is removed, Initialise sets FileDataLength to 0, which
							// LoadAttachments filters out.
							SdlAttachment.Delete(mAttachmentID, mReservationID, mFileName, -2);
							this.Initialise();
						}
					}
				}
				catch (Exception e)
				{
					conn.Close();
					throw new Exception("Could not load attachment", e);
				}
			}
		}

		/// <summary>
		/// Returns false for null. Non-empty StringData is decoded from base64 into a bitmap and
		/// re-encoded as PNG, replacing FileData and FileDataLength. DateCreated is always stamped
		/// with the current time. Errors are logged under the CONTACT log type and then rethrown
		/// wrapped.
		/// </summary>
		public static bool Save(SdlAttachment pAttachment)
		{
			try
			{
                if (pAttachment == null)
                    return false;

                if (string.IsNullOrEmpty(pAttachment.StringData) == false)
                {
                    Bitmap bmp = new Bitmap(new MemoryStream(Convert.FromBase64String(pAttachment.StringData)));

                    MemoryStream image = new MemoryStream();
                    bmp.Save(image, ImageFormat.Png);

                    byte[] _FileData = new byte[image.Length];
                    _FileData = image.ToArray();

                    pAttachment.FileData = _FileData;
                    pAttachment.FileDataLength = _FileData.Length;
                }

				pAttachment.DateCreated = DateTime.Now;
                return pAttachment.Save();
			}
			catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.CONTACT);
                throw new Exception("Could not save attachment static", e);
			}
		}

		/// <summary>
		/// Always inserts a new row under a fresh sequence id, overwriting mAttachmentID, so
		/// calling it twice gives two rows. DataLength and Data are not written, so Load later
		/// reads the bytes from disk. A negative sequence value inserts nothing and returns false.
		/// </summary>
		public bool Save()
		{
            Saved = false;
            SqlCommand cmd;
            SqlConnection conn = SBase.Utils.newConnection();
			try
			{
				if (!Directory.Exists(Application.StartupPath + "\\Attachments")) //don't expect this to be necessary
				{
					Directory.CreateDirectory(Application.StartupPath + "\\Attachments");
				}
				conn.Open();
				mAttachmentID = GarletorSequence.GetNextValue("SdFileAttachments");
				if (mAttachmentID >= 0)
				{
					// Built before the insert, so a rejected file name throws before any row is
					// written.
					string attachmentPath = AttachmentPath(Application.StartupPath + "\\Attachments\\", mAttachmentID, mFileName);
					cmd = new SqlCommand("INSERT INTO SdFileAttachments (FileName, AttachmentID, ReservationID, AccountID, UserID, DateCreated,ContactID,PosTabID)  VALUES (@FileName,@AttachmentID,@ReservationID, @AccountID, @UserID, @DateCreated,@ContactID,@PosTabID)", conn);
					cmd.Parameters.Add("@FileName", SqlDbType.VarChar).Value = mFileName;
					cmd.Parameters.Add("@AttachmentID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mAttachmentID);
					cmd.Parameters.Add("@ReservationID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mReservationID);
					cmd.Parameters.Add("@AccountID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mAccountID);
					cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mUserID);
					cmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = mDateCreated;
					cmd.Parameters.Add("@ContactID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mContactID);
					cmd.Parameters.Add("@PosTabID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mPosTabID);
                    Saved = cmd.ExecuteNonQuery() > 0;
                    if (Saved)
                    {
                        // FileMode.Create replaces any existing file. FileData must be set by now,
                        // because the row is already inserted when this write runs.
                        FileStream wfile = new FileStream(attachmentPath, System.IO.FileMode.Create);
                        wfile.Write(mFileData, 0, mFileData.Length);
                        wfile.Close();
                    }
                }
				conn.Close();
			}
			catch (Exception e)
			{
				conn.Close();
				throw new Exception("Could not save attachment", e);
			}
			return Saved;
		}

		/// <summary>
		/// Checks reservation, then contact, then account; the first two count only when positive.
		/// Any other input falls through to the account query, even when pAccountID is negative.
		/// This order and threshold differ from LoadAttachments.
		/// </summary>
		public static bool Exist(int pResID, int pAccountID, int pContactID)
		{
			if (pResID > 0)
				return SBase.Utils.RowsExist("SdFileAttachments", "AttachmentID", " WHERE ReservationID=" + pResID.ToString());
            if (pContactID > 0)
                return SBase.Utils.RowsExist("SdFileAttachments", "AttachmentID", " WHERE ContactID=" + pContactID.ToString());
            return SBase.Utils.RowsExist("SdFileAttachments", "AttachmentID", " WHERE AccountID=" + pAccountID.ToString());
		}
	}
}
