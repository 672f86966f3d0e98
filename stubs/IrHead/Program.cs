// Stand-in for the GE7 IR optical head with one heat-cost allocator in front of it (no real device can be had here).
// It speaks the IR protocol of PCComm.CommunicationManager (wywolajIRREQ / AnalizujIR) on a pseudo-terminal, takes the
// allocator's state from a key=value file, answers every request from that state and writes a received configuration
// (layout of frmMain.AktualizujDaneProgramowania) and a firmware change back to the file, so that a later readout shows them.
// Usage: mono IrHead.exe <pty> <state-file>   (start.sh makes the socat pair).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PCComm;

namespace IrHead
{
	internal class Program
	{
		private static readonly CommunicationManager k = new CommunicationManager();
		private static string plikStanu;
		private static List<string> linie;
		private static Dictionary<string, string> stan;

		private const string blok1 = "STATUS:S TIME:T STARTS:W RESETS:W DOP:D MAXDATE:D TMIN:C TMAX:C STKSUM:L STKXXSUM:L STOSUM:L " +
			"STOXXSUM:L STKCNT:W STKXXCNT:W STOCNT:W STOXXCNT:W LTC:W IR1:W IR2:W IR2L:W TT16:W TK21:W TK28:W TK35:W DRZ:D UBEZ:U " +
			"UDOP:U STK:C STO:C UC:U UTOTALC:U ATK:C ATT:C ATK1:C ATO:C TKC:C DZMIANY:D OKRESPOMIARU:W MIESIACEOKRESU:B SLOWOKONF:W " +
			"DRP:D DROR_D:B DZOR_D:B DROR_M:O DZOR_M:O DPW:M DOL:M DPT:M KLUCZ:W WMG:G WMM:K RKP_S:W SZYFR:B " +
			"RKP_OKRES:R RKP_OD:H RKP_DO:H RKP_DZOD:B RKP_DZDO:B RKP_MIES:M RKP_TYDZ:Y RKP_MOC:P " +
			"RKR_OKRES:R RKR_OD:H RKR_DO:H RKR_DZOD:B RKR_DZDO:B RKR_MIES:M RKR_TYDZ:Y RKR_MOC:P RKR_S:W " +
			"P_STATUS:S P_STARTS:W P_RESETS:W P_DOP:D P_MAXDATE:D P_TMIN:C P_TMAX:C P_STKSUM:L P_STOSUM:L P_STOXXSUM:L P_STKCNT:W " +
			"P_STOCNT:W P_STOXXCNT:W P_LTC:W P_IR1:W P_IR2:W P_IR2L:W P_TT16:W P_TK21:W P_TK28:W P_TK35:W P_DRZ:D P_UBEZ:U P_STK:C P_STO:C " +
			"Q_MAXDATE:D Q_TMIN:C Q_TMAX:C Q_LTC:W Q_IR1:W Q_IR2:W Q_IR2L:W Q_TT16:W Q_TK21:W Q_TK28:W Q_TK35:W Q_DRZ:D Q_UBEZ:U Q_STK:C Q_STO:C";

		private static readonly string[] miesiace = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "12.5",
			"13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23", "24", "24.5" };

		private static IEnumerable<string> Blok2()
		{
			yield return "UTOTAL:U";
			for (int i = 1; i <= 10; i++)
				yield return "U" + i + ":U";
			foreach (string m in miesiace)
				yield return "UC" + m + ":U";
			foreach (string m in miesiace)
				yield return "STO" + m + ":C";
			for (int i = 1; i <= 24; i++)
				yield return "STK" + i + ":C";
		}

