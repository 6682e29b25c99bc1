extern alias legend;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using legend::Legend_Operator_Mode;
using Xunit;

namespace Tests.LorleRix
{
    // 002's files inside Legend_Operator_Mode: its project file on 004's hub list.
    // 002's classes are reached by name in the program's assembly (other programs of the suite have a MainForm too).
    public class LorleRixTests
    {
        static readonly Assembly Legend = typeof(frmMain).Assembly;

        // 002's project file under the stand-in's texts: the block marks and keys that Settings.LoadSections reads.
        static string Line(int id, string value = null) => "STRING." + id + (value == null ? "" : "=" + value) + "\n";

        [Fact]
        public void ProjectFileOf002LoadsIntoTheProgramsHubs()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lorlerix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "STRING.-154173645"), Line(-154173659) + Line(-154173560, "HUB7") +
                Line(-154173566, "/dev/ttyUSB-none") + Line(-154173520, "2") + Line(-154173525, "12") + Line(-154173861, "SAT2") + Line(-154174558));
            try
            {
                Global.Hubs = new List<Hubs_Satellites.t_Hub>();   // as frmHardware's Cancel does
                Assert.True((bool)Legend.GetType("Settings", true).GetMethod("ge").Invoke(null, new object[] { folder }));
                var hub = Assert.Single(Global.Hubs);
                Assert.Equal("HUB7", hub.SN);
                Assert.Equal("/dev/ttyUSB-none", hub.port);
                Assert.Equal("SAT2", Assert.Single(hub.Satellites).SerialNumber);
                Assert.Equal(12, new Hubs_Satellites().Hubs_GetTotalNumFibers());
            }
            finally
            {
                Global.Hubs.Clear();
                Directory.Delete(folder, true);
            }
        }
    }
}
