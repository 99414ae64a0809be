/*
 * Keeps the completion source that callers awaiting this view model's result wait on, and raises a
 * property change when it is replaced. When the view is finally destroyed, a still-pending source
 * is cancelled so that any awaiting caller is released.
 */
using MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace CalreRel.Core.ViewModels
{
    public abstract class BaseViewModelResult<TResult> : BaseViewModel, IMvxViewModelResult<TResult>
    {
        private TaskCompletionSource<object> closeCompletionSource;


        TaskCompletionSource<object> _closeCompletionSource;
        public TaskCompletionSource<object> CloseCompletionSource
        {
            get => _closeCompletionSource;
            set
            {
                if (Equals(_closeCompletionSource, value))
                    return;
                _closeCompletionSource = value;
                RaisePropertyChanged(() => CloseCompletionSource);
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                // Only a task that is still pending and not faulted is cancelled. A view destroyed
                // without finishing keeps its result pending.
                if (CloseCompletionSource?.Task.IsCompleted == false && !CloseCompletionSource.Task.IsFaulted)
                    CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }
}
