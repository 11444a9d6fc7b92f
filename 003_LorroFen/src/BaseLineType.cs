/// <summary>
/// 基线类型：模型线、详图线、面积边界线、房间分隔线
/// </summary>
public enum BaseLineType
{
    Model,
    Detail,
    AreaBoundary,
    RoomSeparator
}
