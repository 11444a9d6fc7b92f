/*
 * Redraws each picked linear dimension as plain geometry: for every segment it creates model lines
 * plus a text note carrying the displayed value at its text position, and gathers them into a new
 * group. Execute stores the active view and its crop-box transform in fields, which DrawDimension,
 * Draw and CreateVerticalline read, so these must be set before drawing. Each dimension gets its
 * own transaction inside a transaction group that Assimilate merges into one undo step. Any
 * exception, including cancelling the pick, is shown in a message box, and the command still
 * returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using LorraVia;

namespace FixedDimension
{
	[Transaction(TransactionMode.Manual)]
	public class FixedDimensionCmd : IExternalCommand
	{
		private View m_view;
		private Transform m_viewTransform;

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			UIDocument uIDocument = commandData.Application.ActiveUIDocument;
			global::Autodesk.Revit.DB.Document document = uIDocument.Document;
			Result result;
			try
			{
				this.m_view = document.ActiveView;
				// This transform is passed to the Quartile helpers and used for all projections in
				// Draw.
				this.m_viewTransform = this.m_view.CropBox.Transform;
				ISelectionFilter selectionFilter = new DimensionSelectFilter();
				Selection selection = uIDocument.Selection;
				// Distinct drops repeated ids, so a dimension picked twice is drawn once.
				List<ElementId> elementIds = selection.PickObjects(ObjectType.Element, selectionFilter, "选择要修补尺寸!").Select((Reference r) => r.ElementId).Distinct<ElementId>().ToList<ElementId>();
				// The default text note type serves only as the source of the font name in
				// GetTextnoteTypeId.
				TextNoteType textNoteType = document.GetElement(document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType)) as TextNoteType;

				TransactionGroup transactionGroup = new TransactionGroup(document, "修正尺寸标注");
				transactionGroup.Start();

				foreach (ElementId current in elementIds)
				{
					Dimension dimension = document.GetElement(current) as Dimension;
					// Text notes, groups and non-linear dimensions that the pick filter lets
					// through are skipped here.
					if (dimension != null && dimension.DimensionShape == DimensionShape.Linear)
					{
						Transaction transaction = new Transaction(document, "修正尺寸标注");
						transaction.Start();
						// GetTextnoteTypeId may duplicate a type, so it has to run inside the open
						// transaction.
						ElementId typeId = this.GetTextnoteTypeId(dimension, textNoteType, document);
						DrawDimension(dimension, document, typeId);
						transaction.Commit();
					}
				}
				transactionGroup.Assimilate();
				result = Result.Succeeded;
			}
			catch (Exception ex)
			{
				ex.Message.Show();
				result = Result.Succeeded;
			}
			return result;
		}

		private void DrawDimension(Dimension dim, global::Autodesk.Revit.DB.Document doc, global::Autodesk.Revit.DB.ElementId typeId)
		{
			// Converts 20 mm to Revit's internal feet: 20 / 304.8 ≈ 0.0656 ft. This amount is
			// subtracted from each segment value to give the line length.
			double textNoteGap = 20 / 304.8;

			List<ElementId> list = new List<ElementId>();
			Line dimLine = dim.Curve as Line;
			// A dimension whose curve is not a Line yields a zero vector, and the direction is
			// then taken from its first reference.
			XYZ direction = (dimLine != null) ? dimLine.Direction : XYZ.Zero;
			bool flag = direction.IsZeroLength();
			if (flag)
			{
				direction = this.GetReferenceDirection(dim, doc);
			}
			double jxLenth = (double)dim.Curve.Length;
			Quartile quartile = Quartile.GetRightAngleXYZ(direction, this.m_viewTransform, 1000, 1000);
			bool isVertical = quartile.IsVertical;
			double b;
			if (isVertical)
			{
				b = 3.1415926535897931 / 2.0;
			}
			else
			{
				double rightAngle = quartile.RightAngle;
				b = ((rightAngle > 1000.0) ? 6.2831853071795862 - rightAngle : rightAngle);
			}
			TextNoteOptions textNoteOptions = new TextNoteOptions();
			textNoteOptions.TypeId = typeId;
			// Angles strictly between π/2 and 3π/2 get a half turn added. For example, b = 3.0
			// becomes 6.1416, which turns text that would read upside down to read the right way.
			bool b2 = 1.5707963267948966 < b && b < 4.71238898038469;
			if (b2)
			{
				b += 3.1415926535897931;
				textNoteOptions.Rotation = b;
			}
			else
			{
				textNoteOptions.Rotation = b;
			}
			// Dimensions inside a group produce nothing at all.
			Group baseGroup = doc.GetElement(dim.GroupId) as Group;
			bool flag2 = baseGroup == null;
			if (flag2)
			{
				// A dimension with several segments gets one Draw call per segment. One with an
				// empty segment list uses its own origin, value and text position instead.
				bool flag3 = dim.Segments.Size > 0;
				if (flag3)
				{
					foreach (DimensionSegment dimensionSegment in dim.Segments)
					{
						XYZ origin = dimensionSegment.Origin;
						double? value = dimensionSegment.Value;
						string valueString = dimensionSegment.ValueString;
						XYZ textPosition = dimensionSegment.TextPosition;
						// A null value becomes 0, so the length is -0.0656. A value of 3.0 ft
						// gives 2.9344.
						this.Draw(direction, origin, value.GetValueOrDefault() - textNoteGap, doc, dim, jxLenth, textNoteOptions, textPosition, valueString, b, ref list);
					}
				}
				else
				{
					XYZ origin2 = dim.Origin;
					double? value2 = dim.Value;
					string valueString2 = dim.ValueString;
					XYZ textPosition2 = dim.TextPosition;
					this.Draw(direction, origin2, value2.GetValueOrDefault() - textNoteGap, doc, dim, jxLenth, textNoteOptions, textPosition2, valueString2, b, ref list);
				}
				bool flag4 = list.Count > 0;
				if (flag4)
				{
					// All curves and notes from every segment share one list, so each dimension
					// ends up as a single new group.
					doc.Create.NewGroup(list);
				}
			}
		}

		/// <summary>
		/// Projects the origin and the direction with the view transform; their difference is the
		/// in-view direction. If GetLocationPoint finds no point on the dimension, it builds two
		/// lines along the in-view direction and world Z plus one from CreateXielline; otherwise it
		/// builds only the Z line. It then adds a text note at textPt in the active view and
		/// appends every new element id to groupIds.
		/// </summary>
		private void Draw(XYZ direction, XYZ origin, double length, Document doc, Dimension dim, double jxLenth, TextNoteOptions opt, XYZ textPt, string text, double rightAngle, ref List<ElementId> groupIds)
		{
			XYZ ptorigin = Quartile.ProjectVecterByPoint(origin, this.m_viewTransform);
			XYZ xYZ = Quartile.ProjectVecterByStartPoint(origin, direction, this.m_viewTransform);
			XYZ direction2 = xYZ - ptorigin;
			XYZ direction3 = new XYZ(0.0, 0.0, 1.0);
			XYZ direction4 = new XYZ(direction2.Y, 0.0, 0.0);
			List<Line> list = new List<Line>();
			bool flag = this.GetLocationPoint(dim) == null;
			if (flag)
			{
				Line item = this.CreateVerticalline(origin, direction2, direction4, length);
				Line item2 = this.CreateXielline(origin, direction2, this.m_view);
				Line item3 = this.CreateVerticalline(origin, direction3, direction4, length);
				list.Add(item);
				list.Add(item2);
				list.Add(item3);
			}
			else
			{
				Line item4 = this.CreateVerticalline(origin, direction3, direction4, length);
				list.Add(item4);
			}
			TextNote textNote = TextNote.Create(doc, this.m_view.Id, textPt, text, opt);
			foreach (Line line in list)
			{
				// Model curves are placed on the active view's sketch plane.
				ModelCurve item5 = doc.Create.NewModelCurve(line, this.m_view.SketchPlane);
				groupIds.Add(item5.Id);
			}
			groupIds.Add(textNote.Id);
		}

		/// <summary>
		/// Names the type with a fixed prefix plus the dimension type's TEXT_SIZE divided by 0.3048
		/// and rounded by GetRoundOffValue(4), and reuses any text note type that already has that
		/// name. Otherwise it duplicates the type whose name equals the default type's font
		/// parameter and sets its size to TEXT_SIZE. First throws when no type has that name, and
		/// Execute then shows the message.
		/// </summary>
		private ElementId GetTextnoteTypeId(Dimension dim, TextNoteType oldNoteType, global::Autodesk.Revit.DB.Document doc)
		{
			DimensionType dimensionType = dim.DimensionType;
			string font = oldNoteType.LookupParameter("文字字体").AsString();
			double textHeight = dimensionType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
			Func<Element, bool> predicate = (Element e) => e.Name == font;
			FilteredElementCollector source = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType));
			string typeName = "VG cymevia_dim fixed 文字大小" + Convert.ToDouble(textHeight / 0.3048).GetRoundOffValue(4);
			Element existingType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).FirstOrDefault((Element e) => e.Name == typeName);
			bool flag = existingType != null;
			if (flag)
			{
				return existingType.Id;
			}
			TextNoteType textNoteType = source.WhereElementIsElementType().First(predicate) as TextNoteType;
			ElementType elementType = textNoteType.Duplicate(typeName);
			elementType.LookupParameter("文字大小").Set(textHeight);
			return elementType.Id;
		}

		/// <summary>
		/// Uses the first reference's element. For a grid it returns start minus end; for anything
		/// else it returns end minus start of its LocationCurve, and the cast throws if the
		/// location is not a curve.
		/// </summary>
		private XYZ GetReferenceDirection(Dimension dim, Document doc)
		{
			Reference reference = dim.References.get_Item(0);
			ElementId elementId = reference.ElementId;
			Element element = doc.GetElement(elementId);
			bool flag = element is Grid;
			if (flag)
			{
				Grid grid = element as Grid;
				XYZ startPoint = grid.Curve.GetEndPoint(0);
				XYZ endPoint = grid.Curve.GetEndPoint(1);
				return startPoint - endPoint;
			}
			return ((LocationCurve)element.Location).Curve.GetEndPoint(1) - ((LocationCurve)element.Location).Curve.GetEndPoint(0);
		}

		/// <summary>
		/// The failing casts drive the fallback: first the location point, then the curve's start
		/// point, and null when neither applies.
		/// </summary>
		private XYZ GetLocationPoint(Element ele)
		{
			XYZ result;
			try
			{
				result = ((LocationPoint)ele.Location).Point;
			}
			catch
			{
				try
				{
					result = ((LocationCurve)ele.Location).Curve.GetEndPoint(0);
				}
				catch
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Starts at pt + unit(direction)·length, or at pt when direction is zero, and ends 1500 ft
		/// further along the signed reference direction. Because the sign follows refeDireaction.X,
		/// that offset always points toward positive X. For example, pt at origin, direction
		/// (0,0,1), length 2 and refe (-1,0,0) give a line from (0,0,2) to (1500,0,2).
		/// </summary>
		private Line CreateVerticalline(XYZ pt, XYZ direction, XYZ refeDireaction, double length)
		{
			double num = (refeDireaction.X >= 0.0) ? 1.0 : -1.0;
			XYZ p = pt + direction.Normalize() * length + refeDireaction.Normalize() * 1.5 * 1000.0 * num;
			XYZ p2 = direction.Normalize() * length;
			bool isInfinite = direction.IsZeroLength();
			Line result;
			if (isInfinite)
			{
				result = Line.CreateBound(pt, p);
			}
			else
			{
				result = Line.CreateBound(pt + p2, p);
			}
			return result;
		}

		/// <summary>
		/// Measures the angle between direction and the view's X axis, derives a second angle from
		/// it by the formula below, and offsets sideways along view X by 1000·tan of their
		/// difference. The line runs from pt + 1.5·direction − 1000·viewZ − c·viewX to pt +
		/// 1.5·direction.
		/// </summary>
		private Line CreateXielline(XYZ pt, XYZ direction, global::Autodesk.Revit.DB.View view)
		{
			Transform viewTransform = view.CropBox.Transform;
			XYZ p = viewTransform.OfVector(XYZ.BasisX);
			double num = direction.AngleTo(p);
			double num2 = (180.0 - num * 57.29577951308232) / 114.59155902616465 * 3.1415926535897931;
			double c = 1000.0 * Math.Tan(num - num2);
			XYZ p2 = direction * 1.5;
			XYZ p3 = direction * 1.5 - viewTransform.BasisZ * 1000.0 - viewTransform.BasisX * c;
			Line line = Line.CreateBound(pt + p3, pt + p2);
			return line;
		}
	}
}
