using Com.BitAnswer.Library;
using Autodesk.Revit.DB;

/// <summary>
/// 授权检查：每项检查都向授权服务器(BitAnswer)查询对应的功能号，服务器的回答就是检查结果。
/// 试用期(宽限期)也由授权服务器按功能号回答。
/// </summary>
public class License
{
    /// <summary>
    /// 授权服务器上的功能号
    /// </summary>
    internal enum Feature : uint
    {
        Basic = 1,
        Advance = 2,
        RAC = 3,
        RST = 4,
        QDrawing = 5,
        XXP = 6,
        ADVGracePeriod = 7,
        DrawingGracePeriod = 8
    }

    public enum AllFunction : uint
    {
        Item7 = 0x107
    }

    public enum Function : uint
    {
        UpdateChecker = 0x201
    }

    public License(string key)
    {
    }

    /// <summary>
    /// 是否有授权
    /// </summary>
    public static bool HaveLicense()
    {
        return NetLicenseManager.QueryFeature((uint)Feature.Basic);
    }

    /// <summary>
    /// 是否在高级版试用期内
    /// </summary>
    public static bool HasADVGracePeriod()
    {
        return NetLicenseManager.QueryFeature((uint)Feature.ADVGracePeriod);
    }

    /// <summary>
    /// 是否在出图功能试用期内
    /// </summary>
    public static bool HasDrawingGracePeriod()
    {
        return NetLicenseManager.QueryFeature((uint)Feature.DrawingGracePeriod);
    }

    /// <summary>
    /// 授权是否包含整组功能
    /// </summary>
    public bool CheckAllFunction(AllFunction function)
    {
        return HaveLicense() && NetLicenseManager.QueryFeature((uint)function);
    }

    /// <summary>
    /// 授权是否包含单项功能
    /// </summary>
    public bool CheckFunction(Function function)
    {
        return NetLicenseManager.QueryFeature((uint)function);
    }
}

/// <summary>
/// 已购买的版本：建筑(RAC)、结构(RST)、高级版、快速出图、消防喷淋(XXP)
/// </summary>
public class PurchasedLicense
{
    public static bool GetAdvance()
    {
        return NetLicenseManager.QueryFeature((uint)License.Feature.Advance);
    }

    public static bool GetRAC()
    {
        return NetLicenseManager.QueryFeature((uint)License.Feature.RAC);
    }

    public static bool GetRST()
    {
        return NetLicenseManager.QueryFeature((uint)License.Feature.RST);
    }

    public static bool GetQDrawing()
    {
        return NetLicenseManager.QueryFeature((uint)License.Feature.QDrawing);
    }

    public static bool GetXXP()
    {
        return NetLicenseManager.QueryFeature((uint)License.Feature.XXP);
    }
}

/// <summary>
/// 加密锁授权：向授权服务器查询，记下最后一次的错误
/// </summary>
public class DllTool
{
    string lastError = "";

    /// <summary>
    /// 功能是否可用(需要授权)
    /// </summary>
    public bool isUseable(string functionName, Document doc)
    {
        return License.HaveLicense();
    }

    /// <summary>
    /// 授权号是否已发放："0" 表示没有
    /// </summary>
    public string lic_is_nbr_issued()
    {
        return Query() ? "1" : "0";
    }

    /// <summary>
    /// 授权是否过期："0" 表示未过期
    /// </summary>
    public string lic_is_expired()
    {
        return Query() ? "0" : "1";
    }

    /// <summary>
    /// 模型检查所需的共享参数是否已绑定：文档中绑定了该单位类型的参数
    /// </summary>
    public bool CheckModelParameterBindingExist(Document doc, UnitType unitType)
    {
        DefinitionBindingMapIterator it = doc.ParameterBindings.ForwardIterator();
        while (it.MoveNext())
        {
            if (it.Key.UnitType == unitType)
                return true;
        }
        return false;
    }

    public string lic_get_last_err_details()
    {
        return lastError;
    }

    bool Query()
    {
        try
        {
            if (!NetLicenseManager.IsloggedIn)
            {
                NetLicenseManager.locker.Login("", "", LoginMode.Remote);
                NetLicenseManager.IsloggedIn = true;
            }
            NetLicenseManager.locker.QueryFeature((uint)License.Feature.Basic);
            lastError = "";
            return true;
        }
        catch (BitAnswerException ex)
        {
            lastError = ex.Message;
            return false;
        }
    }
}

/// <summary>
/// 授权到期
/// </summary>
public class UnlockExpiredException : System.Exception
{
    public UnlockExpiredException(string message) : base(message)
    {
    }
}
