// Stand-in for System.Web.DataVisualization (namespace System.Web.UI.DataVisualization.Charting), the ASP.NET chart
// control, which Mono lacks: the chart elements 008_BrileDor sets up (series, data points, legends, chart areas, axes,
// map areas), with only the members it calls. Chart.cs draws them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum AntiAliasingStyles { None = 0, Text = 1, Graphics = 2, All = 3 }

    public enum SeriesChartType { Bar = 7, Column = 10, Pie = 17 }

    public enum GradientStyle { None = 0, TopBottom = 2 }

    public enum Docking { Top = 0, Right = 1, Bottom = 2, Left = 3 }

    public enum MapAreaShape { Rectangle = 0, Circle = 1, Polygon = 2 }

    [Flags]
    public enum LabelAutoFitStyles { None = 0, LabelsAngleStep30 = 16 }

    /// <summary>Elements looked up by name, as chart.Series["name"].</summary>
    public class NamedCollection<T> : Collection<T> where T : class
    {
        private readonly Func<T, string> name;

        internal NamedCollection(Func<T, string> name)
        {
            this.name = name;
        }

        public T this[string key]
        {
            get
            {
                foreach (T item in this)
                {
                    if (name(item) == key)
                    {
                        return item;
                    }
                }
                throw new ArgumentException("No chart element named '" + key + "'.");
            }
        }
    }

    /// <summary>What series and data points share: colour, label, tool tip and the named custom properties.</summary>
    public class DataPointCustomProperties
    {
        private readonly Dictionary<string, string> custom = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string name]
        {
            get { string value; return custom.TryGetValue(name, out value) ? value : null; }
            set { custom[name] = value; }
        }

        public Color Color { get; set; }
        public Font Font { get; set; }
        public string Label { get; set; } = "";
        public string ToolTip { get; set; } = "";
        public bool IsValueShownAsLabel { get; set; }
        public Color LabelForeColor { get; set; } = Color.Black;
        public string LabelFormat { get; set; } = "";
        public bool IsVisibleInLegend { get; set; } = true;
    }

    public class Series : DataPointCustomProperties
    {
        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class DataPoint : DataPointCustomProperties
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; } = new double[1];
        public string AxisLabel { get; set; } = "";
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>Adds a point; a text X value becomes its axis label, as the control does.</summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            DataPoint point = new DataPoint();
            if (xValue is string)
            {
                point.AxisLabel = (string)xValue;
                point.XValue = Count + 1;
            }
            else
            {
                point.XValue = Convert.ToDouble(xValue);
            }
            point.YValues = Array.ConvertAll(yValue, v => Convert.ToDouble(v));
            Add(point);
            return Count - 1;
        }
    }

    public class LegendItem
    {
        public string Name { get; set; } = "";
        public Color Color { get; set; }
    }

    public class Legend
    {
        public Legend(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Collection<LegendItem> CustomItems { get; } = new Collection<LegendItem>();
        public bool Enabled { get; set; } = true;
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Black;
        public Font Font { get; set; }
        public Docking Docking { get; set; } = Docking.Right;
        public StringAlignment Alignment { get; set; } = StringAlignment.Near;
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
        public double Interval { get; set; } = double.NaN;
    }

    public class Axis
    {
        public Grid MajorGrid { get; } = new Grid();
        public Grid MinorGrid { get; } = new Grid { Enabled = false };
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public double Interval { get; set; }
        /// <summary>
        /// Neither setting is read when the chart is drawn here. In the control, they decide how
        /// crowded axis labels are fitted, for example by turning them in steps.
        /// </summary>
        public bool IsLabelAutoFit { get; set; } = true;
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
    }

    public class ChartArea
    {
        public ChartArea(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Color BackColor { get; set; } = Color.Empty;
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public ChartArea3DStyle Area3DStyle { get; } = new ChartArea3DStyle();
    }

    /// <summary>A clickable region of the drawn chart; coordinates are percentages of the chart's size.</summary>
    public class MapArea
    {
        public string ToolTip { get; set; } = "";
        public MapAreaShape Shape { get; set; }
        public float[] Coordinates { get; set; }
    }
}
