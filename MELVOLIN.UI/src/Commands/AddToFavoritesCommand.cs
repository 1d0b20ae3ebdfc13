/*
 * Adds the coordinate system behind a right-clicked menu item to the favorites category, which is
 * the first entry of the view model's CategoryCoordinateSystems. Execute expands favorites and
 * turns away a WKID that is already present with a message box. Otherwise it inserts a copy at the
 * top, saves the whole list through FavoritesClass, and then points every favorite's parent back
 * at that category.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELVOLIN.UI.Model;
using MELVOLIN.UI.Resources;
using MELVOLIN.UI.ViewModel;

namespace MELVOLIN.UI.Commands
{
	public class AddToFavoritesCommand : ICommand
    {
        readonly CoordSysPickerViewModel _coordSysPickerViewModel;

        internal AddToFavoritesCommand(CoordSysPickerViewModel coordSysPickerViewModel)
        {
            this._coordSysPickerViewModel = coordSysPickerViewModel;
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF ask CanExecute again by itself
        /// after input or focus changes, so no code here has to raise the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object? parameter)
        {
            // Enabled only when the menu item's data context is a leaf CoordSystemInfo, so
            // categories and regions leave the entry disabled.
            if (parameter is MenuItem menuitem && menuitem.DataContext is CoordSystemInfo)
                return true;
            else
                return false;
        }

        public string Header => CoordSystemResources.AddToFavoritesCommandLabel;

        public string ToolTip => CoordSystemResources.AddToFavoritesCommandTooltip;

        public virtual void Execute(object? parameter)
        {
            try
            {
                _coordSysPickerViewModel.ExpandFavorites();
                if (parameter is MenuItem)
                {
                    if ((parameter as MenuItem).DataContext is not CoordSystemInfo selectedValue)
                        return;

                    // A copy is stored instead of the shown item, and the copy constructor leaves
                    // ParentCoordSystem null, which the loop below fills in.
                    var newFav = new CoordSystemInfo(selectedValue);

                    var favoritesCategory = _coordSysPickerViewModel.CategoryCoordinateSystems[0];
                    if (favoritesCategory != null)
                    {
                        if (!favoritesCategory.Exists(selectedValue.Wkid))
                        {
                            // Inserting at index 0 puts the newest favorite first, so a list [A,
                            // B] becomes [C, A, B].
                            favoritesCategory.CoordSystems.Insert(0, newFav);
                            FavoritesClass.SaveFavorites(favoritesCategory.CoordSystems);

                            for (int i = 0; i < _coordSysPickerViewModel.CategoryCoordinateSystems[0].CoordSystems.Count; i++)
                            {                                
                                _coordSysPickerViewModel.CategoryCoordinateSystems[0].CoordSystems[i].ParentCoordSystem = _coordSysPickerViewModel.CategoryCoordinateSystems[0];
                            }
                        }
                        else
                        {
                            MessageBox.Show(CoordSystemResources.FavoriteExists);
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }
    }
}
