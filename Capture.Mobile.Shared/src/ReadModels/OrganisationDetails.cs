/*
 * Contact and identity details of an organisation, with an optional id of the group holding all
 * its employees.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class OrganisationDetails
    {
        public string OrganisationName { get; set; }
        public string Url { get; set; }
        public string Telephone { get; set; }
        public string PostCode { get; set; }
        public string Reference { get; set; }
        public Guid? AllEmployeesGroupId { get; set; }
        public string Email { get; set; }
    }
}
