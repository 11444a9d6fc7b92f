/*
 * Finds the first solid with positive volume in an element's fine-detail geometry. Top-level
 * solids are checked in iteration order, and a geometry instance's instance geometry is searched
 * one level deep. It returns null when the element has no geometry or no such solid, so callers
 * must handle null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace LorroVel.ClipFloor.GetInformation
{
    public class MySolid
    {
        public static Solid GetSolid(Element elem)
        {
            Solid result = null;
            Options options = new Options();
            options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            GeometryElement geometryElement = elem.get_Geometry(options);
            if (geometryElement == null) return result;
            foreach (GeometryObject geometryObject in geometryElement)
            {
                if (geometryObject is Solid)
                    foreach (Face face in ((Solid)geometryObject).Faces)
                    {
                        // The volume test sits inside the face loop, so a solid is accepted only
                        // if it has at least one face. The first positive-volume solid found
                        // returns at once, ending the search.
                        if (((Solid)geometryObject).Volume > 0.0)
                        {
                            result = (Solid)geometryObject;
                            return result;
                        }
                    }
                else if (geometryObject is GeometryInstance)
                {
                    // Instance geometry is in model coordinates, with the instance
                    // transform applied.
                    foreach (GeometryObject geometryObject2 in ((GeometryInstance)geometryObject).GetInstanceGeometry())
                    {
                        if (geometryObject2 is Solid)
                            foreach (Face face2 in ((Solid)geometryObject2).Faces)
                            {
                                if (((Solid)geometryObject2).Volume > 0.0)
                                {
                                    result = (Solid)geometryObject2;
                                    return result;
                                }
                            }
                    }
                }
            }
            return result;
        }

    }
}
