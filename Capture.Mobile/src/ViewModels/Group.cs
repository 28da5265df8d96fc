/*
 * Plain data for a named group with a reference number and its member users.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.ViewModels
{
    public class Group
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string RefNumber { get; set; }
        public List<User> Users { get; set; }
    }
}
