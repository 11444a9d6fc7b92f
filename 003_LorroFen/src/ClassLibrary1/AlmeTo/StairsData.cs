/*
 * Declares StairsData, a public base class with no members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System.Security.Cryptography;

namespace ClassLibrary1.AlmeTo
{
    public class StairsData
    {

    }
}
