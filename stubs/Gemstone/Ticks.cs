// Stand-in for Gemstone's Ticks (no registry serves Gemstone): a timestamp in 100-ns ticks.
namespace Gemstone;

/// <summary>
/// Represents a timestamp as a number of 100-nanosecond ticks.
/// </summary>
public readonly struct Ticks(long value)
{
    private readonly long m_value = value;

    /// <summary>Converts ticks to a tick count.</summary>
    public static implicit operator long(Ticks ticks) => ticks.m_value;

    /// <summary>Converts a tick count to ticks.</summary>
    public static implicit operator Ticks(long value) => new(value);
}
