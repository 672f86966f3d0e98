/*
 * Drives the main window frmMain through licence checks, user management, saved settings, exit,
 * update checks, the display-code decoder and service tools, asserting on controls, the comm
 * object and registry values under Klucz. Otworz opens a window and points its buffer file and
 * update folder into the test folder. Pokaz clears blokadaProgramu and selects tabs in the order
 * given, so tab-change handlers run as they would for a user. Dialog answers are supplied through
 * Odpowiedz or through handlers queued in odpowiedzi, and the texts the window shows are compared
 * through komunikaty.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	// Licencja, użytkownicy, ustawienia, wyjście, aktualizacja, dekoder i narzędzia serwisowe uruchamiane z okna programu.
	// Zadania za blokadą licencji test otwiera sam (blokadaProgramu = false).
	public class UstawieniaTests : Okno
	{
		public UstawieniaTests() : base("Ustawien", false)
		{
			// Each test starts with the AES key file setting pointing at a file inside the test
			// folder.
			Rejestr("AESKeysFile=" + folder + "k.keys");
		}

		public override void Dispose()
		{
			// ToList copies the matching forms first, because closing a form removes it from
			// Application.OpenForms while it is being enumerated.
			foreach (Form f in Application.OpenForms.OfType<formPodgladBuforow>().ToList()) f.Close();
			base.Dispose();
		}

		frmMain Otworz()
		{
			frmMain okno = NoweOkno();
			okno.Show();
			okno.plikBufora = folder + "bufor.buff";
			okno.folderAktualizacji = folder + "upd";
			return okno;
		}

		static void Pokaz(frmMain okno, params TabPage[] zakladki)
		{
			// While blokadaProgramu is set, a tab change falls back to another tab, as the licence
			// test checks, so it is cleared before selecting.
			okno.blokadaProgramu = false;
			// Each page is selected in its own parent TabControl, so outer tabs must be passed
			// before inner ones.
			foreach (TabPage zakladka in zakladki) ((TabControl)zakladka.Parent).SelectedTab = zakladka;
		}

		static char Nacisnij(Control pole, char znak)
		{
			KeyPressEventArgs args = new KeyPressEventArgs(znak);
			// OnKeyPress is protected, so reflection is used to run the control's KeyPress
			// handlers; the tests treat a returned '\0' as the character having been refused.
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pole, new object[] { args });
			return args.KeyChar;
		}

		[Fact]
		public void ZlyKluczOdrzuconyAWygaslaLicencjaZamykaProgram()
		{
			frmMain okno = Otworz();
			// Without a licence the activation button starts disabled and choosing the
			// configuration tab snaps back to tabStart.
			Assert.False(okno.btAktywacjaPodzielniki.Enabled);
			okno.tabProgram.SelectedTab = okno.tabKonfiguracja;
			Assert.Same(okno.tabStart, okno.tabProgram.SelectedTab);
			okno.tbKey1.Text = "1234";
			okno.tbKey2.Text = "5678";
			okno.tbKey3.Text = "9ABC";
			okno.tbKey4.Text = "DEF012";
			Assert.False(okno.btAktywacjaPodzielniki.Enabled);
			// In WinForms, PerformClick raises no Click on a disabled button, so the window must
			// remain locked with the activation panel visible.
			okno.btAktywacjaPodzielniki.PerformClick();
			Assert.True(okno.blokadaProgramu && okno.panelAktywacja.Visible);

			// An activated program with a licence date one day past and a 10 ms expiry timer makes
			// the next tick find the licence expired, after which the window disposes itself with
			// one message and leaves no buffer file.
			okno.aktywowanyProgram = true;
			okno.dataLicencjiPodzielniki = DateTime.Now.AddDays(-1);
			okno.timerTerminAktywacji.Interval = 10;
			Czekaj(() => okno.IsDisposed);
			Assert.True(okno.IsDisposed);
			Assert.Equal(new[] { "LICENCE EXPIRED, PROGRAM TERMINATED." }, komunikaty);
			Assert.False(File.Exists(okno.plikBufora));
		}

		[Fact]
		public void AdministratorUstalaHasloUzytkownikMaSwojeUprawnienia()
		{
			Rejestr("UserManagement=1");
			Zaloguj("Administrator", "admin1");
			frmMain okno = Otworz();
			string adminpwd = (string)Registry.CurrentUser.OpenSubKey(Klucz).GetValue("adminpwd");
			// The stored adminpwd must equal what Logowanie.Skrot produces from the password when
			// given the stored value back as its second argument.
			Assert.Equal(adminpwd, Logowanie.Skrot("admin1", adminpwd));
			Assert.Equal("Administrator", okno.labZalogowanyUzytkownik.Text);
			Assert.True(okno.btZarzadzanieUzytkownikami.Enabled);

			Pokaz(okno, okno.tabOProgramie);
			// The handler acts on the dialog opened by btWyloguj: it confirms the admin password,
			// adds user jan with the first two permission boxes, then cancels.
			odpowiedzi.Enqueue(f =>
			{
				Logowanie logowanie = (Logowanie)f;
				logowanie.tbHaslo.Text = "admin1";
				logowanie.tbNowyUzytkownik.Text = "jan";
				logowanie.tbNoweHaslo.Text = "j;1";
				logowanie.chUprawnienia[0].Checked = logowanie.chUprawnienia[1].Checked = true;
				logowanie.btDodaj.PerformClick();
				f.DialogResult = DialogResult.Cancel;
			});
			okno.btWyloguj.PerformClick();
			// The password contains ';' and must not appear in jan's value under Users; after the
			// cancel no programming right or user-management button remains.
			Assert.DoesNotContain("j;1", (string)Registry.CurrentUser.OpenSubKey(Klucz + @"\Users").GetValue("jan"));
			Assert.False(okno.uprawnienia_Programowanie || okno.btZarzadzanieUzytkownikami.Enabled);
			// With Zaloguj called first, the next btWyloguj click ends with jan logged in, holding
			// only programming and list editing.
			Zaloguj("jan", "j;1");
			okno.btWyloguj.PerformClick();
			Assert.Equal("jan", okno.labZalogowanyUzytkownik.Text);
			Assert.True(okno.uprawnienia_Programowanie && okno.uprawnienia_EdycjaList);
			Assert.False(okno.uprawnienia_ImportDanych || okno.uprawnienia_KonfiguracjaProgramu || okno.btZarzadzanieUzytkownikami.Enabled);
			okno.tabProgram.SelectedTab = okno.tabKonfiguracja;
			// Lacking the configuration right, the tab change falls back to the tab already shown.
			Assert.Same(okno.tabOProgramie, okno.tabProgram.SelectedTab);

			Zaloguj("Administrator", "admin1");
			okno.btWyloguj.PerformClick();
			// Answering Yes and then OK for the user-management button turns the feature off,
			// stored as UserManagement "0".
			Odpowiedz(DialogResult.Yes, DialogResult.OK);
			okno.btZarzadzanieUzytkownikami.PerformClick();
			Assert.Equal("0", Registry.CurrentUser.OpenSubKey(Klucz).GetValue("UserManagement"));
		}

		[Fact]
		public void UstawieniaZapisaneWracajaPoRestarcie()
		{
			frmMain okno = Otworz();
			// The radio choice reaches comm.typRadia at once, 1 for this choice and 0 for the
			// other, without saving.
			okno.rbRadiocraft.PerformClick();
			Assert.Equal(1, okno.comm.typRadia);
			okno.rbAmber.PerformClick();
			Assert.Equal(0, okno.comm.typRadia);

			Pokaz(okno, okno.tabOProgramie);
			okno.rbAngielski.Checked = true;
			okno.rbDOS.Checked = true;
			okno.chAutozapisOdczytow.Checked = true;
			// Turning off individual keys shows up after restart as chGlobalnyKluczAES checked.
			okno.chIndywidualneKluczeAES.Checked = false;
			okno.tbPlikKluczyAES.Text = folder + "klucze/inne.keys";
			okno.nudWielkoscBufora.Value = 3000;
			okno.nudKluczDeszyfrujacyOdczyty.Value = 4660;
			okno.tbFolderLogow.Text = folder;
			okno.chLogowanieBufora.Checked = true;
			okno.chSprawdzajUpdaty.Checked = true;
			okno.tbKeyAES.Text = "000102030405060708090A0B0C0D0E0F";
			okno.chNiezaznaczoneUkrywaj.Checked = true;
			// Moves the first selected export column to the end, which after restart is the entry
			// at index 66 starting with "00".
			okno.lbExportSelected.Items.Add(okno.lbExportSelected.Items[0]);
			okno.lbExportSelected.Items.RemoveAt(0);
			okno.btZapiszUstawienia.PerformClick();
			// Saving shows only the restart prompt; Dispose followed by Otworz stands in for the
			// restart that reloads the values.
			Assert.Equal(new[] { frmMain.ed("langZrestartujProgram") }, komunikaty);
			okno.Dispose();

			okno = Otworz();
			// English reads back as language index 1.
			Assert.Equal(1, okno.comm.wybranyJezyk);
			Assert.True(okno.rbAngielski.Checked && okno.rbDOS.Checked && okno.chAutozapisOdczytow.Checked && okno.chGlobalnyKluczAES.Checked);
			Assert.Equal(folder + "klucze/inne.keys", okno.comm.PlikKluczyAES);
			Assert.Equal(3000, okno.comm.rozmiarBufora);
			Assert.Equal(4660, okno.comm.DecodeKey);
			Assert.Equal(folder, okno.tbFolderLogow.Text);
			Assert.True(okno.chLogowanieBufora.Checked && okno.chSprawdzajUpdaty.Checked && okno.chNiezaznaczoneUkrywaj.Checked);
			Assert.StartsWith("00", (string)okno.lbExportSelected.Items[66]);
			// The hex text 00 through 0F is parsed into comm.AES_Key, so byte 15 holds 15.
			Assert.Equal(15, okno.comm.AES_Key[15]);
		}

		[Fact]
		public void WyjsciePytaONiezapisanaListeIZapisujeBuforOrazLog()
		{
			// Logging into the test folder is on, so the exit below must leave exactly one raw log
			// file there.
			Rejestr("Logging=1", "LogFolder=" + folder);
			frmMain okno = Otworz();
			// An unsaved list row plus one buffered reading make closing ask about the list first.
			okno.gvLista.Rows.Add("W1", "12345678", "", "", "", "", "", "");
			okno.comm.listaOdczytow.Clear();
			okno.comm.listaOdczytow.Add("123456782020-01-01 10:00:002E44B009");
			Odpowiedz(DialogResult.No);
			okno.Close();
			// Answering No to the unsaved-list question cancels the close and the window stays
			// alive.
			Assert.False(okno.IsDisposed);
			Assert.Equal(new[] { frmMain.ed("langAktualnaListaNiezapisana") }, komunikaty);

			Odpowiedz(DialogResult.Yes);
			okno.Close();
			Assert.True(okno.IsDisposed);
			// The buffer file keeps the reading as a line prefixed with "1:".
			Assert.Contains("1:123456782020-01-01 10:00:002E44B009", File.ReadAllLines(okno.plikBufora));
			Assert.Single(Directory.GetFiles(folder, "Log *.raw"));
		}

		// Serwer podaje wersję z pierwszego segmentu adresu: nowsza jest proponowana (odpowiedź "Nie" zamyka program), ta sama nie.
		[Fact]
		public void SprawdzenieAktualizacjiPobieraWersjeZSerwera()
		{
			// Port 0 lets the system choose a free port, which is released and reused for the
			// HttpListener prefix.
			TcpListener wolny = new TcpListener(IPAddress.Loopback, 0);
			wolny.Start();
			int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
			wolny.Stop();
			using (HttpListener serwer = new HttpListener())
			{
				serwer.Prefixes.Add("http://127.0.0.1:" + port + "/");
				serwer.Start();
				AsyncCallback odpowiedz = w =>
				{
					HttpListenerContext zapytanie = serwer.EndGetContext(w);
					byte[] tresc = Encoding.ASCII.GetBytes(zapytanie.Request.Url.Segments[1].TrimEnd('/') + "\r\n");
					zapytanie.Response.OutputStream.Write(tresc, 0, tresc.Length);
					zapytanie.Response.Close();
				};
				// Each BeginGetContext serves one request, one per loop pass.
				serwer.BeginGetContext(odpowiedz, null);
				serwer.BeginGetContext(odpowiedz, null);
				// Only one answer is queued because only the newer version may raise the question,
				// which No answers.
				Odpowiedz(DialogResult.No);
				// The first version is above the build's, the second equals the assembly version;
				// each check writes the version it read to GE7Tool_version.txt in the update
				// folder.
				foreach (string wersja in new[] { "9.0.0.0", typeof(frmMain).Assembly.GetName().Version.ToString() })
				{
					frmMain okno = Otworz();
					okno.update_patch_pl = "http://127.0.0.1:" + port + "/" + wersja + "/";
					// The window is still alive right after this private call, so the check
					// finishes later and Czekaj waits for it.
					typeof(frmMain).GetMethod("sprawdz_nowsza_wersje", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(okno, null);
					Assert.False(okno.IsDisposed);
					Czekaj(() => okno.IsDisposed);
					Assert.Equal(wersja, File.ReadAllText(okno.folderAktualizacji + "\\GE7Tool_version.txt").Trim());
				}
				// The prompt text joins the two translated texts around the offered version.
				Assert.Equal(new[] { frmMain.ed("langWykrytoNowszaWersje") + " (9.0.0.0), " + frmMain.ed("langCzyPobracIUruchomicInstalator") }, komunikaty);

				// "Tak", ale pakietu nie da się pobrać (serwer już nie odpowiada): bez instalatora (msiexec.exe, którego tu nie ma), program się zamyka
				serwer.BeginGetContext(odpowiedz, null);
				frmMain bezPakietu = Otworz();
				bezPakietu.update_patch_pl = "http://127.0.0.1:" + port + "/9.0.0.0/";
				// The handler moves the address to port 1 only when the prompt opens, so the
				// version query succeeds and just the package fetch fails.
				odpowiedzi.Enqueue(f => { bezPakietu.update_patch_pl = "http://127.0.0.1:1/"; f.DialogResult = DialogResult.Yes; });
				typeof(frmMain).GetMethod("sprawdz_nowsza_wersje", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bezPakietu, null);
				Czekaj(() => bezPakietu.IsDisposed);
			}
		}

		[Fact]
		public void DekoderKoduWyswietlaczaSprawdzaDaneIDekoduje()
		{
			frmMain okno = Otworz();
			Pokaz(okno, okno.tabOProgramie);
			Assert.False(okno.btDekodujOdczyt.Enabled);
			// 'a' is refused in the number field and 'g' in the code field.
			Assert.Equal('\0', Nacisnij(okno.tbDecoderAllocNr, 'a'));
			Assert.Equal('\0', Nacisnij(okno.tbDecoderCode, 'g'));
			okno.tbDecoderAllocNr.Text = "2600123";
			okno.tbDecoderCode.Text = "hF7C0";
			// A seven-digit number keeps decoding disabled; the eight-digit one below enables it.
			Assert.False(okno.btDekodujOdczyt.Enabled);
			okno.tbDecoderAllocNr.Text = "26001234";
			okno.rbFW26decoder.Checked = true;
			okno.btDekodujOdczyt.PerformClick();
			// With FW26 chosen, code hF7C0 for number 26001234 decodes to 123.4, written in the
			// current culture's number format.
			Assert.Equal((123.4).ToString(), okno.tbReading.Text);
			okno.tbDecoderCode.Text = "h";
			// A bare "h" is not a valid code, so the button turns off again.
			Assert.False(okno.btDekodujOdczyt.Enabled);
			okno.tbDecoderCode.Text = "0000F7C0";
			// At eight characters the code field refuses another key.
			Assert.Equal('\0', Nacisnij(okno.tbDecoderCode, '1'));
		}

		[Fact]
		public void ListyKolumnEksportuKompletnosciISzerokosci()
		{
			frmMain okno = Otworz();
			Pokaz(okno, okno.tabKonfiguracja, okno.tabKonfiguracjaZapisuOdczytow);
			string piata = (string)okno.lbExportSelected.Items[5];
			okno.lbExportSelected.SelectedIndex = 5;
			// btNaLewo removes the selected export column; btNaPrawo puts the one chosen in
			// lbExportAll back at index 5, then one step down and two up leave it at index 4.
			okno.btNaLewo.PerformClick();
			Assert.DoesNotContain(piata, okno.lbExportSelected.Items.Cast<string>());
			okno.lbExportAll.SelectedItem = piata;
			okno.btNaPrawo.PerformClick();
			Assert.Equal(piata, okno.lbExportSelected.Items[5]);
			okno.btWDol.PerformClick();
			Assert.Equal(piata, okno.lbExportSelected.Items[6]);
			okno.btDoGory.PerformClick();
			okno.btDoGory.PerformClick();
			Assert.Equal(piata, okno.lbExportSelected.Items[4]);

			Pokaz(okno, okno.tabKompletnoscOdczytow);
			okno.lbWszystkieKolumnyDoUkrywania.SelectedItem = okno.lbWszystkieKolumnyDoUkrywania.Items.Cast<string>().First(k => k.StartsWith("12"));
			okno.btKompletnoscNaPrawo.PerformClick();
			// Column 12 joins the hidden list ahead of 29, 31, 41 and 53, and byte 12 is added to
			// listaKompletnosci; moving it back removes it.
			Assert.Equal(new[] { "12", "29", "31", "41", "53" }, okno.lbWybraneDoUkrywania.Items.Cast<string>().Select(k => k.Substring(0, 2)));
			Assert.Contains((byte)12, okno.listaKompletnosci.Cast<byte>());
			okno.lbWybraneDoUkrywania.SelectedIndex = 0;
			okno.btKompletnoscNaLewo.PerformClick();
			Assert.DoesNotContain((byte)12, okno.listaKompletnosci.Cast<byte>());

			Pokaz(okno, okno.tabOdczyt);
			okno.gvOdczyty.Columns[3].Width = 150;
			okno.btZapiszKonfiguracjeSzerokosciKolumn.PerformClick();
			// Widths are saved in column order as a ';'-separated list, and restoring sets column
			// 3 to 100 rather than the saved 150.
			Assert.Equal("150", Registry.CurrentUser.OpenSubKey(Klucz).GetValue("columnsWidths").ToString().Split(';')[3]);
			okno.btPrzywrocKonfiguracjeSzerokosciKolumn.PerformClick();
			Assert.Equal(100, okno.gvOdczyty.Columns[3].Width);
		}

		[Fact]
		public void HaslaOdslaniajaNarzedziaSerwisowe()
		{
			frmMain okno = Otworz();
			Pokaz(okno, okno.tabOProgramie);
			okno.tbOdblokowanieDev.Text = okno.hasloAdmin;
			// The admin password shows the coefficient programming tab and sets only admin mode;
			// the super-admin password adds super mode and a nudRKPodstep minimum of 5.
			Assert.Contains(okno.tabProgramowanieWspolczynnikow, okno.tabProgram.TabPages.Cast<TabPage>());
			Assert.True(okno.comm.TrybAdministrator && !okno.comm.TrybSuperAdministrator);
			okno.tbOdblokowanieDev.Text = okno.hasloSuperAdmin;
			Assert.True(okno.comm.TrybSuperAdministrator);
			Assert.Equal(5, okno.nudRKPodstep.Minimum);
			okno.tbOdblokowanieDev.Text = "showbuf";
			// Adding a trailing space opens no second preview; after closing it, "showbuf" opens
			// one again, and admin mode is off since the field holds other text.
			okno.tbOdblokowanieDev.Text = "showbuf ";
			Assert.Single(Application.OpenForms.OfType<formPodgladBuforow>()).Close();
			okno.tbOdblokowanieDev.Text = "showbuf";
			Assert.Single(Application.OpenForms.OfType<formPodgladBuforow>());
			Assert.False(okno.comm.TrybAdministrator);

			okno.tbOdblokowanieDev.Text = "MarekZ";
			// Another service word shows the OMS key generator.
			Assert.True(okno.groupBoxOMSKeyGen.Visible);
			okno.tbSerialNo.Text = "26001234";
			okno.btOMSKeyGenerate.PerformClick();
			// An eight-digit serial is read as hex, 26001234 as 0x26001234, and the generated key
			// replaces the serial text; a shorter serial gives an error text instead.
			Assert.Equal(okno.comm.ByteToHex(okno.comm.getBrireraAESKey(0x26001234)), okno.tbSerialNo.Text);
			okno.tbSerialNo.Text = "123";
			okno.btOMSKeyGenerate.PerformClick();
			Assert.Equal("Serial must be 8 digit number", okno.tbSerialNo.Text);

			okno.tbKeyAES.Text = "000102030405060708090A0B0C0D0E0F";
			byte[] jawne = Enumerable.Range(0, 16).Select(i => (byte)(i * 3)).ToArray(), szyfr;
			using (Aes aes = Aes.Create())
			{
				aes.Padding = PaddingMode.None;
				// The test encrypts one block itself with the key from tbKeyAES and an IV of frame
				// header bytes followed by eight 0x21 bytes, then appends it after 30 header
				// characters.
				szyfr = aes.CreateEncryptor(okno.comm.AES_Key, okno.comm.HexToByte("B009 34120026 53 08 2121212121212121")).TransformFinalBlock(jawne, 0, 16);
			}
			string ramka = "1E44B0093412002653087A21000000" + okno.comm.ByteToHexWithoutSpace(szyfr);
			okno.tbSerialNo.Text = ramka;
			okno.btDecodeReading.PerformClick();
			// btDecodeReading keeps the 30-character header and replaces the cipher block with the
			// plain bytes.
			Assert.Equal(ramka.Substring(0, 30) + okno.comm.ByteToHexWithoutSpace(jawne), okno.tbSerialNo.Text);

			// Several unlock words are joined in one text, opening the date tool, the decode test
			// and the start-threshold group together.
			okno.tbOdblokowanieDev.Text = okno.hasloSuperAdmin + "9888" + okno.hasloProgi;
			Pokaz(okno, okno.tabKonfiguracja, okno.tabKonfiguracjaPodstawowa);
			okno.devPodajDate.PerformClick();
			Assert.Equal("2016-02-02", okno.devPodajDate.Text);
			okno.tbCipheredString.Text = ramka + "A1A2";
			okno.devDecodeTest.PerformClick();
			// devDecodeTest decrypts the block and carries the trailing A1A2 through unchanged;
			// spaces in its output are removed before comparing.
			Assert.Equal(okno.comm.ByteToHexWithoutSpace(jawne) + "A1A2", okno.tbCipheredString.Text.Replace(" ", "").Substring(30));
			okno.tbCipheredString.Text = "1E44";
			okno.devDecodeTest.PerformClick();
			// Input as short as "1E44" yields "wrong data" instead of a decode.
			Assert.Equal("wrong data", okno.tbCipheredString.Text);

			Pokaz(okno, okno.tabProgramowanie, okno.tabParametryPracy);
			Assert.True(okno.grProgStartu.Visible);
			Pokaz(okno, okno.tabOdczyt);
			DataRow wiersz = okno.odczytyTab.NewRow();
			wiersz[frmMain.colOdczytySredniaTempOtoczeniaSTO] = "21.5";
			okno.odczytyTab.Rows.Add(wiersz);
			DataRow historia = okno.odczytyTab.NewRow();
			// Monthly values 17, 17.5 up to 22.5 sum to 237, so their mean is 19.75.
			for (int m = 0; m < 12; m++) historia[frmMain.colSredniaTempKomfortuMiesiecznieSTO13 + m] = (17 + m / 2.0).ToString();
			okno.odczytyTab.Rows.Add(historia);
			// btRecalculateTU rewrites the existing average with two decimals and fills the yearly
			// average of the history row from its twelve months.
			okno.btRecalculateTU.PerformClick();
			Assert.Equal((21.5).ToString("0.00"), wiersz[frmMain.colOdczytySredniaTempOtoczeniaSTO]);
			Assert.Equal((19.75).ToString(), historia[frmMain.colSredniaTempOtoczeniaSTOU]);
			// CSV serwisowy (btLoad): ostatni wiersz bez konca linii tez trafia do bufora
			Wybierz(Plik("serwis.csv", "naglowek\r\n12345678;" + new string('0', 70)));
			okno.btLoad.PerformClick();
			// The loaded row becomes the last buffer entry, starting with the serial and " | "
			// separators.
			Assert.StartsWith("12345678 | 00 | ", okno.comm.listaOdczytow.Cast<string>().Last());
		}
	}
}
