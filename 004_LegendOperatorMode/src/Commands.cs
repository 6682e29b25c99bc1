/*
 * Sends text commands over a clsComm link to hub devices, turns their replies into strings, flags
 * or numbers, and matches the hubs listed in Global.Hubs to the serial ports where they answer.
 * Each command method sends one command and waits for a reply up to a fixed limit. A reply whose
 * Elapsed reaches that limit, or that is flagged as a syntax error, counts as a failure. The
 * hub-matching methods refresh Comm's port list and then, for each candidate port, open it, ask
 * for the hardware type, check it with Global.CheckValidHub, read the serial number with GetHubSN
 * and close the port before the next one is opened. They change Global.Hubs, Global.HubsTmp and
 * the satellite buffer in Global in place, so callers see their results there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Legend_Operator_Mode;
namespace Legend_Operator_Mode
{
    /// <summary>
    /// Holds no state of its own; every method works on the Comm passed in and on the fields of
    /// Global.
    /// </summary>
    class Commands
    {
        /// <summary>
        /// Waits up to 70, in the same unit as Response.Elapsed, and returns the trimmed reply, or
        /// an empty string on timeout or syntax error. The hub-matching methods treat a result of
        /// one character or less as no hub.
        /// </summary>
        public string GetHardwareType(ref clsComm Comm) 
        {
            Comm.SendCommand("GETHW");
            clsComm.sCommResponse Response = Comm.ReceiveData(70);
            if ((Response.Elapsed >= 70) || (Response.SyntaxError)) return "";
            return Response.Response.Trim();
        }

        public string GetBoardEnableStatus(ref clsComm Comm, int BoardNum)
        { 
            // The board number is padded to three digits, so board 7 sends
            // GETBOARDENABLESTATUS007; numbers of 1000 or more keep all their digits.
            Comm.SendCommand("GETBOARDENABLESTATUS" + BoardNum.ToString("000"));
            clsComm.sCommResponse Response = Comm.ReceiveData(300);
            if ((Response.Elapsed >= 300) || (Response.SyntaxError)) return "";
            return Response.Response.Trim();
        }

        /// <summary>
        /// Returns true when any reply arrives within 300 without a syntax error; the reply text
        /// itself is not compared here.
        /// </summary>
        public bool SetBoardStatus(ref clsComm Comm, int BoardNum, bool Status)
        {
            // Both forms pad the board number to three digits, as in GetBoardEnableStatus.
            if (Status == true) { Comm.SendCommand("SETBOARDENABLE" + BoardNum.ToString("000")); }
            else { Comm.SendCommand("SETBOARDEDISABLE" + BoardNum.ToString("000")); }
            // The third argument is the text OK followed by CR, LF and the 0x04 control character.
            clsComm.sCommResponse Response = Comm.ReceiveData(300,0, "OK\r\n\u0004");
            if ((Response.Elapsed >= 300) || (Response.SyntaxError)) return false;
            return true;
        }

        /// <summary>
        /// Returns the trimmed serial-number reply, or an empty string on timeout or syntax error.
        /// Callers accept only results longer than one character.
        /// </summary>
        public string GetHubSN (ref clsComm Comm)
        {
            Comm.SendCommand("GETSERIAL");
            clsComm.sCommResponse Response = Comm.ReceiveData(300);
            if ((Response.Elapsed >= 300) || (Response.SyntaxError)) return "";            
            return Response.Response.Trim();
        }


        /// <summary>
        /// Allows up to 5000 for the reply, the longest wait in this class; any reply in time
        /// without a syntax error counts as success.
        /// </summary>
        public bool Satellites_Detect (ref clsComm Comm)
        {
            Comm.SendCommand("DETECT");
            clsComm.sCommResponse Response = Comm.ReceiveData(5000,0,"OK\r\n\x0004");
            if ((Response.Elapsed >= 5000) || (Response.SyntaxError)) return false;
            return true;
        }

        public bool Satellites_SetPort(ref clsComm Comm, int portnumber)
        {
            // Unlike the other numbered commands, the port number is not padded: port 3 sends
            // SETPORT3 and port 12 sends SETPORT12.
            Comm.SendCommand("SETPORT" + portnumber.ToString());
            clsComm.sCommResponse Response = Comm.ReceiveData(100,0,"OK\r\n\x0004");
            if ((Response.Elapsed >= 100) || (Response.SyntaxError)) return false;
            return true;
        }

        public bool Satellites_SetLimitsGroup(ref clsComm Comm, int limitgroup)
        {
            // The group is padded to three digits, so group 4 sends SETLIMITGROUP004.
            Comm.SendCommand("SETLIMITGROUP" + limitgroup.ToString("000"));
            clsComm.sCommResponse Response = Comm.ReceiveData(1500, 0, "OK\r\n\x0004");
            if ((Response.Elapsed >= 1500) || (Response.SyntaxError)) return false;
            return true;
        }

        /// <summary>
        /// Fills Global.SatellitesTmp from the multi-line port-details reply. It returns false,
        /// after warning the user, only when the reply times out or has a syntax error.
        /// </summary>
        public bool Satellites_Enumerate (ref clsComm Comm)
        {
            // Reset before sending, so after a failed query the buffer reports zero satellites
            // instead of the previous list.
            Global.SatellitesTmp_Count = 0;
            Comm.SendCommand("GETPORTDETAILS");
          
            clsComm.sCommResponse Response = Comm.ReceiveData(500, 0, "\r\n\x0004",false);
            if ((Response.Elapsed >= 500) || (Response.SyntaxError))
            {
                MessageBox.Show("Unable to list the available Satellites!", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Splitting on both CR and LF with empty entries dropped means each CRLF pair leaves
            // no blank line behind.
            string[] lines = Response.Response.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int n = 0; n < lines.Length; n++)
            {
                // Skips blank lines, the [END] marker and lines shorter than two characters. The
                // [END] check uses the untrimmed line.
                if (lines[n].Trim().Length > 0 && lines[n] != "[END]" && lines[n].Length >= 2)
                {
                    // Fields are split on single spaces after trimming, so two spaces in a row
                    // create an empty field and shift the later positions.
                    string[] cmd = lines[n].Trim().Split(' ');
                    int ports;
                    // A line is used only when it has at least three fields and the second is an
                    // integer; for example, "2 8 S100" gives port 2, 8 fibers and serial S100.
                    if (cmd.Length >= 3 && Int32.TryParse(cmd[1], out ports))
                    {
                        // Entries whose second field is zero or negative are skipped.
                        if (ports > 0 && cmd.Length >= 2)
                        {
                            // Convert.ToInt32 throws if the first field is not a number, and
                            // nothing here catches it.
                            Global.SatellitesTmp[Global.SatellitesTmp_Count].port = Convert.ToInt32(cmd[0].Trim());
                            Global.SatellitesTmp[Global.SatellitesTmp_Count].nFibers = ports;
                            Global.SatellitesTmp[Global.SatellitesTmp_Count].SerialNumber = cmd[2].Trim();
                            // The count is both the number of filled entries and the index of the
                            // next free slot.
                            Global.SatellitesTmp_Count++;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Re-checks the port stored for each hub and then searches the other ports for hubs that
        /// did not answer, matching by serial number. Returns false if a hub with satellites is
        /// left without a port, otherwise true.
        /// </summary>
        public bool GetHubPorts (ref clsComm Comm, bool alertBadSettings = false)
        {

            // With no hubs there is nothing to match, which counts as success.
            if (Global.Hubs.Count == 0)
            {
                return true;
            }

            // Counts every hub, including those the first loop skips for having no port or no
            // satellites. Those are never counted down there, so the search of other ports runs
            // while any remain.
            int nHubsToFind = Global.Hubs.Count;
            // Ports confirmed in the first pass; the second pass skips them.
            List<string> PortsDetected = new List<string>();

            //--------fill the COM list

            Comm.UpdatePortsList();

            //----------------- validates current ports with the stored ports
            for (int i = 0; i < Global.Hubs.Count; i++)
            {
                // t_Hub is a struct, so each change copies the entry out, edits the copy and
                // stores it back. Setting a field on the indexer result would not change the
                // stored element.
                Hubs_Satellites.t_Hub tmpHub;
                // Only hubs with a stored port and at least one satellite are checked; the rest
                // keep their port as it is.
                if (Global.Hubs[i].port.Length > 0 && Global.Hubs[i].Satellites.Count > 0)
                {
                    if (Comm.OpenPort(Global.Hubs[i].port))
                    {
                        string sHwType = GetHardwareType(ref Comm);
                        // IndexOf gives -1 when GETHW is absent and 0 when the reply starts with
                        // it. Only a reply with GETHW after its first character fails this test;
                        // for example, "X GETHW" falls to the last else.
                        if (sHwType.ToUpper().Trim().IndexOf("GETHW") <= 0)
                        {
                            // A reply of zero or one character is not taken as a hub type.
                            if (sHwType.Length > 1)
                            {
                                if (Global.CheckValidHub(sHwType))  //GetHardwareType returned a valid Hub type version..
                                {
                                    string SerialNumber = GetHubSN(ref Comm);
                                    // Only the stored serial number (in any case, as Hubs_FindBySN) confirms the port.
                                    if (SerialNumber.Length > 1 && SerialNumber.ToLower() == Global.Hubs[i].SN.ToLower())
                                    {
                                        // Confirmed hubs lower the count that decides whether the
                                        // second pass is needed.
                                        nHubsToFind--;
                                        PortsDetected.Add(Global.Hubs[i].port);
                                    }
                                    else // no serial number could be read from the Hub, or another hub's
                                    {tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                                }
                                else // Invalid HUB version
                                { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                            }
                            else // The port is valid, but it seems it's not a Hub
                            { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                        }
                        else // The hub doesn't have the GetHardwareType(ref Comm) yet, so the Hub is not updated... just change the port
                        { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                        // Each port opened here is closed before the loop opens the next one.
                        Comm.ClosePort();
                    }
                    else // No port found for that Hub
                    { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                }
            }
            //---------------------- and now try to find the ports of the missing ones
            if (nHubsToFind > 0)
            {
                // Tries every listed port that was not confirmed above, until the count reaches
                // zero.
                for (int nPort = 0; nPort < Comm.PortsAvailable.Count; nPort++)
                {
                    // Also skips entries with an empty port name.
                    if (PortsDetected.IndexOf(Comm.PortsAvailable[nPort].Name) == -1 && Comm.PortsAvailable[nPort].Name != "")
                    {
                        // Here the port is opened by its index in PortsAvailable, not by name.
                        if (Comm.OpenPort(nPort))
                        {
                            string sHwType = GetHardwareType(ref Comm);
                            if ((sHwType.ToUpper().Trim().IndexOf("GETHW") <= 0) && (sHwType.Length > 1) && Global.CheckValidHub(sHwType))  //GetHardwareType returned a valid Hub type version..
                            {
                                string SerialNumber = GetHubSN(ref Comm);
                                if (SerialNumber.Length > 1)
                                {
                                    // foundPos is used as an index into Global.Hubs. The match can
                                    // be any stored hub, including one the first loop skipped.
                                    int foundPos = new Hubs_Satellites().Hubs_FindBySN(SerialNumber);
                                    if (foundPos >= 0) // found a hub with that serial number in memory set the port
                                    {
                                        Hubs_Satellites.t_Hub tmpHub;
                                        tmpHub = Global.Hubs[foundPos]; tmpHub.port = Comm.PortsAvailable[nPort].Name; Global.Hubs[foundPos] = tmpHub;
                                        // A hub with no satellites that is matched here also
                                        // lowers the count, and it then gets a port.
                                        nHubsToFind--;
                                    }
                                }
                            }
                            Comm.ClosePort();
                        }
                        // Stops scanning once the count reaches zero.
                        if (nHubsToFind==0) break;
                    }
                }
            }

            string missingHubsSN = "";

            for (int i = 0; i < Global.Hubs.Count; i++)
            {                
                // The & evaluates both sides. The method returns false at the first hub that has
                // satellites but no port, so missingHubsSN then holds only that hub's serial
                // number.
                if (Global.Hubs[i].port == "" & Global.Hubs[i].Satellites.Count > 0) // here the Hub wasn't re-detected, so if it has satellites, it's a problem
                {
                    if (missingHubsSN.Length>0)
                    {
                        missingHubsSN += ", ";
                    }
                    missingHubsSN += Global.Hubs[i].SN;
                    return false;
                }
            }

            // missing hubs warning
            if (missingHubsSN.Length>0)
            {
                MessageBox.Show(
                    "Some problems found: " + Environment.NewLine +
                    " - Unable to find / open the ports for these Hubs of the project: " + missingHubsSN,
                    "Config and Hw Errors",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            // Reached when every hub with satellites has a port.
            return true;
        }
        /// <summary>
        /// Reconciles Global.Hubs with what answers on the ports. It confirms stored ports, moves a
        /// known hub to the port where it now answers, removes hubs left with neither port nor
        /// satellites, and adds unknown hubs found on the remaining ports. Always returns true, so
        /// callers see the outcome only through Global.Hubs.
        /// </summary>
        public bool DetectHubs(ref clsComm Comm)
        {
            
            // Ports whose hub is confirmed or reassigned; the new-hub scan skips them.
            List<string> PortsDetected = new List<string>();
            
            //--------fill the COM list

            Comm.UpdatePortsList();

            //----------------- validates current ports with the stored ports
            for (int i = 0; i < Global.Hubs.Count; i++)
            {
                Hubs_Satellites.t_Hub tmpHub;
                // A hub without a port or without satellites takes the last else and has its port
                // cleared. That makes the zero-satellite ones removable in the next loop.
                if (Global.Hubs[i].port.Length > 0 & Global.Hubs[i].Satellites.Count > 0)
                {
                    if (Comm.OpenPort(Global.Hubs[i].port))
                    {
                        // Exceptions during the queries are swallowed, so ClosePort still runs and
                        // the loop goes on. An exception before any assignment leaves the hub's
                        // port as it was.
                        try
                        {

                            string sHwType = GetHardwareType(ref Comm);
                            // Same GETHW rule as in GetHubPorts: only GETHW after the first
                            // character fails.
                            if (sHwType.ToUpper().Trim().IndexOf("GETHW") <= 0 && sHwType.Length > 1)
                            {
                                if (Global.CheckValidHub(sHwType))  //GetHardwareType returned a valid Hub type version..
                                {
                                    string SerialNumber = GetHubSN(ref Comm);
                                    if (SerialNumber.Length > 1)
                                    {
                                        // The serial numbers are compared case-sensitively here,
                                        // unlike the lowercase comparison in GetHubPorts.
                                        if (Global.Hubs[i].SN == SerialNumber)   // the same port has the same Hub, no problem
                                        {
                                            PortsDetected.Add(Global.Hubs[i].port);
                                        }
                                        else  // the same port has a valid Hub, but with a different Serial number, so not the one saved in memory
                                        {
                                            Hubs_Satellites hub = new Hubs_Satellites();
                                            int OldPosition = hub.Hubs_FindBySN(SerialNumber);
                                            // If the answering serial belongs to another stored
                                            // hub, that hub takes over this port. For example, hub
                                            // B stored on one port but answering on hub A's port
                                            // is moved to hub A's port.
                                            if (OldPosition >= 0)  //if the Hub was detected in a different port -> update it
                                            {
                                                tmpHub = Global.Hubs[OldPosition]; tmpHub.port = Global.Hubs[i].port; Global.Hubs[OldPosition] = tmpHub;
                                                PortsDetected.Add(Global.Hubs[OldPosition].port);
                                            }                                           
                                            // The entry being checked loses its port in either
                                            // case; it can still be found again by the new-hub
                                            // scan.
                                            tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub;
                                        }
                                    }
                                    else
                                    { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                                }
                                else  // Invalid HUB version
                                { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                            }
                            else // The port is valid, but it seems it's not a Hub
                            { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; };

                        }
                        catch { }
                        Comm.ClosePort();
                    }
                    else // No port found -> remove it
                    { tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub; }
                }
                else // No satellite no port.. invalid Hub.. remove it
                {
                    // The port is cleared even if it was empty, so the removal loop below can test
                    // for an empty port alone.
                    tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub;
                }
            }

            //----------------- remove the Hubs with no ports and no satellites
            for (int i = 0; i < Global.Hubs.Count; i++)
            {
                // Only entries with no port and no satellites are removed; hubs with satellites
                // but no port stay in the list.
                if (Global.Hubs[i].port == "" & Global.Hubs[i].Satellites.Count == 0) // old invalid Hub port
                {
                    Hubs_Satellites hub = new Hubs_Satellites();                    
                    hub.Hub_Remove(i);
                    i--;    // the next entry has moved into this place
                }
            }
            

            //--------------------- Check for new HUBs

            for (int nPort = 0; nPort < Comm.PortsAvailable.Count; nPort++)
            {
                if (PortsDetected.IndexOf(Comm.PortsAvailable[nPort].Name) == -1)  // Don't process ports where detected existing Hubs
                {
                    // Here the port is opened by name, unlike GetHubPorts.
                    if (Comm.OpenPort(Comm.PortsAvailable[nPort].Name))
                    {
                        try
                        {
                            string sHwType = GetHardwareType(ref Comm);
                            // The same three checks as above, combined; a failure of any of them
                            // skips the port.
                            if (sHwType.ToUpper().Trim().IndexOf("GETHW") <= 0 && sHwType.Length > 1 && Global.CheckValidHub(sHwType))  //GetHardwareType returned a valid Hub type version..
                            {
                                string SerialNumber = GetHubSN(ref Comm);
                                if (SerialNumber.Length > 1)
                                {
                                    Hubs_Satellites hub = new Hubs_Satellites();
                                    int foundPos = hub.Hubs_FindBySN(SerialNumber);
                                    // An unknown serial is added with an empty satellite list. If
                                    // it later stops answering, the next DetectHubs call clears
                                    // its port and removes it.
                                    if (foundPos == -1) // it's a new Hub -> add it                               
                                    {
                                        Hubs_Satellites.t_Hub newHub;
                                        newHub.port = Comm.PortsAvailable[nPort].Name;
                                        newHub.SN = SerialNumber;
                                        newHub.Satellites = new List<Hubs_Satellites.t_Satellite>();
                                        // Added while the scan runs, so a later port answering
                                        // with the same serial finds this entry and only moves its
                                        // port.
                                        Global.Hubs.Add(newHub);
                                    }
                                    else // it's an old Hub and it was detected in a different port
                                    {
                                        Hubs_Satellites.t_Hub tmpHub;
                                        // A known hub answering on an unconfirmed port takes that
                                        // port, replacing whatever was stored.
                                        tmpHub = Global.Hubs[foundPos]; tmpHub.port = Comm.PortsAvailable[nPort].Name; Global.Hubs[foundPos] = tmpHub;
                                    }
                                }
                            }
                        }
                        catch { }
                        Comm.ClosePort();
                    }
                }
            }
            // Returns true whatever was found or removed.
            return true;
        }

        /// <summary>
        /// Runs the same checks as DetectHubs, but new hubs go into Global.HubsTmp instead of
        /// Global.Hubs, no entries are removed and no exceptions are caught. Known hubs found on
        /// other ports still update Global.Hubs in place.
        /// </summary>
        public bool DetectHubsTmp(ref clsComm Comm)
        {
           
            List<string> PortsDetected = new List<string>();
            // Cleared first, so HubsTmp holds only the hubs found in this call.
            Global.HubsTmp.Clear();

            //--------fill the COM list

            Comm.UpdatePortsList();

            //----------------- validates current ports with the stored ports

            for (int i = 0; i < Global.Hubs.Count; i++)
            {
                // Set by any failing check, so the port is cleared in one place after all the
                // checks.
                bool remove = false;

                Hubs_Satellites.t_Hub tmpHub;   
                // Hubs without satellites are left untouched. The stored port is tried without
                // first checking that it is non-empty, and OpenPort's result decides.
                if (Global.Hubs[i].Satellites.Count > 0)
                {
                    if (Comm.OpenPort(Global.Hubs[i].port))
                    {
                        string sHwType = GetHardwareType(ref Comm);
                        // When the reply has GETHW after its first character, no branch sets
                        // remove, so the stored port is kept.
                        if (sHwType.ToUpper().Trim().IndexOf("GETHW") <= 0)
                        {
                            if (sHwType.Length > 1)
                            {
                                if (Global.CheckValidHub(sHwType))  //GetHardwareType returned a valid Hub type version..
                                {
                                    string SerialNumber = GetHubSN(ref Comm);
                                    if (SerialNumber.Length > 1)
                                    {
                                        if (Global.Hubs[i].SN == SerialNumber)   // the same port has the same Hub, no problem
                                        {
                                            PortsDetected.Add(Global.Hubs[i].port);
                                        }
                                        else  // the same port has a valid Hub, but with a different Serial number, so not the one saved in memory
                                        {
                                            Hubs_Satellites hub = new Hubs_Satellites();
                                            int OldPosition = hub.Hubs_FindBySN(SerialNumber);
                                            if (OldPosition >= 0)  //if the Hub was detected in a different port -> update it
                                            {
                                                tmpHub = Global.Hubs[OldPosition]; tmpHub.port = Global.Hubs[i].port; Global.Hubs[OldPosition] = tmpHub;
                                                PortsDetected.Add(Global.Hubs[OldPosition].port);
                                            }

                                            // The checked entry gives up the port whether or not
                                            // another stored hub took it.
                                            remove = true;
                                        }
                                    }
                                    else
                                        remove = true;
                                }
                                else // Invalid HUB version
                                    remove = true;
                            }
                            else // The port is valid, but it seems it's not a Hub
                                remove = true;
                        }
                        Comm.ClosePort();
                    }
                    else // No port found -> remove it
                        remove = true;

                    if (remove)
                    {
                        tmpHub = Global.Hubs[i]; tmpHub.port = ""; Global.Hubs[i] = tmpHub;
                    }
                }
            }


            //--------------------- Check for new HUBs

            for (int nPort = 0; nPort < Comm.PortsAvailable.Count; nPort++)
            {
                if (PortsDetected.IndexOf(Comm.PortsAvailable[nPort].Name) == -1)  // Don't process ports where detected existing Hubs
                {
                    // Opened by index in PortsAvailable, as in GetHubPorts.
                    if (Comm.OpenPort(nPort))
                    {                        
                        string sHwType = GetHardwareType(ref Comm);
                        if (sHwType.ToUpper().Trim().IndexOf("GETHW") <= 0 && sHwType.Length > 1 && Global.CheckValidHub(sHwType))  //GetHardwareType returned a valid Hub type version..
                        {
                            string SerialNumber = GetHubSN(ref Comm);
                            if (SerialNumber.Length > 1)
                            {
                                Hubs_Satellites hub = new Hubs_Satellites();
                                int foundPos = hub.Hubs_FindBySN(SerialNumber);
                                if (foundPos == -1) // it's a new Hub -> add it                               
                                {
                                    Hubs_Satellites.t_Hub newHub;
                                    newHub.port = Comm.PortsAvailable[nPort].Name;
                                    newHub.SN = SerialNumber;
                                    newHub.Satellites = new List<Hubs_Satellites.t_Satellite>();
                                    // Only this list receives new hubs; Global.Hubs is not
                                    // extended here.
                                    Global.HubsTmp.Add(newHub);
                                }
                                else // it's an old Hub and it was detected in a different port
                                {
                                    Hubs_Satellites.t_Hub tmpHub;
                                    // A known hub answering on an unconfirmed port takes that port
                                    // in Global.Hubs.
                                    tmpHub = Global.Hubs[foundPos]; tmpHub.port = Comm.PortsAvailable[nPort].Name; Global.Hubs[foundPos] = tmpHub;
                                }
                            }
                        }
                        Comm.ClosePort();
                    }
                }
            }
            // Returns true whatever was found.
            return true;
        }

       /// <summary>
       /// Returns the reply as an integer, or -1 on timeout, on a syntax error, or on any exception
       /// from sending or converting.
       /// </summary>
       public int GetFactor(ref clsComm Comm)
       {
            try {
                Comm.SendCommand("GETFACTOR");
                clsComm.sCommResponse Response = Comm.ReceiveData(400);
                if ((Response.Elapsed >= 400) || (Response.SyntaxError)) return -1;
                // Convert.ToInt32 accepts surrounding white space such as a trailing CR LF, so the
                // reply needs no trim. Non-numeric or out-of-range text throws and ends in the
                // catch, which returns -1.
                return Convert.ToInt32(Response.Response);
                
            }
            catch 
            { return -1; }
       }

    }
}
