/*
 * Page model for browsing one target tree, grouped by age band, and recording an attainment level
 * for a learning objective on a post. The constructor reads the tree's name, targets and
 * attainment levels from App.State and flattens the tree so parents can be looked up by id. Init
 * loads the post from the posts store, may fetch the single member's earlier achievements,
 * subscribes to later post changes, and colours each leaf with its current and previous
 * attainment. Tapping a group expands or collapses it inline in its age band's flat GroupedTargets
 * list. Tapping a leaf raises RequestAttainmentLevelPicker, and the level that comes back through
 * SelectAttainmentLevelCommand is dispatched to the store as an achievement.
 */
using Capture.Mobile.Extensions;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Transport;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamvvm;
using TargetSummary = Capture.Mobile.ViewModels.TargetSummary;

namespace Capture.Mobile.Views
{
    public class AddCurriculumViewModel : Capture.Mobile.Common.CaptureBasePageModel
    {
        private readonly Capture.Mobile.Services.IMemberService _memberService;
        private readonly Guid _targetTreeId;
        private readonly Guid _postId;
        /// <summary>
        /// Starts as an empty list from the constructor and stays so unless Init finds exactly one
        /// member on the post and can reach the server; it then holds that member's achievements
        /// that are not already on this post.
        /// </summary>
        private List<AchievementSummary> PreviousMemberAchievements;

        /// <summary>
        /// Built from the store's read model in Init and rebuilt on every store update for this
        /// post; it stays null if the store had no such post.
        /// </summary>
        private Post CurrentPost;
        /// <summary>
        /// Assigned only in Init, so RemoveAchievement and AddAchievement depend on Init having run
        /// under App.
        /// </summary>
        private PostDetailStore _postsStore;

        /// <summary>
        /// The leaf last tapped in SelectTarget; it is null until then, and AddAchievement returns
        /// early while it is null.
        /// </summary>
        private TargetSummary selectedLearningObjective;

        /// <summary>
        /// Raised with null event args when a leaf, rather than a group, is tapped.
        /// </summary>
        public event EventHandler RequestAttainmentLevelPicker;

        // Readonly Properties
        public string Title { get; }

        #region Properties

