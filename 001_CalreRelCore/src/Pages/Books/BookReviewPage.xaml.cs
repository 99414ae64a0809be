/*
 * Detail page, shown inside a navigation page, that on its first appearance replaces the view
 * model's page-change callback with one that does nothing.
 */
using CalreRel.Core.ViewModels.Books;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Books
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(position: MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class BookReviewPage : MvvmCross.Forms.Views.MvxContentPage<BookReviewViewModel>
    {
        /// <summary>
        /// Set in the constructor and cleared on the first OnAppearing, so the callback swap runs
        /// once per page instance even when the page reappears.
        /// </summary>
        private bool _firstTime;


        public BookReviewPage()
        {
            _firstTime = true;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            if (_firstTime) {
                // ViewModel must already be set here, or this line throws; any callback it held is
                // discarded.
                base.ViewModel.OnPageChanged = page => { };
                _firstTime = false;
            }

            base.OnAppearing();
        }
    }
}