		private static void Main(string[] args)
		{
			plikStanu = args[1];
			CzytajStan();
			Console.WriteLine("IrHead: allocator " + Wartosc("SERIAL", "FFFFFFFF") + " FW " + Wartosc("FW", "2.9") + " on " + args[0]);
			using (FileStream port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
			{
				List<byte> bufor = new List<byte>();
				byte[] porcja = new byte[512];
				int ile;
				while ((ile = port.Read(porcja, 0, porcja.Length)) > 0)
				{
					bufor.AddRange(porcja.Take(ile));
					while (bufor.Count > 0 && bufor.Count > bufor[0])
					{
						byte[] ramka = bufor.Take(bufor[0] + 1).ToArray();
						bufor.RemoveRange(0, ramka.Length);
						if (ramka.Length < 5 || ramka[1] != 0x53 || !CrcDobre(ramka))
							continue; // a corrupted request gets no answer
						byte[] odpowiedz = Odpowiedz(ramka[2], ramka.Skip(3).Take(ramka.Length - 5).ToArray());
						port.Write(odpowiedz, 0, odpowiedz.Length);
						port.Flush();
					}
				}
			}
		}

		private static byte[] Odpowiedz(byte tryb, byte[] dane)
		{
			Console.WriteLine("IrHead: request " + tryb + " " + k.ByteToHex(dane));
			if (tryb == 4)
			{
				List<byte> b1 = new List<byte>(), b2 = new List<byte>();
				foreach (string pole in blok1.Split(' '))
					b1.AddRange(Zakoduj(pole));
				foreach (string pole in Blok2())
					b2.AddRange(Zakoduj(pole));
				return Ramka(1, b1).Concat(Ramka(2, b2)).ToArray();
			}
			byte wynik = 0;
			if (tryb == 1 || tryb == 2 || tryb == 5)
			{
				wynik = tryb == 5 ? ZmienFirmware(dane) : Konfiguruj(dane, tryb == 2);
				if (wynik == 0)
					ZapiszStan();
			}
			List<byte> ack = new List<byte> { wynik };
			ack.AddRange(Zakoduj("ATK:C"));
			ack.AddRange(Zakoduj("ATT:C"));
			return Ramka(0, ack);
		}

		private static double Fw
		{
			get { return double.Parse(Wartosc("FW", "2.9"), CultureInfo.InvariantCulture); }
		}

		private static byte[] Ramka(byte blok, List<byte> dane)
		{
			List<byte> r = new List<byte> { 0, 0x61 };
			uint sn = Fw >= 2.6 ? Convert.ToUInt32(Wartosc("SERIAL", "FFFFFFFF"), 16) : uint.Parse(Wartosc("SERIAL", "FFFFFFFF"));
			r.AddRange(BitConverter.GetBytes(sn));
			int wariant = int.Parse(Wartosc("WARIANT"));
			r.Add((byte)((int)Math.Round((Fw - 1) * 10) | (wariant == 2 ? 0x80 : 0) | (wariant == 1 ? 0x40 : 0)));
			r.Add(0x08);
			r.Add(blok);
			r.AddRange(dane);
			r[0] = (byte)(r.Count + 1);
			r.AddRange(k.CRC16(r.ToArray()));
			return r.ToArray();
		}

		private static bool CrcDobre(byte[] r)
		{
			byte[] crc = k.CRC16(r.Take(r.Length - 2).ToArray());
			return crc[0] == r[r.Length - 2] && crc[1] == r[r.Length - 1];
		}

		// value of the state in the form comm shows it -> bytes of the user-data block
		private static byte[] Zakoduj(string pole)
		{
			char typ = pole.Split(':')[1][0];
			string w = Wartosc(pole.Split(':')[0], typ == 'D' ? "-" : typ == 'M' ? "" : typ == 'O' ? "1" : "0");
			switch (typ)
			{
				case 'T':
					DateTime t = DateTime.Now.AddSeconds(double.Parse(Wartosc("ZEGAR"), CultureInfo.InvariantCulture));
					return Slowo(k.podajUIntDaty(t.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))).Concat(Slowo((int)t.TimeOfDay.TotalSeconds / 2)).ToArray();
				case 'L': return BitConverter.GetBytes(uint.Parse(w));
				case 'B': case 'P': case 'Y': return new[] { byte.Parse(w) };
				case 'D': return Slowo(k.podajUIntDaty(w));
				case 'C': return Slowo(k.Temperatura(w));
				case 'U': return Slowo((int)Math.Round(Liczba(w) * 10));
				case 'M': return Slowo(k.MiesiaceTransmisjiNaUInt16(w));
				case 'O': return Slowo(1 << (int.Parse(w) - 1));
				case 'H': return Slowo((int)TimeSpan.Parse(w, CultureInfo.InvariantCulture).TotalSeconds / 2);
				case 'G': return Slowo((int)Math.Round(Liczba(w) * (Fw < 2.6 ? 256 : 1024)));
				case 'K': return Slowo((int)Math.Round(Liczba(w) * 1024));
				case 'R': return Slowo(int.Parse(w) / 2);
				default: return Slowo(int.Parse(w));
			}
		}

