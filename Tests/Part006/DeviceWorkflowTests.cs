using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests.Part006
{
    // The device workflows against the stand-in instrument, which answers every command with the
    // reply marker: each goes as far as the commands the code names.
    public class DeviceWorkflowTests : IDisposable
    {
        readonly HubDevice device = HubDevice.Instrument(StringTable.Get(218838722));
        readonly MainForm form;

        public DeviceWorkflowTests()
        {
            AppState.PortName = device.PortName;
            try { form = Ui.Open(device.PortName); }
            finally { AppState.PortName = null; }
        }

        public void Dispose()
        {
            form.Close();
            AppState.Device.Close();
            device.Dispose();
        }

        [Fact]
        public void ProbeListeningModeAndDeviceValueReachTheInstrument()
        {
            Assert.True(AppState.Device.IsOpen);
            var listen = Ui.Field<CheckBox>(form, "continuousCheckBox");
            using (var answers = new Answers())
            {
                listen.Checked = true; // OnSerialModeChanged
                Assert.True(AppState.AutoListen && AppState.Device.IsListening());
                listen.Checked = false;
                Assert.False(AppState.AutoListen || AppState.Device.IsListening());
                Assert.Empty(answers.Seen);
            }
            using (new Answers(Answers.Then(f => Answers.All(f).OfType<NumericUpDown>().Single().Value = 7, "OK")))
                Ui.Click(form, "ApplyConfiguration");
            Assert.Equal(7, AppState.FirmwareVersion);
            Assert.Equal("7", Ui.Field<Button>(form, "currentValueButton").Text);
            Assert.Equal(StringTable.Get(218834212) + StringTable.Get(218873086) + StringTable.Get(218873057) + StringTable.Get(218873031) + StringTable.Get(218844844) + "7", device.Recorded);
        }

        [Fact]
        public void WorkflowsStopWhereTheCodeNeedsWhatThisPartLacks()
        {
            AppState.FirmwareVersion = -1;
            // handler -> the windows it showed, then the missing column it stopped at (if any)
            var expected = new Dictionary<string, string>
            {
                ["OnMeasureClick"] = "|",                                  // measure: AppState.PrepareRun (measurement step) fails
                ["OnResetTrimsClick"] = "STRING.218856205|Trim",           // trims reset
                ["OnReadTrimsClick"] = "STRING.218856416|",                // trims read: ReadTrims fails, the closing notice
                ["OnWriteTrimsClick"] = "|Trim",                           // trims write
                ["HandleRunClick"] = "|Result",                            // gain
                ["CalculateClick"] = "|ResultA",                           // gain ratio
                ["ApplyOffsetClick"] = "|ResultA",                         // offsets
                ["ConfirmResetOffsetsClick"] = "STRING.218856205|ResultA", // reset offsets
                ["ApplyRangeCorrectionClick"] = "|ResultA",                // range correction
                ["ClearResultsClick"] = "STRING.218856205|Status",         // per-channel clear (sends its reset first)
                ["RunSelected"] = "STRING.218856205|Status",
                ["RunUpdateQuery"] = "STRING.218856186|",                  // per-channel reload: refused below the minimum level
                ["ClearMarkedRows"] = "STRING.218856186|",                 // device count gate
                ["ExportResults"] = "STRING.218856186|",                   // point count gate
                ["RunFactorCalibration"] = "STRING.218856186|",            // factor calibration: point count gate
                ["ValidateAndCompareTriple"] = "|ValueA",                  // verification
                ["ValidateRangeColumn"] = "|RangeValue",
                ["ValidateFactorColumn"] = "|Factor",
                ["ValidateZeroAndCompare"] = "|ZeroA",
                ["RunMeasurement"] = "STRING.218841311|",                  // stability: needs the option box ticked
                ["ShowReportForm"] = "STRING.218837858|",                  // ReportForm: AppConfig.ItemCount() finds nothing
            };
            foreach (var job in expected)
            {
                string stop = string.Empty;
                using (var answers = new Answers(Enumerable.Repeat(Answers.Press("Yes"), 1).Concat(Enumerable.Repeat(Answers.Press("OK"), 5)).Select(a => (Action<Form>)(f =>
                {
                    if (Answers.All(f).OfType<Button>().Any(b => b.Text == "Yes")) Answers.Press("Yes")(f); else Answers.Press("OK")(f);
                })).ToArray()))
                {
                    try { Ui.Click(form, job.Key); }
                    catch (KeyNotFoundException e) { stop = e.Message.Split('\'')[1]; }
                    Assert.Equal(job.Value, string.Join(",", answers.Seen.Select(s => s.Split(':')[1])) + "|" + stop);
                }
            }
            // The per-channel clear sent its channel-1 reset before it stopped.
            Assert.Contains(StringTable.Get(218852882), device.Recorded);
            // Once Options… has sent a level and stored it, the reload sends one command per channel, then
            // AppState.Reload sends nothing and the closing notice shows.
            using (var answers = new Answers(Answers.Press("button_OK"), Answers.Press("Yes"), Answers.Press("OK")))
            {
                Ui.Click(form, "OpenOptions");
                Ui.Click(form, "RunUpdateQuery");
                Assert.Equal(new[] { "LevelPickerForm", "STRING.218846029", "STRING.218845451" }, answers.Seen.Select(s => s.Split(':')[s.StartsWith("Level") ? 0 : 1]).ToArray());
            }
            Assert.Equal(1, AppState.FirmwareVersion);
            Assert.Equal(AppState.ChannelCount, device.Recorded.Split(new[] { StringTable.Get(218846112) }, StringSplitOptions.None).Length - 1);
        }
    }
}
