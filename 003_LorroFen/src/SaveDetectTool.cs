using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;

/// <summary>
/// Save gate for the free edition: model types created by the tool carry a "1" mark in an
/// extensible-storage entity, and once any mark is found, element counts are capped before a save
/// or export is allowed.
/// </summary>
public class SaveDetectTool
{


    public static void OpenPurchasePage()
    {
        System.            Diagnostics.Process.
            Start("http://www.vendor.example/index.aspx?q=/content/article/31");
    }

    /// <summary>
    /// Shared static state, visible to every open document in the Revit session; the lists below
    /// are read by CanSave but filled elsewhere.
    /// </summary>
    public static List<int> producerHasLicense = new List<int>();
    /// <summary>
    /// Parallel to docNamesWithModelType: the entry at index i in both lists describes the same
    /// document, so add and remove them together.
    /// </summary>
    public static List<string> docNamesWithoutLicense = new List<string>();
    /// <summary>
    /// Holds the edition tag for the document at the same index, where "ARC", "RST" and "XXP"
    /// select which categories get unmarked once that edition is licensed.
    /// </summary>
    public static List<string> docNamesWithModelType = new List<string>();
    /// <summary>
    /// 判断免费版是否可以保存
    /// </summary>
    /// <param name="errorMessage"></param>
    /// <returns></returns>
    public static bool CanSave(Document doc, out string errorMessage)
    {
        //改为用包含文件名的方式。有多个文档之间都断开后Revit退出时每个doc都会执行这个判断。
        for (int i = docNamesWithoutLicense.Count - 1; i >= 0; i--)
        {
            // Documents are matched by Title, not by reference, so two open documents with the
            // same title share an entry.
            if (doc.Title.Equals(docNamesWithoutLicense[i]))
            {
                // Each edition branch clears marks only on the categories it limits, then returns
                // true without running the count checks below.
                if (docNamesWithModelType[i] == "ARC")
                {
                    bool flag = false;

                    // The ARC branch accepts either a purchased license or the network feature 1u;
                    // RST and XXP only check the purchased license.
                    if (PurchasedLicense.GetRAC())
                        flag = true;
                    else if (NetLicenseManager.QueryFeature(1u))
                        flag = true;

                    // Leaving the loop without a license falls through to the mark and count
                    // checks, exactly as for an unlisted document.
                    if (!flag)
                        break;
                    // Rewriting entities modifies the document, so the clearing has to run inside
                    // a transaction; CanSave therefore needs a document that can accept a new
                    // transaction at that moment.
                    Transaction transaction = new Transaction(doc);
                    transaction.Start("changeData");
                    errorMessage = "";

                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    collector.OfClass(typeof(WallType));
                    foreach (Element element in collector)
                    {
                        // Despite the "0" argument, ChangeDataToElement deletes the entity rather
                        // than storing "0", so later scans see no mark at all.
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    FilteredElementCollector collector2 = new FilteredElementCollector(doc);
                    collector2.OfClass(typeof(FamilySymbol));
                    ElementCategoryFilter columnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
                    ElementCategoryFilter structuralColumnFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);
                    LogicalOrFilter comColumnFilter = new LogicalOrFilter(columnFilter, structuralColumnFilter);
                    collector2.WherePasses(comColumnFilter);
                    foreach (Element element in collector2)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    FilteredElementCollector collector3 = new FilteredElementCollector(doc);
                    collector3.OfClass(typeof(FamilySymbol)).
                        OfCategory(BuiltInCategory.OST_Doors);
                    foreach (Element element in collector3)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    FilteredElementCollector collector4 = new FilteredElementCollector(doc);
                    collector4.OfClass(typeof(FamilySymbol)).
                        OfCategory(BuiltInCategory.OST_Windows);
                    foreach (Element element in collector4)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    // Committing here makes the cleared marks part of the save that is about to
                    // happen.
                    transaction.Commit();
                    return true;
                }
                else if (docNamesWithModelType[i] == "RST")
                {
                    if (!PurchasedLicense.GetRST())
                        break;
                    Transaction transaction = new Transaction(doc);
                    transaction.Start("changeData");
                    errorMessage = "";

                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    collector.OfClass(typeof(WallType));
                    foreach (Element element in collector)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    FilteredElementCollector collector2 = new FilteredElementCollector(doc);
                    collector2.OfClass(typeof(FamilySymbol));
                    ElementCategoryFilter columnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
                    ElementCategoryFilter structuralColumnFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);
                    LogicalOrFilter comColumnFilter = new LogicalOrFilter(columnFilter, structuralColumnFilter);
                    collector2.WherePasses(comColumnFilter);
                    foreach (Element element in collector2)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    FilteredElementCollector collector3 = new FilteredElementCollector(doc);
                    collector3.OfClass(typeof(FamilySymbol)).
                        OfCategory(BuiltInCategory.OST_StructuralFraming);
                    foreach (Element element in collector3)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    transaction.Commit();
                    return true;
                }
                else if (docNamesWithModelType[i] == "XXP")
                {
                    if (!PurchasedLicense.GetXXP())
                        break;

                    Transaction transaction = new Transaction(doc);
                    transaction.Start("changeData");
                    errorMessage = "";

                    FilteredElementCollector collector3 = new FilteredElementCollector(doc);
                    collector3.OfClass(typeof(FamilySymbol)).
                        OfCategory(BuiltInCategory.OST_Sprinklers);
                    foreach (Element element in collector3)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    collector.OfClass(typeof(PipeType));
                    foreach (Element element in collector)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    FilteredElementCollector collector4 = new FilteredElementCollector(doc);
                    collector4.OfClass(typeof(FamilySymbol)).
                        OfCategory(BuiltInCategory.OST_PipeFitting);
                    foreach (Element element in collector4)
                    {
                        ExtensibleTools.ChangeDataToElement(element.Id, doc, "0");
                    }

                    transaction.Commit();
                    return true;
                }
            }
        }

