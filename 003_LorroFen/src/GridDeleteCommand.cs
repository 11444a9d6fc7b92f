/*
 * Deletes one grid line at a time and renumbers the grids that follow it, so the numbering stays
 * continuous. Execute checks the licence, then DeleteGrids loops over three steps until the user
 * cancels: take a grid (from a single preselected element or an interactive pick), commit its
 * deletion, then shift names down along the list that GridTools.RetrieveGreaterGrid returns for
 * the deleted name. GridTools splits the name into base and numeric suffix first. A name with no
 * suffix is passed whole to a different overload.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using Autodesk.Revit;
using Utils;

[TransactionAttribute(TransactionMode.Manual)]
[RegenerationAttribute(RegenerationOption.Manual)]
public class GridDeleteCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {

        // Without a licence the command stops with Cancelled before it touches the selection or
        // the document.
        if(!License.HaveLicense())
        {
            return Result.Cancelled;
        }
        return DeleteGrids(commandData);
    }

    internal Result DeleteGrids(ExternalCommandData commandData)
    {
        UIApplication uiapp = commandData.Application;
        Document document = uiapp.ActiveUIDocument.Document;

        Autodesk.Revit.DB.Grid mGrid = null;

        Autodesk.Revit.UI.Selection.Selection sel = uiapp.ActiveUIDocument.Selection;

        // A preselected grid is used only when exactly one element is selected. GetSelectionSet
        // builds a new set on each call, so it runs twice here. If the single element is not a
        // Grid, mGrid stays null and the user is asked to pick.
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

        // Each pass deletes one grid. The loop ends only through a return, that is a cancelled
        // pick, a non-grid pick or an OperationCanceledException.
        while (true)
        {
            //选择一根轴线
            if (mGrid == null)
            {
                try
                {
                    GridFilter selFilter= new GridFilter();

                    // GridFilter restricts what the pick accepts. Pressing Esc throws, and the
                    // catch below ends the command.
                    Reference mGridRef = sel.PickObject(ObjectType.Element, selFilter, "请选择需要删除的轴线");
                    mGrid = document.GetElement(mGridRef) as Autodesk.Revit.DB.Grid;
                }
                catch (Exception)
                {
                    // Any exception from the pick, cancellation included, ends the command as
                    // Succeeded, because earlier passes may already have changed the document.
                    return Result.Succeeded;
                }
            }
            // The result is still null if the picked reference did not resolve to a Grid.
            if (mGrid == null)
            {
                TaskDialog.Show("删除轴线", "没有选中轴线");
                return Result.Cancelled;
            }

            Transaction trans = null;
            try
            {
                string deletedGridName = mGrid.Name;

                bool isGridOrigNameSufix = false;
                string strGridOrigNameBase = null;
                int iGridOrigSufixNo = 0;
                // When true, the out values hold the name's base and numeric suffix, and the
                // numbered overload of RetrieveGreaterGrid is used.
                isGridOrigNameSufix = GridTools.HasNumberSufix(deletedGridName,out strGridOrigNameBase,out iGridOrigSufixNo);

                List<Autodesk.Revit.DB.Grid> colGreaterGrids;
                string oldName;
                //获取轴线名称应该应该变化的全部轴线
                if (isGridOrigNameSufix)
                {
                    colGreaterGrids = GridTools.RetrieveGreaterGrid(document, strGridOrigNameBase,iGridOrigSufixNo,out oldName);
                }
                else
                {
                    colGreaterGrids = GridTools.RetrieveGreaterGrid(document, deletedGridName,out oldName);
                }

                //删除轴线
                trans = new Transaction(document);
                trans.Start("DeleteGrid");
                document.Delete(mGrid.Id);
                trans.Commit();

                string tempPrevGridName = oldName;

                trans = new Transaction(document);
                trans.Start("RenameGrid");
                string tempOriginalGridName = null;
                // Element 0 is skipped and names move down by one. For example, with elements 1..3
                // named 3, 4, 5 after deleting grid 2: element 1 takes 2, element 2 takes the
                // vacated 3, element 3 takes 4. Each name given out was freed just before.
                for (int i = 1; i <= colGreaterGrids.Count - 1; i++)
                {
                    if (i == 1)
                    {
                        tempPrevGridName = colGreaterGrids[i].Name;
                        colGreaterGrids[i].Name = deletedGridName;
                    }
                    else
                    {
                        tempOriginalGridName = colGreaterGrids[i].Name;
                        colGreaterGrids[i].Name = tempPrevGridName;
                        tempPrevGridName = tempOriginalGridName;
                    }
                }
                document.Regenerate();
                trans.Commit();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                // Other errors are reported and the loop continues with a fresh pick instead of
                // ending the command.
                ErrorHandle.Show("删除轴线", ex);
            }
            finally
            {
                // A transaction still running here is rolled back by Dispose.
                if (trans != null)
                {
                    trans.Dispose();
                }
            }
            // Clearing the grid makes the next pass prompt for a new pick rather than reuse the
            // deleted one.
            mGrid = null;
        }
    }
}
