/*
 * Turns the state of the form's checkboxes, radio buttons, combo boxes and numeric up-downs into
 * the configuration bytes and words for several firmware variants. Each builder starts from a
 * default, ORs a fixed bit mask in for every selected control, and returns a byte or a byte array,
 * with 16-bit words returned low byte first. The builders share no state except the controls they
 * read, and none of them changes a control. The two WMG methods are the only members that write to
 * the form; they set the limits of nudWMG.
 */
using System;
using System.Windows.Forms;
using System.Timers;


namespace PCComm
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        #region __FW26__

        #region Slowo Konfiguracyjne Komunikatu S2

        /// <summary>
        /// Packs three digits, one from the first character of each S2 combo box, into the three
        /// low nibbles of a 16-bit word. The first box goes into bits 0–3, the second into bits 4–7
        /// and the third into bits 8–11. Bits 12–15 are always zero. The word is returned as two
        /// bytes, low byte first.
        /// </summary>
        private byte[] slowoKonfiguracyjneKomunikatuS2_fw29()
        {
            // 0xff stays in place for '-' and for any character other than '1'–'8'. The 0x0F mask
            // later turns it into nibble 0xF, so such a box encodes as 0xF.
            byte pierwszaCyfra = 0xff;
            byte druga = 0xff;
            byte trzecia = 0xff;

            // When rbOMS and rbFW29 are both checked, the combo boxes are not read at all. Every
            // nibble is then 0xF, so the word is 0x0FFF and the bytes are {0xFF, 0x0F}.
            if (!(rbOMS.Checked && rbFW29.Checked))
            {
                // Text[0] throws IndexOutOfRangeException if the combo box text is empty. The same
                // holds for the other two boxes.
                if (cbGroupS2Type1.Text[0] == ('-'))
                {
                }
                else if (cbGroupS2Type1.Text[0] == ('1'))
                {
                    pierwszaCyfra = 1;
                }
                else if (cbGroupS2Type1.Text[0] == ('2'))
                {
                    pierwszaCyfra = 2;
                }
                else if (cbGroupS2Type1.Text[0] == ('3'))
                {
                    pierwszaCyfra = 3;
                }
                else if (cbGroupS2Type1.Text[0] == ('4'))
                {
                    pierwszaCyfra = 4;
                }
                else if (cbGroupS2Type1.Text[0] == ('5'))
                {
                    pierwszaCyfra = 5;
                }
                else if (cbGroupS2Type1.Text[0] == ('6'))
                {
                    pierwszaCyfra = 6;
                }
                else if (cbGroupS2Type1.Text[0] == ('7'))
                {
                    pierwszaCyfra = 7;
                }
                else if (cbGroupS2Type1.Text[0] == ('8'))
                {
                    pierwszaCyfra = 8;
                }

                if (cbGroupS2Type2.Text[0] == ('-'))
                {
                }
                else if (cbGroupS2Type2.Text[0] == ('1'))
                {
                    druga = 1;
                }
                else if (cbGroupS2Type2.Text[0] == ('2'))
                {
                    druga = 2;
                }
                else if (cbGroupS2Type2.Text[0] == ('3'))
                {
                    druga = 3;
                }
                else if (cbGroupS2Type2.Text[0] == ('4'))
                {
                    druga = 4;
                }
                else if (cbGroupS2Type2.Text[0] == ('5'))
                {
                    druga = 5;
                }
                else if (cbGroupS2Type2.Text[0] == ('6'))
                {
                    druga = 6;
                }
                else if (cbGroupS2Type2.Text[0] == ('7'))
                {
                    druga = 7;
                }
                else if (cbGroupS2Type2.Text[0] == ('8'))
                {
                    druga = 8;
                }

                if (cbGroupS2Type3.Text[0] == ('-'))
                {
                }
                else if (cbGroupS2Type3.Text[0] == ('1'))
                {
                    trzecia = 1;
                }
                else if (cbGroupS2Type3.Text[0] == ('2'))
                {
                    trzecia = 2;
                }
                else if (cbGroupS2Type3.Text[0] == ('3'))
                {
                    trzecia = 3;
                }
                else if (cbGroupS2Type3.Text[0] == ('4'))
                {
                    trzecia = 4;
                }
                else if (cbGroupS2Type3.Text[0] == ('5'))
                {
                    trzecia = 5;
                }
                else if (cbGroupS2Type3.Text[0] == ('6'))
                {
                    trzecia = 6;
                }
                else if (cbGroupS2Type3.Text[0] == ('7'))
                {
                    trzecia = 7;
                }
                else if (cbGroupS2Type3.Text[0] == ('8'))
                {
                    trzecia = 8;
                }
            }


            // Example: the boxes read '3', '-' and '1'. That gives 0x3 + 0xF0 + 0x100 = 0x01F3,
            // returned as {0xF3, 0x01}. The masks keep each digit inside its own nibble, so the
            // additions never carry into the next field.
            UInt16 slowo = (UInt16)(((pierwszaCyfra & 0x0F) + ((byte)((druga & 0x0F) << 4)) + ((trzecia & 0x0F) << 8)));

            // Low byte first: the cast keeps bits 0–7, and the shift by 8 gives bits 8–15.
            byte[] slowoLSB = new byte[] { ((byte)slowo), ((byte)(slowo >> 8)) };

            return slowoLSB;
        }

        #endregion

        #region Identyfikator konfiguracji ramki

        /// <summary>
        /// Each of eight checkboxes sets one bit, from 0x80 (new serial number) down to 0x01 (date
        /// and time). Example: the new serial number and date/time boxes alone give 0x81.
        /// </summary>
        private Byte identyfikatorKonfiguracjiRamki_fw26_ConfigID()
        {
            Byte identyfikator = 0;


            if (chPrzypiszNowyNrSeryjny.Checked == true)
            {
                identyfikator |= (Byte)(0x80);
            }
            // Bit 0x40 is also forced on whenever rbOMS is checked, even if the private-key
            // checkbox is clear.
            if (chAktualizujKluczPrywatny.Checked == true || rbOMS.Checked==true)
            {
                identyfikator |= (Byte)(0x40);
            }
            if (chAktualizacjaRKR.Checked == true)
            {
                identyfikator |= (Byte)(0x20);
            }
            if (chAktualizacjaRKP.Checked == true)
            {
                identyfikator |= (Byte)(0x10);
            }
            if (chAktualizacjaWspKor.Checked == true)
            {
                identyfikator |= (Byte)(0x08);
            }
            if (chAktualizacjaOkresuRozliczeniowego.Checked == true)
            {
                identyfikator |= (Byte)(0x04);
            }
            if (chAktualizacjaParametrowPracy.Checked == true)
            {
                identyfikator |= (Byte)(0x02);
            }
            if (chAktualizacjaDataCzas.Checked == true)
            {
                identyfikator |= (Byte)(0x01);
            }
            return identyfikator;
        }

        #endregion

        #endregion

        #region __SREDNIE__

        #region Identyfikacja konfiguracji ramki

        /// <summary>
        /// Reads the same eight checkboxes as the _fw26 ConfigID builder, but RKR, RKP, the
        /// correction factors and the private key sit on different bits. Here RKR is 0x40, RKP
        /// 0x20, the correction factors 0x10 and the key 0x08, so the same form state gives a
        /// different byte. For example, RKR alone gives 0x40 here and 0x20 there. rbOMS has no
        /// effect in this variant.
        /// </summary>
        private Byte identyfikatorKonfiguracjiRamki_fw22_ConfigID()
        {
            Byte identyfikator = 0;


            if (chPrzypiszNowyNrSeryjny.Checked == true)
            {
                identyfikator |= (Byte)(0x80);
            }

            if (chAktualizacjaRKR.Checked == true)
            {
                identyfikator |= (Byte)(0x40);
            }

            if (chAktualizacjaRKP.Checked == true)
            {
                identyfikator |= (Byte)(0x20);
            }

            if (chAktualizacjaWspKor.Checked == true)
            {
                identyfikator |= (Byte)(0x10);
            }

            if (chAktualizujKluczPrywatny.Checked == true)
            {
                identyfikator |= (Byte)(0x08);
            }

            if (chAktualizacjaOkresuRozliczeniowego.Checked == true)
            {
                identyfikator |= (Byte)(0x04);
            }

            if (chAktualizacjaParametrowPracy.Checked == true)
            {
                identyfikator |= (Byte)(0x02);
            }

            if (chAktualizacjaDataCzas.Checked == true)
            {
                identyfikator |= (Byte)(0x01);
            }

            return identyfikator;
        }

        /// <summary>
        /// Eight RKP content checkboxes map one-to-one onto bits 0x80 down to 0x01. All checked
        /// gives 0xFF, and none checked gives 0.
        /// </summary>
        private Byte identyfikatorKonfiguracjiRamki_fw22_RKP1()
        {
            Byte identyfikator = 0;


            if (chZawartoscRKP_dataOkresuRozliczeniowego.Checked == true)
            {
                identyfikator |= (Byte)(0x80);
            }

            if (chZawartoscRKP_liczbaPomiarowTTU16.Checked == true)
            {
                identyfikator |= (Byte)(0x40);
            }

            if (chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Checked == true)
            {
                identyfikator |= (Byte)(0x20);
            }

            if (chZawartoscRKP_srTempKomfSprzedMiesiaca.Checked == true)
            {
                identyfikator |= (Byte)(0x10);
            }

            if (chZawartoscRKP_SrTempKomfSTO.Checked == true)
            {
                identyfikator |= (Byte)(0x08);
            }

            if (chZawartoscRKP_wskazanieSprzed2i3miesiecy.Checked == true)
            {
                identyfikator |= (Byte)(0x04);
            }

            if (chZawartoscRKP_wskazanieSprzedMiesiaca.Checked == true)
            {
                identyfikator |= (Byte)(0x02);
            }

            if (chZawartoscRKP_wskazanieC.Checked == true)
            {
                identyfikator |= (Byte)(0x01);
            }
            return identyfikator;
        }

        /// <summary>
        /// Seven RKR content checkboxes map onto bits 0x40 down to 0x01. Bit 0x80 is never set, so
        /// the result lies between 0x00 and 0x7F.
        /// </summary>
        private Byte identyfikatorKonfiguracjiRamki_fw22_RKR1()
        {
            Byte identyfikator = 0;

            if (chZawartoscRKR_wartoscIdataMaxATK1lubATT.Checked == true)
            {
                identyfikator |= (Byte)(0x40);
            }

            if (chZawartoscRKR_liczbaPomiarowTempKolTKU21_28_35.Checked == true)
            {
                identyfikator |= (Byte)(0x20);
            }

            if (chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Checked == true)
            {
                identyfikator |= (Byte)(0x10);
            }

            if (chZawartoscRKR_liczbaSumowanLTU.Checked == true)
            {
                identyfikator |= (Byte)(0x08);
            }

            if (chZawartoscRKR_srednTempKomfSTOU.Checked == true)
            {
                identyfikator |= (Byte)(0x04);
            }

            if (chZawartoscRKR_srednTempKolektoraSTKU.Checked == true)
            {
                identyfikator |= (Byte)(0x02);
            }

            if (chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Checked == true)
            {
                identyfikator |= (Byte)(0x01);
            }
            return identyfikator;
        }
        #endregion

        #region konfiguracja komunikatu radiowego

        /// <summary>
        /// Only bit 0x01, for RKP encryption, can be set, so the result is either 0 or 1.
        /// </summary>
        private Byte konfiguracjaKomunikatuRadiowego_fw22_RKP()
        {
            Byte konfiguracja = 0;

            if (chSzyfrowanieRKP.Checked == true)
            {
                konfiguracja |= (Byte)(0x01);
            }

            return konfiguracja;
        }

        /// <summary>
        /// Bits 0x20 and 0x10 are the transmit flags for RKR3 and RKR2. Bits 0x04, 0x02 and 0x01
        /// are the encryption flags for RKR3, RKR2 and RKR1. RKR1 has an encryption bit but no
        /// transmit bit, and bits 0x08, 0x40 and 0x80 are never set.
        /// </summary>
        private Byte konfiguracjaKomunikatuRadiowego_fw22_RKR()
        {
            Byte konfiguracja = 0;


            if (chNadawajRKR3.Checked == true)
            {
                konfiguracja |= (Byte)(0x20);
            }

            if (chNadawajRKR2.Checked == true)
            {
                konfiguracja |= (Byte)(0x10);
            }

            if (chSzyfrowanieRKR3.Checked == true)
            {
                konfiguracja |= (Byte)(0x04);
            }

            if (chSzyfrowanieRKR2.Checked == true)
            {
                konfiguracja |= (Byte)(0x02);
            }

            if (chSzyfrowanieRKR1.Checked == true)
            {
                konfiguracja |= (Byte)(0x01);
            }
            return konfiguracja;
        }

        #endregion

        #region identyfikator funkcji rozszerzonych

        /// <summary>
        /// Reset bits B, C, E, F and G count only when their checkbox is both checked and visible,
        /// so a checked but hidden box adds nothing. The seal reset (0x08) and history clearing
        /// (0x01) count whenever they are checked. Bit 0x80 is never set.
        /// </summary>
        private Byte identyfikatorFunkcji_fw26()
        {
            Byte id = 0;

            if (chResetG.Checked == true && chResetG.Visible == true)
            {
                id |= (byte)(0x40);
            }
            if (chResetF.Checked == true && chResetF.Visible == true)
            {
                id |= (byte)(0x20);
            }
            if (chResetE.Checked == true && chResetE.Visible == true)
            {
                id |= (byte)(0x10);
            }
            if (chResetDPlomba.Checked == true)
            {
                id |= (byte)(0x08);
            }
            if (chResetC.Checked == true && chResetC.Visible == true)
            {
                id |= (byte)(0x04);
            }
            if (chResetB.Checked == true && chResetB.Visible == true)
            {
                id |= (byte)(0x02);
            }
            if (chKasowanieHistorii.Checked == true)
            {
                id |= (byte)(0x01);
            }

            return id;
        }

        /// <summary>
        /// The body matches identyfikatorFunkcji_fw26 bit for bit, so both return the same byte for
        /// the same form state. Each copy must be edited separately.
        /// </summary>
        private Byte identyfikatorFunkcji_fw22()
        {
            Byte id = 0;

            if (chResetG.Checked == true && chResetG.Visible == true)
            {
                id |= (byte)(0x40);
            }
            if (chResetF.Checked == true && chResetF.Visible == true)
            {
                id |= (byte)(0x20);
            }
            if (chResetE.Checked == true && chResetE.Visible == true)
            {
                id |= (byte)(0x10);
            }
            if (chResetDPlomba.Checked == true)
            {
                id |= (byte)(0x08);
            }
            if (chResetC.Checked == true && chResetC.Visible == true)
            {
                id |= (byte)(0x04);
            }
            if (chResetB.Checked == true && chResetB.Visible == true)
            {
                id |= (byte)(0x02);
            }
            if (chKasowanieHistorii.Checked == true)
            {
                id |= (byte)(0x01);
            }

            return id;
        }

        #endregion

        #region Slowo konfiguracyjne parametrow pracy

        /// <summary>
        /// Returns two bytes: a flag byte, then the device operating period. In the flag byte, rb23
        /// sets 0x02 and deactivating daylight saving time sets 0x01.
        /// </summary>
        private byte[] slowoKonfiguracyjneParametrowPracy_fw22()
        {
            byte zakrescalkowaniaOPzuzycia = 0;
            if (rb23.Checked == true)
            {
                zakrescalkowaniaOPzuzycia |= (byte)(0x02);
            }
            //dezaktywacja czasu letniego
            if (chDezaktywacjaCzasuLetniego.Checked == true)
            {
                zakrescalkowaniaOPzuzycia |= (byte)(0x01);
            }

            // The explicit decimal-to-byte conversion drops any fraction. A value outside 0–255
            // throws OverflowException, so the range of nudOkresPracyUrzadzenia bounds what can be
            // sent.
            byte okresPracyUrzadzenia = (byte)(nudOkresPracyUrzadzenia.Value);

            return new byte[] { zakrescalkowaniaOPzuzycia, okresPracyUrzadzenia };
        }

        /// <summary>
        /// Same two-byte layout as the _fw22 variant, with three more flags in the first byte.
        /// </summary>
        private byte[] slowoKonfiguracyjneParametrowPracy_fw26()
        {
            byte zakrescalkowaniaOPzuzycia = 0;
            // This test is inverted: bit 0x20 is set when encryption is switched off. Example:
            // encryption off, remote sensor on and the other boxes clear give 0x30 as the first
            // byte.
            if (chSzyfrowanieFW26.Checked == false)
            {
                zakrescalkowaniaOPzuzycia |= (byte)(0x20);
            }

            if (chZdalnyCzujnik.Checked == true)
            {
                zakrescalkowaniaOPzuzycia |= (byte)(0x10);
            }

            if (chDisableOpenAlarm.Checked == true)
            {
                zakrescalkowaniaOPzuzycia |= (byte)(0x04);
            }

            if (rb23.Checked == true)
            {
                zakrescalkowaniaOPzuzycia |= (byte)(0x02);
            }
            //dezaktywacja czasu letniego
            if (chDezaktywacjaCzasuLetniego.Checked == true)
            {
                zakrescalkowaniaOPzuzycia |= (byte)(0x01);
            }

            byte okresPracyUrzadzenia = (byte)(nudOkresPracyUrzadzenia.Value);

            return new byte[] { zakrescalkowaniaOPzuzycia, okresPracyUrzadzenia };
        }

        /// <summary>
        /// Packs everything into one 16-bit word, returned low byte first. The operating period
        /// fills bits 12–15, and the flags use the low bits. Compared with the _fw26 byte,
        /// disabling the open alarm moves to 0x02, and the encryption-off flag moves to 0x100.
        /// </summary>
        private byte[] slowoKonfiguracyjneParametrowPracy_fw27()
        {
            // Only the low 4 bits of the period survive. The shift by 12 produces an int, and the
            // cast to UInt16 truncates it unchecked. Example: period 17 gives 0x11000, which
            // becomes 0x1000, the same as period 1.
            UInt16 parametry = (UInt16)(((UInt16)(nudOkresPracyUrzadzenia.Value) << 12));

            if (chPakietyKompatybilne.Checked == true)
            {
                parametry |= (UInt16)(0x200);
            }

            // Set when encryption is off, matching the inverted test in the _fw26 variant.
            if (chSzyfrowanieFW26.Checked == false)
            {
                parametry |= (UInt16)(0x100);
            }

            if (rb23.Checked == true)
            {
                parametry |= (UInt16)(0x20);
            }

            if (chZdalnyCzujnik.Checked == true)
            {
                parametry |= (UInt16)(0x10);
            }

            if (chDisableOpenAlarm.Checked == true)
            {
                parametry |= (UInt16)(0x02);
            }
            //dezaktywacja czasu letniego
            if (chDezaktywacjaCzasuLetniego.Checked == true)
            {
                parametry |= (UInt16)(0x01);
            }
            // Example: period 5, compatible packets on, encryption off and rb23 checked give
            // 0x5000 | 0x200 | 0x100 | 0x20 = 0x5320, returned as {0x20, 0x53}.
            return new byte[] { (byte)parametry, (byte)(parametry >> 8) };
        }

        /// <summary>
        /// The _fw27 layout plus two more flags: 0x80 for rbWarunek2 and 0x40 for deactivating the
        /// two-sensor method. The period keeps the same 4-bit truncation.
        /// </summary>
        private byte[] slowoKonfiguracyjneParametrowPracy_fw29()
        {

            UInt16 parametry = (UInt16)(((UInt16)(nudOkresPracyUrzadzenia.Value) << 12));

            if (chPakietyKompatybilne.Checked == true)
            {
                parametry |= (UInt16)(0x200);
            }

            if (chSzyfrowanieFW26.Checked == false)
            {
                parametry |= (UInt16)(0x100);
            }

            if (rbWarunek2.Checked == true)
            {
                parametry |= (UInt16)(0x80);
            }

            if (chDezaktywacjaMetodyDwuczujnikowej.Checked == true)
            {
                parametry |= (UInt16)(0x40);
            }

            if (rb23.Checked == true)
            {
                parametry |= (UInt16)(0x20);
            }

            if (chZdalnyCzujnik.Checked == true)
            {
                parametry |= (UInt16)(0x10);
            }

            if (chDisableOpenAlarm.Checked == true)
            {
                parametry |= (UInt16)(0x02);
            }
            //dezaktywacja czasu letniego
            if (chDezaktywacjaCzasuLetniego.Checked == true)
            {
                parametry |= (UInt16)(0x01);
            }
            return new byte[] { (byte)parametry, (byte)(parametry >> 8) };
        }
        #endregion

        #region ustawienie max wspolczynnika w zaleznosci od wersji FW

        /// <summary>
        /// Lowers the WMG limit to 4. The current value is clamped first, so afterwards both the
        /// value and the maximum are at most 4.
        /// </summary>
        private void ustaw_max_wspolczynnika_WMG_FW26()
        {
            if (nudWMG.Value > 4)
            {
                nudWMG.Value = (Decimal)(4);
            }
            nudWMG.Maximum = (Decimal)(4);
        }

        /// <summary>
        /// Only raises the maximum to 16 and leaves the value alone. A value clamped to 4 by the
        /// _FW26 setter stays at 4 until it is changed.
        /// </summary>
        private void ustaw_max_wspolczynnika_WMG_FW22()
        {
            nudWMG.Maximum = (Decimal)(16);

        }
        #endregion

        #endregion
    }
}
