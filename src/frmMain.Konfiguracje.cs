/*
 * Event handlers and helpers of the main form for address entry, AES key files, programming
 * options, the simplified (SIMPLY) view, saved configuration lists and corrections to reading
 * data. Configuration lists live in spisKonfiguracji. The load and add handlers fill it from
 * UTF-16 files whose lines start with wersjaKonfiguracji, then refresh the combo box and the
 * registry, and one selected entry can be written back in the same line format. The SIMPLY
 * controls copy their settings into the detailed programming controls unless BlokadaAktualizacji
 * is set, and read them back when the panel's visibility changes. pobierz_dane_z_CRC and
 * uzupelnijCRC read and write the same 24-hex-character record of flags, temperatures and period,
 * and btRecalculateTU rewrites the temperature columns of odczytyTab.
 */
using System;
using System.IO;
using System.Text;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Threading;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;


namespace PCComm
{
    public partial class frmMain : System.Windows.Forms.Form
    {

        /// <summary>
        /// Adds one to a numeric unit number, e.g. "12" becomes "13". Text that does not parse,
        /// such as "12A", makes Convert.ToInt32 throw. The empty catch swallows that, so the field
        /// keeps its old text.
        /// </summary>
        private void btZwiekszNrLokalu_Click(object sender, EventArgs e)
        {
            if (mtbLokal.Text != "")
            {
                int liczba = 0;
                try
                {
                    // Always true inside the outer check; liczba starts at 0 only so the increment
                    // has a defined base.
                    if (mtbLokal.Text.Length > 0)
                        liczba = Convert.ToInt32(mtbLokal.Text);

                    liczba++;
                    mtbLokal.Text = liczba.ToString();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The Leave handlers from here to mtbInfo_Leave strip only leading spaces. Trailing spaces
        /// are kept, so " Main St " becomes "Main St ".
        /// </summary>
        private void mtbImie_Leave(object sender, EventArgs e)
        {
            mtbImie.Text = mtbImie.Text.TrimStart(new char[] { ' ' });
        }

        private void mtbNazwisko_Leave(object sender, EventArgs e)
        {
            mtbNazwisko.Text = mtbNazwisko.Text.TrimStart(new char[] { ' ' });
        }

        private void mtbUlica_Leave(object sender, EventArgs e)
        {
            mtbUlica.Text = mtbUlica.Text.TrimStart(new char[] { ' ' });
        }

        /// <summary>
        /// Replaces a typed semicolon with the null character, so ';' itself does not reach the
        /// street field.
        /// </summary>
        private void mtbUlica_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ';')
                e.KeyChar = '\0';
        }

        private void mtbMiasto_Leave(object sender, EventArgs e)
        {
            mtbMiasto.Text = mtbMiasto.Text.TrimStart(new char[] { ' ' });
        }

        private void mtbLokal_Leave(object sender, EventArgs e)
        {
            mtbLokal.Text = mtbLokal.Text.TrimStart(new char[] { ' ' });
        }

        private void mtbID_Leave(object sender, EventArgs e)
        {
            mtbID.Text = mtbID.Text.TrimStart(new char[] { ' ' });
        }

        private void mtbInfo_Leave(object sender, EventArgs e)
        {
            mtbInfo.Text = mtbInfo.Text.TrimStart(new char[] { ' ' });
        }

        /// <summary>
        /// Toggles the details panel and stores the resulting visibility in
        /// detaleNowychPodzielnikow, so the flag always matches what is on screen after a click.
        /// </summary>
        private void btWyswietlDodawanieAdresow_Click(object sender, EventArgs e)
        {
            if (panelDetails.Visible)
                panelDetails.Visible = false;
            else
                panelDetails.Visible = true;

            detaleNowychPodzielnikow = panelDetails.Visible;
        }

        /// <summary>
        /// Prepares the address form for the next entry. The info field is always cleared. The name
        /// fields, the building fields (street, unit, city) and the ID are cleared only when their
        /// matching "keep" checkbox is unticked.
        /// </summary>
        private void czyscFormularz()
        {
            mtbInfo.Text = "";
            if (chZachowajImieINazwisko.Checked == false)
            {
                mtbImie.Text = "";
                mtbNazwisko.Text = "";
            }
            if (chZachowajDaneBudynku.Checked == false)
            {
                mtbUlica.Text = "";
                mtbLokal.Text = "";
                mtbMiasto.Text = "";
            }
            if (chZachowajID.Checked == false)
            {
                mtbID.Text = "";
            }
        }

        /// <summary>
        /// Moves the selected columns between the two list boxes, then rebuilds the completeness
        /// list from the new selection. The two arrow handlers differ only in direction.
        /// </summary>
        private void btKompletnoscNaPrawo_Click(object sender, EventArgs e)
        {
            NaPrawo(lbWszystkieKolumnyDoUkrywania, lbWybraneDoUkrywania);
            zbudujListeKompletnosci();
        }

        private void btKompletnoscNaLewo_Click(object sender, EventArgs e)
        {
            NaLewo(lbWszystkieKolumnyDoUkrywania, lbWybraneDoUkrywania);
            zbudujListeKompletnosci();
        }

        /// <summary>
        /// Picks the file that holds individual AES keys. OverwritePrompt is off because choosing
        /// an existing file means loading it, not replacing it.
        /// </summary>
        private void btWybierzPlikKluczyAES_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = @".keys";
            saveFileDialog.Filter = "keys (*.keys)|*.keys|All files (*.*)|*.*";
            saveFileDialog.AddExtension = true;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = ed("langWybierzPlikDoAES");
            saveFileDialog.InitialDirectory = @"C:/";
            saveFileDialog.OverwritePrompt = false;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The path is stored on comm first, and wczytajPlikKluczy is then called with no
                // arguments.
                comm.PlikKluczyAES = saveFileDialog.FileName;
                if (File.Exists(comm.PlikKluczyAES) == true)
                {
                    comm.wczytajPlikKluczy();
                }
                else
                {
                    // A name that does not exist yet is created as an empty file, so the stored
                    // path refers to a real file.
                    TextWriter tw = new StreamWriter(saveFileDialog.FileName);
                    tw.Write("");
                    tw.Close();
                }
                tbPlikKluczyAES.Text = comm.PlikKluczyAES;
            }
        }

