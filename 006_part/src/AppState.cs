using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Shared state and helpers of the program: the settings, the instrument link, per-channel records
/// and the steps that talk to the instrument. Only the members the forms use are here. The
/// instrument's command texts are hidden; a member that would need a command no caller supplies
/// does not make one up and reports failure (see README).
/// </summary>
internal static class AppState
{
    public const int MaxChannels = 20;

    // Start-up (Program.Main)
    public static bool IsNewOs;
    public static string PortName;
    public static bool ma = true;
    public static string SettingsFolder;
    public static bool HasConfigFile;

    // Editions, modes and process state
    public static EditionKind Edition;
    public static RunMode Mode;
    public static ProcessMode CurrentProcessMode;
    public static ProcessMode deviceFW;
    public static string DeviceName = string.Empty;
    public static string ModelName = string.Empty;
    public static int DeviceId;
    public static bool IsModernStyle = true;
    public static bool IsPrimaryInstance = true;
    public static bool IsTargetVersion;
    public static bool IsAdmin;
    public static bool Is64BitOs = Environment.Is64BitOperatingSystem;
    public static bool HideTipsAtStartup;

    // The instrument link and its listening mode
    public static DataSource Device = new DataSource();
    public static bool UsesSerialPort = true;
    public static bool IsStandalone = true;
    public static bool AutoListen;
    public static bool ListeningSupported = true;
    public static bool RemoteMode;
    public static string Terminator = string.Empty;
    // No line of the code names the instrument's rate; 9600 8N1 is used.
    public static int BaudRate = 9600;

    // Channels and per-channel records
    public static int ChannelCount = 8;
    public static ChannelSetting[] Channels = NewChannels();
    public static ResultRow[] Results = new ResultRow[MaxChannels];
    public static FactorSet[] Factors = new FactorSet[MaxChannels];
    public static TableRow[] tableData = new TableRow[MaxChannels];
    public static RowInfo[] RowInfos = new RowInfo[MaxChannels];
    public static bool[] RowChecks = NewChecks();
    public static ModeInfo[] ModeInfos = new ModeInfo[1];
    public static DeviceInfo[] Devices = new DeviceInfo[1];
    public static int DeviceCount;
    public static int RequiredDeviceCount = 1;
    public static bool MultiDevice;

    // Gates: -1 is an unknown version and skips the gate
    public static int FirmwareVersion = -1;
    public static int MinimumFirmwareVersion;
    public static bool SkipVersionCheck;
    public static bool mi;
    public static int PointCount;
    public static int MinPointCount = 1;
    public static int nrBackups;
    public static int nrBackupsMin;

    // Labels and form state restored at load
    public static string SourceText = string.Empty;
    public static string DataSizeText = string.Empty;
    public static bool ShowModeValue;
    public static string ModeValue = string.Empty;
    public static string ModeText = string.Empty;
    public static string InfoText = string.Empty;
    public static int MeasurementCount;
    public static int my;
    public static int mx;
    public static bool NoSavedFormState;
    public static int nd;
    public static bool SignPackage;
    public static float lv;
    public static int lw;
    public static bool OptionChecked;
    public static int SourceIndex;
    public static bool ShowDeviceColumns;
    public static bool ShowGainColumn;
    public static bool AskToSave = true;
    public static bool UseDotDecimal = true;
    public static bool LongChannelFormat;
    public static bool skipColorimeter;
    public static string sessionInfo = string.Empty;

    // Measurement limits and run settings
    public static int TargetValue;
    public static int TargetLevel;
    public static int ReferenceCount;
    public static bool ExtendedMode;
    public static int MinCount;
    public static int PassCount = 1;
    public static float MinPercent;
    public static float MaxPercent = 100f;
    public static bool UsePercent;
    public static int StepLevel;
    public static bool LevelCheck;
    public static bool LevelCheckExtended;
    public static float MinLevelPercent;
    public static float MaxLevelPercent = 100f;
    public static int MinRawCount;
    public static float MinimumSignal;
    public static int AverageCount = 1;
    public static int FilterLevel = 1;

    // Device-side slots and modes passed to the store/sync steps
    public static int StoreAddress;
    public static int StateSlot;
    public static int ReloadMode;
    public static int SyncMode;
    public static int CommitMode;

