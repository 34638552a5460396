/*
 * Declares a COM-visible dual interface that joins the device and FDT ActiveX control interfaces
 * with IDisposable and adds one event-notification method.
 */
using System.Runtime.InteropServices;
using SOLRELIO.DTM;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTM5700FF
{
    [Guid("C7E7D3F4-63FE-4C3F-BB1E-23E8BF664C86")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IDTM5700FFActiveXControl : IDeviceDTMActiveXControl, IDtmActiveXControl, System.IDisposable
    {
        void NotifyDTMBOEvent(string eventName, string eventParameter);
    }
}
