/*
 * Holds the help page's address and a Loading flag that the view binds to. Loading starts true in
 * the constructor and is cleared in Init, and the view's web navigation events later set it again.
 */
using System;
using Capture.Mobile.Common;
using System.Threading.Tasks;
using Xamvvm;

namespace Capture.Mobile.Views
{
	public class HelpPageModel : CaptureBasePageModel
	{
		string helpUrl;
		public string HelpUrl { get { return helpUrl; } set { if (string.Equals(helpUrl, value)) return; helpUrl = value; OnPropertyChanged("HelpUrl"); } }

        bool loading;
        public bool Loading { get { return loading; } set { if (loading == value) return; loading = value; OnPropertyChanged("Loading"); } }


        public HelpPageModel()
		{
            Loading = true;
            HelpUrl = "http://help.learning-portal.example/";
        }

        internal override async Task Init()
        {
            Loading = false;
            await base.Init();
        }
    }
}
