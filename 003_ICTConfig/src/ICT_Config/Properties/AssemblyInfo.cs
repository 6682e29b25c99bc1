// frmMain, the main form that Program.Main starts, is MainForm under another name.
global using frmMain = global::MainForm;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
