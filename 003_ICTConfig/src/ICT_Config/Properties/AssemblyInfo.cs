// frmMain, the main form that Program.Main starts, is 001's MainForm under another name.
global using frmMain = global::MainForm;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
