/*
 * Manages one serial connection to a device that answers text commands. It lists the system's
 * serial ports, opens one, and, when no rate is given, finds a working baud rate by sending probe
 * commands at each candidate rate and checking the replies. Opening, sending and reading are
 * polled on the calling thread and call Application.DoEvents while waiting, so window messages
 * keep being processed while they block. Every I/O method works on the single port field that
 * TryOpenPort sets, so a successful connect must come before SendCommand or ReadResponse. Incoming
 * data can instead be routed to ReceiveHandler through SetDataReceivedEnabled.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;

sealed class DeviceSession
{
    /// <summary>
    /// One entry per system port name. PortName is what gets opened, DisplayName is what a list
    /// shows, and TryOpenPort refuses an entry whose IsBusy is set.
    /// </summary>
    public struct PortInfo
    {
        public string PortName;
        public string DisplayName;
        public bool IsBusy;
    }

    /// <summary>
    /// Outcome of ReadResponse. It holds the received text, whether the completion markers were
    /// seen, and the milliseconds since the last received chunk when reading stopped.
    /// </summary>
    public struct Response
    {
        public int ElapsedMs;
        public bool IsComplete;
        public string Text;
    }

    public bool IsReady;
    /// <summary>
    /// Rate of the last successful connect. It is written only on success, so it keeps its old
    /// value after a failed attempt.
    /// </summary>
    public int BaudRate;
    /// <summary>
    /// Rebuilt from scratch by RefreshPortList. TryOpenPort takes indexes into this list, so held
    /// indexes go stale after a refresh.
    /// </summary>
    public List<PortInfo> Ports = new List<PortInfo>();
    public string LastResponse = string.Empty;
    private SerialPort port;
    /// <summary>
    /// Tracks whether ReceiveHandler is attached to port.DataReceived, so repeated calls to
    /// SetDataReceivedEnabled don't attach it twice.
    /// </summary>
    private bool dataReceivedEnabled;

    public delegate void SerialDataHandler(object obj, SerialDataReceivedEventArgs e);
    /// <summary>
    /// Set this before enabling data-received events. The same delegate instance must still be here
    /// when they are disabled, or the removal won't match.
    /// </summary>
    public SerialDataHandler ReceiveHandler;

    public DeviceSession()
    {
        // The list is filled at construction, so FindPortIndex works straight away.
        RefreshPortList();
    }

    public void RefreshPortList()
    {
        string[] names = SerialPort.GetPortNames();

        Ports.Clear();

        for (int i = 0; i < names.Length; i++)
        {
            PortInfo info;

            info = default(PortInfo);

            // Names containing this marker keep their full name for display. Every other name is
            // shown as a prefix plus its first number; for example "COM12" gives 12 through
            // ExtractNumber.
            if (names[i].IndexOf(StringTable.cu(-154173820)) != -1)
            {
                info.DisplayName = info.PortName = names[i];
            }
            else
            {
                int number = System.Convert.ToInt32(ExtractNumber(names[i]));

                info.DisplayName = StringTable.cu(-154173762) + number.ToString();
                info.PortName = names[i];
            }

            Ports.Add(info);
        }
    }

    /// <summary>
    /// Exact, case-sensitive match on PortName. Returns the first match, or -1 if none.
    /// </summary>
    public int FindPortIndex(string portName)
    {
        for (int i = 0; i < Ports.Count; i++)
        {
            if (Ports[i].PortName == portName)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Discards both buffers, closes and disposes the port, and swallows every exception. The field
    /// itself is not cleared.
    /// </summary>
    public void ClosePort()
    {
        try
        {
            if (port != null && port.IsOpen)
            {
                try { port.DiscardInBuffer(); }
                catch { }

                try { port.DiscardOutBuffer(); }
                catch { }

                port.Close();

                // Waits, pumping messages, until IsOpen turns false before disposing.
                while (port.IsOpen)
                    Application.DoEvents();

                port.Dispose();
            }
        }
        catch { }
    }

    /// <summary>
    /// Opens Ports[index] and checks that the device answers. A baudRate of 0 means auto-detect:
    /// each candidate rate is tried on the same open port, and the first that passes is written
    /// back through baudRate and into BaudRate. Any other value is used as given. index is not
    /// range-checked, so it must be valid. On failure the port is closed again and false is
    /// returned.
    /// </summary>
    public bool TryOpenPort(int index, ref int baudRate)
    {
        // Candidates in trial order, with 57600 tried first.
        int[] bauds = new int[] { 57600, 460800, 115200, 38400, 9600, 230400, 19200, 921600 };
        int i;
        Response response;

        if (Ports[index].IsBusy)
            return false;

        if (Ports[index].PortName == string.Empty)
            return false;

        if (baudRate == 0)
        {
            port = new SerialPort(Ports[index].PortName);

            try
            {
                port.ReadTimeout = SerialPort.InfiniteTimeout;
                port.WriteTimeout = 150;
                port.Parity = Parity.None;
                port.DataBits = 8;
                port.Handshake = Handshake.None;
                port.StopBits = StopBits.One;

                port.Open();

                // Polls every 15 ms, pumping messages, until the port reports open.
                while (!port.IsOpen)
                {
                    Application.DoEvents();
                    Thread.Sleep(15);
                }

                try { port.DiscardInBuffer(); }
                catch { }

                try { port.DiscardOutBuffer(); }
                catch { }

                // A rate the driver rejects is skipped rather than ending detection.
                for (i = 0; i < bauds.Length; i++)
                {
                    try
                    {
                        port.BaudRate = bauds[i];
                    }
                    catch
                    {
                        continue;
                    }

                    Thread.Sleep(10);

                    SendCommand(StringTable.cu(-154173783));

                    // The read window shrinks as the rate rises. At 9600 it is
                    // ceil(1200/9600*1000) = 125 ms, and at 115200 it is ceil(10.42) = 11 ms.
                    // ReadResponse restarts it whenever data arrives, so it bounds silence, not
                    // total time.
                    int timeout = System.Convert.ToInt32(System.Math.Ceiling(1200.0f / bauds[i] * 1000.0f));

                    response = ReadResponse(timeout, 100, string.Empty, false);

                    // Drains a further reply, whose text is not kept.
                    if (response.Text.Length > 0)
                        ReadResponse(timeout, 100, string.Empty, false);

                    // First test: the reply contains either of two markers. The follow-up read
                    // waits for a closing string with a short window; at 9600 that is
                    // ceil(24/9600*1000*1.1) + 20 = 3 + 20 = 23 ms.
                    if (response.Text.IndexOf(StringTable.cu(-154173790)) != -1 || response.Text.IndexOf(StringTable.cu(-154174123)) != -1)
                    {
                        timeout = System.Convert.ToInt32(System.Math.Ceiling(24.0f / bauds[i] * 1000.0f * 1.1f)) + 20;

                        response = ReadResponse(timeout, 0, StringTable.cu(-154174142), false);

                        BaudRate = (baudRate = bauds[i]);

                        return true;
                    }
                    else
                    {
                        // Second test: send another command and read until the suffix string
                        // arrives. It passes when the reply has more than 4 characters and lacks
                        // the string from cu(-154174086). At 115200 that window is
                        // ceil(192/115200*1000*1.1) + 20 = 2 + 20 = 22 ms.
                        if (SendCommand(StringTable.cu(-154174628)))
                        {
                            timeout = System.Convert.ToInt32(System.Math.Ceiling(192.0f / bauds[i] * 1000.0f * 1.1f)) + 20;

                            response = ReadResponse(timeout, 0, StringTable.cu(-154173783), false);

                            if (response.Text.Length > 4 && response.Text.IndexOf(StringTable.cu(-154174086)) == -1)
                            {
                                timeout = System.Convert.ToInt32(System.Math.Ceiling(24.0f / bauds[i] * 1000.0f * 1.1f)) + 20;

                                response = ReadResponse(timeout, 0, StringTable.cu(-154174142), false);

                                BaudRate = (baudRate = bauds[i]);

                                return true;
                            }
                        }
                    }
                }
            }
            catch { }
        }
        else
        {
            // Fixed-rate path. It runs the same two tests at the given rate only and leaves
            // baudRate unchanged. If constructing the port throws, it returns false before the
            // cleanup below.
            try
            {
                port = new SerialPort(Ports[index].PortName, baudRate, Parity.None, 8, StopBits.One);
            }
            catch
            {
                return false;
            }

            try
            {
                port.ReadTimeout = SerialPort.InfiniteTimeout;
                port.WriteTimeout = 150;
                port.Handshake = Handshake.None;

                port.Open();

                while (!port.IsOpen)
                {
                    Application.DoEvents();
                    Thread.Sleep(15);
                }

                try { port.DiscardInBuffer(); }
                catch { }

                try { port.DiscardOutBuffer(); }
                catch { }

                SendCommand(StringTable.cu(-154173783));

                int timeout = System.Convert.ToInt32(System.Math.Ceiling(1200.0f / baudRate * 1000.0f));

                response = ReadResponse(timeout, 100, string.Empty, false);

                if (response.Text.Length > 0)
                    ReadResponse(timeout, 100, string.Empty, false);

                if (response.Text.IndexOf(StringTable.cu(-154173790)) != -1 || response.Text.IndexOf(StringTable.cu(-154174123)) != -1)
                {
                    timeout = System.Convert.ToInt32(System.Math.Ceiling(24.0f / baudRate * 1000.0f * 1.1f)) + 20;
                    response = ReadResponse(timeout, 0, StringTable.cu(-154174142), false);

                    BaudRate = baudRate;

                    return true;
                }
                else
                {
                    if (SendCommand(StringTable.cu(-154174628)))
                    {
                        timeout = System.Convert.ToInt32(System.Math.Ceiling(192.0f / baudRate * 1000.0f * 1.1f)) + 20;

                        response = ReadResponse(timeout, 0, StringTable.cu(-154173783), false);

                        if (response.Text.Length > 4 && response.Text.IndexOf(StringTable.cu(-154174086)) == -1)
                        {
                            timeout = System.Convert.ToInt32(System.Math.Ceiling(24.0f / baudRate * 1000.0f * 1.1f)) + 20;
                            response = ReadResponse(timeout, 0, StringTable.cu(-154174142), false);

                            BaudRate = baudRate;

                            return true;
                        }
                    }
                }
            }
            catch { }
        }

        // Reached when neither test passes or an exception is caught. It discards, closes and
        // disposes the opened port, so a failed attempt leaves nothing open.
        try
        {
            if (port != null && port.IsOpen)
            {
                try { port.DiscardInBuffer(); }
                catch { }

                try { port.DiscardOutBuffer(); }
                catch { }

                port.Close();

                while (port.IsOpen)
                    Application.DoEvents();

                port.Dispose();
            }
        }
        catch { }

        return false;
    }

    /// <summary>
    /// The rate is passed by value, so a detected rate is not reported back to the caller; read
    /// BaudRate instead.
    /// </summary>
    public bool TryConnect(int index, int baudRate)
    {
        return TryOpenPort(index, ref baudRate);
    }

    public bool TryConnectByName(string portName, int baudRate)
    {
        int index = FindPortIndex(portName);

        if (index == -1)
            return false;

        return TryOpenPort(index, ref baudRate);
    }

    /// <summary>
    /// Same as the overload above, except that an auto-detected rate is written back to the
    /// caller's variable.
    /// </summary>
    public bool TryConnectByName(string portName, ref int baudRate)
    {
        int index = FindPortIndex(portName);

        if (index == -1)
            return false;

        return TryOpenPort(index, ref baudRate);
    }

    public bool IsPortOpen()
    {
        try
        {
            if (port != null && port.IsOpen)
                return true;
        }
        catch { }

        return false;
    }

    /// <summary>
    /// Appends the suffix string when the command has no '\n'. It then clears unread input, so
    /// later reads see only the reply to this command, and waits up to 300 ms for the output buffer
    /// to drain. Returns false if the write throws or if bytes are still queued after that wait.
    /// </summary>
    public bool SendCommand(string command)
    {
        DateTime start = DateTime.Now;
        TimeSpan elapsed = DateTime.Now - start;

        if (command.IndexOf('\n') == -1)
            command += StringTable.cu(-154173783);

        try
        {
            port.DiscardInBuffer();
        }
        catch { }

        try
        {
            port.Write(command);
        }
        catch
        {
            return false;
        }

        while (elapsed.TotalMilliseconds < 300 && port.BytesToWrite > 0)
        {
            Application.DoEvents();
            elapsed = DateTime.Now - start;
        }

        if (port.BytesToWrite > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Polls the port until an idle timeout. With an empty terminator it reads into a fixed buffer
    /// until maxLength chars arrive. Otherwise the buffer grows and reading stops once terminator
    /// appears. Both modes stop early, with IsComplete set, once the text holds either of two
    /// markers together with the suffix string SendCommand appends. ElapsedMs is the idle time
    /// since the last chunk, not the total.
    /// </summary>
    public Response ReadResponse(int timeout, int maxLength, string terminator, bool strip)
    {
        int count;
        string text;
        char[] buffer;
        DateTime start = DateTime.Now;
        int read;
        TimeSpan elapsed = DateTime.Now - start;

        read = 0;
        count = 0;
        text = string.Empty;

        Response result;

        result.IsComplete = false;

        if (terminator.Length == 0)
        {
            buffer = new char[maxLength + 1];
            start = DateTime.Now;
            elapsed = DateTime.Now - start;

            // With timeout 0 or maxLength 0 the body never runs and the result is empty.
            while (elapsed.TotalMilliseconds < timeout && count < maxLength)
            {
                Application.DoEvents();

                try
                {
                    if (port.BytesToRead > 0)
                    {
                        read = port.Read(buffer, count, Math.Min(port.BytesToRead, buffer.Length - count));

                        if (read > 0)
                        {
                            count += read;

                            text = new string(buffer, 0, count);

                            if (text.IndexOf(StringTable.cu(-154174123)) != -1 || text.IndexOf(StringTable.cu(-154173790)) != -1)
                            {
                                if (text.IndexOf(StringTable.cu(-154173783)) != -1)
                                {
                                    result.IsComplete = true;

                                    break;
                                }
                            }

                            // Each received chunk restarts the idle clock.
                            start = DateTime.Now;
                        }
                    }
                }
                catch { }

                elapsed = DateTime.Now - start;
            }
        }
        else
        {
            buffer = new char[512];
            start = DateTime.Now;
            elapsed = DateTime.Now - start;

            // A do-while, so at least one poll happens even when timeout is 0.
            do
            {
                Application.DoEvents();

                try
                {
                    if (port.BytesToRead > 0)
                    {
                        // Grows the buffer before reading. It adds the pending count plus 10 when
                        // more than 500 bytes wait, and 512 otherwise, so there is room for the
                        // bytes pending at the check.
                        if (count + port.BytesToRead >= buffer.Length)
                        {
                            if (port.BytesToRead > 500)
                                Array.Resize(ref buffer, buffer.Length + port.BytesToRead + 10);
                            else
                                Array.Resize(ref buffer, buffer.Length + 512);
                        }

                        read = port.Read(buffer, count, port.BytesToRead);

                        if (read > 0)
                        {
                            count += read;

                            text = new string(buffer, 0, count);

                            if (text.IndexOf(StringTable.cu(-154174123)) != -1 || text.IndexOf(StringTable.cu(-154173790)) != -1)
                            {
                                if (text.IndexOf(StringTable.cu(-154173783)) != -1)
                                {
                                    result.IsComplete = true;

                                    break;
                                }
                            }

                            start = DateTime.Now;
                        }
                    }
                }
                catch { }

                elapsed = DateTime.Now - start;
            }
            while (elapsed.TotalMilliseconds < timeout && text.IndexOf(terminator) == -1);
        }

        result.ElapsedMs = System.Convert.ToInt32(elapsed.TotalMilliseconds);

        if (count > 0)
            result.Text = new string(buffer, 0, count);
        else
            result.Text = string.Empty;

        // Removes three marker strings from the returned text.
        if (strip)
        {
            result.Text = result.Text.Replace(StringTable.cu(-154174104), string.Empty);
            result.Text = result.Text.Replace(StringTable.cu(-154174112), string.Empty);
            result.Text = result.Text.Replace(StringTable.cu(-154174142), string.Empty);
        }

        // After a 15 ms pause, whatever is still pending is read out. It is appended only in
        // fixed-length mode and dropped otherwise, so the next read starts clean.
        if (port.BytesToRead > 0)
        {
            Application.DoEvents();
            Thread.Sleep(15);

            text = port.ReadExisting();

            if (terminator.Length == 0)
                result.Text += text;
        }

        return result;
    }

    /// <summary>
    /// Returns whatever is already buffered, without waiting. Gives an empty string if nothing is
    /// pending or the read throws.
    /// </summary>
    public string ReadAvailable()
    {
        Application.DoEvents();

        try
        {
            if (port.BytesToRead > 0)
                return port.ReadExisting();
        }
        catch { }

        return string.Empty;
    }

    /// <summary>
    /// Returns the first run of digits, commas and dots. For example "COM12" gives "12" and
    /// "a1.5b2" gives "1.5", while an input without digits gives an empty string.
    /// </summary>
    public string ExtractNumber(string value)
    {
        string number = string.Empty;

        if (value.Length <= 0)
            return string.Empty;

        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];

            if ((c >= '0' && c <= '9') || c == ',' || c == '.')
            {
                number += c.ToString();
            }
            else
            {
                if (number.Length > 0)
                    return number;
            }
        }

        return number;
    }

    /// <summary>
    /// Attaches or detaches ReceiveHandler. The wrapper delegates compare equal because they wrap
    /// the same ReceiveHandler instance, which lets the removal succeed. If the change throws, for
    /// example when no port exists yet, the flag keeps its old value.
    /// </summary>
    public void SetDataReceivedEnabled(bool enabled)
    {
        if (dataReceivedEnabled == enabled)
            return;

        try
        {
            if (enabled)
                port.DataReceived += new SerialDataReceivedEventHandler(ReceiveHandler);
            else
                port.DataReceived -= new SerialDataReceivedEventHandler(ReceiveHandler);

            dataReceivedEnabled = enabled;
        }
        catch { }
    }

    public bool IsDataReceivedEnabled()
    {
        return dataReceivedEnabled;
    }
}
