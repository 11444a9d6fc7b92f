using System.Collections.Generic;

/// <summary>
/// 命令的提示文字，按编号取
/// </summary>
public class LanguageRepository
{
    static readonly Dictionary<string, string> strings = new Dictionary<string, string>
    {
        { "04", "沿墙布置构件" },
        { "4", "按提示依次选择墙和要复制的构件，构件复制到墙上。是否继续？" },
        { "5", "请在墙上选择位置" },
        { "6", "请选择构件或墙的侧面" },
        { "7", "请选择梁的侧面" },
        { "09", "是否继续布置？" },
        { "1", "可以继续选择墙面和构件布置，或退出命令。" },
        { "2", "继续布置" },
        { "3", "退出" },
        { "81", "请选择要标注的构件" },
        { "82", "标注构件" },
        { "83", "已标注 " },
        { "84", " 个构件" },
        { "91", "请选择要编号的梁" },
        { "92", "梁编号" },
        { "93", "请选择写有起始编号的文字" },
        { "0915", "所选文字不是编号，请重新选择" },
    };

    public static string GetString(string key)
    {
        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }
}
