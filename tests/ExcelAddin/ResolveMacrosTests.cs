/*
 * Checks that the add-in's fix-links ribbon button strips the quoted workbook prefix from RLTKData
 * and RtApiPos calls in the active sheet, leaves an unprefixed call unchanged, and reports both
 * counts in the status bar. The button is a private field of AddinModule, read by reflection and
 * clicked with HostApplication set to a new Excel instance.
 */
using System.Reflection;
using AddinExpress.MSO;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Program.Tests.ExcelAddin
{
    public class ResolveMacrosTests
    {
        [Fact]
        public void ResolveMacrosStripsTheWorkbookPrefixFromRltkAndRtApiCalls()
        {
            var app = new Excel.Application();
            var sh = (Excel.Worksheet)app.ActiveSheet;
            sh.Cells[1, 1].Formula = "='Book1.xla'!RLTKData(\"IBM\",\"LAST\")";
            sh.Cells[2, 1].Formula = "=IFERROR('ApiProxy.xll'!RtApiPos(\"IBM\",20797,\"A\"),\"\")";
            sh.Cells[3, 1].Formula = "=RLTKData(\"F\",\"LAST\")";
            var module = new LorvoRix.AddinModule { HostApplication = app };

            var button = (ADXRibbonButton)typeof(LorvoRix.AddinModule)
                .GetField("rib_btnFixLinks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
            button.PerformClick();

            Assert.Equal("=RLTKData(\"IBM\",\"LAST\")", (string)sh.Cells[1, 1].Formula);
            Assert.Equal("=IFERROR(RtApiPos(\"IBM\",20797,\"A\"),\"\")", (string)sh.Cells[2, 1].Formula);
            Assert.Equal("=RLTKData(\"F\",\"LAST\")", (string)sh.Cells[3, 1].Formula);
            // A1 and A2 count as resolved, A3 as already resolved.
            Assert.Contains("2 formulas resolved, 1 already resolved", (string)app.StatusBar);
        }
    }
}
