/*
 * Does lookups and edits on the shared Global.Hubs list, where each hub holds a serial number, a
 * port name and its satellites. Satellite_Add keeps the satellites in ascending port order.
 * Methods return list indices, with -1 meaning not found, and Project_Load uses Hubs_FindBySN and
 * Satellite_Add to rebuild the list. Instances hold no state of their own.
 */
namespace Legend_Operator_Mode
{
    public class Hubs_Satellites
    {
        /// <summary>
        /// Value type holding a reference to its satellite list. Copies share that list, so
        /// satellites can be added through Global.Hubs[i] directly, while changing port or SN needs
        /// a write-back.
        /// </summary>
        public struct t_Hub
        {
            public string port;
            public string SN;

            public System.Collections.Generic.List<t_Satellite> Satellites;
        }

        public struct t_Satellite
        {
            public int port;
            public int nFibers;
            public string SerialNumber;
        }

        /// <summary>
        /// Returns the index of the first satellite on the hub with the given port, or -1; an
        /// invalid HubIndex throws.
        /// </summary>
        public int Satellites_FindByPort(int HubIndex, int port)
        {
            // retorna el SAT corresponent al port intern

            int	n;

            if (Global.Hubs[HubIndex].Satellites.Count == 0) return -1;

            for (n = 0; n < Global.Hubs[HubIndex].Satellites.Count; n++)
            {
                if (Global.Hubs[HubIndex].Satellites[n].port == port)
                {
                    return n;
                }
            }

            return -1;
        }

        public int Hubs_FindByPort(string port)
        {
            for (int n = 0; n < Global.Hubs.Count; n++)
            {
                if (Global.Hubs[n].port == port)
                {
                    return n;
                }
            }

            return -1;
        }

        /// <summary>
        /// Inserts the satellite before the first one with a greater port, keeping the list sorted,
        /// and returns the position used. Example: with ports 1, 3, 5, a new 3 stops at index 2,
        /// giving 1, 3, 3, 5 with the new one after the old 3. A new 9 finds no greater port and is
        /// appended at index 3.
        /// </summary>
        public int Satellite_Add(int HubIndex, int port, System.Byte numFibers, string SerialNumber)
        {
            // port (global a la placa), nfibers (num fibros escanner)

            int resultat = 0;
            t_Satellite rSAT;

            rSAT.port = port;
            rSAT.nFibers = numFibers;
            rSAT.SerialNumber = SerialNumber;

            if (Global.Hubs[HubIndex].Satellites.Count == 0)			// afegirlo a la llista
            {
                Global.Hubs[HubIndex].Satellites.Add(rSAT);
                resultat = 0;
            }
            else
            {
                for (resultat = 0;
                    resultat < Global.Hubs[HubIndex].Satellites.Count;
                    resultat++)
                {
                    if (port < Global.Hubs[HubIndex].Satellites[resultat].port)
                    {
                        break;
                    }
                }

                if (resultat < Global.Hubs[HubIndex].Satellites.Count)
                {
                    Global.Hubs[HubIndex].Satellites.Insert(resultat, rSAT);
                }
                else
                {
                    Global.Hubs[HubIndex].Satellites.Add(rSAT);
                }
            }

            return resultat;
        }

        /// <summary>
        /// Compares serial numbers case-insensitively by lowering both with the current culture; a
        /// hub whose SN is null throws.
        /// </summary>
        public int Hubs_FindBySN(string desc)
        {
            // returns the index element

            desc = desc.ToLower();
            for (int n = 0; n < Global.Hubs.Count; n++)
            {
                if (desc == Global.Hubs[n].SN.ToLower())
                {
                    return n;
                }
            }

            return -1;
        }

        public int Hubs_GetTotalNumFibers()
        {
            int result = 0;
            if (Global.Hubs.Count > 0)
            {
                for (int i = 0; i < Global.Hubs.Count; i++)
                {
                    if (Global.Hubs[i].Satellites.Count > 0)
                    {
                        for (int j = 0; j < Global.Hubs[i].Satellites.Count; j++)
                        {
                            result = result + Global.Hubs[i].Satellites[j].nFibers;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The satellite list is cleared before the hub is removed, so any copy of that t_Hub also
        /// sees it empty. The catch swallows an out-of-range index, and nothing is removed.
        /// </summary>
        public void Hub_Remove(int HubIndex)
        {
            if (Global.Hubs.Count <= 0)
            {
                return;
            }

            try
            {
                Global.Hubs[HubIndex].Satellites.Clear();
                Global.Hubs.RemoveAt(HubIndex);
            }
            catch
            {
            }
        }
    }
}
