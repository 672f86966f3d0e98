/*
 * Builds the programming frame for an allocator from the form's controls and stores it in
 * comm.daneProgramowania. The header comes first. Each section letter then adds its bytes only
 * when its bit in the identifier is set. Inside a section the bytes depend on whether the family
 * is old (FW1, FW2.2) or new (FW2.6, FW2.9).
 */
using System.Collections.Generic;

namespace PCComm
{
	public partial class frmMain
	{
		// Naglowek: rodzina FW, wariant, identyfikator konfiguracji
		// (FW1: slowo 16-bit), identyfikator funkcji; potem sekcje w kolejnosci bitow identyfikatora od najstarszego.
		internal void AktualizujDaneProgramowania()
		{
			// When BlokadaAktualizacji is set nothing is rebuilt, and comm.daneProgramowania keeps
			// its previous array.
			if (BlokadaAktualizacji)
				return;
			// stare groups FW1 and FW2.2, which share the older serial, coefficient and
			// radio-header encodings; with none of the three buttons checked, the FW2.6 layout is
			// used.
			bool fw1 = rbFW1.Checked, fw22 = rbFW22.Checked, fw29 = rbFW29.Checked, stare = fw1 || fw22;
			List<byte> dane = new List<byte>();
			void dodaj(params byte[][] czesci)
			{
				foreach (byte[] czesc in czesci)
					dane.AddRange(czesc);
			}
			// The tests run in order, so 0x26 is the fallback family byte when no other firmware
			// button is checked.
			dane.Add((byte)(fw1 ? 0x10 : fw22 ? 0x22 : fw29 ? 0x29 : 0x26));
			dane.Add((byte)(rbOpto.Checked ? 1 : rbOMS.Checked ? 2 : 0));
			int id;
			// sekcje dla kolejnych bitow od najstarszego: N nowy numer, K klucz, R RKR, P RKP, W wspolczynniki,
			// O okres rozliczeniowy, S parametry pracy, D data i czas
			string sekcje;
			if (fw1)
			{
				byte[] slowo = slowoIdentyfikujaceZawartoscRamki(chPrzypiszNowyNrSeryjny.Checked);
				dodaj(slowo);
				// Only the first byte of the FW1 word selects sections, even though the whole word
				// goes into the header.
				id = slowo[0];
				sekcje = "NRPWOD";
			}
			else if (fw22)
			{
				id = identyfikatorKonfiguracjiRamki_fw22_ConfigID();
				dodaj(new byte[] { (byte)id, identyfikatorFunkcji_fw22() });
				sekcje = "NRPWKOSD";
			}
			else
			{
				// FW2.9 also takes this branch: it shares the FW2.6 identifier, function byte and
				// section order, and differs only inside sections R, P and S.
				id = identyfikatorKonfiguracjiRamki_fw26_ConfigID();
				dodaj(new byte[] { (byte)id, identyfikatorFunkcji_fw26() });
				sekcje = "NKRPWOSD";
			}
			for (int i = 0; i < sekcje.Length; i++)
			{
				// Letter i is tied to bit (length-1-i): with 8 letters and id 0x81, only N (bit 7)
				// and D (bit 0) are written; FW1's 6 letters use bits 5 to 0.
				if ((id & (1 << (sekcje.Length - 1 - i))) == 0)
					continue;
				switch (sekcje[i])
				{
					case 'N':
						// A serial that does not parse leaves numer at 0; the new families ignore
						// it and take numerNaBCD() instead.
						uint.TryParse(mtbNumerSeryjny.Text.Trim(), out uint numer);
						dodaj(stare ? ciagPodzielnika(numer) : numerNaBCD());
						break;
					case 'K':
						dodaj(rbOMS.Checked ? new byte[16] : kluczPrywatny());   // OMS: klucz AES wpisuje comm
						break;
					case 'R':
						if (stare)
							dodaj(new byte[] { identyfikatorKonfiguracjiRamki_fw22_RKR1() });
						if (fw22)
							dodaj(new byte[] { konfiguracjaKomunikatuRadiowego_fw22_RKR() });
						if (!stare)
							dodaj(fw29 ? slowoKonfiguracyjneKomunikatuS2_fw29() : slowoKonfiguracyjneKomunikatuS2_fw26());
						// FW1 takes miesiaceRKR and every other family miesiaceRKR_fw22, while
						// section P below uses one month function for all families.
						dodaj(okresTransmisjiRKR(), godzinaRozpoczeciaTransmisjiRKR(), godzinaZakonczeniaTransmisjiRKR(),
							new byte[] { dzienRozpoczeciaTransmisjiRKR(), dzienZakonczeniaTransmisjiRKR() },
							fw1 ? miesiaceRKR() : miesiaceRKR_fw22(), new byte[] { dniTygodniaRKR(), mocNadajnikaRKR() });
						break;
					case 'P':
						if (stare)
							dodaj(new byte[] { identyfikatorKonfiguracjiRamki_fw22_RKP1() });
						if (fw22)
							dodaj(new byte[] { konfiguracjaKomunikatuRadiowego_fw22_RKP() });
						if (!stare)
							dodaj(fw29 ? slowoKonfiguracyjneKomunikatuS1_fw29() : slowoKonfiguracyjneKomunikatuS1_fw26());
						dodaj(okresTransmisjiRKP(), godzinaRozpoczeciaTransmisjiRKP(), godzinaZakonczeniaTransmisjiRKP(),
							new byte[] { dzienRozpoczeciaTransmisjiRKP(), dzienZakonczeniaTransmisjiRKP() },
							miesiaceRKP(), new byte[] { dniTygodniaRKP(), mocNadajnikaRKP() });
						break;
					case 'W':
						if (stare)
							dodaj(wspolczynnikGrzejnikaWMG(), wspolczynnikLokaluWMM());
						else
							dodaj(wspolczynnikGrzejnikaWMG_FW26(), wspolczynnikLokaluWMM_FW26());
						break;
					case 'O':
						dodaj(dataRozpoczeciaPracy(), dataOkresuRozliczeniowego(),
							new byte[] { dzienRozpoczeciaOkresuRozliczeniowegoDROR(), dzienZakonczeniaOkresuRozliczeniowegoDZOR() },
							miesiacRozpoczeciaOkresuRozliczeniowego(), miesiacZakonczeniaOkresuRozliczeniowego(),
							miesiaceWylaczeniaDPW(), miesiaceOkresLetniDOL(), miesiaceWylaczeniaKomfortDPT());
						break;
					case 'S':
						if (fw22)
							dodaj(slowoKonfiguracyjneParametrowPracy_fw22());
						else if (fw29)
							dodaj(slowoKonfiguracyjneParametrowPracy_fw29());
						else   // FW2.6 obejmuje urzadzenia 2.6 i 2.7/2.8: oba slowa
							dodaj(slowoKonfiguracyjneParametrowPracy_fw26(), slowoKonfiguracyjneParametrowPracy_fw27());
						break;
					case 'D':
						dodaj(dataczasNaBCD());
						break;
				}
			}
			// The array replaces the previous one; its length varies with the identifier, since
			// sections whose bits are clear add no bytes.
			comm.daneProgramowania = dane.ToArray();
		}
	}
}
