/*
 * Carries a target's identifiers, heading, category labels, tag and colour as plain
 * auto-properties that raise no change notifications.
 */
using System;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class SimpleTarget
    {
        public Guid TargetId { get; set; }
        public Guid CategoryTargetId { get; set; }
        public string Heading { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string Tag { get; set; }
        public Color Colour { get; set; }

        /// <summary>
        /// All properties start at defaults: empty Guids and null strings.
        /// </summary>
        public SimpleTarget()
        {
        }
    }
}
