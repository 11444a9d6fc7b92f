using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;

namespace RevitUtils
{
	/// <summary>
	/// Description of FamilyTools.
	/// </summary>
	public class FamilyTools : RevitTools
	{
		/// <summary>
		/// Load a Loaded Family from a Rfa file
		/// </summary>
		/// <param name="rfaFile"></param>
		/// <returns></returns>
		public static Family LoadFamilyFromRfaFile(string rfaFile)
		{
			//open document
			Document doc = RevitTools.RevitApp.OpenDocumentFile(rfaFile);
			Family family = null;
			if (doc.IsFamilyDocument)
			{
				try
				{
					family = doc.LoadFamily(RevitTools.RevitDoc);
				}
				catch (Exception)
				{
				}
			}
			return family;
		}
		
		/// <summary>
		/// Load a Family from a Opened Document
		/// </summary>
		/// <param name="fDoc"></param>
		/// <param name="pDoc"></param>
		/// <returns></returns>
		public static Family LoadFamily(Document fDoc, Document pDoc)
		{
			Family family = fDoc.LoadFamily(pDoc);
			Family rValue = family;

			return rValue;
		}
		
		/// <summary>
		/// Load a Family from a String Path
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static Result ExcecuteLoadFamily(string file)
		{
			using (Transaction trans = new Transaction(RevitTools.RevitDoc, "Load Family"))
			{
				trans.Start();
				RevitTools.RevitDoc.LoadFamily(file);
				trans.Commit();
			}
			Result rValue = Result.Succeeded;
			
			return rValue;
		}
		
		/// <summary>
		/// Load a Family to current document from a String Path
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static Family LoadFamily(string file)
		{
			string rfaFile = file;
			Family family = null;
			
			//lambda
			ExecuteCommand(RevitTools.RevitDoc, () =>
			               {
			               	using (Transaction trans = new Transaction(RevitTools.RevitDoc, "Load Family"))
			               	{
			               		trans.Start();
			               		RevitTools.RevitDoc.LoadFamily(rfaFile, out family);
			               		trans.Commit();
			               	}
			               });
			
			Family rValue = family;
			return rValue;
		}
		
		/// <summary>
		/// Get a Loaded Family from a Path and returns bool value of the query
		/// </summary>
		/// <param name="rfaFile"></param>
		/// <param name="family"></param>
		/// <returns></returns>
		public static bool GetLoadedFamilyByRfaFile(string rfaFile, out Family family)
		{
			//获得文件名称并转为大写
			string name = Path.GetFileNameWithoutExtension(rfaFile).Trim().ToUpper();
			
			List<string> t = new List<string>();
			
			//查询族
			FilteredElementCollector col = new FilteredElementCollector(RevitTools.RevitDoc);
			col.OfClass(typeof(Family));
			FilteredElementIterator fes = col.GetElementIterator();
			int i = 0;
			while (fes.MoveNext())
			{
				i++;
				t.Add(fes.Current.Name);
				if (fes.Current.Name.Trim().ToUpper() == name)
				{
					family = fes.Current as Family;
					return true;
				}
			}
			family = null;
			return false;
		}
		
		/// <summary>
		/// Get a MyFamily data from a folder
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static List<MyFamily> GetFamiliesFromFolder(string path)
		{
			string[] rfaFiles = Directory.GetFiles(path, "*.rfa", SearchOption.TopDirectoryOnly);
			
			List<MyFamily> list = new List<MyFamily>();
			
			foreach (string rfaFile in rfaFiles)
			{
				Family family = null;
				//do query the loaded families
				if (GetLoadedFamilyByRfaFile(rfaFile, out family))
				{
					list.Add(new LoadedFamily(family, rfaFile));
				}
				else
				{
					list.Add(new UnloadedFamily(rfaFile));
				}
			}
			return list;
		}
		
		/// <summary>
		/// Get a MyFamily data from a Path
		/// </summary>
		/// <param name="rfaFile"></param>
		/// <returns></returns>
		public static MyFamily GetMyFamilyFromFile(string rfaFile)
		{
			Family family = null;
			MyFamily rValue = null;
			if (GetLoadedFamilyByRfaFile(rfaFile, out family))
			{
				rValue = new LoadedFamily(family, rfaFile);
			}
			else
			{
				rValue = new UnloadedFamily(rfaFile);
			}
			
			return rValue;
		}
		
		/// <summary>
		/// Get Views from a opened Family Document
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="innerViews"></param>
		/// <returns></returns>
		public static List<MyViewData> GetViewsFromFamilyDocument(Document doc, out IEnumerable<View> innerViews)
		{
			innerViews = (from View v in new FilteredElementCollector(doc).OfClass(typeof(View))
			              where v.CanBePrinted
			              select v);
			List<MyViewData> rValue = new List<MyViewData>();

			foreach (View view in innerViews)
			{
				MyViewData viewData = new MyViewData();
				viewData.Name = view.Name;
				viewData.Value = view;
				rValue.Add(viewData);
			}
			return rValue;
		}
		
