/// <summary>
/// 沿轴线布墙时的警告（如墙重叠）不弹出，删去后继续提交，同 DeleteWarningMsg
/// </summary>
public class CreateWallByGridFailurePreproccessor : DeleteWarningMsg
{
}
