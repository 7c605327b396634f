/*
 * Stand-in for the ISFIT library, holding only the members that the plug-in calls: helpers that
 * copy property values between objects, add a range of items to a collection, and check phone
 * numbers and e-mail addresses.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ISFIT.Common
{
    public static class CommonFunction
    {
        /// <summary>
        /// Copies every readable and writable public property of source onto target, where the
        /// target has a writable property of the same name and type.
        /// </summary>
        public static void CopyPropertyValue(object source, object target)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (var property in source.GetType().GetProperties())
            {
                var targetProperty = target.GetType().GetProperty(property.Name);
                if (property.CanRead && targetProperty != null && targetProperty.CanWrite
                    && targetProperty.PropertyType == property.PropertyType)
                {
                    targetProperty.SetValue(target, property.GetValue(source, null), null);
                }
            }
        }

        /// <summary>Adds the items in order; a null item list adds nothing.</summary>
        public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                target.Add(item);
            }
        }

        /// <summary>True for 7 to 15 digits, optionally after a leading plus sign.</summary>
        public static bool IsPhone(string phone)
        {
            return phone != null && Regex.IsMatch(phone, @"^\+?\d{7,15}$");
        }

        /// <summary>True for one @ with text before it and a dotted domain after it.</summary>
        public static bool IsEmail(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}

namespace ISFIT.Common.Config.Model
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}
