// Stand-in for the ChartDirector chart library (assembly netchartdir_cp): WinChartViewer, the
// WinForms control that shows a chart and lets the user pan and zoom its viewport. Only the
// members MVChartControl calls are declared; the viewport is kept as fractions of each axis's
// full range, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ChartDirector
{
    /// <summary>What a mouse drag on the viewer does.</summary>
    public enum WinChartMouseUsage
    {
        Default,
        ScrollOnDrag,
        ZoomIn,
        ZoomOut
    }

    /// <summary>The directions the viewer zooms or scrolls in.</summary>
    public enum WinChartDirection
    {
        Horizontal,
        Vertical,
        HorizontalVertical
    }

    /// <summary>The viewport moved; NeedUpdateChart when the chart should be drawn again.</summary>
    public class WinViewPortEventArgs : EventArgs
    {
        public WinViewPortEventArgs(bool needUpdateChart, bool needUpdateImageMap)
        {
            NeedUpdateChart = needUpdateChart;
            NeedUpdateImageMap = needUpdateImageMap;
        }

        public bool NeedUpdateChart { get; private set; }
        public bool NeedUpdateImageMap { get; private set; }
    }

    public delegate void WinViewPortEventHandler(object sender, WinViewPortEventArgs e);

    /// <summary>A control showing a chart through a viewport on the full ranges of its axes.</summary>
    public class WinChartViewer : Control
    {
        private readonly Dictionary<string, double[]> _FullRanges = new Dictionary<string, double[]>();

        public WinChartViewer()
        {
            ViewPortWidth = 1;
            ViewPortHeight = 1;
        }

        public event WinViewPortEventHandler ViewPortChanged;

        /// <summary>The chart shown.</summary>
        public BaseChart Chart { get; set; }

        public double ViewPortLeft { get; set; }
        public double ViewPortTop { get; set; }
        public double ViewPortWidth { get; set; }
        public double ViewPortHeight { get; set; }
        public double ZoomInWidthLimit { get; set; }
        public WinChartMouseUsage MouseUsage { get; set; }
        public Cursor ScrollCursor { get; set; }
        public WinChartDirection ZoomDirection { get; set; }
        public WinChartDirection ScrollDirection { get; set; }

        /// <summary>The full range of the axis ("x" or "y") that the viewport is a part of.</summary>
        public void setFullRange(string id, double minValue, double maxValue)
        {
            _FullRanges[id] = new[] { minValue, maxValue };
        }

        /// <summary>The axis value at a viewport fraction; y counts from the top.</summary>
        public double getValueAtViewPort(string id, double ratio)
        {
            double[] range = Range(id);
            return id == "y" ? range[1] - ratio * (range[1] - range[0]) : range[0] + ratio * (range[1] - range[0]);
        }

        /// <summary>The viewport fraction at an axis value; y counts from the top.</summary>
        public double getViewPortAtValue(string id, double value)
        {
            double[] range = Range(id);
            double span = range[1] - range[0];
            if (span == 0)
            {
                return 0;
            }
            return id == "y" ? (range[1] - value) / span : (value - range[0]) / span;
        }

        /// <summary>Gives the axis the scale of the viewport's part of the full range.</summary>
        public void syncLinearAxisWithViewPort(string id, Axis axis)
        {
            if (id == "y")
            {
                axis.SetScale(getValueAtViewPort(id, ViewPortTop + ViewPortHeight), getValueAtViewPort(id, ViewPortTop));
            }
            else
            {
                axis.SetScale(getValueAtViewPort(id, ViewPortLeft), getValueAtViewPort(id, ViewPortLeft + ViewPortWidth));
            }
        }

        /// <summary>Tells the handlers that the viewport changed.</summary>
        public void updateViewPort(bool needUpdateChart, bool needUpdateImageMap)
        {
            WinViewPortEventHandler handler = ViewPortChanged;
            if (handler != null)
            {
                handler(this, new WinViewPortEventArgs(needUpdateChart, needUpdateImageMap));
            }
        }

        private double[] Range(string id)
        {
            double[] range;
            return _FullRanges.TryGetValue(id ?? string.Empty, out range) ? range : new double[] { 0, 1 };
        }
    }
}
