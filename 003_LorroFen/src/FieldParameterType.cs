/// <summary>
/// 明细表字段所取参数的来源：内置或共享、实例或类型，或明细表自己的字段
/// </summary>
public enum FieldParameterType
{
    Unknown,
    BuiltInInstance,
    BuiltInType,
    SharedInstance,
    SharedType,
    PureSchedule
}
