/*
 * Checks BelraBex rules that need no database: month-rate lookups, tax worked back from inclusive
 * amounts, POS slip text and levy summaries, the document viewer address, debtor allocation SQL,
 * custom package extras, removal of account rates and contacts, folio line grouping, levy
 * generation and statement filtering. Where a case fills static SdlCache lists, it sets them back
 * to null in a finally block, so they are cleared even when an assertion fails. Objects whose
 * constructors would reach the database are made with FormatterServices.GetUninitializedObject.
 * Private members are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using BelraBex;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Rules of the BelraBex Sdh* classes that are computed without the database.
    /// </summary>
    public class BelraBexSdhTests
    {
        /// <summary>
        /// Builds 31 day slots in which only index 4, the fifth day of the month, holds pValue and
        /// every other slot holds 0. A lookup for 5 March that returns pValue shows the slot is the
        /// day of the month minus one, and a lookup for 6 March reads 0.
        /// </summary>
        private static List<decimal> Days(decimal pValue)
        {
            return Enumerable.Repeat(0m, 31).ToList().Select((v, i) => i == 4 ? pValue : v).ToList();
        }

        /// <summary>
        /// Gives every column its own price on day 5, so each assertion shows which column was
        /// read: adult bands 110 to 190 by head count, children 11 to 13, unit 500, and per-person
        /// 60, 21, 22 and 23.
        /// </summary>
        private static SdhMonthRates.kRateVals MonthRate(int pRateType)
        {
            return new SdhMonthRates.kRateVals
            {
                mRateType = pRateType,
                mAdult1 = Days(110), mAdult2 = Days(120), mAdult3 = Days(130), mAdult4 = Days(140),
                mAdult5 = Days(150), mAdult6 = Days(160), mAdult7 = Days(170), mAdult8 = Days(180),
                mAdult9p = Days(190),
                mChild1 = Days(11), mChild2 = Days(12), mChild3 = Days(13),
                mUnit = Days(500),
                mAdultpp = Days(60), mChild1pp = Days(21), mChild2pp = Days(22), mChild3pp = Days(23)
            };
        }

        // Month rates: the price of a night is read from the day-of-month slot of the rate type.
        [Fact]
        public void SlidingRateTakesTheBandOfTheAdultCountForThatDay()
        {
            // Rate type 2 with two adults on day 5 takes the two-adult band, 120, and reads each
            // child price from its own column.
            var amount = SdhTransactionGenerate.getRateAmount(2, new DateTime(2024, 3, 5), MonthRate(2));

            Assert.Equal(120m, amount.Adult);
            Assert.Equal(11m, amount.Child1);
            Assert.Equal(13m, amount.Child3);
        }

        [Fact]
        public void SlidingRateBranchesOnTheAdultCount()
        {
            var day = new DateTime(2024, 3, 5);
            // Twelve adults fall into the nine-plus band, so the price is 190.
            Assert.Equal(190m, SdhTransactionGenerate.getRateAmount(12, day, MonthRate(2)).Adult);
            // Zero adults match no band and give 0.
            Assert.Equal(0m, SdhTransactionGenerate.getRateAmount(0, day, MonthRate(2)).Adult);
            // The next day's slot holds 0, which shows the day picks the slot.
            Assert.Equal(0m, SdhTransactionGenerate.getRateAmount(2, day.AddDays(1), MonthRate(2)).Adult);
        }

        [Fact]
        public void PerPersonAndUnitRatesUseTheirOwnColumns()
        {
            var day = new DateTime(2024, 3, 5);
            // Type 1 reads the per-person columns: 60 for an adult and 22 for the second child.
            var perPerson = SdhTransactionGenerate.getRateAmount(3, day, MonthRate(1));
            // Type 0 reads the unit column, which gives 500 as the adult price and 0 for each
            // child.
            var unit = SdhTransactionGenerate.getRateAmount(3, day, MonthRate(0));

            Assert.Equal(60m, perPerson.Adult);
            Assert.Equal(22m, perPerson.Child2);
            Assert.Equal(500m, unit.Adult);
            Assert.Equal(0m, unit.Child1);
        }

        // Tax: the rate is worked back from a tax-inclusive amount.
        [Fact]
        public void TaxPercentageIsWorkedBackFromTheInclusiveAmount()
        {
            // 15 of tax in 115 leaves a base of 100, and 15 / 100 is 15%. 10 of tax in 73 leaves
            // 63, and 10 / 63 is 15.87…, which is expected as 15.9, so the result carries one
            // decimal.
            Assert.Equal(15.0, SdhTransaction.calcTaxPercentage(15m, 115m));
            Assert.Equal(15.9, SdhTransaction.calcTaxPercentage(10m, 73m));
        }

        [Fact]
        public void TaxPercentageIsZeroWhereItCannotBeWorkedOut()
        {
            // The result is 0 for an inclusive amount of 0, for a tax of 0, and for a tax equal to
            // the whole amount, where the base 50 - 50 would be 0.
            Assert.Equal(0, SdhTransaction.calcTaxPercentage(15m, 0m));
            Assert.Equal(0, SdhTransaction.calcTaxPercentage(0m, 115m));
            Assert.Equal(0, SdhTransaction.calcTaxPercentage(50m, 50m));
        }

        // POS slips: text is printed on one line.
        [Fact]
        public void SlipTextLosesItsLineBreaks()
        {
            // The ends are trimmed and the inner breaks \r\n and \r each come out as one space.
            // Null gives an empty string, not an exception.
            Assert.Equal("Table 4 no ice", SdhPosTab.CleanString(" Table 4\r\nno\rice\n"));
            Assert.Equal(string.Empty, SdhPosTab.CleanString(null));
        }

        // POS slips: each levy prints as one line, named by its comment's text before any "(".
        [Fact]
        public void SlipLeviesAreSummedUnderTheirCommentsName()
        {
            // One default venue goes into the static cache for this call and is set back to null
            // in finally.
            SdlCache.Venues = new List<SdlVenueInfo> { new SdlVenueInfo() };
            try
            {
                List<SdhTransaction> lSummary = new List<SdhTransaction>();
                // Two rows of levy 4 share a comment, and one row is levy 7. The summary keeps the
                // order in which each is first seen, adds 10 + 5 = 15 under the trimmed name, and
                // keeps 2 under "City levy".
                SdhPosTab.SummariseLevyTrans(new List<SdhTransaction>
                {
                    new SdhTransaction { TransactionID = 1, LevyID = 4, Amount = 10m, Comments = "Tourism levy (1%)" },
                    new SdhTransaction { TransactionID = 2, LevyID = 4, Amount = 5m, Comments = "Tourism levy (1%)" },
                    new SdhTransaction { TransactionID = 3, LevyID = 7, Amount = 2m, Comments = "City levy" }
                }, ref lSummary);
                Assert.Equal(new[] { "Tourism levy", "City levy" }, lSummary.Select(T => T.Comments));
                Assert.Equal(new[] { 15m, 2m }, lSummary.Select(T => T.Amount));
            }
            finally
            {
                SdlCache.Venues = null;
            }
        }

        // Documents: the viewer link depends on the environment the document is made for.
        [Fact]
        public void DocumentViewerAddressFollowsTheEnvironment()
        {
            // Local maps to a fixed localhost port. The enum value 99, which has no case of its
            // own, gets the same address as Live.
            Assert.Equal("http://localhost:4300", SdhHTMLDoc.GetDocumentViewerURL(Enums.Environment.Local));
            Assert.Equal(SdhHTMLDoc.GetDocumentViewerURL(Enums.Environment.Live), SdhHTMLDoc.GetDocumentViewerURL((Enums.Environment)99));
        }

        // Debtors: allocated payments of a reservation, with an optional bank-date window.
        [Fact]
        public void DebtorAllocationQueryAddsTheDateWindowOnlyWhenAsked()
        {
            // The last argument goes into the join condition as SQL text, so it names a column
            // rather than carrying a value.
            string withDates = SdhDebtor.GetDebtorAlloctionSQL(true, "@Date1", "@Date2", "R.ReservationID");
            string withoutDates = SdhDebtor.GetDebtorAlloctionSQL(false, "@Date1", "@Date2", "R.ReservationID");

            Assert.Contains("BankDate >= @Date1 AND BankDate <= @Date2", withDates);
            Assert.DoesNotContain("BankDate", withoutDates);
            Assert.Contains("SdInvoices.ReservationID=R.ReservationID", withoutDates);
        }

        // Custom packages: the extras a package carries and the price each adds.
        [Fact]
        public void CustomPackageExtraPriceIsThatOfTheFirstMatchingExtra()
        {
            // Two extras share product 7, and the price comes from the first one, 35. A product
            // not in the list, and a new rate given no extras, both price at 0.
            var rate = new SdhCustomRate
            {
                ExtraProducts = new List<Structs.ExtraProduct>
                {
                    new Structs.ExtraProduct { ProductID = 7, Unit = 35m },
                    new Structs.ExtraProduct { ProductID = 7, Unit = 99m }
                }
            };

            Assert.True(rate.ProductExist(7));
            Assert.Equal(35m, rate.GetExtraProductRate(7));
            Assert.False(rate.ProductExist(8));
            Assert.Equal(0m, rate.GetExtraProductRate(8));
            Assert.Equal(0m, new SdhCustomRate().GetExtraProductRate(7));
        }

        [Fact]
        public void RemovingARateKeepsTheAccountsOnlyRateOfAnotherName()
        {
            // The account holds only rate name 5, so removing 7 returns false and leaves rate 5 in
            // the list.
            var rates = new SdhAccountRates { AgentRates = new List<Structs.AccountRatesInfo> { new Structs.AccountRatesInfo { mAccountID = 9, mRateNameID = 5 } } };

            Assert.False(rates.RemoveRate(7));
            Assert.Equal(5, rates.AgentRates.Single().mRateNameID);
        }

        // Reservations: taking a contact off the booking's contact list.
        [Fact]
        public void RemovingAnotherContactKeepsTheOnlyContact()
        {
            // Both constructors read the active venue from the database; the list needs none.
            SdhReservation res = (SdhReservation)FormatterServices.GetUninitializedObject(typeof(SdhReservation));
            // Only ContactID is set on this contact. Removing 7 matches no contact, so the list
            // still holds contact 5.
            SdlContact contact = (SdlContact)FormatterServices.GetUninitializedObject(typeof(SdlContact));
            contact.ContactID = 5;
            res.Contacts = new List<SdlContact> { contact };

            res.RemoveContact(7);

            Assert.Equal(new[] { 5 }, res.Contacts.Select(c => c.ContactID));
        }

        // Folio layout: rows of one payment type and unit price share a line.
        [Fact]
        public void APaymentAndItsReversalShareOneLineAtTheirUnitPrice()
        {
            // The static cache lists get empty values for this call and are set back to null in
            // finally.
            SdlCache.Venues = new List<SdlVenueInfo> { new SdlVenueInfo() };
            SdlCache.Products = new List<SdhProduct>();
            SdlCache.Users = new List<SdlUser>();
            SdlCache.PaymentTypes = new List<SdlPaymentType>();
            try
            {
                SdhReservation res = (SdhReservation)FormatterServices.GetUninitializedObject(typeof(SdhReservation));
                SdlContact guest = (SdlContact)FormatterServices.GetUninitializedObject(typeof(SdlContact));
                guest.ContactID = 5;
                res.Contacts = new List<SdlContact> { guest };
                // The payment and its reversal share guest 5, payment type 3 and unit price -100.
                // A quantity of -1 turns the reversal's amount into +100.
                SdhTransaction payment = new SdhTransaction(Enums.TransactionTypes.Income) { TransactionID = 1, ContactID = 5, PaymentTypeID = 3, Quantity = 1, Amount = -100m, UnitPrice = -100m };
                SdhTransaction reversal = new SdhTransaction(Enums.TransactionTypes.Income) { TransactionID = 2, ContactID = 5, PaymentTypeID = 3, Quantity = -1, Amount = 100m, UnitPrice = -100m };

                // In the Summary view both rows fold into one line. Its amount is -100 + 100 = 0,
                // and its unit price stays -100.
                SdhTransactionLayout layout = new SdhTransactionLayout(Enums.TransactionViewConsts.Summary, res, new List<SdhTransaction> { payment, reversal }, Enums.HTMLDocType.TaxInvoice, false);

                SdhTransaction.sTransDispInfo line = Assert.Single(layout.Transactions);
                Assert.Equal(0m, line.mAmount);
                Assert.Equal(-100m, line.mUnitPrice);
            }
            finally
            {
                SdlCache.Venues = null;
                SdlCache.Products = null;
                SdlCache.Users = null;
                SdlCache.PaymentTypes = null;
            }
        }

        // Balances: the debtor allocations are read on a thread of their own.
        [Fact]
        public void ABalanceThatCannotBeReadFailsOnlyTheCall()
        {
            // The ref outputs start at 0. The case asserts only that the call throws, not what
            // they hold afterwards.
            decimal guest = 0, account = 0;

            // Without a database both reads fail: the balance query on the caller's thread and the
            // debtor allocations on theirs, which must not end the process. The wait lets that
            // thread end within this case.
            Assert.Throws<Exception>(() => SdhTransaction.CalcReservationBalance(12, ref guest, ref account));
            System.Threading.Thread.Sleep(500);
        }

        // Levies: an inclusive levy list that also holds an exclusive one.
        [Fact]
        public void AnInclusiveLevyListRaisesTheExclusiveLevyOnce()
        {
            // The static cache lists get values for this call and are set back to null in finally.
            SdlCache.Venues = new List<SdlVenueInfo> { new SdlVenueInfo() };
            SdlCache.Products = new List<SdhProduct>();
            SdlCache.ProductTypes = new List<SdhProductType>();
            try
            {
                List<Structs.RateLevyInfo> levies = new List<Structs.RateLevyInfo>
                {
                    new Structs.RateLevyInfo { mLevyRateType = 2, mLevyInfo = new Structs.LevyInfo { mLevyID = 1, mIsActive = true, mAmountType = Enums.LevyAmountTypes.Percentage, mAmount = 10 } },
                    new Structs.RateLevyInfo { mLevyRateType = 3, mLevyInfo = new Structs.LevyInfo { mLevyID = 2, mIsActive = true, mAmountType = Enums.LevyAmountTypes.perUnit, mAmount = 5 } }
                };
                decimal amount = 110m;

                // The 10% levy of type 2 comes out of the inclusive 110: 110 / 1.10 leaves 100 as
                // the amount and 10 as its levy. The per-unit 5 of type 3 is raised once on top,
                // listed first, and does not lower the amount.
                List<SdhTransaction> levyTrans = SdhTransactionGenerate.GenerateLevyTran(ref amount, 1, 0, 7, new DateTime(2024, 3, 5), levies, "");

                Assert.Equal(100m, amount);
                Assert.Equal(new[] { 2, 1 }, levyTrans.Select(t => t.LevyID));
                Assert.Equal(new[] { 5m, 10m }, levyTrans.Select(t => t.Amount));
            }
            finally
            {
                SdlCache.Venues = null;
                SdlCache.Products = null;
                SdlCache.ProductTypes = null;
            }
        }

        // Levies: a fixed levy already raised for the product and date is not raised again.
        [Fact]
        public void AFixedLevyAlreadyRaisedKeepsTheLeviesBeforeIt()
        {
            SdlCache.Venues = new List<SdlVenueInfo> { new SdlVenueInfo() };
            SdlCache.Products = new List<SdhProduct>();
            SdlCache.ProductTypes = new List<SdhProductType>();
            try
            {
                DateTime day = new DateTime(2024, 3, 5);
                List<Structs.RateLevyInfo> levies = new List<Structs.RateLevyInfo>
                {
                    new Structs.RateLevyInfo { mLevyRateType = 1, mLevyInfo = new Structs.LevyInfo { mLevyID = 1, mIsActive = true, mAmountType = Enums.LevyAmountTypes.Percentage, mAmount = 10 } },
                    new Structs.RateLevyInfo { mLevyRateType = 1, mLevyInfo = new Structs.LevyInfo { mLevyID = 2, mIsActive = true, mAmountType = Enums.LevyAmountTypes.perUnit, mAmount = 20 } }
                };
                // This record marks product 7 as already carrying a fixed levy on this day.
                List<SdhTransactionGenerate.checkLevyGenerated> raised = new List<SdhTransactionGenerate.checkLevyGenerated>
                {
                    new SdhTransactionGenerate.checkLevyGenerated { ProdID = 7, DateTime = day }
                };
                decimal amount = 200m;

                // The per-unit levy 2 is skipped because it was already raised, but levy 1, which
                // comes before it in the list, is still raised. 10% of 200 is 20, which leaves
                // 180.
                List<SdhTransaction> levyTrans = SdhTransactionGenerate.GenerateLevyTran(ref amount, 1, 0, 7, day, levies, "", raised);

                Assert.Equal(180m, amount);
                SdhTransaction levy = Assert.Single(levyTrans);
                Assert.Equal(1, levy.LevyID);
                Assert.Equal(20m, levy.Amount);
            }
            finally
            {
                SdlCache.Venues = null;
                SdlCache.Products = null;
                SdlCache.ProductTypes = null;
            }
        }

        // Month rates: copying a month that holds no rates to the months after it.
        [Fact]
        public void CopyingAMonthWithoutRatesReportsTheRateNotFound()
        {
            // When there is no rate to copy, the call returns a failed response with a message
            // instead of throwing.
            Structs.ResponseStruct result = SdhMonthRates.CopyToOtherMonths(new DateTime(2024, 2, 1), new DateTime(2024, 3, 1), 2, false, 0, 1);

            Assert.False(result.Result);
            Assert.Equal("The rate was not found.", result.MessageText);
        }

        // Documents: a Current statement leaves out what is dated after today, in its totals too.
        [Fact]
        public void ACurrentStatementLeavesOutItemsDatedAfterToday()
        {
            var doc = new SdhHTMLDoc();
            // mStatementType and mayNotShow are private, so reflection sets the field and picks
            // the DateTime overload by its parameter types.
            typeof(SdhHTMLDoc).GetField("mStatementType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(doc, SdhHTMLDoc.StatementType.Current);
            MethodInfo mayNotShow = typeof(SdhHTMLDoc).GetMethod("mayNotShow", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(DateTime) }, null);

            // A date three days ahead is hidden and today is shown, so only dates after today are
            // left out.
            Assert.True((bool)mayNotShow.Invoke(doc, new object[] { DateTime.Today.AddDays(3) }));
            Assert.False((bool)mayNotShow.Invoke(doc, new object[] { DateTime.Today }));
        }
    }
}
