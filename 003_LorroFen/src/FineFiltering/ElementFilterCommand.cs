/*
 * A read-only Revit command that builds a filter dialog from the model's elements and selects the
 * ones the user picks. Execute stores the application and document first, because every other
 * method reads them. initialForm then fills the form: a category-and-type tree, a checkbox per
 * level, and a handler that lists parameters the chosen categories share. When the dialog is
 * confirmed, addElemInSelection replaces the current selection with the elements that match the
 * chosen category/type pairs and levels, and, when asked, a parameter comparison.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using System.Windows;
using System.Windows.Forms;
namespace FineFiltering

{
    /// <summary>
    /// ReadOnly mode means no model transaction can be started; the command only changes the UI
    /// selection.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class ElementFilterCommand : IExternalCommand
    {
        /// <summary>
        /// The command holds one form instance for its whole run, and initialForm fills it before
        /// it is shown.
        /// </summary>
        public FilterForm formFilter = new FilterForm();
        Document doc;
        UIApplication revitApp;
        /// <summary>
        /// Holds one entry per category name, with its type names merged and the category's first
        /// element kept, and is used for the tree and the parameter search.
        /// </summary>
        private IList<CateType> existCateTypes = new List<CateType>();//用于显示，all里多了所需要的信息
        /// <summary>
        /// Holds one entry per element, so selection can reach every matching element rather than
        /// one per category.
        /// </summary>
        private IList<CateType> existAllCateTypes = new List<CateType>();
        private IList<Element> existElements = new List<Element>();
        private IList<Level> existLevels = new List<Level>();

        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            revitApp = commandData.Application;
            doc = (revitApp.ActiveUIDocument).Document;

            try
            {
                // Must run before ShowDialog, because it fills the tree and level panel that the
                // dialog displays.
                initialForm();
                formFilter.ShowDialog();
                if (formFilter.userSure == true)
                {
                    addElemInSelection();
                    return Result.Succeeded;
                }
                else
                {
                    return Result.Cancelled;
                }
               
            }
            catch
            {
                // Any exception, including one thrown from the helpers, ends the command as Failed
                // without setting messages.
                return Result.Failed;
            }
        }

        public class CateType
        {
            public string categoryName;
            public IList<string> typeColletionNames = new List<string>();
            public Element currentElem;
        }

        public void initialForm()
        {
            existElements = ToolClass.getElemInModel(doc);
            existCateTypes = getCategoryType(existElements);
            existAllCateTypes = getAllCategoryType(existElements);
            catetypeShowInForm(existCateTypes);
            existLevels = getAllLevels(doc);
            levelShowInForm(existLevels);
            // Each click on button7 rebuilds the common-parameter list from the category/type
            // pairs selected at that moment.
            formFilter.button7.Click += new System.EventHandler(commonParm_Click);

            ToolClass.exceptParm.Add("设计选项");
            ToolClass.exceptParm.Add("族");
            ToolClass.exceptParm.Add("族名称");
            ToolClass.exceptParm.Add("族与类型");
            ToolClass.exceptParm.Add("类别");
            ToolClass.exceptParm.Add("类型");
            ToolClass.exceptParm.Add("类型 ID");
            ToolClass.exceptParm.Add("类型名称");

        }


        /// <summary>
        /// Every collected element is cast to Level, and the list is returned in the order
        /// ToolClass.sortLevels gives, which levelForSomeElem depends on.
        /// </summary>
        public IList<Level> getAllLevels(Document document)
        {
            IList<Level> allLevels = new List<Level>();
            FilteredElementCollector collector = new FilteredElementCollector(document);
            ICollection<Element> levelCollection = collector.OfClass(typeof(Level)).ToElements();
            Level item;
            foreach (Element elem in levelCollection)
            {
                item = elem as Level;
                allLevels.Add(item);

            }
            return ToolClass.sortLevels(allLevels);
        }

        public void levelShowInForm(IList<Level> allLevels)
        {
            // Checkboxes are stacked 20 units apart from top 3. Their text is the level name,
            // which addElemInSelection later matches against formFilter.levelNames.
            int y = 3;
            foreach(Level level in allLevels)
            {
                CheckBox chk = new CheckBox();
                chk.Text = level.Name;
                chk.AutoSize = true;
                chk.Left = 10;
                chk.Top = y;
                y += 20;
                formFilter.panelLevel.Controls.Add(chk);
            }

        }

        /// <summary>
        /// Groups elements by category name with a linear search, adding each type name once. For
        /// example, (Walls,"A"), (Walls,"B"), (Walls,"A"), (Doors,"D") gives Walls[A,B] with the
        /// first wall as currentElem, and Doors[D].
        /// </summary>
        public IList<CateType> getCategoryType(IList<Element> collection)
        {
            IList<CateType> cateType = new List<CateType>();//返回值，出去重名的CateType。
            string cateName, typeName;
            bool sameCateNameExist, sameTypeExist;
            CateType item;
            foreach (Element elem in collection)
            {
                // An element whose Category is null throws here, and Execute turns that into
                // Failed.
                cateName = elem.Category.Name;
                typeName = elem.Name;
                sameCateNameExist = false;
                foreach(CateType cateTypeVar in cateType)
                {
                    
                    if (cateTypeVar.categoryName.Equals( cateName))//如果有相同的名字
                    {
                        sameTypeExist = false;
                        foreach(string typeCollectionVar in cateTypeVar.typeColletionNames)
                        {
                            if (typeCollectionVar.Equals(typeName))
                            {
                                sameTypeExist = true;
                                break;
                            }
                        }
                        if (sameTypeExist == false)
                        {
                            cateTypeVar.typeColletionNames.Add(typeName);
                        }
                        sameCateNameExist = true;
                        break;
                    }
                }
                if (sameCateNameExist == false)
                {
                    item = new CateType();
                    item.categoryName = cateName;
                    item.typeColletionNames.Add(typeName);
                    item.currentElem=elem;
                    cateType.Add(item);
                }

            }
            return cateType;
        }


        /// <summary>
        /// Makes no merge: each element becomes its own entry holding just its category and type
        /// name.
        /// </summary>
        public IList<CateType> getAllCategoryType(IList<Element> collection)
        {
            IList<CateType> cateType = new List<CateType>();
            string cateName, typeName;
            CateType item;
            foreach (Element elem in collection)
            {
                cateName = elem.Category.Name;
                typeName = elem.Name;
                item = new CateType();
                item.categoryName = cateName;
                item.typeColletionNames.Add(typeName);
                item.currentElem = elem;
                cateType.Add(item);
            }
            return cateType;
        }



        public void catetypeShowInForm(IList<CateType> allCateTypes)
        {
            TreeNode cateNode;
            foreach (CateType cateTypeOne in allCateTypes)
            {
                cateNode = new TreeNode(cateTypeOne.categoryName);
                foreach (string typeName in cateTypeOne.typeColletionNames)
                {
                    cateNode.Nodes.Add(typeName);
                }
                formFilter.treeView1.Nodes.Add(cateNode);
            }
            // Sorts the tree nodes alphabetically at every level once all categories are added.
            formFilter.treeView1.Sort();
        }

        /// <summary>
        /// For each (category, type) pair the user selected, adds every entry with that category
        /// whose type list contains the type. Given existAllCateTypes, this returns every element
        /// of that pair. Given existCateTypes, it returns the one merged entry per category.
        /// </summary>
        public IList<CateType> selectCateType(IList<CateType> iexistCateTypes)
        {
            IList<CateType> selectCate = new List<CateType>();
            foreach (FilterForm.CateTypeName userSelected in formFilter.selectedCatetype)//得到的是用户选择的类别
            {
                foreach (CateType existCate in iexistCateTypes)
                {
                    if ((userSelected.category == existCate.categoryName) && (existCate.typeColletionNames.IndexOf(userSelected.type) != -1))
                    {
                        selectCate.Add(existCate);
                    }
                }
            }
            return selectCate;
        }

        /// <summary>
        /// Reads the instance parameter names of each entry's currentElem and passes all the lists
        /// to ToolClass.findCommonParms, so only one element per entry is inspected.
        /// </summary>
        public static IList<string> getCommonParm(IList<CateType> allCateTypes)
        {
            IList<IList<string>> existAllParms = new List<IList<string>>();//所有parameter
            IList<string> parms;

            foreach (CateType cateType in allCateTypes)//找到公共的，屏蔽一些奇怪的
            {
                parms = new List<string> { };
                parms = ToolClass.getInstanceParm(cateType.currentElem);
                existAllParms.Add(parms);
            }
            IList<string> commonParms = new List<string>();
            commonParms = ToolClass.findCommonParms(existAllParms);
            return commonParms;
        }

        private void displayCommonParm()
        {
            // Uses the merged list, so parameters come from one representative element per
            // selected category.
            IList<string> commonParms = getCommonParm(selectCateType(existCateTypes));
            /////排序
            string[] commonParmsArray = new string[commonParms.Count];
            int i;
            for (i = 0; i < commonParms.Count; i++)
            {
                commonParmsArray[i] = commonParms[i];
            }
            Array.Sort(commonParmsArray);
            /////加radiobutton
            int y = 3;
            for (int j = 0; j < commonParms.Count; j++)
            {
                RadioButton chk = new RadioButton();
                chk.Text = commonParmsArray[j];
                chk.AutoSize = true;
                chk.Left = 10;
                chk.Top = y;
                y += 20;
                formFilter.panel3.Controls.Add(chk);
            }
        }

        private void commonParm_Click(object sender, EventArgs e)
        {
            // Clearing first stops repeated clicks from stacking a second set of radio buttons.
            formFilter.panel3.Controls.Clear();
            displayCommonParm();
        }

        /// <summary>
        /// Clears the current selection before adding anything, so the result holds only elements
        /// that pass the category/type, level and optional parameter tests.
        /// </summary>
        public void addElemInSelection()
        {
            Autodesk.Revit.UI.Selection.Selection sel = revitApp.ActiveUIDocument.Selection;
            VerTools.ClearSelection(sel);

            IList<CateType> selectedCateType = new List<CateType>();
            // The per-element list is used here, so every element of a chosen pair is tested, not
            // only the first one.
            selectedCateType=selectCateType(existAllCateTypes);
            IList<string> selectedLevels=new List<string>();
            selectedLevels = formFilter.levelNames;
            string paramValue = formFilter.textBox1.Text.ToString();
            string comparerKind = formFilter.comboBox1.Text;

            Element element;
            string elemLevelName;
            string parmName;
            foreach (CateType cateType in selectedCateType)
            {
                element = cateType.currentElem;
                elemLevelName = string.Empty;
                // An element with an assigned level uses that level's name; any other element gets
                // one derived from its bounding box.
                if (element.LevelId != Autodesk.Revit.DB.ElementId.InvalidElementId)//如果有直接设置的
                {
                    elemLevelName = doc.GetElement(element.LevelId).Name;
                }
                else //通过和标高比较得到的
                {
                    elemLevelName = levelForSomeElem(element);
                }
                // Levels are matched by name string, so any level whose name equals a ticked one
                // counts.
                if (selectedLevels.IndexOf(elemLevelName) != -1)
                {
                    // The parameter test runs only when the form flags it. Its name, value text
                    // and comparison kind come straight from the form controls.
                    if (formFilter.considerParm == true)
                    {
                        parmName = formFilter.parmName;
                        if (ToolClass.meetParamValue(element, parmName, paramValue, comparerKind))
                        {
                            VerTools.AddToSelection(sel, element);
                        }
                    }
                    else
                    {
                        VerTools.AddToSelection(sel, element);
                    }
                }

            }
        }

        /// <summary>
        /// Picks the level whose elevation is the highest one not above the element's lowest point,
        /// scanning from the end of the list. With elevations 0, 3000, 6000 and min Z 4000, the
        /// scan skips 6000 and returns the 3000 level. If every level lies above the element, the
        /// first level's name is kept. This needs existLevels to be non-empty.
        /// </summary>
        public string levelForSomeElem(Element elem)
        {
            string elemLevelName = ((Element)existLevels[0]).Name;
            // The bounding box is taken in the active view. If it is null, the next line throws
            // and the command ends as Failed.
            BoundingBoxXYZ bounding = elem.get_BoundingBox(doc.ActiveView);
            double elemMinZ = bounding.Min.Z;//z值最小的点
            for (int i = existLevels.Count - 1; i > -1; i--)
            {
                if (existLevels[i].Elevation <= elemMinZ)
                {
                    elemLevelName = existLevels[i].Name;
                    break;
                }
            }

            return elemLevelName;
        }
    }
}
