using System;

namespace Brarenix.DraneVel.Utilities.Serialization
{
    /// <summary>Whether a collection's items are serialized.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializeBaseCollection : Attribute
    {
        public bool Serialize { get; set; }
    }

    /// <summary>Whether a class's base class is serialized.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializeBaseClass : Attribute
    {
        public bool Serialize { get; set; }
    }

    /// <summary>Which members of a class are serialized.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializeMembers : Attribute
    {
        public MemberTypes SerializeMemberLevel { get; set; }
    }

    /// <summary>Whether one field or property is serialized.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializeMember : Attribute
    {
        public bool Serialize { get; set; }
    }
}
