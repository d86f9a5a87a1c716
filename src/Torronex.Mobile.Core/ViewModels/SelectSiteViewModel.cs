/*
 * Declares no members; all its behavior comes from BaseViewModel.
 */
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
    public class SelectSiteViewModel : BaseViewModel
    {
    }
}
