/*
 * Matches meter reading strings gathered by the comm object to rows of the readings table
 * odczytyTab, loads that table from the management grid gvLista, and saves readings, out-of-list
 * readings and the raw buffer to files. A reading is tied to a row when the first eight characters
 * of the reading equal the first eight characters of the row's radio number; readings with no
 * matching row can go into the gvSpozaListy grid instead. btWczytaj_Click rebuilds odczytyTab
 * first and only then calls PrzypiszOdczytyZBufora, because the matching scans the table's current
 * rows. Bulk operations set chPauzaPrzypisan while they run and put its previous value back
 * afterwards.
 */
namespace PCComm
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.IO;
	using System.Windows.Forms;

	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Takes the four direct lists in turn and passes each matched reading to
		/// przypiszPojedynczyOdczytDoListy with the list's number, 0 for listaBezposrednia and 1 to
		/// 3 for RKR1 to RKR3. A list is cleared only when its loop ends without an exception. If
		/// the empty catch fires, the rest of that list is skipped and its entries stay in place. A
		/// reading shorter than 8 characters makes Substring throw and ends that list this way.
		/// </summary>
		private void PrzypiszOdczytyZListyBezposredniej()
		{
            // Set to true as soon as any list holds an entry, even if no entry matches a row.
            bool odebranoOdczyty = false;
			try
			{
				foreach (string odczytLicznikGE7Broadcasth1 in comm.listaBezposrednia)
				{
					odebranoOdczyty=true;
					bool rejestrowano=false;
					// The first table row whose radio number prefix matches wins, because of the
					// break. Example: reading "12345678…" and a row radio number "12345678A" both
					// give "12345678" and match. A row with a radio number under 8 characters
					// compares as "", so it can never match an 8-character prefix.
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR1=odczytLicznikGE7Broadcasth1.Substring(0,8);
						string znalezionyOdczytUseRadioNR1="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR1=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR1==znalezionyOdczytUseRadioNR1)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7Broadcasth1,j,0);
							rejestrowano=true;
							break;
						}
					}
					// Only readings that matched no row are candidates, and only while
					// chRejestrujSpozaListy is checked. The scan compares the prefix with column 0
					// of every grid row, so a radio number already listed is not added a second
					// time.
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7Broadcasth1.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						// New grid row: chars 0–7 of the reading, an empty second column, 19
						// characters starting at index 8, and the tail from offset to the end of
						// the string. Example: a 40-character reading with offset 30 gives a
						// 10-character tail. The reading must be at least 27 characters long and
						// at least offset long, or Substring throws.
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7Broadcasth1.Substring(0,8),"",
								odczytLicznikGE7Broadcasth1.Substring(8,19),
								odczytLicznikGE7Broadcasth1.Substring(offset,odczytLicznikGE7Broadcasth1.Length-offset)
								);
					}
				}
				// Reached only after every entry was handled. Clearing here keeps the same
				// readings from being assigned twice on a later call.
				comm.listaBezposrednia.Clear();
			}
			catch
			{}
			// Same steps for listaBezposredniaRKR1, with list number 1.
			try
			{
				foreach (string odczytLicznikGE7Broadcasth1 in comm.listaBezposredniaRKR1)
				{
					odebranoOdczyty=true;
					bool rejestrowano=false;
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR1=odczytLicznikGE7Broadcasth1.Substring(0,8);
						string znalezionyOdczytUseRadioNR1="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR1=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR1==znalezionyOdczytUseRadioNR1)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7Broadcasth1,j,1);
							rejestrowano=true;
							break;
						}
					}
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7Broadcasth1.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7Broadcasth1.Substring(0,8),"",
								odczytLicznikGE7Broadcasth1.Substring(8,19),
								odczytLicznikGE7Broadcasth1.Substring(offset,odczytLicznikGE7Broadcasth1.Length-offset)
								);
					}
				}
				comm.listaBezposredniaRKR1.Clear();
			}
			catch
			{}
			// Same steps for listaBezposredniaRKR2, with list number 2.
			try
			{
				foreach (string odczytLicznikGE7Broadcasth1 in comm.listaBezposredniaRKR2)
				{
					odebranoOdczyty=true;
					bool rejestrowano=false;
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR1=odczytLicznikGE7Broadcasth1.Substring(0,8);
						string znalezionyOdczytUseRadioNR1="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR1=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR1==znalezionyOdczytUseRadioNR1)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7Broadcasth1,j,2);
							rejestrowano=true;
							break;
						}
					}
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7Broadcasth1.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7Broadcasth1.Substring(0,8),"",
								odczytLicznikGE7Broadcasth1.Substring(8,19),
								odczytLicznikGE7Broadcasth1.Substring(offset,odczytLicznikGE7Broadcasth1.Length-offset)
								);
					}
				}
				comm.listaBezposredniaRKR2.Clear();
			}
			catch
			{}
			// Same steps for listaBezposredniaRKR3, with list number 3.
			try
			{
				foreach (string odczytLicznikGE7Broadcasth1 in comm.listaBezposredniaRKR3)
				{
					odebranoOdczyty=true;
					bool rejestrowano=false;
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR1=odczytLicznikGE7Broadcasth1.Substring(0,8);
						string znalezionyOdczytUseRadioNR1="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR1=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR1==znalezionyOdczytUseRadioNR1)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7Broadcasth1,j,3);
							rejestrowano=true;
							break;
						}
					}
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7Broadcasth1.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7Broadcasth1.Substring(0,8),"",
								odczytLicznikGE7Broadcasth1.Substring(8,19),
								odczytLicznikGE7Broadcasth1.Substring(offset,odczytLicznikGE7Broadcasth1.Length-offset)
								);
					}
				}
				comm.listaBezposredniaRKR3.Clear();
			}
			catch
			{}
			if(odebranoOdczyty)
			{
				// The XOR is true only when comm.czekboks and rbOdczyt disagree. The radio button
				// is therefore written only when the two differ, and the branch sets it to
				// comm.czekboks.
				if (comm.czekboks ^ rbOdczyt.Checked)
				{
					if (comm.czekboks) 
						rbOdczyt.Checked = true;
					else
						rbOdczyt.Checked = false;	
				}
			}
		}

		/// <summary>
		/// Runs the same matching over the four buffered lists listaOdczytow and RKR1 to RKR3, with
		/// the same list numbers 0 to 3, and moves a progress bar. Unlike the direct lists, these
		/// lists are not cleared. A later table reload can therefore assign them again.
		/// comm.blokadaStosu stays true for the whole pass. Each empty catch ends only its own
		/// list, so the panel is still hidden and the flags reset at the end.
		/// </summary>
		private void PrzypiszOdczytyZBufora()
		{
			panelProgresPrzypisania.Visible=true;
			comm.blokadaStosu=true;
			progressBarPrzypisania.Step=1;
			progressBarPrzypisania.Value=0;
			// One step per buffered reading. Example: counts 10, 5, 0 and 3 give Maximum 18. If a
			// list is cut short by an exception, the bar stops below the maximum.
			progressBarPrzypisania.Maximum=comm.listaOdczytow.Count+comm.listaOdczytowRKR1.Count+comm.listaOdczytowRKR2.Count+comm.listaOdczytowRKR3.Count;
			try
			{
				foreach (string odczytLicznikGE7 in comm.listaOdczytow)
				{
					progressBarPrzypisania.PerformStep();
					bool rejestrowano=false;
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
						string znalezionyOdczytUseRadioNR="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR==znalezionyOdczytUseRadioNR)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7,j,0);
							rejestrowano=true;
							break;
						}
					}
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7.Substring(0,8),"",
								odczytLicznikGE7.Substring(8,19),
								odczytLicznikGE7.Substring(offset,odczytLicznikGE7.Length-offset)
								);
					}
				}
			}
			catch{}
			try
			{
				foreach (string odczytLicznikGE7 in comm.listaOdczytowRKR1)
				{
					progressBarPrzypisania.PerformStep();
					bool rejestrowano=false;
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
						string znalezionyOdczytUseRadioNR="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR==znalezionyOdczytUseRadioNR)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7,j,1);
							rejestrowano=true;
							break;
						}
					}
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7.Substring(0,8),"",
								odczytLicznikGE7.Substring(8,19),
								odczytLicznikGE7.Substring(offset,odczytLicznikGE7.Length-offset)
								);
					}
				}
			}
			catch{}
			try
			{
				foreach (string odczytLicznikGE7 in comm.listaOdczytowRKR2)
				{
					progressBarPrzypisania.PerformStep();
					bool rejestrowano=false;
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
						string znalezionyOdczytUseRadioNR="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR==znalezionyOdczytUseRadioNR)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7,j,2);
							rejestrowano=true;
							break;
						}
					}
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7.Substring(0,8),"",
								odczytLicznikGE7.Substring(8,19),
								odczytLicznikGE7.Substring(offset,odczytLicznikGE7.Length-offset)
								);
					}
				}
			}
			catch{}
			try
			{
				foreach (string odczytLicznikGE7 in comm.listaOdczytowRKR3)
				{
					progressBarPrzypisania.PerformStep();
					bool rejestrowano=false;
					for(int j=0;j<odczytyTab.Rows.Count;j++)
					{
						string znalezionyOdczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
						string znalezionyOdczytUseRadioNR="";
						if (odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Length>=8)
							znalezionyOdczytUseRadioNR=odczytyTab.Rows[j][colOdczytyRadioNR].ToString().Substring(0,8);						
						if(znalezionyOdczytLicznikGE7RadioNR==znalezionyOdczytUseRadioNR)
						{
							przypiszPojedynczyOdczytDoListy(odczytLicznikGE7,j,3);
							rejestrowano=true;
							break;
						}
					}
					if(!rejestrowano&&chRejestrujSpozaListy.Checked)
					{
						bool znaleziony=false;
						for(int i=0;i<gvSpozaListy.Rows.Count;i++)
						{
							string odczytLicznikGE7RadioNR=odczytLicznikGE7.Substring(0,8);
							string kolejny=gvSpozaListy[0,i].Value.ToString();
							if(odczytLicznikGE7RadioNR.CompareTo(kolejny)==0)
								znaleziony=true;
						}
						if(!znaleziony)
							gvSpozaListy.Rows.Add
								(
								odczytLicznikGE7.Substring(0,8),"",
								odczytLicznikGE7.Substring(8,19),
								odczytLicznikGE7.Substring(offset,odczytLicznikGE7.Length-offset)
								);
					}
				}
			}
			catch{}
			// Undoes the set-up at the top of the method: hides the panel, releases blokadaStosu
			// and unchecks chBlokada.
			panelProgresPrzypisania.Visible=false;
			comm.blokadaStosu=false;
			chBlokada.Checked=false;
		}

		/// <summary>
		/// Rebuilds odczytyTab from gvLista and then re-applies the buffered readings to the new
		/// rows. Assignment stays paused while the table is rebuilt, and the out-of-list grid is
		/// cleared so the buffered readings can fill it again.
		/// </summary>
		private void btWczytaj_Click(object sender, System.EventArgs e)
		{
			bool poprzedniaPauza=chPauzaPrzypisan.Checked;
			chPauzaPrzypisan.Checked=true;
			OdlaczDane();
			btCzyscSpozaListy_Click(sender,e);
			odczytyTab.Rows.Clear();
            // The street filter is switched off before the table is refilled.
            chFiltrujUlice.Checked=false;

			// DataTable.Rows.Add fills columns by position. This argument order must therefore
			// follow the column order of odczytyTab: meter number, radio number, type, street,
			// number, surname, first name, city.
			for (int indeks=0;indeks<gvLista.Rows.Count;indeks++)
				odczytyTab.Rows.Add(
					gvLista[colZarzadzanieNrWodomierza,indeks].Value.ToString(),
					gvLista[colZarzadzanieRadioNR,indeks].Value.ToString(),
					gvLista[colZarzadzanieTyp,indeks].Value.ToString(),
					gvLista[colZarzadzanieUlica,indeks].Value.ToString(),
					gvLista[colZarzadzanieNr,indeks].Value.ToString(),
					gvLista[colZarzadzanieNazwisko,indeks].Value.ToString(),
					gvLista[colZarzadzanieImie,indeks].Value.ToString(),
					gvLista[colZarzadzanieMiasto,indeks].Value.ToString()
					);
			PodlaczDane();
			// The pause is put back before PrzypiszOdczytyZBufora runs. That method does not look
			// at chPauzaPrzypisan.
			chPauzaPrzypisan.Checked=poprzedniaPauza;

			budujSpisUlic();

			// One-shot flag: on the first load from the start screen the view moves to the
			// readings tab, and only when the table has rows.
			if(WczytanieZEkranuStartowego)
			{
				if(odczytyTab.Rows.Count>0)
					tabProgram.SelectedTab=tabOdczyt;
				WczytanieZEkranuStartowego=false;
				Application.DoEvents();
			}

			//nie wiem czemu ale bez tej komendy pokazuje się guzik a wnętrze panelu jeszcze daj czas na narysowanie
			PrzypiszOdczytyZBufora();
		}

		private void btSortuj_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Passes the checkbox state to comm.wrzucajWszystko.
		/// </summary>
		private void chWrzucajWszystkie_CheckedChanged(object sender, System.EventArgs e)
		{
            comm.wrzucajWszystko = chWrzucajWszystkie.Checked;
		}
		
		private void btZapiszCSV_Click(object sender, System.EventArgs e)
		{
		
		}

		private void cboPort_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			zamknijPort();
		}

		/// <summary>
		/// The buttons, the port timer and the log change only when comm.ClosePort returns true. On
		/// false the form keeps its open-port state.
		/// </summary>
		private void zamknijPort()
		{
            if (comm.ClosePort())
            {
                cmdOpen.Enabled = true;
                cmdClose.Enabled = false;
                btPortRefresh.Enabled = true;
                timerSprawdzPort.Enabled = false;

                // Adds a localized "port closed" text and the current time to the display, then
                // scrolls to it.
                rtbDisplay.AppendText(ed("langPortClosed") + " " + DateTime.Now + "\n");
                this.rtbDisplay.ScrollToCaret();
            }
		}

		/// <summary>
		/// Clears only the main buffer listaOdczytow. The RKR1 to RKR3 buffers are left as they
		/// are.
		/// </summary>
		private void btCzyscListeOdczytow_Click(object sender, System.EventArgs e)
		{
			try
			{
				comm.listaOdczytow.Clear();
			}
			catch
			{
				MessageBox.Show("nie udało się wyczyścić");
			}
		}

		/// <summary>
		/// Writes odczytyTab as delimited text. The columns and their order come from
		/// lbExportSelected. Each item there starts with a two-digit column index, for example
		/// "03…" selects column 3. Only rows with colZaznaczony true are written when chZaznaczone
		/// is checked; otherwise every row is written. At least one column must be selected, or the
		/// Remove after the header loop runs on an empty builder and throws.
		/// </summary>
		private void ZapiszWlasnyFormatOdczytow(string sciezkaPliku)
		{
			string separator=tbSeparator.Text;
			ArrayList lista=new ArrayList();
			// The indices of checked rows are collected into an int array, which jestWZbiorze
			// tests each row index against.
			for(int index=0;index<odczytyTab.Rows.Count;index++)
				if ((bool)odczytyTab.Rows[index][colZaznaczony]) 
				{
					lista.Add(index);
				}
			int ileZaznaczonych=lista.Count;
			int[] zaznaczone=new int[ileZaznaczonych];
			for(int index=0;index<ileZaznaczonych;index++)
				zaznaczone[index]=(int)lista[index];
			
			System.Text.StringBuilder eksportujZaznaczone =new System.Text.StringBuilder("");			
			//nagłówek
			for (int kol=0; kol<lbExportSelected.Items.Count;kol++)
				eksportujZaznaczone.Append('"'+odczytyTab.Columns[Convert.ToByte(lbExportSelected.Items[kol].ToString().Substring(0,2))].ColumnName+'"'+ separator);
			// Drops the last character, the separator after the final header name. Header names
			// are quoted; data fields below are not.
			eksportujZaznaczone.Remove(eksportujZaznaczone.Length-1,1);
			eksportujZaznaczone.Append(Environment.NewLine);
			int indeksWiersza=0;
			foreach (System.Data.DataRow mojWiersz in odczytyTab.Rows)
			{
				
				// indeksWiersza counts every row, exported or not, so it stays in step with the
				// indices collected into zaznaczone.
				if (!chZaznaczone.Checked || jestWZbiorze(zaznaczone,indeksWiersza))
				{
					for (int kol=0; kol<lbExportSelected.Items.Count;kol++)
					{
						if (mojWiersz[Convert.ToByte(lbExportSelected.Items[kol].ToString().Substring(0,2))] != null)
							eksportujZaznaczone.Append(mojWiersz[Convert.ToByte(lbExportSelected.Items[kol].ToString().Substring(0,2))].ToString());
						eksportujZaznaczone.Append(separator);
					}
					eksportujZaznaczone.Remove(eksportujZaznaczone.Length-1,1);
					eksportujZaznaczone.Append(Environment.NewLine);
				}
				indeksWiersza++;
			}
			eksportujZaznaczone.Remove(eksportujZaznaczone.Length-Environment.NewLine.Length,Environment.NewLine.Length);
			eksportujZaznaczone.Append(Environment.NewLine);
			StreamWriter tw1;
			// Code page by language: for Polish the radio buttons pick 852 (DOS), 1250 (Windows)
			// or UTF-16. Turkish uses 1254. Any other language uses UTF-16.
			if (comm.wybranyJezyk==JezykKomunikacji.polski)
			{
				if(rbDOS.Checked)
					tw1 = new StreamWriter (sciezkaPliku,false,System.Text.Encoding.GetEncoding(852));
				else if(rbWin.Checked)
					tw1 = new StreamWriter(sciezkaPliku,false,System.Text.Encoding.GetEncoding(1250));
				else
					tw1 = new StreamWriter(sciezkaPliku,false,System.Text.Encoding.Unicode);
			}
			else if(comm.wybranyJezyk==JezykKomunikacji.turecki)
			{
				tw1 = new StreamWriter (sciezkaPliku,false,System.Text.Encoding.GetEncoding(1254));
			}
			else
				tw1 = new StreamWriter(sciezkaPliku,false,System.Text.Encoding.Unicode);
			// Disposing the writer flushes it and closes the file.
			using (tw1)
				tw1.Write(eksportujZaznaczone);
			// Remembered so the save dialog can offer a default file name next time.
			PlikOdczytow=sciezkaPliku;
		}

		/// <summary>
		/// Writes the same row and column selection as an Excel 2003 XML (SpreadsheetML) workbook
		/// with one sheet, a bold header row and 100-wide columns.
		/// </summary>
		private void ZapiszOdczytyDoExcel(string sciezkaPliku)
		{
			ArrayList lista=new ArrayList();
			for(int index=0;index<odczytyTab.Rows.Count;index++)
				if ((bool)odczytyTab.Rows[index][colZaznaczony]) 
				{
					lista.Add(index);
				}
			int ileZaznaczonych=lista.Count;
			int[] zaznaczone=new int[ileZaznaczonych];
			for(int index=0;index<ileZaznaczonych;index++)
				zaznaczone[index]=(int)lista[index];

			
			System.Text.StringBuilder eksportujZaznaczone =new System.Text.StringBuilder("");			
			//nagłówek
			if (wybranoJezyk==JezykKomunikacji.turecki)
				eksportujZaznaczone.Append("<?xml version=\"1.0\" encoding=\"windows-1254\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n<ss:Workbook xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"> \n"); 
			else
				eksportujZaznaczone.Append("<?xml version=\"1.0\" encoding=\"windows-1250\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n<ss:Workbook xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"> \n"); 
			eksportujZaznaczone.Append(" <ss:Styles>\n");
			eksportujZaznaczone.Append(" <ss:Style ss:ID=\"1\">\n");
			eksportujZaznaczone.Append(" <ss:Font ss:Bold=\"1\"/>\n");
			eksportujZaznaczone.Append(" </ss:Style>\n");
			eksportujZaznaczone.Append(" </ss:Styles>\n");
			eksportujZaznaczone.Append(" <ss:Worksheet ss:Name=\"Sheet1\">\n");
			eksportujZaznaczone.Append(" <ss:Table>\n");

			for (int kol=0; kol<lbExportSelected.Items.Count;kol++)
				eksportujZaznaczone.Append(String.Format("            <ss:Column ss:Width=\"{0}\"/>",(100).ToString())+"\n");
			eksportujZaznaczone.Append("            <ss:Row ss:StyleID=\"1\">\n");
			for (int kol=0; kol<lbExportSelected.Items.Count;kol++)
			{
				eksportujZaznaczone.Append("               <ss:Cell>\n");
				// Column names are escaped for < and > only.
				eksportujZaznaczone.Append(String.Format("                   <ss:Data ss:Type=\"String\">{0}</ss:Data>",odczytyTab.Columns[Convert.ToByte(lbExportSelected.Items[kol].ToString().Substring(0,2))].ColumnName.Replace("<","&lt;").Replace(">","&gt;"))+"\n");
				eksportujZaznaczone.Append("              </ss:Cell>\n");
			}
			eksportujZaznaczone.Append("            </ss:Row>\n");
			int indeksWiersza=0;
			foreach (System.Data.DataRow mojWiersz in odczytyTab.Rows)
			{
				// The post-increment runs only when chZaznaczone is checked, because of
				// short-circuiting. That is the only case in which the index is read.
				if (!chZaznaczone.Checked || jestWZbiorze(zaznaczone,indeksWiersza++))
				{
					eksportujZaznaczone.Append("            <ss:Row>\n");
					for (int kol=0; kol<lbExportSelected.Items.Count;kol++)
					{
						string pole="";
						// & is replaced first so that the &lt; and &gt; added afterwards are not
						// escaped again.
						if (mojWiersz[Convert.ToByte(lbExportSelected.Items[kol].ToString().Substring(0,2))].ToString().Length>0)
							pole=mojWiersz[Convert.ToByte(lbExportSelected.Items[kol].ToString().Substring(0,2))].ToString().Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;");
						string rodzajPola="String";
						string formatPola="{0}";
						// Six columns are typed Number: the three previous-period readings and the
						// three average ambient temperatures. Because pole is a string, the
						// "{0:n}" format leaves its text unchanged. Only ss:Type differs from
						// other cells.
						if(lbExportSelected.Items[kol].ToString().Substring(0,2)==colOdczytyWskazaniePoprzedniOkresUCN.ToString("D2") 
							|| lbExportSelected.Items[kol].ToString().Substring(0,2)==colOdczytyWskazaniePoprzedniOkresUCN1.ToString("D2") 
							|| lbExportSelected.Items[kol].ToString().Substring(0,2)==colOdczytyWskazaniePoprzedniOkresUCN2.ToString("D2") 
							|| lbExportSelected.Items[kol].ToString().Substring(0,2)==colOdczytySredniaTempOtoczeniaSTON.ToString("D2") 
							|| lbExportSelected.Items[kol].ToString().Substring(0,2)==colOdczytySredniaTempOtoczeniaSTON1.ToString("D2") 
							|| lbExportSelected.Items[kol].ToString().Substring(0,2)==colOdczytySredniaTempOtoczeniaSTON2.ToString("D2"))
						{
							rodzajPola="Number";
							formatPola="{0:n}";
						}
						eksportujZaznaczone.Append("                <ss:Cell>\n");
						eksportujZaznaczone.Append(String.Format("                   <ss:Data ss:Type=\"" + rodzajPola + "\">" + formatPola + "</ss:Data>",pole)+"\n");
						eksportujZaznaczone.Append("                </ss:Cell>\n");
					}
					eksportujZaznaczone.Append("            </ss:Row>\n");
				}
			}
			eksportujZaznaczone.Append("        </ss:Table>\n");
			eksportujZaznaczone.Append("    </ss:Worksheet>\n");
			eksportujZaznaczone.Append("</ss:Workbook>\n");
			// Turns every comma in the whole document into a dot, so decimal commas in Number
			// cells become dots. Commas in text fields and column names are changed too.
			eksportujZaznaczone=eksportujZaznaczone.Replace(",",".");
			StreamWriter tw1;
			if (comm.wybranyJezyk==JezykKomunikacji.turecki)
				tw1 = new StreamWriter (sciezkaPliku,false,System.Text.Encoding.GetEncoding(1254));
			else
				tw1 = new StreamWriter(sciezkaPliku,false,System.Text.Encoding.GetEncoding(1250));
			using (tw1)
				tw1.Write(eksportujZaznaczone);
		}

		/// <summary>
		/// Reverses a string character by character. Example: "abc" gives "cba".
		/// </summary>
		private string RevString(string wyraz)
		{
			string wynik="";
			int dl=wyraz.Length;
			for (int i=0;i<dl;i++)
				wynik+=wyraz[dl-i-1];
			return wynik;
		}

		/// <summary>
		/// Asks for a file and exports the readings. The dialog opens when the table has rows, or
		/// when tbOdblokowanieDev contains the admin or super-admin password.
		/// </summary>
		private void btZapiszWlasnyFormatOdczytow_Click(object sender, System.EventArgs e)
		{
			bool poprzedniaPauza=chPauzaPrzypisan.Checked;
			chPauzaPrzypisan.Checked=true;
			bool dane_potwierdzone_haslem = false;
			if (tbOdblokowanieDev.Text.IndexOf(hasloAdmin)>-1 ||tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin)>-1)
				dane_potwierdzone_haslem=true;
			if(dane_potwierdzone_haslem || odczytyTab.Rows.Count>0)
			{
				SaveFileDialog sz=new SaveFileDialog();
				try
				{
					string plikString="";
					if (plikAktualnejListy.Length>0)
					{
						plikString=RevString(plikAktualnejListy.Replace(".15t",""));
						plikString=RevString(plikString.Substring(0,plikString.IndexOf("\\")));
					}
					else if (PlikOdczytow.Length>0)
					{
						// Otherwise uses the last readings file up to its first "-".
						if (PlikOdczytow.IndexOf("-")>-1)
							plikString=PlikOdczytow.Substring(0,PlikOdczytow.IndexOf("-"));
						else
							plikString=PlikOdczytow;
					}
					int ileCyfr=0;
					for (int i=0;i<plikString.Length;i++)
					{
						if (plikString[i]>='0' && plikString[i]<='9')
							ileCyfr++;
					}
					// A name with fewer than 8 digits gets " - year_month_day hour_minute.csv"
					// appended. Example: "ul12" has 2 digits and gets the timestamp. A name with 8
					// or more digits is used as it is.
					if (ileCyfr<8)
						sz.FileName=((plikString.Length>0)?plikString+" - ":" ")+DateTime.Now.Year+"_"+DateTime.Now.Month.ToString("D2")+"_"+DateTime.Now.Day.ToString("D2")+" "+DateTime.Now.Hour.ToString("D2")+"_"+DateTime.Now.Minute.ToString("D2")+".csv";
					else
						sz.FileName=plikString;
				}
				catch
				{
				}
				sz.DefaultExt = "csv";
				sz.Filter=" GE7Tool csv|*.csv|Excel/OpenOffice xml|*.xml";
				sz.AddExtension = true;
				sz.RestoreDirectory = true;
				sz.Title = ed("langGdzieZapisacOdczyty");					
				sz.InitialDirectory = "C:/";
				if (sz.ShowDialog() == DialogResult.OK)
				{
					// With chZaznaczone checked, the grid selection is copied into colZaznaczony.
					// The export methods read that column to choose rows.
					if (chZaznaczone.Checked)
						for(int index=0;index<gvOdczyty.RowCount;index++)
						{
							if (gvOdczyty.Rows[index].Selected)
								gvOdczyty[colZaznaczony,index].Value=true;
							else
								gvOdczyty[colZaznaczony,index].Value=false;
						}
					// FilterIndex is 1-based: 1 is the csv entry, 2 the Excel XML entry.
					if (sz.FilterIndex==1)
						ZapiszWlasnyFormatOdczytow(sz.FileName);
					if (sz.FilterIndex==2)
						ZapiszOdczytyDoExcel(sz.FileName);
				}
				else
				{}
				sz.Dispose();
				sz=null;
			}
			// The pause is restored on every path, including a cancelled dialog or a refused
			// export.
			chPauzaPrzypisan.Checked=poprzedniaPauza;
		}

		private void btCzyscSpozaListy_Click(object sender, System.EventArgs e)
		{
			gvSpozaListy.Rows.Clear();
		}

		/// <summary>
		/// Saves the out-of-list grid. Header texts are joined with three spaces. Each row's cells
		/// are joined with ";" and no trailing separator, and an empty cell gives an empty field.
		/// </summary>
		private void btZapiszSpozaListy_Click(object sender, System.EventArgs e)
		{
			if (gvSpozaListy.Rows.Count>0)
			{
				SaveFileDialog sz=new SaveFileDialog();
				sz.DefaultExt = "csv";
				sz.Filter=ed("langOutlistedRadings")+" (*.csv)|*.csv|All files (*.*)|*.*";
				sz.AddExtension = true;
				sz.RestoreDirectory = true;
				sz.Title=ed("langPlaceToSaveOutlisted");
				sz.InitialDirectory = "C:/";
				if (sz.ShowDialog() == DialogResult.OK)
				{
					string eksportujDoTXT="";
					foreach (DataGridViewColumn kol in gvSpozaListy.Columns)
					{
						eksportujDoTXT+=kol.HeaderText+"   ";
					}
					eksportujDoTXT=eksportujDoTXT.Substring(0,eksportujDoTXT.Length-3)+Environment.NewLine;					
					foreach (DataGridViewRow row in gvSpozaListy.Rows)
					{
						foreach (DataGridViewCell cell in row.Cells)
						{
							if (cell.Value != null)
							{
								eksportujDoTXT+=cell.Value.ToString();
								if (cell.ColumnIndex<gvSpozaListy.ColumnCount-1)
									eksportujDoTXT+=";";
							}
							else
							{
								if (cell.ColumnIndex<gvSpozaListy.ColumnCount-1)
									eksportujDoTXT+=";";
							}
						}
						eksportujDoTXT+=Environment.NewLine;
					}
					eksportujDoTXT=eksportujDoTXT.Substring(0,eksportujDoTXT.Length-1)+Environment.NewLine;
					// StreamWriter without an encoding writes UTF-8.
					TextWriter tw = new StreamWriter(sz.FileName);
					tw.Write(eksportujDoTXT);
					tw.Close();
				}
				else
				{}
				sz.Dispose();
				sz=null;
			}
		}
		/// <summary>
		/// Saves the main buffer listaOdczytow as a "RAW " line followed by one reading per line.
		/// The RKR1 to RKR3 buffers are not included.
		/// </summary>
		private void btZapiszBufor_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sz=new SaveFileDialog();
			sz.DefaultExt = "csv";
			sz.Filter="Odczyty (*.raw)|*.raw|All files (*.*)|*.*";
			sz.AddExtension = true;
			sz.RestoreDirectory = true;
			sz.Title = "Gdzie zapisać odczyty?";					
			sz.InitialDirectory = "C:/";
			if (sz.ShowDialog() == DialogResult.OK)
			{
				string plik="";
				bool done=false;
				// Each pass rebuilds plik from its start. The loop repeats until a pass over the
				// list finishes without an exception.
				while (!done)
				{
					try
					{
						plik="RAW "+Environment.NewLine;
						for (int i=0;i<comm.listaOdczytow.Count;i++)
						{
							plik+=comm.listaOdczytow[i].ToString();
							plik+=Environment.NewLine;
						}
						done=true;
					}
					catch{}
				}
				// The file is written with the default UTF-8 encoding and replaces any existing
				// file.
				TextWriter tw = new StreamWriter (sz.FileName);
				tw.Write(plik);
				tw.Close();
			}
			else
			{}
			sz.Dispose();
			sz=null;
		}
	}
}
