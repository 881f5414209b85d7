// The rules and error paths that the jobs rest on.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using Xunit;
using static Visuaalviga.Tests.Harness;

namespace Visuaalviga.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Returns the field as the stub's FieldClass so a test can rename or retype it; a missing
        /// name gives index -1, and get_Field then throws.
        /// </summary>
        private static FieldClass Field(IFeatureLayer Layer, string Name)
        {
            return (FieldClass)Layer.FeatureClass.Fields.get_Field(Layer.FeatureClass.FindField(Name));
        }

        /// <summary>
        /// Clicks button 1 without modifiers and returns how many times the description dialog
        /// opened; by default it answers with Cancel, so nothing is saved.
        /// </summary>
        private static int Shown(double X, double Y, Action<DescriptionDialog> Act = null)
        {
            var Count = Answer<DescriptionDialog>(Act ?? (D => D.CancelButton.PerformClick()));
            Click(1, 0, X, Y);
            return Count();
        }

        [Fact]
        public void SavingOutsideAnEditSessionIsRefusedUnlessTheClassCanBypassIt()
        {
            Run(() =>
            {
                Reset();
                App.Editor.StopEditing();
                // The filter skips the description dialog, so only the warning form is counted.
                var Warned = Answer<Form>(F => F.Close(), F => !(F is DescriptionDialog));
                Shown(340, 300, D => D.AcceptButton.PerformClick());
                Assert.Equal(1, Warned());
                Assert.Empty(Features("Vead"));

                ((FeatureClass)Layer("Vead").FeatureClass).BypassEditSession = true;
                // With BypassEditSession set, the stub's CanBypassEditSession reports true, and
                // the same accepted dialog now saves one marker outside the session.
                Shown(340, 300, D => D.AcceptButton.PerformClick());
                Assert.Single(Features("Vead"));
            });
        }

        [Fact]
        public void AComboValueOutsideTheDomainStoresNothing()
        {
            Run(() =>
            {
                Reset();
                // A typed kind that is not one of the domain's names means no marker is stored.
                Shown(340, 300, D => { D.ErrKindCombo.Text = "Tundmatu"; D.AcceptButton.PerformClick(); });
                Assert.Empty(Features("Vead"));
            });
        }

        [Fact]
        public void AMarkerClassWithAMissingOrWrongFieldIsNotUsed()
        {
            // Each change spoils the Vead class in one way: a field renamed away, KLASS made
            // integer, OBJ_OID made small integer, or LEID without its domain; after each the
            // dialog must not open.
            Action<MapClass>[] Breaks =
            {
                Map => Field(Layer("Vead"), "KIRJELDUS").Name = "MUU",
                Map => Field(Layer("Vead"), "KLASS").Type = esriFieldType.esriFieldTypeInteger,
                Map => Field(Layer("Vead"), "OBJ_OID").Type = esriFieldType.esriFieldTypeSmallInteger,
                Map => Field(Layer("Vead"), "LEID").Domain = null,
            };
            Run(() =>
            {
                foreach (Action<MapClass> Break in Breaks)
                {
                    Reset(Break);
                    Assert.Equal(0, Shown(340, 300));
                }
                // ALAMLIIK as a 32-bit integer is still accepted, so the dialog opens once.
                Reset(Map => Field(Layer("Vead"), "ALAMLIIK").Type = esriFieldType.esriFieldTypeInteger);
                Assert.Equal(1, Shown(340, 300));
            });
        }

        [Fact]
        public void ADataLayerWithoutIDCodeOrGlobalIDIsSkipped()
        {
            // Each change takes away one thing the building layer must have: an ETAK_ID or KOOD
            // field by name, or a GLOBALID of GlobalID type; after each, the click at 340, 300
            // opens no dialog.
            Action<MapClass>[] Breaks =
            {
                Map => Field(Layer("Hooned"), "ETAK_ID").Name = "MUU",
                Map => Field(Layer("Hooned"), "KOOD").Name = "MUU",
                Map => Field(Layer("Hooned"), "GLOBALID").Type = esriFieldType.esriFieldTypeGUID,
            };
            Run(() =>
            {
                foreach (Action<MapClass> Break in Breaks)
                {
                    Reset(Break);
                    Assert.Equal(0, Shown(340, 300));
                }
            });
        }

        [Fact]
        public void TheToleranceDecidesWhatAClickHits()
        {
            Run(() =>
            {
                Reset();
                // With the ini tolerance of 5, a click at 454, 100 hits a feature and one at 456
                // does not.
                Assert.Equal(1, Shown(454, 100));
                Assert.Equal(0, Shown(456, 100));
                WithIni(Ini => Ini.Replace("Tolerance = 5", "Tolerance = 0"), () =>
                {
                    // At tolerance 0 a click at 451 misses, while the click at 340, 300 still
                    // finds a feature.
                    Assert.Equal(0, Shown(451, 100));
                    Assert.Equal(1, Shown(340, 300));
                });
            });
        }

        [Fact]
        public void ADataFeatureWithANullIDCodeOrTypeIsShownAndSavedAsNull()
        {
            Run(() =>
            {
                // Before the map is used, KOOD and TYYP of the last Postid feature are set to
                // null, which the stub's set_Value keeps as DBNull.
                Reset(Map => { foreach (string N in new[] { "KOOD", "TYYP" }) Features("Postid").Last().set_Value(Layer("Postid").FeatureClass.FindField(N), null); });
                string[] Labels = null;
                Shown(450, 100, D => { Labels = new[] { D.IDLabel.Text, D.CodeLabel.Text, D.TypeLabel.Text }; D.AcceptButton.PerformClick(); });
                // A null ID shows as NULL while a null code and type show empty, and all three are
                // saved as DBNull.
                Assert.Equal(new[] { "NULL", "", "" }, Labels);
                Assert.Equal(new[] { DBNull.Value, DBNull.Value, DBNull.Value }, new[] { "ETAK_ID", "KOOD", "TYYP" }.Select(N => Value(Features("Vead").Single(), N)));
            });
        }

        [Fact]
        public void RemovingTheErrorLayerTellsSoOnceAfterTheDocumentOpensAgain()
        {
            // With Verbose set to 1, removing Vead after the document opens again shows exactly
            // one form, and the tool stays enabled through Negatsioonid.
            Run(() => WithIni(Ini => Ini.Replace("Verbose = 0", "Verbose = 1"), () =>
            {
                MapClass Map = Reset();
                Doc.FireOpenDocument();
                var Messages = Answer<Form>(F => F.Close());
                Map.DeleteLayer(Layer("Vead"));
                Assert.Equal(1, Messages());
                Assert.True(Tool.Enabled);
            }));
        }

        [Fact]
        public void AColourThatIsNotThreeNumbersGivesTheDefault()
        {
            // ParseColour is private, so it is called through reflection with the text and the
            // default red, green and blue 1, 2 and 3.
            MethodInfo ParseColour = typeof(VVTool).GetMethod("ParseColour", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<string, int[]> Parse = S =>
            {
                IRgbColor C = (IRgbColor)ParseColour.Invoke(Tool, new object[] { S, 1, 2, 3 });
                return new[] { C.Red, C.Green, C.Blue };
            };
            // Run is called first, as in the other tests, before Tool is used.
            Run(() => { });
            Assert.Equal(new[] { 10, 20, 30 }, Parse("10 20 30"));
            // Two numbers, or words in place of numbers, both fall back to the defaults.
            Assert.Equal(new[] { 1, 2, 3 }, Parse("10 20"));
            Assert.Equal(new[] { 1, 2, 3 }, Parse("punane roheline sinine"));
        }

        [Fact]
        public void TheLayerListSortsNumbersAfterTextAndReverses()
        {
            Run(() =>
            {
                // The dialog is built and shown directly and filled with rows by hand, so sorting
                // is tested without a map click.
                LayerDialog Dialog = new LayerDialog(Tool);
                Dialog.Show();
                foreach (string ID in new[] { "10", "NULL", "9" })
                    Dialog.LayerList.Items.Add(new ListViewItem(new[] { "Postid", ID, "1" }));
                Func<string[]> IDs = () => Dialog.LayerList.Items.Cast<ListViewItem>().Select(I => I.SubItems[1].Text).ToArray();
                // The first click on column 1 sorts ascending, with NULL before the numbers and 9
                // before 10; the second reverses the order and marks the header with a down arrow.
                Raise(Dialog.LayerList, "OnColumnClick", new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "NULL", "9", "10" }, IDs());
                Raise(Dialog.LayerList, "OnColumnClick", new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "10", "9", "NULL" }, IDs());
                Assert.Equal("ID  ▼", Dialog.LayerList.Columns[1].Text);
                Dialog.Dispose();
            });
        }
    }
}
