/*
 * Reads an enum value from its name.
 */
using System;

namespace Assets.Scripts.Util
{
    public class EnumUtil<T> where T : struct
    {
        public static T Parse(string name)
        {
            return (T)Enum.Parse(typeof(T), name);
        }
    }
}
