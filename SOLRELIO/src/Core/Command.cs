using System;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// A device command: the parameters it sends and the parameters its reply holds. Both start
    /// empty, so a command without request parameters sends no data.
    /// </summary>
    public abstract class Command : IDisposable
    {
        protected ILogger _Log;
        protected RequestParameterCollection _Requests = new RequestParameterCollection();
        protected ResponseParameterCollection _Responses = new ResponseParameterCollection();

        protected Command(ILogger logger)
        {
            _Log = logger;
        }

        public abstract bool Initialize();

        public virtual void Dispose()
        {
        }
    }
}
