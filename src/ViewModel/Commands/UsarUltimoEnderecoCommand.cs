/*
 * Command that, when run, calls BuscarUltimoEndereco on the ConfirmacaoPedidoViewModel passed to
 * its constructor. CanExecute always returns true, and the command holds no state besides that
 * view model reference.
 */
using LanbeVik.ViewModel;
using LanbeVik;
using System;
using System.Windows.Input;

namespace LanbeVik.ViewModel.Commands
{
    class UsarUltimoEnderecoCommand : ICommand
    {
        private ConfirmacaoPedidoViewModel ConfirmacaoPedidoViewModel;
        public event EventHandler CanExecuteChanged;

        public UsarUltimoEnderecoCommand(ConfirmacaoPedidoViewModel viewModel)
        {
            ConfirmacaoPedidoViewModel = viewModel;  
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            ConfirmacaoPedidoViewModel.BuscarUltimoEndereco();
        }
    }
}
