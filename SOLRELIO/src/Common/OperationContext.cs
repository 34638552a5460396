using SOLRELIO.Core;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Who asks for a device operation, how urgently, and against which data set.
    /// </summary>
    public class OperationContext
    {
        public Priorities Priority { get; set; }
        public string SessionID { get; set; }
        public OperationMode OperationMode { get; set; }
    }
}
