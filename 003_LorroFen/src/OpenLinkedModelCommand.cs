/*
 * External command that opens a picked linked model in a new Revit process and hands it to
 * LinkedModelStoage for tracking. Without either licence check passing it returns Failed. A
 * cancelled pick returns Cancelled, and an unloaded link or one without a path returns Succeeded
 * without doing anything else. When the AutoUpdate setting is "1", it subscribes the idling
 * handler that reloads the link after the file is saved in the other process. The isIdlingRuning
 * flag keeps that subscription from being made twice.
 */
using System;
using Autodesk.Revit.DB;
using System.Diagnostics;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;


[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class OpenLinkedModelCommand : IExternalCommand
{

    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string messages, ElementSet elements)
    {
        // Either a purchased advanced licence or an advanced grace period lets the command run.
        if (!PurchasedLicense.GetAdvance() && !License.HasADVGracePeriod()) return Autodesk.Revit.UI.Result.Failed;
        UIApplication uiapp = commandData.Application;
        Document doc = uiapp.ActiveUIDocument.Document;
        Selection sel = uiapp.ActiveUIDocument.Selection;
        Reference reference = null;
        try
        {
            reference = sel.PickObject(ObjectType.Element, new RevitLinkedModelFilter(),
                      "选择要在Revit里打开的链接模型");

        }
        catch (Exception)
        {
            return Autodesk.Revit.UI.Result.Cancelled;
        }
        Document doc1 = null;
        var di = doc.GetElement(reference) as RevitLinkInstance;
        doc1 = di.GetLinkDocument();
        string linkedRvtPath = doc1?.PathName;
        // The command stops here, without starting anything, when the link is not loaded or the
        // linked document has no path.
        if (linkedRvtPath == null)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        //打开关联模型
        string rvtPath = Application.StartupPath + "\\revit.exe";
        // The path is wrapped in quotes so that a path containing spaces reaches the new process
        // as a single argument.
        Process.Start(rvtPath, "\"" + linkedRvtPath + "\"");
        FileInfo myFile = new FileInfo(linkedRvtPath);
        // The write time at launch is the baseline; the idling handler reloads only when the file
        // on disk becomes newer than this.
        DateTime dt = myFile.LastWriteTime;

        LinkedModelStoage.AddFile(linkedRvtPath, dt);
        // Reads the OpenLinkedModel/AutoUpdate setting with "1" as the default, so automatic
        // reloading is on unless the setting says otherwise.
        string ifcAutoPropagate = OTSetting.Read("OpenLinkedModel", "AutoUpdate", "1", 10);
        if (ifcAutoPropagate == "1" && LinkedModelStoage.isIdlingRuning==false)
        {
            commandData.Application.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(LinkedModelStoage.Application_Idling);
            LinkedModelStoage.SwitchOnOffIdling(true);
        }
        return Autodesk.Revit.UI.Result.Succeeded;
    }   

} //end of class