		/// <summary>
		/// Get FamilySymbols from a opened Family Document
		/// </summary>
		/// <param name="familyDoc"></param>
		/// <returns></returns>
		public static List<FamilySymbol> GetFamilySymbolFromFamilyDocument(Document familyDoc)
		{
			IEnumerable<FamilySymbol> symbols = from FamilySymbol v in new FilteredElementCollector(familyDoc).OfClass(typeof(FamilySymbol))
				select v;
			List<FamilySymbol> rValue = symbols.ToList<FamilySymbol>();

			return rValue;
		}
		
		/// <summary>
		/// Get Parameters from a FamilySymblo
		/// </summary>
		/// <param name="familySymbol"></param>
		/// <returns></returns>
		public static ParaSet GetParametersFromFamilySymbol(FamilySymbol familySymbol)
		{
			ParaSet rValue = new ParaSet();
			Document doc = RevitDoc;
			foreach (Parameter p in familySymbol.ParametersMap)
			{
				ParaSet.KeyValuePair pair = new ParaSet.KeyValuePair{Key= p.Definition.Name , Group=p.Definition.ParameterGroup.ToString() };
				//get the value
				switch (p.StorageType)
				{
					case StorageType.None:
					case StorageType.Double:
						pair.Value = p.AsValueString();
						break;
					case StorageType.String:
						pair.Value = p.AsString();
						break;
					case StorageType.Integer:
						pair.Value = p.AsValueString();
						break;
					case StorageType.ElementId:
						string id = p.AsElementId().IntegerValue.ToString();
						if (id != "-1")
						{
							pair.Value = doc.GetElement(new ElementId(int.Parse(id))).Name;
						}
						
						break;
				}
				rValue.List.Add(pair);
			}
			return rValue;
		}
		
		/// <summary>
		/// Execute a Action command in a Command
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="action"></param>
		/// <returns></returns>
		public static Result ExecuteCommand(Document doc, Action action)
		{
			action();
			Result rValue = Result.Succeeded;
			return rValue;
		}
		
		/// <summary>
		/// Get a preview image from a path
		/// </summary>
		/// <param name="rfaFile"></param>
		/// <returns></returns>
		public static System.Drawing.Image GetImage(string rfaFile)
		{
			Bitmap bitmap = null;
			using (ThumbnailCreator tc = new ThumbnailCreator(150, 150))
			{
				try
				{
					Bitmap preview = tc.GetThumbNail(rfaFile);
					bitmap = (preview.Clone() as Bitmap);
				}
				catch (Exception)
				{
				}
			}
			System.Drawing.Image rValue = bitmap;
			return rValue;
		}
		
		/// <summary>
		/// Get preview images from a Folder
		/// </summary>
		/// <param name="folderName"></param>
		/// <returns></returns>
		public static Dictionary<string, System.Drawing.Image> GetImages(string folderName)
		{
			Dictionary<string, System.Drawing.Image> dictionary = new Dictionary<string, System.Drawing.Image>();
			DirectoryInfo directoryInfo = new DirectoryInfo(folderName);
			foreach (FileInfo file in directoryInfo.GetFiles("*.rfa"))
			{
				dictionary.Add(file.FullName, FamilyTools.GetImage(file.FullName));
			}
			Dictionary<string, System.Drawing.Image> rValue = dictionary;
			return rValue;
		}
		/// <summary>
		/// Test Method
		/// </summary>
		/// <param name="file"></param>
		public static void Test(string file)
		{
			Document doc = RevitTools.RevitApp.OpenDocumentFile(file);
			FamilyManager mgr = doc.FamilyManager;
			string allInfo = "";
			foreach (FamilyParameter p in mgr.Parameters)
			{
				foreach (Parameter i in p.AssociatedParameters)
				{
					allInfo = allInfo + i.Definition.Name + "   :    ";
					switch (i.StorageType)
					{
						case StorageType.None:
						case StorageType.Double:
							allInfo += i.AsValueString();
							break;
						case StorageType.String:
							allInfo += i.AsString();
							break;
						case StorageType.Integer:
							allInfo += i.AsValueString();
							break;
						case StorageType.ElementId:
							string id = i.AsElementId().IntegerValue.ToString();
							
							if (id != "-1")
							{
								string name = RevitTools.RevitDoc.GetElement(new ElementId(int.Parse(id))).Name;
								allInfo += name;
							}
							break;
					}
				}
			}
			RevitTools.ShowMessageBox(allInfo, "");
			Family family = doc.OwnerFamily;
		}
		
