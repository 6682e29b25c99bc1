/*
 * Drives two pick dialogs from the ict assembly through reflection, reaching private list and
 * button fields and protected event methods by name. ClickAt gives the list a button-down and then
 * a click at a chosen height. Each test adds entries and shows the form, then checks the layout
 * that the entries produced. A click on a row should close the form and store its index and a
 * confirmation in static state. The close button or Escape should store no choice.
 */
extern alias ict;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ict::ICT_Config;
using Xunit;
using ict::FlatListLib;
using ChoiceDialog = ict::ChoiceDialog;

namespace Tests.IctConfig
{
    // frmSelectLA and ChoiceDialog: the same pick dialog over FlatListCtl, with its results
    // in Global and in AppState.
    public class DialogTests
    {
        /// <summary>
        /// Needed because the list and button fields are private and OnMouseDown, OnClick and
        /// OnKeyUp are protected.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// GetField returns null for a wrong name, so a misspelt field fails here with a
        /// NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

        /// <summary>
        /// The default binder also matches a parameter whose type is a base of the argument's, so
        /// OnClick(EventArgs) is found from a MouseEventArgs.
        /// </summary>
        static void Call(object o, string method, object arg) =>
            o.GetType().GetMethod(method, Any, null, new[] { arg.GetType() }, null).Invoke(o, new[] { arg });

        // A mouse click at y on the list, as the control gets it: button down, then Click.
        static void ClickAt(Control list, int y)
        {
            // x is fixed at 10, inside the list's left edge, so only y decides the row.
            Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, y, 0));
            Call(list, "OnClick", new MouseEventArgs(MouseButtons.Left, 1, 10, y, 0));
        }

        /// <summary>
        /// This assumes the list has grown to exactly count equal rows. For example, a 60-pixel
        /// list of 3 gives 20, so Row + 3 = 23 lands in the second row.
        /// </summary>
        static int Row(Control list, int count) => list.Height / count;

        [Fact]
        public void PickingADeviceInFrmSelectLA()
        {
            var form = new frmSelectLA();
            form.AddDevToList("COM 31 Hub A");
            form.AddDevToList("COM 32 Hub B");
            form.AddDevToList("COM 33 Hub C");
            form.Show();
            var list = Field<FlatListCtl>(form, "flatListCtl1");
            var close = Field<Button>(form, "btnClose");
            // The list grew to three rows and the button moved under it.
            Assert.Equal(list.Bottom + 10, close.Top);
            // Client height is the list, a 10-pixel gap, the button and a 55-pixel margin, so it
            // follows the number of rows.
            Assert.Equal(list.Height + 10 + close.Height + 55, form.ClientSize.Height);

            ClickAt(list, list.Height + 5);          // under the last option: nothing picked
            Assert.False(form.IsDisposed);
            // One row height plus 3 pixels is inside the second row, index 1.
            ClickAt(list, Row(list, 3) + 3);
            Assert.Equal("COM 32 Hub B", list.SelectedText);
            // Picking a row closes and disposes the form, then leaves confirmation true and the
            // zero-based row in Global.
            Assert.True(form.IsDisposed);
            Assert.True(Global.WindowResponse);
            Assert.Equal(1, Global.WindowIntResponse);

            // The close button disposes the form with no confirmation and index -1.
            form = new frmSelectLA();
            form.AddDevToList("COM 31 Hub A");
            form.Show();
            Field<Button>(form, "btnClose").PerformClick();
            Assert.True(form.IsDisposed);
            Assert.False(Global.WindowResponse);
            Assert.Equal(-1, Global.WindowIntResponse);

            // Set true first so the check below proves Escape clears it, rather than it staying
            // false from the case before.
            Global.WindowResponse = true;
            form = new frmSelectLA();
            form.AddDevToList("COM 31 Hub A");
            form.Show();
            Call(form, "OnKeyUp", new KeyEventArgs(Keys.Escape));
            Assert.True(form.IsDisposed);
            Assert.False(Global.WindowResponse);
            Assert.Equal(-1, Global.WindowIntResponse);
        }

        [Fact]
        public void PickingAnEntryInChoiceDialog()
        {
            var dialog = new ChoiceDialog();
            dialog.SetMessage("Entry one");
            dialog.SetMessage("Entry two");
            dialog.Show();
            var list = Field<FlatListCtl>(dialog, "choiceLink");
            Assert.Equal(list.Bottom + 10, Field<Button>(dialog, "cancelButton").Top);

            // With two entries, Row(list, 2) + 3 falls inside the second, giving index 1.
            ClickAt(list, Row(list, 2) + 3);
            Assert.True(dialog.IsDisposed);
            Assert.True(ict::AppState.UserConfirmed);
            Assert.Equal(1, ict::AppState.SelectedChoice);

            dialog = new ChoiceDialog();
            dialog.SetMessage("Entry one");
            dialog.Show();
            Field<Button>(dialog, "cancelButton").PerformClick();
            Assert.True(dialog.IsDisposed);
            Assert.False(ict::AppState.UserConfirmed);
            Assert.Equal(-1, ict::AppState.SelectedChoice);

            // Set true so the Escape case must clear it itself.
            ict::AppState.UserConfirmed = true;
            dialog = new ChoiceDialog();
            dialog.SetMessage("Entry one");
            dialog.Show();
            // A key other than Escape leaves the dialog open.
            Call(dialog, "OnKeyUp", new KeyEventArgs(Keys.A));
            Assert.False(dialog.IsDisposed);
            Call(dialog, "OnKeyUp", new KeyEventArgs(Keys.Escape));
            Assert.True(dialog.IsDisposed);
            Assert.False(ict::AppState.UserConfirmed);
            Assert.Equal(-1, ict::AppState.SelectedChoice);
        }
    }
}
