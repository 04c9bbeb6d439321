/*
 * Holds the single invoice-layout setup record stored in table SdConfInvoiceSetup. It covers
 * settings for conference, accommodation, non-accommodation and pay/expense lines, package
 * summarising, and PDF output flags. The constructor fills every property with defaults. Load then
 * overwrites them from the first row of the table if one exists, and Save writes them back. Save
 * updates the row keyed by SetupID when the object already has a positive ID and otherwise takes a
 * new ID and inserts, so the usual order is construct, Load, change properties, then Save.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// One instance mirrors one table row; integer properties hold enum codes cast to int so they
    /// can be written straight into the SQL text and read back with Utils.SQLGetId.
    /// </summary>
    public class ConfInvoiceSetupClass
    {
        #region Public members

        /// <summary>
        /// Defaults are applied at construction so an object is usable even when the table is empty
        /// and Load finds nothing to read.
        /// </summary>
        public ConfInvoiceSetupClass()
        { 
            initialize();
        }

        /// <summary>
        /// SetupID -1 marks a record that has never been saved, which makes Save take the insert
        /// path and draw a new ID.
        /// </summary>
        private void initialize()
        {
            SetupID = -1;
            ConfDetailedDesc = true;
            AccomDetailedDesc = true;
            SummarisePOSTrans = true;
            // Package summarising starts at NoSummary for both conference and accommodation, and
            // ConfSummarisePackages and AccomSummarisePackages are derived from these two codes.
            ConfPackagesSummariseBy = (int)Enums.InvoiceSummariseConsts.NoSummary;
            ConfPackagesExclLevy = false;
            AccomPackagesSummariseBy = (int)Enums.InvoiceSummariseConsts.NoSummary;
            AccomPackagesExclLevy = false;
            ConfSummariseBy = (int)Enums.InvoiceSummariseConsts.Detailed;
            // Conference and accommodation lines default to their custom texts, while extras keep
            // the original line text and pay/expense lines use the detailed form.
            ConfDisplayInvoiceLineAs = (int)Enums.InvoiceLineTextConsts.CustomText;
            ConfShowRateNameIfPackage = false;
            ConfCustomDescription = "Venue Hire";
            AccomSummariseBy = (int)Enums.InvoiceSummariseConsts.Detailed;
            AccomDisplayInvoiceLineAs = (int)Enums.InvoiceLineTextConsts.CustomText;
            AccomShowRateNameIfPackage = false;
            AccomCustomDescription = "Accommodation";
            NonAccomSummariseBy = (int)Enums.InvoiceSummariseConsts.Detailed;
            NonAccomDisplayInvoiceLineAs = (int)Enums.InvoiceLineTextConsts.Original;
            NonAccomShowRateNameIfPackage = false;
            NonAccomCustomDescription = "Extras";
            PayExpSummariseBy = (int)Enums.InvoiceSummariseConsts.Detailed;
            PayExpDisplayInvoiceLineAs = (int)Enums.InvoiceLineTextConsts.Detailed;
            // The PDF defaults show the summary but hide the subtotal and the custom header.
            PDFShowSummary = true;
            PDFShowSubTotal = false;
            PDFShowCustomHeader = false;
        }

        //properties
        public int SetupID { get; set; }
        public bool ConfDetailedDesc { get; set; }
        public bool AccomDetailedDesc { get; set; }
        public bool SummarisePOSTrans { get; set; }

        /// <summary>
        /// Summarise-by code for conference packages; any negative value makes
        /// ConfSummarisePackages false.
        /// </summary>
        public int ConfPackagesSummariseBy { get; set; }
        public bool ConfPackagesExclLevy { get; set; }

        public int AccomPackagesSummariseBy { get; set; }
        public bool AccomPackagesExclLevy { get; set; }

        public int ConfSummariseBy { get; set; }
        public int ConfDisplayInvoiceLineAs { get; set; }
        public bool ConfShowRateNameIfPackage { get; set; }

        /// <summary>
        /// Like the other two custom descriptions, this text goes to the database as a command
        /// parameter rather than inlined into the SQL, and a null value is stored as DBNull.
        /// </summary>
        public string ConfCustomDescription { get; set; }

        public int AccomSummariseBy { get; set; }
        public int AccomDisplayInvoiceLineAs { get; set; }
        public bool AccomShowRateNameIfPackage { get; set; }
        public string AccomCustomDescription { get; set; }

        public int NonAccomSummariseBy { get; set; }
        public int NonAccomDisplayInvoiceLineAs { get; set; }
        public bool NonAccomShowRateNameIfPackage { get; set; }
        public string NonAccomCustomDescription { get; set; }

        public int PayExpSummariseBy { get; set; }
        public int PayExpDisplayInvoiceLineAs { get; set; }
        public bool PDFShowSummary { get; set; }
        public bool PDFShowSubTotal { get; set; }
        public bool PDFShowCustomHeader { get; set; }

        /// <summary>
        /// True for any zero or positive conference package code; negative codes count as not
        /// summarising.
        /// </summary>
        public bool ConfSummarisePackages
        {
            get { return ConfPackagesSummariseBy >= 0; }
        }

        /// <summary>
        /// Same rule as ConfSummarisePackages, applied to the accommodation package code.
        /// </summary>
        public bool AccomSummarisePackages
        {
            get { return AccomPackagesSummariseBy >= 0; }
        }

        /// <summary>
        /// Fills the properties from the table, or leaves them unchanged when the table has no
        /// rows.
        /// </summary>
        public void Load()
        {
            string mSql = String.Empty;

            try
            {
                // The column order here must match the order of the reads below, which use an
                // incrementing ordinal rather than column names; a new column has to go into the
                // same position in both places.
                mSql = 
@"SELECT 
    SetupID,
    ConfDetailedDesc ,
    AccomDetailedDesc,
    SummarisePOSTrans,
    ConfPackagesSummariseBy,
    ConfPackagesExclLevy,
    AccomPackagesSummariseBy,
    AccomPackagesExclLevy,
    ConfSummariseBy,
    ConfDisplayInvoiceLineAs,
    ConfShowRateNameIfPackage,
    ConfCustomDescription,
    AccomSummariseBy,
    AccomDisplayInvoiceLineAs,
    AccomShowRateNameIfPackage,
    AccomCustomDescription,
    NonAccomSummariseBy,
    NonAccomDisplayInvoiceLineAs,
    NonAccomShowRateNameIfPackage,
    NonAccomCustomDescription,
    PayExpSummariseBy,
    PayExpDisplayInvoiceLineAs,
    PDFShowSummary,
    PDFShowSubTotal,
    PDFShowCustomHeader
FROM 
    SdConfInvoiceSetup";
                
                // The using blocks dispose the connection, command and reader even when a read
                // throws.
                using (SqlConnection mConnection = Utils.newConnection())
                {
                    using (SqlCommand mCommand = new SqlCommand(mSql, mConnection))
                    {
                        mConnection.Open();
                        using (SqlDataReader mReader = mCommand.ExecuteReader())
                        {
                            // With no rows the properties keep their current values, which are the
                            // defaults right after construction.
                            if (mReader != null && mReader.HasRows)
                            {
                                int i;

                                while(mReader.Read())
                                {
                                    // The ordinal restarts at 0 and each read advances it, so
                                    // SetupID is read from column 0 and PDFShowCustomHeader from
                                    // column 24.
                                    i = 0;
                                    
                                    // Codes are read with SQLGetId, flags with SQLGetBoolean and
                                    // texts with SQLGetString, matching each column's kind.
                                    SetupID = Utils.SQLGetId(mReader,i++);
                                    ConfDetailedDesc = Utils.SQLGetBoolean(mReader,i++);
                                    AccomDetailedDesc = Utils.SQLGetBoolean(mReader,i++);
                                    SummarisePOSTrans = Utils.SQLGetBoolean(mReader,i++);
                                    ConfPackagesSummariseBy = Utils.SQLGetId(mReader,i++);
                                    ConfPackagesExclLevy = Utils.SQLGetBoolean(mReader,i++);
                                    AccomPackagesSummariseBy = Utils.SQLGetId(mReader,i++);
                                    AccomPackagesExclLevy = Utils.SQLGetBoolean(mReader,i++);
                                    ConfSummariseBy = Utils.SQLGetId(mReader,i++);
                                    ConfDisplayInvoiceLineAs = Utils.SQLGetId(mReader,i++);
                                    ConfShowRateNameIfPackage = Utils.SQLGetBoolean(mReader,i++);
                                    ConfCustomDescription = Utils.SQLGetString(mReader,i++);
                                    AccomSummariseBy = Utils.SQLGetId(mReader,i++);
                                    AccomDisplayInvoiceLineAs = Utils.SQLGetId(mReader,i++);
                                    AccomShowRateNameIfPackage = Utils.SQLGetBoolean(mReader,i++);
                                    AccomCustomDescription = Utils.SQLGetString(mReader,i++);
                                    NonAccomSummariseBy = Utils.SQLGetId(mReader,i++);
                                    NonAccomDisplayInvoiceLineAs = Utils.SQLGetId(mReader,i++);
                                    NonAccomShowRateNameIfPackage = Utils.SQLGetBoolean(mReader,i++);
                                    NonAccomCustomDescription = Utils.SQLGetString(mReader,i++);
                                    PayExpSummariseBy = Utils.SQLGetId(mReader,i++);;
                                    PayExpDisplayInvoiceLineAs = Utils.SQLGetId(mReader,i++);;
                                    PDFShowSummary = Utils.SQLGetBoolean(mReader,i++);
                                    PDFShowSubTotal = Utils.SQLGetBoolean(mReader,i++);
                                    PDFShowCustomHeader = Utils.SQLGetBoolean(mReader,i++);
                                    // Only the first row is used; any further rows in the table
                                    // are ignored.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including connection errors, is rethrown with the table name and
                // the original exception as inner exception.
                throw new Exception("Could not Load SdConfInvoiceSetup",  ex);
            }
        }

        /// <summary>
        /// Returns true when the statement affected at least one row. An UPDATE whose SetupID
        /// matches no row affects none and returns false without falling back to an insert; pass
        /// true to force an insert.
        /// </summary>
        public bool Save(bool pInsert = false)
        {
            string mSql = String.Empty;
            bool mResult = false;

            // The preference is to rather update this setup record rather than insert or delete.
            if (!pInsert && SetupID > 0)
            {
                // Flags are inlined through Utils.SQLBoolean and codes through ToString, while the
                // three descriptions are referenced as @-parameters filled in below.
                mSql = 
@"UPDATE 
    SdConfInvoiceSetup 
SET 
    ConfDetailedDesc=" + Utils.SQLBoolean(ConfDetailedDesc) + @",
    AccomDetailedDesc=" + Utils.SQLBoolean(AccomDetailedDesc) + @",
    SummarisePOSTrans=" + Utils.SQLBoolean(SummarisePOSTrans) + @",
    ConfPackagesSummariseBy=" + ConfPackagesSummariseBy.ToString() + @",
    ConfPackagesExclLevy=" + Utils.SQLBoolean(ConfPackagesExclLevy) + @",
    AccomPackagesSummariseBy=" + AccomPackagesSummariseBy.ToString() + @",
    AccomPackagesExclLevy=" + Utils.SQLBoolean(AccomPackagesExclLevy) + @",
    ConfSummariseBy=" + ConfSummariseBy.ToString() + @",
    ConfDisplayInvoiceLineAs=" + ConfDisplayInvoiceLineAs.ToString() + @",
    ConfShowRateNameIfPackage=" + Utils.SQLBoolean(ConfShowRateNameIfPackage) + @",
    ConfCustomDescription=@ConfCustomDescription,
    AccomSummariseBy=" + AccomSummariseBy.ToString() + @",
    AccomDisplayInvoiceLineAs=" + AccomDisplayInvoiceLineAs.ToString() + @",
    AccomShowRateNameIfPackage=" + Utils.SQLBoolean(AccomShowRateNameIfPackage) + @",
    AccomCustomDescription=@AccomCustomDescription,
    NonAccomSummariseBy=" + NonAccomSummariseBy.ToString() + @",
    NonAccomDisplayInvoiceLineAs=" + NonAccomDisplayInvoiceLineAs.ToString() + @",
    NonAccomShowRateNameIfPackage=" + Utils.SQLBoolean(NonAccomShowRateNameIfPackage) + @",
    NonAccomCustomDescription=@NonAccomCustomDescription,
    PayExpSummariseBy=" + PayExpSummariseBy.ToString() + @",
    PayExpDisplayInvoiceLineAs=" + PayExpDisplayInvoiceLineAs.ToString() + @",
    PDFShowSummary=" + Utils.SQLBoolean(PDFShowSummary) + @",
    PDFShowSubTotal=" + Utils.SQLBoolean(PDFShowSubTotal) + @",
    PDFShowCustomHeader=" + Utils.SQLBoolean(PDFShowCustomHeader) + @" 
WHERE 
    SetupID=" + SetupID.ToString();
            }
            
            // Fall back option, insert it we couldn't update.
            else
            {
                // The new ID is stored on the object before the insert runs, so later Saves update
                // this row; it is set even if the insert then fails.
                SetupID = SdlSequence.GetNextValue("SdConfInvoiceSetup");

                // Only the insert path fills empty descriptions, and it uses "Conference" rather
                // than the constructor's "Venue Hire"; an update writes an empty or null
                // description as given.
                if (String.IsNullOrEmpty(ConfCustomDescription))
                    ConfCustomDescription = "Conference";

                if (String.IsNullOrEmpty(AccomCustomDescription))
                    AccomCustomDescription = "Accommodation";

                if (String.IsNullOrEmpty(NonAccomCustomDescription))
                    NonAccomCustomDescription = "Extras";

                // Both the column list and the VALUES list follow the same 25-column order as the
                // SELECT in Load, with the descriptions appearing as parameter names.
                mSql =
@"INSERT INTO SdConfInvoiceSetup 
(
    SetupID,
    ConfDetailedDesc ,
    AccomDetailedDesc,
    SummarisePOSTrans,
    ConfPackagesSummariseBy,
    ConfPackagesExclLevy,
    AccomPackagesSummariseBy,
    AccomPackagesExclLevy,
    ConfSummariseBy,
    ConfDisplayInvoiceLineAs,
    ConfShowRateNameIfPackage,
    ConfCustomDescription,
    AccomSummariseBy,
    AccomDisplayInvoiceLineAs,
    AccomShowRateNameIfPackage,
    AccomCustomDescription,
    NonAccomSummariseBy,
    NonAccomDisplayInvoiceLineAs,
    NonAccomShowRateNameIfPackage,
    NonAccomCustomDescription,
    PayExpSummariseBy,
    PayExpDisplayInvoiceLineAs,
    PDFShowSummary,
    PDFShowSubTotal,
    PDFShowCustomHeader
)
VALUES 
(" +   SetupID.ToString() + "," + 
      Utils.SQLBoolean(ConfDetailedDesc) + "," +
      Utils.SQLBoolean(AccomDetailedDesc) + "," + 
      Utils.SQLBoolean(SummarisePOSTrans) + "," +
      ConfPackagesSummariseBy.ToString() + "," + 
      Utils.SQLBoolean(ConfPackagesExclLevy) + "," +
      AccomPackagesSummariseBy.ToString() + "," + 
      Utils.SQLBoolean(AccomPackagesExclLevy) + "," +
      ConfSummariseBy.ToString() + "," + 
      ConfDisplayInvoiceLineAs.ToString() + "," +
      Utils.SQLBoolean(ConfShowRateNameIfPackage) + "," + 
      "@ConfCustomDescription," +
      AccomSummariseBy.ToString() + "," + 
      AccomDisplayInvoiceLineAs.ToString() + "," +
      Utils.SQLBoolean(AccomShowRateNameIfPackage) + "," + 
      "@AccomCustomDescription," +
      NonAccomSummariseBy.ToString() + "," + 
      NonAccomDisplayInvoiceLineAs.ToString() + "," +
      Utils.SQLBoolean(NonAccomShowRateNameIfPackage) + "," + 
      "@NonAccomCustomDescription," +
      PayExpSummariseBy.ToString() + "," + 
      PayExpDisplayInvoiceLineAs.ToString() + "," +
      Utils.SQLBoolean(PDFShowSummary) + "," + 
      Utils.SQLBoolean(PDFShowSubTotal) + "," + 
      Utils.SQLBoolean(PDFShowCustomHeader) +
")";
            }

            try
            {
                using (SqlConnection mConnection = Utils.newConnection())
                {
                    using (SqlCommand mCommand = new SqlCommand(mSql, mConnection))
                    {
                        // All three parameters are added whichever statement was built, since both
                        // the UPDATE and the INSERT reference them; a null description is
                        // converted to DBNull.Value so it is sent as SQL NULL.
                        mCommand.Parameters.AddWithValue("@ConfCustomDescription", (object)ConfCustomDescription ?? DBNull.Value);
                        mCommand.Parameters.AddWithValue("@AccomCustomDescription", (object)AccomCustomDescription ?? DBNull.Value);
                        mCommand.Parameters.AddWithValue("@NonAccomCustomDescription", (object)NonAccomCustomDescription ?? DBNull.Value);
                        mConnection.Open();
                        // ExecuteNonQuery returns the affected row count, so 0 gives false and 1
                        // or more gives true.
                        mResult = (mCommand.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in opening or executing are wrapped with the table name; building the SQL
                // text and drawing the sequence value happen before this try.
                throw new Exception("Could not save SdConfInvoiceSetup",  ex);
            }

            return mResult;
        }

        #endregion Public members
    }
}
