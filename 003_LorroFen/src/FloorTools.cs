/*
 * FindSeparateFloor accepts wall base-curve segments and returns true without reading them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using System.Collections.Generic;

using Autodesk.Revit.Exceptions;

public class FloorTools
{
    public static bool FindSeparateFloor(IList<WallBaseCurveMap> segments)
    {


        return true;
    }

}
