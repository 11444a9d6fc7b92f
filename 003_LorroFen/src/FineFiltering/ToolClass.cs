/*
 * Helpers for filtering Revit elements by parameter. They sort levels by elevation and list each
 * element's parameter keys, then intersect those lists to find the parameters all chosen elements
 * share. meetParamValue tests one element's parameter against a typed value with a comparison
 * operator, and getElemInModel gathers candidate elements from the current selection or, failing
 * that, from the whole model. Keys from getInstanceParm mix shared-parameter GUID strings with
 * plain names, whereas meetParamValue looks parameters up by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;

using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;

#region Namespaces
using System;
using System.Collections.Generic;
#endregion // Namespaces


namespace FineFiltering
{
	internal class ToolClass
    {
        /// <summary>
        /// This wraps a fixed array, so setting an entry by index works but Add or Remove throws
        /// NotSupportedException.
        /// </summary>
        public static IList<string> exceptParm = new string[]{"Category", "IFC Export As", "IFC Type"};

		/// <summary>
		/// Selection sort in place, ascending by elevation. The same list is returned, so the
		/// caller's list is reordered and must allow setting by index.
		/// </summary>
		public static IList<Level> sortLevels(IList<Level> initialLevelArray)
		{
			int maxIndex;
			bool flag;
			Level tempLevelRef1;
			int i;
			bool flag1;
			IList<Level> levelArray;
			if (initialLevelArray.Count <= 1)
			{
				levelArray = initialLevelArray;
			}
			else
			{
				i = 0;
				while (i < initialLevelArray.Count - 1)
				{
					// Each pass finds the highest level among the first Count - i items, and the
					// strict > keeps the first of equal elevations.
					maxIndex = 0;
					int j = 0;
					while (j < initialLevelArray.Count - i)
					{
						if (initialLevelArray[j].Elevation <= initialLevelArray[maxIndex].Elevation)
						{
							flag = false;
						}
						else
						{
							flag = true;
						}
						if (flag)
						{
							maxIndex = j;
						}
						j = j + 1;
					}
					if ((initialLevelArray.Count - 1) - i <= maxIndex)
					{
						flag1 = false;
					}
					else
					{
						flag1 = true;
					}
					// The maximum is swapped into the last unsorted slot. For example, elevations
					// [3,1,2] become [2,1,3] after pass 0 and [1,2,3] after pass 1.
					if (flag1)
					{
						tempLevelRef1 = initialLevelArray[initialLevelArray.Count - 1 - i];
						initialLevelArray[initialLevelArray.Count - 1 - i] = initialLevelArray[maxIndex];
						initialLevelArray[maxIndex] = tempLevelRef1;
					}
					i = i + 1;
				}
				levelArray = initialLevelArray;
			}
			return levelArray;
		}

		public static IList<string> getInstanceParm(Element targetElem)
		{
			IList<string> parmList;
			IList<string> list0 = new List<string>();
			IEnumerator parmInter = targetElem.Parameters.GetEnumerator();
			try
			{
				while (parmInter.MoveNext())
				{
					Parameter targetParm = (Parameter)parmInter.Current;
					// Shared parameters are keyed by GUID and all others by definition name, so
					// two unshared parameters with the same name give duplicate keys.
					if (targetParm.IsShared)
						list0.Add(targetParm.GUID.ToString());
					else
                        list0.Add(targetParm.Definition.Name);
				}
			}
			finally
			{
				// Disposal sits in finally, so the enumerator is released even if reading a
				// parameter throws.
				if (parmInter is IDisposable)
				{
					(parmInter as IDisposable).Dispose();
				}
			}
			return list0;
		}

		public static IList<string> findCommonParms(IList<IList<string>> allEveryParms)
		{
			IList<string> result;
			IList<string> list0 = new List<string>();
			// The result keeps the order of the first list, and a key survives only if every other
			// list contains it. For example, [a,b,c], [b,c] and [c,a] give [c].
			if (allEveryParms.Count != 0)
			{
				for (int i = 0; i < allEveryParms[0].Count; i++)
				{
					string candidateParm = allEveryParms[0][i];
					bool flag0 = true;
					for (int j = 1; j < allEveryParms.Count; j++)
					{
						// An empty list shares nothing, so a single empty list makes the whole
						// result empty.
						if (allEveryParms[j].Count == 0)
						{
							flag0 = false;
							break;
						}
						else
						{
							bool flag1 = false;
							for (int k = 0; k < allEveryParms[j].Count; k++)
							{
								if (candidateParm.Equals(allEveryParms[j][k]))
								{
									flag1 = true;
								}
							}
							if (flag1)
							{
								continue;
							}
							flag0 = false;
							break;
						}
					}
					if (flag0)
					{
						// A key repeated in the first list is added once per occurrence.
						list0.Add(candidateParm);
					}
				}
				result = list0;
			}
			else
			{
				// With no lists the result is empty, and this is only noted on the console.
				Console.WriteLine("no elem select!");
				result = list0;
			}
			return result;
		}

		public static bool meetParamValue(Element targetElem, string parmName, string parmValue, string caculateWay)
		{
			// Looked up by name, and a missing parameter never matches.
			Parameter temp = targetElem.LookupParameter(parmName);
			bool result;
			if (temp == null)
			{
				result = false;
			}
			else
			{
				if (temp.StorageType == StorageType.String)
				{
					// For text, "=" needs an exact match with either the raw string or the
					// formatted value. Every other operator, including ">" or "!=", is a substring
					// test.
					if (caculateWay.Equals("="))
					{
						if (string.Equals(temp.AsString(), parmValue) || string.Equals(temp.AsValueString(), parmValue))
						{
							result = true;
							return result;
						}
					}
					else
					{
						if (temp.AsString().Contains(parmValue) || temp.AsValueString().Contains(parmValue))
						{
							result = true;
							return result;
						}
					}
					result = false;
				}
				else if (temp.StorageType == StorageType.Double)
				{
					Double tempParamDouble = temp.AsDouble();
					// An unparsable target leaves parmValueDouble at 0, so the comparison runs
					// against zero.
					Double.TryParse(parmValue, out double parmValueDouble);
					DisplayUnitType disType = temp.DisplayUnitType;
					string tempParamValueStr = temp.AsValueString();
					// This defaults to the internal stored value, so units not converted below,
					// such as lengths, compare in internal units rather than as displayed.
					Double tempParamValueStrDouble = tempParamDouble;
					if (tempParamValueStr.Length > 2)
					{
						if (tempParamValueStr.Substring(tempParamValueStr.Length - 2).Equals("°"))
						{
							double.TryParse(tempParamValueStr.Substring(0, tempParamValueStr.Length - 2), out tempParamValueStrDouble);
							tempParamValueStrDouble = tempParamValueStrDouble * 3.1415926 / (double)180.0f;
						}
						else if (tempParamValueStr.Substring(tempParamValueStr.Length - 1).Equals("%"))
						{
							// For a formatted value such as "45%", the number before the sign is
							// parsed and divided by 100, giving 0.45. Strings of two characters or
							// fewer, like "5%", skip this step.
							double.TryParse(tempParamValueStr.Substring(0, tempParamValueStr.Length - 1), out tempParamValueStrDouble);
							tempParamValueStrDouble = tempParamValueStrDouble / 100;
						}
					}
					// These display units replace any value parsed above with a conversion of the
					// stored value. DUT_PERCENTAGE multiplies by 100, so a stored 0.45 compares as
					// 45.
					switch (disType)
					{
						case DisplayUnitType.DUT_DECIMAL_DEGREES:
							tempParamValueStrDouble = tempParamDouble * (double)180.0f / 3.1415926;
							break;
						case DisplayUnitType.DUT_DECIMAL_DEGREES_DEGREE_SIGN:
							tempParamValueStrDouble = tempParamDouble * (double)180.0f / 3.1415926;
							break;
						case DisplayUnitType.DUT_DEGREES_AND_MINUTES:
							// Angle cases multiply the stored radians by 180/3.1415926, so a stored
							// 1.5708 becomes about 90.
							tempParamValueStrDouble = tempParamDouble * (double)180.0f / 3.1415926; ;
							break;
						case DisplayUnitType.DUT_GRADS:
							// For grads, a stored 1.5708 radians gives about 100.
							tempParamValueStrDouble = tempParamDouble * ((double)200.0f) / 3.1415926;
							break;
						case DisplayUnitType.DUT_PERCENTAGE:
							tempParamValueStrDouble = tempParamDouble * ((double)100.0f);
							break;
					}
					// Doubles are compared exactly, with no tolerance, and an operator not listed
					// leaves condition false.
					bool condition = false;
					switch (caculateWay)
					{
						case "=":
							condition = tempParamValueStrDouble == parmValueDouble;
							break;
						case ">=":
							condition = tempParamValueStrDouble >= parmValueDouble;
							break;
						case "<=":
							condition = tempParamValueStrDouble <= parmValueDouble;
							break;
						case ">":
							condition = tempParamValueStrDouble > parmValueDouble;
							break;
						case "<":
							condition = tempParamValueStrDouble < parmValueDouble;
							break;
						case "!=":
							condition = tempParamValueStrDouble != parmValueDouble;
							break;
					}
					if (condition)
						result = true;
					else
						result = false;
				}
				else if (temp.StorageType == StorageType.Integer)
				{
					// Integers compare as text: "=" needs the exact digits, and any other operator
					// is a substring test. So 123 tested with ">" and "2" matches.
					if (caculateWay.Equals("="))
					{
						if (temp.AsInteger().ToString().Equals(parmValue))
						{
							result = true;
							return result;
						}
					}
					else
					{
						if (temp.AsInteger().ToString().Contains(parmValue))
						{
							result = true;
							return result;
						}
					}
					result = false;
				}
				else if (temp.StorageType == StorageType.ElementId)
				{
					// Element-id parameters never match.
					result = false;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Gathers the elements to filter. It uses the current selection if there is one, and
		/// otherwise every model element that passes the class and category filters below.
		/// </summary>
		public static IList<Element> getElemInModel(Document doc)
		{
			IList<Element> result;
			IList<ElementFilter> list0 = new List<ElementFilter>();
			ElementClassFilter filter1 = new ElementClassFilter(typeof(Wall));
			ElementClassFilter filter2 = new ElementClassFilter(typeof(FamilyInstance));
			ElementClassFilter filter3 = new ElementClassFilter(typeof(Floor));
			RoomFilter filter4 = new RoomFilter();
			AreaFilter filter5 = new AreaFilter();
			ElementClassFilter filter6 = new ElementClassFilter(typeof(Ceiling));
			ElementClassFilter filter7 = new ElementClassFilter(typeof(RoofBase));
			ElementCategoryFilter filter8 = new ElementCategoryFilter(BuiltInCategory.OST_Stairs);
			ElementClassFilter filter9 = new ElementClassFilter(typeof(Part));
			ElementClassFilter filter10 = new ElementClassFilter(typeof(ReferencePoint));
			ElementClassFilter filter11 = new ElementClassFilter(typeof(FabricationPart));
			ElementClassFilter filter12 = new ElementClassFilter(typeof(RebarInSystem));
			ElementClassFilter filter13 = new ElementClassFilter(typeof(Rebar));
			ElementClassFilter filter14 = new ElementClassFilter(typeof(TopographySurface));
			ElementClassFilter filter15 = new ElementClassFilter(typeof(BuildingPad));
			ElementClassFilter filter16 = new ElementClassFilter(typeof(PointCloudInstance));
			list0.Add(filter1);
			list0.Add(filter2);
			list0.Add(filter3);
			list0.Add(filter4);
			list0.Add(filter5);
			list0.Add(filter6);
			list0.Add(filter7);
			list0.Add(filter8);
			list0.Add(filter9);
			list0.Add(filter10);
			list0.Add(filter11);
			list0.Add(filter12);
			list0.Add(filter13);
			list0.Add(filter14);
			list0.Add(filter15);
			list0.Add(filter16);
			// The OR filter keeps an element that passes any one of the sixteen filters.
			LogicalOrFilter filter17 = new LogicalOrFilter(list0);
			FilteredElementCollector collector = new FilteredElementCollector(doc).WherePasses(filter17);
			UIDocument uidoc = new UIDocument(doc);
			Selection selection = uidoc.Selection;
			Autodesk.Revit.DB.ElementSet resultSet = selection.Elements;
			IList<Element> initElementsArray = new List<Element>();
			// The Selection.Elements set is used first, and GetElementIds is tried only when that
			// set is empty.
			bool flag = resultSet.Size == 0;
			if (flag)
			{
				ICollection<Autodesk.Revit.DB.ElementId> now = null;
				try
				{
					// Any exception leaves now null, and the method then returns an empty list.
					now = selection.GetElementIds();
				}
				catch (Exception ex)
				{
				}
				bool flag1 = now != null;
				if (flag1)
				{
					IEnumerator enumerator = now.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							Autodesk.Revit.DB.ElementId id = (Autodesk.Revit.DB.ElementId)enumerator.Current;
							// Elements from GetElementIds are taken as they are, without the
							// type-name check applied in the other branches.
							initElementsArray.Add(doc.GetElement(id));
						}
					}
					finally
					{
						IDisposable disposable = enumerator as IDisposable;
						bool flag2 = disposable != null;
						if (flag2)
						{
							disposable.Dispose();
						}
					}
					bool flag3 = initElementsArray.Count == 0;
					if (flag3)
					{
						// With nothing selected, the method falls back to the whole collector.
						foreach (Element ele in collector)
						{
							bool flag4 = ele is HostObject || ele is CeilingAndFloor;
							if (flag4)
							{
								// Host objects whose type name contains the case-sensitive text
								// "Basic" are skipped.
								bool flag5 = ((Document)doc).GetElement(ele.GetTypeId()).Name.Contains("Basic");
								if (flag5)
								{
									continue;
								}
							}
							initElementsArray.Add(ele);
						}
					}
				}
			}
			else
			{
				foreach (Element ele in resultSet)
				{
					bool flag6 = ele is HostObject || ele is CeilingAndFloor;
					if (flag6)
					{
						bool flag7 = ((Document)doc).GetElement(ele.GetTypeId()).Name.Contains("Basic");
						if (flag7)
						{
							continue;
						}
					}
					initElementsArray.Add(ele);
				}
			}
			result = initElementsArray;
			return result;
		}

    }
}
