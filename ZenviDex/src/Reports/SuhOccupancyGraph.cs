using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ZenviDex
{
    /// <summary>
    /// Rooms occupied per night of the chosen range, drawn as a bar graph above the grid.
    /// </summary>
    public class SuhOccupancyGraph : ReportGridForm
    {
        public enum ReportName { OccupancyGraph }

        private Panel GraphPanel;

        public SuhOccupancyGraph(ReportName pReportName) : base("Occupancy Graph")
        {
            // The panel takes the top half of the grid's area.
            GraphPanel = new Panel();
            GraphPanel.Location = ReportDataGridView.Location;
            GraphPanel.Size = new Size(ReportDataGridView.Width, ReportDataGridView.Height / 2);
            GraphPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            GraphPanel.BackColor = Color.White;
            GraphPanel.Paint += new PaintEventHandler(GraphPanel_Paint);
            // The grid moves down and shrinks by the panel's height so the two do not overlap.
            ReportDataGridView.Top += GraphPanel.Height;
            ReportDataGridView.Height -= GraphPanel.Height;
            Controls.Add(GraphPanel);
            // This repaints when new data arrives. Without it the bars would show the previous
            // result until the panel next paints.
            ReportDataGridView.DataSourceChanged += new EventHandler(ReportDataGridView_DataSourceChanged);
        }

        protected override string GetSql()
        {
            return SuhOccupancy.NightsSql();
        }

        private void ReportDataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            GraphPanel.Invalidate();
        }

        /// <summary>One bar a night, its height the rooms occupied against the rooms there are.</summary>
        private void GraphPanel_Paint(object sender, PaintEventArgs e)
        {
            DataTable table = ReportDataGridView.DataSource as DataTable;
            if (table == null || table.Rows.Count == 0)
                return;

            // Starting at 1 means the division below never divides by zero, even when no room is
            // used. Scaling to the larger of occupied and available keeps every bar inside the
            // panel.
            int most = 1;
            foreach (DataRow row in table.Rows)
                most = Math.Max(most, Math.Max(Convert.ToInt32(row["Rooms"]), Convert.ToInt32(row["RoomsAvailable"])));

            float width = (float)GraphPanel.Width / table.Rows.Count;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                // Four pixels are kept free, so a panel 204 high with 30 rooms out of 60 draws a
                // bar 100 high.
                float height = (GraphPanel.Height - 4) * Convert.ToInt32(table.Rows[i]["Rooms"]) / (float)most;
                // Each bar leaves a 1-pixel gap on both sides and is never narrower than 1 pixel
                // when there are many nights.
                e.Graphics.FillRectangle(Brushes.SteelBlue, i * width + 1, GraphPanel.Height - height, Math.Max(1, width - 2), height);
            }
        }
    }
}
