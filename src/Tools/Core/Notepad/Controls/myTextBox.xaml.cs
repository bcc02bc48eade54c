/*
 * Hosts one text box and reports its activity through three events: a one-time change notice, the
 * selected text after a left-button release, and a "Ln: x, Ch: y" caret string on each selection
 * change. Pastes are intercepted so that "Euro" and "euro" arrive as the € sign. The isPaste flag
 * links the paste handler to the other two handlers: TextChanged raises no second change notice
 * while it is set, and the next SelectionChanged skips the column arithmetic and clears it.
 */
namespace Tools.Core.Notepad.Controls
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class myTextBox : UserControl
    {
        /// <summary>
        /// Set by OnPaste and cleared by the next textBoxMain_SelectionChanged; while it is set,
        /// TextChanged raises no change notice.
        /// </summary>
        public bool isPaste = false;
        public bool IsMouseDown = false;
        /// <summary>
        /// Latches on the first edit so that textChangedUCEvent is raised once; only the IsChanged
        /// setter clears it.
        /// </summary>
        private bool _IsChanged = false;
        private int oldLineNum = 0;
        private int lineNum = 0;

        public string myText
        {
            get
            {
                return this.textBoxMain.Text;
            }
            set
            {
                this.textBoxMain.Text = value;
            }
        }
        public bool IsChanged
        {
            get
            {
                return this._IsChanged;
            }
            // Any assignment, whatever its value, resets the flag, so the next edit raises
            // textChangedUCEvent again.
            set
            {
                this._IsChanged = false;
            }
        }

        // Events
        public delegate void countCharLinePosEventHandler(string charLinePosition);
        public event countCharLinePosEventHandler countCharLinePosUCEvent;
        public delegate void selectedTxtEventHandler(string selectedText);
        public event selectedTxtEventHandler selectedTxtUCEvent;
        public delegate void textChangedEventHandler();
        public event textChangedEventHandler textChangedUCEvent;

        public myTextBox()
        {
            InitializeComponent();
            DataObject.AddPastingHandler(textBoxMain, OnPaste);
        }

        /// <summary>
        /// If the pasted string changes after replacement, the original paste is cancelled and a
        /// second paste runs with the converted text on the clipboard; the clipboard then gets the
        /// original text back.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                string pasted = e.DataObject.GetData(typeof(string)) as string;
                if (pasted != null)
                {
                    // Regex.Replace is case-sensitive here, so the two passes cover exactly "Euro"
                    // and "euro"; "10 Euro" becomes "10 €", while "EURO" is left unchanged.
                    string converted = Regex.Replace(pasted, "Euro", "€");
                    converted = Regex.Replace(converted, "euro", "€");
                    if (converted != pasted)
                    {
                        e.CancelCommand();
                        Clipboard.SetText(converted);
                        ApplicationCommands.Paste.Execute(null, (TextBox)sender);
                        Clipboard.SetText(pasted);
                    }
                    this.isPaste = true;
                    // The notice is raised directly here because isPaste now blocks the one
                    // TextChanged would raise.
                    this.textChangedUCEvent?.Invoke();
                }
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error 9pu");
            }
        }

        public void SpellCheck(bool isTrue)
        {
            textBoxMain.SpellCheck.IsEnabled = isTrue;
        }

        private void textBoxMain_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = true;
        }

        private void textBoxMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this._IsChanged && !this.isPaste)
            {
                this._IsChanged = true;
                textChangedUCEvent?.Invoke();
            }
        }

        private void textBoxMain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(textBoxMain.SelectedText))
            {
                selectedTxtUCEvent?.Invoke(textBoxMain.SelectedText);
            }
        }

        private void textBoxMain_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void textBoxMain_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                int column = 0;
                int lineStart = 0;
                this.oldLineNum = this.lineNum;
                int caretIndex = this.textBoxMain.CaretIndex;
                this.lineNum = this.textBoxMain.GetLineIndexFromCharacterIndex(caretIndex);
                string lineText = "";
                if (this.lineNum >= 0)
                {
                    lineText = this.textBoxMain.GetLineText(this.lineNum).Replace(Environment.NewLine, string.Empty);
                }
                // Before the lines are laid out the line index is -1, and the line starts at 0.
                lineStart = this.lineNum >= 0 ? this.textBoxMain.GetCharacterIndexFromLineIndex(this.lineNum) : 0;
                if (!this.isPaste)
                {
                    // Both branches give the same number when the caret sits at lineStart. For
                    // example, caret 7 on line index 1 starting at 5 gives column 2, shown as "Ln:
                    // 2, Ch: 2" because the 0-based line index is printed plus one.
                    if (this.oldLineNum != this.lineNum && caretIndex == lineStart)
                    {
                        column = 0;
                    }
                    else
                    {
                        column = caretIndex - lineStart;
                    }
                }
                else
                {
                    // After a paste the column stays 0 for this one report, and clearing the flag
                    // lets later selection changes compute it again.
                    this.isPaste = false;
                }
                // The line break was stripped above, so a line with no other characters counts as
                // empty and reports column 0.
                if (string.IsNullOrEmpty(lineText))
                {
                    column = 0;
                }
                countCharLinePosUCEvent?.Invoke("Ln: " + (this.lineNum + 1).ToString() + ", Ch: " + column.ToString());
            }
            catch (Exception ex)
            {
                WpfWindow.ShowCrashReport(ex.ToString(), "Error cc9");
            }
        }

        public void textBoxMain_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
