/*
 * Holds one tree node's fields and inserts new nodes into SdTreeNodes. appendNew fills the node
 * from its arguments, picks an image index from which IDs are set, takes a new node ID from the
 * sequence and looks up the parent node. Only when a parent is found does it call Append. Append
 * writes the node as a row, with the new ID used as both node ID and sequence.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;





using SBase;

namespace BelraBex {

	[Serializable()]
	public struct SdlTreeNode {
		#region Public Data

		public int mTreeNodeID;
		public int mVenueID;
		public string mName;
		public string mDescription;
		public int mParentNode;
		public int mChildNode;
		public bool mError;
		public int mSeq;
		public int mProductTypeID;
		public int mProductID;
		public int mPackageRateNameID;
		public short mImageIndex;
		public short mHoldImageIndex;
		public int mAppsNotAllowed;
		public char mPruneValue;

		#endregion

		#region Constructor

		/// <summary>
		/// New nodes start with parent, product type, product and rate name IDs of -1, indexes and
		/// counters at 0, and prune value '1'.
		/// </summary>
		public SdlTreeNode(int venueID) {
			mVenueID = venueID;
			mTreeNodeID = 0;
			mName = "";
			mDescription = "";
			mParentNode = -1;
			mChildNode = 0;
			mProductTypeID = -1;
			mProductID = -1;
			mPackageRateNameID = -1;
			mImageIndex = 0;
			mHoldImageIndex = 0;
			mAppsNotAllowed = 0;
			mError = false;
			mSeq = 0;
			mPruneValue = '1';
		}

		#endregion

		#region Internal Methods

		public bool appendNew(int treeID
			, int venueID
			, int productTypeID, int productID
			, Int32 packageRateNameID
			, string name, string descrip) {

			int newNodeID;
			bool isSuccessful = false;
			object sqlRes;
			String strSQL;

			SqlConnection cn = Utils.newConnection();

			mVenueID = venueID;
			mName = name.Trim();
			// A null description keeps the current value.
			if (descrip != null)
				mDescription = descrip.Trim();

			mParentNode = -1;

			mProductID = productID;
			mProductTypeID = productTypeID;
			mPackageRateNameID = packageRateNameID;

			// A rate name with no product type and no product gets image index 3, no product gets
			// 2, and a product gets 0. The same cases pick the parent query: both productless
			// cases attach to the tree's node with ParentNode -1, and a product attaches to the
			// first node of its product type that has no product.
			if (mPackageRateNameID > 0 && mProductTypeID <= 0 && mProductID <= 0) {
				mImageIndex = 3;
			} else if (mProductID <= 0) {
				mImageIndex = 2;
			} else {
				mImageIndex = 0;
			}

			try {
				cn.Open();

				// The ID is drawn before the parent lookup, so it is used up even when no parent
				// is found.
				newNodeID = SdlSequence.GetNextValue("SdTreeNodes");
				mTreeNodeID = newNodeID;

				// Get the parent node
				if (mPackageRateNameID > 0 && mProductTypeID <= 0 && mProductID <= 0)
					strSQL = "SELECT TOP 1 TreeNodeID FROM SdTreeNodes WHERE TreeNumber="
							   + treeID + " AND VenueID=" + venueID
							   + " AND ParentNode=-1";
				else if (mProductID <= 0) {
					strSQL = "SELECT TOP 1 TreeNodeID FROM SdTreeNodes WHERE TreeNumber="
							   + treeID + " AND VenueID=" + venueID
							   + " AND ParentNode=-1";
				} else {
					strSQL = "SELECT TOP 1 TreeNodeID FROM SdTreeNodes WHERE TreeNumber="
							   + treeID + " AND VenueID=" + venueID
							   + " AND ProductID IS NULL AND ProductTypeID=" + mProductTypeID;
				}

				sqlRes = new SqlCommand(strSQL, cn).ExecuteScalar();
				// With no parent the node is not written and the method returns false, leaving
				// mParentNode at -1.
				if (sqlRes == null || sqlRes == DBNull.Value) {
					mParentNode = -1;
				} else {
					mParentNode = (int)sqlRes;
					isSuccessful = Append(treeID, newNodeID, newNodeID);
				}

				cn.Close();
			}
			catch (System.Exception ex) {
				cn.Close();
				throw new Exception("Error appending to the TreeView("
						+ treeID + ") VenueID(" + venueID + ") Name(" + name + ")", ex);
			}

			return isSuccessful;
		}

		/// <summary>
		/// Writes the node's current fields under the given ID and sequence, with ID fields passed
		/// through Utils.SQLSetIdStr and the texts through Tables.SQLString. Returns true only when
		/// exactly one row is inserted; on failure the connection is closed and the error is
		/// rethrown wrapped.
		/// </summary>
		public bool Append(int treeID, int newNodeID, int newNodeSeq) {
			bool isSuccessful = false;
			string strSQL;

			SqlConnection cn = Utils.newConnection();

			mTreeNodeID = newNodeID;
			mSeq = newNodeSeq;

			// Add the item
			strSQL = "INSERT INTO SdTreeNodes (TreeNumber,TreeNodeID,VenueID,ParentNode,Sequence,ProductTypeID,"
					   + "ProductID,Package_RateNameID,ImageIndex,AppsNotAllowed,Name,Description) VALUES (" + treeID + ","
					   + mTreeNodeID + "," + mVenueID + "," + mParentNode
					   + "," + mSeq
					   + "," + Utils.SQLSetIdStr(mProductTypeID)
					   + "," + Utils.SQLSetIdStr(mProductID)
					   + "," + Utils.SQLSetIdStr(mPackageRateNameID)
					   + "," + mImageIndex
					   + "," + (short)mAppsNotAllowed
					   + "," + Tables.SQLString("SdTreeNodes", "Name", mName, false)
					   + "," + Tables.SQLString("SdTreeNodes", "Description", mDescription, true) + ")";
			try {
				cn.Open();

				isSuccessful = new SqlCommand(strSQL, cn).ExecuteNonQuery() == 1;
				cn.Close();
			}
			catch (Exception ex) {
				cn.Close();
				throw new Exception("Error saving TreeView("
						+ treeID + ") NodeID(" + newNodeID + ")", ex);
			}

			return isSuccessful;
		}

		#endregion
	}
}
