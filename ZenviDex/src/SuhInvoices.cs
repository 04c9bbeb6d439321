/*
 * Builds a spreadsheet report of invoices for the period in mStartDate and mEndDate, with one
 * currency column per product (or product type), levy, expense type and payment type, each group
 * closed by a Total column. getInvoices fetches the distinct category arrays, writes the heading
 * row at mRow and turns each category column into a correlated subquery, then hands the
 * comma-joined list to printInvoices. printInvoices runs one combined SELECT, writes a row per
 * invoice and a bold totals row beneath, advancing the shared mRow and mCol cursors on mExcelView.
 * The getInvDepartmental methods only assemble join and where fragments for
 * InvoiceDepartmentalTax.
 */
using System;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using LanteLio;

namespace ZenviDex
	{
	public partial class SuhInvoices: JalvaVel.FormTemplate
		{
		/// <summary>
		/// Heading columns and subqueries are emitted in the same group order (products or types,
		/// levies, expense types, payments), and lArraySize counts them, so a change to one
		/// sequence must be mirrored in the other two or the values land under the wrong headings.
		/// </summary>
		private void getInvoices(string pWhereStr, string pJoinStr)
		{
			myNameIDItem[]	lProductType;
			myNameIDItem[]	lProduct;
			myNameIDItem[]	lLevy;
			myNameIDItem[]	lExpenseType;
			myNameIDItem[]	lPayment;
			int lArraySize		= 0;
			string lSqlString	= "" ;			
			// lProductType is not an out argument below, so it stays null unless the product list
			// is collapsed into types.
			lProductType	= null;
			lProduct		= null;
			lLevy			= null;
			lExpenseType	= null;
			lPayment		= null;

			// A null array means that group gets no headings and no subqueries.
			getAllDistinctArrays(mStartDate, mEndDate, pWhereStr , pJoinStr, false, out lProduct, out lLevy, out lExpenseType, out lPayment );
			
			if ( lProduct != null )
			{
				// More than 200 products, or the user choosing product types, switches to one
				// column per product type; e.g. 250 products become their distinct types. Clearing
				// lProduct is what steers every later else-if to the product-type branch.
				if ( lProduct.Length > 200 || ProdTypesRadioButton.Checked == true )
				{
					// Setting the radio button keeps the form in step with the layout actually
					// printed.
					ProdTypesRadioButton.Checked	= true ;
					lProductType		= getDistinctProdTypesArray(lProduct);
					lProduct		= null;
				}			
			}			

			//Headings.
			mCol			= 1;
			mExcelView.setRowFontBold(mRow);
            // Column-level formatting also covers the data rows written later under this heading.
            mExcelView.setColFontSize(mCol, 8 );
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
			mExcelView.setCellValue(mRow, mCol++, "Invoice No.");

            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Capture Date");

            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Effective Date");

            mExcelView.setColWidth(mCol, 12);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColFormat(mCol, "dd/MM/yyyy");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Arrivals Date");

            mExcelView.setColWidth(mCol, 8);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Folio");

            mExcelView.setColWidth(mCol, 18);
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setCellValue(mRow, mCol++, "Payment Responsibility");

			
			//Headings.
			if ( lProduct != null )
			{
				// Each product heading gets a right-aligned currency column, matching the values
				// printInvoices writes there.
				for (int i = 0; i < lProduct.Length; i++)
				{
				    mExcelView.setColFontSize(mCol, 8);
				    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				    mExcelView.setColWidth(mCol, 12);
				    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, lProduct[i].mName);
				}
                // The whole Total column is bold, so per-invoice totals stand out as well as the
                // heading.
                mExcelView.setColFontBold(mCol);
                mExcelView.setColFontSize(mCol, 8);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColWidth(mCol, 12);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
				mExcelView.setCellValue(mRow, mCol++, "Total");
                // Each group adds its items plus one Total; e.g. 3 products give 4 columns, and a
                // further 2 levies make lArraySize 7.
                lArraySize += lProduct.Length + 1;
			}
			else if ( lProductType != null )
			{
				for (int i = 0; i < lProductType.Length; i++)
				{
				    mExcelView.setColFontSize(mCol, 8);
				    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				    mExcelView.setColWidth(mCol, 12);
				    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
				    mExcelView.setCellValue(mRow, mCol++, lProductType[i].mName);
				}
				mExcelView.setColFontBold(mCol);
                mExcelView.setColFontSize(mCol, 8);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColWidth(mCol, 12);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
				mExcelView.setCellValue(mRow, mCol++, "Total");
				lArraySize += lProductType.Length + 1;
			}
			if (lLevy != null)
			{
				for (int i = 0; i < lLevy.Length; i++)
				{
				    mExcelView.setColFontSize(mCol, 8);
				    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				    mExcelView.setColWidth(mCol, 12);
				    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, lLevy[i].mName);
				}
                mExcelView.setColFontBold(mCol);
				mExcelView.setColFontSize(mCol, 8);
				mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				mExcelView.setColWidth(mCol, 12);
				mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol++, "Total");
				lArraySize += lLevy.Length + 1;
			}
			
			if ( lExpenseType != null )
			{
				for (int i = 0; i < lExpenseType.Length; i++)
				{
				    mExcelView.setColFontSize(mCol, 8);
				    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				    mExcelView.setColWidth(mCol, 12);
				    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, lExpenseType[i].mName);
				}
				mExcelView.setColFontBold(mCol);
				mExcelView.setColFontSize(mCol, 8);
				mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				mExcelView.setColWidth(mCol, 12);
				mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol++, "Total");
				lArraySize += lExpenseType.Length + 1;
			}
			
			if ( lPayment != null )
			{
				for (int i = 0; i < lPayment.Length; i++)
				{
				    mExcelView.setColFontSize(mCol, 8);
				    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				    mExcelView.setColWidth(mCol, 12);
				    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setCellValue(mRow, mCol++, lPayment[i].mName);
				}
				mExcelView.setColFontBold(mCol);
				mExcelView.setColFontSize(mCol, 8);
				mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
				mExcelView.setColWidth(mCol, 12);
				mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
				mExcelView.setCellValue(mRow, mCol++, "Total");
				lArraySize += lPayment.Length + 1;
			}
			
			// Move to a new Row for the Data to be displayed.
			mRow++;
			
			// use the arrays to build a SQL String - 've taken account of each array being null
			if ( lProduct != null )
			{
				// Each subquery is correlated on SdInvoices.InvoiceID, so it yields the sum of the
				// invoice's non-cancelled transaction amounts for that product, or NULL when there
				// are none.
				for (int i = 0 ; i < lProduct.Length;  i++)
				{
					lSqlString = lSqlString + "( SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +  
						"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.ProductID = "+ lProduct[i].mID.ToString() + " )" + ",";
				}
				// The Total subquery sums every non-cancelled transaction that has any ProductID,
				// not just the products listed above.
				lSqlString = lSqlString + "( SELECT SUM (SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " + 
					"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.ProductID IS NOT NULL),";
			}
			else if ( lProductType != null )
			{
				for (int i = 0 ; i < lProductType.Length ; i++ )
				{
					// Product types are matched through SdlProducts, so the column sums all
					// products of that type.
					lSqlString = lSqlString + "( SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +  
						"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.ProductID IN (SELECT ProductId FROM SdlProducts WHERE SdlProducts.ProductTypeID = "+ lProductType[i].mID.ToString() + "))" + ",";
				}
				lSqlString = lSqlString + "( SELECT SUM (SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " + 
					"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.ProductID IS NOT NULL),";
			}

			if ( lLevy != null )
			{
				for (int i = 0 ; i < lLevy.Length;  i ++  )
				{
					// Same pattern keyed on LevyID; its Total covers any transaction with a
					// LevyID.
					lSqlString = lSqlString + "( SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +  
						"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.LevyID = "+ lLevy[i].mID.ToString() + " )" + ",";
				}
				lSqlString = lSqlString + "(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " + 
					"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.LevyID IS NOT NULL )" + ",";
			}

			if ( lExpenseType != null )
			{
				for (int i = 0 ; i < lExpenseType.Length;  i++  )
				{
					// Same pattern keyed on ExpenseTypeID.
					lSqlString = lSqlString + "( SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +  
						"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.ExpenseTypeID = "+ lExpenseType[i].mID.ToString() + " )" + ",";
				}
				lSqlString = lSqlString + "(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " + 
					"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.ExpenseTypeID IS NOT NULL )" + ",";
			}

			if ( lPayment != null )
			{
				for (int i = 0; i < lPayment.Length;  i++  )
				{
					// Same pattern keyed on PaymentTypeID.
					lSqlString = lSqlString + "( SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK) LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +  
						"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.PaymentTypeID = "+ lPayment[i].mID.ToString() + " )" + ",";
				}
				lSqlString = lSqlString + "(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction (NOLOCK)  LEFT OUTER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " + 
					"WHERE SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID  AND SxInvoiceTransaction.IsCancelled = "+SdlDB.SQLBoolean(false) + " AND SdTransactions.PaymentTypeID IS NOT NULL )" + ",";
			}
			// With every array null the string is empty and no data rows are written, though the
			// heading row has already been output and mRow advanced.
			if (lSqlString.Length > 0 )
			{
				// Drops the trailing comma left by the last appended subquery so the SELECT list
				// stays valid.
				lSqlString = lSqlString.Remove(lSqlString.Length - 1 , 1);
				printInvoices(mStartDate, mEndDate , lSqlString, pWhereStr , pJoinStr,false, lArraySize);
			}
		}

		/// <summary>
		/// pSqlString is spliced into the SELECT list and must contain exactly pArraySize
		/// comma-separated expressions; pWhereStr and pJoinString are appended verbatim, so
		/// pWhereStr has to begin with AND.
		/// </summary>
		private void printInvoices(DateTime pStartDate, DateTime pEndDate , string pSqlString, string pWhereStr ,string pJoinString,  bool pIsCancelled, int pArraySize)
		{
			decimal			lSqlVal = (decimal)0.00;
			string			lCommand = "";
			// The SELECT has seven fixed columns (indexes 0 to 6), so the category sums start at
			// index 7; the spreadsheet also reaches column 7 after its six fixed columns, which is
			// why the totals row reuses this value.
			int				lPayRespColIndex = 7;
			bool			lrecordExists = false;

			// Running totals, one slot per category column, in the same order as the subqueries.
			decimal[]		lArray	= new decimal[pArraySize];
			string			lSQLDateCondition = "";
			
			// Effective date filters on IssueDate; the rdoCancelled option uses DateCreated for
			// invoices without a reservation and the reservation's arrival date otherwise; any
			// other choice filters on DateCreated.
			if (rdoEffectiveDate.Checked == true)
			{
				lSQLDateCondition = " AND SdInvoices.IssueDate  >=@StartDate AND SdInvoices.IssueDate  <=@EndDate ";
			}
			else if (rdoCancelled.Checked == true)
			{
				lSQLDateCondition = " AND ((ReservationID IS NULL AND SdInvoices.DateCreated  >=@StartDate AND SdInvoices.DateCreated  <=@EndDate) " +
									  "OR SdInvoices.ReservationID in (Select ReservationID From SdReservations (NOLOCK) Where  SdReservations.DateArrival  >=@StartDate AND SdReservations.DateArrival  <=@EndDate)) ";
			}
			else
			{
				lSQLDateCondition = " AND SdInvoices.DateCreated  >=@StartDate AND SdInvoices.DateCreated  <=@EndDate ";
			}
			try
			{
				// The scalar subqueries for arrival, account name and contact name give NULL when
				// the invoice has no reservation or account, which the row loop turns into blanks
				// or Guest.
				lCommand	= "SELECT SdInvoices.InvoiceID, SdInvoices.DateCreated , SdInvoices.IssueDate ,(SELECT SdReservations.DateArrival FROM SdReservations (NOLOCK) WHERE SdReservations.ReservationID = SdInvoices.ReservationID) AS Arrival,SdInvoices.ReservationID, " + 
							  "(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE SdInvoices.AccountID = " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID AND SdInvoices.AccountID IS NOT NULL), " +
							  " (SELECT Firstname + ' ' + Lastname From " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ContactID =(Select ContactID From SdReservations (NOLOCK) Where ReservationID = SdInvoices.ReservationID)), "+ 
							  pSqlString + " " +   
							  "FROM SdInvoices (NOLOCK) " + pJoinString +
							  " WHERE SdInvoices.IsCancelled = " + SdlDB.SQLBoolean(pIsCancelled )  + lSQLDateCondition + pWhereStr + 
							  " ORDER BY SdInvoices.InvoiceID ";

                System.Collections.Generic.List<JalvaVel.LordaliaWCF.Structs.DBParam> parameters = new System.Collections.Generic.List<JalvaVel.LordaliaWCF.Structs.DBParam>();
                JalvaVel.LordaliaWCF.Structs.DBParam param = new JalvaVel.LordaliaWCF.Structs.DBParam();
                param.Name = "@StartDate";
                param.DBType = SqlDbType.DateTime;
                // The start bound is truncated to midnight so the whole first day is included.
                param.Value = pStartDate.Date;
                parameters.Add(param);
                param.Name = "@EndDate";
                param.DBType = SqlDbType.DateTime;
                // The end bound is the last second of the end day; e.g. an end date of 5 March
                // gives 5 March 23:59:59, inclusive via <=.
                param.Value = pEndDate.Date.AddDays(1).AddSeconds(-1);
                parameters.Add(param);

                foreach (DataRow lAllRow in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(lCommand, parameters)).Rows)
				{
					lrecordExists = true;
					mCol		= 1;				
					// Values are read by position, so they follow the SELECT column order exactly.
					mExcelView.setCellValue(    mRow, mCol++, SdlDB.SQLGetId(lAllRow[0])) ;
                    mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(lAllRow[1]).ToString());
                    mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(lAllRow[2]).ToString());

					// A reservation-less invoice has no arrival date, which comes back as
					// SqlDateTime.MinValue and is shown as blank.
					mExcelView.setCellValue( mRow, mCol++, 
						(SdlDB.SQLGetDateTime(lAllRow[3]) != System.Data.SqlTypes.SqlDateTime.MinValue ? SdlDB.SQLGetDateTime(lAllRow[3]).ToString() : ""));

					// -1 marks a missing ReservationID, shown as blank in the Folio column.
					mExcelView.setCellValue( mRow, mCol++, 
						(SdlDB.SQLGetId(lAllRow[4]) == -1 ? "" : SdlDB.SQLGetId(lAllRow[4]).ToString()));

					// An invoice with an account shows the account name; otherwise the reservation
					// contact's name, or Guest when that is also empty.
					if ( SdlDB.SQLGetString(lAllRow[5]) == "" )
					{
						mExcelView.setCellValue( mRow, mCol++, (SdlDB.SQLGetString(lAllRow[6]) != ""? SdlDB.SQLGetString(lAllRow[6]).Trim(): "Guest"));
					}
					else
					{
						mExcelView.setCellValue( mRow, mCol++, SdlDB.SQLGetString(lAllRow[5]).Trim() ) ;
					}
	
					// With pArraySize 4 the loop reads result columns 7 to 10, adds each into
					// lArray[0] to lArray[3] and writes it to the next spreadsheet column; NULL
					// sums are read through SQLGetDecimal.
					for (int j = lPayRespColIndex ; j < pArraySize + lPayRespColIndex ; j++)
					{
						lSqlVal = SdlDB.SQLGetDecimal(lAllRow[j]);
						lArray[j - lPayRespColIndex] = lArray[j - lPayRespColIndex] + lSqlVal;
						mExcelView.setCellValue( mRow, mCol++, lSqlVal );
					}		

					// Each invoice takes one spreadsheet row, leaving mRow on the first free row
					// after the loop.
					mRow ++;
                }
				// The totals row is written only when at least one invoice was returned, on the
				// row after the last invoice; mRow is not advanced past it.
				if ( lrecordExists == true )
				{
					mExcelView.setRowFontBold(mRow) ;
					mCol	= lPayRespColIndex;
					foreach ( decimal element in lArray)
					{
						mExcelView.setCellValue( mRow, mCol++, element );
					}
				}
			}
			catch ( Exception lErr )
			{
				// Rethrows with the same message, keeping the original exception as the inner
				// exception.
				throw new Exception( lErr.Message, lErr );
			}

		}


		/// <summary>
		/// No extra join or filter: every invoice in the period is passed to
		/// InvoiceDepartmentalTax.
		/// </summary>
		private void getInvDepartmentalAll()
		{
			string  lWhereStr	= "";
			string	lJoinStr	= "";	
			InvoiceDepartmentalTax(mStartDate, mEndDate , lWhereStr , lJoinStr,  false);					
		}

		private void getInvDepartmentalGuests()
		{
			string  lWhereStr	= "";
			string	lJoinStr	= "";	
			// Keeps only rows whose transaction has no account.
			lWhereStr			= " AND SdTransactions.AccountID IS NULL ";
			InvoiceDepartmentalTax(mStartDate, mEndDate, lWhereStr , lJoinStr, false);		
		}

		private void getInvDepartmentalAccounts()
		{
			string  lWhereStr	= "";
			string	lJoinStr	= "";	
			// Joins the shared accounts table and account types so the account type can be tested
			// in the where clause.
			lJoinStr			= " LEFT OUTER JOIN "+ SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) ON "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdInvoices.AccountID " + 
				                  " LEFT OUTER JOIN SdlAccountTypes (NOLOCK) ON "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID = SdlAccountTypes.AccountTypeID ";
			// Keeps invoices billed to an account whose type is Company or TradeAgent.
			lWhereStr			= " AND SdInvoices.AccountID IS NOT NULL " +
				                  " AND ( "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID = "+ ((int)SdiDicEnum.SysAccountType.Company).ToString()+ 
				                  " OR "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID    = "+ ((int)SdiDicEnum.SysAccountType.TradeAgent).ToString()+ " ) ";
			InvoiceDepartmentalTax(mStartDate, mEndDate , lWhereStr , lJoinStr,  false);			
		}	

		private void getInvDepartmentalCompanies()
		{
			string  lWhereStr	= "";
			string	lJoinStr	= "";	
			lJoinStr			= " LEFT OUTER JOIN "+ SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) ON "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdInvoices.AccountID " + 
				" LEFT OUTER JOIN SdlAccountTypes (NOLOCK) ON "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID = SdlAccountTypes.AccountTypeID ";
			// The complement of the account filter above: invoices on an account whose type is
			// neither Company nor TradeAgent; a NULL AccountTypeID fails both <> tests and is
			// excluded.
			lWhereStr			=  " AND SdInvoices.AccountID IS NOT NULL " +
				" AND "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID <> "+ ((int)SdiDicEnum.SysAccountType.Company).ToString()+ 
				" AND "+ SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID <>  "+ ((int)SdiDicEnum.SysAccountType.TradeAgent).ToString();
			InvoiceDepartmentalTax(mStartDate, mEndDate , lWhereStr , lJoinStr, false);			
		}		
	
	}
}
