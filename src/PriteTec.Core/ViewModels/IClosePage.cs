/*
 * Async hook run when a page closes, returning a bool answer.
 */
using System.Threading.Tasks;

namespace PriteTec.Core.ViewModels;

public interface IClosePage
{
    Task<bool> OnClosing();
}
