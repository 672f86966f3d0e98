/*
 * Checks the GE7Tool.lang translation table against the sources: it finds the src folder, loads
 * the table keyed by its first column, and uses regular expressions to collect keys passed to
 * ed("...") in source text. One test needs every used key to have text in all eight languages. The
 * other needs the distinct header keys of a grid to give distinct texts in each language.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace GE7Tool.Tests
{
	public class TlumaczeniaTests
	{
		static string KatalogSrc()
		{
			DirectoryInfo d = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
			while (!Directory.Exists(Path.Combine(d.FullName, "src"))) d = d.Parent;
			return Path.Combine(d.FullName, "src");
		}

		// klucz -> teksty pl, en, it, fr, es, cz, tur, slo
		static Dictionary<string, string[]> Plik()
		{
			// Skip(1) drops the header row, and each row is padded to eight texts with empty
			// strings, so a missing tab counts as a missing translation; a repeated key makes
			// ToDictionary throw.
			return File.ReadAllLines(Path.Combine(KatalogSrc(), "GE7Tool.lang"), Encoding.UTF8).Skip(1)
				.Select(l => l.Split('\t')).ToDictionary(p => p[0], p => Enumerable.Range(1, 8)
				.Select(j => j < p.Length ? p[j] : "").ToArray());
		}

		static string Zrodla(string wzorzec)
		{
			return string.Join("\n", Directory.GetFiles(KatalogSrc(), wzorzec, SearchOption.AllDirectories).Select(File.ReadAllText));
		}

		[Fact]
		public void KazdyKluczMaTekstWeWszystkichJezykach()
		{
			Dictionary<string, string[]> plik = Plik();
			string[] braki = Regex.Matches(Zrodla("*.cs"), "\\bed\\(\"([^\"]+)\"\\)").Cast<Match>().Select(m => m.Groups[1].Value)
				.Distinct().Where(k => !plik.ContainsKey(k) || plik[k].Any(t => t.Length == 0)).ToArray();
			Assert.Empty(braki);
		}

		// naglowki siatek: kolumny gvOdczyty sa kolumnami DataTable, gvOdczytIR szuka kolumn po tekscie naglowka
		[Theory]
		[InlineData("gvOdczyty")]
		[InlineData("gvOdczytIR")]
		public void RozneKluczeNaglowkowMajaRozneTeksty(string siatka)
		{
			Dictionary<string, string[]> plik = Plik();
			string[] klucze = Regex.Matches(Zrodla("frmMain.Jezyk.cs"), siatka + "\\.Columns\\[\\w+\\]\\.HeaderText = this\\.ed\\(\"([^\"]+)\"\\)")
				.Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToArray();
			Assert.True(klucze.Length > 60);
			for (int j = 0; j < 8; j++)
				Assert.Equal(klucze.Length, klucze.Select(k => plik[k][j]).Distinct().Count());
		}
	}
}
