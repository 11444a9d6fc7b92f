/*
 * Renames Revit grids picked by the user. After a multi-grid pick restricted by GridFilter, it
 * asks once for a name through NewNameForm, seeded with the first picked grid's name. It then
 * passes that same value to GridManager.ModifyAxisName for every grid in the pick. Closing the
 * dialog without OK, or leaving the value blank, returns Cancelled; errors are shown and the
 * command still reports Succeeded.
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
public class cmd302 : IExternalCommand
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
            string newSuffix = null;
            // Limits the name prompt to the first picked grid, so every grid in one pick receives
            // the single value entered there.
            bool suffixInitialized = false;
            while (true)
            {
                try
                {
                    foreach (var item in sel.PickObjects(ObjectType.Element, new GridFilter(), "请选择需要修改的轴线"))
                    {
                        Element element = doc.GetElement(item);
                        if (!(element is Grid)) break;
                        grid = (Grid)element;

                        if (!suffixInitialized)
                        {
                            newSuffix = string.Empty;
                            while (string.IsNullOrWhiteSpace(newSuffix))
                            {
                                using (NewNameForm newnamefom = new NewNameForm(grid.Name))
                                {
                                    if (newnamefom.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrWhiteSpace(newnamefom.GridOne))
                                    {
                                        return Autodesk.Revit.UI.Result.Cancelled;
                                    }
                                    // The value is trimmed before use, so surrounding spaces typed
                                    // in the dialog never reach the grid name.
                                    newSuffix = newnamefom.GridOne.Trim();
                                }
                                if (string.IsNullOrWhiteSpace(newSuffix)) MessageBox.ShowKM("轴线名称不能为空。");
                            }
                            suffixInitialized = true;
                        }

                        GridManager.ModifyAxisName(grid, false, newSuffix, doc);
                    }
                }
                catch (Exception ex) 
                {
                    // A cancelled pick, which the Revit API reports by throwing, also lands here,
                    // so its message is shown before Succeeded is returned.
                    MessageBox.ShowKM(ex.Message);
                }
                // Reached after one pick-and-rename pass, so the command ends here whatever
                // happened inside the inner block.
                return Autodesk.Revit.UI.Result.Succeeded;
            }
        }
        catch (Exception ex)
        {
            // Errors raised outside the inner block, such as while reading the active document's
            // selection, are the only path that yields Failed.
            MessageBox.ShowKM(ex.Message);
            return Autodesk.Revit.UI.Result.Failed;
        }
    }
}
