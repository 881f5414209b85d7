// Stand-in for ArcMap/ArcObjects, which can't be had here: the ArcMap application, its
// document with the focus map, and the document's new, open and close events.
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Editor;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.ArcMapUI
{
    public interface IMxApplication
    {
    }

    public interface IMxDocument : IDocument
    {
        IMap FocusMap { get; }
        IActiveView ActiveView { get; }
    }

    public interface IDocumentEvents_Event
    {
        event Action NewDocument;
        event Action OpenDocument;
        event Action CloseDocument;
    }

    public class MxDocumentClass : IMxDocument, IDocumentEvents_Event
    {
        public event Action NewDocument;
        public event Action OpenDocument;
        public event Action CloseDocument;

        public IMap FocusMap { get; set; }
        public IActiveView ActiveView { get { return FocusMap as IActiveView; } }

        public void FireNewDocument() { NewDocument?.Invoke(); }
        public void FireOpenDocument() { OpenDocument?.Invoke(); }
        public void FireCloseDocument() { CloseDocument?.Invoke(); }
    }

    public class MxApplicationClass : IApplication, IMxApplication
    {
        public MxApplicationClass(MxDocumentClass document)
        {
            Document = document;
        }

        public IDocument Document { get; private set; }
        public EditorClass Editor { get; } = new EditorClass();

        /// <summary>The editor answers to "esriEditor.Editor"; no other extension is loaded.</summary>
        public object FindExtensionByCLSID(UID ExtensionCLSID)
        {
            return "esriEditor.Editor".Equals(ExtensionCLSID.Value) ? Editor : null;
        }
    }
}
