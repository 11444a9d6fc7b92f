namespace ClassLibrary1.AlmeTo
{
    //楼梯的建法：双跑或直跑
    public enum CreatMethod { TwoRun, StraightRun }

    //测量按钮所量的尺寸：踏步深、梯段宽、平台宽、梯井宽
    public enum MeasureType { StepDeep, StepWidth, LandingWidth, WellWidth }
}
