using System.Windows.Forms;

namespace AddSharedParameters
{
    /// <summary>
    /// The tree views' image lists; their pictures are not in the project, so the lists stay empty.
    /// </summary>
    static class onShapeImageList
    {
        public static readonly ImageList CategoryImage = new ImageList();
        public static readonly ImageList ParameterImage = new ImageList();
    }
}
