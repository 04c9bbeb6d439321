/*
 * Loads city rows from the SdlCities table into SdlCity objects and keeps them in the public
 * mCities list. The rows are filtered either by country alone or by country and province. Each
 * filtering constructor builds a SELECT and hands it to load, which replaces the list and fills it
 * row by row. The parameterless constructor leaves an empty list for callers to fill through Add.
 * SdlCountry and SdlDivision use these constructors to fill their own cities lists.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;


namespace BelraBex
{
    public class SdlCity
    {
        public int ID
        {
            set
            {
                mID = value;
            }
            get
            {
                return mID;
            }
        }
        public int mID;
        public String Name
        {
            set
            {
                mName = value;
            }
            get
            {
                return mName;
            }
        }
        public int ProvinceID
        {
            set
            {
                mProvinceID = value;
            }
            get
            {
                return mProvinceID;
            }
        }
        public int mProvinceID;
        public int CountryID
        {
            set
            {
                mCountryID = value;
            }
            get
            {
                return mCountryID;
            }
        }
        public int mCountryID;
        public string mName;
    }

    public class SdlCities
    {
        public void Add(SdlCity value)
        {
            mCities.Add(value);
        }

        public List<SdlCity> mCities = new List<SdlCity>();
        
        /// <summary>
        /// populate the list of cities this way...
        /// </summary>
		/// <param name="SQLstr"></param>
		private bool load(String SQLstr)
		{
			SqlCommand cmd;
			SqlDataReader reader;
			SqlConnection cn = Utils.newConnection();
			
			// A new list is assigned rather than the old one being cleared, so a list handed out
			// earlier through mCities keeps its old contents.
			mCities = new List<SdlCity>();
            try
            {
                cmd = new SqlCommand(SQLstr, cn);
                cn.Open();
                reader = cmd.ExecuteReader();
                SdlCity tempCity;

                // Column positions 0 to 3 follow the SELECT order CityID, Name, CountryID,
                // ProvinceID. A NULL name becomes an empty string, and a NULL country or province
                // becomes 0.
                while (reader.Read())
                {
                    tempCity = new SdlCity();
                    tempCity.ID = reader.GetInt32(0);
                    if (reader.IsDBNull(1))
                    { tempCity.Name = ""; }
                    else
                    { tempCity.Name = reader.GetString(1); }
                    if (reader.IsDBNull(2))
                    { tempCity.CountryID = 0; }
                    else
                    { tempCity.CountryID = reader.GetInt32(2); }
                    if (reader.IsDBNull(3))
                    { tempCity.ProvinceID = 0; }
                    else
                    { tempCity.ProvinceID = reader.GetInt32(3); }

                    mCities.Add(tempCity);
                }
                reader.Close();
                cmd.Connection.Close();
            }
            catch (Exception ex)
            {
                cn.Close();
                // Any failure, including a NULL CityID read with GetInt32, surfaces as this
                // wrapping exception, with the original as the inner exception.
                throw new Exception("Error reading cities", ex);
            }
			// This line is reached only on success, so the result is always true; failure is
			// reported by the exception instead.
			return true;
		}

		public SdlCities(SdlCountry cntry)
		{
            String temp = "SELECT CityID,Name,CountryID,ProvinceID FROM SdlCities WHERE CountryID=" + cntry.ID.ToString() + " ORDER BY Name";
            load(temp);
        }

        public SdlCities(SdlDivision prov)
        {
            // Both the country and the province must match, so a province's cities are limited to
            // rows carrying that province's own CountryID.
            String temp = "SELECT CityID,Name,CountryID,ProvinceID FROM SdlCities WHERE CountryID=" + prov.CountryID.ToString() + " AND ProvinceID=" + prov.ID.ToString() + " ORDER BY Name";
            load(temp);
        }

        public SdlCities()
        {

        }

        public void RemoveCityAt(int pIndex)
        {
            mCities.RemoveAt(pIndex);
        }
        public void ClearCities()
        {
            mCities.Clear();
        }
    }
}
