/*
 * Keeps reading configurations, toggles on the advanced tab, and the reading grids of the main
 * form. Configurations are read from numbered registry values under kluczRejestru into
 * spisKonfiguracji, and can be written to a Unicode text file with wersjaKonfiguracji before each
 * line. The four reading buffers in comm are copied into a timestamped .raw log. comm's
 * blokadaStosu and OdczytZapisBufora flags are set during the copy and cleared afterwards. Grid
 * handlers renumber IR rows, colour each row's second cell, and open the meter editor for a
 * double-clicked reading.
 */
using System;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.IO;
using System.IO.Ports;
using PCComm;
using Microsoft.Win32;

namespace PCComm
{
  public partial class frmMain : Form
  {
    #region readings configuration

    /// <summary>
    /// Counts the stored values first, then reads confsettings1 to confsettingsN in order and
    /// appends each to spisKonfiguracji without clearing it, so entries already in the list are
    /// kept; finally fills cbListaKonfiguracji from the list.
    /// </summary>
    private void wczytajKonfiguracjeZRejestru()
    {
      int ilosc = liczKonfiguracjeWRejestrze();
      RegistryKey kluczB = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
      for(Int32 i=1;i<=ilosc;i++)
	spisKonfiguracji.Add(kluczB.GetValue("confsettings" + i.ToString()));
      kluczB.Close();
      wczytajKonfiguracjeDoComboboxu(cbListaKonfiguracji);
    }

    /// <summary>
    /// Counts consecutive values confsettings1, confsettings2 and so on, stopping at the first
    /// missing one, where the "0" default is returned; with values 1, 2 and 4 present the result is
    /// 2.
    /// </summary>
    private Int32 liczKonfiguracjeWRejestrze()
    {
      Int32 ilosc = 0;
      int i = 1;
      RegistryKey kluczB = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
      while (kluczB.GetValue("confsettings" + i.ToString(), "0") != "0")
      {
	ilosc++;
	i++;
      }
      kluczB.Close();
      return (ilosc);
    }

    /// <summary>
    /// Builds one line per configuration as "version:config" ended by "\n", then overwrites the
    /// file in UTF-16 (Encoding.Unicode); version 3 with entries A and B gives "3:A\n3:B\n".
    /// </summary>
    private void ZapiszKonfiguracjeDoPliku(string nazwaPliku)
    {
      StringBuilder bufor = new StringBuilder("");
      for (Int32 i = 1; i <= spisKonfiguracji.Count; i++)
      {
	bufor.Append(wersjaKonfiguracji + ":" + spisKonfiguracji[i - 1].ToString() + "\n");
      }
      StreamWriter plik = new StreamWriter(nazwaPliku, false, Encoding.Unicode);
      plik.Write(bufor.ToString());
      plik.Close();
    }

    #endregion readings configuration

    #region tab advanced

    /// <summary>
    /// Turning factory mode off also hides the details panel and clears detaleNowychPodzielnikow,
    /// so both are reset the next time it is turned on.
    /// </summary>
    private void chFactoryMode_CheckedChanged(object sender, EventArgs e)
    {
      if (chFactoryMode.Checked)
      {
	timerWyswietlDane.Enabled = true;
	btWyswietlDodawanieAdresow.Visible = true;
      }
      else
      {
	timerWyswietlDane.Enabled = false;
	btWyswietlDodawanieAdresow.Visible = false;
	panelDetails.Visible = false;
        detaleNowychPodzielnikow = false;
      }
    }

    void chWyswietlajZProgramowania_CheckedChanged(object sender, EventArgs e)
    {
      // The checkbox state is copied straight into comm, which reads pobierajZProgramowania
      // itself.
      comm.pobierajZProgramowania = chWyswietlajZProgramowania.Checked;
    }

