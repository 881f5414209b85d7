// One test for each job of the tool, run as the example joins it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using VisuaalvigaExample;
using Xunit;
using static Visuaalviga.Tests.Harness;

namespace Visuaalviga.Tests
{
    public class JobTests
    {
        /// <summary>
        /// These are the marker fields in the order the left-click test checks them; its expected
        /// array pairs with these names one for one, so adding a name here means adding its value
        /// there too.
        /// </summary>
        private static readonly string[] SavedFields = { "NIMI", "KLASS", "ETAK_ID", "OBJ_OID", "OBJ_GLOBALID", "KOOD", "TYYP", "ALAMLIIK", "KIRJELDUS" };

        [Fact]
        public void RegistrationAddsAndRemovesTheToolKey()
        {
            // Running an empty body is enough for the tool's class key to be listed in MxCommands,
            // which the first assertion checks before any register function is invoked by hand.
            Run(() => { });
            string Key = "HKEY_CLASSES_ROOT\\CLSID\\{" + typeof(VVTool).GUID + "}";
            // Picks the single private static method of VVTool carrying the given attribute;
            // Single throws if there is none or more than one, so a second register or unregister
            // method fails the test here.
            Func<Type, MethodInfo> Function = A => typeof(VVTool).GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Single(M => M.IsDefined(A, false));
            Assert.Contains(Key, MxCommands.Keys);
            // Unregistering before registering again leaves the key in place when the test ends,
            // as Run had it.
            Function(typeof(ComUnregisterFunctionAttribute)).Invoke(null, new object[] { typeof(VVTool) });
            Assert.DoesNotContain(Key, MxCommands.Keys);
            Function(typeof(ComRegisterFunctionAttribute)).Invoke(null, new object[] { typeof(VVTool) });
            Assert.Contains(Key, MxCommands.Keys);
        }

        [Fact]
        public void OnCreateEnablesOnlyWithAReadableIni()
        {
            Run(() =>
            {
                // WithIni runs the check with altered ini text: a tolerance that is not a number,
                // or text with the NEG_TEGEVUS name removed, leaves the tool disabled.
                WithIni(Text => Text.Replace("Tolerance = 5", "Tolerance = viis"), () => Assert.False(Tool.Enabled));
                WithIni(Text => Text.Replace("NEG_TEGEVUS", ""), () => Assert.False(Tool.Enabled));
                // The ini text is read before the file is deleted so it can be written back;
                // OnCreate is called after each change, and the enabled state follows whether the
                // file is present at that call.
                string Ini = File.ReadAllText(IniPath);
                File.Delete(IniPath);
                Tool.OnCreate(App);
                Assert.False(Tool.Enabled);
                File.WriteAllText(IniPath, Ini);
                Tool.OnCreate(App);
                Assert.True(Tool.Enabled);
                // Closing the document disables the tool even with a good ini.
                Doc.FireCloseDocument();
                Assert.False(Tool.Enabled);
            });
        }

        [Fact]
        public void OpeningADocumentFindsTheMarkerLayers()
        {
            Run(() =>
            {
                var Map = Reset();
                Assert.True(Tool.Enabled);
                string[] Choices = null;
                // A click with button 2 opens the description dialog; its mode list is read and
                // Cancel is pressed, so nothing is saved.
                Answer<DescriptionDialog>(D => { Choices = D.ErrModeCombo.Items.Cast<string>().ToArray(); D.CancelButton.PerformClick(); });
                Click(2, 0, 340, 300);
                Assert.Equal(new[] { "Välitööd", "Ortofoto", "Muu allikas" }, Choices);

                // New documents disable the tool and opened ones enable it again; the last open
                // leaves the marker layers found for the steps below.
                Doc.FireNewDocument();
                Assert.False(Tool.Enabled);
                Doc.FireOpenDocument();
                Assert.True(Tool.Enabled);
                Doc.FireCloseDocument();
                Assert.False(Tool.Enabled);
                Doc.FireOpenDocument();

                // With Vead gone the tool stays enabled because Negatsioonid remains, but a button
                // 1 click at the building shows no description dialog.
                Map.DeleteLayer(Layer("Vead"));
                Assert.True(Tool.Enabled);
                var Shown = Answer<DescriptionDialog>(D => D.CancelButton.PerformClick());
                Click(1, 0, 340, 300);
                Assert.Equal(0, Shown());
                // Moving Negatsioonid to the top does not lose it; deleting it as well leaves no
                // marker layer and disables the tool, and adding a new Vead layer enables it
                // again.
                Map.MoveLayer(Layer("Negatsioonid"), 0);
                Assert.True(Tool.Enabled);
                Map.DeleteLayer(Layer("Negatsioonid"));
                Assert.False(Tool.Enabled);
                Map.AddLayer(Host.MarkerLayer("Vead", ""));
                Assert.True(Tool.Enabled);
            });
        }

