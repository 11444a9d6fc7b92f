/*
 * Copies and recolours the materials of Revit MEP system types, and adds view filters that colour
 * duct and pipe curves by system name. creat copies the material of each system type whose name
 * matches a duct or pipe entry and recolours the copy by the entry's cut scheme. It records the
 * entry's colour in NewMaterialNameColor and assigns the copy to system types of the selected
 * classifications, with newMaterialName choosing each copy's name. CreatMechParameterFilter and
 * CreatPipeParameterFilter then build one parameter filter per entry and set its colour overrides
 * on the active view. Document, the data lists, the classification lists and NewMaterialNameColor
 * must all be set before any call, and each method starts and commits its own transactions, so the
 * caller must not hold one open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using System.Windows.Controls;

namespace SystemManagerRevise
{
    /// <summary>
    /// 关键命令处理，用于处理删除，修改删除属性 线管设置,线管颜色，风管颜色，风管设置，
    /// </summary>
    class Command
    {
        /// <summary>
        /// Every method reads and changes this document; the filter methods use it for all their
        /// work.
        /// </summary>
        public Document Document { get; set; }
        /// <summary>
        /// Pipe entries: each Name is matched exactly against system type names in creat, and is
        /// the contains text of a filter rule in CreatPipeParameterFilter.
        /// </summary>
        public List<PipeDate> pipedatas { get; set; }
        /// <summary>
        /// Duct entries, used the same way by creat and CreatMechParameterFilter.
        /// </summary>
        public List<MechData> mechdatas { get; set; }
        //记录要删除的数据
        public List<int> getMechDelect { get; set; }
        public List<int> getPipeDelect { get; set; }
        //记录要转换的数据
        public List<int> getDuctSeleClassification { get; set; }
        /// <summary>
        /// The piping counterpart of getDuctSeleClassification, read in creat's pipe pass.
        /// </summary>
        public List<int> getPipeSeleClassification { get; set; }

        //新添加的材质的名字
        public Dictionary<string, Autodesk.Revit.DB.Color> NewMaterialNameColor;
        #region 生成新的材质
        /// <summary>
        /// Runs two passes, ducts then pipes, each in its own transaction, and fills
        /// NewMaterialNameColor along the way for the filter methods to read afterwards.
        /// </summary>
        public void creat()
        {
            // Finds a solid fill pattern, which the "实体" scheme puts on both cut patterns of a new
            // material.
            FilteredElementCollector collectorSolid = new FilteredElementCollector(Document);
            collectorSolid.OfClass(typeof(FillPatternElement));
            FillPatternElement fillpattern = (from fillpatternEle in collectorSolid
                                              let fillpattern1 = fillpatternEle as FillPatternElement
                                              where fillpattern1.GetFillPattern().IsSolidFill
                                              select fillpattern1).FirstOrDefault();
            /////遍历mechdatas去生成新的材质
            /////MEP系统材质 
            Transaction transaction = new Transaction(Document, "create Meterial");
            transaction.Start();
            #region 新增材质的代码
            // MEPSystemType covers both mechanical and piping system types, so a duct entry whose
            // name matches a piping type also gets a copy made, but only mechanical types are
            // assigned one below. One copy is made for each matching system type.
            foreach (MEPSystemType mep in new FilteredElementCollector(Document).WhereElementIsElementType().OfClass(typeof(Autodesk.Revit.DB.MEPSystemType)))
            {
                foreach (var mech in mechdatas)
                {
                    if (mep.Name == mech.Name)
                    {
                        ElementId materialId;
                        materialId = mep.GetMaterialId();
                        Material material = Document.GetElement(materialId) as Material;
                        // System types without a material are skipped with nothing logged.
                        if (material == null)
                            continue;
                        string newMatrialName = newMaterialName(material.Name);
                        CAppAction.outLog("正在生成新材质：" + newMatrialName);
                        // Duplicate leaves the original material as it is; only the copy is
                        // recoloured and assigned.
                        ElementId newmadID = material.Duplicate(newMatrialName).Id;
                        Material newmat = Document.GetElement(newmadID) as Material;

                        bool isShare = newmat.UseRenderAppearanceForShading;
                        string cutsheme = mech.CutScheme;
                        bool isSetCut = newmat.UseRenderAppearanceForShading;

                        // "无" changes only the shading colour. A cut scheme other than "无" or "实体"
                        // leaves the copy with the original's colours, though it is still
                        // assigned.
                        if (cutsheme == "无")
                        {
                            isSetCut = false;
                            newmat.Color = new Autodesk.Revit.DB.Color((byte)mech.Red, (byte)mech.Green, (byte)mech.Blue);
                        }
                        else if (cutsheme == "实体")
                        {
                            // "实体" puts the solid pattern on both cut layers, makes them visible,
                            // and takes the surface pattern colours from the entry's cut and
                            // background-cut values.
                            isSetCut = true;
                            newmat.CutForegroundPatternId = fillpattern.Id;
                            newmat.CutBackgroundPatternId = fillpattern.Id;
                            newmat.Color = new Autodesk.Revit.DB.Color((byte)mech.Red, (byte)mech.Green, (byte)mech.Blue);
                            newmat.SurfaceBackgroundPatternColor = new Autodesk.Revit.DB.Color((byte)mech.BackgroudcutRed, (byte)mech.BackgroudcutGreen, (byte)mech.BackgroudcutBlue);
                            newmat.SurfaceForegroundPatternColor = new Autodesk.Revit.DB.Color((byte)mech.CutRed, (byte)mech.CutGreen, (byte)mech.CutBlue);
                            newmat.CutForegroundPatternVisible = true;
                            newmat.CutBackgroundPatternVisible = true;
                        }
                        // Only the first colour recorded for a name is kept; a later copy for the
                        // same name does not replace it.
                        if (!NewMaterialNameColor.Keys.Any(a => a.Equals(mech.Name)))
                        {
                            NewMaterialNameColor.Add(mech.Name, new Autodesk.Revit.DB.Color((byte)mech.Red, (byte)mech.Green, (byte)mech.Blue));
                            CAppAction.outLog(string.Format("正在应用材质到系统classification", newMatrialName));
                        }

                        #region//应用材质
                        foreach (var b in getDuctSeleClassification)
                        {
                            // Enum.ToObject does not reject numbers outside the enum; such a value
                            // simply matches no system type.
                            MEPSystemClassification mEPSystemClassification = (MEPSystemClassification)Enum.ToObject(typeof(MEPSystemClassification), b);
                            foreach (MechanicalSystemType mechsystype in new FilteredElementCollector(Document).WhereElementIsElementType().OfClass(typeof(MechanicalSystemType)))
                            {
                                // Both classification and name must match. If several system types
                                // share a name, each outer iteration reassigns them, so the last
                                // copy made wins.
                                if (mechsystype.SystemClassification == mEPSystemClassification && mechsystype.Name == mech.Name)
                                {
                                    mechsystype.SetMaterialId(newmadID);
                                }
                            }
                        }

                        #endregion

                    }


                }

            }
            #endregion
            // Committing here keeps the duct changes even if the pipe pass then throws.
            transaction.Commit();
            ///防止多次配置导致错误
            transaction = new Transaction(Document, "create Meterial");
            transaction.Start();
            #region 新增要转换的water的代码

            // Same matching as the duct pass, but for pipedatas, assigning only to piping system
            // types.
            foreach (MEPSystemType mep in new FilteredElementCollector(Document).WhereElementIsElementType().OfClass(typeof(Autodesk.Revit.DB.MEPSystemType)))
            {
                foreach (var pipe in pipedatas)
                {
                    if (mep.Name == pipe.Name)
                    {
                        ElementId materialId1;
                        materialId1 = mep.GetMaterialId();
                        Material material1 = Document.GetElement(materialId1) as Material;
                        if (material1 == null)
                            continue;
                        string pipematerialName = material1.Name;
                        ElementId pipematrialID;
                        // A material whose name already carries the "_已更改" suffix that
                        // newMaterialName appends is reused without a new copy or any recolouring.
                        // Running creat again therefore stacks no pipe copies, but colour changes
                        // to such an entry never reach that material.
                        if (pipematerialName.Contains("_已更改"))
                        {

                            pipematrialID = material1.Id;
                            SystemManagerRevise.CAppAction.outLog(string.Format("管道的材质正在复用", pipematerialName));
                        }
                        else
                        {
                            string newMatrialName = newMaterialName(material1.Name);
                            CAppAction.outLog("正在生成新材质：" + newMatrialName);
                            ElementId newmadID = material1.Duplicate(newMatrialName).Id;
                            Material newmat = Document.GetElement(newmadID) as Material;

                            bool isShare = newmat.UseRenderAppearanceForShading;
                            string cutsheme = pipe.CutScheme;
                            bool isSetCut = newmat.UseRenderAppearanceForShading;

                            if (cutsheme == "无")
                            {
                                isSetCut = false;
                                newmat.Color = new Autodesk.Revit.DB.Color((byte)pipe.Red, (byte)pipe.Green, (byte)pipe.Blue);
                            }
                            else if (cutsheme == "实体")
                            {
                                isSetCut = true;
                                newmat.CutForegroundPatternId = fillpattern.Id;
                                newmat.CutBackgroundPatternId = fillpattern.Id;
                                newmat.Color = new Autodesk.Revit.DB.Color((byte)pipe.Red, (byte)pipe.Green, (byte)pipe.Blue);
                                newmat.SurfaceBackgroundPatternColor = new Autodesk.Revit.DB.Color((byte)pipe.BackgroudcutRed, (byte)pipe.BackgroudcutGreen, (byte)pipe.BackgroudcutBlue);
                                newmat.SurfaceForegroundPatternColor = new Autodesk.Revit.DB.Color((byte)pipe.CutRed, (byte)pipe.CutGreen, (byte)pipe.CutBlue);
                                newmat.CutForegroundPatternVisible = true;
                                newmat.CutBackgroundPatternVisible = true;
                            }
                            if (!NewMaterialNameColor.Keys.Any(a => a.Equals(pipe.Name)))
                            {
                                NewMaterialNameColor.Add(pipe.Name, new Autodesk.Revit.DB.Color((byte)pipe.Red, (byte)pipe.Green, (byte)pipe.Blue));
                                CAppAction.outLog(string.Format("正在应用材质到系统classification", newMatrialName));
                            }
                            // Both branches set pipematrialID, so the assignment loop below runs
                            // for reused and new materials alike.
                            pipematrialID = newmadID;



                        }
                        // Applies the chosen material to every piping system type of a selected
                        // classification with the entry's name.
                        foreach (var b in getPipeSeleClassification)
                        {
                            MEPSystemClassification mEPSystemClassification = (MEPSystemClassification)Enum.ToObject(typeof(MEPSystemClassification), b);
                            foreach (PipingSystemType pipsystype in new FilteredElementCollector(Document).WhereElementIsElementType().OfClass(typeof(PipingSystemType)))
                            {
                                if (pipsystype.SystemClassification == mEPSystemClassification && pipsystype.Name == pipe.Name)
                                {
                                    pipsystype.SetMaterialId(pipematrialID);
                                }
                            }
                        }
                    }


                }

            }
            #endregion
            transaction.Commit();
            // Logged only after both transactions have committed.
            SystemManagerRevise.CAppAction.outLog("应用材质到系统Classification完成");
        }

        /// <summary>
        ///  为材质重新命名。处理美中不足，还是得先对话框，过滤已有的名称
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string newMaterialName(string name)
        {
            // Builds a free name by appending "_已更改" to name, and adds a counter only when that
            // plain suffix is already taken. It compares against all material names in the
            // document that start with name.
            FilteredElementCollector collector = new FilteredElementCollector(Document);
            collector.OfClass(typeof(Material));
            List<Material> materials = collector.Cast<Material>().ToList();

            // When name is an existing material, as in creat, the list contains that material
            // itself, so it is never empty there.
            List<string> vs = (from a in materials
                               where a.Name.Contains(name) && a.Name.StartsWith(name)
                               select a.Name).ToList();
            string newName = name + "_已更改";
            int i = 1;
            // With no material starting with name, the counter form is used at once, e.g. "Steel"
            // gives "Steel_已更改1".
            if (vs.Count == 0)
            {
                newName = name + "_已更改" + i + "";
            }
            else
            {

                // If no existing name equals the plain suffixed name, that name is returned
                // without a counter.
                bool dua = false;

                foreach (var v in vs)
                {
                    if (v.Equals(newName))
                    {
                        dua = true;
                    }
                }
                if (dua)
                {
                    // Counts up from 1 to the first unused number: with Steel, Steel_已更改 and
                    // Steel_已更改1 present, i goes 1 to 2 and the result is Steel_已更改2.
                    while (vs.Any(v => v.Equals(name + "_已更改" + i)))
                    {
                        i = i + 1;
                    }
                    newName = name + "_已更改" + i + "";
                }

            }
            return newName;
        }
        #region 风管管设置材质过滤器
        //风管设置材质过滤器
        public void CreatMechParameterFilter(Document doc)
        {
            // Creates one duct filter per mechdatas entry inside a single transaction, with
            // colours taken from the entry and overrides set only on the active view.
            Transaction transaction = new Transaction(Document, "CreatMechParameterFilter");
            transaction.Start();

            // Filters cover duct curves only, so fittings and other duct categories are not
            // coloured by them.
            ICollection<ElementId> ids = new List<ElementId> { new ElementId(BuiltInCategory.OST_DuctCurves) };
            FilteredElementCollector collector1 = new FilteredElementCollector(Document);

            // The list of existing filters is read once, before any filter is created or deleted
            // in the loop.
            List<ParameterFilterElement> parafilters = collector1.OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>().ToList();
            ///遍历mechdatas去创建过滤器
            foreach (MechData mech in mechdatas)
            {

                // The filter name joins the system name, "模型_" and the colour. For example, 送风
                // with 255,0,0 gives 送风模型_255_0_0. The colour is taken from the entry itself.
                string name1 = mech.Name + "模型_" + (byte)mech.Red + "_" + (byte)mech.Green + "_" + (byte)mech.Blue;
                ParameterFilterElement ele = parafilters.FirstOrDefault(a => a.Name.Equals(name1));
                ElementId paraFileterId;
                // Because the name includes the colour, changing an entry's colour creates a new
                // filter, and the one with the old colour stays in the document.
                if (ele == null)
                {
                    paraFileterId = ParameterFilterElement.Create(Document, name1, ids);
                }
                else
                {
                    // A filter with the same name is deleted and created again, so its earlier
                    // rule and its view overrides are dropped.
                    ElementId idin = ((ParameterFilterElement)ele).Id;
                    Document.Delete(idin);
                    paraFileterId = ParameterFilterElement.Create(Document, name1, ids);
                }

                ParameterFilterElement filterele = Document.GetElement(paraFileterId) as ParameterFilterElement;
                // Filters on the system name parameter of the duct.
                ElementId paraId = new ElementId(BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
                // Case-sensitive rule that passes elements whose system name contains the
                // entry's name.
                FilterRule rule = ParameterFilterRuleFactory.CreateContainsRule(paraId, mech.Name, true);
                List<FilterRule> rules = new List<FilterRule>();

                OverrideGraphicSettings graphicSettings = new OverrideGraphicSettings();
                // Line colour comes from the entry's main colour; surface foreground and
                // background pattern colours come from its cut and background-cut colours.
                graphicSettings.SetProjectionLineColor(new Autodesk.Revit.DB.Color((byte)mech.Red, (byte)mech.Green, (byte)mech.Blue));
                graphicSettings.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color((byte)mech.CutRed, (byte)mech.CutGreen, (byte)mech.CutBlue));
                graphicSettings.SetSurfaceBackgroundPatternColor(new Autodesk.Revit.DB.Color((byte)mech.BackgroudcutRed, (byte)mech.BackgroudcutGreen, (byte)mech.BackgroudcutBlue));

                bool isMaterialSet = NewMaterialNameColor.Any(a => a.Key.Equals(mech.Name));
                if (isMaterialSet)
                {
                    Autodesk.Revit.DB.Color color = NewMaterialNameColor.First(a => a.Key.Equals(mech.Name)).Value;
                    graphicSettings.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color((byte)mech.CutRed, (byte)mech.CutGreen, (byte)mech.CutBlue));
                    graphicSettings.SetSurfaceBackgroundPatternColor(new Autodesk.Revit.DB.Color((byte)mech.BackgroudcutRed, (byte)mech.BackgroudcutGreen, (byte)mech.BackgroudcutBlue));
                }
                // The rule is attached after the filter exists, since Create above received only
                // the name and category.
                filterele.SetElementFilter(new ElementParameterFilter(rule));
                // Overrides apply only to the view active at call time; other views keep their
                // look.
                Document.ActiveView.SetFilterOverrides(paraFileterId, graphicSettings);

            }

            transaction.Commit();

        }
        #endregion

        #region//管路设置材质过滤器
        //管路设置材质过滤器
        public void CreatPipeParameterFilter(Document doc)
        {
            // Mirrors CreatMechParameterFilter for pipedatas and pipe curves, using the same
            // naming, rule and override colours.
            Transaction transaction = new Transaction(Document, "CreatMechParameterFilter");
            transaction.Start();

            // Only pipe curves are filtered, so pipe fittings and accessories keep their look.
            ICollection<ElementId> ids = new List<ElementId> { new ElementId(BuiltInCategory.OST_PipeCurves) };
            FilteredElementCollector collector1 = new FilteredElementCollector(Document);

            // Existing filters are read once, before the loop makes any change.
            List<ParameterFilterElement> parafilters = collector1.OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>().ToList();
            ///遍历pipedatas去创建过滤器
            foreach (PipeDate pipe in pipedatas)
            {

                // Same naming as for duct filters.
                string name1 = pipe.Name + "模型_" + (byte)pipe.Red + "_" + (byte)pipe.Green + "_" + (byte)pipe.Blue;
                // An existing filter with this name is deleted and recreated below, losing its
                // earlier rule and overrides.
                ParameterFilterElement ele = parafilters.FirstOrDefault(a => a.Name.Equals(name1));
                ElementId paraFileterId;
                if (ele == null)
                {
                    paraFileterId = ParameterFilterElement.Create(Document, name1, ids);
                }
                else
                {
                    ElementId idin = ((ParameterFilterElement)ele).Id;
                    Document.Delete(idin);
                    paraFileterId = ParameterFilterElement.Create(Document, name1, ids);
                }

                ParameterFilterElement filterele = Document.GetElement(paraFileterId) as ParameterFilterElement;
                ElementId paraId = new ElementId(BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
                string enamestr = "NotContains";
                // Case-sensitive rule that passes pipes whose system name contains the entry's
                // name.
                FilterRule rule = ParameterFilterRuleFactory.CreateContainsRule(paraId, pipe.Name, true);
                List<FilterRule> rules = new List<FilterRule>();

                OverrideGraphicSettings graphicSettings = new OverrideGraphicSettings();
                // Same colour mapping as for ducts: main colour for lines, cut and background-cut
                // colours for surface patterns.
                graphicSettings.SetProjectionLineColor(new Autodesk.Revit.DB.Color((byte)pipe.Red, (byte)pipe.Green, (byte)pipe.Blue));
                graphicSettings.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color((byte)pipe.CutRed, (byte)pipe.CutGreen, (byte)pipe.CutBlue));
                graphicSettings.SetSurfaceBackgroundPatternColor(new Autodesk.Revit.DB.Color((byte)pipe.BackgroudcutRed, (byte)pipe.BackgroudcutGreen, (byte)pipe.BackgroudcutBlue));
                bool isMaterialSet = NewMaterialNameColor.Any(a => a.Key.Equals(pipe.Name));
                if (isMaterialSet)
                {
                    Autodesk.Revit.DB.Color color = NewMaterialNameColor.First(a => a.Key.Equals(pipe.Name)).Value;
                    graphicSettings.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color((byte)pipe.CutRed, (byte)pipe.CutGreen, (byte)pipe.CutBlue));
                    graphicSettings.SetSurfaceBackgroundPatternColor(new Autodesk.Revit.DB.Color((byte)pipe.BackgroudcutRed, (byte)pipe.BackgroudcutGreen, (byte)pipe.BackgroudcutBlue));
                }
                filterele.SetElementFilter(new ElementParameterFilter(rule));
                // Sets the overrides on the active view only.
                Document.ActiveView.SetFilterOverrides(paraFileterId, graphicSettings);



            }
            transaction.Commit();

        }
        #endregion
    }
    #endregion
}
