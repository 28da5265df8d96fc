/*
 * Bindable state for a payment request form: one-off or recurring, with due date, amount, notes,
 * recurrence count, interval, reminder lead time and a message. Numeric-looking fields such as
 * Amount and the recurrence count are kept as strings, so nothing here parses them or checks their
 * range. Each setter stores the value and raises PropertyChanged with its own name only when the
 * value actually changes.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class PaymentRequestModel : INotifyPropertyChanged
    {
        private bool isRecurringPayment;
        public bool IsRecurringPayment
        {
            get => isRecurringPayment;
            set
            {
                // Value comparison on a bool: toggling raises once, and reassigning the same state
                // raises nothing. Switching this off leaves the recurrence fields holding their
                // values.
                if (isRecurringPayment == value)
                {
                    return;
                }
                isRecurringPayment = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRecurringPayment)));
            }
        }

        private string description;
        public string Description
        {
            get => description;
            set
            {
                if (string.Equals(description, value))
                {
                    return;
                }
                description = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Description)));
            }
        }

        /// <summary>
        /// Because DateTime is a value type, this is DateTime.MinValue until assigned.
        /// </summary>
        private DateTime paymentDueDate;
        public DateTime PaymentDueDate
        {
            get => paymentDueDate;
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind, so a Utc value and a Local
                // value with identical ticks count as equal and raise nothing.
                if (DateTime.Equals(paymentDueDate, value))
                {
                    return;
                }
                paymentDueDate = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PaymentDueDate)));
            }
        }

        private string amount;
        public string Amount
        {
            get => amount;
            set
            {
                // Text comparison: changing "10" to "10.00" notifies even though the two amounts
                // are numerically equal.
                if (string.Equals(amount, value))
                {
                    return;
                }
                amount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Amount)));
            }
        }

        private string notes;
        public string Notes
        {
            get => notes;
            set
            {
                if (string.Equals(notes, value))
                {
                    return;
                }
                notes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Notes)));
            }
        }

        private string numberofRecurringPayments;
        /// <summary>
        /// Held as entered text; nothing here checks that it is a positive whole number, so "0" or
        /// "abc" is stored and notified like any other value.
        /// </summary>
        public string NumberofRecurringPayments
        {
            get => numberofRecurringPayments;
            set
            {
                if (string.Equals(numberofRecurringPayments, value))
                {
                    return;
                }
                numberofRecurringPayments = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NumberofRecurringPayments)));
            }
        }

        private string recurringPaymentInterval;
        public string RecurringPaymentInterval
        {
            get => recurringPaymentInterval;
            set
            {
                if (string.Equals(recurringPaymentInterval, value))
                {
                    return;
                }
                recurringPaymentInterval = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RecurringPaymentInterval)));
            }
        }

        private string recurringPaymentRemainderBeforeDays;
        /// <summary>
        /// Stored as free text; nothing here converts it to a number of days.
        /// </summary>
        public string RecurringPaymentRemainderBeforeDays
        {
            get => recurringPaymentRemainderBeforeDays;
            set
            {
                if (string.Equals(recurringPaymentRemainderBeforeDays, value))
                {
                    return;
                }
                recurringPaymentRemainderBeforeDays = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RecurringPaymentRemainderBeforeDays)));
            }
        }

        private string message;
        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value))
                {
                    return;
                }
                message = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        /// <summary>
        /// One event shared by all the properties above; subscribers receive one call per changed
        /// property, carrying that property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
