/*
 * Checks, without a database, BelraBex task recurrences, linked rate rules, the HTML tag reader,
 * the remote POS guest list and the end-of-day date. Recurrence tests build an SdlRecurrence
 * through one helper and set weekday flags or a fixed day. They then call findFirstRecurrence for
 * the first run from a date, or getNextRecurrence for the run after a given one; each returns
 * success as a bool and the date through an out value. Parser tests drive one ParseHTML object
 * through successive Parse calls and read each tag with GetTag in between.
 */
using System;
using BelraBex;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Rules of the BelraBex files A* to R* that run without a database: task recurrences
    /// (GarletorRecurrence.cs), the HTML tag reader, the remote POS guest list and the end-of-day date.
    /// </summary>
    public class BelraBexARTests
    {
        #region SdlRecurrence: when a recurring task runs next

        /// <summary>
        /// The window from the start of 2025 to 2030 covers every date used below, unless a test
        /// moves EndDate itself.
        /// </summary>
        private static SdlRecurrence recurrence(Enums.RecurrenceType pType)
        {
            return new SdlRecurrence { Type = pType, StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2030, 1, 1) };
        }

        [Fact]
        public void Weekly_FirstRunIsTheNextTickedWeekday()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Weekly);
            r.MondayChecked = true;

            DateTime first;
            // Only Monday is ticked, so from Wednesday the 1st the first run is Monday the 6th.
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 1, 1), out first));   // a Wednesday
            Assert.Equal(new DateTime(2025, 1, 6), first);
        }

        [Fact]
        public void Weekly_NoTickedDay_FindsNoRun()
        {
            DateTime first;
            Assert.False(recurrence(Enums.RecurrenceType.Weekly).findFirstRecurrence(new DateTime(2025, 1, 1), out first));
        }

        [Fact]
        public void Weekly_NextRunSkipsIntervalWeeksWhenNoDayIsLeftInTheWeek()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Weekly);
            r.MondayChecked = true;
            r.Interval = 2;

            DateTime next;
            // Interval 2 counts weeks: the 8th's week has no Monday left, so the run is two weeks
            // after Monday the 6th, the 20th rather than the 13th.
            Assert.True(r.getNextRecurrence(new DateTime(2025, 1, 8), out next));
            Assert.Equal(new DateTime(2025, 1, 20), next);
        }

        [Fact]
        public void Monthly_NthWeekday_PassedThisMonth_MovesToNextMonth()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Monthly);
            r.NotFixed = true;
            r.OffsetTypeProperty = (int)Enums.OffsetType.Second;
            r.TuesdayChecked = true;

            DateTime first;
            // Second Tuesday: January's Tuesdays are 7, 14, 21 and 28, so from the 10th it is the
            // 14th; from the 15th it has passed, and February's second Tuesday (4, 11) gives the
            // 11th.
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 1, 10), out first));
            Assert.Equal(new DateTime(2025, 1, 14), first);
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 1, 15), out first));
            Assert.Equal(new DateTime(2025, 2, 11), first);
        }

        [Fact]
        public void Monthly_LastWeekday_SearchesBackFromMonthEnd()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Monthly);
            r.OffsetTypeProperty = (int)Enums.OffsetType.Last;
            r.FridayChecked = true;

            DateTime first;
            // January ends on Friday the 31st, its last Friday; the run after it is February's
            // last Friday, the 28th.
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 1, 1), out first));
            Assert.Equal(new DateTime(2025, 1, 31), first);

            DateTime next;
            Assert.True(r.getNextRecurrence(first, out next));
            Assert.Equal(new DateTime(2025, 2, 28), next);
        }

        [Fact]
        public void Monthly_FixedDay_TakesThisOrNextMonth()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Monthly);
            r.Fixed = true;
            r.Offset = 15;

            DateTime first;
            // Offset 15 gives the 15th of this month while it is still ahead (from the 10th), else
            // the 15th of next month (from the 20th).
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 1, 10), out first));
            Assert.Equal(new DateTime(2025, 1, 15), first);
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 1, 20), out first));
            Assert.Equal(new DateTime(2025, 2, 15), first);
        }

        [Fact]
        public void Yearly_FixedDay_InAMonthAlreadyPassed_IsNextYear()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Yearly);
            r.Fixed = true;
            r.Month = 2;    // March: the property counts from 0
            r.Offset = 10;

            DateTime first;
            // March is already past when asked in May, so the 10th of March falls a year on.
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 5, 1), out first));
            Assert.Equal(new DateTime(2026, 3, 10), first);
        }

        [Fact]
        public void Daily_RunAfterTheEndDate_IsRefused()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Daily);
            r.Interval = 3;
            r.EndDate = new DateTime(2025, 1, 5);

            DateTime next;
            // Three days on from the 2nd is the 5th, equal to EndDate and still allowed; the step
            // after, the 8th, is past it, so the second call returns false.
            Assert.True(r.getNextRecurrence(new DateTime(2025, 1, 2), out next));
            Assert.Equal(new DateTime(2025, 1, 5), next);
            Assert.False(r.getNextRecurrence(next, out next));
        }

        [Fact]
        public void Weekly_NextRunAfterASaturday_KeepsTheInterval()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Weekly);
            r.SaturdayChecked = true;
            r.Interval = 2;

            DateTime next;
            // No later day is ticked in the 4th's week, so the search jumps Interval weeks:
            // Saturday the 18th, not the 11th.
            Assert.True(r.getNextRecurrence(new DateTime(2025, 1, 4), out next));   // a Saturday
            Assert.Equal(new DateTime(2025, 1, 18), next);
        }

        [Fact]
        public void Monthly_FixedDay31_ComesBackAfterAShortMonth()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Monthly);
            r.Fixed = true;
            r.Offset = 31;

            DateTime next;
            // February has no 31st, so its run falls on the 28th; the next step goes back to the
            // 31st in March instead of keeping 28.
            Assert.True(r.getNextRecurrence(new DateTime(2025, 1, 31), out next));
            Assert.Equal(new DateTime(2025, 2, 28), next);
            Assert.True(r.getNextRecurrence(next, out next));
            Assert.Equal(new DateTime(2025, 3, 31), next);
        }

        [Fact]
        public void Yearly_FixedDay_AlreadyPassedInItsMonth_IsNextYear()
        {
            SdlRecurrence r = recurrence(Enums.RecurrenceType.Yearly);
            r.Fixed = true;
            r.Month = 2;    // March
            r.Offset = 10;

            DateTime first;
            Assert.True(r.findFirstRecurrence(new DateTime(2025, 3, 20), out first));
            Assert.Equal(new DateTime(2026, 3, 10), first);
        }

        #endregion

        #region LinkedRateRule: a child rate worked out from its parent

        [Fact]
        public void RateRule_AddsPercentRoundsThenAddsFixedAmount()
        {
            LinkedRateRule rule = new LinkedRateRule { RuleID = 1, Percentage = 10, RoundOption = (int)Enums.RoundOption.Whole, FixedAmount = 5 };

            // RuleID is set because, as the next test shows, a rule with RuleID 0 leaves the value
            // alone.
            Assert.Equal(224m, rule.ApplyRule(199m));   // 199 + 19.9 = 218.9, rounded 219, plus 5
        }

        [Fact]
        public void RateRule_WithoutARuleOrAPrice_LeavesTheValue()
        {
            Assert.Equal(150m, new LinkedRateRule { Percentage = 10 }.ApplyRule(150m));
            Assert.Equal(0m, new LinkedRateRule { RuleID = 1, Percentage = 10 }.ApplyRule(0m));
        }

        [Fact]
        public void RateRule_NegativeResultIsClampedToZero_AndTrailingZerosGo()
        {
            // 30 plus -50 is -20, clamped to 0. A -12.5 percent rule takes 25 off 200, and the
            // invariant text "175" shows no trailing decimal zeros remain.
            Assert.Equal(0m, new LinkedRateRule { RuleID = 1, FixedAmount = -50 }.ApplyRule(30m));
            decimal discounted = new LinkedRateRule { RuleID = 1, Percentage = -12.5m }.ApplyRule(200m);
            Assert.Equal("175", discounted.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        #endregion

        #region ParseHTML: reading tags

        [Fact]
        public void ParseHtml_ReadsTagWithQuotedBareAndEmptyAttributes()
        {
            ParseHTML p = new ParseHTML { Source = "<a href=\"x.htm\" target=_blank nowrap>Link" };

            // Parse returns the null character when it has read a tag rather than a text
            // character; GetTag then gives that tag.
            Assert.Equal('\0', p.Parse());
            AttributeList tag = p.GetTag();
            Assert.Equal("a", tag.Name);
            Assert.Equal("href", tag[0].Name);
            Assert.Equal("x.htm", tag[0].Value);
            Assert.Equal('"', tag[0].Delim);
            Assert.Equal("_blank", tag[1].Value);
            Assert.Equal("nowrap", tag[2].Name);
            Assert.Null(tag[2].Value);
            Assert.Null(tag[3]);
            // BuildTag writes each attribute back with its own delimiter, so the text matches the
            // source tag.
            Assert.Equal("<a href=\"x.htm\" target=_blank nowrap>", p.BuildTag());
            Assert.Equal('L', p.Parse());
        }

        [Fact]
        public void ParseHtml_CommentIsOneTag_AndTextAfterItIsRead()
        {
            ParseHTML p = new ParseHTML { Source = "<!-- note -->x" };

            Assert.Equal('\0', p.Parse());
            Assert.Equal("!-- note --", p.GetTag().Name);
            Assert.Equal('x', p.Parse());
        }

        [Fact]
        public void ParseHtml_LessThanBeforeASpaceStaysInTheText()
        {
            ParseHTML p = new ParseHTML { Source = "a < b" };

            // A < followed by a space does not open a tag, so five Parse calls return the five
            // characters as they stand.
            Assert.Equal("a < b", new string(new[] { p.Parse(), p.Parse(), p.Parse(), p.Parse(), p.Parse() }));
        }

        [Fact]
        public void ParseHtml_TagThatTheInputEndsInStopsAtTheEnd()
        {
            ParseHTML p = new ParseHTML { Source = "<a href=x" };

            // The five-second wait turns a Parse that never returns on an unterminated tag into a
            // failed test instead of a hung run.
            var lParse = System.Threading.Tasks.Task.Run(() => p.Parse());
            Assert.True(lParse.Wait(5000));
            Assert.Equal("x", p.GetTag()[0].Value);
        }

        #endregion

        #region PosSocketAPI: the remote reservation system's guest list

        [Fact]
        public void PosSocket_GuestWithoutProductsIsReadWithNoProducts()
        {
            // The record has eight comma-separated fields between <G> and <GEOF> and no product
            // part; the fourth is read as the last name.
            var lGuests = PosSocketAPI.SocketDataConverter.FormatStringToGuests("<G>101,5,0,Smith,500,In House,01/03/2025,04/03/2025<GEOF>");

            Assert.Equal("Smith", Assert.Single(lGuests).Lastname);
            Assert.Empty(lGuests[0].Products);
        }

        #endregion

        [Fact]
        public void ToEndOfDay_IsTheLastSecondOfThatDay()
        {
            // The expected value has no milliseconds, so the result must be exactly 23:59:59 of
            // the same day.
            Assert.Equal(new DateTime(2025, 3, 4, 23, 59, 59), new DateTime(2025, 3, 4, 10, 30, 0).ToEndOfDay());
        }
    }
}
