using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading;
using Gemstone;
using Gemstone.ComponentModel.DataAnnotations;
using Gemstone.Diagnostics;
using Gemstone.Timeseries;
using Gemstone.Timeseries.Adapters;
using sttp;

// Ignore Spelling: localhost, totactivepower, totreactivepower

namespace WaveApps;

/// <summary>
/// Abstract base for adapters that exchange data with an external Python calculation process. Its
/// settings name the host and Python endpoints and how that process is launched.
/// </summary>
public abstract class PythonDataProxyBase : FacileActionAdapterBase
{
    #region [ Members ]

    private ProxyDataPublisher m_publisher;
    private ProxyDataSubscriber m_subscriber;
    private Process m_pythonProcess;
    private long m_forwarded;
    private long m_received;

    #endregion

    #region [ Properties ]

    /// <summary>
    /// Gets or sets <see cref="DataSet"/> based data source available to this <see cref="PythonDataProxyBase"/>.
    /// </summary>
    public override DataSet DataSource
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets primary keys of input measurements the <see cref="PythonDataProxyBase"/> expects.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override MeasurementKey[] InputMeasurementKeys
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets output measurements that the <see cref="PythonDataProxyBase"/> will produce, if any.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override IMeasurement[] OutputMeasurements
    {
        get
        {
            // Always null, so the base adapter sees no output measurements from this type.
            return null;
        }
        // The value is discarded, so an outputMeasurements entry in the connection string never
        // becomes measurements here.
        set
        {
            //Do not parse connectionString key.
        }
    }

    /// <summary>
    /// Gets or sets the publishing port for the adapter.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines the unique host adapter publisher port")]
    [DefaultValue((ushort)65510)]
    [Label("Host Adapter Publisher Port")]
    [Range(1, 65535)]
    public ushort HostAdapterPublisherPort
    {
        // Range allows 1 through 65535, so zero is never accepted. The default of 65510 differs
        // from the Python publisher default of 65515.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the URI where the Python calculation adapters are running.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines the server on which the Python Adapter is running")]
    [DefaultValue("host.docker.internal")]
    [Label("Python Adapter remote Server")]
    public string PythonCalcServer
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the publishing port for the adapter.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines the unique Python calculation adapter publisher port")]
    [DefaultValue((ushort)65515)]
    [Label("Python Publisher Port")]
    [Range(1, 65535)]
    public ushort PythonCalcPublisherPort
    {
        // The default of 65515 is distinct from the host publisher default of 65510.
        get;
        set;
    }

    /// <summary>
    /// Gets of sets flag used to determine if the the Python calculation adapters should be launched when this host adapter is initialized.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines flag that determines if Python calculation adapter will be automatically launched when host adapter is initialized.")]
    [DefaultValue(false)]
    [Label("Auto-Launch Python Adapter")]
    public bool AutoLaunchPythonAdapter
    {
        get;
        set;
    }

    /// <summary>
    /// Gets of sets the launch command used to launch the Python calculation adapter.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines command line that will launch Python calculation adapter. Ensure absolute file path to main Python file is defined.")]
    [DefaultValue("python -OO -X no_debug_ranges --disable-gil main.py localhost {HostAdapterPublisherPort} {PythonCalcPublisherPort}")]
    [Label("Python Launch Command")]
    public string PythonLaunchCommand
    {
        // The default command puts the two ports in the order host publisher first, then Python
        // publisher. The brace placeholders name those two properties. The main.py path must be
        // absolute, as the description says.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the flag that determines weather route-calculation latency logging is enabled.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines flag that enables logging of route-calculation latency for diagnostic purposes. " +
                 "Adds a small per-batch cost to QueueMeasurementsForProcessing - leave disabled in production hot paths (e.g., point-on-wave streaming).")]
    [DefaultValue(false)]
    [Label("Log Route Calculation Latency")]
    public bool LogRouteCalculationLatency
    {
        // Off by default because, per its description, each batch passed to
        // QueueMeasurementsForProcessing pays an extra cost when this is on.
        get;
        set;
    }

    /// <inheritdoc />
    public override bool SupportsTemporalProcessing => true;

    /// <summary>
    /// Gets the status of the <see cref="PythonDataProxyBase"/>: the base's and the proxy's own.
    /// </summary>
    public override string Status
    {
        get
        {
            StringBuilder status = new(base.Status);
            status.AppendLine($"  Host adapter publisher port: {HostAdapterPublisherPort}");
            status.AppendLine($"   Python calculation server: {PythonCalcServer}:{PythonCalcPublisherPort}");
            status.AppendLine($"     Launched Python process: {(m_pythonProcess is null ? "none" : $"PID {m_pythonProcess.Id}")}");
            status.AppendLine($"      Measurements forwarded: {Interlocked.Read(ref m_forwarded)}");
            status.AppendLine($"       Measurements received: {Interlocked.Read(ref m_received)}");
            return status.ToString();
        }
    }
    #endregion

