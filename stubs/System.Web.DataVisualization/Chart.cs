// Stand-in for the chart control of System.Web.DataVisualization, which Mono lacks: Paint draws the first chart area's
// series (columns, horizontal bars or a pie) with System.Drawing, with its legend of custom items docked to a side, and
// fills MapAreas with one area per data point that has a tool tip (a rectangle per bar, or a polygon for 3D faces and
// pie slices), in percentages of the chart's size, as the control's image map gives them.
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;

namespace System.Web.UI.DataVisualization.Charting
{
    public class Chart
    {
        private const float Depth = 8f;

        public AntiAliasingStyles AntiAliasing { get; set; } = AntiAliasingStyles.All;
        public NamedCollection<Series> Series { get; } = new NamedCollection<Series>(s => s.Name);
        public NamedCollection<Legend> Legends { get; } = new NamedCollection<Legend>(l => l.Name);
        public NamedCollection<ChartArea> ChartAreas { get; } = new NamedCollection<ChartArea>(a => a.Name);
        public GradientStyle BackGradientStyle { get; set; }
        public Color BackColor { get; set; } = Color.White;
        public Color BackSecondaryColor { get; set; } = Color.Empty;
        public Collection<MapArea> MapAreas { get; } = new Collection<MapArea>();

        public void Paint(Graphics graphics, Rectangle position)
        {
            MapAreas.Clear();
            graphics.SmoothingMode = (AntiAliasing & AntiAliasingStyles.Graphics) != 0 ? SmoothingMode.AntiAlias : SmoothingMode.None;
            graphics.TextRenderingHint = (AntiAliasing & AntiAliasingStyles.Text) != 0 ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            if (position.Width <= 0 || position.Height <= 0)
            {
                return;
            }
            if (BackGradientStyle == GradientStyle.TopBottom && !BackSecondaryColor.IsEmpty)
            {
                using (Brush back = new LinearGradientBrush(position, BackColor, BackSecondaryColor, LinearGradientMode.Vertical))
                {
                    graphics.FillRectangle(back, position);
                }
            }
            else if (!BackColor.IsEmpty)
            {
                using (Brush back = new SolidBrush(BackColor))
                {
                    graphics.FillRectangle(back, position);
                }
            }

            RectangleF plot = new RectangleF(position.X + 5, position.Y + 5, position.Width - 10, position.Height - 10);
            // Only legends with custom items are drawn here. In the control, a legend also lists
            // the series (or, for a pie, its points) by default, which this stub never does.
            foreach (Legend legend in Legends)
            {
                if (legend.Enabled && legend.CustomItems.Count > 0)
                {
                    plot = DrawLegend(graphics, legend, plot);
                }
            }
            // The control lays out and draws every chart area; this stub draws only the first one,
            // and it draws every series into that area.
            ChartArea area = ChartAreas.Count > 0 ? ChartAreas[0] : new ChartArea("");
            if (!area.BackColor.IsEmpty && area.BackColor.A > 0)
            {
                using (Brush back = new SolidBrush(area.BackColor))
                {
                    graphics.FillRectangle(back, plot);
                }
            }
            foreach (Series series in Series)
            {
                if (series.ChartType == SeriesChartType.Pie)
                {
                    DrawPie(graphics, position, plot, series, area.Area3DStyle.Enable3D);
                }
                else
                {
                    DrawBars(graphics, position, plot, series, area);
                }
            }
        }

