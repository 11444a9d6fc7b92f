#region Namespaces
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
#endregion

namespace Modify_FamilySymbol_Name
{
    /// <summary>
    /// Manual mode is needed because the delete and rename handlers open their own transactions
    /// while the modal form is showing.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ModifyFamilySymbolCommand : IExternalCommand
    {
        /// <summary>
        /// One form per command object; the checkbox and button handlers attached later all refer
        /// to this instance.
        /// </summary>
        Form1 modifyForm = new Form1();
        UIApplication RevitApp;
        Autodesk.Revit.DB.Document doc;

        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            RevitApp = commandData.Application;
            doc = RevitApp.ActiveUIDocument.Document;

            try
            {
                Show_ModifyForm();
            }
            catch (Exception mistake)
            {
                // Any exception thrown while building or showing the form lands here, and the
                // command still reports Succeeded.
                Mistake_Message("退出插件", mistake.Message.ToString());
            }
            return Result.Succeeded;
        }
        #region Principal
        /// <summary>
        /// Lists every distinct top-level category name among family types and adds one checkbox
        /// per name, sorted by name, to the form.
        /// </summary>
        private void Show_ModifyForm()
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ElementClassFilter filter = new ElementClassFilter(typeof(ElementType));
            ICollection<Element> listElements = collector.WherePasses(filter).ToElements();
            IList<string> CharacteristicNameArray = new List<string>();
            bool IsExit = false;
            string CharacteristicName;

