/*
 * Draws a panel background as a rounded rectangle: a border-coloured shape, an optional caption in
 * the top-left, and a fill-coloured inner shape. All of it is rendered once into a bitmap that
 * becomes the panel's BackgroundImage. Redraw does all the drawing. Each Set method and the Font
 * setter call it only when the value actually changes, and OnPaint calls it when the client
 * rectangle differs from the one last seen. The bitmap is the shared state, and each redraw
 * replaces it after disposing the old one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class RoundedPanel : Panel
{
	/// <summary>
	/// Cached background owned by the panel; each Redraw that passes the zero-size check disposes
	/// and replaces it.
	/// </summary>
	private Bitmap bitmap;
	/// <summary>
	/// Starts as an empty rectangle, so the first paint at a nonzero size always triggers a redraw.
	/// </summary>
	private Rectangle lastClientRectangle;
	private IContainer components = null;
	private Color borderColor = Color.DarkGray;
	private Color fillColor = Color.White;
	/// <summary>
	/// Corner radius in pixels; Redraw uses twice this as the pie and ellipse diameter.
	/// </summary>
	private int cornerRadius = 8;
	/// <summary>
	/// Redraw skips the border shapes when this is not positive, but the fill insets still use it.
	/// </summary>
	private int borderWidth = 1;
	private string caption = StringTable.ahu(218838434);
	/// <summary>
	/// Renders an initial background at the current size, then lets AutoSize grow and shrink the
	/// panel.
	/// </summary>
	public RoundedPanel()
	{
		this.Redraw();
		base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
	}
	/// <summary>
	/// Regenerates the background before base painting draws BackgroundImage, so a size change seen
	/// at paint time is never shown with a stale bitmap.
	/// </summary>
	protected override void OnPaint(PaintEventArgs e)
	{
		if (base.ClientRectangle != this.lastClientRectangle)
		{
			this.lastClientRectangle = base.ClientRectangle;
			this.Redraw();
		}
		base.OnPaint(e);
	}
	public Color GetFillColor()
	{
		return this.fillColor;
	}
	/// <summary>
	/// Each setter redraws only on a real change, so assigning the current value again does no
	/// drawing.
	/// </summary>
	public void SetFillColor(Color value)
	{
		if (this.fillColor != value)
		{
			this.fillColor = value;
			this.Redraw();
		}
	}
	public Color GetBorderColor()
	{
		return this.borderColor;
	}
	public void SetBorderColor(Color value)
	{
		if (this.borderColor != value)
		{
			this.borderColor = value;
			this.Redraw();
		}
	}
	public int GetCornerRadius()
	{
		return this.cornerRadius;
	}
	public void SetCornerRadius(int value)
	{
		if (this.cornerRadius != value)
		{
			this.cornerRadius = value;
			this.Redraw();
		}
	}
	public int GetBorderWidth()
	{
		return this.borderWidth;
	}
	public void SetBorderWidth(int value)
	{
		if (this.borderWidth != value)
		{
			this.borderWidth = value;
			this.Redraw();
		}
	}
	public string GetCaption()
	{
		return this.caption;
	}
	public void SetCaption(string value)
	{
		if (this.caption != value)
		{
			this.caption = value;
			this.Redraw();
		}
	}
	/// <summary>
	/// Overridden so a font change redraws, since the caption is measured and drawn with this font.
	/// </summary>
	public override Font Font
	{
		get
		{
			return base.Font;
		}
		set
		{
			if (base.Font != value)
			{
				base.Font = value;
				this.Redraw();
			}
		}
	}
	/// <summary>
	/// Redraws after a resize, except when there is no parent, no containing form, or that form is
	/// minimized.
	/// </summary>
	private void Class_OnResize(object sender, EventArgs e)
	{
		if (this.Parent != null)
		{
			Form form = this.Parent.FindForm();
			if (form == null)
			{
				return;
			}
			if (form.WindowState == FormWindowState.Minimized)
			{
				return;
			}
			this.Redraw();
		}
	}
	/// <summary>
	/// Order matters: border shapes come first, the caption is drawn over them, and then the fill
	/// shapes start below the caption, so the text sits on the border colour.
	/// </summary>
	private void Redraw()
	{
		// A zero width or height would make the Bitmap constructor throw, so nothing is drawn and
		// the old bitmap stays.
		if (base.ClientRectangle.Width == 0 || base.ClientRectangle.Height == 0)
		{
			return;
		}
		// The previous background is released; the new one takes its place below.
		if (this.bitmap != null)
		{
			this.bitmap.Dispose();
		}
		this.bitmap = new Bitmap(base.ClientSize.Width, base.ClientSize.Height);
		Graphics graphics = Graphics.FromImage(this.bitmap);
		graphics.Clear(base.BackColor);
		Brush fillBrush = new SolidBrush(this.fillColor);
		Brush borderBrush = new SolidBrush(this.borderColor);
		int diameter = this.cornerRadius * 2;
		int left = base.Padding.Left;
		int top = base.Padding.Top;
		int right = base.ClientRectangle.Width - base.Padding.Right;
		int bottom = base.ClientRectangle.Height - base.Padding.Bottom;
		int border = this.borderWidth;
		if (this.borderWidth > 0)
		{
			// Two overlapping bands form the body of the shape. One is narrowed by the radius on
			// each side and the other is shortened by it. Quarter pies then fill the four corners.
			graphics.FillRectangle(borderBrush, left + this.cornerRadius, top, base.ClientRectangle.Width - base.Padding.Left - this.cornerRadius * 2 - base.Padding.Right, base.ClientRectangle.Height - base.Padding.Top - base.Padding.Bottom);
			graphics.FillRectangle(borderBrush, left, top + this.cornerRadius, base.ClientRectangle.Width - base.Padding.Left - base.Padding.Right, base.ClientRectangle.Height - base.Padding.Top - this.cornerRadius * 2 - base.Padding.Bottom);
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			graphics.FillPie(borderBrush, left, top, diameter, diameter, 180, 90);
			// With width 193, radius 8 and no padding, right minus diameter minus 1 puts this pie
			// at x 176, spanning to 192.
			graphics.FillPie(borderBrush, right - diameter - 1, top, diameter, diameter, 270, 90);
			graphics.FillPie(borderBrush, right - diameter - 1, bottom - diameter - 1, diameter, diameter, 0, 90);
			graphics.FillPie(borderBrush, left, bottom - diameter - 1, diameter, diameter, 90, 90);
		}
		int fillTop = border;
		if (this.caption.Length > 0)
		{
			SizeF captionSize = graphics.MeasureString(this.caption, this.Font);
			// Half the radius, but at least 2: radius 8 gives 4, so the text starts at padding
			// plus 3.
			int captionInset = Math.Max(this.cornerRadius / 2, 2);
			Brush textBrush = new SolidBrush(this.ForeColor);
			graphics.DrawString(this.caption, this.Font, textBrush, base.Padding.Left + captionInset - 1, base.Padding.Top + captionInset - 1);
			textBrush.Dispose();
			// Adds the caption height plus 2 to the border, pushing every fill shape below the
			// text.
			fillTop += (int)captionSize.Height + 2;
		}
		graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
		// The fill is inset by the border width on each side and pushed down by fillTop, so the
		// border colour shows as a ring and a caption band. With width 193, radius 8, border 1 and
		// no padding, this rectangle starts at x 9 and is 175 wide.
		graphics.FillRectangle(fillBrush, left + this.cornerRadius + border, top + fillTop, base.ClientRectangle.Width - base.Padding.Left - this.cornerRadius * 2 - base.Padding.Right - border * 2, base.ClientRectangle.Height - base.Padding.Top - base.Padding.Bottom - fillTop - border);
		graphics.FillRectangle(fillBrush, left + border, top + this.cornerRadius + fillTop, base.ClientRectangle.Width - base.Padding.Left - base.Padding.Right - border * 2, base.ClientRectangle.Height - base.Padding.Top - base.Padding.Bottom - this.cornerRadius * 2 - fillTop - border);
		graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		// Full ellipses round the fill corners; the parts inside the bands are overdrawn in the
		// same colour.
		graphics.FillEllipse(fillBrush, left + border, top + fillTop, diameter, diameter);
		graphics.FillEllipse(fillBrush, right - diameter - 1 - border, top + fillTop, diameter, diameter);
		graphics.FillEllipse(fillBrush, right - diameter - 1 - border, bottom - diameter - 1 - border, diameter, diameter);
		graphics.FillEllipse(fillBrush, left + border, bottom - diameter - 1 - border, diameter, diameter);
		graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
		fillBrush.Dispose();
		borderBrush.Dispose();
		graphics.Dispose();
		// The base Panel paints this bitmap as the background.
		this.BackgroundImage = this.bitmap;
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		base.SuspendLayout();
		this.BackgroundImageLayout = ImageLayout.Stretch;
		base.Size = new Size(193, 59);
		base.Resize += new EventHandler(this.Class_OnResize);
		base.ResumeLayout(false);
	}
}
