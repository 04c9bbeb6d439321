/*
 * Reads and writes central-database lookups, with each call opening its own connection through
 * SdlDB.newConnection. SdlChannels loads every channel once into a static list and answers
 * per-channel flags from that list, treating an unknown channel as false. SdhRateName and SdlUsers
 * work row by row with parameterised commands, while ChannelContracts routes both of its queries
 * through one shared scalar helper that logs and wraps failures. LordaliaLogs entries are gathered
 * into a list first and then inserted together in SaveSRSIntegratorLogs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace LANREVO
{
    /// <summary>The booking channels of the central database (SdChannels).</summary>
    public class SdlChannels
    {
        /// <summary>
        /// Null until the first read of mChannels; after that the same list serves the rest of the
        /// process, so channel rows changed later are not picked up.
        /// </summary>
        private static List<SdlChannel> mLoaded;

        /// <summary>Every channel, read once; each column fills the SdlChannel property of its name.</summary>
        public static List<SdlChannel> mChannels
        {
            get
            {
                // A failed read throws before mLoaded is assigned, so the next access tries the
                // load again.
                if (mLoaded == null)
                {
                    List<SdlChannel> lChannels = new List<SdlChannel>();
                    using (SqlConnection lConn = SdlDB.newConnection())
                    using (SqlCommand lCmd = new SqlCommand("SELECT * FROM SdChannels WITH (NOLOCK) ORDER BY ChannelID", lConn))
                    {
                        lConn.Open();
                        using (SqlDataReader r = lCmd.ExecuteReader())
                            while (r.Read())
                            {
                                SdlChannel lChannel = new SdlChannel();
                                for (int i = 0; i < r.FieldCount; i++)
                                {
                                    // Columns are matched to properties by exact name (GetProperty
                                    // is case-sensitive by default). A column with no writable
                                    // property of that name is skipped, and a NULL value leaves
                                    // the property at its default.
                                    PropertyInfo p = typeof(SdlChannel).GetProperty(r.GetName(i));
                                    if (p != null && p.CanWrite && !r.IsDBNull(i))
                                        p.SetValue(lChannel, Convert.ChangeType(r.GetValue(i), Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
                                }
                                lChannels.Add(lChannel);
                            }
                    }
                    // Assigned only after every row is read, so a reader on the same thread never
                    // sees a partly filled list.
                    mLoaded = lChannels;
                }
                return mLoaded;
            }
        }

        private static SdlChannel find(int pChannelID)
        {
            // Returns the first channel with this ID, or null when none matches; both callers
            // below turn null into false.
            return mChannels.Find(c => c.ChannelID == pChannelID);
        }

        /// <summary>True for a channel that books for several venues (its commission is the channel's, not the venue's).</summary>
        public static bool ShowMultipleVenues(int pChannelID)
        {
            SdlChannel lChannel = find(pChannelID);
            return lChannel != null && lChannel.ShowMultipleVenues;
        }

        public static bool IsLiteChannel(int pChannelID)
        {
            SdlChannel lChannel = find(pChannelID);
            return lChannel != null && lChannel.IsLiteChannel;
        }
    }

    /// <summary>One accommodation charge of a reservation night.</summary>
    [Serializable]
    public class SdlTransaction
    {
        /// <summary>
        /// Plain public fields on a [Serializable] class, so binary serialization copies every
        /// field of the transaction, down to TaxPerc.
        /// </summary>
        public int Row_ReservationID;
        public DateTime DateEffective;
        public decimal Amount;
        public short Quantity;
        public decimal Tax;

        // The rest of a central transaction, as the property's CRS sync reads it.
        public int TransactionID;
        public DateTime DateCreated;
        public int Original_Row_ReservationID;
        public int ProductID;
        public int PaymentTypeID;
        public int ExpenseTypeID;
        public int RateNameID;
        public string CreditCardReference;
        public string Comments;
        public DateTime BankDate;
        public bool OnAccount;
        public short Adults;
        public short Child1;
        public short Child2;
        public short Child3;
        public decimal UnitPrice;
        public int Nights;
        public bool IsAccommodation;
        public bool IsProduct;
        public string ExtraProductTypeName;
        public string ExtraProductName;
        public string ExtraProductDescription;
        public int LevyRule;
        public decimal LevyTotal;
        public double TaxPerc;
    }

    /// <summary>A rate name of a venue in the central database (SdRateNames).</summary>
    public class SdhRateName
    {
        public int RateNameID { get; set; }
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsMonthRate { get; set; }
        public bool IsInternet { get; set; }
        public bool IsPackage { get; set; }
        public bool HasChanged { get; set; }
        public bool IsActive { get; set; }
        public bool ConfOnlyRate { get; set; }

        /// <summary>Updates the venue's rate name of this ID, or inserts it when there is none.</summary>
        public bool save()
        {
            // Both keys must be positive before the database is touched; this is the only path
            // that returns false without an exception.
            if (RateNameID <= 0 || VenueID <= 0)
                return false;
            try
            {
                // One batch updates the row keyed by RateNameID and VenueID and inserts it, with
                // the caller's RateNameID, only when @@ROWCOUNT shows that no row matched. For
                // example, rate 12 of venue 3 either updates its one row or is inserted, and
                // ExecuteNonQuery counts 1 either way.
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand(
                    "UPDATE SdRateNames SET ChannelID=@ChannelID,Name=@Name,Description=@Description,IsMonthRate=@IsMonthRate,IsInternet=@IsInternet,IsPackage=@IsPackage," +
                    "HasChanged=@HasChanged,IsActive=@IsActive,ConfOnlyRate=@ConfOnlyRate WHERE RateNameID=@RateNameID AND VenueID=@VenueID; " +
                    "IF @@ROWCOUNT = 0 INSERT INTO SdRateNames (RateNameID,VenueID,ChannelID,Name,Description,IsMonthRate,IsInternet,IsPackage,HasChanged,IsActive,ConfOnlyRate) " +
                    "VALUES (@RateNameID,@VenueID,@ChannelID,@Name,@Description,@IsMonthRate,@IsInternet,@IsPackage,@HasChanged,@IsActive,@ConfOnlyRate)", lConn))
                {
                    lCmd.Parameters.Add("@RateNameID", SqlDbType.Int).Value = RateNameID;
                    lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = VenueID;
                    lCmd.Parameters.Add("@ChannelID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(ChannelID);
                    lCmd.Parameters.Add("@Name", SqlDbType.NVarChar).Value = SdlDB.setStringPar(Name, false);
                    lCmd.Parameters.Add("@Description", SqlDbType.NVarChar).Value = SdlDB.setStringPar(Description, true);
                    lCmd.Parameters.Add("@IsMonthRate", SqlDbType.Bit).Value = IsMonthRate;
                    lCmd.Parameters.Add("@IsInternet", SqlDbType.Bit).Value = IsInternet;
                    lCmd.Parameters.Add("@IsPackage", SqlDbType.Bit).Value = IsPackage;
                    lCmd.Parameters.Add("@HasChanged", SqlDbType.Bit).Value = HasChanged;
                    lCmd.Parameters.Add("@IsActive", SqlDbType.Bit).Value = IsActive;
                    lCmd.Parameters.Add("@ConfOnlyRate", SqlDbType.Bit).Value = ConfOnlyRate;
                    lConn.Open();
                    return lCmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                // The error is logged under this venue, then rethrown wrapped with the original as
                // InnerException, so a database failure reaches the caller as an exception rather
                // than as false.
                SdlDB.WriteLog(ex, VenueID, SdlDB.LogType.System);
                throw new Exception("Could not save rate name", ex);
            }
        }
    }

    /// <summary>The contracts that venues accept before a channel sells them.</summary>
    public class ChannelContracts
    {
        /// <summary>A venue's acceptance of a channel's contract.</summary>
        [Serializable]
        public struct ContractDetailsStruct
        {
            public int VenueID;
            public int ChannelID;
        }

        /// <summary>True when the venue has accepted the channel's contract.</summary>
        public static bool GetContractAgreement(int pVenueID, int pChannelID)
        {
            // COUNT(*) > 0, so one or several acceptance rows for the pair give the same true.
            return Convert.ToInt32(scalar("SELECT COUNT(*) FROM SxChannelContracts WITH (NOLOCK) WHERE VenueID=@VenueID AND ChannelID=@ChannelID", pVenueID, pChannelID)) > 0;
        }

        /// <summary>Where the channel's contract can be read.</summary>
        public static string GetContractUrl(int pChannelID)
        {
            // Passes -1 as the venue because this query names no @VenueID; the helper still sends
            // it, and a failure is logged under venue -1.
            return SdlDB.DataSetGetString(scalar("SELECT ContractURL FROM SdChannels WITH (NOLOCK) WHERE ChannelID=@ChannelID", -1, pChannelID));
        }

        /// <summary>
        /// Both parameters are always added; each query uses only those it names.
        /// </summary>
        private static object scalar(string pSql, int pVenueID, int pChannelID)
        {
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand(pSql, lConn))
                {
                    lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    lCmd.Parameters.Add("@ChannelID", SqlDbType.Int).Value = pChannelID;
                    lConn.Open();
                    return lCmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                // Both contract queries fail with this same message, so the InnerException tells
                // them apart.
                throw new Exception("Could not load channel contract", ex);
            }
        }
    }

    /// <summary>The audit log of the channel codes and rate codes that integrators set (SRSIntegratorLogs).</summary>
    public class LordaliaLogs
    {
        public int VenueID;
        public int ChannelID;
        public int ProductTypeID;
        public string LogData;

        /// <summary>Adds the room type's room and hotel codes to the log.</summary>
        public static void AddLogData(ref List<LordaliaLogs> pLogs, RoomSetup pRoom)
        {
            // One entry per call, for example LogData "RoomCode=DBL; HotelCode=H1" for the room's
            // venue, channel and product type.
            pLogs.Add(new LordaliaLogs { VenueID = pRoom.VenueID, ChannelID = pRoom.ChannelID, ProductTypeID = pRoom.ProductTypeID, LogData = "RoomCode=" + pRoom.RoomCode + "; HotelCode=" + pRoom.HotelCode });
        }

        /// <summary>Adds the room type's rate codes to the log, one line a rate.</summary>
        public static void AddLogData(ref List<LordaliaLogs> pLogs, RoomSetup pRoom, List<RoomSetup.Rate> pRates)
        {
            // A null rate list adds nothing, and so does an empty one; each rate adds a separate
            // entry.
            if (pRates == null) return;
            foreach (RoomSetup.Rate lRate in pRates)
                pLogs.Add(new LordaliaLogs { VenueID = pRoom.VenueID, ChannelID = pRoom.ChannelID, ProductTypeID = pRoom.ProductTypeID, LogData = "RateNameID=" + lRate.RateNameID + "; RateCode=" + lRate.RateCode });
        }

        public static void SaveSRSIntegratorLogs(List<LordaliaLogs> pLogs, DateTime pDate)
        {
            // One connection serves the whole list, and each entry gets its own INSERT with no
            // transaction around them, so an exception part-way leaves the earlier rows in the
            // table.
            using (SqlConnection lConn = SdlDB.newConnection())
            {
                lConn.Open();
                foreach (LordaliaLogs lLog in pLogs)
                    using (SqlCommand lCmd = new SqlCommand("INSERT INTO SRSIntegratorLogs (VenueID,ChannelID,ProductTypeID,LogData,DateCreated) VALUES (@VenueID,@ChannelID,@ProductTypeID,@LogData,@DateCreated)", lConn))
                    {
                        lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = lLog.VenueID;
                        lCmd.Parameters.Add("@ChannelID", SqlDbType.Int).Value = lLog.ChannelID;
                        lCmd.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = lLog.ProductTypeID;
                        lCmd.Parameters.Add("@LogData", SqlDbType.NVarChar).Value = lLog.LogData;
                        // Every entry of one call gets the same pDate as its creation date.
                        lCmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = pDate;
                        lCmd.ExecuteNonQuery();
                    }
            }
        }
    }

    /// <summary>A user of the central system (SdUsers).</summary>
    public class SdlUser
    {
        public int UserID;
        public string DisplayName;
        public int UserType;
        public int IntegratorID;
    }

    public class SdlUsers
    {
        /// <summary>
        /// The ID of the active user with this log-in name and password; -1 when none matches. The
        /// user check of BelraBex.SdlUsers.Exist: name and password trimmed and matched as written
        /// (case counts), the password against the stored one, which SdUsers keeps encrypted under
        /// the user name.
        /// </summary>
        public static int getUserID(string pUserName, string pPassword)
        {
            // Both arguments must be non-null, since Trim is called on them; surrounding spaces
            // are removed before the comparison.
            pUserName = pUserName.Trim();
            pPassword = pPassword.Trim();
            using (SqlConnection lConn = SdlDB.newConnection())
            using (SqlCommand lCmd = new SqlCommand("SELECT UserID,UserName,cast(DecryptByPassPhrase(UserName, [Password]) as nvarchar) FROM SdUsers WITH (NOLOCK) WHERE UserName=@UserName AND IsActive=@IsActive", lConn))
            {
                lCmd.Parameters.Add("@UserName", SqlDbType.NVarChar).Value = pUserName;
                lCmd.Parameters.Add("@IsActive", SqlDbType.Bit).Value = true;
                lConn.Open();
                // Rows whose UserName matches under the database's collation are checked again in
                // code with a case-sensitive compare of the name and the decrypted password, so
                // typing "admin" does not match a stored "Admin".
                using (SqlDataReader r = lCmd.ExecuteReader())
                    while (r.Read())
                        if (string.Compare(SdlDB.SQLGetString(r, 1), pUserName, false) == 0 && string.Compare(SdlDB.SQLGetString(r, 2), pPassword, false) == 0)
                            return SdlDB.SQLGetId(r, 0);
            }
            // Reached when no active row matches both name and password exactly.
            return -1;
        }

        /// <summary>The user of this ID, or null.</summary>
        public static SdlUser getUser(int pUserID)
        {
            using (SqlConnection lConn = SdlDB.newConnection())
            using (SqlCommand lCmd = new SqlCommand("SELECT UserID,DisplayName,UserType,IntegratorID FROM SdUsers WITH (NOLOCK) WHERE UserID=@UserID", lConn))
            {
                lCmd.Parameters.Add("@UserID", SqlDbType.Int).Value = pUserID;
                lConn.Open();
                using (SqlDataReader r = lCmd.ExecuteReader())
                    return r.Read() ? new SdlUser { UserID = SdlDB.SQLGetId(r, 0), DisplayName = SdlDB.SQLGetString(r, 1), UserType = SdlDB.SQLGetId(r, 2), IntegratorID = SdlDB.SQLGetId(r, 3) } : null;
            }
        }
    }

    /// <summary>A company that links channels to the central system (SdIntegrators).</summary>
    public class SdlIntegrator
    {
        public int IntegratorID;
        public string Name;
    }

    public class SdlIntegrators
    {
        /// <summary>The integrator of this ID; one without a name when there is none.</summary>
        public static SdlIntegrator getIntegrator(int pIntegratorID)
        {
            using (SqlConnection lConn = SdlDB.newConnection())
            using (SqlCommand lCmd = new SqlCommand("SELECT Name FROM SdIntegrators WITH (NOLOCK) WHERE IntegratorID=@IntegratorID", lConn))
            {
                lCmd.Parameters.Add("@IntegratorID", SqlDbType.Int).Value = pIntegratorID;
                lConn.Open();
                // IntegratorID is copied from the argument and not read from the table, so the
                // object carries the requested ID even when no row exists.
                return new SdlIntegrator { IntegratorID = pIntegratorID, Name = SdlDB.DataSetGetString(lCmd.ExecuteScalar()) };
            }
        }
    }
}
