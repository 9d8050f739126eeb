/*
 * Receives UDP datagrams on a fixed port on a background thread and hands them to the main thread
 * through a bounded concurrent queue, which consumers drain with TryDequeue. The thread binds the
 * socket itself and loops on a blocking Receive until running is cleared. Shutdown clears the
 * flag, closes the socket to unblock the receive, waits briefly for the thread and empties the
 * queue.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class UDPReceive : MonoBehaviour
{
    public const int PORT = 38998;

    UdpClient udp;
    Thread thread;
    /// <summary>
    /// Marked volatile so the receive thread sees Shutdown's write of false.
    /// </summary>
    volatile bool running;
    readonly ConcurrentQueue<byte[]> queue = new ConcurrentQueue<byte[]>();
    public int maxQueuedPackets = 20000;

    public string lastError = "";
    public long packetsReceived;
    public long packetsDropped;

    public GameManager gameManager;

    void Start()
    {
        running = true;
        thread = new Thread(ThreadMethod);
        thread.IsBackground = true;
        thread.Name = "IxdeviaUDP";
        thread.Start();
    }

    public bool TryDequeue(out byte[] packet)
    {
        return queue.TryDequeue(out packet);
    }

    public int QueuedCount { get { return queue.Count; } }

    void ThreadMethod()
    {
        try
        {
            udp = new UdpClient(PORT);
        }
        catch (Exception e)
        {
            // On a bind failure the reason stays in lastError and the thread ends, so no packet is
            // ever queued.
            lastError = "bind " + PORT + ": " + e.Message;
            running = false;
            return;
        }

        IPEndPoint anyIp = new IPEndPoint(IPAddress.Any, PORT);

        while (running)
        {
            byte[] data;
            try
            {
                data = udp.Receive(ref anyIp);
            }
            catch (SocketException e)
            {
                // Closing the socket in Shutdown makes Receive throw; with running false that ends
                // the loop, otherwise the error is recorded and receiving continues.
                if (!running)
                {
                    break;
                }
                lastError = e.Message;
                continue;
            }
            catch (ObjectDisposedException)
            {
                break;
            }
            catch (Exception e)
            {
                if (!running)
                {
                    break;
                }
                lastError = e.Message;
                continue;
            }

            // Empty datagrams are skipped and are not counted in packetsReceived.
            if (data == null || data.Length == 0)
            {
                continue;
            }

            packetsReceived++;

            // The oldest packets are dropped to make room. With the default limit and 20000
            // queued, one packet is removed, packetsDropped rises by 1, and the new packet keeps
            // the count at 20000.
            while (queue.Count >= maxQueuedPackets)
            {
                if (!queue.TryDequeue(out byte[] _))
                {
                    break;
                }
                packetsDropped++;
            }
            queue.Enqueue(data);
        }

        // Shutdown may have run before the socket was bound and found nothing to close.
        UdpClient client = udp;
        if (client != null)
        {
            client.Close();
        }
    }

    void OnApplicationQuit()
    {
        Shutdown();
    }

    void OnDestroy()
    {
        Shutdown();
    }

    void Shutdown()
    {
        running = false;
        if (udp != null)
        {
            try
            {
                udp.Close();
            }
            catch { }
            udp = null;
        }
        if (thread != null)
        {
            // Waits at most 500 ms for the receive thread before clearing the queue. A second call
            // from OnDestroy after OnApplicationQuit finds udp and thread already null.
            thread.Join(500);
            thread = null;
        }
        while (queue.TryDequeue(out byte[] _)) { }
    }
}
