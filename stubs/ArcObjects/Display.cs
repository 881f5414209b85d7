// Stand-in for ArcMap/ArcObjects, which can't be had here: symbols, colours and a screen
// display that draws with GDI+ on the WinForms control that the host gives it.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public enum esriScreenCache
    {
        esriNoScreenCache = -3,
        esriAllScreenCaches = -1
    }

    public enum esriRasterOpCode
    {
        esriROPCopyPen,
        esriROPNotXOrPen
    }

    public enum esriSimpleMarkerStyle
    {
        esriSMSCircle,
        esriSMSSquare,
        esriSMSCross,
        esriSMSX,
        esriSMSDiamond
    }

    public interface IColor
    {
    }

    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    public class RgbColorClass : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }

    public interface ISymbol
    {
        esriRasterOpCode ROP2 { get; set; }
    }

    public interface ILineSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }

    public interface ISimpleMarkerSymbol : ISymbol
    {
        esriSimpleMarkerStyle Style { get; set; }
        IColor Color { get; set; }
        double Size { get; set; }
        bool Outline { get; set; }
        IColor OutlineColor { get; set; }
    }

    public interface ISimpleLineSymbol : ILineSymbol
    {
    }

    public interface ISimpleFillSymbol : ISymbol
    {
        IColor Color { get; set; }
        ILineSymbol Outline { get; set; }
    }

    public class SimpleMarkerSymbolClass : ISimpleMarkerSymbol
    {
        public esriRasterOpCode ROP2 { get; set; }
        public esriSimpleMarkerStyle Style { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public bool Outline { get; set; }
        public IColor OutlineColor { get; set; }
    }

    public class SimpleLineSymbolClass : ISimpleLineSymbol
    {
        public esriRasterOpCode ROP2 { get; set; }
        public IColor Color { get; set; }
        public double Width { get; set; }
    }

    public class SimpleFillSymbolClass : ISimpleFillSymbol
    {
        public esriRasterOpCode ROP2 { get; set; }
        public IColor Color { get; set; }
        public ILineSymbol Outline { get; set; }
    }

    public interface IDisplay
    {
        void SetSymbol(ISymbol Symbol);
        void DrawPoint(IGeometry Geometry);
        void DrawPolyline(IGeometry Geometry);
        void DrawPolygon(IGeometry Geometry);
        void DrawMultipoint(IGeometry Geometry);
    }

    public interface IDisplayTransformation
    {
        IPoint ToMapPoint(int X, int Y);
    }

    public interface IScreenDisplay : IDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
        int hDC { get; }
        void Invalidate(IEnvelope rect, bool erase, short cacheID);
        void UpdateWindow();
        void StartDrawing(int hDC, short cacheID);
        void FinishDrawing();
    }

    /// <summary>Map units per pixel, with the map point shown at the control's top left corner.</summary>
    public class DisplayTransformationClass : IDisplayTransformation
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Resolution { get; set; } = 1;

        public IPoint ToMapPoint(int X, int Y)
        {
            return new PointClass(Left + X * Resolution, Top - Y * Resolution);
        }

        public PointF FromMapPoint(IPoint P)
        {
            return new PointF((float)((P.X - Left) / Resolution), (float)((Top - P.Y) / Resolution));
        }
    }

    public class ScreenDisplayClass : IScreenDisplay
    {
        private readonly DisplayTransformationClass Transformation = new DisplayTransformationClass();
        private Graphics Graphics;
        private ISymbol Symbol;

        public ScreenDisplayClass(Control control)
        {
            Control = control;
        }

        public Control Control { get; private set; }
        public IDisplayTransformation DisplayTransformation { get { return Transformation; } }
        /// <summary>
        /// Always 0 in this stub, unlike ArcObjects, where it is the device context handle of the
        /// display's window; StartDrawing ignores the value passed to it.
        /// </summary>
        public int hDC { get { return 0; } }

        public void Invalidate(IEnvelope rect, bool erase, short cacheID)
        {
            Control.Invalidate();
        }

        public void UpdateWindow()
        {
            Control.Update();
        }

        /// <summary>Set by the host while it paints the control, so that drawing goes to the paint's Graphics.</summary>
        public Graphics PaintGraphics { get; set; }

        public void StartDrawing(int hDC, short cacheID)
        {
            Graphics = PaintGraphics ?? Control.CreateGraphics();
        }

        public void FinishDrawing()
        {
            if (Graphics != PaintGraphics)
                Graphics.Dispose();
            Graphics = null;
        }

        /// <summary>
        /// Drawing in this stub never reads ROP2, so a symbol set to esriROPNotXOrPen paints over
        /// the screen like a copy pen. ArcObjects combines such a symbol with the screen, so
        /// drawing it twice erases it.
        /// </summary>
        public void SetSymbol(ISymbol Symbol)
        {
            this.Symbol = Symbol;
        }

        public void DrawPoint(IGeometry Geometry)
        {
            ISimpleMarkerSymbol S = (ISimpleMarkerSymbol)Symbol;
            PointF P = Transformation.FromMapPoint((IPoint)Geometry);
            float R = (float)S.Size / 2;
            RectangleF Box = new RectangleF(P.X - R, P.Y - R, 2 * R, 2 * R);
            using (Brush B = new SolidBrush(ToColor(S.Color)))
            {
                // Here every style other than circle fills a square, and the outline is always an
                // ellipse. ArcObjects draws cross, X and diamond markers and outlines each in its
                // own shape.
                if (S.Style == esriSimpleMarkerStyle.esriSMSCircle)
                    Graphics.FillEllipse(B, Box);
                else
                    Graphics.FillRectangle(B, Box);
            }
            if (S.Outline)
            {
                using (Pen Pen = new Pen(ToColor(S.OutlineColor)))
                    Graphics.DrawEllipse(Pen, Box);
            }
        }

        public void DrawMultipoint(IGeometry Geometry)
        {
            foreach (IPoint P in ((PointListClass)Geometry).Points)
                DrawPoint(P);
        }

        public void DrawPolyline(IGeometry Geometry)
        {
            ILineSymbol S = (ILineSymbol)Symbol;
            using (Pen Pen = new Pen(ToColor(S.Color), (float)S.Width))
                Graphics.DrawLines(Pen, Pixels(Geometry));
        }

        public void DrawPolygon(IGeometry Geometry)
        {
            using (Brush B = new SolidBrush(ToColor(((ISimpleFillSymbol)Symbol).Color)))
                Graphics.FillPolygon(B, Pixels(Geometry));
        }

        private PointF[] Pixels(IGeometry Geometry)
        {
            return ((PointListClass)Geometry).Points.Select(Transformation.FromMapPoint).ToArray();
        }

        private static Color ToColor(IColor C)
        {
            IRgbColor Rgb = (IRgbColor)C;
            return Color.FromArgb(Rgb.Red, Rgb.Green, Rgb.Blue);
        }
    }
}
