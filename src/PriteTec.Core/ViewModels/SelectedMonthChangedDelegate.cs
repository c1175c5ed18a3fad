/*
 * Async callback, with no arguments, raised when the selected month changes.
 */
using System.Threading.Tasks;

namespace PriteTec.Core.ViewModels;

public delegate Task SelectedMonthChangedDelegate();
