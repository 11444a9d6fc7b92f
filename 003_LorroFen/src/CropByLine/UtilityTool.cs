namespace CropByLine
{
    public static class UtilityTool
    {
        /// <summary>
        /// 剪切点离梁端或已有剪切点的最小距离（英尺，10 mm）
        /// </summary>
        public static double cutBeamOffErr = 10 / 304.8;
    }
}
