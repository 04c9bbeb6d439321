/*
 * Stores a receipt that points at a row in SdTransactions, and reads it back joined with that
 * transaction. The constructors and initialise reset the id, transaction, user and comments and
 * take the venue from GarletorCache.ActiveVenue, so ActiveVenue must be set first. load fills the
 * receipt fields plus the reservation, account and amount from the transaction. Save inserts with
 * a new SdReceipts sequence id or updates by ReceiptID, and it writes the caller's user and the
 * active venue rather than the stored ones.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using SBase;

namespace BelraBex
{
    public class SdhReceipts
    {
        /// <summary>
        /// -1 means the receipt has not been saved yet; Save inserts whenever this is zero or
        /// below.
        /// </summary>
        private int mReceiptID = -1;
        private int mTransactionID = -1;
        private DateTime mDateCreated;
        private int mUserID = -1;
        private int mVenueID = -1;
        /// <summary>
        /// The reservation, account and amount are filled only by load from the joined transaction.
        /// No property here exposes them, and Save does not write them.
        /// </summary>
        private int mResID = -1;
        private int mAccID = -1;
        private string mComments = "";
        private decimal mAmount;

        /// <summary>
        /// The unique receipt ID in the system
        /// </summary>
        public int ReceiptID {
            get {
                return mReceiptID;
            }
            set {
                mReceiptID = value;
            }
        }
        /// <summary>
        /// Unique Transaction ID in the Transactions table
        /// </summary>
        public int TransactionID {
            get {
                return mTransactionID;
            }
            set {
                mTransactionID = value;
            }
        }
        /// <summary>
        /// The date the receipt was created
        /// </summary>
        public DateTime DateCreated {
            get {
                return mDateCreated;
            }
            set {
                mDateCreated = value;
            }
        }
        /// <summary>
        /// The Unique User ID
        /// </summary>
        public int UserID {
            get {
                return mUserID;
            }
            set {
                mUserID = value;
            }
        }
        /// <summary>
        /// The Venue ID
        /// </summary>
        public int VenueID {
            get {
                return mVenueID;
            }
            set {
                mVenueID = value;
            }
        }
        /// <summary>
        /// Comments
        /// </summary>
        public string Comments {
            get {
                return mComments;
            }
            set {
                mComments = value;
            }
        }

        /// <summary>
        /// Contructor
        /// </summary>
        public SdhReceipts()
        {
            // This behaves like the id constructor called with -1, so the receipt starts out
            // unsaved.
            initialise(-1);
        }
        /// <summary>
        /// Constructor - creates a unique Receipt based off the Receipt ID
        /// </summary>
        /// <param name="pReceiptID">Unique Receipt ID in the system</param>
        public SdhReceipts(int pReceiptID)
        {
            initialise(pReceiptID);
        }

        /// <summary>
        /// initialises the receipt
        /// </summary>
        /// <param name="pReceiptID">The receipt to initialise for</param>
        public void initialise(int pReceiptID)
        {
            // The id is set without reading the database, so load has to be called to fill the
            // rest from a stored receipt.
            mReceiptID = pReceiptID;
            mTransactionID = -1;
            // DateCreated defaults to the local time at construction, and Save writes this value
            // unless it is changed.
            mDateCreated = DateTime.Now;
            mUserID = -1;
            // Requires GarletorCache.ActiveVenue to be set before any receipt is constructed.
            mVenueID = GarletorCache.ActiveVenue.VenueID;
            mComments = "";
        }

        /// <summary>
        /// Loads the receipt and its transaction details
        /// </summary>
        public void load(int pReceiptID)
        {
            SqlDataReader objReader;
            SqlConnection oConn = Utils.newConnection();

            try
            {
                String sQry = "SELECT SdReceipts.TransactionID,SdReceipts.DateCreated,SdReceipts.UserID,SdReceipts.VenueID,SdReceipts.Comments,SdTransactions.ReservationID,SdTransactions.AccountID,SdTransactions.Amount FROM SdReceipts INNER JOIN SdTransactions ON SdReceipts.TransactionID=SdTransactions.TransactionID WHERE ReceiptID=" + pReceiptID.ToString(); 
                oConn.Open();

                SqlCommand oCom = new SqlCommand(sQry, oConn);
                objReader = oCom.ExecuteReader();
                // If several rows come back, the last one wins. With no row, every field keeps its
                // earlier value and mReceiptID is left unchanged.
                while (objReader.Read())
                {
                    mReceiptID = pReceiptID;
                    mTransactionID = Utils.SQLGetId(objReader, 0);
                    mDateCreated = objReader.GetDateTime(1);
                    mUserID = Utils.SQLGetId(objReader, 2);
                    mVenueID = Utils.SQLGetId(objReader, 3);
                    mComments = objReader.IsDBNull(4) ? "" : objReader.GetString(4);
                    mResID = Utils.SQLGetId(objReader, 5);
                    mAccID = Utils.SQLGetId(objReader, 6);
                    // A null amount is read as 0.
                    mAmount = objReader.IsDBNull(7) ? 0 : objReader.GetDecimal(7);

                }
                objReader.Close();
                oConn.Close();
            }
            catch (Exception ex)
            {
                // The switch closes the connection only when it is Open, then wraps and rethrows
                // the error.
                switch (oConn.State)
                {
                    case ConnectionState.Open:
                        oConn.Close();
                        break;
                }
                throw (new Exception("Could not load AR Transactions", ex));
            }
        }


        /// <summary>
        /// Generates a new receipt id if required and then saves the receipt to the system
        /// </summary>
        public void Save(int pActiveUserID)
        {
            string sQry;
            int iNewID = -1;
            SqlConnection oConn = Utils.newConnection();

            // A receipt without a positive transaction id returns without running any query or
            // raising an error.
            if(mTransactionID<=0){return;}
            
            // add is differant from update
            try
            {
                // A positive id updates the row. Zero or below inserts under a fresh id; for
                // example, a new receipt (-1) gets the next SdReceipts sequence value.
                if (mReceiptID > 0)
                {
                    // update version
                    sQry = "UPDATE SdReceipts SET " +
                            "TransactionID=" + Utils.SQLSetIdStr(mTransactionID) + "," +
                            "DateCreated=@DateCreated," +
                            "UserID=" + Utils.SQLSetIdStr(pActiveUserID) + "," +
                            "VenueID=" + Utils.SQLSetIdStr(GarletorCache.ActiveVenue.VenueID) + "," +
                            "Comments=" + Utils.SQLString(mComments, true) +
                            " WHERE  ReceiptID=" + mReceiptID.ToString();
                }
                else
                {
                    // get the next id
                    iNewID = GarletorSequence.GetNextValue("SdReceipts");

                    // UserID comes from the pActiveUserID argument and VenueID from
                    // GarletorCache.ActiveVenue, not from mUserID or mVenueID. Comments are built
                    // into the SQL text through Utils.SQLString.
                    sQry = "INSERT INTO SdReceipts " +
                            "(ReceiptID,TransactionID,DateCreated,UserID,VenueID,Comments) VALUES (" +
                            Utils.SQLSetIdStr(iNewID) + "," +
                            Utils.SQLSetIdStr(mTransactionID) + "," +
                            "@DateCreated," +
                            Utils.SQLSetIdStr(pActiveUserID) + "," +
                            Utils.SQLSetIdStr(GarletorCache.ActiveVenue.VenueID) + "," +
                            Utils.SQLString(mComments, true) + ")";
                }

                oConn.Open();

                SqlCommand oCom = new SqlCommand(sQry, oConn);
                // DateCreated is the only parameter, and it is explicitly typed as SQL DateTime.
                oCom.Parameters.Add("@DateCreated", System.Data.SqlDbType.DateTime).Value = mDateCreated;
                // execute the non query
                oCom.ExecuteNonQuery();
                // The new id is stored only after the insert has run, so a failed insert leaves
                // the receipt with its earlier id.
                if (mReceiptID <= 0)
                {
                    mReceiptID = iNewID;
                }

                // close the connection
                oConn.Close();
            }
            catch (Exception ex)
            {
                // On failure, only an opened connection is closed, and the error is wrapped with
                // the same message that load uses.
                switch (oConn.State)
                {
                    case ConnectionState.Open:
                        oConn.Close();
                        break;
                }
                throw (new Exception("Could not load AR Transactions", ex));
            }

        }
    }
}