		// raw number from the configuration -> state value in the form comm shows it
		private static void Ustaw(string pole, int surowa)
		{
			string kod = pole.Split(':')[0];
			switch (pole.Split(':')[1][0])
			{
				case 'D': stan[kod] = k.PodajDate((uint)surowa); break;
				case 'M': stan[kod] = k.MiesiaceTransmisji((ushort)surowa); break;
				case 'O': stan[kod] = k.MiesiacTransmisji((ushort)surowa).ToString(); break;
				case 'H': stan[kod] = k.PodajCzas(2 * surowa); break;
				case 'G': stan[kod] = (surowa / (Fw < 2.6 ? 256.0 : 1024.0)).ToString(CultureInfo.InvariantCulture); break;
				case 'K': stan[kod] = (surowa / 1024.0).ToString(CultureInfo.InvariantCulture); break;
				case 'R': stan[kod] = (2 * surowa).ToString(); break;
				default: stan[kod] = surowa.ToString(); break;
			}
		}

		// Applies a configuration in the layout AktualizujDaneProgramowania builds (src/frmMain.Programowanie.cs); 1 = not for this device (wrong version).
		private static byte Konfiguruj(byte[] p, bool tylkoRadio)
		{
			int wariant = int.Parse(Wartosc("WARIANT"));
			byte rodzina = (byte)(Fw < 2.2 ? 0x10 : Fw < 2.6 ? 0x22 : Fw < 2.9 ? 0x26 : 0x29);
			if (p.Length < 4 || p[0] != rodzina || p[1] != wariant)
				return 1;
			// function byte (FW1: high byte of the word), same bits: 0x01 erase history, 0x02.. resets B, C, D (seal), E, F, G
			int[] bityStatusu = { 0x0078, 0x0080, 0x0100, 0x0600, 0x0800, 0x3000 };
			for (int i = 0; i < 6 && !tylkoRadio; i++)
				if ((p[3] >> (i + 1) & 1) != 0)
					stan["STATUS"] = (int.Parse(Wartosc("STATUS")) & ~bityStatusu[i]).ToString();
			if ((p[3] & 0x08) != 0 && !tylkoRadio)
				stan["DOP"] = "-";
			if ((p[3] & 0x01) != 0 && !tylkoRadio)
				foreach (string pole in Blok2())
					stan[pole.Split(':')[0]] = "0";
			string sekcje = rodzina == 0x10 ? "SERIAL:4 RKR:13 RKP:13 WSP:4 OKRES:16 CZAS:7"
				: rodzina == 0x22 ? "SERIAL:4 RKR:14 RKP:14 WSP:4 KLUCZ:2 OKRES:16 PARAM:2 CZAS:7"
				: "SERIAL:4 KLUCZ:" + (wariant == 2 ? 16 : 2) + " RKR:14 RKP:14 WSP:4 OKRES:16 PARAM:" + (rodzina == 0x26 ? 4 : 2) + " CZAS:7";
			string[] lista = sekcje.Split(' ');
			int poz = 4;
			for (int i = 0; i < lista.Length; i++)
			{
				if ((p[2] >> (lista.Length - 1 - i) & 1) == 0)
					continue;
				string nazwa = lista[i].Split(':')[0];
				byte[] s = p.Skip(poz).Take(int.Parse(lista[i].Split(':')[1])).ToArray();
				poz += s.Length;
				if (!tylkoRadio || nazwa == "RKR" || nazwa == "RKP" || nazwa == "KLUCZ")
					Sekcja(nazwa, s, rodzina);
			}
			stan["DZMIANY"] = DateTime.Now.ToString("yyyy-MM-dd");
			return 0;
		}

		// Firmware change (mode 5, GE7Tool's own request "ogofwp"): [family][variant] as in the programming layout; 1 = unknown family.
		private static byte ZmienFirmware(byte[] p)
		{
			if (p.Length != 2 || Array.IndexOf(new byte[] { 0x10, 0x22, 0x26, 0x29 }, p[0]) < 0 || p[1] > 2)
				return 1;
			stan["FW"] = (p[0] >> 4) + "." + (p[0] & 0x0F);
			stan["WARIANT"] = p[1].ToString();
			return 0;
		}

