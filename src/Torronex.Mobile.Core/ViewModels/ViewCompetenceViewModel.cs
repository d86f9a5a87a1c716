/*
 * Opens a supplied address through the launch service and then returns home; SetUrl starts this
 * immediately through the Go command.
 */
using System;
using Cirrious.MvvmCross.ViewModels;

namespace Torronex.Mobile.Core.ViewModels
{
	public class ViewCompetenceViewModel
		:
			BaseViewModel
	{
	    private string url;

		public void Init ()
		{
		}

	    public void SetUrl(string url)
	    {
	        this.url = url;
	        Go.Execute();
	    }

        public IMvxCommand Go { get { return new MvxCommand(DoGo); } }

	    private void DoGo()
	    {
            // The literal "Cancel" skips the launch, and Home runs either way; a string that is
            // not an absolute URI makes new Uri throw before Home is reached.
            if (LaunchService != null && url != "Cancel")
                LaunchService.Launch(new Uri(url));

	        Home();
        }
	}
}
