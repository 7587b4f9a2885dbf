// Stand-in for MvvmCross (not served here): view models, property change notification, presentation hints and view model requests.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // Raises only when the value changed.
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        // Raised synchronously on the caller's thread.
        public Task RaisePropertyChanged(string whichProperty)
        {
            // MvvmCross by default posts this event to the main thread through its dispatcher, so
            // handlers here can run on a background thread when the property is set from one.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }
    }

    public interface IMvxViewModel
    {
        // Not in MvvmCross: the app compares it to find a view model's page.
        Guid ViewModelId { get; }
        // The running Initialize(), set by the navigation service.
        Task InitializeTask { get; set; }
        void Start();
        void Prepare();
        Task Initialize();
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public Guid ViewModelId { get; } = Guid.NewGuid();
        public Task InitializeTask { get; set; }

        public virtual void Start()
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
        {
        }

        protected MvxPresentationHint(IDictionary<string, string> body)
        {
            Body = body;
        }

        public IDictionary<string, string> Body { get; }
    }

    // What the navigation service hands to the view presenter: the type and the prepared instance.
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IMvxViewModel viewModelInstance = null)
        {
            ViewModelType = viewModelType;
            ViewModelInstance = viewModelInstance;
        }

        public Type ViewModelType { get; set; }
        public IMvxViewModel ViewModelInstance { get; set; }
    }
}
