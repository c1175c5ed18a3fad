/*
 * Turns the NCs in a parent view model's timelines into a grouped list. Init flattens every
 * timeline's NCs, keeps only those starting at or before ToFilter when a filter is set, and sorts
 * them newest first by OccurredOn. It then groups them under a date label and notifies the view of
 * NcDetailsDisplay and ListHeight. With a filter the label is the full day and month; without one
 * it is the weekday name. ListHeight estimates the list's pixel height from the number of groups
 * and rows.
 */
using PriteTec.Core.Helpers;
using PriteTec.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.ViewModels
{
    public class NCsDetailViewModel : BaseViewModelModal
    {
        private readonly ISeafarerService _seafarerService;

        public NCsDetailViewModel(IMessagingService messagingService, ISeafarerService seafarerService) : base(messagingService)
        {
            _seafarerService = seafarerService;
        }

        public void Init(INCsDetail parentViewModel)
        {
            // One regime, taken from the first timeline's date, describes every NC. Timelines must
            // not be empty, since FirstOrDefault then returns null and reading Date throws.
            var regime = _seafarerService.GetRegime(parentViewModel.Timelines.FirstOrDefault().Date);
            var ncs = parentViewModel.Timelines.SelectMany(t => t.NCs).Where(nc =>
            {
                if (parentViewModel.ToFilter != null)
                {
                    // Inclusive: an NC starting exactly at ToFilter is kept.
                    return nc.StartDateTime <= parentViewModel.ToFilter;
                }
                return true;
            }).OrderByDescending(x => x.OccurredOn);
            NcDetailsDisplay = new List<GroupedNCDetailsModel>();
            foreach (var nc in ncs)
            {
                var dayMonthLabel = nc.OccurredOn.DisplayFullDayMonthYear();
                var timeLabel = nc.StartDateTime.ToDisplayTime() + " - " + nc.EndDateTime.ToDisplayTime();
                var description = nc.Description(regime);
                // Groups are keyed by this label alone, so without a filter NCs on the same
                // weekday in different weeks share one group.
                var dateLabel = parentViewModel.ToFilter != null ? nc.OccurredOn.DisplayFullDayMonth() : nc.OccurredOn.ToString("dddd");
                // Groups appear in the order their first NC is met, which is newest first.
                var detail = NcDetailsDisplay.FirstOrDefault(x => x.Date == dateLabel);
                if (detail != null)
                {
                    detail.Add(new NCDetailsModel { Time = timeLabel, Description = description });
                }
                else
                {
                    var groupNCDetails = new GroupedNCDetailsModel { Date = dateLabel };
                    groupNCDetails.Add(new NCDetailsModel { Time = timeLabel, Description = description });
                    NcDetailsDisplay.Add(groupNCDetails);
                }
            }
            OnPropertyChanged("ListHeight");
            OnPropertyChanged("NcDetailsDisplay");
        }

        public List<GroupedNCDetailsModel> NcDetailsDisplay { get; private set; }

        public double ListHeight
        {
            get
            {
                // Allows 45 per group header and 60 per row; for example, 2 groups holding 3 NCs
                // give 2*45 + 3*60 = 270. It is 0 before Init runs.
                return NcDetailsDisplay != null ? NcDetailsDisplay.Count() * 45 + NcDetailsDisplay.Sum(x => x.Count) * 60 : 0;
            }
        }
    }

    public class NCDetailsModel
    {
        public string Time { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Each group is itself the list of its rows, with Date as the header for grouped list binding.
    /// </summary>
    public class GroupedNCDetailsModel : List<NCDetailsModel>
    {
        public string Date { get; set; }
    }
}
