// Stand-in for the ChartDirector chart library (assembly netchartdir_cp): the chart classes
// MVChartControl calls (Chart, XYChart, LineLayer, Axis, LegendBox). Only the called members are
// declared; they keep what they are given and draw nothing.
using System;

namespace ChartDirector
{
    /// <summary>The library's constants and helpers.</summary>
    public static class Chart
    {
        /// <summary>The colour that is not drawn.</summary>
        public const int Transparent = unchecked((int)0xff000000);

        /// <summary>The licence code the charts are made under.</summary>
        public static string LicenseCode { get; private set; }

        public static void setLicenseCode(string code)
        {
            LicenseCode = code;
        }

        /// <summary>The len entries of the array from start on, cut to the array's bounds.</summary>
        public static Array arraySlice(Array a, int start, int len)
        {
            Type type = a == null ? typeof(double) : a.GetType().GetElementType();
            if (a == null)
            {
                return Array.CreateInstance(type, 0);
            }
            int from = Math.Max(0, Math.Min(start, a.Length));
            int count = Math.Max(0, Math.Min(len, a.Length - from));
            Array slice = Array.CreateInstance(type, count);
            Array.Copy(a, from, slice, 0, count);
            return slice;
        }
    }

    /// <summary>A chart of a size, which a viewer shows.</summary>
    public class BaseChart
    {
        private readonly int _Width;
        private readonly int _Height;

        public BaseChart(int width, int height)
        {
            _Width = width;
            _Height = height;
        }

        public int getWidth()
        {
            return _Width;
        }

        public int getHeight()
        {
            return _Height;
        }
    }

    /// <summary>A chart on x and y axes holding its layers.</summary>
    public class XYChart : BaseChart
    {
        private readonly Axis _XAxis = new Axis();
        private readonly Axis _YAxis = new Axis();
        private readonly System.Collections.Generic.List<LineLayer> _Layers = new System.Collections.Generic.List<LineLayer>();

        public XYChart(int width, int height, int bgColor, int edgeColor, int raisedEffect)
            : base(width, height)
        {
        }

        public void setPlotArea(int x, int y, int width, int height, int bgColor, int altBgColor, int edgeColor, int hGridColor, int vGridColor)
        {
        }

        public void setClipping(int margin)
        {
        }

        public LegendBox addLegend(int x, int y, bool vertical, string font, double fontSize)
        {
            return new LegendBox();
        }

        public LineLayer addLineLayer2()
        {
            var layer = new LineLayer();
            _Layers.Add(layer);
            return layer;
        }

        public Axis xAxis()
        {
            return _XAxis;
        }

        public Axis yAxis()
        {
            return _YAxis;
        }
    }

    /// <summary>The box naming the data sets.</summary>
    public class LegendBox
    {
        public void setBackground(int color)
        {
        }

        public void setRoundedCorners()
        {
        }
    }

    /// <summary>Lines through data sets over the layer's x values.</summary>
    public class LineLayer
    {
        public double[] XData { get; private set; }
        public System.Collections.Generic.List<double[]> DataSets { get; } = new System.Collections.Generic.List<double[]>();

        public void setLineWidth(int width)
        {
        }

        public void setXData(double[] data)
        {
            XData = data;
        }

        public void addDataSet(double[] data, int color, string name)
        {
            DataSets.Add(data);
        }
    }

    /// <summary>An axis: its scale, labels and title.</summary>
    public class Axis
    {
        private double _Min;
        private double _Max;

        public void setTitle(string text, string font, double fontSize)
        {
        }

        public void setTickDensity(int majorTickSpacing, int minorTickSpacing)
        {
        }

        public void setLinearScale(double lowerLimit, double upperLimit, string[] labels)
        {
            _Min = lowerLimit;
            _Max = upperLimit;
        }

        public void setLabelStyle(string font, double fontSize, int fontColor, double fontAngle)
        {
        }

        public void setRounding(bool roundMin, bool roundMax)
        {
        }

        /// <summary>Sets the scale from a viewer's viewport (WinChartViewer.syncLinearAxisWithViewPort).</summary>
        internal void SetScale(double min, double max)
        {
            _Min = min;
            _Max = max;
        }

        public double getMinValue()
        {
            return _Min;
        }

        public double getMaxValue()
        {
            return _Max;
        }
    }
}
