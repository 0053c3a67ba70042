/*
 * Wraps one XElement so callers build and read XML through their own types. Elements are made from
 * a name, a name and text, or an existing XElement, and the Add overloads give them children,
 * attributes and text. Lookups return fresh wrappers over nodes of the same tree, or null when
 * nothing matches, so edits made through those wrappers change this element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Brarenix.DraneVel.Utilities.Serialization
{
    /// <summary>
    /// An element of the serialized XML: a thin wrapper over XElement.
    /// </summary>
    public class SerializingElement
    {
        private readonly XElement m_Element;

        public SerializingElement(string name)
        {
            m_Element = new XElement(name);
        }

        public SerializingElement(string name, string value)
        {
            m_Element = new XElement(name, value);
        }

        public SerializingElement(XElement element)
        {
            m_Element = element;
        }

        /// <summary>True when the element holds no child elements.</summary>
        public bool IsEmpty
        {
            // Text and attributes don't count, so an element that holds only a value still reports
            // empty.
            get { return !m_Element.HasElements; }
        }

        public string Value
        {
            get { return m_Element.Value; }
        }

        public void Add(SerializingElement child)
        {
            // LINQ to XML copies a child that already has a parent, so adding the same wrapper
            // twice leaves the first placement where it was.
            m_Element.Add(child.m_Element);
        }

        public void Add(SerializingAttribute attribute)
        {
            // Sets rather than appends, so a second attribute with the same name replaces the
            // first.
            m_Element.SetAttributeValue(attribute.Name, attribute.Value);
        }

        public void Add(string content)
        {
            m_Element.Add(content);
        }

        public SerializingAttribute Attribute(string name)
        {
            XAttribute attribute = m_Element.Attribute(name);
            return attribute == null ? null : new SerializingAttribute(name, attribute.Value);
        }

        public SerializingElement Element(string name)
        {
            XElement child = m_Element.Element(name);
            return child == null ? null : new SerializingElement(child);
        }

        public IEnumerable<SerializingElement> Elements(string name)
        {
            return m_Element.Elements(name).Select(e => new SerializingElement(e));
        }

        public override string ToString()
        {
            return m_Element.ToString();
        }
    }

    public class SerializingAttribute
    {
        public SerializingAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
