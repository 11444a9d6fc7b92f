/*
 * Rebuilds a sprinkler piping network in the active Revit document as pipes, vertical hanger
 * pipes, sprinkler heads and fittings, reading it from an XML intermediate file exported from a
 * DWG drawing. Execute may show a help reminder, checks the licence and then hands off to Import.
 * Import validates the file, records save-status markers in project info and in SaveDetectTool's
 * collections, asks for layout options and an insertion point, then creates everything inside one
 * manual transaction. The fitting helpers realign branch pipes in the model and rotate the stored
 * PLPipe coordinates of their descendants so later records line up. Problems are gathered in
 * resultReport and written to a log beside the input file after the commit.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


#endregion

namespace NorviRen
{
    /// <summary>
    /// Manual transaction mode means the command owns its transaction: Import starts one, rolls it
    /// back on every Cancelled return after the start, and commits it only after all pipe trees are
    /// processed.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]

    /// <summary>
    /// DWT含管涵喷洒绘制成线模型
    /// </summary>
    public class SprinklerPipeImportCommand : IExternalCommand
    {
        /// <summary>
        /// Report lines for one import, rebuilt by each Import call. Entries 0 and 1 are a header,
        /// the last one is the elapsed time, and anything in between is a problem line, numbered
        /// only when written to the log.
        /// </summary>
        private List<string> resultReport;


        /// <summary>
        /// Entry point called by Revit. The result is Cancelled when a help link is chosen, Failed
        /// when the tutorial PDF is missing, Cancelled when the licence check fails, and otherwise
        /// whatever Import returns.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            //加载翻模前先提示
            string loadpath;
            string parentPath;
            string starttip;
            TaskDialog startdlg;
            TaskDialogResult mResult;

            // loadpath is the add-in assembly's folder and parentPath the folder above it, where
            // the Help folder is looked for; an assembly in R\Bin gives loadpath R\Bin and
            // parentPath R.
            loadpath = Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location);
            parentPath = Path.GetDirectoryName(loadpath);

            // The reminder appears only while the stored value equals "1", which is also the
            // default when nothing was saved yet; writing "0" suppresses it on later runs.
            starttip = OTSetting.Read("ProHelpReminder", "RemindNextTime", "1", 10);
            if (starttip == "1")
            {
                startdlg = new TaskDialog("BIM自动翻模指南");
                startdlg.MainInstruction = "BIM自动翻模功能读取施工图DWG中建筑信息，几分钟内全自动创建BIM模型";
                startdlg.MainContent = "\r\n先在AutoCAD里面用蓝桥的导出数据命令将施工图DWG的信息导出，\r\n再在Revit里用建筑翻模等命令将上面导出的中间文件转换成Revit模型\r\n\r\n点击下述按钮快速获取BIM自动翻模的各种帮助";
                // Ids 1001 to 1003 are the values of CommandLink1 to CommandLink3, which is why
                // the dialog result is later compared against those members.
                startdlg.AddCommandLink((TaskDialogCommandLinkId)1001, "BIM自动翻模从入门到精通");
                startdlg.AddCommandLink((TaskDialogCommandLinkId)1002, "看自动翻模教程文档");
                startdlg.AddCommandLink((TaskDialogCommandLinkId)1003, "已经学会，继续翻模");

                startdlg.VerificationText = "明白了，请勿再显示";

                mResult = startdlg.Show();
                // The checkbox is honoured whichever way the dialog was closed, so it is read
                // before the clicked link is examined.
                if (startdlg.WasVerificationChecked())
                {
                    OTSetting.Write("ProHelpReminder", "RemindNextTime", "0");
                }

                // The first two links only open help material and end the command as Cancelled
                // without touching the document.
                if ((int)TaskDialogResult.CommandLink1 == (int)mResult)
                {
                    // Starting a process whose FileName is a web address lets the shell open it in
                    // the default browser.
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo.FileName = "http://www.bluebridge.example/index.aspx?q=/content/article/51";
                    proc.Start();
                    return Result.Cancelled;
                }
                else if ((int)TaskDialogResult.CommandLink2 == (int)mResult)
                {
                    // The tutorial PDF is expected in a Help folder next to the add-in's own
                    // folder; if the file is absent the user is told and the command fails instead
                    // of going on to the import.
                    string strPath = parentPath + @"\Help\蓝桥快模教程.pdf";

                    if (strPath == null || !System.IO.File.Exists(strPath))
                    {
                        TaskDialog.Show("蓝桥快模", "未找到族文件夹 Help文件夹下的教程PDF文件");
                        return Result.Failed;
                    }

                    System.Diagnostics.Process.Start(strPath);
                    return Result.Cancelled;
                }
                else if ((int)TaskDialogResult.CommandLink3 == (int)mResult)
                {
                    // The third link also switches the reminder off, then falls through to the
                    // licence check and the import.
                    OTSetting.Write("ProHelpReminder", "RemindNextTime", "0");
                }
            }


            // Without a licence the command ends quietly as Cancelled; Import is reached only
            // after this check passes.
            if (!License.HaveLicense())
            {
                return Result.Cancelled;
            }
            return Import(commandData, ref messages);
        }

        /// <summary>
        /// 授权检测之后：选择喷淋中间文件，按其中的管道树生成管道、喷头和管件，写翻模报告
        /// </summary>
        internal Result Import(ExternalCommandData commandData, ref string messages)
        {
            // Read XML file
            UIApplication uiapp = commandData.Application;
            // All model changes below go into this document. ExtensibleTools.appGuid is set here,
            // before any ExtensibleTools method is called at the end of the import.
            Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;
            ExtensibleTools.appGuid = commandData.Application.ActiveAddInId.GetGUID();
            //获取 【坐标】 文件夹中，最后打开的文件路径
            //读取【cmd001Path】中保存的内容
            string cmd001Path = OTSetting.Read("PipeToRevit", "cmd001Path", "c:\\", 2048);
            // The dialog opens in the folder remembered from the last import, defaulting to the C
            // drive root; the chosen folder is saved again right after a file is picked, so the
            // next run starts there.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                InitialDirectory = cmd001Path,
                Filter = "蓝桥喷淋中间文件(*.BrirodorW)|*.Glsw",
                RestoreDirectory = true
            };
            
            // Closing the dialog without a file ends the command before any transaction exists, so
            // nothing needs undoing.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return Result.Cancelled;
            }
            string filePath = openFileDialog.FileName;
            //保存用户选择的路径
            string pathName = System.IO.Path.GetDirectoryName(filePath);
            OTSetting.Write("PipeToRevit", "cmd001Path", pathName);
            bool isValidStateFile = false;//设置文件有效状态判断，初始状态为无效
            var readdoc = new XmlDocument();
            // With XmlResolver set to null the loader does not fetch external DTDs or entities
            // named in the file.
            readdoc.XmlResolver = null;

            var path = filePath;
            try
            {
                // Any exception here, including a file without a Model root (SelectSingleNode then
                // gives null and ChildNodes throws), lands in the catch below and ends the command
                // as Failed.
                readdoc.Load(path);
                var nodesReaddoc = readdoc.SelectSingleNode("Model").ChildNodes;//定义一个名称为nodes的XmlNodeList类的项集
                if (nodesReaddoc != null)
                {
                    var nodeReaddoc = readdoc.SelectSingleNode("Model");
                    // A missing Version attribute leaves isValidStateFile false, so the file is
                    // rejected below.
                    var attributeReaddoc = nodeReaddoc.Attributes["Version"];

                    if (attributeReaddoc != null)
                    {
                        var versionInfoReaddoc = attributeReaddoc.InnerText;
                        var firstLetterReaddoc = versionInfoReaddoc.Substring(0, 1);//第1个字母是产品类型

                        // The file is accepted only when the Version attribute's first character
                        // is F; a Version beginning with A or S is rejected here.
                        if (firstLetterReaddoc == "F")
                        {
                            //是Revit格式的喷淋中间文件
                            isValidStateFile = true;
                        }
                    }
                }

                if (!isValidStateFile)
                {
                    MessageBox.Show("所选择的的*.BrirodorW文件不是一个有效的蓝桥喷淋生的Revit喷淋中间文件");
                    return Result.Failed;
                }
            }
            catch (Exception e)
            {
                // MessageBox.Show takes the text first and the caption second, so the exception
                // message appears as the window title.
                MessageBox.Show("读取蓝桥DWG生Revit模型文件发生错误", e.Message);
                return Result.Failed;
            }
            // Root attributes are read again from the already loaded document; status drives the
            // save-permission checks that follow.
            var nodeInfo = readdoc.SelectSingleNode("Model");
            var versionInfo = nodeInfo.Attributes["Version"].InnerText;
            var saveState = nodeInfo.Attributes["status"].InnerText;

            var firstLetter = versionInfo.Substring(0, 1);//第1个字母是产品类型

            // Becomes true only when the file is an F file and the machine holds the purchased
            // licence; later status checks can clear it, and its final value picks which
            // ExtensibleTools call runs after the trees are built.
            var isRedyByProductFlag = false;
            // 安全检测1，该文件保存机制相关的检测
            var trans = new Transaction(doc);
            {
                // Rollback undoes only document changes made after this start; the SaveDetectTool
                // additions below are not document changes.
                trans.Start("CreatePenLin");
                if (firstLetter == "F")
                {                    
                    //判断购买授权状态
                    if (PurchasedLicense.GetXXP() == false)
                    { 
                        // 购买授权检测
                        TaskDialogResult result = TaskDialog.Show("授权检测", "本机没有消防喷淋翻模功能授权，仍然可以使用喷淋翻模功能。，强烈建议新建一个空白Revit模型来学习或体验自动BIM建模。\r\n使用未授权命令生成的模型文件将无法保存. \r\n可以通过撤销命令(Ctrl+Z)，来撤销本命令的结果实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                        if (result == TaskDialogResult.No)
                        {
                            trans.RollBack();
                            return Result.Cancelled;
                        }
                    }
                    else
                    {
                        isRedyByProductFlag = true;
                    }
                }
                if (isRedyByProductFlag)
                {
                    // status must be exactly nine characters; the digits at offsets 1, 3, 5 and 7
                    // are read. A value with 1, 2, 3 and 6 at those places gives fflag1 = 1,
                    // fflag2 = 2, fflag3 = 3 and sum = 6.
                    if (saveState.Length == 9)
                    {
                        var fflag1 = int.Parse(saveState.Substring(1, 1));
                        var fflag2 = int.Parse(saveState.Substring(3, 1));
                        var fflag3 = int.Parse(saveState.Substring(5, 1));

                        // The check passes when sum equals the three flags added, or added plus
                        // two: with flags 1, 2 and 3 a sum of 6 or 8 passes, any other sum goes to
                        // the warning branch.
                        var sum = int.Parse(saveState.Substring(7, 1));
                        //检测合法性
                        if (((fflag1 + fflag2 + fflag3 + 2) == sum) || ((fflag1 + fflag2 + fflag3) == sum))
                        {
                            //可正常保存
                            if (firstLetter == "F")//要提示用户不能保存
                            {
                                // fflag3 alone decides the outcome: 0, 2, 4 and 6 take the warning
                                // path and clear isRedyByProductFlag if the user continues; 1, 3,
                                // 5 and 7 record status "3"; any other digit records nothing and
                                // keeps the flag true.
                                switch (fflag3)
                                {
                                    case 0://特殊权限
                                    case 2://学校版
                                    case 4://学校版
                                    case 6://企业版
                                        {
                                            TaskDialogResult result = TaskDialog.Show("权限检测", "模型中间数据文件是在没有获得蓝桥快模喷淋翻模授权的计算机上生成的，生成的结果模型无法保存。\r\n可以在有喷淋专业版授权的计算机上导出DWG模型数据来生成可保存的Revit模型，或通过撤销命令(Ctrl+Z)，来撤销本命令实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                                            // No rolls back and cancels the command; Yes records
                                            // status "0" and continues drawing.
                                            if (result == TaskDialogResult.No)
                                            {
                                                trans.RollBack();
                                                return Result.Cancelled;
                                            }
                                            else
                                            {
                                                // Yes writes "0" into project info, appends 0 to
                                                // producerHasLicense and appends this document's
                                                // title to docNamesWithoutLicense.
                                                SharedParameterTool.AddMarkToProjectInfo(doc, "0");//给保存状态赋值
                                                SaveDetectTool.producerHasLicense.Add(0);
                                                SaveDetectTool.docNamesWithoutLicense.Add(doc.Title);

                                                isRedyByProductFlag = false;//因为不能保存，所以后面，喷淋添加特殊数据的代码段也不执行
                                            }
                                        }
                                        break;
                                    case 1://PMEP
                                    case 3://ARCHI
                                    case 5://ARCHI
                                    case 7://工业版
                                        {
                                            //保存时不判断是否有构件源授权信息，而是根据中间文件来设置。

                                            SharedParameterTool.AddMarkToProjectInfo(doc, "3");//给保存状态赋值
                                            // This branch also appends the title to
                                            // docNamesWithoutLicense; what sets it apart from the
                                            // warning cases is the value 3 in producerHasLicense
                                            // and the "3" written to project info.
                                            SaveDetectTool.producerHasLicense.Add(3);
                                            SaveDetectTool.docNamesWithoutLicense.Add(doc.Title);

                                        }
                                        break;
                                    default:
                                        {

                                        }
                                        break;
                                }
                                // The XXP model tag is appended for every status that passed the
                                // sum check, whichever case ran.
                                SaveDetectTool.docNamesWithModelType.Add("XXP");
                            }
                        }
                        else
                        {
                            // A sum matching neither rule is handled like a file from an
                            // unlicensed machine: warn, roll back on No, otherwise record status
                            // "0".
                            TaskDialogResult result = TaskDialog.Show("权限检测", "模型中间数据文件是在没有获得蓝桥快模喷淋翻模授权的计算机上生成的，生成的结果模型无法保存。\r\n可以在有专业版授权的计算机上导出DWG模型数据来生成可保存的Revit模型，或通过撤销命令(Ctrl+Z)，来撤销本命令实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                            if (result == TaskDialogResult.No)
                            {
                                trans.RollBack();
                                return Result.Cancelled;
                            }
                            isRedyByProductFlag = false;//因为不能保存，所以后面，喷淋添加特殊数据的代码段也不执行
                            SharedParameterTool.AddMarkToProjectInfo(doc, "0");//给保存状态赋值
                            SaveDetectTool.producerHasLicense.Add(0);
                            SaveDetectTool.docNamesWithoutLicense.Add(doc.Title);

                            // The model tag follows the first Version letter: A gives ARC, S gives
                            // RST and F gives XXP.
                            if (firstLetter == "A")
                            {
                                SaveDetectTool.docNamesWithModelType.Add("ARC");
                            }
                            else if (firstLetter == "S")
                            {
                                SaveDetectTool.docNamesWithModelType.Add("RST");
                            }
                            else if (firstLetter == "F")
                            {
                                SaveDetectTool.docNamesWithModelType.Add("XXP");
                            }
                        }
                    }
                    else
                    {
                        // A status that is not nine characters long gets the same warning and the
                        // same status "0" handling.
                        TaskDialogResult result = TaskDialog.Show("权限检测", "模型中间数据文件是在没有获得蓝桥快模喷淋翻模授权的计算机上生成的，生成的结果模型无法保存。\r\n可以在有专业版授权的计算机上导出DWG模型数据来生成可保存的Revit模型，或通过撤销命令(Ctrl+Z)，来撤销本命令实现保存功能。\r\n继续吗？", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                        if (result == TaskDialogResult.No)
                        {
                            trans.RollBack();
                            return Result.Cancelled;
                        }
                        isRedyByProductFlag = false;//因为不能保存，所以后面，喷淋添加特殊数据的代码段也不执行
                        SharedParameterTool.AddMarkToProjectInfo(doc, "0");//给保存状态赋值
                        SaveDetectTool.producerHasLicense.Add(0);
                        SaveDetectTool.docNamesWithoutLicense.Add(doc.Title);
                        if (firstLetter == "F")
                        {
                            SaveDetectTool.docNamesWithModelType.Add("XXP");
                        }
                    }
                }
                else
                {
                    // Reached when the user chose to continue without the purchased licence; no
                    // further dialog is shown and the document is recorded with status "0".
                    SharedParameterTool.AddMarkToProjectInfo(doc, "0");//给保存状态赋值
                    SaveDetectTool.producerHasLicense.Add(0);
                    SaveDetectTool.docNamesWithoutLicense.Add(doc.Title);
                    if (firstLetter == "F")
                    {
                        SaveDetectTool.docNamesWithModelType.Add("XXP");
                    }
                }

                // The form supplies every option used below: target level, pipe system and pipe
                // types, offsets in millimetres, size limits, sprinkler types and the positioning
                // mode. Cancelling it rolls back the transaction.
                var dlg = new FormDWT2RevitPenlin(doc);
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    trans.RollBack();
                    return Result.Cancelled;
                }
                //用户选择了插入方式

                //获得插入点
                string strAlign = null;
                XYZ DWGAlignPt = null;
                //通过读取XML数据获得
                XYZ InsertPow;

                // Typed dialog coordinates are millimetres while Revit works in feet, so they are
                // divided by 304.8: an X of 6096 becomes 20 ft, with Z set to 0.
                XYZ selectedPosition = null;
                // In pick mode the user clicks a point with object snaps; pressing Esc makes
                // PickPoint throw, which is handled as a cancel with rollback.
                if (dlg.positionMode)
                {           
                    try
                    {
                        selectedPosition = uiapp.ActiveUIDocument.Selection.PickPoint(ObjectSnapTypes.Endpoints | ObjectSnapTypes.Midpoints | ObjectSnapTypes.Intersections | ObjectSnapTypes.Centers | ObjectSnapTypes.Perpendicular | ObjectSnapTypes.Tangents | ObjectSnapTypes.Quadrants | ObjectSnapTypes.Points, "请选择导入模型的插入点（该点将对应在DWG中选择的[定位点]");
                    }
                    catch (Exception)
                    {
                        trans.RollBack();
                        return Result.Cancelled;
                    }
                }
                else
                {
                    // 用户指定了插入位置
                    selectedPosition = new XYZ(dlg.positionX / 304.8, dlg.positionY / 304.8, 0);
                }

                //获取用户选择的楼层
                Level level = dlg.targetLevel;
                // The insertion point takes its height from the chosen level's project elevation,
                // so every converted coordinate sits relative to that level.
                InsertPow = new XYZ(selectedPosition.X, selectedPosition.Y, level.ProjectElevation);
                //获得XML数据中保存的DWG对齐点坐标
                var xnode = readdoc.SelectSingleNode("Model/InsertPoint");
                var xel = xnode as XmlElement;

                //对齐点坐标
                strAlign = xel.GetAttribute("InsertPosition");
                XYZ DWGPostion3 = XYZTools.GetXYZ(strAlign);
                // The DWG alignment point is flattened to Z = 0, so only its plan position is
                // subtracted; Z values in the point strings pass through apart from the
                // millimetre-to-foot conversion.
                DWGAlignPt = new XYZ(DWGPostion3.X, DWGPostion3.Y, 0);

                //---------------------获得pipes的数据-----------------------------

                XmlNodeList nodes;
                // Each child of PLPipes is one pipe tree and each child of a tree one pipe record;
                // child indices in a record are positions in that tree's record list.
                XmlNode node = readdoc.SelectSingleNode("Model/PLPipes");
                nodes = node.ChildNodes;
                //--------------------------------------------------------

                SharedParameterTool.SaveSharedParameterValue(doc);//保存使用此族时候的共享参数

                GraphicsStyle graphicsStyleUnmark = null;
                // When unconnected ends are to be marked, a green line subcategory with the fixed
                // name is reused if present or else created, and its GraphicsStyle is handed to
                // every CreateMark call.
                if (dlg.markUnConnected == 1)
                {
                    FilteredElementCollector collector3 = new FilteredElementCollector(doc);
                    collector3.OfClass(typeof(GraphicsStyle));
                    foreach (Element e in collector3)
                    {
                        if (e.Name == "BrirodorUnConnectedMark")
                        {
                            graphicsStyleUnmark = e as GraphicsStyle;
                            break;
                        }
                    }
                    if (graphicsStyleUnmark == null)
                    {
                        // The new subcategory is found again by name through a second
                        // GraphicsStyle search, and line weight 2 is set for that style's type.
                        Category lineCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
                        Category myCategory = doc.Settings.Categories.NewSubcategory(lineCategory, "BrirodorUnConnectedMark");
                        myCategory.LineColor = new Color(0, 255, 0);
                        FilteredElementCollector collector = new FilteredElementCollector(doc);
                        collector.OfClass(typeof(GraphicsStyle));
                        foreach (Element e in collector)
                        {
                            if (e.Name == "BrirodorUnConnectedMark")
                            {
                                graphicsStyleUnmark = e as GraphicsStyle;
                                myCategory.SetLineWeight(2, graphicsStyleUnmark.GraphicsStyleType);
                                break;
                            }
                        }
                    }
                }

                // Timing covers tree processing, the extensible data step and the commit, but not
                // the dialogs shown earlier.
                var sw1 = new Stopwatch();
                sw1.Start();
                //最后的处理挂架与管道连接，管道顶点连接的事件

                var treeCount = -1;
                // The report is restarted for each import; with two header lines here and a timing
                // line added at the end, only a count above three means a problem was logged.
                resultReport = new List<string>();
                resultReport.Add("感谢阅读蓝桥喷淋翻模报告,翻模开始时间:" + DateTime.Now.ToLongTimeString() + "\r\n");
                resultReport.Add("本报告中的问题是翻模中的一些连接方面的问题，给蓝桥软件的技术人员分析使用\r\n");

                //嵌套循环，遍历所有管道树
                try
                {
                    foreach (XmlNode node1 in nodes)
                    {                        
                        // Records are collected per tree, so child indices never reach into
                        // another tree's list.
                        var pipeDataList = new List<PLPipe>();

                        var nodes2 = node1.ChildNodes;//获得一棵管道树的所有节点
                        // treeCount starts at -1, so the first tree is numbered 0 in error
                        // messages.
                        treeCount++;//管道树序号
                        foreach (XmlNode node2 in nodes2)
                        {
                            doc.Regenerate();//重算document
                            var xmel = node2 as XmlElement;
                            var pipeData = new PLPipe();
                            strAlign = xmel.GetAttribute("Index");
                            pipeData.index = int.Parse(strAlign);

                            //起点
                            strAlign = xmel.GetAttribute("SPt");
                            // SPt, EPt and HP are comma-separated millimetre coordinates converted
                            // by ConvertStringToPoint; a string with fewer than three parts yields
                            // null.
                            XYZ XYZTemp = ConvertStringToPoint(strAlign, InsertPow, DWGAlignPt);
                            pipeData.StartPoint = XYZTemp;
                            //终点
                            strAlign = xmel.GetAttribute("EPt");
                            XYZTemp = ConvertStringToPoint(strAlign, InsertPow, DWGAlignPt);
                            pipeData.EndPoint = XYZTemp;

                            //管径
                            strAlign = xmel.GetAttribute("Size");
                            // Size is an integer diameter in millimetres, compared against the
                            // dialog's smallest size and later divided by 304.8 for the diameter
                            // parameter.
                            pipeData.Size = int.Parse(strAlign);

                            //管道的父亲号
                            strAlign = xmel.GetAttribute("PI");
                            pipeData.PI = int.Parse(strAlign);

                            //管道的儿子号列表
                            strAlign = xmel.GetAttribute("SI");
                            // An empty SI marks a leaf pipe. Otherwise up to three child positions
                            // are kept: "4,7" gives SCount 2, SegmentIndex1 = 4 and SegmentIndex2
                            // = 7. With four or more entries SCount holds the full count but no
                            // index is stored.
                            if (strAlign == "")
                            {
                                pipeData.SCount = 0;
                            }
                            else
                            {
                                var arrSI1 = strAlign.Split(',');
                                var iii = 0;
                                // GetLength(0) on the split array is simply its element count.
                                pipeData.SCount = arrSI1.GetLength(iii);//管道的个数

                                if (pipeData.SCount == 1)//两叉
                                {
                                    pipeData.SegmentIndex1 = int.Parse(arrSI1[0]);
                                }
                                else if (pipeData.SCount == 2)//三叉
                                {
                                    pipeData.SegmentIndex1 = int.Parse(arrSI1[0]);
                                    pipeData.SegmentIndex2 = int.Parse(arrSI1[1]);
                                }
                                else if (pipeData.SCount == 3)//四叉
                                {
                                    pipeData.SegmentIndex1 = int.Parse(arrSI1[0]);
                                    pipeData.SegmentIndex2 = int.Parse(arrSI1[1]);
                                    pipeData.SegmentIndex3 = int.Parse(arrSI1[2]);
                                }
                            }

                            //挂架类型
                            strAlign = xmel.GetAttribute("HT");
                            // HT picks the hanger: -1 for a vertical pipe down to the dnSpOffset
                            // height, 1 for one to the upSpOffset height, 0 for none; other values
                            // create no hanger.
                            pipeData.HT = int.Parse(strAlign);

                            strAlign = xmel.GetAttribute("HP");
                            XYZTemp = ConvertStringToPoint(strAlign, InsertPow, DWGAlignPt);
                            pipeData.HeadPoint = XYZTemp;

                            //是否已经绘制
                            pipeData.Created = false;
                            pipeDataList.Add(pipeData);

                        }

                        // Returning Failed passes the messages text back to Revit, which shows it
                        // to the user.
                        if (level == null)

                        {
                            messages = "在对话框中没有指定楼层";
                            return Result.Failed;
                        }
                        //获得一条管道树的所有PLPipe


                        //-----------------------处理一条管道树上的管道---------------------------------
                        var pipeOffset = new XYZ(0, 0, dlg.pipeOffset / 304.8);
                        // All three offsets are vertical vectors in feet built from millimetre
                        // dialog values; a 3000 mm pipe offset becomes 3000 / 304.8, about 9.84 ft
                        // above the level.
                        var upsprOffset = new XYZ(0, 0, dlg.upSpOffset / 304.8);
                        var dnsprOffset = new XYZ(0, 0, dlg.dnSpOffset / 304.8);
                        // smallestDn is in millimetres like Size; hanger pipes are drawn only when
                        // their own dialog size is at least this limit.
                        var smallestDn = dlg.smallestPipeSize;
                        var upSize = dlg.upVerPipeSize;
                        var dnSize = dlg.dnVerPipeSize;
                        // Height of the detour CreateUPipes builds when two collinear pipe ends
                        // are too far apart to join directly.
                        var offsetThread = dlg.avoidOffset / 304.8;
                        var pipeType = dlg.pipeType;


                        var debugIndex = 0;
                        //在处理每个DEP对象时，创建一个绘制的对象，如果已经绘制，则取出来的对象是已经引用了的对象
                        for (var count = 0; count < pipeDataList.Count; count++)
                        {
                            // Each record is handled in its own try, so an exception on one pipe
                            // is logged with its tree number and record index and the loop carries
                            // on with the next record.
                            try
                            {
                                var i = count;
                                //获得一个管道的数据
                                var pipeData = pipeDataList[i];
                                debugIndex = pipeData.index;
                                Pipe pipe = null;
                                // hangPipe is the hanger to the dnSpOffset height and hangPipe2
                                // the one to the upSpOffset height; at most one of them is created
                                // per record.
                                Pipe hangPipe = null;
                                Pipe hangPipe2 = null;
                                Connector pipeConnector = null;
                                Connector hangConnector = null;

                                // A record below the smallest size is skipped outright, so neither
                                // its pipe nor its hanger, head or child fittings come from this
                                // record.
                                if (pipeData.Size < smallestDn)
                                {
                                    continue;
                                }
                                // 绘制管道
                                if (pipeData.Created == false && pipeData.Size >= smallestDn)
                                {

                                    // Segments shorter than 2 mm (converted to feet) are not drawn
                                    // and the record is skipped.
                                    if (pipeData.StartPoint.DistanceTo(pipeData.EndPoint) < 2 / 304.8)//一给管道为0
                                    {
                                        continue;
                                    }


                                    // Horizontal pipes are drawn at pipeOffset above the converted
                                    // points, all on the chosen level and system type.
                                    pipe = Pipe.Create(doc, dlg.targetPipeSystemType.Id, pipeType.Id, level.Id,
                                            pipeData.StartPoint + pipeOffset, pipeData.EndPoint + pipeOffset);


                                    pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(pipeData.Size / 304.8);

                                    // PipeId and Created are stored on the record so a later visit
                                    // fetches this pipe instead of drawing a second one.
                                    pipeData.PipeId = pipe.Id;
                                    pipeData.Created = true;
                                    pipeDataList[i] = pipeData;
                                }
                                else
                                {
                                    // A record already marked Created was drawn while its parent
                                    // record was handled, so its pipe is fetched by the stored id.
                                    pipe = VerTools.GetElement(doc, pipeData.PipeId) as Pipe;
                                }
                                // The current pipe's downstream connector is found within 0.1 ft
                                // of its end; every fitting at this node hangs off it, and if none
                                // is found the child fittings are skipped.
                                pipeConnector = GetConnector(pipe, pipeData.EndPoint + pipeOffset);
                                //处理挂架

                                if (pipeData.HT != 0)
                                {
                                    // The hanger runs vertically from the main pipe's end height
                                    // to the dnSpOffset height at the same plan point.
                                    if (pipeData.HT == -1 && dnSize >= smallestDn)
                                    {
                                        hangPipe = Pipe.Create(doc, dlg.targetPipeSystemType.Id, pipeType.Id, level.Id,
                                                pipeData.EndPoint + pipeOffset, pipeData.EndPoint + dnsprOffset);

                                        hangPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(dnSize / 304.8);
                                        // The hanger's connector at the main pipe's end is what a
                                        // tee or elbow later joins; it is looked up again after
                                        // the child pipes are drawn.
                                        hangConnector = GetConnector(hangPipe, pipeData.EndPoint + pipeOffset);


                                        // A head is placed only when the dialog asks for it and a
                                        // head type was chosen.
                                        if (dlg.createDnSp == 1 &&  dlg.dnSprinklerType  != null)
                                        {
                                            FamilyInstance insprinkler = doc.Create.NewFamilyInstance(pipeData.EndPoint + dnsprOffset, dlg.dnSprinklerType, level, StructuralType.NonStructural);
                                            // Elevation and level parameters are set to the same
                                            // offset and level used for the hanger, so the head
                                            // sits at the hanger's far end.
                                            insprinkler.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).Set(dlg.dnSpOffset / 304.8);
                                            insprinkler.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM).Set(level.Id);
                                            // Regenerating before reading MEPModel makes the new
                                            // instance's connectors available.
                                            doc.Regenerate();
                                            MEPModel mepModel = insprinkler.MEPModel;
                                            ConnectorManager cm1 = mepModel.ConnectorManager;

                                            //寻找接口，创建
                                            Connector cccA = null;
                                            // The first connector of the head is taken as its
                                            // inlet and joined to the hanger connector at the
                                            // head's point.
                                            foreach (Connector c2 in cm1.Connectors)
                                            {
                                                cccA = c2;
                                                break;
                                            }

                                            if (cccA != null)
                                            {
                                                Connector sprConnector = GetConnector(hangPipe, pipeData.EndPoint + dnsprOffset);
                                                if (sprConnector != null)
                                                {
                                                    cccA.ConnectTo(sprConnector);
                                                }
                                            }
                                        }
                                    }
                                    else if (pipeData.HT == 1 && upSize >= smallestDn)
                                    {
                                        // Same as the downward case, using the upSpOffset height,
                                        // upSize and the up head type.
                                        hangPipe2 = Pipe.Create(doc, dlg.targetPipeSystemType.Id, pipeType.Id, level.Id,
                                                pipeData.EndPoint + pipeOffset, pipeData.EndPoint + upsprOffset);
                                        hangPipe2.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(upSize / 304.8);
                                        hangConnector = GetConnector(hangPipe2, pipeData.EndPoint + pipeOffset);


                                        if (dlg.createUpSp == 1 &&  dlg.upSprinklerType  != null)
                                        {
                                            FamilyInstance upsprinkler = doc.Create.NewFamilyInstance(pipeData.EndPoint + upsprOffset, dlg.upSprinklerType, level, StructuralType.NonStructural);
                                            upsprinkler.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).Set(dlg.upSpOffset / 304.8);
                                            upsprinkler.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM).Set(level.Id);
                                            doc.Regenerate();
                                            MEPModel mepModel2 = upsprinkler.MEPModel;
                                            ConnectorManager cm2 = mepModel2.ConnectorManager;

                                            //寻找接口，创建
                                            Connector cccB = null;
                                            foreach (Connector c2 in cm2.Connectors)
                                            {
                                                cccB = c2;
                                                break;
                                            }

                                            if (cccB != null)
                                            {
                                                Connector sprConnector = GetConnector(hangPipe2, pipeData.EndPoint + upsprOffset);
                                                if (sprConnector != null)
                                                {
                                                    cccB.ConnectTo(sprConnector);
                                                }
                                            }
                                        }

                                    }
                                }

                                var oCount = pipeData.SCount;//获得与管线连接的管道数量
                                Pipe pPipe1 = null;
                                Pipe pPipe2 = null;
                                Pipe pPipe3 = null;
                                Connector conn1 = null;
                                Connector conn2 = null;
                                Connector conn3 = null;
                                // oCount above zero means the record has children; a leaf only
                                // gets an elbow to its hanger, further down.
                                if (oCount > 0)
                                {
                                    PLPipe plPipe1 = null;
                                    PLPipe plPipe2 = null;
                                    PLPipe plPipe3 = null;

                                    // Child records come straight from the tree list by position;
                                    // they are the same objects as the list entries, so setting
                                    // PipeId and Created on them marks the list too.
                                    if (oCount == 1)
                                    { plPipe1 = pipeDataList[pipeData.SegmentIndex1]; }
                                    else if (oCount == 2)
                                    {
                                        plPipe1 = pipeDataList[pipeData.SegmentIndex1];
                                        plPipe2 = pipeDataList[pipeData.SegmentIndex2];
                                    }
                                    else if (oCount == 3)
                                    {
                                        plPipe1 = pipeDataList[pipeData.SegmentIndex1];
                                        plPipe2 = pipeDataList[pipeData.SegmentIndex2];
                                        plPipe3 = pipeDataList[pipeData.SegmentIndex3];
                                    }
                                    //开始创建管道

                                    if (plPipe1 != null && plPipe1.Size >= smallestDn)
                                    {
                                        pPipe1 = Pipe.Create(doc, dlg.targetPipeSystemType.Id, pipeType.Id, level.Id,
                                                plPipe1.StartPoint + pipeOffset, plPipe1.EndPoint + pipeOffset);


                                        pPipe1.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(plPipe1.Size / 304.8);
                                        conn1 = GetConnector(pPipe1, plPipe1.StartPoint + pipeOffset);
                                        plPipe1.PipeId = pPipe1.Id;
                                        plPipe1.Created = true;
                                    }
                                    if (plPipe2 != null && plPipe2.Size >= smallestDn)
                                    {
                                        pPipe2 = Pipe.Create(doc, dlg.targetPipeSystemType.Id, pipeType.Id, level.Id,
                                                plPipe2.StartPoint + pipeOffset, plPipe2.EndPoint + pipeOffset);
                                        pPipe2.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(plPipe2.Size / 304.8);
                                        plPipe2.PipeId = pPipe2.Id;
                                        plPipe2.Created = true;
                                        // Connectors fill conn1, conn2, conn3 in order: if the
                                        // first child was too small, the second child's connector
                                        // becomes conn1 and pPipe1 is pointed at its pipe, keeping
                                        // each connector paired with its pipe.
                                        if (conn1 != null)
                                        {
                                            conn2 = GetConnector(pPipe2, plPipe2.StartPoint + pipeOffset);
                                        }
                                        else
                                        {
                                            conn1 = GetConnector(pPipe2, plPipe2.StartPoint + pipeOffset);
                                            pPipe1 = pPipe2;
                                        }

                                    }
                                    if (plPipe3 != null && plPipe3.Size >= smallestDn)
                                    {
                                        pPipe3 = Pipe.Create(doc, dlg.targetPipeSystemType.Id, pipeType.Id, level.Id,
                                                plPipe3.StartPoint + pipeOffset, plPipe3.EndPoint + pipeOffset);
                                        pPipe3.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(plPipe3.Size / 304.8);
                                        plPipe3.PipeId = pPipe3.Id;
                                        plPipe3.Created = true;


                                        // The third child's connector takes the first free slot in
                                        // the same way, moving its pipe into the matching pPipe
                                        // variable.
                                        if (conn1 != null && conn2 != null)
                                        {
                                            conn3 = GetConnector(pPipe3, plPipe3.StartPoint + pipeOffset);
                                        }
                                        else if (conn1 != null && conn2 == null)
                                        {
                                            conn2 = GetConnector(pPipe3, plPipe3.StartPoint + pipeOffset);
                                            pPipe2 = pPipe3;
                                        }
                                        else if (conn1 == null && conn2 == null)
                                        {
                                            conn1 = GetConnector(pPipe3, plPipe3.StartPoint + pipeOffset);
                                            pPipe1 = pPipe3;
                                        }
                                    }

                                    if (pipeConnector != null)
                                    {
                                        // Regenerating after the child pipes are created lets the
                                        // hanger connector at this node be looked up again.
                                        doc.Regenerate();
                                        if (hangPipe != null)
                                        {
                                            hangConnector = GetConnector(hangPipe, pipeData.EndPoint + pipeOffset);
                                        }
                                        else if (hangPipe2 != null)
                                        {
                                            hangConnector = GetConnector(hangPipe2, pipeData.EndPoint + pipeOffset);
                                        }
                                        else
                                        {
                                            hangConnector = null;
                                        }

                                        // Three drawn children at one node are joined with a cross
                                        // fitting.
                                        if (conn1 != null && conn2 != null && conn3 != null)
                                        {
                                            Connector tempconn1 = null;
                                            Connector tempconn2 = null;
                                            Connector tempconn3 = null;
                                            Connector tempconn4 = null;

                                            tempconn1 = pipeConnector;//当前遍历的管线

                                            // The child nearly parallel to the current pipe (sine
                                            // of the angle below 0.05) becomes tempconn3, the run
                                            // opposite the incoming pipe; the other two are the
                                            // side branches.
                                            if (IsPipeParallelApprox(pipe, pPipe1))
                                            {
                                                tempconn3 = conn1;
                                                tempconn2 = conn2;
                                                tempconn4 = conn3;
                                            }
                                            else if (IsPipeParallelApprox(pipe, pPipe2))
                                            {
                                                tempconn3 = conn2;
                                                tempconn2 = conn1;
                                                tempconn4 = conn3;
                                            }
                                            else if (IsPipeParallelApprox(pipe, pPipe3))
                                            {
                                                tempconn3 = conn3;
                                                tempconn2 = conn1;
                                                tempconn4 = conn2;
                                            }


                                            try
                                            {
                                                // With exact geometry the cross is tried as is; if
                                                // Revit refuses, the pipes are straightened and the
                                                // cross retried with the two side branches swapped.
                                                if (CheckOthonStatus(tempconn1, tempconn3, tempconn2, tempconn4))
                                                {
                                                    //当前情况无需紧凑的创建四通
                                                    try
                                                    {
                                                        doc.Create.NewCrossFitting(tempconn1, tempconn3, tempconn2, tempconn4);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // ChangeCrossPipes moves the branch pipes in the
                                                        // model and rotates the stored records under them,
                                                        // so records reached later follow the new layout.
                                                        ChangeCrossPipes(tempconn1, tempconn3, tempconn2, tempconn4, ref pipeDataList, i, pipeData);
                                                        doc.Regenerate();
                                                        //继续处理
                                                        try
                                                        {
                                                            doc.Create.NewCrossFitting(tempconn1, tempconn3, tempconn4, tempconn2);
                                                        }
                                                        catch (Exception e2)
                                                        {
                                                            resultReport.Add("序号 = " + i + "时,无法创建四通连接件，原因:" + e2.Message + "\r\n");
                                                            if (dlg.markUnConnected == 1)
                                                            {
                                                                CreateMark(tempconn1, doc, 0.8, graphicsStyleUnmark);
                                                            }
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    //当前情况下只需要处理2款管线紧凑就可创建四通
                                                    ChangeCrossPipes(tempconn1, tempconn3, tempconn2, tempconn4, ref pipeDataList, i, pipeData);
                                                    // When geometry is not exact the pipes are
                                                    // straightened first: side branches perpendicular to
                                                    // the incoming pipe, the run in line with it.
                                                    doc.Regenerate();
                                                    try
                                                    {
                                                        doc.Create.NewCrossFitting(tempconn1, tempconn3, tempconn4, tempconn2);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        resultReport.Add("序号 = " + i + "时,无法创建四通连接件,原因:" + e.Message + "\r\n");
                                                        if (dlg.markUnConnected == 1)
                                                        {
                                                            CreateMark(tempconn1, doc, 0.8, graphicsStyleUnmark);
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // This outer catch also receives the case where no
                                                // child is nearly parallel: tempconn3 is then null
                                                // and CheckOthonStatus throws on its owner. Such
                                                // joints get a smaller 0.5 ft circle.
                                                resultReport.Add("序号 = " + i + "时,无法创建四通连接件，原因:" + e.Message + "\r\n");
                                                if (dlg.markUnConnected == 1)
                                                {
                                                    CreateMark(tempconn1, doc, 0.5, graphicsStyleUnmark);
                                                }
                                            }

                                        }
                                        if (conn1 != null && conn2 != null && conn3 == null)
                                        {
                                            // GetPipeVector points from end to start, but a sine
                                            // is the same for opposite directions, so antiparallel
                                            // pipes also count as parallel in these tests.
                                            var dir1_1 = GetPipeVector(pipe);
                                            var dir1_2 = GetPipeVector(pPipe1);
                                            var dir1_3 = GetPipeVector(pPipe2);

                                            // Two children parallel to each other form the run and
                                            // the current pipe is the branch, so hostIndex 3
                                            // swings both children perpendicular to it before the
                                            // tee.
                                            if (Math.Sin(dir1_2.AngleTo(dir1_3)) < 0.01)//平行
                                            {
                                                try
                                                {
                                                    CreateTeeFitting(conn1, conn2, pipeConnector, doc, 3, ref pipeDataList, i, pipeData);
                                                }
                                                catch (Exception e)
                                                {
                                                    resultReport.Add("序号 = " + i + "时,无法创建三通连接件.\r\n");
                                                    if (dlg.markUnConnected == 1)
                                                    {
                                                        CreateMark(conn1, doc, 0.8, graphicsStyleUnmark);
                                                    }
                                                }
                                            }
                                            else if (Math.Sin(dir1_1.AngleTo(dir1_2)) < 0.05)
                                            {
                                                // Otherwise, when the current pipe continues into
                                                // the first child, those two form the run and the
                                                // second child is the branch.
                                                try
                                                {
                                                    CreateTeeFitting(pipeConnector, conn1, conn2, doc, 1, ref pipeDataList, i, pipeData);
                                                }
                                                catch (Exception e)
                                                {
                                                    resultReport.Add("序号 = " + i + "时,无法创建三通连接件\r\n");
                                                    if (dlg.markUnConnected == 1)
                                                    {
                                                        CreateMark(pipeConnector, doc, 0.8, graphicsStyleUnmark);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    // Failing both tests, the second child is taken as
                                                    // the run continuation and the first child as the
                                                    // branch.
                                                    CreateTeeFitting(pipeConnector, conn2, conn1, doc, 1, ref pipeDataList, i, pipeData);
                                                }
                                                catch (Exception e)
                                                {
                                                    resultReport.Add("序号 = " + i + "时,\r\n");
                                                    if (dlg.markUnConnected == 1)
                                                    {
                                                        CreateMark(pipeConnector, doc, 0.8, graphicsStyleUnmark);
                                                    }
                                                }
                                            }

                                        }

                                        // One drawn child: the joint is an elbow, union or tee
                                        // depending on direction and on whether a hanger exists at
                                        // the node.
                                        if (conn1 != null && conn2 == null && conn3 == null)
                                        {
                                            //3、创建弯头或弯管
                                            var dir1_1 = GetPipeVector(pipe);
                                            var dir1_4 = GetPipeVector(pPipe1);
                                            // With a hanger present, a child in line with the
                                            // current pipe lets the hanger join as a tee branch; a
                                            // turned child gets only an elbow with the current
                                            // pipe and the hanger stays unjoined.
                                            if (pipeData.HT != 0)
                                            {
                                                if (hangConnector != null)
                                                {
                                                    //因为有管道挂架存在，则该管线区分为立管，水平管，两种方向的情况区别处理

                                                    if (Math.Sin(dir1_1.AngleTo(dir1_4)) < 0.05)//平行
                                                    {

                                                        //直接创建三通
                                                        try
                                                        {
                                                            CreateTeeFitting(pipeConnector, conn1, hangConnector, doc, 1, ref pipeDataList, i, pipeData);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            resultReport.Add("序号 = " + i + "时,无法创建三通连接件\r\n");
                                                            if (dlg.markUnConnected == 1)
                                                            {
                                                                CreateMark(pipeConnector, doc, 0.8, graphicsStyleUnmark);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            CreateElbowFitting(pipeConnector, conn1, doc, ref pipeDataList, i, pipeData);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            resultReport.Add("序号 = " + i + "时,无法创建弯头通连接件，可能管线不相交\r\n");
                                                            if (dlg.markUnConnected == 1)
                                                            {
                                                                CreateMark(pipeConnector, doc, 0.8, graphicsStyleUnmark);
                                                            }
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // HT is set but no hanger pipe exists because its
                                                    // size was below the limit. The union used for
                                                    // nearly collinear pipes has no local catch, so its
                                                    // failure is logged by the per-record handler.
                                                    if (hangConnector == null)
                                                    {
                                                        if (Math.Sin(dir1_1.AngleTo(dir1_4)) < 0.01)
                                                        {
                                                            //3-1.直接添加即可
                                                            doc.Create.NewUnionFitting(pipeConnector, conn1);
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                CreateElbowFitting(pipeConnector, conn1, doc, ref pipeDataList, i, pipeData);
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                resultReport.Add("序号 = " + i + "时,无法创建弯头通连接件，可能管线不相交\r\n");
                                                                if (dlg.markUnConnected == 1)
                                                                {
                                                                    CreateMark(pipeConnector, doc, 0.8, graphicsStyleUnmark);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //HT=0

                                                if (Math.Sin(dir1_4.AngleTo(dir1_1)) < 0.05)
                                                {
                                                    // Collinear ends closer than 50 ft are joined with a
                                                    // union and continue skips the rest of this record;
                                                    // farther apart, CreateUPipes routes a raised detour
                                                    // at offsetThread between the two connector origins.
                                                    if (pipeConnector.Origin.DistanceTo(conn1.Origin) < 50)
                                                    {
                                                        try
                                                        {
                                                            doc.Create.NewUnionFitting(pipeConnector, conn1);
                                                            continue;
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            resultReport.Add("序号 = " + i + "时,无法创建直接连接件，可能管线不平行\r\n");
                                                            if (dlg.markUnConnected == 1)
                                                            {
                                                                CreateMark(pipeConnector, doc, 0.8, graphicsStyleUnmark);
                                                            }
                                                            continue;
                                                        }
                                                    }
                                                    //管线平行数据修改
                                                    CreateUPipes(doc,
                                                        dlg.targetPipeSystemType,
                                                        level,
                                                        pipeConnector.Origin,
                                                        conn1.Origin,
                                                        pipeConnector,
                                                        conn1,
                                                        pipeType,
                                                        offsetThread,
                                                        (int)pipeConnector.Radius
                                                        );
                                                }
                                                else
                                                {
                                                    // Elbow failures in this branch are logged but never
                                                    // marked with a circle.
                                                    try
                                                    {
                                                        try
                                                        {

                                                            CreateElbowFitting(pipeConnector, conn1, doc, ref pipeDataList, i, pipeData);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            resultReport.Add("序号 = " + i + "时,无法创建弯头通连接件，可能管线不相交\r\n");
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        resultReport.Add("序号 = " + i + "时,无法创建弯头连接件，可能管线不互相垂直\r\n");
                                                    }
                                                }
                                            }

                                        }
                                        else if (conn1 == null && conn2 == null && conn3 == null && hangConnector != null)
                                        {
                                            // All children were below the size limit but a hanger
                                            // exists, so the pipe end is turned into the hanger
                                            // with an elbow.
                                            try
                                            {
                                                CreateElbowFitting(pipeConnector, hangConnector, doc, ref pipeDataList, i, pipeData);
                                            }
                                            catch (Exception e)
                                            {
                                                resultReport.Add("序号 = " + i + "时,无法创建弯头通连接件\r\n");
                                            }
                                        }
                                    }
                                }
                                else if (hangConnector != null && pipeConnector != null)
                                {
                                    //无论是垂直于水平管线，还是水平连接到水平管线
                                    try
                                    {
                                        // A leaf with a hanger gets an elbow between the pipe end
                                        // and the hanger, whether the leaf is horizontal or not.
                                        CreateElbowFitting(pipeConnector, hangConnector, doc, ref pipeDataList, i, pipeData);
                                    }
                                    catch (Exception e)
                                    {
                                        resultReport.Add("序号 = " + i + "时,无法创建弯头通连接件\r\n");
                                    }

                                }
                            }
                            catch (Exception ex3)
                            {
                                // The tree number and the record's Index attribute identify where
                                // the problem occurred.
                                resultReport.Add("发生错误，程序终止执行。错误的管道树号:" + treeCount +
                                                " 管道段号:" + debugIndex + "错误原因：" + ex3.Message);
                            }
                        }
                    }

                    if (isRedyByProductFlag)
                    {

                        // In the licensed case every sprinkler type, pipe type and pipe-fitting
                        // type in the document, not only those used in this run, gets
                        // ChangeDataToElement with "0".
                        var sprs = new FilteredElementCollector(doc);
                        //取出所有的喷头
                        sprs.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_Sprinklers);
                        foreach (Element spr in sprs)
                        {
                            ExtensibleTools.ChangeDataToElement(spr.Id, doc, "0");
                        }
                        var pts = new FilteredElementCollector(doc);
                        pts.OfClass(typeof(PipeType));
                        foreach (Element pt in pts)
                        {
                            ExtensibleTools.ChangeDataToElement(pt.Id, doc, "0");
                        }
                        var pcs = new FilteredElementCollector(doc);
                        pcs.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_PipeFitting);
                        foreach (Element pc in pcs)
                        {
                            ExtensibleTools.ChangeDataToElement(pc.Id, doc, "0");
                        }

                    }

                    // Otherwise AddDataToElement is applied to the head types chosen for this run,
                    // the chosen pipe type and every pipe-fitting type in the document.
                    if (isRedyByProductFlag == false)
                    {
                        if (dlg.createDnSp == 1 && dlg.dnSprinklerType != null)
                        {
                            ExtensibleTools.AddDataToElement(dlg.dnSprinklerType.Id, doc);
                        }
                        if (dlg.createUpSp == 1 && dlg.upSprinklerType != null)
                        {
                            ExtensibleTools.AddDataToElement(dlg.upSprinklerType.Id, doc);
                        }
                        if (dlg.pipeType != null)
                        {
                            ExtensibleTools.AddDataToElement(dlg.pipeType.Id, doc);
                        }

                        var pcs = new FilteredElementCollector(doc);
                        pcs.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_PipeFitting);
                        foreach (Element pc in pcs)
                        {
                            ExtensibleTools.AddDataToElement(pc.Id, doc);
                        }

                    }
                    // The commit comes before the report is written, so a failure while writing
                    // the log no longer rolls anything back; the catch below then only shows the
                    // message and the method still returns Succeeded.
                    trans.Commit();

                    //生成代码报告
                    sw1.Stop();
                    // TimeSpan formats as hh:mm:ss followed by fractions, so the first eight
                    // characters give a value such as 00:01:23.
                    var watchSP1 = sw1.Elapsed.ToString().Substring(0, 8);

                    resultReport.Add("本翻模过程共耗时:" + watchSP1);

                    // More than three lines means at least one problem line sits between the
                    // header and the timing line; only then is the log written and offered.
                    if (resultReport.Count() > 3)
                    {
                        var directoryName = Path.GetDirectoryName(filePath) + "\\";
                        // The log goes into the input file's folder, named after the input file
                        // with a report suffix and .log; FileMode.Create overwrites an earlier
                        // report for the same file.
                        var rptFile1 = Path.GetFileNameWithoutExtension(filePath) + "翻模报告.log";
                        var fs = new FileStream(directoryName + rptFile1, FileMode.Create, FileAccess.Write);

                        // Encoding.UTF8 writes a byte-order mark, which helps text viewers detect
                        // the encoding of the non-ASCII report lines.
                        var m_streamWriter = new StreamWriter(fs, System.Text.Encoding.UTF8);//文件路径+文件名+扩展名

                        int count = 1;
                        int txtCount = 0;//记录序列值

                        foreach (var line in resultReport)
                        {
                            
                            // Positions 0, 1 and the last are written unchanged; each line between
                            // them gets a running number, so a five-line report numbers its middle
                            // three as #1, #2 and #3.
                            if (txtCount == 0 || txtCount == 1 || txtCount == resultReport.Count() - 1)
                            {
                                //前2行与最后1行不变化
                                m_streamWriter.Write(line);
                            }
                            else
                            {
                                //前3-倒数第二行顺序加号
                                m_streamWriter.Write("#" + count + " " + line);
                                count++;
                            }
                            txtCount++;
                        }
                        m_streamWriter.Flush();
                        m_streamWriter.Close();

                        if (TaskDialog.Show("蓝桥翻模", "翻模结束！\r\n仅耗时：" + watchSP1 + "。此过程中有些小问题，" +
                                                        "有管道连接问题的地方,若设置了标示未连接,对应位置处有一个绿色圆.查看翻模报告吗？",
                            TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No) == TaskDialogResult.Yes)
                        {
                            // The shell opens the log file with the program associated with .log
                            // files.
                            Process.Start(directoryName + rptFile1);
                        }
                    }
                    else
                    {
                        TaskDialog.Show("蓝桥快模-翻模", "祝贺，翻模成功!\r\n仅耗时：" + watchSP1);
                    }
                }
                catch (Exception ex)
                {
                    // Still started means the failure came before the commit, so the whole import
                    // is undone and Failed returned with the message for Revit to show.
                    if (trans.GetStatus() == TransactionStatus.Started)
                    {
                        trans.RollBack();
                        messages = ex.Message;
                        return Result.Failed;
                    }
                    // Reached only after the commit, so the model keeps the created elements and
                    // the method falls through to Succeeded.
                    TaskDialog.Show("蓝桥快模-翻模", ex.Message);
                }

                return Result.Succeeded;
            }
        }

        //--------------------开始自定义的方法---------------------------------------


        public Autodesk.Revit.DB.ModelCurve CreateMark(Connector c1, Autodesk.Revit.DB.Document doc, double radius, GraphicsStyle style)
        {
            // Draws a horizontal circle of the given radius in feet around the connector's origin
            // as a model curve with the given line style; a null connector draws nothing and
            // returns null. A radius of 0.8 is about 244 mm.
            ModelCurve oModelCurve = null;

            XYZ pt1;
            if (c1 != null)
            {
                pt1 = c1.Origin;
            }
            else
            {
                return oModelCurve;
            }


            // The arc sweeps 0 to 2π with X and Y as its axes, so the full circle lies in a
            // horizontal plane.
            var arc = VerTools.CreateArc(doc.Application.Create, pt1, radius, 0, 2 * Math.PI, new XYZ(1, 0, 0), new XYZ(0, 1, 0));

            // The sketch plane passes through the connector origin with a vertical normal, the
            // same plane as the circle, which NewModelCurve needs.
            var plane = doc.Application.Create.NewPlane(new XYZ(0, 0, 1), pt1);
            var sketchPlane = VerTools.CreateSketchPlane(doc, plane);
            oModelCurve = doc.Create.NewModelCurve(arc, sketchPlane);
            oModelCurve.LineStyle = style;
            return oModelCurve;
        }

        //创建弯头连接
        public bool CreateElbowFitting(Connector conn, Connector conn1, Autodesk.Revit.DB.Document doc, ref List<PLPipe> pipeDataList, int currentParent, PLPipe pipeDataParent)
        {
            // Joins two pipe ends with an elbow. A direct attempt comes first; if Revit refuses,
            // conn1's pipe is swung perpendicular to conn's pipe, the document regenerated and the
            // elbow tried again. A second failure is rethrown for the caller to log; success
            // returns true.
            bool flag = true;
            var curve = (conn.Owner as Pipe).Location as LocationCurve;
            var curve2 = (conn1.Owner as Pipe).Location as LocationCurve;
            var line1 = curve.Curve as Line;
            var line2 = curve2.Curve as Line;

            if (!(Math.Abs(Math.Sin(line1.Direction.AngleTo(line2.Direction))) < 0))
            {
                try
                {
                    doc.Create.NewElbowFitting(conn, conn1);
                    flag = true;
                    return flag;
                }
                catch (Exception e)
                {
                }
            }

            //闭合角度,以防止交叉点落在管线之外
            this.MakeSurePerperdicular(conn, conn1, ref pipeDataList, currentParent, pipeDataParent);

            // Regeneration puts the moved pipe's connectors at their new positions before the
            // second attempt.
            doc.Regenerate();
            try
            {
                doc.Create.NewElbowFitting(conn, conn1);
            }
            catch (Exception e)
            {
                flag = false;
                throw;
            }
            flag = true;
            return flag;
        }





        public double GetAngleTwoPipes(Pipe p1, Pipe p2)
        {
            // Returns the angle in radians between the two pipe directions, from 0 to π; if either
            // location curve is not a straight line the result stays 0.
            var angleRadian = 0.0;
            var line1 = (p1.Location as LocationCurve).Curve as Line;
            var line2 = (p2.Location as LocationCurve).Curve as Line;

            if (line1 != null && line2 != null)
            {
                angleRadian = line1.Direction.AngleTo(line2.Direction);
            }
            return angleRadian;
        }

        //创建三通连接
        public bool CreateTeeFitting(Connector conn1, Connector conn2, Connector conn3, Autodesk.Revit.DB.Document doc, int hostIndex, ref List<PLPipe> pipeDataList, int currentParent, PLPipe pipeDataParent)
        {
            // conn1 and conn2 are the run and conn3 the branch. Exact layouts are tried directly;
            // otherwise, if the branch is close enough to perpendicular to conn1's pipe, the pipes
            // are realigned around the host named by hostIndex and the tee created, rethrowing on
            // failure. A branch too far from perpendicular returns false with no fitting.
            bool flag = true;

            var pipe1 = conn1.Owner as Pipe;
            var pipe2 = conn2.Owner as Pipe;
            var pipe3 = conn3.Owner as Pipe;

            if (IsPipeParallel(pipe1, pipe2) && IsPipePerpendicular(pipe1, pipe3) && IsPipePerpendicular(pipe2, pipe3))
            {
                //The specified fitting can be created
                try
                {
                    doc.Create.NewTeeFitting(conn1, conn2, conn3);
                    flag = true;
                    return flag;
                }
                catch (Exception e)
                {
                }
            }
            //让主管垂直于支管，并使两管共线己内控制
            if (Math.Abs(Math.Sin(GetAngleTwoPipes(pipe1, pipe3))) < 0.984)//if sin is less than 0.984,the angle is more than 10 degrees away from perpendicular
            {
                flag = false;
                return flag;
            }

            // hostIndex 1 keeps conn1's pipe fixed, swings the branch perpendicular and puts
            // conn2's pipe in line; 2 does the same around conn2; 3 keeps conn3's pipe fixed and
            // swings both run pipes perpendicular to it. Other values move nothing.
            if (hostIndex == 1)
            {
                MakeSurePerperdicular(conn1, conn3, ref pipeDataList, currentParent, pipeDataParent);
                MakeSureSameLine(conn1, conn2, ref pipeDataList, currentParent, pipeDataParent);
            }

            else if (hostIndex == 2)
            {
                MakeSurePerperdicular(conn2, conn3, ref pipeDataList, currentParent, pipeDataParent);
                MakeSureSameLine(conn2, conn1, ref pipeDataList, currentParent, pipeDataParent);
            }
            else if (hostIndex == 3)
            {
                MakeSurePerperdicular(conn3, conn1, ref pipeDataList, currentParent, pipeDataParent);
                MakeSurePerperdicular(conn3, conn2, ref pipeDataList, currentParent, pipeDataParent);
            }

            try
            {
                doc.Create.NewTeeFitting(conn1, conn2, conn3);
            }
            catch (Exception e)
            {
                flag = false;
                throw;
            }
            flag = true;
            return flag;
        }

        //移动四通管线使其符合规则
        public void ChangeCrossPipes(Connector c1, Connector c2, Connector c3, Connector c4, ref List<PLPipe> pipeDataList, int currentParent, PLPipe pipeData)
        {
            // c1's pipe stays fixed: c3 and c4 are swung perpendicular to it and c2 is put in line
            // with it, skipping null connectors. Each move also rotates the stored records under
            // the moved pipe.
            if (c3 != null) MakeSurePerperdicular(c1, c3, ref pipeDataList, currentParent, pipeData);
            if (c4 != null) MakeSurePerperdicular(c1, c4, ref pipeDataList, currentParent, pipeData);
            if (c2 != null) MakeSureSameLine(c1, c2, ref pipeDataList, currentParent, pipeData);

        }


        /// <summary>
        /// True only when c2's pipe is exactly parallel to c1's and both c3's and c4's pipes are
        /// exactly perpendicular to c1's, using the 1e-5 tolerances of IsPipeParallel and
        /// IsPipePerpendicular.
        /// </summary>
        public bool CheckOthonStatus(Connector c1, Connector c2, Connector c3, Connector c4)
        {
            var pipe1 = c1.Owner as Pipe;
            var pipe2 = c2.Owner as Pipe;
            var pipe3 = c3.Owner as Pipe;
            var pipe4 = c4.Owner as Pipe;

            //得到线段的轨迹线
            if (IsPipeParallel(pipe1, pipe2) && IsPipePerpendicular(pipe1, pipe3) && IsPipePerpendicular(pipe1, pipe4))
            {
                return true;
            }

            return false;
        }

        //parent必须平行,将next垂直于parent，并与parent相交，并更新GetFollowSpHead
        public bool MakeSurePerperdicular(Connector parent, Connector next, ref List<PLPipe> pipeDataList, int currentParent, PLPipe pipeDataParent)
        {
            // Rebuilds next's pipe in plan so it starts at the end point of parent's pipe and runs
            // perpendicular to it with its old length, then updates the matching child record of
            // pipeDataParent and rotates that record's descendants by the same turn. Pipes already
            // exactly perpendicular are left alone; the result is always true.
            var flag = true;

            var pipe = (parent.Owner) as Pipe;
            var pipe1 = (next.Owner) as Pipe;

            if (!IsPipePerpendicular(pipe, pipe1))
            {

                //获取曲线
                var lc = pipe1.Location as LocationCurve;
                var mc = lc.Curve;

                //线的长度
                var oldLength = mc.Length;

                //线两端的点坐标
                var mcEvp = VerTools.GetCurveEndPoint(mc, 0);
                var mcEvp1 = VerTools.GetCurveEndPoint(mc, 1);

                //强制2个点高度为0
                mcEvp = mcEvp + new XYZ(0, 0, -1 * mcEvp.Z);
                mcEvp1 = mcEvp1 + new XYZ(0, 0, -1 * mcEvp1.Z);


                //获取平行管线的方向
                var pcf = (pipe.Location as LocationCurve);
                var line = pcf.Curve;
                var parLength = line.Length;
                //平行管线的坐标点
                var pvp = VerTools.GetCurveEndPoint(line, 0);
                var pvp1 = VerTools.GetCurveEndPoint(line, 1);

                var perdDirection = pvp1 - pvp;

                //准备垂直的管线的方向
                //目的是为了获得新的垂直的管线向量

                var lineVector = mcEvp1 - mcEvp;


                //在XY平面内完成
                var zAxis = new XYZ(0, 0, 1);
                var zAxisMinUS = new XYZ(0, 0, -1);

                // Crossing the parent direction with +Z and -Z gives the two horizontal
                // perpendiculars. For a parent along +X they are -Y and +Y; a next pipe heading
                // roughly +Y picks +Y because its cosine with that candidate is larger.
                var VectorForwhard = perdDirection.CrossProduct(zAxis);
                var VectorForback = perdDirection.CrossProduct(zAxisMinUS);
                XYZ vector;

                //夹角更小或等而下
                if (Math.Cos(VectorForwhard.AngleTo(lineVector)) > Math.Cos(VectorForback.AngleTo(lineVector)))
                {
                    vector = VectorForwhard;//注意哦，这里是垂直向量的方向
                }
                else
                {
                    vector = VectorForback;
                }

                //管线转换所需要的参数
                vector = vector.Normalize();
                // The new end is the parent's end point plus the unit perpendicular times the old
                // length: parent end (10, 0) and length 5 give (10, 5) in plan, at the parent
                // end's height.
                var newPosyEpt = pvp1 + vector * oldLength;

                var nLine = VerTools.CreateLineBound(pipe1.Document.Application.Create, pvp1, newPosyEpt);

                // Assigning the location curve moves the pipe in the model; the stored record is
                // changed separately below.
                lc.Curve = nLine;

                //准备计算旋转角度
                var angleRadianZ = 0.0;
                // The Z part of the cross product gives the turn's sign: positive means a
                // counter-clockwise turn from the old direction to the new. Old (0.5, 5) to new
                // (0, 1) gives Z = 0.5, an angle of about +5.7 degrees.
                if ((lineVector.CrossProduct(vector).Z > 0))
                {
                    angleRadianZ = lineVector.AngleTo(vector);
                }
                else
                {
                    angleRadianZ = lineVector.AngleTo(vector) * -1;
                }

                // This rotation about a vertical axis through the parent's end point is what
                // UpdateFollowPipeHead applies to descendant records.
                var rotation = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), angleRadianZ, pvp1);
                //开始遍历数据，找到符合条件管道对象进行
                PLPipe pipeNext = null;
                var dataIndex = 0;
                // Only the parent record's own children are searched; a record matches when its
                // start and end lie within 0.1 ft of the flattened old end points.
                for (var j = 0; j < pipeDataParent.SCount; j++)
                {
                    dataIndex = -1;
                    if (j == 0) { dataIndex = pipeDataParent.SegmentIndex1; }
                    else if (j == 1) { dataIndex = pipeDataParent.SegmentIndex2; }
                    else if (j == 2) { dataIndex = pipeDataParent.SegmentIndex3; }
                    pipeNext = null;
                    //仅相差一个小数位数才符合要求
                    if (pipeDataList[dataIndex].StartPoint.DistanceTo(mcEvp) < 0.1 && pipeDataList[dataIndex].EndPoint.DistanceTo(mcEvp1) < 0.1)
                    {
                        pipeNext = pipeDataList[dataIndex];
                        break;
                    }
                }
                //第dataIndex个数据需要更新

                if (pipeNext != null)
                {
                    // The matched record's end becomes the new plan end at Z = 0, and its head
                    // point too when it carries a hanger; its start point is left as stored.
                    pipeNext.EndPoint = new XYZ(newPosyEpt.X, newPosyEpt.Y, 0);
                    if (pipeNext.HT != 0)
                    {
                        //向上向下挂架
                        pipeNext.HeadPoint = new XYZ(newPosyEpt.X, newPosyEpt.Y, 0);
                    }

                    pipeDataList[dataIndex] = pipeNext;
                }

                //处理pipeNext的子管
                if (pipeNext != null)
                {
                    UpdateFollowPipeHead(pipeNext, ref pipeDataList, rotation);
                }
            }

            return flag;
        }

        // 更新某管道所有子管的位置信息
        public void UpdateFollowPipeHead(PLPipe pipeNext, ref List<PLPipe> pipeDataList, Transform transf)
        {
            // Walks the subtree under pipeNext depth first and applies transf to each descendant's
            // start and end points, and to its head point when HT is non-zero. pipeNext itself is
            // not transformed, and only records change, not pipes already in the model.
            PLPipe childPipe = null;
            XYZ tpt = null;

            for (var j = 0; j < pipeNext.SCount; j++)
            {
                childPipe = null;
                var dataIndex1 = -1;
                if (j == 0) { dataIndex1 = pipeNext.SegmentIndex1; }
                else if (j == 1) { dataIndex1 = pipeNext.SegmentIndex2; }
                else if (j == 2) { dataIndex1 = pipeNext.SegmentIndex3; }

                // A child position beyond the first three leaves dataIndex1 at -1, so such
                // children are never reached.
                if (dataIndex1 != -1)
                {
                    childPipe = pipeDataList[dataIndex1];
                }
                if (childPipe != null)
                {
                    //转换坐标偏移量
                    tpt = transf.OfPoint(childPipe.StartPoint);
                    childPipe.StartPoint = tpt;
                    tpt = transf.OfPoint(childPipe.EndPoint);
                    childPipe.EndPoint = tpt;
                    if (childPipe.HT != 0)
                    {
                        tpt = transf.OfPoint(childPipe.HeadPoint);
                        childPipe.HeadPoint = tpt;
                    }

                    pipeDataList[dataIndex1] = childPipe;
                    UpdateFollowPipeHead(childPipe, ref pipeDataList, transf);
                }

            }
        }

        //parent必须垂直,将next平行于parent，并与parent相交，并更新GetFollowSpHead
        public bool MakeSureSameLine(Connector parent, Connector next, ref List<PLPipe> pipeDataList, int currentParent, PLPipe pipeDataParent)
        {
            // Counterpart of MakeSurePerperdicular for the run: next's pipe is rebuilt from the
            // end point of parent's pipe along parent's own direction with its old length, its
            // matching child record updated and descendants rotated. Pipes already exactly
            // parallel are left alone; the result is always true.
            var flag = true;
            var pipe = (parent.Owner) as Pipe;
            var pipe1 = (next.Owner) as Pipe;

            if (!IsPipeParallel(pipe, pipe1))
            {
                //获取曲线
                var lc = pipe1.Location as LocationCurve;
                var mc = lc.Curve;

                //线的长度
                var oldLength = mc.Length;

                //线两端的点坐标
                var mcEvp = VerTools.GetCurveEndPoint(mc, 0);
                var mcEvp1 = VerTools.GetCurveEndPoint(mc, 1);
                // Here the old direction is taken before the end points are flattened, so any Z
                // part still enters the cross product and angle.
                var lineVector = mcEvp1 - mcEvp;

                //强制2个点高度为0
                mcEvp = mcEvp + new XYZ(0, 0, -1 * mcEvp.Z);
                mcEvp1 = mcEvp1 + new XYZ(0, 0, -1 * mcEvp1.Z);


                //获取平行管线的方向
                var pcf = (pipe.Location as LocationCurve);
                var line = pcf.Curve;
                var parLength = line.Length;
                //平行管线的坐标点
                var pvp = VerTools.GetCurveEndPoint(line, 0);
                var pvp1 = VerTools.GetCurveEndPoint(line, 1);

                var perdDirection = (pvp1 - pvp);
                perdDirection = perdDirection.Normalize();


                // A parent running from (0, 0) to (10, 0) and a next pipe 4 ft long give a new
                // line from (10, 0) to (14, 0).
                var newPosyEpt = pvp1 + perdDirection * oldLength;

                var nLine = VerTools.CreateLineBound(pipe1.Document.Application.Create, pvp1, newPosyEpt);
                lc.Curve = nLine;

                var angleRadianZ = 0.0;
                if ((lineVector.CrossProduct(perdDirection).Z > 0))
                {
                    angleRadianZ = lineVector.AngleTo(perdDirection);
                }
                else
                {
                    angleRadianZ = lineVector.AngleTo(perdDirection) * -1;
                }

                var rotation = Transform.CreateRotationAtPoint(new XYZ(0, 0, 1), angleRadianZ, pvp1);

                //开始遍历数据，找到符合条件管道对象进行
                PLPipe pipeNext = null;
                var dataIndex = 0;
                for (var j = 0; j < pipeDataParent.SCount; j++)
                {
                    dataIndex = -1;
                    if (j == 0) { dataIndex = pipeDataParent.SegmentIndex1; }
                    else if (j == 1) { dataIndex = pipeDataParent.SegmentIndex2; }
                    else if (j == 2) { dataIndex = pipeDataParent.SegmentIndex3; }
                    //仅相差一个小数位数才符合要求
                    if (pipeDataList[dataIndex].StartPoint.DistanceTo(mcEvp) < 0.1 && pipeDataList[dataIndex].EndPoint.DistanceTo(mcEvp1) < 0.1)
                    {
                        pipeNext = pipeDataList[dataIndex];
                        break;
                    }
                }
                //第dataIndex个数据需要更新

                if (pipeNext != null)
                {
                    pipeNext.EndPoint = new XYZ(newPosyEpt.X, newPosyEpt.Y, 0);
                    if (pipeNext.HT != 0)
                    {
                        //向上向下挂架
                        pipeNext.HeadPoint = new XYZ(newPosyEpt.X, newPosyEpt.Y, 0);

                    }
                    pipeDataList[dataIndex] = pipeNext;
                }
                //处理pipeNext的子管
                if (pipeNext != null)
                {
                    UpdateFollowPipeHead(pipeNext, ref pipeDataList, rotation);
                }

            }
            return flag;
        }

        //缩进与十字中垂直管线
        public void ShortenCrossPipes(Connector c1, Connector c2, Connector c3, Connector c4)
        {
            // Adjusts all four pipes of a cross at their connector ends by the same amount through
            // ShortenPipe; with both sizes negative, each pipe is lengthened by 0.0172 ft at that
            // end.
            var pipe1 = c1.Owner as Pipe;
            var pipe2 = c2.Owner as Pipe;
            var pipe3 = c3.Owner as Pipe;
            var pipe4 = c4.Owner as Pipe;

            var parSize = -.0344;//实际0.0344
            var perdSize = -.0344;

            ShortenPipe(pipe1, c1, parSize);
            ShortenPipe(pipe2, c2, parSize);
            ShortenPipe(pipe3, c3, perdSize);
            ShortenPipe(pipe4, c4, perdSize);

        }

        public void ShortenPipe(Pipe p, Connector c, double dist)
        {
            // Moves whichever end of p lies nearer to c by dist / 2 along the pipe: a positive
            // dist pulls that end inward, a negative one pushes it outward. dist -0.0344 moves a
            // start end 0.0172 ft outward.
            var logc1 = p.Location as LocationCurve;
            var spt1 = VerTools.GetCurveEndPoint(logc1.Curve, 0);
            var ept1 = VerTools.GetCurveEndPoint(logc1.Curve, 1);

            var direc1 = (ept1 - spt1).Normalize();

            XYZ newPoint;
            Line nLine1 = null;
            // When both ends are equally far from the connector, the end point is the one moved.
            if (spt1.DistanceTo(c.Origin) < ept1.DistanceTo(c.Origin))
            {
                newPoint = spt1 + direc1 * dist / 2;
                nLine1 = VerTools.CreateLineBound(p.Document.Application.Create, newPoint, ept1);
            }
            else
            {
                newPoint = ept1 - direc1 * dist / 2;
                nLine1 = VerTools.CreateLineBound(p.Document.Application.Create, spt1, newPoint);
            }
            logc1.Curve = nLine1;

        }

        //管道近似平行，喷淋专用,角度小于约3度
        public bool IsPipeParallelApprox(Pipe p1, Pipe p2)
        {
            // AngleTo returns 0 to π, so the sine is never negative and both same and opposite
            // directions give values near 0; the 0.05 limit is about 2.9 degrees.
            var flag = true;

            var line1 = (p1.Location as LocationCurve).Curve as Line;
            var line2 = (p2.Location as LocationCurve).Curve as Line;
            if (Math.Sin(line1.Direction.AngleTo(line2.Direction)) < 0.05)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }

            return flag;
        }

        //管道平行
        public bool IsPipeParallel(Pipe p1, Pipe p2)
        {
            var flag = true;
            var line1 = (p1.Location as LocationCurve).Curve as Line;
            var line2 = (p2.Location as LocationCurve).Curve as Line;
            // A sine below 1e-5 means within about 0.0006 degrees; this is what exact parallel
            // means for the fitting helpers.
            if (Math.Abs(Math.Sin(line1.Direction.AngleTo(line2.Direction))) < 0.00001)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }

            return flag;
        }

        //管道垂直
        public bool IsPipePerpendicular(Pipe p1, Pipe p2)
        {
            var flag = true;

            var line1 = (p1.Location as LocationCurve).Curve as Line;
            var line2 = (p2.Location as LocationCurve).Curve as Line;
            // |cos| below 1e-5 means within about 0.0006 degrees of a right angle.
            if (Math.Abs(Math.Cos(line1.Direction.AngleTo(line2.Direction))) < 0.00001)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        public void CreateUPipes(Document doc, PipingSystemType pipingType, Level level, XYZ pt1, XYZ pt2, Connector conn1, Connector conn2, PipeType pt, double heightOffset, int size)
        {
            // Replaces a direct joint between two distant collinear ends with a detour: a vertical
            // pipe from pt1 to heightOffset, a horizontal pipe at that height, a vertical pipe
            // back to pt2, and four elbows chaining conn1 through to conn2. Any failed elbow
            // throws to the caller.
            var heightVector = new XYZ(0, 0, heightOffset);
            Pipe p1 = null;
            Pipe p2 = null;
            Pipe p3 = null;
            p1 = Pipe.Create(doc, pipingType.Id, pt.Id, level.Id,
                                   pt1, pt1 + heightVector);

            p2 = Pipe.Create(doc, pipingType.Id, pt.Id, level.Id,
                                   pt1 + heightVector, pt2 + heightVector);

            p3 = Pipe.Create(doc, pipingType.Id, pt.Id, level.Id,
                                   pt2 + heightVector, pt2);
            var pc1_1 = GetConnector(p1, pt1);
            var pc1_2 = GetConnector(p1, pt1 + heightVector);

            var pc2_1 = GetConnector(p2, pt1 + heightVector);
            var pc2_2 = GetConnector(p2, pt2 + heightVector);

            var pc3_1 = GetConnector(p3, pt2 + heightVector);
            var pc3_2 = GetConnector(p3, pt2);

            // Elbows are made in order along the path, from the existing pipe end at pt1 to the
            // existing pipe end at pt2.
            doc.Create.NewElbowFitting(conn1, pc1_1);
            doc.Create.NewElbowFitting(pc1_2, pc2_1);
            doc.Create.NewElbowFitting(pc2_2, pc3_1);
            doc.Create.NewElbowFitting(pc3_2, conn2);
        }

        //辅助代码
        //字符串格式转换为坐标
        public XYZ ConvertStringToPoint(string value, XYZ RevitAlign, XYZ DWGAlignPt)
        {
            // Turns "x,y,z" in DWG millimetres into Revit feet: subtract the DWG alignment point,
            // divide by 304.8, add the Revit insertion point. "1000,2000,0" with DWG point
            // (500,500,0) and insertion (10,20,3) gives about (11.64, 24.92, 3). Fewer than three
            // parts returns null; extra parts are ignored.
            XYZ result = null;

            string[] strPipe = value.Split(',');
            int iii = 0;
            if (strPipe.GetLength(iii) >= 3)
            {
                result = (new XYZ(double.Parse(strPipe[0]), double.Parse(strPipe[1]), double.Parse(strPipe[2])) - DWGAlignPt) / 304.8 + RevitAlign;
            }
            return result;
        }

        //辅助函数
        //提取一个管道的矢量方向
        public XYZ GetPipeVector(Pipe pipe)
        {
            //获取曲线
            var lc = pipe.Location as LocationCurve;
            // The vector points from the curve's end to its start; callers only use it in sine
            // tests, where the sign does not matter.
            var mc = lc.Curve;

            XYZ vector;

            //准备坐标
            //---------------坐标---------------------
            vector = VerTools.GetCurveEndPoint(mc, 0) - VerTools.GetCurveEndPoint(mc, 1);

            var vectorpt = vector.Normalize();
            return vectorpt;
        }

        //提取管道的一个节点
        public Connector GetConnector(Pipe pipe, XYZ EPt)
        {
            // Returns the first connector of the pipe whose origin lies within 0.1 ft (about 30
            // mm) of EPt, or null when none is that close, for example when looked up at the wrong
            // height.
            Connector conn = null;
            var pc = (pipe as MEPCurve).ConnectorManager;
            //端点列表
            foreach (Connector c in pc.Connectors)
            {
                if (c.Origin.DistanceTo(EPt) < 0.1)
                {
                    conn = c;
                    break;
                }
            }
            return conn;
        }

    }
}
