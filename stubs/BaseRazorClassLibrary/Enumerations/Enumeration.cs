// Stand-in for the portal's shared library: class-based enumerations compared by Name.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

public abstract class Enumeration : IEquatable<Enumeration>
{
    protected Enumeration(string name) => Name = name;

    public string Name { get; }

    public static List<T> GetAll<T>() where T : Enumeration
        => typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
            .Select(field => field.GetValue(null)).OfType<T>().ToList();

    public static T? FromName<T>(string? name) where T : Enumeration
        => string.IsNullOrEmpty(name) ? null : GetAll<T>().SingleOrDefault(item => item.Name == name)
            ?? throw new FormatException($"'{name}' is no {typeof(T).Name}.");

    public override string ToString() => Name;

    public bool Equals(Enumeration? other) => other is not null && other.GetType() == GetType() && other.Name == Name;

    public override bool Equals(object? obj) => Equals(obj as Enumeration);

    public override int GetHashCode() => HashCode.Combine(GetType(), Name);

    public static bool operator ==(Enumeration? left, Enumeration? right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(Enumeration? left, Enumeration? right) => !(left == right);
}

/// <summary>
/// Lets InputSelect bind an enumeration through its option values.
/// </summary>
public class EnumerationTypeConverter<T> : TypeConverter where T : Enumeration
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        => value is string name ? Enumeration.FromName<T>(name) : base.ConvertFrom(context, culture, value);
}

public class EnumerationJsonConverter<T> : JsonConverter<T> where T : Enumeration
{
    public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => Enumeration.FromName<T>(reader.GetString());

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.Name);
}
