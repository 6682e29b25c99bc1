/*
 * Exercises the hardware dialog, frmHardware, and its hub picker, frmHubsList, by calling their
 * handlers and then checking Global.Hubs, the satellite tree and the saved project. Most tests go
 * through WithDialog, which gives each run a fresh temporary data folder and its own list of the
 * given hubs, then disposes the form and empties Global.Hubs so no test sees another's hubs. Hub
 * builds hub records with numbered satellites, Describe reduces Global.Hubs to a comparable
 * string, and Choose answers the picker when ui.OnForm hands it over. The Add All test instead
 * goes through Program.Start and the F10 button, as a user would.
 */
extern alias legend;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using legend::Legend_Operator_Mode;
using Xunit;

namespace Tests.LegendOperatorMode
{
    // Configure Hardware (F10 → frmHardware): Add All, Add Hub, Replace, Delete, OK, Cancel.
    public class HardwareTests
    {
        /// <summary>
        /// Arguments for a second device. The project assertion in the Add All test shows that it
        /// reports serial HUB0002, with one satellite on port 3 that has 8 fibres and serial
        /// SAT0103.
        /// </summary>
        static readonly string[] HubB = { "--serial", "HUB0002", "--sat", "3:8:SAT0103" };

        /// <summary>
        /// Satellite ports count from 1, and serial numbers count from 0 after a dash. For example,
        /// Hub("HUB0001", p, 12, 24) gives port 1 with 12 fibres as HUB0001-0 and port 2 with 24
        /// fibres as HUB0001-1.
        /// </summary>
        static Hubs_Satellites.t_Hub Hub(string sn, string port, params int[] fibres) => new Hubs_Satellites.t_Hub
        {
            SN = sn,
            port = port,
            Satellites = fibres.Select((n, i) => new Hubs_Satellites.t_Satellite { port = i + 1, nFibers = n, SerialNumber = sn + "-" + i }).ToList(),
        };

        /// <summary>
        /// Each hub becomes SN:fibres with the fibres joined by commas, and the hubs are joined by
        /// spaces. Unsorted, every key is "" and OrderBy is stable, so list order is kept, which
        /// the Replace and Add Hub checks rely on. Sorted, HUB0002:8 and HUB0001:12,24 give
        /// "HUB0001:12,24 HUB0002:8".
        /// </summary>
        static string Describe(bool sorted = false) =>
            string.Join(" ", Global.Hubs.Select(h => h.SN + ":" + string.Join(",", h.Satellites.Select(s => s.nFibers))).OrderBy(h => sorted ? h : ""));

        // Opens frmHardware on the given hubs, with a data folder of its own, as frmMain does (modeless here).
        static void WithDialog(Devices devices, Hubs_Satellites.t_Hub[] hubs, Action<Ui, frmHardware> body)
        {
            // A unique folder per call keeps a project.dat saved by one test away from the next.
            string folder = Path.Combine(Path.GetTempPath(), "lom-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Ui.Run(ui =>
                {
                    Global.AppData = folder;
                    // A new list, so adding or removing hubs in the dialog leaves the caller's
                    // array as it was.
                    Global.Hubs = new List<Hubs_Satellites.t_Hub>(hubs);
                    var form = new frmHardware();
                    form.Show();
                    // Dispose and Clear run even when an assertion throws, and they run before the
                    // outer finally deletes the folder the form may have used.
                    try { body(ui, form); }
                    finally { form.Dispose(); Global.Hubs.Clear(); }
                });
            }
            finally { Directory.Delete(folder, true); }
        }

        /// <summary>
        /// Matches the item by its serial number plus a space, so "HUB0002" cannot pick an item for
        /// a longer serial that begins the same way. It then calls the list's double-click handler
        /// to accept the selection. First throws if no item matches, which fails the test.
        /// </summary>
        static void Choose(Form list, string sn)
        {
            var items = Ui.Control<ListView>(list, "lstHubs").Items;
            items.Cast<ListViewItem>().First(i => i.Text.StartsWith(sn + " ")).Selected = true;
            Ui.Call(list, "lstHubs_DoubleClick", list, EventArgs.Empty);
        }

        [Fact]
        public void AddAllFindsTheHubsAndOkSavesTheProject()
        {
            // With no data, start-up leaves engineering mode unlocked, so cmdHwSettings opens
            // frmHardware without a password box. The handler clicks Add All and then OK inside
            // that modal dialog.
            using (var devices = new Devices(Devices.Hub(), HubB))
            using (var data = new DataFolder())
                Ui.Run(ui =>
                {
                    var form = Program.Start();
                    ui.OnForm = f =>
                    {
                        Ui.Control<Button>(f, "cmdAddAll").PerformClick();
                        Ui.Control<Button>(f, "cmdOK").PerformClick();
                    };
                    form.cmdHwSettings.PerformClick();
                    Assert.Equal(new[] { "frmHardware" }, ui.Forms);
                    Assert.Empty(ui.Messages);
                    Assert.Equal("HUB0001:12,24 HUB0002:8", Describe(true));
                    Assert.True(form.cmdTest1.Enabled);
                    string project = data.Read("project.dat");
                    // Carriage returns are dropped so the block matches whatever line ending the
                    // project writer uses.
                    Assert.Contains($"[SATELLITE]\nhub=HUB0002\nhubport={devices[1].PortName}\nport=3\nnumfibers=8\nsn=SAT0103\n[END]", project.Replace("\r", ""));
                    // Loading the saved file again must give the same hubs, which shows the
                    // written block reads back whole.
                    Global.Project_Load(DataFolder.Folder);
                    Assert.Equal("HUB0001:12,24 HUB0002:8", Describe(true));
                    Program.Stop(form);
                });
        }

