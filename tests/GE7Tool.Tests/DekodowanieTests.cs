/*
 * Checks how frmMain decodes radio frames into the readings table for several firmware versions.
 * Test records are built in the manager's list format: number, timestamp, length, then frame.
 * Fields are encrypted either with the manager's own encodeData or with AES-CBC, then passed to
 * przypiszPojedynczyOdczytDoListy, and the resulting table cells are read back as strings. Okno
 * prepares a form with one row per radio number, Rek assembles a record, Szyfruj encrypts field by
 * field, Hex16 writes little-endian words, and Pole reads a cell. Private methods and a private
 * nested enum are reached through reflection.
 */
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	public class DekodowanieTests
	{
		/// <summary>
		/// A fixed 19-character timestamp, so the read-time column can be compared exactly.
		/// </summary>
		const string Czas = "2024-03-15 12:00:00";
		/// <summary>
		/// Hex field sets used as plaintext for the type 13 and type 16 frames in the wrong-key
		/// test.
		/// </summary>
		static readonly string[] PolaRKP = { "0000", "50305046", "D204", "0004", "0003", "0002", "6608", "3408", "0208", "D007", "0130", "011F00018000" };
		static readonly string[] PolaRKR1 = { "1027", "0530", "C409", "9808", "6400", "2C01", "0A00", "0500", "0100", "B80B", "1030" };

		/// <summary>
		/// Rows are added in argument order, so the row index passed to
		/// przypiszPojedynczyOdczytDoListy refers to them.
		/// </summary>
		static frmMain Okno(params string[] numery)
		{
			frmMain o = new frmMain();
			o.PrzygotujDataSet();
			foreach (string n in numery)
			{
				DataRow r = o.odczytyTab.NewRow();
				r[frmMain.colOdczytyRadioNR] = n;
				o.odczytyTab.Rows.Add(r);
			}
			return o;
		}

		// rekord listy: numer + czas + L + ramka
		static string Rek(string sn, string ramka)
		{
			// For example, a 10-byte frame (20 hex digits) gets the length "0A".
			return sn + Czas + (ramka.Length / 2).ToString("X2") + ramka;
		}

		// pola szyfrem wlasnym, kazde osobno; "*" = pole jawne
		static string Szyfruj(frmMain o, uint nr, byte licznik, ushort klucz, params string[] pola)
		{
			// Every field is encrypted with the same number, counter and key in its own encodeData
			// call, so fields are not chained to one another.
			return string.Concat(pola.Select(p => p[0] == '*' ? p.Substring(1) : o.comm.ByteToHexWithoutSpace(o.comm.encodeData(o.comm.HexToByte(p), licznik, klucz, nr))));
		}

		static string Hex16(int v)
		{
			// Writes the low byte first. For example, 1900 = 0x076C gives "6C07". Only values from
			// 0 to 65535 fit.
			return (v & 255).ToString("X2") + (v >> 8).ToString("X2");
		}

		static string Pole(frmMain o, int kol, int wiersz = 0)
		{
			return o.odczytyTab.Rows[wiersz][kol].ToString();
		}

		[Fact]
		public void Fw22ZlyKluczPoPrzekodowaniuDajeTeSameWartosciCoDobry()
		{
			// Both rows carry the same number. Row 0 is decoded with a wrong key and row 1 with
			// the right one.
			using (frmMain o = Okno("00001234", "00001234"))
			{
				string[] typy = { "13", "16", "17", "18" };
				// These field sets pair with types 13, 16, 17 and 18. The third set is 100..1200
				// in steps of 100, and the fourth is 1900..2010 in steps of 10.
				string[][] pola = { PolaRKP, PolaRKR1, Enumerable.Range(1, 12).Select(i => Hex16(i * 100)).ToArray(), Enumerable.Range(0, 12).Select(i => Hex16(1900 + i * 10)).ToArray() };
				// Each frame is encrypted with number 1234, counter 5 and key 0x2222.
				string[] rek = Enumerable.Range(0, 4).Select(k => Rek("00001234", "44B009D20400004C08A0" + typy[k] + "05" + Szyfruj(o, 1234, 5, 0x2222, pola[k]))).ToArray();
				// The key 0x1111 does not match 0x2222, so row 0 gets wrongly decoded values,
				// while row 1 is decoded with the matching key.
				o.comm.DecodeKey = 0x1111;
				for (int k = 0; k < 4; k++) o.przypiszPojedynczyOdczytDoListy(rek[k], 0, k);
				o.comm.DecodeKey = 0x2222;
				for (int k = 0; k < 4; k++) o.przypiszPojedynczyOdczytDoListy(rek[k], 1, k);

				// 123.4 is a tenth of 0x04D2 = 1234, the word written as D204.
				Assert.Equal(123.4.ToString(), Pole(o, frmMain.colOdczytyWskazanieC, 1));
				Assert.Equal(o.comm.PodajDate(0x3050) + " " + o.comm.PodajCzas(36000), Pole(o, frmMain.colOdczytyAktualnyCzas, 1));
				Assert.Equal("1." + o.comm.MiesiaceTransmisji(0x100) + " - 31." + o.comm.MiesiaceTransmisji(0x80), Pole(o, frmMain.colOdczytyOkresRozliczeniowy, 1));
				Assert.Equal("200", Pole(o, frmMain.colOdczytyLTUliczbaSumowan, 1));
				// This is the mean of the fourth set: (1900 + 2010) / 2 = 1955, shown as 19.55.
				Assert.Equal(19.55.ToString(), Pole(o, frmMain.colSredniaTempOtoczeniaSTOU, 1));
				Assert.Equal("120", Pole(o, frmMain.colWskazanieMiesieczneUC24, 1));
				Assert.Equal(o.comm.wartoscTemperatury(1900), Pole(o, frmMain.colSredniaTempKomfortuMiesiecznieSTO13, 1));
				Assert.Equal(Czas, Pole(o, frmMain.colOdczytyCzasOdczytu, 1));
				Assert.Equal("2.2", Pole(o, frmMain.colWersjaPodzielnika, 1));
				// Proves that the wrong key really changed row 0 before it is re-decoded.
				Assert.NotEqual(Pole(o, frmMain.colOdczytyWskazanieC, 1), Pole(o, frmMain.colOdczytyWskazanieC, 0));

				// przekodujOdczytyAktualnymKluczem is private and is invoked by reflection. With
				// DecodeKey now 0x2222, it must bring row 0 into line with row 1 in every compared
				// column; status and billing period are skipped by the loop.
				typeof(frmMain).GetMethod("przekodujOdczytyAktualnymKluczem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, null);
				for (int kol = frmMain.colKodPakietu; kol <= frmMain.colSredniaTempKomfortuMiesiecznieSTO24; kol++)
					if (kol != frmMain.colOdczytyStatus && kol != frmMain.colOdczytyOkresRozliczeniowy)
						Assert.Equal(Pole(o, kol, 1), Pole(o, kol, 0));
			}
		}

		[Fact]
		public void Fw26JawneKomunikatyTyp3ITyp7()
		{
			using (frmMain o = Okno("12345678"))
			{
				o.przypiszPojedynczyOdczytDoListy(Rek("12345678", "44B0097856341210" + "08780F00" + "1300" + "0000" + "50305046" + "1027" + "9808" + "D204" + "6608"
					+ "0004" + "3408" + "0003" + "0002" + "0208" + "D007" + "0130" + "011F00018000"), 0, 1);
				// Fw26 frames carry their values unencrypted, and the version shows as 2.6 with no
				// packet code.
				Assert.Equal("1000", Pole(o, frmMain.colWskazanieZakonczonyOkresU));
				Assert.Equal(51.2.ToString(), Pole(o, frmMain.colOdczytyWskazaniePoprzedniOkresUCN2));
				Assert.Equal(o.comm.wartoscTemperatury(2000), Pole(o, frmMain.colOdczytySredniaTempOtoczeniaSTON2));
				Assert.Equal(o.comm.PodajDate(0x3001), Pole(o, frmMain.colOdczytyDOPlomba));
				Assert.Equal("2.6", Pole(o, frmMain.colWersjaPodzielnika));
				Assert.Equal("", Pole(o, frmMain.colKodPakietu));

				// FW 2.9, typ 37 (grupa S2, komunikat 7) w [11]: historia 3 B, ramka urwana po UC14
				o.przypiszPojedynczyOdczytDoListy(Rek("12345678", "44B009785634121308A0" + "3700" + "FFFFFF" + "393000"), 0, 3);
				Assert.Equal("-", Pole(o, frmMain.colWskazanieMiesieczneUC13));
				Assert.Equal(123.45.ToString(), Pole(o, frmMain.colWskazanieMiesieczneUC14));
				Assert.Equal("", Pole(o, frmMain.colWskazanieMiesieczneUC15));
				Assert.Equal("2.9", Pole(o, frmMain.colWersjaPodzielnika));
			}
		}

		[Fact]
		public void Fw29SzyfrWlasnyOminaPolaJawne()
		{
			using (frmMain o = Okno("12345678"))
			{
				// The decode key equals the encryption key, so the encrypted fields come back
				// correct while the fields marked "*" are read as sent.
				o.comm.DecodeKey = 0x0ABC;
				o.przypiszPojedynczyOdczytDoListy(Rek("12345678", "44B009785634125308A0" + "1203" + Szyfruj(o, 12345678, 3, 0x0ABC,
					"0000", "50305046", "1027", "9808", "D204", "6608", "C409", "2C01", "B80B", "1030", "*0230", "0130", "011F00018000", "*0700")), 0, 0);
				Assert.Equal(123.4.ToString(), Pole(o, frmMain.colOdczytyWskazanieC));
				Assert.Equal(o.comm.wartoscTemperatury(3000), Pole(o, frmMain.colOdczytyMaxATK1ATT));
				Assert.Equal(o.comm.PodajDate(0x3002), Pole(o, frmMain.colOdczytyDRZAdata));
				Assert.Equal("7", Pole(o, frmMain.colOdczytyiRU1));
				// The packet code is filled in for this frame, unlike the Fw26 case above.
				Assert.Equal(34, Pole(o, frmMain.colKodPakietu).Length);
			}
		}

		[Fact]
		public void ZamianaDo23BierzeSTOUZeSredniejHistorii()
		{
			using (frmMain o = Okno("12345678"))
			{
				// The type 18 history is stored first, so the later type 14 record can take STOU
				// from its average: (1900 + 2010) / 2 = 1955, shown as 19.55.
				o.przypiszPojedynczyOdczytDoListy(Rek("12345678", "44B009785634121008A0" + "1800" + string.Concat(Enumerable.Range(0, 12).Select(i => Hex16(1900 + i * 10)))), 0, 3);
				o.przypiszPojedynczyOdczytDoListy(Rek("12345678", "44B009785634121008A0" + "1400" + "0000" + "50305046" + "1027" + "9808"), 0, 1);
				Assert.Equal(19.55.ToString(), Pole(o, frmMain.colSredniaTempOtoczeniaSTOU));
				// STON odczytu z marca za okres z kwietnia: 10 miesiecy po okresie, poza zmiana czasu, wiec podmiana
				object ston = System.Enum.ToObject(typeof(frmMain).GetNestedType("rodzajDanych", BindingFlags.NonPublic), 1);
				Assert.True((bool)typeof(frmMain).GetMethod("podmienDane", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new[] { new System.DateTime(2024, 3, 15), new System.DateTime(2023, 4, 1), ston }));
			}
		}

		[Fact]
		public void OmsKluczIndywidualnyAlboGlobalnyZlyKluczPomijaRamke()
		{
			using (frmMain o = Okno("12345678"))
			{
				// Key bytes 1..16. The plaintext is 4 + 24 + 4 = 32 bytes, a multiple of 16, as
				// CBC with no padding requires; the IV is 16 bytes.
				byte[] klucz = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
				byte[] jawne = o.comm.HexToByte("2F2F1800" + string.Concat(Enumerable.Range(0, 12).Select(i => Hex16(2000 + i))) + "2F2F2F2F");
				byte[] iv = o.comm.HexToByte("B0097856341253082A2A2A2A2A2A2A2A");
				byte[] szyfr;
				using (Aes aes = Aes.Create())
				{
					aes.Mode = CipherMode.CBC;
					aes.Padding = PaddingMode.None;
					szyfr = aes.CreateEncryptor(klucz, iv).TransformFinalBlock(jawne, 0, jawne.Length);
				}
				string rek = Rek("12345678", "44B009785634125308" + "7A2A002005" + o.comm.ByteToHexWithoutSpace(szyfr));

				// First pass: the global AES_Key matches, so the frame is decoded and STO24 takes
				// the twelfth word, 2000 + 11 = 2011.
				o.comm.AES_Key = klucz;
				o.przypiszPojedynczyOdczytDoListy(rek, 0, 0);
				Assert.Equal(o.comm.wartoscTemperatury(2011), Pole(o, frmMain.colSredniaTempKomfortuMiesiecznieSTO24));
				Assert.Equal("2.9 OMS", Pole(o, frmMain.colWersjaPodzielnika));

				// The cell is cleared so that the result of the next pass can be seen.
				o.odczytyTab.Rows[0][frmMain.colSredniaTempKomfortuMiesiecznieSTO24] = "";
				o.comm.AES_Key = new byte[16];
				// Second pass: the global key no longer matches, so the key registered for this
				// number is what decodes the frame.
				o.comm.dodajKluczDoListy("12345678", klucz);
				o.przypiszPojedynczyOdczytDoListy(rek, 0, 0);
				Assert.Equal(o.comm.wartoscTemperatury(2011), Pole(o, frmMain.colSredniaTempKomfortuMiesiecznieSTO24));

				o.odczytyTab.Rows[0][frmMain.colSredniaTempKomfortuMiesiecznieSTO24] = "";
				// Third pass: a different key registered under the same number is used instead of
				// the earlier one, and the frame is skipped, leaving the cell empty.
				o.comm.dodajKluczDoListy("12345678", new byte[16]);
				o.przypiszPojedynczyOdczytDoListy(rek, 0, 0);
				Assert.Equal("", Pole(o, frmMain.colSredniaTempKomfortuMiesiecznieSTO24));
			}
		}
	}
}
