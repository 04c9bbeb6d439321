using System;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;

namespace ShCMS
{
    /// <summary>
    /// The login panel laid over the main window: the user name and password are checked through
    /// SdlCache.UserExist; a user found is made the active user and handed on by callerLoginOK.
    /// When the session was locked for being idle, only its user may log in again.
    /// </summary>
    public class SuhUserLogin : UserControl
    {
        public delegate void SuhUserLoginOK(int userID);
        public static event SuhUserLoginOK callerLoginOK;
        public delegate void SuhUserLoginQuit();
        public static event SuhUserLoginQuit callerLoginQuit;

        private readonly TextBox mUserNameTextBox = new TextBox();
        private readonly TextBox mPasswordTextBox = new TextBox();
        private readonly Button mLoginButton = new Button();
        private readonly Button mQuitButton = new Button();

        /// <summary>The login panel; a start-up venue pVenueNum (above 0) is made the active venue, with its cache.</summary>
        public SuhUserLogin(int pVenueNum)
        {
            InitializeComponent();
            if (pVenueNum > 0)
                new SdlCache(false, pVenueNum);
        }

        /// <summary>The panel of a locked session: the name is that of the user pUserID.</summary>
        public SuhUserLogin(bool pLocked, int pUserID) : this(-1)
        {
            mUserNameTextBox.Text = SdlCache.Users.Find(U => U.UserID == pUserID).LoginName;
            mUserNameTextBox.ReadOnly = pLocked;
        }

        private void InitializeComponent()
        {
            Name = "SuhUserLogin";
            Size = new Size(300, 130);
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = SystemColors.Control;
            Label lUserLabel = new Label { Text = "User name", Location = new Point(15, 18), AutoSize = true };
            Label lPasswordLabel = new Label { Text = "Password", Location = new Point(15, 50), AutoSize = true };
            mUserNameTextBox.Name = "UserNameTextBox";
            mUserNameTextBox.Location = new Point(100, 15);
            mUserNameTextBox.Width = 180;
            mPasswordTextBox.Name = "PasswordTextBox";
            mPasswordTextBox.Location = new Point(100, 47);
            mPasswordTextBox.Width = 180;
            mPasswordTextBox.UseSystemPasswordChar = true;
            mLoginButton.Name = "LoginButton";
            mLoginButton.Text = "Login";
            mLoginButton.Location = new Point(100, 85);
            mLoginButton.Click += new EventHandler(mLoginButton_Click);
            mQuitButton.Name = "QuitButton";
            mQuitButton.Text = "Quit";
            mQuitButton.Location = new Point(205, 85);
            mQuitButton.Click += new EventHandler(mQuitButton_Click);
            mPasswordTextBox.KeyDown += delegate (object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) mLoginButton.PerformClick(); };
            Controls.AddRange(new Control[] { lUserLabel, lPasswordLabel, mUserNameTextBox, mPasswordTextBox, mLoginButton, mQuitButton });
        }

        /// <summary>Shows the panel in the middle of pParent, in front of its other controls.</summary>
        public void SuhUserLoginShow(Form pParent)
        {
            Location = new Point(Math.Max(0, (pParent.ClientSize.Width - Width) / 2), Math.Max(0, (pParent.ClientSize.Height - Height) / 2));
            Anchor = AnchorStyles.None;
            mPasswordTextBox.Text = "";
            Visible = true;
            BringToFront();
            if (mUserNameTextBox.ReadOnly)
                mPasswordTextBox.Focus();
            else
                mUserNameTextBox.Focus();
        }

        private void mLoginButton_Click(object sender, EventArgs e)
        {
            int lUserID = SdlCache.UserExist(mUserNameTextBox.Text, mPasswordTextBox.Text, false);
            if (lUserID <= 0)
            {
                MessageBox.Show(this, "The user name or password is not valid.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                mPasswordTextBox.Text = "";
                mPasswordTextBox.Focus();
                return;
            }
            SdlCache.ActivateUser(lUserID);
            if (callerLoginOK != null)
                callerLoginOK(lUserID);
        }

        private void mQuitButton_Click(object sender, EventArgs e)
        {
            if (callerLoginQuit != null)
                callerLoginQuit();
        }
    }
}
