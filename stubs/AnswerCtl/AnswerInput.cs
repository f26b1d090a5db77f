// Stand-in for AnswerInput of the AnswerCtl assembly (the kiosk's on-screen keyboard), which no
// package registry serves. As 025 and 031 use it: a Windows Forms window that is
// set up with InitViewParas(prompt, mode, text), shown modally by GetResultText(), and gives back
// what was typed on its keys ("确定" keeps the text, "取消" gives back the text it started with;
// "Aa" switches the letter keys between upper and lower case).
// TopMost and Visible are the Form's own.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AnswerCtl
{
    public class AnswerInput : Form
    {
        private const string Keys = "1234567890QWERTYUIOPASDFGHJKLZXCVBNM";

        private readonly Label promptLabel = new Label();
        private readonly TextBox textBox = new TextBox();
        private string startText = "";
        private bool lowerCase;

        public AnswerInput()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(10 * 64 + 20, 7 * 64 + 20);
            Font = new Font(FontFamily.GenericSansSerif, 14f);

            promptLabel.SetBounds(10, 10, ClientSize.Width - 20, 40);
            textBox.SetBounds(10, 60, ClientSize.Width - 20, 40);
            Controls.Add(promptLabel);
            Controls.Add(textBox);

            for (int i = 0; i < Keys.Length; i++)
            {
                int row = i < 10 ? 0 : i < 20 ? 1 : i < 29 ? 2 : 3;
                int col = i < 10 ? i : i < 20 ? i - 10 : i < 29 ? i - 20 : i - 29;
                string key = Keys[i].ToString();
                AddKey(key, 10 + col * 64, 110 + row * 64, 60, () => Type(lowerCase ? key.ToLowerInvariant() : key));
            }
            AddKey("Aa", 10 + 9 * 64, 110 + 2 * 64, 60, SwitchCase);
            AddKey("←", 10 + 7 * 64, 110 + 3 * 64, 124, Backspace);
            AddKey("空格", 10, 110 + 4 * 64, 252, () => Type(" "));
            AddKey("取消", 10 + 4 * 64, 110 + 4 * 64, 188, () => { textBox.Text = startText; Close(); });
            AddKey("确定", 10 + 7 * 64, 110 + 4 * 64, 188, Close);
        }

        /// <summary>Sets the prompt, the keyboard mode (0: letters and digits) and the text to start from.</summary>
        public void InitViewParas(string prompt, int mode, string text)
        {
            promptLabel.Text = prompt ?? "";
            startText = text ?? "";
            textBox.Text = startText;
            textBox.SelectionStart = textBox.Text.Length;
        }

        /// <summary>Shows the keyboard until it is closed and gives back the text typed.</summary>
        public string GetResultText()
        {
            if (!Visible)
                ShowDialog();
            return textBox.Text;
        }

        private void AddKey(string text, int x, int y, int width, Action click)
        {
            var button = new Button { Text = text, TabStop = false };
            button.SetBounds(x, y, width, 60);
            button.Click += (s, e) => click();
            Controls.Add(button);
        }

        private void Type(string s)
        {
            textBox.AppendText(s);
        }

        private void SwitchCase()
        {
            lowerCase = !lowerCase;
            foreach (Control c in Controls)
            {
                if (c is Button && c.Text.Length == 1 && char.IsLetter(c.Text[0]))
                    c.Text = lowerCase ? c.Text.ToLowerInvariant() : c.Text.ToUpperInvariant();
            }
        }

        private void Backspace()
        {
            if (textBox.Text.Length > 0)
                textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
        }
    }
}
