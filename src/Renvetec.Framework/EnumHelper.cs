/*
 * Converts objects to enum values. It first looks them up in a lazily built, per-type
 * name-to-value dictionary and falls back to Enum.Parse; parse failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Framework;

namespace Renvetec.Framework
{
    public static class EnumHelper
    {
        public static T To<T>(this Object enumValue)
        {
            Type enumType;
            try
            {
                // "{0:F}" yields an enum's name and leaves a string unchanged. An int 3 formats as
                // "3.00", misses the dictionary, and is then parsed from "3" below.
                return EnumHelper<T>.Dictionary[string.Format("{0:F}", enumValue)];
            }
            catch (Exception)
            {
                enumType = typeof(T);
            }

            try
            {
                return (T)Enum.Parse(enumType, enumValue.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().Error("Enum.Parse(...) failed to find '" + enumValue + "' for type " + enumType.FullName + " too", ex);
                throw;
            }
        }
    }

    public static class EnumHelper<T>
    {
        private static readonly object Lock = new object();

        private static Dictionary<string, T> _colorDictionary;

        public static Dictionary<string, T> Dictionary
        {
            get
            {
                lock (Lock)
                {
                    // The dictionary is built once per enum type while holding the lock. Its keys
                    // are each value's ToString name, so lookups are case-sensitive.
                    if (_colorDictionary == null)
                    {
                        _colorDictionary = new Dictionary<string, T>();
                        var enums = Enum.GetValues(typeof(T)).OfType<T>();
                        foreach (var item in enums)
                        {
                            _colorDictionary.Add(item.ToString(), item);
                        }
                    }

                    return _colorDictionary;
                }
            }
        }
    }
}
