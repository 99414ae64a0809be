// Stand-in for MvvmCross.Forms (not served by any registry here): the page, list and cell types
// the app's XAML and code-behind derive from. A page gets its view model from the navigation
// service: ViewModel is set, BindingContext follows it, then OnViewModelSet() runs.
using MvvmCross.Forms.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    /// <summary>What the presenter needs from any MvvmCross page.</summary>
    internal interface IMvxFormsPage
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public class MvxContentPage : ContentPage, IMvxFormsPage
    {
        private IMvxViewModel _viewModel;

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; BindingContext = value; OnViewModelSet(); }
        }

        /// <summary>Runs after ViewModel (and BindingContext) has been set.</summary>
        protected virtual void OnViewModelSet()
        {
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }

    public class MvxMasterDetailPage : MasterDetailPage, IMvxFormsPage
    {
        private IMvxViewModel _viewModel;

        public MvxMasterDetailPage()
        {
            // Opening or closing the menu changes what the user sees.
            IsPresentedChanged += (s, e) => MvxFormsPagePresenter.Update();
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; BindingContext = value; OnViewModelSet(); }
        }

        protected virtual void OnViewModelSet()
        {
        }
    }

    public class MvxMasterDetailPage<TViewModel> : MvxMasterDetailPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }

    public class MvxTabbedPage : TabbedPage, IMvxFormsPage
    {
        private IMvxViewModel _viewModel;

        public MvxTabbedPage()
        {
            // Switching tabs changes what the user sees.
            CurrentPageChanged += (s, e) => MvxFormsPagePresenter.Update();
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set { _viewModel = value; BindingContext = value; OnViewModelSet(); }
        }

        protected virtual void OnViewModelSet()
        {
        }
    }

    public class MvxTabbedPage<TViewModel> : MvxTabbedPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>The navigation page the presenter wraps pages in (styled by the app's Widgets.xaml).</summary>
    public class MvxNavigationPage : NavigationPage
    {
        public MvxNavigationPage()
        {
            Hook();
        }

        public MvxNavigationPage(Page root) : base(root)
        {
            Hook();
        }

        private void Hook()
        {
            // A page popped by anyone (back button, app code) leaves the screen: its view model is destroyed.
            Popped += (s, e) => MvxFormsPagePresenter.Update();
            PoppedToRoot += (s, e) => MvxFormsPagePresenter.Update();
        }
    }

    public class MvxListView : ListView
    {
        public MvxListView()
        {
        }

        public MvxListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }

    public class MvxViewCell : ViewCell
    {
    }
}
