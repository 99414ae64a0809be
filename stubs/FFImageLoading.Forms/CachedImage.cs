// Stand-in for FFImageLoading.Forms (not served by any registry here): the image view the pages
// declare in XAML, holding its source and loading settings as bindable properties.
using System;
using System.Collections.Generic;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// In this stub the view only stores these values: setting Source fetches, caches, transforms
    /// and draws nothing, and the Downsample, fade and Transformations settings have no effect. The
    /// FFImageLoading CachedImage, by contrast, loads the image from its source through its cache
    /// and renders it.
    /// </summary>
    public class CachedImage : View
    {
        static BindableProperty P<T>(string name, T def = default) =>
            BindableProperty.Create(name, typeof(T), typeof(CachedImage), def);

        public static readonly BindableProperty SourceProperty = P<ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = P(nameof(Aspect), Aspect.AspectFit);
        public static readonly BindableProperty LoadingPlaceholderProperty = P<ImageSource>(nameof(LoadingPlaceholder));
        public static readonly BindableProperty LoadingPriorityProperty = P(nameof(LoadingPriority), LoadingPriority.Normal);
        public static readonly BindableProperty CacheTypeProperty = P(nameof(CacheType), CacheType.Disk);
        public static readonly BindableProperty CacheDurationProperty = P(nameof(CacheDuration), TimeSpan.FromDays(30));
        public static readonly BindableProperty BitmapOptimizationsProperty = P(nameof(BitmapOptimizations), true);
        public static readonly BindableProperty DownsampleToViewSizeProperty = P(nameof(DownsampleToViewSize), false);
        public static readonly BindableProperty DownsampleUseDipUnitsProperty = P(nameof(DownsampleUseDipUnits), false);
        public static readonly BindableProperty DownsampleWidthProperty = P(nameof(DownsampleWidth), 0d);
        public static readonly BindableProperty FadeAnimationEnabledProperty = P(nameof(FadeAnimationEnabled), true);
        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations),
            typeof(List<ITransformation>), typeof(CachedImage), null, defaultValueCreator: _ => new List<ITransformation>());

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public LoadingPriority LoadingPriority { get => (LoadingPriority)GetValue(LoadingPriorityProperty); set => SetValue(LoadingPriorityProperty, value); }
        public CacheType CacheType { get => (CacheType)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }
        public TimeSpan CacheDuration { get => (TimeSpan)GetValue(CacheDurationProperty); set => SetValue(CacheDurationProperty, value); }
        public bool BitmapOptimizations { get => (bool)GetValue(BitmapOptimizationsProperty); set => SetValue(BitmapOptimizationsProperty, value); }
        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
        public bool DownsampleUseDipUnits { get => (bool)GetValue(DownsampleUseDipUnitsProperty); set => SetValue(DownsampleUseDipUnitsProperty, value); }
        public double DownsampleWidth { get => (double)GetValue(DownsampleWidthProperty); set => SetValue(DownsampleWidthProperty, value); }
        public bool FadeAnimationEnabled { get => (bool)GetValue(FadeAnimationEnabledProperty); set => SetValue(FadeAnimationEnabledProperty, value); }
        public List<ITransformation> Transformations { get => (List<ITransformation>)GetValue(TransformationsProperty); set => SetValue(TransformationsProperty, value); }
    }
}
