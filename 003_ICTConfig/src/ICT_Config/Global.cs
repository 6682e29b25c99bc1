/*
 * Holds the state shared across the program's forms and commands: one serial link object, the
 * connected device's details, the table of detected satellites, and the result slots that a dialog
 * leaves for its caller. GetParameter splits key=value text. ColorizeControls walks a control tree
 * recursively. It gives input controls the window color and gives buttons, panels and group boxes
 * a fixed light grey, but only where a control still has the default Control color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ICT_Config
{
    static class Global
    {
        public struct t_LedAnalyser
        {
            public int port;
            public string SN;
            public string HW;
            public bool isHub;
            public int nFibers;
        }
        /// <summary>
        /// Fixed table of 21 entries. Satellites_Count says how many leading entries are filled,
        /// and Satellites_Enumrate appends at that index.
        /// </summary>
        public static t_LedAnalyser[] Satellites = new t_LedAnalyser[21];
        public static int Satellites_Count;


        public static clsComm comm = new clsComm();
        /// <summary>
        /// Reply terminator that the readers wait for: CR LF followed by the 0x04 control
        /// character.
        /// </summary>
        public static string LAResponseFormat= "\r\n"+Convert.ToString('\x04');
        public static bool LAconnected;
        public static int LAcommport;
        public static string LAhw;
        public static string LAsn;
        public static string LAfw;
        /// <summary>
        /// Dialog result slots. frmSelectLA sets true with the chosen index, or false with -1 when
        /// it closes without a choice.
        /// </summary>
        public static bool WindowResponse=false;
        public static int WindowIntResponse=0;
        public static bool isWindows = false;

        /// <summary>
        /// Splits at the first '=' found from index 1 on. Parameter 0 gives the text before it, and
        /// any other value gives the text after it. "PORT=3" gives "PORT" or "3", and text with no
        /// '=' past index 0 gives an empty string.
        /// </summary>
        public static string GetParameter(string txt, int parameter){
            for (int i = 1; i < txt.Length; i++)
            {
                if (txt.Substring(i, 1) == "=")
                {
                    if (parameter == 0)
                    {
                        return txt.Substring(0, i);
                    }
                    else
                    {
                        return txt.Substring(i + 1);
                    }
                }
            }
            return "";
        }

        public static void ColorizeControls(Control.ControlCollection Controls)
        {
            // The exact type test means only a plain Form owner is recolored, not a form derived
            // from it.
            if (Controls.Owner.GetType() == typeof(Form))
            {
                (Controls.Owner as Form).BackColor = Color.FromArgb(240, 240, 240);
            }

            foreach (Control c in Controls)
            {
                // GetType() equality matches these exact classes only, not subclasses of them.
                if (c.GetType() == typeof(TextBox) ||
                    c.GetType() == typeof(ComboBox) ||
                    c.GetType() == typeof(NumericUpDown) ||
                    c.GetType() == typeof(ListBox) ||
                    c.GetType() == typeof(ToolStripComboBox))
                {
                    // Only controls still on the default Control color change, so colors set
                    // explicitly elsewhere are kept.
                    if (c.BackColor == SystemColors.Control)
                    {
                        c.BackColor = SystemColors.Window;
                    }
                }
                else if (c.GetType() == typeof(Button) ||
                    c.GetType() == typeof(StatusBar) ||
                    c.GetType() == typeof(StatusBarPanel)
                    )
                {
                    if (c.BackColor == SystemColors.Control)
                    {
                        c.BackColor = Color.FromArgb(240, 240, 240);
                    }
                }
                else if (
                    c.GetType() == typeof(Panel)
                    )
                {
                    if (c.BackColor == SystemColors.Control)
                    {
                        c.BackColor = Color.FromArgb(240, 240, 240);
                    }
                    ColorizeControls(c.Controls);
                }
                else if (
                    c.GetType() == typeof(TabControl)
                    )
                {
                }
                else if (
                    c.GetType() == typeof(GroupBox)
                    )
                {
                    if (c.BackColor == SystemColors.Control)
                    {
                        c.BackColor = Color.FromArgb(240, 240, 240);
                    }
                    ColorizeControls(c.Controls);
                }

                // Generic recursion for any other container, which also reaches the pages of a
                // TabControl. Any exception from walking a child is ignored.
                try
                {
                    if (c.Controls.Count > 0)
                    {
                        ColorizeControls(c.Controls);
                    }
                }
                catch
                {
                }
            }
        }

    }
}
