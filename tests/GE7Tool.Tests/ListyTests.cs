/*
 * Drives the main window through list handling. This covers opening, saving and starting .15t
 * lists; adding, editing, deleting, restoring and searching rows; user rights for list editing;
 * CSV import with a chosen separator and encoding; vendor file import; and writing OMS keys for
 * listed meters. Each test queues file dialog paths with Wybierz, message box answers with
 * Odpowiedz, and dialog actions in odpowiedzi before clicking buttons. The test then compares the
 * grid, the files written and the messages collected in komunikaty. The constructor registers a
 * keys file with two entries.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	// Listy (.15t), import CSV i eksport kluczy OMS uruchamiane z okna programu.
	public class ListyTests : Okno
	{
		/// <summary>
		/// The sample list has a blank first line and a header line. Radio number 12345678 appears
		/// twice, one line lacks its first field, and one line starting with "#" is a deleted
		/// record that is not shown in the grid. The quoted street is loaded without its quotes.
		/// </summary>
		const string Lista = "\r\nNr   Radio   Typ   Ulica   Nr   Nazwisko   Imie   Miasto\r\n" +
			"W1;12345678;CW;Długa;1/2;Kowalski;Jan;Kraków\r\n" +
			"W2;23456789;ZW;\"Krótka\";3;Nowak;Anna;Łódź\r\n" +
			"W3;12345678;CW;Długa;5;Wiśniewski;Piotr;Kraków\r\n" +
			"11111111;HK;Polna;7;Zając;Ewa;Gdańsk\r\n" +
			"#W9;99999999;CW;Stara;9;Usunięty;Adam;Kraków\r\n";

		public ListyTests() : base("Listy")
		{
			// Of the list's numbers, only 12345678 has a key in this file, which
			// KluczeOMSListyDoPliku relies on.
			Rejestr("AESKeysFile=" + Plik("klucze.keys", "12345678;000102030405060708090A0B0C0D0E0F\r\n55555555;FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF\r\n", Encoding.ASCII));
		}

		string[] Wiersz(int i)
		{
			// Null cells are read as "" so that rows compare as plain string arrays.
			return okno.gvLista.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => (c.Value ?? "").ToString()).ToArray();
		}

		void PrawyKlik(int wiersz)
		{
			// Aims 5 px inside column 2 of the row and calls the protected OnMouseDown by
			// reflection. The grid treats this as a right-click and selects that row, which the
			// context menu actions then use.
			Rectangle komorka = okno.gvLista.GetCellDisplayRectangle(2, wiersz, false);
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(okno.gvLista, new object[] { new MouseEventArgs(MouseButtons.Right, 1, komorka.X + 5, komorka.Y + 5, 0) });
		}

		void OtworzListe()
		{
			Wybierz(Plik("lista.15t", Lista, Encoding.UTF8));
			okno.btOtworzListe.PerformClick();
		}

		[Fact]
		public void ListaOtwieranaZapisywanaJakoINowa()
		{
			Start(okno.tabListy);
			OtworzListe();
			// Four rows are shown because the "#" line is kept aside. The line with seven fields
			// loads with an empty first cell.
			Assert.Equal(4, okno.gvLista.RowCount);
			Assert.Equal("Krótka", okno.gvLista[3, 1].Value);
			Assert.Equal(new[] { "", "11111111", "HK", "Polna", "7", "Zając", "Ewa", "Gdańsk" }, Wiersz(3));
			// Both rows with 12345678 get red numbers, and one duplicate warning is shown.
			Assert.Equal(new[] { Color.Red, Color.Black, Color.Red, Color.Black }, okno.gvLista.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Style.ForeColor));
			Assert.Equal(new[] { frmMain.ed("langNaLiscieObecneZdublowaneRekordy") }, komunikaty);
			Assert.Equal("lista.15t", okno.tbPlik.Text);

			// Saving over the file that is currently open is refused.
			Wybierz(okno.plikAktualnejListy);
			okno.btZapiszListe.PerformClick();
			Assert.Equal(frmMain.ed("langNieMoznaZapisacNaIstniejacyPlik"), komunikaty.Last());
			string kopia = Path.Combine(folder, "kopia.15t");
			// With chZapiszUsuniete checked, the kept "#" record is written as well.
			okno.chZapiszUsuniete.Checked = true;
			Wybierz(kopia);
			okno.btZapiszListe.PerformClick();
			// After "save as", btZapisz writes to kopia.15t, so the edited city appears there.
			okno.gvLista[7, 0].Value = "Wieliczka";
			okno.btZapisz.PerformClick();
			string[] linie = File.ReadAllLines(kopia);
			Assert.Equal(string.Join("   ", okno.gvLista.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)), linie[1]);
			Assert.Equal(new[] { "", "W1;12345678;CW;Długa;1/2;Kowalski;Jan;Wieliczka" }, new[] { linie[0], linie[2] });
			Assert.Equal(new[] { ";11111111;HK;Polna;7;Zając;Ewa;Gdańsk", "#W9;99999999;CW;Stara;9;Usunięty;Adam;Kraków" }, linie.Skip(5).Take(2));
			Assert.Equal("kopia.15t", okno.tbPlik.Text);

			// Answering Yes to clearing resets the rows, the file path, the kept deleted records
			// and the file name.
			Odpowiedz(DialogResult.Yes);
			okno.btNowaLista.PerformClick();
			Assert.Equal(0, okno.gvLista.RowCount);
			Assert.Equal("", okno.plikAktualnejListy + okno.skasowaneRekordy + okno.tbPlik.Text);
			okno.gvLista.Rows.Add("W5", "44444444");
			// A list with rows but no file must be saved first, and btNowaLista says so.
			okno.btNowaLista.PerformClick();
			Assert.Equal(frmMain.ed("langNalezyZapisacObecna"), komunikaty.Last());
			string nowa = Path.Combine(folder, "nowa.15t");
			Odpowiedz(DialogResult.OK);
			Wybierz(nowa);
			// Saving a list that was never saved shows langListaNieBylaJeszczeZapisana, then
			// writes it to the chosen path. Missing cells are written as empty fields:
			// "W5;44444444;;;;;;".
			okno.btZapisz.PerformClick();
			Assert.Equal(frmMain.ed("langListaNieBylaJeszczeZapisana"), komunikaty.Last());
			Assert.Equal("W5;44444444;;;;;;", File.ReadAllLines(nowa)[2]);
		}

		[Fact]
		public void WierszeDodawaneEdytowaneUsuwaneOdzyskiwaneIWyszukiwane()
		{
			Start(okno.tabListy);
			okno.gvLista.Rows.Add("W0");
			// Deleting from a list that has not been saved is refused.
			okno.btUsunWodomierz.PerformClick();
			Assert.Equal(frmMain.ed("langNieWolnoUsuwacBezZapisu"), komunikaty.Last());
			Odpowiedz(DialogResult.No);
			// With No queued, opening the list discards the unsaved W0 row, leaving the four rows
			// from the file.
			OtworzListe();
			Assert.Equal(4, okno.gvLista.RowCount);

			odpowiedzi.Enqueue(f =>
			{
				formDodajWodomierz dodaj = (formDodajWodomierz)f;
				for (int i = 0; i < 8; i++) dodaj.pola[i].Text = "N" + i;
				// The added row shows "NowakKowalska": semicolons and the trailing space are
				// stripped, so a value cannot split the ";"-separated line.
				dodaj.pola[5].Text = "Nowak;Kowalska ";
				dodaj.btOK.PerformClick();
			});
			okno.dodajWodomierzToolStripMenuItem.PerformClick();
			Assert.Equal(new[] { "N0", "N1", "N2", "N3", "N4", "NowakKowalska", "N6", "N7" }, Wiersz(4));
			PrawyKlik(1);
			string edytowany = null;
			odpowiedzi.Enqueue(f =>
			{
				formDodajWodomierz edycja = (formDodajWodomierz)f;
				edytowany = edycja.pola[1].Text;
				edycja.pola[2].Text = "HK";
				edycja.btOK.PerformClick();
			});
			// OnCellDoubleClick is protected and is called by reflection. The edit dialog opens
			// filled with row 1, whose number the action captures.
			typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(okno.gvLista, new object[] { new DataGridViewCellEventArgs(3, 1) });
			Assert.Equal("23456789", edytowany);
			Assert.Equal("HK", okno.gvLista[2, 1].Value);
			// Changing the type marks the list as changed.
			Assert.True(okno.bylaZmiana);

			PrawyKlik(0);
			Assert.Equal(new[] { okno.gvLista.Rows[0] }, okno.gvLista.SelectedRows.Cast<DataGridViewRow>());
			Odpowiedz(DialogResult.Yes);
			// The deleted W1 row is appended to the list file with a "#" prefix, and W3 stops
			// being a duplicate, so its number turns black.
			okno.usuńWodomierzToolStripMenuItem.PerformClick();
			Assert.Equal(new[] { "W2", "W3", "", "N0" }, okno.gvLista.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
			Assert.Contains("#W1;12345678;CW;Długa;1/2;Kowalski;Jan;Kraków", File.ReadAllLines(okno.plikAktualnejListy));
			Assert.Equal(Color.Black, okno.gvLista[1, 1].Style.ForeColor);

			odpowiedzi.Enqueue(f =>
			{
				formOdzyskajDane odzysk = (formOdzyskajDane)f;
				odzysk.lbSkasowane.SetItemChecked(0, true);
				odzysk.btPrzywroc.PerformClick();
			});
			// Restoring the first checked record puts W1 back at the end. Only the "#W9" line
			// remains in skasowaneRekordy, and the duplicate warning returns.
			okno.btOdzyskSkasowanych.PerformClick();
			Assert.True(okno.bylaZmiana);
			Assert.Equal("W1", okno.gvLista[0, 4].Value);
			Assert.Equal("#W9;99999999;CW;Stara;9;Usunięty;Adam;Kraków" + Environment.NewLine, okno.skasowaneRekordy);
			Assert.Equal(frmMain.ed("langNaLiscieObecneZdublowaneRekordy"), komunikaty.Last());

			odpowiedzi.Enqueue(f =>
			{
				formWyszukiwanie szukaj = (formWyszukiwanie)f;
				// The match is case-insensitive. CurrentCellAddress is (column, row), so the match
				// is column 5 of row 2.
				szukaj.tbSzukaj.Text = "zając";
				szukaj.btSzukaj.PerformClick();
				szukaj.DialogResult = DialogResult.Cancel;
			});
			okno.btSzukajNaLiscie.PerformClick();
			Assert.Equal(new Point(5, 2), okno.gvLista.CurrentCellAddress);

			okno.tabProgram.SelectedTab = okno.tabProgramowanie;
			okno.mtbNumerSeryjny.Text = "87654321";
			odpowiedzi.Enqueue(f => ((formDodajWodomierz)f).btOK.PerformClick());
			// Adding from the programming tab opens the add dialog with the serial number already
			// filled in. Accepting it appends a row containing only that number.
			okno.btDopiszDoListy.PerformClick();
			Assert.Equal(new[] { "", "87654321", "", "", "", "", "", "" }, Wiersz(5));
		}

		[Fact]
		public void EdycjaListTylkoZPrawemUzytkownika()
		{
			using (RegistryKey klucz = Registry.CurrentUser.CreateSubKey(Klucz))
			{
				// Turns on user management with an admin password and one user whose entry carries
				// the rights after ";".
				klucz.SetValue("UserManagement", "1");
				klucz.SetValue("adminpwd", Logowanie.Skrot("adm", null));
				klucz.CreateSubKey("Users").SetValue("ola", Logowanie.Skrot("tajne", null) + ";1010");
			}
			Zaloguj("ola", "tajne");
			Start(okno.tabListy);
			Assert.Same(okno.tabListy, okno.tabProgram.SelectedTab);
			// The logged-in user cannot edit lists, so both the list panel and the menu are
			// disabled.
			Assert.False(okno.panelEdycjaList.Enabled || okno.MenuStrip.Enabled);
			// The queued login answer is used by the login dialog that appears after logging out,
			// and the admin password enables editing again.
			odpowiedzi.Enqueue(f =>
			{
				Logowanie logowanie = (Logowanie)f;
				logowanie.tbHaslo.Text = "adm";
				logowanie.btOK.PerformClick();
			});
			okno.tabProgram.SelectedTab = okno.tabOProgramie;
			okno.btWyloguj.PerformClick();
			okno.tabProgram.SelectedTab = okno.tabListy;
			Assert.True(okno.panelEdycjaList.Enabled && okno.MenuStrip.Enabled);
		}

		[Fact]
		public void ImportCsvZInnymSeparatoremIKodowaniem()
		{
			string csv = Plik("import.csv", "Lp,Radio,Nazwisko,Ulica,Miasto\r\n1,1234,Wąs,\"Źródlana\",Kraków\r\n2,87654321,Żak,Polna,Łódź", Encoding.GetEncoding(1250));
			Start(okno.tabImport);
			okno.tbImportSeparator.Text = ",";
			okno.rbKodowanieImportWin.Checked = true;
			// The file is held open with FileShare.None, so opening it for import reports it as
			// busy and leaves the path field empty.
			using (new FileStream(csv, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				Wybierz(csv);
				okno.btOtworzPlikDoImportu.PerformClick();
			}
			Assert.Equal(frmMain.ed("langFileISBusy"), komunikaty.Single());
			Assert.Equal("", okno.tbPlikDoImportu.Text);
			Wybierz(csv);
			okno.btOtworzPlikDoImportu.PerformClick();
			// The column choices are "-" followed by each header with a two-digit index, so
			// SelectedIndex 1 below means "00 Lp".
			Assert.Equal(new[] { "-", "00 Lp", "01 Radio", "02 Nazwisko", "03 Ulica", "04 Miasto" }, okno.cbKolumnaTyp.Items.Cast<string>());
			okno.cbKolumnaNrWodomierza.SelectedIndex = 1;
			okno.cbKolumnaRadioNr.SelectedIndex = 2;
			okno.cbKolumnaNazwisko.SelectedIndex = 3;
			okno.cbKolumnaUlica.SelectedIndex = 4;
			okno.cbKolumnaMiasto.SelectedIndex = 5;
			okno.btImportPodglad.PerformClick();
			// The radio number 1234 is padded to eight digits, the quotes around the street are
			// dropped, and columns that are not mapped stay empty.
			Assert.Equal(new object[] { "1", "00001234", "", "Źródlana", "", "Wąs", "", "Kraków" }, okno.gvPodglad.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
			Assert.Equal("Łódź", okno.gvPodglad[7, 1].Value);
			okno.btZapamietajUklad.PerformClick();
			using (RegistryKey klucz = Registry.CurrentUser.OpenSubKey(Klucz))
			{
				// The saved layout names the source header for each list column in grid order,
				// with "-" for unmapped columns, and ends with the encoding. The separator is
				// stored in its own value.
				Assert.Equal("00 Lp,01 Radio,-,03 Ulica,-,02 Nazwisko,-,04 Miasto,Win", klucz.GetValue("importSetup"));
				Assert.Equal(",", klucz.GetValue("importSeparator"));
			}
			okno.btPrzerzucDoListy.PerformClick();
			Assert.Same(okno.tabListy, okno.tabProgram.SelectedTab);
			// Moving the preview to the list switches to the list tab.
			Assert.Equal(new[] { "2", "87654321", "", "Polna", "", "Żak", "", "Łódź" }, Wiersz(1));

			okno.tabProgram.SelectedTab = okno.tabImport;
			okno.rbKodowanieImportDOS.Checked = true;
			Wybierz(csv);
			okno.btOtworzPlikDoImportu.PerformClick();
			// Reopening restores the saved layout, including the Win encoding, even though DOS was
			// selected.
			Assert.Equal("02 Nazwisko", okno.cbKolumnaNazwisko.Text);
			Assert.True(okno.rbKodowanieImportWin.Checked);

			okno.tbImportSeparator.Text = ";";
			Wybierz(Plik("naglowek.csv", "Nr;Radio"));
			okno.btOtworzPlikDoImportu.PerformClick();
			Assert.Equal(new[] { "-", "00 Nr", "01 Radio" }, okno.cbKolumnaTyp.Items.Cast<string>());
			// The saved "01 Radio" still names a header in this file, so it is selected again.
			Assert.Equal("01 Radio", okno.cbKolumnaRadioNr.Text);
			Wybierz(Plik("lf.csv", "Nr;Radio\n1;5\n"));
			okno.btOtworzPlikDoImportu.PerformClick();
			okno.btImportPodglad.PerformClick();
			// A file with LF line endings is split into rows as well, and 5 is padded to
			// "00000005".
			Assert.Equal("00000005", okno.gvPodglad[1, 0].Value);
		}

		[Fact]
		public void ImportPlikuDostawcyTylkoDoPustejListy()
		{
			string csv = Plik("dostawca.csv", "Raport\r\nLp,Nr,Imie,Nazwisko,Ulica,Nr domu,Miasto,Typ\r\n1,ABCD12345678,Jan,Kowalski,Długa,5,Kraków,CW\r\n\r\n", Encoding.GetEncoding(1250));
			Start(okno.tabListy);
			okno.gvLista.Rows.Add("W0");
			// Vendor import is refused while the list has rows.
			okno.btImport.PerformClick();
			Assert.Equal(frmMain.ed("langImportTylkoDoPustej"), komunikaty.Single());
			okno.gvLista.Rows.Clear();
			Wybierz(csv);
			okno.btImport.PerformClick();
			// The report line and the header are skipped, fields are moved into list column order,
			// the number becomes 12345678, and blank trailing lines add no rows.
			Assert.Equal(new[] { "", "12345678", "CW", "Długa", "5", "Kowalski", "Jan", "Kraków" }, Wiersz(0));
			Assert.Equal(1, okno.gvLista.RowCount);
			okno.gvLista.Rows.Clear();
			Wybierz(Plik("lf.csv", "Raport\nLp\n1,ABCD12345678,Jan,Kowalski,Długa,5,Kraków,CW\n2,ABCD87654321,Ewa,Nowak,Polna,7,Łódź,HK"));
			okno.btImport.PerformClick();
			Assert.Equal("87654321", okno.gvLista[1, 1].Value);
		}

		[Fact]
		public void KluczeOMSListyDoPliku()
		{
			Start(okno.tabListy);
			okno.gvLista.Rows.Add("W1", "12345678");
			okno.gvLista.Rows.Add("W2", "23456789");
			okno.gvLista.Rows.Add("W3", "5555");
			// Key export is refused until the list has been saved.
			okno.btSaveOMSkeysIntoTheFile.PerformClick();
			Assert.Equal(frmMain.ed("langYouMustSaveTheCurrentList"), komunikaty.Single());
			Wybierz(Path.Combine(folder, "oms.15t"));
			okno.btZapiszListe.PerformClick();
			string klucze = Path.Combine(folder, "oms.keys");
			Wybierz(klucze);
			okno.btSaveOMSkeysIntoTheFile.PerformClick();
			// Only 12345678 has a key. The row "5555" does not pick up the key stored for
			// 55555555.
			Assert.Equal(new[] { "12345678;000102030405060708090A0B0C0D0E0F" }, File.ReadAllLines(klucze));
		}
	}
}
