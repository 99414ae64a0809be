/*
 * Lets the user draw freehand strokes over the page with SkiaSharp, undo and redo them, and save
 * them to LiteDB. Touch events build in-progress paths in temporaryPaths, keyed by touch id. When
 * a touch is released, its path moves onto the completedPaths stack, and OnPainting redraws that
 * stack oldest first. Undo and Redo move strokes between completedPaths and deletedPaths. Strokes
 * supplied by the view model arrive through SavedStrokesAdded, and the next paint pushes them onto
 * completedPaths. Saving deletes the records from ViewModel.GetStrokes and writes one record per
 * completed stroke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.SmartBook;
using CalreRel.Core.Services;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SmartBook
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxModalPresentation(NoHistory = false)]
	public partial class SmartBookPage : MvxContentPage<ViewModels.SmartBook.SmartBookViewModel>
	{
	    /// <summary>
	    /// Store used by the save and clear handlers to delete and upsert stroke records by id.
	    /// </summary>
	    private LiteDbService<DbStrokes> _dbStorokes;
	    /// <summary>
	    /// Only the clear handler sets this, and nothing here resets it, so after the first clear
	    /// every paint starts with a blank canvas.
	    /// </summary>
	    private bool bitmapChanged;
	    private SKCanvas canvas;


		/// <summary>
		/// Makes OnAppearing assign the view-model callbacks only once, even though the page can
		/// appear many times.
		/// </summary>
		private bool _firstTime = true;
		private static Color selectedColor => Color.CornflowerBlue;

		private static Color unSelectedColor => Color.Transparent;
		/// <summary>
		/// Keying by touch id lets several fingers draw separate paths at the same time.
		/// </summary>
		private readonly Dictionary<long, SKPath> temporaryPaths = new Dictionary<long, SKPath>();
		/// <summary>
		/// The top of the stack is the newest stroke, which is the one Undo pops.
		/// </summary>
		private readonly Stack<Models.Exam.SavedStrokes> completedPaths = new Stack<Models.Exam.SavedStrokes>();
		/// <summary>
		/// Holds strokes removed by Undo so Redo can restore them. Completing a new stroke empties
		/// it.
		/// </summary>
		private readonly Stack<Models.Exam.SavedStrokes> deletedPaths = new Stack<Models.Exam.SavedStrokes>();
		/// <summary>
		/// The view model's list is assigned here, not copied. OnPainting consumes it and then
		/// clears it.
		/// </summary>
		private List<Models.Exam.SavedStrokes> savedPaths = new List<Models.Exam.SavedStrokes>();
		private float _strokeWidth = 4;
		private ToolModes ToolMode { get; set; }

		private float StrokeWidth
		{
			get => _strokeWidth;
			set
			{
				// Skips the change notification when the width is unchanged.
				if (_strokeWidth == value)
				{
					return;
				}

				_strokeWidth = value;
				OnPropertyChanged(nameof(StrokeWidth));
			}
		}

		private SKColor _pencilColor = SKColors.Black;

		private SKColor PencilColor
		{
			get => _pencilColor;
			set
			{
				if (_pencilColor == value)
					return;

				_pencilColor = value;
				OnPropertyChanged(nameof(PencilColor));
			}
		}

		public SmartBookPage()
		{
			InitializeComponent();
			_dbStorokes = new LiteDbService<DbStrokes>();
		}

		protected override void OnAppearing()
		{
			if (_firstTime)
			{
				ViewModel.OnPageChanged = page => { };
				// Invalidating forces a paint, which is where the delivered strokes join
				// completedPaths.
				ViewModel.SavedStrokesAdded = savedStrokes =>
				{
					savedPaths = savedStrokes;
					skCanvasView.InvalidateSurface();
				};
				_firstTime = false;
			}

			base.OnAppearing();
		}

		private void OnPainting(object sender, SKPaintSurfaceEventArgs e)
		{
			SKSurface surface = e.Surface;
			canvas = surface.Canvas;

			if (bitmapChanged)
			{
				canvas.Clear();
			}

			// Loaded strokes with a null Path are skipped, since DrawPath needs a path.
			if (savedPaths.Any())
			{
				foreach (var path in savedPaths.Where(c => c.Path != null))
				{
					completedPaths.Push(path);
				}

				SetUndoRedoButtton();
				savedPaths.Clear();
			}

			// In eraser mode, a transparent colour with the Clear blend mode removes pixels
			// instead of painting over them.
			SKPaint paint = new SKPaint
			{
				IsAntialias = true,
				Style = SKPaintStyle.Stroke,
				StrokeJoin = SKStrokeJoin.Round,
				StrokeCap = SKStrokeCap.Round,
				Color = ToolMode == ToolModes.Eraser
					? SKColors.Transparent
					: PencilColor,
				StrokeWidth = StrokeWidth,
				BlendMode = ToolMode == ToolModes.Eraser
					? SKBlendMode.Clear
					: SKBlendMode.SrcOver,
				HintingLevel = SKPaintHinting.Full
			};

			// Live strokes are drawn with the current tool's paint before the completed ones.
			foreach (KeyValuePair<long, SKPath> entry in temporaryPaths)
			{
				canvas.DrawPath(entry.Value, paint);
			}

			// Completed strokes are a stack, so enumeration runs newest first. They are reversed
			// so the oldest is painted first, each with its stored colour and BlendMode.
			foreach (Models.Exam.SavedStrokes path in completedPaths.Reverse())
			{
				paint.Color = path.Color;
				paint.BlendMode = path.BlendMode;
				paint.StrokeWidth = path.StrokeWidth;
				canvas.DrawPath(path.Path, paint);
			}

			canvas.Flush();
		}

		private void OnClearButtonClicked(object sender, EventArgs args)
		{
			// Many handlers reset ViewModel.Duration to zero on user interaction.
			ViewModel.Duration = TimeSpan.Zero;
			completedPaths.Clear();
			temporaryPaths.Clear();
			deletedPaths.Clear();
			SetUndoRedoButtton();
			bitmapChanged = true;
			skCanvasView.InvalidateSurface();
		}

		private void OnSaveButtonClicked(object sender, EventArgs args)
		{
			// The using declaration disposes the loading dialog when the method returns.
			using var progress = UserDialogs.Instance.Loading("Kaydediliyor");
			// An empty canvas on save removes the stored strokes through
			// OnClearSavedStrokesClicked.
			if (!completedPaths.Any())
			{
				OnClearSavedStrokesClicked(sender, args);
			}
			else
			{
				// Reversing gives oldest-first order. For example, if A is drawn and then B, the
				// stack enumerates B then A, and the reversed order A then B gets PathOrder 0 and
				// 1.
				var paths = completedPaths
					.Reverse()
					.Where(c => c.Path != null);

				// Old records are deleted first, so the store holds only the current canvas and
				// does not pile up earlier saves.
				foreach (var stroke in ViewModel.GetStrokes())
				{
					_dbStorokes.Delete(new LiteDB.BsonValue(stroke.Id));
				}

				// QuestionId is set only in test mode. The path is stored as SVG path data and the
				// colour as a string.
				foreach (var (i, path) in paths.Select((path, i) => (i, path)))
				{
					var dbStroke = new DbStrokes
					{
						PathOrder = i,
						PageId = ViewModel.SelectedPage.PageId,
						QuestionId = ViewModel.IsTestMode
							? (int?) ViewModel.CurrentQuestion.QuestionId
							: null,
						IsTestMode = ViewModel.IsTestMode,
						IsNoteMode = ViewModel.IsNoteMode,
						Path = path.Path.ToSvgPathData(),
						BlendMode = path.BlendMode,
						Color = path.Color.ToString(),
						StrokeWidth = path.StrokeWidth
					};

					_dbStorokes.Upsert(dbStroke);
				}
			}

			ToastConfig.DefaultPosition = ToastPosition.Top;
			UserDialogs.Instance.Toast("Çizimleriniz Kaydedildi");
			ViewModel.HasSavedStrokes = true;
		}

		private void OnClearSavedStrokesClicked(object sender, EventArgs args)
		{
			var strokes = ViewModel.GetStrokes();
			foreach (var stroke in strokes)
			{
				_dbStorokes.Delete(new LiteDB.BsonValue(stroke.Id));
			}

			OnClearButtonClicked(sender, args);
			ToastConfig.DefaultPosition = ToastPosition.Top;
			UserDialogs.Instance.Toast("Çizimleriniz Silindi");
			ViewModel.HasSavedStrokes = false;
		}

		/// <summary>
		/// Any touch closes the colour and width pickers and shows the tool bar again.
		/// </summary>
		private void OnTouch(object sender, SKTouchEventArgs e)
		{
			colors.IsVisible = false;
			strokeWidths.IsVisible = false;
			tools.IsVisible = true;
			switch (e.ActionType)
			{
				case SKTouchAction.Pressed:
				{
					// A new press replaces any path already stored under the same touch id.
					SKPath path = new SKPath();
					path.MoveTo(e.Location);
					temporaryPaths[e.Id] = path;
					break;
				}

				case SKTouchAction.Moved:
				{
					// A move only extends the path while in contact and only if its press was
					// recorded.
					if (e.InContact && temporaryPaths.TryGetValue(e.Id, out SKPath path))
					{
						path.LineTo(e.Location);
					}

					break;
				}

				case SKTouchAction.Released:
				{
					if (temporaryPaths.TryGetValue(e.Id, out SKPath path))
					{
						// PencilColor is stored even for eraser strokes. With the Clear blend
						// mode, the colour has no effect.
						completedPaths.Push(new Models.Exam.SavedStrokes
						{
							Color = PencilColor,
							Path = path,
							StrokeWidth = StrokeWidth,
							BlendMode = ToolMode == ToolModes.Eraser
								? SKBlendMode.Clear
								: SKBlendMode.SrcOver
						});
						// A new stroke starts a new history branch, so the undone strokes can no
						// longer be redone.
						deletedPaths.Clear();
						SetUndoRedoButtton();
					}

					// The path is dropped from the live set whether or not it was completed.
					temporaryPaths.Remove(e.Id);
					break;
				}

				case SKTouchAction.Cancelled:
				{
					temporaryPaths.Remove(e.Id);
					break;
				}

				case SKTouchAction.Entered:
				case SKTouchAction.Exited:
					break;

				default:
					// Any action type not listed above throws.
					throw new ArgumentOutOfRangeException();
			}

			// Events without contact are not marked handled and do not trigger a redraw.
			if (e.InContact)
			{
				e.Handled = true;
				((SKCanvasView) sender).InvalidateSurface();
			}
		}

		private void OnHandButtonClicked(object sender, EventArgs e)
		{
			// Hand mode gives touches to mainLayout's gestures and turns off canvas touch events,
			// so drawing stops.
			mainLayout.AddGestures();
			ViewModel.Duration = TimeSpan.Zero;
			ToolMode = ToolModes.Hand;
			skCanvasView.EnableTouchEvents = false;
			this.pencilButton.BackgroundColor = unSelectedColor;
			this.handButton.BackgroundColor = selectedColor;
			this.eraserButton.BackgroundColor = unSelectedColor;
		}

		private void OnPencilButtonClicked(object sender, EventArgs e)
		{
			// Pencil mode reverses hand mode: the layout gestures are removed and canvas touches
			// are turned back on.
			mainLayout.RemoveGestures();
			ViewModel.Duration = TimeSpan.Zero;
			ToolMode = ToolModes.Pencil;
			skCanvasView.EnableTouchEvents = true;
			this.pencilButton.BackgroundColor = selectedColor;
			this.handButton.BackgroundColor = unSelectedColor;
			this.eraserButton.BackgroundColor = unSelectedColor;
        }

        private void ZoomInClicked(object sender, EventArgs e)
        {
			ViewModel.Duration = TimeSpan.Zero;
			this.mainLayout.ZoomIn();
        }

        private void ZoomOutClicked(object sender, EventArgs e)
        {
			ViewModel.Duration = TimeSpan.Zero;
			this.mainLayout.ZoomOut();
        }

        private void ResetScaleClicked(object sender, EventArgs e)
        {
        }

        private void OnEraserButtonClicked(object sender, EventArgs e)
		{
			// Only the tool and button highlights change here. Gestures and EnableTouchEvents keep
			// whatever the previous mode set.
			ToolMode = ToolModes.Eraser;
			this.pencilButton.BackgroundColor = unSelectedColor;
			this.handButton.BackgroundColor = unSelectedColor;
			this.eraserButton.BackgroundColor = selectedColor;
		}

		private void SelectColorButtonClicked(object sender, EventArgs e)
		{
			ViewModel.Duration = TimeSpan.Zero;
			colors.IsVisible = true;
			tools.IsVisible = false;
		}

		private void ChangeColorButtonClicked(object sender, EventArgs e)
		{
			// The button's CommandParameter must be a boxed SKColor, or the cast throws.
			var color = (SKColor) ((Button) sender).CommandParameter;
			PencilColor = color;
			this.colorFont.Color = color.ToFormsColor();
			CloseColorsButtonClicked(sender, e);
		}

		private void PencilButton_OnPressed(object sender, EventArgs e)
		{
			strokeWidths.IsVisible = true;
			tools.IsVisible = false;
		}

		private void CloseColorsButtonClicked(object sender, EventArgs e)
		{
			colors.IsVisible = false;
			tools.IsVisible = true;
		}

		private void ClosestrokeWidthsButtonClicked(object sender, EventArgs e)
		{
			strokeWidths.IsVisible = false;
			tools.IsVisible = true;
		}

		private void ChangeStrokeButtonClicked(object sender, EventArgs e)
		{
			// The parameter goes through Convert.ToInt32, so the stroke width is always a whole
			// number.
			StrokeWidth = Convert.ToInt32(((Button) sender).CommandParameter);
			ClosestrokeWidthsButtonClicked(sender, e);
		}

		private void ExitFullScreen(object sender, EventArgs e)
		{
			ViewModel.Duration = TimeSpan.Zero;
			DependencyService.Get<VideoLibrary.IStatusBar>().ShowStatusBar();
			NavigationPage.SetHasNavigationBar(this, true);
			fsFontImageSource.Glyph = "\U000F0293";
			// Each handler unsubscribes itself and subscribes the other one, so taps on the single
			// button alternate between full screen and normal view.
			fsButton.Clicked -= ExitFullScreen;
			fsButton.Clicked += ToFullScreen;
        }

        private void ToFullScreen(object sender, EventArgs e)
        {
			ViewModel.Duration = TimeSpan.Zero;
			DependencyService.Get<VideoLibrary.IStatusBar>().HideStatusBar();
			NavigationPage.SetHasNavigationBar(this, false);
			fsFontImageSource.Glyph = "\U000F0294";
			fsButton.Clicked -= ToFullScreen;
			fsButton.Clicked += ExitFullScreen;
        }

		private void Undo(object sender, EventArgs e)
		{
			if (!completedPaths.Any())
				return;

			// Undone strokes go to deletedPaths and stay there until Redo or a new stroke.
			var path = completedPaths.Pop();
			deletedPaths.Push(path);
			Task.Delay(1);
			skCanvasView.InvalidateSurface();
			SetUndoRedoButtton();
		}

		private void Redo(object sender, EventArgs e)
		{
			if (!deletedPaths.Any())
				return;

			// Redo pushes the stroke back, so it is painted last again, in its original position
			// in the order.
			var path = deletedPaths.Pop();
			completedPaths.Push(path);
			Task.Delay(1);
			skCanvasView.InvalidateSurface();
			SetUndoRedoButtton();
		}

		/// <summary>
		/// Each button is enabled only while its stack has something to move.
		/// </summary>
		private void SetUndoRedoButtton()
		{
			ViewModel.Duration = TimeSpan.Zero;
			undoButton.IsEnabled = completedPaths.Any();
			redoButton.IsEnabled = deletedPaths.Any();
		}
	}
}
