using Jigfdt.Fdt100;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// What the DTM's parts share: the type loader over its package, and the communication
    /// channel that the frame handed the DTM.
    /// </summary>
    public interface IDPIContainer
    {
        ITypeLoader TypeLoader { get; }

        IFdtCommunication Communication { get; }
    }
}
