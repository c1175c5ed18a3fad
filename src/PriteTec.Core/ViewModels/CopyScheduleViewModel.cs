/*
 * Lets the user choose which other weekdays should receive the schedule of a parent's source day,
 * then passes the chosen days to that parent and closes the modal. Init must run first. It stores
 * the parent, marks the source day, and builds one list item per weekday from Monday to Sunday.
 * Each item's toggle writes straight into a shared seven-slot flag list. The copy command reads
 * those flags back, leaves out the source day, awaits the parent's CopySchedule and pops this
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PriteTec.Core.Commands;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
    public class CopyScheduleViewModel : BaseViewModelModal
    {
        /// <summary>
        /// One flag per day, indexed by the DayOfWeek number, so slot 0 is Sunday and slot 6 is
        /// Saturday.
        /// </summary>
        private readonly List<bool> _daysOfWeek = Enumerable.Repeat(false, 7).ToList();
        /// <summary>
        /// Set by Init and read by the copy command, so the command needs Init to have run.
        /// </summary>
        private ICopySchedule _parent;

        public CopyScheduleViewModel(IMessagingService messagingService) : base(messagingService)
        {
        }

        public void Init(ICopySchedule parent)
        {
            _parent = parent;
            _daysOfWeek[(int)parent.CopyFrom] = true;

            List<ListControlItem> items = new List<ListControlItem>(7);
            // Running i from 1 to 7 and taking i % 7 gives 1 to 6 and then 0, so the list starts
            // on Monday and ends on Sunday.
            for (int i = 1; i < 8; i++)
            {
                int dayIndex = i % 7;
                if ((int)parent.CopyFrom == dayIndex)
                {
                    // The source day is shown as a label rather than a toggle, so the user cannot
                    // select or clear it.
                    items.Add(ListControlItem.CreateLabel("\uf0c5", $"Copy {ToDayOfWeeksName(dayIndex)}'s Schedule", "Orange"));
                }
                else
                {
                    // dayIndex is declared inside the loop, so each toggle callback captures its
                    // own day rather than the loop's final value.
                    items.Add(
                        ListControlItem.CreateToggle(ToDayOfWeeksName(dayIndex), _daysOfWeek[dayIndex],
                            (data) => _daysOfWeek[dayIndex] = (bool) data)
                    );
                }
            }

            DaysOfWeekList = items;
        }

        private List<ListControlItem> _daysOfWeekList;

        public List<ListControlItem> DaysOfWeekList
        {
            get => _daysOfWeekList;
            private set => SetProperty(ref _daysOfWeekList, value);
        }

        public string CopyScheduleButtonText => "Copy";

        private ICommand _copyScheduleCommand;

        public ICommand CopyScheduleCommand =>
            _copyScheduleCommand ??= new AnonymousCommand(async () =>
            {
                List<DayOfWeek> daysToCopy = new List<DayOfWeek>();
                for (int i = 0; i < 7; i++)
                {
                    // Init sets the source day's flag to true, so this check keeps that day out of
                    // the copy targets.
                    if (_daysOfWeek[i] && (int)_parent.CopyFrom != i)
                    {
                        daysToCopy.Add((DayOfWeek)i);
                    }
                }

                await _parent.CopySchedule(daysToCopy);
                _messagingService.PopModalPage(this);
            });

        private string ToDayOfWeeksName(int dayOfWeekIndex)
        {
            switch (dayOfWeekIndex)
            {
                case 0:
                    return "Sunday";
                case 1:
                    return "Monday";
                case 2:
                    return "Tuesday";
                case 3:
                    return "Wednesday";
                case 4:
                    return "Thursday";
                case 5:
                    return "Friday";
                case 6:
                    return "Saturday";
                default:
                    // Only indexes 0 to 6 have names; any other value throws.
                    throw new Exception();
            }
        }
    }
}
