/*
 * Adds organisation member ids to the base payment request and raises PropertyChanged when that
 * list is replaced, so bound views can react. The inherited fields stay readonly and never notify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Capture.Mobile.Services.LocalModels.Payments
{
    public class CreatePaymentRequestForMembers : CreatePaymentRequest, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
        List<Guid> organisationMemberIds;
        /// <summary>
        /// For lists, Equals compares references. Assigning the same instance raises nothing, while
        /// a new list with equal contents still raises the event. Adding to the current list raises
        /// nothing either.
        /// </summary>
        public List<Guid> OrganisationMemberIds { get => organisationMemberIds; set { if (Equals(organisationMemberIds, value)) return; organisationMemberIds = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(OrganisationMemberIds))); } }

        public CreatePaymentRequestForMembers(string description, DateTime datePaymentDue, decimal amount, string notes, List<Guid> organisationMemberIds, List<KeyValuePair<string, decimal>> itemisedCosts, string message) : base(description, datePaymentDue, amount, notes, itemisedCosts, message)
        {
            // The constructor goes through the setter, but no handler can be attached yet, so no
            // event is observed here.
            OrganisationMemberIds = organisationMemberIds;
        }
    }
}
