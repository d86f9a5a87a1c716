// Stand-in for MvvmCross 3's view models (Cirrious.MvvmCross.ViewModels): commands, navigation requests,
// presentation hints, the application and its start, and creating a view model with Init by parameter name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Cirrious.CrossCore;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
        bool CanExecute();
        void RaiseCanExecuteChanged();
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        public void Execute()
        {
            if (CanExecute())
                execute();
        }

        public void Execute(object parameter)
        {
            Execute();
        }

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }

    public class MvxPresentationHint
    {
    }

    /// <summary>What to show: a view model type and the parameters for its Init.</summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> parameterValues)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; private set; }
        public IDictionary<string, string> ParameterValues { get; private set; }

        /// <summary>Constructs the view model and calls its Init with the parameters matched by name.</summary>
        public MvxViewModel CreateViewModel()
        {
            var viewModel = (MvxViewModel)Activator.CreateInstance(ViewModelType);
            var init = ViewModelType.GetMethod("Init");
            if (init != null)
            {
                string value;
                // The matched values go to Init as strings, and a parameter with no value gets
                // null; MvvmCross converts each value to its parameter's type and also calls the
                // view model's Start after Init, which this stub doesn't.
                init.Invoke(viewModel, init.GetParameters()
                    .Select(p => (object)(ParameterValues.TryGetValue(p.Name, out value) ? value : null)).ToArray());
            }
            return viewModel;
        }
    }

    /// <summary>The platform's part: shows requests, changes presentation and runs work on the main thread.</summary>
    public interface IMvxViewDispatcher
    {
        void ShowViewModel(MvxViewModelRequest request);
        void ChangePresentation(MvxPresentationHint hint);
        void RequestMainThreadAction(Action action);
    }

    public class MvxViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : MvxViewModel
        {
            var values = parameterValuesObject as IDictionary<string, string>;
            if (values == null && parameterValuesObject != null)
                values = parameterValuesObject.GetType().GetProperties()
                    .ToDictionary(p => p.Name, p => Convert.ToString(p.GetValue(parameterValuesObject)));
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(typeof(TViewModel), values));
        }

        protected void ChangePresentation(MvxPresentationHint hint)
        {
            Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(hint);
        }

        /// <summary>Runs the action on the main thread; where no platform is set up, at once.</summary>
        protected void InvokeOnMainThread(Action action)
        {
            IMvxViewDispatcher dispatcher;
            if (Mvx.TryResolve(out dispatcher))
                dispatcher.RequestMainThreadAction(action);
            else
                action();
        }

        protected void RaisePropertyChanged(string whichProperty)
        {
            InvokeOnMainThread(() =>
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(whichProperty));
            });
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }

    public interface IMvxAppStart
    {
        void Start();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : MvxViewModel
    {
        public void Start()
        {
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(typeof(TViewModel), null));
        }
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>The application assembly's classes that can be created without arguments.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : MvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }
}
