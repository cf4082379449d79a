// Stand-in for Gemstone's measurement types (no registry serves Gemstone).
using System;

namespace Gemstone.Timeseries;

/// <summary>
/// Represents the key of a measurement, made from its signal ID and its "SOURCE:NUMBER" ID.
/// </summary>
public record MeasurementKey(Guid SignalID, string Source, ulong ID)
{
    /// <inheritdoc />
    public override string ToString() => $"{Source}:{ID}";
}

/// <summary>
/// Represents a measurement value at a point in time.
/// </summary>
public interface IMeasurement
{
    /// <summary>Gets the key of the measurement.</summary>
    MeasurementKey Key { get; }

    /// <summary>Gets the timestamp of the measurement.</summary>
    Ticks Timestamp { get; }

    /// <summary>Gets the value of the measurement.</summary>
    double Value { get; }
}

/// <summary>
/// Represents a measurement value at a point in time.
/// </summary>
public class Measurement : IMeasurement
{
    /// <inheritdoc />
    public MeasurementKey Key { get; init; }

    /// <inheritdoc />
    public Ticks Timestamp { get; init; }

    /// <inheritdoc />
    public double Value { get; init; }
}
