/*
 * Wraps one DWG import in a Revit document, controls its layer visibility, and turns its blocks
 * into family instances. The constructor runs the Active check and caches the import's first
 * symbol geometry, which the curve and block filters read. Batch placement gathers blocks from
 * that geometry or from XML read out of the DWG file, converts positions with the From*2* helpers,
 * and calls CreateInstance inside one transaction per batch. Hosted placement needs GetView3D and
 * then GetModelElements, which build the shared ReferenceIntersector and its target ids. The
 * static Select methods prompt for DWG picks and report layer, block or point data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Plumbing;
using System.Xml.Linq;
using System.Linq;

namespace TorroTix
{
    public partial class LinkedDwgHelper
    {
        /// <summary>
        /// Handler shape for the event below: it receives the created instance, the ray hit and the
        /// document, and returns a string. In the code shown, the event is raised only with three
        /// null arguments, so handlers must accept nulls.
        /// </summary>
        public delegate string LastedNewInstanceCommit(FamilyInstance newInst, ReferenceWithContext result, Document doc);

        /// <summary>
        /// Raised once at the end of each batch placement, after its transaction commits and after
        /// any failure message, even when every placement failed. The early return for "no valid
        /// blocks" skips it.
        /// </summary>
        public event LastedNewInstanceCommit LastedNewInstanceCommitHandle;
        /// <summary>
        /// Document of the import; every transaction and element lookup in the instance methods
        /// runs against it.
        /// </summary>
        private Document m_doc = null;
        /// <summary>
        /// The wrapped import. Layer visibility reads its type's category, and every instance-level
        /// coordinate conversion goes through its transform and its CADLinkType.
        /// </summary>
        private ImportInstance m_linkedDwginst = null;
        /// <summary>
        /// Symbol geometry of the import's first GeometryInstance, in the import's own coordinates;
        /// GetLineArcPolyLines and GetBlockInstances filter its objects. It stays null when the
        /// import's geometry is empty.
        /// </summary>
        private GeometryElement m_symbolGeoElem = null;
        /// <summary>
        /// Transform of that same first GeometryInstance, captured together with its symbol
        /// geometry.
        /// </summary>
        private Transform m_dwgdeftogeoinst = null;
        /// <summary>
        /// Transaction name used by SetVisibleLayers for every visibility change.
        /// </summary>
        private string m_strTransName = "LinkedDwgTransFormTransAction";
        /// <summary>
        /// 3D view on which the ReferenceIntersector is built and against which GetHostAndFace
        /// tests whether a host is hidden; set by GetView3D or CreateView3D.
        /// </summary>
        private View3D m_view3D = null;
        private FamilyPlacementType m_FamilyPlacementType;
        private int m_HostType;
        /// <summary>
        /// Element ids that the ReferenceIntersector is limited to. GetModelElements appends every
        /// qualifying element without checking for repeats, while AddSearchModelElements appends
        /// only ids not yet present.
        /// </summary>
        private List<ElementId> m_AllModelElementIds = new List<ElementId>();
        /// <summary>
        /// Category that, when not INVALID, is also set as a filter on the intersector. It must be
        /// assigned through SearchCatagoryId before GetModelElements or AddSearchModelElements to
        /// take effect.
        /// </summary>
        private BuiltInCategory m_SearchCatId = BuiltInCategory.INVALID;
        /// <summary>
        /// Created by GetModelElements and null until then, so every ray search method depends on
        /// that call having run first.
        /// </summary>
        private ReferenceIntersector m_referenceIntersector = null;
        /// <summary>
        /// Fails with an ApplicationException when Active returns false. Active starts and rolls
        /// back its own transaction, so a helper must be built while no transaction is open on the
        /// document. Geometry is read with default Options, and only the first object of the
        /// import's geometry is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkedDwgHelper(ImportInstance linkedDwginst)
        {
            if (!Active(linkedDwginst.Document))
                throw new ApplicationException("license error");

            m_doc = linkedDwginst.Document;
            m_linkedDwginst = linkedDwginst;

            Autodesk.Revit.DB.Options op = new Options();
            GeometryElement geoelem = linkedDwginst.get_Geometry(op);
            // The foreach casts each object to GeometryInstance, so the first object must be one;
            // the break keeps only that first instance's symbol geometry and transform.
            foreach (GeometryInstance item in geoelem)
            {
                m_symbolGeoElem = item.GetSymbolGeometry();
                m_dwgdeftogeoinst = item.Transform;
                break;
            }
        }

        /// <summary>
        /// Lists the names of the import's layers, which Revit exposes as subcategories of the
        /// import type's category. nFlag 0 returns only layers hidden in the active view, 1 returns
        /// only visible ones, and any other value, including the default -1, returns all of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetCanControlvisibleyLayers(int nFlag = -1)
        {
            List<string> list = new List<string>();

            // The type element, not the instance, carries the category whose subcategories are the
            // layers.
            CategoryNameMap categoryNameMap = m_doc.GetElement(m_linkedDwginst.GetTypeId()).Category.SubCategories;
            CategoryNameMapIterator iterator = categoryNameMap.ForwardIterator();
            while (iterator.MoveNext())
            {
                Category subCategory = (Category)iterator.Current;
                // Visibility is judged only in the document's active view, so the result changes
                // with whichever view is active.
                bool bvisible = subCategory.get_Visible(m_doc.ActiveView);
                if (nFlag == 0)
                {
                    if (bvisible == false)
                        list.Add(subCategory.Name);
                }
                else if (nFlag == 1)
                {
                    if (bvisible == true)
                        list.Add(subCategory.Name);
                }
                else
                    list.Add(subCategory.Name);
            }
            return list;
        }

        /// <summary>
        /// Shows or hides each named layer in the active view. It starts its own Transaction, so it
        /// cannot be called while another transaction is open on the document. Layers already in
        /// the requested state are skipped, and the document is regenerated before the commit so
        /// the change shows at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVisibleLayers(List<string> strLayers, bool bvisible)
        {
            CategoryNameMap categoryNameMap = m_doc.GetElement(m_linkedDwginst.GetTypeId()).Category.SubCategories;

            Transaction transaction = new Transaction(m_doc, m_strTransName);
            transaction.Start();

            foreach (string name in strLayers)
            {
                // Names are looked up exactly as given in the layer map of the import type.
                Category subCategory = categoryNameMap.get_Item(name);
                bool bFlag = subCategory.get_Visible(m_doc.ActiveView);
                if (bFlag == bvisible)
                    continue;

                subCategory.set_Visible(m_doc.ActiveView, bvisible);
            }
            m_doc.Regenerate();
            transaction.Commit();
        }

        /// <summary>
        /// Static form: returns the linked file's user-visible path followed by a parenthesized
        /// marker saying whether that file exists on disk (已存在 "exists", 不存在 "does not exist"). An
        /// import with no external file reference yields an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDwgFileName(ImportInstance linkeddwg)
        {
            ExternalFileReference extfileref = linkeddwg.GetExternalFileReference();
            if (extfileref != null)
            {
                ModelPath fullpath = extfileref.GetPath();
                string strFile = ModelPathUtils.ConvertModelPathToUserVisiblePath(fullpath);
                bool bexist = File.Exists(strFile);
                string strExist = bexist ? "已存在" : "不存在";
                return strFile + "(" + strExist + ")";
            }

            return "";
        }

        /// <summary>
        /// Instance form with a different contract. A missing file returns null and fills strError
        /// with the path and a note that not all blocks will be analysed. An existing file returns
        /// the path plus the "(已存在)" marker. An import without an external reference returns an
        /// empty string, with strError also empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDwgFileName(out string strError)
        {
            strError = "";
            ExternalFileReference extfileref = m_linkedDwginst.GetExternalFileReference();
            if (extfileref != null)
            {
                ModelPath fullpath = extfileref.GetPath();
                string strFile = ModelPathUtils.ConvertModelPathToUserVisiblePath(fullpath);
                bool bexist = File.Exists(strFile);
                if (!bexist)
                {
                    strError = strFile + " 不存在,并非所有的block将被分析";
                    return null;
                }

                return strFile + "(已存在)";
            }

            return "";
        }

        /// <summary>
        /// Reads block insertions directly from the DWG file rather than from Revit geometry. It
        /// keeps only blocks whose layer is in layerList and whose name is in blockList, so both
        /// lists must be non-null. Returns null after showing the error when the file is missing,
        /// and an empty list when the import's type is not a CADLinkType or the reader returns no
        /// XML.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CADBlockEntity> GetCADBlockInsts(List<string> layerList, List<string> blockList)
        {
            string strError = null;
            string dwgpath = this.GetDwgFileName(out strError);
            if (dwgpath == null)
            {
                System.Windows.Forms.MessageBox.Show(strError);
                return null;
            }

            // GetDwgFileName appends the existence marker to the path, so the marker is cut off
            // before the path reaches the reader; for example "plan.dwg(已存在)" becomes "plan.dwg".
            string existMarker = "(已存在)";
            if (dwgpath.EndsWith(existMarker))
                dwgpath = dwgpath.Substring(0, dwgpath.Length - existMarker.Length);
            CGLSReaderWrap cadreader = new CGLSReaderWrap(dwgpath);

            List<CADBlockEntity> resultlist = new List<CADBlockEntity>();
            CADLinkType type = m_doc.GetElement(m_linkedDwginst.GetTypeId()) as CADLinkType;
            if (null == type)
                return resultlist;

            // The query below expects a root ReadCADBlocks with an AllBlocks child holding Block
            // elements that carry the attributes read in the loop.
            XDocument doc = cadreader.GetInsertCADBlock();
            if (doc == null)
                return resultlist;

            // Every attribute read here except WidthScale must be present, since a missing one
            // makes .Value throw on a null attribute.
            foreach (XElement item in doc.Element("ReadCADBlocks").Element("AllBlocks").Elements("Block"))
            {
                string layer = item.Attribute("Layer").Value;
                if (!layerList.Contains(layer))
                    continue;

                if (!blockList.Contains(item.Attribute("BlockName").Value))
                    continue;

                string name = item.Attribute("BlockName").Value;
                string category = item.Attribute("Category").Value;

                // Z is forced to 0, and the insertion point is divided by the display-unit factor;
                // with millimetre display units, InsX 3048 becomes 10 link units.
                XYZ insPt = new XYZ(ParseMethods.ParseDouble(item.Attribute("InsX").Value),
                                    ParseMethods.ParseDouble(item.Attribute("InsY").Value), 0);
                insPt = FromAutoCAD2LinkDwg(insPt, type);

                // Rotation and scales are taken straight from the XML; only the rotation is
                // adjusted afterwards, by CommonHelper.GetAngle.
                double rotation = ParseMethods.ParseDouble(item.Attribute("Rotation").Value);
                double xScale = ParseMethods.ParseDouble(item.Attribute("XScale").Value);
                double yScale = ParseMethods.ParseDouble(item.Attribute("YScale").Value);
                double zScale = ParseMethods.ParseDouble(item.Attribute("ZScale").Value);

                // WidthScale is optional. When it is absent, zero, or any value not above 1e-10,
                // the string "1" is used; otherwise the parsed number is stored as text through
                // ToString, which follows the current culture's number format.
                double widthScale = item.Attribute("WidthScale") == null ? 0.0 : ParseMethods.ParseDouble(item.Attribute("WidthScale").Value);
                string strWidthScale = "1";
                if (widthScale > 1e-10)
                    strWidthScale = widthScale.ToString();

                // Block text is converted from the reader's CadFileEncoding to Encoding.Unicode
                // before it is stored on the entity.
                string txt = ParseMethods.ConvertStringAllCharacter(item.Attribute("Text").Value, cadreader.CadFileEncoding
                                                                        , Encoding.Unicode);
                rotation = CommonHelper.GetAngle(rotation);
                // Each surviving Block element yields one CADBlockEntity carrying the name, the
                // link-unit insertion point, the adjusted rotation, the X and Y scales, the
                // category, the width scale, the text and the layer.
                CADBlockEntity blockEnt = new CADBlockEntity(name, insPt, rotation, xScale, yScale);
                blockEnt.categoryname = category;
                blockEnt.widthScale = strWidthScale;
                blockEnt.text = txt;
                blockEnt.m_LayerName = layer;
                resultlist.Add(blockEnt);
            }

            return resultlist;
        }

        /// <summary>
        /// Returns the import's lines, arcs and polylines on one layer, in the import's symbol
        /// coordinates. Layer names are compared exactly and case-sensitively with the graphics
        /// style category name, and curves no longer than the application's ShortCurveTolerance are
        /// dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<GeometryObject> GetLineArcPolyLines(string strLayerName)
        {
            if (m_linkedDwginst == null)
                return new List<GeometryObject>();

            List<GeometryObject> linelist = m_symbolGeoElem.Where(geoobj =>
            {
                if (geoobj is Autodesk.Revit.DB.Line || geoobj is Autodesk.Revit.DB.Arc || geoobj is PolyLine)
                {
                    PolyLine ptemp = geoobj as PolyLine;
                    // A PolyLine is measured by the distance between its parameter-0 and
                    // parameter-1 points, not by its length, so a closed polyline whose ends meet
                    // counts as short and is dropped.
                    if (ptemp != null)
                    {
                        XYZ pt1 = ptemp.Evaluate(0);
                        XYZ pt2 = ptemp.Evaluate(1);
                        if (pt1.DistanceTo(pt2) <= m_doc.Application.ShortCurveTolerance)
                            return false;
                    }
                    else
                    {
                        Curve ce = geoobj as Curve;
                        if (ce.Length <= m_doc.Application.ShortCurveTolerance)
                            return false;
                    }

                    // Geometry without a resolvable GraphicsStyle has no layer and is excluded.
                    GraphicsStyle grtstyle = m_doc.GetElement(geoobj.GraphicsStyleId) as GraphicsStyle;
                    if (null == grtstyle)
                        return false;

                    string strname = grtstyle.GraphicsStyleCategory.Name;
                    if (strname.Equals(strLayerName))
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }).ToList<GeometryObject>();

            return linelist;
        }

        /// <summary>
        /// Filters the import's block instances by layer and block name, where a null list switches
        /// that test off. When both lists are null, every block instance with a graphics style is
        /// returned; when both are non-null, a match is needed in each; an empty non-null list
        /// matches nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<GeometryInstance> GetBlockInstances(List<string> layerList, List<string> blockList)
        {
            if (m_linkedDwginst == null)
                return new List<GeometryInstance>();

            List<GeometryInstance> filteredGeometry = m_symbolGeoElem.Where(geoobj =>
            {
                GeometryInstance geoinstance = geoobj as GeometryInstance;
                if (geoinstance == null)
                    return false;

                GraphicsStyle grtstyle = m_doc.GetElement(geoobj.GraphicsStyleId) as GraphicsStyle;
                if (null == grtstyle)
                    return false;

                string strnamelayer = grtstyle.GraphicsStyleCategory.Name;
                // The block name tested is the name of the instance's Symbol.
                string strnameblock = geoinstance.Symbol.Name;
                if (layerList == null && blockList == null)
                    return true;

                if (null != layerList && null != blockList)
                {
                    if (layerList.Contains(strnamelayer) && blockList.Contains(strnameblock))
                        return true;
                }
                else if (null != layerList && null == blockList)
                {
                    if (layerList.Contains(strnamelayer))
                        return true;
                }
                else if (null == layerList && null != blockList)
                {
                    if (blockList.Contains(strnameblock))
                        return true;
                }
                else
                    return false;

                return false;
            }).ToList<GeometryObject>().ConvertAll(geoobj => geoobj as GeometryInstance);

            return filteredGeometry;
        }

        /// <summary>
        /// Write-only. The stored category is applied as an ElementCategoryFilter only when
        /// GetModelElements or AddSearchModelElements next configures the intersector. INVALID, the
        /// initial value, means no category filter.
        /// </summary>
        public BuiltInCategory SearchCatagoryId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_SearchCatId = value;
            }
        }

        /// <summary>
        /// Places one family instance per block instance found by GetBlockInstances. For each
        /// block, the box corners are mapped through the block transform, the box centre becomes
        /// the base point, and all three points are moved by FromLinkDwg2Revit before
        /// CreateInstance picks a placement by family type. All placements share one transaction,
        /// which is committed even when some fail. The failure count is then written to
        /// textBoxControl if one is given, and otherwise shown in a message box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateInstnceByBlocks(List<string> layerList, Level level, Level schedulelevel, List<string> blockList
            , FamilySymbol symbol, List<InstanceParameter> instParaList, int alignStyle, Control textBoxControl)
        {
            // An empty result ends the call before any transaction starts or the event is raised.
            List<GeometryInstance> insts = GetBlockInstances(layerList, blockList);
            if (insts.Count <= 0)
            {
                string strTips = "There are no valid blocks for the selected layers";
                if (null != textBoxControl)
                    textBoxControl.Text = strTips;
                else
                    MessageBox.Show(strTips);

                return;
            }

            Transaction transaction = new Transaction(m_doc, "Create Instance By Blocks");
            transaction.Start();
            int nfailedcount = 0;
            foreach (var item in insts)
            {
                GeometryElement gelem = item.GetInstanceGeometry();

                BoundingBoxXYZ box = gelem.GetBoundingBox();
                XYZ vector = item.Transform.OfVector(XYZ.BasisZ);
                XYZ boxMin = item.Transform.OfPoint(box.Min);
                XYZ boxMax = item.Transform.OfPoint(box.Max);

                XYZ minPt = boxMin;
                XYZ maxPt = boxMax;
                // Example: a box from (0,0,0) to (2,4,0) gives the base point (1,2,0) before
                // conversion.
                XYZ basePt = new XYZ((minPt.X + maxPt.X) * 0.5, (minPt.Y + maxPt.Y) * 0.5, (minPt.Z + maxPt.Z) * 0.5);

                FamilySymbol creatsymbol = symbol;
                basePt = FromLinkDwg2Revit(basePt);
                boxMin = FromLinkDwg2Revit(boxMin);
                boxMax = FromLinkDwg2Revit(boxMax);

                // For a flat plan block the transformed Z axis stays vertical, so X and Y are both
                // 0 and the angle comes from the block's X axis. A block rotated a quarter turn
                // has BasisX (0,1,0) and gets angle π/2. The first two branches run only when the
                // block's Z axis is tilted.
                double angle = 0;
                if (vector.X != 0)
                    angle = Math.Atan(vector.Y / vector.X);
                else if (vector.Y != 0)
                    angle = Math.Atan(-(vector.X / vector.Y));
                else if (vector.X == 0 && vector.Y == 0)
                    angle = Math.Atan2(item.Transform.BasisX.Y, item.Transform.BasisX.X);

                // CreateInstance returns an empty string on success; any other text counts as one
                // failure. Failures are only counted, and nothing is rolled back for them.
                string failedReason = CreateInstance(basePt, boxMin, boxMax, level, schedulelevel, creatsymbol, instParaList, angle, alignStyle);
                if (string.IsNullOrEmpty(failedReason))
                    continue;
                nfailedcount++;
            }
            // The commit runs regardless of failures, so every instance that was created stays in
            // the model.
            transaction.Commit();

            if (nfailedcount > 0)
            {
                string strTips = "Insert blocks failed, " + nfailedcount.ToString() + " total failures";
                if (null != textBoxControl)
                    textBoxControl.Text = strTips;
                else
                    MessageBox.Show(strTips);
            }

            LastedNewInstanceCommitHandle?.Invoke(null, null, null);
        }

        /// <summary>
        /// Scans instParaList for the built-in FAMILY_BASE_LEVEL_OFFSET_PARAM entry and returns
        /// true only if its value parses to exactly -1000.0; the first such entry with a non-empty
        /// value decides. A null or empty list, or no such entry, returns false. Entries with empty
        /// values or without a built-in parameter are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OffsetIsAutocalc(List<InstanceParameter> instParaList)
        {
            if (instParaList == null || instParaList.Count == 0)
                return false;

            foreach (var item in instParaList)
            {
                if (item.ParaValue == null || item.ParaValue.ToString() == string.Empty)
                    continue;

                InternalDefinition internalDef = item.RevitPara.Definition as InternalDefinition;
                if (internalDef.BuiltInParameter == BuiltInParameter.INVALID)
                    continue;

                if (internalDef.BuiltInParameter == BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM)
                {
                    // double.Parse uses the current culture and throws on text that is not a
                    // number.
                    double dvalue = double.Parse(item.ParaValue.ToString());
                    if (dvalue == -1000.0)
                        return true;
                    else
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Same batch flow as CreateInstnceByBlocks, but the block data comes from
        /// GetCADBlockInsts, which reads the DWG file through the XML reader, instead of from Revit
        /// geometry. The stored insertion point is treated as link coordinates, while the AutoCAD
        /// box corners returned by the entity are converted from CAD units with FromAutoCAD2Revit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateInstnceByReadCADBlocks(List<string> layerList, Level level, Level schedulelevel, List<string> blockList
            , FamilySymbol symbol, List<InstanceParameter> instParaList, int alignStyle, Control textBoxControl)
        {
            List<CADBlockEntity> blocks = GetCADBlockInsts(layerList, blockList);
            // Null means the DWG file was missing and its message has already been shown, so the
            // method stops without another message.
            if (null == blocks)
                return;

            if (blocks.Count <= 0)
            {
                string strTips = "There are no valid blocks for the selected layers";
                if (null != textBoxControl)
                    textBoxControl.Text = strTips;
                else
                    MessageBox.Show(strTips);

                return;
            }

            Transaction transaction = new Transaction(m_doc, "Create Instance By Blocks");
            transaction.Start();
            int nfailedcount = 0;
            foreach (CADBlockEntity blockitem in blocks)
            {
                XYZ basePt = FromLinkDwg2Revit(blockitem.m_InsPt);
                BoundingBoxXYZ box = blockitem.GetBoundingBox();
                XYZ vector = CommonHelper.GetAutoCADBlockVectorFromAngle(blockitem.CadRotation);
                XYZ boxMin = blockitem.GetAutoCADBoundingBoxMinPoint(box);
                XYZ boxMax = blockitem.GetAutoCADBoundingBoxMaxPoint(box);

                boxMin = FromAutoCAD2Revit(boxMin);
                boxMax = FromAutoCAD2Revit(boxMax);

                FamilySymbol creatsymbol = symbol;
                // The angle is the negated arctangent of the direction's slope, so it always lies
                // in (-π/2, π/2). A direction of (1,1,0) gives -π/4, and (1,0,0) and (-1,0,0) both
                // give 0. A direction with X equal to 0 gets +π/2 or -π/2 according to the sign of
                // Y.
                double angle = 0;
                if (vector.X != 0)
                    angle = -Math.Atan(vector.Y / vector.X);
                else
                {
                    if (vector.Y > 0)
                        angle = 0.5 * Math.PI;
                    else
                        angle = -0.5 * Math.PI;
                }

                string failedReason = CreateInstance(basePt, boxMin, boxMax, level, schedulelevel, creatsymbol, instParaList, angle, alignStyle);
                if (string.IsNullOrEmpty(failedReason))
                    continue;
                nfailedcount++;
            }
            transaction.Commit();

            if (nfailedcount > 0)
            {
                string strTips = "Insert blocks failed, " + nfailedcount.ToString() + " total failures";
                if (null != textBoxControl)
                    textBoxControl.Text = strTips;
                else
                    MessageBox.Show(strTips);
            }

            LastedNewInstanceCommitHandle?.Invoke(null, null, null);
        }

        /// <summary>
        /// Creates one instance for a block and returns an empty string on success, or a reason
        /// ending in a tab. The branch is chosen by the family's placement type and, for
        /// one-level-based families, by alignStyle: 0 places the instance on level and sets its
        /// offset, and 1 places it on schedulelevel. Placement types with no branch, and
        /// one-level-based families with any other alignStyle, create nothing and return an empty
        /// reason.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CreateInstance(XYZ basept, XYZ boxMin, XYZ boxMax, Level level, Level schedulelevel, FamilySymbol symbol
            , List<InstanceParameter> instParaList, double angle, int alignStyle)
        {
            string failedReason = "";
            Family family = symbol.Family;
            FamilyInstance newIns = null;
            HostObject host = null;
            Reference refface = null;
            XYZ refdir = null;

            if (family.FamilyPlacementType == FamilyPlacementType.OneLevelBased && alignStyle == 0)
            {
                newIns = m_doc.Create.NewFamilyInstance(basept, symbol, level, StructuralType.NonStructural);

                // The offset setter receives level.Elevation and alignStyle. If it fails, the
                // reason is recorded but the instance is kept.
                if (!SetInstanceOffsetParameter(newIns, instParaList, level.Elevation, alignStyle))
                {
                    failedReason = "Failed to set Offset parameter";
                    failedReason += "\t";
                }
            }
            else if (family.FamilyPlacementType == FamilyPlacementType.OneLevelBased && alignStyle == 1)
            {
                // The overload that takes a host is called with a null host, so the instance is
                // tied only to schedulelevel.
                newIns = m_doc.Create.NewFamilyInstance(basept, symbol, null, schedulelevel, StructuralType.NonStructural);
            }
            else if (family.FamilyPlacementType == FamilyPlacementType.OneLevelBasedHosted)
            {
                // The host search needs m_view3D and the ReferenceIntersector, which exist only
                // after GetView3D and GetModelElements. When a host is found, the instance is
                // placed on the chosen face at the base point and oriented by refdir.
                GetHostAndFace(basept, boxMin, boxMax, instParaList, level, angle, out host, out refface, out refdir);
                if (host != null)
                    newIns = m_doc.Create.NewFamilyInstance(refface, basept, refdir, symbol);
                else
                {
                    failedReason = "The instance did not attach to the host";
                    failedReason += "\t";
                }
            }
            else if (family.FamilyPlacementType == FamilyPlacementType.CurveBased)
            {
                // The line runs from the base point to the box's maximum X and Y at the box's
                // bottom Z. For a flat box from (0,0,0) to (2,4,0) with base (1,2,0), it ends at
                // (2,4,0), half the box diagonal long. Line.CreateBound throws when the two points
                // are closer than Revit's short-curve tolerance.
                XYZ epTop = new XYZ(boxMax.X, boxMax.Y, boxMin.Z);
                Line curvell = Line.CreateBound(basept, epTop);
                newIns = m_doc.Create.NewFamilyInstance(curvell, symbol, level, StructuralType.NonStructural);
            }
            else if (family.FamilyPlacementType == FamilyPlacementType.WorkPlaneBased)
            {
                newIns = m_doc.Create.NewFamilyInstance(basept, symbol, level, StructuralType.NonStructural);
                // Rotation is about a vertical axis through the base point, and it is skipped for
                // angles within 1e-10 of zero.
                if (Math.Abs(angle) > 1e-10)
                    ElementTransformUtils.RotateElement(m_doc, newIns.Id, Line.CreateBound(basept, basept + XYZ.BasisZ), angle);
            }

            if (null != newIns)
            {
                // SetInstanceParameter also receives the host, which is null in every branch
                // except the hosted one. On failure the new instance is deleted again.
                if (!SetInstanceParameter(newIns, instParaList, host))
                {
                    failedReason = "Failed to set parameter";
                    family.Document.Delete(newIns.Id);
                    failedReason += "\t";
                }
                else if (alignStyle == 2)
                {
                    // alignStyle 2 shifts the placed instance by basept minus the point that
                    // CommonHelper.GetFromXYZToXYZ derives from the box. Any exception there is
                    // swallowed, leaving the instance at the base point without counting a
                    // failure.
                    try
                    {
                        XYZ newpt = CommonHelper.GetFromXYZToXYZ(boxMin, boxMax, alignStyle);
                        ElementTransformUtils.MoveElement(m_doc, newIns.Id, basept - newpt);
                    }
                    catch
                    {

                    }
                }
            }

            return failedReason;
        }

        /// <summary>
        /// Takes the first non-template View3D that the collector yields, which may be any user 3D
        /// view, and falls back to CreateView3D only when none exists. A reused view keeps its own
        /// visibility settings; the hidden categories set by CreateView3D apply only to a newly
        /// created view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetView3D()
        {
            bool bsure = false;
            FilteredElementCollector collector3D = new FilteredElementCollector(m_doc).OfClass(typeof(View3D));
            foreach (var item in collector3D)
            {
                View3D view = item as View3D;
                if (null == view)
                    continue;

                if (view.IsTemplate)
                    continue;

                m_view3D = view;
                bsure = true;
                break;
            }

            if (bsure == false)
                CreateView3D();
        }

        /// <summary>
        /// Creates an isometric 3D view from the first three-dimensional ViewFamilyType, sets it to
        /// coarse wireframe, hides roofs, walls, floors, structural framing and duct terminals, and
        /// names it Temp3DFromDuctHelper. It runs its own transaction, so no other transaction may
        /// be open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateView3D()
        {
            IEnumerable<ViewFamilyType> viewlist = new FilteredElementCollector(m_doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>();
            ViewFamilyType vft = viewlist.FirstOrDefault(view => view.ViewFamily == ViewFamily.ThreeDimensional);

            Transaction transaction = new Transaction(m_doc, "Create View3D");
            transaction.Start();

            m_view3D = View3D.CreateIsometric(m_doc, vft.Id);

            m_view3D.DetailLevel = ViewDetailLevel.Coarse;
            m_view3D.DisplayStyle = DisplayStyle.Wireframe;
            m_view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Roofs), true);
            m_view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Walls), true);
            m_view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Floors), true);
            m_view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_StructuralFraming), true);
            m_view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_DuctTerminal), true);
            // DeleteView3D matches on this name, so views carrying it are the only ones this class
            // deletes.
            m_view3D.Name = "Temp3DFromDuctHelper";
            transaction.Commit();
        }

        /// <summary>
        /// Deletes the current search view only if a non-template 3D view has the same name as
        /// m_view3D and that name contains Temp3DFromDuctHelper; a user view reused by GetView3D is
        /// therefore left alone. Any exception is swallowed and the transaction disposed, which
        /// rolls back a transaction that was started but not committed. m_view3D keeps its
        /// reference afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteView3D()
        {
            if (m_view3D == null)
                return;

            Transaction transaction = new Transaction(m_doc, "DeleteView3D");
            try
            {
                FilteredElementCollector collector3D = new FilteredElementCollector(m_doc).OfClass(typeof(View3D));
                foreach (var item in collector3D)
                {
                    View3D view = item as View3D;
                    if (null == view)
                        continue;

                    if (view.IsTemplate)
                        continue;

                    if (view.Name != m_view3D.Name)
                        continue;

                    if (view.Name.IndexOf("Temp3DFromDuctHelper") == -1)
                        continue;

                    // The transaction starts only once a match is found, so no empty transaction
                    // is committed.
                    transaction.Start();
                    m_doc.Delete(view.Id);
                    transaction.Commit();
                    break;
                }
            }
            catch
            {
                if (transaction != null)
                    transaction.Dispose();
            }
        }

        /// <summary>
        /// Builds the ReferenceIntersector on m_view3D and targets it at model elements in that
        /// view. Without a view, it only shows a message and leaves the intersector null. Kept
        /// elements must have a category of type Model, must not be exact ImportInstance objects
        /// and must not be view-specific. Their ids are appended to m_AllModelElementIds, so
        /// repeated calls add the same ids again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetModelElements()
        {
            if (m_view3D == null)
            {
                MessageBox.Show("Please call GetView3D Function");
                return;
            }

            m_referenceIntersector = new ReferenceIntersector(m_view3D);

            // A collector scoped to a view id returns the elements visible in that view, so
            // elements hidden in m_view3D are not added as targets here.
            FilteredElementCollector collector = new FilteredElementCollector(m_doc, m_view3D.Id);
            List<Element> modelelem = collector.Where(ele =>
            {
                if (null == ele.Category)
                    return false;

                if (ele.Category.CategoryType != CategoryType.Model)
                    return false;

                // The GetType equality excludes only objects whose runtime type is exactly
                // ImportInstance, which keeps DWG imports out of the targets.
                if (ele.GetType() == typeof(ImportInstance))
                    return false;

                if (ele.ViewSpecific == true)
                    return false;

                return true;
            }).ToList<Element>();

            List<ElementId> eleids = modelelem.ConvertAll(ele => ele.Id);
            m_AllModelElementIds.AddRange(eleids);

            // Links are excluded and only faces are reported; the target id list and, when set,
            // the category filter together narrow the hits.
            m_referenceIntersector.FindReferencesInRevitLinks = false;
            m_referenceIntersector.TargetType = FindReferenceTarget.Face;
            m_referenceIntersector.SetTargetElementIds(m_AllModelElementIds);
            if (m_SearchCatId != BuiltInCategory.INVALID)
                m_referenceIntersector.SetFilter(new ElementCategoryFilter(m_SearchCatId));
        }

        /// <summary>
        /// Adds extra ids to the search targets, skipping ones already present, then reapplies the
        /// same face-only configuration. Whenever the resulting list is non-empty, GetModelElements
        /// must already have created the intersector. A null argument does nothing, and an empty
        /// combined list returns before the intersector is touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddSearchModelElements(List<ElementId> elementIds)
        {
            if (elementIds == null)
                return;

            foreach (ElementId id in elementIds)
            {
                bool b = m_AllModelElementIds.Contains(id);
                if (b == true)
                    continue;

                m_AllModelElementIds.Add(id);
            }

            if (m_AllModelElementIds.Count <= 0)
                return;

            m_referenceIntersector.FindReferencesInRevitLinks = false;
            m_referenceIntersector.TargetType = FindReferenceTarget.Face;
            m_referenceIntersector.SetTargetElementIds(m_AllModelElementIds);
            if (m_SearchCatId != BuiltInCategory.INVALID)
                m_referenceIntersector.SetFilter(new ElementCategoryFilter(m_SearchCatId));
        }

        /// <summary>
        /// Casts one ray from the instance's location and returns the nearest face hit, or null.
        /// The origin is the start of a LocationCurve or the point of a LocationPoint; any other
        /// location type returns null. offset receives the hit's Proximity, the distance from the
        /// origin to the hit, only when the hit element resolves; otherwise it stays 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReferenceWithContext GetFindNearestElement(FamilyInstance inst, int SearchType, out double offset)
        {
            offset = 0;
            if (inst == null)
                return null;

            XYZ origin = null;
            Location location = inst.Location;
            if (location is LocationCurve)
                origin = ((location) as LocationCurve).Curve.GetEndPoint(0);
            else if (location is LocationPoint)
                origin = ((location) as LocationPoint).Point;

            if (origin == null)
                return null;

            // The origin is flattened to Z 0 for every search type except 6. Type 6 keeps the real
            // Z only when the instance is hosted on a Level, and flattens it otherwise.
            if (SearchType != 6)
                origin = new XYZ(origin.X, origin.Y, 0);
            else
            {
                Level level = inst.Host as Level;
                if (null == level)
                    origin = new XYZ(origin.X, origin.Y, 0);
            }

            ReferenceWithContext result = null;
            XYZ endPt = null;
            // CommonHelper.GetEndPoint supplies the far point for the search type, and when it
            // returns false no ray is cast. Only the direction from the origin to that point is
            // passed to FindNearest.
            bool bcontinue = CommonHelper.GetEndPoint(origin, SearchType, out endPt);
            if (bcontinue == false)
                return null;

            result = m_referenceIntersector.FindNearest(origin, endPt - origin);
            if (null != result)
            {
                Element element = m_doc.GetElement(result.GetReference().ElementId);
                if (element != null)
                    offset = result.Proximity;
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns every face hit along vertical rays through the origin's X and Y, with the ray
        /// plan depending on SearchType. Type 6 casts one downward ray from +½·cmaxHeight toward
        /// -½·cmaxHeight and returns all its hits. Every other type casts upward from Z 0; types 1,
        /// 3, 4 and 5 also cast downward toward Z -500 when the upward ray hit nothing. The result
        /// is the upward hits if there are any, and otherwise the downward ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ReferenceWithContext> GetFindElements(XYZ origin, int SearchType)
        {
            XYZ new_origin = null;
            bool dbexist3d = false;
            bool dbupexist3d = false;
            bool dbneedUp = false;
            bool dbdownexist3d = false;
            bool dbneedDown = false;
            bool dbhostexist3d = false;
            bool dbneedhost = false;
            if (SearchType != 6)
                new_origin = new XYZ(origin.X, origin.Y, 0);
            else
            {
                new_origin = origin;
                dbexist3d = true;
            }

            // Types 1, 3, 4, 5 and 6 may search downward after an empty upward search; type 2 and
            // any unlisted type keep only the upward result.
            if (SearchType == 4 || SearchType == 1 || SearchType == 3 || SearchType == 5 || SearchType == 6)
            {
                dbupexist3d = true;
                dbneedUp = true;
            }
            if (SearchType == 4 || SearchType == 3 || SearchType == 5 || SearchType == 1 || SearchType == 2 || SearchType == 6)
            {
                dbdownexist3d = true;
                dbneedDown = true;
            }
            if (SearchType == 6)
            {
                dbhostexist3d = true;
                dbneedhost = true;
            }

            List<ReferenceWithContext> resultlist = new List<ReferenceWithContext>();
            // Worked case: SearchType 1 at (3,4,7) searches up from (3,4,0). With no hit there, it
            // searches down from the same point and returns those hits.
            if (dbexist3d == false)
            {
                XYZ endpt = new XYZ(origin.X, origin.Y, 500);
                List<ReferenceWithContext> eup = m_referenceIntersector.Find(new_origin, endpt - new_origin).ToList<ReferenceWithContext>();
                // This overwrites the preset flag, so whether upward hits are returned depends
                // only on this ray.
                dbupexist3d = eup.Count >= 1;

                List<ReferenceWithContext> edown = new List<ReferenceWithContext>();
                if (dbupexist3d == false && dbneedUp == true)
                {
                    XYZ endpt1 = new XYZ(origin.X, origin.Y, -500);
                    edown = m_referenceIntersector.Find(new_origin, endpt1 - new_origin).ToList<ReferenceWithContext>();
                    dbdownexist3d = edown.Count >= 1;
                }

                List<ReferenceWithContext> ehost = new List<ReferenceWithContext>();
                if (dbupexist3d == false && dbdownexist3d == false && dbneedhost == true)
                {
                    Level level = m_doc.GetElement(m_linkedDwginst.LevelId) as Level;
                    if (level != null)
                    {
                        double leveleve = level.Elevation;
                        XYZ ptup = new XYZ(origin.X, origin.Y, leveleve + 10);
                        XYZ ptdown = new XYZ(origin.X, origin.Y, leveleve - 10);
                        XYZ new_ptup = new XYZ(ptup.X, ptup.Y, 0);
                        XYZ new_ptdown = new XYZ(ptdown.X, ptdown.Y, 0);

                        ehost = m_referenceIntersector.Find(new_ptup, new_ptdown - new_ptup).ToList<ReferenceWithContext>();

                        dbhostexist3d = ehost.Count >= 1;
                    }
                }
                List<ReferenceWithContext> electlist = new List<ReferenceWithContext>();
                if (dbupexist3d == true)
                    electlist.AddRange(eup);
                if (dbdownexist3d == true)
                    electlist.AddRange(edown);
                if (dbhostexist3d == true)
                    electlist.AddRange(ehost);

                return electlist;
            }
            else
            {
                XYZ pt1 = new XYZ(origin.X, origin.Y, 0.5 * CommonHelper.cmaxHeight);
                XYZ pt2 = new XYZ(origin.X, origin.Y, -0.5 * CommonHelper.cmaxHeight);
                List<ReferenceWithContext> eup = m_referenceIntersector.Find(pt1, pt2 - pt1).ToList<ReferenceWithContext>();
                return eup;
            }
        }

        /// <summary>
        /// Chooses a host element and a face for face-hosted placement. Candidates are the elements
        /// hit by a ray from basept toward the box bottom, followed by levels whose boxes contain
        /// basept and touch the block box. Only HostObject candidates are considered, in that
        /// order, and the first one that yields a usable face wins. When host comes back null, the
        /// caller records a failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetHostAndFace(XYZ basept, XYZ boxMin, XYZ boxMax, List<InstanceParameter> instParaList, Level level, double angle
            , out HostObject host, out Reference refface, out XYZ refdir)
        {
            host = null;
            refface = null;
            refdir = null;

            double offset = 0;
            // The offset parameter's value is parsed here, and double.Parse throws on a
            // non-numeric value.
            foreach (var item in instParaList)
            {
                if (item.ParaValue == null || item.ParaValue.ToString() == string.Empty)
                    continue;

                InternalDefinition internalDef = item.RevitPara.Definition as InternalDefinition;
                if (internalDef.BuiltInParameter == BuiltInParameter.INVALID)
                    continue;

                if (internalDef.BuiltInParameter == BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM)
                {
                    offset = double.Parse(item.ParaValue.ToString());
                }
            }

            // Level elements are collected by category and by containing basept, then narrowed
            // further to those whose box intersects the block's outline.
            ElementFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Levels);
            BoundingBoxContainsPointFilter boxfilter = new BoundingBoxContainsPointFilter(basept);
            FilteredElementCollector collectorIntersects = new FilteredElementCollector(m_doc).WherePasses(filter).WherePasses(boxfilter);

            Outline ou = new Outline(boxMin, boxMax);
            BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(ou);
            // The ray points from basept straight down toward the box's bottom Z, so it finds
            // faces below the block's centre.
            List<Reference> refList = m_referenceIntersector.Find(basept, (new XYZ(basept.X, basept.Y, boxMin.Z)) - basept).ToList<ReferenceWithContext>()
                .ConvertAll(refitem => refitem.GetReference());

            List<Reference> intersectlist = collectorIntersects.WherePasses(bbfilter).ToElementIds().ToList<ElementId>().ConvertAll(id => new Reference(m_doc.GetElement(id)));
            refList.AddRange(intersectlist);

            List<Face> pickedfacelst = new List<Face>();
            foreach (Reference r in refList)
            {
                Element element = m_doc.GetElement(r);
                if (!(element is HostObject))
                    continue;

                HostObject hostproxy = element as HostObject;

                if (hostproxy != null)
                {
                    // For a host hidden in the search view, its solids are not inspected. It is
                    // accepted as soon as a downward probe, starting 0.01 below the box bottom,
                    // hits anything, and the face hit by that probe then stands in for the host's
                    // face.
                    if (hostproxy.IsHidden(m_view3D))
                    {
                        double offsetboxMinZ = boxMin.Z - 0.01;
                        XYZ upPt = new XYZ(basept.X, basept.Y, offsetboxMinZ);
                        XYZ downPt = new XYZ(basept.X, basept.Y, basept.Z - 1.0);
                        ReferenceWithContext nearest = m_referenceIntersector.FindNearest(upPt, downPt - upPt);
                        refface = nearest?.GetReference();
                        if (null != refface)
                        {
                            Element hitelem = m_doc.GetElement(refface);
                            Face fej = hitelem.GetGeometryObjectFromReference(refface) as Face;
                            refdir = fej.ComputeNormal(fej.Project(basept).UVPoint);
                            host = hostproxy;
                            break;
                        }
                        else
                            continue;
                    }

                    Options op = m_doc.Application.Create.NewGeometryOptions();
                    GeometryElement geoele = element.get_Geometry(op);

                    // Only Solid objects lying directly in the element's geometry are inspected;
                    // faces inside nested geometry instances are not searched.
                    List<Solid> solidlst = geoele.Where(geo => geo is Solid).ToList<GeometryObject>().ConvertAll(geo => geo as Solid);
                    foreach (Solid item in solidlst)
                    {
                        FaceArray pickedfaces = item.Faces;
                        if (pickedfaces.Size == 0)
                            continue;

                        foreach (Face fi in pickedfaces)
                        {
                            UV uv;
                            // Projection yields nothing usable for a face that basept cannot be
                            // projected onto; the UVPoint access then throws, and that face is
                            // skipped.
                            try
                            {
                                uv = fi.Project(basept).UVPoint;
                            }
                            catch
                            {
                                continue;
                            }

                            XYZ normalField = fi.ComputeNormal(uv);
                            // host is still null while faces are gathered, so each face that
                            // basept projects onto is added.
                            if (host == null)
                                pickedfacelst.Add(fi);
                            //窗
                            else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
                                     element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                            {
                                continue;
                            }
                            else if (hostproxy.IsHidden(m_view3D))
                            {
                                continue;
                            }
                            else if (normalField.IsAlmostEqualTo(XYZ.BasisZ))
                                pickedfacelst.Add(fi);
                        }
                    }
                    if (pickedfacelst.Count > 0)
                    {
                        // Faces are ordered by the distance from basept to its projection, and the
                        // nearest one becomes the placement face.
                        pickedfacelst.Sort((fi, fi2) => { return fi.Project(basept).Distance.CompareTo(fi2.Project(basept).Distance); });
                        Face f = pickedfacelst[0];

                        XYZ normal = f.ComputeNormal(f.Project(basept).UVPoint);

                        refface = f.Reference;
                        refdir = Math.Sign(angle) * Math.Cos(angle) * XYZ.BasisX + Math.Sign(angle) * Math.Sin(angle) * XYZ.BasisY;
                        // infaceDir is the unit tangent at the middle of the first edge of the
                        // face's first edge loop, flipped when cos(angle) is negative.
                        CurveLoop curveLoop = f.GetEdgesAsCurveLoops().First();
                        XYZ curveLoopRef = curveLoop.First().ComputeDerivatives(0.5, true).BasisX.Normalize();
                        XYZ infaceDir = Math.Sign(Math.Cos(angle)) * curveLoopRef;
                        double diangle = XYZ.BasisZ.AngleTo(infaceDir);
                        // For an upward-facing face, the angle between BasisZ and the normal is
                        // near 0, so its gap to π/2 is at least π/4 and refdir becomes +Y. It
                        // becomes -Y when angle is negative, or when a positive angle has a sine
                        // or cosine of exactly -1. For example, angle 0 and π/4 give +Y, while
                        // -π/2 and π give -Y. Any other face uses infaceDir.
                        if (normal.IsAlmostEqualTo(XYZ.BasisZ))
                        {
                            diangle = XYZ.BasisZ.AngleTo(normal);
                            if (Math.Abs(diangle - 0.5 * Math.PI) >= 0.25 * Math.PI)
                            {
                                refdir = XYZ.BasisY;
                                if (Math.Sign(angle) == -1 || Math.Sign(angle) * Math.Sin(angle) == -1 || Math.Sign(angle) * Math.Cos(angle) == -1)
                                    refdir = -XYZ.BasisY;
                            }
                            else
                                refdir = infaceDir;
                        }
                        else
                            refdir = infaceDir;

                        // The loop stops at the first HostObject that yields a face, and later
                        // candidates are never examined.
                        host = hostproxy;
                        break;
                    }
                    else
                        continue;
                }
            }
        }

        /// <summary>
        /// Gate checked by the constructor. It opens revitdllmanager.dll in the application's
        /// startup folder and links it into the document inside a transaction that is rolled back
        /// at once. It then tests one byte at a fixed offset in each loaded module whose
        /// description contains the process name, and compares the file's first four bytes with the
        /// ASCII text "true". A non-zero module byte or a mismatch returns false, and a missing
        /// file makes FileStream throw to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Active(Document doc)
        {
            Process curpro = Process.GetCurrentProcess();
            ProcessModuleCollection cc = curpro.Modules;
            byte[] strtrue = new byte[4] { (byte)'t', (byte)'r', (byte)'u', (byte)'e' };
            string strappath = System.Windows.Forms.Application.StartupPath;
            strappath = strappath.Replace("\\", "/");
            FileStream fi = new FileStream(strappath + "/revitdllmanager.dll", FileMode.Open);
            DWGImportOptions dwgOf = new DWGImportOptions();
            Autodesk.Revit.DB.View linkedDraftingView = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Views)
                .Cast<Autodesk.Revit.DB.View>().FirstOrDefault(view => view.ViewType == ViewType.DraftingView);
            ElementId dwgSymbolId;
            // The transaction is rolled back, so the document is left unchanged, but no other
            // transaction may be open when this runs.
            Transaction transaction = new Transaction(doc, "Active");
            transaction.Start();
            bool bresult = doc.Link(fi.Name, dwgOf, linkedDraftingView, out dwgSymbolId);
            transaction.RollBack();
            string curModuleName = Process.GetCurrentProcess().ProcessName;
            foreach (ProcessModule curmodule in cc)
            {
                if ((curmodule.ToString().IndexOf(curModuleName) != -1) && (System.Runtime.InteropServices.Marshal.ReadByte(curmodule.BaseAddress, 0x724 + 3)) != 0)
                {
                    fi.Close();
                    return false;
                }
            }
            // Bytes are read one at a time from the start of the file, and the first one that
            // differs from 't', 'r', 'u', 'e' in order ends the check with false.
            foreach (byte item in strtrue)
            {
                if (item != fi.ReadByte())
                {
                    fi.Close();
                    return false;
                }
            }
            fi.Close();
            return true;
        }

        /// <summary>
        /// Resolves a picked reference on an import into a layer name and a block name. The block
        /// name comes from the nested instance in the first GeometryInstance's symbol geometry that
        /// equals the picked object, and stays null when none matches. The layer name comes from
        /// the graphics style of that first GeometryInstance. Returns true whenever a layer name
        /// was found, even if the block name is null, and false for null inputs, non-import
        /// elements or a missing GeometryInstance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetBlockReferenceLayerAndName(Document doc, Reference elementref, out string layerName, out string blockName)
        {
            layerName = null;
            blockName = null;
            if (null == doc || null == elementref)
                return false;

            ImportInstance import = doc.GetElement(elementref) as ImportInstance;
            if (null == import)
                return false;

            Autodesk.Revit.DB.Options opt = new Options();
            GeometryElement geomElem = import.get_Geometry(opt);
            GeometryInstance geomInst = geomElem.FirstOrDefault(geoobj =>
            {
                return geoobj is GeometryInstance;
            }) as GeometryInstance;

            if (null == geomInst)
                return false;

            // The picked sub-object is read from the reference itself. When it is not a
            // GeometryInstance, such as a curve, it is null and no block name is found.
            GeometryInstance geoblock = import.GetGeometryObjectFromReference(elementref) as GeometryInstance;
            GeometryElement geomElemId = geomInst.SymbolGeometry;
            GeometryInstance geomInstGName = geomElemId.FirstOrDefault(geoobj =>
            {
                return geoobj is GeometryInstance && geoobj.Equals(geoblock);
            }) as GeometryInstance;

            if (null != geomInstGName)
                blockName = geomInstGName.Symbol.Name;

            GraphicsStyle grtstyle = doc.GetElement(geomInst.GraphicsStyleId) as GraphicsStyle;
            if (null != grtstyle)
                layerName = grtstyle.GraphicsStyleCategory.Name;
            else
                return false;

            return true;
        }

        /// <summary>
        /// Converts a CAD point to link units by dividing by the number of display units per
        /// internal foot, so the CAD values are read in the project's length display units. With
        /// millimetre display the factor is 304.8, so (3048, 1524, 0) becomes (10, 5, 0). The zero
        /// offset vector leaves the result unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ FromAutoCAD2LinkDwg(XYZ pt, CADLinkType type)
        {
            DisplayUnitType dut = type.Document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            //convert unit from AutoCAD to Revit
            double unitScale = UnitUtils.ConvertFromInternalUnits(1.0, dut);
            //set insert point offset by 0
            double offsetX = 0, offsetY = 0, offsetZ = 0;
            XYZ centerModify = new XYZ(pt.X, pt.Y, pt.Z);
            centerModify = new XYZ(centerModify.X / unitScale, centerModify.Y / unitScale, centerModify.Z / unitScale);
            XYZ f = new XYZ(offsetX, offsetY, offsetZ);
            return centerModify + f;
        }

        /// <summary>
        /// Scalar form of the same division; with millimetre display, 609.6 gives 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FromAutoCAD2LinkDwg(double dvalue, CADLinkType type)
        {
            DisplayUnitType dut = type.Document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            //convert unit from AutoCAD to Revit
            double unitScale = UnitUtils.ConvertFromInternalUnits(1.0, dut);
            //set insert point offset by 0
            double offsetX = 0;
            double f = dvalue / unitScale + offsetX;
            return f;
        }

        /// <summary>
        /// Inverse of FromAutoCAD2LinkDwg: it multiplies by the same display-unit factor, so 10
        /// becomes 3048 with millimetre display.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ FromLinkDwg2AutoCAD(XYZ pt, CADLinkType type)
        {
            DisplayUnitType dut = type.Document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            //convert unit from Revit to AutoCAD
            double unitScale = UnitUtils.ConvertFromInternalUnits(1.0, dut);
            //set insert point offset by 0
            double offsetX = 0, offsetY = 0, offsetZ = 0;
            XYZ centerModify = new XYZ(pt.X, pt.Y, pt.Z);
            centerModify = new XYZ(centerModify.X * unitScale, centerModify.Y * unitScale, centerModify.Z * unitScale);
            XYZ f = new XYZ(offsetX, offsetY, offsetZ);
            return centerModify + f;
        }

        /// <summary>
        /// Scalar inverse; with millimetre display, 2 becomes 609.6.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FromLinkDwg2AutoCAD(double dvalue, CADLinkType type)
        {
            DisplayUnitType dut = type.Document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            //convert unit from Revit to AutoCAD
            double unitScale = UnitUtils.ConvertFromInternalUnits(1.0, dut);
            //set insert point offset by 0
            double offsetX = 0;
            double f = dvalue * unitScale + offsetX;
            return f;
        }

        /// <summary>
        /// Chains the unit division with FromLinkDwg2Revit, using the CADLinkType of inst's own
        /// type. A type that is not a CADLinkType is null here, so the first step fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ FromAutoCAD2Revit(XYZ pt, Instance inst)
        {
            Document doc = inst.Document;
            CADLinkType type = doc.GetElement(inst.GetTypeId()) as CADLinkType;
            XYZ xyzCAD2LinkDwg = FromAutoCAD2LinkDwg(pt, type);
            XYZ xyzLink2Revit = FromLinkDwg2Revit(xyzCAD2LinkDwg, inst);
            return xyzLink2Revit;
        }

        /// <summary>
        /// Lengths need no transform, so only the unit division and the ScaleMultiplier division
        /// apply. With millimetre display and a multiplier of 1, 304.8 becomes 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FromAutoCAD2Revit(double dvalue, Instance inst)
        {
            Document doc = inst.Document;
            CADLinkType type = doc.GetElement(inst.GetTypeId()) as CADLinkType;
            double dvalueLink2Revit = FromAutoCAD2LinkDwg(dvalue, type) / type.ScaleMultiplier;
            return dvalueLink2Revit;
        }

        /// <summary>
        /// Undoes FromAutoCAD2Revit step by step. The forward instance transform reverses the
        /// inverse used there, multiplying by ScaleMultiplier reverses its division, and
        /// FromLinkDwg2AutoCAD reverses the unit division.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ FromRevit2AutoCAD(XYZ pt, Instance inst)
        {
            Document doc = inst.Document;
            CADLinkType type = doc.GetElement(inst.GetTypeId()) as CADLinkType;
            XYZ ptRevit2Link = inst.GetTransform().OfPoint(pt) * type.ScaleMultiplier;
            XYZ ptLink2CAD = FromLinkDwg2AutoCAD(ptRevit2Link, type);
            return ptLink2CAD;
        }

        /// <summary>
        /// Length version: multiplies by ScaleMultiplier and then by the display-unit factor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FromRevit2AutoCAD(double dvalue, Instance inst)
        {
            Document doc = inst.Document;
            CADLinkType type = doc.GetElement(inst.GetTypeId()) as CADLinkType;
            double dvalueRevit2CAD = FromLinkDwg2AutoCAD(dvalue * type.ScaleMultiplier, type);
            return dvalueRevit2CAD;
        }

        /// <summary>
        /// Divides by the link type's ScaleMultiplier and then applies the inverse of the instance
        /// transform. Example: with a multiplier of 1 and a transform that only translates by
        /// (10,0,0), the point (15,0,0) maps to (5,0,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ FromLinkDwg2Revit(XYZ pt, Instance inst)
        {
            Document doc = inst.Document;
            CADLinkType type = doc.GetElement(inst.GetTypeId()) as CADLinkType;
            XYZ m = new XYZ(pt.X / type.ScaleMultiplier, pt.Y / type.ScaleMultiplier, pt.Z / type.ScaleMultiplier);
            Transform toRevitCoord = inst.GetTransform().Inverse;
            return toRevitCoord.OfPoint(m);
        }

        /// <summary>
        /// The instance wrappers below bind the static conversions to the wrapped import.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ FromAutoCAD2Revit(XYZ pt)
        {
            return FromAutoCAD2Revit(pt, m_linkedDwginst);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ FromRevit2AutoCAD(XYZ pt)
        {
            return FromRevit2AutoCAD(pt, m_linkedDwginst);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double FromRevit2AutoCAD(double dvalue)
        {
            return FromRevit2AutoCAD(dvalue, m_linkedDwginst);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double FromAutoCAD2Revit(double dvalue)
        {
            return FromAutoCAD2Revit(dvalue, m_linkedDwginst);
        }

        /// <summary>
        /// Applies only the instance transform, without the ScaleMultiplier step, so it exactly
        /// reverses FromLinkDwg2Revit only when the multiplier is 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ FromRevit2LinkDwg(XYZ pt)
        {
            Transform tr = m_linkedDwginst.GetTransform();
            return tr.OfPoint(pt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ FromLinkDwg2Revit(XYZ pt)
        {
            return FromLinkDwg2Revit(pt, m_linkedDwginst);
        }

        /// <summary>
        /// Builds a transform that rotates about the Z axis by the block's plan angle, then
        /// translates by the block origin (converted by FromLinkDwg2Revit) minus the import
        /// transform's origin. Multiply applies the rotation first: with angle π/2 and a
        /// translation of (3,0,0), the point (1,0,0) goes to (0,1,0) and then to (3,1,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transform GetBlockToRevitTransForm(GeometryInstance blockInst)
        {
            Transform tr = blockInst.Transform;

            XYZ basept = tr.Origin;
            // The block origin is in link units and is converted to model coordinates.
            basept = FromLinkDwg2Revit(basept, m_linkedDwginst);

            XYZ vector = tr.OfVector(XYZ.BasisZ);

            // Same angle rule as in CreateInstnceByBlocks: when the block's Z axis is vertical,
            // the angle is read from BasisX.
            double angle = 0;
            if (vector.X != 0)
                angle = Math.Atan(vector.Y / vector.X);
            else if (vector.Y != 0)
                angle = Math.Atan(-(vector.X / vector.Y));
            else if (vector.X == 0 && vector.Y == 0)
                angle = Math.Atan2(tr.BasisX.Y, tr.BasisX.X);

            Autodesk.Revit.DB.Transform rotation = Transform.CreateRotation(XYZ.BasisZ, angle);
            Transform translation = Transform.CreateTranslation(basept - m_linkedDwginst.GetTransform().Origin);
            Transform te = translation.Multiply(rotation);
            return te;
        }

        /// <summary>
        /// Interactive block pick. The user first picks an anchor block, whose layer and block name
        /// are read, then a set of blocks that must include the anchor's import. Processing stops
        /// after the first reference unless that import lookup is null. That reference's layer is
        /// made visible, the nested block with the anchor's name under the pick point is located,
        /// and CADBlockInfo entries are built from its transform in AutoCAD units. Any exception,
        /// including a cancelled pick, returns "fail" with a null dwgInst.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SelectBlocks(UIApplication uiapp, out List<CADBlockInfo> CadBlockList, out string strTishiInfo
            , out ImportInstance dwgInst, bool bHideLayers = false)
        {
            Selection sel = uiapp.ActiveUIDocument.Selection;
            Document m_doc = uiapp.ActiveUIDocument.Document;
            Reference eref = null;
            List<string> strSuccess = new List<string>();
            int nblock = 0, nlayer = 0;
            Options op = new Options();
            GeometryInstance geoinstenceinst;
            CADBlockInfo ba;
            GeometryElement geoelem;
            List<GeometryInstance> instancelist;
            LinkedDwgHelper linkdwg;
            List<string> touchLayerList;

            CadBlockList = new List<CADBlockInfo>();
            try
            {
                strSuccess = new List<string>();
                eref = sel.PickObject(ObjectType.Element, new DwgBlockFilter(), "select block");
                if (null == eref || null == m_doc.GetElement(eref))
                {
                    strTishiInfo = "fail";
                    dwgInst = null;
                    return;
                }
                if (!GetBlockReferenceLayerAndName(m_doc, eref, out string strLayerName, out string strBlockName))
                {
                    strTishiInfo = "fail";
                    dwgInst = null;
                    return;
                }

                linkdwg = new LinkedDwgHelper(m_doc.GetElement(eref) as ImportInstance);
                // Every pick within one DWG shares that import's element id, so the FindIndex
                // below finds the first pick from the anchor's import, not necessarily the anchor
                // pick itself.
                List<Reference> cadBlockReferenceList = (from item in sel.PickObjects(ObjectType.Element, new DwgBlockFilter(), "select blocks")
                                                         select item).ToList<Reference>();
                if (null == cadBlockReferenceList || cadBlockReferenceList.Count <= 0)
                {
                    strTishiInfo = "fail";
                    dwgInst = null;
                    return;
                }
                int selectanchor = cadBlockReferenceList.FindIndex(item => item.ElementId.IntegerValue == eref.ElementId.IntegerValue);
                if (selectanchor == -1)
                {
                    strTishiInfo = "fail";
                    dwgInst = null;
                    return;
                }
                // That reference is moved to index 0 so its layer drives the visibility changes.
                Reference copiedCadFile = cadBlockReferenceList[selectanchor];
                cadBlockReferenceList.Remove(copiedCadFile);
                cadBlockReferenceList.Insert(0, copiedCadFile);

                for (int i = 0; i < cadBlockReferenceList.Count; i++)
                {
                    Reference selref = cadBlockReferenceList[i];

                    if (LinkedDwgHelper.GetBlockReferenceLayerAndName(m_doc, selref, out string relatedlayerName, out _))
                    {
                        if (i == 0)
                        {
                            linkdwg.SetVisibleLayers(new List<string>() { relatedlayerName }, true);
                            if (bHideLayers)
                            {
                                touchLayerList = new List<string>();
                                foreach (string layer in linkdwg.GetCanControlvisibleyLayers())
                                {
                                    if (layer != relatedlayerName)
                                        touchLayerList.Add(layer);
                                }
                                linkdwg.SetVisibleLayers(touchLayerList, false);
                            }
                        }

                        instancelist = new List<GeometryInstance>();
                        geoelem = m_doc.GetElement(selref).get_Geometry(op);
                        if (!strSuccess.Contains(relatedlayerName))
                        {
                            nlayer++;
                            strSuccess.Add(relatedlayerName);
                        }

                        foreach (GeometryObject geoobj in geoelem)
                        {
                            GeometryInstance geoinstfirst = geoobj as GeometryInstance;
                            if (null == geoinstfirst)
                                continue;

                            foreach (var geoobj_o in geoinstfirst.SymbolGeometry)
                            {
                                geoinstenceinst = geoobj_o as GeometryInstance;
                                if (null == geoinstenceinst)
                                    continue;
                                else
                                {
                                    instancelist.Add(geoinstenceinst);
                                }
                            }
                        }

                        if (instancelist.Count > 0)
                        {
                            // The pick point is flattened to Z 0 and must fall inside a candidate
                            // block's plan box, converted by FromLinkDwg2Revit, within a tolerance
                            // of 0.1. Candidates must also carry the anchor's block name.
                            XYZ pt_2d = (selref.GlobalPoint);
                            XYZ pt_2d_copy = new XYZ(pt_2d.X, pt_2d.Y, 0);
                            Transform tr = null;
                            string blockName = null;
                            GeometryInstance blockitem = null;
                            foreach (GeometryInstance geoblockitem in instancelist)
                            {
                                if (geoblockitem.Symbol.Name.Equals(strBlockName))
                                {
                                    BoundingBoxXYZ box = geoblockitem.GetInstanceGeometry().GetBoundingBox();
                                    XYZ boxMin = new XYZ(box.Min.X, box.Min.Y, 0);
                                    XYZ boxMax = new XYZ(box.Max.X, box.Max.Y, 0);

                                    boxMin = linkdwg.FromLinkDwg2Revit(boxMin);
                                    boxMax = linkdwg.FromLinkDwg2Revit(boxMax);

                                    Outline boxMaxMin = new Outline(boxMin, boxMax);
                                    if (boxMaxMin.Contains(pt_2d_copy, 0.1))
                                    {
                                        tr = geoblockitem.Transform;
                                        blockName = geoblockitem.Symbol.Name;
                                        blockitem = geoblockitem;
                                        break;
                                    }
                                }
                                else
                                    continue;
                            }
                            if (tr == null)
                            {
                                sel.SetElementIds(new List<ElementId> { eref.ElementId });
                                strTishiInfo = "Please Use Object Snap To Pick The Given Cad Insert Point";
                                dwgInst = null;
                                return;
                            }
                            ImportInstance dwgInstTemp = linkdwg.m_doc.GetElement(copiedCadFile) as ImportInstance;
                            if (null == dwgInstTemp)
                                continue;

                            // Atan2 returns a value in (-π, π], so the first test below also
                            // catches every negative rotation.
                            double rotation = Math.Atan2(tr.BasisX.Y, tr.BasisX.X);
                            double xScale = tr.BasisX.GetLength(), yScale = tr.BasisY.GetLength();

                            // widthScale starts at 1 for millimetre display units and at 1/304.8
                            // otherwise. It is replaced by xScale (near-zero, negative or
                            // half-turn rotations) or yScale (other rotations) only when the two
                            // scales differ by more than 1e-6. Example: rotation π/2 with scales 2
                            // and 3 gives 3.
                            double widthScale = 0.0;
                            Units tt = m_doc.GetUnits();
                            if (tt.GetFormatOptions(UnitType.UT_Length).DisplayUnits == DisplayUnitType.DUT_MILLIMETERS)
                                widthScale = 1;
                            else
                                widthScale = 1.0 / 304.8;

                            if (rotation < 1e-6 || (rotation > 2 * Math.PI - 1e-6 && rotation < 2 * Math.PI + 1e-6) || (rotation > Math.PI - 1e-6 && rotation < Math.PI + 1e-6))
                            {
                                if (Math.Abs(xScale - yScale) > 1e-6)
                                    widthScale = xScale;
                            }
                            else
                            {
                                if (Math.Abs(xScale - yScale) > 1e-6)
                                    widthScale = yScale;
                            }

                            string strwidthScale = "1";
                            if (widthScale > 1e-10)
                                strwidthScale = widthScale.ToString();

                            CADLinkType type = linkdwg.m_doc.GetElement(dwgInstTemp.GetTypeId()) as CADLinkType;
                            // The block origin and its box corners, mapped through the block
                            // transform, are converted to AutoCAD units for CADBlockInfo.
                            XYZ tempPt = FromLinkDwg2AutoCAD(tr.Origin, type),
                                tempPt1 = FromLinkDwg2AutoCAD(tr.OfPoint(blockitem.GetInstanceGeometry().GetBoundingBox().Min), type),
                                tempPt2 = FromLinkDwg2AutoCAD(tr.OfPoint(blockitem.GetInstanceGeometry().GetBoundingBox().Max), type);

                            BoundingBoxXYZ insBoundingBox = new BoundingBoxXYZ();
                            insBoundingBox.Max = tempPt2;
                            insBoundingBox.Min = tempPt1;
                            // One CADBlockInfo is added per layer in strSuccess, each with the
                            // same block data but a different layer name; nblock counts them.
                            foreach (string item in strSuccess)
                            {
                                double dangle = Convert.ToDouble(rotation);
                                ba = new CADBlockInfo(blockName, tempPt, insBoundingBox, dangle, item, linkdwg.m_doc);
                                ba.m_widthscale = strwidthScale;
                                ba.m_scalex = xScale;
                                ba.m_scaley = yScale;
                                CadBlockList.Add(ba);
                                nblock++;
                            }
                            break;
                        }
                        else
                        {
                            strTishiInfo = "fail";
                            dwgInst = null;
                            return;
                        }
                    }
                    else
                    {
                        strTishiInfo = "fail";
                        dwgInst = null;
                        return;
                    }
                }
                // The summary reads "selected <n> blocks, currently <m> layers", with an extra
                // line saying that all other related layers were hidden when bHideLayers is set.
                strTishiInfo = "选取了 <" + nblock + "> 个块, " + "当前有 <" + nlayer + "> 个图层";
                if (bHideLayers)
                    strTishiInfo = "选取了 <" + nblock + "> 个块, " + "当前有 <" + nlayer + "> 个图层" + "\n" + "已自动隐藏其它所有关联图层";

                dwgInst = linkdwg.m_doc.GetElement(eref) as ImportInstance;
                return;
            }
            catch (Exception)
            {
                strTishiInfo = "fail";
                dwgInst = null;
                return;
            }
        }

        /// <summary>
        /// Interactive curve pick. After an anchor curve and a set of curves are picked, the
        /// anchor's import is moved to the front and the list is walked until the first Line, Arc
        /// or PolyLine. For that curve, the clicked point and the endpoint opposite the click are
        /// returned in model coordinates. Each newly seen layer is made visible and, with
        /// bHideLayers, every layer not yet seen is hidden. dwgInst is set only when the walk ends
        /// normally; early returns and exceptions leave it null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SelectCurves(UIApplication uiapp, out List<XYZ> closeToclickPtList, out List<XYZ> clickPtList
            , out string layerName, out ImportInstance dwgInst, bool bHideLayers = false)
        {
            Selection sel = uiapp.ActiveUIDocument.Selection;
            Document m_doc = uiapp.ActiveUIDocument.Document;
            closeToclickPtList = new List<XYZ>();
            clickPtList = new List<XYZ>();
            layerName = null;
            dwgInst = null;
            try
            {

                Reference eref = sel.PickObject(ObjectType.Element, new DwgPolyLineFilter(), "select the curve");
                if (null == eref || null == m_doc.GetElement(eref))
                    return;

                LinkedDwgHelper linkdwg = new LinkedDwgHelper(m_doc.GetElement(eref) as ImportInstance);
                List<Reference> curvelist = (from item in sel.PickObjects(ObjectType.Element, new DwgPolyLineFilter(), "select the curves")
                                             select item).ToList<Reference>();
                if (null == curvelist || curvelist.Count <= 0)
                    return;

                int selectanchor = curvelist.FindIndex(item => item.ElementId.IntegerValue == eref.ElementId.IntegerValue);
                if (selectanchor == -1)
                    return;

                Reference copiedCadFile = curvelist[selectanchor];
                curvelist.Remove(copiedCadFile);
                curvelist.Insert(0, copiedCadFile);

                List<string> refelementLayerNameList = new List<string>();
                List<string> refelementLayerNameTempList = new List<string>();
                foreach (Reference selref in curvelist)
                {
                    GeometryObject geo = null;
                    GraphicsStyle gr = null;
                    if (null != m_doc.GetElement(selref))
                    {
                        if (LinkedDwgHelper.GetBlockReferenceLayerAndName(m_doc, selref, out string strLayerName, out _) == false)
                            return;
                        else
                        {
                            geo = m_doc.GetElement(selref).GetGeometryObjectFromReference(selref);
                            gr = m_doc.GetElement(geo.GraphicsStyleId) as GraphicsStyle;
                        }

                        if (!refelementLayerNameList.Contains(strLayerName))
                        {
                            refelementLayerNameList.Add(strLayerName);
                            layerName = strLayerName;
                            linkdwg.SetVisibleLayers(new List<string>() { strLayerName }, true);
                            if (bHideLayers)
                            {
                                refelementLayerNameTempList.Clear();
                                foreach (string layer in linkdwg.GetCanControlvisibleyLayers())
                                {
                                    if (!refelementLayerNameList.Contains(layer))
                                        refelementLayerNameTempList.Add(layer);
                                }

                                linkdwg.SetVisibleLayers(refelementLayerNameTempList, false);
                            }
                        }

                        if (strLayerName == null)
                            return;

                        XYZ pt_3d = selref.GlobalPoint;

                        if (geo is Autodesk.Revit.DB.Line)
                        {
                            Autodesk.Revit.DB.Line li = geo as Autodesk.Revit.DB.Line;
                            XYZ startpt = linkdwg.FromLinkDwg2Revit(li.GetEndPoint(0));
                            XYZ endpt = linkdwg.FromLinkDwg2Revit(li.GetEndPoint(1));

                            XYZ pt = null;
                            // The returned point is the end opposite the click: an end equal to
                            // the click yields the other end, and otherwise the farther end wins.
                            // Example: start (0,0,0), end (10,0,0) and click (2,0,0) give
                            // distances 2 and 8, so (10,0,0) is returned.
                            if (startpt.IsAlmostEqualTo(pt_3d))
                                pt = endpt;
                            else if (endpt.IsAlmostEqualTo(pt_3d))
                                pt = startpt;

                            if (pt == null)
                            {
                                double dlength1 = startpt.DistanceTo(pt_3d);
                                double dlength2 = endpt.DistanceTo(pt_3d);
                                if (dlength2 > dlength1)
                                    pt = endpt;
                                else
                                    pt = startpt;
                            }

                            closeToclickPtList.Add(pt);
                            clickPtList.Add(pt_3d);
                            // The break ends the walk after the first curve; other geometry types
                            // fall through to the next reference.
                            break;
                        }
                        else if (geo is Autodesk.Revit.DB.Arc)
                        {
                            Autodesk.Revit.DB.Arc li = geo as Autodesk.Revit.DB.Arc;

                            // The arc's ends come from normalized parameters 0 and 1.
                            XYZ startpt = linkdwg.FromLinkDwg2Revit(li.Evaluate(0, true));
                            XYZ endpt = linkdwg.FromLinkDwg2Revit(li.Evaluate(1, true));

                            XYZ pt = null;
                            if (startpt.IsAlmostEqualTo(pt_3d))
                                pt = endpt;
                            else if (endpt.IsAlmostEqualTo(pt_3d))
                                pt = startpt;

                            if (pt == null)
                            {
                                double dlength1 = startpt.DistanceTo(pt_3d);
                                double dlength2 = endpt.DistanceTo(pt_3d);
                                if (dlength2 > dlength1)
                                    pt = endpt;
                                else
                                    pt = startpt;
                            }

                            closeToclickPtList.Add(pt);
                            clickPtList.Add(pt_3d);
                            break;
                        }
                        else if (geo is PolyLine)
                        {
                            PolyLine li = geo as PolyLine;

                            // A PolyLine's ends are its first and last coordinates.
                            XYZ startpt = linkdwg.FromLinkDwg2Revit(li.GetCoordinate(0));
                            XYZ endpt = linkdwg.FromLinkDwg2Revit(li.GetCoordinate(li.NumberOfCoordinates - 1));

                            XYZ pt = null;
                            if (startpt.IsAlmostEqualTo(pt_3d))
                                pt = endpt;
                            else if (endpt.IsAlmostEqualTo(pt_3d))
                                pt = startpt;

                            if (pt == null)
                            {
                                double dlength1 = startpt.DistanceTo(pt_3d);
                                double dlength2 = endpt.DistanceTo(pt_3d);
                                if (dlength2 > dlength1)
                                    pt = endpt;
                                else
                                    pt = startpt;
                            }

                            closeToclickPtList.Add(pt);
                            clickPtList.Add(pt_3d);
                            break;
                        }
                        else
                            continue;
                    }
                    else
                        return;
                }
                dwgInst = linkdwg.m_doc.GetElement(eref) as ImportInstance;
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Interactive pick of one DWG entity, with three modes. With bHideLayers, the layer and
        /// block name come from GetBlockReferenceLayerAndName and every other layer is hidden.
        /// Otherwise, bFecthEntityName first fills the names and returns at once when
        /// bonlyLayerName is set. Failing that, the nested block under the pick point is searched
        /// for in the import's first GeometryInstance, and with bFilterText a block on a layer
        /// whose name contains TEXT, in any case, is rejected. Failures and exceptions return a
        /// null dwgInst and selref.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SelectObject(UIApplication uiapp, string strTishi, bool bFilterText, out string strLayerName
            , out ImportInstance dwgInst, out Reference selref, out string strBlockName, bool bHideLayers = false
            , bool bFecthEntityName = false, bool bonlyLayerName = true)
        {
            Selection sel = uiapp.ActiveUIDocument.Selection;
            Document m_doc = uiapp.ActiveUIDocument.Document;
            GeometryObject geo = null;
            GraphicsStyle gr = null;
            strLayerName = null;
            strBlockName = null;
            List<string> refelementLayerNameList;

            try
            {
                Reference eref = sel.PickObject(ObjectType.Element, new DwgBlockFilter() { bFecthEntityName = bFecthEntityName }, strTishi);
                if (null == eref || null == m_doc.GetElement(eref))
                {
                    dwgInst = null;
                    selref = null;
                    return;
                }

                if (bHideLayers)
                {
                    if (LinkedDwgHelper.GetBlockReferenceLayerAndName(m_doc, eref, out strLayerName, out strBlockName) == false)
                    {
                        dwgInst = null;
                        selref = null;
                        return;
                    }

                    LinkedDwgHelper linkdwg = new LinkedDwgHelper(m_doc.GetElement(eref) as ImportInstance);
                    linkdwg.SetVisibleLayers(new List<string>() { strLayerName }, true);

                    refelementLayerNameList = new List<string>();
                    foreach (string layer in linkdwg.GetCanControlvisibleyLayers())
                    {
                        if (layer != strLayerName)
                            refelementLayerNameList.Add(layer);
                    }

                    linkdwg.SetVisibleLayers(refelementLayerNameList, false);

                    dwgInst = linkdwg.m_linkedDwginst;
                    selref = eref;
                    return;
                }
                else
                {
                    if (bFecthEntityName)
                    {
                        if (LinkedDwgHelper.GetBlockReferenceLayerAndName(m_doc, eref, out strLayerName, out strBlockName) == false)
                        {
                            dwgInst = null;
                            selref = null;
                            return;
                        }

                        if (bonlyLayerName)
                        {
                            dwgInst = m_doc.GetElement(eref) as ImportInstance;
                            selref = eref;
                            return;
                        }
                    }

                    LinkedDwgHelper linkdwg = new LinkedDwgHelper(m_doc.GetElement(eref) as ImportInstance);
                    ImportInstance dwgInstTemp = linkdwg.m_doc.GetElement(eref) as ImportInstance;
                    if (dwgInstTemp != null)
                    {
                        Autodesk.Revit.DB.Options op = new Options();
                        GeometryElement geoelem = dwgInstTemp.get_Geometry(op);
                        XYZ pt_2d = new XYZ(eref.GlobalPoint.X, eref.GlobalPoint.Y, 0);
                        string blockName = strBlockName;
                        foreach (GeometryObject geoobj in geoelem)
                        {
                            GeometryInstance geoinst = geoobj as GeometryInstance;
                            if (geoinst == null)
                                continue;

                            Transform tr = geoinst.Transform;
                            // The first nested instance that matches blockName, when one is known,
                            // and whose flattened box contains the pick point within 0.1 is taken.
                            // The box is mapped by the outer transform and then by
                            // FromLinkDwg2Revit.
                            GeometryInstance geoblock = geoinst.SymbolGeometry.FirstOrDefault(geoitem =>
                            {
                                GeometryInstance blockinst = geoitem as GeometryInstance;
                                if (blockinst == null)
                                    return false;

                                if (blockName != null && !blockinst.Symbol.Name.Equals(blockName))
                                    return false;

                                BoundingBoxXYZ box = blockinst.GetInstanceGeometry().GetBoundingBox();
                                XYZ boxMin = tr.OfPoint(new XYZ(box.Min.X, box.Min.Y, 0));
                                XYZ boxMax = tr.OfPoint(new XYZ(box.Max.X, box.Max.Y, 0));
                                boxMin = FromLinkDwg2Revit(boxMin, dwgInstTemp);
                                boxMax = FromLinkDwg2Revit(boxMax, dwgInstTemp);
                                boxMin = new XYZ(boxMin.X, boxMin.Y, 0);
                                boxMax = new XYZ(boxMax.X, boxMax.Y, 0);
                                Outline bax = new Outline(boxMin, boxMax);
                                return bax.Contains(pt_2d, 0.1);
                            }) as GeometryInstance;

                            if (geoblock != null)
                            {
                                geo = geoblock;
                                gr = m_doc.GetElement(geo.GraphicsStyleId) as GraphicsStyle;
                                dwgInst = dwgInstTemp;
                                // With a null graphics style the ?. chain yields null, and null !=
                                // -1 is true, so bFilterText also rejects blocks that have no
                                // style.
                                if (bFilterText == true && gr?.GraphicsStyleCategory.Name.ToUpper().IndexOf("TEXT") != -1)
                                {
                                    dwgInst = null;
                                    selref = null;
                                    return;
                                }
                                strLayerName = gr?.GraphicsStyleCategory.Name;
                                strBlockName = geoblock.Symbol.Name;
                                selref = eref;
                            }
                            else
                            {
                                dwgInst = null;
                                selref = null;
                                return;
                            }

                            // Only the first GeometryInstance of the import is examined.
                            return;
                        }

                        dwgInst = null;
                        selref = null;
                        return;
                    }
                    else
                    {
                        dwgInst = null;
                        selref = null;
                        return;
                    }
                }
            }
            catch
            {
                dwgInst = null;
                selref = null;
                return;
            }
        }

        /// <summary>
        /// Picks a hatch through DwgHatchFilter. With bHideLayers, the layer comes from
        /// GetBlockReferenceLayerAndName and all other layers are hidden. Otherwise the layer is
        /// the graphics style category of the picked geometry object, and a missing style throws
        /// inside the try, which gives null outputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SelectHatch(UIApplication uiapp, string strTishi, out string strLayerName
            , out ImportInstance dwgInst, out Reference selref, bool bHideLayers = false)
        {
            Selection sel = uiapp.ActiveUIDocument.Selection;
            Document m_doc = uiapp.ActiveUIDocument.Document;
            GeometryObject geo = null;

            strLayerName = null;
            GraphicsStyle gr = null;
            List<string> refelementLayerNameList;
            try
            {
                Reference eref = sel.PickObject(ObjectType.Element, new DwgHatchFilter() { uiapplication = uiapp }, strTishi);
                if (null == eref || null == m_doc.GetElement(eref))
                {
                    dwgInst = null;
                    selref = null;
                    return;
                }

                if (bHideLayers)
                {
                    if (LinkedDwgHelper.GetBlockReferenceLayerAndName(m_doc, eref, out strLayerName, out _) == false)
                    {
                        dwgInst = null;
                        selref = null;
                        return;
                    }

                    // Building the helper also runs the constructor's Active check, and a failure
                    // there lands in the catch.
                    LinkedDwgHelper linkdwg = new LinkedDwgHelper(m_doc.GetElement(eref) as ImportInstance);
                    linkdwg.SetVisibleLayers(new List<string>() { strLayerName }, true);

                    refelementLayerNameList = new List<string>();
                    foreach (string layer in linkdwg.GetCanControlvisibleyLayers())
                    {
                        if (layer != strLayerName)
                            refelementLayerNameList.Add(layer);
                    }

                    linkdwg.SetVisibleLayers(refelementLayerNameList, false);
                    dwgInst = linkdwg.m_linkedDwginst;
                    selref = eref;
                    return;
                }
                else
                {
                    LinkedDwgHelper linkdwg = new LinkedDwgHelper(m_doc.GetElement(eref) as ImportInstance);
                    geo = m_doc.GetElement(eref).GetGeometryObjectFromReference(eref);
                    gr = m_doc.GetElement(geo.GraphicsStyleId) as GraphicsStyle;
                    dwgInst = linkdwg.m_doc.GetElement(eref) as ImportInstance;
                    selref = eref;
                    strLayerName = gr.GraphicsStyleCategory.Name;
                    return;
                }
            }
            catch
            {
                dwgInst = null;
                selref = null;
                return;
            }
        }

        /// <summary>
        /// Re-prompts until the pick resolves to an ImportInstance; cancelling, or any other
        /// exception from the pick, returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImportInstance SelectLinkedDwg(UIApplication uiapp)
        {
            Document m_doc = uiapp.ActiveUIDocument.Document;
            Selection sel = uiapp.ActiveUIDocument.Selection;
            ImportInstance dwgInst = null;
            Reference selref = null;
            while (true)
            {
                string strTishi = "Select object from Cad";
                try
                {
                    selref = sel.PickObject(ObjectType.Element, new DwgBlockFilter(), strTishi);
                    dwgInst = m_doc.GetElement(selref) as ImportInstance;
                    if (dwgInst == null)
                        continue;

                    return dwgInst;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Measures the distance between two picked points and writes it to control in the
        /// document's length display units, rounded up to an integer: 1 foot with millimetre
        /// display is 304.8 and shows as 305. The first PickObject is outside the try, so
        /// cancelling it reaches the caller; a cancel on either point pick clears the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MeasureDist(UIApplication uiapp, System.Windows.Forms.TextBox control)
        {
            // The Revit main window is activated so that the picks happen there.
            Form nform = Control.FromHandle(
              uiapp.MainWindowHandle) as Form;
            control.Text = "";
            if (nform != null)
                nform.Activate();
            if (uiapp == null)
                return;

            Selection sel = uiapp.ActiveUIDocument.Selection;
            sel.PickObject(ObjectType.Element, "请选择视图中的其中有2个块体的链接CAD,左下角状态栏会显示两个块体的距离");
            try
            {
                XYZ pt1 = sel.PickPoint("请选择视图中的第一个点");
                if (pt1 == null)
                {
                    control.Text = "";
                    return;
                }
                XYZ pt2 = sel.PickPoint("请选择视图中的第二个点");
                if (pt2 == null)
                {
                    control.Text = "";
                    return;
                }
                double dist = pt1.DistanceTo(pt2);
                int radius = (int)Math.Ceiling(UnitUtils.ConvertFromInternalUnits(dist,
                    uiapp.ActiveUIDocument.Document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits));
                control.Text = Convert.ToString(radius);
                return;
            }
            catch
            {
                control.Text = "";
                return;
            }
        }

        /// <summary>
        /// Formats names for display, followed by a line naming the import (文件 means "file"). When
        /// there are two or more entries and all are equal, only the first is shown; otherwise the
        /// entries are joined with commas. With bblock, " 中的一个实例块" ("an instance block in") follows
        /// the names. For example, ["A","A"] gives "A" and ["A","B","A"] gives "A,B,A". An empty
        /// list throws, because the index Count - 1 is -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConverListToString(List<string> strlist, ImportInstance dwgInst, bool bblock = false)
        {
            string layerInfo = null;
            bool bsame = false;
            if (bblock == false)
            {
                if (strlist.Count > 1)
                {
                    for (int i = 1; i < strlist.Count; i++)
                    {
                        // The loop breaks on the first mismatch, so bsame ends true only when
                        // every entry equals the first.
                        bsame = strlist[0].Equals(strlist[i]);
                        if (bsame == false)
                        {
                            break;
                        }
                    }
                    if (bsame == true)
                    {
                        layerInfo = strlist[0] + "\r\n" + "(文件 " + dwgInst.Name + ")";
                        return layerInfo;
                    }
                }

                for (int i = 0; i < strlist.Count - 1; i++)
                {
                    layerInfo += strlist[i] + ",";
                }

                layerInfo += strlist[strlist.Count - 1];
                layerInfo += "\r\n" + "(文件 " + dwgInst.Name + ")";
                return layerInfo;
            }
            else
            {
                if (strlist.Count > 1)
                {
                    for (int i = 1; i < strlist.Count; i++)
                    {
                        bsame = strlist[0].Equals(strlist[i]);
                        if (bsame == false)
                        {
                            break;
                        }
                    }
                    if (bsame == true)
                    {
                        layerInfo = strlist[0] + " 中的一个实例块" + "\r\n" + "(文件 " + dwgInst.Name + ")";
                        return layerInfo;
                    }
                }

                for (int i = 0; i < strlist.Count - 1; i++)
                {
                    layerInfo += strlist[i] + ",";
                }

                layerInfo += strlist[strlist.Count - 1] + " 中的一个实例块";
                layerInfo += "\r\n" + "(文件 " + dwgInst.Name + ")";
                return layerInfo;
            }
        }
    }
}
