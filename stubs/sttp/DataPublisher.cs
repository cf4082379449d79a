// Stand-in for sttp's DataPublisher (no registry serves sttp): publishes over TCP on this machine, in newline-delimited
// text: its data source as one line of XML when a subscriber connects, then "signalID ticks value" per measurement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Gemstone.Diagnostics;
using Gemstone.Timeseries;
using Gemstone.Timeseries.Adapters;

namespace sttp;

/// <summary>
/// Publishes measurements to the subscribers that connect to the port of its connection string ("port=N").
/// </summary>
public class DataPublisher : FacileActionAdapterBase
{
    private readonly List<StreamWriter> m_subscribers = [];
    private TcpListener m_listener;

    /// <summary>Starts listening for subscribers.</summary>
    public override void Start()
    {
        m_listener = new TcpListener(IPAddress.Loopback, int.Parse(Settings["port"]));
        m_listener.Start();
        _ = AcceptSubscribersAsync(m_listener);
    }

    /// <summary>Stops listening and disconnects the subscribers.</summary>
    public override void Stop()
    {
        m_listener?.Stop();

        lock (m_subscribers)
        {
            m_subscribers.ForEach(subscriber => subscriber.Dispose());
            m_subscribers.Clear();
        }
    }

    /// <summary>Sends the measurements to every connected subscriber.</summary>
    public override void QueueMeasurementsForProcessing(IEnumerable<IMeasurement> measurements)
    {
        string lines = string.Concat(measurements.Select(measurement => string.Create(CultureInfo.InvariantCulture, $"{measurement.Key.SignalID} {(long)measurement.Timestamp} {measurement.Value:R}\n")));

        lock (m_subscribers)
            m_subscribers.RemoveAll(subscriber =>
            {
                try
                {
                    subscriber.Write(lines);
                    return false;
                }
                catch (IOException)
                {
                    subscriber.Dispose();
                    return true;
                }
            });
    }

    private async Task AcceptSubscribersAsync(TcpListener listener)
    {
        try
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                StreamWriter subscriber = new(client.GetStream()) { AutoFlush = true };

                lock (m_subscribers)
                {
                    subscriber.Write($"{DataSource.GetXml().ReplaceLineEndings(" ")}\n");
                    m_subscribers.Add(subscriber);
                }

                OnStatusMessage(MessageLevel.Info, $"Subscriber {client.Client.RemoteEndPoint} connected to publisher on port {Settings["port"]}");
            }
        }
        catch (Exception ex) when (ex is SocketException or ObjectDisposedException)
        {
            // The listener was stopped
        }
    }
}
