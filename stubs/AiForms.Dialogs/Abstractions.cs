// Stand-in for AiForms.Dialogs (not served here): the dialog, loading and toast view bases and their handles.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AiForms.Dialogs.Abstractions
{
    public interface IDialogNotifier
    {
        void Complete();
        void Cancel();
    }

    public interface IReusableDialog : IDisposable
    {
        Task<bool> ShowAsync();
    }

    public interface IReusableLoading : IDisposable
    {
        Task StartAsync(Func<IProgress<double>, Task> action);
    }

    // Lifecycle: SetUp, RunPresentationAnimation; on Complete/Cancel RunDismissalAnimation,
    // TearDown; Destroy when the dialog is disposed.
    public class DialogView : ContentView
    {
        public IDialogNotifier DialogNotifier { get; internal set; }

        public virtual void SetUp() { }
        public virtual void TearDown() { }
        public virtual void RunPresentationAnimation() { }
        public virtual void RunDismissalAnimation() { }
        public virtual void Destroy() { }
    }

    public class LoadingView : ContentView
    {
    }

    public class ToastView : ContentView
    {
    }
}
