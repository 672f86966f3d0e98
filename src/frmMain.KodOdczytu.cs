/*
 * Loads a semicolon-separated list file into the gvLista grid and keeps lines that start with '#'
 * as raw text in skasowaneRekordy instead of grid rows. It also provides small byte helpers: a
 * bounded sub-array copy, a 24-bit value shown in hundredths, zero-padding, and a 20-slot shift
 * buffer that can be tested for all-equal values. UpdateReadingCode works on a 34-hex-character
 * code. It unscrambles the code with the serial number, replaces the fields that belong to one
 * packet kind, and scrambles it back in exactly the reverse order, so untouched fields survive a
 * round trip.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PCComm
{
public partial class frmMain : System.Windows.Forms.Form
{
	private void btOtworzListe_Click(object sender, System.EventArgs e)
	{
        bool Continue = false;
        // A non-empty grid triggers a prompt. Cancel aborts, Yes saves through btZapiszListe_Click
        // before loading, and No discards the current rows.
        if (gvLista.Rows.Count > 0)
        {
            DialogResult result = MessageBox.Show(ed("langZapisacZmianyPrzedOtwarciem"), ed("langUwaga"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
            {
                Continue = false;
            }
            else if (result == DialogResult.Yes)
            {
                btZapiszListe_Click(sender, e);
                Continue = true;
            }
            else
            {
                Continue = true;
            }
        }
        else
            Continue = true;

        if (Continue)
        {
            // This is cleared before the dialog opens, so '#' lines from an earlier file never
            // carry over, even if the dialog is then cancelled.
            skasowaneRekordy = "";
            OpenFileDialog ofdLista = new OpenFileDialog();
            ofdLista.DefaultExt = "15t";
            ofdLista.Filter = "Lista (*.15t)|*.15t|All files (*.*)|*.*";
            ofdLista.AddExtension = true;
            ofdLista.RestoreDirectory = true;
            ofdLista.Title = ed("langListaDoWczytania");
            ofdLista.InitialDirectory = "C:/";

            if (ofdLista.ShowDialog() == DialogResult.OK)
            {
                // The rows and the current file path are replaced only after OK.
                gvLista.Rows.Clear();
                string nazovSuboru = ofdLista.FileName;
                plikAktualnejListy = nazovSuboru;
                FileInfo fi = new FileInfo(nazovSuboru);
                tbPlik.Text = fi.Name;

                ofdLista.Dispose();
                ofdLista = null;

                try
                {
                    using (StreamReader sr = new StreamReader(nazovSuboru))
                    {
                        // The first two lines are skipped as a header without looking at their
                        // content.
                        sr.ReadLine();
                        sr.ReadLine();
                        string line;

                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line == null) break;
                            if (line == "") continue;
                            // Quotes are removed before splitting, so a quoted field containing
                            // ';' still splits into extra fields.
                            string linia = line.Replace("\"", "");
                            string[] pola = linia.Split(";".ToCharArray());
                            // A '#' line with seven fields gets an empty first field:
                            // "#a;b;c;d;e;f;g" becomes "#;a;b;c;d;e;f;g". Other '#' lines are kept
                            // unchanged.
                            if ((pola[0].Length > 0) && (pola[0].Substring(0, 1) == "#"))
                            {
                                if (pola.Length == 7)
                                    skasowaneRekordy = skasowaneRekordy + "#;" + line.Substring(1, line.Length - 1) + Environment.NewLine;
                                else
                                    skasowaneRekordy = skasowaneRekordy + line + Environment.NewLine;
                                continue;
                            }

                            // Seven fields go in after an empty first column. Any other count is
                            // padded with nulls or truncated to eight cells.
                            if (pola.Length == 7)
                            {
                                gvLista.Rows.Add("",
                                    pola[0],
                                    pola[1],
                                    pola[2],
                                    pola[3],
                                    pola[4],
                                    pola[5],
                                    pola[6]);
                            }
                            else
                            {
                                Array.Resize(ref pola, 8);
                                gvLista.Rows.Add(
                                    pola[0],
                                    pola[1],
                                    pola[2],
                                    pola[3],
                                    pola[4],
                                    pola[5],
                                    pola[6],
                                    pola[7]);
                            }
                        }
                    }

                }

                catch (Exception ex)
                {
                    // Rows added before the failure stay in the grid.
                    MessageBox.Show(ed("langOperacjaNieudana"), ex.ToString());
                }
            }

            // This runs whenever loading went ahead, including when the file dialog was cancelled.
            SprawdzPowtarzalnoscRekordow(true);
        }
        btWczytaj.Enabled = true;


    }

	/// <summary>
	/// If index+count runs past the end, the result is count bytes of 0xFF rather than a partial
	/// copy; for example, length 10, index 8, count 4 gives four 0xFF bytes. The byte operands
	/// cannot overflow the int sum.
	/// </summary>
	public byte[] subArray(byte[] tablica, byte index, byte count)
	{
		byte[] vystup = new byte[count];

		if (tablica.Length < (index + count))
			for (int i = 0; i < count; i++)
				vystup[i] = 0xff;
		else
			for (int i = 0; i < count; i++)
				vystup[i] = tablica[index + i];

		return vystup;
	}
	/// <summary>
	/// Needs at least three bytes. Three 0xFF bytes, such as an out-of-range subArray result, give
	/// "-". Otherwise the bytes form a little-endian 24-bit value divided by 100: 0x39,0x30,0x00 is
	/// 12345, shown as 123.45 in the current culture.
	/// </summary>
	private string historiaNaString(byte[] historia)
	{

		if (historia[2] == 0xff && historia[1] == 0xff && historia[0] == 0xff)
		{
			return "-";
		}
		else
		{
			return (((historia[0]) + (historia[1] << 8) + (historia[2] << 16)) / (double)100).ToString();
		}
	}

	/// <summary>
	/// "7" becomes "07", and an empty string becomes "0".
	/// </summary>
	private string dodajZero(string wartosc)
	{
		if (wartosc.Length < 2) wartosc = "0" + wartosc;
		return wartosc;
	}

	/// <summary>
	/// The oldest value at index 0 is dropped and the newest lands at 19, so narastanieBufora needs
	/// at least 20 slots.
	/// </summary>
	private void DodajDoBufora(int wartosc)
	{
		for (int i = 0; i < 19; i++)
			narastanieBufora[i] = narastanieBufora[i + 1];

		narastanieBufora[19] = wartosc;
	}

	/// <summary>
	/// Returns true only when all 20 slots equal the first one.
	/// </summary>
	private bool WszystkieTakieSame()
	{
		int wartosc = narastanieBufora[0];
		bool wynik = true;

		for (int i = 1; i < 20; i++)
			if (narastanieBufora[i] != wartosc)
			{
				wynik = false;
				break;
			}

		return wynik;
	}

	private string UpdateReadingCode(string kod, byte keyCnt, UInt16 key, rodzajPakietu rodzaj, string numerSeryjnyPodzielnika, bool TTU16zRKR, ushort DRZUdate_, ushort maxATK1ATTdate_, ushort DOPdate_, ushort internalTime_, ushort internalDate_, int STOU_)
	{
		UInt32 numerSeryjny = Convert.ToUInt32(numerSeryjnyPodzielnika);

		byte nibbleRKP0_3 = 0x00;
		byte nibbleRKP4_7 = 0x00;
		byte nibbleRKR10_3 = 0x00;
		byte nibbleRKR14_7 = 0x00;
		byte flagi = 0x00;

		UInt16 DRZUdate = 0;
		UInt16 maxATK1ATTdate = 0;
		UInt16 DOPdate = 0;
		UInt16 internalTime = 0;
		UInt16 internalDate = 0;
		int STOU = -1;

		// With a code shorter than 34 characters, all fields start at zero and STOU at -1, so only
		// the chosen kind's fields and the key are filled in.
		byte[] tablica = new byte[34 / 2];
		if (kod.Length >= (34))
		{

			// The result must hold at least 17 bytes, because indices up to 16 are read.
			tablica = comm.HexToByte(kod);

			// Decoding runs XOR first, then the 2↔3 swap, then the 1↔4 swap. For serial bits 0x03,
			// both swaps apply.
			tablica[0] ^= (byte)(numerSeryjny & 0xFF);
			tablica[1] ^= (byte)((numerSeryjny >> 8) & 0xFF);
			tablica[2] ^= (byte)((numerSeryjny >> 16) & 0xFF);
			tablica[3] ^= (byte)((numerSeryjny >> 8) & 0xFF);
			tablica[4] ^= (byte)((numerSeryjny) & 0xFF);

			if ((numerSeryjny & 0x02) == 0x02)
			{
				byte dummy = tablica[2];
				tablica[2] = tablica[3];
				tablica[3] = dummy;
			}
			if ((numerSeryjny & 0x01) == 0x01)
			{
				byte dummy = tablica[1];
				tablica[1] = tablica[4];
				tablica[4] = dummy;
			}

			// Bytes 0 and 1 hold four 4-bit counters, one per packet kind, and bytes 3 and 4 hold
			// the key.
			nibbleRKP0_3 = (byte)(tablica[0] & 0x0F);
			nibbleRKP4_7 = (byte)((tablica[0] & 0xF0) >> 4);
			nibbleRKR10_3 = (byte)(tablica[1] & 0x0F);
			nibbleRKR14_7 = (byte)((tablica[1] & 0xF0) >> 4);

			flagi = tablica[2]; //2 - RKR - jazda; 4 - RKR - praca; 8 - RKR - dostępność

			//перечисление в RKR:
			//DRZU_date (2B)   - дата вывода данных
			//maxATK1ATTdate (2B) - максимальная дата адаптации К1, адаптации АТТ
			//DOPdate (2B)     - дата допустимого окна для загрузки записей в RKR
			//internalTime (2B)  - внутреннее время последнего действия, время внутренних часов и первой записи в RKR
			//internalDate (2B) - внутренняя дата последнего действия, дата внутренних часов и первой записи в RKR

			DRZUdate = (UInt16)(tablica[5] + tablica[6] * 256);
			maxATK1ATTdate = (UInt16)(tablica[7] + tablica[8] * 256);
			DOPdate = (UInt16)(tablica[9] + tablica[10] * 256);
			internalTime = (UInt16)(tablica[11] + tablica[12] * 256);
			internalDate = (UInt16)(tablica[13] + tablica[14] * 256);
			// A decoded STOU is read unsigned, so it lies in 0..65535 and is never -1.
			STOU = (UInt16)(tablica[15] + tablica[16] * 256);
		}

		// Each kind sets its own flag bit and counter nibble. RKP clears bit 0x10 unless TTU16zRKR
		// is set and takes the internal date, time and DOP date from the arguments. RKR1 sets bit
		// 0x10 when TTU16zRKR is set and takes DRZU and maxATK1ATT dates.
		if (rodzaj == rodzajPakietu.RKP)
		{
			if (!TTU16zRKR)
			{
				flagi &= 0xEF; //флаг будет выключен
			}

			internalDate = internalDate_;
			internalTime = internalTime_;
			DOPdate = DOPdate_;
			flagi |= 0x01;
			// Only the low four bits of keyCnt are kept, so 18 is stored as 2.
			nibbleRKP0_3 = (byte)(keyCnt & 0x0F);
		}
		else if (rodzaj == rodzajPakietu.RKR1)
		{
			if (TTU16zRKR)
				flagi |= 0x10; //флаг будет включен

			DRZUdate = DRZUdate_;
			maxATK1ATTdate = maxATK1ATTdate_;
			flagi |= 0x02;
			nibbleRKP4_7 = (byte)(keyCnt & 0x0F);
			// A negative STOU_ leaves the decoded or default STOU in place.
			if (STOU_ > -1)
				STOU = STOU_;
		}
		else if (rodzaj == rodzajPakietu.RKR2)
		{
			flagi |= 0x04;
			nibbleRKR10_3 = (byte)(keyCnt & 0x0F);
		}
		else if (rodzaj == rodzajPakietu.RKR3)
		{
			flagi |= 0x08;
			nibbleRKR14_7 = (byte)(keyCnt & 0x0F);
		}

		// Repacks the four counter nibbles, low nibble first.
		tablica[0] = (byte)(nibbleRKP0_3 + (nibbleRKP4_7 << 4));
		tablica[1] = (byte)(nibbleRKR10_3 + (nibbleRKR14_7 << 4));
		tablica[2] = flagi;

		tablica[3] = (byte)((key & 0xFF));
		tablica[4] = (byte)((key >> 8) & 0xFF);

		tablica[5] = (byte)((DRZUdate & 0xFF));
		tablica[6] = (byte)((DRZUdate >> 8) & 0xFF);
		tablica[7] = (byte)((maxATK1ATTdate & 0xFF));
		tablica[8] = (byte)((maxATK1ATTdate >> 8) & 0xFF);
		tablica[9] = (byte)((DOPdate & 0xFF));
		tablica[10] = (byte)((DOPdate >> 8) & 0xFF);
		tablica[11] = (byte)((internalTime & 0xFF));
		tablica[12] = (byte)((internalTime >> 8) & 0xFF);
		tablica[13] = (byte)((internalDate & 0xFF));
		tablica[14] = (byte)((internalDate >> 8) & 0xFF);
		// An STOU of -1 encodes as bytes 0xFF 0xFF.
		tablica[15] = (byte)((STOU & 0xFF));
		tablica[16] = (byte)(((UInt16)STOU >> 8) & 0xFF);

		// The swaps and XOR run in exact reverse of the decoding so a read-modify-write cycle
		// returns the original bytes for untouched fields.
		if ((numerSeryjny & 0x01) == 0x01)
		{
			byte dummy = tablica[1];
			tablica[1] = tablica[4];
			tablica[4] = dummy;
		}
		if ((numerSeryjny & 0x02) == 0x02)
		{
			byte dummy = tablica[2];
			tablica[2] = tablica[3];
			tablica[3] = dummy;
		}

		tablica[0] ^= (byte)(numerSeryjny & 0xFF);
		tablica[1] ^= (byte)((numerSeryjny >> 8) & 0xFF);
		tablica[2] ^= (byte)((numerSeryjny >> 16) & 0xFF);
		tablica[3] ^= (byte)((numerSeryjny >> 8) & 0xFF);
		tablica[4] ^= (byte)((numerSeryjny) & 0xFF);

		return comm.ByteToHexWithoutSpace(tablica);

	}
}

}
