/*
 * Wraps a timeline for a bar chart and fixes its total work time once, at construction. It never
 * reports itself as selected or selectable.
 */
using MvvmHelpers;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using System;
using System.Linq;

namespace PriteTec.Core.Models.DisplayModels
{
    public class BarChartTimeline : ObservableObject, IAutoScrollable
    {
        public BarChartTimeline(Timeline timeline, DateTime now)
        {
            Timeline = timeline;

            // Today's timeline asks the timeline for its total up to now. Any other day sums the
            // minutes of its work segments, so segments of 90 and 30 minutes give two hours.
            if (timeline.Date == now.Date)
            {
                TotalWork = timeline.GetTotalWorkTime(now);
            }
            else
            {
                TotalWork = TimeSpan.FromMinutes(timeline.WorkSegments.Select(s => s.Range.TotalMinutes).Sum());
            }
        }

        public Timeline Timeline { get; private set; }
        public TimeSpan TotalWork { get; private set; }

        public bool IsSelected { get => false; }
        public bool IsSelectable { get => false; }
    }
}