            foreach (Element element in listElements)
            {
                CharacteristicName = string.Empty;
                try
                {
                    // Only types that have a family-name parameter are counted, so family types
                    // get a checkbox and system-only types do not; any exception skips that
                    // element.
                    if (element.Category != null && element.Name != null && element.UniqueId != null && element.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM) != null)
                    {
                        // Subcategories are folded into their parent, so each checkbox represents
                        // a top-level category.
                        if (element.Category.Parent != null)
                        {
                            CharacteristicName = element.Category.Parent.Name;
                        }
                        else
                        {
                            CharacteristicName = element.Category.Name;
                        }
                        Category elementCategory = doc.Settings.Categories[CharacteristicName];

                        // A linear scan drops duplicate names, so each category appears only once.
                        for (int j = 0; j < CharacteristicNameArray.Count; j++)
                        {
                            if (CharacteristicNameArray[j].Equals(CharacteristicName))
                            {
                                IsExit = true;
                                break;
                            }
                        }
                        if (!IsExit)
                        {
                            CharacteristicNameArray.Add(CharacteristicName);
                        }
                        IsExit = false;
                    }
                }
                catch
                {
                    continue;
                }
            }

            string[] CharacteristicNameArray_Sort = new string[CharacteristicNameArray.Count];
            for (int j = 0; j < CharacteristicNameArray.Count; j++)
            {
                CharacteristicNameArray_Sort[j] = CharacteristicNameArray[j];
            }
            Array.Sort(CharacteristicNameArray_Sort);

            int st = 5;
            // Boxes are stacked from y=5 in steps of 23 pixels, so the third box sits at 51.
            for (int i = 0; i < CharacteristicNameArray.Count; i++)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.CheckedChanged += new EventHandler(CategoryName_CheckedChanged);
                checkBox.AutoSize = true;
                checkBox.Text = CharacteristicNameArray_Sort[i];
                checkBox.Top = st;
                checkBox.Left = 8;
                st += 23;
                modifyForm.panel1.Controls.Add(checkBox);
            }
            modifyForm.button3.Click += new EventHandler(sureButton_Click);
            modifyForm.button7.Click += new EventHandler(deleteButton_Click);
            modifyForm.ShowDialog();
        }

        /// <summary>
        /// Hides and deletes the selected rows whose original type name (column 2) is not the type
        /// name of any placed host object or family instance.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            int seletedCount = modifyForm.dataGridView1.SelectedRows.Count;
            if (seletedCount > 0)
            {
                IList<deletedItem> deletedArray = new List<deletedItem>();
                DataGridViewSelectedRowCollection d = modifyForm.dataGridView1.SelectedRows;
                for (int i = 0; i < seletedCount; i++)
                {
                    string symbolName = modifyForm.dataGridView1.Rows[d[i].Index].Cells[2].Value.ToString();
                    string symbol_Id = modifyForm.dataGridView1.Rows[d[i].Index].Cells[4].Value.ToString();
                    deletedItem item = new deletedItem();
                    item.symbolName = symbolName;
                    item.id = symbol_Id;
                    item.index = d[i].Index;

                    deletedArray.Add(item);
                }

                IList<string> placedNames = new List<string>();
                ElementClassFilter filter1 = new ElementClassFilter(typeof(HostObject));
                ElementClassFilter filter2 = new ElementClassFilter(typeof(FamilyInstance));
                LogicalOrFilter filter = new LogicalOrFilter(filter1, filter2);
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                IList<Element> ElemList = collector.WherePasses(filter).ToElements();
                if (ElemList.Count > 0)
                {
                    foreach (Element ele in ElemList)
                    {
                        string FamilyName = string.Empty;
                        try
                        {
                            // A HostObject is not a FamilyInstance, so the cast yields null and
                            // the Symbol call throws; the catch then takes the element's own name.
                            FamilyInstance inst = ele as FamilyInstance;
                            FamilySymbol fs = inst.Symbol;
                            FamilyName = fs.Name;
                        }
                        catch
                        {
                            FamilyName = ele.Name;
                        }
                        placedNames.Add(FamilyName);
                    }
                }

                Transaction tra = new Transaction(doc);
                tra.Start("Delete FamilySymbol");
                foreach (deletedItem item in deletedArray)
                {
                    string name = item.symbolName;
                    Element ele = VerTools.GetElement(doc, item.id);
                    // The match is by name only, so a type that shares its name with any placed
                    // type in another family is kept.
                    if (!placedNames.Contains(name))
                    {
                        doc.Delete(ele.Id);
                        // The row is only hidden, not removed, so the stored row indices stay
                        // valid for the later items in this loop.
                        modifyForm.dataGridView1.Rows[item.index].Visible = false;
                    }
                }
                tra.Commit();
                TaskDialog.Show("提示", "模型中未用到的族类型已删除");
            }
            else
            {
                TaskDialog.Show("提示", "请先选中要删除的族类型");
            }
        }

        /// <summary>
        /// Applies the new names from column 3 after three checks: no empty name, no forbidden
        /// characters, and no two rows with the same new name in the same family (column 1).
        /// </summary>
        private void sureButton_Click(object sender, EventArgs e)
        {
            int dataGridViewCount = modifyForm.dataGridView1.Rows.Count;
            bool showMessaged_1 = false;
            bool showMessaged_2 = false;
            for (int i = 0; i < dataGridViewCount; i++)
            {
                // A cell holding null would throw here instead of being reported as empty.
                string newName = modifyForm.dataGridView1.Rows[i].Cells[3].Value.ToString(); ;
                if (string.IsNullOrEmpty(newName))
                {
                    showMessaged_1 = true;
                    break;
                }
                string name = newName;
                if (name.Contains("~") || name.Contains("`") || name.Contains("?") || name.Contains("<")
                    || name.Contains(">") || name.Contains(";") || name.Contains("|") || name.Contains("[")
                    || name.Contains("]") || name.Contains("}") || name.Contains("{") || name.Contains(":") || name.Contains("\\"))
                {
                    showMessaged_2 = true;
                    break;
                }
            }

            if (showMessaged_1)
            {
                TaskDialog.Show("提示", "族类型新名称不能为空");
                return;
            }
            if (showMessaged_2)
            {
                string mess = "Revit的名称中不能包含下列任一字符：`~<>[]{}?;\\:|\n 也不能包含任何不可打印的字符";
                MessageBox.Show(mess, "提示");
                return;
            }

            bool isRepeat = false;
            for (int i = 0; i < dataGridViewCount; i++)
            {
                string face = modifyForm.dataGridView1.Rows[i].Cells[1].Value.ToString();
                string familyNewName = modifyForm.dataGridView1.Rows[i].Cells[3].Value.ToString();
                if (dataGridViewCount > 1)
                {
                    // Each row is compared only with the rows after it, so every pair is checked
                    // once; the break leaves only the inner loop.
                    for (int t = i + 1; t < dataGridViewCount; t++)
                    {
                        string familyName = modifyForm.dataGridView1.Rows[t].Cells[3].Value.ToString();
                        string FamilyiFamilyName = modifyForm.dataGridView1.Rows[t].Cells[1].Value.ToString();
                        if (familyNewName.Equals(familyName) && face.Equals(FamilyiFamilyName))
                        {
                            isRepeat = true;
                            break;
                        }
                    }
                }
            }

            if (isRepeat)
            {
                TaskDialog.Show("提示", "同一个族名下有相同的族类型名称");
                return;
            }

            Transaction renameTransaction = new Transaction(doc);
            renameTransaction.Start("Set FamilyInstance Number");
            // All rows are renamed inside one transaction, including rows whose names did not
            // change.
            for (int i = 0; i < dataGridViewCount; i++)
            {
                if (!modifyForm.dataGridView1.Rows[i].Visible) continue;   // a type deleted above
                string id = modifyForm.dataGridView1.Rows[i].Cells[4].Value.ToString();
                string name = modifyForm.dataGridView1.Rows[i].Cells[3].Value.ToString();
                Element ele = VerTools.GetElement(doc, id);
                ele.Name = name;
            }
            renameTransaction.Commit();
            modifyForm.Close();
        }

        /// <summary>
        /// Checking a box adds rows for that category's family types (columns: category, family,
        /// old name, new name, UniqueId); unchecking removes them.
        /// </summary>
        private void CategoryName_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            string categoryName = checkBox.Text;
            if (checkBox.Checked)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                IList<Element> listElements = collector.OfClass(typeof(Autodesk.Revit.DB.ElementType)).ToElements();
                try
                {
                    Category specific_Category = doc.Settings.Categories[categoryName];

                    // The new-row option is switched on only while rows are added and switched off
                    // again afterwards.
                    modifyForm.dataGridView1.AllowUserToAddRows = true;
                    foreach (Element ele in listElements)
                    {
                        string characteristicName = string.Empty;
                        try
                        {
                            if (ele.Category.Parent != null)
                            {
                                characteristicName = ele.Category.Parent.Name.ToString();
                            }
                            else
                            {
                                characteristicName = ele.Category.Name.ToString();
                            }
                        }
                        catch { }
                        if (!string.IsNullOrEmpty(characteristicName))
                        {
                            try
                            {
                                Category elementCategory = doc.Settings.Categories[characteristicName];
                                // Categories are compared by Id after folding the type's category
                                // into its parent, to match how the checkbox names were built.
                                if (elementCategory.Id.IntegerValue == specific_Category.Id.IntegerValue
                                    && ele.Name != null && ele.UniqueId != null && ele.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM) != null)
                                {
                                    int i = modifyForm.dataGridView1.Rows.Add();
                                    modifyForm.dataGridView1.Rows[i].Cells[0].Value = categoryName;
                                    modifyForm.dataGridView1.Rows[i].Cells[1].Value = ele.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString();
                                    modifyForm.dataGridView1.Rows[i].Cells[2].Value = ele.Name.ToString();
                                    modifyForm.dataGridView1.Rows[i].Cells[3].Value = ele.Name.ToString();
                                    modifyForm.dataGridView1.Rows[i].Cells[4].Value = ele.UniqueId.ToString();
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }

                modifyForm.dataGridView1.AllowUserToAddRows = false;
                modifyForm.current_Index = -1;
                modifyForm.dataGridView1.ClearSelection();
                try
                {
                    modifyForm.dataSort();
                }
                catch { }
            }
            else if (!checkBox.Checked)
            {
                int rowCoutn = modifyForm.dataGridView1.Rows.Count;
                modifyForm.dataGridView1.AllowUserToDeleteRows = true;
                // i advances only when nothing is removed, because RemoveAt shifts the next row
                // into index i.
                for (int i = 0; i < rowCoutn; )
                {
                    if (modifyForm.dataGridView1.Rows[i].Cells[0].Value.ToString().Equals(categoryName))
                    {
                        modifyForm.dataGridView1.Rows.RemoveAt(i);
                        rowCoutn = modifyForm.dataGridView1.Rows.Count;
                    }
                    else
                    {
                        i++;
                    }
                }
                modifyForm.dataGridView1.AllowUserToDeleteRows = false;
                modifyForm.current_Index = -1;
                modifyForm.dataGridView1.ClearSelection();
            }
        }

        private class deletedItem
        {
            public string symbolName { set; get; }
            public string id { set; get; }
            public int index { set; get; }
        }
        #endregion

        #region ErrorMessage
        public void Mistake_Message(string mainText, string mistakeText)
        {
            TaskDialog mainDialog = new TaskDialog("Tip");
            mainDialog.MainInstruction = mainText;
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "查看程序异常信息",
            "点击即可查看有关程序异常的具体信息");
            mainDialog.CommonButtons = TaskDialogCommonButtons.Close;
            mainDialog.DefaultButton = TaskDialogResult.Close;
            mainDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            TaskDialogResult tResult = mainDialog.Show();
            if (TaskDialogResult.CommandLink1 == tResult)
            {
                TaskDialog.Show("Tip", mistakeText);
            }
        }
        #endregion
    }
}
