/*
 * Lets a user edit the venue's foreign currencies and their exchange rates against the venue
 * currency, then store them with the date up to which they apply. The constructor builds a
 * four-column in-memory table and fills it from SdlCache.Currencies. The grid is bound to a
 * DataView over that table which blocks the grid's own adding and deleting, so rows come and go
 * only through the Add and Delete buttons. When an alternative currency is active, its row ID is
 * kept in mAlternativeCurrencyID, and cell changes, Save and Close reject other rows that repeat
 * its name or symbol. Saving writes rows to SdlDB.DBServer one at a time, reloading the cache
 * after each, and then sets the venue's forex date.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

using SharedUtils;
using SdImages;
using JalvaVel;
using ShMSOffice;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;

namespace WelroVex
{
	public class SuhForeignExchange : JalvaVel.FormTemplate
    {
        /// <summary>
        /// The grid binds to this view rather than to the table. The view is created in
        /// createCurrenciesGridColumns, so that method must run before loadCurrencies binds it.
        /// </summary>
        private DataView mCurrenciesDataView;
        private System.Windows.Forms.DataGrid CurrenciesDataGrid;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.DateTimePicker dateTimePickerEffectiveDate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Label MessageLabel;
		private System.Windows.Forms.Button SaveBtn;
		private System.Windows.Forms.Button CloseBtn;
		private System.ComponentModel.IContainer components;
        private System.Data.DataTable mCurrenciesDataTable = new System.Data.DataTable();
        private System.Windows.Forms.DataGridTableStyle mCurrenciesTableStyle = new DataGridTableStyle();
        /// <summary>
        /// ID of the alternative currency's row as found by loadCurrencies. It stays -1 while no
        /// cached currency has the alternative name, and checkDuplicates then fails whenever the
        /// alternative currency is activated.
        /// </summary>
        private int mAlternativeCurrencyID = -1;
		private System.Windows.Forms.Button setReminderBtn;
		private System.Windows.Forms.ToolTip helpToolTip;
        
		#region Construction and Destruction
        public SuhForeignExchange() : base()
		{
			InitializeComponent();
			// Without an active database, or without permission 314 for the active user,
			// construction stops here and the form opens with an empty, unbound grid.
			if ( !SdlDB.Active ) return;
			if ( !SdlCache.ActiveUserMayExecute( 314, this ) ) return;

            // Must come before loadCurrencies, which binds the grid to the view created there.
            createCurrenciesGridColumns();

            dateTimePickerEffectiveDate.Value = SdlDB.DBServer.GetForexDate();

            loadCurrencies();

			// With a venue symbol of "R" the label reads "Enter the amount for R 1", so each rate
			// is the amount of that currency that one venue unit equals.
			MessageLabel.Text="Enter the amount for "+ SdlCache.ActiveVenueCurrencySymbol + " 1";

			string tooltipString = "If 1 South African Rand equals 0.072 US Dollar (R1 = $0.072).\n\nYou then enter '0.072' for the US Dollar ($) Exchange Rate.";
			helpToolTip.ToolTipTitle = "Example:";
			helpToolTip.SetToolTip(MessageLabel, tooltipString);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
				if ( components != null ) components.Dispose();
			base.Dispose( disposing );
		}
		#endregion Construction and Destruction

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.CurrenciesDataGrid = new System.Windows.Forms.DataGrid();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.dateTimePickerEffectiveDate = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.setReminderBtn = new System.Windows.Forms.Button();
            this.helpToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.CurrenciesDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // CurrenciesDataGrid
            // 
            this.CurrenciesDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.CurrenciesDataGrid.CaptionVisible = false;
            this.CurrenciesDataGrid.DataMember = "";
            this.CurrenciesDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.CurrenciesDataGrid.Location = new System.Drawing.Point(12, 57);
            this.CurrenciesDataGrid.Name = "CurrenciesDataGrid";
            this.CurrenciesDataGrid.Size = new System.Drawing.Size(440, 411);
            this.CurrenciesDataGrid.TabIndex = 1;
            this.CurrenciesDataGrid.CurrentCellChanged += new System.EventHandler(this.CurrenciesDataGrid_CurrentCellChanged);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonDelete.Location = new System.Drawing.Point(98, 474);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(80, 25);
            this.buttonDelete.TabIndex = 3;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // dateTimePickerEffectiveDate
            // 
            this.dateTimePickerEffectiveDate.Location = new System.Drawing.Point(89, 12);
            this.dateTimePickerEffectiveDate.Name = "dateTimePickerEffectiveDate";
            this.dateTimePickerEffectiveDate.Size = new System.Drawing.Size(132, 20);
            this.dateTimePickerEffectiveDate.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(9, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Applies up to :";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonAdd.Location = new System.Drawing.Point(12, 474);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(80, 25);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // MessageLabel
            // 
            this.MessageLabel.AutoSize = true;
            this.MessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MessageLabel.ForeColor = System.Drawing.Color.Red;
            this.MessageLabel.Location = new System.Drawing.Point(18, 37);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(65, 17);
            this.MessageLabel.TabIndex = 11;
            this.MessageLabel.Text = "Message";
            // 
            // SaveBtn
            // 
            this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.SaveBtn.Location = new System.Drawing.Point(269, 474);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(97, 25);
            this.SaveBtn.TabIndex = 12;
            this.SaveBtn.Text = "Save & Close";
            this.SaveBtn.UseMnemonic = false;
            this.SaveBtn.UseVisualStyleBackColor = true;
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            // 
            // CloseBtn
            // 
            this.CloseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.CloseBtn.Location = new System.Drawing.Point(372, 474);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(80, 25);
            this.CloseBtn.TabIndex = 13;
            this.CloseBtn.Text = "Close";
            this.CloseBtn.UseVisualStyleBackColor = true;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // setReminderBtn
            // 
            this.setReminderBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.setReminderBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.setReminderBtn.Location = new System.Drawing.Point(352, 7);
            this.setReminderBtn.Name = "setReminderBtn";
            this.setReminderBtn.Size = new System.Drawing.Size(100, 25);
            this.setReminderBtn.TabIndex = 14;
            this.setReminderBtn.Text = "Set Reminder";
            this.setReminderBtn.UseVisualStyleBackColor = true;
            this.setReminderBtn.Click += new System.EventHandler(this.setReminderBtn_Click);
            // 
            // helpToolTip
            // 
            this.helpToolTip.ToolTipTitle = "Help";
            // 
            // SuhForeignExchange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(464, 511);
            this.Controls.Add(this.setReminderBtn);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.SaveBtn);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dateTimePickerEffectiveDate);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.CurrenciesDataGrid);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(470, 540);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(470, 540);
            this.Name = "SuhForeignExchange";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Foreign Exchange";
            this.Load += new System.EventHandler(this.SuhForeignExchange_Load);
            ((System.ComponentModel.ISupportInitialize)(this.CurrenciesDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region Class Methods
        private void createCurrenciesGridColumns()
		{
            // The table's columns act as the "already built" flag, so a second call adds neither
            // duplicate columns nor a second table style.
            if ( mCurrenciesDataTable.Columns.Count > 0 ) return; // already created

            // The table has no name and the designer leaves DataMember empty, so the empty mapping
            // name lets this style apply to the bound table.
            mCurrenciesTableStyle.MappingName = CurrenciesDataGrid.DataMember;
            CurrenciesDataGrid.TableStyles.Add( mCurrenciesTableStyle );

            mCurrenciesDataTable.Columns.Add( new DataColumn( "Currency ID", typeof( Int32 ) ) );
            mCurrenciesDataTable.Columns.Add( new DataColumn( "Currency Name", typeof( String ) ) );
            mCurrenciesDataTable.Columns.Add( new DataColumn( "Currency Symbol", typeof( String ) ) );
            mCurrenciesDataTable.Columns.Add( new DataColumn( "Exchange Rate", typeof( decimal ) ) );

            CurrenciesDataGrid.DataSource = mCurrenciesDataTable;

            // Column styles are addressed by position, in the order the columns were added: 0 is
            // the ID, 1 the name, 2 the symbol and 3 the rate. The ID column is read-only and
            // zero-width, so it is hidden from the user but kept for saving and deleting.
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 0 ].ReadOnly = true;
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 0 ].Width = 0;
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 1 ].Width = 100;
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 2 ].Width = 100;
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 3 ].Width = 100;

            // New rows have null cells until they are edited, and the grid then shows -1 for the
            // ID and 0 for the rate.
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 0 ].NullText = "-1";
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 1 ].NullText = "";
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 2 ].NullText = "";
            CurrenciesDataGrid.TableStyles[ 0 ].GridColumnStyles[ 3 ].NullText = "0";

            mCurrenciesDataView = new DataView( mCurrenciesDataTable );
            // With both flags off the grid offers no append row and no delete-key removal, so
            // buttonAdd_Click and buttonDelete_Click are the only routes.
            mCurrenciesDataView.AllowDelete = false;
            mCurrenciesDataView.AllowNew = false;
		}

        private void loadCurrencies()
        {
            // The grid is detached while the table is cleared and refilled, and rebound at the
            // end.
            CurrenciesDataGrid.DataSource = null;
            mCurrenciesDataTable.Rows.Clear();
            
            // A null cache leaves the grid empty.
            if ( SdlCache.Currencies != null )
            {
                foreach ( SdhCurrency curr in SdlCache.Currencies )
                {
                    // The match is by name: the alternative currency is the cached currency whose
                    // name equals the venue's alternative name. With no match, the previous ID
                    // stays.
                    if ( SdlCache.ActiveVenueAltCurrencyActivated
                    &&   curr.Name == SdlCache.ActiveVenueAltCurrencyName )
                        mAlternativeCurrencyID = curr.CurrencyID;

                    mCurrenciesDataTable.Rows.Add( new object[] { 
                                curr.CurrencyID, 
                                curr.Name, 
                                curr.Symbol,
                                curr.ExchangeRate 
                              } );
                }
            }
            CurrenciesDataGrid.DataSource = mCurrenciesDataTable;
            // The final binding goes through the view, replacing the table set just above, so the
            // view's add and delete limits apply.
            CurrenciesDataGrid.SetDataBinding( mCurrenciesDataView, "" );
        }

        private bool doAllChecks()
        {
            // Only the date part is compared, so an effective date of today passes and yesterday
            // fails.
            if ( dateTimePickerEffectiveDate.Value.Date < DateTime.Today.Date )
            {
                MessageBox.Show( "Please enter a valid date larger than Today!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                return false;
            }

            if (mCurrenciesDataTable.Rows.Count > 0)
            {
                // Each row must have a non-null, non-empty name and symbol and a rate above zero,
                // and the first failing row ends the check. An empty table passes.
                for (int i = 0; i < mCurrenciesDataTable.Rows.Count; i++)
                {
                    if (mCurrenciesDataTable.Rows[i].ItemArray[1] == System.DBNull.Value) // name must not be empty
                        return false;
                    if (mCurrenciesDataTable.Rows[i].ItemArray[2] == System.DBNull.Value) // symbol must not be empty
                        return false;
                    if (mCurrenciesDataTable.Rows[i].ItemArray[3] == System.DBNull.Value) // exchange rate must not be empty
                        return false;

                    if (string.IsNullOrEmpty(Convert.ToString(mCurrenciesDataTable.Rows[i].ItemArray[1]))) // name must not be empty
                        return false;
                    if (string.IsNullOrEmpty(Convert.ToString(mCurrenciesDataTable.Rows[i].ItemArray[2]))) // symbol must not be empty
                        return false;
                    // A rate of 0 or -0.5 fails here, while 0.072 passes.
                    if (Convert.ToDecimal(mCurrenciesDataTable.Rows[i].ItemArray[3]) <= 0) // exchange rate must not be empty or zero
                        return false;
                }
            }
            return true;
        }

        private bool checkDuplicates()
        {
            // With no alternative currency active there is nothing to clash with.
            if ( !SdlCache.ActiveVenueAltCurrencyActivated )
                return true;

            // If the alternative currency is active but was not found among the loaded rows, this
            // returns false, which blocks both Save and Close.
            if ( mAlternativeCurrencyID < 0 )
                return false;

            string altSymbol = string.Empty;
            // The first pass finds the alternative currency's symbol and clears error marks left
            // by earlier runs, so only the current clash is shown.
            foreach ( DataRow dr in mCurrenciesDataTable.Rows )
            {
                if ( dr.ItemArray[ 0 ] != System.DBNull.Value 
                && Convert.ToInt32( dr.ItemArray[ 0 ] ) == mAlternativeCurrencyID )
                    altSymbol = dr.ItemArray[ 2 ].ToString();
                dr.RowError = null;
            }

            // The second pass checks every other row, including unsaved rows with a null ID. The
            // name is tested before the symbol, with a culture-aware, case-sensitive comparison,
            // and only the first clashing row is marked. For example, if the alternative row's
            // symbol is "$", a new row with symbol "$" gets "Duplicate Symbol !".
            foreach ( DataRow dr in mCurrenciesDataTable.Rows )
            {
                if ( dr.ItemArray[ 0 ] == System.DBNull.Value 
                || Convert.ToInt32( dr.ItemArray[ 0 ] ) != mAlternativeCurrencyID )
                {
                    if ( String.Compare( dr.ItemArray[ 1 ].ToString(), SdlCache.ActiveVenueAltCurrencyName, StringComparison.CurrentCulture ) == 0 )
                    {
                        dr.RowError = "Duplicate Name !";
                        return false;
                    }
                    else if ( String.Compare( dr.ItemArray[ 2 ].ToString(), altSymbol, StringComparison.CurrentCulture ) == 0 )
                    {
                        dr.RowError = "Duplicate Symbol !";
                        return false;
                    }
                }
            }

            return true;
        }

		private void okClicked()
		{
            if (!doAllChecks())
            {
                MessageBox.Show("Please enter all the fields !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!checkDuplicates())
            {
                MessageBox.Show("Please check that there are no currencies matching the alternative currency !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if ( !checkAltCurrName() )
                return;

            // An empty table skips both saving and the forex date, and the form simply closes.
            if (mCurrenciesDataTable.Rows.Count > 0)
            {
                Cursor cur = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                SdhCurrency curr = SdlDB.DBServer.LoadCurrency();

                for (int i = 0; i < mCurrenciesDataTable.Rows.Count; i++)
                {
                    curr = SdlDB.DBServer.LoadCurrency();

                    // A null ID marks a row added in this session, and it is sent as -1.
                    if ( mCurrenciesDataTable.Rows[ i ].ItemArray[ 0 ] == System.DBNull.Value )
                        curr.CurrencyID = -1;
                    else
                        curr.CurrencyID = Convert.ToInt32( mCurrenciesDataTable.Rows[ i ].ItemArray[ 0 ] );

                    // The alternative currency's row is always saved with the cached alternative
                    // name, whatever the grid holds.
                    if ( mAlternativeCurrencyID > 0 
                    &&   mCurrenciesDataTable.Rows[ i ].ItemArray[ 0 ] != System.DBNull.Value
                    &&   Convert.ToInt32( mCurrenciesDataTable.Rows[ i ].ItemArray[ 0 ] ) == mAlternativeCurrencyID )
                        curr.Name = SdlCache.ActiveVenueAltCurrencyName;
                    else
                        curr.Name = Convert.ToString(mCurrenciesDataTable.Rows[i].ItemArray[1]);

                    curr.Symbol = Convert.ToString(mCurrenciesDataTable.Rows[i].ItemArray[2]);
                    
                    if (mCurrenciesDataTable.Rows[i].ItemArray[3] == System.DBNull.Value)
                        curr.ExchangeRate = 0;
                    else
                        curr.ExchangeRate = Convert.ToDecimal(mCurrenciesDataTable.Rows[i].ItemArray[3]);

                    // After each successful save the row takes the stored ID, so a retry after a
                    // failed row does not add it again, and the cache is reloaded, so later rows
                    // are saved against current data.
                    if (SdlDB.DBServer.SaveCurrency(ref curr))
                    {
                        mCurrenciesDataTable.Rows[i][0] = curr.CurrencyID;
                        SdlCache.Currencies = SdlDB.DBServer.LoadAllCurrencies();
                    }
                    else
                    {
                        // On failure the cursor is restored and the form stays open. Rows saved
                        // before this one stay stored and keep their new IDs.
                        Cursor.Current = cur;
                        MessageBox.Show("Could not save currency '" + curr.Name + "' !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // Once every row is stored, the active venue's forex date is set to the picked
                // date.
                SdlVenueInfo venue = SdlDB.DBServer.GetActiveVenue();
                SdlDB.DBServer.SetVenueForexRate(ref venue, dateTimePickerEffectiveDate.Value.Date);

                Cursor.Current = cur;
            }
            this.Close();
		}

		private void cancelClicked()
		{
            // Close is refused while any row repeats the alternative currency's name or symbol,
            // even though nothing is saved on this path.
            if ( !checkDuplicates() )
            {
                MessageBox.Show( "Currency Name and Symbol must be unique from the Alternative Currency !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                return;
            }

            // The cache is refreshed from the stored currencies, and grid edits that were not
            // saved are not written.
            SdlCache.Currencies = SdlDB.DBServer.LoadAllCurrencies();

			this.Close();
		}
		#endregion Class Methods

		#region Class Event Handlers
        private void buttonDelete_Click( object sender, System.EventArgs e )
        {
            // A negative index means there is no current row.
            if ( CurrenciesDataGrid.CurrentRowIndex < 0 ) return;

            // A null ID marks an unsaved row. Reloading from the cache removes it, along with
            // every other unsaved change in the grid.
            if ( CurrenciesDataGrid[ CurrenciesDataGrid.CurrentRowIndex, 0 ] == System.DBNull.Value )
            { // Just refresh
                loadCurrencies();
                return;
            }

            Int32 currencyID = Convert.ToInt32(CurrenciesDataGrid[CurrenciesDataGrid.CurrentRowIndex, 0]);
            // The alternative currency's row cannot be deleted, and the click is ignored.
            if ( mAlternativeCurrencyID > 0 
            &&   currencyID == mAlternativeCurrencyID ) return;

            if ( currencyID > 0 )
            {
                SdhCurrency curr = SdlCache.GetCurrency( currencyID );
                // Button2 makes No the default answer.
                if ( MessageBox.Show(   this
                                      , "Delete '" + curr.Name + "' permanently ?"
                                      , "Lordalia"
                                      , MessageBoxButtons.YesNo
                                      , MessageBoxIcon.Question
                                      , MessageBoxDefaultButton.Button2 
                                      ) == DialogResult.Yes 
                )
                {
                    // The activity is logged only when the delete succeeds, but after a Yes the
                    // cache and grid are reloaded either way.
                    if ( SdlDB.DBServer.DeleteCurrency(curr ) )
                    {
                        SdlDB.DBServer.AddActivity( "User deleted foreign currency: " + curr.Name, ActivityCategory.Custom, -1, SdlCache.ActiveUserID );
                    }

                    SdlCache.Currencies = SdlDB.DBServer.LoadAllCurrencies();
                    loadCurrencies();
                }
            }
        }

        private void buttonAdd_Click( object sender, System.EventArgs e )
        {
            // New rows are allowed only for this call, so the grid still shows no append row. The
            // added row has null cells until the user edits it.
            mCurrenciesDataView.AllowNew = true;
            mCurrenciesDataView.AddNew();
            mCurrenciesDataView.AllowNew = false;
            // The activity is logged when the row is added, before it is filled in or saved.
            SdlDB.DBServer.AddActivity( "User added new foreign exchange rate", ActivityCategory.Custom, -1, SdlCache.ActiveUserID );
        }

		private void SuhForeignExchange_Load(object sender, System.EventArgs e)
		{
		}

		private void SaveBtn_Click(object sender, System.EventArgs e)
		{
			okClicked();
		}

		private void CloseBtn_Click(object sender, System.EventArgs e)
		{
			cancelClicked();
		}

		private void setReminderBtn_Click(object sender, System.EventArgs e)
		{
			// The reminder dialog receives the date part of the picked effective date and is shown
			// modally.
			SuhSetForeignExchangeReminder form = new SuhSetForeignExchangeReminder(dateTimePickerEffectiveDate.Value.Date);
			form.ShowDialog();
		}

        #endregion Class Event Handlers

        private void CurrenciesDataGrid_CurrentCellChanged( object sender, EventArgs e )
        {
            // Both checks run on every cell change, so an edited alternative name is put back and
            // clashing rows are marked as the user moves through the grid. Their return values are
            // not used here.
            checkAltCurrName();
            checkDuplicates(); // mark rows that duplicate the alternative currency
        }

        private bool checkAltCurrName()
        {
            if ( !SdlCache.ActiveVenueAltCurrencyActivated )
                return true;

            foreach ( DataRow dr in mCurrenciesDataTable.Rows )
            {
                // IDs are compared as text, and a new row's null ID gives an empty string, so it
                // never matches. Only the first changed row is restored and warned about, and the
                // false result makes okClicked stop.
                if ( dr[0].ToString() == mAlternativeCurrencyID.ToString()
                && dr[1].ToString() != SdlCache.ActiveVenueAltCurrencyName )
                {
                    dr[1] = SdlCache.ActiveVenueAltCurrencyName;
                    MessageBox.Show( "The Alternative Currency Name may not be changed !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                    return false;
                }
            }
            return true;
        }
    }
}
