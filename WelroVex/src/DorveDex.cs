/*
 * Loads one survey from SdlDB.DBServer, either by a string review ID or by an int survey ID, and
 * copies its text and scores into disabled or read-only controls. The user can then send a reply.
 * The reply box can hold a placeholder: the focus handlers swap it in and out, and the TextChanged
 * handler enables Reply only for real text. A reply goes through ReplyToBDCReview, and success
 * marks the in-memory survey as replied. Closing asks for confirmation when unsent text would be
 * lost.
 */
using System;
using System.Data.SqlTypes;
using System.Windows.Forms;
using JalvaVel;
using static JalvaVel.SdlDB;
using static JalvaVel.LordaliaWCF.Structs;

namespace WelroVex
{
    public partial class DorveDex : FormTemplate
    {
        /// <summary>
        /// Set by either constructor. The reply handler writes Reply, DateReplied and RepliedUserID
        /// back to it.
        /// </summary>
        private Survey mSurvey;
        /// <summary>
        /// Cleared only when the int constructor rejects the survey, which leaves every field
        /// unfilled.
        /// </summary>
        public bool DoShow = true;
        private string mReplyPlaceHolder = "Enter reply here...";
        private string mReplyExistText = "A reply already exists for this review. Please check your Booking.com extranet.";

        public DorveDex(string pBDCReviewID)
        {
            InitializeComponent();
            mSurvey = SdlDB.DBServer.GetSurvey(pBDCReviewID);
            buttonReply.Enabled = false;
            // Locks the reply box once DateReplied is later than the SQL minimum date, or when
            // both Positive and Negative are null or empty.
            richTextBoxReply.ReadOnly =
                mSurvey.DateReplied > SqlDateTime.MinValue.Value ||
                (string.IsNullOrEmpty(mSurvey.Positive) &&
                string.IsNullOrEmpty(mSurvey.Negative));
            // populateFields overwrites this with mSurvey.Reply, so the check after it restores
            // the placeholder when that reply is blank.
            richTextBoxReply.Text = mReplyPlaceHolder;
            richTextBoxReply.GotFocus += RemoveText;
            richTextBoxReply.LostFocus += AddText;
            populateFields();
            if (string.IsNullOrWhiteSpace(richTextBoxReply.Text))
            {
                richTextBoxReply.Text = mReplyPlaceHolder;
            }
        }

        /// <summary>
        /// LostFocus handler: puts the placeholder back only when the box was left blank or holds
        /// only whitespace.
        /// </summary>
        private void AddText(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(richTextBoxReply.Text))
            {
                richTextBoxReply.Text = mReplyPlaceHolder;
            }
        }

        /// <summary>
        /// GotFocus handler: clears the box only when it holds exactly the placeholder, so typed
        /// text is kept.
        /// </summary>
        private void RemoveText(object sender, EventArgs e)
        {
            if (richTextBoxReply.Text == mReplyPlaceHolder)
            {
                richTextBoxReply.Text = string.Empty;
            }
        }

        public DorveDex(int pSurveyID)
        {
            InitializeComponent();

            mSurvey = SdlDB.DBServer.GetSurvey1(pSurveyID);
            // The Source comparison is exact and case-sensitive.
            if (mSurvey.Source != "Booking.com")
            {
                MessageBox.Show("Can only open Booking.com reviews", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DoShow = false;
                return;
            }

            buttonReply.Enabled = false;
            richTextBoxReply.ReadOnly =
                mSurvey.DateReplied > SqlDateTime.MinValue.Value ||
                (string.IsNullOrEmpty(mSurvey.Positive) &&
                string.IsNullOrEmpty(mSurvey.Negative));
            populateFields();
        }

        private void populateFields()
        {
            richTextBoxReviewer.Text = mSurvey.Reviewer;
            richTBRevrIsGenius.Text = mSurvey.ReviewerIsGenius ? "Yes" : "No";
            richTextBoxReceived.Text = mSurvey.CompletedDate.ToString("dd/MM/yyyy");
            richTextBoxHeader.Text = mSurvey.ReviewHeader;
            richTextBoxPositive.Text = mSurvey.Positive;
            richTextBoxNegative.Text = mSurvey.Negative;
            // Formats each score with one decimal, so 8 shows as "8.0" and 8.96 as "9.0".
            richTextBoxReview.Text = mSurvey.ReviewScore.ToString("0.0");
            richTextBoxClean.Text = mSurvey.CleanScore.ToString("0.0");
            richTextBoxFacilities.Text = mSurvey.FacilitiesScore.ToString("0.0");
            richTextBoxLocation.Text = mSurvey.LocationScore.ToString("0.0");
            richTextBoxStaff.Text = mSurvey.StaffScore.ToString("0.0");
            richTextBoxValue.Text = mSurvey.ValueScore.ToString("0.0");
            richTextBoxComfort.Text = mSurvey.ComfortScore.ToString("0.0");
            richTextBox1Services.Text = mSurvey.ServiceScore.ToString("0.0");
            richTextBoxReply.Text = mSurvey.Reply;
        }

        private void buttonReply_Click(object sender, EventArgs e)
        {
            // Rejects an empty box. Placeholder text never gets here because TextChanged keeps the
            // button disabled for it.
            if (string.IsNullOrEmpty(richTextBoxReply.Text))
            {
                MessageBox.Show("Add a message to reply", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Stored on the survey first, because ReplyToBDCReview receives the whole survey.
            mSurvey.Reply = richTextBoxReply.Text;
            var replySuccess = false;
            string resultMsg;
            if (!SdlDB.DBServer.ReplyToBDCReview(out resultMsg, mSurvey, SdlCache.ActiveUserID))
            {
                var message = "Error replying to review,\n" + resultMsg;
                // A failure whose message contains "reply already exists" (matched without regard
                // to case) counts as success, so the form locks. The box then shows the notice,
                // which keeps Reply disabled.
                if (resultMsg.ToLower().Contains("reply already exists"))
                {
                    message = mReplyExistText;
                    richTextBoxReply.Text = mReplyExistText;
                    replySuccess = true;
                }
                MessageBox.Show(message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                MessageBox.Show("Successfully replied to review", "", MessageBoxButtons.OK, MessageBoxIcon.None);
                replySuccess = true;
            }
            if (replySuccess)
            {
                // These updates are in memory only. They make the close check treat the survey as
                // replied.
                mSurvey.DateReplied = DateTime.Now;
                mSurvey.RepliedUserID = SdlCache.ActiveUserID;
                buttonReply.Enabled = false;
                richTextBoxReply.ReadOnly = true;
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(richTextBoxReply.Text) &&
                richTextBoxReply.Text != mReplyPlaceHolder)
            {
                // Prompts only while the survey has no replied date. Choosing Cancel keeps the
                // form open.
                if (mSurvey.DateReplied <= SqlDateTime.MinValue.Value &&
                MessageBox.Show("Reply has not been sent.\nBy continuing your reply will not be saved." +
                "\n\nContinue?", "",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
                {
                    return;
                }
            }

            Close();
        }

        private void richTextBoxReply_TextChanged(object sender, EventArgs e)
        {
            // Runs on every Text assignment, including ones made in code, such as the placeholder
            // swaps.
            buttonReply.Enabled = !string.IsNullOrEmpty(richTextBoxReply.Text) &&
                richTextBoxReply.Text != mReplyPlaceHolder &&
                richTextBoxReply.Text != mReplyExistText;
        }
    }
}
