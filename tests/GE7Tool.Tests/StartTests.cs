using System.Linq;
using System.Windows.Forms;
using PCComm;
using Xunit;

namespace GE7Tool.Tests
{
	public class StartTests
	{
		[Fact]
		public void GlowneOknoMaZakladkiISiatki()
		{
			using (frmMain okno = new frmMain())
			{
				Assert.Contains(okno.tabStart, okno.tabProgram.TabPages.Cast<TabPage>());
				Assert.Equal(69, okno.gvOdczyty.ColumnCount);
				Assert.Equal(8, okno.gvLista.ColumnCount);
				Assert.Same(okno.tabOdczyt, okno.gvOdczyty.Parent);
			}
		}
	}
}
