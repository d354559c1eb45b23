// Stand-in for the Windows Forms chart control (System.Windows.Forms.DataVisualization.Charting):
// Mono ships the assembly, but its Chart throws NotImplementedException from BeginInit and HitTest and
// never raises GetToolTipText. This one holds the members WebAuto calls and draws column and stacked
// column series in one flat chart area, with the Y axis scaled to the data; hit testing finds the
// column segment under the mouse, and hovering one raises GetToolTipText and shows its text.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// Draws column and stacked column series in one flat chart area and reports the column segment
    /// under the mouse. OnPaint rebuilds _segments on every drawing, and HitTest and OnMouseMove
    /// read them, so hits follow the last paint; hovering a segment raises GetToolTipText and shows
    /// the text the handler sets. The Y axis starts at 0 and ends at a multiple of a step of at
    /// least 1: a tallest column or stack of 23 gives step 5 and a top of 25. Settings the drawing
    /// does not read, such as the 3D style, cursors, legends and border skin, are only stored.
    /// </summary>
    public enum GradientStyle { None, TopBottom }
    public enum ChartDashStyle { NotSet, Solid }
    public enum BorderSkinStyle { None, Emboss }
    public enum SeriesChartType { Column, StackedColumn }
    public enum ChartElementType { Nothing, DataPoint }

    public class Chart : Control, ISupportInitialize
    {
        readonly ToolTip _toolTip = new ToolTip { ShowAlways = true };
        readonly List<KeyValuePair<RectangleF, HitTestResult>> _segments = new List<KeyValuePair<RectangleF, HitTestResult>>();
        string _toolTipText = "";

        public Chart()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            Series = new SeriesCollection(this);
        }

        public GradientStyle BackGradientStyle { get; set; }
        public Color BackSecondaryColor { get; set; }
        public Color BorderlineColor { get; set; }
        public ChartDashStyle BorderlineDashStyle { get; set; }
        public int BorderlineWidth { get; set; } = 1;
        public BorderSkin BorderSkin { get; } = new BorderSkin();
        public Collection<ChartArea> ChartAreas { get; } = new Collection<ChartArea>();
        public Collection<Legend> Legends { get; } = new Collection<Legend>();
        public SeriesCollection Series { get; }

        public event EventHandler<ToolTipEventArgs> GetToolTipText;

        public void BeginInit() { }
        public void EndInit() { Invalidate(); }

        /// <summary>
        /// One result: the column segment at (x, y) when a data point is asked for and one is there,
        /// otherwise Nothing. Positions are those of the last drawing.
        /// </summary>
        public HitTestResult[] HitTest(int x, int y, bool ignoreTransparent, params ChartElementType[] requestedElement)
        {
            if (requestedElement.Length == 0 || requestedElement.Contains(ChartElementType.DataPoint))
            {
                foreach (var segment in _segments)
                {
                    if (segment.Key.Contains(x, y)) return new[] { segment.Value };
                }
            }
            return new[] { new HitTestResult() };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            if (BackGradientStyle == GradientStyle.TopBottom && Height > 0)
                using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, Width, Height), BackColor, BackSecondaryColor, 90f))
                    g.FillRectangle(brush, 0, 0, Width, Height);
            else
                g.Clear(BackColor);
            if (BorderlineDashStyle != ChartDashStyle.NotSet)
                using (var pen = new Pen(BorderlineColor, BorderlineWidth))
                    g.DrawRectangle(pen, bounds);
            _segments.Clear();

            var area = ChartAreas.FirstOrDefault();
            if (area == null) return;
            var plot = new RectangleF(60, 20, Width - 90, Height - 70);
            if (plot.Width <= 0 || plot.Height <= 0) return;
            using (var brush = new SolidBrush(area.BackColor == Color.Empty ? BackColor : area.BackColor))
                g.FillRectangle(brush, plot);

            // Categories in first-seen order; stacked series pile up, others stand side by side.
            var labels = Series.SelectMany(s => s.Points).Select(p => p.AxisLabel).Distinct().ToList();
            double max = 1;
            foreach (var label in labels)
            {
                double stacked = Series.Where(s => s.ChartType == SeriesChartType.StackedColumn).Sum(s => s.Points.Where(p => p.AxisLabel == label).Sum(p => p.YValues[0]));
                double single = Series.Where(s => s.ChartType != SeriesChartType.StackedColumn).SelectMany(s => s.Points.Where(p => p.AxisLabel == label)).Select(p => p.YValues[0]).DefaultIfEmpty(0).Max();
                max = Math.Max(max, Math.Max(stacked, single));
            }
            double step = Math.Max(1, Math.Ceiling(max / 5));
            max = step * Math.Ceiling(max / step);

            var font = area.AxisY.LabelStyle.Font ?? Font;
            using (var gridPen = new Pen(area.AxisY.MajorGrid.LineColor == Color.Empty ? Color.Gray : area.AxisY.MajorGrid.LineColor))
            using (var axisPen = new Pen(area.AxisX.LineColor == Color.Empty ? Color.Black : area.AxisX.LineColor))
            using (var textBrush = new SolidBrush(ForeColor))
            {
                for (double v = 0; v <= max; v += step)
                {
                    float y = (float)(plot.Bottom - v / max * plot.Height);
                    g.DrawLine(gridPen, plot.Left, y, plot.Right, y);
                    var size = g.MeasureString(v.ToString(), font);
                    g.DrawString(v.ToString(), font, textBrush, plot.Left - size.Width - 4, y - size.Height / 2);
                }
                g.DrawLine(axisPen, plot.Left, plot.Top, plot.Left, plot.Bottom);
                g.DrawLine(axisPen, plot.Left, plot.Bottom, plot.Right, plot.Bottom);

                if (labels.Count == 0) return;
                float slot = plot.Width / labels.Count;
                var xFont = area.AxisX.LabelStyle.Font ?? Font;
                for (int i = 0; i < labels.Count; i++)
                {
                    float x = plot.Left + slot * i;
                    var side = Series.Where(s => s.ChartType != SeriesChartType.StackedColumn).ToList();
                    float width = slot * 0.6f / Math.Max(1, side.Count + (side.Count < Series.Count ? 1 : 0));
                    float left = x + slot * 0.2f;
                    double baseValue = 0;
                    foreach (var series in Series)
                    {
                        int index = series.Points.FindIndex(p => p.AxisLabel == labels[i]);
                        if (index < 0) continue;
                        double value = series.Points[index].YValues[0];
                        bool stacked = series.ChartType == SeriesChartType.StackedColumn;
                        double from = stacked ? baseValue : 0;
                        float top = (float)(plot.Bottom - (from + value) / max * plot.Height);
                        float bottom = (float)(plot.Bottom - from / max * plot.Height);
                        var rect = new RectangleF(left, top, width, bottom - top);
                        using (var brush = new SolidBrush(series.Color))
                            g.FillRectangle(brush, rect);
                        if (value > 0)
                            _segments.Add(new KeyValuePair<RectangleF, HitTestResult>(rect, new HitTestResult { ChartElementType = ChartElementType.DataPoint, Series = series, PointIndex = index, Object = series.Points[index] }));
                        if (stacked) baseValue += value; else left += width;
                    }
                    var label = labels[i];
                    var labelSize = g.MeasureString(label, xFont);
                    g.DrawString(label, xFont, textBrush, new RectangleF(x, plot.Bottom + 4, slot, labelSize.Height * 2), new StringFormat { Alignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter });
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var hit = HitTest(e.X, e.Y, false, ChartElementType.DataPoint)[0];
            var args = new ToolTipEventArgs(e.X, e.Y, "", hit);
            if (hit.ChartElementType != ChartElementType.Nothing)
                GetToolTipText?.Invoke(this, args);
            if (args.Text != _toolTipText)
            {
                _toolTipText = args.Text;
                _toolTip.SetToolTip(this, _toolTipText);
            }
        }
    }

    public class BorderSkin
    {
        /// <summary>
        /// SkinStyle is stored but never drawn here, while the real chart draws a frame such as
        /// Emboss around the control.
        /// </summary>
        public BorderSkinStyle SkinStyle { get; set; }
    }

    public class ChartArea
    {
        public ChartArea() { }
        public ChartArea(string name) { Name = name; }

        public string Name { get; set; }
        public ChartArea3DStyle Area3DStyle { get; } = new ChartArea3DStyle();
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public Color BackColor { get; set; }
        public Color BackSecondaryColor { get; set; }
        public Color BorderColor { get; set; }
        public Color ShadowColor { get; set; }
        public Cursor CursorX { get; } = new Cursor();
        public Cursor CursorY { get; } = new Cursor();
    }

    /// <summary>Kept as set; the stand-in draws flat.</summary>
    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
        public int Inclination { get; set; }
        public bool IsClustered { get; set; }
        public bool IsRightAngleAxes { get; set; }
        public int Perspective { get; set; }
        public int Rotation { get; set; }
        public int WallWidth { get; set; }
    }

    public class Axis
    {
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public Color LineColor { get; set; }
        public Grid MajorGrid { get; } = new Grid();
    }

    public class LabelStyle
    {
        public Font Font { get; set; }
    }

    public class Grid
    {
        public Color LineColor { get; set; }
    }

    /// <summary>Kept as set; the stand-in has no cursor or range selection.</summary>
    public class Cursor
    {
        public bool IsUserEnabled { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
    }

    /// <summary>Kept as set; the stand-in draws no legend.</summary>
    public class Legend
    {
        public Color BackColor { get; set; }
        public Collection<LegendCellColumn> CellColumns { get; } = new Collection<LegendCellColumn>();
        public bool Enabled { get; set; } = true;
        public Font Font { get; set; }
        public bool IsTextAutoFit { get; set; }
        public string Name { get; set; }
    }

    public class LegendCellColumn
    {
        public string Name { get; set; }
    }

    public class SeriesCollection : Collection<Series>
    {
        readonly Chart _chart;
        internal SeriesCollection(Chart chart) { _chart = chart; }

        public Series Add(string name)
        {
            var series = new Series { Name = name };
            Add(series);
            _chart.Invalidate();
            return series;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _chart.Invalidate();
        }
    }

    public class Series
    {
        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        /// <summary>
        /// A series is SteelBlue unless its color is set, unlike the real chart, which leaves Color
        /// empty and colors each series from its palette.
        /// </summary>
        public Color Color { get; set; } = Color.SteelBlue;
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class DataPointCollection : List<DataPoint>
    {
        /// <summary>A string X becomes the point's axis label; a missing Y counts as 0.</summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            var point = new DataPoint { AxisLabel = Convert.ToString(xValue), YValues = yValue.Select(y => y == null ? 0 : Convert.ToDouble(y)).ToArray() };
            Add(point);
            return Count - 1;
        }
    }

    public class DataPoint
    {
        public string AxisLabel { get; set; }
        public double[] YValues { get; set; }
    }

    public class HitTestResult
    {
        public ChartElementType ChartElementType { get; set; }
        public object Object { get; set; }
        public Series Series { get; set; }
        public int PointIndex { get; set; } = -1;
    }

    public class ToolTipEventArgs : EventArgs
    {
        public ToolTipEventArgs(int x, int y, string text, HitTestResult result)
        {
            X = x;
            Y = y;
            Text = text;
            HitTestResult = result;
        }

        public int X { get; }
        public int Y { get; }
        public string Text { get; set; }
        public HitTestResult HitTestResult { get; }
    }
}
