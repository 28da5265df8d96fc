/*
 * Supports grouped lists and embedded images for the UI. Grouping pairs a key with an observable
 * collection that the constructor fills in one pass. ImageResourceExtension lets XAML name an
 * embedded image. ResourceImage maps fixed property names to fixed embedded resource names. The
 * three types share no state and need no call order; each property or markup use resolves its
 * resource on its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Capture.Mobile.Common
{
    /// <summary>
    /// An observable list that also carries a group key, for grouped list views that bind to Key as
    /// the header.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        /// <summary>
        /// Holds default(K) until the constructor assigns it, so the first assignment raises a
        /// change only if the given key differs from that default, for example a non-null string
        /// against null.
        /// </summary>
        K _key;
        /// <summary>
        /// The setter is private and only the constructor calls it, so the key is fixed for the
        /// life of the group, and a different header needs a new Grouping.
        /// </summary>
        public K Key
        {
            get => _key;
            private set
            {
                // Skips the change notification when the key is unchanged; Equals handles a null
                // key.
                if (Equals(_key, value))
                    return;
                _key = value;
                // ObservableCollection raises property changes through this protected overload, so
                // bindings to Key hear about it the same way they hear about Count; nameof keeps
                // the reported name in step with the property if it is renamed.
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Key)));
            }
        }

        /// <summary>
        /// Items are added through the inner Items list, so no per-item collection-changed events
        /// fire while building; items must not be null or the loop throws.
        /// </summary>
        public Grouping(K key, IEnumerable<T> items)
        {
            // Key is set before any item is added; at this point no handler can be attached yet,
            // so the notification from the setter reaches no one.
            Key = key;
            // The sequence is read once, in order, and duplicates are kept, so a deferred query
            // does all its work here, and the group's order matches the source.
            foreach (var item in items)
                Items.Add(item);
        }
    }

    /// <summary>
    /// Lets XAML write the resource name as the element content instead of a Source attribute.
    /// </summary>
    [ContentProperty("Source")]
    public class ImageResourceExtension : Xamarin.Forms.Xaml.IMarkupExtension
    {
        /// <summary>
        /// Filled by the XAML loader, either from a Source attribute or from the element's content
        /// through the ContentProperty attribute above.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Resolves Source as an embedded resource name in the form namespace.folder.file; a null
        /// Source yields no image.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning null leaves the target property unset instead of asking FromResource for a
            // null name.
            if (Source == null)
                return null;

            // No assembly is passed, so Xamarin.Forms looks the name up in the calling assembly,
            // which is this one; an image embedded in another assembly is not found this way.
            return ImageSource.FromResource(Source);
        }
    }

    /// <summary>
    /// Each property builds a new ImageSource on every read, so callers that bind repeatedly get
    /// fresh instances.
    /// </summary>
    public static class ResourceImage
    {
        /// <summary>
        /// Names follow the embedded-resource form assembly default namespace plus folder plus file
        /// name; renaming or moving a file breaks the lookup at run time, not at build time.
        /// </summary>
        static public ImageSource BackgroundImage => ImageSource.FromResource("Capture.Mobile.Resources.bgpng.png");

        /// <summary>
        /// Like every property here, this builds a new source on each read; caching one instance
        /// would share it across every page that binds it.
        /// </summary>
        static public ImageSource PlaceholderImage => ImageSource.FromResource("Capture.Mobile.Resources.placeholder.png");

        static public ImageSource Hamburger => ImageSource.FromResource("Capture.Mobile.Resources.hamburger.png");

        static public ImageSource AudioThumbnail => ImageSource.FromResource("Capture.Mobile.Resources.audio_thumbnail.png");

        static public ImageSource DocumentThumbnail => ImageSource.FromResource("Capture.Mobile.Resources.document_thumbnail.png");

        static public ImageSource VideoThumbnail => ImageSource.FromResource("Capture.Mobile.Resources.video_thumbnail.png");

        static public ImageSource SendIcon => ImageSource.FromResource("Capture.Mobile.Resources.send.png");

        /// <summary>
        /// SVG icons go through FFImageLoading's SvgImageSource because the plain ImageSource does
        /// not render SVG.
        /// </summary>
        static public ImageSource CameraIconSvg => FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Capture.Mobile.Resources.cameraiconvector.svg");

        static public ImageSource EditIcon => ImageSource.FromResource("Capture.Mobile.Resources.edit.png");

        static public ImageSource ArrowRight => ImageSource.FromResource("Capture.Mobile.Resources.right_arrow.png");

        /// <summary>
        /// Declared as ImageSource though the value is an SvgImageSource, so a binding treats it
        /// like any other image and needs no SVG-specific type.
        /// </summary>
        static public ImageSource ShareIconSvg => FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Capture.Mobile.Resources.share.svg");

        static public ImageSource DownIconSvg => FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Capture.Mobile.Resources.down_arrow.svg");

        static public ImageSource Camera => ImageSource.FromResource("Capture.Mobile.Resources.camera.png");

        static public ImageSource CameraGallery => ImageSource.FromResource("Capture.Mobile.Resources.picture.png");

        static public ImageSource VideoCamera => ImageSource.FromResource("Capture.Mobile.Resources.video_camera.png");

        static public ImageSource VideoGallery => ImageSource.FromResource("Capture.Mobile.Resources.video_file.png");

        /// <summary>
        /// MessageIcon and Message read different files, message_icon.png and message.png, so the
        /// two names are not interchangeable.
        /// </summary>
        static public ImageSource MessageIcon => ImageSource.FromResource("Capture.Mobile.Resources.message_icon.png");

        static public ImageSource Message => ImageSource.FromResource("Capture.Mobile.Resources.message.png");

        static public ImageSource MessagesMenu => ImageSource.FromResource("Capture.Mobile.Resources.messages_icon.png");

        static public ImageSource NewMessage => ImageSource.FromResource("Capture.Mobile.Resources.message_new.png");

        static public ImageSource SentMessages => ImageSource.FromResource("Capture.Mobile.Resources.message_sent.png");

        static public ImageSource DraftMessages => ImageSource.FromResource("Capture.Mobile.Resources.message_drafts.png");

        static public ImageSource SchoolMessages => ImageSource.FromResource("Capture.Mobile.Resources.message_school.png");

        static public ImageSource ClubMessages => ImageSource.FromResource("Capture.Mobile.Resources.message_clubs.png");

        static public ImageSource AllNewMessages => ImageSource.FromResource("Capture.Mobile.Resources.message_all.png");

        static public ImageSource OutboxMessages => ImageSource.FromResource("Capture.Mobile.Resources.message_outbox.png");

        /// <summary>
        /// The four Observation properties read separate files, so changing one of these images
        /// does not change the others.
        /// </summary>
        static public ImageSource ObservationAddMedia => ImageSource.FromResource("Capture.Mobile.Resources.cameragreen.png");

        static public ImageSource ObservationAddAchievement => ImageSource.FromResource("Capture.Mobile.Resources.achievmentgreen.png");

        static public ImageSource ObservationAddMember => ImageSource.FromResource("Capture.Mobile.Resources.tagstudentgreen.png");

        static public ImageSource ObservationLinkObservation => ImageSource.FromResource("Capture.Mobile.Resources.linkpostgreen.png");

        static public ImageSource AddPayment => ImageSource.FromResource("Capture.Mobile.Resources.payment_add.png");

        static public ImageSource ManagePayment => ImageSource.FromResource("Capture.Mobile.Resources.payment_manage.png");

        static public ImageSource PaymentOverdue => ImageSource.FromResource("Capture.Mobile.Resources.payment_overdue.png");

        static public ImageSource PyamentHistory => ImageSource.FromResource("Capture.Mobile.Resources.payment_history.png");

        static public ImageSource RemoveNotificationIcon => ImageSource.FromResource("Capture.Mobile.Resources.remove_01.png");

        static public ImageSource LikeIcon => ImageSource.FromResource("Capture.Mobile.Resources.like.png");

        /// <summary>
        /// LikeIcon and LikedIcon read two separate files, so showing the liked state means reading
        /// the other property, not changing a flag on one source.
        /// </summary>
        static public ImageSource LikedIcon => ImageSource.FromResource("Capture.Mobile.Resources.liked.png");

        static public ImageSource CommentIcon => ImageSource.FromResource("Capture.Mobile.Resources.comment.png");

        static public ImageSource DocumentsIcon => ImageSource.FromResource("Capture.Mobile.Resources.documents.png");

        static public ImageSource AttendanceIcon => ImageSource.FromResource("Capture.Mobile.Resources.attendance.png");

        /// <summary>
        /// These icon_ prefixed properties follow one file-naming pattern, but the pattern is only
        /// a convention; each lookup uses the full string as written.
        /// </summary>
        static public ImageSource InfoIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_info.png");
        
        static public ImageSource HelpIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_help.png");
        
        static public ImageSource AddObservationIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_addob.png");

        static public ImageSource ManageIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_manage.png");

        static public ImageSource RegisterDeviceIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_devicereg.png");

        static public ImageSource NotificationIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_notification.png");

        static public ImageSource ReportsIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_reports.png");

        static public ImageSource PaymentsIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_payments.png");
        
        static public ImageSource PhotoBookIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_photobook.png");

        /// <summary>
        /// ViewOrdersIcon and PhotoBookMenuIcon read files with an _icon suffix, unlike the icon_
        /// prefix of their neighbours, so a file name cannot be inferred from nearby entries.
        /// </summary>
        static public ImageSource ViewOrdersIcon => ImageSource.FromResource("Capture.Mobile.Resources.orders_icon.png");
        
        static public ImageSource PhotoBookMenuIcon => ImageSource.FromResource("Capture.Mobile.Resources.photobook_icon.png");
        
        static public ImageSource LogoutIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_logout.png");

        static public ImageSource SmsIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_sms.png");

        static public ImageSource EmailIcon => ImageSource.FromResource("Capture.Mobile.Resources.icon_mail.png");

        /// <summary>
        /// These five properties read five different files; a name that matches no embedded
        /// resource is not caught here, because FromResource only records the name and the image
        /// comes up empty when loaded.
        /// </summary>
        static public ImageSource ArrivedIcon => ImageSource.FromResource("Capture.Mobile.Resources.arrival.png");
        static public ImageSource ChangedIcon => ImageSource.FromResource("Capture.Mobile.Resources.change.png");
        static public ImageSource FoodIcon => ImageSource.FromResource("Capture.Mobile.Resources.food.png");
        static public ImageSource SleepIcon => ImageSource.FromResource("Capture.Mobile.Resources.sleep.png");
        static public ImageSource UpdateIcon => ImageSource.FromResource("Capture.Mobile.Resources.updates.png");
        /// <summary>
        /// Uses the same image as ArrivedIcon, so arrival and departure entries look alike.
        /// </summary>
        static public ImageSource DepartedIcon => ImageSource.FromResource("Capture.Mobile.Resources.arrival.png");
        
        /// <summary>
        /// IconEdit reads edit_new.png while EditIcon reads edit.png, so the two give different
        /// pictures even though their names look alike.
        /// </summary>
        static public ImageSource IconEdit => ImageSource.FromResource("Capture.Mobile.Resources.edit_new.png");
        
        /// <summary>
        /// Adding an image needs both a property here and the file embedded as a resource in this
        /// assembly; the property name and the file name are independent, so either can change
        /// without the other.
        /// </summary>
        static public ImageSource AttachmentIcon => ImageSource.FromResource("Capture.Mobile.Resources.attachment.png");
    }
}
