/// <summary>
/// 墙定位线，顺序与 WallLocationLine 的六个名称一致
/// </summary>
public enum WallLocationLineType
{
    WallCenter,
    CoreCenter,
    FinishExternal,
    FinishInterior,
    CoreExternal,
    CoreInterior
}
