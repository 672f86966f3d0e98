/*
 * Turns a stored configuration string into the state of the programming form, and also handles the
 * user-management toggle, the logout button and hex entry in the key boxes. The string holds
 * single-character flags at fixed positions up to index 82, then a series of semicolon-separated
 * fields read one at a time from the front. The number of semicolons picks one of two layouts,
 * which differ in how firmware and transmission are chosen and in the fields at the tail. While
 * controls are being filled, BlokadaAktualizacji is held true. Afterwards the available months,
 * the programming data and the lifetime are recalculated once.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Runtime;

namespace PCComm
{
    public partial class frmMain : Form
    {
        #region Konwersje i operacje na danych
        /// <summary>
        /// Parses a numeric field from the configuration string using the current thread culture.
        /// </summary>
        private decimal KonwertujNaDecimal(string wartosc)
        {
            // Every comma is replaced by the culture's currency decimal separator before
            // conversion, so a value written with a comma parses in any culture. For example,
            // under a culture whose separator is ".", the text "2,5" becomes "2.5" and gives 2.5.
            // A text that isn't a number makes Convert.ToDecimal throw, and the caller's catch
            // handles it.
            return Convert.ToDecimal(wartosc.Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
        }
        #endregion Konwersje i operacje na danych
        #region Wczytywanie konfiguracji programowania
        /// <summary>
        /// Loads every programming control from one configuration string. Every control that reads
        /// a character sees a '1' as set and any other character as cleared, unless the line says
        /// otherwise. Reading stops at the first exception, such as an index past the end, a
        /// missing semicolon, an unparsable number or a value outside a NumericUpDown's range. The
        /// controls set before that point keep their new values, and the controls after it keep
        /// their old ones.
        /// </summary>
        private void ustawKonfiguracjeWGCiagu(string parametry)
        {
            // Held true while controls are filled one by one; it is cleared only after the catch,
            // so it is released even when parsing stops early.
            BlokadaAktualizacji = true;
            try{
                bool japoniaKorea = false;
                // The semicolon count alone chooses the layout. More than 25 semicolons marks the
                // longer japoniaKorea form, which carries an extra field before the tail.
                int ileSrednikow = 0;
                for (int i = 0; i < parametry.Length; i++)
                {
                    if (parametry[i] == ';') ileSrednikow++;
                }
                // For example, a string with 26 or more semicolons is read in the japoniaKorea
                // layout, and one with 25 or fewer in the other layout.
                if (ileSrednikow > 25) japoniaKorea = true;
                if (!japoniaKorea)
                {
                    // PrzelaczTrybProsty is called here only while trybProsty is true, and only
                    // for a language other than Polish.
                    if (comm.wybranyJezyk != JezykKomunikacji.polski && trybProsty) PrzelaczTrybProsty();//jezeli nie wybrano poslkiego i zaznaczony jest tryb prosty
                    // In this layout the character at index 0 drives only rbFW1: '1' checks it and
                    // anything else unchecks it.
                    if (parametry[0] == '1') rbFW1.Checked = true; else rbFW1.Checked = false;
                    // Index 1 chooses among FW22 ('1'), FW26 ('2') and OMS ('3'). Any other
                    // character leaves all three buttons as they were.
                    if (parametry[1] == '1') rbFW22.Checked = true; else if (parametry[1] == '2') rbFW26.Checked = true; else if (parametry[1] == '3') rbOMS.Checked = true;
                }
                else
                {
                    // In the japoniaKorea layout, index 1 selects the firmware: '0' gives FW1, '1'
                    // gives FW22 and '2' gives FW26. In each of these cases PrzelaczTrybProsty
                    // runs first, under the same condition as in the other layout.
                    if (parametry[1] == '0')
                    {
                        if (comm.wybranyJezyk != JezykKomunikacji.polski && trybProsty) PrzelaczTrybProsty();
                        rbFW1.Checked = true;
                    }
                    else if (parametry[1] == '1')
                    {
                        if (comm.wybranyJezyk != JezykKomunikacji.polski && trybProsty) PrzelaczTrybProsty();
                        rbFW22.Checked = true;
                    }
                    else if (parametry[1] == '2')
                    {
                        if (comm.wybranyJezyk != JezykKomunikacji.polski && trybProsty) PrzelaczTrybProsty();
                        rbFW26.Checked = true;
                    }
                    else
                    {
                        // Any other character at index 1 depends on the language. For Polish, FW29
                        // is checked. For any other language, PrzelaczTrybProsty is called only
                        // when trybProsty is false, and no firmware button is touched.
                        if (comm.wybranyJezyk != JezykKomunikacji.polski)
                        {
                            if (!trybProsty) PrzelaczTrybProsty();
                        }
                        else rbFW29.Checked = true;
                    }
                    // In this layout index 0 chooses the transmission: '0' gives rbRadio, '1'
                    // gives rbOpto, and any other character gives rbOMS.
                    if (parametry[0] == '0') rbRadio.Checked = true; else if (parametry[0] == '1') rbOpto.Checked = true; else rbOMS.Checked = true;
                }
                // From here on both layouts share the fixed flag positions 2 to 82. This
                // one-character-per-option block is why the first field has to be at least 83
                // characters long.
                if (parametry[2] == '1') chSzyfrowanieRKP.Checked = true; else chSzyfrowanieRKP.Checked = false;
                if (parametry[3] == '1') chSzyfrowanieRKR1.Checked = true; else chSzyfrowanieRKR1.Checked = false;
                if (parametry[4] == '1') chSzyfrowanieRKR2.Checked = true; else chSzyfrowanieRKR2.Checked = false;
                if (parametry[5] == '1') chSzyfrowanieRKR3.Checked = true; else chSzyfrowanieRKR3.Checked = false;
                if (parametry[6] == '1') chZawartoscRKR_wartoscIdataMaxATK1lubATT.Checked = true;   else chZawartoscRKR_wartoscIdataMaxATK1lubATT.Checked = false;
                if (parametry[7] == '1') chZawartoscRKR_liczbaPomiarowTempKolTKU21_28_35.Checked = true; else chZawartoscRKR_liczbaPomiarowTempKolTKU21_28_35.Checked = false;
                if (parametry[8] == '1') chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Checked = true; else chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Checked = false;
                if (parametry[9] == '1') chZawartoscRKR_liczbaSumowanLTU.Checked = true; else chZawartoscRKR_liczbaSumowanLTU.Checked = false;
                if (parametry[10] == '1') chZawartoscRKR_srednTempKomfSTOU.Checked = true; else chZawartoscRKR_srednTempKomfSTOU.Checked = false;
                if (parametry[11] == '1') chZawartoscRKR_srednTempKolektoraSTKU.Checked = true; else chZawartoscRKR_srednTempKolektoraSTKU.Checked = false;
                if (parametry[12] == '1') chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Checked = true; else chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Checked = false;
                if (parametry[13] == '1') chZawartoscRKP_dataOkresuRozliczeniowego.Checked = true; else chZawartoscRKP_dataOkresuRozliczeniowego.Checked = false;
                if (parametry[14] == '1') chZawartoscRKP_liczbaPomiarowTTU16.Checked = true; else chZawartoscRKP_liczbaPomiarowTTU16.Checked = false;
                if (parametry[15] == '1') chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Checked = true; else chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Checked = false;
                if (parametry[16] == '1') chZawartoscRKP_srTempKomfSprzedMiesiaca.Checked = true; else chZawartoscRKP_srTempKomfSprzedMiesiaca.Checked = false;
                if (parametry[17] == '1') chZawartoscRKP_SrTempKomfSTO.Checked = true; else chZawartoscRKP_SrTempKomfSTO.Checked = false;
                if (parametry[18] == '1') chZawartoscRKP_wskazanieSprzed2i3miesiecy.Checked = true; else chZawartoscRKP_wskazanieSprzed2i3miesiecy.Checked = false;
                if (parametry[19] == '1') chZawartoscRKP_wskazanieSprzedMiesiaca.Checked = true; else chZawartoscRKP_wskazanieSprzedMiesiaca.Checked = false;
                if (parametry[20] == '1') chZawartoscRKP_wskazanieC.Checked = true; else chZawartoscRKP_wskazanieC.Checked = false;
                if (parametry[21] == '1') chAktualizacjaParametrowPracy.Checked = true; else chAktualizacjaParametrowPracy.Checked = false;
                if (parametry[22] == '1') chDezaktywacjaCzasuLetniego.Checked = true; else chDezaktywacjaCzasuLetniego.Checked = false;
                if (parametry[23] == '1') chPrzypiszNowyNrSeryjny.Checked = true; else chPrzypiszNowyNrSeryjny.Checked = false;
                if (parametry[24] == '1') chAktualizujKluczPrywatny.Checked = true; else chAktualizujKluczPrywatny.Checked = false;
                if (parametry[26] == '1') chAktualizacjaWspKor.Checked = true; else chAktualizacjaWspKor.Checked = false;
                // Indexes 27 to 38 give one three-way choice for each of the twelve month rows m1
                // to m12. '1' selects a, '2' selects b, and any other character selects c, so a
                // row is never left without a choice.
                if (parametry[27] == '1') m1a.Checked = true; else if (parametry[27] == '2') m1b.Checked = true; else m1c.Checked = true;
                if (parametry[28] == '1') m2a.Checked = true; else if (parametry[28] == '2') m2b.Checked = true; else m2c.Checked = true;
                if (parametry[29] == '1') m3a.Checked = true; else if (parametry[29] == '2') m3b.Checked = true; else m3c.Checked = true;
                if (parametry[30] == '1') m4a.Checked = true; else if (parametry[30] == '2') m4b.Checked = true; else m4c.Checked = true;
                if (parametry[31] == '1') m5a.Checked = true; else if (parametry[31] == '2') m5b.Checked = true; else m5c.Checked = true;
                if (parametry[32] == '1') m6a.Checked = true; else if (parametry[32] == '2') m6b.Checked = true; else m6c.Checked = true;
                if (parametry[33] == '1') m7a.Checked = true; else if (parametry[33] == '2') m7b.Checked = true; else m7c.Checked = true;
                if (parametry[34] == '1') m8a.Checked = true; else if (parametry[34] == '2') m8b.Checked = true; else m8c.Checked = true;
                if (parametry[35] == '1') m9a.Checked = true; else if (parametry[35] == '2') m9b.Checked = true; else m9c.Checked = true;
                if (parametry[36] == '1') m10a.Checked = true; else if (parametry[36] == '2') m10b.Checked = true; else m10c.Checked = true;
                if (parametry[37] == '1') m11a.Checked = true; else if (parametry[37] == '2') m11b.Checked = true; else m11c.Checked = true;
                if (parametry[38] == '1') m12a.Checked = true; else if (parametry[38] == '2') m12b.Checked = true; else m12c.Checked = true;
                // Indexes 39 to 50 set the d checkbox of each month row in the same order.
                if (parametry[39] == '1') m1d.Checked = true; else m1d.Checked = false;
                if (parametry[40] == '1') m2d.Checked = true; else m2d.Checked = false;
                if (parametry[41] == '1') m3d.Checked = true; else m3d.Checked = false;
                if (parametry[42] == '1') m4d.Checked = true; else m4d.Checked = false;
                if (parametry[43] == '1') m5d.Checked = true; else m5d.Checked = false;
                if (parametry[44] == '1') m6d.Checked = true; else m6d.Checked = false;
                if (parametry[45] == '1') m7d.Checked = true; else m7d.Checked = false;
                if (parametry[46] == '1') m8d.Checked = true; else m8d.Checked = false;
                if (parametry[47] == '1') m9d.Checked = true; else m9d.Checked = false;
                if (parametry[48] == '1') m10d.Checked = true; else m10d.Checked = false;
                if (parametry[49] == '1') m11d.Checked = true; else m11d.Checked = false;
                if (parametry[50] == '1') m12d.Checked = true; else m12d.Checked = false;
                // Indexes 51 to 62 set the RKP month checkboxes, January to December.
                if (parametry[51] == '1') chRKPStyczen.Checked = true; else chRKPStyczen.Checked = false;
                if (parametry[52] == '1') chRKPLuty.Checked = true; else chRKPLuty.Checked = false;
                if (parametry[53] == '1') chRKPMarzec.Checked = true; else chRKPMarzec.Checked = false;
                if (parametry[54] == '1') chRKPKwiecien.Checked = true; else chRKPKwiecien.Checked = false;
                if (parametry[55] == '1') chRKPMaj.Checked = true; else chRKPMaj.Checked = false;
                if (parametry[56] == '1') chRKPCzerwiec.Checked = true; else chRKPCzerwiec.Checked = false;
                if (parametry[57] == '1') chRKPLipiec.Checked = true; else chRKPLipiec.Checked = false;
                if (parametry[58] == '1') chRKPSierpien.Checked = true; else chRKPSierpien.Checked = false;
                if (parametry[59] == '1') chRKPWrzesien.Checked = true; else chRKPWrzesien.Checked = false;
                if (parametry[60] == '1') chRKPPazdziernik.Checked = true; else chRKPPazdziernik.Checked = false;
                if (parametry[61] == '1') chRKPListopad.Checked = true; else chRKPListopad.Checked = false;
                if (parametry[62] == '1') chRKPGrudzien.Checked = true; else chRKPGrudzien.Checked = false;
                // Indexes 63 to 74 set the RKR month checkboxes, January to December.
                if (parametry[63] == '1') chRKRstyczen.Checked = true; else chRKRstyczen.Checked = false;
                if (parametry[64] == '1') chRKRluty.Checked = true; else chRKRluty.Checked = false;
                if (parametry[65] == '1') chRKRmarzec.Checked = true; else chRKRmarzec.Checked = false;
                if (parametry[66] == '1') chRKRkwiecien.Checked = true; else chRKRkwiecien.Checked = false;
                if (parametry[67] == '1') chRKRmaj.Checked = true; else chRKRmaj.Checked = false;
                if (parametry[68] == '1') chRKRczerwiec.Checked = true; else chRKRczerwiec.Checked = false;
                if (parametry[69] == '1') chRKRlipiec.Checked = true; else chRKRlipiec.Checked = false;
                if (parametry[70] == '1') chRKRsierpien.Checked = true; else chRKRsierpien.Checked = false;
                if (parametry[71] == '1') chRKRwrzesien.Checked = true; else chRKRwrzesien.Checked = false;
                if (parametry[72] == '1') chRKRpazdziernik.Checked = true; else chRKRpazdziernik.Checked = false;
                if (parametry[73] == '1') chRKRlistopad.Checked = true; else chRKRlistopad.Checked = false;
                if (parametry[74] == '1') chRKRgrudzien.Checked = true; else chRKRgrudzien.Checked = false;
                // Indexes 75 to 82 are the last fixed flags; anything between index 83 and the
                // first semicolon is not read.
                if (parametry[75] == '1') chResetDPlomba.Checked = true; else chResetDPlomba.Checked = false;
                if (parametry[76] == '1') chKasowanieHistorii.Checked = true; else chKasowanieHistorii.Checked = false;
                if (parametry[77] == '1') chNadawajRKR2.Checked = true; else chNadawajRKR2.Checked = false;
                if (parametry[78] == '1') chNadawajRKR3.Checked = true; else chNadawajRKR3.Checked = false;
                if (parametry[79] == '1') chAktualizacjaDataCzas.Checked = true; else chAktualizacjaDataCzas.Checked = false;
                if (parametry[80] == '1') chAktualizacjaRKP.Checked = true; else chAktualizacjaRKP.Checked = false;
                if (parametry[81] == '1') chAktualizacjaRKR.Checked = true; else chAktualizacjaRKR.Checked = false;
                if (parametry[82] == '1') chAktualizacjaOkresuRozliczeniowego.Checked = true; else chAktualizacjaOkresuRozliczeniowego.Checked = false;
                // Each pair of lines like this one drops everything up to and including the first
                // semicolon, then takes the text before the next semicolon as temp. When no
                // semicolon is left, IndexOf returns -1 and Substring(0, -1) throws, which ends
                // the parsing.
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                // This first numeric field is taken as the WMG value.
                string temp = parametry.Substring(0, parametry.IndexOf(";")); 
                decimal nud_temp = KonwertujNaDecimal(temp);
                // The maximum of nudWMG depends on the firmware chosen above, so the firmware
                // buttons have to be set before this point. If neither firmware pair is checked,
                // for example when OMS was chosen, nudWMG is left unchanged.
                if (rbFW1.Checked || rbFW22.Checked)
                {
                    nudWMG.Maximum = 16;
                    nudWMG.Value = nud_temp;
                }
                else if (rbFW26.Checked || rbFW29.Checked)
                {
                    // The value is clamped instead of being rejected. For example, a stored 12
                    // with FW26 becomes 4, while with FW1 a 12 is kept because the maximum there
                    // is 16.
                    nudWMG.Maximum = 4;
                    if (nud_temp > 4) nudWMG.Value = 4;
                    else nudWMG.Value = nud_temp;
                }
                // The fields that follow are positional. Each one goes straight into its
                // NumericUpDown, and a value outside that control's Minimum or Maximum throws and
                // ends the parsing.
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudWMM.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                // The start year, month and day come next, followed by the start and end day and
                // month of the billing period.
                nudStartRok.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudStartMiesiac.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudStartDzien.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudStartOkresDzien.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudStartOkresMiesiac.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudKoniecOkresMiesiac.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudKoniecOkresDzien.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                // The RKP transmission window: the hour from, the hour to, and then a weekday
                // code.
                nudRKPodgodz.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKPdogodz.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                // Weekday codes "1" to "6" map to fixed keys passed to ed. Any other text,
                // including an empty field, falls through to "langDniTygodniaPon". The combo box
                // is set by its Text, so the result has to match one of the box's entries.
                if (temp.CompareTo("1") == 0) cbRKPdnitygodnia.Text = ed("langDniTygodniaCodziennie");
                else if (temp.CompareTo("2") == 0) cbRKPdnitygodnia.Text = ed("langDniTygodniaPonWto");
                else if (temp.CompareTo("3") == 0) cbRKPdnitygodnia.Text = ed("langDniTygodniaPonSro");
                else if (temp.CompareTo("4") == 0) cbRKPdnitygodnia.Text = ed("langDniTygodniaPonCzwa");
                else if (temp.CompareTo("5") == 0) cbRKPdnitygodnia.Text = ed("langDniTygodniaPonSob");
                else if (temp.CompareTo("6") == 0) cbRKPdnitygodnia.Text = ed("langDniTygodniaPonPia");
                else cbRKPdnitygodnia.Text = ed("langDniTygodniaPon");
                // The RKP day-of-month range and the interval follow. After them come the RKR
                // hours, weekday code, day range and interval, in the same order as for RKP.
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKPdnimiesiaca_od.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKPdnimiesiaca_do.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKPodstep.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKRodgodz.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKRdogodz.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                if (temp.CompareTo("1") == 0) cbRKRdnitygodnia.Text = ed("langDniTygodniaCodziennie");
                else if (temp.CompareTo("2") == 0) cbRKRdnitygodnia.Text = ed("langDniTygodniaPonWto");
                else if (temp.CompareTo("3") == 0) cbRKRdnitygodnia.Text = ed("langDniTygodniaPonSro");
                else if (temp.CompareTo("4") == 0) cbRKRdnitygodnia.Text = ed("langDniTygodniaPonCzwa");
                else if (temp.CompareTo("5") == 0) cbRKRdnitygodnia.Text = ed("langDniTygodniaPonSob");
                else if (temp.CompareTo("6") == 0) cbRKRdnitygodnia.Text = ed("langDniTygodniaPonPia");
                else cbRKRdnitygodnia.Text = ed("langDniTygodniaPon");
                 parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKRdnimiesiaca_od.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKRdnimiesiaca_do.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudRKRodstep.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                // These are then followed by the private key number and the device working period.
                nudPrivateKey.Value = KonwertujNaDecimal(temp);
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                nudOkresPracyUrzadzenia.Value = KonwertujNaDecimal(temp);
                // This field packs six characters, one per combo box: three for group S1 and three
                // for group S2. A field shorter than six characters throws on indexing and ends
                // the parsing.
                parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                temp = parametry.Substring(0, parametry.IndexOf(";"));
                // The six calls run in order S1 types 1 to 3, then S2 types 1 to 3, matching
                // positions 0 to 5 of the field.
                ustawComboBox26WedlugCiagu(cbGroupS1Type1, temp[0]);
                ustawComboBox26WedlugCiagu(cbGroupS1Type2, temp[1]);
                ustawComboBox26WedlugCiagu(cbGroupS1Type3, temp[2]);
                ustawComboBox26WedlugCiagu(cbGroupS2Type1, temp[3]);
                ustawComboBox26WedlugCiagu(cbGroupS2Type2, temp[4]);
                ustawComboBox26WedlugCiagu(cbGroupS2Type3, temp[5]);
                // The shorter layout ends with a single tail that has no terminating semicolon.
                // That is why temp takes the whole remaining string here instead of cutting it at
                // a semicolon.
                if (!japoniaKorea) // parametry z ciagu zapisanego w rejestrze
                {
                    // The tail's three characters are the remote sensor, the disable-open-alarm
                    // flag and FW26 encryption.
                    parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                    temp = parametry;
                    if (temp[0] == '1') chZdalnyCzujnik.Checked = true; else chZdalnyCzujnik.Checked = false;
                    if (temp[1] == '1') chDisableOpenAlarm.Checked = true; else chDisableOpenAlarm.Checked = false;
                    if (temp[2] == '1') chSzyfrowanieFW26.Checked = true; else chSzyfrowanieFW26.Checked = false;
                }
                else // parametry z ciagu zapisanego w pamieci EEPROM urzadzenia
                {
                    // The japoniaKorea layout has one more semicolon-terminated field before its
                    // tail.
                    parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                    temp = parametry.Substring(0, parametry.IndexOf(";"));
                    // The first two options are set only if their checkbox is visible. A '1' for a
                    // hidden checkbox still clears it, so options that are not shown are never
                    // left checked.
                    if (temp[0] == '1' && chZdalnyCzujnik.Visible) chZdalnyCzujnik.Checked = true; else chZdalnyCzujnik.Checked = false;
                    if (temp[1] == '1' && chDisableOpenAlarm.Visible) chDisableOpenAlarm.Checked = true; else chDisableOpenAlarm.Checked = false;
                    if (temp[2] == '1') chSzyfrowanieFW26.Checked = true; else chSzyfrowanieFW26.Checked = false;


                    // The last part runs to the end of the string and carries four characters,
                    // each gated by the visibility of its panel or group.
                    parametry = parametry.Substring(parametry.IndexOf(";") + 1, parametry.Length - (parametry.IndexOf(";") + 1));
                    temp = parametry;
                    // The mapping is inverted here: '0' with a visible panATKATOdelta selects
                    // rbWarunek2, and every other case selects rbWarunek1.
                    if (temp[0] == '0' && panATKATOdelta.Visible) rbWarunek2.Checked = true; else rbWarunek1.Checked = true;
                    if (temp[1] == '1' && panDeaktywacja2Czujnikowej.Visible) chDezaktywacjaMetodyDwuczujnikowej.Checked = true; else chDezaktywacjaMetodyDwuczujnikowej.Checked = false;
                    if (temp[2] == '1') chOMSwysylajHistorie.Checked = true; else chOMSwysylajHistorie.Checked = false;
                    // '1' with grProgStartu visible selects rb23; otherwise rb21 is selected, so
                    // one of the two is always checked.
                    if (temp[3] == '1' && grProgStartu.Visible) rb23.Checked = true; else rb21.Checked = true;

                    // The simple-mode controls are not stored in the string. They are derived from
                    // values already loaded above, so this block has to stay after the RKP, OMS
                    // history and FW26 encryption fields.
                    if (trybProstyWidoczny)
                    {
                        // An RKP start hour of 0 is read as the AMR profile. It gets a fixed 0 to
                        // 24 window, weekend sending on and history off, and both checkboxes are
                        // locked so the user can't change them.
                        if (nudRKPodgodz.Value == 0)
                        {
                            rbAMR.Checked = true;
                            nudSIMPLY_from.Value = 0;
                            nudSIMPLY_to.Value = 24;
                            chSIMPLY_NadawajWeekend.Checked = true;
                            chSIMPLY_historical.Checked = false;
                            chSIMPLY_NadawajWeekend.Enabled = false;
                            chSIMPLY_historical.Enabled = false;
                        }
                        else
                        {
                            chSIMPLY_NadawajWeekend.Enabled = true;
                            chSIMPLY_historical.Enabled = true;
                            // Any other start hour is read as walk-by, with a fixed 6 to 20 window
                            // and both checkboxes unlocked.
                            rbWalkBy.Checked = true;
                            nudSIMPLY_from.Value = 6;
                            nudSIMPLY_to.Value = 20;
                            // Weekend sending is on only when the RKP weekday combo holds exactly
                            // the text for code "1". For example, code "6" leaves it unchecked.
                            if (cbRKPdnitygodnia.Text == ed("langDniTygodniaCodziennie")) chSIMPLY_NadawajWeekend.Checked = true;
                            else chSIMPLY_NadawajWeekend.Checked = false;
                            if (chOMSwysylajHistorie.Checked) chSIMPLY_historical.Checked = true;
                            else chSIMPLY_historical.Checked = false;
                        }
                        // Simple-mode encryption copies the FW26 encryption checkbox.
                        chSIMPLY_szyfruj.Checked = chSzyfrowanieFW26.Checked;
                    }
                }
            }
            catch
            {
                //funkcja wyłapuje wyjątki zwiazane z nieprawidłowymi formatami wprowadzonych danych do formatki
            }
            // These steps run whether parsing finished or stopped early, so the dependent views
            // always reflect what was actually loaded.
            BlokadaAktualizacji = false;
            ustawDostepneMiesiace();
            AktualizujDaneProgramowania();
            liczZywotnosc();
        }
        /// <summary>
        /// Sets a message-type combo box from one code character. '1' to '8' give the digit, a dot
        /// and a space in front of the text ed returns for the matching key. '-' gives a dash and a
        /// space in front of the text for key 0. Any other character leaves the combo unchanged.
        /// </summary>
        private void ustawComboBox26WedlugCiagu(ComboBox combo, char znak)
        {
            if (znak == '1') combo.Text = "1. " + ed("langKomunikat26Typ1");
            else if (znak == '2') combo.Text = "2. " + ed("langKomunikat26Typ2");
            else if (znak == '3') combo.Text = "3. " + ed("langKomunikat26Typ3");
            else if (znak == '4') combo.Text = "4. " + ed("langKomunikat26Typ4");
            else if (znak == '5') combo.Text = "5. " + ed("langKomunikat26Typ5");
            else if (znak == '6') combo.Text = "6. " + ed("langKomunikat26Typ6");
            else if (znak == '7') combo.Text = "7. " + ed("langKomunikat26Typ7");
            else if (znak == '8') combo.Text = "8. " + ed("langKomunikat26Typ8");
            else if (znak == '-') combo.Text = "- " + ed("langKomunikat26Typ0");
        }
        /// <summary>
        /// Loads the default programming configuration. Outside simple mode the registry value can
        /// override the built-in default; in simple mode the registry is not read.
        /// </summary>
        private void OdtworzParametryKonfiguracjiZRejestru()
        {
            // Outside simple mode, the built-in default is picked by language first:
            // DomyslneParametryPL for Polish, DomyslneParametryENIT for any other.
            if (!trybProsty)
            {
                BlokadaAktualizacji = true;
                string domyslneParametry = "";
                if (comm.wybranyJezyk == JezykKomunikacji.polski) domyslneParametry = DomyslneParametryPL;
                else domyslneParametry = DomyslneParametryENIT;
                // The key is opened for writing under the current user. If the key doesn't exist,
                // OpenSubKey returns null and the calls on myKey throw.
                RegistryKey myKey = Registry.CurrentUser.OpenSubKey(kluczRejestru, true); //otwarcie klucza rejestru
                try
                {
                    // If the value "DefaultProgrammingConfig26" is absent, GetValue returns null
                    // and ToString throws. The empty catch then keeps the language default chosen
                    // above.
                    domyslneParametry = myKey.GetValue("DefaultProgrammingConfig26").ToString();//próba odczytania ciągu zawierającego domyślne ustawienia dla programowania
                }
                catch
                {
                }
                myKey.Close(); //zamkniecie klucza rejestru
                // BlokadaAktualizacji is already true here, and ustawKonfiguracjeWGCiagu clears it
                // again when it finishes. The lines after it then recompute the programming data
                // and lifetime a second time.
                ustawKonfiguracjeWGCiagu(domyslneParametry);
                BlokadaAktualizacji = false;
                AktualizujDaneProgramowania();
                liczZywotnosc();
            }
            else
            {
                // In simple mode the ENIT default is loaded directly, regardless of the selected
                // language.
                ustawKonfiguracjeWGCiagu(DomyslneParametryENIT);
            }
        }
        #endregion Wczytywanie konfiguracji programowania
        #region Zarządzanie użytkownikami

        /// <summary>
        /// Switches user management on or off by writing "UserManagement" as "0" or "1" under the
        /// program's registry key, after the user confirms.
        /// </summary>
        private void btZarzadzanieUzytkownikami_Click(object sender, EventArgs e)
        {
            RegistryKey myKey; 
            // The direction of the switch comes from uprawnienia_wlaczone. The handler writes only
            // the registry and never changes that field, so the running session keeps its current
            // mode.
            if (uprawnienia_wlaczone)
            {
                if (MessageBox.Show(ed("langCzyWylaczycUprawnienia"), ed("langUwaga"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    myKey = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
                    // The value is stored as the string "0", not a number. Because the current
                    // session still uses its old setting, the user is then asked to restart the
                    // program.
                    myKey.SetValue("UserManagement", "0"); 
                    myKey.Close();
                    MessageBox.Show(ed("langProszeZrestartowacProgram"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                if (MessageBox.Show(ed("langCzyWlaczycUprawnienia"), ed("langUwaga"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    myKey = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
                    // Turning user management on stores the string "1" in the same registry value.
                    myKey.SetValue("UserManagement", "1"); 
                    myKey.Close();
                    MessageBox.Show(ed("langProszeZrestartowacProgram"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Opens the login window modally and disposes of it once it closes. After that, the label
        /// and the user-management button are refreshed from whatever login state the window left
        /// behind.
        /// </summary>
        private void btWyloguj_Click(object sender, EventArgs e)
        {
            Logowanie logowanie_okno = new Logowanie(this);
            logowanie_okno.ShowDialog();
            logowanie_okno.Dispose();
            labZalogowanyUzytkownik.Text = zalogowanyUzytkownik;
            // The user-management button is enabled only when all four permission flags are true,
            // so losing any single one disables it. With bool operands, & gives the same result as
            // && but evaluates all four flags.
            if (uprawnienia_Programowanie & uprawnienia_EdycjaList & uprawnienia_KonfiguracjaProgramu & uprawnienia_ImportDanych)
                btZarzadzanieUzytkownikami.Enabled = true;
            else
                btZarzadzanieUzytkownikami.Enabled = false;
        }
        #endregion Zarządzanie użytkownikami
        #region Zdarzenia dla pola KEY

        /// <summary>
        /// Checks one typed character and returns it unchanged if it is a hex digit or backspace
        /// (code 8); otherwise it returns the null character.
        /// </summary>
        private char kasujNieHEX(char e)//pole akceptuje tylko cyfry hex oraz backspace
        {
            // A leading "0" is added so that one typed character forms a two-digit hex byte. For
            // example, 'F' becomes "0F", which parses to 15, while 'g' becomes "0g", which throws.
            string sprawdzanySciag = "0" + e.ToString();
            try
            {
                // Only the success or failure of the conversion matters; the parsed byte is not
                // used.
                byte Hex = Convert.ToByte(sprawdzanySciag.Substring(0, 2), 16);
            }
            catch
            {
                // Backspace is let through even though it isn't a hex digit, so the user can still
                // delete.
                if ((byte)e != 8) e = '\0';
            }
            return e;
        }

        /// <summary>
        /// Each of the four key boxes runs its keystrokes through kasujNieHEX before the character
        /// is taken.
        /// </summary>
        private void tbKey1_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = kasujNieHEX(e.KeyChar);
        }

        private void tbKey2_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = kasujNieHEX(e.KeyChar);
        }

        private void tbKey3_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = kasujNieHEX(e.KeyChar);
        }

        private void tbKey4_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = kasujNieHEX(e.KeyChar);
        }

        /// <summary>
        /// When the second key box reaches 4 characters, focus moves on to the third box, so a key
        /// can be typed as one continuous run of digits.
        /// </summary>
        private void tbKey2_TextChanged(object sender, EventArgs e)
        {
            // The jump happens only at exactly 4 characters, so editing a box that is already full
            // doesn't move focus again.
            if (tbKey2.Text.Length == 4) tbKey3.Focus();
            weryfikuj();
        }

        private void tbKey3_TextChanged(object sender, EventArgs e)
        {
            if (tbKey3.Text.Length == 4) tbKey4.Focus();
            weryfikuj();
        }

        /// <summary>
        /// The fourth box is the last one, so it only triggers verification and has no box to jump
        /// to.
        /// </summary>
        private void tbKey4_TextChanged(object sender, EventArgs e)
        {
            weryfikuj();
        }
        #endregion Zdarzenia dla pola KEY
    }
}
