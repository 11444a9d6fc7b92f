/*
 * Keeps one process-wide current user, which starts with all five shown flags set to true and can
 * be replaced through SetCurrentUser.
 */
using System.Windows.Forms;

using Autodesk.Revit.DB;

sealed class UserContext
{
  private static FamilyExplorer.MyUser user_ = new FamilyExplorer.MyUser
  {
    At_Upload = true,
    At_DownLoad = true,
    At_Brouse = true,
    At_Delete = true,
    At_Edit = true
  };
  public static FamilyExplorer.MyUser GetCurrentUser()
  {
    return user_;
  }
  public static void SetCurrentUser(FamilyExplorer.MyUser user)
  {
    user_ = user;
  }
}
