// Stand-in for Gemstone's action adapter base and its attributes (no registry serves Gemstone): the members that
// this project calls, parsing connection strings and resolving measurement keys for real.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Gemstone.Diagnostics;

namespace Gemstone.Timeseries.Adapters;

/// <summary>
/// Marks a property as a setting that is read from the adapter's connection string.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ConnectionStringParameterAttribute : Attribute
{
    /// <summary>Gets or sets a flag that leaves the setting to the adapter's own parsing.</summary>
    public bool IgnoreWhenParsing { get; set; }
}

/// <summary>
/// Names the type of an event model.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class EventTypeAttribute : Attribute
{
    /// <summary>Creates an event type attribute.</summary>
    public EventTypeAttribute(string name)
    {
    }
}

/// <summary>
/// Marks a class as an event model.
/// </summary>
public interface IEventType;

/// <summary>
/// Represents the base of an action adapter that takes measurements from the host and hands new ones back.
/// </summary>
public abstract class FacileActionAdapterBase : IDisposable
{
    #region [ Events ]

    /// <summary>Raised with a status message of the adapter.</summary>
    public event EventHandler<string> StatusMessage;

    /// <summary>Raised with the measurements that the adapter hands back to the host.</summary>
    public event EventHandler<ICollection<IMeasurement>> NewMeasurements;

    #endregion

    #region [ Properties ]

    /// <summary>Gets or sets the connection string; assigning it fills <see cref="Settings"/>.</summary>
    public string ConnectionString
    {
        get;
        set
        {
            field = value;
            Settings = ParseKeyValuePairs(value);
        }
    }

    /// <summary>Gets the settings of the connection string, with case-insensitive keys.</summary>
    public Dictionary<string, string> Settings { get; private set; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Gets or sets the data source of the adapter.</summary>
    public virtual DataSet DataSource { get; set; }

    /// <summary>Gets or sets the keys of the measurements that the adapter takes; null takes all.</summary>
    public virtual MeasurementKey[] InputMeasurementKeys { get; set; }

    /// <summary>Gets or sets the measurements that the adapter produces.</summary>
    public virtual IMeasurement[] OutputMeasurements { get; set; }

    /// <summary>Gets a flag that tells whether the adapter processes data in time order.</summary>
    public virtual bool SupportsTemporalProcessing => false;

    /// <summary>Gets the status of the adapter.</summary>
    public virtual string Status => $"  Input measurement keys: {(InputMeasurementKeys is null ? "all" : string.Join(";", InputMeasurementKeys.AsEnumerable()))}{Environment.NewLine}";

    #endregion

    #region [ Methods ]

    /// <summary>
    /// Sets each connection string parameter not ignored when parsing from its setting, else from its default value.
    /// </summary>
    public virtual void Initialize()
    {
        foreach (PropertyInfo property in GetType().GetProperties())
        {
            if (property.GetCustomAttribute<ConnectionStringParameterAttribute>() is not { IgnoreWhenParsing: false })
                continue;

            object value = Settings.TryGetValue(property.Name, out string setting) ? setting : property.GetCustomAttribute<DefaultValueAttribute>()?.Value;

            if (value is not null)
                property.SetValue(this, property.PropertyType.IsInstanceOfType(value) ? value : property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, value.ToString(), true) : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Starts the adapter.</summary>
    public virtual void Start()
    {
    }

    /// <summary>Stops the adapter.</summary>
    public virtual void Stop()
    {
    }

    /// <summary>Gets a one-line status of the adapter.</summary>
    public virtual string GetShortStatus(int maxLength) => "";

    /// <summary>Queues measurements routed to the adapter for processing.</summary>
    public virtual void QueueMeasurementsForProcessing(IEnumerable<IMeasurement> measurements)
    {
    }

    /// <summary>Stops and releases the adapter.</summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>Stops the adapter when disposing.</summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            Stop();
    }

    /// <summary>Raises <see cref="StatusMessage"/>.</summary>
    protected void OnStatusMessage(MessageLevel level, string status) => StatusMessage?.Invoke(this, status);

    /// <summary>Raises <see cref="NewMeasurements"/>.</summary>
    protected void OnNewMeasurements(ICollection<IMeasurement> measurements) => NewMeasurements?.Invoke(this, measurements);

    /// <summary>
    /// Resolves a "FILTER table WHERE expression" or a ';' list of measurement keys, point tags or signal IDs against
    /// the data source's measurement table, and returns the keys found.
    /// </summary>
    public static MeasurementKey[] ParseInputMeasurementKeys(DataSet dataSource, bool allowSelect, string value)
    {
        Match filter = Regex.Match(value.Trim(), @"^FILTER\s+(\w+)\s+WHERE\s+(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        DataRow[] rows = filter.Success ?
            dataSource.Tables[filter.Groups[1].Value].Select(filter.Groups[2].Value) :
            value.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .SelectMany(entry => dataSource.Tables["ActiveMeasurements"].Select().Where(row =>
                    new[] { "ID", "PointTag", "SignalID" }.Any(column => string.Equals(row[column].ToString(), entry, StringComparison.OrdinalIgnoreCase))))
                .ToArray();

        return rows.Select(row =>
        {
            string[] id = row["ID"].ToString().Split(':');
            return new MeasurementKey(Guid.Parse(row["SignalID"].ToString()), id[0], ulong.Parse(id[1]));
        }).ToArray();
    }

    private static Dictionary<string, string> ParseKeyValuePairs(string connectionString)
    {
        Dictionary<string, string> settings = new(StringComparer.OrdinalIgnoreCase);
        int depth = 0, start = 0;

        for (int i = 0; i <= connectionString.Length; i++)
        {
            char next = i < connectionString.Length ? connectionString[i] : ';';

            if (next == '{')
                depth++;
            else if (next == '}')
                depth--;
            else if (next == ';' && depth == 0)
            {
                string[] pair = connectionString[start..i].Split('=', 2, StringSplitOptions.TrimEntries);

                if (pair.Length == 2)
                    settings[pair[0]] = pair[1] is ['{', .. string braced, '}'] ? braced : pair[1];

                start = i + 1;
            }
        }

        return settings;
    }

    #endregion
}
