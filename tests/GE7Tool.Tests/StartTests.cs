/*
 * Checks a first start on a registry key that does not exist, then how translations fall back. The
 * first test answers modals through its own Idle handler: the language picker gets entry 1, which
 * is saved as "en", and any other modal gets No. The second test adds a row to the static
 * translation dictionary to see what an empty cell gives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartNaPustymRejestrzePytaOJezykIZapisujeGo()
		{
			// A separate key that is not managed by the Okno base; it is removed before and after
			// the test.
			string kluczTestowy = @"Software\GE7ToolTestyStartu";
			Registry.CurrentUser.DeleteSubKeyTree(kluczTestowy, false);
			EventHandler wybierzAngielski = (s, e) =>
			{
				foreach (Form okienko in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					formWybierzJezyk wybor = okienko as formWybierzJezyk;
					if (wybor == null) okienko.DialogResult = DialogResult.No;
					else
					{
						wybor.lbJezyki.SelectedIndex = 1;
						wybor.btOK.PerformClick();
					}
				}
			};
			// Attached before Show, because the language picker appears while the window is
			// starting.
			Application.Idle += wybierzAngielski;
			try
			{
				using (frmMain okno = new frmMain())
				{
					okno.kluczRejestru = kluczTestowy;
					okno.Show();
					Assert.Equal(1, okno.comm.wybranyJezyk);
					Assert.Equal("en", Registry.CurrentUser.OpenSubKey(kluczTestowy).GetValue("language"));
					Assert.Equal(frmMain.ed("langNazwaGlownejFormatki"), okno.labWersjaProgramu.Text.Split(' ')[0]);
					// Without activation data the window stays locked and shows the activation
					// panel.
					Assert.True(okno.blokadaProgramu);
					Assert.True(okno.panelAktywacja.Visible);
					// The computer ID must be 14 uppercase hex characters; tbID1 shows its first
					// four.
					Assert.Matches("^[0-9A-F]{14}$", okno.ID_KOMPUTERA);
					Assert.Equal(okno.ID_KOMPUTERA.Substring(0, 4), okno.tbID1.Text);
					Assert.Equal(69, okno.odczytyTab.Columns.Count);
					Assert.False(okno.uruchamianieProgramu);
					// Calls the private setLanguage for language indexes 0 to 7; any exception
					// comes back as a TargetInvocationException and fails the test.
					for (int jezyk = 0; jezyk < 8; jezyk++)
					{
						okno.comm.wybranyJezyk = jezyk;
						typeof(frmMain).GetMethod("setLanguage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(okno, null);
					}
				}
			}
			finally
			{
				// Detached in finally, so the handler does not keep answering modals in later
				// tests in the same process.
				Application.Idle -= wybierzAngielski;
				Registry.CurrentUser.DeleteSubKeyTree(kluczTestowy, false);
			}
		}

		[Fact]
		public void TlumaczenieWracaDoAngielskiegoAPotemDoKlucza()
		{
			using (frmMain okno = new frmMain())
			{
				okno.WczytajTlumaczenieZPliku();
				okno.comm.wybranyJezyk = 0;
				string polski = okno.ed("langUwaga");
				okno.comm.wybranyJezyk = 1;
				string angielski = okno.ed("langUwaga");
				okno.comm.wybranyJezyk = 2;
				// Languages 0, 1 and 2 must give three different texts for the same key.
				Assert.NotEqual(polski, angielski);
				Assert.NotEqual(angielski, okno.ed("langUwaga"));
				// pusta komorka pliku: tekst angielski
				((Dictionary<string, string[]>)typeof(frmMain).GetField("tlumaczenia", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))["langPusty"] =
					new[] { "pl", "en", "", "", "", "", "", "" };
				// The dictionary is static, so the added "langPusty" row stays for later tests in
				// the process.
				Assert.Equal("en", okno.ed("langPusty"));
				// A key that is not in the dictionary comes back unchanged.
				Assert.Equal("langNieMaTakiegoKlucza", frmMain.ed("langNieMaTakiegoKlucza"));
			}
		}
	}
}
