/*
 * Makes Tab move to the next visible, editable cell of the grid and wrap around to the first such
 * cell when it runs out, so focus stays in the grid. Both key hooks send Tab to processTabKey. It
 * lets the base class move once, then keeps advancing past hidden or read-only cells.
 * getMaxMinIndexes supplies the last editable row and column, and setCurrentCellToStart does the
 * wrap.
 */
using System;
using System.Windows.Forms;

namespace SharedUtils
{
    public class TabDataGridView : DataGridView
    {
        public TabDataGridView()
        {
        }
        
        /// <summary>
        /// Tab is handled in both hooks so it is caught whichever path the grid routes it through;
        /// returning true stops the form from moving focus to another control.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {      
            if (keyData == Keys.Tab)
            {
                processTabKey();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }
        
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {     
            if (e.KeyCode == Keys.Tab)
            {
                processTabKey();
                return true;
            }

            return base.ProcessDataGridViewKey(e);
        }
        
        /// <summary>
        /// If the base move fails, as on the last cell, the current cell wraps to the start; if the
        /// grid is disabled after the move, nothing more is changed.
        /// </summary>
        protected void processTabKey()
        {       
            bool lMoved = ProcessTabKey(Keys.Tab);
            if (!Enabled) return;
            if (!lMoved)
            {
                setCurrentCellToStart();
                return;
            }
            
            // The starting values are overwritten by getMaxMinIndexes.
            int lMinRowIndex = -1, lMaxRowIndex = 0, lMinColIndex = -1, lMaxColIndex = 0;

            if (getMaxMinIndexes(ref lMinRowIndex, ref lMaxRowIndex, ref lMinColIndex, ref lMaxColIndex))
            {
                while (true)
                {
                    if (CurrentCell.Visible && !CurrentCell.ReadOnly) 
                        break;
                    else
                    {
                        // Example: editable rows 0 to 4 and columns 1 to 3; a read-only cell at
                        // row 4, column 3 wraps to the start instead of tabbing further.
                        if (CurrentCell.RowIndex >= lMaxRowIndex && CurrentCell.ColumnIndex >= lMaxColIndex)
                        { 
                            setCurrentCellToStart();
                            break;
                        }
                        else if (!ProcessTabKey(Keys.Tab))
                        {
                            setCurrentCellToStart();
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Rows and columns are scanned separately, so the maxima need not meet in one editable
        /// cell; returns false when no visible, editable row or column exists, and processTabKey
        /// then keeps the base move.
        /// </summary>
        private bool getMaxMinIndexes(ref int pMinRowIndex, ref int pMaxRowIndex, ref int pMinColIndex, ref int pMaxColIndex)
        {
            pMinRowIndex = -1;
            pMaxRowIndex = -1;
            pMinColIndex = -1;
            pMaxColIndex = -1;

            for (int i = 0; i < Rows.Count; i++)
            {
                if (Rows[i].Visible && !Rows[i].ReadOnly)
                {
                    if (pMinRowIndex == -1)
                        pMinRowIndex = Rows[i].Index;

                    if (Rows[i].Index > pMaxRowIndex)
                        pMaxRowIndex = Rows[i].Index;
                }
            }

            for (int j = 0; j < Columns.Count; j++)
            {
                if (Columns[j].Visible && !Columns[j].ReadOnly)
                {
                    if (pMinColIndex == -1)
                        pMinColIndex = Columns[j].Index;

                    if (Columns[j].Index > pMaxColIndex)
                        pMaxColIndex = Columns[j].Index;
                }
            }

            return (pMinRowIndex != -1 && pMaxRowIndex != -1 && pMinColIndex != -1 && pMaxColIndex != -1);
        }

        /// <summary>
        /// Picks the first visible, editable cell in row order; if there is none, CurrentCell is
        /// left as it is.
        /// </summary>
        private void setCurrentCellToStart()
        { 
            for (int i = 0; i < Rows.Count; i++)
            {
                if (Rows[i].Visible && !Rows[i].ReadOnly)
                {
                    for(int j = 0; j < Rows[i].Cells.Count; j++)
                    {
                        if (Rows[i].Cells[j].Visible && !Rows[i].Cells[j].ReadOnly)
                        {
                            CurrentCell = Rows[i].Cells[j];
                            return;
                        }
                    }
                }
            }
        }
    }
}
