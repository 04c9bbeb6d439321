/*
 * Keeps one process-wide list of conference types, loaded from SdlConferenceTypes in name order
 * the first time an instance is created while the list is null. Every instance reads and writes
 * the same static field through ConferenceTypes, and LoadAll can be called again to reload it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlConferenceTypes
    {
        #region Global Variables
        /// <summary>
        /// Null until loaded, and it stays null when the table is empty.
        /// </summary>
        private static List<SdlConferenceType> mConferenceTypes;

        public List<SdlConferenceType> ConferenceTypes
        {
            get { return SdlConferenceTypes.mConferenceTypes; }
            set { SdlConferenceTypes.mConferenceTypes = value; }
        }

        #endregion

        #region Instantiators

        public SdlConferenceTypes()
        {
            if (mConferenceTypes == null)
            {
                LoadAll();
            }
        }

        #endregion

        internal bool LoadAll()
        {
            int counter, recCount;
            SqlCommand cmd;
            SqlDataReader reader;
            SqlConnection Conn = Utils.newConnection();

            recCount = 0;
            // The list is cleared first, so a failed reload leaves it null and the next
            // construction loads it again.
            mConferenceTypes = null;

            try
            {
                recCount = Utils.CountRows("SdlConferenceTypes", "");

                if (recCount > 0)
                {
                    mConferenceTypes = new List<SdlConferenceType>();
                    cmd = new SqlCommand("SELECT ConferenceTypeID,VenueID,IsActive,Name FROM SdlConferenceTypes ORDER BY Name", Conn);

                    Conn.Open();

                    reader = cmd.ExecuteReader();

                    counter = 0;

                    while (reader.Read())
                    {
                        // Reading stops at the count taken before the query, so rows added in
                        // between are not loaded.
                        if (counter >= recCount)
                            break;

                        mConferenceTypes.Add(new SdlConferenceType());
                        mConferenceTypes[counter].ConferenceTypeID = Utils.SQLGetId(reader, 0);
                        mConferenceTypes[counter].VenueID = Utils.SQLGetId(reader, 1);
                        mConferenceTypes[counter].IsActive = reader.GetBoolean(2);
                        mConferenceTypes[counter].Name = reader.GetString(3);

                        counter++;
                    }

                    reader.Close();
                    cmd.Connection.Close();
                }
            }
            catch (System.Exception Ex)
            {
                Conn.Close();
                throw new System.Exception("Could not load the Conference Types", Ex);
            }

            // Returns true on every path that does not throw; failures are rethrown wrapped.
            return true;
        }
    }
}