    // Settings files
    public static object Settings;
    public static string SettingsPath = string.Empty;
    public static string SettingsFile = string.Empty;
    public static string Version = string.Empty;

    // Import (ColumnPickerForm, MainForm)
    public static List<string> ImportLines = new List<string>();
    public static char ImportDelimiter = ',';
    public static List<int> ImportFields = new List<int>();
    public static List<int> ImportColumns = new List<int>();
    public static int ImportStartRow;
    public static List<SourceRow> ImportRows = new List<SourceRow>();
    public static int ImportStep = 1;
    public static char Separator = ',';
    public static List<int> SourceFields = new List<int>();
    public static List<int> TargetColumns = new List<int>();

    static ChannelSetting[] NewChannels()
    {
        ChannelSetting[] channels = new ChannelSetting[MaxChannels];
        for (int i = 0; i < channels.Length; i++) { channels[i].Gain = 100; channels[i].Trim = 100; channels[i].Scale = 1d; }
        return channels;
    }

    static bool[] NewChecks()
    {
        bool[] checks = new bool[MaxChannels];
        for (int i = 0; i < checks.Length; i++) { checks[i] = true; }
        return checks;
    }

    public enum EditionKind
    {
        Options,
        Filter,
        Limits,
        Basic,
        Output,
        Actions,
        Advanced,
        Detailed,
        ColorTable,
        Full,
        GFH_PACK_FIRMWARE_ID_APSS_ONLY,
        GFH_PACK_FIRMWARE_ID_EHOSTDL,
        GFH_PACK_FIRMWARE_ID_QSB2,
        GFH_PACK_FIRMWARE_ID_SAHARA,
        GFH_PACK_FIRMWARE_ID_SAHARA_UART,
        GFH_PACK_FIRMWARE_ID_SBL,
        GFH_PACK_FIRMWARE_ID_SECDL,
        GFH_PACK_FIRMWARE_ID_STREAMING_EDL,
        LampEmission,
        MultiCombined,
        MultiEmission,
        MultiIncidence,
        MultiRange,
        Normalization,
        OffsetOnly,
        Reference,
        SingleEmission,
        SingleIncidence,
        Spectral,
        Standard
    }

    public enum RunMode
    {
        Standard,
        Advanced,
        BOOT,
        Basic,
        Calculation,
        EDL,
        EHOST_UART,
        Extended,
        FFU,
        FLASH,
        Factory,
        HighRange,
        Infrared,
        MelfaR3Cad,
        MelfaWorks3dCad,
        MelfaWorksR2,
        R3Simulator,
        Rc2008,
        RcPlus1,
        RcPlus50,
        RcPlus70,
        ReadOnly,
        STREAMING,
        거리,
        기타
    }

    public enum ProcessMode
    {
        None,
        CANCEL_CHECK,
        CANCEL_USBCOM,
        CANCEL_USBSER,
        Default,
        MUNKI,
        Normal,
        Prepared,
        Verify
    }

