/*
 * Main-form helpers, centred on the translation lookup. ed is static and reaches the chosen
 * language through biezaca, which WczytajTlumaczenieZPliku sets before it fills tlumaczenia from a
 * tab-separated file. The other methods prepare state the form shares: the network-card ID list,
 * the AES key file path held in comm, and odczytyTab bound to gvOdczyty through a row filter that
 * OdlaczDane and PodlaczDane remove and restore. Column choices are restored from strings of
 * two-digit numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PCComm
{
	public partial class frmMain
	{
		// klucz -> teksty w kolejnosci jezykow: pl, en, it, fr, es, cz, tur, slo
		static Dictionary<string, string[]> tlumaczenia = new Dictionary<string, string[]>();
		/// <summary>
		/// Until WczytajTlumaczenieZPliku sets this, ed uses language 0.
		/// </summary>
		static frmMain biezaca;

		internal string ed(string klucz)
		{
			return ed(klucz, true);
		}

		/// <summary>
		/// Lookup order is the chosen language, then index 1 (en), then index 0 (pl), then the key
		/// itself; an unknown key also returns the key. For example, with Italian (2) chosen and
		/// only pl and en filled, the English text is returned.
		/// </summary>
		internal static string ed(string klucz, bool statycznie = true)
		{
			string[] teksty;
			if (!tlumaczenia.TryGetValue(klucz, out teksty)) return klucz;
			int jezyk = biezaca == null ? 0 : biezaca.comm.wybranyJezyk;
			if (jezyk < teksty.Length && teksty[jezyk].Length > 0) return teksty[jezyk];
			if (teksty.Length > 1 && teksty[1].Length > 0) return teksty[1];
			return teksty[0].Length > 0 ? teksty[0] : klucz;
		}

		internal void WczytajTlumaczenieZPliku()
		{
			// This is set before the file check, so ed follows comm.wybranyJezyk even when there
			// is no language file.
			biezaca = this;
			string plik = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GE7Tool.lang");
			if (!File.Exists(plik)) return;
			string[] linie = File.ReadAllLines(plik, Encoding.UTF8);
			for (int i = 1; i < linie.Length; i++)
			{
				string[] pola = linie[i].Split('\t');
				if (pola.Length < 2) continue;
				string[] teksty = new string[8];
				for (int j = 0; j < 8; j++) teksty[j] = j + 1 < pola.Length ? pola[j + 1].Replace("\\n", "\n") : "";
				tlumaczenia[pola[0]] = teksty;
			}
		}

		internal bool IsUserAdministrator()
		{
			try
			{
				// A failure to read the current Windows identity counts as not an administrator.
				return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch
			{
				return false;
			}
		}

		// ID karty sieciowej: bajt wektora (suma bajtow MAC) + 6 bajtow MAC, 14 znakow hex
		internal ArrayList IDmacAdresow()
		{
			ArrayList idMAC = new ArrayList();
			foreach (NetworkInterface karta in NetworkInterface.GetAllNetworkInterfaces())
			{
				// Loopback and tunnel adapters are skipped, as are addresses that are not exactly
				// 6 bytes.
				if (karta.NetworkInterfaceType == NetworkInterfaceType.Loopback || karta.NetworkInterfaceType == NetworkInterfaceType.Tunnel) continue;
				byte[] mac = karta.GetPhysicalAddress().GetAddressBytes();
				if (mac.Length != 6) continue;
				// The byte sum wraps at 256. For example, MAC 00-11-22-33-44-FF sums to 0x1A9,
				// giving the prefix A9 and the ID A90011223344FF.
				byte suma = 0;
				foreach (byte b in mac) suma += b;
				string id = suma.ToString("X2") + comm.ByteToHexWithoutSpace(mac);
				if (!idMAC.Contains(id)) idMAC.Add(id);
			}
			// Duplicates are dropped and the list is sorted, so its order does not depend on how
			// the adapters are enumerated.
			idMAC.Sort();
			return idMAC;
		}

		internal void ustawDomyslnyPlikKluczyAES()
		{
			string plik = "";
			RegistryKey klucz = Registry.CurrentUser.OpenSubKey(kluczRejestru);
			if (klucz != null)
			{
				// A missing value throws on ToString and leaves the path empty, so the default
				// below is used.
				try { plik = klucz.GetValue("AESKeysFile").ToString(); }
				catch { }
				klucz.Close();
			}
			if (plik.Length == 0) plik = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Giacomini\OMSkeys.keys";
			comm.PlikKluczyAES = plik;
			// An existing file is loaded into comm; otherwise its folder and an empty file are
			// created at that path.
			if (File.Exists(plik)) comm.wczytajPlikKluczy();
			else
			{
				// folderu pliku (domyślnego lub z rejestru) może jeszcze nie być
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(plik)));
				File.WriteAllText(plik, "");
			}
			tbPlikKluczyAES.Text = plik;
		}

		internal void ladujBufor()
		{
			try
			{
				// A missing file or any load error leaves the state as it was, with no message.
				if (File.Exists(plikBufora)) wczytajZRAW(plikBufora);
			}
			catch { }
		}

		internal void PrzygotujDataSet()
		{
			// The table gets one column per grid column, linked by DataPropertyName, so the col...
			// constants index both alike. Commas are removed from header names, and a trailing "_"
			// separates duplicates, so two "STO" headers give "STO" and "STO_". The flag columns
			// are bool defaulting to false; all others are strings defaulting to empty.
			odczytyTab = new DataTable();
			for (int i = 0; i < gvOdczyty.ColumnCount; i++)
			{
				string nazwa = i == colZaznaczony ? "Zaznaczony" : i == colUkryty ? "Ukryty" : gvOdczyty.Columns[i].HeaderText.Replace(",", "");
				while (odczytyTab.Columns.Contains(nazwa)) nazwa += "_";
				DataColumn kolumna = odczytyTab.Columns.Add(nazwa, i == colZaznaczony || i == colUkryty ? typeof(bool) : typeof(string));
				kolumna.DefaultValue = i == colZaznaczony || i == colUkryty ? (object)false : "";
				gvOdczyty.Columns[i].DataPropertyName = nazwa;
			}
			// Without this, binding would add extra grid columns for the table's columns.
			gvOdczyty.AutoGenerateColumns = false;
			PodlaczDane();
		}

		internal void OdlaczDane()
		{
			// Unbinding and clearing the filter expose every row, hidden ones included, to code
			// that works on the table. PodlaczDane restores both.
			gvOdczyty.DataSource = null;
			odczytyTab.DefaultView.RowFilter = "";
		}

		internal void PodlaczDane()
		{
			odczytyTab.DefaultView.RowFilter = "[Ukryty] = false";
			gvOdczyty.DataSource = odczytyTab.DefaultView;
		}

		// numery kolumn po dwie cyfry w kolejnosci eksportu, na koncu znacznik "ukrywaj niezaznaczone"
		internal void UstawKolumnyWgCiagu(string ciag)
		{
			// Each two-digit number selects the first matching item in lbExportAll and calls
			// NaLewo. For example, "03071" handles 03 and 07, and since its length is odd, the
			// final '1' checks chNiezaznaczoneUkrywaj.
			for (int i = 0; i + 1 < ciag.Length; i += 2)
				if (zaznaczKolumne(lbExportAll, ciag.Substring(i, 2))) NaLewo(lbExportSelected, lbExportAll);
			if (ciag.Length % 2 == 1) chNiezaznaczoneUkrywaj.Checked = ciag[ciag.Length - 1] == '1';
		}

		internal void UstawKolumnyKompletWgCiagu(string ciag)
		{
			for (int i = 0; i + 1 < ciag.Length; i += 2)
				if (zaznaczKolumne(lbWszystkieKolumnyDoUkrywania, ciag.Substring(i, 2))) NaPrawo(lbWszystkieKolumnyDoUkrywania, lbWybraneDoUkrywania);
		}

		private bool zaznaczKolumne(ListBox lista, string numer)
		{
			// Selects the first item whose text starts with the number and returns true, or
			// returns false when no item matches.
			for (int j = 0; j < lista.Items.Count; j++)
				if (lista.Items[j].ToString().StartsWith(numer))
				{
					lista.SelectedIndex = j;
					return true;
				}
			return false;
		}

		internal void wczytajStringiDoComboTypy26(ComboBox cb)
		{
			cb.Items.Clear();
			cb.Items.Add("- " + ed("langKomunikat26Typ0"));
			cb.Items.Add("1. " + ed("langKomunikat26Typ1"));
			cb.Items.Add("2. " + ed("langKomunikat26Typ2"));
			cb.Items.Add("3. " + ed("langKomunikat26Typ3"));
			cb.Items.Add("4. " + ed("langKomunikat26Typ4"));
			cb.Items.Add("5. " + ed("langKomunikat26Typ5"));
			cb.Items.Add("6. " + ed("langKomunikat26Typ6"));
			cb.Items.Add("7. " + ed("langKomunikat26Typ7"));
			cb.Items.Add("8. " + ed("langKomunikat26Typ8"));
			// Index 0 is selected only when the combo shows no text.
			if (cb.Text.Length == 0) cb.SelectedIndex = 0;
		}

		// kolumna odczytu IR jest widoczna, gdy ma naglowek i (tabela pusta lub ktorys wiersz ma w niej wartosc)
		internal void pokazKolumnyOdczytIR()
		{
			// Column 0 is never shown or hidden here.
			for (int n = 1; n < gvOdczytIR.ColumnCount; n++)
			{
				bool widoczna = gvOdczytIR.Columns[n].HeaderText.Length > 0 && gvOdczytIR.Rows.Count == 0;
				for (int w = 0; w < gvOdczytIR.Rows.Count && !widoczna && gvOdczytIR.Columns[n].HeaderText.Length > 0; w++)
					widoczna = gvOdczytIR[n, w].Value != null && gvOdczytIR[n, w].Value.ToString().Length > 0;
				gvOdczytIR.Columns[n].Visible = widoczna;
			}
		}
	}
}
