/*
 * Removes the coordinate system behind a right-clicked menu item from the favorites category,
 * which is the first entry of the view model's CategoryCoordinateSystems. It then saves the
 * remaining list through FavoritesClass and sets every favorite's parent to that category. It
 * follows the same menu-item check and remove-then-save order as AddToFavoritesCommand.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using MELVOLIN.UI.Model;
using MELVOLIN.UI.Resources;
using MELVOLIN.UI.ViewModel;

namespace MELVOLIN.UI.Commands
{
	public class DeleteFavoritesCommand : ICommand
    {
        readonly CoordSysPickerViewModel _coordSysPickerViewModel;

        /// <summary>
        /// Holds the result of the last CanExecute call.
        /// </summary>
        private bool _canExecute;

        internal DeleteFavoritesCommand(CoordSysPickerViewModel coordSysPickerViewModel)
        {
            this._coordSysPickerViewModel = coordSysPickerViewModel;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object? parameter)
        {
            // This is null unless the parameter is a MenuItem whose DataContext is a
            // CoordSystemInfo, so any other parameter disables the entry.
            var selectedValue = (parameter as MenuItem)?.DataContext as CoordSystemInfo;

            _canExecute = selectedValue != null;

            return _canExecute;
        }

        public string Header => CoordSystemResources.DeleteFavoritesCommandLabel;

        public string ToolTip => CoordSystemResources.DeleteFavoritesCommandTooltip;

        public virtual void Execute(object? parameter)
        {
            try
            {
                _coordSysPickerViewModel.ExpandFavorites();
                if (parameter is MenuItem)
                {
                    if ((parameter as MenuItem).DataContext is not CoordSystemInfo selectedValue)
                        return;

                    var favoritesCategory = _coordSysPickerViewModel.CategoryCoordinateSystems[0];
                    if (favoritesCategory != null)
                    {
                        // CoordSystemBase and CoordSystemInfo don't override Equals, so only the
                        // very instance held in the list is removed. An item not in favorites
                        // leaves the list unchanged, and the save below still runs.
                        favoritesCategory.CoordSystems.Remove(selectedValue);      //Removing favorites.
                        FavoritesClass.SaveFavorites(favoritesCategory.CoordSystems);

                        for (int i = 0; i < _coordSysPickerViewModel.CategoryCoordinateSystems[0].CoordSystems.Count; i++)
                        {
                            _coordSysPickerViewModel.CategoryCoordinateSystems[0].CoordSystems[i].ParentCoordSystem = _coordSysPickerViewModel.CategoryCoordinateSystems[0];
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }
    }
}
