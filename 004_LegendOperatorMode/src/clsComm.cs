/*
 * Wraps one serial port for a line-based text protocol: it lists the system's ports, opens one at
 * a given baud rate or probes a fixed list of rates until the device answers, then sends commands
 * and polls for replies. To test a rate, OpenPort sends a bare CRLF and accepts an error reply;
 * otherwise it sends GETHW and accepts a non-echo reply. A chosen rate is stored in the Baudrate
 * field and, for the ref overloads, handed back to the caller. All waiting loops spin on
 * Application.DoEvents so a calling form keeps repainting. AutoReception routes the port's
 * DataReceived event to ReceiverHandler and is carried over to each new port object.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

namespace Legend_Operator_Mode
{
	internal class clsComm
	{
		/// <summary>
		/// Name is the OS port name passed to SerialPort; CName is the display form built by
		/// UpdatePortsList.
		/// </summary>
		public struct sPortInfo
		{
			public string Name;
			public string CName;
			public bool Opened;
		}

		public bool isHub;

		public List<sPortInfo> PortsAvailable = new List<sPortInfo>();

		public string PortsAvailableTxt = "";

		private SerialPort ComPort;

		private bool AutoRX;

		public delegate void F_DataReceivedHandler(object sender, SerialDataReceivedEventArgs e);

		public F_DataReceivedHandler ReceiverHandler;

		/// <summary>
		/// Elapsed is the milliseconds since the last received chunk when ReceiveData stopped, not
		/// the total call time.
		/// </summary>
		public struct sCommResponse
		{
			public int Elapsed;

			public bool SyntaxError;

			public string Response;
		}

		/// <summary>
		/// Rate that the last successful OpenPort settled on.
		/// </summary>
		public int Baudrate;

		public clsComm()
		{
			UpdatePortsList();
		}

		/// <summary>
		/// Rebuilds the list from scratch, so indexes held from an earlier call may point at
		/// different ports afterwards. Names containing "tty" are kept as is; others get a display
		/// name from their first digit run, e.g. "COM3" gives "COM 3".
		/// </summary>
		public void UpdatePortsList()
		{
			string[] portNames = SerialPort.GetPortNames();
			PortsAvailable.Clear();
			for (int i = 0; i < portNames.Length; i++)
			{
				sPortInfo iPort = default(sPortInfo);
				if (portNames[i].IndexOf("tty") != -1)
				{
					iPort.CName = (iPort.Name = portNames[i]);
				}
				else
				{
					int portnum = Convert.ToInt32(ParseNumeric(portNames[i]));
					iPort.CName = "COM " + portnum.ToString();
					iPort.Name = portNames[i];
				}
				PortsAvailable.Add(iPort);
			}
		}

		/// <summary>
		/// Returns the first index whose Name matches exactly, or -1.
		/// </summary>
		public int GetPortIDByName(string Name)
		{
			for (int i = 0; i < PortsAvailable.Count; i++)
			{
				if (PortsAvailable[i].Name == Name)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Does nothing unless a port is open; it discards both buffers, closes, pumps messages
		/// until IsOpen clears, then disposes, swallowing any exception.
		/// </summary>
		public void ClosePort()
		{
			try
			{
				if (ComPort != null && ComPort.IsOpen)
				{
					try
					{
						ComPort.DiscardInBuffer();
					}
					catch
					{
					}
					try
					{
						ComPort.DiscardOutBuffer();
					}
					catch
					{
					}
					ComPort.Close();
					while (ComPort.IsOpen)
					{
						Application.DoEvents();
					}
					ComPort.Dispose();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// A Baudrate of 0 means probe the rates below; any other value is tried alone. An
		/// out-of-range PortIndex throws from the list indexer before any try block.
		/// </summary>
		public bool OpenPort(int PortIndex, ref int Baudrate)
		{
			// Probe order: the first rate the device answers at wins.
			int[] baudrates = new int[]
			{
				57600,
				460800,
				115200,
				38400,
				9600,
				230400,
				19200,
				921600
			};
			if (PortsAvailable[PortIndex].Opened)
			{
				return false;
			}
			if (PortsAvailable[PortIndex].Name == "")
			{
				return false;
			}
			if (Baudrate == 0)
			{
				ComPort = new SerialPort(PortsAvailable[PortIndex].Name);
				// Auto reception, when on, follows to each new port object
				if (AutoRX)
					ComPort.DataReceived += ReceiverHandler.Invoke;
				try
				{
					ComPort.ReadTimeout = -1;
					ComPort.WriteTimeout = 150;
					ComPort.Parity = Parity.None;
					ComPort.DataBits = 8;
					ComPort.Handshake = Handshake.None;
					ComPort.StopBits = StopBits.One;
					ComPort.Open();
					while (!ComPort.IsOpen)
					{
						Application.DoEvents();
						Thread.Sleep(15);
					}
					try
					{
						ComPort.DiscardInBuffer();
					}
					catch
					{
					}
					try
					{
						ComPort.DiscardOutBuffer();
					}
					catch
					{
					}
					for (int i = 0; i < baudrates.Length; i++)
					{
						try
						{
							// Rates the driver rejects are skipped.
							ComPort.BaudRate = baudrates[i];
						}
						catch
						{
							continue;
						}
						Thread.Sleep(10);
						SendCommand("\r\n");
						// Idle timeout for about 1200 bit times: at 57600 it is ceil(20.83) = 21
						// ms, at 9600 it is 125 ms.
						int timeout = Convert.ToInt32(Math.Ceiling(1200f / Convert.ToSingle(baudrates[i]) * 1000f));
						sCommResponse Response = ReceiveData(timeout, 100, "", false);
						if (Response.Response.Length > 0)
						{
							// A second batch is read and dropped; only the first batch is checked
							// below.
							ReceiveData(timeout, 100, "", false);
						}
						// An error reply means the device parsed the empty line, so the line is
						// readable at this rate. The EOT wait is sized for 24 chars plus 10% and
						// 20 ms, e.g. at 57600 ceil(0.46) + 20 = 21 ms.
						if (Response.Response.IndexOf("SYNTAX ERROR") != -1 || Response.Response.IndexOf("ERROR:") != -1)
						{
							timeout = Convert.ToInt32(Math.Ceiling(24f / Convert.ToSingle(baudrates[i]) * 1000f * 1.1f)) + 20;
							Response = ReceiveData(timeout, 0, "\u0004", false);
							this.Baudrate = (Baudrate = baudrates[i]);
							return true;
						}
						// The GETHW wait is sized for 192 chars, e.g. at 9600 ceil(22) + 20 = 42
						// ms; a reply must exceed 4 chars and not contain the echoed command.
						if (SendCommand("GETHW"))
						{
							timeout = Convert.ToInt32(Math.Ceiling(192f / Convert.ToSingle(baudrates[i]) * 1000f * 1.1f)) + 20;
							Response = ReceiveData(timeout, 0, "\r\n", false);
							if (Response.Response.Length > 4 && Response.Response.IndexOf("GETHW\r\n") == -1)
							{
								timeout = Convert.ToInt32(Math.Ceiling(24f / Convert.ToSingle(baudrates[i]) * 1000f * 1.1f)) + 20;
								Response = ReceiveData(timeout, 0, "\u0004", false);
								this.Baudrate = (Baudrate = baudrates[i]);
								return true;
							}
						}
					}
				}
				catch
				{
				}
			}
			else
			{
				try
				{
					// Fixed-rate path: a constructor failure returns false at once.
					ComPort = new SerialPort(PortsAvailable[PortIndex].Name, Baudrate, Parity.None, 8, StopBits.One);
					if (AutoRX)
						ComPort.DataReceived += ReceiverHandler.Invoke;
				}
				catch
				{
					return false;
				}
				try
				{
					ComPort.ReadTimeout = -1;
					ComPort.WriteTimeout = 150;
					ComPort.Handshake = Handshake.None;
					ComPort.Open();
					while (!ComPort.IsOpen)
					{
						Application.DoEvents();
						Thread.Sleep(15);
					}
					try
					{
						ComPort.DiscardInBuffer();
					}
					catch
					{
					}
					try
					{
						ComPort.DiscardOutBuffer();
					}
					catch
					{
					}
					// Same handshake as the probing loop, run at the single given rate.
					SendCommand("\r\n");
					int timeout2 = Convert.ToInt32(Math.Ceiling(1200f / Convert.ToSingle(Baudrate) * 1000f));
					sCommResponse Response2 = ReceiveData(timeout2, 100, "", false);
					if (Response2.Response.Length > 0)
					{
						ReceiveData(timeout2, 100, "", false);
					}
					if (Response2.Response.IndexOf("SYNTAX ERROR") != -1 || Response2.Response.IndexOf("ERROR:") != -1)
					{
						timeout2 = Convert.ToInt32(Math.Ceiling(24f / Convert.ToSingle(Baudrate) * 1000f * 1.1f)) + 20;
						Response2 = ReceiveData(timeout2, 0, "\u0004", false);
						this.Baudrate = Baudrate;
						return true;
					}
					if (SendCommand("GETHW"))
					{
						timeout2 = Convert.ToInt32(Math.Ceiling(192f / Convert.ToSingle(Baudrate) * 1000f * 1.1f)) + 20;
						Response2 = ReceiveData(timeout2, 0, "\r\n", false);
						if (Response2.Response.Length > 4 && Response2.Response.IndexOf("GETHW\r\n") == -1)
						{
							timeout2 = Convert.ToInt32(Math.Ceiling(24f / Convert.ToSingle(Baudrate) * 1000f * 1.1f)) + 20;
							Response2 = ReceiveData(timeout2, 0, "\u0004", false);
							this.Baudrate = Baudrate;
							return true;
						}
					}
				}
				catch
				{
				}
			}
			// Every failing path ends here: the port is discarded, closed and disposed as in
			// ClosePort, and false is returned.
			try
			{
				if (ComPort != null && ComPort.IsOpen)
				{
					try
					{
						ComPort.DiscardInBuffer();
					}
					catch
					{
					}
					try
					{
						ComPort.DiscardOutBuffer();
					}
					catch
					{
					}
					ComPort.Close();
					while (ComPort.IsOpen)
					{
						Application.DoEvents();
					}
					ComPort.Dispose();
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Baudrate is passed by value, so a probed rate can only be read from the Baudrate field
		/// afterwards.
		/// </summary>
		public bool OpenPort(int PortNumber, int Baudrate = 0)
		{
			return OpenPort(PortNumber, ref Baudrate);
		}

		public bool OpenPort(string PortName, int Baudrate = 0)
		{
			int PortID = GetPortIDByName(PortName);
			if (PortID == -1)
			{
				return false;
			}
			else
			{
				return OpenPort(PortID, ref Baudrate);
			}
		}

		/// <summary>
		/// Unknown names return false; otherwise the probed rate is written back through Baudrate.
		/// </summary>
		public bool OpenPort(string PortName, ref int Baudrate)
		{
			int PortID = GetPortIDByName(PortName);
			if (PortID == -1)
			{
				return false;
			}
			else
			{
				return OpenPort(PortID, ref Baudrate);
			}
		}

		public bool isOpen()
		{
			try
			{
				if (ComPort != null && ComPort.IsOpen)
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Appends CRLF when the command has no LF. Pending input is discarded first, so the next
		/// ReceiveData sees only the reply. It returns true only if the output buffer drains within
		/// 300 ms; a failed write returns false.
		/// </summary>
		public bool SendCommand(string Command)
		{
			DateTime Start = DateTime.Now;
			TimeSpan Elapsed = DateTime.Now.Subtract(Start);
			if (Command.IndexOf('\n') == -1)
			{
				Command += "\r\n";
			}
			try
			{
				ComPort.DiscardInBuffer();
			}
			catch
			{
			}
			try
			{
				ComPort.Write(Command);
			}
			catch
			{
				return false;
			}
			while (Elapsed.TotalMilliseconds < 300.0 && ComPort.BytesToWrite > 0)
			{
				Application.DoEvents();
				Elapsed = DateTime.Now.Subtract(Start);
			}
			return ComPort.BytesToWrite <= 0;
		}

		/// <summary>
		/// With an empty StringToWait it reads until LengthToWait chars arrive; otherwise it reads
		/// until StringToWait appears anywhere in the accumulated text. Timeout counts from the
		/// last received chunk, so a steady trickle can extend the wait. Both modes stop early with
		/// SyntaxError set once "ERROR:" or "SYNTAX ERROR" and a CRLF are both present.
		/// </summary>
		public sCommResponse ReceiveData(int Timeout, int LengthToWait = 0, string StringToWait = "\r\n\u0004", bool FilterCRLF = true)
		{
			char[] Buffer;
			DateTime Start = DateTime.Now;
			TimeSpan Elapsed = DateTime.Now.Subtract(Start);
			int Received = 0;
			int TReceived = 0;
			string PSCommand = "";
			sCommResponse CommResponse = default(sCommResponse);
			CommResponse.SyntaxError = false;
			if (StringToWait.Length == 0)
			{
				// The buffer has room for LengthToWait + 1 chars. With LengthToWait 0 the loop
				// never runs, and only the leftover read at the end can add text.
				Buffer = new char[LengthToWait + 1];
				Start = DateTime.Now;
				Elapsed = DateTime.Now.Subtract(Start);
				while (Elapsed.TotalMilliseconds < Timeout && TReceived < LengthToWait)
				{
					Application.DoEvents();
					try
					{
						if (ComPort.BytesToRead > 0)
						{
							// The buffer holds LengthToWait + 1 chars; a read takes no more than the
							// space left, and the rest of a longer burst stays pending.
							Received = ComPort.Read(Buffer, TReceived, Math.Min(ComPort.BytesToRead, Buffer.Length - TReceived));
							if (Received > 0)
							{
								TReceived += Received;
								PSCommand = new string(Buffer, 0, TReceived);
								if (PSCommand.IndexOf("ERROR:") != -1 || PSCommand.IndexOf("SYNTAX ERROR") != -1)
								{
									// The CRLF may sit anywhere in the buffer, not only after the
									// error text.
									if (PSCommand.IndexOf("\r\n") != -1)
									{
										CommResponse.SyntaxError = true;
										break;
									}
								}
								Start = DateTime.Now;
							}
						}
					}
					catch
					{
					}
					Elapsed = DateTime.Now.Subtract(Start);
				}
			}
			else
			{
				Buffer = new char[512];
				Start = DateTime.Now;
				Elapsed = DateTime.Now.Subtract(Start);
				do
				{
					Application.DoEvents();
					try
					{
						if (ComPort.BytesToRead > 0)
						{
							// Growth example: 400 chars held and 200 pending gives 600 >= 512, so
							// the buffer grows by 512 to 1024; more than 500 pending grows it by
							// the pending count plus 10.
							if (TReceived + ComPort.BytesToRead >= Buffer.Length)
							{
								if (ComPort.BytesToRead > 500)
								{
									Array.Resize(ref Buffer, Buffer.Length + ComPort.BytesToRead + 10);
								}
								else
								{
									Array.Resize(ref Buffer, Buffer.Length + 512);
								}
							}
							Received = ComPort.Read(Buffer, TReceived, ComPort.BytesToRead);
							if (Received > 0)
							{
								TReceived += Received;
								PSCommand = new string(Buffer, 0, TReceived);
								if (PSCommand.IndexOf("ERROR:") != -1 || PSCommand.IndexOf("SYNTAX ERROR") != -1)
								{
									if (PSCommand.IndexOf("\r\n") != -1)
									{
										CommResponse.SyntaxError = true;
										break;
									}
								}
								Start = DateTime.Now;
							}
						}
					}
					catch
					{
					}
					Elapsed = DateTime.Now.Subtract(Start);
				}
				while (Elapsed.TotalMilliseconds < Timeout && PSCommand.IndexOf(StringToWait) == -1);
			}
			CommResponse.Elapsed = Convert.ToInt32(Elapsed.TotalMilliseconds);
			if (TReceived > 0)
			{
				CommResponse.Response = new string(Buffer, 0, TReceived);
			}
			else
			{
				CommResponse.Response = "";
			}
			// Removes CR, LF and EOT from the collected text.
			if (FilterCRLF)
			{
				CommResponse.Response = CommResponse.Response.Replace("\n", "");
				CommResponse.Response = CommResponse.Response.Replace("\r", "");
				CommResponse.Response = CommResponse.Response.Replace("\u0004", "");
			}
			// Text still pending after the loop is read after a 15 ms pause. It is appended,
			// unfiltered, only in length mode; in terminator mode it is dropped.
			if (ComPort.BytesToRead > 0)
			{
				Application.DoEvents();
				Thread.Sleep(15);
				PSCommand = ComPort.ReadExisting();
				if (StringToWait.Length == 0)
				{
					CommResponse.Response += PSCommand;
				}
			}
			return CommResponse;
		}

		/// <summary>
		/// Returns whatever is pending, or "" when nothing is waiting or the read fails.
		/// </summary>
		public string ReceiveAllData()
		{
			Application.DoEvents();
			try
			{
				if (ComPort.BytesToRead > 0)
				{
					return ComPort.ReadExisting();
				}
			}
			catch
			{
			}
			return "";
		}

		/// <summary>
		/// Returns the first run of digits, commas and dots: "COM12" gives "12", "a1b2" gives "1",
		/// and text with no digits gives "".
		/// </summary>
		public string ParseNumeric(string NumericString)
		{
			string ParsedString = "";
			if (NumericString.Length <= 0)
			{
				return "";
			}
			for (int i = 0; i < NumericString.Length; i++)
			{
				char Chr = NumericString.Substring(i, 1)[0];
				if ((Chr >= '0' && Chr <= '9') || Chr == ',' || Chr == '.')
				{
					ParsedString += Chr.ToString();
				}
				else if (ParsedString.Length > 0)
				{
					return ParsedString;
				}
			}
			return ParsedString;
		}


		/// <summary>
		/// Adds or removes the handler on the current port. AutoRX changes only if that succeeds;
		/// with no port object the exception is swallowed and the flag stays as it was.
		/// </summary>
		public bool AutoReception
		{
			get
			{
				return AutoRX;
			}
			set
			{
				if (AutoRX != value)
				{
					try
					{
						if (value)
						{
							ComPort.DataReceived += ReceiverHandler.Invoke;
						}
						else
						{
							ComPort.DataReceived -= ReceiverHandler.Invoke;
						}
						AutoRX = value;
					}
					catch
					{
					}
				}
			}
		}
	}

}
