using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitUtils;

namespace FamilyExplorer
{
	public partial class FormMain
	{
		/// <summary>
		/// Shows the family's first printable view in the preview and its types' parameters in the grid
		/// </summary>
		void PreviewFamily(MyFamily family)
		{
			Document doc = family.FamilyDocument;
			IEnumerable<View> views;
			FamilyTools.GetViewsFromFamilyDocument(doc, out views);
			View view = views.FirstOrDefault();
			_previewForm = new PreviewControl(doc, view == null ? ElementId.InvalidElementId : view.Id);
			ehPreview.Child = _previewForm;
			LoadRFAFile(family);
		}

		/// <summary>
		/// "服务器查找": searches the server for the chosen family by its name
		/// </summary>
		void miFindOnServer_Click(object sender, System.EventArgs e)
		{
			if (lvSearchResult.SelectedItems.Count != 1) return;
			object tag = lvSearchResult.SelectedItems[0].Tag;
			MyFamily family = tag as MyFamily;
			string name = family != null ? family.FamilyName : Path.GetFileNameWithoutExtension(tag.ToString().Replace('\\', '/'));
			FindFile(name, _searchCategroys.ToArray());
		}
	}
}
