/*
 * Manages the readings grid, the raw reading buffers and a few timer-driven checks on the main
 * form. Bulk changes to the odczytyTab readings table are wrapped between OdlaczDane and
 * PodlaczDane, and row visibility is never done by removing rows: pokazRekordy writes a true/false
 * flag into the colUkryty column from the completeness list and the street filter built by
 * budujSpisUlic. CSV import fills odczytyTab row by row. Raw buffer save and load move entries
 * between a tagged text file and the four lists held by comm, with comm.OdczytZapisBufora set
 * while they are touched. The remaining methods handle column widths, duplicate-ID highlighting in
 * gvLista, and two-byte configuration words built from the group combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using Microsoft.Win32;
using System.IO;
using System.IO.Ports;
using System.Data;

namespace PCComm
{
	public partial class frmMain : Form
	{
    #region Initialization and event handling

    /// <summary>
    /// Reads widths from a string where each width ends with ';', e.g. "80;120;60;" sets columns 0,
    /// 1 and 2 to 80, 120 and 60. A trailing piece with no ';' makes IndexOf return -1, so
    /// Substring throws and the loop ends there. Text that is not a number, or is beyond Int16,
    /// ends it the same way. Widths applied before the failure stay in place.
    /// </summary>
    private void ustawSzerokoscKolumn(string ciag)
    {
      UstawKolumnyOdczytow();
      int iter = 0;
      int szer = 0;
      while (ciag.Length > 0)
      {
        try
        {
          szer = Convert.ToInt16(ciag.Substring(0, ciag.IndexOf(";")));
          ciag = ciag.Substring(ciag.IndexOf(";") + 1, ciag.Length - (ciag.IndexOf(";") + 1));

          // Widths past the last grid column are consumed but ignored, so a longer string does no
          // harm.
          if (iter < gvOdczyty.ColumnCount) gvOdczyty.Columns[iter].Width = szer;
          iter++;
        }
        catch
        {
          return;
        }
      }
    }

    private void btPrzywrocKonfiguracjeSzerokosciKolumn_Click(object sender, EventArgs e)
    {
      // Applies the stored default width string, using the same parsing as a saved layout.
      ustawSzerokoscKolumn(DomyslnaSzerokoscKolumn);
    }

    /// <summary>
    /// Czy rekord powinien być ukryty na podstawie filtrowania
    /// </summary>
    /// <returns></returns>
    bool rekordDoUkrycia(string ulica)
    {
      // CompareTo is a culture-sensitive comparison, so only a street equal to the combo text
      // keeps the row. Callers only use this when the combo text is not empty.
      if (ulica.CompareTo(cbSpisUlic.Text) == 0) return (false);//ten rekord nie ma byc ukryty, bo pasuje do wybranej ulicy
      return (true);//ten rekord jest wsrod rekordów których mają być ukryte
    }

    /// <summary>
    /// Rebuilds the distinct street list from odczytyTab in the order of first appearance, using a
    /// linear search per row. It then refills the combo. If the text already in the combo no longer
    /// matches any street, the filter is dropped.
    /// </summary>
    void budujSpisUlic()
    {
      int iter1;
      bool znalazlem;
      int iter2;
      bool znalazlem2;

      //zbuduj spis ulic, przy okazji sprawdź czy to co jest wpisane w cbSpisUlic jest uzywaną nazwą
      bool wyczyscFiltr = false;
      // Cleared on every rebuild so streets from rows that were removed or replaced do not linger.
      SpisUlic.Clear();
      for (iter1 = 0; iter1 < odczytyTab.Rows.Count; iter1++)
      {
        znalazlem = false;
        for (iter2 = 0; iter2 < SpisUlic.Count; iter2++)
        {
          if (SpisUlic[iter2].ToString().CompareTo(odczytyTab.Rows[iter1][colOdczytyUlica].ToString()) == 0)
          {
            znalazlem = true;
            break;
          }
        }
        if (!znalazlem) SpisUlic.Add(odczytyTab.Rows[iter1][colOdczytyUlica].ToString());
      }

      cbSpisUlic.Items.Clear();
      for (iter1 = 0; iter1 < SpisUlic.Count; iter1++)
      {
        cbSpisUlic.Items.Add(SpisUlic[iter1].ToString());
      }

      if (cbSpisUlic.Text.Length > 0)
	    {
        znalazlem2 = false;
        for (iter1 = 0; iter1 < SpisUlic.Count; iter1++)
        {
          if (cbSpisUlic.Text.CompareTo(SpisUlic[iter1].ToString()) == 0)
          {
            znalazlem2 = true;
            break;
          }
        }
        if (!znalazlem2)
        {
          // The text is cleared before the checkbox is unchecked. If chFiltrujUlice_CheckedChanged
          // is raised, it therefore sees empty text and does not run pokazRekordy.
          cbSpisUlic.Text = "";
          chFiltrujUlice.Checked = false;
        }
	    }

    }

    /// <summary>
    /// Pokaż rekordy nieukryte lub ukryj rekordy na podstawie wybranego trybu pracy
    /// </summary>
    void pokazRekordy()
    {
      // Data is detached while every row's colUkryty flag is rewritten, and reattached at the end.
      OdlaczDane();

      ukrywanie = chUkrywajOdczytane.Checked;
      // An empty street selection turns the street filter off, whatever the checkbox says.
      bool filtrujUlice = (cbSpisUlic.Text.Length > 0) ? chFiltrujUlice.Checked : false;

      #region ukrywanie na zadanie czy filtrowanie na zadanie
      
      // In this mode a row is hidden only by the street filter, and only when that filter is
      // active.
      if (!ukrywanie)
      {
        for (int iter = 0; iter < odczytyTab.Rows.Count; iter++)
        {
          if (!filtrujUlice) odczytyTab.Rows[iter][colUkryty] = false;
          else
          {
            if (rekordDoUkrycia(odczytyTab.Rows[iter][colOdczytyUlica].ToString())) odczytyTab.Rows[iter][colUkryty] = true;
            else odczytyTab.Rows[iter][colUkryty] = false;
          }
        }
      }
      else
      {
        // In hiding mode a row starts as hidden and becomes visible if any column in
        // listaKompletnosci is null or empty. A DBNull value gives "" from ToString, so it counts
        // as empty. Example: the list holds columns 5 and 7, and a row has "12" and "" there; the
        // row stays visible. With an empty listaKompletnosci, nothing clears hideRecord, so every
        // row is hidden.
        for (int iter = 0; iter < odczytyTab.Rows.Count; iter++)
        {
          bool hideRecord = true;
          for (int iter2 = 0; iter2 < listaKompletnosci.Count; iter2++)
          {
            if (odczytyTab.Rows[iter][(byte)listaKompletnosci[iter2]] == null)
              hideRecord = false;
            else if (odczytyTab.Rows[iter][(byte)listaKompletnosci[iter2]].ToString().CompareTo("") == 0)
              hideRecord = false;
          }

          //dodatkowe filtrowanie po ulicy (filtr uliczny + ukrywanie dadzą wynik OR)
          if (!hideRecord && filtrujUlice)
            hideRecord = rekordDoUkrycia(odczytyTab.Rows[iter][colOdczytyUlica].ToString());

          //wpis czy odczyt ma być widoczny?
          if (hideRecord) odczytyTab.Rows[iter][colUkryty] = true;
          else odczytyTab.Rows[iter][colUkryty] = false;
        }
      }

      PodlaczDane();
      #endregion
    }

    private void chUkrywajOdczytane_CheckedChanged(object sender, EventArgs e)
    {
      pokazRekordy();
    }

    /// <summary>
    /// Wczytaj readings
    /// </summary>
		private void btPrzypiszOdczytyZPliku_Click(object sender, EventArgs e)
		{
      // Asks for confirmation only when either grid holds rows. Confirming clears the list, the
      // list file name and odczytyTab before the file dialog opens.
      bool usuwacListe = true;
      if (gvOdczyty.RowCount > 0 || gvLista.RowCount > 0)
        usuwacListe = (System.Windows.Forms.MessageBox.Show(ed("langObecnaListaIDaneZostanaUsuniete"), ed("langUwaga"),
        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes);

      if (true == usuwacListe)
      {
        this.plikAktualnejListy = "";
        tbPlik.Text = "";
        gvLista.Rows.Clear();

        OdlaczDane();
        odczytyTab.Rows.Clear();
			  OpenFileDialog ofd = new OpenFileDialog();
			
			  ofd.DefaultExt = "csv";
			  ofd.Filter = "(*.csv)|*.csv|All files (*.*)|*.*";
			  ofd.AddExtension = true;
			  ofd.RestoreDirectory = true;
			  ofd.Title = ed("langListaDoWczytania");
			  ofd.InitialDirectory = @"C:/";

			  // The default is UTF-16 (Encoding.Unicode). In Polish mode the radio buttons choose
			  // code page 1250, 852 or UTF-16. Language value 6 selects Windows Cyrillic 1251, and
			  // any other language keeps UTF-16.
			  Encoding encoding = Encoding.GetEncoding(Encoding.Unicode.CodePage);
        if (comm.wybranyJezyk == JezykKomunikacji.polski)
        {
          if (rbWin.Checked) encoding = System.Text.Encoding.GetEncoding(1250);
          if (rbDOS.Checked) encoding = Encoding.GetEncoding(852);
          if (rbUnicode.Checked) encoding = Encoding.GetEncoding(Encoding.Unicode.CodePage);
        }
        else if (comm.wybranyJezyk == 6) //RUSSIA
        {
          encoding = System.Text.Encoding.GetEncoding(1251);
        }

			  if (ofd.ShowDialog() == DialogResult.OK)
			  {
          // The whole file is decoded at once. A byte order mark would become part of the first
          // line, which is skipped as a header anyway.
          byte[] currentFile = System.IO.File.ReadAllBytes(ofd.FileName);              // read the text file...
          string str = encoding.GetString(currentFile);			  
          // Guarantees that the text ends with a line terminator. Each pass of the loop below cuts
          // up to a terminator, so the remainder always ends with one and IndexOfAny never returns
          // -1 there. Example: "a;b" becomes "a;b\n".
          if (!str.EndsWith("\r") && !str.EndsWith("\n")) str += "\n"; // ostatni wiersz bez znaku końca wiersza
 

			    string[] arr;

			    int numerWiersza = 0;
          bool zaMalo = false;
          

			    // A remainder of two characters or fewer is dropped, which covers a leftover
			    // terminator after the last line.
			    while (str.Length > 2)
			    {
            bool jednoznakowyKoniecWiersza = false;
            int a, b;
				    // CRLF is searched first. Only when the text holds no CRLF at all does a lone
				    // CR or LF end the line; in that case the cut advances by one character
				    // instead of two.
				    a = str.IndexOf("\r\n");
            if (a == -1)
            {
              a = str.IndexOfAny(new char[] { '\r', '\n' });
              if (!(a == -1)) jednoznakowyKoniecWiersza = true;
            }
            b = str.Length;

            string czesc = str.Substring(0, a);
            if(jednoznakowyKoniecWiersza) str = str.Substring(a + 1, b - a - 1);
            else str = str.Substring(a + 2, b - a - 2);
            
				    numerWiersza++;
				    // The first line is treated as the header and never imported.
				    if (numerWiersza > 1)
				    {
					    if (czesc.Length > 0)
					    {
                // All double quotes are removed before splitting. A quoted field that contains ';'
                // is therefore split like any other.
                string czesc2 = czesc.Replace("\"", "");
						    arr = czesc2.Split(new char[] {';'});
						    
                // Each data line must give from 67 fields up to the table's column count. The
                // first line that breaks this stops the import. Rows added before it remain in
                // odczytyTab, and the error message is shown instead of the success steps.
                // Example: a line with 66 fields sets zaMalo.
                if (arr.Length > odczytyTab.Columns.Count || arr.Length < 67) //jeżeli jest więcej danych (lub mniej niż 67 pól) else to powinno zostać obcięte ale pojawiają się błędy ze ścieżką
						    {
                  zaMalo = true;
                  break;
						    }
                // Only fields 0 to 66 are stored, and columns after them get their default values.
                // A stray CR is stripped from the last field.
                odczytyTab.Rows.Add(new object[] 
                { arr[0], arr[1], arr[2], arr[3], arr[4], arr[5], arr[6], arr[7], arr[8], arr[9],
                  arr[10],arr[11],arr[12],arr[13],arr[14],arr[15],arr[16],arr[17],arr[18],arr[19],
                  arr[20],arr[21],arr[22],arr[23],arr[24],arr[25],arr[26],arr[27],arr[28],arr[29],
                  arr[30],arr[31],arr[32],arr[33],arr[34],arr[35],arr[36],arr[37],arr[38],arr[39],
                  arr[40],arr[41],arr[42],arr[43],arr[44],arr[45],arr[46],arr[47],arr[48],arr[49],
                  arr[50],arr[51],arr[52],arr[53],arr[54],arr[55],arr[56],arr[57],arr[58],arr[59],
                  arr[60],arr[61],arr[62],arr[63],arr[64],arr[65],arr[66].Replace("\r","")});
					    }
				    }
			    }
          
          // Reattached in both cases, so a partial import is still shown.
          PodlaczDane();

          // Only a complete import records the file name, switches to the readings tab, rebuilds
          // the street list and disables btWczytaj. PlikOdczytow holds just the name without a
          // directory, and the autosave timer uses it.
          if (!zaMalo)
          {
            FileInfo infoPliku = new FileInfo(ofd.FileName);
            PlikOdczytow = infoPliku.Name;
            if (odczytyTab.Rows.Count > 0) tabProgram.SelectedTab = tabOdczyt;
            budujSpisUlic();
            btWczytaj.Enabled = false;
          }
          else System.Windows.Forms.MessageBox.Show(ed("langZaDuzoKolumnWPlikuDoWczytania"));
			  }
      }
		}

    /// <summary>
    /// Save Raw
    /// </summary>
		private void btBufferSave_Click(object sender, EventArgs e)
		{
      //nieskrytykowany obszar (tzn jeżeli coś się wczytuje to nie ma zaufania :-)
      if (comm.listaOdczytow.Count > 0 || comm.listaOdczytowRKR1.Count > 0 || comm.listaOdczytowRKR2.Count > 0 || comm.listaOdczytowRKR3.Count > 0)
      {
        // Runs only when at least one of the four comm lists has entries. The suggested name
        // follows the pattern "GE7Tool yyyy_MM_dd HH_mm_ss.raw", with each part after the year
        // padded to two digits.
        SaveFileDialog sfd = new SaveFileDialog();
        sfd.Filter = "GE7Tool raw|*.raw";
        sfd.DefaultExt = ".raw";
        sfd.AddExtension = true;
        sfd.RestoreDirectory = true;
        sfd.Title = ed("langGdzieZapisacOdczyty");
        sfd.FileName = "GE7Tool " + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString("D2") + "_" + DateTime.Now.Day.ToString("D2") + " " +
                   DateTime.Now.Hour.ToString("D2") + "_" + DateTime.Now.Minute.ToString("D2") + "_" + DateTime.Now.Second.ToString("D2") + ".raw";


        if (sfd.ShowDialog() == DialogResult.OK)
        {
          // The buffer flags stay set for the whole copy loop and are cleared before the file is
          // written.
          comm.OdczytZapisBufora = true;
          StringBuilder sb = new StringBuilder("GE7Tool buffer RAW " + DateTime.Now.ToString() + Environment.NewLine);

          bool ok = false;
          // Remembers where the header ends so that a failed pass can be discarded by truncating
          // back to it.
          int naglowek = sb.Length;
          comm.blokadaStosu = true;
          // The copy repeats until one pass through all four lists finishes without an exception.
          // There is no limit on the number of attempts.
          while (!ok)
          {
            try
            {
              sb.Length = naglowek; // ponowna próba od nagłówka, bez wpisów z nieudanej

              for (int iter = 0; iter < comm.listaOdczytow.Count; iter++)
              {
                // Each entry is tagged 1 to 4 by its source list. wczytajZRAW uses this first
                // character to choose the list and strips the two-character prefix.
                sb.Append("1:" + comm.listaOdczytow[iter].ToString());
                sb.Append(Environment.NewLine);
              }

              for (int iter = 0; iter < comm.listaOdczytowRKR1.Count; iter++)
              {
                sb.Append("2:" + comm.listaOdczytowRKR1[iter].ToString());
                sb.Append(Environment.NewLine);
              }

              for (int iter = 0; iter < comm.listaOdczytowRKR2.Count; iter++)
              {
                sb.Append("3:" + comm.listaOdczytowRKR2[iter].ToString());
                sb.Append(Environment.NewLine);
              }

              for (int iter = 0; iter < comm.listaOdczytowRKR3.Count; iter++)
              {
                sb.Append("4:" + comm.listaOdczytowRKR3[iter].ToString());
                sb.Append(Environment.NewLine);
              }

              ok = true;
            }
            catch { }
          }
          comm.OdczytZapisBufora = false; //umożliwia odczytywanie resztki zdarzeń
          comm.blokadaStosu = false;

          // StreamWriter on a path overwrites an existing file. Write(sb) writes the builder's
          // text.
          TextWriter tw = new StreamWriter(sfd.FileName);
          tw.Write(sb);
          tw.Close();
        }
        sfd.Dispose();
        sfd = null;
      }
		}

    /// <summary>
    /// Clears all four comm lists and refills them from a file written by btBufferSave_Click. The
    /// first line is the header; it is echoed to rtbDisplay and not stored.
    /// </summary>
    void wczytajZRAW(string sciezkaPliku)
    {
      //nieskrytykowany obszar (tzn jeżeli coś się wczytuje to nie ma zaufania :-)
      comm.OdczytZapisBufora = true;

      comm.listaOdczytow.Clear();
      comm.listaOdczytowRKR1.Clear();
      comm.listaOdczytowRKR2.Clear();
      comm.listaOdczytowRKR3.Clear();

      try
      {
        using (System.IO.StreamReader sr = new System.IO.StreamReader(sciezkaPliku))
        {
          string line = sr.ReadLine();
          rtbDisplay.AppendText(frmMain.ed("langZaladowanoZBufora") + "\n" + line + "\n");
          while ((line = sr.ReadLine()) != null)
          {
            if (line == null)
            {
              break;
            }

            if (line == "") continue;

            bool poprawny = true;
            // Validation works on the whole line, including the "n:" prefix. The two hex
            // characters at index 29 give a count that is doubled and added to 29 to get the
            // minimum length. Example: "1A" gives 26*2+29 = 81. Characters there that are not hex
            // make Convert.ToByte throw, and the outer catch then ends the load.
            if (line.Length < 57) poprawny = false;
            else // [2 5 29 30 31 32]
            {
              int bytow = Convert.ToByte(line.Substring(29, 2), 16) * 2;
              bytow += 29; //bo nie uwzgledniamy kodu z pocz i danych do 29 indeksu wlacznie
              if (line.Length < bytow) poprawny = false;
            }

            // Lines that fail validation, and lines with a first character other than 1 to 4, are
            // skipped silently.
            if (poprawny)
            {
              if (line[0].CompareTo('1') == 0) comm.listaOdczytow.Add(line.Substring(2, line.Length-2));
              else if (line[0].CompareTo('2') == 0) comm.listaOdczytowRKR1.Add(line.Substring(2, line.Length - 2));
              else if (line[0].CompareTo('3') == 0) comm.listaOdczytowRKR2.Add(line.Substring(2, line.Length - 2));
              else if (line[0].CompareTo('4') == 0) comm.listaOdczytowRKR3.Add(line.Substring(2, line.Length - 2));
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any exception stops reading the file. Entries already added stay in the lists.
        MessageBox.Show(ed("langOperacjaNieudana"), e.ToString());
      }
      // Cleared whether or not the load succeeded, because the catch does not rethrow.
      comm.OdczytZapisBufora = false;
    }

    /// <summary>
    /// Load raw
    /// </summary>
		private void btBufferLoad_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			
			ofd.DefaultExt = ".txt";
      ofd.Filter = "TXT (*.txt)|*.txt|TXT RFM-C2 (*.txt)|*.txt|RAW (*.raw)|*.raw";
      // FilterIndex is 1-based, so 3 is the RAW filter. Polish mode starts there, but a saved
      // registry choice overrides it.
      if (comm.wybranyJezyk == JezykKomunikacji.polski) { ofd.FilterIndex = 3; ofd.DefaultExt = ".raw"; }
      //pobierz ostatnio używany format wyboru pliku
      RegistryKey rk = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
      int zapamietanyFormat = -1;
      // A missing value or one that is not a number leaves -1, so the default filter is kept.
      try { zapamietanyFormat = Convert.ToInt16(rk.GetValue("defaultBufferFormat").ToString()); }
      catch { }
      if (zapamietanyFormat > -1) ofd.FilterIndex = zapamietanyFormat;
      rk.Close();
			
			ofd.AddExtension = true;
			ofd.RestoreDirectory = true;
			ofd.Title = ed("langListaDoWczytania");
			
			// Show the Dialog.
			// If the user clicked OK in the dialog, load the selected file in the chosen format.
			if(ofd.ShowDialog() == DialogResult.OK)
			{
        // The parser is chosen by the filter the user left selected, not by the file's extension.
        // A .raw file opened under filter 1 goes to wczytajZTXT.
        int wybranyFormat = ofd.FilterIndex;
        string sciezkaPliku = ofd.FileName;
        if (wybranyFormat == 1) wczytajZTXT(sciezkaPliku);
        else if (wybranyFormat == 2) wczytajZTXT_RFM_C2(sciezkaPliku);
        else if (wybranyFormat == 3) wczytajZRAW(sciezkaPliku);

        //zapamietaj wybrany typ dla nastepnych odczytów
        if (wybranyFormat > -1)
        {
          // The chosen index is saved so the next open starts on the same format.
          rk = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
          rk.SetValue("defaultBufferFormat", wybranyFormat.ToString());
          rk.Close();
        }
			}
			else
      {

      }

      ofd.Dispose();
      ofd = null;
		}

		private void chNieUzywajBufora_CheckedChanged(object sender, EventArgs e)
		{

		}

    private void timerAutozapisOdczyty_Tick(object sender, EventArgs e)
    {
      //zapisuj tylko gdy system odczytuje a nie wczytuje z pliku
      //zapisuj tylko, gdy plik został wybrany przez użytkownika a nie podany wiec autosave odczywa ekran startowy
      if (!this.chZaznaczone.Checked && chAutozapisOdczytow.Checked)
      {
        // Autosave needs a remembered name that contains "CSV" in any case, e.g. "odczyty.csv"
        // gives "ODCZYTY.CSV". It also runs only while chZaznaczone is unchecked and autosave is
        // checked.
        if (PlikOdczytow.Length > 0 && PlikOdczytow.ToUpper().IndexOf("CSV") > -1) //nie zapisuj do plików bez rozszerzenia CSV nigdy
        {
          this.ZapiszWlasnyFormatOdczytow(PlikOdczytow);
          // The save button is marked red. timerWylaczKolorPrzyciskuZapisu later restores its
          // normal look.
          btZapiszWlasnyFormatOdczytow.BackColor = Color.Red;
          timerWylaczKolorPrzyciskuZapisu.Enabled = true;
        }
      }
    }

    private void timerWylaczKolorPrzyciskuZapisu_Tick(object sender, EventArgs e)
    {
      btZapiszWlasnyFormatOdczytow.UseVisualStyleBackColor = true;
    }

    /// <summary>
    /// While the port is open, each tick writes one byte to test the link. The first failure stops
    /// this timer so the message does not appear on every tick.
    /// </summary>
    private void timerSprawdzPort_Tick(object sender, EventArgs e)
    {
      //sprawdz czy port ciagle jest OK
      if (!comm.PortIsClosed())
      {
        try
        {
          comm.WriteData(new byte[] { 0x37 }, 1);
        }
        catch (Exception ex)
        {
          timerSprawdzPort.Enabled = false;
          System.Windows.Forms.MessageBox.Show(ed("langSpradzPodlaczenieRFM") + "\n\n" + ex.Message);
        }
      }

      // Another part of the program raises this flag. It is handled here on the next tick: the
      // auto-programming and auto-click timers stop, their buttons return to the idle labels, and
      // the flag is reset.
      if (comm.ProszeWylaczycAutomatyke)
      {
        //automaty wymuszaja asynch wiec tu natychmist wylacz
        if (timerAutoProgramowanie.Enabled)
        {
          timerAutoProgramowanie.Enabled = false;
          btAutoProgramowanie.Text = "4";
        }

        if (btAutoClick.Text == "Disable")
        {
          btAutoClick.Text = "Enable";
          timerNaciskacz.Enabled = false;
        }

        comm.ProszeWylaczycAutomatyke = false;
      }
    }

    /// <summary>
    /// The flag is set before the two handlers run. The list is opened first and loaded second, and
    /// this order matters.
    /// </summary>
    private void btWczytajListeDoOdczytow_Click(object sender, EventArgs e)
    {
      WczytanieZEkranuStartowego = true;
      btOtworzListe_Click(sender, e);
      btWczytaj_Click(sender, e);
    }

    private void btAutoWidth_Click(object sender, EventArgs e)
    {
      // Refresh repaints the red colour before the resizing blocks the UI. Only columns 0 to 9 are
      // resized, so the grid must have at least ten columns.
      btAutoWidth.BackColor = Color.Red;
      btAutoWidth.Refresh();

      gvOdczyty.AutoResizeColumn(0, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(1, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(2, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(3, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(4, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(5, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(6, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(7, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(8, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
			gvOdczyty.AutoResizeColumn(9, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
      
			btAutoWidth.UseVisualStyleBackColor = true;
    }

    /// <summary>
    /// Resets every ID cell in gvLista to black, then turns red each ID that appears on more than
    /// one row. Only values of exactly 8 characters are compared, with exact and case-sensitive
    /// matching.
    /// </summary>
    private void SprawdzPowtarzalnoscRekordow(bool wyswietlKomunikat)
    {
      for (int iter = 0; iter < gvLista.RowCount; iter++)
      {
        gvLista[colZarzadzanieRadioNR, iter].Style.ForeColor = System.Drawing.Color.Black;
      }

      // Each entry is the 8-character ID followed by row indexes, each ending with ';'. Example:
      // "12345678" on rows 0 and 4 gives "123456780;4;". The first 8 characters identify the
      // group.
      List<string> powtorzeniaOMSZPoczatkami = new List<string>();
      bool znaleziono = false;
      for (int iter = 0; iter < gvLista.RowCount; iter++)
      {
        string value = (gvLista[colZarzadzanieRadioNR, iter].Value != null && gvLista[colZarzadzanieRadioNR, iter].Value.ToString().Length == 8) ?
                        gvLista[colZarzadzanieRadioNR, iter].Value.ToString() : "";
         if (value.Length == 8)
         {
            bool doNext = false;
            //jeżeli jakis poczatek tego ID szesnastk się powtórzył, ustaw vrtość na koniec czyli to co jest prócz SN (szesnastkowego)
            for (int i = 0; i < powtorzeniaOMSZPoczatkami.Count; i++)
            {
              if (powtorzeniaOMSZPoczatkami[i].Substring(0, 8) == value) //wypuść dane, każda liczba zakonczona średnikiem
              {
                powtorzeniaOMSZPoczatkami[i] += iter.ToString() + ";";
                doNext = true; znaleziono = true;
                break;
              }
            }
            if (!doNext)
              powtorzeniaOMSZPoczatkami.Add(value + iter.ToString() + ";"); //dodaj nowy początek
         }
      }

      for (int i = 0; i < powtorzeniaOMSZPoczatkami.Count; i++)
      {
        string rekord = powtorzeniaOMSZPoczatkami[i];
        
        //licz wszystkie średniki
        int srednikowOdczytanych = 0;
        for (int a = 0; a < rekord.Length; a++)
        {
          if (rekord[a] == ';') srednikowOdczytanych++;
        }

        // More than one ';' means at least two rows share the ID. The ID is cut off and every
        // listed row index is parsed and colored red.
        if (srednikowOdczytanych > 1)
        {
          rekord = rekord.Substring(8, rekord.Length - 8);
          while (rekord.IndexOf(";") > -1)
          {
            gvLista[colZarzadzanieRadioNR, Convert.ToInt16(rekord.Substring(0, rekord.IndexOf(";")))].Style.ForeColor = System.Drawing.Color.Red;
            rekord = rekord.Remove(0, rekord.IndexOf(";") + 1);
          }
        }
      }

      // The warning appears only when the caller asks for it and at least one duplicate was found.
      if (wyswietlKomunikat && znaleziono)
        System.Windows.Forms.MessageBox.Show(frmMain.ed("langNaLiscieObecneZdublowaneRekordy"),
          ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// Toggles the off-list panel by shrinking or growing gvOdczyty by 143 pixels. Each call must
    /// flip SpozaListyUkryte so the heights stay balanced. Hiding the panel also unchecks
    /// chRejestrujSpozaListy. The unlock button is shown only outside Polish mode.
    /// </summary>
    private void przelaczSpozaListy(bool UruchomienieProgramu)
    {
      if (SpozaListyUkryte)
      {
        chRejestrujSpozaListy.Visible = true;
        gvOdczyty.Height -= 143;
        btPrzelaczSpozaListy.Text = "\\/";
        SpozaListyUkryte = false;

        if(comm.wybranyJezyk != JezykKomunikacji.polski) btUnlockReadings.Visible = true;
      }
      else
      {
        chRejestrujSpozaListy.Visible = false;
        chRejestrujSpozaListy.Checked = false;
        gvOdczyty.Height += 143;
        btPrzelaczSpozaListy.Text = "/\\";
        SpozaListyUkryte = true;
        btUnlockReadings.Visible = false;
      }

      // During startup the registry is not written back, so the state being restored is not saved
      // again. Otherwise "1" is stored when the panel is now visible.
      if (!UruchomienieProgramu)
      {
        RegistryKey regkey0 = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
        regkey0.SetValue("outlistedVisible", (SpozaListyUkryte) ? "0" : "1");
        regkey0.Close();
      }
    }

    private void btPrzelaczSpozaListy_Click(object sender, EventArgs e)
    {
      przelaczSpozaListy(false);
    }

    private void cbSpisUlic_KeyPress(object sender, KeyPressEventArgs e)
    {
      // The typed character is replaced with a null character, so choices come only from the
      // drop-down list.
      e.KeyChar = (char)0;
    }

    private void chFiltrujUlice_CheckedChanged(object sender, EventArgs e)
    {
      // Re-filters only when a street is chosen. Otherwise the checkbox has no effect on the rows.
      if (cbSpisUlic.Text.Length > 0)
        pokazRekordy();
    }

    private void cbSpisUlic_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (chFiltrujUlice.Checked)
        pokazRekordy();
    }

    private void gvOdczyty_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      // The pause state from before editing is saved and pause is forced on; counting is also
      // suspended. CellEndEdit restores both, so the two handlers must stay paired.
      stanPauzyPrzedEdycja = chPauzaPrzypisan.Checked;
      chPauzaPrzypisan.Checked = true; //włącz pauzę
      wstrzymajLiczenieOdczytanych = true;
    }

    private void gvOdczyty_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      chPauzaPrzypisan.Checked = stanPauzyPrzedEdycja;
      wstrzymajLiczenieOdczytanych = false;
    }

    private void cbSpisUlic_Click(object sender, EventArgs e)
    {
      cbSpisUlic.DroppedDown = true;
    }

    private void cbSpisUlic_DropDown(object sender, EventArgs e)
    {
      // The panel grows to the left by 100 pixels while the list is open, keeping its right edge
      // fixed. DropDownClosed undoes exactly the same amounts.
      panelFiltr.Left -= 100;
      panelFiltr.Width += 100;
    }

    private void cbSpisUlic_DropDownClosed(object sender, EventArgs e)
    {
      panelFiltr.Left += 100;
      panelFiltr.Width -= 100;
    }

    private void btUzupelnijNrM_Click(object sender, EventArgs e)
    {
      // Adds an eight-cell row with the serial number in the second cell and "F" in the sixth.
      gvLista.Rows.Add(new object[] { "", mtbNumerSeryjny.Text, "", "", "", "F", "", "" });
    }

    //wersja FW26
    private byte[] slowoKonfiguracyjneKomunikatuS1_fw26()
    {
      // All three values default to 0. A combo whose first character is not 1 to 8 leaves its
      // value at 0, and empty combo text makes Text[0] throw. In OMS mode with FW29 the combos are
      // ignored, and only the history checkbox sets the second value to 9.
      byte gr1T1 = 0;
      byte gr1T2 = 0;
      byte gr2 = 0;

      if (rbOMS.Checked && rbFW29.Checked)
      {
        //gr1 ma byc ustawiony domyslnie
        if (chOMSwysylajHistorie.Checked) gr1T2 = 9;
      }
      else
      {
        #region grupa 1 typ 1
        if (cbGroupS1Type1.Text[0] == '1')
        {
          gr1T1 = 1;
        }
        else if (cbGroupS1Type1.Text[0] == '2')
        {
          gr1T1 = 2;
        }
        else if (cbGroupS1Type1.Text[0] == '3')
        {
          gr1T1 = 3;
        }
        else if (cbGroupS1Type1.Text[0] == '4')
        {
          gr1T1 = 4;
        }
        else if (cbGroupS1Type1.Text[0] == '5')
        {
          gr1T1 = 5;
        }
        else if (cbGroupS1Type1.Text[0] == '6')
        {
          gr1T1 = 6;
        }
        else if (cbGroupS1Type1.Text[0] == '7')
        {
          gr1T1 = 7;
        }
        else if (cbGroupS1Type1.Text[0] == '8')
        {
          gr1T1 = 8;
        }
        #endregion

        #region grupa 1 typ 2
        if (cbGroupS1Type2.Text[0] == '1')
        {
          gr1T2 = 1;
        }
        else if (cbGroupS1Type2.Text[0] == '2')
        {
          gr1T2 = 2;
        }
        else if (cbGroupS1Type2.Text[0] == '3')
        {
          gr1T2 = 3;
        }
        else if (cbGroupS1Type2.Text[0] == '4')
        {
          gr1T2 = 4;
        }
        else if (cbGroupS1Type2.Text[0] == '5')
        {
          gr1T2 = 5;
        }
        else if (cbGroupS1Type2.Text[0] == '6')
        {
          gr1T2 = 6;
        }
        else if (cbGroupS1Type2.Text[0] == '7')
        {
          gr1T2 = 7;
        }
        else if (cbGroupS1Type2.Text[0] == '8')
        {
          gr1T2 = 8;
        }
        #endregion

        #region grupa 1 typ 3
        if (cbGroupS1Type3.Text[0] == '1')
        {
          gr2 = 1;
        }
        else if (cbGroupS1Type3.Text[0] == '2')
        {
          gr2 = 2;
        }
        else if (cbGroupS1Type3.Text[0] == '3')
        {
          gr2 = 3;
        }
        else if (cbGroupS1Type3.Text[0] == '4')
        {
          gr2 = 4;
        }
        else if (cbGroupS1Type3.Text[0] == '5')
        {
          gr2 = 5;
        }
        else if (cbGroupS1Type3.Text[0] == '6')
        {
          gr2 = 6;
        }
        else if (cbGroupS1Type3.Text[0] == '7')
        {
          gr2 = 7;
        }
        else if (cbGroupS1Type3.Text[0] == '8')
        {
          gr2 = 8;
        }
        #endregion
      }

      // The first value goes in the low nibble, the second in the high nibble, and the third in
      // the upper byte; the result is returned low byte first. Example: 3, 5 and 2 give 0x0253,
      // returned as {0x53, 0x02}. With history in OMS mode, 9 shifted gives 0x90.
      ushort intzslowo = (ushort)(gr1T1 + ((byte)(gr1T2 << 4)) + (gr2 * 256));
      return new byte[] { (byte)intzslowo, (byte)(intzslowo >> 8) };
    }

    /// <summary>
    /// Same encoding as the S1 version, read from the S2 combos. In OMS mode with FW29 every value
    /// stays 0, so the word is {0x00, 0x00}.
    /// </summary>
    private byte[] slowoKonfiguracyjneKomunikatuS2_fw26()
    {
      byte gr1T1 = 0;
      byte gr1T2 = 0;
      byte gr2 = 0;

      if (rbOMS.Checked && rbFW29.Checked)
      {
        //gr1 ma byc ustawiony domyslnie
      }
      else
      {
        #region grupa 1 typ 1
        if (cbGroupS2Type1.Text[0] == '1')
        {
          gr1T1 = 1;
        }
        else if (cbGroupS2Type1.Text[0] == '2')
        {
          gr1T1 = 2;
        }
        else if (cbGroupS2Type1.Text[0] == '3')
        {
          gr1T1 = 3;
        }
        else if (cbGroupS2Type1.Text[0] == '4')
        {
          gr1T1 = 4;
        }
        else if (cbGroupS2Type1.Text[0] == '5')
        {
          gr1T1 = 5;
        }
        else if (cbGroupS2Type1.Text[0] == '6')
        {
          gr1T1 = 6;
        }
        else if (cbGroupS2Type1.Text[0] == '7')
        {
          gr1T1 = 7;
        }
        else if (cbGroupS2Type1.Text[0] == '8')
        {
          gr1T1 = 8;
        }
        #endregion

        #region grupa 1 typ 2
        if (cbGroupS2Type2.Text[0] == '1')
        {
          gr1T2 = 1;
        }
        else if (cbGroupS2Type2.Text[0] == '2')
        {
          gr1T2 = 2;
        }
        else if (cbGroupS2Type2.Text[0] == '3')
        {
          gr1T2 = 3;
        }
        else if (cbGroupS2Type2.Text[0] == '4')
        {
          gr1T2 = 4;
        }
        else if (cbGroupS2Type2.Text[0] == '5')
        {
          gr1T2 = 5;
        }
        else if (cbGroupS2Type2.Text[0] == '6')
        {
          gr1T2 = 6;
        }
        else if (cbGroupS2Type2.Text[0] == '7')
        {
          gr1T2 = 7;
        }
        else if (cbGroupS2Type2.Text[0] == '8')
        {
          gr1T2 = 8;
        }
        #endregion

        #region grupa 1 typ 3
        if (cbGroupS2Type3.Text[0] == '1')
        {
          gr2 = 1;
        }
        else if (cbGroupS2Type3.Text[0] == '2')
        {
          gr2 = 2;
        }
        else if (cbGroupS2Type3.Text[0] == '3')
        {
          gr2 = 3;
        }
        else if (cbGroupS2Type3.Text[0] == '4')
        {
          gr2 = 4;
        }
        else if (cbGroupS2Type3.Text[0] == '5')
        {
          gr2 = 5;
        }
        else if (cbGroupS2Type3.Text[0] == '6')
        {
          gr2 = 6;
        }
        else if (cbGroupS2Type3.Text[0] == '7')
        {
          gr2 = 7;
        }
        else if (cbGroupS2Type3.Text[0] == '8')
        {
          gr2 = 8;
        }
        #endregion
      }

      ushort intzslowo = (ushort)(gr1T1 + ((byte)(gr1T2 << 4)) + (gr2 * 256));
      return new byte[] { (byte)intzslowo, (byte)(intzslowo >> 8) };
    }    

    //wersja FW29
    private byte[] slowoKonfiguracyjneKomunikatuS1_fw29()
    {
      // Here the defaults are 255, and a '-' or any unmatched first character keeps that value.
      // Each value is masked to four bits before packing, so 255 becomes 15.
      byte gr1T1 = 255;
      byte gr1T2 = 255;
      byte gr2 = 255;

      if (rbOMS.Checked && rbFW29.Checked)
      {
        // In OMS mode the first value is 0 and the other two keep 255 unless history is requested.
        gr1T1 = 0;
        if (chOMSwysylajHistorie.Checked) gr1T2 = 9;
      }
      else
      {
        #region grupa 1 typ 1
        if (cbGroupS1Type1.Text[0] == '-')
        {
          //255
        }
        else if (cbGroupS1Type1.Text[0] == '1')
        {
          gr1T1 = 1;
        }
        else if (cbGroupS1Type1.Text[0] == '2')
        {
          gr1T1 = 2;
        }
        else if (cbGroupS1Type1.Text[0] == '3')
        {
          gr1T1 = 3;
        }
        else if (cbGroupS1Type1.Text[0] == '4')
        {
          gr1T1 = 4;
        }
        else if (cbGroupS1Type1.Text[0] == '5')
        {
          gr1T1 = 5;
        }
        else if (cbGroupS1Type1.Text[0] == '6')
        {
          gr1T1 = 6;
        }
        else if (cbGroupS1Type1.Text[0] == '7')
        {
          gr1T1 = 7;
        }
        else if (cbGroupS1Type1.Text[0] == '8')
        {
          gr1T1 = 8;
        }
        #endregion

        #region grupa 1 typ 2
        if (cbGroupS1Type2.Text[0] == '-')
        {
          //255
        }
        else if (cbGroupS1Type2.Text[0] == '1')
        {
          gr1T2 = 1;
        }
        else if (cbGroupS1Type2.Text[0] == '2')
        {
          gr1T2 = 2;
        }
        else if (cbGroupS1Type2.Text[0] == '3')
        {
          gr1T2 = 3;
        }
        else if (cbGroupS1Type2.Text[0] == '4')
        {
          gr1T2 = 4;
        }
        else if (cbGroupS1Type2.Text[0] == '5')
        {
          gr1T2 = 5;
        }
        else if (cbGroupS1Type2.Text[0] == '6')
        {
          gr1T2 = 6;
        }
        else if (cbGroupS1Type2.Text[0] == '7')
        {
          gr1T2 = 7;
        }
        else if (cbGroupS1Type2.Text[0] == '8')
        {
          gr1T2 = 8;
        }
        #endregion

        #region grupa 1 typ 3
        if (cbGroupS1Type3.Text[0] == '-')
        {
          //255
        }
        else if (cbGroupS1Type3.Text[0] == '1')
        {
          gr2 = 1;
        }
        else if (cbGroupS1Type3.Text[0] == '2')
        {
          gr2 = 2;
        }
        else if (cbGroupS1Type3.Text[0] == '3')
        {
          gr2 = 3;
        }
        else if (cbGroupS1Type3.Text[0] == '4')
        {
          gr2 = 4;
        }
        else if (cbGroupS1Type3.Text[0] == '5')
        {
          gr2 = 5;
        }
        else if (cbGroupS1Type3.Text[0] == '6')
        {
          gr2 = 6;
        }
        else if (cbGroupS1Type3.Text[0] == '7')
        {
          gr2 = 7;
        }
        else if (cbGroupS1Type3.Text[0] == '8')
        {
          gr2 = 8;
        }
        #endregion
      }

      // Example: every combo set to '-' gives 0x0F + 0xF0 + 0x0F00 = 0x0FFF, returned as {0xFF,
      // 0x0F}. In OMS mode with history the word is 0x0F90, returned as {0x90, 0x0F}.
      ushort intzslowo = (ushort)((gr1T1 & 0x0F) + ((byte)((gr1T2 & 0x0F) << 4)) + (((gr2 & 0x0F) * 256)));
      return new byte[] { (byte)intzslowo, (byte)(intzslowo >> 8) };
    }

    #endregion
  }
}
