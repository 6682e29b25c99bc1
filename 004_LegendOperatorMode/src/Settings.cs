/*
 * Holds the application's shared settings as static fields and moves them between memory and two
 * text files: a configuration file in cnsDataFolder and a sections file in a folder the caller
 * passes. ReadConfig and WriteConfig map the printer, logging, serial and engineering-password
 * fields to key=value lines, using GetPart to split each line and Scramble to keep the password
 * encoded on disk. SaveSections writes the hub list exposed as sectionList as one delimited block
 * per satellite, and LoadSections rebuilds that list with a two-state parser over the blocks. The
 * other helpers match names against fixed patterns, pull digits out of text and recolour Windows
 * Forms controls. Each file method catches every exception and reports failure as a false result.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

using System.Threading;
using Legend_Operator_Mode;

/// <summary>
/// All members are static, so the fields are one process-wide copy that any code using the class
/// reads and writes directly.
/// </summary>
static class Settings {

    /* ======================================================== */
    // public variables, section #1
    public static int cnsMaxPc04;
    public static string cnsOleName;
    public static bool cnsEngineeringMode;
    /// <summary>
    /// Held decoded in memory. ReadConfig decodes it after reading and WriteConfig encodes it again
    /// before writing.
    /// </summary>
    public static string cnsEngineeringPassword;
    public static bool cnsAutoPrinting;
    public static string cnsPrinterName;
    public static bool cnsPrintPass;
    public static bool cnsPrintFail;
    public static bool cnsSerialPrinter;
    public static string cnsSerialPrinterPort;
    /// <summary>
    /// Holds -1 after ReadConfig meets a baud rate that does not parse, and WriteConfig writes that
    /// -1 back out as it stands.
    /// </summary>
    public static int cnsSerialPrinterBaudRate;
    public static bool cnsAutoLogging;
    public static string cnsLoggingFile;
    public static bool cnsSerialize;
    public static bool cnsClearSerialOnPass;
    public static bool cnsClearSerialOnFail;
    /// <summary>
    /// Base folder for the configuration file. It must be set before ReadConfig or WriteConfig is
    /// called, since a null folder makes Path.Combine throw and both methods then return false.
    /// </summary>
    public static string cnsDataFolder;

    public static DeviceSession deviceSession = new DeviceSession();
    /// <summary>
    /// Returns a reference to Global.Hubs itself rather than a copy of the reference, so Clear, Add
    /// and indexed writes through sectionList change the global list directly.
    /// </summary>
    public static ref List<Hubs_Satellites.t_Hub> sectionList => ref Legend_Operator_Mode.Global.Hubs;
    public static List<Hubs_Satellites.t_Hub> lstRs232 = new List<Hubs_Satellites.t_Hub>();
    public static Hubs_Satellites.t_Satellite [] detailValues = new Hubs_Satellites.t_Satellite [9];

    public static bool isWindows = false;

    // end of public variables, section #1

    /* ======================================================== */
    // module subroutines

    public static bool IsSpecialName(string text) {
        // An empty name is never special. A null name throws here because Length is read before
        // any check.
        if (text.Length == 0) return false;
        // Only the first ten characters are compared, so any longer text that starts with this
        // prefix matches.
        if (text.Length >= 10 && text.Substring(0, 10) == StringTable.cu(-154174777)) return true;
        if (text == StringTable.cu(-154174744)
            |
            text == StringTable.cu(-154174745)) return true;
        // Tries every number from 1 to 20 in two spellings, once formatted with a table format
        // string and once with plain ToString, so both forms of a numbered name match.
        for (int number = 1; number <= 20; number++) {
            if (text == StringTable.cu(-154174827)
                +
                number.ToString(StringTable.cu(-154174846))
                +
                StringTable.cu(-154174789)
                ||
                text == StringTable.cu(-154174827)
                +
                number.ToString()
                +
                StringTable.cu(-154174789))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps only the ASCII digits '0' to '9' and drops everything else, so "A1-2b3" gives "123"
    /// and returns 123. More digits than an int can hold make Convert.ToInt32 throw
    /// OverflowException.
    /// </summary>
    public static int ParseDigits(string text) {
        // collects the digits found in a string into a number

        string digits = string.Empty;
        char character;
        int code;

        for (int position = 0; position < text.Length; position++) {
            character = text[position];

            code = Convert.ToInt32(character);
            // Stops at the first character with a code below 15, such as tab, line feed or
            // carriage return, so digits after a line break are ignored. Codes 15 to 31 are
            // skipped like any other non-digit.
            if (code < 15)
                // control character found
                break;
            if (code >= 48 && code <= 57)
                // valid data found
                digits += character.ToString();
        }
        // With no digits found, a fallback table string is converted instead, so the result does
        // not depend on the input.
        if (digits.Length == 0) digits = StringTable.cu(-154174796);
        return Convert.ToInt32(digits);
    }

    /// <summary>
    /// Returns false when the file is missing or any read or parse step throws. Keys absent from
    /// the file leave their fields unchanged, unknown keys are skipped, and when a key appears
    /// twice the later line wins.
    /// </summary>
    public static bool ReadConfig() {
        // reads external configuration file

        string line, key;

        try {

            string configPath = Path.Combine(cnsDataFolder, StringTable.cu(-154174804));

            if (File.Exists(configPath) == false)
                return false;

            using (StreamReader reader = new StreamReader(configPath)) {
                while (reader.EndOfStream == false) {
                    line = reader.ReadLine();
                    // Keys are compared untrimmed, so a space before the '=' stops the line from
                    // matching any setting.
                    key = GetPart(line, 0);
                    if (key == StringTable.cu(-154175140)) { // auto printing
                        // A flag is true only when the trimmed value equals this one table string,
                        // and any other value turns it off. WriteConfig writes the same string for
                        // true, so a write followed by a read keeps every flag.
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsAutoPrinting = true;
                        else cnsAutoPrinting = false;
                    }
                    else if (key == StringTable.cu(-154175106)) { // printer name
                        cnsPrinterName = GetPart(line, 1).Trim();
                    }
                    else if (key == StringTable.cu(-154175133)) { // print fail
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsPrintFail = true;
                        else cnsPrintFail = false;
                    }
                    else if (key == StringTable.cu(-154175230)) { // print pass
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsPrintPass = true;
                        else cnsPrintPass = false;
                    }
                    else if (key == StringTable.cu(-154175199)) { // serial printer
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsSerialPrinter = true;
                        else cnsSerialPrinter = false;
                    }
                    else if (key == StringTable.cu(-154175019)) {
                        // Unlike the other text values, the port is stored untrimmed, so spaces
                        // around it are kept.
                        cnsSerialPrinterPort = GetPart(line, 1);
                    }
                    else if (key == StringTable.cu(-154174978)) {
                        int baudRate = 0;
                        // An unparsable baud rate is stored as -1 rather than keeping the previous
                        // value.
                        if (int.TryParse(GetPart(line, 1).Trim(), out baudRate)) cnsSerialPrinterBaudRate = baudRate;
                        else cnsSerialPrinterBaudRate = -1;
                    }
                    else if (key == StringTable.cu(-154175077)) {
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsAutoLogging = true;
                        else cnsAutoLogging = false;
                    }
                    else if (key == StringTable.cu(-154175091)) {
                        cnsLoggingFile = GetPart(line, 1).Trim();
                    }
                    else if (key == StringTable.cu(-154175041)) {
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsSerialize = true;
                        else cnsSerialize = false;
                    }
                    else if (key == StringTable.cu(-154175057)) {
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsClearSerialOnPass = true;
                        else cnsClearSerialOnPass = false;
                    }
                    else if (key == StringTable.cu(-154175415)) {
                        if (GetPart(line, 1).Trim() == StringTable.cu(-154175162)) cnsClearSerialOnFail = true;
                        else cnsClearSerialOnFail = false;
                    }
                    else if (key == StringTable.cu(-154175373)) {
                        cnsEngineeringPassword = GetPart(line, 1).Trim();
                        // The password is kept scrambled in the file and decoded only when not empty.
                        if (cnsEngineeringPassword.Length > 0)
                            cnsEngineeringPassword = Scramble(cnsEngineeringPassword, 10031980, false);
                    }
                } // end of while

                reader.Close();
            }

        }
        catch {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Overwrites the whole file with the current fields. The lines come out in a different order
    /// from ReadConfig's checks, which does not matter because ReadConfig matches each line by key.
    /// </summary>
    public static bool WriteConfig() {
        // writes external configuration file

        try {

            using (StreamWriter writer = new StreamWriter(Path.Combine(cnsDataFolder, StringTable.cu(-154174804)))) {

                string value;

                if (cnsAutoPrinting == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                // Each line is a fixed table prefix followed by the value. The prefixes must keep
                // producing the keys that ReadConfig compares against, or the settings will not
                // load back.
                writer.WriteLine(StringTable.cu(-154175379) + value);

                writer.WriteLine(StringTable.cu(-154175480) + cnsPrinterName);

                if (cnsAutoLogging == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                writer.WriteLine(StringTable.cu(-154175426) + value);

                if (cnsPrintFail == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                writer.WriteLine(StringTable.cu(-154175455) + value);

                if (cnsPrintPass == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                writer.WriteLine(StringTable.cu(-154175295) + value);

                if (cnsSerialPrinter == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                writer.WriteLine(StringTable.cu(-154175263) + value);

                writer.WriteLine(StringTable.cu(-154175338) + cnsSerialPrinterPort);

                writer.WriteLine(StringTable.cu(-154175312) + Convert.ToString(cnsSerialPrinterBaudRate));

                writer.WriteLine(StringTable.cu(-154173602) + cnsLoggingFile);

                if (cnsSerialize == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                writer.WriteLine(StringTable.cu(-154173631) + value);

                if (cnsClearSerialOnFail == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                writer.WriteLine(StringTable.cu(-154173582) + value);

                if (cnsClearSerialOnPass == true) value = StringTable.cu(-154175162);
                else value = StringTable.cu(-154174796);
                writer.WriteLine(StringTable.cu(-154173667) + value);

                // Must stay symmetric with the decode in ReadConfig. A null password throws here, and
                // the catch turns that into a false result.
                value = Scramble(cnsEngineeringPassword, 10031980, true);
                writer.WriteLine(StringTable.cu(-154173640) + value);

                writer.Close();
            }

            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// Splits at the first '=' found from the second character on. Part 0 is the text before it and
    /// any other part number gives the rest, so "Port=COM3" gives "Port" and "COM3", and "a=b=c"
    /// gives "a" and "b=c".
    /// </summary>
    public static string GetPart(string line, int part) {
        // The search starts at 1, so a leading '=' is treated as part of the key: "=a=b" gives
        // "=a" and "b".
        for (int position = 1; position < line.Length; position++)
            if (line[position] == '=') {
                if (part == 0) return line.Substring(0, position);
                else return line.Substring(position + 1, line.Length - position - 1);
            }
        // A line with no usable '=' gives an empty string for every part.
        return string.Empty;
    }

    /// <summary>
    /// Overwrites the file. Each detail becomes its own block that repeats the entry's SN and port,
    /// so entries with no details write only the separating blank line.
    /// </summary>
    public static bool SaveSections(string folder) {
        // writes sections of file

        try {

            int entryIndex, detailIndex;

            // Writes to the folder passed in, not to cnsDataFolder, and overwrites any existing
            // sections file.
            using (StreamWriter StreamWrite = new StreamWriter(Path.Combine(folder, StringTable.cu(-154173645)))) {

                for (entryIndex = 0; entryIndex < sectionList.Count; entryIndex++) {
                    if (sectionList[entryIndex].Satellites.Count > 0) {
                        for (detailIndex = 0; detailIndex < sectionList[entryIndex].Satellites.Count; detailIndex++) {
                            // Each block runs from a start marker to an end marker, the same two
                            // lines LoadSections watches for to enter and leave a block.
                            StreamWrite.WriteLine(StringTable.cu(-154173659));
                            StreamWrite.WriteLine(StringTable.cu(-154173481) + sectionList[entryIndex].SN);
                            StreamWrite.WriteLine(StringTable.cu(-154173502) + sectionList[entryIndex].port);
                            StreamWrite.WriteLine(StringTable.cu(-154173455) + sectionList[entryIndex].Satellites[detailIndex].port);
                            StreamWrite.WriteLine(StringTable.cu(-154173459) + sectionList[entryIndex].Satellites[detailIndex].nFibers);
                            StreamWrite.WriteLine(StringTable.cu(-154173538) + sectionList[entryIndex].Satellites[detailIndex].SerialNumber);
                            StreamWrite.WriteLine(StringTable.cu(-154174558));
                        }
                    }
                    // Written once after each entry's blocks, whether or not it has details.
                    // LoadSections ignores lines outside a block.
                    StreamWrite.WriteLine(string.Empty);
                }
            }

            // give time to the file to unlock, in case it has to be read immediately
            for (entryIndex = 0; entryIndex <= 10; entryIndex++) {
                // The writer is already disposed at this point. Eleven passes of 40 ms keep the UI
                // pumping messages for about 440 ms before the method returns.
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(40);
            }

            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// Returns false and keeps the current list when the file is missing. Once reading starts the
    /// list is cleared first, so an exception partway through leaves only the entries parsed so
    /// far.
    /// </summary>
    public static bool LoadSections(string folder) {
        // reads sections saved in file
        // ---------------------------------------------------------------

        string line, key;
        int entryIndex, state;

        int number = 0;
        byte numFibers = 0;
        string name = string.Empty;

        Hubs_Satellites.t_Hub entry;
        Hubs_Satellites hubsSatellites = new Hubs_Satellites();

        string filePath = Path.Combine(folder, StringTable.cu(-154173645));

        try {

            if (File.Exists(filePath) == false)
                return false;

            sectionList.Clear();
            // Starts at 0 and carries over between blocks, so a block with no section-name line
            // adds its detail to whichever entry was used last.
            entryIndex = 0;
            // State 0 skips lines until a block starts. State 1 collects key lines until the block
            // ends, then adds one detail.
            state = 0;
            using (StreamReader StreamRead = new StreamReader(filePath)) {
                while (StreamRead.EndOfStream == false) {

                    line = StreamRead.ReadLine();

                    if (state == 0) {
                        if (line == StringTable.cu(-154173659))
                            state = 1;

                    }
                    else if (state == 1) {
                        if (line == StringTable.cu(-154174558)) {
                            state = 0;
                            // Number, numFibers and name are not reset between blocks. A block missing
                            // one of them reuses the value from the previous block.
                            hubsSatellites.Satellite_Add(entryIndex, number, numFibers, name);

                        }
                        else {
                            key = GetPart(line, 0);
                            if (key == StringTable.cu(-154173560)) { // section name
                                // An entry that already exists is reused, so repeated blocks for
                                // the same SN add their details to one entry instead of
                                // duplicating it.
                                entryIndex = hubsSatellites.Hubs_FindBySN(GetPart(line, 1).Trim());
                                if (entryIndex == -1) { // section not found
                                    // t_Hub is a struct, which is why every field must be
                                    // assigned before it is added.
                                    entry.SN = GetPart(line, 1).Trim();
                                    entry.port = string.Empty;
                                    entry.Satellites = new List<Hubs_Satellites.t_Satellite>();
                                    sectionList.Add(entry);
                                    // A new entry is appended, so its index is the last position
                                    // in the list.
                                    entryIndex = sectionList.Count - 1;
                                }
                            }
                            else if (key == StringTable.cu(-154173566)) { // destiny
                                // Only the first port seen for an entry is kept, and later blocks
                                // for that entry cannot change it.
                                if (sectionList[entryIndex].port == string.Empty) {
                                    // Copying the struct out, changing it and storing it back is
                                    // needed because the list indexer returns a copy of the
                                    // struct.
                                    entry = sectionList[entryIndex];
                                    entry.port = GetPart(line, 1);
                                    sectionList[entryIndex] = entry;
                                }
                            }
                            else if (key == StringTable.cu(-154173520)) { // number
                                // Convert.ToInt32 and Convert.ToByte throw on text that is not a
                                // number or is out of range, such as a fiber count above 255, and
                                // the whole load then returns false.
                                number = Convert.ToInt32(GetPart(line, 1));
                            }
                            else if (key == StringTable.cu(-154173525)) { // fibers
                                numFibers = Convert.ToByte(GetPart(line, 1));
                            }
                            else if (key == StringTable.cu(-154173861)) { // name
                                name = GetPart(line, 1);
                            }
                        }
                    }

                }
            }

            return true;
        }
        catch {
            return false;
        }
    }

    /// <summary>
    /// Applies four reversible mixing passes to the character codes. Decoding runs the same passes
    /// in reverse order and reverse direction, and it only restores the text when it is given the
    /// same key that was used to encode. A null text throws, and empty or one-character text comes
    /// back unchanged.
    /// </summary>
    public static string Scramble(string text, int key, bool encode) {
        // encodes / decodes strings

        int index;
        int[] codes;
        int length;

        char[] result = new char[text.Length];

        length = text.Length;
        codes = new int[length + 1];

        // Each factor comes from the key: with a key of 0 they are 11, 7, 5 and 3.
        int factor1 = 11 + key % 233;
        int factor2 = 7 + key % 239;
        int factor3 = 5 + key % 241;
        int factor4 = 3 + key % 251;

        for (index = 0; index < length; index++)
            codes[index] = Convert.ToInt32(text[index]);

        if (encode == true) {

            // Each code is XORed with its already-updated neighbour and with (factor times that
            // neighbour) mod 256. Multiplication and % bind tighter than ^, so the product is
            // reduced before the XOR.
            for (index = 1; index < length; index++)
                codes[index] = codes[index] ^ codes[index - 1] ^ factor1 * codes[index - 1] % 256;

            for (index = length - 2; index >= 0; index--)
                codes[index] = codes[index] ^ codes[index + 1] ^ factor2 * codes[index + 1] % 256;

            // These two passes reach two positions away, so they change nothing for texts shorter
            // than three characters.
            for (index = 2; index < length; index++)
                codes[index] = codes[index] ^ codes[index - 2] ^ factor3 * codes[index - 1] % 256;

            for (index = length - 3; index >= 0; index--)
                codes[index] = codes[index] ^ codes[index + 2] ^ factor4 * codes[index + 1] % 256;

            for (index = 0; index < length; index++)
                result[index] = (char)codes[index];

        }
        else {

            // Each decode step reads neighbours that still hold their encoded values, which is
            // what lets it undo a forward step. For example, with key 0 encoding "AB" gives codes
            // 241 and 200, and decoding turns 241 back into 65 and then 200 back into 66.
            for (index = 0; index < length - 2; index++)
                codes[index] = codes[index] ^ codes[index + 2] ^ factor4 * codes[index + 1] % 256;

            for (index = length - 1; index >= 2; index--)
                codes[index] = codes[index] ^ codes[index - 2] ^ factor3 * codes[index - 1] % 256;

            for (index = 0; index < length - 1; index++)
                codes[index] = codes[index] ^ codes[index + 1] ^ factor2 * codes[index + 1] % 256;

            for (index = length - 1; index >= 1; index--)
                codes[index] = codes[index] ^ codes[index - 1] ^ factor1 * codes[index - 1] % 256;

            for (index = 0; index < length; index++)
                result[index] = (char)codes[index];

        }

        return new string(result);
    }

    /// <summary>
    /// Recolours only controls still on the default SystemColors.Control, so colours set elsewhere
    /// are kept. Control types are compared exactly, so derived control types are not matched;
    /// the owning form, usually of a derived form class, is matched as any Form.
    /// </summary>
    public static void ApplyColors(Control.ControlCollection controls) {

        // The owning form is recoloured every time, whatever its current colour.
        if (controls.Owner is System.Windows.Forms.Form)
            (controls.Owner as Form).BackColor = Color.FromArgb(240, 240, 240);

        foreach (Control control in controls) {
            // Input controls still on the default control colour get the window colour. Buttons,
            // status bars, panels and group boxes below get the fixed light grey.
            if (control.GetType() == typeof(System.Windows.Forms.TextBox) ||
                control.GetType() == typeof(System.Windows.Forms.ComboBox) ||
                control.GetType() == typeof(System.Windows.Forms.NumericUpDown) ||
                control.GetType() == typeof(System.Windows.Forms.ListBox) ||
                control.GetType() == typeof(System.Windows.Forms.ToolStripComboBox) ||
                control.GetType() == typeof(System.Windows.Forms.ListView)) {
                if (control.BackColor == SystemColors.Control)
                    control.BackColor = SystemColors.Window;

            }
            else if (control.GetType() == typeof(System.Windows.Forms.Button) ||
                control.GetType() == typeof(System.Windows.Forms.StatusBar) ||
                control.GetType() == typeof(System.Windows.Forms.StatusBarPanel)) {
                if (control.BackColor == SystemColors.Control)
                    control.BackColor = Color.FromArgb(240, 240, 240);

            }
            else if (control.GetType() == typeof(System.Windows.Forms.Panel)) {
                if (control.BackColor == SystemColors.Control)
                    control.BackColor = Color.FromArgb(240, 240, 240);
                ApplyColors(control.Controls);

            }
            else if (control.GetType() == typeof(System.Windows.Forms.TabControl)) {
                // Tab pages are recoloured without the default-colour check, so any colour set on
                // a page is replaced.
                foreach (TabPage tabPage in (control as TabControl).TabPages) {
                    tabPage.BackColor = Color.FromArgb(240, 240, 240);
                    ApplyColors(tabPage.Controls);
                }

            }
            else if (control.GetType() == typeof(System.Windows.Forms.GroupBox)) {
                if (control.BackColor == SystemColors.Control)
                    control.BackColor = Color.FromArgb(240, 240, 240);
                ApplyColors(control.Controls);

            }

            // Recurses into any control that has children, which also reaches containers not
            // matched above, such as user controls. Any exception from a child collection is
            // ignored, so one control cannot stop the rest of the walk.
            try {
                if (control.Controls.Count > 0)
                    ApplyColors(control.Controls);
            }
            catch {
            }

        }

    }

    // end of module subroutines

} // end of class "Settings"
