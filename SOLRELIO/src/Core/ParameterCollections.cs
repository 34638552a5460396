using System;
using System.Collections.Generic;

namespace SOLRELIO.Core
{
    /// <summary>The parameters a command sends, in frame order.</summary>
    [Serializable]
    public class RequestParameterCollection : List<IParameter>
    {
    }

    /// <summary>The parameters a command's reply holds.</summary>
    [Serializable]
    public class ResponseParameterCollection : List<IParameter>
    {
    }

    /// <summary>Maps each parameter to the name of the command that holds it.</summary>
    [Serializable]
    public class ParameterCollection : Dictionary<IParameter, string>
    {
    }

    /// <summary>Maps each command name to its parameters.</summary>
    [Serializable]
    public class CommandDictionary : Dictionary<string, List<IParameter>>
    {
    }
}
