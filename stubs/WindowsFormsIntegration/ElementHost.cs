// Stand-in for WPF's ElementHost (not WPF): a plain Windows Forms control that holds a child object; WPF content is not drawn.
namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        public object Child { get; set; }
    }
}
