/*
 * Button command for the promotion screen. Execute hands off to
 * PromocaoViewModel.ConfirmarPromocaoMetodo. Texto carries the caption that the view model
 * switches between confirm and cancel, and raises PropertyChanged so a bound button updates.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace LanbeVik.ViewModel.Commands
{
    public class ConfirmarPromocaoCommand : ICommand, INotifyPropertyChanged
    {
        public PromocaoViewModel PromocaoViewModel { get; set; }
        public event EventHandler CanExecuteChanged;

        private string _texto;
        public string Texto
        {
            get { return _texto; }
            set { _texto = value; NotifyPropertyChanged("Texto"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ConfirmarPromocaoCommand(PromocaoViewModel viewModel)
        {
            PromocaoViewModel = viewModel;
        }

        /// <summary>
        /// Always executable; the minimum-pieces check happens inside ConfirmarPromocaoMetodo
        /// instead.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            PromocaoViewModel.ConfirmarPromocaoMetodo();
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
