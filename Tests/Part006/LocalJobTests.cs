/*
 * Drives the main window's private handlers and fields by name through the Ui helpers, and answers
 * each modal dialog with Answers. Answers uses its scripted replies in the order the dialogs open
 * and records each dialog in Seen. xUnit builds a new instance for every fact, so each test gets
 * its own MainForm from Ui.Open. AppState is static and shared by all the tests: the settings
 * folder, the source index, the row checks and the import stores. Dispose clears the two
 * unsaved-work flags before closing, so that closing raises no question that has no scripted
 * answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests.Part006
{
    // 006's local jobs, through the main window's own handlers.
    public class LocalJobTests : IDisposable
    {
        /// <summary>
        /// Created once per test instance, so no window state carries from one fact to the next.
        /// </summary>
        readonly MainForm form = Ui.Open();
        /// <summary>
        /// Looked up again on every access rather than cached, so it always reads the grid of the
        /// current form.
        /// </summary>
        DataGridView Grid => Ui.Grid(form);

        public void Dispose()
        {
            // A test may already have closed the window, as the settings and close-confirmation
            // tests do, so an already-disposed form is left alone.
            if (!form.IsDisposed)
            {
                // With isDirty set, closing asks a question (see the close test below); clearing
                // both flags lets Close go through without any dialog.
                Ui.SetField(form, "isDirty", false);
                Ui.SetField(form, "hasUnwrittenChanges", false);
                form.Close();
                form.Dispose();
            }
        }

        [Fact]
        public void SettingsAreSavedAtCloseAndRestoredAtStart()
        {
            // The settings file sits in AppState.SettingsFolder and is named after the form.
            string file = Path.Combine(AppState.SettingsFolder, "MainForm.settings");
            Assert.True(File.Exists(file)); // none was there at the first start: the defaults are saved
            var combo = Ui.Field<ComboBox>(form, "sourceCombo");
            combo.SelectedIndex = 2;
            Ui.Call(form, "SourceComboChanged", combo, EventArgs.Empty);
            // After clearing every row, only row 1 is ticked in the check column (cell 1), which
            // gives the expected pattern false, true, false.
            Ui.Click(form, "DeselectAllRows");
            Grid.Rows[1].Cells[1].Value = true;
            // Closing writes the file, so the SourceIndex=2 line is there right after Close.
            form.Close();
            Assert.Contains("SourceIndex=2", File.ReadAllLines(file));

            // The in-memory values are overwritten with different ones, index 0 and every row
            // ticked, so anything the second window shows can only come from the file.
            AppState.SourceIndex = 0;
            AppState.RowChecks = Enumerable.Repeat(true, AppState.MaxChannels).ToArray();
            // The folder is read before the second window is built and assigned again right after,
            // so the load at Show uses the folder the first window wrote to.
            string folder = AppState.SettingsFolder;
            using (var second = new MainForm())
            {
                AppState.SettingsFolder = folder;
                second.Show();
                // Lets the work queued by Show run before its results are checked.
                Application.DoEvents();
                Ui.Listening(second);
                Assert.Equal(2, Ui.Field<ComboBox>(second, "sourceCombo").SelectedIndex);
                Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(second.IsRowChecked).ToArray());
                second.Close();
            }
            // An unreadable file counts as none: the defaults apply and are saved again.
            File.WriteAllText(file, "SourceIndex=x");
            // A value that does not parse makes LoadFormState return false.
            Assert.False(AppState.LoadFormState(form));
        }

        [Fact]
        public void ClosingWithUnsavedWorkAsksAndCancelKeepsTheWindow()
        {
            // Setting isDirty is enough to make ConfirmClose ask before closing.
            Ui.SetField(form, "isDirty", true);
            using (var answers = new Answers(Answers.Press("Cancel")))
            {
                Ui.Click(form, "ConfirmClose");
                // Exactly one dialog opened, the close question; Cancel then leaves the window
                // open.
                Assert.Equal("PromptDialog:STRING.218844376", answers.Seen.Single());
            }
            Assert.True(form.Visible);
            // Answering No closes without saving, so the window ends up either disposed or hidden,
            // and the test accepts both.
            using (new Answers(Answers.Press("No")))
                Ui.Click(form, "ConfirmClose");
            Assert.True(form.IsDisposed || !form.Visible);
        }

        [Fact]
        public void GridHelpersSetCopyAverageAndSelect()
        {
            // currentColumn names the column that SetColumnValue writes to.
            int offset = Grid.Columns["STRING.218827360"].Index;
            Ui.SetField(form, "currentColumn", offset);
            // Rows 0 and 2 are ticked; row 1 stays unticked and must keep its value of 0.
            Ui.Click(form, "DeselectAllRows");
            Grid.Rows[0].Cells[1].Value = true;
            Grid.Rows[2].Cells[1].Value = true;
            // There are three replies for two clicks. The first click uses two of them: "abc" in
            // the input box, then OK on the warning. The second click uses the third, "4,5", which
            // is read as 4.5.
            using (var answers = new Answers(Answers.Then(f => Answers.All(f).OfType<TextBox>().Single().Text = "abc", "OK"), Answers.Press("OK"),
                Answers.Then(f => Answers.All(f).OfType<TextBox>().Single().Text = "4,5", "OK")))
            {
                Ui.Click(form, "SetColumnValue"); // not a number: a warning, nothing set
                Assert.Null(Grid.Rows[0].Cells[offset].Value as double?);
                Ui.Click(form, "SetColumnValue");
                Assert.Equal(3, answers.Seen.Count);
            }
            // The value is set only in the ticked rows 0 and 2.
            Assert.Equal(new object[] { 4.5, 0, 4.5 }, Enumerable.Range(0, 3).Select(r => Grid.Rows[r].Cells[offset].Value).ToArray());
            Ui.Click(form, "CopyColumnValues");
            // One value per line in row order; commas are turned into dots, so the check holds
            // whichever decimal separator the copy uses.
            Assert.StartsWith("4.5" + Environment.NewLine + "0" + Environment.NewLine, Clipboard.GetText().Replace(',', '.'));
            Ui.Click(form, "InvertSelection");
            // Inverting the ticks {true, false, true} gives {false, true, false}.
            Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(form.IsRowChecked).ToArray());
            Ui.Click(form, "SelectAllRows");
            // Select all ticks every one of the AppState.ChannelCount rows, not just the three
            // checked above.
            Assert.True(Enumerable.Range(0, AppState.ChannelCount).All(form.IsRowChecked));
        }

        // Copy rows leaves out the icon column, where the pass and fail icons go.
        [Fact]
        public void CopyRowsLeavesOutTheIconColumn()
        {
            Grid.Rows[0].Cells["STRING.218827401"].Value = Ui.Field<PictureBox>(form, "passIcon").Image;
            Ui.Click(form, "CopyVisibleRows");
            Assert.StartsWith("STRING.218837953STRING.218837641STRING.218837953STRING.218832767", Clipboard.GetText());
            Assert.DoesNotContain("Bitmap", Clipboard.GetText());
        }

        // The comment column takes free text (the other editable columns take numbers only).
        [Fact]
        public void CommentColumnTakesText()
        {
            using (var answers = new Answers())
            {
                // The edit goes through the grid's editing control, so EndEdit runs the cell
                // validation as a user's edit would.
                Grid.CurrentCell = Grid.Rows[0].Cells["STRING.218827439"];
                Grid.BeginEdit(false);
                Grid.EditingControl.Text = "hello";
                Assert.True(Grid.EndEdit());   // ValidateCell
                // Gives any dialog posted by the validation the chance to open before Seen is
                // checked.
                Application.DoEvents();
                Assert.Empty(answers.Seen);
            }
            Assert.Equal("hello", Grid.Rows[0].Cells["STRING.218827439"].Value);
        }

        [Fact]
        public void HelpTipsAndAboutOpen()
        {
            Ui.Click(form, "OnHelpItemClick");
            Application.DoEvents();
            // The tips window opens without blocking, so it is found among the open forms rather
            // than through Answers.
            var tips = Application.OpenForms.OfType<TipDialog>().Single();
            Assert.True(tips.Visible);
            tips.Close();
            using (var answers = new Answers())
            {
                // The about box is modal and is answered by the default reply.
                Ui.Click(form, "ShowAbout");
                Assert.Single(answers.Seen);
            }
        }

        [Fact]
        public void DialogsOpenFromTheirHandlers()
        {
            // Without the instrument the dialogs that send their value report the failure.
            string level = null;
            // Five replies for four clicks, used in the order the dialogs open. The third reply
            // reads the picker's shown level before it cancels.
            using (var answers = new Answers(Answers.Press("Cancel"), Answers.Press("Cancel"),
                Answers.Then(f => level = ((LevelPickerForm)f).valueDisplay.Text, "Cancel"), Answers.Press("OK"), Answers.Press("OK")))
            {
                Ui.Click(form, "ShowModeDialog");
                Ui.Click(form, "ShowCountDialog");
                Ui.Click(form, "OpenOptions");
                Ui.Click(form, "ApplyConfiguration");
                // The InfoDialog entry is compared whole, including its empty text after the
                // colon; every other entry is compared by type name only.
                Assert.Equal(new[] { "InfoDialog:", "OptionsDialog", "LevelPickerForm", "ValueInputDialog", "MessageBoxForm" },
                    answers.Seen.Select(s => s.StartsWith("InfoDialog") ? s : s.Split(':')[0]).ToArray());
            }
            Assert.Equal("1", level);   // no level known yet: the picker starts at 1 and shows it
        }

        [Fact]
        public void DelimitedImportReadsTheFileAndAsksForAMissingOne()
        {
            string path = Path.Combine(AppState.SettingsFolder, "import.txt");
            // The comment line and the blank line come before the three data rows, each row
            // holding three ';'-separated fields.
            File.WriteAllLines(path, new[] { "# comment", "", "1;2;3", "4;5;6", "7;8;9" });
            using (var answers = new Answers(Answers.Press("OK")))
            {
                Ui.Call(form, "ImportDelimitedFile", path);
                // One dialog opens, the import options, and OK accepts it.
                Assert.Equal("ImportOptionsDialog:Import", answers.Seen.Single());
            }
            // The file's lines were taken (the store is emptied at the end) and the import marks the window busy.
            Assert.Empty(AppState.ImportLines);
            Assert.True(Ui.Field<bool>(form, "hasUnwrittenChanges"));
            using (var answers = new Answers())
            {
                // A path that does not exist skips the options dialog and reports the problem in
                // one message box.
                Ui.Call(form, "ImportDelimitedFile", path + ".missing");
                Assert.Equal("MessageBoxForm:STRING.218837858", answers.Seen.Single());
            }
        }

        [Fact]
        public void ImportWithHeadersGoesThroughColumnPickerAndSummary()
        {
            string path = Path.Combine(AppState.SettingsFolder, "import.csv");
            // A header line followed by two data lines.
            File.WriteAllLines(path, new[] { "Name,Value", "first,1", "second,2" });
            // HandleImportClick takes the file it reads from pendingFilePath.
            Ui.SetField(form, "pendingFilePath", path);
            // button_OK confirms the column picker and OK closes the summary that follows it.
            using (var answers = new Answers(Answers.Press("button_OK"), Answers.Press("OK")))
            {
                Ui.Click(form, "HandleImportClick");
                Assert.Equal(new[] { "ColumnPickerForm", "ImportSummaryDialog" }, answers.Seen.Select(s => s.Split(':')[0]).ToArray());
            }
            // The picker kept the file's lines that have the mapped field, for the identifier (comment) column.
            Assert.Equal(3, AppState.ImportRows.Count);
            // Only one grid column is mapped, the comment column.
            Assert.Equal(new[] { Grid.Columns["STRING.218827439"].Index }, AppState.ImportColumns.ToArray());
            Assert.True(Ui.Field<bool>(form, "hasUnwrittenChanges"));
        }

        [Fact]
        public void CsvExportPicksColumnsBeforeTheFileDialog()
        {
            // The reply presses the selection form's confirming button.
            using (var answers = new Answers(Answers.Press("STRING.218832134")))
            {
                Record.Exception(() => Ui.Click(form, "OnExportToFileClick"));   // the file dialog that follows is not this test's
                Assert.Equal("ComponentSelectionForm", answers.Seen.Single().Split(':')[0]);
            }
            // With no column ticked the selection refuses OK (a warning); Cancel then writes nothing.
            using (var answers = new Answers(Answers.Then(f =>
            {
                // With every box unticked, pressing the same button brings up the warning; the
                // second button named in the reply then cancels.
                foreach (var box in Answers.All(f).OfType<CheckBox>()) box.Checked = false;
                Answers.Press("STRING.218832134")(f);
            }, "STRING.218831589")))
            {
                // The false result means nothing was written.
                Assert.False((bool)Ui.Call(form, "ExportToFile"));
                // Seen[1] is the warning, which opened while the selection form was still up.
                Assert.Equal("MessageBoxForm", answers.Seen[1].Split(':')[0]);
            }
        }
    }
}