        [Fact]
        public void AddHubAddsTheHubChosenInTheList()
        {
            using (var devices = new Devices(Devices.Hub(), HubB))
                WithDialog(devices, new[] { Hub("HUB0001", devices[0].PortName, 12, 24) }, (ui, form) =>
                {
                    ui.OnForm = f => Choose(f, "HUB0002");
                    // Add Hub opens frmHubsList modally, and the OnForm handler picks HUB0002
                    // there.
                    Ui.Call(form, "cmdAddHub_Click", form, EventArgs.Empty);
                    Assert.Equal(new[] { "frmHubsList" }, ui.Forms);
                    Assert.Equal("HUB0001:12,24 HUB0002:8", Describe());
                    Assert.Equal(2, form.treeSatellites.Nodes.Count);
                    Assert.Equal(devices[1].PortName, Global.Hubs[1].port);
                });
        }

        // Slip mended: with the first hub selected, Replace read Global.Hubs[-1]; with another, the wrong hub.
        [Fact]
        public void ReplaceGivesTheSelectedHubsPlaceToTheChosenHub()
        {
            using (var devices = new Devices(Devices.Hub(), HubB))
                WithDialog(devices, new[] { Hub("HUB0003", "", 4, 6), Hub("HUB0001", devices[0].PortName, 12, 24) }, (ui, form) =>
                {
                    ui.OnForm = f => Choose(f, "HUB0002");
                    // The first node is HUB0003, which has no port.
                    form.treeSatellites.SelectedNode = form.treeSatellites.Nodes[0];
                    Ui.Call(form, "mnuReplace_Click", form, EventArgs.Empty);
                    Assert.Equal(new[] { "frmHubsList" }, ui.Forms);
                    // The chosen hub takes HUB0003's place and keeps its satellites (4,6), while
                    // HUB0001 stays second.
                    Assert.Equal("HUB0002:4,6 HUB0001:12,24", Describe());
                    Assert.Equal(devices[1].PortName, Global.Hubs[0].port);
                });
        }

        // Slip mended: Delete took the selected hub's place among hubs for one among hubs and satellites.
        [Fact]
        public void DeleteRemovesTheSelectedHubAndCancelRestores()
        {
            using (var devices = new Devices())
                WithDialog(devices, new[] { Hub("HUB0001", "", 12, 24), Hub("HUB0002", "", 8) }, (ui, form) =>
                {
                    ui.Answer = DialogResult.Yes;
                    // Nodes[1] is the second top-level node, HUB0002, whatever satellite nodes sit
                    // under HUB0001.
                    form.treeSatellites.SelectedNode = form.treeSatellites.Nodes[1];
                    Ui.Call(form, "cmdDel_Click", form, EventArgs.Empty);
                    Assert.StartsWith("Are you sure you want to delete this Hub?", Assert.Single(ui.Messages));
                    Assert.Equal("HUB0001:12,24", Describe());
                    Assert.Single(form.treeSatellites.Nodes);
                    // Cancel restores the hubs held when the dialog opened and saves nothing, so
                    // no project.dat appears.
                    Ui.Call(form, "cmdClose_Click", form, EventArgs.Empty);
                    Assert.Equal("HUB0001:12,24 HUB0002:8", Describe());
                    Assert.False(File.Exists(Path.Combine(Global.AppData, "project.dat")));
                });
        }

        // Slip mended: Escape closed the dialog but kept the changes that Cancel undoes.
        [Fact]
        public void EscapeUndoesTheChangesAsCancelDoes()
        {
            using (var devices = new Devices())
                WithDialog(devices, new[] { Hub("HUB0001", "", 12, 24), Hub("HUB0002", "", 8) }, (ui, form) =>
                {
                    ui.Answer = DialogResult.Yes;
                    form.treeSatellites.SelectedNode = form.treeSatellites.Nodes[1];
                    Ui.Call(form, "cmdDel_Click", form, EventArgs.Empty);
                    Assert.Equal("HUB0001:12,24", Describe());
                    Ui.Key(form, Keys.Escape, "frmHardware_KeyUp");
                    Assert.Equal("HUB0001:12,24 HUB0002:8", Describe());
                });
        }

        // Slip mended: a known hub that answered on another stored hub's port kept its old port, and that
        // port was taken as checked; Add All (DetectHubs) and Add Hub (DetectHubsTmp) alike.
        [Fact]
        public void AddAllAndAddHubMoveSwappedHubsToTheirPorts()
        {
            using (var devices = new Devices(Devices.Hub(), HubB))
            {
                // Each hub sits on the other's port. A Func builds the records anew, so the second
                // dialog starts from swapped ports even though the first dialog changed them.
                Func<Hubs_Satellites.t_Hub[]> swapped = () => new[] { Hub("HUB0001", devices[1].PortName, 12, 24), Hub("HUB0002", devices[0].PortName, 8) };
                string[] ports = { devices[0].PortName, devices[1].PortName };
                WithDialog(devices, swapped(), (ui, form) =>
                {
                    Ui.Call(form, "cmdAddAll_Click", form, EventArgs.Empty);
                    // HUB0001 answers on devices[0] and HUB0002 on devices[1], so both ports must
                    // be rewritten into that order.
                    Assert.Equal(ports, Global.Hubs.Select(h => h.port));
                });
                WithDialog(devices, swapped(), (ui, form) =>
                {
                    Ui.Call(form, "cmdAddHub_Click", form, EventArgs.Empty);
                    // Both hubs are already known, so Add Hub finds no new one and says so, but it
                    // still corrects the ports.
                    Assert.Equal(new[] { "No more Hubs found!" }, ui.Messages);
                    Assert.Equal(ports, Global.Hubs.Select(h => h.port));
                });
            }
        }
    }
}
