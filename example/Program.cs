// The start: a short example that does ArcMap's part on the stand-in in stubs/. It loads the
// tool as ArcMap would, holds one document with a small map, opens it, starts an edit session
// and shows the map in a window whose mouse clicks go to the tool.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace VisuaalvigaExample
{
    /// <summary>
    /// Main builds one document, map window and tool and then hands control to the window.
    /// CreateMap, DataLayer and MarkerLayer build the feature classes with fixed field lists, so
    /// the positions that DataLayer writes by follow the order in which the fields are declared.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Application.Run and any dialog the tool shows run on this thread, which WinForms needs
        /// to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            MxDocumentClass Doc = new MxDocumentClass();
            MxApplicationClass App = new MxApplicationClass(Doc);
            MapWindow Window = new MapWindow();
            // The screen display is bound to this window, so invalidating the map's display
            // repaints this window, and the window paints this same map.
            Window.Map = CreateMap(new ScreenDisplayClass(Window));
            // The document's focus map is the very object the window paints. It already holds all
            // five layers before the tool is created and before the open event below.
            Doc.FocusMap = Window.Map;

            // Only the first tool is used. First throws InvalidOperationException when the
            // assembly lists no command, and Assembly.Load needs the Visuaalviga assembly where
            // the loader looks, such as beside this program.
            BaseTool Tool = LoadTools(Assembly.Load("Visuaalviga"), App).First();
            // Raised after OnCreate, so any handler the tool attached there is called.
            Doc.FireOpenDocument();
            // Without an edit session EditorClass.StartOperation throws, so the tool could not
            // wrap its edits in operations.
            App.Editor.StartEditing();
            // A tool that reports itself disabled is not clicked, but it is still given to the
            // window, which then ignores mouse presses for it.
            if (Tool.Enabled)
                Tool.OnClick();

            // This must come before Run. The setter reads the tool's cursor, and OnMouseDown and
            // OnFormClosed call the tool without a null check.
            Window.Tool = Tool;
            Application.Run(Window);
        }

        /// <summary>
        /// Registers the tools as regasm does, then creates each tool that the commands category
        /// lists and hands it the application.
        /// </summary>
        public static List<BaseTool> LoadTools(Assembly Asm, IApplication App)
        {
            // Every type's own static methods, public or not, are searched, and each method marked
            // with ComRegisterFunctionAttribute is called with its declaring type. This must run
            // first, because the loop below reads the keys that registration left in MxCommands.
            foreach (Type T in Asm.GetTypes())
                foreach (MethodInfo M in T.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (M.IsDefined(typeof(ComRegisterFunctionAttribute), false))
                        M.Invoke(null, new object[] { T });

            List<BaseTool> Tools = new List<BaseTool>();
            // A key matches a BaseTool type when it ends with that type's GUID in braces.
            // Guid.ToString writes lower-case hex without braces, so the comparison is
            // case-sensitive against that form, and a key that no type matches makes First throw.
            foreach (string Key in MxCommands.Keys)
            {
                Type T = Asm.GetTypes().First(X => typeof(BaseTool).IsAssignableFrom(X) && Key.EndsWith("{" + X.GUID + "}"));
                // This needs a public parameterless constructor. OnCreate then gets the
                // application before anything else is done with the tool.
                BaseTool Tool = (BaseTool)Activator.CreateInstance(T);
                Tool.OnCreate(App);
                Tools.Add(Tool);
            }
            return Tools;
        }

        /// <summary>
        /// Data layers of points, polylines and polygons (the same OIDs in each, one ID left null)
        /// and the two marker layers that visuaalviga.ini names.
        /// </summary>
        public static MapClass CreateMap(IScreenDisplay Display)
        {
            MapClass Map = new MapClass();
            Map.ScreenDisplay = Display;
            // The map's 600 x 400 units fill the window, one unit a pixel, with Y up.
            ((DisplayTransformationClass)Display.DisplayTransformation).Top = 400;
            // Layers go in at indices 0 to 4: Hooned, Teed, Postid, Vead, Negatsioonid. MapWindow
            // paints them in this order in grey, dark grey, blue, orange and green, so points end
            // up over lines and polygons. Each row is ETAK_ID, KOOD and shape; the polygon is the
            // square from (300, 260) to (380, 340).
            Map.AddLayer(DataLayer("Hooned", esriGeometryType.esriGeometryPolygon,
                new object[] { 3001, 101, Ring(300, 260, 380, 340) }));
            Map.AddLayer(DataLayer("Teed", esriGeometryType.esriGeometryPolyline,
                new object[] { 2001, 201, new PolylineClass(new PointClass(50, 200), new PointClass(550, 200)) },
                new object[] { 2002, 202, new PolylineClass(new PointClass(100, 50), new PointClass(100, 150), new PointClass(250, 150)) }));
            // The first three points lie about 3.6 units from (200, 200); for example (203, 202)
            // is sqrt(9 + 4) away. Each is within 2 units of the line at y = 200, so one click
            // there lands near features of two layers. 1010 and 999 share code 302.
            Map.AddLayer(DataLayer("Postid", esriGeometryType.esriGeometryPoint,
                new object[] { 1001, 301, new PointClass(200, 200) },
                new object[] { 1010, 302, new PointClass(203, 202) },
                new object[] { 999, 302, new PointClass(197, 198) },
                new object[] { null, 303, new PointClass(450, 100) }));
            // With no prefix the domain fields are LEID, LIIK and TEGEVUS; with NEG_ they are
            // NEG_LEID, NEG_LIIK and NEG_TEGEVUS.
            Map.AddLayer(MarkerLayer("Vead", ""));
            Map.AddLayer(MarkerLayer("Negatsioonid", "NEG_"));
            return Map;
        }

        private static PolygonClass Ring(double X1, double Y1, double X2, double Y2)
        {
            // Corners go round as (X1, Y1), (X2, Y1), (X2, Y2), (X1, Y2) without repeating the
            // first; FillPolygon closes the ring.
            return new PolygonClass(new PointClass(X1, Y1), new PointClass(X2, Y1), new PointClass(X2, Y2), new PointClass(X1, Y2));
        }

        /// <summary>Each row holds the ID, the code and the shape of one feature.</summary>
        public static FeatureLayerClass DataLayer(string Name, esriGeometryType ShapeType, params object[][] Rows)
        {
            // The set_Value calls below write by position, so fields 0 to 5 must stay in this
            // order: OBJECTID, ETAK_ID, KOOD, TYYP, ALAMTYYP, GLOBALID.
            FeatureClass FC = new FeatureClass(Name, ShapeType, "SHAPE",
                new FieldClass("OBJECTID", esriFieldType.esriFieldTypeOID),
                new FieldClass("ETAK_ID", esriFieldType.esriFieldTypeInteger),
                new FieldClass("KOOD", esriFieldType.esriFieldTypeInteger),
                new FieldClass("TYYP", esriFieldType.esriFieldTypeSmallInteger),
                new FieldClass("ALAMTYYP", esriFieldType.esriFieldTypeSmallInteger),
                new FieldClass("GLOBALID", esriFieldType.esriFieldTypeGlobalID),
                new FieldClass("SHAPE", esriFieldType.esriFieldTypeGeometry) { GeometryDef = new GeometryDefClass() });
            foreach (object[] Row in Rows)
            {
                IFeature F = FC.CreateFeature();
                F.set_Value(0, F.OID);
                // Row[0] may be null, which leaves that feature with no ETAK_ID.
                F.set_Value(1, Row[0]);
                F.set_Value(2, Row[1]);
                // TYYP and ALAMTYYP are split from the code: 302 gives 3 and 2, and 2001 gives 20
                // and 1. Row[1] must be a boxed int, or the cast throws InvalidCastException.
                F.set_Value(3, (int)Row[1] / 100);
                F.set_Value(4, (int)Row[1] % 100);
                // The "B" format with ToUpper gives an upper-case GUID in braces.
                F.set_Value(5, Guid.NewGuid().ToString("B").ToUpper());
                F.Shape = (IGeometry)Row[2];
                F.Store();
            }
            return new FeatureLayerClass { Name = Name, FeatureClass = FC };
        }

        /// <summary>A point class with every field that the tool writes; Prefix names the domain fields.</summary>
        public static FeatureLayerClass MarkerLayer(string Name, string Prefix)
        {
            // The field types follow the kinds in Config.OutFieldNameDict. AEG is a date, the
            // taisarv values are integers, ALAMLIIK and TYYP are small integers and OBJ_GLOBALID
            // is a GUID. The text values are strings, and the three loend values are coded
            // domains.
            FeatureClass FC = new FeatureClass(Name, esriGeometryType.esriGeometryPoint, "SHAPE",
                new FieldClass("OBJECTID", esriFieldType.esriFieldTypeOID),
                new FieldClass("AEG", esriFieldType.esriFieldTypeDate),
                new FieldClass("NIMI", esriFieldType.esriFieldTypeString),
                new FieldClass("KLASS", esriFieldType.esriFieldTypeString),
                new FieldClass("ETAK_ID", esriFieldType.esriFieldTypeInteger),
                new FieldClass("OBJ_OID", esriFieldType.esriFieldTypeInteger),
                new FieldClass("OBJ_GLOBALID", esriFieldType.esriFieldTypeGUID),
                new FieldClass("KOOD", esriFieldType.esriFieldTypeInteger),
                new FieldClass("ALAMLIIK", esriFieldType.esriFieldTypeSmallInteger),
                new FieldClass("TYYP", esriFieldType.esriFieldTypeSmallInteger),
                new FieldClass("KIRJELDUS", esriFieldType.esriFieldTypeString),
                DomainField(Prefix + "LEID", "Välitööd", "Ortofoto", "Muu allikas"),
                DomainField(Prefix + "LIIK", "Puuduv objekt", "Vale asukoht", "Vale atribuut"),
                DomainField(Prefix + "TEGEVUS", "Parandada", "Kontrollida", "Teadmiseks"),
                new FieldClass("SHAPE", esriFieldType.esriFieldTypeGeometry) { GeometryDef = new GeometryDefClass() });
            return new FeatureLayerClass { Name = Name, FeatureClass = FC };
        }

        private static FieldClass DomainField(string Name, params string[] Names)
        {
            CodedValueDomainClass Domain = new CodedValueDomainClass();
            for (int i = 0; i < Names.Length; i++)
                Domain.AddCode((short)(i + 1), Names[i]);
            return new FieldClass(Name, esriFieldType.esriFieldTypeSmallInteger) { Domain = Domain, DefaultValue = (short)1 };
        }
    }

    /// <summary>
    /// The map window: its paint draws every layer and then raises AfterDraw; mouse presses go
    /// to the tool (button 1 left, 2 right; Shift 1, Alt 2, Ctrl 4).
    /// </summary>
    public class MapWindow : Form
    {
        /// <summary>
        /// Indexed by layer position modulo 5, so the five demo layers each get their own colour
        /// and a sixth layer would reuse grey.
        /// </summary>
        private static readonly int[][] Palette = { new[] { 200, 200, 200 }, new[] { 90, 90, 90 }, new[] { 0, 0, 255 }, new[] { 255, 128, 0 }, new[] { 0, 160, 0 } };
        private BaseTool tool;

        public MapWindow()
        {
            Text = "Visuaalviga - kaart";
            // With the map's transformation at Top 400 and one unit a pixel, this client area
            // shows map X 0 to 600 and Y 0 to 400, with map (0, 0) at the bottom-left pixel.
            ClientSize = new Size(600, 400);
            BackColor = Color.White;
        }

        public MapClass Map { get; set; }

        public BaseTool Tool
        {
            get { return tool; }
            // Because the setter reads tool.Cursor, the value must not be null.
            set { tool = value; Cursor = tool.Cursor; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ScreenDisplayClass Display = (ScreenDisplayClass)Map.ScreenDisplay;
            // StartDrawing takes this Graphics instead of creating one. It is cleared at the end
            // because WinForms disposes it after the paint; later drawing then falls back to
            // CreateGraphics.
            Display.PaintGraphics = e.Graphics;
            Display.StartDrawing(Display.hDC, (short)esriScreenCache.esriNoScreenCache);
            for (int i = 0; i < Map.LayerCount; i++)
            {
                IFeatureLayer Layer = (IFeatureLayer)Map.get_Layer(i);
                // A hidden layer is skipped but keeps its palette slot, since the colour comes
                // from i.
                if (!Layer.Visible)
                    continue;
                // For example, Postid at index 2 gets Palette[2], blue (0, 0, 255).
                IRgbColor Colour = new RgbColorClass { Red = Palette[i % 5][0], Green = Palette[i % 5][1], Blue = Palette[i % 5][2] };
                IFeatureCursor Features = Layer.FeatureClass.Search(null, false);
                for (IFeature F = Features.NextFeature(); F != null; F = Features.NextFeature())
                {
                    // Polygons are filled and polylines drawn 3 pixels wide; every other shape
                    // goes to DrawPoint as an 8-pixel square.
                    if (F.Shape is PolygonClass)
                    {
                        Display.SetSymbol(new SimpleFillSymbolClass { Color = Colour });
                        Display.DrawPolygon(F.Shape);
                    }
                    else if (F.Shape is PolylineClass)
                    {
                        Display.SetSymbol(new SimpleLineSymbolClass { Color = Colour, Width = 3 });
                        Display.DrawPolyline(F.Shape);
                    }
                    else
                    {
                        Display.SetSymbol(new SimpleMarkerSymbolClass { Color = Colour, Size = 8, Style = esriSimpleMarkerStyle.esriSMSSquare });
                        Display.DrawPoint(F.Shape);
                    }
                }
            }
            // Raised after every layer and before FinishDrawing, so AfterDraw handlers draw on the
            // same Graphics, over the features.
            Map.FireAfterDraw(Display, esriViewDrawPhase.esriViewForeground);
            Display.FinishDrawing();
            Display.PaintGraphics = null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Any other button, such as the middle one, gives 4. For example, Ctrl+Shift with the
            // left button gives Button 1 and Shift 5.
            int Button = e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : 4;
            int Shift = ((ModifierKeys & Keys.Shift) != 0 ? 1 : 0) | ((ModifierKeys & Keys.Alt) != 0 ? 2 : 0) | ((ModifierKeys & Keys.Control) != 0 ? 4 : 0);
            // A disabled tool gets no mouse presses.
            if (Tool.Enabled)
                Tool.OnMouseDown(Button, Shift, e.X, e.Y);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Deactivate runs once, when the window closes, before the form's own closed handling.
            Tool.Deactivate();
            base.OnFormClosed(e);
        }
    }
}
