using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests.Part006
{
    // 006's start: the main window opens with the grid of the default edition, its menus and buttons.
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowOpensWithGridMenusAndButtons()
        {
            using (var form = Ui.Open())
            {
                var grid = Find<DataGridView>(form, "dataGrid");
                // The default edition (Options) has Number, Selected, RawValue, Offset, Status1, Comment and Icon.
                Assert.Equal(new[] { "STRING.218827188", "STRING.218827152", "STRING.218827270", "STRING.218827360", "STRING.218827356", "STRING.218827439", "STRING.218827401" },
                    grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray());
                Assert.Equal(AppState.ChannelCount, grid.Rows.Count);
                Assert.True((bool)grid.Rows[0].Cells[1].Value);
                Assert.True(grid.Visible && grid.Width > 0 && grid.Height > 0);
                var menu = Find<MenuStrip>(form, "mainMenu");
                Assert.Equal(4, menu.Items.Count);
                Assert.True(Find<GroupBox>(form, "optionsGroup").Visible);
                Assert.True(Find<Button>(form, "measureButton").Visible);
                form.Close();
            }
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
