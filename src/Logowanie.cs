/*
 * A modal login dialog that sets the permission flags and logged-in user on the main form only
 * when the password matches. The constructor clears both first, so cancelling leaves no one logged
 * in. On first use, when no administrator hash exists, the same password box sets it. Checks
 * recompute the hash with the stored value's salt and compare strings; user entries are compared
 * against the part before their last semicolon.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PCComm
{
	// Logowanie: administrator (skrót hasła frm.hasloAdmina, rejestr "adminpwd") ma wszystkie uprawnienia,
	// pozostali użytkownicy te zapisane w HKCU\<kluczRejestru>\Users jako "skrót hasła;PEIK" (flagi 0/1:
	// Programowanie, EdycjaList, ImportDanych, KonfiguracjaProgramu). Administrator dodaje i usuwa użytkowników.
	public class Logowanie : Form
	{
		const string Administrator = "Administrator";
		frmMain frm;
		string kluczUzytkownikow;
		internal ComboBox cbUzytkownik = new ComboBox();
		internal TextBox tbHaslo = new TextBox();
		internal TextBox tbNowyUzytkownik = new TextBox();
		internal TextBox tbNoweHaslo = new TextBox();
		internal CheckBox[] chUprawnienia = new CheckBox[4];
		internal Button btOK = new Button();
		internal Button btDodaj = new Button();
		internal Button btUsun = new Button();

		public Logowanie(frmMain frm)
		{
			this.frm = frm;
			kluczUzytkownikow = frm.kluczRejestru + @"\Users";
			frm.zalogowanyUzytkownik = "";
			UstawUprawnienia("0000");
			Text = frmMain.ed("langbtZmienUzytkownika");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(330, 300);
			// brak marks that no administrator password exists yet; user choice and account
			// editing stay disabled until one is set.
			bool bezHasla = frm.hasloAdmina == "brak";
			DodajEtykiete(frmMain.ed("langLogowanieUzytkownik"), 10, 13);
			DodajEtykiete(bezHasla ? frmMain.ed("langLogowanieNoweHasloAdministratora") : frmMain.ed("langLogowanieHaslo"), 10, 41);
			cbUzytkownik.SetBounds(165, 10, 155, 20);
			cbUzytkownik.Enabled = !bezHasla;
			tbHaslo.SetBounds(165, 38, 155, 20);
			tbHaslo.PasswordChar = '*';
			btOK.Text = "OK";
			btOK.SetBounds(155, 66, 80, 25);
			btOK.Click += (s, e) => Zaloguj();
			Button btAnuluj = new Button();
			btAnuluj.Text = frmMain.ed("langAnuluj");
			btAnuluj.SetBounds(240, 66, 80, 25);
			btAnuluj.DialogResult = DialogResult.Cancel;
			AcceptButton = btOK;
			CancelButton = btAnuluj;
			Controls.AddRange(new Control[] { cbUzytkownik, tbHaslo, btOK, btAnuluj });

			GroupBox grAdmin = new GroupBox();
			grAdmin.Text = frmMain.ed("langLogowanieUzytkownicy");
			grAdmin.SetBounds(10, 100, 310, 190);
			grAdmin.Enabled = !bezHasla;
			string[] prawa = { frmMain.ed("langProgramowanieTabName"), frmMain.ed("langUprawnienieEdycjaList"), frmMain.ed("langUprawnienieImportDanych"), frmMain.ed("langUprawnienieKonfiguracjaProgramu") };
			Label lab = new Label();
			lab.Text = frmMain.ed("langLogowanieNazwaHaslo");
			lab.SetBounds(10, 23, 90, 20);
			tbNowyUzytkownik.SetBounds(100, 20, 100, 20);
			tbNoweHaslo.SetBounds(205, 20, 95, 20);
			tbNoweHaslo.PasswordChar = '*';
			grAdmin.Controls.AddRange(new Control[] { lab, tbNowyUzytkownik, tbNoweHaslo });
			for (int i = 0; i < 4; i++)
			{
				chUprawnienia[i] = new CheckBox();
				chUprawnienia[i].Text = prawa[i];
				chUprawnienia[i].SetBounds(10, 48 + i * 24, 200, 20);
				grAdmin.Controls.Add(chUprawnienia[i]);
			}
			btDodaj.Text = frmMain.ed("langDodaj");
			btDodaj.SetBounds(135, 150, 80, 25);
			btDodaj.Click += (s, e) => ZmienUzytkownika(true);
			btUsun.Text = frmMain.ed("langUsun");
			btUsun.SetBounds(220, 150, 80, 25);
			btUsun.Click += (s, e) => ZmienUzytkownika(false);
			grAdmin.Controls.AddRange(new Control[] { btDodaj, btUsun });
			Controls.Add(grAdmin);
			WczytajUzytkownikow();
			// Administrator is preselected, which Zaloguj needs on first use to log in with the
			// password just set.
			cbUzytkownik.Text = Administrator;
		}

		void DodajEtykiete(string tekst, int x, int y)
		{
			Label lab = new Label();
			lab.Text = tekst;
			lab.SetBounds(x, y, 150, 20);
			Controls.Add(lab);
		}

		void UstawUprawnienia(string flagi)
		{
			// Flags are read by position, so the string needs at least four characters in checkbox
			// order.
			frm.uprawnienia_Programowanie = flagi[0] == '1';
			frm.uprawnienia_EdycjaList = flagi[1] == '1';
			frm.uprawnienia_ImportDanych = flagi[2] == '1';
			frm.uprawnienia_KonfiguracjaProgramu = flagi[3] == '1';
		}

		void WczytajUzytkownikow()
		{
			cbUzytkownik.Items.Clear();
			cbUzytkownik.Items.Add(Administrator);
			using (RegistryKey klucz = Registry.CurrentUser.OpenSubKey(kluczUzytkownikow))
				if (klucz != null) cbUzytkownik.Items.AddRange(klucz.GetValueNames());
		}

		// skrót hasła "sól:skrót" (Base64, PBKDF2 z SHA-256): z solą zapisanego skrótu, a bez niego z nową
		internal static string Skrot(string haslo, string zapisany)
		{
			int dwukropek = (zapisany ?? "").IndexOf(':');
			// Given a salt length, Rfc2898DeriveBytes makes a random 16-byte salt. Given salt
			// bytes, it reuses the stored salt, so the same password reproduces the stored string
			// exactly.
			using (Rfc2898DeriveBytes pbkdf2 = dwukropek < 0 ? new Rfc2898DeriveBytes(haslo, 16, 10000, HashAlgorithmName.SHA256)
				: new Rfc2898DeriveBytes(haslo, Convert.FromBase64String(zapisany.Remove(dwukropek)), 10000, HashAlgorithmName.SHA256))
				return Convert.ToBase64String(pbkdf2.Salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(32));
		}

		bool JestAdministrator()
		{
			// Both the selection and the password must match; any other name goes through the
			// registry path in Zaloguj.
			return cbUzytkownik.Text == Administrator && Skrot(tbHaslo.Text, frm.hasloAdmina) == frm.hasloAdmina;
		}

		void Zaloguj()
		{
			if (frm.hasloAdmina == "brak")
			{
				// An empty first password is ignored and the dialog stays open.
				if (tbHaslo.Text.Length == 0) return;
				frm.hasloAdmina = Skrot(tbHaslo.Text, null);
				using (RegistryKey klucz = Registry.CurrentUser.CreateSubKey(frm.kluczRejestru))
					klucz.SetValue("adminpwd", frm.hasloAdmina);
			}
			string flagi = null;
			if (JestAdministrator())
				flagi = "1111";
			else
				using (RegistryKey klucz = Registry.CurrentUser.OpenSubKey(kluczUzytkownikow))
				{
					string wpis = klucz == null ? null : klucz.GetValue(cbUzytkownik.Text) as string;
					// The part before the last semicolon holds salt:hash, and Skrot reads the salt
					// from the first colon of the whole entry.
					if (wpis != null && wpis.Substring(0, wpis.LastIndexOf(';')) == Skrot(tbHaslo.Text, wpis))
						flagi = wpis.Substring(wpis.LastIndexOf(';') + 1);
				}
			if (flagi == null)
			{
				MessageBox.Show(frmMain.ed("langBlednyUzytkownikLubHaslo"), frmMain.ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			UstawUprawnienia(flagi);
			frm.zalogowanyUzytkownik = cbUzytkownik.Text;
			// Setting DialogResult closes the modal dialog with OK.
			DialogResult = DialogResult.OK;
		}

		void ZmienUzytkownika(bool dodaj)
		{
			string nazwa = tbNowyUzytkownik.Text.Trim();
			// Account changes need the administrator password typed in the login box with
			// Administrator selected, and the name Administrator is reserved.
			if (!JestAdministrator() || nazwa.Length == 0 || nazwa == Administrator)
			{
				MessageBox.Show(frmMain.ed("langPodajHasloAdministratoraINazwe"), frmMain.ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Adding an existing name overwrites its password and flags, which are written in
			// checkbox order; deleting a missing name is ignored.
			using (RegistryKey klucz = Registry.CurrentUser.CreateSubKey(kluczUzytkownikow))
				if (dodaj)
				{
					string flagi = "";
					foreach (CheckBox ch in chUprawnienia) flagi += ch.Checked ? "1" : "0";
					klucz.SetValue(nazwa, Skrot(tbNoweHaslo.Text, null) + ";" + flagi);
				}
				else
					klucz.DeleteValue(nazwa, false);
			WczytajUzytkownikow();
			cbUzytkownik.Text = Administrator;
		}
	}
}
