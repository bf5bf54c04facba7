using System;

namespace DeviceCloud.Domain.Attributes
{
    // When an entity's POCO is returned from the AddOrEdit() method, it will be compared to the original entity in the database.
    // Any differences will be cataloged and inserted into the EntityChangeLog to denote specific changes.  These attributes are
    // used in that process.

    // IdComparable:  Lists may have different custom serialization/comparison rules.  This attribute is used to denote a List
    // that should be compared on the basis of Ids instead of POCO equality.

    // OneToOneComparable:  This attribute is used to allow 1:1 Redis list correspondence when the order of the lists is not important.

    // ComparableSubmodel:  A property that is a POCO on an entity will be compared and any difference logged as an EntityChange.

    // Skippable:  Lists that are marked with Skippable are entirely ignored as a part of the comparison process.

    // Masked:  This attribute is used to mask sensitive properties.

    public class IdComparableAttribute : Attribute
    { }

    /// <summary>
    /// None of these declare AttributeUsage, so each can go on any target, once per member, and is
    /// inherited.
    /// </summary>
    public class OneToOneComparableAttribute : Attribute
    { }

    public class ComparableSubmodelAttribute : Attribute
    { }

    /// <summary>
    /// Skippable also marks properties that are not lists, such as the ViewModelBase audit fields
    /// and UserVm.PasswordHash.
    /// </summary>
    public class SkippableAttribute : Attribute
    { }

    public class MaskedAttribute : Attribute
    { }

    public class FlowUnitAttribute : Attribute
    { }

    public class TubeSizeAttribute : Attribute
    { }

    public class DeviceModelNameAttribute : Attribute
    { }

}
