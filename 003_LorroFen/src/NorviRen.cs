/*
 * Revit external commands for placing beams and editing elements; most Execute methods run a
 * License check before the work method. CreateBeams keeps a modeless form open and loops over grid
 * picks. Each pass turns the chosen grids into curves and places beams on the checked levels,
 * inside a transaction named with the CreatebeamByGrid prefix.
 * CreatebeamByGridFailurePreproccessor watches for that prefix and deletes one beam of each
 * duplicate pair, choosing by a stored setting. ChangeBeamSizes writes sizes parsed from a text
 * note into beam types. The other commands copy groups to levels, copy parameter values between
 * elements, or open forms.
 */
#region Namespaces
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB.IFC;
using System;
using System.Management;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Web.Services;
using Autodesk.Revit.DB.Structure;
#endregion // Namespaces

  //////////////////////////////////////////////////////////
  //////////////////// Begin Insert Beam ///////////////////
  //////////////////////////////////////////////////////////
#region CreateBeamByGridCommand 根据轴线创建梁

  [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
  [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
  public class CreateBeamByGridCommand: Autodesk.Revit.UI.IExternalCommand
  {
    /// <summary>
    /// Returns Failed when there is no license; otherwise the whole pick-and-place loop runs in
    /// CreateBeams and its result is passed back.
    /// </summary>
    public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, Autodesk.Revit.DB.ElementSet elements)
    {
      if (!License.HaveLicense())
      {
        return Autodesk.Revit.UI.Result.Failed;
      }
      return CreateBeams(commandData, ref messages);
    }

    /// <summary>
    /// Each pass of the loop picks grids, finds the beam type named in the form, derives a lateral
    /// offset and a top height, builds segment curves and places beams in its own transaction. On
    /// escape or error the form's settings are written back and the form is disposed.
    /// </summary>
    internal Autodesk.Revit.UI.Result CreateBeams(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages)
    {
      Autodesk.Revit.UI.UIApplication app = commandData.Application;
      Autodesk.Revit.UI.UIDocument uidoc = app.ActiveUIDocument;
      Autodesk.Revit.DB.Document doc = uidoc.Document;
      // Grid picking and level placement need a floor plan, so any other active view cancels with
      // a message before the form is created.
      if (!(doc.ActiveView is ViewPlan))
      {
        messages = "只能在平面视图布置按照轴线布置构件，请切换到楼层平面视图";
        return Autodesk.Revit.UI.Result.Cancelled;
      }
      Autodesk.Revit.UI.Selection.Selection sel = commandData.Application.ActiveUIDocument.Selection;
      // selectEnable is tested at the top of each pass. It is cleared when picking is abandoned or
      // a later step fails, and the loop then ends.
      Boolean selectEnable = true;
      GridFilter gridFilter = new GridFilter();
      List<Autodesk.Revit.DB.Grid> grids = new List<Autodesk.Revit.DB.Grid>();
      // groupCount numbers each pass's transaction, for example CreatebeamByGrid0 and then
      // CreatebeamByGrid1, so every pass commits as its own step. The failure preprocessor matches
      // only the prefix.
      Int32 groupCount = 0;
      System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
      IntPtr ifcparent = currentProcess.MainWindowHandle;
      // The form is shown modeless and owned by the process main window, so mode, type, levels and
      // offsets can change between picks. Every pass reads the form's fields afresh.
      InsertBeamForm insertForm = new InsertBeamForm(doc);
      // No main window (0, as under Mono, whose Show(owner) takes only its own windows): shown without an owner.
      insertForm.Show(ifcparent == IntPtr.Zero ? null : new OTWindowHandle(ifcparent)); 
      
      XYZ gridPickPoint = null;
      Autodesk.Revit.DB.Grid addAxisGrid = null;
      IList<Element> pickElements = null;
      // grids2 holds the grids of the latest window pick and is emptied and refilled on each
      // window pick.
      List<Autodesk.Revit.DB.Grid> grids2 = new List<Autodesk.Revit.DB.Grid>();
      while (selectEnable)
      {
        Reference gridRef;
        try
        {
          // The form's mode decides the pick. The three segment modes take one grid and the point
          // clicked on it. The two net modes take a rectangle of grids.
          if (insertForm.mAxisOrSegment == CurveDriveInsertMode.ByCurrentSegment
            || insertForm.mAxisOrSegment == CurveDriveInsertMode.ByNone
            || insertForm.mAxisOrSegment == CurveDriveInsertMode.ByDividedSegments)
          {
            gridRef = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, gridFilter, "请点选轴线段，距离所选择的点近的轴线段或轴线的端点是梁的终点，距离远的轴线端点是梁的起点");
            addAxisGrid = (doc.GetElement(gridRef)) as Autodesk.Revit.DB.Grid;
            // GlobalPoint is the clicked location on the grid, passed with the grid to
            // CalculateGridSegments to choose the segment and its ends.
            gridPickPoint = gridRef.GlobalPoint;
          }
          else if (insertForm.mAxisOrSegment == CurveDriveInsertMode.ByExtireNet
            || insertForm.mAxisOrSegment == CurveDriveInsertMode.ByDividedNet)
          {
            pickElements = sel.PickElementsByRectangle(gridFilter, "请窗选轴线(自右下至左上选择相交轴线)");
            if (grids2.Count > 0)
            {
              grids2.Clear();
            }
            for (int i=0;i<pickElements.Count;i++)
            {
              grids2.Add(pickElements[i] as Autodesk.Revit.DB.Grid);
            }
            // A window with fewer than three grids shows a dialog and restarts picking without
            // placing anything.
            if(grids2.Count<3)
            {
              Autodesk.Revit.UI.TaskDialog.Show("无效选择", "窗选的轴线少于三根，无法定位梁。请重新选择轴线");
              continue;
            }
          }
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
          // When the form has raised escapeBySelectMode, the cancelled pick only restarts the loop
          // in whatever mode the form now shows. The flag is cleared so that the next real escape
          // ends the command.
          if (insertForm.escapeBySelectMode)
          {
            insertForm.escapeBySelectMode = false;
            continue;
          }
          // A plain escape ends the command: settings are saved before the form is disposed, and
          // the loop is left with break.
          selectEnable = false;
          insertForm.WriteSettings();
          insertForm.Dispose();
          break;
        }
        catch (System.Exception)
        {
          // Any other pick error is handled exactly like an escape.
          if (insertForm.escapeBySelectMode)
          {
            insertForm.escapeBySelectMode = false;
            continue;
          }
          selectEnable = false;
          insertForm.WriteSettings();
          insertForm.Dispose();
          break;
        }
        Autodesk.Revit.DB.Element beamType = null;
        // The type is looked up by the family and type names chosen in the form, restricted to
        // structural framing. With none found, a dialog is shown and the pass starts over at the
        // pick.
        beamType = FindElement.FindFamilyType(doc, typeof(FamilySymbol), insertForm.familyName, insertForm.familyType, new BuiltInCategory?(BuiltInCategory.OST_StructuralFraming));
        if (beamType == null)
        {
          Autodesk.Revit.UI.TaskDialog.Show("请选择梁的类型", "需要指定梁的类型.\r\n如果当前文档没有加载任何梁族，按ESC键或鼠标右键退出本命令");
          continue;
        }
        FamilySymbol beamFamilySymbol = beamType as FamilySymbol;
        Double beam_width = 0;
        if (beamFamilySymbol != null)
        {
          // An inactive symbol is activated and committed in its own transaction before its
          // bounding box is read and instances are placed from it.
          if (!beamFamilySymbol.IsActive)
          {
            Transaction tran = new Transaction(doc);
            tran.Start("ActivateBeam");
            beamFamilySymbol.Activate();
            tran.Commit();
          }
          BoundingBoxXYZ beamBox = beamFamilySymbol.get_BoundingBox(doc.ActiveView);
          // The symbol's bounding box in the active view gives the section size. The X span is not
          // used. The Y span is used as the beam width for the half-width alignments. A type with
          // no box there takes its width from its "b", the width that ChangeBeamSizeByTextCommand sets.
          if (beamBox == null)
            beam_width = beamFamilySymbol.LookupParameter("b")?.AsDouble() ?? 0;
          else
          {
            Double beamHight = beamBox.Max.X - beamBox.Min.X;
            beam_width = beamBox.Max.Y - beamBox.Min.Y;
          }
        }
        else
        {
          Autodesk.Revit.UI.TaskDialog.Show("请选择梁的类型", "需要指定梁的类型.\r\n如果当前文档没有加载任何梁族，按ESC键或鼠标右键退出本命令");
          continue;
        }
        // offset starts as the full width, but every branch below overwrites it.
        Double offset = beam_width;//起点到轴线的距
        Double height = 0;//梁顶绝对高度
        BeamAlignment alignment = new BeamAlignment();
        // mOffset holds either an alignment label or a number in millimetres. Middle gives 0, the
        // left/up alignment gives minus half the width and the right/bottom alignment gives plus
        // half. For a 300 mm wide beam (0.984 ft) these are 0, -0.492 and +0.492 ft.
        if (insertForm.mOffset.Equals(alignment.getOneAlignment(BeamAlignmentType.Middle)))
        {
          offset = 0;
        }
        else if (insertForm.mOffset.Equals(alignment.getOneAlignment(BeamAlignmentType.LeftUpAlignToAxis)))
        {
          offset = -0.5 * beam_width;
        }
        else if (insertForm.mOffset.Equals(alignment.getOneAlignment(BeamAlignmentType.RightBottomAlignToAxis)))
        {
          offset = 0.5 * beam_width;
        }
        else
        {
          // Any other text is read as millimetres and divided by 304.8 to get Revit's internal
          // feet; for example, "150" gives 0.492 ft.
          offset = Double.Parse(insertForm.mOffset) / 304.8;
        }
        height = 0;
        // vOffset is the beam's height offset above each level in millimetres, converted to feet;
        // for example, "-50" gives about -0.164 ft.
        height = Double.Parse(insertForm.vOffset) / 304.8;
        // Clearing the selection here leaves only the beams placed by this pass selected
        // afterwards.
        VerTools.ClearSelection(sel);
        List<Curve> grid_segment_curve = new List<Curve>();
        try
        {
          if (insertForm.mAxisOrSegment == CurveDriveInsertMode.ByCurrentSegment
            || insertForm.mAxisOrSegment == CurveDriveInsertMode.ByNone
            || insertForm.mAxisOrSegment == CurveDriveInsertMode.ByDividedSegments)
          {
            // Segment modes get curves from the single grid, the picked point and the lateral
            // offset. Net modes get them from the window's grids, and no offset is passed.
            grid_segment_curve = Utils.GridTools.CalculateGridSegments(insertForm.mAxisOrSegment,doc, addAxisGrid, gridPickPoint, offset);
          }
          else
          {
            grid_segment_curve = Utils.GridTools.CalculateGridSegmentsWindow(insertForm.mAxisOrSegment,doc, grids2);
          }
        }
        catch(Exception e)
        {
          // A failure while computing segments clears selectEnable so the loop stops after this
          // pass, saves settings and reports the exception.
          selectEnable = false;
          insertForm.WriteSettings();         
          insertForm.Dispose();
          ErrorHandle.Show("轴线建梁发生错误", e);
        }

        try
        {
          Transaction transaction = new Transaction(doc);//「启动事务」
          transaction.Start("CreatebeamByGrid" + groupCount.ToString());          
          FailureHandlingOptions failOption = transaction.GetFailureHandlingOptions();
          // The preprocessor is attached before any instance is created, so duplicate-instance
          // failures raised on commit reach it instead of the user.
          CreatebeamByGridFailurePreproccessor preproccessor = new CreatebeamByGridFailurePreproccessor();
          failOption.SetFailuresPreprocessor(preproccessor);
          transaction.SetFailureHandlingOptions(failOption);
          VerTools.ClearSelection(sel);

          FamilyInstance instance = null;
          // Every curve is placed once per level checked in the form, so 4 curves and 3 levels
          // give 12 beams.
          for (Int32 i = 0; i < insertForm.CLBLevel.CheckedItems.Count; i++)//层循环
          {
            Level level;

            // Levels are found by the names of the checked items in the form's level list.
            level = LevelTools.getLevelByName(insertForm.CLBLevel.CheckedItems[i].ToString(), doc);

            //通过轴线建立多个梁
            foreach (Curve curve in grid_segment_curve)
            {
              instance = doc.Create.NewFamilyInstance(curve, beamFamilySymbol, level, StructuralType.Beam);
              // Each beam is moved up by its level's elevation plus the height offset. A level at
              // 3000 mm (9.843 ft) with a -50 mm offset gives a move of about 9.679 ft.
              ElementTransformUtils.MoveElement(doc, instance.Id, new XYZ(0, 0, (level.Elevation + height)));
              if (instance != null)
              {
                VerTools.AddToSelection(sel, instance);
              }
            }
          }
          // Regenerating applies the moves before the commit runs failure processing.
          doc.Regenerate();
          transaction.Commit();
        }
        catch(Exception e)
        {
          // A placement failure clears selectEnable so the loop ends after this pass, saves
          // settings and reports the error; groupCount still advances.
          selectEnable = false;
          insertForm.WriteSettings();
          insertForm.Dispose();
          ErrorHandle.Show("创建梁发生错误",e);
        }       
        groupCount += 1;
      }
      // The command reports Succeeded however the loop ended, including by escape or after a
      // reported error.
      return Autodesk.Revit.UI.Result.Succeeded;
    }

    /// <summary>
    /// Intersects an arc with a curve. RightEmpty returns false with a null point. Overlap sets
    /// resultPt to the single hit or to the nearer of the first two hits. Any other comparison
    /// result returns true with resultPt still null.
    /// </summary>
    public bool GetArcLineIntersectPt(Arc offsetArc, Curve line, XYZ ptClosePt, out XYZ resultPt)
    {
      resultPt = null;
      IntersectionResultArray resultArray;
      SetComparisonResult res = offsetArc.Intersect(line, out resultArray);
      if (res == SetComparisonResult.RightEmpty)
      {
        return false;
      }
      else if (res == SetComparisonResult.Overlap)
      {
        if (resultArray.Size == 1)
        {
          resultPt = resultArray.get_Item(0).XYZPoint;
        }
        else
        {
          // For example, with hits 2 and 5 units from ptClosePt the first is taken. Equal
          // distances fall to the second hit.
          if (ptClosePt.DistanceTo(resultArray.get_Item(0).XYZPoint) < ptClosePt.DistanceTo(resultArray.get_Item(1).XYZPoint))
          {
            resultPt = resultArray.get_Item(0).XYZPoint;
          }
          else
          {
            resultPt = resultArray.get_Item(1).XYZPoint;
          }
        }
      }
      return true;
    }
  }
