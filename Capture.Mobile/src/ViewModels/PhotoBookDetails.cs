/*
 * Snapshot of one photo book: identity, child name, optional date range, page count, pricing parts
 * and indexed preview artifacts, all filled in by the single constructor.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.ReadModels;
using System.ComponentModel;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class PhotoBookDetails
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string ChildName { get; set; }
        /// <summary>
        /// Nullable on both ends, so either bound of the range may be absent.
        /// </summary>
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        /// <summary>
        /// Not a constructor parameter, so it starts false.
        /// </summary>
        public bool IsSelected { get; set; }
        public int NumberOfPages { get; set; }
        /// <summary>
        /// Stored as supplied; it is never recomputed from BookPrice, ExtraPagesPrice and Vat.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public DateTime DateCreated { get; set; }
        public decimal BookPrice { get; set; }
        public decimal ExtraPagesPrice { get; set; }
        public decimal Vat { get; set; }
        /// <summary>
        /// Keeps the caller's list reference, and because it is a list of pairs rather than a
        /// dictionary, the int keys may repeat.
        /// </summary>
        public List<KeyValuePair<int, Shared.ReadModels.ArtifactSummary>> PreviewImageArtifacts { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public PhotoBookDetails(Guid id, string title, string childName, DateTime? dateFrom, DateTime? dateTo, int numberOfPages, decimal totalPrice, DateTime dateCreated,
            decimal bookPrice, decimal extraPagesPrice, decimal vat, List<KeyValuePair<int, Shared.ReadModels.ArtifactSummary>> previewImageArtifacts)
        {
            Id = id;
            Title = title;
            ChildName = childName;
            DateFrom = dateFrom;
            DateTo = dateTo;
            NumberOfPages = numberOfPages;
            TotalPrice = totalPrice;
            DateCreated = dateCreated;
            BookPrice = bookPrice;
            ExtraPagesPrice = extraPagesPrice;
            Vat = vat;
            PreviewImageArtifacts = previewImageArtifacts;
        }
    }
}
