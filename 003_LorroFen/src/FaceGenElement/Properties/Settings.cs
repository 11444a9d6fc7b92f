using System.Configuration;

namespace FaceGenElement.Properties
{
    /// <summary>
    /// 板生成窗体的用户设置：下拉框的默认序号
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("0")]
        public int 默认模板 { get { return (int)this["默认模板"]; } set { this["默认模板"] = value; } }
    }
}
