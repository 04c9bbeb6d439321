/*
 * Builds key operating statistics reports into an Excel view, writing through the shared cursor
 * mRow/mCol. KeyStatsYearly lays out six sections, each with twelve monthly column groups. For
 * each row and month it sets mStartDate and mEndDate to that calendar month and calls printSource.
 * printSource queries room nights, bed nights, return-guest count and accommodation amount, writes
 * them at the cursor and adds them into the shared mTotal fields. The yearly method moves those
 * shared totals into per-month arrays, zeros them and ends each section with printYKeyStatTotals.
 * KeyStatsCheckBoxes prints a single period instead, choosing its sections from check boxes. Every
 * writer advances the cursor, so call order fixes the sheet layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Structs;
using static JalvaVel.LordaliaWCF.Enums;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using ShMSOffice;

namespace ZenviDex
{
    public partial class SuhExcelForm : FormTemplate
    {
        /// <summary>
        /// Writes the yearly report: a title, two note rows, then six sections. Each section has a
        /// month header row, a stats header row carrying the section title, one data row per item
        /// and a totals row. Every month of every row is computed on its own through printSource.
        /// printSource reads the period from the fields mStartDate/mEndDate, which are rewritten
        /// before each call, rather than taking it as parameters.
        /// </summary>
        private void KeyStatsYearly()
        {
            DateTime lDate;
            DateTime lStartDate;
            DateTime lEndDate;

            int[] lDistinctIDs = new int[] { };
            // Running totals per month offset i (0 to 11), matching the twelve column groups.
            // Every section zeroes them before use and prints them through printYKeyStatTotals.
            int[] lTotalBedNights = new int[12];
            int[] lTotalRoomNights = new int[12];
            decimal[] lTotalStatsAmount = new decimal[12];

            // The window runs from the same day one year back to today. The month columns come
            // from lStartDate.AddMonths(0..11), each as a whole calendar month. So they cover the
            // month a year ago through last month, and the first group also includes days before
            // lStartDate.
            lEndDate = DateTime.Today;
            lStartDate = lEndDate.AddYears(-1);

            // Resets the cursor to row 1, column 1. The header helpers and setCellValue calls
            // below write at mRow/mCol, and mRow is advanced by hand after each note line.
            mRow = mCol = 1;
            printEstHeaderInfo();
            printReportName("Yearly Key Operating Statistics from " + lStartDate.ToString("dd/MM/yyyy") + " to " + lEndDate.ToString("dd/MM/yyyy"));
            mExcelView.setCellValue(mRow, mCol, "Statistics are of past year"); mRow += 1;
            mExcelView.setCellValue(mRow, mCol, "Statistics that includes pax information, bed nights, room nights and accommodation values for the user selection."); mRow += 1;

            mRow++;
            string lWhere = "";
            List<int> lReservationIDs = null;
            string lIDs = "";

            string lCountry = "";

            int[] lCountryIDs = null;

            // Nationalities
            mCol = 2;
            // Month headers start at column 2, leaving column 1 for row labels. This first section
            // labels months as abbreviated name plus year; the later sections use the full month
            // name only.
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                printMonthHeader(lDate.ToString("MMM") + lDate.ToString(" yyyy"));
            }
            mRow++;

            mCol = 2;
            // printYearlyStatsHeader fills the row after the month names, and mRow then moves past
            // it. That is why the section title below is written at mRow - 1, in column 1 of that
            // header row, and the whole row is made bold.
            printYearlyStatsHeader();
            mRow += 1;

            for (int i = 0; i < 12; i += 1)
            {
                // The arrays are reused by all six sections, so each section zeroes them first.
                // Without this, a section's totals row would include the previous section's
                // figures.
                lTotalBedNights[i] = lTotalRoomNights[i] = 0;
                lTotalStatsAmount[i] = 0;
            }

            lWhere = "";
            lReservationIDs = null;
            lIDs = "";
            lCountry = "";
            lCountryIDs = null;
            // Only countries returned for the whole year window get a row. Each ID is matched to
            // its name by a linear search of the cached country list.
            lCountryIDs = selectDistinctCountryIDs(lStartDate, lEndDate);
            mExcelView.setRowFontBold(mRow - 1);
            mExcelView.setCellValue(mRow - 1, 1, "Nationality");
            for (int j = 0; j < lCountryIDs.Length; j += 1)
            {
                for (int i = 0; i < SdlCache.Countries.Count; i += 1)
                {
                    if (lCountryIDs[j] == SdlCache.Countries[i].ID)
                    {
                        lCountry = SdlCache.Countries[i].Name;
                        break;
                    }
                }
                // Each data row starts with its label in column 1, then the month groups from
                // column 2. When mReportName is KeyStatisticsYearly a group is three cells (room
                // nights, bed nights, amount). So month i starts at column 2 + 3i; for example,
                // month 4 starts at column 14.
                mCol = 1;
                mExcelView.setCellValue(mRow, 1, lCountry);
                mCol += 1;
                for (int i = 0; i < 12; i += 1)
                {
                    lReservationIDs = null;
                    lIDs = "";
                    // The country test uses the contact's CountryID on the shared contacts table,
                    // followed by the selected parameters. The matching reservations are collected
                    // here for the month and then passed to printSource as an ID list.
                    lWhere = " AND " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID = " + lCountryIDs[j] + getSelectedParametersString("SdReservations");
                    lDate = lStartDate.AddMonths(i);
                    // The month range is the 1st to the last day, found as the 1st of the
                    // following month minus one day. For example, that gives the 30th for a 30-day
                    // month and the 28th or 29th for February.
                    mStartDate = new DateTime(lDate.Year, lDate.Month, 1);

                    mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                    mEndDate = mEndDate.AddMonths(1);
                    mEndDate = mEndDate.AddDays(-1);

                    // getFoliosFromRes gets the month and the country filter. An empty result
                    // sends this month to the zero-fill branch below.
                    lReservationIDs = getFoliosFromRes(mStartDate, mEndDate, true, lWhere);
                    if (lReservationIDs.Count > 0)
                    {
                        // Append reservation IDs
                        foreach (int lResID in lReservationIDs)
                        {
                            // IDs are joined with a trailing comma, so 12 and 40 give "12,40,".
                            // The comma is stripped below to "12,40" before the list goes inside
                            // IN ( ).
                            lIDs += lResID.ToString() + ",";
                        }

                        if (!string.IsNullOrEmpty(lIDs.Trim()))
                        {
                            // remove the last comma.
                            lIDs = lIDs.Remove(lIDs.Length - 1, 1);

                            // printSource returns false when the month has no room nights for
                            // these reservations, and then writes nothing. The three zeros keep
                            // the following months in their own columns.
                            if (!printSource(true, "", "", lCountry, " AND SdReservations.ReservationID in ( " + lIDs + " )"))
                            {

                                for (int k = 0; k < 3; k += 1)
                                {
                                    mExcelView.setCellValue(mRow, mCol, 0);
                                    mCol++;
                                }
                            }
                            // A false return from printSource adds nothing to the shared totals.
                            // They are zeroed right after each addition, so the next month's
                            // addition holds only that month's figures.
                            lTotalBedNights[i] += mTotalBedNights;
                            lTotalRoomNights[i] += mTotalRoomNights;
                            lTotalStatsAmount[i] += mTotalStatsAmount;

                            mTotalRoomNights = mTotalBedNights = 0;
                            mTotalStatsAmount = 0;
                        }
                    }
                    else
                    {
                        // No reservations matched this country in the month, so printSource is
                        // skipped and the group is zero-filled.
                        for (int k = 0; k < 3; k += 1)
                        {
                            mExcelView.setCellValue(mRow, mCol, 0);
                            mCol++;
                        }

                    }

                }

                // One row per country; the totals row then lands on the row after the last
                // country.
                mRow++;
            }
            // printYKeyStatTotals writes at the current row without moving it. The two increments
            // below leave one blank row before the next section's month headers.
            printYKeyStatTotals(lTotalBedNights, lTotalRoomNights, lTotalStatsAmount);

            mRow++;
            mRow++;

            // Business source
            mCol = 2;
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                printMonthHeader(lDate.ToString("MMMM"));
            }
            mRow++;

            mCol = 2;
            printYearlyStatsHeader();
            mRow += 1;

            for (int i = 0; i < 12; i += 1)
            {
                lTotalBedNights[i] = lTotalRoomNights[i] = 0;
                lTotalStatsAmount[i] = 0;
            }
            // Referal IDs are collected from reservations overlapping the whole year. Rows follow
            // the cached referal list order, and only referals whose ID appears are printed, so a
            // referal unused in the window gets no row.
            lDistinctIDs = getDistinctIDs(lStartDate, lEndDate, "SdReservations.ReferalID");
            mExcelView.setRowFontBold(mRow - 1);
            mExcelView.setCellValue(mRow - 1, 1, "Business Source");

            if (lDistinctIDs != null)
            {
                for (int j = 0; j < SdlCache.Referals.Count; j += 1)
                {
                    if (lDistinctIDs.Contains(SdlCache.Referals[j].ReferalID))
                    {
                        mCol = 1;
                        mExcelView.setCellValue(mRow, 1, SdlCache.Referals[j].Name);
                        mCol += 1;
                        for (int i = 0; i < 12; i += 1)
                        {
                            lDate = lStartDate.AddMonths(i);
                            mStartDate = new DateTime(lDate.Year, lDate.Month, 1);

                            mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                            mEndDate = mEndDate.AddMonths(1);
                            mEndDate = mEndDate.AddDays(-1);

                            // With an empty pWhere, printSource builds the filter from the field
                            // name and ID. For example, "ReferalID" and "7" give " AND
                            // SdReservations.ReferalID = 7", followed by the selected parameters
                            // string.
                            if (!printSource(true, SdlCache.Referals[j].ReferalID.ToString(), "ReferalID", SdlCache.Referals[j].Name, ""))
                            {
                                for (int k = 0; k < 3; k += 1)
                                {
                                    mExcelView.setCellValue(mRow, mCol, 0);
                                    mCol++;
                                }
                            }
                            lTotalBedNights[i] += mTotalBedNights;
                            lTotalRoomNights[i] += mTotalRoomNights;
                            lTotalStatsAmount[i] += mTotalStatsAmount;

                            mTotalRoomNights = mTotalBedNights = 0;
                            mTotalStatsAmount = 0;
                        }
                        mRow++;
                    }
                }
            }
            printYKeyStatTotals(lTotalBedNights, lTotalRoomNights, lTotalStatsAmount);

            mRow++;
            mRow++;

            // Reservation Type
            mCol = 2;
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                printMonthHeader(lDate.ToString("MMMM"));
            }
            mRow++;

            mCol = 2;
            printYearlyStatsHeader();
            mRow += 1;

            for (int i = 0; i < 12; i += 1)
            {
                lTotalBedNights[i] = lTotalRoomNights[i] = 0;
                lTotalStatsAmount[i] = 0;
            }
            // Same pattern as business source, keyed on ReservationTypeID; rows are labelled with
            // the cached type Code.
            lDistinctIDs = getDistinctIDs(lStartDate, lEndDate, "SdReservations.ReservationTypeID");
            mExcelView.setRowFontBold(mRow - 1);
            mExcelView.setCellValue(mRow - 1, 1, "Reservation Type");
            for (int j = 0; j < SdlCache.ResTypes.Count; j += 1)
            {
                if (lDistinctIDs != null && lDistinctIDs.Contains(SdlCache.ResTypes[j].ReservationTypeID))
                {
                    mCol = 1;
                    mExcelView.setCellValue(mRow, 1, SdlCache.ResTypes[j].Code);
                    mCol += 1;
                    for (int i = 0; i < 12; i += 1)
                    {
                        lDate = lStartDate.AddMonths(i);
                        mStartDate = new DateTime(lDate.Year, lDate.Month, 1);
                        mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                        mEndDate = mEndDate.AddMonths(1);
                        mEndDate = mEndDate.AddDays(-1);
                        if (!printSource(true, SdlCache.ResTypes[j].ReservationTypeID.ToString(), "ReservationTypeID", SdlCache.ResTypes[j].Code, ""))
                        {
                            for (int k = 0; k < 3; k += 1)
                            {
                                mExcelView.setCellValue(mRow, mCol, 0);
                                mCol++;
                            }
                        }
                        lTotalBedNights[i] += mTotalBedNights;
                        lTotalRoomNights[i] += mTotalRoomNights;
                        lTotalStatsAmount[i] += mTotalStatsAmount;

                        mTotalRoomNights = mTotalBedNights = 0;
                        mTotalStatsAmount = 0;
                    }
                    mRow++;
                }
            }
            printYKeyStatTotals(lTotalBedNights, lTotalRoomNights, lTotalStatsAmount);
            mRow++;
            mRow++;

            // Guest Pax (Otherwise known as Reservation Pax)
            mCol = 2;
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                printMonthHeader(lDate.ToString("MMMM"));
            }
            mRow++;

            mCol = 2;
            printYearlyStatsHeader();
            mRow += 1;

            for (int i = 0; i < 12; i += 1)
            {
                lTotalBedNights[i] = lTotalRoomNights[i] = 0;
                lTotalStatsAmount[i] = 0;
            }

            mExcelView.setRowFontBold(mRow - 1);
            mExcelView.setCellValue(mRow - 1, 1, "Reservation Pax");

            // Rows for total party size 0 to 5 (adults plus the three child counts) use an
            // equality filter. Six and above are grouped into the single row written after this
            // loop.
            for (int j = 0; j < 6; j += 1)
            {
                mCol = 1;
                // printSource uses pFieldName only outside yearly mode, so in this report only
                // this column 1 label shows.
                mExcelView.setCellValue(mRow, 1, "Pax per Room  = " + j.ToString());
                mCol += 1;
                for (int i = 0; i < 12; i += 1)
                {
                    lDate = lStartDate.AddMonths(i);
                    mStartDate = new DateTime(lDate.Year, lDate.Month, 1);
                    mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                    mEndDate = mEndDate.AddMonths(1);
                    mEndDate = mEndDate.AddDays(-1);
                    if (!printSource(true, "", "", "Pax per Room  = " + j.ToString(), " AND (SdReservations.Adults + SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3)  = " + j.ToString()))
                    {
                        for (int k = 0; k < 3; k += 1)
                        {
                            mExcelView.setCellValue(mRow, mCol, 0);
                            mCol++;
                        }
                    }
                    lTotalBedNights[i] += mTotalBedNights;
                    lTotalRoomNights[i] += mTotalRoomNights;
                    lTotalStatsAmount[i] += mTotalStatsAmount;

                    mTotalRoomNights = mTotalBedNights = 0;
                    mTotalStatsAmount = 0;
                }
                mRow++;
            }
            // The open-ended row takes every reservation with six or more guests. Together with
            // the six rows above it covers every non-negative party size.
            mCol = 1;
            mExcelView.setCellValue(mRow, 1, "Pax per Room  >= 6");
            mCol += 1;

            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                mStartDate = new DateTime(lDate.Year, lDate.Month, 1);
                mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                mEndDate = mEndDate.AddMonths(1);
                mEndDate = mEndDate.AddDays(-1);
                if (!printSource(true, "", "", "Pax per Room >= 6", " AND (SdReservations.Adults + SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) >= 6"))
                {
                    for (int k = 0; k < 3; k += 1)
                    {
                        mExcelView.setCellValue(mRow, mCol, 0);
                        mCol++;
                    }
                }
                lTotalBedNights[i] += mTotalBedNights;
                lTotalRoomNights[i] += mTotalRoomNights;
                lTotalStatsAmount[i] += mTotalStatsAmount;

                mTotalRoomNights = mTotalBedNights = 0;
                mTotalStatsAmount = 0;
            }
            // This row is written outside the loop, so the cursor is advanced by hand before the
            // totals row.
            mRow++;
            printYKeyStatTotals(lTotalBedNights, lTotalRoomNights, lTotalStatsAmount);
            mRow++;
            mRow++;

            // Booked By 
            mCol = 2;
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                printMonthHeader(lDate.ToString("MMMM"));
            }
            mRow++;

            mCol = 2;
            printYearlyStatsHeader();
            mRow += 1;

            for (int i = 0; i < 12; i += 1)
            {
                lTotalBedNights[i] = lTotalRoomNights[i] = 0;
                lTotalStatsAmount[i] = 0;
            }
            mCol = 1;
            mExcelView.setRowFontBold(mRow - 1);
            mExcelView.setCellValue(mRow - 1, 1, "Booked By");
            // The "Guest" row counts reservations without an Other_AccountID. Its condition comes
            // through pWhere, so the " IS NULL " value is not used in the filter.
            mExcelView.setCellValue(mRow, 1, "Guest");

            mCol += 1;
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                mStartDate = new DateTime(lDate.Year, lDate.Month, 1);

                mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                mEndDate = mEndDate.AddMonths(1);
                mEndDate = mEndDate.AddDays(-1);

                if (!printSource(true, " IS NULL ", "Other_AccountID", "Guest", "AND SdReservations.Other_AccountID IS NULL"))
                {
                    for (int k = 0; k < 3; k += 1)
                    {
                        mExcelView.setCellValue(mRow, mCol, 0);
                        mCol++;
                    }
                }

                lTotalBedNights[i] += mTotalBedNights;
                lTotalRoomNights[i] += mTotalRoomNights;
                lTotalStatsAmount[i] += mTotalStatsAmount;

                mTotalRoomNights = mTotalBedNights = 0;
                mTotalStatsAmount = 0;
            }
            mRow++;

            // Unlike the referal and type sections, every cached account with a positive ID gets a
            // row, whether or not it has stays in the window. Months without room nights show
            // zeros.
            for (int j = 0; j < SdlCache.Accounts.Count; j += 1)
            {
                if (SdlCache.Accounts[j].mAccountID > 0)
                {
                    mCol = 1;
                    mExcelView.setCellValue(mRow, 1, SdlCache.Accounts[j].mName);
                    mCol += 1;
                    for (int i = 0; i < 12; i += 1)
                    {
                        lDate = lStartDate.AddMonths(i);
                        mStartDate = new DateTime(lDate.Year, lDate.Month, 1);
                        mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                        mEndDate = mEndDate.AddMonths(1);
                        mEndDate = mEndDate.AddDays(-1);
                        if (!printSource(true, SdlCache.Accounts[j].mAccountID.ToString(), "Other_AccountID", SdlCache.Accounts[j].mName, ""))
                        {
                            for (int k = 0; k < 3; k += 1)
                            {
                                mExcelView.setCellValue(mRow, mCol, 0);
                                mCol++;
                            }
                        }
                        lTotalBedNights[i] += mTotalBedNights;
                        lTotalRoomNights[i] += mTotalRoomNights;
                        lTotalStatsAmount[i] += mTotalStatsAmount;

                        mTotalRoomNights = mTotalBedNights = 0;
                        mTotalStatsAmount = 0;
                    }
                    mRow++;
                }
            }
            printYKeyStatTotals(lTotalBedNights, lTotalRoomNights, lTotalStatsAmount);


            mRow++;
            mRow++;

            // Payment Responsibility
            mCol = 2;
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                printMonthHeader(lDate.ToString("MMMM"));
            }
            mRow++;

            mCol = 2;
            printYearlyStatsHeader();
            mRow += 1;

            for (int i = 0; i < 12; i += 1)
            {
                lTotalBedNights[i] = lTotalRoomNights[i] = 0;
                lTotalStatsAmount[i] = 0;
            }
            mCol = 1;
            mExcelView.setRowFontBold(mRow - 1);
            mExcelView.setCellValue(mRow - 1, 1, "Payment Responsibility");
            mExcelView.setCellValue(mRow, 1, "Guest");

            mCol += 1;
            for (int i = 0; i < 12; i += 1)
            {
                lDate = lStartDate.AddMonths(i);
                mStartDate = new DateTime(lDate.Year, lDate.Month, 1);

                mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                mEndDate = mEndDate.AddMonths(1);
                mEndDate = mEndDate.AddDays(-1);

                // Same layout as Booked By, but keyed on Agent_AccountID; the "Guest" row takes
                // reservations without an agent account.
                if (!printSource(true, " IS NULL ", "Agent_AccountID", "Guest", "AND SdReservations.Agent_AccountID IS NULL"))
                {
                    for (int k = 0; k < 3; k += 1)
                    {
                        mExcelView.setCellValue(mRow, mCol, 0);
                        mCol++;
                    }
                }

                lTotalBedNights[i] += mTotalBedNights;
                lTotalRoomNights[i] += mTotalRoomNights;
                lTotalStatsAmount[i] += mTotalStatsAmount;

                mTotalRoomNights = mTotalBedNights = 0;
                mTotalStatsAmount = 0;
            }
            mRow++;

            // Every positive-ID account is listed again, this time matched on Agent_AccountID.
            for (int j = 0; j < SdlCache.Accounts.Count; j += 1)
            {
                if (SdlCache.Accounts[j].mAccountID > 0)
                {
                    mCol = 1;
                    mExcelView.setCellValue(mRow, 1, SdlCache.Accounts[j].mName);
                    mCol += 1;
                    for (int i = 0; i < 12; i += 1)
                    {
                        lDate = lStartDate.AddMonths(i);
                        mStartDate = new DateTime(lDate.Year, lDate.Month, 1);
                        mEndDate = new DateTime(lDate.Year, lDate.Month, 1);
                        mEndDate = mEndDate.AddMonths(1);
                        mEndDate = mEndDate.AddDays(-1);
                        if (!printSource(true, SdlCache.Accounts[j].mAccountID.ToString(), "Agent_AccountID", SdlCache.Accounts[j].mName, ""))
                        {
                            for (int k = 0; k < 3; k += 1)
                            {
                                mExcelView.setCellValue(mRow, mCol, 0);
                                mCol++;
                            }
                        }
                        lTotalBedNights[i] += mTotalBedNights;
                        lTotalRoomNights[i] += mTotalRoomNights;
                        lTotalStatsAmount[i] += mTotalStatsAmount;

                        mTotalRoomNights = mTotalBedNights = 0;
                        mTotalStatsAmount = 0;
                    }
                    mRow++;
                }
            }


            // Closes the last section; no blank rows follow because nothing else is written.
            printYKeyStatTotals(lTotalBedNights, lTotalRoomNights, lTotalStatsAmount);

        }

        /// <summary>
        /// Writes one bold "Totals" row at mRow: the label in column 1, then for each month room
        /// nights, bed nights and amount. This is the same order printSource uses, so each total
        /// sits under its column. mRow is left unchanged, and mCol ends past the last group.
        /// </summary>
        private void printYKeyStatTotals(int[] pTotalBedNights, int[] pTotalRoomNights, decimal[] pTotalStatsAmount)
        {
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, "Totals");
            mCol += 1;
            for (int i = 0; i < 12; i += 1)
            {
                mExcelView.setCellValue(mRow, mCol, pTotalRoomNights[i]);
                mCol++;
                mExcelView.setCellValue(mRow, mCol, pTotalBedNights[i]);
                mCol++;
                mExcelView.setCellValue(mRow, mCol, pTotalStatsAmount[i]);
                mCol++;
            }
        }

        /// <summary>
        /// Writes one stats cell group for the period mStartDate..mEndDate and returns whether any
        /// room nights were found. In yearly mode it writes only rooms, bed nights and amount at
        /// the cursor. Otherwise it writes a full row starting with pFieldName in column 1 and then
        /// advances mRow. The filter is pWhere when given, or else an equality on pFieldDBName.
        /// Either is followed by pSelectedParametersString, or by getSelectedParametersString when
        /// that string is empty.
        /// </summary>
        private bool printSource(bool pIsYearlyReport, string pFieldID, string pFieldDBName, string pFieldName, string pWhere, string pSelectedParametersString = "")
        {

            bool lIsRC = false;
            int lRooms = 0;
            int lBedNights = 0;

            int lAdults = 0;
            int lChild1 = 0;
            int lChild2 = 0;
            int lChild3 = 0;
            int lReturnBN = 0;

            decimal lAmount = 0;

            // getDates gets the same period before the day loop, which walks mDateArray.
            getDates(mStartDate, mEndDate);

            // Base filter for every query below: active, not a no-show, not cancelled, and in the
            // active venue.
            string lWhere = " SdReservations.IsActive=" + SdlDB.SQLBoolean(true) + " AND SdReservations.NoShow=" + LANREVO.SdlDB.SQLBoolean(false) + " AND SdReservations.ReservationStatusID <> " + ((int)eReservationStatus.Canceled).ToString() + " AND SdReservations.VenueID=" + SdlCache.ActiveVenueID;
            if (pWhere.Length > 0)
            {
                // pWhere is inserted after a space, so callers may start it with "AND" and no
                // leading blank, as the Booked By and Payment Responsibility calls do.
                lWhere += " " + pWhere + (string.IsNullOrEmpty(pSelectedParametersString) ? getSelectedParametersString("SdReservations") : pSelectedParametersString);
            }
            else
            {
                lWhere += " AND SdReservations." + pFieldDBName + " = " + pFieldID + (string.IsNullOrEmpty(pSelectedParametersString) ? getSelectedParametersString("SdReservations") : pSelectedParametersString);
            }

            // do Bedn nights for each day , as this includes the bednights
            DateTime lDate;
            // Bed and room nights are counted one day at a time, with both date arguments set to
            // that day and conferences excluded. So a stay counts only for days inside the period.
            // For example, 2 adults and 1 child present on 3 of the period's days add 9 bed
            // nights.
            for (int k = 0; k < mDateArray.Length; k++)
            {
                lDate = mDateArray[k];
                lBedNights += getPax("Adults + Child1 + Child2 + Child3", lDate, lDate,
                    "WHERE " + lWhere + " AND SdReservations.IsConference=" + SdlDB.SQLBoolean(false) +
                    " AND DateDepart> @DateArrival AND DateArrival<= @DateDepart");

                lRooms += getRoomNight("SdReservations", lDate, lDate, true, " AND " + lWhere + " AND SdReservations.IsConference=" + SdlDB.SQLBoolean(false) + " AND SdReservations.ReservationStatusID <> " + ((int)eReservationStatus.Canceled).ToString());
            }
            // Rooms alone decide whether anything is written. A zero room count returns false with
            // no cells and no totals added, even if bed nights or an amount would be non-zero.
            if (lRooms > 0)
            {
                lIsRC = true;
                if (!pIsYearlyReport)
                {
                    // include the  number of guests in the  stats for key statistics but not the yearly statistics
                    getPaxAll(mStartDate, mEndDate, "WHERE " + lWhere + " AND (DateDepart > @DateArrival AND DateArrival<= @DateDepart)", out lAdults, out lChild1, out lChild2, out lChild3);
                }
                // The return-guest count and the accommodation amount each cover the whole period
                // in one query, not day by day.
                lReturnBN = getReturnBN(mStartDate, mEndDate, " AND " + lWhere + " AND (DateDepart > @DateArrival AND DateArrival<= @DateDepart)");
                lAmount = getAccomAmountSum(mStartDate, mEndDate, " AND " + lWhere, false);
                // When VAT is to be excluded, returnAmountExclVat reduces the amount in place.
                if (!checkBoxIncludeVAT.Checked)
                {
                    returnAmountExclVat(ref lAmount);
                }

                if (!pIsYearlyReport)
                {
                    mCol = 1;
                    mExcelView.setCellValue(mRow, mCol, pFieldName);
                    mCol += 1;
                }
                // Account-based rows get the account number, formatted as text; other rows get an
                // empty cell. When mReportName is KeyStatisticsYearly the cursor does not move
                // past this cell. The room count then overwrites it, which keeps a yearly group
                // three cells wide.
                if ((pFieldDBName == "Other_AccountID") || (pFieldDBName == "Agent_AccountID"))
                {
                    mExcelView.setCellFormatText(mRow, mCol);
                    mExcelView.setCellValue(mRow, mCol, getAccountNumber(pFieldID));
                }
                else
                {
                    mExcelView.setCellValue(mRow, mCol, string.Empty);
                }
                if (mReportName != ReportName.KeyStatisticsYearly)
                {
                    mCol++;
                }

                // Outside yearly mode the cells after the label and account run: rooms, bed
                // nights, adults, child1, child2, child3, return count, amount.
                mExcelView.setCellValue(mRow, mCol, lRooms);
                mCol++;
                mExcelView.setCellValue(mRow, mCol, lBedNights); mCol++;

                if (!pIsYearlyReport)
                {
                    mExcelView.setCellValue(mRow, mCol, lAdults); mCol++;
                    mExcelView.setCellValue(mRow, mCol, lChild1); mCol++;
                    mExcelView.setCellValue(mRow, mCol, lChild2); mCol++;
                    mExcelView.setCellValue(mRow, mCol, lChild3); mCol++;
                    mExcelView.setCellValue(mRow, mCol, lReturnBN); mCol++;
                }
                mExcelView.setCellValue(mRow, mCol, lAmount); mCol++;
                if (!pIsYearlyReport)
                {
                    mRow++;
                }
                // Bed nights, rooms, amount and the return count go into the shared totals on each
                // call that found rooms. The yearly report moves the first three into its monthly
                // arrays and then zeros them.
                this.mTotalBedNights += lBedNights;
                this.mTotalRoomNights += lRooms;
                if (!pIsYearlyReport)
                {
                    // Do not show total Net Beds if this is for the yearly statistics
                    this.mTotalAdults += lAdults;
                    this.mTotalChild1 += lChild1;
                    this.mTotalChild2 += lChild2;
                    this.mTotalChild3 += lChild3;
                }
                this.mTotalStatsAmount += lAmount;
                this.mTotalReturnBN += lReturnBN;
            }

            return (lIsRC);
        }

        /// <summary>
        /// Counts reservation-contact links of reservations overlapping pStartDate..pEndDate whose
        /// contact appears in more than one link in SxReservationContacts. The subquery has no
        /// venue, status or date filter. pWhere is rewritten from "SdReservations." to the R alias,
        /// so printSource's filter applies to the joined reservation.
        /// </summary>
        private int getReturnBN(DateTime pStartDate, DateTime pEndDate, string pWhere)
        {
            int lReturnBN = 0;

            string lsql = "";

            string lWhere = " WHERE R.IsActive=" + SdlDB.SQLBoolean(true) +
                                    " AND R.ReservationStatusID <> " + ((int)eReservationStatus.Canceled).ToString() +
                                    " AND R.VenueID=" + SdlCache.ActiveVenueID + " AND R.DateDepart > @DateArrival AND R.DateArrival <= @DateDepart " + pWhere.Replace("SdReservations.", "R.");

            lsql = "SELECT COUNT(*) FROM SxReservationContacts RC WITH (NOLOCK) INNER JOIN SdReservations R ON R.ReservationID = RC.ReservationID" + lWhere + " AND ((SELECT COUNT(*) FROM SxReservationContacts WHERE SxReservationContacts.ContactID=RC.ContactID) > 1)";


            try
            {
                List<DBParam> pParams = new List<DBParam>();
                pParams.Add(new DBParam() { Name = "@DateArrival", DBType = SqlDbType.DateTime, Value = pStartDate.Date });
                pParams.Add(new DBParam() { Name = "@DateDepart", DBType = SqlDbType.DateTime, Value = pEndDate.Date });


                // COUNT(*) yields a single row; the loop sums column 0 of whatever rows come back.
                // Both date parameters are bound to the date part only.
                DataTable lDataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(lsql, pParams));
                foreach (DataRow lDataRow in lDataTable.Rows)
                {
                    lReturnBN += Convert.ToInt32(lDataRow[0]);
                }
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a new Exception with the same message and the original
                // as inner exception.
                throw new Exception(ex.Message, ex);
            }
            return (lReturnBN);
        }

        /// <summary>
        /// Removes VAT from the amount in place. Only the first accommodation tax is considered,
        /// and only when it is active. SdlCache.CalculateTax gives the tax portion, which is
        /// subtracted; for example, a result of 15 on 115 leaves 100. With no tax list, or an
        /// inactive first tax, the amount is unchanged.
        /// </summary>
        void returnAmountExclVat(ref decimal pAmountInclVat)
        {
            List<TaxInfo> lTaxInfos = SdlCache.GetExpenseTaxInfos((int)eExpenseType.Accommodation);
            decimal lVat = 0;
            if (lTaxInfos != null)
            {
                for (int i = 0; i < lTaxInfos.Count; i++)
                {
                    if (lTaxInfos[i].mIsActive && i == 0) // only calculate VAT for the first tax, not the second one
                    {
                        if (lTaxInfos[i].mIsActive)
                        {
                            lVat = SdlCache.CalculateTax(pAmountInclVat, lTaxInfos[i].mTaxID);
                        }
                    }
                }
            }
            pAmountInclVat -= lVat;
        }

        /// <summary>
        /// Returns the distinct non-null values of pFieldName across active, non-cancelled
        /// reservations of the active venue that overlap pDate1..pDate2. pFieldName is placed into
        /// the SQL as given, so it must be a column expression such as "SdReservations.ReferalID".
        /// </summary>
        private int[] getDistinctIDs(DateTime pDate1, DateTime pDate2, string pFieldName)
        {
            // create a list to include distinct results from the database
            List<int> lDistinctIDs = new List<int>();

            string lF = "";

            lF = "SELECT  DISTINCT " + pFieldName +
                 " FROM SdReservations  WITH (NOLOCK)" +
                 " WHERE SdReservations.VenueID=" + SdlCache.ActiveVenueID +
                 "   AND SdReservations.IsActive=" + SdlDB.SQLBoolean(true) +
                 "   AND SdReservations.DateDepart > @DateArrival AND SdReservations.DateArrival <= @DateDepart " +
                 "   AND SdReservations.ReservationStatusID <> " + ((int)eReservationStatus.Canceled).ToString() +
                 "   AND " + pFieldName + " IS NOT NULL";

            try
            {
                List<DBParam> pParams = new List<DBParam>();
                pParams.Add(new DBParam() { Name = "@DateArrival", DBType = SqlDbType.DateTime, Value = pDate1.Date });
                pParams.Add(new DBParam() { Name = "@DateDepart", DBType = SqlDbType.DateTime, Value = pDate2.Date });


                DataTable lDataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(lF, pParams));
                foreach (DataRow lDataRow in lDataTable.Rows)
                {
                    // Only values whose runtime type is Int32 are kept. No rows gives an empty
                    // array, never null; errors are rethrown as below.
                    if (lDataRow[0].GetType() == typeof(int))
                    {
                        lDistinctIDs.Add(SdlDB.SQLGetId(lDataRow[0]));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }


            return (lDistinctIDs.ToArray() );
        }

        /// <summary>
        /// Writes the single-period report for mStartDate..mEndDate, which must be set before the
        /// call. Each checked section prints a header, its rows, a totals line from
        /// printKeyStatTotals and a blank row, in a fixed order. Unchecked sections take no rows.
        /// </summary>
        private void KeyStatsCheckBoxes()
        {

            string lSelectedParametersString;

            mRow = mCol = 1;
            printEstHeaderInfo();
            printReportName("Key Operating Statistics for " + mStartDate.ToString("dd/MM/yyyy") + " to " + mEndDate.ToString("dd/MM/yyyy"));

            getDates(mStartDate, mEndDate);

            // The explanatory notes appear only for the KeyStatisticsCheckBox report; otherwise
            // sections follow the title directly.
            if (mReportName == ReportName.KeyStatisticsCheckBox)
            {
                mExcelView.setCellValue(mRow, mCol, "This reports selects all reservations where any part of the reservation falls within the start and end date to determine if it is included in the statistics"); mRow++;
                mExcelView.setCellValue(mRow, mCol, "The bed nights is calculated by the number of adults + number of children * the number of nights of the reservation. Only those days that fall within the period selected will be calculated"); mRow++;
                mExcelView.setCellValue(mRow, mCol, "The Return Guests column gets calculated by adding the bed nights for all reservations where the main guest has visited the venue on at least one previous occasion."); mRow++;
                mExcelView.setCellValue(mRow, mCol, "The amount displayed is the accommodation total of all reservations and excludes taxes."); mRow++;
                mRow++;
            }

            // Nationality
            if (NationalityCheckBox.Checked)
            {
                mCol = 1;
                printStatsDetailedHeader("Nationality");
                printNationality();
                printKeyStatTotals();
                mRow += 1;
                mCol = 1;
            }

            // Business Source
            if (BusinessCeckBox.Checked)
            {
                mCol = 1;
                printStatsDetailedHeader("Business Source");
                printReferal();
                printKeyStatTotals();
                mRow += 1;
                mCol = 1;
            }

            // Reservation Type
            if (ResTypeCheckBox.Checked)
            {
                printStatsDetailedHeader("Reservation Types");
                printReservationType();
                printKeyStatTotals();
                mRow += 1;
                mCol = 1;
            }

            // Reservation Pax
            if (ResPaxCheckBox.Checked)
            {
                printStatsDetailedHeader("Reservation Adult Pax");
                printReservationPax();
                printKeyStatTotals();
                mRow += 1;
                mCol = 1;
            }

            // The selected-parameters string is built at most once, and only when either account
            // section is checked, then passed to both printers. printSource treats an empty string
            // as a cue to call getSelectedParametersString itself.
            lSelectedParametersString = string.Empty;

            if ((BookedByCheckBox.Checked) || (RespCheckBox.Checked))
            {
                lSelectedParametersString = getSelectedParametersString("SdReservations");
            }

            // Booked By
            if (BookedByCheckBox.Checked)
            {
                printStatsDetailedHeader("Booked By");
                printBookedBy(lSelectedParametersString);
                printKeyStatTotals();
                mRow += 1;
                mCol = 1;
            }

            // Payment Responsibility
            if (RespCheckBox.Checked)
            {
                printStatsDetailedHeader("Payment Responsibility");
                printPayResponsibility(lSelectedParametersString);
                printKeyStatTotals();
                mRow += 1;
                mCol = 1;
            }

            // Report for user defined Categories
            if (UserCatCheckBox.Checked)
            {
                // The user category section is titled with the venue's ReservationText1, not a
                // fixed label.
                printStatsDetailedHeader(mActiveVenue.ReservationText1);
                printUserCats();
                printKeyStatTotals();
                mRow += 1;
                mCol = 1;
            }

        }
    }
}