#endregion //CreateBeamByGridCommand 根据轴线创建梁

#region ChangeBeamSizeByTextCommand 根据文字修改梁尺寸
  [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
  [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class ChangeBeamSizeByTextCommand:Autodesk.Revit.UI.IExternalCommand
    {
      /// <summary>
      /// Unlike CreateBeamByGridCommand, a missing license returns Cancelled here rather than
      /// Failed.
      /// </summary>
      public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, Autodesk.Revit.DB.ElementSet elements)
      {
        if (!License.HaveLicense())
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }
        return ChangeBeamSizes(commandData, ref messages);
      }

      /// <summary>
      /// Picks the target beams, then a text note, parses a width and a height in millimetres from
      /// text split at x or X, and writes them into each picked beam's family type.
      /// </summary>
      internal Autodesk.Revit.UI.Result ChangeBeamSizes(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages)
      {
        Autodesk.Revit.UI.UIApplication app = commandData.Application;
        Autodesk.Revit.UI.UIDocument uidoc = app.ActiveUIDocument;
        Autodesk.Revit.DB.Document doc = uidoc.Document;
        if (!(doc.ActiveView is ViewPlan))
        {
          messages = "只能在平面视图布置按照轴线布置构件，请切换到楼层平面视图";
          return Autodesk.Revit.UI.Result.Failed;
        }

        try
        {

          Autodesk.Revit.UI.Selection.Selection sel = app.ActiveUIDocument.Selection;
          BeamFilter beamFilter = new BeamFilter();
          TextNoteFilter txtFilter = new TextNoteFilter();

          IList<Reference> pickedBeams = null;
          Reference txtReference = null;
          try
          {
            // Cancelling either pick returns Cancelled before anything is changed.
            pickedBeams = sel.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, beamFilter, "即将修改梁的高度,请选择目标梁");
            txtReference = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, txtFilter, "请选择表示梁高度的数字");
          }
          catch(Exception ee)
          {
            return Autodesk.Revit.UI.Result.Cancelled;
          }
          
          String beamText = null;

          // sepPos keeps the separator index of the last text read. step 1 shows the first prompt,
          // step 2 the retry prompt, and 0 leaves the loop.
          int sepPos = -1;
          int step = 1;
          while (step > 0)
          {
            try
            {
              if (step == 1)
              {
                txtReference = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, txtFilter, "请选择表示梁高度的数字");
              }
              else
              {
                txtReference = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, txtFilter, "选择的文字不是有效的梁尺寸文字,请选择表示梁高度的数字");
              }
              TextNote txtBeamWidth = doc.GetElement(txtReference) as TextNote;
              beamText = txtBeamWidth.Text;
              beamText = beamText.Trim();

              // IndexOf gives -1 when absent, so the maximum picks whichever separator is present.
              // For "300x600" the two calls give 3 and -1, so sepPos is 3.
              int XpostionCap = beamText.IndexOf("x");
              int XpostionSmall = beamText.IndexOf("X");
              sepPos = Math.Max(XpostionCap, XpostionSmall);

              // A separator that is missing (-1) or at index 0 leaves no width before it, so the
              // text is rejected and the retry prompt is shown.
              if (sepPos <= 0)
              {
                step = 2;
              }
              else
              {
                step = 0;
              }
            }

            catch (Exception e)
            {
              return Autodesk.Revit.UI.Result.Cancelled;
            }
          }


          // A label before a space is skipped. In "KL1 300x600" the first space is at 3 and x is
          // at 7, so the width is the text from 4 up to the separator ("300") and the height is
          // the rest ("600").
          int firstPos = beamText.IndexOf(" ");
          Int32 beamWidth = 0;
          Int32 beamHeight = 0;
          if (firstPos > 0)
          {
            string s1 = beamText.Substring(firstPos + 1, (sepPos - firstPos - 1));
            string s2 = beamText.Substring(sepPos + 1, (beamText.Length - sepPos - 1));
            beamWidth = Int32.Parse(s1);
            beamHeight = Int32.Parse(s2);
          }
          else if (firstPos < 0)
          {
            string s1 = beamText.Substring(0, sepPos);
            string s2 = beamText.Substring(sepPos + 1, (beamText.Length - sepPos - 1));

            beamWidth = Int32.Parse(s1);
            beamHeight = Int32.Parse(s2);
          }


          Transaction transaction = new Transaction(doc);

          foreach (Reference beamRef in pickedBeams)
          {
            FamilyInstance oneBeamInstance = doc.GetElement(beamRef) as FamilyInstance;

            FamilySymbol beamFs = oneBeamInstance.Symbol;

            // Parameters are set on the FamilySymbol, so every instance of that type takes the new
            // size, including beams that were not picked.
            foreach (Autodesk.Revit.DB.Parameter para in beamFs.Parameters)
            {
              string pName = para.Definition.Name;
              // Only length parameters are written, matched by the names b/B, h/H or names
              // containing 高 or 宽. The millimetre size is converted to feet before Parameter.Set.
              if (para.Definition.ParameterType == ParameterType.Length)
              {
                if (pName == "b" || pName == "B")
                {
                  para.Set(beamWidth / 304.8);
                }
                else if (pName == "h" || pName == "H")
                {
                  // For a height of 600 this writes 600 / 304.8, about 1.969 ft.
                  para.Set(beamHeight / 304.8);
                }
                else if (pName.Contains("高"))
                {
                  para.Set(beamHeight / 304.8);
                }
                else if (pName.Contains("宽"))
                {
                  para.Set(beamWidth / 304.8);
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          // Any failure after the picks, such as a size that does not parse as an integer, becomes
          // the command's message with Failed.
          messages = ex.Message;
          return Autodesk.Revit.UI.Result.Failed;
        }



        return Autodesk.Revit.UI.Result.Succeeded;
      }
    }
#endregion //ChangeBeamSizeByTextCommand 根据文字修改梁尺寸
  /// <summary>
  /// Resolves duplicate-instance failures raised while committing the grid-beam transactions,
  /// deleting one element of each pair according to a stored setting.
  /// </summary>
  public class CreatebeamByGridFailurePreproccessor : IFailuresPreprocessor//「Failure句柄」
  {
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
      IList<FailureMessageAccessor> failList = failuresAccessor.GetFailureMessages();
      // With no failure messages there is nothing to resolve, and processing continues.
      if (failList.Count == 0)
      {
        return FailureProcessingResult.Continue;
      }
      //依据预设、Failure信息句柄执行各项操作
      Int32 beamOverLapDeleteOldorNew = Int32.Parse(OTSetting.Read("CreatebeamByGrid", "beamOverLapDeleteNew", "1", 10));
      string tranName = "CreatebeamByGrid";
      string runTrans = failuresAccessor.GetTransactionName();
      // Only the first 16 characters, the length of "CreatebeamByGrid", are compared, so numbered
      // names such as CreatebeamByGrid3 match.
      string namePart = runTrans.Substring(0, tranName.Length);
      if (namePart.Equals(tranName))
      {
        bool deleted = false;
        foreach (FailureMessageAccessor oneFail in failList)
        {
          FailureDefinitionId fid = oneFail.GetFailureDefinitionId();
          if (fid == BuiltInFailures.OverlapFailures.DuplicateInstances)
          {
            // The failing ids are edited in place as a list. The id removed from the list
            // survives, and the ids left in it are deleted.
            IList<ElementId> deleteIds = (oneFail.GetFailingElementIds() as IList<ElementId>);
            if (beamOverLapDeleteOldorNew == 1)
            {
              if (deleteIds[0].IntegerValue < deleteIds[1].IntegerValue)
              {
                deleteIds.RemoveAt(0);
              }
              else
              {
                deleteIds.RemoveAt(1);
              }
            }
            else
            {
              if (deleteIds[0].IntegerValue < deleteIds[1].IntegerValue)
              {
                deleteIds.RemoveAt(1);
              }
              else
              {
                deleteIds.RemoveAt(0);
              }
            }
            failuresAccessor.DeleteElements(deleteIds);
            deleted = true;
            // Each resolved warning is deleted so that it does not reach the user after its
            // duplicate is gone.
            failuresAccessor.DeleteWarning(oneFail);
          }
        }
        // Once the name matches, the transaction proceeds to commit after the chosen duplicates
        // are deleted, and other failures continue as usual.
        return deleted ? FailureProcessingResult.ProceedWithCommit : FailureProcessingResult.Continue;
      }
      return FailureProcessingResult.Continue;
    }
  }

  //////////////////////////////////////////////////////////
  ////////////////////   End Insert Beam ///////////////////
  //////////////////////////////////////////////////////////
  #region PlaceGroupOnLevelsCommand 参照标高布置图元

  [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual),
  Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
  public class PlaceGroupOnLevelsCommand : Autodesk.Revit.UI.IExternalCommand
  {
    public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
    {
      if (License.HaveLicense() == false)
      {
        return Autodesk.Revit.UI.Result.Cancelled;
      }
      return PlaceGroups(commandData, ref message);
    }

    /// <summary>
    /// Counts down a stored usage counter, then lets the user pick groups. For each group a dialog
    /// chooses levels, and a copy of the group type is placed on every chosen level, all in one
    /// transaction.
    /// </summary>
    internal Autodesk.Revit.UI.Result PlaceGroups(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message)
    {
      Autodesk.Revit.UI.UIApplication app = commandData.Application;
      Autodesk.Revit.DB.Document doc = app.ActiveUIDocument.Document;

      int trial = 400;
      // The counter is kept under License/Time, and "-1000" marks the first run, which starts it
      // at 400. A stored 50 becomes 49 and shows the remaining-uses dialog. A stored 0 becomes -1
      // and cancels without writing anything back.
      string prun = OTSetting.Read("License", "Time", "-1000", 20);
      int num = 0;
      if (prun == "-1000")
      {
        num = trial;
      }
      else
      {
        num = int.Parse(prun);
        num--;
        if (num < 0)
        {
          Autodesk.Revit.UI.TaskDialog.Show("试用到期", "测试版试用是" + trial+ "次，已到期，请联系开发者");
          return Autodesk.Revit.UI.Result.Cancelled;
        }
        else if (num < 50)
        {
          Autodesk.Revit.UI.TaskDialog.Show("试用版可使用次提醒", "测试版试用次数是" + trial.ToString() + "次，还剩" + num.ToString() + "次");
        }
      }
      // The first run writes 400 unchanged, so the stored count first drops on the second run.
      OTSetting.Write("License", "Time", num.ToString());
      // 正常操作
      Autodesk.Revit.UI.Selection.Selection sel = app.ActiveUIDocument.Selection;
      // GroupPickFilter admits groups except attached detail groups and refuses references.
      GroupPickFilter groupFilter = new GroupPickFilter();
      IList<Reference> groups = null;
      try
      {
        groups = sel.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, groupFilter, "Please select a group");
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return Autodesk.Revit.UI.Result.Cancelled;
      }
      catch (Exception ex)
      {
        message = ex.Message;
        return Autodesk.Revit.UI.Result.Failed;
      }

      Transaction trans = new Transaction(doc);
      // Every group is placed within this single transaction. Cancelling any group's level dialog
      // returns Cancelled at once, before the commit line is reached.
      trans.Start("Lab");
      try
      {
        foreach (Reference gr in groups)
        {
          Group group = doc.GetElement(gr) as Group;
          XYZ point = (group.Location as LocationPoint).Point;//得到组的定位点
          // GROUP_LEVEL holds the id of the group's reference level. When the lookup yields no
          // Level, the second branch below places copies at level elevations instead.
          Autodesk.Revit.DB.Parameter p = group.get_Parameter(BuiltInParameter.GROUP_LEVEL);//得到组的参照标高
          Autodesk.Revit.DB.Level group_baselevel = VerTools.GetElement(doc, p.AsElementId()) as Autodesk.Revit.DB.Level;//得到组的参照标高
          FormSelectLevels fsl = new FormSelectLevels(doc, group_baselevel);//创建一个标高选择窗体
          if (fsl.ShowDialog() == DialogResult.Cancel)//对话框
          {
            return Autodesk.Revit.UI.Result.Cancelled;//返回取消
          }
          LocationPoint lp = group.Location as LocationPoint;//得到组的定位点
          if (group_baselevel != null)//是否有参照标高
          {
            for (int i = 0; i < fsl.selectedLevels.Count; i++)//复制组到每个选定的标高层
            {
              Level selected_level = fsl.selectedLevels[i] as Level;//选定的标高
              // A copy keeps its height above its level. A group at Z 10 ft on a level at 0 goes
              // to Z 22 ft on a level at 12 ft.
              doc.Create.PlaceGroup(new XYZ(point.X, point.Y, lp.Point.Z - group_baselevel.Elevation + selected_level.Elevation), group.GroupType);
            }
          }
          else if (group_baselevel == null)//没有参照标高
          {
            // Gathers non-template plan views whose VIEW_PHASE value reads as integer 0, so that a
            // view on each chosen level can be requested.
            List<ViewPlan> all_views = new List<ViewPlan>();
            FilteredElementCollector plansCollect = new FilteredElementCollector(doc);//创建一个过滤器
            plansCollect.OfClass(typeof(ViewPlan));//过滤的类型
            foreach (Element elem in plansCollect)
            {
              Autodesk.Revit.DB.Parameter vplan = elem.get_Parameter(BuiltInParameter.VIEW_PHASE);//阶段参数

              if (vplan.AsInteger() == 0)//测试是否为新建
              {
                ViewPlan vp = elem as ViewPlan;//转为平面视图
                if (vp.IsTemplate == false)//测试是得否为样板
                {
                  all_views.Add(elem as ViewPlan);
                }
                
              }
            }
            ViewPlan plan = null;
            for (int i = 0; i < fsl.selectedLevels.Count; i++)//复制组到每个选定的标高层
            {
              Autodesk.Revit.DB.Level selected_level = fsl.selectedLevels[i] as Autodesk.Revit.DB.Level;//选定的标高

              // The first view on the chosen level is taken. The group is placed at the level's
              // elevation with the original X and Y, whether or not a view was found.
              for (int e = 0; e < all_views.Count; e++)
              {
                if (all_views[e].GenLevel.Id.Equals(selected_level.Id))
                {
                  plan = all_views[e] as ViewPlan;
                  break;
                }
              }
              if (plan != null)
              {
                app.ActiveUIDocument.RequestViewChange(plan);
              }
              doc.Create.PlaceGroup(new XYZ(point.X, point.Y, selected_level.Elevation), group.GroupType);
            }
          }
        }
        trans.Commit();
      }
      catch (Exception ex)
      {
        message = ex.Message;
        return Autodesk.Revit.UI.Result.Failed;
      }
      return Autodesk.Revit.UI.Result.Succeeded;
    }
    /// <summary>
    /// Midpoint of the element's model bounding box; for example, a box from (0,0,0) to (4,2,6)
    /// gives (2,1,3).
    /// </summary>
    private XYZ GetElementCenter(Element elem)//得到中心点
    {
      BoundingBoxXYZ bounding = elem.get_BoundingBox(null);
      XYZ center = (bounding.Max + bounding.Min) * 0.5;
      return center;
    }
  }
  #endregion
	
    #region GroupPickFilter
    public class GroupPickFilter : ISelectionFilter
    {
      /// <summary>
      /// Only Group elements pass, and those in the attached detail group category are refused.
      /// </summary>
      public bool AllowElement(Element e)
      {
        bool transgroup = true;
        if (e is Group)
        {
          if (e.Category.Id.Equals(new ElementId(BuiltInCategory.OST_IOSAttachedDetailGroups)))
          {
            transgroup = false;
          }
          else
          {
            transgroup = true;
          }
        }
        else
        {
          transgroup = false;
        }
        return transgroup;
      }

      /// <summary>
      /// References are never accepted, so only whole elements can be picked.
      /// </summary>
      public bool AllowReference(Reference r, XYZ p)
      {
        return false;
      
      }
    }
    #endregion
  #region SuperBrushCommand 万能格式刷
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual),
    Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
    public class SuperBrushCommand: Autodesk.Revit.UI.IExternalCommand
    {
    #region Member Functions (1)

      public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, Autodesk.Revit.DB.ElementSet elements)
      {
        if (!License.HaveLicense())
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }
        return CopyParameters(commandData);
      }

      /// <summary>
      /// Picks a source element and shows a form that chooses parameter names and whether to copy
      /// the type. Then it picks targets and copies each chosen parameter present on both elements,
      /// in one transaction.
      /// </summary>
      internal Autodesk.Revit.UI.Result CopyParameters(Autodesk.Revit.UI.ExternalCommandData commandData)
      {
        Autodesk.Revit.UI.UIApplication app = commandData.Application;
        Autodesk.Revit.UI.UIDocument uidoc = app.ActiveUIDocument;
        Autodesk.Revit.DB.Document doc = uidoc.Document;
        Autodesk.Revit.UI.Selection.Selection sel = commandData.Application.ActiveUIDocument.Selection;
        //选择源对象
        Reference oriReference = null;
        try
        {
          oriReference = sel.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "请选择源对象，该对象包含你需要复制的属性"); //对象
        }
        catch (Exception e)
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }

        Element oriElem = doc.GetElement(oriReference);//从参照取得元素
        FormSuperBrush fsb = new FormSuperBrush(oriElem);//窗体
        if (fsb.ShowDialog() == DialogResult.Cancel)
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }
        //开始选择目标对象，将满足过滤条件的对象放入list

        List<string> list = new List<string>();//参数名清单
        for (int i = 0; i < fsb.selectParameterName.Count; i++)
        {
          Autodesk.Revit.DB.Parameter brush = VerTools.GetParameterByName(oriElem, fsb.selectParameterName[i]);
          if (brush != null)
          {
            list.Add(brush.AsString());
          }
        }
        // The source's category is stored in the static CategoryFilter.currentCat before the
        // filter instance is created and passed to the target pick.
        CategoryFilter.currentCat = oriElem.Category;
        CategoryFilter instanceSelect = new CategoryFilter();
        IList<Reference> to = null;
        try
        {
          to = sel.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, instanceSelect, "请选择目标对象");
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }
        catch (Exception e)
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }

        try
        {
          Transaction trans = new Transaction(doc);
          trans.Start("SuperBrush");
          foreach (Reference toOne in to)//目标对象循环
          {
            Element newOne = doc.GetElement(toOne);//从参照对象里取得元素

            // Comparing integer ids skips the source when it was also picked as a target.
            if (!newOne.Id.IntegerValue.Equals(oriElem.Id.IntegerValue))//不对自身进行操作
            {
              // The type changes before parameters are copied, so the copied values are written to
              // the element under its new type. A source without a type id skips the type change.
              if (fsb.copyType && (oriElem.GetTypeId() != ElementId.InvalidElementId))
              {
                newOne.ChangeTypeId(oriElem.GetTypeId());//若选择复制类型则改目标对象类型
              }
              //循环选择参数对应的参数对把源参数复制到满足条件的对象
              for (int i = 0; i < fsb.selectParameterName.Count; i++)
              {
                // Both parameters are looked up by name for each target. A name missing on either
                // element is skipped.
                Autodesk.Revit.DB.Parameter p = VerTools.GetParameterByName(newOne, fsb.selectParameterName[i].ToString());
                Autodesk.Revit.DB.Parameter pOri = VerTools.GetParameterByName(oriElem, fsb.selectParameterName[i].ToString());
                if (p != null && pOri!=null)
                {
                  CopyParameterValue(pOri, p);//复制参数值。
                }
              }
            }
          }
          trans.Commit();
        }
        catch (Exception e)
        {
          // Errors are only shown; the command still returns Succeeded.
          ErrorHandle.Show("万能刷", e);
        }
        return Autodesk.Revit.UI.Result.Succeeded;
      }

      /// <summary>
      /// Copies the value in the source's storage type. Only ElementId, Double, Integer and String
      /// are handled, and any other storage type leaves the target unchanged.
      /// </summary>
      internal static void CopyParameterValue(Autodesk.Revit.DB.Parameter source, Autodesk.Revit.DB.Parameter target)
      {
        if (source.StorageType == StorageType.ElementId)
        {
          target.Set(source.AsElementId());
        }
        else if (source.StorageType == StorageType.Double)
        {
          target.Set(source.AsDouble());
        }
        else if (source.StorageType == StorageType.Integer)
        {
          target.Set(source.AsInteger());
        }
        else if (source.StorageType == StorageType.String)
        {
          target.Set(source.AsString());
        }
      }//private void CopyParameterValue(Autodesk.Revit.DB.Parameter source, Autodesk.Revit.DB.Parameter target)

    #endregion // Member Functions
    }
    #endregion //万能格式刷


  #region UpgradeCommand 嵌套升级
  [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual),
  Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
