/*
 * Plain record describing a stored document: its identifier, artifact location and file name,
 * creation time, title, description and the display text for its visibility.
 */
using System;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class Document
    {
        public Guid Id { get; set; }
        public string ArtifactUrl { get; set; }
        public string ArtifactFileName { get; set; }
        public DateTime DateCreated { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string VisibilityText { get; set; }
    }
}
