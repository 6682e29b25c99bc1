using System;
using System.Drawing.Printing;
using System.IO.Ports;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows;

namespace Legend_Operator_Mode
{
    class functions
    {

        /// <summary>
        /// Check wether the HardwareDescription of the Hub is valid.
        /// </summary>
        /// <param name="hwdesc"></param>
        internal bool CheckValidHub(string hwdesc)
        {
            // An empty description is rejected before any prefix comparison.
            if (hwdesc.Length == 0) return false;

            if (hwdesc.Length >= 12 && hwdesc.Substring(0, 12) == "Altelix Hub-") return true;   // Satellites

            // Special LorleRix check below

            if (hwdesc == "Altelix -H" | hwdesc == "Altelix-H") return true;

            // Accepts only the zero-padded forms 01 to 20, so "07-H" matches but "7-H" does not.
            for (int i = 1; i <= 20; i++)
            {
                String iString;
                if (i < 10)
                {
                    iString = "0" + Convert.ToString(i);
                }
                else
                {
                    iString = Convert.ToString(i);

                }
                if (hwdesc == "Altelix " + iString + "-H") return true;
            }

            return false;
        }

        /// <summary>
        /// Parses a string integer returning it
        /// </summary>
        /// <param name="value">String to parse</param>
        /// <returns>Int32 value parsed</returns>
        public int parseInt32(string str)
        {
            string number = "";

            // Scans left to right and keeps only ASCII digits, so signs and separators are
            // dropped: "a1-2b3\r4" gives 123.
            for (int ii = 0; ii < str.Length; ii++)
            {
                int iii;
                string LastChar = str.Substring(ii, 1);
                iii = Convert.ToInt32(LastChar[0]);
                // Any character with code below 15, such as CR, LF or NUL, ends the scan, so
                // digits after a line break are ignored.
                if (iii < 15)
                {
                    break;
                }
                if (iii >= 48 & iii <= 57)
                {
                    number += LastChar;
                }
            }

            // With no digits found the result is 0 instead of an exception; more digits than fit
            // in an Int32 still throw on conversion.
            if (number.Length == 0) number = "0";

            return Convert.ToInt32(number);
        }

