// Stand-in for ArcMap/ArcObjects, which can't be had here: a map of feature layers and the
// events that adding, removing and moving a layer, and drawing the map, raise.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase
    {
        esriViewNone = 0,
        esriViewBackground = 1,
        esriViewGeography = 2,
        esriViewGeoSelection = 4,
        esriViewGraphics = 8,
        esriViewGraphicSelection = 16,
        esriViewForeground = 32
    }

    public interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
    }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
    }

    public class FeatureLayerClass : IFeatureLayer
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public IFeatureClass FeatureClass { get; set; }
    }

    public interface IEnumLayer
    {
        void Reset();
        ILayer Next();
    }

    public interface IMap
    {
        int LayerCount { get; }
        ILayer get_Layer(int Index);
        IEnumLayer get_Layers(UID uid, bool recursive);
    }

    public interface IActiveView
    {
        IScreenDisplay ScreenDisplay { get; }
    }

    /// <summary>Events of the map as the active view and as the holder of the layers.</summary>
    public interface IActiveViewEvents_Event
    {
        event Action<IDisplay, esriViewDrawPhase> AfterDraw;
        event Action<object> ItemAdded;
        event Action<object> ItemDeleted;
        event Action<object, int> ItemReordered;
    }

    public class MapClass : IMap, IActiveView, IActiveViewEvents_Event
    {
        private readonly List<ILayer> Layers = new List<ILayer>();

        public event Action<IDisplay, esriViewDrawPhase> AfterDraw;
        public event Action<object> ItemAdded;
        public event Action<object> ItemDeleted;
        public event Action<object, int> ItemReordered;

        public IScreenDisplay ScreenDisplay { get; set; }
        public int LayerCount { get { return Layers.Count; } }
        public ILayer get_Layer(int Index) { return Layers[Index]; }

        /// <summary>Both identifiers that the tool passes ask for the feature layers.</summary>
        public IEnumLayer get_Layers(UID uid, bool recursive)
        {
            // This stub ignores both uid and recursive and always returns every feature layer in
            // the top-level list, unlike ArcMap, where get_Layers keeps only layers matching the
            // UID's interface and, when recursive is true, also returns layers nested inside group
            // layers.
            return new EnumLayer(Layers.OfType<IFeatureLayer>().Cast<ILayer>().ToList());
        }

        public void AddLayer(ILayer Layer)
        {
            Layers.Add(Layer);
            ItemAdded?.Invoke(Layer);
        }

        public void DeleteLayer(ILayer Layer)
        {
            Layers.Remove(Layer);
            ItemDeleted?.Invoke(Layer);
        }

        public void MoveLayer(ILayer Layer, int ToIndex)
        {
            Layers.Remove(Layer);
            Layers.Insert(ToIndex, Layer);
            ItemReordered?.Invoke(Layer, ToIndex);
        }

        public void FireAfterDraw(IDisplay Display, esriViewDrawPhase Phase)
        {
            AfterDraw?.Invoke(Display, Phase);
        }

        private class EnumLayer : IEnumLayer
        {
            private readonly List<ILayer> List;
            private int Position;

            public EnumLayer(List<ILayer> list)
            {
                List = list;
            }

            public void Reset() { Position = 0; }
            public ILayer Next() { return Position < List.Count ? List[Position++] : null; }
        }
    }
}
