/// <summary>
/// 文字样式：名称、字体、字高与制表符尺寸（毫米）、粗体/斜体/下划线（0 或 1）、宽度系数
/// </summary>
public class TextStyle
{
    public string name;
    public string fontName;
    public double height;
    public double tagHeight;
    public int bold;
    public int italic;
    public int underline;
    public double whFactor;
}
