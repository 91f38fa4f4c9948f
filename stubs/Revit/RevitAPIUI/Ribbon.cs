// Stand-in for Revit's UI API (Revit, a CAD host, can't be had): the ribbon that an add-in builds
// at start-up. Panels keep their buttons, and every push button on a panel is registered under
// the id Revit gives it, so that RevitCommandId.LookupCommandId finds it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(Application application)
        {
            ControlledApplication = new ControlledApplication(application);
        }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>The tabs the add-in created, each with its panels, in order.</summary>
        public IReadOnlyDictionary<string, List<RibbonPanel>> Tabs => _tabs;

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName)) throw new ArgumentException($"A tab named {tabName} already exists.");
            _tabs[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.TryGetValue(tabName, out var panels)) throw new ArgumentException($"No tab named {tabName}.");
            if (panels.Any(p => p.Name == panelName)) throw new ArgumentException($"A panel named {panelName} already exists.");
            var panel = new RibbonPanel(tabName, panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
            => _tabs.TryGetValue(tabName, out var panels) ? panels.ToList() : throw new ArgumentException($"No tab named {tabName}.");
    }

    public class RibbonPanel
    {
        internal static readonly Dictionary<string, PushButtonData> Buttons = new Dictionary<string, PushButtonData>();
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
        }

        public string Name { get; }
        internal string TabName { get; }

        public IList<RibbonItem> GetItems() => _items.ToList();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (_items.Any(i => i.Name == itemData.Name)) throw new ArgumentException($"An item named {itemData.Name} already exists on the panel.");
            RibbonItem item;
            switch (itemData)
            {
                case PushButtonData push:
                    item = new PushButton(push);
                    lock (Buttons) Buttons[$"CustomCtrl_%CustomCtrl_%{TabName}%{Name}%{itemData.Name}"] = push;
                    break;
                case SplitButtonData split:
                    item = new SplitButton(split);
                    break;
                case PulldownButtonData pulldown:
                    item = new PulldownButton(pulldown);
                    break;
                // Revit's AddItem also takes other item data, such as text boxes, combo boxes and
                // radio button groups, where this stub throws for any of them.
                default:
                    throw new ArgumentException("Unsupported ribbon item.");
            }
            _items.Add(item);
            return item;
        }
    }

    public enum ContextualHelpType { Url = 1, ChmFile = 3 }

    /// <summary>The help Revit opens on F1 over a button; the stand-in opens no help.</summary>
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource ToolTipImage { get; set; }
        /// <summary>
        /// The empty body discards the help, where Revit keeps it on the item so that F1 over the
        /// button opens it.
        /// </summary>
        public void SetContextualHelp(ContextualHelp contextualHelp) { }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name, text) { }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
        }

        public string Name { get; }
        public string ItemText { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data) { ClassName = data.ClassName; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> _buttons = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public IList<PushButton> GetItems() => _buttons.ToList();

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            if (_buttons.Any(b => b.Name == buttonData.Name)) throw new ArgumentException($"A button named {buttonData.Name} already exists.");
            var button = new PushButton(buttonData);
            _buttons.Add(button);
            return button;
        }
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data) : base(data) { }
    }
}
