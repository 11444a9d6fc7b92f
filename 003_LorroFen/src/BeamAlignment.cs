/// <summary>
/// 梁与轴线的对齐方式
/// </summary>
public enum BeamAlignmentType
{
    Middle,
    LeftUpAlignToAxis,
    RightBottomAlignToAxis
}

/// <summary>
/// 对齐方式在布梁对话框里的名称
/// </summary>
public class BeamAlignment
{
    public string getOneAlignment(BeamAlignmentType type)
    {
        switch (type)
        {
            case BeamAlignmentType.LeftUpAlignToAxis:
                return "左(上)边对齐轴线";
            case BeamAlignmentType.RightBottomAlignToAxis:
                return "右(下)边对齐轴线";
            default:
                return "居中";
        }
    }
}
