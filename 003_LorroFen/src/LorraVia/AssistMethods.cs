/*
 * Extension helpers for quick output. The Show overloads put a string, a number or a string list
 * into a message box. The Download overloads call MyUtils.CheckSaveFile and DownloadFile("txt"),
 * then append UTF-8 text to MyUtils.file: a string, one line per list item, one "X,Y,Z" line per
 * point, or the tessellated points of curves.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LorraVia
{
	internal static class AssistMethods
	{
		public static void Show(this string str)
		{
			System.Windows.Forms.MessageBox.Show(str);
		}

		public static void Show(this int a)
		{
			a.ToString().Show();
		}

		public static void Show(this double db)
		{
			db.ToString().Show();
		}

		/// <summary>
		/// Joins items with a newline after each, e.g. ["a","b"] becomes "a\nb\n".
		/// </summary>
		public static void Show(this List<string> strList)
		{
			string str = "";
			strList.ForEach(delegate (string s)
			{
				str = str + s + "\n";
			});
			str.Show();
		}

		public static void Download(this string str)
		{
			MyUtils.CheckSaveFile();
			MyUtils.DownloadFile("txt");
			// Passing true to the StreamWriter opens the file in append mode, so earlier content
			// is kept.
			StreamWriter sw = new StreamWriter(MyUtils.file, true, Encoding.UTF8);
			bool flag = sw != null;
			if (flag)
			{
				sw.WriteLine(str);
				sw.Close();
			}
		}

		public static void Download(this List<string> strList)
		{
			MyUtils.CheckSaveFile();
			MyUtils.DownloadFile("txt");
			StreamWriter sw = new StreamWriter(MyUtils.file, true, Encoding.UTF8);
			bool flag = sw != null;
			if (flag)
			{
				strList.ForEach(delegate (string str)
				{
					sw.WriteLine(str);
				});
				sw.Close();
			}
		}

		public static void Download(this List<XYZ> points)
		{
			MyUtils.CheckSaveFile();
			MyUtils.DownloadFile("txt");
			StreamWriter sw = new StreamWriter(MyUtils.file, true, Encoding.UTF8);
			bool flag = sw != null;
			if (flag)
			{
				points.ForEach(delegate (XYZ pt)
				{
					sw.WriteLine(string.Concat(new object[]
					{
						pt.X,
						",",
						pt.Y,
						",",
						pt.Z
					}));
				});
				sw.Close();
			}
		}

		/// <summary>
		/// Each curve is tessellated and all points are written through the point overload, one
		/// line per point.
		/// </summary>
		public static void Download(this List<Curve> curves)
		{
			List<XYZ> pts = new List<XYZ>();
			curves.ForEach(delegate (Curve c)
			{
				pts.AddRange(c.Tessellate());
			});
			pts.Download();
		}
	}
}
