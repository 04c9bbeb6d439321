/*
 * Lets a user count the cash they hold by denomination and confirm the total. populateDataGrid
 * loads the denominations and lays notes and coins side by side, each ordered by value, with a
 * Total row last. Count cells in columns 1 and 3 are filled from the numpad's static click event,
 * and every CellValueChanged recomputes both totals into the last row. OKButton_Click adds the two
 * totals, asks for confirmation, and on OK stores the sum in TotalCashOnHand and closes. The
 * mIgnoreEvents flag is shared by these methods so the grid's own writes do not trigger a recount.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using System.Linq;
using System.Data;

namespace SharedUtils
{
	public partial class FennolioCashOnHand : FormTemplate
	{
		/// <summary>
		/// The caller reads these after the form closes; TotalCashOnHand is set only when the
		/// confirmation box returns OK.
		/// </summary>
		public DialogResult Result;
		public decimal TotalCashOnHand;

		/// <summary>
		/// Set around every write the code makes to the grid, because writing the total cells
		/// raises CellValueChanged and would recount again.
		/// </summary>
		private bool mIgnoreEvents;
		
		public FennolioCashOnHand(string pUserName)
		{
			InitializeComponent();

			initialize(pUserName);
		}


		private void initialize(string pUserName)
		{
			Size = MinimumSize;

			this.Text = "Cash on hand - " + pUserName;

			dataGridViewCashOnHand.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font(dataGridViewCashOnHand.ColumnHeadersDefaultCellStyle.Font, System.Drawing.FontStyle.Bold);

			// The event is reached through the type name, so any keyboard press raised on it
			// arrives here.
			FennolioKeyboard.callerButtonClicked += new FennolioKeyboard.ButtonClicked(FennolioKeyboard_callerButtonClicked);

			populateDataGrid();
		}



		private void populateDataGrid()
		{
			// Filling the grid raises CellValueChanged on Mono; the totals are only counted once
			// it is filled.
			mIgnoreEvents = true;

			dataGridViewCashOnHand.Rows.Clear();

			List<SdlCashDenominations> lCashDenominations = SdlDB.DBServer.LoadAllCashDemoninations(false);

			List<SdlCashDenominations> lCashCoinDenominations = new List<SdlCashDenominations>();
			List<SdlCashDenominations> lCashNoteDenominations = new List<SdlCashDenominations>();

			if(lCashDenominations != null)
			{
				lCashCoinDenominations = lCashDenominations.Where(D => D.CashDenominationType == SdlCashDemoninationType.Coin).OrderBy(D => D.Value).ToList();

				lCashNoteDenominations = lCashDenominations.Where(D => D.CashDenominationType == SdlCashDemoninationType.Note).OrderBy(D => D.Value).ToList();
			}

			// The row count is the larger of the two lists, e.g. 5 notes and 8 coins give 8 rows,
			// with the note cells of rows 5 to 7 left empty.
			int lNoteLength = lCashNoteDenominations != null ? lCashNoteDenominations.Count : 0;

			if(lCashCoinDenominations != null && lCashCoinDenominations.Count > lNoteLength)
			{
				lNoteLength = lCashCoinDenominations.Count;
			}

			for(int i = 0; i < lNoteLength; i++)
			{
				// Count cells start as string.Empty rather than null, because the numpad handler
				// ignores cells whose value is null.
				dataGridViewCashOnHand.Rows.Add(new object[]{lCashNoteDenominations.Count > i ? lCashNoteDenominations[i].Value.ToString() : string.Empty,
															 string.Empty,
															 lCashCoinDenominations.Count > i ? lCashCoinDenominations[i].Value.ToString() : string.Empty,
															 string.Empty});
			}

			// Add Total row
			dataGridViewCashOnHand.Rows.Add(new object[] { "Total", string.Empty, "Total", string.Empty });

			mIgnoreEvents = false;

			// Index of the Total row just added.
			int lRowCount = dataGridViewCashOnHand.Rows.Count - 1;

			// Set the font for the total row (the last row)
			dataGridViewCashOnHand.Rows[lRowCount].DefaultCellStyle.Font = new System.Drawing.Font(dataGridViewCashOnHand.ColumnHeadersDefaultCellStyle.Font, System.Drawing.FontStyle.Bold);

			if(dataGridViewCashOnHand.Rows != null && dataGridViewCashOnHand.Rows.Count > 0 && dataGridViewCashOnHand.Rows[0].Cells != null && dataGridViewCashOnHand.Rows[0].Cells.Count > 0)
			{
				// Puts the cursor on the first note count, so numpad presses land there straight
				// away.
				dataGridViewCashOnHand.CurrentCell = dataGridViewCashOnHand.Rows[0].Cells[1];
			}
		}

		
		
		private void OKButton_Click(object sender, EventArgs e)
		{
			if(dataGridViewCashOnHand.Rows != null && dataGridViewCashOnHand.Rows.Count > 1)
			{                
				// Totals become null only when a recount failed. Before any edit they hold
				// string.Empty, which passes this check and counts as zero below.
				if(dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[1].Value == null || dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[3].Value == null)
				{
					MessageBox.Show("Please check the counts entered.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				StringBuilder lMessage = new StringBuilder();

				lMessage.Append("The total value of cash you entered is: ");
				lMessage.Append(SdlCache.ActiveVenueCurrencySymbol);
                
				decimal lCashOnHand = 0;

				decimal lCoinValue = 0;

				// Each total is added only if present, e.g. notes 150.00 and coins 3.50 give
				// 153.50.
				if(dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[1].Value != null && !string.IsNullOrEmpty(dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[1].Value.ToString()))
				{
					lCoinValue = Convert.ToDecimal(dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[1].Value.ToString());

					lCashOnHand = lCashOnHand + lCoinValue;
				}

				lCoinValue = 0;

				if(dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[3].Value != null && !string.IsNullOrEmpty(dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[3].Value.ToString()))
				{
					lCoinValue = Convert.ToDecimal(dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count-1].Cells[3].Value.ToString());

					lCashOnHand = lCashOnHand + lCoinValue;
				}

				lMessage.Append(lCashOnHand.ToString("0.00") + ".");
				lMessage.AppendLine();
				lMessage.Append("If this is correct, select Continue or Cancel.");

				// The confirmation box's answer is stored in Result, so Cancel here leaves the
				// form open with Result set to Cancel.
				Result = MessageBox.Show(lMessage.ToString(), "Lordalia", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

				if(Result == DialogResult.OK)
				{
					TotalCashOnHand = lCashOnHand;

					Close();
				}
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			Result = DialogResult.Cancel;

			Close();
		}



		private void dataGridViewCashOnHand_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if(mIgnoreEvents)
				return;

			// Text that doesn't parse as a decimal is logged here, and the total cells are cleared
			// to null until the counts are valid again.
			try
			{
				if(dataGridViewCashOnHand.Rows != null && dataGridViewCashOnHand.Rows.Count > 1)
				{
					decimal lTotalNotes = 0;

					decimal lTotalCoins = 0;

					// Skips the Total row and adds value times count for each side, e.g. a 20 note
					// with count 3 adds 60.
					for(int i = 0; i < dataGridViewCashOnHand.Rows.Count-1; i++)
					{
						decimal lNote = 0;

						if(dataGridViewCashOnHand.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(dataGridViewCashOnHand.Rows[i].Cells[1].Value.ToString()))
						{
							// A count that is not a number, or a count typed beside an empty
							// denomination cell, makes Convert.ToDecimal throw and falls to the
							// catch.
							lNote = Convert.ToDecimal(dataGridViewCashOnHand.Rows[i].Cells[0].Value.ToString()) * Convert.ToDecimal(dataGridViewCashOnHand.Rows[i].Cells[1].Value.ToString());

							lTotalNotes = lTotalNotes + lNote;
						}

						decimal lCoin = 0;

						if(dataGridViewCashOnHand.Rows[i].Cells[3].Value != null && !string.IsNullOrEmpty(dataGridViewCashOnHand.Rows[i].Cells[3].Value.ToString()))
						{
							lCoin = Convert.ToDecimal(dataGridViewCashOnHand.Rows[i].Cells[2].Value.ToString()) * Convert.ToDecimal(dataGridViewCashOnHand.Rows[i].Cells[3].Value.ToString());
    
							lTotalCoins = lTotalCoins + lCoin;
						}
					}


					// Stops the two writes below from starting another recount.
					mIgnoreEvents = true;

					dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count - 1].Cells[1].Value = lTotalNotes.ToString("0.00");

					dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count - 1].Cells[3].Value = lTotalCoins.ToString("0.00");

					mIgnoreEvents = false;
				}
			}
			catch(Exception ex)
			{
				SdlDB.WriteLog(ex, SdlDB.LogType.Error);

				// Clearing both totals to null makes OKButton_Click show its warning until a later
				// edit gives a valid recount.
				mIgnoreEvents = true;
				dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count - 1].Cells[1].Value = null;
				dataGridViewCashOnHand.Rows[dataGridViewCashOnHand.Rows.Count - 1].Cells[3].Value = null;
				mIgnoreEvents = false;
			}
		}


		private void FennolioKeyboard_callerButtonClicked(string pNumber)
		{
			// Acts only when exactly one cell with a non-null value is selected in a count column.
			if(dataGridViewCashOnHand.SelectedCells == null || dataGridViewCashOnHand.SelectedCells.Count != 1)
				return;

			if(dataGridViewCashOnHand.SelectedCells[0].Value == null)
				return;

			if(dataGridViewCashOnHand.SelectedCells[0].ColumnIndex != 1 && dataGridViewCashOnHand.SelectedCells[0].ColumnIndex != 3)
				return;

			try
			{
				string lCurrentNumber = string.Empty;

				// An empty pNumber or "Reset" clears the cell; any other press is appended, e.g.
				// "1" then "2" gives "12". Setting the value then raises CellValueChanged, which
				// updates the totals.
				if(string.IsNullOrEmpty(pNumber) == false && pNumber != "Reset")
				{
					lCurrentNumber = dataGridViewCashOnHand.SelectedCells[0].Value.ToString();

					if(string.IsNullOrEmpty(lCurrentNumber))
					{
						lCurrentNumber = pNumber;
					}
					else
					{
						lCurrentNumber = lCurrentNumber + pNumber;
					}
				}

				dataGridViewCashOnHand.SelectedCells[0].Value = lCurrentNumber;
			}
			catch(Exception ex)
			{
				SdlDB.WriteLog(ex, SdlDB.LogType.Error);
			}
		}
	}
}
