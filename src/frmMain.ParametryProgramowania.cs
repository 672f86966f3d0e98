/*
 * Builds the byte fields of a device programming frame from the state of form controls: a flag
 * word, month bitmasks, transmitter power and weekday codes, transmission windows and intervals,
 * the start and settlement dates, fixed-point coefficients, serial numbers and a key. Every
 * multi-byte value is returned little-endian, low byte first. Several methods write corrected
 * values back into the controls they read, such as clamping a day to the month's length, moving a
 * past start date to today, or turning 29 February into the 28th, so calling them changes the
 * form. ustawDostepneMiesiace enables only the month checkboxes inside the settlement period, and
 * the three column mask methods count only enabled boxes, so those masks follow the enabled state
 * it last set.
 */
#define CT_CAS
#define MULTIENERGY

using System;
using System.Collections;
using System.IO.Ports;
using System.Windows.Forms;

namespace PCComm
{
	public partial class frmMain : System.Windows.Forms.Form
	{
        /// <summary>
        /// Packs the selected update and reset options into a 16-bit flag word, returned low byte
        /// first. The E, C and B reset boxes count only while visible, so a hidden box that is
        /// still checked adds nothing. The seal-reset box has no visibility check. IR_SETSN adds
        /// bit 5. Example: history clearing plus the RKR update gives 0x0100 | 0x0001 | 0x0010 =
        /// 0x0111, returned as {0x11, 0x01}.
        /// </summary>
        private byte[] slowoIdentyfikujaceZawartoscRamki(bool IR_SETSN)
        {
            ushort SlowoWejsciowe = 0;
            if ((chResetE.Checked) && (chResetE.Visible == true))
            {
                SlowoWejsciowe |= (1 << 12);
            }
            if (chResetDPlomba.Checked)
            {
                SlowoWejsciowe |= (1 << 11);
            }
            if ((chResetC.Checked) && (chResetC.Visible == true))
            {
                SlowoWejsciowe |= (1 << 10);
            }
            if ((chResetB.Checked) && (chResetB.Visible == true))
            {
                SlowoWejsciowe |= (1 << 9);
            }

            if (chKasowanieHistorii.Checked == true)
            {
                // Clearing history also sets bit 0, the same bit as the date/time update, so that
                // flag is on whenever history clearing is chosen, whatever chAktualizacjaDataCzas
                // says.
                SlowoWejsciowe |= (1 << 8);
                SlowoWejsciowe |= (1 << 0);
            }
            if (IR_SETSN == true)
            {
                SlowoWejsciowe |= (1 << 5);
            }
            if (chAktualizacjaRKR.Checked == true)
            {
                SlowoWejsciowe |= (1 << 4);
            }
            if (chAktualizacjaRKP.Checked == true)
            {
                SlowoWejsciowe |= (1 << 3);
            }
            if (chAktualizacjaWspKor.Checked == true)
            {
                SlowoWejsciowe |= (1 << 2);
            }
            if (chAktualizacjaOkresuRozliczeniowego.Checked == true)
            {
                SlowoWejsciowe |= (1 << 1);
            }
            if (chAktualizacjaDataCzas.Checked == true)
            {
                SlowoWejsciowe |= (1 << 0);
            }

            byte[] data = new byte[2];
            data[0] = (byte)(SlowoWejsciowe & 0xFF);
            data[1] = (byte)(SlowoWejsciowe >> 8);
            return data;
        }

        /// <summary>
        /// Builds the RKP month mask with January in bit 0 through December in bit 11; bits 12 to
        /// 15 stay zero. January and March give 0x0005, returned as {0x05, 0x00}.
        /// </summary>
        private byte[] miesiaceRKP()
                {
                ushort maska = 0;

                if (chRKPStyczen.Checked) maska |= (1);
                if (chRKPLuty.Checked) maska |= (1 << 1);
                if (chRKPMarzec.Checked) maska |= (1 << 2);
                if (chRKPKwiecien.Checked) maska |= (1 << 3);
                if (chRKPMaj.Checked) maska |= (1 << 4);
                if (chRKPCzerwiec.Checked) maska |= (1 << 5);
                if (chRKPLipiec.Checked) maska |= (1 << 6);
                if (chRKPSierpien.Checked) maska |= (1 << 7);
                if (chRKPWrzesien.Checked) maska |= (1 << 8);
                if (chRKPPazdziernik.Checked) maska |= (1 << 9);
                if (chRKPListopad.Checked) maska |= (1 << 10);
                if (chRKPGrudzien.Checked) maska |= (1 << 11);

                byte[] data = new byte[2];
                data[0] = (byte)(maska & 0xFF);
                data[1] = (byte)(maska >> 8);

                return data;
                }

