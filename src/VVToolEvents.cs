using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;

namespace Visuaalviga
{
    /// <summary>
    /// Hooks the tool to the document's and the focus map's events.
    /// </summary>
    public sealed partial class VVTool
    {
        // The map whose events the tool listens to, so that they can be unhooked when another
        // document opens.
        private static IActiveViewEvents_Event MapEvents = null;

        private void InitDocumentEvents()
        {
            IDocumentEvents_Event DocEvents = (IDocumentEvents_Event)MxDoc;
            DocEvents.NewDocument += OnNewDocument;
            DocEvents.OpenDocument += OnOpenDocument;
            DocEvents.CloseDocument += OnCloseDocument;
        }

        private void InitActiveViewEvents()
        {
            if (MapEvents != null)
            {
                MapEvents.AfterDraw -= OnAfterDraw;
                MapEvents.ItemAdded -= OnItemAdded;
                MapEvents.ItemDeleted -= OnItemDeleted;
                MapEvents.ItemReordered -= OnItemReordered;
            }

            MapEvents = (IActiveViewEvents_Event)MxDoc.FocusMap;
            MapEvents.AfterDraw += OnAfterDraw;
            MapEvents.ItemAdded += OnItemAdded;
            MapEvents.ItemDeleted += OnItemDeleted;
            MapEvents.ItemReordered += OnItemReordered;
        }
    }
}
