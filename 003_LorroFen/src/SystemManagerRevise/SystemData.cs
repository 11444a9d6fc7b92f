namespace SystemManagerRevise
{
    /// <summary>
    /// 一个管道系统的颜色设置：系统名，截面填充方案（"无"、"实体"），颜色，截面前景、背景颜色
    /// </summary>
    public class PipeDate
    {
        public string Name { get; set; }
        public string CutScheme { get; set; }
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public int CutRed { get; set; }
        public int CutGreen { get; set; }
        public int CutBlue { get; set; }
        public int BackgroudcutRed { get; set; }
        public int BackgroudcutGreen { get; set; }
        public int BackgroudcutBlue { get; set; }
    }

    /// <summary>
    /// 一个风管系统的颜色设置，项与管道系统的相同
    /// </summary>
    public class MechData : PipeDate
    {
    }

    /// <summary>
    /// 系统设置的运行记录
    /// </summary>
    public static class CAppAction
    {
        public static void outLog(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
    }
}