        [Fact]
        public void LeftClickOnALoneFeatureSavesAnError()
        {
            Run(() =>
            {
                Reset();
                IFeature Building = Features("Hooned").Single();
                string[] Shown = null;
                Answer<DescriptionDialog>(D =>
                {
                    // Title and labels are captured before Accept; the expected 1, 3001 and 101
                    // are the building's OID, ETAK_ID and KOOD, as the saved OBJ_OID, ETAK_ID and
                    // KOOD below confirm.
                    Shown = new[] { D.Text, D.FeatureClassLabel.Text, D.OIDLabel.Text, D.IDLabel.Text, D.CodeLabel.Text, D.GlobalIDLabel.Text };
                    D.DescriptionText.Text = "Katus puudub";
                    // Here each saved code is the chosen index plus one: ErrKindCombo index 1
                    // becomes LIIK 2 and ErrAfterCombo index 2 becomes TEGEVUS 3, while LEID, left
                    // at its first item, is 1.
                    D.ErrKindCombo.SelectedIndex = 1;
                    D.ErrAfterCombo.SelectedIndex = 2;
                    D.AcceptButton.PerformClick();
                });
                Click(1, 0, 340, 300);

                Assert.Equal(new[] { "Vea kirjeldus", "Hooned", "1", "3001", "101", (string)Value(Building, "GLOBALID") }, Shown);
                Assert.Empty(Features("Negatsioonid"));
                IFeature Marker = Features("Vead").Single();
                // The time stamp must fall within the last minute, so it is taken when the marker
                // is saved.
                Assert.InRange((DateTime)Value(Marker, "AEG"), DateTime.Now.AddMinutes(-1), DateTime.Now);
                // Expected values are boxed and compared with Equals, so their types count: TYYP
                // and ALAMLIIK must be short 1 and ETAK_ID an int 3001, or the check fails even
                // with equal numbers.
                Assert.Equal(new object[] { Environment.UserName, "Hooned", 3001, 1, Value(Building, "GLOBALID"), 101, (short)1, (short)1, "Katus puudub" },
                    SavedFields.Select(N => Value(Marker, N)));
                Assert.Equal(new object[] { (short)1, (short)2, (short)3 }, new[] { "LEID", "LIIK", "TEGEVUS" }.Select(N => Value(Marker, N)));
                // The marker sits at the clicked point, here Y 300.
                Assert.Equal(300, ((IPoint)Marker.Shape).Y);
            });
        }

        [Fact]
        public void RightClickSavesANegation()
        {
            Run(() =>
            {
                Reset();
                string Title = null;
                // ErrModeCombo index 2 is saved as NEG_LEID 3, by the same index plus one rule.
                Answer<DescriptionDialog>(D => { Title = D.Text; D.ErrModeCombo.SelectedIndex = 2; D.AcceptButton.PerformClick(); });
                Click(2, 0, 340, 300);

                Assert.Equal("Negatsiooni kirjeldus", Title);
                // Button 2 writes only to Negatsioonid, with the same class, ID and code a Vead
                // marker would get.
                Assert.Empty(Features("Vead"));
                IFeature Marker = Features("Negatsioonid").Single();
                Assert.Equal(new object[] { "Hooned", 3001, 101 }, new[] { "KLASS", "ETAK_ID", "KOOD" }.Select(N => Value(Marker, N)));
                Assert.Equal(new object[] { (short)3, (short)1, (short)1 }, new[] { "NEG_LEID", "NEG_LIIK", "NEG_TEGEVUS" }.Select(N => Value(Marker, N)));
            });
        }

        [Fact]
        public void AClickOnSeveralFeaturesListsThemAndDescribesTheChosenOnce()
        {
            Run(() =>
            {
                Reset();
                string[] Rows = null, SortedIDs = null;
                string Described = null;
                Answer<LayerDialog>(L =>
                {
                    // Rows are sorted here, so the check does not depend on the list's own order;
                    // each row joins the layer name with its third column.
                    Rows = L.LayerList.Items.Cast<ListViewItem>().Select(I => I.Text + " " + I.SubItems[2].Text).OrderBy(R => R).ToArray();
                    // A click on column 1 sorts by ID as numbers: 999 comes before 1001, which a
                    // text sort would put first.
                    Raise(L.LayerList, "OnColumnClick", new ColumnClickEventArgs(1));
                    SortedIDs = L.LayerList.Items.Cast<ListViewItem>().Select(I => I.SubItems[1].Text).ToArray();
                    // Only Teed is selected, so the activation below must describe that feature.
                    L.LayerList.Items.Cast<ListViewItem>().Single(I => I.Text == "Teed").Selected = true;
                    // A double click raises ItemActivate and then MouseDoubleClick
                    Raise(L.LayerList, "OnItemActivate", EventArgs.Empty);
                    Raise(L.LayerList, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0));
                });
                var Saves = Answer<DescriptionDialog>(D => { Described = D.FeatureClassLabel.Text + " " + D.IDLabel.Text; D.AcceptButton.PerformClick(); });
                Click(1, 0, 200, 200);

                Assert.Equal(new[] { "Postid 1", "Postid 2", "Postid 3", "Teed 1" }, Rows);
                Assert.Equal(new[] { "999", "1001", "1010", "2001" }, SortedIDs);
                Assert.Equal("Teed 2001", Described);
                // Both the activate and the double click events fire, yet only one description is
                // shown and saved.
                Assert.Equal(1, Saves());
                Assert.Equal("Teed", Value(Features("Vead").Single(), "KLASS"));

                // The list opens again on the next click at the same spot
                var Listed = Answer<LayerDialog>(L => L.CancelButton.PerformClick());
                Click(1, 0, 200, 200);
                Assert.Equal(1, Listed());
            });
        }

