/*
 * Saves, loads and applies text style settings. ReadTextStyles and WriteTextStyle share one key
 * layout in a settings file through OTSetting: a Count under the TextStyles section, then one
 * section per style named Style0, Style1 and so on, each holding name, font, height, tagHeight,
 * bold, italic, underline and whFactor. AssignToTextElement copies one loaded style onto a Revit
 * text type and converts the two millimetre heights into Revit's internal feet.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;

/***************************
 * 通用工具类
 */
public class TextStyleTool
{
    /// <summary>
    /// Styles are read in index order. If the count or any value fails to parse, a message box
    /// reports it and the styles completed before the failure are still returned, so the list can
    /// be shorter than Count.
    /// </summary>
    public static List<TextStyle> ReadTextStyles(string fileName)
    {
        List<TextStyle> topotalTextStyles = new List<TextStyle>();
        try
        {
            string size = OTSetting.Read("TextStyles", "Count", "0", 10, fileName);
            int styleCount = int.Parse(size);

            for (int i = 0; i < styleCount; i++)
            {
                TextStyle style = new TextStyle();
                style.name = OTSetting.Read("Style" + i.ToString(), "name", "", 50, fileName); 
                style.fontName = OTSetting.Read("Style" + i.ToString(), "font", "", 20, fileName); //-1006300
                style.height = double.Parse(OTSetting.Read("Style" + i.ToString(), "height", "3.75", 10, fileName)); //-1006301
                style.tagHeight = double.Parse(OTSetting.Read("Style" + i.ToString(), "tagHeight", "12.7", 10, fileName)); //-1006326
                style.bold = int.Parse(OTSetting.Read("Style" + i.ToString(), "bold", "0", 5, fileName)); //-1006311
                style.italic = int.Parse(OTSetting.Read("Style" + i.ToString(), "italic", "0", 5, fileName)); //-1006312
                style.underline = int.Parse(OTSetting.Read("Style" + i.ToString(), "underline", "0", 5, fileName));  //-1006313
                style.whFactor = double.Parse(OTSetting.Read("Style" + i.ToString(), "whFactor", "0.7", 10, fileName));  //-1006327
                topotalTextStyles.Add(style);
            }
        }
        catch(Exception e)
        {
            System.Windows.Forms.MessageBox.Show("读入文字样式出错,可能是指定了不当的文字样式文件. " + e.Message);
        }
        return topotalTextStyles;
    }

    /// <summary>
    /// Writes the count first, then each style under the same section and key names that
    /// ReadTextStyles expects, so the list reads back in the same order. Sections left from an
    /// earlier, longer list stay in the file but are ignored on read, because the loop stops at
    /// Count.
    /// </summary>
    public static void WriteTextStyle(List<TextStyle> textStyles, string fileName)
    {
        OTSetting.Write("TextStyles", "Count", textStyles.Count.ToString(), fileName);
        for(int i = 0; i < textStyles.Count; i++)
        {
            TextStyle style = textStyles[i];
            OTSetting.Write("Style" + i.ToString(), "name", style.name, fileName); 
            OTSetting.Write("Style" + i.ToString(), "font", style.fontName, fileName); //-1006300
            OTSetting.Write("Style" + i.ToString(), "height", style.height.ToString(), fileName); //-1006301
            OTSetting.Write("Style" + i.ToString(), "tagHeight", style.tagHeight.ToString(), fileName); //-1006326
            OTSetting.Write("Style" + i.ToString(), "bold", style.bold.ToString(), fileName); //-1006311
            OTSetting.Write("Style" + i.ToString(), "italic", style.italic.ToString(), fileName); //-1006312
            OTSetting.Write("Style" + i.ToString(), "underline", style.underline.ToString(), fileName);  //-1006313
            OTSetting.Write("Style" + i.ToString(), "whFactor", style.whFactor.ToString(), fileName);  //-1006327
        }
    }

    /// <summary>
    /// Returns false without changing anything when the type is null. Revit accepts these parameter
    /// writes only inside an open transaction.
    /// </summary>
    public static bool AssignToTextElement(TextStyle ts, TextElementType textSymbol)
    {
        if (textSymbol == null)
            return false;
        textSymbol.get_Parameter(BuiltInParameter.TEXT_FONT).Set(ts.fontName);
        // Revit stores lengths in feet, and a foot is 304.8 mm, so the default 3.75 mm becomes
        // about 0.0123 ft.
        textSymbol.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(ts.height / 304.8);
        textSymbol.get_Parameter(BuiltInParameter.TEXT_TAB_SIZE).Set(ts.tagHeight / 304.8);
        textSymbol.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD).Set(ts.bold);
        textSymbol.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC).Set(ts.italic);
        textSymbol.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE).Set(ts.underline);
        textSymbol.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(ts.whFactor);
        return true;
    }
}
