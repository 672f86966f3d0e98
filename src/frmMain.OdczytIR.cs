/*
 * Exports the gvOdczytIR grid to a delimited text file and copies values from its rows into
 * matching rows of gvOdczyty. It also runs a single IR read through two one-shot timers and
 * encodes the programming controls as one configuration string. Rows of the two grids are paired
 * by equal trimmed radio numbers. Each value is found in gvOdczytIR by header text, not by
 * position. A read starts in btOdczytIROdczyty_Click, which stores the row count in
 * rekordyIRPrzedOdczytem; timerPojedynczyOdczytIR later compares against it and assigns the newest
 * row, then timerPrzyciskOdczytIR restores the button.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Collections;

namespace PCComm
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Writes a header line and then every row of gvOdczytIR as one line of text, skipping
        /// column 0; nothing is written when the grid has no columns. The whole text is built in
        /// memory and written in one call. Any existing file is overwritten because the
        /// StreamWriter is opened with append set to false.
        /// </summary>
        public void ZapiszOdczytIR(String sciezkaPliku)
        {
            if (gvOdczytIR.ColumnCount > 0)
            {
                // The default is UTF-16 (Unicode). rbWin switches to code page 1250 and rbDOS to
                // 852, so the same grid can produce differently encoded files.
                Encoding kodowanie = Encoding.GetEncoding(Encoding.Unicode.CodePage);
                
                if (rbWin.Checked) kodowanie = Encoding.GetEncoding(1250);
                else if (rbDOS.Checked) kodowanie = Encoding.GetEncoding(852);

                // The separator is used as typed and may be several characters long; each trailing
                // separator is removed by its length, so a multi-character separator is trimmed
                // whole.
                string separator = this.tbSeparator.Text;
                // EKSPORT NAGLOWKA
                StringBuilder sb = new StringBuilder("");
                // Starts at 1 so column 0 never appears in the header; the value loop below skips
                // the same column so fields stay aligned. Every header is wrapped in double quotes
                // whatever its content.
                for (int x = 1; x < gvOdczytIR.Columns.Count; x++)
                {
                        sb.Append('"' + gvOdczytIR.Columns[x].HeaderText + '"' +
                            separator);
                }
                // Drops the separator added after the last header, e.g. headers A and B with ';'
                // give "A";"B"; which is trimmed to "A";"B".
                sb.Remove(sb.Length - separator.Length, separator.Length);
                sb.Append(Environment.NewLine);
                //EKSPORT WARTOSCI

                for (int y = 0; y < gvOdczytIR.Rows.Count; y++)
                {
                    for (int x = 1; x < gvOdczytIR.Columns.Count; x++)
                    {
                            // A value is quoted only when it contains the separator, and this is
                            // checked only for a non-empty separator; a null cell becomes an empty
                            // field. E.g. with ';' the values 12 and null give 12;; which the trim
                            // below turns into 12;, and a value a;b is written as "a;b".
                            if (gvOdczytIR[x, y].Value != null && separator.Length > 0 && gvOdczytIR[x, y].Value.ToString().Contains(separator)) sb.Append('"' + gvOdczytIR[x, y].Value.ToString() + '"' + separator);
                            else if (gvOdczytIR[x, y].Value != null) sb.Append(gvOdczytIR[x, y].Value.ToString() + separator);
                            else sb.Append(separator);
                    }
                    // Removes the separator after the row's last field, so every line has the same
                    // field count as the header.
                    sb.Remove(sb.Length - separator.Length, separator.Length);
                    sb.Append(Environment.NewLine);
                }

                System.IO.StreamWriter plikWyjsciowy = new System.IO.StreamWriter(sciezkaPliku, false, kodowanie);
                plikWyjsciowy.Write(sb);
                plikWyjsciowy.Close();
            }
        }

        /// <summary>
        /// Asks for a .csv path. On OK the path is stored in PlikAutoZapisu,
        /// labZapiszTabeleZebyAutozapisBylMozliwy is hidden and the grid is exported to that file.
        /// Cancelling leaves PlikAutoZapisu and the label unchanged.
        /// </summary>
        private void btZapiszGvOdczytyIR_Click(object sender, EventArgs e)
        {
            SaveFileDialog save = new SaveFileDialog();
            save.DefaultExt = "csv";
            save.Filter = " GE7Tool csv|*.csv";
            save.AddExtension = true;
            save.RestoreDirectory = true;
            save.Title = ed("langGdzieZapisacOdczyty");
            save.InitialDirectory = @"C:/";

            if (save.ShowDialog() == DialogResult.OK)
            {
                PlikAutoZapisu = save.FileName;
                this.labZapiszTabeleZebyAutozapisBylMozliwy.Visible = false;
                ZapiszOdczytIR(PlikAutoZapisu);
            }
            else
            {

            }
            // The dialog was created here, so it is disposed after either outcome.
            save.Dispose();
            save = null;
        }

        /// <summary>
        /// Enables both delete commands only while the grid has at least one row, so they cannot
        /// act on an empty grid once the menu is open.
        /// </summary>
        private void menuOdczytIR_Opened(object sender, EventArgs e)
        {
            if (gvOdczytIR.RowCount < 1)
            {
                menuUsunOdczyt.Enabled = false;
                menuUsunWszystkieOdczyty.Enabled = false;
            }
            else
            {
                menuUsunOdczyt.Enabled = true;
                menuUsunWszystkieOdczyty.Enabled = true;
            }
        }
        
        private void menuUsunWszystkieOdczyty_Click(object sender, EventArgs e)
        {
            gvOdczytIR.Rows.Clear();
        }

        /// <summary>
        /// Removes only the row holding the current cell, not every selected row.
        /// </summary>
        private void menuUsunOdczyt_Click(object sender, EventArgs e)
        {
            gvOdczytIR.Rows.RemoveAt(gvOdczytIR.CurrentCell.RowIndex);
        }

        /// <summary>
        /// Runs the bulk assignment only when both grids have rows; if either is empty there is
        /// nothing to pair.
        /// </summary>
        private void btPrzypiszWszystkie_Click(object sender, EventArgs e)
        {
            if (gvOdczytIR.RowCount > 0 && gvOdczyty.RowCount > 0)
                PrzypiszWszystkie();
        }


        /// <summary>
        /// Returns the index of the wystapienie-th column (counting from 1) whose header equals
        /// naglowek, or -1 when there are fewer such columns. Matches are collected in order and
        /// the scan stops as soon as the requested one is found. E.g. headers X, A, B, A with
        /// naglowek A and wystapienie 2 collect 1 and 3 and return 3; with wystapienie 3 the count
        /// stays 2, so -1 is returned. Callers pass 1, 2 or 3.
        /// </summary>
        private int indeksKolumny(string naglowek, int wystapienie)
        {
            ArrayList przechowalnia = new ArrayList();

            for (int x = 0; x < gvOdczytIR.Columns.Count; x++)
            {
                // String.CompareTo is a culture-sensitive comparison, so equality here is what the
                // current culture treats as equal, not a plain ordinal match.
                if (gvOdczytIR.Columns[x].HeaderText.CompareTo(naglowek)==0)
                {
                    przechowalnia.Add(x);
                    if (wystapienie == przechowalnia.Count)
                    {
                         break;                       
                    }
                }
            }
            if (wystapienie == przechowalnia.Count) return (int)przechowalnia[wystapienie - 1];
            else return -1;
        }

        /// <summary>
        /// Copies gvOdczytIR row i into gvOdczyty row x. It first stamps the current time, then for
        /// each target column finds the source column by header through indeksKolumny and copies
        /// the cell. An absent header leaves the target cell unchanged, so older values survive a
        /// partial reading. The headers are scanned again for every field on every call.
        /// </summary>
        private void PrzypiszOdczyt(int i,int x)
        {
            int indeks = -1;

            // Local time is written as year-MM-dd HH:mm:ss, with every part after the year padded
            // to two digits.
            gvOdczyty[colOdczytyCzasOdczytu, x].Value = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString("D2") + "-" + DateTime.Now.Day.ToString("D2") + " " + DateTime.Now.Hour.ToString("D2") + ":" + DateTime.Now.Minute.ToString("D2") + ":" + DateTime.Now.Second.ToString("D2");

            // Each header to look for is the result of ed for a key, sometimes with a suffix
            // appended. If no gvOdczytIR header equals it, indeksKolumny gives -1 and the target
            // is left alone.
            indeks = indeksKolumny(ed("langIRDataDataICzasWPodzielniku"),1);
            if (indeks > -1) gvOdczyty[colOdczytyAktualnyCzas, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataDataOtwarciaObudowyDOP"), 1);
            if (indeks > -1) gvOdczyty[colOdczytyDOPlomba, x].Value = gvOdczytIR[indeks, i].Value;

            // UC1, UC2 and UC3 share one base header and differ only by suffix; they fill
            // colOdczytyWskazaniePoprzedniOkresUCN, UCN1 and UCN2 in that order.
            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC1", 1);
            if (indeks > -1) gvOdczyty[colOdczytyWskazaniePoprzedniOkresUCN, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC2", 1);
            if (indeks > -1) gvOdczyty[colOdczytyWskazaniePoprzedniOkresUCN1, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC3", 1);
            if (indeks > -1) gvOdczyty[colOdczytyWskazaniePoprzedniOkresUCN2, x].Value = gvOdczytIR[indeks, i].Value;

            // Occurrence 2 is requested, so only the second column with this header is copied; if
            // the header appears once, nothing is copied.
            indeks = indeksKolumny(ed("langIRDataSredniaWartTempKomfCieplnSTO"), 2);
            if (indeks > -1) gvOdczyty[colOdczytySredniaTempOtoczeniaSTO, x].Value = gvOdczytIR[indeks, i].Value;

            // STO1 to STO3 follow the same suffix pattern as UC1 to UC3, filling the STON, STON1
            // and STON2 columns.
            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO1", 1);
            if (indeks > -1) gvOdczyty[colOdczytySredniaTempOtoczeniaSTON, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO2", 1);
            if (indeks > -1) gvOdczyty[colOdczytySredniaTempOtoczeniaSTON1, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO3", 1);
            if (indeks > -1) gvOdczyty[colOdczytySredniaTempOtoczeniaSTON2, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWersjaUrzadzenia"), 1);
            // Only this copy converts the value with ToString, so the target holds text rather
            // than the source object.
            if (indeks > -1) gvOdczyty[colWersjaPodzielnika, x].Value = gvOdczytIR[indeks, i].Value.ToString();

            indeks = indeksKolumny(ed("langIRDataStatus"), 1);
            if (indeks > -1) gvOdczyty[colOdczytyStatus, x].Value = gvOdczytIR[indeks, i].Value;

            // Third occurrence: the first two columns with this header are passed over, and fewer
            // than three matches means no copy.
            indeks = indeksKolumny(ed("langIRDataDataZdarzeniaDRZ"), 3);
            if (indeks > -1) gvOdczyty[colOdczytyDRZUdata, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSredniaWartTempKolektoraSTK"), 2);
            if (indeks > -1) gvOdczyty[colOdczytySTKU, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataLiczbaSumowanLTC"), 3);
            if (indeks > -1) gvOdczyty[colOdczytyLTUliczbaSumowan, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataLiczbaPomiarowTempTechTT16"), 3);
            if (indeks > -1) gvOdczyty[colOdczytyTTU16, x].Value = gvOdczytIR[indeks, i].Value;

            // Suffixes UC13 to UC24 map one to one onto colWskazanieMiesieczneUC13 to UC24.
            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC13", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC13, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC14", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC14, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC15", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC15, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC16", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC16, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC17", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC17, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC18", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC18, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC19", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC19, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC20", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC20, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC21", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC21, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC22", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC22, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC23", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC23, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataWskazanieWUkradzieMiesiecznymNarastajaco") + " UC24", 1);
            if (indeks > -1) gvOdczyty[colWskazanieMiesieczneUC24, x].Value = gvOdczytIR[indeks, i].Value;

            // STO13 to STO24 map the same way onto colSredniaTempKomfortuMiesiecznieSTO13 to
            // STO24.
            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO13", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO13, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO14", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO14, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO15", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO15, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO16", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO16, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO17", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO17, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO18", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO18, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO19", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO19, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO20", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO20, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO21", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO21, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO22", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO22, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO23", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO23, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataSrTempKomfCieplnegoWUklMies") + " STO24", 1);
            if (indeks > -1) gvOdczyty[colSredniaTempKomfortuMiesiecznieSTO24, x].Value = gvOdczytIR[indeks, i].Value;

            // TK21, TK28 and TK35 each take their third matching column.
            indeks = indeksKolumny(ed("langIRDataLiczbaPomiarowTempKolTK21"), 3);
            if (indeks > -1) gvOdczyty[colOdczytyTKU21, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataLiczbaPomiarowTempKolTK28"), 3);
            if (indeks > -1) gvOdczyty[colOdczytyTKU28, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataLiczbaPomiarowTempKolTK35"), 3);
            if (indeks > -1) gvOdczyty[colOdczytyTKU35, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataMaksymalnaTemperaturaATKlubATT"), 1);
            if (indeks > -1) gvOdczyty[colOdczytyMaxATK1ATT, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langgvOdczytyDataWystapieniaMaxATK1ATT"), 1);
            if (indeks > -1) gvOdczyty[colOdczytyMaxATK1ATTDate, x].Value = gvOdczytIR[indeks, i].Value;

            indeks = indeksKolumny(ed("langIRDataAktualnaWartoscWskazaniaC"), 1);
            if (indeks > -1) gvOdczyty[colOdczytyWskazanieC, x].Value = gvOdczytIR[indeks, i].Value;

            // The settlement period needs all four columns, so each index is looked up before
            // anything is written.
            int iRozpM = indeksKolumny(ed("langIRDataMiesiacRozpOkresuRozlDROR"), 1);
            int iZakM = indeksKolumny(ed("langIRDataMiesiacZakOkresuRozlDZOR"), 1);
            int iRozpD = indeksKolumny(ed("langIRDataDzienRozpOkresuRozlDROR"), 1);
            int iZakD = indeksKolumny(ed("langIRDataDzienZakOkresuRozlDZOR"), 1);

            // Written as startDay/startMonth - endDay/endMonth; e.g. cells 1, 10, 31 and 5 give
            // 1/10 - 31/5. A null cell adds an empty string to the concatenation. If any of the
            // four columns is missing, the target keeps its old value.
            if (iRozpM > -1 && iZakM > -1 && iRozpD > -1 && iZakD > -1) gvOdczyty[colOdczytyOkresRozliczeniowy, x].Value = gvOdczytIR[iRozpD, i].Value + "/" + gvOdczytIR[iRozpM, i].Value + " - " + gvOdczytIR[iZakD, i].Value + "/" + gvOdczytIR[iZakM, i].Value;
        }

        /// <summary>
        /// Pairs each gvOdczytIR row with the first gvOdczyty row whose trimmed radio number is
        /// equal and copies the reading; rows without a partner are skipped silently. Rows are
        /// processed top to bottom, so a later reading for the same radio number overwrites the
        /// fields written by an earlier one.
        /// </summary>
        private void PrzypiszWszystkie()
        {
            for (int y = 0; y < gvOdczytIR.RowCount; y++)
            {
                for (int x = 0; x < gvOdczyty.RowCount; x++)
                    if (gvOdczyty[colOdczytyRadioNR, x].Value.ToString().Trim().CompareTo(gvOdczytIR[colOdczytyIRRadioNr, y].Value.ToString().Trim()) == 0)
                    {
                        PrzypiszOdczyt(y, x);  
                        // The break stops one reading from filling several gvOdczyty rows that
                        // share a radio number.
                        break;
                    }
            }
        }
        
        //OdczytIR
        private void btOdczytIROdczyty_Click(object sender, EventArgs e)
        {
            // The row count is saved before the request so timerPojedynczyOdczytIR can tell
            // whether a new row has arrived.
            rekordyIRPrzedOdczytem = gvOdczytIR.Rows.Count;
            chDublowanie.Checked = true;
            // The first read into an empty grid gets 5000 ms before it is judged; later reads get
            // 3000 ms.
            if (gvOdczytIR.Rows.Count == 0) timerPojedynczyOdczytIR.Interval = 5000;
            else timerPojedynczyOdczytIR.Interval = 3000;
            btOdczytIROdczyty.BackColor = System.Drawing.Color.SlateGray;
            btOdczytIROdczyty.Text = ed("lang_odczytIRProszeCzekac");
            rbTrybOdczytDanychUzytkowych.Checked = true;
            // TrybOdpowiedziIRReq is assigned before wywolajIRREQ runs, so anything that reads it
            // during that call sees 4.
            comm.TrybOdpowiedziIRReq = 4;
            comm.wywolajIRREQ();     
            // Both timers start only after the request call returns.
            timerWyswietlDane.Enabled = true;  
            timerPojedynczyOdczytIR.Enabled = true;
        }

        /// <summary>
        /// Runs once per read. It judges the read by whether gvOdczytIR grew since
        /// btOdczytIROdczyty_Click and marks the button red or green. On success it assigns the
        /// newest row to the gvOdczyty row with the same radio number and selects that row. Only
        /// the last row is treated as the new reading, even if several rows were added.
        /// </summary>
        private void timerPojedynczyOdczytIR_Tick(object sender, EventArgs e)
        {
            Boolean brakNaLiscie=false;

            // If the count has not changed, no row arrived in time and nothing is assigned.
            if (gvOdczytIR.Rows.Count == rekordyIRPrzedOdczytem)
            {
                btOdczytIROdczyty.BackColor = System.Drawing.Color.Red;
                btOdczytIROdczyty.Text = ed("lang_odczytIRBrakOdczytu");

            }
            else
            {
                btOdczytIROdczyty.BackColor = System.Drawing.Color.Green;
                btOdczytIROdczyty.Text = "OK";
                Boolean znaleziono = false;
                // Uses the same first-match search as PrzypiszWszystkie, but only for the last
                // gvOdczytIR row.
                for (int x = 0; x < gvOdczyty.RowCount; x++)
                    if (gvOdczyty[colOdczytyRadioNR, x].Value.ToString().Trim().CompareTo(gvOdczytIR[colOdczytyIRRadioNr, gvOdczytIR.Rows.Count - 1].Value.ToString().Trim()) == 0)
                    {
                        PrzypiszOdczyt(gvOdczytIR.Rows.Count - 1, x);  
                        // Setting CurrentCell selects the updated row and scrolls it into view.
                        gvOdczyty.CurrentCell = gvOdczyty[colOdczytyRadioNR, x];
                        znaleziono = true;
                        break;
                    }
                if (!znaleziono) brakNaLiscie = true;
            }
            // This timer switches itself off and hands over to timerPrzyciskOdczytIR, which later
            // restores the button.
            timerPrzyciskOdczytIR.Enabled = true;
            timerPojedynczyOdczytIR.Enabled = false;
            // The message box is shown only after this timer is disabled. The modal box still
            // processes timer messages, so a timer left enabled could tick again while the box is
            // open.
            if (brakNaLiscie) MessageBox.Show(ed("lang_odczytIRBrakPodzielnikaNaLiscie") + ": " + gvOdczytIR[colOdczytyIRRadioNr, gvOdczytIR.Rows.Count - 1].Value.ToString());           
        }

        /// <summary>
        /// One-shot: restores the button caption and its default visual-style background, then
        /// disables itself.
        /// </summary>
        private void timerPrzyciskOdczytIR_Tick(object sender, EventArgs e)
        {
            btOdczytIROdczyty.Text = ed("lang_btOdczytIROdczyty");
            btOdczytIROdczyty.UseVisualStyleBackColor = true;            

            timerPrzyciskOdczytIR.Enabled = false;
        }

        
        private void btPrzywrocDomyslneParametryProgramowania_Click(object sender, EventArgs e)
        {
            UstawDomyslneParametryProgramowania();
        }

        /// <summary>
        /// Applies the built-in configuration string that matches comm.wybranyJezyk:
        /// DomyslneParametryPL for Polish and DomyslneParametryENIT for any other language.
        /// BlokadaAktualizacji is held true while the controls change and cleared afterwards.
        /// </summary>
        private void UstawDomyslneParametryProgramowania()
        {
            BlokadaAktualizacji = true;
            if (comm.wybranyJezyk == JezykKomunikacji.polski)
                ustawKonfiguracjeWGCiagu(DomyslneParametryPL);
            else
                ustawKonfiguracjeWGCiagu(DomyslneParametryENIT);

            BlokadaAktualizacji = false;
        }

        /// <summary>
        /// Encodes the programming controls as one string. It starts with 83 digit characters, one
        /// per control in a fixed order: 1 or 0 for check boxes, a choice number for radio groups,
        /// plus two constant zeros. After these come ';'-separated fields with numeric values,
        /// weekday codes, six group-type characters and two short flag groups. Every field is
        /// positional, so adding, removing or reordering a control shifts all later positions.
        /// </summary>
        private String ciagKonfiguracjiAktualnej()
        {
            StringBuilder sb = new StringBuilder("");

            // 0 for rbRadio, 1 for rbOpto and 2 otherwise; e.g. rbRadio with rbFW26 makes the
            // string start with 02.
            if (rbRadio.Checked) sb.Append("0");
            else if (rbOpto.Checked) sb.Append("1");
            else sb.Append("2");

            // 0 to 2 for rbFW1, rbFW22 and rbFW26, and 3 when none of them is checked.
            if (rbFW1.Checked) sb.Append("0");
            else if (rbFW22.Checked) sb.Append("1");
            else if (rbFW26.Checked) sb.Append("2");
            else sb.Append("3");

            if (chSzyfrowanieRKP.Checked) sb.Append("1");
            else sb.Append("0");

            if (chSzyfrowanieRKR1.Checked) sb.Append("1");
            else sb.Append("0");

            if (chSzyfrowanieRKR2.Checked) sb.Append("1");
            else sb.Append("0");

            if (chSzyfrowanieRKR3.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKR_wartoscIdataMaxATK1lubATT.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKR_liczbaPomiarowTempKolTKU21_28_35.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKR_liczbaPomiarowTempTechnTTU16.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKR_liczbaSumowanLTU.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKR_srednTempKomfSTOU.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKR_srednTempKolektoraSTKU.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKR_dataPoczatkuZliczaniaDRZU.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_dataOkresuRozliczeniowego.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_liczbaPomiarowTTU16.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_SrTempKomfSprzed2i3miesiecy.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_srTempKomfSprzedMiesiaca.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_SrTempKomfSTO.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_wskazanieSprzed2i3miesiecy.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_wskazanieSprzedMiesiaca.Checked) sb.Append("1");
            else sb.Append("0");

            if (chZawartoscRKP_wskazanieC.Checked) sb.Append("1");
            else sb.Append("0");

            if (chAktualizacjaParametrowPracy.Checked) sb.Append("1");
            else sb.Append("0");

            if (chDezaktywacjaCzasuLetniego.Checked) sb.Append("1");
            else sb.Append("0");

            // This constant zero and the one two steps below fill positions 24 and 26 whatever the
            // controls hold.
            sb.Append("0");

            if (chAktualizujKluczPrywatny.Checked) sb.Append("1");
            else sb.Append("0");

            sb.Append("0");

            if (chAktualizacjaWspKor.Checked) sb.Append("1");
            else sb.Append("0");         

            // Each of the twelve groups m1 to m12 gives 1 for a, 2 for b and 3 otherwise, filling
            // positions 28 to 39.
            if (m1a.Checked) sb.Append("1");
            else if (m1b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m2a.Checked) sb.Append("1");
            else if (m2b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m3a.Checked) sb.Append("1");
            else if (m3b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m4a.Checked) sb.Append("1");
            else if (m4b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m5a.Checked) sb.Append("1");
            else if (m5b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m6a.Checked) sb.Append("1");
            else if (m6b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m7a.Checked) sb.Append("1");
            else if (m7b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m8a.Checked) sb.Append("1");
            else if (m8b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m9a.Checked) sb.Append("1");
            else if (m9b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m10a.Checked) sb.Append("1");
            else if (m10b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m11a.Checked) sb.Append("1");
            else if (m11b.Checked) sb.Append("2");
            else sb.Append("3");

            if (m12a.Checked) sb.Append("1");
            else if (m12b.Checked) sb.Append("2");
            else sb.Append("3");

            // The m1d to m12d flags fill positions 40 to 51; after them come twelve RKP month
            // flags (52 to 63) and twelve RKR month flags (64 to 75).
            if (m1d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m2d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m3d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m4d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m5d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m6d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m7d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m8d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m9d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m10d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m11d.Checked) sb.Append("1");
            else sb.Append("0");

            if (m12d.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPStyczen.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPLuty.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPMarzec.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPKwiecien.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPMaj.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPCzerwiec.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPLipiec.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPSierpien.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPWrzesien.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPPazdziernik.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPListopad.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKPGrudzien.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRstyczen.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRluty.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRmarzec.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRkwiecien.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRmaj.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRczerwiec.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRlipiec.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRsierpien.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRwrzesien.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRpazdziernik.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRlistopad.Checked) sb.Append("1");
            else sb.Append("0");

            if (chRKRgrudzien.Checked) sb.Append("1");
            else sb.Append("0");

            // Eight more flags end the digit block at position 83.
            if (chResetDPlomba.Checked) sb.Append("1");
            else sb.Append("0");

            if (chKasowanieHistorii.Checked) sb.Append("1");
            else sb.Append("0");

            if (chNadawajRKR2.Checked) sb.Append("1");
            else sb.Append("0");

            if (chNadawajRKR3.Checked) sb.Append("1");
            else sb.Append("0");

            if (chAktualizacjaDataCzas.Checked) sb.Append("1");
            else sb.Append("0");

            if (chAktualizacjaRKP.Checked) sb.Append("1");
            else sb.Append("0");

            if (chAktualizacjaRKR.Checked) sb.Append("1");
            else sb.Append("0");

            if (chAktualizacjaOkresuRozliczeniowego.Checked) sb.Append("1");
            else sb.Append("0");

            // From here on each field is preceded by ';'. NumericUpDown values are written with
            // decimal.ToString in the current culture.
            sb.Append(";" + nudWMG.Value.ToString());
            sb.Append(";" + nudWMM.Value.ToString());
            sb.Append(";" + nudStartRok.Value.ToString());
            sb.Append(";" + nudStartMiesiac.Value.ToString());
            sb.Append(";" + nudStartDzien.Value.ToString());
            sb.Append(";" + nudStartOkresDzien.Value.ToString());
            sb.Append(";" + nudStartOkresMiesiac.Value.ToString());
            sb.Append(";" + nudKoniecOkresMiesiac.Value.ToString());
            sb.Append(";" + nudKoniecOkresDzien.Value.ToString());
            sb.Append(";" + nudRKPodgodz.Value.ToString());
            sb.Append(";" + nudRKPdogodz.Value.ToString());

            // The weekday choice is matched by exact text: 1 to 6 for the listed choices, and any
            // other text, including an empty box, gives 7.
            if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0) sb.Append(";1");
            else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0) sb.Append(";2");
            else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0) sb.Append(";3");
            else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0) sb.Append(";4");
            else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0) sb.Append(";5");
            else if (cbRKPdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0) sb.Append(";6");
            else sb.Append(";7");

            sb.Append(";" + nudRKPdnimiesiaca_od.Value.ToString());
            sb.Append(";" + nudRKPdnimiesiaca_do.Value.ToString());
            sb.Append(";" + nudRKPodstep.Value.ToString());
            sb.Append(";" + nudRKRodgodz.Value.ToString());
            sb.Append(";" + nudRKRdogodz.Value.ToString());

            // The RKR weekday box uses the same mapping as the RKP one.
            if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaCodziennie")) == 0) sb.Append(";1");
            else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonWto")) == 0) sb.Append(";2");
            else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSro")) == 0) sb.Append(";3");
            else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonCzwa")) == 0) sb.Append(";4");
            else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonSob")) == 0) sb.Append(";5");
            else if (cbRKRdnitygodnia.Text.CompareTo(ed("langDniTygodniaPonPia")) == 0) sb.Append(";6");
            else sb.Append(";7");

            sb.Append(";" + nudRKRdnimiesiaca_od.Value.ToString());
            sb.Append(";" + nudRKRdnimiesiaca_do.Value.ToString());
            sb.Append(";" + nudRKRodstep.Value.ToString());
            sb.Append(";" + nudPrivateKey.Value.ToString());
            sb.Append(";" + nudOkresPracyUrzadzenia.Value.ToString());

            // A single field holding the first character of each of the six group-type boxes, in
            // the order S1 Type1 to Type3, then S2 Type1 to Type3.
            sb.Append(";" + cbGroupS1Type1.Text[0] + cbGroupS1Type2.Text[0] + cbGroupS1Type3.Text[0] + cbGroupS2Type1.Text[0] + cbGroupS2Type2.Text[0] + cbGroupS2Type3.Text[0]);

            // Three flags with no separators between them: chZdalnyCzujnik, chDisableOpenAlarm and
            // chSzyfrowanieFW26.
            sb.Append(";");
            if (chZdalnyCzujnik.Checked) sb.Append("1");
            else sb.Append("0");
            if (chDisableOpenAlarm.Checked) sb.Append("1");
            else sb.Append("0");
            if (chSzyfrowanieFW26.Checked) sb.Append("1");
            else sb.Append("0");

            // The last field holds four flags, rbWarunek1 first and rb23 last, with no trailing
            // ';'.
            sb.Append(";");

            if (rbWarunek1.Checked) sb.Append("1");
            else sb.Append("0");

            if (chDezaktywacjaMetodyDwuczujnikowej.Checked) sb.Append("1");
            else sb.Append("0");

            if (chOMSwysylajHistorie.Checked) sb.Append("1");
            else sb.Append("0");

            if(rb23.Checked) sb.Append("1");
            else sb.Append("0");

            return sb.ToString();
        }

        /// <summary>
        /// Stores the current configuration string as value DefaultProgrammingConfig26 in the
        /// kluczRejestru subkey of HKEY_CURRENT_USER, opened for writing. Any existing value with
        /// that name is overwritten.
        /// </summary>
        private void btZapamietajParametry_Click(object sender, EventArgs e)
        {
            Microsoft.Win32.RegistryKey reg;

            reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
            reg.SetValue("DefaultProgrammingConfig26", ciagKonfiguracjiAktualnej());
            reg.Close();
        }
    }
}
