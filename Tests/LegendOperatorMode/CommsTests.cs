/*
 * Tests the Legend operator-mode serial layer against simulated hubs, each test run inside Ui.Run,
 * which collects the text of message boxes in ui.Messages. The first test checks that OpenPort
 * tries rates until a device answers. The second checks that replies come back without their
 * terminator, and that ERROR replies and timeouts count as failures. The third checks that
 * DetectHubs and GetHubPorts rebuild the static Global.Hubs list from the connected hubs by serial
 * number.
 */
extern alias legend;
using System.Collections.Generic;
using legend::Legend_Operator_Mode;
using Xunit;

namespace Tests.LegendOperatorMode
{
    // The hub protocol the jobs rest on: clsComm's rate probe, the replies read up to CR LF 0x04,
    // and the detection of hubs (Add All, Add Hub, Replace, OK).
    public class CommsTests
    {
        [Fact]
        public void OpenPortProbesTheRatesUntilTheDeviceAnswers()
        {
            // One device answers only at 9600, one ignores the bare line, and one never answers.
            using (var devices = new Devices(Devices.Hub("--baud", "9600"), Devices.Hub("--silent", ""), Devices.Hub("--mode", "silent")))
                Ui.Run(ui =>
                {
                    var comm = new clsComm();
                    Assert.True(comm.OpenPort(devices[0].PortName));   // SYNTAX ERROR to the bare line, at 9600 only
                    Assert.Equal(9600, comm.Baudrate);
                    comm.ClosePort();
                    Assert.True(comm.OpenPort(devices[1].PortName));   // no answer to the bare line: GETHW decides
                    Assert.Equal(57600, comm.Baudrate);
                    comm.ClosePort();
                    // A silent device opens nothing and leaves the port closed.
                    Assert.False(comm.OpenPort(devices[2].PortName));
                    Assert.False(comm.isOpen());
                    // A port that does not exist returns false.
                    Assert.False(comm.OpenPort("/dev/ttyUSB-absent"));
                });
        }

        [Fact]
        public void RepliesAreReadUpToTheirTerminatorWithoutIt()
        {
            // The first hub refuses GETSERIAL and has two satellites, and the second never answers
            // GETPORTDETAILS.
            using (var devices = new Devices(Devices.Hub("--error", "GETSERIAL", "--sat", "4:6:SAT4", "--sat", "7:10:SAT7"), Devices.Hub("--silent", "GETPORTDETAILS")))
                Ui.Run(ui =>
                {
                    var comm = new clsComm();
                    var commands = new Commands();
                    Assert.True(comm.OpenPort(devices[0].PortName));
                    string hw = commands.GetHardwareType(ref comm);
                    Assert.True(Global.CheckValidHub(hw), hw);
                    Assert.Equal("", commands.GetHubSN(ref comm));                 // ERROR: reply
                    Assert.True(commands.Satellites_SetPort(ref comm, 0));
                    Assert.True(commands.Satellites_Detect(ref comm));
                    Assert.True(commands.Satellites_Enumerate(ref comm));
                    // Enumeration fills the temporary satellite list, one entry per --sat spec.
                    Assert.Equal(2, Global.SatellitesTmp_Count);
                    Assert.Equal((7, 10, "SAT7"), (Global.SatellitesTmp[1].port, Global.SatellitesTmp[1].nFibers, Global.SatellitesTmp[1].SerialNumber));
                    Assert.False(commands.Satellites_SetPort(ref comm, 99));           // ERROR: BAD PORT
                    comm.ClosePort();
                    Assert.True(comm.OpenPort(devices[1].PortName));
                    // HUB0001 is the serial of a hub given none, as the detection test also shows.
                    Assert.Equal("HUB0001", commands.GetHubSN(ref comm));
                    Assert.False(commands.Satellites_Enumerate(ref comm));            // no reply in time
                    // Only the timeout raised a message, while the ERROR replies above raised
                    // none.
                    Assert.Equal(new[] { "Unable to list the available Satellites!" }, ui.Messages);
                    comm.ClosePort();
                });
        }

        [Fact]
        public void DetectionKeepsValidHubsAndFollowsThemToNewPorts()
        {
            // The first device is a default hub (HUB0001), the second reports other hardware, and
            // the third is HUB0003.
            using (var devices = new Devices(Devices.Hub(), Devices.Hub("--serial", "HUB0002", "--hw", "OTHER"), Devices.Hub("--serial", "HUB0003")))
                Ui.Run(ui =>
                {
                    var sat = new List<Hubs_Satellites.t_Satellite> { new Hubs_Satellites.t_Satellite { port = 1, nFibers = 12, SerialNumber = "S" } };
                    // The known list holds HUB0003 on the wrong port plus two hubs no longer
                    // connected.
                    Global.Hubs = new List<Hubs_Satellites.t_Hub>
                    {
                        new Hubs_Satellites.t_Hub { SN = "HUB0003", port = devices[0].PortName, Satellites = sat },   // moved
                        new Hubs_Satellites.t_Hub { SN = "HUB0009", port = "", Satellites = new List<Hubs_Satellites.t_Satellite>() },  // gone
                        new Hubs_Satellites.t_Hub { SN = "HUB0008", port = "", Satellites = new List<Hubs_Satellites.t_Satellite>() },  // gone (slip mended: one right after another stayed)
                    };
                    // After detection, HUB0003 has followed to its new port and kept first place,
                    // the absent hubs and the other-hardware device are gone, and HUB0001 is
                    // appended.
                    new Commands().DetectHubs(ref Global.Comm);
                    Assert.Equal(new[] { "HUB0003 " + devices[2].PortName, "HUB0001 " + devices[0].PortName },
                        Global.Hubs.ConvertAll(h => h.SN + " " + h.port));
                    // A stale port is given to HUB0003 so GetHubPorts has to find it by serial
                    // again.
                    Global.Hubs[0] = new Hubs_Satellites.t_Hub { SN = "HUB0003", port = "/dev/ttyUSB-old", Satellites = sat };
                    Assert.True(new Commands().GetHubPorts(ref Global.Comm));             // what OK runs before saving
                    Assert.Equal(devices[2].PortName, Global.Hubs[0].port);
                    // The list is cleared because it is static and shared with other tests.
                    Global.Hubs.Clear();
                });
        }
    }
}
