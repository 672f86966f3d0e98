// Stand-in for the USB radio transceiver (Amber / Radiocraft wM-Bus receiver) with GE7 heat-cost allocators around it:
// no real dongle or allocator can be had here. It writes, on a pseudo-terminal, the telegrams that the allocators named
// in an input file would send (frame layout: comment of przypiszPojedynczyOdczytDoListy, src/frmMain.Dekodowanie.cs;
// on the wire [L][frame], no CRC), one after another with a short pause, over and over (Ctrl+C ends).
// Bytes the program writes (0x37 probes) are read and dropped.
// Usage: mono RadioTransceiver.exe <pty> <input-file> [.keys file] [pause ms]   (start.sh makes the socat pair).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using PCComm;

namespace RadioTransceiver
{
	internal class Program
	{
		private static readonly CommunicationManager k = new CommunicationManager();

		// pola pakietow FW < 2.6 (RKP, RKR1, RKR2, RKR3) i komunikatow FW 2.6-2.9 typu 1..8, jak w frmMain.Dekodowanie.cs
		private static readonly string[] fw22 = { "Status Czas C UCN UCN1 UCN2 STO STON STON1 STON2 DOP Okres",
			"U DRZU STKU STOU LTU TTU16 TKU21 TKU28 TKU35 MaxATK MaxATKData", Seria("UC"), Seria("STO") };
		private static readonly string[] fw26 = { "Status Czas U STOU STO STKU TTU16 TKU21 TKU28 TKU35 STON2 UCN1 C Okres",
			"Status Czas U STOU C STO STKU TTU16 MaxATK MaxATKData DRZA DOP Okres iRU1",
			"Status Czas U STOU C STO UCN STON UCN1 UCN2 STON1 STON2 DOP Okres",
			"Status Czas U STOU STKU TTU16 TKU21 TKU28 TKU35 MaxATK MaxATKData DRZU DOP LTU iRU1",
			"Status Czas U STOU C STO UCN STON TT16 TKU21 TKU28 TKU35 DOP LTU iRU1",
			"Status Czas U STOU C STO UCN STON UCN1 UCN2 STON1 STON2 STKU TT16 DOP", fw22[2], fw22[3] };

		private static string Seria(string nazwa)
		{
			return string.Join(" ", Enumerable.Range(13, 12).Select(i => nazwa + i));
		}

