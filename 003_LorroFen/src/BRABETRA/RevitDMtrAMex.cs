/*
 * Two Revit commands with the same flow, one building a foundation bed and one building plaster on
 * elements inside a linked model. Each shows its settings dialog, then requires exactly one
 * preselected Revit link with a loaded document, asks the user to pick elements, and passes the
 * link transform, the dialog data and the first picked reference to a builder class. The builder
 * runs inside a transaction group that is assimilated whether it succeeds, fails or throws, so its
 * changes end up as one undo entry. Errors are written to a record under the program's startup
 * path. CommonFun only has an empty constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Management;

using System.Windows.Forms;
using System.Xml.Serialization;
using System.Windows;
using PCE;
using Autodesk.Revit.DB.Architecture;


using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;

namespace BRABETRA
{
    /// <summary>
    /// Manual transaction mode is needed because the command opens its own transaction group.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class CommandFoundationBed : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;

            CreateFoundationBedForm creatFoundationForm = new CreateFoundationBedForm(Utility.WinHandle);
            FoundationBedData foundationData = new FoundationBedData();
            WaterProof waterProof = new WaterProof();

            Autodesk.Revit.UI.Selection.Selection select = commandData.Application.ActiveUIDocument.Selection;
            IList<Reference> pickObjList;
            Autodesk.Revit.UI.Selection.ObjectType objType = ObjectType.Element;
            List<EleAndLink> eleAndLinks = new List<EleAndLink>();

            HideWarning hideWarning = new HideWarning();
            HideWarning hideWarning1 = new HideWarning();
            Transaction transPath = new Transaction(doc, Guid.NewGuid().ToString());
            TransactionGroup trans = new TransactionGroup(doc, "流化板");
            CreateFoundationBed foundatbedBlock = null;


            // Closing the dialog with anything but OK cancels without touching the model.
            if (creatFoundationForm.ShowDialog() == DialogResult.OK)
            {
                // 获得程序调用路径
                string path = System.Windows.Forms.Application.StartupPath;

                //获得弹窗中的数据
                creatFoundationForm.GetData(out foundationData);
                // The startup path is also where exceptions are logged below.
                foundationData.LocationPath = path;

                // The current selection must be exactly one element, and it must be a link
                // instance.
                if (select.GetElementIds().Count == 1)
                {
                    ElementId eleID = select.GetElementIds().First();
                    Element ele = doc.GetElement(eleID);
                    RevitLinkInstance link = ele as RevitLinkInstance;
                    if (link != null)
                    {
                        Document linkDOC = link.GetLinkDocument();
                        if (linkDOC != null)
                        {
                            pickObjList = new List<Reference>();
                            // Only the first picked reference is kept for the foundation bed.
                            pickObjList.Add(select.PickObjects(objType).First());
                            //返回选择集
                            foreach (Reference referList in pickObjList)
                            {
                                ElementId id = referList.ElementId;      //获得当前参考位置的ID
                                Element ele2 = linkDOC.GetElement(id);   //Document.GetElement（）返回参考图元的ID

                                eleAndLinks.Add(new EleAndLink(ele2, link));
                            }
                            // The dialog data is copied field by field into the WaterProof
                            // settings the builder reads.
                            waterProof.Width = foundationData.Width;
                            waterProof.Length = foundationData.Length;
                            waterProof.Height = foundationData.Height;
                            waterProof.Level = foundationData.Level;
                            waterProof.Thickness = foundationData.Thickness;
                            waterProof.WaterType = foundationData.WaterType;
                            waterProof.SidePour = foundationData.SidePour;
                            waterProof.LevelSandHeight = foundationData.LevelSandHeight;

                            // Warnings are suppressed before the group starts, and a second
                            // HideWarning runs after it is assimilated.
                            hideWarning.Execute(doc);
                            trans.Start();
                            try
                            {
                                // The link transform lets the builder place geometry from the
                                // linked element in host coordinates.
                                foundatbedBlock = new CreateFoundationBed(doc, link.GetTransform(), waterProof, pickObjList.First());

                                if (foundatbedBlock.Execute())
                                {
                                    // Assimilate merges every transaction committed inside the
                                    // group into one undo entry named by the group.
                                    trans.Assimilate();
                                    hideWarning1.Execute(doc);
                                    doc.Regenerate();
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }
                                // On failure the group is still assimilated, so any changes the
                                // builder already committed stay in the model.
                                trans.Assimilate();
                                hideWarning1.Execute(doc);
                                doc.Regenerate();
                                return Autodesk.Revit.UI.Result.Failed;
                            }
                            catch (Exception e)
                            {
                                trans.Assimilate();
                                hideWarning1.Execute(doc);
                                doc.Regenerate();

                                // The exception is logged and the method falls through to return
                                // Failed.
                                PCE.Utility.WriteRecord(path, e, false);
                            }
                            return Autodesk.Revit.UI.Result.Failed;
                        }
                        // A link whose document is not loaded fails here without a message.
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                    else
                    {
                        TaskDialog taskDialog = new TaskDialog("错误");
                        taskDialog.MainContent = "请选择一个链接！";
                        taskDialog.Show();
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                }
                else if (select.GetElementIds().Count == 0)
                {
                    // With nothing selected the command ends as succeeded and does nothing.
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                else
                {
                    TaskDialog taskDialog = new TaskDialog("错误");
                    taskDialog.MainContent = "只能选择1个链接！";
                    taskDialog.Show();
                    // Selecting several elements shows an error and reports Cancelled.
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
            }
            else
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }
        }
    }

    /// <summary>
    /// Same flow as CommandFoundationBed, but builds plaster from PlasterData.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class CommandPlaster : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            CreatePlasterForm creatPlasterForm = new CreatePlasterForm();
            Autodesk.Revit.UI.Selection.Selection select = commandData.Application.ActiveUIDocument.Selection;
            HideWarning hideWarning = new HideWarning();
            CreatePlaster plaster;
            TransactionGroup trans = new TransactionGroup(doc, "CommandPlaster");

            IList<Reference> pickObjList = new List<Reference>();
            Autodesk.Revit.UI.Selection.ObjectType objType = ObjectType.Element;
            List<EleAndLink> eleAndLinks = new List<EleAndLink>();
            PlasterData PlasterData = new PlasterData();

            if (creatPlasterForm.ShowDialog() == DialogResult.OK)
            {
                // 获得程序调用路径
                string path = System.Windows.Forms.Application.StartupPath;
                //获得弹窗中的数据
                creatPlasterForm.GetData(out PlasterData);
                PlasterData.LocationPath = path;
                if (select.GetElementIds().Count == 1)
                {
                    ElementId eleID = select.GetElementIds().First();
                    Element ele = doc.GetElement(eleID);
                    RevitLinkInstance link = ele as RevitLinkInstance;
                    if (link != null)
                    {
                        Document linkDOC = link.GetLinkDocument();
                        if (linkDOC != null)
                        {
                            // All picked references are kept, though only the first reaches
                            // CreatePlaster.
                            pickObjList = select.PickObjects(objType);
                            //返回选择集
                            foreach (Reference referList in pickObjList)
                            {
                                ElementId id = referList.ElementId;      //获得当前参考位置的ID
                                Element ele2 = linkDOC.GetElement(id);   //Document.GetElement（）返回参考图元的ID
                                eleAndLinks.Add(new EleAndLink(ele2, link));
                            }

                            // Only one HideWarning runs here, before the group starts.
                            hideWarning.Execute(doc);

                            //捕获异常
                            try
                            {
                                //开始事件
                                trans.Start();
                                plaster = new CreatePlaster(doc, link.GetTransform(), PlasterData, pickObjList.First());
                                if (plaster.Execute())
                                {
                                    // Success and failure both assimilate the group, so committed
                                    // changes stay in one undo entry.
                                    trans.Assimilate();
                                    doc.Regenerate();
                                    return Autodesk.Revit.UI.Result.Succeeded;
                                }
                                else
                                {
                                    trans.Assimilate();
                                    doc.Regenerate();
                                    return Autodesk.Revit.UI.Result.Failed;
                                }

                            }
                            catch (Exception e)
                            {
                                trans.Assimilate();
                                doc.Regenerate();

                                // Errors go to the same record under the startup path and the
                                // command reports Failed.
                                Utility.WriteRecord(path, e, false);
                                return Autodesk.Revit.UI.Result.Failed;
                            }
                        }
                        else
                        {
                            // Unlike the foundation command, an unloaded link shows the same error
                            // as a non-link selection.
                            TaskDialog taskDialog = new TaskDialog("错误");
                            taskDialog.MainContent = "请选择一个链接！";
                            taskDialog.Show();
                            return Autodesk.Revit.UI.Result.Failed;
                        }
                    }
                    else
                    {
                        TaskDialog taskDialog = new TaskDialog("错误");
                        taskDialog.MainContent = "请选择一个链接！";
                        taskDialog.Show();
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                }
                else if (select.GetElementIds().Count == 0)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                else
                {
                    TaskDialog taskDialog = new TaskDialog("错误");
                    taskDialog.MainContent = "只能选择1个链接！";
                    taskDialog.Show();
                    // Selecting several elements reports Failed here, where the foundation command
                    // reports Cancelled.
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            else
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }
        }
    }

    /// <summary>
    /// Holds no state or members beyond a parameterless constructor.
    /// </summary>
    internal class CommonFun
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommonFun()
        {
        }
    }
}
