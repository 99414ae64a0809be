namespace CalreRel.Core.Pages.UserStatistics
{
	using CalreRel.Core.ViewModels.UserStatistics;
	using MvvmCross.Forms.Presenters.Attributes;
	using MvvmCross.Forms.Views;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(Position=MasterDetailPosition.Detail, WrapInNavigationPage=true)]
	public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
	{
	}
}
