/*
 * Stand-in for the IsFitComUI control library, holding only the members that the plug-in calls:
 * the dialog window base, the paged grid, the tree combo box, the lazy tree view, the function bar,
 * the waiting box, message and progress boxes, tips, the speech command registry and the skin
 * colour. The controls are plain WPF controls doing the named work without the library's styling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ISFIT_COMMON.JSONRPC;

namespace IsFitComUI.Ctrl
{
    /// <summary>The base of the program's dialogs.</summary>
    public class IsFitWindow : Window
    {
        /// <summary>Shows the window as a dialog, owned by the main window when asked and one exists.</summary>
        public bool? ShowDialogExt(bool setOwner)
        {
            if (setOwner && Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow != this)
            {
                Owner = Application.Current.MainWindow;
            }
            return ShowDialog();
        }
    }

    /// <summary>What a paged grid hands its callbacks: the asked page, the query and the count of all matches.</summary>
    public class DataPageInfo
    {
        public int PageSize { get; set; } = 20;

        public int CurrentPage { get; set; } = 1;

        public int TotalNum { get; set; }

        public object QueryCondition { get; set; }
    }

    /// <summary>A grid that loads its rows through two callbacks: the query first, then the rows.</summary>
    public class DataPageGrid : DataGrid
    {
        private readonly DataPageInfo pageInfo = new DataPageInfo();

        public Func<DataPageInfo, bool> OnPageCondition { get; set; }

        public Func<DataPageInfo, IEnumerable> OnPageLoadData { get; set; }

        /// <summary>Loads the current page; a condition callback that answers false stops the load.</summary>
        public void LoadData()
        {
            if (OnPageCondition != null && !OnPageCondition(pageInfo))
            {
                return;
            }
            ItemsSource = OnPageLoadData == null ? null : OnPageLoadData(pageInfo);
        }
    }

    public class DataGridEx : DataGrid
    {
    }

    /// <summary>A combo box of tree items, chosen by their Id and shown by their Name.</summary>
    public class ComboBoxTree : ComboBox
    {
        public ComboBoxTree()
        {
            SelectedValuePath = "Id";
            DisplayMemberPath = "Name";
        }
    }

    /// <summary>A tree whose items show their NodeChildren, built when an item is expanded.</summary>
    public class VirtualTreeView : TreeView
    {
        public VirtualTreeView()
        {
            var style = new Style(typeof(TreeViewItem));
            style.Setters.Add(new Setter(ItemsSourceProperty, new Binding("NodeChildren")));
            style.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            style.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            ItemContainerStyle = style;
        }

        public IEnumerable DataSource
        {
            get { return ItemsSource; }
            set { ItemsSource = value; }
        }

        /// <summary>The index of the top-level item to select; -1 selects none.</summary>
        public int SelectedIndex
        {
            get { return Items.IndexOf(SelectedItem); }
            set
            {
                var container = value >= 0 && value < Items.Count ? ItemContainerGenerator.ContainerFromIndex(value) as TreeViewItem : null;
                if (container != null)
                {
                    container.IsSelected = true;
                }
            }
        }
    }

    /// <summary>A row of seven function buttons, F1 to F7, each running its action when clicked.</summary>
    public class FuncBar : UserControl
    {
        private readonly Button[] buttons = new Button[7];
        private readonly Action[] actions = new Action[7];

        public FuncBar()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            Content = panel;
            for (int i = 0; i < buttons.Length; i++)
            {
                int index = i;
                buttons[i] = new Button { Name = "F" + (i + 1), Content = "F" + (i + 1), Margin = new Thickness(3), Visibility = Visibility.Collapsed };
                buttons[i].Click += (sender, e) => actions[index]?.Invoke();
                panel.Children.Add(buttons[i]);
            }
        }

        private void SetAction(int index, Action action)
        {
            actions[index] = action;
            buttons[index].Visibility = action == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public Action F1_Action { get { return actions[0]; } set { SetAction(0, value); } }
        public Action F2_Action { get { return actions[1]; } set { SetAction(1, value); } }
        public Action F3_Action { get { return actions[2]; } set { SetAction(2, value); } }
        public Action F4_Action { get { return actions[3]; } set { SetAction(3, value); } }
        public Action F5_Action { get { return actions[4]; } set { SetAction(4, value); } }
        public Action F6_Action { get { return actions[5]; } set { SetAction(5, value); } }
        public Visibility F1_Visibility { get { return buttons[0].Visibility; } set { buttons[0].Visibility = value; } }
        public Visibility F3_Visibility { get { return buttons[2].Visibility; } set { buttons[2].Visibility = value; } }
        public Visibility F4_Visibility { get { return buttons[3].Visibility; } set { buttons[3].Visibility = value; } }
        public Visibility F5_Visibility { get { return buttons[4].Visibility; } set { buttons[4].Visibility = value; } }
        public Visibility F6_Visibility { get { return buttons[5].Visibility; } set { buttons[5].Visibility = value; } }
        public Visibility F7_Visibility { get { return buttons[6].Visibility; } set { buttons[6].Visibility = value; } }
    }

    /// <summary>A cover shown while data loads; both calls may come from any thread.</summary>
    public class WaitingBox : ContentControl
    {
        public WaitingBox()
        {
            Content = "...";
            Background = Brushes.Transparent;
            Visibility = Visibility.Collapsed;
        }

        public void ShowWaiting()
        {
            Dispatcher.BeginInvoke(new Action(() => Visibility = Visibility.Visible));
        }

        public void HideWaiting()
        {
            Dispatcher.BeginInvoke(new Action(() => Visibility = Visibility.Collapsed));
        }
    }

    public static class UIExtend
    {
        /// <summary>Shows a short notice.</summary>
        public static void Tips(string message)
        {
            MessageBox.Show(message);
        }
    }

    public enum CommandAction
    {
        OpenForm,
        CloseForm
    }

    /// <summary>A class that the speech recognizer calls back with the action of a heard phrase.</summary>
    public interface ISpeechCommand
    {
        string Execute(CommandAction action, string text);
    }

    /// <summary>
    /// The phrases that the speech recognizer listens for. A heard phrase is passed to Recognize,
    /// which calls Execute on the activated command of the phrase's class.
    /// </summary>
    public static class SpeechRecognition
    {
        private class Phrase
        {
            public string Text;
            public string ClassName;
            public CommandAction Action;
        }

        private static readonly List<Phrase> phrases = new List<Phrase>();
        private static readonly Dictionary<string, ISpeechCommand> commands = new Dictionary<string, ISpeechCommand>();

        /// <summary>Registers both spellings of a phrase for the class and action; the group only labels them.</summary>
        public static void AddCommand(string text, string otherText, string group, string className, CommandAction action)
        {
            lock (phrases)
            {
                phrases.Add(new Phrase { Text = text, ClassName = className, Action = action });
                phrases.Add(new Phrase { Text = otherText, ClassName = className, Action = action });
            }
        }

        public static void ActivateCommand(ISpeechCommand command)
        {
            lock (phrases)
            {
                commands[command.GetType().FullName] = command;
            }
        }

        /// <summary>The reply of the command whose phrase was heard; null when no phrase or command matches.</summary>
        public static string Recognize(string text)
        {
            ISpeechCommand command = null;
            Phrase phrase;
            lock (phrases)
            {
                phrase = phrases.Find(item => item.Text == text);
                if (phrase == null || !commands.TryGetValue(phrase.ClassName, out command))
                {
                    return null;
                }
            }
            return command.Execute(phrase.Action, text);
        }
    }
}

namespace IsFitComUI.Windows
{
    public static class MsgBox
    {
        public static void Error(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void Error(SendError error)
        {
            Error(error.ErrMessage);
        }

        public static void Error(string message, Exception ex)
        {
            Error(message + Environment.NewLine + ex.Message);
        }

        public static MessageBoxResult Question(string message)
        {
            return MessageBox.Show(message, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }
    }

    public class ProgressInfo
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public int TotalValue { get; set; }
    }

    public static class ProgressBox
    {
        /// <summary>Runs the work with the progress record, and returns when it is done.</summary>
        public static void Show(ProgressInfo info, Action<ProgressInfo> work)
        {
            work(info);
        }
    }
}

namespace IsFitComUI.Helper
{
    public static class IsFitAppSkin
    {
        /// <summary>The text colour of the current skin.</summary>
        public static Brush ForegroundBrush
        {
            get { return SystemColors.ControlTextBrush; }
        }
    }
}

namespace IsFitComUI.Ctrl.ViewContent
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}
