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
                var name = "ModuleCommands-" + Guid.NewGuid().ToString("N");
                var pipe = container.GetExportedValue<INamedPipeManager>();
                var received = new BlockingReceiver();
                pipe.Initialize(name);
                Assert.False(pipe.Write("before.sld", 50));

                pipe.ReceiveString += received.Add;
                pipe.StartServer();
                Assert.True(pipe.Write("/data/first.sld", 2000));
                Assert.Equal("/data/first.sld", received.Take());
                Assert.True(pipe.Write("/data/second.sld", 2000));
                Assert.Equal("/data/second.sld", received.Take());

                pipe.StopServer();
            }
        }

        private class BlockingReceiver
        {
            private readonly System.Collections.Concurrent.BlockingCollection<string> _texts = new System.Collections.Concurrent.BlockingCollection<string>();

            public void Add(string text) => _texts.Add(text);

            public string Take() => _texts.TryTake(out var text, 5000) ? text : null;
        }
    }
}
