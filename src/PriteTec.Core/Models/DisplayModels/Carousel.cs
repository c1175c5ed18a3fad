/*
 * Holds a title, a description and an image string for one carousel entry.
 */
namespace PriteTec.Core.Models.DisplayModels
{
    public class Carousel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
    }
}
