/*
 * A page model for choosing which default target trees are attached. Init loads the default trees
 * and the currently attached ones, then builds one selection entry per default tree, flagged when
 * that tree is already attached. The select and remove commands change a flag and then replace
 * TargetNodes so the bound view refreshes. Save compares the flags with the snapshot taken in
 * Init, asks the service to add and remove the difference, logs an analytics event and closes the
 * page. Save relies on Init having run first: with no snapshot, nothing is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVOTO.Mobile.Core.Utils;
using Xamvvm;

using Capture.Mobile.Common;
using Capture.Mobile.Services;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Shared.Transport;
using Xamarin.Forms;
using TargetTreeSelection = Capture.Mobile.ViewModels.TargetTreeSelection;

namespace Capture.Mobile.Views
{
    public class SelectCurriculaModel : CaptureBasePageModel
    {
        private readonly IOrganisationService _organisationService;

        private ObservableCollection<TargetTreeSelection> _targetNodes;
        public ObservableCollection<TargetTreeSelection> TargetNodes
        {
            get { return _targetNodes; }
            set
            {
                if (Equals(_targetNodes, value))
                    return;

                _targetNodes = value;
                OnPropertyChanged(nameof(TargetNodes));
            }
        }

        List<Guid> _selected = null;
        public List<Guid> Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (Equals(_selected, value))
                    return;

                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        private ICommand _selectItemCommand;
        public ICommand SelectItemCommand
        {
            get { return _selectItemCommand; }
            private set
            {
                if (Equals(_selectItemCommand, value))
                    return;

                _selectItemCommand = value;
                OnPropertyChanged(nameof(SelectItemCommand));
            }
        }

        private ICommand _removeItemCommand;
        public ICommand RemoveItemCommand
        {
            get { return _removeItemCommand; }
            private set
            {
                if (Equals(_removeItemCommand, value))
                    return;

                _removeItemCommand = value;
                OnPropertyChanged(nameof(RemoveItemCommand));
            }
        }

        private ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get { return _saveCommand; }
            private set
            {
                if (Equals(_saveCommand, value))
                    return;

                _saveCommand = value;
                OnPropertyChanged(nameof(SaveCommand));
            }
        }

        public SelectCurriculaModel()
        {
            _organisationService = new OrganisationService();

            SelectItemCommand = new BaseCommand(param =>
            {
                var selected = param as TargetTreeSelection;

                if (TargetNodes != null)
                {
                    // The matching node gets the inverse of the parameter's flag. When the
                    // parameter is that same list item, this toggles it.
                    TargetNodes.FirstOrDefault(n => n.TargetTreeId == selected.TargetTreeId).Selected = !selected.Selected;
                    // Changing a flag on an item does not change the collection itself. A new
                    // collection holding the same items fails the reference Equals guard, so the
                    // setter raises PropertyChanged and the list redraws.
                    TargetNodes = new ObservableCollection<TargetTreeSelection>(TargetNodes);
                }
            });

            RemoveItemCommand = new BaseCommand(param =>
            {
                var selected = param as TargetTreeSelection;

                if (TargetNodes != null)
                {
                    // Unlike select, this always clears the flag, so calling it on an already
                    // unselected node changes nothing visible.
                    TargetNodes.FirstOrDefault(n => n.TargetTreeId == selected.TargetTreeId).Selected = false;
                    TargetNodes = new ObservableCollection<TargetTreeSelection>(TargetNodes);
                }
            });

            SaveCommand = new BaseCommand(async param =>
            {
                var targetsToAdd = new List<Guid>();
                // Additions are selected nodes that are not in the snapshot. For example, with A
                // attached and A and B selected, B is added and nothing is removed.
                TargetNodes?.Where(n => n.Selected).ForEach(n =>
                {
                    // If Init never set _current, this check fails for every node, and both lists
                    // stay empty.
                    if (_current != null && !_current.Any(c => c.TargetTreeId == n.TargetTreeId))
                        targetsToAdd.Add(n.TargetTreeId);
                });

                var targetsToRemove = new List<Guid>();
                // Removals are unselected nodes that are still in the snapshot, so deselecting A
                // from the example above removes A.
                TargetNodes?.Where(n => !n.Selected).ForEach(n =>
                {
                    if (_current != null && _current.Any(c => c.TargetTreeId == n.TargetTreeId))
                        targetsToRemove.Add(n.TargetTreeId);
                });

                // All additions are awaited before any removal starts.
                await LinqUtils.ForEach(targetsToAdd, async t => await _organisationService.AddTargetTree(t));

                await LinqUtils.ForEach(targetsToRemove, async t => await _organisationService.RemoveTargetTree(t));

                Utils.SendDataToAmplitude("SelectCurriculaPage_Save_Click");

                // The page closes only after the service calls and the analytics call have
                // finished.
                await this.PopPageAsync();
            });
        }

        /// <summary>
        /// Snapshot of the attached targets taken in Init. Save compares against it and never
        /// updates it.
        /// </summary>
        private List<TargetTransportSummary> _current = null;

        internal override async Task Init()
        {
            var nodes = await _organisationService.GetDefaultTargets();
            // This is read after the defaults, and the entry flags below depend on it.
            _current = await _organisationService.GetTargets(false);

            var targets = new List<TargetTreeSelection>(nodes.Select(n => new TargetTreeSelection()
            {
                Name = n.Name,
                TargetTreeId = n.TargetTreeId.Value,
                Selected = _current.Any(s => s.TargetTreeId == n.TargetTreeId.Value),
            }));

            // Setting the property, not the field, raises the change notification for the initial
            // list.
            TargetNodes = new ObservableCollection<TargetTreeSelection>(targets);
        }
    }
}