        /// <summary>
        /// The key-file button is only usable while individual keys are enabled, and the same flag
        /// is passed to comm.
        /// </summary>
        private void chIndywidualneKluczeAES_CheckedChanged(object sender, EventArgs e)
        {
            btWybierzPlikKluczyAES.Enabled = chIndywidualneKluczeAES.Checked;
            comm.indywidualneKluczeAES = chIndywidualneKluczeAES.Checked;
        }

        /// <summary>
        /// Buffered readings are assigned only when the option is switched on; unticking it does
        /// nothing here.
        /// </summary>
        private void chRejestrujSpozaListy_CheckedChanged(object sender, EventArgs e)
        {
            if (chRejestrujSpozaListy.Checked)
                PrzypiszOdczytyZBufora();
        }

        /// <summary>
        /// chSzyfrowanieFW26 and chSzyfrowanieFW26_ mirror each other. A CheckBox raises
        /// CheckedChanged only when its value actually changes, so the mutual copies stop after one
        /// round. Only this handler refreshes the programming data.
        /// </summary>
        private void chSzyfrowanieFW26_CheckedChanged(object sender, EventArgs e)
        {
            chSzyfrowanieFW26_.Checked = chSzyfrowanieFW26.Checked;
            AktualizujDaneProgramowania();
        }

        private void chSzyfrowanieFW26__CheckedChanged(object sender, EventArgs e)
        {
            chSzyfrowanieFW26.Checked = chSzyfrowanieFW26_.Checked;
        }

        /// <summary>
        /// Sends a reset of the opening alarm over IR. Nothing is sent while the IR port is closed;
        /// the user gets a message instead.
        /// </summary>
        private void btResetOpenAlarm_Click(object sender, EventArgs e)
        {
            if (comm.PortIRIsClosed() == false)
            {
                rtbWspolczynnikiProgramowanie.Clear();
                rtbWspolczynnikiProgramowanie.AppendText(ed("langTrwaWysylanieKonfiguracji"));

                // The mode flags are set before wywolajIRREQ is called. Coefficient configuration
                // is switched off, alarm reset is switched on, the IR configuration mode is
                // selected and the response mode is set to 1. The timeout timer is started before
                // the request and the display timer after it.
                comm.KonfiguracjaWspolczynnikow = false;
                comm.KasowanieAlarmuOtwarcia = true;
                rbTrybKonfiguracjaIR.Checked = true;
                comm.TrybOdpowiedziIRReq = 1;
                timerTimeoutProgramowania.Enabled = true;
                comm.wywolajIRREQ();
                timerWyswietlDane.Enabled = true;
            }
            else
                MessageBox.Show(ed("langWlaczPortIRboWylaczonyJest"));
        }

        /// <summary>
        /// Every operating-parameter control follows the master checkbox. The available months and
        /// the programming data are recalculated after the enabled states change.
        /// </summary>
        private void chAktualizacjaParametrowPracy_CheckedChanged(object sender, EventArgs e)
        {
            chSzyfrowanieFW26.Enabled = chAktualizacjaParametrowPracy.Checked;
            chSzyfrowanieFW26_.Enabled = chAktualizacjaParametrowPracy.Checked;
            chPakietyKompatybilne.Enabled = chAktualizacjaParametrowPracy.Checked;
            chDisableOpenAlarm.Enabled = chAktualizacjaParametrowPracy.Checked;
            chZdalnyCzujnik.Enabled = chAktualizacjaParametrowPracy.Checked;
            chDezaktywacjaCzasuLetniego.Enabled = chAktualizacjaParametrowPracy.Checked;
            labOkresPracyUrzadzenia.Enabled = chAktualizacjaParametrowPracy.Checked;
            nudOkresPracyUrzadzenia.Enabled = chAktualizacjaParametrowPracy.Checked;
            ustawDostepneMiesiace();
            AktualizujDaneProgramowania();
        }

        private void chPakietyKompatybilne_CheckedChanged(object sender, EventArgs e)
        {
            AktualizujDaneProgramowania();
        }

