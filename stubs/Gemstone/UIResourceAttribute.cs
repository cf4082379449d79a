// Stand-in for Gemstone's UIResourceAttribute (no registry serves Gemstone): names a resource that the host's
// user interface loads for a model.
using System;

namespace Gemstone.Data.Model;

/// <summary>
/// Names a resource, embedded in an assembly, that the user interface loads for a model.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class UIResourceAttribute(string assemblyName, string resourceID) : Attribute
{
    /// <summary>Gets the name of the assembly that embeds the resource.</summary>
    public string AssemblyName => assemblyName;

    /// <summary>Gets the resource's name in that assembly, after the assembly name.</summary>
    public string ResourceID => resourceID;
}
