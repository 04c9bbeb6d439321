/*
 * Tests call the client's static helpers directly, with lists each test builds, and no server. The
 * SdlCache user and payment lists are static, so every test that reads one sets it first instead
 * of relying on another test. One test reads a private thread field by reflection to wait until a
 * wait dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using Xunit;
using static JalvaVel.LordaliaWCF.Enums;

namespace Program.Tests
{
    /// <summary>
    /// Client-side rules of JalvaVel that run without the server: the user cache log-in
    /// checks, look-ups over loaded lists, text validation, and the date and money helpers.
    /// </summary>
    public class JalvaVelTests
    {
        /// <summary>
        /// Builds a cached user with only the fields the log-in checks read.
        /// </summary>
        private static SdlUser User(int pID, string pLogin, string pLastname, string pPassword, bool pActive, ShAppTypes pApps)
        {
            return new SdlUser { UserID = pID, LoginName = pLogin, Lastname = pLastname, LoginPassword = pPassword, IsActive = pActive, AuthApps = pApps };
        }

        [Fact]
        public void UserExist_ReturnsTheUserIdOfTheMatchingLogin()
        {
            SdlCache.Users = new List<SdlUser> { User(3, "ann", "Smith", "pw1", true, ShAppTypes.CMS), User(7, "bob", "Jones", "pw2", true, ShAppTypes.CMS) };

            // Login and password padded with spaces still match, giving user ID 7.
            Assert.Equal(7, SdlCache.UserExist(" bob ", " pw2 ", false));
        }

        [Fact]
        public void UserExist_RefusesAWrongPasswordAnInactiveUserAndAnUnknownName()
        {
            SdlCache.Users = new List<SdlUser> { User(3, "ann", "Smith", "pw1", true, ShAppTypes.CMS), User(4, "cid", "Brown", "pw3", false, ShAppTypes.CMS) };

            // The password check is case-sensitive: "PW1" against "pw1" gives 0.
            Assert.Equal(0, SdlCache.UserExist("ann", "PW1", false));
            // The right password is refused because the user is inactive.
            Assert.Equal(0, SdlCache.UserExist("cid", "pw3", false));
            Assert.Equal(0, SdlCache.UserExist("zed", "pw1", false));
        }

        [Fact]
        public void UserExist_ThrowsWhileTheUserCacheIsNotLoaded()
        {
            SdlCache.Users = null;

            // Assert.Throws needs exactly Exception here, not a subclass of it.
            Assert.Throws<Exception>(() => SdlCache.UserExist("ann", "pw1", false));
        }

        [Fact]
        public void POSUserExist_AcceptsOnlyActiveUsersAuthorisedForPOS()
        {
            SdlCache.Users = new List<SdlUser>
            {
                User(3, "ann", "Smith", "1111", true, ShAppTypes.CMS),
                User(5, "pos", "Till", "2222", true, ShAppTypes.POS | ShAppTypes.CMS),
                User(6, "old", "Gone", "3333", false, ShAppTypes.POS),
                User(8, "crs", "Online", "CRS", true, ShAppTypes.POS)
            };

            // Only the active user whose apps include POS is accepted, with that user's own
            // password.
            Assert.Equal(5, SdlCache.POSUserExist("2222"));
            Assert.Equal(0, SdlCache.POSUserExist("1111"));
            Assert.Equal(0, SdlCache.POSUserExist("3333"));
            // Refused although the user is active and POS-authorised.
            Assert.Equal(0, SdlCache.POSUserExist("CRS"));
        }

        [Fact]
        public void Search_ReturnsTheNameOfTheLookupElementOrEmpty()
        {
            List<SdlLookupElement> lTitles = new List<SdlLookupElement> { new SdlLookupElement { ID = 1, name = "Mr" }, new SdlLookupElement { ID = 2, name = "Mrs" } };

            Assert.Equal("Mrs", SdlCache.Search(2, lTitles));
            // An ID that is missing, or a null list, gives "" from Search, while GetValue gives
            // null.
            Assert.Equal("", SdlCache.Search(5, lTitles));
            Assert.Equal("", SdlCache.Search(1, null));
            Assert.Null(SdlCache.GetValue(5, lTitles));
        }

        [Fact]
        public void GetPaymentTypeName_LooksUpTheLoadedPaymentTypes()
        {
            SdlCache.Payments = new List<SdlPaymentType> { new SdlPaymentType { PaymentTypeID = 4, Name = "Cash" } };

            Assert.Equal("Cash", SdlCache.GetPaymentTypeName(4));
            // ID 0 and an ID that is not loaded both give an empty name.
            Assert.Equal("", SdlCache.GetPaymentTypeName(0));
            Assert.Equal("", SdlCache.GetPaymentTypeName(9));
        }

        [Fact]
        public void ValidateText_AllowsOnlyTheListedCharacters()
        {
            // Letters, digits and the underscore pass; a space fails.
            Assert.True(FennolioValidateText.validateText("Abc_129", FennolioValidateText.allPasswordsStr));
            Assert.False(FennolioValidateText.validateText("abc def", FennolioValidateText.allPasswordsStr));
            // The name set also admits the apostrophe.
            Assert.True(FennolioValidateText.validateText("O'Neil", FennolioValidateText.allNamesStr));
        }

        [Fact]
        public void VerifyEmail_KeepsAValidAddressAndEmptiesAnInvalidOne()
        {
            Assert.Equal("guest@hotel.example", FennolioValidateText.VerifyEmail("guest@hotel.example"));
            // A domain without a dot fails and yields "", as does null.
            Assert.Equal("", FennolioValidateText.VerifyEmail("guest@hotel"));
            Assert.Equal("", FennolioValidateText.VerifyEmail(null));
        }

        [Fact]
        public void VerifyEmail_AnswersAtOnceForALongAddressTypedWithoutItsAtSign()
        {
            // Both the client and the server checks run on one background thread. If either has
            // not returned within 5 seconds, Join returns false and the test fails without the
            // stuck thread holding the process open.
            string lClient = null, lServer = null;
            Thread lCheck = new Thread(() =>
            {
                lClient = FennolioValidateText.VerifyEmail("reservations.grandhotel.co.za");
                lServer = SBase.ValidateText.VerifyEmail("reservations.grandhotel.co.za");
            }) { IsBackground = true };
            lCheck.Start();

            Assert.True(lCheck.Join(5000));
            Assert.Equal("", lClient);
            Assert.Equal("", lServer);
        }

        [Fact]
        public void WaitDiag_KilledStraightAfterItIsMadeCloses()
        {
            // The first dialog of the process takes longest to start; the later ones meet kill sooner.
            for (int i = 0; i < 3; i++)
            {
                FennolioWaitDiag lWait = new FennolioWaitDiag("Saving entry...", "Saving");
                lWait.kill();

                // Reads the private dialog thread. If the field is renamed, GetField returns null
                // and the test throws instead of failing the assertion.
                Thread lDialogThread = (Thread)typeof(FennolioWaitDiag).GetField("mShowDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lWait);
                // Each dialog's thread must end within 10 seconds after kill.
                Assert.True(lDialogThread.Join(10000));
            }
        }

        [Fact]
        public void CalculateAmountsFromPriceExcl_AddsTaxAndWorksOutTheGrossProfit()
        {
            // Price excl. 100, cost 60 and 15% tax give 115 incl., a profit of 100 - 60 = 40, and
            // 40 / 100 = 40%.
            SdlCache.CalculationType lTaxed = SdlCache.CalculateAmountsFromPriceExcl(100m, 60m, 15m, true);
            SdlCache.CalculationType lUntaxed = SdlCache.CalculateAmountsFromPriceExcl(100m, 60m, 15m, false);

            Assert.Equal(115m, lTaxed.mPriceIncl);
            Assert.Equal(40m, lTaxed.mGpAmount);
            Assert.Equal(40m, lTaxed.mGpPercentage);
            // Untaxed, the inclusive price stays at the exclusive price.
            Assert.Equal(100m, lUntaxed.mPriceIncl);
        }

        [Fact]
        public void CalculateAmountsFromPriceExcl_GivesZerosForAZeroPrice()
        {
            // A zero price gives zero profit and zero percentage rather than a division by zero.
            SdlCache.CalculationType lRec = SdlCache.CalculateAmountsFromPriceExcl(0m, 60m, 15m, true);

            Assert.Equal(0m, lRec.mPriceIncl);
            Assert.Equal(0m, lRec.mGpAmount);
            Assert.Equal(0m, lRec.mGpPercentage);
        }

        [Fact]
        public void RoundToNearest_RoundsToTheOptionAndLeavesNoneUnchanged()
        {
            // Tenth takes 118.4 to 120; None returns the amount as given.
            Assert.Equal(120m, SdlCache.RoundToNearest(118.4m, RoundOption.Tenth));
            Assert.Equal(118.4m, SdlCache.RoundToNearest(118.4m, RoundOption.None));
        }

        [Fact]
        public void IsZero_IgnoresFractionsBelowOneCent()
        {
            // Amounts below one cent count as zero, while 0.01 does not.
            Assert.True(SdlCache.IsZero(0.009m));
            Assert.False(SdlCache.IsZero(0.01m));
        }
    }
}