        /// <summary>
        /// Checks wether a string is a valid integer number or not
        /// </summary>
        /// <param name="stringToTest"></param>
        /// <returns>True if the string is a valid integer number</returns>
        public static bool IsNumeric(string stringToTest)
        {
            int result;
            if (int.TryParse(stringToTest, out result))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add a new line to a existing log file
        /// </summary>
        /// <param name="File">File name</param>
        /// <param name="data">String to add</param>
        public void AddLineToDebugFile(string File, string data)
        {
            bool Opened = false;
            // The writer is created outside the try, so a file that cannot be opened throws to the
            // caller; the file is opened in append mode.
            StreamWriter Stream = new StreamWriter(File, true);
            try
            {
                using (Stream)
                {
                    Opened = true;
                    // Each entry is preceded by a separator block so consecutive entries can be
                    // told apart.
                    Stream.WriteLine("\n########################\n\n");
                    Stream.WriteLine(data);
                    Stream.Close();
                    Opened = false;
                }
            }
            catch
            {
                if (Opened)
                {
                    Stream.Close();     //  Close file in case was left opened
                }
            }
        }

        /// <summary>
        /// Check if printer is connected
        /// </summary>
        /// <param name="PrinterName">Printer name in one of the following formats: LPT1, LPT2 or USB001</param>
        public bool CheckPrinterConnected(string PrinterName)
        {
            bool RetVal = false;

            try
            {
                PrintDocument pd = new PrintDocument();
                pd.PrinterSettings.PrinterName = PrinterName;
                // IsValid is false when no installed printer has this name; any exception while
                // checking is also treated as not connected.
                RetVal = pd.PrinterSettings.IsValid;
            }
            catch
            {
                RetVal = false;
            }

            return RetVal;
        }

        private string PrintingBuffer;

        public void PrintData_event(object sender, PrintPageEventArgs ev)
        {
            //  Reads data
            StringReader LinesBuffer = new StringReader(PrintingBuffer);

            float LinesPerPage = 0;
            float YPos = 0;
            int Count = 0;
            float LeftMargin = ev.MarginBounds.Left;
            float TopMargin = ev.MarginBounds.Top;

            string Line = null;
            Font PrintFont = new Font("Courier New", 8);
            SolidBrush PrintBrush = new SolidBrush(Color.Black);

            // Fractional count of lines that fit inside the margins, e.g. a 1000-unit margin
            // height with 12.5-unit lines gives 80 lines.
            LinesPerPage = ev.MarginBounds.Height / PrintFont.GetHeight(ev.Graphics);

            YPos = TopMargin;
            while (Count < LinesPerPage)
            {
                Line = LinesBuffer.ReadLine();
                if (Line != null)
                {
                    ev.Graphics.DrawString(Line, PrintFont, PrintBrush,
                          LeftMargin, YPos, new StringFormat());
                    YPos += PrintFont.GetHeight(ev.Graphics);
                    Count++;
                    // Stops early when the next line would come within 10 units of the physical
                    // page bottom, even if the line quota is not reached.
                    if (YPos >= ev.PageBounds.Bottom - 10)
                    {
                        // The unread remainder replaces the buffer, so the next page event starts
                        // where this page stopped.
                        PrintingBuffer = LinesBuffer.ReadToEnd();
                        ev.HasMorePages = PrintingBuffer.Length > 0;
                        PrintFont.Dispose();
                        PrintBrush.Dispose();
                        return;
                    }
                }
                else
                {
                    break;
                }
            }

            // A non-null last line means the quota was filled; another page is requested when text
            // remains.
            if (Line != null && LinesBuffer.Peek() != -1)
            {
                ev.HasMorePages = true;
                try
                {
                    PrintingBuffer = LinesBuffer.ReadToEnd();
                }
                catch
                {
                }
            }
            else
            {
                ev.HasMorePages = false;
            }

            PrintFont.Dispose();
            PrintBrush.Dispose();
        }

        /// <summary>
        /// Prints data directly to printer
        /// </summary>
        /// <param name="txtToPrint">String to print</param>
        /// <param name="pPrinterName">Printer name as configured on Windows</param>
        public void PrintData(string txtToPrint, string pPrinterName)
        {
            try
            {
                using (PrintDocument fprnt = new PrintDocument())
                {
                    fprnt.PrinterSettings.PrinterName = pPrinterName;
                    if (fprnt.PrinterSettings.IsValid)
                    {
                        fprnt.PrintPage += new PrintPageEventHandler(PrintData_event);
                        // The page handler reads this field rather than a parameter, so it must be
                        // set before Print starts raising pages.
                        PrintingBuffer = txtToPrint;
                        // Pending window messages are processed before printing blocks the calling
                        // thread.
                        System.Windows.Forms.Application.DoEvents();
                        fprnt.Print();
                    }
                    else
                    {
                        MessageBox.Show("Printer is invalid");
                    }
                }
            }
            catch
            {
                MessageBox.Show("Error detected when printing document", "Printer error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Print data direcly to printer using serial port
        /// </summary>
        /// <param name="txtToPrint"></param>
        public void PrintDataSerial(string txtToPrint, string pPrinterPort, int pPrinterBaud)
        {
            try
            {
                int SerialPortDelay;
                string[] strarrText;
                int k;

                // The integer division happens first: at 100 baud the delay is 10 * 10 = 100 ms
                // per character, but at any baud above 1000 it is 0 and no pause is made. A baud
                // of 0 throws here and is reported by the catch below.
                SerialPortDelay = 10 * (1000 / pPrinterBaud);

                strarrText = txtToPrint.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

                clsComm Comm = new clsComm();
                Comm.UpdatePortsList();                               //  Updates ports
                // The port is stored by name (frmSettings), so it is opened by name.
                if (Comm.OpenPort(pPrinterPort, pPrinterBaud))
                {
                    for (k = 0; k < strarrText.Length; k++)
                    {
                        strarrText[k] = strarrText[k] + "\r\n";
                        Comm.SendCommand(strarrText[k]);
                        if (SerialPortDelay > 0)
                        {
                            // The pause scales with the line length including the appended CR LF,
                            // so a 20-character line at 100 baud waits 2200 ms.
                            System.Threading.Thread.Sleep(SerialPortDelay * strarrText[k].Length);
                        }
                    }
                    Comm.ClosePort();
                }
                else
                {
                    throw new InvalidOperationException("Unable to open port for the Serial Printer");
                }
            }
            catch (Exception ErrorDetected)
            {
                MessageBox.Show(ErrorDetected.Message, "Printer error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
