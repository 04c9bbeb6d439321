/*
 * A fixed-size dialog that lets the user pick a month and a year and reports the choice through
 * SelectedDate. The constructor preselects today's month and year and records them as not
 * confirmed. SelectButton_Click stores the chosen month and year, marks them valid, copies the
 * link-days checkbox and closes. CloseButton_Click copies only the checkbox and closes, so
 * mIsValid stays false.
 */
namespace ShRates
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using JalvaVel;
	using static JalvaVel.LordaliaWCF.Enums;
	using static JalvaVel.LordaliaWCF.Structs;

	public class FennolioMonthYear : JalvaVel.FormTemplate
	{
		private System.Windows.Forms.Button CloseButton;
		private System.Windows.Forms.ComboBox YearCombo;
		private System.Windows.Forms.ComboBox MonthCombo;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem CopyRightMenuItem;
		private System.Windows.Forms.Button SelectButton;
		private System.Windows.Forms.CheckBox LinkDaysCheckBox;

		private System.ComponentModel.Container components = null;

		public FennolioMonthYear()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// With the database inactive, none of the defaults below are set and mSelectedDate
			// keeps whatever it held at construction.
			if (!JalvaVel.SdlDB.Active)
				return;

			string currentYear = System.DateTime.Today.Year.ToString();
			// The year list comes from resources, so the current year is added when missing;
			// otherwise setting Text on a DropDownList combo would not select it.
			if (!YearCombo.Items.Contains(currentYear))
				YearCombo.Items.Add(currentYear);
			YearCombo.Text = currentYear;
			// SelectedIndex is zero-based: in March, Month is 3, so index 2 is selected.
			MonthCombo.SelectedIndex = System.DateTime.Today.Month - 1;

			// Index 2 maps back to month 3; mIsValid stays false until Select is pressed, which
			// lets the caller tell a cancel from a choice.
			mSelectedDate.mMonth = MonthCombo.SelectedIndex + 1;
			mSelectedDate.mYear = Convert.ToInt32(YearCombo.Text);
			mSelectedDate.mIsValid = false;
			mSelectedDate.mLinkDays = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FennolioMonthYear));
			this.CloseButton = new System.Windows.Forms.Button();
			this.YearCombo = new System.Windows.Forms.ComboBox();
			this.MonthCombo = new System.Windows.Forms.ComboBox();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.CopyRightMenuItem = new System.Windows.Forms.MenuItem();
			this.SelectButton = new System.Windows.Forms.Button();
			this.LinkDaysCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// CloseButton
			// 
			resources.ApplyResources(this.CloseButton, "CloseButton");
			this.CloseButton.Name = "CloseButton";
			this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// YearCombo
			// 
			this.YearCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.YearCombo, "YearCombo");
			this.YearCombo.Items.AddRange(new object[] {
															resources.GetString("YearCombo.Items"),
															resources.GetString("YearCombo.Items1"),
															resources.GetString("YearCombo.Items2"),
															resources.GetString("YearCombo.Items3"),
															resources.GetString("YearCombo.Items4"),
															resources.GetString("YearCombo.Items5"),
															resources.GetString("YearCombo.Items6"),
															resources.GetString("YearCombo.Items7"),
															resources.GetString("YearCombo.Items8"),
															resources.GetString("YearCombo.Items9"),
															resources.GetString("YearCombo.Items10"),
															resources.GetString("YearCombo.Items11"),
															resources.GetString("YearCombo.Items12"),
															resources.GetString("YearCombo.Items13"),
															resources.GetString("YearCombo.Items14"),
															resources.GetString("YearCombo.Items15"),
															resources.GetString("YearCombo.Items16"),
															resources.GetString("YearCombo.Items17"),
															resources.GetString("YearCombo.Items18"),
															resources.GetString("YearCombo.Items19"),
															resources.GetString("YearCombo.Items20")});
			this.YearCombo.Name = "YearCombo";
			// 
			// MonthCombo
			// 
			this.MonthCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.MonthCombo, "MonthCombo");
			this.MonthCombo.Items.AddRange(new object[] {
															resources.GetString("MonthCombo.Items"),
															resources.GetString("MonthCombo.Items1"),
															resources.GetString("MonthCombo.Items2"),
															resources.GetString("MonthCombo.Items3"),
															resources.GetString("MonthCombo.Items4"),
															resources.GetString("MonthCombo.Items5"),
															resources.GetString("MonthCombo.Items6"),
															resources.GetString("MonthCombo.Items7"),
															resources.GetString("MonthCombo.Items8"),
															resources.GetString("MonthCombo.Items9"),
															resources.GetString("MonthCombo.Items10"),
															resources.GetString("MonthCombo.Items11")});
			this.MonthCombo.Name = "MonthCombo";
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.CopyRightMenuItem});
			// 
			// CopyRightMenuItem
			// 
			this.CopyRightMenuItem.Index = 0;
			resources.ApplyResources(this.CopyRightMenuItem, "CopyRightMenuItem");
			// 
			// SelectButton
			// 
			resources.ApplyResources(this.SelectButton, "SelectButton");
			this.SelectButton.Name = "SelectButton";
			this.SelectButton.Click += new System.EventHandler(this.SelectButton_Click);
			// 
			// LinkDaysCheckBox
			// 
			resources.ApplyResources(this.LinkDaysCheckBox, "LinkDaysCheckBox");
			this.LinkDaysCheckBox.Name = "LinkDaysCheckBox";
			// 
			// FennolioMonthYear
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.LinkDaysCheckBox);
			this.Controls.Add(this.SelectButton);
			this.Controls.Add(this.YearCombo);
			this.Controls.Add(this.MonthCombo);
			this.Controls.Add(this.CloseButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FennolioMonthYear";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
		}

		#endregion

		private void CloseButton_Click(object sender, System.EventArgs e)
		{
			mSelectedDate.mLinkDays = LinkDaysCheckBox.Checked;
			this.Close();
		}

		private void SelectButton_Click(object sender, System.EventArgs e)
		{
			mSelectedDate.mMonth = MonthCombo.SelectedIndex + 1;
			// The year is parsed from the selected item's text, which comes from the resource list
			// or the added current year.
			mSelectedDate.mYear = Convert.ToInt32(YearCombo.Text);
			mSelectedDate.mIsValid = true;
			mSelectedDate.mLinkDays = LinkDaysCheckBox.Checked;

			this.Close();
		}

		#region public properties

		public dateStruct SelectedDate { get { return mSelectedDate; } }
		#endregion public properties

		#region private fields
		dateStruct mSelectedDate;
		#endregion private fields
	}
}
