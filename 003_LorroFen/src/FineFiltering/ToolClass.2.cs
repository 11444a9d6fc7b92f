/*
 * Static helpers for element filtering: collecting the visible model elements, listing their
 * parameter names, intersecting those name lists and testing one parameter against a user value.
 * getInstanceParm reads the shared exceptParm list to drop names, so that list must be filled
 * before names are gathered. The name lists of several elements can be passed together to
 * findCommonParms, and meetParamValue then checks each element against a chosen name, value and
 * relation.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace FineFiltering
{
    class ToolClass
    {
		#region 变量
		/// <summary>
		/// Parameter names that getInstanceParm leaves out; the list is static, so every caller
		/// shares its contents.
		/// </summary>
		public static IList<string> exceptParm = new List<string>();
		#endregion

        /// <summary>
        /// Bubble sort by Elevation, ascending, done in place: the list passed in is reordered and
        /// returned as the same object. Elevations 3, 0, 6 come back as 0, 3, 6, and equal
        /// elevations keep their order.
        /// </summary>
        public static IList<Level> sortLevels(IList<Level> initialLevelArray)
        {
            for (int i = 0; i < initialLevelArray.Count - 1; i++)
            {
                for (int j = 0; j < initialLevelArray.Count - 1 - i; j++)
                {
                    if (initialLevelArray[j].Elevation > (initialLevelArray[j + 1].Elevation))
                    {
                        Level plTemp = initialLevelArray[j];
                        initialLevelArray[j] = initialLevelArray[j + 1];
                        initialLevelArray[j + 1] = plTemp;
                    }
                }
            }
            return initialLevelArray;
        }

		public static IList<string> getInstanceParm(Element targetElem)
		{
			IList<string> instanceparm = new List<string>();
			foreach (Parameter parm in targetElem.Parameters)
			{
				if (exceptParm.Contains(parm.Definition.Name))
				{
					continue;
				}
				instanceparm.Add(parm.Definition.Name);
			}
			return instanceparm;
		}

		/// <summary>
		/// Returns the names present in every inner list, in order of first appearance. Each name
		/// is checked against all the other lists, and a name already found common or found missing
		/// is skipped. Example: [[A,B],[B,C]] gives [B]; a single list gives its distinct names; no
		/// lists gives an empty result.
		/// </summary>
		public static IList<string> findCommonParms(IList<IList<string>> allEveryParms)
		{
			IList<string> commonParams = new List<string>();
			IList<string> noPublicParms = new List<string>();
			for (int i = 0; i < allEveryParms.Count; i++)
			{
				IList<string> standard = allEveryParms[i];
				for (int j = 0; j < standard.Count; j++)
				{
					string parmName = standard[j];
					if (noPublicParms.IndexOf(parmName) != -1 || commonParams.IndexOf(parmName) != -1)
					{
						continue;
					}
					bool isCommon = true;
					for (int k = 0; k < allEveryParms.Count; k++)
					{
						if (k == i)
						{
							continue;
						}
						IList<string> indexOne = allEveryParms[k];
						if (indexOne.IndexOf(parmName) == -1)
						{
							isCommon = false;
							noPublicParms.Add(parmName);
							break;
						}
					}
					if (isCommon)
					{
						commonParams.Add(parmName);
					}
				}
			}
			return commonParams;
		}

		/// <summary>
		/// 判断元素是否符合条件概设
		/// </summary>
		/// <param name="targetElem">目标构件</param>
		/// <param name="parmName">目标参数名</param>
		/// <param name="parmValue">参数值</param>
		/// <param name="caculateWay">关系名称</param>
		/// <returns></returns>
		public static bool meetParamValue(Element targetElem, string parmName, string parmValue, string caculateWay)
		{
			try
			{
				foreach (Parameter parm in targetElem.Parameters)
				{
					if (!parm.Definition.Name.Equals(parmName))
					{
						continue;
					}
					if (parm.StorageType == StorageType.Double)
					{
						double value = Convert.ToDouble(parmValue);
						double realValue = parm.AsDouble();
						string totalValueString = parm.AsValueString();
						// Revit stores doubles in feet-based units, and the display string picks
						// the conversion. With m² the value is divided twice by 3.2808399, so
						// 10.7639 sq ft becomes 1. With m³ it is divided three times. Anything
						// else is treated as a length and turned into millimetres, so 10 ft
						// becomes 3048.
						if (totalValueString.Contains("m\x00b2"))
						{
							realValue /= 3.2808399;
							realValue /= 3.2808399;
						}
						else if (totalValueString.Contains("m\x00b3"))
						{
							realValue /= 3.2808399;
							realValue /= 3.2808399;
							realValue /= 3.2808399;
						}
						else
						{
							realValue /= 3.2808399;
							realValue *= 1000;
						}
						// A tolerance of 0.001 applies. Greater than (大于) needs realValue above
						// value by more than 0.001, and less than (小于) needs it below by more than
						// 0.001. Equals (等于) needs a difference under 0.001 after rounding to six
						// places.
						double differ = 0.001;
						if (caculateWay.Equals("大于") && realValue > (value + differ))
						{
							return true;
						}
						if (caculateWay.Equals("小于") && ((realValue + differ) < value))
						{
							return true;
						}
						if (caculateWay.Equals("等于") && Math.Round(Math.Abs(realValue - value), 6) < differ)
						{
							return true;
						}
						return false;
					}
					// Yes/No parameters accept only equals, with the text true or false mapped to
					// the stored 1 or 0; any other text fails.
					if (parm.StorageType == StorageType.Integer && parm.Definition.ParameterType == ParameterType.YesNo && caculateWay.Equals("等于"))
					{
						if (parmValue.Equals("true"))
						{
							parmValue = "1";
						}
						else
						{
							if (!parmValue.Equals("false"))
							{
								return false;
							}
							parmValue = "0";
						}
						if (parm.AsInteger().ToString().Equals(parmValue))
						{
							return true;
						}
						return false;
					}
					// Non-Yes/No integers compare their display text for equals (等于) and contains
					// (包含); the other relations fall through to the numeric test below.
					if (parm.StorageType == StorageType.Integer && parm.Definition.ParameterType != ParameterType.YesNo && (caculateWay.Equals("等于") || caculateWay.Equals("包含")))
					{
						if (parm.AsValueString().ToString().Equals(parmValue) && caculateWay.Equals("等于"))
						{
							return true;
						}
						if (parm.AsValueString().ToString().Contains(parmValue) && caculateWay.Equals("包含"))
						{
							return true;
						}
						return false;
					}
					if (parm.StorageType == StorageType.Integer && parm.Definition.ParameterType != ParameterType.YesNo)
					{
						double value2 = Convert.ToDouble(parmValue);
						if (caculateWay.Equals("大于") && parm.AsInteger() > (value2 + 0.001))
						{
							return true;
						}
						if (caculateWay.Equals("小于") && parm.AsInteger() < (value2 - 0.001))
						{
							return true;
						}
						return false;
					}
					if (parm.StorageType == StorageType.String)
					{
						// An empty or unset string value fails every relation.
						if (!string.IsNullOrEmpty(parm.AsString()))
						{
							if (caculateWay.Equals("等于") && parm.AsString().Equals(parmValue))
							{
								return true;
							}
							if (caculateWay.Equals("包含") && parm.AsString().Contains(parmValue))
							{
								return true;
							}
							return false;
						}
						return false;
					}
					if (parm.StorageType == StorageType.ElementId)
					{
						if (caculateWay.Equals("等于") && parm.AsValueString().Equals(parmValue))
						{
							return true;
						}
						if (caculateWay.Equals("包含") && parm.AsValueString().Contains(parmValue))
						{
							return true;
						}
						return false;
					}
					return false;
				}
			}
			catch
			{
				return false;
			}
			// Reached when no parameter has the given name.
			return false;
		}

		/// <summary>
		/// 获取文档内所有构件
		/// </summary>
		/// <param name="doc">文档</param>
		/// <returns>构件集合</returns>
		public static IList<Element> getElemInModel(Document doc)
		{
			// An element that passes any one of the class, room or area filters is collected.
			// Elements hidden in the active view are then dropped, so the result depends on which
			// view is active.
			IList<ElementFilter> checkWay = new List<ElementFilter>();
			ElementClassFilter subFloorFilter = new ElementClassFilter(typeof(HostObject));
			ElementClassFilter famInsFilter = new ElementClassFilter(typeof(FamilyInstance));
			ElementClassFilter openingFilter = new ElementClassFilter(typeof(Opening));
			Autodesk.Revit.DB.Architecture.RoomFilter roomFilter = new Autodesk.Revit.DB.Architecture.RoomFilter();
			AreaFilter areaFilter = new AreaFilter();
			ElementClassFilter rebarFilter = new ElementClassFilter(typeof(Rebar));
			ElementClassFilter textFilter = new ElementClassFilter(typeof(TextNote));
			ElementClassFilter detailFilter = new ElementClassFilter(typeof(CurveElement));
			ElementClassFilter gridFilter = new ElementClassFilter(typeof(Grid));
			ElementClassFilter dimensionFilter = new ElementClassFilter(typeof(Dimension));

			checkWay.Add(subFloorFilter);
			checkWay.Add(famInsFilter);
			checkWay.Add(openingFilter);
			checkWay.Add(roomFilter);
			checkWay.Add(areaFilter);
			checkWay.Add(rebarFilter);
			checkWay.Add(textFilter);
			checkWay.Add(detailFilter);
			checkWay.Add(gridFilter);
			checkWay.Add(dimensionFilter);

			LogicalOrFilter filter = new LogicalOrFilter(checkWay);
			FilteredElementCollector targetCollector = new FilteredElementCollector(doc);
			IList<Element> Elements = targetCollector.WherePasses(filter).ToElements();

			IList<Element> knownElems = new List<Element>();
			foreach (Element elem in Elements)
			{
				if (elem.IsHidden(doc.ActiveView))
				{
					continue;
				}
				knownElems.Add(elem);
			}
			return knownElems;
		}
	}
}