    private void btUnlockReadings_Click(object sender, EventArgs e)
    {
      // ImageIndex serves as the lock state, alternating between 0 and 1; the reading columns are
      // set up again after each toggle.
      if (btUnlockReadings.ImageIndex == 0)
	btUnlockReadings.ImageIndex = 1;
      else
	btUnlockReadings.ImageIndex = 0;
      UstawKolumnyOdczytow();
    }

    private void btReadingsKeyUnlock_Click(object sender, EventArgs e)
    {
      // The decode key spinner can be edited only while ImageIndex is 1.
      if (btReadingsKeyUnlock.ImageIndex == 0)
      {
	btReadingsKeyUnlock.ImageIndex = 1;
	nudKluczDeszyfrujacyOdczyty.Enabled = true;
      }
      else
      {
	btReadingsKeyUnlock.ImageIndex = 0;
	nudKluczDeszyfrujacyOdczyty.Enabled = false;
      }
    }

    private void nudKluczDeszyfrujacyOdczyty_ValueChanged(object sender, EventArgs e)
    {
      // Convert.ToUInt16 rounds a fractional decimal to the nearest whole number and throws for
      // values outside 0 to 65535.
      comm.DecodeKey = Convert.ToUInt16(nudKluczDeszyfrujacyOdczyty.Value);
    }

    private void btDevIRReadingsTests_Click(object sender, EventArgs e)
    {
      KonfigurujPodzielnik();
    }

    private void btAutoProgramowanie_Click(object sender, EventArgs e)
    {
      // Stopping resets the countdown shown on the button to 4; starting keeps the current text,
      // so each new run counts down from 4.
      if (timerAutoProgramowanie.Enabled)
      {
	timerAutoProgramowanie.Enabled = false;
	btAutoProgramowanie.Text = "4";
      }
      else
      {
	timerAutoProgramowanie.Enabled = true;
      }
    }

    /// <summary>
    /// The button text is the countdown. Each tick decrements it, and when it drops below 1 it
    /// returns to 4 and one divider is configured. Starting from 4 the text goes 3, 2, 1, then
    /// configuration runs on the fourth tick. Any exception, such as non-numeric text or a failure
    /// in KonfigurujPodzielnik, is swallowed and leaves the text unchanged.
    /// </summary>
    private void timerAutoProgramowanie_Tick(object sender, EventArgs e)
    {
      try
      {
	Int16 licznik = Convert.ToInt16(btAutoProgramowanie.Text);
	licznik--;
	if (licznik < 1)
	{
	  licznik = 4;
	  KonfigurujPodzielnik();
	  gvOdczytIR.Refresh();
	}
	btAutoProgramowanie.Text = licznik.ToString();
      }
      catch { }
    }

    #endregion tab advanced
    #region tab readings

    private void gvOdczytIR_DoubleClick(object sender, EventArgs e)
    {
      // scisniete alternates between sizing columns to cell content without headers and the
      // default sizing, which includes headers.
      if (!scisniete)
      {
	gvOdczytIR.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader);
	scisniete = true;
      }
      else
      {
	scisniete = false;
	gvOdczytIR.AutoResizeColumns();
      }
    }

    private void btSzukajNaLiscie_Click(object sender, EventArgs e)
    {
      // The dialog gets this form and gvLista, and is disposed after it closes.
      formWyszukiwanie f = new formWyszukiwanie(this, gvLista);
      f.ShowDialog();
      f.Dispose();
    }

    private void chAktualizacjaParametrowPracy_Click(object sender, EventArgs e)
    {
      AktualizujDaneProgramowania();
    }

    private void btZapiszLog_Click(object sender, EventArgs e)
    {
      ZapiszLogOdczytow();
    }

