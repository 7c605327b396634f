/*
 * Stand-in for the workbench host's window layer (ICSharpCode.SharpDevelop.Gui), holding only the
 * members that the plug-in calls. Views are kept in memory: ShowView adds a view with a window and
 * makes it the active one, SelectWindow makes its view active again, and CloseWindow removes the
 * first open view of a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.Core;

namespace ICSharpCode.SharpDevelop.Gui
{
    /// <summary>The window that shows one view.</summary>
    public interface IWorkbenchWindow
    {
        void SelectWindow();
    }

    /// <summary>A document-like view shown by the workbench.</summary>
    public interface IViewContent
    {
        /// <summary>The WPF element shown in the view's window.</summary>
        object Control { get; }

        IWorkbenchWindow WorkbenchWindow { get; set; }

        string TitleName { get; }
    }

    public abstract class AbstractViewContent : IViewContent
    {
        public abstract object Control { get; }

        public IWorkbenchWindow WorkbenchWindow { get; set; }

        public string TitleName { get; private set; }

        /// <summary>Sets the title after expanding its ${...} tags.</summary>
        protected void SetLocalizedTitle(string title)
        {
            TitleName = StringParser.Parse(title);
        }
    }

    public interface IWorkbench
    {
        ICollection<IViewContent> ViewContentCollection { get; }

        IViewContent ActiveViewContent { get; }

        void ShowView(IViewContent content);
    }

    public static class WorkbenchSingleton
    {
        private static IWorkbench workbench = new DefaultWorkbench();

        public static IWorkbench Workbench
        {
            get { return workbench; }
        }

        /// <summary>
        /// Closes the first open view that is of the given type; false when none is open.
        /// </summary>
        public static bool CloseWindow(Type viewType)
        {
            var view = workbench.ViewContentCollection.FirstOrDefault(viewType.IsInstanceOfType);
            return view != null && workbench.ViewContentCollection.Remove(view);
        }

        private class DefaultWorkbench : IWorkbench
        {
            private readonly List<IViewContent> views = new List<IViewContent>();

            public ICollection<IViewContent> ViewContentCollection
            {
                get { return views; }
            }

            public IViewContent ActiveViewContent { get; private set; }

            public void ShowView(IViewContent content)
            {
                content.WorkbenchWindow = new WorkbenchWindow(this, content);
                views.Add(content);
                ActiveViewContent = content;
            }

            private class WorkbenchWindow : IWorkbenchWindow
            {
                private readonly DefaultWorkbench owner;
                private readonly IViewContent content;

                public WorkbenchWindow(DefaultWorkbench owner, IViewContent content)
                {
                    this.owner = owner;
                    this.content = content;
                }

                public void SelectWindow()
                {
                    owner.ActiveViewContent = content;
                }
            }
        }
    }
}
