/*
 * Bindable payment-card entry state. Number, security code, expiry month and year, and post code
 * are all held as unvalidated strings, so nothing here rejects an ExpiryMonth of "13" or a
 * non-numeric card number. Each setter stores the value and notifies only when the new text
 * differs ordinally from the stored text.
 */
using System.ComponentModel;

namespace Capture.Mobile.ViewModels
{
    public class CardDetails : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Kept as text, so leading zeros and spacing stay exactly as typed.
        /// </summary>
        private string cardNumber;
        public string CardNumber
        {
            get => cardNumber;
            set
            {
                if (string.Equals(cardNumber, value))
                {
                    return;
                }
                cardNumber = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CardNumber)));
            }
        }

        private string securityNumber;
        public string SecurityNumber
        {
            get => securityNumber;
            set
            {
                if (string.Equals(securityNumber, value))
                {
                    return;
                }
                securityNumber = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SecurityNumber)));
            }
        }

        private string expiryMonth;
        public string ExpiryMonth
        {
            get => expiryMonth;
            set
            {
                if (string.Equals(expiryMonth, value))
                {
                    return;
                }
                expiryMonth = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExpiryMonth)));
            }
        }

        /// <summary>
        /// The year is compared as text, so "25" and "2025" are distinct values and switching
        /// between them notifies.
        /// </summary>
        private string expiryYear;
        public string ExpiryYear
        {
            get => expiryYear;
            set
            {
                if (string.Equals(expiryYear, value))
                {
                    return;
                }
                expiryYear = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExpiryYear)));
            }
        }

        private string postCode;
        public string PostCode
        {
            get => postCode;
            set
            {
                if (string.Equals(postCode, value))
                {
                    return;
                }

                postCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PostCode)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional invoke raises nothing when no binding has subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
