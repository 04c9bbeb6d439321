using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaVel;

namespace ShCMS
{
    /// <summary>
    /// The reservations the online channels sent that have not been checked yet; Checked marks
    /// the chosen ones as checked, so that they leave the list.
    /// </summary>
    public partial class SuhOnlineReservations : ReservationsByStatusForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public SuhOnlineReservations()
            : base("Online Reservations", "R.WebResNumber IS NOT NULL AND R.IntChecked=@No", "@Yes", true, "@No", false)
        {
            InitializeComponent();
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }

        private void CheckedButton_Click(object sender, EventArgs e)
        {
            List<int> lResIDs = new List<int>();
            foreach (DataGridViewRow lRow in RecordsGrid.SelectedRows)
                lResIDs.Add(SdlDB.SQLGetId(lRow.Cells["Folio"].Value));
            if (lResIDs.Count == 0)
                return;
            RunAndReload(delegate
            {
                if (!SdlDB.DBServer.SetWebChecked2(SdlCache.ActiveUserID, lResIDs))
                    throw new Exception("Could not mark the reservations as checked !");
            });
        }
    }
}
