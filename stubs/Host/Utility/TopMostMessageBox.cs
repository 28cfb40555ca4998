// Stand-in for the host's top-most message box (TopMostMessageBox).
using System;
using System.Windows.Forms;

namespace Eu.Dedalus.MilleCommons.Utility
{
    /// <summary>
    /// Shows a message box above every window. When HOST_MESSAGEBOX_RESULT names a DialogResult (OK, Yes, No, ...; or a list, "Yes,No"), no box is
    /// shown: the text goes to standard error and that result is returned (OK for a box with only an OK button), so unattended
    /// runs do not wait for a click.
    /// </summary>
    public static class TopMostMessageBox
    {
        public const string AnswerVariable = "HOST_MESSAGEBOX_RESULT";

        public static DialogResult Show(string text)
        {
            return Show(text, "", MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            DialogResult answer;
            string preset = Environment.GetEnvironmentVariable(AnswerVariable);
            // A comma-separated list answers the boxes in turn, the last answer for every box after it.
            if (preset != null && preset.Contains(","))
            {
                Environment.SetEnvironmentVariable(AnswerVariable, preset.Substring(preset.IndexOf(',') + 1));
                preset = preset.Substring(0, preset.IndexOf(','));
            }
            if (!string.IsNullOrEmpty(preset) && Enum.TryParse(preset, true, out answer))
            {
                if (buttons == MessageBoxButtons.OK)
                {
                    answer = DialogResult.OK;
                }
                Console.Error.WriteLine("[message box] " + caption + ": " + text + " -> " + answer);
                return answer;
            }
            using (var owner = new Form { TopMost = true, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen, Size = new System.Drawing.Size(1, 1) })
            {
                owner.Show();
                owner.Activate();
                return MessageBox.Show(owner, text, caption, buttons, icon);
            }
        }
    }
}
