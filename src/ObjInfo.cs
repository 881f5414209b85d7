using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace Visuaalviga
{
    /// <summary>
    /// The object that a click found (or a point with no object), as the dialogs show it and
    /// SaveError stores it.
    /// </summary>
    public class ObjInfo
    {
        public bool Missing;
        public bool FastSave;
        public long? ID;
        public long OID;
        public string ClassName;
        // A point with no feature keeps code 0; a feature with a null code has none.
        public int? Code = 0;
        public UID GlobalID;
        public int? ObjType;
        public int? SubType;
        public IPoint Location;
    }
}
