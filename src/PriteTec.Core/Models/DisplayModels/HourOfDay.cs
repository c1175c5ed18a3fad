/*
 * Observable state of one hour slot. The hour offset and the selectable and selected flags are
 * fixed at construction, while the work type and NC marker can change and raise property-change
 * notices through SetProperty.
 */
using MvvmHelpers;
using System;

namespace PriteTec.Core.Models.DisplayModels
{
    public class HourOfDay : ObservableObject, IAutoScrollable
    {
        private string _workType;
        private bool _hasNonConformity;

        public HourOfDay(TimeSpan hour, string workType, bool isSelectable, bool isSelected, bool hasNonConformity)
        {
            // Fields are set directly here, so no change notices are raised during construction.
            _workType = workType;
            Hour = hour;
            IsSelectable = isSelectable;
            IsSelected = isSelected;
            _hasNonConformity = hasNonConformity;
        }
        public TimeSpan Hour { get; }
        public string WorkType
        {
            get => _workType;
            set => SetProperty(ref _workType, value);
        }
        public bool IsSelected { get; } 
        public bool IsSelectable { get; } 
        public bool HasNonConformity
        {
            get => _hasNonConformity;
            set => SetProperty(ref _hasNonConformity, value);
        }
    }
}
