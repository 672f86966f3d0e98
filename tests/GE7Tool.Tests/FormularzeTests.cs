using System;
using Microsoft.Win32;
using PCComm;
using Xunit;

// Mono WinForms (libgdiplus) pada, gdy okna powstają równolegle w kilku wątkach.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GE7Tool.Tests
{
	public class FormularzeTests
	{
		[Fact]
		public void OknoPostepuZamknieteTylkoSieChowa()
		{
			using (frmMain frm = new frmMain())
			using (FProgressBar okno = new FProgressBar(frm))
			{
				okno.Show();
				okno.Close();
				Assert.False(okno.IsDisposed);
				Assert.False(okno.Visible);
			}
		}

		[Fact]
		public void WyborJezykaUstawiaIndeks()
		{
			using (frmMain frm = new frmMain())
			using (formWybierzJezyk okno = new formWybierzJezyk(frm))
			{
				okno.Show();
				okno.lbJezyki.SelectedIndex = 6;
				okno.btOK.PerformClick();
				Assert.Equal(6, frm.wybranoJezyk);
			}
		}

		[Fact]
		public void AdministratorMaWszystkoUzytkownikTylkoZapisaneUprawnienia()
		{
			using (frmMain frm = new frmMain())
			{
				frm.kluczRejestru = @"Software\GE7ToolTestyFormularzy";
				frm.hasloAdmina = "brak";
				try
				{
					Zaloguj(frm, "Administrator", "tajne");
					Assert.Equal("tajne", Registry.CurrentUser.OpenSubKey(frm.kluczRejestru).GetValue("adminpwd"));
					Assert.True(frm.uprawnienia_Programowanie && frm.uprawnienia_EdycjaList && frm.uprawnienia_ImportDanych && frm.uprawnienia_KonfiguracjaProgramu);
					Logowanie okno = new Logowanie(frm);
					okno.Show();
					okno.tbHaslo.Text = "tajne";
					okno.tbNowyUzytkownik.Text = "jan";
					okno.tbNoweHaslo.Text = "j;1";
					okno.chUprawnienia[0].Checked = true;
					okno.chUprawnienia[2].Checked = true;
					okno.btDodaj.PerformClick();
					okno.Dispose();

					Zaloguj(frm, "jan", "j;1");
					Assert.Equal("jan", frm.zalogowanyUzytkownik);
					Assert.True(frm.uprawnienia_Programowanie && frm.uprawnienia_ImportDanych);
					Assert.False(frm.uprawnienia_EdycjaList || frm.uprawnienia_KonfiguracjaProgramu);
					new Logowanie(frm).Dispose();
					Assert.False(frm.uprawnienia_Programowanie || frm.uprawnienia_ImportDanych);
				}
				finally
				{
					Registry.CurrentUser.DeleteSubKeyTree(frm.kluczRejestru, false);
				}
			}
		}

		static void Zaloguj(frmMain frm, string uzytkownik, string haslo)
		{
			using (Logowanie okno = new Logowanie(frm))
			{
				okno.Show();
				okno.cbUzytkownik.Text = uzytkownik;
				okno.tbHaslo.Text = haslo;
				okno.btOK.PerformClick();
			}
		}

		[Fact]
		public void DodanieZNumeremRadiowymZuzywaWpisIOdrzucaSrednik()
		{
			using (frmMain frm = new frmMain())
			{
				frm.daneDoPrzekazania.Add("2|12345678");
				using (formDodajWodomierz okno = new formDodajWodomierz(frm))
				{
					okno.Show();
					okno.pola[3].Text = "Polna;7";
					Assert.Equal("Polna7", okno.pola[3].Text);
					okno.btOK.PerformClick();
				}
				Assert.Empty(frm.daneDoPrzekazania);
				Assert.Equal("12345678", frm.gvLista[1, 0].Value);
				Assert.Equal("Polna7", frm.gvLista[3, 0].Value);
				Assert.True(frm.bylaZmiana);
			}
		}

		[Fact]
		public void EdycjaZmieniaBiezacyWiersz()
		{
			using (frmMain frm = new frmMain())
			{
				frm.gvLista.Rows.Add("W1", "11111111", "CW", "Polna", "1", "Nowak", "Jan", "Opole");
				frm.gvLista.Rows.Add("W2", "22222222", "ZW", "Leśna", "2", "Kowal", "Anna", "Nysa");
				frm.gvLista.CurrentCell = frm.gvLista[1, 1];
				frm.daneDoPrzekazania.Add("3");
				using (formDodajWodomierz okno = new formDodajWodomierz(frm))
				{
					okno.Show();
					Assert.Equal("Kowal", okno.pola[5].Text);
					okno.pola[5].Text = "Kowalska";
					okno.btOK.PerformClick();
				}
				Assert.Equal(2, frm.gvLista.RowCount);
				Assert.Equal("Kowalska", frm.gvLista[5, 1].Value);
				Assert.Equal("22222222", frm.gvLista[1, 1].Value);
			}
		}

		[Fact]
		public void OdzyskaniePrzywracaZaznaczonyWiersz()
		{
			using (frmMain frm = new frmMain())
			{
				string pierwszy = "#W1;11111111;CW;Polna;1;Nowak;Jan;Opole";
				frm.skasowaneRekordy = pierwszy + Environment.NewLine + "#;22222222;ZW;Leśna;2;Kowal;Anna;Nysa" + Environment.NewLine;
				using (formOdzyskajDane okno = new formOdzyskajDane(frm))
				{
					okno.Show();
					okno.lbSkasowane.SetItemChecked(1, true);
					okno.btPrzywroc.PerformClick();
				}
				Assert.Equal(1, frm.gvLista.RowCount);
				Assert.Equal("", frm.gvLista[0, 0].Value);
				Assert.Equal("Nysa", frm.gvLista[7, 0].Value);
				Assert.Equal(pierwszy + Environment.NewLine, frm.skasowaneRekordy);
				Assert.True(frm.bylaZmiana);
			}
		}

		[Fact]
		public void WyszukiwanieZnajdujeKolejnaKomorkeZZawijaniem()
		{
			using (frmMain frm = new frmMain())
			{
				frm.gvLista.Rows.Add("W1", "11111111", "CW", "Polna", "1", "Kowal", "Jan", "Opole");
				frm.gvLista.Rows.Add("W2", "22222222", "ZW", "Leśna", "2", "Nowak", "Anna", "Nysa");
				frm.gvLista.Rows.Add("W3", "33333333", "ZW", "Leśna", "3", "Kowalska", "Ewa", "Nysa");
				frm.gvLista.CurrentCell = frm.gvLista[5, 0];
				using (formWyszukiwanie okno = new formWyszukiwanie(frm, frm.gvLista))
				{
					okno.Show();
					okno.tbSzukaj.Text = "kowal";
					okno.btSzukaj.PerformClick();
					Assert.Equal(2, frm.gvLista.CurrentCell.RowIndex);
					okno.btSzukaj.PerformClick();
					Assert.Equal(0, frm.gvLista.CurrentCell.RowIndex);
					Assert.Equal(5, frm.gvLista.CurrentCell.ColumnIndex);
				}
			}
		}

		[Fact]
		public void ZamkniecieWidokuBuforowPozwalaOtworzycGoPonownie()
		{
			using (frmMain frm = new frmMain())
			{
				frm.oknoBuforaWyswietlone = true;
				formPodgladBuforow okno = new formPodgladBuforow(frm);
				okno.Show();
				okno.Close();
				Assert.False(frm.oknoBuforaWyswietlone);
			}
		}
	}
}
