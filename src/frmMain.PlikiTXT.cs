/*
 * Loads saved radio frames from two text-file formats into the reading lists held by comm, and
 * re-decodes a reading code for a serial number typed into the decoder boxes. It also appends the
 * grid rows to a CSV log on a timer, presses the IR read button on a timer, refreshes the port
 * lists, and stores column widths in the registry. Both loaders set comm.OdczytZapisBufora to true
 * while they rebuild the lists and set it back to false afterwards. Logging needs an order of
 * calls: btWlaczLog_Click must first create the file with its header, because LogOdczytow_Tick
 * only appends to a file that already exists.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.IO.Ports;
using Microsoft.Win32;
using System.Text;

namespace PCComm
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Reads every non-empty line of the file as a hex frame, then rebuilds the readings from
		/// those frames. Only listaOdczytow is cleared here; the RKR1–RKR3 lists keep their
		/// entries, and a frame for them only replaces a matching entry.
		/// </summary>
		private void wczytajZTXT(string sciezkaPliku)
		{
			// The whole file is read first. If reading fails, the message is shown and the method
			// returns before anything is cleared, so the current lists stay intact.
			ArrayList zapisaneOdczyty = new ArrayList();
			try
			{
				using(System.IO.StreamReader sr = new System.IO.StreamReader(sciezkaPliku))
				{
					String line;
					while ((line = sr.ReadLine()) != null) 
					{
						if (line == null)
							break;
						if (line == "")
							continue;

						zapisaneOdczyty.Add(line);
					}
				}
			}
			catch (Exception e) 
			{
				MessageBox.Show(e.Message);
				return;
			}


			// The flag stays true for the whole rebuild. It is reset below even after the catch
			// has handled an exception, because the catch does not return.
			comm.OdczytZapisBufora = true;
			comm.listaOdczytow.Clear();
			try
			{
				for (int i = 0; i < zapisaneOdczyty.Count; i++)
				{

					// A line is kept only if it is longer than 14 bytes, bytes 1 to 3 are 0x44,
					// 0xB0 and 0x09, and byte 9 is 8. Any other line is skipped silently.
					byte[] dataBytes = comm.HexToByte(zapisaneOdczyty[i].ToString());
					if (!(((dataBytes.Length > 14) && (dataBytes[3] == 0x09) && (dataBytes[2] == 0xb0) && dataBytes[1] == 0x44) && (dataBytes[9] == 8)))
						continue;

					//ilosc danych jest rozna w zaleznosci od wersji fw
					double wersja = ((dataBytes[8] & 0x1F) / 10.0) + 1;
					// warunek ze nie pokazujemy 2.7 jako 2.6!
					// oraz nie jestesmy w trybie superadministratora
					if (wersja == 2.7 && comm.pokazuj27jako26 && !comm.TrybSuperAdministrator) wersja = 2.6;
					// The version comes from the low 5 bits of byte 8, so it ranges from 1.0 to
					// 4.1. For example, 0x0F gives 15 / 10.0 + 1 = 2.5, which takes the older
					// branch. The top 3 bits of byte 8 form transmissionType, and bit 1 of that
					// value sets WithEncryption. For example, a byte 8 of 0x4F gives type 2
					// (encrypted) and version 2.5.
					byte transmissionType = (byte)((dataBytes[8] >> 5) & 0x7);
					bool WithEncryption = (transmissionType & 0x02) == 0x02;
					// In older frames, byte 11 selects the target. 0x13 goes to listaOdczytow
					// (code 1), and 0x16, 0x17 and 0x18 go to RKR1, RKR2 and RKR3 (codes 2 to 4).
					// Other values add nothing. Versions above 2.9 match neither branch and are
					// dropped.
					if (wersja < 2.6)
					{
						// The serial is built from bytes 7, 6, 5 and 4, in that order.
						String sn = comm.NrSeryjny(dataBytes[7], dataBytes[6], dataBytes[5], dataBytes[4]);
						if (dataBytes[11] == 0x13)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytow.Count; j++)
							{
								// A stored entry matches when WpisNumeru accepts the serial and
								// byte 14 equals the hex pair stored sn.Length + 47 characters
								// into the entry's text.
								if (comm.WpisNumeru(comm.listaOdczytow[j].ToString(), sn) && (dataBytes[14] == comm.HexToByte(comm.listaOdczytow[j].ToString().Substring(sn.Length + 47, 2))[0]))
								{
									index = j;
									break;
								}
							}
							// The matched entry is removed before DodajDoListy is called again. A
							// later line in the file for the same key therefore replaces the
							// reading from an earlier line instead of sitting beside it.
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 1, false);
							else
							{
								comm.listaOdczytow.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 1, false);
							}
						}
						if (dataBytes[11] == 0x16)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytowRKR1.Count; j++)
							{
								// There is no break in this loop, so the last entry that matches
								// the serial is the one replaced.
								if (comm.WpisNumeru(comm.listaOdczytowRKR1[j].ToString(), sn)) index = j;
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 2, false);
							else
							{
								comm.listaOdczytowRKR1.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 2, false);
							}
						}
						if (dataBytes[11] == 0x17)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytowRKR2.Count; j++)
							{
								if (comm.WpisNumeru(comm.listaOdczytowRKR2[j].ToString(), sn)) index = j;
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 3, false);
							else
							{
								comm.listaOdczytowRKR2.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 3, false);
							}
						}
						if (dataBytes[11] == 0x18)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytowRKR3.Count; j++)
							{
								if (comm.WpisNumeru(comm.listaOdczytowRKR3[j].ToString(), sn)) index = j;
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 4, false);
							else
							{
								comm.listaOdczytowRKR3.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 4, false);
							}
						}
					}//version < 2.6
					else if (wersja >= 2.6 && wersja <= 2.9)
					{
						// The four serial bytes 4 to 7 are turned into hex, and the hex pairs are
						// put back in reverse order. For example, bytes 78 56 34 12 give
						// "78563412", which becomes "12345678".
						string snHex = comm.ByteToHexWithoutSpace(subArray(dataBytes, 4, 4));
						String sn = snHex.Substring(6, 2) + snHex.Substring(4, 2) + snHex.Substring(2, 2) + snHex.Substring(0, 2);

						// Every encrypted frame goes to listaOdczytow. It matches a stored entry
						// whose first 8 characters equal sn and whose hex pair at characters 55–56
						// equals byte 14.
						if (WithEncryption)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytow.Count; j++)
							{
								if ((comm.listaOdczytow[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[14] == comm.HexToByte(comm.listaOdczytow[j].ToString().Substring(55, 2))[0]))
								{
									index = j;
									break;
								}
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 1, false);
							else
							{
								comm.listaOdczytow.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 1, false);
							}
						}// if with encryption
						else
						{
							// For unencrypted frames, the type byte is at index 13 when byte 10 is
							// 120, and at index 11 otherwise. Types 0x11, 0x12, 0x31 and 0x32 go
							// to listaOdczytow. Types 0x13/0x14/0x33/0x34 go to RKR1,
							// 0x15/0x16/0x35/0x36 go to RKR2, and 0x17/0x18/0x37/0x38 go to RKR3.
							// Any other type is dropped.
							if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x11) ||
								(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x12) ||
								(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x31) ||
								(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x32))
							{
								int index = -1;
								for (int j = 0; j < comm.listaOdczytow.Count; j++)
								{
									// The stored type byte is read at character 53 when byte 10 is
									// 120, and at character 49 otherwise. These are the same two
									// layouts as the frame offsets 13 and 11.
									if ((comm.listaOdczytow[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytow[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
									{
										index = j;
										break;
									}
								}
								if (index == -1)
									comm.DodajDoListy(sn, dataBytes, 1, false);
								else
								{
									comm.listaOdczytow.RemoveAt(index);
									comm.DodajDoListy(sn, dataBytes, 1, false);
								}

							}
							else
							{
								if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x13) ||
									(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x14) ||
									(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x33) ||
									(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x34))
								{
									int index = -1;
									for (int j = 0; j < comm.listaOdczytowRKR1.Count; j++)
									{
										if ((comm.listaOdczytowRKR1[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytowRKR1[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
										{
											index = j;
											break;
										}
									}
									if (index == -1)
										comm.DodajDoListy(sn, dataBytes, 2, false);
									else
									{
										comm.listaOdczytowRKR1.RemoveAt(index);
										comm.DodajDoListy(sn, dataBytes, 2, false);
									}

								}
								else
								{
									if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x15) ||
										(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x16) ||
										(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x35) ||
										(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x36))
									{
										int index = -1;
										for (int j = 0; j < comm.listaOdczytowRKR2.Count; j++)
										{
											if ((comm.listaOdczytowRKR2[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytowRKR2[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
											{
												index = j;
												break;
											}
										}
										if (index == -1)
											comm.DodajDoListy(sn, dataBytes, 3, false);
										else
										{
											comm.listaOdczytowRKR2.RemoveAt(index);
											comm.DodajDoListy(sn, dataBytes, 3, false);
										}

									}
									else
									{
										if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x17) ||
											(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x18) ||
											(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x37) ||
											(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x38))
										{
											int index = -1;
											for (int j = 0; j < comm.listaOdczytowRKR3.Count; j++)
											{
												if ((comm.listaOdczytowRKR3[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytowRKR3[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
												{
													index = j;
													break;
												}
											}
											if (index == -1)
												comm.DodajDoListy(sn, dataBytes, 4, false);
											else
											{
												comm.listaOdczytowRKR3.RemoveAt(index);
												comm.DodajDoListy(sn, dataBytes, 4, false);
											}
										}
									}
								}

							}
						}//with encryption
					}
				}
			}
			catch (Exception e) 
			{
				// An exception ends processing of the remaining lines. Entries added before the
				// failure stay in the lists.
				MessageBox.Show(e.ToString(), ed("langProszeZrestartowacProgram"));
			}
			comm.OdczytZapisBufora = false;




		}

		public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
		{
			return System.DateTime.Now;
		}

		/// <summary>
		/// Reads CSV lines of at least 60 characters. The sixth field holds the hex frame inside
		/// one character on each side, and the second field holds a timestamp. The timestamp is
		/// kept in listaTimestampow at the same index as its frame in listaHexow. Apart from that,
		/// it applies the same rules as wczytajZTXT, but passes the time to DodajDoListy.
		/// </summary>
		private void wczytajZTXT_RFM_C2(string sciezkaPliku)
		{
			ArrayList listaHexow = new ArrayList();
			ArrayList listaTimestampow = new ArrayList();


			// Here the flag is already set while the file is read, so the failure path below has
			// to reset it before returning.
			comm.OdczytZapisBufora = true;
			try
			{
				using(System.IO.StreamReader sr = new System.IO.StreamReader(sciezkaPliku))
				{
					String line;
					while ((line = sr.ReadLine()) != null)
					{ 
						if (line == null)
							break;
						if ((line == "") || (line.Length < 60))
							continue;
						string[] splitedLine = line.Split(new char[]{','});

						// The first and last characters of the sixth field are removed. Field
						// indexes 1 and 5 must exist, or the catch below ends the load.
						line = splitedLine[5].Substring(1,splitedLine[5].Length-2);
						// A one-byte length, equal to half the hex length, is put in front of the
						// frame. For example, 40 hex characters give 20, so "14" is prepended.
						// This shifts every byte by one, so characters 16–17 ("08") become byte 9,
						// which the filter below checks.
						byte length = (byte)(line.Length / 2);
						if (line.Substring(16, 2).CompareTo("08") != 0) continue;
						listaHexow.Add(
							comm.ByteToHexWithoutSpace(new byte[] { length })+
							line
							);
						listaTimestampow.Add(splitedLine[1]);
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString(), ed("langOperacjaNieudana"));
				comm.OdczytZapisBufora = false;
				return;
			}

			comm.OdczytZapisBufora = true;

			comm.listaOdczytow.Clear();
			try
			{
				
				for (int i = 0; i < listaHexow.Count; i++)
				{
					byte[] dataBytes = comm.HexToByte(listaHexow[i].ToString());
					System.DateTime reqTime = UnixTimeStampToDateTime(System.Convert.ToDouble(listaTimestampow[i].ToString()));
					
					// This format requires more than 20 bytes, where the plain text loader accepts
					// 15 or more.
					if (!(((dataBytes.Length > 20) && (dataBytes[3] == 0x09) && (dataBytes[2] == 0xb0) && dataBytes[1] == 0x44) && (dataBytes[9] == 8)))
						continue;

					//ilosc danych jest rozna w zaleznosci od wersji fw
					double wersja = ((dataBytes[8] & 0x1F) / 10.0) + 1;
					// warunek ze nie pokazujemy 2.7 jako 2.6!
					// oraz nie jestesmy w trybie superadministratora
					if (wersja == 2.7 && comm.pokazuj27jako26 && !comm.TrybSuperAdministrator) wersja = 2.6;
					byte transmissionType = (byte)((dataBytes[8] >> 5) & 0x7);
					bool WithEncryption = (transmissionType & 0x02) == 0x02;
					if (wersja < 2.6)
					{
						String sn = comm.NrSeryjny(dataBytes[7], dataBytes[6], dataBytes[5], dataBytes[4]);
						if (dataBytes[11] == 0x13)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytow.Count; j++)
							{
								// Unlike wczytajZTXT, the older list-1 branch here matches by
								// serial only. There is no check on byte 14, and the last match
								// found wins.
								if (comm.WpisNumeru(comm.listaOdczytow[j].ToString(), sn)) index = j;
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 1, false, reqTime);
							else
							{
								comm.listaOdczytow.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 1, false, reqTime);
							}
						}
						if (dataBytes[11] == 0x16)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytowRKR1.Count; j++)
							{
								if (comm.WpisNumeru(comm.listaOdczytowRKR1[j].ToString(), sn)) index = j;
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 2, false, reqTime);
							else
							{
								comm.listaOdczytowRKR1.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 2, false, reqTime);
							}
						}
						if (dataBytes[11] == 0x17)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytowRKR2.Count; j++)
							{
								if (comm.WpisNumeru(comm.listaOdczytowRKR2[j].ToString(), sn)) index = j;
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 3, false, reqTime);
							else
							{
								comm.listaOdczytowRKR2.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 3, false, reqTime);
							}
						}
						if (dataBytes[11] == 0x18)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytowRKR3.Count; j++)
							{
								if (comm.WpisNumeru(comm.listaOdczytowRKR3[j].ToString(), sn)) index = j;
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 4, false, reqTime);
							else
							{
								comm.listaOdczytowRKR3.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 4, false, reqTime);
							}
						}
					}//version < 2.6
					else if (wersja >= 2.6 && wersja <= 2.9)
					{
						string snHex = comm.ByteToHexWithoutSpace(subArray(dataBytes, 4, 4));
						String sn = snHex.Substring(6, 2) + snHex.Substring(4, 2) + snHex.Substring(2, 2) + snHex.Substring(0, 2);

						if (WithEncryption)
						{
							int index = -1;
							for (int j = 0; j < comm.listaOdczytow.Count; j++)
							{
								if ((comm.listaOdczytow[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[14] == comm.HexToByte(comm.listaOdczytow[j].ToString().Substring(55, 2))[0]))
								{
									index = j;
									break;
								}
							}
							if (index == -1)
								comm.DodajDoListy(sn, dataBytes, 1, false, reqTime);
							else
							{
								comm.listaOdczytow.RemoveAt(index);
								comm.DodajDoListy(sn, dataBytes, 1, false, reqTime);
							}
						}// if with encryption
						else
						{
							if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x11) ||
								(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x12) ||
								(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x31) ||
								(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x32))
							{
								int index = -1;
								for (int j = 0; j < comm.listaOdczytow.Count; j++)
								{
									if ((comm.listaOdczytow[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytow[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
									{
										index = j;
										break;
									}
								}
								if (index == -1)
									comm.DodajDoListy(sn, dataBytes, 1, false, reqTime);
								else
								{
									comm.listaOdczytow.RemoveAt(index);
									comm.DodajDoListy(sn, dataBytes, 1, false, reqTime);
								}

							}
							else
							{
								if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x13) ||
									(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x14) ||
									(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x33) ||
									(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x34))
								{
									int index = -1;
									for (int j = 0; j < comm.listaOdczytowRKR1.Count; j++)
									{
										if ((comm.listaOdczytowRKR1[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytowRKR1[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
										{
											index = j;
											break;
										}
									}
									if (index == -1)
										comm.DodajDoListy(sn, dataBytes, 2, false, reqTime);
									else
									{
										comm.listaOdczytowRKR1.RemoveAt(index);
										comm.DodajDoListy(sn, dataBytes, 2, false, reqTime);
									}

								}
								else
								{
									if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x15) ||
										(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x16) ||
										(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x35) ||
										(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x36))
									{
										int index = -1;
										for (int j = 0; j < comm.listaOdczytowRKR2.Count; j++)
										{
											if ((comm.listaOdczytowRKR2[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytowRKR2[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
											{
												index = j;
												break;
											}
										}
										if (index == -1)
											comm.DodajDoListy(sn, dataBytes, 3, false, reqTime);
										else
										{
											comm.listaOdczytowRKR2.RemoveAt(index);
											comm.DodajDoListy(sn, dataBytes, 3, false, reqTime);
										}

									}
									else
									{
										if ((dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x17) ||
											(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x18) ||
											(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x37) ||
											(dataBytes[(dataBytes[10] == 120) ? 13 : 11] == 0x38))
										{
											int index = -1;
											for (int j = 0; j < comm.listaOdczytowRKR3.Count; j++)
											{
												if ((comm.listaOdczytowRKR3[j].ToString().Substring(0, 8).CompareTo(sn) == 0) && (dataBytes[(dataBytes[10] == 120) ? 13 : 11] == comm.HexToByte(comm.listaOdczytowRKR3[j].ToString().Substring((dataBytes[10] == 120) ? 53 : 49, 2))[0]))
												{
													index = j;
													break;
												}
											}
											if (index == -1)
												comm.DodajDoListy(sn, dataBytes, 4, false, reqTime);
											else
											{
												comm.listaOdczytowRKR3.RemoveAt(index);
												comm.DodajDoListy(sn, dataBytes, 4, false, reqTime);
											}
										}
									}
								}

							}
						}//with encryption
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString(), ed("langProszeZrestartowacProgram"));
			}
			comm.OdczytZapisBufora = false;
		}


		/// <summary>
		/// Turns a 32-bit reading code back into a 16-bit value using the serial number, revision
		/// and device type. Each step is plain integer arithmetic: uint steps wrap modulo 2^32,
		/// ushort steps wrap modulo 65536, and only the low 16 bits are returned. The result
		/// depends on every input, so a wrong devRev silently gives a wrong value.
		/// </summary>
		private ushort calcControlReverse(uint control, uint sn, byte devRev, byte devType)
		{
			// obliczamy 2 najbardziej znaczace bajty numeru seryjnego

			ushort a1 = (ushort)(sn >> 16);
			// As an example, for sn 0x12345678, a1 and a2 both start as 0x1234.
			ushort a2 = a1;

			// swap 2 najbardziej znaczace bajty numeru seryjnego

			a1 <<= 8;
			// a1 becomes 0x123400, which the ushort truncates to 0x3400, and a2 becomes 0x0012.
			a2 >>= 8;

			// The two bytes are swapped, so a1 is now 0x3412. Below, a2 becomes 0x5678 ^ 0x3412 =
			// 0x626A.
			a1 |= a2;

			// obliczamy 2 najmniej znaczace bajty numeru seryjnego

			a2 = (ushort)sn;

			// XOR 2 najmniej znaczacych bajtow numeru seryjnego z zamienionymi najbardziej znaczacymi

			a2 ^= a1;

			// odejmujemy stala

			a1 = (ushort)control;

			// The mask tests bits 16 and 18 of control, and picks which constant is subtracted
			// from the low half.
			if ((control & 0x00050000) != 0)
				a1 -= 0xFA99;
			else
				a1 -= 0xE034;

			// nakladamy maske na 2 najbardziej znaczace bajty odczytu

			control &= 0xFFFF0000;
			// The low half is subtracted in 16 bits, so a borrow does not reach the upper half,
			// which the mask above keeps unchanged.
			control |= a1;

			// odejmujemy stala

			control -= 0xE7C0;

			// robimy XOR ze stala

			control ^= 0xA217F;

			// dodajemy maske dla numeru wersji i revision 
			//
			// Program for 2.9
			// 
			// FW036-Y014 2.9 <--> 2.x 	72 xx
			// FW036-Y016 2.9 <--> 3.x 	76 xx
			// FW036-Y018 2.9 <--> 4.x 	7A xx
			// FW010-MX1 5.x          	(nie dziala)
			//
			// Program for 2.6
			// 
			// FM036-X002 2.6 <--> 2.0/x	72 xx
			// FM036-X004 2.6 <--> 2.0/x	76 xx
			// FM036-X006 2.6 <--> 2.0/x	7A xx
			//
			// Program for 2.x
			//
			// FW036 X000 2.x <--> 3.x

			control += ((uint)devType << 8) + devRev;

			// odejmujemy ostatnie 2 najmniej znaczace bajty numeru seryjnego

			control -= a2;

			// zwracamy 2 najmniej znaczace bytes wyniku

			return (ushort)control;
		}


		/// <summary>
		/// Decodes the typed code with the serial from tbDecoderAllocNr. The serial is parsed as a
		/// decimal number. The button is enabled only when that box holds 8 characters.
		/// </summary>
		private void btDekodujOdczyt_Click(object sender, System.EventArgs e)
		{
			// devType is always 8. If no radio button below is checked, devRev stays 0x2A.
			byte devType = 0x08; // zakodowane na stale
			byte devRev = 0x2A; // 42 zakodowane na stale

			uint NrSeryjny = Convert.ToUInt32(tbDecoderAllocNr.Text);

			// Rev:42 - G263 wersja 2.7, podporzadkowane
			// Rev:45 - G263 wersja 2.3 CR, podporzadkowane
			// Rev:48 - G263 wersja 2.3 Y001, podporzadkowane
			// Rev:49 - G263 wersja 2.3 Y003, podporzadkowane
			//
			// Rev: 81 FM036-X002 2.x <--> 2.0/x
			// Rev: 83 FM036-X003 2.x <--> 2.0/x
			// Rev: 83 FM036-X004 2.x <--> 2.0/x
			// Rev: 83 FM036-X007 2.6CR
			// Rev: 83 FM036-X008 2.7CR
			// Rev: 81 FM036-X009 2.8CR
			// Rev: 10
			// Rev: 81 FW036-X010 2.9CR2.x
			// Rev: 10
			// Rev: 83 FW036-X011 2.9CR3.x
			// Rev: 10 
			// Rev: 83 FW036-X012 2.9CR4.x doesn't exist
			// 
			// Rev: 51 FM036-Y000, FM036-Y002(?) <--> 3.x, fw 2.0 (nowy numer)
			// Rev: 51 FM036-17TR-+GS (1,9+) fw 2.0 (stare numery seryjne) 
			// Rev: 51 FW036-Y014

			// wybor revisionu
			if (rbFW22decoder.Checked) devRev = 45;
			else if (rbFW26decoder.Checked)
			{
				// For this option, serials below 14092501 use revision 48, and all others use 49.
				if (NrSeryjny < 14092501)
					devRev = 48;
				else
					devRev = 49;
			}
			else if (rbFW26OMSdecoder.Checked) 	devRev = 81;
			else if (rbFW29OMSDecoder.Checked) 	devRev = 83;
			else if (rbFW29Decoder.Checked) 	devRev = 51;

			// odwracamy kolejnosc bajtow numeru seryjnego
			byte[] bytesNrSer;
			// For the two 2.6 options, the value from ciagPodzielnikaBCD is read least significant
			// byte first. For example, bytes 78 56 34 12 give 0x12345678.
			if (rbFW26decoder.Checked || rbFW26OMSdecoder.Checked)
			{
				bytesNrSer = comm.HexToByte(ciagPodzielnikaBCD(tbDecoderAllocNr.Text));
				NrSeryjny = (uint)(bytesNrSer[0] + (bytesNrSer[1] * 256) + (bytesNrSer[2] * 65536) + (bytesNrSer[3] * 16777216));
			}

			// An optional h or H is removed, and the code is padded to 8 hex digits and read most
			// significant byte first. For example, "h1A2B" becomes "00001A2B", which is
			// 0x00001A2B.
			string readingHex = tbDecoderCode.Text;

			// jezeli pierwszy znak jest 'h' lub 'H' to usuwamy go
			if (readingHex[0] == 'h' || readingHex[0] == 'H')
				readingHex = readingHex.Substring(1, readingHex.Length - 1);

			// uzupelniamy zerami az otrzymamy 8 znakow
			readingHex = readingHex.PadLeft(8, '0');

			byte[] bytesHexReading = comm.HexToByte(readingHex);
			uint Reading = (uint)(bytesHexReading[0] * 16777216 + bytesHexReading[1] * 65536 + bytesHexReading[2] * 256 + bytesHexReading[3]);

			ushort decodeResult = calcControlReverse(Reading, NrSeryjny, devRev, devType);
			
			// The result is shown in tenths. For example, 12345 is shown as 1234.5, with the
			// decimal separator of the current culture.
			tbReading.Text = ((double)decodeResult / 10).ToString();
		}

		private void labStronaWww_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.manufacturer.example");
		}

		private void tbDecoderAllocNr_TextChanged(object sender, System.EventArgs e)
		{
			// The box turns green at exactly 8 characters and MistyRose otherwise. The button
			// state is then refreshed, because it depends on both boxes.
			if (tbDecoderAllocNr.Text.Length == 8)
				tbDecoderAllocNr.BackColor = Color.FromArgb(192, 255, 192);
			else
				tbDecoderAllocNr.BackColor = Color.MistyRose;

			stanPrzyciskuDecode();
		}

		private void tbDecoderCode_TextChanged(object sender, System.EventArgs e)
		{
			// A code counts as usable when it is not empty and is not just the h or H prefix on
			// its own.
			bool CanBeDecoded = false;
			if (tbDecoderCode.Text.Length > 0)
			{
				if (tbDecoderCode.Text.Substring(0, 1).ToUpper() == "H")
				{
					if(tbDecoderCode.Text.Length > 1)
						CanBeDecoded = true;
				}
				else
				{
					if (tbDecoderCode.Text.Length > 0)
						CanBeDecoded = true;
				}
			}
			if (CanBeDecoded)
				tbDecoderCode.BackColor = Color.FromArgb(192, 255, 192);
			else
				tbDecoderCode.BackColor = Color.MistyRose;

			stanPrzyciskuDecode();
		}

		/// <summary>
		/// Repeats the code-box rule from tbDecoderCode_TextChanged and also requires an
		/// 8-character serial. Both TextChanged handlers call it, so the button always reflects
		/// both boxes.
		/// </summary>
		private void stanPrzyciskuDecode()
		{
			bool CanBeDecoded = false;
			if (tbDecoderCode.Text.Length > 0)
			{
				if (tbDecoderCode.Text.Substring(0, 1).ToUpper() == "H")
				{
					if(tbDecoderCode.Text.Length > 1)
						CanBeDecoded = true;
				}
				else
				{
					if (tbDecoderCode.Text.Length > 0)
						CanBeDecoded = true;
				}
			}

			if (CanBeDecoded && (tbDecoderAllocNr.Text.Length == 8))
				btDekodujOdczyt.Enabled = true;
			else
				btDekodujOdczyt.Enabled = false;
		}

		/// <summary>
		/// Setting KeyChar to 0 discards the key. Only backspace and the digits 0–9 get through.
		/// </summary>
		private void tbDecoderAllocNr_KeyPress(object sender, KeyPressEventArgs e)
		{
			// if not backspace and character is not integer then don't allow it to be input 
			if (!((e.KeyChar == (char)8) || ((e.KeyChar >= (char)48) && (e.KeyChar <= (char)57)))) 
				e.KeyChar= (char)0;
		}

		private void tbDecoderCode_KeyPress(object sender, KeyPressEventArgs e)
		{
			// backspace is always allowed
			if (!(e.KeyChar == (char)8))
			{
				// at most 8 characters unless the text starts with h or H
				if ((tbDecoderCode.Text.Length == 8) && (tbDecoderCode.Text.Substring(0, 1).ToUpper() != "H"))
					e.KeyChar = (char)0;
				else
				{
					// h or H is allowed only as the first character
					if (((e.KeyChar == (char)104) || (e.KeyChar == (char)72)) && (tbDecoderCode.Text.Length == 0))
						return;
					// The accepted characters are 0–9, A–F and a–f. Anything else is discarded.
					if (!(((e.KeyChar >= (char)48) && (e.KeyChar <= (char)57)) || ((e.KeyChar >= (char)65) && (e.KeyChar <= (char)70)) || ((e.KeyChar >= (char)97) && (e.KeyChar <= (char)102))))
						e.KeyChar = (char)0;
				}
			}
		}

		//-------------------------------------------------------------

		private void timerKolorowaniePoProgramowaniu_Tick(object sender, System.EventArgs e)
		{
			// The timer is switched off on its first tick, so the status box goes back to white
			// only once for each time the timer is enabled.
			timerKolorowaniePoProgramowaniu.Enabled = false;
			rtbStatusProgramowania.BackColor = Color.White;
		}





		//---------Logowanie odczytow do pliku, kazde x s------------------------

		private void btWlaczLog_Click(object sender, EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.DefaultExt = "csv";
			sfd.Filter = "Log file (*.csv)|*.csv|All files (*.*)|*.*";
			sfd.AddExtension = true;
			sfd.RestoreDirectory = true;
			sfd.Title = "Location for log";
			sfd.InitialDirectory = "C:/";
			sfd.OverwritePrompt = false;
			// The default name follows the pattern "Log YYYY-MM-DD  HH_mm.csv", built from the
			// current time, with two spaces before the hour.
			sfd.FileName = "Log " + 
				(DateTime.Now.Year).ToString("D2") + '-' + 
				(DateTime.Now.Month).ToString("D2") + '-' + 
				(DateTime.Now.Day).ToString("D2") + "  " +
				(DateTime.Now.Hour).ToString("D2") + '_' + 
				(DateTime.Now.Minute).ToString("D2") + ".csv";
			
			
			if (sfd.ShowDialog() == DialogResult.OK)
			{
				// Only a new file gets a header and has its path stored in tbSciezkaPlikuLoga. The
				// timer appends only to that path.
				if (!System.IO.File.Exists(sfd.FileName))
				{
					zalozPlikZKolumnami(sfd.FileName);
					tbSciezkaPlikuLoga.Text = sfd.FileName;
				}
				else
				{
					MessageBox.Show("Please specify the new filename, overvriting is not allowed", "WARNING", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			sfd.Dispose();
			sfd = null;
		}
		
		/// <summary>
		/// Writes the header row. It contains every column header except the last, each followed by
		/// the separator, and then "Log time". The encoding is code page 852 for DOS, 1250 for
		/// Windows, and UTF-16 otherwise. The file is overwritten, not appended to.
		/// </summary>
		private void zalozPlikZKolumnami(string sciezkaPliku)
		{
			string separatorWWierszu = tbSeparator.Text;

			int ileZaznaczonych = gvOdczyty.SelectedRows.Count;
			int[] zaznaczone=new int[ileZaznaczonych];
			for(int j=0;j<ileZaznaczonych;j++)
				zaznaczone[j] = gvOdczyty.SelectedRows[j].Index;
			
			string textDozapisu="";

			for(int i = 0; i < gvOdczyty.Columns.Count - 1; i++)
			{
				textDozapisu = textDozapisu + gvOdczyty.Columns[i].HeaderText + separatorWWierszu;
			}
			textDozapisu = textDozapisu +
				"Log time" +
				Environment.NewLine;
			
			System.IO.StreamWriter zapis;
			if(rbDOS.Checked)
				zapis = new System.IO.StreamWriter(sciezkaPliku, false, System.Text.Encoding.GetEncoding(852));
			else if(rbWin.Checked)
				zapis = new System.IO.StreamWriter(sciezkaPliku, false, System.Text.Encoding.GetEncoding(1250));
			else
				zapis = new System.IO.StreamWriter(sciezkaPliku, false, System.Text.Encoding.Unicode);
			
			zapis.Write(textDozapisu);
			zapis.Close();
		}

		/// <summary>
		/// Appends one line per grid row, or only per selected row when chZaznaczone is checked.
		/// Each line has every cell except the last column, with null cells left empty, and ends
		/// with the current time. The encoding is chosen from the same radio buttons as the header,
		/// so changing them between the header and later appends mixes encodings in one file.
		/// </summary>
		private void DopiszDoLoga(string sciezkaPliku)
		{
			string separatorWWierszu = tbSeparator.Text;

			int ileZaznaczonych = gvOdczyty.SelectedRows.Count;
			int[] zaznaczone = new int[ileZaznaczonych];
			for (int j = 0; j < ileZaznaczonych; j++)
				zaznaczone[j] = gvOdczyty.SelectedRows[j].Index;
			
			StringBuilder textDozapisu = new StringBuilder("");

							
			foreach(DataGridViewRow Wiersz in gvOdczyty.Rows)
			{
				if ((!chZaznaczone.Checked) || jestWZbiorze(zaznaczone, Wiersz.Index))
				{
					for (int i = 0; i < gvOdczyty.Columns.Count - 1; i++)
					{
						if (Wiersz.Cells[i].Value != null)
							textDozapisu.Append(Wiersz.Cells[i].Value.ToString());
						textDozapisu.Append(separatorWWierszu);
					}
					textDozapisu.Append(DateTime.Now.ToString() + Environment.NewLine);
				}
			}
			
			System.IO.StreamWriter zapis;
			if(rbDOS.Checked)
				zapis = new System.IO.StreamWriter(sciezkaPliku, true, System.Text.Encoding.GetEncoding(852));
			else if(rbWin.Checked)
				zapis = new System.IO.StreamWriter(sciezkaPliku, true, System.Text.Encoding.GetEncoding(1250));
			else
				zapis = new System.IO.StreamWriter(sciezkaPliku, true, System.Text.Encoding.Unicode);
			
			// With no rows, nothing is written, but the file is still opened and the label still
			// shows a new write time.
			if (textDozapisu.ToString().Length > 0)
				zapis.Write(textDozapisu.ToString());
			zapis.Close();
			labOstatniZapisLoga.Text = "Last write: " + DateTime.Now.ToLongTimeString();
		}

		private void nudInterwalLoga_ValueChanged(object sender, EventArgs e)
		{
			// The setting is in seconds and the timer works in milliseconds. For example, 2.5
			// becomes 2500.
			LogOdczytow.Interval = (int)(nudInterwalLoga.Value * 1000);
		}

		private void LogOdczytow_Tick(object sender, EventArgs e)
		{
			// Logging does nothing until btWlaczLog_Click has created the file, or after the file
			// has been removed.
			if (System.IO.File.Exists(tbSciezkaPlikuLoga.Text))
			{
				DopiszDoLoga(tbSciezkaPlikuLoga.Text);
			}
		}

		//------------------------------------------

		//---------------------------------------------------

		private void btAutoClick_Click(object sender, EventArgs e)
		{
			// The button caption itself holds the on/off state of the auto-read timer.
			if (btAutoClick.Text == "Enable")
			{
				btAutoClick.Text = "Disable";
				timerNaciskacz.Enabled = true;
			}
			else
			{
				btAutoClick.Text = "Enable";
				timerNaciskacz.Enabled = false;
			}
		}

		private void timerNaciskacz_Tick(object sender, EventArgs e)
		{
			try
			{
				// Each tick counts one automatic read and runs the IR read handler as if its
				// button were pressed. The status then shows the count and the time with
				// milliseconds, for example "#3: 12:00:01.045".
				ilosc_AutoOdczytow++;
				btOdczytIR_Click(sender, e);
			tbAutoReadStatus.Text = "#" + ilosc_AutoOdczytow.ToString() + ": " + DateTime.Now.ToLongTimeString() + "." + DateTime.Now.Millisecond.ToString("D3");
			}
			catch
			{

			}
		}

		//------------------------------------
		private void btPortRefresh_Click(object sender, System.EventArgs e)
		{
			// The port list is reloaded only while the port is closed. The first entry is then
			// selected and the list dropped down.
			if(comm.PortIsClosed())
				LoadValues();
			if (cboPort.Items.Count > 0)
			{
				cboPort.Text = cboPort.Items[0].ToString();
				cboPort.DroppedDown = true;
			}
			else
				cboPort.Text = "";
		}

		private void btPortIRRefresh_Click(object sender, System.EventArgs e)
		{
			// The IR port gets the same handling as the main port above, using its own closed-port
			// check and loader.
			if(comm.PortIRIsClosed())
				LoadValuesPortIR();
			if (cboPortIR.Items.Count > 0)
			{
				cboPortIR.Text = cboPortIR.Items[0].ToString();
				cboPortIR.DroppedDown = true;
			}
			else
				cboPortIR.Text = "";
		}

		/// <summary>
		/// Joins every column width with a trailing ";". For example, widths 100 and 80 give
		/// "100;80;".
		/// </summary>
		private string szerokosciKolumn()
		{
			StringBuilder szerokosci = new StringBuilder("");
			for (int i = 0;  i < gvOdczyty.ColumnCount;  i++)
			{
				szerokosci.Append(gvOdczyty.Columns[i].Width.ToString() + ";");
			}

			return szerokosci.ToString();
		}

		private void btZapiszKonfiguracjeSzerokosciKolumn_Click(object sender, EventArgs e)
		{
			// The widths are saved under kluczRejestru in the current user's registry, as the
			// value "columnsWidths".
			RegistryKey regOpenKey = Registry.CurrentUser.OpenSubKey(kluczRejestru, true);
			regOpenKey.SetValue("columnsWidths", szerokosciKolumn());
			regOpenKey.Close();
		}

		private void odtworzSzerokoscKolumnZRejestru()
		{
			RegistryKey regOpenKey = Registry.CurrentUser.OpenSubKey(kluczRejestru, false);
			// DomyslnaSzerokoscKolumn is the fallback. If the value is missing, GetValue returns
			// null, ToString throws, the empty catch swallows the exception, and the default is
			// then applied.
			string szerokoscKolumnOdczytanaZRejestru = DomyslnaSzerokoscKolumn;
			try
			{
				szerokoscKolumnOdczytanaZRejestru = regOpenKey.GetValue("columnsWidths").ToString();
			}
			catch{}
			regOpenKey.Close();
			ustawSzerokoscKolumn(szerokoscKolumnOdczytanaZRejestru);
		}

	}
}
