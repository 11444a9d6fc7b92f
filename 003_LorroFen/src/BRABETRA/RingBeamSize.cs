/*
 * Revit external commands for creating floor and ceiling elements, plus a small value type holding
 * three beam dimensions. CreateMultiFloor shows a FloorsManager form modelessly. It reads that
 * form's flags to choose and start a named transaction group, then pumps messages until the form
 * closes. From the dialog result it either merges the group's transactions or rolls them back.
 * CreateRoomFloor asks for confirmation, lets the user pick rooms, and runs a form for each common
 * room inside its own transaction group.
 */
using System;
using System.Windows.Media.Animation;

#region Namespaces
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using System.Data.SqlClient;
using GLSDACModel;
using MiraDor.UI;
using System.Media;
using System.Management;
using System.Web.Services;
using System.IO.Compression;

using Microsoft.Win32;



#endregion


namespace BRABETRA
{
   /// <summary>
   /// Plain value type holding wall width, beam width and height as doubles; as a struct, each
   /// assignment copies all three values.
   /// </summary>
   public struct RingBeamSize
    {
        #region Properties
        public double Width_Wall
        {
            get;
            set;
        }
        public double Width_Beam
        {
            get;
            set;
        }
        public double Height
        {
            get;
            set;
        }
        #endregion
    }
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CreateMultiFloor : IExternalCommand
    {
        /// <summary>
        /// R starts as Failed and becomes Succeeded only for an OK result or Cancelled for any
        /// other result; an exception leaves it Failed.
        /// </summary>
        Autodesk.Revit.UI.Result IExternalCommand.Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Autodesk.Revit.DB.TransactionGroup tg=null;
            // value and value2 record which group was started, so the closing paths only touch tg
            // when a Start call actually ran.
            bool value = false;
            bool value2 = false;
            Autodesk.Revit.UI.Result R = Autodesk.Revit.UI.Result.Failed;
            try
            {
                FloorsManager fm = new FloorsManager(commandData);
                fm.Show();
                foreach(System.Windows.Forms.Form Fm in System.Windows.Forms.Application.OpenForms)
                {
                    // Every open FloorsManager is checked, which includes fm shown just above, so
                    // the flags are read right after the form appears.
                    if(Fm.GetType()==typeof(FloorsManager))
                    {
                        FloorsManager F = (FloorsManager)Fm;
                        // MaxCheck is tested first, so if both flags are set only the floor group
                        // is started.
                        if(F.MaxCheck==true)
                        {
                            tg = new Autodesk.Revit.DB.TransactionGroup(GLSDACModel.RevitDocument.Doc);
                            tg.Start("导入多层楼板");
                            value = true;
                        }
                        else if(F.DNCheck==true)
                        {
                            tg = new Autodesk.Revit.DB.TransactionGroup(GLSDACModel.RevitDocument.Doc);
                            tg.Start("导入多层吊顶");
                            value2 = true;
                        }
                    }
                }
                // fm was opened with Show, not ShowDialog, so this loop pumps Windows messages
                // until the form is hidden or disposed, blocking Execute while the group stays
                // open.
                while(!fm.IsDisposed && fm.Visible)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                // ParameterForm opens for every result except Abort, including Cancel, and before
                // the group is merged or rolled back.
                if(fm.DialogResult!=System.Windows.Forms.DialogResult.Abort)
                {
                    ParameterForm PF = new ParameterForm();
                    PF.ShowDialog();
                }
                // Only OK merges the group's transactions into one undo entry; any other result
                // rolls them all back.
                if(fm.DialogResult==System.Windows.Forms.DialogResult.OK)
                {
                    R = Autodesk.Revit.UI.Result.Succeeded;
                    if(value==true)
                    {
                        tg.Assimilate();
                    }
                    else if(value2==true)
                    {
                        tg.Assimilate();
                    }
                }
                else
                {
                    R = Autodesk.Revit.UI.Result.Cancelled;
                    if(value==true)
                    {
                        tg.RollBack();
                    }
                    else if(value2==true)
                    {
                        tg.RollBack();
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception text is handed back to Revit through message while R stays Failed.
                message = ex.Message;
                if(value==true)
                {
                    tg.RollBack();
                }
                else if(value2==true)
                {
                    tg.RollBack();
                }
            }
            return R;
        }
    }
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CreateRoomFloor : IExternalCommand

    {
        Autodesk.Revit.UI.Result IExternalCommand.Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // If this confirmation returns false, the command ends as Cancelled before any
            // selection or group is started.
            bool ForCommon = Commons.ShowMessage("该权限", "只针对房间导板材", 0);
            if (ForCommon == false)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Selection sel = uidoc.Selection;
            bool PublicBool = false, PublicBool_1 = false;
            Autodesk.Revit.UI.Result Rr = Autodesk.Revit.UI.Result.Failed;
            MyRoomFilter roomFilter = new MyRoomFilter();
            Reference room1 = null;
            // One TransactionGroup object is reused, started and assimilated once per picked room,
            // so each room becomes a separate undo entry.
            TransactionGroup tg = new Autodesk.Revit.DB.TransactionGroup(GLSDACModel.RevitDocument.Doc);
            try
            {
                // Picking is limited by roomFilter; if picking throws, the catch below leaves Rr
                // as Failed.
                var whiteWallsRef = sel.PickObjects(ObjectType.Element, roomFilter, "选择房间创建板材...");
                foreach(Reference item in whiteWallsRef)
                {
                    tg.Start("导板材！");
                    // PublicBool is true only while a group is open, so the catch rolls back only
                    // when Start ran without a matching Assimilate.
                    PublicBool = true;
                    Room A = RevitDocument.Doc.GetElement(item) as Room;
                    // Only COMMON rooms get the form; for other rooms a message is shown and the
                    // group is still assimilated with nothing done.
                    if(A.PublicEnum==ROOM_PUBLIC_EN.COMMON)
                    {
                        DialogResult DReus = DialogResult.OK;
                        CreateRoomFloorForm CRF = new CreateRoomFloorForm(A);
                        CRF.ShowDialog();
                        // Regenerating after the form closes brings the model up to date before
                        // the group is assimilated and the next room is handled.
                        GLSDACModel.RevitDocument.Doc.Regenerate();
                        DReus = CRF.DialogResult;
                    }
                    else
                    {
                        GLSDACModel.Common.ShowMessageOK("房间必须为公区房间！房间编号为"+A.Number+"的是私有房间！");
                    }
                    GC.Collect();
                    tg.Assimilate();
                    PublicBool = false;
                }
                Rr = Autodesk.Revit.UI.Result.Succeeded;
            }
            catch(Exception ex)
            {
                message = ex.Message;
                if(PublicBool==true)
                {
                    tg.RollBack();
                }
                else if(PublicBool_1==true)
                {
                    tg.RollBack();
                }
            }
            return Rr;
        }
    }
}
