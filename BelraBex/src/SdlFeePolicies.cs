/*
 * Builds the fee policy list for a venue in two steps. It first reads every policy code and name
 * from the SdlFeePolicies table. It then overlays amounts and terms that the PMS2WEB service
 * returns as a binary-serialized list of LANREVO.SdlFeePolicies, matched on Code. Changes go back
 * by one of two paths: Save and SaveAll check each policy and UPDATE its local row, while
 * SaveVenueFeePolicies converts the list with Map and sends it to the service as serialized bytes.
 * The two Map overloads copy the same eleven properties between this class and the LANREVO type,
 * so a property added to one side must be added to both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using LANREVO;
using System.Web.Services;
using SBase;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace BelraBex
{
    public class SdlFeePolicies
    {
        public int VenueID {get; set;}
        public int ChannelPropertyID { get; set; }

        /// <summary>
        /// Starts at -1 so that a policy whose code was never assigned is refused by Save, which
        /// requires a code above zero.
        /// </summary>
        private int mCode = -1;
        public int Code
        {
            get { return mCode; }
            set { mCode = value; }
        }

        private string mName = String.Empty;
        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        private string mChargeFrequency = String.Empty;
        public String ChargeFrequency
        {
            get { return mChargeFrequency; }
            set { mChargeFrequency = value; }
        }

        private string mType = String.Empty;
        public String Type
        {
            get { return mType; }
            set { mType = value; }
        }

        private string mCondition = String.Empty;
        public String Condition
        {
            get { return mCondition; }
            set { mCondition = value; }
        }

        private decimal mAmount;
        public decimal Amount
        {
            get { return mAmount; }
            set { mAmount = value; }
        }

        private string mPolicyType = String.Empty;
        public String PolicyType
        {
            get { return mPolicyType; }
            set { mPolicyType = value; }
        }

        private string mCoverage = String.Empty;
        public String Coverage
        {
            get { return mCoverage; }
            set { mCoverage = value; }
        }

        private string mReserve = String.Empty;
        public String Reserve
        {
            get { return mReserve; }
            set { mReserve = value; }
        }

        public SdlFeePolicies()
        {
        }

        /// <summary>
        /// Limits what BinaryFormatter may build while reading the service response. A type is
        /// returned only if it resolves to List&lt;LANREVO.SdlFeePolicies&gt; or comes from the
        /// same assembly as LANREVO.SdlFeePolicies. Anything else makes deserialization throw, and
        /// LoadAll turns that into its wrapped load exception.
        /// </summary>
        private sealed class FeePoliciesBinder : SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes GetType return null instead of throwing when the name cannot
                // be resolved, so unresolvable names also reach the SerializationException below.
                System.Type lType = System.Type.GetType(typeName + ", " + assemblyName, false);
                if (lType != null && (lType == typeof(List<LANREVO.SdlFeePolicies>) || lType.Assembly == typeof(LANREVO.SdlFeePolicies).Assembly))
                    return lType;
                throw new SerializationException("Unexpected type in fee policies data: " + typeName);
            }
        }

        /// <summary>
        /// Returns one entry per table row; VenueID and ChannelPropertyID are not filled on the
        /// returned objects. Any failure, including a type rejected during deserialization, is
        /// logged and rethrown wrapped, so callers never receive a partial list.
        /// </summary>
        public static List<SdlFeePolicies> LoadAll(int pChannelPropertyID)
        {
            List<SdlFeePolicies> Policies = new List<SdlFeePolicies>();
            try
            {
                // The query has no venue filter, so every defined policy is listed whatever
                // pChannelPropertyID is; venue-specific values come only from the service.
                string lQuery = "SELECT Code,Name FROM SdlFeePolicies (NOLOCK)";
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lcmd = new SqlCommand(lQuery, lConn))
                    {
                        using (SqlDataReader ldr = lcmd.ExecuteReader())
                        {
                            while (ldr.Read())
                            {
                                SdlFeePolicies Policy = new SdlFeePolicies();
                                Policy.Code = Utils.SQLGetId(ldr, 0);
                                Policy.Name = Utils.SQLGetString(ldr, 1);
                                // These values match the unconfigured state that Save treats as
                                // nothing to write (empty frequency, zero amount), so a code the
                                // service does not return stays in that state.
                                Policy.Amount = 0.00m;
                                Policy.ChargeFrequency = "";
                                Policy.Condition = "";
                                Policy.Coverage = "";
                                Policy.PolicyType = "";
                                Policy.Reserve = "";
                                Policy.Type = "";
                                Policies.Add(Policy);
                            }
                        }
                    }
                }
                //get webservice
                byte[] lResponse;
                // The service is queried for the active venue taken from SdlCache, not for a venue
                // passed in. If it returns false, the table-only list is returned with default
                // details.
                if (SdlCache.PMS2WEB.GetVenueFeePolicies1(SdlCache.ActiveVenue.VenueID, pChannelPropertyID, out lResponse))
                {
                    List<LANREVO.SdlFeePolicies> lPolicies = null;
                    using (MemoryStream ms = new MemoryStream(lResponse))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Binder = new FeePoliciesBinder();
                        lPolicies = (List<LANREVO.SdlFeePolicies>)bf.Deserialize(ms);
                    }

                    // The nested scan compares every local code with every service entry, so the
                    // work grows with the product of the two counts. A null or empty service list
                    // leaves all defaults in place.
                    for (int i = 0; i < Policies.Count; i++)
                    {
                        if (!SdlCache.ListIsNullOrEmpty(lPolicies))
                        {
                            for (int ii = 0; ii < lPolicies.Count; ii++)
                            {
                                // Every match is applied in turn, so if the service returns the
                                // same code twice, the later entry's values win. Name and Code are
                                // always kept from the table.
                                if (Policies[i].Code == lPolicies[ii].Code)
                                {
                                    Policies[i].Amount = lPolicies[ii].Amount;
                                    Policies[i].ChargeFrequency = lPolicies[ii].ChargeFrequency;
                                    Policies[i].Condition = lPolicies[ii].Condition;
                                    Policies[i].Coverage = lPolicies[ii].Coverage;
                                    Policies[i].PolicyType = lPolicies[ii].PolicyType;
                                    Policies[i].Reserve = lPolicies[ii].Reserve;
                                    Policies[i].Type = lPolicies[ii].Type;
                                }
                            }
                        }                        
                    }
                }
            }
            catch (Exception lEx)
            {
                // The exception is logged before it is wrapped, so the database log holds the
                // original exception even if the caller handles the wrapper.
                Utils.WriteLog(lEx, Utils.LogType.Database);
                throw new Exception("SdlFeePolicies : Error in FeePolicies table, could not load Fee Policies", lEx);
            }
            return Policies;
        }

        /// <summary>
        /// Checks the policy before touching the database and returns false, without throwing, for
        /// a rejected policy. An exception can only come from the UPDATE itself.
        /// </summary>
        public bool Save()
        {
            if (mCode <= 0 || String.IsNullOrEmpty(mName))
                return false;

            // The default is applied before the remaining checks, so it changes the object even
            // when Save then returns false.
            if (String.IsNullOrEmpty(mType))
                mType = "inclusive";

            // A charge needs a frequency: an empty frequency with Amount 5.00 is rejected.
            if (String.IsNullOrEmpty(ChargeFrequency) && mAmount > 0.00m)
                return false;

            // Any frequency other than the exact text "Charges are applicable" needs a positive
            // amount. "Per night" with 0.00 is rejected, while "Charges are applicable" with 0.00
            // passes on to the UPDATE.
            if (!String.IsNullOrEmpty(ChargeFrequency) && ChargeFrequency != "Charges are applicable" && mAmount <= 0.00m)
                return false;

            // An empty frequency with a zero amount means the policy is not configured. This
            // counts as success but writes nothing, so an existing row keeps its old values.
            if (String.IsNullOrEmpty(ChargeFrequency) && mAmount <= 0.00m)
                return true;

            bool lResult = false;
            try
            {
                // Only existing rows are updated and no row is inserted, so a code that is missing
                // from the table makes Save return false.
                string lQuery = "UPDATE SdlFeePolicies SET Name=@Name"
                    + ",ChargeFrequency=@ChargeFrequency"
                    + ",Type=@Type"
                    + ",Condition=@Condition"
                    + ",Amount=@Amount"
                    + ",PolicyType=@PolicyType"
                    + ",Coverage=@Coverage"
                    + ",Reserve=@Reserve"
                    + " WHERE Code=" + Utils.SQLSetIdStr(mCode);
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lQuery, lConn))
                    {
                        lCmd.Parameters.Add("@Name", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mName, true);
                        lCmd.Parameters.Add("@ChargeFrequency", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mChargeFrequency, true);
                        lCmd.Parameters.Add("@Type", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mType, true);
                        lCmd.Parameters.Add("@Condition", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mCondition, true);
                        // AddWithValue infers the SQL type from the decimal value, where the other
                        // parameters name their type explicitly.
                        lCmd.Parameters.AddWithValue("@Amount", mAmount);
                        lCmd.Parameters.Add("@PolicyType", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mPolicyType, true);
                        lCmd.Parameters.Add("@Coverage", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mCoverage, true);
                        lCmd.Parameters.Add("@Reserve", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mReserve, true);
                        // True only if the WHERE clause matched at least one row.
                        lResult = lCmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception lEx)
            {
                Utils.WriteLog(lEx, Utils.LogType.Database);
                throw new Exception("SdlFeePolicies : Error in FeePolicies table, could not save FeePolicy", lEx);
            }
            return lResult;
        }

        /// <summary>
        /// Sends the whole list to the service in one call and returns the service's answer. A null
        /// or empty list returns false without calling the service. Serialization or service
        /// exceptions are logged and rethrown wrapped.
        /// </summary>
        public static bool SaveVenueFeePolicies(List<SdlFeePolicies> pFeePolicies)
        {
            try
            {
                if (!SdlCache.ListIsNullOrEmpty(pFeePolicies))
                {
                    List<LANREVO.SdlFeePolicies> lWSFeePolicies = new List<LANREVO.SdlFeePolicies>();
                    foreach (SdlFeePolicies lFeePolicy in pFeePolicies)
                    {
                        lWSFeePolicies.Add(SdlFeePolicies.Map(lFeePolicy));
                    }

                    byte[] Data = null;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        // Serializes a List<LANREVO.SdlFeePolicies>, the same type that LoadAll
                        // expects back from the service.
                        bf.Serialize(ms, lWSFeePolicies);
                        Data = ms.ToArray();
                    }

                    return SdlCache.PMS2WEB.SaveVenueFeePolicies(Data);
                }
                else
                    return false;                
            }
            catch (Exception lEx)
            {
                Utils.WriteLog(lEx, Utils.LogType.Database);
                throw new Exception("SdlFeePolicies : Error in FeePolicies table, could not SaveAll FeePolicies", lEx);
            }
        }

        /// <summary>
        /// Copies every property, including VenueID and ChannelPropertyID, into a new service
        /// object and leaves the source unchanged.
        /// </summary>
        public static LANREVO.SdlFeePolicies Map(SdlFeePolicies pFeePolicy)
        {
            LANREVO.SdlFeePolicies lWSFeePolicy = new LANREVO.SdlFeePolicies();
            lWSFeePolicy.VenueID = pFeePolicy.VenueID;
            lWSFeePolicy.Amount = pFeePolicy.Amount;
            lWSFeePolicy.Name = pFeePolicy.Name;
            lWSFeePolicy.Code = pFeePolicy.Code;
            lWSFeePolicy.ChargeFrequency = pFeePolicy.ChargeFrequency;
            lWSFeePolicy.Condition = pFeePolicy.Condition;
            lWSFeePolicy.Type = pFeePolicy.Type;
            lWSFeePolicy.PolicyType = pFeePolicy.PolicyType;
            lWSFeePolicy.Coverage = pFeePolicy.Coverage;
            lWSFeePolicy.Reserve = pFeePolicy.Reserve;
            lWSFeePolicy.ChannelPropertyID = pFeePolicy.ChannelPropertyID;
            return lWSFeePolicy;
        }
        /// <summary>
        /// Reverse of the overload above. A null argument throws NullReferenceException on the
        /// first property read.
        /// </summary>
        public static SdlFeePolicies Map(LANREVO.SdlFeePolicies pFeePolicy)
        {
            SdlFeePolicies lFeePolicy = new SdlFeePolicies();
            lFeePolicy.VenueID = pFeePolicy.VenueID;
            lFeePolicy.Amount = pFeePolicy.Amount;
            lFeePolicy.Name = pFeePolicy.Name;
            lFeePolicy.Code = pFeePolicy.Code;
            lFeePolicy.ChargeFrequency = pFeePolicy.ChargeFrequency;
            lFeePolicy.Condition = pFeePolicy.Condition;
            lFeePolicy.Type = pFeePolicy.Type;
            lFeePolicy.PolicyType = pFeePolicy.PolicyType;
            lFeePolicy.Coverage = pFeePolicy.Coverage;
            lFeePolicy.Reserve = pFeePolicy.Reserve;
            lFeePolicy.ChannelPropertyID = pFeePolicy.ChannelPropertyID;
            return lFeePolicy;
        }

        /// <summary>
        /// Saves each policy locally in list order and stops at the first one whose Save returns
        /// false. Rows saved before that one stay written, because nothing is rolled back. A null
        /// or empty list returns false.
        /// </summary>
        public static bool SaveAll(List<SdlFeePolicies> pFeePolicies)
        {
            try
            {
                if (pFeePolicies != null && pFeePolicies.Count > 0)
                {
                    bool lResult = true;
                    foreach (SdlFeePolicies FeePolicy in pFeePolicies)
                    {
                        // A policy that Save treats as unconfigured returns true, so it does not
                        // stop the loop.
                        if (FeePolicy.Save() == false)
                        {
                            lResult = false;
                            break;
                        }
                    }
                    return lResult;
                }
                else
                    return false;
            }
            catch (Exception lEx)
            {
                Utils.WriteLog(lEx, Utils.LogType.Database);
                // Exceptions from Save arrive here already logged and wrapped, so they are logged
                // and wrapped a second time.
                throw new Exception("SdlFeePolicies : Error in FeePolicies table, could not SaveAll FeePolicies", lEx);
            }
        }
    }
}
