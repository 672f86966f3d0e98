/*
 * Base for the window tests: each derived class gets its own registry subkey and temp folder from
 * a name suffix; both are reset in the constructor and removed in Dispose. Tests queue answers
 * with Odpowiedz, Zaloguj or Wybierz before the action that opens a modal; Odpowiadaj, driven by
 * Application.Idle and a 10 ms timer, passes each newly visible modal once to Reaguj, which runs
 * the next queued answer or sets OK. Czekaj pumps messages while it polls, so timers and dialogs
 * keep running during a wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	// Wspólna oprawa testów okna programu: własny klucz rejestru i folder, okna modalne (komunikaty, dialogi plików Mono)
	// obsługuje kolejka odpowiedzi z Application.Idle i z timera (Idle nie przychodzi w oknach otwartych w czasie DoEvents).
	public abstract class Okno : IDisposable
	{
		protected readonly string Klucz, folder;
		protected readonly frmMain okno;
		/// <summary>
		/// Answers are used first in, first out, one for each modal in the order the modals appear.
		/// </summary>
		protected readonly Queue<Action<Form>> odpowiedzi = new Queue<Action<Form>>();
		protected readonly List<string> komunikaty = new List<string>();
		readonly List<frmMain> okna = new List<frmMain>();
		/// <summary>
		/// HashSet.Add returns false for a form already seen, so a modal still visible on a later
		/// tick is not answered twice.
		/// </summary>
		readonly HashSet<Form> obsluzone = new HashSet<Form>();
		readonly System.Windows.Forms.Timer odpowiadacz = new System.Windows.Forms.Timer { Interval = 10 };

		protected Okno(string nazwa, bool glowne = true)
		{
			Klucz = @"Software\GE7ToolTest" + nazwa;
			// The folder path ends with a separator.
			folder = Path.Combine(Path.GetTempPath(), "GE7ToolTest" + nazwa) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(folder);
			// okno plików Mono zaczyna w ostatnim folderze, często "Desktop://", i odmawia, gdy ~/Desktop nie istnieje
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
			// With false, a missing key does not throw, and leftovers from an earlier run are
			// removed.
			Registry.CurrentUser.DeleteSubKeyTree(Klucz, false);
			// "LastOpenedPort=" stores an empty string, because Rejestr splits at the first '='.
			Rejestr("language=pl", "LastOpenedPort=", "LastOpenedIRPort=", "LastCPExportSelected=1250", "UserManagement=0");
			// Passing false leaves okno null, and the derived class creates its windows with
			// NoweOkno.
			if (glowne) okno = NoweOkno();
			Application.Idle += Odpowiadaj;
			odpowiadacz.Tick += Odpowiadaj;
			odpowiadacz.Start();
		}

		public virtual void Dispose()
		{
			// The timer and the Idle handler are detached before the windows are disposed.
			odpowiadacz.Dispose();
			Application.Idle -= Odpowiadaj;
			okna.ForEach(o => o.Dispose());
			Registry.CurrentUser.DeleteSubKeyTree(Klucz, false);
			Directory.Delete(folder, true);
		}

		protected frmMain NoweOkno()
		{
			frmMain nowe = new frmMain();
			// Set right after construction, before Show, so the window uses the test key.
			nowe.kluczRejestru = Klucz;
			okna.Add(nowe);
			return nowe;
		}

		// wartości "nazwa=wartość"
		protected void Rejestr(params string[] wartosci)
		{
			// Splits at the first '=', so a value may itself contain '='; a string without '='
			// throws ArgumentOutOfRangeException.
			using (RegistryKey klucz = Registry.CurrentUser.CreateSubKey(Klucz))
				foreach (string wartosc in wartosci)
					klucz.SetValue(wartosc.Remove(wartosc.IndexOf('=')), wartosc.Substring(wartosc.IndexOf('=') + 1));
		}

		void Odpowiadaj(object sender, EventArgs e)
		{
			// ToList copies the matching forms first, because answering can close forms and change
			// OpenForms while it is being read.
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && obsluzone.Add(f)).ToList())
				Reaguj(f);
		}

		protected virtual void Reaguj(Form f)
		{
			// Reads the private msgbox_text field by reflection; forms without that field give
			// null and add nothing to komunikaty.
			FieldInfo tekst = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			if (tekst != null) komunikaty.Add((string)tekst.GetValue(f));
			if (odpowiedzi.Count > 0) odpowiedzi.Dequeue()(f);
			else f.DialogResult = DialogResult.OK;
		}

		protected void Odpowiedz(params DialogResult[] wyniki)
		{
			foreach (DialogResult wynik in wyniki) odpowiedzi.Enqueue(f => f.DialogResult = wynik);
		}

		protected void Zaloguj(string uzytkownik, string haslo)
		{
			odpowiedzi.Enqueue(f =>
			{
				// The cast throws InvalidCastException if the next modal is not the login form.
				Logowanie logowanie = (Logowanie)f;
				logowanie.cbUzytkownik.Text = uzytkownik;
				logowanie.tbHaslo.Text = haslo;
				logowanie.btOK.PerformClick();
			});
		}

		// Odpowiedź dla okna plików Mono: wybiera rodzaj pliku (od 1), wchodzi do folderu i wpisuje ścieżkę, naciskając Otwórz/Zapisz.
		protected void Wybierz(string sciezka, int rodzaj = 0)
		{
			odpowiedzi.Enqueue(f =>
			{
				// Searches all nested controls for exact ComboBox instances; the editable DropDown
				// box is the name field and the other one is the file type.
				ComboBox[] pola = Potomkowie(f).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
				ComboBox nazwa = pola.First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
				if (rodzaj > 0) pola.First(c => c != nazwa).SelectedIndex = rodzaj - 1;
				// The folder is entered and accepted first to move into it, then the full path is
				// entered and accepted to confirm the file.
				nazwa.Text = Path.GetDirectoryName(sciezka);
				((Button)f.AcceptButton).PerformClick();
				nazwa.Text = sciezka;
				((Button)f.AcceptButton).PerformClick();
			});
		}

		static IEnumerable<Control> Potomkowie(Control c)
		{
			return c.Controls.Cast<Control>().SelectMany(d => new[] { d }.Concat(Potomkowie(d)));
		}

		protected string Plik(string nazwa, string tresc, Encoding kodowanie = null)
		{
			string sciezka = Path.Combine(folder, nazwa);
			// Encoding.GetBytes adds no byte order mark, so the default UTF-8 file has none.
			File.WriteAllBytes(sciezka, (kodowanie ?? Encoding.UTF8).GetBytes(tresc));
			return sciezka;
		}

		protected void Start(TabPage zakladka)
		{
			okno.Show();
			okno.blokadaProgramu = false;
			okno.tabProgram.SelectedTab = zakladka;
		}

		protected static void Czekaj(Func<bool> warunek)
		{
			// Checks every 20 ms for up to 10 s and pumps messages between checks; the final
			// assertion checks the condition once more, so a timeout fails the test.
			for (DateTime koniec = DateTime.Now.AddSeconds(10); !warunek() && DateTime.Now < koniec; Thread.Sleep(20))
				Application.DoEvents();
			Assert.True(warunek());
		}
	}
}
