/*
 * Estimates latency to a host by timing a TCP connect. The work runs on a thread-pool thread, so
 * the DNS lookup and the blocking wait never stall the caller. The result is in milliseconds, or
 * -1 on any failure. It is handed back through MainThreadDispatcher, so onResult runs on Unity's
 * main thread during a later Update.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class TcpPing
{
    public static void MeasureAsync(string ip, int port, int timeoutMs, Action<int> onResult)
    {
        ThreadPool.QueueUserWorkItem(_ =>
        {
            int result = -1;
            Socket socket = null;
            try
            {
                IPAddress addr = null;
                // Input that isn't a literal address is resolved by DNS. The first IPv4 address is
                // used if there is one; otherwise the first address of any family.
                if (!IPAddress.TryParse(ip, out addr))
                {
                    var addresses = Dns.GetHostAddresses(ip);
                    // Prefer IPv4 for stable TCP ping.
                    foreach (var a in addresses)
                    {
                        if (a.AddressFamily == AddressFamily.InterNetwork)
                        {
                            addr = a;
                            break;
                        }
                    }
                    if (addr == null && addresses.Length > 0)
                        addr = addresses[0];
                }
                // Returning here still runs the finally block, so onResult fires with -1 when
                // resolution yields no address.
                if (addr == null) return;
                var ep = new IPEndPoint(addr, port);
                socket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                var sw = Stopwatch.StartNew();
                var connectAttempt = socket.BeginConnect(ep, null, null);
                // On timeout, WaitOne returns false and result stays -1. A connect that completes
                // after 42 ms gives a result of 42.
                if (connectAttempt.AsyncWaitHandle.WaitOne(timeoutMs))
                {
                    // A refused connection throws here, so result stays -1.
                    socket.EndConnect(connectAttempt);
                    sw.Stop();
                    result = (int)sw.ElapsedMilliseconds;
                }
            }
            catch { }
            finally
            {
                // Closing in finally releases the socket on every path, including timeout and
                // failed connects.
                try { socket?.Close(); } catch { }
                // Unity UI APIs must run on main thread.
                if (onResult != null)
                {
                    MainThreadDispatcher.Post(() => onResult(result));
                }
            }
        });
    }
}
