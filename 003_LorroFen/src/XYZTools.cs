/*
 * Parses "x,y,z" text into an XYZ point.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;

public class XYZTools
{
    public static XYZ GetXYZ(string value)
    {
        string[] nums = { "," };
        string[] values = value.Split(nums, StringSplitOptions.None);
        XYZ point = null;
        // Any count of parts other than three yields null; a non-numeric part makes double.Parse
        // throw.
        if (values.Length == 3)
        {
            point = new XYZ(double.Parse(values[0]), double.Parse(values[1]), double.Parse(values[2]));
        }
        return point;
    }
}
