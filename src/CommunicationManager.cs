/*
 * Drives two serial links and keeps the readings the rest of the program shows. A timer, started
 * by the first successful open, polls both ports. Radio bytes are gathered in bufor, split into
 * length-prefixed frames and queued in stos with their arrival time. Unless a flag holds the
 * queue, those frames are then sorted into one of four reading lists keyed by serial number. On
 * the IR link, Wyslij builds each request and records the awaited mode in trybIR; OdbierzIR
 * collects the reply in buforIR, and AnalizujIR checks it and turns it into fields and flags that
 * the UI thread reads. When DisplayWindow has a handle, both paths run on its thread through
 * BeginInvoke, and the remaining members convert hex, dates, temperatures and month masks, compute
 * the CRC and manage AES keys and their file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PCComm
{
	public static class JezykKomunikacji
	{
		public const int polski = 0, angielski = 1, wloski = 2, francuski = 3, hiszpanski = 4, czeski = 5, turecki = 6, slowacki = 7;
	}

	// Nadajnik-odbiornik radiowy (surowe ramki wM-Bus, najpierw L) i łącze z głowicą IR; oba porty 9600 8N1, odpytywane co 50 ms.
	public class CommunicationManager
	{
		public enum TransmissionType { Text, Hex }
		/// <summary>
		/// Chooses how Wyswietl echoes each radio frame: Hex as spaced hex pairs, Text as
		/// Encoding.Default characters.
		/// </summary>
		public TransmissionType CurrentTransmissionType { get; set; }

		public string PortName = "", PortNameIR = "";
		/// <summary>
		/// DisplayWindow is both the log target and the window whose thread runs radio and IR
		/// analysis.
		/// </summary>
		public RichTextBox DisplayWindow, DisplayIRWindow;
		public SerialPort comPortIR = new SerialPort();
		private SerialPort comPort = new SerialPort();
		/// <summary>
		/// A single timer serves both ports. The first successful Otworz creates it and it keeps
		/// running, since Odpytaj checks IsOpen on each tick.
		/// </summary>
		private System.Threading.Timer zegar;
		/// <summary>
		/// Holds 1 while a radio pass is queued on the UI thread. It is set with
		/// Interlocked.Exchange so that overlapping timer ticks never queue a second pass.
		/// </summary>
		private int obslugaZlecona;
		public int typRadia;

		/// <summary>
		/// Raw radio bytes that do not yet form a complete frame; the first byte is the frame's L
		/// field.
		/// </summary>
		public byte[] bufor = new byte[0];
		/// <summary>
		/// When set, the next ObslugaPrzerwania pass skips reading the port and only splits what is
		/// already in bufor; that pass also clears it.
		/// </summary>
		public bool buffer_injection;
		/// <summary>
		/// ostatnioOdebranyPojedynczyPakiet is the time of the last radio read, used to drop stale
		/// partial frames; OstatniaWrzuta is the time of the last entry added to a list.
		/// </summary>
		public DateTime ostatnioOdebranyPojedynczyPakiet, OstatniaWrzuta;
		public ArrayList listaOdczytow = new ArrayList(), listaOdczytowRKR1 = new ArrayList(), listaOdczytowRKR2 = new ArrayList(), listaOdczytowRKR3 = new ArrayList();
		public ArrayList listaBezposrednia = new ArrayList(), listaBezposredniaRKR1 = new ArrayList(), listaBezposredniaRKR2 = new ArrayList(), listaBezposredniaRKR3 = new ArrayList();
		/// <summary>
		/// Upper bound on entries in each reading list; once a list holds this many, DodajDoListy
		/// drops new entries.
		/// </summary>
		public int rozmiarBufora = 2000;
		/// <summary>
		/// blokadaStosu or OdczytZapisBufora keep received frames waiting in stos instead of
		/// sorting them into the lists. wrzucajWszystko makes PrzydzielRamke append without
		/// replacing older entries.
		/// </summary>
		public bool blokadaStosu, OdczytZapisBufora, wrzucajWszystko, czekboks, pobierajZProgramowania;
		public bool pokazuj27jako26 = true, ZamianaBlednychDanychDo23 = true;
		/// <summary>
		/// Frames cut from bufor, with their arrival time, waiting for PrzydzielRamke. It is also
		/// the lock object for the whole radio pass.
		/// </summary>
		private List<KeyValuePair<DateTime, byte[]>> stos = new List<KeyValuePair<DateTime, byte[]>>();

		public int wybranyJezyk;
		public bool TrybAdministrator, TrybSuperAdministrator, ProszeWylaczycAutomatyke, _OMS, _Opto;

		public byte TrybOdpowiedziIRReq;
		public bool odczytDanychUzytkowych;
		/// <summary>
		/// buforIR collects raw IR reply bytes since the last request; IRData1 and IRData2 keep the
		/// two blocks of the last readout.
		/// </summary>
		public byte[] buforIR = new byte[0], IRData1 = new byte[0], IRData2 = new byte[0];
		public string komunikatRTB = "";
		public bool wyswietl_komunikatRTB;
		public string nr_zaprogramowanego_radia = "";
		public bool odczytaj_nr_zaprogramowanego_radia;
		public string ATK, ATT;
		public bool zlaWersjaUrzadzenia, KonfiguracjaWspolczynnikow, KasowanieAlarmuOtwarcia;
		public double KonfiguracjaWspolczynnikowWMG = 1.0, KonfiguracjaWspolczynnikowWMM = 1.0;
		public byte[] daneProgramowania = new byte[0];
		/// <summary>
		/// IR mode whose reply is awaited. 0 means no request is pending, and incoming IR bytes are
		/// then left unanalysed.
		/// </summary>
		private byte trybIR;
		/// <summary>
		/// AES key written into the last configuration request, or null when none was. It is copied
		/// to kluczUzytyDoOstatniegoZaprogramowania only when the device acknowledges.
		/// </summary>
		private byte[] kluczWyslany;

		public string ostatnioZaprogramowanyOMSserialNo;
		public byte[] kluczUzytyDoOstatniegoZaprogramowania;
		public string PlikKluczyAES = "";
		public bool indywidualneKluczeAES;
		public byte[] AES_Key = new byte[16];
		public ushort DecodeKey;
		/// <summary>
		/// Per-device keys; decodeDataAES128 looks them up by the serial written as hex, most
		/// significant byte first.
		/// </summary>
		private SortedDictionary<string, byte[]> kluczeAES = new SortedDictionary<string, byte[]>();
		private ushort[] tablicaCRC;

		public CommunicationManager()
		{
			// The CRC table must exist before any frame is built or checked, so it is filled here.
			przygotujTabliceCRC();
		}

		#region porty

		public void SetPortNameValues(ComboBox lista)
		{
			// Refills the combo box with the port names the system reports now, dropping earlier
			// entries.
			lista.Items.Clear();
			foreach (string nazwa in SerialPort.GetPortNames())
				lista.Items.Add(nazwa);
		}

		public bool OpenPort()
		{
			// Old bytes are dropped so a partial frame from a previous session cannot be merged
			// with new data.
			bufor = new byte[0];
			return Otworz(comPort, PortName);
		}

		public bool ClosePort()
		{
			return Zamknij(comPort);
		}

		public bool PortIsClosed()
		{
			return !comPort.IsOpen;
		}

		public bool OpenPortIR()
		{
			return Otworz(comPortIR, PortNameIR);
		}

		public bool ClosePortIR()
		{
			return Zamknij(comPortIR);
		}

		public bool PortIRIsClosed()
		{
			return !comPortIR.IsOpen;
		}

		public void WriteData(byte[] data, int count)
		{
			// Writes straight to the radio port; a closed port throws here, whereas Wyslij returns
			// silently.
			comPort.Write(data, 0, count);
		}

		/// <summary>
		/// Closing first lets the same SerialPort object switch to another name. Any failure is
		/// shown in the display window and returns false, and the polling timer is started only
		/// after a successful open.
		/// </summary>
		private bool Otworz(SerialPort port, string nazwa)
		{
			try
			{
				if (port.IsOpen)
					port.Close();
				port.PortName = nazwa;
				try
				{
					// On Mono an IOException falls back to OtworzBezDTR. If that returns false or
					// throws, the filter fails and the IOException reaches the outer catch.
					port.Open();
				}
				catch (IOException) when (Type.GetType("Mono.Runtime") != null && OtworzBezDTR(port))
				{
					// otwarty bez DTR (pseudoterminal)
				}
			}
			catch (Exception ex)
			{
				Wyswietl(nazwa + ": " + ex.Message + "\n");
				return false;
			}
			if (zegar == null)
				zegar = new System.Threading.Timer(Odpytaj, null, 50, 50);
			return true;
		}

		// SerialPort.Open w Mono ustawia DTR, czego pseudoterminal (socat) odmawia: strumień budowany tak samo, bez tego kroku.
		private static bool OtworzBezDTR(SerialPort port)
		{
			BindingFlags bf = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
			Type typ = typeof(SerialPort).Assembly.GetType("System.IO.Ports.SerialPortStream");
			// Opens the device through Mono's private helper; a negative descriptor means failure,
			// and the caller's IOException is then reported.
			int fd = (int)typ.GetMethod("open_serial", bf).Invoke(null, new object[] { port.PortName });
			if (fd < 0)
				return false;
			typ.GetMethod("set_attributes", bf).Invoke(null, new object[] { fd, port.BaudRate, port.Parity, port.DataBits, port.StopBits, port.Handshake });
			// GetUninitializedObject skips the stream constructor, so every field stays zero until
			// assigned below; for that reason both timeouts are set to infinite explicitly.
			object strumien = FormatterServices.GetUninitializedObject(typ);
			typ.GetField("fd", bf).SetValue(strumien, fd);
			typ.GetField("read_timeout", bf).SetValue(strumien, SerialPort.InfiniteTimeout);
			typ.GetField("write_timeout", bf).SetValue(strumien, SerialPort.InfiniteTimeout);
			typeof(SerialPort).GetField("stream", bf).SetValue(port, strumien);
			typeof(SerialPort).GetField("is_open", bf).SetValue(port, true);
			return true;
		}

		private bool Zamknij(SerialPort port)
		{
			// IOException during close is ignored. The result is the port's actual state
			// afterwards, so false means it is still open.
			try
			{
				if (port.IsOpen)
					port.Close();
			}
			catch (IOException)
			{
			}
			return !port.IsOpen;
		}

		private void Odpytaj(object stan)
		{
			// Runs on a thread-pool thread, and ticks may overlap, so both paths lock. Radio work
			// is requested when bytes are waiting, or when frames held in stos can be released
			// because both hold flags are clear.
			try
			{
				if ((comPort.IsOpen && comPort.BytesToRead > 0) || (stos.Count > 0 && !blokadaStosu && !OdczytZapisBufora))
					ZlecObsluge();
				if (comPortIR.IsOpen && comPortIR.BytesToRead > 0)
					OdbierzIR();
			}
			catch (Exception)
			{
				// port, który zniknął: zgłasza go użytkownikowi WriteData podtrzymujące połączenie
			}
		}

		// Listy czyta wątek interfejsu, więc radio jest obsługiwane w nim, gdy okno jest znane.
		private void ZlecObsluge()
		{
			RichTextBox okno = DisplayWindow;
			// Without a window handle the pass runs on the timer thread.
			if (okno == null || !okno.IsHandleCreated)
				ObslugaPrzerwania();
			else if (Interlocked.Exchange(ref obslugaZlecona, 1) == 0)
				okno.BeginInvoke(new MethodInvoker(delegate
				{
					// Cleared before the pass, so a tick arriving during the pass can queue the
					// next one.
					obslugaZlecona = 0;
					ObslugaPrzerwania();
				}));
		}

		private void Wyswietl(string tekst)
		{
			// Appends text on the UI thread; when no window handle exists, the text is dropped.
			RichTextBox okno = DisplayWindow;
			if (okno != null && okno.IsHandleCreated)
				okno.BeginInvoke(new MethodInvoker(delegate
				{
					okno.AppendText(tekst);
					okno.ScrollToCaret();
				}));
		}

		#endregion

		#region radio

		public void ObslugaPrzerwania()
		{
			// The whole pass runs under this lock, so a timer-thread pass and a UI-thread pass
			// cannot interleave on bufor or stos.
			lock (stos)
			{
				if (!buffer_injection && comPort.IsOpen && comPort.BytesToRead > 0)
				{
					byte[] nowe = new byte[comPort.BytesToRead];
					int ile = comPort.Read(nowe, 0, nowe.Length);
					if (DateTime.Now - ostatnioOdebranyPojedynczyPakiet > TimeSpan.FromSeconds(1))
						bufor = new byte[0]; // niedokończona ramka sprzed przerwy: resynchronizacja
					ostatnioOdebranyPojedynczyPakiet = DateTime.Now;
					bufor = Polacz(bufor, subArray(nowe, 0, ile));
				}
				buffer_injection = false;
				// A frame is complete when bufor holds L+1 bytes. With bufor[0] = 0x2E (46), the
				// loop waits for 47 bytes, cuts them, and keeps any surplus for the next frame.
				while (bufor.Length > 0 && bufor.Length > bufor[0])
				{
					byte[] ramka = subArray(bufor, 0, bufor[0] + 1);
					bufor = subArray(bufor, ramka.Length, bufor.Length - ramka.Length);
					Wyswietl((CurrentTransmissionType == TransmissionType.Hex ? ByteToHex(ramka) : Encoding.Default.GetString(ramka)) + "\n");
					stos.Add(new KeyValuePair<DateTime, byte[]>(DateTime.Now, ramka));
				}
				// Held frames stay in stos. Odpytaj keeps requesting passes until the flags clear,
				// and the frames are then sorted with their original arrival times.
				if (blokadaStosu || OdczytZapisBufora)
					return;
				foreach (KeyValuePair<DateTime, byte[]> r in stos)
					PrzydzielRamke(r.Value, r.Key);
				stos.Clear();
			}
		}

		// Zasady wczytajZTXT: lista wg firmware i typu pakietu; nowy wpis zastępuje starszy tego samego podzielnika i rodzaju.
		private void PrzydzielRamke(byte[] b, DateTime czas)
		{
			// Frames failing the length check or any fixed header byte are ignored and reach no
			// list.
			if (b.Length < 15 || b[1] != 0x44 || b[2] != 0xB0 || b[3] != 0x09 || b[9] != 0x08)
				return;
			int wersja = b[8] & 0x1F, lista = 0, poz = 14; // poz: bajt porównywany ze starszym wpisem, -1: tylko numer
			string sn;
			// Old firmware: the serial comes from bytes 7..4 as decimal. Byte 11 = 0x13 goes to
			// list 1; 0x16, 0x17 and 0x18 go to lists 2, 3 and 4, where only the serial decides
			// which entry is replaced.
			if (wersja < 0x10)
			{
				sn = NrSeryjny(b[7], b[6], b[5], b[4]);
				if (b[11] == 0x13)
					lista = 1;
				else if (b[11] >= 0x16 && b[11] <= 0x18)
				{
					lista = b[11] - 0x14;
					poz = -1;
				}
			}
			else if (wersja <= 0x13)
			{
				// Firmware 0x10 to 0x13: the serial is hex. A set 0x40 bit in byte 8 selects list
				// 1; otherwise the type byte decides, at offset 13 when byte 10 is 0x78, else at
				// 11.
				sn = ByteToHexWithoutSpace(new byte[] { b[7], b[6], b[5], b[4] });
				if ((b[8] & 0x40) != 0)
					lista = 1;
				else
				{
					poz = b[10] == 0x78 ? 13 : 11;
					int typ = b[poz];
					// High nibble 1 or 3 with low nibble 1..8 maps pairs onto lists. 0x35 has low
					// nibble 5, and (5+1)/2 = 3, so it goes to list 3 (listaOdczytowRKR2); 0x12
					// gives list 1.
					if ((typ >> 4 == 1 || typ >> 4 == 3) && (typ & 0x0F) >= 1 && (typ & 0x0F) <= 8)
						lista = ((typ & 0x0F) + 1) / 2;
				}
			}
			else
				return;
			if (lista == 0)
				return;
			ArrayList l = Lista(lista, false);
			int indeks = -1;
			// Entries store frame byte i as two hex chars at sn.Length + 19 + 2i, after the
			// 19-char timestamp; with poz = 14 and an 8-digit serial, the compared pair starts at
			// offset 55. With poz < 0 the loop runs on and the last matching entry wins, and with
			// wrzucajWszystko nothing is replaced.
			for (int j = 0; j < l.Count && !wrzucajWszystko; j++)
			{
				string wpis = l[j].ToString();
				if (WpisNumeru(wpis, sn) && (poz < 0 || wpis.Substring(sn.Length + 19 + 2 * poz, 2) == b[poz].ToString("X2")))
				{
					indeks = j;
					if (poz >= 0)
						break;
				}
			}
			// At most one entry is removed. This also frees room in a full list, so a replacement
			// is added even at rozmiarBufora.
			if (indeks > -1)
				l.RemoveAt(indeks);
			DodajDoListy(sn, b, lista, true, czas);
		}

		private ArrayList Lista(int nr, bool bezposrednia)
		{
			ArrayList[] listy = { listaOdczytow, listaOdczytowRKR1, listaOdczytowRKR2, listaOdczytowRKR3,
				listaBezposrednia, listaBezposredniaRKR1, listaBezposredniaRKR2, listaBezposredniaRKR3 };
			// Numbers 1..4 select the reading list, or with bezposrednia the matching direct list;
			// any other number throws IndexOutOfRangeException.
			return listy[nr - 1 + (bezposrednia ? 4 : 0)];
		}

		public void DodajDoListy(string sn, byte[] frame, int list, bool live)
		{
			DodajDoListy(sn, frame, list, live, DateTime.Now);
		}

		// live: ramka właśnie odebrana, więc trafia też na listę bezpośrednią przeglądaną przez interfejs
		public void DodajDoListy(string sn, byte[] frame, int list, bool live, DateTime time)
		{
			ArrayList lista = Lista(list, false);
			// A full list rejects the entry, and the direct list and OstatniaWrzuta then stay
			// unchanged too.
			if (lista.Count >= rozmiarBufora)
				return;
			// Serial, invariant timestamp and unspaced hex frame are joined with no separator;
			// WpisNumeru and PrzydzielRamke rely on these fixed widths.
			string wpis = sn + time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + ByteToHexWithoutSpace(frame);
			lista.Add(wpis);
			if (live)
				Lista(list, true).Add(wpis);
			OstatniaWrzuta = time;
		}

		#endregion

		#region IR

		public void wywolajIRREQ()
		{
			// The reply is interpreted by AnalizujIR according to the mode stored here.
			Wyslij(TrybOdpowiedziIRReq);
		}

		// Zmiana firmware ("ogofwp"): tryb 5 z danymi [rodzina][wariant] wybranymi do programowania, własny wybór tego projektu.
		public void wywolajZmianeFirmwareOGO()
		{
			Wyslij(5);
		}

		// żądanie: [L][0x53][tryb][dane][CRC16 starszy, młodszy], L = liczba bajtów po L
		private void Wyslij(byte tryb)
		{
			if (!comPortIR.IsOpen)
				return;
			// Modes 1 and 2 carry the configuration, and mode 5 carries the first two bytes of
			// daneProgramowania (0xFF where missing). Other modes carry nothing, so mode 4 gives a
			// 5-byte request with L = 4.
			byte[] dane = tryb == 1 || tryb == 2 ? DaneKonfiguracji() : tryb == 5 ? subArray(daneProgramowania, 0, 2) : new byte[0];
			byte[] ramka = new byte[dane.Length + 5];
			ramka[0] = (byte)(ramka.Length - 1);
			ramka[1] = 0x53;
			ramka[2] = tryb;
			dane.CopyTo(ramka, 3);
			CRC16(subArray(ramka, 0, ramka.Length - 2)).CopyTo(ramka, ramka.Length - 2);
			// buforIR is cleared and trybIR set together under the port lock, so OdbierzIR never
			// analyses leftover bytes against the new mode.
			lock (comPortIR)
			{
				buforIR = new byte[0];
				trybIR = tryb;
				comPortIR.Write(ramka, 0, ramka.Length);
			}
		}

		// Układ AktualizujDaneProgramowania (rodzina, wariant, id konfiguracji, id funkcji, sekcje), odbudowany przez
		// KonfigurujPodzielnik tuż przed wysłaniem; klucz OMS jest wpisywany tutaj. Same współczynniki albo kasowanie alarmu
		// wysyłają ten sam nagłówek tylko z tą sekcją albo funkcją.
		private byte[] DaneKonfiguracji()
		{
			// Works on a copy, so the key written below never stays in daneProgramowania.
			byte[] p = (byte[])daneProgramowania.Clone();
			// Reset on every call, so only a request that really carries a key leaves one for
			// AnalizujIR to record.
			kluczWyslany = null;
			if (p.Length < 4)
				return p;
			bool fw1 = p[0] == 0x10;
			// Alarm reset wins over coefficient setup when both flags are set.
			if (KasowanieAlarmuOtwarcia)
				return new byte[] { p[0], p[1], 0x00, 0x08 };
			if (KonfiguracjaWspolczynnikow)
			{
				// Coefficients are sent little-endian in fixed point. WMM and, for family 0x26,
				// WMG use 1024 per unit, so 1.5 becomes 1536 = 0x0600, sent as 00 06; families
				// 0x10 and 0x22 scale WMG by 256.
				ushort wmg = (ushort)Math.Round(KonfiguracjaWspolczynnikowWMG * (fw1 || p[0] == 0x22 ? 256 : 1024));
				ushort wmm = (ushort)Math.Round(KonfiguracjaWspolczynnikowWMM * 1024);
				return new byte[] { p[0], p[1], (byte)(fw1 ? 0x04 : p[0] == 0x22 ? 0x10 : 0x08), 0, (byte)wmg, (byte)(wmg >> 8), (byte)wmm, (byte)(wmm >> 8) };
			}
			// A key is inserted only for OMS devices with p[1] = 2, family 0x26 or above and bit
			// 0x40 of p[2]. Bit 0x80 moves it from offset 4 to 8, and p must hold 16 bytes from
			// there.
			if (_OMS && p[1] == 2 && p[0] >= 0x26 && (p[2] & 0x40) != 0)
			{
				kluczWyslany = (byte[])AES_Key.Clone();
				// With individual keys, each request gets 16 fresh random bytes instead of the
				// shared AES_Key; callers learn them only through kluczWyslany.
				if (indywidualneKluczeAES)
					using (RandomNumberGenerator los = RandomNumberGenerator.Create())
						los.GetBytes(kluczWyslany);
				kluczWyslany.CopyTo(p, (p[2] & 0x80) != 0 ? 8 : 4);
			}
			return p;
		}

		private void OdbierzIR()
		{
			lock (comPortIR)
			{
				byte[] nowe = new byte[comPortIR.BytesToRead];
				if (nowe.Length == 0)
					return; // wziete przez rownolegly przebieg zegara: Read(0) czekalby na nowe bajty z zablokowanym portem
				int ile = comPortIR.Read(nowe, 0, nowe.Length);
				buforIR = Polacz(buforIR, subArray(nowe, 0, ile));
			}
			// odpowiedź analizuje wątek interfejsu, który czyta komunikatRTB i flagi (jak radio w ZlecObsluge)
			RichTextBox okno = DisplayWindow;
			// Analysis runs only while a request is pending. Each read queues its own analysis,
			// and each one reparses the whole buforIR.
			MethodInvoker analiza = delegate { lock (comPortIR) if (trybIR != 0) AnalizujIR(); };
			if (okno == null || !okno.IsHandleCreated)
				analiza();
			else
				okno.BeginInvoke(analiza);
		}

		// odpowiedź: [L][0x61][ID4][wer][0x08][blok][dane][CRC16]; blok 0 = potwierdzenie [wynik (1 = zła wersja)][ATK][ATT],
		// tryb 4 = bloki 1 i 2. wer: młodsze 5 bitów jak bajt 8 radia, 0x80 OMS, 0x40 opto.
		private void AnalizujIR()
		{
			List<byte[]> ramki = new List<byte[]>();
			// Frames are walked by their L byte. The walk stops at the first frame not yet fully
			// received, which stays in buforIR for the next call.
			for (int poz = 0; poz < buforIR.Length && poz + buforIR[poz] < buforIR.Length; poz += buforIR[poz] + 1)
			{
				byte[] r = subArray(buforIR, poz, buforIR[poz] + 1);
				// Any complete frame that is too short, not type 0x61, or fails the CRC ends the
				// exchange with an error message; a new request is then needed.
				if (r.Length < 16 || r[1] != 0x61 || ByteToHex(CRC16(subArray(r, 0, r.Length - 2))) != ByteToHex(subArray(r, r.Length - 2, 2)))
				{
					trybIR = 0;
					ProszeWylaczycAutomatyke = true;
					komunikatRTB = "IR DATA CRC ERROR\n";
					wyswietl_komunikatRTB = true;
					return;
				}
				ramki.Add(r);
			}
			// Mode 4 needs both data blocks; with fewer frames trybIR stays set, so the next bytes
			// are analysed again. Frames beyond the needed count are ignored.
			if (ramki.Count < (trybIR == 4 ? 2 : 1))
				return;
			byte tryb = trybIR;
			// Cleared before acting, so a repeated analysis of the same buffer does nothing.
			trybIR = 0;
			byte[] a = ramki[0];
			// The serial comes from bytes 5..2, decimal for versions below 0x10 and hex otherwise,
			// as in PrzydzielRamke.
			string sn = (a[6] & 0x1F) >= 0x10 ? ByteToHexWithoutSpace(new byte[] { a[5], a[4], a[3], a[2] }) : NrSeryjny(a[5], a[4], a[3], a[2]);
			if (tryb == 4)
			{
				IRData1 = ramki[0];
				IRData2 = ramki[1];
				komunikatRTB = OpisOdczytu(sn, ramki[0], ramki[1]);
				wyswietl_komunikatRTB = true;
			}
			else if (tryb == 3)
				Wyswietl(sn + ": RKR\n");
			else if (a[9] != 0)
			{
				// Any nonzero result is handled as the bad-version case, not only 1.
				ProszeWylaczycAutomatyke = true;
				zlaWersjaUrzadzenia = true;
			}
			else
			{
				// A zero result acknowledges: the temperatures come little-endian from bytes
				// 10..13, and the sent key is bound to this serial.
				ATK = wartoscTemperatury((ushort)(a[10] | a[11] << 8));
				ATT = wartoscTemperatury((ushort)(a[12] | a[13] << 8));
				ostatnioZaprogramowanyOMSserialNo = sn;
				kluczUzytyDoOstatniegoZaprogramowania = kluczWyslany;
				nr_zaprogramowanego_radia = sn;
				odczytaj_nr_zaprogramowanego_radia = true;
				// Optional follow-up readout. Wyslij clears buforIR and re-enters the port lock
				// already held here, which Monitor allows.
				if (pobierajZProgramowania)
					Wyslij(4);
			}
		}

		/// <summary>
		/// One entry per value in the readout, in payload order. Each entry is a language key,
		/// optionally a suffix shown after the translated label, and a final letter naming the
		/// decoder in OpisOdczytu. Order and letters must stay aligned with the payload, since each
		/// entry moves the read position.
		/// </summary>
		private static readonly string[] polaIR =
		{
			"langIRDataNumerSeryjny N", "langgvOdczytyCzasOdczytu X", "langIRDataStatus S", "langIRDataDataICzasWPodzielniku T",
			"langIRDataWersjaUrzadzenia V", "langIRDataLiczbaUruchomienSystemu W", "langIRDataLiczbaResetowSystemu W",
			"langIRDataDataOtwarciaObudowyDOP D", "langgvOdczytyDataWystapieniaMaxATK1ATT D", "langIRDataMinimalnaTemperaturaATKlubATT C",
			"langIRDataMaksymalnaTemperaturaATKlubATT C", "langIRDataWartoscSumyDlaSredniejTempKolektoraSTK L",
			"langIRDataWartoscSumyDlaMiesWartSrTempKomfSTKxx L", "langIRDataWartoscSumyDlaSredniejTempKomfSTO L",
			"langIRDataWartoscSumyDlaMiesWartSrTempKomfSTOxx L", "langIRDataLiczbaSumowanDlaSrTempKolektoraSTK W",
			"langIRDataLiczbaSumowanDlaMiesWartSrTempKomfSTKxx W", "langIRDataLiczbaSumowanDlaSrTempKomfCieplSTO W",
			"langIRDataLiczbaSumowanDlaMiesWartSrTempKomfSTOxx W", "langIRDataLiczbaSumowanLTC W",
			"langIRDataLiczbaSumowanMetodaJednoczujnikowaiR1 W", "langIRDataLiczbaSumowanMetodaDwuczujnikowaiR2 W",
			"langIRDataLiczbaSumowanWOkresieLetnimiR2L W", "langIRDataLiczbaPomiarowTempTechTT16 W", "langIRDataLiczbaPomiarowTempKolTK21 W",
			"langIRDataLiczbaPomiarowTempKolTK28 W", "langIRDataLiczbaPomiarowTempKolTK35 W", "langIRDataDataZdarzeniaDRZ D",
			"langIRDataAktWartWskBezUwzglWspKor U", "langIRDataWartoscDopelnieniaWskazania U", "langIRDataSredniaWartoscTemperaturyKolektoraSTK C",
			"langIRDataSredniaWartoscTemperaturyKomfortuCieplnegoSTO C", "langIRDataAktualnaWartoscWskazaniaC U",
			"langIRDataAktualnaWartoscWskazaniaSumarycznegoUTotalC U", "langIRDataAktualnaTempKolektoraATK C",
			"langIRDataAktualnaTempTechnicznaATT C", "langIRDataAktualnaSkorygowanaTempKolektoraATK1 C",
			"langIRDataAktualnaWyznaczonaTempOtoczATO C", "langIRDataAktualnaWyznaczonaTempKomfCieplnTKC C",
			"langIRDataDataOstatniejZmianyParamCharakt D", "langIRDataOkresPomiaruTemperatury W", "langIRDataMiesiaceOkresuRozliczeniowego B",
			"langIRDataSlowoKonfiguracyjneParametrowPracy W", "langIRDataDataRozpoczeciaPracyDRP D", "langIRDataDzienRozpOkresuRozlDROR B",
			"langIRDataDzienZakOkresuRozlDZOR B", "langIRDataMiesiacRozpOkresuRozlDROR O", "langIRDataMiesiacZakOkresuRozlDZOR O",
			"langIRDataMiesiaceWylaczeniaWOkresieRozlDPW M", "langIRDataMiesiaceOkresuLetniegoDOL M", "langIRDataMiesiaceWylWAlgKomfCieplnDPT M",
			"langConfigPrivateKey W", "langIRDataWspolczynnikGrzejnikaWMG G", "langIRDataWspolczynnikLokaluWMM K",
			"langConfigPrimaryTransmissionContent W", "langIRReadEncodingRKP B",
			"langIRDataOkresTransmisjiRadiowejRKP R", "langIRDataGodzinaRozpTransmisjiRKP H", "langIRDataGodzinaZakTransmisjiRKP H",
			"langIRDataDzienRozpTransRKP B", "langIRDataDzienZakTransRKP B", "langIRDataMiesiaceTransmisjiRKP M",
			"langIRDataTransmisjaRKPWDniachTygodnia Y", "langIRDataMocNadawaniaRKP P",
			"langIRDataOkresTransmisjiRadiowejRKR R", "langIRDataGodzinaRozpoczeciaTransmisjiRKR H", "langIRDataGodzinaZakonczeniaTransmisjiRKR H",
			"langIRDataDzienRozpoczeciaTransmisjiRKR B", "langIRDataDzienZakonczeniaTransmisjiRKR B", "langIRDataMiesiaceTransmisjiRKR M",
			"langIRDataTransmisjaRKRWDniachTygodnia Y", "langIRDataMocNadawaniaRKR P", "langIRDataRodzajNadawanychPakietowRKR W",
			"langIRDataStatus S", "langIRDataLiczbaUruchomienSystemu W", "langIRDataLiczbaResetowSystemu W", "langIRDataDataOtwarciaObudowyDOP D",
			"langgvOdczytyDataWystapieniaMaxATK1ATT D", "langIRDataMinimalnaTemperaturaATKlubATT C", "langIRDataMaksymalnaTemperaturaATKlubATT C",
			"langIRDataWartoscSumyDlaSredniejTempKolektoraSTK L", "langIRDataWartoscSumyDlaSredniejTempKomfSTO L",
			"langIRDataWartoscSumyDlaMiesWartSrTempKomfSTOxx L", "langIRDataLiczbaSumowanDlaSrTempKolektoraSTK W",
			"langIRDataLiczbaSumowanDlaSrTempKomfCieplSTO W", "langIRDataLiczbaSumowanDlaMiesWartSrTempKomfSTOxx W",
			"langIRDataLiczbaSumowanLTC W", "langIRDataLiczbaSumowanMetodaJednoczujnikowaiR1 W", "langIRDataLiczbaSumowanMetodaDwuczujnikowaiR2 W",
			"langIRDataLiczbaSumowanWOkresieLetnimiR2L W", "langIRDataLiczbaPomiarowTempTechTT16 W", "langIRDataLiczbaPomiarowTempKolTK21 W",
			"langIRDataLiczbaPomiarowTempKolTK28 W", "langIRDataLiczbaPomiarowTempKolTK35 W", "langIRDataDataZdarzeniaDRZ D",
			"langIRDataAktWartWskBezUwzglWspKor U", "langIRDataSredniaWartTempKolektoraSTK C", "langIRDataSredniaWartTempKomfCieplnSTO C",
			"langgvOdczytyDataWystapieniaMaxATK1ATT D", "langIRDataMinimalnaTemperaturaATKlubATT C", "langIRDataMaksymalnaTemperaturaATKlubATT C",
			"langIRDataLiczbaSumowanLTC W", "langIRDataLiczbaSumowanMetodaJednoczujnikowaiR1 W", "langIRDataLiczbaSumowanMetodaDwuczujnikowaiR2 W",
			"langIRDataLiczbaSumowanWOkresieLetnimiR2L W", "langIRDataLiczbaPomiarowTempTechTT16 W", "langIRDataLiczbaPomiarowTempKolTK21 W",
			"langIRDataLiczbaPomiarowTempKolTK28 W", "langIRDataLiczbaPomiarowTempKolTK35 W", "langIRDataDataZdarzeniaDRZ D",
			"langIRDataAktWartWskBezUwzglWspKor U", "langIRDataSredniaWartTempKolektoraSTK C", "langIRDataSredniaWartTempKomfCieplnSTO C",
			"langIRDataAktualnaWartoscWskazaniaSumarycznegoUTotal U"
		};

		private static IEnumerable<string> PolaIR()
		{
			// Adds generated series after the fixed fields: 10 historical periods, then one
			// incremental value and one comfort temperature for each of the 26 month labels, then
			// 24 collector temperatures.
			string[] miesiace = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "12.5", "13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23", "24", "24.5" };
			foreach (string pole in polaIR)
				yield return pole;
			for (int i = 1; i <= 10; i++)
				yield return "langIRDataWskazanieZaHistoryczneOkresyRozl U" + i + " U";
			foreach (string m in miesiace)
				yield return "langIRDataWskazanieWUkradzieMiesiecznymNarastajaco UC" + m + " U";
			foreach (string m in miesiace)
				yield return "langIRDataSrTempKomfCieplnegoWUklMies STO" + m + " C";
			for (int i = 1; i <= 24; i++)
				yield return "langIRDataSrTempKolWOkrMies STK" + i + " C";
		}

		/// <summary>
		/// Names of status bits 0 to 15 by index; entries without the lang prefix are shown as they
		/// stand.
		/// </summary>
		private static readonly string[] nazwyStatusu = { "langStatusA0", "langStatusA1", "A2", "langStatusB3", "langStatusB4", "langStatusB5",
			"langStatusB6", "langStatusC7", "langStatusD8", "langStatusFW22_E9", "langStatusFW22_E10", "langStatusFW22_F11", "langStatusFW22_G12",
			"langStatusFW22_G13", "G14", "G15" };
		/// <summary>
		/// Weekday set codes 0 to 6 by index; Y fields with larger codes are shown as numbers.
		/// </summary>
		private static readonly string[] dniTygodnia = { "langDniTygodniaPon", "langDniTygodniaPonWto", "langDniTygodniaPonSro",
			"langDniTygodniaPonCzwa", "langDniTygodniaPonPia", "langDniTygodniaPonSob", "langDniTygodniaCodziennie" };

		// komunikatRTB odczytu danych użytkowych: "etykieta: wartość" dla każdej kolumny gvOdczytIR. Bloki 1+2 niosą wartości w
		// kolejności polaIR, jak mówi ich litera: 2 bajty LE, 4 dla L i T (data, czas w 2 s), 1 dla B, P, Y; N, X, V z nagłówka / PC.
		private string OpisOdczytu(string sn, byte[] r1, byte[] r2)
		{
			// Each block loses its 9 header bytes and 2 CRC bytes before joining. The result is
			// cut or padded with 0xFF to 512 bytes, so reads past the data give 0xFF.
			byte[] d = subArray(Polacz(subArray(r1, 9, r1.Length - 11), subArray(r2, 9, r2.Length - 11)), 0, 512);
			int wersja = r1[6] & 0x1F, poz = 0;
			StringBuilder sb = new StringBuilder();
			foreach (string pole in PolaIR())
			{
				string[] czesci = pole.Split(' ');
				string w;
				// The word is read at every step, but each letter decides how far poz moves. After
				// the common += 2, N, X and V move 0 bytes; B, P and Y move 1; T and L move 4; all
				// others move 2.
				uint slowo = (uint)(d[poz] | d[poz + 1] << 8);
				switch (czesci[czesci.Length - 1][0])
				{
					case 'N': w = sn; poz -= 2; break;
					case 'X': w = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); poz -= 2; break;
					case 'V':
						// Version 0x11 is 17, shown as 17 / 10 + 1 = 2.7, or as 2.6 when
						// pokazuj27jako26 is set and TrybSuperAdministrator is not.
						w = (wersja == 0x11 && pokazuj27jako26 && !TrybSuperAdministrator ? 2.6 : wersja / 10.0 + 1).ToString() + ((r1[6] & 0x80) != 0 ? " OMS" : "");
						poz -= 2;
						break;
					case 'S': w = Status((ushort)slowo, wersja); break;
					// The second word counts 2-second units: 1800 gives 3600 s, shown as 01:00:00.
					case 'T': w = PodajDate(slowo) + " " + PodajCzas(2 * (d[poz + 2] | d[poz + 3] << 8)); poz += 2; break;
					case 'D': w = PodajDate(slowo); break;
					case 'C': w = wartoscTemperatury((ushort)slowo); break;
					// An L value at poz 10 takes bytes 10..13, low byte first, and leaves poz at
					// 14.
					case 'L': w = (slowo | (uint)(d[poz + 2] << 16 | d[poz + 3] << 24)).ToString(); poz += 2; break;
					case 'B': w = d[poz].ToString(); poz--; break;
					case 'U': w = (slowo / 10.0).ToString(); break;
					case 'M': w = MiesiaceTransmisji((ushort)slowo); break;
					case 'O': w = MiesiacTransmisji((ushort)slowo).ToString(); break;
					case 'H': w = PodajCzas(2 * slowo); break;
					// With version 0x10 or above, 1536 is shown as 1.5; older versions divide by
					// 256.
					case 'G': w = (slowo / (wersja < 0x10 ? 256.0 : 1024.0)).ToString("0.###"); break;
					case 'K': w = (slowo / 1024.0).ToString("0.###"); break;
					case 'R': w = (2 * slowo).ToString(); break;
					case 'P': w = Moc(d[poz]); poz--; break;
					case 'Y': w = d[poz] < 7 ? frmMain.ed(dniTygodnia[d[poz]]) : d[poz].ToString(); poz--; break;
					default: w = slowo.ToString(); break;
				}
				poz += 2;
				// The middle token, present only in three-part entries, is appended untranslated.
				// Colons are removed so that the separator stays unique.
				string etykieta = frmMain.ed(czesci[0]) + (czesci.Length > 2 ? " " + czesci[1] : "");
				sb.Append(etykieta.Replace(":", "") + ": " + w + "\n");
			}
			return sb.ToString();
		}

		private string Status(ushort slowo, int wersja)
		{
			List<string> nazwy = new List<string>();
			// Bits are listed from 15 down to 0, so 0x0101 names bit 8 before bit 0. Bit 8 has its
			// own name for versions 0x10 and up, and a zero word gives OK.
			for (int bit = 15; bit >= 0; bit--)
				if ((slowo >> bit & 1) != 0)
					nazwy.Add(bit == 8 && wersja >= 0x10 ? frmMain.ed("langStatusFW26_D8") : nazwyStatusu[bit].StartsWith("lang") ? frmMain.ed(nazwyStatusu[bit]) : nazwyStatusu[bit]);
			return nazwy.Count == 0 ? "OK" : string.Join(",", nazwy);
		}

		private static string Moc(byte kod)
		{
			int[] kody = { 197, 205, 134, 80, 55, 38 };
			string[] dBm = { "10", "7", "5", "0", "-6", "-10" };
			// Maps the code to dBm by its position in the two tables, so 134 gives 5 dBm; unknown
			// codes are shown as the plain number.
			int i = Array.IndexOf(kody, kod);
			return i < 0 ? kod.ToString() : dBm[i] + " dBm";
		}

		#endregion

		#region klucze i szyfrowanie

		public void dodajKluczDoListy(string sn, byte[] key)
		{
			// A repeated serial replaces its earlier key.
			kluczeAES[sn] = key;
		}

		public void zapiszPlikKluczy()
		{
			// Writes every stored key to PlikKluczyAES, in the dictionary's sorted order.
			zapiszPlikKluczy(PlikKluczyAES, new ArrayList(kluczeAES.Keys));
		}

		// plik .keys: jedna linia "NUMER;32HEX" na każdy podzielnik, który ma klucz
		public void zapiszPlikKluczy(string file, ArrayList serials)
		{
			StringBuilder sb = new StringBuilder();
			// Serials without a key are skipped, and File.WriteAllText replaces the file's
			// previous content.
			foreach (string sn in serials)
				if (kluczeAES.ContainsKey(sn))
					sb.AppendLine(sn + ";" + ByteToHexWithoutSpace(kluczeAES[sn]));
			File.WriteAllText(file, sb.ToString());
		}

		public void wczytajPlikKluczy()
		{
			// Replaces all keys with the file's content. doczytajPlikKluczy, by contrast, merges,
			// letting file lines overwrite existing keys.
			kluczeAES.Clear();
			doczytajPlikKluczy(PlikKluczyAES);
		}

		public void doczytajPlikKluczy(string file)
		{
			foreach (string linia in File.ReadAllLines(file))
			{
				string[] pola = linia.Split(';');
				// Lines without exactly one semicolon are skipped; a bad hex digit throws
				// FormatException from Convert.ToByte.
				if (pola.Length == 2)
					dodajKluczDoListy(pola[0].Trim(), HexToByte(pola[1].Trim()));
			}
		}

		// Własne wyprowadzenie (reguła firmware nieznana): MD5 z 4 bajtów ID w kolejności wysyłanej przez podzielnik.
		public byte[] getBrireraAESKey(uint serialLE)
		{
			using (MD5 md5 = MD5.Create())
				return md5.ComputeHash(BitConverter.GetBytes(serialLE));
		}

		// OMS tryb 5: AES-128-CBC, IV = B0 09 + ID + wersja + typ + 8 x ACC; key null = klucz tego podzielnika, inaczej AES_Key.
		public byte[] decodeDataAES128(byte[] cipher, byte acc, byte[] id4, byte version, byte devType, byte[] key)
		{
			// Without a key, the per-device key for the serial spelled by id4 (hex, byte 3 first)
			// is used, falling back to AES_Key.
			if (key == null)
			{
				string sn = ByteToHexWithoutSpace(new byte[] { id4[3], id4[2], id4[1], id4[0] });
				key = kluczeAES.ContainsKey(sn) ? kluczeAES[sn] : AES_Key;
			}
			byte[] wynik = (byte[])cipher.Clone();
			// Padding is off, so only whole 16-byte blocks are decrypted. A 20-byte input yields
			// 16 decrypted bytes followed by its last 4 bytes unchanged; under 16 bytes, the copy
			// is returned as is.
			int dlugosc = cipher.Length / 16 * 16;
			if (dlugosc == 0)
				return wynik;
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				aes.Key = key;
				aes.IV = new byte[] { 0xB0, 0x09, id4[0], id4[1], id4[2], id4[3], version, devType, acc, acc, acc, acc, acc, acc, acc, acc };
				using (ICryptoTransform t = aes.CreateDecryptor())
					t.TransformFinalBlock(cipher, 0, dlugosc).CopyTo(wynik, 0);
			}
			return wynik;
		}

		public byte[] encodeData(byte[] d, byte keyCnt, ushort key, uint serial)
		{
			// XOR with the same keystream is its own inverse, so encoding and decoding are one
			// operation.
			return decodeData(d, keyCnt, key, serial);
		}

		// Własny szyfr (ten z firmware nieznany): XOR ze strumieniem LCG zasianym kluczem, numerem i keyCnt; klucz 0 = jawnie.
		public byte[] decodeData(byte[] d, byte keyCnt, ushort key, uint serial)
		{
			byte[] wynik = (byte[])d.Clone();
			if (key == 0)
				return wynik;
			// Multiplying by 65537 copies the 16-bit key into both halves (0x1234 gives
			// 0x12341234) before serial and keyCnt are mixed in.
			uint x = key * 65537u ^ serial ^ keyCnt * 0x01000193u;
			for (int i = 0; i < wynik.Length; i++)
			{
				// Each byte advances the generator once and uses bits 16..23 of the state, so the
				// keystream depends on the byte's position.
				x = x * 1103515245 + 12345;
				wynik[i] ^= (byte)(x >> 16);
			}
			return wynik;
		}

		#endregion

		#region konwersje

		public byte[] HexToByte(string s)
		{
			// Spaces are removed so both ByteToHex forms parse; an odd last digit is dropped.
			s = s.Replace(" ", "");
			byte[] wynik = new byte[s.Length / 2];
			for (int i = 0; i < wynik.Length; i++)
				wynik[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
			return wynik;
		}

		public string ByteToHex(byte[] b)
		{
			return BitConverter.ToString(b).Replace("-", " ");
		}

		public string ByteToHexWithoutSpace(byte[] b)
		{
			return BitConverter.ToString(b).Replace("-", "");
		}

		// bajty spoza tablicy czytane jako 0xFF
		public byte[] subArray(byte[] a, int index, int count)
		{
			byte[] wynik = new byte[count];
			for (int i = 0; i < count; i++)
				wynik[i] = index + i < a.Length ? a[index + i] : (byte)0xFF;
			return wynik;
		}

		private static byte[] Polacz(byte[] a, byte[] b)
		{
			byte[] wynik = new byte[a.Length + b.Length];
			a.CopyTo(wynik, 0);
			b.CopyTo(wynik, a.Length);
			return wynik;
		}

		public string NrSeryjny(byte b3, byte b2, byte b1, byte b0)
		{
			// b3 is the most significant byte: 00 BC 61 4E gives 12345678, and 00 00 04 D2 gives
			// 00001234. Values above 99999999 print more than 8 digits.
			return ((uint)b3 << 24 | (uint)b2 << 16 | (uint)b1 << 8 | b0).ToString("D8");
		}

		public void przygotujTabliceCRC()
		{
			// Precomputes the MSB-first polynomial step for every high byte, so CRC16 needs one
			// table lookup per byte.
			tablicaCRC = new ushort[256];
			for (int i = 0; i < 256; i++)
			{
				int c = i << 8;
				for (int j = 0; j < 8; j++)
					c = (c & 0x8000) != 0 ? c << 1 ^ 0x3D65 : c << 1;
				tablicaCRC[i] = (ushort)c;
			}
		}

		// CRC wg EN 13757-4: wielomian 0x3D65, start 0, końcowy XOR 0xFFFF, starszy bajt pierwszy.
		public byte[] CRC16(byte[] data)
		{
			int crc = 0;
			foreach (byte b in data)
				crc = (crc << 8 ^ tablicaCRC[(crc >> 8 ^ b) & 0xFF]) & 0xFFFF;
			crc ^= 0xFFFF;
			return new byte[] { (byte)(crc >> 8), (byte)crc };
		}

		// słowo daty: (rok-2000)<<9 | dzień roku 365-dniowego
		public string PodajDate(uint v)
		{
			uint dzien = v & 0x1FF;
			if (dzien == 0 || dzien > 365)
				return "-";
			// Days map onto the non-leap year 2001, so day 59 is -02-28 and day 60 is -03-01 for
			// any year field; the 7-bit year field spans 2000 to 2127.
			return (2000 + (v >> 9 & 0x7F)) + new DateTime(2001, 1, 1).AddDays(dzien - 1).ToString("-MM-dd", CultureInfo.InvariantCulture);
		}

		public ushort podajUIntDaty(string date)
		{
			if (date == "-")
				return 0;
			DateTime d = DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
			int dzien = d.DayOfYear;
			// In leap years, days after 29 February move down by one, so 1 March becomes 60 in
			// every year. 29 February itself keeps 60 and reads back as 1 March.
			if (dzien > 60 && leapYear(d.Year))
				dzien--;
			return (ushort)((d.Year - 2000) << 9 | dzien);
		}

		public string PodajCzas(long s)
		{
			// 45000 s gives 12:30:00; hours wrap at 24.
			return string.Format("{0:D2}:{1:D2}:{2:D2}", s / 3600 % 24, s / 60 % 60, s % 60);
		}

		// wpis listy: numer (ponad 8 cyfr, gdy ID starego firmware to przekracza), czas yyyy-MM-dd HH:mm:ss, ramka
		public bool WpisNumeru(string wpis, string sn)
		{
			// The dash test stops a shorter serial from matching a longer one: for sn 1234, an
			// entry of serial 12345 has its first dash at 9, not 8.
			return wpis.StartsWith(sn) && wpis.IndexOf('-') == sn.Length + 4;
		}

		public bool leapYear(int year)
		{
			return DateTime.IsLeapYear(year);
		}

		public int MiesiacTransmisji(ushort mask)
		{
			// Returns the lowest month whose bit is set, with bit 0 as January: 0x0006 gives 2,
			// and an empty mask gives 1.
			for (int m = 1; m <= 12; m++)
				if ((mask >> (m - 1) & 1) != 0)
					return m;
			return 1;
		}

		public string MiesiaceTransmisji(ushort mask)
		{
			List<string> miesiace = new List<string>();
			// 0x0006 gives 2,3; an empty mask gives an empty string.
			for (int m = 1; m <= 12; m++)
				if ((mask >> (m - 1) & 1) != 0)
					miesiace.Add(m.ToString());
			return string.Join(",", miesiace);
		}

		public ushort MiesiaceTransmisjiNaUInt16(string s)
		{
			int maska = 0;
			// Inverse of MiesiaceTransmisji: 2,3 gives 0x0006. Empty items are ignored, and a
			// non-number throws FormatException.
			foreach (string m in s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				maska |= 1 << (int.Parse(m.Trim()) - 1);
			return (ushort)maska;
		}

		// setne części stopnia ze znakiem; 0x8000 = brak ("#")
		public string wartoscTemperatury(ushort raw)
		{
			// 0xFF38 is -200 as a short, shown as -2.00 with the current culture's decimal
			// separator.
			return raw == 0x8000 ? "#" : ((short)raw / 100.0).ToString("0.00");
		}

		public ushort Temperatura(string s)
		{
			if (s.Trim() == "#")
				return 0x8000;
			// Accepts comma or dot: -2,00 gives -200, stored as 0xFF38, and # gives 0x8000.
			return (ushort)(short)Math.Round(double.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture) * 100);
		}

		// Reguła korekty starych wartości "komendy 23" jest nieznana: średnia jest tylko zapisywana w formacie temperatury.
		public string PodmianaDanych(double t)
		{
			return t.ToString("0.00");
		}

		#endregion
	}
}