public class UpgradeCommand : Autodesk.Revit.UI.IExternalCommand
{
  /// <summary>
  /// Shows the upgrade form modally and returns Succeeded however it closes; no license check runs
  /// in this command.
  /// </summary>
  public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, Autodesk.Revit.DB.ElementSet elements)
  {
    FormUpgrader fu = new FormUpgrader(commandData);
    fu.ShowDialog();
    return Autodesk.Revit.UI.Result.Succeeded;
  }
}
#endregion


#region 背景显示
[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual),
 Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
public class UnderlayCommand : Autodesk.Revit.UI.IExternalCommand
{
  public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, Autodesk.Revit.DB.ElementSet elements)
    {
        if (!License.HaveLicense())
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }
        return SetUnderlay(commandData);
    }

  /// <summary>
  /// The modal underlay form does the work, and the result is Succeeded however the form closes.
  /// </summary>
  internal Autodesk.Revit.UI.Result SetUnderlay(Autodesk.Revit.UI.ExternalCommandData commandData)
    {
        FormUnderlay fu = new FormUnderlay(commandData);
        fu.ShowDialog();
        return Autodesk.Revit.UI.Result.Succeeded;
    }
}
#endregion

#region CollectFamilyGeometryCommand
[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual),
 Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
    public class CollectFamilyGeometryCommand : Autodesk.Revit.UI.IExternalCommand
    {
      public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string messages, Autodesk.Revit.DB.ElementSet elements)
      {


        if (!License.HaveLicense())
        {
          return Autodesk.Revit.UI.Result.Cancelled;
        }
        Autodesk.Revit.UI.UIApplication app = commandData.Application;
        Autodesk.Revit.DB.Document doc = app.ActiveUIDocument.Document;

        // Runs only in the family editor; a project document gets a dialog and Failed.
        if (!doc.IsFamilyDocument)
        {
          Autodesk.Revit.UI.TaskDialog.Show("环境不匹配", "本命令只能在族编辑器中使用");
          return Autodesk.Revit.UI.Result.Failed;
        }

        // The collectors gather the family document's model curves and reference planes.
        FilteredElementCollector flterCL = new FilteredElementCollector(doc);
        flterCL.OfClass(typeof(ModelCurve));
        FilteredElementCollector refCollect = new FilteredElementCollector(doc);
        refCollect.OfClass(typeof(ReferencePlane));

        foreach(Element e in flterCL)
        {
        }

        return Autodesk.Revit.UI.Result.Succeeded;
      }
    }
  #endregion //CollectFamilyGeometryCommand
