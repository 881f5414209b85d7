// One application, one tool and one map window shared by all tests, as the example joins them,
// driven on one UI thread. Modal dialogs are answered by WinForms timers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using VisuaalvigaExample;
using Timer = System.Windows.Forms.Timer;

namespace Visuaalviga.Tests
{
    public static class Harness
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly List<Timer> Timers = new List<Timer>();
        public static readonly string IniPath = Path.Combine(Path.GetDirectoryName(typeof(VVTool).Assembly.Location), "visuaalviga.ini");
        public static MxDocumentClass Doc;
        public static MxApplicationClass App;
        public static MapWindow Window;
        public static VVTool Tool;

        static Harness()
        {
            Thread UiThread = new Thread(() => { foreach (Action A in Queue.GetConsumingEnumerable()) A(); });
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.IsBackground = true;
            UiThread.Start();
        }

        /// <summary>Runs the action on the UI thread; a dialog left open for 20 s is hidden and fails the test.</summary>
        public static void Run(Action Act)
        {
            Exception Error = null;
            ManualResetEventSlim Done = new ManualResetEventSlim();
            Queue.Add(() =>
            {
                Timer Watchdog = new Timer { Interval = 20000 };
                Watchdog.Tick += (s, e) =>
                {
                    Error = new TimeoutException("A dialog was left unanswered.");
                    foreach (Form F in Application.OpenForms.Cast<Form>().Where(F => F.Visible).ToList())
                        F.Hide();
                };
                Watchdog.Start();
                try
                {
                    if (Tool == null)
                    {
                        Doc = new MxDocumentClass();
                        App = new MxApplicationClass(Doc);
                        Window = new MapWindow();
                        Window.Map = Host.CreateMap(new ScreenDisplayClass(Window));
                        Doc.FocusMap = Window.Map;
                        Tool = (VVTool)Host.LoadTools(typeof(VVTool).Assembly, App).Single();
                    }
                    Act();
                }
                catch (Exception E) { Error = Error ?? E; }
                finally { Watchdog.Dispose(); StopAnswers(); Done.Set(); }
            });
            Done.Wait();
            if (Error != null)
                throw new Exception(Error.Message, Error);
        }

        /// <summary>A new map from the example, changed before the document opens; an edit session runs and the tool is selected.</summary>
        public static MapClass Reset(Action<MapClass> Change = null)
        {
            Window.Map = Host.CreateMap(new ScreenDisplayClass(Window));
            Change?.Invoke(Window.Map);
            Doc.FocusMap = Window.Map;
            Doc.FireOpenDocument();
            App.Editor.StartEditing();
            Tool.OnClick();
            return Window.Map;
        }

        /// <summary>Acts on each visible T that shows until the next click returns; tells how many it answered.</summary>
        public static Func<int> Answer<T>(Action<T> Act, Func<T, bool> Match = null) where T : Form
        {
            int Count = 0;
            Timer Timer = new Timer { Interval = 50 };
            Timer.Tick += (s, e) =>
            {
                T Form = Application.OpenForms.OfType<T>().FirstOrDefault(F => F.Visible && (Match == null || Match(F)));
                if (Form == null)
                    return;
                Count++;
                Act(Form);
            };
            Timers.Add(Timer);
            Timer.Start();
            return () => Count;
        }

        private static void StopAnswers()
        {
            Timers.ForEach(T => T.Dispose());
            Timers.Clear();
        }

        /// <summary>A mouse press at a map point (the window shows the map at one unit a pixel).</summary>
        public static void Click(int Button, int Shift, double X, double Y)
        {
            Tool.OnMouseDown(Button, Shift, (int)X, (int)(400 - Y));
            StopAnswers();
        }

        /// <summary>Raises a control's event through its protected On... method, as the user's gesture would.</summary>
        public static void Raise(Control C, string Method, EventArgs E)
        {
            C.GetType().GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(C, new object[] { E });
        }

        public static IFeatureLayer Layer(string Name)
        {
            return Enumerable.Range(0, Window.Map.LayerCount).Select(Window.Map.get_Layer).OfType<IFeatureLayer>().First(L => L.Name == Name);
        }

        public static List<IFeature> Features(string LayerName)
        {
            List<IFeature> List = new List<IFeature>();
            IFeatureCursor Cursor = Layer(LayerName).FeatureClass.Search(null, false);
            for (IFeature F = Cursor.NextFeature(); F != null; F = Cursor.NextFeature())
                List.Add(F);
            return List;
        }

        public static object Value(IFeature F, string Field)
        {
            return F.get_Value(F.Fields.FindField(Field));
        }

        /// <summary>Starts the tool again with the ini changed by Edit; the ini is restored afterwards.</summary>
        public static void WithIni(Func<string, string> Edit, Action Act)
        {
            string Ini = File.ReadAllText(IniPath);
            try
            {
                File.WriteAllText(IniPath, Edit(Ini));
                Tool.OnCreate(App);
                Act();
            }
            finally
            {
                File.WriteAllText(IniPath, Ini);
                Tool.OnCreate(App);
            }
        }
    }
}
