/*
 * Main form logic for a device tool that talks over an IR serial port through the shared comm
 * object. Button handlers load a CSV list into comm.listaOdczytow, open and close the IR port, and
 * send IR requests in one of four response modes. comm sets flags such as wyswietl_komunikatRTB,
 * odczytaj_nr_zaprogramowanego_radia and zlaWersjaUrzadzenia, which timerWyswietlDane_Tick polls
 * and clears: it fills the reading grid, reports programming results and extends the device list.
 * Activation code decodes an 18-character key, compares its hash with haszIDPodzielniki, stores
 * the key in the registry and closes the form once the decoded licence date has passed. The IR
 * port must be open before any request is sent.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using PCComm;


namespace PCComm
{
	public partial class frmMain : System.Windows.Forms.Form
	{	
	#region simpleFunctions
        

        /// <summary>
        /// Reads the chosen file, treats the first line as a header and turns each later non-empty
        /// line into one " | "-separated entry in comm.listaOdczytow, cut from fixed character
        /// positions.
        /// </summary>
        private void btLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "csv";
            dialog.Filter = "CSV file (*.csv)|*.csv|All files (*.*)|*.*";
            dialog.AddExtension = true;
            dialog.RestoreDirectory = true;
            // ed(...) supplies the localised dialog title from a text key.
            dialog.Title = ed("langListaDoWczytania");
            dialog.InitialDirectory = "C:/";
            // The file bytes are decoded with the Windows-1250 code page rather than the default
            // encoding.
            System.Text.Encoding kodowanieWin = Encoding.GetEncoding(1250);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
				string filename = dialog.FileName;	
				// Only the chosen file name is needed after this point, so the dialog is released
				// before the file is read.
				dialog.Dispose();
				dialog = null;
				try
				{
					byte[]data = File.ReadAllBytes(filename);
					string dataString = kodowanieWin.GetString(data);
					int iRecno = 0; 
					// With a trailing newline guaranteed, each pass of the loop finds a "\n", and
					// the remaining text shrinks to exactly empty, which ends the loop.
					if (!dataString.EndsWith("\n")) dataString += "\n"; // ostatni wiersz bez znaku końca wiersza
					while (dataString.Length != 0)
					{
						int iPosEol = dataString.IndexOf("\n");
						int iTempLength= dataString.Length ;
						// Takes the text before the first newline and drops a trailing '\r', so
						// CRLF files work too. For example, "ab\r\ncd\n" gives sLine "ab" and
						// leaves "cd\n".
						string sLine = dataString.Substring(0,iPosEol).TrimEnd('\r');
						dataString = dataString.Substring(iPosEol + 1, iTempLength - iPosEol - 1);
						iRecno++;						
						if (iRecno > 1)
						{
							if (sLine.Length > 0)
							{
								// Quotes are removed before slicing, so the fixed offsets count
								// characters of the unquoted line.
								string s = sLine.Replace("\"","");
								
								// The entry is built from characters 0–7, 60–61, 62–73, 9–16 and
								// everything from 38 on, with fixed text in between. A line
								// shorter than 74 characters makes Substring throw, which ends the
								// load in the catch below; entries already added are kept.
								comm.listaOdczytow.Add(s.Substring(0,8) + " | "+  s.Substring(60,2) + " | " + s.Substring(62,12)	+ " | 0C13 " + s.Substring(9,8) + " | 2010-11-02 10:10:10 | " + s.Substring (38,s.Length - 38));
								
							}
						}
					}
				}
				catch(Exception ex)
				{
					// Any exception ends the whole import, and the user sees the full exception
					// text.
					MessageBox.Show(ed("langOperacjaNieudana") + " " + ex.ToString());
				}
			}
			else
			{
			}
		}
        /// <summary>
        /// Only a click on the header of column index 4 triggers sortujPodgladPoNrDomu. Other
        /// headers keep the grid's default behaviour.
        /// </summary>
        private void gvPodglad_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 4)
                sortujPodgladPoNrDomu();
        }
        private void btPodajCzas_Click(object sender, EventArgs e)
        {
            // Passes a fixed argument to comm.PodajCzas and shows the returned text.
            labDevStart.Text = comm.PodajCzas((uint)42000);
        }        
        private void btPodajDate_Click(object sender, EventArgs e)
        {
            // Parses a fixed numeric string to uint for comm.PodajDate and shows the returned
            // text.
            labDevStart.Text = comm.PodajDate(uint.Parse("5332"));
        }
        private void btWlaczIR_Click(object sender, EventArgs e)
        {
            // The port name and output box are handed to comm before OpenPortIR, so the open uses
            // the selected port and logs into rtbDisplay.
            comm.PortNameIR = cboPortIR.Text;
            comm.DisplayWindow = rtbDisplay;
            if (comm.OpenPortIR())
            {
                RegistryKey key;
                // The last opened port is remembered under kluczRejestru in HKEY_CURRENT_USER.
                // OpenSubKey returns null if that key does not exist, so the key must already be
                // present.
                key = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
                key.SetValue("LastOpenedIRPort", cboPortIR.Text);
                key.Close();
                rtbDisplay.AppendText(ed("langIRPortOpened") +" " + DateTime.Now + "\n");
                rtbDisplay.ScrollToCaret();
                // While the port is open, only the close button is enabled. This stops a second
                // open and a port-list refresh.
                btWlaczIR.Enabled = false;
                btWylaczPortIR.Enabled = true;
                btPortIRRefresh.Enabled = false;
            }
        }
        private void btWylaczPortIR_Click(object sender, EventArgs e)
        {
            // The button states are restored only when comm reports a successful close. On failure
            // the UI stays in the "open" state.
            if (comm.ClosePortIR())
            {
                btWlaczIR.Enabled = true;
                btWylaczPortIR.Enabled = false;
                btPortIRRefresh.Enabled = true;
                rtbDisplay.AppendText(ed("langIRPortClosed") + " " + DateTime.Now + "\n");
                rtbDisplay.ScrollToCaret();
            }
        }
        private void btTestCRC_Click(object sender, EventArgs e)
        {
            byte[]dataTransmited = {0x0B, 0x61, 0x99, 0x99, 0x99 ,0x90 ,0x20 ,0x08 ,0xE8 ,0x5B ,0x73, 0x6C};
            byte[] temp1 = { 0x0B, 0x61, 0x44, 0x44, 0x44, 0x10, 0x20, 0x08, 0x0E, 0x5A, 0x33, 0xED };
            // Computes comm.CRC16 over the temp1 bytes and shows the result as hex in labDevStart.
            labDevStart.Text = comm.ByteToHex(comm.CRC16( temp1));
        }

        #endregion simpleFunctions

        #region imperfectFunctions

        
        private void frmMain_Activated(object sender, EventArgs e)
        {
            // Programming data is recalculated each time the form is activated, for example when
            // the user returns from another window.
            AktualizujDaneProgramowania();
        }
        /// <summary>
        /// Maps the mode radio buttons to comm.TrybOdpowiedziIRReq: 1, 2 or 3 for the first three
        /// buttons, and 4 when none of them is checked.
        /// </summary>
        private void ustawTrybOdpowiedzi()
		{
			if (rbTrybKonfiguracjaIR.Checked) comm.TrybOdpowiedziIRReq = 1;
			else if (rbTrybKonfiguracjaWMBUS.Checked) comm.TrybOdpowiedziIRReq = 2;
			else if (rbTrybZadanieWyslaniaRKR.Checked) comm.TrybOdpowiedziIRReq = 3;
			else comm.TrybOdpowiedziIRReq = 4;

			// odczytDanychUzytkowych follows its own radio button on its own, whatever the numeric
			// mode.
			if (rbTrybOdczytDanychUzytkowych.Checked) comm.odczytDanychUzytkowych =true; else comm.odczytDanychUzytkowych =false;
		}
		private void rbTrybKonfiguracjaWMBUS_CheckedChanged(object sender, EventArgs e)
		{
			// This handler only re-reads the whole radio-button set into comm.
			ustawTrybOdpowiedzi();
		}
		/// <summary>
		/// Returns only the lines longer than 5 characters, each ending in "\n". Text after the
		/// last newline is dropped. For example, "ab\nTemp: 21\nxyz" gives "Temp: 21\n".
		/// </summary>
		private string usunPusteLinie(string ciag)
		{
			StringBuilder nowyCiag = new StringBuilder("");
			while (ciag.ToString().IndexOf("\n") > -1)
			{
				string wiersz = ciag.ToString().Substring(0,ciag.ToString().IndexOf("\n"));
				ciag = ciag.Remove(0, ciag.ToString().IndexOf("\n") + 1);
				if (wiersz.Length > 5)
				{
					nowyCiag.Append(wiersz + "\n");
				}
			}
			return nowyCiag.ToString();
		}        
		
		/// <summary>
		/// Polls comm's result flags. Three independent blocks handle a received reading, a
		/// finished programming run and a wrong device version, and each block clears its flag so
		/// it runs once per result.
		/// </summary>
		private void timerWyswietlDane_Tick(object sender, EventArgs e)
		{
            
			if (comm.wyswietl_komunikatRTB)
			{
				// A response arrived, so the programming timeout is stopped.
				timerTimeoutProgramowania.Enabled = false;
				// With chDodawaj checked, new output is appended after a blank line. Otherwise the
				// box is replaced.
				if (!chDodawaj.Checked) rtbOdczytIR.Clear(); else rtbOdczytIR.AppendText("\n");
				comm.wyswietl_komunikatRTB = false;
				ArrayList opis = new ArrayList();
				ArrayList dane = new ArrayList();
				// The message is copied before comm.komunikatRTB is cleared, because the parsing
				// below consumes the copy.
				StringBuilder komunikat = new StringBuilder(comm.komunikatRTB);
				rtbOdczytIR.AppendText( usunPusteLinie(comm.komunikatRTB));
				comm.komunikatRTB = "";
				bool czyCRCerr = false;
				// When the message contains "IR DATA CRC ERROR", the text is still shown, but it
				// is not parsed and no grid row is written.
				if (komunikat.ToString().IndexOf("IR DATA CRC ERROR") > -1) czyCRCerr = true;
                if (!czyCRCerr)
                {
                    while (komunikat.ToString().IndexOf("\n") > -1)
                    {

                        // Each line longer than 5 characters is split at its first colon into a
                        // label (opis) and a value (dane). For example, "Radio: 12345678" adds
                        // "12345678" to dane. Lines starting with "..." are skipped, and shorter
                        // lines, empty ones included, go into dane whole.
                        string wiersz = komunikat.ToString().Substring(0, komunikat.ToString().IndexOf("\n"));
                        komunikat.Remove(0, komunikat.ToString().IndexOf("\n") + 1);
                        if (wiersz.Length > 5)
                        {
                            if (wiersz.Substring(0, 3).CompareTo("...") == 0) continue; //pomiń komunikat
                            int pozycjaDwukropka = wiersz.IndexOf(":");
                            opis.Add(wiersz.Substring(0, pozycjaDwukropka).Trim());
                            dane.Add(wiersz.Substring(pozycjaDwukropka + 1, wiersz.Length - pozycjaDwukropka - 1).Trim());
                        }
                        else
                        {
                            dane.Add(wiersz);
                        }

                    }
                }
                // koniec becomes false only when there was no CRC error, and only then is a grid
                // row written.
                bool koniec = true;
                if (!czyCRCerr)
                {
                    koniec = false;
					// A set autosave file name that no longer exists on disk makes the user choose
					// a new file. Cancelling clears PlikAutoZapisu, which turns off the autosave
					// at the end of this block.
					if (PlikAutoZapisu.Length > 0 && !File.Exists(PlikAutoZapisu))
                    {
                        #region wybierzNowyPlikAutozapisu
                        MessageBox.Show(ed("langNowyPlikDoAutozapisu"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
                        fileDialog.DefaultExt = "csv";
                        fileDialog.Filter = " GE7Tool csv|*.csv";
                        fileDialog.AddExtension = true;
                        fileDialog.RestoreDirectory = true;
                        fileDialog.Title = ed("langNowyPlikDoAutozapisu");
                        if (fileDialog.ShowDialog() == DialogResult.OK)
                        {
                            PlikAutoZapisu= fileDialog.FileName;
							labZapiszTabeleZebyAutozapisBylMozliwy.Visible = false;
                        }
                        else
                        {
                            PlikAutoZapisu="";
							labZapiszTabeleZebyAutozapisBylMozliwy.Visible = true;
							if (chAutozapisWlacz.Checked) MessageBox.Show(ed("langAutozapisZostalWylaczony"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        fileDialog.Dispose();
                        fileDialog = null;
                        #endregion
                    }
					if (!koniec)
					{
						bool czyJestJuzOdczyt = false;
						int iIstniejacyRekord=-1;
						
						// The first value is the radio number, and "4294967295" is uint.MaxValue
						// as text. For that value, or when chDublowanie allows duplicates, a new
						// row is always added. Otherwise the grid is searched for the same number
						// so that row is overwritten.
						if (dane[0].ToString().CompareTo("4294967295")!=0)
							if (!chDublowanie.Checked)
							{
								
							for (int i=0;i<gvOdczytIR.Rows.Count;i++)
							{
								if (gvOdczytIR[colOdczytyIRRadioNr, i].Value.ToString().Trim().CompareTo(dane[0].ToString()) == 0)
								{
									czyJestJuzOdczyt = true;
									iIstniejacyRekord = i;
									break;
								}
							}
							}
							
						if (!czyJestJuzOdczyt)          
						{
							// CurrentCell marks the target row, and its RowIndex is used as the
							// write position below.
							gvOdczytIR.Rows.Add();
							gvOdczytIR.CurrentCell = gvOdczytIR[0, gvOdczytIR.RowCount - 1];
						}
						else
						{
							gvOdczytIR.CurrentCell = gvOdczytIR[0, iIstniejacyRekord];
						}

						// dane[n-1] goes to column n, so column 0 is never written. With 3 values,
						// columns 1, 2 and 3 are filled, and the grid needs at least dane.Count +
						// 1 columns.
						for (int n = 1; n < dane.Count + 1; n++)
						{
							gvOdczytIR[n, gvOdczytIR.CurrentCell.RowIndex].Value = dane[n - 1].ToString();
						}
						// With autosave on, the whole grid is saved again after every reading.
						if (chAutozapisWlacz.Checked &&PlikAutoZapisu.Length > 0) ZapiszOdczytIR(PlikAutoZapisu);
					}
				}
			}
            
			// comm has reported the serial number of a just-programmed device.
			if (comm.odczytaj_nr_zaprogramowanego_radia)
			{
				timerTimeoutProgramowania.Enabled = false;
				mtbNumerSeryjny.Text = comm.nr_zaprogramowanego_radia;
				 rtbStatusProgramowania.AppendText(comm.nr_zaprogramowanego_radia + ": " + ed("langProgramowaniePomyslne") + "\n");
				comm.nr_zaprogramowanego_radia = "";
				comm.odczytaj_nr_zaprogramowanego_radia = false;

				// In super-administrator mode, ATK and ATT are compared as numbers. For example,
				// ATT=20.5 and ATK=23 gives |Δ|=2.5, shown as "02.50", which is above the limit of
				// 2 and turns the box red without the success sound.
				if (comm.TrybSuperAdministrator)
				{
					double ATKd = Convert.ToDouble(comm.ATK);
					double ATTd = Convert.ToDouble(comm.ATT);
					double wartoscAbdolutna = Math.Abs(ATKd - ATTd);
					string wartoscZaokraglona = wartoscAbdolutna.ToString("00.00");
					double dopuszczalnaRoznica = 2;
					rtbStatusProgramowania.AppendText("ATT=" +comm.ATT + "  ATK=" + comm.ATK + "  |Δ|=" + wartoscZaokraglona   +"\n");
					if (wartoscAbdolutna > dopuszczalnaRoznica)
					{
						rtbStatusProgramowania.BackColor = Color.Red;
                    // Every branch starts timerKolorowaniePoProgramowaniu after setting the
                    // background colour.
                    timerKolorowaniePoProgramowaniu.Enabled = true;

                        
                    }
					else
					{
						rtbStatusProgramowania.BackColor = Color.Lime;
                        successSound.Play();
                        timerKolorowaniePoProgramowaniu.Enabled = true;

					}
				}
				else
				{
					rtbStatusProgramowania.BackColor = Color.Lime;
                    successSound.Play();
                    timerKolorowaniePoProgramowaniu.Enabled = true;
				}

				// For a coefficient run, the status box is cleared and the grid's current row is
				// marked with the serial number plus " OK". This requires gvWspolczynniki to have
				// a current cell.
				if (comm.KonfiguracjaWspolczynnikow)
				{
					rtbStatusProgramowania.Clear();
					rtbWspolczynnikiProgramowanie.Clear();
					rtbWspolczynnikiProgramowanie.AppendText(ed("langSkonfigurowanoWspolczynniki") + "\n");
					gvWspolczynniki.Enabled = true;
					gvWspolczynniki[colWspolczynnikiStatus.Index, gvWspolczynniki.CurrentCell.RowIndex].Value = mtbNumerSeryjny.Text + " OK";
				}
				if (comm.KasowanieAlarmuOtwarcia)
				{
					rtbStatusProgramowania.Clear();
					rtbStatusProgramowania.AppendText(ed("langUsunietoAlarmOtwarcia") + "\n");
				}
				// Serials of 5 characters or fewer are not added to the list.
				if (mtbNumerSeryjny.Text.Trim().Length>5)
				{
					if (chFactoryMode.Checked)
					{
						bool czyJestNaLiscie = false;
						// The whole list is scanned for an exact match of the serial in the
						// radio-number column, so each serial is added at most once.
						for (int i = 0; i < gvLista.Rows.Count; i++) if (gvLista[colZarzadzanieRadioNR, i].Value.ToString().CompareTo(mtbNumerSeryjny.Text) == 0) czyJestNaLiscie = true;
						if (!czyJestNaLiscie)
						{
							if (detaleNowychPodzielnikow) 
							{ 
								// With detaleNowychPodzielnikow set, the row takes all details
								// from the form fields and the form is cleared afterwards.
								// Otherwise only the serial and "F" in the sixth column are
								// filled.
								gvLista.Rows.Add(new object[] { mtbID.Text.Trim(), mtbNumerSeryjny.Text, mtbInfo.Text.Trim(), mtbUlica.Text.Trim(), mtbLokal.Text.Trim(),
                                                        mtbNazwisko.Text.Trim(),mtbImie.Text.Trim(), mtbMiasto.Text.Trim()});
								czyscFormularz();
							}
							else
							{
								gvLista.Rows.Add(new object[] { "", mtbNumerSeryjny.Text, "", "", "","F" , "", ""});
							}
							rtbStatusProgramowania.AppendText(mtbNumerSeryjny.Text + ": " + ed("langDodanoDoListy") + "\n");
                            // The list is saved right after each addition by reusing the save
                            // button's handler.
                            btZapisz_Click(sender, e); //Zapisuj plik wejściowy 'w locie'

						}
						else 
						{
							// The colour is changed only for the appended line and then set back
							// to black.
							rtbStatusProgramowania.SelectionColor = Color.Red;
							rtbStatusProgramowania.AppendText(mtbNumerSeryjny.Text + ": " + ed("langJestJuzNaLiscie") + "\n");
							rtbStatusProgramowania.SelectionColor = Color.Black;
						}
					}
				}
                if (rbOMS.Checked && chIndywidualneKluczeAES.Checked)
                {
                    // In OMS mode with individual AES keys, the key used for the last programmed
                    // serial is added to comm's list, and the key file is written at once.
                    comm.dodajKluczDoListy(comm.ostatnioZaprogramowanyOMSserialNo, comm.kluczUzytyDoOstatniegoZaprogramowania);
                    comm.zapiszPlikKluczy();
                }
            }
            // A wrong device version also ends the wait: the timeout stops, the box turns red and
            // the flag is cleared.
            if (comm.zlaWersjaUrzadzenia)
            {
                timerTimeoutProgramowania.Enabled = false;
                rtbStatusProgramowania.AppendText(ed("langWrongAllocatorVersion"));
                rtbStatusProgramowania.BackColor = Color.Red;
                timerKolorowaniePoProgramowaniu.Enabled = true;
                comm.zlaWersjaUrzadzenia = false;
            }
		}

        /// <summary>
        /// Saves the raw text of rtbOdczytIR as plain text. The dialog is disposed whether or not a
        /// file was chosen.
        /// </summary>
        private void btZapiszIRDoPliku_Click(object sender, EventArgs e)
        {
            SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
            fileDialog.DefaultExt = "csv";
            fileDialog.Filter = "Odczyty (*.txt)|*.txt|All files (*.*)|*.*";
            fileDialog.AddExtension = true;
            fileDialog.RestoreDirectory = true;
            fileDialog.Title = "Gdzie zapisać odczyty?";
            fileDialog.InitialDirectory = "C:/";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                #region plain text
                rtbOdczytIR.SaveFile(fileDialog.FileName, RichTextBoxStreamType.PlainText);
                #endregion
            }
            fileDialog.Dispose();
            fileDialog = null;
        }

        #endregion imperfectFunctions


        #region perfectFunctions 

        private void btFiltrMiesiace_Click(object sender, EventArgs e)
        {
            ustawDostepneMiesiace();
		}
		/// <summary>
		/// Checks are made in order. OMS with individual keys requires a loaded AES key file. A
		/// visible labSkorygujMoce blocks programming. The battery check passes if the button is
		/// not red, the unlock text contains the super-administrator password, or the battery
		/// forecast is hidden.
		/// </summary>
		private void KonfigurujPodzielnik()
		{
            // liczZywotnosc and AktualizujDaneProgramowania run first, so the data sent uses
            // current field values.
            liczZywotnosc(); // pola harmonogramow, wspolczynnikow i numeru nie przeliczaja danych przy zmianie
            AktualizujDaneProgramowania();
            if (rbOMS.Checked && chIndywidualneKluczeAES.Checked && comm.PlikKluczyAES.Length == 0)
            {
                MessageBox.Show(ed("langProgramowanieNiemozliwe"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Stop);

            }
            else
            {
                if (labSkorygujMoce.Visible)
                {
                    MessageBox.Show(ed("langObliczWspProgramowanieNiemozliwe"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else
                {
                    if (btProgramowanie.ForeColor != Color.Red || tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin) > -1 || !grPrognozaBaterii.Visible)
                    {
                        // Both special-operation flags are reset, so the tick handler treats the
                        // result as ordinary programming.
                        comm.KonfiguracjaWspolczynnikow = false;
                        comm.KasowanieAlarmuOtwarcia = false;
                        rbTrybKonfiguracjaIR.Checked = true;
                        comm.TrybOdpowiedziIRReq = 1;
                        rtbStatusProgramowania.Clear();
                        // The serial field is cleared so it shows only the number reported by this
                        // run.
                        mtbNumerSeryjny.Text = "";
                        timerTimeoutProgramowania.Enabled = true;
                        // The port buffers and comm.buforIR are emptied before the request, so
                        // leftover bytes from an earlier exchange are not parsed as this response.
                        comm.comPortIR.DiscardInBuffer();
                        comm.comPortIR.DiscardOutBuffer();
                        comm.buforIR = new byte[0];
                        comm.wywolajIRREQ();
                        // Polling is started after the request. The tick handler stops the timeout
                        // when a result arrives.
                        timerWyswietlDane.Enabled = true;
                    }
                    else
                    {
                        MessageBox.Show(ed("lang_ProgramowanieNiemozliweBateria"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }
		}
		private void btWywolajIRREQ_Click(object sender, EventArgs e)
		{
		    // Requests are sent only while the IR port is open. Otherwise the user is told to open
		    // it.
		    if (!comm.PortIRIsClosed())
			{
                KonfigurujPodzielnik();
			}
			else
			{
				MessageBox.Show(ed("langWlaczPortIRboWylaczonyJest"));
			}
		}
		private void mtbNumerSeryjny_TextChanged(object sender, EventArgs e)
		{
		}
		private void rbOpto_CheckedChanged(object sender, System.EventArgs e)
		{
			// Does nothing while semaforPrzeciwRekurencji is set. Otherwise it records this path
			// as the origin of the change and rebuilds the controls for the device type.
			if (!semaforPrzeciwRekurencji)
			{
				zmianaInterfejsuPrzez = ZmianaInterfejsuWywolanaPrzez.polski;
				ustawDostepneElementyDlaTypowPodzielnikow();
			}
		}

		private void btOdczytIR_Click(object sender, System.EventArgs e)
		{
			if (!comm.PortIRIsClosed())
			{
				wywolajOdczytIR();
			}
			else
			{
				MessageBox.Show(ed("langWlaczPortIRboWylaczonyJest") );
			}
		}
		private void wywolajOdczytIR()
		{
			// Old IR data is discarded before a new read.
			comm.IRData1 = new byte[0];
			comm.IRData2 = new byte[0];
			rbTrybOdczytDanychUzytkowych.Checked = true; //przy okazji
			// Mode 4 is set directly after checking the radio button, so comm gets 4 regardless of
			// what the radio handlers set.
			comm.TrybOdpowiedziIRReq = 4;
			comm.comPortIR.DiscardInBuffer();
			comm.comPortIR.DiscardOutBuffer();
			comm.buforIR = new byte[0];
			comm.wywolajIRREQ();
            timerWyswietlDane.Enabled = true;
		}        
        private void wywolajPustyOdczytIR()
		{
            rbTrybZadanieWyslaniaRKR.Checked = true; //przy okazji
            // Same sequence as a normal read, but with mode 3 and without clearing IRData1 and
            // IRData2.
            comm.TrybOdpowiedziIRReq = 3;
            comm.comPortIR.DiscardInBuffer();
            comm.comPortIR.DiscardOutBuffer();
            comm.buforIR = new byte[0];
            comm.wywolajIRREQ();
            timerWyswietlDane.Enabled = true;
		}        
        private void ustawToolTipy()
        {
            toolTip1.SetToolTip(btPanWloskiCH, ed("langPREVIOUS_VERSIONS"));

            gvOdczyty.Columns[colOdczytyWskazaniePoprzedniOkresUCN].ToolTipText = ed("langColToolTipUCN");
            gvOdczyty.Columns[colOdczytyWskazaniePoprzedniOkresUCN1].ToolTipText = ed("langColToolTipUCN1");
            gvOdczyty.Columns[colOdczytyWskazaniePoprzedniOkresUCN2].ToolTipText = ed("langColToolTipUCN2");
            gvOdczyty.Columns[colOdczytySredniaTempOtoczeniaSTO].ToolTipText = ed("langColToolTipSTO");
            gvOdczyty.Columns[colOdczytySredniaTempOtoczeniaSTON].ToolTipText = ed("langColToolTipSTON");
            gvOdczyty.Columns[colOdczytySredniaTempOtoczeniaSTON1].ToolTipText = ed("langColToolTipSTON1");
            gvOdczyty.Columns[colOdczytySredniaTempOtoczeniaSTON2].ToolTipText = ed("langColToolTipSTON2");
			gvOdczyty.Columns[colOdczytyTTU16].ToolTipText = ed("langColToolTipTTU16");
			gvOdczyty.Columns[colOdczytySTKU].ToolTipText = ed("langColToolTipSTKU");
			gvOdczyty.Columns[colSredniaTempOtoczeniaSTOU].ToolTipText = ed("langColToolTipSTOU");
         
                // All twelve monthly columns from 13 to 24 share one tooltip text, and the STO
                // columns below share another.
                gvOdczyty.Columns[colWskazanieMiesieczneUC13].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC14].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC15].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC16].ToolTipText = ed("langColToolTipUCs");
                gvOdczyty.Columns[colWskazanieMiesieczneUC17].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC18].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC19].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC20].ToolTipText = ed("langColToolTipUCs");
                gvOdczyty.Columns[colWskazanieMiesieczneUC21].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC22].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC23].ToolTipText = ed("langColToolTipUCs"); 
                gvOdczyty.Columns[colWskazanieMiesieczneUC24].ToolTipText = ed("langColToolTipUCs");

                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO13].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO14].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO15].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO16].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO17].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO18].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO19].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO20].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO21].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO22].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO23].ToolTipText = ed("langColToolTipSTOs");
                gvOdczyty.Columns[colSredniaTempKomfortuMiesiecznieSTO24].ToolTipText = ed("langColToolTipSTOs");


        }
        private void rtbDisplay_TextChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Shows or hides the reset checkboxes and the unlock icon. The transmitter-power controls
        /// are shown only if the unlock text also contains the super-administrator password, but
        /// they are always hidden when pokaz is false.
        /// </summary>
        private void pokazUkryteFunkcje(bool pokaz)
        {
            picUnlock.Visible = pokaz;
            chResetDPlomba.Visible = pokaz;
            chResetG.Visible = pokaz;
            chResetF.Visible =  pokaz;
            chResetB.Visible =  pokaz;
            chResetC.Visible =  pokaz;
            chResetE.Visible =  pokaz;
            chKasowanieHistorii.Visible = pokaz;
            if (pokaz)
            {
                if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin) > -1)
                {
                    labRKPmocnadajnika.Visible = pokaz;
                    labRKRmocNadajnika.Visible = pokaz;
                    cbRKPmocnadajnika.Visible = pokaz;
                    cbRKRmocnadajnika.Visible = pokaz;
                }
            }
            else
            {
                labRKPmocnadajnika.Visible = pokaz;
                labRKRmocNadajnika.Visible = pokaz;
                cbRKPmocnadajnika.Visible = pokaz;
                cbRKRmocnadajnika.Visible = pokaz;
            }
        }

        #endregion perfectFunctions

        #region connectionFunctions

		/// <summary>
		/// Removes spaces and turns each pair of hex characters into one byte. A pair that fails to
		/// parse leaves 0 in its place, and a trailing odd character is ignored. For example, "0A
		/// 1F" gives {0x0A, 0x1F}, and "0AZZ" gives {0x0A, 0x00}.
		/// </summary>
		public byte[] NumerDyskuToByte(string msg)
		{
			msg = msg.Replace(" ", "");
            byte[] pakiet = new byte[msg.Length / 2];

			int temp = 0;
			while (temp < msg.Length)
			{
				try
				{
					pakiet[temp / 2] = System.Convert.ToByte(msg.Substring(temp, 2), 16);
				}
				catch
				{
				}
				temp = temp + 2;
			}
			return pakiet;

		}

        /// <summary>
        /// Expects 14 hex characters (7 bytes). The first byte is repeated six times as a key and
        /// XORed with the other six bytes. The result is then XORed with the row of
        /// WektoryDeszyfrujacePodzielniki selected by the first byte.
        /// </summary>
        public string HaszujIDKomputera(string pakiet)
        {
            pakiet = pakiet.Replace(" ", "");
            // Any other length returns a fixed string of 18 'F' characters.
            if (pakiet.Length == 14)
            {
                byte[] klucz = comm.HexToByte(pakiet.Substring(0, 2) + pakiet.Substring(0, 2) + pakiet.Substring(0, 2) + pakiet.Substring(0, 2) + pakiet.Substring(0, 2) + pakiet.Substring(0, 2));
                byte nrWektora = klucz[0];
                byte[] d = comm.HexToByte(pakiet.Substring(2, 12));
                byte[] xhaszowane = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                for (int i = 0; i < 6; i++) xhaszowane[i] = (byte)(d[i] ^ klucz[i]);
                // Multiplying by 16 and truncating to a byte keeps only the low nibble, and
                // dividing by 16 brings it back. For example, 0x3A becomes 0xA0 and then 10, so
                // the row index is always 0–15.
                byte numerWektora = (byte)((byte)(nrWektora * 16) / 16);
                byte[] wektorDoDeszyfrowania = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                for (int i = 0; i < 6; i++) wektorDoDeszyfrowania[i] = WektoryDeszyfrujacePodzielniki[numerWektora, i];
                for (int i = 0; i < 6; i++) xhaszowane[i] = (byte)(xhaszowane[i] ^ wektorDoDeszyfrowania[i]);
                return comm.ByteToHexWithoutSpace(xhaszowane);
            }
            else return "FFFFFFFFFFFFFFFFFF";
        }
        
		/// <summary>
		/// Expects 18 hex characters (9 bytes). On a valid date it sets dataLicencjiPodzielniki,
		/// maxPodzielnikow and haszAktywacjaPodzielniki; otherwise those fields keep their previous
		/// values.
		/// </summary>
		public void OdczytajZCiagu(string pakiet)
		{
			pakiet = pakiet.Replace(" ", "");
			if (pakiet.Length == 18)
			{
				byte[] pakietBajty;
                pakietBajty = comm.HexToByte(pakiet);
                // Runs from index 7 down to 0, so each byte is XORed with its already-processed
                // successor. Byte 8 is left as it is.
                for (int i = 7; i >= 0; i--)
                {
                    pakietBajty[i] = (byte)(pakietBajty[i] ^ pakietBajty[i + 1]);
                }

                byte[] poRozkodowaniu;
                // The bytes are reordered, and then the same chained XOR is undone again.
                poRozkodowaniu = new byte[] { pakietBajty[4], pakietBajty[2], pakietBajty[5], pakietBajty[7], pakietBajty[0], pakietBajty[6], pakietBajty[8], pakietBajty[3], pakietBajty[1] };
                for (int i = 7; i >= 0; i--)
                {
                    poRozkodowaniu[i] = (byte)(poRozkodowaniu[i] ^ poRozkodowaniu[i + 1]);
                }
                pakietBajty = poRozkodowaniu;
				int rok = 0;
                int miesiac = 0;
                // Byte 1 counts months, with year offset b/12 and month b - 12*offset. A multiple
                // of 12 maps to month 12 of the previous year. For example, 14 gives February
                // 2012, 12 gives December 2011, and 0 gives month 0, which is rejected.
                if (pakietBajty[1] % 12 == 0)
                {
                    rok = pakietBajty[1] / 12;
                    if (rok > 0) rok--;
					miesiac = (int)(((byte)pakietBajty[1]) - 12 * rok);
                }
				else
                {
                    rok = (pakietBajty[1] / 12);
					miesiac = ((byte)(pakietBajty[1]) - 12 * (pakietBajty[1] / 12));

                }

				rok = rok + 2011;


				// Only dates from 2011 to 2030 with a month of 1–12 are accepted.
				if (rok > 2010 && rok < 2031 && miesiac > 0 && miesiac < 13 )
				{
					dataLicencjiPodzielniki = new DateTime(rok, miesiac, 1);
					// The device limit is a little-endian 16-bit value made from bytes 0 and 2.
					// Bytes 3–8 form the hash text.
					maxPodzielnikow = (int)(pakietBajty[0] + pakietBajty[2] * 256);
					haszAktywacjaPodzielniki = comm.ByteToHexWithoutSpace(new byte[] { (byte)pakietBajty[3], (byte)pakietBajty[4], (byte)pakietBajty[5], (byte)pakietBajty[6], (byte)pakietBajty[7], (byte)pakietBajty[8] });
				}

			}
		}

        #endregion connectionFunctions

        #region controls
        /// <summary>
        /// While blokadaProgramu is set, every tab switch is cancelled. Without the matching
        /// permission, the Programming, Import and Configuration tabs cannot be opened. The Lists
        /// tab always opens, but its editing panel and menu are disabled without edit rights.
        /// </summary>
        private void tabProgram_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (blokadaProgramu)
				e.Cancel = true; 
			else 
			{
                if ((TabPage)e.TabPage == tabProgramowanie && !uprawnienia_Programowanie)
					e.Cancel = true;
                else
                    if ((TabPage)e.TabPage == tabImport && !uprawnienia_ImportDanych)
						e.Cancel = true;
					else
                        if ((TabPage)e.TabPage == tabKonfiguracja && !uprawnienia_KonfiguracjaProgramu)
							e.Cancel = true;
						else
                            if ((TabPage)e.TabPage == tabListy)
								if (!uprawnienia_EdycjaList) 
								{
									panelEdycjaList.Enabled = false;
									MenuStrip.Enabled = false;
								}
								else
								{
									panelEdycjaList.Enabled = true;
									MenuStrip.Enabled = true;
								}
                                
			}
            
		}
		private void weryfikuj()
		{
			// The groups must have 4, 4, 4 and 6 characters, which gives the 18 characters
			// OdczytajZCiagu requires.
			if (tbKey4.Text.Trim().Length == 6 && tbKey3.Text.Trim().Length == 4 && tbKey2.Text.Trim().Length == 4 && tbKey1.Text.Trim().Length == 4)
			{
				OdczytajZCiagu(tbKey1.Text.Trim() + tbKey2.Text.Trim() + tbKey3.Text.Trim() + tbKey4.Text.Trim());
				// Activation is allowed only when the hash decoded from the key equals
				// haszIDPodzielniki.
				if (haszAktywacjaPodzielniki .CompareTo(haszIDPodzielniki) == 0)
				{
					btAktywacjaPodzielniki.Enabled = true;
					dtPodzielniki.Value = dataLicencjiPodzielniki;
					tbPodzielniki.Text = maxPodzielnikow.ToString();
				}
				else
				{
					btAktywacjaPodzielniki.Enabled = false;
					tbPodzielniki.Text = "";
				}
			}
			else
			{
				btAktywacjaPodzielniki.Enabled = false;
				tbPodzielniki.Text = "";
			}
		}
		private void tbKey1_TextChanged(object sender, EventArgs e)
		{
			// Focus moves on after four characters, and the key is checked again on every change.
			if (tbKey1.Text.Length == 4) tbKey2.Focus();
			weryfikuj();
		}
        private void timerManipulacjaCzasem_Tick(object sender, EventArgs e)
        {
            // Once the program is activated and the licence date is in the past, the activation
            // timer stops and the form closes, with natychmiastoweWyjscieZProgramu set first.
            if (aktywowanyProgram && dataLicencjiPodzielniki < DateTime.Now)
            {
                timerTerminAktywacji.Enabled = false;
                natychmiastoweWyjscieZProgramu = true;
                this.Close();
            }
        }
		/// <summary>
		/// The key goes to HKEY_LOCAL_MACHINE with administrator rights and to HKEY_CURRENT_USER
		/// otherwise. In both cases kluczRejestru must already exist.
		/// </summary>
		public void ZapiszKluczAktywacjiPodzielniki(string kluczAktywacji)
		{
			RegistryKey key;
			if (WindowsUserAdminRights)
			{
				key = Registry.LocalMachine.OpenSubKey(kluczRejestru, true);
				key.SetValue("ActivationKey", kluczAktywacji.ToString());
				key.Close();
			}
			else
			{
				key = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
				key.SetValue("ActivationKey", kluczAktywacji.ToString());
				key.Close();
			}

		}
		private void btAktywacjaPodzielniki_Click(object sender, EventArgs e)
		{
			ZapiszKluczAktywacjiPodzielniki(tbKey1.Text + tbKey2.Text +  tbKey3.Text + tbKey4.Text);
			KLUCZ = (tbKey1.Text + tbKey2.Text + tbKey3.Text + tbKey4.Text).ToUpper();
			ID_KOMPUTERA = (tbID1.Text + tbID2.Text + tbID3.Text).ToUpper();
			blokadaProgramu = false;
			panelAktywacja.Visible = false;
			// The buffer size is set to the licence limit, capped at 1000, and the limit becomes
			// the control's maximum.
			if (maxPodzielnikow > 1000) nudWielkoscBufora.Value = 1000; else nudWielkoscBufora.Value = maxPodzielnikow;
			nudWielkoscBufora.Maximum= maxPodzielnikow;
			aktywowanyProgram = true;
			// Spaces and dashes are removed, so the display below counts only key characters.
			ID_KOMPUTERA = ID_KOMPUTERA.Replace(" ", "");
			ID_KOMPUTERA = ID_KOMPUTERA.Replace("-", "");
			KLUCZ = KLUCZ.Replace(" ", "");
			KLUCZ = KLUCZ.Replace("-", "");
			// The summary is built only for a 14-character ID, shown as 4-5-5 groups. KLUCZ is
			// shown as 4-4-4-6 groups and must have 18 characters.
			if (ID_KOMPUTERA.Length == 14)
			{
				tbActivationInfo.Text = "ID: " + ID_KOMPUTERA.Substring(0, 4) + " - "
				+ ID_KOMPUTERA.Substring(4, 5) + " - " + ID_KOMPUTERA.Substring(9, 5) + "   K: " +  KLUCZ.Substring(0, 4 ) + " - "
				+ KLUCZ.Substring(4, 4) +" - " + KLUCZ.Substring(8, 4) +" - " + KLUCZ.Substring(12, 6);
			}
		}
		
        #endregion controls
	}
 

}
