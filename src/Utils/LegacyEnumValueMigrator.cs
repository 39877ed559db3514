/*
 * Maps between an enum's members and the legacy names attached to them through
 * LegacyNameAttribute. The constructor walks every enum value once and fills three dictionaries.
 * The first maps a lowercase member name to its member. The second maps a normalised legacy name
 * to the first member claiming it. The third maps a member to the trimmed legacy names it lists.
 * GetFromName checks legacy names before member names, and GetLegacyNames returns a member's
 * stored list. The attribute takes one comma-separated string, and a member may carry it more than
 * once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Calrevel.PelvoLor.Utils
{
    /// <summary>
    /// Class to convert old CDN2 media set names to new media set types
    /// </summary>
    public class LegacyEnumValueMigrator<T> where T : struct, IConvertible
    {
        private readonly Dictionary<string, T> _legacyToNewMapper;
        private readonly Dictionary<T, List<string>> _newToLegacyMapper;
        private readonly Dictionary<string, T> _newToNewMapper;

        public LegacyEnumValueMigrator()
        {

            _legacyToNewMapper = new Dictionary<string, T>();
            _newToLegacyMapper = new Dictionary<T, List<string>>();
            _newToNewMapper = new Dictionary<string, T>();

            // Values arrive in Enum.GetValues order, which sorts by underlying value. That order
            // decides which member wins a shared legacy name. Two member names that lower-case to
            // the same text make Add throw.
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                var normalisedName = NormaliseName(value);
                _newToNewMapper.Add(normalisedName, value);

                // The attributes are looked up by member name, so the reflection step finds the
                // same member that ToString names.
                var legacyNameAttributes = GetLegacyNameAttributes(value.ToString(CultureInfo.InvariantCulture));
                if (legacyNameAttributes.Any())
                {
                    List<string> legacyNames = null;
                    if (!_newToLegacyMapper.TryGetValue(value, out legacyNames))
                    {
                        legacyNames = new List<string>();
                        _newToLegacyMapper.Add(value, legacyNames);
                    }
                    foreach (var attribute in legacyNameAttributes)
                    {
                        // Empty items from doubled or trailing commas are skipped. A
                        // whitespace-only item is not empty, but it normalises to "" and is
                        // dropped by the check below.
                        var attributeList = attribute.LegacyNames.Split(",".ToCharArray());
                        foreach (var attributeItem in attributeList)
                        {
                            if (!string.IsNullOrEmpty(attributeItem))
                            {
                                // Trimmed and lower-cased. For example, an attribute "Poster, One
                                // Sheet" registers "poster" and "one sheet".
                                var normalisedMediaSetName = NormaliseName(attributeItem);

                                if (!string.IsNullOrEmpty(normalisedMediaSetName))
                                {
                                    //NOTE: first mediaType wins. Make sure list of LegacyNameAttributes are added to MediaTypes in the order you require
                                    if (!_legacyToNewMapper.ContainsKey(normalisedMediaSetName))
                                    {
                                        _legacyToNewMapper.Add(normalisedMediaSetName, value);
                                    }


                                    // Every legacy name is recorded for its member with its
                                    // original case, even one that lost the lookup to an earlier
                                    // member. The reverse list can therefore name legacy names
                                    // that GetFromName resolves elsewhere.
                                    legacyNames.Add(attributeItem.Trim());
                                }
                            }
                        }
                    }
                }
            }
        }

        public List<string> GetLegacyNames(T mediaType)
        {
            List<string> legacyNames;
            // When the member has legacy names, the dictionary's own list is returned, so changes
            // to it alter later results. Otherwise each call gets a new empty list.
            if (!_newToLegacyMapper.TryGetValue(mediaType, out legacyNames)) return new List<string>();
            return legacyNames;
        }

        public T? GetFromName(string name)
        {
            // Trim is called on name, so the name must not be null. Matching ignores case and
            // outer spaces, so " POSTER " finds the same entry as "poster".
            var normalisedLegacyName = NormaliseName(name);
            T mediaType;
            if (!_legacyToNewMapper.TryGetValue(normalisedLegacyName, out mediaType))
            {
                //if no match from legacy attributes check if name is an exact match of media type name. For example for people who still use the now obsolete trailergen
                if (!_newToNewMapper.TryGetValue(normalisedLegacyName, out mediaType))

                    return null;
            }


            return mediaType;
        }




        private List<LegacyNameAttribute> GetLegacyNameAttributes(string enumValue)
        {
            // GetMember can return several members with one name; the first is used. A missing
            // member yields an empty list.
            var memberInfo = typeof(T).GetMember(enumValue).FirstOrDefault();
            var legacyNameAttributes = new List<LegacyNameAttribute>();
            if (memberInfo == null)
            {
                return legacyNameAttributes;
            }
            // Passing false means only attributes declared on the member itself are read.
            var attributes = memberInfo.GetCustomAttributes(typeof(LegacyNameAttribute), false).ToList();
            foreach (var attribute in attributes)
                legacyNameAttributes.Add((LegacyNameAttribute)attribute);
            return legacyNameAttributes;
        }

        private string NormaliseName(string mediaType)
        {
            return mediaType.Trim().ToLowerInvariant();
        }

        private string NormaliseName(T mediaType)
        {
            // Member names contain no spaces, so this form lower-cases without trimming.
            return mediaType.ToString().ToLowerInvariant();
        }
    }

    /// <summary>
    /// Takes all of a member's legacy names as one comma-separated string, which the migrator
    /// splits.
    /// </summary>
    public class LegacyNameAttribute : Attribute
    {
        private readonly string _legacyNames;

        // This is a positional argument
        public LegacyNameAttribute(string legacyNames)
        {
            _legacyNames = legacyNames;
        }

        public string LegacyNames { get { return _legacyNames; } }
    }
}
