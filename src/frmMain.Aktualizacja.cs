/*
 * Holds frmMain handlers for exporting and importing key files, decoding a hex reading, toggling
 * encryption options, and running a chained self-update. The update chain works as a small state
 * machine. sprawdz_nowsza_wersje sets rodzajDownloadu to sprawdzenie_wersji and starts an async
 * download of the version file. webClient_DownloadFileCompleted then branches on rodzajDownloadu:
 * it either compares versions and starts the installer download, or runs msiexec and fetches
 * release.txt, or opens release.txt in Notepad and closes. Every stage shares webClient,
 * formaProgres, folderAktualizacji and rodzajDownloadu, so each stage sets rodzajDownloadu before
 * it starts its download.
 */
#region Using directives

using System;
using System.IO;
using System.Data.OleDb;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Timers;

using System.Diagnostics;
#endregion

namespace PCComm {
    public partial class frmMain : System.Windows.Forms.Form {

        /// <summary>
        /// Exports the eight-character entries of the colZarzadzanieRadioNR column to a .keys file
        /// that the user picks, next to the current list file.
        /// </summary>
        private void btSaveOMSkeysIntoTheFile_Click(object sender, EventArgs e) {
            // An empty plikAktualnejListy means the list was never saved, so there is no folder or
            // name to suggest; the user only gets a message.
            if (plikAktualnejListy.Length > 0) {
                FileInfo plik = new FileInfo(plikAktualnejListy);

                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

                sfd.DefaultExt = ".keys";
                sfd.Filter = "Keys (*.keys)|*.keys|All files (*.*)|*.*";
                sfd.AddExtension = true;
                sfd.RestoreDirectory = true;
                sfd.Title = ed("langGdzieZapisacListe");
                sfd.InitialDirectory = plik.DirectoryName;
                // The suggested name keeps the list's full file name and appends the extension,
                // e.g. "lista.xml" becomes "lista.xml.keys".
                sfd.FileName = plik.Name + ".keys";
                sfd.OverwritePrompt = true;
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    // wybierz klucze i zapisz je w pliku
                    ArrayList listaKluczy = new ArrayList();
                    for (int i = 0; i < gvLista.RowCount; i++) {
                        string s = "";
                        // A null cell is treated as an empty string, so it fails the length test
                        // below instead of throwing.
                        if (gvLista[colZarzadzanieRadioNR, i].Value != null) s = gvLista[colZarzadzanieRadioNR, i].Value.ToString();
                        // Only values exactly 8 characters long are kept; shorter, longer and
                        // empty cells are skipped without any message.
                        if (s.Length == 8) listaKluczy.Add(s);
                    }
                    // When no row qualifies, nothing is written even though the user confirmed the
                    // dialog, so no empty key file is created.
                    if (listaKluczy.Count > 0) {
                        comm.zapiszPlikKluczy(sfd.FileName, listaKluczy);
                    }
                }

                // The dialog is disposed whether or not the user confirmed it.
                sfd.Dispose(); sfd = null;
            } else MessageBox.Show(ed("langYouMustSaveTheCurrentList"), ed("langUwaga"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void devPodajDate_Click(object sender, EventArgs e) {
            // Shows the string returned by comm.PodajDate for the fixed argument directly as this
            // control's caption.
            devPodajDate.Text = comm.PodajDate(0x2021);
        }

        /// <summary>
        /// Parses tbSerialNo as hex, decrypts everything from byte 15 onward in place, and writes
        /// the whole buffer back as hex.
        /// </summary>
        private void btDecodeReading_Click(object sender, EventArgs e) {
            byte[] b = comm.HexToByte(tbSerialNo.Text);

            // Bytes 0 to 14 are left untouched and only supply parameters: byte 11, bytes 4 to 7
            // as a four-byte array, then bytes 8 and 9, together with comm.AES_Key. The decrypted
            // result is copied back over the same range it came from, so the output has the
            // input's length.
            Array.Copy(comm.decodeDataAES128(comm.subArray(b, 15, b.Length - 15), b[11],
                new byte[4] { b[4], b[5], b[6], b[7] }, b[8], b[9], comm.AES_Key), 0, b, 15, b.Length - 15);

            tbSerialNo.Text = comm.ByteToHexWithoutSpace(b);
        }

        /// <summary>
        /// Refreshes the available months first and then the programming data, the same order
        /// nudPrivateKey_ValueChanged uses.
        /// </summary>
        private void chAktualizacjaDataCzas_Click(object sender, EventArgs e) {
            ustawDostepneMiesiace();
            AktualizujDaneProgramowania();
        }

        private void nudPrivateKey_ValueChanged(object sender, EventArgs e) {
            // The checkboxes are only driven by the key in the Polish variant; in other languages
            // their state is left as it is and only the refresh below runs.
            if (comm.wybranyJezyk == JezykKomunikacji.polski) {
                // A key value of zero clears all five encryption options, and any other value sets
                // all five, so they always move together.
                if (nudPrivateKey.Value == 0) {
                    chSzyfrowanieFW26.Checked = false;
                    chSzyfrowanieRKP.Checked = false;
                    chSzyfrowanieRKR1.Checked = false;
                    chSzyfrowanieRKR2.Checked = false;
                    chSzyfrowanieRKR3.Checked = false;
                } else {
                    chSzyfrowanieFW26.Checked = true;
                    chSzyfrowanieRKP.Checked = true;
                    chSzyfrowanieRKR1.Checked = true;
                    chSzyfrowanieRKR2.Checked = true;
                    chSzyfrowanieRKR3.Checked = true;
                }
            }
            // Runs after the checkboxes change so the recomputed months and programming data see
            // the new encryption state.
            ustawDostepneMiesiace();
            AktualizujDaneProgramowania();
        }

        /// <summary>
        /// Lets the user pick a .keys file and passes its path to comm.doczytajPlikKluczy;
        /// cancelling the dialog loads nothing.
        /// </summary>
        private void btDoczytajKluczeZPliku_Click(object sender, EventArgs e) {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

            ofd.DefaultExt = ".keys";
            ofd.Filter = "keys (*.keys)|*.keys|All files (*.*)|*.*";
            ofd.AddExtension = true;
            ofd.RestoreDirectory = true;
            ofd.Title = ed("langWybierzPlikDoAES");
            ofd.InitialDirectory = @"C:/";

            if (ofd.ShowDialog() == DialogResult.OK)
                comm.doczytajPlikKluczy(ofd.FileName);
        }

        #region sprawdzanie nowszej wersji

        /// <summary>
        /// Sprawdzanie nowszej wersji
        /// </summary>
        private void sprawdz_nowsza_wersje() {
            // ustawiam rodzaj downloadu na sprawdzenie wersji
            rodzajDownloadu = RodzajDownloadu.sprawdzenie_wersji;
            // Only WebException is caught here; the download itself runs asynchronously and
            // reports through webClient_DownloadFileCompleted.
            try {
                // show progress bar
                formaProgres.Show();
                formaProgres.progressBar1.Value = 20;
                // Lets the progress form paint before the download is started.
                Application.DoEvents();

                // Removes any earlier copy so the file the completion handler reads is the one
                // just downloaded.
                if (File.Exists(folderAktualizacji + "\\GE7Tool_version.txt"))
                    File.Delete(folderAktualizacji + "\\GE7Tool_version.txt");

                // IE8.0 pozwala uzyskac plik bez pobranego przez nas content.htm

                webClient.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 8.0)");

                // The language picks the base address, and the file name is appended directly, so
                // each base must already end with a path separator.
                webClient.DownloadFileAsync(new Uri((comm.wybranyJezyk == JezykKomunikacji.polski ? update_patch_pl : update_patch_en) + "GE7Tool_version.txt"),
                    folderAktualizacji + "\\GE7Tool_version.txt");
            } catch (System.Net.WebException w) { MessageBox.Show("error: " + w.ToString()); } finally {
                formaProgres.Hide();
            }
        }

        /// <summary>
        /// Enum z rodzajem Down-loadu 
        /// </summary>
        public enum RodzajDownloadu {
            /// <summary>
            /// Stage that reads GE7Tool_version.txt and decides whether to offer an update.
            /// </summary>
            sprawdzenie_wersji,
            /// <summary>
            /// Stage that downloads release.txt and then shows it in Notepad.
            /// </summary>
            zmiany,
            /// <summary>
            /// Stage that downloads GE7Tool.msi and then launches it.
            /// </summary>
            download
        };

        /// <summary>
        /// WebClient whose requests carry a 15-second Timeout, set on every request it creates.
        /// </summary>
        public class NewWebClient : WebClient {

            /// <summary>
            /// Gets the request from the base class and sets Timeout to 15000 ms before returning
            /// it.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address) {
                WebRequest w = base.GetWebRequest(address);
                w.Timeout = 15000;
                return w;
            }
        }

