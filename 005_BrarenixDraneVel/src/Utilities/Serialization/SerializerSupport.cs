using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Brarenix.DraneVel.Utilities.Serialization
{
    /// <summary>
    /// The custom attributes of a type or member, looked up by attribute type.
    /// </summary>
    public class AttributeHelper
    {
        private object[] m_Attributes;

        public static AttributeHelper SetAttributes(object[] customAttributes)
        {
            return new AttributeHelper { m_Attributes = customAttributes };
        }

        public TAttr GetAttribute<TAttr>() where TAttr : class
        {
            return m_Attributes.OfType<TAttr>().FirstOrDefault();
        }
    }

    /// <summary>
    /// Reflection results kept across serializations.
    /// </summary>
    public static class SerializerCache
    {
        public static readonly IDictionary<System.Type, AttributeHelper> TypeAttributeCache = new ConcurrentDictionary<System.Type, AttributeHelper>();
        public static readonly IDictionary<System.Type, IEnumerable<PropertyInfo>> PropertiesCache = new ConcurrentDictionary<System.Type, IEnumerable<PropertyInfo>>();
        public static readonly IDictionary<PropertyInfo, AttributeHelper> PropertyAttributeCache = new ConcurrentDictionary<PropertyInfo, AttributeHelper>();
        public static readonly IDictionary<FieldInfo, AttributeHelper> FieldAttributeCache = new ConcurrentDictionary<FieldInfo, AttributeHelper>();
    }

    /// <summary>
    /// Reads and writes property values.
    /// </summary>
    public static class PropertyCaller
    {
        public delegate object GenericGetter(object target);
        public delegate void GenericSetter(object target, object value);

        /// <summary>A property is serialized when it can be read and written and has no index.</summary>
        public static bool IsSerializable(PropertyInfo pi)
        {
            return pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0;
        }

        public static GenericGetter CreateGetMethod(PropertyInfo pi)
        {
            return target => pi.GetValue(target, null);
        }

        public static GenericSetter CreateSetMethod(PropertyInfo pi)
        {
            return (target, value) => pi.SetValue(target, value, null);
        }
    }
}
