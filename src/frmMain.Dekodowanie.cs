/*
 * Decodes one received radio frame into a row of odczytyTab. The header is checked and the
 * firmware version read; an OMS frame is AES-decrypted in place. The message type, or the caller's
 * rodzaj for older firmware, then picks a column list from polaFW22 or polaFW26. Fields are read
 * in that list's order, decrypted one by one when the frame uses the per-field cipher, formatted
 * and written to the row. Along the way raw dates are gathered for the packet code and the parts
 * of a CRC record, which drive the updates to colKodPakietu and, with
 * comm.ZamianaBlednychDanychDo23 on, the replacement of average temperatures.
 */
using System;
using System.Globalization;
using System.Linq;

namespace PCComm
{
	public partial class frmMain
	{
		// pola pakietow FW < 2.6: RKP, RKR1, RKR2, RKR3 (te same zestawy kolumn, ktore przekodowuje przekodujOdczytyAktualnymKluczem)
		static readonly int[][] polaFW22 = {
			new int[] { colOdczytyStatus, colOdczytyAktualnyCzas, colOdczytyWskazanieC, colOdczytyWskazaniePoprzedniOkresUCN, colOdczytyWskazaniePoprzedniOkresUCN1, colOdczytyWskazaniePoprzedniOkresUCN2,
				colOdczytySredniaTempOtoczeniaSTO, colOdczytySredniaTempOtoczeniaSTON, colOdczytySredniaTempOtoczeniaSTON1, colOdczytySredniaTempOtoczeniaSTON2, colOdczytyDOPlomba, colOdczytyOkresRozliczeniowy },
			new int[] { colWskazanieZakonczonyOkresU, colOdczytyDRZUdata, colOdczytySTKU, colSredniaTempOtoczeniaSTOU, colOdczytyLTUliczbaSumowan, colOdczytyTTU16,
				colOdczytyTKU21, colOdczytyTKU28, colOdczytyTKU35, colOdczytyMaxATK1ATT, colOdczytyMaxATK1ATTDate },
			Enumerable.Range(colWskazanieMiesieczneUC13, 12).ToArray(),
			Enumerable.Range(colSredniaTempKomfortuMiesiecznieSTO13, 12).ToArray() };

		// pola komunikatow FW 2.6-2.9 typu 1..8, w kolejnosci z ZestawKomunikatow
		static readonly int[][] polaFW26 = {
			new int[] { colOdczytyStatus, colOdczytyAktualnyCzas, colWskazanieZakonczonyOkresU, colSredniaTempOtoczeniaSTOU, colOdczytySredniaTempOtoczeniaSTO, colOdczytySTKU, colOdczytyTTU16,
				colOdczytyTKU21, colOdczytyTKU28, colOdczytyTKU35, colOdczytySredniaTempOtoczeniaSTON2, colOdczytyWskazaniePoprzedniOkresUCN1, colOdczytyWskazanieC, colOdczytyOkresRozliczeniowy },
			new int[] { colOdczytyStatus, colOdczytyAktualnyCzas, colWskazanieZakonczonyOkresU, colSredniaTempOtoczeniaSTOU, colOdczytyWskazanieC, colOdczytySredniaTempOtoczeniaSTO, colOdczytySTKU,
				colOdczytyTTU16, colOdczytyMaxATK1ATT, colOdczytyMaxATK1ATTDate, colOdczytyDRZAdata, colOdczytyDOPlomba, colOdczytyOkresRozliczeniowy, colOdczytyiRU1 },
			new int[] { colOdczytyStatus, colOdczytyAktualnyCzas, colWskazanieZakonczonyOkresU, colSredniaTempOtoczeniaSTOU, colOdczytyWskazanieC, colOdczytySredniaTempOtoczeniaSTO,
				colOdczytyWskazaniePoprzedniOkresUCN, colOdczytySredniaTempOtoczeniaSTON, colOdczytyWskazaniePoprzedniOkresUCN1, colOdczytyWskazaniePoprzedniOkresUCN2,
				colOdczytySredniaTempOtoczeniaSTON1, colOdczytySredniaTempOtoczeniaSTON2, colOdczytyDOPlomba, colOdczytyOkresRozliczeniowy },
			new int[] { colOdczytyStatus, colOdczytyAktualnyCzas, colWskazanieZakonczonyOkresU, colSredniaTempOtoczeniaSTOU, colOdczytySTKU, colOdczytyTTU16, colOdczytyTKU21, colOdczytyTKU28,
				colOdczytyTKU35, colOdczytyMaxATK1ATT, colOdczytyMaxATK1ATTDate, colOdczytyDRZUdata, colOdczytyDOPlomba, colOdczytyLTUliczbaSumowan, colOdczytyiRU1 },
			new int[] { colOdczytyStatus, colOdczytyAktualnyCzas, colWskazanieZakonczonyOkresU, colSredniaTempOtoczeniaSTOU, colOdczytyWskazanieC, colOdczytySredniaTempOtoczeniaSTO,
				colOdczytyWskazaniePoprzedniOkresUCN, colOdczytySredniaTempOtoczeniaSTON, colOdczytyTT16, colOdczytyTKU21, colOdczytyTKU28, colOdczytyTKU35, colOdczytyDOPlomba,
				colOdczytyLTUliczbaSumowan, colOdczytyiRU1 },
			new int[] { colOdczytyStatus, colOdczytyAktualnyCzas, colWskazanieZakonczonyOkresU, colSredniaTempOtoczeniaSTOU, colOdczytyWskazanieC, colOdczytySredniaTempOtoczeniaSTO,
				colOdczytyWskazaniePoprzedniOkresUCN, colOdczytySredniaTempOtoczeniaSTON, colOdczytyWskazaniePoprzedniOkresUCN1, colOdczytyWskazaniePoprzedniOkresUCN2,
				colOdczytySredniaTempOtoczeniaSTON1, colOdczytySredniaTempOtoczeniaSTON2, colOdczytySTKU, colOdczytyTT16, colOdczytyDOPlomba },
			polaFW22[2],
			polaFW22[3] };

