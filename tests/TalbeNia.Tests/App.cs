using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using TalbeNia.Controller;
using TalbeNia.Service;
using TalbeNia.View;

namespace TalbeNia.Tests
{
    /// <summary>
    /// The program as Program.Main starts it, shared by the tests, and what a user does to it:
    /// clicking tools and answering the windows it opens.
    /// </summary>
    internal static class App
    {
        public static MainFrame Frame;
        public static MainController Controller;
        /// <summary>
        /// What the status bar showed for the port, and which tools were enabled, when the
        /// program started.
        /// </summary>
        public static string PortTextAtStart;
        public static Dictionary<string, bool> EnabledAtStart;

        /// <summary>
        /// Starts the program once: the main window and its controller, shown, with the link's
        /// events run on this thread as the window's message loop runs them.
        /// </summary>
        public static void Start()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            if (Frame != null && !Frame.IsDisposed) return;

            Frame = new MainFrame();
            Controller = new MainController(Frame);
            Frame.Show();
            Application.DoEvents();
            PortTextAtStart = Frame._statusBar.Panels[3].Text;
            EnabledAtStart = Frame._uiRibbonManager.Tools.ToDictionary(tool => tool.Key, tool => tool.SharedProps.Enabled);
        }

        public static RibbonController Ribbon
        {
            get { return (RibbonController)Field(Controller, "_ribbonController"); }
        }

        public static ToolBase Tool(string key)
        {
            return Frame._uiRibbonManager.Tools[key];
        }

        /// <summary>
        /// Clicks the tool, or the item of a list tool, as the ribbon does.
        /// </summary>
        public static void Click(string key, ListToolItem item = null)
        {
            typeof(ToolBase).GetMethod("PerformClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tool(key), new object[] { item });
            Application.DoEvents();
        }

        /// <summary>
        /// Opens a popup menu tool as the ribbon does, which refills it first.
        /// </summary>
        public static void DropDown(string key)
        {
            typeof(PopupMenuTool).GetMethod("CreateDropDownItems", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tool(key), null);
        }

        /// <summary>
        /// Runs the action while answering every message box it shows with the button given, or OK
        /// where the box has no such button; gives the texts of the boxes.
        /// </summary>
        public static List<string> Answering(DialogResult answer, Action action)
        {
            List<string> texts = new List<string>();
            WhileShown<Form>(form =>
            {
                if (form.GetType().Name != "MessageBoxForm") return false;
                texts.Add(form.Text + ": " + Field(form, "msgbox_text"));
                Button[] buttons = ((Button[])Field(form, "buttons")).Where(b => b != null).ToArray();
                (buttons.FirstOrDefault(b => b.Text == answer.ToString()) ?? buttons.First(b => b.Text == "OK")).PerformClick();
                return true;
            }, action);
            return texts;
        }

        /// <summary>
        /// Runs the action; each time a window of type T is open meanwhile, handle is given it, and
        /// returns true once it has dealt with it.
        /// </summary>
        public static void WhileShown<T>(Func<T, bool> handle, Action action) where T : Form
        {
            HashSet<Form> handled = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    T shown = form as T;
                    if (shown != null && shown.Visible && !handled.Contains(form) && handle(shown))
                    {
                        handled.Add(form);
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
        }

        public static object Field(object owner, string name)
        {
            Type type = owner.GetType();
            FieldInfo field = null;
            while (field == null && type != null)
            {
                field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                type = type.BaseType;
            }
            return field.GetValue(owner);
        }
    }
}