        /// <summary>
        /// Writes the whole configuration list to a user-chosen .acfgs file; OverwritePrompt asks
        /// before an existing file is replaced.
        /// </summary>
        private void btZapiszKonfiguracjeDoPliku_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = @".acfgs";
            saveFileDialog.Filter = "GE7Tool cfg (*.acfgs)|*.acfgs|All files (*.*)|*.*";
            saveFileDialog.AddExtension = true;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = ed("langGdzieZapisacListe");
            saveFileDialog.InitialDirectory = @"C:/";
            saveFileDialog.OverwritePrompt = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
                ZapiszKonfiguracjeDoPliku(saveFileDialog.FileName);
        }

        /// <summary>
        /// Replaces the configuration list with the contents of a file. spisKonfiguracji and the
        /// combo box are cleared first, so nothing from the previous list remains.
        /// </summary>
        private void btWczytajKonfiguracjeZPliku_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = @".acfgs";
            openFileDialog.Filter = "GE7Tool cfg (*.acfgs)|*.acfgs|All files (*.*)|*.*";
            openFileDialog.AddExtension = true;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = ed("langListaDoWczytania");
            openFileDialog.InitialDirectory = @"C:/";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                spisKonfiguracji.Clear();
                cbListaKonfiguracji.Items.Clear();
                cbListaKonfiguracji.Text = "";

                // Encoding.GetEncoding with the code page of Encoding.Unicode yields UTF-16, the
                // same encoding ZapiszWybranaKonfiguracjeDoPliku writes.
                Encoding kodowanie = Encoding.GetEncoding(Encoding.Unicode.CodePage);

                using (StreamReader sr = new StreamReader(openFileDialog.FileName, kodowanie))
                {
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line == null)
                            break;

                        if (line == "")
                            continue;

                        // Only lines whose first five characters equal wersjaKonfiguracji are
                        // kept, so only a five-character version string can ever match. Index 5
                        // holds the ':' separator written by the save code. For a line of the form
                        // version + ':' + data, the text from index 6 onward is the stored entry.
                        if (line.Substring(0, 5).CompareTo(wersjaKonfiguracji) == 0)
                        {
                            spisKonfiguracji.Add(line.Substring(6, line.Length - 6));
                        }
                    }
                }

                // The combo box is rebuilt from spisKonfiguracji and the list is saved to the
                // registry only after the whole file has been read.
                wczytajKonfiguracjeDoComboboxu(cbListaKonfiguracji);
                zapiszKonfiguracjeDoRejestru();
            }
        }

        /// <summary>
        /// Same reading loop as the load handler, but spisKonfiguracji is not cleared, so entries
        /// from the file are appended to the current list. Entries already present are not filtered
        /// out. Only the combo box is emptied, before it is rebuilt from the combined list.
        /// </summary>
        private void btDodajKonfiguracjeZPliku_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = @".acfgs";
            openFileDialog.Filter = "GE7Tool cfg (*.acfgs)|*.acfgs|All files (*.*)|*.*";
            openFileDialog.AddExtension = true;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = ed("langListaDoWczytania");
            openFileDialog.InitialDirectory = @"C:/";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                cbListaKonfiguracji.Items.Clear();
                cbListaKonfiguracji.Text = "";

                var kodowanie = Encoding.GetEncoding(Encoding.Unicode.CodePage);
                using (var sr = new StreamReader(openFileDialog.FileName, kodowanie))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line == null)
                            break;

                        if (line == "")
                            continue;

                        if (line.Substring(0, 5).CompareTo(wersjaKonfiguracji) == 0)
                        {
                            spisKonfiguracji.Add(line.Substring(6, line.Length - 6));
                        }
                    }
                }

                wczytajKonfiguracjeDoComboboxu(cbListaKonfiguracji);
                zapiszKonfiguracjeDoRejestru();
            }
        }

        /// <summary>
        /// Public accessors that return comm.buforIR and comm.bufor as hex text via comm.ByteToHex.
        /// </summary>
        public string pobierzBuforIR()
        {
            return comm.ByteToHex(comm.buforIR);
        }

        public string pobierzBufor()
        {
            return comm.ByteToHex(comm.bufor);
        }

        /// <summary>
        /// Turns an 8-character serial number into a key shown in the same text box. The serial
        /// goes through ciagPodzielnikaBCD and HexToByte, and the first four bytes are assembled
        /// least significant first. Bytes 0x78, 0x56, 0x34, 0x12 give j = 0x12345678.
        /// </summary>
        private void btOMSKeyGenerate_Click(object sender, EventArgs e)
        {
            if (tbSerialNo.Text.Length == 8)
            {
                try
                {
                    byte[] podzielnik = comm.HexToByte(ciagPodzielnikaBCD(tbSerialNo.Text));
                    uint j = podzielnik[0] + (uint)(podzielnik[1] * 256) + (uint)(podzielnik[2] * 65536) + (uint)(podzielnik[3] * 16777216);
                    tbSerialNo.Text = comm.ByteToHex(comm.getBrireraAESKey(j));
                }
                catch
                {
                    // Any exception during conversion or key generation replaces the serial with
                    // an error text instead of propagating.
                    tbSerialNo.Text = "wrong value";
                }
            }
            else
                tbSerialNo.Text = "Serial must be 8 digit number";
        }

        /// <summary>
        /// Exports only the configuration currently selected in the combo box; an empty selection
        /// shows a message and opens no dialog.
        /// </summary>
        private void btZapiszWybranaKonfiguracjeDoPliku_Click(object sender, EventArgs e)
        {
            if (cbListaKonfiguracji.Text.Trim().Length == 0)
                MessageBox.Show(ed("langZapiszWybranaKonfiguracjeNieWybrano"));
            else
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = @".acfgs";
                saveFileDialog.Filter = "GE7Tool cfg (*.acfgs)|*.acfgs|All files (*.*)|*.*";
                saveFileDialog.AddExtension = true;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.Title = ed("langGdzieZapisacListe");
                saveFileDialog.InitialDirectory = @"C:/";
                saveFileDialog.OverwritePrompt = true;

                string konf = cbListaKonfiguracji.Text.Trim();
                // The combo text is expected to start with a two-digit number and one separator,
                // so the suggested name begins at index 3. Characters not allowed in Windows file
                // names become '-', e.g. "03 Block A/B" suggests "Block A-B.acfgs".
                string defName = konf.Substring(3, konf.Length - 3) + ".acfgs";
                defName = defName.Replace(@"\", "-").Replace(@"/", "-").Replace(@"|", "-").Replace(@"*", "-").Replace(@":", "-").Replace(@"?", "-").Replace(@"""", "-").Replace(@"<", "-").Replace(@">", "-");
                saveFileDialog.FileName = defName;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    ZapiszWybranaKonfiguracjeDoPliku(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Writes one entry in the line format the load and add handlers read.
        /// </summary>
        private void ZapiszWybranaKonfiguracjeDoPliku(string nazwaPliku)
        {
            // The first two characters of the combo text are the 1-based position in
            // spisKonfiguracji: "03 ..." selects spisKonfiguracji[2].
            int zapisywana = Convert.ToInt16(cbListaKonfiguracji.Text.Substring(0, 2));

            string zapisywanaLinia = wersjaKonfiguracji + ":" + spisKonfiguracji[zapisywana - 1].ToString() + "\n";

            // append is false and the encoding is UTF-16, so the file holds exactly this one line,
            // readable by btWczytajKonfiguracjeZPliku_Click.
            StreamWriter sw = new StreamWriter(nazwaPliku, false, Encoding.Unicode);
            sw.Write(zapisywanaLinia);
            sw.Close();
        }

        /// <summary>
        /// Replaces the same set of characters as the file-name cleanup in
        /// btZapiszWybranaKonfiguracjeDoPliku_Click with '-', so a configuration name typed here
        /// already forms a valid default file name.
        /// </summary>
        private void tbNazwaKonfiguracji_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\\' || e.KeyChar == '/' || e.KeyChar == '|' || e.KeyChar == '*' || e.KeyChar == ':' || e.KeyChar == '?' || e.KeyChar == '"' || e.KeyChar == '<' || e.KeyChar == '>')
                e.KeyChar = '-';
        }

        /// <summary>
        /// With comm.ZamianaBlednychDanychDo23 set, the average is rebuilt from the twelve monthly
        /// columns STO13 to STO24. Otherwise the stored STOU value is returned unchanged.
        /// </summary>
        private double STOU_WG_HISTORII_RADIO(int indeksOdczytyTab)  // to samo z komendy 23. ale poprzednie wersje posiadały błąd w wyliczeniach i wyliczenie mogło okazać się błędne
        {
            if (comm.ZamianaBlednychDanychDo23)
            {
                // srednia sums the months and iloscZakresow counts them. A month whose value
                // converts to 0 is treated as missing and counts for neither.
                Double srednia = 0;
                int iloscZakresow = 0;


                Double tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO13].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO14].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO15].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO16].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO17].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO18].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO19].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO20].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO21].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO22].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO23].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }
                tempMies = KonwertujNaDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempKomfortuMiesiecznieSTO24].ToString());
                if (tempMies != 0)
                {
                    srednia += tempMies;
                    iloscZakresow++;
                }

                // Rounds to two decimals and returns 0 when every month was zero. For example,
                // 20.5, 0 and 21.5 among the columns give (20.5 + 21.5) / 2 = 21.0, with the zero
                // month ignored.
                return iloscZakresow > 0 ? Math.Round(srednia / iloscZakresow, 2) : 0;
            }
            else
                return (Convert.ToDouble(odczytyTab.Rows[indeksOdczytyTab][colSredniaTempOtoczeniaSTOU].ToString()));
        }

        private double KonwertujNaDouble(string wartosc)
        {
            return Convert.ToDouble(wartosc.Replace(@",", Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
        }

        /// <summary>
        /// Walks every row of odczytyTab and rewrites its temperature columns in place. The STOU
        /// value is either recomputed from the monthly columns or normalised and passed through
        /// comm.PodmianaDanych. STON, STON1, STON2, STO and STKU always take the second path when
        /// they have text.
        /// </summary>
        private void btRecalculateTU_Click(object sender, EventArgs e)             // nowy wariant odczytu Tu na podstawie danych OD31
        {
            string separator = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            for (int i = 0; i < odczytyTab.Rows.Count; i++)
            {
                string liczbaString;                                                // liczba w formie tekstowej, zawiera tylko jeden typ separatora, czyli ten wg regionu komputera
                double mojaLiczba;                                                  // zmienna na wynik konwersji na typ double
                                                                                    // pierwszy krok to odczyt miesięczny dla OD31, jeśli jest, wartośc nadpisuje wartość STO
                if (odczytyTab.Rows[i][colSredniaTempKomfortuMiesiecznieSTO13] != null && odczytyTab.Rows[i][colSredniaTempKomfortuMiesiecznieSTO13].ToString().Length > 0)
                {
                    odczytyTab.Rows[i][colSredniaTempOtoczeniaSTOU] = STOU_WG_HISTORII_RADIO(i).ToString();
                }
                else
                {
                    if (odczytyTab.Rows[i][colSredniaTempOtoczeniaSTOU] != null && odczytyTab.Rows[i][colSredniaTempOtoczeniaSTOU].ToString().Length > 0)
                    {
                        // Both '.' and ',' are mapped to the culture's separator in two steps, so
                        // "20.5" and "20,5" parse to the same number on any regional setting.
                        liczbaString = odczytyTab.Rows[i][colSredniaTempOtoczeniaSTOU].ToString().Replace(".", separator);  // liczba w postaci text jest już we właściwym formacie
                        mojaLiczba = Convert.ToDouble(liczbaString.Replace(",", separator));                               // wstępna konwersja na double ustalona przez linię WYŻEJ
                        odczytyTab.Rows[i][colSredniaTempOtoczeniaSTOU] = comm.PodmianaDanych(mojaLiczba);                  // podmiana dla ostatnich danych (tylko miesiące komfortu)
                    }
                }

                if (odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON] != null && odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON].ToString().Length > 0)
                {
                    liczbaString = odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON].ToString().Replace(".", separator);
                    mojaLiczba = Convert.ToDouble(liczbaString.Replace(",", separator));
                    odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON] = comm.PodmianaDanych(mojaLiczba);
                }

                if (odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON1] != null && odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON1].ToString().Length > 0)
                {
                    liczbaString = odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON1].ToString().Replace(".", separator);
                    mojaLiczba = Convert.ToDouble(liczbaString.Replace(",", separator));
                    odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON1] = comm.PodmianaDanych(mojaLiczba);
                }

                if (odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON2] != null && odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON2].ToString().Length > 0)
                {
                    liczbaString = odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON2].ToString().Replace(".", separator);
                    mojaLiczba = Convert.ToDouble(liczbaString.Replace(",", separator));
                    odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTON2] = comm.PodmianaDanych(mojaLiczba);
                }

                if (odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTO] != null && odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTO].ToString().Length > 0)
                {
                    liczbaString = odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTO].ToString().Replace(".", separator);
                    mojaLiczba = Convert.ToDouble(liczbaString.Replace(",", separator));
                    odczytyTab.Rows[i][colOdczytySredniaTempOtoczeniaSTO] = comm.PodmianaDanych(mojaLiczba);
                }

                if (odczytyTab.Rows[i][colOdczytySTKU] != null && odczytyTab.Rows[i][colOdczytySTKU].ToString().Length > 0)
                {
                    liczbaString = odczytyTab.Rows[i][colOdczytySTKU].ToString().Replace(".", separator);
                    mojaLiczba = Convert.ToDouble(liczbaString.Replace(",", separator));
                    odczytyTab.Rows[i][colOdczytySTKU] = comm.PodmianaDanych(mojaLiczba);
                }

            }
        }

        /// <summary>
        /// Left-pads the AES key with '0' to 32 characters: "1A2B" becomes 28 zeros followed by
        /// "1A2B". Text already 32 or more characters long is left as it is.
        /// </summary>
        private void tbKeyAES_Leave(object sender, EventArgs e)
        {
            tbKeyAES.Text = tbKeyAES.Text.PadLeft(32, '0');
        }

        #region SIMPLY
        private void rbWarunek2_CheckedChanged(object sender, EventArgs e)
        {
            AktualizujDaneProgramowania();
            MessageBox.Show("zmieniono");
        }

        /// <summary>
        /// Applies SIMPLY presets unless BlokadaAktualizacji is set. With rbAMR selected,
        /// transmission runs 0 to 24 h, the weekend option is ticked and locked, and history is
        /// cleared and locked. Otherwise hours are 6 to 20 and both options are unlocked, with
        /// history ticked. Both branches tick all twelve months.
        /// </summary>
        private void rbWalkBy_CheckedChanged(object sender, EventArgs e)
        {
            if (BlokadaAktualizacji == false)
            {
                if (rbAMR.Checked)
                {
                    nudSIMPLY_from.Value = 0;
                    nudSIMPLY_to.Value = 24;
                    chSIMPLY_NadawajWeekend.Checked = true;
                    chSIMPLY_NadawajWeekend.Enabled = false;
                    chSIMPLY_historical.Checked = false;
                    chSIMPLY_historical.Enabled = false;
                    chRKPStyczen.Checked = true;
                    chRKPLuty.Checked = true;
                    chRKPMarzec.Checked = true;
                    chRKPKwiecien.Checked = true;
                    chRKPMaj.Checked = true;
                    chRKPCzerwiec.Checked = true;
                    chRKPLipiec.Checked = true;
                    chRKPSierpien.Checked = true;
                    chRKPWrzesien.Checked = true;
                    chRKPPazdziernik.Checked = true;
                    chRKPListopad.Checked = true;
                    chRKPGrudzien.Checked = true;
                }
                else
                {
                    nudSIMPLY_from.Value = 6;
                    nudSIMPLY_to.Value = 20;
                    chSIMPLY_NadawajWeekend.Enabled = true;
                    chSIMPLY_historical.Enabled = true;
                    chSIMPLY_historical.Checked = true;
                    chRKPStyczen.Checked = true;
                    chRKPLuty.Checked = true;
                    chRKPMarzec.Checked = true;
                    chRKPKwiecien.Checked = true;
                    chRKPMaj.Checked = true;
                    chRKPCzerwiec.Checked = true;
                    chRKPLipiec.Checked = true;
                    chRKPSierpien.Checked = true;
                    chRKPWrzesien.Checked = true;
                    chRKPPazdziernik.Checked = true;
                    chRKPListopad.Checked = true;
                    chRKPGrudzien.Checked = true;
                }
            }
        }

        private void btSIMPLY_previousVersions_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The SIMPLY handlers below copy their value into the matching detailed control only while
        /// BlokadaAktualizacji is false. This lets code set the SIMPLY controls without writing
        /// back.
        /// </summary>
        private void chSIMPLY_historical_CheckedChanged(object sender, EventArgs e)
        {
            if (BlokadaAktualizacji == false)
            {
                chOMSwysylajHistorie.Checked = chSIMPLY_historical.Checked;
            }
        }

        private void chSIMPLY_szyfruj_CheckedChanged(object sender, EventArgs e)
        {
            if (BlokadaAktualizacji == false)
            {
                chSzyfrowanieFW26.Checked = chSIMPLY_szyfruj.Checked;
            }
        }

        private void chSIMPLY_NadawajWeekend_CheckedChanged(object sender, EventArgs e)
        {
            if (BlokadaAktualizacji == false)
            {
                // The weekend checkbox selects between the localized "every day" and "Monday to
                // Friday" texts of the day-of-week combo box.
                if (chSIMPLY_NadawajWeekend.Checked)
                    cbRKPdnitygodnia.Text = ed("langDniTygodniaCodziennie");
                else
                    cbRKPdnitygodnia.Text = ed("langDniTygodniaPonPia");
            }
        }

        /// <summary>
        /// Copies both hour limits, not only the start, into the detailed from/to fields.
        /// </summary>
        private void nudSIMPLY_from_ValueChanged(object sender, EventArgs e)
        {
            if (BlokadaAktualizacji == false)
            {
                nudRKPodgodz.Value = nudSIMPLY_from.Value;
                nudRKPdogodz.Value = nudSIMPLY_to.Value;
            }
        }

        /// <summary>
        /// Reverse direction of the handlers above: whenever the panel's visibility changes, the
        /// SIMPLY controls are refilled from the detailed ones.
        /// </summary>
        private void panSIMPLY_VisibleChanged(object sender, EventArgs e)
        {
            chSIMPLY_szyfruj.Checked = chSzyfrowanieFW26.Checked;
            chSIMPLY_historical.Checked = chOMSwysylajHistorie.Checked;
            // The weekend option is ticked only when the combo text exactly equals the localized
            // "every day" text.
            if (cbRKPdnitygodnia.Text == ed("langDniTygodniaCodziennie"))
                chSIMPLY_NadawajWeekend.Checked = true;
            else
                chSIMPLY_NadawajWeekend.Checked = false;
            // An end hour of 24 is read as AMR; any other end hour selects walk-by.
            if (nudRKPdogodz.Value == 24)
                rbAMR.Checked = true;
            else
                rbWalkBy.Checked = true;

            // The hour fields are copied last, after the radio buttons have been set.
            nudSIMPLY_from.Value = nudRKPodgodz.Value;
            nudSIMPLY_to.Value = nudRKPdogodz.Value;
        }        
        #endregion SIMPLY

        /// <summary>
        /// Decides whether a stored value should be replaced, by comparing the reading date with
        /// the period date. Both dates are moved to 2012, a leap year, so any month and day,
        /// including 29 February, forms a valid date. poprzedni is how many months before the
        /// reading each kind lies: 0 for STO, 1 to 3 for STOn to STOn2.
        /// </summary>
        private bool podmienDane(DateTime dataOdczytu, DateTime dataOkresu, rodzajDanych rodzaj)
        {
            bool podmien = true;                                    // domyślnie zmieniamy wartosc
            int poprzedni = 0;
            if (rodzaj == rodzajDanych.STO)
            {
            }
            else if (rodzaj == rodzajDanych.STOn)
                poprzedni = 1;
            else if (rodzaj == rodzajDanych.STOn1)
                poprzedni = 2;
            else if (rodzaj == rodzajDanych.STOn2)
                poprzedni = 3;

            dataOdczytu = new DateTime(2012, dataOdczytu.Month, dataOdczytu.Day);       // normalizacja dat wszystkie do 2012 
            dataOkresu = new DateTime(2012, dataOkresu.Month, dataOkresu.Day);

            // modyfikacja w związku ze zmianą czasu
            if (rodzaj == rodzajDanych.STO)                                             // dla STO podmianka na 30 dzień miesiąca
            {
                // For STO, a period on or after the reading day is always replaced. An earlier
                // period is replaced only if it falls before 30 April or after 30 September. A
                // period of 15 June read on 1 July gives false.
                if (dataOdczytu > dataOkresu)
                {
                    if (dataOkresu < new DateTime(2012, 4, 30) ||
                        dataOkresu > new DateTime(2012, 9, 30))
                        podmien = true;
                    else
                        podmien = false;
                }
                else
                {
                    podmien = true;
                }
            }
            else                                                                        // dla pozostałych wartości 29 dzień miesiąca
            {
                int miesiac = dataOdczytu.Month;
                // Steps back poprzedni months with wraparound. A March reading with STOn2 goes
                // back 3 months to December, and the date becomes 29 December.
                for (int i = 0; i < poprzedni; i++)                                      // szukaj o ile miesięcy wstecz
                {
                    miesiac--;
                    if (miesiac == 0)
                        miesiac = 12;
                }
                dataOdczytu = new DateTime(2012, miesiac, 29);                           // podmień dzień odczytu

                int roznicaMiesiace = 0;

                // Month distance modulo 12: a December shifted reading and a November period give
                // 1; a January reading and a November period give 1 + 12 - 11 = 2.
                if (dataOdczytu.Month >= dataOkresu.Month)                               // badaj ile miesiecy minęło od odczytu
                {
                    roznicaMiesiace = (dataOdczytu.Month - dataOkresu.Month);
                }
                else
                {
                    roznicaMiesiace = (dataOdczytu.Month + 12 - dataOkresu.Month);                 // odczyt w następnym roku
                }

                // Replacement needs at least a one-month gap and a shifted month outside May to
                // September. The December and November example gives true, while a shifted month
                // equal to the period month gives false.
                if (roznicaMiesiace > 0)
                {
                    if (dataOdczytu.Month < 5 || dataOdczytu.Month > 9)                  // czy w miesiącach odczytu nie miały miejsca zmiany zegara 
                    {
                        podmien = true;
                    }
                    else
                    {
                        podmien = false;                                                 // nie powinnismy używać podmienianych danych
                    }
                }
                else   // mniej niz miesiac 
                {
                    podmien = false;
                }
            }
            return podmien;                                                                       // wyniki
        }

        /// <summary>
        /// Switches between the simple view and the full list of versions. trybProsty and
        /// trybProstyWidoczny always end up equal. The same radio button is relabelled rather than
        /// replaced. The September checkboxes chRKPWrzesien and chRKRwrzesien are set to opposite
        /// values in each mode.
        /// </summary>
        private void PrzelaczTrybProsty()
        {
            if (trybProsty)
            {
                panSIMPLY.Visible = false;
                trybProstyWidoczny = false;
                trybProsty = false;
                rbPanWloskiVer1_lub_29OMS.Text = "ver.1";
                btPanWloskiCH.Text = ">";
                rbPanWloskiv23_25.Visible = true;
                rbPanWloskiv26_28.Visible = true;
                rbPanWloski_26_28OMS.Visible = true;
                rbPanWloskiBelbevioOpto.Visible = false;
                chRKPWrzesien.Checked = false;
                chRKRwrzesien.Checked = true;
                toolTip1.SetToolTip(btPanWloskiCH, ed("langLATEST_VERSIONS"));
            }
            else
            {
                panSIMPLY.Visible = true;
                trybProstyWidoczny = true;
                trybProsty = true;
                rbPanWloskiVer1_lub_29OMS.Text = "v.2.9 OMS";
                btPanWloskiCH.Text = "<";
                rbPanWloskiBelbevioOpto.Visible = false;
                rbPanWloskiBelbevioRFM.Checked = true;
                rbPanWloskiv23_25.Visible = false;
                rbPanWloskiv26_28.Visible = false;
                rbPanWloski_26_28OMS.Visible = false;
                rbPanWloskiVer1_lub_29OMS.Checked = true;
                chRKPWrzesien.Checked = true;
                chRKRwrzesien.Checked = false;
                toolTip1.SetToolTip(btPanWloskiCH, ed("langPREVIOUS_VERSIONS"));
            }
            // Runs after either branch so the dependent controls are recomputed from the radio
            // buttons just set.
            UstawPolskiWedlugWloskiego();
        }

        private void btPanWloskiCH_Click(object sender, EventArgs e)
        {
            PrzelaczTrybProsty();
        }

        private void rbPanWloskiBelbevioRFM_CheckedChanged(object sender, EventArgs e)
        {
            UstawPolskiWedlugWloskiego();
        }

        /// <summary>
        /// Skipped while semaforPrzeciwRekurencji is set. Otherwise the change is recorded as
        /// coming from the wloski controls before the available elements are recalculated.
        /// </summary>
        private void UstawPolskiWedlugWloskiego()
        {
            if (!semaforPrzeciwRekurencji)
            {
                zmianaInterfejsuPrzez = ZmianaInterfejsuWywolanaPrzez.wloski;
                ustawDostepneElementyDlaTypowPodzielnikow();
            }
        }

        /// <summary>
        /// czyta zawartosc pola z odczytu wg formatu CRC//STO//STO1//STO2//Chy/Cht//OKRES
        /// </summary>
        /// <param name="heks">wejście - string dług 24 znaki szesnastkowe, wyjście - struktura "pomocniczaCRC"</param>
        /// <returns>zwraca strukturę z danymi z CRC, apuste struktury, jeżeli nie udało się odczytać (pierwotnie do przygotowania pliku z heksami, ale zamyśl się nieco rozszerzył).</returns>
        private rekord_CRC_STO pobierz_dane_z_CRC(string heks)
        {
            // The result starts with every flag false, and it is returned that way whenever the
            // input is not exactly 24 characters.
            rekord_CRC_STO pomocniczaCRC = new rekord_CRC_STO();

            if (heks.Length == 24)
            {
                byte[] dane = comm.HexToByte(heks);
                // The low five bits of byte 0 say which fields are present. 0x01 is STO, 0x02
                // STOn, 0x04 STOn1, 0x08 STOn2 and 0x10 the period. Flags 0x05, for example, mean
                // STO and STOn1 only.
                if ((dane[0] & 0x01) == 0x01)
                    pomocniczaCRC.STO_obecne = true;
                if ((dane[0] & 0x02) == 0x02)
                    pomocniczaCRC.STOn_obecne = true;
                if ((dane[0] & 0x04) == 0x04)
                    pomocniczaCRC.STOn1_obecne = true;
                if ((dane[0] & 0x08) == 0x08)
                    pomocniczaCRC.STOn2_obecne = true;
                if ((dane[0] & 0x10) == 0x10)
                    pomocniczaCRC.Okres_obecny = true;


                // Each temperature is two bytes, least significant first, passed to
                // comm.wartoscTemperatury. Bytes 0x34 and 0x12 give the raw value 0x1234 = 4660.
                // Fields whose flag is clear keep their default values.
                if (pomocniczaCRC.STO_obecne == true)
                    pomocniczaCRC.STO = Convert.ToDouble(comm.wartoscTemperatury((ushort)((int)dane[1] + (int)dane[2] * 256)));
                if (pomocniczaCRC.STOn_obecne == true)
                    pomocniczaCRC.STOn = Convert.ToDouble(comm.wartoscTemperatury((ushort)((int)dane[3] + (int)dane[4] * 256)));
                if (pomocniczaCRC.STOn1_obecne == true)
                    pomocniczaCRC.STOn1 = Convert.ToDouble(comm.wartoscTemperatury((ushort)((int)dane[5] + (int)dane[6] * 256)));
                if (pomocniczaCRC.STOn2_obecne == true)
                    pomocniczaCRC.STOn2 = Convert.ToDouble(comm.wartoscTemperatury((ushort)((int)dane[7] + (int)dane[8] * 256)));
                // The period uses byte 9 as the day and bytes 10 and 11 as a value that
                // comm.MiesiacTransmisji turns into the month; the year is fixed at 2012, as in
                // podmienDane.
                if (pomocniczaCRC.Okres_obecny == true)
                    pomocniczaCRC.Okres = new DateTime(2012, comm.MiesiacTransmisji((ushort)((int)dane[10] + (int)dane[11] * 256)), (int)dane[9]);

            }

            return pomocniczaCRC;
        }

        /// <summary>
        /// ta funkcja bazuje na funkcji #pobierz_dane_z_CRC#, ale wykazuje działanie odwrotne. sklada dane w całość; niepoprawne dane wejściowe spowodują
        /// wyjątek przy próbie konwersji tekstu na liczby.
        /// </summary>
        /// <param name="obecneCRC">zawartość pola CRC w odczytach, treść oczekiwana - 24 znaki hex</param>
        /// <param name="rodzajNowejCzesci">co aktualizujemy? - STO, STOn, STOn1, STOn2, OKRES_DATA</param>
        /// <param name="wartoscNowejCzesci">zawartość po konwersji na tekst hex od razu, tak układa się z CRC.</param>
        /// <returns>zwraca cały nowy stan CRC, czyli stare dane i nowe sklejone w jedno, string o wartości 24 znków hex.</returns>
        private string uzupelnijCRC(string obecneCRC, czescCRC rodzajNowejCzesci, string wartoscNowejCzesci)
        {

            // Any other length starts from an all-zero record, so no earlier field is flagged as
            // present.
            if (obecneCRC.Length != 24)
                obecneCRC = "000000000000000000000000";

            byte[] dane = comm.HexToByte(obecneCRC);
            byte[] czescDoCRC = comm.HexToByte(wartoscNowejCzesci);

            // Writes the same byte positions pobierz_dane_z_CRC reads. Setting a field ORs its bit
            // into byte 0, so existing flags are kept: flags 0x01 updated with STOn become 0x03.
            // wartoscNowejCzesci must supply at least two bytes, or three for the period. A kind
            // not listed leaves the record unchanged.
            if (rodzajNowejCzesci == czescCRC.STO)
            {
                dane[0] |= 0x01;
                dane[1] = czescDoCRC[0];
                dane[2] = czescDoCRC[1];
            }
            else if (rodzajNowejCzesci == czescCRC.STOn)
            {
                dane[0] |= 0x02;
                dane[3] = czescDoCRC[0];
                dane[4] = czescDoCRC[1];
            }
            else if (rodzajNowejCzesci == czescCRC.STOn1)
            {
                dane[0] |= 0x04;
                dane[5] = czescDoCRC[0];
                dane[6] = czescDoCRC[1];
            }
            else if (rodzajNowejCzesci == czescCRC.STOn2)
            {
                dane[0] |= 0x08;
                dane[7] = czescDoCRC[0];
                dane[8] = czescDoCRC[1];
            }
            else if (rodzajNowejCzesci == czescCRC.Okres)
            {
                dane[0] |= 0x10;
                dane[9] = czescDoCRC[0];    // dzień miesiąca
                dane[10] = czescDoCRC[1];
                dane[11] = czescDoCRC[2];
            }

            // The record is returned as hex without separators, the 24-character form
            // pobierz_dane_z_CRC accepts.
            return comm.ByteToHexWithoutSpace(dane);

        }


    }

}
