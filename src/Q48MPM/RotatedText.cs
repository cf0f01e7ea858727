/*
 * Draws a text element rotated by Angle degrees about the centre of its drawing area, for use as a
 * grid cell's text renderer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;

namespace Workbench.Q48MPM
{
	public class RotatedText : TextGDI
	{
		public float Angle;

		public RotatedText(float angle)
		{
			this.Angle = angle;
		}

		protected override void OnDraw(GraphicsCache graphics, System.Drawing.RectangleF area)
		{
			GraphicsState oldTransform;
			oldTransform = graphics.Graphics.Save();

			try
			{
				float halfWidth = (float) area.Width / 2;
				float halfHeight = (float) area.Height / 2;

				graphics.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
				// The origin moves to the area's centre so the rotation pivots there, and the
				// centre-aligned string drawn at (0, 0) lands in the middle of the area.
				graphics.Graphics.TranslateTransform(area.X + halfWidth, area.Y + halfHeight);
				graphics.Graphics.RotateTransform(Angle);
				StringFormat.Alignment = StringAlignment.Center;
				StringFormat.LineAlignment = StringAlignment.Center;
				graphics.Graphics.DrawString(this.Value, this.Font, graphics.BrushsCache.GetBrush(ForeColor), 0, 0, StringFormat);
													
			}
			finally
			{
				// Restoring in finally puts back the saved transform and rendering hint even if
				// drawing throws.
				graphics.Graphics.Restore(oldTransform);
			}
		}
	}
}
