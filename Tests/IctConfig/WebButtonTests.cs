/*
 * Draws WebButtonCtl buttons on a white form and samples one pixel of each to check its fill when
 * default, checked, disabled and hovered. It then checks that a click moves the check from one
 * button to another.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WebRadioButton;
using Xunit;

namespace Tests.IctConfig
{
    public class WebButtonTests
    {
        static Color Middle(Control c)
        {
            // The control is drawn into its own bitmap, so nothing depends on what is on screen.
            using (var bitmap = new Bitmap(c.Width, c.Height))
            {
                c.DrawToBitmap(bitmap, new Rectangle(0, 0, c.Width, c.Height));
                // The sample point is 8 pixels from the left edge at half height.
                return bitmap.GetPixel(8, c.Height / 2);
            }
        }

        // The README's example: buttons on a white form, drawn default, hovered, checked and disabled;
        // a click checks one and unchecks the other.
        [Fact]
        public void WebButtonCtlIsDrawnInItsStates()
        {
            var form = new Form { ClientSize = new Size(340, 50), BackColor = Color.White };
            var first = new WebButtonCtl { Text = "Default", Location = new Point(10, 10), Size = new Size(100, 30) };
            var second = new WebButtonCtl { Text = "Checked", Location = new Point(120, 10), Size = new Size(100, 30), Checked = true };
            var third = new WebButtonCtl { Text = "Disabled", Location = new Point(230, 10), Size = new Size(100, 30), Enabled = false };
            form.Controls.AddRange(new Control[] { first, second, third });
            form.Show();

            Assert.Equal(SystemColors.Control.ToArgb(), Middle(first).ToArgb());
            Assert.Equal(SystemColors.Highlight.ToArgb(), Middle(second).ToArgb());
            // The disabled fill is a fixed RGB value, not a system colour.
            Assert.Equal(Color.FromArgb(238, 233, 233).ToArgb(), Middle(third).ToArgb());

            // OnMouseEnter is protected, so hover is raised through reflection.
            typeof(WebButtonCtl).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(first, new object[] { EventArgs.Empty });
            Color hover = Middle(first);
            // The hover colour is only required to differ from the normal fill and the white form.
            Assert.NotEqual(SystemColors.Control.ToArgb(), hover.ToArgb());
            Assert.NotEqual(Color.White.ToArgb(), hover.ToArgb());

            // Clicking the first button checks it and unchecks the second, which shares its
            // parent.
            first.PerformClick();
            Assert.True(first.Checked);
            Assert.False(second.Checked);
            Assert.Equal(SystemColors.Highlight.ToArgb(), Middle(first).ToArgb());
            form.Close();
        }
    }
}
