/*
 * Sends the device's text commands over the shared serial link in Global.comm. Each command
 * follows one pattern: SendCommand writes a CRLF-terminated line, then ReceiveData waits for a
 * terminator. A call counts as failed if the idle timeout ran out or an error reply arrived. The
 * version and serial readers strip line breaks and the 0x04 marker from the reply. The port
 * listing keeps them so it can split lines, and it fills Global.Satellites. Most failures show a
 * warning box and return an empty string or false.
 */
using System;
using System.Windows.Forms;

namespace ICT_Config
{
    public class LACommands
    {
        /// <summary>
        /// Maps a hardware description to a type code: 5 for the hub descriptions listed, -1 for
        /// anything else.
        /// </summary>
        public int GetLAtype(string hwdesc)
        {
            if (hwdesc == "Altelix Hub") return 5;
            if (hwdesc == "Altelix -H" || hwdesc == "Altelix-H") return 5;
            // The "Altelix" test compares a 5-character substring with an 8-character word, so
            // this line never matches.
            if (hwdesc.Length >= 8 && hwdesc.Substring(0, 5) == "Altelix" && hwdesc.Substring(6, 2) == "-H") return 5;
            if (hwdesc == "Altelix Hub-8") return 5;
            return -1;
        }

        public string GetFirmwareVersion()
        {
            Global.comm.SendCommand("GETVERSION\r\n");
            clsComm.ComResp Response = Global.comm.ReceiveData(300, 0, Global.LAResponseFormat, true);

            // ReceiveData's timeout restarts on every received chunk. Elapsed reaching 300
            // therefore means the line stayed quiet for 300 ms without the terminator arriving.
            if (Response.Elapsed >= 300 || Response.SyntaxError == true)
            {
                MessageBox.Show("Read FW Version Error", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return "";
            }

            // With FilterCRLF set, CR, LF and 0x04 have been removed, leaving only the version
            // text.
            return Response.Response;
        }

        public string GetSerialNumber()
        {
            Global.comm.SendCommand("GETSERIAL\r\n");
            clsComm.ComResp Response = Global.comm.ReceiveData(300, 0, Global.LAResponseFormat, true);

            if (Response.Elapsed >= 300 || Response.SyntaxError == true)
            {
                MessageBox.Show("Read Serial Number Error", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return "";
            }
            return Response.Response;
        }

        public bool Satellites_Detect()
        {
            clsComm.ComResp Response;

            Global.comm.SendCommand("DETECT\r\n");
            // Detection waits through up to 4.5 s of silence for "OK" followed by the terminator.
            Response = Global.comm.ReceiveData(4500, 0, "OK" + Global.LAResponseFormat, true);

            if (Response.Elapsed >= 4500 || Response.SyntaxError == true)
            {
                MessageBox.Show("Detection error", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        public bool Satellites_SetPort(int portnumber)
        {
            clsComm.ComResp Response;
            // Port 3 sends "SETPORT3\r\n". Unlike the other commands, a failure here shows no
            // message.
            Global.comm.SendCommand("SETPORT" + Convert.ToString(portnumber) + "\r\n");
            Response = Global.comm.ReceiveData(500, 0, "OK" + Global.LAResponseFormat, true);

            if (Response.Elapsed >= 500 || Response.SyntaxError == true)
            {
                return false;
            }
            return true;
        }

        public bool Satellites_Enumrate()
        {
            clsComm.ComResp Response;
            string[] RLine = new string[200];
            string[] Rpar = new string[500];
            char[] delimitator = { '\r', '\n' };

            Global.comm.SendCommand("PORTINFO\r\n");
            // FilterCRLF is false so that the line breaks survive for the split below.
            Response = Global.comm.ReceiveData(1200, 0, Global.LAResponseFormat, false);
            // Only the reply length and the error flag are checked, not Elapsed. Fewer than 10
            // characters counts as no listing.
            if (Response.Response.Length < 10 || Response.SyntaxError == true)
            {
                MessageBox.Show("Unable to list the avaliable Satellites!", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Splitting on CR and LF separately leaves an empty entry between each pair, and the
            // length test below skips those entries.
            RLine = Response.Response.Split(delimitator);

            for(int i=0;i<RLine.Length;i++){
                if (RLine[i].Trim().Length > 0 && RLine[i] != "[END]" && RLine[i] != Convert.ToString('\x04'))
                {
                    Rpar = RLine[i].Trim().Split(' ');
                    // Reads the fibre count as the second space-separated field of the trimmed line.
                    // A line with one field, or text that is not a number, is skipped.
                    int fibres;
                    if (Rpar.Length >= 2 && int.TryParse(Rpar[1], out fibres) && fibres > 0)
                    {
                        // A line "3 12" stores port 3 with 12 fibres in the next free slot and
                        // raises the count. Entries are added after any already present.
                        Global.Satellites[Global.Satellites_Count].port = Convert.ToInt32(Rpar[0].Trim());
                        Global.Satellites[Global.Satellites_Count].nFibers = fibres;
                        Global.Satellites_Count++;
                    }
                }
            }
            return true;
        }

     }
}
