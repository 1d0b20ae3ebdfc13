using System.Windows.Controls;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.View;

/// <summary>
///     Logic of the UserControl which hosts the MELVOLIN table control
/// </summary>
public partial class MelvolinUserControl
{
    /// <summary>
    ///     Gets or sets the data context of the user control
    /// </summary>
    public MelvolinUserControlViewModel ViewModel
    {
        get => _melvolinUserControlViewModel;
        set
        {
            // Null detaches the hosted control and clears the binding context, so the toolbar
            // bindings no longer point at the previous view model.
            if (value is null)
            {
                Host.Child = null;
                DataContext = null;
            }
            else
            {
                Host.Child = value.AxCtrl;
                DataContext = value;
                // Initialize runs only after the control is hosted and the context set, so it sees
                // the view model already attached to this view.
                value.Initialize();
            }

            _melvolinUserControlViewModel = value;
        }
    }

    /// <summary>
    /// Creates and initialize a new instance
    /// </summary>
    public MelvolinUserControl(MelvolinUserControlViewModel viewModel)
    {
        InitializeComponent();
        ViewModel = viewModel;
    }

    /// <summary>
    /// Initializes a new instance of the MelvolinUserControl class
    /// </summary>
    public MelvolinUserControl()
    {
        // Leaves ViewModel null until it is assigned, so Host has no child yet.
        InitializeComponent();
    }

    private MelvolinUserControlViewModel _melvolinUserControlViewModel;
}
