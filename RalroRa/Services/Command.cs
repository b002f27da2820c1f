/*
 * Wraps delegates as ICommand objects so that actions can be bound as commands. The non-generic
 * Command hands the command parameter to its delegates. Command<T> ignores that parameter and
 * always uses the argument fixed at construction. When no predicate is given, CanExecute returns
 * true.
 */
using System;
using System.Windows.Input;

namespace RalroRa.Services
{
    public class Command : ICommand
    {
        private Action<object> m_ExecuteAction;
        private Func<object, bool> m_CanExecute;

        /// <summary>
        /// Chains with a null predicate, so CanExecute returns true for every parameter.
        /// </summary>
        public Command(Action<object> executeAction) : this(executeAction, null)
        {
        }

        public Command(Action<object> exAction, Func<object, bool> canExecute)
        {
            m_ExecuteAction = exAction;
            m_CanExecute = canExecute;
        }

        public bool CanExecute(object owner)
        {
            return m_CanExecute == null || m_CanExecute(owner);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object owner)
        {
            m_ExecuteAction(owner);
        }
    }

    public class Command<T> : ICommand
    {
        private readonly Action<T> m_ExecuteAction;
        private readonly Func<T, bool> m_CanExecute;
        private readonly T m_Arg;
        public Command(Action<T> executeAction, T arg) : this(executeAction, arg, null)
        {
        }

        public Command(Action<T> exAction, T arg, Func<T, bool> canExecute)
        {
            m_ExecuteAction = exAction;
            m_CanExecute = canExecute;
            m_Arg = arg;
        }

        public bool CanExecute(object owner)
        {
            // The owner parameter is ignored, and the predicate always sees the stored m_Arg.
            return m_CanExecute == null || m_CanExecute(m_Arg);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object owner)
        {
            m_ExecuteAction(m_Arg);
        }
    }
}
