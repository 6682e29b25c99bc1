using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Threading;

/// <summary>
/// The link to the instrument over a serial port. Commands go out as the callers give them; a reply
/// is read until its terminator, a length or a timeout. While listening, arriving data is handed to
/// DataReceived with the port as sender. The port is watched by a background poll, because
/// SerialPort.DataReceived is not raised everywhere (it never is under Mono).
/// </summary>
internal class DataSource
{
    public delegate void LineCallback(object sender, SerialDataReceivedEventArgs e);

    /// <summary>A reply: the time it took (ms), whether it failed, and its text.</summary>
    public struct ServerReply
    {
        public int Elapsed;
        public bool Failed;
        public string Text;
    }

    public LineCallback DataReceived;
    private SerialPort port;
    private bool listening;
    private Thread listenThread;

    public bool IsOpen
    {
        get { return port != null && port.IsOpen; }
    }

    /// <summary>Opens the named serial port (closing one opened before).</summary>
    public void Open(string portName, int baudRate)
    {
        Close();
        port = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One);
        port.Encoding = Encoding.ASCII;
        port.Open();
    }

    public void Close()
    {
        SetListening(false);
        if (port != null && port.IsOpen) { port.Close(); }
    }

    public void Write(string text)
    {
        if (IsOpen) { port.Write(text); }
    }

    /// <summary>
    /// Waits up to timeoutMs for a reply that ends with terminator (or has maxLength characters when
    /// maxLength is above 0). With filter, line ends and the terminator are taken out of the text.
    /// Elapsed reaches timeoutMs when the reply did not come in time.
    /// </summary>
    public ServerReply SendCommand(int timeoutMs, int maxLength, string terminator, bool filter)
    {
        ServerReply reply = new ServerReply();
        reply.Text = string.Empty;
        if (!IsOpen)
        {
            reply.Failed = true;
            reply.Elapsed = timeoutMs;
            return reply;
        }
        StringBuilder text = new StringBuilder();
        Stopwatch clock = Stopwatch.StartNew();
        bool complete = false;
        try
        {
            while (clock.ElapsedMilliseconds < timeoutMs)
            {
                if (port.BytesToRead > 0) { text.Append(port.ReadExisting()); }
                string received = text.ToString();
                if ((terminator.Length > 0 && received.EndsWith(terminator)) || (maxLength > 0 && received.Length >= maxLength))
                {
                    complete = true;
                    break;
                }
                Thread.Sleep(5);
            }
        }
        catch (Exception)
        {
            reply.Failed = true;
        }
        reply.Elapsed = complete ? (int)Math.Min(clock.ElapsedMilliseconds, timeoutMs - 1) : timeoutMs;
        reply.Text = text.ToString();
        if (filter)
        {
            if (terminator.Length > 0 && reply.Text.EndsWith(terminator)) { reply.Text = reply.Text.Substring(0, reply.Text.Length - terminator.Length); }
            reply.Text = reply.Text.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }
        return reply;
    }

    /// <summary>Whatever has arrived and not been read yet.</summary>
    public string ReadPending()
    {
        // ReadExisting waits for a byte under Mono when none is there.
        if (!IsOpen || listening || port.BytesToRead == 0) { return string.Empty; }
        return port.ReadExisting();
    }

    /// <summary>Starts or stops handing arriving data to DataReceived.</summary>
    public void SetListening(bool on)
    {
        if (on == listening) { return; }
        listening = on;
        if (on)
        {
            listenThread = new Thread(Listen);
            listenThread.IsBackground = true;
            listenThread.Start();
        }
    }

    public bool IsListening()
    {
        return listening;
    }

    private void Listen()
    {
        while (listening)
        {
            try
            {
                LineCallback callback = DataReceived;
                if (IsOpen && port.BytesToRead > 0 && callback != null) { callback(port, null); }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            Thread.Sleep(20);
        }
    }

    /// <summary>The number in a model name, e.g. the digits of "F120".</summary>
    public string GetVersion(string model)
    {
        StringBuilder digits = new StringBuilder();
        foreach (char c in model ?? string.Empty)
        {
            if (char.IsDigit(c)) { digits.Append(c); }
        }
        return digits.Length > 0 ? digits.ToString() : "0";
    }
}
