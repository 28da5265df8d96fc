// Stand-in for Xamvvm (not served here): the page-model side, written from the app's callers. Page models derive
// from BasePageModel; pages implement IBasePage<TPageModel> and are found, built and cached by XamvvmFormsFactory.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamvvm
{
    public interface IBasePageModel
    {
    }

    /// <summary>
    /// A page bound to a page model of type TPageModel (covariant, so any page is an IBasePage&lt;IBasePageModel&gt;).
    /// </summary>
    public interface IBasePage<out TPageModel> where TPageModel : class, IBasePageModel
    {
    }

    /// <summary>
    /// Asked by the factory before the model's page is pushed; false stops the push.
    /// </summary>
    public interface INavigationCanPush
    {
        bool NavigationCanPush();
    }

    /// <summary>
    /// On a page class: the factory builds a new page each time and never caches it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisableCacheAttribute : Attribute
    {
    }

    public class BasePageModel : INotifyPropertyChanged, IBasePageModel, INavigationCanPush
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual bool NavigationCanPush()
        {
            return true;
        }

        /// <summary>
        /// Asked by PopPageAsync before the model's page is popped; false keeps it.
        /// </summary>
        public virtual bool NavigationCanPop()
        {
            return true;
        }

        /// <summary>
        /// Called by PopPageAsync after the model's page was popped.
        /// </summary>
        public virtual void NavigationPopped()
        {
        }

        /// <summary>
        /// Called when a page that the factory built for this model appears.
        /// </summary>
        public virtual void OnAppearing()
        {
        }
    }

    /// <summary>
    /// Runs its delegate with the command parameter; CanExecute asks the given function, or is true without one.
    /// </summary>
    public class BaseCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, Task> _executeAsync;
        readonly Func<bool> _canExecute;

        // No caller announces a change of CanExecute, so there is nothing to raise.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public BaseCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public BaseCommand(Func<object, Task> executeAsync)
        {
            _executeAsync = executeAsync;
        }

        public BaseCommand(Func<object, Task> executeAsync, Func<bool> canExecute)
        {
            _executeAsync = executeAsync;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        /// A plain delegate runs on the caller's stack; an async one runs like an async void handler.
        /// </summary>
        public void Execute(object parameter)
        {
            if (_execute != null)
            {
                _execute(parameter);
            }
            else
            {
                Run(_executeAsync(parameter));
            }
        }

        internal static async void Run(Task task)
        {
            await task;
        }
    }

    /// <summary>
    /// BaseCommand with a typed parameter: a null parameter becomes default(T).
    /// </summary>
    public class BaseCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        readonly Func<T, Task> _executeAsync;

        // No caller announces a change of CanExecute, so there is nothing to raise.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public BaseCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public BaseCommand(Func<T, Task> executeAsync)
        {
            _executeAsync = executeAsync;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            T value = parameter == null ? default(T) : (T)parameter;
            if (_execute != null)
            {
                _execute(value);
            }
            else
            {
                BaseCommand.Run(_executeAsync(value));
            }
        }
    }
}
