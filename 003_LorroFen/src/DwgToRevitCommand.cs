/*
 * Builds Revit elements from an XML intermediate file exported from a DWG drawing. Execute may
 * show a help dialog and runs a license gate, then hands off to BuildModel, which does all the
 * work in one pass. BuildModel validates the file and reads the Version and status attributes of
 * the Model root to choose a license mark, which it stores in project information and in
 * SaveDetectTool's lists. It then parses the wall, column, beam and opening type tables into lists
 * whose entries start with a null symbol, and the user sets drawing options, levels, position and
 * materials in FormDWG2Rvt. Irregular column families are built first in a separate family
 * document; everything else runs inside one transaction in a fixed order: types, grids, walls and
 * opening walls, columns, beams and notes, rooms, then doors and windows. Issues go into
 * resultReport, which is written as a numbered log beside the input file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using System.Xml;
using System.IO;
using Utils;
using NorviRen;
using System.Windows.Forms;

public partial class DwgToRevitCommand : IExternalCommand
{
    /// <summary>
    /// Entry point Revit calls for the command. The guide dialog appears only while the stored
    /// RemindNextTime value is "1". Two of its links open help and end the command as Cancelled, so
    /// a model is built only after the third link, after the dialog is closed another way, or once
    /// the reminder is switched off.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {

        // The add-in assembly sits one folder below the install root, so brirodorPath is that
        // root. The Help and Family folders are looked up under it.
        String rvtPath = Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location);
        String brirodorPath = Path.GetDirectoryName(rvtPath);
        // The reminder flag is read with "1" as the default and a 10-character buffer, so the
        // guide keeps appearing until the user turns it off.
        String lastIsRemind = OTSetting.Read("ProHelpReminder", "RemindNextTime", "1", 10);
        if (lastIsRemind == "1")
        {
            TaskDialog td = new TaskDialog("BIM自动翻模指南");
            td.MainInstruction = "BIM自动翻模功能读取施工图DWG中建筑信息，几分钟内全自动创建BIM模型";
            td.MainContent = "\r\n先在AutoCAD里面用橄榄山的导出数据命令将施工图DWG的信息导出，\r\n" +
                "再在Revit里用建筑翻模等命令将上面导出的中间文件转换成Revit模型\r\n\r\n" +
                "点击下述按钮快速获取BIM自动翻模的各种帮助";
            // Three command links plus a verification box; the value returned by Show tells which
            // link closed the dialog.
            td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "BIM自动翻模从入门到精通");
            td.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "看自动翻模教程文档");
            td.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, "已经学会，继续翻模");
            td.VerificationText = "明白了，请勿再显示";
            TaskDialogResult tResult = td.Show();
            // Ticking the verification box turns the guide off for later runs whichever link was
            // pressed, including the two links that cancel the command.
            if (td.WasVerificationChecked())
            {
                OTSetting.Write("ProHelpReminder", "RemindNextTime", "0");
            }
            // The first link opens an online tutorial through the shell's default handler and
            // returns Cancelled, so no file is read and the document is not touched.
            if (TaskDialogResult.CommandLink1 == tResult)
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "http://www.bimhelp.example/index.aspx?q=/content/article/51";
                p.Start();
                return Result.Cancelled;
            }
            else if (TaskDialogResult.CommandLink2 == tResult)
            {
                // The tutorial PDF is expected in the Help folder under the install root. If it is
                // absent, the command reports Failed after a message; otherwise the PDF opens in
                // its associated viewer and the command ends as Cancelled.
                string helpPath = brirodorPath + "\\Help" + "\\橄榄山快模教程.pdf";
                if (helpPath == null || (!File.Exists(helpPath)))
                {
                    TaskDialog.Show("橄榄山快模", "未找到族文件夹 Help文件夹下的教程PDF文件");
                    return Result.Failed;
                }
                System.Diagnostics.Process.Start(helpPath);
                return Result.Cancelled;
            }
            else if (TaskDialogResult.CommandLink3 == tResult)
            {
                // The third link also turns the reminder off, then falls through to the license
                // check, the same as a dismissed dialog.
                OTSetting.Write("ProHelpReminder", "RemindNextTime", "0");

            }
        }

        // License.HaveLicense is a general gate checked before any file dialog; the per-discipline
        // checks come later in BuildModel, after the file's type is known.
        if (!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        return BuildModel(commandData);
    }

    /// <summary>
    /// 授权检查之后：选中间文件，按对话框的设定生成模型，报告写在中间文件旁边
    /// </summary>
    internal Result BuildModel(ExternalCommandData commandData)
    {
        // Both paths are assigned only after the options dialog, where the Family folder is
        // located again from the assembly path.
        String rvtPath, brirodorPath;
        UIApplication uidoc = commandData.Application;
        Document curDoc = uidoc.ActiveUIDocument.Document;

        // The id is stored before any ExtensibleTools call below, so the data that those calls put
        // on types uses this add-in's id.
        ExtensibleTools.appGuid = commandData.Application.ActiveAddInId.GetGUID();

        // The file dialog starts in the folder used last time. The stored path is read with a
        // 2048-character buffer and defaults to the root of drive C.
        String filePath = OTSetting.Read("RACToRevit", "cmd000Path", "c:\\", 2048);
        OpenFileDialog dlg1 = new OpenFileDialog();
        dlg1.InitialDirectory = filePath;
        // The first pattern, *.Gls*, also matches structural files. The file kind is therefore
        // decided from the last four characters of the chosen name, not from the filter the user
        // picked.
        dlg1.Filter = "橄榄山建筑中间文件(*.BrirodorA)|*.Gls*|橄榄山结构中间文件(*.BrirodorS)|*.Glss";
        dlg1.RestoreDirectory = true;
        string file = null;
        bool mArchStr = true;
        XmlDocument mXDoc = new XmlDocument();
        XmlElement mXItem = null;
        // Cancelling the file dialog ends the command as Cancelled, with nothing read or changed.
        if (dlg1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // file keeps the full path. The report log is later written into the same folder,
            // under the same base name.
            file = dlg1.FileName;
            string str1 = Path.GetDirectoryName(file);
            // The folder is remembered as soon as a file is chosen, even if the file then fails
            // validation.
            OTSetting.Write("RACToRevit", "cmd000Path", str1);
            // The last four characters are compared case-insensitively. A name ending in glsa
            // keeps architectural mode and one ending in glss switches to structural mode. Any
            // other ending leaves mArchStr at its default of true, so the architectural templates
            // and families are used.
            string s_m_typ = file.Substring(file.Length - 4, 4);
            if (s_m_typ.ToLower().Equals("glsa"))
            {
                mArchStr = true;
            }
            else if (s_m_typ.ToLower().Equals("glss"))
            {
                mArchStr = false;
            }

            // A file is accepted only if the Model root has at least one child element named
            // InsertPoint. Any other content gets a message and returns Failed.
            bool isValidXmlFile = false;
            string filename = file;
            try
            {
                // Load throws on an unreadable file or malformed XML, and the catch below turns
                // that into Failed.
                mXDoc.Load(filename);
                // Every child is cast to XmlElement. A comment or text node directly under Model,
                // or a missing Model root, therefore throws and lands in the same catch.
                XmlNodeList itemList = mXDoc.SelectSingleNode("Model").ChildNodes;
                if (itemList != null)
                {
                    foreach (XmlNode item in itemList)
                    {
                        mXItem = (XmlElement)item;
                        String itemName = mXItem.Name;
                        // The scan goes on after a match, so mXItem ends on the last child; only
                        // the flag decides validity.
                        if (itemName == "InsertPoint")
                        {
                            isValidXmlFile = true;
                        }
                    }
                }
                if (!isValidXmlFile)
                {
                    MessageBox.Show("所选择的的xml文件不是一个有效的橄榄山DWG生Revit的中间文件");
                    return Result.Failed;
                }
            }
            catch (System.Exception e1)
            {
                // The exception text is passed as the second argument, which MessageBox shows as
                // the window caption rather than in the body.
                MessageBox.Show("读取橄榄山DWG生Revit模型文件发生错误", e1.Message);
                return Result.Failed;
            }
        }
        else
            return Result.Cancelled;

        // Version and status must both be present on the Model root. The first letter of Version
        // selects the discipline check, and its full value (A4.0 or S4.0) turns on extra
        // attributes later. status carries the digits tested for the license mark.
        XmlNode modelHeadNode = mXDoc.SelectSingleNode("Model");
        String version = modelHeadNode.Attributes["Version"].InnerText;
        String featureC = modelHeadNode.Attributes["status"].InnerText;

        String supportType = version.Substring(0, 1);
        // go starts false. It becomes true only when the local license matches the file's
        // discipline, and the status checks below can clear it again. Its final value chooses how
        // the type steps handle ExtensibleTools data: go true clears existing types with "0", go
        // false adds data to the types this import uses.
        bool go = false;
        if (supportType == "A")
        {
            // Without PurchasedLicense.GetRAC the user may still continue after confirming. go
            // stays false, which sends the document down the mark "0" path further on.
            if (!PurchasedLicense.GetRAC())
            {
                TaskDialogResult r1 = TaskDialog.Show("授权检测", "本机没有建筑翻模功能授权，仍可体验建筑自动翻模功能和查看结果模型," +
                    "强烈建议新建一个空白Revit模型来学习或体验自动BIM建模。" +
                    "\r\n使用未授权命令后模型文件将无法保存, 或被删除. " +
                    "\r\n可以通过撤销命令(Ctrl+Z)，来撤销本命令的结果实现保存功能。" +
                    "\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                if (r1 == TaskDialogResult.No)
                    return Result.Cancelled;
            }
            else
            {
                go = true;
            }
        }
        // The same gate for structural files, using GetRST. A Version starting with any other
        // letter passes neither block, so go stays false and no prompt appears.
        if (supportType == "S")
        {
            if (!PurchasedLicense.GetRST())
            {
                TaskDialogResult r2 = TaskDialog.Show("授权检测", "没有结构翻模功能授权，仍可使用结构翻模功能和效果和查看结果模型，强烈建议新建一个空白Revit模型来学习或体验自动BIM建模。"
                    + "\r\n使用未授权的翻模命令，模型文件将无法保存, 或被删除.\r\n可以通过撤销命令(Ctrl+Z)，来撤销本命令的结果实现保存功能。\r\n继续吗？",
                    TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                if (r2 == TaskDialogResult.No)
                    return Result.Cancelled;
            }
            else
            {
                go = true;
            }
        }
        if (go)
        {
            // status must be exactly nine characters long. Only the characters at indexes 1, 3, 5
            // and 7 are read, and they must be digits for int.Parse.
            if (featureC.Length == 9)
            {
                // The characters at even indexes are never inspected; only the four odd positions
                // carry values.
                int brirodorProducerCount = int.Parse(featureC.Substring(1, 1));
                int rac_proCount = int.Parse(featureC.Substring(3, 1));
                int rst_proCount = int.Parse(featureC.Substring(5, 1));
                int sourceClas = int.Parse(featureC.Substring(7, 1));
                // The digits pass when the first three sum to the fourth digit, or to the fourth
                // minus 2. For example, status x1x0x0x1x gives 1+0+0 = 1, which equals the fourth
                // digit, so it passes. x1x0x0x5x gives 1, which is neither 5 nor 3, so the
                // mismatch dialog runs.
                if ((brirodorProducerCount + rac_proCount + rst_proCount + 2) == sourceClas || (brirodorProducerCount + rac_proCount + rst_proCount) == sourceClas)
                {
                    if (supportType == "A")
                    {
                        // For architectural files the first digit decides. Zero warns the user,
                        // clears go after confirmation and stores mark "0". Any other value stores
                        // mark "1" and leaves go true.
                        if (brirodorProducerCount == 0)
                        {
                            TaskDialogResult r1 = TaskDialog.Show("权限检测", "模型中间数据文件是在没有获得橄榄山快模建筑翻模授权的计算机上生成的，生成的结果模型无法保存。强烈建议新建一个空白Revit模型来学习或体验自动BIM建模。"
                                + "\r\n唯在有专业版授权的计算机上导出DWG模型数据来生成可保存的Revit模型，或通过撤销命令(Ctrl+Z)，来撤销本命令实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                            if (r1 == TaskDialogResult.No)
                                return Result.Cancelled;
                            // The mark goes into project information through SharedParameterTool,
                            // and the same value plus the document title are appended to
                            // SaveDetectTool's lists. The model type string (ARC or RST) is
                            // appended to its own list in a separate step.
                            SharedParameterTool.AddMarkToProjectInfo(curDoc, "0");
                            SaveDetectTool.producerHasLicense.Add(0);
                            SaveDetectTool.docNamesWithoutLicense.Add(curDoc.Title);
                            go = false;
                        }
                        else
                        {
                            // Mark "1" is stored for a non-zero first digit. The document title is
                            // still appended to docNamesWithoutLicense, as in the zero case.
                            SharedParameterTool.AddMarkToProjectInfo(curDoc, "1");
                            SaveDetectTool.producerHasLicense.Add(1);
                            SaveDetectTool.docNamesWithoutLicense.Add(curDoc.Title);
                        }
                        SaveDetectTool.docNamesWithModelType.Add("ARC");
                    }
                    if (supportType == "S")
                    {
                        // Structural files test the second digit. Zero warns and stores mark "0";
                        // one stores mark "2". Any other value stores no mark and no title, but
                        // RST is still appended to the model-type list.
                        if (rac_proCount == 0)
                        {
                            TaskDialogResult r1 = TaskDialog.Show("权限检测", "模型中间数据文件是在没有获得橄榄山快模结构翻模授权的计算机上生成的，生成的结果模型无法保存。强烈建议新建一个空白Revit模型来学习或体验自动BIM建模。"
                                + "\r\n可以在有专业版授权的计算机上导出DWG模型数据来生成可保存的Revit模型，或通过撤销命令(Ctrl+Z)，来撤销本命令实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                            if (r1 == TaskDialogResult.No)
                                return Result.Cancelled;
                            go = false;
                            SharedParameterTool.AddMarkToProjectInfo(curDoc, "0");
                            SaveDetectTool.producerHasLicense.Add(0);
                            SaveDetectTool.docNamesWithoutLicense.Add(curDoc.Title);
                        }
                        else if (rac_proCount == 1)
                        {
                            SharedParameterTool.AddMarkToProjectInfo(curDoc, "2");
                            SaveDetectTool.producerHasLicense.Add(2);
                            SaveDetectTool.docNamesWithoutLicense.Add(curDoc.Title);
                        }
                        SaveDetectTool.docNamesWithModelType.Add("RST");
                    }
                }
                else
                {
                    // Reached when the digit-sum check fails. It is handled like a zero producer
                    // digit: the user confirms, go is cleared and mark "0" is stored for either
                    // discipline.
                    TaskDialogResult r1 = TaskDialog.Show("权限检测", "模型中间数据文件是在没有获得橄榄山快模翻模授权的计算机上生成的，生成的结果模型无法保存。强烈建议新建一个空白Revit模型来学习或体验自动BIM建模。"
                        + "\r\n唯有在有专业版授权的计算机上导出DWG模型数据来生成可保存的Revit模型，或通过撤销命令(Ctrl+Z)，来撤销本命令实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                    if (r1 == TaskDialogResult.No)
                        return Result.Cancelled;
                    go = false;
                    SharedParameterTool.AddMarkToProjectInfo(curDoc, "0");
                    SaveDetectTool.producerHasLicense.Add(0);
                    SaveDetectTool.docNamesWithoutLicense.Add(curDoc.Title);
                    if (supportType == "A")
                    {
                        SaveDetectTool.docNamesWithModelType.Add("ARC");
                    }
                    else if (supportType == "S")
                    {
                        SaveDetectTool.docNamesWithModelType.Add("RST");
                    }
                }
            }
            else
            {
                // Reached when status is not nine characters long. It is handled exactly like a
                // failed digit-sum check.
                TaskDialogResult r1 = TaskDialog.Show("权限检测", "模型中间数据文件是在没有获得橄榄山快模翻模授权的计算机上生成的，生成的结果模型无法保存。强烈建议新建一个空白Revit模型来学习或体验自动BIM建模。"
                    + "\r\n唯在有专业版授权的计算机上导出DWG模型数据来生成可保存的Revit模型，或通过撤销命令(Ctrl+Z)，来撤销本命令实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                if (r1 == TaskDialogResult.No)
                    return Result.Cancelled;
                go = false;
                SharedParameterTool.AddMarkToProjectInfo(curDoc, "0");
                SaveDetectTool.producerHasLicense.Add(0);
                SaveDetectTool.docNamesWithoutLicense.Add(curDoc.Title);
                if (supportType == "A")
                {
                    SaveDetectTool.docNamesWithModelType.Add("ARC");
                }
                else if (supportType == "S")
                {
                    SaveDetectTool.docNamesWithModelType.Add("RST");
                }
            }
        }
        else
        {
            // Reached when the local license check left go false and the user agreed to continue.
            // Only the mark "0" bookkeeping runs here; no second prompt is shown.
            SharedParameterTool.AddMarkToProjectInfo(curDoc, "0");
            SaveDetectTool.producerHasLicense.Add(0);
            SaveDetectTool.docNamesWithoutLicense.Add(curDoc.Title);
            if (supportType == "A")
            {
                SaveDetectTool.docNamesWithModelType.Add("ARC");
            }
            else if (supportType == "S")
            {
                SaveDetectTool.docNamesWithModelType.Add("RST");
            }
        }
        // A second pass over the Model children, this time parsing the type tables. Each child is
        // again cast to XmlElement, and any parse failure in this block shows an error and returns
        // Failed before anything is built.
        XYZ mInsert = null;
        String label = null;
        XmlNodeList mlist = mXDoc.SelectSingleNode("Model").ChildNodes;

        // Each list keeps the order of the file. Walls, columns and beams are later addressed by
        // position (TypeIndex minus one), while door, window and door-window types are matched on
        // their Index attribute. The file therefore has to keep both numbering schemes consistent.
        List<ImportWallType> iwTypes = new List<ImportWallType>();

        List<ColumnType> icTypes = new List<ColumnType>();
        List<BeamType> ibTypes = new List<BeamType>();

        List<WindowType> iHWTypes = new List<WindowType>();
        List<DoorType> iHDTypes = new List<DoorType>();
        List<DoorWindowType> iHDWTypes = new List<DoorWindowType>();
        try
        {
            foreach (XmlNode item in mlist)
            {
                XmlElement itemx = (XmlElement)item;
                String itemName = itemx.Name;
                if (itemName == "InsertPoint")
                {
                    // InsertPosition is converted once by XYZTools.GetXYZ. The result is passed,
                    // together with mShift, to every ConvertStringToPoint call that places an
                    // element.
                    label = itemx.GetAttribute("InsertPosition");
                    mInsert = XYZTools.GetXYZ(label);
                }
                else if (itemName == "WallTypes")
                {
                    // Children are read only when Count is above zero, but then every child is
                    // read, whatever number Count holds.
                    label = itemx.GetAttribute("Count");
                    int wallTypeCount = int.Parse(label);
                    if (wallTypeCount > 0)
                    {
                        foreach (XmlNode item2 in itemx.ChildNodes)
                        {
                            ImportWallType wType = new ImportWallType();
                            // Width is the core width in millimetres. When types are sized later,
                            // entries with material 玻璃幕墙 or a width under 0.5 are left on their
                            // chosen type.
                            wType.coreWidth = double.Parse(item2.Attributes["Width"].InnerText);
                            wType.index = int.Parse(item2.Attributes["Index"].InnerText);
                            wType.material = item2.Attributes["Material"].InnerText;
                            wType.symbol = null;
                            iwTypes.Add(wType);
                        }
                    }
                }
                else if (itemName == "ColumnTypes")
                {
                    label = itemx.GetAttribute("Count");
                    int colTypeCount = int.Parse(label);
                    if (colTypeCount > 0)
                    {
                        foreach (XmlNode item2 in itemx.ChildNodes)
                        {
                            ColumnType colType = new ColumnType();
                            // Index, Shape, Depth, Width, Material and Name are required on every
                            // column type. A missing one makes the Attributes lookup null and
                            // throws into the catch below.
                            colType.index = int.Parse(item2.Attributes["Index"].InnerText);
                            colType.shape = item2.Attributes["Shape"].InnerText;
                            colType.depth = double.Parse(item2.Attributes["Depth"].InnerText);
                            colType.width = double.Parse(item2.Attributes["Width"].InnerText);
                            colType.material = item2.Attributes["Material"].InnerText;
                            // Only 异形 columns carry SectionVertex, the outline that is later
                            // turned into a custom extrusion family.
                            if (colType.shape == "异形")
                            {
                                colType.sectionVertex = item2.Attributes["SectionVertex"].InnerText;
                            }
                            colType.name = item2.Attributes["Name"].InnerText;
                            colType.colName = "";
                            // ColName is read only when Version is exactly S4.0. Otherwise it
                            // stays empty, and an empty colName changes how family and type names
                            // are built later.
                            if (version == "S4.0")
                            {
                                colType.colName = item2.Attributes["ColName"].InnerText;
                            }

                            colType.symbol = null;
                            icTypes.Add(colType);
                        }
                    }
                }
                else if (itemName == "BeamTypes")
                {
                    label = itemx.GetAttribute("Count");
                    int beamTypeCount = int.Parse(label);
                    if (beamTypeCount > 0)
                    {
                        foreach (XmlNode item2 in itemx.ChildNodes)
                        {
                            BeamType beamType = new BeamType();
                            // Height1, Height2 and Width are parsed as integers, so a value with a
                            // decimal point fails the whole parse step.
                            beamType.index = int.Parse(item2.Attributes["Index"].InnerText);
                            beamType.label = item2.Attributes["Label"].InnerText;
                            beamType.height1 = int.Parse(item2.Attributes["Height1"].InnerText);
                            beamType.height2 = int.Parse(item2.Attributes["Height2"].InnerText);
                            beamType.width = int.Parse(item2.Attributes["Width"].InnerText);
                            beamType.symbol = null;
                            ibTypes.Add(beamType);
                        }
                    }
                }
                else if (itemName == "OpeningTypes")
                {
                    label = itemx.GetAttribute("Count");
                    int openingTypeCount = int.Parse(label);
                    if (openingTypeCount > 0)
                    {
                        foreach (XmlNode item2 in itemx.ChildNodes)
                        {
                            // Type W makes a window type, D and D2 make a door type that remembers
                            // which letter it had, and DW makes a combined door-window type. Any
                            // other Type value is ignored.
                            String numType = item2.Attributes["Type"].InnerText;
                            if (numType == "W")
                            {
                                WindowType wType = new WindowType();
                                wType.height = double.Parse(item2.Attributes["Height"].InnerText);
                                wType.width = double.Parse(item2.Attributes["Width"].InnerText);
                                wType.index = int.Parse(item2.Attributes["Index"].InnerText);
                                wType.label = item2.Attributes["Label"].InnerText;
                                wType.symbol = null;
                                iHWTypes.Add(wType);
                            }
                            else if (numType == "D" || numType == "D2")
                            {
                                DoorType dType = new DoorType();
                                dType.height = double.Parse(item2.Attributes["Height"].InnerText);
                                dType.width = double.Parse(item2.Attributes["Width"].InnerText);
                                dType.index = int.Parse(item2.Attributes["Index"].InnerText);
                                dType.label = item2.Attributes["Label"].InnerText;
                                dType.symbol = null;
                                // The door type keeps D or D2 so that the matching bundled family
                                // can be chosen later.
                                dType.type = numType;
                                iHDTypes.Add(dType);
                            }
                            else if (numType == "DW")
                            {
                                // Door-window types carry separate door and side-window sizes.
                                // These are matched later against the four L_ parameters of the
                                // door-window family.
                                DoorWindowType dwType = new DoorWindowType();
                                dwType.dheight = double.Parse(item2.Attributes["DHeight"].InnerText);
                                dwType.dwidth = double.Parse(item2.Attributes["DWidth"].InnerText);
                                dwType.wheight = double.Parse(item2.Attributes["WHeight"].InnerText);
                                dwType.WindowWidth = double.Parse(item2.Attributes["WWidth"].InnerText);
                                dwType.label = item2.Attributes["Label"].InnerText;
                                dwType.index = int.Parse(item2.Attributes["Index"].InnerText);
                                dwType.symbol = null;
                                iHDWTypes.Add(dwType);
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception e1)
        {
            // Any failure while reading the type tables ends the command before the options
            // dialog, returning Failed.
            TaskDialog.Show("读取中间文件出错", e1.Message);
            return Result.Failed;
        }

        // The lists are handed over by reference. Their entries are classes, since their fields
        // are assigned through foreach variables, so any symbol or typeName the dialog sets is
        // exactly what the build steps below read.
        FormDWG2Rvt dtrDlg = new FormDWG2Rvt(curDoc);
        dtrDlg.mExternalData = commandData;
        dtrDlg.wallTypes = iwTypes;
        dtrDlg.columnTypes = icTypes;
        dtrDlg.beamTypes = ibTypes;
        dtrDlg.windowTypes = iHWTypes;
        dtrDlg.doorTypes = iHDTypes;
        dtrDlg.doorWindowTypes = iHDWTypes;
        dtrDlg.mArchStr = mArchStr;
        // Anything other than OK cancels the command. By this point only the license bookkeeping
        // above has run.
        DialogResult diaResult = dtrDlg.ShowDialog();
        if (diaResult != DialogResult.OK)
        {
            return Result.Cancelled;
        }
        // The width and typeName of each wall type are copied back into the in-memory XML by
        // position: the n-th WallTypes child is paired with iwTypes[n]. Both branches write the
        // same RevitType attribute.
        int wi = 0;
        XmlNodeList wtypesList = mXDoc.SelectSingleNode("Model/WallTypes").ChildNodes;
        foreach (XmlNode item2 in wtypesList)
        {
            XmlElement wtypesListx = (XmlElement)item2;
            String str1 = iwTypes[wi].coreWidth.ToString();
            wtypesListx.SetAttribute("Width", str1);
            if (wtypesListx.HasAttribute("RevitTypeName"))
            {
                wtypesListx.SetAttribute("RevitType", iwTypes[wi].typeName);
            }
            else
            {
                wtypesListx.SetAttribute("RevitType", iwTypes[wi].typeName);
            }

            wi++;
        }

        // Chooses the Revit point that matches the DWG locating point. In pick mode the user
        // clicks with common snaps. Otherwise the dialog's X and Y are read as millimetres; for
        // example, 3048 and 0 become (10, 0, 0) in feet.
        XYZ mShift = null;
        XYZ newBasePoint = null;
        if (dtrDlg.positionMode == true)
        {
            try
            {
                newBasePoint = uidoc.ActiveUIDocument.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints
                    | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Midpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections
                    | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Centers | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Perpendicular
                    | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Tangents | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Quadrants
                    | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Points, "请选择导入模型的插入点（该点将对应在DWG中选择的[定位点]");
            }
            catch (System.Exception)
            {
                // Escaping the pick throws, which ends the command as Cancelled before any family
                // or transaction work.
                return Result.Cancelled;
            }
        }
        else
        {
            newBasePoint = new XYZ(dtrDlg.positionX / 304.8, dtrDlg.positionY / 304.8, 0);
        }
        // Only X and Y of the base point are kept; heights come from the levels chosen in the
        // dialog.
        mShift = new XYZ(newBasePoint.X, newBasePoint.Y, 0);
        bool mirrorAxis = false;


        String fileDir = null;
        rvtPath = Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location);
        brirodorPath = Path.GetDirectoryName(rvtPath);
        // All bundled families and templates live in the Family folder under the install root.
        // Without that folder nothing is built and the command fails.
        fileDir = brirodorPath + "\\Family";
        if (fileDir == null || (!System.IO.Directory.Exists(fileDir)))
        {
            TaskDialog.Show("橄榄山翻模", "未找到族文件夹 Family，可能安装时丢失该文件夹");
            return Result.Failed;
        }
        string versionCode = null;
        // Names the template subfolder that holds the column family templates.
        versionCode = "15";
        // The report starts with two header lines and later receives one timing line. More than
        // three entries therefore means at least one issue was logged, and that count decides
        // whether a log file is written.
        resultReport = new List<string>();
        resultReport.Add("感谢阅读橄榄山翻模报告,翻模开始时间:" + System.DateTime.Now.ToLongTimeString() + "\r\n");
        resultReport.Add("本报告中的问题是翻模中的一些小问题，是原DWG图中的一些问题所致。在Revit中请用 " +
            "按ID选择对象 命令来查看相关联构件，了解存在的原因\r\n");
        // Times the whole build for the closing message and the report.
        System.Diagnostics.Stopwatch myt1 = new System.Diagnostics.Stopwatch();
        myt1.Start();

        // Subscribed before the irregular column families are built, so their transactions also
        // pass through MyFailuresProcessing. The handler is removed again after the main
        // transaction.
        uidoc.Application.FailuresProcessing += new EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs>(MyFailuresProcessing);

        // Irregular columns need their own families. These are made and loaded before the main
        // transaction, because each one uses its own family-document transaction and a separate
        // rename transaction in the project.
        if (dtrDlg.drawColumn)
        {
            bool errorShow = false;
            String familyPath = null;
            if (mArchStr)
            {
                // Architectural mode uses the architectural column template and structural mode
                // the structural column template, both taken from the versioned subfolder.
                familyPath = brirodorPath + "\\Family" + "\\" + versionCode + "\\" + "建筑柱模板.rft";
            }
            else
            {
                familyPath = brirodorPath + "\\Family" + "\\" + versionCode + "\\" + "公制结构柱.rft";
            }
            Document colFamilyForCreate = null;
            // One family document is created from the template and reused for every irregular
            // column type. Each pass deletes the previous extrusion, builds a new one and loads
            // the document into the project as a new family.
            colFamilyForCreate = uidoc.Application.NewFamilyDocument(familyPath);
            Extrusion colExtru = null;
            // The family needs a type before it is loaded. The type is added on the first pass
            // only, because the reused document keeps it.
            bool initType = true;
            // Created once and kept across passes, since the family document it belongs to is
            // reused. Each new extrusion's material is linked to it.
            FamilyParameter matParameter = null;

            foreach (ColumnType ict in icTypes)
            {
                // Only 异形 columns are built here. Round and rectangular columns get their types
                // from bundled families inside the main transaction.
                if (ict.shape == "异形")
                {
                    //柱形状是异形的，创建族并该名字
                    String[] vers = ict.sectionVertex.Split('_');
                    // Vertices are separated by underscores and coordinates by commas, in
                    // millimetres. Points within 0.005 feet of the previous kept point are
                    // dropped, and a final point that returns to the first is removed. A square
                    // written as 0,0,0_500,0,0_500,500,0_0,500,0_0,0,0 therefore becomes four
                    // corners.
                    List<XYZ> all = new List<XYZ>();
                    for (int k = 0; k < vers.Count(); k++)
                    {
                        String[] xyz = vers[k].Split(',');
                        if (xyz.Count() >= 3)
                        {
                            // All three coordinates, including Z, are converted from millimetres
                            // to feet; entries with fewer than three values are skipped.
                            XYZ xyz2 = new XYZ(double.Parse(xyz[0]) / 304.8, double.Parse(xyz[1]) / 304.8, double.Parse(xyz[2]) / 304.8);
                            if (k == 0)
                            {
                                all.Add(xyz2);
                            }
                            else if (k == vers.Count() - 1)
                            {
                                // The last entry is added only if it does not repeat the previous
                                // point. It is then dropped again if it closes the loop onto the
                                // first point, so the outline is never explicitly closed.
                                if (xyz2.DistanceTo(all[all.Count - 1]) > 0.005)
                                {
                                    all.Add(xyz2);
                                }
                                if (all[all.Count - 1].DistanceTo(all[0]) < 0.005)
                                {
                                    all.RemoveAt(all.Count - 1);
                                }
                            }
                            else
                            {
                                if (xyz2.DistanceTo(all[all.Count - 1]) > 0.005)
                                {
                                    all.Add(xyz2);
                                }
                            }
                        }
                    }
                    // A six-vertex outline is renamed L形 when three things hold, each within 0.01:
                    // the first edge is perpendicular to the second, the angle from edge 1 to 3
                    // equals the angle from 3 to 5, and the angle from edge 2 to 4 equals the
                    // angle from 4 to 6.
                    if (all.Count == 6)
                    {
                        XYZ d1 = all[1] - all[0];
                        XYZ d2 = all[2] - all[1];
                        XYZ d3 = all[3] - all[2];
                        XYZ d4 = all[4] - all[3];
                        XYZ d5 = all[5] - all[4];
                        XYZ d6 = all[0] - all[5];
                        double a1 = d1.AngleTo(d3);
                        double a3 = d3.AngleTo(d5);
                        double a2 = d2.AngleTo(d4);
                        double a4 = d4.AngleTo(d6);
                        double d7 = d1.DotProduct(d2);
                        if ((Math.Abs(a1 - a3) < 0.01) && (Math.Abs(a2 - a4) < 0.01) && Math.Abs(d7) < 0.01)
                        {
                            // Only the shape name changes. The extrusion still uses the same
                            // outline, but the family name now carries the L形 prefix.
                            ict.shape = "L形";
                        }
                    }

                    // The family name is prefix_index_name, where the prefix is colName when
                    // present and the shape otherwise. For example, colName KZ1, index 3 and name
                    // A give KZ1_3_A. A family with that exact name already in the project is
                    // reused instead of building a new one.
                    String familyFileName = null;
                    if (ict.colName.Length > 0)
                    {
                        familyFileName = ict.colName + "_" + ict.index.ToString() + "_" + ict.name;
                    }
                    else
                    {
                        familyFileName = ict.shape + "_" + ict.index.ToString() + "_" + ict.name;
                    }
                    // Families are matched by exact name, so importing the same file again reuses
                    // families made on an earlier run.
                    FilteredElementCollector collector3 = new FilteredElementCollector(curDoc);
                    collector3.OfClass(typeof(Family));
                    IEnumerable<Element> col3 = collector3.Cast<Element>().Where(elem1 => elem1.Name == familyFileName);
                    Family exitCol = null;
                    if (col3.Count() > 0)
                    {
                        exitCol = col3.First() as Family;
                    }
                    else
                    {
                        Transaction newTypeTrans1 = null;
                        try
                        {
                            newTypeTrans1 = new Transaction(colFamilyForCreate);
                            // This transaction runs on the family document, not on the project.
                            newTypeTrans1.Start("CreateColumn");
                            if (colExtru != null)
                            {
                                // Removes the extrusion left by the previous pass, so the loaded
                                // family contains only the current outline.
                                colFamilyForCreate.Delete(colExtru.Id);
                            }
                            // Two or fewer vertex entries cannot outline a section. The
                            // transaction is rolled back and this type gets no symbol here.
                            if (vers.Count() <= 2)
                            {
                                if (newTypeTrans1.GetStatus() == TransactionStatus.Started)
                                {
                                    newTypeTrans1.RollBack();
                                }
                                continue;
                            }
                            // One curve loop inside one array, so the section is a single closed
                            // profile with no holes.
                            CurveArrArray curveArrArray = uidoc.Application.Create.NewCurveArrArray();
                            CurveArray curveArray = uidoc.Application.Create.NewCurveArray();

                            Line boundLine = null;
                            // Joins each pair of consecutive kept vertices, then closes the loop
                            // from the last vertex back to the first.
                            for (int m = 0; m < all.Count - 1; m++)
                            {
                                boundLine = VerTools.CreateLineBound(uidoc.Application.Create, all[m], all[m + 1]);
                                curveArray.Append(boundLine);
                            }
                            boundLine = VerTools.CreateLineBound(uidoc.Application.Create, all[all.Count - 1], all[0]);
                            curveArray.Append(boundLine);
                            curveArrArray.Append(curveArray);

                            FilteredElementCollector col = new FilteredElementCollector(colFamilyForCreate);
                            var viewT1 = new ElementClassFilter(typeof(ViewPlan));
                            var viewT2 = new ElementClassFilter(typeof(ViewSection));
                            LogicalOrFilter viewT12 = new LogicalOrFilter(viewT1, viewT2);
                            col.WherePasses(viewT12);
                            Level addLa = null;
                            Level addL1 = null;
                            Autodesk.Revit.DB.View vfront = null;
                            foreach (Element elem1 in col)
                            {
                                Autodesk.Revit.DB.View vLa = elem1 as Autodesk.Revit.DB.View;
                                // The condition reduces to a view named 前; if several match, the
                                // last one found is kept. The top and bottom faces are locked to
                                // the levels in this view.
                                if (!((elem1.Name == "低于参照标高") && (vLa.ViewType == ViewType.FloorPlan)) && elem1.Name == "前")
                                {
                                    vfront = elem1 as Autodesk.Revit.DB.View;
                                }
                            }
                            // The template's lower and upper reference levels are found by name;
                            // together they bound the extrusion.
                            FilteredElementCollector coll1 = new FilteredElementCollector(colFamilyForCreate);
                            coll1.OfClass(typeof(Level));
                            foreach (Element elem1 in coll1)
                            {
                                Level lt1 = elem1 as Level;
                                if (lt1.Name == "低于参照标高")
                                {
                                    addLa = lt1;
                                }
                                else if (lt1.Name == "高于参照标高")
                                {
                                    addL1 = lt1;
                                }
                            }
                            Plane p1 = colFamilyForCreate.Application.Create.NewPlane(new XYZ(0, 0, 1), new XYZ(0, 0, 0));
                            SketchPlane sp1 = SketchPlane.Create(colFamilyForCreate, p1);
                            // A solid extrusion on a horizontal plane through the origin, rising
                            // from 0 to the upper level's elevation.
                            colExtru = colFamilyForCreate.FamilyCreate.NewExtrusion(true, curveArrArray, sp1, addL1.Elevation);

                            // The top and bottom faces are found by their normals, then aligned
                            // and locked to the upper and lower levels. A placed column's height
                            // therefore follows those levels.
                            Face frT = findFace(colExtru, new XYZ(0, 0, 1));
                            Face frB = findFace(colExtru, new XYZ(0, 0, -1));
                            colFamilyForCreate.FamilyCreate.NewAlignment(vfront, addL1.PlaneReference, frT.Reference);     // 创建锁
                            colFamilyForCreate.FamilyCreate.NewAlignment(vfront, addLa.PlaneReference, frB.Reference);

                            FamilyManager manager = colFamilyForCreate.FamilyManager;
                            // The material family parameter is added once per family document,
                            // then linked to each new extrusion's material, so every loaded family
                            // exposes it.
                            if (matParameter == null)
                            {
                                matParameter = manager.AddParameter("材质", BuiltInParameterGroup.PG_MATERIALS, ParameterType.Material, true);
                            }
                            Parameter matEleParam = colExtru.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                            manager.AssociateElementParameterToFamilyParameter(matEleParam, matParameter);

                            if (initType)
                            {
                                manager.NewType("默认类型");
                                initType = false;
                            }

                            Family m_family = colFamilyForCreate.OwnerFamily;
                            // The family's work-plane-based parameter is set to 2 before the
                            // document is loaded.
                            m_family.get_Parameter(BuiltInParameter.FAMILY_WORK_PLANE_BASED).Set(2);

                            // The transaction is committed first, because LoadFamily takes the
                            // family document as it stands. Loading happens while no project
                            // transaction is open, so renaming the loaded family needs its own
                            // short transaction in the project.
                            newTypeTrans1.Commit();
                            exitCol = colFamilyForCreate.LoadFamily(curDoc, new ColumnFamilyLoad());
                            Transaction nameTransaction = new Transaction(curDoc);
                            nameTransaction.Start("ChangeFamilyName");
                            // Renaming gives the family the prefix_index_name built above, which
                            // is the name later runs search for.
                            exitCol.Name = familyFileName;
                            nameTransaction.Commit();
                        }
                        catch (System.Exception e1)
                        {
                            // The help dialog is shown for the first failure only. Later failures
                            // in the same run are rolled back without a dialog, and their types
                            // stay without a symbol.
                            if (!errorShow)
                            {
                                TaskDialogResult r1 = TaskDialog.Show("load column family error", "加载异形柱族发生错误。上下文原因：" + e1.Message + " 异形柱类型名：TypeName = " + ict.name + "\r\n 原因：没有安装Revit补丁或柱子截面边有自相交的问题. 打开网页看解决办法吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                                if (r1 == TaskDialogResult.Yes)
                                {
                                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                                    p.StartInfo.FileName = "http://www.bimhelp.example/index.aspx?q=/content/article/60";
                                    p.Start();
                                }
                                errorShow = true;
                            }
                            // Only a transaction that is still started is rolled back.
                            if (newTypeTrans1 != null && newTypeTrans1.GetStatus() == TransactionStatus.Started)
                            {
                                newTypeTrans1.RollBack();
                            }
                        }
                    }

                    // The type takes the first symbol of the family, whether the family was just
                    // built or already existed.
                    if (exitCol != null)
                    {
                        foreach (FamilySymbol fs1 in VerTools.GetFamilySymbols(exitCol))
                        {
                            ict.symbol = fs1.Id;
                            break;
                        }
                    }
                }
            }

            // Closes the helper family document without saving it; the families made from it
            // already live in the project.
            colFamilyForCreate.Close(false);
        }


        // All project changes from here on share one transaction. If anything inside throws, the
        // catch still commits, so elements made before the failure are kept and the message goes
        // into the report.
        Transaction reTransaction = null;
        try
        {
            // Removing and then re-adding the same handler leaves exactly one subscription,
            // because delegates for the same method on the same object compare equal.
            uidoc.Application.FailuresProcessing -= new EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs>(MyFailuresProcessing);
            uidoc.Application.FailuresProcessing += new EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs>(MyFailuresProcessing);

            reTransaction = new Transaction(curDoc);
            reTransaction.Start("DWG2Revit");

            // Wall types are sized first, because wall creation below looks each type up through
            // its symbol.
            if (dtrDlg.drawWall)
            {
                // With go true, every wall type in the project gets ChangeDataToElement with "0"
                // before sizing, including types that were already there. With go false, only the
                // types used by this import get AddDataToElement after sizing.
                if (go)
                {
                    // 拷贝进来的墙需要清空原来的扩展数据
                    FilteredElementCollector colAction11 = new FilteredElementCollector(curDoc);
                    colAction11.OfClass(typeof(WallType));
                    foreach (Element elem3 in colAction11)
                    {
                        ExtensibleTools.ChangeDataToElement(elem3.Id, curDoc, "0");
                    }
                }

                foreach (ImportWallType ict in iwTypes)
                {
                    // Entries with material 玻璃幕墙, or with a core width below 0.5 mm, keep their
                    // chosen type unchanged.
                    if (ict.material == "玻璃幕墙" || ict.coreWidth < 0.5) continue;
                    // ict.symbol is read straight back as a wall type, so it must hold a wall type
                    // id by this step.
                    Autodesk.Revit.DB.WallType mWlType = VerTools.GetElement(curDoc, ict.symbol) as Autodesk.Revit.DB.WallType;
                    int resClass;
                    double mCoreWidth = WallTools.GetWallCoreWidth(mWlType, out resClass);
                    // Core widths are compared in millimetres: the type's core width in feet times
                    // 304.8 against the DWG value. A type within 1 mm is used as is; otherwise a
                    // sized copy is found or made.
                    if (Math.Abs(mCoreWidth * 304.8 - ict.coreWidth) > 1.0)
                    {
                        // The copy's name is the type name with the width appended and no
                        // separator. For example, type Generic 200 with width 240 gives Generic
                        // 200240.
                        String mTypeName = mWlType.Name + ict.coreWidth.ToString();
                        // GetExistingWallType is asked first, and only a null result leads to
                        // Duplicate, so an earlier run's copy is reused.
                        Autodesk.Revit.DB.WallType checkExistType = GetExistingWallType(mWlType, mTypeName);
                        if (checkExistType == null)
                        {
                            try
                            {
                                // Duplicate throws when the name holds characters Revit rejects.
                                // The retry uses the substitute name from ReplaceProhibit and logs
                                // the original name.
                                checkExistType = mWlType.Duplicate(mTypeName) as Autodesk.Revit.DB.WallType;
                            }
                            catch (System.Exception )
                            {
                                String name111 = ReplaceProhibit(mTypeName);
                                checkExistType = mWlType.Duplicate(name111) as Autodesk.Revit.DB.WallType;
                                resultReport.Add(mTypeName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个。软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                            }
                        }

                        // Widths of 1.99 mm or less leave the copy's core unchanged; larger widths
                        // are converted to feet and applied.
                        if (ict.coreWidth > 1.99)
                        {
                            WallTools.ChangeWallCoreWidth(checkExistType, ict.coreWidth / 304.8);
                        }
                        // From here on, walls with this TypeIndex use the sized copy.
                        ict.symbol = checkExistType.Id;
                    }

                    if ((!go) && ict.symbol != null && ict.symbol != ElementId.InvalidElementId)
                    {
                        ExtensibleTools.AddDataToElement(ict.symbol, curDoc);
                    }
                }
            }

            if (dtrDlg.drawColumn)
            {
                // With go true, every symbol in the architectural and structural column categories
                // is stamped with "0" first.
                if (go)
                {
                    FilteredElementCollector colAction11 = new FilteredElementCollector(curDoc);
                    colAction11.OfClass(typeof(FamilySymbol));
                    ElementCategoryFilter archColumnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
                    ElementCategoryFilter strColumnFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);
                    colAction11.WherePasses(new LogicalOrFilter(archColumnFilter, strColumnFilter));
                    foreach (Element elem3 in colAction11)
                    {
                        ExtensibleTools.ChangeDataToElement(elem3.Id, curDoc, "0");
                    }
                }
                // The flags and family fields cache, for this run, which round and rectangular
                // families (architectural or structural) are already resolved. The project search
                // and file load therefore happen at most once for each of the four kinds.
                bool alreadyCreateRecCol = false;
                Family recCol = null;
                bool alreadyCreateCirCol = false;
                Family cirCol = null;
                bool alreadyCreateRecJCol = false;
                Family recJCol = null;
                bool alreadyCreateCirJCol = false;
                Family cirJCol = null;
                foreach (ColumnType ict in icTypes)
                {
                    // Only entries still without a symbol need a family type. Symbols chosen in
                    // the dialog and the irregular families built earlier stay as they are.
                    if (ict.symbol == null)
                    {
                        String familyFileName = null;
                        Family exitCol = null;
                        // The three shape names 圆形, 正五边形 and 正六边形 all use the round column family,
                        // sized by its 直径 parameter.
                        if (ict.shape == "圆形" || ict.shape == "正五边形" || ict.shape == "正六边形")
                        {
                            FilteredElementCollector collector3 = new FilteredElementCollector(curDoc);
                            collector3.OfClass(typeof(Family));
                            // Structural families are used for structural files, and also for
                            // architectural files when the dialog asks for structural columns.
                            if (mArchStr == false || ((mArchStr == true) && (dtrDlg.createJiegouColumn == true)))
                            {
                                familyFileName = "结构圆柱";
                            }
                            else
                            {
                                familyFileName = "圆柱";
                            }
                            if ((familyFileName == "结构圆柱" && alreadyCreateCirJCol == false) || (familyFileName == "圆柱" && alreadyCreateCirCol == false))
                            {
                                IEnumerable<Element> col3 = collector3.Cast<Element>().Where(elem => elem.Name == familyFileName);
                                String cirColPath = brirodorPath + "\\Family" + "\\" + familyFileName + ".rfa";
                                if (col3.Count() > 0)
                                {
                                    exitCol = col3.First() as Family;
                                    List<String> checkParameters = new List<String>();
                                    checkParameters.Add("直径");
                                    Family cfm = null;
                                    // A same-named family in the project is used only if
                                    // CheckDuplicateFamilyValid accepts it for the listed
                                    // parameters; the family to use comes back through cfm.
                                    if (!CheckDuplicateFamilyValid(exitCol, familyFileName, checkParameters, out cfm))
                                    {
                                        // Otherwise the existing family is renamed for a moment,
                                        // so the bundled file loads as a separate family instead
                                        // of meeting it by name. The loaded family gets brirodor
                                        // appended, the original gets its name back, and the
                                        // rename is reported.
                                        Family tmpF1 = exitCol;
                                        String tmpName1 = exitCol.Name;
                                        tmpF1.Name = exitCol.Name + "brirodorTemp";
                                        curDoc.LoadFamily(cirColPath, new ColumnFamilyLoad(), out exitCol);
                                        exitCol.Name = exitCol.Name + "brirodor";
                                        tmpF1.Name = tmpName1;
                                        resultReport.Add("族:" + familyFileName + "  已经存在,该族和橄榄山快模默认的族重名但参数名称不满足要求。橄榄山把默认的族改名为:" + exitCol.Name + "  若要避免这个问题，请修改您模型中这个族的名字\r\n");
                                    }
                                    else
                                    {
                                        exitCol = cfm;
                                    }
                                }
                                else
                                {
                                    // No family of that name exists in the project, so the bundled
                                    // file is loaded from the Family folder.
                                    curDoc.LoadFamily(cirColPath, new ColumnFamilyLoad(), out exitCol);
                                }

                                // Stores the resolved family so that later columns of the same
                                // kind skip both the search and the load.
                                if (familyFileName == "结构圆柱")
                                {
                                    alreadyCreateCirJCol = true;
                                    cirJCol = exitCol;
                                }
                                else if (familyFileName == "圆柱")
                                {
                                    alreadyCreateCirCol = true;
                                    cirCol = exitCol;
                                }
                            }
                            else
                            {
                                if (familyFileName == "结构圆柱")
                                {
                                    exitCol = cirJCol;
                                }
                                else if (familyFileName == "圆柱")
                                {
                                    exitCol = cirCol;
                                }
                            }
                            bool existSymbol1 = false;
                            FamilySymbol afs1 = null;
                            // Looks for a type named after the depth in whole millimetres, with
                            // colName in front when present. Depth 600.4 with colName KZ1 gives
                            // KZ1_600; without colName it gives just 600. afs1 ends as the last
                            // type seen and is the one copied when no name matches.
                            foreach (FamilySymbol fs1 in VerTools.GetFamilySymbols(exitCol))
                            {
                                afs1 = fs1;
                                int d1 = (int)(ict.depth);
                                String newSymbolName = null;
                                if (ict.colName.Length > 0)
                                {
                                    newSymbolName = ict.colName + "_" + d1.ToString();
                                }
                                else
                                {
                                    newSymbolName = d1.ToString();
                                }
                                if (fs1.Name == newSymbolName)
                                {
                                    ict.symbol = fs1.Id;
                                    existSymbol1 = true;
                                    break;
                                }
                            }
                            if (!existSymbol1)
                            {
                                int d1 = (int)(ict.depth);
                                String newSymbolName = null;
                                if (ict.colName.Length > 0)
                                {
                                    newSymbolName = ict.colName + "_" + d1.ToString();
                                }
                                else
                                {
                                    newSymbolName = d1.ToString();
                                }
                                // GetExistingType is asked first, and only a null result leads to
                                // Duplicate.
                                FamilySymbol newType = GetExistingType(afs1, newSymbolName);
                                if (newType == null)
                                {
                                    try
                                    {
                                        newType = afs1.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        newType = afs1.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个。软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }
                                // For round columns the depth is used as the diameter, converted
                                // from millimetres to feet.
                                Parameter checkParam = VerTools.GetParameterByName(newType, "直径");
                                checkParam.Set(ict.depth / 304.8);
                                ict.symbol = newType.Id;
                            }
                        }
                        else if (ict.shape != "异形")
                        {
                            // Every remaining shape without a symbol, other than 异形, uses the
                            // rectangular family, sized by 宽度 and 深度.
                            FilteredElementCollector collector3 = new FilteredElementCollector(curDoc);
                            collector3.OfClass(typeof(Family));
                            if (mArchStr == false || ((mArchStr == true) && (dtrDlg.createJiegouColumn == true)))
                            {
                                familyFileName = "结构矩形柱";
                            }
                            else
                            {
                                familyFileName = "矩形柱";
                            }
                            if ((familyFileName == "结构矩形柱" && alreadyCreateRecJCol == false) || (familyFileName == "矩形柱" && alreadyCreateRecCol == false))
                            {
                                IEnumerable<Element> col3 = collector3.Cast<Element>().Where(elem => elem.Name == familyFileName);
                                string recColPath = brirodorPath + "\\Family" + "\\" + familyFileName + ".rfa";

                                if (col3.Count() > 0)
                                {
                                    exitCol = col3.First() as Family;
                                    List<String> checkParameters = new List<String>();
                                    checkParameters.Add("宽度");
                                    checkParameters.Add("深度");
                                    Family cfm = null;
                                    if (!CheckDuplicateFamilyValid(exitCol, familyFileName, checkParameters, out cfm))
                                    {
                                        Family tmpF1 = exitCol;
                                        String tmpName1 = exitCol.Name;
                                        tmpF1.Name = exitCol.Name + "brirodorTemp";
                                        curDoc.LoadFamily(recColPath, new ColumnFamilyLoad(), out exitCol);
                                        exitCol.Name = exitCol.Name + "brirodor";
                                        tmpF1.Name = tmpName1;
                                        resultReport.Add("族:" + familyFileName + "  已经存在,该族和橄榄山快模默认的族重名但参数名称不满足要求。橄榄山把默认的族改名为:" + exitCol.Name + "  若要避免这个问题，请修改您模型中这个族的名字\r\n");
                                    }
                                    else
                                    {
                                        exitCol = cfm;
                                    }
                                }
                                else
                                {
                                    curDoc.LoadFamily(recColPath, new ColumnFamilyLoad(), out exitCol);
                                }

                                if (familyFileName == "结构矩形柱")
                                {
                                    recJCol = exitCol;
                                    alreadyCreateRecJCol = true;
                                }
                                else if (familyFileName == "矩形柱")
                                {
                                    recCol = exitCol;
                                    alreadyCreateRecCol = true;
                                }
                            }
                            else
                            {
                                if (familyFileName == "结构矩形柱")
                                {
                                    exitCol = recJCol;
                                }
                                else if (familyFileName == "矩形柱")
                                {
                                    exitCol = recCol;
                                }
                            }
                            bool existSymbol1 = false;

                            FamilySymbol afs1 = null;
                            // Rectangular types are matched by name alone, and afs1 again ends as
                            // the last type seen.
                            foreach (FamilySymbol fs1 in VerTools.GetFamilySymbols(exitCol))
                            {
                                afs1 = fs1;
                                Double p1 = VerTools.GetParameterByName(fs1, "宽度").AsDouble();
                                Double p2 = VerTools.GetParameterByName(fs1, "深度").AsDouble();
                                String newSymbolName = null;
                                if (ict.colName.Length > 0)
                                {
                                    // Type names give depth then width, each with at most one
                                    // decimal. Depth 600 and width 500 give 600 x 500, or KZ1_600
                                    // x 500 with a colName.
                                    newSymbolName = ict.colName + "_" + String.Format("{0:0.#} x {1:0.#}", ict.depth, ict.width);
                                }
                                else
                                {
                                    newSymbolName = String.Format("{0:0.#} x {1:0.#}", ict.depth, ict.width);
                                }
                                if (newSymbolName == fs1.Name)
                                {
                                    ict.symbol = fs1.Id;
                                    existSymbol1 = true;
                                    break;
                                }
                            }
                            if (!existSymbol1)
                            {
                                String newSymbolName = null;
                                if (ict.colName.Length > 0)
                                {
                                    newSymbolName = ict.colName + "_" + String.Format("{0:0.#} x {1:0.#}", ict.depth, ict.width);
                                }
                                else
                                {
                                    // A newly made type without colName gets a trailing mm, for
                                    // example 600 x 500 mm.
                                    newSymbolName = String.Format("{0:0.#} x {1:0.#} mm", ict.depth, ict.width);
                                }
                                FamilySymbol newType = GetExistingType(afs1, newSymbolName);
                                if (newType == null)
                                {
                                    try
                                    {
                                        newType = afs1.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        newType = afs1.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个。软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }

                                // If either dimension is under 5 mm, both are set to
                                // 0.16404199475065617 feet, which is 50 mm because 50 / 304.8
                                // gives that value. Otherwise the DWG width and depth are
                                // converted from millimetres.
                                if (ict.width < 5 || ict.depth < 5)
                                {
                                    VerTools.GetParameterByName(newType, "宽度").Set(0.16404199475065617);
                                    VerTools.GetParameterByName(newType, "深度").Set(0.16404199475065617);
                                }
                                else
                                {
                                    VerTools.GetParameterByName(newType, "宽度").Set(ict.width / 304.8);
                                    VerTools.GetParameterByName(newType, "深度").Set(ict.depth / 304.8);
                                }
                                ict.symbol = newType.Id;
                            }
                        }
                    }
                    // On the go-false path every resolved column symbol gets ExtensibleTools data,
                    // whether it was preset, reused or newly made.
                    if ((!go) && ict.symbol != null && ict.symbol != ElementId.InvalidElementId)
                    {
                        ExtensibleTools.AddDataToElement(ict.symbol, curDoc);
                    }
                }
            }

            if (dtrDlg.drawBeam)
            {
                // With go true, every structural framing symbol is stamped with "0" first.
                if (go)
                {
                    FilteredElementCollector colAction11 = new FilteredElementCollector(curDoc);
                    colAction11.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_StructuralFraming);
                    foreach (Element elem3 in colAction11)
                    {
                        ExtensibleTools.ChangeDataToElement(elem3.Id, curDoc, "0");
                    }
                }
                bool alreadyCreateRecBeam = false;
                Family exitBeam = null;
                foreach (BeamType bt in ibTypes)
                {
                    String typeName1 = bt.label;
                    if (bt.symbol == null)
                    {
                        String familyFileName = null;
                        Family exitCol = null;
                        FilteredElementCollector collector3 = new FilteredElementCollector(curDoc);
                        collector3.OfClass(typeof(Family));
                        // Both branches pick the same rectangular beam family, whatever height2
                        // holds.
                        if (bt.height2 < 1)
                        {
                            familyFileName = "矩形梁";
                        }
                        else
                        {
                            familyFileName = "矩形梁";
                        }

                        // The family is cached only when a same-named family was already in the
                        // project. After a fresh load, the next beam finds the family by name in
                        // the project instead.
                        if (!alreadyCreateRecBeam)
                        {
                            IEnumerable<Element> col3 = collector3.Cast<Element>().Where(elem => elem.Name == familyFileName);
                            String fileDir2 = brirodorPath + "\\Family" + "\\" + familyFileName + ".rfa";
                            if (col3.Count() > 0)
                            {
                                exitCol = col3.First() as Family;
                                List<String> checkParameters = new List<String>();
                                checkParameters.Add("b");
                                checkParameters.Add("h");
                                Family cfm = null;
                                if (!CheckDuplicateFamilyValid(exitCol, familyFileName, checkParameters, out cfm))
                                {
                                    Family tmpF1 = exitCol;
                                    String tmpName1 = exitCol.Name;
                                    tmpF1.Name = exitCol.Name + "brirodorTemp";
                                    curDoc.LoadFamily(fileDir2, new ColumnFamilyLoad(), out exitCol);
                                    exitCol.Name = exitCol.Name + "brirodor";
                                    tmpF1.Name = tmpName1;
                                    alreadyCreateRecBeam = true;
                                    exitBeam = exitCol;
                                    resultReport.Add("族:" + familyFileName + "  已经存在,该族和橄榄山快模默认的族重名但参数名称不满足要求。橄榄山把默认的族改名为:" + exitCol.Name + "  若要避免这个问题，请修改您模型中这个族的名字\r\n");
                                }
                                else
                                {
                                    exitCol = cfm;
                                    alreadyCreateRecBeam = true;
                                    exitBeam = exitCol;
                                }
                            }
                            else
                            {
                                curDoc.LoadFamily(fileDir2, new ColumnFamilyLoad(), out exitCol);
                            }
                        }
                        else
                        {
                            exitCol = exitBeam;
                        }
                        bool existSymbol1 = false;
                        FamilySymbol afs1 = null;
                        // An existing type matches when its b and h are each within 1 mm of width
                        // and height1 and its type mark equals the beam label exactly.
                        foreach (FamilySymbol fs1 in VerTools.GetFamilySymbols(exitCol))
                        {
                            afs1 = fs1;
                            double p1 = VerTools.GetParameterByName(fs1, "b").AsDouble() * 304.8;
                            double p2 = VerTools.GetParameterByName(fs1, "h").AsDouble() * 304.8;
                            String p3 = fs1.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).AsString();
                            if (Math.Abs(p1 - bt.width) < 1.0 && Math.Abs(p2 - bt.height1) < 1.0
                                && p3 == bt.label)
                            {
                                bt.symbol = fs1.Id;
                                existSymbol1 = true;
                                break;
                            }
                        }
                        if (!existSymbol1)
                        {
                            String newSymbolName = null;
                            // Unlabelled beams are named width x height, for example 300 x 600.
                            // Labelled ones get the label, an underscore and a space, for example
                            // KL1_ 300 x 600.
                            if (bt.label.Length < 1)
                            {
                                newSymbolName = String.Format("{0:0.#} x {1:0.#}", bt.width, bt.height1);
                            }
                            else
                            {
                                newSymbolName = typeName1 + "_" + String.Format(" {0:0.#} x {1:0.#}", bt.width, bt.height1);
                            }
                            bool newT;
                            // This overload also reports newT. A type returned with newT false
                            // only gets its type mark set; otherwise the type is sized, and afs1
                            // is duplicated first when newT is false.
                            FamilySymbol newType = GetExistingType(afs1, newSymbolName, typeName1, out newT) as FamilySymbol;
                            if ((newType == null) || ((newType != null) && (newT != false)))
                            {
                                if (!newT)
                                {
                                    try
                                    {
                                        newType = afs1.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        newType = afs1.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }
                                // b and h come from width and height1 in millimetres; height2
                                // plays no part in sizing.
                                VerTools.GetParameterByName(newType, "b").Set(bt.width / 304.8);
                                VerTools.GetParameterByName(newType, "h").Set(bt.height1 / 304.8);
                                if (bt.label.Length >= 1)
                                {
                                    newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(typeName1);
                                }
                            }
                            else
                            {
                                newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(typeName1);
                            }
                            bt.symbol = newType.Id;
                        }

                    }
                    else
                    {
                        // A beam type that already had a symbol keeps its size and only receives
                        // the label as its type mark.
                        FamilySymbol newType = VerTools.GetElement(curDoc, bt.symbol) as FamilySymbol;
                        newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(typeName1);
                    }
                    if ((!go) && bt.symbol != null && bt.symbol != ElementId.InvalidElementId)
                    {
                        ExtensibleTools.AddDataToElement(bt.symbol, curDoc);
                    }
                }
            }

            //添加所有窗户样式
            if (dtrDlg.drawWindowDoor == true)
            {
                // With go true, every door symbol is stamped with "0" first; windows are stamped
                // later, just before their own loop.
                if (go)
                {
                    FilteredElementCollector colAction11 = new FilteredElementCollector(curDoc);
                    colAction11.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_Doors);
                    foreach (Element elem3 in colAction11)
                    {
                        ExtensibleTools.ChangeDataToElement(elem3.Id, curDoc, "0");
                    }
                }
                foreach (DoorType wt in iHDTypes)
                {
                    if (wt.symbol == null)
                    {
                        String familyFileName = null;
                        Family exitCol = null;
                        FilteredElementCollector collector3 = new FilteredElementCollector(curDoc);
                        collector3.OfClass(typeof(Family));
                        // D and D2 each map to their own bundled family. An existing family with
                        // that name is used without any parameter check.
                        if (wt.type == "D")
                        {
                            familyFileName = "单扇平开木门";
                        }
                        else if (wt.type == "D2")
                        {
                            familyFileName = "双扇平开木门";
                        }
                        // The lookup is by exact name, and the bundled file is loaded only when
                        // the project lacks the family.
                        IEnumerable<Element> col3 = collector3.Cast<Element>().Where(elem => elem.Name == familyFileName);
                        if (col3.Count() > 0)
                        {
                            exitCol = col3.First() as Family;
                        }
                        else
                        {
                            String groupPath = brirodorPath + "\\Family" + "\\" + familyFileName + ".rfa";
                            curDoc.LoadFamily(groupPath, new ColumnFamilyLoad(), out exitCol);
                        }

                        bool existSymbol1 = false;
                        FamilySymbol afs1 = null;
                        // A type matches on generic width and height, each within 1 mm, and on a
                        // type mark exactly equal to the label.
                        foreach (FamilySymbol fs1 in VerTools.GetFamilySymbols(exitCol))
                        {
                            afs1 = fs1;
                            double p1 = fs1.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble() * 304.8;
                            double p2 = fs1.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble() * 304.8;
                            String p3 = fs1.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).AsString();
                            if (Math.Abs(p1 - wt.width) < 1.0 && Math.Abs(p2 - wt.height) < 1.0
                                && p3 == wt.label)
                            {
                                wt.symbol = fs1.Id;
                                existSymbol1 = true;
                                break;
                            }
                        }
                        if (!existSymbol1)
                        {
                            String newSymbolName = null;
                            // New names are width x height plus mm, for example 900 x 2100mm, or
                            // with the label in front, for example M1_900 x 2100mm.
                            if (wt.label.Length < 1)
                            {
                                newSymbolName = String.Format("{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            else
                            {
                                newSymbolName = wt.label + String.Format("_{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            bool newT;
                            FamilySymbol newType = GetExistingType(afs1, newSymbolName, wt.label, out newT) as FamilySymbol;
                            if ((newType == null) || ((newType != null) && (newT != false)))
                            {
                                if (!newT)
                                {
                                    try
                                    {
                                        newType = afs1.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        newType = afs1.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个。软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }
                                newType.get_Parameter(BuiltInParameter.GENERIC_WIDTH).Set(wt.width / 304.8);
                                newType.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).Set(wt.height / 304.8);
                                if (wt.label.Length >= 1)
                                {
                                    newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(wt.label);
                                }
                            }
                            else
                            {
                                newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(wt.label);
                            }
                            wt.symbol = newType.Id;
                        }
                    }
                    else
                    {
                        // A preset door type is kept when its size matches within 1 mm and only
                        // receives the label as its type mark. Otherwise a sized type is derived
                        // from it, so the chosen family stays while the dimensions follow the DWG.
                        FamilySymbol newType = VerTools.GetElement(curDoc, wt.symbol) as FamilySymbol;
                        Parameter widthParam = newType.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                        double p1 = 0;
                        // When the type has no generic width, the width counts as 0. The size test
                        // then fails for any DWG width of 1 mm or more.
                        if (widthParam != null)
                        {
                            p1 = widthParam.AsDouble() * 304.8;
                        }
                        double p2 = newType.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble() * 304.8;
                        if (Math.Abs(wt.width - p1) < 1.0 && Math.Abs(wt.height - p2) < 1.0)
                        {
                            newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(wt.label);
                        }
                        else
                        {
                            String newSymbolName = null;
                            if (wt.label.Length < 1)
                            {
                                newSymbolName = String.Format("{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            else
                            {
                                newSymbolName = wt.label + String.Format("_{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            bool newT;
                            // The sized type is looked up or copied from the preset type, not from
                            // the bundled family, so it stays in the preset type's family.
                            FamilySymbol sizedType = GetExistingType(newType, newSymbolName, wt.label, out newT) as FamilySymbol;
                            if ((sizedType == null) || ((sizedType != null) && (newT != false)))
                            {
                                if (!newT)
                                {
                                    try
                                    {
                                        sizedType = newType.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        sizedType = newType.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }
                            }
                            sizedType.get_Parameter(BuiltInParameter.GENERIC_WIDTH).Set(wt.width / 304.8);
                            sizedType.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).Set(wt.height / 304.8);
                            // The sized type gets both the generic and the family width and height
                            // parameters.
                            sizedType.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).Set(wt.width / 304.8);
                            sizedType.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).Set(wt.height / 304.8);
                            if (wt.label.Length >= 1)
                            {
                                sizedType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(wt.label);
                            }
                            wt.symbol = sizedType.Id;
                        }
                    }
                    if ((!go) && wt.symbol != null && wt.symbol != ElementId.InvalidElementId)
                    {
                        ExtensibleTools.AddDataToElement(wt.symbol, curDoc);
                    }
                }
                // Window symbols are stamped only now, after the door loop, under the same go
                // rule.
                if (go)
                {
                    FilteredElementCollector colAction11 = new FilteredElementCollector(curDoc);
                    colAction11.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_Windows);
                    foreach (Element elem3 in colAction11)
                    {
                        ExtensibleTools.ChangeDataToElement(elem3.Id, curDoc, "0");
                    }
                }
                foreach (WindowType wt in iHWTypes)
                {
                    if (wt.symbol == null)
                    {
                        String familyFileName = null;
                        Family exitCol = null;
                        FilteredElementCollector collector3 = new FilteredElementCollector(curDoc);
                        collector3.OfClass(typeof(Family));
                        // All windows use the single bundled family 推拉窗, which is loaded only when
                        // the project lacks it.
                        familyFileName = "推拉窗";
                        IEnumerable<Element> col3 = collector3.Cast<Element>().Where(elem => elem.Name == familyFileName);
                        if (col3.Count() > 0)
                        {
                            exitCol = col3.First() as Family;
                        }
                        else
                        {
                            string brirodorPath1 = brirodorPath + "\\Family" + "\\" + familyFileName + ".rfa";
                            curDoc.LoadFamily(brirodorPath1, new ColumnFamilyLoad(), out exitCol);
                        }

                        bool existSymbol1 = false;
                        FamilySymbol afs1 = null;
                        // The match rule is the same as for doors: generic width and height within
                        // 1 mm, plus an equal type mark.
                        foreach (FamilySymbol fs1 in VerTools.GetFamilySymbols(exitCol))
                        {
                            afs1 = fs1;
                            double p1 = fs1.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble() * 304.8;
                            double p2 = fs1.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble() * 304.8;
                            String p3 = fs1.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).AsString();
                            if (Math.Abs(p1 - wt.width) < 1.0 && Math.Abs(p2 - wt.height) < 1.0
                                && p3 == wt.label)
                            {
                                wt.symbol = fs1.Id;
                                existSymbol1 = true;
                                break;
                            }
                        }
                        if (!existSymbol1)
                        {
                            String newSymbolName = null;
                            if (wt.label.Length < 1)
                            {
                                newSymbolName = String.Format("{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            else
                            {
                                newSymbolName = wt.label + String.Format("_{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            bool newT;
                            FamilySymbol newType = GetExistingType(afs1, newSymbolName, wt.label, out newT) as FamilySymbol;
                            if ((newType == null) || ((newType != null) && (newT != false)))
                            {
                                if (!newT)
                                {
                                    try
                                    {
                                        newType = afs1.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        newType = afs1.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }
                            }
                            newType.get_Parameter(BuiltInParameter.GENERIC_WIDTH).Set(wt.width / 304.8);
                            newType.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).Set(wt.height / 304.8);
                            if (wt.label.Length >= 1)
                            {
                                newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(wt.label);
                            }
                            wt.symbol = newType.Id;
                        }
                    }
                    else
                    {
                        // Preset windows follow the door rule: a matching size only takes the
                        // mark, otherwise a sized copy of the preset type is found or made.
                        FamilySymbol newType = VerTools.GetElement(curDoc, wt.symbol) as FamilySymbol;
                        double p1 = newType.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble() * 304.8;
                        double p2 = newType.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble() * 304.8;
                        if (Math.Abs(wt.width - p1) < 1.0 && Math.Abs(wt.height - p2) < 1.0)
                        {
                            newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(wt.label);
                        }
                        else
                        {
                            String newSymbolName = null;
                            if (wt.label.Length < 1)
                            {
                                newSymbolName = String.Format("{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            else
                            {
                                newSymbolName = wt.label + String.Format("_{0:0.#} x {1:0.#}mm", wt.width, wt.height);
                            }
                            bool newT;
                            FamilySymbol sizedType = GetExistingType(newType, newSymbolName, wt.label, out newT) as FamilySymbol;
                            if ((sizedType == null) || ((sizedType != null) && (newT != false)))
                            {
                                if (!newT)
                                {
                                    try
                                    {
                                        sizedType = newType.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        sizedType = newType.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }
                            }
                            sizedType.get_Parameter(BuiltInParameter.GENERIC_WIDTH).Set(wt.width / 304.8);
                            sizedType.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).Set(wt.height / 304.8);
                            sizedType.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).Set(wt.width / 304.8);
                            sizedType.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).Set(wt.height / 304.8);
                            if (wt.label.Length >= 1)
                            {
                                sizedType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(wt.label);
                            }
                            wt.symbol = sizedType.Id;
                        }
                    }
                    if ((!go) && wt.symbol != null && wt.symbol != ElementId.InvalidElementId)
                    {
                        ExtensibleTools.AddDataToElement(wt.symbol, curDoc);
                    }
                }

                // Door-window types use the 门联窗 family, which is validated for its four size
                // parameters in the same way as the column and beam families.
                foreach (DoorWindowType dwt in iHDWTypes)
                {
                    if (dwt.symbol == null)
                    {
                        String familyFileName = null;
                        Family exitCol = null;
                        FilteredElementCollector collector3 = new FilteredElementCollector(curDoc);
                        collector3.OfClass(typeof(Family));
                        familyFileName = "门联窗";
                        IEnumerable<Element> col3 = collector3.Cast<Element>().Where(elem => elem.Name == familyFileName);
                        String path1 = brirodorPath + "\\Family" + "\\" + familyFileName + ".rfa";

                        if (col3.Count() > 0)
                        {
                            exitCol = col3.First() as Family;
                            List<String> checkParameters = new List<String>();
                            checkParameters.Add("L_门宽");
                            checkParameters.Add("L_门高");
                            checkParameters.Add("L_门边窗宽度");
                            checkParameters.Add("L_门边窗高度");
                            Family cfm = null;
                            if (!CheckDuplicateFamilyValid(exitCol, familyFileName, checkParameters, out cfm))
                            {
                                Family tmpF1 = exitCol;
                                String tmpName1 = exitCol.Name;
                                tmpF1.Name = exitCol.Name + "brirodorTemp";
                                curDoc.LoadFamily(path1, new ColumnFamilyLoad(), out exitCol);
                                exitCol.Name = exitCol.Name + "brirodor";
                                tmpF1.Name = tmpName1;
                                resultReport.Add("族:" + familyFileName + "  已经存在,该族和橄榄山快模默认的族重名但参数名称不满足要求。橄榄山把默认的族改名为:" + exitCol.Name + "  若要避免这个问题，请修改您模型中这个族的名字\r\n");
                            }
                            else
                            {
                                exitCol = cfm;
                            }
                        }
                        else
                        {
                            curDoc.LoadFamily(path1, new ColumnFamilyLoad(), out exitCol);
                        }
                        bool existSymbol1 = false;
                        FamilySymbol afs1 = null;
                        foreach (FamilySymbol fs1 in VerTools.GetFamilySymbols(exitCol))
                        {
                            afs1 = fs1;
                            double p1 = VerTools.GetParameterByName(fs1, "L_门宽").AsDouble() * 304.8;
                            double p2 = VerTools.GetParameterByName(fs1, "L_门高").AsDouble() * 304.8;
                            double p3 = VerTools.GetParameterByName(fs1, "L_门边窗宽度").AsDouble() * 304.8;
                            double p4 = VerTools.GetParameterByName(fs1, "L_门边窗高度").AsDouble() * 304.8;
                            String p5 = fs1.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).AsString();
                            // A type matches when all four sizes are within 1 mm and the type mark
                            // equals the label.
                            if (Math.Abs(p1 - dwt.dwidth) < 1.0 && Math.Abs(p2 - dwt.dheight) < 1.0
                                && Math.Abs(p3 - dwt.WindowWidth) < 1.0 && Math.Abs(p4 - dwt.wheight) < 1.0 && p5 == dwt.label)
                            {
                                dwt.symbol = fs1.Id;
                                existSymbol1 = true;
                                break;
                            }
                        }
                        if (!existSymbol1)
                        {
                            String newSymbolName = null;
                            if (dwt.label.Length < 1)
                            {
                                // Each size is divided by 100 and printed with at most one
                                // decimal, in the order door width, door height, window width,
                                // window height. For example, 1000, 2100, 600 and 1500 give 1021 _
                                // 615, or MLC1_1021 _ 615 with label MLC1.
                                newSymbolName = String.Format("{0:0.#}{1:0.#} _ {2:0.#}{3:0.#}", dwt.dwidth / 100, dwt.dheight / 100
                                    , dwt.WindowWidth / 100, dwt.wheight / 100);
                            }
                            else
                            {
                                newSymbolName = dwt.label + String.Format("_{0:0.#}{1:0.#} _ {2:0.#}{3:0.#}", dwt.dwidth / 100, dwt.dheight / 100
                                    , dwt.WindowWidth / 100, dwt.wheight / 100);
                            }
                            bool newT;
                            FamilySymbol newType = GetExistingType(afs1, newSymbolName, dwt.label, out newT) as FamilySymbol;
                            if ((newType == null) || ((newType != null) && (newT != false)))
                            {
                                if (!newT)
                                {
                                    try
                                    {
                                        newType = afs1.Duplicate(newSymbolName) as FamilySymbol;
                                    }
                                    catch (System.Exception)
                                    {
                                        String name111 = ReplaceProhibit(newSymbolName);
                                        newType = afs1.Duplicate(name111) as FamilySymbol;
                                        resultReport.Add(newSymbolName + "  这个字符串包含Revit禁用字符串 \\ : { } [ ] | ; < > ? ` ~中的一个或多个软件自动找到其它近似字符替换之。用户也可以在橄榄山翻模界面上修改这些禁用字符\r\n");
                                    }
                                }
                            }
                            // Unlike the beam step, the four sizes are set on newType whichever
                            // branch produced it.
                            VerTools.GetParameterByName(newType, "L_门宽").Set(dwt.dwidth / 304.8);
                            VerTools.GetParameterByName(newType, "L_门高").Set(dwt.dheight / 304.8);
                            VerTools.GetParameterByName(newType, "L_门边窗宽度").Set(dwt.WindowWidth / 304.8);
                            VerTools.GetParameterByName(newType, "L_门边窗高度").Set(dwt.wheight / 304.8);
                            if (dwt.label.Length >= 1)
                            {
                                newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(dwt.label);
                            }
                            dwt.symbol = newType.Id;
                        }
                    }
                    else
                    {
                        // A preset door-window type only receives the label as its type mark; its
                        // sizes are left alone.
                        FamilySymbol newType = VerTools.GetElement(curDoc, dwt.symbol) as FamilySymbol;
                        newType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK).Set(dwt.label);
                    }
                    if ((!go) && dwt.symbol != null && dwt.symbol != ElementId.InvalidElementId)
                    {
                        ExtensibleTools.AddDataToElement(dwt.symbol, curDoc);
                    }
                }
            }
            String newKey = null;

            // Runs after all type work and before any instance is created.
            SharedParameterTool.SaveSharedParameterValue(curDoc);

            // cometries is reused in turn as the child list of each section below.
            List<XmlNode> cometries = null;
            //开始画轴网
            if (dtrDlg.drawGrid)
            {
                // Grids are optional; a file without a Grids section skips this step.
                XmlNode gridPart = mXDoc.SelectSingleNode("Model/Grids");
                // The bubble-less grid type is found or made for the first unnamed grid, then
                // reused for the rest.
                GridType fakilNoNameBothSide = null;
                if (gridPart != null)
                {
                    cometries = gridPart.ChildNodes.Cast<XmlNode>().ToList();

                    foreach (XmlNode item in cometries)
                    {
                        mXItem = (XmlElement)item;
                        String typeAttribute = mXItem.GetAttribute("Shape");
                        String gridName = mXItem.GetAttribute("Name");
                        int nameOffSet = -1;
                        // Pos is read only for versions A4.0 and S4.0. Older files pass -1 to
                        // SetNamePosition.
                        if (version == "A4.0" || version == "S4.0")
                        {
                            nameOffSet = int.Parse(mXItem.GetAttribute("Pos"));
                        }
                        Grid grid = null;
                        XYZ spoint = null;
                        XYZ epoint = null;
                        XYZ mCircCurPt = null;
                        if (typeAttribute == "L")
                        {
                            // Line grids read SPt and EPt. Every point goes through
                            // ConvertStringToPoint with the shared shift and insert point.
                            newKey = mXItem.GetAttribute("SPt");
                            spoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            newKey = mXItem.GetAttribute("EPt");
                            epoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            // fixed the case of too short line creation error.
                            if (spoint.DistanceTo(epoint) < 0.0001)
                            {
                                continue;
                            }
                            // Grid lines are flattened to Z = 0, whatever Z the converted points
                            // carry.
                            Line line = VerTools.CreateLineBound(uidoc.Application.Create, new XYZ(spoint.X, spoint.Y, 0), new XYZ(epoint.X, epoint.Y, 0));
                            grid = curDoc.Create.NewGrid(line);
                            this.SetNamePosition(grid, nameOffSet);
                        }
                        else if (typeAttribute == "A")
                        {
                            newKey = mXItem.GetAttribute("Center");
                            XYZ cPoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            mCircCurPt = new XYZ(cPoint.X, cPoint.Y, 0);

                            // Radius is given in millimetres and the angles in radians.
                            double radius = double.Parse(mXItem.GetAttribute("Radius")) / 304.8;

                            newKey = mXItem.GetAttribute("SAngle");
                            double sAngle = double.Parse(newKey);

                            newKey = mXItem.GetAttribute("EAngle");
                            double eAngle = double.Parse(newKey);

                            Plane mCircPlane = uidoc.Application.Create.NewPlane(new XYZ(0, 0, 1), mCircCurPt);
                            // When the start angle exceeds the end angle, one full turn is
                            // subtracted from the start so the arc runs forward across zero. For
                            // example, start 5.5 and end 0.5 become about -0.783 and 0.5, a span
                            // of about 1.28 radians.
                            if (sAngle > eAngle)
                            {
                                sAngle -= 2.0 * Math.PI;
                            }
                            Arc arc1 = VerTools.CreateArc(uidoc.Application.Create, mCircPlane, radius, sAngle, eAngle);
                            grid = curDoc.Create.NewGrid(arc1);
                            this.SetNamePosition(grid, nameOffSet);
                        }
                        else if (typeAttribute == "C")
                        {
                            newKey = mXItem.GetAttribute("Center");
                            XYZ cPoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            mCircCurPt = new XYZ(cPoint.X, cPoint.Y, 0);

                            double radius = double.Parse(mXItem.GetAttribute("Radius")) / 304.8;
                            Plane mCircPlane = uidoc.Application.Create.NewPlane(new XYZ(0, 0, 1), mCircCurPt);
                            // A circle grid is made as an arc running from 0 to 2π.
                            Arc arc1 = VerTools.CreateArc(uidoc.Application.Create, mCircPlane, radius, 0, 2.0 * Math.PI);
                            grid = curDoc.Create.NewGrid(arc1);
                            this.SetNamePosition(grid, nameOffSet);
                        }
                        try
                        {
                            // A named grid takes its name directly unless another grid already has
                            // it. In that case it is either merged with that grid (a straight line
                            // that continues it) or renamed with a numeric suffix.
                            if (grid != null && gridName != "")
                            {
                                int count1 = 1;
                                Grid t1111 = GridTools.GetGridByName(curDoc, gridName);
                                if (t1111 != null && t1111.Id.IntegerValue != grid.Id.IntegerValue)
                                {
                                    bool rest = false;
                                    XYZ line1Ep = null;
                                    XYZ line2Ep = null;
                                    if (typeAttribute == "L")
                                    {
                                        rest = false;
                                        // Regenerates so that the existing grid's curve is current
                                        // before its ends are read.
                                        curDoc.Regenerate();
                                        Line l1 = t1111.Curve as Line;
                                        XYZ l1SP = VerTools.GetCurveEndPoint(l1, 0);
                                        XYZ l1EP = VerTools.GetCurveEndPoint(l1, 1);
                                        XYZ dir1 = (l1EP - l1SP).Normalize();
                                        XYZ dir2 = (epoint - spoint).Normalize();
                                        // Merging is considered only when the two unit directions
                                        // are equal or opposite within 0.01.
                                        if (dir1.DistanceTo(dir2) < 0.01 || dir1.DistanceTo(-dir2) < 0.01)
                                        {
                                            // A point on the line but outside the segment is
                                            // farther from one end than the other by exactly the
                                            // segment length. This tests that spoint lies on the
                                            // existing line at or beyond an end. The merged span
                                            // runs from the existing end farther from spoint to
                                            // whichever new end is farther from l1SP. For example,
                                            // existing 0..10 and new 12..20 on X give |12 − 2| =
                                            // 10, so the merged grid runs from 0 to 20.
                                            if (Math.Abs((Math.Abs(l1SP.DistanceTo(spoint) - l1EP.DistanceTo(spoint)) - l1SP.DistanceTo(l1EP))) < 0.01)
                                            {
                                                if ((Math.Abs(l1SP.DistanceTo(epoint) - l1EP.DistanceTo(epoint)) - l1SP.DistanceTo(l1EP)) < 0.01)
                                                {
                                                    if (spoint.DistanceTo(l1SP) > spoint.DistanceTo(l1EP))
                                                    {
                                                        line1Ep = l1SP;
                                                    }
                                                    else
                                                    {
                                                        line1Ep = l1EP;
                                                    }
                                                    if (l1SP.DistanceTo(spoint) > l1SP.DistanceTo(epoint))
                                                    {
                                                        line2Ep = spoint;
                                                    }
                                                    else
                                                    {
                                                        line2Ep = epoint;
                                                    }

                                                }
                                                else
                                                {
                                                    line2Ep = spoint;
                                                    if (l1EP.DistanceTo(spoint) > l1SP.DistanceTo(spoint))
                                                    {
                                                        line1Ep = l1EP;
                                                    }
                                                    else
                                                    {
                                                        line1Ep = l1SP;
                                                    }
                                                }
                                                rest = true;
                                            }
                                        }
                                        // Otherwise, a spoint lying inside the existing segment
                                        // (its distances to both ends add up to the length) also
                                        // merges. The span then runs from the existing end farther
                                        // from epoint to epoint.
                                        if ((!rest) && (Math.Abs(l1SP.DistanceTo(spoint) + l1EP.DistanceTo(spoint) - l1SP.DistanceTo(l1EP)) < 0.01))
                                        {
                                            line2Ep = epoint;
                                            if (l1EP.DistanceTo(epoint) > l1SP.DistanceTo(epoint))
                                            {
                                                line1Ep = l1EP;
                                            }
                                            else
                                            {
                                                line1Ep = l1SP;
                                            }
                                            rest = true;
                                        }
                                    }
                                    // Arc and circle grids are never merged; a name clash only
                                    // gives them a numbered name.
                                    if (typeAttribute == "A")
                                    {
                                        rest = false;
                                    }

                                    if (!rest)
                                    {
                                        // Tries name 1, name 2 and so on until a free name is
                                        // found; for example, a new A becomes A 1 when A is taken.
                                        while (GridTools.GetGridByName(curDoc, gridName + " " + count1.ToString()) != null)
                                        {
                                            count1++;
                                        }
                                        grid.Name = gridName + " " + count1.ToString();
                                    }
                                    else if (typeAttribute == "L")
                                    {
                                        // Both grids are deleted, and one spanning grid is created
                                        // under the existing grid's name with name position 2.
                                        Line l2 = t1111.Curve as Line;
                                        XYZ l1SP = VerTools.GetCurveEndPoint(l2, 0);
                                        XYZ l1EP = VerTools.GetCurveEndPoint(l2, 1);
                                        Line line3 = VerTools.CreateLineBound(uidoc.Application.Create, line1Ep, line2Ep);
                                        GridType gridT = t1111.GridType;
                                        String fakeName = t1111.Name;
                                        curDoc.Delete(t1111.Id);
                                        curDoc.Delete(grid.Id);
                                        Grid mergedGrid = curDoc.Create.NewGrid(line3);
                                        mergedGrid.Name = fakeName;
                                        SetNamePosition(mergedGrid, 2);
                                    }
                                }
                                else
                                {
                                    // A name no other grid uses is taken as is.
                                    grid.Name = gridName;
                                }
                            }
                            else if (grid != null)
                            {
                                // Unnamed grids get the bubble-less grid type and a random name
                                // made of g and digits that no other grid uses.
                                if (fakilNoNameBothSide == null)
                                {
                                    FilteredElementCollector collector1111 = new FilteredElementCollector(curDoc);
                                    collector1111.OfClass(typeof(GridType));
                                    foreach (Element element1 in collector1111)
                                    {
                                        if (element1.Name.Equals("BRIRODORNoNameBothSides"))
                                        {
                                            fakilNoNameBothSide = element1 as GridType;
                                            break;
                                        }
                                    }
                                    if (fakilNoNameBothSide == null)
                                    {
                                        // Duplicated from the grid's current type, with both
                                        // bubble-end parameters set to 0.
                                        fakilNoNameBothSide = grid.GridType.Duplicate("BRIRODORNoNameBothSides") as GridType;
                                        fakilNoNameBothSide.get_Parameter(BuiltInParameter.GRID_BUBBLE_END_PARAM).Set(0);
                                        fakilNoNameBothSide.get_Parameter(BuiltInParameter.GRID_BUBBLE_START_PARAM).Set(0);
                                    }
                                }

                                // Draws a new random number until no grid named g plus that number
                                // exists.
                                Random rdm1 = new Random();
                                String rdmS = rdm1.Next().ToString();
                                while (GridTools.GetGridByName(curDoc, "g" + rdmS) != null)
                                {
                                    rdmS = rdm1.Next().ToString();
                                }
                                grid.Name ="g"+ rdmS;
                                grid.GridType = fakilNoNameBothSide as GridType;
                            }
                        }
                        catch (System.Exception e1)
                        {
                            // Naming errors, such as characters Revit rejects, are shown in a
                            // dialog. The grid itself stays, and the loop goes on with the next
                            // grid.
                            TaskDialog.Show("快速翻模","轴号存在非法字符，Revit无法接受非法字符:" + e1.Message + "\r\n生成Revit模型时，请不要勾选轴线编号选项");
                        }
                    }
                }
            }

            // walllMaps pairs each DWG wall Id with the Revit wall made for it. wallOpens pairs an
            // opening Handle with the wall used for an opening that has no host. The door and
            // window step reads both.
            List<WallMapping> walllMaps = new List<WallMapping>();
            List<WallOpenMapping> wallOpens = new List<WallOpenMapping>();

            if (dtrDlg.drawWall)
            {
                List<WallBaseCurveMap> wallCurveList = new List<WallBaseCurveMap>();
                XmlNode wallPart = mXDoc.SelectSingleNode("Model/Walls");
                if (wallPart != null)
                {
                    cometries = wallPart.ChildNodes.Cast<XmlNode>().ToList();

                    foreach (XmlNode item in cometries)
                    {
                        WallMapping wallMap = new WallMapping();
                        WallBaseCurveMap wallMapCurve = new WallBaseCurveMap();
                        mXItem = (XmlElement)item;
                        String wallId = mXItem.GetAttribute("Id");

                        String typeAttribute = mXItem.GetAttribute("Shape");
                        // LeftW and RightW are widths on either side of the DWG line, in
                        // millimetres. If their sum is under 2 mm, the wall is skipped after the
                        // type lookup.
                        double leftW = double.Parse(mXItem.GetAttribute("LeftW"));
                        double rightW = double.Parse(mXItem.GetAttribute("RightW"));

                        String mcId = mXItem.GetAttribute("Usage");
                        int wId = int.Parse(mXItem.GetAttribute("TypeIndex"));
                        // Height is in millimetres; a zero height falls back to 5 feet.
                        Double height = double.Parse(mXItem.GetAttribute("Height")) / 304.8;
                        if (height < 0.0001)
                        {
                            height = 5.0;
                        }
                        // TypeIndex is 1-based into the wall type list, so the first type is
                        // TypeIndex 1.
                        ElementId symbolId = iwTypes[wId - 1].symbol;
                        Autodesk.Revit.DB.WallType mWlType = VerTools.GetElement(curDoc, symbolId) as Autodesk.Revit.DB.WallType;

                        if ((leftW + rightW) < 2)
                        {
                            continue;
                        }
                        // The DWG Id is stored first so the map entry names its source wall.
                        wallMap.dwgId = wallId;
                        double leftOff;
                        double rightOff;
                        double wllev;
                        // For basic and stacked walls the type's layer offsets are read. Other
                        // kinds, such as curtain walls, count as having no offset.
                        if(mWlType.Kind == WallKind.Basic || mWlType.Kind == WallKind.Stacked)
                        {
                            WallTools.GetWallLayerWidth(mWlType, out leftOff, out rightOff,out wllev);
                        }
                        else
                        {
                            leftOff = 0;
                            wllev = 0;
                        }

                        // This is the distance from the DWG line to the Revit location line,
                        // measured along the wall's left normal: half the type width, minus the
                        // left offset, minus RightW in feet. For example, a 240 mm type with zero
                        // offset and RightW 120 gives 0.3937 − 0 − 0.3937 = 0, so the line does
                        // not move. With RightW 100, the line moves 20 mm.
                        double alteredDistance = mWlType.Width * 0.5 - leftOff - rightW / 304.8;

                        if (typeAttribute == "1")//直墙 
                        {
                            newKey = mXItem.GetAttribute("SPt");
                            XYZ spoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            newKey = mXItem.GetAttribute("EPt");
                            XYZ epoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            if (spoint.DistanceTo(epoint) < 0.00001)
                            {
                                continue;
                            }
                            // The left-hand unit normal in plan is (−dy, dx) divided by the plan
                            // length, and both ends move by the offset along it.
                            XYZ p0 = epoint - spoint;
                            double dd111 = Math.Sqrt(p0.X * p0.X + p0.Y * p0.Y);
                            XYZ p1 = new XYZ(-1.0 * p0.Y / dd111, p0.X / dd111, 0);
                            XYZ ep1 = spoint + p1 * alteredDistance;
                            XYZ ep2 = epoint + p1 * alteredDistance;
                            // Walls whose shifted line is 0.05 feet or shorter are not created.
                            if (ep1.DistanceTo(ep2) > 0.05)
                            {
                                Line wallBase11 = VerTools.CreateLineBound(uidoc.Application.Create, ep1, ep2);
                                // Created on the dialog's bottom level with the parsed height and
                                // no base offset. The last argument makes the wall structural only
                                // in structural mode.
                                Wall elemWall1 = VerTools.CreateWall(curDoc, wallBase11, mWlType
                                    , dtrDlg.mBottomLevel, height, 0
                                    , false, mArchStr==false);
                                // Every non-curtain wall is marked as structurally significant.
                                if (mWlType.Kind != WallKind.Curtain)
                                {
                                    elemWall1.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).Set(1);
                                }
                                if (mirrorAxis)
                                {
                                    Line wallBase2 = VerTools.CreateLineBound(uidoc.Application.Create, spoint, epoint);
                                    wallMapCurve.c = wallBase2;
                                    wallMapCurve.RvtElementId = elemWall1.Id;
                                    wallCurveList.Add(wallMapCurve);
                                }
                                wallMap.rvtId = elemWall1.Id;
                                // Usage sets the top. 一般墙 and 结构墙 walls are tied to the dialog's
                                // top level, 矮墙 and 卫生间隔断 keep the parsed height as an unconnected
                                // height, and other usages keep the height given at creation.
                                if (mcId == "一般墙" || mcId == "结构墙")
                                {
                                    elemWall1.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(dtrDlg.mTopLevel.Id);
                                }
                                else if (mcId == "矮墙" || mcId == "卫生间隔断")
                                {
                                    elemWall1.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(height);
                                }
                            }
                        }
                        else if (typeAttribute == "0") //圆形弧墙 
                        {
                            newKey = mXItem.GetAttribute("Center");
                            XYZ cPoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            double radius = double.Parse(mXItem.GetAttribute("Radius")) / 304.8;

                            double sAngle = double.Parse(mXItem.GetAttribute("SAngle"));

                            double eAngle = double.Parse(mXItem.GetAttribute("EAngle"));

                            Plane mCircPlane = uidoc.Application.Create.NewPlane(new XYZ(0, 0, 1), cPoint);

                            if (sAngle > eAngle)
                            {
                                sAngle -= 2.0 * Math.PI;
                            }

                            // Arc walls are shifted by changing the radius, so a positive offset
                            // pulls the location line toward the center.
                            Arc arc1 = VerTools.CreateArc(uidoc.Application.Create, mCircPlane, radius - alteredDistance, sAngle, eAngle);
                            Wall elemWall1 = VerTools.CreateWall(curDoc, arc1, mWlType, dtrDlg.mBottomLevel, height, 0, false
                                , mArchStr==false);
                            if (mWlType.Kind != WallKind.Curtain)
                            {
                                elemWall1.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).Set(1);
                            }
                            if (mirrorAxis)
                            {
                                Arc arc2 = VerTools.CreateArc(uidoc.Application.Create, mCircPlane, radius, eAngle, sAngle);
                                wallMapCurve.c = arc2;
                                wallMapCurve.RvtElementId = elemWall1.Id;
                                wallCurveList.Add(wallMapCurve);
                            }
                            wallMap.rvtId = elemWall1.Id;
                            if (sAngle > eAngle)
                            {
                                elemWall1.Flip();
                            }
                            if (mcId == "一般墙" || mcId == "结构墙")
                            {
                                elemWall1.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(dtrDlg.mTopLevel.Id);
                            }
                            else if (mcId == "矮墙" || mcId == "卫生间隔断")
                            {
                                elemWall1.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(height);
                            }
                        }
                        // Map entries are added for straight and arc walls alike; later, doors and
                        // windows find their host through them.
                        walllMaps.Add(wallMap);
                    }
                }

                // Regenerates so the new walls have current bounding boxes for the spatial filters
                // below.
                curDoc.Regenerate();
                XmlNode openparts = mXDoc.SelectSingleNode("Model/Openings");

                if (openparts != null)
                {
                    cometries = openparts.ChildNodes.Cast<XmlNode>().ToList();
                    foreach (XmlNode item in cometries)
                    {
                        mXItem = (XmlElement)item;
                        WallOpenMapping wOpen = new WallOpenMapping();
                        newKey = mXItem.GetAttribute("HostId");
                        // HostId is trimmed, so surrounding spaces do not break the comparison
                        // with wall Ids.
                        newKey = newKey.Trim();
                        bool ss = false;
                        // Searches walllMaps for the opening's HostId. An opening is handled here
                        // when HostId is empty or 0, or matches no created wall. It then gets a
                        // nearby wall, stretched if needed, or a newly built one.
                        if (newKey != "" || newKey != "0")
                        {
                            foreach(WallMapping wm1 in walllMaps)
                            {
                                if(wm1.dwgId == newKey)
                                {
                                    ss = true;
                                    break;
                                }
                            }
                        }
                        if (newKey == "" || newKey == "0" || ss==false)
                        {
                            WallBaseCurveMap wallMapCurve = new WallBaseCurveMap();
                            newKey = mXItem.GetAttribute("Handle");
                            wOpen.openingId = newKey;
                            newKey = mXItem.GetAttribute("OpeningPt1");
                            XYZ openPt1 = ConvertStringToPoint(newKey, mShift, mInsert);
                            newKey = mXItem.GetAttribute("OpeningPt2");
                            XYZ openPt2 = ConvertStringToPoint(newKey, mShift, mInsert);
                            FilteredElementCollector collector = new FilteredElementCollector(curDoc);
                            collector.OfClass(typeof(Wall));
                            // The search box reaches 0.2 feet around the first opening point in
                            // plan, and from the bottom level up to 0.2 feet below the top level.
                            double extendN111 = 0.2;

                            XYZ upperPt1 = new XYZ(openPt1.X + extendN111, openPt1.Y + extendN111, (dtrDlg.mTopLevel.Elevation - 0.2));
                            XYZ lowerPt1 = new XYZ(openPt1.X - extendN111, openPt1.Y - extendN111, dtrDlg.mBottomLevel.Elevation);
                            Outline outline = new Outline(lowerPt1, upperPt1);
                            //创建过滤器
                            BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                            //应用Filter
                            collector.WherePasses(bbfilter);
                            WallType wlType1 = null;
                            Wall aWall111 = null;
                            Wall aWall113 = null;
                            Wall aWall114 = null;
                            if (collector.Count() < 1) { aWall111 = null; }
                            else
                            {
                                foreach (Element elem4 in collector)
                                {
                                    Wall wall5 = elem4 as Wall;
                                    Curve curve5 = (wall5.Location as LocationCurve).Curve;
                                    if (curve5 is Line)
                                    {
                                        // Orientation is the wall's normal. A sine above 0.8 for
                                        // the angle to the opening vector means the opening runs
                                        // within about 37 degrees of the wall direction, since
                                        // arcsin 0.8 is about 53 degrees from the normal.
                                        double angle1 = (openPt2 - openPt1).AngleTo(wall5.Orientation);
                                        if (Math.Sin(angle1) > 0.8)
                                        {
                                            aWall111 = wall5;
                                            wlType1 = aWall111.WallType;
                                        }
                                    }
                                    else if (curve5 is Arc)
                                    {
                                        // Arc walls found near each point are kept aside as a
                                        // fallback: aWall114 for the first point and aWall113 for
                                        // the second.
                                        aWall114 = wall5;
                                    }
                                }
                            }
                            Wall searchWall2 = null;
                            WallType wlType2 = null;
                            // The same search around the second opening point, with a fresh
                            // collector and box.
                            FilteredElementCollector collector2 = new FilteredElementCollector(curDoc);
                            collector2.OfClass(typeof(Wall));
                            extendN111 = 0.2;

                            upperPt1 = new XYZ(openPt2.X + extendN111, openPt2.Y + extendN111, (dtrDlg.mTopLevel.Elevation - 0.2));
                            lowerPt1 = new XYZ(openPt2.X - extendN111, openPt2.Y - extendN111, dtrDlg.mBottomLevel.Elevation);
                            outline = new Outline(lowerPt1, upperPt1);
                            //创建过滤器
                            bbfilter = new BoundingBoxIntersectsFilter(outline);
                            //应用Filter
                            collector2.WherePasses(bbfilter);

                            if (collector2.Count() >= 1)
                            {
                                foreach (Element elem4 in collector2)
                                {
                                    Wall wall5 = elem4 as Wall;
                                    Curve curve5 = (wall5.Location as LocationCurve).Curve;
                                    if (curve5 is Line)
                                    {
                                        double angle1 = (openPt2 - openPt1).AngleTo(wall5.Orientation);
                                        if (Math.Sin(angle1) > 0.8)
                                        {
                                            searchWall2 = wall5;
                                            wlType2 = searchWall2.WallType;
                                        }
                                    }
                                    else if (curve5 is Arc)
                                    {
                                        aWall113 = wall5;
                                    }
                                }
                            }

                            // When no straight wall is found at the second point, an arc wall is
                            // used, preferring the one at the first point. With no candidate at
                            // all, wlType1 becomes the first imported wall type, or the first wall
                            // type in the project when the list is empty.
                            if (null == searchWall2)
                            {
                                if (null == aWall113 && aWall114 != null)
                                {
                                    searchWall2 = aWall114;
                                    wlType2 = searchWall2.WallType;
                                }
                                else if (aWall113 != null && null == aWall114)
                                {
                                    searchWall2 = aWall113;
                                    wlType2 = searchWall2.WallType;
                                }
                                else if (aWall114 != null && null != aWall113)
                                {
                                    searchWall2 = aWall114;
                                    wlType2 = searchWall2.WallType;
                                }
                                else
                                {
                                    searchWall2 = null;
                                    if (iwTypes.Count() > 0)
                                    {
                                        wlType1 = VerTools.GetElement(curDoc, iwTypes[0].symbol) as Autodesk.Revit.DB.WallType;
                                    }
                                    else
                                    {
                                        FilteredElementCollector tmp1 = new FilteredElementCollector(curDoc);
                                        tmp1.OfClass(typeof(WallType));
                                        wlType1 = tmp1.FirstElement() as WallType;
                                    }
                                }
                            }
                            // 如果第一回合找到一个直墙
                            if (aWall111 != null && searchWall2 != null)
                            {
                                // When straight walls are found at both points, the wall whose
                                // nearer end lies closer to its opening point wins. Ties go to the
                                // second point's wall.
                                Curve baseC1 = (aWall111.Location as LocationCurve).Curve;
                                XYZ bCp1 = VerTools.GetCurveEndPoint(baseC1, 0);
                                XYZ bCp2 = VerTools.GetCurveEndPoint(baseC1, 1);
                                double d1 = Math.Min(bCp1.DistanceTo(openPt1), bCp2.DistanceTo(openPt1));
                                Curve baseC2 = (searchWall2.Location as LocationCurve).Curve;
                                XYZ bCp3 = VerTools.GetCurveEndPoint(baseC2, 0);
                                XYZ bCp4 = VerTools.GetCurveEndPoint(baseC2, 1);
                                double d2 = Math.Min(bCp3.DistanceTo(openPt2), bCp4.DistanceTo(openPt2));
                                if (d1 >= d2)
                                {
                                    aWall111 = searchWall2;
                                    wlType1 = wlType2;
                                }
                            }
                            else if (searchWall2 != null)
                            {
                                aWall111 = searchWall2;
                                wlType1 = wlType2;
                            }

                            // dist1, the opening length, scales how far the wall line is extended
                            // before projecting.
                            double dist1 = openPt1.DistanceTo(openPt2);

                            Wall addWall = null;
                            if (aWall111 != null)
                            {
                                Curve baseC1 = (aWall111.Location as LocationCurve).Curve;
                                if (baseC1 is Line)
                                {
                                    XYZ p1 = VerTools.GetCurveEndPoint(baseC1, 0);
                                    XYZ p2 = VerTools.GetCurveEndPoint(baseC1, 1);
                                    // Extends the wall line past both ends, so the projections
                                    // below land on it even beyond the wall's own ends.
                                    XYZ pp1 = p1 + (p1 - p2) * 2.0 * dist1;
                                    XYZ pp2 = p2 + (p2 - p1) * 2.0 * dist1;
                                    Line nlin1 = VerTools.CreateLineBound(uidoc.Application.Create, pp1, pp2);
                                    // Projection gives the foot of each opening point on the
                                    // extended line, so openings that sit slightly off the wall
                                    // still land on it.
                                    IntersectionResult res1 = nlin1.Project(openPt1);
                                    XYZ Pt1 = res1.XYZPoint;
                                    res1 = nlin1.Project(openPt2);
                                    XYZ Pt2 = res1.XYZPoint;
                                    Line addLine = null;
                                    // res1 now holds the second point's projection. If that point
                                    // lies within 350 mm of the line, the wall is reused or
                                    // stretched; otherwise a new wall is built along the opening.
                                    if (res1.Distance < 350.0 / 304.8)
                                    {
                                        // If both projected points lie within the wall segment,
                                        // tested with a 1-foot tolerance on the distance sum, the
                                        // wall already spans the opening and is used unchanged.
                                        if (Math.Abs(p1.DistanceTo(Pt1) + p2.DistanceTo(Pt1) - p1.DistanceTo(p2)) < 1.0
                                            && Math.Abs(p1.DistanceTo(Pt2) + p2.DistanceTo(Pt2) - p1.DistanceTo(p2)) < 1.0)
                                        {
                                            //两个要被分割的直线端点都在墙中线给出的直线上，正常
                                            addWall = aWall111;
                                        }
                                        else
                                        {
                                            XYZ sp = null;
                                            XYZ ep = null;
                                            List<XYZ> aa = new List<XYZ>();
                                            aa.Add(p1); aa.Add(p2); aa.Add(Pt1); aa.Add(Pt2);
                                            // Otherwise the wall is stretched to the extreme
                                            // points among its two ends and the two projections.
                                            // The points are ordered by Y when the wall is near
                                            // vertical (its ends differ in X by less than 0.1
                                            // feet) and by X otherwise.
                                            if (Math.Abs(p1.X - p2.X) < 0.1)
                                            {
                                                double yy1 = 0;
                                                double yy2 = 0;
                                                for (int iii = 0; iii < aa.Count; iii++)
                                                {
                                                    if (iii == 0)
                                                    {
                                                        yy1 = aa[0].Y;
                                                        sp = aa[0];
                                                        yy2 = aa[0].Y;
                                                        ep = aa[0];
                                                    }
                                                    else
                                                    {
                                                        if (yy1 > aa[iii].Y)
                                                        {
                                                            sp = aa[iii];
                                                            yy1 = aa[iii].Y;
                                                        }
                                                        if (yy2 < aa[iii].Y)
                                                        {
                                                            ep = aa[iii];
                                                            yy2 = aa[iii].Y;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                double xx1 = 0;

                                                double xx2 = 0;
                                                for (int iii = 0; iii < aa.Count; iii++)
                                                {
                                                    if (iii == 0)
                                                    {
                                                        xx1 = aa[iii].X;
                                                        xx2 = aa[iii].X;
                                                        sp = aa[iii];
                                                        ep = aa[iii];
                                                    }
                                                    else
                                                    {
                                                        if (xx1 > aa[iii].X)
                                                        {
                                                            xx1 = aa[iii].X;
                                                            sp = aa[iii];
                                                        }
                                                        if (xx2 < aa[iii].X)
                                                        {
                                                            xx2 = aa[iii].X;
                                                            ep = aa[iii];
                                                        }
                                                    }
                                                }
                                            }
                                            Line overLap = VerTools.CreateLineBound(uidoc.Application.Create, sp, ep);
                                            LocationCurve curveC = aWall111.Location as LocationCurve;
                                            // Assigning the location curve moves the existing
                                            // wall; no new wall is created.
                                            curveC.Curve = overLap;
                                            addWall = aWall111;
                                        }
                                    }
                                    else
                                    {
                                        // New opening walls start 1 foot high and are then tied to
                                        // the top level.
                                        addLine = VerTools.CreateLineBound(uidoc.Application.Create, openPt1, openPt2);
                                        addWall = VerTools.CreateWall(curDoc, addLine, wlType1, dtrDlg.mBottomLevel, 1.0
                                        , 0, false, mArchStr==false);
                                        if (wlType1.Kind != WallKind.Curtain)
                                        {
                                            addWall.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).Set(1);
                                        }
                                        addWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(dtrDlg.mTopLevel.Id);
                                    }
                                    if (mirrorAxis)
                                    {
                                        wallMapCurve.c = addLine;
                                        wallMapCurve.RvtElementId = addWall.Id;
                                        wallCurveList.Add(wallMapCurve);
                                    }
                                }
                                else if (baseC1 is Arc)
                                {
                                    // For an arc wall, a full circle with the same center and
                                    // radius is used to project the opening points. The ray from
                                    // the center through their midpoint gives a third point on
                                    // that circle.
                                    Arc addArc11 = baseC1 as Arc;
                                    Arc addArc2 = VerTools.CreateArc(uidoc.Application.Create, addArc11.Center, addArc11.Radius, 0, Math.PI * 2.0, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
                                    IntersectionResult res1 = addArc2.Project(openPt1);
                                    XYZ pt1 = res1.XYZPoint;
                                    res1 = addArc2.Project(openPt2);
                                    XYZ pt2 = res1.XYZPoint;
                                    XYZ bisect = 0.5 * (pt1 + pt2);
                                    Line extendLine = VerTools.CreateUnbound(uidoc.Application.Create, addArc11.Center, bisect - addArc11.Center);
                                    XYZ pt = null;
                                    IntersectionResultArray resultArray = null;
                                    SetComparisonResult resultR = extendLine.Intersect(addArc2, out resultArray);
                                    if (resultR == SetComparisonResult.Overlap)
                                    {
                                        pt = resultArray.get_Item(0).XYZPoint;
                                    }
                                    // If both projections coincide with the midpoint hit, no arc
                                    // can be built, and the opening is skipped without a mapping.
                                    if (pt1.DistanceTo(pt) < 0.01 && pt2.DistanceTo(pt) < 0.01)
                                    {
                                        continue;
                                    }
                                    // The arc passes through both projected points and the
                                    // midpoint hit, so the new wall follows the host's circle
                                    // across the opening.
                                    Arc arc50 = VerTools.CreateArc(uidoc.Application.Create, pt1, pt2, pt);
                                    addWall = VerTools.CreateWall(curDoc, arc50, wlType1, dtrDlg.mBottomLevel, 1.0
                                    , 0, false, mArchStr==false);
                                    addWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(dtrDlg.mTopLevel.Id);
                                    if (wlType1.Kind != WallKind.Curtain)
                                    {
                                        addWall.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).Set(1);
                                    }
                                    if (mirrorAxis)
                                    {
                                        wallMapCurve.c = arc50;
                                        wallMapCurve.RvtElementId = addWall.Id;
                                        wallCurveList.Add(wallMapCurve);
                                    }
                                }
                            }
                            else
                            {
                                // No wall nearby, so a straight wall of type wlType1 is built
                                // between the two opening points.
                                Line baseC1 = VerTools.CreateLineBound(uidoc.Application.Create, openPt1, openPt2);
                                addWall = VerTools.CreateWall(curDoc, baseC1, wlType1, dtrDlg.mBottomLevel, 1.0, 0, false, mArchStr==false);
                                addWall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(dtrDlg.mTopLevel.Id);
                                if (mirrorAxis)
                                {
                                    wallMapCurve.c = baseC1;
                                    wallMapCurve.RvtElementId = addWall.Id;
                                    wallCurveList.Add(wallMapCurve);
                                }
                            }
                            // An opening left without a wall keeps an unset wallId, which the door
                            // and window step treats as a missing host.
                            if (addWall != null)
                            {
                                wOpen.wallId = addWall.Id;
                            }
                            // Each opening handled here is recorded under its Handle.
                            wallOpens.Add(wOpen);
                        }
                    }
                }
            }
            curDoc.Regenerate();

            String categoryName1 = "";
            // Adds the two shared text parameters to structural columns and framing. The column
            // and beam steps fill them when an instance exposes them.
            Category category1 = curDoc.Settings.Categories[BuiltInCategory.OST_StructuralColumns];
            Category category11 = curDoc.Settings.Categories[BuiltInCategory.OST_StructuralFraming];
            CategorySet newFGs = uidoc.Application.Create.NewCategorySet();
            newFGs.Insert(category1);
            newFGs.Insert(category11);
            // Both parameters are text, placed in the materials and general groups, with the same
            // group string and flags.
            SharedParameterTool.AddSharedParameter(newFGs, curDoc, "混凝土等级",
                    BuiltInParameterGroup.PG_MATERIALS, ParameterType.Text,
                       "torteza", true, true, out categoryName1);
            SharedParameterTool.AddSharedParameter(newFGs, curDoc, "构件编号",
                    BuiltInParameterGroup.PG_GENERAL, ParameterType.Text,
                       "torteza", true, true, out categoryName1);

            if (dtrDlg.drawColumn)
            {
                //开始创建柱子
                XmlNode columnPart = mXDoc.SelectSingleNode("Model/Columns");
                if (columnPart != null)
                {
                    cometries = columnPart.ChildNodes.Cast<XmlNode>().ToList();
                    foreach (XmlNode item in cometries)
                    {
                        mXItem = (XmlElement)item;
                        newKey = mXItem.GetAttribute("Pos");

                        XYZ cPoint = ConvertStringToPoint(newKey, mShift, mInsert);

                        // Rotation is given in degrees and converted to radians.
                        double mRotation = double.Parse(mXItem.GetAttribute("Rotation")) * Math.PI / 180.0;

                        // TypeIndex is 1-based; subtracting one gives the position in the column
                        // type list.
                        int wId = int.Parse(mXItem.GetAttribute("TypeIndex")) - 1;
                        FamilySymbol fstc = null;
                        ElementId symbolId = icTypes[wId].symbol;
                        // If the symbol cannot be fetched, the column is reported with its Revit
                        // and DWG coordinates and skipped.
                        try
                        {
                            fstc = VerTools.GetElement( curDoc,symbolId) as FamilySymbol;
                        }
                        catch (System.Exception)
                        {
                            resultReport.Add("找不到柱子族类型，不生成该柱. Revit中柱位置坐标:"
                                + cPoint.X.ToString() + "," + cPoint.Y.ToString() + "," + cPoint.Z.ToString() + "\r\nDWG中柱坐标" +
                                newKey + "\r\n");
                            continue;
                        }

                        fstc.Activate();   // 2016起族类型要先激活才能放置
                        // S chooses the structural type. 1 is always structural, 0 or empty is
                        // always non-structural, and -1 follows the dialog's structural-column
                        // option. Any other value creates no column.
                        String strType = mXItem.GetAttribute("S");
                        FamilyInstance column2 = null;
                        if (strType == "1" || (strType == "-1" && dtrDlg.createJiegouColumn))
                        {
                            column2 = curDoc.Create.NewFamilyInstance(cPoint, fstc, dtrDlg.mBottomLevel,
                                Autodesk.Revit.DB.Structure.StructuralType.Column);
                        }
                        else if (strType == "0" || (strType == "-1" && !dtrDlg.createJiegouColumn || strType=="" ))
                        {
                            column2 = curDoc.Create.NewFamilyInstance(cPoint, fstc, dtrDlg.mBottomLevel,
                                  Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        }

                        if (column2 != null)
                        {
                            // The top is tied to the dialog's top level; the base is the bottom
                            // level passed at creation.
                            column2.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).Set(
                                    dtrDlg.mTopLevel.Id);
                            // Parameters are filled only when the instance exposes them: 构件编号
                            // receives the type's colName and 混凝土等级 receives the dialog's column
                            // material.
                            Parameter annParam1 = VerTools.GetParameterByName(column2, "构件编号");
                            if (annParam1 != null)
                            {
                                annParam1.Set(icTypes[wId].colName);
                            }
                            Parameter materialParam1 = VerTools.GetParameterByName(column2, "混凝土等级");
                            if (materialParam1 != null)
                            {
                                materialParam1.Set(dtrDlg.columnMaterial);
                            }
                            // The rotation axis is a vertical line through the insertion point.
                            Line line5 = VerTools.CreateLineBound(uidoc.Application.Create, cPoint,
                            new XYZ(cPoint.X, cPoint.Y, cPoint.Z + 5));
                            // Only angles above 0.001 radians cause a rotation.
                            if (mRotation > 0.001)
                            {
                                ElementTransformUtils.RotateElement(curDoc, column2.Id, line5, mRotation);
                            }
                        }
                    }
                }
            }

            //开始创建梁

            if (dtrDlg.drawBeam)
            {
                // Beam markers use a Lines subcategory named BrirodorMark, which is looked up
                // first.
                XmlNode beamPart = mXDoc.SelectSingleNode("Model/Beams");
                FilteredElementCollector collector0111 = new FilteredElementCollector(curDoc);
                GraphicsStyle mGraphicsStyle = null;
                collector0111.OfClass(typeof(GraphicsStyle));
                foreach (Element elem in collector0111)
                {
                    if (elem.Name == "BrirodorMark")
                    {
                        mGraphicsStyle = elem as GraphicsStyle;
                        break;
                    }
                }
                // NewSubcategory returns a Category, so after the red subcategory is made its
                // graphics style is looked up again by name.
                if (mGraphicsStyle == null)
                {
                    Category lineCategory2 = curDoc.Settings.Categories[BuiltInCategory.OST_Lines];
                    Category paintLineSCategory = curDoc.Settings.Categories.NewSubcategory(lineCategory2, "BrirodorMark");
                    paintLineSCategory.LineColor = new Autodesk.Revit.DB.Color(255, 0, 0);
                    FilteredElementCollector collector011 = new FilteredElementCollector(curDoc);
                    collector011.OfClass(typeof(GraphicsStyle));
                    foreach (Element elem in collector011)
                    {
                        if (elem.Name == "BrirodorMark")
                        {
                            mGraphicsStyle = elem as GraphicsStyle;
                            break;
                        }
                    }
                }
                if (beamPart != null)
                {
                    ViewPlan mPlanView = null;
                    // The marker view is taken from the first plan on the top level. If that plan
                    // is neither a floor plan nor a structural plan, the search ends with no view
                    // and no markers are drawn.
                    FilteredElementCollector viewCol = new FilteredElementCollector(curDoc);
                    viewCol.OfClass(typeof(ViewPlan));
                    ViewPlan basicPlan = null;
                    foreach (Element elem in viewCol)
                    {
                        ViewPlan vp1 = elem as ViewPlan;
                        if (vp1 != null && vp1.GenLevel != null && vp1.GenLevel.Id.IntegerValue == dtrDlg.mTopLevel.Id.IntegerValue)
                        {
                            ViewFamilyType vft1 = VerTools.GetElement(curDoc, vp1.GetTypeId()) as ViewFamilyType;
                            if (vft1.ViewFamily != ViewFamily.StructuralPlan && vft1.ViewFamily != ViewFamily.FloorPlan)
                            {
                                break;
                            }
                            basicPlan = vp1;
                            Category lineCategory2 = curDoc.Settings.Categories[BuiltInCategory.OST_StructuralFraming];
                            bool visible1 = vp1.GetVisibility(lineCategory2);
                            if (!visible1)
                            {
                                break;
                            }
                            mPlanView = vp1;
                            break;
                        }
                    }
                    if (mPlanView == null)
                    {
                        mPlanView = basicPlan;
                    }

                    cometries = beamPart.ChildNodes.Cast<XmlNode>().ToList();
                    foreach (XmlNode item in cometries)
                    {
                        mXItem = (XmlElement)item;
                        newKey = mXItem.GetAttribute("SPt");
                        XYZ spoint = ConvertStringToPoint(newKey, mShift, mInsert);
                        String s2 = mXItem.GetAttribute("EPt");
                        XYZ epoint = ConvertStringToPoint(s2, mShift, mInsert);
                        // Beams shorter than 0.5 feet are skipped.
                        if (spoint.DistanceTo(epoint) < 0.5)
                        {
                            continue;
                        }
                        int wId = int.Parse(mXItem.GetAttribute("TypeIndex")) - 1;

                        FamilySymbol fstc = null;
                        ElementId symbolId = ibTypes[wId].symbol;
                        BeamType specBt = ibTypes[wId];
                        String value1 = specBt.height1.ToString();
                        // Unless the dialog asks for them, beams whose type height is 50 or 0 are
                        // left out.
                        if (!dtrDlg.drawSuspirous && (value1 == "50" || value1 == "0"))
                        {
                            continue;
                        }

                        String mTempS = mXItem.GetAttribute("Up");
                        // Up times 1000 gives millimetres, and the dialog's beam offset in
                        // millimetres is added. For example, Up 0.1 with offset 0 lifts the beam
                        // 100 mm, about 0.328 feet.
                        double mOffSetZ = double.Parse(mTempS) * 1000 / 304.8 + dtrDlg.beamOffSet / 304.8;
                        XYZ offSet1 = new XYZ(0, 0, mOffSetZ);

                        // Beam ends are placed at the top level's elevation before the Up offset
                        // is added.
                        spoint = spoint + new XYZ(0, 0, dtrDlg.mTopLevel.Elevation);
                        epoint = epoint + new XYZ(0, 0, dtrDlg.mTopLevel.Elevation);

                        try
                        {
                            fstc = VerTools.GetElement(curDoc, symbolId) as FamilySymbol;
                        }
                        catch (System.Exception)
                        {
                            resultReport.Add("找不到矩形梁族类型. 梁在DWG 中的坐标：起点:"
                                + mXItem.GetAttribute("SPt") + "终点：" + mXItem.GetAttribute("EPt")
                                + "\r\n");
                            continue;
                        }
                        // Shape 1 makes a straight beam; Shape 0 makes an arc through MPt, lifted
                        // by the same level elevation and offset.
                        String shapeType = mXItem.GetAttribute("Shape");
                        XYZ curCenPt = null;
                        Curve beamCurve = null;
                        if (shapeType == "1")
                        {
                            Line line1 = VerTools.CreateLineBound(uidoc.Application.Create,
                                spoint + offSet1, epoint + offSet1);
                            beamCurve = line1;
                        }
                        else if (shapeType == "0")
                        {
                            newKey = mXItem.GetAttribute("MPt");
                            curCenPt = ConvertStringToPoint(newKey, mShift, mInsert);
                            curCenPt = curCenPt + new XYZ(0, 0, dtrDlg.mTopLevel.Elevation);
                            Arc arc1 = VerTools.CreateArc(uidoc.Application.Create, spoint + offSet1, epoint + offSet1,
                                curCenPt + offSet1);
                            beamCurve = arc1;
                        }

                        fstc.Activate();   // 2016起族类型要先激活才能放置
                        // Beams are placed on the top level as structural beams.
                        FamilyInstance column2 = curDoc.Create.NewFamilyInstance(beamCurve, fstc, dtrDlg.mTopLevel,
                            Autodesk.Revit.DB.Structure.StructuralType.Beam);
                        //如果梁是虚梁
                        double value = double.Parse(value1);
                        String markLabel = mXItem.GetAttribute("Label");
                        bool mRed = false;
                        // A marker is drawn for beams with no label, with height 50, or with a
                        // label starting with 未.
                        if (markLabel.Length == 0)
                        {
                            mRed = true;
                        }
                        else if (Math.Abs(value - 50) < 0.1 || markLabel.Substring(0, 1) == "未")
                        {
                            mRed = true;
                        }
                        if (mRed)
                        {
                            Plane neededPlane1 = null;
                            if (shapeType == "1")
                            {
                                // The marker is centered at the plan midpoint for straight beams,
                                // or at MPt (with the level elevation added) for curved ones.
                                neededPlane1 = new Plane(new XYZ(0, 0, 1), new XYZ((spoint.X + epoint.X) * 0.5, (spoint.Y + epoint.Y) * 0.5, 0));
                            }
                            else if (shapeType == "0")
                            {
                                neededPlane1 = new Plane(new XYZ(0, 0, 1), curCenPt);
                            }
                            // A circle of 1.5 feet radius, drawn from 0 to 6.28 radians in the
                            // chosen plan. Any failure while drawing it is ignored.
                            Arc newArc111 = VerTools.CreateArc(uidoc.Application.Create, neededPlane1, 1.5, 0, 6.28);
                            try
                            {

                                if (mPlanView != null)
                                {
                                    DetailCurve dc1 = curDoc.Create.NewDetailCurve(mPlanView, newArc111);
                                    dc1.LineStyle = mGraphicsStyle;
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        // 构件编号 receives the beam type's label when the instance exposes that
                        // parameter.
                        Parameter annParam1 = VerTools.GetParameterByName(column2, "构件编号");
                        if (annParam1 != null)
                        {
                            annParam1.Set(specBt.label);
                        }
                        Parameter materialParam1 = VerTools.GetParameterByName(column2, "混凝土等级");
                        if (materialParam1 != null)
                        {
                            // Labels containing KL take the dialog's KL concrete grade; all other
                            // labels take the LL grade.
                            if (specBt.label.IndexOf("KL") >= 0)
                            {
                                materialParam1.Set(dtrDlg.beamKLMaterial);
                            }
                            else
                            {
                                materialParam1.Set(dtrDlg.beamLLMaterial);
                            }
                        }
                    }
                }

                List<ElementId> addIdCol = new List<ElementId>();
                // Beam annotation from the file: lines drawn in the BrirodorBeamLineMark style and
                // text notes in the GLS梁标注 text type, both placed in a plan chosen the same way as
                // for the markers.
                if (dtrDlg.drawShowBeamInfo)
                {
                    XmlNode lineTextPart = mXDoc.SelectSingleNode("Model/BeamTextLines");
                    ViewPlan mPlanView = null;
                    FilteredElementCollector viewCol = new FilteredElementCollector(curDoc);
                    viewCol.OfClass(typeof(ViewPlan));
                    ViewPlan basicPlan = null;
                    foreach (Element elem in viewCol)
                    {
                        ViewPlan vp1 = elem as ViewPlan;
                        if (vp1 != null && vp1.GenLevel != null && vp1.GenLevel.Id.IntegerValue == dtrDlg.mTopLevel.Id.IntegerValue)
                        {
                            ViewFamilyType vft1 = VerTools.GetElement(curDoc, vp1.GetTypeId()) as ViewFamilyType;
                            if (vft1.ViewFamily != ViewFamily.StructuralPlan && vft1.ViewFamily != ViewFamily.FloorPlan)
                            {
                                break;
                            }
                            basicPlan = vp1;
                            Category lineCategory2 = curDoc.Settings.Categories[BuiltInCategory.OST_StructuralFraming];
                            bool visible1 = vp1.GetVisibility(lineCategory2);
                            if (!visible1)
                            {
                                break;
                            }
                            mPlanView = vp1;
                            break;
                        }
                    }
                    if (mPlanView == null)
                    {
                        mPlanView = basicPlan;
                    }
                    if (lineTextPart != null)
                    {
                        // The BrirodorBeamLineMark style is found, or created with a green line
                        // color, in the same way as the red marker style.
                        FilteredElementCollector tmp1 = new FilteredElementCollector(curDoc);
                        GraphicsStyle g1 = null;
                        tmp1.OfClass(typeof(GraphicsStyle));
                        foreach (Element tk1 in tmp1)
                        {
                            if (tk1.Name == "BrirodorBeamLineMark")
                            {
                                g1 = tk1 as GraphicsStyle;
                                break;
                            }
                        }
                        if (g1 == null)
                        {
                            Category lineCategory2 = curDoc.Settings.Categories[BuiltInCategory.OST_Lines];
                            Category addLines2 = curDoc.Settings.Categories.NewSubcategory(lineCategory2, "BrirodorBeamLineMark");
                            addLines2.LineColor = new Autodesk.Revit.DB.Color(0, 255, 0);
                            FilteredElementCollector collector011 = new FilteredElementCollector(curDoc);
                            collector011.OfClass(typeof(GraphicsStyle));
                            foreach (Element elem in collector011)
                            {
                                if (elem.Name == "BrirodorBeamLineMark")
                                {
                                    g1 = elem as GraphicsStyle;
                                    break;
                                }
                            }
                        }

                        cometries = lineTextPart.ChildNodes.Cast<XmlNode>().ToList();
                        foreach (XmlNode item in cometries)
                        {
                            mXItem = (XmlElement)item;
                            newKey = mXItem.GetAttribute("SPt");
                            XYZ spoint = ConvertStringToPoint(newKey, mShift, mInsert);
                            String s2 = mXItem.GetAttribute("EPt");
                            XYZ epoint = ConvertStringToPoint(s2, mShift, mInsert);
                            // Annotation lines use the converted points as they are, without the
                            // level elevation.
                            Line line1 = VerTools.CreateLineBound(uidoc.Application.Create,
                                spoint, epoint);
                            if (mPlanView != null)
                            {
                                DetailCurve dc1 = curDoc.Create.NewDetailCurve(mPlanView, line1);
                                dc1.LineStyle = g1;
                                addIdCol.Add(dc1.Id);
                            }
                        }
                    }
                    XmlNode textPart = mXDoc.SelectSingleNode("Model/BeamTexts");
                    FilteredElementCollector tstCollector = new FilteredElementCollector(curDoc);
                    tstCollector.OfClass(typeof(TextNoteType));
                    TextNoteType tstAType1 = null;
                    TextNoteType tstGoal = null;
                    String tstType1 = "GLS梁标注";
                    // tstAType1 is the first text note type met; tstGoal is the one named GLS梁标注,
                    // if any.
                    foreach (Element elem in tstCollector)
                    {
                        if (tstAType1 == null) { tstAType1 = elem as TextNoteType; }
                        if (elem.Name == tstType1)
                        {
                            tstGoal = elem as TextNoteType;
                        }
                    }

                    if (tstGoal == null)
                    {
                        // When GLS梁标注 is missing, it is copied from the first text type found and
                        // given fixed border, background and size values.
                        tstGoal = tstAType1.Duplicate(tstType1) as TextNoteType;
                        Parameter aP1 = tstGoal.get_Parameter(BuiltInParameter.TEXT_BORDER_WIDTH);
                        double ff1 = 2.5 / 304.8;
                        aP1.Set(ff1);

                        Parameter aP2 = tstGoal.get_Parameter(BuiltInParameter.TEXT_BACKGROUND);
                        ff1 = 0.1 / 304.8;
                        aP2.Set(ff1);

                        Parameter aP3 = tstGoal.get_Parameter(BuiltInParameter.TEXT_SIZE);
                        ff1 = 7.0 / 10.0;
                        aP3.Set(ff1);
                    }

                    if (textPart != null)
                    {
                        cometries = textPart.ChildNodes.Cast<XmlNode>().ToList();
                        foreach (XmlNode item in cometries)
                        {
                            mXItem = (XmlElement)item;
                            newKey = mXItem.GetAttribute("Pos");
                            XYZ pos = ConvertStringToPoint(newKey, mShift, mInsert);

                            String displayText = mXItem.GetAttribute("Text");
                            double displayAngle = double.Parse(mXItem.GetAttribute("Angle"));
                            // Angle is in radians. The text's base direction follows it in plan,
                            // and its up direction is Z.
                            XYZ xDir = new XYZ(Math.Cos(displayAngle), Math.Sin(displayAngle), 0);
                            XYZ yDir = new XYZ(0, 0, 1);
                            if (mPlanView != null)
                            {
                                TextNote tn1 = curDoc.Create.NewTextNote(mPlanView, pos, xDir, yDir, 1, TextAlignFlags.TEF_ALIGN_CENTER | TextAlignFlags.TEF_ALIGN_MIDDLE
                                    , displayText);
                                // The note width is half a foot per character of text.
                                tn1.Width = displayText.Length * 0.5;
                                if (tstGoal != null)
                                {
                                    tn1.TextNoteType = tstGoal;
                                }
                                addIdCol.Add(tn1.Id);
                            }
                        }
                    }
                }
            }


            // Rooms are placed on the bottom level. A tag is added only when both a room tag type
            // and a floor plan on that level exist.
            if (dtrDlg.drawRoom)
            {
                FilteredElementCollector ColTemp = new FilteredElementCollector(curDoc);
                ColTemp.OfCategory(BuiltInCategory.OST_RoomTags);
                ViewPlan roomTagView = null;
                RoomTagType mRoomTagType = null;
                foreach (Element elem10 in ColTemp)
                {
                    // The first element in the room-tag category that is a RoomTagType is taken.
                    mRoomTagType = elem10 as RoomTagType;
                    if (mRoomTagType != null)
                    {
                        break;
                    }
                }
                FilteredElementCollector roomTagCol1 = new FilteredElementCollector(curDoc);
                roomTagCol1.OfClass(typeof(ViewPlan));
                // The tag view is the first floor plan whose level is the bottom level.
                foreach (Element elem15 in roomTagCol1)
                {
                    ViewPlan vp1 = elem15 as ViewPlan;
                    if (vp1.ViewType == ViewType.FloorPlan)
                    {
                        if (vp1 != null && vp1.GenLevel != null && vp1.GenLevel.Id.IntegerValue == dtrDlg.mBottomLevel.Id.IntegerValue)
                        {
                            roomTagView = vp1;
                            break;
                        }
                    }
                }

                XmlNode roomPart = mXDoc.SelectSingleNode("Model/Rooms");
                if (roomPart != null)
                {
                    cometries = roomPart.ChildNodes.Cast<XmlNode>().ToList();
                    foreach (XmlNode item in cometries)
                    {
                        mXItem = (XmlElement)item;
                        String roomText = mXItem.GetAttribute("Text");
                        newKey = mXItem.GetAttribute("Pos");

                        XYZ pos = ConvertStringToPoint(newKey, mShift, mInsert);
                        UV p2t = new UV(pos.X, pos.Y);
                        // Each room is created at its plan point on the bottom level and named
                        // from its Text attribute.
                        Room rm = curDoc.Create.NewRoom(dtrDlg.mBottomLevel, p2t);
                        rm.get_Parameter(BuiltInParameter.ROOM_NAME).Set(roomText);
                        if (roomTagView != null && mRoomTagType != null)
                        {
                            VerTools.NewRoomTag(curDoc.Create, rm, p2t, roomTagView);
                        }
                    }
                }
            }
            // Doors and windows need the walls made in this run, so they are placed only when both
            // options are chosen.
            if (dtrDlg.drawWindowDoor && dtrDlg.drawWall)
            {
                //开始插入门窗
                XmlNode openParts = mXDoc.SelectSingleNode("Model/Openings");
                if (openParts != null)
                {
                    cometries = openParts.ChildNodes.Cast<XmlNode>().ToList();
                    foreach (XmlNode item in cometries)
                    {
                        mXItem = (XmlElement)item;
                        String openningType = mXItem.GetAttribute("Type");
                        FamilySymbol fs = null;
                        if (openningType == "W" || openningType == "D" ||
                            openningType == "D2")
                        {
                            WindowType wti = null;
                            if (openningType == "W")
                            {
                                int windowTypeIndex = int.Parse(mXItem.GetAttribute("TypeIndex"));

                                // Window and door types are found by their Index attribute, not by
                                // position.
                                foreach (WindowType wt in iHWTypes)
                                {
                                    if (wt.index == windowTypeIndex)
                                    {
                                        wti = wt;
                                        fs = VerTools.GetElement(curDoc, wt.symbol) as FamilySymbol;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                int doorTypeIndex = int.Parse(mXItem.GetAttribute("TypeIndex"));

                                foreach (DoorType wt111 in iHDTypes)
                                {
                                    if (wt111.index == doorTypeIndex)
                                    {
                                        fs = VerTools.GetElement(curDoc, wt111.symbol) as FamilySymbol;
                                        break;
                                    }
                                }
                            }
                            // Sill is given in millimetres.
                            double offSet1 = double.Parse(mXItem.GetAttribute("Sill")) / 304.8;
                            String s2 = mXItem.GetAttribute("Pos");
                            XYZ openPos = ConvertStringToPoint(s2, mShift, mInsert);
                            s2 = mXItem.GetAttribute("OpenDir");

                            XYZ openDir = ConvertStringToPoint(s2, mShift, mInsert);
                            Wall hosteWall = null;
                            ElementId hostId = null;

                            s2 = mXItem.GetAttribute("HostId");
                            s2 = s2.Trim();
                            String mOList = s2;
                            String handleS = mXItem.GetAttribute("Handle");

                            hostId = ElementId.InvalidElementId;
                            // A HostId other than empty or 0 finds the wall from the wall step.
                            // Otherwise the opening wall recorded for this Handle is used. Without
                            // a host the opening is reported and skipped.
                            if (s2 != "" && s2 != "0")
                            {
                                foreach (WallMapping aw in walllMaps)
                                {
                                    if (aw.dwgId.Equals(s2))
                                    {
                                        hostId = aw.rvtId;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                s2 = mXItem.GetAttribute("Handle");
                                foreach (WallOpenMapping wom in wallOpens)
                                {
                                    if (wom.openingId.Equals(s2))
                                    {
                                        hostId = wom.wallId;
                                        break;
                                    }
                                }
                            }
                            if ((hostId != ElementId.InvalidElementId) && hostId != null)
                            {
                                hosteWall = VerTools.GetElement(curDoc, hostId) as Wall;
                            }
                            else
                            {
                                resultReport.Add("门窗对象找不到主体：Host Id " + mOList + " 门窗本身的句柄是 :" + handleS + "不创建此门窗\r\n");
                                continue;
                            }
                            fs.Activate();   // 2016起族类型要先激活才能放置
                            // The instance is placed at Pos in the host wall on the bottom level
                            // as non-structural; its sill is set right after.
                            FamilyInstance simPenetrateCase1 = curDoc.Create.NewFamilyInstance(
                              openPos, fs, hosteWall
                              , dtrDlg.mBottomLevel, StructuralType.NonStructural);
                            if (openningType == "W")
                            {
                                bool isValid = false;
                                // Windows take the sill from their type when that value is above
                                // -0.1, and from the opening's Sill attribute otherwise.
                                if ((wti != null) && (wti.sill > -0.1))
                                {
                                    isValid = true;
                                    simPenetrateCase1.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set( wti.sill/304.8);
                                }
                                if (!isValid)
                                {
                                    simPenetrateCase1.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(offSet1);
                                }
                            }
                            else
                            {
                                simPenetrateCase1.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(offSet1);
                            }


                            s2 = mXItem.GetAttribute("OpeningPt1");

                            XYZ pt1 = ConvertStringToPoint(s2, mShift, mInsert);
                            s2 = mXItem.GetAttribute("OpeningPt2");

                            XYZ pt2 = ConvertStringToPoint(s2, mShift, mInsert);
                            XYZ ptDiff = pt2 - pt1;

                            // DoorHand is false when the open-direction point is nearer
                            // OpeningPt1. DoorFaceFlipped is the sign of the plan cross product of
                            // the opening vector with the direction to that point. For example,
                            // with pt1 (0,0), pt2 (1,0) and OpenDir (0.2,0.5), Z = 1×0.5 − 0 = 0.5
                            // > 0, so DoorFaceFlipped is true. OpenDir is 0.54 from pt1 and 0.94
                            // from pt2, so DoorHand is false.
                            bool DoorHand = true;
                            bool DoorFaceFlipped = true;
                            if (openDir.DistanceTo(pt1) < openDir.DistanceTo(pt2)) //true means the start point is nearer to open dir then the end
                            {
                                DoorHand = false;
                            }
                            else
                            {
                                DoorHand = true;
                            }
                            if (((ptDiff.CrossProduct(openDir - pt1)).Z > 0))
                            {
                                DoorFaceFlipped = true;
                            }
                            else
                            {
                                DoorFaceFlipped = false;
                            }

                            Boolean matchDirection = true;

                            // Straight and arc hosts use different tests for whether the opening
                            // runs along the wall.
                            Curve theCurve = (hosteWall.Location as LocationCurve).Curve;
                            if (theCurve is Line)
                            {
                                XYZ lineS = VerTools.GetCurveEndPoint(theCurve, 0);
                                XYZ lineE = VerTools.GetCurveEndPoint(theCurve, 1);
                                XYZ curveDir = lineE - lineS;
                                // The opening matches the wall when its vector is within 0.05
                                // radians of the wall's start-to-end direction.
                                if (ptDiff.AngleTo(curveDir) > 0.05)
                                {
                                    matchDirection = false;
                                }
                                else
                                {
                                    matchDirection = true;
                                }

                                try
                                {
                                    // Flips happen only when the wall direction crossed with its
                                    // orientation points up, and only while the instance is not
                                    // already flipped that way. Both hand branches flip exactly
                                    // when DoorHand is false; facing flips when DoorFaceFlipped
                                    // differs from matchDirection.
                                    if (curveDir.CrossProduct(hosteWall.Orientation).Z > 0)
                                    {
                                        if (simPenetrateCase1.HandFlipped != true)
                                        {
                                            if (matchDirection == true)
                                            {
                                                if (DoorHand != true)
                                                {
                                                    simPenetrateCase1.flipHand();
                                                }
                                            }
                                            else if (DoorHand == false)
                                            {
                                                simPenetrateCase1.flipHand();
                                            }
                                        }
                                        if (simPenetrateCase1.FacingFlipped != true)
                                        {
                                            if (matchDirection == true)
                                            {
                                                if (DoorFaceFlipped != true)
                                                {
                                                    simPenetrateCase1.flipFacing();
                                                }
                                            }
                                            else if (DoorFaceFlipped == true)
                                            {
                                                simPenetrateCase1.flipFacing();
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception e1)
                                {
                                    // Errors while flipping are logged, and the opening stays as
                                    // placed.
                                    resultReport.Add("调整直线墙上门窗方向发生错误:" + e1.Message + "问题仅导致门窗的开启方向和铰链方向可能不正确DWG中门窗句柄 = " + handleS + "\r\n");
                                }
                            }
                            else
                            {
                                XYZ lineDir = null;
                                try
                                {
                                    lineDir = hosteWall.Orientation;
                                }
                                catch (System.Exception e2)
                                {
                                    resultReport.Add("调整弧形墙上门窗方向发生错误:" + e2.Message + "问题仅导致门窗的开启方向和铰链方向可能不正确DWG中门窗句柄 = " + handleS + "\r\n");
                                    continue;
                                }
                                Boolean isCenterPoint = true;
                                Arc wll = (hosteWall.Location as LocationCurve).Curve as Arc;
                                XYZ wllCenter = wll.Center;
                                XYZ wllStart = VerTools.GetCurveEndPoint(wll, 0);
                                XYZ oripntToWllCener = wllCenter - wllStart;

                                // For arc walls, isCenterPoint tells whether the wall orientation
                                // points toward the arc center from the start point. The radial
                                // vector at the opening is set to match, and its cross product
                                // with Z gives the tangent that is compared with the opening
                                // vector.
                                if (lineDir.AngleTo(oripntToWllCener) < 0.1)
                                {
                                    isCenterPoint = true;
                                }
                                else
                                {
                                    isCenterPoint = false;
                                }


                                XYZ doorToWalCenter = null;

                                XYZ doorNormal = null;

                                if (isCenterPoint)
                                {
                                    doorToWalCenter = wllCenter - openPos;
                                }
                                else
                                {
                                    doorToWalCenter = openPos - wllCenter;
                                }

                                doorNormal = doorToWalCenter.CrossProduct(new XYZ(0, 0, 1));

                                if (ptDiff.AngleTo(doorNormal) > 0.05)
                                {
                                    matchDirection = false;
                                }
                                else
                                {
                                    matchDirection = true;
                                }

                                // The same flip rules as on straight walls, applied without the
                                // orientation gate or the checks for an existing flip.
                                if (matchDirection == true)
                                {
                                    if (DoorHand != true)
                                    {
                                        simPenetrateCase1.flipHand();
                                    }
                                }
                                else if (DoorHand == false)
                                {
                                    simPenetrateCase1.flipHand();
                                }

                                if ((ptDiff.CrossProduct(openDir - pt1)).Z > 0)
                                {
                                    DoorFaceFlipped = true;
                                }
                                else
                                {
                                    DoorFaceFlipped = false;
                                }

                                if (matchDirection == true)
                                {
                                    if (DoorFaceFlipped != true)
                                    {
                                        simPenetrateCase1.flipFacing();
                                    }
                                }
                                else if (DoorFaceFlipped == true)
                                {
                                    simPenetrateCase1.flipFacing();
                                }
                            }
                        }
                        else if (openningType == "DW")
                        {
                            // Door-window openings are placed at DoorPos with DoorSill. If the
                            // host lookup fails, the opening is skipped without a report.
                            int wTIndex = int.Parse(mXItem.GetAttribute("TypeIndex"));

                            foreach (DoorWindowType wt in iHDWTypes)
                            {
                                if (wt.index == wTIndex)
                                {
                                    fs = VerTools.GetElement(curDoc, wt.symbol) as FamilySymbol;
                                    break;
                                }
                            }

                            double offSet2 = double.Parse(mXItem.GetAttribute("WinSill"));

                            double offSet1 = double.Parse(mXItem.GetAttribute("DoorSill")) / 304.8;
                            String s2 = mXItem.GetAttribute("DoorPos");
                            XYZ openPos = ConvertStringToPoint(s2, mShift, mInsert);
                            s2 = mXItem.GetAttribute("OpenDir");

                            XYZ openDir = ConvertStringToPoint(s2, mShift, mInsert);

                            Wall hosteWall = null;
                            ElementId hostId = null;
                            s2 = mXItem.GetAttribute("HostId");
                            s2 = s2.Trim();
                            // The host lookup follows the door rule: HostId through walllMaps,
                            // otherwise Handle through wallOpens.
                            if (s2 != "" && s2 != "0")
                            {
                                foreach (WallMapping aw in walllMaps)
                                {
                                    if (aw.dwgId.Equals(s2))
                                    {
                                        hostId = aw.rvtId;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                s2 = mXItem.GetAttribute("Handle");
                                foreach (WallOpenMapping wom in wallOpens)
                                {
                                    if (wom.openingId.Equals(s2))
                                    {
                                        hostId = wom.wallId;
                                        break;
                                    }
                                }
                            }
                            try
                            {
                                hosteWall = VerTools.GetElement(curDoc, hostId) as Wall;
                            }
                            catch (System.Exception)
                            {
                                continue;
                            }

                            fs.Activate();   // 2016起族类型要先激活才能放置
                            FamilyInstance simPenetrateCase1 = curDoc.Create.NewFamilyInstance(
                              openPos, fs, hosteWall
                              , dtrDlg.mBottomLevel, StructuralType.NonStructural);

                            // Door-window instances take DoorSill as their sill height.
                            simPenetrateCase1.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(offSet1);

                            s2 = mXItem.GetAttribute("OpeningPt1");

                            XYZ pt1 = ConvertStringToPoint(s2, mShift, mInsert);
                            s2 = mXItem.GetAttribute("OpeningPt2");

                            XYZ pt2 = ConvertStringToPoint(s2, mShift, mInsert);
                            XYZ ptDiff = pt2 - pt1;

                            bool DoorHand = true;
                            bool DoorFaceFlipped = true;
                            if (openDir.DistanceTo(pt1) < openDir.DistanceTo(pt2)) //true means the start point is nearer to open dir then the end
                            {
                                DoorHand = false;
                            }
                            else
                            {
                                DoorHand = true;
                            }
                            if (((ptDiff.CrossProduct(openDir - pt1)).Z > 0))
                            {
                                DoorFaceFlipped = true;
                            }
                            else
                            {
                                DoorFaceFlipped = false;
                            }

                            Boolean matchDirection = true;

                            Curve theCurve = (hosteWall.Location as LocationCurve).Curve;
                            // Straight hosts use the door flip rules, without the orientation gate
                            // or the checks for an existing flip.
                            if (theCurve is Line)
                            {
                                XYZ lineS = VerTools.GetCurveEndPoint(theCurve, 0);
                                XYZ lineE = VerTools.GetCurveEndPoint(theCurve, 1);
                                XYZ curveDir = lineE - lineS;
                                if (ptDiff.AngleTo(curveDir) > 0.05)
                                {
                                    matchDirection = false;
                                }
                                else
                                {
                                    matchDirection = true;
                                }

                                bool handFlipped = false;
                                if (matchDirection == true)
                                {
                                    if (DoorHand != true)
                                    {
                                        simPenetrateCase1.flipHand();
                                        handFlipped = true;
                                    }
                                }
                                else if (DoorHand == false)
                                {
                                    simPenetrateCase1.flipHand();
                                    handFlipped = true;
                                }

                                if (handFlipped)
                                {
                                    FamilySymbol fs222 = GetExistingType(fs, fs.Name + " 右");
                                    if (fs222 == null)
                                    {
                                        fs222 = fs.Duplicate(fs.Name + " 右") as FamilySymbol;
                                    }
                                }

                                if (matchDirection == true)
                                {
                                    if (DoorFaceFlipped != true)
                                    {
                                        simPenetrateCase1.flipFacing();
                                    }
                                }
                                else if (DoorFaceFlipped == true)
                                {
                                    simPenetrateCase1.flipFacing();
                                }
                            }
                            else
                            {
                                // For arc hosts, a failed Orientation read skips the rest of this
                                // opening and leaves the instance as placed.
                                XYZ lineDir = null;
                                try
                                {
                                    lineDir = hosteWall.Orientation;
                                }
                                catch (System.Exception)
                                {

                                    continue;
                                }
                                Boolean isCenterPoint = true;
                                Arc wll = (hosteWall.Location as LocationCurve).Curve as Arc;
                                XYZ wllCenter = wll.Center;
                                XYZ wllStart = VerTools.GetCurveEndPoint(wll, 0);
                                XYZ oripntToWllCener = wllCenter - wllStart;

                                if (lineDir.AngleTo(oripntToWllCener) < 0.1)
                                {
                                    isCenterPoint = true;
                                }
                                else
                                {
                                    isCenterPoint = false;
                                }


                                XYZ doorToWalCenter = null;

                                XYZ doorNormal = null;

                                if (isCenterPoint)
                                {
                                    doorToWalCenter = wllCenter - openPos;
                                }
                                else
                                {
                                    doorToWalCenter = openPos - wllCenter;
                                }

                                doorNormal = doorToWalCenter.CrossProduct(new XYZ(0, 0, 1));

                                if (ptDiff.AngleTo(doorNormal) > 0.05)
                                {
                                    matchDirection = false;
                                }
                                else
                                {
                                    matchDirection = true;
                                }

                                if (matchDirection == true)
                                {
                                    if (DoorHand != true)
                                    {
                                        simPenetrateCase1.flipHand();
                                    }
                                }
                                else if (DoorHand == false)
                                {
                                    simPenetrateCase1.flipHand();
                                }

                                if ((ptDiff.CrossProduct(openDir - pt1)).Z > 0)
                                {
                                    DoorFaceFlipped = true;
                                }
                                else
                                {
                                    DoorFaceFlipped = false;
                                }

                                if (matchDirection == true)
                                {
                                    if (DoorFaceFlipped != true)
                                    {
                                        simPenetrateCase1.flipFacing();
                                    }
                                }
                                else if (DoorFaceFlipped == true)
                                {
                                    simPenetrateCase1.flipFacing();
                                }
                            }
                        }

                    }
                }
            }
            // Commits the whole build in one step.
            reTransaction.Commit();
        }
        catch (System.Exception e1)
        {
            // A failure anywhere in the build still commits the work done so far, and the message
            // is logged as an issue.
            reTransaction.Commit();
            resultReport.Add("发生这个错误：" + e1.Message + "转换模型结束\r\n");
        }
        // Detached whether or not the build failed.
        uidoc.Application.FailuresProcessing -= new EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs>(MyFailuresProcessing);
        myt1.Stop();
        // Keeps the hh:mm:ss part of the elapsed time; for example, 00:01:23.4567890 becomes
        // 00:01:23.
        string ht12 = myt1.Elapsed.ToString().Substring(0, 8);
        resultReport.Add("本翻模过程共耗时:" + ht12);
        // Three entries are the two header lines plus the timing line. Anything more means issues
        // were logged, so the report is written next to the input file.
        if (resultReport.Count() > 3)
        {
            string pp12 = Path.GetDirectoryName(file) + "\\";
            // The log takes the input file's name without extension plus the 翻模报告.log suffix, and
            // FileMode.Create overwrites an earlier report.
            string ftp123 = Path.GetFileNameWithoutExtension(file) + "翻模报告.log";

            // Written as UTF-8 through a file stream opened for writing.
            System.IO.FileStream fs2 = new System.IO.FileStream(pp12 + ftp123, FileMode.Create, FileAccess.Write);
            System.IO.StreamWriter strW2 = new System.IO.StreamWriter(fs2, System.Text.Encoding.UTF8);
            int count1 = 1;
            int fN123 = 0;
            foreach (String s6 in resultReport)
            {
                // The two header lines and the final timing line are written as they are; every
                // issue between them gets a number, #1, #2 and so on.
                if (fN123 == 0 || fN123 == 1 || fN123 == resultReport.Count() - 1)
                {
                    strW2.Write(s6);
                }
                else
                {
                    strW2.Write("#" + (count1.ToString()) + " " + s6);
                    count1++;
                }
                fN123++;
            }
            strW2.Flush();
            strW2.Close();
            // Answering Yes opens the log with the program associated with .log files.
            if (TaskDialog.Show("橄榄山翻模", "翻模结束！\r\n仅耗时：" + ht12 + "。此过程中有些小问题，查看翻模报告吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No) == TaskDialogResult.Yes)
            {
                System.Diagnostics.Process.Start(pp12 + ftp123);
            }
        }
        else
        {
            // With no issues logged, only a success message with the elapsed time is shown.
            TaskDialog.Show("橄榄山快模-翻模", "祝贺，翻模成功!\r\n仅耗时：" + ht12);
        }
        return Result.Succeeded;
    }
}
