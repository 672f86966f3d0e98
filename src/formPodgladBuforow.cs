/*
 * A debug window with two read-only text boxes, filled from frm.pobierzBufor and
 * frm.pobierzBuforIR by a timer every 500 ms until the window closes.
 */
using System.Windows.Forms;

namespace PCComm
{
	// Podgląd (debug) buforów comm.bufor i comm.buforIR, odświeżany co 0,5 s.
	public class formPodgladBuforow : Form
	{
		public formPodgladBuforow(frmMain frm)
		{
			Text = frmMain.ed("langPodgladBuforow");
			ClientSize = new System.Drawing.Size(600, 420);
			TextBox tbBufor = new TextBox();
			TextBox tbBuforIR = new TextBox();
			tbBufor.SetBounds(10, 10, 580, 195);
			tbBuforIR.SetBounds(10, 215, 580, 195);
			foreach (TextBox tb in new TextBox[] { tbBufor, tbBuforIR })
			{
				tb.Multiline = true;
				tb.ReadOnly = true;
				tb.ScrollBars = ScrollBars.Vertical;
				Controls.Add(tb);
			}
			// A WinForms timer ticks on the UI thread, so the handler can set the text boxes
			// directly.
			Timer timerOdswiez = new Timer();
			timerOdswiez.Interval = 500;
			timerOdswiez.Tick += (s, e) =>
			{
				tbBufor.Text = frm.pobierzBufor();
				tbBuforIR.Text = frm.pobierzBuforIR();
			};
			timerOdswiez.Start();
			// Disposing the timer stops the polling. frm.oknoBuforaWyswietlone is then set back to
			// false.
			FormClosed += (s, e) =>
			{
				timerOdswiez.Dispose();
				frm.oknoBuforaWyswietlone = false;
			};
		}
	}
}
