using Gemstone.Data.Model;
using Gemstone.Timeseries.Adapters;

namespace IBRAnalysisDataProxyAdapter;

/// <summary>
/// Defines the IBRNuisanceTripDetection event model.
/// </summary>
[EventType("IBRNuisanceTripDetection")]
[UIResource(nameof(IBRAnalysisDataProxyAdapter), ".UI.main.js")]
[UIResource(nameof(IBRAnalysisDataProxyAdapter), ".UI.chunk.js")]
public class IBRNuisanceTripDetection : IEventType
{
    /// <summary>
    /// Gets or sets the status of the IBR.
    /// </summary>
    public string? IBRStatus { get; set; }

    /// <summary>
    /// Gets or sets the compliance determination.
    /// </summary>
    public string? ComplianceDetermination { get; set; }

    /// <summary>
    /// Gets or sets the standard used in the compliance determination.
    /// </summary>
    public string? StandardUsedInComplianceDetermination { get; set; }

    /// <summary>
    /// Gets or sets the RMS voltage ride-through regions defined in the standard.
    /// </summary>
    public double[]? RMSVoltageRideThroughRegionsInStandard { get; set; }

    /// <summary>
    /// Gets or sets the minimum ride-through time for RMS voltage regions in the standard.
    /// </summary>
    public double[]? MinimumRideThroughTimeForRMSVoltageRegionsInStandard { get; set; }

    /// <summary>
    /// Gets or sets the time duration for phase A in RMS voltage ride-through regions.
    /// </summary>
    public double[]? TimeDurationInRMSVoltageRideThroughRegionsPhsA { get; set; }

    /// <summary>
    /// Gets or sets the time duration for phase B in RMS voltage ride-through regions.
    /// </summary>
    public double[]? TimeDurationInRMSVoltageRideThroughRegionsPhsB { get; set; }

    /// <summary>
    /// Gets or sets the time duration for phase C in RMS voltage ride-through regions.
    /// </summary>
    public double[]? TimeDurationInRMSVoltageRideThroughRegionsPhsC { get; set; }

    /// <summary>
    /// Gets or sets the frequency ride-through regions defined in the standard.
    /// </summary>
    public double[]? FrequencyRideThroughRegionsInStandard { get; set; }

    /// <summary>
    /// Gets or sets the minimum ride-through time for frequency regions in the standard.
    /// </summary>
    public double[]? MinimumRideThroughTimeForFrequencyRegionsInStandard { get; set; }

    /// <summary>
    /// Gets or sets the time duration in frequency ride-through regions.
    /// </summary>
    public double[]? TimeDurationInFrequencyRideThroughRegions { get; set; }

    /// <summary>
    /// Gets or sets the latitude and longitude of the IBR.
    /// </summary>
    public double[][]? LatLong { get; set; }
}
