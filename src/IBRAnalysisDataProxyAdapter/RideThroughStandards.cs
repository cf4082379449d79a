namespace IBRAnalysisDataProxyAdapter;

/// <summary>
/// Specifies standards used for RMS voltage and frequency ride-through behavior.
/// </summary>
public enum RideThroughStandards
{
    /// <summary>
    /// IEEE 2800-2022 standard for interconnection and interoperability of
    /// inverter-based resources interconnecting with transmission.
    /// </summary>
    IEEE2800 = 0
}