        // Below this point, only the first category whose types carry a "1" mark sets
        // FlagMarkInModel; every later count check then runs, while the later mark scans are
        // skipped.
        using (Schema schema = Schema.Lookup(ExtensibleTools._guid))
        {
            using (FilteredElementCollector collector = new FilteredElementCollector(doc))
            {
                collector.OfClass(typeof(WallType));
                bool FlagMarkInModel = false;
                foreach (Element element in collector)
                {
                    // An element with no entity for this schema returns an invalid Entity whose
                    // Schema is null, which is why the null check comes before reading the field.
                    Entity ent = element.GetEntity(schema);
                    if (ent.Schema != null)
                    {
                        string value = ent.Get<string>(schema.GetField(ExtensibleTools.fieldName));
                        // Only the exact string "1" counts as a mark, so a missing field value or
                        // any other value leaves the model unmarked.
                        if (value != null && value == "1")
                        {
                            FlagMarkInModel = true;
                            break;
                        }
                    }
                }

                using (FilteredElementCollector collector2 = new FilteredElementCollector(doc))
                {
                    collector2.OfClass(typeof(Wall));
                    // Instances are counted, not types, so the limit tracks model size: 20 walls
                    // still pass, and the 21st blocks the save.
                    if (collector2.ToElementIds().Count > 20)
                    {
                        // Walls are counted before the other marks are scanned, so this block
                        // fires only when a wall type itself carries the mark.
                        if (FlagMarkInModel)
                        {
                            // Every block message states the limits, names the contact number and
                            // suggests undo (Ctrl+Z) as the alternative to buying.
                            errorMessage = "模型中墙数量大于20根。" + "\r\n"
                                + "免费版保存或导出的条件是模型中的墙，梁，柱数量分别小于20，"
                                + " 门窗合计数量小于40。" + "\r\n\r\n"
                                + "解决办法：立即联系 123456789 购买专业版授权"
                                + "实现模型保存或导出，或撤销(Ctrl+Z)"
                                + "刚才的翻模或构件模型间拷贝操作";
                            // The purchase page opens as a side effect each time a save is
                            // refused, so a blocked save also launches a browser.
                            OpenPurchasePage();
                            return false;
                        }
                    }

                    // Each "!FlagMarkInModel" scan checks one more category of types, and stops
                    // scanning as soon as a single marked type is found.
                    if (!FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilySymbol));

                            // Instantiate a category filter from columns:
                            ElementCategoryFilter columnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Columns);

                            // Instantiate a category filter from structural columns:
                            ElementCategoryFilter structuralColumnFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);

