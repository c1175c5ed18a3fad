/*
 * Lets a list item report whether it is selected and whether it can be.
 */
namespace PriteTec.Core.Models.DisplayModels
{
    public interface IAutoScrollable
    {
        #region Properties

        bool IsSelected { get; }

        bool IsSelectable { get; }

        #endregion Properties
    }
}
