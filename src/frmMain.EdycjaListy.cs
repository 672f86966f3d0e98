/*
 * Handles editing and saving of the meter list shown in gvLista, and a few helpers on the same
 * form: a text box whose contents unlock extra controls and modes, closing the form with save
 * prompts, and packing the time or a serial number into BCD bytes. The list state is shared by
 * several handlers: plikAktualnejListy is the list file path (empty means the list was never
 * saved), skasowaneRekordy holds deleted lines, and bylaZmiana marks unsaved edits. The file is
 * written as a blank line, a header of column titles, one semicolon-separated line per row, then
 * the deleted records. Deleting rows writes this file first and then reads it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;

namespace PCComm
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Runs on every text change. Each block checks on its own whether its code appears
		/// anywhere in the text (IndexOf &gt; -1), so one text can unlock several levels at once.
		/// Removing a code hides its controls again on the next keystroke. The super-admin block
		/// runs after the admin block and sets TrybSuperAdministrator again.
		/// AktualizujDaneProgramowania at the end refreshes the view with the new mode.
		/// </summary>
		private void tbOdblokowanieDev_TextChanged(object sender, EventArgs e)
		{
			if (tbOdblokowanieDev.Text.IndexOf("9888") > -1)
			{
				btRecalculateTU.Visible = true;
				labTUnlock.Visible = true;
			}
			else
			{
				btRecalculateTU.Visible = false;
				labTUnlock.Visible = false;
			}

			if (tbOdblokowanieDev.Text.IndexOf("ogofwp") > -1)
			{
				// Setting Text here raises TextChanged again, and that inner call runs with empty
				// text and hides everything. The outer call then goes on with the now empty text,
				// so every check after comm.wywolajZmianeFirmwareOGO finds no code.
				tbOdblokowanieDev.Text = "";
				comm.wywolajZmianeFirmwareOGO();
			}

			if (tbOdblokowanieDev.Text.IndexOf(hasloAdmin) > -1 || tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin) > -1)
			{
				// The coefficient tab is appended only when it is not already the last tab, so
				// repeated keystrokes do not add it twice.
				if(tabProgram.TabPages[tabProgram.TabPages.Count-1]!=tabProgramowanieWspolczynnikow)
					tabProgram.TabPages.Add(tabProgramowanieWspolczynnikow);
				comm.TrybAdministrator = true;
				chAutozapisWlacz.Checked = true;   // admin zawsze wlacza opcje autozapisu (nie zapisuje na dysk)
				btOdczytIR.Text = ed("langBtOdczytIR") + " ex.";
				btOdczytIR.ForeColor = Color.Red;
				btLoad.Visible = true;
				pokazUkryteFunkcje(true);
				if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin) > -1)
					comm.TrybSuperAdministrator = true;
				panelNaciskacz.Visible = true;
				// The open-alarm and remote-sensor checkboxes can be shown only when firmware 26
				// or 29 is selected, and the remote sensor box only with the super-admin code.
				if (rbFW26.Checked || rbFW29.Checked)
				{
					if (tbOdblokowanieDev.Text.IndexOf(hasloAdmin) > -1)
						chDisableOpenAlarm.Visible = true;
					if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin) > -1)
					{
						chDisableOpenAlarm.Visible = true;
						chZdalnyCzujnik.Visible = true;
					}
				}
			}
			else
			{
				// This branch is reached only when neither code is present. The super-admin block
				// below therefore cannot turn TrybSuperAdministrator back on in the same call.
				comm.TrybAdministrator = false;
				comm.TrybSuperAdministrator = false;
				btOdczytIR.Text = ed("langBtOdczytIR");
				btOdczytIR.ForeColor = Color.Black;
				btLoad.Visible = false;
				pokazUkryteFunkcje(false);
				panelNaciskacz.Visible = false;
			}

			if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin) > -1)
			{
				if(rbFW26.Checked)
					chPakietyKompatybilne.Visible = true;
				grDeszyfrujAES.Visible = true;
				comm.TrybSuperAdministrator = true;      // tryb super admina
				chAutozapisWlacz.Checked = true;   // admin zawsze wlacza opcje autozapisu (nie zapisuje na dysk)
				// A super-admin may set both intervals down to 5, while other users are held at 30
				// or more.
				nudRKPodstep.Minimum = 5;
				nudRKRodstep.Minimum = 5;
				labSuperUser.Visible = true;
				LogOdczytow.Enabled = true;
				groupLog.Visible = true;
				grNowyNumerSeryjny.Visible = true;

				btProgramujZOknaIR.Visible = true;
				btAutoProgramowanie.Visible = true;
				if (rbFW29.Checked)
				{
					panDeaktywacja2Czujnikowej.Visible = true;
					panATKATOdelta.Visible = true;
				}
			}
			else
			{
				grDeszyfrujAES.Visible = false;
				labSuperUser.Visible = false;
				// Without super-admin, values below 30 are raised before the minimum goes back to
				// 30. For example, a value of 5 becomes 30.
				if (nudRKPodstep.Value < 30) nudRKPodstep.Value = 30;
				if (nudRKRodstep.Value < 30) nudRKRodstep.Value = 30;
				nudRKPodstep.Minimum = 30;
				nudRKRodstep.Minimum = 30;
				groupLog.Visible = false;
				grNowyNumerSeryjny.Visible = false;
				btProgramujZOknaIR.Visible = false;
				btAutoProgramowanie.Visible = false;
			}

			if (tbOdblokowanieDev.Text.IndexOf(hasloProgi) > -1)
			{
				grProgStartu.Visible = true;
				labProgiUnlocked.Visible = true;
			}
			else
			{
				grProgStartu.Visible = false;
				labProgiUnlocked.Visible = false;
			}

			if (tbOdblokowanieDev.Text.IndexOf("showbuf") > -1)
			{
				// The flag stops another buffer window from opening on each later keystroke while
				// the code stays in the text.
				if (!oknoBuforaWyswietlone)
				{
					formPodgladBuforow OB = new formPodgladBuforow(this);
					OB.Show();
					oknoBuforaWyswietlone = true;
				}
			}

			if (tbOdblokowanieDev.Text.IndexOf("MarekZ") > -1)
			{
				// Unlike the other groups, this one is shown but never hidden again by this
				// handler.
				groupBoxOMSKeyGen.Visible = true;
			}

			AktualizujDaneProgramowania();
		}

		/// <summary>
		/// Linear scan that does not stop at the first match. It returns false for an empty array.
		/// </summary>
		private bool jestWZbiorze(int[] lista, int rekord)
		{
			bool wynik = false;
			for (int a = 0; a < lista.Length; a++)
			{
				if (lista[a] == rekord) wynik = true;
			}
			return wynik;
		}


		/// <summary>
		/// Deletes by marking the selected rows with "#" in the list file, then rebuilding the grid
		/// from that file. Marked lines go back into skasowaneRekordy instead of the grid, so they
		/// can be recovered later.
		/// </summary>
		private void btUsunWodomierz_Click(object sender, EventArgs e)
		{
			if (gvLista.Rows.Count > 0)
			{
				// A file path is required because the deletion works only through rewriting and
				// re-reading the file.
				if (plikAktualnejListy.Length > 0)
				{
					if (chNiePytaj.Checked || (MessageBox.Show(ed("langCzyNapewnoUsunac"), ed("langUwaga"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
					{
						//przepisujemy wszystko do starego pliku
						int liczbaZaznaczonych = gvLista.SelectedRows.Count;
						int[] zaznaczone = new int[liczbaZaznaczonych];
						// Tracks the lowest selected row index so the cursor can be put back near
						// the removed rows. For example, selecting rows 3 and 5 gives 3.
						int najmniejszy = 999999999;
						for (int a = 0; a < liczbaZaznaczonych; a++)
						{
							zaznaczone[a] = gvLista.SelectedRows[a].Index;
							if (gvLista.SelectedRows[a].Index < najmniejszy) najmniejszy = gvLista.SelectedRows[a].Index;
						}

						StringBuilder dane = new StringBuilder("");
						dane.Append(Environment.NewLine);
						foreach (DataGridViewColumn k in gvLista.Columns)
						{
							dane.Append(k.HeaderText + "   ");
						}
						// Drops the three spaces left after the last header title.
						dane.Remove(dane.Length - 3, 3);
						dane.Append(Environment.NewLine);

						foreach (DataGridViewRow dgwr in gvLista.Rows)
						{
							foreach (DataGridViewCell cell in dgwr.Cells)         // mamy dostęp do poszczególnych komórek
							{
								// The mark goes only before column 0 of each selected row, and the
								// reload tests just the first character of the line.
								if (jestWZbiorze(zaznaczone, cell.RowIndex) && cell.ColumnIndex == 0) dane.Append("#");
								if (cell.Value != null)
								{
									dane.Append(cell.Value.ToString());
									// A separator follows every cell except the last column, and
									// empty cells still get one. This keeps the field positions
									// fixed for the Split on reload.
									if (cell.ColumnIndex < gvLista.ColumnCount - 1) dane.Append(";");
								}
								else
								{
									if (cell.ColumnIndex < gvLista.ColumnCount - 1) dane.Append(";");
								}
							}
							dane.Append(Environment.NewLine);
						}
						// Deleted records from earlier deletions are written after the rows so
						// they stay in the file.
						dane.Append(skasowaneRekordy + Environment.NewLine);
						using (TextWriter tw = new StreamWriter(plikAktualnejListy))
							tw.Write(dane);

						// The file now matches the grid, so nothing is left unsaved.
						bylaZmiana = false;

						//usuwamy zaznaczone wiersze
						skasowaneRekordy = "";
						gvLista.Rows.Clear();

						//////////////////////////////////////wczytywanie ponowne danych z pliku
						string[] daneWej;
						try
						{
							using (StreamReader reader = new StreamReader(plikAktualnejListy))
							{
								// Skips the blank line and the header line written above.
								reader.ReadLine();
								reader.ReadLine();

								String linia;
								while ((linia = reader.ReadLine()) != null)
								{
									if (linia == null) break;
									if (linia == "") continue;
									daneWej = linia.Split(";".ToCharArray());
									//wpisznie rekordu do tabeli
									if (daneWej[0].Length > 0 && daneWej[0].Substring(0, 1) == "#")
									{
										// This collects both the rows just marked and the older
										// deleted lines stored at the end of the file.
										skasowaneRekordy += linia + Environment.NewLine;
									}
									else
										gvLista.Rows.Add(new object[] { daneWej[0], daneWej[1], daneWej[2], daneWej[3], daneWej[4], daneWej[5], daneWej[6], daneWej[7] });
								}
							}
						}
						catch (Exception ex)
						{
							// On failure the grid keeps whatever rows were added before the
							// exception.
							MessageBox.Show(ed("langOperacjaNieudana"), ex.ToString());
						}

						//ustawienie nowoc zaznaczenia
						if (gvLista.Rows.Count == 0)
						{
							//nie robimy nic, lista jest pusta
						}
						else
						{
							// Steps back one row when the lowest deleted index is now past the
							// end. For example, with 5 rows, deleting index 4 leaves rows 0–3, and
							// 4 becomes 3.
							if (najmniejszy > gvLista.Rows.Count - 1) najmniejszy--;
							gvLista.CurrentCell = gvLista[colZarzadzanieNrWodomierza, najmniejszy];
						}


						SprawdzPowtarzalnoscRekordow(false);
					}
				}
				else
				{
					MessageBox.Show(ed("langNieWolnoUsuwacBezZapisu"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		private void label7_DoubleClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Writes the same format as the deletion, without "#" marks. When the list has no file
		/// yet, it shows a message and hands over to btZapiszListe_Click.
		/// </summary>
		public void btZapisz_Click(object sender, EventArgs e)
		{
			if (plikAktualnejListy.Length != 0)
			{
				StringBuilder dane = new StringBuilder("");
				dane.Append(Environment.NewLine);
				foreach (DataGridViewColumn k in gvLista.Columns)
				{
					dane.Append(k.HeaderText + "   ");
				}
				dane.Remove(dane.Length - 3, 3);
				dane.Append(Environment.NewLine);

				foreach (DataGridViewRow dgwr in gvLista.Rows)
				{
					foreach (DataGridViewCell cell in dgwr.Cells)         // mamy dostęp do poszczególnych komórek
					{
						if (cell.Value != null)
						{
							dane.Append(cell.Value.ToString());
							if (cell.ColumnIndex < gvLista.ColumnCount - 1) dane.Append(";");
						}
						else
						{
							if (cell.ColumnIndex < gvLista.ColumnCount - 1) dane.Append(";");
						}
					}
					dane.Append(Environment.NewLine);
				}
				dane.Append(skasowaneRekordy + Environment.NewLine);
				using (TextWriter tw = new StreamWriter(plikAktualnejListy))
					tw.Write(dane);
				bylaZmiana = false;
				// The confirmation label is hidden again by timerZapisKomunikat_Tick, which also
				// stops the timer.
				labZapisano.Visible = true;
				timerZapisKomunikat.Enabled = true;
			}
			else
			{
				MessageBox.Show(ed("langListaNieBylaJeszczeZapisana"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				btZapiszListe_Click(sender, e);
			}
		}

		private void timerZapisKomunikat_Tick(object sender, EventArgs e)
		{
			labZapisano.Visible = false;
			timerZapisKomunikat.Enabled = false;
		}

		private void btOdzyskSkasowanych_Click(object sender, EventArgs e)
		{
			// The recovery dialog opens only when there are deleted records to offer.
			if (skasowaneRekordy.Length > 0)
			{
				formOdzyskajDane Odzysk = new formOdzyskajDane(this);
				Odzysk.ShowDialog();
				Odzysk.Dispose();
				SprawdzPowtarzalnoscRekordow(true);
			}
			else
			{
				MessageBox.Show(ed("langNieMaUsunietych"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void btNowaLista_Click(object sender, EventArgs e)
		{
			// Starting a new list saves the current one first, then clears the grid, both file
			// paths and the deleted records. An unsaved list with rows is refused with a message
			// instead.
			if (plikAktualnejListy.Length > 0)
			{
				if (MessageBox.Show(ed("langNowaLista"), ed("langUwaga"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					btZapisz_Click(sender, e);
					gvLista.Rows.Clear();
					plikAktualnejListy = "";
					PlikOdczytow = "";
					tbPlik.Text = "";
					skasowaneRekordy = "";
				}
			}
			else
			{
				if (gvLista.Rows.Count > 0)
					MessageBox.Show(ed("langNalezyZapisacObecna"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// When either flag is set, the form closes without any prompts.
			// skonczono_sprawdzenie_updatu is set when the update check starts below, so a later
			// close passes through here.
			if (natychmiastoweWyjscieZProgramu || skonczono_sprawdzenie_updatu)
			{   // to na wypadek pasununku numeru seryjnego - uscisla licencja
				if (natychmiastoweWyjscieZProgramu)
					MessageBox.Show("LICENCE EXPIRED, PROGRAM TERMINATED.");
			}
			else
			{
				bool zamykac = true;
				if (gvLista.Rows.Count == 0)
				{
					//nie robimy nic, lista jest pusta
				}
				else
				if (plikAktualnejListy.Length > 0)
				{
					// Yes saves and closes, No closes without saving, and Cancel keeps the form
					// open.
					DialogResult result = MessageBox.Show(ed("langZapisacZmiany"), ed("langUwaga"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (result == DialogResult.Yes)
						btZapisz_Click(sender, e);
					if (result == DialogResult.Cancel)
					{
						e.Cancel = true;
						zamykac = false;
					}
				}
				else
				{
					// For a list never saved, Yes closes and discards it, and No keeps the form
					// open.
					if (MessageBox.Show(ed("langAktualnaListaNiezapisana"), ed("langUwaga"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
					}
					else
					{
						zamykac = false;
						e.Cancel = true;
					}
				}
				if (!e.Cancel)
				{

					comm.ClosePort();
					comm.ClosePortIR();

					// The buffer timer is stopped before the final buffer dump.
					timerZrzutBufora.Enabled = false;
					ZapiszBuforRAW(plikBufora);
					// The reading log is written only when logging is checked and at least one of
					// the four reading lists has entries.
					if (chLogowanieBufora.Checked && (comm.listaOdczytowRKR1.Count > 0 || comm.listaOdczytowRKR2.Count > 0 || comm.listaOdczytowRKR3.Count > 0 || comm.listaOdczytow.Count > 0))
						ZapiszLogOdczytow();

					// An update check runs only when it is enabled and an update string exists for
					// the current language.
					if (chSprawdzajUpdaty.Checked && ((comm.wybranyJezyk == JezykKomunikacji.polski && update_patch_pl.Length > 0) || (comm.wybranyJezyk != JezykKomunikacji.polski && update_patch_en.Length > 0)))
					{
						if (!skonczono_sprawdzenie_updatu)
						{
							if (CheckForInternetConnection())
							{
								//jest połączenie z internetem
								e.Cancel = true;
								skonczono_sprawdzenie_updatu = true;
								sprawdz_nowsza_wersje();
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// Returns true if a stream to the address chosen by the current language can be opened,
		/// and false on any exception. It blocks the calling thread while connecting.
		/// </summary>
		public bool CheckForInternetConnection()
		{
			try
			{
				using (WebClient client = new WebClient())
				{
					using (var stream = client.OpenRead(comm.wybranyJezyk == JezykKomunikacji.polski ? "http://vendor-pl.example" : "http://vendor.example"))
					{
						return true;
					}
				}
			}
			catch
			{
				return false;
			}
		}

		private void btNieskojarzonyDoListy_Click(object sender, EventArgs e)
		{
			if (gvSpozaListy.Rows.Count > 0)
			{
				int gdzie = gvSpozaListy.CurrentRow.Index;
				// The number from the first cell of the current row is passed to the dialog
				// through daneDoPrzekazania with the "2|" prefix. After the dialog closes, the
				// list is reloaded and the unmatched grid is cleared.
				daneDoPrzekazania.Add("2|" + gvSpozaListy[0, gdzie].Value.ToString());
				formDodajWodomierz Dodaj = new formDodajWodomierz(this);
				Dodaj.ShowDialog();
				Dodaj.Dispose();
				btWczytaj_Click(sender, e);
				btCzyscSpozaListy_Click(sender, e);
			}
			// Runs even when the unmatched grid is empty.
			PrzypiszOdczytyZBufora();
		}

		private void btTestZakres_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Packs each two-digit field as BCD, with the tens digit in the high nibble and the units
		/// digit in the low nibble. For example, day 25 becomes 0x25 and day 7 becomes 0x07. The
		/// layout is [0] day, [1] DayOfWeek (Sunday is 0), [2] month, [3] last two digits of the
		/// year, [4] hour, [5] minute, [6] second.
		/// </summary>
		private byte[] dataczasNaBCD()
		{
			DateTime aktualnyCzas = DateTime.Now;
			byte[] zmienna = new byte[7];
			string tymczasowa;
			byte dzien = 0, miesiac = 0, rok = 0, godzina = 0, minuta = 0, sekunda = 0;
			tymczasowa = aktualnyCzas.Day.ToString();
			if (tymczasowa.Length == 1)
			{
				dzien = Convert.ToByte(tymczasowa);
			}
			else
			{
				// Subtracting 48 turns an ASCII digit character into its value, since '0' is 48.
				dzien = Convert.ToByte(tymczasowa[1] - 48);
				dzien += (byte)(Convert.ToByte(tymczasowa[0] - 48) * 16);
			}
			zmienna[0] = dzien;
			zmienna[1] = (byte)((int)aktualnyCzas.DayOfWeek);
			//czytamy miesiąc
			tymczasowa = aktualnyCzas.Month.ToString();
			if (tymczasowa.Length == 1)
			{
				miesiac = Convert.ToByte(tymczasowa);
			}
			else
			{
				miesiac = Convert.ToByte(tymczasowa[1] - 48);
				miesiac += (byte)(Convert.ToByte(tymczasowa[0] - 48) * 16);
			}
			zmienna[2] = miesiac;
			//czytamy rok
			tymczasowa = aktualnyCzas.Year.ToString();
			// Takes only the last two year digits. For example, a year ending in 47 gives 0x47.
			rok = Convert.ToByte(tymczasowa[3] - 48);
			rok += (byte)(Convert.ToByte(tymczasowa[2] - 48) * 16);
			zmienna[3] = rok;
			//czytamy godzinę
			tymczasowa = aktualnyCzas.Hour.ToString();
			if (tymczasowa.Length == 1)
			{
				godzina = Convert.ToByte(tymczasowa);
			}
			else
			{
				godzina = Convert.ToByte(tymczasowa[1] - 48);
				godzina += (byte)(Convert.ToByte(tymczasowa[0] - 48) * 16);
			}
			zmienna[4] = godzina;
			//czytamy minuty
			tymczasowa = aktualnyCzas.Minute.ToString();
			if (tymczasowa.Length == 1)
			{
				minuta = Convert.ToByte(tymczasowa);
			}
			else
			{
				minuta = Convert.ToByte(tymczasowa[1] - 48);
				minuta += (byte)(Convert.ToByte(tymczasowa[0] - 48) * 16);
			}
			zmienna[5] = minuta;
			//czytamy sekundy
			tymczasowa = aktualnyCzas.Second.ToString();
			if (tymczasowa.Length == 1)
			{
				sekunda = Convert.ToByte(tymczasowa);
			}
			else
			{
				sekunda = Convert.ToByte(tymczasowa[1] - 48);
				sekunda += (byte)(Convert.ToByte(tymczasowa[0] - 48) * 16);
			}
			zmienna[6] = sekunda;

			return zmienna;
		}

		private byte[] wskazanieNaBCD()
		{
			DateTime aktualnyCzas = DateTime.Now;
			byte[] zmienna = new byte[4];
			string tymczasowa;
			// The string is fixed, so the result is always "00000001" packed as {0x01, 0x00, 0x00,
			// 0x00}.
			tymczasowa = "1";  //zaczynamy od jedynki

			int dlugosc = tymczasowa.Length;
			for (int i = 0; i < (8 - dlugosc); i++) tymczasowa = "0" + tymczasowa;

			byte miljon = 0, setki = 0, dziesiatki = 0, jeden = 0;
			miljon = Convert.ToByte(tymczasowa[1] - 48);
			miljon += (byte)(Convert.ToByte(tymczasowa[0] - 48) * 16);


			setki = Convert.ToByte(tymczasowa[3] - 48);
			setki += (byte)(Convert.ToByte(tymczasowa[2] - 48) * 16);


			dziesiatki = Convert.ToByte(tymczasowa[5] - 48);
			dziesiatki += (byte)(Convert.ToByte(tymczasowa[4] - 48) * 16);


			jeden = Convert.ToByte(tymczasowa[7] - 48);
			jeden += (byte)(Convert.ToByte(tymczasowa[6] - 48) * 16);


			// The lowest digit pair goes first and the highest last.
			zmienna[0] = jeden;
			zmienna[1] = dziesiatki;
			zmienna[2] = setki;
			zmienna[3] = miljon;


			return zmienna;
		}


		private byte[] numerNaBCD()
		{
			byte[] zmienna = new byte[4];
			string tymczasowa;

			// Left-pads the serial number to eight digits and packs pairs with the lowest pair
			// first. For example, "1234567" becomes "01234567" and then {0x67, 0x45, 0x23, 0x01}.
			// Only the first eight characters are used, and every one of them must be a digit for
			// Convert.ToByte to succeed.
			tymczasowa = mtbNumerSeryjny.Text;
			int dlugosc = tymczasowa.Length;
			for (int i = 0; i < (8 - dlugosc); i++) tymczasowa = "0" + tymczasowa;

			byte miljon = 0, setki = 0, dziesiatki = 0, jeden = 0;
			miljon = Convert.ToByte(tymczasowa[1] - 48);
			miljon += (byte)(Convert.ToByte(tymczasowa[0] - 48) * 16);


			setki = Convert.ToByte(tymczasowa[3] - 48);
			setki += (byte)(Convert.ToByte(tymczasowa[2] - 48) * 16);


			dziesiatki = Convert.ToByte(tymczasowa[5] - 48);
			dziesiatki += (byte)(Convert.ToByte(tymczasowa[4] - 48) * 16);


			jeden = Convert.ToByte(tymczasowa[7] - 48);
			jeden += (byte)(Convert.ToByte(tymczasowa[6] - 48) * 16);


			zmienna[0] = jeden;
			zmienna[1] = dziesiatki;
			zmienna[2] = setki;
			zmienna[3] = miljon;


			return zmienna;
		}
		private void btWskazanieNaBCD_Click(object sender, EventArgs e)
		{

		}

		private void btTestWskazanie_Click(object sender, EventArgs e)
		{

		}

		private void btNumerSeryjny_Click(object sender, EventArgs e)
		{

		}

		private void btGetPrompt_Click(object sender, EventArgs e)
		{
			// Sends a single 0x00 byte through comm.
			byte[] zmienna = { 0x00 };
			comm.WriteData(zmienna, 1);
		}


		private void dodajWodomierzToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btDodajWodomierz_Click(sender, e);
		}

		private void edytujWodomierzToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btEdytuj_Click(sender, e);
		}

		private void usuńWodomierzToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btUsunWodomierz_Click(sender, e);
		}

		private void gvLista_MouseDown(object sender, MouseEventArgs e)
		{
			// A right click on an unselected cell selects only that row and moves the current cell
			// there, so the context menu acts on it.
			if (e.Button == MouseButtons.Right)
			{
				DataGridView.HitTestInfo hit = gvLista.HitTest(e.X, e.Y);
				if (hit.Type == DataGridViewHitTestType.Cell)
				{
					// If you right click on an already selected row so that you can still use the row context menu
					if (!gvLista.Rows[hit.RowIndex].Selected)
					{
						gvLista.ClearSelection();
						gvLista.Rows[hit.RowIndex].Selected = true;
						gvLista.CurrentCell = gvLista[colZarzadzanieNrWodomierza, hit.RowIndex];
					}
				}
			}

		}

		private void btDopiszDoListy_Click(object sender, EventArgs e)
		{
			if (mtbNumerSeryjny.Text != "")
			{
				// Opens the add dialog pre-filled with "2|" plus the entered serial number, and
				// only when the field is not empty.
				daneDoPrzekazania.Add("2|" + mtbNumerSeryjny.Text);
				formDodajWodomierz Dodaj = new formDodajWodomierz(this);
				Dodaj.ShowDialog();
				Dodaj.Dispose();
			}
		}

		private void gvLista_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (gvLista.Rows.Count > 0)
			{
				// Queues "3" instead of a "2|number" entry, and then rechecks the list after the
				// dialog closes.
				daneDoPrzekazania.Add("3");
				formDodajWodomierz Dodaj = new formDodajWodomierz(this);
				Dodaj.ShowDialog();
				Dodaj.Dispose();
				SprawdzPowtarzalnoscRekordow(false);
			}
		}

		private void czasAktualny_Tick(object sender, EventArgs e)
		{
			mtbDataGodzina.Text = DateTime.Now.ToString();
			// Each tick also copies panelDetails visibility into detaleNowychPodzielnikow.
			detaleNowychPodzielnikow = panelDetails.Visible;
		}

		private void timerProgramowanie_Tick(object sender, EventArgs e)
		{
			// The timer disables itself, so each time it is enabled adds exactly one to
			// udanychProgramowan.
			udanychProgramowan++;
			timerProgramowanie.Enabled = false;
		}

		private void btTestHistoriaNaString_Click(object sender, EventArgs e)
		{
			byte[] zmienna = { 0x69, 0x00, 0x00 };
		}

		private void gvSpozaListy_DoubleClick(object sender, EventArgs e)
		{
			btNieskojarzonyDoListy_Click(sender, e);
		}


		private void btZapiszUstawienia_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Counts the checked month boxes, giving a value from 0 to 12.
		/// </summary>
		private int LiczbaZaznaczonychMiesiecy()
		{
			int miesiace = 0;
			if (chRKPStyczen.Checked) miesiace++;
			if (chRKPLuty.Checked) miesiace++;
			if (chRKPMarzec.Checked) miesiace++;
			if (chRKPKwiecien.Checked) miesiace++;
			if (chRKPMaj.Checked) miesiace++;
			if (chRKPCzerwiec.Checked) miesiace++;
			if (chRKPLipiec.Checked) miesiace++;
			if (chRKPSierpien.Checked) miesiace++;
			if (chRKPWrzesien.Checked) miesiace++;
			if (chRKPPazdziernik.Checked) miesiace++;
			if (chRKPListopad.Checked) miesiace++;
			if (chRKPGrudzien.Checked) miesiace++;
			return miesiace;
		}
	}
}