    // CHECK is the tick-box column that MainForm.cs adds as Selected, and CHECK_STATUS
    // (the pipe's status text) its status column Status1, and Identifier (the import's first
    // field, offered under the Comment column's header text) and Description (the one column whose
    // edits are free text) the Comment column, and StateIcon and StatusIcon (where the pass and
    // fail icons go) the image column Icon, the only one an edition adds: one value each.
    public enum ColumnKey
    {
        Amplitude,
        Blink1,
        Blink2,
        Blink3,
        ChangePointCheck,
        Channel,
        CoeffA,
        CoeffB,
        CoeffC,
        ColorValue1,
        ColorValue2,
        ColorValue3,
        Comment,
        Identifier = Comment,
        Description = Comment,
        CorrectionCheck,
        Count,
        Data_BackupAuto,
        Data_BackupAutoFileName,
        Data_BackupManualFileName,
        Data_CalibrationAutoReadingsFileName,
        Data_CalibrationManualReadingsFileName,
        Data_ColorAtEnd_Blue,
        Data_ColorAtEnd_Green,
        Data_ColorAtEnd_Red,
        Data_ColorAtStart_Blue,
        Data_ColorAtStart_Green,
        Data_ColorAtStart_Red,
        Data_FrameDelta_Blue,
        Data_FrameDelta_Green,
        Data_FrameDelta_Red,
        Data_RestoreAuto,
        Data_RestoreAutoFileName,
        Data_RestoreManualFileName,
        Deviation,
        DeviationA,
        DeviationB,
        DeviationC,
        EXPECTED_CRC,
        EXPECTED_LENGTH,
        EmissionValue,
        Factor,
        Factor1,
        Factor2,
        Factor3,
        FactorResult,
        Gain,
        Gain1,
        Gain2,
        Gain3,
        High1,
        High2,
        High3,
        HighStatus1,
        HighStatus2,
        HighStatus3,
        IMAGE_CRC,
        IMAGE_CRC_SBL,
        IMAGE_CRC_TZ,
        IMAGE_LENGTH,
        IMAGE_LENGTH_SBL,
        IMAGE_LENGTH_TZ,
        Icon,
        StateIcon = Icon,
        StatusIcon = Icon,
        Input,
        InputGain,
        InputOffset,
        InputSlope,
        InputTargetA,
        InputTargetB,
        InputTargetC,
        InputWavelength,
        Interval,
        JointChangePoint,
        JointChangePointDiff,
        JointCorrection,
        JointCorrectionDiff,
        JointScale,
        JointScaleDiff,
        Level,
        LevelResult,
        LevelValue,
        Low1,
        Low2,
        Low3,
        LowStatus1,
        LowStatus2,
        LowStatus3,
        Marker,
        Measured,
        MeasurementCount,
        Model,
        NormalTest1,
        NormalTest2,
        NormalTest3,
        NormalTest4,
        Number,
        Offset,
        Offset1,
        Offset2,
        Offset3,
        OffsetA,
        OffsetB,
        Output,
        PACK_RESULT,
        Percent,
        PixelCount,
        RECEIVED_ADDR,
        RECEIVED_CRC,
        RECEIVED_LENGTH,
        RECEIVED_LENGTH_SBL,
        RECEIVED_LENGTH_TZ,
        RangeOffset,
        RangeResult,
        RangeValue,
        RawCount,
        RawValue,
        ReadingA,
        ReadingB,
        Reference,
        ReferenceA,
        ReferenceB,
        ReferenceC,
        ReferenceD,
        ReferenceE,
        ReferenceF,
        ReferenceLevel,
        ReferenceRange,
        ReferenceValue,
        Result,
        Result1,
        Result2,
        Result3,
        ResultA,
        ResultA1,
        ResultA2,
        ResultA3,
        ResultB,
        ResultB1,
        ResultB2,
        ResultB3,
        ResultC,
        ResultC1,
        ResultC2,
        ResultC3,
        ResultStatus1,
        ResultStatus2,
        ResultStatus3,
        Samples,
        ScaleCheck,
        Selected,
        CHECK = Selected,
        SerialNumber,
        SetPointHigh,
        SetPointLow,
        SetpointA1,
        SetpointA2,
        SetpointA3,
        SetpointB1,
        SetpointB2,
        SetpointB3,
        SetpointC1,
        SetpointC2,
        SetpointC3,
        Signal,
        Slope1,
        Slope2,
        Slope3,
        Status,
        Status1,
        CHECK_STATUS = Status1,
        Status2,
        Status3,
        StatusA,
        StatusB,
        StatusC,
        TTest1,
        TTest2,
        TTest3,
        TTest4,
        TargetA,
        TargetB,
        TargetC,
        Trim,
        TrimState,
        Value,
        Value1,
        Value10,
        Value11,
        Value12,
        Value2,
        Value3,
        Value4,
        Value5,
        Value6,
        Value7,
        Value8,
        Value9,
        ValueA,
        ValueA1,
        ValueA2,
        ValueA3,
        ValueAResult,
        ValueB,
        ValueB1,
        ValueB2,
        ValueB3,
        ValueBResult,
        ValueC,
        ValueC1,
        ValueC2,
        ValueC3,
        ValueCResult,
        ValueD,
        ValueE,
        ValueF,
        Wavelength,
        XyzChangePoint,
        XyzChangePointDiff,
        XyzCorrection,
        XyzCorrectionDiff,
        XyzPowerChangePoint,
        XyzPowerChangePointDiff,
        XyzPowerCorrection,
        XyzPowerCorrectionDiff,
        XyzPowerScale,
        XyzPowerScaleDiff,
        XyzScale,
        XyzScaleDiff,
        ZeroA,
        ZeroAResult,
        ZeroB,
        ZeroBResult
    }

