/*
 * Adds each level name key from MyCommand.curDoc.LevelNameIDlst to the form's level combo box,
 * without clearing existing items.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace ClashDetection
{
    class BLLPaintLevelCombobox
    {
        public UIClashForm UIform { get; set; }

        public void Paintcombobox()
        {
            foreach (string key in MyCommand.curDoc.LevelNameIDlst.Keys)
            {
                UIform.CBlevel.Items.Add(key);
            }
        }
    }
}
