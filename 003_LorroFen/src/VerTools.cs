/*
 * Static helpers that wrap Revit API calls for units, element lookup, view, wall and curve
 * creation, hiding, deleting, selection, parameters, family symbols, levels and normals. Most
 * forward directly to one API call. The collection helpers copy an ElementSet into an id list
 * before calling the id-based API. The grid commands use GetSelectionSet to read the current
 * selection.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Media.Effects;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;
using System.Linq;

public class VerTools
{
    public static Autodesk.Revit.DB.FormatOptions GetFormatOption(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.UnitType unitType)
    {
        // Returns the document's display formatting for the given unit type. GetLengthUnitOptions
        // is the same lookup fixed to length.
        return doc.GetUnits().GetFormatOptions(unitType);
    }

    public static Autodesk.Revit.DB.DisplayUnitType GetDisplayUnitType(Autodesk.Revit.DB.FormatOptions options)
    {
        return options.DisplayUnits;
    }

    public static Autodesk.Revit.DB.FormatOptions GetLengthUnitOptions(Autodesk.Revit.DB.Document doc)
    {
        return doc.GetUnits().GetFormatOptions(UnitType.UT_Length);
    }

    public static Element GetElement(Document doc, ElementId id)
    {
        return doc.GetElement(id);
    }

    public static Element GetElement(Document doc, string id)
    {
        return doc.GetElement(id);
    }

    public static GeometryElement GetGeometryElement(GeometryElement geoElement)
    {
        return geoElement;
    }

    public static View3D CreateView3D(Document doc, XYZ dir)
    {
        FilteredElementCollector viewFamilyTypes = new FilteredElementCollector(doc);
        viewFamilyTypes.OfClass(typeof(ViewFamilyType));
        // The 3D view is made from the first three-dimensional ViewFamilyType found. First throws
        // if the document has none.
        var select = from elem in viewFamilyTypes
                     let type = elem as ViewFamilyType
                     where type.ViewFamily == ViewFamily.ThreeDimensional
                     select type;
        View3D view3D = View3D.CreateIsometric(doc, select.First().Id);
        return view3D;
    }

    public static ViewPlan CreateViewPlan(Document doc, string name, Level level, ViewPlanType planType)
    {
        FilteredElementCollector viewFamilyTypes = new FilteredElementCollector(doc);
        viewFamilyTypes.OfClass(typeof(ViewFamilyType));
        IEnumerable<ViewFamilyType> select = null;
        // FloorPlan selects a floor plan type. Every other ViewPlanType falls through to a ceiling
        // plan type.
        if (planType == ViewPlanType.FloorPlan)
        {
            select = from elem in viewFamilyTypes
                     let type = elem as ViewFamilyType
                     where type.ViewFamily == ViewFamily.FloorPlan
                     select type;
        }
        else
        {
            select = from elem in viewFamilyTypes
                     let type = elem as ViewFamilyType
                     where type.ViewFamily == ViewFamily.CeilingPlan
                     select type;
        }

        ViewPlan plan = ViewPlan.Create(doc, select.First().Id, level.Id);
        // The view is named after creation, so a name already in use fails only after the view
        // exists.
        plan.Name = name;
        return plan;
    }

    public static Wall CreateWall(Document doc, Curve curve, WallType wallType, Level bottomLevel, double height, double offset, bool flip, bool structural)
    {
        return Wall.Create(doc,curve,wallType.Id,bottomLevel.Id,height, offset, flip, structural);
    }

    public static Wall CreateWall(Document doc, Curve curve, Level level, bool structural)
    {
        return Wall.Create(doc, curve, level.Id, structural);
    }

    public static void HideElement(View view, ElementSet set)
    {
        // The element set is turned into an id collection because HideElements takes ids. The
        // unhide and delete helpers below do the same.
        ICollection<ElementId> ids = new List<ElementId>();
        foreach (Element element in set)
        {
            ids.Add(element.Id);
        }
        view.HideElements(ids);
    }

    public static void UnhideElement(View view, ElementSet set)
    {
        ICollection<ElementId> ids = new List<ElementId>();
        foreach (Element element in set)
        {
            ids.Add(element.Id);
        }
        view.UnhideElements(ids);
    }

    public static void DeleteElements(Document doc, ElementSet set)
    {
        ICollection<ElementId> ids = new List<ElementId>();
        foreach (Element element in set)
        {
            ids.Add(element.Id);
        }
        doc.Delete(ids);
    }

    public static XYZ GetSketchPlaneNormal(SketchPlane skp)
    {
        Plane p = skp.GetPlane();

        return p.Normal;
    }

    public static ICollection<ElementId> DeleteOneElement(Document doc, Element elem)
    {
        // Returns the ids the document reports as deleted for this one element.
        return doc.Delete(elem.Id);
    }

    public static Autodesk.Revit.DB.Level GetWallLevel(Wall w)
    {
        Autodesk.Revit.DB.Document doc = w.Document as Autodesk.Revit.DB.Document;
        // The result is null if the wall's LevelId does not resolve to a Level.
        Autodesk.Revit.DB.Level level = doc.GetElement(w.LevelId) as Autodesk.Revit.DB.Level;
        return level;
    }

    public static XYZ GetCurveEndPoint(Curve c, int index)
    {
        return c.GetEndPoint(index);
    }

    public static Autodesk.Revit.DB.Line CreateLineBound(Autodesk.Revit.Creation.Application app, XYZ ptStart, XYZ ptEnd)
    {
        return Autodesk.Revit.DB.Line.CreateBound(ptStart, ptEnd);
    }

    public static Arc CreateArc(Autodesk.Revit.Creation.Application app, Plane plane, double radius, double sAngle, double eAngle)
    {
        // The angles are swapped when needed so the smaller one is always the start. For example,
        // 2.0 and 0.5 give an arc from 0.5 to 2.0.
        if (sAngle < eAngle)
        {
            return Arc.Create(plane, radius, sAngle, eAngle);
        }
        else
        {
            return Arc.Create(plane, radius, eAngle, sAngle);
        }
    }

    public static Arc CreateArc(Autodesk.Revit.Creation.Application app, XYZ end0, XYZ end1, XYZ pointOnArc)
    {
        return Arc.Create(end0, end1, pointOnArc);
    }

    public static Arc CreateArc(Autodesk.Revit.Creation.Application app, XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
    {//逆时针起始！!!!!!!!
        // The same ordering applies: equal or descending angles are swapped, so startAngle 3 and
        // endAngle 1 create an arc from 1 to 3.
        if (startAngle < endAngle)
        {
            return Arc.Create(center, radius, startAngle, endAngle, xAxis, yAxis);
        }
        else
        {
            return Arc.Create(center, radius, endAngle, startAngle, xAxis, yAxis);
        }
    }

    public static Transform CreateTranslation(XYZ vector)
    {
        return Transform.CreateTranslation(vector);
    }

    public static Curve CreateTransformed(Curve c, Transform transform)
    {
        return c.CreateTransformed(transform);
    }

    public static Autodesk.Revit.DB.Line CreateUnbound(Autodesk.Revit.Creation.Application app, XYZ origin, XYZ direction)
    {
        return Autodesk.Revit.DB.Line.CreateUnbound(origin, direction);
    }

    public static Reference GetEndPointReference(Curve c, int index)
    {
        return c.GetEndPointReference(index);
    }

    public static Reference GetEndPointReference(Edge c, int index)
    {
        return c.GetEndPointReference(index);
    }

    public static Transform CreateRotation(XYZ axis, double angle)
    {
        return Transform.CreateRotation(axis, angle);
    }

    public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
    {
        return Transform.CreateRotationAtPoint(axis, angle, origin);
    }

    public static Autodesk.Revit.DB.Architecture.RoomTag NewRoomTag(Autodesk.Revit.Creation.Document doc,Autodesk.Revit.DB.Architecture.Room r, UV position, View view)
    {
        ElementId id = r.Id;
        // The room id is wrapped in a LinkElementId because NewRoomTag takes that type rather than
        // a plain ElementId.
        LinkElementId lid = new LinkElementId(id);
        return doc.NewRoomTag(lid, position, view.Id);
    }

    public static Plane GetPlane(SketchPlane skp)
    {
        return skp.GetPlane();
    }

    public static SketchPlane CreateSketchPlane(Document doc, Plane p)
    {
        return SketchPlane.Create(doc, p);
    }

    public static ElementSet GetSelectionSet(Autodesk.Revit.UI.Selection.Selection sel, Document doc)
    {
        // The selected elements are copied into a new ElementSet, so later changes to the
        // selection do not alter the returned set.
        ElementSet set = new ElementSet();
        foreach (Element element in sel.Elements)
        {
            set.Insert(element);
        }
        return set;
    }

    public static void AddToSelection(Autodesk.Revit.UI.Selection.Selection sel, Element elem)
    {
        // These two helpers change the selection directly through Selection.Elements.
        sel.Elements.Add(elem);
    }

    public static void ClearSelection(Autodesk.Revit.UI.Selection.Selection sel)
    {
        sel.Elements.Clear();
    }

    public static Parameter GetParameterByName(Element elem, string paramName)
    {
        // The parameter is looked up by its name through get_Parameter.
        return elem.get_Parameter(paramName);
    }

    public static List<FamilySymbol> GetFamilySymbols(Family family)
    {
        // The family's symbols are copied into a new list.
        List<FamilySymbol> test = new List<FamilySymbol>();
        foreach (FamilySymbol fs in family.Symbols)
        {
            test.Add(fs);
        }
        return test;
    }

    public static Level GetLevel(Element elem)
    {
        // A null element gives null. So does a LevelId that does not resolve to a Level.
        if (elem != null)
        {
            ElementId eId = elem.LevelId;
            Document doc = elem.Document;
            Level lvl = doc.GetElement(eId) as Level;
            return lvl;
        }
        return null;
    }

    public static XYZ Normal(PlanarFace face)
    {
        return face.FaceNormal;
    }

    public static XYZ Normal(CurveLoop loop)
    {
        // The loop's normal is read from the plane that the loop reports.
        return loop.GetPlane().Normal;
    }
}
