/*
 * Wraps a member summary with a Selected flag that raises PropertyChanged, so a bound list can
 * track which members are picked. The constructor copies the summary's fields and then sets
 * Selected through the property, which notifies only on a real change.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Capture.Mobile.Shared.ReadModels;

namespace Capture.Mobile.Views.CreateObservationViews
{
    #region Sub Classes

    public class SelectableMemberSummary : MemberSummary, INotifyPropertyChanged
    {
        #region Public Property

        private bool _selected = false;
        public bool Selected
        {
            set
            {
                // Returning when the value is unchanged keeps bindings from refreshing on
                // redundant sets.
                if (this._selected == value)
                {
                    return;
                        
                }
                this._selected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Selected)));
            }
            get
            {
                return this._selected;
            }
        }

        #endregion

        #region Constructor
        public SelectableMemberSummary (MemberSummary summary, bool selected)
        {
            // With a null summary, all copied fields keep their defaults and Selected stays false
            // whatever was passed.
            if (summary == null)
            {
                return;
            }
            this.Avatar = summary.Avatar;
            this.DateCreated = summary.DateCreated;
            this.DateJoined = summary.DateJoined;
            this.DateLeft = summary.DateLeft;
            this.DateOfBirth = summary.DateOfBirth;
            this.ForeName = summary.ForeName;
            this.Gender = summary.Gender;
            this.GroupIds = summary.GroupIds;
            this.Id = summary.Id;
            this.IsDeleted = summary.IsDeleted;
            this.IsEnabled = summary.IsEnabled;
            this.KeyPeopleIds = summary.KeyPeopleIds;
            this.OtherInformation = summary.OtherInformation;
            this.Reference = summary.Reference;
            this.SpecialRequirements = summary.SpecialRequirements;            
            this.SurName = summary.SurName;

            // No handler can be attached yet, so this raises no event; passing false returns early
            // in the setter.
            this.Selected = selected;
        }
        #endregion

        #region INotify Property Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying to a local keeps the null check valid if a handler is removed before
            // invocation.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }
        #endregion
    }

    #endregion
}
