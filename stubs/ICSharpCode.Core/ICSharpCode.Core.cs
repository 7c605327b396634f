/*
 * Stand-in for the workbench host's core library (ICSharpCode.Core), holding only the members that
 * the plug-in calls: the menu command base class, add-in entries (codons) with their properties,
 * the permission condition interface, the property service and the string parser, and the host's
 * part of starting a plug-in: reading its .addin file, evaluating the conditions of its menu items
 * and running their commands. The property service has no stored settings and the parser has no
 * tag values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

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

        /// <summary>The names of the conditions that enclose the entry in its .addin file.</summary>
        public List<string> Conditions { get; } = new List<string>();
    }

    /// <summary>
    /// A plug-in as the host reads it from its .addin file: the assemblies that Runtime/Import
    /// names, the condition evaluators they register, and the MenuItem entries of every Path,
    /// each with the names of the Condition elements around it.
    /// </summary>
    public class AddIn
    {
        private readonly List<Assembly> assemblies = new List<Assembly>();
        private readonly Dictionary<string, IConditionPermission> evaluators = new Dictionary<string, IConditionPermission>();

        public List<Codon> MenuItems { get; } = new List<Codon>();

        /// <summary>Reads the file; the assemblies are loaded from the file's folder.</summary>
        public static AddIn Load(string fileName)
        {
            var addIn = new AddIn();
            var document = new XmlDocument();
            document.Load(fileName);
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            foreach (XmlElement import in document.SelectNodes("/AddIn/Runtime/Import"))
            {
                var assembly = Assembly.LoadFrom(Path.Combine(folder, import.GetAttribute("assembly")));
                addIn.assemblies.Add(assembly);
                foreach (XmlElement evaluator in import.SelectNodes("ConditionEvaluator"))
                {
                    addIn.evaluators[evaluator.GetAttribute("name")] = (IConditionPermission)Activator.CreateInstance(assembly.GetType(evaluator.GetAttribute("class"), true));
                }
            }
            foreach (XmlElement item in document.SelectNodes("/AddIn/Path//MenuItem"))
            {
                var properties = new Properties();
                foreach (XmlAttribute attribute in item.Attributes)
                {
                    properties[attribute.Name] = attribute.Value;
                }
                var codon = new Codon(properties);
                for (var parent = item.ParentNode as XmlElement; parent != null && parent.Name == "Condition"; parent = parent.ParentNode as XmlElement)
                {
                    codon.Conditions.Add(parent.GetAttribute("name"));
                }
                addIn.MenuItems.Add(codon);
            }
            return addIn;
        }

        /// <summary>True when every condition around the entry grants it; an unknown condition grants nothing.</summary>
        public bool IsVisible(Codon codon)
        {
            IConditionPermission evaluator;
            return codon.Conditions.All(name => evaluators.TryGetValue(name, out evaluator) && evaluator.HasPermission(codon));
        }

        /// <summary>
        /// Creates the entry's command from its class name and calls Run, as a click on the menu
        /// item does; an entry that its conditions hide is refused.
        /// </summary>
        public AbstractMenuCommand RunCommand(Codon codon)
        {
            if (!IsVisible(codon))
            {
                throw new UnauthorizedAccessException("The menu item " + codon.Properties["id"] + " is not permitted.");
            }
            var type = assemblies.Select(assembly => assembly.GetType(codon.Properties["class"])).First(item => item != null);
            var command = (AbstractMenuCommand)Activator.CreateInstance(type);
            command.Run();
            return command;
        }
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
