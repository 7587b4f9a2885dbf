// Stand-in for MvvmCross (not served here): the navigation service and the view presenter base.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    // Each navigation builds a new view model, runs Start, Prepare, Prepare(param), starts Initialize
    // and hands the view model to the IMvxViewPresenter registered in the container.
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxIoCProvider _ioc;

        public MvxNavigationService()
        {
            _ioc = Mvx.IoCProvider;
        }

        private IMvxViewPresenter Presenter => _ioc.Resolve<IMvxViewPresenter>();

        public Task Navigate<TViewModel>() where TViewModel : IMvxViewModel
            => Show(typeof(TViewModel), vm => { });

        public Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
            => Show(typeof(TViewModel), vm => ((IMvxViewModel<TParameter>)vm).Prepare(param));

        public Task<bool> Close(IMvxViewModel viewModel) => Presenter.Close(viewModel);

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Presenter.ChangePresentation(hint);

        private async Task Show(Type viewModelType, Action<IMvxViewModel> prepareWithParameter)
        {
            try
            {
                var viewModel = (IMvxViewModel)_ioc.IoCConstruct(viewModelType);
                viewModel.Start();
                viewModel.Prepare();
                prepareWithParameter(viewModel);
                viewModel.InitializeTask = RunInitialize(viewModel);
                await Presenter.Show(new MvxViewModelRequest(viewModelType, viewModel));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"Navigation to {viewModelType.Name} failed: {e}");
                throw;
            }
        }

        /// <summary>
        /// Logs and rethrows, so a failed Initialize leaves InitializeTask faulted, whereas
        /// MvvmCross wraps Initialize in an MvxNotifyTask that catches the exception.
        /// </summary>
        private static async Task RunInitialize(IMvxViewModel viewModel)
        {
            try
            {
                await viewModel.Initialize();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{viewModel.GetType().Name}.Initialize failed: {e}");
                throw;
            }
        }
    }
}

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint;
    }

    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        private readonly ConcurrentDictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers
            = new ConcurrentDictionary<Type, Func<MvxPresentationHint, Task<bool>>>();

        public abstract Task<bool> Show(MvxViewModelRequest request);

        public abstract Task<bool> Close(IMvxViewModel viewModel);

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint
        {
            _hintHandlers[typeof(THint)] = hint => action((THint)hint);
        }

        // Routes the hint to the handler registered for its exact type; false when there is none.
        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
            => _hintHandlers.TryGetValue(hint.GetType(), out var handler) ? handler(hint) : Task.FromResult(false);
    }
}