        /// <summary>Draws a legend at its docking side and returns what is left of the plot.</summary>
        private static RectangleF DrawLegend(Graphics graphics, Legend legend, RectangleF plot)
        {
            Font font = legend.Font ?? new Font(FontFamily.GenericSansSerif, 8f);
            float swatch = font.GetHeight(graphics);
            float line = swatch + 4;
            List<SizeF> sizes = new List<SizeF>();
            float widest = 0, total = 0;
            foreach (LegendItem item in legend.CustomItems)
            {
                SizeF size = graphics.MeasureString(item.Name, font);
                size.Width += swatch + 6;
                sizes.Add(size);
                widest = Math.Max(widest, size.Width);
                total += size.Width + 8;
            }
            bool vertical = legend.Docking == Docking.Left || legend.Docking == Docking.Right;
            RectangleF box;
            if (vertical)
            {
                float width = Math.Min(widest + 8, plot.Width / 2);
                float height = Math.Min(line * sizes.Count + 4, plot.Height);
                float top = plot.Top + (plot.Height - height) / 2;
                box = new RectangleF(legend.Docking == Docking.Left ? plot.Left : plot.Right - width, top, width, height);
                plot = legend.Docking == Docking.Left
                    ? new RectangleF(plot.Left + width + 4, plot.Top, plot.Width - width - 4, plot.Height)
                    : new RectangleF(plot.Left, plot.Top, plot.Width - width - 4, plot.Height);
            }
            else
            {
                int rows = Math.Max(1, (int)Math.Ceiling(total / Math.Max(1f, plot.Width)));
                float height = Math.Min(line * rows + 4, plot.Height / 2);
                float width = Math.Min(total + 4, plot.Width);
                float left = legend.Alignment == StringAlignment.Center ? plot.Left + (plot.Width - width) / 2
                    : legend.Alignment == StringAlignment.Far ? plot.Right - width : plot.Left;
                box = new RectangleF(left, legend.Docking == Docking.Top ? plot.Top : plot.Bottom - height, width, height);
                plot = legend.Docking == Docking.Top
                    ? new RectangleF(plot.Left, plot.Top + height + 4, plot.Width, plot.Height - height - 4)
                    : new RectangleF(plot.Left, plot.Top, plot.Width, plot.Height - height - 4);
            }
            if (!legend.BackColor.IsEmpty && legend.BackColor.A > 0)
            {
                using (Brush back = new SolidBrush(legend.BackColor))
                {
                    graphics.FillRectangle(back, box);
                }
            }
            float x = box.Left + 2, y = box.Top + 2;
            using (Brush text = new SolidBrush(legend.ForeColor))
            {
                for (int i = 0; i < sizes.Count; i++)
                {
                    if (!vertical && x + sizes[i].Width > box.Right && x > box.Left + 2)
                    {
                        x = box.Left + 2;
                        y += line;
                    }
                    if (y + line > box.Bottom + 2)
                    {
                        break;
                    }
                    using (Brush fill = new SolidBrush(legend.CustomItems[i].Color))
                    {
                        graphics.FillRectangle(fill, x, y + 2, swatch - 2, swatch - 2);
                    }
                    graphics.DrawString(legend.CustomItems[i].Name, font, text, new RectangleF(x + swatch + 2, y, box.Right - x - swatch - 2, line));
                    if (vertical)
                    {
                        y += line;
                    }
                    else
                    {
                        x += sizes[i].Width + 8;
                    }
                }
            }
            return plot;
        }