        [Fact]
        public void ShiftClickSavesAFastPointWithoutADialog()
        {
            Run(() =>
            {
                Reset();
                // With modifier value 1 no description dialog appears; the marker is saved at once
                // with KLASS kiirpunkt at the clicked X.
                var Shown = Answer<DescriptionDialog>(D => D.CancelButton.PerformClick());
                Click(1, 1, 500, 300);
                Assert.Equal(0, Shown());
                IFeature Marker = Features("Vead").Single();
                Assert.Equal("kiirpunkt", Value(Marker, "KLASS"));
                Assert.Equal(500, ((IPoint)Marker.Shape).X);
            });
        }

        [Fact]
        public void AltClickSavesAPointWithATypedClassName()
        {
            Run(() =>
            {
                Reset();
                bool TextShown = false;
                // With modifier value 2 a text box for the class name is shown; the marker takes
                // the typed name, has no ETAK_ID and an OBJ_OID of int 0.
                Answer<DescriptionDialog>(D => { TextShown = D.FeatureClassText.Visible; D.FeatureClassText.Text = "Puu"; D.AcceptButton.PerformClick(); });
                Click(1, 2, 500, 300);
                Assert.True(TextShown);
                IFeature Marker = Features("Vead").Single();
                Assert.Equal(new object[] { "Puu", DBNull.Value, 0 }, new[] { "KLASS", "ETAK_ID", "OBJ_OID" }.Select(N => Value(Marker, N)));
            });
        }

        [Fact]
        public void CtrlClickDeletesMarkers()
        {
            // Finds the one button carrying a given DialogResult; Single throws if the dialog has
            // none or several.
            Func<Form, DialogResult, IButtonControl> Button = (F, R) => F.Controls.OfType<Button>().Single(B => B.DialogResult == R);
            Func<double[]> Xs = () => Features("Vead").Select(F => ((IPoint)F.Shape).X).OrderBy(X => X).ToArray();
            Run(() =>
            {
                Reset();
                // Four markers are placed along Y 300; 500, 503 and 505 lie within the ini
                // tolerance of 5 of a click at 501, while 540 lies far away.
                foreach (double X in new[] { 500, 503, 505, 540 })
                    Click(1, 1, X, 300);
                // Outside an edit session a delete click only shows a warning form, and all four
                // markers stay.
                App.Editor.StopEditing();
                var Warned = Answer<Form>(F => F.Close());
                Click(1, 4, 540, 301);
                Assert.Equal(1, Warned());
                Assert.Equal(4, Xs().Length);
                App.Editor.StartEditing();
                // Inside a session the click at 540, 301 removes the lone nearby marker, leaving
                // 500, 503 and 505.
                Click(1, 4, 540, 301);
                Assert.Equal(new double[] { 500, 503, 505 }, Xs());

                string Question = null;
                Answer<DeleteQuestionDialog>(D => { Question = D.MsgLabel.Text; Button(D, DialogResult.Cancel).PerformClick(); });
                // Three markers lie near 501, so the question names three points; Cancel keeps
                // them all.
                Click(1, 4, 501, 300);
                Assert.Contains("3 punkti", Question);
                Assert.Equal(3, Xs().Length);
                Answer<DeleteQuestionDialog>(D => Button(D, DialogResult.No).PerformClick());
                // No removes just the marker at 500, at distance 1 from the click.
                Click(1, 4, 501, 300);
                Assert.Equal(new double[] { 503, 505 }, Xs());
                Answer<DeleteQuestionDialog>(D => Button(D, DialogResult.Yes).PerformClick());
                // Yes then deletes both remaining markers, at distances 2 and 4.
                Click(1, 4, 501, 300);
                Assert.Empty(Xs());
            });
        }

        [Fact]
        public void CancelClearsThePendingObjectAndCloseOnlyHides()
        {
            Run(() =>
            {
                Reset();
                // Cancel leaves no pending object in VVTool.CurrentObject.
                Answer<DescriptionDialog>(D => D.CancelButton.PerformClick());
                Click(1, 0, 340, 300);
                Assert.Null(VVTool.CurrentObject);

                DescriptionDialog Closed = null;
                // Closing with the window button keeps the pending object and only hides the form,
                // so it is neither disposed nor visible, and nothing is saved.
                Answer<DescriptionDialog>(D => { Closed = D; D.Close(); });
                Click(1, 0, 340, 300);
                Assert.NotNull(VVTool.CurrentObject);
                Assert.False(Closed.IsDisposed || Closed.Visible);
                Assert.Empty(Features("Vead"));
            });
        }
    }
}
