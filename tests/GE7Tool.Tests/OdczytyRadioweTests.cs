/*
 * Drives the main window end to end for radio readings: tests feed frames either through a
 * pseudo-terminal pair or by injecting bytes straight into the receive handler, then check the
 * readings table, the out-of-list grid, the buffer lists and the files the window writes. The
 * constructor shows the window, empties the four reading lists and registers a 16-byte key for one
 * listed number, so each test starts from empty buffers. File dialogs take the path queued by
 * Plik, the add-meter form is confirmed, and other modals get Yes. Pole and Tabela read
 * odczytyTab, looking rows up by radio number.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	// Radio readings through the main window as the program joins it; the licence lock is lifted by the test's own call.
	public class OdczytyRadioweTests : Okno
	{
		// ramki z przykladu stand-inu RadioTransceiver: FW 2.4 RKP jawny, FW 2.6 typ 13, OMS typ 18 (klucz 00..0F), FW 2.9 spoza listy
		const string Fw24 = "2A44B00931D400000E08A0130008004A30584D09039A022B02BC01E907B7079E078507442F011F01000008";
		const string Fw26 = "3044B009785634121008780F00133000014A308C46102798082B026608900134082C01C8000208D0074F2F011F01000008";
		// historia STO13..STO24 (typ 18) podzielnika z Fw26, w buforze na liscie RKR3, wiec przypisywana po STOU z typu 13
		const string Historia26 = "2644B009785634121008780F001880AE06B806C206CC06D606E006EA06F406FE0612071C072607";
		const string Oms = "2E44B0097956341253087A0C0020051F1EC25443DCDC5E0B359F463A376177E52AD2CA5E5AF3601A53A30CF64D84EA";
		/// <summary>
		/// Tests expect this frame to appear under number 77777777, which Lista does not contain:
		/// first in the out-of-list grid, then, once transferred, as a row with firmware version
		/// 2.9.
		/// </summary>
		const string Obcy = "3044B009777777771308780F00111000004A30404732003408340800000000000000000000000000000F00011F20001000";
		// FW 2.2 RKP numeru 00001234 szyfrem wlasnym (klucz 4660, licznik 5), C = 123.4
		const string Fw22 = "2A44B009D20400004C08A0130580A5CA951FFD52A180A180A680A7E6ADB4AD82AD50A2829581BA4FBA439A";
		// ramka FW 2.4 numeru 55555555 z producentem B0 0A
		const string InnyProducent = "2A44B00AE3B54F030E08A0130008004A30584D09039A022B02BC01E907B7079E078507442F011F01000008";
		/// <summary>
		/// A blank line and a space-separated header, then five semicolon-separated rows: row id,
		/// radio number, type, street, house number, surname, first name, town. The radio numbers
		/// are the keys Pole looks up, and the two rows on Debowa are what the street-filter test
		/// expects to remain.
		/// </summary>
		const string Lista = "\r\nNrWodomierza   RadioNR   Typ   Ulica   Nr   Nazwisko   Imie   Miasto\r\nW-1;00054321;GE7;Lipowa;3;Nowak;Anna;Torun\r\n"
			+ "W-2;12345678;GE7;Klonowa;5;Wisniewski;Piotr;Torun\r\nW-3;12345679;GE7 OMS;Debowa;4;Lewandowska;Maria;Torun\r\nW-4;55555555;GE7;Debowa;6;Zielinski;Tomasz;Torun\r\n"
			+ "W-5;00001234;GE7;Lipowa;1;Kowalski;Jan;Torun\r\n";

		/// <summary>
		/// The name suffix gives this class its own registry subkey and temp folder, kept apart
		/// from the other window test classes.
		/// </summary>
		public OdczytyRadioweTests() : base("OdczytyRadiowe")
		{
			// Written before Show, next to the defaults the base constructor already stored.
			Rejestr("KompletDanych29=31");
			okno.Show();
			// Set after Show; StartTests shows this flag is true right after Show on a fresh key.
			okno.blokadaProgramu = false;
			// Empties the general list and the three RKR lists, so list contents and packet counts
			// in the assertions come only from frames the test itself supplies.
			foreach (System.Collections.ArrayList l in new[] { okno.comm.listaOdczytow, okno.comm.listaOdczytowRKR1, okno.comm.listaOdczytowRKR2, okno.comm.listaOdczytowRKR3 })
				l.Clear();
			// Registers bytes 0..15 as the key for 12345679, the list row typed "GE7 OMS", which
			// is the key named in the Oms frame's comment.
			okno.comm.dodajKluczDoListy("12345679", Enumerable.Range(0, 16).Select(i => (byte)i).ToArray());
		}

		// okno pliku: nazwa i rodzaj z kolejki; komunikaty: Tak; formatka dopisania do listy: OK
		protected override void Reaguj(Form f)
		{
			// The file dialog is recognised by exactly two direct children of the exact type
			// ComboBox, the pair Wybierz works with; derived combo types are not counted. That
			// case goes to the base, which runs the queued Wybierz answer. Every other modal is
			// answered Yes instead of the base default OK.
			if (f.Controls.OfType<ComboBox>().Count(c => c.GetType() == typeof(ComboBox)) == 2) base.Reaguj(f);
			else if (f is formDodajWodomierz) ((formDodajWodomierz)f).btOK.PerformClick();
			else f.DialogResult = DialogResult.Yes;
		}

		/// <summary>
		/// Queues a dialog answer for a path in the test folder and returns that path. It must run
		/// before the click that opens the dialog, because the answer is taken from the queue when
		/// the dialog appears; rodzaj counts file types from 1.
		/// </summary>
		string Plik(string nazwa, int rodzaj = 1)
		{
			string sciezka = Path.Combine(folder, nazwa);
			Wybierz(sciezka, rodzaj);
			return sciezka;
		}

		/// <summary>
		/// Joins the hex frames into one byte buffer and calls the receive handler directly with
		/// the injection flag set first, so no serial port is needed and several frames arrive as
		/// one stream.
		/// </summary>
		void Wstrzyknij(params string[] ramki)
		{
			okno.comm.bufor = okno.comm.HexToByte(string.Concat(ramki));
			okno.comm.buffer_injection = true;
			okno.comm.ObslugaPrzerwania();
		}

		void WczytajListe()
		{
			// Plik runs before the text is written, so the dialog answer is queued before the load
			// button opens the dialog.
			File.WriteAllText(Plik("lista.15t"), Lista);
			okno.btWczytajListeDoOdczytow.PerformClick();
		}

		string Pole(string numer, int kolumna)
		{
			// Compares numbers as text, so leading zeros count ("00054321"); First throws
			// InvalidOperationException when no row has that number.
			return okno.odczytyTab.Rows.Cast<System.Data.DataRow>().First(r => r[frmMain.colOdczytyRadioNR].ToString() == numer)[kolumna].ToString();
		}

		string[] Numery(System.Collections.ArrayList lista)
		{
			// Takes the first 8 characters of each entry as its radio number; an entry shorter
			// than that throws.
			return lista.Cast<string>().Select(r => r.Substring(0, 8)).ToArray();
		}

		string[][] Tabela()
		{
			// Copies the first 67 columns of every row as text for before-and-after comparisons;
			// the table has 69 columns (see StartTests), so the last two are not compared.
			return okno.odczytyTab.Rows.Cast<System.Data.DataRow>().Select(r => Enumerable.Range(0, 67).Select(k => r[k].ToString()).ToArray()).ToArray();
		}

		[Fact]
		public void OdbiorZPortuWypelniaWierszeListyIObcychSpozaListy()
		{
			// socat links two pseudo terminals: the window opens the "port" end and the test
			// writes to the "far" end in its folder. Process.Start throws if socat cannot be
			// found.
			string port = "/dev/ttyUSB42", daleki = Path.Combine(folder, "far");
			Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + daleki) { UseShellExecute = false });
			try
			{
				Czekaj(() => File.Exists(port) && File.Exists(daleki));
				okno.cboPort.Text = port;
				okno.cmdOpen.PerformClick();
				// The last opened port is expected to be stored with an "r" prefix.
				Assert.Equal("r" + port, Registry.CurrentUser.OpenSubKey(Klucz).GetValue("LastOpenedPort"));
				WczytajListe();
				Assert.Same(okno.tabOdczyt, okno.tabProgram.SelectedTab);
				okno.chRejestrujSpozaListy.Checked = true;
				// A buffer size of 1 turns off FileStream buffering, so the bytes go straight to
				// the pseudo terminal.
				using (FileStream f = new FileStream(daleki, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
				{
					// All five frames are written in one go, so the receiving side has to split
					// one byte stream into frames.
					byte[] b = okno.comm.HexToByte(Fw24 + Fw26 + Oms + Obcy + InnyProducent);
					f.Write(b, 0, b.Length);
				}
				// Waits, up to 10 s, until both conditions hold; the assertions below assume
				// processing has finished by then.
				Czekaj(() => okno.gvSpozaListy.Rows.Count > 0 && Pole("12345679", frmMain.colOdczytyOdczytanePakiety) == "3");
				// ToString uses the current culture, so the expected text has the same decimal
				// separator as the table cell.
				Assert.Equal(77.7.ToString(), Pole("00054321", frmMain.colOdczytyWskazanieC));
				Assert.Equal("1000", Pole("12345678", frmMain.colWskazanieZakonczonyOkresU));
				// The expected text comes from the program's own conversion of raw 1800, so this
				// checks which column the value lands in, not the formula.
				Assert.Equal(okno.comm.wartoscTemperatury(1800), Pole("12345679", frmMain.colSredniaTempKomfortuMiesiecznieSTO13));
				Assert.Equal("3", okno.tbLicznikOdczytow1.Text);
				Assert.Equal("1", Pole("00054321", frmMain.colOdczytyOdczytanePakiety));
				okno.gvOdczyty.Refresh();
				// Row 0 is the first list row, 00054321; Refresh runs before the cell style is
				// read.
				Assert.Equal(System.Drawing.Color.Pink, okno.gvOdczyty[frmMain.colOdczytyRadioNR, 0].Style.BackColor);
				Assert.Equal("", Pole("55555555", frmMain.colWersjaPodzielnika));
				Assert.Equal("77777777", okno.gvSpozaListy[0, 0].Value);
				Assert.Equal(1, okno.gvSpozaListy.Rows.Count);
				Assert.Equal("1", okno.tbLicznikOdczytow2.Text);
				okno.tabProgram.SelectedTab = okno.tabStart;
				okno.cmdClose.PerformClick();
				Assert.True(okno.comm.PortIsClosed());
			}
			finally
			{
				// Runs in finally, so the socat process and its links do not outlive a failed
				// assertion.
				socat.Kill();
				socat.WaitForExit();
			}
		}

		[Fact]
		public void BuforZapisCzyszczenieIWczytanieRawTxtRfmC2()
		{
			Wstrzyknij(Fw24, Fw26, Oms, Historia26);
			okno.tabProgram.SelectedTab = okno.tabOdczyt;
			string raw = Plik("bufor.raw");
			okno.btBufferSave.PerformClick();
			// Skip(1) drops the header line; the first 10 characters hold a one-digit prefix, a
			// colon and the 8-digit number, and 12345678 is expected under two different prefixes.
			Assert.Equal(new[] { "1:00054321", "1:12345679", "2:12345678", "4:12345678" }, File.ReadLines(raw).Skip(1).Select(l => l.Substring(0, 10)));
			okno.btCzyscBufor.PerformClick();
			Assert.Empty(Numery(okno.comm.listaOdczytow).Concat(Numery(okno.comm.listaOdczytowRKR1)));
			Plik("bufor.raw", 3);
			okno.btBufferLoad.PerformClick();
			Assert.Equal(new[] { "00054321", "12345679" }, Numery(okno.comm.listaOdczytow));
			Assert.Equal("3", Registry.CurrentUser.OpenSubKey(Klucz).GetValue("defaultBufferFormat"));
			okno.tabProgram.SelectedTab = okno.tabStart;
			WczytajListe();
			// Loading the list after the buffer was reloaded still fills this row, including the
			// STOU value that comes from the history frame.
			Assert.Equal(17.68.ToString(), Pole("12345678", frmMain.colSredniaTempOtoczeniaSTOU));
			// After this load the general list holds only 77777777, where it held 00054321 and
			// 12345679 before, so loading replaces the buffer. The other-manufacturer frame ends
			// up on no list that is checked.
			File.WriteAllLines(Plik("ramki.txt", 1), new[] { Fw26, Obcy, InnyProducent });
			okno.btBufferLoad.PerformClick();
			Assert.Equal(new[] { "77777777" }, Numery(okno.comm.listaOdczytow));
			Assert.DoesNotContain("77777777", Numery(okno.comm.listaBezposrednia));
			Assert.Equal(new[] { "12345678" }, Numery(okno.comm.listaOdczytowRKR1));
			// Type 2 lines are comma-separated with the frame in quotes; each frame's first two
			// hex characters are dropped.
			File.WriteAllLines(Plik("rfm.txt", 2), new[] { Fw24, InnyProducent }.Select(r => "1,1700000000,0,0,0,\"" + r.Substring(2) + "\""));
			okno.btBufferLoad.PerformClick();
			Assert.Equal(new[] { "00054321" }, Numery(okno.comm.listaOdczytow));
		}

		[Fact]
		public void BuforZrzuconyPrzyWyjsciuWracaPrzyStarcie()
		{
			Wstrzyknij(Fw24, Fw26, Oms);
			string zrzut = Path.Combine(folder, "bmtempc.buff");
			// The dump path is set before Close, because closing is what writes the buffer.
			okno.plikBufora = zrzut;
			okno.Close();
			using (frmMain drugie = NoweOkno())
			{
				drugie.Show();
				drugie.plikBufora = zrzut;
				drugie.ladujBufor();
				// Assert.Equal compares the two ArrayLists item by item; the first window's lists
				// are still readable after Close.
				Assert.Equal(okno.comm.listaOdczytow, drugie.comm.listaOdczytow);
				Assert.Equal(okno.comm.listaOdczytowRKR1, drugie.comm.listaOdczytowRKR1);
			}
		}

		[Fact]
		public void EksportCsvIXmlAutozapisIWczytanieZapisanegoCsv()
		{
			WczytajListe();
			Wstrzyknij(Fw24, Fw26, Oms);
			okno.btPrzypiszOdczytyZBufora.PerformClick();
			Czekaj(() => Pole("00054321", frmMain.colOdczytyOdczytanePakiety) == "1");
			okno.odczytyTab.Rows[0][frmMain.colOdczytyNazwisko] = "Nowak & <Syn>";
			string[][] przed = Tabela();
			string csv = Plik("odczyty.csv");
			okno.btZapiszWlasnyFormatOdczytow.PerformClick();
			// The same save button with file type 2 writes XML instead of CSV.
			string xml = Plik("odczyty.xml", 2);
			okno.btZapiszWlasnyFormatOdczytow.PerformClick();
			// The file is read as code page 1250; the value must appear as a Number-typed
			// SpreadsheetML cell.
			Assert.Contains("<ss:Data ss:Type=\"Number\">66.6</ss:Data>", File.ReadAllText(xml, System.Text.Encoding.GetEncoding(1250)));
			new System.Xml.XmlDocument().Load(xml);
			// Deleting the CSV first means the wait below only succeeds if autosave writes it
			// again, even though the last manual save went to XML.
			File.Delete(csv);
			okno.chAutozapisOdczytow.Checked = true;
			// A 50 ms interval makes the autosave fire within the 10 s that Czekaj allows.
			okno.timerAutozapisOdczyty.Interval = 50;
			Czekaj(() => File.Exists(csv));
			okno.chAutozapisOdczytow.Checked = false;
			okno.tabProgram.SelectedTab = okno.tabStart;
			System.Text.Encoding cp1250 = System.Text.Encoding.GetEncoding(1250);
			// Removes trailing line breaks and writes the file back in code page 1250, so the file
			// ends with the last data row.
			File.WriteAllText(csv, File.ReadAllText(csv, cp1250).TrimEnd('\r', '\n'), cp1250);
			Plik("odczyty.csv");
			okno.btPrzypiszOdczytyZPliku.PerformClick();
			// A save and load round trip must give back all 67 compared columns unchanged.
			Assert.Equal(przed, Tabela());
			Assert.Same(okno.tabOdczyt, okno.tabProgram.SelectedTab);
			// wiersz z mniej niz 67 polami: komunikat, wiersze przed nim wczytane
			File.AppendAllText(csv, Environment.NewLine + "W-9;1;2", cp1250);
			okno.tabProgram.SelectedTab = okno.tabStart;
			Plik("odczyty.csv");
			okno.btPrzypiszOdczytyZPliku.PerformClick();
			// The table still equals the snapshot, so the short row changes nothing that was
			// already loaded.
			Assert.Equal(przed, Tabela());
		}

		[Fact]
		public void PrzekodowanieOdczytowKluczemZKonfiguracji()
		{
			WczytajListe();
			Wstrzyknij(Fw22);
			// A filled version column shows the frame has been assigned to its row.
			Czekaj(() => Pole("00001234", frmMain.colWersjaPodzielnika) != "");
			Assert.NotEqual(123.4.ToString(), Pole("00001234", frmMain.colOdczytyWskazanieC));
			okno.tabProgram.SelectedTab = okno.tabKonfiguracja;
			okno.tabKonfiguracjaZakladki.SelectedTab = okno.tabKonfiguracjaPodstawowa;
			// The key field is unlocked before its value is set; 4660 is 0x1234.
			okno.btReadingsKeyUnlock.PerformClick();
			okno.nudKluczDeszyfrujacyOdczyty.Value = 4660;
			// Re-decodes the readings already in the table with the key now set, without injecting
			// the frame again.
			okno.btPrzekodujOdczyty.PerformClick();
			Assert.Equal(123.4.ToString(), Pole("00001234", frmMain.colOdczytyWskazanieC));
		}

		[Fact]
		public void SpozaListyZapisDopisanieDoListyIPrzerzucenie()
		{
			// No list is loaded, so both frames go to the out-of-list grid in the order they were
			// injected.
			Wstrzyknij(Obcy, Fw24);
			okno.tabProgram.SelectedTab = okno.tabOdczyt;
			okno.chRejestrujSpozaListy.Checked = true;
			string csv = Plik("spoza.csv");
			okno.btZapiszSpozaListy.PerformClick();
			string[] linie = File.ReadAllLines(csv);
			// A header line plus one line for each of the two frames.
			Assert.Equal(3, linie.Length);
			Assert.StartsWith("77777777;;", linie[1]);
			// Each line ends with the raw hex frame as it was received.
			Assert.EndsWith(";" + Obcy, linie[1]);
			// Row 1 holds 00054321, the second frame injected; the add form that opens is
			// confirmed by Reaguj.
			okno.gvSpozaListy.CurrentCell = okno.gvSpozaListy[0, 1];
			okno.btNieskojarzonyDoListy.PerformClick();
			Assert.Equal("00054321", okno.gvLista[frmMain.colZarzadzanieRadioNR, 0].Value);
			Assert.Equal(77.7.ToString(), Pole("00054321", frmMain.colOdczytyWskazanieC));
			Assert.Equal("77777777", okno.gvSpozaListy[0, 0].Value);
			// Moves every remaining out-of-list entry into the table, creating a row for 77777777.
			okno.btPrzerzucWszystkie.PerformClick();
			Assert.Equal(0, okno.gvSpozaListy.Rows.Count);
			Assert.Equal("2.9", Pole("77777777", frmMain.colWersjaPodzielnika));
		}

		[Fact]
		public void FiltryUkrywanieOdczytanychUlicaIPauza()
		{
			WczytajListe();
			okno.chPauzaPrzypisan.Checked = true;
			Wstrzyknij(Fw24, Fw26, Oms);
			Czekaj(() => okno.comm.listaBezposrednia.Count == 0);
			Assert.Equal("", Pole("00054321", frmMain.colWersjaPodzielnika));
			okno.chPauzaPrzypisan.Checked = false;
			okno.btPrzypiszOdczytyZBufora.PerformClick();
			// After assigning from the buffer, the rows still shown are the three expected here,
			// in list order.
			okno.chUkrywajOdczytane.Checked = true;
			Assert.Equal(new[] { "12345679", "55555555", "00001234" }, okno.gvOdczyty.Rows.Cast<DataGridViewRow>().Select(w => w.Cells[frmMain.colOdczytyRadioNR].Value));
			okno.chUkrywajOdczytane.Checked = false;
			// Only the two Debowa rows remain.
			okno.cbSpisUlic.SelectedItem = "Debowa";
			okno.chFiltrujUlice.Checked = true;
			Assert.Equal(new[] { "12345679", "55555555" }, okno.gvOdczyty.Rows.Cast<DataGridViewRow>().Select(w => w.Cells[frmMain.colOdczytyRadioNR].Value));
			// sortowanie klikiem w naglowek "Nr" nie gubi wierszy ukrytych filtrem
			typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(okno.gvOdczyty,
				new object[] { new DataGridViewCellMouseEventArgs(frmMain.colOdczytyNr, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
			// The sort reorders odczytyTab itself, and rows that the street filter had hidden are
			// still there.
			Assert.Equal(5, okno.odczytyTab.Rows.Count);
			Assert.Equal(new[] { "55555555", "12345679", "12345678", "00054321", "00001234" }, okno.odczytyTab.Rows.Cast<System.Data.DataRow>().Select(r => r[frmMain.colOdczytyRadioNR]));
		}

		[Fact]
		public void LogOkresowyDopisujeWierszeZCzasem()
		{
			WczytajListe();
			Wstrzyknij(Fw24);
			okno.btPrzypiszOdczytyZBufora.PerformClick();
			okno.tabProgram.SelectedTab = okno.tabOProgramie;
			// The super-admin password is entered in the unlock field before the log is switched
			// on.
			okno.tbOdblokowanieDev.Text = okno.hasloSuperAdmin;
			string log = Plik("log.csv");
			okno.btWlaczLog.PerformClick();
			Assert.EndsWith("Log time", File.ReadAllLines(log, System.Text.Encoding.GetEncoding(1250))[0]);
			okno.nudInterwalLoga.Value = 1;
			// Waits for the header plus at least five timed rows; the interval was set to 1 just
			// before.
			Czekaj(() => File.ReadAllLines(log).Length > 5);
			string[] wiersz = File.ReadAllLines(log, System.Text.Encoding.GetEncoding(1250))[1].Split(';');
			Assert.Equal(new[] { "W-1", "00054321" }, wiersz.Take(2));
			// Log fields use the same indexes as the table columns.
			Assert.Equal(77.7.ToString(), wiersz[frmMain.colOdczytyWskazanieC]);
		}
	}
}
