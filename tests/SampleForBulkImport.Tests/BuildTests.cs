/*
 * Opens the import form through FormDriver and checks what it shows at start and after choosing
 * salary. It then checks the messages the import button gives as each required input is filled in.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SampleForBulkImport.Tests
{
    [Collection("Site")]
    public class BuildTests
    {
        public BuildTests(TestSite site) { }

        /// <summary>
        /// Compares the texts the combo displays, through GetItemText, rather than the item
        /// objects, so bound items are checked as the user sees them.
        /// </summary>
        static string[] Items(ComboBox combo) => combo.Items.Cast<object>().Select(combo.GetItemText).ToArray();

        [Fact]
        public void FormStartsWithYearsMonthsQuartersAndVersion()
        {
            using (var ui = new FormDriver())
            {
                var version = FileVersionInfo.GetVersionInfo(typeof(FinacleImport).Assembly.Location).FileVersion;
                Assert.Equal("VALLARA Bulk Import - Version " + version, ui.Invoke(() => ui.Form.Text));
                var years = ui.Get<ComboBox>("cmbFinYear");
                Assert.Equal(new[] { "2019-20", "2018-19", "2017-18", "2016-17", "2015-16" }, ui.Invoke(() => Items(years)));
                Assert.Equal("2019-20", ui.Invoke(() => years.Text));
                var month = ui.Get<ComboBox>("cmbMonth");
                Assert.Equal(0, ui.Invoke(() => month.SelectedIndex));
                Assert.Equal("0", ui.Invoke(() => month.SelectedValue.ToString()));

                ui.Choose("rbtnSalary");
                Assert.Equal("Quarter", ui.Invoke(() => ui.Get<Label>("lblMonth").Text));
                Assert.Equal(new[] { "Select", "Quarter1", "Quarter2", "Quarter3", "Quarter4" }, ui.Invoke(() => Items(month)));
            }
        }

        [Fact]
        public void ImportDataAsksForMonthThenFile()
        {
            using (var ui = new FormDriver())
            {
                var box = ui.ClickImport();
                // If no message box came up, box is null, so the assertion fails on the text
                // instead of throwing.
                Assert.Equal("Select Month.", box?.Text);
                ui.Close(box);
                // Moving off index 0, the start selection, gets past the month check, so the next
                // prompt is the one for the file.
                ui.Select("cmbMonth", 1);
                box = ui.ClickImport();
                Assert.Equal("Select a File to Import.", box?.Text);
                ui.Close(box);
            }
        }
    }
}