		private static void Main(string[] args)
		{
			Dictionary<string, byte[]> klucze = new Dictionary<string, byte[]>();
			if (args.Length > 2 && File.Exists(args[2]))
				foreach (string[] p in File.ReadAllLines(args[2]).Select(l => l.Split(';')).Where(p => p.Length == 2))
					klucze[p[0].Trim()] = k.HexToByte(p[1].Trim());
			int pauza = args.Length > 3 ? int.Parse(args[3]) : 300;
			List<byte[]> ramki = new List<byte[]>();
			foreach (string linia in File.ReadAllLines(args[1]).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#'))
			{
				try
				{
					ramki.Add(Ramka(linia, klucze, (byte)ramki.Count));
				}
				catch (Exception e)
				{
					Console.WriteLine("RadioTransceiver: skipped \"" + linia + "\": " + e.Message);
				}
			}
			using (FileStream wyjscie = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
			using (FileStream wejscie = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				new Thread(() => { byte[] b = new byte[64]; while (wejscie.Read(b, 0, b.Length) > 0) { } }) { IsBackground = true }.Start();
				// jak nadajace podzielniki: ramki po kolei, w kolko (wypis tylko pierwszej rundy)
				for (int runda = 0; ; runda++)
					foreach (byte[] r in ramki)
					{
						Thread.Sleep(pauza);
						wyjscie.Write(r, 0, r.Length);
						wyjscie.Flush();
						if (runda == 0)
							Console.WriteLine("RadioTransceiver: " + k.ByteToHex(r));
					}
			}
		}

		// linia: numer;firmware;pakiet;nazwa=wartosc;...  (opis w przyklad.txt)
		private static byte[] Ramka(string linia, Dictionary<string, byte[]> klucze, byte acc)
		{
			string[] czesci = linia.Split(';');
			string sn = czesci[0].Trim();
			Dictionary<string, string> w = czesci.Skip(3).Select(c => c.Split(new[] { '=' }, 2)).ToDictionary(c => c[0].Trim(), c => c[1].Trim());
			bool oms = czesci[1].StartsWith("OMS");
			double fw = oms ? (czesci[1].Length > 3 ? double.Parse(czesci[1].Substring(3), CultureInfo.InvariantCulture) : 2.9) : double.Parse(czesci[1], CultureInfo.InvariantCulture);
			ushort klucz = w.ContainsKey("klucz") ? ushort.Parse(w["klucz"]) : (ushort)0;
			byte licznik = w.ContainsKey("licznik") ? byte.Parse(w["licznik"]) : (byte)0;
			uint numer = uint.Parse(sn);
			int typ;
			string[] pola;
			if (fw < 2.6)
			{
				int rodzaj = Array.IndexOf(new[] { "RKP", "RKR1", "RKR2", "RKR3" }, czesci[2].Trim());
				typ = new[] { 0x13, 0x16, 0x17, 0x18 }[rodzaj];
				pola = fw22[rodzaj].Split(' ');
			}
			else
			{
				typ = Convert.ToInt32(czesci[2].Trim(), 16);
				pola = fw26[(typ & 0x0F) - 1].Split(' ');
			}
			List<byte> dane = new List<byte> { (byte)typ, (byte)(licznik | (fw < 2.6 ? 0 : (typ & 0x0F) << 4)) };
			foreach (string pole in pola)
			{
				byte[] d = Pole(pole, w.ContainsKey(pole) ? w[pole] : null, fw >= 2.6);
				bool jawne = pole == "TT16" || pole == "DRZA" || pole == "iRU1" || d.Length == 3;
				dane.AddRange(!oms && klucz != 0 && !jawne ? k.encodeData(d, licznik, klucz, numer) : d);
			}
			byte[] id = fw < 2.6 ? BitConverter.GetBytes(numer) : k.HexToByte(sn).Reverse().ToArray();
			byte wersja = (byte)(Math.Round((fw - 1) * 10) + (klucz != 0 || oms ? 0x40 : 0));
			List<byte> ramka = new List<byte> { 0x44, 0xB0, 0x09 };
			ramka.AddRange(id);
			ramka.Add(wersja);
			ramka.Add(0x08);
			if (oms)
			{
				dane.InsertRange(0, new byte[] { 0x2F, 0x2F });
				while (dane.Count % 16 != 0)
					dane.Add(0x2F);
				byte[] kluczAES = w.ContainsKey("aes") ? k.HexToByte(w["aes"]) : klucze[sn];
				using (Aes aes = Aes.Create())
				{
					aes.Mode = CipherMode.CBC;
					aes.Padding = PaddingMode.None;
					byte[] iv = new byte[] { 0xB0, 0x09 }.Concat(id).Concat(new byte[] { wersja, 0x08 }).Concat(Enumerable.Repeat(acc, 8)).ToArray();
					byte[] szyfr = aes.CreateEncryptor(kluczAES, iv).TransformFinalBlock(dane.ToArray(), 0, dane.Count);
					ramka.AddRange(new byte[] { 0x7A, acc, 0x00, (byte)(dane.Count / 16 << 4), 0x05 });
					ramka.AddRange(szyfr);
				}
			}
			else
			{
				ramka.AddRange(fw < 2.6 ? new byte[] { 0xA0 } : new byte[] { 0x78, 0x0F, 0x00 });
				ramka.AddRange(dane);
			}
			ramka.Insert(0, (byte)ramka.Count);
			return ramka.ToArray();
		}

		// wartosc pola w bajtach ramki (LSB pierwszy); brak wartosci = zera (historia 3 B: FF FF FF)
		private static byte[] Pole(string pole, string s, bool fw26)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			if (pole == "Czas")
			{
				DateTime t = s == null ? new DateTime(2000, 1, 1) : DateTime.ParseExact(s, "yyyy-MM-dd HH:mm:ss", c);
				return Slowo(s == null ? 0 : k.podajUIntDaty(t.ToString("yyyy-MM-dd", c))).Concat(Slowo((int)t.TimeOfDay.TotalSeconds / 2)).ToArray();
			}
			if (pole == "Okres")
			{
				// d1.m1-d2.m2, np. 1.9-31.8
				int[] o = s == null ? new int[4] : s.Split('.', '-').Select(int.Parse).ToArray();
				return new byte[] { (byte)o[0], (byte)o[2] }.Concat(Slowo(s == null ? 0 : 1 << (o[1] - 1))).Concat(Slowo(s == null ? 0 : 1 << (o[3] - 1))).ToArray();
			}
			if (fw26 && pole.StartsWith("UC") && char.IsDigit(pole[2]))
				return s == null ? new byte[] { 0xFF, 0xFF, 0xFF } : BitConverter.GetBytes((int)Math.Round(double.Parse(s, c) * 100)).Take(3).ToArray();
			if (s == null)
				return new byte[2];
			if (pole == "Status" || pole == "TTU16" || pole == "TT16" || pole == "iRU1")
				return Slowo(Convert.ToUInt16(s, s.StartsWith("0x") ? 16 : 10));
			if (pole == "DOP" || pole.StartsWith("DRZ") || pole == "MaxATKData")
				return Slowo(k.podajUIntDaty(s));
			if (pole == "LTU" || pole.StartsWith("TKU"))
				return Slowo(int.Parse(s) / 2);
			if (pole == "C" || pole == "U" || pole.StartsWith("UC"))
				return Slowo((int)Math.Round(double.Parse(s, c) * 10));
			return Slowo(k.Temperatura(s));
		}

		private static byte[] Slowo(int v)
		{
			return new byte[] { (byte)v, (byte)(v >> 8) };
		}
	}
}
