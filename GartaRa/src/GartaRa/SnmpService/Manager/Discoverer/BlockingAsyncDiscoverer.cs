/*
 * Scans a list of IPv4 addresses by sending one SNMP discovery packet per address over a single
 * UDP socket and collecting the replies. Sending is a chain: each BeginSend completion runs
 * SendCallback, which waits PacketDelay, takes the next address and sends again. A separate chain
 * in ReceiveCallback reads one datagram and then starts the next receive. Discover starts both
 * chains, polls SendingComplete every 100 ms, waits ReceiveTimeout for late replies, then closes
 * the socket. The Addresses enumerator, Retry, the flags and DiscoveryResult are shared between
 * Discover and the callback threads, and each instance runs one scan at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GartaRa.SnmpService.Manager.Profiler;
using Lextm.SharpSnmpLib;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Manager.Discoverer
{
    /// <summary>
    /// Network Discoverer using IP Scan and SNMP GetRequests (for sysDescr) using an independent connection.
    /// </summary>
    public class BlockingAsyncDiscoverer : BlockingDiscoverer
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected readonly VersionCode Version;
        protected readonly OctetString Community;
        protected readonly int Port;
        protected readonly TimeSpan PacketDelay;

        /// <summary>
        /// Time Discover waits after the last send before it closes the socket (2500 ms), so
        /// replies to the final packets can still be counted.
        /// </summary>
        protected TimeSpan ReceiveTimeout = TimeSpan.FromMilliseconds(2500);

        /// <summary>
        /// How many times SendCallback sends each address it moves to. With 1, Retry becomes 0 and
        /// the next completion moves on. With 2, Retry becomes 1, so the same address is sent once
        /// more and Retry drops to 0 before the chain moves on.
        /// </summary>
        protected int RetryCount = 1;

        protected UdpClient Socket;

        /// <summary>
        /// Cleared only in Discover's finally block; both callback loops stop once it is false,
        /// which ends the send and receive chains after a run.
        /// </summary>
        protected volatile bool IsRunning;
        /// <summary>
        /// Set when the address list runs out, when the send chain exits because of cancellation,
        /// or when Discover could not start a chain; Discover's wait loop ends on it.
        /// </summary>
        protected volatile bool SendingComplete;
        protected CancellationToken Cancellation;

        /// <summary>
        /// Discover advances this enumerator to the first address it manages to send; after that,
        /// only SendCallback advances it.
        /// </summary>
        protected IEnumerator<IPAddress> Addresses;

        protected volatile int Retry;
        protected BlockingDiscovererResult DiscoveryResult;
        private Stopwatch _packetSendTime;

        /// <summary>
        /// A null community is rejected for every version except V3.
        /// </summary>
        protected BlockingAsyncDiscoverer(VersionCode version, string community, int port, TimeSpan packetDelay)
        {
            if (version != VersionCode.V3 && community == null)
                throw new ArgumentNullException("community");

            Version = version;
            Community = new OctetString(community);
            Port = port;
            PacketDelay = packetDelay;
        }

        /// <summary>
        /// Runs on the completion of each send and queues exactly one further send, so at most one
        /// send is outstanding and packets go out at least PacketDelay apart.
        /// </summary>
        private void SendCallback(IAsyncResult result)
        {
            SnmpDiscoveryRequest request = (SnmpDiscoveryRequest)result.AsyncState;
            Log.Debug($"SendCallback ip: {request.Ip} requestId: {request.RequestId}");

            if (!result.IsCompleted)
            {
                Log.Debug("Write not complete!");
                return;
            }

            // Counts the send that just completed, including the first one started by Discover.
            DiscoveryResult.PacketsSent++;
            while (!Cancellation.IsCancellationRequested && IsRunning)
            {
                IPAddress ip;
                // When Retry is 0 or less, the chain moves to the next address and resets Retry
                // from RetryCount; when the addresses run out, it sets SendingComplete and the
                // send chain ends.
                if (Retry <= 0)
                {
                    if (!Addresses.MoveNext())
                    {
                        Log.Debug($"End of writing {request.Ip} ");
                        SendingComplete = true;
                        return;
                    }

                    ip = Addresses.Current;
                    Retry = RetryCount - 1;
                }
                else
                {
                    ip = Addresses.Current;
                    Interlocked.Decrement(ref Retry);
                }

                Log.Debug($"SendCallback sleep for {PacketDelay.TotalMilliseconds} ms");
                // This pacing sets the scan time: 254 addresses with a 10 ms delay take at least
                // about 2.5 s to send.
                Thread.Sleep(PacketDelay);

                IPEndPoint ep = new IPEndPoint(ip, Port);

                SnmpDiscoveryRequest req = new SnmpDiscoveryRequest(ep, Version, Community);

                try
                {
                    _packetSendTime.Stop();
                    Profiler.Profiler.Current.Discovery.PacketSendTime.AddSample(new TimeSpanSample(_packetSendTime.Elapsed));
                    _packetSendTime.Start();

                    Log.Debug($"Sending request {ep}...");
                    Socket.BeginSend(req.Bytes, req.Bytes.Length, ep, SendCallback, req);
                    // Counted when the send is queued, before it completes.
                    DiscoveryResult.BytesSent += req.Bytes.Length;
                }
                catch (Exception ex)
                {
                    Log.Error($"Sending error endpoint {ep}, socket {Socket.GetHashCode()}, this {GetHashCode()}");
                    Log.Error("Sending error", ex);
                    // After a failed BeginSend the loop goes round again; since Retry is then 0,
                    // it moves to the next address, so with RetryCount 1 the failed address is
                    // skipped rather than resent.
                    Log.Debug($"SendCallback sleep for 200 ms");
                    Thread.Sleep(200);
                    continue;
                }

                // The completion of the send just queued runs this callback again, which carries
                // the chain on.
                return;
            }
            // Reached only through cancellation or the end of the run, so Discover's wait loop can
            // finish.
            SendingComplete = true;
            Log.Debug("Cancelled");
        }

        /// <summary>
        /// Handles one datagram and then starts the next BeginReceive with itself as the callback,
        /// keeping one receive outstanding while the run lasts.
        /// </summary>
        private void ReceiveCallback(IAsyncResult result)
        {
            Log.Debug("entered receiveCallback");
            IPEndPoint sender = null;

            try
            {
                // Once cancellation is requested, EndReceive is skipped and the datagram is
                // neither read nor counted.
                if (!Cancellation.IsCancellationRequested)
                {
                    byte[] receive = Socket.EndReceive(result, ref sender);
                    Log.Debug($"Received response from {sender}");

                    SnmpDiscoveryResponse response = new SnmpDiscoveryResponse(sender, receive);
                    // Only valid responses are added and counted; invalid ones are logged and
                    // dropped, and exceptions from parsing land in the general catch below.
                    if (response.Valid)
                    {
                        DiscoveryResult.Discoveries.Add(response);
                        DiscoveryResult.PacketsReceived++;
                        DiscoveryResult.BytesReceived += receive.Length;
                        Log.Debug($"Got response {response.Variable}");
                    }
                    else
                    {
                        Log.Warn($"Invalid response from {sender}");
                    }
                }
            }
            catch (SocketException se)
            {
                // On some systems (wi*ows) there is always a response (even for multiple ips) even if the host does not respond on SNMP e.g 10.0.0.255 (broadast ip address)
                if (se.ErrorCode != (int)SocketError.ConnectionReset)
                    Log.Debug($"Error ReceiveCallback {sender} {se.Message}");
            }
            catch (ObjectDisposedException e)
            {
                // Expected once Discover's finally block has closed the socket while a receive was
                // still pending.
                Log.Debug($"Error ReceiveCallback {sender} {e.Message}");
            }
            catch (Exception ex)
            {
                Log.Error($"Unexpected error ReceiveCallback {sender} {ex.Message}");
                Log.Error("Unexpected Error at  ReceiveCallback", ex);
            }

            // Starts the next receive after PacketDelay. ObjectDisposedException ends the chain;
            // other failures retry, and a general exception waits 200 ms more before retrying.
            while (!Cancellation.IsCancellationRequested && IsRunning)
                try
                {
                    Log.Debug($"ReceiveCallback sleep for {PacketDelay.TotalMilliseconds} ms");
                    Thread.Sleep(PacketDelay);
                    Log.Debug("ReceiveCallback starting BeginReceive");
                    Socket.BeginReceive(ReceiveCallback, null);
                    break;
                }
                catch (ObjectDisposedException ex)
                {
                    Log.Error("Error: ObjectDisposedException trying to BeginReceive");
                    break;
                }
                catch (SocketException se)
                {
                    Log.Error("Error: SocketException trying to BeginReceive");
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    Log.Debug("ReceiveCallback sleep for 200 ms");
                    Thread.Sleep(200);
                    Log.Debug("Go to next read...");
                }
        }

        /// <summary>
        /// Blocks the caller for the whole scan and returns the counters and responses collected by
        /// the callbacks; cancellation surfaces as OperationCanceledException from the wait loop.
        /// </summary>
        public override BlockingDiscovererResult Discover(IEnumerable<IPAddress> addresses, CancellationToken cancellation)
        {
            // A second call while a run is active on this instance is refused.
            if (IsRunning)
            {
                throw new NotSupportedException("already running");
            }

            IsRunning = true;
            // Set by the send chain of this run; a run before this one left it true.
            SendingComplete = false;
            Cancellation = cancellation;

            // Each run gets a fresh result and a fresh socket, so counts from earlier runs never
            // carry over.
            DiscoveryResult = new BlockingDiscovererResult();

            Socket = new UdpClient(AddressFamily.InterNetwork);
            Log.Info($"Created socket {Socket.GetHashCode()}, this {GetHashCode()}");

            try
            {
                Socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 2500);

                Addresses = addresses.GetEnumerator();

                // With no addresses at all, no packet is sent and an empty result is returned.
                if (Addresses.MoveNext())
                {
                    var chainStarted = false;
                    // Starts the send chain with the first address that can be sent; each failed
                    // address is logged and skipped after a 200 ms pause.
                    do
                    {
                        try
                        {
                            IPEndPoint ep = new IPEndPoint(Addresses.Current, Port);

                            SnmpDiscoveryRequest request = new SnmpDiscoveryRequest(ep, Version, Community);
                            // Created right before the first send; SendCallback uses it on every
                            // later send.
                            _packetSendTime = new Stopwatch();
                            _packetSendTime.Start();
                            Socket.BeginSend(request.Bytes, request.Bytes.Length, ep, SendCallback, request);
                            chainStarted = true;
                            DiscoveryResult.BytesSent += request.Bytes.Length;
                            break;
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Error in first send", ex);
                            Log.Debug("Discover send sleep for 200 ms");
                            Thread.Sleep(200);
                        }
                    } while (Addresses.MoveNext());

                    // With no send chain, nothing else ends the wait below.
                    if (!chainStarted)
                    {
                        SendingComplete = true;
                    }

                    // Keeps retrying every 200 ms until one BeginReceive is queued;
                    // ReceiveCallback then keeps itself going.
                    while (true)
                    {
                        try
                        {
                            Log.Debug("Discover starting first BeginReceive");
                            Socket.BeginReceive(ReceiveCallback, null);
                            break;
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Error in first receive", ex);
                            Log.Debug("Discover receive sleep for 200 ms");
                            Thread.Sleep(200);
                        }
                    }

                    // The only point where cancellation interrupts Discover; the finally block
                    // still closes the socket and clears IsRunning.
                    while (!SendingComplete)
                    {
                        Cancellation.ThrowIfCancellationRequested();
                        Log.Debug("Discover general sleep for 100 ms");
                        Thread.Sleep(100);
                    }

                    Log.Info($"Send complete, socket {Socket.GetHashCode()}, this {this.GetHashCode()}");

                    // After a cancelled run the extra wait for late replies is skipped.
                    if (!Cancellation.IsCancellationRequested)
                    {
                        Log.Debug($"Discover - Wait for timeouts, sleep {this.ReceiveTimeout.TotalMilliseconds}");
                        Thread.Sleep(ReceiveTimeout);
                    }
                }
                else
                    SendingComplete = true;

                return DiscoveryResult;

            }
            finally
            {
                try
                {
                    // Closing the socket ends the pending receive with ObjectDisposedException,
                    // which ReceiveCallback handles by ending its chain.
                    Log.Info($"Closing socket {Socket.GetHashCode()}, this {this.GetHashCode()}");
                    Socket.Close();
                }
                catch (Exception ex)
                {
                    Log.Error("Error closing socket", ex);
                }
                IsRunning = false;
            }
        }

        /// <summary>
        /// Default factory, and the one BlockingDiscoverer.Factory creates; being nested, it can
        /// call the protected constructor.
        /// </summary>
        public class AsyncDiscovererFactory : BlockingDiscovererFactory
        {
            public override BlockingDiscoverer Create(VersionCode version, string community, int port, TimeSpan packetDelay)
            {
                return new BlockingAsyncDiscoverer(version, community, port, packetDelay);
            }
        }
    }
}
