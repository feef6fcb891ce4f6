// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Listens on 127.0.0.1 and serves each TDS client connection on a thread of its own.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStub
{
    public sealed class TdsServer
    {
        readonly IDataServer data;
        readonly int requestedPort;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        int nextSpid = 51;
        long nextTransaction;

        public TdsServer(IDataServer data, int port)
        {
            this.data = data;
            requestedPort = port;
        }

        public int Port { get; private set; }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "TDS accept" }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient c in clients) c.Close();
                clients.Clear();
            }
        }

        internal long NextTransactionId() { return Interlocked.Increment(ref nextTransaction); }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                client.NoDelay = true;
                lock (clients) clients.Add(client);
                var connection = new TdsConnection(this, data, client, Interlocked.Increment(ref nextSpid));
                new Thread(() =>
                {
                    try { connection.Run(); }
                    finally
                    {
                        lock (clients) clients.Remove(client);
                        client.Close();
                    }
                }) { IsBackground = true, Name = "TDS connection" }.Start();
            }
        }
    }
}