		private static void Sekcja(string nazwa, byte[] s, byte rodzina)
		{
			switch (nazwa)
			{
				case "SERIAL":
					stan["SERIAL"] = rodzina >= 0x26 ? k.ByteToHexWithoutSpace(s.Reverse().ToArray()) : BitConverter.ToUInt32(s, 0).ToString("D8");
					break;
				case "KLUCZ":
					if (s.Length == 16)
						stan["AESKEY"] = k.ByteToHexWithoutSpace(s);
					else
						Ustaw("KLUCZ:W", U16(s, 0));
					break;
				case "RKR":
				case "RKP":
					// FW2.6/2.9: word S1/S2 + schedule; FW2.2: content byte + radio byte + schedule; FW1: content byte + schedule
					int h = s.Length - 12;
					Ustaw(nazwa + "_S:W", rodzina >= 0x26 ? U16(s, 0) : s[0]);
					if (rodzina == 0x22 && nazwa == "RKP")
						Ustaw("SZYFR:B", s[1]);
					string[] harmonogram = { "OKRES:R", "OD:H", "DO:H" };
					for (int i = 0; i < 3; i++)
						Ustaw(nazwa + "_" + harmonogram[i], U16(s, h + 2 * i));
					Ustaw(nazwa + "_DZOD:B", s[h + 6]);
					Ustaw(nazwa + "_DZDO:B", s[h + 7]);
					Ustaw(nazwa + "_MIES:M", U16(s, h + 8));
					Ustaw(nazwa + "_TYDZ:Y", s[h + 10]);
					Ustaw(nazwa + "_MOC:P", s[h + 11]);
					break;
				case "WSP":
					Ustaw("WMG:G", U16(s, 0));
					Ustaw("WMM:K", U16(s, 2));
					break;
				case "OKRES":
					Ustaw("DRP:D", U16(s, 0));
					Ustaw("DROR_D:B", s[4]);
					Ustaw("DZOR_D:B", s[5]);
					Ustaw("DROR_M:O", U16(s, 6));
					Ustaw("DZOR_M:O", U16(s, 8));
					Ustaw("DPW:M", U16(s, 10));
					Ustaw("DOL:M", U16(s, 12));
					Ustaw("DPT:M", U16(s, 14));
					break;
				case "PARAM":
					Ustaw("SLOWOKONF:W", U16(s, s.Length == 4 && Fw >= 2.7 ? 2 : 0));
					break;
				case "CZAS":
					int[] v = s.Select(b => (b >> 4) * 10 + (b & 0x0F)).ToArray();
					DateTime t = new DateTime(2000 + v[3], v[2], v[0], v[4], v[5], v[6]);
					stan["ZEGAR"] = ((int)(t - DateTime.Now).TotalSeconds).ToString();
					break;
			}
		}

		private static int U16(byte[] s, int i)
		{
			return s[i] | s[i + 1] << 8;
		}

		private static byte[] Slowo(int v)
		{
			return new[] { (byte)v, (byte)(v >> 8) };
		}

		private static double Liczba(string w)
		{
			return double.Parse(w.Replace(',', '.'), CultureInfo.InvariantCulture);
		}

		private static string Wartosc(string kod, string brak = "0")
		{
			string w;
			return stan.TryGetValue(kod, out w) ? w : brak;
		}

		private static void CzytajStan()
		{
			linie = File.ReadAllLines(plikStanu).ToList();
			stan = new Dictionary<string, string>();
			foreach (string l in linie)
				if (l.Contains("=") && !l.StartsWith("#"))
					stan[l.Substring(0, l.IndexOf('=')).Trim()] = l.Substring(l.IndexOf('=') + 1).Trim();
		}

		private static void ZapiszStan()
		{
			List<string> wynik = new List<string>();
			HashSet<string> zapisane = new HashSet<string>();
			foreach (string l in linie)
			{
				string kod = l.Contains("=") && !l.StartsWith("#") ? l.Substring(0, l.IndexOf('=')).Trim() : null;
				wynik.Add(kod != null && stan.ContainsKey(kod) ? kod + "=" + stan[kod] : l);
				if (kod != null)
					zapisane.Add(kod);
			}
			wynik.AddRange(stan.Keys.Where(kod => !zapisane.Contains(kod)).Select(kod => kod + "=" + stan[kod]));
			File.WriteAllLines(plikStanu, wynik);
			linie = wynik;
		}
	}
}
