/*
 * Builds the summary rows of an accounting export from its transactions and returns them as
 * AccountingLineItem objects. DoSummaryTotals first gathers the distinct tax percentages. It then
 * runs a fixed series of passes: sales, levies, expenses, credit notes, deposits, payments,
 * uninvoiced credit-account payments and allocations. Each pass is keyed on the first transaction
 * it meets for a GL code and asks a balance helper for that code's total, mostly once per tax
 * percentage. isSales and isExpense both pick the transactions that start a GL code and filter
 * what the summing helpers add. Nonzero totals become rows, and errors are logged while the rows
 * built so far are returned.
 */
using SBase;
using static BelraBex.Structs;
using System;
using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Takes the export data, the accounting type and pReconID, which is compared with each
        /// transaction's ReconID to decide what is in scope. The tax percentages are kept in
        /// first-seen order: transactions at 15, 0 and 15 give [15, 0]. With no transactions the
        /// list holds only 0, and every pass then has nothing to loop over. Rows are appended in
        /// pass order. mUsedGLCodes is rebuilt before each pass, so a GL code can start at most one
        /// group per pass but can appear again in later passes.
        /// </summary>
        private static List<AccountingLineItem> DoSummaryTotals(AccountingExportStruct pReportData, Enums.ReportAccountingType pAccountingType, int pReconID)
        {
            // Filled by each pass in turn. If a pass throws, the rows added by earlier passes are
            // still returned and the later passes never run.
            List<AccountingLineItem> results = new List<AccountingLineItem>();

            // One try block covers every pass, so a single exception ends the whole method after
            // it is logged. An example is a transaction whose GLCode is null reaching EndsWith or
            // Contains. The caller receives no exception, only the rows built up to that point.
            try
            {
                // Define list of tax percentages
                List<double> mTaxPercentages = new List<double>();

                // Define list of invoice IDs
                List<int> mInvoiceID = new List<int>();
                
                // Get list of tax info
                List<TaxInfo> mTaxInfo = GarletorCache.Taxes;

                // Check if transactions exist
                if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                {
                    // Loop trans list
                    for (int x = 0; x < pReportData.Transactions.Count; x++)
                    {
                        // Check tax percentage is valid
                        if (!mTaxPercentages.Contains(pReportData.Transactions[x].TaxPercentage))
                        {
                            // Add tax percentage to list
                            mTaxPercentages.Add(pReportData.Transactions[x].TaxPercentage);
                        }

                        // Check if accounting type is close and post off
                        if (pAccountingType == Enums.ReportAccountingType.CloseAndPost)
                        {
                            // Check if invoice ID is valid
                            if (pReportData.Transactions[x].InvoiceID > 0 && !mInvoiceID.Contains(pReportData.Transactions[x].InvoiceID))
                            {
                                // Add invoice ID to list
                                mInvoiceID.Add(pReportData.Transactions[x].InvoiceID);
                            }
                        }
                    }
                }

                // Check taxes count
                if (mTaxPercentages.Count <= 0)
                {
                    // Add zero tax
                    mTaxPercentages.Add(0);
                }

                // list to store already used GL Codes
                List<string> mUsedGLCodes = new List<string>();

                // Check if transactions exist
                if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                {
                    // Loop trans list
                    for (int x = 0; x < pReportData.Transactions.Count; x++)
                    {
                        // Check sales transaction
                        if (isSales(pReportData.Transactions[x], pAccountingType, pReconID) && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                        {
                            // Store GL code
                            mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                            // Loop taxes
                            for (int y = 0; y < mTaxPercentages.Count; y++)
                            {
                                // define return vars
                                decimal lAmount = 0;
                                // Receives the summed TaxAmount, not an amount without tax. The
                                // row below stores it as TaxAmount and stores lAmount minus it as
                                // AmountExl. For example, sales of 115 and 57.50 with tax of 15
                                // and 7.50 at the same percentage give Amount 172.50, TaxAmount
                                // 22.50 and AmountExl 150. Every collected percentage is tried for
                                // each GL code, including percentages that only other codes use;
                                // those sum to 0 and produce no row. getSalesBalances reads only
                                // Transactions, GLCode, TaxPerc, AccountingType and ReconID from
                                // the struct.
                                decimal lAmountExl = 0;

                                // Get sales balances
                                getSalesBalances(new BalanceStruct()
                                {
                                    Transactions = pReportData.Transactions,
                                    GLCode = pReportData.Transactions[x].GLCode,
                                    IsExpenseType = pReportData.Transactions[x].ExpenseTypeID > 0,
                                    ExcludeOthers = true,
                                    ReconID = pReconID,
                                    AccountingType = pAccountingType,
                                    TaxPerc = mTaxPercentages[y]
                                }, out lAmount, out lAmountExl);

                                // check balance
                                if (lAmount != 0)
                                {
                                    // Get tax info
                                    TaxInfo lTaxInfo = mTaxInfo.Find(T => T.mPercentage == mTaxPercentages[y] || T.mRulePercentage == mTaxPercentages[y]);

                                    // add to list
                                    results.Add(new AccountingLineItem()
                                    {
                                        GLCode = pReportData.Transactions[x].GLCode,
                                        GLDescription = pReportData.Transactions[x].GLDescription,
                                        Debtor = pReportData.Balances.Debtor,
                                        IsWriteOff = (pReportData.Transactions[x].ExpenseTypeID == 14),
                                        IsRefund = false,
                                        IsCreditNote = false,
                                        CredNoteTransIds = new List<int>(),
                                        Amount = lAmount,
                                        AmountExl = lAmount - lAmountExl,
                                        TaxAmount = lAmountExl,
                                        TaxPerc = mTaxPercentages[y],
                                        TaxID = lTaxInfo.mTaxID
                                    });
                                }
                            }
                        }
                    }
                }

                // reset list
                mUsedGLCodes = new List<string>();

                // Check if transactions exist
                if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                {
                    // Loop trans list
                    for (int x = 0; x < pReportData.Transactions.Count; x++)
                    {
                        // check if report accounting type is closed @post or trans is closed
                        if (pAccountingType == Enums.ReportAccountingType.CloseAndPost || pReportData.Transactions[x].ReconID == pReconID || pReportData.Transactions[x].IsReversal)
                        {
                            // check payment type is not valid
                            if (pReportData.Transactions[x].PaymentTypeID <= 0)
                            {
                                // check if report accounting type is closed @post
                                if (pAccountingType == Enums.ReportAccountingType.CloseAndPost)
                                {
                                    // check if expense type is set and not 26 or GL code is a credit note
                                    if ((pReportData.Transactions[x].ExpenseTypeID > 0 && pReportData.Transactions[x].ExpenseTypeID != 26) || pReportData.Transactions[x].GLCode.EndsWith(" (Credit Note)"))
                                    {
                                        // In CloseAndPost, a transaction with no payment type is
                                        // skipped before it can claim a GL code in the levy pass
                                        // if it has an expense type other than 26 or a GL code
                                        // ending in ' (Credit Note)'. These are the same
                                        // transactions isSales rejects for that accounting type.
                                        // Outside CloseAndPost, the next check instead requires
                                        // ExpenseTypeID to be zero or less.
                                        continue;
                                    }
                                }

                                // check if report accounting type is closed @post or trans has no expense type
                                if (pAccountingType == Enums.ReportAccountingType.CloseAndPost || pReportData.Transactions[x].ExpenseTypeID <= 0)
                                {
                                    // Check if trans has levy id and GL code is not stored already
                                    if (pReportData.Transactions[x].LevyID > 0 && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                                    {
                                        // Store GL code
                                        mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                                        // Loop taxes
                                        for (int y = 0; y < mTaxPercentages.Count; y++)
                                        {
                                            // define return vars
                                            decimal lAmount = 0;
                                            // Tax sum from getBalances, used the same way as in
                                            // the sales pass. getBalances is not limited to levy
                                            // transactions: it adds every in-scope transaction
                                            // with this GL code and percentage. In CloseAndPost,
                                            // IsExpenseType comes from the first levy transaction.
                                            // If that transaction has expense type 26, the sum
                                            // takes only transactions marked ExcludeFromOthers.
                                            // IsRefund and IsWriteOff on the row are also read
                                            // from that first transaction alone.
                                            decimal lAmountExl = 0;

                                            // Get balances
                                            getBalances(new BalanceStruct()
                                            {
                                                Transactions = pReportData.Transactions,
                                                GLCode = pReportData.Transactions[x].GLCode,
                                                IsExpenseType = pReportData.Transactions[x].ExpenseTypeID > 0,
                                                ExcludeOthers = true,
                                                ReconID = pReconID,
                                                AccountingType = pAccountingType,
                                                TaxPerc = mTaxPercentages[y]
                                            }, out lAmount, out lAmountExl);

                                            // check balance
                                            if (lAmount != 0)
                                            {
                                                // Get tax info
                                                TaxInfo lTaxInfo = mTaxInfo.Find(T => T.mPercentage == mTaxPercentages[y] || T.mRulePercentage == mTaxPercentages[y]);

                                                // add to list
                                                results.Add(new AccountingLineItem()
                                                {
                                                    GLCode = pReportData.Transactions[x].GLCode,
                                                    GLDescription = pReportData.Transactions[x].GLDescription,
                                                    Debtor = pReportData.Balances.Debtor,
                                                    IsWriteOff = (pReportData.Transactions[x].ExpenseTypeID == 14),
                                                    IsRefund = pReportData.Transactions[x].IsReFund,
                                                    IsCreditNote = false,
                                                    CredNoteTransIds = new List<int>(),
                                                    Amount = lAmount,
                                                    AmountExl = lAmount - lAmountExl,
                                                    TaxAmount = lAmountExl,
                                                    TaxPerc = mTaxPercentages[y],
                                                    TaxID = lTaxInfo.mTaxID
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // reset list
                mUsedGLCodes = new List<string>();

                // Check if transactions exist
                if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                {
                    // Loop trans list
                    for (int x = 0; x < pReportData.Transactions.Count; x++)
                    {
                        // Check expense transaction
                        if (isExpense(pReportData.Transactions[x], pAccountingType, pReconID) && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                        {
                            // Store GL code
                            mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                            // Loop taxes
                            for (int y = 0; y < mTaxPercentages.Count; y++)
                            {
                                // define return vars
                                decimal lAmount = 0;
                                // Tax sum from getExpenseBalances, which applies isExpense to
                                // every transaction. Only expense transactions with this GL code
                                // and percentage are totalled, even when other kinds of
                                // transaction share the code. The test below, lAmount < 0 ||
                                // lAmount > 0, behaves the same as lAmount != 0. IsWriteOff (type
                                // 14) and IsRefund are read from the first expense transaction for
                                // the GL code, not from each one summed.
                                decimal lAmountExl = 0;

                                // Get expense balances
                                getExpenseBalances(new BalanceStruct()
                                {
                                    Transactions = pReportData.Transactions,
                                    GLCode = pReportData.Transactions[x].GLCode,
                                    IsExpenseType = pReportData.Transactions[x].ExpenseTypeID > 0,
                                    ExcludeOthers = true,
                                    ReconID = pReconID,
                                    AccountingType = pAccountingType,
                                    TaxPerc = mTaxPercentages[y]
                                }, out lAmount, out lAmountExl);

                                // check balance
                                if (lAmount < 0 || lAmount > 0)
                                {
                                    // Get tax info
                                    TaxInfo lTaxInfo = mTaxInfo.Find(T => T.mPercentage == mTaxPercentages[y] || T.mRulePercentage == mTaxPercentages[y]);

                                    // add to list
                                    results.Add(new AccountingLineItem()
                                    {
                                        GLCode = pReportData.Transactions[x].GLCode,
                                        GLDescription = pReportData.Transactions[x].GLDescription,
                                        Debtor = pReportData.Balances.Debtor,
                                        IsWriteOff = (pReportData.Transactions[x].ExpenseTypeID == 14),
                                        IsRefund = pReportData.Transactions[x].IsReFund,
                                        IsCreditNote = false,
                                        CredNoteTransIds = new List<int>(),
                                        Amount = lAmount,
                                        AmountExl = lAmount - lAmountExl,
                                        TaxAmount = lAmountExl,
                                        TaxPerc = mTaxPercentages[y],
                                        TaxID = lTaxInfo.mTaxID
                                    });
                                }
                            }
                        }
                    }
                }

                // The credit-note pass runs only outside CloseAndPost. Inside it, the CloseAndPost
                // part of the scope test is therefore always false, so only transactions whose
                // ReconID equals pReconID, or reversals, can start a GL code. Only expense type 24
                // starts one, and isExpense always rejects that type, so these amounts never reach
                // the expense pass. In CloseAndPost, such transactions can instead appear in the
                // allocation pass, flagged through IsCreditNote.
                if (pAccountingType != Enums.ReportAccountingType.CloseAndPost)
                {
                    // reset list
                    mUsedGLCodes = new List<string>();

                    // Check if transactions exist
                    if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                    {
                        // Loop trans list
                        for (int x = 0; x < pReportData.Transactions.Count; x++)
                        {
                            // check if report accounting type is closed @post or trans is closed
                            if (pAccountingType == Enums.ReportAccountingType.CloseAndPost || pReportData.Transactions[x].ReconID == pReconID || pReportData.Transactions[x].IsReversal)
                            {
                                // check if trans has credit note expense type & GL code is not stored already
                                if (pReportData.Transactions[x].ExpenseTypeID == 24 && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                                {
                                    // Store GL code
                                    mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                                    // Loop taxes
                                    for (int y = 0; y < mTaxPercentages.Count; y++)
                                    {
                                        // define return vars
                                        decimal lAmount = 0;
                                        // Tax sum for the credit-note row. The accounting type
                                        // here is never CloseAndPost, so getBalances never reaches
                                        // its ExcludeFromOthers branch and IsExpenseType = true
                                        // has no effect. Every in-scope transaction with this GL
                                        // code and percentage is added, whatever its expense type.
                                        decimal lAmountExl = 0;

                                        // get balances
                                        BalanceStruct lBalanceStruct = new BalanceStruct()
                                        {
                                            Transactions = pReportData.Transactions,
                                            GLCode = pReportData.Transactions[x].GLCode,
                                            IsExpenseType = true,
                                            ExcludeOthers = true,
                                            ReconID = pReconID,
                                            AccountingType = pAccountingType,
                                            TaxPerc = mTaxPercentages[y]
                                        };
                                        // The struct is kept in lBalanceStruct because
                                        // getCreditNoteTransactions receives the same one below.
                                        // That method applies the same scope rule and matches the
                                        // same GL code and percentage. Here the collected IDs are
                                        // therefore exactly the transactions that make up Amount.
                                        getBalances(lBalanceStruct, out lAmount, out lAmountExl);

                                        // check balance
                                        if (lAmount != 0)
                                        {
                                            // Get tax info
                                            TaxInfo lTaxInfo = mTaxInfo.Find(T => T.mPercentage == mTaxPercentages[y] || T.mRulePercentage == mTaxPercentages[y]);

                                            // store line item
                                            AccountingLineItem lLineItem = new AccountingLineItem()
                                            {
                                                GLCode = pReportData.Transactions[x].GLCode,
                                                GLDescription = pReportData.Transactions[x].GLDescription,
                                                Debtor = pReportData.Balances.Debtor,
                                                IsWriteOff = false,
                                                IsRefund = false,
                                                IsCreditNote = true,
                                                CredNoteTransIds = new List<int>(),
                                                Amount = lAmount,
                                                AmountExl = lAmount - lAmountExl,
                                                TaxAmount = lAmountExl,
                                                TaxPerc = mTaxPercentages[y],
                                                TaxID = lTaxInfo.mTaxID
                                            };
                                            // getCreditNoteTransactions matches on the line item's
                                            // GLCode and TaxPerc, which equal the struct's values
                                            // here. Example: three in-scope transactions on this
                                            // GL code at 15%, with IDs 7, 9 and 12, give one row
                                            // whose CredNoteTransIds is 7, 9, 12 in list order.
                                            // Credit-note rows keep the sign of their summed
                                            // amounts; no reversal is applied in this pass.
                                            lLineItem.CredNoteTransIds.AddRange(getCreditNoteTransactions(lBalanceStruct, lLineItem));

                                            // add to list
                                            results.Add(lLineItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // reset list
                mUsedGLCodes = new List<string>();

                // Check if transactions exist
                if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                {
                    // Loop trans list
                    for (int x = 0; x < pReportData.Transactions.Count; x++)
                    {
                        // check if report accounting type is closed @post or trans is closed
                        if (pAccountingType == Enums.ReportAccountingType.CloseAndPost || pReportData.Transactions[x].ReconID == pReconID || pReportData.Transactions[x].IsReversal)
                        {
                            // Check payment transaction
                            if (pReportData.Transactions[x].PaymentTypeID > 0)
                            {
                                // check if not a credit account payment or is credit account payment and invoice id is valid
                                if (pReportData.Transactions[x].PaymentTypeID != 20 || pReportData.Transactions[x].InvoiceID > 0)
                                {
                                    // Check if transDate is after close date
                                    if (!(pReportData.Transactions[x].EffectiveDate <= pReportData.Balances.CloseDate) && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                                    {
                                        // Store GL code
                                        mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                                        // define return vars
                                        decimal lAmount = 0;

                                        // Get payment balances
                                        getBalances(new BalanceStruct()
                                        {
                                            Transactions = pReportData.Transactions,
                                            GLCode = pReportData.Transactions[x].GLCode,
                                            IsDeposit = true,
                                            ReconID = pReconID,
                                            AccountingType = pAccountingType,
                                            CloseDate = pReportData.Balances.CloseDate
                                        }, out lAmount);

                                        // check balance
                                        if (lAmount != 0)
                                        {
                                            // check if accounting type is not close and post
                                            if (pAccountingType != Enums.ReportAccountingType.CloseAndPost)
                                            {
                                                // reverse balance
                                                lAmount *= -1;
                                            }

                                            // add to list
                                            results.Add(new AccountingLineItem()
                                            {
                                                GLCode = pReportData.Transactions[x].GLCode,
                                                GLDescription = pReportData.Transactions[x].GLDescription,
                                                Debtor = pReportData.Balances.Debtor,
                                                IsWriteOff = false,
                                                IsRefund = false,
                                                IsCreditNote = false,
                                                CredNoteTransIds = new List<int>(),
                                                Amount = lAmount,
                                                IsDepositPayment = true
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // reset list
                mUsedGLCodes = new List<string>();

                // Check if transactions exist
                if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                {
                    // Loop trans list
                    for (int x = 0; x < pReportData.Transactions.Count; x++)
                    {
                        // check if report accounting type is closed @post or trans is closed
                        if (pAccountingType == Enums.ReportAccountingType.CloseAndPost || pReportData.Transactions[x].ReconID == pReconID || pReportData.Transactions[x].IsReversal)
                        {
                            // Check payment transaction
                            if (pReportData.Transactions[x].PaymentTypeID > 0)
                            {
                                // check if report accounting type is not closed @post, is not a credit account payment or is credit account payment and invoice id is valid
                                if (pAccountingType != Enums.ReportAccountingType.CloseAndPost || pReportData.Transactions[x].PaymentTypeID != 20 || pReportData.Transactions[x].InvoiceID > 0)
                                {
                                    // Check if transDate is not after close date
                                    if (!(pReportData.Transactions[x].EffectiveDate > pReportData.Balances.CloseDate) && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                                    {
                                        // Store GL code
                                        mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                                        // define return vars
                                        decimal lAmount = 0;
                                        // Receives the tax sum, but payment rows carry only
                                        // Amount. This pass pairs with the deposit pass above,
                                        // which starts GL codes from payments dated after the
                                        // close date. Here a payment dated on or before it starts
                                        // the code. AllTaxes is true, so every tax percentage is
                                        // summed into one row per GL code. Outside CloseAndPost
                                        // the sign is flipped, so a total of 200 becomes a row of
                                        // -200.
                                        decimal lVat = 0;

                                        // Get payment balances
                                        getPaymentBalances(new BalanceStruct()
                                        {
                                            Transactions = pReportData.Transactions,
                                            GLCode = pReportData.Transactions[x].GLCode,
                                            IsDeposit = false,
                                            ReconID = pReconID,
                                            AccountingType = pAccountingType,
                                            CloseDate = pReportData.Balances.CloseDate,
                                            PaymentsMade = false,
                                            AllTaxes = true,
                                            Invoiced = false
                                        }, out lAmount, out lVat);

                                        // check balance
                                        if (lAmount != 0)
                                        {
                                            // check if report accounting type is not closed @post
                                            if (pAccountingType != Enums.ReportAccountingType.CloseAndPost)
                                            {
                                                // reverse balance
                                                lAmount *= -1;
                                            }

                                            // add to list
                                            results.Add(new AccountingLineItem()
                                            {
                                                GLCode = pReportData.Transactions[x].GLCode,
                                                GLDescription = pReportData.Transactions[x].GLDescription,
                                                Debtor = pReportData.Balances.Debtor,
                                                IsWriteOff = false,
                                                IsRefund = false,
                                                IsCreditNote = false,
                                                CredNoteTransIds = new List<int>(),
                                                Amount = lAmount
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Payments-made pass for uninvoiced payments of type 20. Both branches of this
                // if/else hold the same code; only the accounting type handed to
                // getPaymentBalances differs. In either branch, a GL code is started only by a
                // transaction whose ReconID equals pReconID or that is a reversal. In
                // CloseAndPost, however, getPaymentBalances lets every transaction on that code
                // into the sum.
                if (pAccountingType == Enums.ReportAccountingType.CloseAndPost)
                {
                    // reset list
                    mUsedGLCodes = new List<string>();

                    // Check if transactions exist
                    if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                    {
                        // Loop trans list
                        for (int x = 0; x < pReportData.Transactions.Count; x++)
                        {
                            // check if trans is closed
                            if (pReportData.Transactions[x].ReconID == pReconID || pReportData.Transactions[x].IsReversal)
                            {
                                // Check payment transaction
                                if (pReportData.Transactions[x].PaymentTypeID == 20 && pReportData.Transactions[x].InvoiceID <= 0 && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                                {
                                    // Store GL code
                                    mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                                    // Loop taxes
                                    for (int y = 0; y < mTaxPercentages.Count; y++)
                                    {
                                        // define return vars
                                        decimal lAmount = 0;
                                        // Tax sum. With PaymentsMade true and AllTaxes false,
                                        // getPaymentBalances adds only uninvoiced type-20
                                        // transactions at exactly this percentage, and the close
                                        // date is not checked. These rows keep their sign, set
                                        // IsPaymentMade and carry no TaxID. Example: two such
                                        // payments of 100 and 50 with tax 0, under percentage 0,
                                        // give Amount 150, AmountExl 150 and TaxAmount 0.
                                        decimal lAmountExl = 0;

                                        // Get payment balances
                                        getPaymentBalances(new BalanceStruct()
                                        {
                                            Transactions = pReportData.Transactions,
                                            GLCode = pReportData.Transactions[x].GLCode,
                                            IsExpenseType = false,
                                            ExcludeOthers = true,
                                            ReconID = pReconID,
                                            AccountingType = pAccountingType,
                                            CloseDate = pReportData.Balances.CloseDate,
                                            TaxPerc = mTaxPercentages[y],
                                            PaymentsMade = true,
                                            AllTaxes = false,
                                            Invoiced = false
                                        }, out lAmount, out lAmountExl);

                                        // check balance
                                        if (lAmount != 0)
                                        {
                                            // add to list
                                            results.Add(new AccountingLineItem()
                                            {
                                                GLCode = pReportData.Transactions[x].GLCode,
                                                GLDescription = pReportData.Transactions[x].GLDescription,
                                                Debtor = pReportData.Balances.Debtor,
                                                IsWriteOff = false,
                                                IsRefund = false,
                                                IsCreditNote = false,
                                                CredNoteTransIds = new List<int>(),
                                                Amount = lAmount,
                                                AmountExl = lAmount - lAmountExl,
                                                TaxAmount = lAmountExl,
                                                TaxPerc = mTaxPercentages[y],
                                                IsPaymentMade = true
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // reset list
                    mUsedGLCodes = new List<string>();

                    // Check if transactions exist
                    if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                    {
                        // Loop trans list
                        for (int x = 0; x < pReportData.Transactions.Count; x++)
                        {
                            // check if trans is closed
                            if (pReportData.Transactions[x].ReconID == pReconID || pReportData.Transactions[x].IsReversal)
                            {
                                // Check payment transaction
                                if (pReportData.Transactions[x].PaymentTypeID == 20 && pReportData.Transactions[x].InvoiceID <= 0 && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                                {
                                    // Store GL code
                                    mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                                    // Loop taxes
                                    for (int y = 0; y < mTaxPercentages.Count; y++)
                                    {
                                        // define return vars
                                        decimal lAmount = 0;
                                        // Same tax sum as in the CloseAndPost branch. Here
                                        // getPaymentBalances counts only transactions whose
                                        // ReconID equals pReconID, or reversals, which is the same
                                        // scope that can start a GL code in this loop.
                                        decimal lAmountExl = 0;

                                        // Get payment balances
                                        getPaymentBalances(new BalanceStruct()
                                        {
                                            Transactions = pReportData.Transactions,
                                            GLCode = pReportData.Transactions[x].GLCode,
                                            IsExpenseType = false,
                                            ExcludeOthers = true,
                                            ReconID = pReconID,
                                            AccountingType = pAccountingType,
                                            CloseDate = pReportData.Balances.CloseDate,
                                            TaxPerc = mTaxPercentages[y],
                                            PaymentsMade = true,
                                            AllTaxes = false,
                                            Invoiced = false
                                        }, out lAmount, out lAmountExl);

                                        // check balance
                                        if (lAmount != 0)
                                        {
                                            // add to list
                                            results.Add(new AccountingLineItem()
                                            {
                                                GLCode = pReportData.Transactions[x].GLCode,
                                                GLDescription = pReportData.Transactions[x].GLDescription,
                                                Debtor = pReportData.Balances.Debtor,
                                                IsWriteOff = false,
                                                IsRefund = false,
                                                IsCreditNote = false,
                                                CredNoteTransIds = new List<int>(),
                                                Amount = lAmount,
                                                AmountExl = lAmount - lAmountExl,
                                                TaxAmount = lAmountExl,
                                                TaxPerc = mTaxPercentages[y],
                                                IsPaymentMade = true
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Allocation pass, run only in CloseAndPost, so the first scope test is always
                // true and every transaction is considered. It takes expense transactions whose
                // ExcludeFromOthers is false, which isExpense rejects in CloseAndPost for that
                // reason alone. They are reported per GL code and tax percentage with IsAllocation
                // set, and ExpenseTypeID is copied onto the row.
                if (pAccountingType == Enums.ReportAccountingType.CloseAndPost)
                {
                    // reset list
                    mUsedGLCodes = new List<string>();

                    // Check if transactions exist
                    if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                    {
                        // Loop trans list
                        for (int x = 0; x < pReportData.Transactions.Count; x++)
                        {
                            // check if report accounting type is closed @post or trans is closed
                            if (pAccountingType == Enums.ReportAccountingType.CloseAndPost || pReportData.Transactions[x].ReconID == pReconID || pReportData.Transactions[x].IsReversal)
                            {
                                // check if trans has expense types and exclude from others are false & GL code is not stored already
                                if (pReportData.Transactions[x].ExpenseTypeID > 0 && !pReportData.Transactions[x].ExcludeFromOthers && !mUsedGLCodes.Contains(pReportData.Transactions[x].GLCode))
                                {
                                    // Store GL code
                                    mUsedGLCodes.Add(pReportData.Transactions[x].GLCode);

                                    // Loop taxes
                                    for (int y = 0; y < mTaxPercentages.Count; y++)
                                    {
                                        // define return vars
                                        decimal lAmount = 0;
                                        // Tax sum. IsExpenseType is always true here, because the
                                        // pass requires ExpenseTypeID > 0. With ExcludeOthers
                                        // false, getBalances adds only transactions whose
                                        // ExcludeFromOthers is also false; those with the flag set
                                        // are left to the expense pass.
                                        decimal lAmountExl = 0;

                                        // get balances
                                        BalanceStruct lBalanceStruct = new BalanceStruct()
                                        {
                                            Transactions = pReportData.Transactions,
                                            GLCode = pReportData.Transactions[x].GLCode,
                                            IsExpenseType = pReportData.Transactions[x].ExpenseTypeID > 0,
                                            ExcludeOthers = false,
                                            ReconID = pReconID,
                                            AccountingType = pAccountingType,
                                            TaxPerc = mTaxPercentages[y]
                                        };
                                        // Kept as lBalanceStruct for the credit-note lookup below.
                                        // Example: on one GL code at 15%, a transaction of 115
                                        // with ExcludeFromOthers false and one of 230 with it true
                                        // give Amount 115 here. The 230 is counted by the expense
                                        // pass if isExpense accepts it.
                                        getBalances(lBalanceStruct, out lAmount, out lAmountExl);

                                        // check balance
                                        if (lAmount != 0)
                                        {
                                            // Get tax info
                                            TaxInfo lTaxInfo = mTaxInfo.Find(T => T.mPercentage == mTaxPercentages[y] || T.mRulePercentage == mTaxPercentages[y]);

                                            // store line item
                                            AccountingLineItem lLineItem = new AccountingLineItem()
                                            {
                                                GLCode = pReportData.Transactions[x].GLCode,
                                                GLDescription = pReportData.Transactions[x].GLDescription,
                                                Debtor = pReportData.Balances.Debtor,
                                                IsWriteOff = false,
                                                IsRefund = pReportData.Transactions[x].IsReFund,
                                                IsCreditNote = (pReportData.Transactions[x].ExpenseTypeID == 24 || pReportData.Transactions[x].GLCode.Contains(" (Credit Note)")),
                                                CredNoteTransIds = new List<int>(),
                                                Amount = lAmount,
                                                AmountExl = lAmount - lAmountExl,
                                                TaxAmount = lAmountExl,
                                                TaxPerc = mTaxPercentages[y],
                                                ExpenseTypeID = pReportData.Transactions[x].ExpenseTypeID,
                                                TaxID = lTaxInfo.mTaxID,
                                                IsAllocation = true
                                            };
                                            // Same test as the IsCreditNote value above. It uses
                                            // Contains, while the sales and levy filters use
                                            // EndsWith, so a GL code with ' (Credit Note)' in the
                                            // middle counts as a credit note only here. In
                                            // CloseAndPost, getCreditNoteTransactions does not
                                            // look at ExcludeFromOthers. It therefore lists every
                                            // transaction with this GL code and percentage.
                                            if (pReportData.Transactions[x].ExpenseTypeID == 24 || pReportData.Transactions[x].GLCode.Contains(" (Credit Note)"))
                                            {
                                                // IDs are gathered before adjustAmountNegative runs,
                                                // and that call changes only the three amount
                                                // fields.
                                                lLineItem.CredNoteTransIds.AddRange(getCreditNoteTransactions(lBalanceStruct, lLineItem));
                                            }

                                            // check if accounting type is not close and post
                                            lLineItem = adjustAmountNegative(pAccountingType, lLineItem);

                                            // add to list
                                            results.Add(lLineItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at error level and not rethrown. Execution continues to the return, so an
                // empty list can mean either that there were no transactions or that the first
                // pass failed.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            // return result
            return results;
        }

        /// <summary>
        /// Decides whether a transaction counts as sales. DoSummaryTotals uses it to start GL
        /// codes, and getSalesBalances uses it to choose what to sum, so both follow one rule. The
        /// checks run in order: out of scope against pExportID (outside CloseAndPost only), any
        /// payment type, expense type, then levy. In CloseAndPost, an expense type other than 26 or
        /// a GL code ending in ' (Credit Note)' rejects the transaction. Outside it, any positive
        /// expense type rejects it. Example: in CloseAndPost, a type-26 transaction with no payment
        /// and no levy is sales; outside CloseAndPost it is not.
        /// </summary>
        private static bool isSales(AccountingTransStruct pTran, Enums.ReportAccountingType pAccountingType, int pExportID)
        {
            // check if report accounting type is close @post and trans is not closed
            if (pAccountingType != Enums.ReportAccountingType.CloseAndPost)
            {
                // check trans is close
                if (pTran.ReconID != pExportID && !pTran.IsReversal)
                {
                    // trans belongs to an archived export
                    return false;
                }
            }

            // should never happen but check payment is not valid
            if (pTran.PaymentTypeID > 0)
            {
                // transaction is a payment
                return false;
            }

            // check if report accounting type is close @post
            if (pAccountingType == Enums.ReportAccountingType.CloseAndPost)
            {
                // check if expense type is set and not 26 or GL code is a credit note
                if ((pTran.ExpenseTypeID > 0 && pTran.ExpenseTypeID != 26) || pTran.GLCode.EndsWith(" (Credit Note)"))
                {
                    // transaction is not sales
                    return false;
                }
            }

            // check if report accounting type is not close @post and has expense type
            if (pAccountingType != Enums.ReportAccountingType.CloseAndPost && pTran.ExpenseTypeID > 0)
            {
                // transaction is not sales
                return false;
            }

            // check levy tran
            if (pTran.LevyID > 0)
            {
                // transaction is a levy
                return false;
            }

            // default
            return true;
        }

        /// <summary>
        /// Decides whether a transaction counts as an expense, for both the expense pass and
        /// getExpenseBalances. It needs a positive ExpenseTypeID and no payment type. In
        /// CloseAndPost it also rejects credit-note GL codes, types 26 and 6, refunds and
        /// transactions with ExcludeFromOthers false. Type 24 is rejected in every accounting type.
        /// Example: in CloseAndPost, a type-19 non-refund with ExcludeFromOthers true is an
        /// expense. Set the flag to false and it moves to the allocation pass instead.
        /// </summary>
        private static bool isExpense(AccountingTransStruct pTran, Enums.ReportAccountingType pAccountingType, int pExportID)
        {
            // check if report accounting type is close @post and trans is not closed
            if (pAccountingType != Enums.ReportAccountingType.CloseAndPost)
            {
                // check trans is close
                if (pTran.ReconID != pExportID && !pTran.IsReversal)
                {
                    // trans belongs to an archived export
                    return false;
                }
            }

            // check if trans has expense id but payment id is not valid
            if (pTran.ExpenseTypeID <= 0 || pTran.PaymentTypeID > 0)
            {
                // transaction is not an expense or is also a payment
                return false;
            }

            // check if report accounting type is close @post
            if (pAccountingType == Enums.ReportAccountingType.CloseAndPost)
            {
                // check if trans is a credit note additionally with expense type, write off, can not exclude others from trans or is refund
                // although they are valid they still have a special entry
                if (pTran.GLCode.EndsWith(" (Credit Note)") || pTran.ExpenseTypeID == 26 || pTran.ExcludeFromOthers == false || pTran.IsReFund || pTran.ExpenseTypeID == 6)
                {
                    // transaction is not to be included in expenses
                    return false;
                }
            }

            // check if expense type is credit note
            if (pTran.ExpenseTypeID == 24)
            {
                // transaction is not an expense
                return false;
            }

            // default
            return true;
        }

        /// <summary>
        /// Sums Amount and TaxAmount over transactions that isSales accepts and whose GLCode and
        /// TaxPercentage equal the struct's. The percentage test is exact double equality. The
        /// caller's percentages are copied from these same transactions, so each transaction
        /// matches the value it contributed. Scope is applied inside isSales, so no separate
        /// ReconID check is needed here.
        /// </summary>
        private static void getSalesBalances(BalanceStruct pBalanceStruct, out decimal balance, out decimal taxBalance)
        {
            // define out vars
            balance = 0;
            // Both outputs start at zero. A null or empty list, or an error before the first
            // match, leaves the caller with 0, and no row is written.
            taxBalance = 0;

            // An exception in the loop is logged below, and the sums added before it stay in the
            // out values.
            try
            {
                // check transactions
                if (pBalanceStruct.Transactions != null && pBalanceStruct.Transactions.Count > 0)
                {
                    // loop transactions
                    for (int x = 0; x < pBalanceStruct.Transactions.Count; x++)
                    {
                        // check is sales trans
                        if (isSales(pBalanceStruct.Transactions[x], pBalanceStruct.AccountingType, pBalanceStruct.ReconID))
                        {
                            // check gl code
                            if (pBalanceStruct.GLCode == pBalanceStruct.Transactions[x].GLCode)
                            {
                                // check tax percentage
                                if (pBalanceStruct.TaxPerc == pBalanceStruct.Transactions[x].TaxPercentage)
                                {
                                    // recalc balance
                                    balance += pBalanceStruct.Transactions[x].Amount;

                                    // recalc tax balance
                                    taxBalance += pBalanceStruct.Transactions[x].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Not rethrown, so the caller cannot tell a partial sum from a complete one.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
        }

        /// <summary>
        /// Same summing as getSalesBalances, but with isExpense as the filter. Expense totals
        /// therefore follow isExpense's rules for each accounting type, including the CloseAndPost
        /// requirement that ExcludeFromOthers be set.
        /// </summary>
        private static void getExpenseBalances(BalanceStruct pBalanceStruct, out decimal balance, out decimal taxBalance)
        {
            // define out vars
            balance = 0;
            // Zero start values mean that a GL code with no accepted transaction at a percentage
            // yields 0, and the expense pass skips that percentage.
            taxBalance = 0;

            // Errors are logged by the catch below, and the partial sums are kept.
            try
            {
                // check transactions
                if (pBalanceStruct.Transactions != null && pBalanceStruct.Transactions.Count > 0)
                {
                    // loop transactions
                    for (int x = 0; x < pBalanceStruct.Transactions.Count; x++)
                    {
                        // check is expense trans
                        if (isExpense(pBalanceStruct.Transactions[x], pBalanceStruct.AccountingType, pBalanceStruct.ReconID))
                        {
                            // check gl code
                            if (pBalanceStruct.GLCode == pBalanceStruct.Transactions[x].GLCode)
                            {
                                // check tax percentage
                                if (pBalanceStruct.TaxPerc == pBalanceStruct.Transactions[x].TaxPercentage)
                                {
                                    // recalc balance
                                    balance += pBalanceStruct.Transactions[x].Amount;

                                    // recalc tax balance
                                    taxBalance += pBalanceStruct.Transactions[x].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Not rethrown; the expense pass goes on with whatever amount was reached.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
        }

        /// <summary>
        /// Sums payment-side transactions for one GL code. The usual scope rule applies first:
        /// everything in CloseAndPost, otherwise a ReconID match or a reversal. Then the GL code
        /// must match, and either any percentage (AllTaxes) or an exact one. PaymentsMade chooses
        /// between two complementary sets: only uninvoiced type-20 transactions, or everything else
        /// dated on or before CloseDate. Each caller uses one set, so a transaction adds to at most
        /// one of those two totals.
        /// </summary>
        private static void getPaymentBalances(BalanceStruct pBalanceStruct, out decimal balance, out decimal taxBalance)
        {
            // define out vars
            balance = 0;
            // Zero start; the callers drop a row whose balance stays 0.
            taxBalance = 0;

            // On error, the catch below logs and leaves the partial sums in place.
            try
            {
                // check transactions
                if (pBalanceStruct.Transactions != null && pBalanceStruct.Transactions.Count > 0)
                {
                    // loop transactions
                    for (int x = 0; x < pBalanceStruct.Transactions.Count; x++)
                    {
                        // check if report accounting type is closed @post or trans is closed
                        if (pBalanceStruct.AccountingType == Enums.ReportAccountingType.CloseAndPost || pBalanceStruct.Transactions[x].ReconID == pBalanceStruct.ReconID || pBalanceStruct.Transactions[x].IsReversal)
                        {
                            // check gl code
                            if (pBalanceStruct.GLCode == pBalanceStruct.Transactions[x].GLCode)
                            {
                                // check tax percentage or include all taxes
                                if (pBalanceStruct.AllTaxes || pBalanceStruct.TaxPerc == pBalanceStruct.Transactions[x].TaxPercentage)
                                {
                                    // check if is payments made for debtors
                                    if (pBalanceStruct.PaymentsMade)
                                    {
                                        // check invoice info
                                        if (pBalanceStruct.Transactions[x].InvoiceID > 0)
                                        {
                                            // In payments-made mode only uninvoiced entries count,
                                            // so any transaction with a positive InvoiceID is
                                            // skipped.
                                            continue;
                                        }

                                        // check payment type
                                        if (pBalanceStruct.Transactions[x].PaymentTypeID != 20)
                                        {
                                            // Only payment type 20 is kept in this mode. Any other
                                            // type, including a transaction with no payment type,
                                            // is skipped.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // check payment type & inv id
                                        if (pBalanceStruct.Transactions[x].PaymentTypeID == 20 && pBalanceStruct.Transactions[x].InvoiceID <= 0)
                                        {
                                            // In the other mode, uninvoiced type-20 entries are
                                            // left out because the payments-made pass reports
                                            // them. Outside CloseAndPost, such an entry can still
                                            // start a GL code in the payment pass, but it adds
                                            // nothing to the total here.
                                            continue;
                                        }

                                        // check non invoiced
                                        if (pBalanceStruct.CloseDate < pBalanceStruct.Transactions[x].EffectiveDate.Date)
                                        {
                                            // Entries dated after the close day are skipped. Only
                                            // the date part of EffectiveDate is compared, so a
                                            // payment at 14:00 on the close day is kept when
                                            // CloseDate is midnight of that day.
                                            continue;
                                        }
                                    }

                                    // recalc balance
                                    balance += pBalanceStruct.Transactions[x].Amount;

                                    // recalc tax balance
                                    taxBalance += pBalanceStruct.Transactions[x].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged only; the out values keep what was summed before the error.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
        }

        /// <summary>
        /// Flips the sign of a row's three amounts when the accounting type is not CloseAndPost and
        /// the row is a refund or has expense type 6, 19, 17 or 18. Any other row, and every row in
        /// CloseAndPost, is returned untouched. A refund is flipped only once even if its type is
        /// also listed, because each branch returns. The caller stores the returned item, so the
        /// change reaches results through that return value.
        /// </summary>
        private static AccountingLineItem adjustAmountNegative(Enums.ReportAccountingType pAccountingType, AccountingLineItem expense)
        {
            // check if accounting type is close and post
            if (pAccountingType == Enums.ReportAccountingType.CloseAndPost)
            {
                // no change needed for close and post
                return expense;
            }

            // check if refund
            if (expense.IsRefund)
            {
                // make sure balance is negative
                expense.Amount *= -1;
                // AmountExl and TaxAmount change sign with Amount, so AmountExl still equals
                // Amount minus TaxAmount: 115, 100 and 15 become -115, -100 and -15.
                expense.AmountExl *= -1;
                // Multiplying by -1 negates the value rather than forcing it below zero, so a
                // refund total of -40 becomes 40.
                expense.TaxAmount *= -1;
                return expense;
            }

            // cash up
            if (expense.ExpenseTypeID == 6)
            {
                // Expense type 6 gets the same three-field negation as refunds. isExpense rejects
                // type 6 only in CloseAndPost, and this branch runs only outside it.
                expense.Amount *= -1;
                expense.AmountExl *= -1;
                expense.TaxAmount *= -1;
                // Returning here stops the later type checks. ExpenseTypeID holds a single value,
                // so a row can match at most one type branch in any case.
                return expense;
            }

            // pur inv
            if (expense.ExpenseTypeID == 19)
            {
                // Type 19 is negated the same way: a row of 50, 43.48 and 6.52 becomes -50, -43.48
                // and -6.52.
                expense.Amount *= -1;
                expense.AmountExl *= -1;
                expense.TaxAmount *= -1;
                return expense;
            }

            // postages
            if (expense.ExpenseTypeID == 17)
            {
                // Type 17 is handled identically; the type branches differ only in the value they
                // test.
                expense.Amount *= -1;
                expense.AmountExl *= -1;
                expense.TaxAmount *= -1;
                return expense;
            }

            // petty cash
            if (expense.ExpenseTypeID == 18)
            {
                // Type 18 is the last type listed. A row with any other expense type, such as 24
                // or 14, falls through and is returned unchanged.
                expense.Amount *= -1;
                expense.AmountExl *= -1;
                expense.TaxAmount *= -1;
                return expense;
            }

            // return original
            return expense;
        }

        /// <summary>
        /// Collects the TransactionID of every in-scope transaction whose GLCode and TaxPercentage
        /// equal the line item's, in list order. It uses the same scope rule as getBalances but
        /// applies no ExcludeFromOthers, expense-type or payment-type test. The matching GL code
        /// and percentage come from pLineItem, while scope comes from pBalanceStruct.
        /// </summary>
        private static List<int> getCreditNoteTransactions(BalanceStruct pBalanceStruct, AccountingLineItem pLineItem)
        {
            // define return var
            List<int> retVal = new List<int>();

            // On error, the IDs gathered so far are returned after logging.
            try
            {
                // check transactions
                if (pBalanceStruct.Transactions != null && pBalanceStruct.Transactions.Count > 0)
                {
                    // loop transactions
                    for (int x = 0; x < pBalanceStruct.Transactions.Count; x++)
                    {
                        // check if report accounting type is closed @post or trans is closed
                        if (pBalanceStruct.AccountingType == Enums.ReportAccountingType.CloseAndPost || pBalanceStruct.Transactions[x].ReconID == pBalanceStruct.ReconID || pBalanceStruct.Transactions[x].IsReversal)
                        {
                            // check gl code
                            if (pLineItem.GLCode == pBalanceStruct.Transactions[x].GLCode)
                            {
                                // check tax percentage
                                if (pLineItem.TaxPerc == pBalanceStruct.Transactions[x].TaxPercentage)
                                {
                                    // store tran id
                                    retVal.Add(pBalanceStruct.Transactions[x].TransactionID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Not rethrown; the row keeps a partial ID list.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            // return result
            return retVal;
        }

        /// <summary>
        /// General summing helper for one GL code and tax percentage, used by the levy, credit-note
        /// and allocation passes. After the scope, GL and percentage checks, CloseAndPost with
        /// IsExpenseType adds a transaction only when its ExcludeFromOthers equals ExcludeOthers,
        /// then continues so it is never added twice. In every other case the transaction is added.
        /// Example in CloseAndPost: transactions of 100 (flag true) and 60 (flag false) give 100
        /// with ExcludeOthers true, 60 with it false, and 160 when IsExpenseType is false.
        /// </summary>
        private static void getBalances(BalanceStruct pBalanceStruct, out decimal balance, out decimal taxBalance)
        {
            // define out vars
            balance = 0;
            // Zero start, so the out values are defined even for an empty list.
            taxBalance = 0;

            // Errors are caught below, and whatever was summed before the failure is kept.
            try
            {
                // check transactions
                if (pBalanceStruct.Transactions != null && pBalanceStruct.Transactions.Count > 0)
                {
                    // loop transactions
                    for (int x = 0; x < pBalanceStruct.Transactions.Count; x++)
                    {
                        // check if report accounting type is closed @post or trans is closed
                        if (pBalanceStruct.AccountingType == Enums.ReportAccountingType.CloseAndPost || pBalanceStruct.Transactions[x].ReconID == pBalanceStruct.ReconID || pBalanceStruct.Transactions[x].IsReversal)
                        {
                            // check gl code
                            if (pBalanceStruct.GLCode == pBalanceStruct.Transactions[x].GLCode)
                            {
                                // check tax percentage
                                if (pBalanceStruct.TaxPerc == pBalanceStruct.Transactions[x].TaxPercentage)
                                {
                                    // check accounting type is close and post
                                    if (pBalanceStruct.AccountingType == Enums.ReportAccountingType.CloseAndPost)
                                    {
                                        // check is expense type
                                        if (pBalanceStruct.IsExpenseType)
                                        {
                                            // check exclude others is true and others are excluded OR exclude others is false and others are included
                                            if ((pBalanceStruct.ExcludeOthers && pBalanceStruct.Transactions[x].ExcludeFromOthers) || (!pBalanceStruct.ExcludeOthers && !pBalanceStruct.Transactions[x].ExcludeFromOthers))
                                            {
                                                // recalc balance
                                                balance += pBalanceStruct.Transactions[x].Amount;

                                                // recalc tax balance
                                                taxBalance += pBalanceStruct.Transactions[x].TaxAmount;
                                            }

                                            // continue with loop
                                            continue;
                                        }
                                    }

                                    // recalc balance
                                    balance += pBalanceStruct.Transactions[x].Amount;

                                    // recalc tax balance
                                    taxBalance += pBalanceStruct.Transactions[x].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the caller's nonzero check on the amount decides whether a
                // row is made.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
        }
    }
}
