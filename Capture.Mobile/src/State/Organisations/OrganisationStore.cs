/*
 * Holds organisation summaries and turns organisation commands into events. Handle maps a
 * CreateOrganisation command to one OrganisationCreated event, and On applies that event by adding
 * or replacing the summary under its Id. A subscription in the constructor saves state whenever
 * the store's observed stream emits. The single instance is created statically and handed out
 * through Instance.
 */
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;
using System;
using System.Collections.Generic;

namespace Capture.Mobile.State.Organisations
{
    public class OrganisationStore : Store<OrganisationSummary>
    {
        private OrganisationStore() : base()
        {
            this.Observe().Subscribe(async es =>
            {
                await base.SaveState();
            });
        }

        public static System.Threading.Tasks.Task<OrganisationStore> Instance => GetInitialisedInstance<OrganisationStore>(_instance);

        public IEnumerable<Event> Handle(Commands.CreateOrganisation command)
        {
            return new[]
            {
                new Events.OrganisationCreated(new OrganisationSummary()
                {
                    Id = command.Id,
                    Name = command.Name,
                    Url = command.Url
                })
            };
        }

        public void On(Events.OrganisationCreated ev)
        {
            if (ev.Organisation != null)
                base.AddOrReplaceItem(ev.Organisation);
        }

        /// <summary>
        /// Nothing is fetched here; the method only awaits the base class's completed task.
        /// </summary>
        public override async System.Threading.Tasks.Task SynchroniseAll()
        {
            await _completedTask;
        }

        private static readonly OrganisationStore _instance = new OrganisationStore();
    }
}
