/*
 * Startup and basic actions of the main form. frmMain_Load runs once when the form loads and fixes
 * the order of setup. It creates the data folders, builds the grids and port lists, reads or seeds
 * the per-user registry settings and language, then checks activation against the machine's
 * network adapter IDs, runs the optional user login, and finally locks programming controls if
 * needed. Most settings are read from the kluczRejestru registry key, and a missing value falls
 * back to a default through empty catch blocks. The click handlers open the serial port, which
 * stores the port for the next start, and import or save the meter list in gvLista.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Net;
using System.IO.Ports;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Management;
using System.Net.NetworkInformation;

namespace PCComm
{
	/// <summary> Main application form. </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Load handler. Order matters here: port lists must be filled before the saved port is
		/// restored, and gvOdczyty's headers must be set before they are copied into the export
		/// lists. Registry values it reads without a try block rely on the key having been seeded
		/// on an earlier run or just below.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			formaProgres = new FProgressBar(this);
			webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
			webClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
			// Keeps the product version string in wersja for use elsewhere in the form.
			wersja = this.ProductVersion;

			WindowsUserAdminRights = IsUserAdministrator();

			panelDetails.Left = 641;
			panelDetails.Top = 180;
			
			// Each folder under CommonApplicationData is created only when absent, so repeated
			// starts leave existing logs, buffer and update files in place.
			if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini")) Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini");
			
			plikBufora = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\bmtempc.buff";
			
			if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Allocators-Logs\")) Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Allocators-Logs\");
			domyslnyFolderLogow = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Allocators-Logs\";
			
			if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Updates")) Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Updates");
			if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Updates\GE7Tool")) Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Updates\GE7Tool");
			folderAktualizacji = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\Updates\GE7Tool";

			// Selects the default AES key file before any settings or readings are loaded.
			ustawDomyslnyPlikKluczyAES();
			
			int nrKolumny;
			DataGridViewTextBoxColumn dgvtbc;
			DataGridViewCell dgvc;
			// Adds 200 hidden text columns to gvOdczytIR, named from IRColumn2 to IRColumn201,
			// because the name uses nrKolumny + 2 (for example, index 0 gives IRColumn2).
			for (nrKolumny = 0; nrKolumny < 200; nrKolumny++)
			{
				dgvtbc = new DataGridViewTextBoxColumn();
				dgvc = new DataGridViewTextBoxCell();
				dgvtbc.CellTemplate = dgvc;
				dgvtbc.HeaderText = "";
				dgvtbc.Name = "IRColumn" + (nrKolumny + 2).ToString();
				dgvtbc.Visible = false;
				gvOdczytIR.Columns.Add(dgvtbc);
			}
			WczytajTlumaczenieZPliku();
			// The coefficient programming tab is removed from the tab control at startup.
			tabProgram.TabPages.Remove(tabProgramowanieWspolczynnikow);

			// The CRC table in comm is built before any port can be opened or any packet checked.
			comm.przygotujTabliceCRC();
			// DoubleBuffered is a non-public property of DataGridView, so it is set through
			// reflection to reduce flicker while gvOdczyty redraws.
			typeof(DataGridView).InvokeMember("DoubleBuffered",
               System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetProperty,
               null, gvOdczyty, new object[] { true });
			comm.ostatnioOdebranyPojedynczyPakiet = DateTime.Now;

			// Fills both port combo boxes first; SetDefaults then selects the first transceiver
			// port, and a saved port restored further down can replace that choice.
			LoadValues();
			SetDefaults();
			SetControlState();

			comm.CurrentTransmissionType = CommunicationManager.TransmissionType.Hex;

			// On a first run the user key is created and seeded with empty language and port
			// values and code page 1250. The unguarded GetValue calls further down rely on these
			// values.
			RegistryKey klucz = Registry.CurrentUser.OpenSubKey(kluczRejestru);
			if (klucz == null)
			{
				RegistryKey zapisz = Registry.CurrentUser.CreateSubKey(kluczRejestru);
				zapisz.SetValue("language", "");
				zapisz.SetValue("LastOpenedPort", "");
				zapisz.SetValue("LastOpenedIRPort", "");
                zapisz.SetValue("LastCPExportSelected", "1250");
				zapisz.Close();

			}
			else
				klucz.Close();
			// The LocalMachine key is created only when the user has admin rights, because writing
			// under LocalMachine needs them.
			if (WindowsUserAdminRights)
			{
				RegistryKey kluczLM = Registry.LocalMachine.OpenSubKey(kluczRejestru);
				if (kluczLM == null)
				{
					RegistryKey zapisz = Registry.LocalMachine.CreateSubKey(kluczRejestru);
					zapisz.Close();
				}
				else kluczLM.Close();

			}

            RegistryKey zapisywanieOdczytow = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
            string csvAutosave = "0";
            // A missing value makes GetValue return null, and ToString throws; the empty catch
            // keeps the default, so autosave stays off unless the value is "1".
            try { csvAutosave = zapisywanieOdczytow.GetValue("CSVautosave").ToString(); }
            catch { }
            if (csvAutosave.CompareTo("1") == 0) chAutozapisOdczytow.Checked = true; else chAutozapisOdczytow.Checked = false;

            string kluczeIndywidualne = "1";
            // Individual AES keys default to on; when they are off, the global-key option is
            // checked instead.
            try { kluczeIndywidualne = zapisywanieOdczytow.GetValue("individualAESKeys").ToString(); }
            catch { }
            if (kluczeIndywidualne.CompareTo("1") == 0) chIndywidualneKluczeAES.Checked = true; else chIndywidualneKluczeAES.Checked = false;
            if (chIndywidualneKluczeAES.Checked == false) chGlobalnyKluczAES.Checked = true;

            string outlistedColumns = "1";
            try { outlistedColumns = zapisywanieOdczytow.GetValue("outlistedVisible").ToString(); }
            catch { }
            // Only a stored "0" calls przelaczSpozaListy(true); a missing value keeps the default
            // "1" and changes nothing.
            if (outlistedColumns.CompareTo("0") == 0) przelaczSpozaListy(true);

			string jezykSterownika = zapisywanieOdczytow.GetValue("language").ToString();
			string ostatniPortIR = zapisywanieOdczytow.GetValue("LastOpenedIRPort").ToString();
			string ostatniPortTransceiver = zapisywanieOdczytow.GetValue("LastOpenedPort").ToString();
            string exportDlaCodepage = zapisywanieOdczytow.GetValue("LastCPExportSelected").ToString();
            // Only the values 1250, 852 and unicode select an export code page; any other value
            // leaves every code page radio button as it is.
            if (exportDlaCodepage.CompareTo("1250") == 0) rbWin.Checked = true;
            if (exportDlaCodepage.CompareTo("852") == 0) rbDOS.Checked = true;
            if (exportDlaCodepage.CompareTo("unicode") == 0) rbUnicode.Checked = true;

            // Default column selection string, used when ExportColumns29 is absent; it is applied
            // later by UstawKolumnyWgCiagu.
            string ciagZKolumnamiWszystkie = "000102030405060708091011121314151617181920212223242526272829303132333435363738394041424344454647484950515253545556575859606162636465660";
            try { ciagZKolumnamiWszystkie = zapisywanieOdczytow.GetValue("ExportColumns29").ToString(); }
            catch { }

			zapisywanieOdczytow.Close();
 		
			// An empty language means no choice has been saved, so the language dialog is shown.
			// If wybranoJezyk is still 99 afterwards, nothing is stored, and the dialog appears
			// again on the next start.
			if (jezykSterownika.CompareTo("") == 0)
			{
				formWybierzJezyk fWJ = new formWybierzJezyk(this);
				fWJ.ShowDialog();
				fWJ.Dispose();
				if (wybranoJezyk != 99)
				{
                    zapisywanieOdczytow = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);

                        if (wybranoJezyk == JezykKomunikacji.polski)
						{
							zapisywanieOdczytow.SetValue("language", "pl");
							rbPolski.Checked = true;
						}
						if (wybranoJezyk == JezykKomunikacji.angielski)
						{
							zapisywanieOdczytow.SetValue("language", "en");
							rbAngielski.Checked = true;
						}
						if (wybranoJezyk == JezykKomunikacji.wloski)
						{
							zapisywanieOdczytow.SetValue("language", "it");
							rbWloski.Checked = true;
						}
						if (wybranoJezyk == JezykKomunikacji.francuski)
						{
							zapisywanieOdczytow.SetValue("language", "fr");
							rbFrancuski.Checked = true;
						}
						if (wybranoJezyk == JezykKomunikacji.hiszpanski)
						{
							zapisywanieOdczytow.SetValue("language", "es");
							rbHiszpanski.Checked = true;
						}
						if (wybranoJezyk == JezykKomunikacji.czeski)
						{
							zapisywanieOdczytow.SetValue("language", "cz");
							rbCzeski.Checked = true;
						}
						if (wybranoJezyk == JezykKomunikacji.turecki)
						{
							zapisywanieOdczytow.SetValue("language", "tur");
							rbTurecki.Checked = true;
						}
                        if (wybranoJezyk == JezykKomunikacji.slowacki)
                        {
                            zapisywanieOdczytow.SetValue("language", "slo");
                            rbSlowacki.Checked = true;
                        }
					comm.wybranyJezyk = wybranoJezyk;
					zapisywanieOdczytow.Close();
					
				}
			}
			else
			{
				// Maps the stored code to the enum and radio button. An unknown code matches no
				// branch and leaves comm.wybranyJezyk unchanged.
				if (jezykSterownika.CompareTo("pl") == 0)
				{
					comm.wybranyJezyk = JezykKomunikacji.polski;
					rbPolski.Checked = true;
				}
				if (jezykSterownika.CompareTo("en") == 0)
				{
					comm.wybranyJezyk = JezykKomunikacji.angielski;
					rbAngielski.Checked = true;
				}
				if (jezykSterownika.CompareTo("it") == 0)
				{
					comm.wybranyJezyk = JezykKomunikacji.wloski;
					rbWloski.Checked = true;
				}
				if (jezykSterownika.CompareTo("fr") == 0)
				{
					comm.wybranyJezyk = JezykKomunikacji.francuski;
					rbFrancuski.Checked = true;
				}
				if (jezykSterownika.CompareTo("es") == 0)
				{
					comm.wybranyJezyk = JezykKomunikacji.hiszpanski;
					rbHiszpanski.Checked = true;
				}
				if (jezykSterownika.CompareTo("cz") == 0)
				{
					comm.wybranyJezyk = JezykKomunikacji.czeski;
					rbCzeski.Checked = true;
				}
				if (jezykSterownika.CompareTo("tur") == 0)
				{
					comm.wybranyJezyk = JezykKomunikacji.turecki;
					rbTurecki.Checked = true;
				}
                if (jezykSterownika.CompareTo("slo") == 0)
                {
                    comm.wybranyJezyk = JezykKomunikacji.slowacki;
                    rbSlowacki.Checked = true;
                }
			}
			// Polish turns off the simple mode and shows the FW29 decoder option. Every other
			// language shows panWloski and hides the buttons for storing and restoring programming
			// parameters.
			if (comm.wybranyJezyk == JezykKomunikacji.polski)
			{
				trybProsty = false;
				panSIMPLY.Visible = false;
				trybProstyWidoczny = false;
                rbFW29Decoder.Visible = true;
			}
			else
			{
				panWloski.Visible = true;
				btZapamietajParametry.Visible = false;
				btPrzywrocDomyslneParametryProgramowania.Visible = false;
			}
			setLanguage();
            // The update-check box is shown only when the patch string for the chosen language
            // group is not empty.
            if (comm.wybranyJezyk == JezykKomunikacji.polski && update_patch_pl.Length > 0) chSprawdzajUpdaty.Visible = true;
            if (comm.wybranyJezyk != JezykKomunikacji.polski && update_patch_en.Length > 0) chSprawdzajUpdaty.Visible = true;

			odczytajKonfiguracjeImportu();

            ladujBufor();
            liczZywotnosc();

			RegistryKey klucz2 = Registry.CurrentUser.OpenSubKey(kluczRejestru);

            // The transceiver port name is read from the registry here, but the port restore below
            // uses ostatniPortTransceiver, which was read earlier.
            string ostatniPort = klucz2.GetValue("LastOpenedPort").ToString();

			int bufferSize = 2000;
			// Convert.ToInt16 returns 0 for a missing value, and the floor then raises it to 1000.
			// A stored value too large for a short, such as 40000, throws; the catch then keeps
			// 2000.
			try { bufferSize = Convert.ToInt16(klucz2.GetValue("BufferSize")); }
			catch { }
			if (bufferSize < 1000) bufferSize = 1000;
			comm.rozmiarBufora = bufferSize;
			nudWielkoscBufora.Value = bufferSize;

            string folderZPliku = "";
            try { folderZPliku = klucz2.GetValue("LogFolder").ToString(); }
            catch { }
			// An empty or missing LogFolder falls back to the default log folder created above.
			if (folderZPliku.Length > 0) tbFolderLogow.Text = folderZPliku;
			else tbFolderLogow.Text = domyslnyFolderLogow;

			try { tbKeyAES.Text = klucz2.GetValue("KeyAES").ToString(); }
			catch { }

			string logBufora = "0";
			try { logBufora = klucz2.GetValue("Logging").ToString(); }
			catch { }
			if (logBufora.CompareTo("1") == 0) chLogowanieBufora.Checked = true; else chLogowanieBufora.Checked = false;

            try { chSprawdzajUpdaty.Checked = (klucz2.GetValue("UpdateCheck").ToString().Trim() == "1") ? true : false; }
            catch { }

            ushort kluczDeszyfrujacy = 0;
            // A missing DecodeKey converts to 0. A value out of the ushort range throws and also
            // leaves 0.
            try { kluczDeszyfrujacy = Convert.ToUInt16(klucz2.GetValue("DecodeKey")); }
            catch { }
            nudKluczDeszyfrujacyOdczyty.Value = kluczDeszyfrujacy;

			klucz2.Close();

			bool jestPort = false;
			// The saved port starts with one letter for the radio type. For example, "aCOM3" sets
			// typRadia 0 and leaves "COM3". A value starting with "C" is the port name itself, so
			// it is not shortened.
			if (ostatniPortTransceiver.Length > 0)
			{
                if (ostatniPortTransceiver.Substring(0, 1) == "a")
                {
                    comm.typRadia = 0;
                    rbAmber.Checked = true;
                }                    
                if (ostatniPortTransceiver.Substring(0, 1) == "r")
                {
                    comm.typRadia = 1;
                    rbRadiocraft.Checked = true;
                }
                if (ostatniPortTransceiver.Substring(0, 1) == "C")
                {
                    /* to zabezpieczenie jest dlatego, że oryginalnym portem RADIOCRAFT było r; lepszym C */
                    /* w nowej konwencji zatem radiocraft oznaczony jest jako "C" szyjący port COM */
                    comm.typRadia = 1;
                    rbRadiocraft.Checked = true;
                }
                else
				    ostatniPortTransceiver = ostatniPortTransceiver.Substring(1, ostatniPortTransceiver.Length - 1);
			}


			// The saved ports are applied only if they are still among the listed ports; otherwise
			// the default selection from SetDefaults stays.
			for (int i = 0; i < cboPortIR.Items.Count; i++)
				if (cboPortIR.Items[i].ToString().CompareTo(ostatniPortIR) == 0)
					jestPort = true;
			if (jestPort) cboPortIR.Text = ostatniPortIR;
			jestPort = false;
			for (int i = 0; i < cboPort.Items.Count; i++)
				if (cboPort.Items[i].ToString().CompareTo(ostatniPortTransceiver) == 0)
					jestPort = true;
			if (jestPort) cboPort.Text = ostatniPortTransceiver;


			// Lists the first 67 columns of gvOdczyty (00 to 66) with their headers, so gvOdczyty
			// must already have at least 67 columns.
			for (int i = 0; i <= 66; i++)
				lbExportAll.Items.Add(i.ToString("D2") + " " + gvOdczyty.Columns[i].HeaderText.ToString());
            UstawKolumnyWgCiagu(ciagZKolumnamiWszystkie);
            UstawKolumnyOdczytow();

			int od = 0;
 
           od = 11;

			// Only columns 11 to 40 can be hidden one by one; the entries 41 and 53 stand for
			// whole groups of history columns.
			for (int i = od; i <= 40; i++)
				lbWszystkieKolumnyDoUkrywania.Items.Add(i.ToString("D2") + " " + gvOdczyty.Columns[i].HeaderText.ToString());

            lbWszystkieKolumnyDoUkrywania.Items.Add("41 " + ed("langKompletDoUkryciaHistoriaWskazan"));
            lbWszystkieKolumnyDoUkrywania.Items.Add("53 " + ed("langKompletDoUkryciaHistoriaTemperatury"));

            klucz2 = Registry.CurrentUser.OpenSubKey(kluczRejestru);

            // The default set of completeness columns differs between Polish and other languages,
            // and a stored KompletDanych29 value replaces either default.
            string ciagZKolumnamiKompletDanych = "29314153";
            
                if(comm.wybranyJezyk != JezykKomunikacji.polski) ciagZKolumnamiKompletDanych = "131417";
            
            try { ciagZKolumnamiKompletDanych = klucz2.GetValue("KompletDanych29").ToString(); }
            catch { }
            klucz2.Close();
            UstawKolumnyKompletWgCiagu(ciagZKolumnamiKompletDanych);
            
            zbudujListeKompletnosci();

			// With admin rights, an activation key found under the user key is moved to
			// LocalMachine and deleted from the user key. This relies on the LocalMachine key
			// created earlier in this method.
			if (WindowsUserAdminRights)
			{
				klucz2 = Registry.CurrentUser.OpenSubKey(kluczRejestru);

				string kluczUsera = "brak_klucza_usera";
				try { kluczUsera = klucz2.GetValue("ActivationKey").ToString(); }
				catch { }
				if (kluczUsera != "brak_klucza_usera")
				{
					RegistryKey klucz3 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(kluczRejestru, true);
					klucz3.SetValue("ActivationKey", kluczUsera.ToString());
					klucz3.Close();
					klucz3 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
					klucz3.DeleteValue("ActivationKey");
					klucz3.Close();
				}

			}
			
			System.Collections.ArrayList idMAC = IDmacAdresow();
			// Without any network adapter ID the program cannot be bound to a machine, so it is
			// marked not activated and the form is closed.
			if (idMAC.Count == 0)
			{
                aktywowanyProgram = false;
				System.Windows.Forms.MessageBox.Show(ed("langBrakKartySieciowej"), ed("langUwaga"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				this.Close();
                
            }
			else
			{
				ID_KOMPUTERA = idMAC[0].ToString();
				haszIDPodzielniki = HaszujIDKomputera(ID_KOMPUTERA);
				// The first ID is shown in three boxes as 4, 5 and 5 characters, so it needs at
				// least 14 characters.
				tbID1.Text=ID_KOMPUTERA.Substring(0,4);
				tbID2.Text=ID_KOMPUTERA.Substring(4,5);
				tbID3.Text = ID_KOMPUTERA.Substring(9, 5);
				string kluczAktywacyjny = "";
				try
				{
					RegistryKey klucz2LM = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(kluczRejestru);
					kluczAktywacyjny = klucz2LM.GetValue("ActivationKey").ToString();
					klucz2LM.Close();
				}
				catch { }

				// LocalMachine is checked first; the user key is read only when no key was found
				// there.
				if (kluczAktywacyjny.Length == 0)
				{
					try
					{
						klucz2 = Registry.CurrentUser.OpenSubKey(kluczRejestru);
						kluczAktywacyjny = klucz2.GetValue("ActivationKey").ToString();
						klucz2.Close();
					}
					catch { }
				}
				
				// Only an 18-character key is decoded by OdczytajZCiagu; any other length leaves
				// the activation state unset.
				if (kluczAktywacyjny.Length == 18)
				{
					KLUCZ = kluczAktywacyjny.ToUpper();
					OdczytajZCiagu(kluczAktywacyjny);

				}


				bool sprawdzono = false;
				// Each adapter ID is hashed and compared with haszAktywacjaPodzielniki. The first
				// match becomes ID_KOMPUTERA even if the licence date has passed, but only a
				// future date unlocks the program and caps the buffer size at maxPodzielnikow.
				foreach (string a in idMAC)
				{
					string porownywanie = HaszujIDKomputera(a);
					if (porownywanie.CompareTo(haszAktywacjaPodzielniki) == 0)
					{
						if (dataLicencjiPodzielniki > DateTime.Now)
						{
							panelAktywacja.Visible = false;
							blokadaProgramu = false;
                            if (nudWielkoscBufora.Value > maxPodzielnikow) nudWielkoscBufora.Value = maxPodzielnikow;
                            nudWielkoscBufora.Maximum = maxPodzielnikow;
                            aktywowanyProgram = true;
							sprawdzono = true;
						}
						ID_KOMPUTERA = a;
						break;
					}
				}
				if (sprawdzono)
				{
					aktywowanyProgram = true;
					KLUCZ = kluczAktywacyjny;

				}
			}
			// The startup screen thread is ended here, and the main form is brought to the front.
			watekEkranuStartowego.Abort();
			this.Activate();
			
			klucz2 = Registry.CurrentUser.OpenSubKey(kluczRejestru);
			string zarzadzanieUzytkownikami = "";
			try { zarzadzanieUzytkownikami = klucz2.GetValue("UserManagement").ToString(); }
			catch { zarzadzanieUzytkownikami = "brak"; }
			klucz2.Close();
			if (zarzadzanieUzytkownikami.CompareTo("brak") == 0)
				if (System.Windows.Forms.MessageBox.Show(ed("langCzyBedzieZarzadzanieUzytkownikami"), ed("langUwaga"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
				{
					klucz2 = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
					klucz2.SetValue("UserManagement", "1");
					klucz2.Close();
					uprawnienia_wlaczone = true;
				}
				else
				{
					klucz2 = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
					klucz2.SetValue("UserManagement", "0");
					klucz2.Close();
					uprawnienia_wlaczone = false;
				}
			else
			{
				if (zarzadzanieUzytkownikami.CompareTo("1") == 0) uprawnienia_wlaczone = true; else uprawnienia_wlaczone = false;
			}

			if (uprawnienia_wlaczone)
			{
				btZarzadzanieUzytkownikami.Text = ed("langWylaczZarzadzanieUzytkownikami");
				grZalogowanyUzytkownik.Visible = true;

				RegistryKey klucz4 = Registry.CurrentUser.OpenSubKey(kluczRejestru);
				try { hasloAdmina = klucz4.GetValue("adminpwd").ToString(); }
				catch { }
				// An empty admin password is replaced with "brak" before the login dialog opens;
				// afterwards the label shows zalogowanyUzytkownik.
				if (hasloAdmina.Length == 0) hasloAdmina = "brak";
				klucz4.Close();

				Logowanie log = new Logowanie(this);
				log.ShowDialog();
				log.Dispose();

				labZalogowanyUzytkownik.Text = zalogowanyUzytkownik;
			}
			else
			{
				btZarzadzanieUzytkownikami.Text = ed("langWlaczZarzadzanieUzytkownikami");
				grZalogowanyUzytkownik.Visible = false;
				// Without user management, all four permissions are granted.
				uprawnienia_Programowanie = true;
				uprawnienia_EdycjaList = true;
				uprawnienia_ImportDanych = true;
				uprawnienia_KonfiguracjaProgramu = true;
			}

			// The non-short-circuit & requires all four permissions; without any one of them the
			// user-management button is disabled.
			if (uprawnienia_Programowanie & uprawnienia_EdycjaList & uprawnienia_KonfiguracjaProgramu & uprawnienia_ImportDanych)
				btZarzadzanieUzytkownikami.Enabled = true;
			else
				btZarzadzanieUzytkownikami.Enabled = false;

			grBuforKomunikatow.Text = ed("lang_BuforKomunikatu");
			labBufor1.Text = ed("lang_BuforKomunikatuPodstawowego");
			labBufor2.Text = ed("lang_BuforKomunikatuRozszerzonego");
			labBufor3.Text = ed("lang_BuforKomunikatuHistoriiWskazan");
			labBufor4.Text = ed("lang_BuforKomunikatuHistoriiTemperatury");

            status_26_D8 = ed("langStatusFW26_D8"); // jeżeli godzina sterownika nie będzie zsynchronizowana
            
			PrzygotujDataSet();
			odtworzSzerokoscKolumnZRejestru();

            ustawToolTipy();
			
            wczytajKonfiguracjeZRejestru(); 
			OdtworzParametryKonfiguracjiZRejestru();			
			ustawDostepneElementyDlaTypowPodzielnikow(); 
			ustawProgramDewelopersko();

			// Spaces and dashes are removed so the ID and the key can be shown in groups: ID 4-5-5
			// and key 4-4-4-6, which is 18 characters. The key must also be longer than 10.
			ID_KOMPUTERA = ID_KOMPUTERA.Replace(" ", "");
			ID_KOMPUTERA = ID_KOMPUTERA.Replace("-", "");
			KLUCZ = KLUCZ.Replace(" ", "");
			KLUCZ = KLUCZ.Replace("-", "");
			KLUCZ = KLUCZ.ToUpper();
			if (ID_KOMPUTERA.Length == 14 && KLUCZ.Length > 10)
			{
				tbActivationInfo.Text = "ID: " + ID_KOMPUTERA.Substring(0, 4) + " - " + ID_KOMPUTERA.Substring(4, 5) + " - " + ID_KOMPUTERA.Substring(9, 5) + "   K: " + KLUCZ.Substring(0, 4) + " - " + KLUCZ.Substring(4, 4) + " - " + KLUCZ.Substring(8, 4) + " - " + KLUCZ.Substring(12, 6);
				tbExpirationDate.Text = ed("langDataWaznosci") + ": " + dataLicencjiPodzielniki.ToLongDateString();
			}
            
           if (comm.wybranyJezyk == JezykKomunikacji.polski) btUnlockReadings.Visible = false;

			// When programming is blocked, each update option is unchecked and disabled, and then
			// the programming data is refreshed.
			if (BlokadaProgramowania)
			{
				chAktualizacjaOkresuRozliczeniowego.Checked = false;
				chAktualizacjaOkresuRozliczeniowego.Enabled = false;
				chAktualizacjaParametrowPracy.Checked = false;
				chAktualizacjaParametrowPracy.Enabled = false;
				chAktualizacjaWspKor.Checked = false;
				chAktualizacjaWspKor.Enabled = false;
				chAktualizujKluczPrywatny.Checked = false;
				chAktualizujKluczPrywatny.Enabled = false;
				chAktualizacjaRKP.Checked = false;
				chAktualizacjaRKP.Enabled = false;
				chAktualizacjaRKR.Checked = false;
				chAktualizacjaRKR.Enabled = false;
                chDisableOpenAlarm.Enabled = false;
                chDisableOpenAlarm.Checked = false;
                chZdalnyCzujnik.Enabled = false;
                chZdalnyCzujnik.Checked = false;
				grListaUstawien.Enabled = false;
				btZapamietajParametry.Enabled = false;
				btPrzywrocDomyslneParametryProgramowania.Enabled = false;

				AktualizujDaneProgramowania();
			}
			// uruchamianieProgramu is cleared only here, after every startup step has finished.
			uruchamianieProgramu = false;
		}
		/// <summary>
		/// Opens the transceiver port. On success it stores the radio prefix ("a" or "r") plus the
		/// port name, which the load handler splits again on the next start, and it locks the radio
		/// choice until the port is closed.
		/// </summary>
		private void cmdOpen_Click(object eventSender, System.EventArgs eventArgs)
        {
            
            // Both timestamps are reset before opening, so the time since the last packet is
            // counted from the moment the port opens.
            comm.OstatniaWrzuta = DateTime.Now;
            comm.ostatnioOdebranyPojedynczyPakiet = DateTime.Now;
            
			comm.PortName = cboPort.Text;
			comm.DisplayWindow = rtbDisplay;
            comm.DisplayIRWindow = rtbOdczytIR;
			string ktoryPort = "r";
			if (rbAmber.Checked) ktoryPort = "a";
			if (comm.OpenPort())
			{
				RegistryKey zapisywanie = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
				zapisywanie.SetValue("LastOpenedPort", ktoryPort + cboPort.Text);
				zapisywanie.Close();
				rtbDisplay.AppendText(ed("langPortOpened") + " " + DateTime.Now + "\n");
				rtbDisplay.ScrollToCaret();
				rbAmber.Enabled = false;
				rbRadiocraft.Enabled = false;
				timerSprawdzPort.Enabled = true;
				cmdOpen.Enabled = false;
				btPortRefresh.Enabled = false;
				cmdClose.Enabled = true;
			}
		}
		/// <summary>
		/// Selects the first listed port, if any; the load handler may then replace it with the
		/// saved port.
		/// </summary>
		private void SetDefaults()
		{
			if (cboPort.Items.Count > 0) cboPort.SelectedIndex = 0;
		}
		private void LoadValues()
		{
			LoadValuesPort();
			LoadValuesPortIR();
		}
		/// <summary>
		/// Lets comm fill cboPort with the available port names.
		/// </summary>
		private void LoadValuesPort()
		{

			comm.SetPortNameValues(cboPort);

			return;
		}
		/// <summary>
		/// Lets comm fill cboPortIR with the same kind of list as the transceiver combo box.
		/// </summary>
		private void LoadValuesPortIR()
		{

			comm.SetPortNameValues(cboPortIR);

			return;
		}
		
		
		/// <summary>
		/// Close stays disabled until cmdOpen_Click succeeds.
		/// </summary>
		private void SetControlState()
		{
			cmdClose.Enabled = false;
		}

		private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			
		}
		/// <summary>
		/// Adds the marker "1" to daneDoPrzekazania and opens formDodajWodomierz as a modal dialog
		/// that receives this form.
		/// </summary>
		private void btDodajWodomierz_Click(object sender, System.EventArgs e)
		{
			daneDoPrzekazania.Add("1");
			formDodajWodomierz fDW = new formDodajWodomierz(this);
			fDW.ShowDialog();
			fDW.Dispose();
		}

		/// <summary>
		/// Works only when the list has rows. It adds the marker "3" and opens the same dialog,
		/// then checks the list for duplicate records after the dialog closes.
		/// </summary>
		private void btEdytuj_Click(object eventSender, System.EventArgs eventArgs)
		{
			if (gvLista.Rows.Count > 0)
			{
				daneDoPrzekazania.Add("3");
				formDodajWodomierz fDW = new formDodajWodomierz(this);
				fDW.ShowDialog();
				fDW.Dispose();
                SprawdzPowtarzalnoscRekordow(false);
			}
		}

		/// <summary>
		/// Import is allowed only into an empty, unsaved list, that is, no current list file and no
		/// rows.
		/// </summary>
		private void btImport_Click(object eventSender, System.EventArgs eventArgs)
		{
			if (plikAktualnejListy.Length == 0 && gvLista.Rows.Count == 0)
			{
                gvLista.Rows.Clear();
				OpenFileDialog openFileDialog1 = new OpenFileDialog();
				openFileDialog1.DefaultExt = "csv";
                openFileDialog1.Filter = "CSV file (*.csv)|*.csv|All files (*.*)|*.*";
                openFileDialog1.AddExtension = true;
				openFileDialog1.RestoreDirectory = true;
				openFileDialog1.Title = ed("langListaDoWczytania");
				openFileDialog1.InitialDirectory = @"C:/";
                Encoding enc1250 = Encoding.GetEncoding(1250);
				if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					string plik = openFileDialog1.FileName;
					openFileDialog1.Dispose();
					openFileDialog1 = null;
					try
					{
                        string[] pola;

                        byte[] fileContent = File.ReadAllBytes(plik);
                        // The file is decoded as Windows-1250. CRLF is first turned into LF and
                        // then every LF into CRLF, so files with either line ending split the same
                        // way.
                        string sFileText = enc1250.GetString(fileContent).Replace("\r\n", "\n").Replace("\n", "\r\n");
                        // A final CRLF is added when missing, so every line, including the last,
                        // has a terminator for IndexOf to find.
                        if (sFileText.Length > 0 && !sFileText.EndsWith("\r\n")) sFileText += "\r\n";

                        int licznik = 0;
                        while (sFileText.Length != 0)
                        {
                            int indeksNoweLinie = sFileText.IndexOf("\r\n");
                            int dlugosc = sFileText.Length;
                            string linia = sFileText.Substring(0, indeksNoweLinie);
                            sFileText = sFileText.Substring(indeksNoweLinie + 2, dlugosc - indeksNoweLinie - 2);
                            licznik++;
                            // The first two lines are skipped; empty lines after them are ignored.
                            if (licznik > 2)
                            {
                                if (linia.Length > 0)
                                {
                                    string liniaBezCudzyslowow = linia.Replace("\"", "");
                                    // Quotes are removed before splitting on commas, so a comma
                                    // inside a quoted field still splits it. A line needs at least
                                    // 8 fields, and field 1 needs at least 12 characters.
                                    // Otherwise an exception ends the import, and the message is
                                    // shown with the rows added so far kept.
                                    pola = liniaBezCudzyslowow.Split(",".ToCharArray());
                                    
                                    // The grid columns are filled in this order: empty, characters
                                    // 4 to 11 of field 1, then fields 7, 4, 5, 3, 2 and 6.
                                    gvLista.Rows.Add("", pola[1].Substring(4, 8), pola[7], pola[4], pola[5], pola[3], pola[2], pola[6]);
                                }
                            }
                        }
					}
					catch (System.Exception excep)
					{
						MessageBox.Show(ed("langOperacjaNieudana") + " " + excep.ToString());
					}
				}
				else
				{

				}
			}
			else
			{
				MessageBox.Show(ed("langImportTylkoDoPustej"), ed("langUwaga"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Saves gvLista as a text list. OverwritePrompt is off because the code itself refuses any
		/// existing file.
		/// </summary>
		private void btZapiszListe_Click(object eventSender, System.EventArgs eventArgs)
		{
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
			saveFileDialog1.DefaultExt = "15t";
            saveFileDialog1.Filter = "Lista (*.15t)|*.15t|All files (*.*)|*.*";
            saveFileDialog1.AddExtension = true;
			saveFileDialog1.RestoreDirectory = true;
			saveFileDialog1.Title = ed("langGdzieZapisacListe");
			saveFileDialog1.InitialDirectory = @"C:/";
			saveFileDialog1.OverwritePrompt = false;
			if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				if (!System.IO.File.Exists(saveFileDialog1.FileName))
				{
                    StringBuilder plikDoZapisu = new StringBuilder("");
                    // The file starts with an empty line, followed by the column headers separated
                    // by three spaces. The spaces after the last header are removed.
                    plikDoZapisu.Append(System.Environment.NewLine);
                    foreach (DataGridViewColumn col in gvLista.Columns)
                    {
                        plikDoZapisu.Append(col.HeaderText + "   ");
                    }
                    plikDoZapisu.Remove(plikDoZapisu.Length - 3, 3);
                    plikDoZapisu.Append(System.Environment.NewLine);
                    foreach (DataGridViewRow row in gvLista.Rows)
                    {
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            if (cell.Value != null)
                            {
                                plikDoZapisu.Append(cell.Value.ToString());
                                // Cells are separated by ";" with none after the last column, and
                                // a null cell leaves an empty field, so every row has the same
                                // number of separators.
                                if (cell.ColumnIndex < gvLista.ColumnCount - 1) plikDoZapisu.Append(";");
                            }
                            else
                            {
                                if (cell.ColumnIndex < gvLista.ColumnCount - 1) plikDoZapisu.Append(";");
                            }
                        }
                        plikDoZapisu.Append(System.Environment.NewLine);
                    }
                    // The deleted records in skasowaneRekordy are appended only when
                    // chZapiszUsuniete is checked; otherwise only a closing empty line is written.
                    if (chZapiszUsuniete.Checked)
                    {
                        plikDoZapisu.Append(skasowaneRekordy + System.Environment.NewLine);
                    }
                    else
                    {
                        plikDoZapisu.Append(System.Environment.NewLine);
                    }
					

					using (TextWriter tw = new StreamWriter(saveFileDialog1.FileName))
						tw.Write(plikDoZapisu);
					// After saving, the list is bound to the new file: the readings file is
					// cleared, the change flag is reset, and the saved label is shown until
					// timerZapisKomunikat runs.
					plikAktualnejListy = saveFileDialog1.FileName;
					FileInfo fi = new FileInfo(plikAktualnejListy);
					tbPlik.Text = fi.Name;
					PlikOdczytow = "";
					bylaZmiana = false;
					labZapisano.Visible = true;

                    timerZapisKomunikat.Enabled = true;

					btWczytaj.Enabled = true;
                    
				}
				else
				{
					MessageBox.Show(ed("langNieMoznaZapisacNaIstniejacyPlik"), ed("langUwaga"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
			else
			{
			}
			saveFileDialog1.Dispose();
			saveFileDialog1 = null;
		}
	}
}