    // MainForm.cs names the kinds Text/CheckBox/Image, AddColumn tests VALUE/CHECKBOX/IMAGE: one value each.
    public enum ColumnKind
    {
        VALUE,
        CHECKBOX,
        IMAGE,
        Text = VALUE,
        CheckBox = CHECKBOX,
        Image = IMAGE
    }

    // Ok is 0 (the transfer tests status != 0); Success is the same value.
    public enum RunStatus
    {
        Ok,
        ERROR,
        CANCEL_EXCEPTION,
        CANCEL_NOT_READY,
        Success = Ok
    }

    public enum ActionStep
    {
        Backup,
        CMD_GFH_PACK_MAGIC_SBL,
        CMD_GFH_PACK_MAGIC_TZ,
        CMD_GFH_PACK_OFFSET,
        CMD_GFH_PACK_PACK_FIRMWARE,
        CMD_GFH_PACK_SET_HEADER,
        CMD_GFH_PACK_SET_MAGIC,
        CMD_GFH_PACK_SIGN,
        Calculate,
        Compare,
        Measure,
        ReadResults
    }

    public enum RangeState
    {
        NotApplicable,
        Low,
        High,
        InRange
    }

    public struct ChannelRow
    {
        public bool pr, pq, Underflow, Overflow;
        public float Scale, ChangePoint, Correction, ReadingA, ReadingB, Amplitude, Signal, Factor, Percent, Value, LevelPercent, MeasuredA, MeasuredB, MeasuredRange;
        public double ReferenceA, ReferenceB, ReferenceC, ValueA, ValueB, ValueC, ValueD, ValueE, ValueF, RangeValue, ZeroA, ZeroB, RawA, RawB, RawC, MeasuredLevel;
        public int deviceFrameStart, Count, RawCount, Gain, Samples;
    }

    public struct SourceRow
    {
        public string ox;
        public int LineIndex;
        public float oy;
        public float oz;
        public string Line;
    }

    public struct RecordItem
    {
    }

    public struct ResultRow
    {
        public int ol, oq, os, ot, RangeOffset;
        public double GainRatio;
        public float OffsetA, OffsetB;
        public object ov;
    }

    public struct ModeInfo { public bool ExtendedMode; }

    public struct FactorSet { public float FactorA, FactorB, FactorC; }

    public struct TableRow { public RowStatus sessionPhase; }

    public struct RowInfo { public int State; }

    public struct DeviceInfo { public int CalRatio; }

    public struct ChannelSetting
    {
        public int Gain;
        public int Trim;
        public double Scale;
    }

    // ---- Look and text helpers ----

    /// <summary>Gives the controls, and the controls inside them, the classic grey look.</summary>
    public static void ApplyClassicStyle(Control.ControlCollection controls)
    {
        foreach (Control control in controls)
        {
            if (control is GroupBox || control is Panel || control is Label || control is CheckBox || control is RadioButton || control is TabPage || control is TrackBar)
            {
                control.BackColor = Color.FromArgb(240, 240, 240);
            }
            ApplyClassicStyle(control.Controls);
        }
    }

    /// <summary>Makes a number typed with ',' or '.' readable by double.TryParse in this culture.</summary>
    public static string NormalizeDecimal(string s)
    {
        if (s == null) { return string.Empty; }
        string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        return s.Trim().Replace(",", separator).Replace(".", separator);
    }

    /// <summary>Keeps only what a number is made of: digits, sign, decimal separator and exponent.</summary>
    public static string CleanNumber(string s)
    {
        StringBuilder text = new StringBuilder();
        foreach (char c in NormalizeDecimal(s))
        {
            if (char.IsDigit(c) || c == '-' || c == '+' || c == 'e' || c == 'E' || CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.IndexOf(c) >= 0) { text.Append(c); }
        }
        return text.ToString();
    }

