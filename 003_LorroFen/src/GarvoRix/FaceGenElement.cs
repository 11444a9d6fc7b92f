using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FilterElement;
using System.Windows.Forms;

namespace GarvoRix
{
    public class FaceGenElement
    {
        UIApplication m_UiApp;
        public WallType m_walltype;
        public FloorType m_floortype;
        public Level m_Level;
        UIDocument m_uidoc;
        Document m_doc;
        double m_floorHouDu;

        Element m_HostElement;
        Transform m_TrHostElement;
        /// <summary>
        /// Strictly greater, so a curve exactly at the host's short-curve tolerance is also
        /// dropped.
        /// </summary>
        private bool IsLongEnough(Curve curve)
            => curve.ApproximateLength > m_doc.Application.ShortCurveTolerance;
    }
}
