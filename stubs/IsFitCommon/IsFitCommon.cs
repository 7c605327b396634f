/*
 * Stand-in for the IsFitCommon library, holding only the members that the plug-in calls: text
 * lookup, deep copies, finding plug-in classes by interface, reading and writing entries of XML
 * files, and helpers over the WPF element tree. The stand-in ships no texts: a text key is
 * answered with the key itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml;

namespace IsFitCommon.Common
{
    public static class IsFitLanguageService
    {
        /// <summary>The text for a key; the stand-in has no texts and answers with the key.</summary>
        public static string GetString(string key)
        {
            return key;
        }
    }

    public static class SerializableObject
    {
        /// <summary>A deep copy made by binary serialization; T must be [Serializable].</summary>
        public static T Clone<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }

    public static class ReflexHelper
    {
        /// <summary>
        /// One new instance of every concrete class in the loaded assemblies that implements the
        /// interface and has a public constructor without parameters.
        /// </summary>
        public static List<object> GetObjectByInterface(Type interfaceType)
        {
            var objects = new List<object>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(type => type != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (type.IsClass && !type.IsAbstract && type.GetInterfaces().Contains(interfaceType)
                        && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        objects.Add(Activator.CreateInstance(type));
                    }
                }
            }
            return objects;
        }
    }

    public static class IsFitXmlPath
    {
        /// <summary>The current user's settings file, beside the program.</summary>
        public static string UserXmlFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "User.xml"); }
        }
    }

    /// <summary>
    /// Names one element of an XML file: an element NodeTag whose UniqueAttr equals the unique value,
    /// inside a ParentTag element whose ParentUniqueAttr equals the parent value, and the
    /// attributes to write on it.
    /// </summary>
    public class XmlNodeAttributeValue
    {
        public XmlNodeAttributeValue(string parentTag, string nodeTag, string uniqueAttr, string parentUniqueAttr)
        {
            ParentTag = parentTag;
            NodeTag = nodeTag;
            UniqueAttr = uniqueAttr;
            ParentUniqueAttr = parentUniqueAttr;
            Attributes = new Dictionary<string, string>();
        }

        public string ParentTag { get; private set; }
        public string NodeTag { get; private set; }
        public string UniqueAttr { get; private set; }
        public string ParentUniqueAttr { get; private set; }
        public string UniqueValue { get; private set; }

        /// <summary>Null when no parent was named: the element may then stand in any parent.</summary>
        public string ParentUniqueValue { get; private set; }

        public Dictionary<string, string> Attributes { get; private set; }

        public void SetUniqueAttrValue(string value)
        {
            UniqueValue = value;
        }

        public void SetParentUniqueAttrValue(string value)
        {
            ParentUniqueValue = value;
        }

        public void SetAttributeValue(string name, string value)
        {
            Attributes[name] = value;
        }
    }

    /// <summary>
    /// Reads and writes one XML file whose document element is named rootName. A file that does not
    /// exist is created by the first write.
    /// </summary>
    public class XMLProcess
    {
        private readonly string filePath;
        private readonly string rootName;

        public XMLProcess(string filePath, string rootName)
        {
            this.filePath = filePath;
            this.rootName = rootName;
        }

        /// <summary>A file whose document element is named "Root".</summary>
        public XMLProcess(string filePath) : this(filePath, "Root")
        {
        }

        /// <summary>The child nodes of the first element named nodeName; null when there is none.</summary>
        public XmlNodeList ReadAllChild(string nodeName)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            var doc = new XmlDocument();
            doc.Load(filePath);
            var node = doc.GetElementsByTagName(nodeName).Cast<XmlNode>().FirstOrDefault();
            return node == null ? null : node.ChildNodes;
        }

        public void Save(XmlNodeAttributeValue value)
        {
            Save(new List<XmlNodeAttributeValue> { value });
        }

        /// <summary>
        /// Writes each element's attributes, creating the element, and its parent where needed. An
        /// element found under another parent than the one named is moved there.
        /// </summary>
        public void Save(List<XmlNodeAttributeValue> values)
        {
            var doc = Load();
            foreach (var value in values)
            {
                var node = Find(doc, value);
                var parent = FindParent(doc, value);
                if (node == null)
                {
                    node = doc.CreateElement(value.NodeTag);
                    node.SetAttribute(value.UniqueAttr, value.UniqueValue);
                    parent.AppendChild(node);
                }
                else if (value.ParentUniqueValue != null && node.ParentNode != parent)
                {
                    parent.AppendChild(node);
                }
                foreach (var attribute in value.Attributes)
                {
                    node.SetAttribute(attribute.Key, attribute.Value);
                }
            }
            doc.Save(filePath);
        }

        public void Delete(XmlNodeAttributeValue value)
        {
            Delete(new List<XmlNodeAttributeValue> { value });
        }

        /// <summary>Removes each named element that exists.</summary>
        public void Delete(List<XmlNodeAttributeValue> values)
        {
            var doc = Load();
            foreach (var value in values)
            {
                var node = Find(doc, value);
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            doc.Save(filePath);
        }

        /// <summary>
        /// Writes the object as an element named after its type, directly under the document
        /// element, with its public properties as attributes; an earlier element is replaced.
        /// </summary>
        public void Save(object config)
        {
            var doc = Load();
            RemoveConfig(doc, config);
            var node = doc.CreateElement(config.GetType().Name);
            foreach (var property in config.GetType().GetProperties())
            {
                node.SetAttribute(property.Name, Convert.ToString(property.GetValue(config, null)));
            }
            doc.DocumentElement.AppendChild(node);
            doc.Save(filePath);
        }

        /// <summary>Removes the element that Save(object) writes for the object's type.</summary>
        public void Delete(object config)
        {
            var doc = Load();
            RemoveConfig(doc, config);
            doc.Save(filePath);
        }

        private static void RemoveConfig(XmlDocument doc, object config)
        {
            foreach (var node in doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(item => item.Name == config.GetType().Name).ToList())
            {
                doc.DocumentElement.RemoveChild(node);
            }
        }

        private XmlDocument Load()
        {
            var doc = new XmlDocument();
            if (File.Exists(filePath))
            {
                doc.Load(filePath);
            }
            else
            {
                doc.AppendChild(doc.CreateElement(rootName));
            }
            return doc;
        }

        private static IEnumerable<XmlElement> Parents(XmlDocument doc, XmlNodeAttributeValue value)
        {
            return doc.GetElementsByTagName(value.ParentTag).OfType<XmlElement>();
        }

        private static XmlElement Find(XmlDocument doc, XmlNodeAttributeValue value)
        {
            return Parents(doc, value)
                .SelectMany(parent => parent.ChildNodes.OfType<XmlElement>())
                .FirstOrDefault(node => node.Name == value.NodeTag && node.GetAttribute(value.UniqueAttr) == value.UniqueValue);
        }

        /// <summary>
        /// The parent named by the value, created under the document element when missing; with no
        /// parent named, the element's current parent, else the first parent element that already
        /// holds elements of its tag, else the first parent element.
        /// </summary>
        private static XmlElement FindParent(XmlDocument doc, XmlNodeAttributeValue value)
        {
            XmlElement parent;
            if (value.ParentUniqueValue != null)
            {
                parent = Parents(doc, value).FirstOrDefault(item => item.GetAttribute(value.ParentUniqueAttr) == value.ParentUniqueValue);
            }
            else
            {
                var node = Find(doc, value);
                parent = node != null ? (XmlElement)node.ParentNode
                    : Parents(doc, value).FirstOrDefault(item => item.ChildNodes.OfType<XmlElement>().Any(child => child.Name == value.NodeTag))
                    ?? Parents(doc, value).FirstOrDefault();
            }
            if (parent == null)
            {
                parent = doc.CreateElement(value.ParentTag);
                if (value.ParentUniqueValue != null)
                {
                    parent.SetAttribute(value.ParentUniqueAttr, value.ParentUniqueValue);
                }
                doc.DocumentElement.AppendChild(parent);
            }
            return parent;
        }
    }

    public static class VisualDependency
    {
        /// <summary>The element itself or its nearest ancestor of type T; null when there is none.</summary>
        public static T FindVisualParent<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual || element is Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return element as T;
        }

        public static bool IsDependencyHasParent<T>(DependencyObject element) where T : DependencyObject
        {
            return FindVisualParent<T>(element) != null;
        }
    }

    public static class ControlExtend
    {
        /// <summary>
        /// Makes a right click on a tree item select and focus that item before any context menu
        /// opens.
        /// </summary>
        public static void RegisterMouseRightButtonDownFocus(Control control)
        {
            control.PreviewMouseRightButtonDown += (sender, e) =>
            {
                var item = VisualDependency.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
                if (item != null)
                {
                    item.IsSelected = true;
                    item.Focus();
                }
            };
        }
    }
}

namespace IsFitCommon.Res
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace IsFitCommon.Config.Common
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}
