/*
 * A centred, fixed-size dialog kept out of the taskbar; the caller updates its public progressBar1
 * directly.
 */
using System.Windows.Forms;

namespace PCComm
{
	// Okno postępu pobierania; używane wielokrotnie, więc zamknięcie tylko je chowa.
	public class FProgressBar : Form
	{
		public ProgressBar progressBar1 = new ProgressBar();

		public FProgressBar(frmMain frm)
		{
			Text = "GE7Tool";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(320, 40);
			progressBar1.SetBounds(10, 10, 300, 20);
			Controls.Add(progressBar1);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Other close reasons, such as the application exiting, still close the form.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
