/*
 * Actor kinds numbered 1 to 4: organisation, user, member and post; none is 0.
 */
using ReadModel = Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Enums;
using Newtonsoft.Json;

namespace Capture.Mobile.Shared.MigrationModels
{
	public enum ActorType
	{
		Organisation = 1,
		User = 2,
		Member = 3,
		Post = 4
	}
}
