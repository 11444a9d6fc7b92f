/*
 * Tracks linked Revit model files that were opened in a separate Revit process, and reloads their
 * links in the active document when those files change on disk. Three static lists run in
 * parallel: path, last known write time, and whether the file has been seen locked. They must
 * always be added to and removed from together at the same index. OpenLinkedModelCommand registers
 * a file through AddFile and subscribes Application_Idling. On each idle pass, that handler marks
 * files it finds locked, collects the link types whose files have a newer write time and reloads
 * them after the scan. It also drops files that are free again after having been seen locked. Once
 * the last entry is dropped, DeleteFile unsubscribes the handler and clears the isIdlingRuning
 * flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Runtime.InteropServices;
using System.Windows.Forms;


public class LinkedModelStoage
{
    /// <summary>
    /// Full path of each tracked file; comparisons against it are exact string matches, except the
    /// path match inside Application_Idling, which ignores case.
    /// </summary>
    public static List<string> linkedRvtArray = new List<string>();
    /// <summary>
    /// Write time last reloaded or recorded for the file at the same index; a newer time on disk
    /// triggers a reload.
    /// </summary>
    public static List<System.DateTime> linkedRvtModifiedArray = new List<System.DateTime>();
    /// <summary>
    /// True once the file has been found locked by another process; only then does a later unlocked
    /// check remove the entry.
    /// </summary>
    public static List<bool> linkedRvtOpened = new List<bool>();


    private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

    [DllImport("kernel32.dll")]
    private static extern IntPtr _lopen(string lpPathName, int iReadWrite);
    [DllImport("kernel32.dll")]
    private static extern bool CloseHandle(IntPtr hObject);

    private const int OF_READWRITE = 2;
    private const int OF_SHARE_DENY_NONE = 0x40;


    /// <summary>
    /// Returns -1 when the file does not exist, 1 when opening it read/write fails (callers read
    /// this as the file being in use elsewhere), and 0 when it opens, in which case the handle is
    /// closed at once.
    /// </summary>
    private static int VerifyFileIsOpen(string strfilepath)
    {
        string m_filePath = strfilepath;
        if (!System.IO.File.Exists(m_filePath))
        {
            return -1;
        }

        // The returned handle is narrowed to 32 bits before wrapping, and HFILE_ERROR (-1) is then
        // compared against the wrapped value.
        IntPtr vHandle = new IntPtr(unchecked((int)_lopen(m_filePath, OF_READWRITE | OF_SHARE_DENY_NONE).ToInt64()));
        if (vHandle == HFILE_ERROR)
        {
            return 1;
        }
        CloseHandle(vHandle);
        return 0;
    }



    /// <summary>
    /// A new path is appended with opened = false. A path already present gets its write time
    /// replaced and is marked opened, just as UpdateDate does.
    /// </summary>
    public static void AddFile(string fileFullName, DateTime dt)
    {
        bool isFileExisted = false;
        int i = 0;
        for (i = 0; i < linkedRvtArray.Count; i++)
        {
            if (linkedRvtArray[i] == fileFullName)
            {
                isFileExisted = true;
                break;
            }
        }
        if (!isFileExisted)
        {
            linkedRvtArray.Add(fileFullName);
            linkedRvtModifiedArray.Add(dt);
            linkedRvtOpened.Add(false);
        }
        else
        {
            linkedRvtModifiedArray[i] = dt;
            linkedRvtOpened[i] = true;
        }

    }
    /// <summary>
    /// Same update as the existing-path branch of AddFile, but a path not in the list is ignored
    /// instead of being added.
    /// </summary>
    public static void UpdateDate(string fileFullName, DateTime dt)
    {
        int i = -1;
        for (int j = 0; j < linkedRvtArray.Count; j++)
        {
            if (linkedRvtArray[j] == fileFullName)
            {
                i = j;
                break;
            }
        }
        if (i > -1)
        {
            linkedRvtModifiedArray[i] = dt;
            linkedRvtOpened[i] = true;
        }
    }
    /// <summary>
    /// The index must be valid for linkedRvtOpened; nothing is checked here.
    /// </summary>
    public static void SetFileOpen(int index, bool open)
    {
        linkedRvtOpened[index] = open;
    }
    /// <summary>
    /// Removes only the first matching entry from all three lists. The document is needed solely to
    /// reach the UI application so the idling handler can be unsubscribed once the list is empty.
    /// </summary>
    public static void DeleteFile(string fileFullName, Autodesk.Revit.DB.Document doc)
    {
        for (int i = 0; i < linkedRvtArray.Count; i++)
        {
            if (linkedRvtArray[i] == fileFullName)
            {
                linkedRvtArray.RemoveAt(i);
                linkedRvtModifiedArray.RemoveAt(i);
                linkedRvtOpened.RemoveAt(i);
                break;
            }
        }

        if (linkedRvtArray.Count == 0 && isIdlingRuning)
        {

            UIDocument uidoc = new UIDocument(doc);
            uidoc.Application.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(Application_Idling);
            SwitchOnOffIdling(false); 
        }
    }
    /// <summary>
    /// Only a flag; SwitchOnOffIdling does not subscribe or unsubscribe anything, so callers pair
    /// it with the += or -= of the Idling event.
    /// </summary>
    public static bool isIdlingRuning = false;
    public static void SwitchOnOffIdling(bool On)
    {
        isIdlingRuning = On;
    }



    public static void Application_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
    {
        List<RevitLinkType> refList = new List<RevitLinkType>();
        var uiapp = sender as UIApplication;
        List<string> fileList = new List<string>();
        List<System.DateTime> dtList = new List<System.DateTime>();
        // With no active document there is nothing to reload into, so the whole pass, including
        // the lock checks, waits for a later idle event.
        if (uiapp.ActiveUIDocument == null)
        {
            return;
        }
        Document doc = uiapp.ActiveUIDocument.Document;
        for (int i = 0; i < linkedRvtArray.Count; i++)
        {
            FileInfo myFile = new FileInfo(linkedRvtArray[i]);
            DateTime dt = myFile.LastWriteTime;
            DateTime dtLoaded = linkedRvtModifiedArray[i];

            // First sighting of a lock: the file is being edited in the other process, so it
            // becomes eligible for removal once it is free again.
            if (!linkedRvtOpened[i])
            {
                if (VerifyFileIsOpen(linkedRvtArray[i]) == 1)
                {
                    SetFileOpen(i, true);
                }
            }

            // Example: the write time recorded at launch was 10:00 and the file was saved at
            // 10:05, so every link instance in the active document whose linked path matches,
            // ignoring case, contributes its link type to the reload list.
            if (dt > dtLoaded)
            {
                if (uiapp.ActiveUIDocument != null)
                {
                    FilteredElementCollector collector
                        = new FilteredElementCollector(doc);
                    collector.OfClass(typeof(RevitLinkInstance));

                    foreach (DB.Element e1 in collector)
                    {
                        RevitLinkInstance ri = e1 as RevitLinkInstance;
                        Document e2 = ri.GetLinkDocument();
                        // Instances whose link is not loaded have no document and so no path to
                        // compare.
                        if (e2 == null)
                        {
                            continue;
                        }
                        string e3 = e2.PathName.ToLower();
                        if (e3 == linkedRvtArray[i].ToLower())
                        {
                            var linktype = VerTools.GetElement(doc, ri.GetTypeId()) as RevitLinkType;
                            refList.Add(linktype);
                            fileList.Add(linkedRvtArray[i]);
                            dtList.Add(dt);
                        }
                    }
                }
            }

            //验证文件是否已关闭
            if (VerifyFileIsOpen(linkedRvtArray[i]) == 0)
            {
                // The file opens freely after having been locked, which means the other session
                // has closed it, so tracking stops; this may also unsubscribe the handler.
                if (linkedRvtOpened[i] == true)
                {
                    DeleteFile(linkedRvtArray[i], doc);
                }
            }

        }   //end of for loop
        // Reloads happen only after the scan. Each reload is followed by UpdateDate with the write
        // time seen in the scan, so the same save is not reloaded on the next idle pass. A link
        // with several instances is reloaded once per matching instance.
        if (refList.Count > 0)
        {
            for (int k = 0; k < refList.Count; k++)
            {
                refList[k].Load();
                UpdateDate(fileList[k], dtList[k]);
            }
        }


    }


} //end of class
