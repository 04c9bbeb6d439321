/*
 * Loads, saves and looks up tax records, and the link tables that attach taxes to product types,
 * reservations and levies. Tax rows from GarletorTaxes become TaxInfo objects. Save writes one
 * back and then updates GarletorCache.Taxes, and most lookups scan that cache instead of the
 * database, so they find nothing until the cache has been filled. GetTaxPercentage starts from a
 * tax's base rate and applies a long-stay rule that switches to the rule percentage. Link rows are
 * replaced by deleting them and inserting new ones, read back as ID lists, and turned into TaxInfo
 * lists through the cache.
 */
using SBase;
using static BelraBex.Structs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// Holds only static methods and no fields; the state it shares with other code is
    /// GarletorCache.Taxes and GarletorCache.ExpenseTypes.
    /// </summary>
    public class SdhTaxes
    {
        /// <summary>
        /// Reads every tax row, ordered by TaxID, into one TaxInfo per row. On success it returns a
        /// list, which is empty when the table has no rows. On any failure it closes the connection
        /// and throws a wrapping exception, so callers never get a partial list.
        /// </summary>
        public static List<TaxInfo> LoadAll()
        {
            SqlDataReader mReader;
            SqlConnection SqlCon = Utils.newConnection();
            List<TaxInfo> taxes = null;
            TaxInfo info;

            //Get data
            try
            {
                taxes = new List<TaxInfo>();

                // The reader calls below read by column position, so any change to this column
                // list must be matched in the ordinals 0 to 11.
                string tSQL = "SELECT  TaxID,VenueID,Name,Description,RefNumber,Percentage,IsActive,RuleDays,RuleActive,RulePercentage,RuleRefNumber,RuleInclPackages" +
                                    " FROM GarletorTaxes " +
                                    " ORDER BY TaxID";

                SqlCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, SqlCon);

                mReader = cmd.ExecuteReader();

                while (mReader.Read())
                {
                    info = new TaxInfo();
                    info.mTaxID = mReader.GetInt32(0);
                    info.mVenueID = mReader.GetInt32(1);
                    info.mName = mReader.GetString(2).Trim();
                    // Only Description and RefNumber are checked for NULL and turned into empty
                    // strings. Any other NULL column makes its Get call throw, and the whole load
                    // fails.
                    info.mDescription = (mReader.IsDBNull(3) ? "" : mReader.GetString(3).Trim());
                    info.mTaxNumber = (mReader.IsDBNull(4) ? "" : mReader.GetString(4).Trim());
                    // GetDouble, GetInt32 and GetBoolean do no conversion, so the SQL column types
                    // must be float, int and bit exactly.
                    info.mPercentage = mReader.GetDouble(5);
                    info.mIsActive = mReader.GetBoolean(6);
                    info.mRuleDays = mReader.GetInt32(7);
                    info.mRuleActive = mReader.GetBoolean(8);
                    info.mRulePercentage = mReader.GetDouble(9);
                    info.mRuleRefNumber = mReader.GetInt32(10);
                    info.mRuleInclPackages = mReader.GetBoolean(11);

                    taxes.Add(info);
                }

                // The reader is closed before its connection.
                mReader.Close();
                SqlCon.Close();
            }
            catch (Exception e)
            {
                SqlCon.Close();
                throw new Exception("Could not load all the Taxes", e);
            }

            return taxes;
        }

        /// <summary>
        /// Chooses between insert and update from pTaxInfo.mTaxID, not from pTaxID. It returns true
        /// only when the statement affects exactly one row. After any statement that does not
        /// throw, the cache is brought in line with pTaxInfo, even if zero rows were affected.
        /// </summary>
        public static bool Save(int pTaxID, TaxInfo pTaxInfo)
        {
            bool b = false;

            string tSQL;

            SqlConnection SqlCon = Utils.newConnection();

            // A zero or negative ID marks a new tax. The method fills in the active venue, sets it
            // active and assigns the next sequence value on the caller's object, so after the call
            // mTaxID holds the new ID. For example, an mTaxID of 0 becomes the next value, say 7,
            // and that is also the ID put into the cache.
            if (pTaxInfo.mTaxID <= 0)
            {
                pTaxInfo.mVenueID = GarletorCache.ActiveVenue.VenueID;
                pTaxInfo.mIsActive = true;
                pTaxInfo.mTaxID = GarletorSequence.GetNextValue("GarletorTaxes");
                // Percentages are written with the invariant culture, so the SQL text always uses
                // a period as the decimal separator.
                tSQL = "INSERT INTO GarletorTaxes (TaxID,VenueID,Name,Description,RefNumber,Percentage,IsActive,RuleDays,RuleActive,RuleInclPackages,RulePercentage,RuleRefNumber)" +
                                    " VALUES (" + Utils.SQLSetIdStr(pTaxInfo.mTaxID) + "," + Utils.SQLSetIdStr(pTaxInfo.mVenueID) + "," + Utils.SQLString(pTaxInfo.mName, false) + "," + Utils.SQLString(pTaxInfo.mDescription) + "," + Utils.SQLString(pTaxInfo.mTaxNumber) + "," + pTaxInfo.mPercentage.ToString(CultureInfo.InvariantCulture) + "," + Utils.SQLBoolean(pTaxInfo.mIsActive) + "," + pTaxInfo.mRuleDays.ToString() + "," + Utils.SQLBoolean(pTaxInfo.mRuleActive) + "," + Utils.SQLBoolean(pTaxInfo.mRuleInclPackages) + "," + pTaxInfo.mRulePercentage.ToString(CultureInfo.InvariantCulture) + "," + pTaxInfo.mRuleRefNumber.ToString() + ")";
            }
            else
            {
                // Every column except TaxID is rewritten from the object, including VenueID and
                // IsActive, so a caller must pass a fully populated TaxInfo and not just the
                // changed fields.
                tSQL = "UPDATE GarletorTaxes SET " +
                        " VenueID=" + Utils.SQLSetIdStr(pTaxInfo.mVenueID) + "," +
                        " Name=" + Utils.SQLString(pTaxInfo.mName, false) + "," +
                        " Description=" + Utils.SQLString(pTaxInfo.mDescription) + "," +
                        " RefNumber=" + Utils.SQLString(pTaxInfo.mTaxNumber) + "," +
                        " Percentage=" + pTaxInfo.mPercentage.ToString(CultureInfo.InvariantCulture) + "," +
                        " IsActive=" + Utils.SQLBoolean(pTaxInfo.mIsActive) + "," +
                        " RuleDays=" + pTaxInfo.mRuleDays.ToString() + "," +
                        " RuleActive=" + Utils.SQLBoolean(pTaxInfo.mRuleActive) + "," +
                        " RuleInclPackages=" + Utils.SQLBoolean(pTaxInfo.mRuleInclPackages) + "," +
                        " RulePercentage=" + pTaxInfo.mRulePercentage.ToString(CultureInfo.InvariantCulture) + "," +
                        " RuleRefNumber=" + pTaxInfo.mRuleRefNumber.ToString() +
                        " WHERE TaxID=" + pTaxInfo.mTaxID.ToString();
            }


            try
            {
                SqlCon.Open();

                SqlCommand cmd = new SqlCommand(tSQL, SqlCon);
                b = (cmd.ExecuteNonQuery() == 1);
                SqlCon.Close();

                // Keeps the cache consistent with the saved row. A matching TaxID is replaced in
                // place; otherwise the tax is appended.
                bool bfound = false;
                for (int i = 0; i < GarletorCache.Taxes.Count; i++)
                {
                    if (GarletorCache.Taxes[i].mTaxID == pTaxInfo.mTaxID)
                    {
                        bfound = true;
                        GarletorCache.Taxes[i] = pTaxInfo;
                        break;
                    }
                }
                if (!bfound)
                {
                    GarletorCache.Taxes.Add(pTaxInfo);
                    // After an append the list is re-sorted by TaxID, so lookups that take the
                    // first match keep the same order LoadAll gives. ToList makes a new list and
                    // assigns it to the cache, so code holding the old list object does not see
                    // the new order.
                    GarletorCache.Taxes = GarletorCache.Taxes.OrderBy(T => T.mTaxID).ToList();
                }


            }
            catch (Exception e)
            {
                SqlCon.Close();
                throw new Exception("Could not save TaxID=" + pTaxInfo.mTaxID.ToString(), e);
            }

            return b;
        }

        /// <summary>
        /// Returns the rule day threshold of the cached tax only when that tax's rule is active. It
        /// returns 0 when the cache is null or empty, when the ID is not found, or when the rule is
        /// off. Unlike GetTaxInfo, it does not require the tax itself to be active.
        /// </summary>
        public static int GetRuleDays(int pTaxID)
        {
            int ret = 0;
            if (GarletorCache.Taxes != null && GarletorCache.Taxes.Count > 0)
            {
                for (int i = 0; i < GarletorCache.Taxes.Count; i++)
                {
                    if (GarletorCache.Taxes[i].mTaxID == pTaxID)
                    {
                        if (!GarletorCache.Taxes[i].mRuleActive)
                            break;
                        ret = GarletorCache.Taxes[i].mRuleDays;
                        break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Picks the first cached tax that is active and has a non-null name, in cache order. If
        /// none qualifies, including when the cache is null, it returns the literal "Vat".
        /// </summary>
        public static string GetDefaultTaxName()
        {
            string taxName = "Vat";
            if (GarletorCache.Taxes != null)
            {
                foreach (TaxInfo info in GarletorCache.Taxes)
                {
                    if (info.mIsActive && info.mName != null)
                    {
                        taxName = info.mName;
                        break;
                    }
                }
            }
            return taxName;
        }

        /// <summary>
        /// Uses the same selection test as GetDefaultTaxName, so the two describe the same tax. It
        /// returns -1 when no tax qualifies.
        /// </summary>
        public static int GetDefaultTaxID()
        {
            int id = -1;
            if (GarletorCache.Taxes != null)
            {
                foreach (TaxInfo info in GarletorCache.Taxes)
                {
                    if (info.mIsActive && info.mName != null)
                    {
                        id = info.mTaxID;
                        break;
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Matches only active taxes. For an inactive or unknown ID it returns a newly constructed
        /// TaxInfo, not null, so callers get that object's default field values instead of a
        /// failure.
        /// </summary>
        public static TaxInfo GetTaxInfo(int pTaxID)
        {
            TaxInfo taxInfo = new TaxInfo();

            if (GarletorCache.Taxes != null)
            {
                foreach (TaxInfo info in GarletorCache.Taxes)
                {
                    if (info.mIsActive && info.mTaxID == pTaxID)
                    {
                        taxInfo = info;
                        break;
                    }
                }
            }
            return taxInfo;
        }

        /// <summary>
        /// Passes -1 as the product, which fails the product check in the main overload, so the
        /// long-stay rule is skipped and the result is always the base percentage.
        /// </summary>
        public static decimal GetTaxPercentage(int pTaxID, int pRateNameID)
        {
            return GetTaxPercentage(pTaxID, -1, pRateNameID, DateTime.Now, DateTime.Now, false);
        }

        /// <summary>
        /// Only accommodation products get real stay dates and a force flag from the reservation.
        /// For other products both dates are now, which gives a stay of 0 whole days with the force
        /// flag false. The rule's day test then passes only when mRuleDays is negative.
        /// </summary>
        public static decimal GetTaxPercentage(int pTaxID, int pProductID, int pRateNameID, DateTime pDateEffective)
        {
            DateTime dateArrival = DateTime.Now;
            DateTime dateDeparture = DateTime.Now;
            bool forceLongStayRule = false;

            //If this is for an accommodation product theh get 
            //Arrival and Departure dates for this product
            if (pProductID > 0 && SdhProducts.IsAccommodation(pProductID))
            {
                SdhReservation.GetArrivalDepartureDate(pProductID, pDateEffective, out dateArrival, out dateDeparture);
                forceLongStayRule = SdhReservation.getForceLongStayRule(pProductID, pDateEffective);
            }

            return GetTaxPercentage(pTaxID, pProductID, pRateNameID, dateArrival, dateDeparture, forceLongStayRule);
        }

        /// <summary>
        /// Begins with the base percentage of the tax that GetTaxInfo returns, so an inactive or
        /// unknown tax falls back to that default object's percentage. The rule is considered only
        /// when it is active, a positive product ID is given and pNoLongStay is false.
        /// </summary>
        public static decimal GetTaxPercentage(int pTaxID, int pProductID, int pRateNameID, DateTime pDateArrival, DateTime pDateDeparture, bool pForceLongStayRule, bool pNoLongStay = false)
        {
            TaxInfo tInfo = GetTaxInfo(pTaxID);
            decimal percentage = (decimal)tInfo.mPercentage;

            if (tInfo.mRuleActive && pProductID > 0 && !pNoLongStay)
            {
                //Handle the rule 
                if (pForceLongStayRule || (pDateDeparture - pDateArrival).Days > tInfo.mRuleDays)
                {
                    //If this is for an accommodation product then override the tax percentage
                    if (SdhProducts.IsAccommodation(pProductID))
                    {
                        percentage = (decimal)tInfo.mRulePercentage;
                    }
                    //IF the product is not accommodaion and the product chosen will attract tax on the Non-Accomodation tax rule then apply Non-Accomodation tax rule
                    else if (tInfo.mRuleInclPackages && SdhProducts.IsNonAccommodation(pProductID) && SdhRateNames.IsPackage(pRateNameID))
                    {
                        percentage = (decimal)tInfo.mRulePercentage;
                    }
                }
            }

            return percentage;
        }

        /// <summary>
        /// Chooses which tax IDs apply and resolves them against the cache. For an accommodation
        /// type with a positive reservation ID, the reservation's own tax selection is preferred.
        /// Any other case, or a reservation with nothing stored, falls back to the product type's
        /// tax links.
        /// </summary>
        public static List<TaxInfo> GetTaxInfos(int pProductTypeID, int pReservationID)
        {
            List<int> taxIDs = null;

            if (pReservationID > 0 && SdhProducts.IsTypeAccommodation(pProductTypeID))
            {
                //First check if therese a conference then get the conference Taxes
                int confID = SdhReservation.GetConferenceID(pReservationID);
                // When the reservation belongs to a conference, the conference ID is used as the
                // key into SxReservationTax, so the conference's stored taxes override the
                // reservation's own.
                if (confID > 0)
                {
                    taxIDs = GetReservationTaxIDs(confID);
                }
                else
                {
                    taxIDs = GetReservationTaxIDs(pReservationID);
                }

            }

            // GetReservationTaxIDs gives null when no rows exist, so the fallback to product type
            // taxes mostly happens through the else branch. The Count check also covers an empty
            // list.
            if (taxIDs != null)
            {
                if (taxIDs.Count <= 0)
                    taxIDs = GetTaxIDs(pProductTypeID);
            }
            else
            {
                taxIDs = GetTaxIDs(pProductTypeID);
            }

            // Returns null when neither the reservation nor the product type has linked taxes,
            // which is different from the empty list GetTaxInfos can return.
            if (taxIDs == null)
                return null;

            return GetTaxInfos(taxIDs);
        }

        /// <summary>
        /// GetLevyTaxIDs returns an empty list for a levy with no links, so this gives an empty
        /// TaxInfo list in that case. It gives null only for a non-positive levy ID or an uncached
        /// tax list.
        /// </summary>
        public static List<TaxInfo> GetLevyTaxInfos(int pLevyID)
        {
            List<int> taxIDs = GetLevyTaxIDs(pLevyID);
            if (taxIDs == null)
                return null;
            return GetTaxInfos(taxIDs);
        }

        /// <summary>
        /// Resolves IDs in the order given, one cache scan per ID. IDs missing from the cache are
        /// skipped without error. Active state is not checked, so inactive taxes are included, and
        /// a repeated ID yields the same tax twice.
        /// </summary>
        private static List<TaxInfo> GetTaxInfos(List<int> taxIDs)
        {
            int i;
            List<TaxInfo> taxInfos = null;

            if (GarletorCache.Taxes == null) return null;
            if (taxIDs == null) return null;

            taxInfos = new List<TaxInfo>(taxIDs.Count);
            foreach (int taxId in taxIDs)
            {
                for (i = 0; i < GarletorCache.Taxes.Count; i++)
                {
                    if (GarletorCache.Taxes[i].mTaxID == taxId)
                    {
                        taxInfos.Add(GarletorCache.Taxes[i]);
                        break;
                    }
                }
            }
            return taxInfos;
        }


        //SxProductTypeTax
        //===============================================================================================
        //
        // List of the taxID belonging to this product type
        //
        //===============================================================================================
        public static List<int> GetTaxIDs(int productTypeID)
        {
            // Returns null both for a non-positive product type and for a type with no links, and
            // a list only when at least one row exists. With no ORDER BY, the row order is
            // whatever the server returns.
            List<int> taxIDs = null;

            if (productTypeID <= 0)
                return null;

            taxIDs = new List<int>();
            SqlConnection tSQLCon = Utils.newConnection();
            try
            {
                string tSQLWhere = "WHERE ProductTypeID=" + productTypeID.ToString();
                string tSQL = "SELECT TaxID FROM SxProductTypeTax " + tSQLWhere;

                tSQLCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, tSQLCon);
                SqlDataReader mReader = cmd.ExecuteReader();

                while (mReader.Read())
                {
                    taxIDs.Add(mReader.GetInt32(0));
                }
                mReader.Close();

                tSQLCon.Close();


            }
            catch (Exception e)
            {
                tSQLCon.Close();
                throw new Exception("Error getting the Taxes on a ProductTypeID=" + productTypeID.ToString(), e);
            }

            if (taxIDs.Count > 0)
                return taxIDs;

            return null;
        }


        //SxReservationTax
        //===============================================================================================
        //
        // True if there are taxid for this reservationID
        //
        //===============================================================================================
        public static bool ReservervationTaxIDsSelected(int pReservationID)
        {
            // True when at least one SxReservationTax row exists for the reservation.
            return Utils.CountRows("SxReservationTax", "WHERE ReservationID=" + pReservationID.ToString()) > 0;
        }


        //SxReservationTax
        //===============================================================================================
        //
        // List of the taxID belonging to this reservation
        //
        //===============================================================================================
        public static List<int> GetReservationTaxIDs(int pReservationID)
        {
            // Works like GetTaxIDs but keys on ReservationID. It returns null for a non-positive
            // ID and also when no rows are found.
            List<int> taxIDs = null;

            if (pReservationID <= 0)
                return null;

            taxIDs = new List<int>();

            SqlConnection tSQLCon = Utils.newConnection();
            try
            {
                string tSQLWhere = "WHERE ReservationID=" + pReservationID.ToString();
                string tSQL = "SELECT TaxID FROM SxReservationTax " + tSQLWhere;

                tSQLCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, tSQLCon);
                SqlDataReader mReader = cmd.ExecuteReader();

                while (mReader.Read())
                {
                    taxIDs.Add(mReader.GetInt32(0));
                }
                mReader.Close();

                tSQLCon.Close();


            }
            catch (Exception e)
            {
                tSQLCon.Close();
                throw new Exception("Error getting the Taxes on a RateNameID=" + pReservationID.ToString(), e);
            }

            if (taxIDs.Count > 0)
                return taxIDs;

            return null;
        }

        //SxLevyTax
        //===============================================================================================
        //
        // List of the taxID belonging to this LevyID
        //
        //===============================================================================================
        public static List<int> GetLevyTaxIDs(int pLevyID)
        {
            // Unlike GetTaxIDs and GetReservationTaxIDs, this returns an empty list when the levy
            // has no rows. It returns null only for a non-positive levy ID.
            List<int> stayIDs = null;

            if (pLevyID <= 0)
                return null;

            stayIDs = new List<int>();

            SqlConnection tSQLCon = Utils.newConnection();
            try
            {
                string tSQLWhere = "WHERE LevyID=" + pLevyID.ToString();
                string tSQL = "SELECT TaxID FROM SxLevyTax " + tSQLWhere;

                tSQLCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, tSQLCon);
                SqlDataReader mReader = cmd.ExecuteReader();

                while (mReader.Read())
                {
                    stayIDs.Add(mReader.GetInt32(0));
                }
                mReader.Close();

                tSQLCon.Close();

            }
            catch (Exception e)
            {
                tSQLCon.Close();
                throw new Exception("Error getting the Taxes used by LevyID=" + pLevyID.ToString(), e);
            }

            return stayIDs;
        }


        /// <summary>
        /// Replaces the product type's whole tax set by deleting all its links, then inserting one
        /// row per ID in pTaxIDs on the same open connection. A null or empty list leaves the type
        /// with no taxes. The result is false for a non-positive type, or when any insert affects
        /// no rows. Later inserts still run after such a failure.
        /// </summary>
        public static bool PutTaxes(int pProductTypeID, List<int> pTaxIDs)
        {
            if (pProductTypeID <= 0)
                return false;

            bool b = true;
            int i;

            SqlConnection tSQLCon = Utils.newConnection();
            try
            {
                string tSQLWhere = "WHERE ProductTypeID=" + pProductTypeID.ToString();
                string tSQL = "DELETE FROM SxProductTypeTax " + tSQLWhere;

                tSQLCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, tSQLCon);
                cmd.ExecuteNonQuery();

                if (pTaxIDs != null)
                {
                    for (i = 0; i < pTaxIDs.Count; i++)
                    {
                        // Each link row takes its own sequence value before it is inserted.
                        int linkId = GarletorSequence.GetNextValue("SxProductTypeTax");
                        // The INSERT has no column list, so the parameter order must match the
                        // table's column order: link ID, product type, then tax.
                        tSQL = "INSERT INTO SxProductTypeTax VALUES (@LinkID,@ProductTypeID,@TaxID)";

                        SqlCommand cmd2 = new SqlCommand(tSQL, tSQLCon);
                        cmd2.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkId;
                        cmd2.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = pProductTypeID;
                        cmd2.Parameters.Add("@TaxID", SqlDbType.Int).Value = pTaxIDs[i];

                        if (cmd2.ExecuteNonQuery() < 1)
                            b = false;
                    }
                }

                tSQLCon.Close();


            }
            catch (Exception e)
            {
                tSQLCon.Close();
                throw new Exception("Error updating Taxes for ProductTypeID=" + pProductTypeID.ToString(), e);
            }

            return b;
        }

        /// <summary>
        /// One query follows the chain product, then its product type, then one tax link for that
        /// type, then confirms that tax exists in GarletorTaxes. TOP 1 has no ORDER BY, so a type
        /// with several linked taxes can return any one of them. It returns -1 for a non-positive
        /// product ID or when the chain finds no row.
        /// </summary>
        public static int GetProductTypeTaxIDNumber(int pProductID)
        {
            if (pProductID <= 0)
                return -1;


            int taxIDNumber = -1;

            SqlConnection SqlCon = Utils.newConnection();
            try
            {
                string tSQL = "SELECT TaxID FROM GarletorTaxes WHERE TaxID = (SELECT TOP 1 TaxID" +
                              " FROM SxProductTypeTax WHERE ProductTypeID = (SELECT ProductTypeID FROM GarletorProducts WHERE ProductID = " + pProductID.ToString() + "))";

                SqlCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, SqlCon);
                SqlDataReader mReader = cmd.ExecuteReader();

                if (mReader.Read())
                    taxIDNumber = Utils.SQLGetId(mReader, 0);

                mReader.Close();

                SqlCon.Close();


            }
            catch (Exception e)
            {

                SqlCon.Close();
                throw new Exception("Error getting the Tax ID Number on a ProductTypeID=" + pProductID.ToString(), e);
            }

            return taxIDNumber;
        }


        /// <summary>
        /// Replaces a reservation's tax links with the same delete-then-insert steps as PutTaxes.
        /// It returns false for a non-positive reservation ID, or when any insert affects no rows.
        /// </summary>
        public static bool SaveReservationTaxes(int pReservationID, List<int> taxIDs)
        {
            bool b = true;
            int i;

            SqlConnection tSQLCon = Utils.newConnection();

            if (pReservationID <= 0)
                return false;

            try
            {
                string tSQLWhere = "WHERE ReservationID=" + pReservationID.ToString();
                string tSQL = "DELETE FROM SxReservationTax " + tSQLWhere;

                tSQLCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, tSQLCon);
                cmd.ExecuteNonQuery();

                if (taxIDs != null)
                {
                    for (i = 0; i < taxIDs.Count; i++)
                    {
                        int linkId = GarletorSequence.GetNextValue("SxReservationTax");
                        tSQL = "INSERT INTO SxReservationTax VALUES (@LinkID,@ReservationID,@TaxID)";

                        SqlCommand cmd2 = new SqlCommand(tSQL, tSQLCon);
                        cmd2.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkId;
                        cmd2.Parameters.Add("@ReservationID", SqlDbType.Int).Value = pReservationID;
                        cmd2.Parameters.Add("@TaxID", SqlDbType.Int).Value = taxIDs[i];

                        if (cmd2.ExecuteNonQuery() < 1)
                            b = false;
                    }
                }

                tSQLCon.Close();
            }
            catch (Exception e)
            {
                tSQLCon.Close();
                throw new Exception("Error updating Taxes for ReservationID=" + pReservationID.ToString(), e);
            }

            return b;
        }

        /// <summary>
        /// For a group, the same tax list is written to every reservation that
        /// GetOtherReservations(pResID, true) returns. pResID is saved only if it appears in that
        /// list, because no separate call is made for it. A failure on one reservation sets the
        /// result to false but does not stop the rest, and an empty list returns true.
        /// </summary>
        public static bool SaveReservationTaxes(int pResID, List<int> pTaxIDs, bool pIsGroup)
        {
            bool result = true;

            if (pIsGroup)
            {
                List<ResInfo> otherReservations = SdhGroupReservation.GetOtherReservations(pResID, true);
                foreach (ResInfo resInfo in otherReservations)
                {
                    if (!SaveReservationTaxes(resInfo.ResID, pTaxIDs))
                        result = false;
                }
            }
            else
            {
                result = SaveReservationTaxes(pResID, pTaxIDs);
            }

            return result;
        }

        /// <summary>
        /// Returns null when either cache is null or empty, when no expense type matches, or when
        /// the matching type is not taxable. It returns an empty list when the linked tax is
        /// inactive or not cached. Otherwise it returns a one-element list.
        /// </summary>
        public static List<TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID)
        {
            List<TaxInfo> tInfos = new List<TaxInfo>();

            if (GarletorCache.Taxes == null || GarletorCache.ExpenseTypes == null || GarletorCache.Taxes.Count <= 0 || GarletorCache.ExpenseTypes.Count <= 0)
                return null;

            GarletorExpenseType eInfo = null;
            foreach (GarletorExpenseType info in GarletorCache.ExpenseTypes)
            {
                // An expense type whose TaxID is zero or negative is skipped as if it did not
                // exist, so that case also ends with null.
                if (info.ExpenseTypeID == pExpenseTypeID && info.TaxID > 0)
                {
                    if (!info.IsTaxable)
                        return null;

                    eInfo = info;
                    break;
                }
            }

            if (eInfo == null)
                return null;

            foreach (TaxInfo info in GarletorCache.Taxes)
            {
                if (info.mIsActive && eInfo.TaxID == info.mTaxID)
                {
                    tInfos.Add(info);
                    break;
                }
            }

            return tInfos;
        }
        /// <summary>
        /// Get the Tax Class assigned to a ProductType
        /// </summary>
        private static int GetTaxID(int productTypeID)
        {
            // Returns the TaxID of one SxProductTypeTax row for the type, or -1 for a non-positive
            // type or no rows. As with GetProductTypeTaxIDNumber, TOP 1 without ORDER BY does not
            // fix which link is chosen.
            int taxID = -1;

            if (productTypeID <= 0)
                return taxID;
            SqlConnection tSQLCon = Utils.newConnection();
            try
            {
                string tSQL = "SELECT TOP 1 TaxID FROM SxProductTypeTax WHERE ProductTypeID=" + productTypeID.ToString();


                tSQLCon.Open();
                SqlCommand cmd = new SqlCommand(tSQL, tSQLCon);
                SqlDataReader mReader = cmd.ExecuteReader();

                if (mReader.Read())
                {
                    taxID = Utils.SQLGetId(mReader, 0);
                }
                mReader.Close();

                tSQLCon.Close();


            }
            catch (Exception e)
            {
                tSQLCon.Close();
                throw new Exception("Error getting the TaxID on a ProductTypeID=" + productTypeID.ToString(), e);
            }

            return taxID;
        }

        /// <summary>
        /// Maps the product to its type through SdhProducts, then reads the link table. Unlike
        /// GetProductTypeTaxIDNumber, it does not check that the tax still exists in GarletorTaxes.
        /// </summary>
        public static int GetProductTaxID(int pProductID)
        {
            return GetTaxID(SdhProducts.GetProductTypeID(pProductID));
        }
    }
}
