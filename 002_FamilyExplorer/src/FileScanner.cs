/*
 * Lists the .rfa files directly inside one folder, skipping subfolders, and returns them as a new
 * list; HandleFile has an empty body.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

sealed class FileScanner
{
    public static Autodesk.Revit.UI.UIApplication ActiveUIApplication;

    public static List<string> ListFiles(string dirPath)
    {
        string[] pathList = Directory.GetFiles(dirPath, "*.rfa", SearchOption.TopDirectoryOnly);

        return pathList.ToList();
    }

    public static void HandleFile(FileInfo fileInfo)
    {
    }
}
