// Stand-in for MvvmCross (not served by any registry here): the navigation service behind
// IMvxNavigationService, on Xamarin.Forms through MvxFormsPagePresenter.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters;
using MvvmCross.Logging;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public class MvxNavigationService : IMvxNavigationService
    {
        /// <summary>
        /// Every overload in this stub ignores the presentation bundle and the cancellation token;
        /// MvvmCross passes the bundle's values on to the presenter.
        /// </summary>
        public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
        {
            var shown = await MvxFormsPagePresenter.Show(typeof(TViewModel), null);
            await shown.Initialized;
            return true;
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
        {
            var shown = await MvxFormsPagePresenter.Show(typeof(TViewModel), vm => Prepare(vm, param));
            await shown.Initialized;
            return true;
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
        {
            var closed = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            await MvxFormsPagePresenter.Show(typeof(TViewModel), vm =>
            {
                if (vm is IMvxViewModelResult<TResult> resultViewModel) resultViewModel.CloseCompletionSource = closed;
                else MvxLog.Warn($"{vm.GetType().Name} returns no {typeof(TResult).Name}; the navigation ends when it closes");
                MvxFormsPagePresenter.CancelOnDestroy(vm, closed);
                Prepare(vm, param);
            });
            try
            {
                return await closed.Task is TResult result ? result : default;
            }
            catch (OperationCanceledException)
            {
                return default;
            }
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
            => MvxFormsPagePresenter.Close(viewModel, null);

        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
            => MvxFormsPagePresenter.Close(viewModel, () => viewModel.CloseCompletionSource?.TrySetResult(result));

        private static void Prepare<TParameter>(IMvxViewModel vm, TParameter param)
        {
            // MvvmCross requires IMvxViewModel<TParameter> at compile time; this stub accepts any
            // view model and only logs a warning when it takes no such parameter.
            if (vm is IMvxViewModel<TParameter> prepared) prepared.Prepare(param);
            else MvxLog.Warn($"{vm.GetType().Name} takes no {typeof(TParameter).Name} parameter; Prepare was not called");
        }
    }
}
