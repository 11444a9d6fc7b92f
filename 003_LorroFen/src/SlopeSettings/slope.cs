/*
 * Function stores the options for a pipe slope change: up or down direction, the starting-level
 * source (the pipe's own level, a typed value or a project level), the slope mode (uniform or a
 * typed value), and a list of string pairs. Its constructor only copies these into fields. The
 * counters, dictionary and document handles are public and keep their default values until
 * assigned. MyPreProcessor3 is a failure preprocessor that deletes all warnings in a transaction
 * and then lets it continue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Architecture;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using Microsoft.Win32;
using Autodesk.Revit.DB.Plumbing;

namespace SlopeSettings
{
    public class Function
    {
        public UIDocument uidoc { get; set; }
        public Document doc { get; set; }

        /// <summary>
        /// The constructor sets up and down from two separate arguments and does not force exactly
        /// one of them to be true.
        /// </summary>
        bool up, down;
        bool withPipeLevel, userDifinedLevel, userprojectLevel;
        double textLevelNumber, projectLevel;

        bool withuniformSlope, withuserDefinedSlope;
        double textSlopeNumber;

        /// <summary>
        /// Holds the same list object that was passed to the constructor, so later changes by the
        /// caller are seen here.
        /// </summary>
        public List<Tuple<string, string>> Dates;
        public int pipeCount;
        public int fainCount;
        public Dictionary<Element, int> pipeCountDic;

        public int pipeConSize;
        public int fainConSize;

        XYZ newEnd, newStart;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Function(bool cUp, bool cDown, double plevel, bool upLevel,
            bool wpLevel, bool udLevel, double tNumber, bool wuSlope, bool wdSlope, double tsNumber, List<Tuple<string, string>> pipeDates)
        {
            up = cUp;
            down = cDown;
            projectLevel = plevel;
            userprojectLevel = upLevel;
            withPipeLevel = wpLevel;
            userDifinedLevel = udLevel;
            textLevelNumber = tNumber;
            withuniformSlope = wuSlope;
            withuserDefinedSlope = wdSlope;
            textSlopeNumber =  tsNumber;
            Dates = pipeDates;
        }
    }
    public partial class MyPreProcessor3 : IFailuresPreprocessor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MyPreProcessor3()
        {
        }

        /// <summary>
        /// 调整坡度时的警告不弹出，删去后继续提交
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // Only warnings are deleted; errors stay in the accessor, and Continue lets Revit go
            // on processing them.
            failuresAccessor.DeleteAllWarnings();
            return FailureProcessingResult.Continue;
        }
    }
}
