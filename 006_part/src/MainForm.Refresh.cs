/*
 * Part of the main form: RunRefresh only stops listening, and a nested context pairs search text
 * with a suggestion provider.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public sealed partial class MainForm : Form
{
    private void RunRefresh()
    {
        this.StopListening();
    }

    private sealed class ExportContext
    {
        public string searchText;
        public Func<string, IEnumerable<string>> suggestionProvider;
    }

    private delegate void InvokeHandler(object sender, EventArgs e);
}
