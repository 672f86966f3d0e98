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
		public void GlowneOknoMaZakladkiISiatki()
		{
			using (frmMain okno = new frmMain())
			{
				Assert.Contains(okno.tabStart, okno.tabProgram.TabPages.Cast<TabPage>());
				Assert.Equal(69, okno.gvOdczyty.ColumnCount);
				Assert.Equal(8, okno.gvLista.ColumnCount);
				Assert.Same(okno.tabOdczyt, okno.gvOdczyty.Parent);
			}
		}

		[Fact]
		public void StartNaPustymRejestrzePytaOJezykIZapisujeGo()
		{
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
					Assert.True(okno.blokadaProgramu);
					Assert.True(okno.panelAktywacja.Visible);
					Assert.Equal(okno.ID_KOMPUTERA.Substring(0, 4), okno.tbID1.Text);
					Assert.Equal(69, okno.odczytyTab.Columns.Count);
					Assert.False(okno.uruchamianieProgramu);
					for (int jezyk = 0; jezyk < 8; jezyk++)
					{
						okno.comm.wybranyJezyk = jezyk;
						okno.setLanguage();
					}
				}
			}
			finally
			{
				Application.Idle -= wybierzAngielski;
				Registry.CurrentUser.DeleteSubKeyTree(kluczTestowy, false);
			}
		}

		[Fact]
		public void KolumnyEksportuWgCiaguIZnacznikUkrywania()
		{
			using (frmMain okno = new frmMain())
			{
				for (int i = 0; i <= 66; i++) okno.lbExportAll.Items.Add(i.ToString("D2") + " x");
				okno.UstawKolumnyWgCiagu("0502991");
				Assert.Equal(new[] { "05 x", "02 x" }, okno.lbExportSelected.Items.Cast<string>());
				Assert.Equal(65, okno.lbExportAll.Items.Count);
				Assert.True(okno.chNiezaznaczoneUkrywaj.Checked);
				okno.UstawKolumnyWgCiagu("00");
				Assert.True(okno.chNiezaznaczoneUkrywaj.Checked);
				Assert.Equal("00 x", okno.lbExportSelected.Items[2]);
			}
		}

		[Fact]
		public void IdentyfikatorKomputeraMa14ZnakowIDajeHasz()
		{
			using (frmMain okno = new frmMain())
			{
				foreach (string id in okno.IDmacAdresow())
				{
					Assert.Matches("^[0-9A-F]{14}$", id);
					Assert.Matches("^[0-9A-F]{12}$", okno.HaszujIDKomputera(id));
				}
				Assert.Equal(okno.IDmacAdresow().Cast<string>(), okno.IDmacAdresow().Cast<string>());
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
				Assert.NotEqual(polski, angielski);
				Assert.NotEqual(angielski, okno.ed("langUwaga"));
				// pusta komorka pliku: tekst angielski
				((Dictionary<string, string[]>)typeof(frmMain).GetField("tlumaczenia", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))["langPusty"] =
					new[] { "pl", "en", "", "", "", "", "", "" };
				Assert.Equal("en", okno.ed("langPusty"));
				Assert.Equal("langNieMaTakiegoKlucza", frmMain.ed("langNieMaTakiegoKlucza"));
			}
		}
	}
}
