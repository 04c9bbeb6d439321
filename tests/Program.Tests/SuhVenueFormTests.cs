using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using WelroVex;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The venue setup against the service the other WelroVex forms use on this machine (the real
    /// SelreDor service cannot answer GetActiveVenue without its SQL Server, and the form reads
    /// the venue first).
    /// </summary>
    public class SuhVenueFormTests : IClassFixture<WelroVexServerFixture>
    {
        public SuhVenueFormTests(WelroVexServerFixture pFixture)
        {
            pFixture.Server.Venue = new SdlVenueInfo { SkinType = Enums.SkinTypes.Skin1 };
            SdlDB.DBServer = pFixture.Client;
            // No database is active here, so the form keeps its designer values; the user is the
            // supervisor, who may open the venue setup without a rights lookup.
            SdlDB.Active = false;
            SdlCache.Users = new List<SdlUser> { new SdlUser { UserID = 1, IsActive = true, IsSuperUser = true } };
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        private static SdlVenueInfo venue(SuhVenueForm pForm)
        {
            return (SdlVenueInfo)typeof(SuhVenueForm).GetField("mActiveVenue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pForm);
        }

        [Fact]
        public void DepositDate_ArrivalCountsDaysBeforeAndFirstTransactionDaysAfter()
        {
            using (SuhVenueForm form = new SuhVenueForm())
            {
                form.Show();
                TextBox days = find<TextBox>(form, "DaysTextBox");
                days.Text = "7";

                find<RadioButton>(form, "DepositArrivalRadioButton").Checked = true;
                Assert.Equal("-7", days.Text);
                Assert.Equal(-7, venue(form).DepositDue);
                Assert.Equal(0, venue(form).DepositDateType);

                find<RadioButton>(form, "rdoFirstTransCap").Checked = true;
                Assert.False(find<RadioButton>(form, "DepositArrivalRadioButton").Checked);
                Assert.Equal("7", days.Text);
                Assert.Equal(7, venue(form).DepositDue);
                Assert.Equal(2, venue(form).DepositDateType);
                form.Close();
            }
        }

        [Fact]
        public void DepositDate_EmptyDaysBoxCountsAsZero()
        {
            using (SuhVenueForm form = new SuhVenueForm())
            {
                form.Show();
                find<TextBox>(form, "DaysTextBox").Text = "";

                find<RadioButton>(form, "DepositCreateRadioButton").Checked = true;
                Assert.Equal(1, venue(form).DepositDateType);
                form.Close();
            }
        }

        /// <summary>Leaving a cleared deposit percentage box takes it as 0; above 100 is capped.</summary>
        [Fact]
        public void DepositPercentage_EmptyBoxCountsAsZero()
        {
            using (SuhVenueForm form = new SuhVenueForm())
            {
                form.Show();
                foreach (string box in new[] { "PercTextBox", "ConfPercTextBox" })
                {
                    MethodInfo leave = typeof(SuhVenueForm).GetMethod(box + "_Leave", BindingFlags.Instance | BindingFlags.NonPublic);
                    find<TextBox>(form, box).Text = "";
                    leave.Invoke(form, new object[] { null, EventArgs.Empty });
                    Assert.Equal("", find<TextBox>(form, box).Text);

                    find<TextBox>(form, box).Text = "150";
                    leave.Invoke(form, new object[] { null, EventArgs.Empty });
                    Assert.Equal("100", find<TextBox>(form, box).Text);
                }
                form.Close();
            }
        }
    }
}
