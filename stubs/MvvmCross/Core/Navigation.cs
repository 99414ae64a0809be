// Stand-in for MvvmCross (not served by any registry here): the navigation service contract as
// the app calls it. The working implementation is in MvvmCross.Forms (MvxNavigationService).
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        /// <summary>Shows TViewModel without a parameter (Prepare is not called).</summary>
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        /// <summary>Shows TViewModel after Prepare(param) when it takes a TParameter.</summary>
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        /// <summary>Shows TViewModel and completes with the value it closes with (default if it closes without one).</summary>
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        /// <summary>Removes the view model's page from the screen and destroys the view model.</summary>
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

        /// <summary>Hands result to whoever awaits Navigate for this view model, then closes it.</summary>
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    }
}
