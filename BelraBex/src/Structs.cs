/*
 * Declares, inside one outer class, the data records that the rest of the program passes around.
 * Almost all of them are plain groups of fields with no behaviour. Most are structs, so assigning
 * or passing one makes a copy, but a copy's List, array, socket and other reference-typed fields
 * still point at the same objects. A handful are classes, and those are shared by reference. The
 * only logic here is in four ToString overrides that return a display field, in ReportStruct's add
 * and remove of report IDs, in ActivityDetails.InitAll's starting values, in the
 * DebtorInvoice.balance sum and in the ExpenseTypes numbering.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.SqlTypes;
using System.Net;
using JsonConverters;
using Newtonsoft.Json;
using System.Net.Sockets;

namespace BelraBex
{
    [System.Serializable]
    [System.Runtime.InteropServices.Guid("78355736-A3CB-4088-86B1-E5DA8D59F94D")]
    public partial class Structs
    {
        #region struct

        /// <summary>
        /// Pairs a contact ID and an account ID with the text to show for them. Because ToString
        /// returns DisplayText, any code that turns the value into a string, for example through
        /// string interpolation, gets that text instead of the type name.
        /// </summary>
        public struct BillAccount
        {
            public int ContactID;
            public int AccountID;
            public string DisplayText;

            /// <summary>
            /// Returns DisplayText unchanged. In a default-constructed value the field is null, so
            /// the result is null, and concatenating that result with other text adds nothing.
            /// </summary>
            public override string ToString()
            {
                return this.DisplayText;
            }
        }

        /// <summary>
        /// Holds a favourite's ID, its name and the report IDs it groups. Both methods below treat
        /// a null mReports the same as an empty one. Because this is a struct, AddReport and
        /// RemoveReport change only the variable they are called on. Calling them on an element
        /// read out of a List&lt;ReportStruct&gt; by index changes a temporary copy, and the stored
        /// element stays as it was unless the copy is assigned back.
        /// </summary>
        public struct ReportStruct
        {
            public int mReportFavoriteID;
            /// <summary>
            /// Entries keep insertion order. AddReport refuses an ID that is already present, so
            /// entries added only through it stay unique. Code that fills the list directly can add
            /// duplicates, and RemoveReport then removes every copy of the ID.
            /// </summary>
            public List<int> mReports;
            public string mName;

            /// <summary>
            /// Adds pReportID unless it is already listed, and returns true on every path, so the
            /// result can't tell a new entry from a duplicate. With mReports [2, 5], adding 5
            /// leaves [2, 5], and adding 9 gives a new list [2, 5, 9].
            /// </summary>
            public bool AddReport(int pReportID)
            {
                // A null list and an empty list are handled alike. A fresh list is created holding
                // just the new ID, so an empty list object that was there before is replaced
                // rather than reused.
                if (mReports == null || mReports.Count <= 0)
                {
                    mReports = new List<int>();
                    mReports.Add(pReportID);
                }
                //has items
                else
                {
                    // Linear scan for a duplicate. On a match the method returns at once and the
                    // list object is not touched, so the cost grows with the number of reports
                    // held.
                    for (int x = 0; x < mReports.Count; x++)
                    {
                        if (mReports[x] == pReportID)
                        {
                            return true;					//already existed in list
                        }
                    }
                    // The existing entries are copied into a new list and the new ID is appended
                    // there, instead of being added to the current list. Another copy of this
                    // struct that still refers to the old list keeps seeing it unchanged, so two
                    // copies that shared their report IDs stop sharing them after this call.
                    List<int> arr = new List<int>();
                    for (int x = 0; x < mReports.Count; x++)
                    {
                        arr.Add(mReports[x]);
                    }
                    arr.Add(pReportID);
                    // Repointing the field is what makes the addition visible through this
                    // variable. The old list object is left exactly as it was.
                    mReports = arr;
                }

                return true;
            }

            /// <summary>
            /// Removes pReportID and returns true on every path, including when the list is null,
            /// is empty or lacks the ID. With two or more entries every occurrence is removed, so
            /// [3, 7, 3] with 3 removed gives [7].
            /// </summary>
            public bool RemoveReport(int pReportID)
            {
                // A null list or an empty list returns straight away with the field unchanged, so
                // null stays null and an empty list stays empty.
                if (mReports == null || mReports.Count <= 0)
                {
                    return true;						//nothing to remove... so it will tell not to retrieve it
                }
                // With exactly one entry that is the ID, the list is set to null. Example: [4]
                // with 4 removed gives null, and [4] with 8 removed stays [4].
                if (mReports.Count == 1)
                {
                    // A single entry that differs from the ID returns without any change.
                    if (mReports[0] != pReportID)
                    {
                        return true;
                    }
                    // Only the one-entry case sets the field to null. The branch for several
                    // entries can also remove everything, as [4, 4] with 4 removed does, but it
                    // leaves an empty list instead. Code that reads mReports therefore has to
                    // check for both null and a Count of zero.
                    mReports = null;
                }
                else
                {
                    // Counts the entries that are kept. When the loop ends it equals
                    // arrTemp.Count.
                    int intCount = 0;
                    // The entries that are kept go into a new list, and the field is then
                    // repointed at it, as in AddReport. Copies of the struct that shared the old
                    // list keep all of their entries.
                    List<int> arrTemp = new List<int>();
                    for (int x = 0; x < mReports.Count; x++)
                    {
                        if (mReports[x] != pReportID)
                        {
                            arrTemp.Add(mReports[x]);
                            intCount++;
                        }
                    }
                    mReports = arrTemp;
                }

                return true;
            }
        }

        /// <summary>
        /// Records one action with a user, a date, a text and two integer codes. A default value
        /// has UserID 0, null strings and ActionDate equal to DateTime.MinValue. InitAll replaces
        /// those with its own starting values.
        /// </summary>
        public struct ActivityDetails
        {
            public int UserID;
            public string Description;
            public DateTime ActionDate;
            public string UserName;
            public int Category;
            public int Tag;

            /// <summary>
            /// Overwrites every field with a fixed starting value. It has to be called explicitly,
            /// because a struct's default value does not run it. Calling it after the fields have
            /// been filled wipes them.
            /// </summary>
            public void InitAll()
            {
                // Uses -1, unlike the 0 a fresh struct holds, so a value that went through InitAll
                // can be told apart from one that never did by this field.
                this.UserID = -1;
                // After InitAll, UserName and Description both hold non-null text, so callers can
                // use string members on them without checking for null first.
                this.UserName = "Unknown";
                // SqlDateTime.MinValue is the earliest value a SQL Server datetime column accepts,
                // and DateTime.MinValue, the struct default, lies before it. The SQL minimum keeps
                // this field within the range that a datetime column can store.
                this.ActionDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                this.Description = "";
                this.Category = 2;          //category
                this.Tag = -1;          //tag
            }
        }

        /// <summary>
        /// Holds one invoice with its reservation, guest, three dates and money totals. The balance
        /// property does not use mTotal, so mTotal and balance can differ when they come from
        /// different sources.
        /// </summary>
        public struct DebtorInvoice
        {
            public int mInvoiceID;
            public int mReservationID;
            public string mDescription;
            public string mGuestName;
            public string mPayResp;
            public DateTime mDate;
            public DateTime mDateDeparture;
            public DateTime mArrivalDate;
            public decimal mTotal;
            public decimal mCharges;
            public decimal mPayments;
            public decimal mExpenses;
            public string mVoucher;

            /// <summary>
            /// Computed on every read from the three stored totals and never cached, so a change to
            /// mCharges, mPayments or mExpenses shows up at once. The sum keeps each total's sign
            /// as stored: charges of 1000, payments of -600 and expenses of 50 give 450, while a
            /// payment stored as +600 would give 1650.
            /// </summary>
            public decimal balance
            {
                get
                {
                    return this.mCharges + this.mPayments + this.mExpenses;
                }
                set
                {

                }
            }
        }

        /// <summary>
        /// Pairs an ID with a name. ToString returns TypeName, so a list of these values shows the
        /// names while each item keeps its ID.
        /// </summary>
        public struct TypeStruct
        {
            public int TypeID;
            public string TypeName;

            /// <summary>
            /// Returns TypeName as is, which is null in a default value.
            /// </summary>
            public override string ToString()
            {
                return this.TypeName;
            }
        }

        /// <summary>
        /// Pairs a device name with its ID. ToString returns Name, so formatting the value shows
        /// only the name.
        /// </summary>
        public struct PaymentDevice
        {
            public string Name;
            public int DeviceID;

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// A general ID and text pair. ToString returns Text, so anything that formats the value
        /// shows only the text while the ID travels with it.
        /// </summary>
        public struct ComboStruct
        {
            public int ID;
            public string Text;

            public override string ToString()
            {
                return this.Text;
            }
        }

        /// <summary>
        /// A class despite its name. Passing or assigning it shares one object, so a change made
        /// through any reference is seen through all of them, unlike the structs around it.
        /// IssueDate is text rather than a DateTime, so sorting or comparing on it follows string
        /// rules unless it is parsed first.
        /// </summary>
        public class InvoiceViewStruct
        {
            public int InvoiceID;
            public string IssueDate;
            public string Comments;
            public string InvoiceTo;
            /// <summary>
            /// Amount, CreditNote, WriteOff, Allocations and Balance are separate stored decimals.
            /// Nothing in the class works Balance out from the others, so whoever fills them keeps
            /// them consistent.
            /// </summary>
            public decimal Amount;
            public bool IsCancelled;
            public decimal CreditNote;
            public decimal WriteOff;
            public decimal Allocations;
            public decimal Balance;
        }

        /// <summary>
        /// A class, so instances are shared by reference. This is the type that
        /// UpdateInvoiceTransactionDate.Invoice points at.
        /// </summary>
        public class AllocInvoiceTransDetail   // structure to hold invoice detail info
        {
            public decimal Amount;
            public int TransactionID;
            public string ReservationID; //could contain reservation id or guest nights eg. 484984 or 7
            /// <summary>
            /// DateCreated is text, so this type does no date conversion or checking on it.
            /// </summary>
            public string DateCreated;
            public string Description;
            public string accountID;   // for departure date and guest name
            /// <summary>
            /// Expense, Payment and Charge are three independent booleans. The class does not stop
            /// more than one of them, or none, from being true.
            /// </summary>
            public bool Expense;
            public bool Payment;
            public bool Charge;
            public int InvoiceID;  // used to populate fields for view timeline transactions
        }

        /// <summary>
        /// A class. Unlike AllocInvoiceTransDetail, its DateCreated is a DateTime and it has no
        /// invoice or reservation link. ExpenseTypeID is a plain int, so comparing it with an
        /// ExpenseTypes member needs a cast.
        /// </summary>
        public class AllocDetail  // structure for allocation transactions
        {
            public decimal Amount;
            public int TransactionID;
            public int ExpenseTypeID;
            public DateTime DateCreated;
            public string Description;
        }

        /// <summary>
        /// A class holding a first name and a reservation ID. Both start as null and 0 until they
        /// are set.
        /// </summary>
        public class ReservationMoveDetail // structure to hold reservation move details
        {
            public string Firstname;
            public int ReservationID;
        }

        public class LoadRoomsDataTable // data structure
        {
            public string ProductDisplayName;   // display name to the user
            public int prodID; // unique ID
        }

        /// <summary>
        /// A class that pairs a transaction record with a new date. It holds no invoice ID of its
        /// own, only what the referenced record carries.
        /// </summary>
        public class UpdateInvoiceTransactionDate  // structure for updating date
        {
            /// <summary>
            /// Holds a reference to an AllocInvoiceTransDetail object, not a copy, so changing that
            /// object's fields through this member also changes the caller's instance. In a new
            /// instance it is null until one is assigned.
            /// </summary>
            public AllocInvoiceTransDetail Invoice; // invoice transaction
            public DateTime Date; // new date
        }

        /// <summary>
        /// A class holding an invoice ID and its new issue date. Unlike
        /// InvoiceViewStruct.IssueDate, the date here is a DateTime.
        /// </summary>
        public class UpdateInvoiceDateStruct  // structure to update invoice date
        {
            public int InvoiceID;
            public DateTime NewIssueDate;
        }

        /// <summary>
        /// A class holding one storage area's stock. UnitsOnHand is a decimal, so fractional
        /// quantities such as 2.5 units fit.
        /// </summary>
        public class UnitsInStorageAreaStruct
        {
            public int StorageAreaID;
            public decimal UnitsOnHand;
        }

        /// <summary>
        /// Flattens guest and stay details into one struct. Folio and ContactID are ints that
        /// default to 0, and the string fields default to null, so a partly filled value carries
        /// null for anything that was not set.
        /// </summary>
        public struct APIInfo
        {
            /// <summary>
            /// TItle of reservation record = guest name
            /// </summary>
            public string Title;
            /// <summary>
            /// Arrival and Departure are plain DateTime values. This type does not check that
            /// Departure falls after Arrival.
            /// </summary>
            public DateTime Arrival;
            public DateTime Departure;
            /// <summary>
            /// ContactID = Guest ID
            /// </summary>
            public int ContactID;
            public string FirstName;
            public string LastName;
            public string CellNo;
            public string Email;
            public string Room;
            public int Folio;

            public string ContactText1;
            public string ContactText2;
        }

        /// <summary>
        /// Flattens an account and one contact into a single record. The address parts are separate
        /// strings here, whereas ContactSearchCriteria holds them inside a nested Address struct.
        /// </summary>
        public struct AccountContactDetails
        {
            public int AccountID;
            public string AccountName;
            public int ContactID;
            public string ContactName;
            public string ContactEmail;
            public string ContactTelNo;
            public string ContactMobile;
            public string ContactFax;
            public string ContactCountry;
            public string ContactProv;
            public string ContactCity;
            public string ContactAddress;
            public string ContactCode;
        }

        /// <summary>
        /// mCommission is a double while money fields elsewhere are decimal. Using it in a decimal
        /// calculation needs an explicit cast, and a value such as 0.1 is held only approximately.
        /// </summary>
        public struct AccountRatesInfo
        {
            public int mAgentRateID;
            public int mAccountID;
            public int mRateNameID;
            public bool mCommDeducted;
            public double mCommission;
            public bool mIsDefaultRate;
        }

        /// <summary>
        /// Stores two balances and two dates exactly as given. ClosingBalance is not derived from
        /// OpeningBalance or from any transactions here.
        /// </summary>
        public struct AccountingExportBalances
        {
            public string Debtor;
            public decimal OpeningBalance;
            public decimal ClosingBalance;
            public DateTime CloseDate;
            public DateTime PrevCloseDate;
        }

        /// <summary>
        /// Groups the transaction lines, the balances and the GRV invoices under one export date.
        /// Both List fields are null in a default value. Copying the struct copies only the list
        /// references, so adding to Transactions through one copy shows up in every copy.
        /// </summary>
        public struct AccountingExportStruct
        {
            public List<AccountingTransStruct> Transactions;
            public AccountingExportBalances Balances;
            public List<AccountingGRVInvoices> GRVInvoices;
            public DateTime ExportDate;
        }

        /// <summary>
        /// TaxPerc here is a decimal, while AccountingLineItem.TaxPerc and
        /// DetailsStruct.TaxPercentage are doubles, so moving a rate between them needs an explicit
        /// conversion. Amount, DeliveryFee, Discount and TaxAmount are stored figures and are not
        /// computed from Details.
        /// </summary>
        public struct AccountingGRVInvoices
        {
            public string SupplierName;
            public string SupplierCode;
            public string GLCode;
            public string Reference;
            public string OrderNumber;
            public decimal Amount;
            public decimal DeliveryFee;
            public decimal Discount;
            public decimal TaxAmount;
            public decimal TaxPerc;
            public DateTime InvoiceDate;
            /// <summary>
            /// Each DetailsStruct in this list is a value. Changing an element read by index does
            /// not alter the stored element until it is assigned back through the indexer.
            /// </summary>
            public List<DetailsStruct> Details;
        }

        /// <summary>
        /// Expense types that the accounting export treats on their own, by ExpenseTypeID: tax
        /// and VAT, credit-note claims, fees, floats, petty cash, vouchers and the internal card
        /// and EFT payments. They come after the IDs that Enums.ExpenseTypeConsts holds.
        /// </summary>
        public enum ExpenseTypes
        {
            /// <summary>
            /// The first member is fixed at 110 and each later member takes the previous value plus
            /// one, so taxrefund is 111, Float is 121 and Voucher, the last, is 128. Inserting,
            /// removing or reordering a member shifts every value after it. That would change which
            /// member a stored ExpenseTypeID integer maps to, so a new member goes at the end or
            /// takes an explicit value.
            /// </summary>
            taxpayment = 110,
            taxrefund,
            vatpayment,
            vatrefund,
            creditnoteclaims,
            shrinkage,
            Bad_debts,
            KLAIM_FEE,
            ADMIN_FEE,
            CHANGE_FEE,
            RESERVATION_FEE,
            Float,
            Petty,
            EscanExpense,
            /// <summary>
            /// InternalCreditCardPayment (124) and InternalEftPayment (125) are distinct from
            /// CreditCardPayment (126) and EftPayment (127), so a check against one of these values
            /// does not match its counterpart.
            /// </summary>
            InternalCreditCardPayment,
            InternalEftPayment,
            CreditCardPayment,
            EftPayment,
            Voucher
        }

        /// <summary>
        /// One line of an accounting post, with money and tax figures and a set of independent
        /// flags. The struct does not keep the flags mutually exclusive or tie Amount to AmountExl
        /// and TaxAmount, so whoever fills it sets each one. TaxPerc is a double while the amounts
        /// are decimal.
        /// </summary>
        public struct AccountingLineItem
        {
            public string Debtor;
            public string GLCode;
            public string GLDescription;
            public int Folio;
            public DateTime EffectiveDate;
            public DateTime BankDate;
            public DateTime DateCreated;
            public decimal AmountExl;
            public decimal TaxAmount;
            public decimal Amount;
            public double TaxPerc;
            public decimal TotalCredit;
            public int TaxID;
            public int TaxTypeID;
            public string TaxTypeCode;
            public int ExpenseTypeID;
            public bool IsRefund;
            public bool IsWriteOff;
            public bool IsCreditNote;
            public int Pastel_InternalID;
            public Guid InternalGuid;
            /// <summary>
            /// CredNoteTransIds is null in a default value. Once a list is assigned, every copy of
            /// the struct shares that same list object.
            /// </summary>
            public List<int> CredNoteTransIds;
            public bool IsAllocation;
            public bool IsSupplierPayment;
            public bool IsDepositPayment;
            public bool IsPaymentMade;
            public bool IsBatchLine;

        }

        /// <summary>
        /// Wraps the line items with the export ID, the date and an Enums.ReportAccountingType.
        /// LineItems holds struct values, so a line changed after being read by index has to be
        /// written back into the list.
        /// </summary>
        public struct AccountingPostData
        {
            public List<AccountingLineItem> LineItems;
            public int ExportID;
            public DateTime ExportDate;
            public Enums.ReportAccountingType ReportAccountingType;
        }

        /// <summary>
        /// Carries the recon IDs, the current and previous recon dates, a month-end flag, the
        /// ledger opening figures and the transaction lines. Only the debtor ledger has both an
        /// opening and a closing field. OpeningBalance and ClosingBalance are stored and not summed
        /// from Transactions.
        /// </summary>
        public struct AccountingReconStruct
        {
            public int ReconID;
            public int MinReconID;
            public DateTime ReconDate;
            public DateTime PrevReconDate;
            public bool IsMonthEnd;
            public decimal DepositLedgerOpening;
            public decimal InHouseLedgerOpening;
            public decimal DebtorLedgerOpening;
            public decimal DebtorLedgerClosing;
            public decimal OpeningBalance;
            public decimal ClosingBalance;
            public List<AccountingTransStruct> Transactions;
        }

        /// <summary>
        /// One transaction line, the element type of the lists in AccountingExportStruct,
        /// AccountingReconStruct and TrialBalanceStruct. Its ID fields (TransactionID,
        /// ExpenseTypeID, PaymentTypeID, ProductID, LevyID, InvoiceID and the rest) are plain ints
        /// that default to 0, so a zero is indistinguishable from a field that was never set.
        /// </summary>
        public struct AccountingTransStruct
        {
            public string GLCode;
            public string GLDescription;
            public string Description;
            public decimal Amount;
            public decimal TaxAmount;
            /// <summary>
            /// TaxPercentage is a double while Amount and TaxAmount are decimal, so combining them
            /// needs a cast in one direction or the other.
            /// </summary>
            public double TaxPercentage;
            public int TransactionID;
            public int ExpenseTypeID;
            public int PaymentTypeID;
            public int ProductID;
            public int LevyID;
            public int ReconID;
            public int AccountID;
            public int InvoiceID;
            public bool IsReversal;
            public DateTime EffectiveDate;
            public int CreditNoteID;
            public bool IsReFund;
            public DateTime InvoiceDate;
            public bool AdjustNegativeAmount;
            public DateTime BankDate;
            public DateTime CreatedDate;
            public int ReservationID;
            public string GuestName;
            public string CompanyName;
            public bool ExcludeFromOthers;
            public int DebtorsDayEnd;
            public int InHouseDayEnd;
            public string PaymentTypeDescription;
        }

        /// <summary>
        /// mDepositPerc is a float, which gives about seven significant digits. Turning it into a
        /// decimal deposit amount needs an explicit conversion.
        /// </summary>
        public struct AccountsStruct
        {
            public int mAccountID;
            public int mAccountTypeID;
            public string mName;
            public bool mTaxed;
            public bool mIsActive;
            public float mDepositPerc;
        }

        /// <summary>
        /// Applies one IsActive value to every ID of one Enums.DataTables kind. IDs is null until a
        /// list is assigned.
        /// </summary>
        public struct ActivateDataTableItem
        {
            public Enums.DataTables Type;
            public List<int> IDs;
            public bool IsActive;
        }

        /// <summary>
        /// Summarises one reservation with its folio, guest, room, dates and amount. Amount is a
        /// single stored decimal with no breakdown.
        /// </summary>
        public struct ActiveOutReservations
        {
            public int Folio;
            public string GuestName;
            public string Room;
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
            public decimal Amount;
        }

        public struct ActiveTerminalInfo
        {
            public int POSTerminalID;
            public string TerminalNo;
        }

        /// <summary>
        /// CountryID is an int while the other parts are free text. ContactSearchCriteria embeds
        /// this struct by value, so each search criteria carries its own copy of the address.
        /// </summary>
        public struct Address
        {
            public int CountryID;
            public string Province;
            public string City;
            public string StreetAddress;
            public string Code;
        }

        public struct AgentDetails
        {
            public string Name;
            public string Number;
            public string Cell;
            public string Email;
            public string Skype;
        }

        /// <summary>
        /// Rooms is a single string here, whereas AvailableProductType holds its rooms and product
        /// IDs as lists.
        /// </summary>
        public struct AllAvailableRooms
        {
            public int Count;
            public string Rooms;
            public string Description;
            public int ProductID;
        }

        /// <summary>
        /// The same four fields as AllAvailableRooms plus ProductTypeID. The two are separate
        /// types, so converting between them means copying field by field.
        /// </summary>
        public struct AllAvailableWizardRooms
        {
            public int Count;
            public string Rooms;
            public string Description;
            public int ProductID;
            public int ProductTypeID;
        }

        /// <summary>
        /// Holds both mResStatusID and the mResStatus text. Nothing keeps the two in step when one
        /// of them changes.
        /// </summary>
        public struct AllDebtors
        {
            public int mResID;
            public int mAccountID;
            public string mGuestName;
            public string mAccountName;
            public DateTime mArrivalDate;
            public DateTime mDepartureDate;
            public decimal mAmount;
            public int mResStatusID;
            public string mResStatus;
        }

        public struct AllResersTransactionsStruct
        {
            public int ReservationStatusID;
            public string ReservationStatusName;
            public int ReservationsCount;
            public decimal AmountDuo;
        }

        public struct AppSecurityInfo
        {
            public int mAppSecuretyID;
            public string mName;
            public string mDescription;
            public string mHeader;
        }

        public struct ArrivalDepartureDateStruct
        {
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
        }

        /// <summary>
        /// Flags and settings for one automated send. SMSText, DOCName and DOCID are stored
        /// regardless of SendSMS and SendDOC, and the struct does not tie the flags to whether
        /// those fields are filled.
        /// </summary>
        public struct AutomateEntry
        {
            public bool Active;
            public bool SendSMS;
            public bool SendDOC;
            public int RuleValue; //DaysArrivals, DaysDepartures, Days16HrsCheckout
            public string SMSText;
            public string DOCName;
            public int DOCID;
        }

        public struct AvailResetStruct
        {
            public int CRS_ReservationID;
            public int PMS_ReservationID;
        }

        /// <summary>
        /// ProductID and Rooms are two separate lists, and Count is stored apart from both. Count
        /// need not equal ProductID.Count or Rooms.Count unless whoever fills the struct keeps them
        /// equal.
        /// </summary>
        public struct AvailableProductType
        {
            public List<int> ProductID;
            public int Count;
            public List<string> Rooms;
            public string Description;
            public int ProductTypeID;
        }

        public struct AvailableProductsStruct
        {
            public int ProductID;
            public string ProductName;
            public string ProductDescription;
            public int ProductTypeID;
            public string ProductTypeName;
        }

        /// <summary>
        /// Describes one terminal. mTermType comes from Enums.BankswitchType, mPort is a plain int
        /// that is not range-checked here, and mTermID is text.
        /// </summary>
        public struct BankTerminalInfo
        {
            public string mTermName;
            public string mTermID;
            public Enums.BankswitchType mTermType;
            public int mPort;
            public string mTermURL;
        }

        /// <summary>
        /// Quantity and Amount are stored side by side. This type derives no unit price or total
        /// from them.
        /// </summary>
        public struct BankTransaction
        {
            public int BankTransactionID;
            public string Desctioption;
            public DateTime TransactionDate;
            public int Quantity;
            public decimal Amount;
            public int ContactID;
            public string ContactName;
            public int AccountID;
        }

        public struct BillingAccountDetails
        {
            public int ID;
            public decimal Balance;
            public bool IsAllInvoiced;
            public bool IsContact;
        }

        public struct BlockedReservation
        {
            public int ProductID;
            public int ReservationID;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public string Remarks;
        }

        /// <summary>
        /// Has the same ID, Result, CaptionText and MessageText fields as ResponseStruct, plus
        /// UserIDs, which stays null until a list is assigned.
        /// </summary>
        public struct CashUpResponseStruct
        {
            public int ID;
            public List<int> UserIDs;
            public bool Result;
            public string CaptionText;
            public string MessageText;
        }

        /// <summary>
        /// Holds two printer names and the CombinedPrint flag. Nothing here decides which printer
        /// is used; the struct only carries the settings.
        /// </summary>
        public struct CategoryStoragePrinter
        {
            public int CategoryID;
            public int StorageAreaID;
            public string Printer;
            public string Printer2;
            public bool CombinedPrint;
            public bool UseRecipeStorageArea;
        }

        /// <summary>
        /// Result and ErrMessage are independent fields. A default value has Result false and
        /// ErrMessage null.
        /// </summary>
        public struct ChangeResStatusResponse
        {
            public SdhReservation Reservation;
            public bool Result;
            public string ErrMessage;
        }

        public struct ChangeTransResponsibleStruct
        {
            public SdhReservation Reservation;
            public int OldAccountID;
            public int NewAccountID;
            public int ActiveUserID;
        }

        /// <summary>
        /// Bundles the settings for one channel in a single value. Copying it copies only the
        /// references held by its List fields, so every copy sees the same lists. In a default
        /// value each of those lists is null.
        /// </summary>
        public struct ChannelsStruct
        {
            public VenueChannelInfo Channel;
            public List<WebRoomType.PolicySetup> Policies;
            public List<WebRoomType.PolicySetup> CancelPolicies;
            public List<SdlFeePolicies> FeePolicies;
            public List<SdlAttractions> Attractions;
            public SdlRestaurant Restaurant;
            public SdlVenueInfo VenueInfo;
            public List<int> SelectedRoomIDs;
            public List<RatesSetup> SelectedRates;
            public List<WebRoomType> WebRoomTypes;
            public List<SdlImage> GalleryImages;
            public List<BDCPromotion> Promotions;
            public List<SdlChannelVenueSpecial> VenueSpecials;
            public SdlImage WebsiteLogo;
            public List<RoomTypeImageStruct> RoomTypeImages;
            public List<BDCOpportunity> Opportunities;
            public ChannelProperty ChannelProperty;
            public List<WebRoomType> OnlineRoomTypes;
            public string HotelCode;
        }

        /// <summary>
        /// Adults is an int while the three child counts are short, so arithmetic that mixes them
        /// produces an int. ReserInfo holds many of the same fields, but the two are separate
        /// types.
        /// </summary>
        public struct ChargeInfo
        {
            public bool DoSave;
            public bool IsQuote;
            public bool IsConfRoom;
            public int Adults;
            public short Child1;
            public short Child2;
            public short Child3;
            public int ProductID;
            public int ConfResID;
            public bool ChargeConference;
            public int RateNameID;
            public int CustomRateID;
            public int ChargeTo_AccountID;
            public int ChargeTo_ReservationID;
            public int Original_ReservationID;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public bool IsTempStorage;
            public bool ForceLongStayRule;
            public List<ReservationRates> ReservationRates;
            public DateTime EffectiveDate;
        }

        /// <summary>
        /// Here Adults is a short like the child counts, unlike ChargeInfo where it is an int, so
        /// copying Adults from ChargeInfo needs an explicit narrowing cast. Amount and
        /// AmountInclLevies are both stored, and neither is computed from the other.
        /// </summary>
        public struct ChargeProductTransStruct
        {
            public int QuoteID;
            public int ReservationID;
            public int ProductID;
            public int PackageID;
            public int LevyID;
            public int ExpenseTypeID;
            public DateTime EffectiveDate;
            public string Comments;
            public int Quantity;
            public decimal Amount;
            public short Adults;
            public short Child1;
            public short Child2;
            public short Child3;
            public int RateNameID;
            public int StorageAreaID;
            public bool IsMiniBarProduct;
            public int CategoryID;
            public decimal AmountInclLevies;
        }

        /// <summary>
        /// A close relative of ReserTagInfo that adds Group and Balance and drops ProductCount.
        /// </summary>
        public struct CheckOutTagInfo
        {
            public int ResID;
            public int ContactID;
            public int AccountID;
            public string Name;
            public string Room;
            public string Group;
            public bool IsConference;
            public DateTime Arrival;
            public DateTime Departure;
            public decimal Balance;
        }
        public struct ChildTexts
        {
            public string Child1Text;
            public string Child2Text;
            public string Child3Text;
        }

        public struct CommFixTax
        {
            public int mTransactionID;
            public int mAccountID;
            public string mComments;
            public decimal mAmount;
        }

        public struct CommTransactions
        {
            public int mTransactionID;
            public int mReservationID;
            public DateTime mEffectiveDate;
            public string mAccountName;
            public int mAccountID;
            public decimal mAmount;
        }

        /// <summary>
        /// DateArrival and DateDepart are strings, so this type does not parse or check them as
        /// dates.
        /// </summary>
        public struct ConfListStruct
        {
            public int ReservationID;
            public string GroupName;
            public string DateArrival;
            public string DateDepart;
        }

        /// <summary>
        /// Address is a nested struct held by value. In a default instance it has CountryID 0 and
        /// null strings.
        /// </summary>
        public struct ContactSearchCriteria
        {
            public int TitleID;
            public string FirstName;
            public string LastName;
            public string CellNumber;
            public string TelNumber;
            public string EmailAddress;
            public Structs.Address Address;
        }

        public struct ContactTexts
        {
            public string ContactText1;
            public string ContactText2;
        }

        public struct ContextMenuItems
        {
            public int mAccountTypeID;
            public bool mIsBookBy;
            public string mName;
        }

        public struct CreditNoteReservations
        {
            public int ResID;
            public string GuestName;
            public string RoomName;
        }

        /// <summary>
        /// mOnDate is a separate flag next to the mFromDate and mToDate range. The struct does not
        /// check that mFromDate is on or before mToDate.
        /// </summary>
        public struct Criteria
        {
            public int mInvoiceID;
            public int mReservationID;
            public int mAccountID;
            public string mFirstName;
            public string mLastName;
            public bool mOnDate;
            public DateTime mFromDate;
            public DateTime mToDate;
        }

        public struct CurrentPaxNumber
        {
            public int ResID;
            public int Adult;
            public int Child1;
            public int Child2;
            public int Child3;
        }

        public struct CustomRateExtraProductDisplay
        {
            public int ProductID;
            public string Name;
            public decimal Ammount;
            public decimal ChildrenAmount;
            public bool Selected;
        }

        /// <summary>
        /// Holds the name, SqlDbType and value of one SQL parameter. Value is typed object, so a
        /// number or DateTime stored in it is boxed, and a default value holds null.
        /// </summary>
        public struct DBParam
        {
            public string Name;
            public SqlDbType DBType;
            public object Value;
        }

        /// <summary>
        /// Records one script's state with three flags, the text, an error message and the
        /// execution time. mDateExecuted defaults to DateTime.MinValue when it has not been set.
        /// </summary>
        public struct DBScriptInfo
        {
            public int mScriptID;
            public bool mExecuted;
            public bool mWritten;
            public bool mReplicationOnly;
            public string mName;
            public string mScript;
            public string mErrorMessage;
            public DateTime mDateExecuted;
        }

        public struct DashboardItem
        {
            public int DashboardItemID;
            public string Name;
            public string Description;
            public int DisplayIndex;
        }

        public struct DateComboStruct
        {
            public DateTime Date;
        }

        /// <summary>
        /// The ageing columns current and days7 through days120 and the balance are separate stored
        /// decimals, and balance is not summed from them here. InvoiceIDs and ReservationIDs are
        /// string arrays that are null by default, so the IDs are held as text rather than as ints.
        /// </summary>
        public struct DebtorAgeing
        {
            public int accountID;
            public int accountTypeID;
            public int reservationID;
            public int contactID;
            public string debtorName;
            public string groupName;
            public decimal current;
            public decimal days7;
            public decimal days30;
            public decimal days60;
            public decimal days90;
            public decimal days120;
            public decimal balance;
            public DateTime arrival;
            public string comments;
            public string[] InvoiceIDs;
            public string[] ReservationIDs;
            public string ContactDisplayText;
        }

        public struct DebtorCommTrans
        {
            public bool mIsPaid;
            public string mDescription;
            public decimal mAmount;
            public DateTime mDate;
            public DateTime mDatePaid;
        }

        public struct DebtorInvoices
        {
            public int mAccountID;
            public int mInvoiceID;
            public DateTime mDate;
            public string mDescription;
            public decimal mAmount;
            public decimal mCommission;
            public decimal mPayments;
        }

        public struct DebtorReservationsByStatus
        {
            public int ReservationID;
            public string GuestName;
            public string ProductName;
            public DateTime DateArrival;
            public DateTime DateDepart;
            public decimal Amount;
            public int ReservationStatusID;
        }

        /// <summary>
        /// Because mInvoiceID is an int it cannot hold null, and a default value holds 0 there.
        /// </summary>
        public struct DebtorTrans
        {
            public int mInvoiceID; //NULL=unalloc/alloc pay/exp
            public int mExpenseTypeID;
            public int mPaymentTypeID;
            public int mTransactionID;
            public int mReservationID;
            public bool mCreditNotePaid;

            public Enums.TransType mType;
            public string mDescription;
            public DateTime mDate;
            public decimal mAmount;
        }

        public struct DebtorUninvoicedReservations
        {
            public int ResID;
            public string DebtorName;
            public decimal Balance;
        }

        public struct DebtorUninvoicedTransactions
        {
            public int TransactionID;
            public DateTime DateEffective;
            public string ProductDesc;
            public bool IsProduct;
            public string PaymentDesc;
            public bool IsPayment;
            public string LevyDesc;
            public bool IsLevy;
            public string Comments;
            public bool IsComment;
            public decimal Amount;
            public bool Selected;
        }

        public struct Debtors
        {
            public int mAccountID;
            public string mName;
        }

        public struct DebtorsUnallocatedStruct
        {
            public int TransactionID;
            public string CompanyName;
            public DateTime DateEffective;
            public DateTime BankDate;
            public DateTime DateCreated;
            public string Comments;
            public decimal UnallocatedAmount;
            public decimal TotalAmountReceived;
        }

        public struct DeliveryContact
        {
            public int ContactID;
            public string Title;
            public string FirstName;
            public string LastName;
            public string IDNo;
            public string CellNo;
            public string TelNo;
            public string Email;
            public string StreetAddress;
            public bool BlackListed;
            public DateTime PreviousOrder;
        }

        public struct DepositsPaid
        {
            public int Folio;
            public string GuestName;
            public string CompanyName;
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
            public decimal Sales;
            public decimal DespositPaid;
        }

        /// <summary>
        /// GoodsID is int?, the only nullable field in this type, so an absent value is null rather
        /// than 0. TotalUnits and TotalGoodsOnHand are stored figures, not computed from the
        /// received and returned units.
        /// </summary>
        public struct DetailsStruct
        {
            public string OrderNumber;
            public int ProductID;
            public decimal UnitsReceived;
            public decimal UnitsReturned;
            public decimal UnitPrice;
            public double TaxPercentage;
            public int MeasurementID;
            public decimal TotalUnits;
            public decimal TotalGoodsOnHand;
            public int? GoodsID;
            public decimal Discount;
        }

        public struct DiscountReasons
        {
            public int ID;
            public string Reason;
        }

        public struct DocumentWithVariables
        {
            public int HTMLDocID;
            public int ReservationID;
            public int ContactID;
            public int AccountID;
            public int InvoiceID;
            public int ActiveUserID;
            public Enums.HTMLDocType HTMLDocType;
            public Enums.InvoiceType InvoiceType;
            public bool UseGroupPax;
            public bool Email;
            public int TranID;
            public SdhHTMLDoc.StatementType StatementType;
            public DateTime EndDate;
        }

        /// <summary>
        /// TO, CC, BCC, AttachFile and AttachHTML are lists that stay null in a default value. Code
        /// has to create each list before calling Add on it, or it gets a NullReferenceException.
        /// </summary>
        public struct Email
        {
            public string Body;
            public string Subject;
            public List<string> TO;
            public List<string> CC;
            public List<string> BCC;
            public List<string> AttachFile;
            public List<SdhHTMLDoc> AttachHTML;
        }

        /// <summary>
        /// Sales, Expenses, Commissionable, Commission, CCFees and CommissionDue are all stored
        /// decimals. No figure is computed from the others inside this struct.
        /// </summary>
        public struct EmployeeCommStruct
        {
            public decimal Sales;
            public decimal Expenses;
            public decimal Commissionable;
            public decimal Commission;
            public decimal CCFees;
            public decimal CommissionDue;
        }

        public struct ExtraProduct
        {
            public int ProductID;
            public decimal Unit;
            public decimal ChildrenAmount;
            public bool Selected;
        }

        public struct ForecastingGroupStruct
        {
            public int Folio;
            public int GroupID;
            public string GroupName;
            public string BookedBy;
            public string Paymentresposibility;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public int Adults;
            public int children;
            public string Remarks;
            public decimal BalanceGuest;
            public decimal BalanceCompany;
            public decimal TotOutstanding;
        }

        public struct Function
        {
            public Enums.functions mFunction;
            public string mDescription;
            public int mCount;
            public decimal mAmount;
        }

        /// <summary>
        /// TipPaid and TipPaid_TransactionID are kept side by side, as are CommissionPaid and
        /// IsRefund. The struct does not link any flag to the ID next to it.
        /// </summary>
        public struct GLTransaction
        {
            public int ReservationID;
            public DateTime DateArrival;
            public DateTime DateDepart;
            public string Guest;
            public string Company;
            public string TransCompany;
            public decimal Amount;
            public int PaymentTypeID;
            public int ExpenseTypeID;
            public int ProductID;
            public bool TipPaid;
            public int TipPaid_TransactionID;
            public int LevyID;
            public DateTime DateEffective;
            public DateTime BankDate;
            public int MonthEndID;
            public int AccountID;
            public bool CommissionPaid;
            public bool IsRefund;
        }

        public struct GOSWebLinkData
        {
            public string VenueActivationText;
            public string WebLink;
        }

        /// <summary>
        /// Unlike DetailsStruct, GoodsID here is a plain int, so a missing value shows as 0 rather
        /// than null.
        /// </summary>
        public struct GoodsReturnDetailsStruct
        {
            public int GoodsID;
            public string OrderNumber;
            public int ProductID;
            public decimal UnitsReturned;
            public decimal UnitPrice;
            public double TaxPercentage;
            public int MeasurementID;
            public decimal TotalGoodsOnHand;
            public int StorageAreaID;
        }

        public struct GroupDetailsSaveData
        {
            public string GroupName;
            public string Voucher;
            public string Remarks;
            public int ReservationTypeID;
            public int ReservationReasonID;
            public int ReferalID;
            public int CountryID;
            public int IntTourOperatorID;
        }

        public struct GroupInfo
        {
            public int mGroupReservationID;
            public string mGroupName;
            public DateTime mArrivalDate;
            public DateTime mDepartureDate;
        }

        public struct GuestAgeing
        {
            public int mResID;
            public string mResName;
            public decimal mTotal;
            public int mResStatus;
        }

        public struct GuestInfo
        {
            public string Name;
            public string Cell;           //cell, tel, CarReg1No, 2, sm del email
            public string Tel;
            public string ContactText1;
            public string ContactText2;
            public string CarReg1No;
            public string CarReg2No;
            public string Email;

            public string Nationality;
        }

        public struct HistoryTransaction
        {
            public int TransactionID;
            public int ReservationID;
            public string Description;
            public DateTime EffectiveDate;
            public DateTime BankDate;
            public string Comments;
            public DateTime ActionDate;
            public decimal Amount;
            public int CreatedUserID;
            public string CreatedUserName;
            public int ChangeUserID;
            public string ChangeUserName;
            public string ChangeReason;
            public int ProductID;
            public int ExpenseTypeID;
            public int PaymentTypeID;
            public int LevyID;
            public bool IsCancelled;
        }

        public struct ImageTagStruct
        {
            public int BDCTagID;
            public bool IsMain;
        }

        public struct IncompleteStockTakes
        {
            public string StorageArea;
            public DateTime ScheduledDate;
            public DateTime StockListCreatedDate;
            public string StockListEmployee;
            public DateTime StockTakeDate;
            public string StockTakeEmployee;
        }

        /// <summary>
        /// Pairs an invoice ID with one stored balance.
        /// </summary>
        public struct Invoice
        {
            public int ID;
            public decimal Balance;
        }

        public struct InvoiceAmount
        {
            public decimal Amount;
            public decimal TaxAmount;
        }

        /// <summary>
        /// Carries the same Charges, Payments, Expenses and Total figures as DebtorInvoice but
        /// without a balance property, so no sum is worked out here.
        /// </summary>
        public struct InvoiceDetailsStruct
        {
            public int InvoiceID;
            public decimal Payments;
            public decimal Expenses;
            public decimal Total;
            public decimal Charges;
        }

        public struct InvoiceLayoutInfo
        {
            public int mInvoiceLayoutID;
            public int mProductID;
            public int mProductTypeID;
        }

        public struct InvoiceList
        {
            public int mInvoiceID;
            public DateTime mDate;
            public string mDescription;
        }

        public struct InvoiceSaveResponseStruct
        {
            public string ErrorMessage;
            public SdhInvoice Invoice;
        }

        public struct IssueStockStruct
        {
            public int ProductID;
            public decimal Quantity;
            public int StorageAreaID;
            public string Measurement;
            public int RecipeID;
        }

        /// <summary>
        /// mAmount is a double, kept next to its Enums.LevyAmountTypes value mAmountType. The
        /// struct itself applies neither to any amount.
        /// </summary>
        public struct LevyInfo
        {
            public int mLevyID;
            public int mVenueID;
            public string mName;
            public string mDescription;
            public Enums.LevyAmountTypes mAmountType;
            public double mAmount;
            public bool mAccomOnly;
            public bool mIsActive;
            public bool mTransExist;
        }

        public struct MerchantInfo
        {
            public string mMerchantID;
            public string mTerminalID;
        }

        public struct MessagesResponseStruct
        {
            public List<string> Messages;
            public bool Result;
        }

        public struct MoveReservationStruct
        {
            public int ProductID;
            public int ReservationID;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public bool ApplyTargetRate;
            public bool NoLongStay;
        }

        public struct NewReservationWizardDetails
        {
            public int ReservationID;
            public int GroupReservationFolio;
            public int ActiveUserID;
            public int ContactID;
            public DateTime StartDate;
            public DateTime EndDate;
            public AccountsStruct Account;
            public string GroupName;
            public List<SelectedRoomsDetails> SelectedRooms;
            public int RateNameID;
            public int CustomRateNameID;
            public bool ChargedMaster;
        }

        public struct NoShowReservations
        {
            public int ReservationID;
            public string Room;
            public string Name;
            public string GroupName;
            public DateTime Arrival;
            public DateTime Departure;
            public int ReservationStatusID;
            public string Status;
            public decimal Charges;
            public decimal Expenses;
            public decimal Payments;
            public decimal Balance;
        }

        /// <summary>
        /// Carries its own Serializable flag, because the one on Structs does not extend to nested
        /// types. RecipeStruct is the other nested type marked this way.
        /// </summary>
        [Serializable]
        public struct OnlineReservationsStruct
        {
            public int ReservationID;
            public string WebNo;
            public DateTime Arrive;
            public DateTime Depart;
            public DateTime DateCreated;
            public string Guest;
            public string BookedBy;
            public int ChannelID;
            public string ChannelName;
            public int Adults;
            public int Children;
            public decimal Total;
            public int ReservationStatusID;
            public string ReservationStatus;
            public bool Selected;
            public decimal DepositRequired;
            public decimal DepositPaid;
            public bool HasVirtualCardPayment;
        }

        public struct OutstandingBalanceReportData
        {
            public int ReservationID;
            public string ProductName;
            public DateTime DateArrival;
            public DateTime DateDepart;
            public string GuestName;
            public string Company;
            public decimal BalanceGuest;
            public decimal BalanceCompany;
            public bool IsConference;
            public bool IsGroup;
        }

        public struct POSItem
        {
            public int ID;
            public string Name;
        }

        /// <summary>
        /// Trans, PosProductsPerPrinterList and TransactionListViewDetails are lists shared between
        /// copies and null by default. PosTerminal is whatever SdhTerminal value the caller
        /// assigns.
        /// </summary>
        public struct POSPrintDetails
        {
            public int PosTabId;
            public bool IsVoid;
            public SdhTerminal PosTerminal;
            public List<SdhTransaction> Trans;
            public bool ProcessWithMessage;
            public List<POSProductsPerPrinter> PosProductsPerPrinterList;
            public string TableName;
            public int UserId;
            public string CombinedPrinter;
            public List<PosTransactionListViewDetails> TransactionListViewDetails;
            public bool EnablePlateControl;
        }

        public struct POSPrinterMessages
        {
            public string mMessage;
            public string mPrinterName;
        }

        public struct POSProductsPerPrinter
        {
            public int mId;
            public string mPrinter;
            public string mPrinter2;
            public string mComment;
            public List<ProductForPrint> mProducts;
        }

        /// <summary>
        /// The IPAddress field is marked with a JsonConverter attribute, so Json.NET writes and
        /// reads it through IPAddressConverter instead of its default member-by-member handling of
        /// the IPAddress object.
        /// </summary>
        public struct POSRemoteRes
        {
            [JsonConverter(typeof(IPAddressConverter))]
            public IPAddress IPAddress;
            public bool PostCasualSales;
        }

        public struct POSRemoteResAccount
        {
            public string AccountNumber;
            public string AccountName;
            public string Address;
            public int AccountID;
            public double POSLimit;
            public double DebtorBalance;
        }

        public struct POSRemoteResInHouseGuests
        {
            public int ReservationID;
            public int GroupReservationID;
            public string RoomName;
            public string ReservationStatus;
            public string LastName;
            public DateTime DateArrival;
            public DateTime DateDepart;
            public List<ReservationProductDetails> Products;
        }

        /// <summary>
        /// Holds a live Socket and TcpListener. Every copy of the struct refers to the same two
        /// objects, so closing or disposing them through one copy affects all copies, and a default
        /// value has both set to null.
        /// </summary>
        public struct PayDeviceSocketStruct
        {
            public int Port;
            public int DeviceID;
            public Socket Handler;
            public TcpListener Listener;
        }

        /// <summary>
        /// Amount is a decimal and Currency is free text, so this type does not tie the amount to
        /// any currency format.
        /// </summary>
        public struct PayGateStruct
        {
            public int VenueID;
            public SdlContact Contact;
            public string Email;
            public decimal Amount;
            public string Currency;
            public string Reference;
            public string PayGateToken;
        }

        public struct PaymentResponsibility
        {
            public int PaymentResponsibilityID;
            public int ContactID;
        }

        public struct PosAccount
        {
            public int AccountID;
            public string Name;
            public string Number;
            public int AccountTypeID;
        }

        public struct PosPlateDetails
        {
            public int PosTabID;
            public SdhTerminal PosTerminal;
            public List<SdhTransaction> TransToPlate;
            public List<SdhTransaction> AllTrans;
            public int ActiveUserID;
        }

        public struct PosProcessStruct
        {
            public int TransactionID;
            public int CategoryID;
            public int Qty;
            public string Comments;
            public string ProcessMessage;
            public List<string> POSComments;
        }

        public struct PosRateNames
        {
            public int RateNameID;
            public string RateName;
        }

        public struct PosRateRulesStruct
        {
            public int PosTabID;
            public DateTime DateEffective;
            public string POSTerminalID;
            public int CategoryID;
            public List<int> CategoryIDs;
            public int AccountID;
            public int ReservationID;
            public bool IsCashSale;
            public int ActiveUserID;
            public List<SdlPOSRateRules> PosRateRules;
        }

        public struct PosRulesTabDetails
        {
            public int TransactionID;
            public decimal Amount;
            public int CountFreeProducts;
            public int CountChargedProducts;
            public int CountDiscounts;
            public List<PosRulesTransDetails> ChargedProducts;
            public List<PosRulesTransDetails> DiscountsApplied;
        }

        /// <summary>
        /// Quantity is an Int16, so it runs from -32768 to 32767, while the Amount beside it is a
        /// decimal.
        /// </summary>
        public struct PosRulesTransDetails
        {
            public int TransactionID;
            public int PosRuleCategoryID;
            public Int16 Quantity;
            public decimal Amount;
        }

        public struct PosTransactionListViewDetails
        {
            public string Text;
            public bool IsProcessed;
            public int TransactionId;
            public int Quantity;
            public int SubItemsCount;
        }

        public struct PreviousBedNightDetails
        {
            public int Year;
            public int BedNights;
        }

        /// <summary>
        /// Adults is an int while the three child counts are short, the same split as in
        /// ChargeInfo.
        /// </summary>
        public struct PriceParamsStruct
        {
            public string ActiveTerminalID;
            public int RateNameID;
            public int ProductID;
            public DateTime EffectiveDate;
            public int Adults;
            public short Child1;
            public short Child2;
            public short Child3;
            public int ReservationID;
            public int CustomRateID;
            public bool IsFromCasualSaleWizard;
        }

        /// <summary>
        /// Has two refund slots, each with a type ID, an amount and a PayNow flag, plus two
        /// cancellation fees. The slots are independent, and either can be left at its default of 0
        /// and false.
        /// </summary>
        public struct ProcessCancellationStruct
        {
            public SdhReservation Res;
            public int ActiveUserID;
            public string CancelReason;
            public string TerminalID;
            public int RefundTypeID1;
            public decimal RefundAmmount1;
            public bool PayNow1;
            public int RefundTypeID2;
            public decimal RefundAmmount2;
            public bool PayNow2;
            public decimal CancellationFee1;
            public decimal CancellationFee2;
        }

        public struct ProductCostPrices
        {
            public int ProductID;
            public decimal AverageCostPrice;
            public decimal TotalCostPrice;
        }

        public struct ProductDisplaySequence
        {
            public int ProductID;
            public string Name;
            public string Description;
            public bool Selected;
            public int Index;
        }

        /// <summary>
        /// Amount and Quantity are both ints here, so neither can hold a fraction.
        /// </summary>
        public struct ProductForPrint
        {
            public int ProductID;
            public int CategoryID;
            public string Comment;
            public int Amount;
            public int Quantity;
        }

        public struct ProductInfo
        {
            public int ProductID;
            public string Name;
            public string Description;
        }

        public struct ProductSelectParamStruct
        {
            public List<int> ExcludeIDs;
            public int CategoryID;
            public int SubCategoryID;
            public bool GoodsReceived;
            public bool StockControl;
            public bool StockTake;
            public int StorageAreaID;
        }

        public struct ProductTypeInfo
        {
            public int ProductTypeID;
            public string Name;
            public string Description;
        }

        public struct PurchaseOrderDetailsStruct
        {
            public int GoodsID;
            public string OrderNumber;
            public int ProductID;
            public int MeasurementID;
            public decimal UnitsOrdered;
            public decimal UnitsReceived;
            public decimal PriceIncl;
            public DateTime DateTimeRecieved;
            public int EmployeeID;
            public string Remarks;
            public bool IsCancelled;
            public DateTime DateTimeCancelled;
            public int CancelledEmployeeID;
            public bool ExcludeTax;
        }

        /// <summary>
        /// SiteID is a long while the other IDs in this file are ints. Transactions is a shared
        /// list reference, and BalanceDue is stored rather than summed from it.
        /// </summary>
        public struct QRCodeStruct
        {
            public List<SdhTransaction> Transactions;
            public decimal BalanceDue;
            public long SiteID;
        }

        public struct RateAmmountValuesStruct
        {
            public decimal Adult;
            public decimal Child1;
            public decimal Child2;
            public decimal Child3;
        }

        /// <summary>
        /// Holds per-adult amounts from Adult1 to Adult8 plus Adult9p, then child, per-person and
        /// Unit amounts. Every decimal defaults to 0, so a rate that was never set reads as zero.
        /// </summary>
        public struct RateDisplayDetails
        {
            public Enums.RateTypeConsts RateType;
            public DateTime Date;
            public decimal Adult1;
            public decimal Adult2;
            public decimal Adult3;
            public decimal Adult4;
            public decimal Adult5;
            public decimal Adult6;
            public decimal Adult7;
            public decimal Adult8;
            public decimal Adult9p;
            public decimal Child1;
            public decimal Child2;
            public decimal Child3;
            public decimal Adultpp;
            public decimal Child1pp;
            public decimal Child2pp;
            public decimal Child3pp;
            public decimal Unit;
        }

        /// <summary>
        /// Nests LevyInfo by value, so changing mLevyInfo inside a copy leaves the source value
        /// unchanged. mTaxes, by contrast, is a list shared by reference.
        /// </summary>
        public struct RateLevyInfo
        {
            public LevyInfo mLevyInfo;
            public List<TaxInfo> mTaxes;
            public int mLevyRateType;
        }

        public struct RatesSetup
        {
            public int RateNameID;
            public string RateName;
            public int PublictRateID;
            public int CompanyRateID;
            public string IncludedPriceText;
            public string CompanyIncludedPriceText;
        }

        public struct ReAllocateTransData
        {
            public int ReservationID;
            public int ContactID;
            public int AccountID;
            public bool IsConference;
            public List<int> TransactionIDs;
        }

        public struct ReadyForCheckInReservations
        {
            public int ReservationID;
            public int ProductID;
            public string RoomName;
            public int ContactID;
            public string FirstName;
            public string LastName;
            public string Remarks;
            public string GroupName;
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
        }

        public struct ReadyForCheckOutReservations
        {
            public int ReservationID;
            public string Room;
            public string Name;
            public int ContactID;
            public string Group;
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
            public decimal Balance;
        }

        public struct RecentFolioInfo
        {
            public int ReservationID;
            public string DisplayText;
        }

        public struct RecipeProductDetails
        {
            public int ProductId;
            public int ProductTypeId;
            public decimal Qty;
            public decimal Units;
            public decimal CostPrice;
            public DateTime CostPriceDate;
            public int MeasurementTypeId;
            public bool IsRecipe;
        }

        /// <summary>
        /// Carries its own Serializable flag like OnlineReservationsStruct. Products holds
        /// RecipeProductDetails values, which do not carry the attribute themselves.
        /// </summary>
        [Serializable]
        public struct RecipeStruct
        {
            public int RecipeID;
            public string Name;
            public int ProductTypeID;
            public List<RecipeProductDetails> Products;
            public decimal CostPrice;
            public DateTime CostPriceDate;
            public bool NeverSold;
            public bool CanBeSoldAsDouble;
            public bool NeverIssued;
        }

        public struct ReportDetails
        {
            public int ReservationID;
            public int ProductID;
            public string Description;
            public int BedNights;
            public int RoomNights;
            public decimal NetAmount;
            public List<PreviousBedNightDetails> PreviousYearsBedNights;
        }

        public struct ReportInfo
        {
            public int mReportID;
            public string mName;
            public string mDescription;
            public string mHeader;
        }

        public struct ResInfo
        {
            public int ResID;
            public int AccID;
            public int ContactID;
            public string ProdName;
            public string Name;
            public bool IsConference;
        }

        public struct ResTrans
        {
            public int mReservationID;
            public string mResDetails;
            public int mResStatusID;
            public int mTransactionID;

            public Enums.TransType mType;
            public string mDescription;
            public DateTime mDate;
            public decimal mAmount;
        }

        public struct ReserInfo
        {
            public bool IsConference;
            public bool Is24Hours;
            public bool IsConfRoom;
            public int Adults;
            public short Child1;
            public short Child2;
            public short Child3;
            public int ProductID;
            public int ConfResID;
            public int RateNameID;
            public int CustomRateID;
            public int AgentID;
            public int ReservationID;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public bool IsTempStorage;
            public bool ChargeMaster;
            public List<ReservationRates> ReservationRates;
        }

        public struct ReserTagInfo
        {
            public int ResID;
            public int ContactID;
            public int AccountID;
            public string Name;
            public string Room;
            public bool IsConference;
            public DateTime Arrival;
            public DateTime Departure;
            public int ProductCount;
        }

        public struct ReservationAllocateDetails
        {
            /// <summary>
            /// Groups several lists of debtor records behind the IsStatement flag. DebtorInvoices
            /// holds DebtorInvoice values, and each of them computes its balance when it is read.
            /// </summary>
            public List<DebtorInvoice> DebtorInvoices;
            public List<DebtorTrans> DebtorPayments;
            public List<DebtorCommTrans> DebtorCommisionsPaid;
            public List<DebtorTrans> DebtorExpenses;
            public List<DebtorTrans> PaymentAllocations;
            public bool IsStatement;
        }

        /// <summary>
        /// TotalBalance is stored next to GuestBalance and AccountBalance and is not computed from
        /// them here.
        /// </summary>
        public struct ReservationBalances
        {
            public decimal GuestBalance;
            public decimal AccountBalance;
            public decimal TotalBalance;
        }

        public struct ReservationCheckInOutSearchStruct
        {
            public string RoomNumber;
            public int FolioNumber;
            public string WebReference;
            public string GuestLastName;
        }

        public struct ReservationCopyloadParams
        {
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
        }

        public struct ReservationDepositValues
        {
            public int ReservationID;
            public DateTime DepositDate;
            public float DepositPercentage;
            public decimal DepositAmount;
            public bool CustomDeposit;
            public int VenueID;
        }

        public struct ReservationDetails
        {
            public int ReservationID;
            public int AccountID;
            public int ContactID;
            public string RoomName;
        }

        public struct ReservationProductDetails
        {
            public int ProductID;
            public int ReservationID;
            public int Quantity;
            public int TransactionID;
            public decimal UnitPrice;
            public decimal TotalPrice;
            public DateTime EffectiveDate;
            public int AccountID;
            public int ContactID;
            public string RoomName;
            public string ProductName;
            public bool BlockPOS;
            public bool IsPOSPrinted;
            public string ProductTypeName;
            public bool AlreadyConsumed;
            public bool MaySwopInPos;
        }

        public struct ReservationTexts
        {
            public string ReservationText1;
            public string ReservationText2;
            public string ReservationText3;
            public string ReservationText4;
        }

        public struct ReservationTransCanceledStruct
        {
            public bool Canceled;
            public List<int> CanceledTransactionIDs;
            public string Message;
        }

        public struct Reservations
        {
            public int mReservationID;
            public string mGuestName;
            public string mProductDetails;
            public DateTime mArrival;
            public DateTime mDeparture;
            public decimal mAmount;
        }

        /// <summary>
        /// Holds a general result: an ID, a success flag and caption and message texts. A default
        /// value has Result false and both texts null.
        /// </summary>
        public struct ResponseStruct
        {
            public int ID;
            public bool Result;
            public string CaptionText;
            public string MessageText;
        }

        public struct ReturnMessage
        {
            public bool mSuccessfull;
            public string mMessage;
        }

        public struct RevenueDetails
        {
            public int PosRevenueID;
            public string Name;
            public bool IsAccom;
            public bool IsConf;
            public bool IsPos;
            public bool IsActive;
        }

        public struct RoomRateInfo
        {
            public int ProductTypeID;
            public int RateNameID;
        }

        public struct RoomRatesListItemStruct
        {
            public int RateNameID;
            public bool IsDefault;
            public string Name;
            public string Description;
            public List<String> RoomTypes;
            public List<String> Extras;
            public DateTime ExpiryDate;
            public List<String> Channels;
            public int LinkedRateID;
            public string LinkedRateName;
            public string RateRule;
        }

        /// <summary>
        /// ProductStatusForeColor and ProductStatusBackColor are System.Drawing.Color values. Their
        /// default is Color.Empty, which is not a usable colour until it is set.
        /// </summary>
        public struct RoomStatusStruct
        {
            public int ProductID;
            public string ProductName;
            public string ProductDescription;
            public string ProductTypeName;
            public string ProductTypeDescription;
            public int ProductStatusID;
            public string ProductStatusName;
            public System.Drawing.Color ProductStatusForeColor;
            public System.Drawing.Color ProductStatusBackColor;
        }

        public struct RoomTypeImageStruct
        {
            public int ProductTypeID;
            public SdlImage Image1;
            public SdlImage Image2;
            public SdlImage Image3;
            public SdlImage Image4;
        }

        public struct RoomTypeMaxPax
        {
            public int RoomTypeID;
            public int MaxPax;
        }

        /// <summary>
        /// ArrivalDate and DepartureDate are strings here. GuestBalance, CompanyBalance and
        /// TotalBalance are all stored, with no sum worked out between them. DayRates is a shared
        /// list that is null by default.
        /// </summary>
        public struct RoomingListDataStruct
        {
            public int ProductID;
            public int ProductTypeID;
            public int ReservationID;
            public string RoomName;
            public string RoomType;
            public string FirstName;
            public string LastName;
            public string ArrivalDate;
            public string DepartureDate;
            public int Adults;
            public int Child1;
            public int Child2;
            public int Child3;
            public string Remarks;
            public string UserField1;
            public int ReservationText3ID;
            public string UserField3;
            public int MarketCategoryID;
            public decimal GuestBalance;
            public decimal CompanyBalance;
            public decimal TotalBalance;
            public bool HasDayRates;
            public List<ReservationRates> DayRates;
        }

        public struct RoomingListSaveData
        {
            public List<RoomingListDataStruct> RoomingListData;
            public int MasterResID;
            public bool ReverseDayRates;
            public string TerminalNo;
            public int ActiveUserID;
        }

        public struct SdlOneRefresh
        {
            public DateTime refreshStamp;
            public Int32 refreshID;
        }

        /// <summary>
        /// ConfirmedAmounts and ProvisionalAmounts are arrays that are null by default. The two
        /// totals are stored separately and are not summed from the arrays here.
        /// </summary>
        public struct SdlRevenueStruct
        {
            public DateTime RevenueDate;
            public decimal[] ConfirmedAmounts;
            public decimal[] ProvisionalAmounts;
            public decimal ConfirmedTotal;
            public decimal ProvisionalTotal;
        }

        public struct SelectedRoomsDetails
        {
            public int ProductID;
            public string Room;
            public string Desctiption;
            public int Adults;
            public int Child1;
            public int Child2;
            public int Child3;
        }

        public struct LordaliaSpecial
        {
            public int SpecialID;
            public string Description;
        }

        /// <summary>
        /// BillAccounts lists the split targets. Because SplitValue is an int, each share is a
        /// whole number whether Percentage is set or not.
        /// </summary>
        public struct SplitTransData
        {
            public int ReservationID;
            public List<SplitBillAccounts> BillAccounts;
            public bool Percentage;
            public List<int> TransactionIDs;

            /// <summary>
            /// Declared inside SplitTransData, so code elsewhere names it
            /// Structs.SplitTransData.SplitBillAccounts.
            /// </summary>
            public struct SplitBillAccounts
            {
                public int ContactID;
                public int AccountID;
                public int SplitValue;
            }
        }

        /// <summary>
        /// ReOrderLevel is an int while ReOrderLevelUnits and OrderQty are decimals, so the two
        /// reorder fields can hold different precisions.
        /// </summary>
        public struct StockPlannerProduct
        {
            public int ProductID;
            public string ProductName;
            public string ProductDescription;
            public int ProductTypeID;
            public string ProductTypeName;
            public int ReOrderLevel;
            public decimal ReOrderLevelUnits;
            public decimal OrderQty;
            public string MeasurementString;
            public List<StockPlannerStorageAreaInfo> StorageAreas;
        }

        /// <summary>
        /// Keeps StockOnHand and StockOnHandDB as two independent stored values. Nothing here
        /// reconciles one with the other.
        /// </summary>
        public struct StockPlannerStorageAreaInfo
        {
            public int StorageAreaID;
            public string StorageAreaName;
            public decimal StockOnHand;
            public decimal StockOnHandDB;
        }

        /// <summary>
        /// FromStorageAreaID and ToStorageAreaID are plain ints, and the struct does not check that
        /// they differ.
        /// </summary>
        public struct StockTransferInfo
        {
            public int UserID;
            public int ProductID;
            public decimal Units;
            public int FromStorageAreaID;
            public int ToStorageAreaID;
            public DateTime TransferDate;
        }

        public struct StockVerifyDetails
        {
            public int ProductID;
            public decimal StockOnHand;
            public decimal GoodsReceived;
            public decimal Sales;
            public decimal Issued;
            public decimal StockTakeVariance;
            public decimal StockLoss;
            public decimal ReversedProcess;
        }

        public struct SupportContact
        {
            public string mName;
            public string mTelNumber;
        }

        /// <summary>
        /// The score fields are floats and the three results are ints. No overall score is computed
        /// from them here.
        /// </summary>
        public struct Survey
        {
            public int SurveyID;
            public int VenueID;
            public int ContactID;
            public int ReservationID;
            public DateTime CompletedDate;
            public int Result1;
            public int Result2;
            public int Result3;
            public float ReviewScore;
            public float ValueScore;
            public float CleanScore;
            public float FacilitiesScore;
            public float LocationScore;
            public float ServiceScore;
            public float StaffScore;
            public float ComfortScore;
            public string BDCReviewID;
            public string Link;
            public string Reply;
            public DateTime DateReplied;
            public int RepliedUserID;
            public string Source;
            public string Reviewer;
            public string ReviewHeader;
            public string Positive;
            public string Negative;
            public bool ReviewerIsGenius;
            public string HotelCode;
        }

        public struct SuspenseDetails
        {
            public int SuspenseID;
            public int MonthEndID;
            public int ReservationID;
            public int PosTabID;
            public int ContactID;
            public int AccountID;
            public decimal Deposits;
            public decimal Payments;
            public decimal CreditNotes;
            public decimal DebtorsBalance;
            public DateTime DateEffective;
        }

        public struct TBLedgerBalances
        {
            public decimal TBOpeningBalance;
            public decimal HotelOpeningBalance;
            public decimal OpeningBalance;
            public decimal Charges;
            public decimal ChargeReversals;
            public decimal Expenses;
            public decimal ExpenseReversals;
            public decimal Payments;
            public decimal PaymentReversals;
            public decimal Deposits;
            public decimal ARAllocatedPayments;
            public decimal ARUnAllocatedPayments;
        }

        public struct TableSetup
        {
            public int ID;
            public string Field1;
            public string Field2;
            public string Field3;
        }

        /// <summary>
        /// mPercentage and mRulePercentage are doubles. mRuleDays and mRuleRefNumber are ints that
        /// default to 0 when unset.
        /// </summary>
        public struct TaxInfo
        {
            public int mTaxID;
            public int mVenueID;
            public int mRuleDays;
            public string mName;
            public string mDescription;
            public string mTaxNumber;
            public double mPercentage;
            public double mRulePercentage;
            public bool mIsActive;
            public bool mRuleActive;
            public int mRuleRefNumber;
            public bool mRuleInclPackages;
        }

        public struct TimerSpeedStruct
        {
            public int mInterval;
            public string mDescription;
        }

        public struct TipInfo
        {
            public int ReservationID;
            public int TransactionID;
            public DateTime DateEffective;
            public string POSTerminal;
            public decimal Amount;
            public string StaffMember;
            public bool TipPaid;
            public int TipPaidTransactionID;
        }

        public struct TransactionsReversalDetail
        {
            public int ReservationID;
            public string Reason;
            public DateTime Date;
        }

        public struct TransactionsVerifyStruct
        {
            public bool pVerifyZeroValueAccom;
            public bool pPayments;
            public bool pExpenses;
            public DateTime pStartDate;
            public DateTime pEndDate;
        }

        public struct TransferAccTransStruct
        {
            public int ResID;
            public int OldAccountID;
            public int NewAccountID;
            public int ActiveUserID;
        }

        /// <summary>
        /// Pairs transaction lines with TBLedgerBalances. The balances are stored values and are
        /// not summed from Transactions.
        /// </summary>
        public struct TrialBalanceStruct
        {
            public List<AccountingTransStruct> Transactions;
            public TBLedgerBalances LedgerBalances;
        }

        public struct UnAllocatedPayExp
        {
            public string Account;
            public int Folio;
            public string Type;
            public decimal Amount;
        }

        public struct UnInvoicedCheckedOutReservations
        {
            public int Folio;
            public string GuestName;
            public string Room;
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
            public decimal Amount;
            public string GroupName;
            public int ReservationStatusID;
            public int AgentAccountID;
        }

        /// <summary>
        /// Has the same five fields as UnallocatedPayments below, but they are distinct types, so a
        /// value of one cannot be assigned to the other without copying each field.
        /// </summary>
        public struct UnallocatedPayment
        {
            public int mTransactionID;
            public bool mIsPayment;
            public DateTime mDateCreated;
            public string mComments;
            public decimal mAmount;
        }

        public struct UnallocatedPayments
        {
            public int mTransactionID;
            public bool mIsPayment;
            public DateTime mDateCreated;
            public string mComments;
            public decimal mAmount;
        }

        public struct UnprocessedConfirmedProvisional
        {
            public int Folio;
            public string GuestName;
            public string Room;
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
            public decimal Amount;
        }

        public struct UploadVenueChannelModel
        {
            public int ChannelID;
            public bool CommDeducted;
            public bool SaveComms;
            public decimal CommPerc;
            public string CurrenceySymbol;
        }

        public struct UserSecInfo
        {
            public int mUserID;
            public string mUserName;
        }

        public struct VenueChannelInfo
        {
            public SdlChannel mChannel;
            public SdlVenueChannel mVenueChannel;
            public List<int> ProductIDs;
        }

        public struct VenueChannelInfos
        {
            public List<VenueChannelInfo> Channels;
            public List<ChannelProperty> ChannelProperties;
        }

        /// <summary>
        /// The percentages are floats and the security deposit amount is a decimal, so combining
        /// them needs an explicit conversion. The timing and method fields are free text.
        /// </summary>
        public struct VenueDepositDetails
        {
            public float DepositPercentage;
            public int DepositDue;
            public bool ForceDeposit;
            public bool ForceDepositPayment;
            public float ConfDepositPercentage;
            public int DepositDateType;
            public int DepositAccType;
            public bool DepositLessComm;
            public string DepositMessage;
            public string DepositHeader;
            public bool DepositBanking;
            public bool DepositCancel;
            public bool DepositAccomOnly;
            public bool ConfDepositAccomConfOnly;
            public int ConfDepositDue;
            public bool DepositPackage;
            public string PastelDepositCode;
            public string PastelDepositDescription;
            public bool SecurityDeposit;
            public decimal SecurityDepositAmount;
            public int DepositFormat;
            public int WordDepositTemplate;
            public string SecurityDepositCollectMethod;
            public string SecurityDepositCollectWhen;
            public int SecurityDepositCollectNumDays;
            public string SecurityDepositReturnMethod;
            public string SecurityDepositReturnWhen;
        }

        public struct VerifyTransactionsStruct
        {
            public int ReservationID;
            public string DebtorName;
            public string ReservationType;
            public decimal AmountDuo;
            public int StatusID;
            public string Status;
            public int Reservations;
        }

        /// <summary>
        /// TaxPerc is a double while Amount and WriteOffAmount are decimals, so using the rate on
        /// either amount needs a cast.
        /// </summary>
        public struct WriteOff
        {
            public decimal Amount;
            public decimal WriteOffAmount;
            public double TaxPerc;
        }

        public struct availProdTypes
        {
            public int Count;
            public int ProductTypeID;
        }

        /// <summary>
        /// Refunds and Tips are lists of expenseType values, declared further down in this same
        /// class. They are null in a default row.
        /// </summary>
        public struct cashFlowReportRow
        {
            public int reservationID;
            public int accountID;
            public DateTime arrive;
            public DateTime depart;
            public string guest;
            public string account;
            public string description;
            public decimal CommPaid;
            public decimal CommWriteOff;
            public decimal PayRec;
            public decimal DepRec;
            public List<expenseType> Refunds;
            public decimal UnpaidTips;
            public decimal RetainedTips;
            public List<expenseType> Tips;
        }

        public struct dateStruct
        {
            public int mMonth;
            public int mYear;
            public bool mIsValid;
            public bool mLinkDays;
        }

        public struct expenseType
        {
            public int expTypeID;
            public decimal amount;
        }

        public struct groupDetails
        {
            public int mResID;
            public int mProductID;
        }

        public struct mARTrans
        {
            public int ARTransactionID;
            public int AccountID;
            public int InvoiceID;
            public int PayTypeID;
            public int UserID;
            public DateTime DateCreated;
            public decimal Amount;
            public string Descrip;
        }

        /// <summary>
        /// Has fewer ageing columns than DebtorAgeing, with Current, Days30, Days60 and Days90.
        /// Total is stored and not summed from them.
        /// </summary>
        public struct mAgeing
        {
            public int AccID;
            public string AccName;
            public decimal Total;
            public decimal Current;
            public decimal Days30;
            public decimal Days60;
            public decimal Days90;
        }

        public struct mPayments
        {
            public int LinkID;
            public int InvID;
            public DateTime DateCreated;
            public decimal Amount;
        }

        public struct mUnallocPay
        {
            public int TranID;
            public int PayTypeID;
            public DateTime DateCreated;
            public string Desc;
            public decimal Amount;
        }

        /// <summary>
        /// GP is stored next to sales, canFee, expenses and levies and is not computed from them
        /// here.
        /// </summary>
        public struct reportRow
        {
            public int reservationID;
            public int accountID;
            public DateTime arrive;
            public DateTime depart;
            public string guest;
            public string account;
            public string description;
            public decimal sales;
            public decimal canFee;
            public decimal expenses;
            public decimal levies;
            public decimal GP;
        }

        public struct toStruct
        {
            public int mReservationID;
            public int mAccountID;
            public string mName;
        }

        /// <summary>
        /// TotalDue is an int, so it holds whole numbers only, unlike the decimal amounts elsewhere
        /// in this file.
        /// </summary>
        public struct zeroAccomReservations
        {
            public string Name;
            public int Reservations;
            public int TotalDue;
        }
        #endregion
    }
}
