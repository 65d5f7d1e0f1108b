/*
 * Tests two forms of the quick start sample. Form2 is driven through its controls and applied; the
 * saved values are checked in the ApiTestSettings section of api.ini, and a second Form2 must show
 * them again. Form1 must list one item for every concrete Example subclass in the assembly, each
 * showing its category, table and description. Permissions are granted only for the Form1 test and
 * refused again in its finally block.
 */
using System.Linq;
using System.Windows.Forms;
using MitaTia.Api.Application;
using MitaTia.Api.ClientAdapter;
using MitaTia.Api.Domain.Order;
using MitaTiaApiQuickStart;
using MitaTiaApiQuickStart.Examples;
using Xunit;

namespace Program.Tests.QuickStart
{
    public class QuickStartTests
    {
        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void Form2SavesTheSettingsToApiIniAndReadsThemBack()
        {
            var form = new Form2();
            // Apply is a button click, which needs the form on screen.
            form.Show();
            var symbol = Find<ComboBox>(form, "cfgSymbolCombo");
            // FindStringExact gives the index of the item with exactly this text; if there is none
            // it returns -1, which leaves nothing selected.
            symbol.SelectedIndex = symbol.FindStringExact("LULU");
            var side = Find<ComboBox>(form, "cmbSide1");
            side.SelectedIndex = side.FindStringExact("SELL");
            Find<NumericUpDown>(form, "numQty1").Value = 700;
            Find<NumericUpDown>(form, "cfgPriceNumeric").Value = 12.34m;
            Find<CheckBox>(form, "checkClaimRqd").Checked = true;
            Find<Button>(form, "btnApply").PerformClick();
            // Applying saves the settings and disposes the form.
            Assert.True(form.IsDisposed);

            var ini = new ConfigSection("ApiTestSettings", "api.ini");
            Assert.Equal("LULU", ini.GetValue("DEFAULT_SYMBOL1", null));
            // The side is saved as the number of the BuySell value, not its name.
            Assert.Equal(((int)OrderBuilder.BuySell.SELL).ToString(), ini.GetValue("BUY_SELL1", null));
            Assert.Equal("700", ini.GetValue("DEFAULT_VOLUME1", null));
            // The expected price text uses the current culture's double format.
            Assert.Equal(12.34.ToString(), ini.GetValue("DEFAULT_PRICE", null));
            // A ticked box is saved as 1.
            Assert.Equal("1", ini.GetValue("CLAIM_REQUIRED", null));

            using (var again = new Form2())
            {
                again.Show();
                Assert.Equal("LULU", Find<ComboBox>(again, "cfgSymbolCombo").Text);
                Assert.Equal("SELL", Find<ComboBox>(again, "cmbSide1").Text);
                Assert.Equal(700, Find<NumericUpDown>(again, "numQty1").Value);
                Assert.Equal(12.34m, Find<NumericUpDown>(again, "cfgPriceNumeric").Value);
                Assert.True(Find<CheckBox>(again, "checkClaimRqd").Checked);
            }
        }

        [Fact]
        public void Form1ListsEveryExampleWithItsCategoryTableAndDescription()
        {
            TestPerms.GrantAll();
            try
            {
                using (var app = new ClientAdapterToolkitApp())
                using (var form = new Form1(app))
                {
                    var items = Find<ListView>(form, "lvExamples").Items.Cast<ListViewItem>().ToList();
                    var examples = typeof(Example).Assembly.GetTypes()
                        .Where(t => t.IsSubclassOf(typeof(Example)) && !t.IsAbstract).Select(t => t.Name).OrderBy(n => n);

                    // The 29 items split into 18 MarketData and 11 OrderEntry, checked below, so
                    // every example falls in one of those two categories.
                    Assert.Equal(29, items.Count);
                    // Each item's Tag is its Example instance. Equal sorted lists of type names
                    // mean no example is missing or listed twice.
                    Assert.Equal(examples, items.Select(i => i.Tag.GetType().Name).OrderBy(n => n));
                    foreach (var item in items)
                    {
                        var ex = (Example)item.Tag;
                        // SubItems begin with the item's own text, so the three columns are
                        // category, table and description.
                        Assert.Equal(new[] { ex.Category.ToString(), ex.Table, ex.Description }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                    }
                    Assert.Equal(18, items.Count(i => i.Text == "MarketData"));
                    Assert.Equal(11, items.Count(i => i.Text == "OrderEntry"));
                }
            }
            finally
            {
                TestPerms.Refuse();
            }
        }
    }
}
