/*
 * A manual entry: its title, an icon image string and a list of Carousel views.
 */
using System.Collections.Generic;

namespace PriteTec.Core.Models.DisplayModels
{
    public class UserManual
    {
        public string Title { get; set; }

        public string IconImage { get; set; }
        public List<Carousel> CarouselViews { get; set; }
    }
}
