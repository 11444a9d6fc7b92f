// Stand-in for Revit's API (not Revit): TaskDialog shows a plain Windows Forms dialog with its text and buttons, so a person can answer it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.Revit.UI
{
    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogIcon { TaskDialogIconNone, TaskDialogIconWarning, TaskDialogIconError, TaskDialogIconInformation, TaskDialogIconShield }

    public class TaskDialog : IDisposable
    {
        readonly List<KeyValuePair<TaskDialogResult, string>> links = new List<KeyValuePair<TaskDialogResult, string>>();

        public TaskDialog(string title) { Title = title; }

        public string Title { get; set; }
        public bool TitleAutoPrefix { get; set; } = true;
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string ExpandedContent { get; set; }
        public string FooterText { get; set; }
        public string VerificationText { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; } = TaskDialogCommonButtons.Close;
        public TaskDialogResult DefaultButton { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        public bool AllowCancellation { get; set; } = true;
        bool verified;
        public bool WasVerificationChecked() => verified;
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) { links.Add(new KeyValuePair<TaskDialogResult, string>((TaskDialogResult)id, mainContent)); }
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent, string supportingContent) { AddCommandLink(id, mainContent + "\n" + supportingContent); }

        /// <summary>Answers without a window where set (for unattended runs); else a person answers the dialog.</summary>
        public static Func<TaskDialog, TaskDialogResult> Answer { get; set; }

        public static TaskDialogResult Show(string title, string mainInstruction) => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons) => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton) => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons, DefaultButton = defaultButton }.Show();

        public TaskDialogResult Show()
        {
            Console.WriteLine("TaskDialog [" + Title + "] " + MainInstruction + (string.IsNullOrEmpty(MainContent) ? "" : " " + MainContent));
            if (Answer != null) return Answer(this);
            var buttons = new List<KeyValuePair<TaskDialogResult, string>>(links);
            foreach (TaskDialogCommonButtons b in new[] { TaskDialogCommonButtons.Yes, TaskDialogCommonButtons.No, TaskDialogCommonButtons.Ok, TaskDialogCommonButtons.Retry, TaskDialogCommonButtons.Cancel, TaskDialogCommonButtons.Close })
                if ((CommonButtons & b) != 0) buttons.Add(new KeyValuePair<TaskDialogResult, string>((TaskDialogResult)Enum.Parse(typeof(TaskDialogResult), b.ToString()), b.ToString()));
            if (buttons.Count == 0) buttons.Add(new KeyValuePair<TaskDialogResult, string>(TaskDialogResult.Close, "Close"));

            using (var form = new Form { Text = Title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
                panel.Controls.Add(new Label { Text = MainInstruction ?? "", AutoSize = true, MaximumSize = new Size(480, 0), Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) });
                if (!string.IsNullOrEmpty(MainContent)) panel.Controls.Add(new Label { Text = MainContent, AutoSize = true, MaximumSize = new Size(480, 0) });
                CheckBox check = null;
                if (!string.IsNullOrEmpty(VerificationText)) panel.Controls.Add(check = new CheckBox { Text = VerificationText, AutoSize = true });
                TaskDialogResult result = TaskDialogResult.Cancel;
                var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
                foreach (var b in buttons)
                {
                    var kv = b;
                    var button = new Button { Text = kv.Value, AutoSize = true };
                    button.Click += (s, e) => { result = kv.Key; form.DialogResult = DialogResult.OK; form.Close(); };
                    row.Controls.Add(button);
                }
                panel.Controls.Add(row);
                form.Controls.Add(panel);
                form.ClientSize = panel.GetPreferredSize(Size.Empty);   // sized to its content
                form.ShowDialog();
                verified = check?.Checked ?? false;
                return result;
            }
        }

        public void Dispose() { }
    }
}