		// kolumny rekordu CRC (czescCRC: STO, STOn, STOn1, STOn2, Okres)
		static readonly int[] kolumnyCRC = { colOdczytySredniaTempOtoczeniaSTO, colOdczytySredniaTempOtoczeniaSTON, colOdczytySredniaTempOtoczeniaSTON1,
			colOdczytySredniaTempOtoczeniaSTON2, colOdczytyOkresRozliczeniowy };

		/// <summary>
		/// wiersz must already hold the radio number, which keys the per-field decryption. rodzaj
		/// (0..3) picks the polaFW22 group only for frames below 2.6. odczyt carries a 27-character
		/// prefix, with the reception time at 8..26, before the hex frame.
		/// </summary>
		internal void przypiszPojedynczyOdczytDoListy(string odczyt, int wiersz, int rodzaj)
		{
			// Ramka (hex od offset, bez CRC): [0] L, [1] 44, [2..3] B0 09, [4..7] numer, [8] wersja (0x40 = szyfrowanie), [9] 08, [10] CI.
			// CI 78: [11] 0F, [12] 00, typ w [13]; CI 7A (OMS): [11] ACC, [12] status, [13..14] slowo konfiguracji,
			// od [15] AES-128-CBC: 2F 2F, typ, dalej jak nizej, dopelnienie 2F; inne CI: typ w [11].
			// Po typie: bajt licznika klucza (mlodsza polowka), potem pola wg polaFW22[rodzaj] (FW < 2.6, typ 13/16/17/18)
			// albo polaFW26[n-1] (FW 2.6-2.9, typ 1n/3n), kazde LSB pierwsze: wskazanie x10, temperatura, data i liczby 2 B,
			// liczby LTU/TKU /2, aktualny czas 4 B (data, czas /2 s), okres 6 B (d1, d2, miesiace1, miesiace2), historia UC w FW 2.6 3 B /100.
			// Szyfr wlasny (wersja & 0x40, CI != 7A): kazde pole grup RKP/RKR1/RKR2/RKR3 osobno przez comm.decodeData; TT16, DRZA, iRU1
			// i historia 3 B jawne. Kod pakietu (UpdateReadingCode) tylko dla pol zaszyfrowanych.
			if (chPauzaPrzypisan.Checked) return;
			// Any exception, such as from bad hex, a non-numeric radio number or a bad time
			// prefix, ends processing silently, and the columns already written stay.
			try
			{
				byte[] b = comm.HexToByte(odczyt.Substring(offset));
				// Fifteen bytes reach the end of the OMS header. A shorter frame or a wrong fixed
				// byte leaves the row untouched.
				if (b.Length < 15 || b[1] != 0x44 || b[2] != 0xB0 || b[3] != 0x09 || b[9] != 0x08) return;
				// The low five bits hold the version in tenths above 1.0. For example, b[8] = 0x45
				// gives 5/10 + 1 = 1.5 with encryption on, and 0x10 gives 2.6.
				double wersja = (b[8] & 0x1F) / 10.0 + 1;
				if (wersja > 2.9) return;
				if (wersja == 2.7 && comm.pokazuj27jako26 && !comm.TrybSuperAdministrator) wersja = 2.6;
				bool szyfr = (b[8] & 0x40) == 0x40;
				bool oms = b[10] == 0x7A;
				// For non-OMS frames, t is the index of the message type byte: 13 after CI 78,
				// otherwise 11.
				int t = b[10] == 0x78 ? 13 : 11;
				if (oms)
				{
					if (szyfr)
					{
						byte[] szyfrogram = comm.subArray(b, 15, b.Length - 15);
						// null: klucz indywidualny z listy comm (albo AES_Key), potem jeszcze AES_Key
						foreach (byte[] klucz in new byte[][] { null, comm.AES_Key })
						{
							// Each attempt decrypts the saved ciphertext again and overwrites b
							// from 15 on. The loop stops at the first key whose output starts with
							// 2F 2F; if none does, the last output stays and the check below
							// rejects the frame.
							Array.Copy(comm.decodeDataAES128(szyfrogram, b[11], comm.subArray(b, 4, 4), b[8], b[9], klucz), 0, b, 15, b.Length - 15);
							if (b[15] == 0x2F && b[16] == 0x2F) break;
						}
					}
					// Nineteen bytes are needed to reach the filler pair, the type at 17 and the
					// key counter byte at 18.
					if (b.Length < 19 || b[15] != 0x2F || b[16] != 0x2F) return;
					szyfr = false;
					t = 17;
				}
				bool fw26 = wersja >= 2.6;
				// Only the low nibble is the type, and for 2.6 and later it must be 1..8. For
				// example, 0x13 gives type 3 and selects polaFW26[2].
				int n = b[t] & 0x0F;
				if (fw26 && (n < 1 || n > 8)) return;
				int[] pola = fw26 ? polaFW26[n - 1] : polaFW22[rodzaj];
				// This low nibble is the key counter used by both comm.decodeData and
				// UpdateReadingCode.
				byte licznik = (byte)(b[t + 1] & 0x0F);
				string numer = odczytyTab.Rows[wiersz][colOdczytyRadioNR].ToString();
				string kod = odczytyTab.Rows[wiersz][colKodPakietu].ToString();
				// surowe daty kodu pakietu (bajty 5..14 nie sa maskowane numerem), uzupelniane z tej ramki
				byte[] sur = kod.Length >= 34 ? comm.HexToByte(kod) : new byte[17];
				// -1 means STOU was not in this frame, and it is passed to UpdateReadingCode as
				// is.
				int stou = -1;
				// Bit g is set for each polaFW22 group that had a field decrypted in this frame.
				int grupy = 0;
				string crc = "";
				int p = t + 2;
				foreach (int kol in pola)
				{
					// Field kinds: S status, Z current time, O period, D date, P count stored
					// halved, N plain number, H 3-byte history, W reading in tenths, and T
					// temperature by default.
					char r = 'T';
					if (kol == colOdczytyStatus) r = 'S';
					else if (kol == colOdczytyAktualnyCzas) r = 'Z';
					else if (kol == colOdczytyOkresRozliczeniowy) r = 'O';
					else if (kol == colOdczytyDOPlomba || kol == colOdczytyDRZUdata || kol == colOdczytyDRZAdata || kol == colOdczytyMaxATK1ATTDate) r = 'D';
					else if (kol == colOdczytyLTUliczbaSumowan || (kol >= colOdczytyTKU21 && kol <= colOdczytyTKU35)) r = 'P';
					else if (kol == colOdczytyTTU16 || kol == colOdczytyTT16 || kol == colOdczytyiRU1) r = 'N';
					else if (kol >= colWskazanieMiesieczneUC13 && kol <= colWskazanieMiesieczneUC24) r = fw26 ? 'H' : 'W';
					else if (kol == colOdczytyWskazanieC || kol == colWskazanieZakonczonyOkresU || (kol >= colOdczytyWskazaniePoprzedniOkresUCN && kol <= colOdczytyWskazaniePoprzedniOkresUCN2)) r = 'W';
					int dl = r == 'Z' ? 4 : r == 'O' ? 6 : r == 'H' ? 3 : 2;
					// A frame shorter than its column list ends the loop. Columns read so far stay
					// written, and the rest keep their old values.
					if (p + dl > b.Length) break;
					byte[] d = comm.subArray(b, p, dl);
					p += dl;
					// g is the polaFW22 group holding the column, or -1. History fields never get
					// a group, so they are never decrypted.
					int g = -1;
					if (r != 'H')
						for (int k = 0; k < 4; k++)
							if (Array.IndexOf(polaFW22[k], kol) >= 0) g = k;
					if (szyfr && g >= 0)
					{
						d = comm.decodeData(d, licznik, comm.DecodeKey, Convert.ToUInt32(numer));
						grupy |= 1 << g;
					}
					// Values are little-endian: d = {0x34, 0x12} gives 4660, which shows as 466
					// for W and 9320 for P.
					ushort v = (ushort)(d[0] + d[1] * 256);
					string w;
					switch (r)
					{
						case 'S': w = Status(v); break;
						case 'Z':
							// The time word counts 2-second units: 0x0708 = 1800 is passed as
							// 3600. The date goes to raw code bytes 13..14 and the time to 11..12.
							w = comm.PodajDate(v) + " " + comm.PodajCzas(2 * (d[2] + d[3] * 256));
							Array.Copy(d, 0, sur, 13, 2);
							Array.Copy(d, 2, sur, 11, 2);
							break;
						// Each end of the period is a day byte paired with a 16-bit month word:
						// d[0] with d[2..3], and d[1] with d[4..5].
						case 'O': w = d[0] + "." + comm.MiesiaceTransmisji((ushort)(d[2] + d[3] * 256)) + " - " + d[1] + "." + comm.MiesiaceTransmisji((ushort)(d[4] + d[5] * 256)); break;
						case 'D': w = comm.PodajDate(v); break;
						case 'P': w = (v * 2).ToString(); break;
						case 'N': w = v.ToString(); break;
						case 'H': w = historiaNaString(d); break;
						case 'W': w = (v / (double)10).ToString(); break;
						default: w = comm.wartoscTemperatury(v); break;
					}
					if (kol == colOdczytyDRZUdata) Array.Copy(d, 0, sur, 5, 2);
					if (kol == colOdczytyMaxATK1ATTDate) Array.Copy(d, 0, sur, 7, 2);
					if (kol == colOdczytyDOPlomba) Array.Copy(d, 0, sur, 9, 2);
					if (kol == colSredniaTempOtoczeniaSTOU)
					{
						stou = v;
						if (comm.ZamianaBlednychDanychDo23)
							w = comm.PodmianaDanych(Convert.ToDouble(w));
					}
					int c = Array.IndexOf(kolumnyCRC, kol);
					// A column found in kolumnyCRC fills the CRC part with the same index. The
					// period, part 4, contributes only d[0], d[2] and d[3].
					if (c >= 0) crc = uzupelnijCRC(crc, (czescCRC)c, comm.ByteToHexWithoutSpace(c == 4 ? new byte[] { d[0], d[2], d[3] } : d));
					odczytyTab.Rows[wiersz][kol] = w;
				}
				// STOU wg historii STO13..STO24, gdy wiersz ma obie, niezaleznie od kolejnosci ramek (jak przekodowanie i "Przelicz TU")
				if (comm.ZamianaBlednychDanychDo23 && odczytyTab.Rows[wiersz][colSredniaTempOtoczeniaSTOU].ToString().Length > 0 && odczytyTab.Rows[wiersz][colSredniaTempKomfortuMiesiecznieSTO13].ToString().Length > 0)
					odczytyTab.Rows[wiersz][colSredniaTempOtoczeniaSTOU] = STOU_WG_HISTORII_RADIO(wiersz).ToString();
				// Characters 8..26 of the record are its reception time.
				odczytyTab.Rows[wiersz][colOdczytyCzasOdczytu] = odczyt.Substring(8, 19);
				odczytyTab.Rows[wiersz][colWersjaPodzielnika] = wersja.ToString("0.0", CultureInfo.InvariantCulture) + (oms ? " OMS" : "");
				// The packet code is recomputed once for each group that had a decrypted field, in
				// group order. OMS and unencrypted frames leave it unchanged.
				for (int g = 0; g < 4; g++)
					if ((grupy & (1 << g)) != 0)
						kod = UpdateReadingCode(kod, licznik, comm.DecodeKey, (rodzajPakietu)g, numer, true,
							(ushort)(sur[5] + sur[6] * 256), (ushort)(sur[7] + sur[8] * 256), (ushort)(sur[9] + sur[10] * 256), (ushort)(sur[11] + sur[12] * 256), (ushort)(sur[13] + sur[14] * 256), stou);
				odczytyTab.Rows[wiersz][colKodPakietu] = kod;
				// korekta srednich STO wg okresu rozliczeniowego (blad obliczen starszych wersji, "komenda 23")
				if (comm.ZamianaBlednychDanychDo23)
				{
					// The record gives each STO average and the period, each with a flag telling
					// whether this frame carried it.
					rekord_CRC_STO rek = pobierz_dane_z_CRC(crc);
					DateTime dataOdczytu = DateTime.ParseExact(odczyt.Substring(8, 19), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					bool[] obecne = { rek.STO_obecne, rek.STOn_obecne, rek.STOn1_obecne, rek.STOn2_obecne };
					double[] sto = { rek.STO, rek.STOn, rek.STOn1, rek.STOn2 };
					// An average is replaced only when both the period and that average came in
					// this frame and podmienDane accepts the reading date and period for that
					// kind.
					for (int i = 0; i < 4; i++)
						if (rek.Okres_obecny && obecne[i] && podmienDane(dataOdczytu, rek.Okres, (rodzajDanych)i))
							odczytyTab.Rows[wiersz][kolumnyCRC[i]] = comm.PodmianaDanych(sto[i]);
				}
			}
			catch { }
		}
	}
}
