/*
 * A search dialog over any DataGridView. Each press scans the cells row by row, starting just
 * after the current cell and wrapping around. It selects and scrolls to the first visible cell
 * whose text contains the search string, ignoring case, or shows a not-found message.
 */
using System;
using System.Windows.Forms;

namespace PCComm
{
	// Szukanie tekstu w komórkach siatki, od komórki za bieżącą, z zawijaniem.
	public class formWyszukiwanie : Form
	{
		internal TextBox tbSzukaj = new TextBox();
		internal Button btSzukaj = new Button();

		public formWyszukiwanie(frmMain frm, DataGridView siatka)
		{
			Text = frmMain.ed("langSzukajSzukaj");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 70);
			tbSzukaj.SetBounds(10, 10, 280, 20);
			btSzukaj.Text = frmMain.ed("langSzukajSzukaj");
			btSzukaj.SetBounds(125, 38, 80, 25);
			btSzukaj.Click += (s, e) =>
			{
				if (tbSzukaj.Text.Length == 0) return;
				int kolumn = siatka.ColumnCount;
				int wszystkich = siatka.RowCount * kolumn;
				// Cells are numbered row * columns + column. With no current cell the start is -1,
				// so the scan begins at cell 0.
				int start = siatka.CurrentCell == null ? -1 : siatka.CurrentCell.RowIndex * kolumn + siatka.CurrentCell.ColumnIndex;
				for (int k = 1; k <= wszystkich; k++)
				{
					// The running index is reduced modulo the cell count and then split into
					// column and row. For example, with 3 rows of 4 columns and the current cell
					// at row 2, column 3, start is 11 and k = 1 wraps to cell 0. The last step, k
					// = wszystkich, checks the current cell itself.
					DataGridViewCell komorka = siatka[(start + k) % wszystkich % kolumn, (start + k) % wszystkich / kolumn];
					if (komorka.Visible && komorka.Value != null && komorka.Value.ToString().IndexOf(tbSzukaj.Text, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						siatka.CurrentCell = komorka;
						siatka.FirstDisplayedScrollingRowIndex = komorka.RowIndex;
						return;
					}
				}
				MessageBox.Show(frmMain.ed("langNieZnaleziono"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			};
			Button btZamknij = new Button();
			btZamknij.Text = frmMain.ed("langZamknij");
			btZamknij.SetBounds(210, 38, 80, 25);
			btZamknij.DialogResult = DialogResult.Cancel;
			AcceptButton = btSzukaj;
			CancelButton = btZamknij;
			Controls.AddRange(new Control[] { tbSzukaj, btSzukaj, btZamknij });
		}
	}
}
