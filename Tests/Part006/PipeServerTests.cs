using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.Part006
{
    // The main window's named-pipe server, driven by a local client with the program's own texts.
    public class PipeServerTests
    {
        static string Receive(NamedPipeClientStream pipe)
        {
            var buffer = new byte[1024];
            var read = pipe.BeginRead(buffer, 0, buffer.Length, null, null);
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); !read.IsCompleted; Application.DoEvents())
                if (clock.ElapsedMilliseconds > 10000)
                    throw new System.TimeoutException("no reply on the pipe");
            return Encoding.UTF8.GetString(buffer, 0, pipe.EndRead(read));
        }

        static string Ask(NamedPipeClientStream pipe, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text + StringTable.ahu(218833316));
            pipe.Write(bytes, 0, bytes.Length);
            return Receive(pipe);
        }

        // Waits for the fresh pipe that the server makes once a session has ended.
        static void NextSession(MainForm form, NamedPipeServerStream session)
        {
            for (int wait = 0; wait < 100 && (Ui.Field<NamedPipeServerStream>(form, "pipeServer") ?? session) == session; wait++)
                Thread.Sleep(50);
        }

        [Fact]
        public void ClientGetsGreetingAcksAndTheNamedCellChanges()
        {
            var form = Ui.Open();
            var grid = Ui.Grid(form);
            int writer = 0;
            grid.CellValueChanged += (s, e) => writer = Thread.CurrentThread.ManagedThreadId;
            NamedPipeServerStream session;
            using (var pipe = new NamedPipeClientStream(".", StringTable.ahu(218853714), PipeDirection.InOut))
            {
                pipe.Connect(5000);
                Assert.Equal(StringTable.ahu(218853787) + Application.ProductVersion, Receive(pipe));
                // The status command names row 1; its text is upper-cased on the way.
                Assert.Equal(StringTable.ahu(218854107), Ask(pipe, StringTable.ahu(218853974) + ":1,passed"));
                Assert.Equal("PASSED", grid.Rows[1].Cells["STRING.218827356"].Value);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, writer);   // written on the window's thread
                // A row outside the grid, or an unknown command, is refused.
                Assert.Equal(StringTable.ahu(218854102), Ask(pipe, StringTable.ahu(218853974) + ":99,x"));
                Assert.Equal(StringTable.ahu(218854102), Ask(pipe, "NOSUCH:1"));
                // This edition has no image columns: the image command is refused.
                Assert.Equal(StringTable.ahu(218854102), Ask(pipe, StringTable.ahu(218854074) + ":0,1,2"));
                session = Ui.Field<NamedPipeServerStream>(form, "pipeServer");
                Assert.Equal(StringTable.ahu(218838722), Ask(pipe, StringTable.ahu(218853869)));
            }
            var thread = Ui.Field<Thread>(form, "pipeListenerThread");
            NextSession(form, session);   // a fresh session waits for the next client
            Assert.True(thread.IsAlive);
            form.Close();
            Assert.True(thread.Join(5000));
        }

        // A client that leaves without a word ends its session; the next client is served.
        [Fact]
        public void ClientThatJustDisconnectsEndsItsSession()
        {
            var form = Ui.Open();
            try
            {
                NamedPipeServerStream session;
                using (var pipe = new NamedPipeClientStream(".", StringTable.ahu(218853714), PipeDirection.InOut))
                {
                    pipe.Connect(5000);
                    Receive(pipe);
                    session = Ui.Field<NamedPipeServerStream>(form, "pipeServer");
                }
                NextSession(form, session);
                using (var pipe = new NamedPipeClientStream(".", StringTable.ahu(218853714), PipeDirection.InOut))
                {
                    pipe.Connect(5000);
                    Assert.Equal(StringTable.ahu(218853787) + Application.ProductVersion, Receive(pipe));
                    Assert.Equal(StringTable.ahu(218854107), Ask(pipe, StringTable.ahu(218853974) + ":1,passed"));
                    form.Close();   // while the session lasts
                }
            }
            finally
            {
                if (!form.IsDisposed)
                    form.Close();
            }
            Assert.True(Ui.Field<Thread>(form, "pipeListenerThread").Join(5000));
        }

        // Stopping the server just after a session ended, while the listener has no pipe yet.
        [Fact]
        public void StopRightAfterASessionEndsTheListener()
        {
            var form = Ui.Open();
            var thread = Ui.Field<Thread>(form, "pipeListenerThread");
            var stop = typeof(MainForm).GetMethod("StopPipeServer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(stop.MethodHandle);
            try
            {
                using (var pipe = new NamedPipeClientStream(".", StringTable.ahu(218853714), PipeDirection.InOut))
                {
                    pipe.Connect(5000);
                    Receive(pipe);
                    Assert.Equal(StringTable.ahu(218838722), Ask(pipe, StringTable.ahu(218853869)));
                }
                // The listener has closed the session's pipe and waits 10 ms before it makes the next.
                for (var clock = System.Diagnostics.Stopwatch.StartNew(); Ui.Field<NamedPipeServerStream>(form, "pipeServer") != null && clock.ElapsedMilliseconds < 5000; )
                {
                }
                Assert.Null(Record.Exception(() => Ui.Call(form, "StopPipeServer")));
                Assert.True(thread.Join(5000));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
