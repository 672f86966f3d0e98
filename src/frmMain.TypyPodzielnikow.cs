/*
 * Keeps the form's controls consistent with the chosen device firmware and transmission medium,
 * and stores named programming configurations in the current user's registry.
 * ustawDostepneElementyDlaTypowPodzielnikow first copies the selection between two parallel sets
 * of radio buttons, in the direction given by zmianaInterfejsuPrzez. During that copy
 * semaforPrzeciwRekurencji is raised, and rbFW1_CheckedChanged checks it. The method then sets
 * visibility, enabled state and defaults, first by medium, then by firmware, and last by the OMS
 * override. A small calculator divides radiator power by reference power and writes the result,
 * capped at 2, to nudWMM. Saved configurations live in spisKonfiguracji as "settings|description"
 * strings, are mirrored to numbered registry values, and are listed in cbListaKonfiguracji under a
 * two-digit number that the load and delete handlers parse back into an index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;

namespace PCComm
{
    /// <summary>
    /// Formatka programu komunikacyjnego.
    /// </summary>
    ///  
    public partial class frmMain : Form
    {

        /// <summary>
        /// wywoływana z interfejsu FW22 oraz FW26
        /// </summary>
        private void ustawDostepneElementyDlaTypowPodzielnikow () {
            // Raised for the whole synchronisation phase, because setting Checked on the radio
            // buttons below fires their CheckedChanged events. rbFW1_CheckedChanged returns at
            // once while this is true, so the method does not run again from inside itself.
            semaforPrzeciwRekurencji=true;
            // If the change came from the first button set (rbOMS, rbRadio, rbOpto, rbFW*), its
            // state is copied onto the rbPanWloski* buttons; otherwise the copy runs the other
            // way.
            if (zmianaInterfejsuPrzez==ZmianaInterfejsuWywolanaPrzez.polski) {
                // Simple mode belongs only to OMS combined with FW29. PrzelaczTrybProsty is called
                // only when trybProsty disagrees with that: here to leave simple mode, and in the
                // FW29 branch below to enter it.
                if (!rbOMS.Checked || !rbFW29.Checked) {
                    if (trybProsty) PrzelaczTrybProsty();
                }
                // Radio and opto map onto the two Belbevio buttons. OMS also takes the RFM button,
                // then a firmware-specific one.
                if (rbRadio.Checked) rbPanWloskiBelbevioRFM.Checked=true;
                if (rbOpto.Checked) rbPanWloskiBelbevioOpto.Checked=true;
                if (rbOMS.Checked) { 
	                rbPanWloskiBelbevioRFM.Checked=true;
                    if (rbFW29.Checked) { 
                        if (!trybProsty) PrzelaczTrybProsty();
                    } else if (rbFW26.Checked) { 
		                // FW26 over OMS has its own button in the second set.
		                rbPanWloski_26_28OMS.Checked=true;
	                }
                }
                // Outside the Polish communication language, a FW29 choice without OMS is replaced
                // by FW26.
                if ((comm.wybranyJezyk!=JezykKomunikacji.polski) && rbFW29.Checked && !rbOMS.Checked) rbFW26.Checked=true;
                // Firmware buttons are copied only outside simple mode. In simple mode, the
                // reverse direction reads rbPanWloskiVer1_lub_29OMS as OMS with FW29.
                if (rbFW1.Checked && !trybProsty) rbPanWloskiVer1_lub_29OMS.Checked=true;
                if (rbFW22.Checked && !trybProsty) rbPanWloskiv23_25.Checked=true;
                if (rbFW26.Checked && !trybProsty && !rbOMS.Checked) rbPanWloskiv26_28.Checked=true;
            } else {
                if (rbPanWloskiBelbevioRFM.Checked) rbRadio.Checked=true;
                if (rbPanWloskiBelbevioOpto.Checked) rbOpto.Checked=true;
                // rbPanWloskiVer1_lub_29OMS is shared. In simple mode it stands for OMS with FW29;
                // otherwise it stands for FW1, as the next test also shows.
                if (rbPanWloski_26_28OMS.Checked || (trybProsty && rbPanWloskiVer1_lub_29OMS.Checked)) rbOMS.Checked=true;
                if (rbPanWloskiVer1_lub_29OMS.Checked) {
		            if (trybProsty) rbFW29.Checked=true; else rbFW1.Checked=true;
		        }
                if (rbPanWloskiv23_25.Checked) rbFW22.Checked=true;
                if (rbPanWloskiv26_28.Checked) rbFW26.Checked=true;
                if (rbPanWloski_26_28OMS.Checked) {
		            rbFW26.Checked=true;
		        }
		    }
            
            semaforPrzeciwRekurencji=false;
            
            // widoczność elementów
            if (rbOpto.Checked) {
		        // Opto medium: the RKP and RKR update options are cleared and locked, their groups
		        // are disabled and comm._Opto is raised. All four firmware choices stay visible.
		        chAktualizacjaRKP.Checked=false; chAktualizacjaRKR.Checked=false; chAktualizacjaRKP.Enabled=false; chAktualizacjaRKR.Enabled=false;
		        grRKP.Enabled=false; grRKR.Enabled=false;  comm._Opto=true;
		        rbFW1.Visible=true; rbFW22.Visible=true; rbFW26.Visible=true; rbFW29.Visible=true;
                panSIMPLY.Visible=false;
                trybProstyWidoczny=false;
	        } else if (rbRadio.Checked) {
		        // The radio medium mirrors the opto case, except that it checks and unlocks both
		        // update options and clears comm._Opto.
		        chAktualizacjaRKP.Checked=true; chAktualizacjaRKR.Checked=true; chAktualizacjaRKP.Enabled=true; chAktualizacjaRKR.Enabled=true;
                grRKP.Enabled=true; grRKR.Enabled=true; comm._Opto=false;
                rbFW1.Visible=true; rbFW22.Visible=true; rbFW26.Visible=true; rbFW29.Visible=true;
                panSIMPLY.Visible=false;
                trybProstyWidoczny=false;
	        } else if (rbOMS.Checked) { 
		        // Under OMS only FW26 and FW29 are offered: FW1 and FW22 are hidden, and a
		        // selection of either moves to FW26. Only the RKP update is switched on; the RKR
		        // options are not touched here.
		        rbFW1.Visible=false; rbFW22.Visible=false;
		        rbFW26.Visible=true; rbFW29.Visible=true; 	
		        comm._Opto=false; 
                if (rbFW1.Checked || rbFW22.Checked)
		            rbFW26.Checked=true;
		        
		        chAktualizacjaRKP.Checked=true; chAktualizacjaRKP.Enabled=true;
		        grRKP.Enabled=true; 
                // The SIMPLY panel and trybProstyWidoczny follow the same rule as simple mode: OMS
                // with FW29.
                if (rbFW29.Checked) {
                    panSIMPLY.Visible=true;
                    trybProstyWidoczny=true;
                } else {
                    panSIMPLY.Visible=false;
                    trybProstyWidoczny=false;
                }
	        }
	        
	        // Each firmware branch starts by appending the extended-transmission tab unless it is
	        // already the last page, because the OMS block further down removes it.
	        if (rbFW1.Checked) {
		        if (tabParametry.TabPages[tabParametry.TabPages.Count-1]!=tabTransmisjaRozszerzona) tabParametry.TabPages.Add(tabTransmisjaRozszerzona);
		        btWyswietlLegende.Visible=false; btWyswietlLegende2.Visible=false; chSzyfrowanieFW26.Visible=false; chSzyfrowanieFW26_.Visible=false;
		        // FW1 uses the same WMG limit as FW22.
		        ustaw_max_wspolczynnika_WMG_FW22();
                grPrognozaBaterii.Visible=true;
                chPakietyKompatybilne.Visible=false;
                chResetDPlomba.Checked=true; chDisableOpenAlarm.Visible=false; chZdalnyCzujnik.Visible=false;
                chAktualizacjaRKR.Visible=true; grRKR.Visible=true;
                tabTransmisjaPodstawowa.Text=ed("langConfigTabTransmisjaPodstawowa"); tabTransmisjaRozszerzona.Text=ed("langConfigTabTransmisjaRozszerzona");
                grNowyNumerSeryjny.Visible=false; grKluczPrywatny.Visible=false; chDezaktywacjaCzasuLetniego.Visible=false;
                nudOkresPracyUrzadzenia.Visible=false; labOkresPracyUrzadzenia.Visible=false;
                chSzyfrowanieRKP.Visible=false; chSzyfrowanieRKR1.Visible=false; chSzyfrowanieRKR2.Visible=false; chSzyfrowanieRKR3.Visible=false;
                comm._OMS=false;
                grZawartoscRKP.Visible=true; grZawartoscRozszerzonegoPakietu.Visible=true;
                grZawartoscGrupyS1.Visible=false; grZawartoscGrupyS2.Visible=false;
                chNadawajRKR2.Visible=true; chNadawajRKR3.Visible=true;
                // FW1 uses a fixed packet content. Three RKP entries are hidden, and the remaining
                // RKP and RKR entries are forced on and disabled so the user cannot change them.
                chZawartoscRKP_dataOkresuRozliczeniowego.Visible=false; chZawartoscRKP_liczbaPomiarowTTU16.Visible=false; chZawartoscRKP_wskazanieC.Visible=false; 
                chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Checked=true; chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Enabled=false;
                chZawartoscRKP_srTempKomfSprzedMiesiaca.Checked=true; chZawartoscRKP_srTempKomfSprzedMiesiaca.Enabled=false;
                chZawartoscRKP_SrTempKomfSTO.Checked=true; chZawartoscRKP_SrTempKomfSTO.Enabled=false;
                chZawartoscRKP_wskazanieSprzed2i3miesiecy.Checked=true; chZawartoscRKP_wskazanieSprzed2i3miesiecy.Enabled=false;
                chZawartoscRKP_wskazanieSprzedMiesiaca.Checked=true; chZawartoscRKP_wskazanieSprzedMiesiaca.Enabled=false;
                chZawartoscRKR_liczbaPomiarowTempKolTKU21_28_35.Visible=false; chZawartoscRKR_wartoscIdataMaxATK1lubATT.Visible=false;
                chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Checked=true; chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Enabled=false;
                chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Checked=true; chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Enabled=false;
                chZawartoscRKR_liczbaSumowanLTU.Checked=true; chZawartoscRKR_liczbaSumowanLTU.Enabled=false;
                chZawartoscRKR_srednTempKolektoraSTKU.Checked=true; chZawartoscRKR_srednTempKolektoraSTKU.Enabled=false;
                chZawartoscRKR_srednTempKomfSTOU.Checked=true; chZawartoscRKR_srednTempKomfSTOU.Enabled=false;
                panDeaktywacja2Czujnikowej.Visible=false;
                panATKATOdelta.Visible=false;
                chAktualizacjaParametrowPracy.Visible=false;
                // Zeroing SelectionLength leaves none of these combo boxes with highlighted text
                // after the layout change.
                cbRKRdnitygodnia.SelectionLength=0; cbGroupS2Type1.SelectionLength=0; cbGroupS2Type2.SelectionLength=0; cbGroupS2Type3.SelectionLength=0; cbRKRmocnadajnika.SelectionLength=0;
                chOMSwysylajHistorie.Visible=false;
                panSIMPLY.Visible=false;
                trybProstyWidoczny=false;

	        } else if (rbFW22.Checked) {
		        if (tabParametry.TabPages[tabParametry.TabPages.Count-1]!=tabTransmisjaRozszerzona) tabParametry.TabPages.Add(tabTransmisjaRozszerzona);
                btWyswietlLegende.Visible=false; btWyswietlLegende2.Visible=false; chSzyfrowanieFW26.Visible=false; chSzyfrowanieFW26_.Visible=false;
                ustaw_max_wspolczynnika_WMG_FW22();
		        grPrognozaBaterii.Visible=true;
                chPakietyKompatybilne.Visible=false;
                chResetDPlomba.Checked=true; chDisableOpenAlarm.Visible=false; chZdalnyCzujnik.Visible=false;
                chAktualizacjaRKR.Visible=true; grRKR.Visible=true;
                tabTransmisjaPodstawowa.Text=ed("langConfigTabTransmisjaPodstawowa"); tabTransmisjaRozszerzona.Text=ed("langConfigTabTransmisjaRozszerzona");
		        // Only the serial-number group depends on tbOdblokowanieDev containing
		        // hasloSuperAdmin. The private-key group after it on the same line is shown in
		        // every case.
		        if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin)>-1) grNowyNumerSeryjny.Visible=true; grKluczPrywatny.Visible=true;
		        chDezaktywacjaCzasuLetniego.Visible=true; nudOkresPracyUrzadzenia.Visible=true; labOkresPracyUrzadzenia.Visible=true;
		        chSzyfrowanieRKP.Visible=true; chSzyfrowanieRKR1.Visible=true; chSzyfrowanieRKR2.Visible=true; chSzyfrowanieRKR3.Visible=true;
                // In the Polish language the four packet-encryption boxes follow the private key:
                // all on when nudPrivateKey is nonzero, all off when it is zero. In other
                // languages their state is left unchanged.
                if (comm.wybranyJezyk==JezykKomunikacji.polski) {
                    if (nudPrivateKey.Value!=0)
                    {
                        chSzyfrowanieRKP.Checked=true; chSzyfrowanieRKR1.Checked=true; chSzyfrowanieRKR2.Checked=true; chSzyfrowanieRKR3.Checked=true;
                    } else {
                        chSzyfrowanieRKP.Checked=false; chSzyfrowanieRKR1.Checked=false; chSzyfrowanieRKR2.Checked=false; chSzyfrowanieRKR3.Checked=false;
                    }
                }
                comm._OMS=false;
                grZawartoscRKP.Visible=true; grZawartoscRozszerzonegoPakietu.Visible=true;
                chNadawajRKR2.Visible=true; chNadawajRKR3.Visible=true;
                grZawartoscGrupyS1.Visible=false; grZawartoscGrupyS2.Visible=false;
                // FW22 re-enables the RKP and RKR content entries that FW1 locks, but keeps their
                // current Checked values.
                chZawartoscRKP_dataOkresuRozliczeniowego.Visible=true; chZawartoscRKP_liczbaPomiarowTTU16.Visible=true; chZawartoscRKP_wskazanieC.Visible=true; 
                chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Enabled=true;
                chZawartoscRKP_srTempKomfSprzedMiesiaca.Enabled=true;
                chZawartoscRKP_SrTempKomfSTO.Enabled=true;
                chZawartoscRKP_wskazanieSprzed2i3miesiecy.Enabled=true;
                chZawartoscRKP_wskazanieSprzedMiesiaca.Enabled=true;
                chZawartoscRKR_liczbaPomiarowTempKolTKU21_28_35.Visible=true; chZawartoscRKR_wartoscIdataMaxATK1lubATT.Visible=true;
                chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Enabled=true;
                chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Enabled=true;
                chZawartoscRKR_liczbaSumowanLTU.Enabled=true;
                chZawartoscRKR_srednTempKolektoraSTKU.Enabled=true;
                chZawartoscRKR_srednTempKomfSTOU.Enabled=true;
                panDeaktywacja2Czujnikowej.Visible=false;
                panATKATOdelta.Visible=false;
                chAktualizacjaParametrowPracy.Visible=true;
                cbRKRdnitygodnia.SelectionLength=0; cbGroupS2Type1.SelectionLength=0; cbGroupS2Type2.SelectionLength=0; cbGroupS2Type3.SelectionLength=0; cbRKRmocnadajnika.SelectionLength=0;
                chOMSwysylajHistorie.Visible=false;
                panSIMPLY.Visible=false;
                trybProstyWidoczny=false;

	        } else if (rbFW26.Checked) {
		        if (tabParametry.TabPages[tabParametry.TabPages.Count-1]!=tabTransmisjaRozszerzona) tabParametry.TabPages.Add(tabTransmisjaRozszerzona);
                // chPakietyKompatybilne is shown only in super-administrator mode. This branch
                // never hides it, so otherwise it keeps its earlier visibility.
                if ((comm.TrybSuperAdministrator)) {
                    chPakietyKompatybilne.Visible=true;
                }
                btWyswietlLegende.Visible=true; btWyswietlLegende2.Visible=true; chSzyfrowanieFW26.Visible=true; chSzyfrowanieFW26_.Visible=true;
		        // FW26 uses the single chSzyfrowanieFW26 box. It is checked only in Polish with a
		        // nonzero private key, and cleared in every other case.
		        if (comm.wybranyJezyk==JezykKomunikacji.polski) {
                    if (nudPrivateKey.Value!=0)
                        chSzyfrowanieFW26.Checked=true;
                    else
                        chSzyfrowanieFW26.Checked=false;
                } else
                    chSzyfrowanieFW26.Checked=false;
		        // chResetDPlomba is cleared here, whereas the FW1 and FW22 branches check it.
		        chResetDPlomba.Checked=false;
                ustaw_max_wspolczynnika_WMG_FW26();
                grPrognozaBaterii.Visible=true;
                // The hasloAdmin test runs first: if the text contains it, only chDisableOpenAlarm
                // is shown and the super-admin test is skipped. When neither password matches,
                // neither box is hidden here.
                if (tbOdblokowanieDev.Text.IndexOf(hasloAdmin)>-1) {
                    chDisableOpenAlarm.Visible=true;
                } else if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin)>-1) {
                    chDisableOpenAlarm.Visible=true; chZdalnyCzujnik.Visible=true;
                }
                chAktualizacjaRKR.Visible=true; grRKR.Visible=true;
                tabTransmisjaPodstawowa.Text=ed("langConfigTabTransmisjaPodstawowaFW26"); tabTransmisjaRozszerzona.Text=ed("langConfigTabTransmisjaRozszerzonaFW26");
		        // Here the serial-number group depends on comm.TrybSuperAdministrator rather than
		        // on the password text. The private-key group is shown in every case.
		        if (comm.TrybSuperAdministrator) grNowyNumerSeryjny.Visible=true; 
                grKluczPrywatny.Visible=true;
		        chDezaktywacjaCzasuLetniego.Visible=true; nudOkresPracyUrzadzenia.Visible=true; labOkresPracyUrzadzenia.Visible=true;

                // FW26 replaces the per-packet RKP and RKR content groups and encryption boxes
                // with the S1 and S2 group settings.
                grZawartoscRKP.Visible=false; grZawartoscRozszerzonegoPakietu.Visible=false;
                chSzyfrowanieRKP.Visible=false; chSzyfrowanieRKR1.Visible=false; chSzyfrowanieRKR2.Visible=false; chSzyfrowanieRKR3.Visible=false;
                chNadawajRKR2.Visible=false; chNadawajRKR3.Visible=false;
                chAktualizacjaParametrowPracy.Visible=true;
                // comm._OMS follows the medium, so FW26 over radio or opto clears it.
                comm._OMS=rbOMS.Checked;
                grZawartoscGrupyS1.Visible=true; grZawartoscGrupyS2.Visible=true;
                cbRKRdnitygodnia.SelectionLength=0; cbGroupS2Type1.SelectionLength=0; cbGroupS2Type2.SelectionLength=0; cbGroupS2Type3.SelectionLength=0; cbRKRmocnadajnika.SelectionLength=0;
                panDeaktywacja2Czujnikowej.Visible=false;
                panATKATOdelta.Visible=false;
                chOMSwysylajHistorie.Visible=false;
                panSIMPLY.Visible=false;
                trybProstyWidoczny=false;
                
	        } else if (rbFW29.Checked) {
		        if (tabParametry.TabPages[tabParametry.TabPages.Count-1]!=tabTransmisjaRozszerzona) tabParametry.TabPages.Add(tabTransmisjaRozszerzona);
                // The history option is shown only for FW29 over OMS.
                if (rbOMS.Checked) chOMSwysylajHistorie.Visible=true; else chOMSwysylajHistorie.Visible=false;
                // Super-administrator mode adds the compatibility box, panATKATOdelta and
                // panDeaktywacja2Czujnikowej. None of them is hidden in this branch.
                if (comm.TrybSuperAdministrator) {
                    chPakietyKompatybilne.Visible=true;
                    panATKATOdelta.Visible=true;
                    panDeaktywacja2Czujnikowej.Visible=true;
                }
                btWyswietlLegende.Visible=true; btWyswietlLegende2.Visible=true; chSzyfrowanieFW26.Visible=true; chSzyfrowanieFW26_.Visible=true;
                if (comm.wybranyJezyk==JezykKomunikacji.polski) {
                    if (nudPrivateKey.Value!=0)
                        chSzyfrowanieFW26.Checked=true;
                    else
                        chSzyfrowanieFW26.Checked=false;
                } else
                    chSzyfrowanieFW26.Checked=false;
                chResetDPlomba.Checked=false;
                ustaw_max_wspolczynnika_WMG_FW26();
                grPrognozaBaterii.Visible=true;
                if (tbOdblokowanieDev.Text.IndexOf(hasloAdmin)>-1) {
                    chDisableOpenAlarm.Visible=true;
                } else if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin)>-1) {
                    chDisableOpenAlarm.Visible=true; chZdalnyCzujnik.Visible=true;
                }
                chAktualizacjaRKR.Visible=true; grRKR.Visible=true;
                tabTransmisjaPodstawowa.Text=ed("langConfigTabTransmisjaPodstawowaFW26"); tabTransmisjaRozszerzona.Text=ed("langConfigTabTransmisjaRozszerzonaFW26");
		        // This follows the FW22 pattern: only the serial-number group depends on
		        // hasloSuperAdmin, and the private-key group is always shown.
		        if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin)>-1) grNowyNumerSeryjny.Visible=true; grKluczPrywatny.Visible=true;
		        chDezaktywacjaCzasuLetniego.Visible=true; nudOkresPracyUrzadzenia.Visible=true; labOkresPracyUrzadzenia.Visible=true;

                grZawartoscRKP.Visible=false; grZawartoscRozszerzonegoPakietu.Visible=false;
                chSzyfrowanieRKP.Visible=false; chSzyfrowanieRKR1.Visible=false; chSzyfrowanieRKR2.Visible=false; chSzyfrowanieRKR3.Visible=false;
                chNadawajRKR2.Visible=false; chNadawajRKR3.Visible=false;
                chAktualizacjaParametrowPracy.Visible=true;
                comm._OMS=rbOMS.Checked;
                grZawartoscGrupyS1.Visible=true; grZawartoscGrupyS2.Visible=true;
                cbRKRdnitygodnia.SelectionLength=0; cbGroupS2Type1.SelectionLength=0; cbGroupS2Type2.SelectionLength=0; cbGroupS2Type3.SelectionLength=0; cbRKRmocnadajnika.SelectionLength=0;
                // The SIMPLY panel is shown for FW29 over OMS. Without OMS, the medium block above
                // has already hidden it.
                if (rbOMS.Checked) {
                    panSIMPLY.Visible=true;
                    trybProstyWidoczny=true;
                }
                
	        }

	        // OMS is applied after the firmware branch and overrides part of it. The extended tab
	        // is removed, chSzyfrowanieFW26 is forced on, the RKR options and the private-key
	        // group are hidden, and the S1 and S2 groups are hidden as well.
	        if (rbOMS.Checked) {
		        // The tab is removed only when it is the last page, matching the append test in
		        // the firmware branches.
		        if (tabParametry.TabPages[tabParametry.TabPages.Count-1]==tabTransmisjaRozszerzona) tabParametry.TabPages.Remove(tabTransmisjaRozszerzona);
                chPakietyKompatybilne.Visible=false;
                btWyswietlLegende.Visible=false; btWyswietlLegende2.Visible=false; chSzyfrowanieFW26.Visible=true; chSzyfrowanieFW26_.Visible=true;
                chSzyfrowanieFW26.Checked=true;
                chResetDPlomba.Checked=false;
                ustaw_max_wspolczynnika_WMG_FW26();
                grPrognozaBaterii.Visible=true;
                if (tbOdblokowanieDev.Text.IndexOf(hasloAdmin)>-1) {
                    chDisableOpenAlarm.Visible=true;
                } else if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin)>-1) {
                    chDisableOpenAlarm.Visible=true; chZdalnyCzujnik.Visible=true;
                }
                chAktualizacjaRKR.Visible=false; grRKR.Visible=false;
                // The extended tab's title is emptied, since the tab has just been removed.
                tabTransmisjaPodstawowa.Text=ed("langConfigTabTransmisjaPodstawowaFW26OMS"); tabTransmisjaRozszerzona.Text="";
                if (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin)>-1) grNowyNumerSeryjny.Visible=true; 
                grKluczPrywatny.Visible=false;
		        chDezaktywacjaCzasuLetniego.Visible=true; nudOkresPracyUrzadzenia.Visible=true; labOkresPracyUrzadzenia.Visible=true;
                grZawartoscRKP.Visible=false; grZawartoscRozszerzonegoPakietu.Visible=false;
                chSzyfrowanieRKP.Visible=false; chSzyfrowanieRKR1.Visible=false; chSzyfrowanieRKR2.Visible=false; chSzyfrowanieRKR3.Visible=false;
                chNadawajRKR2.Visible=false; chNadawajRKR3.Visible=false;
                chAktualizacjaParametrowPracy.Visible=true;
                comm._OMS=true;
                grZawartoscGrupyS1.Visible=false; grZawartoscGrupyS2.Visible=false;
                
		        // When no saved entry is being loaded, every RKP month is switched on. During a
		        // load, the current month values are kept.
		        if (!wczytywanie_parametrow_z_listy) {
                    chRKPStyczen.Checked=true; chRKPLuty.Checked=true; chRKPMarzec.Checked=true; chRKPKwiecien.Checked=true; chRKPMaj.Checked=true; chRKPCzerwiec.Checked=true;
                    chRKPLipiec.Checked=true; chRKPSierpien.Checked=true; chRKPWrzesien.Checked=true; chRKPPazdziernik.Checked=true; chRKPListopad.Checked=true; chRKPGrudzien.Checked=true;
                }
	        }


	        // Defaults for languages other than Polish, skipped while a saved entry is loaded so
	        // its values survive. RKP gets every month, with September included only under OMS.
	        // RKR gets only September, and only without OMS.
	        if (!wczytywanie_parametrow_z_listy) {
	            if (comm.wybranyJezyk!=JezykKomunikacji.polski) {
                    chRKPStyczen.Checked=true; chRKPLuty.Checked=true; chRKPMarzec.Checked=true; chRKPKwiecien.Checked=true; chRKPMaj.Checked=true; chRKPCzerwiec.Checked=true;
                    chRKPLipiec.Checked=true; chRKPSierpien.Checked=true; chRKPWrzesien.Checked=(rbOMS.Checked ? true : false); chRKPPazdziernik.Checked=true; chRKPListopad.Checked=true; chRKPGrudzien.Checked=true;
                    
                    chRKRstyczen.Checked=false; chRKRluty.Checked=false; chRKRmarzec.Checked=false; chRKRkwiecien.Checked=false; chRKRmaj.Checked=false; chRKRczerwiec.Checked=false;
                    chRKRlipiec.Checked=false; chRKRsierpien.Checked=false; chRKRwrzesien.Checked=(rbOMS.Checked ? false : true); chRKRpazdziernik.Checked=false; chRKRlistopad.Checked=false; chRKRgrudzien.Checked=false;
                    
                    // FW1, FW22 and FW26 share the same defaults for both packets: hours 8 to 18,
                    // the langDniTygodniaPonPia day text, days 1 to 31 and step 30.
                    if (rbFW1.Checked) {
                        chAktualizacjaRKP.Checked=true;
                        nudRKPodgodz.Value=8; nudRKPdogodz.Value=18; cbRKPdnitygodnia.Text=ed("langDniTygodniaPonPia"); nudRKPdnimiesiaca_od.Value=1; nudRKPdnimiesiaca_do.Value=31; nudRKPodstep.Value=30;
                        chAktualizacjaRKR.Checked=true;
                        nudRKRodgodz.Value=8; nudRKRdogodz.Value=18; cbRKRdnitygodnia.Text=ed("langDniTygodniaPonPia"); nudRKRdnimiesiaca_od.Value=1; nudRKRdnimiesiaca_do.Value=31; nudRKRodstep.Value=30;
                    } else if (rbFW22.Checked) {
                        chAktualizacjaRKP.Checked=true;
                        nudRKPodgodz.Value=8; nudRKPdogodz.Value=18; cbRKPdnitygodnia.Text=ed("langDniTygodniaPonPia"); nudRKPdnimiesiaca_od.Value=1; nudRKPdnimiesiaca_do.Value=31; nudRKPodstep.Value=30;
                        chAktualizacjaRKR.Checked=true;
                        nudRKRodgodz.Value=8; nudRKRdogodz.Value=18; cbRKRdnitygodnia.Text=ed("langDniTygodniaPonPia"); nudRKRdnimiesiaca_od.Value=1; nudRKRdnimiesiaca_do.Value=31; nudRKRodstep.Value=30;
                    } else if (rbFW26.Checked) {
                        chAktualizacjaRKP.Checked=true;
                        nudRKPodgodz.Value=8; nudRKPdogodz.Value=18; cbRKPdnitygodnia.Text=ed("langDniTygodniaPonPia"); nudRKPdnimiesiaca_od.Value=1; nudRKPdnimiesiaca_do.Value=31; nudRKPodstep.Value=30;
                        chAktualizacjaRKR.Checked=true;
                        nudRKRodgodz.Value=8; nudRKRdogodz.Value=18; cbRKRdnitygodnia.Text=ed("langDniTygodniaPonPia"); nudRKRdnimiesiaca_od.Value=1; nudRKRdnimiesiaca_do.Value=31; nudRKRodstep.Value=30;
                    } else if (rbFW29.Checked) {
                        // FW29 differs only in RKP: hours 6 to 20, langDniTygodniaCodziennie and
                        // step 60. RKR keeps the shared defaults.
                        chAktualizacjaRKP.Checked=true;
                        nudRKPodgodz.Value=6; nudRKPdogodz.Value=20; cbRKPdnitygodnia.Text=ed("langDniTygodniaCodziennie"); nudRKPdnimiesiaca_od.Value=1; nudRKPdnimiesiaca_do.Value=31; nudRKPodstep.Value=60;
                        chAktualizacjaRKR.Checked=true;
                        nudRKRodgodz.Value=8; nudRKRdogodz.Value=18; cbRKRdnitygodnia.Text=ed("langDniTygodniaPonPia"); nudRKRdnimiesiaca_od.Value=1; nudRKRdnimiesiaca_do.Value=31; nudRKRodstep.Value=30;
                    }        	            
                    
                }
            }
            // These two are called last, after every control above has reached its final state.
            liczZywotnosc();
            AktualizujDaneProgramowania();
        }
        
        #region zdarzenia kontrolek od wyglądu
        /// <summary>
        /// Ignored while the synchronisation code itself is changing buttons. A change the user
        /// makes marks the first button set as the source and rebuilds the whole layout.
        /// </summary>
        private void rbFW1_CheckedChanged(object sender, EventArgs e) {
            if (!semaforPrzeciwRekurencji) {
                zmianaInterfejsuPrzez=ZmianaInterfejsuWywolanaPrzez.polski;
                ustawDostepneElementyDlaTypowPodzielnikow ();
            }
        }
        #endregion
        
        #region formularz wg.dokum.V29 programowanie alarmu
        
        /// <summary>
        /// W formularzu na podstawie Mocy grzejnika i wartości referencyjnej wylicza Współczynnik mocy grzejnika i podstawia go do definicji grzejnika
        /// </summary>
        private void obliczWspolczynnikGrzejnika_i_przypisz() {
            double mocGrzejnika, mocRef, wsp;
            // Both powers are truncated to their integer parts before the division. For example,
            // 1500 and 1000 give 1.5, shown as "1.500" with the current culture's decimal
            // separator.
            mocGrzejnika=(int)nudMocGrzejnika.Value;
            mocRef=(int)nudMocReferencyjna.Value;
            wsp=mocGrzejnika/mocRef;
            tbWspolczynnikWyliczony.Text=string.Format("{0:0.000}",wsp);
            // The coefficient is capped at 2. For example, 2500 over 1000 gives 2.5, which turns
            // the box red, writes 2 to nudWMM and shows labSkorygujMoce. A zero reference gives
            // infinity, or NaN when both powers are zero; both fail this test and take the capped
            // branch too.
            if (wsp<=2) {
                tbWspolczynnikWyliczony.BackColor=Color.White;
                tbWspolczynnikWyliczony.ForeColor=Color.Black;
                // The ratio must lie within nudWMM's Minimum and Maximum, otherwise the
                // NumericUpDown setter throws ArgumentOutOfRangeException.
                nudWMM.Value=(decimal)wsp;
                labSkorygujMoce.Visible=false;
            } else {
                tbWspolczynnikWyliczony.BackColor=Color.Red;
                tbWspolczynnikWyliczony.ForeColor=Color.White;
                nudWMM.Value=2;
                labSkorygujMoce.Visible=true;
            }
        }
        /// <summary>
        /// Pokazuje/ukrywa panel Formularza do wyliczania Współczynnika mocy grzejnika
        /// </summary>
        private void btObliczWsp_Click(object sender, EventArgs e) {
            // Toggles the calculator. On opening it recomputes at once, so nudWMM reflects the
            // current powers.
            if (grMoceDoWspolczynnika.Visible) {
                grMoceDoWspolczynnika.Visible=false;
            } else {
                grMoceDoWspolczynnika.Visible=true;
                obliczWspolczynnikGrzejnika_i_przypisz();
            }
        }
        #region obsługa zmian w polach mocy
        /// <summary>
        /// Either power change recomputes and writes nudWMM, even while grMoceDoWspolczynnika is
        /// hidden.
        /// </summary>
        private void nudMocGrzejnika_ValueChanged(object sender, EventArgs e) {
            obliczWspolczynnikGrzejnika_i_przypisz();
        }
        private void nudMocReferencyjna_ValueChanged(object sender, EventArgs e) {
            obliczWspolczynnikGrzejnika_i_przypisz();
        }
        #endregion
        
        #endregion
        
        #region obsługa zarządzania ustawieniami bieżącymi
        private void ustawProgramDewelopersko() {
            RegistryKey k;
            bool c=true;
        }
        private void cbListaKonfiguracji_KeyPress_1(object sender, KeyPressEventArgs e) {
            // Each typed character is replaced by the null character, so keystrokes do not edit
            // the text; an entry can only be picked from the list.
            e.KeyChar='\0';
        }
        private void cbListaKonfiguracji_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting an item loads it exactly as a click on the list does.
            cbListaKonfiguracji_Click(sender, e);
        }
        private void cbListaKonfiguracji_Click(object sender, EventArgs e) {
            // Empty text means no entry is chosen; deleting an entry returns the box to this
            // state.
            if (cbListaKonfiguracji.Text!="") {
                // Raised for the duration of the load so that, if control changes reach
                // ustawDostepneElementyDlaTypowPodzielnikow, it keeps the loaded months and
                // schedules.
                wczytywanie_parametrow_z_listy=true;
                // Items begin with a two-digit number: "03 opis" gives 3, which is index 2 in
                // spisKonfiguracji. Text shorter than two characters, or with a prefix that is not
                // a number, throws.
                int nrWpisu=Convert.ToInt16(cbListaKonfiguracji.Text.Substring(0,2))-1;
                // The whole stored string, description included, is passed on.
                ustawKonfiguracjeWGCiagu(spisKonfiguracji[nrWpisu].ToString());
                wczytywanie_parametrow_z_listy=false;
            }
        }
        private void btUsunWybranaKonfiguracje_Click(object sender, EventArgs e) {
            if (cbListaKonfiguracji.Text!="") {
                // The same prefix-to-index conversion as loading. Later entries shift down one
                // place, so their numbers change once the list is rebuilt.
                spisKonfiguracji.RemoveAt(Convert.ToInt16(cbListaKonfiguracji.Text.Substring(0,2))-1);
                cbListaKonfiguracji.Text="";
                // Both the registry and the combo box are rebuilt from spisKonfiguracji, in that
                // order.
                zapiszKonfiguracjeDoRejestru();
                wczytajKonfiguracjeDoComboboxu(cbListaKonfiguracji);
            }
        }
        private void btZachowajUstawieniaProgramowania_Click(object sender, EventArgs e) {
            // At most 99 entries keeps every number within the two-digit prefix the handlers
            // parse. A 100th entry would be listed as "100 …" and read back as 10, which is index
            // 9.
            if (spisKonfiguracji.Count<99) {
                string opis;
                // The description is the typed name plus today's short date in the current
                // culture.
                opis=tbNazwaKonfiguracji.Text+" "+DateTime.Now.ToShortDateString();
                // Each entry is stored as the settings string, a '|' separator, then the
                // description.
                spisKonfiguracji.Add(ciagKonfiguracjiAktualnej()+"|"+opis);
                zapiszKonfiguracjeDoRejestru();
                wczytajKonfiguracjeDoComboboxu(cbListaKonfiguracji);
            }
        }
        /// <summary>
        /// Each item is the 1-based position in two digits, a space, then the text after the first
        /// '|' of the entry; the first entry "…|opis" becomes "01 opis". An entry without '|' is
        /// shown whole, because IndexOf returns -1 and the substring then starts at 0 with the full
        /// length.
        /// </summary>
        private void wczytajKonfiguracjeDoComboboxu(ComboBox kombo) {
            cbListaKonfiguracji.Items.Clear();
            for (int k=1; k<=spisKonfiguracji.Count; k++) {
                kombo.Items.Add(k.ToString("D2")+" "+spisKonfiguracji[k-1].ToString().Substring(spisKonfiguracji[k-1].ToString().IndexOf("|")+1,spisKonfiguracji[k-1].ToString().Length-spisKonfiguracji[k-1].ToString().IndexOf("|")-1));
            }
        }
        private void zapiszKonfiguracjeDoRejestru() {
            // The old count is taken first so that every previously written value can be removed.
            int liczbaBylo=liczKonfiguracjeWRejestrze();
            // The subkey under HKEY_CURRENT_USER is opened writable. All old values are deleted
            // first because the list may have shrunk: after removing one of five entries only four
            // are written, and confsettings5 would otherwise remain. DeleteValue without a second
            // argument throws when a named value is missing, so the count must match the values
            // actually present.
            RegistryKey k=Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
            // usunięcie poprzednich
            for (int l=1; l<=liczbaBylo; l++)
                k.DeleteValue("confsettings"+l.ToString());
            //wprowadzenie obecnego stanu listy
            for (int l=1; l<=spisKonfiguracji.Count; l++)
                k.SetValue("confsettings"+l.ToString(), spisKonfiguracji[l-1].ToString());
            k.Close();
        }
        #endregion
        
    }
}
