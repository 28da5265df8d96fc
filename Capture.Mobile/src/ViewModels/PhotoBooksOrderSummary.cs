/*
 * Order summary for a child's photo book: title, unit prices and a subtotal supplied by the
 * caller, plus a list of book details that is set separately.
 */
using System.Collections.Generic;
using Capture.Mobile.Shared.ReadModels;
using System.ComponentModel;

namespace Capture.Mobile.ViewModels
{
    public class PhotoBooksOrderSummary
    {
        public string ChildName { get; set; }
        public string Title { get; set; }
        public decimal BookPrice { get; set; }
        public decimal ExtraPagesPrice { get; set; }
        public decimal SubTotal { get; set; }
        public List<PhotoBookDetails> PhotoBooks { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PhotoBooks is not a constructor argument and stays null until assigned; SubTotal is
        /// stored as given, not derived from the prices.
        /// </summary>
        public PhotoBooksOrderSummary(string childName, string title, decimal bookPrice, decimal extraPagesPrice, decimal subTotal)
        {
            ChildName = childName;
            Title = title;
            BookPrice = bookPrice;
            ExtraPagesPrice = extraPagesPrice;
            SubTotal = subTotal;
        }
    }
}