        #endregion

        /// <summary>
        /// Download progress changed
        /// Wartość postępu ściągania zmieniona
        /// </summary>
        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            // sprawdzenie czy formatka nie jest nullem
            // check if form is not null

            if (formaProgres != null) {
                // Mirrors the download percentage from the event (0 to 100) into the progress bar.
                formaProgres.progressBar1.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Completion handler for every update download; it chooses the next step from
        /// rodzajDownloadu, which the step that started the download set.
        /// </summary>
        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            // pobieranie nieudane lub przerwane: nie uruchamiam niczego z brakującego lub niepełnego pliku, zwyczajnie zamykam
            if (e.Error != null || e.Cancelled) {
                this.Close();
                return;
            }
            // ściąganie pakietu
            // downlodaing package
            if (rodzajDownloadu == RodzajDownloadu.download) {

                // uruchamiam instalator z pobranego pliku
                // run installer from downloaded file
                System.Diagnostics.Process pr = new System.Diagnostics.Process();
                // ustawiam opcje procesu
                (pr).StartInfo.FileName = "msiexec.exe";
                // bez katalogu roboczego i ze ścieżką w cudzysłowie: Mono zamienia w katalogu '\' na '/' (takiego nie ma),
                // a argumenty dzieli jak powłoka, gubiąc '\' poza cudzysłowem
                (pr).StartInfo.Arguments = "/package \"" + folderAktualizacji + "\\GE7Tool.msi\"";
                // msiexec is started without waiting for it to finish, and the changelog download
                // begins right away.
                pr.Start();

                // ustawiam rodzaj sciagania na zmiany
                rodzajDownloadu = RodzajDownloadu.zmiany;
                // pobieram plik ze zmianami ( release.txt )
                try {

                    // show progress bar
                    formaProgres.Show();
                    // Sets the bar's starting value and repaints it, because this handler runs on
                    // the form's event path.
                    formaProgres.progressBar1.Value = 20;
                    formaProgres.Refresh();

                    // usunięcie poprzednich plików
                    if (File.Exists(folderAktualizacji + "\\release.txt"))
                        File.Delete(folderAktualizacji + "\\release.txt");

                    // IE8.0 pozwala uzyskac plik bez pobranego przez nas content.htm

                    webClient.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 8.0)");

                    // The stage was switched to zmiany above, so this download's completion opens
                    // Notepad instead of the installer again.
                    webClient.DownloadFileAsync(new Uri((comm.wybranyJezyk == JezykKomunikacji.polski ? update_patch_pl : update_patch_en) + "release.txt"),
                        folderAktualizacji + "\\release.txt");
                } catch (System.Net.WebException w) { MessageBox.Show("błąd: " + w.ToString()); } finally {
                    formaProgres.Hide();
                }
            }
            // wyświetl w aplikacji notatnik z zmianami
            else if (rodzajDownloadu == RodzajDownloadu.zmiany) {

                // uruchamiam notatnik z pobranym plikiem release.txt
                System.Diagnostics.Process pr = new System.Diagnostics.Process();
                (pr).StartInfo.FileName = "notepad.exe";
                (pr).StartInfo.Arguments = " \"" + folderAktualizacji + "\\release.txt\"";
                // Notepad runs as a separate process, so closing the form afterwards does not
                // close the changelog.
                pr.Start();

                // zamykam aplikację bieżąca.
                this.Close();
            } else if (rodzajDownloadu == RodzajDownloadu.sprawdzenie_wersji) {
                // przeczytanie pobranego pliku z wersją

                System.IO.StreamReader fr;
                // A missing or unreadable version file is caught by the outer catch, which closes
                // the form.
                try {
                    // The inner finally disposes this reader on every path after it has been
                    // opened.
                    fr = new System.IO.StreamReader(folderAktualizacji + "\\GE7Tool_version.txt");
                    // try 
                    try {
                        // w pierwszej lini odczytany został kod aktualizacji

                        string w = fr.ReadLine();

                        // An empty first line leaves the form open and offers nothing. A file with
                        // no lines gives null, which fails at Replace below and closes the form
                        // through the catch.
                        if (w == "") {
                            // update nie zwrócony
                            // nie sprawdzaj czy jest nowsza wersja
                        } else {
                            // sprawdzanie wersji pobranej z wersja biezaca
                            // kodowanie wersji aktualizacji w system binary ( x.x.x.x -4 liczby ) 8bit  , 255 max, 4bajty

                            ulong wersjaPobrana = 0;

                            // przeciecie 1.2.3.23 ( znak kropki)

                            string[] czesciWersjiPobranej = w.Replace("\"", "").Split(".".ToCharArray());

                            if (czesciWersjiPobranej.Length > 0) {
                                // zapis wersji z txt na ulong , z przesunieciem bitowym ;)
                                wersjaPobrana = (ulong)(
                                    // obliczenie aproxymacji dla binary wersji

                                    (Convert.ToUInt16(czesciWersjiPobranej[3]))
                                    + (Convert.ToUInt16(czesciWersjiPobranej[2]) * 256)
                                    + (Convert.ToUInt16(czesciWersjiPobranej[1]) * 65536)
                                    + (Convert.ToUInt16(czesciWersjiPobranej[0]) * 16777216));
                            }

                            // odczytana wersja z programu 

                            string[] czesciWersjiProgramu = Application.ProductVersion.Split(".".ToCharArray());

                            // The running program's version is packed the same way, so the two
                            // numbers compare part by part.
                            ulong wersjaProgramu = (ulong)(
                                    // obliczenie aproxymacji dla binary wersji

                                    (Convert.ToUInt16(czesciWersjiProgramu[3]))
                                    + (Convert.ToUInt16(czesciWersjiProgramu[2]) * 256)
                                    + (Convert.ToUInt16(czesciWersjiProgramu[1]) * 65536)
                                    + (Convert.ToUInt16(czesciWersjiProgramu[0]) * 16777216));

                            // poprawki jezeli takowe sie znajduja
                            if (wersjaPobrana > wersjaProgramu) {

                                // informacja dla użytkownika o nowszej wersji
                                // wyświetlam zapytanie o pobranie nowszej wersji
                                if (MessageBox.Show(ed("langWykrytoNowszaWersje") + " (" + w.Replace("\"", "") + "), " + ed("langCzyPobracIUruchomicInstalator"), ed("langUwaga"), MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) == DialogResult.Yes) {

                                    // w przypadku sciagania nowej wersji wywolujemy ponownie funkcje download z zmienionym parametrem, tak aby wywolac instalator,
                                    // i zamknieci biezacej aplikacji
                                    rodzajDownloadu = RodzajDownloadu.download;

                                    // chowam tą forme
                                    this.Visible = false;
                                    // Switching to the download stage before starting lets the
                                    // completion handler run msiexec on the finished file.
                                    try {
                                        // show progress bar
                                        formaProgres.Show();
                                        formaProgres.progressBar1.Value = 20;
                                        // Lets the progress form show while the main form is
                                        // hidden.
                                        Application.DoEvents();

                                        // usunięcie poprzediego pliku - tak aby za kazdym razem byl pobierany plik ze serwera

                                        if (File.Exists(folderAktualizacji + "\\GE7Tool.msi"))
                                            File.Delete(folderAktualizacji + "\\GE7Tool.msi");

                                        // IE8.0 pozwala uzyskac plik bez pobranego przez nas content.htm
                                        webClient.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 8.0)");

                                        // The installer is fetched from the same language-specific
                                        // base address as the version file.
                                        webClient.DownloadFileAsync(new Uri((comm.wybranyJezyk == JezykKomunikacji.polski ? update_patch_pl : update_patch_en) + "GE7Tool.msi"),
                                            folderAktualizacji + "\\GE7Tool.msi");
                                    } catch (System.Net.WebException w2) { MessageBox.Show("błąd: " + w2.ToString()); } finally {
                                        formaProgres.Hide();
                                    }

                                }
                                // anuluje proces upgradu
                                else
                                    this.Close();
                            } else {
                                // nie ma aktualnie nowszej wersji
                                this.Close();

                            }
                        }
                    } catch (Exception) {
                        // zwyczajnie, zamknij
                        this.Close();

                    } finally {
                        // zamyka wszystkie straty pamieci

                        if (fr != null) fr.Dispose();
                    }

                } catch (Exception) {
                    // zwyczajnie, zamknij
                    this.Close();
                }
            }
        }

        //Shell constants
        public sealed class FolderBrowserDialogEx {
            /// <summary>
            /// A private constructor means the class is used only through its static members.
            /// </summary>
            private FolderBrowserDialogEx() { }

            /// <summary>
            /// Allow setting of FolderBrowserDialog.RootFolder without limitations
            /// </summary>
            /// <param name="fbd"></param>
            /// <param name="csidl"></param>
            public static void SetRootFolder(FolderBrowserDialog fbd, CsIdl csidl) {
                // Uses reflection to write the dialog's private rootFolder field directly, so any
                // CsIdl value is stored without passing through the RootFolder property setter.
                // This depends on FolderBrowserDialog having an instance field with exactly that
                // name.
                Type fbdType = fbd.GetType();
                System.Reflection.FieldInfo fi = fbdType.GetField("rootFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                fi.SetValue(fbd, (Environment.SpecialFolder)csidl);
            }

            /// <summary>
            /// Values up to ComputersNearMe name folders, while the Flag members fall inside the
            /// bits covered by FlagMask.
            /// </summary>
            [Flags]
            public enum CsIdl : int {
                Desktop = 0,
                Internet = 1,
                Programs = 2,
                Controls = 3,
                Printers = 4,
                Personal = 5,
                Favorites = 6,
                Startup = 7,
                Recent = 8,
                SendTo = 9,
                BitBucket = 10,
                StartMenu = 11,
                MyDocuments = 12,
                MyMusic = 13,
                MyVideo = 14,
                DesktopDirectory = 16,
                Drives = 17,
                Network = 18,
                Nethood = 19,
                Fonts = 20,
                Templates = 21,
                CommonStartMenu = 22,
                CommonPrograms = 23,
                CommonStartup = 24,
                CommonDesktopDirectory = 25,
                AppData = 26,
                PrintHood = 27,
                LocalAppData = 28,
                AltStartup = 29,
                CommonAltStartup = 30,
                CommonFavorites = 31,
                InternetCache = 32,
                Cookies = 33,
                History = 34,
                CommonAppdata = 35,
                Windows = 36,
                System = 37,
                ProgramFiles = 38,
                MyPictures = 39,
                Profile = 40,
                SystemX86 = 41,
                ProgramFilesX86 = 42,
                ProgramFilesCommon = 43,
                ProgramFilesCommonx86 = 44,
                CommonTemplates = 45,
                CommonDocuments = 46,
                CommonAdminTools = 47,
                AdminTools = 48,
                Connections = 49,
                CommonMusic = 53,
                CommonPictures = 54,
                CommonVideo = 55,
                Resources = 56,
                ResourcesLocalized = 57,
                CommonOemLinks = 58,
                CdBurnArea = 59,
                ComputersNearMe = 61,
                FlagCreate = 0x00008000,
                FlagDontVerify = 0x00004000,
                FlagNoAlias = 0x00001000,
                FlagPerUserInit = 0x00000800,
                FlagMask = 0x0000FF00
            }
        }

        /// <summary>
        /// Plain holder for four drive strings, each null until set.
        /// </summary>
        private class HardDrive {
            private string model = null;
            public string Model {
                get { return model; }
                set { model = value; }
            }

            private string type = null;
            public string Type {
                get { return type; }
                set { type = value; }
            }

            private string serialNo = null;
            public string SerialNo {
                get { return serialNo; }
                set { serialNo = value; }
            }
            private string deviceID = null;
            public string DeviceID {
                get { return deviceID; }
                set { deviceID = value; }
            }
        }

        private enum ZmianaInterfejsuWywolanaPrzez { polski, wloski };

        /// <summary>
        /// Each value field is paired with an _obecne flag that records whether the value is
        /// present, since an absent value and a zero value both read as 0. Okres starts at a fixed
        /// default date and has its own Okres_obecny flag.
        /// </summary>
        public class rekord_CRC_STO {
            public bool Okres_obecny = false;
            public bool STO_obecne = false;
            public bool STOn_obecne = false;
            public bool STOn1_obecne = false;
            public bool STOn2_obecne = false;
            public double STO = 0;
            public double STOn = 0;
            public double STOn1 = 0;
            public double STOn2 = 0;
            public DateTime Okres = new DateTime(2012, 1, 1);
        }

        /// <summary>
        /// The member names match the suffixes of the chSzyfrowanieRKP and chSzyfrowanieRKR1 to
        /// RKR3 checkboxes.
        /// </summary>
        enum rodzajPakietu { RKP, RKR1, RKR2, RKR3 };

        enum rodzajDanych { STO, STOn, STOn1, STOn2 };

        /// <summary>
        /// Lists the same four data kinds as rodzajDanych plus Okres, one for each value of
        /// rekord_CRC_STO.
        /// </summary>
        enum czescCRC { STO, STOn, STOn1, STOn2, Okres };
    }
}
