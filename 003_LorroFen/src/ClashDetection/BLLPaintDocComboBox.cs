/*
 * Fills the link-document combo box with the name keys of MyCommand.curDoc.RLInameIDDictionary,
 * appending without clearing, so repeated calls add duplicate items.
 */
using Autodesk.Revit.DB;

namespace ClashDetection
{
    class BLLPaintDocComBoBox
    {
        public UIClashForm UIform { get; set; }
        public Document doc { get; set; }

        /// <summary>
        /// 给组合框赋值；
        /// </summary>
        public void PaintcomboBox()
        {
            foreach (string key in MyCommand.curDoc.RLInameIDDictionary.Keys)
            {
                UIform.CBdocNameLink.Items.Add(key);
            }
        }
    }
}
