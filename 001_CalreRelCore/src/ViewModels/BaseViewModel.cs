/*
 * Adds generic view model bases that take a navigation parameter, optionally with a result. Each
 * combines an existing base class with the matching MvvmCross IMvxViewModel interface. Both bodies
 * are empty, so all members come from the bases.
 */
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Extensions;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.HomePage;
using CalreRel.Core.Models.Main;
using CalreRel.Core.Models.Notification;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels;
using Flurl;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
       
    }

    /// <summary>
    /// The two-argument form derives from BaseViewModelResult&lt;TResult&gt; instead of
    /// BaseViewModel, pairing it with IMvxViewModel&lt;TParameter, TResult&gt;.
    /// </summary>
    public abstract class BaseViewModel<TParameter, TResult>
        : BaseViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        
    }
}
