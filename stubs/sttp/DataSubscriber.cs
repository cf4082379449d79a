// Stand-in for sttp's DataSubscriber (no registry serves sttp): subscribes over TCP on this machine to a publisher that
// sends newline-delimited text, as the DataPublisher stand-in does.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Gemstone.Diagnostics;
using Gemstone.Timeseries;
using Gemstone.Timeseries.Adapters;

namespace sttp;

/// <summary>
/// Subscribes to the publisher at the "server=host:port" of its connection string and hands on what it receives.
/// </summary>
public class DataSubscriber : FacileActionAdapterBase
{
    private CancellationTokenSource m_cancellation;

    /// <summary>Starts connecting to the publisher, retrying until it is up.</summary>
    public override void Start()
    {
        m_cancellation = new CancellationTokenSource();
        _ = ReceiveAsync(m_cancellation.Token);
    }

    /// <summary>Disconnects from the publisher.</summary>
    public override void Stop() => m_cancellation?.Cancel();

    private async Task ReceiveAsync(CancellationToken cancellationToken)
    {
        string server = Settings["server"];
        int separator = server.LastIndexOf(':');
        TcpClient client = null;

        try
        {
            while (true)
            {
                client = new TcpClient();

                try
                {
                    await client.ConnectAsync(server[..separator], int.Parse(server[(separator + 1)..]), cancellationToken);
                    break;
                }
                catch (SocketException)
                {
                    client.Dispose();
                    await Task.Delay(250, cancellationToken);
                }
            }

            using StreamReader reader = new(client.GetStream());

            // The first line is the publisher's metadata, sent once the publisher has taken this subscriber on
            await reader.ReadLineAsync(cancellationToken);
            OnStatusMessage(MessageLevel.Info, $"Connected to publisher at {server}");

            while (await reader.ReadLineAsync(cancellationToken) is { } line)
            {
                string[] fields = line.Split(' ');

                OnNewMeasurements([new Measurement
                {
                    Key = ParseInputMeasurementKeys(DataSource, false, fields[0]).FirstOrDefault() ?? new MeasurementKey(Guid.Parse(fields[0]), "", 0),
                    Timestamp = long.Parse(fields[1]),
                    Value = double.Parse(fields[2], CultureInfo.InvariantCulture)
                }]);
            }
        }
        catch (Exception ex) when (ex is OperationCanceledException or IOException)
        {
            // Stopped, or the publisher went away
        }
        finally
        {
            client?.Dispose();
        }
    }
}
