/*
 * Lists the document's family types in a modal Form1 grid and lets the user rename them or prefix
 * element names with "LW_". Execute keeps the application and document in fields, fills
 * Form1.biaoGeRowLists from a FamilySymbol collector, hooks the form's button3 and button7 to the
 * two click handlers, then blocks in ShowDialog. Both handlers run while that dialog is open. Each
 * does its renames inside its own Revit transaction and maps grid cells back to elements.
 */
#region Namespaces
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#endregion

namespace Modify_FamilySymbol_Name
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so each handler starts and
    /// commits its own before changing names.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class Class1 : IExternalCommand
    {
        /// <summary>
        /// Kept in fields because the click and checkbox handlers still need the document after
        /// Execute has handed control to the dialog.
        /// </summary>
        UIApplication RevitApp;
        Document doc;
        Form1 modifyForm;

        /// <summary>
        /// Returns Succeeded only once the dialog is closed, since ShowDialog blocks. An exception
        /// while building or showing the form is copied into messages and reported as Cancelled.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
        {
            RevitApp = commandData.Application;
            doc = RevitApp.ActiveUIDocument.Document;

            try
            {
                modifyForm = new Form1();
                Show_ModifyForm();
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                messages = ex.Message;
                return Result.Cancelled;
            }
        }
        #region 打开操作窗口
        private void Show_ModifyForm()
        {
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(FamilySymbol));
            ICollection<Element> fss = fec.WherePasses(elementFilter).ToElements();
            IList<string> fsStrings = new List<string>();
            foreach (Element fs in fss)
            {
                if (fs.Category == null) continue;
                // Names carrying the "LW_" prefix that both handlers add, or the "LW-" and "lw_"
                // variants, are kept out of the list.
                if (fs.Name.Contains("LW_") || fs.Name.Contains("LW-") || fs.Name.Contains("lw_")) continue;
                Form1.BiaoGeRow BiaoGerows = new Form1.BiaoGeRow();
                BiaoGerows.str1 = fs.Category.Name;
                BiaoGerows.str2 = (fs as FamilySymbol).Family.Name;
                BiaoGerows.str3 = fs.Name;
                modifyForm.biaoGeRowLists.Add(BiaoGerows);
                modifyForm.dataSort();

            }
            
            modifyForm.button3.Click += new EventHandler(sureButton_Click);
            modifyForm.button7.Click += new EventHandler(deleteButton_Click);
            modifyForm.ShowDialog();
        }
        #endregion

        #region 按钮事件处理

        /// <summary>
        /// Prefixes element names with "LW_" inside one transaction instead of deleting anything,
        /// then removes the grid rows whose ID cell matches a renamed element's id. With no
        /// selected row it shows a message and returns before any transaction starts.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {

            int number = modifyForm.dataGridView1.SelectedRows.Count;
            bool lock_Check = false;
            IList<deletedItem> delete_items = new List<deletedItem>();
            if (number <= 0) { Mistake_Message("没有选择任何项", "请选择所做的项"); return; }

            System.Windows.Forms.DataGridViewSelectedRowCollection items = modifyForm.dataGridView1.SelectedRows;
            IList<string> str_ID = new List<string>();
            foreach (System.Windows.Forms.DataGridViewRow item in items)
            {
                str_ID.Add(item.Cells[3].Value as string);
            }
            ElementClassFilter filter_1 = new ElementClassFilter(typeof(AnnotationSymbol));
            ElementClassFilter filter_2 = new ElementClassFilter(typeof(FamilyInstance));
            LogicalOrFilter filter_3 = new LogicalOrFilter(filter_1, filter_2);
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> str_name = collector.WherePasses(filter_3)
                .ToElements();
            Transaction transaction = new Transaction(doc);
            transaction.Start("change name");
            try
            {
                foreach (Element item in str_name)
                {
                    if (item == null) continue;
                    string oldname = item.Name;
                    FamilyInstance fi = item as FamilyInstance;
                    FamilySymbol fly = item as FamilySymbol;
                    item.Name = "LW_" + oldname;
                    deletedItem one_item = new deletedItem();
                    one_item.symbolName = oldname;
                    one_item.id = item.Id.ToString();
                    // -1 means no grid row matched, and only elements with a real row index are
                    // queued for removal.
                    one_item.index = -1;
                    foreach (System.Windows.Forms.DataGridViewRow biao_item in modifyForm.dataGridView1.Rows)
                    {
                        if (biao_item.Cells["ID"].Value as string == one_item.id) { one_item.index = biao_item.Index; break; }
                    }
                    if (one_item.index >= 0) delete_items.Add(one_item);
                }
            }
            catch
            {
                lock_Check = true;
            }
            // The transaction is committed whether or not a rename threw. lock_Check only chooses
            // between the error dialog and removing rows.
            transaction.Commit();
            if (lock_Check)
            {
                Mistake_Message("项目有使用族，无法修改", "请检查项目");
                return;
            }
            else
            {
                // Rows go from the highest index down so earlier removals don't shift later ones.
                // With indices 2 and 5, removing 5 first leaves row 2 in place, while removing 2
                // first would move the old row 5 to index 4.
                foreach (deletedItem item in delete_items.OrderByDescending(d => d.index))
                {

                    items[number - 1].Selected = false;
                    modifyForm.dataGridView1.Rows.RemoveAt(item.index);
                }

            }


        }
        /// <summary>
        /// Renames the element behind every grid row, not only the selected ones, to the text in
        /// its Column3 cell, found by the integer id in its ID cell. The first failing row ends the
        /// loop and sets lock_check. Errors outside the loop, such as starting the transaction,
        /// reach the outer catch.
        /// </summary>
        private void sureButton_Click(object sender, EventArgs e)
        {
            try
            {
                int number = modifyForm.dataGridView1.Rows.Count;
                bool lock_check = false;

                Transaction transaction = new Transaction(doc);
                transaction.Start("rename");
                try
                {
                    for (int i = 0; i < number; i++)
                    {
                        string NeedModifyName = modifyForm.dataGridView1.Rows[i].Cells["Column3"].Value.ToString();
                        ElementId eid = new ElementId(Convert.ToInt32(modifyForm.dataGridView1.Rows[i].Cells["ID"].Value as string));
                        Element ele_1 = doc.GetElement(eid);
                        string oldName = ele_1.Name;
                        ele_1.Name = "LW_" + oldName;
                        // The as cast gives null for an element that is not a FamilySymbol, so the
                        // assignment throws, the old name is put back and the exception is
                        // rethrown.
                        try { (ele_1 as FamilySymbol).Name = NeedModifyName; }
                        catch { ele_1.Name = oldName; throw; }
                    }
                }
                catch
                {
                    lock_check = true;
                }
                transaction.Commit();
                if (lock_check)
                {
                    Mistake_Message("项目有使用族，无法修改", "请检查项目");
                    return;
                }
            }
            catch
            {
                Mistake_Message("未知错误", "重装插件");
            }


        }
        #endregion

        #region 复选框"类别名"  事件处理
        /// <summary>
        /// Acts only for a checkbox whose text is "类别名" and only when it becomes checked. If the
        /// selected row count equals the number of family types, nothing changes. Otherwise
        /// biaoGeRowLists is cleared, refilled with the same filters as Show_ModifyForm, and sorted
        /// once.
        /// </summary>
        private void CategoryName_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox_CategoryName = sender as CheckBox;
            string text = checkBox_CategoryName.Text;
            if (text == "类别名")
            {
                if (checkBox_CategoryName.Checked == true)
                {
                    FilteredElementCollector fec = new FilteredElementCollector(doc);
                    ElementClassFilter elementFilter = new ElementClassFilter(typeof(FamilySymbol));
                    ICollection<Element> fss = fec.WherePasses(elementFilter).ToElements();
                    int ro_Num = modifyForm.dataGridView1.SelectedRows.Count;
                    if (ro_Num == fss.Count) { return; }
                    modifyForm.biaoGeRowLists.Clear();



                    foreach (Element fs in fss)
                    {
                        if (fs.Category == null) continue;
                        if (fs.Name.Contains("LW_") || fs.Name.Contains("LW-") || fs.Name.Contains("lw_")) continue;
                        Form1.BiaoGeRow BiaoGerows = new Form1.BiaoGeRow();
                        BiaoGerows.str1 = fs.Category.Name;
                        BiaoGerows.str2 = (fs as FamilySymbol).Family.Name;
                        BiaoGerows.str3 = fs.Name;
                        modifyForm.biaoGeRowLists.Add(BiaoGerows);

                    }
                    modifyForm.dataSort();
                }
            }


        }
        #endregion
        #region 操作错误MessageBox处理
        /// <summary>
        /// Uses mainText as both title and main instruction. With TitleAutoPrefix off, Revit adds
        /// nothing to the title, and AllowCancellation lets the dialog close without a button
        /// choice.
        /// </summary>
        public void Mistake_Message(string mainText, string mistakeText)
        {
            TaskDialog messageDailog_1 = new TaskDialog(mainText);
            messageDailog_1.MainInstruction = mainText;
            messageDailog_1.TitleAutoPrefix = false;
            messageDailog_1.AllowCancellation = true;
            TaskDialogResult result = messageDailog_1.Show();


        }
        #endregion
        #region 构造函数
        public Class1()
        {

        }
        #endregion






        #region 删除族名
        /// <summary>
        /// One renamed element: its old name, its id as text, and the grid row index to remove, or
        /// -1 when no row matched.
        /// </summary>
        class deletedItem
        {
            public string symbolName;
            public string id;
            public int index;
        }
        #endregion


    }

}
