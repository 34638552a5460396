namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Page shown when the entered offset is out of range; Next returns to the offset page instead
    /// of moving forward.
    /// </summary>
    public class RealTimeOffsetValidation : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeOffsetValidation(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Overrides default enter operation
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }

        /// <summary>
        /// Overrides default onNext operation
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Wizard == null)
            { return;}

            // Navigates back without calling callback, so the user can re-enter the offset on the
            // page before this one.
            Wizard.NavigateBack();
        }
    }
}
