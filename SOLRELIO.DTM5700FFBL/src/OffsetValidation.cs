namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.Common;

    
    /// <summary>
    /// Error page for an offset outside ±24; Next returns to the offset page to correct it.
    /// </summary>
    public class OffsetValidation : MethodPage
    {
        public OffsetValidation(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Overrides the Enter function of Method Page Controller
        /// </summary>
        public override void Enter()
        {
            base.Enter();


            
        }

        /// <summary>
        /// Navigates back to the offset value page.
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (null == Wizard)
            {
                return;
            }
            // Here the wizard navigates back instead of adding a new page, so the value the user
            // entered stays in place.
            Wizard.NavigateBack();
        }
    }
}
