// Stand-in for Gemstone's MessageLevel (no registry serves Gemstone).
namespace Gemstone.Diagnostics;

/// <summary>
/// Defines the level of a status message.
/// </summary>
public enum MessageLevel
{
    /// <summary>An informational message.</summary>
    Info
}
