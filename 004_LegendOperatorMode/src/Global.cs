/*
 * Holds the program-wide state and helpers: the hub list with its satellites, the printing,
 * logging and serializing settings, and the engineering-mode password. ConfigRead and ConfigSave
 * move the settings to and from setup.ini in the AppData folder as key=value lines, which
 * GetParameter splits. The password goes through StrCrypt with the same key in both directions, so
 * it comes back as the same text. Project_Save and Project_Load write project.dat from Global.Hubs
 * and rebuild the list from it, using the Hubs_Satellites lookup and insert methods. AppData must
 * be set before the config methods run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;

namespace Legend_Operator_Mode
{
    static class Global
    {
        // Altelix Hub-012
        // Altelix -H
        // Altelix 07-H
        // Altelix 7-H

        public static clsComm Comm = new clsComm();
        /// <summary>
        /// Shared hub list that every Hubs_Satellites method reads and changes, and that the
        /// project file methods save and rebuild.
        /// </summary>
        public static List<Hubs_Satellites.t_Hub> Hubs = new List<Hubs_Satellites.t_Hub>();
        public static List<Hubs_Satellites.t_Hub> HubsTmp = new List<Hubs_Satellites.t_Hub>();
        public static Hubs_Satellites.t_Satellite[] SatellitesTmp = new Hubs_Satellites.t_Satellite[9];
        public static int SatellitesTmp_Count;
        public static string FormResponse;
        public static bool isWindows = false;
        public static bool EngineeringMode;
        /// <summary>
        /// Kept decrypted in memory and stored encrypted under the EMP key of setup.ini.
        /// </summary>
        public static string EngineeringMode_Pass;
        public static bool AutoPrinting;
        public static string DefaultPrinter;
        public static bool AutoPrinting_PASS;
        public static bool AutoPrinting_FAIL;
        public static bool SerialPrinter;
        public static string SerialPrinter_Port;
        /// <summary>
        /// ConfigRead sets this to -1 when the saved value is not a whole number, and ConfigSave
        /// writes that -1 back unchanged.
        /// </summary>
        public static int SerialPrinter_Baudrate;
        public static bool AutoLogging;
        public static string LoggingFile;
        public static bool Serialize;
        public static bool Serialize_ClearPass;
        public static bool Serialize_ClearFail;
        public const string AppDataFolder = "LorleRix";
        /// <summary>
        /// Folder that holds setup.ini; while it is null, Path.Combine throws and both config
        /// methods return false.
        /// </summary>
        public static string AppData;

        /// <summary>
        /// Accepts a hardware description only in one of the known hub forms: any text with the hub
        /// prefix ending in "Hub-", the two bare "-H" forms, or a number from 1 to 20 before "-H",
        /// written with or without a leading zero. For example, 7 matches both its 07 and 7 forms,
        /// while 0, 00 and 21 match none. An empty string returns false, and a null one throws on
        /// Length.
        /// </summary>
        public static bool CheckValidHub(string hwdesc)
        {
            if (hwdesc.Length == 0)
            {
                return false;
            }

            if (hwdesc.StartsWith("Altelix Hub-", StringComparison.Ordinal))
            {
                return true;
            }

            if (hwdesc == "Altelix -H" | hwdesc == "Altelix-H")
            {
                return true;
            }

            // Tries each number in both spellings; for 10 to 20 the two spellings are the same
            // string.
            for (int i = 1; i <= 20; i++)
            {
                if (hwdesc == "Altelix " + i.ToString("00") + "-H" || hwdesc == "Altelix " + i.ToString() + "-H")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds an unsigned number from the digits of str, skipping every other character and
        /// stopping at the first character whose code is below 15, such as tab, line feed or
        /// carriage return. Example: "a1-2\r3" keeps "12" and returns 12. The minus sign is
        /// dropped, so the result is never negative. No digits gives 0, and too many digits make
        /// Convert.ToInt32 throw OverflowException.
        /// </summary>
        public static int parseInt(string str)
        {
            char tmp;
            int tmpi;
            string aux = "";

            for (int i = 0; i < str.Length; i++)
            {
                tmp = str[i];
                tmpi = System.Convert.ToInt32(tmp);

                if (tmpi < 15) // si troba un char de control s'atura
                {
                    break;
                }
                else if (tmpi >= 48 && tmpi <= 57)
                {
                    aux = aux + tmp;
                }
            }

            if (aux.Length == 0)
            {
                aux = "0";
            }

            return System.Convert.ToInt32(aux);
        }

        /// <summary>
        /// Reads setup.ini line by line and matches the key before the first '=' exactly, so case
        /// and spacing count and "Serialize =1" is ignored. Unknown keys are skipped, and a key
        /// that is absent leaves its field as it was. A flag becomes true only when its trimmed
        /// value is "1". Returns false when the file is missing or any step throws; fields read
        /// before the failure keep their new values.
        /// </summary>
        public static bool ConfigRead()
        {
            string aux;
            string caux;
            string ConfigFile;

            try
            {
                ConfigFile = Path.Combine(Global.AppData, "setup.ini");
                if (!System.IO.File.Exists(ConfigFile)) return false;

                using (StreamReader sr = new StreamReader(ConfigFile))
                {
                    while (!sr.EndOfStream)
                    {
                        aux = sr.ReadLine();
                        caux = GetParameter(aux, 0);

                        // Some keys carry a "Global." prefix and some do not; each name must match
                        // what ConfigSave writes, character for character.
                        if (caux == "Global.AutoPrinting")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                Global.AutoPrinting = true;
                            }
                            else
                            {
                                Global.AutoPrinting = false;
                            }
                        }
                        else if (caux == "DefaultPrinter")
                        {
                            Global.DefaultPrinter = GetParameter(aux, 1).Trim();
                        }
                        else if (caux == "Global.AutoPrinting_FAIL")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                Global.AutoPrinting_FAIL = true;
                            }
                            else
                            {
                                Global.AutoPrinting_FAIL = false;
                            }
                        }
                        else if (caux == "Global.AutoPrinting_PASS")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                Global.AutoPrinting_PASS = true;
                            }
                            else
                            {
                                Global.AutoPrinting_PASS = false;
                            }
                        }
                        else if (caux == "SerialPrinter")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                Global.SerialPrinter = true;
                            }
                            else
                            {
                                Global.SerialPrinter = false;
                            }
                        }
                        else if (caux == "SerialPrinter_Port")
                        {
                            // The port name is kept untrimmed, unlike the other text values.
                            Global.SerialPrinter_Port = GetParameter(aux, 1);
                        }
                        else if (caux == "SerialPrinter_Baudrate")
                        {
                            int auxi = 0;
                            if (int.TryParse(GetParameter(aux, 1).Trim(), out auxi))
                            {
                                Global.SerialPrinter_Baudrate = auxi;
                            }
                            else
                            {
                                Global.SerialPrinter_Baudrate = -1;
                            }
                        }
                        else if (caux == "AutoLogging")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                AutoLogging = true;
                            }
                            else
                            {
                                AutoLogging = false;
                            }
                        }
                        else if (caux == "LoggingFile")
                        {
                            LoggingFile = GetParameter(aux, 1).Trim();
                        }
                        else if (caux == "Serialize")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                Global.Serialize = true;
                            }
                            else
                            {
                                Global.Serialize = false;
                            }
                        }
                        else if (caux == "Serialize_ClearPass")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                Global.Serialize_ClearPass = true;
                            }
                            else
                            {
                                Global.Serialize_ClearPass = false;
                            }
                        }
                        else if (caux == "Serialize_ClearFail")
                        {
                            if (GetParameter(aux, 1).Trim() == "1")
                            {
                                Global.Serialize_ClearFail = true;
                            }
                            else
                            {
                                Global.Serialize_ClearFail = false;
                            }
                        }
                        else if (caux == "EMP")
                        {
                            // Untrimmed: the encrypted text may start or end with white space; its line breaks were written as control pictures
                            Global.EngineeringMode_Pass = GetParameter(aux, 1).Replace('\u240D', '\r').Replace('\u240A', '\n');
                            if (Global.EngineeringMode_Pass.Length > 0)
                            {
                                // Decrypts with the same key that ConfigSave encrypts with; if the
                                // two keys differ, the password reads back as different text.
                                Global.EngineeringMode_Pass = StrCrypt(Global.EngineeringMode_Pass, 10031980, false);
                            }
                        }

                    }

                    sr.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites setup.ini with every setting as key=value, booleans as 1 or 0, under the keys
        /// ConfigRead recognises; the reader does not depend on line order. Returns false if the
        /// file cannot be opened or a step throws, for example when EngineeringMode_Pass is null
        /// and StrCrypt reads its Length.
        /// </summary>
        public static bool ConfigSave()
        {
            string aux;

            try
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(Global.AppData, "setup.ini")))
                {
                    if (AutoPrinting)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("Global.AutoPrinting=" + aux);

                    sw.WriteLine("DefaultPrinter=" + Global.DefaultPrinter);

                    if (AutoLogging)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("AutoLogging=" + aux);

                    if (AutoPrinting_FAIL)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("Global.AutoPrinting_FAIL=" + aux);

                    if (AutoPrinting_PASS)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("Global.AutoPrinting_PASS=" + aux);

                    if (SerialPrinter)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("SerialPrinter=" + aux);
                    sw.WriteLine("SerialPrinter_Port=" + SerialPrinter_Port);
                    sw.WriteLine("SerialPrinter_Baudrate=" + System.Convert.ToString(SerialPrinter_Baudrate));

                    sw.WriteLine("LoggingFile=" + LoggingFile);

                    if (Global.Serialize)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("Serialize=" + aux);

                    if (Global.Serialize_ClearFail)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("Serialize_ClearFail=" + aux);

                    if (Global.Serialize_ClearPass)
                    {
                        aux = "1";
                    }
                    else
                    {
                        aux = "0";
                    }
                    sw.WriteLine("Serialize_ClearPass=" + aux);

                    // A line break in the encrypted text would end the line: it is written as its control picture (read back by ConfigRead)
                    aux = Global.StrCrypt(Global.EngineeringMode_Pass, 10031980, true).Replace('\r', '\u240D').Replace('\n', '\u240A');
                    sw.WriteLine("EMP=" + aux);

                    sw.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits a key=value line at its first '='. Parameter 0 returns the text before it, and
        /// any other value returns everything after it, untrimmed. The scan starts at index 1, so
        /// an '=' in the first position is not a separator. Example: "EMP=a=b" gives "EMP" and
        /// "a=b". A line with no usable '=' gives an empty string for both.
        /// </summary>
        public static string GetParameter(string txt, int parameter)
        {
            for (int t = 1; t < txt.Length; t++)
            {
                if (txt[t] == '=')
                {
                    if (parameter == 0)
                    {
                        return txt.Substring(0, t);
                    }
                    else
                    {
                        return txt.Substring(t + 1, txt.Length - t - 1);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Writes project.dat in destFolder as one [SATELLITE]…[END] block per satellite, each
        /// carrying its hub's serial number and port, plus a blank line after each hub. A hub with
        /// no satellites leaves only that blank line, so Project_Load does not recreate it. Returns
        /// false if writing throws.
        /// </summary>
        public static bool Project_Save(string destFolder)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(destFolder, "project.dat")))
                {
                    for (int i = 0; i < Global.Hubs.Count; i++)
                    {
                        if (Global.Hubs[i].Satellites.Count > 0)
                        {
                            for (int j = 0; j < Global.Hubs[i].Satellites.Count; j++)
                            {
                                sw.WriteLine("[SATELLITE]");
                                sw.WriteLine("hub=" + Global.Hubs[i].SN);
                                sw.WriteLine("hubport=" + Global.Hubs[i].port);
                                sw.WriteLine("port=" + Global.Hubs[i].Satellites[j].port);
                                sw.WriteLine("numfibers=" + Global.Hubs[i].Satellites[j].nFibers);
                                sw.WriteLine("sn=" + Global.Hubs[i].Satellites[j].SerialNumber);
                                sw.WriteLine("[END]");
                            }
                        }
                        sw.WriteLine("");
                    }
                }

                // Pumps window messages for about 440 ms (11 passes of 40 ms) after the file is
                // closed, then returns.
                for (int i = 0; i <= 10; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(40);
                }

                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Rebuilds Global.Hubs from project.dat. The list is cleared first, then a two-state
        /// reader (step 0 outside a block, 1 inside) gathers each block's fields and adds the
        /// satellite when it reaches [END]. A hub is created on the first hub= line that names a
        /// new serial number, matched case-insensitively. Returns false if the file is missing,
        /// leaving Hubs untouched, or if a line fails to convert, leaving whatever was loaded
        /// before the failure.
        /// </summary>
        public static bool Project_Load(string destFolder)
        {
            string buffer;
            string command;
            int HubIndex;
            int step;

            // sat properties
            int port = 0;
            byte numfibers = 0;
            string sn = "";

            Hubs_Satellites.t_Hub rHubs;
            Hubs_Satellites myHubs = new Hubs_Satellites();

            string ProjectFile = Path.Combine(destFolder, "project.dat");

            try
            {
                if (!System.IO.File.Exists(ProjectFile)) return false;

                Hubs.Clear();

                // Stays 0 until a hub= line is read, so a block without one adds its satellite to
                // index 0, which throws if no hub exists yet.
                HubIndex = 0;
                step = 0;

                using (StreamReader sr = new StreamReader(ProjectFile))
                {
                    while (!sr.EndOfStream)
                    {
                        buffer = sr.ReadLine();
                        if (step == 0)
                        {
                            if (buffer == "[SATELLITE]")
                            {
                                step = 1;
                            }
                        }
                        else
                        {
                            if (buffer == "[END]")
                            {
                                step = 0;

                                myHubs.Satellite_Add(HubIndex, port, numfibers, sn);
                            }
                            else
                            {
                                // esperem parameters
                                command = GetParameter(buffer, 0);

                                if (command == "hub")
                                {
                                    HubIndex = myHubs.Hubs_FindBySN(GetParameter(buffer, 1).Trim());
                                    // A new serial number starts a hub with an empty port and its
                                    // own satellite list.
                                    if (HubIndex == -1)
                                    {
                                        rHubs.SN = GetParameter(buffer, 1).Trim();
                                        rHubs.port = "";
                                        rHubs.Satellites = new List<Hubs_Satellites.t_Satellite>();
                                        Hubs.Add(rHubs);
                                        HubIndex = Hubs.Count - 1;
                                    }
                                }
                                else if (command == "hubport")
                                {
                                    // Only the first hubport value per hub is kept and later ones
                                    // are ignored; unlike hub, this value is not trimmed.
                                    if (Hubs[HubIndex].port == "")
                                    {
                                        // t_Hub is a struct, so the indexer returns a copy; the
                                        // edited copy must be written back for the list to change.
                                        rHubs = Hubs[HubIndex];
                                        rHubs.port = GetParameter(buffer, 1);
                                        Hubs[HubIndex] = rHubs;
                                    }
                                }
                                else if (command == "port")
                                {
                                    // Non-numeric text throws FormatException, and the load
                                    // returns false.
                                    port = System.Convert.ToInt32(GetParameter(buffer, 1));
                                }
                                else if (command == "numfibers")
                                {
                                    // The value must be 0 to 255 to fit a byte; larger values
                                    // throw OverflowException.
                                    numfibers = System.Convert.ToByte(GetParameter(buffer, 1));
                                }
                                else if (command == "sn")
                                {
                                    sn = GetParameter(buffer, 1);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reversible character scrambler. Key sets four multipliers: Q, M, N and P. Four passes
        /// XOR each code with a neighbour and with (multiplier × a neighbour) mod 256. They run
        /// forward, backward, forward reaching two back, and backward reaching two ahead. Example
        /// with Key 0: Q=11 and M=7, and "AB" (65, 66) becomes 65, 200 after the first pass and
        /// 241, 200 after the second. The two-step passes do nothing when L is 2. The output has
        /// the input's length and may hold any character, line breaks included.
        /// </summary>
        public static string StrCrypt(string sStr, int Key, bool Encrypt)
        {
            int i, L, M, N, P, Q;
            char[] OutStr = new char[sStr.Length];
            int[] C;

            L = sStr.Length;
            C = new int[L + 1];
            Q = 11 + Key % 233;
            M = 7 + Key % 239;
            N = 5 + Key % 241;
            P = 3 + Key % 251;

            for (i = 0; i < L; i++)
            {
                C[i] = System.Convert.ToInt32(sStr[i]);
            }

            // When L is 0 or 1, every loop is skipped and the text comes back unchanged.
            if (Encrypt)
            {
                // Multiplication and % bind tighter than ^, so this computes C[i] ^ C[i-1] ^
                // ((Q*C[i-1]) % 256), where C[i-1] has already been updated in this pass.
                for (i = 1; i < L; i++) C[i] = C[i] ^ C[i - 1] ^ Q * C[i - 1] % 256;
                for (i = L - 2; i >= 0; i--) C[i] = C[i] ^ C[i + 1] ^ M * C[i + 1] % 256;
                for (i = 2; i < L; i++) C[i] = C[i] ^ C[i - 2] ^ N * C[i - 1] % 256;
                for (i = L - 3; i >= 0; i--) C[i] = C[i] ^ C[i + 2] ^ P * C[i + 1] % 256;

                // Codes only ever XOR with char codes and values below 256, so they stay within 16
                // bits and the cast loses nothing.
                for (i = 0; i < L; i++) OutStr[i] = (char)C[i];
            }
            else
            {
                // Decryption undoes the last encrypt pass first, and each pass runs in the
                // opposite direction, so the neighbours it reads are still in the state the
                // matching encrypt step saw.
                for (i = 0; i < L - 2; i++) C[i] = C[i] ^ C[i + 2] ^ P * C[i + 1] % 256;
                for (i = L - 1; i >= 2; i--) C[i] = C[i] ^ C[i - 2] ^ N * C[i - 1] % 256;
                for (i = 0; i < L - 1; i++) C[i] = C[i] ^ C[i + 1] ^ M * C[i + 1] % 256;
                for (i = L - 1; i >= 1; i--) C[i] = C[i] ^ C[i - 1] ^ Q * C[i - 1] % 256;

                for (i = 0; i < L; i++) OutStr[i] = (char)C[i];
            }

            return new string(OutStr);
        }

        /// <summary>
        /// Walks a control tree and gives it one flat palette. The owning form and the backgrounds
        /// of group boxes, panels and buttons become RGB 240,240,240, input controls become the
        /// window color, and tab pages are always recolored. Apart from tab pages and the form, a
        /// control changes only while its BackColor is still SystemColors.Control, so colors set
        /// elsewhere stay. Types are compared exactly, so subclasses of these controls are left
        /// alone.
        /// </summary>
        public static void ColorizeControls(Control.ControlCollection Controls)
        {
            // colorize our screen

            if (Controls.Owner is Form)
            {
                (Controls.Owner as Form).BackColor = Color.FromArgb(240, 240, 240);
            }

            foreach (Control c in Controls)
            {
                if (c.GetType() == typeof(TextBox) ||
                    c.GetType() == typeof(ComboBox) ||
                    c.GetType() == typeof(NumericUpDown) ||
                    c.GetType() == typeof(ListBox) ||
                    c.GetType() == typeof(ToolStripComboBox) ||
                    c.GetType() == typeof(ListView))
                {
                    if (c.BackColor == SystemColors.Control)
                        c.BackColor = SystemColors.Window;
                }
                else if (c.GetType() == typeof(Button) ||
                    c.GetType() == typeof(StatusBar) ||
                    c.GetType() == typeof(StatusBarPanel))
                {
                    if (c.BackColor == SystemColors.Control)
                        c.BackColor = Color.FromArgb(240, 240, 240);
                }
                else if (c.GetType() == typeof(Panel))
                {
                    if (c.BackColor == SystemColors.Control)
                        c.BackColor = Color.FromArgb(240, 240, 240);

                    ColorizeControls(c.Controls);
                }
                else if (c.GetType() == typeof(TabControl))
                {
                    foreach (TabPage tp in (c as TabControl).TabPages)
                    {
                        tp.BackColor = Color.FromArgb(240, 240, 240);
                        ColorizeControls(tp.Controls);
                    }
                }
                else if (c.GetType() == typeof(GroupBox))
                {
                    if (c.BackColor == SystemColors.Control)
                        c.BackColor = Color.FromArgb(240, 240, 240);

                    ColorizeControls(c.Controls);
                }

                try
                {
                    // Descends into any control that has children, including ones handled above,
                    // so panels, group boxes and tab pages are visited twice. The repeat visit
                    // sets the same colors again. Exceptions from a subtree are swallowed and the
                    // loop goes on.
                    if (c.Controls.Count > 0) ColorizeControls(c.Controls);
                }
                catch
                { }
            }
        }
    }
}
