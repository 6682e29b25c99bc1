using System;
using System.Linq;
using Legend_Operator_Mode;

namespace Tests.LegendOperatorMode
{
    // Hub stand-ins (stubs/hub.py) for one test. While they run, ptyshim's PTYSHIM_PORTS shows the
    // program only their ports, so that a probe of every port (Add All, Add Hub, Replace) reaches
    // none of the machine's real ports nor another run's devices.
    sealed class Devices : IDisposable
    {
        public readonly HubDevice[] All;

        public Devices(params string[][] hubs)
        {
            All = hubs.Select(args => new HubDevice(args)).ToArray();
            Environment.SetEnvironmentVariable("PTYSHIM_PORTS", string.Join(" ", All.Select(d => d.PortName).DefaultIfEmpty("none")));
            Global.Comm.UpdatePortsList();   // as at the program's start, when Global.Comm is made
        }

        public HubDevice this[int i] => All[i];

        public static string[] Hub(params string[] args) => args;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PTYSHIM_PORTS", null);
            foreach (var d in All)
                d.Dispose();
        }
    }
}
