/*
 * These generic bases pair the shared view models with MvvmCross interfaces for a typed parameter
 * and, in the second class, a typed result.
 */
using MvvmCross.ViewModels;

namespace CalreRel.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        protected BaseViewModel() { }
    }

    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        protected BaseViewModel() { }
    }
}
