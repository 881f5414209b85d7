/*
 * Adds an ArcMap tool that marks errors and negations as point features: a left click works with
 * the error class and a right click with the negation class, each found by its configured layer
 * name and checked for the configured fields. A plain click queries the other feature layers
 * around the point, lists the hits, flashes one and opens a description dialog. Modifier flags
 * instead delete nearby marker points, save a quick point at once, or describe a point with no
 * feature under it. SaveError then writes the point from CurrentObject, IsError and the dialog
 * fields, after OnCreate has read the ini file.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;
using System.Reflection;
using System.Threading;
using System.Collections.Specialized;
using System.Collections.Generic;

using ESRI.ArcGIS;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Editor;

namespace Visuaalviga
{
    /// <summary>
    /// Tool for marking errors and negations on the map.
    /// </summary>
    [Guid("9636f088-ee88-43c4-b5ea-63f1400242d1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Visuaalviga.VVTool")]
    public sealed partial class VVTool : BaseTool
    {
        #region Class Data

        #region DLL globals

        /// <summary>
        /// Set from the hook in OnCreate and used to find the editor extension; static, like the
        /// other fields marked so, and shared by every instance of the tool.
        /// </summary>
        private static IApplication AppRef = null;
        private static IMxDocument MxDoc = null;
        /// <summary>
        /// Map location of the current marker. OnAfterDraw draws it again after each redraw while
        /// it is non-null, and DeleteErrObject sets it to null to remove it.
        /// </summary>
        private static IPoint ShowPnt = null;
        /// <summary>
        /// Built once by SetupColours from the configuration and used for every marker drawn by
        /// this class.
        /// </summary>
        private static ISimpleMarkerSymbol ErrSymbol = null;
        /// <summary>
        /// Flash colour for FlashObject, parsed from the configuration with red as the fallback.
        /// </summary>
        private static IRgbColor FlashColourRGB = null;
        /// <summary>
        /// Set only at the end of a successful OnCreate. Until then each constructor call creates
        /// Conf and both description dialogs anew.
        /// </summary>
        private static bool InitDone = false;
        /// <summary>
        /// Chosen by the mouse button in OnMouseDown: true for button 1, false for button 2.
        /// SaveError uses it to choose between the error and negation class and their field maps.
        /// </summary>
        static private bool IsError;

        #region Module

        /// <summary>
        /// The object the open description dialog refers to; DescribeError sets it, SaveError reads
        /// it, and DeleteErrObject clears it.
        /// </summary>
        public static ObjInfo CurrentObject;

        #endregion

        #region FeatureClasses

        /// <summary>
        /// Marker classes found by TestLayersForErrClass. A null class makes OnMouseDown ignore the
        /// button that uses it.
        /// </summary>
        private static IFeatureClass ErrFC = null;
        private static IFeatureClass NegationFC = null;
        #endregion

        #endregion

        #region Dialogs and their values

        /// <summary>
        /// Filled from visuaalviga.ini in OnCreate; every layer name, field map, tolerance and
        /// symbol setting comes from here.
        /// </summary>
        private static Config Conf = null;
        /// <summary>
        /// Hits of the last click, keyed by "layer name:OID" and kept in insertion order, so index
        /// 0 is the same object as the first row of LayerDialog.LayerList.
        /// </summary>
        public OrderedDictionary ObjDict = null;
        /// <summary>
        /// Refreshed from MxDoc on each click and filled from the focus map when still null.
        /// </summary>
        private static IActiveView ActiveView = null;

        #region Dialogs

        public LayerDialog LayerDialog = null;
        /// <summary>
        /// Points at ErrorDescriptionDialog or NegationDescriptionDialog, whichever the last button
        /// chose; DescribeError, SaveError and DeleteErrObject all work through it.
        /// </summary>
        private static DescriptionDialog DescDialog = null;
        private static DescriptionDialog ErrorDescriptionDialog = null;
        private static DescriptionDialog NegationDescriptionDialog = null;
        /// <summary>
        /// Its Yes result deletes every point found by a deletion click and No deletes only the
        /// nearest ones.
        /// </summary>
        public DeleteQuestionDialog DeleteDialog = null;

        #endregion

        #endregion

        #endregion

        #region COM Registration Function(s)
        /// <summary>
        /// Called by COM registration; adds the tool to the ArcMap command category so it can be
        /// placed on a toolbar.
        /// </summary>
        [ComVisible(false)]
        [ComRegisterFunction]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Reverses RegisterFunction when the assembly is unregistered.
        /// </summary>
        [ComUnregisterFunction]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The tripled braces print literal braces around the GUID, giving the CLSID key in its
            // usual braced form.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);

        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }

        #endregion
        #endregion

        #region Constructor

        /// <summary>
        /// The tool captions and icons are set on every construction, while the configuration and
        /// description dialogs are created only while InitDone is false.
        /// </summary>
        public VVTool()
        {
            try
            {
                // The assembly version feeds the status message, so a version 1.2.3 reads "Vigade
                // märkija v. 1.2.3"; the revision part is left out.
                Version ver = Assembly.GetExecutingAssembly().GetName().Version;

                m_category = "QUADAZA"; //localizable text 
                m_caption = "Visuaalviga";  //localizable text 
                m_message = "Vigade märkija v. " + ver.Major + "." + ver.Minor + "." + ver.Build; //localizable text 
                m_toolTip = "Vigade märkija"; //localizable text 
                m_name = "Visuaalviga";   //unique id, non-localizable (e.g. "MyCategory_MyTool")       

                // Bitmap(Type, string) loads an embedded resource from the namespace of the type,
                // so the resource must be named after this class with a .bmp extension.
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new Bitmap(GetType(), bitmapResourceName);

                // Same lookup as the bitmap, for the cursor shown while the tool is active.
                string cursorResourceName = GetType().Name + ".cur";
                m_cursor = new System.Windows.Forms.Cursor(GetType(), cursorResourceName);

                if (!InitDone)
                {
                    Conf = new Config();
                    // ObjDict is created later by OnClick, so it stays null until the tool is
                    // picked.
                    ObjDict = null;

                    #region Create dialogs

                    // Both description dialogs receive this instance so they can call back into
                    // it.
                    ErrorDescriptionDialog = new DescriptionDialog(this);
                    ErrorDescriptionDialog.Text = "Vea kirjeldus";

                    NegationDescriptionDialog = new DescriptionDialog(this);
                    NegationDescriptionDialog.Text = "Negatsiooni kirjeldus";

                    // Errors are the default until a right click switches to the negation dialog.
                    DescDialog = ErrorDescriptionDialog;

                    #endregion
                }

                // LayerDialog and DeleteDialog belong to each instance, unlike the shared
                // description dialogs.
                LayerDialog = new LayerDialog(this);
                DeleteDialog = new DeleteQuestionDialog();
            }
            catch (Exception Ex)
            {
                // Failures go through HandleException, which shows them only when Conf.Verbose is
                // set.
                HandleException(Ex);
            }
        }

        #endregion

        #region Overriden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object Hook)
        {
            try
            {
                Assembly a = Assembly.GetExecutingAssembly();

                // The hook is the host application; its document gives MxDoc, on which the layer
                // lookups and drawing rely.
                AppRef = Hook as IApplication;
                MxDoc = (IMxDocument)AppRef.Document;

                CurrentObject = null;

                //Disable if it is not ArcMap
                if (Hook is IMxApplication)
                    m_enabled = true;
                else
                    m_enabled = false;

                // The ini file is looked for beside the assembly, not in the working directory.
                string dir = System.IO.Path.GetDirectoryName(a.Location);
                string iniFilePath = System.IO.Path.Combine(dir, "visuaalviga.ini");

                try
                {
                    // A config that cannot be read disables the tool and returns early, so the
                    // events, colours and InitDone are left unset and the next OnCreate tries
                    // again.
                    Conf.ReadConfig(iniFilePath);
                }
                catch (Exception)
                {
                    m_enabled = false;
                    return;
                }

                // Event hookup and symbol setup run once per process; a second OnCreate only
                // refreshes AppRef, MxDoc and the enabled flag.
                if (!InitDone)
                {
                    InitDocumentEvents();
                    InitActiveViewEvents();

                    SetupColours();
                    InitDone = true;
                }
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            try
            {
                // OnMouseDown calls ObjDict.Clear, so the dictionary is created here when the tool
                // is picked.
                if (ObjDict == null)
                    ObjDict = new OrderedDictionary();

                // Clears any marker or open dialog left from an earlier use before the first
                // click.
                DeleteErrObject();

            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        /// <summary>
        /// Occurs when this tool is the current tool and a context menu is about to be displayed
        /// </summary>
        public override bool OnContextMenu(int X, int Y)
        {
            // Returning true tells the host the context menu was handled, so no default menu
            // appears and the right button stays free for negations.
            return true;
        }

        /// <summary>
        /// Occurs when the mouse is pressed while this tool is the active tool
        /// </summary>
        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            // A Ctrl+click deletes inside an edit operation, which the catch below aborts.
            bool EditActive = false;
            // Declared outside the try so the catch can abort an edit operation started by the
            // deletion branch.
            IEditor Editor = null;

            try
            {
                // We accept only left and right button clicks

                IFeatureClass SrchFC = null;

                // Button 2 chooses the negation class and dialog, button 1 the error class and
                // dialog. Any other button, or a missing class for the chosen one, ends the click
                // with no change.
                if (Button == 2)
                {
                    IsError = false;
                    DescDialog = NegationDescriptionDialog;
                    SrchFC = NegationFC;

                    if (NegationFC == null) return;
                }
                else if (Button == 1)
                {
                    SrchFC = ErrFC;
                    DescDialog = ErrorDescriptionDialog;
                    IsError = true;

                    if (ErrFC == null) return;
                }
                else
                    return;

                ActiveView = MxDoc.ActiveView;
                // Screen pixels are turned into map coordinates of the active view; every query
                // and saved point below uses this point.
                IPoint ClickedPnt = ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);

                // If clicked far from the surrounding map
                if (ClickedPnt == null)
                {
                    DeleteErrObject();
                    return;
                }

                // Z is set to zero so the point can be used against classes with or without Z.
                ClickedPnt.Z = 0;

                // Results of the previous click are dropped before any branch below adds new ones.
                ObjDict.Clear();
                LayerDialog.LayerList.Items.Clear();

                long NumFeat;

                // Delete near error points if ctrl is pressed
                if ((Shift & 4) == 4)
                {
                    // The modifier flags are tested in a fixed order: flag 4 first, then 1, then
                    // 2. With Shift = 5, for example, only this deletion branch runs. The search
                    // is in the marker class chosen by the button, not in the data layers.
                    IFeatureCursor FCursor = SpatialQuery(SrchFC, ClickedPnt, Conf.Tolerance, out NumFeat);
                    IFeature Feat = null;

                    if (FCursor == null) return;

                    // As in SaveError, a class that cannot bypass an edit session is changed only
                    // inside an edit operation, so the deletion is one undo step.
                    UID EditorUID = new UIDClass();
                    EditorUID.Value = "esriEditor.Editor";
                    Editor = (IEditor)AppRef.FindExtensionByCLSID(EditorUID);
                    // A class that cannot bypass an edit session is only changed inside an edit
                    // operation and needs an active edit session.
                    EditActive = !((IObjectClassInfo2)SrchFC).CanBypassEditSession();

                    if (EditActive && Editor.EditState != esriEditState.esriStateEditing)
                    {
                        MessageBox.Show("Punktide kustutamiseks alusta redigeerimissessiooni!", "Visuaalviga", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (EditActive)
                        Editor.StartOperation();

                    // Found one - delete it. Found many - ask the user
                    if (NumFeat == 1)
                    {
                        // A single hit is deleted with no question.
                        Feat = FCursor.NextFeature();
                        Feat.Delete();
                    }
                    else if (NumFeat > 1)
                    {
                        // Show all red errors
                        ActiveView.ScreenDisplay.Invalidate(null, true, (short)esriScreenCache.esriAllScreenCaches);
                        // The screen is redrawn before the marker is drawn so that earlier markers
                        // vanish and all existing points show.
                        ActiveView.ScreenDisplay.UpdateWindow();

                        ShowPnt = ClickedPnt;
                        // Drawing to the window's device context with no cache puts the marker
                        // straight on screen without changing the cached map.
                        ActiveView.ScreenDisplay.StartDrawing(ActiveView.ScreenDisplay.hDC, (short)esriScreenCache.esriNoScreenCache);
                        ActiveView.ScreenDisplay.SetSymbol(ErrSymbol as ISymbol);
                        ActiveView.ScreenDisplay.DrawPoint(ShowPnt);
                        ActiveView.ScreenDisplay.FinishDrawing();

                        // The count in the message comes from the FeatureCount made by
                        // SpatialQuery.
                        DeleteDialog.MsgLabel.Text = string.Format("Osutatud asukoha ümbruses on {0} punkti.\nMillised neist tuleb kustutada?", NumFeat);
                        DialogResult Res = DeleteDialog.ShowDialog();

                        if (Res == DialogResult.Yes) // All
                        {
                            while ((Feat = FCursor.NextFeature()) != null)
                                Feat.Delete();
                        }
                        else if (Res == DialogResult.No) // Nearest
                        {
                            // Start value for the minimum search; any real distance in map units
                            // is expected to be smaller.
                            double MinDistance = 99999999;
                            double Distance;

                            List<KeyValuePair<double, IFeature>> List = new List<KeyValuePair<double, IFeature>>();

                            while ((Feat = FCursor.NextFeature()) != null)
                            {
                                // Distance is measured from the lower left corner of each
                                // feature's envelope, which for a point is the point itself.
                                double Dx = Feat.Shape.Envelope.LowerLeft.X - ClickedPnt.X;
                                double Dy = Feat.Shape.Envelope.LowerLeft.Y - ClickedPnt.Y;
                                Distance = Math.Sqrt(Dx * Dx + Dy * Dy);
                                KeyValuePair<double, IFeature> P = new KeyValuePair<double, IFeature>(Distance, Feat);

                                // All features are kept in the list because the minimum is known
                                // only after the cursor is read to the end. This works because
                                // SpatialQuery asks for a non-recycling cursor, so each stored
                                // feature stays valid.
                                List.Add(P);

                                if (Distance < MinDistance) MinDistance = Distance;
                            }

                            // Every feature within 0.0001 of the minimum is deleted, so ties are
                            // all removed: distances 2.0, 2.00005 and 3.5 give a minimum of 2.0
                            // and delete the first two.
                            foreach (KeyValuePair<double,IFeature> P in List)
                            {
                                // Due to calculation inaccuracies don't compare using equals
                                if (Math.Abs(P.Key - MinDistance) < 0.00010)
                                    P.Value.Delete();
                            }                            
                        }
                    }

                    // Any other dialog result deletes nothing, and the operation is still stopped
                    // so it is not left open.
                    if (EditActive) Editor.StopOperation("Veapunktide kustutamine");
                    // The host's cursors are COM objects that hold data source resources until released.
                    if (Marshal.IsComObject(FCursor)) Marshal.ReleaseComObject(FCursor);
                    
                    // Clears the marker and hides the dialogs once the deletion is done.
                    DeleteErrObject();
                    

                    return;
                }

                // Save point if shift is pressed
                if ((Shift & 1) == 1)
                {
                    // Flag 1 saves at once: the object has no feature, so SaveError writes only
                    // the location, time, login name and the fixed class value.
                    ObjInfo ErrObj = new ObjInfo();
                    ErrObj.Missing = true;
                    ErrObj.FastSave = true;
                    ErrObj.ID = null;
                    ErrObj.OID = 0; // we don't know
                    ErrObj.Location = ClickedPnt;

                    // SaveError reads CurrentObject, so it must be set before the call.
                    CurrentObject = ErrObj;
                    SaveError();

                    return;
                }

                if ((Shift & 2) == 2)
                {
                    // Flag 2 describes a point with no feature: OID 0 gives the key "0", and the
                    // class name is typed into the dialog's text box instead of shown as a label.
                    ObjInfo ErrObj = new ObjInfo();
                    ErrObj.Missing = true;
                    ErrObj.FastSave = false;
                    ErrObj.ID = null;
                    ErrObj.OID = 0;
                    ErrObj.Location = ClickedPnt;
                    ObjDict.Add(ErrObj.OID.ToString(), ErrObj);

                    // Redraws the view first so only the new marker shows.
                    ActiveView.ScreenDisplay.Invalidate(null, true, (short)esriScreenCache.esriAllScreenCaches);
                    ActiveView.ScreenDisplay.UpdateWindow();

                    ShowPnt = ClickedPnt;
                    ActiveView.ScreenDisplay.StartDrawing(ActiveView.ScreenDisplay.hDC, (short)esriScreenCache.esriNoScreenCache);
                    ActiveView.ScreenDisplay.SetSymbol(ErrSymbol as ISymbol);
                    ActiveView.ScreenDisplay.DrawPoint(ShowPnt);
                    ActiveView.ScreenDisplay.FinishDrawing();

                    // DescribeError shows the dialog modally, so the click handler waits here
                    // until the dialog closes.
                    DescribeError(ErrObj);
                    
                    return;
                }

                UID UID = new UIDClass();
                UID.Value = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";
                // The layer enumeration is filtered by the given UID, and the second argument true
                // makes it walk into group layers too.
                IEnumLayer Layers = MxDoc.FocusMap.get_Layers(UID, true);
                Layers.Reset();

                // Maps each layer name to its hit count, and only for layers that had hits.
                Hashtable HitLayers = new Hashtable();
                IFeatureLayer FeatureLayer = null;

                // For all visible vector layers
                while ((FeatureLayer = (IFeatureLayer)Layers.Next()) != null)
                {
                    // Skip error and negation layers!
                    if (FeatureLayer.Name.ToUpper() == Conf.ErrorLayer ||
                        FeatureLayer.Name.ToUpper() == Conf.NegationLayer)
                        continue;

                    // The layer names are upper-cased before being compared with the configured
                    // names, so a match needs those settings in upper case.
                    IFeatureClass FC = FeatureLayer.FeatureClass;
                    
                    // Do we query all layers or only the visible ones
                    if (!Conf.AllLayers)
                    {
                        if (!FeatureLayer.Visible)
                            continue;
                    }

                    // Test if the feature class has the required fields (ID, Code etc.).
                    int IDIndex;
                    int CodeIndex;
                    int TypeIndex;
                    int SubTypeIndex;
                    int GlobalIDIndex;
                    // Layers without the ID field, code field or a GlobalID field are skipped;
                    // TestFeatureClass reports them when Verbose is set.
                    if (!TestFeatureClass(FC, out IDIndex, out CodeIndex, out TypeIndex, out SubTypeIndex, out GlobalIDIndex))
                        continue;

                    // Filter the feature class with the given method

                    // Currently the filter is only spatial (all objects at the clicked location)

                    IFeatureCursor FCursor = SpatialQuery(FC, ClickedPnt, Conf.Tolerance, out NumFeat);
                    // HitLayers records only layers that produced at least one hit. Its Count is
                    // the number of layers hit, not the number of features.
                    if (NumFeat > 0) 
                        HitLayers.Add(FeatureLayer.Name, NumFeat);

                    // Process the query results
                    IFeature Feat = null;
                    // Each hit becomes an ObjInfo in ObjDict and a row in the layer list, both in
                    // the same order.
                    while ((Feat = FCursor.NextFeature()) != null)
                    {
                        ObjInfo Obj = new ObjInfo();
                        Obj.Missing = false;
                        Obj.FastSave = false;
                        // A null ID is kept as null and shown as "NULL"; a null code, type or
                        // subtype is kept as null and shown empty.
                        object IDValue = Feat.get_Value(IDIndex);
                        // A non-null ID is stored as a 64-bit number and a code as a 32-bit
                        // number.
                        Obj.ID = Convert.IsDBNull(IDValue) ? (long?)null : Convert.ToInt64(IDValue);
                        Obj.OID = Feat.OID;
                        Obj.ClassName = FeatureLayer.Name;
                        object CodeValue = Feat.get_Value(CodeIndex);
                        Obj.Code = Convert.IsDBNull(CodeValue) ? (int?)null : Convert.ToInt32(CodeValue);
                        Obj.GlobalID = new UIDClass();
                        // The GlobalID value is wrapped in a UID object, which SaveError writes to
                        // the marker's globalid field.
                        Obj.GlobalID.Value = Feat.get_Value(GlobalIDIndex);

                        // The type and subtype fields are optional; an index of -1 from
                        // TestFeatureClass means the class lacks them.
                        if (TypeIndex != -1 && !Convert.IsDBNull(Feat.get_Value(TypeIndex)))
                            Obj.ObjType = Convert.ToInt32(Feat.get_Value(TypeIndex));
                        else
                            Obj.ObjType = null;

                        if (SubTypeIndex != -1 && !Convert.IsDBNull(Feat.get_Value(SubTypeIndex)))
                            Obj.SubType = Convert.ToInt32(Feat.get_Value(SubTypeIndex));
                        else
                            Obj.SubType = null;

                        // Every hit stores the click location, not its own shape, so the saved
                        // marker sits where the user clicked.
                        Obj.Location = ClickedPnt;

                        // OIDs are unique only within one class, so the key holds the layer name
                        // too. The list item carries the same key as its Name.
                        string Key = FeatureLayer.Name + ":" + Obj.OID;
                        ObjDict.Add(Key, Obj);

                        // Show the query results into the list
                        ListViewItem LItem;

                        LItem = new ListViewItem(FeatureLayer.Name);
                        LItem.Name = Key;

                        if (Obj.ID == null)
                            LItem.SubItems.Add("NULL");
                        else
                            LItem.SubItems.Add(Obj.ID.ToString());

                        LItem.SubItems.Add(Obj.OID.ToString());
                        LayerDialog.LayerList.Items.Add(LItem);
                    }
                    // The cursor is released at the end of each layer so the data source resources
                    // are freed before the next query.
                    if (Marshal.IsComObject(FCursor)) Marshal.ReleaseComObject(FCursor);
                } // All Layers

                // Show to the user where was the last click
                ActiveView.ScreenDisplay.Invalidate(null, true, (short)esriScreenCache.esriAllScreenCaches);

                // The marker is drawn only when some layer had hits; otherwise DeleteErrObject
                // clears the screen and hides any open dialog.
                if (HitLayers.Count > 0)
                {
                    ShowPnt = ClickedPnt;
                    ActiveView.ScreenDisplay.StartDrawing(ActiveView.ScreenDisplay.hDC, (short)esriScreenCache.esriNoScreenCache);
                    ActiveView.ScreenDisplay.SetSymbol(ErrSymbol as ISymbol);
                    ActiveView.ScreenDisplay.DrawPoint(ShowPnt);
                    ActiveView.ScreenDisplay.FinishDrawing();
                }
                else
                    DeleteErrObject();

                // Flash all found objects if only one was found
                if (HitLayers.Count == 1)
                {
                    // HitLayers has exactly one entry here, so this loop runs once. A single hit
                    // in a single layer goes straight to the description dialog. Several hits in
                    // one layer go through the selection list.
                    foreach (long NumHits in HitLayers.Values)
                    {
                        if (NumHits == 1)
                        {
                            // ObjDict[0] is the only hit, so it is described directly;
                            // DescribeError also flashes it.
                            DescribeError((ObjInfo)(ObjDict[0]));
                        }
                        else
                        {
                            // Selecting the first row and flashing the same object keeps the list
                            // and the map in step; the dialog opens modally only if not already
                            // shown.
                            LayerDialog.LayerList.Items[0].Selected = true;
                            FlashObject((ObjInfo)ObjDict[0]);
                            if (!LayerDialog.Visible)
                                LayerDialog.ShowDialog();
                        }
                    }
                }
                else if (HitLayers.Count > 1)
                {
                    // With hits in several layers the user always picks from the list, starting
                    // with the first hit.
                    LayerDialog.LayerList.Items[0].Selected = true;
                    FlashObject((ObjInfo)ObjDict[0]);
                    if (!LayerDialog.Visible)
                        LayerDialog.ShowDialog();
                }

            }
            catch (Exception Ex)
            {
                // Only the deletion branch sets EditActive, so only its open operation is aborted
                // here.
                if (EditActive)
                    Editor.AbortOperation();

                HandleException(Ex);
            }
        }

        /// <summary>
        /// Occurs when this tool is deactivated
        /// </summary>
        public override bool Deactivate()
        {
            try
            {
                // Removes the marker and hides the dialogs when another tool is chosen; returning
                // true lets the tool be deactivated.
                DeleteErrObject();
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }

            return true;
        }
        #endregion

        #region Document and ActiveView Events

        #region MxDocumentEvents

        private void OnNewDocument()
        {
            try
            {
                // A new document has none of the marker layers, so the tool is disabled and both
                // classes are dropped until a layer is added.
                DeleteErrObject();

                m_enabled = false;

                ErrFC = null;
                NegationFC = null;
                // Errors are the default again, matching the dialog chosen in the constructor.
                IsError = true;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        private void OnCloseDocument()
        {
            try
            {
                // Same reset as OnNewDocument, without redrawing the view.
                m_enabled = false;
                ErrFC = null;
                NegationFC = null;
                IsError = true;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        private void OnOpenDocument()
        {
            try
            {
                // The active view of the new document is taken here, and the view events are set
                // up again for it.
                ActiveView = MxDoc.FocusMap as IActiveView;
                InitActiveViewEvents();

                IMap MxMap = MxDoc.FocusMap; // selected data frame in the map!

                // With no layers the classes and the enabled flag are left as they were.
                if (MxMap.LayerCount > 0)
                {
                    // Search for the feature classes for marking errors and negation

                    if (!TestLayersForErrClass(out ErrFC, Conf.ErrorLayer, ErrorDescriptionDialog, Conf.ErrFields))
                        ErrorMsg("Ei leia andmekihti vigade märkimiseks ({0})!", Conf.ErrorLayer);

                    // Each missing class is reported on its own, so a document can use just one of
                    // them.
                    if (!TestLayersForErrClass(out NegationFC, Conf.NegationLayer, NegationDescriptionDialog, Conf.NegationFields))
                        ErrorMsg("Ei leia andmekihti negatsioonide märkimiseks ({0})!", Conf.NegationLayer);

                    // Each TestLayersForErrClass call resets m_enabled, so it is set here from
                    // both results.
                    m_enabled = ErrFC != null || NegationFC != null;
                }
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        #endregion

        #region MxActiveViewEvents

        private void OnActiveViewChanged()
        {
        }

        private void OnAfterDraw(IDisplay Display, esriViewDrawPhase Phase)
        {
            try
            {
                // The marker is drawn in every other drawing phase, so it appears again after the
                // map refreshes.
                if (Phase == esriViewDrawPhase.esriViewGraphics) return;
                // DeleteErrObject sets ShowPnt to null, which stops this redraw.
                if (ShowPnt == null) return;

                Display.SetSymbol(ErrSymbol as ISymbol);
                Display.DrawPoint(ShowPnt);
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        private void OnFocusMapChanged()
        {

        }

        #endregion

        #region MapEvents

        private void OnItemAdded(object Item)
        {
            try
            {
                // Only an added layer is checked; other items are ignored.
                if (!(Item is ILayer))
                    return;

                // Any added layer may be the error or negation layer, so both lookups run again.
                // Each lookup resets m_enabled, so it is set from both results afterwards.
                TestLayersForErrClass(out ErrFC, Conf.ErrorLayer, ErrorDescriptionDialog, Conf.ErrFields);
                TestLayersForErrClass(out NegationFC, Conf.NegationLayer, NegationDescriptionDialog, Conf.NegationFields);
                m_enabled = ErrFC != null || NegationFC != null;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        private void OnItemDeleted(object Item)
        {
            try
            {
                // Only a deleted layer is checked; other items are ignored.
                if (!(Item is ILayer))
                    return;

                // Test only feature layers - do not test again if the item is group layer
                if (((ILayer)Item).Name.ToUpper() == Conf.ErrorLayer && Item is IFeatureLayer)
                {
                    // Only a removed feature layer with the configured name starts a new search,
                    // since another layer of the same name may still be in the map.
                    TestLayersForErrClass(out ErrFC, Conf.ErrorLayer, ErrorDescriptionDialog, Conf.ErrFields);
                    if (ErrFC == null)
                        ErrorMsg("Vigade märkimise kiht {0} eemaldati.", Conf.ErrorLayer);
                }

                // Same check for the negation layer; both tests run when a layer matches both
                // names.
                if (((ILayer)Item).Name.ToUpper() == Conf.NegationLayer && Item is IFeatureLayer)
                {
                    TestLayersForErrClass(out NegationFC, Conf.NegationLayer, NegationDescriptionDialog, Conf.NegationFields);
                    if (NegationFC == null)
                        ErrorMsg("Negatsioonide märkimise kiht {0} eemaldati.", Conf.NegationLayer);
                }

                // Recomputed from both classes because each search resets m_enabled.
                m_enabled = ErrFC != null || NegationFC != null;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        private void OnItemReordered(object Item, int ToIndex)
        {
            try
            {
                // A reorder can change which layer of a given name is met first, so both searches
                // are repeated.
                TestLayersForErrClass(out ErrFC, Conf.ErrorLayer, ErrorDescriptionDialog, Conf.ErrFields);
                TestLayersForErrClass(out NegationFC, Conf.NegationLayer, NegationDescriptionDialog, Conf.NegationFields);
                m_enabled = ErrFC != null || NegationFC != null;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }

        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Finds the first layer in the focus map whose upper-cased name equals LayerName and whose
        /// class passes TestOutClass, then fills the dialog's three combo boxes from that class. It
        /// returns false with FC null when nothing fits, and as a side effect clears the marker and
        /// sets m_enabled.
        /// </summary>
        private bool TestLayersForErrClass(out IFeatureClass FC, string LayerName, DescriptionDialog Dialog, Dictionary<string, FieldDef> Fields)
        {
            try
            {
                // Clears the marker and dialogs, since the class they refer to may change.
                DeleteErrObject();

                m_enabled = false;

                FC = null;

                IMap MxMap = MxDoc.FocusMap; // selected data frame in the map!

                if (MxMap.LayerCount == 0)
                    return false;

                UID UID = new UIDClass();
                UID.Value = "{40A9E885-5533-11D0-98BE-00805F7CED21}";
                // The second argument true walks into group layers as well.
                IEnumLayer ELayer = MxMap.get_Layers(UID, true);
                ELayer.Reset();

                for (ILayer Layer = ELayer.Next(); Layer != null; Layer = ELayer.Next())
                {
                    if (Layer.Name.ToUpper() == LayerName) // only our errors
                    {
                        // A layer with the right name that is not a feature layer fails this cast;
                        // the catch then returns false.
                        IFeatureLayer FeatureLayer = (IFeatureLayer)Layer; // try if it is a feature layer?							
                        // TestOutClass also stores the field indexes in Fields, which SaveError
                        // later uses.
                        if (TestOutClass(FeatureLayer.FeatureClass, Fields))
                        {
                            m_enabled = true;

                            FC = FeatureLayer.FeatureClass;

                            // Fill the combo boxes with error domains from the target feature class
                            FillDomainCombo(Dialog.ErrModeCombo, FC, Fields, "leid");
                            FillDomainCombo(Dialog.ErrKindCombo, FC, Fields, "liik");
                            FillDomainCombo(Dialog.ErrAfterCombo, FC, Fields, "tegevus");

                            return true;
                        }
                        else
                        {
                            // A failing layer does not end the search; a later layer of the same
                            // name can still pass.
                            m_enabled = false;
                        }
                    } // data layer found
                } // layers

                FC = null;
                return false;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
                // An out parameter must be set on every path, the catch included.
                FC = null;
                return false;
            }
        }

        /// <summary>
        /// Remove flash and other drawings from the screen and reset the selected object.
        /// </summary>
        public void DeleteErrObject()
        {
            try
            {
                if (ActiveView == null)
                    ActiveView = MxDoc.FocusMap as IActiveView;

                // All screen caches are invalidated so the next refresh redraws the map without
                // the drawn marker.
                ActiveView.ScreenDisplay.Invalidate(null, true, (short)esriScreenCache.esriAllScreenCaches);

                CurrentObject = null;
                // ShowPnt is cleared before UpdateWindow so any redraw that follows has no marker
                // to draw.
                ShowPnt = null;

                // Short pause before the dialogs are hidden and the window is refreshed.
                Thread.Sleep(50);

                if (LayerDialog.Visible)
                    LayerDialog.Hide();

                // Only the dialog chosen by the last button is hidden; the other one is not
                // touched.
                if (DescDialog.Visible)
                    DescDialog.Hide();

                // Forces the repaint now instead of waiting for the next window message.
                ActiveView.ScreenDisplay.UpdateWindow();
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        /// <summary>
        /// Show the description dialog for the given object.
        /// </summary>
        public void DescribeError(ObjInfo Obj)
        {
            try
            {
                // SaveError and FlashErrObject work on CurrentObject, so it is set before the
                // dialog opens.
                CurrentObject = Obj;

                // Coordinates are shown with two decimals, so X 654321.456 is shown as "X:
                // 654321.46".
                DescDialog.PositionLabel.Text = string.Format("X: {0:0.00}    Y: {1:0.00}", Obj.Location.X, Obj.Location.Y);

                if (Obj.Missing)
                {
                    // For an object with no feature the class name becomes an editable text box.
                    // SaveError checks which of the two is visible to pick the class value.
                    DescDialog.FeatureClassLabel.Visible = false;
                    DescDialog.FeatureClassText.Visible = true;
                    DescDialog.FeatureClassText.Text = "";

                    DescDialog.CodeLabel.Text = "";
                    DescDialog.GlobalIDLabel.Text = "";
                    DescDialog.OIDLabel.Text = "";
                    DescDialog.IDLabel.Text = "";
                    // There is no feature to flash, so the flash button is disabled.
                    DescDialog.FlashButton.Enabled = false;
                }
                else
                {
                    DescDialog.FeatureClassLabel.Text = Obj.ClassName;
                    DescDialog.FeatureClassLabel.Visible = true;
                    DescDialog.FeatureClassText.Visible = false;

                    // A null code is a Nullable with no value, whose ToString returns an empty
                    // string.
                    DescDialog.CodeLabel.Text = Obj.Code.ToString();
                    DescDialog.GlobalIDLabel.Text = Obj.GlobalID.Value.ToString();
                    DescDialog.OIDLabel.Text = Obj.OID.ToString();
                    
                    if (Obj.ID == null)
                        DescDialog.IDLabel.Text = "NULL";
                    else
                        DescDialog.IDLabel.Text = Obj.ID.ToString();
                    DescDialog.FlashButton.Enabled = true;

                    // The feature is flashed before the modal dialog opens so the user sees which
                    // one is meant.
                    FlashErrObject();
                }

                if (Obj.ObjType == null)
                    DescDialog.TypeLabel.Text = "";
                else
                    DescDialog.TypeLabel.Text = Obj.ObjType.ToString();

                if (Obj.SubType == null)
                    DescDialog.SubTypeLabel.Text = "";
                else
                    DescDialog.SubTypeLabel.Text = Obj.SubType.ToString();

                // The description text is cleared for each object so an older text is not saved by
                // mistake.
                DescDialog.DescriptionText.Text = "";

                // ShowDialog is modal and blocks until the dialog closes.
                if (!DescDialog.Visible)
                    DescDialog.ShowDialog();
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        /// <summary>
        /// Writes one marker point for CurrentObject into the error or negation class chosen by
        /// IsError, with the field indexes set earlier by TestOutClass. It works inside an edit
        /// operation when the class cannot bypass an edit session, and always ends by clearing the
        /// marker, unless no edit session is running or an exception occurs.
        /// </summary>
        public void SaveError()
        {
            IFeature NewMarkerFea = null;
            IGeometryDef Gdef = null;
            IField Fld;
            IPoint NewMarkerPoint = null;
            bool EditActive = false;
            IEditor Editor = null;
            IFeatureClass FC;
            Dictionary<string, FieldDef> Fields;

            // IsError keeps the value set by the last click, which chose the dialog as well.
            if (IsError)
            {
                FC = ErrFC;
                Fields = Conf.ErrFields;
            }
            else
            {
                FC = NegationFC;
                Fields = Conf.NegationFields;
            }

            try
            {
                // No trivial and ignorable error condition as this may cause parallel error messages at the user
                if (CurrentObject == null)
                {
                    ErrorMsg("Ei leia salvestatavat objekti!");
                    DeleteErrObject();
                    return;
                }
                
                // The geometry definition of the shape field tells whether the new point needs Z.
                Fld = FC.Fields.get_Field(FC.FindField(FC.ShapeFieldName));

                Gdef = Fld.GeometryDef;

                // A class with Z gets a new Z-aware point with Z 0. The other branch reuses the
                // clicked point itself and turns Z awareness off on it.
                if (Gdef.HasZ)
                {
                    NewMarkerPoint = new PointClass();
                    NewMarkerPoint.X = CurrentObject.Location.X;
                    NewMarkerPoint.Y = CurrentObject.Location.Y;
                    NewMarkerPoint.Z = 0;
                    ((IZAware)NewMarkerPoint).ZAware = true;
                }
                else
                {
                    NewMarkerPoint = CurrentObject.Location;
                    ((IZAware)NewMarkerPoint).ZAware = false;
                }

                // Start an edit operation (does not modify the target featureclass, just manages the editing)
                UID EditorUID = new UIDClass();
                EditorUID.Value = "esriEditor.Editor";
                Editor = (IEditor)AppRef.FindExtensionByCLSID(EditorUID);

                // A class that can bypass an edit session is written directly and its changes
                // cannot be undone; otherwise an edit session must already be running.
                if (((IObjectClassInfo2)FC).CanBypassEditSession())
                    EditActive = false;
                else
                {
                    EditActive = true; // Editing enabled for edit sessions only

                    // Require editing for saving error points
                    if (Editor.EditState != esriEditState.esriStateEditing)
                    {
                        MessageBox.Show("Punktide märkimiseks alusta redigeerimissessiooni!", "Visuaalviga", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                if (EditActive)
                    Editor.StartOperation();

                // CreateFeature creates the row at once; the abort or delete calls below remove it
                // again when a domain value fails.
                NewMarkerFea = FC.CreateFeature();

                // If the feature is in a subtype feature class, need to set the default subtype
                if (((ISubtypes)FC).HasSubtype)
                    ((IRowSubtypes)NewMarkerFea).SubtypeCode = ((ISubtypes)FC).DefaultSubtypeCode;

                // Set the default values for all fields
                ((IRowSubtypes)NewMarkerFea).InitDefaultValues();

                // Fill all new data (except domain fields as they have already default values)
                NewMarkerFea.Shape = NewMarkerPoint;

                // DateTime.Now is local machine time.
                NewMarkerFea.set_Value(Fields["aeg"].Index, DateTime.Now);

                // Strip (possible) domain from the login name

                string LoginName = WindowsIdentity.GetCurrent().Name;
                string[] LoginNameBits;

                // The domain part of the login name is removed: "DOMAIN\name" gives "name", and a
                // name with no backslash is kept as it is.
                LoginNameBits = LoginName.Split(new char [] { '\\' });

                if (LoginNameBits.Length == 1)
                    LoginName = LoginNameBits[0];
                else
                    LoginName = LoginNameBits[1];

                NewMarkerFea.set_Value(Fields["nimi"].Index, LoginName);

                // Fast save for mouse down + shift
                if (CurrentObject.FastSave)
                {
                    // A quick point gets only the fixed class value; the ID, code and domain
                    // fields keep their default values.
                    NewMarkerFea.set_Value(Fields["klass"].Index, "kiirpunkt");
                }
                else
                {
                    // A visible label means the object came from a feature, so the layer name is
                    // used; otherwise the text typed into the dialog is used.
                    if (DescDialog.FeatureClassLabel.Visible)
                        NewMarkerFea.set_Value(Fields["klass"].Index, CurrentObject.ClassName);
                    else
                        NewMarkerFea.set_Value(Fields["klass"].Index, DescDialog.FeatureClassText.Text);

                    // We put the ID to the feature in its class (for quick lookup)
                    NewMarkerFea.set_Value(Fields["id"].Index, CurrentObject.ID);
                    // The OID is 0 for a point with no feature, as set in OnMouseDown.
                    NewMarkerFea.set_Value(Fields["oid"].Index, CurrentObject.OID);

                    if (!CurrentObject.Missing)
                    {
                        // The GlobalID is written only for a real feature; it is a UID object
                        // wrapping the source feature's value.
                        if (CurrentObject.GlobalID != null)
                            NewMarkerFea.set_Value(Fields["globalid"].Index, CurrentObject.GlobalID);
                    }

                    // A null code or ID is passed as null; SubType and ObjType are written only
                    // when present.
                    NewMarkerFea.set_Value(Fields["kood"].Index, CurrentObject.Code);

                    if (CurrentObject.SubType != null)
                        NewMarkerFea.set_Value(Fields["alamliik"].Index, CurrentObject.SubType);

                    if (CurrentObject.ObjType != null)
                        NewMarkerFea.set_Value(Fields["tyyp"].Index, CurrentObject.ObjType);

                    // The free text from the dialog is stored as it is, including an empty string.
                    NewMarkerFea.set_Value(Fields["kirjeldus"].Index, DescDialog.DescriptionText.Text);

                    //
                    // Filling the domain fields of the new marker
                    //

                    if (!SetDomainValue(NewMarkerFea, Fields["leid"].Index, DescDialog.ErrModeCombo.Text))
                    {
                        // A name missing from the domain stops the save: inside an edit operation
                        // the abort undoes the new row, and otherwise the row is deleted at once.
                        ErrorMsg("Väärtus {0} pole atribuudi {1} lubatud väärtuste loendis.", DescDialog.ErrModeCombo.Text, Fields["leid"].Name);
                        if (EditActive) Editor.AbortOperation();
                        else NewMarkerFea.Delete();
                        DeleteErrObject();
                        return;
                    }

                    if (!SetDomainValue(NewMarkerFea, Fields["liik"].Index, DescDialog.ErrKindCombo.Text))
                    {
                        ErrorMsg("Väärtus {0} pole atribuudi {1} lubatud väärtuste loendis.", DescDialog.ErrKindCombo.Text, Fields["liik"].Name);
                        if (EditActive) Editor.AbortOperation();
                        else NewMarkerFea.Delete();
                        DeleteErrObject();
                        return;
                    }

                    if (!SetDomainValue(NewMarkerFea, Fields["tegevus"].Index, DescDialog.ErrAfterCombo.Text))
                    {
                        ErrorMsg("Väärtus {0} pole atribuudi {1} lubatud väärtuste loendis.", DescDialog.ErrAfterCombo.Text, Fields["tegevus"].Name);
                        if (EditActive) Editor.AbortOperation();
                        else NewMarkerFea.Delete();
                        DeleteErrObject();
                        return;
                    }
                }

                // Store writes the row; before this no attribute change is saved.
                NewMarkerFea.Store();

                // The operation name is what the host's undo list shows for this save.
                if (EditActive) Editor.StopOperation("Veapunkti märkimine");
                
                // Cleared so that a later exception does not abort an operation already stopped.
                EditActive = false;

                DeleteErrObject(); 
            }
            catch (Exception Ex)
            {
                if (EditActive)
                {
                    // Undoes CreateFeature and every value set on the new feature in this
                    // operation.
                    Editor.AbortOperation();
                }

                HandleException(Ex);
            }
        }

        /// <summary>
        /// Looks up the code for a display name in the coded value domain of the field and writes
        /// that code into the feature. It returns false when no name matches or the field has no
        /// coded domain. For example, the name at position 2 of the domain writes the code stored
        /// at position 2.
        /// </summary>
        private bool SetDomainValue(IFeature F, int AttributeIndex, string ValueName)
        {
            try
            {
                ICodedValueDomain Dom = (ICodedValueDomain)F.Fields.get_Field(AttributeIndex).Domain;

                for (int i = 0; i < Dom.CodeCount; i++)
                {
                    // Names are compared exactly, case included, as they were loaded into the
                    // combo boxes.
                    if (Dom.get_Name(i) == ValueName)
                    {
                        F.set_Value(AttributeIndex, Dom.get_Value(i));
                        return true;
                    }
                }

                return false;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
                return false;
            }
        }

        public void FlashErrObject()
        {
            try
            {
                // Does nothing when no object is chosen, so the dialog's flash button can call it
                // at any time.
                if (CurrentObject != null)
                    FlashObject(CurrentObject);
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        /// <summary>
        /// This flashes the feature by drawing its shape twice with a NotXOrPen ROP. The second
        /// draw restores the pixels. The feature layers of the focus map, in group layers too, are
        /// searched by exact name, as the click found them.
        /// </summary>
        public void FlashObject(ObjInfo O)
        {
            IFeatureClass FC = null;

            try
            {
                // A null object, a layer name not found or an unknown geometry type all end
                // without a flash.
                if (O == null) return;

                // Find the feature class by the layer name
                UID UID = new UIDClass();
                UID.Value = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";
                IEnumLayer Layers = MxDoc.FocusMap.get_Layers(UID, true); // active dataframe
                Layers.Reset();
                for (IFeatureLayer Lyr = (IFeatureLayer)Layers.Next(); Lyr != null; Lyr = (IFeatureLayer)Layers.Next())
                {
                    // The name is compared exactly here, while the click skips marker layers by
                    // upper-cased name.
                    if (Lyr.Name == O.ClassName)
                    {
                        FC = Lyr.FeatureClass;
                        break;
                    }
                }

                if (FC == null)
                    return;

                // Find the feature and flash
                IFeature Fea = FC.GetFeature((int)O.OID); // hope this is right, does not have to be the row index!!
                IDisplay dis = MxDoc.ActiveView.ScreenDisplay;

                // StartDrawing with a zero handle draws to the display's own window; every case
                // must end in the FinishDrawing below.
                MxDoc.ActiveView.ScreenDisplay.StartDrawing(0, (short)esriScreenCache.esriNoScreenCache);

                switch (Fea.Shape.GeometryType)
                {
                    case esriGeometryType.esriGeometryPolyline:
                        ISimpleLineSymbol spLineSym = new SimpleLineSymbolClass();
                        spLineSym.Width = 4;
                        spLineSym.Color = FlashColourRGB;
                        ISymbol SLSym = spLineSym as ISymbol;
                        // NotXOrPen inverts the pixels, so the second identical draw after the
                        // pause puts them back. Each geometry case relies on drawing the same
                        // shape twice.
                        SLSym.ROP2 = esriRasterOpCode.esriROPNotXOrPen;
                        dis.SetSymbol(SLSym);
                        dis.DrawPolyline(Fea.Shape);
                        // The pause is Conf.FlashDuration milliseconds, and the UI thread is
                        // blocked for that time.
                        Thread.Sleep(Conf.FlashDuration);
                        // Turn the flash off
                        dis.DrawPolyline(Fea.Shape);
                        break;

                    case esriGeometryType.esriGeometryPolygon:
                        ISimpleFillSymbol sfsym = new SimpleFillSymbolClass();
                        sfsym.Color = FlashColourRGB;
                        // No outline, so only the fill is inverted and the second draw restores it
                        // fully.
                        sfsym.Outline = null;
                        ISymbol SFSym = sfsym as ISymbol;
                        SFSym.ROP2 = esriRasterOpCode.esriROPNotXOrPen;
                        dis.SetSymbol(SFSym);
                        dis.DrawPolygon(Fea.Shape);
                        Thread.Sleep(Conf.FlashDuration);
                        // Turn the flash off
                        dis.DrawPolygon(Fea.Shape);
                        break;

                    case esriGeometryType.esriGeometryPoint:
                        ISimpleMarkerSymbol spMarSym = new SimpleMarkerSymbolClass();
                        spMarSym.Style = esriSimpleMarkerStyle.esriSMSCircle;
                        // Points and multipoints are flashed as 12-point circles, whatever their
                        // own symbol is.
                        spMarSym.Size = 12;
                        spMarSym.Color = FlashColourRGB;
                        ISymbol SMSym = spMarSym as ISymbol;
                        SMSym.ROP2 = esriRasterOpCode.esriROPNotXOrPen;
                        dis.SetSymbol(SMSym);
                        dis.DrawPoint(Fea.Shape);
                        Thread.Sleep(Conf.FlashDuration);
                        // Turn the flash off
                        dis.DrawPoint(Fea.Shape);
                        break;

                    case esriGeometryType.esriGeometryMultipoint:
                        ISimpleMarkerSymbol spMarSym2 = new SimpleMarkerSymbolClass();
                        spMarSym2.Style = esriSimpleMarkerStyle.esriSMSCircle;
                        spMarSym2.Size = 12;
                        spMarSym2.Color = FlashColourRGB;
                        ISymbol SMSym2 = spMarSym2 as ISymbol;
                        SMSym2.ROP2 = esriRasterOpCode.esriROPNotXOrPen;
                        dis.SetSymbol(SMSym2);
                        dis.DrawMultipoint(Fea.Shape);
                        Thread.Sleep(Conf.FlashDuration);
                        // Turn the flash off
                        dis.DrawMultipoint(Fea.Shape);
                        break;
                }

                MxDoc.ActiveView.ScreenDisplay.FinishDrawing();
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        /// <summary>
        /// Checks that a class can hold marker points: it must exist, have a shape field, store
        /// points, and have every field named in Conf.OutFieldNameDict with the required type. On
        /// success, each FieldDef in Fields has its Index set. The first failed check is reported
        /// and returns false.
        /// </summary>
        private bool TestOutClass(IFeatureClass FC, Dictionary<string, FieldDef> Fields)
        {
            // The cast runs before the null check, so a null class still reaches the error message
            // below.
            IDataset DS = (IDataset)FC;
            try
            {
                if (FC == null)
                {
                    ErrorMsg("Vigade kiht on vigane!");
                    return false;
                }

                if (FC.FindField(FC.ShapeFieldName) == -1)
                {
                    ErrorMsg("Väljundkihil '{0}' puudub ruumikuju!", DS.Name);
                    return false;
                }

                // Test the geometry type of the chosen feature class
                if (FC.ShapeType != esriGeometryType.esriGeometryPoint)
                {
                    ErrorMsg("Väljundkiht '{0}' peab võimaldada salvestada punktobjekte!", DS.Name);
                    return false;
                }

                FieldDef FD;

                // The keys come from Conf.OutFieldNameDict, but the names and types come from the
                // given Fields map, so the error and negation classes can use different field
                // names.
                foreach (KeyValuePair<string, FieldType> P in Conf.OutFieldNameDict)
                {
                    FD = Fields[P.Key];
                    // SaveError writes through the Index values set here, so this check must pass
                    // before any save.
                    FD.Index = FC.Fields.FindField(FD.Name);

                    // Test for the existence of the field
                    if (FD.Index == -1)
                    {
                        ErrorMsg("Väljundkihil '{1}' puudub väli {2} (parameeter '{0}').",
                            P.Key, DS.Name, FD.Name);
                        return false;
                    }

                    // Test for the types of the attributes
                    switch (FD.Type)
                    {
                        case FieldType.taisarv_lyh:
                            // This type accepts both long and short integer fields, while the next
                            // one accepts long integers only.
                            if (FC.Fields.get_Field(FD.Index).Type != esriFieldType.esriFieldTypeInteger && 
                                FC.Fields.get_Field(FD.Index).Type != esriFieldType.esriFieldTypeSmallInteger)
                            {
                                ErrorMsg("{1}: atribuut '{0}' peab olema täisarvtüüpi!", FD.Name, DS.Name);
                                return false;
                            }
                            break;

                        case FieldType.taisarv:
                            if (FC.Fields.get_Field(FD.Index).Type != esriFieldType.esriFieldTypeInteger)
                            {
                                ErrorMsg("{1}: atribuut '{0}' peab olema täisarvtüüpi!", FD.Name, DS.Name);
                                return false;
                            }
                            break;

                        case FieldType.tekst:
                            if (FC.Fields.get_Field(FD.Index).Type != esriFieldType.esriFieldTypeString)
                            {
                                ErrorMsg("{1}: atribuut '{0}' peab olema tekstiväli!", FD.Name, DS.Name);
                                return false;
                            }
                            break;

                        case FieldType.guid:
                            if (FC.Fields.get_Field(FD.Index).Type != esriFieldType.esriFieldTypeGUID)
                            {
                                ErrorMsg("{1}: atribuut '{0}' peab olema GUID tüüpi!", FD.Name, DS.Name);
                                return false;
                            }
                            break;

                        case FieldType.aeg:
                            if (FC.Fields.get_Field(FD.Index).Type != esriFieldType.esriFieldTypeDate)
                            {
                                ErrorMsg("{1}: atribuut '{0}' peab võimaldama salvestada kuupäeva!", FD.Name, DS.Name);
                                return false;
                            }
                            break;

                        case FieldType.loend:
                            // Domain fields need a coded value domain, because SetDomainValue and
                            // FillDomainCombo cast the domain to ICodedValueDomain.
                            IDomain Dom = FC.Fields.get_Field(FD.Index).Domain;
                            if (Dom == null || Dom.Type != esriDomainType.esriDTCodedValue)
                            {
                                ErrorMsg("{1}: atribuut '{0}' pole loenditüüpi domeeniga!", FD.Name, DS.Name);
                                return false;
                            }
                            break;

                        default:
                            // A type not listed above rejects the class instead of passing it
                            // unchecked.
                            ErrorMsg("{2}: tundmatu andmetüüp {0} atribuudil '{1}'!", FD.Type, FD.Name, DS.Name);
                            return false;
                    }
                }

                return true;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
                return false;
            }
        }

        /// <summary>
        /// Finds the fields a hit needs: the ID and code fields named in Conf and the first field
        /// of GlobalID type, all required. It also finds the optional type and subtype fields.
        /// Every index starts at -1 so that callers get -1 for any field not found, even after an
        /// exception.
        /// </summary>
        private bool TestFeatureClass(IFeatureClass FC, out int IDIndex, out int CodeIndex, out int TypeIndex, out int SubTypeIndex, out int GlobalIDIndex)
        {
            IDIndex = -1;
            CodeIndex = -1;
            TypeIndex = -1;
            SubTypeIndex = -1;
            GlobalIDIndex = -1;

            try
            {
                IDIndex = FC.FindField(Conf.IDField);
                if (IDIndex == -1)
                {
                    ErrorMsg("Nähtusklassil {0} puudub väli {1}.", ((IDataset)FC).Name, Conf.IDField);
                    return false;
                }

                CodeIndex = FC.FindField(Conf.CodeField);
                if (CodeIndex == -1)
                {
                    ErrorMsg("Nähtusklassil {0} puudub väli {1}.", ((IDataset)FC).Name, Conf.CodeField);
                    return false;
                }

                // GLOBALID on ArcGIS Geodatabase-le omane
                for (int i = 0; i < FC.Fields.FieldCount; i++)
                {
                    if (FC.Fields.get_Field(i).Type == esriFieldType.esriFieldTypeGlobalID)
                    {
                        GlobalIDIndex = i;
                        break;
                    }
                }

                if (GlobalIDIndex == -1)
                {
                    ErrorMsg("Nähtusklassil {0} puudub GLOBALID tüüpi väli!", ((IDataset)FC).Name);
                    return false;
                }

                // Tyyp ja alamtyyp [valikuline, selguse huvides]
                TypeIndex = FC.FindField(Conf.TypeField);
                SubTypeIndex = FC.FindField(Conf.SubTypeField);

                return true;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
                return false;
            }
        }

        /// <summary>
        /// Returns a cursor on the features of FC that intersect the point, or a circle around it,
        /// together with their count. On failure it returns a null cursor and a count of 0.
        /// </summary>
        private IFeatureCursor SpatialQuery(IFeatureClass FC, IPoint SearchPoint, double Tolerance, out long ReturnedCount)
        {
            try
            {
                // Simply check at the point where user clicked
                ISpatialFilter SpaFil = new SpatialFilterClass();

                // A zero tolerance tests the point itself; otherwise the point is buffered, so a
                // tolerance of 2 searches a disc of radius 2 map units around the click.
                if (Tolerance == 0)
                {
                    // Zero tolerance given - accurate hit
                    SpaFil.Geometry = SearchPoint;
                }
                else
                {
                    // Non zero tolerance - search around the point
                    ITopologicalOperator T = (ITopologicalOperator)SearchPoint;
                    SpaFil.Geometry = T.Buffer(Tolerance);
                }

                SpaFil.GeometryField = FC.ShapeFieldName;
                SpaFil.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;

                // Use attribute query to choose features. Default: choose any
                SpaFil.WhereClause = "";

                // Find the actual result set (cursor) and a row count (if we have many hits near the clicked location)
                IFeatureCursor FeaCursor = FC.Search(SpaFil, false);
                // The count is a separate query with the same filter, which lets callers choose a
                // branch before reading the cursor.
                ReturnedCount = FC.FeatureCount(SpaFil);
                return FeaCursor;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
                ReturnedCount = 0;
                return null;
            }
        }

        /// <summary>
        /// Field names come from the field map of the class being filled, so the error and the
        /// negation class may name their domain fields differently.
        /// </summary>
        public void FillDomainCombo(ComboBox Combo, IFeatureClass FeatureClass, Dictionary<string, FieldDef> Fields, string FieldKey)
        {
            try
            {
                Combo.Items.Clear();

                // The field is found by the name in the field map, and the Index value stored
                // there is not used.
                int Ix = FeatureClass.FindField(Fields[FieldKey].Name);

                ICodedValueDomain D = (ICodedValueDomain)FeatureClass.Fields.get_Field(Ix).Domain;

                // Items are added in domain order, so each combo index matches a domain position.
                for (int i = 0; i < D.CodeCount; i++)
                {
                    Combo.Items.Add(D.get_Name(i));
                }

                // Preset the first item as the default
                Combo.SelectedIndex = 0;
            }
            catch (Exception Ex)
            {
                HandleException(Ex);
            }
        }

        /// <summary>
        /// The colour string holds three space-separated integers, such as "255 0 0". Any other
        /// string gives the default colour.
        /// </summary>
        private IRgbColor ParseColour(string ColourStr, int DefaultRed, int DefaultGreen, int DefaultBlue)
        {
            IRgbColor C = new RgbColorClass();
            string[] Bits;

            // Separated by single spaces only, so "255  0 0" with a double space gives four parts
            // and the default colour.
            Bits = ColourStr.Split(new char[] { ' ' }); // RGB. Separator is ' ' by default.

            int Red, Green, Blue;
            // All three parts must parse as integers or the default colour is used and a message
            // shown.
            if (Bits.Length == 3 && int.TryParse(Bits[0], out Red) && int.TryParse(Bits[1], out Green) && int.TryParse(Bits[2], out Blue))
            {
                C.Red = Red;
                C.Green = Green;
                C.Blue = Blue;
            }
            else
            {
                ErrorMsg("Värvistring '{0}' ei esita korralikku RGB värvi!", ColourStr);
                C.Red = DefaultRed;
                C.Green = DefaultGreen;
                C.Blue = DefaultBlue;
            }

            return C;
        }

        void SetupColours()
        {
            ErrSymbol = new SimpleMarkerSymbolClass();

            // The style is an integer from the config cast to the symbol style enumeration.
            ErrSymbol.Style = (esriSimpleMarkerStyle)Conf.MarkerStyle;
            ErrSymbol.Color = ParseColour(Conf.MarkerColour, 0, 0, 0);
            ErrSymbol.Size = Conf.MarkerSize;

            // Test for zero width outline parameter
            if (Conf.MarkerOutlineWidth == 0)
                ErrSymbol.Outline = false;
            else
            {
                ErrSymbol.Outline = true;
                ErrSymbol.OutlineColor = ParseColour(Conf.MarkerOutlineColour, 255, 0, 0);
            }

            FlashColourRGB = ParseColour(Conf.FlashColour, 255, 0, 0);
        }

        /// <summary>
        /// Display an error message if verbose output is enabled
        /// </summary>
        public void ErrorMsg(string Message, params object[] Args)
        {
            // Shows nothing unless Conf.Verbose is set, so checks that fail quietly still return
            // false to their callers.
            if (Conf.Verbose)
            {
                // Message is a composite format string; each {n} is filled from Args in order.
                string S = string.Format(Message, Args);
                MessageBox.Show(S, "Viga!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reports an unexpected exception with the module name, the message and a stack trace with
        /// file and line details where available. Like every message here, it is shown only when
        /// Conf.Verbose is set.
        /// </summary>
        private void HandleException(Exception Ex)
        {
            // Unexpected/serious error. Shows stack trace.
            Module MainMod = Assembly.GetExecutingAssembly().GetModules()[0];
            System.Diagnostics.StackTrace StackLog = new System.Diagnostics.StackTrace(Ex, true);
            // The placeholders are out of order on purpose of layout: the module name is first,
            // then the message ({2}), then the stack trace ({1}).
            ErrorMsg("Viga moodulis {0}\n{2}\n\n{1}", MainMod.Name, StackLog.ToString(), Ex.Message);
        }

        #endregion
    }

}
