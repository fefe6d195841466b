// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (no package of it is served): only the members
// that Settings/Output calls for its two folder pickers. The real work is handed on to
// System.Windows.Forms.FolderBrowserDialog, so the picker is a folder picker whatever
// IsFolderPicker and Multiselect say.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok, Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog _dialog = new FolderBrowserDialog();

        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public bool EnsurePathExists { get; set; }

        public string InitialDirectory
        {
            get { return _dialog.SelectedPath; }
            set { _dialog.SelectedPath = value; }
        }

        public string FileName
        {
            get { return _dialog.SelectedPath; }
        }

        public CommonFileDialogResult ShowDialog()
        {
            // FolderBrowserDialog only returns folders that exist, which is what EnsurePathExists asks.
            return _dialog.ShowDialog() == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
            _dialog.Dispose();
        }
    }
}
