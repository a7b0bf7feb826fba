/*
 * Checks that text written through the named-pipe manager from the composition container reaches
 * the server's ReceiveString handler, in order. The test sets a unique pipe name and shows that a
 * write fails while no server listens. It then subscribes, starts the server and retries each
 * write until a listener takes it. A blocking collection passes each received text from the server
 * thread to the test thread, with a five-second limit.
 */
using System;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using Xunit;

namespace HomePage.Tests.Services
{
    public class NamedPipeManagerTests
    {
        [Fact]
        public void TextWrittenToThePipeReachesTheServer()
        {
            using (var container = Composition.Create())
            {
                // A fresh GUID in "N" form makes the name unique, so concurrent runs never share a
                // pipe.
                var name = "ModuleCommands-" + Guid.NewGuid().ToString("N");
                var pipe = container.GetExportedValue<INamedPipeManager>();
                var received = new BlockingReceiver();
                pipe.Initialize(name);
                // No server has been started yet, so this write with a 50 ms timeout is expected
                // to return false.
                Assert.False(pipe.Write("before.sld", 50));

                // The handler is attached before StartServer so the first message cannot arrive
                // unobserved.
                pipe.ReceiveString += received.Add;
                pipe.StartServer();
                Assert.True(WriteOnceListening(pipe, "/data/first.sld"));
                Assert.Equal("/data/first.sld", received.Take());
                Assert.True(WriteOnceListening(pipe, "/data/second.sld"));
                Assert.Equal("/data/second.sld", received.Take());

                pipe.StopServer();
            }
        }

        /// <summary>
        /// Mono's pipe client does not wait for a server that is not listening yet, so the write
        /// is tried until the server takes it.
        /// </summary>
        private static bool WriteOnceListening(INamedPipeManager pipe, string text)
        {
            // Each try waits up to 200 ms; SpinUntil returns false once 5000 ms pass without a
            // successful write, which fails the caller's Assert.True.
            return System.Threading.SpinWait.SpinUntil(() => pipe.Write(text, 200), 5000);
        }

        private class BlockingReceiver
        {
            private readonly System.Collections.Concurrent.BlockingCollection<string> _texts = new System.Collections.Concurrent.BlockingCollection<string>();

            public void Add(string text) => _texts.Add(text);

            /// <summary>
            /// Gives null after 5 s instead of blocking forever, so a missing message fails the
            /// following Assert.Equal.
            /// </summary>
            public string Take() => _texts.TryTake(out var text, 5000) ? text : null;
        }
    }
}
