/*
 * Holds target error codes as const strings, each prefixed "Target.". The keys cover single
 * targets, their parents, target trees, the default target, attainment levels and names.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class TargetError
    {
        #region Model validation
        public const string AlreadyCreated = "Target.AlreadyCreated";
        public const string NotCreated = "Target.NotCreated";
        public const string NotFound = "Target.NotFound";
        /// <summary>
        /// A required parent and an invalid parent have separate keys.
        /// </summary>
        public const string TargetParentRequired = "Target.TargetParentRequired";
        public const string TargetParentNotValid = "Target.TargetParentNotValid";
        /// <summary>
        /// Tree keys mirror the target keys for creation, lookup and a required value.
        /// </summary>
        public const string TargetTreeNotCreated = "Target.TargetTreeNotCreated";
        public const string TargetTreeNotFound = "Target.TargetTreeNotFound";
        public const string TargetTreeRequired = "Target.TargetTreeRequired";
        public const string TargetCannotBeSetAsDefault = "Target.TargetCannotBeSetAsDefault";
        /// <summary>
        /// The value repeats the field name exactly, "DoesNotExists" included.
        /// </summary>
        public const string AttainmentLevelDoesNotExists = "Target.AttainmentLevelDoesNotExists";
        public const string AttainmentLevelNameAlreadyExists = "Target.AttainmentLevelNameAlreadyExists";
        public const string NameIsBlank = "Target.NameIsBlank";
        public const string NameIsTooLong = "Target.NameIsTooLong";
        #endregion
    }
}
