// Stand-in for PetaPoco's IMapper, ConventionMapper, PocoData and PocoColumn (library not
// served): which columns an object's properties map to, and reading/writing their values.
namespace PetaPoco
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    public interface IMapper
    {
        /// <summary>
        /// The column a property maps to, or null to leave the property unmapped.
        /// </summary>
        PocoColumn GetColumn(PropertyInfo property);
    }

    /// <summary>
    /// Maps every public property to the column of the same name.
    /// </summary>
    public class ConventionMapper : IMapper
    {
        public PocoColumn GetColumn(PropertyInfo property)
        {
            return new PocoColumn(property, property.Name, false);
        }
    }

    public class PocoColumn
    {
        public PocoColumn(PropertyInfo property, string columnName, bool resultColumn)
        {
            Property = property;
            ColumnName = columnName;
            ResultColumn = resultColumn;
        }

        internal PropertyInfo Property { get; }

        public string ColumnName { get; }

        /// <summary>
        /// Filled from query results only, never written by insert or update.
        /// </summary>
        public bool ResultColumn { get; }

        public object GetValue(object target)
        {
            return Property.GetValue(target, null);
        }

        internal void SetValue(object target, object value)
        {
            if (Property.CanWrite)
                Property.SetValue(target, ChangeType(value, Property.PropertyType), null);
        }

        /// <summary>
        /// Converts a value read from the database (DBNull for NULL) to the given type.
        /// </summary>
        internal static object ChangeType(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
                return value is string
                    ? Enum.Parse(target, (string)value, true)
                    : Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    public class PocoData
    {
        private PocoData(Dictionary<string, PocoColumn> columns)
        {
            Columns = columns;
        }

        /// <summary>
        /// Mapped columns keyed by column name (exact case); callers may remove entries.
        /// </summary>
        public Dictionary<string, PocoColumn> Columns { get; }

        /// <summary>
        /// Columns of the object's public readable properties, in declaration order. The key name
        /// is taken as the callers give it; the columns come from the object's type alone.
        /// </summary>
        public static PocoData ForObject(object poco, string primaryKeyName, IMapper mapper)
        {
            return ForType(poco.GetType(), mapper);
        }

        internal static PocoData ForType(Type type, IMapper mapper)
        {
            var columns = new Dictionary<string, PocoColumn>();
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                 .Where(e => e.CanRead && e.GetIndexParameters().Length == 0);
            foreach (var property in properties)
            {
                var column = mapper.GetColumn(property);
                if (column != null)
                    columns[column.ColumnName] = column;
            }
            return new PocoData(columns);
        }
    }
}
