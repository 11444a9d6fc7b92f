/*
 * Loads pipe size records from PipeList.xml into a list of PipeDiameter objects, one per child
 * element of the root PipeList element. The file is looked for in a config folder next to the
 * folder that holds this assembly. If that folder is missing, a dialog is shown and null is
 * returned; a read or parse failure shows a message box and returns the entries built so far.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.UI;

/// <summary>
/// 读取xml中的管道直径等数据信息
/// </summary>
public class PipeDiameterList
{
    //从XML中获取管道直径数据信息
    public static IList<PipeDiameter> GetPipeDiameterFromXML()
    {
        List<PipeDiameter> Pilelist = new List<PipeDiameter>();
        XmlDocument doc = new XmlDocument();
        // With no resolver, the document does not fetch external resources such as a referenced
        // DTD.
        doc.XmlResolver = null;
        string strPilePath = null;

        string strApplication = Path.GetDirectoryName(Assembly.GetAssembly(typeof(PipeDiameterList)).Location);
        // Going up one level means an assembly in X\bin makes X\config the folder searched.
        string basePath = Path.GetDirectoryName(strApplication);

        strPilePath = basePath + "\\config";

        if (strPilePath == null || Directory.Exists(strPilePath) == false)
        {
            TaskDialog.Show("读取管道直径列表", "未找到管道设置目录config");
            return null;
        }

        string strPileConfigPath = strPilePath + "\\PipeList.xml";

        try
        {
            doc.Load(strPileConfigPath);
            XmlNodeList nodeList = doc.SelectSingleNode("PipeList").ChildNodes;

            foreach (XmlNode node in nodeList)
            {
                // A child that is not an element, such as an XML comment, makes this cast throw,
                // which ends the loop in the catch.
                XmlElement xe = (XmlElement)node;
                PipeDiameter info = new PipeDiameter();

                // The raw attribute text is kept, so DN="50" gives the name "DN50" and a diameter
                // of 50.
                info.name = "DN" + xe.GetAttribute("DN");
                // Parsing uses the invariant culture's decimal separator.
                info.diameter = double.Parse(xe.GetAttribute("DN"), CultureInfo.InvariantCulture);
                info.outerDiameter = double.Parse(xe.GetAttribute("Outer"), CultureInfo.InvariantCulture);
                info.outerTol = double.Parse(xe.GetAttribute("OutTol"), CultureInfo.InvariantCulture);
                info.InnerDiameter = double.Parse(xe.GetAttribute("Inner"), CultureInfo.InvariantCulture);

                Pilelist.Add(info);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("读取管道直径发生错误", ex.Message);
            // Entries added before the failing node are still returned.
            return Pilelist;
        }

        return Pilelist;
    }
}


/// <summary>
/// 管道道数据信息
/// </summary>
public class PipeDiameter
{
    public string name;//公称直径 DN50  此名称("DN" + diameter)
    public double diameter;//对应内径Value 
    public double outerDiameter;//外径 
    public double outerTol;//外径偏差 
    public double InnerDiameter;//内径
}