        // Commands
        private ICommand _selectTargetCommand;
        /// <summary>
        /// This and the other command and collection properties raise OnPropertyChanged only when
        /// given a value that differs by Equals; each is assigned once in the constructor.
        /// </summary>
        public ICommand SelectTargetCommand
        {
            get => _selectTargetCommand;
            private set
            {
                if (Equals(_selectTargetCommand, value))
                    return;
                _selectTargetCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _removeAchievementCommand;
        public ICommand RemoveAchievementCommand
        {
            get => _removeAchievementCommand;
            private set
            {
                if (Equals(_removeAchievementCommand, value))
                    return;
                _removeAchievementCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _selectAttainmentLevelCommand;
        public ICommand SelectAttainmentLevelCommand
        {
            get => _selectAttainmentLevelCommand;
            private set
            {
                if (Equals(_selectAttainmentLevelCommand, value))
                    return;
                _selectAttainmentLevelCommand = value;
                OnPropertyChanged();
            }
        }


        private ObservableCollection<AttainmentLevelTransport> _attainmentLevels;
        public ObservableCollection<AttainmentLevelTransport> AttainmentLevels
        {
            get => _attainmentLevels;
            private set
            {
                if (Equals(_attainmentLevels, value))
                    return;
                _attainmentLevels = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<TargetSummary> _ageBandTargets;
        /// <summary>
        /// Each age band's GroupedTargets doubles as the flat list the view shows: SelectTarget
        /// inserts and removes descendants in place to show expansion.
        /// </summary>
        public ObservableCollection<TargetSummary> AgeBandTargets
        {
            get => _ageBandTargets;
            private set
            {
                if (Equals(_ageBandTargets, value))
                    return;
                _ageBandTargets = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Every item that expansion inserted into an age band list, so collapse and
        /// ResetAgeBandGroupedTargets can take them back out.
        /// </summary>
        private readonly List<TargetSummary> InsertedAgeBandGroupTargets;
        /// <summary>
        /// The synthetic root node plus its Descendants(), built once in the constructor;
        /// AddAchievement walks ParentId links through it.
        /// </summary>
        private readonly List<TargetSummary> _flattenedTargetTreeTargets;

        #endregion

        /// <summary>
        /// Does nothing unless the post already has an achievement for this target id; only then is
        /// the removal dispatched on a thread-pool task, the row reset to default styling and the
        /// analytics event sent.
        /// </summary>
        private async Task RemoveAchievement(TargetSummary target)
        {
            if (CurrentPost.Achievements.Any(x => x.Target.TargetId == target.TargetId))
            {
                await Task.Run(() => _postsStore.Dispatch(new AchievementRemoved(_postId, target.TargetId)));
                SetTargetAttainment(target, null);
                Utils.SendDataToAmplitude("AddCurriculumPage_RemoveAchievement_Click");
            }
        }

        private async Task AddAchievement(TargetSummary target, AttainmentLevelTransport attainmentLevel)
        {
            // A null target happens when a level is picked before any leaf was selected.
            if (target == null || attainmentLevel == null)
                return;

            // Any existing achievement for the target is removed first, so picking a new level
            // replaces the old one.
            if (CurrentPost.Achievements.Any(x => x.Target.TargetId == target.TargetId))
            {
                await Task.Run(() => _postsStore.Dispatch(new AchievementRemoved(_postId, target.TargetId)));
            }

            // Walks up three ParentId links: leaf, then category, heading and tag; with parents
            // L→C→H→T this gives subcat=L, cat=C, head=H, tag=T. Once a link is missing, later
            // lookups compare against null and also give null, and the synthetic root can match
            // when a ParentId equals the tree id.
            var subcat = target;
            var cat = _flattenedTargetTreeTargets.FirstOrDefault(x => x.TargetId == subcat.ParentId);
            var head = _flattenedTargetTreeTargets.FirstOrDefault(x => x.TargetId == cat?.ParentId);
            var tag = _flattenedTargetTreeTargets.FirstOrDefault(x => x.TargetId == head?.ParentId);
            // TargetCategoryId takes the heading's id, or Guid.Empty when no heading was found.
            var achievement = new AchievementSummary
            {
                Id = Guid.Empty,
                TargetId = target.TargetId,
                TargetCategoryId = head != null ? head.TargetId : Guid.Empty,
                TargetHeading = head?.Name,
                TargetSummary = cat?.Name,
                TargetSubcategory = subcat?.Name,
                TargetTag = tag?.Name,
                Level = attainmentLevel
            };
            await Task.Run(() => _postsStore.Dispatch(new AchievementAdded(_postId, achievement)));
            SetTargetAttainment(target, attainmentLevel);
            Utils.SendDataToAmplitude("AddCurriculumPage_AddAchievement_Click");
        }

        // One-time Initialisation
        internal override async Task Init()
        {
            // Outside an App instance nothing is loaded, no subscription is made and base.Init is
            // not awaited.
            if (Application.Current is App)
            {
                var state = App.State;
                if (state != null)
                {
                    _postsStore = state.Posts;
                    var post = _postsStore.GetItem(_postId);
                    if (post != null)
                    {
                        CurrentPost = await post.PostDetailReadModelToPostViewModel();

                        // With no members, several members or no server contact,
                        // PreviousMemberAchievements keeps the empty list from the constructor.
                        bool hasOneMember = CurrentPost?.Members != null && CurrentPost.Members.Count == 1;
                        if (hasOneMember && await WELVOTO.Mobile.Core.Utils.Common.CanContactServer())
                        {
                            Guid memberId = CurrentPost.Members.First().Id;
                            var memberAchievements = await GetMemberAchievements(memberId, _targetTreeId);
                            if (memberAchievements != null)
                            {
                                // Filtering is by achievement Id, not target id: if the member has
                                // achievements A and B and the post already holds B, only A counts
                                // as previous.
                                List<Guid> currentPostAchievementIds = post.Achievements?
                                    .Select(a => a.Id)?.ToList() ?? new List<Guid>();
                                PreviousMemberAchievements = memberAchievements
                                    .Where(a => !currentPostAchievementIds.Contains(a.Id)).ToList();
                            }
                        }
                    }
                }

                // Keeps CurrentPost in step with the store, including the AchievementAdded and
                // AchievementRemoved events this page dispatches.
                _postsStore
                    .ObserveWhere(x => x.Id == _postId)
                    .Subscribe(async post =>
                    {
                        if (post != null)
                            CurrentPost = await post.PostDetailReadModelToPostViewModel();
                    });

                // Only targets exactly three levels below an age band (area, group, objective) get
                // their attainment colours here.
                foreach (var ageBandTarget in AgeBandTargets)
                {
                    foreach (var curriculumArea in ageBandTarget.GroupedTargets)
                    {
                        foreach (var targetGroup in curriculumArea.GroupedTargets)
                        {
                            foreach (var innerTarget in targetGroup.GroupedTargets)
                            {
                                var previousTargetAttainment = PreviousMemberAchievements?
                                    .FirstOrDefault(a => a.TargetId == innerTarget.TargetId);
                                SetTargetPreviousAttainment(innerTarget, previousTargetAttainment?.Level);

                                // CurrentPost may be null here. It is set only when the store
                                // returned the post.
                                var currentTargetAttainment = CurrentPost?.Achievements?
                                    .FirstOrDefault(a => a.Target.TargetId == innerTarget.TargetId);
                                SetTargetAttainment(innerTarget, currentTargetAttainment?.Level);
                            }
                        }
                    }
                }

                await base.Init();
            }
        }

        /// <summary>
        /// Order indexes AttainmentLevelColors directly, so it must be in 0–4; for example Order 2
        /// gives "#EEDE39". A null level restores the default previous-attainment colour.
        /// </summary>
        private void SetTargetPreviousAttainment(TargetSummary target, AttainmentLevelTransport attainmentLevel)
        {
            if (target != null)
            {
                if (attainmentLevel != null)
                {
                    var attainmentLevelColour = AttainmentLevelColors[attainmentLevel.Order];
                    target.PreviousAttainmentLevelColor = Color.FromHex(attainmentLevelColour);
                }
                else
                {
                    target.PreviousAttainmentLevelColor = TargetSummary.DefaultAttainmentLevelColor;
                }
            }
        }

        /// <summary>
        /// A level makes the row bold and sets its text colour as a hex string and
        /// AttainmentLevelColor as a Color from the same entry; null puts every field back to the
        /// TargetSummary defaults, which is how removal and collapse clear a row.
        /// </summary>
        private void SetTargetAttainment(TargetSummary target, AttainmentLevelTransport attainmentLevel)
        {
            if (target != null)
            {
                if (attainmentLevel != null)
                {
                    var attainmentLevelColour = AttainmentLevelColors[attainmentLevel.Order];

                    target.FontWeight = FontAttributes.Bold;
                    target.TextColour = attainmentLevelColour;
                    target.AttainmentLevelId = attainmentLevel.AttainmentLevelId;
                    target.AttainmentLevelText = attainmentLevel.Name;
                    target.AttainmentLevelColor = Color.FromHex(attainmentLevelColour);
                }
                else
                {
                    target.FontWeight = TargetSummary.DefaultFontWeight;
                    target.TextColour = TargetSummary.DefaultTextColor;
                    target.AttainmentLevelId = null;
                    target.AttainmentLevelText = null;
                    target.AttainmentLevelColor = TargetSummary.DefaultAttainmentLevelColor;
                }
            }
        }

        #region Constants

        /// <summary>
        /// Indexed by AttainmentLevelTransport.Order in both SetTargetAttainment and
        /// SetTargetPreviousAttainment.
        /// </summary>
        private static readonly List<string> AttainmentLevelColors = new List<string>()
        {
            "#4d4d4d",
            "#E98B42",
            "#EEDE39",
            "#46BBAE",
            "#B683DE"
        };

        #endregion

        // ViewModel Constructors
        public AddCurriculumViewModel(Guid postId, Guid targetTreeId)
        {
            _memberService = new Capture.Mobile.Services.MemberService();
            _postId = postId;
            _targetTreeId = targetTreeId;

            var app = App.State;

            // These lookups assume App.State already holds entries for this tree id.
            var targetTreeName = app.AllTargetNames[targetTreeId];
            var ageBandTargets = app.AllTargets[targetTreeId];
            var attainmentLevels = app.AttainmentLevels[targetTreeId];

            Title = targetTreeName;
            // The new collection holds the same TargetSummary instances as ageBandTargets, so
            // styling and expansion change those objects.
            AgeBandTargets = new ObservableCollection<TargetSummary>(ageBandTargets);
            AttainmentLevels = new ObservableCollection<AttainmentLevelTransport>(attainmentLevels);
            // A synthetic root wrapping all age bands, so one Descendants() call flattens the
            // whole tree for ancestor lookups.
            var targetTree = new TargetSummary
            {
                TargetId = targetTreeId,
                Name = targetTreeName,
                GroupedTargets = new ObservableCollection<TargetSummary>(ageBandTargets),
            };
            var descendants = targetTree.Descendants();
            _flattenedTargetTreeTargets = new List<TargetSummary> { targetTree };
            _flattenedTargetTreeTargets.AddRange(descendants);

            // Both start empty so Init and ResetAgeBandGroupedTargets can use them without null
            // checks.
            InsertedAgeBandGroupTargets = new List<TargetSummary>();
            PreviousMemberAchievements = new List<AchievementSummary>();

            SelectTargetCommand = new BaseCommand<TargetSummary>(
                (target) =>
                {
                    SelectTarget(target);
                });

            RemoveAchievementCommand = new BaseCommand<TargetSummary>(
                async (target) =>
                {
                    await RemoveAchievement(target);
                });

            // A plain Command with an untyped parameter; anything other than an
            // AttainmentLevelTransport is ignored.
            SelectAttainmentLevelCommand = new Command(async (param) =>
            {
                if (param is AttainmentLevelTransport attainmentLevel)
                {
                    await AddAchievement(selectedLearningObjective, attainmentLevel);
                }
            });
        }

        /// <summary>
        /// Searches each age band's current flat list, inserted items included, for the tapped
        /// target's id. An open match collapses; a closed match with children expands; a childless
        /// match that is the very same instance becomes the selected objective.
        /// </summary>
        private void SelectTarget(TargetSummary target)
        {
            if (target == null)
                return;

            if (AgeBandTargets == null)
                return;

            foreach (var ageBandTarget in AgeBandTargets)
            {
                if (ageBandTarget.GroupedTargets == null)
                {
                    ageBandTarget.GroupedTargets = new ObservableCollection<TargetSummary>();
                }

                // The count is read before any insertion; the break after the match stops the loop
                // from running on over the shifted list.
                var groupedTargetCount = ageBandTarget.GroupedTargets.Count;
                for (int index = 0; index < groupedTargetCount; index++)
                {
                    var currentGroupTarget = ageBandTarget.GroupedTargets[index];

                    if (currentGroupTarget.TargetId == target.TargetId)
                    {
                        if (currentGroupTarget.IsOpen)
                        {
                            currentGroupTarget.IsOpen = false;
                            // All descendants, not just direct children, are closed and removed,
                            // so groups opened deeper down collapse too.
                            currentGroupTarget.Descendants().ForEach(item =>
                            {
                                item.IsOpen = false;
                                ageBandTarget.GroupedTargets.Remove(item);
                                InsertedAgeBandGroupTargets.Remove(item);
                            });
                        }
                        else if (currentGroupTarget.GroupedTargets != null && currentGroupTarget.GroupedTargets.Count > 0)
                        {
                            currentGroupTarget.IsOpen = true;
                            // Children go straight after their parent in order: with the parent at
                            // index 3, three children land at 4, 5 and 6.
                            currentGroupTarget.GroupedTargets.ForEach((item, itemIndex) =>
                            {
                                item.NestingLevel = target.NestingLevel + 1;
                                // First-level children that have their own children get white text
                                // and a background of "#b4" followed by the parent's colour
                                // without its '#', e.g. "#1A2B3C" becomes "#b41A2B3C".
                                if (item.NestingLevel == 1 && item.GroupedTargets.Count > 0)
                                {
                                    item.TextColour = "#FFFFFF";
                                    item.BackgroundColour = "#" + 180.ToString("x") + target.BackgroundColour.Substring(1);
                                }
                                ageBandTarget.GroupedTargets.Insert(index + (itemIndex + 1), item);
                                InsertedAgeBandGroupTargets.Add(item);
                            });
                        }
                        else if (currentGroupTarget == target)
                        {
                            selectedLearningObjective = target;
                            RequestAttainmentLevelPicker?.Invoke(this, null);
                        }

                        // Stops at the first match in this age band; the outer loop still searches
                        // the remaining age bands.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Closes every open group and removes every inserted item, returning each age band list to
        /// its original rows; removed leaves also lose their current and previous attainment
        /// styling.
        /// </summary>
        public void ResetAgeBandGroupedTargets()
        {
            foreach (var ageBandTarget in AgeBandTargets)
            {
                foreach (var currentGroupTarget in ageBandTarget.GroupedTargets)
                {
                    if (currentGroupTarget.IsOpen)
                    {
                        // Only direct children are closed here; deeper inserted items are closed
                        // as they are removed below.
                        currentGroupTarget.GroupedTargets.ForEach(x => x.IsOpen = false);
                        currentGroupTarget.IsOpen = false;
                    }
                }

                if (InsertedAgeBandGroupTargets.Count > 0)
                {
                    // Items not found in this age band stay tracked for the next band; after
                    // RemoveAt, i is stepped back so the item that shifted into slot i is not
                    // skipped, e.g. removing a from [a,b,c] at 0 next checks b at 0.
                    for (int i = 0; i < InsertedAgeBandGroupTargets.Count; i++)
                    {
                        var insertedItem = InsertedAgeBandGroupTargets[i];
                        if (ageBandTarget.GroupedTargets.Remove(insertedItem))
                        {
                            insertedItem.IsOpen = false;
                            if (insertedItem.GroupedTargets == null || insertedItem.GroupedTargets.Count == 0)
                            {
                                // We collapsed a Learning Objective, so remove attainment selection.
                                SetTargetPreviousAttainment(insertedItem, null);
                                SetTargetAttainment(insertedItem, null);
                            }
                            InsertedAgeBandGroupTargets.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }

        private async Task<List<AchievementSummary>> GetMemberAchievements(Guid memberId, Guid targetTreeId)
        {
            var achievements = await _memberService.ListAchievements(memberId, targetTreeId);
            // A null result from the service becomes an empty list, so callers always get a list;
            // exceptions from the service are not caught here.
            return achievements ?? new List<AchievementSummary>();
        }
    }
}
