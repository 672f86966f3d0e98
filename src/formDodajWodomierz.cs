/*
 * A dialog that adds a row to the main form's gvLista or overwrites its current row, using eight
 * text fields that map one-to-one onto the grid's first eight columns. The constructor reads the
 * mode from the last item of frm.daneDoPrzekazania and then clears that list. On OK the trimmed
 * texts are written to the grid and frm.bylaZmiana is set.
 */
using System.Windows.Forms;

namespace PCComm
{
	// Dodanie ("1", "2|nrRadiowy") lub edycja ("3", bieżący wiersz) wiersza gvLista; tryb z frm.daneDoPrzekazania.
	public class formDodajWodomierz : Form
	{
		internal TextBox[] pola = new TextBox[8];
		internal Button btOK = new Button();

		public formDodajWodomierz(frmMain frm)
		{
			// The caller must put the mode into daneDoPrzekazania before constructing the dialog.
			// "3" edits, and any other value adds; "2|12345678" also prefills the radio number
			// with "12345678".
			string tryb = frm.daneDoPrzekazania[frm.daneDoPrzekazania.Count - 1].ToString();
			frm.daneDoPrzekazania.Clear();
			// In add mode the row is -1. In edit mode it is the row under the grid's current cell,
			// and that row is both the source of the initial texts and the one overwritten on OK.
			int wiersz = tryb == "3" ? frm.gvLista.CurrentCell.RowIndex : -1;
			string[] klucze = { "langgvListaWodomierzNR", "langgvListaRadioNR", "langgvListaCWZWInne", "langgvListaUliNrBud", "langgvListaNr", "langgvListaNazwisko", "langgvListaImie", "langgvListaMiasto" };
			Text = frmMain.ed(wiersz < 0 ? "langZarzadzanieListamibtDodajWodomierz" : "langZarzadzanieListamibtEdytuj");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(330, 275);
			for (int i = 0; i < 8; i++)
			{
				Label lab = new Label();
				lab.Text = frmMain.ed(klucze[i]);
				lab.SetBounds(10, 13 + i * 28, 120, 20);
				TextBox tb = new TextBox();
				tb.SetBounds(135, 10 + i * 28, 185, 20);
				// Setting Text inside the handler raises TextChanged again, but the second pass
				// finds no ';' and stops.
				tb.TextChanged += (s, e) => { if (tb.Text.Contains(";")) tb.Text = tb.Text.Replace(";", ""); }; // ';' to separator pliku listy
				if (wiersz >= 0) tb.Text = (frm.gvLista[i, wiersz].Value ?? "").ToString();
				pola[i] = tb;
				Controls.Add(lab);
				Controls.Add(tb);
			}
			pola[1].MaxLength = 8;
			if (tryb.StartsWith("2|")) pola[1].Text = tryb.Substring(2);
			btOK.Text = "OK";
			btOK.SetBounds(155, 240, 80, 25);
			btOK.Click += (s, e) =>
			{
				object[] wartosci = new object[8];
				for (int i = 0; i < 8; i++) wartosci[i] = pola[i].Text.Trim();
				// Rows.Add appends a new row, while SetValues replaces the values of the edited
				// row in place.
				if (wiersz < 0)
					frm.gvLista.Rows.Add(wartosci);
				else
					frm.gvLista.Rows[wiersz].SetValues(wartosci);
				frm.bylaZmiana = true;
				DialogResult = DialogResult.OK;
			};
			Button btAnuluj = new Button();
			btAnuluj.Text = frmMain.ed("langAnuluj");
			btAnuluj.SetBounds(240, 240, 80, 25);
			btAnuluj.DialogResult = DialogResult.Cancel;
			AcceptButton = btOK;
			CancelButton = btAnuluj;
			Controls.Add(btOK);
			Controls.Add(btAnuluj);
		}
	}
}
