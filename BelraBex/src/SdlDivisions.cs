/*
 * Loads a country's provinces from SdlProvinces into SdlDivision objects ordered by name, and lets
 * each division fetch its cities on first read. The SdlDivisions(SdlCountry) constructor runs the
 * query immediately and keeps the country it was given. The parameterless constructor starts with
 * an empty list for Add.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;


namespace BelraBex
{
	public class SdlDivision
	{
        /// <summary>
        /// While the list is empty, each read queries SdlCities by this division's CountryID and
        /// ID, so both must be set before the first read.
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
        private List<SdlCity> mCities = new List<SdlCity>();
        private int mID;
        private int mCountryID;
        private string mName;

		public SdlDivision()
		{
		}
	}

	public class SdlDivisions
	{
        public void Add(SdlDivision value)
        {
            mDivisions.Add(value);
        }

        /// <summary>
        /// associated Country
        /// </summary>
        public SdlCountry country
        {
            set { mCountry = value; }
            get { return mCountry; }
        }
		public List<SdlDivision> mDivisions;
        private SdlCountry mCountry;

		/// <summary>
		/// cntry must not be null, because its HasDivisions is read before the try block. When that
		/// is false, mDivisions is left empty and no query runs.
		/// </summary>
		public SdlDivisions(SdlCountry cntry)
		{
			// gets a list of divisions for a country
            SqlCommand cmd;
            SqlDataReader reader;
            SqlConnection cn = Utils.newConnection();
            mDivisions = new List<SdlDivision>();
            mCountry = cntry;
            if (!mCountry.HasDivisions)
            {
                return;
            }
			try
			{
				cmd = new SqlCommand("SELECT ProvinceID,Name,CountryID FROM SdlProvinces WHERE CountryID=" + mCountry.ID.ToString() + " ORDER BY Name", cn);
				cn.Open();
				reader = cmd.ExecuteReader();
                SdlDivision tempDivision;

				while (reader.Read())
				{
					tempDivision = new SdlDivision();
					tempDivision.ID = Utils.SQLGetId(reader, 0);
                    // A NULL name becomes an empty string, while the ID columns are read through
                    // Utils.SQLGetId.
                    if (reader.IsDBNull(1))
                    { tempDivision.Name = ""; }
                    else
                    { tempDivision.Name = reader.GetString(1); }
                    tempDivision.CountryID = (Utils.SQLGetId(reader,2));

					mDivisions.Add(tempDivision);
				}
				reader.Close();
                cmd.Connection.Close();
			}
			catch(Exception ex)
			{
				cn.Close();
                // The wrapping message names the country whose divisions failed to load.
                throw new Exception("Error loading divisions for Country " + mCountry.Name, ex);
			}
		}
        public SdlDivisions()
        {
            mDivisions = new List<SdlDivision>();
        }
        /// <summary>
        /// An index outside the list throws, as List.RemoveAt does.
        /// </summary>
        public void RemoveDivisionAt(int pIndex)
        {
            mDivisions.RemoveAt(pIndex);
        }
        public void ClearDivisions()
        {
            mDivisions.Clear();
        }


    }

}
