/*
 * Parses a string into an enum value without throwing. Every failure returns false and leaves
 * enumValue as default(T).
 */
using System;

namespace Calrevel.PelvoLor.Utils
{
    public class LanguageExtensions
    {
        public static bool EnumTryParse<T>(string value, out T enumValue) where T : struct, IConvertible
        {
            var enumType = typeof(T);
			if (!typeof(T).IsEnum)
			{
				enumValue = default(T);
				return false;	
			}
            if (string.IsNullOrEmpty(value))
            {
                enumValue = default(T);
                return false;
            }
            // Enum.IsDefined with a string matches member names exactly and is case-sensitive. For
            // CdnInstance, "Cinema" parses but "cinema" and "1" return false.
            if (!Enum.IsDefined(enumType, value))
            {
                enumValue = default(T);
                return false;
            }

            enumValue = (T)Enum.Parse(enumType, value);

            return true;
        }
    }
}
