/*
 * A dialog that shows the deleted rows kept in frm.skasowaneRekordy as checkable lines. On
 * restore, each checked line is appended to gvLista as a new row, and only the unchecked lines are
 * written back to the store, so restored rows leave it.
 */
using System;
using System.Windows.Forms;

namespace PCComm
{
	// Przywracanie skasowanych wierszy listy (frm.skasowaneRekordy, linie "#c0;c1;...;c7").
	public class formOdzyskajDane : Form
	{
		internal CheckedListBox lbSkasowane = new CheckedListBox();
		internal Button btPrzywroc = new Button();

		public formOdzyskajDane(frmMain frm)
		{
			Text = frmMain.ed("langZarzadzanieListamiOdzyskSkasowanych");
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(500, 335);
			lbSkasowane.CheckOnClick = true;
			lbSkasowane.SetBounds(10, 10, 480, 285);
			// Empty entries are dropped, so a store that ends with a line break adds no blank
			// item.
			lbSkasowane.Items.AddRange(frm.skasowaneRekordy.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
			btPrzywroc.Text = frmMain.ed("langPrzywroc");
			btPrzywroc.SetBounds(325, 300, 80, 25);
			btPrzywroc.Click += (s, e) =>
			{
				string pozostale = "";
				// The counter keeps the checked-state lookup in step with the item being
				// enumerated.
				int i = 0;
				foreach (string linia in lbSkasowane.Items)
					if (lbSkasowane.GetItemChecked(i++))
					{
						// Substring(1) drops the leading marker character and the rest is split on
						// ';'. Resize then pads or cuts the result to the eight gvLista columns,
						// so "#A;B" gives A, B and six nulls.
						string[] wartosci = linia.Substring(1).Split(';');
						Array.Resize(ref wartosci, 8);
						frm.gvLista.Rows.Add(wartosci);
						frm.bylaZmiana = true;
					}
					else
						pozostale += linia + Environment.NewLine;
				frm.skasowaneRekordy = pozostale;
				DialogResult = DialogResult.OK;
			};
			Button btZamknij = new Button();
			btZamknij.Text = frmMain.ed("langZamknij");
			btZamknij.SetBounds(410, 300, 80, 25);
			btZamknij.DialogResult = DialogResult.Cancel;
			CancelButton = btZamknij;
			Controls.AddRange(new Control[] { lbSkasowane, btPrzywroc, btZamknij });
		}
	}
}
