/*
 * Wraps plain delegates as ICommand, so bindings can run a view-model action without a dedicated
 * command class. The untyped form consults an optional predicate and ignores the parameter. The
 * typed form is always executable and passes its action the parameter as T.
 */
using System;
using System.Windows.Input;

namespace PriteTec.Core.Commands
{
    public class AnonymousCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public AnonymousCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// When no predicate is given, the command is always executable.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => _execute();
    }

    public class AnonymousCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public event EventHandler CanExecuteChanged;

        public AnonymousCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter) => true;

        // A binding with no parameter hands null: a value-type parameter then gets its default.
        public void Execute(object parameter) => _execute(parameter is T value ? value : default);
    }
}
