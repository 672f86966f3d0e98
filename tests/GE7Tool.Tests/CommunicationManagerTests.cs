using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	public class CommunicationManagerTests
	{
		private readonly CommunicationManager c = new CommunicationManager();

		private static string Ramka(string tresc)
		{
			tresc = tresc.Replace(" ", "");
			return (tresc.Length / 2).ToString("X2") + tresc;
		}

		[Fact]
		public void RamkiRadiaTrafiajaNaListyIZastepujaStarszeTegoRodzaju()
		{
			string a = Ramka("44B009 44444410 13 08 78 0F 00 11 01 02 03"), b = Ramka("44B009 44444410 13 08 78 0F 00 11 09 09 09");
			string e1 = Ramka("44B009 44444410 53 08 7A 21 00 00 20 AA BB"), e2 = Ramka("44B009 44444410 53 08 7A 22 00 00 20 CC DD");
			string rkr1 = Ramka("44B009 44444410 13 08 A0 13 00 00 05 06 07"), fw22 = Ramka("44B009 01000000 0C 08 A0 16 00 00 00 00 00");
			string obca = Ramka("44B009 44444410 13 07 78 0F 00 11 01 02 03");
			c.bufor = c.HexToByte(a + e1 + rkr1 + fw22 + obca + b + e2 + "0A44");
			c.buffer_injection = true;
			c.ObslugaPrzerwania();
			Assert.Equal(new[] { b, e2 }, c.listaOdczytow.Cast<string>().Select(w => w.Substring(27)));
			Assert.Equal(new[] { "10444444", "00000001" }, c.listaOdczytowRKR1.Cast<string>().Select(w => w.Substring(0, 8)));
			Assert.Equal(4, c.listaBezposrednia.Count);
			Assert.Equal("0A44", c.ByteToHexWithoutSpace(c.bufor));

			c.blokadaStosu = true;
			c.bufor = c.HexToByte(Ramka("44B009 55555510 13 08 78 0F 00 17 01 02 03"));
			c.ObslugaPrzerwania();
			Assert.Empty(c.listaOdczytowRKR3);
			c.blokadaStosu = false;
			c.ObslugaPrzerwania();
			Assert.Equal("10555555", c.listaOdczytowRKR3[0].ToString().Substring(0, 8));
		}

		[Fact]
		public void WpisListyToNumerCzasIRamkaAListaMaRozmiar()
		{
			c.DodajDoListy("10444444", new byte[] { 0x02, 0x44, 0xB0 }, 3, false, new DateTime(2024, 5, 6, 7, 8, 9));
			Assert.Equal("104444442024-05-06 07:08:090244B0", c.listaOdczytowRKR2[0]);
			Assert.Empty(c.listaBezposredniaRKR2);
			c.rozmiarBufora = 1;
			c.DodajDoListy("10444445", new byte[] { 0x02, 0x44, 0xB0 }, 3, true);
			Assert.Single(c.listaOdczytowRKR2);
		}

		[Fact]
		public void SzyfrowanieWlasneJestOdwracalneAKlucz0NicNieZmienia()
		{
			byte[] d = { 1, 2, 3, 4, 5, 6 };
			byte[] zaszyfrowane = c.encodeData(d, 5, 0x1234, 10444444);
			Assert.NotEqual(d, zaszyfrowane);
			Assert.Equal(d, c.decodeData(zaszyfrowane, 5, 0x1234, 10444444));
			Assert.NotEqual(d, c.decodeData(zaszyfrowane, 6, 0x1234, 10444444));
			Assert.Equal(d, c.encodeData(d, 5, 0, 10444444));
		}

		[Fact]
		public void RamkaOMSRozszyfrowanaZnanymKluczemIKluczemZListy()
		{
			byte[] klucz = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray(), id = { 0x44, 0x44, 0x44, 0x10 };
			byte[] jawne = Enumerable.Range(0, 32).Select(i => (byte)(i * 7)).ToArray();
			byte[] szyfr;
			using (Aes aes = Aes.Create())
			{
				aes.Padding = PaddingMode.None;
				szyfr = aes.CreateEncryptor(klucz, c.HexToByte("B009 44444410 53 08 2121212121212121")).TransformFinalBlock(jawne, 0, 32);
			}
			byte[] oczekiwane = jawne.Concat(new byte[] { 0xA1, 0xA2 }).ToArray();
			Assert.Equal(oczekiwane, c.decodeDataAES128(szyfr.Concat(new byte[] { 0xA1, 0xA2 }).ToArray(), 0x21, id, 0x53, 0x08, klucz));
			c.dodajKluczDoListy("10444444", klucz);
			Assert.Equal(oczekiwane, c.decodeDataAES128(szyfr.Concat(new byte[] { 0xA1, 0xA2 }).ToArray(), 0x21, id, 0x53, 0x08, null));
		}

		[Fact]
		public void DatyCzasyTemperaturyIMiesiaceWObieStrony()
		{
			Assert.Equal("2010-07-31", c.PodajDate(5332));
			Assert.Equal("2016-02-02", c.PodajDate(0x2021));
			Assert.Equal(5332, c.podajUIntDaty("2010-07-31"));
			Assert.Equal(16 << 9 | 60, c.podajUIntDaty("2016-03-01"));
			Assert.Equal("2016-03-01", c.PodajDate(c.podajUIntDaty("2016-03-01")));
			Assert.Equal("-", c.PodajDate(0xFFFF));
			Assert.Equal("11:40:00", c.PodajCzas(42000));
			Assert.Equal(0xFF38, c.Temperatura("-2,00"));
			foreach (ushort t in new ushort[] { 0x0834, 0xFF38, 0x8000 })
				Assert.Equal(t, c.Temperatura(c.wartoscTemperatury(t)));
			Assert.Equal("1,2,12", c.MiesiaceTransmisji(0x3803));
			Assert.Equal(0x0803, c.MiesiaceTransmisjiNaUInt16("1,2,12"));
			Assert.Equal(9, c.MiesiacTransmisji(0x0100));
		}

		[Fact]
		public void PlikKluczyZapisanyIWczytany()
		{
			string plik = Path.GetTempFileName();
			c.dodajKluczDoListy("10444444", Enumerable.Repeat((byte)0xAB, 16).ToArray());
			c.dodajKluczDoListy("10555555", new byte[16]);
			c.zapiszPlikKluczy(plik, new System.Collections.ArrayList { "10444444", "99999999" });
			string[] zapisane = { "10444444;" + string.Concat(Enumerable.Repeat("AB", 16)) };
			Assert.Equal(zapisane, File.ReadAllLines(plik));
			CommunicationManager inny = new CommunicationManager { PlikKluczyAES = plik };
			inny.wczytajPlikKluczy();
			inny.zapiszPlikKluczy();
			Assert.Equal(zapisane, File.ReadAllLines(plik));
			File.Delete(plik);
		}

		[Fact]
		public void HexZOdstepamiISklejony()
		{
			Assert.Equal(new byte[] { 0x19, 0x44, 0xB0, 0x09, 0x0A }, c.HexToByte("19 44 B0 090a"));
			Assert.Equal("19 44 B0", c.ByteToHex(new byte[] { 0x19, 0x44, 0xB0 }));
		}

		private sealed class ParaPty : IDisposable
		{
			public readonly string Blisko = "/tmp/ge7t_" + Guid.NewGuid().ToString("N").Substring(0, 8), Daleko;
			private readonly Process socat;

			public ParaPty()
			{
				Daleko = Blisko + "_far";
				socat = Process.Start("socat", "pty,raw,echo=0,link=" + Blisko + " pty,raw,echo=0,link=" + Daleko);
				Czekaj(() => File.Exists(Blisko) && File.Exists(Daleko));
			}

			public void Dispose()
			{
				socat.Kill();
				socat.WaitForExit();
				File.Delete(Blisko);
				File.Delete(Daleko);
			}
		}

		private static void Czekaj(Func<bool> warunek)
		{
			for (int i = 0; i < 100 && !warunek(); i++)
				Thread.Sleep(50);
			Assert.True(warunek());
		}

		[Fact]
		public void OdpowiedzIRZBlednymCRCDajeKomunikatBledu()
		{
			using (ParaPty para = new ParaPty())
			using (FileStream glowica = new FileStream(para.Daleko, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
			{
				c.PortNameIR = para.Blisko;
				Assert.True(c.OpenPortIR());
				c.TrybOdpowiedziIRReq = 3;
				c.wywolajIRREQ();
				byte[] zapytanie = new byte[5];
				Assert.Equal(5, glowica.Read(zapytanie, 0, 5));
				Assert.Equal("04 53 03", c.ByteToHex(zapytanie.Take(3).ToArray()));
				byte[] odpowiedz = c.HexToByte("0F 61 44444410 13 08 00 00 3412 3412 0000");
				glowica.Write(odpowiedz, 0, odpowiedz.Length);
				Czekaj(() => c.wyswietl_komunikatRTB);
				Assert.Contains("IR DATA CRC ERROR", c.komunikatRTB);
				Assert.True(c.ClosePortIR());
			}
		}

		[Fact]
		public void ProgramowanieIOdczytPrzezGlowiceZastepcza()
		{
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/IrHead"));
			string exe = Path.Combine(stubs, "bin/Debug/net48/IrHead.exe"), stan = Path.GetTempFileName();
			if (!File.Exists(exe))
				Process.Start("dotnet", "build -v q \"" + stubs + "\"").WaitForExit();
			File.Copy(Path.Combine(stubs, "allocator.txt"), stan, true);
			using (ParaPty para = new ParaPty())
			using (Process glowica = Process.Start(new ProcessStartInfo("mono", exe + " " + para.Daleko + " " + stan) { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				glowica.StandardOutput.ReadLine();
				c.PortNameIR = para.Blisko;
				Assert.True(c.OpenPortIR());
				// FW2.9 radio: new serial 12345678 + RKP every 30 min, 7:00-19:00, days 1-31, all months, daily, 10 dBm
				c.daneProgramowania = c.HexToByte("29 00 90 00 78563412 0000 0F00 3831 9685 01 1F FF0F 06 C5");
				c.TrybOdpowiedziIRReq = 1;
				c.wywolajIRREQ();
				Czekaj(() => c.odczytaj_nr_zaprogramowanego_radia);
				Assert.Equal("12345678", c.nr_zaprogramowanego_radia);
				Assert.Equal("31.40", c.ATK.Replace(',', '.'));
				c.TrybOdpowiedziIRReq = 4;
				c.wywolajIRREQ();
				Czekaj(() => c.wyswietl_komunikatRTB);
				glowica.Kill();
				glowica.WaitForExit();
				List<string> wartosci = c.komunikatRTB.Split('\n').Where(l => l.Length > 0).Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).ToList();
				Assert.Equal(200, wartosci.Count);
				Assert.Equal(new[] { "12345678", "OK" }, new[] { wartosci[0], wartosci[2] });
				Assert.Equal(new[] { "30", "07:00:00", "18:59:56", "1", "31", "1,2,3,4,5,6,7,8,9,10,11,12" }, wartosci.Skip(56).Take(6));
				Assert.Equal("10 dBm", wartosci[63]);
				Assert.Equal("398.2", wartosci[124].Replace(',', '.'));
				Assert.Contains("SERIAL=12345678", File.ReadAllLines(stan));
			}
			File.Delete(stan);
		}
	}
}