    private void ZapiszLogOdczytow()
    {
      // A log is written only when at least one of the four buffers has entries and the folder
      // text names an existing directory.
      if (comm.listaOdczytow.Count > 0 || comm.listaOdczytowRKR1.Count > 0 || comm.listaOdczytowRKR2.Count > 0 || comm.listaOdczytowRKR3.Count > 0)
      {
	if (Directory.Exists(tbFolderLogow.Text))
	{
	  // The file name is appended directly to the folder text, so that text must end in a
	  // backslash, as btWybierzFolderLogow ensures; the name pattern is "Log yyyy-MM-dd  HH_mm_ss"
	  // with two spaces.
	  string sciezkaLogu = tbFolderLogow.Text + "Log " + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString("D2") + "-" + DateTime.Now.Day.ToString("D2") + "  " + DateTime.Now.Hour.ToString("D2") + "_" + DateTime.Now.Minute.ToString("D2") + "_" + DateTime.Now.Second.ToString("D2");
	  ZapiszBuforRAW(sciezkaLogu + ".raw");
	}
      }
    }

    /// <summary>
    /// Writes a header with the current time, then every entry of the four buffers with the
    /// prefixes 1: to 4:. comm's flags are set for the duration of the copy.
    /// </summary>
    void ZapiszBuforRAW(string sciezkaPliku)
    {
      StringBuilder tresc = new StringBuilder("RAW " + DateTime.Now.ToString() + System.Environment.NewLine);
      bool skopiowano = false;
      int naglowek = tresc.Length;
      comm.blokadaStosu = true;
      comm.OdczytZapisBufora = true;
      // The loop ends only after a pass finishes without an exception; after a failed pass the
      // builder is cut back to the header, so entries are never written twice.
      while (!skopiowano)
      {
	try
	{
	  tresc.Length = naglowek; // ponowna próba od nagłówka, bez wpisów z nieudanej
	  for (int i = 0; i < comm.listaOdczytow.Count; i++)
	  {
	    tresc.Append("1:" + comm.listaOdczytow[i].ToString());
	    tresc.Append(System.Environment.NewLine);
	  }
	  for (int i = 0; i < comm.listaOdczytowRKR1.Count; i++)
	  {
	    tresc.Append("2:" + comm.listaOdczytowRKR1[i].ToString());
	    tresc.Append(System.Environment.NewLine);
	  }
	  for (int i = 0; i < comm.listaOdczytowRKR2.Count; i++)
	  {
	    tresc.Append("3:" + comm.listaOdczytowRKR2[i].ToString());
	    tresc.Append(System.Environment.NewLine);
	  }
	  for (int i = 0; i < comm.listaOdczytowRKR3.Count; i++)
	  {
	    tresc.Append("4:" + comm.listaOdczytowRKR3[i].ToString());
	    tresc.Append(System.Environment.NewLine);
	  }
	  skopiowano = true;
	}
	catch { }
      }
      comm.OdczytZapisBufora = false;
      comm.blokadaStosu = false;
      // The file is written after the flags are cleared, using StreamWriter's default UTF-8
      // encoding; the access change that follows is made on plikBufora, and its errors are
      // ignored.
      TextWriter plik = new StreamWriter(sciezkaPliku);
      plik.Write(tresc);
      plik.Close();
      try
      {
	GrantAccess(plikBufora);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Adds an Allow rule giving the well-known World SID full control of the directory, inherited
    /// by files and subfolders. NoPropagateInherit limits that inheritance to direct children. The
    /// method returns true or throws.
    /// </summary>
    private bool GrantAccess(string fullPath)
    {
      DirectoryInfo dInfo = new DirectoryInfo(fullPath);
      System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();
      dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ObjectInherit | System.Security.AccessControl.InheritanceFlags.ContainerInherit, System.Security.AccessControl.PropagationFlags.NoPropagateInherit, System.Security.AccessControl.AccessControlType.Allow));
      dInfo.SetAccessControl(dSecurity);
      return true;
    }


