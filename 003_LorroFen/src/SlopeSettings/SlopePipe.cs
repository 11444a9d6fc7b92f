namespace SlopeSettings
{
    /// <summary>
    /// 管道坡度调整
    /// </summary>
    public class SlopePipe
    {
        /// <summary>
        /// 坡度调整窗体持有的外部事件
        /// </summary>
        public class ExecuteEvent
        {
        }
    }
}
