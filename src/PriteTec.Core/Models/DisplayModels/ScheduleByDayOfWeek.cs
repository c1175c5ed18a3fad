/*
 * Wraps one Timeline as a selectable weekday item with a fixed width. IsSelectable is always true,
 * and the selection and NC flags are derived from IsSelected and the timeline's NCs.
 */
using MvvmHelpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.Models.DisplayModels
{
    public class ScheduleByDayOfWeek : ObservableObject, IAutoScrollable
    {
        private bool _isSelected;

        public ScheduleByDayOfWeek(Timeline timeline, double width)
        {
            Timeline = timeline;
            Width = width;
        }

        public Timeline Timeline { get; private set; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // DayOfMonthSelection is computed from _isSelected, so its change notice is raised
                // here.
                OnPropertyChanged(nameof(DayOfMonthSelection));
            }
        }
        public bool IsSelectable => true;
        /// <summary>
        /// Takes the first three letters of the DayOfWeek name, so Wednesday gives Wed.
        /// </summary>
        public string Label => Timeline.Date.DayOfWeek.ToString().Substring(0, 3);

        public double Width { get; private set; }

        public bool HasNonConformity => Timeline.NCs.Any();

        public void SetTimelineNCs(List<NC> ncs)
        {
            // A null list becomes an empty one so that Any() always has a list. The notice then
            // updates bindings of the derived flag.
            Timeline.NCs = ncs ?? new List<NC>();
            OnPropertyChanged(nameof(HasNonConformity));
        }

        public DayOfMonthSelection DayOfMonthSelection => IsSelected ? DayOfMonthSelection.Selected : DayOfMonthSelection.Selectable;
    }
}
