// Stand-in for ArcMap/ArcObjects, which can't be had here: the identifier object that
// VVTool fills for layer filters, the editor lookup and the GlobalID it keeps.
namespace ESRI.ArcGIS.esriSystem
{
    public interface IUID
    {
        object Value { get; set; }
    }

    public interface UID : IUID
    {
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }
}
