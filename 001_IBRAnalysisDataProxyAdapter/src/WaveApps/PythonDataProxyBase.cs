using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq.Expressions;
using Gemstone;
using Gemstone.ComponentModel.DataAnnotations;
using Gemstone.Diagnostics;
using Gemstone.EventHandlerExtensions;
using Gemstone.IO;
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
        get
        {
            // Always null, so the base adapter sees no input measurement keys from this type.
            return null;
        }
        // The value is discarded, so an inputMeasurementKeys entry in the connection string never
        // becomes keys here.
        set
        {
            //Do not parse connectionString key.
        }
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

    public override string Status
    {
        get
        {
            return "     We are literally nothing";
        }
    }
    #endregion

    #region [ Methods ]

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    public override void Initialize()
    {
    }

    public override string GetShortStatus(int maxLength)
    {
        return "yes";
    }

    public override void QueueMeasurementsForProcessing(IEnumerable<IMeasurement> measurements)
    {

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
