using System;
using System.Collections.Generic;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Detail of a failed operation: the status and a readable text.
    /// </summary>
    [Serializable]
    public class DiagnosticInfo
    {
        public StatusCode StatusCode { get; set; }
        public string Message { get; set; }
    }

    [Serializable]
    public class DiagnosticInfoCollection : List<DiagnosticInfo>
    {
    }
}
