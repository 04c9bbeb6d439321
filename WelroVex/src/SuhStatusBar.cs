/*
 * Keeps the user name and super-user flag. Setting either one rewrites all three labels through
 * showUser, which reads the venue name from SdlCache and today's date at that moment.
 */
using System;
using System.Windows.Forms;
using JalvaVel;

namespace WelroVex
{
    /// <summary>
    /// The status bar along the foot of the main window: the venue, the logged-in user (marked
    /// when a super user) and today's date.
    /// </summary>
    public class SuhStatusBar : StatusStrip
    {
        private readonly ToolStripStatusLabel mUserLabel = new ToolStripStatusLabel();
        private readonly ToolStripStatusLabel mVenueLabel = new ToolStripStatusLabel();
        private readonly ToolStripStatusLabel mDateLabel = new ToolStripStatusLabel();
        private string mUserName;
        private bool mIsSuperUser;

        public SuhStatusBar()
        {
            // Spring lets the user label take the strip's spare width, pushing the venue and date
            // labels to the right end.
            mUserLabel.Spring = true;
            mUserLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            Items.AddRange(new ToolStripItem[] { mUserLabel, mVenueLabel, mDateLabel });
            showUser();
        }

        public string UserName
        {
            get { return mUserName; }
            set { mUserName = value; showUser(); }
        }

        public bool IsSuperUser
        {
            get { return mIsSuperUser; }
            set { mIsSuperUser = value; showUser(); }
        }

        /// <summary>
        /// The venue and date change only when this runs, at construction or when UserName or
        /// IsSuperUser is set. The date does not roll over by itself past midnight.
        /// </summary>
        private void showUser()
        {
            mUserLabel.Text = string.IsNullOrEmpty(mUserName) ? "Not logged in" : "User: " + mUserName + (mIsSuperUser ? " (super user)" : "");
            mVenueLabel.Text = SdlCache.ActiveVenueName;
            mDateLabel.Text = DateTime.Today.ToLongDateString();
        }
    }
}
