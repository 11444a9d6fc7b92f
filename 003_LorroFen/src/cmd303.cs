/*
 * Renames picked Revit grids one at a time, asking for each grid's new name in a NewNameForm
 * seeded with its current name. Each name is checked with GridUtils.ValidateRename before it is
 * written. Picking repeats in a loop until the flag tag is set. That happens on a rejected or
 * failed name, a dialog closed without OK, or an exception while picking, which includes a
 * cancelled selection. Only an exception outside that loop yields Failed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CustomGUIs;

/// <summary>
/// 修改轴网-名称
/// </summary>
[Regeneration(RegenerationOption.Manual)]
[Transaction(TransactionMode.Manual)]
public class cmd303 : IExternalCommand
{
    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages,
        ElementSet elements)
    {
        UIApplication up = commandData.Application;
        Document doc = up.ActiveUIDocument.Document;
        Grid grid = default(Grid);

        try
        {
            Selection sel = up.ActiveUIDocument.Selection;
            // While tag stays false a pass is fully successful and a new pick starts. For example,
            // picking grids A and B and giving both valid names leaves tag false, so selection is
            // prompted again. Once tag is set, the loop ends after the current pass.
            bool tag = false;
            Element element;

            while (true)
            {

                Autodesk.Revit.UI.Result result = Autodesk.Revit.UI.Result.Failed;
                bool pickSucceeded = true;

                try
                {
                    foreach (object pickedItem in sel.PickObjects(ObjectType.Element, new GridFilter(), "请选择需要修改的轴线"))
                    {
                        element = doc.GetElement((Autodesk.Revit.DB.Reference)pickedItem);
                        bool notGrid = !(element is Grid);

                        if (notGrid)
                        {
                            break;
                        }

                        grid = (Grid)element;
                        bool confirmed;
                        NewNameForm newnamefom = new NewNameForm(grid.Name);

                        confirmed = newnamefom.ShowDialog() == System.Windows.Forms.DialogResult.OK;

                        bool accepted = confirmed;

                        if (accepted)
                        {
                            string newname = newnamefom.GridOne;
                            bool invalidName = !(GridUtils.ValidateRename(grid, newname));

                            // An invalid name is skipped without any message; the remaining grids
                            // in this pick are still offered, but no further pick follows.
                            if (invalidName)
                            {
                                tag = true;
                            }
                            else
                            {
                                // Captured before the assignment so the failure message quotes the
                                // grid's name as it was before the attempt.
                                string previousName = grid.Name;

                                try
                                {
                                    // Each rename gets its own transaction, so a failure on one
                                    // grid leaves grids already renamed in this pick unchanged and
                                    // each rename separately undoable.
                                    using (Transaction trans = new Transaction(doc, "修改轴网-名称"))
                                    {
                                        trans.Start();
                                        grid.Name = newname;
                                        trans.Commit();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.ShowKM($"轴线 {previousName} 重命名为 {newname} 失败：{ex.Message}");
                                    tag = true;
                                }
                            }

                        }
                        else
                        {
                            // Dismissing a dialog without OK abandons the rest of this pick and
                            // ends the command.
                            tag = true;
                            break;
                        }
                    }
                }
                catch
                {
                    // Any exception in the pick pass, including the one Revit throws when
                    // selection is cancelled, ends the loop without showing a message.
                    pickSucceeded = false;
                    tag = true;
                }

                bool succeeded = pickSucceeded;

                if (succeeded)
                {
                    result = Autodesk.Revit.UI.Result.Succeeded;
                }

                bool stop = tag;

                if (stop)
                {
                    break;
                }
            }

            // Succeeded is returned however the loop ended, including after a cancelled pick or a
            // rejected name.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        catch (Exception ex)
        {
            MessageBox.ShowKM("修改轴网-名称" + ex.Message);
            return Autodesk.Revit.UI.Result.Failed;
        }
    }
}
