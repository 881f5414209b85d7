// Stand-in for ArcMap/ArcObjects, which can't be had here: the application and document
// that the host hands to the tool.
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    public interface IDocument
    {
    }

    public interface IApplication
    {
        IDocument Document { get; }
        object FindExtensionByCLSID(UID ExtensionCLSID);
    }
}
