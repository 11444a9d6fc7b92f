/*
 * Lets the user choose project parameter bindings and removes them. Execute first snapshots every
 * binding definition with its category set, then shows a modal picker over that map. It can append
 * the chosen names to a backup text file, and finally removes, in one transaction, each chosen
 * binding that HaveInstance accepts. HaveInstance reads the document from m_doc, so Execute must
 * assign that field before calling it. Any exception is caught and the command still reports
 * Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using LorraVia;

namespace DeleteSharedParameters
{
	[Transaction(TransactionMode.Manual)]
	public class DeleteSharedParametersCmd : IExternalCommand
	{
		/// <summary>
		/// Maps each bound definition to the categories it is bound to. It is rebuilt on every
		/// Execute and handed to the form.
		/// </summary>
		private Dictionary<Definition, CategorySet> m_definitionBds;
		private Document m_doc;

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			UIDocument uIDocument = commandData.Application.ActiveUIDocument;
			global::Autodesk.Revit.DB.Document document = uIDocument.Document;
			this.m_doc = document;
			this.m_definitionBds = new Dictionary<Definition, CategorySet>();
			BindingMap parameterBindings = document.ParameterBindings;
			DefinitionBindingMapIterator iterator = parameterBindings.ForwardIterator();
			while (iterator.MoveNext())
			{
				Definition key = iterator.Key;
				Binding binding = iterator.Current as Binding;
				// Stays empty for a binding that is neither a TypeBinding nor an InstanceBinding,
				// so the definition is still listed, just with no categories.
				CategorySet categorySet = new CategorySet();
				bool flag = binding is TypeBinding;
				if (flag)
				{
					TypeBinding typeBinding = binding as TypeBinding;
					categorySet = typeBinding.Categories;
				}
				else
				{
					InstanceBinding instanceBinding = binding as InstanceBinding;
					bool flag2 = instanceBinding != null;
					if (flag2)
					{
						categorySet = instanceBinding.Categories;
					}
				}
				this.m_definitionBds.Add(key, categorySet);
			}
			Result result;
			try
			{
				// With no bindings at all, no form is shown and nothing changes.
				if (this.m_definitionBds.Count != 0)
				{
					DeleteSharedParametersForm deleteSharedParametersForm = new DeleteSharedParametersForm(document, this.m_definitionBds);
					// Deletion proceeds only on OK with a non-empty selection. Every other outcome
					// falls through to Succeeded with the document untouched.
					if (deleteSharedParametersForm.ShowDialog() == System.Windows.Forms.DialogResult.OK && deleteSharedParametersForm._selectDefinitions != null && deleteSharedParametersForm._selectDefinitions.Count != 0)
					{
						List<Definition> list = new List<Definition>();
						list.AddRange(deleteSharedParametersForm._selectDefinitions);
						string text = "";
						foreach (Definition current in list)
						{
							// Builds one name per line, e.g. definitions A and B give "A\nB\n".
							// This string is the backup content.
							text = text + current.Name + "\n";
						}
						TaskDialog taskDialog = new TaskDialog("数据备份")
						{
							TitleAutoPrefix = false,
							CommonButtons = (TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes),
							MainInstruction = "是否保存“删除构件标注共享参数”的参数数据",
							MainContent = "备份数据有助于在后期的维护工作中查出问题，如有必要，请选择备份!"
						};
						TaskDialogResult taskDialogResult = taskDialog.Show();
						bool flag3 = taskDialogResult == TaskDialogResult.Yes;
						if (flag3)
						{
							// Download opens its target file in append mode, so repeated backups
							// accumulate in the same file.
							text.Download();
						}
						Transaction transaction = new Transaction(document, "删除共享参数");
						transaction.Start();
						IEnumerator<Definition> enumerator3 = list.GetEnumerator();
						try
						{
							while (enumerator3.MoveNext())
							{
								Definition current3 = enumerator3.Current;
								// The double negation means a binding is removed only when
								// HaveInstance returns true. Other selected definitions stay
								// bound.
								bool flag6 = !this.HaveInstance(current3);
								if (!flag6)
								{
									document.ParameterBindings.Remove(current3);
								}
							}
						}
						finally
						{
							((IDisposable)enumerator3).Dispose();
						}
						transaction.Commit();
						result = Result.Succeeded;
						return result;
					}
				}
				result = Result.Succeeded;
			}
			catch (Exception)
			{
				// Failures, including those inside the transaction, end here without a message and
				// still return Succeeded.
				result = Result.Succeeded;
			}
			return result;
		}

		/// <summary>
		/// First collects every document category that allows bound parameters and has a non-zero
		/// id. If the document title contains a fixed marker text, it returns true immediately.
		/// Otherwise it returns true only for an instance binding whose category count equals that
		/// collected count. For example, with 120 such categories, a binding on 120 categories
		/// passes and one on 119 fails. Only the sizes are compared, not the members, and type
		/// bindings always fail because the cast yields null.
		/// </summary>
		private bool HaveInstance(Definition definition)
		{
			CategorySet categorySet = new CategorySet();
			System.Collections.IEnumerator enumerator = this.m_doc.Settings.Categories.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Category category = (Category)enumerator.Current;
					int integerValue = category.Id.IntegerValue;
					bool flag = category.AllowsBoundParameters && integerValue != 0;
					if (flag)
					{
						categorySet.Insert(category);
					}
				}
			}
			finally
			{
				IDisposable disposable;
				IDisposable disposable2 = disposable = (enumerator as IDisposable);
				if (disposable != null)
				{
					disposable2.Dispose();
				}
			}
			bool flag2 = this.m_doc.Title.Contains("构件明细表");
			bool result;
			if (flag2)
			{
				result = true;
			}
			else
			{
				BindingMap parameterBindings = this.m_doc.ParameterBindings;
				InstanceBinding instanceBinding = parameterBindings.get_Item(definition) as InstanceBinding;
				result = instanceBinding != null && instanceBinding.Categories.Size == categorySet.Size;
			}
			return result;
		}
	}
}
