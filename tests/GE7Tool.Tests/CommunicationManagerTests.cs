/*
 * Tests the communication manager directly, with no window involved. The first test feeds a
 * hand-built buffer of length-prefixed radio frames through ObslugaPrzerwania and checks which
 * frames reach which reading list, which ones replace earlier ones, and what stays in the buffer.
 * The second test opens the IR port on one end of a socat pty pair and plays the head on the other
 * end, answering the request with a reply whose CRC does not match. Ramka builds the frames,
 * ParaPty owns the pty pair and its socat process, and Czekaj waits for results that arrive
 * asynchronously.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	public class CommunicationManagerTests
	{
		/// <summary>
		/// xUnit creates a new class instance for each test, so each test gets its own manager with
		/// empty lists.
		/// </summary>
		private readonly CommunicationManager c = new CommunicationManager();

		/// <summary>
		/// Removes the spaces and prefixes the byte count as two hex digits, so each frame carries
		/// its own length in the buffer. For example, "01 02 03" becomes "03010203". The payload
		/// must have an even number of hex digits and fewer than 256 bytes.
		/// </summary>
		private static string Ramka(string tresc)
		{
			tresc = tresc.Replace(" ", "");
			return (tresc.Length / 2).ToString("X2") + tresc;
		}

		[Fact]
		public void RamkiRadiaTrafiajaNaListyIZastepujaStarszeTegoRodzaju()
		{
			// a and b differ only in their last data bytes, as do e1 and e2, so the later frame of
			// each pair is expected to replace the earlier one on the list.
			string a = Ramka("44B009 44444410 13 08 78 0F 00 11 01 02 03"), b = Ramka("44B009 44444410 13 08 78 0F 00 11 09 09 09");
			string e1 = Ramka("44B009 44444410 53 08 7A 21 00 00 20 AA BB"), e2 = Ramka("44B009 44444410 53 08 7A 22 00 00 20 CC DD");
			string rkr1 = Ramka("44B009 44444410 13 08 A0 13 00 00 05 06 07"), fw22 = Ramka("44B009 01000000 0C 08 A0 16 00 00 00 00 00");
			// obca differs from a in a single byte, and the assertion on listaOdczytow shows that
			// it is not kept there.
			string obca = Ramka("44B009 44444410 13 07 78 0F 00 11 01 02 03");
			// The trailing "0A44" announces 10 bytes but supplies only one, so the handler must
			// leave this incomplete frame in bufor (checked below).
			c.bufor = c.HexToByte(a + e1 + rkr1 + fw22 + obca + b + e2 + "0A44");
			c.buffer_injection = true;
			c.ObslugaPrzerwania();
			// Each record is the 8-digit number, a 19-character timestamp, and then the frame, so
			// Substring(27) (8 + 19) leaves only the frame.
			Assert.Equal(new[] { b, e2 }, c.listaOdczytow.Cast<string>().Select(w => w.Substring(27)));
			// The ID bytes 44444410 appear reversed as 10444444 at the start of the record.
			Assert.Matches(@"^10444444\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", c.listaOdczytow[0].ToString().Remove(27));
			// Both rkr1 and fw22 land on the RKR1 list, and fw22's ID 01000000 is shown as
			// 00000001.
			Assert.Equal(new[] { "10444444", "00000001" }, c.listaOdczytowRKR1.Cast<string>().Select(w => w.Substring(0, 8)));
			Assert.Equal(4, c.listaBezposrednia.Count);
			Assert.Equal("0A44", c.ByteToHexWithoutSpace(c.bufor));
			// ID starego firmware ponad 8 cyfr: nowsza ramka tez zastepuje starsza
			string duzy = Ramka("44B009 FFFFFFFF 0C 08 A0 16 00 00 00 00 00");
			// 0xFFFFFFFF is written as the 10-digit number 4294967295, and two identical frames
			// still leave one record.
			c.bufor = c.HexToByte(duzy + duzy);
			c.ObslugaPrzerwania();
			Assert.Single(c.listaOdczytowRKR1.Cast<string>(), w => w.StartsWith("4294967295"));

			// While blokadaStosu is set, the frame is held back. A later handler call with no new
			// data, after the flag is cleared, delivers it to listaOdczytowRKR3.
			c.blokadaStosu = true;
			c.bufor = c.HexToByte(Ramka("44B009 55555510 13 08 78 0F 00 17 01 02 03"));
			c.ObslugaPrzerwania();
			Assert.Empty(c.listaOdczytowRKR3);
			c.blokadaStosu = false;
			c.ObslugaPrzerwania();
			Assert.Equal("10555555", c.listaOdczytowRKR3[0].ToString().Substring(0, 8));
			// With rozmiarBufora at 1, a frame with a new ID does not join listaOdczytowRKR3,
			// which keeps its single record.
			c.rozmiarBufora = 1;
			c.bufor = c.HexToByte(Ramka("44B009 66666610 13 08 78 0F 00 17 01 02 03"));
			c.ObslugaPrzerwania();
			Assert.Single(c.listaOdczytowRKR3);
		}

		/// <summary>
		/// Creates two linked pseudo-terminals under /tmp with a random 8-hex-digit suffix. The
		/// code under test opens Blisko and the test opens Daleko. The constructor returns only
		/// once socat has created both links, and Dispose stops socat and deletes the links.
		/// </summary>
		private sealed class ParaPty : IDisposable
		{
			public readonly string Blisko = "/tmp/ge7t_" + Guid.NewGuid().ToString("N").Substring(0, 8), Daleko;
			private readonly Process socat;

			public ParaPty()
			{
				Daleko = Blisko + "_far";
				// raw,echo=0 passes bytes through unchanged and never echoes them back to the
				// sender.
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

		/// <summary>
		/// Polls up to 100 times, 50 ms apart (about 5 s), and then asserts the condition once
		/// more, so a timeout fails the test instead of hanging it.
		/// </summary>
		private static void Czekaj(Func<bool> warunek)
		{
			for (int i = 0; i < 100 && !warunek(); i++)
				Thread.Sleep(50);
			Assert.True(warunek());
		}

		[Fact]
		public void OdpowiedzIRZBlednymCRCDajeKomunikatBledu()
		{
			// A buffer size of 1 means each Write reaches the pty at once rather than waiting in
			// the stream's buffer.
			using (ParaPty para = new ParaPty())
			using (FileStream glowica = new FileStream(para.Daleko, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
			{
				c.PortNameIR = para.Blisko;
				Assert.True(c.OpenPortIR());
				c.TrybOdpowiedziIRReq = 3;
				c.wywolajIRREQ();
				byte[] zapytanie = new byte[5];
				// The request is 5 bytes long, and only its first three are compared.
				Assert.Equal(5, glowica.Read(zapytanie, 0, 5));
				Assert.Equal("04 53 03", c.ByteToHex(zapytanie.Take(3).ToArray()));
				// The checksum bytes of this reply do not match its content, so the manager should
				// set wyswietl_komunikatRTB and put the CRC error text in komunikatRTB.
				byte[] odpowiedz = c.HexToByte("0F 61 44444410 13 08 00 00 3412 3412 0000");
				glowica.Write(odpowiedz, 0, odpowiedz.Length);
				Czekaj(() => c.wyswietl_komunikatRTB);
				Assert.Contains("IR DATA CRC ERROR", c.komunikatRTB);
				Assert.True(c.ClosePortIR());
			}
		}
	}
}
