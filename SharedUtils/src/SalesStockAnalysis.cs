/*
 * Builds sales and stock analysis spreadsheets through ShMSOffice.ClosedXML, either per storage
 * area and product for a chosen stock close, or as a list of sales whose stock was never deducted.
 * A constructor records the report type and a starting stock-close range in mStockCloseDetails. It
 * then either runs initialize, which fills the stock-close, storage-area and product lists and
 * lays the form out for that type, or goes straight to the generate prompt. The Generate button
 * copies the current selections into the mCombobox fields, resolves the close IDs into dates and
 * calls generateReport, which asks for confirmation and starts a thread running
 * generateReportThread. That method reads the copied selections, the check boxes and
 * mStockCloseDetails, writes headings and rows into mExcelView and finally shows the workbook.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Linq;

using JalvaVel;
using ShMSOffice;

using JalvaVel.LordaliaWCF;
using LordaliaWCF = JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Structs;


namespace SharedUtils
{
    public partial class SalesStockAnalysis : FormTemplate
    {
        /// <summary>
        /// Chooses the layout in setDesignView, which lists populateComboBox loads, and which
        /// branch generateReportThread runs.
        /// </summary>
        public reportType mReportType;

        /// <summary>
        /// The switches in setDesignView, populateComboBox and generateReportThread each have a
        /// case per member, so a new member gets no layout and no report until cases are added
        /// there.
        /// </summary>
        public enum reportType
        {
            StorageArea=0,
            UnProcessedSales=1,
        }

        /// <summary>
        /// Spreadsheet being built; a new instance replaces it at the start of every report run in
        /// generateReportThread.
        /// </summary>
        private ClosedXML mExcelView;

        /// <summary>
        /// Range of stock closes a report covers. LastStockCloseID selects the storage-area data,
        /// and the two dates bound the transaction query of the unprocessed-sales report.
        /// </summary>
        public struct StockCloseDetails
        {
            /// <summary>
            /// -1 when no first close is chosen; buttonGenerate_Click does no date lookup for an ID
            /// of 0 or less.
            /// </summary>
            public int FirstStockCloseID;            
            public DateTime FirstStockCloseDate;
            public int LastStockCloseID;
            /// <summary>
            /// End of the range; the unprocessed-sales query includes transactions created exactly
            /// at this moment.
            /// </summary>
            public DateTime LastStockCloseDate;
        }
        
        /// <summary>
        /// Selections copied from the combo boxes when Generate is clicked and read by the report
        /// thread through getSelectedComboBoxItem. A null copy means the list was hidden or had
        /// nothing selected.
        /// </summary>
        private object mComboboxSelectedStorageArea;
        private object mComboboxSelectedProduct;
        private object mComboboxFromSelectedItem;
        private object mComboboxToSelectedItem;

        /// <summary>
        /// Set by a constructor and rewritten by buttonGenerate_Click before each run.
        /// </summary>
        private StockCloseDetails mStockCloseDetails;

        /// <summary>
        /// Designer container, released in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox ReportNameGroupBox;
        private System.Windows.Forms.Label ReportNameLabel;
        private System.Windows.Forms.GroupBox groupBoxStorageAreas;
        private System.Windows.Forms.ComboBox StorageAreasComboBox;
        private System.Windows.Forms.Button buttonGenerate;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.GroupBox groupBoxStockCloseRange;
        private System.Windows.Forms.ComboBox comboBoxFromStockClose;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxToStockClose;
        private System.Windows.Forms.CheckBox checkBoxExcludeNonStock;
        private System.Windows.Forms.CheckBox checkBoxIncludePurchaseDetails;
        private System.Windows.Forms.GroupBox groupBoxIncludeDetails;
        private System.Windows.Forms.CheckBox checkBoxIncludeTransferedStockDetails;
        private System.Windows.Forms.CheckBox checkBoxIncludeIssuedStockDetails;
        private System.Windows.Forms.CheckBox checkBoxIncludeSalesDetails;
        private System.Windows.Forms.CheckBox checkBoxGroupBySubCategory;
        private System.Windows.Forms.CheckBox checkBoxDisplayNonMovement;
        private System.Windows.Forms.CheckBox checkBoxIncludeStockLoss;
        private System.Windows.Forms.GroupBox groupBoxProducts;
        private System.Windows.Forms.ComboBox ProductsComboBox;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Opens without loading any list or applying a layout and shows the generate prompt at
        /// once, with no first close (-1 and DateTime.MinValue) and pDate as the end date. Because
        /// the first date is DateTime.MinValue, the unprocessed-sales query starts at the latest
        /// close date from getPreviousCloseDate; the storage-area report receives close ID -1 and
        /// -1 for storage area and product, since no selections were copied.
        /// </summary>
        public SalesStockAnalysis(reportType pReportType, DateTime pDate, int pActiveDayEndID)
        {
            mReportType = pReportType;
            mStockCloseDetails = new StockCloseDetails()
            {
                FirstStockCloseID = -1,
                FirstStockCloseDate = DateTime.MinValue,
                LastStockCloseID = -1,
                LastStockCloseDate = pDate
            };
            
            InitializeComponent();
            generateReport();
        }

        /// <summary>
        /// Preselects pStockCloseID in both stock-close lists through initialize. Only the first
        /// close is stored here; LastStockCloseID stays 0 until Generate recomputes the whole range
        /// from the lists.
        /// </summary>
        public SalesStockAnalysis(reportType pReportType,int pStockCloseID, DateTime pCloseDate)
        {
            mReportType = pReportType;
            mStockCloseDetails = new StockCloseDetails()
            {
                FirstStockCloseID = pStockCloseID,
                FirstStockCloseDate= pCloseDate               
            };
            
            InitializeComponent();
            initialize(pStockCloseID);
        }

        /// <summary>
        /// The default -1 is not a positive ID, so loadStockCloses preselects nothing and falls
        /// back to the first entry of each list.
        /// </summary>
        public SalesStockAnalysis(reportType pReportType, int pActiveDayEndID = -1)
        {
            mReportType = pReportType;
            mStockCloseDetails = new StockCloseDetails();
            InitializeComponent();
            initialize(pActiveDayEndID);
        }

        /// <summary>
        /// Order matters: the stock-close lists are filled first, setDesignView then hides, resizes
        /// or moves controls for the report type, and only then are the storage-area and product
        /// lists loaded. pID is passed on as the close to preselect.
        /// </summary>
        private void initialize(int pID)
        {
            // The net effect of these two lines is a visible non-movement check box; setDesignView
            // hides it again for the unprocessed-sales report.
            checkBoxDisplayNonMovement.Visible = false;
            checkBoxDisplayNonMovement.Visible = true;
            
            loadStockCloses(pID);
            setDesignView();
            populateComboBox();
        }

        /// <summary>
        /// Swaps the IDs so FirstStockCloseID is never greater than LastStockCloseID. With only the
        /// first list visible, Generate reads First = 12 and Last = -1; the swap gives First = -1
        /// and Last = 12, so the report works from close 12.
        /// </summary>
        private void checkStockCloseOrder()
        {
            if (mStockCloseDetails.FirstStockCloseID > mStockCloseDetails.LastStockCloseID)
            {
                int lTempID = mStockCloseDetails.FirstStockCloseID;
                mStockCloseDetails.FirstStockCloseID = mStockCloseDetails.LastStockCloseID;
                mStockCloseDetails.LastStockCloseID = lTempID;
            }
        }

        /// <summary>
        /// Shows the stock-close group, which the designer creates hidden, and enables Generate,
        /// then adapts the form per type. The storage-area report keeps a single close list and a
        /// height of 460; the unprocessed-sales report hides the product, storage-area and detail
        /// groups, moves the close group up and shrinks to 252. Both heights lie within the minimum
        /// and maximum size set in InitializeComponent.
        /// </summary>
        private void setDesignView()
        {            
            groupBoxStockCloseRange.Visible = true;
            buttonGenerate.Enabled = true;
            // Hidden for both report types.
            checkBoxGroupBySubCategory.Visible = false;

            switch (mReportType)
            {
                case reportType.StorageArea:
                    groupBoxStorageAreas.Text = "Storage Area";
                    ReportNameLabel.Text = "By Storage Area";
                    checkBoxExcludeNonStock.Visible = false;

                    // A 60 pixel group shows only its first row, which holds label1 and the first
                    // close list.
                    groupBoxStockCloseRange.Height = 60;
                    comboBoxFromStockClose.Visible = true;
                    comboBoxToStockClose.Visible = false;
                    // label2 captions the hidden second list, so it is hidden with it.
                    this.label2.Visible = false;
                    Height = 460;
                    break;

                case reportType.UnProcessedSales:
                    Height = 252;

                    // Takes the place just below the report name group, where the hidden
                    // storage-area and product groups would otherwise sit.
                    this.groupBoxStockCloseRange.Location = new System.Drawing.Point(12, 78);

                    ReportNameLabel.Text = "Unprocessed Sales";
                    groupBoxProducts.Visible = false;
                    groupBoxStorageAreas.Visible = false;
                    groupBoxIncludeDetails.Visible = false;
                    checkBoxExcludeNonStock.Visible = false;
                    groupBoxStockCloseRange.Height = 60;
                    checkBoxIncludeTransferedStockDetails.Visible = false;
                    comboBoxToStockClose.Visible = false;
                    checkBoxDisplayNonMovement.Visible = false;
                    this.label2.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Only the storage-area report uses the storage-area and product lists; for the
        /// unprocessed-sales report they stay empty and hidden, so their copied selections are
        /// null.
        /// </summary>
        private void populateComboBox()
        {
            switch(mReportType)
            {
                case reportType.StorageArea:
                    loadStorageAreas();
                    loadProducts();
                    break;
            }            
        }

        /// <summary>
        /// Fills the storage-area list with an '&lt; ALL &gt;' entry of ID -1 followed by each
        /// active storage area from SdlCache, so choosing '&lt; ALL &gt;' passes -1 to the report
        /// query.
        /// </summary>
        private void loadStorageAreas()
        {
            SdlCache.ComboStruct lComboStruct = new SdlCache.ComboStruct();

            StorageAreasComboBox.BeginUpdate();
            StorageAreasComboBox.Items.Clear();
            lComboStruct.mDesc = "< ALL >";
            lComboStruct.mID = -1;
            StorageAreasComboBox.Items.Add(lComboStruct);
            foreach (LordaliaWCF.StorageArea lStorageArea in SdlCache.StorageAreas.Where(S=>S.IsActive).ToList())
            {
                lComboStruct.mDesc = lStorageArea.Name;
                lComboStruct.mID = lStorageArea.AreaID;
                StorageAreasComboBox.Items.Add(lComboStruct);
            }
            StorageAreasComboBox.EndUpdate();
            // Sorting is switched on after the items are added; the Text assignment then selects
            // the entry whose display text matches '< ALL >'.
            StorageAreasComboBox.Sorted = true;
            StorageAreasComboBox.Text = "< ALL >";
        }

        /// <summary>
        /// Rebuilds the product list: '&lt; ALL &gt;' with ID -1, then active products whose type
        /// is neither accommodation nor conference, limited to stock items while the
        /// exclude-non-stock box is checked. Being called again from
        /// checkBoxExcludeNonStock_CheckedChanged, it drops the current selection and selects index
        /// 0 of the sorted list.
        /// </summary>
        private void loadProducts()
        {
            SdlCache.ComboStruct lComboStruct = new SdlCache.ComboStruct();

            ProductsComboBox.BeginUpdate();
            ProductsComboBox.Items.Clear();
            lComboStruct.mDesc = "< ALL >";
            lComboStruct.mID = -1;
            ProductsComboBox.Items.Add(lComboStruct);
            foreach (SdhProduct lProduct in SdlCache.Products
                                            .Where(P => (!SdlCache.IsTypeAccommodation(P.ProductTypeID) && !SdlCache.IsTypeConference(P.ProductTypeID)) && (checkBoxExcludeNonStock.Checked ? P.IsStockItem : true) && P.IsActive)
                                            .ToList())
            {
                lComboStruct.mID = lProduct.ProductID;
                lComboStruct.mDesc = lProduct.Description;
                ProductsComboBox.Items.Add(lComboStruct);
            }
            ProductsComboBox.EndUpdate();
            ProductsComboBox.Sorted = true;
            ProductsComboBox.SelectedIndex = 0;
        } 

        /// <summary>
        /// The ID of a copied combo selection: 0 storage area, 1 first close, 2 last close, 3
        /// product; -1 when that list had no selection.
        /// </summary>
        private int getSelectedComboBoxItem(int pIndex)
        {
            // The array order gives the index meaning stated above: index 1 reads the first-close
            // copy and index 3 the product copy.
            object[] lItems = { mComboboxSelectedStorageArea, mComboboxFromSelectedItem, mComboboxToSelectedItem, mComboboxSelectedProduct };
            // A null copy, or any object that is not a ComboStruct, fails the pattern and yields
            // -1, the same ID the '< ALL >' entries carry.
            return lItems[pIndex] is SdlCache.ComboStruct lItem ? lItem.mID : -1;
        }

        /// <summary>
        /// Reads every closing stock list from the server and adds one identical entry per close to
        /// both the first and the second list, shown as the ID, ' - ' and the close date and time.
        /// When the server returns no closes, both lists are left as they are.
        /// </summary>
        private void loadStockCloses(int pSelectedStockCloseID)
        {
            List<StockCloseStockCloseListItem> lClosingStockList = SdlDB.DBServer.GetClosingStockList();
            if (lClosingStockList.Count > 0)
            {
                this.comboBoxFromStockClose.BeginUpdate();               
                comboBoxFromStockClose.Items.Clear();
                this.comboBoxToStockClose.BeginUpdate();                
                comboBoxToStockClose.Items.Clear();

                int lID;
                string lDesc;
                SdlCache.ComboStruct lCombo = new SdlCache.ComboStruct();
                int lI = 0;
                foreach (StockCloseStockCloseListItem lStockCloseItem in lClosingStockList)
                {
                    lID = lStockCloseItem.ClosingStockListID;
                    lDesc = lID.ToString() + " - " + lStockCloseItem.CloseDate.ToString("dd/MM/yyyy HH:mm:ss");

                    lCombo.mID = lID;
                    lCombo.mDesc = lDesc;
                    this.comboBoxFromStockClose.Items.Add(lCombo);

                    lCombo.mID = lID;
                    lCombo.mDesc = lDesc;
                    this.comboBoxToStockClose.Items.Add(lCombo);

                    // Only positive IDs are matched, so -1 or 0 never preselects. lI is the index
                    // of the entry just added, which holds because these lists are not sorted.
                    if(pSelectedStockCloseID>0 && lID == pSelectedStockCloseID)
                    {
                        comboBoxFromStockClose.SelectedIndex = lI;
                        comboBoxToStockClose.SelectedIndex = lI;
                    }
                    lI++;
                }

                this.comboBoxFromStockClose.EndUpdate();                
                this.comboBoxToStockClose.EndUpdate();                

                // Falls back to the first entry when nothing was preselected (index -1); an entry
                // already selected at index 0 is simply selected again.
                if (this.comboBoxFromStockClose.Items.Count > 0 && comboBoxFromStockClose.SelectedIndex <= 0)
                {
                    this.comboBoxFromStockClose.SelectedIndex = 0;
                }
                if (this.comboBoxToStockClose.Items.Count > 0 && comboBoxToStockClose.SelectedIndex <= 0)
                {
                    this.comboBoxToStockClose.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Copies the current selections, which the report thread reads later, and turns them into
        /// the close range and its dates. A hidden close list leaves its copy null, which
        /// getSelectedComboBoxItem turns into -1.
        /// </summary>
        private void buttonGenerate_Click(object sender, EventArgs e)
        {               
            // Clearing first matters for the two close copies, which are reassigned only when
            // their list is visible; otherwise a value from an earlier run would carry over.
            mComboboxSelectedStorageArea = null;
            mComboboxSelectedProduct = null;
            mComboboxFromSelectedItem = null;
            mComboboxToSelectedItem = null;

            mComboboxSelectedStorageArea = StorageAreasComboBox.SelectedItem;
            mComboboxSelectedProduct = ProductsComboBox.SelectedItem;            
            if (comboBoxFromStockClose.Visible)
            {
                mComboboxFromSelectedItem = comboBoxFromStockClose.SelectedItem;
            }
            if(comboBoxToStockClose.Visible)
            {
                mComboboxToSelectedItem = comboBoxToStockClose.SelectedItem;
            }
                                               
            // Index 1 is the first list and index 2 the second; with the storage-area layout the
            // second list is hidden, so LastStockCloseID starts as -1 here.
            mStockCloseDetails.FirstStockCloseID = getSelectedComboBoxItem(1);
            mStockCloseDetails.LastStockCloseID = getSelectedComboBoxItem(2);

            // Must run before the dates are looked up, because the dates follow the swapped IDs.
            checkStockCloseOrder();

            // A first ID of 0 or less gets SqlDateTime.MinValue instead of a lookup. getCloseDate
            // returns that same value when no close has the given ID, so both cases lead to the
            // fallback below.
            mStockCloseDetails.FirstStockCloseDate = mStockCloseDetails.FirstStockCloseID > 0 ? getCloseDate(mStockCloseDetails.FirstStockCloseID) : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            mStockCloseDetails.LastStockCloseDate = getCloseDate(mStockCloseDetails.LastStockCloseID);
            // Fallback for a missing first date. With Last = 12 the first date becomes the date of
            // close 11; with Last of 1 or less it is one month before the last close date. If no
            // close 11 exists, getCloseDate gives SqlDateTime.MinValue, and that value is then the
            // query start.
            if (mStockCloseDetails.FirstStockCloseDate == System.Data.SqlTypes.SqlDateTime.MinValue.Value)
            {
                //Determine the date of the previous stock close
                if(mStockCloseDetails.LastStockCloseID<=1)
                {
                    // Used for close IDs of 1 or less, where no lower close ID is looked up.
                    mStockCloseDetails.FirstStockCloseDate = mStockCloseDetails.LastStockCloseDate.AddMonths(-1);
                }
                else
                {
                    // Takes the close with the ID one lower as the previous close and uses its
                    // date.
                    mStockCloseDetails.FirstStockCloseDate = getCloseDate(mStockCloseDetails.LastStockCloseID-1);
                }
            }

            generateReport();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Asks for confirmation and, on Yes, runs generateReportThread on a new thread so the form
        /// stays responsive meanwhile. The thread is a foreground thread by default, so it keeps
        /// running after this form closes. Each confirmed request starts its own thread.
        /// </summary>
        private void generateReport()
        {
            var lResult =
                   MessageBox.Show(this,
                   "This report may take a while to generate and will do so in the background. \nContinue?",
                   "Generate",
                   MessageBoxButtons.YesNo,
                   MessageBoxIcon.Information);

            if (lResult != DialogResult.Yes)
                return;

            Thread lThread = new Thread(() => generateReportThread());           
            lThread.Start();
        }

        /// <summary>
        /// Builds the spreadsheet for mReportType and shows it. Any exception is caught and
        /// discarded, so an error ends the run with no message and no workbook shown.
        /// </summary>
        private void generateReportThread()
        {
            try
            {                
                switch (mReportType)
                {
                    case reportType.StorageArea:
                        {                         
                            #region Local Variables                                             
                            int lRow, lCol;
                            // The detail flags are read once here; the heading block and the data
                            // loop both test these same locals, which keeps each row's optional
                            // cells aligned with their headings.
                            bool lIncludePurchaseDetails = checkBoxIncludePurchaseDetails.Checked;
                            bool lIncludeSalesDetails = checkBoxIncludeSalesDetails.Checked;
                            bool lIncludeIssuedStockDetails = checkBoxIncludeIssuedStockDetails.Checked;
                            bool lIncludeTransferedStockDetails = checkBoxIncludeTransferedStockDetails.Checked;
                            bool lIncludeStockLoss = checkBoxIncludeStockLoss.Checked;
                            // lMasterProduct holds the master of the current small product and is
                            // reused by the opening, closing and variance conversions of that row.
                            SdhProduct lProduct, lMasterProduct = new SdhProduct();
                            SdhProduct lFractionProduct = null;
                            string lExcelCatName = string.Empty;
                            string lCatName = string.Empty;
                            string lMeasurementType;
                            decimal lValue = 0;
                            string lIDs;

                            // Each section heading is written at most once per report; these flags
                            // record that it has been written.
                            bool lNonStockHeading = false;
                            bool lNonSaleHeading = false;
                            SdlCache.CalculationType lCalculationType;
                            // First row of the current group; every group call spans from here to
                            // the row before lRow.
                            int lHeadingRow = 0;

                            decimal lClosingBalance = 0;
                            decimal lMasterProductClosingBalance = 0;
                            #endregion

                            #region General Heading
                            mExcelView = new ShMSOffice.ClosedXML("Sales & Stock Analysis - By Storage Area");

                            // The row returned by setHeader is stepped back by one, so the
                            // stock-close line goes on the row before it.
                            lRow = mExcelView.setHeader("Sales & Stock Analysis - By Storage Area");
                            lRow--;
                            lCol = 1;


                            // Shows the first close when it is positive, otherwise the last. After
                            // the swap in buttonGenerate_Click the first is usually -1, so
                            // choosing close 12 prints 'Stock Close : 12'.
                            mExcelView.setCellValue(lRow, lCol, "Stock Close : " + (mStockCloseDetails.FirstStockCloseID > 0 ? mStockCloseDetails.FirstStockCloseID : mStockCloseDetails.LastStockCloseID).ToString());
                            mExcelView.setRowFontBold(lRow);

                            lRow++;
                            lRow++;

                            // Explanatory notes, one row each, written before the column headings.
                            mExcelView.setCellValue(lRow++, lCol, "This report produces an analysis of your stock position at a selected stock close by storage area and product");
                            mExcelView.setCellValue(lRow++, lCol, "Only active transactions for the stock close selected that are stock controlled are used in the calculation.");
                            mExcelView.setCellValue(lRow++, lCol, "Opening stock is the closing stock of the previous stock close. If this is the first time, then this value will be calculated by using the stock on hand figures");
                            mExcelView.setCellValue(lRow++, lCol, "The report is sorted by storage area / main category / product sequence " +
                                            "\nVariance cost is the cost price entered when variances are captured");
                            mExcelView.setCellValue(lRow++, lCol, "Average cost is the cost of ALL product movement(purchased, sold, issued etc) added together and divided by the qty to determine the average cost price");
                            mExcelView.setCellValue(lRow++, lCol, "Average selling price consists of a total of sales items divided by the qty sold to determine the average selling price.");
                            mExcelView.setCellValue(lRow++, lCol, "Average GP % (Gross Profit) is calculated by using sales items only and the cost price recorded on such sales items to calculate the GP % ");
                            mExcelView.setCellValue(lRow++, lCol, "Stock control products not accounted for are sold via the reservation system or conference management system and not via the POS system." +
                                                "This resulted in those sales NOT deducted from stock");
                            mExcelView.setCellValue(lRow++, lCol, "Note: Smaller units that are issued will show under the master units issued column");

                            lRow++;

                            // Column headings: each call sets width, font size and alignment for
                            // the whole column before writing its heading, and lCol moves on once
                            // per heading. Optional columns appear only for their detail flags, in
                            // the order the data loop writes them.
                            mExcelView.setRowFontBold(lRow);
                            mExcelView.setColWidth(lCol, 17);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Product");
                            mExcelView.setColWidth(lCol, 14);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Sales Category");
                            mExcelView.setColWidth(lCol, 14);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Measurement Type");

                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Opening Stock");

                            if (lIncludePurchaseDetails)
                            {
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Purchases");
                            }

                            if (lIncludeSalesDetails)
                            {
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Sales");
                            }
                            if (lIncludeIssuedStockDetails)
                            {
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Issued");
                            }
                            if (lIncludeTransferedStockDetails)
                            {
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Transfered To");
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Storage Area");
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Received From");
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Storage Area");
                            }
                            if (lIncludeStockLoss)
                            {
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Stock Loss");
                            }

                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Closing Stock");

                            // The three variance columns depend on transfer or issued details, not
                            // on a variance option of their own; the data loop tests the same
                            // pair.
                            if ((lIncludeTransferedStockDetails || lIncludeIssuedStockDetails))
                            {
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Variance Recorded");
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setCellValue(lRow, lCol++, "Variance Reason");
                                mExcelView.setColWidth(lCol, 18);
                                mExcelView.setColFontSize(lCol, 8);
                                mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                                mExcelView.setColFormat(lCol, mExcelView.getCurrencyFormat());
                                mExcelView.setCellValue(lRow, lCol++, "Variance Cost Per Unit");
                            }

                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Adjusted/Actual Closing Stock");

                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setColFormat(lCol, mExcelView.getCurrencyFormat());
                            mExcelView.setCellValue(lRow, lCol++, "Average Cost (Excl.)");
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setColFormat(lCol, mExcelView.getCurrencyFormat());
                            mExcelView.setCellValue(lRow, lCol++, "Average Selling Price (Incl.)");
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Average GP %");
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setColFormat(lCol, mExcelView.getCurrencyFormat());
                            // lRow++ here moves past the heading row, and the next line adds one
                            // blank row before the data.
                            mExcelView.setCellValue(lRow++, lCol, "Total Value (Excl.)");

                            lRow++;
                            #endregion

                            // Storage-area data for the last close of the range, filtered by the
                            // chosen storage area and product; '< ALL >' and a missing selection
                            // both pass -1.
                            List<StockCloseDetailsStockCloseByStorageAreaStruct> lList = SdlDB.DBServer.GetStockCloseReportData(mStockCloseDetails.LastStockCloseID, getSelectedComboBoxItem(0), getSelectedComboBoxItem(3));

                            for (var Ix = 0; Ix < lList.Count; Ix++)
                            {
                                var lData = lList[Ix];
                                // Unless non-movement products are wanted, a row with no positive
                                // sales, purchases, issues, transfers in or out, variance or stock
                                // loss is skipped, except where it is paired with a unit that has
                                // movement.
                                if (!checkBoxDisplayNonMovement.Checked)
                                {
                                    if (lData.Sales <= 0 && lData.PurchasedUnits <= 0 && lData.IssuedStock <= 0 && lData.UnitsTransferedToStorageArea <= 0 && lData.UnitsRecievedFromStorageArea <= 0 && lData.Variance <= 0 && lData.StockLoss <= 0)
                                    {
                                        // Smaller unit without movement: only the row right after
                                        // it is checked. If that row is not its master (ProductID
                                        // equal to SmallUnitProductID) or the master has no
                                        // movement, the row is skipped; a smaller unit in the last
                                        // row is kept.
                                        if (lData.SmallUnitProductID > 0)
                                        {
                                            //Small Unit but with no movement
                                            //Check if the Big unit has movement
                                            if (Ix + 1 < lList.Count)
                                            {
                                                var MasterProductEntry = lList[Ix + 1];
                                                if (MasterProductEntry.ProductID != lData.SmallUnitProductID)
                                                    continue;
                                                if (MasterProductEntry.Sales <= 0 && MasterProductEntry.PurchasedUnits <= 0 && MasterProductEntry.IssuedStock <= 0 && MasterProductEntry.UnitsTransferedToStorageArea <= 0 && MasterProductEntry.UnitsRecievedFromStorageArea <= 0 && MasterProductEntry.Variance <= 0 && MasterProductEntry.StockLoss <= 0)
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //Big Unit but with no movement
                                            //Check if the Small unit has movement
                                            if (lData.MaterProductID <= 0)
                                                continue;
                                            // Reached only with a positive MaterProductID. Only
                                            // the row right before is checked, and this row is
                                            // kept only if that row is its smaller unit (ProductID
                                            // equal to MaterProductID) with movement; at index 0
                                            // the row is kept.
                                            if (Ix - 1 >= 0)
                                            {
                                                var SmallUnitEntry = lList[Ix - 1];
                                                if (SmallUnitEntry.ProductID != lData.MaterProductID ||
                                                    (SmallUnitEntry.Sales <= 0 && SmallUnitEntry.PurchasedUnits <= 0 && SmallUnitEntry.IssuedStock <= 0 && SmallUnitEntry.UnitsTransferedToStorageArea <= 0 && SmallUnitEntry.UnitsRecievedFromStorageArea <= 0 && SmallUnitEntry.Variance <= 0 && SmallUnitEntry.StockLoss <= 0))
                                                {
                                                    //There is no movement for small item
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }

                                #region Heading
                                lCol = 1;
                                // Starts the section for products with sales whose stock was not
                                // updated. It fires on the first such row that is not a smaller
                                // unit, closes the open group, writes a red bold heading and
                                // clears both category names so the next storage-area heading is
                                // written afresh.
                                if (!lNonStockHeading && !lData.IsSmallerUnit && lData.Sales > 0 && !lData.StockUpdated)
                                {
                                    //Inactive Products - Groups
                                    mExcelView.group(lHeadingRow, lRow - 1);

                                    lNonStockHeading = true;
                                    lRow++;
                                    mExcelView.setCellValue(lRow, lCol, "Stock control products not accounted for (sold via reservations or conference system)");
                                    mExcelView.setRowFontColor(lRow, Color.Red);
                                    mExcelView.setRowFontBold(lRow);
                                    lRow++;
                                    lRow++;

                                    lExcelCatName = lCatName = string.Empty;
                                }
                                else if (!lNonSaleHeading && lData.Sales <= 0 && !lData.IsSmallerUnit && !lData.StockUpdated)
                                {
                                    //Non Sale Items - Groups
                                    mExcelView.group(lHeadingRow, lRow - 1);

                                    // Same pattern for the first row that is not a smaller unit
                                    // and has neither sales nor a stock update, with its own red
                                    // heading.
                                    lNonSaleHeading = true;
                                    lRow++;
                                    mExcelView.setCellValue(lRow, lCol, "Un-Sold Stock control products");
                                    mExcelView.setRowFontColor(lRow, Color.Red);
                                    mExcelView.setRowFontBold(lRow);
                                    lRow++;
                                    lRow++;

                                    lExcelCatName = lCatName = string.Empty;
                                }

                                // An empty lCatName means the first row or a new section: the
                                // storage-area name is written as a bold heading and the next
                                // group starts on the following row.
                                if (string.IsNullOrEmpty(lCatName))
                                {
                                    lCatName = SdlCache.GetStorageAreaName(lData.StorageAreaID);
                                    mExcelView.setCellValue(lRow, lCol, lCatName);
                                    mExcelView.setRowFontBold(lRow);
                                    lRow++;
                                    lExcelCatName = lCatName;
                                    lHeadingRow = lRow;
                                }
                                else
                                {
                                    // Recomputed for each row so the comparison below sees the
                                    // current row's storage area.
                                    lCatName = SdlCache.GetStorageAreaName(lData.StorageAreaID);
                                }

                                //do grouping
                                if (!lCatName.Equals(lExcelCatName))
                                {
                                    // A change of storage area closes the group of the previous
                                    // area, leaves a blank row and starts a new heading and group.
                                    // Rows of one area share a group only when the data list
                                    // returns them one after another.
                                    mExcelView.group(lHeadingRow, lRow - 1);

                                    lRow++;
                                    mExcelView.setCellValue(lRow, lCol, lCatName);
                                    mExcelView.setRowFontBold(lRow);
                                    lRow++;
                                    lExcelCatName = lCatName;
                                    lHeadingRow = lRow;
                                }
                                #endregion

                                #region Data
                                // Product details come from SdlCache, looked up by the row's
                                // product ID.
                                lProduct = SdlCache.GetProduct(SdlDB.SQLGetId(lData.ProductID));
                                lMeasurementType = "";
                                // The suffix is ' x ' plus the measurement string; with
                                // MeasurementTypeID 0 it stays empty and the measurement column
                                // shows 'Unit'.
                                if (lProduct.MeasurementTypeID != 0)
                                    lMeasurementType = " x " + SdlCache.GetProductMeasurementString(lProduct);

                                // Recipes, and products that are neither stock items nor small
                                // products, show 'n/a' in the opening, closing and adjusted stock
                                // columns.
                                bool lIsRecipeOrNonStocked = lProduct.IsRecipe || (!lProduct.IsStockItem && !lProduct.IsSmallProduct);

                                // Recipes get '(R)' after the name and small products a '---'
                                // prefix, so smaller units stand out in the list.
                                mExcelView.setCellValue(lRow, lCol++, lProduct.IsRecipe ? (lProduct.Name + "(R)") : lProduct.IsSmallProduct ? "---" + lProduct.Name : lProduct.Name);
                                mExcelView.setCellValue(lRow, lCol++, SdlCache.GetProductTypeNameFromProductTypeID(lProduct.ProductTypeID));
                                mExcelView.setCellValue(lRow, lCol++, string.IsNullOrEmpty(lMeasurementType) ? "Unit" : lMeasurementType.Replace(" x ", ""));


                                // Converts the stored opening quantity to display units. Non-bulk
                                // products divide by SalesQuantity, using 1 when it is 0 or less;
                                // bulk products divide by 1000 for measurement type 1 and by
                                // 1000000 for type 2. A small product with a master uses the
                                // master's settings: 48 with a master SalesQuantity of 24 gives 2.
                                lClosingBalance = SdlDB.SQLGetDecimal(lData.OpeningStock);
                                if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                {
                                    lMasterProduct = SdlCache.GetProduct(lProduct.MasterProductID);
                                    if (!lMasterProduct.IsBulkProduct)
                                        lClosingBalance = lClosingBalance / (lMasterProduct.SalesQuantity > 0 ? lMasterProduct.SalesQuantity : 1);
                                    else if (lMasterProduct.MeasurementTypeID == 1)  //Kg
                                        lClosingBalance = lClosingBalance / 1000;
                                    else if (lMasterProduct.MeasurementTypeID == 2) //Ltr
                                        lClosingBalance = lClosingBalance / 1000000;
                                }
                                else
                                {
                                    if (!lProduct.IsBulkProduct)
                                        lClosingBalance = lClosingBalance / (lProduct.SalesQuantity > 0 ? lProduct.SalesQuantity : 1);
                                    else if (lProduct.MeasurementTypeID == 1)  //Kg
                                        lClosingBalance = lClosingBalance / 1000;
                                    else if (lProduct.MeasurementTypeID == 2) //Ltr
                                        lClosingBalance = lClosingBalance / 1000000;
                                }
                                // The ref outputs are reset so each doStockProductFractionUnits
                                // call starts from 0 and null, not from the previous column's
                                // result.
                                lMasterProductClosingBalance = 0;
                                lFractionProduct = null;
                                if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                    SdlCache.doStockProductFractionUnits(lMasterProduct, ref lClosingBalance, ref lMasterProductClosingBalance, ref lFractionProduct);
                                else
                                    SdlCache.doStockProductFractionUnits(lProduct, ref lClosingBalance, ref lMasterProductClosingBalance, ref lFractionProduct);
                                // For a small product the value written is the master balance
                                // returned through the ref parameter, not the converted balance.
                                if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                    lClosingBalance = lMasterProductClosingBalance;
                                // Products without a measurement type show whole units;
                                // Convert.ToInt32 rounds to the nearest integer with halves going
                                // to the even number, so 2.5 shows as 2 and 3.5 as 4.
                                if (lProduct.MeasurementTypeID == 0)
                                    lClosingBalance = Convert.ToInt32(lClosingBalance);
                                // '0.####' keeps up to four decimals and drops trailing zeros, so
                                // 2.5000 prints as '2.5'.
                                mExcelView.setCellValue(lRow, lCol++, lIsRecipeOrNonStocked ? "n/a" : (lClosingBalance.ToString("0.####") + lMeasurementType));

                                if (lIncludePurchaseDetails)
                                {
                                    // Purchases go to doStockProductFractionUnits without the
                                    // SalesQuantity or bulk division used for opening stock, with
                                    // the same small-product handling.
                                    lValue = lData.PurchasedUnits;
                                    lMasterProductClosingBalance = 0;
                                    lFractionProduct = null;
                                    if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                        SdlCache.doStockProductFractionUnits(lMasterProduct, ref lValue, ref lMasterProductClosingBalance, ref lFractionProduct);
                                    else
                                        SdlCache.doStockProductFractionUnits(lProduct, ref lValue, ref lMasterProductClosingBalance, ref lFractionProduct);
                                    if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                        lValue = lMasterProductClosingBalance;
                                    if (lProduct.MeasurementTypeID == 0)
                                        lValue = Convert.ToInt32(lValue);
                                    // Only recipes show 'n/a' here, and a zero value is written
                                    // without the measurement suffix.
                                    mExcelView.setCellValue(lRow, lCol++, lProduct.IsRecipe ? "n/a" : (lValue.ToString("0.####") + (lValue != 0 ? lMeasurementType : "")));
                                }

                                //Sales Qty/UnitPrice
                                lValue = lData.Sales;

                                // The sales quantity is converted only when it reaches the
                                // product's SalesQuantity and the product is not bulk; otherwise
                                // the raw value is shown. It is computed even when the Sales
                                // column is off.
                                lMasterProductClosingBalance = 0;
                                lFractionProduct = null;

                                if (lValue >= lProduct.SalesQuantity && !lProduct.IsBulkProduct)
                                    SdlCache.doStockProductFractionUnits(lProduct, ref lValue, ref lMasterProductClosingBalance, ref lFractionProduct);

                                if (lIncludeSalesDetails)
                                {
                                    mExcelView.setCellValue(lRow, lCol++, (lValue.ToString("0.####") + (lValue != 0 ? lMeasurementType : "")));
                                }


                                //Issued
                                lClosingBalance = lData.IssuedStock;
                                // Keeps the fractional part of the issued quantity, such as 0.25
                                // of 5.25, to add back after the conversion below.
                                decimal lCt = lClosingBalance - Math.Truncate(lClosingBalance);
                                // Bulk products divide by 1000 or 1000000 as above; a small
                                // product whose master is bulk divides by its own SalesQuantity,
                                // which must be positive to reach that branch.
                                if (lProduct.IsBulkProduct)
                                {
                                    if (lProduct.MeasurementTypeID == 1)  //Kg
                                        lClosingBalance = lClosingBalance / 1000;
                                    else if (lProduct.MeasurementTypeID == 2) //Ltr
                                        lClosingBalance = lClosingBalance / 1000000;
                                }
                                else if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0 && lProduct.SalesQuantity > 0)
                                {
                                    var lMasterProd = SdlCache.GetProduct(lProduct.MasterProductID);
                                    if (lMasterProd.IsBulkProduct)
                                    {
                                        lClosingBalance = lClosingBalance / lProduct.SalesQuantity;
                                    }
                                }
                                lMasterProductClosingBalance = 0;
                                lFractionProduct = null;
                                SdlCache.doStockProductFractionUnits(lProduct, ref lClosingBalance, ref lMasterProductClosingBalance, ref lFractionProduct);
                                // Adds back the kept fraction, so a 5.25 issue keeps its 0.25 part
                                // in the shown value.
                                lClosingBalance += lCt;

                                // The issued figure is always computed but written only when its
                                // column exists, so lCol stays in step with the headings.
                                if (lIncludeIssuedStockDetails)
                                {
                                    mExcelView.setCellValue(lRow, lCol++, (lClosingBalance.ToString("0.####") + (lClosingBalance != 0 ? lMeasurementType : "")));
                                }

                                if (lIncludeTransferedStockDetails)
                                {
                                    // Transfers are divided by SalesQuantity only for measurement
                                    // types 1 and 2 with a positive SalesQuantity; other products
                                    // show the raw count.
                                    lClosingBalance = lData.UnitsTransferedToStorageArea;
                                    if (lProduct.SalesQuantity > 0)
                                    {
                                        if (lProduct.MeasurementTypeID == 1 || lProduct.MeasurementTypeID == 2)
                                        {
                                            lClosingBalance = lClosingBalance / lProduct.SalesQuantity;
                                        }
                                    }
                                    mExcelView.setCellValue(lRow, lCol++, (lClosingBalance.ToString("0.####") + (lClosingBalance != 0 ? lMeasurementType : "")));

                                    // The ID list is expected to end in one separator character,
                                    // which is dropped before splitting on commas; each ID becomes
                                    // a storage-area name and the names are joined with ', '. For
                                    // '3,7,' areas 3 and 7 are looked up. A blank list writes an
                                    // empty cell.
                                    lIDs = lData.TransferedToStorageAreaIDs.Trim();
                                    if (!string.IsNullOrEmpty(lIDs))
                                    {
                                        lIDs = lIDs.Substring(0, lIDs.Length - 1);
                                        string[] lNames = lIDs.Split(new char[] { ',' });
                                        lIDs = "";
                                        // A separator goes before every name except the first.
                                        for (var lNameIx = 0; lNameIx < lNames.Length; lNameIx++)
                                            lIDs = lIDs + ((lNames.Length > 0 && lNameIx > 0) ? ", " : "")
                                                + SdlCache.GetStorageArea(Convert.ToInt32(lNames[lNameIx])).Name;
                                    }
                                    mExcelView.setCellValue(lRow, lCol++, lIDs);


                                    // Same conversion and name lookup for stock received from
                                    // other storage areas.
                                    lClosingBalance = lData.UnitsRecievedFromStorageArea;
                                    if (lProduct.SalesQuantity > 0)
                                    {
                                        if (lProduct.MeasurementTypeID == 1 || lProduct.MeasurementTypeID == 2)
                                        {
                                            lClosingBalance = lClosingBalance / lProduct.SalesQuantity;
                                        }
                                    }
                                    mExcelView.setCellValue(lRow, lCol++, (lClosingBalance.ToString("0.####") + (lClosingBalance != 0 ? lMeasurementType : "")));

                                    lIDs = lData.RecievedFromStorageAreaIDs.Trim();
                                    if (!string.IsNullOrEmpty(lIDs))
                                    {
                                        lIDs = lIDs.Substring(0, lIDs.Length - 1);
                                        string[] lNames = lIDs.Split(new char[] { ',' });
                                        lIDs = "";
                                        for (var lNameIx = 0; lNameIx < lNames.Length; lNameIx++)
                                            lIDs = lIDs + ((lNames.Length > 0 && lNameIx > 0) ? ", " : "")
                                                + SdlCache.GetStorageArea(Convert.ToInt32(lNames[lNameIx])).Name;
                                    }
                                    mExcelView.setCellValue(lRow, lCol++, lIDs);
                                }

                                // Stock loss is converted with the product's own settings even for
                                // small products, unlike opening and closing stock.
                                if (lIncludeStockLoss)
                                {
                                    //Stock Loss Qty/UnitPrice
                                    lValue = lData.StockLoss;

                                    lMasterProductClosingBalance = 0;
                                    lFractionProduct = null;
                                    SdlCache.doStockProductFractionUnits(lProduct, ref lValue, ref lMasterProductClosingBalance, ref lFractionProduct);

                                    mExcelView.setCellValue(lRow, lCol++, (lValue.ToString("0.####") + (lValue != 0 ? lMeasurementType : "")));
                                }

                                // lClosingBalanceAdjusted keeps the converted closing stock and
                                // lIssuedUnits the converted variance; together they feed the
                                // closing, variance, adjusted and total value cells.
                                decimal lClosingBalanceAdjusted = 0, lIssuedUnits = 0;

                                //Closing Stock
                                lClosingBalance = lData.ClosingStock;

                                // Closing stock goes through the same division and fraction
                                // conversion as opening stock, including the use of the master for
                                // small units and the whole-unit rounding.
                                if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                {
                                    if (!lMasterProduct.IsBulkProduct)
                                        lClosingBalance = lClosingBalance / (lMasterProduct.SalesQuantity > 0 ? lMasterProduct.SalesQuantity : 1);
                                    else if (lMasterProduct.MeasurementTypeID == 1)  //Kg
                                        lClosingBalance = lClosingBalance / 1000;
                                    else if (lMasterProduct.MeasurementTypeID == 2) //Ltr
                                        lClosingBalance = lClosingBalance / 1000000;
                                }
                                else
                                {
                                    if (!lProduct.IsBulkProduct)
                                        lClosingBalance = lClosingBalance / (lProduct.SalesQuantity > 0 ? lProduct.SalesQuantity : 1);
                                    else if (lProduct.MeasurementTypeID == 1)  //Kg
                                        lClosingBalance = lClosingBalance / 1000;
                                    else if (lProduct.MeasurementTypeID == 2) //Ltr
                                        lClosingBalance = lClosingBalance / 1000000;
                                }
                                lMasterProductClosingBalance = 0;
                                lFractionProduct = null;
                                if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                    SdlCache.doStockProductFractionUnits(lMasterProduct, ref lClosingBalance, ref lMasterProductClosingBalance, ref lFractionProduct);
                                else
                                    SdlCache.doStockProductFractionUnits(lProduct, ref lClosingBalance, ref lMasterProductClosingBalance, ref lFractionProduct);
                                if (lProduct.IsSmallProduct && lProduct.MasterProductID > 0)
                                    lClosingBalance = lMasterProductClosingBalance;
                                if (lProduct.MeasurementTypeID == 0)
                                    lClosingBalance = Convert.ToInt32(lClosingBalance);
                                lClosingBalanceAdjusted = lClosingBalance;

                                //variance
                                lClosingBalance = lData.Variance;
                                // The variance is converted with the master for small products,
                                // then divided by the product's SalesQuantity (1 when 0 or less)
                                // and, for bulk products, by 1000 or 1000000.
                                lMasterProductClosingBalance = 0;
                                lFractionProduct = null;
                                SdlCache.doStockProductFractionUnits(lProduct.IsSmallProduct && lProduct.MasterProductID > 0 ? lMasterProduct : lProduct, ref lClosingBalance, ref lMasterProductClosingBalance, ref lFractionProduct);
                                lClosingBalance = lClosingBalance / (lProduct.SalesQuantity > 0 ? lProduct.SalesQuantity : 1);
                                if (lProduct.IsBulkProduct)
                                {
                                    if (lProduct.MeasurementTypeID == 1)  //Kg
                                        lClosingBalance = lClosingBalance / 1000;
                                    else if (lProduct.MeasurementTypeID == 2) //Ltr
                                        lClosingBalance = lClosingBalance / 1000000;
                                }
                                lIssuedUnits = lClosingBalance;
                                // With no variance of their own, small products show a closing
                                // stock equal to their adjusted stock and 0 in the variance
                                // column.
                                if (lProduct.IsSmallProduct)
                                    lIssuedUnits = 0; // Point at main unit

                                // Closing stock is the adjusted closing stock minus the variance:
                                // an adjusted 10 with a variance of 2 shows 8 here and 10 in the
                                // adjusted column.
                                mExcelView.setCellValue(lRow, lCol++, lIsRecipeOrNonStocked ? "n/a" : ((lClosingBalanceAdjusted - lIssuedUnits).ToString("0.####") + lMeasurementType));

                                // Same condition as the variance headings, so these three cells
                                // exist exactly when their columns do.
                                if (lIncludeTransferedStockDetails || lIncludeIssuedStockDetails)
                                {
                                    mExcelView.setCellValue(lRow, lCol++, (lIssuedUnits.ToString("0.####") + (lIssuedUnits != 0 ? lMeasurementType : "")));
                                    mExcelView.setCellValue(lRow, lCol++, lData.VarianceReason);
                                    mExcelView.setCellValue(lRow, lCol++, lData.VarianceCostPerUnitAvg.ToString("0.00"));
                                }

                                // The adjusted figure is the converted closing stock from the data
                                // row.
                                mExcelView.setCellValue(lRow, lCol++, lIsRecipeOrNonStocked ? "n/a" : (lClosingBalanceAdjusted.ToString("0.####") + lMeasurementType));

                                //Cost Price
                                decimal lCostPriceIncOut = lData.CostPrice;
                                // Clamps a negative SalesQuantity on lProduct to 0; the remaining
                                // cells of this row do not read it.
                                lProduct.SalesQuantity = lProduct.SalesQuantity > 0 ? lProduct.SalesQuantity : 0;

                                mExcelView.setCellValue(lRow, lCol++, lCostPriceIncOut.ToString("0.00"));
                                // Smaller units without a positive average selling price show
                                // 'n/a'.
                                mExcelView.setCellValue(lRow, lCol++, lData.IsSmallerUnit && lData.AverageSellingPrice <= 0 ? "n/a" : lData.AverageSellingPrice.ToString("0.00"));

                                // The GP percentage comes from
                                // SdlCache.CalculateAmountsFromPriceIncl, given the average
                                // selling price, the cost price, the tax percentage of the product
                                // type and whether the product is taxable.
                                lCalculationType = SdlCache.CalculateAmountsFromPriceIncl(lData.AverageSellingPrice, lCostPriceIncOut, getTaxPercent(lProduct.ProductTypeID), lProduct.IsTaxable);
                                mExcelView.setCellValue(lRow, lCol++, lCalculationType.mGpPercentage.ToString("0.00") + "%");

                                //Total Cost.. closing cost
                                mExcelView.setCellValue(lRow++, lCol, (lCostPriceIncOut * lClosingBalanceAdjusted).ToString("0.00"));
                                #endregion
                            }
                            // Closes the group of the last storage area before showing the
                            // workbook; lRow already points past the last data row.
                            mExcelView.group(lHeadingRow, lRow - 1);
                            mExcelView.showExcel();
                        }
                        break;

                    // Lists sales in the close range whose stock was never deducted, one row per
                    // folio, account, product and category.
                    case reportType.UnProcessedSales:
                        {                            
                            string lsql;
                            #region Local Variables                                             
                            int lRow, lCol;

                            // Parameters carry the two dates; all other values are built into the
                            // SQL text.
                            List<DBParam> lParamList = new List<DBParam>();
                            DBParam lParam;
                            #endregion

                            #region General Heading
                            mExcelView = new ShMSOffice.ClosedXML("Sales & Stock Analysis - Unprocessed Sales");

                            lRow = mExcelView.setHeader("Sales & Stock Analysis - Unprocessed Sales");
                            lRow--;
                            lCol = 1;

                            // Uses the last close only; after the swap in buttonGenerate_Click
                            // this is the chosen close.
                            mExcelView.setCellValue(lRow, lCol, "Stock Close: " + mStockCloseDetails.LastStockCloseID.ToString());
                            mExcelView.setRowFontBold(lRow);

                            lRow++;
                            lRow++;

                            mExcelView.setCellValue(lRow++, lCol, "This report gives a list of all sales where the product being sold is stock controlled but the sale was not deducted from stock on hand" +
                                                                " (e.g. products sold from the reservation or conference systems)");

                            lRow++;

                            mExcelView.setCellValue(lRow, lCol, "Unprocessed Sales : ");
                            mExcelView.setRowFontBold(lRow);

                            lRow++;
                            lRow++;

                            mExcelView.setRowFontBold(lRow);
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Folio No.");
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Account No.");
                            mExcelView.setColWidth(lCol, 17);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Product");
                            mExcelView.setColWidth(lCol, 17);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Description");
                            mExcelView.setColWidth(lCol, 17);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Sales Category");
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setColFormat(lCol, mExcelView.getCurrencyFormat());
                            mExcelView.setCellValue(lRow, lCol++, "Avg. Unit Amount");
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(lRow, lCol++, "Quantity");
                            mExcelView.setColWidth(lCol, 18);
                            mExcelView.setColFontSize(lCol, 8);
                            mExcelView.setColAlignment(lCol, HorizontalAlignment.Left);
                            mExcelView.setColFormat(lCol, mExcelView.getCurrencyFormat());
                            mExcelView.setCellValue(lRow, lCol++, "Total Amount");

                            lRow++;
                            #endregion

                            // Totals transactions that are not stock updated, have a product,
                            // belong to a non-minibar category, were created after @StartDate up
                            // to and including @EndDate, are not cancelled, have a product type of
                            // the eSerItem kind, and whose product is a small product, a recipe or
                            // a stock item. The category falls back to 'Reservations/Conference'
                            // when no product type has the transaction's CategoryID. Columns 5 to
                            // 7 hold the average unit price, total quantity and total amount of
                            // each group.
                            lsql = @"SELECT T.ReservationID,T.AccountID,P.Name,P.Description,ISNULL((SELECT SdlProductTypes.Name FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeID=T.CategoryID), 'Reservations/Conference') AS Category,AVG(T.UnitPrice) AS AvgUnitAmount,SUM(T.Quantity) AS Quantity,SUM(T.Amount)"
                                        + " FROM SdTransactions T LEFT JOIN SdlProducts P ON T.ProductID = P.ProductID"
                                        + " WHERE T.StockUpdated=" + SdlDB.SQLBoolean(false)
                                        + " AND T.ProductID IS NOT NULL AND (SELECT SdlProductTypes.IsMiniBar FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeID=T.CategoryID)=" + SdlDB.SQLBoolean(false)
                                        + " AND T.DateCreated > @StartDate AND T.DateCreated <= @EndDate"
                                        + " AND T.Cancel_TransactionID IS NULL AND P.ProductTypeID IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + ((Int32)SdlCache.ProductTypeType.eSerItem).ToString() + ")"
                                        + " AND CAST((CASE WHEN P.IsSmallProduct=" + SdlDB.SQLBoolean(true) + " THEN " + SdlDB.SQLBoolean(true) + " ELSE CASE WHEN P.IsRecipe=" + SdlDB.SQLBoolean(true) + " THEN " + SdlDB.SQLBoolean(true) + " ELSE P.StockItem END END) AS INT)=" + SdlDB.SQLBoolean(true)
                                        + " GROUP BY T.ReservationID,T.AccountID,P.Name,P.Description,T.CategoryID ORDER BY T.ReservationID,T.AccountID,Category,P.Name";

                            lParam = new DBParam();
                            lParam.Name = "@StartDate";
                            lParam.DBType = System.Data.SqlDbType.DateTime;
                            // FirstStockCloseDate is DateTime.MinValue only after the constructor
                            // that takes a date; then the latest close date is the start. The
                            // SqlDateTime.MinValue set by buttonGenerate_Click is a different
                            // value and passes through unchanged.
                            lParam.Value = mStockCloseDetails.FirstStockCloseDate != DateTime.MinValue? mStockCloseDetails.FirstStockCloseDate : getPreviousCloseDate(); 
                            lParamList.Add(lParam);
                            lParam = new DBParam();
                            lParam.Name = "@EndDate";
                            lParam.DBType = System.Data.SqlDbType.DateTime;
                            // The end date is inclusive, matching the <= in the query.
                            lParam.Value = mStockCloseDetails.LastStockCloseDate; 
                            lParamList.Add(lParam);
                            int lID;
                            // Folio and account cells stay blank for IDs of 0 or less, and an
                            // account ID is shown as its name from SdlCache.
                            foreach (DataRow lDataRow in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(lsql, lParamList)).Rows)
                            {
                                lCol = 1;
                                lID = SdlDB.SQLGetId(lDataRow.ItemArray[0]);   //Reservation ID
                                mExcelView.setCellValue(lRow, lCol++, lID > 0 ? lID.ToString() : "");
                                lID = SdlDB.SQLGetId(lDataRow.ItemArray[1]);   //Account ID
                                mExcelView.setCellValue(lRow, lCol++, lID > 0 ? SdlCache.GetAccountName(lID) : "");
                                mExcelView.setCellValue(lRow, lCol++, SdlDB.SQLGetString(lDataRow.ItemArray[2]));   //Product Name
                                mExcelView.setCellValue(lRow, lCol++, SdlDB.SQLGetString(lDataRow.ItemArray[3]));   //Product Desc
                                mExcelView.setCellValue(lRow, lCol++, SdlDB.SQLGetString(lDataRow.ItemArray[4]));   //Product Category
                                mExcelView.setCellValue(lRow, lCol++, SdlDB.SQLGetDecimal(lDataRow.ItemArray[5]));  //Average Unit Amount
                                mExcelView.setCellValue(lRow, lCol++, SdlDB.SQLGetDecimal(lDataRow.ItemArray[6]));  //Quantity
                                mExcelView.setCellValue(lRow, lCol++, SdlDB.SQLGetDecimal(lDataRow.ItemArray[7]));  //Amount

                                lRow++;
                            }
                            mExcelView.showExcel();
                        }
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the most recent close date in SdClosingStockList, whatever range is selected, or
        /// SqlDateTime.MinValue when the table is empty.
        /// </summary>
        private DateTime getPreviousCloseDate()
        {
            DateTime lCloseDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            string lsql2 = "SELECT TOP 1 CloseDate FROM SdClosingStockList ORDER BY CloseDate DESC";
            DataTable lClosingStockTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lsql2));
            if (lClosingStockTable.Rows.Count > 0)
            {
                lCloseDate = SdlDB.SQLGetDateTime(lClosingStockTable.Rows[0].ItemArray[0]);
            }

            return lCloseDate;
        }

        /// <summary>
        /// Returns the close date of one close ID; an ID with no row, such as -1, gives
        /// SqlDateTime.MinValue, which buttonGenerate_Click treats as no first date.
        /// </summary>
        private DateTime getCloseDate(int pClosingStockListID)
        {
            DateTime lCloseDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            string lsql2 = "SELECT CloseDate FROM SdClosingStockList WHERE ClosingStockListID =" + pClosingStockListID.ToString();
            DataTable lClosingStockTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lsql2));
            if (lClosingStockTable.Rows.Count > 0)
            {
                lCloseDate = SdlDB.SQLGetDateTime(lClosingStockTable.Rows[0].ItemArray[0]);
            }

            return lCloseDate;
        }

        /// <summary>
        /// Returns the percentage of the last tax row linked to the product type, or 0 when there
        /// is no row or the value is empty, so only one percentage is kept when several taxes are
        /// linked. The text is parsed with decimal.Parse under the current culture.
        /// </summary>
        private decimal getTaxPercent(int productTypeID)
        {
            decimal lVal = 0;
            string lsql;
            
            lsql = "SELECT Percentage FROM SdlTaxes sdt INNER JOIN SxProductTypeTax sxt ON sdt.TaxID = sxt.TaxID WHERE sxt.ProductTypeID = " + productTypeID.ToString();
            foreach (DataRow lDataRow in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lsql)).Rows)
            {
                lVal = (lDataRow[0].ToString().Length > 0 ? decimal.Parse(lDataRow[0].ToString()) : 0);
            }

            return lVal;
        }

        /// <summary>
        /// Rebuilds the product list for the storage-area report when the exclude-non-stock option
        /// changes, with a wait cursor shown meanwhile.
        /// </summary>
        private void checkBoxExcludeNonStock_CheckedChanged(object sender, EventArgs e)
        {
            if (mReportType == reportType.StorageArea)
            {
                this.Cursor = Cursors.WaitCursor;
                loadProducts();
                this.Cursor = Cursors.Default;
            }
        }

        private void SalesStockAnalysis_Load(object sender, EventArgs e)
        {
            if (mReportType != reportType.UnProcessedSales && mReportType != reportType.StorageArea)
            {
                // An empty first list means there is no stock close to report on, so an error is
                // shown and the form closes.
                if (comboBoxFromStockClose.Items == null || comboBoxFromStockClose.Items.Count == 0)
                {
                    MessageBox.Show(this,
                               "Cannot generate 'Sales and Stock Analysis' reports without day ends with a closing stock.",
                               "Lordalia",                               
                               MessageBoxButtons.OK, 
                               MessageBoxIcon.Error);
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Disposes the designer container when managed resources are released, then lets the base
        /// form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates and places the controls, wires the Generate, Close,
        /// exclude-non-stock and Load handlers, and sets the size limits the heights in
        /// setDesignView must stay within. The stock-close group starts hidden until setDesignView
        /// shows it.
        /// </summary>
        private void InitializeComponent()
        {
            this.ReportNameGroupBox = new System.Windows.Forms.GroupBox();
            this.ReportNameLabel = new System.Windows.Forms.Label();
            this.groupBoxStorageAreas = new System.Windows.Forms.GroupBox();
            this.StorageAreasComboBox = new System.Windows.Forms.ComboBox();
            this.buttonGenerate = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.groupBoxStockCloseRange = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxToStockClose = new System.Windows.Forms.ComboBox();
            this.comboBoxFromStockClose = new System.Windows.Forms.ComboBox();
            this.checkBoxExcludeNonStock = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludePurchaseDetails = new System.Windows.Forms.CheckBox();
            this.groupBoxIncludeDetails = new System.Windows.Forms.GroupBox();
            this.checkBoxIncludeStockLoss = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeIssuedStockDetails = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeSalesDetails = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeTransferedStockDetails = new System.Windows.Forms.CheckBox();
            this.checkBoxGroupBySubCategory = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayNonMovement = new System.Windows.Forms.CheckBox();
            this.groupBoxProducts = new System.Windows.Forms.GroupBox();
            this.ProductsComboBox = new System.Windows.Forms.ComboBox();
            this.ReportNameGroupBox.SuspendLayout();
            this.groupBoxStorageAreas.SuspendLayout();
            this.groupBoxStockCloseRange.SuspendLayout();
            this.groupBoxIncludeDetails.SuspendLayout();
            this.groupBoxProducts.SuspendLayout();
            this.SuspendLayout();
            // 
            // ReportNameGroupBox
            // 
            this.ReportNameGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ReportNameGroupBox.Controls.Add(this.ReportNameLabel);
            this.ReportNameGroupBox.Location = new System.Drawing.Point(12, 12);
            this.ReportNameGroupBox.Name = "ReportNameGroupBox";
            this.ReportNameGroupBox.Size = new System.Drawing.Size(351, 60);
            this.ReportNameGroupBox.TabIndex = 36;
            this.ReportNameGroupBox.TabStop = false;
            // 
            // ReportNameLabel
            // 
            this.ReportNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ReportNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.ReportNameLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ReportNameLabel.Location = new System.Drawing.Point(5, 15);
            this.ReportNameLabel.Name = "ReportNameLabel";
            this.ReportNameLabel.Size = new System.Drawing.Size(340, 40);
            this.ReportNameLabel.TabIndex = 21;
            this.ReportNameLabel.Text = "Report Name";
            this.ReportNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBoxStorageAreas
            // 
            this.groupBoxStorageAreas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxStorageAreas.Controls.Add(this.StorageAreasComboBox);
            this.groupBoxStorageAreas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxStorageAreas.Location = new System.Drawing.Point(12, 176);
            this.groupBoxStorageAreas.Name = "groupBoxStorageAreas";
            this.groupBoxStorageAreas.Size = new System.Drawing.Size(351, 53);
            this.groupBoxStorageAreas.TabIndex = 45;
            this.groupBoxStorageAreas.TabStop = false;
            this.groupBoxStorageAreas.Text = "Group Box";
            // 
            // StorageAreasComboBox
            // 
            this.StorageAreasComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.StorageAreasComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StorageAreasComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StorageAreasComboBox.FormattingEnabled = true;
            this.StorageAreasComboBox.Location = new System.Drawing.Point(81, 19);
            this.StorageAreasComboBox.Name = "StorageAreasComboBox";
            this.StorageAreasComboBox.Size = new System.Drawing.Size(188, 21);
            this.StorageAreasComboBox.TabIndex = 47;
            // 
            // buttonGenerate
            // 
            this.buttonGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonGenerate.Location = new System.Drawing.Point(12, 418);
            this.buttonGenerate.Name = "buttonGenerate";
            this.buttonGenerate.Size = new System.Drawing.Size(75, 25);
            this.buttonGenerate.TabIndex = 46;
            this.buttonGenerate.Text = "Generate";
            this.buttonGenerate.UseVisualStyleBackColor = true;
            this.buttonGenerate.Click += new System.EventHandler(this.buttonGenerate_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.CloseButton.Location = new System.Drawing.Point(291, 418);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(80, 25);
            this.CloseButton.TabIndex = 47;
            this.CloseButton.Text = "Close";
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // groupBoxStockCloseRange
            // 
            this.groupBoxStockCloseRange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxStockCloseRange.Controls.Add(this.label2);
            this.groupBoxStockCloseRange.Controls.Add(this.label1);
            this.groupBoxStockCloseRange.Controls.Add(this.comboBoxToStockClose);
            this.groupBoxStockCloseRange.Controls.Add(this.comboBoxFromStockClose);
            this.groupBoxStockCloseRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxStockCloseRange.Location = new System.Drawing.Point(12, 81);
            this.groupBoxStockCloseRange.Name = "groupBoxStockCloseRange";
            this.groupBoxStockCloseRange.Size = new System.Drawing.Size(351, 89);
            this.groupBoxStockCloseRange.TabIndex = 48;
            this.groupBoxStockCloseRange.TabStop = false;
            this.groupBoxStockCloseRange.Text = "Stock Closes";
            this.groupBoxStockCloseRange.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(102, 13);
            this.label2.TabIndex = 50;
            this.label2.Text = "To Stock Close :";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 13);
            this.label1.TabIndex = 49;
            this.label1.Text = "Stock Close :";
            // 
            // comboBoxToStockClose
            // 
            this.comboBoxToStockClose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxToStockClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxToStockClose.FormattingEnabled = true;
            this.comboBoxToStockClose.Location = new System.Drawing.Point(109, 50);
            this.comboBoxToStockClose.Name = "comboBoxToStockClose";
            this.comboBoxToStockClose.Size = new System.Drawing.Size(193, 21);
            this.comboBoxToStockClose.TabIndex = 48;
            // 
            // comboBoxFromStockClose
            // 
            this.comboBoxFromStockClose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFromStockClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxFromStockClose.FormattingEnabled = true;
            this.comboBoxFromStockClose.Location = new System.Drawing.Point(109, 23);
            this.comboBoxFromStockClose.Name = "comboBoxFromStockClose";
            this.comboBoxFromStockClose.Size = new System.Drawing.Size(193, 21);
            this.comboBoxFromStockClose.TabIndex = 47;
            // 
            // checkBoxExcludeNonStock
            // 
            this.checkBoxExcludeNonStock.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxExcludeNonStock.AutoSize = true;
            this.checkBoxExcludeNonStock.Location = new System.Drawing.Point(12, 372);
            this.checkBoxExcludeNonStock.Name = "checkBoxExcludeNonStock";
            this.checkBoxExcludeNonStock.Size = new System.Drawing.Size(163, 17);
            this.checkBoxExcludeNonStock.TabIndex = 49;
            this.checkBoxExcludeNonStock.Text = "Exclude Non-Stock Products";
            this.checkBoxExcludeNonStock.UseVisualStyleBackColor = true;
            this.checkBoxExcludeNonStock.CheckedChanged += new System.EventHandler(this.checkBoxExcludeNonStock_CheckedChanged);
            // 
            // checkBoxIncludePurchaseDetails
            // 
            this.checkBoxIncludePurchaseDetails.AutoSize = true;
            this.checkBoxIncludePurchaseDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxIncludePurchaseDetails.Location = new System.Drawing.Point(6, 19);
            this.checkBoxIncludePurchaseDetails.Name = "checkBoxIncludePurchaseDetails";
            this.checkBoxIncludePurchaseDetails.Size = new System.Drawing.Size(76, 17);
            this.checkBoxIncludePurchaseDetails.TabIndex = 50;
            this.checkBoxIncludePurchaseDetails.Text = "Purchases";
            this.checkBoxIncludePurchaseDetails.UseVisualStyleBackColor = true;
            // 
            // groupBoxIncludeDetails
            // 
            this.groupBoxIncludeDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxIncludeDetails.Controls.Add(this.checkBoxIncludeStockLoss);
            this.groupBoxIncludeDetails.Controls.Add(this.checkBoxIncludeIssuedStockDetails);
            this.groupBoxIncludeDetails.Controls.Add(this.checkBoxIncludeSalesDetails);
            this.groupBoxIncludeDetails.Controls.Add(this.checkBoxIncludePurchaseDetails);
            this.groupBoxIncludeDetails.Controls.Add(this.checkBoxIncludeTransferedStockDetails);
            this.groupBoxIncludeDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxIncludeDetails.Location = new System.Drawing.Point(12, 294);
            this.groupBoxIncludeDetails.Name = "groupBoxIncludeDetails";
            this.groupBoxIncludeDetails.Size = new System.Drawing.Size(351, 69);
            this.groupBoxIncludeDetails.TabIndex = 51;
            this.groupBoxIncludeDetails.TabStop = false;
            this.groupBoxIncludeDetails.Text = "Include Details of";
            // 
            // checkBoxIncludeStockLoss
            // 
            this.checkBoxIncludeStockLoss.AutoSize = true;
            this.checkBoxIncludeStockLoss.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxIncludeStockLoss.Location = new System.Drawing.Point(6, 42);
            this.checkBoxIncludeStockLoss.Name = "checkBoxIncludeStockLoss";
            this.checkBoxIncludeStockLoss.Size = new System.Drawing.Size(79, 17);
            this.checkBoxIncludeStockLoss.TabIndex = 54;
            this.checkBoxIncludeStockLoss.Text = "Stock Loss";
            this.checkBoxIncludeStockLoss.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeIssuedStockDetails
            // 
            this.checkBoxIncludeIssuedStockDetails.AutoSize = true;
            this.checkBoxIncludeIssuedStockDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxIncludeIssuedStockDetails.Location = new System.Drawing.Point(146, 19);
            this.checkBoxIncludeIssuedStockDetails.Name = "checkBoxIncludeIssuedStockDetails";
            this.checkBoxIncludeIssuedStockDetails.Size = new System.Drawing.Size(88, 17);
            this.checkBoxIncludeIssuedStockDetails.TabIndex = 52;
            this.checkBoxIncludeIssuedStockDetails.Text = "Issued Stock";
            this.checkBoxIncludeIssuedStockDetails.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeSalesDetails
            // 
            this.checkBoxIncludeSalesDetails.AutoSize = true;
            this.checkBoxIncludeSalesDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxIncludeSalesDetails.Location = new System.Drawing.Point(88, 19);
            this.checkBoxIncludeSalesDetails.Name = "checkBoxIncludeSalesDetails";
            this.checkBoxIncludeSalesDetails.Size = new System.Drawing.Size(52, 17);
            this.checkBoxIncludeSalesDetails.TabIndex = 51;
            this.checkBoxIncludeSalesDetails.Text = "Sales";
            this.checkBoxIncludeSalesDetails.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeTransferedStockDetails
            // 
            this.checkBoxIncludeTransferedStockDetails.AutoSize = true;
            this.checkBoxIncludeTransferedStockDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxIncludeTransferedStockDetails.Location = new System.Drawing.Point(235, 19);
            this.checkBoxIncludeTransferedStockDetails.Name = "checkBoxIncludeTransferedStockDetails";
            this.checkBoxIncludeTransferedStockDetails.Size = new System.Drawing.Size(111, 17);
            this.checkBoxIncludeTransferedStockDetails.TabIndex = 53;
            this.checkBoxIncludeTransferedStockDetails.Text = "Transferred Stock";
            this.checkBoxIncludeTransferedStockDetails.UseVisualStyleBackColor = true;
            // 
            // checkBoxGroupBySubCategory
            // 
            this.checkBoxGroupBySubCategory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxGroupBySubCategory.AutoSize = true;
            this.checkBoxGroupBySubCategory.Location = new System.Drawing.Point(12, 395);
            this.checkBoxGroupBySubCategory.Name = "checkBoxGroupBySubCategory";
            this.checkBoxGroupBySubCategory.Size = new System.Drawing.Size(137, 17);
            this.checkBoxGroupBySubCategory.TabIndex = 52;
            this.checkBoxGroupBySubCategory.Text = "Group By Sub-Category";
            this.checkBoxGroupBySubCategory.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayNonMovement
            // 
            this.checkBoxDisplayNonMovement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxDisplayNonMovement.AutoSize = true;
            this.checkBoxDisplayNonMovement.Location = new System.Drawing.Point(12, 395);
            this.checkBoxDisplayNonMovement.Name = "checkBoxDisplayNonMovement";
            this.checkBoxDisplayNonMovement.Size = new System.Drawing.Size(181, 17);
            this.checkBoxDisplayNonMovement.TabIndex = 53;
            this.checkBoxDisplayNonMovement.Text = "Display Non-Movement Products";
            this.checkBoxDisplayNonMovement.UseVisualStyleBackColor = true;
            // 
            // groupBoxProducts
            // 
            this.groupBoxProducts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxProducts.Controls.Add(this.ProductsComboBox);
            this.groupBoxProducts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxProducts.Location = new System.Drawing.Point(12, 235);
            this.groupBoxProducts.Name = "groupBoxProducts";
            this.groupBoxProducts.Size = new System.Drawing.Size(351, 53);
            this.groupBoxProducts.TabIndex = 48;
            this.groupBoxProducts.TabStop = false;
            this.groupBoxProducts.Text = "Product";
            // 
            // ProductsComboBox
            // 
            this.ProductsComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ProductsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ProductsComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProductsComboBox.FormattingEnabled = true;
            this.ProductsComboBox.Location = new System.Drawing.Point(81, 19);
            this.ProductsComboBox.Name = "ProductsComboBox";
            this.ProductsComboBox.Size = new System.Drawing.Size(188, 21);
            this.ProductsComboBox.TabIndex = 47;
            // 
            // SalesStockAnalysis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(383, 464);
            this.Controls.Add(this.groupBoxProducts);
            this.Controls.Add(this.checkBoxGroupBySubCategory);
            this.Controls.Add(this.groupBoxIncludeDetails);
            this.Controls.Add(this.checkBoxExcludeNonStock);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.buttonGenerate);
            this.Controls.Add(this.groupBoxStorageAreas);
            this.Controls.Add(this.ReportNameGroupBox);
            this.Controls.Add(this.checkBoxDisplayNonMovement);
            this.Controls.Add(this.groupBoxStockCloseRange);
            this.MaximumSize = new System.Drawing.Size(391, 495);
            this.MinimumSize = new System.Drawing.Size(391, 242);
            this.Name = "SalesStockAnalysis";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sales and Stock Analysis";
            this.Load += new System.EventHandler(this.SalesStockAnalysis_Load);
            this.ReportNameGroupBox.ResumeLayout(false);
            this.groupBoxStorageAreas.ResumeLayout(false);
            this.groupBoxStockCloseRange.ResumeLayout(false);
            this.groupBoxStockCloseRange.PerformLayout();
            this.groupBoxIncludeDetails.ResumeLayout(false);
            this.groupBoxIncludeDetails.PerformLayout();
            this.groupBoxProducts.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
