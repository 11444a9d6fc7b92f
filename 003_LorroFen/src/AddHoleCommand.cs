/*
 * Cuts wall openings around ducts, pipes and cable trays picked either in the host model or inside
 * a linked Revit model. After a license check, the command reads sizes, offsets and type choices
 * from a dialog and starts one transaction. It picks the curves through a selection filter and
 * passes each one to a HoleUtilities cut routine. Some settings travel through static fields on
 * HoleUtilities rather than as arguments, so they are assigned before the cut calls that follow.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using HoleUtilities = HoleTools.HoleUtilities;

[Transaction(TransactionMode.Manual)]
public class AddHoleCommand : IExternalCommand
{
    /// <summary>
    /// Returns Cancelled without opening the dialog when the license check fails; otherwise the
    /// outcome of CutHoles is returned unchanged.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        //验证License
        if (!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        return CutHoles(commandData);
    }

    /// <summary>
    /// Returns Cancelled if the dialog or any pick is cancelled, and Succeeded once the transaction
    /// commits.
    /// </summary>
    internal Result CutHoles(ExternalCommandData commandData)
    {
        UIApplication app = commandData.Application;
        Document doc = app.ActiveUIDocument.Document;
        FormHole form = new FormHole();
        // Any dialog result other than Cancel continues, and no transaction exists on the cancel
        // path.
        if (form.ShowDialog() != DialogResult.Cancel)
        {
            Selection selection = app.ActiveUIDocument.Selection;
            //首先根据窗体参数设置,设定初始信息,选择图元的外部过滤器
            DuctOrPipeFilter mepFilter = new DuctOrPipeFilter();
            mepFilter.elementType = form.pipeOrDuct;
            // One transaction wraps every cut in the run, so a failed pick rolls back the whole
            // command instead of leaving some openings behind.
            Transaction trans = new Transaction(doc);
            trans.Start("AddHole");
            // This is a static value shared by all later cut calls, so it must be set before the
            // loops start.
            HoleUtilities.heightRelative0 = form.heightRelative0;
            //如果用户选择的是管道所在的链接模型中的管道
            if (form.mepCurveLocation == MEPCurveModel.Linked)
            {
                //声明所选择链接管道所在的链接模型
                Document linkDoc = null;
                IList<Reference> selRef = null;
                RevitLinkInstance linkInstance = null;

                try
                {
                    // The link instance is picked first because its document is needed to resolve
                    // the linked element ids picked next.
                    Reference refer = selection.PickObject(ObjectType.Element, new RevitLinkedModelFilter(), "先选择Revit链接模型对象");
                    linkInstance = doc.GetElement(refer) as RevitLinkInstance;
                    linkDoc = linkInstance.GetLinkDocument();
                    // This flag must be set before PickObjects, since AllowElement reads it on
                    // every element the cursor passes over.
                    mepFilter.isInLinkedModel = true;
                    VerTools.ClearSelection(selection);
                    selRef = selection.PickObjects(ObjectType.LinkedElement, mepFilter, "选择参与开洞口的管道,桥架");
                }
                catch (Exception)
                {
                    // Cancelling either pick raises an exception here, and the rollback discards
                    // the transaction that was started before the picks.
                    trans.RollBack();
                    return Result.Cancelled;
                }
                //根据选择的管道,洞口配置参数进行开洞
                foreach (Reference r in selRef)
                {
                    // LinkedElementId only has meaning inside linkDoc, so the element is looked up
                    // there and not in the host document.
                    ElementId eId = r.LinkedElementId;
                    Element targetLinkElement = linkDoc.GetElement(eId);
                    if (targetLinkElement is Duct)
                    {
                        // The filter does not restrict linked picks by type, so this loop applies
                        // the dialog's type choice itself; a duct picked while only pipes are
                        // chosen is skipped.
                        if (form.pipeOrDuct == TargetMEPCurveType.Duct || form.pipeOrDuct == TargetMEPCurveType.PipeDuct
                            || form.pipeOrDuct == TargetMEPCurveType.CableDuct || form.pipeOrDuct == TargetMEPCurveType.All)
                        {
                            Duct d = targetLinkElement as Duct;
                            // Default size mode sends false and Custom sends true; any other mode
                            // value keeps the initial true.
                            bool product = true;
                            if (form.ductSizeMode == HoleSizeMode.Default)
                            {
                                product = false;
                            }
                            else if (form.ductSizeMode == HoleSizeMode.Custom)
                            {
                                product = true;
                            }
                            // Dialog sizes are in millimetres and are divided by 304.8 to get
                            // Revit's internal feet; for example, 300 mm becomes about 0.984 ft.
                            HoleUtilities.CutWallByDuctLinkedModel(doc, linkDoc, linkInstance, d, product, form.ductHeight / 304.8, form.ductWidth / 304.8, form.ductHeight / 304.8, (form.ductOffset) / 304.8);
                        }
                    }
                    else if (targetLinkElement is Pipe)
                    {
                        if (form.pipeOrDuct == TargetMEPCurveType.Pipe || form.pipeOrDuct == TargetMEPCurveType.PipeDuct
                            || form.pipeOrDuct == TargetMEPCurveType.PipeCable || form.pipeOrDuct == TargetMEPCurveType.All)
                        {
                            Pipe p = targetLinkElement as Pipe;
                            bool product = true;
                            if (form.pipeSizeMode == HoleSizeMode.Default)
                            {
                                product = false;
                            }
                            else if (form.pipeSizeMode == HoleSizeMode.Custom)
                            {
                                product = true;
                            }
                            // The casing choice is passed through a static field, so it is
                            // assigned just before each pipe cut reads the current dialog value.
                            HoleUtilities.hasCasing = form.hasCasing;
                            HoleUtilities.CutWallByPipeLinkedModel(doc, linkDoc, linkInstance, p, product, form.casingDiameter / 304.8, form.pipeOffset / 304.8, form.upperPipeLevel);
                        }
                    }
                    else if (targetLinkElement is Autodesk.Revit.DB.Electrical.CableTray)
                    {
                        // Cable trays are processed only for the tray, tray-plus-duct,
                        // pipe-plus-tray or All choices.
                        if (form.pipeOrDuct == TargetMEPCurveType.CableTray || form.pipeOrDuct == TargetMEPCurveType.CableDuct
                        || form.pipeOrDuct == TargetMEPCurveType.PipeCable || form.pipeOrDuct == TargetMEPCurveType.All)
                        {
                            Autodesk.Revit.DB.Electrical.CableTray tray = targetLinkElement as Autodesk.Revit.DB.Electrical.CableTray;
                            bool product = true;
                            if (form.traySizeMode == HoleSizeMode.Default)
                            {
                                product = false;
                            }
                            else if (form.traySizeMode == HoleSizeMode.Custom)
                            {
                                product = true;
                            }
                            HoleUtilities.CutWallByTrayLinkedModel(doc, linkDoc, linkInstance, tray, product, form.trayHeight / 304.8, form.trayWidth / 304.8, (form.trayHeight ) / 304.8, (form.trayOffset ) / 304.8);
                        }
                    }
                }
            }
            //否则,用户选择的是当前团队模型中的管道
            else if (form.mepCurveLocation == MEPCurveModel.Document)
            {
                IList<Reference> selRef = null;
                // With the flag cleared, the filter applies its type-specific branches, so only
                // the chosen kinds of curve can be picked here.
                mepFilter.isInLinkedModel = false;
                try
                {
                    selRef = selection.PickObjects(ObjectType.Element, mepFilter, "在当前模型中选择参与开洞口的管道");
                }
                catch (Exception)
                {
                    trans.RollBack();
                    return Result.Cancelled;
                }
                //根据选择的管道,洞口配置参数进行开洞
                foreach (Reference r in selRef)
                {
                    Element ele = doc.GetElement(r);
                    if (ele is Duct)
                    {
                        Duct d = ele as Duct;
                        bool product;
                        // Unlike the linked branch, every mode other than Default means custom
                        // sizing here.
                        if (form.ductSizeMode == HoleSizeMode.Default)
                        {
                            product = false;
                        }
                        else
                        {
                            product = true;
                        }
                        // No type check against pipeOrDuct is needed in this loop, because the
                        // selection filter has already limited what could be picked.
                        HoleUtilities.CutWallByDuct(doc, d, product, form.ductHeight / 304.8, form.ductWidth  / 304.8, (form.ductHeight) / 304.8, (form.ductOffset) / 304.8);
                    }
                    else if (ele is Pipe)
                    {
                        Pipe p = ele as Pipe;
                        bool product;
                        if (form.pipeSizeMode == HoleSizeMode.Default)
                        {
                            product = false;
                        }
                        else
                        {
                            product = true;
                        }
                        HoleUtilities.hasCasing = form.hasCasing;
                        HoleUtilities.CutWallByPipe(doc, p, product, form.casingDiameter / 304.8, form.pipeOffset / 304.8, form.upperPipeLevel);
                    }
                    else if (ele is Autodesk.Revit.DB.Electrical.CableTray)
                    {
                        Autodesk.Revit.DB.Electrical.CableTray tray = ele as Autodesk.Revit.DB.Electrical.CableTray;
                        bool product;
                        if (form.traySizeMode == HoleSizeMode.Default)
                        {
                            product = false;
                        }
                        else
                        {
                            product = true;
                        }
                        HoleUtilities.CutWallByTray(doc, tray, product, form.trayHeight / 304.8, form.trayWidth / 304.8, (form.trayHeight) / 304.8, (form.trayOffset) / 304.8);
                    }
                }
            }
            // If mepCurveLocation is neither Linked nor Document, nothing is picked, yet the empty
            // transaction still commits and Succeeded is returned.
            trans.Commit();
            return Result.Succeeded;
        }
        else
        {
            return Result.Cancelled;

        }
    }
}

#region 选择过滤器类

/// <summary>
/// 管道开洞口选择过滤器
/// </summary>
public class DuctOrPipeFilter : ISelectionFilter
{
    /// <summary>
    /// Both fields must be set by the caller before a pick starts, because AllowElement reads them
    /// on every call.
    /// </summary>
    public TargetMEPCurveType elementType;
    public bool isInLinkedModel;
    /// <summary>
    /// 根据配置参数elementType过滤风管、管道或桥架，其余情况允许全部管线及链接模型
    /// </summary>
    public bool AllowElement(Element elem)
    {
        // When isInLinkedModel is true, the first condition always holds, so this branch accepts
        // only ducts and link instances, and the later branches run only for host-model picks. For
        // example, with elementType Pipe and isInLinkedModel false, the first test fails and the
        // second accepts only Pipe elements.
        bool flag = false;
        if (elementType ==TargetMEPCurveType.Duct || isInLinkedModel)
        {
            if (elem is Duct)
            {
                flag = true;
            }
            else if (elem is RevitLinkInstance && isInLinkedModel)
            {
                flag = true;
            }
        }
        else if (elementType == TargetMEPCurveType.Pipe || isInLinkedModel)
        {
            if (elem is Pipe)
            {
                flag = true;
            }
            else if (elem is RevitLinkInstance && isInLinkedModel)
            {
                flag = true;
            }
        }
        else if (elementType == TargetMEPCurveType.CableTray || isInLinkedModel)
        {
            if (elem is Autodesk.Revit.DB.Electrical.CableTray)
            {
                flag = true;
            }
            else if (elem is RevitLinkInstance && isInLinkedModel)
            {
                flag = true;
            }
        }
        else
        {
            // Reached only for combined or All types outside a linked pick: accepts a duct, pipe
            // or cable tray only when the chosen type covers it, and any link instance.
            if ((elem is Duct && (elementType == TargetMEPCurveType.PipeDuct || elementType == TargetMEPCurveType.CableDuct || elementType == TargetMEPCurveType.All))
                || (elem is Pipe && (elementType == TargetMEPCurveType.PipeDuct || elementType == TargetMEPCurveType.PipeCable || elementType == TargetMEPCurveType.All))
                || (elem is Autodesk.Revit.DB.Electrical.CableTray && (elementType == TargetMEPCurveType.CableDuct || elementType == TargetMEPCurveType.PipeCable || elementType == TargetMEPCurveType.All))
                || elem is RevitLinkInstance)
            {
                flag = true;
            }
        }
        return flag;
    }

    /// <summary>
    /// Every reference is accepted, so AllowElement is the only test this filter applies.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}

#endregion
