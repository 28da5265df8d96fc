/*
 * Checks the registration page's email or postcode entry whenever the current view model raises
 * ValidateFormByCommand, and reports whether the check passed. When the view model changes,
 * ViewModelApplying moves the handler from the old model to the new one.
 */
using System;
using System.Threading.Tasks;
using Capture.Common.Delegates;
using Capture.Common.Handlers;
using Capture.Common.Helper;
using Capture.Common.Models;
using Capture.Mobile.Common;
using PropertyChanged;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : CaptureBasePage<RegisterModel>
    {
        public Register()
        {
            InitializeComponent();
        }

        protected override void ViewModelApplying(RegisterModel oldValue, RegisterModel newValue)
        {
            base.ViewModelApplying(oldValue, newValue);

            if (oldValue != null)
            {
                // Detach from the outgoing model so it can no longer trigger validation on this
                // page.
                oldValue.ValidateFormByCommand -= ValidationHandler;
            }

            if (newValue != null)
            {
                newValue.ValidateFormByCommand += ValidationHandler;               
            }
        }

        async Task<bool> ValidationHandler(FormValidationType type)
        {
            if (type == FormValidationType.Email)
            {
                // The entry asks the current BindingContext whether each property is valid.
                ValidPropertyDelegate validationErrorMessageDelegate = property => BindingContext.IsValidProperty(property);
                var emailResult = EmailEntry.Validate(validationErrorMessageDelegate);

                // A false first tuple item means failure: the third item is shown as the message,
                // focus moves to the entry, and the handler returns false.
                if (!emailResult.Item1)
                {
                    await ViewModelHelper.ShowMessageAndFocus(EmailEntry, emailResult.Item3);
                    return false;
                }
            }
            else if (type == FormValidationType.Postcode)
            {
                ValidPropertyDelegate validationErrorMessageDelegate = property => BindingContext.IsValidProperty(property);
                var result = PostCodeEntry.Validate(validationErrorMessageDelegate);
                if (!result.Item1)
                {
                    await ViewModelHelper.ShowMessageAndFocus(PostCodeEntry, result.Item3);
                    return false;
                }
            }
            // Passing entries and any validation type other than Email or Postcode return true.
            return true;
        }

    }
}
