namespace Brarenix.DraneVel.Utilities.Serialization
{
    /// <summary>
    /// Which members Serializer writes and reads. Declared here so that it wins over
    /// System.Reflection.MemberTypes in Serializer.cs.
    /// </summary>
    [System.Flags]
    public enum MemberTypes
    {
        None = 0,
        Fields = 1,
        Properties = 2
    }

    /// <summary>
    /// Settings for Serializer: by default base classes and collection items are serialized, with
    /// the fields and properties of ordinary objects and no members of collections.
    /// </summary>
    public class SerializerSettings
    {
        public bool SerializeBaseCollection { get; set; } = true;
        public bool SerializeBaseClass { get; set; } = true;
        public MemberTypes MemberFlags { get; set; } = MemberTypes.Fields | MemberTypes.Properties;
        public MemberTypes CollectionMemberFlags { get; set; } = MemberTypes.None;
    }
}
