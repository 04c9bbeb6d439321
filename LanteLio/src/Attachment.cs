/*
 * Stores files against tickets in the Files table, with one Attachment object per row. load and
 * the private getFiles read the binary FileData with a separate query after the metadata. save
 * inserts a new row when FileID is not positive and otherwise updates the row with that ID, and
 * Delete removes one row by ID. The public getFiles overloads and getTicketFiles all lead into the
 * private getFiles, which counts matching rows first to size its result array. Each method opens
 * its own connection and, on failure, closes it, logs the exception and throws a wrapping one.
 */
using System;
using System.Data.OleDb;

namespace LanteLio
{
   [Serializable()]
    public class Attachment
    {
        private int mTicketID;
        /// <summary>
        /// -1 marks an object with no stored row; save treats any value of zero or below as a
        /// request to insert.
        /// </summary>
        private int mFileID = -1;
        private string mFileName = string.Empty;
        private byte[] mFileData;
        private DateTime mDateSaved = DateTime.MinValue;
                       
        public int FileID
        {
            get { return mFileID; }
            set { mFileID = value; }
        }

        public DateTime DateSaved
        {
            get { return mDateSaved; }
            set { mDateSaved = value; }
        }

        public byte[] FileData
        {
            get { return mFileData; }
            set { mFileData = value; }
        }

        public int TicketID
        {
            get { return mTicketID; }
            set { mTicketID = value; }
        }

        public string FileName
        {
            get { return mFileName; }
            set { mFileName = value; }
        }

        public Attachment()
        {
            initialise();
        }

        public void initialise()
        {
            mFileID = -1;
            mTicketID = -1;
            mFileName = string.Empty;
            mFileData = null;
            mDateSaved = DateTime.MinValue;
        }

        public bool load(int pFileID)
        { 
            OleDbDataReader dr ;
            OleDbConnection mDataConnection = DBCommands.newConnection();

            // Resetting first means that a rejected ID or a missing row leaves the object at its
            // defaults, with FileID still -1.
            initialise();

            if (pFileID <= 0)
                return false;
            try
            {
                mDataConnection.Open();

                //Treat Filedata Seperately
                string sql = "SELECT FileData FROM Files WHERE FileID=" + pFileID.ToString();

                // FileData is fetched on its own with ExecuteScalar before the reader opens on the
                // same connection. A FileID with no row gives null here.
                object data = new OleDbCommand(sql, mDataConnection).ExecuteScalar();
                sql="SELECT FileName,TicketID,DateSaved FROM Files WHERE FileID=" + pFileID.ToString();
                OleDbCommand Cmd = new OleDbCommand(sql, mDataConnection);
                dr = Cmd.ExecuteReader();
                // If no row matches, nothing is copied and the method still returns true, so
                // callers must check FileID to tell whether the file was found.
                if (dr.Read())
                {
                    mFileID = pFileID;
                    mFileName = DBCommands.SQLGetString(dr, 0);
                    mTicketID = DBCommands.SQLGetId(dr,1);
                    mDateSaved = dr.GetDateTime(2);                    

                    // Both null (no row) and DBNull (a NULL column) leave FileData null.
                    if ((data != DBNull.Value && data != null))
                    {
                        mFileData = (Byte[])data;
                    }
                    else
                    {
                        mFileData = null;
                    }
                }
                dr.Close();
                mDataConnection.Close();

            }
            catch (Exception ex)
            {
                mDataConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not load file", ex);
            }
            return true;
        }

        public bool save()
        {            
            OleDbConnection mDataConnection = DBCommands.newConnection();
            
            try
            {
                // Keeps only the text after the last backslash, so folder\report.pdf becomes
                // report.pdf. A name without a backslash is kept whole, because LastIndexOf
                // returns -1 and the substring starts at 0.
                if (mFileName!="")
                    mFileName = mFileName.Substring(mFileName.LastIndexOf("\\") + 1);
                
                if (mFileID <= 0)
                {
                    //Insert Record
                    mFileID = Sequence.getNextValue("Files");
                    // The new ID is already in mFileID, so a later save on this object updates
                    // this row instead of inserting another. The five parameters below follow
                    // column order because OleDb binds each ? by position.
                    string mValues = "INSERT INTO Files (FileID,FileName,TicketID,FileData,DateSaved) VALUES (?,?,?,?,?)";
                               
                    mDataConnection.Open();
                    OleDbCommand Cmd = new OleDbCommand(mValues, mDataConnection);
                    Cmd.Parameters.Add("FileID", OleDbType.Integer).Value = mFileID;
                    // An empty name or null data is written as database NULL, which keeps the row
                    // out of getTicketFiles.
                    Cmd.Parameters.Add("FileName", OleDbType.VarChar).Value = (mFileName != "") ? mFileName : (object)DBNull.Value;
                    Cmd.Parameters.Add("TicketID", OleDbType.VarChar).Value = mTicketID;
                    Cmd.Parameters.Add("FileData", OleDbType.VarBinary).Value = (mFileData != null) ? mFileData : (object)DBNull.Value;
                    Cmd.Parameters.Add("DateSaved", OleDbType.Date).Value = DateTime.Now;

                    Cmd.ExecuteNonQuery();
                    mDataConnection.Close();
                }
                else
                {
                    //Update Existing Record
                    mDataConnection.Open();
                    // Only FileID goes into the SQL text. The four ? are filled in SET-clause
                    // order below, and DateSaved is set to the current time on every update.
                    OleDbCommand Cmd = new OleDbCommand("Update Files SET FileName=?,TicketID=?,FileData=?,DateSaved=? WHERE FileID=" + mFileID.ToString(), mDataConnection);
                    Cmd.Parameters.Add("FileName", OleDbType.VarChar).Value = (mFileName != "") ? mFileName : (object)DBNull.Value;
                    Cmd.Parameters.Add("TicketID", OleDbType.VarChar).Value = mTicketID;
                    Cmd.Parameters.Add("FileData", OleDbType.VarBinary).Value = (mFileData != null) ? mFileData : (object)DBNull.Value;
                    Cmd.Parameters.Add("DateSaved", OleDbType.Date).Value = DateTime.Now;                    
                    Cmd.ExecuteNonQuery();
                    mDataConnection.Close();
                }
            }
            catch (Exception ex)
            {
                mDataConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not save file", ex);
            }
            // Returns true whenever no exception occurs; the affected row count is not checked.
            return true;
        }