    /// <summary>Part 0 is the key of a "key=value" line, any other part its value.</summary>
    public static string GetField(string line, int part)
    {
        int at = line.IndexOf('=');
        if (at < 0) { return part == 0 ? line.Trim() : string.Empty; }
        return part == 0 ? line.Substring(0, at).Trim() : line.Substring(at + 1).Trim();
    }

    /// <summary>A value that came over the pipe, as it is shown in a grid cell.</summary>
    public static string ToCellValue(string s)
    {
        return s == null ? string.Empty : s.Trim();
    }

    public static int GetDeviceIndex(int n)
    {
        return n;
    }

    /// <summary>The count for the selected source; no source has a known conversion, so it is kept.</summary>
    public static int ConvertValue(int value, int sourceIndex, bool confirm)
    {
        return value;
    }

    public static void Log(string text)
    {
        Trace.WriteLine(text);
    }

    public static void OpenDocument(Form owner, string path)
    {
        try { Process.Start(path); }
        catch (Exception ex) { MessageBox.Show(owner, path + Environment.NewLine + ex.Message, owner.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
    }

    public static DialogResult ShowInputDialog(Form owner, string title, string prompt, ref string value, bool flag)
    {
        using (Form dialog = new Form())
        {
            Label label = new Label { Text = prompt, Location = new Point(12, 12), Size = new Size(276, 40) };
            TextBox box = new TextBox { Text = value, Location = new Point(12, 56), Width = 276 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 90) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 90) };
            dialog.Text = title;
            dialog.ClientSize = new Size(300, 125);
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.MinimizeBox = dialog.MaximizeBox = dialog.ShowInTaskbar = false;
            dialog.Controls.AddRange(new Control[] { label, box, ok, cancel });
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
            DialogResult result = dialog.ShowDialog(owner);
            if (result == DialogResult.OK) { value = box.Text; }
            return result;
        }
    }

    // ---- Saved form state ----

    /// <summary>The form state kept between runs, a "key=value" text file in the settings folder (SettingsFolder).</summary>
    static string FormStateFile
    {
        get { return System.IO.Path.Combine(SettingsFolder ?? string.Empty, "MainForm.settings"); }
    }

