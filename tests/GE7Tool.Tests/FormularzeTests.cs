/*
 * Checks that the search window moves the grid's current cell to the next matching cell and wraps
 * from the last row back to the top. The assembly attribute makes all tests in the project run one
 * after another.
 */
using PCComm;
using Xunit;

// Mono WinForms (libgdiplus) pada, gdy okna powstają równolegle w kilku wątkach.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GE7Tool.Tests
{
	public class FormularzeTests
	{
		[Fact]
		public void WyszukiwanieZnajdujeKolejnaKomorkeZZawijaniem()
		{
			using (frmMain frm = new frmMain())
			{
				frm.gvLista.Rows.Add("W1", "11111111", "CW", "Polna", "1", "Kowal", "Jan", "Opole");
				frm.gvLista.Rows.Add("W2", "22222222", "ZW", "Leśna", "2", "Kowalska", "Ewa", "Nysa");
				// Starting at column 5 of the last row, the next match for "kowal" is only found
				// by wrapping to row 0.
				frm.gvLista.CurrentCell = frm.gvLista[5, 1];
				using (formWyszukiwanie okno = new formWyszukiwanie(frm, frm.gvLista))
				{
					okno.Show();
					okno.tbSzukaj.Text = "kowal";
					okno.btSzukaj.PerformClick();
					Assert.Equal(0, frm.gvLista.CurrentCell.RowIndex);
					Assert.Equal(5, frm.gvLista.CurrentCell.ColumnIndex);
				}
			}
		}
	}
}
