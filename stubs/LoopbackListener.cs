// Shared part of the loopback stand-ins (stubs/HandlerServer, stubs/SmtpSink), linked into both:
// listens on a loopback port and hands each connection to the stand-in on a thread of its own.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ElbeRia.Stubs
{
    public abstract class LoopbackListener : IDisposable
    {
        TcpListener listener;
        int port;

        /// <summary>Port 0 takes any free loopback port; Port tells which once started.</summary>
        protected LoopbackListener(int port)
        {
            this.port = port;
        }

        public int Port { get { return port; } }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var l = listener;
            new Thread(() => AcceptLoop(l)) { IsBackground = true, Name = GetType().Name }.Start();
        }

        public void Stop()
        {
            if (listener != null)
                listener.Stop();
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>Talks to one client on its own thread.</summary>
        protected abstract void Serve(TcpClient client);

        void AcceptLoop(TcpListener l)
        {
            try
            {
                while (true)
                {
                    var client = l.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }
    }
}
