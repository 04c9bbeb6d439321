/*
 * Builds a spreadsheet report for the range picked in two date pickers. Reservations created in
 * the range come first, and reservations cancelled in the range follow below them. Two
 * near-identical SQL queries run through SdlDB.DBServer. One filters on DateCreated; the other
 * filters on CancelDate with IsActive false. Each row is written cell by cell into mExcelView
 * using the mRow, mCol and mCancelledRow counters, which the rest of the partial class shares. The
 * sheet is shown only once both sections are filled.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using ShMSOffice;
using JalvaVel;
using LanteLio;
using SharedUtils;
//This module is specialized due to the complexity that it has to combine reservations with cancelled reservations
namespace ZenviDex
{
public partial class SuhReservations : FormTemplate
{
#region "local functions"

/// <summary>
/// Expects mExcelView to be ready and mRow to point at the row just above where booking rows should
/// start. Any query failure propagates without the wrapping done at the end, because the queries
/// run before the try block.
/// </summary>
void BookingsAndCancellations() 
{
string lsTable = "";
DateTime startDate = StartDateTimePicker.Value;
DateTime endDate = EndDateTimePicker.Value;
string lsSql = "";
DataTable dtBookings;
DataTable dtCancellations;
string lsSql1 = "";
List<JalvaVel.LordaliaWCF.Structs.DBParam> Params;
JalvaVel.LordaliaWCF.Structs.DBParam dbp;

// Table names cannot be SQL parameters, so the shared contacts table name is spliced into the
// query text.
lsTable = SdlCache.GetSharedTableName("SdContacts"); 

// The write loops read every column by position through dr[0] to dr[14], so reordering or
// inserting SELECT columns shifts every cell. Columns 4 and 8 share the alias guest, which does no
// harm only because of this positional access. Columns 8 and 9 split the reservation's
// non-cancelled transactions by whether AccountID is null. The INNER JOIN leaves out reservations
// that have no matching referral row.
lsSql = "SELECT SdReservations.ReservationID,"+//0
"(SELECT Description from SdlProducts (NOLOCK) where ProductID = SdReservations.ProductID) as Description,"+//1
"SdReservations.DateArrival,"+//2
"SdReservations.DateDepart,"+//3
"(SELECT ISNULL("+lsTable+".Lastname,'') "+//4
"FROM "+lsTable+" (NOLOCK) "+
"WHERE " + lsTable + ".Contactid=SdReservations.ContactID) AS guest,"+
"SdReservations.Adults,"+//5
"(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children,"+//6
"(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account,"+//7
"(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest," + //8
"(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,"+//9
"(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.Cancel_UserID) AS username," +//10
"SdlReferals.Name,"+//11
"SdReservations.DateCreated,"+ //12
"CancelDate,CancelReason "+ //13:14
"FROM SdReservations (NOLOCK) "+
"INNER JOIN SdlReferals (NOLOCK) ON SdlReferals.ReferalID=SdReservations.ReferalID "+
"WHERE SdReservations.DateCreated>=@StartDate AND SdReservations.DateCreated<=@EndDate ORDER BY SdReservations.DateCreated ASC";


Params = new List<JalvaVel.LordaliaWCF.Structs.DBParam>();

dbp = new JalvaVel.LordaliaWCF.Structs.DBParam();
dbp.Name = "@StartDate";
dbp.DBType = SqlDbType.DateTime;
// Dropping the time part makes the range start at midnight of the chosen start day.
dbp.Value = startDate.Date;
Params.Add(dbp);

dbp = new JalvaVel.LordaliaWCF.Structs.DBParam();
dbp.Name = "@EndDate";
dbp.DBType = SqlDbType.DateTime;
// Any time picked on the end day becomes 23:59:59 of that day, so the whole last day falls inside
// the inclusive bound.
dbp.Value = endDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
Params.Add(dbp);

// The first table of the returned data set holds the bookings, in creation order.
dtBookings = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(lsSql,Params));


lsSql1 = "";
lsTable = SdlCache.GetSharedTableName("SdContacts"); 

// Same column layout as the bookings query, so both loops can use the same indexes. Rows are
// chosen by CancelDate within the range and IsActive false, which SdlDB.SQLBoolean renders as a
// literal in the SQL text.
lsSql1 = "SELECT SdReservations.ReservationID,"+//0
"(SELECT Description from SdlProducts (NOLOCK) where ProductID = SdReservations.ProductID) as Description,"+//1
"SdReservations.DateArrival,"+//2
"SdReservations.DateDepart,"+//3
"(SELECT ISNULL("+lsTable+".Lastname,'') "+//4
"FROM "+lsTable+" (NOLOCK) "+
"WHERE " + lsTable + ".Contactid=SdReservations.ContactID) AS guest,"+
"SdReservations.Adults,"+//5
"(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children,"+//6
"(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account,"+//7
"(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest," + //8
"(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,"+//9
"(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.Cancel_UserID) AS username," +//10
"SdlReferals.Name,"+//11
"SdReservations.DateCreated,"+ //12
"CancelDate,CancelReason "+ //13:14
"FROM SdReservations (NOLOCK) "+
"INNER JOIN SdlReferals (NOLOCK) ON SdlReferals.ReferalID=SdReservations.ReferalID "+
"WHERE SdReservations.CancelDate>=@Start AND SdReservations.CancelDate<=@End AND SdReservations.IsActive ="+ SdlDB.SQLBoolean(false) +" ORDER BY SdReservations.CancelDate ASC";

// A fresh list is built because this query names its parameters @Start and @End rather than
// @StartDate and @EndDate.
Params = new List<JalvaVel.LordaliaWCF.Structs.DBParam>();

dbp = new JalvaVel.LordaliaWCF.Structs.DBParam();
dbp.Name = "@Start";
dbp.DBType = SqlDbType.DateTime;
dbp.Value = startDate.Date;
Params.Add(dbp);

dbp = new JalvaVel.LordaliaWCF.Structs.DBParam();
dbp.Name = "@End";
dbp.DBType = SqlDbType.DateTime;
dbp.Value = endDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
Params.Add(dbp);

dtCancellations = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(lsSql1,Params));


try {
//++++++++++++++++++++++++bookings++++++++++++++++++++++++++++++
mRow++;

foreach(DataRow dr in dtBookings.Rows)
{
	// The column resets for each row, and every write uses mCol++. Column order on the sheet
	// therefore follows the order of the writes below.
	mCol = 1;

	//reservationno
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetId(dr[0]));

	//product
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(dr[1]));

	//DateArrival
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(dr[2]).ToString());

	//DateDepart
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(dr[3]).ToString());

	//Guest
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(dr[4]));

	//Pax
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetId(dr[5]));

	//Children
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Center);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetId(dr[6]));

	//Account
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	// An empty account name is shown as the word Guest.
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(dr[7])!="" ? SdlDB.SQLGetString(dr[7]) : "Guest");

	//Total
	mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDecimal(dr[8]));

	//CompTotal
	mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Right);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDecimal(dr[9]));

	//CancelledBy-blank
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(dr[10]));

	//Source
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(dr[11]));

	//DateCreated
	mExcelView.setCellAlignment(mRow, mCol, HorizontalAlignment.Left);
	mExcelView.setColFormat(mCol, "dd/MM/yyyy");
	mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(dr[12]).ToString());
	mRow++;
}

//+++++++++++++++++++++++++cancellations++++++++++++++++++++++++++++++
//write the headers and after create another auto incremental number
mCancelledRow = mRow;
printCancelledBookingsHeaderInfo();
// Moves past the row used by printCancelledBookingsHeaderInfo so data does not overwrite it.
mCancelledRow++;

foreach(DataRow dr in dtCancellations.Rows)
{
  // Only cancelled reservations with a non-empty CancelReason are written. Fetched rows without a
  // reason are skipped and leave no gap, since mCancelledRow advances only inside this block.
  if(SdlDB.SQLGetString(dr[14]) != "")
  {
	mCol = 1;

	//reservationno
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetId(dr[0]));

	//product
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetString(dr[1]));

	//DateArrival
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetDateTime(dr[2]).ToString());

	//DateDepart
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetDateTime(dr[3]).ToString());

	//Guest
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetString(dr[4]));

	//Pax
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Center);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetId(dr[5]));

	//Children
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Center);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetId(dr[6]));

	//Account
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetString(dr[7])!= "" ? SdlDB.SQLGetString(dr[7]) : "Guest");

	//Total
	mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Right);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetDecimal(dr[8]));

	//CompTotal
	mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Right);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetDecimal(dr[9]));

	//CancelledBy
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetString(dr[10]));

	//CancelledDate
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	// This section inserts CancelledDate and Reason after CancelledBy. Source and DateCreated
	// therefore sit two columns further right than in the booking section: 14 and 15 here, against
	// 12 and 13 above.
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetDateTime(dr[13]).ToString());

	//Reason
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetString(dr[14]));

	//Source
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetString(dr[11]));

	//DateCreated
	mExcelView.setCellAlignment(mCancelledRow, mCol, HorizontalAlignment.Left);
	// The date format lands on column 15 here, whereas the booking section set it on column 13.
	mExcelView.setColFormat(mCol, "dd/MM/yyyy");
	mExcelView.setCellValue(mCancelledRow, mCol++, SdlDB.SQLGetDateTime(dr[12]).ToString());

	mCancelledRow++;
  }
}

// The sheet is shown only after both sections are written.
mExcelView.showExcel();

}catch (Exception ex)
{
  // The original exception is kept as the inner exception, so its stack trace survives the
  // rethrow.
  throw new Exception(ex.Message,ex);
}
}
#endregion
}
}