    #region [ Methods ]

    /// <summary>
    /// Releases the publisher and the subscriber, and ends a launched Python process.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_publisher?.Dispose();
            m_subscriber?.Dispose();
            m_pythonProcess?.Kill(true);
            m_pythonProcess?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Initializes the <see cref="PythonDataProxyBase"/>: its settings, its publisher to the Python side, its
    /// subscriber to the Python calculation and, when asked for, the Python process.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        m_publisher = new ProxyDataPublisher { ConnectionString = $"port={HostAdapterPublisherPort}" };
        m_publisher.StatusMessage += (_, message) => OnStatusMessage(MessageLevel.Info, message);

        m_subscriber = new ProxyDataSubscriber { ConnectionString = $"server={PythonCalcServer}:{PythonCalcPublisherPort}", DataSource = DataSource };
        m_subscriber.StatusMessage += (_, message) => OnStatusMessage(MessageLevel.Info, message);
        m_subscriber.NewMeasurements += (_, measurements) =>
        {
            Interlocked.Add(ref m_received, measurements.Count);
            OnNewMeasurements(measurements);
        };

        if (!AutoLaunchPythonAdapter)
            return;

        string[] command = PythonLaunchCommand
            .Replace("{HostAdapterPublisherPort}", $"{HostAdapterPublisherPort}")
            .Replace("{PythonCalcPublisherPort}", $"{PythonCalcPublisherPort}")
            .Split(' ', StringSplitOptions.RemoveEmptyEntries);

        m_pythonProcess = Process.Start(command[0], command[1..]);
        OnStatusMessage(MessageLevel.Info, $"Launched Python calculation adapter: {string.Join(' ', command)}");
    }

    /// <summary>
    /// Starts the publisher, with the settings as they stand once a derived adapter has initialized, and the subscriber.
    /// </summary>
    public override void Start()
    {
        base.Start();
        m_publisher.DataSource = GetPythonSettings();
        m_publisher.Start();
        m_subscriber.Start();
    }

    /// <summary>
    /// Stops the publisher and the subscriber.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        m_publisher?.Stop();
        m_subscriber?.Stop();
    }

    /// <summary>
    /// Gets a one-line status of the measurements forwarded and received, cut to <paramref name="maxLength"/>.
    /// </summary>
    public override string GetShortStatus(int maxLength)
    {
        string status = $"Forwarded {Interlocked.Read(ref m_forwarded)} measurements to Python, received {Interlocked.Read(ref m_received)}";
        return status[..Math.Min(maxLength, status.Length)];
    }

    /// <summary>
    /// Hands the measurements to the publisher that the Python side subscribes to.
    /// </summary>
    public override void QueueMeasurementsForProcessing(IEnumerable<IMeasurement> measurements)
    {
        IMeasurement[] batch = measurements.ToArray();
        m_publisher.QueueMeasurementsForProcessing(batch);
        Interlocked.Add(ref m_forwarded, batch.Length);

        if (LogRouteCalculationLatency && batch.Length > 0)
            OnStatusMessage(MessageLevel.Info, $"Routed {batch.Length} measurements to Python, latency {new TimeSpan(DateTime.UtcNow.Ticks - batch.Max(measurement => (long)measurement.Timestamp)).TotalMilliseconds:0.###} ms");
    }

    // One table of the settings that carry an alternate name for the Python side, by that name, their values as text.
    private DataSet GetPythonSettings()
    {
        DataTable settings = new("Settings");
        settings.Columns.Add("Name");
        settings.Columns.Add("Value");

        foreach (PropertyInfo property in GetType().GetProperties())
        {
            if (property.GetCustomAttribute<ConnectionStringParameterAttribute>() is null || property.GetCustomAttribute<AmbientValueAttribute>()?.Value is not string name)
                continue;

            settings.Rows.Add(name, property.GetValue(this) switch
            {
                MeasurementKey key => key.SignalID.ToString(),
                MeasurementKey[] keys => string.Join(";", keys.Select(key => key.SignalID)),
                var value => Convert.ToString(value, CultureInfo.InvariantCulture)
            });
        }

        DataSet dataSet = new();
        dataSet.Tables.Add(settings);
        return dataSet;
    }

    #endregion

    #region [ Proxy Data Publisher/Subscriber ]

    /// <summary>
    /// DataSource is a plain auto-property, so this instance keeps whatever data set is assigned to
    /// it.
    /// </summary>
    private class ProxyDataPublisher : DataPublisher
    {
        public override DataSet DataSource 
        { 
            get; 
            set; 
        }
    }

    /// <summary>
    /// DataSource is a plain auto-property here too, holding only what is assigned.
    /// </summary>
    private class ProxyDataSubscriber : DataSubscriber
    {
        public override DataSet DataSource
        {
            get;
            set;
        }
    }

    #endregion
}
