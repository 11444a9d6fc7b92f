/*
 * Builds list items that carry a family in their Tag, and sets a ListView's icon spacing by
 * sending the Win32 message straight to the control's handle.
 */
using Autodesk.Revit.DB;
using System.Runtime.InteropServices;

static class ListViewHelper
{
  public static System.Windows.Forms.ListViewItem CreateFamilyItem(Autodesk.Revit.DB.Family f)
  {
    var ret = new System.Windows.Forms.ListViewItem(f.Name);
    ret.Tag = f;
    return ret;
  }
  public static void SetIconSpacing(System.Windows.Forms.ListView p_list,
    int p_hight, int p_width)
  {
    const int LVM_SETICONSPACING = 4149;
    // Height goes in the high 16 bits and width in the low 16 bits; for example, 8 and 8 give
    // 8*65536+8 = 524296.
    int p_lparam = p_hight * 0x10000 + p_width;
    SendMessage(p_list.Handle.ToInt32(),
                LVM_SETICONSPACING,
                0,
                p_lparam);
  }
  public static void ApplyDefaultIconSpacing(System.Windows.Forms.ListView p_list)
  {
    SetIconSpacing(p_list, 8, 8);
  }
  [DllImport("User32.dll", EntryPoint = "SendMessage")]
  private static extern int SendMessage(int hWnd,
                                           int Msg,
                                           int wParam,
                                           int lParam);
}
