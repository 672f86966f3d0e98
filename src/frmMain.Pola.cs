/*
 * Shared state of the main form, read and changed by its other parts and by the dialogs. The
 * column constants address gvLista, gvOdczyty and odczytyTab by position, and PrzygotujDataSet
 * builds odczytyTab in grid column order, so each constant must match its grid column. Other
 * members hold the communication object, license and permission flags, service passwords and
 * update paths read from App.config, file paths, default parameter and column-width strings, and
 * flags set by one part of the form and checked by another.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;

namespace PCComm
{
	/// <summary> Pola formatki glownej, ktorych nie deklaruje zaden z pozostalych plikow. </summary>
	public partial class frmMain
	{
		/// <summary>
		/// Decoding and the translation lookup read their settings from this object, such as the
		/// chosen language, the keys and the data-replacement flags.
		/// </summary>
		internal CommunicationManager comm = new CommunicationManager();
		/// <summary>
		/// PrzygotujDataSet replaces this with a table that has one column per gvOdczyty column.
		/// </summary>
		internal DataTable odczytyTab = new DataTable();
		/// <summary>
		/// Path under HKEY_CURRENT_USER that is read for the AES key file path.
		/// </summary>
		internal string kluczRejestru = @"Software\Giacomini\GE7Tool";
		// pozycja ramki w rekordzie odczytu: numer (8) + czas "yyyy-MM-dd HH:mm:ss" (19)
		internal int offset = 27;

		// kolumny gvLista
		internal const int colZarzadzanieNrWodomierza = 0;
		/// <summary>
		/// gvLista columns 0..7 follow the field order of the add/edit dialog and the eight values
		/// a restored row is cut to.
		/// </summary>
		internal const int colZarzadzanieRadioNR = 1;
		internal const int colZarzadzanieTyp = 2;
		internal const int colZarzadzanieUlica = 3;
		internal const int colZarzadzanieNr = 4;
		internal const int colZarzadzanieNazwisko = 5;
		internal const int colZarzadzanieImie = 6;
		internal const int colZarzadzanieMiasto = 7;

		// kolumny gvOdczyty / odczytyTab
		internal const int colOdczytyNrWodomierza = 0;
		/// <summary>
		/// The first eight readings columns repeat the gvLista layout.
		/// </summary>
		internal const int colOdczytyRadioNR = 1;
		internal const int colOdczytyTyp = 2;
		internal const int colOdczytyUlica = 3;
		internal const int colOdczytyNr = 4;
		internal const int colOdczytyNazwisko = 5;
		internal const int colOdczytyImie = 6;
		internal const int colOdczytyMiasto = 7;
		internal const int colOdczytyOdczytanePakiety = 8;
		/// <summary>
		/// The decoder writes text such as "2.6" or "2.6 OMS" here.
		/// </summary>
		internal const int colWersjaPodzielnika = 9;
		/// <summary>
		/// When the stored code is at least 34 hex characters (17 bytes), the decoder reuses its
		/// raw date bytes 5..14.
		/// </summary>
		internal const int colKodPakietu = 10;
		internal const int colOdczytyAktualnyCzas = 11;
		/// <summary>
		/// Filled with the reception time taken from characters 8..26 of the record.
		/// </summary>
		internal const int colOdczytyCzasOdczytu = 12;
		/// <summary>
		/// UCN, UCN1 and UCN2 must stay consecutive, because the decoder tests them as a range.
		/// </summary>
		internal const int colOdczytyWskazaniePoprzedniOkresUCN = 13;
		internal const int colOdczytyWskazaniePoprzedniOkresUCN1 = 14;
		internal const int colOdczytyWskazaniePoprzedniOkresUCN2 = 15;
		internal const int colOdczytySredniaTempOtoczeniaSTO = 16;
		internal const int colOdczytySredniaTempOtoczeniaSTON = 17;
		internal const int colOdczytySredniaTempOtoczeniaSTON1 = 18;
		internal const int colOdczytySredniaTempOtoczeniaSTON2 = 19;
		internal const int colOdczytyDOPlomba = 20;
		internal const int colWskazanieZakonczonyOkresU = 21;
		internal const int colWskazanieUtotal = 22;
		internal const int colOdczytyDRZUdata = 23;
		internal const int colOdczytyDRZAdata = 24;
		internal const int colOdczytyiRU1 = 25;
		internal const int colOdczytySTKU = 26;
		internal const int colOdczytyLTUliczbaSumowan = 27;
		internal const int colOdczytyTTU16 = 28;
		internal const int colOdczytyTT16 = 29;
		internal const int colSredniaTempOtoczeniaSTOU = 30;
		internal const int colOdczytyStatus = 31;
		internal const int colOdczytyMaxATK1ATT_akt_okres = 32;
		internal const int colOdczytyMaxATK1ATTDate_akt_okres = 33;
		internal const int colOdczytyWskazanieC = 34;
		internal const int colOdczytyOkresRozliczeniowy = 35;
		/// <summary>
		/// TKU21..TKU35 must stay consecutive, because the decoder tests them as a range.
		/// </summary>
		internal const int colOdczytyTKU21 = 36;
		internal const int colOdczytyTKU28 = 37;
		internal const int colOdczytyTKU35 = 38;
		internal const int colOdczytyMaxATK1ATT = 39;
		internal const int colOdczytyMaxATK1ATTDate = 40;
		/// <summary>
		/// UC13..UC24 and STO13..STO24 are contiguous runs of twelve. The decoder builds its tables
		/// with Enumerable.Range and tests UC13..UC24 as a range, so neither run may be split.
		/// </summary>
		internal const int colWskazanieMiesieczneUC13 = 41;
		internal const int colWskazanieMiesieczneUC14 = 42;
		internal const int colWskazanieMiesieczneUC15 = 43;
		internal const int colWskazanieMiesieczneUC16 = 44;
		internal const int colWskazanieMiesieczneUC17 = 45;
		internal const int colWskazanieMiesieczneUC18 = 46;
		internal const int colWskazanieMiesieczneUC19 = 47;
		internal const int colWskazanieMiesieczneUC20 = 48;
		internal const int colWskazanieMiesieczneUC21 = 49;
		internal const int colWskazanieMiesieczneUC22 = 50;
		internal const int colWskazanieMiesieczneUC23 = 51;
		internal const int colWskazanieMiesieczneUC24 = 52;
		internal const int colSredniaTempKomfortuMiesiecznieSTO13 = 53;
		internal const int colSredniaTempKomfortuMiesiecznieSTO14 = 54;
		internal const int colSredniaTempKomfortuMiesiecznieSTO15 = 55;
		internal const int colSredniaTempKomfortuMiesiecznieSTO16 = 56;
		internal const int colSredniaTempKomfortuMiesiecznieSTO17 = 57;
		internal const int colSredniaTempKomfortuMiesiecznieSTO18 = 58;
		internal const int colSredniaTempKomfortuMiesiecznieSTO19 = 59;
		internal const int colSredniaTempKomfortuMiesiecznieSTO20 = 60;
		internal const int colSredniaTempKomfortuMiesiecznieSTO21 = 61;
		internal const int colSredniaTempKomfortuMiesiecznieSTO22 = 62;
		internal const int colSredniaTempKomfortuMiesiecznieSTO23 = 63;
		internal const int colSredniaTempKomfortuMiesiecznieSTO24 = 64;
		internal const int colOdczytyReczny = 65;
		internal const int colOdczytyUwagi = 66;
		/// <summary>
		/// These are the two bool columns, named Zaznaczony and Ukryty in odczytyTab. The bound
		/// view shows only rows where Ukryty is false.
		/// </summary>
		internal const int colZaznaczony = 67;
		internal const int colUkryty = 68;
		/// <summary>
		/// This index refers to gvOdczytIR, not gvOdczyty.
		/// </summary>
		internal const int colOdczytyIRRadioNr = 1;

		// licencja
		internal string ID_KOMPUTERA = "";
		internal string KLUCZ = "";
		internal string haszIDPodzielniki = "";
		internal string haszAktywacjaPodzielniki = "";
		internal DateTime dataLicencjiPodzielniki;
		internal int maxPodzielnikow = 0;
		internal bool aktywowanyProgram = false;
		internal bool blokadaProgramu = true;
		internal bool BlokadaProgramowania = false;
		internal bool natychmiastoweWyjscieZProgramu = false;
		internal bool WindowsUserAdminRights = false;
		internal byte[,] WektoryDeszyfrujacePodzielniki = new byte[16, 6] {
			{ 0x3A, 0x71, 0x5C, 0x12, 0xE4, 0x9B }, { 0x57, 0x0D, 0xA2, 0x6E, 0x31, 0xC8 }, { 0x8F, 0x24, 0x69, 0xD3, 0x05, 0x7A }, { 0x1B, 0xE6, 0x40, 0x95, 0xBC, 0x2F },
			{ 0xC2, 0x58, 0x0F, 0x7D, 0x93, 0x46 }, { 0x64, 0xAF, 0x3E, 0x08, 0xD1, 0x5B }, { 0x9D, 0x13, 0xF7, 0x4A, 0x62, 0xE0 }, { 0x2E, 0x85, 0xB9, 0x37, 0x0C, 0x74 },
			{ 0xF1, 0x4C, 0x26, 0xA8, 0x5F, 0x03 }, { 0x06, 0xDA, 0x73, 0xE1, 0x28, 0x9C }, { 0xB5, 0x39, 0xCE, 0x50, 0x87, 0x1D }, { 0x48, 0x92, 0x0B, 0xF6, 0x3D, 0xA5 },
			{ 0xD7, 0x6A, 0x15, 0x2C, 0xB0, 0x89 }, { 0x7C, 0x01, 0x8E, 0xB3, 0x46, 0xFA }, { 0x23, 0xBF, 0x54, 0x99, 0xEA, 0x61 }, { 0xAE, 0x77, 0xE8, 0x1F, 0x6B, 0x32 } };

		// hasla narzedzi serwisowych (App.config, bez wpisu te domyslne)
		internal string hasloAdmin = System.Configuration.ConfigurationManager.AppSettings["hasloAdmin"] ?? "ge7serwis";
		internal string hasloSuperAdmin = System.Configuration.ConfigurationManager.AppSettings["hasloSuperAdmin"] ?? "ge7fabryka";
		internal string hasloProgi = System.Configuration.ConfigurationManager.AppSettings["hasloProgi"] ?? "ge7progi";

		// uzytkownicy
		internal string hasloAdmina = "";
		internal bool uprawnienia_wlaczone = false;
		internal bool uprawnienia_Programowanie = false;
		internal bool uprawnienia_EdycjaList = false;
		internal bool uprawnienia_ImportDanych = false;
		internal bool uprawnienia_KonfiguracjaProgramu = false;
		internal string zalogowanyUzytkownik = "";

		/// <summary>
		/// The start value 99 lies outside the 0..7 indexes that formWybierzJezyk stores.
		/// </summary>
		internal int wybranoJezyk = 99;
		/// <summary>
		/// Carries values into dialogs. formDodajWodomierz reads the last item as its mode and then
		/// clears the list.
		/// </summary>
		internal ArrayList daneDoPrzekazania = new ArrayList();
		internal string wersja = "";
		internal string plikBufora = "";
		internal string domyslnyFolderLogow = "";
		internal string folderAktualizacji = "";
		/// <summary>
		/// An empty string is used when App.config has no entry.
		/// </summary>
		internal string update_patch_pl = System.Configuration.ConfigurationManager.AppSettings["update_patch_pl"] ?? "";
		internal string update_patch_en = System.Configuration.ConfigurationManager.AppSettings["update_patch_en"] ?? "";
		internal NewWebClient webClient = new NewWebClient();
		private RodzajDownloadu rodzajDownloadu = RodzajDownloadu.sprawdzenie_wersji;
		internal FProgressBar formaProgres;
		internal bool skonczono_sprawdzenie_updatu = false;
		internal string plikAktualnejListy = "";
		internal string PlikOdczytow = "";
		internal string PlikAutoZapisu = "";
		/// <summary>
		/// Deleted gvLista rows, one per Environment.NewLine-separated line, which formOdzyskajDane
		/// lists and rewrites.
		/// </summary>
		internal string skasowaneRekordy = "";
		/// <summary>
		/// The add/edit and restore dialogs set this when they change gvLista.
		/// </summary>
		internal bool bylaZmiana = false;
		internal ArrayList spisKonfiguracji = new ArrayList();
		internal string wersjaKonfiguracji = "GE726";
		/// <summary>
		/// The current year is inserted when the form object is created; the rest of the string is
		/// fixed, with fields separated by ';'.
		/// </summary>
		internal string DomyslneParametryPL = "02000011111111111111110000111111111111100000000000011111111111100000000000000111111;1;1;" + DateTime.Now.Year + ";1;1;1;9;8;31;8;18;6;1;31;30;8;18;6;1;31;30;0;10;1-----;001;1000";
		internal string DomyslneParametryENIT = "23000011111111111111110000111111111111100000000000011111111111100000000100000111111;1;1;" + DateTime.Now.Year + ";1;1;1;9;8;31;6;20;1;1;31;60;8;18;6;1;31;30;0;10;1-----;001;1000";
		/// <summary>
		/// One width per column, each followed by ';'.
		/// </summary>
		internal string DomyslnaSzerokoscKolumn = "100;100;100;100;100;100;100;100;20;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;100;";
		internal bool BlokadaAktualizacji = false;
		internal bool trybProsty = false;
		internal bool trybProstyWidoczny = false;
		internal bool semaforPrzeciwRekurencji = false;
		private ZmianaInterfejsuWywolanaPrzez zmianaInterfejsuPrzez = ZmianaInterfejsuWywolanaPrzez.polski;
		internal bool wczytywanie_parametrow_z_listy = false;
		internal bool detaleNowychPodzielnikow = false;
		internal ArrayList listaKompletnosci = new ArrayList();
		internal ArrayList SpisUlic = new ArrayList();
		internal bool SpozaListyUkryte = false;
		internal bool ukrywanie = false;
		internal bool stanPauzyPrzedEdycja = false;
		internal bool wstrzymajLiczenieOdczytanych = false;
		internal bool scisniete = false;
		internal bool WczytanieZEkranuStartowego = false;
		/// <summary>
		/// formPodgladBuforow sets this back to false when it closes.
		/// </summary>
		internal bool oknoBuforaWyswietlone = false;
		internal bool nieUsuwajBufora = false;
		internal bool uruchamianieProgramu = true;
		internal decimal wartoscPrzyWejsciu = 0;
		internal int[] narastanieBufora = new int[20];
		internal int rekordyIRPrzedOdczytem = 0;
		internal int ilosc_AutoOdczytow = 0;
		internal int udanychProgramowan = 0;
		internal int indeksKolumnaTemperaturaATK = 35;
		internal int indeksKolumnaTemperaturaATT = 36;
		internal string status_26_D8 = "";
		// watek ekranu startowego, zatrzymywany po zaladowaniu programu
		internal Thread watekEkranuStartowego = new Thread(() => Thread.Sleep(Timeout.Infinite)) { IsBackground = true };
		internal System.Media.SystemSound successSound = System.Media.SystemSounds.Asterisk;
	}
}
