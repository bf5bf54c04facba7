/*
 * Fixed set of accessory kinds, each registering its text name in a shared static lookup as it is
 * built. An explicit string cast then returns the matching instance.
 */
using System;
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public sealed class AccessoryType
  {
    /// <summary>
    /// Must stay above the instances: static initializers run in declared order and each
    /// constructor writes into this map, so moving it below would leave it null.
    /// </summary>
    private static readonly Dictionary<string, AccessoryType> instancesByName =
      new Dictionary<string, AccessoryType>();

    public static readonly AccessoryType SipperPump = new AccessoryType(1, "sipper");
    public static readonly AccessoryType CellChanger6 = new AccessoryType(2, "cell_6");
    public static readonly AccessoryType CellChanger8 = new AccessoryType(3, "cell_8");

    private readonly string _name;
    private readonly int _value;

    private AccessoryType(int value, string name)
    {
      _value = value;
      _name = name;
      instancesByName[name] = this;
    }

    public override string ToString()
    {
      return _name;
    }

    public static explicit operator AccessoryType(string str)
    {
      AccessoryType result;
      // The lookup is case-sensitive, so sipper matches but Sipper throws, as does any name not
      // registered above.
      if (instancesByName.TryGetValue(str, out result)) return result;

      throw new InvalidCastException(str + " is not a valid AccessoryType name");
    }
  }
}
