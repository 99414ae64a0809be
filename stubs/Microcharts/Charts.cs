// Stand-in for Microcharts (not served by any registry here): the chart kinds and entries the view
// models build. A chart keeps its entries and settings; drawing is left to the view that shows it.
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    public class ChartEntry
    {
        public ChartEntry(float value) { Value = value; }
        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; } = SKColors.Black;
        public SKColor TextColor { get; set; } = SKColors.Gray;
        public SKColor ValueLabelColor { get; set; } = SKColors.Black;
    }

    /// <summary>The older name of a chart entry; the app uses both.</summary>
    public class Entry : ChartEntry
    {
        public Entry(float value) : base(value) { }
    }

    public abstract class Chart
    {
        private float? _maxValue;
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();
        public float LabelTextSize { get; set; } = 16;
        public SKColor BackgroundColor { get; set; } = SKColors.White;

        /// <summary>Top of the scale: the value set, else the largest entry (at least 0).</summary>
        public float MaxValue
        {
            get => _maxValue ?? Entries.Select(e => e.Value).DefaultIfEmpty(0).Max();
            set => _maxValue = value;
        }
    }

    public class BarChart : Chart { }
    public class PointChart : Chart { }
    public class LineChart : Chart { }
    public class DonutChart : Chart { }
    public class RadialGaugeChart : Chart { }
    public class RadarChart : Chart { }
}
