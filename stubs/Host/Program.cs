// Stand-in for the time-series host service that loads this plug-in, which can't be had here. It does the host's part
// and no more: creates the adapter with a connection string and a data source read from a DataSet XML file, initializes
// and starts it, prints its status messages and what it hands back, and routes "PointTag value" lines of standard input
// to it as measurements timestamped now.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Gemstone.Timeseries;
using Gemstone.Timeseries.Adapters;

DataSet dataSource = new();
dataSource.ReadXml(args[1]);
int routed = 0, received = 0;
using ManualResetEventSlim connected = new();
using IBRAnalysisDataProxyAdapter.IBRAnalysisDataProxyAdapter adapter = new() { ConnectionString = args[0], DataSource = dataSource };

adapter.StatusMessage += (_, message) =>
{
    Console.WriteLine($"[status] {message}");

    if (message.StartsWith("Connected to publisher"))
        connected.Set();
};

adapter.NewMeasurements += (_, measurements) =>
{
    foreach (IMeasurement measurement in measurements)
    {
        string pointTag = dataSource.Tables["ActiveMeasurements"].Select().FirstOrDefault(row => row["SignalID"].ToString() == measurement.Key.SignalID.ToString())?["PointTag"].ToString();
        Console.WriteLine($"[result] {pointTag ?? measurement.Key.ToString()} {measurement.Value.ToString(CultureInfo.InvariantCulture)}");
        Interlocked.Increment(ref received);
    }
};

try
{
    adapter.Initialize();
}
catch (Exception ex)
{
    Console.WriteLine($"Initialize failed: {ex.GetType().Name}: {ex.Message}");
    return 1;
}

adapter.Start();

if (!connected.Wait(TimeSpan.FromSeconds(30)))
    Console.WriteLine("The adapter's subscriber did not connect within 30 seconds");

while (Console.ReadLine() is { } line)
{
    string[] fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

    if (fields.Length != 2)
        continue;

    MeasurementKey key = FacileActionAdapterBase.ParseInputMeasurementKeys(dataSource, false, fields[0]).FirstOrDefault();

    if (key is null)
        Console.WriteLine($"Unknown point tag {fields[0]}: skipped");
    else if (adapter.InputMeasurementKeys is not null && !adapter.InputMeasurementKeys.Contains(key))
        Console.WriteLine($"{fields[0]} is not an input of the adapter: not routed");
    else
    {
        adapter.QueueMeasurementsForProcessing([new Measurement { Key = key, Timestamp = DateTime.UtcNow.Ticks, Value = double.Parse(fields[1], CultureInfo.InvariantCulture) }]);
        Console.WriteLine($"Routed {fields[0]} {fields[1]}");
        routed++;
    }
}

if (!SpinWait.SpinUntil(() => Volatile.Read(ref received) >= routed, TimeSpan.FromSeconds(10)))
    Console.WriteLine($"{received} of {routed} results came back within 10 seconds");

Console.WriteLine(adapter.Status);
return 0;
