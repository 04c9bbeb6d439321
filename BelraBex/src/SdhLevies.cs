/*
 * Reads and writes levy definitions in SdlLevies, the links from rate names to levies in
 * SxRateNameLevy and from levies to taxes in SxLevyTax. It also answers name, description and
 * amount-type lookups from the levy list held in SdlCache.Levies. LoadAll builds that list, and
 * Save writes one levy and then refreshes the cache through LoadAll, so the lookups and GetLevies
 * see saved changes. GetLevies reads a rate name's links and fills each one from the cache and
 * from SdhTaxes, while PutLevies and PutTaxes replace a whole set of links by deleting and
 * reinserting. Each database method opens its own connection and wraps errors from its try block
 * in a new exception that keeps the original as the inner exception.
 */
using SBase;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace BelraBex
{
    public class SdhLevies
    {
        public SdhLevies()
        {
        }

        /// <summary>
        /// Returns every levy row in LevyID order, whatever its venue or active flag, as a new
        /// list; an empty table gives an empty list, not null. TransExist holds one transaction ID
        /// referencing the levy, or NULL when there is none, so mTransExist is true only when some
        /// SdTransactions row uses the levy with a positive ID.
        /// </summary>
        public static System.Collections.Generic.List<Structs.LevyInfo> LoadAll()
        {
            System.Collections.Generic.List<Structs.LevyInfo> levyInfo = new System.Collections.Generic.List<Structs.LevyInfo>();
            byte type;
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            try
            {
                // The NOLOCK hint lets the existence check read SdTransactions without waiting on
                // its locks.
                string selectLevyText = "SELECT  LevyID,VenueID,Name,Description,Amount,AmountType,AccomOnly,IsActive,(SELECT TOP 1 SdTransactions.TransactionID FROM SdTransactions WITH (NOLOCK) WHERE SdTransactions.LevyID=SdlLevies.LevyID) AS TransExist FROM SdlLevies ORDER BY LevyID";

                SqlCommand cmd = new SqlCommand(selectLevyText, conn);
                conn.Open();
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    Structs.LevyInfo l = new Structs.LevyInfo();
                    l.mLevyID = reader.GetInt32(0);
                    l.mVenueID = reader.GetInt32(1);
                    // Name is read with no null check, so a NULL Name makes GetString throw and
                    // the whole load fails.
                    l.mName = reader.GetString(2).Trim();
                    // A NULL Description becomes "", so callers never get null here.
                    l.mDescription = (reader.IsDBNull(3) ? "" : reader.GetString(3).Trim());
                    // GetDouble needs Amount to come back as a float column; any other SQL type
                    // makes it throw.
                    l.mAmount = reader.GetDouble(4);
                    // AmountType is read as a single byte and cast to the enum without a check, so
                    // an unknown stored number yields an enum value with no name.
                    type = reader.GetByte(5);
                    l.mAmountType = (Enums.LevyAmountTypes)type;
                    l.mAccomOnly = reader.GetBoolean(6);
                    l.mIsActive = reader.GetBoolean(7);
                    l.mTransExist = (!reader.IsDBNull(8) && reader.GetInt32(8) > 0);
                    levyInfo.Add(l);

                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load all the Levies", ex);
            }
            return levyInfo;
        }

        /// <summary>
        /// Inserts the levy when mLevyID is zero or negative, otherwise updates the row with that
        /// ID. It returns true when the statement affected at least one row, so an update whose ID
        /// matches no row returns false rather than throwing.
        /// </summary>
        public static bool Save(Structs.LevyInfo pLevyInfo)
        {
            bool success = false;
            string insertUpdate;
            SqlConnection conn = Utils.newConnection();
            // A new levy takes the active venue, starts active and gets the next ID from
            // SdlSequence; these are set before the INSERT text is built, so the statement uses
            // them.
            if (pLevyInfo.mLevyID <= 0)
            {
                pLevyInfo.mVenueID = SdlCache.ActiveVenue.VenueID;
                pLevyInfo.mIsActive = true;
                pLevyInfo.mLevyID = SdlSequence.GetNextValue("SdlLevies");
                // Amount is written with the invariant culture, so the decimal separator is always a point.
                insertUpdate = "INSERT INTO SdlLevies (LevyID,VenueID,Name,Description,Amount,AmountType,AccomOnly,IsActive) VALUES (" + Utils.SQLSetIdStr(pLevyInfo.mLevyID) + "," + Utils.SQLSetIdStr(pLevyInfo.mVenueID) + "," + Utils.SQLString(pLevyInfo.mName, false) + "," + Utils.SQLString(pLevyInfo.mDescription, true) + "," + pLevyInfo.mAmount.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ((int)pLevyInfo.mAmountType).ToString() + "," + Utils.SQLBoolean(pLevyInfo.mAccomOnly) + "," + Utils.SQLBoolean(pLevyInfo.mIsActive) + ")";
            }
            else
            {
                // The update rewrites every column but LevyID from pLevyInfo, including VenueID
                // and IsActive, so the caller must pass the full current record.
                insertUpdate = "UPDATE SdlLevies SET  VenueID=" + Utils.SQLSetIdStr(pLevyInfo.mVenueID) + ",Name=" + Utils.SQLString(pLevyInfo.mName, false) + ",Description=" + Utils.SQLString(pLevyInfo.mDescription, true) + ",Amount=" + pLevyInfo.mAmount.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",AmountType=" + ((int)pLevyInfo.mAmountType).ToString() + ",AccomOnly=" + Utils.SQLBoolean(pLevyInfo.mAccomOnly) + ",IsActive=" + Utils.SQLBoolean(pLevyInfo.mIsActive) + " WHERE LevyID=" + pLevyInfo.mLevyID.ToString();
            }

            try
            {
                conn.Open();
                int res = new SqlCommand(insertUpdate, conn).ExecuteNonQuery();
                success = res > 0;
                conn.Close();
                // The reload runs inside the try, so a failure here is reported as a save failure
                // even though the write already happened.
                SdlCache.Levies = SdhLevies.LoadAll();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not save LevyID=" + pLevyInfo.mLevyID.ToString(), ex);
            }
            return success;
        }

        /// <summary>
        /// Returns the active levies linked to a rate name, each with its LevyRateType and tax
        /// list. It returns null, never an empty list, when pRateNameID is not positive or no
        /// active link exists.
        /// </summary>
        public static System.Collections.Generic.List<Structs.RateLevyInfo> GetLevies(int pRateNameID)
        {
            System.Collections.Generic.List<Structs.RateLevyInfo> levyArray = null;
            if (pRateNameID <= 0) return null;
            SqlConnection conn = Utils.newConnection();
            try
            {
                levyArray = new System.Collections.Generic.List<Structs.RateLevyInfo>();
                // Links to a levy whose IsActive is false stay in SxRateNameLevy but are filtered
                // out here.
                string selectString = "SELECT LevyID, LevyRateType FROM SxRateNameLevy WHERE RateNameID=" + pRateNameID.ToString() + " AND LevyID in (SELECT LevyID FROM SdlLevies WHERE IsActive=" + Utils.SQLBoolean(true) + ")";
                conn.Open();
                SqlCommand cmd = new SqlCommand(selectString, conn);
                SqlDataReader levReader = cmd.ExecuteReader();
                while (levReader.Read())
                {
                    // This LevyInfo holds only the ID until the cache loop below swaps in the full
                    // record.
                    Structs.LevyInfo lev = new Structs.LevyInfo();
                    lev.mLevyID = levReader.GetInt32(0);
                    Structs.RateLevyInfo rateLevyInfo = new Structs.RateLevyInfo();
                    rateLevyInfo.mLevyInfo = lev;
                    rateLevyInfo.mLevyRateType = levReader.GetInt32(1);
                    levyArray.Add(rateLevyInfo);
                }

                levReader.Close();

                // If SdlCache.Levies is null this whole step is skipped, so entries keep only
                // their ID and get no taxes.
                if (levyArray != null && SdlCache.Levies != null)
                {
                    for (int l = 0; l < levyArray.Count; l++)
                    {
                        // This is a linear search: with 3 links and 20 cached levies it makes up
                        // to 60 comparisons. A levy missing from the cache keeps only its ID but
                        // still gets its taxes below.
                        for (int i = 0; i < SdlCache.Levies.Count; i++)
                        {
                            if (SdlCache.Levies[i].mLevyID == levyArray[l].mLevyInfo.mLevyID)
                            {
                                Structs.RateLevyInfo rateLevyInfo = levyArray[l];
                                rateLevyInfo.mLevyInfo = SdlCache.Levies[i];
                                levyArray[l] = rateLevyInfo;
                                break;
                            }
                        }
                        Structs.RateLevyInfo rateLevyInfo2 = levyArray[l];
                        // Makes one SdhTaxes.GetLevyTaxInfos call per link.
                        rateLevyInfo2.mTaxes = SdhTaxes.GetLevyTaxInfos(levyArray[l].mLevyInfo.mLevyID);
                        levyArray[l] = rateLevyInfo2;
                    }
                }
                conn.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error getting the Levies used by RateNameID=" + pRateNameID.ToString(), ex);
            }
            if (levyArray.Count > 0)
            {
                return levyArray;
            }
            return null;
        }

        /// <summary>
        /// Replaces all levy links of a rate name by deleting every SxRateNameLevy row for it and
        /// then inserting one row per entry, each with a new LinkID from SdlSequence. A null or
        /// empty list just clears the links. It returns false for a non-positive rate name without
        /// touching the database. It also returns false if any insert writes no row, although later
        /// entries are still inserted.
        /// </summary>
        public static bool PutLevies(int pRateNameID, System.Collections.Generic.List<Structs.RateLevyInfo> pLevyInfos)
        {
            int linkID;
            bool success = true;
            SqlConnection conn = Utils.newConnection();
            if (pRateNameID <= 0) return false;
            try
            {
                conn.Open();
                // The delete and inserts are separate statements with no transaction, so an
                // exception partway leaves the links deleted and only the earlier entries
                // inserted.
                string delString = "DELETE FROM SxRateNameLevy WHERE RateNameID=" + pRateNameID.ToString();
                SqlCommand cmd = new SqlCommand(delString, conn);
                cmd.ExecuteNonQuery();
                if (pLevyInfos != null)
                {
                    for (int i = 0; i < pLevyInfos.Count; i++)
                    {
                        // Duplicate entries in pLevyInfos are not filtered here; each is sent as
                        // its own insert.
                        linkID = SdlSequence.GetNextValue("SxRateNameLevy");
                        string rateLevyString = "INSERT INTO SxRateNameLevy (LinkID, RateNameID, LevyID, LevyRateType) VALUES (@LinkID,@RateNameID,@LevyID,@LevyRateType)";
                        SqlCommand cmd2 = new SqlCommand(rateLevyString, conn);
                        cmd2.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkID;
                        cmd2.Parameters.Add("@RateNameID", SqlDbType.Int).Value = pRateNameID;
                        // Only the levy ID and LevyRateType of each entry are stored; the rest of
                        // mLevyInfo and mTaxes is not used.
                        cmd2.Parameters.Add("@LevyID", SqlDbType.Int).Value = pLevyInfos[i].mLevyInfo.mLevyID;
                        cmd2.Parameters.Add("@LevyRateType", SqlDbType.Int).Value = pLevyInfos[i].mLevyRateType;
                        if (cmd2.ExecuteNonQuery() < 1)
                        {
                            success = false;
                        }
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error updating Levies for RateName=" + pRateNameID.ToString(), ex);
            }

            return success;
        }

        /// <summary>
        /// Replaces the tax links of one levy in the same way PutLevies does: delete all, then
        /// insert one row per tax ID. A null list clears them. It returns false for a non-positive
        /// levy ID, or if any insert writes no row.
        /// </summary>
        public static bool PutTaxes(int pLevyID, System.Collections.Generic.List<int> pTaxIDs)
        {
            int linkID;
            bool success = true;
            SqlConnection conn = Utils.newConnection();
            if (pLevyID <= 0)
            {
                return false;
            }

            try
            {
                conn.Open();
                string delString = "DELETE FROM SxLevyTax WHERE LevyID=" + pLevyID.ToString();
                SqlCommand cmd = new SqlCommand(delString, conn);
                cmd.ExecuteNonQuery();
                if (pTaxIDs != null)
                {
                    for (int i = 0; i < pTaxIDs.Count; i++)
                    {
                        linkID = SdlSequence.GetNextValue("SxLevyTax");
                        // With no column list the three values fill SxLevyTax's columns in table
                        // order, so that order must be LinkID, LevyID, TaxID for the parameter
                        // names to mean what they say.
                        string levyTaxString = "INSERT INTO SxLevyTax VALUES (@LinkID,@LevyID,@TaxID)";
                        SqlCommand cmd2 = new SqlCommand(levyTaxString, conn);
                        cmd2.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkID;
                        cmd2.Parameters.Add("@LevyID", SqlDbType.Int).Value = pLevyID;
                        cmd2.Parameters.Add("@TaxID", SqlDbType.Int).Value = pTaxIDs[i];
                        if (cmd2.ExecuteNonQuery() < 1)
                        {
                            success = false;
                        }
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error updating Taxes for Levy=" + pLevyID.ToString(), ex);
            }

            return success;
        }

        /// <summary>
        /// Reads only the cache, never the database. It returns "" when the cache is null, the ID
        /// is not positive or no levy matches, which callers cannot tell apart from an empty
        /// description.
        /// </summary>
        public static string GetLevyDescription(int pLevyID)
        {
            if (SdlCache.Levies != null && pLevyID > 0)
            {

                foreach (Structs.LevyInfo al in SdlCache.Levies)
                {
                    if (pLevyID == al.mLevyID)
                    {
                        return al.mDescription;
                    }
                }

            }
            return "";
        }

        /// <summary>
        /// Cache-only lookup like GetLevyDescription; an unknown levy gives "".
        /// </summary>
        public static string GetLevyName(int pLevyID)
        {
            if (SdlCache.Levies != null && pLevyID > 0)
            {

                foreach (Structs.LevyInfo al in SdlCache.Levies)
                {
                    if (pLevyID == al.mLevyID)
                    {
                        return al.mName;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// An unknown levy, a non-positive ID or a null cache all give Percentage, so callers see a
        /// missing levy as a percentage levy.
        /// </summary>
        public static Enums.LevyAmountTypes GetLevyAmountType(int pLevyID)
        {
            if (SdlCache.Levies != null && pLevyID > 0)
            {

                foreach (Structs.LevyInfo al in SdlCache.Levies)
                {
                    if (pLevyID == al.mLevyID)
                    {
                        return al.mAmountType;
                    }
                }

            }
            return Enums.LevyAmountTypes.Percentage;
        }
    }
}
