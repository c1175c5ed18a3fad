/*
 * Rest hours are set by callers; work hours are derived as Midnight24's total hours minus rest,
 * times seven for the 7-day figure.
 */
using PriteTec.Core.Services;

namespace PriteTec.Core.Models.DataModels
{
    public class RestCheckResults
    {
        public double WorkCheck24h => DateTimeProviderService.Midnight24.TotalHours - RestCheck24h;

        public double RestCheck24h { get; set; }

        public double WorkCheck7d => 7 * DateTimeProviderService.Midnight24.TotalHours - RestCheck7d;
        public double RestCheck7d { get; set; }
    }
}
