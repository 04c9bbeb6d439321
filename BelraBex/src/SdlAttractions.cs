/*
 * Reads and writes attraction records in two ways. GetAttractions(bool) and Save query the
 * SdlAttractions table directly with built SQL text. GetAttractions(int, int) instead takes a
 * serialized list from SdlCache.PMS2WEB and converts each item with the first Map overload. The
 * two Map overloads copy the seven properties between this class and LANREVO.SdlAttractions.
 * AttractionsBinder screens every type named in the serialized data before the formatter creates
 * it, and each database call opens its own connection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Data.SqlClient;
using SBase;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using LANREVO;

namespace BelraBex
{
    public class SdlAttractions
    {
        #region Properties

        private string mName = string.Empty;
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        private string mType = string.Empty;
        public string Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// Default unit; Save also restores it when DistanceUnit has been set to null or empty.
        /// </summary>
        private string mDistanceUnit = "kilometers";
        public string DistanceUnit
        {
            get { return mDistanceUnit; }
            set { mDistanceUnit = value; }
        }

        private decimal mDistance;
        public decimal Distance
        {
            get { return mDistance; }
            set { mDistance = value; }
        }


        /// <summary>
        /// -1 marks an attraction not yet stored: Save inserts when the ID is zero or below and
        /// updates otherwise.
        /// </summary>
        private int mAttractionID = -1;
        public int AttractionID
        {
            get { return mAttractionID; }
            set { mAttractionID = value; }
        }

        private bool mIsActive = true;
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        /// <summary>
        /// Filled only by the Map overloads; neither the table query nor Save reads or writes it,
        /// so rows from GetAttractions(bool) keep 0.
        /// </summary>
        public int VenueID { get; set; }

        #endregion

        /// <summary>
        /// Returns the rows whose IsActive equals pIsActive, so false yields only inactive
        /// attractions rather than all of them. Any failure is logged and rethrown wrapped, so this
        /// overload returns either the full list or nothing.
        /// </summary>
        public static List<SdlAttractions> GetAttractions(bool pIsActive)
        {
            List<SdlAttractions> rtn = new List<SdlAttractions>();

            try
            {
                string sql = "SELECT AttractionID,Name,Type,DistanceUnit,Distance,IsActive FROM SdlAttractions (NOLOCK) WHERE IsActive = " + Utils.SQLBoolean(pIsActive);

                using (SqlConnection cn = Utils.newConnection())
                {
                    cn.Open();

                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                SdlAttractions at = new SdlAttractions();

                                at.AttractionID = Utils.SQLGetId(dr, 0);
                                at.Name = Utils.SQLGetString(dr, 1);
                                at.Type = Utils.SQLGetString(dr, 2);
                                at.DistanceUnit = Utils.SQLGetString(dr, 3);
                                at.Distance = Utils.SQLGetDecimal(dr, 4);
                                // A NULL IsActive column reads as false instead of reaching
                                // GetBoolean.
                                at.IsActive = !dr.IsDBNull(5) && dr.GetBoolean(5);

                                rtn.Add(at);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);

                throw new Exception("SdlAttractions : Error in Attractions table, could not load Attractions", ex);
            }


            return rtn;
        }

        /// <summary>
        /// Returns false without touching the database when Name or Type is null or empty;
        /// otherwise true only if the statement affected at least one row. Database errors are
        /// logged and rethrown wrapped.
        /// </summary>
        public bool Save()
        {
            if (string.IsNullOrEmpty(mName) || string.IsNullOrEmpty(mType))
                return false;

            if (string.IsNullOrEmpty(mDistanceUnit))
                mDistanceUnit = "kilometers";

            bool rtn = false;

            try
            {
                string sql = string.Empty;

                if (mAttractionID <= 0)
                {
                    // The new ID from SdlSequence is stored on the instance before the INSERT text
                    // is built, so the same value goes into the row and stays on the object.
                    AttractionID = SdlSequence.GetNextValue("SdlAttractions");
                    // Distance uses the invariant culture so the SQL literal always has a period
                    // separator: 2.5 km is written as 2.5 even where the current culture would
                    // print 2,5.
                    sql = "INSERT INTO SdlAttractions ( AttractionID,Name,Type,DistanceUnit,Distance,IsActive ) VALUES ( "
                                + Utils.SQLSetIdParm(mAttractionID) + "," + Utils.SQLString(mName, false) + "," + Utils.SQLString(mType, false) + "," + Utils.SQLString(mDistanceUnit, false) + "," + mDistance.ToString(CultureInfo.InvariantCulture) + ","
                                 + Utils.SQLBoolean(mIsActive) + ")";
                }
                else
                {
                    sql = "UPDATE SdlAttractions SET AttractionID=" + Utils.SQLSetIdParm(mAttractionID)
                        + ",Name=" + Utils.SQLString(mName, false) + ",Type=" + Utils.SQLString(mType, false) + ",DistanceUnit=" + Utils.SQLString(mDistanceUnit, false) + ",Distance=" + mDistance.ToString(CultureInfo.InvariantCulture)
                        + ",IsActive=" + Utils.SQLBoolean(mIsActive) + " WHERE AttractionID=" + Utils.SQLSetIdParm(mAttractionID);
                }

                using (SqlConnection cn = Utils.newConnection())
                {
                    cn.Open();

                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        rtn = (cmd.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("SdlAttractions : Error in Attractions table, could not save Attraction", ex);
            }

            return rtn;
        }

        /// <summary>
        /// Unlike the table overload, failures here are logged rather than rethrown, and the method
        /// returns the items mapped so far, which is an empty list when the cache call returns
        /// false or deserialization fails.
        /// </summary>
        public static List<SdlAttractions> GetAttractions(int pVenueID, int pChannelPropertyID)
        {
            List<SdlAttractions> retVal = new List<SdlAttractions>();
            List<LANREVO.SdlAttractions> venueAttractions = new List<LANREVO.SdlAttractions>();
            try
            {
                byte[] serObject;
                if (SdlCache.PMS2WEB.GetVenueAttractions1(pVenueID, pChannelPropertyID, out serObject))
                {
                    using (MemoryStream stream = new MemoryStream(serObject))
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        // The binder is set before Deserialize because the formatter consults it
                        // for each type name it reads from the stream.
                        binaryFormatter.Binder = new AttractionsBinder();
                        venueAttractions = (List<LANREVO.SdlAttractions>)binaryFormatter.Deserialize(stream);
                    }
                }

                // venueAttractions is still the empty list from its declaration when the cache
                // call returns false, so nothing is mapped in that case.
                if (!SdlCache.ListIsNullOrEmpty(venueAttractions))
                {
                    for (int i = 0; i < venueAttractions.Count; i++)
                    {
                        retVal.Add(Map(venueAttractions[i]));
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
            }
            return retVal;
        }

        /// <summary>
        /// Copies all seven properties from the LANREVO type; the overload below copies the same
        /// seven back, so a round trip keeps every property of this class. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static SdlAttractions Map(LANREVO.SdlAttractions pAttraction)
        {
            SdlAttractions attraction = new SdlAttractions()
            {
                AttractionID = pAttraction.AttractionID,
                Distance = pAttraction.Distance,
                DistanceUnit = pAttraction.DistanceUnit,
                IsActive = pAttraction.IsActive,
                Name = pAttraction.Name,
                Type = pAttraction.Type,
                VenueID = pAttraction.VenueID
            };
            return attraction;
        }

        public static LANREVO.SdlAttractions Map(SdlAttractions pAttraction)
        {
            LANREVO.SdlAttractions attraction = new LANREVO.SdlAttractions()
            {
                AttractionID = pAttraction.AttractionID,
                Distance = pAttraction.Distance,
                DistanceUnit = pAttraction.DistanceUnit,
                IsActive = pAttraction.IsActive,
                Name = pAttraction.Name,
                Type = pAttraction.Type,
                VenueID = pAttraction.VenueID
            };
            return attraction;
        }

        /// <summary>
        /// Restricts deserialization to types from mscorlib or the LANREVO assembly that also pass
        /// isAllowed; anything else throws SerializationException, which the caller logs.
        /// </summary>
        private sealed class AttractionsBinder : SerializationBinder
        {
            /// <summary>
            /// The assembly name is parsed so that only its simple name is compared, and version,
            /// culture and key token do not matter. Type.GetType runs with throwOnError false, so
            /// an unknown type yields null and is rejected with the same exception as a foreign
            /// assembly.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                string name = new AssemblyName(assemblyName).Name;
                if (name != "mscorlib" && name != "LANREVO")
                    throw new SerializationException("Unexpected type in attractions data: " + typeName);

                System.Type type = System.Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !isAllowed(type))
                    throw new SerializationException("Unexpected type in attractions data: " + typeName);

                return type;
            }

            /// <summary>
            /// Checks a type recursively: arrays by their element type, generics only if they are
            /// List&lt;&gt; or Nullable&lt;&gt; and every argument passes, and types from the
            /// assembly of LANREVO.SdlAttractions always pass. Anything else must be a primitive,
            /// string, decimal, DateTime, TimeSpan or Guid. For example,
            /// List&lt;LANREVO.SdlAttractions&gt; passes by the List&lt;&gt; rule and its argument,
            /// int[] passes through int, and Dictionary&lt;string, int&gt; fails at the definition
            /// check.
            /// </summary>
            private static bool isAllowed(System.Type pType)
            {
                if (pType.IsArray)
                    return isAllowed(pType.GetElementType());

                if (pType.IsGenericType)
                {
                    System.Type definition = pType.GetGenericTypeDefinition();
                    if (definition != typeof(List<>) && definition != typeof(Nullable<>))
                        return false;

                    foreach (System.Type arg in pType.GetGenericArguments())
                    {
                        if (!isAllowed(arg))
                            return false;
                    }
                    return true;
                }

                if (pType.Assembly == typeof(LANREVO.SdlAttractions).Assembly)
                    return true;

                return pType.IsPrimitive || pType == typeof(string) || pType == typeof(decimal)
                    || pType == typeof(DateTime) || pType == typeof(TimeSpan) || pType == typeof(Guid);
            }
        }
    }
}
