/*
 * Shows guest survey results as a colour-coded list inside a user control. refreshList builds a
 * SELECT on SdSurveys with optional contact and date filters and fills one row per survey with
 * guest, date, folio, three scores, link and source. It also saves the contact and date range in
 * fields, so the double-click handler can reload the list with the same filter after its dialog
 * closes. Double-clicking a row opens either a dialog or the row's Tag through the shell, and
 * clicking a column header sorts by that column using a data type chosen from the column index.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace WelroVex
{
	public class FennolioSurveys : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ColumnHeader FolioColumnHeader;
		private System.Windows.Forms.ColumnHeader RecommendColumnHeader;
		private System.Windows.Forms.ColumnHeader SatisfactionColumnHeader;
		private System.Windows.Forms.ColumnHeader ValueMoneyColumnHeader;
		private System.Windows.Forms.ListView SurveysListView;
		private System.Windows.Forms.ColumnHeader LinkColumnHeader;
		private System.Windows.Forms.ColumnHeader GuestColumnHeader;
		private System.Windows.Forms.ColumnHeader DateColumnHeader;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// These hold the filter from the last refreshList call, and SqlDateTime.MinValue stands
		/// for "no bound" on either date.
		/// </summary>
		private DateTime mStartDate;
		private DateTime mEndDate;
		private int mContactID;
		private System.Windows.Forms.ColumnHeader SourceColumnHeader;

		public FennolioSurveys()
		{
            // Both dates start at the same sentinel that refreshList tests, so before any refresh
            // the saved range means unbounded.
            mStartDate = SqlDateTime.MinValue.Value;
            mEndDate = SqlDateTime.MinValue.Value;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // With zero initial and reshow delays the hint appears at once over the list and stays
            // for five seconds, and ShowAlways shows it even when the parent form is not active.
            ToolTip aSurveyTip = new ToolTip();

            aSurveyTip.AutoPopDelay = 5000;
            aSurveyTip.InitialDelay = 0;
            aSurveyTip.ReshowDelay = 0;
            aSurveyTip.ShowAlways = true;

            aSurveyTip.SetToolTip(SurveysListView, "Double click to download survey !");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SurveysListView = new System.Windows.Forms.ListView();
			this.GuestColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.DateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.FolioColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SatisfactionColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.ValueMoneyColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.RecommendColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.LinkColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SourceColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// SurveysListView
			// 
			this.SurveysListView.AllowColumnReorder = true;
			this.SurveysListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.GuestColumnHeader,
																							  this.DateColumnHeader,
																							  this.FolioColumnHeader,
																							  this.SatisfactionColumnHeader,
																							  this.ValueMoneyColumnHeader,
																							  this.RecommendColumnHeader,
																							  this.LinkColumnHeader,
																							  this.SourceColumnHeader});
			this.SurveysListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SurveysListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.SurveysListView.FullRowSelect = true;
			this.SurveysListView.GridLines = true;
			this.SurveysListView.Location = new System.Drawing.Point(0, 0);
			this.SurveysListView.MultiSelect = false;
			this.SurveysListView.Name = "SurveysListView";
			this.SurveysListView.Size = new System.Drawing.Size(780, 400);
			this.SurveysListView.TabIndex = 2;
			this.SurveysListView.UseCompatibleStateImageBehavior = false;
			this.SurveysListView.View = System.Windows.Forms.View.Details;
			this.SurveysListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.SurveysListView_ColumnClick);
			this.SurveysListView.DoubleClick += new System.EventHandler(this.SurveysListView_DoubleClick);
			// 
			// GuestColumnHeader
			// 
			this.GuestColumnHeader.Text = "Guest";
			this.GuestColumnHeader.Width = 140;
			// 
			// DateColumnHeader
			// 
			this.DateColumnHeader.Text = "Date";
			this.DateColumnHeader.Width = 80;
			// 
			// FolioColumnHeader
			// 
			this.FolioColumnHeader.Text = "Folio";
			this.FolioColumnHeader.Width = 50;
			// 
			// SatisfactionColumnHeader
			// 
			this.SatisfactionColumnHeader.Text = "Rating/Satisfaction";
			this.SatisfactionColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.SatisfactionColumnHeader.Width = 110;
			// 
			// ValueMoneyColumnHeader
			// 
			this.ValueMoneyColumnHeader.Text = "Value for Money";
			this.ValueMoneyColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.ValueMoneyColumnHeader.Width = 90;
			// 
			// RecommendColumnHeader
			// 
			this.RecommendColumnHeader.Text = "Would Recommend";
			this.RecommendColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.RecommendColumnHeader.Width = 110;
			// 
			// LinkColumnHeader
			// 
			this.LinkColumnHeader.Text = "Link";
			this.LinkColumnHeader.Width = 126;
			// 
			// SourceColumnHeader
			// 
			this.SourceColumnHeader.Text = "Source";
			this.SourceColumnHeader.Width = 70;
			// 
			// FennolioSurveys
			// 
			this.Controls.Add(this.SurveysListView);
			this.Name = "FennolioSurveys";
			this.Size = new System.Drawing.Size(780, 400);
			this.ResumeLayout(false);

		}
		#endregion

		public void refreshList( int pContactID)
		{
			// Passing the sentinel for both dates means neither date condition is added to the
			// query.
			refreshList(pContactID, SqlDateTime.MinValue.Value, SqlDateTime.MinValue.Value);
		}
		
		public void refreshList( int pContactID, DateTime pFrom, DateTime pTo )
		{
			String aSelect;
            // When an active venue contact database name is set, the folio cell gets the venue
            // name appended and the column widths are adjusted after loading.
            bool aFinalDB = !String.IsNullOrEmpty(JalvaVel.SdlCache.ActiveVenueContactDatabaseName);

            mStartDate = pFrom;
            mEndDate = pTo;
            mContactID = pContactID;

			// If the database is not active nothing is loaded and the list keeps its old rows,
			// although the three filter fields have already been updated.
			if (JalvaVel.SdlDB.Active)
			{
				// The reader below depends on this column order: 0 is the guest (Reviewer when
				// ContactID is null, otherwise the name from the shared contacts table), 1
				// CompletedDate, 2 ReservationID, 3 the venue name found through the reservation,
				// 4 to 6 Result1 to Result3, 7 Link, 8 BDCReviewID, 9 Source, 10 Reply, 11
				// Positive and 12 Negative.
				aSelect = "SELECT " +
                    "(CASE WHEN (SdSurveys.ContactID IS NULL) THEN Reviewer ELSE (SELECT ISNULL("
                    + "Firstname,'') + ' ' + Lastname FROM " + JalvaVel.SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=SdSurveys.ContactID) END),"
                    + "CompletedDate,ReservationID,"
                    + "(SELECT SdVenues.Name FROM SdVenues WHERE SdVenues.VenueID=(SELECT SdReservations.VenueID FROM SdReservations"
                    + " WHERE SdReservations.ReservationID=SdSurveys.ReservationID)),"
                    + "Result1,Result2,Result3,Link,BDCReviewID,Source,Reply,Positive,Negative FROM SdSurveys";
				bool aWhere = false;
				List<JalvaVel.LordaliaWCF.Structs.DBParam> aParams = new List<JalvaVel.LordaliaWCF.Structs.DBParam>();

				// Filter
				if ( pContactID > 0 )
				{
					aSelect += " WHERE ContactID=" + pContactID;
					aWhere = true;
				}
				// The strict comparison means a date equal to SqlDateTime.MinValue adds no
				// condition.
				if ( pFrom > SqlDateTime.MinValue.Value ) // default
				{
					aSelect += (aWhere ? " AND" : " WHERE");
					aSelect += " CompletedDate >= @StartDate";
					aWhere = true;

                    aParams.Add(new JalvaVel.LordaliaWCF.Structs.DBParam { DBType = System.Data.SqlDbType.DateTime, Name = "@StartDate", Value = pFrom.Date });
				}
				if ( pTo > SqlDateTime.MinValue.Value ) // default
				{
					aSelect += (aWhere ? " AND" : " WHERE");
					aSelect += " CompletedDate < @EndDate";
					aWhere = true;

                    // The end bound is the day after pTo's date, used with <, so all of pTo's day
                    // is included; for example, pTo of 5 March 14:00 gives CompletedDate < 6 March
                    // 00:00.
                    aParams.Add(new JalvaVel.LordaliaWCF.Structs.DBParam { DBType = System.Data.SqlDbType.DateTime, Name = "@EndDate", Value = pTo.Date.AddDays(1) });
				}

                aSelect += " ORDER BY CompletedDate";

				try
				{
					DataTable aDataTable = JalvaVel.SdlDB.GetDataSetTable( JalvaVel.SdlDB.DBServer.GetDataSet2(aSelect, aParams) );
					SurveysListView.BeginUpdate();
					SurveysListView.Items.Clear();
					foreach( DataRow aRow in aDataTable.Rows )
					{
                        string aText = JalvaVel.SdlDB.SQLGetString(aRow[0]);
                        if (!string.IsNullOrEmpty(aText))
                        {
                            aText = aText.Trim();
                        }

						ListViewItem aItem = new ListViewItem( aText );
                        aItem.SubItems.Add( JalvaVel.SdlDB.SQLGetDateTime(aRow[1]).ToShortDateString() );

						// A null or non-positive ReservationID shows as blank, so in venue mode
						// the cell can read just " (Venue)" instead of "1234 (Venue)".
						string s = ((aRow[2] == DBNull.Value) || (Convert.ToInt32(aRow[2]) <= 0)) ? "" : Convert.ToInt32(aRow[2]).ToString();
						if (aFinalDB)
                            s += " (" + JalvaVel.SdlDB.SQLGetString(aRow[3]) + ")";
						aItem.SubItems.Add( s );

						// A null score becomes 0, which shows as blank and counts as unanswered in
						// the colouring below.
						int aResult1 = (aRow[4] == DBNull.Value) ? 0 : Convert.ToInt32(aRow[4]);
						int aResult2 = (aRow[5] == DBNull.Value) ? 0 : Convert.ToInt32(aRow[5]);
						int aResult3 = (aRow[6] == DBNull.Value) ? 0 : Convert.ToInt32(aRow[6]);

						aItem.SubItems.Add((aResult1 <= 0) ? "" : aResult1.ToString());
						aItem.SubItems.Add((aResult2 <= 0) ? "" : aResult2.ToString());
						aItem.SubItems.Add((aResult3 <= 0) ? "" : aResult3.ToString());
						String aLink = JalvaVel.SdlDB.SQLGetString(aRow[7]);
						aItem.SubItems.Add(aLink);

                        // Source
                        aItem.SubItems.Add(JalvaVel.SdlDB.SQLGetString(aRow[9]));
						// The Tag starts as the link and is replaced by the review ID for rows
						// with both a review ID and a source, and the double-click handler acts on
						// it.
						aItem.Tag = aLink;


                        if (!string.IsNullOrEmpty(JalvaVel.SdlDB.SQLGetString(aRow[8])) 
                            && !string.IsNullOrEmpty(JalvaVel.SdlDB.SQLGetString(aRow[9])))
                        {
                            // Booking.com
                            aItem.Tag = JalvaVel.SdlDB.SQLGetString(aRow[8]);
                            // These rows are coloured red only when there is no reply yet and both
                            // positive and negative text exist; they never take the score-based
                            // colours.
                            if (string.IsNullOrEmpty(JalvaVel.SdlDB.SQLGetString(aRow[10])) && !string.IsNullOrEmpty(JalvaVel.SdlDB.SQLGetString(aRow[11])) && !string.IsNullOrEmpty(JalvaVel.SdlDB.SQLGetString(aRow[12])))
                            {
                                aItem.ForeColor = Color.Red;
                            }
                        }
                        else
                        {
                            // Colouring is checked in order: any unanswered score gives black,
                            // otherwise any score below 3 gives red, otherwise any score equal to
                            // 3 gives orange, otherwise green; for example 4,2,5 is red and 4,3,5
                            // is orange.
                            if ((aResult1 == 0) || (aResult2 == 0) || (aResult3 == 0))
                            {
                                aItem.ForeColor = Color.Black;
                            }
                            else if ((aResult1 < 3) || (aResult2 < 3)  || (aResult3 < 3) )
                            {
                                aItem.ForeColor = Color.Red;
                            }
                            else if ((aResult1 == 3) || (aResult2 == 3)  || (aResult3 == 3) )
                            {
                                aItem.ForeColor = Color.Orange;
                            }
                            else
                            {
                                aItem.ForeColor = Color.Green;
                            }
                        }

						SurveysListView.Items.Add( aItem );
					}
					SurveysListView.EndUpdate();

					// When filtered to one contact the guest column is hidden by setting its width
					// to 0, and in venue mode its width is given to the folio column; without a
					// contact filter the folio column takes the link column's width instead.
					if ( pContactID > 0 )
					{
						// Hide Guest Column in user mode
					    if (aFinalDB) FolioColumnHeader.Width += GuestColumnHeader.Width;
						GuestColumnHeader.Width = 0;
					}
                    else
                    {
                        if (aFinalDB) FolioColumnHeader.Width += LinkColumnHeader.Width;
                    }
				}
				catch (Exception e)
				{
					// Any failure while loading is rethrown as a new exception with the original
					// kept as its inner exception.
					throw new Exception("Could not get information", e);
				}
			}
		}

		private void SurveysListView_DoubleClick(object sender, System.EventArgs e)
		{
			// The handler acts only on a single selected row, which matches MultiSelect being off.
			if((SurveysListView.SelectedItems.Count == 1) && (SurveysListView.SelectedItems[0] != null))
			{
				// The sub-item is found by the source column's index, which does not shift if
				// the user reorders columns since AllowColumnReorder is on.
				String aSource = SurveysListView.SelectedItems[0].SubItems[SourceColumnHeader.Index].Text;
				if ((SurveysListView.SelectedItems[0].Tag != null) && (!String.IsNullOrEmpty(SurveysListView.SelectedItems[0].Tag.ToString())))
				{
                    // The match is exact on the source text, and for such rows the Tag holds the
                    // review ID that is passed to the dialog.
                    if (aSource == "Booking.com")
                    {
                        DorveDex aForm = new DorveDex(SurveysListView.SelectedItems[0].Tag.ToString());
                        aForm.ShowDialog();
                        // The reload reuses the last contact filter and date range.
                        refreshList(mContactID, mStartDate, mEndDate);
                    }
                    else
                    {
                        // For other sources the Tag holds the survey link, which is handed to the
                        // shell to open.
                        System.Diagnostics.Process.Start(SurveysListView.SelectedItems[0].Tag.ToString());
                    }
				}
			}
		}

		private void SurveysListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
            SharedUtils.FennolioListViewSorterClass.dataType aDataType = SharedUtils.FennolioListViewSorterClass.dataType.otAutoDetect;
            // Column 1 sorts as dates and columns 2 to 5 (folio and the three scores) sort as
            // integers, while every other column lets the sorter detect the type.
            if ((e.Column == 2) || (e.Column == 3) || (e.Column == 4) || (e.Column == 5))
            {
                aDataType = SharedUtils.FennolioListViewSorterClass.dataType.otInt;
            }
            else if (e.Column == 1)
            {
                aDataType = SharedUtils.FennolioListViewSorterClass.dataType.otDate;
            }

			SharedUtils.FennolioListViewSorterClass.SortListView(sender, e.Column, aDataType);
		}
	}
}
