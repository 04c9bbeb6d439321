/*
 * Holds a credit note row from SdCreditNotes, and saves a credit note against an invoice together
 * with its credited transactions. loadCreditNotes runs a query with a caller-supplied WHERE
 * clause, copies each row into this object's own fields and adds a shallow copy to the returned
 * list, so this object ends up holding the last row read. Save fills the fields from its
 * arguments, falling back to the active user and active venue. It then writes an INSERT or UPDATE
 * with DateCreated as a parameter, and only when a row was written calls
 * SaveCreditNoteTransactions for each transaction id in pTrans.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    #region "Class SdhCreditNote"

        public class SdhCreditNote
        {
            #region "Public Properties"
                public int CreditNoteID
                {
                    get { return mCreditNoteID; }
                    set { mCreditNoteID = value; }
                }
                public int InvoiceID
                {
                    get { return mInvoiceID; }
                    set { mInvoiceID = value; }
                }
                
                public int UserID
                {
                    get { return mUserID; }
                    set { mUserID = value; }
                }
                public int VenueID
                {
                    get { return mVenueID; }
                    set { mVenueID = value; }
                }

                public DateTime DateCreated
                {
                    get { return mDateCreated; }
                    set { mDateCreated = value; }
                }

                public string  Comments
                {
                    get { return mComments; }
                    set { mComments = value; }
                }
        #endregion

            /// <summary>
            /// All ids start at -1 until set by initialise, a load or Save.
            /// </summary>
            private int mCreditNoteID=-1;
            private int mInvoiceID = -1;
            private int mUserID = -1; 
            private int mVenueID = -1;
            private DateTime mDateCreated;
            private string mComments = "";

            /// <summary>
            /// Loaded by Save only when a new credit note is being created.
            /// </summary>
            private SdhInvoice mInvoice;  // invoice being credited
            /// <summary>
            /// Save replaces this with a new Income transaction on every call; it is used to record
            /// each credited transaction.
            /// </summary>
            private SdhTransaction mTrans = null;

            public SdhCreditNote()
            {
                initialise(-1);
            }
            /// <summary>
            /// Only stores the key and resets the other fields; it does not read the database. Call
            /// load to fill them.
            /// </summary>
            public SdhCreditNote(int pCreditNoteID)
            {
                initialise(pCreditNoteID);
            }

            /// <summary>
            /// DateCreated becomes the current time. Save later writes that value, so it records
            /// when this object was set up.
            /// </summary>
            public void initialise(int pCreditNoteID)
            {
                mCreditNoteID = pCreditNoteID;
                mInvoiceID = -1;
                mUserID = -1;
                mVenueID = -1;
                mDateCreated = DateTime.Now;
                mComments = "";
            }

            /// <summary>
            /// Returns nothing. The list from loadCreditNotes is discarded, and this object keeps
            /// the fields of the last matching row; with no match, the fields keep their earlier
            /// values.
            /// </summary>
            public void load(int pCreditNoteID)
            {
                string lsWhere;

                lsWhere = " WHERE CreditNoteID=" + pCreditNoteID.ToString();

                loadCreditNotes(lsWhere);
            }

            /// <summary>
            /// pWhereString is appended straight after the table name and must supply its own WHERE
            /// keyword. Null or empty returns an empty list without opening a connection.
            /// </summary>
            public List<SdhCreditNote> loadCreditNotes(string pWhereString)
            {
                SqlDataReader dr;
                SqlConnection lCursor = Utils.newConnection();
                SdhCreditNote lCreditNote;

                List<SdhCreditNote> lCreditNotes = new List<SdhCreditNote>();

                if (string.IsNullOrEmpty(pWhereString)) return lCreditNotes;
                try
                {
                    // Columns are read by ordinal, so this SELECT order must match indexes 0 to 5
                    // below.
                    string ls = "SELECT CreditNoteID,InvoiceID,DateCreated,UserID,VenueID,Comments " +
                                "FROM SdCreditNotes " + pWhereString;

                    lCursor.Open();
                    SqlCommand cmd = new SqlCommand(ls, lCursor);
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        mCreditNoteID = Utils.SQLGetId(dr, 0);
                        mInvoiceID = Utils.SQLGetId(dr, 1);
                        mDateCreated = dr.GetDateTime(2);
                        mUserID = Utils.SQLGetId(dr, 3);
                        mVenueID = Utils.SQLGetId(dr, 4);
                        // A NULL comment is read as an empty string, so Comments is never null
                        // after a load.
                        mComments = (dr.IsDBNull(5))? "" : dr.GetString(5);
                        
                        lCreditNote = new SdhCreditNote();
                        // MemberwiseClone makes a shallow copy of this object's current fields,
                        // including the mInvoice and mTrans references, which the copy shares with
                        // this object.
                        lCreditNote = (SdhCreditNote)this.MemberwiseClone();   // loadTransaction into this. then save lTransaction to the list

                        lCreditNotes.Add(lCreditNote);
                    }

                    dr.Close();
                    lCursor.Close();
                }
                catch (Exception e)
                {
                    lCursor.Close();
                    throw new Exception("Could not load AR Transactions", e);
                }

                return lCreditNotes;
            }


            /// <summary>
            /// Returns without writing when pTrans is empty or pInvoiceID is zero or less. Existing
            /// credit notes are updated when pCreditNoteID is positive; otherwise a new one is
            /// inserted.
            /// </summary>
            public void Save(int pCreditNoteID, int pInvoiceID, DateTime pDate, int pUserID, int pVenueID, string pComments, List<int> pTrans, int pActiveUserID)
            {
                mTrans = new SdhTransaction(Enums.TransactionTypes.Income);

                string ls;
                SqlConnection lCursor = Utils.newConnection();
                if (pTrans.Count <= 0) return;
                if (pInvoiceID <= 0) return;

                mInvoiceID = pInvoiceID;
                mComments = pComments;
                // Fallback example: pUserID 0 with pActiveUserID 7 stores user 7 in mUserID.
                if (pUserID <= 0) mUserID = pActiveUserID;
                else mUserID = pUserID;

                if (pVenueID <= 0) mVenueID = SdlCache.ActiveVenue.VenueID;
                else mVenueID = pVenueID;

                // The invoice is loaded only for a new credit note; updates skip this step.
                if (pCreditNoteID <= 0)
                {
                    mInvoice= new SdhInvoice();
                    mInvoice.Load(pInvoiceID);    // DEAL WITH THE CURRENT INVOICE
                }

                try
                {
                    //create new Transacrtion Header
                    if (pCreditNoteID > 0)
                    {
                        mCreditNoteID = pCreditNoteID;
                        ls = "UPDATE SdCreditNotes SET InvoiceID=" + Utils.SQLSetIdStr(pInvoiceID) + "," +
                                                "DateCreated=@DateCreated," +
                                                "UserID=" + Utils.SQLSetIdStr(pUserID) + "," +
                                                "VenueID=" + Utils.SQLSetIdStr(pVenueID) + "," +
                                                "Comments=" + Utils.SQLString(pComments, true) +
                             " WHERE  CreditNoteID=" + pCreditNoteID.ToString();
                    }
                    else
                    {
                        // The new key comes from SdlSequence before the INSERT runs, and stays in
                        // mCreditNoteID even if the INSERT throws.
                        mCreditNoteID = SdlSequence.GetNextValue("SdReceipts");
                        ls = "INSERT INTO SdCreditNotes (CreditNoteID,InvoiceID,DateCreated,UserID,VenueID,Comments) " +
                           "VALUES (" + Utils.SQLSetIdStr(mCreditNoteID) + "," +
                           Utils.SQLSetIdStr(mInvoiceID) + "," +
                           "@DateCreated," +
                           Utils.SQLSetIdStr(mUserID) + "," +
                           Utils.SQLSetIdStr(mVenueID) + "," +
                           Utils.SQLString(mComments, true) +
                           ")";
                    }

                    lCursor.Open();
                    SqlCommand cmd = new SqlCommand(ls, lCursor);
                    // The date is bound as a parameter from mDateCreated, set by initialise, a
                    // load or the property.
                    cmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.DateTime).Value = mDateCreated;
                    int lSaved = cmd.ExecuteNonQuery();
                    lCursor.Close();
                    // The per-transaction saves run only when the header statement affected a row,
                    // and they run after the connection has been closed.
                    if (lSaved > 0)
                    {
                        // update Transactions in Invoice as being CREDITED.
                        for (int lt = 0; lt < pTrans.Count; lt++)
                        {
                            // Each id in pTrans is recorded against this credit note's key, in
                            // list order.
                            mTrans.SaveCreditNoteTransactions(mCreditNoteID, pTrans[lt], pActiveUserID);
                        }
                    }
                }
                catch (Exception e)
                {
                    lCursor.Close();
                    throw new Exception("Could not load AR Transactions", e);
                }
            }
        }
	#endregion
}
