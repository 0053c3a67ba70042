using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Brarenix.DraneVel.Utilities.Serialization
{
/// <summary>
/// Represents a serializer
/// </summary>
public class Serializer<T> where T : class, new()
{
    #region construccion destruccion
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="settings">Serializer settings for use in the serialization and deserialization process</param>
    public Serializer(SerializerSettings settings)
    {
        Settings = settings;
        Assemblies = new List<string>();
        Types = new List<string>();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public Serializer() : this(new SerializerSettings())
    {
    }
    #endregion

    #region Miembros
    private SerializerSettings m_Settings;
    private List<string> m_Assemblies;
    private List<string> m_Types;
    #endregion

    #region Properties

    /// <summary>
    /// Serializer settings for use in the serialization and 
    /// deserialization process
    /// </summary>
    public SerializerSettings Settings
    {
        get { return m_Settings; }
        protected set { m_Settings = value; }
    }

    /// <summary>
    /// List of assemblies to deserialize
    /// </summary>
    protected List<string> Assemblies
    {
        get { return m_Assemblies; }
        set { m_Assemblies = value; }
    }

    /// <summary>
    /// List of types to deserialize
    /// </summary>
    protected List<string> Types
    {
        get { return m_Types; }
        set { m_Types = value; }
    }
    #endregion

    #region Serialization

    /// <summary>
    /// Serializes an object
    /// </summary>
    /// <param name="toSerialize">Object to serialize</param>
    /// <returns>string representation of the serialized data</returns>
    public string Serialize(T toSerialize)
    {
        System.Globalization.CultureInfo myCurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        try
        {
            Type t = toSerialize.GetType();
            SerializingElement parent = new SerializingElement(MakeXMLCompliant(t.Name));
            SerializeObject(parent, toSerialize, t);
            SerializeTypes(parent);
            return parent.ToString();
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = myCurrentCulture;
        }
    }

    /// <summary>
    /// This method serializes the actual object structure
    /// </summary>
    /// <param name="parent">SerializingElement to add this object's serialization to</param>
    /// <param name="toSerialize">Object to serialize</param>
    /// <param name="t">Reflected type</param>
    protected void SerializeObject(SerializingElement parent, object toSerialize, Type t)
    {
        AttributeHelper attributeHelper;
        if (!SerializerCache.TypeAttributeCache.TryGetValue(t, out attributeHelper))
        {
            attributeHelper = AttributeHelper.SetAttributes(t.GetCustomAttributes(false));

            SerializerCache.TypeAttributeCache[t] = attributeHelper;
        }

        bool bIsBaseType = t.IsValueType || t.Equals(typeof(string));
        // Items are written once, at the object's own type, not again for each of its base classes
        bool bIsDictionary = toSerialize is IDictionary && t == toSerialize.GetType();
        bool bIsCollection = toSerialize is ICollection && t == toSerialize.GetType();

        // Determine our base collection serialization behavior
        bool bSerializeBaseCollection = Settings.SerializeBaseCollection;
        SerializeBaseCollection sbc = attributeHelper.GetAttribute<SerializeBaseCollection>();
        if (sbc != null)
        {
            bSerializeBaseCollection = sbc.Serialize;
        }

        // Determine our base class serialization behavior
        bool bSerializeBaseClass = Settings.SerializeBaseClass;
        SerializeBaseClass sBase = attributeHelper.GetAttribute<SerializeBaseClass>();
        if (sBase != null)
        {
            bSerializeBaseClass = sBase.Serialize;
        }

        // If we are serializing the base type (not System.Object), 
        // and this type is a reference type,
        // attempt to serialize it
        if (bSerializeBaseClass && t.IsValueType == false && t.BaseType != null)
        {
            SerializingElement baseEl = new SerializingElement(MakeXMLCompliant(t.Name) + ".Base");
            SerializeObject(baseEl, toSerialize, t.BaseType);
            if (!baseEl.IsEmpty)
            {
                parent.Add(baseEl);
            }
        }

        if (bIsBaseType == true)
        {
            string val = EncodeNonValidXMLCharacters(toSerialize.ToString());
            if (val.Length != 0)
            {
                if (!toSerialize.ToString().Equals(val))
                {
                    parent.Add(new SerializingAttribute("decode", "y"));
                }

                parent.Add(val);
            }
            return;
        }

        if (bIsDictionary && bSerializeBaseCollection)
        {
            if ((toSerialize as System.Collections.IDictionary).Count != 0)
            {
                foreach (DictionaryEntry de in toSerialize as IDictionary)
                {
                    SerializingElement item = new SerializingElement("item");

                    SerializingElement keyItem = new SerializingElement("key");
                    SerializeListObject(keyItem, de.Key);
                    item.Add(keyItem);

                    SerializingElement valueItem = new SerializingElement("value");
                    SerializeListObject(valueItem, de.Value);
                    item.Add(valueItem);
                    parent.Add(item);
                }
            }
        }
        else if (bIsCollection && bSerializeBaseCollection)
        {
            if ((toSerialize as System.Collections.ICollection).Count != 0)
            {
                foreach (object o in toSerialize as ICollection)
                {
                    SerializingElement item = new SerializingElement("item");
                    SerializeListObject(item, o);
                    parent.Add(item);
                } 
            }
        }

        MemberTypes correctMemberType =
             bIsCollection || bIsDictionary ? Settings.CollectionMemberFlags : Settings.MemberFlags;

        // Now apply any instance based attributes
        SerializeMembers sm = attributeHelper.GetAttribute<SerializeMembers>();
        if (sm != null)
        {
            correctMemberType = sm.SerializeMemberLevel;
        }

        bool bSerializeFields = (
            correctMemberType & MemberTypes.Fields) == MemberTypes.Fields;
        bool bSerializeProperties = (
        correctMemberType & MemberTypes.Properties) == MemberTypes.Properties;

        SerializeFields(parent, toSerialize, t, bSerializeFields);
        SerializeProperties(parent, toSerialize, t, bSerializeProperties);
    }

    /// <summary>
    /// this method serializes a single item in a collection
    /// </summary>
    /// <param name="item">SerializingElement</param>
    /// <param name="listItem">single item in collection</param>
    protected void SerializeListObject(SerializingElement item, object listItem)
    {
        // Sometimes the collection-element isn't of the same
        // type as what we've written, so to be safe we'll 
        // store the type for each individual list element
        // in the collection. A null item is written without a type, and read back as null
        if (listItem == null)
        {
            return;
        }
        SerializeType(item, listItem.GetType());

        // Go ahead and serialize the item
        SerializeObject(item, listItem, listItem.GetType());
    }

    /// <summary>
    /// This method serializes all properties of an object. At the time of this method call,
    /// we are guaranteed that t is NOT a dictionary type or a collection type
    /// </summary>
    /// <param name="parent">SerializingElement element to add children to</param>
    /// <param name="toSerialize">Object to serialize</param>
    /// <param name="t">Type of the object</param>
    /// <param name="bSerializeProperties">Whether or not we should serialize properties</param>
    protected void SerializeProperties(SerializingElement parent, object toSerialize, Type t, bool bSerializeProperties)
    {
        IEnumerable<PropertyInfo> allProperties;
        if (!SerializerCache.PropertiesCache.TryGetValue(t, out allProperties))
        {
            allProperties = t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty).Cast<PropertyInfo>()
                             .Where(pi => PropertyCaller.IsSerializable(pi));

            SerializerCache.PropertiesCache[t] = allProperties;
        }

        foreach (PropertyInfo pi in allProperties)
        {
            AttributeHelper attributeHelper;
            if (!SerializerCache.PropertyAttributeCache.TryGetValue(pi, out attributeHelper))
            {
                attributeHelper = AttributeHelper.SetAttributes(pi.GetCustomAttributes(false));

                SerializerCache.PropertyAttributeCache[pi] = attributeHelper;
            }

            bool bSerializeCurrentProperty = bSerializeProperties;
            SerializeMember serializedMemberAttribute = attributeHelper.GetAttribute<SerializeMember>();
            if (serializedMemberAttribute != null)
            {
                // Has the [SerializeMember] been set?
                bSerializeCurrentProperty = serializedMemberAttribute.Serialize;
            }

            if (bSerializeCurrentProperty == true)
            {
                // We name the XML elements according to the property name (more readable)
                SerializingElement serializingElement = new SerializingElement(MakeXMLCompliant(pi.Name));

                object propval = null;

                    propval = PropertyCaller.CreateGetMethod(pi).Invoke(toSerialize);

                if (propval != null)
                {
                    if (pi.PropertyType == typeof(SerializingElement))
                    {
                        serializingElement.Add(propval as SerializingElement);
                    }
                    else
                    {
                        //Type of the actual item might not really be the same
                        //as the type listed in propertyInfo.PropertyType
                        //so we store the actual type too
                        if (!propval.GetType().Equals(pi.PropertyType))
                        {
                            SerializeType(serializingElement, propval.GetType());
                        }

                        SerializeObject(serializingElement, propval, propval.GetType());
                    }

                    parent.Add(serializingElement);
                }
            }
        }
    }

    /// <summary>
    /// This method serializes all fields of an object
    /// </summary>
    /// <param name="parent">SerializingElement element to add children to</param>
    /// <param name="toSerialize">Object to serialize</param>
    /// <param name="t">Type of the object</param>
    /// <param name="bSerializeFields">Whether or not we should serialize properties</param>
    protected void SerializeFields(SerializingElement parent, object toSerialize, Type t, bool bSerializeFields)
    {
        IEnumerable<EventInfo> events = t.GetEvents(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField).Cast<EventInfo>().Select(ei => ei);

        List<string> eventNames = new List<string>();
        foreach (EventInfo ei in events)
        {
            eventNames.Add(ei.Name);
        }

        foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField)

            //Skip the backing fields of events
                                      .Cast<FieldInfo>().Where(fi => !eventNames.Contains(fi.Name)))
        {
            AttributeHelper attributeHelper;
            if (!SerializerCache.FieldAttributeCache.TryGetValue(fi, out attributeHelper))
            {
                attributeHelper = AttributeHelper.SetAttributes(fi.GetCustomAttributes(false));

                SerializerCache.FieldAttributeCache[fi] = attributeHelper;
            }

            bool bSerializeCurrentField = bSerializeFields;

            SerializeMember serializedMemberAttribute = attributeHelper.GetAttribute<SerializeMember>();
            if (serializedMemberAttribute != null)
            {
                // Has the [SerializeMember] been set?
                bSerializeCurrentField = serializedMemberAttribute.Serialize;
            }

            if (bSerializeCurrentField == true)
            {
                // We name the XML elements according to the field name (more readable)
                SerializingElement item = new SerializingElement(MakeXMLCompliant(fi.Name));

                // This retrieves the actual value from the current object
                object val = fi.GetValue(toSerialize);

                if (val != null)
                {
                    //Type of the actual item might not really be the same
                    //as the type listed in fieldinfo.FieldType
                    //so we store the actual type too
                    if (!val.GetType().Equals(fi.FieldType))
                    {
                        SerializeType(item, val.GetType());
                    }

                    SerializeObject(item, val, val.GetType());

                    // If the value of this field was an actual embedded class, the serializingElement
                    // will indeed contain children. Otherwise, if the element's value contains
                    // a value, add it
                    if ((!item.IsEmpty) || (item.Value != null && item.Value.Length != 0))
                    {
                        parent.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// This serializes a Dictionary
    /// </summary>
    /// <param name="parent">Parent element to add children to</param>
    /// <param name="toSerialize">Dictionary to serialize</param>
    protected void SerializeDictionary(SerializingElement parent, object toSerialize)
    {
        foreach (DictionaryEntry de in toSerialize as IDictionary)
        {
            SerializingElement item = new SerializingElement("item");

            // Write the key
            SerializingElement keyItem = new SerializingElement("key");
            SerializeObject(keyItem, de.Key, de.Key.GetType());
            item.Add(keyItem);

            // Write the value
            SerializingElement valueItem = new SerializingElement("value");
            SerializeObject(valueItem, de.Value, de.Value.GetType());
            item.Add(valueItem);

            parent.Add(item);
        }
    }

    /// <summary>
    /// This serializes an object which implements System.Collections.Generic.ICollection
    /// interface. It does NOT support System.Collections.Generic.Dictionary or 
    /// classes derived from IDictionary.
    /// </summary>
    /// <param name="parent">Parent element</param>
    /// <param name="toSerialize">Object to serialize</param>
    protected void SerializeCollection(SerializingElement parent, object toSerialize)
    {
        foreach (object o in toSerialize as ICollection)
        {
            SerializingElement item = new SerializingElement("item");

            // Go ahead and serialize the item
            SerializeObject(item, o, o.GetType());
            parent.Add(item);
        }
    }

    /// <summary>
    /// Serializes a type
    /// </summary>
    /// <param name="element">SerializingElement to add the type to</param>
    /// <param name="t">Type to serialize</param>
    protected void SerializeType(SerializingElement element, Type t)
    {
        string assemblyString = t.Assembly.ToString();
        string typeString = t.ToString();

        if (!Assemblies.Contains(assemblyString))
        {
            Assemblies.Add(assemblyString);
        }

        if (!Types.Contains(typeString))
        {
            Types.Add(typeString);
        }

        int nAssemblyIndex = Assemblies.IndexOf(assemblyString);
        int nTypeIndex = Types.IndexOf(typeString);

        element.Add(new SerializingAttribute("a", nAssemblyIndex.ToString()));
        element.Add(new SerializingAttribute("t", nTypeIndex.ToString()));
    }

    /// <summary>
    /// Adds a list of all assemblies and types needed for this serialized output
    /// </summary>
    /// <param name="element">Element to add all types to</param>
    protected void SerializeTypes(SerializingElement element)
    {
        if (Assemblies.Count > 0)
        {
            SerializingElement assemblies = new SerializingElement("assemblies");

            foreach (string assemblyString in Assemblies)
            {
                assemblies.Add(new SerializingElement("assembly", assemblyString));
            }

            element.Add(assemblies);
        }

        if (Types.Count > 0)
        {
            SerializingElement types = new SerializingElement("types");

            foreach (string typeString in Types)
            {
                types.Add(new SerializingElement("type", typeString));
            }

            element.Add(types);
        }
    }
    #endregion

    #region Deserialization

    /// <summary>
    /// Converts from the source type to the destination type
    /// </summary>
    /// <param name="input">Source object</param>
    /// <param name="outputType">Destination type</param>
    /// <returns></returns>
    protected object Convert(object input, Type outputType)
    {
        object val = null;
        TypeConverter outputConverter = TypeDescriptor.GetConverter(outputType);

        try
        {
            val = outputConverter.ConvertFrom(input);
        }
        catch (Exception)
        {
            // If we're a double, it might be a culture issue. Try & replce . & , & try again
            if (outputType.Equals(typeof(double)))
            {
                string s = input.ToString();
                s = s.Replace(",", ".");
                val = outputConverter.ConvertFromString(s);
            }
        }
        return val;
    }

    /// <summary>
    /// Deserializes a data and returns the reconstructed object
    /// </summary>
    /// <param name="s">String of data representation for the object</param>
    /// <returns>Instance of the deserialized object</returns>
    public T Deserialize(string s)
    {
        System.Globalization.CultureInfo myCurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        try
        {
            Type tType = typeof(T);

            SerializingElement parent = new SerializingElement(System.Xml.Linq.XElement.Parse(s));

            DeserializeTypes(parent);
            return (T)DeserializeObject(parent, tType);
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = myCurrentCulture;
        }
    }

    /// <summary>
    /// Recreates an object of type t from a serializing element
    /// </summary>
    /// <param name="element">Element with or with serialization information & data</param>
    /// <param name="t">Type to create and deserialize</param>
    /// <returns>Instance of the newly created type with its state restored, or null if no match</returns>
    protected object DeserializeObject(SerializingElement element, Type t)
    {
        object final = null;
        if (t.IsValueType == true || t.Equals(typeof(string)))
        {
            SerializingAttribute sa = element.Attribute("decode");
            if (sa != null && sa.Value.Equals("y"))
            {
                byte[] b = System.Convert.FromBase64String(element.Value);
                string dec = System.Text.Encoding.UTF8.GetString(b);
                return Convert(dec, t);
            }
            return Convert(element.Value, t);
        }

        if (t.IsArray == true)
        {
            // We're not supporting Arrays...because it won't work with IList objects!            
            throw new NotImplementedException("Arrays not implemented. Arrays won't accept objects.");
        }

        // Retrieve an object's actual type in case it is different from what's given
        Type actualType = DeserializeType(element);
        if (actualType != null)
        {
            if (!t.IsAssignableFrom(actualType))
            {
                throw new Exception(string.Format("Type {0} is not a {1}", actualType, t));
            }
            final = CreateInstance(actualType);
        }
        else
        {
            // Use the type given
            final = CreateInstance(t);
        }

        DeserializeObject(element, final, final.GetType());

        return final;
    }

    /// <summary>
    /// Deserializes the given object (toDeserialize)
    /// </summary>
    /// <param name="element">Element of type SerializingElement containing object information</param>
    /// <param name="toDeserialize">Object to deserialize</param>
    /// <param name="t">Type of object to deserialize</param>
    protected void DeserializeObject(SerializingElement element, object toDeserialize, Type t)
    {
        AttributeHelper attributeHelper;
        if (!SerializerCache.TypeAttributeCache.TryGetValue(t, out attributeHelper))
        {
            attributeHelper = AttributeHelper.SetAttributes(t.GetCustomAttributes(false));

            SerializerCache.TypeAttributeCache[t] = attributeHelper;
        }

        bool bIsBaseType = t.IsValueType || t.Equals(typeof(string));
        bool bIsDictionary = toDeserialize is IDictionary && t == toDeserialize.GetType();
        bool bIsCollection = toDeserialize is ICollection && t == toDeserialize.GetType();

        // Determine our base collection serialization behavior
        bool bSerializeBaseCollection = Settings.SerializeBaseCollection;
        SerializeBaseCollection sbc = attributeHelper.GetAttribute<SerializeBaseCollection>();
        if (sbc != null)
        {
            bSerializeBaseCollection = sbc.Serialize;
        }

        // Determine our base class serialization behavior
        bool bSerializeBaseClass = Settings.SerializeBaseClass;
        SerializeBaseClass sBase = attributeHelper.GetAttribute<SerializeBaseClass>();
        if (sBase != null)
        {
            bSerializeBaseClass = sBase.Serialize;
        }

        if ((t.BaseType != null) && bSerializeBaseClass == true)
        {
            DeserializeBase(element, toDeserialize, t);
        }

        if (bIsDictionary && bSerializeBaseCollection)
        {
            // Keys and values must fit the dictionary's key and value types, where it has them
            Type dictionaryType = t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            Type[] keyValueTypes = dictionaryType != null ? dictionaryType.GetGenericArguments() : new[] { typeof(object), typeof(object) };

            // A key/value pair was stored in a parent called 'item'.
            // Its children are 'key' and 'value'.
            foreach (SerializingElement el in element.Elements("item"))
            {
                SerializingElement keyEl = el.Element("key");
                SerializingElement valueEl = el.Element("value");

                object keyVal = DeserializeListObject(keyEl, keyValueTypes[0]);
                object valueVal = DeserializeListObject(valueEl, keyValueTypes[1]);

                (toDeserialize as IDictionary).Add(keyVal, valueVal);
            }
        }
        else if (bIsCollection && bSerializeBaseCollection)
        {
            // Items must fit the collection's element type, where it has one
            Type enumerableType = t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            Type itemType = enumerableType != null ? enumerableType.GetGenericArguments()[0] : typeof(object);

            foreach (SerializingElement el in element.Elements("item"))
            {
                object o = DeserializeListObject(el, itemType);

                // We cannot add null objects, for obvious reasons
                if (o != null)
                {
                    (toDeserialize as IList).Add(o);
                }
            }
        }

        MemberTypes correctMemberType =
             bIsCollection || bIsDictionary ? Settings.CollectionMemberFlags : Settings.MemberFlags;

        SerializeMembers sm = attributeHelper.GetAttribute<SerializeMembers>();
        if (sm != null)
        {
            correctMemberType = sm.SerializeMemberLevel;
        }

        DeserializeFields(element, toDeserialize, t, (correctMemberType & MemberTypes.Fields) == MemberTypes.Fields);
        DeserializeProperties(element, toDeserialize, t, (correctMemberType & MemberTypes.Properties) == MemberTypes.Properties);
    }

    /// <summary>
    /// Deserializes the base class for an object
    /// </summary>
    /// <param name="parent">SerializingElement parent containing the base class's serialization 
    /// information</param>
    /// <param name="toDeserialize">Object to deserialize</param>
    /// <param name="t">Type of object currently being deserialized</param>
    protected void DeserializeBase(SerializingElement parent, object toDeserialize, Type t)
    {
        try
        {
            SerializingElement baseEl = parent.Element(MakeXMLCompliant(t.Name) + ".Base");
            if (baseEl == null)
            {
                return;
            }
            DeserializeObject(baseEl, toDeserialize, t.BaseType);
        }
        catch (System.Xml.XmlException e)
        {
            System.Console.WriteLine(e.Message);
        }
    }

    /// <summary>
    /// Deserializes a single object in a list
    /// </summary>
    /// <param name="element">SerializingElement to deserialize</param>
    /// <param name="itemType">Type the collection holds; the object's actual type must be assignable to it</param>
    /// <returns>Object deserialized</returns>
    protected object DeserializeListObject(SerializingElement element, Type itemType)
    {
        // Deserialize a list object by acquiring the actual
        // object type and then deserializing that object type
        // and returning the actual created object
        Type t = DeserializeType(element);
        if (t == null)
        {
            return null;
        }
        if (!itemType.IsAssignableFrom(t))
        {
            throw new Exception(string.Format("Type {0} is not a {1}", t, itemType));
        }

        // Go ahead and deserialize the item
        return DeserializeObject(element, t);
    }

    /// <summary>
    /// Deserializes the properties of an object
    /// </summary>
    /// <param name="element">Element representation of the given object</param>
    /// <param name="toDeserialize">Object to deserialize properties of</param>
    /// <param name="t">Type of the object to deserialize</param>
    /// <param name="bDeserializeProperties">Whether or not to deserialize properties</param>
    protected void DeserializeProperties(SerializingElement element, object toDeserialize, Type t, bool bDeserializeProperties)
    {
        IEnumerable<PropertyInfo> allProperties;
        if (!SerializerCache.PropertiesCache.TryGetValue(t, out allProperties))
        {
            allProperties = t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty).Cast<PropertyInfo>()
                             .Where(pi => PropertyCaller.IsSerializable(pi));

            SerializerCache.PropertiesCache[t] = allProperties;
        }

        foreach (PropertyInfo pi in allProperties)
        {
            Type itemType = pi.PropertyType;

            AttributeHelper attributeHelper;
            if (!SerializerCache.PropertyAttributeCache.TryGetValue(pi, out attributeHelper))
            {
                attributeHelper = AttributeHelper.SetAttributes(pi.GetCustomAttributes(false));

                SerializerCache.PropertyAttributeCache[pi] = attributeHelper;
            }

            bool bDeserializeCurrentProperty = bDeserializeProperties;
            SerializeMember serializedMemberAttribute = attributeHelper.GetAttribute<SerializeMember>();
            if (serializedMemberAttribute != null)
            {
                bDeserializeCurrentProperty = serializedMemberAttribute.Serialize;
            }

            if (bDeserializeCurrentProperty && PropertyCaller.IsSerializable(pi))
            {
                // Serialized elements are namespace free (so we
                // incur no namespace issues and make the XML
                // cleaner
                SerializingElement propertyElement = element.Element(MakeXMLCompliant(pi.Name));

                if (propertyElement != null)
                {
                    if (itemType == typeof(SerializingElement))
                    {
                        PropertyCaller.CreateSetMethod(pi).Invoke(toDeserialize, propertyElement);
                    }
                    else
                    {
                        // Load the type 
                        if (propertyElement.Attribute("type") != null)
                        {
                            itemType = Assembly.Load(propertyElement.Attribute("assembly").Value).GetType(propertyElement.Attribute("type").Value);
                            if (!pi.PropertyType.IsAssignableFrom(itemType))
                            {
                                throw new Exception(string.Format("Type {0} is not a {1}", itemType, pi.PropertyType));
                            }
                        }

                        // This calls the actual setter function
                        PropertyCaller.GenericSetter setter = PropertyCaller.CreateSetMethod(pi);
                        object genericParam = DeserializeObject(propertyElement, itemType);

                        setter.Invoke(toDeserialize, genericParam);
                    }
                }
            }
        }
    }

    /// <summary>
    /// This deserializes all the fields of an object
    /// </summary>
    /// <param name="element">Element of type SerializedParentElement containing the object to deserialize</param>
    /// <param name="toDeserialize">Actual object to deserialize</param>
    /// <param name="t">Type of object to deserialize</param>
    /// <param name="bDeserializeFields">Whether or not to deserialize fields</param>
    protected void DeserializeFields(SerializingElement element, object toDeserialize, Type t, bool bDeserializeFields)
    {
        IEnumerable<EventInfo> events = t.GetEvents(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField).Cast<EventInfo>().Select(ei => ei);
        
        List<string> eventNames = new List<string>();
        foreach (EventInfo ei in events)
        {
            eventNames.Add(ei.Name);
        }

        foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField)
            
            //Skip the backing fields of events
                                  .Cast<FieldInfo>().Where(fi => !eventNames.Contains(fi.Name)))
        {
            AttributeHelper attributeHelper;
            if (!SerializerCache.FieldAttributeCache.TryGetValue(fi, out attributeHelper))
            {
                attributeHelper = AttributeHelper.SetAttributes(fi.GetCustomAttributes(false));

                SerializerCache.FieldAttributeCache[fi] = attributeHelper;
            }

            bool bDeserializeCurrentField = bDeserializeFields;
            SerializeMember serializedMemberAttribute = attributeHelper.GetAttribute<SerializeMember>();
            if (serializedMemberAttribute != null)
            {
                bDeserializeCurrentField = serializedMemberAttribute.Serialize;
            }

            SerializingElement fieldElement = bDeserializeCurrentField ? element.Element(MakeXMLCompliant(fi.Name)) : null;
            if (fieldElement != null)
            {
                fi.SetValue(toDeserialize, DeserializeObject(fieldElement, fi.FieldType));
            }
        }
    }

    /// <summary>
    /// Determines the type of an element (which must have t and a attributes)
    /// </summary>
    /// <param name="element">SerializingElement element to check for type</param>
    protected Type DeserializeType(SerializingElement element)
    {
        Type t = null;

        // If a Type was able to be serialized that typename is stored in the element
        // If such a type name could not be found (no serializeType call), we just return null
        SerializingAttribute typeName = element.Attribute("t");

        if (typeName != null)
        {
            SerializingAttribute assemblyString = element.Attribute("a");
            if (assemblyString == null)
            {
                throw new Exception("Type attribute exists with no accompanying Assembly attribute");
            }

            try
            {
                // e.g. Assembly = "mscorlib"
                // e.g. Type = "System.String"

                int nAssemblyIndex = Int32.Parse(assemblyString.Value);
                int nTypeIndex = Int32.Parse(typeName.Value);

                t = Assembly.Load(Assemblies[nAssemblyIndex]).GetType(Types[nTypeIndex]);
            }

            catch (Exception ex)
            {
                throw new Exception(string.Format("Error loading type {0} from assembly {1}", typeName.Value, assemblyString.Value), ex);
            }
        }
        return t;
    }

    /// <summary>
    /// Finds all assemblies and types which are used by this object
    /// </summary>
    /// <param name="element">Element which, through its serialization, stores all the assemblies and types it uses</param>
    protected void DeserializeTypes(SerializingElement element)
    {
        Assemblies.Clear();
        Types.Clear();

        SerializingElement assemblies = element.Element("assemblies");
        SerializingElement types = element.Element("types");

        if (assemblies != null)
        {
            foreach (SerializingElement assemblyElement in assemblies.Elements("assembly"))
            {
                Assemblies.Add(assemblyElement.Value);
            }
        }

        if (types != null)
        {
            foreach (SerializingElement typeElement in types.Elements("type"))
            {
                Types.Add(typeElement.Value);
            }
        }
    }

    /// <summary>
    /// Creates an instance of an object
    /// </summary>
    /// <param name="t">Type to create</param>
    /// <returns>Instance of the created object</returns>
    protected object CreateInstance(Type t)
    {
        return Activator.CreateInstance(t);
    }
    #endregion

    #region Helper Methods

    /// <summary>
    /// Cleans a given string of all invalid XML characters
    /// </summary>
    /// <param name="s">String to clean</param>
    /// <returns>XML compliant string</returns>
    protected string MakeXMLCompliant(string s)
    {
        s = s.Replace('[', '_');
        s = s.Replace(']', '_');
        s = s.Replace('<', '_');
        s = s.Replace('>', '_');
        s = s.Replace('`', '_');
        s = s.Replace('!', '_');
        s = s.Replace('&', '_');
        s = s.Replace('?', '_');
        s = s.Replace("CDATA", "_");
        s = s.Replace('.', '_');

        return s;
    }

    /// <summary>
    /// Ensures the XML string can be embedded properly into an XML-valid one
    /// </summary>
    /// <param name="inS">Potentially invalid XML string</param>
    /// <returns>XML compliant string</returns>
    public string EncodeNonValidXMLCharacters(string inS)
    {
        if (inS == null || inS.Length == 0)
        {
            return "";
        }

        foreach (char c in inS)
        {
            // This doesn't cover all valid XML characters. Specifically, it doesn't handle characters
            // in the UTF-16 Surrogate Pair block of characters. Characters in this block are valid
            // if they appear in the correct sequence, but considering how rare these characters are,
            // most uses of the serializer won't have much use for them.
            // For a list of all invalid XML characters see http://www.w3.org/TR/REC-xml/#charsets
            if ((c == 0x9 ||
                c == 0xA ||
                c == 0xD) == false)
            {
                // Couldn't make it past the condition. Possible invalid character.
                if (0x20 > c || c > 0xD7FF)
                {
                    // Condition check #2
                    if (0xE000 > c || c > 0xFFFD)
                    {
                        // The invalid character has now been found, encode the entire string
                        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(inS));
                    }
                }
            }
        }

        return inS;
    }

    #endregion
}

}
