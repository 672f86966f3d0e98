/*
 * A read-only window showing the text from frm.ZestawKomunikatow, the list of message types. Its
 * close button also answers Escape.
 */
using System;
using System.Windows.Forms;

namespace PCComm
{
	// Legenda typów komunikatów FW 2.6: kolumny wypełniane przez wybrane typy.
	public class formLegendaTypow : Form
	{
		public formLegendaTypow(frmMain frm)
		{
			Text = frmMain.ed("langLegenda");
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(400, 500);
			TextBox tbLegenda = new TextBox();
			tbLegenda.Multiline = true;
			tbLegenda.ReadOnly = true;
			tbLegenda.ScrollBars = ScrollBars.Vertical;
			// A multiline TextBox does not break lines on a bare \n, so the line breaks are
			// converted to Environment.NewLine.
			tbLegenda.Text = frm.ZestawKomunikatow().Replace("\n", Environment.NewLine);
			tbLegenda.SetBounds(10, 10, 380, 445);
			Button btZamknij = new Button();
			btZamknij.Text = frmMain.ed("langZamknij");
			btZamknij.SetBounds(310, 465, 80, 25);
			btZamknij.Click += (s, e) => Close();
			CancelButton = btZamknij;
			Controls.AddRange(new Control[] { tbLegenda, btZamknij });
		}
	}
}
