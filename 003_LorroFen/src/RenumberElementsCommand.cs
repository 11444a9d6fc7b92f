/*
 * Interactive renumbering: a modeless dialog supplies element type, prefix, current number,
 * suffix, padding and options, and the user picks elements one after another. Each pick writes
 * prefix + current number + suffix into the type's parameter, and then the dialog's number
 * advances. The number is either an integer or a grid-style letter name. When another element of
 * the same kind already holds the value, the auto-swap option decides whether to skip the pick,
 * swap the two values, or rename the other element with a " bak1" suffix. The loop runs inside one
 * transaction, or one per pick, until Esc cancels the pick. The dialog is then closed and the
 * transaction committed.
 */
using System;
using System.Windows.Forms;
using CustomGUIs;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using DB = Autodesk.Revit.DB;

[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
public class RenumberElementsCommand : IExternalCommand
{
    class RevitWindow : System.Windows.Forms.IWin32Window
    {
        public System.IntPtr Handle { get { return System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle; } }
    }
    /// <summary>
    /// A filter that allows the user to select only objects of the
    /// type that are specified in the combo box
    /// </summary>
    public class MySelectionFilter : ISelectionFilter
    {
        System.Windows.Forms.ComboBox ElemTypeCombo;
        public MySelectionFilter(System.Windows.Forms.ComboBox elemTypeCombo)
        {
            ElemTypeCombo = elemTypeCombo;
        }

        /// <summary>
        /// The combo box is read on every call, so changing the type in the dialog mid-command
        /// changes what can be picked next.
        /// </summary>
        public bool AllowElement(DB.Element elem)
        {
            RenObjType sel = ElemTypeCombo.SelectedItem as RenObjType;

            return sel.IsOfType(elem);
        }

        /// <summary>
        /// Every reference passes; filtering is done entirely by AllowElement.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    } //end


    public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, DB.ElementSet elements)
    {
        UIDocument uidoc = commandData.Application.ActiveUIDocument;
        System.Diagnostics.Process thisProcess = System.Diagnostics.Process.GetCurrentProcess();
        System.IntPtr pointer = thisProcess.MainWindowHandle;
        FormRename numberingDialog = new FormRename();
        // The dialog is modeless, so the user can change type, number or options between picks.
        // No main window (0, as under Mono, whose Show(owner) takes only its own windows): shown without an owner.
        numberingDialog.Show(pointer == IntPtr.Zero ? null : new OTWindowHandle(pointer));

        // Everything is committed at the end, including when the user leaves with Esc; picks made
        // before Esc are kept.
        Transaction t = new Transaction(uidoc.Document, "Renumbering");
        t.Start();
        try
        {

            bool firstTimeExistName = true;
            bool switchNameWhenDuplicate = false;
            bool switchNameWhenDuplicateUseSeparateName = false;
            // The loop's only exit is the OperationCanceledException that PickObject throws on
            // Esc, caught after the loop.
            while (true)
            {
                Reference pickedRef = uidoc.Selection.PickObject(ObjectType.Element,
                 new MySelectionFilter(numberingDialog.cbxType),
                 "选择对话框中所指定的对象, 或 按 ESC 键结束命令.");

                RenObjType pickType = numberingDialog.cbxType.SelectedItem as RenObjType;
                DB.Element pickedElement = uidoc.Document.GetElement(pickedRef);

                DB.Parameter editParameter = pickedElement.get_Parameter(pickType.ElementParameter);

                // A read-only parameter is reported and the pick skipped, leaving the dialog's
                // number unchanged.
                if (editParameter.IsReadOnly)
                {
                    TaskDialog readOnlyParameterDialog = new TaskDialog("只读参数");
                    readOnlyParameterDialog.MainInstruction = "参数是只读的";
                    readOnlyParameterDialog.MainContent
                    = string.Format("参数 [{0}] 其值= [{1}] 不能被修改，因为是只读参数 ",
                     editParameter.Definition.Name, editParameter.AsString());
                    readOnlyParameterDialog.Show();
                    continue;
                }

                String newEditParameterValue = null;
                bool isNumber = true;
                try
                {
                    String lastNumberWithSuffix = numberingDialog.tbxNumber.Text;
                    Char[] chars = lastNumberWithSuffix.ToCharArray();
                    // Empty text, or text that ends in a digit, is parsed as an integer, so "A1" throws
                    // FormatException and leads to the invalid-number dialog; otherwise the text
                    // is treated as a grid-style letter name.
                    if (chars.Length == 0 || Char.IsNumber(chars[chars.Length - 1]))
                    {
                        // Example: text "7" with padding 3 is shown as "007", which is the value
                        // applied to this pick, and 8 is kept for the next pick.
                        int newEditParameterValueInt = 0;
                        newEditParameterValueInt = int.Parse(numberingDialog.tbxNumber.Text);
                        numberingDialog.tbxNumber.Text = newEditParameterValueInt.ToString().PadLeft((int)numberingDialog.numPadding.Value, '0');
                        newEditParameterValueInt = (newEditParameterValueInt + 1);
                        newEditParameterValue = newEditParameterValueInt.ToString();
                        isNumber = true;
                    }
                    else
                    {
                        // Letter branch: the upper-cased text is shown and applied now. The same
                        // text is passed by reference to CalculateNextGridName together with the
                        // options "I", "O" and "Z", and whatever it leaves there is shown after
                        // this pick.
                        string[] options = { "I", "O", "Z" };
                        newEditParameterValue = lastNumberWithSuffix.ToUpper();
                        string error;
                        RectangularGridCommand.CalculateNextGridName(2, ref newEditParameterValue, options, out error, 1, "", "");
                        numberingDialog.tbxNumber.Text = lastNumberWithSuffix.ToUpper();
                        isNumber = false;
                    }

                }
                catch (System.FormatException)
                {
                    TaskDialog dataErrorDialog = new TaskDialog("对话框上输入数字无效");
                    dataErrorDialog.MainInstruction = "当前数据无效";
                    dataErrorDialog.MainContent
                    = "\"" + numberingDialog.tbxNumber.Text +
                    "\" 对\"当前序号\"不是一个有效的数字.";
                    dataErrorDialog.Show();
                    continue;
                }//end of catch


                // Example: prefix "A-", number "007" and empty suffix give "A-007".
                String valueWithPrefixSuffix
                    = numberingDialog.tbxPrefix.Text + numberingDialog.tbxNumber.Text + numberingDialog.tbxSuffix.Text;
 
                // Finds elements of the picked kind whose parameter already equals the new value;
                // the false argument makes the string comparison ignore case.
                FilteredElementCollector existingNameCollector
                    = new FilteredElementCollector(uidoc.Document);
                pickType.AddFilter(existingNameCollector);
                ParameterValueProvider paramValProv
                    = new ParameterValueProvider(new ElementId(pickType.ElementParameter));
                FilterStringEquals stringEqualFilter = new FilterStringEquals();
                FilterStringRule paramFilterRuleString
                    = new FilterStringRule(paramValProv, stringEqualFilter, valueWithPrefixSuffix, false);
                ElementParameterFilter fEval = new ElementParameterFilter(paramFilterRuleString);
                existingNameCollector.WherePasses(fEval);
                  
                

                var existElements = existingNameCollector.ToElements();

                // With the option on, the work so far is committed and a fresh transaction
                // started, so each pick becomes its own undo step.
                if (numberingDialog.cbxSeparateTransaction.Checked)
                {
                    t.Commit();
                    t = new Transaction(uidoc.Document, "Renumbering");
                    t.Start();
                }

                // A match that is the picked element itself is no conflict.
                if (existElements.Count > 0 && existElements[0].Id != pickedElement.Id)
                {
                    // Option 1 asks on the first conflict. "仅本次互换" swaps and keeps asking; "总是互换"
                    // swaps and stops asking. Cancel skips this pick and leaves
                    // switchNameWhenDuplicate set for later conflicts.
                    if (numberingDialog.cbxAutoSwap.SelectedIndex == 1)
                    {
                        if (firstTimeExistName)
                        {

                            TaskDialog confirmSwitchDialog = new TaskDialog("当前名字已经存在");
                            confirmSwitchDialog.MainInstruction = "交换 " + pickType.Name + " 的编号?";
                            confirmSwitchDialog.MainContent
                                = string.Format("编号\"{0}\" 已经被模型中另一个 {1}所使用 ，两个{1}不能使用相同的编号. 你想 互换当前选择对象和编号为{0}的{1}的编号吗？",
                                    valueWithPrefixSuffix, pickType.Name);
                            confirmSwitchDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "仅本次互换");
                            confirmSwitchDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "总是互换");
                            TaskDialogResult result = confirmSwitchDialog.Show();

                            switch (result)
                            {
                                case TaskDialogResult.CommandLink1:
                                    firstTimeExistName = true;
                                    switchNameWhenDuplicate = false;
                                    switchNameWhenDuplicateUseSeparateName = false;
                                    break;
                                case TaskDialogResult.CommandLink2:
                                    firstTimeExistName = false;
                                    switchNameWhenDuplicate = false;
                                    switchNameWhenDuplicateUseSeparateName = false;
                                    break;
                                case TaskDialogResult.Cancel:
                                    switchNameWhenDuplicate = true;
                                    continue;
                                default:
                                    break;
                            }
                        }
                    }
                    else if (numberingDialog.cbxAutoSwap.SelectedIndex == 0)
                    {
                        continue;
                    }
                    else if (numberingDialog.cbxAutoSwap.SelectedIndex == 2)
                    {
                        switchNameWhenDuplicate = true;
                        switchNameWhenDuplicateUseSeparateName = true;
                    }
                    DB.Parameter existingParam = existElements[0].get_Parameter(pickType.ElementParameter);
                    // Swap: the picked element first takes a temporary value with "1111" appended,
                    // then the other element takes the picked one's old value, so the two never
                    // share a value in between. Example: picked "A-003" and existing "A-007" end
                    // up as "A-007" and "A-003".
                    if (!switchNameWhenDuplicate)
                    {
                        string editParamValue = editParameter.AsString();
                        editParameter.Set(editParamValue + "1111");
                        existingParam.Set(editParamValue);
                    }
                    else if (switchNameWhenDuplicateUseSeparateName)
                    {
                        string existParamValue = editParameter.AsString();
                        editParameter.Set(existParamValue);
                      
                            existingParam.Set(valueWithPrefixSuffix + " bak1");
                    }
                }
                // Writing is skipped when the element already has the value, so re-picking it
                // changes nothing but still advances the number.
                if (editParameter.AsString() != valueWithPrefixSuffix)
                {
                    editParameter.Set(valueWithPrefixSuffix);
                    uidoc.Document.Regenerate();
                }
                if (isNumber)
                {
                    // The next number is padded the same way as the current one, e.g. 8 with
                    // padding 3 shows as "008".
                    numberingDialog.tbxNumber.Text = newEditParameterValue.PadLeft((int)numberingDialog.numPadding.Value, '0');
                }
                else
                    numberingDialog.tbxNumber.Text = newEditParameterValue;
            } //end of while loop
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }

        // The dialog is closed before committing the transaction that holds the renumbering.
        numberingDialog.Close();
        t.Commit();
        return Result.Succeeded;
    }
}
