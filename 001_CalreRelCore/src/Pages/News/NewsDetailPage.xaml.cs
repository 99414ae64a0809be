/*
 * Declares a Xamarin.Forms page that MvvmCross shows in the detail area of a master-detail layout,
 * wrapped in a navigation page and kept in back history.
 */
namespace CalreRel.Core.Pages.News
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxMasterDetailPagePresentationAttribute(MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, Position = MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class NewsDetailPage
    {
        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public NewsDetailPage()
        {
            // Builds the controls declared in the page's XAML, which is compiled at build time.
            this.InitializeComponent();
        }
        #endregion
    }
}
