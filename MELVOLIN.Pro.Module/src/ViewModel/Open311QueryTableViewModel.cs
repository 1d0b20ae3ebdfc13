/*
 * Holds the query settings for one Open311 table source: a date range, a request status choice,
 * and a list of service types that can be switched on and off. The constructor asks the source for
 * its available request types and turns each one into an enabled parameter; the same list is
 * handed to the command that changes their enabled state. The date properties write straight
 * through to the table source, and the query command is given this view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MELVOLIN.Datasources;
using MELVOLIN.Pro.Module.Command;
using MELVOLIN.Pro.Module.Resources;

namespace MELVOLIN.Pro.Module.ViewModel
{
    /// <summary>
    /// ViewModel class that provides the Open311 service request query configuration.
    /// </summary>
    internal class Open311QueryTableViewModel : INotifyPropertyChanged
    {
        private ICommand _queryTableCommand;
        private readonly Open311Tablesource _tableSource;
        private readonly IList<QueryParameterViewModel<string>> _parameters;
        private bool _open;
        private bool _closed;
        private bool _both;


        internal Open311QueryTableViewModel(Open311Tablesource tableSource)
        {
            _tableSource = tableSource;
            _queryTableCommand = new Open311QueryTableSourceCommand(this);
            // If the source returns null, the parameter list, ChangeStateCommand and the open flag
            // keep their defaults: null, null and false.
            var serviceTypes = _tableSource.GetAvailableRequestTypes();

            if (serviceTypes != null)
            {
                _parameters = new List<QueryParameterViewModel<string>>();
                foreach (var serviceType in serviceTypes)
                {
                    // Each service type becomes a parameter named by its service name, with its
                    // service code as the value, starting enabled.
                    var parameterViewModel = new QueryParameterViewModel<string>
                    {
                        Name = serviceType.ServiceName,
                        Enabled = true,
                        Value = serviceType.ServiceCode
                    };
                    _parameters.Add(parameterViewModel);
                }

                // The command receives the same list instance that Parameters returns, so the
                // state changes it makes appear in the bound list.
                ChangeStateCommand = new ChangeEnabledStateCommand<string>(_parameters);
                // Once request types are loaded, the status starts as open.
                _open = true;
            }
        }

        public Open311QueryTableViewModel()
        {
        }



        /// <summary>
        /// Gets or sets the query table command.
        /// </summary>
        /// <value>The query table command.</value>
        public ICommand QueryTableCommand
        {
            get => _queryTableCommand;
            set
            {
                _queryTableCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand ChangeStateCommand { get; }

        public DateTime? StartDate
        {
            // The dates are not stored here; they are read from and written to the table source,
            // so anything using TableSource sees the current range.
            get => _tableSource.StartDate;
            set
            {
                _tableSource.StartDate = value;
                OnPropertyChanged();
            }
        }

        public DateTime? EndDate
        {
            get => _tableSource.EndDate;
            set
            {
                _tableSource.EndDate = value;
                OnPropertyChanged();
            }
        }

        internal Open311Tablesource TableSource => _tableSource;

        public IList<QueryParameterViewModel<string>> Parameters => _parameters;

        public bool IsOpen
        {
            get => _open;
            set
            {
                // IsOpen refuses to become false while neither IsClosed nor HasBothStates is true;
                // for example, with only the open state selected, setting IsOpen to false is
                // ignored and no notification is raised. The other two flags have no such check.
                if (!value && !IsClosed && !HasBothStates)
                {
                    return;
                }

                _open = value;
                OnPropertyChanged();
            }
        }

        public bool IsClosed
        {
            get => _closed;
            set
            {
                _closed = value;
                OnPropertyChanged();
            }
        }

        public bool HasBothStates
        {
            get => _both;
            set
            {
                _both = value;
                OnPropertyChanged();
            }
        }

        public string FromDateLabel => Resources.Open311QueryTablesourceView.FromDateLabel;

        public string ToDateLabel => Resources.Open311QueryTablesourceView.ToDateLabel;

        public string StatusLabel => Resources.Open311QueryTablesourceView.StatusLabel;

        public string OpenState => Resources.Open311QueryTablesourceView.OpenState;

        public string ClosedState => Resources.Open311QueryTablesourceView.ClosedState;

        public string BothState => Resources.Open311QueryTablesourceView.BothState;

        public string ServiceTypeLabel => Resources.Open311QueryTablesourceView.ServiceTypeLabel;

        public string AllButtonLabel => Resources.Open311QueryTablesourceView.AllButtonLabel;

        public string NoneButtonLabel => Resources.Open311QueryTablesourceView.NoneButtonLabel;

        public string QueryButtonLabel => Resources.Open311QueryTablesourceView.QueryButtonLabel;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
