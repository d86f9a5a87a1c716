/*
 * Declares a data-free MvvmCross presentation hint, so its type is all it carries.
 */
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
	public class ClearHistoryPresentationHint : MvxPresentationHint
	{
		public ClearHistoryPresentationHint()
		{
		}
	}
}