        private void DrawBars(Graphics graphics, Rectangle chart, RectangleF plot, Series series, ChartArea area)
        {
            bool horizontal = series.ChartType == SeriesChartType.Bar;
            bool in3D = area.Area3DStyle.Enable3D;
            // Only the Y axis is read. The X axis settings, such as label auto-fit, have no effect
            // in this stub, unlike the control, where they change how category labels are laid
            // out.
            Axis valueAxis = area.AxisY;
            double max = valueAxis.Maximum, min = valueAxis.Minimum;
            if (double.IsNaN(max))
            {
                max = 0;
                foreach (DataPoint point in series.Points)
                {
                    max = Math.Max(max, point.YValues[0]);
                }
                max = max <= 0 ? 1 : max * 1.1;
            }
            if (double.IsNaN(min))
            {
                min = 0;
            }
            if (max <= min)
            {
                max = min + 1;
            }
            double interval = valueAxis.Interval > 0 ? valueAxis.Interval : (max - min) / 5;
            Font font = new Font(FontFamily.GenericSansSerif, 7f);

            // Room for the value scale and the category labels.
            float scaleSize = horizontal ? font.GetHeight(graphics) + 4 : graphics.MeasureString(Format(max, ""), font).Width + 6;
            float categorySize = 0;
            foreach (DataPoint point in series.Points)
            {
                SizeF size = graphics.MeasureString(point.AxisLabel, font);
                categorySize = Math.Max(categorySize, horizontal ? size.Width + 6 : size.Height + 4);
            }
            categorySize = Math.Min(categorySize, (horizontal ? plot.Width : plot.Height) / 3);
            RectangleF inner = horizontal
                ? new RectangleF(plot.Left + categorySize, plot.Top + (in3D ? Depth : 2), plot.Width - categorySize - (in3D ? Depth : 4), plot.Height - scaleSize - (in3D ? Depth : 2))
                : new RectangleF(plot.Left + scaleSize, plot.Top + (in3D ? Depth : 4), plot.Width - scaleSize - (in3D ? Depth : 4), plot.Height - categorySize - 2);
            if (inner.Width <= 1 || inner.Height <= 1)
            {
                return;
            }
            Func<double, float> at = v => horizontal
                ? inner.Left + (float)((Math.Min(Math.Max(v, min), max) - min) / (max - min)) * inner.Width
                : inner.Bottom - (float)((Math.Min(Math.Max(v, min), max) - min) / (max - min)) * inner.Height;

            using (Pen axisPen = new Pen(Color.Black))
            using (Pen gridPen = new Pen(Color.Gray))
            using (Pen minorPen = new Pen(Color.LightGray))
            using (Brush text = new SolidBrush(Color.Black))
            {
                DrawGrid(graphics, valueAxis.MinorGrid, min, max, at, inner, horizontal, minorPen);
                DrawGrid(graphics, valueAxis.MajorGrid, min, max, at, inner, horizontal, gridPen);
                for (double v = min; v <= max + interval / 1000 && interval > 0; v += interval)
                {
                    string label = Format(v, "");
                    SizeF size = graphics.MeasureString(label, font);
                    if (horizontal)
                    {
                        graphics.DrawString(label, font, text, at(v) - size.Width / 2, inner.Bottom + 2);
                    }
                    else
                    {
                        graphics.DrawString(label, font, text, inner.Left - size.Width - 2, at(v) - size.Height / 2);
                    }
                }
                graphics.DrawLine(axisPen, inner.Left, inner.Bottom, inner.Right, inner.Bottom);
                graphics.DrawLine(axisPen, inner.Left, inner.Top, inner.Left, inner.Bottom);

                int count = series.Points.Count;
                float slot = (horizontal ? inner.Height : inner.Width) / Math.Max(1, count);
                for (int i = 0; i < count; i++)
                {
                    DataPoint point = series.Points[i];
                    double value = point.YValues.Length > 0 ? point.YValues[0] : 0;
                    float start = (horizontal ? inner.Top : inner.Left) + slot * i + slot * 0.2f;
                    float breadth = slot * 0.6f;
                    RectangleF bar = horizontal
                        ? RectangleF.FromLTRB(inner.Left, start, Math.Max(inner.Left + 1, at(value)), start + breadth)
                        : RectangleF.FromLTRB(start, Math.Min(inner.Bottom - 1, at(value)), start + breadth, inner.Bottom);
                    // A series without a colour is always drawn in one fixed colour here. The
                    // control assigns each series a different colour from its palette.
                    Color color = point.Color.IsEmpty ? (series.Color.IsEmpty ? Color.SteelBlue : series.Color) : point.Color;
                    PointF[] top = null, side = null;
                    if (in3D)
                    {
                        top = new[] { new PointF(bar.Left, bar.Top), new PointF(bar.Left + Depth, bar.Top - Depth), new PointF(bar.Right + Depth, bar.Top - Depth), new PointF(bar.Right, bar.Top) };
                        side = new[] { new PointF(bar.Right, bar.Top), new PointF(bar.Right + Depth, bar.Top - Depth), new PointF(bar.Right + Depth, bar.Bottom - Depth), new PointF(bar.Right, bar.Bottom) };
                        using (Brush light = new SolidBrush(ControlPaint(color, 0.25f)))
                        using (Brush dark = new SolidBrush(ControlPaint(color, -0.3f)))
                        {
                            graphics.FillPolygon(light, top);
                            graphics.FillPolygon(dark, side);
                        }
                    }
                    if (series["DrawingStyle"] == "Cylinder" && bar.Width > 0 && bar.Height > 0)
                    {
                        using (Brush fill = new LinearGradientBrush(bar, ControlPaint(color, 0.5f), color, horizontal ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal))
                        {
                            graphics.FillRectangle(fill, bar);
                        }
                    }
                    else
                    {
                        using (Brush fill = new SolidBrush(color))
                        {
                            graphics.FillRectangle(fill, bar);
                        }
                    }
                    string category = point.AxisLabel;
                    SizeF categorySizeF = graphics.MeasureString(category, font);
                    if (horizontal)
                    {
                        graphics.DrawString(category, font, text, new RectangleF(plot.Left, start + breadth / 2 - categorySizeF.Height / 2, categorySize - 4, categorySizeF.Height));
                    }
                    else
                    {
                        graphics.DrawString(category, font, text, start + breadth / 2 - categorySizeF.Width / 2, inner.Bottom + 2);
                    }
                    if (point.IsValueShownAsLabel || series.IsValueShownAsLabel)
                    {
                        string label = !string.IsNullOrEmpty(point.Label) ? point.Label : Format(value, series.LabelFormat);
                        Font labelFont = point.Font ?? font;
                        SizeF size = graphics.MeasureString(label, labelFont);
                        using (Brush labelBrush = new SolidBrush(series.LabelForeColor))
                        {
                            if (horizontal)
                            {
                                graphics.DrawString(label, labelFont, labelBrush, Math.Min(bar.Right + 2, inner.Right - size.Width), bar.Top + bar.Height / 2 - size.Height / 2);
                            }
                            else
                            {
                                graphics.DrawString(label, labelFont, labelBrush, bar.Left + bar.Width / 2 - size.Width / 2, Math.Max(inner.Top - (in3D ? Depth : 0), bar.Top - size.Height - (in3D ? Depth : 0)));
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(point.ToolTip))
                    {
                        if (in3D)
                        {
                            AddArea(chart, point.ToolTip, MapAreaShape.Polygon, new[] { new PointF(bar.Left, bar.Top), new PointF(bar.Right, bar.Top), new PointF(bar.Right, bar.Bottom), new PointF(bar.Left, bar.Bottom) });
                            AddArea(chart, point.ToolTip, MapAreaShape.Polygon, top);
                            AddArea(chart, point.ToolTip, MapAreaShape.Polygon, side);
                        }
                        else
                        {
                            AddArea(chart, point.ToolTip, MapAreaShape.Rectangle, new[] { new PointF(bar.Left, bar.Top), new PointF(bar.Right, bar.Bottom) });
                        }
                    }
                }
            }
        }

        private static void DrawGrid(Graphics graphics, Grid grid, double min, double max, Func<double, float> at, RectangleF inner, bool horizontal, Pen pen)
        {
            if (!grid.Enabled || double.IsNaN(grid.Interval) || grid.Interval <= 0)
            {
                return;
            }
            for (double v = min + grid.Interval; v <= max + grid.Interval / 1000; v += grid.Interval)
            {
                float p = at(v);
                if (horizontal)
                {
                    graphics.DrawLine(pen, p, inner.Top, p, inner.Bottom);
                }
                else
                {
                    graphics.DrawLine(pen, inner.Left, p, inner.Right, p);
                }
            }
        }

        private void DrawPie(Graphics graphics, Rectangle chart, RectangleF plot, Series series, bool in3D)
        {
            double total = 0;
            foreach (DataPoint point in series.Points)
            {
                total += Math.Max(0, point.YValues.Length > 0 ? point.YValues[0] : 0);
            }
            string labelStyle = series["PieLabelStyle"] ?? "Inside";
            float margin = labelStyle == "Outside" ? Math.Min(plot.Width, plot.Height) * 0.2f : 4;
            float diameter = Math.Min(plot.Width, plot.Height - (in3D ? Depth : 0)) - 2 * margin;
            if (diameter <= 2 || total <= 0)
            {
                return;
            }
            RectangleF circle = new RectangleF(plot.Left + (plot.Width - diameter) / 2, plot.Top + (plot.Height - (in3D ? Depth : 0) - diameter) / 2, diameter, diameter);
            float angle = 0;
            float start;
            if (float.TryParse(series["PieStartAngle"], NumberStyles.Float, CultureInfo.InvariantCulture, out start))
            {
                angle = start;
            }
            Font font = new Font(FontFamily.GenericSansSerif, 7f);
            for (int layer = in3D ? 1 : 0; layer >= 0; layer--)
            {
                float a = angle;
                foreach (DataPoint point in series.Points)
                {
                    double value = Math.Max(0, point.YValues.Length > 0 ? point.YValues[0] : 0);
                    float sweep = (float)(value / total * 360);
                    RectangleF slice = circle;
                    if (string.Equals(point["Exploded"], "True", StringComparison.OrdinalIgnoreCase))
                    {
                        double mid = (a + sweep / 2) * Math.PI / 180;
                        slice.Offset((float)Math.Cos(mid) * diameter * 0.05f, (float)Math.Sin(mid) * diameter * 0.05f);
                    }
                    // Every slice without its own colour gets the same colour here. The control
                    // gives each pie point its own colour from the palette.
                    Color color = point.Color.IsEmpty ? Color.SteelBlue : point.Color;
                    if (layer == 1)
                    {
                        // The pie's side in 3D: the slice again below it, darker.
                        using (Brush dark = new SolidBrush(ControlPaint(color, -0.3f)))
                        {
                            for (float d = Depth; d > 0; d -= 1)
                            {
                                RectangleF lower = slice;
                                lower.Offset(0, d);
                                if (sweep > 0)
                                {
                                    graphics.FillPie(dark, lower.X, lower.Y, lower.Width, lower.Height, a, sweep);
                                }
                            }
                        }
                        a += sweep;
                        continue;
                    }
                    if (sweep > 0)
                    {
                        using (Brush fill = series["PieDrawingStyle"] == "SoftEdge"
                            ? (Brush)new LinearGradientBrush(slice, ControlPaint(color, 0.3f), color, LinearGradientMode.ForwardDiagonal)
                            : new SolidBrush(color))
                        {
                            graphics.FillPie(fill, slice.X, slice.Y, slice.Width, slice.Height, a, sweep);
                        }
                        using (Pen edge = new Pen(Color.White))
                        {
                            graphics.DrawPie(edge, slice.X, slice.Y, slice.Width, slice.Height, a, sweep);
                        }
                    }
                    string label = !string.IsNullOrEmpty(point.Label) ? point.Label : point.AxisLabel;
                    if (sweep > 0 && labelStyle != "Disabled" && !string.IsNullOrEmpty(label))
                    {
                        double mid = (a + sweep / 2) * Math.PI / 180;
                        float radius = slice.Width / 2 * (labelStyle == "Outside" ? 1.15f : 0.6f);
                        PointF centre = new PointF(slice.X + slice.Width / 2, slice.Y + slice.Height / 2);
                        PointF spot = new PointF(centre.X + (float)Math.Cos(mid) * radius, centre.Y + (float)Math.Sin(mid) * radius);
                        SizeF size = graphics.MeasureString(label, font);
                        using (Brush text = new SolidBrush(series.LabelForeColor))
                        {
                            float x = labelStyle == "Outside" && Math.Cos(mid) < 0 ? spot.X - size.Width : labelStyle == "Outside" ? spot.X : spot.X - size.Width / 2;
                            graphics.DrawString(label, font, text, x, spot.Y - size.Height / 2);
                        }
                    }
                    if (!string.IsNullOrEmpty(point.ToolTip) && sweep > 0)
                    {
                        List<PointF> outline = new List<PointF> { new PointF(slice.X + slice.Width / 2, slice.Y + slice.Height / 2) };
                        int steps = Math.Max(2, (int)Math.Ceiling(sweep / 10));
                        for (int s = 0; s <= steps; s++)
                        {
                            double t = (a + sweep * s / steps) * Math.PI / 180;
                            outline.Add(new PointF(outline[0].X + (float)Math.Cos(t) * slice.Width / 2, outline[0].Y + (float)Math.Sin(t) * slice.Height / 2));
                        }
                        AddArea(chart, point.ToolTip, MapAreaShape.Polygon, outline.ToArray());
                    }
                    a += sweep;
                }
            }
        }

        private void AddArea(Rectangle chart, string toolTip, MapAreaShape shape, PointF[] points)
        {
            float[] coordinates = new float[points.Length * 2];
            for (int i = 0; i < points.Length; i++)
            {
                coordinates[2 * i] = (points[i].X - chart.X) * 100f / chart.Width;
                coordinates[2 * i + 1] = (points[i].Y - chart.Y) * 100f / chart.Height;
            }
            MapAreas.Add(new MapArea { ToolTip = toolTip, Shape = shape, Coordinates = coordinates });
        }

        /// <summary>A value as a label: "{N}" style formats, else the plain number.</summary>
        private static string Format(double value, string format)
        {
            if (!string.IsNullOrEmpty(format) && format.StartsWith("{") && format.EndsWith("}"))
            {
                return value.ToString(format.Substring(1, format.Length - 2), CultureInfo.CurrentCulture);
            }
            return value.ToString(string.IsNullOrEmpty(format) ? "G" : format, CultureInfo.CurrentCulture);
        }

        /// <summary>A colour made lighter (amount &gt; 0) or darker (amount &lt; 0).</summary>
        private static Color ControlPaint(Color color, float amount)
        {
            Func<int, int> shift = c => (int)Math.Max(0, Math.Min(255, amount > 0 ? c + (255 - c) * amount : c * (1 + amount)));
            return Color.FromArgb(color.A, shift(color.R), shift(color.G), shift(color.B));
        }
    }
}
