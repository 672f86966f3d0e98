/*
 * Estimates how long a starting capacity of 1.6 lasts, in years and months, from the form's
 * firmware choice, transmission mode, RKP and RKR schedules and content settings. It shows the
 * result in labPrognoza, pbPrognozaBaterii, pbBattery and the text colour of btProgramowanie.
 * liczZywotnosc runs one of three branches chosen by the firmware radio buttons. Each branch turns
 * the schedule controls into a yearly consumption (months × days × hours × transmissions per hour
 * × cost per transmission), adds a fixed yearly sum, and subtracts the total from the capacity
 * first year by year, then twelfth by twelfth. The handlers below pass plikBufora to
 * ZapiszBuforRAW on a timer tick or before closing, and clear a reading list; the three kolumna
 * methods report whether a column index belongs to one of three fixed sets.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Resources;

namespace PCComm
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Takes no arguments and returns nothing: all input is read from the form's controls and
        /// all output goes to pbPrognozaBaterii, pbBattery, btProgramowanie and labPrognoza. At
        /// most one branch runs, tested in the order rbFW22, rbFW1, then rbFW26 or rbFW29. If none
        /// of these is checked the method changes nothing on the form. Each branch builds a
        /// per-year consumption for the RKP and RKR schedules, adds a fixed per-year sum, and
        /// counts how long baza lasts.
        /// </summary>
        void liczZywotnosc()
        {
            // baza is the starting capacity that the year loop of the running branch consumes; it
            // is a local, so every call starts again from 1.6 and the loop's subtractions never
            // carry over between calls.
            double baza;
            baza = 1.6;

            // FW22:
            double zgodnoscUradzen = 0.009782;
            double znaczekHZ = 0.034018;
            double stanBaterii = 0.028689;
            double paski = 0.016868475;
            double kursor = 0.006820173889;
            // Fixed per-year consumption used by the FW22 branch whatever the schedule or mode; it
            // is the five terms above added together, about 0.0962, so changing any one constant
            // shifts every FW22 forecast.
            double suma_FW22 = stanBaterii + znaczekHZ + zgodnoscUradzen + paski + kursor;

            // FW26:
            double kursor_old = 0.00902717;
            // suma_FW26 differs from suma_FW22 only in its cursor term (kursor_old instead of
            // kursor), giving about 0.0984; the rbFW26/rbFW29 branch subtracts it each year, while
            // the FW1 branch uses neither sum.
            double suma_FW26 = stanBaterii + znaczekHZ + zgodnoscUradzen + paski + kursor_old;


            // Because the tests run in this order, if more than one firmware button were checked,
            // FW22 would take precedence over FW1, and FW1 over FW26/FW29.
            if (rbFW22.Checked)
            {
                // Per-transmission cost of each extra RKR2/RKR3 transmission in this branch; both
                // extras get the same value, and it is later multiplied by the RKR schedule's
                // transmission count, not the RKP one.
                double pobranoPoInicjalizacjiEEPROM = 51.413055555555556e-9;

                // dodatkowa transmisja handlowa:
                double uZycieRKP2naEEPROM = pobranoPoInicjalizacjiEEPROM;
                double uZycieRKP3naEEPROM = pobranoPoInicjalizacjiEEPROM;



                // Hours per day in the RKP window from start hour nudRKPodgodz to end hour
                // nudRKPdogodz. Equal values mean the whole day, 24. Start before end gives
                // end−start, e.g. 8→16 gives 8. Start after end wraps past midnight, e.g. 22→6
                // gives 24−22+6 = 8. The decimal difference is truncated by the int cast.
                int liczbaGodzNaDobe_na_rkp;
                if (nudRKPodgodz.Value == nudRKPdogodz.Value)
                {
                    liczbaGodzNaDobe_na_rkp = 24;
                }
                else
                {
                    if (nudRKPodgodz.Value < nudRKPdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkp = (int)(nudRKPdogodz.Value - nudRKPodgodz.Value);
                    }
                    else
                    {
                        if (nudRKPodgodz.Value > nudRKPdogodz.Value)
                        {
                            liczbaGodzNaDobe_na_rkp = (int)(24 - nudRKPodgodz.Value + nudRKPdogodz.Value);
                        }
                        else
                        {
                            liczbaGodzNaDobe_na_rkp = 24;
                        }
                    }
                }

                // A span that comes out as 0, e.g. start 24 and end 0 giving 24−24+0, is widened
                // to a full day, so the hour window alone cannot make the RKP consumption zero.
                if (liczbaGodzNaDobe_na_rkp == 0)
                    liczbaGodzNaDobe_na_rkp = 24;


                // Days per month in the RKP window. Equal start and end day count as 1. End after
                // start gives end−start, so days 1..10 give 9. End before start wraps over a
                // 31-day month, so 25..5 gives 31−25+5 = 11.
                int liczbaDniNaMiesiac_na_rkp = 0;

                if (nudRKPdnimiesiaca_od.Value == nudRKPdnimiesiaca_do.Value)
                {
                    liczbaDniNaMiesiac_na_rkp = 1;
                }
                else
                {
                    if (nudRKPdnimiesiaca_do.Value > nudRKPdnimiesiaca_od.Value)
                    {
                        liczbaDniNaMiesiac_na_rkp = (int)(nudRKPdnimiesiaca_do.Value - nudRKPdnimiesiaca_od.Value);
                    }
                    else
                    {
                        if (nudRKPdnimiesiaca_do.Value < nudRKPdnimiesiaca_od.Value)
                        {
                            liczbaDniNaMiesiac_na_rkp = (int)(31 - nudRKPdnimiesiaca_od.Value + nudRKPdnimiesiaca_do.Value);
                        }
                    }
                }

                // Days per week come from the combo box text, matched against the strings ed
                // returns for each key; CompareTo returns 0 when the two compare equal under the
                // current culture. Text that matches none of the keys keeps the default of 7, the
                // same as the everyday choice.
                int liczbaDniNaTydzien_na_rkp = 7;
                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 7;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 2;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 3;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 4;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 5;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 6;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 1;
                }

                // Scales the day count by the share of the week used and truncates, e.g. 9 days
                // with 5 of 7 days gives 9 × 5/7 ≈ 6.43, stored as 6. A 1-day range with fewer
                // than 7 days per week truncates to 0, which zeroes the RKP product.
                liczbaDniNaMiesiac_na_rkp = (int)(liczbaDniNaMiesiac_na_rkp * ((double)liczbaDniNaTydzien_na_rkp / 7.0));

                // Number of RKP months ticked, 0 to 12; with none ticked the RKP product below
                // becomes 0.
                int liczbaMiesiecyDoOdczytu_na_rkp = 0;

                if (chRKPStyczen.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPLuty.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPMarzec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPKwiecien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPMaj.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPCzerwiec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPLipiec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPSierpien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPWrzesien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPPazdziernik.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPListopad.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPGrudzien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;

                // Transmissions per hour: 3600 divided by the interval in nudRKPodstep, using
                // decimal division and then truncating, e.g. 120 gives 30 and 7 gives 514. An
                // interval of 0 throws DivideByZeroException before any output is changed, and an
                // interval above 3600 gives 0 transmissions.
                int liczbaCalkowsDoWyslaniaWciagugodziny_na_rkp = (int)(3600 / nudRKPodstep.Value);

                double czasZapisu_na_element_na_rkp;
                // Base cost of one RKP transmission; the per-field cost times the clamped field
                // count is added to it further down.
                czasZapisu_na_element_na_rkp = 33.0125e-9;
                // The field count starts at 4, and each ticked RKP content box adds its own number
                // of fields to it; the count is a byte but stays far below its limit.
                byte liczbaPolDoWyslania_na_rkp = 4;
                double czasZapisu_na_pole_na_rkp;
                czasZapisu_na_pole_na_rkp = 1.193888888888889e-9;


                #region obliczanie liczby pol na RKP 

                if (chZawartoscRKP_wskazanieC.Checked) liczbaPolDoWyslania_na_rkp += 2;
                if (chZawartoscRKP_wskazanieSprzedMiesiaca.Checked) liczbaPolDoWyslania_na_rkp += 2;
                if (chZawartoscRKP_wskazanieSprzed2i3miesiecy.Checked) liczbaPolDoWyslania_na_rkp += 4;
                if (chZawartoscRKP_SrTempKomfSTO.Checked) liczbaPolDoWyslania_na_rkp += 2;
                if (chZawartoscRKP_srTempKomfSprzedMiesiaca.Checked) liczbaPolDoWyslania_na_rkp += 2;
                if (chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Checked) liczbaPolDoWyslania_na_rkp += 4;
                if (chZawartoscRKP_liczbaPomiarowTTU16.Checked) liczbaPolDoWyslania_na_rkp += 2;
                if (chZawartoscRKP_dataOkresuRozliczeniowego.Checked) liczbaPolDoWyslania_na_rkp += 6;

                // Keeps the field count in 4..24; ticking every box gives 4+2+2+4+2+2+4+2+6 = 28,
                // which is cut to 24.
                if (liczbaPolDoWyslania_na_rkp < 4) liczbaPolDoWyslania_na_rkp = 4;
                if (liczbaPolDoWyslania_na_rkp > 24) liczbaPolDoWyslania_na_rkp = 24;

                #endregion

                // The transmission cost grows linearly with the field count: with 4 fields it is
                // 33.0125e-9 + 4 × 1.193889e-9 ≈ 37.79e-9, and with 24 fields about 61.67e-9.
                czasZapisu_na_element_na_rkp += liczbaPolDoWyslania_na_rkp * czasZapisu_na_pole_na_rkp;

                // Yearly RKP consumption is months × days per month × hours per day ×
                // transmissions per hour × cost per transmission. The first four factors are int
                // and multiply as int before the double is applied, so their product must stay
                // within int range; 12 × 30 × 24 × 30 = 259,200 for an interval of 120 fits
                // easily.
                double uZycieRKP1naEEPROM = liczbaMiesiecyDoOdczytu_na_rkp
                    * liczbaDniNaMiesiac_na_rkp
                    * liczbaGodzNaDobe_na_rkp
                    * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkp
                    * czasZapisu_na_element_na_rkp;

                // RKR hour span, worked out like the RKP one but without widening a zero span, so
                // a span that truncates to 0 makes the whole RKR figure, extras included, 0.
                int liczbaGodzNaDobe_na_rkr;
                if (nudRKRodgodz.Value == nudRKRdogodz.Value)
                {
                    liczbaGodzNaDobe_na_rkr = 24;
                }
                else
                {
                    if (nudRKRodgodz.Value < nudRKRdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkr = (int)(nudRKRdogodz.Value - nudRKRodgodz.Value);
                    }
                    else if (nudRKRodgodz.Value > nudRKRdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkr = (int)(24 - nudRKRodgodz.Value + nudRKRdogodz.Value);
                    }
                    else
                    {
                        liczbaGodzNaDobe_na_rkr = 24;
                    }
                }

                // RKR day range, with the same rules as RKP: equal days count 1, forward ranges
                // give end−start, and backward ranges wrap over 31 days.
                int liczbaDniNaMiesiac_na_rkr = 0;
                if (nudRKRdnimiesiaca_od.Value == nudRKRdnimiesiaca_do.Value)
                {
                    liczbaDniNaMiesiac_na_rkr = 1;
                }
                else
                {
                    if (nudRKRdnimiesiaca_do.Value > nudRKRdnimiesiaca_od.Value)
                    {
                        liczbaDniNaMiesiac_na_rkr = (int)(nudRKRdnimiesiaca_do.Value - nudRKRdnimiesiaca_od.Value);
                    }
                    else
                    {
                        if (nudRKRdnimiesiaca_do.Value < nudRKRdnimiesiaca_od.Value)
                        {
                            liczbaDniNaMiesiac_na_rkr = (int)(31 - nudRKRdnimiesiaca_od.Value + nudRKRdnimiesiaca_do.Value);
                        }
                    }
                }

                // RKR days per week come from their own combo box; unmatched text keeps 7.
                int liczbaDniNaTydzien_na_rkr = 7;

                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 7;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 2;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 3;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 4;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 5;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 6;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 1;
                }

                // Same truncating week scaling as for RKP; the divisor 7 is an int here, but
                // casting the numerator to double still makes it a floating division, so 3/7 gives
                // about 0.43 and not 0.
                liczbaDniNaMiesiac_na_rkr = (int)(liczbaDniNaMiesiac_na_rkr * ((double)liczbaDniNaTydzien_na_rkr / 7));

                // RKR months ticked, 0 to 12, counted independently of the RKP month boxes.
                int liczbaMiesiecyDoOdczytu_na_rkr = 0;

                if (chRKRstyczen.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRluty.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRmarzec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRkwiecien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRmaj.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRczerwiec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRlipiec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRsierpien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRwrzesien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRpazdziernik.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRlistopad.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRgrudzien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;

                // RKR transmissions per hour from nudRKRodstep, with the same truncation and the
                // same DivideByZeroException on an interval of 0.
                int liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr = (int)(3600 / nudRKRodstep.Value);

                double czasZapisu_na_element_na_rkr;
                // The RKR base and per-field costs are smaller than the RKP ones, and the RKR
                // field count starts at 2 instead of 4.
                czasZapisu_na_element_na_rkr = 26.848333333333333e-9;
                byte liczbaPolDoWyslania_na_rkr = 2;
                double czasZapisu_na_pole_na_rkr;
                czasZapisu_na_pole_na_rkr = 1.1256666666666668e-9;


                #region obliczanie liczby pol na RKR 

                // Each ticked RKR content box adds fields; ticking all of them gives
                // 2+2+2+2+2+2+6+4 = 22, which the clamp below cuts to 20, and the lower clamp
                // keeps 2 as the minimum.
                if (chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Checked) liczbaPolDoWyslania_na_rkr += 2;
                if (chZawartoscRKR_srednTempKolektoraSTKU.Checked) liczbaPolDoWyslania_na_rkr += 2;
                if (chZawartoscRKR_srednTempKomfSTOU.Checked) liczbaPolDoWyslania_na_rkr += 2;
                if (chZawartoscRKR_liczbaSumowanLTU.Checked) liczbaPolDoWyslania_na_rkr += 2;
                if (chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Checked) liczbaPolDoWyslania_na_rkr += 2;
                if (chZawartoscRKR_liczbaPomiarowTempKolTKU21_28_35.Checked) liczbaPolDoWyslania_na_rkr += 6;
                if (chZawartoscRKR_wartoscIdataMaxATK1lubATT.Checked) liczbaPolDoWyslania_na_rkr += 4;

                if (liczbaPolDoWyslania_na_rkr < 2) liczbaPolDoWyslania_na_rkr = 2;
                if (liczbaPolDoWyslania_na_rkr > 20) liczbaPolDoWyslania_na_rkr = 20;

                #endregion

                // With 2 fields the RKR transmission cost is 26.848333e-9 + 2 × 1.125667e-9 ≈
                // 29.10e-9; with 20 fields it is about 49.36e-9.
                czasZapisu_na_element_na_rkr += liczbaPolDoWyslania_na_rkr * czasZapisu_na_pole_na_rkr;

                // Yearly RKR consumption uses the same product as RKP, with the RKR schedule and
                // the RKR cost.
                double uZycieRKRnaEEPROM = liczbaMiesiecyDoOdczytu_na_rkr
                    * liczbaDniNaMiesiac_na_rkr
                    * liczbaGodzNaDobe_na_rkr
                    * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr
                    * czasZapisu_na_element_na_rkr;

                // Each ticked extra (chNadawajRKR2, chNadawajRKR3) adds one more transmission of
                // the fixed extra cost for every RKR transmission, so with both ticked the extra
                // cost is added twice on the same schedule.
                if (chNadawajRKR2.Checked)
                {
                    uZycieRKRnaEEPROM += liczbaMiesiecyDoOdczytu_na_rkr
                        * liczbaDniNaMiesiac_na_rkr
                        * liczbaGodzNaDobe_na_rkr
                        * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr
                        * uZycieRKP2naEEPROM;
                }

                if (chNadawajRKR3.Checked)
                {
                    uZycieRKRnaEEPROM += liczbaMiesiecyDoOdczytu_na_rkr
                        * liczbaDniNaMiesiac_na_rkr
                        * liczbaGodzNaDobe_na_rkr
                        * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr
                        * uZycieRKP3naEEPROM;
                }

                // liczbaRokow and liczbaMiesiecy collect the forecast; the inner block limits the
                // scope of the capacity and consumption working values.
                int liczbaRokow = 0;
                int liczbaMiesiecy = 0;
                {
                    double pozostalaPojemnosc = 0;
                    double zuzycie = 0;

                    // Schedule consumption counts only when rbRadio or rbOMS is checked; otherwise
                    // zuzycie stays 0 and only suma_FW22, about 0.0962, is taken each year.
                    if (rbRadio.Checked || rbOMS.Checked)
                    {
                        zuzycie = uZycieRKP1naEEPROM + uZycieRKRnaEEPROM;
                    }

                    // Counts whole years. Each pass saves the capacity at the start of the year in
                    // pozostalaPojemnosc, then subtracts one year of schedule plus fixed
                    // consumption. The loop stops at the first year that would not end above 0,
                    // leaving pozostalaPojemnosc as the capacity left before that year. It ends
                    // because the fixed sum is positive. With zuzycie 0, 1.6 − 16 × 0.0962 ≈
                    // 0.0612 is still positive but the 17th year is not, so liczbaRokow is 16.
                    while (true)
                    {
                        pozostalaPojemnosc = baza;
                        baza = baza - zuzycie - suma_FW22;
                        if (baza > 0) { liczbaRokow++; }
                        else { break; }
                    }
                    // Counts whole months in the leftover capacity, taking one twelfth of the
                    // yearly total per step and counting only steps that stay above 0. Continuing
                    // the example, 0.0612 allows 7 steps of about 0.0080. If a single year already
                    // exceeds 1.6, liczbaRokow stays 0 and the months are counted from the full
                    // 1.6.
                    while (pozostalaPojemnosc > 0)
                    {
                        pozostalaPojemnosc = pozostalaPojemnosc - (zuzycie + suma_FW22) / 12;
                        if (pozostalaPojemnosc > 0) { liczbaMiesiecy++; }
                    }

                    // Folds a full set of 12 months into one more year, so the result is never
                    // shown as 12 months.
                    if (liczbaMiesiecy == 12)
                    {
                        liczbaMiesiecy = 0;
                        liczbaRokow++;
                    }

                    // The forecast is expressed in tenths of a year and truncated: each year adds
                    // 10, so 3 years 2 months gives (36+2) × 10 / 12 = 31.
                    int bateriaProcent = (liczbaRokow * 12 + liczbaMiesiecy) * 10 / 12;

                    // Caps the value at 150, i.e. 15 years; the 16 years 7 months example gives
                    // 1990/12 = 165, shown as 150. The progress bar's Maximum must admit 150, or
                    // the assignment throws ArgumentOutOfRangeException.
                    if (bateriaProcent > 150)
                        bateriaProcent = 150;

                    pbPrognozaBaterii.Value = bateriaProcent;

                    // Under 10 whole years pbBattery is made visible and the button text turns
                    // red; from 10 years on both are reset, so repeated calls keep them in step
                    // with the latest forecast.
                    if (liczbaRokow < 10)
                    {
                        pbBattery.Visible = true;
                        btProgramowanie.ForeColor = Color.Red;
                    }
                    else
                    {
                        pbBattery.Visible = false;
                        btProgramowanie.ForeColor = Color.Black;
                    }

                    // The label shows the ed text for the years key followed by the year count;
                    // three spaces, the ed text for the months key and the month count are
                    // appended only when there are leftover months.
                    string tekst;
                    tekst = ed("langLata") + liczbaRokow;
                    if (liczbaMiesiecy > 0)
                        tekst += "   " + ed("langMiesiace") + liczbaMiesiecy;

                    labPrognoza.Text = tekst;
                }
            }
            else if (rbFW1.Checked)
            {
                // The FW1 branch uses the same schedule arithmetic as FW22, but with fixed
                // per-transmission costs that do not depend on content fields, and with its own
                // fixed yearly sum.
                baza = 1.6;
                double stanBaterii_FW1 = 0.008784;
                double paski_FW1 = 0.045091200;
                double kursor_FW1 = 0.0004392;
                double podswietlenie_FW1 = 0.03935232;
                double podswietlenie_plus_FW1 = 1.449861e-05;
                double stalaDodatkowa_FW1 = 1.825e-05;
                // Fixed FW1 yearly consumption is the sum of six terms, about 0.0937. With zuzycie
                // 0, 17 × 0.0937 ≈ 1.593 leaves about 0.0071, less than one twelfth (0.0078), so
                // the forecast is 17 years and no months.
                double suma_FW1 = stalaDodatkowa_FW1 + stanBaterii_FW1 + paski_FW1 + kursor_FW1 + podswietlenie_FW1 + podswietlenie_plus_FW1;

                // Extra cost per RKR2/RKR3 transmission in FW1, applied on the RKR schedule as in
                // the FW22 branch.
                double uZycieRKP2naEEPROM = 4.861111111111111e-08;
                double uZycieRKP3naEEPROM = 4.861111111111111e-08;

                // The hours, days, week scaling, months and transmissions per hour below follow
                // the same rules as in the FW22 branch, including widening a zero RKP hour span to
                // 24.
                int liczbaGodzNaDobe_na_rkp;
                if (nudRKPodgodz.Value == nudRKPdogodz.Value)
                {
                    liczbaGodzNaDobe_na_rkp = 24;
                }
                else
                {
                    if (nudRKPodgodz.Value < nudRKPdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkp = (int)(nudRKPdogodz.Value - nudRKPodgodz.Value);
                    }
                    else
                    {
                        if (nudRKPodgodz.Value > nudRKPdogodz.Value)
                        {
                            liczbaGodzNaDobe_na_rkp = (int)(24 - nudRKPodgodz.Value + nudRKPdogodz.Value);
                        }
                        else
                        {
                            liczbaGodzNaDobe_na_rkp = 24;
                        }
                    }
                }
                if (liczbaGodzNaDobe_na_rkp == 0)
                    liczbaGodzNaDobe_na_rkp = 24;


                int liczbaDniNaMiesiac_na_rkp = 0;
                if (nudRKPdnimiesiaca_od.Value == nudRKPdnimiesiaca_do.Value)
                {
                    liczbaDniNaMiesiac_na_rkp = 1;
                }
                else
                {
                    if (nudRKPdnimiesiaca_do.Value > nudRKPdnimiesiaca_od.Value)
                    {
                        liczbaDniNaMiesiac_na_rkp = (int)(nudRKPdnimiesiaca_do.Value - nudRKPdnimiesiaca_od.Value);
                    }
                    else
                    {
                        if (nudRKPdnimiesiaca_do.Value < nudRKPdnimiesiaca_od.Value)
                        {
                            liczbaDniNaMiesiac_na_rkp = (int)(31 - nudRKPdnimiesiaca_od.Value + nudRKPdnimiesiaca_do.Value);
                        }
                    }
                }

                int liczbaDniNaTydzien_na_rkp = 7;

                if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 7;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 2;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 3;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 4;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 5;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 6;
                }
                else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0)
                {
                    liczbaDniNaTydzien_na_rkp = 1;
                }

                liczbaDniNaMiesiac_na_rkp = (int)(liczbaDniNaMiesiac_na_rkp * ((double)liczbaDniNaTydzien_na_rkp / 7.0));

                int liczbaMiesiecyDoOdczytu_na_rkp = 0;

                if (chRKPStyczen.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPLuty.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPMarzec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPKwiecien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPMaj.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPCzerwiec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPLipiec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPSierpien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPWrzesien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPPazdziernik.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPListopad.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPGrudzien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;


                // Same 3600 ÷ interval rule; an interval of 0 throws here, before any control is
                // updated.
                int liczbaCalkowsDoWyslaniaWciagugodziny_na_rkp = (int)(3600 / nudRKPodstep.Value);

                double czasZapisu_na_element_na_rkp;
                // FW1 uses one fixed cost per RKP transmission, so the RKP content checkboxes have
                // no effect in this branch.
                czasZapisu_na_element_na_rkp = 4.666666666666666e-08;

                // For example, 12 months × 30 days × 24 hours × 30 per hour = 259,200
                // transmissions times about 4.67e-8 gives a yearly RKP consumption of about
                // 0.0121.
                double uZycieRKPnaEEPROM = liczbaMiesiecyDoOdczytu_na_rkp
                    * liczbaDniNaMiesiac_na_rkp
                    * liczbaGodzNaDobe_na_rkp
                    * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkp
                    * czasZapisu_na_element_na_rkp;

                // RKR hour span; as in FW22, a zero span is not widened here.
                int liczbaGodzNaDobe_na_rkr;
                if (nudRKRodgodz.Value == nudRKRdogodz.Value)
                {
                    liczbaGodzNaDobe_na_rkr = 24;
                }
                else
                {
                    if (nudRKRodgodz.Value < nudRKRdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkr = (int)(nudRKRdogodz.Value - nudRKRodgodz.Value);
                    }
                    else if (nudRKRodgodz.Value > nudRKRdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkr = (int)(24 - nudRKRodgodz.Value + nudRKRdogodz.Value);
                    }
                    else
                    {
                        liczbaGodzNaDobe_na_rkr = 24;
                    }
                }

                int liczbaDniNaMiesiac_na_rkr = 0;
                if (nudRKRdnimiesiaca_od.Value == nudRKRdnimiesiaca_do.Value)
                {
                    liczbaDniNaMiesiac_na_rkr = 1;
                }
                else
                {
                    if (nudRKRdnimiesiaca_do.Value > nudRKRdnimiesiaca_od.Value)
                    {
                        liczbaDniNaMiesiac_na_rkr = (int)(nudRKRdnimiesiaca_do.Value - nudRKRdnimiesiaca_od.Value);
                    }
                    else
                    {
                        if (nudRKRdnimiesiaca_do.Value < nudRKRdnimiesiaca_od.Value)
                        {
                            liczbaDniNaMiesiac_na_rkr = (int)(31 - nudRKRdnimiesiaca_od.Value + nudRKRdnimiesiaca_do.Value);
                        }
                    }
                }

                int liczbaDniNaTydzien_na_rkr = 7;

                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 7;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 2;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 3;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 4;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 5;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 6;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 1;
                }

                liczbaDniNaMiesiac_na_rkr = (int)(liczbaDniNaMiesiac_na_rkr * ((double)liczbaDniNaTydzien_na_rkr / 7.0));

                int liczbaMiesiecyDoOdczytu_na_rkr = 0;

                if (chRKRstyczen.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRluty.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRmarzec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRkwiecien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRmaj.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRczerwiec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRlipiec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRsierpien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRwrzesien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRpazdziernik.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRlistopad.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRgrudzien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;

                int liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr = (int)(3600 / nudRKRodstep.Value);

                double czasZapisu_na_element_na_rkr;
                // Fixed FW1 cost per RKR transmission, independent of the RKR content boxes.
                czasZapisu_na_element_na_rkr = 4.444444444444445e-08;

                double uZycieRKRnaEEPROM = liczbaMiesiecyDoOdczytu_na_rkr
                    * liczbaDniNaMiesiac_na_rkr
                    * liczbaGodzNaDobe_na_rkr
                    * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr
                    * czasZapisu_na_element_na_rkr;

                // Each ticked extra adds its fixed cost once per RKR transmission, as in the FW22
                // branch.
                if (chNadawajRKR2.Checked)
                {
                    uZycieRKRnaEEPROM += liczbaMiesiecyDoOdczytu_na_rkr
                        * liczbaDniNaMiesiac_na_rkr
                        * liczbaGodzNaDobe_na_rkr
                        * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr
                        * uZycieRKP2naEEPROM;
                }

                if (chNadawajRKR3.Checked)
                {
                    uZycieRKRnaEEPROM += liczbaMiesiecyDoOdczytu_na_rkr
                        * liczbaDniNaMiesiac_na_rkr
                        * liczbaGodzNaDobe_na_rkr
                        * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr
                        * uZycieRKP3naEEPROM;
                }

                int liczbaRokow = 0;
                int liczbaMiesiecy = 0;
                {
                    double pozostalaPojemnosc;
                    pozostalaPojemnosc = 0;

                    double zuzycie;
                    zuzycie = 0;

                    // As in FW22, schedule consumption counts only in radio or OMS mode.
                    if (rbRadio.Checked || rbOMS.Checked)
                    {
                        zuzycie = uZycieRKPnaEEPROM + uZycieRKRnaEEPROM;
                    }

                    // Year and month counting works exactly as in the FW22 branch, but subtracts
                    // suma_FW1 each year.
                    while (true)
                    {
                        pozostalaPojemnosc = baza;
                        baza = baza - zuzycie - suma_FW1;
                        if (baza > 0) { liczbaRokow++; }
                        else { break; }
                    }
                    while (pozostalaPojemnosc > 0)
                    {
                        pozostalaPojemnosc = pozostalaPojemnosc - (zuzycie + suma_FW1) / 12;
                        if (pozostalaPojemnosc > 0) { liczbaMiesiecy++; }
                    }

                    if (liczbaMiesiecy == 12)
                    {
                        liczbaMiesiecy = 0;
                        liczbaRokow++;
                    }

                    // Same tenths-of-a-year value; 17 years gives 170, which the cap below lowers
                    // to 150.
                    int bateriaProcent = (liczbaRokow * 12 + liczbaMiesiecy) * 10 / 12;

                    if (bateriaProcent > 150)
                        bateriaProcent = 150;

                    pbPrognozaBaterii.Value = bateriaProcent;

                    if (liczbaRokow < 10)
                    {
                        pbBattery.Visible = true;
                        btProgramowanie.ForeColor = Color.Red;
                    }
                    else
                    {
                        pbBattery.Visible = false;
                        btProgramowanie.ForeColor = Color.Black;
                    }

                    string tekst;
                    tekst = ed("langLata") + liczbaRokow;
                    if (liczbaMiesiecy > 0)
                        tekst += "   " + ed("langMiesiace") + liczbaMiesiecy;

                    labPrognoza.Text = tekst;
                }
            }
            else if (rbFW26.Checked || rbFW29.Checked)
            {
                // FW26 and FW29 share this branch. The per-transmission RKP and RKR costs come
                // from the group type combo boxes instead of content checkboxes, and the year loop
                // subtracts suma_FW26.
                baza = 1.6;

                #region obliczanie prognozy dla FW2526_v2P_optc
                // Three per-transmission costs: optc is used in OMS mode, tylkoWyslijNR for group
                // types '1' to '6', and NRWW for types '7' and '8'.
                double uZycieNaProgramowanie_FW2526_v2P_optc = 7.146805555555556e-8;
                double uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR = 6.847430555555555e-8;
                double uZycieNaProgramowanie_FW2526_v2P_optc_NRWW = 5.765347222222222e-8;

                // Slots for the three S1 groups. The _R slots are always set to 0, and each group
                // fills at most one of its W and WSgGSM slots, so each group contributes one cost
                // or nothing.
                double uZycieNaProgramowanie_NR_W = 0;
                double uZycieWskWSgGSM_NR_W = 0;
                double uZycieNaProgramowanie_NR_R = 0;

                double uZycieNaProgramowanie_NR_W2 = 0;
                double uZycieWskWSgGSM_NR_W2 = 0;
                double uZycieNaProgramowanie_NR_R2 = 0;

                double uZycieNaProgramowanie_NR_W3 = 0;
                double uZycieWskWSgGSM_NR_W3 = 0;
                double uZycieNaProgramowanie_NR_R3 = 0;

                // Chooses the cost for the first S1 group from the first character of its combo
                // text. '1' to '6' puts tylkoWyslijNR in the W slot, '7' or '8' puts NRWW in the
                // GSM slot, and any other character leaves both at 0. An empty Text makes Text[0]
                // throw IndexOutOfRangeException.
                if (cbGroupS1Type1.Text[0] == '1') { uZycieNaProgramowanie_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W = 0; uZycieNaProgramowanie_NR_R = 0; }
                else if (cbGroupS1Type1.Text[0] == '2') { uZycieNaProgramowanie_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W = 0; uZycieNaProgramowanie_NR_R = 0; }
                else if (cbGroupS1Type1.Text[0] == '3') { uZycieNaProgramowanie_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W = 0; uZycieNaProgramowanie_NR_R = 0; }
                else if (cbGroupS1Type1.Text[0] == '4') { uZycieNaProgramowanie_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W = 0; uZycieNaProgramowanie_NR_R = 0; }
                else if (cbGroupS1Type1.Text[0] == '5') { uZycieNaProgramowanie_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W = 0; uZycieNaProgramowanie_NR_R = 0; }
                else if (cbGroupS1Type1.Text[0] == '6') { uZycieNaProgramowanie_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W = 0; uZycieNaProgramowanie_NR_R = 0; }
                else if (cbGroupS1Type1.Text[0] == '7') { uZycieNaProgramowanie_NR_W = 0; uZycieWskWSgGSM_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; uZycieNaProgramowanie_NR_R = 0; }
                else if (cbGroupS1Type1.Text[0] == '8') { uZycieNaProgramowanie_NR_W = 0; uZycieWskWSgGSM_NR_W = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; uZycieNaProgramowanie_NR_R = 0; }

                // Second S1 group, with the same mapping into the W2 slots.
                if (cbGroupS1Type2.Text[0] == '1') { uZycieNaProgramowanie_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W2 = 0; uZycieNaProgramowanie_NR_R2 = 0; }
                else if (cbGroupS1Type2.Text[0] == '2') { uZycieNaProgramowanie_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W2 = 0; uZycieNaProgramowanie_NR_R2 = 0; }
                else if (cbGroupS1Type2.Text[0] == '3') { uZycieNaProgramowanie_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W2 = 0; uZycieNaProgramowanie_NR_R2 = 0; }
                else if (cbGroupS1Type2.Text[0] == '4') { uZycieNaProgramowanie_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W2 = 0; uZycieNaProgramowanie_NR_R2 = 0; }
                else if (cbGroupS1Type2.Text[0] == '5') { uZycieNaProgramowanie_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W2 = 0; uZycieNaProgramowanie_NR_R2 = 0; }
                else if (cbGroupS1Type2.Text[0] == '6') { uZycieNaProgramowanie_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W2 = 0; uZycieNaProgramowanie_NR_R2 = 0; }
                else if (cbGroupS1Type2.Text[0] == '7') { uZycieNaProgramowanie_NR_W2 = 0; uZycieWskWSgGSM_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; uZycieNaProgramowanie_NR_R2 = 0; }
                else if (cbGroupS1Type2.Text[0] == '8') { uZycieNaProgramowanie_NR_W2 = 0; uZycieWskWSgGSM_NR_W2 = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; uZycieNaProgramowanie_NR_R2 = 0; }

                // Third S1 group, with the same mapping into the W3 slots.
                if (cbGroupS1Type3.Text[0] == '1') { uZycieNaProgramowanie_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W3 = 0; uZycieNaProgramowanie_NR_R3 = 0; }
                else if (cbGroupS1Type3.Text[0] == '2') { uZycieNaProgramowanie_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W3 = 0; uZycieNaProgramowanie_NR_R3 = 0; }
                else if (cbGroupS1Type3.Text[0] == '3') { uZycieNaProgramowanie_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W3 = 0; uZycieNaProgramowanie_NR_R3 = 0; }
                else if (cbGroupS1Type3.Text[0] == '4') { uZycieNaProgramowanie_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W3 = 0; uZycieNaProgramowanie_NR_R3 = 0; }
                else if (cbGroupS1Type3.Text[0] == '5') { uZycieNaProgramowanie_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W3 = 0; uZycieNaProgramowanie_NR_R3 = 0; }
                else if (cbGroupS1Type3.Text[0] == '6') { uZycieNaProgramowanie_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; uZycieWskWSgGSM_NR_W3 = 0; uZycieNaProgramowanie_NR_R3 = 0; }
                else if (cbGroupS1Type3.Text[0] == '7') { uZycieNaProgramowanie_NR_W3 = 0; uZycieWskWSgGSM_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; uZycieNaProgramowanie_NR_R3 = 0; }
                else if (cbGroupS1Type3.Text[0] == '8') { uZycieNaProgramowanie_NR_W3 = 0; uZycieWskWSgGSM_NR_W3 = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; uZycieNaProgramowanie_NR_R3 = 0; }

                // In radio mode the RKP cost per transmission is the sum over the three groups,
                // e.g. types 1, 7 and 9 give 6.8474e-8 + 5.7653e-8 + 0 ≈ 1.2613e-7.
                double uZycieNaProgramowanie_FW2526_v2P_Option3 = uZycieNaProgramowanie_NR_W + uZycieWskWSgGSM_NR_W + uZycieNaProgramowanie_NR_R
                    + uZycieNaProgramowanie_NR_W2 + uZycieWskWSgGSM_NR_W2 + uZycieNaProgramowanie_NR_R2
                    + uZycieNaProgramowanie_NR_W3 + uZycieWskWSgGSM_NR_W3 + uZycieNaProgramowanie_NR_R3;

                // In OMS mode the group choices are discarded and a single optc cost per
                // transmission is used instead.
                if (rbOMS.Checked)
                {
                    uZycieNaProgramowanie_FW2526_v2P_Option3 = uZycieNaProgramowanie_FW2526_v2P_optc;

                    // For FW29 with either history option ticked, OMS mode counts the optc cost
                    // twice, giving 2 × 7.1468e-8 ≈ 1.4294e-7 per transmission.
                    if ((chOMSwysylajHistorie.Checked || chSIMPLY_historical.Checked) && rbFW29.Checked)
                        uZycieNaProgramowanie_FW2526_v2P_Option3 = uZycieNaProgramowanie_FW2526_v2P_Option3 + uZycieNaProgramowanie_FW2526_v2P_optc;

                }

                #endregion end: obliczanie prognozy dla FW2526_opt3



                #region obliczanie prognozy dla FW2526_v2P_opt3_RP

                // RKR cost per transmission from the three S2 groups; OMS mode later discards it
                // by zeroing the RKR consumption.
                double uZycieNaProgramowanie_RKR = 0;

                // The first S2 group assigns with =, and the next two add with +=. '1' to '6' pick
                // tylkoWyslijNR, '7' and '8' pick NRWW, and any other first character leaves the
                // running value unchanged.
                if (cbGroupS2Type1.Text[0] == '1') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type1.Text[0] == '2') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type1.Text[0] == '3') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type1.Text[0] == '4') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type1.Text[0] == '5') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type1.Text[0] == '6') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type1.Text[0] == '7') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; }
                else if (cbGroupS2Type1.Text[0] == '8') { uZycieNaProgramowanie_RKR = uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; }

                // Second S2 group adds its cost; empty text throws IndexOutOfRangeException, as
                // for S1.
                if (cbGroupS2Type2.Text[0] == '1') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type2.Text[0] == '2') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type2.Text[0] == '3') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type2.Text[0] == '4') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type2.Text[0] == '5') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type2.Text[0] == '6') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type2.Text[0] == '7') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; }
                else if (cbGroupS2Type2.Text[0] == '8') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; }

                // Third S2 group adds its cost; e.g. types 2, 2 and 8 give 2 × 6.8474e-8 +
                // 5.7653e-8 ≈ 1.9460e-7.
                if (cbGroupS2Type3.Text[0] == '1') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type3.Text[0] == '2') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type3.Text[0] == '3') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type3.Text[0] == '4') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type3.Text[0] == '5') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type3.Text[0] == '6') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_tylkoWyslijNR; }
                else if (cbGroupS2Type3.Text[0] == '7') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; }
                else if (cbGroupS2Type3.Text[0] == '8') { uZycieNaProgramowanie_RKR += uZycieNaProgramowanie_FW2526_v2P_optc_NRWW; }

                #endregion


                // FW26:

                int liczbaGodzNaDobe_na_rkp;
                // RKP hour span with the same rules as the other branches, including widening a
                // zero span to 24.
                if (nudRKPodgodz.Value == nudRKPdogodz.Value)
                {
                    liczbaGodzNaDobe_na_rkp = 24;
                }
                else
                {
                    if (nudRKPodgodz.Value < nudRKPdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkp = (int)(nudRKPdogodz.Value - nudRKPodgodz.Value);
                    }
                    else
                    {
                        if (nudRKPodgodz.Value > nudRKPdogodz.Value)
                        {
                            liczbaGodzNaDobe_na_rkp = (int)(24 - nudRKPodgodz.Value + nudRKPdogodz.Value);
                        }
                        else
                        {
                            liczbaGodzNaDobe_na_rkp = 24;
                        }
                    }
                }
                if (liczbaGodzNaDobe_na_rkp == 0)
                    liczbaGodzNaDobe_na_rkp = 24;


                int liczbaDniNaMiesiac_na_rkp = 0;
                if (nudRKPdnimiesiaca_od.Value == nudRKPdnimiesiaca_do.Value)
                {
                    liczbaDniNaMiesiac_na_rkp = 1;
                }
                else
                {
                    if (nudRKPdnimiesiaca_do.Value > nudRKPdnimiesiaca_od.Value)
                    {
                        liczbaDniNaMiesiac_na_rkp = (int)(nudRKPdnimiesiaca_do.Value - nudRKPdnimiesiaca_od.Value);
                    }
                    else
                    {
                        if (nudRKPdnimiesiaca_do.Value < nudRKPdnimiesiaca_od.Value)
                        {
                            liczbaDniNaMiesiac_na_rkp = (int)(31 - nudRKPdnimiesiaca_od.Value + nudRKPdnimiesiaca_do.Value);
                        }
                    }
                }


                int liczbaDniNaTydzien_na_rkp = 7;

                // When trybProstyWidoczny is true, the week factor comes from the weekend checkbox
                // alone (7 with it, 5 without) and the combo box is ignored; otherwise the combo
                // text is matched as in the other branches.
                if (trybProstyWidoczny == true)
                {
                    if (chSIMPLY_NadawajWeekend.Checked == true)
                    {
                        liczbaDniNaTydzien_na_rkp = 7;
                    }
                    else
                    {
                        liczbaDniNaTydzien_na_rkp = 5;
                    }
                }
                else
                {
                    if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0)
                    {
                        liczbaDniNaTydzien_na_rkp = 7;
                    }
                    else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0)
                    {
                        liczbaDniNaTydzien_na_rkp = 2;
                    }
                    else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0)
                    {
                        liczbaDniNaTydzien_na_rkp = 3;
                    }
                    else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0)
                    {
                        liczbaDniNaTydzien_na_rkp = 4;
                    }
                    else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0)
                    {
                        liczbaDniNaTydzien_na_rkp = 5;
                    }
                    else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0)
                    {
                        liczbaDniNaTydzien_na_rkp = 6;
                    }
                    else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0)
                    {
                        liczbaDniNaTydzien_na_rkp = 1;
                    }
                }


                // Truncating week scaling, e.g. 30 days with the 5-day choice gives 30 × 5/7 ≈
                // 21.43, kept as 21.
                liczbaDniNaMiesiac_na_rkp = (int)(liczbaDniNaMiesiac_na_rkp * ((double)liczbaDniNaTydzien_na_rkp / 7.0));

                int liczbaMiesiecyDoOdczytu_na_rkp = 0;

                if (chRKPStyczen.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPLuty.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPMarzec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPKwiecien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPMaj.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPCzerwiec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPLipiec.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPSierpien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPWrzesien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPPazdziernik.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPListopad.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;
                if (chRKPGrudzien.Checked) liczbaMiesiecyDoOdczytu_na_rkp++;


                // RKP transmissions per hour; an interval of 0 throws, and one over 3600 gives 0.
                int liczbaCalkowsDoWyslaniaWciagugodziny_na_rkp = (int)(3600 / nudRKPodstep.Value);
                // Yearly RKP consumption with the group-based or OMS cost; 12 × 21 × 24 × 30 =
                // 181,440 transmissions at one optc cost gives about 0.01297.
                double uZycieRKPnaEEPROM = liczbaMiesiecyDoOdczytu_na_rkp
                    * liczbaDniNaMiesiac_na_rkp
                    * liczbaGodzNaDobe_na_rkp
                    * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkp
                    * uZycieNaProgramowanie_FW2526_v2P_Option3;

                // RKR hour span; as elsewhere, a zero span is not widened.
                int liczbaGodzNaDobe_na_rkr;
                if (nudRKRodgodz.Value == nudRKRdogodz.Value)
                {
                    liczbaGodzNaDobe_na_rkr = 24;
                }
                else
                {
                    if (nudRKRodgodz.Value < nudRKRdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkr = (int)(nudRKRdogodz.Value - nudRKRodgodz.Value);
                    }
                    else if (nudRKRodgodz.Value > nudRKRdogodz.Value)
                    {
                        liczbaGodzNaDobe_na_rkr = (int)(24 - nudRKRodgodz.Value + nudRKRdogodz.Value);
                    }
                    else
                    {
                        liczbaGodzNaDobe_na_rkr = 24;
                    }
                }

                int liczbaDniNaMiesiac_na_rkr = 0;
                if (nudRKRdnimiesiaca_od.Value == nudRKRdnimiesiaca_do.Value)
                {
                    liczbaDniNaMiesiac_na_rkr = 1;
                }
                else
                {
                    if (nudRKRdnimiesiaca_do.Value > nudRKRdnimiesiaca_od.Value)
                    {
                        liczbaDniNaMiesiac_na_rkr = (int)(nudRKRdnimiesiaca_do.Value - nudRKRdnimiesiaca_od.Value);
                    }
                    else
                    {
                        if (nudRKRdnimiesiaca_do.Value < nudRKRdnimiesiaca_od.Value)
                        {
                            liczbaDniNaMiesiac_na_rkr = (int)(31 - nudRKRdnimiesiaca_od.Value + nudRKRdnimiesiaca_do.Value);
                        }
                    }
                }

                int liczbaDniNaTydzien_na_rkr = 7;

                if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 7;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 2;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 3;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 4;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 5;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 6;
                }
                else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPon")) == 0)
                {
                    liczbaDniNaTydzien_na_rkr = 1;
                }

                // Same truncating week scaling for RKR, driven only by its combo box; the
                // simple-mode weekend checkbox does not affect RKR.
                liczbaDniNaMiesiac_na_rkr = (int)(liczbaDniNaMiesiac_na_rkr * ((double)liczbaDniNaTydzien_na_rkr / 7.0));

                int liczbaMiesiecyDoOdczytu_na_rkr = 0;

                if (chRKRstyczen.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRluty.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRmarzec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRkwiecien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRmaj.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRczerwiec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRlipiec.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRsierpien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRwrzesien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRpazdziernik.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRlistopad.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;
                if (chRKRgrudzien.Checked) liczbaMiesiecyDoOdczytu_na_rkr++;


                int liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr = (int)(3600 / nudRKRodstep.Value);

                // Yearly RKR consumption from the S2 group cost; this branch has no RKR2/RKR3
                // extras.
                double uZycieRKRnaEEPROM = liczbaMiesiecyDoOdczytu_na_rkr
                    * liczbaDniNaMiesiac_na_rkr
                    * liczbaGodzNaDobe_na_rkr
                    * liczbaCalkowsDoWyslaniaWciagugodziny_na_rkr
                    * uZycieNaProgramowanie_RKR;

                // In OMS mode RKR adds nothing, so only the RKP figure, built from optc, counts
                // toward zuzycie.
                if (rbOMS.Checked)
                    uZycieRKRnaEEPROM = 0;


                int liczbaRokow = 0;
                int liczbaMiesiecy = 0;
                {
                    double pozostalaPojemnosc;
                    pozostalaPojemnosc = 0;

                    double zuzycie;
                    zuzycie = 0;

                    // Schedule consumption counts only in radio or OMS mode; in any other mode
                    // both figures above are ignored and only suma_FW26 is consumed.
                    if (rbRadio.Checked || rbOMS.Checked)
                    {
                        zuzycie = uZycieRKPnaEEPROM + uZycieRKRnaEEPROM;
                    }

                    // Same year count as the other branches, taking suma_FW26 plus zuzycie each
                    // year. With zuzycie 0.01297 the total is about 0.1114; 1.6 − 14 × 0.1114 ≈
                    // 0.0411 is still positive but the 15th year is not, giving 14 years.
                    while (true)
                    {
                        pozostalaPojemnosc = baza;
                        baza = baza - zuzycie - suma_FW26;
                        if (baza > 0) { liczbaRokow++; }
                        else { break; }
                    }
                    // Months from the leftover; in the example 0.0411 leaves room for 4 twelfths
                    // of 0.1114 (about 0.0093 each), so the forecast is 14 years 4 months.
                    while (pozostalaPojemnosc > 0)
                    {
                        pozostalaPojemnosc = pozostalaPojemnosc - (zuzycie + suma_FW26) / 12;
                        if (pozostalaPojemnosc > 0) { liczbaMiesiecy++; }
                    }

                    if (liczbaMiesiecy == 12)
                    {
                        liczbaMiesiecy = 0;
                        liczbaRokow++;
                    }

                    // In the example, (14 × 12 + 4) × 10 / 12 = 143, below the 150 cap.
                    int bateriaProcent = (liczbaRokow * 12 + liczbaMiesiecy) * 10 / 12;

                    if (bateriaProcent > 150)
                        bateriaProcent = 150;

                    pbPrognozaBaterii.Value = bateriaProcent;

                    // Same 10-year threshold for pbBattery and the button colour; the example's 14
                    // years hides pbBattery and sets black text.
                    if (liczbaRokow < 10)
                    {
                        pbBattery.Visible = true;
                        btProgramowanie.ForeColor = Color.Red;
                    }
                    else
                    {
                        pbBattery.Visible = false;
                        btProgramowanie.ForeColor = Color.Black;
                    }

                    string tekst;
                    tekst = ed("langLata") + liczbaRokow;
                    if (liczbaMiesiecy > 0)
                        tekst += "   " + ed("langMiesiace") + liczbaMiesiecy;

                    labPrognoza.Text = tekst;
                }


            }
        }

        /// <summary>
        /// On each tick, plikBufora is passed to ZapiszBuforRAW; btWyjscieAwaryjne_Click also calls
        /// this handler directly, so the same write happens there.
        /// </summary>
        private void timerZrzutBufora_Tick(object sender, EventArgs e)
        {
            ZapiszBuforRAW(plikBufora);
        }

        /// <summary>
        /// Sets nieUsuwajBufora, forces one buffer write through the tick handler, then closes the
        /// form. The flag is set first, so any code that reads it during the write or during Close
        /// already sees true.
        /// </summary>
        private void btWyjscieAwaryjne_Click(object sender, EventArgs e)
        {
            nieUsuwajBufora = true;
            timerZrzutBufora_Tick(sender, e);
            Close();
        }

        private void gvOdczyty_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
        }

        /// <summary>
        /// Empties comm.listaOdczytow; nothing on the form is refreshed here.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            comm.listaOdczytow.Clear();
        }

        private void button3_Click_2(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns true when nrKolumny equals any of the 17 column-index fields listed, and false
        /// otherwise; the else-if chain stops at the first match, which leaves the result unchanged
        /// even if two fields hold the same index.
        /// </summary>
        private bool kolumnaZielona(int nrKolumny)
        {
            bool kolumna = false;

            if (nrKolumny == colOdczytyAktualnyCzas) kolumna = true;
            else if (nrKolumny == colOdczytyCzasOdczytu) kolumna = true;
            else if (colOdczytyWskazanieC == nrKolumny) kolumna = true;
            else if (colOdczytySredniaTempOtoczeniaSTO == nrKolumny) kolumna = true;
            else if (colOdczytyStatus == nrKolumny) kolumna = true;
            else if (nrKolumny == colOdczytyDOPlomba) kolumna = true;
            else if (nrKolumny == colOdczytyWskazaniePoprzedniOkresUCN) kolumna = true;
            else if (nrKolumny == colOdczytyWskazaniePoprzedniOkresUCN1) kolumna = true;
            else if (nrKolumny == colOdczytyWskazaniePoprzedniOkresUCN2) kolumna = true;
            else if (nrKolumny == colOdczytySredniaTempOtoczeniaSTON) kolumna = true;
            else if (nrKolumny == colOdczytySredniaTempOtoczeniaSTON1) kolumna = true;
            else if (nrKolumny == colOdczytySredniaTempOtoczeniaSTON2) kolumna = true;
            else if (nrKolumny == colOdczytyTT16) kolumna = true;
            else if (nrKolumny == colOdczytyOkresRozliczeniowy) kolumna = true;
            else if (nrKolumny == colOdczytyDRZAdata) kolumna = true;
            else if (nrKolumny == colOdczytyMaxATK1ATT_akt_okres) kolumna = true;
            else if (nrKolumny == colOdczytyMaxATK1ATTDate_akt_okres) kolumna = true;

            return kolumna;
        }

        /// <summary>
        /// Same membership test against 13 other column-index fields; an index can be in this set
        /// and another set at once only if the fields share values.
        /// </summary>
        private bool kolumnaZolta(int nrKolumny)
        {
            bool kolumna = false;

            if (nrKolumny == colOdczytyDRZUdata) kolumna = true;
            else if (nrKolumny == colWskazanieZakonczonyOkresU) kolumna = true;
            else if (nrKolumny == colWskazanieUtotal) kolumna = true;
            else if (nrKolumny == colSredniaTempOtoczeniaSTOU) kolumna = true;
            else if (nrKolumny == colOdczytySTKU) kolumna = true;
            else if (nrKolumny == colOdczytyMaxATK1ATT) kolumna = true;
            else if (nrKolumny == colOdczytyMaxATK1ATTDate) kolumna = true;
            else if (nrKolumny == colOdczytyLTUliczbaSumowan) kolumna = true;
            else if (nrKolumny == colOdczytyiRU1) kolumna = true;
            else if (nrKolumny == colOdczytyTTU16) kolumna = true;
            else if (nrKolumny == colOdczytyTKU21) kolumna = true;
            else if (nrKolumny == colOdczytyTKU28) kolumna = true;
            else if (nrKolumny == colOdczytyTKU35) kolumna = true;

            return kolumna;
        }

        /// <summary>
        /// Same membership test against the 12 fields colWskazanieMiesieczneUC13 to
        /// colWskazanieMiesieczneUC24.
        /// </summary>
        private bool kolumnaCzerwona(int nrKolumny)
        {
            bool kolumna = false;

            if (nrKolumny == colWskazanieMiesieczneUC13) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC14) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC15) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC16) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC17) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC18) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC19) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC20) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC21) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC22) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC23) kolumna = true;
            else if (nrKolumny == colWskazanieMiesieczneUC24) kolumna = true;

            return kolumna;
        }
    }
}
