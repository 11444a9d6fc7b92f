/*
 * Renames a picked grid and moves the names of the grids that follow its new name up by one, so
 * the new name can be inserted into an existing sequence. Like the delete command, it takes a
 * single preselected grid or asks for a pick, and it repeats until the user cancels. The new name
 * comes from NewNameForm. GridTools parses it and returns the affected grids, and one transaction
 * then moves their names and assigns the new name.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using System.Collections.Generic;
using Autodesk.Revit.Exceptions;
using System.Windows.Forms;

[TransactionAttribute(TransactionMode.Manual)]
[RegenerationAttribute(RegenerationOption.Manual)]
public class GridRenameCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        UIApplication uiapp = commandData.Application;
        Document document = uiapp.ActiveUIDocument.Document;

        Autodesk.Revit.DB.Grid mGrid = null;

        Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;

        // The preselection is used only when exactly one element is selected and that element is a
        // Grid. Otherwise the user picks.
        if (VerTools.GetSelectionSet(sel, document).Size == 1)
        {
            foreach (Autodesk.Revit.DB.Element element in VerTools.GetSelectionSet(sel, document))
            {
                mGrid = element as Autodesk.Revit.DB.Grid;
                if (mGrid != null)
                {
                    break;
                }
            }
        }

        while (true)
        {
            //选择一根轴线
            if (mGrid == null)
            {
                try
                {
                    GridFilter selFilter = new GridFilter();

                    Reference mGridRef = sel.PickObject(ObjectType.Element, selFilter, "请选择需要修改轴号的轴线");
                    mGrid = document.GetElement(mGridRef) as Autodesk.Revit.DB.Grid;
                }
                catch (Exception)
                {
                    // Any exception from the pick, Esc included, ends the command as Succeeded.
                    return Result.Succeeded;
                }
            }
            if (mGrid == null)
            {
                TaskDialog.Show("轴线改号", "没有选中轴线");
                return Result.Cancelled;
            }

            try
            {
                // The form opens with the grid's current name and hands the edited name back
                // through the same field. Any result other than OK ends the whole command as
                // Cancelled.
                NewNameForm newNameForm = new NewNameForm();
                newNameForm.mGridName = mGrid.Name;
                if (newNameForm.ShowDialog() != DialogResult.OK)
                {
                    return Result.Cancelled;
                }

                string strGridNewName = newNameForm.mGridName;

                bool isGridOrigNameSufix = false;
                string strGridNewNameBase = null;
                int iGridNewNoStart = 0;
                // The new name, not the picked grid's current name, decides which grids must move,
                // split into base and starting number when it has a numeric suffix.
                isGridOrigNameSufix = Utils.GridTools.HasNumberSufix(strGridNewName, out strGridNewNameBase, out iGridNewNoStart);

                List<Autodesk.Revit.DB.Grid> colGreaterGrids;
                string oldName;
                //获取轴线名称应该应该变化的全部轴线
                if (isGridOrigNameSufix)
                {
                    colGreaterGrids = Utils.GridTools.RetrieveGreaterGrid(document, strGridNewNameBase, iGridNewNoStart, out oldName);
                }
                else
                {
                    colGreaterGrids = Utils.GridTools.RetrieveGreaterGrid(document, strGridNewName, out oldName);
                }
                string tempPrevGridName = oldName;

                // The using block disposes the transaction, which rolls the renames back if Commit
                // is not reached.
                using (Transaction trans = new Transaction(document))
                {
                trans.Start("RenameGrid");

                string tempOriginalGridName = null;
                // The list is walked from its end so each grid receives the name its successor has
                // just given up. For example, with grids named 3, 4, 5 and a new name of 3: the
                // last grid takes oldName, the middle one takes 5, the first takes 4, and 3 is
                // left free.
                for (int i = colGreaterGrids.Count - 1; i >= 0; i--)
                {
                    if (i == colGreaterGrids.Count - 1)
                    {
                        tempPrevGridName = colGreaterGrids[i].Name;
                        colGreaterGrids[i].Name = oldName;
                    }
                    else
                    {
                        tempOriginalGridName = colGreaterGrids[i].Name;
                        colGreaterGrids[i].Name = tempPrevGridName;
                        tempPrevGridName = tempOriginalGridName;
                    }
                }
                // The picked grid is renamed only after the shift has freed its new name.
                mGrid.Name = strGridNewName;
                document.Regenerate();
                trans.Commit();
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                // Other errors are shown and the loop continues with the next pick.
                ErrorHandle.Show("轴线改号", ex);
            }
            mGrid = null;
        }
    }
}
