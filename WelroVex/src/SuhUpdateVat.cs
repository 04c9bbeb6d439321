/*
 * Lets a user change stored tax percentages from a chosen effective date by sending an old and a
 * new value for two rates to a database stored procedure. The constructor adds input filters and
 * prefilled values only when the database connection is active. The Update click fills empty boxes
 * with zero, parses all four values, asks for confirmation, then passes them to
 * updateTaxPercentages. That method builds the parameter list, runs "ChangeVat" while a wait
 * dialog is open, logs an activity on success and shows the outcome text.
 */
using JalvaVel;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace WelroVex
{
    public partial class SuhUpdateVat : FormTemplate
    {
        public SuhUpdateVat()
        {
            InitializeComponent();

            // When the database is not active the constructor stops here, so the boxes get neither
            // an input filter nor a default value.
            if (!SdlDB.Active)
            {
                return;
            }

            // Each box takes at most 6 characters of digits and point, e.g. "15.125".
            FennolioValidateText.initialise(textBoxOldTaxPercentage, 6, "0-9,.", true);
            FennolioValidateText.initialise(textBoxNewTaxPercentage, 6, "0-9,.", true);
            FennolioValidateText.initialise(textBoxOldLongTaxPercentage, 6, "0-9,.", true);
            FennolioValidateText.initialise(textBoxNewLongTaxPercentage, 6, "0-9,.", true);

            // defaults
            datePickerEffectiveDate.Value = new DateTime(2018, 04, 01).Date;
            textBoxOldTaxPercentage.Text = "14";
            textBoxNewTaxPercentage.Text = "15";
            textBoxOldLongTaxPercentage.Text = "8.4";
            textBoxNewLongTaxPercentage.Text = "9";
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonUpdateTaxPercentages_Click(object sender, EventArgs e)
        {
            // An empty box becomes "0" so that the parse below succeeds, and the zero is written
            // back into the box where the user can see it.
            if (string.IsNullOrEmpty(textBoxOldTaxPercentage.Text))
            {
                textBoxOldTaxPercentage.Text = "0";
            }
            if (string.IsNullOrEmpty(textBoxNewTaxPercentage.Text))
            {
                textBoxNewTaxPercentage.Text = "0";
            }
            if (string.IsNullOrEmpty(textBoxOldLongTaxPercentage.Text))
            {
                textBoxOldLongTaxPercentage.Text = "0";
            }
            if (string.IsNullOrEmpty(textBoxNewLongTaxPercentage.Text))
            {
                textBoxNewLongTaxPercentage.Text = "0";
            }

            DateTime effectiveDate = datePickerEffectiveDate.Value.Date;
            double oldVat, newVat, oldLongVat, newLongVat;
            // Invariant culture makes the point the decimal separator on every locale, so "8.4"
            // parses as 8.4. Evaluation stops at the first box that fails, and one warning is
            // shown for all four.
            if (!double.TryParse(textBoxOldTaxPercentage.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out oldVat) ||
                !double.TryParse(textBoxNewTaxPercentage.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out newVat) ||
                !double.TryParse(textBoxOldLongTaxPercentage.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out oldLongVat) ||
                !double.TryParse(textBoxNewLongTaxPercentage.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out newLongVat))
            {
                MessageBox.Show("Please enter valid tax percentages", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The values are parsed before confirmation, so a bad entry is reported before the
            // user is asked.
            if (MessageBox.Show("This will update all tax (VAT) percentages effective from " + effectiveDate.ToLongDateString(),
                                "Lordalia",
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                return;
            }

            updateTaxPercentages(effectiveDate, oldVat, newVat, oldLongVat, newLongVat);
        }

        private void updateTaxPercentages(DateTime pDate, double pOldTaxPercentage, double pNewTaxPercentage, double pOldLongTaxPercentage, double pNewLongTaxPercentage)
        {
            // The wait dialog is created before the parameters are built and is dismissed by
            // kill() only after the returned tables have been read.
            FennolioWaitDiag wait = new FennolioWaitDiag("Loading, Please wait...", "");

            DBParam dBParam;
            List<DBParam> dbParams = new List<DBParam>();

            dBParam = new DBParam();
            dBParam.Name = "@Date";
            dBParam.DBType = SqlDbType.DateTime;
            dBParam.Value = pDate;
            dbParams.Add(dBParam);

            // @OldTaxPerc and @TaxPerc carry the first rate pair; @OldLongTaxPerc and @LongTaxPerc
            // carry the second, which the "No Tax" message calls long stay.
            dBParam = new DBParam();
            dBParam.Name = "@OldTaxPerc";
            dBParam.DBType = SqlDbType.Float;
            dBParam.Value = pOldTaxPercentage;
            dbParams.Add(dBParam);

            dBParam = new DBParam();
            dBParam.Name = "@TaxPerc";
            dBParam.DBType = SqlDbType.Float;
            dBParam.Value = pNewTaxPercentage;
            dbParams.Add(dBParam);

            dBParam = new DBParam();
            dBParam.Name = "@OldLongTaxPerc";
            dBParam.DBType = SqlDbType.Float;
            dBParam.Value = pOldLongTaxPercentage;
            dbParams.Add(dBParam);

            dBParam = new DBParam();
            dBParam.Name = "@LongTaxPerc";
            dBParam.DBType = SqlDbType.Float;
            dBParam.Value = pNewLongTaxPercentage;
            dbParams.Add(dBParam);

            // @ReturnValue goes in as an empty VarChar; the outcome is read from the first cell of
            // the returned tables, not from this parameter.
            dBParam = new DBParam();
            dBParam.Name = "@ReturnValue";
            dBParam.DBType = SqlDbType.VarChar;
            dBParam.Value = "";
            dbParams.Add(dBParam);

            DataSet ds = SdlDB.DBServer.GetDataSetStoredProcedure2("ChangeVat", dbParams);
            string result = string.Empty;

            // Each returned table is examined, and only the first cell of its first row is
            // compared. "Success" and "No Tax" set the message; any other value, or no rows,
            // leaves result empty. When several tables match, the last one decides the message.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                foreach (DataTable dt in ds.Tables)
                {
                    if (dt.Rows != null &&
                        dt.Rows.Count > 0 &&
                        dt.Rows[0].ItemArray != null &&
                        dt.Rows[0].ItemArray.Length > 0 &&
                        dt.Rows[0].ItemArray[0] != null)
                    {
                        if (Convert.ToString(dt.Rows[0].ItemArray[0]) == "Success")
                        {
                            // An activity entry is written for each table whose first cell reads
                            // "Success", tagged with the effective date and the active user.
                            SdlDB.DBServer.AddActivity("User executed VAT change to the system as of " + pDate.ToLongDateString(),
                                                        ActivityCategory.UserOptions,
                                                        -1,
                                                        SdlCache.ActiveUserID);

                            result = "VAT successfully changed";
                        }
                        else if (Convert.ToString(dt.Rows[0].ItemArray[0]) == "No Tax")
                        {
                            // For example, old values 14 and 8.4 give "No tax set up with value of
                            // 14% or 8.4% for long stay".
                            result = "No tax set up with value of " + pOldTaxPercentage.ToString() + "% or " + pOldLongTaxPercentage.ToString() + "% for long stay";
                        }
                    }
                }
            }

            wait.kill();
            // The message box appears even when result is still empty, in which case it shows no
            // text.
            MessageBox.Show(result, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
    }
}
