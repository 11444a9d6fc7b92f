namespace BRABETRA.Properties
{
    /// <summary>
    /// 界面用的文字
    /// </summary>
    internal static class Resources
    {
        internal static string ActiveModelLockMsg_Feng { get { return "当前模型正在编辑中，请先结束编辑再运行本命令。"; } }
        internal static string UserInstrutionCaption_Feng { get { return "提示"; } }
    }
}