        /// <summary>
        /// Uses the same month layout as miesiaceRKR_fw22 but adds bits 12 and 13 from the two
        /// extra sending options. With both checked and no months, the result is 0x3000, returned
        /// as {0x00, 0x30}.
        /// </summary>
        private byte[] miesiaceRKR()
                {
                ushort maska = 0;

                if (chRKRstyczen.Checked) maska |= (1);
                if (chRKRluty.Checked) maska |= (1 << 1);
                if (chRKRmarzec.Checked) maska |= (1 << 2);
                if (chRKRkwiecien.Checked) maska |= (1 << 3);
                if (chRKRmaj.Checked) maska |= (1 << 4);
                if (chRKRczerwiec.Checked) maska |= (1 << 5);
                if (chRKRlipiec.Checked) maska |= (1 << 6);
                if (chRKRsierpien.Checked) maska |= (1 << 7);
                if (chRKRwrzesien.Checked) maska |= (1 << 8);
                if (chRKRpazdziernik.Checked) maska |= (1 << 9);
                if (chRKRlistopad.Checked) maska |= (1 << 10);
                if (chRKRgrudzien.Checked) maska |= (1 << 11);
                if (chNadawajRKR2.Checked) maska |= (1 << 12);
                if (chNadawajRKR3.Checked) maska |= (1 << 13);

                byte[] data = new byte[2];
                data[0] = (byte)(maska & 0xFF);
                data[1] = (byte)(maska >> 8);

                return data;
                }

        /// <summary>
        /// Builds the month-only RKR mask; it never sets bits 12 or 13, unlike miesiaceRKR.
        /// </summary>
        private byte[] miesiaceRKR_fw22()
        {
            ushort maska = 0;

            if (chRKRstyczen.Checked) maska |= (1);
            if (chRKRluty.Checked) maska |= (1 << 1);
            if (chRKRmarzec.Checked) maska |= (1 << 2);
            if (chRKRkwiecien.Checked) maska |= (1 << 3);
            if (chRKRmaj.Checked) maska |= (1 << 4);
            if (chRKRczerwiec.Checked) maska |= (1 << 5);
            if (chRKRlipiec.Checked) maska |= (1 << 6);
            if (chRKRsierpien.Checked) maska |= (1 << 7);
            if (chRKRwrzesien.Checked) maska |= (1 << 8);
            if (chRKRpazdziernik.Checked) maska |= (1 << 9);
            if (chRKRlistopad.Checked) maska |= (1 << 10);
            if (chRKRgrudzien.Checked) maska |= (1 << 11);

            byte[] data = new byte[2];
            data[0] = (byte)(maska & 0xFF);
            data[1] = (byte)(maska >> 8);

            return data;
        }

        /// <summary>
        /// Maps the chosen power label to a byte code. Every comparison runs and overwrites moc on
        /// a match, so only text equal to one of the listed labels changes the result. Any other
        /// text, including a typed value, returns 0xCD, which is the same value as the 7 dBm code
        /// 205.
        /// </summary>
        private byte mocNadajnikaRKP()
            {
            byte moc=0xCD;
                if (cbRKPmocnadajnika.Text.CompareTo("10 dBm") == 0) moc = 197;
                if (cbRKPmocnadajnika.Text.CompareTo("7 dBm") == 0) moc = 205;
                if (cbRKPmocnadajnika.Text.CompareTo("5 dBm") == 0) moc = 134;
                if (cbRKPmocnadajnika.Text.CompareTo("0 dBm") == 0) moc = 80;
                if (cbRKPmocnadajnika.Text.CompareTo("-6 dBm") == 0) moc = 55;
                if (cbRKPmocnadajnika.Text.CompareTo("-10 dBm") == 0) moc = 38; 
            return moc;
            }

        /// <summary>
        /// Applies the same label-to-code mapping and the same 0xCD fallback, reading the RKR combo
        /// box.
        /// </summary>
        private byte mocNadajnikaRKR()
            {
            byte moc=0xCD;
                if (cbRKRmocnadajnika.Text.CompareTo("10 dBm") == 0) moc = 197;
                if (cbRKRmocnadajnika.Text.CompareTo("7 dBm") == 0) moc = 205;
                if (cbRKRmocnadajnika.Text.CompareTo("5 dBm") == 0) moc = 134;
                if (cbRKRmocnadajnika.Text.CompareTo("0 dBm") == 0) moc = 80;
                if (cbRKRmocnadajnika.Text.CompareTo("-6 dBm") == 0) moc = 55;
                if (cbRKRmocnadajnika.Text.CompareTo("-10 dBm") == 0) moc = 38; 
            return moc;
            }

