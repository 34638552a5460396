/*
 * Holds a wizard page for a fixed delay. Enter disables the action buttons and starts a
 * System.Timers.Timer. When the timer elapses, the handler stops, unhooks and disposes it, then
 * enables the widget and the Next button if the wizard and device are still present.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Core;
using SOLRELIO.UI;
using System.Timers;
using System.Resources;

namespace SOLRELIO.DTM5700FFBL
{
    public class MVGraphOperation : MethodPage
    {
        #region Private Members
        /// <summary>
        /// Non-null only between SetDelayfor35Secs and the first elapsed event.
        /// </summary>
        private System.Timers.Timer _Timer = null;
        #endregion Private Members
        #region Constructor
        /// <summary>
        /// Intializes a new instance of the MVGraphOperation class
        /// </summary>
        public MVGraphOperation(ILogger logger)
            : base(logger)
        {
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Runs the method.
        /// </summary>
        public override void Enter()
        {
            // With no controller the timer is never started, so the buttons are left unchanged.
            if (Controller == null )
            {
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            SetDelayfor35Secs();
        }


        #endregion Public Methods

        #region private 


        private void SetDelayfor35Secs()
        {
            _Timer = new System.Timers.Timer();
            // Interval in milliseconds: 35000 ms is 35 seconds.
            _Timer.Interval =35000;
            _Timer.Enabled = true;
            _Timer.Start();
            _Log.Info("MVGraphOperation :: SetDelayfor45Secs : Timer of 45 seconds is started");
            // The handler stops and detaches the timer on its first tick, so the delay fires once
            // even though AutoReset defaults to true.
            _Timer.Elapsed += OnTimerElapsed;
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping, unhooking and disposing, then clearing the field, means a later Enter
            // builds a fresh timer.
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Elapsed -= OnTimerElapsed;
                _Timer.Dispose();
                _Log.Info("MVGraphOperation :: SetDelayfor45Secs : OnTimerElapsed ,45 Seconds Timer got Disposed.");
                _Timer = null;
            }

            // The page may have been closed during the wait, in which case the buttons are left
            // alone.
            if (Wizard != null && Controller != null && Controller.Device != null)
            {
                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            }
        }

        #endregion private

    }
}
