/*
 * Checks the bytes that AktualizujDaneProgramowania writes into comm.daneProgramowania for several
 * firmware families and variants. Each test builds a window that is never shown with the Okno
 * helper, which fixes the billing period, group choices and RKR settings and unchecks every
 * programming checkbox except the ones passed. The test then changes a few more controls and
 * compares the whole array or chosen slices. The using blocks dispose each window.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	public class ProgramowanieTests
	{
		// Wybiera rodzine FW i wariant, zaznacza tylko podane pola wyboru programowania.
		static frmMain Okno(Func<frmMain, RadioButton> fw, Func<frmMain, RadioButton> wariant, params Func<frmMain, CheckBox>[] zaznaczone)
		{
			frmMain o = new frmMain();
			o.nudStartOkresMiesiac.Value = 6;   // okres 1.06-31.05: wszystkie miesiace dostepne
			o.nudStartOkresDzien.Value = 1;
			o.nudKoniecOkresMiesiac.Value = 5;
			o.nudKoniecOkresDzien.Value = 31;
			foreach (ComboBox c in new[] { o.cbGroupS1Type1, o.cbGroupS1Type2, o.cbGroupS1Type3, o.cbGroupS2Type1, o.cbGroupS2Type2, o.cbGroupS2Type3 })
				c.Text = "- ";
			fw(o).Checked = true;
			wariant(o).Checked = true;
			CheckBox[] wybrane = zaznaczone.Select(z => z(o)).ToArray();
			// Checkboxes whose field names start with one of these prefixes, plus fields named
			// m<digits>d, are set to checked only when they are among those passed; Contains
			// compares references.
			string[] prefiksy = { "chRKP", "chRKR", "chSzyfrowanie", "chZawartosc", "chNadawaj", "chAktualiz", "chPrzypisz", "chKasowanie", "chReset", "chDisable", "chZdalny", "chPakiety", "chDezaktywacja", "chOMS" };
			FieldInfo[] pola = typeof(frmMain).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (FieldInfo p in pola.Where(p => p.FieldType == typeof(CheckBox) && (prefiksy.Any(p.Name.StartsWith) || Regex.IsMatch(p.Name, @"^m\d+d$"))))
				((CheckBox)p.GetValue(o)).Checked = wybrane.Contains(p.GetValue(o));
			// Every radio button field named m<digits>a is checked.
			foreach (FieldInfo p in pola.Where(p => Regex.IsMatch(p.Name, @"^m\d+a$")))
				((RadioButton)p.GetValue(o)).Checked = true;
			o.rb21.Checked = true;
			o.nudWMG.Value = 1.5m;
			o.nudWMM.Value = 0.75m;
			o.nudRKRodstep.Value = 30;
			o.nudRKRodgodz.Value = 8;
			o.nudRKRdogodz.Value = 18;
			o.nudRKRdnimiesiaca_od.Value = 1;
			o.nudRKRdnimiesiaca_do.Value = 31;
			// Both names match prefixes above, so the loop would have unchecked them; being set
			// afterwards, they are on in every test.
			o.chRKRwrzesien.Checked = true;
			o.chNadawajRKR2.Checked = true;
			return o;
		}

		[Fact]
		public void FW26SekcjeWKolejnosciBitowZObomaSlowamiParametrow()
		{
			using (frmMain o = Okno(f => f.rbFW26, f => f.rbRadio, f => f.chAktualizacjaRKP, f => f.chAktualizacjaWspKor, f => f.chAktualizacjaOkresuRozliczeniowego, f => f.chAktualizacjaParametrowPracy))
			{
				o.cbGroupS1Type1.Text = "3. a";
				o.cbGroupS1Type2.Text = "5. b";
				o.nudRKPodstep.Value = 60;
				o.nudRKPodgodz.Value = 6;
				o.nudRKPdogodz.Value = 20;
				o.nudRKPdnimiesiaca_od.Value = 1;
				o.nudRKPdnimiesiaca_do.Value = 31;
				o.chRKPStyczen.Checked = o.chRKPGrudzien.Checked = true;
				o.cbRKPdnitygodnia.Text = o.ed("langDniTygodniaCodziennie");
				o.cbRKPmocnadajnika.Text = "-10 dBm";
				o.nudStartRok.Value = 2030;
				o.nudStartMiesiac.Value = 3;
				o.nudStartDzien.Value = 1;
				// m12d matches m<digits>d and was unchecked by the helper, so it is set again
				// here.
				o.m7b.Checked = o.m8c.Checked = o.m12d.Checked = true;
				o.chSzyfrowanieFW26.Checked = false;
				o.chDisableOpenAlarm.Checked = true;
				o.nudOkresPracyUrzadzenia.Value = 10;
				o.AktualizujDaneProgramowania();
				// Assert.Equal on arrays compares length and every byte, so any change in the
				// order or size of a section fails here.
				Assert.Equal(new byte[] { 0x26, 0, 0x1E, 0,
					0x53, 0, 30, 0, 0x30, 0x2A, 0x9E, 0x8C, 1, 31, 0x01, 0x08, 6, 38,
					0x00, 0x06, 0x00, 0x03,
					0x3C, 0x3C, 151, 0, 1, 31, 0x20, 0, 0x10, 0, 0x80, 0, 0x40, 0, 0x00, 0x08,
					0x24, 10, 0x02, 0xA1 }, o.comm.daneProgramowania);
				// After switching to FW22 and back to FW26, the WMG limit is expected to be 4.
				o.rbFW22.Checked = true;
				o.rbFW26.Checked = true;
				Assert.Equal(4, o.nudWMG.Maximum);
			}
		}

		[Fact]
		public void FW22InnaKolejnoscBitowWMGx256IRKR2WBajcieKonfiguracji()
		{
			using (frmMain o = Okno(f => f.rbFW22, f => f.rbRadio, f => f.chAktualizacjaRKR, f => f.chAktualizacjaWspKor, f => f.chAktualizujKluczPrywatny, f => f.chResetDPlomba))
			{
				o.chZawartoscRKR_liczbaSumowanLTU.Checked = true;
				// The array below ends with 0x34, 0x12, the value 0x1234 with its low byte first.
				o.nudPrivateKey.Value = 0x1234;
				o.chSzyfrowanieRKR2.Checked = o.chSzyfrowanieRKR3.Checked = false;
				o.chSzyfrowanieRKR1.Checked = true;
				o.cbRKRmocnadajnika.Text = "0 dBm";
				o.AktualizujDaneProgramowania();
				Assert.Equal(new byte[] { 0x22, 0, 0x58, 0x08,
					0x08, 0x11, 15, 0, 0x40, 0x38, 0x8E, 0x7E, 1, 31, 0x00, 0x01, 4, 80,
					0x80, 0x01, 0x00, 0x03,
					0x34, 0x12 }, o.comm.daneProgramowania);
			}
		}

		[Fact]
		public void FW1SlowoSzesnastobitoweRKR2WMiesiacachKasowanieHistoriiDodajeDateICzas()
		{
			using (frmMain o = Okno(f => f.rbFW1, f => f.rbOpto, f => f.chAktualizacjaRKR, f => f.chKasowanieHistorii))
			{
				o.AktualizujDaneProgramowania();
				byte[] d = o.comm.daneProgramowania;
				Assert.Equal(new byte[] { 0x10, 1, 0x11, 0x01 }, d.Take(4));
				Assert.Equal(new byte[] { 0x00, 0x11 }, d.Skip(13).Take(2));
				// Fixes the total at 24 bytes.
				Assert.Equal(4 + 13 + 7, d.Length);
			}
		}

		[Fact]
		public void OMSFW29ZawszeMiejsceNaKluczAESIStalyS1()
		{
			using (frmMain o = Okno(f => f.rbFW29, f => f.rbOMS, f => f.chPrzypiszNowyNrSeryjny, f => f.chAktualizacjaRKP))
			{
				o.mtbNumerSeryjny.Text = "12345678";
				o.chOMSwysylajHistorie.Checked = true;
				o.AktualizujDaneProgramowania();
				byte[] d = o.comm.daneProgramowania;
				// The serial typed as 12345678 shows up as bytes 78 56 34 12, the last digit pair
				// first.
				Assert.Equal(new byte[] { 0x29, 2, 0xD0, 0, 0x78, 0x56, 0x34, 0x12 }, d.Take(8));
				Assert.Equal(new byte[16], d.Skip(8).Take(16));
				Assert.Equal(new byte[] { 0x90, 0x0F }, d.Skip(24).Take(2));
				// 24 bytes followed by 14 more, 38 in total.
				Assert.Equal(24 + 14, d.Length);
			}
		}

		[Fact]
		public void BlokadaAktualizacjiZostawiaDane()
		{
			using (frmMain o = Okno(f => f.rbFW26, f => f.rbRadio, f => f.chAktualizacjaDataCzas))
			{
				// Assert.Same checks the reference, so while the lock is set the method must not
				// even replace the array.
				byte[] przed = o.comm.daneProgramowania;
				o.BlokadaAktualizacji = true;
				o.AktualizujDaneProgramowania();
				Assert.Same(przed, o.comm.daneProgramowania);
			}
		}
	}
}
