/*
 * Builds Excel key-statistics reports for the form. SQL is assembled from cached products,
 * accounts, referrals, reservation types, countries and market categories, together with the
 * form's check boxes and radio buttons, then run through SdlDB, and the results are written cell
 * by cell through mExcelView. The methods share the form's cursor fields mRow and mCol, which the
 * printing code advances as it writes, so the order of calls decides the layout.
 * getSelectedParametersString supplies the product and reservation-type filter that
 * KeyStatsYearlyPerMonth and printNationality splice into their WHERE clauses. The per-source
 * printers call printSource once per referral, type, pax count, account, country or category.
 * getDates sets up the shared date range, and printKeyStatTotals flushes the shared running
 * totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Structs;
using ShMSOffice;
using Control = System.Windows.Forms.Control;
using DateTimePicker = System.Windows.Forms.DateTimePicker;
using ZenviDex.Classes;
using ZenviDex.GeneratedReports;
namespace ZenviDex
{
    //Excel Report Form Template 
    public partial class SuhExcelForm : FormTemplate
    {
        //builds up reservations where condition
        private string getSelectedParametersString(string pTableAlias) {
            string ParametersString = "";
            // The alias is tested trimmed, but the dot is appended to the value as passed. An
            // empty alias therefore yields bare column names such as "ProductID = 5".
            if (!string.IsNullOrEmpty(pTableAlias.Trim()))
                pTableAlias += ".";
            // With no selected product types the loop is skipped, and the IS NULL branch below is
            // taken.
            if (AccProductTypes.AccProductTypes.Count > 0) {
                foreach (SdhProduct Product in SdlCache.Products) {
                    // Keeps active products whose type is accommodation, or conference when
                    // mIncludeConf is set. && binds tighter than ||, so mIncludeConf only gates
                    // the conference test.
                    if (Product.IsActive) {
                        //Accommodation type or Conference types
                        if (SdlCache.IsTypeAccommodation(Product.ProductTypeID)
                            || mIncludeConf && SdlCache.IsTypeConference(Product.ProductTypeID)) {
                            // Only types ticked in AccProductTypes are added, each as an OR term.
                            if (AccProductTypes.AccProductTypes.Contains(Product.ProductTypeID)) {
                                ParametersString += pTableAlias + "ProductID = " + Product.ProductID.ToString() + " OR ";
                            }
                        }
                    }
                }
            }
            // If no product qualified, the fragment falls back to requiring a null ProductID.
            if (!String.IsNullOrEmpty(ParametersString.Trim())) {
                // Removes the trailing " OR " (4 characters) and wraps the terms. For example,
                // alias "Z" with products 3 and 7 gives " AND (Z.ProductID = 3 OR Z.ProductID =
                // 7)".
                ParametersString = ParametersString.Substring(0, ParametersString.Length - 4);
                ParametersString = " AND (" + ParametersString + ")";
            }
            else
                ParametersString = " AND " + pTableAlias + "ProductID IS NULL";

            // Unless checkBoxInclCompTypes is ticked, SPContractRes reservations are excluded. An
            // alias containing "SdTransactions" skips this test.
            if(!checkBoxInclCompTypes.Checked && !pTableAlias.Contains("SdTransactions"))
                ParametersString += " AND " + pTableAlias + "ReservationTypeID <>" + ((int)SdhReservationTypeCode.SPContractRes).ToString();
            
            // Both branches start the result with " AND ", so callers append it straight after an
            // existing WHERE condition.
            return ParametersString;
        }
        /// <summary>
        /// Writes one month's two-column block: the month label merged over both columns on the row
        /// above mRow, then an "Amount" column (width 9, currency without decimals) and a "% C."
        /// column (width 5, whole numbers) on mRow. mCol ends two columns further right, so twelve
        /// calls starting at column 2 fill columns 2 to 25.
        /// </summary>
        private void printKeyStatsYearlyPerMonthHeader(string pSourceHeader) { 
            mExcelView.setCellValue(mRow - 1, mCol, pSourceHeader);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.mergeAndCenter(mRow - 1, mCol, mRow - 1, mCol + 1);
            mExcelView.setColWidth(mCol, 9);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormatCommaNoDecimals());
            mExcelView.setCellValue(mRow, mCol++, "Amount");
            mExcelView.setColWidth(mCol, 5);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
            mExcelView.setColFormat(mCol, "0");
            mExcelView.setCellValue(mRow, mCol++, "% C.");
        }
        /// <summary>
        /// Centres row 8 at the current column, whatever mRow is, then writes the header on mRow
        /// and advances mCol by one.
        /// </summary>
        private void printIncomeComparisonByMonthsHeaders(string pSourceHeader) {
            mExcelView.setCellAlignment(8, mCol, HorizontalAlignment.Center);
            mExcelView.setCellValue(mRow, mCol++, pSourceHeader.ToString());
        }
        //no parameters, the form set the parameters
        private void KeyStatsYearlyPerMonth()
        {
            // Builds a twelve-month grid with one sheet row per group of the chosen source. Each
            // month shows the transferred accommodation amount and its share, followed by a
            // per-group total and a row of column sums.
            string strSource = "";
            string strSourceIDField = "";
            string strSourceNameField = "";
            string strSubReport ="";
            // Resets the cursor to the top-left; printEstHeaderInfo and printReportName then move
            // mRow down. The totals formulas and the sort below start at row 7.
            mCol = mRow = 1;
            printEstHeaderInfo();
			
            // Snaps the start to the first of its month so @Date and the twelve month columns line
            // up with calendar months.
            mStartDate = new DateTime(mStartDate.Year, mStartDate.Month, 1);



         
            // The ticked radio button picks the grouping: a caption, the SQL column that
            // identifies a group, and a correlated subquery returning its display name, with
            // 'Unspecified' or 'Guest' for nulls. Fields on X refer to the reservation alias in
            // the main query; Nationality uses the shared contacts table instead.
            if (this.NationalityRadioButton.Checked)
            {
                strSource = "Nationality";
                strSourceIDField = SdlCache.GetSharedTableName("SdContacts") + ".CountryID";
                strSourceNameField = "isnull((select name from slcountries WITH (NOLOCK) where CountryID=" + SdlCache.GetSharedTableName("SdContacts") + ".CountryID), 'Unspecified')";
            }
            else
                if (this.BSourceRadioButton.Checked)
                {
                    strSource = "Business Source";
                    strSourceIDField = "X.ReferalID";
                    strSourceNameField = "isnull((select name from SdlReferals WITH (NOLOCK) where ReferalID=X.ReferalID), 'Unspecified')";
                }
                else
                    if (this.ResTypeRadioButton.Checked)
                    {
                        strSource = "Reservation Types";
                        strSourceIDField = "X.ReservationTypeID";
                        strSourceNameField = "isnull((select Code from SdlReservationTypes WITH (NOLOCK) where ReservationTypeID=X.ReservationTypeID), 'Unspecified')";
                    }
                    else
                        if (this.BookedByRadioButton.Checked)
                        {
                            strSource = "Booked By";
                            strSourceIDField = "X.Other_AccountID";
                            strSourceNameField = "isnull((select name from " + SdlCache.GetSharedTableName("SdAccounts") + " WITH (NOLOCK) where accountID=X.Other_AccountID), 'Guest')";
                        }
                        else
                            if (this.PayRespRadioButton.Checked)
                            {
                                strSource = "Payment Responsibility";
                                strSourceIDField = "X.Agent_AccountID";
                                strSourceNameField = "isnull((select name from " + SdlCache.GetSharedTableName("SdAccounts") + " WITH (NOLOCK) where accountID=X.Agent_AccountID), 'Guest')";

                            }
                            else
                                if (this.UserCatRadioButton.Checked)
                                {
                                    // This caption comes from the venue's ReservationText1 setting
                                    // rather than a fixed label.
                                    strSource = mActiveVenue.ReservationText1.Trim();
                                    strSourceIDField =  "X.MarketCategoryID";
                                    strSourceNameField = "isnull((select Name from SdlMarketCategories WITH (NOLOCK) where MarketCategoryID=X.MarketCategoryID), 'Unspecified')";
                                }
            // The title spans twelve months; a start in March 2024 gives "from March 2024 to
            // February 2025".
            printReportName(strSource + " from " + mStartDate.ToString("MMMM yyyy") + " to " + mStartDate.AddMonths(11).ToString("MMMM yyyy"));
            mExcelView.setRowFontBold(mRow);
            mExcelView.setRowFormatText(mRow++);
            mExcelView.setRowFormatText(mRow);
            mExcelView.setRowFontBold(mRow);
            // Column 1 holds group names; the twelve month blocks that follow occupy columns 2 to
            // 25.
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setColFontBold(mCol);
            mExcelView.setColFormatText(mCol++);
            for (int i = 0; i < 12; i++)
            {
                printKeyStatsYearlyPerMonthHeader(mStartDate.AddMonths(i).ToString("MMMM yyyy"));
            }


            decimal totalreservationrooms = 0;
            decimal total_romm_month = 0;
            decimal total_romm_month_percent = 0;
            // First free column after the month blocks is 1 + 12 × 2 + 1 = 26, so totals go in 26
            // and their percentage in 27.
            int total_column = 26;
            decimal total_romm_month_region = 0;
            decimal total_romm_month_percent_region = 0;
            // Sentinel meaning no group has been read yet; the loop compares it with each row's
            // group ID.
            int arrayIDsColumn = -2;
            // These hold the year and month of the CTE row being evaluated. They are spliced into
            // the correlated subqueries so each sum is per calendar month.
            string RowString = "(YEAR(mycte.DateValue))";
            string ColumnString = "(MONTH(mycte.DateValue))";
            // Correlated subquery summing non-cancelled, not-yet-transferred accommodation
            // transactions that came from a reservation, with ProductID above 1 and DateEffective
            // from the first to the last day of the CTE month. The source reservation Z must be
            // active, not a no-show, not cancelled and not a conference, must pass the product
            // filter, and must arrive or depart in the CTE year. The string ends inside the open
            // "in (", so callers add conditions and close the parentheses.
            string RoomNSqlEstimTransfers = "SELECT SUM(Amount) FROM SdTransactions WITH (NOLOCK)  INNER JOIN SdlProducts WITH (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes WITH (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdlProductTypes.ProductTypeType = " + ((int)SdhProductTypeType.Accommodation).ToString() +
                                            " AND SdTransactions.TransferedFrom_ReservationID IS NOT NULL AND SdTransactions.ProductID IS NOT NULL AND SdTransactions.ProductID>1 AND SdTransactions.IsTransferred=" + SdlDB.SQLBoolean(false) +
                                            " AND SdTransactions.DateEffective >= CONVERT(DATETIME, CONVERT(VARCHAR, " + RowString + ") + '-' + CONVERT(VARCHAR, " + ColumnString + ") + '-1')" +
                                            " AND SdTransactions.DateEffective <= DATEADD(DAY, -1, DATEADD(MONTH, 1, (CONVERT(DATETIME, CONVERT(VARCHAR, " + RowString + ") + '-' + CONVERT(VARCHAR, " + ColumnString + ") + '-1'))))" +
                                            " AND SdTransactions.TransferedFrom_ReservationID in (select Z.reservationid from sdreservations Z WITH (NOLOCK) INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C WITH (NOLOCK) ON C.ContactID = Z.ContactID where Z.IsActive=" + SdlDB.SQLBoolean(true) +
                                            " AND Z.NoShow=" + SdlDB.SQLBoolean(false) + " and Z.ReservationStatusID<>" + ((int)SdhStatusID.Cancelled).ToString() + " and Z.IsConference=" + SdlDB.SQLBoolean(false) +
                                            getSelectedParametersString("Z") + " and (YEAR(Z.DateArrival)=" + RowString + " OR YEAR(Z.DateDepart)=" + RowString + ")";
                
            // Recursive CTE yielding 12 month starts: @Date, then one month later while below
            // @Date + 12 months, e.g. 1 Mar 2024 through 1 Feb 2025. Column 0 adds a test that Z
            // arrives or departs in the CTE month and closes three parentheses; column 1 closes
            // two and keeps only the year test.
            string body = "WITH mycte AS (\t" +

                                          "SELECT CAST(@Date AS DATETIME) DateValue " +
                                          "UNION ALL " +
                                          "SELECT DATEADD(MONTH,1,DateValue) " +
                                          "FROM mycte " +
                                          "WHERE DATEADD(MONTH,1,DateValue) < DATEADD(MONTH,12,@Date)" +
                                          ") select (" +
                RoomNSqlEstimTransfers + " and (MONTH(Z.DateArrival)=" + ColumnString + " OR MONTH(Z.DateDepart)=" + ColumnString + "))),(" +
                RoomNSqlEstimTransfers + "))," + strSourceIDField + "," + ColumnString + " as Month," + RowString + " as YEAR";
                // Column 5 is the same month sum restricted to source reservations of the current
                // group. The ID field is rewritten to the subquery aliases (contacts table to C.,
                // X. to Z.), and it matches when both sides are null or both are equal.
                body = body + ",(" + RoomNSqlEstimTransfers
                + " and (MONTH(Z.DateArrival)=" + ColumnString + " OR MONTH(Z.DateDepart)=" + ColumnString + ")" +
                " and ((" + strSourceIDField.Replace(SdlCache.GetSharedTableName("SdContacts") + ".", "C.").Replace("X.", "Z.") + " is null and " + strSourceIDField + " is null) or " +
                "(" + strSourceIDField.Replace(SdlCache.GetSharedTableName("SdContacts") + ".", "C.").Replace("X.", "Z.") + " is not null and " + strSourceIDField + " is not null and " + strSourceIDField.Replace(SdlCache.GetSharedTableName("SdContacts") + ".", "C.").Replace("X.", "Z.") + "=" + strSourceIDField + ")" +
                ")))";
                // The join places each reservation X in its departure month and in its arrival
                // month. An arrival earlier in the start year is moved to the start month, and an
                // arrival in an earlier year is moved to the start year. Reservations must overlap
                // the year from @Date. Grouping includes the exact arrival and departure dates, so
                // one group can return several rows for the same month. Ordering by the group ID
                // keeps each group's rows together, which the loop below relies on.
                body += "," + strSourceNameField + 
                " FROM mycte INNER JOIN SdReservations X WITH (NOLOCK) ON ((MONTH(mycte.DateValue)=(CASE WHEN ((MONTH(X.DateArrival) < MONTH(@Date)) AND (YEAR(X.DateArrival) = YEAR(@Date))) THEN MONTH(@Date) ELSE MONTH(X.DateArrival) END)) AND (YEAR(mycte.DateValue)=(CASE WHEN YEAR(X.DateArrival) < YEAR(@Date) THEN YEAR(@Date) ELSE YEAR(X.DateArrival) END))) OR ((MONTH(mycte.DateValue) = MONTH(X.DateDepart)) AND (YEAR(mycte.DateValue) = YEAR(X.DateDepart))) " +
                "INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " WITH (NOLOCK) ON " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = X.ContactID where X.IsActive=" + SdlDB.SQLBoolean(true) +
                " AND X.NoShow=" + SdlDB.SQLBoolean(false) + " and X.ReservationStatusID<>" + ((int)SdhStatusID.Cancelled).ToString() + " and X.IsConference=" + SdlDB.SQLBoolean(false) +
                " and X.DateArrival <= DATEADD(YEAR, 1, @Date) and X.DateDepart >= @Date " +
                getSelectedParametersString("X") + //has to be X. for the sum Because it's filtering by SdReservations 
                " group by " + strSourceIDField + ", YEAR(X.DateArrival), MONTH(X.DateArrival), YEAR(mycte.DateValue), MONTH(mycte.DateValue), YEAR(X.DateDepart), MONTH(X.DateDepart), X.DateDepart, X.DateArrival order by " + strSourceIDField + ", YEAR(X.DateArrival), MONTH(X.DateArrival)";

            strSubReport = body;

            try
            {
                List<DBParam> mParams = new List<DBParam>();
                // @Date is the only bound parameter; every other filter is spliced into the SQL
                // text.
                mParams.Add(new DBParam { Name = "@Date", DBType = System.Data.SqlDbType.DateTime, Value = mStartDate.Date });
                
                // Column order read here: 0 = month total for the filtered reservations, 1 = total
                // for the row's month, 2 = group ID, 3 = month, 4 = year, 5 = group's
                // month amount, 6 = group name. Changing the SELECT list shifts all of these.
                DataTable reportRows = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(strSubReport, mParams));
                // Keyed by month start, later rows overwrite earlier ones, so each distinct
                // month's column 1 value enters the grand total once.
                Dictionary<DateTime, decimal> monthTotals = new Dictionary<DateTime, decimal>();
                foreach (DataRow monthRow in reportRows.Rows)
                    monthTotals[new DateTime(Convert.ToInt32(monthRow[4]), Convert.ToInt32(monthRow[3]), 1)] = SdlDB.SQLGetDecimal(monthRow[1]);
                // Grand total over distinct months; each group's total percentage is divided by
                // it.
                total_romm_month_percent_region = monthTotals.Values.Sum();
                HashSet<DateTime> addedMonths = new HashSet<DateTime>();
                foreach (DataRow rowItem in reportRows.Rows)
                {
                    //define column start reset on new entry of cell per year
                    mCol = 1;
                    // Column 0 is the month total that divides this row's amount for its
                    // percentage.
                    totalreservationrooms =  SdlDB.SQLGetDecimal(rowItem[0]);
                    int idSourceIDField = SdlDB.SQLGetId(rowItem[2]);
                    int month = Convert.ToInt32(rowItem[3]);
                    int year = Convert.ToInt32(rowItem[4]);
                    total_romm_month_region = SdlDB.SQLGetDecimal(rowItem[5]); 
                    //if idSourceIDField has changed since last call
                    if (arrayIDsColumn != idSourceIDField)
                    {
                        //if not the first call
                        if (arrayIDsColumn != -2)
                        {
                            // Flushes the previous group's total and its share of the grand total
                            // before a new row starts. A grand total of zero or less is replaced
                            // by 1 as the divisor.
                            mExcelView.setCellValue(mRow, total_column, total_romm_month);
                            mExcelView.setCellValue(mRow, total_column + 1, total_romm_month / (total_romm_month_percent_region <= 0 ? 1 : total_romm_month_percent_region) * 100);
                        }
                        //reset variables
                        total_romm_month = 0;
                        addedMonths.Clear();
                        // Each new group starts on the next sheet row, so the first group lands
                        // one row below the column headers.
                        mRow++;//row print increment
                        arrayIDsColumn = idSourceIDField;
                        //set Agent name column
                        mExcelView.setCellValue(mRow, 1, SdlDB.SQLGetString(rowItem[6]));
                    }
                    DateTime tdt = new DateTime(year, month, 1);
                    //if year = started year
                    if (mStartDate.Year == tdt.Year)
                    {
                        // Start-year months map by month offset: with a March start, June gives 2
                        // + (6 - 3) × 2 = 8.
                        mCol = 2 + (tdt.Month - mStartDate.Month) * 2;//defining target column 
                    }
                    else
                    {
                        // Following-year months continue after December: with a March start,
                        // February gives 2 + (12 - 3 + 2) × 2 = 24, the twelfth block.
                        mCol = 2 + (12 - mStartDate.Month + tdt.Month) * 2;
                    }
                    // Running total across the group's months; repeated rows for the same month
                    // overwrite the cell and are added only once here.
                    if (addedMonths.Add(tdt))
                        total_romm_month += total_romm_month_region;
                    // Repeated rows for one month write the same cell again, and the latest value
                    // stays.
                    mExcelView.setCellValue(mRow, mCol++, total_romm_month_region); //mCol is displayed here not for the overall print
                    // Share of the month total; for example, 300 of 1200 gives 25. A divisor of
                    // zero or less is replaced by 1.
                    total_romm_month_percent = (total_romm_month_region / (totalreservationrooms <= 0 ? 1 : totalreservationrooms) * 100);
                    mExcelView.setCellValue(mRow, mCol, total_romm_month_percent);
                }
                //il y avait un trou ici et je l'ai comblé avec ces 2 lignes pour eviter une erreur hors champ de ligne
                mExcelView.setCellValue(mRow, total_column, total_romm_month);
                // Writes the last group's percentage, since the group-change test inside the loop
                // never fires for it.
                mExcelView.setCellValue(mRow, total_column + 1, total_romm_month / (total_romm_month_percent_region <= 0 ? 1 : total_romm_month_percent_region) * 100);
                
                //print totals per category/group
                mExcelView.setCellValue(++mRow, 1, "Total");
                mExcelView.setColWidth(total_column, 11);
                mExcelView.setColWidth(total_column + 1, 5);
                // Labels the total columns on fixed row 6, directly above the first data row 7.
                mExcelView.setCellValue(6, total_column, "Total");
                mExcelView.setCellValue(6, total_column + 1, "Total");
                mExcelView.setColAlignment(total_column, HorizontalAlignment.Right);
                mExcelView.setColAlignment(total_column + 1, HorizontalAlignment.Right);
                mExcelView.setColFormat(total_column, mExcelView.getCurrencyFormatCommaNoDecimals());
                mExcelView.setColFormat(total_column + 1, "0");
                //define formula on last row for totals
                mCol = 2;
                // Thirteen pairs cover columns 2 to 27, the twelve month blocks plus the two total
                // columns. Each formula sums rows 7 to the row above Total.
                for (int i = 0; i < 13; i++)
                {
                    // mCol is read for the target cell and the range start before the
                    // post-increment, so both ends of the range name the same column.
                    mExcelView.setCellFormula1(mRow, mCol, "=Sum(" + mExcelView.getCellName(7, mCol) + ":" + mExcelView.getCellName(mRow - 1, mCol++) + ")");
                    mExcelView.setCellFormula1(mRow, mCol, "=Sum(" + mExcelView.getCellName(7, mCol) + ":" + mExcelView.getCellName(mRow - 1, mCol++) + ")");
                }
                mExcelView.setPageOrientation(true);
                mExcelView.setActiveSheetName(strSource);
                // Sorts the group rows 7 to mRow - 1 across columns 1 to 27 by the total column,
                // leaving the Total row in place.
                mExcelView.Sort(7, 1, mRow - 1, 27, total_column, false);
                mExcelView.setBordersThin(7, 1, mRow, total_column + 1, Color.Black, ShMSOffice.ClosedXML.BorderSide.xlEdgeBottom);
                mExcelView.FitToPage();
            }
            catch (Exception ex)
            {
                // Rewraps any failure with the same message and keeps the original as the inner
                // exception.
                throw new Exception(ex.Message, ex);
            }
        }
        /// <summary>
        /// Sets the shared date range, fills mDateArray with each day from start to end inclusive,
        /// and builds mDateArrayString as a comma list of quoted short dates.
        /// </summary>
        private void getDates(DateTime pStartDate, DateTime pEndDate)
        {
            mDateArrayString = "";
            mStartDate = pStartDate;
            mEndDate = pEndDate;
            // Inclusive day count: 1 Mar 2024 to 3 Mar 2024 subtracts 29 Feb from 3 Mar, giving 3.
            // The count is 0 only when the end is the day before the start, and negative for
            // earlier ends, in which case mDateArray is not reassigned.
            mPeriod = mEndDate.Date.Subtract(mStartDate.AddDays(-1).Date).Days;
            if (mPeriod >= 0)
            {
                if (mPeriod == 0)
                {
                    mDateArray = new DateTime[1];
                    mDateArray[0] = mStartDate.Date;
                    mDateArrayString = mStartDate.ToString("dd/MM/yyyy");
                }
                else
                {
                    mDateArray = new DateTime[mPeriod];
                    for (int i = 0; i < mPeriod; i++)
                    {
                        mDateArray[i] = mStartDate.AddDays(i).Date;
                        mDateArrayString += "'" + mDateArray[i].ToShortDateString() + "',";
                    }
                }
            }
            // Strips the comma that follows the last quoted date in the multi-day case.
            if (mDateArrayString.Length > 1)
                mDateArrayString = mDateArrayString.Remove(mDateArrayString.Length - 1, 1);
        }
        //print total report values
        private void printKeyStatTotals() {
            // Writes the eight running totals in bold from column 3 onward on the current row,
            // then zeroes them. It leaves one blank row before the next output and returns mCol to
            // column 1.
            mCol = 3;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol,mTotalRoomNights); mCol++;
            mExcelView.setCellValue(mRow, mCol,mTotalBedNights); mCol++;
            mExcelView.setCellValue(mRow, mCol,mTotalAdults); mCol++;
            mExcelView.setCellValue(mRow, mCol,mTotalChild1); mCol++;
            mExcelView.setCellValue(mRow, mCol,mTotalChild2); mCol++;
            mExcelView.setCellValue(mRow, mCol,mTotalChild3); mCol++;
			mExcelView.setCellValue(mRow, mCol,mTotalReturnBN); mCol++;
			mExcelView.setCellValue(mRow,mCol,mTotalStatsAmount); mCol++;
            mTotalBedNights= mTotalRoomNights = mTotalAdults= mTotalChild1= mTotalChild2= mTotalChild3 = 0;
            mTotalReturnBN = 0;
            mTotalStatsAmount = 0;
            mRow++; mRow++;
            mCol = 1;
        }

        /// <summary>
        /// One printSource call per cached referral, passing its ID and the ReferalID column name
        /// with empty filters.
        /// </summary>
        private void printReferal() {
            foreach (SdlReferal Referal in SdlCache.Referals) {
                printSource(false, Referal.ReferalID.ToString(), "ReferalID", Referal.Name, "", "");
            }
        }
        /// <summary>
        /// Same pattern for cached reservation types, labelled by their Code.
        /// </summary>
        private void printReservationType() {
            foreach (SdlReservationType Type in SdlCache.ResTypes) {
                printSource(false, Type.ReservationTypeID.ToString(), "ReservationTypeID", Type.Code, "", "");
            }
        }
        /// <summary>
        /// Six rows for exactly 0 to 5 guests, counting adults plus the three child counts.
        /// </summary>
        private void printReservationPax() {
            int i;
            for (i = 0; i < 6; i++) {
                printSource(false, "", "", "Pax per Room = " + i.ToString(), " AND (SdReservations.Adults + SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) = " + i.ToString(), "");
            }
            // i is declared outside the loop, so its final value 6 drives the catch-all ">= 6"
            // row.
            printSource(false, "", "", "Pax per Room >= " + i.ToString(), " AND (SdReservations.Adults + SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) >= " + i.ToString(), "");
        }
        //Print Payment Responsibility
        private void printPayResponsibility(string pSelectedParametersString) {
            // A "Guest" row comes first, for reservations with no agent account. Its " IS NULL "
            // ID is the value getAccountNumber treats as empty.
            printSource(false, " IS NULL ", "Agent_AccountID", "Guest", "AND SdReservations.Agent_AccountID IS NULL", "");
            // Then one row per cached account with a positive ID; only these rows receive
            // pSelectedParametersString.
            for (int i = 0; i < SdlCache.Accounts.Count; i++) {
                if (SdlCache.Accounts[i].mAccountID > 0)
                    printSource(false, SdlCache.Accounts[i].mAccountID.ToString(), "Agent_AccountID", SdlCache.Accounts[i].mName, "", pSelectedParametersString);
            }
        }
        //Print Booked By
        private void printBookedBy(string pSelectedParametersString) {
            // Same layout as payment responsibility, keyed on Other_AccountID.
            printSource(false, " IS NULL ", "Other_AccountID", "Guest","AND SdReservations.Other_AccountID IS NULL", "");
            for (int i = 0; i < SdlCache.Accounts.Count; i++) {
                if (SdlCache.Accounts[i].mAccountID > 0)
                    printSource(false, SdlCache.Accounts[i].mAccountID.ToString(), "Other_AccountID", SdlCache.Accounts[i].mName, "", pSelectedParametersString);
            }
        }
        // print Nationality
        private void printNationality()
        {
            String mysqlInitString = "";
            List<int> reservationFolios = null;
            String reservationFoliosString = "";
            String print = "";
            // Only countries with an active, non-cancelled reservation at this venue overlapping
            // the range are candidates for a row.
            int[] mCountryIDs = selectDistinctCountryIDs(mStartDate, mEndDate);
            
            for (int i = 0; i < mCountryIDs.Length; i++)
            {
                reservationFolios = null;
                reservationFoliosString = "";
                // The filter combines the country with the product and reservation-type fragment,
                // using the full SdReservations table name as the alias.
                mysqlInitString = " AND " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID = " + mCountryIDs[i].ToString() + getSelectedParametersString("SdReservations");

                // The reservation IDs found become an explicit IN list passed to printSource.
                reservationFolios = getFoliosFromRes(mStartDate, mEndDate, true, mysqlInitString);
                if (reservationFolios != null)
                {
                    foreach (int element in reservationFolios) reservationFoliosString += element + ",";
                    // A country whose filtered query returns no reservation produces no row.
                    if (!String.IsNullOrEmpty(reservationFoliosString.Trim()))
                    {
                        reservationFoliosString = reservationFoliosString.Remove(reservationFoliosString.Length - 1, 1);
                
                        // Linear search of the cached countries for the display name of this ID.
                        for (int j = 0; j < SdlCache.Countries.Count; j++) { if (mCountryIDs[i] == SdlCache.Countries[j].ID) { print = SdlCache.Countries[j].Name; break; } }

                        printSource(false, "", "", print, " AND SdReservations.ReservationID in ( " + reservationFoliosString + " )", "");
                    }
                }
            }
        }
        /// <summary>
        /// The whole section is skipped when market categories are not cached.
        /// </summary>
        private void printUserCats() {
            if (SdlCache.MarketCategories != null)
            {
                foreach (SdlMarketCategory MarketCategory in SdlCache.MarketCategories)
                {
                    printSource(false, MarketCategory.MarketCategoryID.ToString(), "MarketCategoryID", MarketCategory.Name, "", "");
                }
            }
        }

        /// <summary>
        /// Returns IDs of reservations overlapping the range (departing after the start and
        /// arriving by the end) that match pIsActive, are not conference rooms, no-shows, temp
        /// storage or cancelled, and belong to the active venue. pWhereStr is appended after that
        /// and must begin with AND.
        /// </summary>
        private List<int> getFoliosFromRes(DateTime pStartDate, DateTime pEndDate, bool pIsActive, String pWhereStr)
        {
            List<int> IDs = new List<int>();
            pEndDate = pEndDate.Date.AddDays(1).AddSeconds(-1);

            string strSql =
                "SELECT ReservationID FROM SdReservations  WITH (NOLOCK) INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " WITH (NOLOCK) ON  " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID WHERE " +
                " DateDepart > @DateArrival " +
                " AND DateArrival<= @DateDepart " +
                " AND SdReservations.IsActive=" + SdlDB.SQLBoolean(pIsActive) +
                " AND IsConfRoom=" + SdlDB.SQLBoolean(false) +
                " AND SdReservations.NoShow=" + SdlDB.SQLBoolean(false) +
                " AND SdReservations.TempStorage=" + SdlDB.SQLBoolean(false) +
                " AND SdReservations.VenueID=" + SdlCache.ActiveVenueID.ToString() +
                " AND SdReservations.ReservationStatusID <> " + ((int)SdhStatusID.Cancelled).ToString() + " " + pWhereStr;

            try
            {
                List<DBParam> mParams = new List<DBParam>();
                mParams.Add(new DBParam { Name = "@DateArrival", DBType = System.Data.SqlDbType.DateTime, Value = pStartDate.Date });
                mParams.Add(new DBParam { Name = "@DateDepart", DBType = System.Data.SqlDbType.DateTime, Value = pEndDate.Date });


                foreach (DataRow rowItem in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(strSql, mParams)).Rows)
                {
                    IDs.Add(SdlDB.SQLGetId(rowItem[0]));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return IDs;
        }

        /// <summary>
        /// Distinct contact country IDs across active, non-cancelled reservations at the active
        /// venue overlapping the range. This query uses fewer filters than getFoliosFromRes, so a
        /// country can be listed yet yield no reservations there.
        /// </summary>
        private int[] selectDistinctCountryIDs(DateTime pStartDate, DateTime pEndDate)
        {
            List<int> IDs = new List<int>();
            string ColumnsStr = "";
            string FromStr = " FROM " + SdlCache.GetSharedTableName("SdContacts") + "  WITH (NOLOCK) INNER JOIN SdReservations WITH (NOLOCK) ON  " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID WHERE " +
                                                    " DateDepart > @DateArrival" +
                                                    " AND DateArrival<= @DateDepart " +
                                                    " AND SdReservations.IsActive=" + SdlDB.SQLBoolean(true) +
                                                    " AND SdReservations.ReservationStatusID <> " + ((int)SdhStatusID.Cancelled).ToString() +
                                                    " AND SdReservations.VenueID=" + SdlCache.ActiveVenueID.ToString();
            ColumnsStr = "SELECT DISTINCT " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID " + FromStr;
            
            try
            {
                List<DBParam> mParams = new List<DBParam>();
                mParams.Add(new DBParam { Name = "@DateArrival", DBType = System.Data.SqlDbType.DateTime, Value = pStartDate.Date });
                mParams.Add(new DBParam { Name = "@DateDepart", DBType = System.Data.SqlDbType.DateTime, Value = pEndDate.Date });

                foreach (DataRow rowItem in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(ColumnsStr, mParams)).Rows)
                {
                    IDs.Add(SdlDB.SQLGetId(rowItem[0]));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return IDs.ToArray();
        }


        /// <summary>
        /// Sums non-cancelled transactions transferred from a non-cancelled reservation, excluding
        /// conference product types and ProductID 1 or less. It counts only the active venue, with
        /// DateEffective from the start date to midnight of the end date. pWhereStr is spliced in
        /// and must start with AND or be empty.
        /// </summary>
        public static decimal getAccomAmountSum(DateTime pStartDate, DateTime pEndDate, String pWhereStr, Boolean pEffectiveDate)
        {
            decimal mSum = 0;
            String strSql = "";
            strSql = "SELECT SUM(Amount) FROM SdTransactions  WITH (NOLOCK) INNER JOIN SdReservations WITH (NOLOCK) ON SdTransactions.TransferedFrom_ReservationID =SdReservations.ReservationID " +
                                            " INNER JOIN SdlProducts WITH (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes WITH (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID" +
                                            " WHERE SdlProductTypes.ProductTypeType <> " + ((int)SdhProductTypeType.Conference).ToString() +
                                            " AND SdTransactions.TransferedFrom_ReservationID IS NOT NULL AND SdTransactions.ProductID IS NOT NULL AND SdTransactions.ProductID>1" +
                                            " AND SdTransactions.Cancel_TransactionID IS NULL" +
                                            " AND SdTransactions.VenueID=" + SdlCache.ActiveVenueID.ToString() +
                                            " AND SdReservations.ReservationStatusID <> " + ((int)SdhStatusID.Cancelled).ToString() + " " + pWhereStr;

            strSql = strSql + " AND SdTransactions.DateEffective >= @StartDate AND SdTransactions.DateEffective <= @EndDate";

            try
            {
                List<DBParam> mParams = new List<DBParam>();
                mParams.Add(new DBParam { Name = "@StartDate", DBType = System.Data.SqlDbType.DateTime, Value = pStartDate.Date });
                mParams.Add(new DBParam { Name = "@EndDate", DBType = System.Data.SqlDbType.DateTime, Value = pEndDate.Date });

                // SUM returns a single row, whose value is null when nothing matches.
                foreach (DataRow rowItem in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(strSql, mParams)).Rows)
                {
                    mSum += SdlDB.SQLGetDecimal(rowItem[0]);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return mSum;
        }
        
        //get account number from account id
        public static String getAccountNumber(String pAccountID)
        {
            String sAccountNumber = string.Empty;
            if (String.IsNullOrEmpty(pAccountID) || pAccountID.Trim() == "IS NULL")
                return sAccountNumber;
            String strSql = "SELECT AccountNumber FROM SdAccounts (NOLOCK) WHERE AccountID=@AccountID";
            try
            {
                List<DBParam> mParams = new List<DBParam>();
                // The ID is bound as a trimmed NVarChar parameter rather than spliced into the
                // SQL.
                mParams.Add(new DBParam { Name = "@AccountID", DBType = System.Data.SqlDbType.NVarChar, Value = pAccountID.Trim() });
                DataTable recordSet = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(strSql, mParams));
                if (recordSet != null && recordSet.Rows != null && recordSet.Rows.Count > 0)
                {
                    // If several rows come back, the last one read wins.
                    foreach (DataRow rowItem in recordSet.Rows)
                    {
                        sAccountNumber = SdlDB.SQLGetString(rowItem[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return sAccountNumber;
        }
    }
}
