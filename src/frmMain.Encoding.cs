/*
 * Re-derives the readings held in the odczytyTab rows so they match the key in comm.DecodeKey
 * instead of the key recorded in each row's packet. For every row, a hex packet is unmasked with
 * the row's radio number. This yields per-group key counters, a group flag byte, the recorded key
 * and several 16-bit header fields. Each flagged group of cells goes through a small helper that
 * parses a cell to a 16-bit value, runs comm.encodeData with the recorded key and then
 * comm.decodeData with comm.DecodeKey, and formats the result back. The packet is then rebuilt
 * with comm.DecodeKey as its recorded key, re-masked and stored in the row.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

namespace PCComm
{
    public partial class frmMain
    {
        /// <summary>
        /// Works row by row and in place: cells are overwritten with recoded text, and the packet
        /// column is overwritten with the rebuilt packet. The checkbox chPauzaPrzypisan is forced
        /// on for the whole loop and returned to its earlier state at the end.
        /// </summary>
        private void przekodujOdczytyAktualnymKluczem()
        {
            // Keeps the user's setting so it can be restored after the loop, since the checkbox is
            // forced to checked meanwhile.
            bool pauza;
            if (chPauzaPrzypisan.Checked) pauza = true;
            else pauza = false;
            chPauzaPrzypisan.Checked = true;
            // The four nibbles are key counters passed to encodeData and decodeData, one per
            // group: il for flag 1, iLi for flag 2, ilX for flag 4 and iLiX for flag 8.
            byte il = 0;
            byte iLi = 0;
            byte ilX = 0;
            byte iLiX = 0;
            byte iLiC = 0;
            ushort badKey;
            Boolean czyBajtTypuDir;
            // This 15-byte array is replaced by comm.HexToByte's result for every processed row,
            // and the reads below go up to index 16.
            byte[] aDoKod = new byte[15];
            ushort aktualnaData;
            ushort dataMaxATK1ATT;
            ushort aktualnyCzasMin0;
            ushort DO, wskazanie;
            ushort OD;
            // Rows are handled independently: every header variable below is reloaded from the
            // row's own packet before it is used.
            for (int j = 0; j < odczytyTab.Rows.Count; j++)
            {
                uint numerPodzielnika;
                // The radio number masks the first five packet bytes and picks the byte swaps. A
                // cell that does not parse as an unsigned number throws here, outside any try, and
                // leaves the method before the checkbox state is restored.
                numerPodzielnika = Convert.ToUInt32(odczytyTab.Rows[j][colOdczytyRadioNR].ToString());
                // Rows whose packet string is shorter than 34 characters are skipped and keep
                // their cells unchanged.
                if (odczytyTab.Rows[j][colKodPakietu].ToString().Length >= 34)
                {
                    aDoKod = comm.HexToByte(odczytyTab.Rows[j][colKodPakietu].ToString());
                    // Unmasking: bytes 0 and 4 are XORed with the low byte of the radio number,
                    // bytes 1 and 3 with its second byte, and byte 2 with its third. Example:
                    // radio number 0x123456 XORs bytes 0 to 4 with 0x56, 0x34, 0x12, 0x34, 0x56.
                    // The top byte of the number plays no part.
                    aDoKod[0] = (byte)(aDoKod[0] ^ (numerPodzielnika & 255));
                    aDoKod[1] = (byte)(aDoKod[1] ^ ((numerPodzielnika >> 8) & 255));
                    aDoKod[2] = (byte)(aDoKod[2] ^ ((numerPodzielnika >> 16) & 255));
                    aDoKod[3] = (byte)(aDoKod[3] ^ ((numerPodzielnika >> 8) & 255));
                    aDoKod[4] = (byte)(aDoKod[4] ^ (numerPodzielnika & 255));
                    // Bit 1 of the radio number swaps bytes 2 and 3, and bit 0 swaps bytes 1 and
                    // 4. For 0x123456 (low byte 0x56, binary 01010110) only the 2/3 swap happens.
                    // The rebuild at the end swaps before XORing, the reverse of the order here.
                    if ((numerPodzielnika & 2) == 2)
                    {
                        byte tByte;
                        tByte = aDoKod[2];
                        aDoKod[2] = aDoKod[3];
                        aDoKod[3] = tByte;
                    }
                    if ((numerPodzielnika & 1) == 1)
                    {
                        byte tByte;
                        tByte = aDoKod[1];
                        aDoKod[1] = aDoKod[4];
                        aDoKod[4] = tByte;
                    }
                    // Byte 0 holds two 4-bit counters: 0x3A gives il = 10 from the low nibble and
                    // iLi = 3 from the high nibble. Byte 1 is split the same way into ilX and
                    // iLiX.
                    il = (byte)(aDoKod[0] & 15);
                    iLi = (byte)((aDoKod[0] >> 4) & 15);
                    ilX = (byte)(aDoKod[1] & 15);
                    iLiX = (byte)((aDoKod[1] >> 4) & 15);
                    czyBajtTypuDir = false;
                    iLiC = aDoKod[2];
                    // Bit 16 of the flag byte decides which group recodes the TTU16 cell. When it
                    // is set, the flag-2 group does it with iLi; when it is clear, the flag-1
                    // group does it with il.
                    czyBajtTypuDir = ((iLiC & 16) == 16);
                    // The recorded key is stored little-endian in bytes 3 and 4, so bytes 0x34,
                    // 0x12 give 0x1234. Every helper passes it to encodeData before decoding with
                    // comm.DecodeKey.
                    badKey = (ushort)((UInt16)aDoKod[3] + (UInt16)aDoKod[4] * 256);
                    // The remaining header fields are 16-bit little-endian pairs: OD in 5-6,
                    // dataMaxATK1ATT in 7-8, DO in 9-10, aktualnyCzasMin0 in 11-12, aktualnaData
                    // in 13-14 and wskazanie in 15-16. Each is recoded only inside its group below
                    // and written back to the same bytes at the end.
                    OD = (ushort)((UInt16)aDoKod[5] + (UInt16)aDoKod[6] * 256);
                    aktualnaData = (ushort)((UInt16)aDoKod[13] + (UInt16)aDoKod[14] * 256);
                    dataMaxATK1ATT = (ushort)((UInt16)aDoKod[7] + (UInt16)aDoKod[8] * 256);
                    aktualnyCzasMin0 = (ushort)((UInt16)aDoKod[11] + (UInt16)aDoKod[12] * 256);
                    DO = (ushort)((UInt16)aDoKod[9] + (UInt16)aDoKod[10] * 256);
                    wskazanie = (ushort)((UInt16)aDoKod[15] + (UInt16)aDoKod[16] * 256);
                    // Flag 8 covers the twelve monthly temperature cells STO13 to STO24, recoded
                    // with counter iLiX, and empty cells are skipped. The try wraps the whole
                    // group, so a cell that fails to parse stops the rest of this group for this
                    // row. Cells already rewritten stay rewritten, and the other groups still run.
                    if ((iLiC & 8) == 8)
                    {
                        try
                        {
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO13].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO13] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO13].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO14].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO14] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO14].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO15].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO15] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO15].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO16].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO16] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO16].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO17].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO17] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO17].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO18].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO18] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO18].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO19].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO19] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO19].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO20].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO20] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO20].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO21].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO21] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO21].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO22].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO22] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO22].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO23].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO23] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO23].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO24].ToString().Length > 0)
                                odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO24] = przekodujTemperature(odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO24].ToString(), iLiX, badKey, comm.DecodeKey, numerPodzielnika);
                        }
                        catch { }
                    }
                    // Flag 4 covers the twelve monthly indication cells UC13 to UC24, recoded with
                    // counter ilX, with the same empty-cell skip and per-group try as the flag-8
                    // group.
                    if ((iLiC & 4) == 4)
                    {
                        try
                        {
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC13].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC13] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC13].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC14].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC14] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC14].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC15].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC15] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC15].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC16].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC16] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC16].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC17].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC17] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC17].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC18].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC18] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC18].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC19].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC19] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC19].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC20].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC20] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC20].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC21].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC21] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC21].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC22].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC22] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC22].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC23].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC23] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC23].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colWskazanieMiesieczneUC24].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieMiesieczneUC24] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieMiesieczneUC24].ToString(), ilX, badKey, comm.DecodeKey, numerPodzielnika);
                        }
                        catch { }
                    }
                    // Flag 2 covers the cells recoded with counter iLi, including the header
                    // fields OD, wskazanie and dataMaxATK1ATT.
                    if ((iLiC & 2) == 2)
                    {
                        try
                        {
                            if (odczytyTab.Rows[j][colWskazanieZakonczonyOkresU].ToString().Length > 0)
                                odczytyTab.Rows[j][colWskazanieZakonczonyOkresU] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colWskazanieZakonczonyOkresU].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            // The date cell only triggers the step: the value recoded is the OD
                            // header field from the packet, not the cell text. The recoded OD
                            // replaces the header variable, so it is also what goes back into
                            // bytes 5-6.
                            if (odczytyTab.Rows[j][colOdczytyDRZUdata].ToString().Length > 0)
                            {

                                byte[] aCzesc = new byte[2];
                                aCzesc[0] = (byte)(OD & 255);
                                aCzesc[1] = (byte)(OD >> 8);
                                Byte[] tBytea = aCzesc;
                                // Undoes the recorded key, then applies comm.DecodeKey, using the
                                // same counter for both calls.
                                tBytea = comm.encodeData(tBytea, iLi, badKey, numerPodzielnika);
                                tBytea = comm.decodeData(tBytea, iLi, comm.DecodeKey, numerPodzielnika);
                                OD = (ushort)((UInt16)tBytea[0] + (UInt16)(tBytea[1]) * 256);
                                odczytyTab.Rows[j][colOdczytyDRZUdata] = comm.PodajDate(OD);
                            }
                            if (odczytyTab.Rows[j][colOdczytySTKU].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytySTKU] = przekodujTemperature(odczytyTab.Rows[j][colOdczytySTKU].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            // Like the OD date, STOU is recoded from the header field wskazanie
                            // rather than parsed from the cell. The recoded raw value is kept for
                            // bytes 15-16 even when the cell text is replaced below.
                            if (odczytyTab.Rows[j][colSredniaTempOtoczeniaSTOU].ToString().Length > 0)
                            {
                                wskazanie = przekodujTemperatureSTOU(wskazanie, iLi, badKey, comm.DecodeKey, numerPodzielnika);
                                odczytyTab.Rows[j][colSredniaTempOtoczeniaSTOU] = comm.wartoscTemperatury(wskazanie);
                                // When comm.ZamianaBlednychDanychDo23 is set, the cell text is
                                // replaced. It becomes STOU_WG_HISTORII_RADIO(j) when the row's
                                // STO13 cell has text, and otherwise comm.PodmianaDanych of the
                                // recoded temperature read as a double.
                                if (comm.ZamianaBlednychDanychDo23)
                                {
                                    if (odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO13] != null && odczytyTab.Rows[j][colSredniaTempKomfortuMiesiecznieSTO13].ToString().Length > 0)
                                    {
                                        odczytyTab.Rows[j][colSredniaTempOtoczeniaSTOU] = STOU_WG_HISTORII_RADIO(j).ToString();
                                    }
                                    else odczytyTab.Rows[j][colSredniaTempOtoczeniaSTOU] = comm.PodmianaDanych(Convert.ToDouble(comm.wartoscTemperatury(wskazanie)));
                                }
                            }

                            // Counts are stored halved; see przekodujLiczbyPodwojne.
                            if (odczytyTab.Rows[j][colOdczytyLTUliczbaSumowan].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyLTUliczbaSumowan] = przekodujLiczbyPodwojne(odczytyTab.Rows[j][colOdczytyLTUliczbaSumowan].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            // TTU16 is recoded here only when the dir bit is set; otherwise the
                            // flag-1 group handles it, so this cell is never recoded twice in one
                            // pass.
                            if (odczytyTab.Rows[j][colOdczytyTTU16].ToString().Length > 0)
                            {
                                if (czyBajtTypuDir)
                                    odczytyTab.Rows[j][colOdczytyTTU16] = przekodujLiczbyUshort(odczytyTab.Rows[j][colOdczytyTTU16].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            }
                            if (odczytyTab.Rows[j][colOdczytyTKU21].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyTKU21] = przekodujLiczbyPodwojne(odczytyTab.Rows[j][colOdczytyTKU21].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytyTKU28].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyTKU28] = przekodujLiczbyPodwojne(odczytyTab.Rows[j][colOdczytyTKU28].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytyTKU35].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyTKU35] = przekodujLiczbyPodwojne(odczytyTab.Rows[j][colOdczytyTKU35].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytyMaxATK1ATT].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyMaxATK1ATT] = przekodujTemperature(odczytyTab.Rows[j][colOdczytyMaxATK1ATT].ToString(), iLi, badKey, comm.DecodeKey, numerPodzielnika);
                            // Follows the same pattern as the OD date: it recodes header field
                            // dataMaxATK1ATT (bytes 7-8) and shows the result as a date.
                            if (odczytyTab.Rows[j][colOdczytyMaxATK1ATTDate].ToString().Length > 0)
                            {
                                byte[] aCzesc = new byte[2];
                                aCzesc[0] = (byte)(dataMaxATK1ATT & 255);
                                aCzesc[1] = (byte)(dataMaxATK1ATT >> 8);
                                Byte[] tBytea = aCzesc;
                                tBytea = comm.encodeData(tBytea, iLi, badKey, numerPodzielnika);
                                tBytea = comm.decodeData(tBytea, iLi, comm.DecodeKey, numerPodzielnika);
                                dataMaxATK1ATT = (ushort)((UInt16)tBytea[0] + (UInt16)(tBytea[1]) * 256);
                                odczytyTab.Rows[j][colOdczytyMaxATK1ATTDate] = comm.PodajDate(dataMaxATK1ATT);
                            }
                        }
                        catch { }
                    }
                    // Flag 1 covers the cells recoded with counter il, including the header fields
                    // aktualnaData, aktualnyCzasMin0 and DO.
                    if ((iLiC & 1) == 1)
                    {
                        try
                        {
                            if (odczytyTab.Rows[j][colOdczytyAktualnyCzas].ToString().Length > 0)
                            {
                                // Date and time go through one 4-byte encode/decode pair, with the
                                // date in bytes 0-1 and the minute field in bytes 2-3. The time is
                                // shown as PodajCzas of twice the stored value, so a stored 300 is
                                // passed as 600.
                                byte[] aCzesc = new byte[4];
                                aCzesc[0] = (byte)(aktualnaData & 255);
                                aCzesc[1] = (byte)(aktualnaData >> 8);
                                aCzesc[2] = (byte)(aktualnyCzasMin0 & 255);
                                aCzesc[3] = (byte)(aktualnyCzasMin0 >> 8);
                                Byte[] tBytea;
                                tBytea = aCzesc;
                                tBytea = comm.encodeData(tBytea, il, badKey, numerPodzielnika);
                                tBytea = comm.decodeData(tBytea, il, comm.DecodeKey, numerPodzielnika);
                                aktualnaData = (ushort)((UInt16)tBytea[0] + (UInt16)tBytea[1] * 256);
                                aktualnyCzasMin0 = (ushort)((UInt16)tBytea[2] + (UInt16)tBytea[3] * 256);
                                odczytyTab.Rows[j][colOdczytyAktualnyCzas] = comm.PodajDate(aktualnaData) + " " + comm.PodajCzas(2 * (int)aktualnyCzasMin0);

                            }
                            // Recodes header field DO (bytes 9-10) and shows it as a date; the
                            // cell text itself is not read.
                            if (odczytyTab.Rows[j][colOdczytyDOPlomba].ToString().Length > 0)
                            {
                                byte[] aCzesc = new byte[2];
                                aCzesc[0] = (byte)(DO & 255);
                                aCzesc[1] = (byte)(DO >> 8);
                                Byte[] tBytea;
                                tBytea = aCzesc;
                                tBytea = comm.encodeData(tBytea, il, badKey, numerPodzielnika);
                                tBytea = comm.decodeData(tBytea, il, comm.DecodeKey, numerPodzielnika);
                                DO = (ushort)((UInt16)tBytea[0] + (UInt16)tBytea[1] * 256);
                                odczytyTab.Rows[j][colOdczytyDOPlomba] = comm.PodajDate((ushort)((UInt16)tBytea[0] + (UInt16)tBytea[1] * 256));
                            }
                            // This is the counterpart of the TTU16 branch in the flag-2 group and
                            // runs only when the dir bit is clear.
                            if (odczytyTab.Rows[j][colOdczytyTTU16].ToString().Length > 0)
                            {
                                if (!czyBajtTypuDir)
                                    odczytyTab.Rows[j][colOdczytyTTU16] = przekodujLiczbyUshort(odczytyTab.Rows[j][colOdczytyTTU16].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            }
                            if (odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN1].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN1] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN1].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN2].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN2] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colOdczytyWskazaniePoprzedniOkresUCN2].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTO].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTO] = przekodujTemperature(odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTO].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON] = przekodujTemperature(odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON1].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON1] = przekodujTemperature(odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON1].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON2].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON2] = przekodujTemperature(odczytyTab.Rows[j][colOdczytySredniaTempOtoczeniaSTON2].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytyWskazanieC].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyWskazanieC] = przekodujWskazanieMiesieczne(odczytyTab.Rows[j][colOdczytyWskazanieC].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            // The status text is turned into a 16-bit mask, recoded and turned
                            // back into text; see przekodujStatus.
                            if (odczytyTab.Rows[j][colOdczytyStatus].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyStatus] = przekodujStatus(odczytyTab.Rows[j][colOdczytyStatus].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                            if (odczytyTab.Rows[j][colOdczytyOkresRozliczeniowy].ToString().Length > 0)
                                odczytyTab.Rows[j][colOdczytyOkresRozliczeniowy] = przekodujOkresRozliczeniowy(odczytyTab.Rows[j][colOdczytyOkresRozliczeniowy].ToString(), il, badKey, comm.DecodeKey, numerPodzielnika);
                        }
                        catch { }
                    }
                    // Rebuilds the packet with the nibbles and flag byte unchanged and the
                    // recorded key replaced by comm.DecodeKey, so a later run treats
                    // comm.DecodeKey as the key to undo. Header fields of groups whose flag is
                    // clear go back exactly as they were read.
                    aDoKod[0] = (byte)(il + (iLi << 4));
                    aDoKod[1] = (byte)(ilX + (iLiX << 4));
                    aDoKod[2] = iLiC;
                    aDoKod[3] = (byte)(comm.DecodeKey & 255);
                    aDoKod[4] = (byte)((comm.DecodeKey >> 8) & 255);
                    aDoKod[5] = (byte)(OD & 255);
                    aDoKod[6] = (byte)(OD >> 8);
                    aDoKod[7] = (byte)(dataMaxATK1ATT & 255);
                    aDoKod[8] = (byte)(dataMaxATK1ATT >> 8);
                    aDoKod[9] = (byte)(DO & 255);
                    aDoKod[10] = (byte)(DO >> 8);
                    aDoKod[11] = (byte)(aktualnyCzasMin0 & 255);
                    aDoKod[12] = (byte)(aktualnyCzasMin0 >> 8);
                    aDoKod[13] = (byte)(aktualnaData & 255);
                    aDoKod[14] = (byte)(aktualnaData >> 8);
                    aDoKod[15] = (byte)(wskazanie & 255);
                    aDoKod[16] = (byte)(wskazanie >> 8);
                    // Masking reverses the unmasking: the swaps come first (they touch separate
                    // pairs, so their order between them does not matter), then the XOR. Unmasking
                    // this packet with the same radio number therefore gives back the bytes just
                    // set.
                    if ((numerPodzielnika & 1) == 1)
                    {
                        byte tByte;
                        tByte = aDoKod[1];
                        aDoKod[1] = aDoKod[4];
                        aDoKod[4] = tByte;
                    }
                    if ((numerPodzielnika & 2) == 2)
                    {
                        byte tByte;
                        tByte = aDoKod[2];
                        aDoKod[2] = aDoKod[3];
                        aDoKod[3] = tByte;
                    }

                    aDoKod[0] = (byte)(aDoKod[0] ^ (numerPodzielnika & 255));
                    aDoKod[1] = (byte)(aDoKod[1] ^ ((numerPodzielnika >> 8) & 255));
                    aDoKod[2] = (byte)(aDoKod[2] ^ ((numerPodzielnika >> 16) & 255));
                    aDoKod[3] = (byte)(aDoKod[3] ^ ((numerPodzielnika >> 8) & 255));
                    aDoKod[4] = (byte)(aDoKod[4] ^ (numerPodzielnika & 255));
                    // Writes the re-masked packet back into the packet column, where the next call
                    // to this method reads it from.
                    odczytyTab.Rows[j][colKodPakietu] = comm.ByteToHexWithoutSpace(aDoKod);

                }
            }
            // Restores the checkbox state saved before the loop.
            chPauzaPrzypisan.Checked = pauza;
        }
        /// <summary>
        /// Recodes a count that is stored halved. The text is parsed as an unsigned integer and
        /// halved with truncation, so "1001" is handled as 500 and comes back even. The half is cut
        /// to 16 bits, so inputs above 131071 wrap. The recoded value is doubled again, giving a
        /// result from 0 to 131070. Text that is not a non-negative integer throws into the
        /// caller's group try.
        /// </summary>
        private string przekodujLiczbyPodwojne(string liczba_, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
        {
            ushort liczba = (ushort)(Convert.ToUInt32(liczba_) / 2);
            Byte[] tBytea2 = new byte[] { (byte)(liczba & 255), (byte)(liczba >> 8) };
            tBytea2 = comm.encodeData(tBytea2, keyCnt, badKey, numerPodzielnika);
            tBytea2 = comm.decodeData(tBytea2, keyCnt, comm.DecodeKey, numerPodzielnika);
            return ((Convert.ToUInt16(tBytea2[0]) + Convert.ToUInt16(tBytea2[1]) * 256) * 2).ToString();
        }
        /// <summary>
        /// Works like przekodujLiczbyPodwojne without the halving: the parsed value is cut to its
        /// low 16 bits, so 70000 is recoded as 4464.
        /// </summary>
        private string przekodujLiczbyUshort(string liczba_, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
        {
            ushort liczba = (ushort)(Convert.ToUInt32(liczba_));
            Byte[] tBytea2 = new byte[] { (byte)(liczba & 255), (byte)(liczba >> 8) };
            tBytea2 = comm.encodeData(tBytea2, keyCnt, badKey, numerPodzielnika);
            tBytea2 = comm.decodeData(tBytea2, keyCnt, comm.DecodeKey, numerPodzielnika);
            return (Convert.ToUInt16(tBytea2[0]) + Convert.ToUInt16(tBytea2[1]) * 256).ToString();
        }
        /// <summary>
        /// comm.Temperatura turns the cell text into the raw 16-bit reading. That reading is
        /// recoded and formatted back with comm.wartoscTemperatury, so the text format depends on
        /// those two methods.
        /// </summary>
        private string przekodujTemperature(string temperatura_string, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
        {
            ushort temperatura = comm.Temperatura(temperatura_string);
            Byte[] tBytea2 = new byte[] { (byte)(temperatura & 255), (byte)(temperatura >> 8) };
            tBytea2 = comm.encodeData(tBytea2, keyCnt, badKey, numerPodzielnika);
            tBytea2 = comm.decodeData(tBytea2, keyCnt, comm.DecodeKey, numerPodzielnika);
            return (comm.wartoscTemperatury((ushort)((Convert.ToUInt16(tBytea2[0]) + Convert.ToUInt16(tBytea2[1]) * 256))));
        }
        /// <summary>
        /// Raw counterpart of przekodujTemperature, used for a value taken from the packet header.
        /// It does no parsing or formatting, so the result can be stored straight back into the
        /// header.
        /// </summary>
        private ushort przekodujTemperatureSTOU(ushort STOU, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
        {
            ushort temperatura = STOU;
            Byte[] tBytea2 = new byte[] { (byte)(temperatura & 255), (byte)(temperatura >> 8) };
            tBytea2 = comm.encodeData(tBytea2, keyCnt, badKey, numerPodzielnika);
            tBytea2 = comm.decodeData(tBytea2, keyCnt, comm.DecodeKey, numerPodzielnika);
            return (ushort)(Convert.ToUInt16(tBytea2[0]) + Convert.ToUInt16(tBytea2[1]) * 256);
        }
        /// <summary>
        /// Indications keep one decimal. The text is parsed as a double in the current culture,
        /// multiplied by ten and truncated to 16 bits, so "12.37" becomes 123. A recoded value of
        /// 456 is returned as "45.6", which keeps results between 0 and 6553.5.
        /// </summary>
        private string przekodujWskazanieMiesieczne(string wskazanie_string, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
        {
            ushort wskazanie = (ushort)(Convert.ToDouble(wskazanie_string) * 10);
            Byte[] tBytea2 = new byte[] { (byte)(wskazanie & 255), (byte)(wskazanie >> 8) };
            tBytea2 = comm.encodeData(tBytea2, keyCnt, badKey, numerPodzielnika);
            tBytea2 = comm.decodeData(tBytea2, keyCnt, comm.DecodeKey, numerPodzielnika);
            return ((Convert.ToUInt16(tBytea2[0]) + Convert.ToUInt16(tBytea2[1]) * 256) / (double)10).ToString();
        }
        /// <summary>
        /// Builds a status mask from text, where each code found anywhere in the string sets one
        /// bit. The values are A0 = 1, A1 = 2, A2 = 4, B3 to B6 = 8 to 64, C7 = 128, D8 = 256, E9 =
        /// 512, E10 = 1024, F11 = 2048 and G12 to G15 = 4096 to 32768. Example: "A1,B3" gives 2 + 8
        /// = 10, and "OK" or empty text gives 0.
        /// </summary>
        private ushort Status(string status)
        {
            ushort s = 0;
            if (status.IndexOf("A0") > -1) s++;
            if (status.IndexOf("A1") > -1) s += 2;
            if (status.IndexOf("A2") > -1) s += 4;
            if (status.IndexOf("B3") > -1) s += 8;
            if (status.IndexOf("B4") > -1) s += 16;
            if (status.IndexOf("B5") > -1) s += 32;
            if (status.IndexOf("B6") > -1) s += 64;
            if (status.IndexOf("C7") > -1) s += 128;
            if (status.IndexOf("D8") > -1) s += 256;
            if (status.IndexOf("E9") > -1) s += 512;
            if (status.IndexOf("E10") > -1) s += 1024;
            if (status.IndexOf("F11") > -1) s += 2048;
            if (status.IndexOf("G12") > -1) s += 4096;
            if (status.IndexOf("G13") > -1) s += 8192;
            if (status.IndexOf("G14") > -1) s += 16384;
            if (status.IndexOf("G15") > -1) s += 32768;
            return s;
        }
        /// <summary>
        /// Works in the reverse direction: each set bit adds a comma and a label, from bit 15 down
        /// to bit 0. G15, G14 and A2 are written as plain codes, while the rest come from ed with a
        /// language key. Example: mask 10 sets bits 3 and 1 and yields the B3 label, a comma, then
        /// the A1 label.
        /// </summary>
        private string Status(ushort slowoStatusowe)
        {
            System.Text.StringBuilder status = new System.Text.StringBuilder("");
            // Each line isolates one bit as 0 or 1: (8 & 10) / 8 = 1, while (4 & 10) / 4 = 0.
            byte status__G15 = (byte)((32768 & slowoStatusowe) / 32768);
            byte status__G14 = (byte)((16384 & slowoStatusowe) / 16384);
            byte status__G13 = (byte)((8192 & slowoStatusowe) / 8192);
            byte status__G12 = (byte)((4096 & slowoStatusowe) / 4096);
            byte status__F11 = (byte)((2048 & slowoStatusowe) / 2048);
            byte status__E10 = (byte)((1024 & slowoStatusowe) / 1024);
            byte status__E9 = (byte)((512 & slowoStatusowe) / 512);
            byte status__D8 = (byte)((256 & slowoStatusowe) / 256);
            byte status__C7 = (byte)((128 & slowoStatusowe) / 128);
            byte status__B6 = (byte)((64 & slowoStatusowe) / 64);
            byte status__B5 = (byte)((32 & slowoStatusowe) / 32);
            byte status__B4 = (byte)((16 & slowoStatusowe) / 16);
            byte status__B3 = (byte)((8 & slowoStatusowe) / 8);
            byte status__A2 = (byte)((4 & slowoStatusowe) / 4);
            byte status__A1 = (byte)((2 & slowoStatusowe) / 2);
            byte status__A0 = (byte)((1 & slowoStatusowe) / 1);
            if (status__G15 == 1) status.Append(",G15");
            if (status__G14 == 1) status.Append(",G14");
            if (status__G13 == 1) status.Append("," + ed("langStatusFW22_G13"));
            if (status__G12 == 1) status.Append("," + ed("langStatusFW22_G12"));
            if (status__F11 == 1) status.Append("," + ed("langStatusFW22_F11"));
            if (status__E10 == 1) status.Append("," + ed("langStatusFW22_E10"));
            if (status__E9 == 1) status.Append("," + ed("langStatusFW22_E9"));
            if (status__D8 == 1) status.Append("," + ed("langStatusD8"));
            if (status__C7 == 1) status.Append("," + ed("langStatusC7"));
            if (status__B6 == 1) status.Append("," + ed("langStatusB6"));
            if (status__B5 == 1) status.Append("," + ed("langStatusB5"));
            if (status__B4 == 1) status.Append("," + ed("langStatusB4"));
            if (status__B3 == 1) status.Append("," + ed("langStatusB3"));
            if (status__A2 == 1) status.Append(",A2");
            if (status__A1 == 1) status.Append("," + ed("langStatusA1"));
            if (status__A0 == 1) status.Append("," + ed("langStatusA0"));
            // Drops only the comma in front of the first label; a mask of 0 adds no labels and
            // gives "OK".
            if (status.Length > 0) status.Remove(0, 1);
            else status = new System.Text.StringBuilder("OK");
            return status.ToString();
        }
        /// <summary>
        /// Converts text to a mask with Status(string), recodes the two mask bytes, and converts
        /// the mask back to text with Status(ushort). Labels produced by ed are mapped back only
        /// through the code substrings that Status(string) searches for.
        /// </summary>
        private string przekodujStatus(string status, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
        {
            ushort slowoStatusowe = Status(status);
            Byte[] tBytea2 = new byte[] { (byte)(slowoStatusowe & 255), (byte)(slowoStatusowe >> 8) };
            tBytea2 = comm.encodeData(tBytea2, keyCnt, badKey, numerPodzielnika);
            tBytea2 = comm.decodeData(tBytea2, keyCnt, comm.DecodeKey, numerPodzielnika);
            return Status((ushort)(Convert.ToUInt16(tBytea2[0]) + Convert.ToUInt16(tBytea2[1]) * 256));
        }
        /// <summary>
        /// Applies the same recode to a date cell: comm.podajUIntDaty gives the 16-bit date, and
        /// comm.PodajDate formats the recoded value.
        /// </summary>
        private string przekodujDate(string data_, byte keyCnt, ushort badKey, ushort DecodeKey, uint numerPodzielnika)
        {
            ushort data = comm.podajUIntDaty(data_);
            Byte[] tBytea2 = new byte[] { (byte)(data & 255), (byte)(data >> 8) };
            tBytea2 = comm.encodeData(tBytea2, keyCnt, badKey, numerPodzielnika);
            tBytea2 = comm.decodeData(tBytea2, keyCnt, comm.DecodeKey, numerPodzielnika);
            return comm.PodajDate((ushort)(Convert.ToUInt16(tBytea2[0]) + Convert.ToUInt16(tBytea2[1]) * 256));
        }

    }
}