        /// <summary>
        /// Maps the selected weekday option to a code from 0 to 6 by comparing the text with the
        /// strings ed returns for each key. All six comparisons run and the last match wins. When
        /// nothing matches, 4 is returned.
        /// </summary>
        private byte dniTygodniaRKP()
            {
            byte dzienTyg = 4;
                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0) dzienTyg = 6;
                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0) dzienTyg = 1;
                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0) dzienTyg = 2;
                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0) dzienTyg = 3;
                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0) dzienTyg = 5;
                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0) dzienTyg = 0;

            return dzienTyg;
            }

        /// <summary>
        /// Applies the same weekday mapping as dniTygodniaRKP to the RKR combo box, with the same
        /// default of 4.
        /// </summary>
        private byte dniTygodniaRKR()
            {
            byte dzienTyg = 4;
                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0) dzienTyg = 6;
                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0) dzienTyg = 1;
                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0) dzienTyg = 2;
                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0) dzienTyg = 3;
                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0) dzienTyg = 5;
                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0) dzienTyg = 0;
            return dzienTyg;
            }

        /// <summary>
        /// Converts the start time to a 16-bit count at 1800 per unit of the control value, low
        /// byte first. Example: 8 gives 14400 = 0x3840, returned as {0x40, 0x38}. The
        /// decimal-to-ushort cast throws OverflowException once the product passes 65535, which
        /// happens for values above about 36.4.
        /// </summary>
        private byte[] godzinaRozpoczeciaTransmisjiRKP()
            {
            ushort godzina = 0;
                godzina = (ushort)(nudRKPodgodz.Value*1800m);

            byte[] buffor = new byte[2];
            buffor[0] = (byte)(godzina & 0xFF);
            buffor[1] = (byte)(godzina>>8);

            return buffor;
            }

        private byte[] godzinaZakonczeniaTransmisjiRKP()
            {
            ushort godzina = 0;
                godzina = (ushort)(nudRKPdogodz.Value*1800m);
                // Moves the end time back 2 counts, so 8 gives 14398 rather than 14400. Results of
                // 0, 1 or 2 are left unchanged, so the value cannot wrap below zero.
                if (godzina > 2) godzina = (ushort)(godzina - 2);

            byte[] buffor = new byte[2];
            buffor[0] = (byte)(godzina & 0xFF);
            buffor[1] = (byte)(godzina>>8);

            return buffor;
            }

        /// <summary>
        /// Performs the same 1800-per-unit conversion as the RKP start time, reading the RKR
        /// control.
        /// </summary>
        private byte[] godzinaRozpoczeciaTransmisjiRKR()
            {
            ushort godzina = 0;
                godzina = (ushort)(nudRKRodgodz.Value*1800m);

            byte[] buffor = new byte[2];
            buffor[0] = (byte)(godzina & 0xFF);
            buffor[1] = (byte)(godzina>>8);

            return buffor;
            }

        private byte[] godzinaZakonczeniaTransmisjiRKR()
            {
            ushort godzina = 0;
                godzina = (ushort)(nudRKRdogodz.Value*1800m);
                // Applies the same 2-count pull-back as the RKP end time.
                if (godzina > 2) godzina = (ushort)(godzina - 2);

            byte[] buffor = new byte[2];
            buffor[0] = (byte)(godzina & 0xFF);
            buffor[1] = (byte)(godzina>>8);

            return buffor;
            }


        /// <summary>
        /// The decimal-to-byte cast drops any fraction and throws OverflowException outside 0 to
        /// 255. The same holds for the other three day getters below.
        /// </summary>
        private byte dzienRozpoczeciaTransmisjiRKP()
            {
            return (byte)nudRKPdnimiesiaca_od.Value;
            }

        private byte dzienZakonczeniaTransmisjiRKP()
            {
            return (byte)nudRKPdnimiesiaca_do.Value;
            }

        private byte dzienRozpoczeciaTransmisjiRKR()
            {
            return (byte)nudRKRdnimiesiaca_od.Value;
            }

        private byte dzienZakonczeniaTransmisjiRKR()
            {
            return (byte)nudRKRdnimiesiaca_do.Value;
            }

        private byte[] okresTransmisjiRKP()
            {
            // The halving happens in decimal and the cast truncates, so an odd count rounds down:
            // 15 becomes 7.5, then 7, returned as {0x07, 0x00}.
            ushort odstep = (ushort)(nudRKPodstep.Value / 2); // 2 minutowe kroki
	    				
            byte[] buffor = new byte[2];
            buffor[0] = (byte)(odstep & 0xFF);
            buffor[1] = (byte)(odstep>>8);

            return buffor;
            }

        private byte[] okresTransmisjiRKR()
            {
            ushort odstep = (ushort)(nudRKRodstep.Value / 2); // 2 minutowe kroki
	    				
            byte[] buffor = new byte[2];
            buffor[0] = (byte)(odstep & 0xFF);
            buffor[1] = (byte)(odstep>>8);

            return buffor;
            }

        /// <summary>
        /// Encodes the start date as a 16-bit word with years since 2000 in bits 9 and up and a
        /// non-leap day of year (1 to 365) in bits 0 to 8, low byte first. Unless the unlock box
        /// contains one of the two password strings, the date is validated first and may be
        /// rewritten in the controls.
        /// </summary>
        private byte[] dataRozpoczeciaPracy()
            {
            // The empty branch means that text containing either password string skips this whole
            // block, so a date earlier than today is kept as entered.
            if ((tbOdblokowanieDev.Text.IndexOf(hasloAdmin) > -1) || (tbOdblokowanieDev.Text.IndexOf(hasloSuperAdmin) > -1))
            { }
            else
            {
                // When today is 29 February, a past date is reset below to the 28th instead of
                // today, because a leap day is never stored.
                bool czyDzienWLatePrzestepnymPierwszyMarca = false;
                if ((DateTime.Now.Month == 2) && (DateTime.Now.Day == 29)) czyDzienWLatePrzestepnymPierwszyMarca = true;

                DateTime dataUstawienia = new DateTime();
                int probnyDzien = (int)nudStartDzien.Value;
                bool czyNormDaty = false;
                // Tries the chosen day and steps back one day each time DateTime rejects it,
                // writing each attempt back to the control. For example, 31 April becomes 30
                // April.
                while (!czyNormDaty)
                {
                    try
                    {
                        dataUstawienia = new DateTime((int)nudStartRok.Value, (int)nudStartMiesiac.Value, probnyDzien);
                        czyNormDaty = true;
                    }
                    catch
                    {
                        probnyDzien -= 1; // probujemy z dzien wczesniej
                        nudStartDzien.Value = probnyDzien;
                    }
                }

                dataUstawienia = new DateTime((int)nudStartRok.Value, (int)nudStartMiesiac.Value, (int)nudStartDzien.Value);
                DateTime dataAktualna = DateTime.Now;
                // The comparison is against the current time, not midnight, so a date equal to
                // today also comes out non-positive and is reset to today, which leaves it
                // unchanged.
                TimeSpan roznica = dataUstawienia - DateTime.Now;

                if (czyDzienWLatePrzestepnymPierwszyMarca == false)
                {
                    if (roznica <= TimeSpan.FromDays(0.0)) // data ustawiona nie moze byc wczesniejsza niz aktualna
                    {
                        nudStartRok.Value = dataAktualna.Year;
                        nudStartMiesiac.Value = dataAktualna.Month;
                        nudStartDzien.Value = dataAktualna.Day;
                    }
                }
                else
                {
                    if (roznica <= TimeSpan.FromDays(0.0)) // data ustawiona nie moze byc wczesniejsza niz aktualna
                    {
                        nudStartRok.Value = dataAktualna.Year;
                        nudStartMiesiac.Value = dataAktualna.Month;
                        // Today is 29 February here, so Day - 1 stores the 28th.
                        nudStartDzien.Value = dataAktualna.Day - 1;
                    }
                }
            }

            ushort rok_dzien_liczby = 0;

            // Computes the year offset from 2000. The byte cast throws for years before 2000, and
            // only offsets up to 127 fit in bits 9 to 15 of the word.
            byte rok = (byte)(nudStartRok.Value - 2000);
            rok_dzien_liczby |= (ushort)(rok << 9);

            byte miesiac = (byte)nudStartMiesiac.Value;
            byte dzien = (byte)nudStartDzien.Value;
            // Stores a leap day as 28 February, both in the encoded word and in the control.
            if ((miesiac == 2) && (dzien == 29))
            {
                dzien = 28;
                nudStartDzien.Value = dzien;
            }

            DateTime TimeStart = new DateTime(2000, 9, 1);
            bool czyNormalizacjaDaty = false;
            // This second day-fitting loop runs even when validation was skipped, so an impossible
            // day such as 31 June is still stepped back to 30.
            while (!czyNormalizacjaDaty)
            {
                try
                {
                    TimeStart = new DateTime(2000 + rok, miesiac, dzien);
                    czyNormalizacjaDaty = true;
                }
                catch
                {
                    dzien -= 1; // probujemy z dzien wczesniej
                    nudStartDzien.Value = dzien;
                }
            }

            UInt16 dzien_od_poczatku_roku = (ushort)TimeStart.DayOfYear;
            // In a leap year, every day after 29 February is shifted down by one so the number
            // matches non-leap counting. For example, 1 March 2024 is day 61 and becomes 60, as in
            // 2023. With rok 24, (24 << 9) | 60 = 0x303C, returned as {0x3C, 0x30}.
            if ((dzien_od_poczatku_roku > 60) && (comm.leapYear(2000 + rok)))
            {
                dzien_od_poczatku_roku -= 1;
            }
            rok_dzien_liczby |= dzien_od_poczatku_roku;

            byte[] buffor = new byte[2];
            buffor[0] = (byte)(rok_dzien_liczby & 0xFF);
            buffor[1] = (byte)(rok_dzien_liczby >> 8);

            return buffor;
            }

        /// <summary>
        /// Encodes the settlement period end as a day of year in the fixed non-leap year 2001, low
        /// byte first. For example, 1 March gives 60, and 31 December gives 365 = 0x016D, returned
        /// as {0x6D, 0x01}. A leap day becomes the 28th, and an impossible day steps back, with
        /// both changes written to the control.
        /// </summary>
        private byte[] dataOkresuRozliczeniowego()
            {
            byte miesiac = (byte)nudKoniecOkresMiesiac.Value;
            byte dzien = (byte)nudKoniecOkresDzien.Value;
            if ((miesiac == 2) && (dzien == 29))
            {
                dzien = 28;
                nudKoniecOkresDzien.Value = dzien;
            }

            DateTime TimeKoniec = new DateTime(2000, 9, 1);
            bool czyNormalizacjaDaty = false;
            while (!czyNormalizacjaDaty)
            {
                try
                {
                    TimeKoniec = new DateTime(2001, miesiac, dzien);
                    czyNormalizacjaDaty = true;
                }
                catch
                {
                    dzien -= 1; // probujemy z dzien wczesniej
                    nudKoniecOkresDzien.Value = dzien;
                }

            }

            UInt16 dzien_od_poczatku_roku = (ushort)TimeKoniec.DayOfYear;

            byte[] buffor = new byte[2];
            buffor[0] = (byte)(dzien_od_poczatku_roku & 0xFF);
            buffor[1] = (byte)(dzien_od_poczatku_roku >> 8);

            return buffor;

            }

        /// <summary>
        /// Returns the raw start day number of the settlement period, not a day of year.
        /// </summary>
        private byte dzienRozpoczeciaOkresuRozliczeniowegoDROR()
            {
            return (byte)nudStartOkresDzien.Value;
            }
        private byte dzienZakonczeniaOkresuRozliczeniowegoDZOR()
            {
            return (byte)nudKoniecOkresDzien.Value;
            }

        /// <summary>
        /// Returns a one-hot mask with bit numer-1 set, low byte first. For example, 1 gives
        /// 0x0001, and 9 gives 0x0100, returned as {0x00, 0x01}. Any number outside 1 to 12 gives
        /// {0x00, 0x00}.
        /// </summary>
        private byte[] miesiac(byte numer)
            {
            UInt32 maska = 0;

            if (numer == 1) maska |= 0x01;
            else if (numer == 2) maska |= 0x02;
            else if (numer == 3) maska |= 0x04;
            else if (numer == 4) maska |= 0x08;
            else if (numer == 5) maska |= 0x10;
            else if (numer == 6) maska |= 0x20;
            else if (numer == 7) maska |= 0x40;
            else if (numer == 8) maska |= 0x80;
            else if (numer == 9) maska |= 0x100;
            else if (numer == 10)maska |= 0x200;
            else if (numer == 11)maska |= 0x400;
            else if (numer == 12)maska |= 0x800;

            byte[] data = new byte[2];
            data[0] = (byte)(maska & 0xFF);
            data[1] = (byte)(maska >> 8);
            return data;
            }

        private byte[] miesiacRozpoczeciaOkresuRozliczeniowego()
            {
            // Uses the same one-hot encoding for the start and end months, so a period within one
            // month yields equal masks.
            return miesiac((byte)nudStartOkresMiesiac.Value);
            }
        private byte[] miesiacZakonczeniaOkresuRozliczeniowego()
            {
            return miesiac((byte)nudKoniecOkresMiesiac.Value);
            }

        /// <summary>
        /// Gives day counts for a non-leap year. February is 28, and any number outside 1 to 12
        /// falls back to 31.
        /// </summary>
        private int maksDzienDlaMiesiaca(int miesiac) // tylko dla roku nieprzestepnego
        {
            int maks = 31;
            switch (miesiac)
            {
                case 1: { maks = 31; break; }
                case 2: { maks = 28; break; }
                case 3: { maks = 31; break; }
                case 4: { maks = 30; break; }
                case 5: { maks = 31; break; }
                case 6: { maks = 30; break; }
                case 7: { maks = 31; break; }
                case 8: { maks = 31; break; }
                case 9: { maks = 30; break; }
                case 10: { maks = 31; break; }
                case 11: { maks = 30; break; }
                case 12: { maks = 31; break; }
                default: { maks = 31; break; }
            }
            return maks;
        }

        /// <summary>
        /// Recomputes which month rows of the a to d checkboxes may be used, based on the
        /// settlement period's start and end. Nothing changes while BlokadaAktualizacji is true.
        /// </summary>
        private void ustawDostepneMiesiace() 
        {
            if (BlokadaAktualizacji == false)
            {
                // normalizacja dnia dla miesiaca jak jest dzien 31 a miesiac nie ma 31 dni
                if ((int)nudStartOkresDzien.Value > maksDzienDlaMiesiaca((int)nudStartOkresMiesiac.Value)) nudStartOkresDzien.Value = maksDzienDlaMiesiaca((int)nudStartOkresMiesiac.Value);
                // Clamping uses the non-leap table, so a start or end of 29 February is cut to the
                // 28th, and 31 April to the 30th.
                if ((int)nudKoniecOkresDzien.Value > maksDzienDlaMiesiaca((int)nudKoniecOkresMiesiac.Value)) nudKoniecOkresDzien.Value = maksDzienDlaMiesiaca((int)nudKoniecOkresMiesiac.Value);

                UInt16 start_miesiac = (ushort)nudStartOkresMiesiac.Value;
                UInt16 koniec_miesiac = (ushort)nudKoniecOkresMiesiac.Value;
                UInt16 start_dzien = (ushort)nudStartOkresDzien.Value;
                UInt16 koniec_dzien = (ushort)nudKoniecOkresDzien.Value;

                ArrayList dostepneMiesiace = new ArrayList();

                // Przedział od 1 do 5: obsługuje przypadek, gdy start jest przed końcem
                if (start_miesiac < koniec_miesiac)
                {
                    // When start comes before end, the months in between are taken inclusive: 3 to
                    // 5 gives 3, 4, 5.
                    for (int i = start_miesiac; i <= koniec_miesiac; i++)
                        dostepneMiesiace.Add((UInt16)i);
                }
                // Ten sam miesiąc startu i końca: jeden miesiąc albo cały rok
                if (start_miesiac == koniec_miesiac)
                {
                    // When start and end fall in the same month, the period lies inside that month
                    // if the start day is not after the end day. Otherwise it wraps round the
                    // year, so all twelve months become available.
                    if (start_dzien <= koniec_dzien)
                        dostepneMiesiace.Add(start_miesiac);
                    else
                    {
                        for (int i = 1; i <= 12; i++)
                            dostepneMiesiace.Add((UInt16)i);
                    }
                }

                // Przedział od 5 do 1: Obsługuje przypadek, gdy start jest po końcu
                if (start_miesiac > koniec_miesiac)
                {

                    // When start comes after end, the range wraps over the new year: start 11 and
                    // end 2 give 11, 12, 1, 2.
                    for (int i = start_miesiac; i <= 12; i++)
                        dostepneMiesiace.Add((UInt16)i);

                    for (int i = 1; i <= koniec_miesiac; i++)
                        dostepneMiesiace.Add((UInt16)i);

                }

                // blokuj wszystkie miesiace
                m1a.Enabled = false;
                // Every box is disabled first, so months outside the new range do not stay enabled
                // from an earlier call.
                m1b.Enabled = false;
                m1c.Enabled = false;
                m1d.Enabled = false;

                m2a.Enabled = false;
                m2b.Enabled = false;
                m2c.Enabled = false;
                m2d.Enabled = false;

                m3a.Enabled = false;
                m3b.Enabled = false;
                m3c.Enabled = false;
                m3d.Enabled = false;

                m4a.Enabled = false;
                m4b.Enabled = false;
                m4c.Enabled = false;
                m4d.Enabled = false;

                m5a.Enabled = false;
                m5b.Enabled = false;
                m5c.Enabled = false;
                m5d.Enabled = false;

                m6a.Enabled = false;
                m6b.Enabled = false;
                m6c.Enabled = false;
                m6d.Enabled = false;

                m7a.Enabled = false;
                m7b.Enabled = false;
                m7c.Enabled = false;
                m7d.Enabled = false;

                m8a.Enabled = false;
                m8b.Enabled = false;
                m8c.Enabled = false;
                m8d.Enabled = false;

                m9a.Enabled = false;
                m9b.Enabled = false;
                m9c.Enabled = false;
                m9d.Enabled = false;

                m10a.Enabled = false;
                m10b.Enabled = false;
                m10c.Enabled = false;
                m10d.Enabled = false;

                m11a.Enabled = false;
                m11b.Enabled = false;
                m11c.Enabled = false;
                m11d.Enabled = false;

                m12a.Enabled = false;
                m12b.Enabled = false;
                m12c.Enabled = false;
                m12d.Enabled = false;

                // The unboxing to UInt16 succeeds because every Add above stores a UInt16,
                // start_miesiac included.
                for (int i = 0; i < dostepneMiesiace.Count; i++)
                {
                    if ((UInt16)dostepneMiesiace[i] == 1) { m1a.Enabled = true; m1b.Enabled = true; m1c.Enabled = true; m1d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 2) { m2a.Enabled = true; m2b.Enabled = true; m2c.Enabled = true; m2d.Enabled = true;  }
                    if ((UInt16)dostepneMiesiace[i] == 3) { m3a.Enabled = true; m3b.Enabled = true; m3c.Enabled = true; m3d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 4) { m4a.Enabled = true; m4b.Enabled = true; m4c.Enabled = true; m4d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 5) { m5a.Enabled = true; m5b.Enabled = true; m5c.Enabled = true; m5d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 6) { m6a.Enabled = true; m6b.Enabled = true; m6c.Enabled = true; m6d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 7) { m7a.Enabled = true; m7b.Enabled = true; m7c.Enabled = true; m7d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 8) { m8a.Enabled = true; m8b.Enabled = true; m8c.Enabled = true; m8d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 9) { m9a.Enabled = true; m9b.Enabled = true; m9c.Enabled = true; m9d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 10) { m10a.Enabled = true; m10b.Enabled = true; m10c.Enabled = true; m10d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 11) { m11a.Enabled = true; m11b.Enabled = true; m11c.Enabled = true; m11d.Enabled = true; }
                    if ((UInt16)dostepneMiesiace[i] == 12) { m12a.Enabled = true; m12b.Enabled = true; m12c.Enabled = true; m12d.Enabled = true; }
                }
            }
        }

        /// <summary>
        /// Builds the column c month mask with January in bit 0 through December in bit 11, low
        /// byte first. A checked box counts only while enabled, so months outside the settlement
        /// period are dropped even if ticked. For example, March and April give 0x000C, returned as
        /// {0x0C, 0x00}.
        /// </summary>
        private byte[] miesiaceWylaczeniaDPW()
            {
            UInt32 maska = 0;

            if(m1c.Enabled && m1c.Checked) maska |= 0x01;
            if(m2c.Enabled && m2c.Checked) maska |= 0x02;
            if(m3c.Enabled && m3c.Checked) maska |= 0x04;
            if(m4c.Enabled && m4c.Checked) maska |= 0x08;
            if(m5c.Enabled && m5c.Checked) maska |= 0x10;;
            if(m6c.Enabled && m6c.Checked) maska |= 0x20;
            if(m7c.Enabled && m7c.Checked) maska |= 0x40;
            if(m8c.Enabled && m8c.Checked) maska |= 0x80;
            if(m9c.Enabled && m9c.Checked) maska |= 0x100;
            if(m10c.Enabled && m10c.Checked) maska |= 0x200;
            if(m11c.Enabled && m11c.Checked) maska |= 0x400;
            if(m12c.Enabled && m12c.Checked) maska |= 0x800;

            byte[] data= new byte[2];
            data[0]=(byte)(maska&0xFF);
            data[1]=(byte)(maska>>8);
            return data;
            }

        /// <summary>
        /// Builds the column b mask with the same bit layout and enabled-only rule as
        /// miesiaceWylaczeniaDPW.
        /// </summary>
        private byte[] miesiaceOkresLetniDOL()
            {
            UInt32 maska = 0;

                if (m1b.Enabled && m1b.Checked) maska |= 0x01;
                if (m2b.Enabled && m2b.Checked) maska |= 0x02;
                if (m3b.Enabled && m3b.Checked) maska |= 0x04;
                if (m4b.Enabled && m4b.Checked) maska |= 0x08;
                if (m5b.Enabled && m5b.Checked) maska |= 0x10; ;
                if (m6b.Enabled && m6b.Checked) maska |= 0x20;
                if (m7b.Enabled && m7b.Checked) maska |= 0x40;
                if (m8b.Enabled && m8b.Checked) maska |= 0x80;
                if (m9b.Enabled && m9b.Checked) maska |= 0x100;
                if (m10b.Enabled && m10b.Checked) maska |= 0x200;
                if (m11b.Enabled && m11b.Checked) maska |= 0x400;
                if (m12b.Enabled && m12b.Checked) maska |= 0x800;

            byte[] data= new byte[2];
            data[0]=(byte)(maska&0xFF);
            data[1]=(byte)(maska>>8);
            return data;
            }

        /// <summary>
        /// Builds the column d mask with the same bit layout and enabled-only rule.
        /// </summary>
        private byte[] miesiaceWylaczeniaKomfortDPT()
        {
            UInt32 maska = 0;

            if (m1d.Enabled && m1d.Checked) maska |= 0x01;
            if (m2d.Enabled && m2d.Checked) maska |= 0x02;
            if (m3d.Enabled && m3d.Checked) maska |= 0x04;
            if (m4d.Enabled && m4d.Checked) maska |= 0x08;
            if (m5d.Enabled && m5d.Checked) maska |= 0x10; ;
            if (m6d.Enabled && m6d.Checked) maska |= 0x20;
            if (m7d.Enabled && m7d.Checked) maska |= 0x40;
            if (m8d.Enabled && m8d.Checked) maska |= 0x80;
            if (m9d.Enabled && m9d.Checked) maska |= 0x100;
            if (m10d.Enabled && m10d.Checked) maska |= 0x200;
            if (m11d.Enabled && m11d.Checked) maska |= 0x400;
            if (m12d.Enabled && m12d.Checked) maska |= 0x800;

            byte[] data = new byte[2];
            data[0] = (byte)(maska & 0xFF);
            data[1] = (byte)(maska >> 8);
            return data;

            }

        private byte[] wspolczynnikGrzejnikaWMG()
            {
            // Encodes the value as fixed point with 8 fractional bits: multiply by 256, then round
            // using Math.Round's default ties-to-even rule. For example, 1.5 gives 384 = 0x0180,
            // returned as {0x80, 0x01}.
            ushort wspolczynnik = (ushort)Math.Round(((double)nudWMG.Value) * 256.0, 0);
            return new byte[] { (byte)(wspolczynnik & 0xFF), (byte)(wspolczynnik >> 8) };
            }

        private byte[] wspolczynnikLokaluWMM()
            {
            // Encodes the value as fixed point with 10 fractional bits by multiplying by 1024. For
            // example, 0.75 gives 768 = 0x0300, returned as {0x00, 0x03}.
            ushort wspolczynnik = (ushort)Math.Round(((double)nudWMM.Value) * 1024.0, 0);
            return new byte[] { (byte)(wspolczynnik & 0xFF), (byte)(wspolczynnik >> 8) };
            }

        private byte[] wspolczynnikGrzejnikaWMG_FW26()
            {
            // Unlike wspolczynnikGrzejnikaWMG, this scales by 1024, so the same 1.5 becomes 1536 =
            // 0x0600, returned as {0x00, 0x06}.
            ushort wspolczynnik = (ushort)Math.Round(((double)nudWMG.Value)*1024.0, 0);
            return new byte[] { (byte)(wspolczynnik & 0xFF), (byte)(wspolczynnik >> 8) };
            }

        private byte[] wspolczynnikLokaluWMM_FW26()
            {
            // Uses the same 1024 scaling and rounding as wspolczynnikLokaluWMM, reading the same
            // control.
            ushort wspolczynnik = (ushort)Math.Round(((double)nudWMM.Value)*1024.0, 0);
            return new byte[] { (byte)(wspolczynnik & 0xFF), (byte)(wspolczynnik >> 8) };
            }

        /// <summary>
        /// Splits the 32-bit serial into four bytes, low byte first: 0x12345678 gives {0x78, 0x56,
        /// 0x34, 0x12}.
        /// </summary>
        private byte[] ciagPodzielnika(uint serial)
            {
            byte bajt1 = (byte)(serial & 0xFF);
            byte bajt2 = (byte)(serial >> 8);
            byte bajt3 = (byte)(serial >> 16);
            byte bajt4 = (byte)(serial >> 24);
            return new byte[] {bajt1, bajt2, bajt3, bajt4};
            }

        private string ciagPodzielnikaBCD(string serial)
        {
            // Left-pads the string to eight characters, then reverses the order of its
            // two-character pairs while keeping each pair intact. For example, "12345" becomes
            // "00012345" and then "45230100". PadLeft never shortens, so a longer string
            // contributes only its first eight characters, and a null string throws.
            serial = serial.PadLeft(8, '0');
            return serial.Substring(6, 2) + serial.Substring(4, 2) + serial.Substring(2, 2) + serial.Substring(0, 2);
        }

        private byte[] kluczPrywatny()
        {
            // Convert.ToUInt16 rounds a fractional value to the nearest integer, with ties to
            // even, and throws OverflowException outside 0 to 65535. The result is returned low
            // byte first.
            ushort key = Convert.ToUInt16(nudPrivateKey.Value);
            byte bajt1 = (byte)key;
            byte bajt2 = (byte)(key >> 8);
            return new byte[] { bajt1, bajt2 };
        }
    }
}
