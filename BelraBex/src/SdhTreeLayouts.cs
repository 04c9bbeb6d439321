/*
 * Loads and saves one stored tree layout, a description plus a layout string, for a venue and
 * layout number in SdTreeLayouts. Load clears the fields, fills them from the first matching row
 * and reports whether a row was found. Save replaces the stored row: it deletes any row for that
 * venue and number, then inserts a new one under a fresh sequence ID only when the layout string
 * is non-empty.
 */
using System;
using System.Data.SqlClient;

using SBase;



namespace BelraBex {
	public class SdhTreeLayouts {
		public string Description {
			get { return mDescription; }
			set { mDescription = value; }
		}

		public string LayoutString {
			get { return mLayoutString; }
			set { mLayoutString = value; }
		}

		#region Instance Variables (1)

		private int mTreeLayoutID = -1;
		private string mDescription = "";
		private string mLayoutString = "";

		#endregion Instance Variables

		#region Constructors (2)

		public SdhTreeLayouts() {
			mTreeLayoutID = -1;
			mDescription = "";
			mLayoutString = "";
		}

		/// <summary>
		/// When no row matches, the fields keep their initialiser defaults.
		/// </summary>
		public SdhTreeLayouts(int pVenueID, int pLayoutNum) {
			Load(pVenueID, pLayoutNum);
		}

		#endregion Constructors

		#region Public Methods (2)

		public bool Load(int pVenueID, int pLayoutNum) {
			bool bDataFound = false;
			SqlDataReader dr;
			SqlConnection cn = Utils.newConnection();


			mTreeLayoutID = -1;
			mDescription = "";
			mLayoutString = "";

			try {
				SqlCommand cmd = new SqlCommand
					(
					"SELECT TOP 1 TreeLayoutID,Description,LayoutStr FROM SdTreeLayouts WHERE "
					+ "VenueID=" + pVenueID + " AND LayoutNum=" + pLayoutNum
					, cn);
				cn.Open();

				dr = cmd.ExecuteReader();

				if (dr.Read()) {
					bDataFound = true;

					mTreeLayoutID = dr.GetInt32(0);
					// Null columns become empty strings, and non-null values are trimmed.
					if (dr.IsDBNull(1)) {
						mDescription = "";
					} else {
						mDescription = dr.GetString(1).Trim();
					}

					if (dr.IsDBNull(2)) {
						mLayoutString = "";
					} else {
						mLayoutString = dr.GetString(2).Trim();
					}
				}

				dr.Close();
				cn.Close();
			}
			catch (Exception ex) {
				cn.Close();
				throw new Exception
					("Error loading TreeLayout(" + pLayoutNum + ") for VenueID(" + pVenueID + ")"
					, ex);
			}

			return bDataFound;
		}

		public bool Save(int pVenueID, int pLayoutNum) {
			bool isFound = false;
			string strSQL;
			SqlConnection cn = Utils.newConnection();


			strSQL =
					  "DELETE FROM SdTreeLayouts WHERE LayoutNum=" + pLayoutNum
					  + " AND VenueID=" + pVenueID;
			// An error during the delete is caught and ignored, so the method still goes on to the
			// insert.
			try {
				cn.Open();
				new SqlCommand(strSQL, cn).ExecuteNonQuery();
				cn.Close();
			}
			catch {
				cn.Close();
			}

			// An empty layout string leaves no row and still returns true, so saving an empty
			// layout clears the stored one.
			if (mLayoutString.Length <= 0) {
				return true;
			}

			// Each save takes a new ID from the sequence rather than reusing the previous one.
			mTreeLayoutID = SdlSequence.GetNextValue("SdTreeLayouts");

			strSQL =
				"INSERT INTO SdTreeLayouts (TreeLayoutID,VenueID,LayoutNum,Description,LayoutStr) VALUES ("
				+ mTreeLayoutID + ","
				+ Utils.SQLSetIdStr(pVenueID) + ","
				+ pLayoutNum + ","
				+ Tables.SQLString("SdTreeLayouts", "Description", mDescription, true)
				+ ","
				+ Tables.SQLString("SdTreeLayouts", "LayoutStr", mLayoutString, true) + ")";
			try {
				cn.Open();
				// Returns true only when exactly one row was inserted.
				isFound = new SqlCommand(strSQL, cn).ExecuteNonQuery() == 1;
				cn.Close();
			}
			catch (Exception ex) {
				cn.Close();
				throw new Exception
						("Error saving TreeLayout(" + pLayoutNum
						+ ") for VenueID(" + pVenueID + ")"
						, ex);
			}

			return isFound;
		}

		#endregion
	}
}
