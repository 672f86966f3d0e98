/*
 * A fixed dialog where the user picks an interface language from a list. On OK the list index of
 * the choice is stored in frm.wybranoJezyk.
 */
using System.Windows.Forms;

namespace PCComm
{
	// Wybór języka przy pierwszym uruchomieniu; kolejność = wybranoJezyk 0..7.
	public class formWybierzJezyk : Form
	{
		internal ListBox lbJezyki = new ListBox();
		internal Button btOK = new Button();

		public formWybierzJezyk(frmMain frm)
		{
			Text = "Język / Language";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(200, 180);
			// The index stored is the position in this list, so the order must match the text
			// order of the translation table: pl, en, it, fr, es, cz, tur, slo.
			lbJezyki.Items.AddRange(new object[] { "Polski", "English", "Italiano", "Français", "Español", "Čeština", "Türkçe", "Slovenčina" });
			// Preselecting the first entry means OK never stores -1.
			lbJezyki.SelectedIndex = 0;
			lbJezyki.SetBounds(10, 10, 180, 130);
			btOK.Text = "OK";
			btOK.SetBounds(60, 145, 80, 25);
			btOK.Click += (s, e) =>
			{
				frm.wybranoJezyk = lbJezyki.SelectedIndex;
				DialogResult = DialogResult.OK;
			};
			AcceptButton = btOK;
			Controls.AddRange(new Control[] { lbJezyki, btOK });
		}
	}
}
