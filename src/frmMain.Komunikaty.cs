/*
 * Builds a plain-text summary, for the frmMain form, of which odczytyTab column names each of two
 * groups of combo-box choices covers. The method reads the first character of the text in three
 * combo boxes per group and turns it into eight flags, one per type number 1 to 8. For every flag
 * that is set, it appends a title and a fixed list of column names, always in order from type 1 to
 * type 8. The first group (cbGroupS1Type1..3) fills the part under the title ed gives for
 * langConfigTabTransmisjaPodstawowa. The second group (cbGroupS2Type1..3) fills the part under
 * langConfigTabTransmisjaRozszerzona. Nothing on the form is changed; the returned string is the
 * only output.
 */
using System.Drawing.Text;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

namespace PCComm
{
    public partial class frmMain : System.Windows.Forms.Form
    {
		/// <summary>
		/// Each call returns a newly built string. Every one of the six combo boxes must hold at
		/// least one character, because Text[0] on an empty string throws IndexOutOfRangeException
		/// before anything is returned. The third box of each group is reached by at least six of
		/// the eight checks, so no box in the group is skipped by short-circuiting. A box whose
		/// first character is not a digit from 1 to 8 sets no flag. Layout: group title line, empty
		/// line, then for each chosen type a title line, one column name per line, and an empty
		/// line.
		/// </summary>
		internal string ZestawKomunikatow()
		{
			// Seeds the builder with the first group's title from ed, followed by a colon and an
			// empty line. This title appears even when the first group selects no type.
			StringBuilder mesg = new StringBuilder(ed("langConfigTabTransmisjaPodstawowa") + ":\n\n");
			// One flag per type number 1 to 8. A flag is set when any of the group's three combo
			// boxes begins with that digit. The same flags are reused for the second group further
			// down, so they are reassigned there, not just set.
			bool bType1 = false;
			bool bType2 = false;
			bool bType3 = false;
			bool bType4 = false;
			bool bType5 = false;
			bool bType6 = false;
			bool bType7 = false;
			bool bType8 = false;
			// Only the first character of each box's text counts, so texts "3 ..." and "3x" both
			// select type 3. Example: texts starting with '3', '1' and '3' set bType1 and bType3.
			// Type 3, though chosen twice, still yields a single section. The output shows type 1
			// before type 3 because the blocks below run in numeric order, not in combo-box order.
			if((cbGroupS1Type1.Text[0] == '1') || (cbGroupS1Type2.Text[0] == '1') || (cbGroupS1Type3.Text[0] == '1'))
				bType1 = true;
			if((cbGroupS1Type1.Text[0] == '2') || (cbGroupS1Type2.Text[0] == '2') || (cbGroupS1Type3.Text[0] == '2'))
				bType2 = true;
			if((cbGroupS1Type1.Text[0] == '3') || (cbGroupS1Type2.Text[0] == '3') || (cbGroupS1Type3.Text[0] == '3'))
				bType3 = true;
			if((cbGroupS1Type1.Text[0] == '4') || (cbGroupS1Type2.Text[0] == '4') || (cbGroupS1Type3.Text[0] == '4'))
				bType4 = true;
			if((cbGroupS1Type1.Text[0] == '5') || (cbGroupS1Type2.Text[0] == '5') || (cbGroupS1Type3.Text[0] == '5'))
				bType5 = true;
			if((cbGroupS1Type1.Text[0] == '6') || (cbGroupS1Type2.Text[0] == '6') || (cbGroupS1Type3.Text[0] == '6'))
				bType6 = true;
			if((cbGroupS1Type1.Text[0] == '7') || (cbGroupS1Type2.Text[0] == '7') || (cbGroupS1Type3.Text[0] == '7'))
				bType7 = true;
			if((cbGroupS1Type1.Text[0] == '8') || (cbGroupS1Type2.Text[0] == '8') || (cbGroupS1Type3.Text[0] == '8'))
				bType8 = true;
			
			// Type 1 section, 14 names. It opens with colOdczytyStatus and colOdczytyAktualnyCzas,
			// which begin every section for types 1 to 6. It also includes TKU21, TKU28, TKU35 and
			// STON2.
			if(bType1)
			{
				// Each entry is the ColumnName of the odczytyTab column picked by the given col
				// field. The text therefore shows whatever names the table's columns carry at call
				// time, not the field names. The order written here is the order printed.
				mesg.Append(ed("langKomunikat26Typ1") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTTU16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU21].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU28].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU35].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyOkresRozliczeniowy].ColumnName + "\n\n");
			}
			// Type 2 section, 14 names. Unlike type 1, it adds colOdczytyMaxATK1ATT with its Date
			// column, colOdczytyDRZAdata, colOdczytyDOPlomba and colOdczytyiRU1. It has no TKU21,
			// TKU28 or TKU35 entries.
			if(bType2)
			{
				mesg.Append(ed("langKomunikat26Typ2") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTTU16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyMaxATK1ATT].ColumnName + "\n" +
							odczytyTab.Columns[colOdczytyMaxATK1ATTDate].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDRZAdata].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyOkresRozliczeniowy].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyiRU1].ColumnName + "\n\n");
			}
			// Type 3 section, 14 names, built around the UCN, UCN1 and UCN2 columns and the STON,
			// STON1 and STON2 columns. It has no colOdczytySTKU or colOdczytyTTU16 entry.
			if(bType3)
			{
				mesg.Append(ed("langKomunikat26Typ3") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyOkresRozliczeniowy].ColumnName + "\n\n");
			}
			// Type 4 section, 15 names. It pairs the TKU21/28/35 columns with MaxATK1ATT and its
			// Date column, and adds colOdczytyLTUliczbaSumowan. It uses colOdczytyDRZUdata where
			// type 2 uses colOdczytyDRZAdata.
			if(bType4)
			{
				mesg.Append(ed("langKomunikat26Typ4") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTTU16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU21].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU28].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU35].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyMaxATK1ATT].ColumnName + "\n" +
							odczytyTab.Columns[colOdczytyMaxATK1ATTDate].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDRZUdata].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyLTUliczbaSumowan].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyiRU1].ColumnName + "\n\n");
			}
			// Type 5 section, 15 names. It lists colOdczytyTT16, not the colOdczytyTTU16 used by
			// types 1, 2 and 4, so those two columns appear in different sections. It also carries
			// the UCN/STON pair and LTUliczbaSumowan.
			if(bType5)
			{
				mesg.Append(ed("langKomunikat26Typ5") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTT16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU21].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU28].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU35].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyLTUliczbaSumowan].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyiRU1].ColumnName + "\n\n");
			}
			// Type 6 section, 15 names. It is type 3's list without colOdczytyOkresRozliczeniowy,
			// plus colOdczytySTKU and colOdczytyTT16 inserted before colOdczytyDOPlomba.
			if(bType6)
			{
				mesg.Append(ed("langKomunikat26Typ6") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTT16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n\n");
			}
			// Type 7 section, 12 names: colWskazanieMiesieczneUC13 through UC24 in ascending
			// order. It has none of the shared opening columns that types 1 to 6 start with.
			if(bType7)
			{
				mesg.Append(ed("langKomunikat26Typ7") + ":\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC13].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC14].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC15].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC16].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC17].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC18].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC19].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC20].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC21].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC22].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC23].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC24].ColumnName + "\n\n");
			}
			// Type 8 section has the same shape as type 7: 12 names,
			// colSredniaTempKomfortuMiesiecznieSTO13 through STO24 in ascending order.
			if(bType8)
			{
				mesg.Append(ed("langKomunikat26Typ8") + ":\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO13].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO14].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO15].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO16].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO17].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO18].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO19].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO20].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO21].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO22].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO23].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO24].ColumnName + "\n\n");
			}
			
			// Second group title. Its leading newline follows the empty line that ends the last
			// first-group section, or the first title's empty line when nothing was chosen. Either
			// way, the two parts are split by two empty lines.
			mesg.Append("\n" + ed("langConfigTabTransmisjaRozszerzona") + ":\n\n");
			
			// The second group is scanned the same way, over cbGroupS2Type1..3. Each flag gets an
			// explicit else branch because it still holds the first group's value. Without that
			// reset, a type chosen only in the first group would also be printed in the second.
			if((cbGroupS2Type1.Text[0] == '1') || (cbGroupS2Type2.Text[0] == '1') || (cbGroupS2Type3.Text[0] == '1'))
				bType1 = true;
			else
				bType1 = false;
			// Same rule for type 2: set if any second-group box starts with '2', cleared
			// otherwise.
			if((cbGroupS2Type1.Text[0] == '2') || (cbGroupS2Type2.Text[0] == '2') || (cbGroupS2Type3.Text[0] == '2'))
				bType2 = true;
			else
				bType2 = false;
			if((cbGroupS2Type1.Text[0] == '3') || (cbGroupS2Type2.Text[0] == '3') || (cbGroupS2Type3.Text[0] == '3'))
				bType3 = true;
			else
				bType3 = false;
			// Types 3 to 8 follow the same reset pattern. Every flag is reassigned before any
			// second-group section is written.
			if((cbGroupS2Type1.Text[0] == '4') || (cbGroupS2Type2.Text[0] == '4') || (cbGroupS2Type3.Text[0] == '4'))
				bType4 = true;
			else
				bType4 = false;
			if((cbGroupS2Type1.Text[0] == '5') || (cbGroupS2Type2.Text[0] == '5') || (cbGroupS2Type3.Text[0] == '5'))
				bType5 = true;
			else
				bType5 = false;
			if((cbGroupS2Type1.Text[0] == '6') || (cbGroupS2Type2.Text[0] == '6') || (cbGroupS2Type3.Text[0] == '6'))
				bType6 = true;
			else
				bType6 = false;
			if((cbGroupS2Type1.Text[0] == '7') || (cbGroupS2Type2.Text[0] == '7') || (cbGroupS2Type3.Text[0] == '7'))
				bType7 = true;
			else
				bType7 = false;
			if((cbGroupS2Type1.Text[0] == '8') || (cbGroupS2Type2.Text[0] == '8') || (cbGroupS2Type3.Text[0] == '8'))
				bType8 = true;
			else
				bType8 = false;
			
			// From here the eight blocks repeat the first group's column lists exactly, type by
			// type. A column added to or removed from a type must be changed in both copies, or
			// the two parts of the summary will list different columns for the same type.
			if(bType1)
			{
				mesg.Append(ed("langKomunikat26Typ1") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTTU16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU21].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU28].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU35].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyOkresRozliczeniowy].ColumnName + "\n\n");
			}
			// Type 2 for the second group, the same 14 names as the first group's type 2 block.
			if(bType2)
			{
				mesg.Append(ed("langKomunikat26Typ2") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTTU16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyMaxATK1ATT].ColumnName + "\n" +
							odczytyTab.Columns[colOdczytyMaxATK1ATTDate].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDRZAdata].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyOkresRozliczeniowy].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyiRU1].ColumnName + "\n\n");
			}
			// Type 3 for the second group, the same 14 names as above.
			if(bType3)
			{
				mesg.Append(ed("langKomunikat26Typ3") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyOkresRozliczeniowy].ColumnName + "\n\n");
			}
			// Type 4 for the second group, the same 15 names, including colOdczytyDRZUdata.
			if(bType4)
			{
				mesg.Append(ed("langKomunikat26Typ4") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTTU16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU21].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU28].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU35].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyMaxATK1ATT].ColumnName + "\n" +
							odczytyTab.Columns[colOdczytyMaxATK1ATTDate].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDRZUdata].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyLTUliczbaSumowan].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyiRU1].ColumnName + "\n\n");
			}
			// Type 5 for the second group, the same 15 names, including colOdczytyTT16.
			if(bType5)
			{
				mesg.Append(ed("langKomunikat26Typ5") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTT16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU21].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU28].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTKU35].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyLTUliczbaSumowan].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyiRU1].ColumnName + "\n\n");
			}
			// Type 6 for the second group, the same 15 names, ending with colOdczytyDOPlomba.
			if(bType6)
			{
				mesg.Append(ed("langKomunikat26Typ6") + ":\n" +
				            odczytyTab.Columns[colOdczytyStatus].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyAktualnyCzas].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieZakonczonyOkresU].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempOtoczeniaSTOU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazanieC].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTO].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyWskazaniePoprzedniOkresUCN2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON1].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySredniaTempOtoczeniaSTON2].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytySTKU].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyTT16].ColumnName + "\n" +
				            odczytyTab.Columns[colOdczytyDOPlomba].ColumnName + "\n\n");
			}
			// Type 7 for the second group, the same 12 monthly UC13 to UC24 names.
			if(bType7)
			{
				mesg.Append(ed("langKomunikat26Typ7") + ":\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC13].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC14].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC15].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC16].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC17].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC18].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC19].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC20].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC21].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC22].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC23].ColumnName + "\n" +
				            odczytyTab.Columns[colWskazanieMiesieczneUC24].ColumnName + "\n\n");
			}
			// Type 8 for the second group, the same 12 STO13 to STO24 names.
			if(bType8)
			{
				mesg.Append(ed("langKomunikat26Typ8") + ":\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO13].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO14].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO15].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO16].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO17].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO18].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO19].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO20].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO21].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO22].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO23].ColumnName + "\n" +
				            odczytyTab.Columns[colSredniaTempKomfortuMiesiecznieSTO24].ColumnName + "\n\n");
			}
			// The string ends with the last chosen section's trailing empty line. When the second
			// group chose no type from 1 to 8, it ends with the second title's empty line instead.
			return mesg.ToString();
		}
    }
}
