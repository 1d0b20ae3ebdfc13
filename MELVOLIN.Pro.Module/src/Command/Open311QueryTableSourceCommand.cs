namespace MELVOLIN.Pro.Module.Command
{
    using MELVOLIN.Pro.Module.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// Queries the Open311 table source with the chosen service types, status and dates and opens
    /// its rows as a tab.
    /// </summary>
    internal class Open311QueryTableSourceCommand : ICommand
    {
        private readonly Open311QueryTableViewModel _viewModel;

        internal Open311QueryTableSourceCommand(Open311QueryTableViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The dates are already on the table source. Without an enabled service type no service
        /// code is sent, so every type is queried.
        /// </summary>
        public void Execute(object parameter)
        {
            var tableSource = _viewModel.TableSource;
            tableSource.ServiceCodes = _viewModel.Parameters?.Where(p => p.Enabled).Select(p => p.Value).ToList();
            tableSource.State = _viewModel.HasBothStates ? null : _viewModel.IsClosed ? "closed" : "open";

            var fieldDefinitions = tableSource.FieldDefinitions;
            var rows = new List<object[]>();
            using (var cursor = tableSource.Rows)
            {
                while (cursor.MoveNext())
                {
                    var row = cursor.Current;
                    rows.Add(fieldDefinitions.Select(f => row.GetValue(f.FieldIndex)).ToArray());
                }
            }

            MelvolinModule.Current.TableViewsViewModel.AddTable(tableSource.Name, fieldDefinitions, rows, null);
        }

        public event EventHandler CanExecuteChanged;
    }
}
