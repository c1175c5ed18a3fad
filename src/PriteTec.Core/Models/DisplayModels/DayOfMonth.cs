/*
 * Observable state of one calendar day cell: its date, its selection state, fixed enabled, locked
 * and past-date flags, and an NC marker that can change. DayOfMonthSelection is the settable
 * selection value, and each set keeps IsSelected in step with it.
 */
using MvvmHelpers;
using PriteTec.Core.Commands;
using PriteTec.Core.Models.Enums;
using System;
using System.Runtime.CompilerServices;

namespace PriteTec.Core.Models.DisplayModels
{
    public class DayOfMonth : ObservableObject, IAutoScrollable
    {
        private DayOfMonthSelection _dayOfMonthSelection;
        private bool _hasNonConformity;

        public DayOfMonth(DateTime date, bool isSelected, bool isSelectable, bool isEnabled, bool isLocked, bool hasNonConformity, bool isPastDate)
        {
            IsSelectable = isSelectable;
            IsSelected = isSelected;
            IsEnabled = isEnabled;
            IsLocked = isLocked;
            IsPastDate = isPastDate;
            Date = date;
            // Selection wins over selectability. isSelected true gives Selected whatever
            // isSelectable is; otherwise the value is Selectable or None. The setter then
            // reassigns IsSelected from this value.
            DayOfMonthSelection = isSelected ? DayOfMonthSelection.Selected : isSelectable ? DayOfMonthSelection.Selectable : DayOfMonthSelection.None;
            _hasNonConformity = hasNonConformity;
        }

        public DateTime Date { get; }

        public DayOfMonthSelection DayOfMonthSelection
        {
            get { return _dayOfMonthSelection; }
            set
            {
                SetProperty(ref _dayOfMonthSelection, value);
                IsSelected = value == DayOfMonthSelection.Selected;
            }
        }

        public bool IsSelected { get; private set; }

        public bool IsSelectable { get; }

        public bool IsEnabled { get; }

        public bool IsLocked { get; }

        public bool IsPastDate { get;  }

        /// <summary>
        /// Only past, selectable and unlocked days are editable, so a selectable past day that is
        /// locked is not.
        /// </summary>
        public bool IsEditable => this.IsPastDate && this.IsSelectable && !this.IsLocked;

        public bool HasNonConformity 
        {
            get => _hasNonConformity;
            set => SetProperty(ref _hasNonConformity, value);
        }
    }
}
