/*
 * Code-behind for a Xamarin.Forms page whose generic base is typed to
 * MessageQuestionsSummaryModel; it loads its XAML layout and leaves appearance handling to the
 * base page.
 */
using System.Collections.Immutable;
using Xamarin.Forms;

using Capture.Mobile.Common;
using Capture.Mobile.Extensions;

using Capture.Common.Controls;

namespace Capture.Mobile.Views.Messaging
{
    public partial class MessageQuestionsSummary : CaptureBasePage<MessageQuestionsSummaryModel>
    {
        #region File Constants
        #endregion

        #region Member Variables
        #endregion

        #region Properties
        #region Public
        #endregion
        #endregion

        #region Constructor
        public MessageQuestionsSummary()
        {
            // Builds the controls declared in the paired XAML, so it must run before any named
            // element is used.
            InitializeComponent();
        }
        #endregion

        #region Page Events
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        #endregion

        #region Public Methods
        #endregion

    }
}
