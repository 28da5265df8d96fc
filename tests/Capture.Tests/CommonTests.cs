/*
 * Unit checks for the shared UI layer. Value converters are driven from one table of converter,
 * input and expected output, and the string and file-type helpers are called directly. Controls,
 * behaviours and styles are built in memory and inspected through their children and bound
 * properties. Control tests run TestPlatform.Init in the constructor, so each Forms object is
 * created after the platform is set up. The Descendants helper walks logical children, so template
 * output can be searched however deeply a view is nested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Capture.Common;
using Capture.Common.Behaviors;
using Capture.Common.Common;
using Capture.Common.Controls;
using Capture.Common.Models;
using Capture.Common.ValueConverters;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;
using Xunit;
using Avatar = Capture.Mobile.Shared.ReadModels.Avatar;

namespace Capture.Tests
{
    public class CommonConverterTests
    {
        /// <summary>
        /// Each row is converter, input and expected result, and every row runs through the
        /// Converts theory, so a new case needs only a row. Null and empty inputs sit beside the
        /// normal ones: for example, a null collection counts as 0 and an empty list gives false.
        /// </summary>
        public static IEnumerable<object[]> Cases => new List<object[]>
        {
            new object[] { new NegateBooleanConverter(), true, false },
            new object[] { new NegateBooleanConverter(), false, true },
            new object[] { new NotNullOrEmptyToBooleanConverter(), "", false },
            new object[] { new NotNullOrEmptyToBooleanConverter(), "x", true },
            new object[] { new NullOrEmptyToBooleanConverter(), null, true },
            new object[] { new NullOrEmptyToBooleanConverter(), "x", false },
            new object[] { new NotNullToBooleanConverter(), null, false },
            new object[] { new NullToBooleanConverter(), null, true },
            new object[] { new CollectionCountConverter(), new List<int> { 1, 2, 3 }, 3 },
            new object[] { new CollectionCountConverter(), null, 0 },
            new object[] { new NotNullOrEmptyCollectionToBooleanConverter(), new List<int>(), false },
            new object[] { new NotNullOrEmptyCollectionToBooleanConverter(), new List<int> { 1 }, true },
            new object[] { new FileTypeToAspectConverter(), FileType.Image, Aspect.AspectFill },
            new object[] { new FileTypeToAspectConverter(), FileType.Video, Aspect.AspectFit },
        };

        [Theory]
        [MemberData(nameof(Cases))]
        public void Converts(IValueConverter converter, object value, object expected)
        {
            // Every converter gets the same object target type, null parameter and null culture. A
            // converter whose result depends on those needs its own test. Assert.Equal compares
            // boxed values, so an expected int 3 only matches an int result.
            Assert.Equal(expected, converter.Convert(value, typeof(object), null, null));
        }

        [Fact]
        public void RelativeDatesGiveTheAgeUntilAWeekThenTheDate()
        {
            var converter = new RelativeDateConverter();
            // Age subtracts the span from the local clock, so each check rests on the converter
            // measuring against the current time. The expected texts show partial units are
            // dropped: 90 seconds gives 1 minute, 150 minutes gives 2 hours, and 3.5 days gives 3
            // days.
            string Age(TimeSpan ago) => (string)converter.Convert(DateTime.Now - ago, typeof(string), null, null);

            Assert.Equal("Just now", Age(TimeSpan.FromSeconds(10)));
            Assert.Equal("1 minute ago", Age(TimeSpan.FromSeconds(90)));
            Assert.Equal("2 hours ago", Age(TimeSpan.FromMinutes(150)));
            Assert.Equal("3 days ago", Age(TimeSpan.FromDays(3.5)));
            // A fixed UTC value far older than a week is past the relative range, so the expected
            // text is that value formatted as day, short month and year.
            var old = new DateTime(2020, 3, 1, 0, 0, 0, DateTimeKind.Utc);
            Assert.Equal(old.ToString("dd MMM yyyy"), converter.Convert(old, typeof(string), null, null));
            Assert.Equal(old.ToString("dd MMM yyyy"), new RelativeDateTo_dd_MMM_yyyy_Converter().Convert(old, typeof(string), null, null));
            // The second converter is expected to give the same relative text for a UTC value two
            // hours back, as well as the dated form for old values.
            Assert.Equal("2 hours ago", new RelativeDateTo_dd_MMM_yyyy_Converter().Convert(DateTime.UtcNow.AddHours(-2), typeof(string), null, null));
        }
    }

    public class CommonUtilsTests
    {
        [Fact]
        public void InitialsComeFromTheNames()
        {
            // Initials are the upper-cased first letters, so lower-case names still give capitals.
            // A null surname leaves only the forename's letter.
            Assert.Equal("JD", Utils.GetInitials("jane", "doe"));
            Assert.Equal("J", Utils.GetInitials("Jane", null));
            // The extension form splits a full name and the expected result uses only the first
            // and last words, so a middle word adds nothing. A null string gives an empty string
            // rather than throwing.
            Assert.Equal("JD", "Jane van Doe".GetInitials());
            Assert.Equal("", ((string)null).GetInitials());
        }

        /// <summary>
        /// Matching ignores case, since an upper-case image extension still maps to Image. It
        /// accepts an extension without its leading dot, as the document case shows. Unknown and
        /// empty extensions map to Unknown instead of failing.
        /// </summary>
        [Theory]
        [InlineData(".JPG", FileType.Image)]
        [InlineData(".mp4", FileType.Video)]
        [InlineData("pdf", FileType.Document)]
        [InlineData(".xyz", FileType.Unknown)]
        [InlineData("", FileType.Unknown)]
        public void FileTypesByExtension(string extension, FileType expected)
        {
            Assert.Equal(expected, Utils.GetFileType(extension));
        }

        [Fact]
        public void AnAvatarIsHandedOnOnlyWithImages()
        {
            // An avatar is handed on only when its ReducedImages list has an entry. The same
            // instance comes back as the profile, which Assert.Same checks.
            var withImages = new Avatar { ReducedImages = new List<ReducedImageSummary> { new ReducedImageSummary() } };
            Utils.GetInitialsAvatarDisplayNameToProfile(withImages, "Jane Doe", out var profile, out var initials);
            Assert.Same(withImages, profile);
            Assert.Equal("JD", initials);

            // A bare avatar has no reduced images, so the profile comes back null while initials
            // are still produced.
            Utils.GetInitialsAvatarDisplayNameToProfile(new Avatar(), "Jane Doe", out profile, out initials);
            Assert.Null(profile);

            Avatar kept = null;
            string refInitials = null;
            // The ref form takes forename and surname separately and writes both refs. The avatar
            // ref stays null for the same no-images reason.
            Utils.GetAvatarInitialsToProfile(new Avatar(), "Jane", "Doe", ref kept, ref refInitials);
            Assert.Null(kept);
            Assert.Equal("JD", refInitials);
        }
    }

    public class CommonControlTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the platform is set up before each control
        /// is built.
        /// </summary>
        public CommonControlTests()
        {
            TestPlatform.Init();
        }

        [Fact]
        public void CustomPickerSetsTextAndRunsItsCommandWhenTheIndexChanges()
        {
            var ran = new List<object>();
            var picker = new CustomPicker
            {
                SelectOptions = new ObservableCollection<string> { "January", "February" },
                PickerIndexChanged = new Command(p => ran.Add(p))
            };

            // Setting SelectedIndex triggers the update: the picker copies that option into Text
            // and runs PickerIndexChanged once, with the option as the parameter.
            picker.SelectedIndex = 1;

            Assert.Equal("February", picker.Text);
            Assert.Equal(new object[] { "February" }, ran);
        }

        [Fact]
        public void CustomPickerSelectsTheOptionItsTextNames()
        {
            // Text is set before any options exist, so assigning SelectOptions afterwards must
            // look the text up and select index 1. A later Text change moves the index again.
            var picker = new CustomPicker { Text = "Wet" };
            picker.SelectOptions = new ObservableCollection<string> { "Dry", "Wet" };
            Assert.Equal(1, picker.SelectedIndex);

            picker.Text = "Dry";
            Assert.Equal(0, picker.SelectedIndex);
        }

        [Fact]
        public void StackListBuildsOneChildAnItemFromItsTemplate()
        {
            // Each item becomes one template instance with the item as its BindingContext.
            var list = new StackList { ItemTemplate = new DataTemplate(typeof(Label)) };
            list.ItemsSource = new List<string> { "a", "b", "c" };

            Assert.Equal(3, list.Children.Count);
            Assert.Equal("b", list.Children[1].BindingContext);

            // With separators on, a BoxView follows every item, including the last, so two items
            // give four children. Reassigning ItemsSource rebuilds the children rather than
            // appending to the earlier three.
            list.SeparatorVisible = true;
            list.ItemsSource = new List<string> { "a", "b" };
            Assert.Equal(new[] { typeof(Label), typeof(BoxView), typeof(Label), typeof(BoxView) }, list.Children.Select(c => c.GetType()));
        }

        [Fact]
        public void QuestionsSummaryShowsEachQuestionInItsTypesTemplate()
        {
            // An anonymous object serves as BindingContext because the control's bindings only
            // need properties with matching names.
            var summary = new QuestionsSummary
            {
                BindingContext = new
                {
                    QuestionsList = new List<ObservableQuestion>
                    {
                        new ObservableQuestion { QuestionType = QuestionType.Freeform, QuestionText = "Why?" },
                        new ObservableQuestion { QuestionType = QuestionType.YesNo, QuestionText = "Ok?" },
                    },
                    EnableUserToAnswer = true
                }
            };

            // Content is walked to its first StackLayout child and then to the single StackList
            // inside it. If the control's nesting changes, this path and Single() fail.
            var list = ((StackLayout)((StackLayout)summary.Content).Children[0]).Children.OfType<StackList>().Single();
            Assert.Equal(2, list.Children.Count);
            // A freeform question renders an entry, and a yes/no question renders a YES button
            // beside its question text. Both are searched for anywhere under the row.
            Assert.Contains(Descendants(list.Children[0]), v => v is CustomCodeEntry);
            Assert.Contains(Descendants(list.Children[1]), v => v is Button b && b.Text == "YES");
            Assert.Contains(Descendants(list.Children[1]), v => v is Label l && l.Text == "Ok?");
        }

        [Fact]
        public void StylesHoldColoursAndStylesByKey()
        {
            // Colours come back as Color values, and styles carry the control type they target,
            // here Label and CustomPicker.
            var styles = new Styles();
            Assert.IsType<Color>(styles["Primary"]);
            Assert.Equal(typeof(Label), ((Style)styles["Title"]).TargetType);
            Assert.Equal(typeof(CustomPicker), ((Style)styles["CustomPickerStyleDark"]).TargetType);
        }

        [Fact]
        public void CarouselIndicatorsShowOneDotAnItemWithTheSelectedOneAtPosition()
        {
            var items = new ObservableCollection<string> { "a", "b" };
            // The third item is added after construction, so the indicators have to follow the
            // observable collection's changes to show three dots.
            var dots = new CarouselIndicators
            {
                SelectedIndicator = "Capture.Common.Resources.selected_circle_blue.png",
                ItemsSource = items,
                Position = 1
            };
            items.Add("c");

            // Only the dot at Position has an image here, as no unselected one is named.
            Assert.Equal(new[] { false, true, false }, dots.Children.Cast<Image>().Select(i => i.Source != null));
            // The selected image name is an embedded resource in the controls' assembly. Renaming
            // the file or its folder makes the stream null.
            Assert.NotNull(typeof(CarouselIndicators).Assembly.GetManifestResourceStream(dots.SelectedIndicator));
        }

        [Fact]
        public void EventToCommandRunsTheCommandWithItsParameterOrTheEventArguments()
        {
            var ran = new List<object>();
            // The behaviour hooks the named event once it is added to the switch's Behaviors.
            var behavior = new EventToCommandBehavior { EventName = "Toggled", Command = new Command(p => ran.Add(p)) };
            var toggle = new Switch();
            toggle.Behaviors.Add(behavior);

            // With no CommandParameter the event arguments are passed to the command. Once a
            // parameter is set it replaces them, so the second toggle passes the string.
            toggle.IsToggled = true;
            behavior.CommandParameter = "row";
            toggle.IsToggled = false;

            Assert.IsType<ToggledEventArgs>(ran[0]);
            Assert.Equal("row", ran[1]);
        }

        [Fact]
        public void PickingAMultipleChoiceOptionSelectsItAloneAndRunsTheCommand()
        {
            var ran = new List<object>();
            var question = new ObservableQuestion
            {
                Options = new ObservableCollection<ObservableOption> { new ObservableOption { OptionId = Guid.NewGuid() }, new ObservableOption { OptionId = Guid.NewGuid() } },
                MultipleChoiceSelectionChanged = new Command(p => ran.Add(p))
            };

            // Picking an option sets its Selected flag, clears the other options, and runs
            // MultipleChoiceSelectionChanged with that option. After two picks, only the first
            // option is selected and the command has run twice, in pick order.
            question.MultipleChoiceSelectedOption = question.Options[1];
            question.MultipleChoiceSelectedOption = question.Options[0];

            Assert.Equal(new[] { true, false }, question.Options.Select(o => o.Selected));
            Assert.Equal(new object[] { question.Options[1], question.Options[0] }, ran);
        }

        [Fact]
        public void MemberSelectionShowsTheChosenGroupsMembersAndTracksTicks()
        {
            var room = new GroupSummary { Id = Guid.NewGuid(), GroupName = "Room" };
            var ann = new MemberSummary { Id = Guid.NewGuid(), ForeName = "Ann", IsEnabled = true };
            // This member is enabled but deleted, so it has to be left out of the group's listed
            // members.
            var gone = new MemberSummary { Id = Guid.NewGuid(), ForeName = "Bob", IsEnabled = true, IsDeleted = true };
            var added = new List<object>();
            var selection = new MemberSelection
            {
                ItemSource = new List<MemberSummary>(),
                SelectedMembers = new List<Guid>(),
                MembersByGroup = new Dictionary<Guid, List<MemberSummary>> { { room.Id, new List<MemberSummary> { ann, gone } } },
                GroupSource = new List<GroupSummary> { room },
                OnMemberAdded = new Command(m => added.Add(m))
            };
            // The group picker is the only CustomPicker directly in the content. Picking index 0
            // loads that group's members from MembersByGroup into WrappedItems, leaving out the
            // deleted one.
            var picker = ((StackLayout)selection.Content).Children.OfType<CustomPicker>().Single();

            picker.SelectedIndex = 0;
            Assert.Equal(new[] { ann }, selection.WrappedItems.Select(w => w.Item));

            // Ticking a wrapped item adds its Id to SelectedMembers and runs OnMemberAdded with
            // the member itself.
            selection.WrappedItems[0].IsSelected = true;
            Assert.Equal(new[] { ann.Id }, selection.SelectedMembers);
            Assert.Equal(new object[] { ann }, added);
        }

        /// <summary>
        /// Depth-first walk that yields the element, then each logical child and that child's
        /// descendants. LogicalChildren is reached through IElementController.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var d in Descendants(child))
                    yield return d;
        }
    }
}
