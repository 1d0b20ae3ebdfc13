// Stand-in for the ArcGIS Pro host's framework (ArcGIS.Desktop.Framework and its Contracts): the
// application with its states, modules and dock panes, and the plug-in kinds an add-in derives
// from. The host creates the add-in's module, buttons and dock panes from its Config.daml; this
// stand-in loads no add-in, so it finds none of them.
using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGIS.Desktop.Framework
{
    public static class FrameworkApplication
    {
        public static ApplicationState State { get; } = new ApplicationState();

        public static DockPaneManager DockPaneManager { get; } = new DockPaneManager();

        public static Module FindModule(string id) => null;

        public static object GetPlugInWrapper(string id, bool create) => null;
    }

    /// <summary>
    /// The states that the conditions of Config.daml test; the host evaluates them, so here
    /// switching a state changes nothing.
    /// </summary>
    public class ApplicationState
    {
        public void Activate(string id)
        {
        }

        public void Deactivate(string id)
        {
        }
    }

    /// <summary>
    /// The dock panes the host created, by their Config.daml id.
    /// </summary>
    public class DockPaneManager
    {
        public DockPane Find(string id) => null;
    }
}

namespace ArcGIS.Desktop.Framework.Contracts
{
    public enum ExtensionState
    {
        Disabled,
        Enabled,
        Unavailable
    }

    /// <summary>
    /// A module that the host's licensing page lists as an extension.
    /// </summary>
    public interface IExtensionConfig
    {
        string Message { get; set; }

        string ProductName { get; set; }

        ExtensionState State { get; set; }
    }

    public abstract class PlugIn
    {
        public bool Enabled { get; set; } = true;
    }

    public abstract class Module
    {
        protected virtual bool Initialize() => true;

        protected virtual void Uninitialize()
        {
        }

        protected virtual bool CanUnload() => true;
    }

    public abstract class Button : PlugIn
    {
        protected virtual void OnClick()
        {
        }
    }

    public abstract class DockPane : PlugIn, System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isVisible;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool IsVisible
        {
            get => _isVisible;
            private set
            {
                _isVisible = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        public void Activate() => IsVisible = true;

        public void Hide() => IsVisible = false;

        protected void NotifyPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
