/*
 * Plain data holder pairing an achievement's identifier with its target, its attainment level and
 * an on/off flag.
 */
using System;
using Capture.Mobile.Shared.Transport;

namespace Capture.Mobile.ViewModels
{
    public class Achievement
    {
        public Guid AchievementId { get; set; }
        public SimpleTarget Target { get; set; }
        public AttainmentLevelTransport Level { get; set; }
        public bool Enabled { get; set; }
    }
}
