// Stand-in for ArcMap/ArcObjects, which can't be had here: the base class of a map tool and
// the commands category that registration writes to and the host reads from.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseTool
    {
        protected string m_category;
        protected string m_caption;
        protected string m_message;
        protected string m_toolTip;
        protected string m_name;
        protected Bitmap m_bitmap;
        protected Cursor m_cursor;
        protected bool m_enabled = true;

        public bool Enabled { get { return m_enabled; } }
        public string Caption { get { return m_caption; } }
        public Cursor Cursor { get { return m_cursor; } }

        public virtual void OnCreate(object hook) { }
        public virtual void OnClick() { }
        public virtual void OnMouseDown(int Button, int Shift, int X, int Y) { }
        public virtual bool OnContextMenu(int X, int Y) { return false; }
        public virtual bool Deactivate() { return true; }
    }
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
    public static class MxCommands
    {
        public static readonly List<string> Keys = new List<string>();

        public static void Register(string regKey)
        {
            if (!Keys.Contains(regKey))
                Keys.Add(regKey);
        }

        public static void Unregister(string regKey)
        {
            Keys.Remove(regKey);
        }
    }
}
