/*
 * Lists the document's families in a modal Form1 grid and lets the user rename them or prefix
 * selected ones with "LW_". Execute keeps the application and document in fields. Show_ModifyForm
 * fills biaoGeRowLists from a Family collector, storing each id as text, hooks button3 and
 * button7, then blocks in ShowDialog. The handlers run while the dialog is open and map rows back
 * to elements by parsing that id, doing their renames in one transaction each.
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

namespace Modify_Family_Name
{
    [Transaction(TransactionMode.Manual)]
    public class RenameFamily : IExternalCommand
    {
        UIApplication RevitApp;
        Document doc;
        Form1 modifyForm;

        /// <summary>
        /// Returns Succeeded once the dialog closes. An exception while building or showing it is
        /// copied into messages, and the command reports Cancelled.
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
            ICollection<Element> fss =
            new FilteredElementCollector(doc)
                .OfClass(typeof(Family))
                .ToElements();
            IList<string> fsStrings = new List<string>();
            // A family is skipped when it has no category, when its category name contains "链接",
            // "连接", "模型文字" or "线", or when its name already carries an "LW_", "LW-" or "lw_"
            // prefix. This means families prefixed by deleteButton_Click drop out of later
            // listings.
            foreach (Element e in fss)
            {
                Family fs = e as Family;
                if (fs == null) continue;
                if(fs.FamilyCategory==null) continue;
                if (fs.FamilyCategory.Name.Contains("链接") || fs.FamilyCategory.Name.Contains("连接") || fs.FamilyCategory.Name.Contains("模型文字") || fs.FamilyCategory.Name.Contains("线")) continue;
                if (fs.Name.Contains("LW_") || fs.Name.Contains("LW-") || fs.Name.Contains("lw_")) continue;
                Form1.BiaoGeRow BiaoGerows = new Form1.BiaoGeRow();


                BiaoGerows.str1 = fs.FamilyCategory.Name;
                BiaoGerows.str2 = fs.Name;
                // The id string is the only link back to the element: both handlers convert it to
                // an int and call GetElement.
                BiaoGerows.str3 = fs.Id.ToString();
                modifyForm.biaoGeRowLists.Add(BiaoGerows);
            }
            // Sorted once after all rows are in. Handlers are attached before ShowDialog because
            // that call does not return until the form closes.
            modifyForm.dataSort();
            modifyForm.button3.Click += sureButton_Click;
            modifyForm.button7.Click += deleteButton_Click;
            modifyForm.ShowDialog();
        }
        #endregion

        #region 按钮事件处理
        /// <summary>
        /// Prefixes the selected families' names with "LW_" in one transaction, then removes their
        /// rows from the grid. Ids come from the third cell of each selected row. An id that fails
        /// to parse is skipped, and one mapping to no element yields null and is skipped in the
        /// loop.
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
                str_ID.Add(item.Cells[2].Value as string);
            }
            IList<Element> str_name = new List<Element>();
            foreach (string item in str_ID)
            {
                try
                {
                    // Convert.ToInt32 turns a null cell into 0 and throws FormatException on other
                    // non-numeric text, which the catch turns into a skip.
                    ElementId ele_Id = new ElementId(Convert.ToInt32(item as string));
                    
                    str_name.Add(doc.GetElement(ele_Id) as Element);
                    
                }
                catch
                { continue; }

            }
            Transaction transaction = new Transaction(doc);
            transaction.Start("change name");
            try
            {
                foreach (Element item in str_name)
                {
                    if (item == null) continue;
                    string oldname = item.Name;
                    FamilyInstance fi = item as FamilyInstance;
                    Family fly = item as Family;
                    item.Name = "LW_" + oldname;
                    deletedItem one_item = new deletedItem();
                    one_item.familyName = oldname;
                    one_item.id = item.Id.ToString();
                    foreach (System.Windows.Forms.DataGridViewRow biao_item in modifyForm.dataGridView1.Rows)
                    {
                        // Finds the grid row whose ID cell equals this element's id so that row
                        // can be removed after the commit.
                        if (biao_item.Cells["ID"].Value as string == one_item.id) { one_item.index = biao_item.Index; break; }
                    }
                    delete_items.Add(one_item);
                }
            }
            catch
            {
                lock_Check = true;
            }
            // A failed rename rolls back the whole batch, so no name is changed.
            if (lock_Check) transaction.RollBack(); else transaction.Commit();
            if (lock_Check)
            {
                Mistake_Message("项目有使用族，无法修改", "请检查项目");
                return;
            }
            else
            {
                // Descending order keeps indices valid. With rows 1 and 4 queued, removing 4 first
                // leaves row 1 in place, whereas removing 1 first would shift the old row 4 to
                // index 3.
                foreach (deletedItem item in delete_items.OrderByDescending(d => d.index))
                {

                    items[number - 1].Selected = false;
                    modifyForm.dataGridView1.Rows.RemoveAt(item.index);
                }

            }


        }
        /// <summary>
        /// Renames the element behind every grid row, not only the selected ones, to its Column2
        /// text, adding an "LW_" prefix first. The first failure ends the loop and sets lock_check,
        /// for example an element that is not a Family making the as cast null. Failures outside
        /// the loop fall to the outer catch.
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
                        string NeedModifyName = modifyForm.dataGridView1.Rows[i].Cells["Column2"].Value.ToString();
                        ElementId eid = new ElementId(Convert.ToInt32(modifyForm.dataGridView1.Rows[i].Cells["ID"].Value as string));
                        Element ele_1 = doc.GetElement(eid);
                        ele_1.Name = "LW_" + ele_1.Name;
                        (ele_1 as Family).Name = NeedModifyName;
                    }
                }
                catch
                {
                    lock_check = true;
                }
                // A failure rolls back the whole batch, so no row keeps a changed name.
                if (lock_check) transaction.RollBack(); else transaction.Commit();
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
        /// Acts only for a checkbox whose text is "族名" and only when it becomes checked. It returns
        /// early when the selected row count equals the number of families in the document.
        /// Otherwise it appends rows to biaoGeRowLists with the same filters as Show_ModifyForm and
        /// calls dataSort.
        /// </summary>
        private void CategoryName_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox_CategoryName = sender as CheckBox;
            string text = checkBox_CategoryName.Text;
            if (text == "族名")
            {
                if (checkBox_CategoryName.Checked == true)
                {
                    FilteredElementCollector fec = new FilteredElementCollector(doc);
                    ICollection<Element> fss =
                    new FilteredElementCollector(doc)
                    .OfClass(typeof(Family))
                    .ToElements();
                    int ro_Num = modifyForm.dataGridView1.SelectedRows.Count;
                    if (ro_Num == fss.Count) { return; }



                    foreach (Element e_1 in fss)
                    {
                        Family fs = e_1 as Family;
                        if (fs == null) continue;

                        if (fs.FamilyCategory == null) continue;
                        if (fs.FamilyCategory.Name.Contains("链接") || fs.FamilyCategory.Name.Contains("连接") || fs.FamilyCategory.Name.Contains("模型文字") || fs.FamilyCategory.Name.Contains("线")) continue;
                        if (fs.Name.Contains("LW_") || fs.Name.Contains("LW-") || fs.Name.Contains("lw_")) continue;
                        Form1.BiaoGeRow BiaoGerows = new Form1.BiaoGeRow();
                        BiaoGerows.str1 = fs.FamilyCategory.Name;
                        BiaoGerows.str2 = fs.Name;
                        BiaoGerows.str3 = fs.Id.ToString();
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
        public RenameFamily()
        {

        }
        #endregion






        #region 删除族名
        /// <summary>
        /// One prefixed family: its old name, its id as text, and the grid row index to remove
        /// after the commit.
        /// </summary>
        class deletedItem
        {
            public string familyName;
            public string id;
            public int index;
        }
        #endregion


    }

}