                            // Instantiate a logical or filter from the two category filters above.
                            LogicalOrFilter comColumnFilter = new LogicalOrFilter(columnFilter, structuralColumnFilter);

                            collector3.WherePasses(comColumnFilter);
                            foreach (Element element in collector3)
                            {
                                Entity ent = element.GetEntity(schema);
                                if (ent.Schema != null)
                                {
                                    string value = ent.Get<string>(schema.GetField(ExtensibleTools.fieldName));
                                    if (value != null && value == "1")
                                    {
                                        FlagMarkInModel = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Once a mark has been found in any category, the column instances are capped
                    // at 20 across both the architectural and structural categories.
                    if (FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilyInstance));

                            // Instantiate a category filter from columns:
                            ElementCategoryFilter columnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Columns);

                            // Instantiate a category filter from structural columns:
                            ElementCategoryFilter structuralColumnFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);

                            // Instantiate a logical or filter from the two category filters above.
                            LogicalOrFilter comColumnFilter = new LogicalOrFilter(columnFilter, structuralColumnFilter);

                            collector3.WherePasses(comColumnFilter);
                            // Counts FamilyInstance elements only, so column types that are loaded
                            // but never placed do not count toward the limit.
                            if(collector3.ToElementIds().Count > 20)
                            {
                                errorMessage = "柱子数量大于20根。" + "\r\n"
                                + "免费版保存或导出的条件是模型中的墙，梁，柱数量分别小于20，"
                                + " 门窗合计数量小于40." + "\r\n\r\n"
                                + "解决办法：立即联系 123456789 购买专业版授权"
                                + "实现模型保存或导出，或撤销(Ctrl+Z)"
                                + "刚才的翻模或构件模型间拷贝操作";
                                OpenPurchasePage();
                                return false;
                            }
                        }
                    }

                    if (!FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilySymbol));

                            // Instantiate a category filter from doors:
                            ElementCategoryFilter columnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

                            // Instantiate a category filter from windows:
                            ElementCategoryFilter beamFilter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);

                            // Instantiate a logical or filter from the two category filters above.
                            LogicalOrFilter comBeamAndColumnFilter = new LogicalOrFilter(columnFilter, beamFilter);

                            collector3.WherePasses(comBeamAndColumnFilter);
                            foreach (Element element in collector3)
                            {
                                Entity ent = element.GetEntity(schema);
                                if (ent.Schema != null)
                                {
                                    string value = ent.Get<string>(schema.GetField(ExtensibleTools.fieldName));
                                    if (value != null && value == "1")
                                    {
                                        FlagMarkInModel = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Doors and windows share one combined limit of 40 rather than 20 each, so for
                    // example 25 doors and 16 windows (41 in total) block the save.
                    if (FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilyInstance));
                            // Instantiate a category filter from doors:
                            ElementCategoryFilter columnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

                            // Instantiate a category filter from windows:
                            ElementCategoryFilter beamFilter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);

                            // Instantiate a logical or filter from the two category filters above.
                            LogicalOrFilter comBeamAndColumnFilter = new LogicalOrFilter(columnFilter, beamFilter);

                            collector3.WherePasses(comBeamAndColumnFilter);
                            if (collector3.ToElementIds().Count > 40)
                            {
                                errorMessage = "门窗数量量大于40根。" + "\r\n"
                                    + "免费版保存或导出的条件是模型中的墙，梁，柱数量分别小于20，"
                                    + " 门窗合计数量小于40. "+ "\r\n\r\n"
                                    + "解决办法：立即联系 123456789 购买专业版授权"
                                    + "实现模型保存或导出，或撤销(Ctrl+Z)"
                                    + "刚才的翻模或构件模型间拷贝操作";
                                OpenPurchasePage();
                                return false;
                            }
                        }
                    }

                    if (!FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilySymbol)).
                            OfCategory(BuiltInCategory.OST_StructuralFraming);
                            foreach (Element element in collector3)
                            {
                                Entity ent = element.GetEntity(schema);
                                if (ent.Schema != null)
                                {
                                    string value = ent.Get<string>(schema.GetField(ExtensibleTools.fieldName));
                                    if (value != null && value == "1")
                                    {
                                        FlagMarkInModel = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Beams are counted as structural framing instances, with the same cap of 20
                    // as walls and columns.
                    if (FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilyInstance)).
                                OfCategory(BuiltInCategory.OST_StructuralFraming);
                            if (collector3.ToElementIds().Count > 20)
                            {
                                errorMessage = "梁数量大于20根。" + "\r\n"
                                    + "免费版保存或导出的条件是模型中的墙，梁，柱数量分别小于20，"
                                    + " 门窗合计数量小于40. " + "\r\n\r\n"
                                    + "解决办法：立即联系 123456789 购买专业版授权"
                                    + "实现模型保存或导出，或撤销(Ctrl+Z)"
                                    + "刚才的翻模或构件模型间拷贝操作";
                                OpenPurchasePage();
                                return false;
                            }
                        }
                    }

                    if (!FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            // Pipe types are marked as PipeType elements, while pipe fittings and
                            // sprinklers are marked as family symbols.
                            collector3.OfClass(typeof(PipeType));
                            foreach (Element element in collector3)
                            {
                                Entity ent = element.GetEntity(schema);
                                if (ent.Schema != null)
                                {
                                    string value = ent.Get<string>(schema.GetField(ExtensibleTools.fieldName));
                                    if (value != null && value == "1")
                                    {
                                        FlagMarkInModel = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            // Counts every Pipe in the document, regardless of which pipe type it
                            // uses.
                            collector3.OfClass(typeof(Pipe));
                            if (collector3.ToElementIds().Count > 20)
                            {
                                errorMessage = "消防管道数量大于20根。" + "\r\n"
                                    + "免费版保存或导出的条件是模型中的墙，梁，柱，管道数量分别小于20，"
                                    + " 门窗合计数量小于40. " + "\r\n\r\n"
                                    + "解决办法：立即联系 123456789 购买专业版授权"
                                    + "实现模型保存或导出，或撤销(Ctrl+Z)"
                                    + "刚才的翻模或构件模型间拷贝操作";
                                OpenPurchasePage();
                                return false;
                            }
                        }
                    }

                    if (!FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilySymbol)).
                            OfCategory(BuiltInCategory.OST_PipeFitting);
                            foreach (Element element in collector3)
                            {
                                Entity ent = element.GetEntity(schema);
                                if (ent.Schema != null)
                                {
                                    string value = ent.Get<string>(schema.GetField(ExtensibleTools.fieldName));
                                    if (value != null && value == "1")
                                    {
                                        FlagMarkInModel = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Reached after the pipe-fitting scan and counts Pipe elements again, against
                    // the same limit of 20 and with the same message.
                    if (FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(Pipe));
                            if (collector3.ToElementIds().Count > 20)
                            {
                                errorMessage = "消防管道数量大于20根。" + "\r\n"
                                    + "免费版保存或导出的条件是模型中的墙，梁，柱，管道数量分别小于20，"
                                    + " 门窗合计数量小于40. " + "\r\n\r\n"
                                    + "解决办法：立即联系 123456789 购买专业版授权"
                                    + "实现模型保存或导出，或撤销(Ctrl+Z)"
                                    + "刚才的翻模或构件模型间拷贝操作";
                                OpenPurchasePage();
                                return false;
                            }
                        }
                    }

                    if (!FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilySymbol)).
                            OfCategory(BuiltInCategory.OST_Sprinklers);
                            foreach (Element element in collector3)
                            {
                                Entity ent = element.GetEntity(schema);
                                if (ent.Schema != null)
                                {
                                    string value = ent.Get<string>(schema.GetField(ExtensibleTools.fieldName));
                                    if (value != null && value == "1")
                                    {
                                        FlagMarkInModel = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (FlagMarkInModel)
                    {
                        using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                        {
                            collector3.OfClass(typeof(FamilyInstance)).
                                OfCategory(BuiltInCategory.OST_Sprinklers);
                            // Sprinkler heads placed as FamilyInstance elements are capped at 20,
                            // in the last check before the save is allowed.
                            if (collector3.ToElementIds().Count > 20)
                            {
                                errorMessage = "喷头数量大于20根。" + "\r\n"
                                    + "免费版保存或导出的条件是模型中的墙，梁，柱，管道，喷头数量分别小于20，"
                                    + " 门窗合计数量小于40. " + "\r\n\r\n"
                                    + "解决办法：立即联系 123456789 购买专业版授权"
                                    + "实现模型保存或导出，或撤销(Ctrl+Z)"
                                    + "刚才的翻模或构件模型间拷贝操作";
                                OpenPurchasePage();
                                return false;
                            }
                        }
                    }

                    // Reaching this point means either no marks were found or every count was
                    // within its limit; errorMessage is empty only on success.
                    errorMessage = "";
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// 删除免费版标记
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    public bool DeleteFreeVersionMark(Document doc)
    {
        // Deletes the mark entity from wall, column, door, window and structural framing types;
        // pipe, pipe fitting and sprinkler types are not visited. Because it modifies the
        // document, the caller must have an open transaction.
        using (FilteredElementCollector collector = new FilteredElementCollector(doc))
        {
            collector.OfClass(typeof(WallType));
            // The schema is looked up once and reused for every category below.
            Schema schema = Schema.Lookup(ExtensibleTools._guid);
            foreach (Element element in collector)
            {
                Entity ent = element.GetEntity(schema);
                // Deleting is attempted only where an entity for this schema is actually present
                // on the element.
                if (ent.Schema != null)
                {
                    element.DeleteEntity(schema);
                }
            }

            using (FilteredElementCollector collector2 = new FilteredElementCollector(doc))
            {
                collector2.OfClass(typeof(FamilySymbol));

                // Instantiate a category filter from columns:
                ElementCategoryFilter columnFilter = new ElementCategoryFilter(BuiltInCategory.OST_Columns);

                // Instantiate a category filter from structural columns:
                ElementCategoryFilter structuralColumnFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);

                // Instantiate a logical or filter from the two category filters above.
                LogicalOrFilter comColumnFilter = new LogicalOrFilter(columnFilter, structuralColumnFilter);

                collector2.WherePasses(comColumnFilter);
                foreach (Element element in collector2)
                {
                    Entity ent = element.GetEntity(schema);
                    if (ent.Schema != null)
                    {
                        element.DeleteEntity(schema);
                    }
                }

                using (FilteredElementCollector collector3 = new FilteredElementCollector(doc))
                {
                    collector3.OfClass(typeof(FamilySymbol));

                    // Instantiate a category filter from doors:
                    ElementCategoryFilter column2Filter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

                    // Instantiate a category filter from windows:
                    ElementCategoryFilter beam2Filter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);

                    // Instantiate a logical or filter from the two category filters above.
                    LogicalOrFilter comBeam2AndColumnFilter = new LogicalOrFilter(column2Filter, beam2Filter);

                    collector3.WherePasses(comBeam2AndColumnFilter);
                    foreach (Element element in collector3)
                    {
                        Entity ent = element.GetEntity(schema);
                        if (ent.Schema != null)
                        {
                            element.DeleteEntity(schema);
                        }
                    }

                    using (FilteredElementCollector collector4 = new FilteredElementCollector(doc))
                    {
                        collector4.OfClass(typeof(FamilySymbol)).
                            OfCategory(BuiltInCategory.OST_StructuralFraming);
                        foreach (Element element in collector4)
                        {
                            Entity ent = element.GetEntity(schema);
                            if (ent.Schema != null)
                            {
                                element.DeleteEntity(schema);
                            }
                        }
                        // Returns true whenever the scans complete, even if no element carried a
                        // mark.
                        return true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads a mark stored in the project information: a missing value counts as licensed, "0"
    /// counts as unlicensed, and any other value also passes.
    /// </summary>
    public static bool DetecImportFileLicensed(Autodesk.Revit.DB.Document doc)
    {
        string gsValue = SharedParameterTool.GetMarkFromProjectInfo(doc);
        if (gsValue == null)
        {//文档中没有哦为空就没问题
            // A document without the shared parameter value was not produced by the tool, so it is
            // not restricted.
            return true;
        }
        if (gsValue == "0")
            return false;
        return true;
    }
}
