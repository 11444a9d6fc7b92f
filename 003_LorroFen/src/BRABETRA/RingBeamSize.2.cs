/*
 * Holds a ring beam's wall width, beam width and height as doubles, with no checks on the values.
 */
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;

namespace BRABETRA
{
    /// <summary>
    /// As a struct, it is copied on assignment, so setting a property on a copy leaves the original
    /// unchanged.
    /// </summary>
    public struct RingBeamSize
    {
        private double m_width_wall;
        private double m_width_beam;
        private double m_height;

        public double Width_Wall { get => m_width_wall; set => m_width_wall = value; }
        public double Width_Beam { get => m_width_beam; set => m_width_beam = value; }
        public double Height { get => m_height; set => m_height = value; }
    }
}
