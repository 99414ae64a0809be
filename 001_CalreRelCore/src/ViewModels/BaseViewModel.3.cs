/*
 * Generic view model bases that take a navigation parameter, with or without a result type.
 * Prepare stays abstract, so every derived view model must handle its parameter.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace CalreRel.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        protected BaseViewModel() : base() { }

        public abstract void Prepare(TParameter parameter);
    }

    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        protected BaseViewModel() : base() { }

        public abstract void Prepare(TParameter parameter);
    }
}
