/*
 * Keeps a list of option strings and two indices, SelectedIndex and hoverIndex, that drive
 * painting. Adding or clearing options and changing the font all go through FitHeight, which
 * resizes the control when AutoSize is on and asks for a repaint. IndexAt turns a pointer position
 * into a row index, and the mouse handlers use it to update selection, hover and cursor. OnPaint
 * draws every row from the same RowHeight, so hit-testing and drawing agree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FlatListLib
{
    /// <summary>
    /// A flat list of clickable text options, one row each, drawn in the normal, hover or selected
    /// colours. A click sets SelectedIndex (-1 outside any option) before Click is raised. With
    /// AutoSize the height follows the number of options.
    /// </summary>
    public class FlatListCtl : Control
    {
        private readonly List<string> options = new List<string>();
        /// <summary>
        /// Row under the pointer, or -1. OnMouseMove sets it, and OnMouseLeave and ClearOptions
        /// clear it.
        /// </summary>
        private int hoverIndex = -1;
        private Font optionsFont = Control.DefaultFont;

        public Color OptionsBackgroundColor { get; set; } = SystemColors.ButtonFace;
        public Color OptionsBackgroundColorOver { get; set; } = SystemColors.Highlight;
        public Color OptionsBackgroundColorSelected { get; set; } = SystemColors.Highlight;
        public Color OptionsTextColor { get; set; } = SystemColors.ControlText;
        public Color OptionsTextOver { get; set; } = SystemColors.HighlightText;
        public Color OptionsTextSelected { get; set; } = SystemColors.HighlightText;
        public Cursor OptionsCursor { get; set; } = Cursors.Hand;
        public int SelectedIndex { get; private set; } = -1;

        public FlatListCtl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public Font OptionsFont
        {
            get { return optionsFont; }
            // A new font changes RowHeight, so the height is refitted at once.
            set { optionsFont = value; FitHeight(); }
        }

        /// <summary>
        /// The text of the selected option, "" with none; setting it selects the option with that text.
        /// </summary>
        public string SelectedText
        {
            get { return SelectedIndex == -1 ? "" : options[SelectedIndex]; }
            // IndexOf returns -1 for text that is not in the list, which clears the selection.
            // With duplicate texts the first one is selected.
            set { SelectedIndex = options.IndexOf(value); Invalidate(); }
        }

        /// <summary>
        /// With a font 13 px high, rows are 21 px.
        /// </summary>
        private int RowHeight => optionsFont.Height + 8;

        public void ClearOptions()
        {
            options.Clear();
            SelectedIndex = hoverIndex = -1;
            FitHeight();
        }

        public void AddOption(string text)
        {
            options.Add(text);
            FitHeight();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(Width, options.Count * RowHeight);
        }

        private void FitHeight()
        {
            // Without AutoSize the caller's height is kept and only a repaint is requested.
            if (AutoSize) Height = options.Count * RowHeight;
            Invalidate();
        }

        private int IndexAt(Point p)
        {
            // Integer division picks the row: with 21 px rows, y = 45 gives row 2. The p.Y >= 0
            // test is needed because C# division truncates toward zero, so y = -5 would also give
            // row 0.
            int i = p.Y / RowHeight;
            return p.Y >= 0 && p.X >= 0 && p.X < Width && i < options.Count ? i : -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press outside every row sets -1, which clears the selection.
            SelectedIndex = IndexAt(e.Location);
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int i = IndexAt(e.Location);
            Cursor = i == -1 ? Cursors.Default : OptionsCursor;
            // Repaints only when the hovered row changes, not on every move.
            if (i != hoverIndex) { hoverIndex = i; Invalidate(); }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hoverIndex = -1;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            for (int i = 0; i < options.Count; i++)
            {
                bool selected = i == SelectedIndex, over = i == hoverIndex;
                // The row is 1 px shorter than RowHeight, leaving a line of BackColor between
                // rows.
                Rectangle row = new Rectangle(0, i * RowHeight, Width, RowHeight - 1);
                using (SolidBrush back = new SolidBrush(selected ? OptionsBackgroundColorSelected : over ? OptionsBackgroundColorOver : OptionsBackgroundColor))
                    e.Graphics.FillRectangle(back, row);
                TextRenderer.DrawText(e.Graphics, options[i], optionsFont, row, selected ? OptionsTextSelected : over ? OptionsTextOver : OptionsTextColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            base.OnPaint(e);
        }
    }
}
