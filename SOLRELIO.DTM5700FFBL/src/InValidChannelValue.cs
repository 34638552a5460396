using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class InValidChannelValue.
    /// This class implements when user navigate from invalid hot item value.
    /// </summary> 
    public class InValidChannelValue : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the InValidChannelValue class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>       
        public InValidChannelValue(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method is overridded method of method page and it is called when user navigate to next page.
        /// </summary>
        /// <param name="callback">Callback which contains next page id.</param> 
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }
            // Queues the fault settings page again so the user can correct the value.
            Wizard.AddMethodPage("ChannelBFaultPage");
            callback();
        }
    }
}
