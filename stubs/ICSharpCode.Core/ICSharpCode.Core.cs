/*
 * Stand-in for the workbench host's core library (ICSharpCode.Core), holding only the members that
 * the plug-in calls: the menu command base class, add-in entries (codons) with their properties,
 * the permission condition interface, the property service and the string parser. No add-in tree
 * is loaded: the property service has no stored settings and the parser has no tag values.
 */
using System.Collections.Generic;

namespace ICSharpCode.Core
{
    /// <summary>A menu entry's command; the host calls Run when the entry is clicked.</summary>
    public abstract class AbstractMenuCommand
    {
        public abstract void Run();
    }

    /// <summary>The attributes of one add-in entry, by name.</summary>
    public class Properties
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key]
        {
            get { string value; return values.TryGetValue(key, out value) ? value : string.Empty; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }
    }

    /// <summary>One entry of an add-in file, such as a MenuItem or a Pad.</summary>
    public class Codon
    {
        public Codon(Properties properties)
        {
            Properties = properties;
        }

        public Properties Properties { get; private set; }
    }

    /// <summary>Decides whether the current user may see an add-in entry.</summary>
    public interface IConditionPermission
    {
        bool HasPermission(Codon codon);
    }

    /// <summary>The host's settings; the stand-in has none stored, so every key gives its default.</summary>
    public static class PropertyService
    {
        public static T Get<T>(string key, T defaultValue)
        {
            return defaultValue;
        }
    }

    /// <summary>Expands ${...} tags; the stand-in knows no tag values, so text comes back unchanged.</summary>
    public static class StringParser
    {
        public static string Parse(string input)
        {
            return input;
        }
    }
}
