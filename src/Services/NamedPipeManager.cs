using System;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    /// <summary>
    /// Passes text between processes over a named pipe of this machine: the server takes one
    /// connection at a time, reads the text the other side writes until it closes, and raises
    /// <see cref="ReceiveString"/> with it. Stopping the server closes the pipe.
    /// </summary>
    [Export(typeof(INamedPipeManager))]
    internal class NamedPipeManager : INamedPipeManager
    {
        private readonly ILogger _logger;
        private string _name;
        private CancellationTokenSource _cancellation;

        [ImportingConstructor]
        public NamedPipeManager([Import(AllowDefault = true)] ILogger logger)
        {
            _logger = logger;
        }

        public event Action<string> ReceiveString;

        public void Initialize(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Listens on a worker thread until <see cref="StopServer"/>; a failure of the pipe is
        /// logged and ends the listening.
        /// </summary>
        public void StartServer()
        {
            StopServer();
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            Task.Run(() => Listen(token), token);
        }

        public void StopServer()
        {
            _cancellation?.Cancel();
            _cancellation = null;
        }

        public bool Write(string text, int connectTimeout = 300)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", _name, PipeDirection.Out))
                {
                    client.Connect(connectTimeout);
                    using (var writer = new StreamWriter(client))
                    {
                        writer.Write(text);
                    }
                }

                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is TimeoutException)
            {
                _logger?.LogError($"Writing to pipe {_name} failed - {exception.Message}");
                return false;
            }
        }

        private async Task Listen(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    using (var server = new NamedPipeServerStream(_name, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    using (token.Register(server.Dispose))
                    {
                        await server.WaitForConnectionAsync(token).ConfigureAwait(false);
                        string text;
                        using (var reader = new StreamReader(server))
                        {
                            text = await reader.ReadToEndAsync().ConfigureAwait(false);
                        }

                        ReceiveString?.Invoke(text);
                    }
                }
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
            }
            catch (Exception exception)
            {
                _logger?.LogError($"Pipe {_name} stopped - {exception}");
            }
        }
    }
}
