/*
 * Builds a CurveLoop from an array of edges by chaining their endpoints. After the first edge,
 * each edge is matched to an end of the edge before it, and its unmatched end is added to an
 * ordered point list. Straight lines are then built between consecutive points, so the loop holds
 * only line segments, whatever shape the edges have.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRABETRA
{
    class BrirodorGeoTools
    {
        /// <summary>
        /// Edges must arrive in chain order, each touching the one before it. A closed loop of n
        /// edges gives n+1 points and n lines: a square's four edges give five points, and the last
        /// point matches the first within 0.01. An empty array returns an empty loop.
        /// </summary>
        public static CurveLoop CreateLoop(EdgeArray edgeArr, Autodesk.Revit.Creation.Application appCreate)
        {

            XYZ p1 = null;
            XYZ p2 = null;
            CurveLoop m_curveloop = new CurveLoop();
            int i = 0;
            // Holds the two endpoints of the previous edge, reordered after each match so that the
            // second entry is its free end.
            List<XYZ> eleP = new List<XYZ>();
            // Holds the ordered chain of points that the lines are built from.
            List<XYZ> lineP = new List<XYZ>();
            foreach (Edge edge in edgeArr)
            {
                if (i == 0)
                {
                    Curve _curv = edge.AsCurve();

                    // The first edge seeds both lists with its endpoints 0 and 1, in that order.
                    p1 = VerTools.GetCurveEndPoint(_curv, 0);
                    p2 = VerTools.GetCurveEndPoint(_curv, 1);
                    lineP.Add(p1);
                    lineP.Add(p2);

                    eleP.Add(p1);
                    eleP.Add(p2);
                }
                else if (i == 1)
                {
                    Curve _curv = edge.AsCurve();
                    List<XYZ> eleEndP = new List<XYZ>();

                    XYZ startP = VerTools.GetCurveEndPoint(_curv, 0);
                    XYZ endP = VerTools.GetCurveEndPoint(_curv, 1);
                    eleEndP.Add(startP);
                    eleEndP.Add(endP);
                    int k = 0;
                    int kk=0;
                    bool isContinue = false;
                    for(k=0;k<eleP.Count;k++)
                    {
                        for(kk=0;kk<eleEndP.Count;kk++)
                        {
                            // Endpoints closer than 0.01 in Revit internal length units count as
                            // shared.
                            if (eleP[k].DistanceTo(eleEndP[kk]) < 0.01) 
                            {
                                // The other end of this edge, at index 1 - kk, becomes the next
                                // point of the chain.
                                lineP.Add(eleEndP[1 - kk]);
                                isContinue = true;
                                break;
                            }
                        }
                        if(isContinue)
                            break;
                    }
                    // A match at k == 0 means this edge joined the first edge at its start point.
                    // The first two points are swapped, so [p1, p2, q] becomes [p2, p1, q] and the
                    // shared point sits in the middle.
                    if (k == 0)
                    {
                        lineP[0] = eleP[1];
                        lineP[1] = eleP[0];
                    }

                    // Stores this edge with its shared end first and its free end second, ready
                    // for matching the next edge.
                    eleP[0] = eleEndP[kk];
                    eleP[1] = eleEndP[1 - kk];
                }
                else
                {
                    Curve _curv = edge.AsCurve();
                    List<XYZ> eleEndP = new List<XYZ>();
                    
                    XYZ startP = VerTools.GetCurveEndPoint(_curv, 0);
                    XYZ endP = VerTools.GetCurveEndPoint(_curv, 1);
                    eleEndP.Add(startP);
                    eleEndP.Add(endP);
                    int k = 0;
                    int kk=0;
                    bool isContinue = false;
                    for(k=0;k<eleP.Count;k++)
                    {
                        for(kk=0;kk<eleEndP.Count;kk++)
                        {
                            if (eleP[k].DistanceTo(eleEndP[kk]) < 0.01)
                            {
                                lineP.Add(eleEndP[1 - kk]);
                                isContinue = true;
                                break;
                            }
                        }
                        if (isContinue)
                            break;
                    }
                    // Same reordering as for the second edge, so the next edge is matched against
                    // this one.
                    eleP[0] = eleEndP[kk];
                    eleP[1] = eleEndP[1 - kk];
                }
                i++;
            }

            {
                // Each consecutive pair of points becomes one line, so fewer than two points
                // append nothing.
                for (int j = 0; j < lineP.Count - 1; j++)
                {
                    Line TempLine = VerTools.CreateLineBound(appCreate, lineP[j], lineP[j + 1]);
                    m_curveloop.Append(TempLine);
                }
                return m_curveloop;

            }
        }
        
    }
}
