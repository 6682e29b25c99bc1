using System.IO.Pipes;
using System.Threading;

public sealed partial class MainForm
{
    // State flags of the runs, the edits and the keyboard.
    private bool ackPending = false;
    private bool cancelRequested = false;
    private bool dataLoaded = false;
    private bool isAutoRefresh = false;
    private bool stabilityChecked = false;
    private bool hasUnwrittenChanges = false;
    private bool isCompleted = false;
    private bool isDirty = false;
    private bool keyDownSeen = false;
    // The pipe server of the primary instance and its thread.
    private Thread pipeListenerThread;
    private NamedPipeServerStream pipeServer;
    // The help tips window while it is open.
    private TipDialog tipDialog;
}
