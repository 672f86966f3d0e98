/*
 * Runs IR reading and divider programming through the main window. On the far end of a socat pty
 * pair sits an IrHead process that keeps the divider's values in a key=value state file. Tests
 * check programming both by reading that file and by reading the device again through the window.
 * Glowica has to run before the port is opened, and Dispose closes the IR port first, then stops
 * the processes it started and deletes the pty links.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	// Odczyt IR i programowanie podzielnikow z okna programu; glowica IR to zastepnik stubs/IrHead na parze pty (socat).
	public class OdczytIRTests : Okno
	{
		/// <summary>
		/// Every socat and head process started by Glowica, so Dispose can stop them.
		/// </summary>
		readonly List<Process> procesy = new List<Process>();
		/// <summary>
		/// port is the near link path and stays null in tests that never call Glowica; Dispose
		/// checks for that. stan is the head's state file.
		/// </summary>
		string port, stan;

		public OdczytIRTests() : base("OdczytIR")
		{
			Rejestr("AESKeysFile=" + Plik("klucze.keys", ""));
		}

		public override void Dispose()
		{
			// The port is closed first so that the processes on the other end can finish before
			// they are killed.
			okno.comm.ClosePortIR();
			okno.Dispose();
			foreach (Process p in procesy)
			{
				try
				{
					p.Kill();
				}
				catch (InvalidOperationException)
				{
					// socat i glowica koncza sie same po zamknieciu portu IR
				}
				// Kill throws InvalidOperationException for a process that has already exited, so
				// the catch lets every process be waited for.
				p.WaitForExit();
			}
			if (port != null)
			{
				File.Delete(port);
				File.Delete(port + "_far");
			}
			base.Dispose();
		}

		// Para pty: strona programu "port"; z glowica zastepcza po drugiej stronie, gdy podano jej stan (klucz=wartosc).
		void Glowica(string stanPodzielnika)
		{
			port = "/tmp/ge7t_ir_" + Guid.NewGuid().ToString("N").Substring(0, 8); // poza folderem dialogow plikow: Mono czyta pliki w nich pokazane
			string daleko = port + "_far";
			procesy.Add(Process.Start("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + daleko));
			Czekaj(() => File.Exists(port) && File.Exists(daleko));
			// With no state given, only the pty pair exists and nothing answers on the far end.
			if (stanPodzielnika == null) return;
			// The path is five directories up from the test output folder. The head is built only
			// when its exe is missing.
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/IrHead"));
			string exe = Path.Combine(stubs, "bin/Debug/net48/IrHead.exe");
			if (!File.Exists(exe))
				Process.Start("dotnet", "build -v q \"" + stubs + "\"").WaitForExit();
			stan = Plik("stan.txt", stanPodzielnika);
			Process glowica = Process.Start(new ProcessStartInfo("mono", exe + " " + daleko + " " + stan) { UseShellExecute = false, RedirectStandardOutput = true });
			procesy.Add(glowica);
			// Blocks until the head writes its first output line, so no request is sent before it
			// is listening.
			glowica.StandardOutput.ReadLine();
		}

		void OtworzPortIR()
		{
			okno.tabProgram.SelectedTab = okno.tabOdczytIR;
			okno.cboPortIR.Text = port;
			okno.btWlaczIR.PerformClick();
		}

		string Wartosc(int kolumna)
		{
			// Commas become dots so that decimal cells compare the same under cultures that use a
			// decimal comma.
			return okno.gvOdczytIR[kolumna, 0].Value.ToString().Replace(',', '.');
		}

		/// <summary>
		/// The base divider state. Tests replace WARIANT or STATUS, or append keys, to get other
		/// cases.
		/// </summary>
		const string Podzielnik = "FW=2.9\nWARIANT=0\nSERIAL=10777777\nSTATUS=0\nDOP=2024-03-05\nUC=512.3\nUC1=500.1\nSTO1=22.40\nUC13=77.7\nSTO13=19.90\n" +
			"DROR_D=1\nDROR_M=6\nDZOR_D=31\nDZOR_M=5\nRKP_OKRES=60\nRKP_MIES=10\n";

		[Fact]
		public void OdczytIRWKolumnachTabeliAutozapisIPrzypisanieDoOdczytow()
		{
			Glowica(Podzielnik);
			Start(okno.tabOdczytIR);
			okno.btOdczytIR.PerformClick();
			// Reading while the port is closed gives one message and nothing else.
			Assert.Equal(frmMain.ed("langWlaczPortIRboWylaczonyJest"), komunikaty.Single());
			OtworzPortIR();
			Assert.False(okno.btWlaczIR.Enabled);
			// Opening the port disables its button and stores the port path in the registry.
			Assert.Equal(port, Registry.CurrentUser.OpenSubKey(Klucz).GetValue("LastOpenedIRPort"));

			string plik = Path.Combine(folder, "ir.csv");
			Wybierz(plik);
			// The (still empty) table is saved to ir.csv first, so with autosave on the new
			// reading becomes the file's second line.
			okno.btZapiszGvOdczytyIR.PerformClick();
			okno.chAutozapisWlacz.Checked = true;
			okno.btOdczytIR.PerformClick();
			Czekaj(() => okno.gvOdczytIR.RowCount == 1);
			// Each value is checked in the grid column given at the same position in the index
			// array.
			Assert.Equal(new[] { "10777777", "OK", "2.9", "2024-03-05", "512.3", "60", "10", "500.1", "77.7", "22.40", "19.90" },
				new[] { 1, 3, 5, 8, 33, 57, 62, 125, 138, 151, 164 }.Select(k => Wartosc(k)));
			Assert.Contains(frmMain.ed("langIRDataAktualnaWartoscWskazaniaC").Replace(":", "") + ": 512", okno.rtbOdczytIR.Text);
			Assert.StartsWith("10777777;", File.ReadAllLines(plik)[1]);

			okno.gvLista.Rows.Add("W1", "10777777", "", "", "", "", "", "");
			okno.tabProgram.SelectedTab = okno.tabOdczyt;
			okno.btWczytaj.PerformClick();
			okno.btOdczytIROdczyty.PerformClick();
			// With a list row that has the same number, the IR reading is assigned to the readings
			// table, and a second IR row is added.
			Czekaj(() => okno.btOdczytIROdczyty.Text == "OK");
			Assert.Equal(2, okno.gvOdczytIR.RowCount);
			int[] kolumny = { frmMain.colOdczytyStatus, frmMain.colWersjaPodzielnika, frmMain.colOdczytyDOPlomba, frmMain.colOdczytyWskazanieC,
				frmMain.colOdczytyWskazaniePoprzedniOkresUCN, frmMain.colWskazanieMiesieczneUC13, frmMain.colOdczytySredniaTempOtoczeniaSTON,
				frmMain.colSredniaTempKomfortuMiesiecznieSTO13, frmMain.colOdczytyOkresRozliczeniowy };
			// The billing period "1/6 - 31/5" is built from DROR_D/DROR_M and DZOR_D/DZOR_M.
			string[] przypisane = { "OK", "2.9", "2024-03-05", "512.3", "500.1", "77.7", "22.40", "19.90", "1/6 - 31/5" };
			Assert.Equal(przypisane, kolumny.Select(k => okno.odczytyTab.Rows[0][k].ToString().Replace(',', '.')));
			okno.odczytyTab.Rows[0][frmMain.colOdczytyWskazanieC] = "";
			okno.btPrzypiszWszystkie.PerformClick();
			Assert.Equal("512.3", okno.odczytyTab.Rows[0][frmMain.colOdczytyWskazanieC].ToString().Replace(',', '.'));
			// Blanking the DROR day in IR row 1 leaves the period without a day, showing that the
			// assignment uses that row.
			okno.gvOdczytIR[okno.gvOdczytIR.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == frmMain.ed("langIRDataDzienRozpOkresuRozlDROR")).Index, 1].Value = null;
			okno.btPrzypiszWszystkie.PerformClick();
			Assert.Equal("/6 - 31/5", okno.odczytyTab.Rows[0][frmMain.colOdczytyOkresRozliczeniowy]);

			okno.tabProgram.SelectedTab = okno.tabOdczytIR;
			okno.gvOdczytIR.Rows[1].Selected = true;
			Odpowiedz(DialogResult.Yes);
			// Deletes the selected IR row after the Yes answer.
			okno.btUsunOdczytyIRZTabeli.PerformClick();
			Assert.Equal(1, okno.gvOdczytIR.RowCount);
			okno.btWylaczPortIR.PerformClick();
			Assert.True(okno.comm.PortIRIsClosed() && okno.btWlaczIR.Enabled);
		}

		[Fact]
		public void KonfiguracjaZaprogramowanaWidacJaWDrugimOdczycieAKluczOMSWPliku()
		{
			// With WARIANT=2 and OMS, individual keys, a new serial, a new RKP period and a
			// correction factor all set, one programming run writes all of them.
			Glowica(Podzielnik.Replace("WARIANT=0", "WARIANT=2"));
			Start(okno.tabProgramowanie);
			OtworzPortIR();
			okno.tabProgram.SelectedTab = okno.tabProgramowanie;
			okno.rbFW29.Checked = true;
			okno.rbOMS.Checked = true;
			okno.chIndywidualneKluczeAES.Checked = true;
			okno.chPrzypiszNowyNrSeryjny.Checked = true;
			okno.mtbNumerSeryjny.Text = "12345678";
			okno.chAktualizacjaRKP.Checked = true;
			okno.nudRKPodstep.Value = 120;
			okno.chAktualizacjaWspKor.Checked = true;
			okno.nudMocReferencyjna.Value = 1000;
			// 750 / 1000 gives the factor 0.75 that appears as WMM in the state file.
			okno.nudMocGrzejnika.Value = 750;
			okno.chFactoryMode.Checked = true;
			okno.plikAktualnejListy = Path.Combine(folder, "fabryka.15t");
			okno.btProgramowanie.PerformClick();
			Czekaj(() => okno.rtbStatusProgramowania.Text.StartsWith("12345678: " + frmMain.ed("langProgramowaniePomyslne")));
			Assert.False(okno.timerTimeoutProgramowania.Enabled);
			Assert.Equal("12345678", okno.mtbNumerSeryjny.Text);
			Assert.Equal("12345678", okno.gvLista[1, 0].Value);
			// Factory mode appends the new serial to the list and saves it to fabryka.15t with an
			// empty first field.
			Assert.StartsWith(";12345678;", File.ReadAllLines(okno.plikAktualnejListy)[2]);
			string[] stanPo = File.ReadAllLines(stan);
			Assert.Contains("SERIAL=12345678", stanPo);
			Assert.Contains("RKP_OKRES=120", stanPo);
			Assert.Contains("WMM=0.75", stanPo);
			// The keys file holds one line: the new serial followed by the head's AESKEY value.
			Assert.Equal(new[] { "12345678;" + stanPo.Single(l => l.StartsWith("AESKEY=")).Substring(7) }, File.ReadAllLines(okno.comm.PlikKluczyAES));

			okno.tabProgram.SelectedTab = okno.tabOdczytIR;
			okno.btOdczytIR.PerformClick();
			Czekaj(() => okno.gvOdczytIR.RowCount == 1);
			Assert.Equal(new[] { "12345678", "2.9 OMS", "0.75", "120" }, new[] { 1, 5, 54, 57 }.Select(k => Wartosc(k)));
		}

		[Fact]
		public void ZmianaFirmwareOgofwpWidacWKolejnymOdczycie()
		{
			Glowica(Podzielnik);
			Start(okno.tabProgramowanie);
			OtworzPortIR();
			okno.tabProgram.SelectedTab = okno.tabProgramowanie;
			okno.rbFW22.Checked = true;
			// With FW22 selected, entering this code changes the head's firmware without pressing
			// the programming button. The next reading shows version 2.2.
			okno.tbOdblokowanieDev.Text = "ogofwp";
			Czekaj(() => File.ReadAllLines(stan).Contains("FW=2.2"));
			okno.tabProgram.SelectedTab = okno.tabOdczytIR;
			okno.btOdczytIR.PerformClick();
			Czekaj(() => okno.gvOdczytIR.RowCount == 1);
			Assert.Equal("2.2", Wartosc(5));
		}

		[Fact]
		public void OdmowyProgramowaniaKalkulatorWspolczynnikaILegenda()
		{
			Glowica(null);
			Start(okno.tabProgramowanie);
			// Refusal 1: the port is closed.
			okno.btProgramowanie.PerformClick();
			OtworzPortIR();
			okno.tabProgram.SelectedTab = okno.tabProgramowanie;
			okno.rbOMS.Checked = okno.chIndywidualneKluczeAES.Checked = true;
			// Refusal 2 comes from OMS with individual keys and no keys file. Switching to radio
			// afterwards keeps that refusal from repeating.
			okno.comm.PlikKluczyAES = ""; // jeszcze bez pliku kluczy
			okno.btProgramowanie.PerformClick();
			okno.rbRadio.Checked = true;

			okno.tabParametry.SelectedTab = okno.tabParametryPracy;
			if (!okno.grMoceDoWspolczynnika.Visible) okno.btObliczWsp.PerformClick(); // przycisk pokazuje i chowa kalkulator
			okno.nudMocReferencyjna.Value = 1000;
			okno.nudMocGrzejnika.Value = 2500;
			// 2500 / 1000 gives 2, and programming is refused with the factor at that value.
			Assert.Equal(2, okno.nudWMM.Value);
			okno.btProgramowanie.PerformClick();
			okno.nudMocGrzejnika.Value = 500;
			// At 500 / 1000 = 0.5 the warning label stays hidden.
			Assert.Equal(0.5m, okno.nudWMM.Value);
			Assert.False(okno.labSkorygujMoce.Visible);

			// An RKP window from hour 0 to hour 0 every day gives the battery refusal and shows
			// pbBattery.
			okno.nudRKPodgodz.Value = okno.nudRKPdogodz.Value = 0;
			okno.cbRKPdnitygodnia.Text = okno.ed("langDniTygodniaCodziennie");
			okno.btProgramowanie.PerformClick();
			// Exactly four messages are shown, in this order, and the programming timeout timer
			// never starts.
			Assert.Equal(new[] { "langWlaczPortIRboWylaczonyJest", "langProgramowanieNiemozliwe", "langObliczWspProgramowanieNiemozliwe", "lang_ProgramowanieNiemozliweBateria" }.Select(k => frmMain.ed(k)), komunikaty);
			Assert.True(okno.pbBattery.Visible);
			Assert.False(okno.timerTimeoutProgramowania.Enabled);

			string legenda = null;
			odpowiedzi.Enqueue(f =>
			{
				// The legend dialog has a single TextBox. Its text must equal ZestawKomunikatow
				// with "\n" turned into the platform newline.
				legenda = f.Controls.OfType<TextBox>().Single().Text;
				f.Close();
			});
			okno.tabParametry.SelectedTab = okno.tabTransmisjaPodstawowa;
			okno.btWyswietlLegende.PerformClick();
			Assert.Equal(okno.ZestawKomunikatow().Replace("\n", Environment.NewLine), legenda);
		}

		[Fact]
		public void WspolczynnikiLokaliZeSpisuIKasowanieAlarmuOtwarcia()
		{
			// The head starts with a nonzero STATUS so that resetting the alarm can be seen in its
			// state file.
			Glowica(Podzielnik.Replace("STATUS=0", "STATUS=256"));
			Start(okno.tabOdczytIR);
			OtworzPortIR();
			okno.tbOdblokowanieDev.Text = okno.hasloAdmin;
			okno.tabProgram.SelectedTab = okno.tabProgramowanie;
			okno.rbFW29.Checked = true;
			okno.tabProgram.SelectedTab = okno.tabProgramowanieWspolczynnikow;
			string spis = Path.Combine(folder, "wsp.csv");
			// The list is written in UTF-16 and mixes decimal commas, dots and one invalid value.
			// All three rows still load.
			File.WriteAllText(spis, "Lokal;Ulica;Nr;WMG;WMM\r\n1;Polna;7;1,5;0,75\r\n2;Polna;9;1.25;1.5\r\n3;Polna;11;abc;1\r\n", Encoding.Unicode);
			Wybierz(spis);
			okno.btWspolczynnikiWczytajSpis.PerformClick();
			Assert.Equal(3, okno.gvWspolczynniki.RowCount);
			okno.gvWspolczynniki.CurrentCell = okno.gvWspolczynniki[0, 2];
			// The current cell moves to row 2 and then to row 1, so the row programmed is the one
			// holding 1.25 and 1.5.
			okno.gvWspolczynniki.CurrentCell = okno.gvWspolczynniki[0, 1];
			okno.btWspolczynnikiProgramuj.PerformClick();
			Czekaj(() => "10777777 OK".Equals(okno.gvWspolczynniki[okno.colWspolczynnikiStatus.Index, 1].Value));
			Assert.Contains("WMG=1.25", File.ReadAllLines(stan));
			Assert.Contains("WMM=1.5", File.ReadAllLines(stan));
			string wynik = Path.Combine(folder, "wsp_status.csv");
			Wybierz(wynik);
			okno.btWspolczynnikiZapiszSpis.PerformClick();
			Assert.Equal("2;Polna;9;1.25;1.5;10777777 OK", File.ReadAllLines(wynik)[2]);

			okno.btResetOpenAlarm.PerformClick();
			Czekaj(() => okno.rtbStatusProgramowania.Text.Contains(frmMain.ed("langUsunietoAlarmOtwarcia")));
			Assert.Contains("STATUS=0", File.ReadAllLines(stan));
			// Resetting the alarm clears STATUS and sets DOP to "-".
			Assert.Contains("DOP=-", File.ReadAllLines(stan));
		}

		[Fact]
		public void UstawieniaProgramowaniaWRejestrzeIPlikuOrazDomyslne()
		{
			Start(okno.tabProgramowanie);
			okno.nudRKPodstep.Value = 120;
			okno.tbNazwaKonfiguracji.Text = "Blok A";
			okno.btZachowajUstawieniaProgramowania.PerformClick();
			// The saved configuration appears as "01 Blok A ..." in the list and as confsettings1
			// in the registry.
			Assert.StartsWith("01 Blok A ", okno.cbListaKonfiguracji.Items[0].ToString());
			RegistryKey rejestr = Registry.CurrentUser.OpenSubKey(Klucz);
			string zapisana = (string)rejestr.GetValue("confsettings1");
			okno.nudRKPodstep.Value = 60;
			okno.cbListaKonfiguracji.SelectedIndex = 0;
			// Selecting the saved entry brings back the 120 it holds.
			Assert.Equal(120, okno.nudRKPodstep.Value);

			string plik = Path.Combine(folder, "ustawienia.acfgs");
			Wybierz(plik);
			okno.btZapiszKonfiguracjeDoPliku.PerformClick();
			// The export is a single Unicode line: "GE726:" followed by the registry value.
			Assert.Equal(new[] { "GE726:" + zapisana }, File.ReadAllLines(plik, Encoding.Unicode));
			okno.btUsunWybranaKonfiguracje.PerformClick();
			Assert.Empty(okno.cbListaKonfiguracji.Items);
			Assert.Null(rejestr.GetValue("confsettings1"));
			Wybierz(plik);
			// Importing the file restores both the list entry and the registry value after
			// deletion.
			okno.btWczytajKonfiguracjeZPliku.PerformClick();
			Assert.Single(okno.cbListaKonfiguracji.Items);
			Assert.Equal(zapisana, rejestr.GetValue("confsettings1"));

			okno.btZapamietajParametry.PerformClick();
			okno.btPrzywrocDomyslneParametryProgramowania.PerformClick();
			// Restoring defaults sets the period to 30 in this window only. A new window shows the
			// 120 stored by btZapamietajParametry.
			Assert.Equal(30, okno.nudRKPodstep.Value);
			using (frmMain nowe = NoweOkno())
			{
				nowe.Show();
				Assert.Equal(120, nowe.nudRKPodstep.Value);
			}
		}

		[Fact]
		public void AutoOdczytCzytaRazZaRazemAzDoWylaczenia()
		{
			Glowica(Podzielnik + "TMIN=#\nRKP_OD=07:00:00\nRKP_MOC=197\n");
			Start(okno.tabOdczytIR);
			OtworzPortIR();
			okno.tbOdblokowanieDev.Text = okno.hasloAdmin;
			okno.chDublowanie.Checked = true;
			// Each auto read adds an IR row. A second click stops timerNaciskacz.
			okno.btAutoClick.PerformClick();
			Czekaj(() => okno.gvOdczytIR.RowCount >= 2);
			okno.btAutoClick.PerformClick();
			Assert.False(okno.timerNaciskacz.Enabled);
			// TMIN "#" and RKP_OD are shown as stored. The transmit power column shows "10 dBm"
			// for RKP_MOC=197.
			Assert.Equal(new[] { "-", "#", "07:00:00", "10 dBm" }, new[] { 9, 10, 58, 64 }.Select(k => Wartosc(k)));
		}

		[Fact]
		public void AutoProgramowanieProgramujeRazZaRazemAzDoWylaczenia()
		{
			Glowica(Podzielnik + "ATK=31.40\n");
			Start(okno.tabOdczytIR);
			OtworzPortIR();
			okno.tbOdblokowanieDev.Text = okno.hasloSuperAdmin;
			okno.rbFW29.Checked = okno.chAktualizacjaRKP.Checked = true;
			okno.nudRKPodstep.Value = 120;
			okno.btAutoProgramowanie.PerformClick();
			// status "ATT=.. ATK=.." po odpowiedzi glowicy, czyli po zapisie jej stanu
			string atk = "ATK=" + 31.4.ToString("0.00");
			Czekaj(() => okno.rtbStatusProgramowania.Text.Contains(atk) && File.ReadAllText(stan).Contains("RKP_OKRES=120"));
			// Changing the period during the run appears in the state file on a later cycle, so
			// each cycle programs the value the control holds at that moment.
			okno.nudRKPodstep.Value = 90;
			Czekaj(() => okno.rtbStatusProgramowania.Text.Contains(atk) && File.ReadAllText(stan).Contains("RKP_OKRES=90"));
			okno.btAutoProgramowanie.PerformClick();
			// A second click stops timerAutoProgramowanie.
			Assert.False(okno.timerAutoProgramowanie.Enabled);
		}
	}
}