        /// <summary>
        /// Returns true only when exactly one row is deleted. IDs of zero or below return false
        /// without running a query.
        /// </summary>
        public static bool Delete(int pAttachmentID)
        {
            bool retValue = false;
            OleDbConnection mDataConnection = DBCommands.newConnection();

            if (pAttachmentID <= 0)
                return false;
            try
            {
                String mSql = "DELETE FROM Files WHERE FileID = " + pAttachmentID.ToString();

                mDataConnection.Open();
                retValue = (new OleDbCommand(mSql, mDataConnection).ExecuteNonQuery()==1);                
                mDataConnection.Close();
            }
            catch (Exception ex)
            {
                mDataConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not delete Attachment", ex);
            }
            return retValue;
        }

        public static Attachment[] getTicketFiles(int pTicketID)
        {
            // Only files with both a name and data are listed for a ticket.
            return getFiles("WHERE FileName IS NOT NULL AND FileData IS NOT NULL AND TicketID=" + pTicketID.ToString());
        }

        public static Attachment[] getFiles(string filter)
        {
            // The date passed here is ignored, because hasDate is false and no parameter is bound.
            return getFiles(filter,DateTime.Today,false);
        }

        /// <summary>
        /// filter must contain one ? placeholder, which receives pDate; the same filter and date
        /// also go to countRows.
        /// </summary>
        public static Attachment[] getFiles(string filter, DateTime pDate)
        {
            return getFiles(filter, pDate,true);
        }
        /// <summary>
        /// filter is appended straight after "FROM Files ", so it must be empty or begin with
        /// WHERE. When the count is zero the method returns null, not an empty array.
        /// </summary>
        private static Attachment[] getFiles(string filter,DateTime pDate,bool hasDate)
        {
            int noOfRecords = 0;
            int noOfRecords2 = 0;
            String mSql;
            OleDbCommand Cmd;
            Attachment[] mRecords = null;
            OleDbConnection mDataConnection = DBCommands.newConnection();
            OleDbDataReader dr;
            try
            {
                mSql = "SELECT FileID,FileName,TicketID,DateSaved FROM Files ";
                mSql += filter;
                if (hasDate)
                    noOfRecords = DBCommands.countRows("Files", pDate, filter);
                else
                    noOfRecords = DBCommands.countRows("Files", filter);
                mSql += " ORDER BY FileName";

                if (noOfRecords > 0)
                {
                    mRecords = new Attachment[noOfRecords];
                    mDataConnection.Open();                    

                    Cmd = new OleDbCommand(mSql, mDataConnection);
                    if (hasDate)
                        Cmd.Parameters.Add("Date", OleDbType.Date).Value = pDate;
                       
                    dr = Cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        // The array was sized by the earlier count, so any rows beyond that count
                        // are skipped.
                        if (noOfRecords2 < mRecords.Length)
                        {
                            mRecords[noOfRecords2] = new Attachment();                            
                            mRecords[noOfRecords2].mFileID = DBCommands.SQLGetId(dr,0);
                            mRecords[noOfRecords2].mFileName = DBCommands.SQLGetString(dr,1);
                            mRecords[noOfRecords2].mTicketID = DBCommands.SQLGetId(dr,2);
                            mRecords[noOfRecords2].mDateSaved = dr.GetDateTime(3);
                            noOfRecords2++;
                        }
                    }
                    // The reader is closed before the per-file data queries, which run on the same
                    // connection.
                    dr.Close();
                    if (mRecords != null)
                    {
                        for (int i = 0; i < mRecords.Length; i++)
                        {
                            mSql = "SELECT FileData FROM Files WHERE FileID=" + mRecords[i].mFileID.ToString();
                            Cmd = new OleDbCommand(mSql, mDataConnection);
                            object data = Cmd.ExecuteScalar();
                            mRecords[i].mFileData = (data != DBNull.Value && data != null) ? (Byte[])data : null;
                        }
                    }
                    mDataConnection.Close();
                }
            }
            catch (Exception ex)
            {
                mDataConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not load Files", ex);
            }
            return mRecords;
        }
    }
}
