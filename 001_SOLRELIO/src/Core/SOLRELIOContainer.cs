using Jigfdt.Fdt100;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// The parts a DTM shares: its type loader and, once the frame has handed it over, the
    /// communication channel to the device.
    /// </summary>
    public class SOLRELIOContainer : IDPIContainer
    {
        public SOLRELIOContainer(ITypeLoader typeLoader)
        {
            TypeLoader = typeLoader;
        }

        public ITypeLoader TypeLoader { get; private set; }

        public IFdtCommunication Communication { get; set; }
    }
}
