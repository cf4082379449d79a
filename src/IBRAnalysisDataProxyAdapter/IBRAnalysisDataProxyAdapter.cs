/*
 * Configures a Python-backed data proxy for inverter-based resource (IBR) analysis and exposes its
 * windowing, sampling, ride-through standard, base voltage and trip-threshold settings as
 * connection string parameters, each tagged with an ambient value name. The three measurement-key
 * properties are marked to be skipped during normal parameter parsing, so Initialize resolves them
 * itself from the raw Settings against DataSource. The point-on-wave keys, followed by the PMU
 * keys, then become the adapter's input measurements. The nuisance-trip key is resolved but is not
 * added to the inputs.
 */
using Gemstone.ComponentModel.DataAnnotations;
using Gemstone.Data.Model;
using Gemstone.Timeseries;
using Gemstone.Timeseries.Adapters;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using WaveApps;

namespace IBRAnalysisDataProxyAdapter;

/// <summary>
/// Represents a data proxy adapter for IBR analysis.
/// </summary>
public class IBRAnalysisDataProxyAdapter : PythonDataProxyBase
{
    /// <summary>
    /// Gets or sets the measurement window size, in whole seconds, for data grouping.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines measurement window size, in whole seconds, for data grouping")]
    [AmbientValue("measurement_windowsize")]
    [DefaultValue(5)]
    [Label("Measurement Window Size (s)")]
    public double MeasurementWindowSize { get; set; }

    /// <summary>
    /// Gets or sets the number of samples per second.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines the number of samples per second for the data in the stream")]
    [AmbientValue("samplespersecond")]
    [DefaultValue(3000)]
    [Label("Samples Per Second")]
    public int SamplesPerSecond { get; set; }

    /// <summary>
    /// Gets or sets the lag time, in seconds, for data grouping (can be sub-second).
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines the lag time, in seconds, for data grouping (can be sub-second)")]
    [AmbientValue("lagtime")]
    [DefaultValue(2.0D)]
    [Label("Lag Time (s)")]
    public double LagTime { get; set; }

    /// <summary>
    /// Gets or sets the lead time, in seconds, for data grouping (can be sub-second).
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines the lead time, in seconds, for data grouping (can be sub-second)")]
    [AmbientValue("leadtime")]
    [DefaultValue(2.0D)]
    [Label("Lead Time (s)")]
    public double LeadTime { get; set; }

    /// <summary>
    /// Gets or sets flag that determines if the data proxy should display a summary of received measurements every few seconds.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines flag that determines if the data proxy should display a summary of received measurements every few seconds")]
    [AmbientValue("display_measurementsummary")]
    [DefaultValue(false)]
    [Label("Display Measurement Summary")]
    public bool DisplayMeasurementSummary { get; set; }

    /// <summary>
    /// Gets or sets the ride through standard against which compliance is being verified.
    /// </summary>
    [Description("Ride through standard against which compliance is being verified")]
    [ConnectionStringParameter]
    [DefaultValue(RideThroughStandards.IEEE2800)]
    [AmbientValue("ride_through_STD")]
    [Label("Ride Through Standard")]
    public RideThroughStandards RTStd { get; set; }

    /// <summary>
    /// Gets or sets the window length for PMU Calculation (in whole seconds).
    /// </summary>
    [ConnectionStringParameter]
    [Description("Window length or PMU Calculation (in s)")]
    [AmbientValue("PMU_windw_sec")]
    [DefaultValue(1.0D)]
    [Label("PMU Window length (s)")]
    public double WndwSize { get; set; }

    /// <summary>
    /// Gets or sets the sampling rate used for PMU Calculation (in samples per second).
    /// </summary>
    [ConnectionStringParameter]
    [Description("Sampling rate used for PMU Calculation (in samples per second)")]
    [AmbientValue("FsPMU")]
    [DefaultValue(30.0D)]
    [Label("PMU Sampling frequency")]
    public double FsPMU { get; set; }

    /// <summary>
    /// Gets or sets the nominal LN Voltage of the IBR used for normalization.
    /// </summary>
    [Description("The nominal LN Voltage of the IBR used for normalization")]
    [ConnectionStringParameter]
    [DefaultValue(360.0D)]
    [AmbientValue("baseKV_LN")]
    [Label("IBR Base Voltage (LN)")]
    public double BaseKV { get; set; }

    /// <summary>
    /// Gets or sets the threshold for trip detection in active power in p.u.
    /// </summary>
    [ConnectionStringParameter]
    [Description("Threshold for trip detection in active power in p.u.")]
    [DefaultValue(0.15D)]
    [AmbientValue("trip_threshold")]
    [Label("Trip Detection Threshold (p.u.)")]
    public double TripDetectionThreshold { get; set; }

    /// <summary>
    /// Gets or sets the measurement for the nuisance trip alarm.
    /// </summary>
    [ConnectionStringParameter(IgnoreWhenParsing = true)]
    [Description("Defines the measurement for the nuisance trip alarm")]
    [AmbientValue("event_signalid")]
    [Label("Nuisance Trip Alarm Measurement")]
    public MeasurementKey GartezaNuisanceTrip { get; set; }

    /// <summary>
    /// Gets or sets the measurements for the point on Wave Data.
    /// </summary>
    [ConnectionStringParameter(IgnoreWhenParsing = true)]
    [Description("Defines the measurement for the point on Wave Data.")]
    [AmbientValue("pow_measurements")]
    [Label("Point on Wave Measurements")]
    [Range(1, 6)]
    public MeasurementKey[] PointOnWaveMeasurements { get; set; }

    /// <summary>
    /// Gets or sets the measurement for the PMU Data.
    /// </summary>
    [ConnectionStringParameter(IgnoreWhenParsing = true)]
    [Description("Defines the measurement for the PMU Data.")]
    [AmbientValue("pmu_measurements")]
    [Label("PMU Measurements")]
    [Range(1, 20)]
    public MeasurementKey[] PMUMeasurements { get; set; }

    /// <summary>
    /// Initialize IBR Analysis DataProxyAdapter.
    /// </summary>
    public override void Initialize()
    {
        // Runs before the key lookups below, which read the raw Settings because the base class
        // skips the three key properties. If the nuisance-trip setting is present but no key is
        // parsed from it, an InvalidOperationException is thrown; if the setting is absent, that
        // property keeps its current value. An absent array setting leaves its property as it was,
        // and a null array counts as empty when the inputs are built. Concat keeps order and does
        // not remove duplicates, so 3 point-on-wave keys and 6 PMU keys give 9 inputs, with
        // point-on-wave at indexes 0 to 2.
        base.Initialize();

        // Load event signal 
        if (Settings.TryGetValue(nameof(GartezaNuisanceTrip), out string? setting))
            GartezaNuisanceTrip = ParseInputMeasurementKeys(DataSource, false, setting).FirstOrDefault() ?? throw new InvalidOperationException("GartezaNuisanceTrip not defined");

        //load point on waveform signals
        if (Settings.TryGetValue(nameof(PointOnWaveMeasurements), out setting))
            PointOnWaveMeasurements = ParseInputMeasurementKeys(DataSource, false, setting).ToArray();

        //load PMU measurements
        if (Settings.TryGetValue(nameof(PMUMeasurements), out setting))
            PMUMeasurements = ParseInputMeasurementKeys(DataSource, false, setting).ToArray();

         // Set input measurement keys from point on wave and pmu measurements
        InputMeasurementKeys = (PointOnWaveMeasurements ?? []).Concat(PMUMeasurements ?? []).ToArray();
    }
}
