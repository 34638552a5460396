using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A page of a method wizard. The method's flow page answers GetFlow with the first page's
    /// name; each page is entered on its first display (Enter) and on a revisit (ReEnter), does its
    /// work on Next (OnNext, queuing the pages that follow) and on Back (OnBack). A page without a
    /// class of its own only shows the texts of its definition.
    /// </summary>
    public class MethodPage : IMethodPage
    {
        protected ILogger _Log;

        public MethodPage(ILogger logger)
        {
            _Log = logger;
        }

        public string Name { get; set; }
        public ControlDefinition PageDefinition { get; set; }
        public IWidgetController Controller { get; set; }
        public IMethodWizard Wizard { get; set; }

        /// <summary>A flow page that chooses no other page starts the method with itself.</summary>
        public virtual void GetFlow(GenericCallback callback)
        {
            callback(Name);
        }

        public virtual void Enter()
        {
        }

        public virtual void ReEnter()
        {
        }

        /// <summary>Nothing to do: the queued pages follow.</summary>
        public virtual void OnNext(LoadNextCallback callback)
        {
            callback();
        }

        public virtual void OnBack()
        {
        }
    }
}
