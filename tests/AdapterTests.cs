/*
 * Tests the adapter against a DataSet read from a stub XML file. They cover how settings, defaults
 * and measurement expressions are parsed from the connection string, a round trip of measurements
 * through a launched Python stub over local ports, status logging of latency per batch, and the
 * embedded UI resources. Each test builds its own adapter through CreateAdapter, so no state is
 * shared between tests.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Gemstone.Data.Model;
using Gemstone.Timeseries;
using Xunit;

namespace IBRAnalysisDataProxyAdapter.Tests;

public class AdapterTests
{
    /// <summary>
    /// Shared by three tests and combines three input forms: a point tag, a FILTER expression and a
    /// key list holding a signal ID; the assertions show they resolve to IBR:6 and IBR:1 to IBR:5.
    /// </summary>
    private const string Measurements = "GartezaNuisanceTrip=IBR1-NUISANCE-TRIP; PointOnWaveMeasurements={FILTER ActiveMeasurements WHERE PointTag LIKE 'IBR1-POW-%'}; PMUMeasurements={IBR:4; a1e1b2c3-0000-4000-8000-000000000005}";

    /// <summary>
    /// Walks up from the test binary directory until the relative path exists; the loop has no
    /// other exit.
    /// </summary>
    private static string RepositoryFile(string path)
    {
        string directory = AppContext.BaseDirectory;

        while (!File.Exists(Path.Combine(directory, path)))
            directory = Path.GetDirectoryName(directory)!;

        return Path.Combine(directory, path);
    }

    private static IBRAnalysisDataProxyAdapter CreateAdapter(string connectionString)
    {
        DataSet dataSource = new();
        // The DataSource must hold the ActiveMeasurements table before Initialize runs, or tags
        // and filter expressions cannot be resolved.
        dataSource.ReadXml(RepositoryFile("stubs/Host/ActiveMeasurements.xml"));
        return new IBRAnalysisDataProxyAdapter { ConnectionString = connectionString, DataSource = dataSource };
    }

    [Fact]
    public void InitializeTakesSettingsDefaultsAndMeasurements()
    {
        using IBRAnalysisDataProxyAdapter adapter = CreateAdapter($"tripDetectionThreshold=0.2; RTStd=ieee2800; HostAdapterPublisherPort=47100; PythonLaunchCommand={{python3 main.py a=b; {{HostAdapterPublisherPort}}}}; {Measurements}");
        adapter.Initialize();

        Assert.Equal((0.2, RideThroughStandards.IEEE2800, (ushort)47100, "python3 main.py a=b; {HostAdapterPublisherPort}"), (adapter.TripDetectionThreshold, adapter.RTStd, adapter.HostAdapterPublisherPort, adapter.PythonLaunchCommand));
        // These are the values the adapter falls back to when the connection string leaves a
        // setting out.
        Assert.Equal((5.0, 3000, (ushort)65515, false), (adapter.MeasurementWindowSize, adapter.SamplesPerSecond, adapter.PythonCalcPublisherPort, adapter.AutoLaunchPythonAdapter));
        Assert.Equal("IBR:6", adapter.GartezaNuisanceTrip.ToString());
        Assert.Equal(["IBR:1", "IBR:2", "IBR:3", "IBR:4", "IBR:5"], adapter.InputMeasurementKeys.Select(key => key.ToString()));

        using IBRAnalysisDataProxyAdapter unresolved = CreateAdapter("GartezaNuisanceTrip=NO-SUCH-TAG");
        // A point tag that matches no row makes Initialize throw rather than leave the key unset.
        Assert.Equal("GartezaNuisanceTrip not defined", Assert.Throws<InvalidOperationException>(unresolved.Initialize).Message);
    }

    [Fact]
    public void MeasurementsMakeTheRoundTripThroughPython()
    {
        using IBRAnalysisDataProxyAdapter adapter = CreateAdapter($"AutoLaunchPythonAdapter=true; PythonCalcServer=localhost; HostAdapterPublisherPort=47110; PythonCalcPublisherPort=47111; PythonLaunchCommand={{python3 {RepositoryFile("stubs/python/main.py")} localhost {{HostAdapterPublisherPort}} {{PythonCalcPublisherPort}}}}; {Measurements}");
        using ManualResetEventSlim connected = new();
        ConcurrentQueue<IMeasurement> received = new();
        // Connection is detected only by the prefix of a status message, so no measurements are
        // sent before the subscriber reports it.
        adapter.StatusMessage += (_, message) => { if (message.StartsWith("Connected to publisher")) connected.Set(); };
        adapter.NewMeasurements += (_, measurements) => measurements.ToList().ForEach(received.Enqueue);

        adapter.Initialize();
        adapter.Start();
        Assert.True(connected.Wait(TimeSpan.FromSeconds(30)));

        // The values 0.25 and 1.25 are distinct per key, so the echoed measurements can be matched
        // to the ones sent.
        IMeasurement[] sent = adapter.InputMeasurementKeys.Take(2).Select((key, index) => new Measurement { Key = key, Timestamp = DateTime.UtcNow.Ticks, Value = index + 0.25 }).ToArray<IMeasurement>();
        adapter.QueueMeasurementsForProcessing(sent);

        Assert.True(SpinWait.SpinUntil(() => received.Count == sent.Length, TimeSpan.FromSeconds(10)));
        // The comparison is ordered, so the returned measurements must also keep the order they
        // were sent in.
        Assert.Equal(sent.Select(measurement => (measurement.Key, measurement.Value)), received.Select(measurement => (measurement.Key, measurement.Value)));
        Assert.Equal("Forwarded 2 measurements to Python, received 2", adapter.GetShortStatus(80));
    }

    [Fact]
    public void LatencyIsLoggedPerBatchOnlyWhenEnabled()
    {
        using IBRAnalysisDataProxyAdapter adapter = CreateAdapter($"LogRouteCalculationLatency=true; {Measurements}");
        int messages = 0;
        adapter.StatusMessage += (_, _) => messages++;
        adapter.Initialize();
        IMeasurement[] batch = [new Measurement { Key = adapter.GartezaNuisanceTrip, Timestamp = DateTime.UtcNow.Ticks }];

        // With logging on, each queued batch raises exactly one status message, so two calls give
        // a count of 2.
        adapter.QueueMeasurementsForProcessing(batch);
        adapter.QueueMeasurementsForProcessing(batch);
        Assert.Equal(2, messages);

        adapter.LogRouteCalculationLatency = false;
        // Clearing the property takes effect at once, with no new Initialize, and the count stays
        // at 2.
        adapter.QueueMeasurementsForProcessing(batch);
        Assert.Equal(2, messages);
    }

    [Fact]
    public void AssemblyHoldsTheEventTypeUIResources()
    {
        UIResourceAttribute[] resources = typeof(IBRNuisanceTripDetection).GetCustomAttributes<UIResourceAttribute>().ToArray();

        Assert.Equal(2, resources.Length);
        // Each manifest stream name is the assembly name followed directly by the resource ID.
        Assert.All(resources, resource => Assert.NotNull(Assembly.Load(resource.AssemblyName).GetManifestResourceStream(resource.AssemblyName + resource.ResourceID)));
    }
}
