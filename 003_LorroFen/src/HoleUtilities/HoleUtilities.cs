/*
 * Cuts openings in Revit walls where pipes, ducts and cable trays pass through them, placing hole
 * family instances and, for pipes, optional casing instances. Each public Cut… entry point reads
 * the element's size and centreline, mapping the centreline through the link transform when the
 * element lives in a linked model. It then finds or loads the needed hole family from a Family
 * folder next to the add-in and hands off to one of three Create… routines. Those routines find
 * crossed walls with a thin solid along the centreline, put the hole midway between the wall's two
 * side faces, pick or duplicate a sized type and set elevation parameters. Two static flags steer
 * casing placement and height reference, and no method opens its own transaction.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace HoleTools
{
    /// <summary>
    /// All members are static, so the only state kept between calls is the two flags below. Callers
    /// must hold an open transaction, because loading families, duplicating types and creating
    /// instances all modify the document.
    /// </summary>
    public class HoleUtilities
    {
        /// <summary>
        /// When true, CreateHoleAndCasingUsingPipe also places a casing instance along the pipe
        /// through each wall it cuts; the duct and tray routines do not read it. Because it is
        /// static, a value set for one command stays in force for later calls until it is changed.
        /// </summary>
        public static bool hasCasing = false;

        /// <summary>
        /// Chooses the base for the 洞顶高 and 洞中心高 hole parameters and the casing's 中心高. When true
        /// the wall's base level elevation is added, so the values are heights in project terms
        /// rather than above that level. All three Create… routines read it.
        /// </summary>
        public static bool heightRelative0 = false;

        /// <summary>
        /// Entry point for a pipe in the host document. The pipe's own diameter (0 if the parameter
        /// is missing) goes to the callee as the size to step up from, while specifiedDiameter is
        /// used only when SizeMode is true. Returns false only when the Family folder is missing,
        /// and true otherwise whatever the placement did.
        /// </summary>
        public static bool CutWallByPipe(Document doc, Pipe pipe, bool SizeMode, double specifiedDiameter, double offset, int upperLevel)
        {
            bool succeeds = true;

            Parameter doclength = null;
            double length = 0;
            // The diameter comes back in Revit's internal unit, feet, and every size comparison
            // further on is made in feet.
            doclength = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            if (doclength != null)
            {
                length = doclength.AsDouble();
            }
            // The pipe must be curve-based: a pipe without a LocationCurve leaves pipeCurve null
            // and the next line would throw.
            LocationCurve pipeCurve = pipe.Location as LocationCurve;

            Curve curve = pipeCurve.Curve;
            XYZ startPoint = curve.GetEndPoint(0);

            XYZ endPoint1 = curve.GetEndPoint(1);

            XYZ vector = endPoint1 - startPoint;

            string fileName = "";
            // The family folder is found relative to the add-in assembly, one directory above the
            // folder holding the DLL. For an assembly in X\bin this gives X\Family.
            string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(HoleUtilities)).Location);
            string directory = Path.GetDirectoryName(folder);
            fileName = directory + "\\Family";

            // Without the folder nothing can be loaded, so a dialog is shown and the method
            // returns false before the document is touched.
            if (fileName == null || !Directory.Exists(fileName))
            {
                TaskDialog.Show("管道开洞口", string.Format("未找到洞口族文件夹Family", fileName));
                return false;
            }

            Family holeFamily = null;
            // A family already in the document is reused when its name matches exactly, so
            // repeated runs do not reload it; only when none matches is the .rfa loaded from the
            // folder. LoadFamily's return value is not checked, so a failed load leaves holeFamily
            // null.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Family));
            var elems = from elem1 in collector.Cast<Element>()
                        where elem1.Name.Equals("圆洞口")
                        select elem1;
            if (elems.Count() > 0)
            {
                holeFamily = elems.First() as Family;
            }
            else
            {
                doc.LoadFamily(fileName + "\\圆洞口.rfa", out holeFamily);
            }

            // Same find-or-load step for the casing family. It runs even when hasCasing is false,
            // because the casing decision is made later, wall by wall.
            Family casingFamily = null;
            FilteredElementCollector collector2 = new FilteredElementCollector(doc);
            collector2.OfClass(typeof(Family));
            var elems2 = from elem1 in collector2.Cast<Element>()
                         where elem1.Name.Equals("橄榄山穿墙套管")
                         select elem1;
            if (elems2.Count() > 0)
            {
                casingFamily = elems2.First() as Family;
            }
            else
            {
                doc.LoadFamily(fileName + "\\橄榄山穿墙套管.rfa", out casingFamily);
            }

            // extendDist is passed as 0, so any casing spans exactly from one wall face to the
            // other.
            CreateHoleAndCasingUsingPipe(doc, curve, holeFamily, casingFamily, SizeMode, specifiedDiameter, length, offset, 0, upperLevel);

            return succeeds;
        }

        /// <summary>
        /// Floor counterpart of CutWallByPipe. The diameter argument is overwritten by the pipe's
        /// own diameter when that parameter exists. The method checks the Family folder, finds or
        /// loads the family 板圆洞口 and returns true; it places no instance itself.
        /// </summary>
        public static bool CutFloorByPipe(Document doc, Pipe pipe, bool SizeMode, double diameter, double offset, int upperLevel)
        {
            bool succeeds = true;

            Parameter doclength = null;
            doclength = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            if (doclength != null)
            {
                diameter = doclength.AsDouble();
            }
            LocationCurve pipeCurve = pipe.Location as LocationCurve;

            Curve curve = pipeCurve.Curve;
            XYZ startPoint = curve.GetEndPoint(0);

            XYZ endPoint1 = curve.GetEndPoint(1);

            XYZ vector = endPoint1 - startPoint;

            string fileName = "";
            string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(HoleUtilities)).Location);
            string directory = Path.GetDirectoryName(folder);
            fileName = directory + "\\Family";

            if (fileName == null || !Directory.Exists(fileName))
            {
                TaskDialog.Show("管道开洞口", string.Format("未找到洞口族文件夹“Family”", fileName, directory));
                return false;
            }

            Family holeFamily = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Family));
            var elems = from elem1 in collector.Cast<Element>()
                        where elem1.Name.Equals("板圆洞口")
                        select elem1;
            if (elems.Count() > 0)
            {
                holeFamily = elems.First() as Family;
            }
            else
            {
                doc.LoadFamily(fileName + "\\板圆洞口.rfa", out holeFamily);
            }

            return succeeds;
        }

        /// <summary>
        /// Entry point for a duct in the host document. It works out the duct's shape and section
        /// size, picks the round or rectangular hole family to match, and delegates to
        /// CreateHoleUsingDuctCurve. height, width and diameter are the user sizes taken only when
        /// SizeMode is true; otherwise offset is added to the duct's own size.
        /// </summary>
        public static bool CutWallByDuct(Document doc, Duct duct, bool SizeMode,
            double height, double width, double diameter, double offset)
        {
            bool succeeds = true;

            DuctShape shape = DuctShape.Rectangle;
            double diameterDuct = 0;
            double heightDuct = 0;
            double widthDuct = 0;

            // A duct that exposes a diameter parameter is treated as round, and its width and
            // height stay 0. Any other duct has its width and height read, and its shape is then
            // split between Rectangle and Ellipse.
            Parameter doc_diameter = duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            if (doc_diameter != null)//确定圆的还是方的风管
            {
                diameterDuct = doc_diameter.AsDouble();
                shape = DuctShape.Round;
            }
            else
            {
                Parameter doc_width = duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                widthDuct = doc_width.AsDouble();//宽度

                Parameter doc_height = duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                heightDuct = doc_height.AsDouble();//高度

                // The calculated-size value is compared with (width + height) × 2 × the element's
                // curve length. A difference under 0.1 selects Rectangle and anything else selects
                // Ellipse. Both non-round shapes later get the same rectangular hole family and
                // the same width/height sizing.
                Parameter doc_total_length = duct.get_Parameter(BuiltInParameter.RBS_PIPE_CALCULATED_SIZE);
                double width_total = doc_total_length.AsDouble();//宽度加保温层厚度

                Parameter doc_Pi = duct.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                double Pi = doc_Pi.AsDouble();

                double ns = (widthDuct + heightDuct) * 2 * Pi;

                if (System.Math.Abs(width_total - ns) < 0.1)
                {
                    shape = DuctShape.Rectangle;
                }
                else
                {
                    shape = DuctShape.Ellipse;
                }
            }

            LocationCurve ductCurve = duct.Location as LocationCurve;

            // The curve is passed on in host coordinates as it stands; the linked variant rebuilds
            // it through the link transform instead.
            Curve curve = ductCurve.Curve;
            XYZ startPoint = curve.GetEndPoint(0);

            XYZ endPoint1 = curve.GetEndPoint(1);

            XYZ vector = endPoint1 - startPoint;

            string fileName = "";
            string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(HoleUtilities)).Location);
            string directory = Path.GetDirectoryName(folder);
            fileName = directory + "\\Family";

            if (fileName == null || !Directory.Exists(fileName))
            {
                TaskDialog.Show("管道开洞口", string.Format("未找到洞口族文件夹“Family”", fileName, directory));
                return false;
            }

            Family holeFamily = null;
            // Round ducts get the circular hole family and both non-round shapes get the
            // rectangular one. The family must match what CreateHoleUsingDuctCurve reads:
            // GENERIC_WIDTH alone for round holes, GENERIC_WIDTH and GENERIC_HEIGHT otherwise.
            if (shape == DuctShape.Round)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(Family));
                var elems = from elem1 in collector.Cast<Element>()
                            where elem1.Name.Equals("圆洞口")
                            select elem1;
                if (elems.Count() > 0)
                {
                    holeFamily = elems.First() as Family;
                }
                else
                {
                    doc.LoadFamily(fileName + "\\圆洞口.rfa", out holeFamily);
                }
            }
            else if (shape == DuctShape.Ellipse || shape == DuctShape.Rectangle)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(Family));
                var elems = from elem1 in collector.Cast<Element>()
                            where elem1.Name.Equals("方洞口")
                            select elem1;
                if (elems.Count() > 0)
                {
                    holeFamily = elems.First() as Family;
                }
                else
                {
                    doc.LoadFamily(fileName + "\\方洞口.rfa", out holeFamily);
                }
            }

            // heightDuct and widthDuct are 0 for a round duct, and diameterDuct is 0 otherwise;
            // the callee reads only the set that matches shape.
            CreateHoleUsingDuctCurve(doc, curve, shape, holeFamily, SizeMode,
                heightDuct, widthDuct, height, width,
                diameterDuct, diameter, offset);

            return succeeds;
        }

        /// <summary>
        /// Entry point for a cable tray in the host document. The tray is always given the
        /// rectangular hole family, and its size comes from the element unless SizeMode is true.
        /// </summary>
        public static bool CutWallByTray(Document doc, CableTray tray, bool SizeMode, double height, double width, double diameter, double offset)
        {
            bool succeeds = true;

            double heightTray = 0;
            double widthTray = 0;
            // Tray sizes come from the CableTray properties rather than from parameters, and are
            // in feet like the other sizes.
            heightTray = tray.Height;
            widthTray = tray.Width;
            LocationCurve trayCurve = tray.Location as LocationCurve;

            Curve curve = trayCurve.Curve;
            XYZ startPoint = curve.GetEndPoint(0);

            XYZ endPoint1 = curve.GetEndPoint(1);

            XYZ vector = endPoint1 - startPoint;

            string fileName = "";
            string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(HoleUtilities)).Location);
            string directory = Path.GetDirectoryName(folder);
            fileName = directory + "\\Family";

            if (fileName == null || !Directory.Exists(fileName))
            {
                TaskDialog.Show("管道开洞口", string.Format("未找到洞口族文件夹“Family”", fileName, directory));
                return false;
            }

            Family holeFamily = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Family));
            var elems = from elem1 in collector.Cast<Element>()
                        where elem1.Name.Equals("方洞口")
                        select elem1;
            if (elems.Count() > 0)
            {
                holeFamily = elems.First() as Family;
            }
            else
            {
                doc.LoadFamily(fileName + "\\方洞口.rfa", out holeFamily);
            }

            // Tray height and width take the place of a duct's, and the callee grows each by
            // offset unless SizeMode is true.
            CreateHoleUsingTrayCurve(doc, curve, holeFamily, SizeMode,
                heightTray, widthTray, height, width,
                offset);

            return succeeds;
        }

        /// <summary>
        /// Linked-model version of CutWallByDuct. The duct lives in a linked file, but the shape
        /// test and size reading are the same, and holes are placed in doc on that document's
        /// walls.
        /// </summary>
        public static bool CutWallByDuctLinkedModel(Document doc, Document docLinked, RevitLinkInstance linkInstance, Duct duct, bool SizeMode,
            double height, double width, double diameter, double offset)
        {
            bool succeeds = true;

            DuctShape shape = DuctShape.Rectangle;
            double diameterDuct = 0;
            double heightDuct = 0;
            double widthDuct = 0;

            // Shape and size are read from the linked duct's own parameters, exactly as for a host
            // duct.
            Parameter doc_diameter = duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            if (doc_diameter != null)//确定圆的还是方的风管
            {
                diameterDuct = doc_diameter.AsDouble();
                shape = DuctShape.Round;
            }
            else
            {
                Parameter doc_width = duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                widthDuct = doc_width.AsDouble();//宽度

                Parameter doc_height = duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                heightDuct = doc_height.AsDouble();//高度

                Parameter doc_total_length = duct.get_Parameter(BuiltInParameter.RBS_PIPE_CALCULATED_SIZE);
                double width_total = doc_total_length.AsDouble();//宽度加保温层厚度

                Parameter doc_Pi = duct.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                double Pi = doc_Pi.AsDouble();

                double ns = (widthDuct + heightDuct) * 2 * Pi;

                if (System.Math.Abs(width_total - ns) < 0.1)
                {
                    shape = DuctShape.Rectangle;
                }
                else
                {
                    shape = DuctShape.Ellipse;
                }
            }

            LocationCurve ductCurve = duct.Location as LocationCurve;

            Curve ductline = ductCurve.Curve;
            // The link instance's transform maps link coordinates into host coordinates. Only the
            // two end points are mapped and then joined by a straight bound line, so a curved
            // element is handled as the chord between its ends.
            Autodesk.Revit.DB.Transform transform = null;
            transform = linkInstance.GetTransform();
            XYZ trans_startPoint = transform.OfPoint(ductline.GetEndPoint(0));
            XYZ trans_endPoint1 = transform.OfPoint(ductline.GetEndPoint(1));

            //transform
            Curve curve = Line.CreateBound(trans_startPoint, trans_endPoint1) as Curve;

            string fileName = "";
            string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(HoleUtilities)).Location);
            string directory = Path.GetDirectoryName(folder);
            fileName = directory + "\\Family";

            if (fileName == null || !Directory.Exists(fileName))
            {
                TaskDialog.Show("管道开洞口", string.Format("未找到洞口族文件夹“Family”", fileName, directory));
                return false;
            }

            Family holeFamily = null;
            if (shape == DuctShape.Round)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(Family));
                var elems = from elem1 in collector.Cast<Element>()
                            where elem1.Name.Equals("圆洞口")
                            select elem1;
                if (elems.Count() > 0)
                {
                    holeFamily = elems.First() as Family;
                }
                else
                {
                    doc.LoadFamily(fileName + "\\圆洞口.rfa", out holeFamily);
                }
            }
            else if (shape == DuctShape.Ellipse || shape == DuctShape.Rectangle)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(Family));
                var elems = from elem1 in collector.Cast<Element>()
                            where elem1.Name.Equals("方洞口")
                            select elem1;
                if (elems.Count() > 0)
                {
                    holeFamily = elems.First() as Family;
                }
                else
                {
                    doc.LoadFamily(fileName + "\\方洞口.rfa", out holeFamily);
                }
            }

            // From here the flow is the same as for a host duct, but it uses the mapped line.
            CreateHoleUsingDuctCurve(doc, curve, shape, holeFamily, SizeMode,
                heightDuct, widthDuct, height, width,
                diameterDuct, diameter, offset);

            return succeeds;
        }

        /// <summary>
        /// Linked-model version of CutWallByTray. It maps the tray's end points into the host
        /// before the host walls are searched.
        /// </summary>
        public static bool CutWallByTrayLinkedModel(Document doc, Document docLinked, RevitLinkInstance linkInstance, CableTray tray, bool SizeMode,
            double height, double width, double diameter, double offset)
        {
            bool succeeds = true;

            double heightTray = 0;
            double widthTray = 0;
            heightTray = tray.Height;
            widthTray = tray.Width;
            LocationCurve trayCurve = tray.Location as LocationCurve;
            Parameter doc_Pi = tray.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
            double Pi = doc_Pi.AsDouble();
            Parameter doc_Pi2 = tray.get_Parameter(BuiltInParameter.RBS_PIPE_CALCULATED_SIZE);
            double Pi2 = doc_Pi2.AsDouble();

            Curve trayline = trayCurve.Curve;
            Autodesk.Revit.DB.Transform transform = null;
            transform = linkInstance.GetTransform();
            XYZ trans_startPoint = transform.OfPoint(trayline.GetEndPoint(0));
            XYZ trans_endPoint1 = transform.OfPoint(trayline.GetEndPoint(1));

            // The mapped end points are joined by a bound line, as for linked ducts.
            Curve curve = Line.CreateBound(trans_startPoint, trans_endPoint1) as Curve;

            string fileName = "";
            string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(HoleUtilities)).Location);
            string directory = Path.GetDirectoryName(folder);
            fileName = directory + "\\Family";

            if (fileName == null || !Directory.Exists(fileName))
            {
                TaskDialog.Show("管道开洞口", string.Format("未找到洞口族文件夹“Family”", fileName, directory));
                return false;
            }

            Family holeFamily = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Family));
            var elems = from elem1 in collector.Cast<Element>()
                        where elem1.Name.Equals("方洞口")
                        select elem1;
            if (elems.Count() > 0)
            {
                holeFamily = elems.First() as Family;
            }
            else
            {
                doc.LoadFamily(fileName + "\\方洞口.rfa", out holeFamily);
            }

            CreateHoleUsingTrayCurve(doc, curve, holeFamily, SizeMode,
                heightTray, widthTray, height, width,
                offset);

            return succeeds;
        }

        /// <summary>
        /// Linked-model version of CutWallByPipe; here the Pipe argument is named duct. Its
        /// diameter defaults to 0 when the parameter is absent, and the Location read below needs a
        /// real element.
        /// </summary>
        public static bool CutWallByPipeLinkedModel(Document doc, Document docLinked, RevitLinkInstance linkInstance, Pipe duct, bool SizeMode,
            double specifiedDiameter, double offset, int upperLevel)
        {
            bool succeeds = true;

            Parameter doclength = null;
            if (duct != null)
            {
                doclength = duct.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            }
            double length = 0;
            if (doclength != null)
            {
                length = doclength.AsDouble();
            }
            LocationCurve ductCurve = duct.Location as LocationCurve;

            Curve ductline = ductCurve.Curve;
            Autodesk.Revit.DB.Transform transform = null;
            transform = linkInstance.GetTransform();
            // End points are mapped through the link transform, so the wall search and face
            // intersections below run in host coordinates.
            XYZ trans_startPoint = transform.OfPoint(ductline.GetEndPoint(0));
            XYZ trans_endPoint1 = transform.OfPoint(ductline.GetEndPoint(1));
            Curve curve = Line.CreateBound(trans_startPoint, trans_endPoint1) as Curve;

            string fileName = "";
            string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(HoleUtilities)).Location);
            string directory = Path.GetDirectoryName(folder);
            fileName = directory + "\\Family";

            if (fileName == null || !Directory.Exists(fileName))
            {
                TaskDialog.Show("管道开洞口", string.Format("未找到洞口族文件夹“Family”", fileName, directory));
                return false;
            }

            Family holeFamily = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Family));
            var elems = from elem1 in collector.Cast<Element>()
                        where elem1.Name.Equals("圆洞口")
                        select elem1;
            if (elems.Count() > 0)
            {
                holeFamily = elems.First() as Family;
            }
            else
            {
                doc.LoadFamily(fileName + "\\圆洞口.rfa", out holeFamily);
            }

            Family casingFamily = null;
            FilteredElementCollector collector2 = new FilteredElementCollector(doc);
            collector2.OfClass(typeof(Family));
            var elems2 = from elem1 in collector2.Cast<Element>()
                         where elem1.Name.Equals("橄榄山穿墙套管")
                         select elem1;
            if (elems2.Count() > 0)
            {
                casingFamily = elems2.First() as Family;
            }
            else
            {
                doc.LoadFamily(fileName + "\\橄榄山穿墙套管.rfa", out casingFamily);
            }

            // Same call as the host pipe path, again with extendDist 0.
            CreateHoleAndCasingUsingPipe(doc, curve, holeFamily, casingFamily, SizeMode, specifiedDiameter, length, offset, 0, upperLevel);
            return succeeds;
        }

        /// <summary>
        /// Places one hole instance in every non-curtain wall that the duct's centreline segment
        /// crosses. The size depends on the duct's shape, and the instance is inserted at the hole
        /// centre, then given an explicit elevation. Existing types are reused when their size is
        /// within 0.02 ft; otherwise a new type is duplicated and sized.
        /// </summary>
        public static void CreateHoleUsingDuctCurve(Document doc, Curve ductCurve, DuctShape shape, Family familyHole, bool SizeMode,
            double heightDuct, double widthDuct, double height, double width,
            double diameterDuct, double diameter, double offset)
        {
            XYZ startPoint = ductCurve.GetEndPoint(0);
            XYZ endPoint = ductCurve.GetEndPoint(1);
            XYZ vector = (endPoint - startPoint).Normalize();
            //创建一个平面，参数1为法向量，参数2为中心点
            Plane circlePlane = doc.Application.Create.NewPlane(vector, startPoint);
            //创建第一条圆弧
            Arc arc1 = VerTools.CreateArc(doc.Application.Create, circlePlane, 0.1, 0.0, Math.PI);
            //创建第二条圆弧
            Arc arc2 = VerTools.CreateArc(doc.Application.Create, circlePlane, 0.1, Math.PI, 2.0 * Math.PI);
            //创建线环
            CurveLoop curveLoop = new CurveLoop();
            // Two half-circle arcs of radius 0.1 ft form one closed loop. The extrusion below
            // sweeps this loop along the duct direction for the curve's length, making a thin rod
            // on the centreline. So only walls the centreline passes through are found, not walls
            // that merely touch the duct's outer surface.
            curveLoop.Append(arc1);
            curveLoop.Append(arc2);
            //创建一个圆的线环列表，用于拉拽成实体，因为后面需要一个Voids中空的参数，这里需要构建一个列表出来。
            IList<CurveLoop> curveLoopList = new List<CurveLoop>();
            curveLoopList.Add(curveLoop);
            //拉伸一个实体
            Solid extrusion = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, vector, ductCurve.Length);
            //通过实体应用过滤器
            ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(extrusion);

            // Only Wall elements of the host document are tested against the rod.
            FilteredElementCollector elementCollector = new FilteredElementCollector(doc);
            elementCollector.OfClass(typeof(Wall));
            //带入实体过滤器，获取实体中的所有图元
            elementCollector.WherePasses(filter);

            // The wall faces are met by the duct's unbounded line, so a duct that ends inside a
            // wall still gives a point on both faces.
            Line ductLine = VerTools.CreateUnbound(doc.Application.Create, startPoint, vector);
            //获取图元
            IList<Element> elems = elementCollector.ToElements();
            foreach (Element e in elems)
            {
                Wall wall = e as Wall;
                // Curtain walls are skipped entirely and get no hole.
                if (wall.WallType.Kind != WallKind.Curtain)
                {
                    LocationCurve locationCurve = wall.Location as LocationCurve;
                    Curve curve = locationCurve.Curve;

                    // The first interior and first exterior side faces give the two surfaces where
                    // the centreline enters and leaves the wall. Both lists are indexed at [0]
                    // below, so the wall must report at least one face of each kind.
                    var sideFaceList = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Interior);
                    var sideFaceList_0 = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Exterior);
                    IList<Reference> ReferenceList = new List<Reference>();
                    if (sideFaceList.Count > 0) { ReferenceList.Add(sideFaceList[0]); }
                    if (sideFaceList_0.Count > 0) { ReferenceList.Add(sideFaceList_0[0]); }

                    // Each face point stays XYZ.Zero unless its face meets the line in exactly one
                    // point, and the midpoint below is then taken with that zero.
                    XYZ point = XYZ.Zero;
                    XYZ point_0 = XYZ.Zero;

                    Face face = wall.GetGeometryObjectFromReference(sideFaceList[0]) as Face;
                    IntersectionResultArray resultArray;
                    SetComparisonResult result1 = face.Intersect(ductLine, out resultArray);

                    if (result1 == SetComparisonResult.Overlap && resultArray.Size == 1)
                    {
                        point = resultArray.get_Item(0).XYZPoint;
                    }

                    Face face0 = wall.GetGeometryObjectFromReference(sideFaceList_0[0]) as Face;
                    IntersectionResultArray resultArray0;
                    SetComparisonResult result2 = face0.Intersect(ductLine, out resultArray0);
                    if (result2 == SetComparisonResult.Overlap && resultArray0.Size == 1)
                    {
                        point_0 = resultArray0.get_Item(0).XYZPoint;
                    }

                    // The hole goes midway through the wall thickness along the centreline. For
                    // example, face points (10,0,3) and (10,0.8,3) give (10,0.4,3).
                    XYZ holePoint = (point + point_0) * 0.5;

                    double holeHeight = 0.0;
                    double holeWidth = 0.0;
                    double holeDiameter = 0.0;

                    FamilySymbol holesymbol_0 = null;

                    // For a round hole the diameter is either the user value or the duct diameter
                    // plus offset. A 0.5 ft duct with offset 0.1 gives 0.6 ft.
                    if (shape == DuctShape.Round)
                    {
                        double tolerance = 0.02;
                        if (SizeMode)
                        {
                            holeDiameter = diameter;
                        }
                        else
                        {
                            holeDiameter = diameterDuct + offset;
                        }

                        //这里是族类型的控制
                        FamilySymbol holesymbol = null;
                        // Every type of the family is scanned without stopping, so when several
                        // types lie within tolerance the last of them is used. holesymbol ends as
                        // the last type of all and is the template for duplication, so the family
                        // needs at least one type.
                        foreach (FamilySymbol fs in VerTools.GetFamilySymbols(familyHole))
                        {
                            Parameter diameterPara = fs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                            if (Math.Abs(diameterPara.AsDouble() - holeDiameter) < tolerance)
                            {
                                holesymbol_0 = fs;
                            }
                            holesymbol = fs;
                        }
                        if (holesymbol_0 == null)
                        {
                            // The new type is named from the diameter in whole millimetres: 0.6 ft
                            // × 304.8 = 182.88, truncated to 182, gives 182直径. The document is
                            // regenerated so the new size holds before the instance is placed.
                            holesymbol_0 = holesymbol.Duplicate(((int)(holeDiameter * 304.8)).ToString() + "直径") as FamilySymbol;
                            Parameter paraDiameter = holesymbol_0.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                            paraDiameter.Set(holeDiameter);
                            doc.Regenerate();
                        }
                    }
                    else if (shape == DuctShape.Rectangle || shape == DuctShape.Ellipse)
                    {
                        // Rectangle and Ellipse alike get a rectangular hole, with width and
                        // height each grown by offset. A 1.0 × 0.5 ft duct with offset 0.1 gives
                        // 1.1 × 0.6 ft.
                        double tolerance = 0.02;
                        if (SizeMode)
                        {
                            holeWidth = width;
                            holeHeight = height;
                        }
                        else
                        {
                            holeWidth = widthDuct + offset;
                            holeHeight = heightDuct + offset;
                        }

                        FamilySymbol holesymbol_1 = null;
                        // A type matches only when both GENERIC_WIDTH and GENERIC_HEIGHT are
                        // within 0.02 ft. As with round holes, the last match wins and the last
                        // type seen is the template for duplication.
                        foreach (FamilySymbol fs in VerTools.GetFamilySymbols(familyHole))
                        {
                            Parameter widthPara = fs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                            Parameter heightPara = fs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
                            if (Math.Abs(widthPara.AsDouble() - holeWidth) < tolerance && Math.Abs(heightPara.AsDouble() - holeHeight) < tolerance)
                            {
                                holesymbol_0 = fs;
                            }
                            holesymbol_1 = fs;
                        }
                        if (holesymbol_0 == null)
                        {
                            // The type name is 洞 followed by width x height in truncated
                            // millimetres. For 1.1 × 0.6 ft that is 335.28 and 182.88, so the name
                            // is 洞335x182.
                            holesymbol_0 = holesymbol_1.Duplicate("洞" + ((int)(holeWidth * 304.8)).ToString() + "x" + ((int)(holeHeight * 304.8)).ToString()) as FamilySymbol;
                            Parameter paraWidth = holesymbol_0.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                            Parameter paraHeight = holesymbol_0.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);

                            paraWidth.Set(holeWidth);
                            paraHeight.Set(holeHeight);
                            doc.Regenerate();
                        }
                    }

                    // halfHeight is half the hole's vertical size; it turns the centre point into
                    // the hole's bottom elevation.
                    double halfHeight = 0;
                    if (shape == DuctShape.Rectangle || shape == DuctShape.Ellipse)
                    {
                        halfHeight = 0.5 * holeHeight;
                    }
                    else
                    {
                        halfHeight = 0.5 * holeDiameter;
                    }

                    // The hole's reference level is the wall's base constraint, so the elevations
                    // below are measured from that level.
                    ElementId wallLevelId = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                    Level wallLevel = VerTools.GetElement(doc, wallLevelId) as Level;
                    holesymbol_0.Activate();   // 2016起族类型要先激活才能放置
                    // This routine inserts the instance at the hole centre and then sets the
                    // elevation parameter explicitly.
                    FamilyInstance fi_0 = doc.Create.NewFamilyInstance(holePoint, holesymbol_0,
                                                                      wall, wallLevel,
                                                                      Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    // Elevation of the hole bottom above the wall's base level: centre Z minus
                    // half the height minus the level's ProjectElevation. With centre Z 12, height
                    // 0.6 and the level at 10, this gives 12 − 0.3 − 10 = 1.7 ft.
                    double offset0 = holePoint.Z - halfHeight - wallLevel.ProjectElevation;
                    fi_0.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).Set(offset0);

                    // Writes the top and centre heights only if the family defines them. Any
                    // exception from the setters is swallowed, so the placed hole remains.
                    // hostLevelHeight + offset0 adds the level's Elevation to the bottom when
                    // heightRelative0 is true, or leaves the bottom relative to the level when it
                    // is false.
                    try
                    {
                        double hostLevelHeight = 0.0;
                        if (heightRelative0)
                        {
                            hostLevelHeight = wallLevel.Elevation;
                        }
                        else
                        {
                            hostLevelHeight = 0;
                        }
                        Parameter hight_Para = VerTools.GetParameterByName(fi_0, "洞顶高");
                        Parameter position_Para = VerTools.GetParameterByName(fi_0, "洞中心高");
                        if (shape == DuctShape.Rectangle || shape == DuctShape.Ellipse)
                        {
                            // Continuing the example with heightRelative0 false: top 1.7 + 0.6 =
                            // 2.3 and centre 1.7 + 0.3 = 2.0. With the flag true and Elevation
                            // also 10, they become 12.3 and 12.0.
                            if (hight_Para != null) VerTools.GetParameterByName(fi_0, "洞顶高").Set(hostLevelHeight + offset0 + holeHeight);
                            if (position_Para != null) VerTools.GetParameterByName(fi_0, "洞中心高").Set(hostLevelHeight + offset0 + 0.5 * (holeHeight));
                        }
                        else
                        {
                            if (hight_Para != null) VerTools.GetParameterByName(fi_0, "洞顶高").Set(hostLevelHeight + offset0 + holeDiameter);
                            if (position_Para != null) VerTools.GetParameterByName(fi_0, "洞中心高").Set(hostLevelHeight + offset0 + 0.5 * (holeDiameter));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Tray counterpart of CreateHoleUsingDuctCurve, always rectangular. The search, face
        /// points and type selection are the same. It differs in two ways: the instance is inserted
        /// at the hole bottom (the centre lowered by half the height), and offset0 is measured
        /// against the level's Elevation.
        /// </summary>
        public static void CreateHoleUsingTrayCurve(Document doc, Curve ductCurve, Family familyHole, bool SizeMode,
            double heightDuct, double widthDuct, double height, double width, double offset)
        {
            XYZ startPoint = ductCurve.GetEndPoint(0);
            XYZ endPoint = ductCurve.GetEndPoint(1);
            XYZ vector = (endPoint - startPoint).Normalize();
            //创建一个平面，参数1为法向量，参数2为中心点
            Plane circlePlane = doc.Application.Create.NewPlane(vector, startPoint);
            //创建第一条圆弧
            Arc arc1 = VerTools.CreateArc(doc.Application.Create, circlePlane, 0.1, 0.0, Math.PI);
            //创建第二条圆弧
            Arc arc2 = VerTools.CreateArc(doc.Application.Create, circlePlane, 0.1, Math.PI, 2.0 * Math.PI);
            //创建线环
            CurveLoop curveLoop = new CurveLoop();
            curveLoop.Append(arc1);
            curveLoop.Append(arc2);
            //创建一个圆的线环列表，用于拉拽成实体，因为后面需要一个Voids中空的参数，这里需要构建一个列表出来。
            IList<CurveLoop> curveLoopList = new List<CurveLoop>();
            curveLoopList.Add(curveLoop);
            //拉伸一个实体
            Solid extrusion = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, vector, ductCurve.Length);
            //通过实体应用过滤器
            ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(extrusion);

            FilteredElementCollector elementCollector = new FilteredElementCollector(doc);
            elementCollector.OfClass(typeof(Wall));
            //带入实体过滤器，获取实体中的所有图元
            elementCollector.WherePasses(filter);

            // The wall faces are met by the tray's unbounded line, so a tray that ends inside a
            // wall still gives a point on both faces.
            Line ductLine = VerTools.CreateUnbound(doc.Application.Create, startPoint, vector);
            //获取图元
            IList<Element> elems = elementCollector.ToElements();
            foreach (Element e in elems)
            {
                Wall wall = e as Wall;
                // Curtain walls are skipped, as in the duct routine.
                if (wall.WallType.Kind != WallKind.Curtain)
                {
                    LocationCurve locationCurve = wall.Location as LocationCurve;
                    Curve curve = locationCurve.Curve;

                    // Both face lists are indexed at [0] below, so each wall must report at least
                    // one interior and one exterior side face.
                    var sideFaceList = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Interior);
                    var sideFaceList_0 = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Exterior);
                    IList<Reference> ReferenceList = new List<Reference>();
                    if (sideFaceList.Count > 0) { ReferenceList.Add(sideFaceList[0]); }
                    if (sideFaceList_0.Count > 0) { ReferenceList.Add(sideFaceList_0[0]); }

                    XYZ point = XYZ.Zero;
                    XYZ point_0 = XYZ.Zero;

                    Face face = wall.GetGeometryObjectFromReference(sideFaceList[0]) as Face;
                    IntersectionResultArray resultArray;
                    SetComparisonResult result1 = face.Intersect(ductLine, out resultArray);

                    if (result1 == SetComparisonResult.Overlap && resultArray.Size == 1)
                    {
                        point = resultArray.get_Item(0).XYZPoint;
                    }

                    Face face0 = wall.GetGeometryObjectFromReference(sideFaceList_0[0]) as Face;
                    IntersectionResultArray resultArray0;
                    SetComparisonResult result2 = face0.Intersect(ductLine, out resultArray0);
                    if (result2 == SetComparisonResult.Overlap && resultArray0.Size == 1)
                    {
                        point_0 = resultArray0.get_Item(0).XYZPoint;
                    }

                    XYZ holePoint = (point + point_0) * 0.5;

                    double holeHeight = 0.0;
                    double holeWidth = 0.0;

                    FamilySymbol holesymbol_0 = null;

                    // With SizeMode false, the tray's width and height are each grown by offset. A
                    // 1.0 × 0.33 ft tray with offset 0.16 gives 1.16 × 0.49 ft.
                    double tolerance = 0.02;
                    if (SizeMode)
                    {
                        holeWidth = width;
                        holeHeight = height;
                    }
                    else
                    {
                        holeWidth = widthDuct + offset;
                        holeHeight = heightDuct + offset;
                    }

                    FamilySymbol holesymbol_1 = null;
                    // A type matches on both dimensions within 0.02 ft, about 6 mm. The last match
                    // wins, and the last type seen is the template for a duplicate.
                    foreach (FamilySymbol fs in VerTools.GetFamilySymbols(familyHole))
                    {
                        Parameter widthPara = fs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                        Parameter heightPara = fs.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
                        if (Math.Abs(widthPara.AsDouble() - holeWidth) < tolerance && Math.Abs(heightPara.AsDouble() - holeHeight) < tolerance)
                        {
                            holesymbol_0 = fs;
                        }
                        holesymbol_1 = fs;
                    }
                    if (holesymbol_0 == null)
                    {
                        // The duplicate's name and size follow the same rule as the duct routine's
                        // rectangular holes, for example 洞353x149 for 1.16 × 0.49 ft.
                        holesymbol_0 = holesymbol_1.Duplicate("洞" + ((int)(holeWidth * 304.8)).ToString() + "x" + ((int)(holeHeight * 304.8)).ToString()) as FamilySymbol;
                        Parameter paraWidth = holesymbol_0.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                        Parameter paraHeight = holesymbol_0.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);

                        paraWidth.Set(holeWidth);
                        paraHeight.Set(holeHeight);
                        doc.Regenerate();
                    }

                    // halfHeight always comes from holeHeight here, since tray holes are
                    // rectangular.
                    double halfHeight = 0;
                    halfHeight = 0.5 * holeHeight;

                    ElementId wallLevelId = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                    Level wallLevel = VerTools.GetElement(doc, wallLevelId) as Level;
                    holesymbol_0.Activate();   // 2016起族类型要先激活才能放置
                    // The insertion point is the hole bottom, not its centre: a centre at Z 12
                    // with height 0.5 gives Z 11.75.
                    FamilyInstance fi_0 = doc.Create.NewFamilyInstance(holePoint - new XYZ(0, 0, 1 * halfHeight), holesymbol_0,
                                                                      wall, wallLevel,
                                                                      Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    // Bottom elevation relative to the wall's base level; with a level Elevation
                    // of 10, the example gives 1.75.
                    double offset0 = holePoint.Z - halfHeight - wallLevel.Elevation;
                    fi_0.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).Set(offset0);

                    // The optional 洞顶高 and 洞中心高 values are written through the Parameter objects
                    // found, and any failure is ignored.
                    try
                    {
                        double hostLevelHeight = 0.0;
                        if (heightRelative0)
                        {
                            hostLevelHeight = wallLevel.Elevation;
                        }
                        else
                        {
                            hostLevelHeight = 0;
                        }
                        Parameter hight_Para = VerTools.GetParameterByName(fi_0, "洞顶高");
                        Parameter position_Para = VerTools.GetParameterByName(fi_0, "洞中心高");
                        if (hight_Para != null) hight_Para.Set(hostLevelHeight + offset0 + holeHeight);
                        if (position_Para != null) position_Para.Set(hostLevelHeight + offset0 + 0.5 * (holeHeight));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Places a circular hole in every non-curtain wall whose two side faces the pipe
        /// centreline meets, and also a casing when hasCasing is set. The hole size comes from the
        /// user value, from a stepped-up size in the pipe diameter table, or from the pipe diameter
        /// plus a margin. diameter is the pipe's own diameter in feet; extendDist lengthens the
        /// casing past each face, and upperLevel says how many table steps to go up.
        /// </summary>
        public static void CreateHoleAndCasingUsingPipe(Document doc, Curve ductCurve, Family familyHole, Family familyCasing, bool SizeMode,
            double specifiedDiameter, double diameter, double offset, double extendDist, int upperLevel)
        {
            XYZ startPoint = ductCurve.GetEndPoint(0);
            XYZ endPoint = ductCurve.GetEndPoint(1);
            XYZ vector = (endPoint - startPoint).Normalize();
            //创建一个平面，参数1为法向量，参数2为中心点
            Plane circlePlane = doc.Application.Create.NewPlane(vector, startPoint);
            //创建第一条圆弧
            Arc arc1 = VerTools.CreateArc(doc.Application.Create, circlePlane, 0.1, 0.0, Math.PI);
            //创建第二条圆弧
            Arc arc2 = VerTools.CreateArc(doc.Application.Create, circlePlane, 0.1, Math.PI, 2.0 * Math.PI);
            //创建线环
            CurveLoop curveLoop = new CurveLoop();
            curveLoop.Append(arc1);
            curveLoop.Append(arc2);
            //创建一个圆的线环列表，用于拉拽成实体，因为后面需要一个Voids中空的参数，这里需要构建一个列表出来。
            IList<CurveLoop> curveLoopList = new List<CurveLoop>();
            curveLoopList.Add(curveLoop);
            //拉伸一个实体
            Solid extrusion = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, vector, ductCurve.Length);
            //通过实体应用过滤器
            ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(extrusion);

            FilteredElementCollector elementCollector = new FilteredElementCollector(doc);
            elementCollector.OfClass(typeof(Wall));
            //带入实体过滤器，获取实体中的所有图元
            elementCollector.WherePasses(filter);

            // The wall faces are met by the pipe's unbounded line, so a pipe that ends inside a
            // wall still gives a point on both faces.
            Line ductLine = VerTools.CreateUnbound(doc.Application.Create, startPoint, vector);
            //获取图元
            IList<Element> elems = elementCollector.ToElements();
            foreach (Element e in elems)
            {
                Wall wall = e as Wall;
                // Curtain walls are skipped.
                if (wall.WallType.Kind != WallKind.Curtain)
                {
                    LocationCurve locationCurve = wall.Location as LocationCurve;
                    Curve curve = locationCurve.Curve;

                    // Both face lists are indexed at [0], so each wall must report at least one
                    // interior and one exterior side face.
                    var sideFaceList = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Interior);
                    var sideFaceList_0 = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Exterior);

                    XYZ point = XYZ.Zero;
                    XYZ point_0 = XYZ.Zero;

                    Face face = wall.GetGeometryObjectFromReference(sideFaceList[0]) as Face;
                    IntersectionResultArray resultArray;
                    SetComparisonResult result1 = face.Intersect(ductLine, out resultArray);

                    // Only walls whose interior face meets the pipe's line are handled; resultArray
                    // can come back null when there is no intersection.
                    if (result1 == SetComparisonResult.Overlap && resultArray != null)
                    {
                        if (resultArray.Size == 1)
                        {
                            point = resultArray.get_Item(0).XYZPoint;
                        }
                        Face face0 = wall.GetGeometryObjectFromReference(sideFaceList_0[0]) as Face;
                        IntersectionResultArray resultArray0;
                        SetComparisonResult result2 = face0.Intersect(ductLine, out resultArray0);
                        // This checks result1 again, not result2, so entry depends only on
                        // resultArray0 being non-null, that is on the pipe's line meeting the
                        // exterior face too.
                        if (result1 == SetComparisonResult.Overlap && resultArray0 != null)
                        {
                            if (resultArray0.Size == 1)
                            {
                                point_0 = resultArray0.get_Item(0).XYZPoint;
                            }
                            // The hole centre is the midpoint of the two face points; a face met
                            // at more than one point leaves its point at XYZ.Zero.
                            XYZ holePoint = (point + point_0) * 0.5;

                            double holeDiameter = 0.0;

                            FamilySymbol holesymbol_0 = null;

                            double tolerance = 0.02;
                            // Three sizing rules apply. SizeMode takes specifiedDiameter.
                            // Otherwise, a pipe diameter below 300, as read in feet, is stepped up
                            // through the table, and any larger diameter gets offset added.
                            if (SizeMode)
                            {
                                holeDiameter = specifiedDiameter;
                            }
                            else
                            {
                                if (diameter < 300)
                                {
                                    // The table is fetched once per wall. An entry matches when
                                    // the pipe diameter lies strictly inside its diameter ±
                                    // outerTol, converted from millimetres to feet. For example,
                                    // an entry of 100 with outerTol 5 spans 95/304.8 ≈ 0.3117 ft
                                    // to 105/304.8 ≈ 0.3445 ft, so a 0.33 ft pipe matches it.
                                    IList<PipeDiameter> pipeDiameterList = PipeDiameterList.GetPipeDiameterFromXML();
                                    int count = 0;
                                    PipeDiameter pdr = null;
                                    foreach (PipeDiameter pd in pipeDiameterList)
                                    {
                                        if (diameter < (pd.diameter + pd.outerTol) / 304.8 && diameter > (pd.diameter - pd.outerTol) / 304.8)
                                        {
                                            // upperLevel 1 takes the entry one position after the
                                            // match, and 2 takes the entry two after, falling back
                                            // to one when two would run past the end. Any other
                                            // value, or a match at the last entry, leaves pdr
                                            // null. The loop does not stop at a match, so with
                                            // overlapping ranges the last matching entry decides.
                                            if (upperLevel == 1)
                                            {
                                                if ((count + 1) < pipeDiameterList.Count)
                                                {
                                                    pdr = pipeDiameterList[count + 1];
                                                }
                                            }
                                            else if (upperLevel == 2)
                                            {
                                                if ((count + 2) < pipeDiameterList.Count)
                                                {
                                                    pdr = pipeDiameterList[count + 2];
                                                }
                                                else if ((count + 1) < pipeDiameterList.Count)
                                                {
                                                    pdr = pipeDiameterList[count + 1];
                                                }
                                            }
                                        }
                                        count++;
                                    }
                                    if (pdr != null)
                                    {
                                        // The hole takes the stepped-up entry's outer diameter,
                                        // converted from millimetres: an outerDiameter of 140
                                        // gives 140/304.8 ≈ 0.459 ft.
                                        holeDiameter = pdr.outerDiameter / 304.8;
                                    }
                                    else
                                    {
                                        // Without a stepped-up entry, the hole is the pipe
                                        // diameter plus 100 mm: 0.33 + 100/304.8 ≈ 0.658 ft.
                                        holeDiameter = diameter + 100 / 304.8;
                                    }
                                }
                                else
                                {
                                    // On this branch offset is added as given, in feet.
                                    holeDiameter = diameter + offset;
                                }
                            }

                            //这里是族类型的控制
                            FamilySymbol holesymbol = null;
                            // A circular hole type within 0.02 ft of the size is reused, with the
                            // last match winning. Otherwise the last type is duplicated and named
                            // from the truncated millimetre diameter, so 0.5 ft gives 152直径.
                            foreach (FamilySymbol fs in VerTools.GetFamilySymbols(familyHole))
                            {
                                Parameter diameterPara = fs.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                                if (Math.Abs(diameterPara.AsDouble() - holeDiameter) < tolerance)
                                {
                                    holesymbol_0 = fs;
                                }
                                holesymbol = fs;
                            }
                            if (holesymbol_0 == null)
                            {
                                holesymbol_0 = holesymbol.Duplicate(((int)(holeDiameter * 304.8)).ToString() + "直径") as FamilySymbol;
                                Parameter paraDiameter = holesymbol_0.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                                paraDiameter.Set(holeDiameter);
                                doc.Regenerate();
                            }

                            // Elevations are measured from the wall's base constraint level, which
                            // also hosts the casing below.
                            ElementId wallLevelId = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                            Level wallLevel = VerTools.GetElement(doc, wallLevelId) as Level;
                            double halfHeight = 0;
                            halfHeight = 0.5 * holeDiameter;
                            holesymbol_0.Activate();   // 2016起族类型要先激活才能放置
                            // As in the tray routine, the insertion point is the hole bottom, and
                            // offset0 below is that bottom measured from the level's Elevation.
                            FamilyInstance fi_0 = doc.Create.NewFamilyInstance(holePoint - new XYZ(0, 0, 1 * halfHeight), holesymbol_0,
                                                                          wall, wallLevel,
                                                                          Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                            double offset0 = holePoint.Z - halfHeight - wallLevel.Elevation;
                            fi_0.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).Set(offset0);

                            try
                            {
                                double hostLevelHeight = 0.0;
                                if (heightRelative0)
                                {
                                    hostLevelHeight = wallLevel.Elevation;
                                }
                                else
                                {
                                    hostLevelHeight = 0;
                                }
                                // The named heights are optional. Unlike the duct and tray
                                // routines, a failure here shows a message box, and the wall is
                                // then still processed for a casing.
                                if (VerTools.GetParameterByName(fi_0, "洞顶高") != null) VerTools.GetParameterByName(fi_0, "洞顶高").Set(hostLevelHeight + offset0 + holeDiameter);
                                if (VerTools.GetParameterByName(fi_0, "洞中心高") != null) VerTools.GetParameterByName(fi_0, "洞中心高").Set(hostLevelHeight + offset0 + 0.5 * (holeDiameter));
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("找不到族参数:洞顶高或洞中心高", "获取洞口族参数");
                            }

                            // extend1 points from the interior face point to the exterior one and
                            // extend2 points the reverse way. Moving each end outward by
                            // extendDist therefore lengthens the casing equally at both ends. With
                            // extendDist 0, as the callers in this class pass, the casing runs
                            // from face to face.
                            if (hasCasing)
                            {
                                XYZ extend1 = (point_0 - point).Normalize();
                                XYZ extend2 = (point - point_0).Normalize();

                                XYZ newStartPoint = point + extend2 * extendDist;
                                XYZ newEndPoint = point_0 + extend1 * extendDist;

                                Line newline = VerTools.CreateLineBound(doc.Application.Create, newStartPoint, newEndPoint);

                                // The casing type is chosen from the pipe's own diameter, not the
                                // hole diameter, and gets the same offset and upperLevel.
                                FamilySymbol casingSymbol = GetCasingFamilySymbol(doc, diameter, familyCasing, offset, upperLevel);
                                if (casingSymbol != null)
                                {
                                    // The casing is placed line-based on the wall's base level,
                                    // and its free host offset is then set to the casing
                                    // midpoint's Z minus that level's Elevation. For example, ends
                                    // at Z 12 and 12 on a level at 10 give 2.
                                    FamilyInstance fi = doc.Create.NewFamilyInstance(newline, casingSymbol, wallLevel, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                                    fi.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM).Set(0.5 * (newStartPoint.Z + newEndPoint.Z) - wallLevel.Elevation);

                                    // If the family has 中心高, it is set to the absolute midpoint Z
                                    // when heightRelative0 is true, and otherwise to the same
                                    // value relative to the level.
                                    Parameter position_Para = VerTools.GetParameterByName(fi, "中心高");
                                    if (position_Para != null)
                                    {
                                        if (heightRelative0)
                                        {
                                            position_Para.Set((newStartPoint.Z + newEndPoint.Z) * 0.5);
                                        }
                                        else
                                        {
                                            position_Para.Set((newStartPoint.Z + newEndPoint.Z) * 0.5 - wallLevel.Elevation);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a casing type for a pipe diameter in feet, creating or resizing one when needed.
        /// With a table match stepped up by upperLevel, the type's DN, 外径 and 内径 come from that
        /// entry. With no such match they come from the pipe diameter plus offset, treated as
        /// millimetres. The result can be null when the fallback path throws.
        /// </summary>
        public static FamilySymbol GetCasingFamilySymbol(Document doc, double pipeDiameter, Family family, double offset, int upperLevel)
        {
            FamilySymbol targetFamilySymbol = null;

            IList<PipeDiameter> pipeDiameterList = PipeDiameterList.GetPipeDiameterFromXML();
            int count = 0;
            PipeDiameter pdr = null;

            foreach (PipeDiameter pd in pipeDiameterList)
            {
                // Same range test as the hole sizing, except that upperLevel 2 does not fall back
                // to one step, so a match at the second-to-last entry leaves pdr null.
                if (pipeDiameter < (pd.diameter + pd.outerTol) / 304.8 && pipeDiameter > (pd.diameter - pd.outerTol) / 304.8)
                {
                    if (upperLevel == 1)
                    {
                        if ((count + 1) < pipeDiameterList.Count)
                        {
                            pdr = pipeDiameterList[count + 1];
                        }
                    }
                    else if (upperLevel == 2)
                    {
                        if ((count + 2) < pipeDiameterList.Count)
                        {
                            pdr = pipeDiameterList[count + 2];
                        }
                    }
                }
                count++;
            }
            if (pdr == null)
            {
                // The first type of the family becomes the template for duplication on this path.
                FamilySymbol fs_0 = null;
                foreach (FamilySymbol fs in VerTools.GetFamilySymbols(family))
                {
                    fs_0 = fs;
                    break;
                }

                FamilySymbol fs_01 = null;
                // The fallback type name uses millimetres: a 0.5 ft pipe with offset 20 gives
                // int(152.4 + 20) = 172, appended to the prefix.
                string typeName = "BRIRODORSpecial" + ((int)(pipeDiameter * 304.8 + offset)).ToString();
                try
                {
                    bool flag1 = false;
                    // An existing type whose DN is within 0.01 ft of the bare pipe diameter is
                    // returned unchanged, and its size parameters are not touched.
                    foreach (FamilySymbol fs in VerTools.GetFamilySymbols(family))
                    {
                        double DN = VerTools.GetParameterByName(fs, "DN").AsDouble();
                        if (Math.Abs(pipeDiameter - DN) < 0.01)
                        {
                            flag1 = true;
                            targetFamilySymbol = fs;
                            break;
                        }
                    }

                    // Otherwise a type named typeName is reused, or the first type is duplicated
                    // under that name. Its DN and 外径 are then set to the pipe diameter plus offset
                    // mm, and 内径 to 10 mm less. For 0.5 ft and 20 that gives 0.5 + 20/304.8 ≈
                    // 0.5656 ft and 0.5 + 10/304.8 ≈ 0.5328 ft.
                    if (!flag1)
                    {
                        bool flag2 = false;
                        foreach (FamilySymbol fs in VerTools.GetFamilySymbols(family))
                        {
                            if (fs.Name == typeName)
                            {
                                flag2 = true;
                                fs_01 = fs;
                                break;
                            }
                        }
                        if (!flag2)
                        {
                            fs_01 = fs_0.Duplicate(typeName) as FamilySymbol;
                        }

                        if (VerTools.GetParameterByName(fs_01, "DN") != null) VerTools.GetParameterByName(fs_01, "DN").Set(pipeDiameter + offset / 304.8);
                        if (VerTools.GetParameterByName(fs_01, "外径") != null) VerTools.GetParameterByName(fs_01, "外径").Set(pipeDiameter + offset / 304.8);
                        if (VerTools.GetParameterByName(fs_01, "内径") != null) VerTools.GetParameterByName(fs_01, "内径").Set(pipeDiameter + (offset - 10) / 304.8);
                        targetFamilySymbol = fs_01;
                        // Regenerating makes the new sizes apply before the caller places an
                        // instance.
                        doc.Regenerate();
                    }
                }
                catch { }
            }
            else
            {
                // On the table path, fs_0 is the last type seen before a DN match, or the last
                // type overall when none matches, and it is the template for duplication.
                FamilySymbol fs_0 = null;
                bool flag1 = false;
                foreach (FamilySymbol fs in VerTools.GetFamilySymbols(family))
                {
                    double DN = VerTools.GetParameterByName(fs, "DN").AsDouble();
                    // DN is compared with the stepped-up entry's diameter in feet, within 0.01 ft,
                    // about 3 mm.
                    if (Math.Abs(pdr.diameter / 304.8 - DN) < 0.01)
                    {
                        flag1 = true;
                        targetFamilySymbol = fs;
                        break;
                    }
                    fs_0 = fs;
                }

                // When no type has that DN, the type named after the entry is reused, or one is
                // duplicated under that name. Its DN, 外径 and 内径 are then set from the entry's
                // millimetre values converted to feet, so later runs find it by DN.
                if (!flag1)
                {
                    FamilySymbol fs = null;
                    bool flag2 = false;
                    foreach (FamilySymbol fs_1 in VerTools.GetFamilySymbols(family))
                    {
                        if (fs_1.Name == pdr.name)
                        {
                            flag2 = true;
                            fs = fs_1;
                            break;
                        }
                    }
                    if (!flag2)
                    {
                        fs = fs_0.Duplicate(pdr.name) as FamilySymbol;
                    }

                    if (VerTools.GetParameterByName(fs, "DN") != null) VerTools.GetParameterByName(fs, "DN").Set(pdr.diameter / 304.8);
                    if (VerTools.GetParameterByName(fs, "外径") != null) VerTools.GetParameterByName(fs, "外径").Set(pdr.outerDiameter / 304.8);
                    if (VerTools.GetParameterByName(fs, "内径") != null) VerTools.GetParameterByName(fs, "内径").Set(pdr.InnerDiameter / 304.8);
                    targetFamilySymbol = fs;
                    doc.Regenerate();
                }
            }
            // The result is null only when the fallback path fails before assigning a type; the
            // caller then skips the casing for that wall.
            return targetFamilySymbol;
        }
    }
}
