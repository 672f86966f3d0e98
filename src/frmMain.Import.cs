/*
 * Drives the main form's tabs for readings, the meter list, CSV import and settings: it colours
 * readings-grid cells, sorts the three grids by street and house number, and saves settings to the
 * current-user registry key named by kluczRejestru. Import runs in stages. Opening a file fills
 * the mapping combo boxes from its header line, and the mapping saved in the registry is then
 * re-applied. The preview parses every later line into gvPodglad using those mappings, and a
 * transfer button copies the preview rows into gvLista. Combo boxes and export list boxes share
 * one convention: each item starts with a two-digit column number ("07 Street"), which other
 * methods parse back with Substring(0, 2). Several grid operations tick chPauzaPrzypisan for their
 * duration and restore its earlier state afterwards.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.IO;
using System.Resources;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Media;

namespace PCComm
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns true only when the index matches one of the twelve
        /// colSredniaTempKomfortuMiesiecznieSTO13 to STO24 columns. The painting handler checks
        /// this group last, so a column that also belongs to an earlier colour group takes that
        /// group's colour.
        /// </summary>
        private bool kolumnaNiebieska(int nrKolumny)
        {
            bool tak = false;
            if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO13) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO14) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO15) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO16) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO17) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO18) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO19) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO20) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO21) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO22) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO23) tak = true;
            else if (nrKolumny == colSredniaTempKomfortuMiesiecznieSTO24) tak = true;
            return tak;
        }

        /// <summary>
        /// Chooses colours by changing the cell's Style rather than drawing anything, and does not
        /// cancel the default painting. The radio number column takes its colour from the same
        /// row's status cell. Every other column takes the colour of the first group check that
        /// matches (green, yellow, red, then blue). Columns in no group keep whatever style they
        /// already had.
        /// </summary>
        private void gvOdczyty_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
        {
            // Header cells arrive with RowIndex -1, which cannot be used to index gvOdczyty, so
            // they are skipped.
            if (e.RowIndex < 0) return;
            // kolumny z informacją o numerze radia
            if (e.ColumnIndex == colOdczytyRadioNR)
            {
                // Three outcomes follow. A null or empty status gives white with a light-grey
                // selection, the exact text "OK" gives green, and any other text gives pink.
                if (gvOdczyty[colOdczytyStatus, e.RowIndex].Value != null && gvOdczyty[colOdczytyStatus, e.RowIndex].Value.ToString().Length > 0)
                {
                    // CompareTo is a case-sensitive culture comparison, so "ok" or "OK " falls
                    // into the pink branch.
                    if (gvOdczyty[colOdczytyStatus, e.RowIndex].Value.ToString().CompareTo("OK") == 0)
                    {
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.Green;
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.White;
                        // The selection colours match the normal colours, so selecting a row does
                        // not hide the status colour.
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.Green;
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.White;
                    }
                    else
                    {
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.Pink;
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.Pink;
                        gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.Black;
                    }
                }
                else
                {
                    gvOdczyty[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.White;
                    gvOdczyty[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
                    gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.LightGray;
                    gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.Black;
                }
            }
            else if (kolumnaZielona(e.ColumnIndex))
            {
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.LightGreen;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.Green;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.White;
            }
            else if (kolumnaZolta(e.ColumnIndex))
            {
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.LightYellow;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.Yellow;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.Black;
            }
            else if (kolumnaCzerwona(e.ColumnIndex))
            {
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.LightSalmon;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.Salmon;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.Black;
            }
            else if (kolumnaNiebieska(e.ColumnIndex))
            {
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.BackColor = Color.LightSkyBlue;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionBackColor = Color.Blue;
                gvOdczyty[e.ColumnIndex, e.RowIndex].Style.SelectionForeColor = Color.White;
            }
        }

        /// <summary>
        /// Replaces odczytyTab with a sorted copy: street ascending, then house number descending.
        /// Any code still holding the old table does not see the new order. How the number column
        /// orders depends on that DataColumn's type. Nothing happens when the grid is empty.
        /// </summary>
        private void sortujOdczytyPoNrDomu()
        {
            if (gvOdczyty.Rows.Count > 0)
            {
                // The table is swapped out between OdlaczDane and PodlaczDane, so the grid is
                // rebound to the new table produced by ToTable.
                OdlaczDane();
                DataView dv = odczytyTab.DefaultView;
                // Column names are put in brackets so that names with spaces or special characters
                // still parse in the DataView sort expression.
                dv.Sort = "[" + odczytyTab.Columns[colOdczytyUlica].ColumnName + "] ASC, [" + odczytyTab.Columns[colOdczytyNr].ColumnName + "] DESC";
                odczytyTab = dv.ToTable();
                PodlaczDane();
            }
        }

        /// <summary>
        /// Sorts gvLista through a temporary hidden key column that holds the street text followed
        /// by the house number left-padded with zeros to six characters. For example, "Lipowa" with
        /// 7 gives "Lipowa000007" and with 12 gives "Lipowa000012", so 7 sorts before 12 instead of
        /// after it as plain text would. The key column is removed once the sort is done.
        /// </summary>
        private void sortujListePoNrDomu()
        {
            if (gvLista.Rows.Count > 0)
            {
                // The column count is read before the add, so nr becomes the index of the new key
                // column.
                int nr = gvLista.Columns.Count;
                DataGridViewColumn column = new DataGridViewColumn();
                DataGridViewCell cell = new DataGridViewTextBoxCell();
                column.CellTemplate = cell;
                column.HeaderText = "template";
                column.Name = "template";
                column.Visible = false;
                column.Width = 0;
                gvLista.Columns.Add(column);
                for (int i = 0; i < gvLista.Rows.Count; i++)
                {
                    string nr_domu = "";
                    if (gvLista[colZarzadzanieNr, i].Value != null) nr_domu = gvLista[colZarzadzanieNr, i].Value.ToString();
                    if (nr_domu.Length == 0)
                    {
                        // An empty house number gives the street plus "000000", which puts such
                        // rows first within their street. A null street with an empty number
                        // produces just "000000".
                        gvLista[nr, i].Value = gvLista[colZarzadzanieUlica, i].Value + "000000";
                    }
                    else
                    {
                        int dl = nr_domu.Length;
                        // Numbers that already have six or more characters are left unpadded.
                        for (int j = 0; j < 6 - dl; j++) nr_domu = "0" + nr_domu;
                        if (gvLista[colZarzadzanieUlica, i].Value != null) gvLista[nr, i].Value = gvLista[colZarzadzanieUlica, i].Value + nr_domu;
                        else gvLista[nr, i].Value = nr_domu;
                    }
                }
                gvLista.Sort(gvLista.Columns[nr], ListSortDirection.Ascending);
                // Removing the key column after sorting keeps the row order the sort produced.
                gvLista.Columns.RemoveAt(nr);
            }
        }

        /// <summary>
        /// Does the same as sortujListePoNrDomu but with fixed positions. Column 3 is the street
        /// and column 4 is the house number, matching the row layout built in
        /// btImportPodglad_Click.
        /// </summary>
        private void sortujPodgladPoNrDomu()
        {
            if (gvPodglad.Rows.Count > 0)
            {
                int nr = gvPodglad.Columns.Count;
                DataGridViewColumn column = new DataGridViewColumn();
                DataGridViewCell cell = new DataGridViewTextBoxCell();
                column.CellTemplate = cell;
                column.HeaderText = "template";
                column.Name = "template";
                column.Visible = false;
                column.Width = 0;
                gvPodglad.Columns.Add(column);
                for (int i = 0; i < gvPodglad.Rows.Count; i++)
                {
                    string nr_domu = "";
                    if (gvPodglad[4, i].Value != null) nr_domu = gvPodglad[4, i].Value.ToString();
                    if (nr_domu.Length == 0)
                    {
                        gvPodglad[nr, i].Value = gvPodglad[3, i].Value + "000000";
                    }
                    else
                    {
                        int dl = nr_domu.Length;
                        for (int j = 0; j < 6 - dl; j++) nr_domu = "0" + nr_domu;
                        if (gvPodglad[3, i].Value != null) gvPodglad[nr, i].Value = gvPodglad[3, i].Value + nr_domu;
                        else gvPodglad[nr, i].Value = nr_domu;
                    }
                }
                gvPodglad.Sort(gvPodglad.Columns[nr], ListSortDirection.Ascending);
                gvPodglad.Columns.RemoveAt(nr);
            }
        }

        /// <summary>
        /// Writes each setting control to the registry key opened for writing. A radio group writes
        /// its value only when one of its buttons is checked, so with none checked the earlier
        /// stored value stays. Numbers and flags are stored as strings, and flags use "1" and "0".
        /// </summary>
        private void ZapiszRejestr()
        {
            RegistryKey reg;
            reg = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
            if (rbPolski.Checked) reg.SetValue("language", "pl");
            if (rbAngielski.Checked) reg.SetValue("language", "en");
            if (rbWloski.Checked) reg.SetValue("language", "it");
            if (rbFrancuski.Checked) reg.SetValue("language", "fr");
            if (rbHiszpanski.Checked) reg.SetValue("language", "es");
            if (rbCzeski.Checked) reg.SetValue("language", "cz");
            if (rbTurecki.Checked) reg.SetValue("language", "tur");
            if (rbSlowacki.Checked) reg.SetValue("language", "slo");

            if (rbWin.Checked) reg.SetValue("LastCPExportSelected", "1250");
            if (rbDOS.Checked) reg.SetValue("LastCPExportSelected", "852");
            if (rbUnicode.Checked) reg.SetValue("LastCPExportSelected", "unicode");

            string data = "";
            // Concatenates the two-digit prefixes of the items with no separator. For example,
            // items "03 ..." and "12 ..." are stored as "0312", so a reader must split the value
            // every two characters.
            for (int i = 0; i < lbWybraneDoUkrywania.Items.Count; i++) data += lbWybraneDoUkrywania.Items[i].ToString().Substring(0, 2);
            reg.SetValue("KompletDanych29", data);

            reg.SetValue("CSVautosave", chAutozapisOdczytow.Checked ? "1" : "0");

            reg.SetValue("individualAESKeys", chIndywidualneKluczeAES.Checked ? "1" : "0");
            reg.SetValue("AESKeysFile", tbPlikKluczyAES.Text);

            string data1 = "";
            for (int i = 0; i < lbExportSelected.Items.Count; i++) data1 += lbExportSelected.Items[i].ToString().Substring(0, 2);
            // One extra character records chNiezaznaczoneUkrywaj, so "0312" with the box ticked is
            // stored as "03121". A reader must treat the last character as this flag, not as part
            // of a column number.
            if (!chNiezaznaczoneUkrywaj.Checked) data1 += "0"; else data1 += "1";
            reg.SetValue("ExportColumns29", data1);

            reg.SetValue("UpdateCheck", chSprawdzajUpdaty.Checked ? "1" : "0");

            // Decimal values are turned into text with the current culture's formatting.
            reg.SetValue("BufferSize", nudWielkoscBufora.Value.ToString());
            reg.SetValue("DecodeKey", nudKluczDeszyfrujacyOdczyty.Value.ToString());
            reg.SetValue("LogFolder", tbFolderLogow.Text);
            if (chLogowanieBufora.Checked) reg.SetValue("Logging", "1"); else reg.SetValue("Logging", "0");

            reg.SetValue("KeyAES", tbKeyAES.Text);

            reg.Close();

        }

        /// <summary>
        /// Saves the settings, then applies column visibility and read-only state at once from the
        /// current controls, before showing the message box.
        /// </summary>
        private void btZapiszUstawienia_Click_1(object sender, EventArgs e)
        {
            ZapiszRejestr();
            UstawKolumnyOdczytow();
            MessageBox.Show(ed("langZrestartujProgram"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Runs a linear search over lbExportSelected and parses each item's first two characters
        /// as a byte. It stops at the first match. An item whose prefix is not a number from 0 to
        /// 255 makes Convert.ToByte throw.
        /// </summary>
        private bool jestWybranaDoExportu(int kolumna)
        {
            bool tak = false;
            for (int i = 0; i < lbExportSelected.Items.Count; i++)
                if (kolumna == Convert.ToByte(lbExportSelected.Items[i].ToString().Substring(0, 2))) { tak = true; break; }
            return tak;
        }

        /// <summary>
        /// Sets visibility and editability for every readings column in one pass. colZaznaczony and
        /// colUkryty are always hidden. Other columns are shown unless "hide unselected" is ticked
        /// and the column is missing from the export list. When the unlock button shows image 0,
        /// only the remarks and manual columns stay editable; otherwise every column is editable.
        /// </summary>
        private void UstawKolumnyOdczytow()
        {
            // filtrowanie kolumn
            bool zablokujKolumnyEdytowalne = btUnlockReadings.ImageIndex == 0;
            for (int i = 0; i < gvOdczyty.ColumnCount; i++)
            {
                if (i == colZaznaczony || i == colUkryty) gvOdczyty.Columns[i].Visible = false;
                else gvOdczyty.Columns[i].Visible = !chNiezaznaczoneUkrywaj.Checked || jestWybranaDoExportu(i);
                if (!zablokujKolumnyEdytowalne || i == colOdczytyUwagi || i == colOdczytyReczny)
                    gvOdczyty.Columns[i].ReadOnly = false;
                else gvOdczyty.Columns[i].ReadOnly = true;
            }

        }

        private void btZastosujKolumny_Click(object sender, EventArgs e)
        {
            UstawKolumnyOdczytow();
        }

        private void btCzyscBufor_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(ed("langCzyNapewnoWyczyscicBufor"), ed("langUwaga"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Clears the readings only after the user answers Yes.
                czyscBufor();
            }
        }

        /// <summary>
        /// Empties the four reading lists held by comm. The grids that display readings are not
        /// touched here.
        /// </summary>
        private void czyscBufor()
        {
            comm.listaOdczytow.Clear();
            comm.listaOdczytowRKR1.Clear();
            comm.listaOdczytowRKR2.Clear();
            comm.listaOdczytowRKR3.Clear();
        }

        private void chartWykres_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Moves the selected item from lewy to prawy and keeps prawy in ascending order of the
        /// two-digit prefix, provided it was sorted before. For example, with prawy holding 02, 05
        /// and 09, moving 07 gives miejsce 2. The item is appended at index 3, copied to index 2,
        /// and the copy now at index 4 is removed, leaving 02, 05, 07, 09.
        /// </summary>
        private void NaPrawo(ListBox lewy, ListBox prawy)
        {
            if (lewy.Items.Count > 0 && lewy.SelectedItem != null)
            {
                int nrKolumny = Convert.ToInt16(lewy.SelectedItem.ToString().Substring(0, 2));
                int miejsce = 0;
                for (int i = 0; i < prawy.Items.Count; i++)
                {
                    int nrKolumny2 = Convert.ToInt16(prawy.Items[i].ToString().Substring(0, 2));
                    // The count stops at the first larger number, so miejsce is the number of
                    // leading items whose number is not larger. Equal numbers land after the
                    // existing ones.
                    if (nrKolumny2 > nrKolumny) break;
                    miejsce++;
                }
                // Adding before removing matters, because lewy.SelectedItem still refers to the
                // moved object only until it is removed.
                prawy.Items.Add(lewy.SelectedItem);
                lewy.Items.Remove(lewy.SelectedItem);
                // ustaw w odpowiednim polu
                int skad = prawy.Items.Count - 1;
                int dokad = miejsce;
                // After the Add, miejsce is never beyond the last index. When it equals the last
                // index, the insert and remove cancel out and the item stays at the end.
                if (skad >= 0 && dokad >= 0 && dokad < prawy.Items.Count)
                {
                    prawy.Items.Insert(dokad, prawy.Items[skad]);
                    prawy.Items.RemoveAt(skad + 1);
                    prawy.SelectedIndex = dokad;
                }
            }
        }

        private void btNaPrawo_Click(object sender, EventArgs e)
        {
            NaPrawo(lbExportAll, lbExportSelected);
        }

        /// <summary>
        /// Returns the item to the end of lewy with no ordering, unlike the sorted insert done by
        /// NaPrawo.
        /// </summary>
        private void NaLewo(ListBox lewy, ListBox prawy)
        {
            if (prawy.Items.Count > 0 && prawy.SelectedItem != null)
            {
                lewy.Items.Add(prawy.SelectedItem);
                prawy.Items.Remove(prawy.SelectedItem);
            }
        }

        private void btNaLewo_Click(object sender, EventArgs e)
        {
            NaLewo(lbExportAll, lbExportSelected);
        }

        private void lbExportAll_DoubleClick(object sender, EventArgs e)
        {
            btNaPrawo_Click(sender, e);
        }

        private void lbExportSelected_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void lbExportSelected_DoubleClick(object sender, EventArgs e)
        {
            btNaLewo_Click(sender, e);
        }

        /// <summary>
        /// Fills the combo with "-" (no mapping) followed by each header field prefixed with its
        /// zero-based index in two digits. For example, the fields Meter and Radio become "00
        /// Meter" and "01 Radio". The preview later parses that prefix back as the field index.
        /// </summary>
        private void wypelnijCombo(String[] values, ComboBox combobox1)
        {
            combobox1.Items.Clear();
            combobox1.Text = "-";
            combobox1.Items.Add("-");
            if (values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++) combobox1.Items.Add(i.ToString("D2") + " " + values[i]);
            }
        }

        /// <summary>
        /// Chooses the file encoding, reads only the header line of the chosen file, and fills the
        /// eight mapping combos from it. Afterwards it always re-applies the mapping saved in the
        /// registry, even when the dialog was cancelled, and ignores whether that succeeded.
        /// </summary>
        private void btOtworzPlikDoImportu_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.DefaultExt = "csv";
            openFileDialog1.Filter = "Import (*.csv)|*.csv|All files (*.*)|*.*";
            openFileDialog1.AddExtension = true;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.Title = ed("langListaDoWczytania");
            openFileDialog1.InitialDirectory = @"C:/";
            // Encoding.Unicode here is UTF-16 little-endian. For Polish the import radio buttons
            // replace this choice, and for Turkish code page 1254 is always used.
            Encoding enc = rbUnicode2.Checked ? Encoding.Unicode : Encoding.UTF8;

            if (comm.wybranyJezyk == JezykKomunikacji.polski)
            {
                enc = Encoding.Unicode;
                if (rbKodowanieImportWin.Checked) enc = Encoding.GetEncoding(1250);
                if (rbKodowanieImportDOS.Checked) enc = Encoding.GetEncoding(852);
            }
            else if (comm.wybranyJezyk == JezykKomunikacji.turecki) // tur
            {
                enc = Encoding.GetEncoding(1254);
            }

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                FileInfo fileInfo = new FileInfo(openFileDialog1.FileName);
                // The file is rejected when it cannot be opened exclusively, for example while
                // another program has it open.
                if (!IsFileLocked(fileInfo))
                {
                    tbPlikDoImportu.Text = openFileDialog1.FileName;
                    try
                    {
                        byte[] buffer = File.ReadAllBytes(openFileDialog1.FileName);
                        // Converting CRLF to LF and then every LF to CRLF makes line endings
                        // uniform without doubling them. A lone CR is left unchanged.
                        string text = enc.GetString(buffer).Replace("\r\n", "\n").Replace("\n", "\r\n");
                        if (buffer.Length > 0)
                        {
                            // Guarantees a terminator, so IndexOf finds the end of the first line
                            // even in a one-line file.
                            if (!text.EndsWith("\r\n")) text += "\r\n";
                            String[] values;
                            int koniecLinii = text.IndexOf("\r\n");
                            int length = text.Length;
                            String str = text.Substring(0, koniecLinii);
                            if (text.Length > 0)
                            {
                                // Quotes are removed rather than parsed, so the split sees only
                                // separator characters.
                                string str1 = str.Replace("\"", "");
                                // Each character of the separator text acts as a separator; for
                                // example, ";," splits on both.
                                values = str1.Split(tbImportSeparator.Text.ToCharArray());
                                wypelnijCombo(values, cbKolumnaNrWodomierza);
                                wypelnijCombo(values, cbKolumnaImie);
                                wypelnijCombo(values, cbKolumnaMiasto);
                                wypelnijCombo(values, cbKolumnaNazwisko);
                                wypelnijCombo(values, cbKolumnaNr);
                                wypelnijCombo(values, cbKolumnaRadioNr);
                                wypelnijCombo(values, cbKolumnaTyp);
                                wypelnijCombo(values, cbKolumnaUlica);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }
                else MessageBox.Show(ed("langFileISBusy"));
            }
            odczytajKolumnyImportuZRejestr();
        }

        /// <summary>
        /// Reports true when the file cannot be opened for reading with no sharing. Any IOException
        /// counts as locked, including FileNotFoundException for a missing file. Other exceptions,
        /// such as UnauthorizedAccessException, propagate to the caller.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.None
                );
            }
            catch (IOException)
            {
                // uchwyt pliku zajety
                return true;
            }
            finally
            {
                // The stream is closed in finally, so the check never keeps the file open.
                if (stream != null) stream.Close();
            }

            // file not locked
            return false;
        }

        /// <summary>
        /// Restores the import encoding and separator, with defaults of "Unicode" and ";". A
        /// missing key or value makes the GetValue or ToString call throw, and the empty catch then
        /// keeps the default. Any stored text other than "Unicode" selects UTF-8.
        /// </summary>
        private void odczytajKonfiguracjeImportu()
        {
            RegistryKey reg;
            reg = Registry.CurrentUser.OpenSubKey(kluczRejestru, false);

            string encoding = "Unicode";
            try
            {
                encoding = reg.GetValue("importEncodingEU").ToString();
            }
            catch { }
            if (encoding.Equals("Unicode")) rbUnicode2.Checked = true; else rbUTF8.Checked = true;

            string separator = ";";
            try
            {
                separator = reg.GetValue("importSeparator").ToString();
            }
            catch { }
            if (reg != null) reg.Close();
            tbImportSeparator.Text = separator;
        }

        /// <summary>
        /// Restores the column mapping stored by zapiszKolumnyImportuDoRejestru: eight combo texts
        /// and an encoding tag joined by the saved separator, for example "00 Meter;01
        /// Radio;-;...;Win". It returns false when nothing is stored or when any stored text is not
        /// an item of its combo.
        /// </summary>
        private bool odczytajKolumnyImportuZRejestr()
        {
            bool ok = true;
            string value = "";
            string separator = tbImportSeparator.Text;
            RegistryKey reg;
            reg = Registry.CurrentUser.OpenSubKey(kluczRejestru, false);
            try
            {
                value = reg.GetValue("importSetup").ToString();
                // If reading importSetup throws, this line is skipped and the separator from the
                // text box is used. The saved separator is used only when both reads succeed.
                separator = reg.GetValue("importSeparator").ToString(); // układ zapisany z tym separatorem
            }
            catch { }
            if (reg != null) reg.Close();

            if (value.Length > 0)
            {
                string[] values = value.Split(separator.ToCharArray());

                // The non-short-circuit &= makes every combo get its restore attempt even after an
                // earlier one fails.
                ok &= WpiszDoKombo(cbKolumnaNrWodomierza, values[0]);
                ok &= WpiszDoKombo(cbKolumnaRadioNr, values[1]);
                ok &= WpiszDoKombo(cbKolumnaTyp, values[2]);
                ok &= WpiszDoKombo(cbKolumnaUlica, values[3]);
                ok &= WpiszDoKombo(cbKolumnaNr, values[4]);
                ok &= WpiszDoKombo(cbKolumnaNazwisko, values[5]);
                ok &= WpiszDoKombo(cbKolumnaImie, values[6]);
                ok &= WpiszDoKombo(cbKolumnaMiasto, values[7]);

                // The ninth field is the encoding tag. "DOS" and "Win" select their code pages,
                // and anything else selects Unicode.
                if (values[8].CompareTo("DOS") == 0) rbKodowanieImportDOS.Checked = true;
                else if (values[8].CompareTo("Win") == 0) rbKodowanieImportWin.Checked = true;
                else rbKodowanieImportUnicode.Checked = true;
            }
            else ok = false;
            return ok;
        }
        /// <summary>
        /// Sets the combo text only when an item with exactly that text exists. This keeps a stale
        /// stored mapping from putting text into the combo that matches no item.
        /// </summary>
        private bool WpiszDoKombo(ComboBox kombo, string text)
        {
            bool ok = false;
            for (int i = 0; i < kombo.Items.Count; i++) if (kombo.Items[i].ToString().CompareTo(text) == 0)
                {
                    ok = true;
                    break;
                }
            if (ok) kombo.Text = text;
            return ok;
        }

        public void zapiszKolumnyImportuDoRejestru()
        {
            string separator = tbImportSeparator.Text;
            RegistryKey reg;
            reg = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
            // Stores the combo texts as they are, including the "-" for unmapped columns and the
            // two-digit prefixes. The reader therefore matches whole item texts, not field names.
            string data = cbKolumnaNrWodomierza.Text + separator + cbKolumnaRadioNr.Text + separator
                + cbKolumnaTyp.Text + separator + cbKolumnaUlica.Text + separator + cbKolumnaNr.Text
                + separator + cbKolumnaNazwisko.Text + separator + cbKolumnaImie.Text
                + separator + cbKolumnaMiasto.Text + separator;
            if (rbKodowanieImportDOS.Checked) data += "DOS"; else if (rbKodowanieImportWin.Checked) data += "Win"; else data += "Unicode";
            reg.SetValue("importSetup", data);
            reg.SetValue("importSeparator", tbImportSeparator.Text);
            reg.SetValue("importEncodingEU", rbUnicode2.Checked ? "Unicode" : "UTF-8");
            reg.Close();
        }

        /// <summary>
        /// Parses the whole file into gvPodglad. The first line is skipped as the header and empty
        /// lines are ignored. Each mapped field is taken from the index in its combo's two-digit
        /// prefix, and unmapped ("-") fields stay empty. Any exception, such as a line with fewer
        /// fields than a mapped index, ends the loop and is shown. Rows added before it stay in the
        /// preview.
        /// </summary>
        private void btImportPodglad_Click(object sender, EventArgs e)
        {
            string separator = tbImportSeparator.Text;
            if (tbPlikDoImportu.Text.Length > 0)
            { // wczytaj zawartośc pliku
                try
                {
                    gvPodglad.Rows.Clear();

                    // Uses the same encoding rules as btOtworzPlikDoImportu_Click, so the preview
                    // decodes the file the same way the header was decoded.
                    Encoding enc = rbUnicode2.Checked ? Encoding.Unicode : Encoding.UTF8;

                    if (comm.wybranyJezyk == JezykKomunikacji.polski)
                    {
                        enc = Encoding.Unicode;
                        if (rbKodowanieImportWin.Checked) enc = Encoding.GetEncoding(1250);
                        else if (rbKodowanieImportDOS.Checked) enc = Encoding.GetEncoding(852);
                    }
                    else if (comm.wybranyJezyk == JezykKomunikacji.turecki) // tur
                    {
                        enc = Encoding.GetEncoding(1254);
                    }

                    byte[] buffer = File.ReadAllBytes(tbPlikDoImportu.Text);
                    string text = enc.GetString(buffer).Replace("\r\n", "\n").Replace("\n", "\r\n");
                    // Guarantees that every line ends with CRLF. Each pass removes one line and
                    // its terminator, so the loop ends when text is empty.
                    if (text.Length > 0 && !text.EndsWith("\r\n")) text += "\r\n";
                    String[] values;
                    int linia = 0;
                    while (text.Length != 0)
                    {
                        int nowa = text.IndexOf("\r\n");
                        int length = text.Length;
                        String str = text.Substring(0, nowa);
                        text = text.Substring(nowa + 2, length - nowa - 2);
                        linia++;
                        if (linia > 1)
                        {
                            if (str.Length > 0)
                            {
                                string str1 = str.Replace("\"", "");
                                values = str1.Split(separator.ToCharArray());

                                string nrWodomierza = "";
                                if (cbKolumnaNrWodomierza.Text != "-")
                                {
                                    nrWodomierza = values[Convert.ToByte(cbKolumnaNrWodomierza.Text.Substring(0, 2))];
                                }

                                string radioNr = "";
                                if (cbKolumnaRadioNr.Text != "-")
                                {
                                    radioNr = values[Convert.ToByte(cbKolumnaRadioNr.Text.Substring(0, 2))];
                                    // Short radio numbers are zero-padded to eight characters; for
                                    // example, "1234" becomes "00001234".
                                    if (radioNr.Length < 8) radioNr = radioNr.PadLeft(8, '0');
                                }

                                string typ = "";
                                if (cbKolumnaTyp.Text != "-")
                                {
                                    typ = values[Convert.ToByte(cbKolumnaTyp.Text.Substring(0, 2))];
                                }

                                string ulica = "";
                                if (cbKolumnaUlica.Text != "-")
                                {
                                    ulica = values[Convert.ToByte(cbKolumnaUlica.Text.Substring(0, 2))];
                                }

                                string nr = "";
                                if (cbKolumnaNr.Text != "-")
                                {
                                    nr = values[Convert.ToByte(cbKolumnaNr.Text.Substring(0, 2))];
                                }

                                string nazwisko = "";
                                if (cbKolumnaNazwisko.Text != "-")
                                {
                                    nazwisko = values[Convert.ToByte(cbKolumnaNazwisko.Text.Substring(0, 2))];
                                }

                                string imie = "";
                                if (cbKolumnaImie.Text != "-")
                                {
                                    imie = values[Convert.ToByte(cbKolumnaImie.Text.Substring(0, 2))];
                                }

                                string miasto = "";
                                if (cbKolumnaMiasto.Text != "-")
                                {
                                    miasto = values[Convert.ToByte(cbKolumnaMiasto.Text.Substring(0, 2))];
                                }

                                // This column order (meter, radio, type, street, number, surname,
                                // first name, city) is what sortujPodgladPoNrDomu and
                                // btPrzerzucDoListy_Click index by position.
                                gvPodglad.Rows.Add(new object[] { nrWodomierza, radioNr, typ, ulica, nr, nazwisko, imie, miasto });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Appends every preview row to gvLista in the same eight-column order, then checks for
        /// duplicate records. The preview is not cleared, so a second click adds the same rows
        /// again.
        /// </summary>
        private void btPrzerzucDoListy_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gvPodglad.Rows.Count; i++)
            {
                gvLista.Rows.Add(new object[] { gvPodglad[0, i].Value, gvPodglad[1, i].Value, gvPodglad[2, i].Value, gvPodglad[3, i].Value, gvPodglad[4, i].Value, gvPodglad[5, i].Value, gvPodglad[6, i].Value, gvPodglad[7, i].Value });
            }
            // Switches to the list tab only when the list has rows.
            if (gvLista.Rows.Count > 0) tabProgram.SelectedTab = tabListy;
            SprawdzPowtarzalnoscRekordow(true);
        }

        /// <summary>
        /// Moves the selected export column up one place. A copy is inserted above it, and the
        /// original, now pushed to skad+1, is removed. For example, index 3 becomes 2. Nothing
        /// happens for the first item or when nothing is selected.
        /// </summary>
        private void btDoGory_Click(object sender, EventArgs e)
        {
            int skad = lbExportSelected.SelectedIndex;
            int dokad = lbExportSelected.SelectedIndex - 1;
            if (skad >= 0 && dokad >= 0 && dokad < lbExportSelected.Items.Count)
            {
                lbExportSelected.Items.Insert(dokad, lbExportSelected.Items[skad]);
                lbExportSelected.Items.RemoveAt(skad + 1);
                lbExportSelected.SelectedIndex = dokad;
            }
        }

        /// <summary>
        /// Moves the selected item down one place. A copy is inserted two places below, then the
        /// original is removed. For example, with four items, index 2 is inserted at 4 (the end),
        /// index 2 is removed, and the selection becomes 3. For the last item the check fails and
        /// nothing moves.
        /// </summary>
        private void btWDol_Click(object sender, EventArgs e)
        {
            int skad = lbExportSelected.SelectedIndex;
            int dokad = lbExportSelected.SelectedIndex + 2;
            if (skad >= 0 && dokad >= 0 && dokad - 1 < lbExportSelected.Items.Count)
            {
                lbExportSelected.Items.Insert(dokad, lbExportSelected.Items[skad]);
                lbExportSelected.Items.RemoveAt(skad);
                lbExportSelected.SelectedIndex = dokad - 1;
            }
        }

        private void cbKolumnaNrWodomierza_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Replaces every typed character with '\0', so the mapping comes from the drop-down
            // items and not from typing.
            e.KeyChar = '\0';
        }

        private void cbKolumnaRadioNr_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = '\0';
        }

        private void cbKolumnaTyp_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = '\0';
        }

        /// <summary>
        /// Only the house-number header triggers the custom sort. chPauzaPrzypisan is ticked while
        /// it runs and then set back to its previous state.
        /// </summary>
        private void gvOdczyty_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            bool kluczPauza = chPauzaPrzypisan.Checked;
            chPauzaPrzypisan.Checked = true;
            if (e.ColumnIndex == colOdczytyNr) sortujOdczytyPoNrDomu();
            chPauzaPrzypisan.Checked = kluczPauza;
        }

        /// <summary>
        /// Applies the same pause-and-restore pattern as the readings grid header handler, here for
        /// the list's house-number column.
        /// </summary>
        private void gvLista_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            bool kluczPauza = chPauzaPrzypisan.Checked;
            chPauzaPrzypisan.Checked = true;
            if (e.ColumnIndex == colZarzadzanieNr) sortujListePoNrDomu();
            chPauzaPrzypisan.Checked = kluczPauza;
        }

        /// <summary>
        /// Shows a fixed set of identity and time columns and hides the type and city columns. It
        /// also hides columns 17 through 33 by position, so the grid must have at least 34 columns.
        /// Other columns keep their current visibility. The filter is undone by reapplying
        /// UstawKolumnyOdczytow.
        /// </summary>
        private void btTylkoAlarmy_Click(object sender, EventArgs e)
        {
            gvOdczyty.Columns[colOdczytyNrWodomierza].Visible = true;
            gvOdczyty.Columns[colOdczytyRadioNR].Visible = true;
            gvOdczyty.Columns[colOdczytyTyp].Visible = false;
            gvOdczyty.Columns[colOdczytyUlica].Visible = true;
            gvOdczyty.Columns[colOdczytyNr].Visible = true;
            gvOdczyty.Columns[colOdczytyNazwisko].Visible = true;
            gvOdczyty.Columns[colOdczytyImie].Visible = true;
            gvOdczyty.Columns[colOdczytyMiasto].Visible = false;
            gvOdczyty.Columns[colOdczytyAktualnyCzas].Visible = true;
            gvOdczyty.Columns[colOdczytyCzasOdczytu].Visible = true;
            for (int i = 17; i <= 33; i++) gvOdczyty.Columns[i].Visible = false;
        }

        private void btWylaczFiltrOdczyty_Click(object sender, EventArgs e)
        {
            UstawKolumnyOdczytow();
        }

        private void cbZakresOd_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = '\0';
        }

        private void cbListaKonfiguracji_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = '\0';
        }

        private void rbRadiocraft_Click(object sender, EventArgs e)
        {
            comm.typRadia = 1;
        }

        /// <summary>
        /// CheckedChanged fires both when Amber becomes checked and when it becomes unchecked, and
        /// sets comm.typRadia to 0 each time.
        /// </summary>
        private void rbAmber_CheckedChanged(object sender, EventArgs e)
        {
            comm.typRadia = 0;
        }

        private void nudWielkoscBufora_ValueChanged(object sender, EventArgs e)
        {
            // The control's decimal value is rounded to an unsigned 16-bit number before it is
            // stored in comm.
            comm.rozmiarBufora = Convert.ToUInt16(nudWielkoscBufora.Value);
        }

        /// <summary>
        /// Moves every row of gvSpozaListy, then empties that grid. When tbOdblokowanieDev holds
        /// exactly "dolisty", each row goes to gvLista with only the radio number filled in.
        /// Otherwise each row becomes a 13-value row of odczytyTab holding the radio number at
        /// index 1 and the value from gvSpozaListy column 2 at index 12. The pause box is restored
        /// before PrzypiszOdczytyZBufora runs.
        /// </summary>
        private void btPrzerzucWszystkie_Click(object sender, EventArgs e)
        {
            bool pauza = chPauzaPrzypisan.Checked;
            chPauzaPrzypisan.Checked = true;
            // Rows are added to odczytyTab between OdlaczDane and PodlaczDane, and the grid is
            // reattached even when gvSpozaListy was empty.
            OdlaczDane();
            if (gvSpozaListy.Rows.Count > 0)
            {
                if (tbOdblokowanieDev.Text.CompareTo("dolisty") == 0)
                {
                    for (int i = 0; i < gvSpozaListy.Rows.Count; i++)
                        gvLista.Rows.Add(new object[] { "", gvSpozaListy[0, i].Value, "", "", "", "", "", "" });
                }
                else
                {
                    for (int i = 0; i < gvSpozaListy.Rows.Count; i++)
                        odczytyTab.Rows.Add(new object[] { "", gvSpozaListy[0, i].Value, "", "", "", "", "", "", "", "", "", "", gvSpozaListy[2, i].Value });
                }
                gvSpozaListy.Rows.Clear();
            }
            PodlaczDane();
            chPauzaPrzypisan.Checked = pauza;
            PrzypiszOdczytyZBufora();
        }

    }

}