    /// <summary>Loads the form state saved at the last close; false when there is none (or it is unreadable).</summary>
    public static bool LoadFormState(MainForm form)
    {
        try
        {
            if (!System.IO.File.Exists(FormStateFile)) { return false; }
            foreach (string line in System.IO.File.ReadAllLines(FormStateFile))
            {
                string value = GetField(line, 1);
                switch (GetField(line, 0))
                {
                    case "SourceIndex": SourceIndex = int.Parse(value); break;
                    case "OptionChecked": OptionChecked = bool.Parse(value); break;
                    case "AutoListen": AutoListen = bool.Parse(value); break;
                    case "AskToSave": AskToSave = bool.Parse(value); break;
                    case "ExtendedMode": ExtendedMode = bool.Parse(value); break;
                    case "Count": MeasurementCount = int.Parse(value); break;
                    case "Ticks": for (int i = 0; i < value.Length && i < RowChecks.Length; i++) { RowChecks[i] = value[i] == '1'; } break;
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            Log(ex.Message);
            return false;
        }
    }

    /// <summary>Saves the form state (on close, or the defaults when loading found none).</summary>
    public static void SaveFormState(MainForm form)
    {
        StringBuilder ticks = new StringBuilder();
        for (int i = 0; i < ChannelCount; i++) { ticks.Append(form.IsRowChecked(i) ? '1' : '0'); }
        try
        {
            System.IO.File.WriteAllLines(FormStateFile, new[] { "SourceIndex=" + SourceIndex, "OptionChecked=" + OptionChecked, "AutoListen=" + AutoListen, "AskToSave=" + AskToSave, "ExtendedMode=" + ExtendedMode, "Count=" + MeasurementCount, "Ticks=" + ticks });
        }
        catch (Exception ex) { Log(ex.Message); }
    }

    public static void SaveFormState(MainForm form, bool flag)
    {
        SaveFormState(form);
    }

    /// <summary>Writes the channel settings (gain, trim, scale per line) to a file.</summary>
    public static void SaveSettings(ref object settings, string path)
    {
        if (string.IsNullOrEmpty(path)) { return; }
        try
        {
            List<string> lines = new List<string>();
            for (int i = 0; i < Channels.Length; i++) { lines.Add(Channels[i].Gain + ";" + Channels[i].Trim + ";" + Channels[i].Scale.ToString(CultureInfo.InvariantCulture)); }
            System.IO.File.WriteAllLines(path, lines);
            settings = Channels;
        }
        catch (Exception ex) { Log(ex.Message); }
    }

    // ---- The instrument ----

    /// <summary>
    /// Sends the command text the caller gives and waits up to timeoutMs for a reply ending with the
    /// reply marker and Terminator. False when the link is not open, nothing came back in time or
    /// the reply failed.
    /// </summary>
    public static bool SendCommand(ref DataSource conn, string command, ref string response, int timeoutMs)
    {
        if (conn == null || !conn.IsOpen) { return false; }
        conn.ReadPending();
        conn.Write(command);
        DataSource.ServerReply reply = conn.SendCommand(timeoutMs, 0, StringTable.Get(218838722) + Terminator, true);
        if (reply.Elapsed >= timeoutMs || reply.Failed) { return false; }
        response = reply.Text;
        return true;
    }

    /// <summary>
    /// The start-up probe: opens the link on the port given on the command line (PortName) when it is
    /// closed, then sends the command as SendCommand does. Without a port name nothing is opened.
    /// </summary>
    public static bool TryQueryDevice(ref DataSource conn, string command, ref string response, int timeoutMs)
    {
        if (!conn.IsOpen && !string.IsNullOrEmpty(PortName))
        {
            try { conn.Open(PortName, BaudRate); }
            catch (Exception ex) { Log(PortName + ": " + ex.Message); }
        }
        return SendCommand(ref conn, command, ref response, timeoutMs);
    }

    // The steps below need instrument commands that no caller names (their texts are hidden):
    // they send nothing and report failure as their callers check for it.
    public static bool PrepareRun(MainForm form, ref ProgressBar bar, int sourceIndex, bool matchesOption, bool confirm, int count) { return false; }

    public static RunStatus RunActions(MainForm form, ref ProgressBar bar, int[] rowNumbers, ActionStep[] steps, out ChannelRow[] records)
    {
        records = new ChannelRow[ChannelCount];
        return RunStatus.ERROR;
    }

    public static RunStatus RunSteps(MainForm form, ref ProgressBar bar, int[] rows, int a, bool b, bool c, int d, ActionStep[] steps, out ChannelRow[] records)
    {
        records = new ChannelRow[ChannelCount];
        return RunStatus.ERROR;
    }

    public static bool CalculateLampEmission(MainForm form) { return false; }
    public static bool CalculateSingleIncidence(MainForm form) { return false; }
    public static bool CalculateSingleEmission(MainForm form) { return false; }
    public static bool CalculateColorTable(MainForm form) { return false; }
    public static bool CalculateNormalization(MainForm form) { return false; }
    public static bool WriteOffsets(MainForm form, ref ProgressBar bar, bool[] rows) { return false; }
    public static bool WriteRangeOffsets(MainForm form, ref ProgressBar bar, bool[] rows) { return false; }
    public static bool SendGains(MainForm form, ref ProgressBar bar, bool[] rows) { return false; }
    public static bool ApplyFactors(MainForm form, ref ProgressBar bar, bool[] rows) { return false; }
    public static bool ReadTrims(MainForm form, ref ProgressBar bar, bool[] rows) { return false; }
    public static bool RunRows(MainForm form, ref ProgressBar bar, bool[] rows) { return false; }
    public static void WriteTrims(MainForm form, ref ProgressBar bar, bool[] rows) { }
    public static void SetConversion(MainForm form, bool on) { }
    public static void StoreToDevice(ref DataSource conn, int address) { }
    public static void SaveDeviceState(ref DataSource conn, int slot) { }
    public static void Synchronize(ref DataSource conn, int mode) { }
    public static void Reload(ref DataSource conn, int mode) { }
    public static void Commit(ref DataSource conn, int mode) { }
    public static void StoreSettings(ref DataSource conn, string file) { }

    /// <summary>Appends the session information to the log.</summary>
    public static void writeLog(ref DataSource conn, string info)
    {
        Log(info);
    }
}
