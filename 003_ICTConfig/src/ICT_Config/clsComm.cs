/*
 * Owns the single serial port used to talk to the device, and a table of the COM ports present on
 * the machine. UpdatePortsList fills PortsAvailable, indexed by the number in each port name.
 * OpenPort takes that slot's name, opens the port and proves that a device answers, detecting the
 * baud rate when asked. SendCommand and ReceiveData then exchange text through the same ComPort,
 * polling with Application.DoEvents so the UI keeps running, and ClosePort releases the port. Only
 * one port can be open at a time, because every method shares the ComPort field.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace ICT_Config
{
    class clsComm
    {
        public int PortsCount;
        public bool isHub;
        public int Baudrate;
        /// <summary>
        /// Indexed by port number, so COM3 sits in slot 3. Opened marks the slot that holds
        /// ComPort.
        /// </summary>
        public sPortInfo[] PortsAvailable = new sPortInfo[255];
        /// <summary>
        /// Port names joined with ';', for example "COM1;COM3".
        /// </summary>
        public string PortsAvailableTxt = "";
        private SerialPort ComPort;
        private bool AutoRX;
        public F_DataReceivedHandler ReceiverHandler;

        public delegate void F_DataReceivedHandler(object sender, SerialDataReceivedEventArgs e);
        
        public struct sPortInfo
        {
            public string Name;
            public string CName;
            public bool Opened;
        }
        
        /// <summary>
        /// Elapsed is milliseconds since the last received chunk, SyntaxError flags an error line,
        /// and Response is the collected text.
        /// </summary>
        public struct ComResp{
            public int Elapsed;
            public bool SyntaxError;
            public string Response;
        }      
		public clsComm(){
            UpdatePortsList();
		}

        public void UpdatePortsList(){
		    string[] ports = SerialPort.GetPortNames();
            PortsCount = 0;
            PortsAvailableTxt = "";

            int i;
            // Every slot is reset before the scan, so a port that has gone away keeps no old name
            // and reads as unavailable to OpenPort. The slot of the port still open stays open.
            for (i = 0; i < PortsAvailable.Length; i++) {
                PortsAvailable[i].Name = "";
                PortsAvailable[i].Opened = PortsAvailable[i].Opened && ComPort != null && ComPort.IsOpen;
            }
            for (i = 0; i < ports.Length; i++)
            {
                // ParseNumeric keeps the first run of digits, so "COM12" yields slot 12.
                int portNumber = Convert.ToInt32(ParseNumeric(ports[i].ToString()));
                PortsAvailable[portNumber].CName = "COM " + portNumber;
                PortsAvailable[portNumber].Name = ports[i];
                PortsCount++;
                if (PortsAvailableTxt.Length > 0)
                {
                    PortsAvailableTxt = PortsAvailableTxt + ";";
                }
                PortsAvailableTxt = PortsAvailableTxt + ports[i];
            }
		}
			
		/// <summary>
		/// Discards both buffers, closes, and waits on DoEvents until IsOpen drops before
		/// disposing. The slot is marked closed even if any of that threw.
		/// </summary>
		public void ClosePort(int PortNumber){
    		try
			{
				if (ComPort != null && ComPort.IsOpen)
				{
					try{ComPort.DiscardInBuffer();}catch{};
					try{ComPort.DiscardOutBuffer();}catch{};
					ComPort.Close();
					while(ComPort.IsOpen) Application.DoEvents();
					ComPort.Dispose();
				}
			}
			catch{}
            PortsAvailable[PortNumber].Opened = false;
		}
			
		/// <summary>
		/// A Baudrate of 0 asks for detection; on success the rate found is written back through
		/// the ref parameter and into this.Baudrate. The return is false if the slot or another port
		/// is already open, the slot has no name, or nothing answered.
		/// </summary>
		public bool OpenPort(int PortNumber, ref int Baudrate){
            // Rates tried in this order when detecting.
            int[] BaudRates = {460800, 57600, 115200, 38400, 9600, 230400, 19200, 921600};
            // && binds tighter than ||, so the call is refused when this slot is marked open or
            // when any port is open.
            if (PortsAvailable[PortNumber].Opened || ComPort != null && ComPort.IsOpen) return false;
			if(PortsAvailable[PortNumber].Name=="")return false;
			int i;
			int Timeout;
			ComResp Response;
			if(Baudrate==0){
				ComPort = new SerialPort(PortsAvailable[PortNumber].Name);
	  			try{
					// ReadTimeout -1 lets a read wait forever, but ReceiveData only reads bytes
					// already counted in BytesToRead.
					ComPort.ReadTimeout=-1;
					ComPort.WriteTimeout=150;
					ComPort.Parity=Parity.None;
					ComPort.DataBits=8;
					ComPort.Handshake=Handshake.None;
					ComPort.StopBits=StopBits.One;
                    ComPort.Open();
					Thread.Sleep(15);
					while (!ComPort.IsOpen) { Application.DoEvents(); }
                    PortsAvailable[PortNumber].Opened = true;
					try{ComPort.DiscardInBuffer();}catch{};
					try{ComPort.DiscardOutBuffer();}catch{};
	
		
					// *** Autodetect BaudRate
					for(i=0;i<BaudRates.Length;i++){
						try{
							ComPort.BaudRate=BaudRates[i];
						}catch{continue;}
						Thread.Sleep(15);
						// A bare line is sent first, and a device at the right rate replies to the
						// empty command with an error line.
						SendCommand("\r\n");
						// Allows 1200 bit-times at this rate, rounded up: 125 ms at 9600 and 3 ms
						// at 460800.
						Timeout = Convert.ToInt32(Math.Ceiling(1200f/Convert.ToSingle(BaudRates[i])*1000f));
						Response = ReceiveData(Timeout, 100, "", false);

						// A second read drains any further output. Its result is not kept, so the
						// test below uses the first reply.
						if(Response.Response.Length>0)ReceiveData(Timeout, 100, "", false);
						
						// An error reply proves the rate. The read up to 0x04 clears the rest of
						// the reply before the rate is stored both in the ref parameter and in
						// this.Baudrate.
						if(Response.Response.IndexOf("SYNTAX ERROR")!=-1 || Response.Response.IndexOf("ERROR:")!=-1){
							// 24 bit-times with a 10% margin, plus 20 ms. At 115200 that is
							// ceil(0.23)+20 = 21 ms.
							Timeout = Convert.ToInt32(Math.Ceiling(24f/Convert.ToSingle(BaudRates[i])*1000f*1.1f))+20;
							Response = ReceiveData(Timeout, 0, "\u0004", false);
							this.Baudrate=Baudrate=BaudRates[i];
							return true;
						}else if(SendCommand("GETHW")){
							// 192 bit-times plus margin: ceil(1.83)+20 = 22 ms at 115200.
							Timeout = Convert.ToInt32(Math.Ceiling(192f/Convert.ToSingle(BaudRates[i])*1000f*1.1f))+20;
							Response = ReceiveData(Timeout, 0, "\r\n", false);
							if(Response.Response.Length>4 && Response.Response.IndexOf("GETHW\r\n")==-1){
								Timeout = Convert.ToInt32(Math.Ceiling(24f/Convert.ToSingle(BaudRates[i])*1000f*1.1f))+20;
								Response = ReceiveData(Timeout, 0, "\u0004", false);
								this.Baudrate=Baudrate=BaudRates[i];
								return true;
							}
						}
					}
				}catch{}
			}else{
                try
                {
                    // An explicit rate skips detection but runs the same two probes once at that
                    // rate.
                    ComPort = new SerialPort(PortsAvailable[PortNumber].Name, Baudrate, Parity.None, 8, StopBits.One);
                }catch{
					return false;
				}
				try{
					ComPort.ReadTimeout=-1;
					ComPort.WriteTimeout=150;
					ComPort.Handshake=Handshake.None;
                    ComPort.Open();
					Thread.Sleep(15);
					while (!ComPort.IsOpen) { Application.DoEvents(); }
                    PortsAvailable[PortNumber].Opened = true;
					try{ComPort.DiscardInBuffer();}catch{};
					try{ComPort.DiscardOutBuffer();}catch{};
					SendCommand("\r\n");
					Timeout = Convert.ToInt32(Math.Ceiling(1200f/Convert.ToSingle(Baudrate)*1000f));
					Response = ReceiveData(Timeout, 100, "", false);
					if(Response.Response.Length>0)ReceiveData(Timeout, 100, "", false);
					
                    if (Response.Response.IndexOf("SYNTAX ERROR") != -1 || Response.Response.IndexOf("ERROR:") != -1)
                    {
						Timeout = Convert.ToInt32(Math.Ceiling(24f/Convert.ToSingle(Baudrate)*1000f*1.1f))+20;
						Response = ReceiveData(Timeout, 0, "\u0004", false);
						this.Baudrate=Baudrate;
						return true;
					}else if(SendCommand("GETHW")){
						Timeout = Convert.ToInt32(Math.Ceiling(192f/Convert.ToSingle(Baudrate)*1000f*1.1f))+20;
						Response = ReceiveData(Timeout, 0, "\r\n", false);
						if(Response.Response.Length>4 && Response.Response.IndexOf("GETHW\r\n")==-1){
							Timeout = Convert.ToInt32(Math.Ceiling(24f/Convert.ToSingle(Baudrate)*1000f*1.1f))+20;
							Response = ReceiveData(Timeout, 0, "\u0004", false);
							this.Baudrate=Baudrate;
							return true;
						}
					}
				}catch{}
			}    		
    		// Every failed path, including exceptions, ends here. The port is closed and disposed
    		// and the slot cleared, so a later OpenPort can try again.
    		try
			{
				if (ComPort != null && ComPort.IsOpen)
				{
					try{ComPort.DiscardInBuffer();}catch{};
					try{ComPort.DiscardOutBuffer();}catch{};
					ComPort.Close();
					while(ComPort.IsOpen) Application.DoEvents();
					ComPort.Dispose();
				}
			}
			catch{}
			
            PortsAvailable[PortNumber].Opened = false;
			return false;
		}

        /// <summary>
        /// Value overload. The detected rate is not passed back to the caller but is still stored
        /// in this.Baudrate.
        /// </summary>
        public bool OpenPort(int PortNumber, int Baudrate)
        {
            return OpenPort(PortNumber, ref Baudrate);
        }

        public bool SendCommand(string Command)
        {
            DateTime T1 = DateTime.Now;
            TimeSpan nTime = DateTime.Now - T1;

            // Adds CRLF only when the text has no LF, so "GETHW" goes out as "GETHW\r\n".
            if (Command.IndexOf('\n') == -1) Command = Command + "\r\n";

            try
            {
                // Stale input is dropped so that the next ReceiveData sees only the reply to this
                // command.
                ComPort.DiscardInBuffer();
            }
            catch { };
            try
            {
                ComPort.Write(Command);
            }
            catch
            {
                return false;
            }

            //Wait until all data were sent
            while (nTime.TotalMilliseconds < 300 && ComPort.BytesToWrite > 0)
            {
                Application.DoEvents();
                nTime = (DateTime.Now - T1);
            }
            // Returns false when the driver still holds unsent bytes after 300 ms.
            if (ComPort.BytesToWrite > 0) return false;

            return true;
        }

		/// <summary>
		/// Has two modes. With StringToWait empty it collects until LengthToWait characters arrive;
		/// otherwise it collects until the text contains StringToWait. In both modes Timeout is an
		/// idle limit, because T1 resets on each received chunk. A reply containing an error marker
		/// plus any CRLF ends the wait with SyntaxError set.
		/// </summary>
		public ComResp ReceiveData(int Timeout, int LengthToWait, string StringToWait, bool FilterCRLF){
			ComResp Response;
			int nBytes=0, totalnBytes=0;			
			char[] NewData;
			string Received="";
			DateTime T1 = DateTime.Now;              
			TimeSpan nTime = DateTime.Now - T1;
			
			Response.SyntaxError=false;
			
			if(StringToWait.Length==0){
				//Wait to receive the wanted number of bytes or the timeout to expire
				NewData = new char[LengthToWait+1];
				T1 = DateTime.Now;              
				nTime = DateTime.Now - T1;
				while (nTime.TotalMilliseconds<Timeout && totalnBytes<LengthToWait) {
					Application.DoEvents();
					try{
						if(ComPort.BytesToRead>0){
							nBytes = ComPort.Read(NewData, totalnBytes, ComPort.BytesToRead);
							if(nBytes>0){
								totalnBytes+=nBytes;
								Received = new string(NewData,0,totalnBytes);
								// The error counts only once some CRLF is in the buffer, so a
								// partly received error line keeps the loop waiting.
								if(Received.IndexOf("ERROR:")!=-1 || Received.IndexOf("SYNTAX ERROR")!=-1){
									if(Received.IndexOf("\r\n")!=-1){
										Response.SyntaxError=true;
										break;
									}
								}
								T1 = DateTime.Now;
							}
						}
					}catch{};
					nTime = DateTime.Now - T1;
				}	
			}else{
				//Wait to receive data or timeout
				NewData = new char[512];
				T1 = DateTime.Now;              
				nTime = DateTime.Now - T1;
				while (nTime.TotalMilliseconds<Timeout && Received.IndexOf(StringToWait)==-1) {
					Application.DoEvents();
					try{
						if(ComPort.BytesToRead>0){
						
							// Grows the buffer before reading: by the pending count plus 10 for
							// bursts over 500, otherwise by 512.
							if(totalnBytes+ComPort.BytesToRead>=NewData.Length){
								if(ComPort.BytesToRead>500){
									Array.Resize(ref NewData,NewData.Length+ComPort.BytesToRead+10);
								}else{
									Array.Resize(ref NewData,NewData.Length+512);
								}
							}
							nBytes = ComPort.Read(NewData, totalnBytes, ComPort.BytesToRead);
							if(nBytes>0){
								totalnBytes+=nBytes;
								Received = new string(NewData,0,totalnBytes);
								if(Received.IndexOf("ERROR:")!=-1 || Received.IndexOf("SYNTAX ERROR")!=-1){
									if(Received.IndexOf("\r\n")!=-1){
										Response.SyntaxError=true;
										break;
									}
								}
								T1 = DateTime.Now;								
							}
						}
					}catch{};
					nTime = DateTime.Now - T1;
				}
			}
			// Time since the last received chunk, or since the start if nothing arrived.
			Response.Elapsed=Convert.ToInt32(nTime.TotalMilliseconds);

			if(totalnBytes>0)Response.Response=new string(NewData,0,totalnBytes); else Response.Response="";
				
			// Removes CR, LF and 0x04 everywhere in the text, not only at the end.
			if(FilterCRLF){
				Response.Response = Response.Response.Replace("\n","");
				Response.Response = Response.Response.Replace("\r","");
				Response.Response = Response.Response.Replace(Convert.ToString('\x04'),"");
			}
			
			// Bytes still queued after a short pause are read out. They are appended in length
			// mode but dropped when a terminator was awaited, so they do not spill into the next
			// reply.
			if(ComPort.BytesToRead>0){
				Application.DoEvents();
				Thread.Sleep(15);
				Received = ComPort.ReadExisting();
				if(StringToWait.Length==0)Response.Response+=Received;	
			}
				
			return Response;

		}
		

		
		/// <summary>
		/// Returns whatever is buffered right now without waiting. It returns an empty string when
		/// nothing is there or the port throws.
		/// </summary>
		public string ReceiveAllData(){
			int nBytes;
			Application.DoEvents();
			try{
				nBytes = ComPort.BytesToRead;
				if(nBytes>0){
					return ComPort.ReadExisting();
				}
			}catch{};
			return "";
		}
		
		/// <summary>
		/// Returns the first run of digits, commas and dots: "COM12" gives "12" and "a1.5b7" gives
		/// "1.5". Text with no digits gives "".
		/// </summary>
		public string ParseNumeric(string NumericString){
			string Result="";
			char c;
			
			if(NumericString.Length<=0)return "";			
			for(int i=0;i<NumericString.Length;i++){
				c = NumericString.Substring(i,1)[0];
				if((c>='0' && c<='9') || c==',' || c=='.')Result+=c;
				else if(Result.Length>0)return Result;
			}
			return Result;
		}
		
        /// <summary>
        /// Setting true attaches ReceiverHandler to the port's DataReceived event, and false
        /// detaches it. ReceiverHandler and the port must exist first, and AutoRX changes only when
        /// the attach or detach succeeds.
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
                            ComPort.DataReceived += new SerialDataReceivedEventHandler(this.ReceiverHandler);
                        }
                        else
                        {                            
                            ComPort.DataReceived -= new SerialDataReceivedEventHandler(this.ReceiverHandler);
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
