/*
 * Configures an IBR ride-through analysis whose calculations run in a separate Python adapter, and
 * defines the event record that holds its results. Every property marked as a connection-string
 * parameter and given an ambient value is read by reflection when the base class starts. It is
 * written into a Settings table under that ambient name, with its value as invariant-culture text,
 * and published to the Python side. Measurement keys are sent as their signal IDs, and arrays of
 * keys are joined by semicolons. PythonDataProxyBase forwards the measurements, receives the
 * results and may launch the Python process.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Gemstone.ComponentModel.DataAnnotations;
using Gemstone.Data.Model;
using Gemstone.Timeseries;
using Gemstone.Timeseries.Adapters;
using WaveApps;

// ReSharper disable DoubleSpaceOperator

// Ignore Spelling: subcriber

namespace IBRAnalysisDataProxyAdapter;

/// <summary>
/// Holds no state beyond its settings. Their values are read only at Start, so a change made after
/// Start reaches the Python side only after the next Start.
/// </summary>
public class IBRAnalysisDataProxyAdapter : PythonDataProxyBase
{
    #region [ Properties ]

    /// <summary>
    /// Gets or sets the measurement window in s used to summarize received measurements
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines measurement window size, in whole seconds, for data grouping"), DefaultValue(5), AmbientValue("measurement_windowsize")]
    [Label("Measurement Window Size (s)")]
    public double MeasurementWindowSize {
        get;
        set;
    }
    
    [ConnectionStringParameter]
    [Description("Defines the number of samples per second for the data in the stream"), DefaultValue(3000), AmbientValue("samplespersecond")]
    [Label("Samples Per Second")]
    public int SamplesPerSecond {
        get;
        set;
    }
    
    /// <summary>
    /// LagTime and LeadTime are doubles, so sub-second values pass through. Invariant-culture text
    /// drops trailing zeros, so 0.5 is published as "0.5" and the default 2.0 as "2".
    /// </summary>
    [ConnectionStringParameter]
    [Description("Defines the lag time, in seconds, for data grouping (can be sub-second)"), DefaultValue(2.0D), AmbientValue("lagtime")]
    [Label("Lag Time (s)")]
    public double LagTime {
        get;
        set;
    }
    
    [ConnectionStringParameter]
    [Description("Defines the lead time, in seconds, for data grouping (can be sub-second)"), DefaultValue(2.0D), AmbientValue("leadtime")]
    [Label("Lead Time (s)")]
    public double LeadTime {
        get;
        set;
    }
    
    [ConnectionStringParameter]
    [Description("Defines flag that determines if the data proxy should display a summary of received measurements every few seconds"), DefaultValue(false), AmbientValue("display_measurementsummary")]
    [Label("Display Measurement Summary")]
    public bool DisplayMeasurementSummary {
        get;
        set;
    }
    
    /// <summary>
    /// Convert.ToString yields the enum member name, so the default reaches Python as "IEEE2800",
    /// not "0".
    /// </summary>
    [Description("Ride through standard against which compliance is being verified")]
    [ConnectionStringParameter]
    [DefaultValue(RideThroughStandards.IEEE2800), AmbientValue("ride_through_STD")]
    [Label("Ride Through Standard")]
    public RideThroughStandards RTStd {
        get;
        set;
    }
    
    [ConnectionStringParameter]
    [Description("Window length or PMU Calculation (in s)"), DefaultValue(1.0), AmbientValue("PMU_windw_sec")]
    [Label("PMU Window length (s)")]
    public double WndwSize {
        get;
        set;
    }
    
    [ConnectionStringParameter]
    [Description("Sampling rate used for PMU Calculation (in samples per second)"), DefaultValue(30.0D), AmbientValue("FsPMU")]
    [Label("PMU Sampling frequency")]
    public double FsPMU {
        get;
        set;
    }

    [Description("The nominal LN Voltage of the IBR used for normalization")]
    [ConnectionStringParameter]
    [DefaultValue(360.0), AmbientValue("baseKV_LN")]
    [Label("IBR Base Voltage (LN)")]
    public double BaseKV {
        get;
        set;
    }
    
    [ConnectionStringParameter]
    [Description("Threshold for trip detection in active power in p.u."), DefaultValue(0.15), AmbientValue("trip_threshold")]
    [Label("Trip Detection Threshold (p.u.)")]
    public double TripDetectionThreshold {
        get;
        set;
    }
    
    /// <summary>
    /// When this is left unset its value is null, which falls to the last switch arm and is
    /// published as an empty string. When set, only its SignalID is sent.
    /// </summary>
    [ConnectionStringParameter(IgnoreWhenParsing = true)]
    [Description("Defines the measurement for the nuisance trip alarm"), AmbientValue("event_signalid")]
    [Label("Nuisance Trip Alarm Measurement")]
    public MeasurementKey GartezaNuisanceTrip {
        get;
        set;
    }
    
    /// <summary>
    /// Keys are published as their signal IDs joined by semicolons, so three keys become
    /// "id1;id2;id3" in the order they are held.
    /// </summary>
    [ConnectionStringParameter(IgnoreWhenParsing = true)]
    [Description("Defines the measurement for the point on Wave Data."), AmbientValue("pow_measurements")]
    [Label("Point on Wave Measurements")]
    [Range(1, 6)]
    public MeasurementKey[] PointOnWaveMeasurements {
        get;
        set;
    }
    
    [ConnectionStringParameter(IgnoreWhenParsing = true)]
    [Description("Defines the measurement for the PMU Data."), AmbientValue("pmu_measurements")]
    [Label("PMU Measurements")]
    [Range(1, 20)]
    public MeasurementKey[] PMUMeasurements {
        get;
        set;
    }

    #endregion

    #region [ Methods ]

    /// <summary>
    /// Adds nothing to the base Initialize, which builds the publisher and subscriber and may
    /// launch Python. Settings changed here still reach Python because they are read later, at
    /// Start.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
    }
    #endregion
}

/// <summary>
/// IEEE2800 is the only member and has the value 0, so it is also what an unset RTStd holds.
/// </summary>
public enum RideThroughStandards {
    IEEE2800 = 0,
}

/// <summary>
    /// Represents an event type used to record detection of a nuisance trip by an IBR in historian.
    /// </summary>
    [EventType("IBRNuisanceTripDetection")]
    [UIResource("IBRAnalysisDataProxyAdapter", ".UI.main.js")]
    [UIResource("IBRAnalysisDataProxyAdapter", ".UI.chunk.js")]
    public class IBRNuisanceTripDetection  : IEventType
    {
        #region [ Properties ]
        /// <summary>
        /// Text fields of the recorded event, which stay null until they are assigned.
        /// </summary>
        public string? IBRStatus {
            get;
            set;
        }        

        public string? ComplianceDetermination {
            get;
            set;
        }
        
        public string? StandardUsedInComplianceDetermination {
            get;
            set;
        }        
        
        public double[] RMSVoltageRideThroughRegionsInStandard {
            get;
            set;
        } 
        
        public double[] MinimumRideThroughTimeForRMSVoltageRegionsInStandard {
            get;
            set;
        }  
 
        /// <summary>
        /// One array of durations for each of phases A, B and C, beside the region and minimum-time
        /// arrays taken from the standard.
        /// </summary>
        public double[] TimeDurationInRMSVoltageRideThroughRegionsPhsA {
            get;
            set;
        }  
        
        public double[] TimeDurationInRMSVoltageRideThroughRegionsPhsB {
            get;
            set;
        }  
        
        public double[] TimeDurationInRMSVoltageRideThroughRegionsPhsC {
            get;
            set;
        } 
 
        public double[] FrequencyRideThroughRegionsInStandard {
            get;
            set;
        }  
        
        public double[] MinimumRideThroughTimeForFrequencyRegionsInStandard {
            get;
            set;
        } 
        
        public double[] TimeDurationInFrequencyRideThroughRegions {
            get;
            set;
        } 
 
        /// <summary>
        /// Jagged, so each inner array is its own row and the rows may differ in length.
        /// </summary>
        public double[][] LatLong {
            get;
            set;
        }
        
        #endregion
    }
