/*
 * Exercises the add-in's sheet builders and its symbol-list file helper. The market data and
 * historic data tests set the static setup objects the dialogs would leave, select an anchor cell
 * in a new Excel instance and call CreateExcelSheet. Cell-by-cell assertions then check the labels
 * and the RLTKData or RLTkHist formulas written from that anchor. The last test writes a list with
 * a duplicate to a temporary .slf file and reads it back.
 */
using System.Collections.Generic;
using System.IO;
using LorvoRix;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Program.Tests.ExcelAddin
{
    public class SheetSetupTests
    {
        [Fact]
        public void TheMarketDataSetupWritesAQuoteFormulaForEachSymbolAndField()
        {
            // As the Setup Market Data dialog leaves it: symbols across, fields down, no cell references.
            SetupMarketData.setup = new SetupMarketDataCache
            {
                SymbolList = { "IBM", "MSFT" },
                FieldsList = { "TRDPRC_1", "BID" },
                OrientationType = Orient.HORIZONTAL,
                bUseCellReference = false,
            };
            var app = new Excel.Application();
            var sh = (Excel.Worksheet)app.ActiveSheet;
            // The selection is the anchor. From B3, the symbols go across row 3 from column C and
            // the fields go down column B from row 4.
            app.Selection = sh.Cells[3, 2];
            Excel._Application host = app;

            // CreateExcelSheet reports success with true.
            Assert.True(new livequote().CreateExcelSheet(ref host));

            // The corner cell B3 stays empty.
            Assert.Equal(new[] { "", "IBM", "MSFT" }, new string[] { sh.Cells[3, 2].Formula, sh.Cells[3, 3].Formula, sh.Cells[3, 4].Formula });
            Assert.Equal(new[] { "TRDPRC_1", "=RLTKData(\"IBM\",\"TRDPRC_1\")", "=RLTKData(\"MSFT\",\"TRDPRC_1\")" },
                new string[] { sh.Cells[4, 2].Formula, sh.Cells[4, 3].Formula, sh.Cells[4, 4].Formula });
            Assert.Equal(new[] { "BID", "=RLTKData(\"IBM\",\"BID\")", "=RLTKData(\"MSFT\",\"BID\")" },
                new string[] { sh.Cells[5, 2].Formula, sh.Cells[5, 3].Formula, sh.Cells[5, 4].Formula });
            Assert.True((bool)sh.Cells[3, 4].Font.Bold);
            // Row 6 is empty, so only the two fields got rows.
            Assert.Equal("", sh.Cells[6, 2].Formula);
        }

        [Fact]
        public void TheHistoricDataSetupWritesABlockPerSymbolWithKeysAndHistoryFormulas()
        {
            // As the Setup Historic Data dialog leaves it: daily bars, two rows, newest first.
            SetupHistoricData.setup = new SetupHistoricDataCache
            {
                SymbolList = { "IBM" },
                ColumnList = new List<string> { "Date", "Close" },
                DaysBack = 2,
                RowsToShow = 2,
                nTotalRawRows = 2,
                SortKey = "Descending Order",
            };
            var app = new Excel.Application();
            var sh = (Excel.Worksheet)app.ActiveSheet;
            // From the B2 anchor come the symbol line, then the column keys in row 3, then
            // RowsToShow rows of data.
            app.Selection = sh.Cells[2, 2];
            Excel._Application host = app;

            Assert.True(new chart().CreateExcelSheet(ref host));

            // The description formula refers to the symbol in C2 by its absolute address R2C3.
            Assert.Equal(new[] { "Symbol:", "IBM", "=RLTKData(R2C3,\"SYMBOL_DESC\")" }, new string[] { sh.Cells[2, 2].Formula, sh.Cells[2, 3].Formula, sh.Cells[2, 4].Formula });
            Assert.Equal(new[] { "Key", "Date", "Close" }, new string[] { sh.Cells[3, 2].Formula, sh.Cells[3, 3].Formula, sh.Cells[3, 4].Formula });
            // Keys count down from 2 to 1 because the sort is descending, and row 6 stays empty
            // after the two rows.
            Assert.Equal(new[] { "2", "1", "" }, new string[] { sh.Cells[4, 2].Formula, sh.Cells[5, 2].Formula, sh.Cells[6, 2].Formula });
            // All four data cells share one formula text: each takes its column key from row 3
            // (R3C) and its row key from column B (RC2).
            const string hist = "=RLTkHist(R2C3, R3C, \"Daily1\", \"0\", RC2, \"2\", \"2\", \"True\", \"False\", \"False\", \"9:30\", \"15:30\", \"False\")";
            foreach (var cell in new[] { sh.Cells[4, 3], sh.Cells[4, 4], sh.Cells[5, 3], sh.Cells[5, 4] })
                Assert.Equal(hist, (string)cell.Formula);
            // The Date column gets a date number format.
            Assert.Equal("MM/DD/YYYY", (string)sh.Cells[5, 3].NumberFormat);
        }

        [Fact]
        public void ASymbolListIsSavedToAnSlfFileAndLoadedBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "ExcelAddinTests.slf");
            var symbols = new List<string> { "IBM", "MSFT", "IBM" };

            // The list is passed by ref.
            FileUtil.Instance.SaveToFile(path, ref symbols);

            // The file begins with a Title line and keeps the duplicate IBM.
            Assert.Equal(new[] { "Title", "IBM", "MSFT", "IBM" }, File.ReadAllLines(path));
            // Reading skips the title and drops the repeated IBM, keeping first-seen order.
            Assert.Equal(new[] { "IBM", "MSFT" }, FileUtil.Instance.ReadCustomFile(path));
            File.Delete(path);
        }
    }
}