    private void btWybierzFolderLogow_Click(object sender, EventArgs e)
    {
      // The dialog is rooted at the Desktop and opens at the current log folder.
      FolderBrowserDialog f = new FolderBrowserDialog();
      f.ShowNewFolderButton = true;
      FolderBrowserDialogEx.SetRootFolder(f, FolderBrowserDialogEx.CsIdl.Desktop);
      f.SelectedPath = tbFolderLogow.Text;
      f.ShowDialog();
      // The selection is taken whenever the path exists, whatever button closed the dialog, and a
      // trailing backslash is added if missing.
      if (Directory.Exists(f.SelectedPath))
      {
	if (f.SelectedPath.Substring(f.SelectedPath.Length - 1, 1) == "\\")
	  tbFolderLogow.Text = f.SelectedPath;
	else
	  tbFolderLogow.Text = f.SelectedPath + "\\";
      }
    }

    /// <summary>
    /// Finds the gvLista row whose trimmed radio number matches the double-clicked reading's, and
    /// pushes "3" into daneDoPrzekazania before opening formDodajWodomierz. Afterwards the first
    /// eight columns are copied back into the reading row. Duplicates are then checked again and
    /// buffered readings reassigned. DoEvents lets pending UI messages run before that
    /// reassignment.
    /// </summary>
    private void gvOdczyty_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      if (gvOdczyty.Rows.Count > 0 && gvLista.Rows.Count > 0)
      {
	string s = gvOdczyty[colOdczytyRadioNR, gvOdczyty.CurrentCell.RowIndex].Value.ToString().Trim();
	bool isFound = false;
	int i = 0;
	for (i = 0; i < gvLista.RowCount; i++)
	{
	  if ((gvLista[colZarzadzanieRadioNR, i].Value.ToString().Trim()).CompareTo(s) == 0)
	  {
	    isFound = true;
	    break;
	  }
	}
	if (isFound)
	{
	  gvLista.CurrentCell = gvLista[colZarzadzanieRadioNR, i];
          daneDoPrzekazania.Add("3");
	  formDodajWodomierz okno = new formDodajWodomierz(this);
	  okno.ShowDialog();
	  okno.Dispose();
	  for (i = 0; i < 8; i++)
	  {
	    gvOdczyty[i, gvOdczyty.CurrentCell.RowIndex].Value = 
	      gvLista[i, gvLista.CurrentCell.RowIndex].Value;
	  }
	  SprawdzPowtarzalnoscRekordow(false);
	  Application.DoEvents();
	  PrzypiszOdczytyZBufora();
	}
      }
    }
    #endregion tab readings

    private void frmMain_Shown(object sender, EventArgs e)
    {
      // The startup screen thread is stopped with Abort once the main form is first shown.
      watekEkranuStartowego.Abort();
      Activate();
    }

    private void btUsunOdczytyIRZTabeli_Click(object sender, EventArgs e)
    {
      if (gvOdczytIR.Rows.Count > 0)
	if (MessageBox.Show(ed("langCzyNapewnoUsunac"),
	ed("langUwaga"),
	    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
	{
	  // Selected indices are sorted and removed from highest to lowest, so each removal leaves the
	  // pending lower indices valid; with rows 2 and 5 selected, row 5 goes first, then row 2.
	  ArrayList zaznaczoneWiersze = new ArrayList();
	  for (Int32 i = 0; i < gvOdczytIR.SelectedRows.Count; i++)
	  {
	    zaznaczoneWiersze.Add(gvOdczytIR.SelectedRows[i].Index);
	  }
	  zaznaczoneWiersze.Sort();
	  for (Int32 i = zaznaczoneWiersze.Count - 1; i >= 0; i--)
	  {
	    gvOdczytIR.Rows.RemoveAt((Int32)zaznaczoneWiersze[i]);
	  }
	}
    }

    private void gvOdczytIR_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      // Renumbers the record column from the first added row to the end, starting at 1.
      for (Int32 i = e.RowIndex; i < gvOdczytIR.RowCount; i++)
      {
	gvOdczytIR[colOdczytyIRNRrekordu.Index, i].Value = (i + 1).ToString();
      }
    }

    private void gvOdczytIR_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      // After a removal, the rows that follow shift up and are renumbered in the same way.
      for (Int32 i = e.RowIndex; i < gvOdczytIR.RowCount; i++)
      {
	gvOdczytIR[colOdczytyIRNRrekordu.Index, i].Value = (i + 1).ToString();
      }
    }

    /// <summary>
    /// Only column 1 of data rows is coloured, in priority order: black, red, blue, then white.
    /// Black is for the all-ones radio number. Red is for a status in column 3 other than "OK",
    /// except status_26_D8 on devices of version 2.6 or later. Blue is for temperatures differing
    /// by more than 2.0, such as 21.5 and 24.0.
    /// </summary>
    private void gvOdczytIR_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      if (e.RowIndex >= 0)
      {
	if (e.ColumnIndex == 1)
	{
	  // The version comes from column 5; text containing "OMS" counts as 2.6, and unparseable text
	  // leaves 0, so those rows never get the status_26_D8 exception.
	  double wersjaUrzadzenia = 0;
	  try
	  {
	    if (gvOdczytIR[5, e.RowIndex].Value.ToString().IndexOf("OMS") > -1)
	    {
	      wersjaUrzadzenia = 2.6;
	    }
	    else
	    {
	      wersjaUrzadzenia = Convert.ToDouble(gvOdczytIR[5, e.RowIndex].Value.ToString());
	    }
	  }
	  catch { }
	  //if nr radiowy=0xffffffff, wtedy kolor zmieniany na czarny
	  if (gvOdczytIR[colOdczytyIRRadioNr, e.RowIndex].Value.ToString().CompareTo("4294967295") == 0 || gvOdczytIR[colOdczytyIRRadioNr, e.RowIndex].Value.ToString().CompareTo("FFFFFFFF") == 0)
	  {
	    gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.Black;
	    gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.White;
	    gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.DarkGray;
	    gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.White;
	  }
	  else
	  {
	    if (gvOdczytIR[3, e.RowIndex].Value.ToString().CompareTo("OK") != 0 && !(wersjaUrzadzenia >= 2.6 && gvOdczytIR[3, e.RowIndex].Value.ToString().CompareTo(status_26_D8) == 0))
	    {
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.Red;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.White;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.DarkRed;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.White;
	    }
	    else if (gvOdczytIR[indeksKolumnaTemperaturaATK, e.RowIndex].Value.ToString().CompareTo("#") != 0 && gvOdczytIR[indeksKolumnaTemperaturaATT, e.RowIndex].Value.ToString().CompareTo("#") != 0 && Math.Abs(Convert.ToDouble(gvOdczytIR[indeksKolumnaTemperaturaATK, e.RowIndex].Value) - Convert.ToDouble(gvOdczytIR[indeksKolumnaTemperaturaATT, e.RowIndex].Value)) > 2.0)
	    {
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.Blue;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.White;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.DarkBlue;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.White;
	    }
	    else
	    {
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.White;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.White;
	      gvOdczytIR[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.Black;
	    }
	  }
	}
      }
    }

    #region colors and labels
    private void gvOdczyty_Enter(object sender, EventArgs e)
    {
      labNrWiersza.Visible = true;
    }

    private void gvOdczyty_RowEnter(object sender, DataGridViewCellEventArgs e)
    {
      // Shows a 1-based row number; the label appears when the grid gains focus and is hidden when
      // the tab is left.
      labNrWiersza.Text = (e.RowIndex + 1).ToString();
    }

    private void tabOdczyt_Leave(object sender, EventArgs e)
    {
      labNrWiersza.Visible = false;
    }
    #endregion colors and labels

    /// <summary>
    /// Saves the current import column layout to the registry.
    /// </summary>
    private void btZapamietajUklad_Click(object sender, EventArgs e)
    {
      zapiszKolumnyImportuDoRejestru();
    }

  }
}
