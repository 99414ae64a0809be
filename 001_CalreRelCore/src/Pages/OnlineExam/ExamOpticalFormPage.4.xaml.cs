/*
 * Builds the page's visual tree from its XAML at runtime, then looks up the named list and timer
 * elements and stores them in fields for the rest of the partial class to use.
 */
using CalreRel.Core.Constants;
using CalreRel.Core.Converters;
using CalreRel.Core.Pages.Shared;
using CalreRel.Core.Utils;
using CalreRel.Core.ViewModels.OnlineExam;
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Forms.Core;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CalreRel.Core.Pages.OnlineExam
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	public partial class ExamOpticalFormPage : MvxContentPage<ExamOpticalFormViewModel>
	{
		private void __InitComponentRuntime(){
			LoadFromXaml(typeof(ExamOpticalFormPage));
			// FindByName only succeeds after LoadFromXaml has created the tree, and the string
			// must match the element's x:Name exactly; a mismatch leaves the field null.
			flowListView = this.FindByName<FlowListView>("flowListView");
			// The misspelt name "timerCotrol" must stay as it is while the XAML uses that
			// spelling.
			timerCotrol = this.FindByName<CalreRel.Core.Controls.TimerControl>("timerCotrol");
		}

		private sealed class DisplayState
		{
			public DisplayState()
			{
			}
		}
	}
}
