/*
 * Holds one node of a nested target list for a bound view: identity, name, nesting, open state and
 * attainment display values, each raising PropertyChanged only when an assignment changes it.
 * Children sit in GroupedTargets as further instances of this class, forming a tree. Colour and
 * font fields start from the public static defaults through initializers, which bypass the setters
 * and raise nothing. No property is derived from another; callers set each one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Capture.Mobile.ViewModels
{
    public class TargetSummary : INotifyPropertyChanged
    {
        /// <summary>
        /// Starting with an empty delegate means the event always has at least one handler, so
        /// raising it with no listeners does nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Shared defaults read by the instance field initializers below, so every new node starts
        /// with these colours and font weight; callers can also assign them to restore a node's
        /// look.
        /// </summary>
        public static readonly string DefaultBackgroundColor = "#FFFFFF";
        public static readonly string DefaultTextColor = "#333333";
        public static readonly Xamarin.Forms.Color DefaultAttainmentLevelColor = Xamarin.Forms.Color.Transparent;
        public static readonly Xamarin.Forms.FontAttributes DefaultFontWeight = Xamarin.Forms.FontAttributes.None;

        Guid _targetId;
        Guid? _parentId;
        string _name;
        /// <summary>
        /// Holds this node's children; replacing the collection raises PropertyChanged, but adding
        /// or removing children raises only the collection's own CollectionChanged. Nothing here
        /// keeps each child's ParentId or NestingLevel in step with where it sits.
        /// </summary>
        ObservableCollection<TargetSummary> _groupedTargets;
        int _nestingLevel;
        bool _isOpen;
        Guid? _attainmentLevelId;
        string _attainmentLevelText;

        public Guid TargetId
        {
            get { return _targetId; }
            set
            {
                if (_targetId == value)
                    return;

                _targetId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TargetId)));
            }
        }

        public Guid? ParentId
        {
            get { return _parentId; }
            set
            {
                if (Nullable.Equals(_parentId, value))
                    return;

                _parentId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ParentId)));
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public ObservableCollection<TargetSummary> GroupedTargets
        {
            get { return _groupedTargets; }
            set
            {
                if (Equals(_groupedTargets, value))
                    return;

                _groupedTargets = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(GroupedTargets)));
            }
        }

        /// <summary>
        /// Stored as given with no range check; the class never computes it from ParentId.
        /// </summary>
        public int NestingLevel
        {
            get { return _nestingLevel; }
            set
            {
                if (_nestingLevel == value)
                    return;

                _nestingLevel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NestingLevel)));
            }
        }

        /// <summary>
        /// Begins at DefaultBackgroundColor; compared ordinally, so the same colour string in
        /// different letter case counts as a change.
        /// </summary>
        string _backgroundColour = DefaultBackgroundColor;
        public string BackgroundColour
        {
            get { return _backgroundColour; }
            set
            {
                if (string.Equals(_backgroundColour, value, StringComparison.Ordinal))
                    return;

                _backgroundColour = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackgroundColour)));
            }
        }


        string _textColour = DefaultTextColor;
        public string TextColour
        {
            get { return _textColour; }
            set
            {
                if (string.Equals(_textColour, value, StringComparison.Ordinal))
                    return;

                _textColour = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TextColour)));
            }
        }

        /// <summary>
        /// FontAttributes is a flags enum, so == compares the whole combination; adding Italic to
        /// Bold counts as a change.
        /// </summary>
        Xamarin.Forms.FontAttributes _fontWeight = DefaultFontWeight;
        public Xamarin.Forms.FontAttributes FontWeight
        {
            get { return _fontWeight; }
            set
            {
                if (_fontWeight == value)
                    return;

                _fontWeight = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FontWeight)));
            }
        }

        /// <summary>
        /// Only stored and announced; nothing in this class shows or hides GroupedTargets when it
        /// changes.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen == value)
                    return;

                _isOpen = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsOpen)));
            }
        }

        public Guid? AttainmentLevelId
        {
            get { return _attainmentLevelId; }
            set
            {
                // Nullable.Equals treats two nulls as equal, so clearing an already empty level
                // raises nothing, while null versus a Guid raises.
                if (Nullable.Equals(_attainmentLevelId, value))
                    return;

                _attainmentLevelId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AttainmentLevelId)));
            }
        }

        public string AttainmentLevelText
        {
            get { return _attainmentLevelText; }
            set
            {
                if (string.Equals(_attainmentLevelText, value, StringComparison.Ordinal))
                    return;

                _attainmentLevelText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AttainmentLevelText)));
            }
        }

        Xamarin.Forms.Color _attainmentLevelColor = DefaultAttainmentLevelColor;
        public Xamarin.Forms.Color AttainmentLevelColor
        {
            get { return _attainmentLevelColor; }
            set
            {
                if (_attainmentLevelColor == value)
                    return;

                _attainmentLevelColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AttainmentLevelColor)));
            }
        }

        /// <summary>
        /// Independent of AttainmentLevelColor: setting the current colour does not copy the old
        /// one here, so a caller wanting both must assign this explicitly.
        /// </summary>
        Xamarin.Forms.Color _previousAttainmentLevelColor = DefaultAttainmentLevelColor;
        public Xamarin.Forms.Color PreviousAttainmentLevelColor
        {
            get { return _previousAttainmentLevelColor; }
            set
            {
                if (_previousAttainmentLevelColor == value)
                    return;

                _previousAttainmentLevelColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PreviousAttainmentLevelColor)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Invokes the delegate snapshot taken at the null check rather than reading the event
            // field a second time.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, eventArgs);
        }
    }
}
