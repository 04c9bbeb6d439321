using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelroVex
{
	/// <summary>
	/// Row and column of a clicked FennolioRadioButtonColumn cell.
	/// </summary>
	public class RadioButtonColumnEventArgs : EventArgs
	{
		public RadioButtonColumnEventArgs(int pRowIndex, int pColIndex)
		{
			RowIndex = pRowIndex;
			ColIndex = pColIndex;
		}

		public int RowIndex { get; }
		public int ColIndex { get; }
	}

	/// <summary>
	/// DataGrid column that shows a bool value as a radio button. A click on a cell raises Click
	/// with the row and ColumnNumber; the owner sets the values of the row's radio group.
	/// </summary>
	public class FennolioRadioButtonColumn : DataGridColumnStyle
	{
		public delegate void RadioButtonColumnClickHandler(RadioButtonColumnEventArgs e);

		public event RadioButtonColumnClickHandler Click;

		public int ColumnNumber { get; set; }

		protected override void Abort(int rowNum) { }

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			return true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
			if (!readOnly && !ReadOnly)
				Click?.Invoke(new RadioButtonColumnEventArgs(rowNum, ColumnNumber));
		}

		protected override int GetMinimumHeight()
		{
			return 16;
		}

		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return 16;
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(16, 16);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			g.FillRectangle(SystemBrushes.Window, bounds);
			object value = GetColumnValueAtRow(source, rowNum);
			bool isChecked = value is bool && (bool)value;
			int size = Math.Min(13, Math.Min(bounds.Width, bounds.Height));
			if (size <= 0)
				return;
			ControlPaint.DrawRadioButton(g, bounds.X + (bounds.Width - size) / 2, bounds.Y + (bounds.Height - size) / 2, size, size,
				isChecked ? ButtonState.Checked : ButtonState.Normal);
		}
	}
}
