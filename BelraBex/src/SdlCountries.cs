/*
 * Reads countries from the shared countries table. Each SdlCountry fetches its divisions and
 * cities from the database when those lists are read while still empty. LoadAll builds the full
 * country list and derives HasDivisions from a count of matching SdlProvinces rows. getName looks
 * names up in SdlCache.Countries, and GetCode queries the Alpha2 or Alpha3 code for a single
 * country. The SdlDivisions and SdlCities constructors take an SdlCountry and use its ID and
 * HasDivisions to build their queries.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
	public class SdlCountry
	{
        public int ID
        {
            get { return mID; }
            set { mID = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public bool HasDivisions
        {
            get { return mHasDivs; }
            set { mHasDivs = value; }
        }

        /// <summary>
        /// Loads on demand: while the held list is empty, each read builds a new SdlDivisions,
        /// which skips the query and returns an empty list when HasDivisions is false. Assigning a
        /// non-empty list prevents the load.
        /// </summary>
        public List<SdlDivision> divisions 
        {
            get 
            {
                if (mDivisions.Count == 0)
                {
                    SdlDivisions divs = new SdlDivisions(this);
                    mDivisions = divs.mDivisions;
                }
                return mDivisions; 
            }
            set
            {
                mDivisions = value;
            }
        }

        /// <summary>
        /// Same on-demand pattern as divisions, loading every city whose CountryID matches this
        /// country regardless of province.
        /// </summary>
        public List<SdlCity> cities
        {
            get
            {
                if (mCities.Count == 0)
                {
                    SdlCities citis = new SdlCities(this);
                    mCities = citis.mCities;
                }
                return mCities;
            }
            set
            {
                mCities = value;
            }
        }

        public string ProvStateStr
        {
            get { return mProv; }
            set { mProv = value; }
        }

        public int Code
        {
            get { return mCode; }
            set { mCode = value; }
        }

        private List<SdlDivision> mDivisions = new List<SdlDivision>();
        private List<SdlCity> mCities = new List<SdlCity>();
        private int mID;
        private string mName;
        private int mCode;
        private string mProv;
        private bool mHasDivs;

        public SdlCountry(int ID, string Name, int Code, string Prov, bool HasDivs)
        {
            mID = ID;
            mName = Name;
            mCode = Code;
            mProv = Prov;
            mHasDivs = HasDivs;
        }

        public SdlCountry()
        {
            
        }
	}

    public class SdlCountries
    {
        public SdlCountries()
        {
        }

        /// <summary>
        /// Returns the empty string, not null, when the cache is missing, the ID is not positive,
        /// or no country matches.
        /// </summary>
        public static String getName(int pCountryID)
        {
            if (SdlCache.Countries != null && pCountryID > 0)
            {
                foreach (SdlCountry ctry in SdlCache.Countries)
                {
                    if (pCountryID == ctry.ID)
                    {
                        return ctry.Name;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// load all the Country objects from the database..
        /// </summary>
        /// <returns></returns>
        public static List<SdlCountry> LoadAll()
        {
            SqlDataReader reader;
            SqlConnection cn = Utils.newConnection();
            SdlCountry country;
            List<SdlCountry> tempCountries = new List<SdlCountry>();
            try
            {
                // The correlated subquery counts provinces per country. It is qualified with the
                // shared table name so that it refers to the outer row.
                SqlCommand cmd = new SqlCommand("SELECT CountryID,Name,CountryCode,"
                    + "(SELECT COUNT(P.ProvinceID) FROM SdlProvinces P WHERE P.CountryID=" + SdlCache.GetSharedTableName("SlCountries") + ".CountryID),"
                    + "ProvinceDisplayName FROM " + SdlCache.GetSharedTableName("SlCountries") + " ORDER BY Name", cn);
                cn.Open();
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    country = new SdlCountry();
                    country.ID = Utils.SQLGetId(reader, 0);
                    country.Name = reader.GetString(1);
                    if (reader.IsDBNull(2))
                    {
                        country.Code = 0;
                    }
                    else
                    {
                        // CountryCode is read with GetInt16, so the column must come back as a
                        // 16-bit integer; NULL gives 0.
                        country.Code = reader.GetInt16(2);
                    }
                    // A country has divisions only when at least one SdlProvinces row points at
                    // it. ProvStateStr stays null unless divisions exist and ProvinceDisplayName
                    // is set.
                    country.HasDivisions = !reader.IsDBNull(3) && (reader.GetInt32(3) > 0);
                    if (reader.IsDBNull(4) || !country.HasDivisions)
                    {
                        country.ProvStateStr = null;
                    }
                    else
                    {
                        country.ProvStateStr = reader.GetString(4);
                    }
                    tempCountries.Add(country);
                }
                reader.Close();
                cn.Close();
            }
            catch (Exception ex)
            {
                cn.Close();
                // The error is logged before being rethrown inside a wrapper, so callers still see
                // the failure.
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Error in Countries read", ex);
            }
            return tempCountries;
        }

        public enum AlphaCode
        {
            Alpha2 = 0
            , Alpha3 = 1
        }

        public static String GetCode(String pCountry, int pCountryID, AlphaCode pAlphaCode)
        {
            // A null or empty name returns empty even when pCountryID is positive, so callers must
            // pass a name in either case.
            if (String.IsNullOrEmpty(pCountry))
            {
                return string.Empty;
            }
            string retVal = string.Empty;
            string sql = "SELECT ";
            // The enum value picks the code column; any other value returns empty before the query
            // is completed.
            switch (pAlphaCode)
            {
                case AlphaCode.Alpha2:
                    sql += "Alpha2Code";
                    break;
                case AlphaCode.Alpha3:
                    sql += "Alpha3Code";
                    break;
                default:
                    return String.Empty;
            }
            try
            {
                // NOLOCK lets SQL Server read without waiting on row locks. A positive pCountryID
                // selects by ID; otherwise the lookup falls back to an exact name match.
                sql += " FROM " + SdlCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE";
                if (pCountryID > 0)
                {
                    sql += " CountryID=" + Utils.SQLSetIdStr(pCountryID);
                }
                else
                {
                    sql += " Name=" + Utils.SQLString(pCountry, true);
                }
                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Only the first row is read; no matching row leaves the empty string.
                            if (reader.Read())
                            {
                                retVal = Utils.SQLGetString(reader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed lookup looks the same as a missing
                // country: both return empty.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return retVal;
        }
    }
}
