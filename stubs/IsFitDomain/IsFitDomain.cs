/*
 * Stand-in for the IsFitDomain library, holding only the members that the plug-in calls: the
 * interfaces that plug-ins implement, the dialog modes, and the page of a paged query.
 */
using System.Collections.Generic;

namespace IsFitDomain.Interface
{
    /// <summary>Describes a plug-in class for permission setup.</summary>
    public interface IPermissionControlInfo
    {
        string AssemblyName { get; }

        string AssemblyDisplayName { get; }

        string ClassName { get; }

        string ClassDisplayName { get; }

        /// <summary>The names of the controls that permission setup can show or hide.</summary>
        List<string> UINames { get; }
    }

    /// <summary>Marks a node that a tree combo box can show.</summary>
    public interface IComboBoxTreeModel
    {
    }

    /// <summary>A business module that the business settings page offers.</summary>
    public interface ILoadBusiness
    {
        string Name { get; }
    }
}

namespace IsFitDomain.Const
{
    public static class EnumDef
    {
        /// <summary>
        /// The mode a dialog opens in; each meaning has the spellings that callers use, with the
        /// same value.
        /// </summary>
        public enum Mode
        {
            Add = 0,
            ADD = Add,
            New = Add,
            Edit = 1,
            EDIT = Edit,
        }
    }
}

namespace IsFitDomain.Common
{
    /// <summary>One page of a query: the rows of the page and the count of all matches.</summary>
    public class PageQueryResult<T>
    {
        public int maxCount { get; set; }

        public List<T> data { get; set; }
    }
}

namespace IsFitDomain.Alarm
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace IsFitDomain.Model
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace EntityClass
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}
