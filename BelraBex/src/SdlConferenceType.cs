/*
 * Stores a named conference type for a venue in SdlConferenceTypes. Save inserts when
 * ConferenceTypeID is -1, drawing the key from SdlSequence and writing IsActive as true; otherwise
 * it updates VenueID, IsActive and Name for that key. After any command that does not throw, Save
 * calls LoadAll on a new SdlConferenceTypes. The static GetName reads one name by key.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
	#region "Class SdlConferenceType"
		public class SdlConferenceType
	{
		/// <summary>
		/// Has no initialiser, so it starts at 0. A new object saved without setting it to -1 runs
		/// UPDATE ... WHERE ConferenceTypeID =0 and returns false.
		/// </summary>
		private int     mConferenceTypeID;
        private int     mVenueID;
		private string  mName;
        private bool    mIsActive = true;


        #region "Public Properties"
			public int ConferenceTypeID
			{
				get { return mConferenceTypeID; }
				set { mConferenceTypeID = value; }
			}

            public int VenueID
            {
                get { return mVenueID; }
                set { mVenueID = value; }
            }

            public Boolean IsActive
            {
                get { return mIsActive; }
                set { mIsActive = value; }
            }
			
			public string Name
			{
				get { return mName; }
				// Values are trimmed on assignment, and assigning null throws.
				set { mName = value.Trim(); }
			}
		#endregion
	
		#region "Public Methods"
			public bool Save()
			{
				bool lSuccess = false;
                string ls;
				SqlConnection lCursor = Utils.newConnection(); 

                // Only exactly -1 triggers an insert.
                if (mConferenceTypeID == -1)
                {
                    this.mConferenceTypeID = SdlSequence.GetNextValue("SdlConferenceTypes");
                    ls = "INSERT INTO SdlConferenceTypes     " +
                         "(ConferenceTypeID,VenueID,IsActive,Name) " +
                         "VALUES (" + Utils.SQLSetIdStr(this.mConferenceTypeID) + "," +
                                      Utils.SQLSetIdStr(this.mVenueID) + "," +
                                      Utils.SQLBoolean(true) + "," +
     					              Tables.SQLString("SdlConferenceTypes", "Name", this.mName, false) + 
							         ")";
                }
                else
                {
                    ls = "UPDATE SdlConferenceTypes SET  VenueID=" + Utils.SQLSetIdStr(this.mVenueID) + "," +
												        "IsActive="+Utils.SQLBoolean(this.mIsActive) + "," + 
												        "Name="+Tables.SQLString("SdlConferenceTypes", "Name", this.mName, false)+
												        " WHERE ConferenceTypeID =" + mConferenceTypeID.ToString();
                }

				try
				{
					lCursor.Open();
					lSuccess = new SqlCommand(ls, lCursor).ExecuteNonQuery() > 0;
					lCursor.Close();
				}
				catch(Exception e)
				{
					lCursor.Close();
					throw new Exception(e.Message, e);
				}
                // Runs after every command that completes without an exception, even when no row
                // was affected.
                SdlConferenceTypes lConfTypes;
                lConfTypes = new SdlConferenceTypes();
                lConfTypes.LoadAll();
				return lSuccess;
			}

			/// <summary>
			/// Returns an empty string for a non-positive key, for a key with no row, and for a
			/// NULL name.
			/// </summary>
			public static string GetName(int pConfTypeID)
			{
				string lName = "";
				SqlDataReader dr;
				SqlConnection Conn = Utils.newConnection();
			
				if (pConfTypeID <= 0)
					return "";

				try
				{
					string ls = "SELECT Name " +
						"FROM SdlConferenceTypes " +
						"WHERE ConferenceTypeID=" + pConfTypeID.ToString();
					
					Conn.Open();
					SqlCommand cmd= new SqlCommand (ls, Conn);
					dr = cmd.ExecuteReader ();
		
					if (dr.Read())
					{
                        lName = (dr.IsDBNull(0) ? "" : dr.GetString(0));
					}

					dr.Close();
					Conn.Close();
				}
				catch(Exception e)
				{
					Conn.Close();
					throw new Exception("Could not get name",e);
				}
			
				return lName;
			}
		#endregion
	}
		
	#endregion
}
