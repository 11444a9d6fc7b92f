using System.Configuration;

namespace TorroTix.Properties
{
    /// <summary>
    /// 由图纸生成模型的用户设置：图层名、生成选项和构件限值(mm)
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string GridLineLayer { get { return (string)this["GridLineLayer"]; } set { this["GridLineLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ColumnSymbolLayer { get { return (string)this["ColumnSymbolLayer"]; } set { this["ColumnSymbolLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ColumnTagLayer { get { return (string)this["ColumnTagLayer"]; } set { this["ColumnTagLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BeamSymbolLayer { get { return (string)this["BeamSymbolLayer"]; } set { this["BeamSymbolLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BeamTagLayer { get { return (string)this["BeamTagLayer"]; } set { this["BeamTagLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BeamLocalName { get { return (string)this["BeamLocalName"]; } set { this["BeamLocalName"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string WallLayer { get { return (string)this["WallLayer"]; } set { this["WallLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TextLayer { get { return (string)this["TextLayer"]; } set { this["TextLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool GenerateBeam { get { return (bool)this["GenerateBeam"]; } set { this["GenerateBeam"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool GenerateColumn { get { return (bool)this["GenerateColumn"]; } set { this["GenerateColumn"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool GenerateWall { get { return (bool)this["GenerateWall"]; } set { this["GenerateWall"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoHideLayersOnCADImport { get { return (bool)this["AutoHideLayersOnCADImport"]; } set { this["AutoHideLayersOnCADImport"] = value; } }

        [UserScopedSetting, DefaultSettingValue("50")]
        public int StoryUpDown { get { return (int)this["StoryUpDown"]; } set { this["StoryUpDown"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1000")]
        public int MaxCleanWall { get { return (int)this["MaxCleanWall"]; } set { this["MaxCleanWall"] = value; } }

        [UserScopedSetting, DefaultSettingValue("50")]
        public int MaxCleanColumn { get { return (int)this["MaxCleanColumn"]; } set { this["MaxCleanColumn"] = value; } }

        [UserScopedSetting, DefaultSettingValue("50")]
        public int MaxCleanBeam { get { return (int)this["MaxCleanBeam"]; } set { this["MaxCleanBeam"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1000")]
        public int MaxCleanBeamTag { get { return (int)this["MaxCleanBeamTag"]; } set { this["MaxCleanBeamTag"] = value; } }

        [UserScopedSetting, DefaultSettingValue("200")]
        public int MaxColumnSpanRelative { get { return (int)this["MaxColumnSpanRelative"]; } set { this["MaxColumnSpanRelative"] = value; } }
    }

    /// <summary>
    /// 界面用的图片：不随插件发布，为空
    /// </summary>
    internal static class Resources
    {
        internal static System.Drawing.Bitmap bTU { get { return null; } }
    }
}
