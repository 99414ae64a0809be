using CarouselView.FormsPlugin.Abstractions;
using CalreRel.Core.Controls;
using CalreRel.Core.ViewModels.Home;
using CalreRel.Models;
using FFImageLoading.Forms;
using Microcharts;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Json;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Color = Microcharts.Color;

namespace CalreRel.Core.Pages.Home
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, Icon = "logo", WrapInNavigationPage = true, NoHistory = true)]
	public partial class HomePage : MvxContentPage<HomeViewModel>
	{
		
	}
}
