// Stand-in for AiForms.Dialogs (not served here): shows dialogs, loadings and toasts (no renderer draws them) and records them; the user closes a dialog through its DialogNotifier.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;

namespace AiForms.Dialogs
{
    public interface IDialog
    {
        Task<bool> ShowAsync<TView>(object viewModel = null) where TView : DialogView, new();
        IReusableDialog Create<TView>(object viewModel = null) where TView : DialogView, new();
    }

    public interface ILoading
    {
        IReusableLoading Create<TView>(object viewModel = null) where TView : LoadingView, new();
        void Hide();
    }

    public interface IToast
    {
        void Show<TView>(object viewModel = null) where TView : ToastView, new();
    }

    public sealed class Dialog : IDialog
    {
        public static IDialog Instance { get; } = new Dialog();

        // Every dialog shown, in order, and the one on screen now (null when none).
        public static List<DialogView> Shown { get; } = new List<DialogView>();
        public static DialogView Current { get; private set; }

        public async Task<bool> ShowAsync<TView>(object viewModel = null) where TView : DialogView, new()
        {
            using (var dialog = Create<TView>(viewModel))
                return await dialog.ShowAsync();
        }

        public IReusableDialog Create<TView>(object viewModel = null) where TView : DialogView, new() =>
            new ReusableDialog(new TView { BindingContext = viewModel });

        private sealed class ReusableDialog : IReusableDialog, IDialogNotifier
        {
            private readonly DialogView _view;
            private TaskCompletionSource<bool> _result;

            public ReusableDialog(DialogView view)
            {
                _view = view;
                view.DialogNotifier = this;
            }

            public Task<bool> ShowAsync()
            {
                var result = new TaskCompletionSource<bool>();
                _result = result;
                _view.SetUp();
                lock (Shown)
                    Shown.Add(_view);
                Current = _view;
                _view.RunPresentationAnimation();
                return result.Task;
            }

            public void Complete() => Dismiss(true);
            public void Cancel() => Dismiss(false);

            private void Dismiss(bool completed)
            {
                var result = Interlocked.Exchange(ref _result, null);
                if (result == null)
                    return;
                _view.RunDismissalAnimation();
                _view.TearDown();
                if (Current == _view)
                    Current = null;
                result.SetResult(completed);
            }

            public void Dispose() => _view.Destroy();
        }
    }

    public sealed class Loading : ILoading
    {
        public static ILoading Instance { get; } = new Loading();

        // Every loading shown, in order, and the one on screen now (null when none).
        public static List<LoadingView> Shown { get; } = new List<LoadingView>();
        public static LoadingView Current { get; private set; }

        public IReusableLoading Create<TView>(object viewModel = null) where TView : LoadingView, new() =>
            new ReusableLoading(new TView { BindingContext = viewModel });

        /// <summary>
        /// Only clears Current. The library also takes the loading off the screen.
        /// </summary>
        public void Hide() => Current = null;

        // Shown while the action runs; the action reports its progress, which nothing draws here.
        private sealed class ReusableLoading : IReusableLoading, IProgress<double>
        {
            private readonly LoadingView _view;

            public ReusableLoading(LoadingView view) => _view = view;

            public async Task StartAsync(Func<IProgress<double>, Task> action)
            {
                lock (Shown)
                    Shown.Add(_view);
                Current = _view;
                try
                {
                    await action(this);
                }
                finally
                {
                    if (Current == _view)
                        Current = null;
                }
            }

            public void Report(double value) { }

            public void Dispose() { }
        }
    }

    public sealed class Toast : IToast
    {
        public static IToast Instance { get; } = new Toast();

        // Every toast shown, in order.
        public static List<ToastView> Shown { get; } = new List<ToastView>();

        /// <summary>
        /// Only records the toast. The library shows it and hides it after the view's Duration.
        /// </summary>
        public void Show<TView>(object viewModel = null) where TView : ToastView, new()
        {
            var view = new TView { BindingContext = viewModel };
            lock (Shown)
                Shown.Add(view);
        }
    }
}
