/*
 * Draws a two-line ChartDirector chart of left and right pickoff stiffness against run count for
 * up to 20 stored runs. It sits in a WPF data control with hand, zoom and home toolbar buttons.
 * Initialize loads the icons and a waiting message, then InitChartViewer subscribes once to the
 * stiffness limit, which SetYAxisLimit turns into the starting vertical view, and BuildDataPoints
 * subscribes to the run index and to each slot's run count and stiffness items.
 * RunNumberdataItem_PropertyChanged fills runCounter and the two series from the first run-data
 * response and raises a viewport update; each viewport change clamps the view, then drawChart
 * slices the visible points, rebuilds the chart and hides the waiting message. Dispose removes
 * both device subscriptions and unhooks the viewer and the buttons.
 */
using ChartDirector;
using SOLRELIO.Client;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using ItemValue = SOLRELIO.Data.ItemValue;
using UserControl = System.Windows.Controls.UserControl;
using RadioButton = System.Windows.Forms.RadioButton;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for MVChartControl.xaml
    /// </summary>
    public partial class MVChartControl : DataControl
    {
        /// <summary>
        /// Run counts of the points in chart order, oldest first when the device's 20 slots have
        /// wrapped. RunNumberdataItem_PropertyChanged fills it, and it is null until then, which
        /// makes drawChart return early.
        /// </summary>
        private double[] runCounter;
        /// <summary>
        /// Left pickoff stiffness for each point, index-aligned with runCounter and drawn in red.
        /// </summary>
        private double[] dataSeriesA;
        /// <summary>
        /// Right pickoff stiffness for each point, index-aligned with runCounter and drawn in blue.
        /// </summary>
        private double[] dataSeriesB;
        /// <summary>
        /// Visible part of runCounter, cut by drawChart from the current viewport; the two fields
        /// after it are the matching slices of the stiffness series.
        /// </summary>
        public double[] viewPortRunCounter;
        private double[] viewPortDataSeriesA;
        private double[] viewPortDataSeriesB;
        /// <summary>
        /// Number of points the arrays hold: 20 until data arrives, then LastRunNumber when that is
        /// 20 or less. It sets the x full range 0..sampleSize - 1.
        /// </summary>
        private int sampleSize = 20;
        /// <summary>
        /// Count of points written into the arrays. chartViewer_ViewPortChanged uses it to keep the
        /// viewport's right edge inside the filled data, and drawChart sets the x scale only when
        /// it is above zero.
        /// </summary>
        private int runCounterIndex = 0;
        /// <summary>
        /// Run count read from the latest written slot; a value above 20 means the device's 20-slot
        /// buffer has wrapped.
        /// </summary>
        private int LastRunNumber;
        /// <summary>
        /// Ends of the x-axis linear scale set in drawChart: the first visible run count and
        /// LastRunNumber.
        /// </summary>
        private double startCounter;
        private double endCounter;
        private string _ItemName = string.Empty;
        /// <summary>
        /// Subscription for FRF_LAST_RUN_INDEX and the per-slot items, built in BuildDataPoints.
        /// </summary>
        private DeviceDataIntervalSubscription _ChartDataRateSubscription;
        /// <summary>
        /// Subscription for FRF_STIFFNESS_LIMIT, built in SetChartLimit.
        /// </summary>
        private DeviceDataIntervalSubscription _ChartYAxisLimitSubscription;
        private XYChart xyChart;
        /// <summary>
        /// X-axis labels, one per point position; sized in RunNumberdataItem_PropertyChanged and
        /// written in drawChart.
        /// </summary>
        string[] _LabelList;
        /// <summary>
        /// Y-axis minimum and maximum of the last drawn chart, recorded on viewport changes and on
        /// mouse up.
        /// </summary>
        private double bottomFillAreaLimit;
        private double topFillAreaLimit;
        private SOLRELIO.Controls.GraphControlDefinition chartDefinition;
        /// <summary>
        /// Array positions that bound the visible slice, and its length, recomputed on each draw.
        /// </summary>
        private int startIndex;
        private int endIndex;
        private int noOfPoints;
        private StaticTextBlock _TextControl;
        /// <summary>
        /// Set once the limit subscription exists, so InitChartViewer does not subscribe again.
        /// </summary>
        private bool _LimitInitialized;
        /// <summary>
        /// Parsed stiffness limit; it becomes zero when parsing fails.
        /// </summary>
        private double _LimitValue;
        /// <summary>
        /// Raises the run-data responses; uiDispatcher does the same for the limit subscription.
        /// </summary>
        private UIDispatcher dispather;
        private UIDispatcher uiDispatcher;
        
        #region Constructors

        public MVChartControl()
        {          
            InitializeComponent();    
            // Registers the ChartDirector license before any chart is built.
            Chart.setLicenseCode("CHARTDIRECTOR-LICENSE-CODE");
        }

        #endregion Constructor

        #region Methods

        public override void Initialize()
        {
            base.Initialize();
            // Without a data item or a graph definition there is nothing to bind, so the chart is
            // not set up.
            if (DataItem == null)
                return;

            chartDefinition = Definition as SOLRELIO.Controls.GraphControlDefinition;
            if (chartDefinition == null) 
                return;

            SetDataItem(Definition.DataItem);
            SetUnitDataItem(DataItem.Definition.Unit);
            LoadToolbarIcons();
            Title.Text = Controller.ResourceProvider.GetString("res_LeftandRightPickoffstiffness");
            Title.Font = new System.Drawing.Font("Arial Bold", 10.0F, System.Drawing.FontStyle.Bold);
            // The waiting message lives in a separate LabelMessage control. Without that control
            // the method returns before InitChartViewer, so neither a chart nor a data
            // subscription is created.
            _TextControl = Controller.GetControl("LabelMessage") as StaticTextBlock;
            if (_TextControl == null)
                return;
            // The message stays up until drawChart hides it and shows the chart host.
            _TextControl.txtStaticText.Text = Controller.ResourceProvider.GetString("readingDeviceInformation_label");
       
            ///////////////////////////////////////////
            //      Init Chart Viewer 
            ///////////////////////////////////////////
            InitChartViewer(chartViewer);
           
        }

        private void LoadToolbarIcons()
        {
            // One tooltip instance serves all four toolbar buttons; ShowAlways lets the tips
            // appear even when the form is not active.
            ToolTip tt = new ToolTip();
            tt.ShowAlways = true;

            // Button images are read from the device package by file name.
            handBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Hand.png"));
            zoomInBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomIn.png"));
            zoomOutBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("ZoomOut.png"));
            homeBtn.BackgroundImage = System.Drawing.Image.FromStream(GetImageStream("Home.jpg"));

            tt.SetToolTip(handBtn, Device.ResourceProvider.GetString("res_HandPan"));
            tt.SetToolTip(zoomInBtn,Device.ResourceProvider.GetString("res_ZoomIn"));
            tt.SetToolTip(zoomOutBtn, Device.ResourceProvider.GetString("res_ZoomOut"));
            tt.SetToolTip(homeBtn, Device.ResourceProvider.GetString("res_Home"));

        }

        /// <summary>
        /// Getting Image file from Package
        /// </summary>
        /// <param name="ImageResource">Path of Image</param>
        /// <returns>Image stream</returns>
        private System.IO.Stream GetImageStream(string ImageResource)
        {
            return Device.Package.GetFileStream(ImageResource);
        }

        /// <summary>
        /// Sets the x full range and the starting viewport, selects pan mode and then starts the
        /// run-data subscription. The limit subscription is started first, so the y view can be set
        /// when it answers.
        /// </summary>
        private void InitChartViewer(WinChartViewer viewer)
        {
            chartDefinition = Definition as SOLRELIO.Controls.GraphControlDefinition;
            if (chartDefinition == null)
                return;

            if (!_LimitInitialized)
                SetChartLimit();

            // The full range spans point positions, not run counts; Max keeps it at least 0..1, so
            // the range is never empty.
            viewer.setFullRange("x", 0, System.Math.Max(1, sampleSize - 1));
            double dataCollectionTime = chartDefinition.MinutesToShow * 60;
            // Example: with the starting sampleSize of 20 and MinutesToShow = 1, the width is 60 /
            // 19, about 3.16 of the full range.
            viewer.ViewPortWidth = dataCollectionTime / (sampleSize - 1);
            viewer.ViewPortLeft = 0;
            viewer.ZoomInWidthLimit = 2;

            // Selects drag-to-scroll as the starting mouse mode.
            handBtn.Checked = true;

            // Raises ViewPortChanged; runCounter is still null at this point, so drawChart returns
            // without building a chart.
            chartViewer.updateViewPort(true, false);
          
            BuildDataPoints(chartDefinition);
        }
        /// <summary>
        /// Rebuilds the whole chart for the current viewport on every call. It slices the three
        /// arrays, adds the two stiffness line layers, sets the x scale and labels, syncs the y
        /// axis to the viewport and assigns the chart to the viewer.
        /// </summary>
        private void drawChart(WinChartViewer viewer)
        {

            //Get the start/end index of the data that is visible in the view port.
            if (runCounter == null)
                return;
    
            // The x full range is 0..sampleSize - 1 (see InitChartViewer). The visible part is
            // mapped back to array positions, rounding outward so partly visible points are
            // included.
            startIndex = (int)System.Math.Floor(viewer.getValueAtViewPort("x", viewer.ViewPortLeft));
            // Example: a full range of 0..19 with the viewport showing values 4.3 to 9.6 gives
            // startIndex 4, endIndex 10 and noOfPoints 7.
            endIndex = (int)System.Math.Ceiling(viewer.getValueAtViewPort("x", viewer.ViewPortLeft + viewer.ViewPortWidth));
            noOfPoints = endIndex - startIndex + 1;
            
            viewPortRunCounter = (double[])Chart.arraySlice(runCounter, startIndex, noOfPoints);
            viewPortDataSeriesA = (double[])Chart.arraySlice(dataSeriesA, startIndex, noOfPoints);
            viewPortDataSeriesB = (double[])Chart.arraySlice(dataSeriesB, startIndex, noOfPoints);

            chartDefinition = Definition as SOLRELIO.Controls.GraphControlDefinition;
            if (chartDefinition == null)
                return;

            // A new chart object replaces the old one on every redraw; the field also lets other
            // handlers read the drawn y-axis range.
            xyChart = new XYChart(625, 310, 0xf5f5f5, 0x000000, 1);
            xyChart.setPlotArea(70, 35, xyChart.getWidth() - 80, xyChart.getHeight() - 90, 0xFFFFFF, -1, -1, 0xCCCCCC, Chart.Transparent);
            xyChart.setClipping(3);
            LegendBox lb = xyChart.addLegend(55, 5, false, "Arial Bold", 8);
            lb.setBackground(Chart.Transparent);
            lb.setRoundedCorners();
            
            LineLayer layer1 = xyChart.addLineLayer2();
            layer1.setLineWidth(2);
            layer1.setXData(viewPortRunCounter);
            // The bracketed tag in the legend text is ChartDirector markup that gives the legend
            // entry a background colour.
            layer1.addDataSet(viewPortDataSeriesA, 0xff0000, "Left Pickoff Stiffness Percent <*bgColor=FFCCCC*>");
           
            xyChart.yAxis().setTitle(Controller.ResourceProvider.GetString("res_Uncertainty"),"Arial Bold", 10);
            xyChart.xAxis().setTitle(Controller.ResourceProvider.GetString("res_MVRunCounter"), "Arial Bold", 10);
            xyChart.xAxis().setTickDensity(45, -1);

            LineLayer layer2 = xyChart.addLineLayer2();
            layer2.setLineWidth(2);
            layer2.setXData(viewPortRunCounter);
            layer2.addDataSet(viewPortDataSeriesB, 0x0000ff, "Right Pickoff Stiffness Percent <*bgColor=FFCCCC*>");

            // On an empty slice startCounter keeps its previous value.
            if(viewPortRunCounter.Length > 0)
                startCounter = viewPortRunCounter[0];

            // Both branches set endCounter to LastRunNumber, so the scale always ends at the
            // latest run count.
            if(LastRunNumber > 20)
                endCounter = LastRunNumber;
            else
                endCounter = (LastRunNumber);

            // Labels are taken from the visible slice by position. Positions past the end of the
            // slice are labelled "0".
            for (int i = 0; i < _LabelList.Length; i++)
            {
                // Example: LastRunNumber 7, zoomed so the slice holds 5 points, gives those 5 run
                // counts followed by "0", "0".
                if (LastRunNumber <= i || i >= viewPortRunCounter.Length)
                {
                    _LabelList[i] = "0";
                }
                else
                {
                    _LabelList[i] = viewPortRunCounter[i].ToString();
                }
            }

            // Before any point is stored, the x axis keeps ChartDirector's automatic scale.
            if (runCounterIndex > 0)
            {
                xyChart.xAxis().setLinearScale(startCounter, endCounter, _LabelList);
                xyChart.xAxis().setLabelStyle("Arial", 8, 0, 20);
            }
            // The y axis follows the viewport set by SetYAxisLimit and by any later zoom or pan.
            viewer.syncLinearAxisWithViewPort("y", xyChart.yAxis());
            // Rounding is off, so the axis ends match the viewport values instead of being widened
            // to tick marks.
            xyChart.yAxis().setRounding(false, false);
            viewer.Chart = xyChart;

            //Hide the loading message and show the chart once drawing is complete.
            if (!this.Dispatcher.CheckAccess())
            {
                // When called off the WPF UI thread, the visibility change is marshalled through
                // Invoke, which waits for it to finish.
                this.Dispatcher.Invoke(
                    new Action(
                               () =>
                               {
                                   _TextControl.Visibility = Visibility.Hidden;
                                   WindowsFormHost1.Visibility = Visibility.Visible;
                               }));
            }
            else
            {
                _TextControl.Visibility = Visibility.Hidden;
                WindowsFormHost1.Visibility = Visibility.Visible;
            }
        }

     
        /// <summary>
        /// Turns the stiffness limit into a percent band of ±limit*100 and makes that band the
        /// starting visible y range, with 100 extra units above and below in the full range.
        /// Example: limit 0.05 gives the band -5..5 and the full range -105..105; ViewPortTop = 1 -
        /// 110/210 ≈ 0.476 and ViewPortHeight = 1 - 100/210 - 0.476 ≈ 0.048, which is 10/210 of the
        /// range.
        /// </summary>
        private void SetYAxisLimit(double limitValue)
        {
            double min, max = 0;
            // A zero limit, including one from a failed parse, falls back to a band of -4..4.
            if (limitValue * 100 == 0)
            {
                min = -4;
                max = 4;
            }
            else
            {
                max = limitValue * 100;
                min = -max;
            }
            chartViewer.setFullRange("y",(min- 100), (max+ 100));
            // Viewport positions are measured from the top edge while values grow upward, hence
            // the 1 - conversion.
            chartViewer.ViewPortTop = 1 - chartViewer.getViewPortAtValue("y", max); 
            chartViewer.ViewPortHeight = 1 - chartViewer.getViewPortAtValue("y", min) - chartViewer.ViewPortTop;
        }
        /// <summary>
        /// Subscribes once to FRF_STIFFNESS_LIMIT. The handler is attached before Subscribe is
        /// called, and the flag stops InitChartViewer from subscribing again.
        /// </summary>
        protected void SetChartLimit()
        {
            if (Controller == null || Controller.Device == null)
                return;       

            // The name and the third argument each get a fresh GUID, so every control instance has
            // its own subscription; Dispose finds it again by this name.
            _ChartYAxisLimitSubscription = new DeviceDataIntervalSubscription("MVChartStiffnessSubscription" + Guid.NewGuid().ToString(),
                                                                                             Controller.Device,
                                                                                             Guid.NewGuid().ToString());
            if (_ChartYAxisLimitSubscription != null)
            {
                _ChartYAxisLimitSubscription.AddItem(new Item("FRF_STIFFNESS_LIMIT"));
                _ChartYAxisLimitSubscription.Priority = Priorities.Normal;
                Controller.Device.AddSubscription(_ChartYAxisLimitSubscription);

                uiDispatcher = new UIDispatcher(_ChartYAxisLimitSubscription);
                if (uiDispatcher != null)
                {
                    uiDispatcher.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(uiDispatcher_DeviceSubscriptionEvent);
                }

                _ChartYAxisLimitSubscription.UpdatedOnce = true;
                _ChartYAxisLimitSubscription.Subscribe();
                _LimitInitialized = true;
            }

        }

        /// <summary>
        /// Applies the limit from the response, then detaches itself, so only one response is used.
        /// A response without the item still detaches the handler, while a null response or result
        /// collection returns before detaching.
        /// </summary>
        void uiDispatcher_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
                return;

            if (eventArgs.Response.ResultCollection.Contains("FRF_STIFFNESS_LIMIT"))
            {
                if (eventArgs.Response.ResultCollection["FRF_STIFFNESS_LIMIT"].Value != null)
                {

                    // On a parse failure _LimitValue becomes 0 and SetYAxisLimit uses its -4..4
                    // fallback.
                    double.TryParse(eventArgs.Response.ResultCollection["FRF_STIFFNESS_LIMIT"].Value.ToString(), out _LimitValue);
                    SetYAxisLimit(_LimitValue);
                }
            }

            uiDispatcher.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(uiDispatcher_DeviceSubscriptionEvent);
        }

        /// <summary>
        /// Removes both device subscriptions by looking them up by name, unhooks the viewer and
        /// toolbar handlers, disposes the viewer and the host, then lets the base class finish.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Controller != null && Controller.Device != null)
                {
                    if (_ChartDataRateSubscription != null)
                    {
                        IDeviceDataSubscription subscription = Controller.Device.GetSubscription(_ChartDataRateSubscription.Name);
                        if (subscription != null && Controller.Device != null)
                            Controller.Device.RemoveSubscription(subscription);
                    }

                    if (_ChartYAxisLimitSubscription != null)
                    {
                        IDeviceDataSubscription subscription = Controller.Device.GetSubscription(_ChartYAxisLimitSubscription.Name);
                        if (subscription != null && Controller.Device != null)
                            Controller.Device.RemoveSubscription(subscription);
                    }
                }

                if (chartViewer != null)
                {
                    chartViewer.MouseUp -= new System.Windows.Forms.MouseEventHandler(chartViewer_MouseUp);
                    chartViewer.ViewPortChanged -= new WinViewPortEventHandler(chartViewer_ViewPortChanged);
                    // The chart is detached before the viewer is disposed.
                    chartViewer.Chart = null;
                    chartViewer.Dispose();
                }


                if (xyChart != null)
                {

                    xyChart = null;
                }

                if (handBtn != null)
                {
                    handBtn.CheckedChanged -= new System.EventHandler(handBtn_CheckedChanged);
                }

                if (zoomInBtn != null)
                {
                    zoomInBtn.CheckedChanged -= new System.EventHandler(zoomInBtn_CheckedChanged);
                }

                if (zoomOutBtn != null)
                {
                    zoomOutBtn.CheckedChanged -= new System.EventHandler(zoomOutBtn_CheckedChanged);
                }

                if (homeBtn != null)
                {
                    homeBtn.CheckedChanged -= new System.EventHandler(homeBtn_CheckedChanged);
                }

                if (chartDefinition != null)
                {
                    chartDefinition = null;
                }

                if (WindowsFormHost1 != null)
                {
                    WindowsFormHost1.Dispose();
                    WindowsFormHost1 = null;
                }
            }

            base.Dispose(disposable);
        }
       
       
        /// <summary>
        /// Only a child named RunNumberData creates the run-data subscription. Every child must be
        /// a ChartItemDefinition, because the cast throws otherwise.
        /// </summary>
        private void BuildDataPoints(SOLRELIO.Controls.GraphControlDefinition graphControlDefinition)
        {
            if (Controller == null || Controller.Device == null)
                return;

            int counter = 0;

            foreach (IConfigurationElement chartDef in graphControlDefinition.Children)
            {
                ChartItemDefinition runDef = (ChartItemDefinition)chartDef;

                if (runDef.Name.Equals("RunNumberData"))
                {

                    _ChartDataRateSubscription = new DeviceDataIntervalSubscription("MVRunNumberSubscription" + Guid.NewGuid().ToString(),
                                                                                               Controller.Device,
                                                                                               Guid.NewGuid().ToString());

                    dispather = new UIDispatcher(_ChartDataRateSubscription);
                    counter = 1;
                    if (runDef.Children.Count > 0)
                    {
                        // The first child's data item only gates the loop. While it exists, slots
                        // 1 to 20 are requested, each with its run count and left and right
                        // stiffness, together with FRF_LAST_RUN_INDEX.
                        SOLRELIO.Controls.DataPointDefinition DataPointDef = runDef.Children[0] as SOLRELIO.Controls.DataPointDefinition;
                        SOLRELIO.Controls.DataItem DataItemSerieA = Controller.GetOrCreateBindableDataItem(DataPointDef.Name);
                        while (DataItemSerieA != null && counter <= 20)
                        {
                            _ChartDataRateSubscription.AddItem(new Item("FRF_LAST_RUN_INDEX"));
                            _ChartDataRateSubscription.AddItem(new Item("FRF_DS_INDEX_" + counter + "_FRF_RUN_COUNT"));
                            _ChartDataRateSubscription.AddItem(new Item("FRF_DS_INDEX_" + counter + "_FRF_DS_LPO_STIFF"));
                            _ChartDataRateSubscription.AddItem(new Item("FRF_DS_INDEX_" + counter + "_FRF_DS_RPO_STIFF"));
                            counter++;
                        }

                        // The handler is attached before the subscription is added to the device
                        // and subscribed.
                        dispather.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(RunNumberdataItem_PropertyChanged);

                        _ChartDataRateSubscription.UpdatedOnce = true;
                        Controller.Device.AddSubscription(_ChartDataRateSubscription);
                        _ChartDataRateSubscription.Subscribe();
                    }

                }
            }
        }
        /// <summary>
        /// Keeps the viewport's right edge at or below runCounterIndex / (sampleSize - 1) of the
        /// full range, moving the viewport left when needed. Example: before any data
        /// runCounterIndex is 0, so ViewPortLeft is forced to 0; with 20 points the limit is 20/19,
        /// which is above 1, so no clamp happens.
        /// </summary>
        private void chartViewer_ViewPortChanged(object sender, WinViewPortEventArgs e)
        {
            if (chartViewer.ViewPortLeft + chartViewer.ViewPortWidth > (double)runCounterIndex / System.Math.Max(1, sampleSize - 1))
                chartViewer.ViewPortLeft = System.Math.Max(0, (double)runCounterIndex
                    /System.Math.Max(1, sampleSize - 1) - chartViewer.ViewPortWidth);


            if (xyChart != null)
            {
                // Records the range of the chart drawn before this change; the redraw below
                // replaces xyChart.
                bottomFillAreaLimit = xyChart.yAxis().getMinValue();
                topFillAreaLimit = xyChart.yAxis().getMaxValue();
            }

            if (e.NeedUpdateChart)
                drawChart(chartViewer);
            chartDefinition = Definition as SOLRELIO.Controls.GraphControlDefinition;
        }

        private void handBtn_CheckedChanged(object sender, System.EventArgs e)
        {

            // Dragging pans the chart in both directions, and zooming uses the same two
            // directions.
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.ScrollOnDrag;
                chartViewer.ScrollCursor = Cursors.Hand;
                chartViewer.ZoomDirection = WinChartDirection.HorizontalVertical;
                chartViewer.ScrollDirection = WinChartDirection.HorizontalVertical;
            }
        }
        private void zoomInBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.ZoomIn;
                chartViewer.Refresh();
            }
        }
        private void zoomOutBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.ZoomOut;
                chartViewer.Refresh();
            }
        }
        /// <summary>
        /// Resets the viewport to its starting width and moves it to the right end of the full
        /// range, over the highest point positions.
        /// </summary>
        private void homeBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                chartViewer.MouseUsage = WinChartMouseUsage.Default;
                SOLRELIO.Controls.GraphControlDefinition graphDefinition = Definition as SOLRELIO.Controls.GraphControlDefinition;
                double dataCollectionTime = graphDefinition.MinutesToShow * 60;
                chartViewer.ViewPortWidth = dataCollectionTime / System.Math.Max(1, sampleSize - 1);
                // Example: a width of 0.25 gives ViewPortLeft 0.75, which shows the last quarter
                // of the points.
                chartViewer.ViewPortLeft = 1 - chartViewer.ViewPortWidth;
                // The redraw that updateViewPort raises slices the data for the new viewport.
                if (xyChart == null)
                {
                    // Before the first chart exists, the viewport values are still set, but no
                    // redraw is requested.
                    _Log.Error("MVChartControl :: homeBtn_CheckedChanged : xyChart is Null");
                    return;
                }
                chartViewer.updateViewPort(true, false);
            }
        }

        /// <summary>
        /// Records the y-axis range after a mouse zoom or pan, once a chart and visible slices
        /// exist.
        /// </summary>
        private void chartViewer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (xyChart == null || viewPortDataSeriesA == null || viewPortRunCounter == null)
                return;

            if (xyChart != null)
            {
                bottomFillAreaLimit = xyChart.yAxis().getMinValue();
                topFillAreaLimit = xyChart.yAxis().getMaxValue();
            }

        }

        /// <summary>
        /// Turns the first run-data response into the point arrays and then detaches itself, so
        /// later responses are not used. The slots form a 20-entry ring, and the code reads slot
        /// FRF_LAST_RUN_INDEX + 1 as the latest one, whose run count becomes LastRunNumber.
        /// </summary>
        private void RunNumberdataItem_PropertyChanged(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
                return;
            // Stays 0 when the index is missing, so slot 1 is then read as the latest.
            int runIndex = 0;
            if (eventArgs.Response.ResultCollection.Contains("FRF_LAST_RUN_INDEX"))
            {
                if (eventArgs.Response.ResultCollection["FRF_LAST_RUN_INDEX"].Value != null)
                {
                    runIndex = Convert.ToInt32(eventArgs.Response.ResultCollection["FRF_LAST_RUN_INDEX"].Value);
                }
            }

            int lastRunIndex = runIndex + 1;

            if (eventArgs.Response.ResultCollection.Contains("FRF_DS_INDEX_" + lastRunIndex + "_FRF_RUN_COUNT"))
            {
                if (eventArgs.Response.ResultCollection["FRF_DS_INDEX_" + lastRunIndex + "_FRF_RUN_COUNT"].Value != null)
                {
                    LastRunNumber = Convert.ToInt32(eventArgs.Response.ResultCollection["FRF_DS_INDEX_" + lastRunIndex + "_FRF_RUN_COUNT"].Value);
                }
            }


            // With more than 20 runs the buffer has wrapped. This increment and the one after the
            // arrays put runIndex two past the index, on the slot after the latest, which is the
            // oldest. Example: index 4 makes slot 5 the latest, so reading starts at slot 6 and
            // runs 6..20, then 1..5.
            if (LastRunNumber > 20)
            {
                runIndex++;
            }
            else
            {
                // sampleSize keeps this value afterwards and is used in a divisor (sampleSize - 1,
                // at least 1) when viewport widths are computed.
                sampleSize = LastRunNumber;
            }
            runCounter = dataSeriesA = dataSeriesB = null;
            runCounter = new double[sampleSize];
            dataSeriesA = new double[sampleSize];
            dataSeriesB = new double[sampleSize];

            runCounterIndex = 0;

            runIndex++;

            // Wrapped case: sampleSize is still 20 here, so 20 labels are made and 20 slots are
            // read oldest to newest, with runIndex returning to 1 after 20.
            if (LastRunNumber > 20)
            {
                _LabelList = new string[20];

                for (int i = 0; i < sampleSize; i++)
                {

                    if (runIndex > 20)
                    {
                        runIndex = 1;
                    }
                    string itemName = string.Format("{0}", "FRF_DS_INDEX_" + runIndex + "_FRF_RUN_COUNT");
                    if (eventArgs.Response.ResultCollection.Contains(itemName))
                    {
                        runCounter[runCounterIndex] = Convert.ToDouble(eventArgs.Response.ResultCollection[itemName].Value);
                    }

                    itemName = string.Format("{0}", "FRF_DS_INDEX_" + runIndex + "_FRF_DS_LPO_STIFF");
                    if (eventArgs.Response.ResultCollection.Contains(itemName))
                    {
                        dataSeriesA[runCounterIndex] = Convert.ToDouble(eventArgs.Response.ResultCollection[itemName].Value);
                    }

                    itemName = string.Format("{0}", "FRF_DS_INDEX_" + runIndex + "_FRF_DS_RPO_STIFF");
                    if (eventArgs.Response.ResultCollection.Contains(itemName))
                    {
                        dataSeriesB[runCounterIndex] = Convert.ToDouble(eventArgs.Response.ResultCollection[itemName].Value);
                    }

                    runCounterIndex++;
                    runIndex++;
                }
            }
            else
            {
                // Unwrapped case: slots 1..LastRunNumber are read in order. Example: LastRunNumber
                // 7 gives seven points from slots 1 to 7 and a full x range of 0..6. With
                // LastRunNumber 0 the arrays are empty and the full range is 0..1.
                _LabelList = new string[LastRunNumber];
                for (int i = 1; i <= LastRunNumber; i++)
                {
                    string itemName = string.Format("{0}", "FRF_DS_INDEX_" + i + "_FRF_RUN_COUNT");
                    if (eventArgs.Response.ResultCollection.Contains(itemName))
                    {
                        runCounter[runCounterIndex] = Convert.ToDouble(eventArgs.Response.ResultCollection[itemName].Value);
                    }

                    itemName = string.Format("{0}", "FRF_DS_INDEX_" + i + "_FRF_DS_LPO_STIFF");
                    if (eventArgs.Response.ResultCollection.Contains(itemName))
                    {
                        dataSeriesA[runCounterIndex] = Convert.ToDouble(eventArgs.Response.ResultCollection[itemName].Value);
                    }

                    itemName = string.Format("{0}", "FRF_DS_INDEX_" + i + "_FRF_DS_RPO_STIFF");
                    if (eventArgs.Response.ResultCollection.Contains(itemName))
                    {
                        dataSeriesB[runCounterIndex] = Convert.ToDouble(eventArgs.Response.ResultCollection[itemName].Value);
                    }

                    runCounterIndex++;
                }
            }
            // updateViewPort raises ViewPortChanged, which clamps the view and calls drawChart
            // with the new arrays.
            chartViewer.setFullRange("x", 0, System.Math.Max(1, sampleSize - 1));
            chartViewer.updateViewPort(true, false);
            dispather.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(RunNumberdataItem_PropertyChanged);
        }
         
        #endregion

    }
}