		/// <summary>
		/// Get parameter values from a rfa Document
		/// </summary>
		/// <param name="rfaFile"></param>
		/// <param name="famDoc"></param>
		/// <returns></returns>
		public static List<string[]> GetParameter(string rfaFile, Document famDoc)
		{
			List<string[]> rValue = new List<string[]>();
			FamilyManager mgr = famDoc.FamilyManager;
			
			//get all parameters
			List<FamilyParameter> allParameters = (from fp in mgr.Parameters.Cast<FamilyParameter>()
			                                       orderby fp.Definition.ParameterGroup
			                                       select fp).ToList<FamilyParameter>();
			//add header
			List<string> header = new List<string>();
			StringBuilder strHeader = new StringBuilder();
			header.Add("类别名称");
			
			foreach (FamilyParameter i in allParameters)
			{
				header.Add(i.Definition.Name);
			}
			
			rValue.Add(header.ToArray());
			
			//input values
			List<FamilyType> types = (from FamilyType i in mgr.Types.Cast<FamilyType>()
			                          select i).ToList<FamilyType>();

			foreach (FamilyType i in types)
			{
				
				string typeName = i.Name;
				bool isEmptyType = types.Count != 1 && string.IsNullOrEmpty(typeName.Trim());
				if (!isEmptyType)
				{
					List<string> typeItem = new List<string>();
					
					if (types.Count == 1)
					{
						typeItem.Add(Path.GetFileNameWithoutExtension(famDoc.PathName));
					}
					else
					{
						typeItem.Add(i.Name);
					}
					
					foreach (FamilyParameter p in allParameters)
					{
						string typeParameterValue = string.Empty;
						
						//get values
						switch (p.StorageType)
						{
							case StorageType.Double:
								typeParameterValue = i.AsValueString(p);
								break;
							case StorageType.ElementId:
								ElementId id = i.AsElementId(p);
								
								if (id.IntegerValue>-1)
								{
									 typeParameterValue = famDoc.GetElement(id).Name;
								}
								
								break;
							case StorageType.Integer:
								int? iValue = i.AsInteger(p);
								int integerValue = iValue ?? int.MinValue;
								typeParameterValue = ((integerValue == int.MinValue) ? string.Empty : integerValue.ToString());
								break;
							case StorageType.String:
								typeParameterValue = i.AsString(p);
								break;
							case StorageType.None:
								typeParameterValue = i.AsValueString(p);
								break;
						}
						typeItem.Add(typeParameterValue);
					}
					rValue.Add(typeItem.ToArray());
				}
			}
			return rValue;
		}
		
		/// <summary>
		/// Get FamilyParametersTable data from a rfa Document 
		/// </summary>
		/// <param name="rfaFile"></param>
		/// <param name="famDoc"></param>
		/// <returns></returns>
		public static FamilyParametersTable GetParameterTable(string rfaFile, Document famDoc)
		{
			List<string[]> allTexts = GetParameter(rfaFile, famDoc);
			FamilyParametersTable rValue = new FamilyParametersTable(allTexts);
			
			return rValue;
		}
		
		/// <summary>
		/// Get revit veriosn from a path
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static int GetVersion(string file)
		{
			try
			{
				BasicFileInfo info = BasicFileInfo.Extract(file);
				string fileVersion = info.SavedInVersion;
				string[] array = fileVersion.Split(new char[]
				                                   {
				                                   	' '
				                                   });
				string value = array[2];
				return Convert.ToInt32(value);
			}
			catch (Exception)
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Open a Family from a path
		/// </summary>
		/// <param name="file"></param>
		public static void OpenFamilyFile(string file)
		{
			RevitTools.RevitUIApp.OpenAndActivateDocument(file);
		}
		
		
		/// <summary>
		/// Create a FamilyInstance from a FamilySymbol
		/// </summary>
		/// <param name="symbol"></param>
		public static void CreateFamilyInstance(FamilySymbol symbol)
		{
			RevitTools.RevitUIDoc.PromptForFamilyInstancePlacement(symbol);
		}
		
		/// <summary>
		/// Get a FamilySymbol from a Family by name
		/// </summary>
		/// <param name="Name"></param>
		/// <param name="family"></param>
		/// <returns></returns>
		public static FamilySymbol GetFamilySymbolFromFamily(string Name, Family family)
		{
			foreach (FamilySymbol f in family.Symbols)
			{
				if (f.Name == Name)
				{
					return f;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Get All Family Symbols from a Family
		/// </summary>
		/// <param name="family"></param>
		/// <returns></returns>
		public static List<FamilySymbol> GetFamilySymbolsFromFamily(Family family)
		{
			List<FamilySymbol> dict = new List<FamilySymbol>();
			foreach (FamilySymbol symbol in family.Symbols)
			{
				if (!string.IsNullOrEmpty(symbol.Name.Trim()))
				{
					dict.Add(symbol);
				}
			}
			return dict;
		}
	}
}
