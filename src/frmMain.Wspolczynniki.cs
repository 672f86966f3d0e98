/*
 * Handles the main form's events for several tools. It re-encodes readings and billing periods
 * with a chosen key and imports or exports a semicolon-separated list of WMG/WMM coefficients. It
 * starts coefficient programming over the IR port and filters typed AES key input. It also
 * periodically counts how complete the readings table is. Most handlers share state through the
 * comm object, and several depend on timers: a button or field is disabled and a timer is started,
 * and the timer's tick undoes it. Import and export pick their text encoding the same way, so a
 * saved list can be read back with the same settings.
 */
namespace PCComm
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.IO.Ports;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;

	public partial class frmMain: System.Windows.Forms.Form
	{
		/// <summary>
		/// Parses a "D.M - D.M" period. The day is the number before the first dot, and the month
		/// text before " - " goes through comm.MiesiaceTransmisjiNaUInt16. The same is done for the
		/// second half. The result is packed as d1, d2, then each month low byte first, encoded
		/// with badKey, decoded with comm.DecodeKey and formatted back the same way. A missing "."
		/// or " - " makes IndexOf return -1 and Substring throw, and a day above 255 makes
		/// Convert.ToByte throw.
		/// </summary>
		private string przekodujOkresRozliczeniowy(string data_, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
		{
			// D.M - D.M  
			byte d1 = Convert.ToByte(data_.Substring(0, data_.IndexOf(".")));
			// Keeps only the text after the first dot, so the next IndexOf(" - ") finds the
			// separator between the two halves.
			data_ = data_.Substring(data_.IndexOf(".") + 1, data_.Length - (data_.IndexOf(".") + 1));
			ushort m1 = comm.MiesiaceTransmisjiNaUInt16(data_.Substring(0, data_.IndexOf(" - ")));

			// Skips the three characters of " - " so the rest begins with the second day.
			data_ = data_.Substring(data_.IndexOf(" - ") + 3, data_.Length - (data_.IndexOf(" - ") + 3));
			byte d2 = Convert.ToByte(data_.Substring(0, data_.IndexOf(".")));
			data_ = data_.Substring(data_.IndexOf(".") + 1, data_.Length - (data_.IndexOf(".") + 1));
			ushort m2 = comm.MiesiaceTransmisjiNaUInt16(data_);
			// Stores months as little-endian pairs, e.g. m1 = 0x0123 gives bytes 0x23, 0x01, and
			// the return line rebuilds it as 0x23 + 0x01 * 256.
			byte[] data = { d1, d2, (byte)(m1 & 0xFF), (byte)(m1 >> 8), (byte)(m2 & 0xFF), (byte)(m2 >> 8) };

			data = comm.encodeData(data, keyCnt, badKey, numerPodzielnika);
			data = comm.decodeData(data, keyCnt, comm.DecodeKey, numerPodzielnika);
			return data[0].ToString() + "." + comm.MiesiaceTransmisji((ushort)(data[2] + (data[3] * 256))) + " - " + data[1].ToString() + "." + comm.MiesiaceTransmisji((ushort)(data[4] + (data[5] * 256)));

		}

		/// <summary>
		/// One-shot tick: it disables its own timer, then re-enables the controls locked by the
		/// re-encode click or by leaving the key field after changing it, and restores the button's
		/// normal colour.
		/// </summary>
		private void timerPrzekoduj_Tick(object sender, System.EventArgs e)
		{
			this.timerPrzekoduj.Enabled = false;
			btPrzekodujOdczyty.Enabled = true;
			nudKluczDeszyfrujacyOdczyty.Enabled = true;
			btReadingsKeyUnlock.Enabled = true;
			btPrzekodujOdczyty.UseVisualStyleBackColor = true;

		}

		/// <summary>
		/// Locks the button and shows it red until timerPrzekoduj ticks, which keeps repeated
		/// clicks from starting overlapping re-encodes.
		/// </summary>
		private void btPrzekodujOdczyty_Click(object sender, System.EventArgs e)
		{
			this.btPrzekodujOdczyty.Enabled = false;
			btPrzekodujOdczyty.BackColor = Color.Red;
			this.timerPrzekoduj.Enabled = true;

			przekodujOdczytyAktualnymKluczem();
		}

		/// <summary>
		/// Compares against the value saved on Enter, so only a real change locks the key field and
		/// unlock button until the timer tick.
		/// </summary>
		private void nudKluczDeszyfrujacyOdczyty_Leave(object sender, System.EventArgs e)
		{
			if (this.wartoscPrzyWejsciu != nudKluczDeszyfrujacyOdczyty.Value)
			{
				this.nudKluczDeszyfrujacyOdczyty.Enabled = false;
				btReadingsKeyUnlock.Enabled = false;
				this.timerPrzekoduj.Enabled = true;
			}
		}

		private void nudKluczDeszyfrujacyOdczyty_Enter(object sender, System.EventArgs e)
		{
			this.wartoscPrzyWejsciu = nudKluczDeszyfrujacyOdczyty.Value;
		}

		/// <summary>
		/// Replacing the typed character with '\0' discards keyboard input, so the type combo boxes
		/// can only be changed by picking from the list; the five handlers below do the same.
		/// </summary>
		private void cbGroupS1Type1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.KeyChar = '\0';
		}

		private void cbGroupS1Type2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.KeyChar = '\0';
		}

		private void cbGroupS1Type3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.KeyChar = '\0';
		}

		private void cbGroupS2Type1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.KeyChar = '\0';
		}

		private void cbGroupS2Type2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.KeyChar = '\0';
		}

		private void cbGroupS2Type3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.KeyChar = '\0';
		}

		private void chDisableOpenAlarm_Click(object sender, EventArgs e)
		{
			AktualizujDaneProgramowania();
		}

		private void cbGroupS1Type1_SelectedIndexChanged(object sender, EventArgs e)
		{
			AktualizujDaneProgramowania();
		}

		private void cbGroupS2Type1_SelectedIndexChanged(object sender, EventArgs e)
		{
			AktualizujDaneProgramowania();
		}

		/// <summary>
		/// Fills comm.bufor with three fixed hex frames, sets buffer_injection and calls
		/// ObslugaPrzerwania, so they are processed as if they had arrived on the port.
		/// </summary>
		private void btDEV_alloc_list_Click(object sender, EventArgs e)
		{
			comm.bufor = comm.HexToByte("19 44 B0 09 35 12 00 77 80 08 78 0F 00 36 D2 E3 79 0A 15 0A 0C FE 00 00 00 00" +
				"19 44 B0 09 34 12 00 77 80 08 78 0F 00 36 A9 00 9E 09 44 0A 0C FE 00 00 00 00" +
				"19 44 B0 09 36 12 00 77 80 08 78 0F 00 36 72 52 B5 0B 30 0C 0C FE 00 00 00 00");
			comm.buffer_injection = true;
			comm.ObslugaPrzerwania();

		}

		/// <summary>
		/// Removes every character that is not a hex digit. i is not advanced after a removal
		/// because the next character shifts into position i.
		/// </summary>
		private void tbKeyAES_TextChanged(object sender, EventArgs e)
		{
			int i = 0;
			while (i < tbKeyAES.Text.Length)
			{
				if ((((tbKeyAES.Text.ToUpper()[i] >= 'A') && (tbKeyAES.Text.ToUpper()[i] <= 'F')) || ((tbKeyAES.Text.ToUpper()[i] >= '0') && (tbKeyAES.Text.ToUpper()[i] <= '9'))))
					i++;
				else
					tbKeyAES.Text = tbKeyAES.Text.Remove(i, 1);
			}
			// Red marks a key shorter than 32 hex digits, i.e. under 16 bytes.
			if (tbKeyAES.Text.Length < 32)
			{
				tbKeyAES.BackColor = Color.Red;
				tbKeyAES.ForeColor = Color.White;
			}
			else
			{
				tbKeyAES.BackColor = Color.White;
				tbKeyAES.ForeColor = Color.Black;
			}
			// Rewriting Text moves the caret, so it is put back at the end for continued typing.
			tbKeyAES.Select(tbKeyAES.Text.Length, 0);
			// PadLeft fills short input with leading zeros, e.g. "ABC" becomes 29 zeros plus
			// "ABC", so HexToByte always gets at least 32 digits.
			comm.AES_Key = comm.HexToByte(tbKeyAES.Text.PadLeft(32, '0'));
		}

		private void tabOdczytIR_Enter(object sender, EventArgs e)
		{
			pokazKolumnyOdczytIR();
		}

		/// <summary>
		/// Opening the list on click matches the blocked keyboard input; the other five combo boxes
		/// do the same.
		/// </summary>
		private void cbGroupS1Type1_Click(object sender, EventArgs e)
		{
			this.cbGroupS1Type1.DroppedDown = true;
		}

		private void cbGroupS1Type2_Click(object sender, EventArgs e)
		{
			this.cbGroupS1Type2.DroppedDown = true;
		}

		private void cbGroupS1Type3_Click(object sender, EventArgs e)
		{
			this.cbGroupS1Type3.DroppedDown = true;
		}

		private void cbGroupS2Type1_Click(object sender, EventArgs e)
		{
			this.cbGroupS2Type1.DroppedDown = true;
		}

		private void cbGroupS2Type2_Click(object sender, EventArgs e)
		{
			this.cbGroupS2Type2.DroppedDown = true;
		}

		private void cbGroupS2Type3_Click(object sender, EventArgs e)
		{
			this.cbGroupS2Type3.DroppedDown = true;
		}

		/// <summary>
		/// Imports the coefficient list. The grid is cleared first and the header line is skipped.
		/// Quotes are stripped and each line is split on ';'. Lines with 5 or 6 fields become rows,
		/// and lines with fewer are silently ignored. A line with more than 6 shows a message and
		/// stops reading, leaving rows already added.
		/// </summary>
		private void btWspolczynnikiWczytajSpis_Click(object sender, EventArgs e)
		{
			OpenFileDialog wycz = new OpenFileDialog();
			wycz.DefaultExt = ".csv";
			wycz.Filter = "csv (*.csv)|*.csv|All files (*.*)|*.*";
			wycz.AddExtension = true;
			wycz.RestoreDirectory = true;
			wycz.Title = ed("langListaDoWczytania");
			wycz.InitialDirectory = @"C:/";
			if (wycz.ShowDialog() == DialogResult.OK)
			{
				gvWspolczynniki.Rows.Clear();
				string sciezka_pliku = wycz.FileName;
				// The dialog is disposed here because only the file name is needed afterwards.
				wycz.Dispose();
				wycz = null;
				string[] lines;
				// Default is the UTF-16 code page. Polish uses 1250 or 852 depending on the radio
				// buttons, and Turkish always uses 1254.
				Encoding kodowanie = System.Text.Encoding.GetEncoding(System.Text.Encoding.Unicode.CodePage);
				if (comm.wybranyJezyk == JezykKomunikacji.polski)
				{
					if (rbKodowanieImportWin.Checked)
						kodowanie = System.Text.Encoding.GetEncoding(1250);
					if (rbKodowanieImportDOS.Checked)
						kodowanie = System.Text.Encoding.GetEncoding(852);
				}
				else if (comm.wybranyJezyk == JezykKomunikacji.turecki)
					kodowanie = System.Text.Encoding.GetEncoding(1254);
				try
				{
					using (StreamReader reader = new StreamReader(sciezka_pliku, kodowanie))
					{
						reader.ReadLine();
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							if (line == null)
							{
								break;
							}
							// Blank lines, such as a trailing newline, are skipped rather than
							// counted as short rows.
							if (line == "")
								continue;
							// Quotes are removed before splitting, so a semicolon inside a quoted
							// field still splits it.
							string line_ = line.Replace("\"", "");
							lines = line_.Split(";".ToCharArray());
							if (lines.Length == 5)
							{
								gvWspolczynniki.Rows.Add(new object[] {
                                    lines[0],
                                    lines[1],
                                    lines[2],
                                    lines[3],
                                    lines[4]
                                });
							}
							else if (lines.Length == 6)
							{
								gvWspolczynniki.Rows.Add(new object[] {
                                    lines[0],
                                    lines[1],
                                    lines[2],
                                    lines[3],
                                    lines[4], 
                                    lines[5]
                                });
							}
							else if (lines.Length > 6) //odfiltrowanie za du¿ej ilosci kolumn
							{
								MessageBox.Show(ed("langZaDuzoKolumnWPlikuDoWczytania"));
								break;
							}
						}
					}
				}
				catch (Exception ex)
				{
					// The exception text is passed as the caption of the message box.
					MessageBox.Show(ed("langOperacjaNieudana"), ex.ToString());
				}
			}
			else
				wycz.Dispose();
		}

		/// <summary>
		/// Runs only with the IR port open. It sets the flags comm reads during coefficient
		/// configuration, disables the grid so the selected WMG/WMM cannot change mid-send, and
		/// starts the timeout timer. Both port buffers and buforIR are emptied before wywolajIRREQ
		/// so stale bytes are not taken as the reply.
		/// </summary>
		private void btWspolczynnikiProgramuj_Click(object sender, EventArgs e)
		{
			if (!comm.PortIRIsClosed())
			{
				rtbWspolczynnikiProgramowanie.Clear();
				rtbWspolczynnikiProgramowanie.AppendText(ed("langTrwaWysylanieKonfiguracji"));
				comm.KasowanieAlarmuOtwarcia = false;
				comm.KonfiguracjaWspolczynnikow = true;
				rbTrybKonfiguracjaIR.Checked = true;
				comm.TrybOdpowiedziIRReq = 0x01;
				gvWspolczynniki.Enabled = false;
				timerTimeoutProgramowania.Enabled = true;
				comm.comPortIR.DiscardInBuffer();
				comm.comPortIR.DiscardOutBuffer();
				comm.buforIR = new byte[0];
				comm.wywolajIRREQ();
				timerWyswietlDane.Enabled = true;
			}
			else
			{
				MessageBox.Show(ed("langWlaczPortIRboWylaczonyJest"));
			}
		}

		/// <summary>
		/// Copies WMG and WMM from the current row into comm. Both ',' and '.' are first turned
		/// into the current culture's separator, e.g. "1,25" becomes "1.25" under an
		/// invariant-style culture and parses as 1.25. A cell that fails to parse leaves the
		/// previous value in comm. With no row or no current cell, programming is disabled and both
		/// reset to 1.0.
		/// </summary>
		private void gvWspolczynniki_SelectionChanged(object sender, EventArgs e)
		{
			if (gvWspolczynniki.RowCount > 0 && gvWspolczynniki.CurrentCell != null)
			{
				this.btWspolczynnikiProgramuj.Enabled = true;
				if (gvWspolczynniki[colWspolczynnikiWMG.Index, gvWspolczynniki.CurrentCell.RowIndex].Value != null && double.TryParse(gvWspolczynniki[colWspolczynnikiWMG.Index, gvWspolczynniki.CurrentCell.RowIndex].Value.ToString()
						.Replace(',', Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
						.Replace('.', Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)), out double wmg))
					comm.KonfiguracjaWspolczynnikowWMG = wmg;
				if (gvWspolczynniki[colWspolczynnikiWMM.Index, gvWspolczynniki.CurrentCell.RowIndex].Value != null && double.TryParse(gvWspolczynniki[colWspolczynnikiWMM.Index, gvWspolczynniki.CurrentCell.RowIndex].Value.ToString()
						.Replace(',', Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
						.Replace('.', Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)), out double wmm))
					comm.KonfiguracjaWspolczynnikowWMM = wmm;
			}
			else
			{
				this.btWspolczynnikiProgramuj.Enabled = false;
				comm.KonfiguracjaWspolczynnikowWMG = 1.0;
				comm.KonfiguracjaWspolczynnikowWMM = 1.0;
			}
			rtbWspolczynnikiProgramowanie.Clear();
			rtbWspolczynnikiProgramowanie.AppendText(ed("langIRDataWspolczynnikLokaluWMM") + ": " + comm.KonfiguracjaWspolczynnikowWMM.ToString() + "\n");
			rtbWspolczynnikiProgramowanie.AppendText(ed("langIRDataWspolczynnikGrzejnikaWMG") + ": " + comm.KonfiguracjaWspolczynnikowWMG.ToString() + "\n");
		}

		/// <summary>
		/// One-shot timeout. While KonfiguracjaWspolczynnikow is still set, it reports in both text
		/// boxes and re-enables the grid that the programming click disabled; otherwise it only
		/// updates the status box.
		/// </summary>
		private void timerTimeoutProgramowania_Tick(object sender, EventArgs e)
		{
			if (comm.KonfiguracjaWspolczynnikow)
			{
				rtbWspolczynnikiProgramowanie.Clear();
				rtbWspolczynnikiProgramowanie.AppendText(ed("langPrzekroczonoCzasProgramowania") + "\n");
				rtbStatusProgramowania.Clear();
				rtbStatusProgramowania.AppendText(ed("langPrzekroczonoCzasProgramowania") + "\n");
				gvWspolczynniki.Enabled = true;
			}
			else
			{
				rtbStatusProgramowania.Clear();
				rtbStatusProgramowania.AppendText(ed("langPrzekroczonoCzasProgramowania") + "\n");
			}
			timerTimeoutProgramowania.Enabled = false;
		}

		private void btWspolczynnikiZapiszSpis_Click(object sender, EventArgs e)
		{
			SaveFileDialog wycz = new SaveFileDialog();

			wycz.DefaultExt = ".csv";
			wycz.Filter = "csv (*.csv)|*.csv|All files (*.*)|*.*";
			wycz.AddExtension = true;
			wycz.RestoreDirectory = true;
			wycz.Title = ed("langGdzieZapisacOdczyty");
			wycz.InitialDirectory = @"C:/";
			if (wycz.ShowDialog() == DialogResult.OK)
			{
				ZapiszStatusWspolczynnikow(wycz.FileName);
			}
			wycz.Dispose();
			wycz = null;
		}

		/// <summary>
		/// Writes the grid as ';'-separated text, overwriting the file. Headers are quoted but cell
		/// values are not, and a null cell becomes an empty field. Encoding follows the same rules
		/// as import, and import skips the header line, so a saved list loads back.
		/// </summary>
		public void ZapiszStatusWspolczynnikow(String sciezkaPliku)
		{
			if (gvWspolczynniki.ColumnCount > 0)
			{
				Encoding kodowanie = System.Text.Encoding.GetEncoding(System.Text.Encoding.Unicode.CodePage);
				if (comm.wybranyJezyk == JezykKomunikacji.polski)
				{
					if (rbKodowanieImportWin.Checked)
						kodowanie = System.Text.Encoding.GetEncoding(1250);
					if (rbKodowanieImportDOS.Checked)
						kodowanie = System.Text.Encoding.GetEncoding(852);
				}
				else if (comm.wybranyJezyk == JezykKomunikacji.turecki)
					kodowanie = System.Text.Encoding.GetEncoding(1254);
				String delimiter = ";";

				StringBuilder sb = new StringBuilder("");

				for (int i = 0; i < gvWspolczynniki.Columns.Count; i++)
				{
					sb.Append("\"" + gvWspolczynniki.Columns[i].HeaderText + "\"" + delimiter);
				}
				// Drops the delimiter after the last header; the 351 check guarantees at least one
				// was appended.
				sb.Remove(sb.Length - 1, 1);
				sb.Append(Environment.NewLine);

				for (int i = 0; i < gvWspolczynniki.Rows.Count; i++)
				{
					for (int j = 0; j < gvWspolczynniki.Columns.Count; j++)
					{
						if (gvWspolczynniki[j, i].Value != null)
							sb.Append(gvWspolczynniki[j, i].Value.ToString() + delimiter);
						else
							sb.Append(delimiter ?? "");
					}
					// Same trailing-delimiter removal for each row.
					sb.Remove(sb.Length - 1, 1);
					sb.Append(Environment.NewLine);
				}
				StreamWriter plik = new StreamWriter(sciezkaPliku, false, kodowanie);
				plik.Write(sb);
				plik.Close();
			}
		}

		private void chResetB_VisibleChanged(object sender, EventArgs e)
		{
			AktualizujDaneProgramowania();
		}

		private void chDisableOpenAlarm_CheckedChanged(object sender, EventArgs e)
		{
			AktualizujDaneProgramowania();
		}

		private void chZdalnyCzujnik_CheckedChanged(object sender, EventArgs e)
		{
			AktualizujDaneProgramowania();
		}

		/// <summary>
		/// Available months are refreshed before the programming data is rebuilt, since that data
		/// is built after them.
		/// </summary>
		private void chResetDPlomba_CheckedChanged(object sender, EventArgs e)
		{
			ustawDostepneMiesiace();
			AktualizujDaneProgramowania();
		}

		private void chKasowanieHistorii_CheckedChanged(object sender, EventArgs e)
		{
			ustawDostepneMiesiace();
			AktualizujDaneProgramowania();
		}

		/// <summary>
		/// Parses the hex text with spaces removed. Bytes from index 15 to the end are decrypted
		/// with comm.AES_Key, using data[11], bytes 4 to 7, data[8] and data[9] as inputs. They are
		/// written back in place, leaving the first 15 bytes unchanged. Any failure, such as bad
		/// hex or input too short for these indexes, shows "wrong data".
		/// </summary>
		private void devDecodeTest_Click(object sender, EventArgs e)
		{
			try
			{
				var data = comm.HexToByte(tbCipheredString.Text.Replace(" ", ""));
				Array.Copy(comm.decodeDataAES128(comm.subArray(data, 15, data.Length - 15), data[11],
				new byte[] { data[4], data[5], data[6], data[7] }, data[8], data[9], comm.AES_Key), 0, data, 15, data.Length - 15);
				tbCipheredString.Text = comm.ByteToHex(data);
			}
			catch
			{
				tbCipheredString.Text = "wrong data";
			}
		}

		private void btPrzypiszOdczytyZBufora_Click(object sender, EventArgs e)
		{
			PrzypiszOdczytyZBufora();
		}


		/// <summary>
		/// Each selected item's first two characters are read as a column index, e.g. "07..." gives
		/// 7. An item without two leading digits makes Convert.ToByte throw.
		/// </summary>
		private void zbudujListeKompletnosci()
		{
			listaKompletnosci.Clear();
			for (int i = 0; i < lbWybraneDoUkrywania.Items.Count; i++)
			{
				listaKompletnosci.Add(Convert.ToByte(lbWybraneDoUkrywania.Items[i].ToString().Substring(0, 2)));
			}
		}

		/// <summary>
		/// Unless counting is paused, it tags each reading row with which packets it holds. "1"
		/// means every completeness column is filled, "2" adds a monthly indication and "3" a
		/// monthly temperature. For example, a complete row with only monthly indications gets
		/// "12". With an empty completeness list every row counts as complete.
		/// </summary>
		private void timerLiczBufory_Tick(object sender, EventArgs e)
		{
			if (!wstrzymajLiczenieOdczytanych)
			{
				bool ukryj = chUkrywajOdczytane.Checked;
				int wskazaniaMiesieczneCount = 0;
				int tempMiesiecznieCount = 0;
				int kompCount = 0;
				string operacjeNaOdczytanychPakietach = "";
				for (int i = 0; i < odczytyTab.Rows.Count; i++)
				{
					operacjeNaOdczytanychPakietach = "";
					bool ok = true;
					for (int j = 0; j < listaKompletnosci.Count; j++)
					{
						// The byte cast makes this index the column by its position.
						if ((odczytyTab.Rows[i][(byte)listaKompletnosci[j]] == null) || (odczytyTab.Rows[i][(byte)listaKompletnosci[j]].ToString() == ""))
						{
							ok = false;
							break;
						}
					}
					if (ok == true)
					{
						operacjeNaOdczytanychPakietach = "1";
						kompCount++;
						if (ukryj)
						{
							// Rows are only marked hidden here; unchecking the option does not
							// clear marks already set.
							odczytyTab.Rows[i][colUkryty] = true;
						}
					}

					if ((odczytyTab.Rows[i][colWskazanieMiesieczneUC13] != null) && (odczytyTab.Rows[i][colWskazanieMiesieczneUC13].ToString() != ""))
					{
						operacjeNaOdczytanychPakietach += "2";
						wskazaniaMiesieczneCount++;
					}
						
					if ((odczytyTab.Rows[i][colSredniaTempKomfortuMiesiecznieSTO13] != null) && (odczytyTab.Rows[i][colSredniaTempKomfortuMiesiecznieSTO13].ToString() != ""))
					{
						operacjeNaOdczytanychPakietach += "3";
						tempMiesiecznieCount++;
					}	
						
					odczytyTab.Rows[i][colOdczytyOdczytanePakiety] = operacjeNaOdczytanychPakietach;

				}
				tbLicznikOdczytow1.Text = comm.listaOdczytow.Count.ToString();
				tbLicznikOdczytow2.Text = comm.listaOdczytowRKR1.Count.ToString();
				tbLicznikOdczytow3.Text = comm.listaOdczytowRKR2.Count.ToString();
				tbLicznikOdczytow4.Text = comm.listaOdczytowRKR3.Count.ToString();
				string licznikOdczytowCount = odczytyTab.Rows.Count.ToString();
				tbLicznikOdczytowHistoriaWskazan.Text = wskazaniaMiesieczneCount.ToString();
				tbLicznikOdczytowHistoriaTemp.Text = tempMiesiecznieCount.ToString();
				// Shown as complete rows over all rows, e.g. "3/10".
				tbLicznikOdczytowKompletow.Text = kompCount.ToString() + "/" + licznikOdczytowCount;
			}
		}

		private void timerBiezaceOdczyty_Tick(object sender, EventArgs e)
		{
			PrzypiszOdczytyZListyBezposredniej();
		}

		/// <summary>
		/// Opens the type legend as a modal dialog, passing this form to it.
		/// </summary>
		private void btWyswietlZestawDanych_Click(object sender, EventArgs e)
		{
			formLegendaTypow legenda = new formLegendaTypow(this);
			legenda.ShowDialog();
		}


	}
}
