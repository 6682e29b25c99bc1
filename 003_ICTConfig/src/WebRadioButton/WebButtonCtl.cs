/*
 * Draws a radio button as a flat, rounded button whose fill color follows its state. The
 * constructor sets the default colors and switches the base control to a flat button look. The
 * color and Radius properties store new values and request a repaint, and mouse enter and leave
 * toggle a hover flag and also request a repaint. OnPaint then clears to BackColor, picks one fill
 * color from the state, fills a rounded path, draws the centered text and strokes the border, so
 * every visible change goes through a repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace WebRadioButton
{
    /// <summary>
    /// Grouping and checked behavior come from RadioButton; the drawing is replaced in OnPaint.
    /// </summary>
    public class WebButtonCtl : RadioButton
    {
        /// <summary>
        /// Corner radius in pixels; each rounded corner is an arc in a square whose side is twice
        /// this value.
        /// </summary>
        private int varRadius = 2; //default is 2 pixel.

        /// <summary>
        /// Set by OnMouseEnter and cleared by OnMouseLeave; OnPaint reads it to choose the hover
        /// fill.
        /// </summary>
        private bool isOnMouseOver = false;

        private Color varCheckedColor, varDisabledColor, varDefaultColor, varHoverColor;

        System.ComponentModel.IContainer components;

        public WebButtonCtl()
            : base()
        {
            InitializeComponent();
            varCheckedColor = SystemColors.Highlight;
            varDisabledColor = Color.FromArgb(238, 233, 233); //Another similary color from corresponding WEb-Application style.
            varDefaultColor = SystemColors.Control;
            // The hover color is the default color with alpha 200, so it blends with the BackColor
            // that OnPaint clears to first.
            varHoverColor = Color.FromArgb(200, varDefaultColor);
            Appearance = Appearance.Button;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            // Assigning through the property, where 4 differs from the initial 2, also invalidates
            // the control.
            Radius = 4;
        }
        /// <summary>
        /// Hides the inherited property: reads always return None and assignments are ignored.
        /// </summary>
        public new AutoScaleMode AutoScaleMode { get { return AutoScaleMode.None; } set { } }

        #region Properties
        public int Radius
        {
            get { return varRadius; }
            set
            {
                // Equal values are skipped so no repaint is requested; there is no range check, so
                // any int is stored.
                if (varRadius != value)
                {
                    varRadius = value;
                    this.Invalidate();
                }

            }
        }
        public Color CheckedColor
        {
            get { return varCheckedColor; }
            set
            {
                if (varCheckedColor != value)
                {
                    varCheckedColor = value;
                    this.Invalidate();
                }
            }
        }
        public Color DisabledColor
        {
            get { return varDisabledColor; }
            set
            {
                if (varDisabledColor != value)
                {
                    varDisabledColor = value;
                    this.Invalidate();
                }
            }
        }
        public Color DefaultColor
        {
            get { return varDefaultColor; }
            set
            {
                if (varDefaultColor != value)
                {
                    varDefaultColor = value;
                    this.Invalidate();
                }
            }
        }
        #endregion Properties

        private void InitializeComponent()
        {
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButton1
            // 
            this.radioButton1.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton1.AutoSize = true;
            this.radioButton1.BackColor = System.Drawing.Color.LightGray;
            this.radioButton1.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.radioButton1.FlatAppearance.CheckedBackColor = System.Drawing.Color.WhiteSmoke;
            this.radioButton1.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Menu;
            this.radioButton1.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Menu;
            this.radioButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButton1.Location = new System.Drawing.Point(0, 0);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(104, 24);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "radioButton1";
            this.radioButton1.UseVisualStyleBackColor = false;
            // 
            // WebButtonCtl
            // 
            this.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FlatAppearance.BorderSize = 0;
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ResumeLayout(false);

        }
        #region MouseControls
        /// <summary>
        /// The flag is set before Invalidate so the repaint requested here sees the new hover
        /// state.
        /// </summary>
        protected override void OnMouseEnter(EventArgs eventargs)
        {
            isOnMouseOver = true;
            base.OnMouseEnter(eventargs);
            this.Invalidate();
        }
        protected override void OnMouseLeave(EventArgs eventargs)
        {
            isOnMouseOver = false;
            base.OnMouseLeave(eventargs);
            this.Invalidate();
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using Pen borderPen = new Pen(FlatAppearance.BorderColor, FlatAppearance.BorderSize);
            using Pen antiAliasingPen = new Pen(BackColor, 5);
            using SolidBrush filler = new SolidBrush(varCheckedColor);
            // Rectangle inset by one pixel; for a 100x30 control it is (1, 1, 98, 28).
            Rectangle flatRectangle = new Rectangle(1, 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2);
            using GraphicsPath path = new GraphicsPath();

            //Painting the whole area in the backcolor provided.
            g.Clear(this.BackColor);

            //Fill controls according to the current state.
            if (!Enabled)
            {
                // States are tested in priority order: disabled wins over checked, checked over
                // hover, and the default applies only when none of them holds.
                filler.Color = varDisabledColor;
            }
            else if (base.Checked)
            {
                filler.Color = varCheckedColor;
            }
            else if (isOnMouseOver)
            {
                filler.Color = varHoverColor;
            }
            else
            {
                filler.Color = varDefaultColor;
            }

            //Assign smoothing-mode
            g.SmoothingMode = SmoothingMode.AntiAlias;

            //Define the path for the button
            path.AddLine(Radius, 2, flatRectangle.Width - Radius - 1, 2);                                       //TopLine
            // With a 98x28 rectangle and radius 4, the top line runs from x 4 to 93 at y 2, and
            // this arc sits in the 8x8 square at (89, 2); the bottom arcs start at y 19. The arcs
            // follow each other clockwise, so the path forms one rounded outline.
            path.AddArc(flatRectangle.Width - varRadius * 2 - 1, 2, varRadius * 2, varRadius * 2, 270, 90);     //TopRightCorner
            path.AddArc(flatRectangle.Width - Radius * 2 - 1, flatRectangle.Height - Radius * 2 - 1, Radius * 2, Radius * 2, 0, 90);      //Bttm.RightCorner
            path.AddArc(2, flatRectangle.Height - Radius * 2 - 1, Radius * 2, Radius * 2, 90, 90);              //Bttm.LeftCorner
            path.AddArc(2, 2, Radius * 2, Radius * 2, 180, 90);                     //TopLeftCorner
            using Region buttonRegion = new Region(path);

            //Fill the button
            g.FillRegion(filler, buttonRegion);

            //Shift text if checked
            int shift = Checked ? 2 : 0;

            //Draw the String
            SizeF len = g.MeasureString(this.Text, this.Font);
            using SolidBrush textBrush = new SolidBrush(this.ForeColor);
            // Centers the measured text; for Width 100 and text 40 wide, x is 30, or 32 when
            // checked, because the shift moves the text right and down by 2.
            g.DrawString(this.Text, this.Font, textBrush, new PointF(this.Width / 2 - len.Width / 2 + shift, this.Height / 2 - len.Height / 2 + shift));

            //Drawing the border-pen.
            g.DrawRectangle(antiAliasingPen, flatRectangle);
            // The 5-pixel BackColor pen drawn just before covers a band around the inset
            // rectangle, over the outer edge of the fill; the border path is drawn last so it
            // stays on top.
            g.DrawPath(borderPen, path);
        }
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true and it has been set; base.Dispose
            // runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        protected RadioButton radioButton1;
    }

}
