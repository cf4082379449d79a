// Stand-in for Gemstone's LabelAttribute (no registry serves Gemstone): the label a user interface shows for a setting.
using System;

namespace Gemstone.ComponentModel.DataAnnotations;

/// <summary>
/// Defines the label that a user interface shows for a setting.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class LabelAttribute : Attribute
{
    /// <summary>Creates a label attribute.</summary>
    public LabelAttribute(string label)
    {
    }
}
