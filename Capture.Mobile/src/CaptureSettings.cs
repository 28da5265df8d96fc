/*
 * Lazily creates one shared settings object holding the signed-in user's roles, employee summary,
 * organisation and a list of entry ids. Callers assign these properties, then call SetValues to
 * flag the object ready and notify LoadComplete subscribers.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;

namespace Capture.Mobile
{
    public sealed class CaptureSettings
    {
        static readonly object Padlock = new object();
        static CaptureSettings _instance = null;
        
        public bool Instantiated { get; set; }
        
        public event EventHandler LoadComplete;
        
        public void SetValues()
        {
            Instantiated = true;
            // Skipped when nothing has subscribed; subscribers receive null event args.
            LoadComplete?.Invoke(this, null);
        }
        
        public static CaptureSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Padlock)
                    {
                        // Checked again inside the lock so two threads that both saw null cannot
                        // each construct an instance.
                        if (_instance == null)
                        {
                            _instance = new CaptureSettings();
                        }
                    }
                }
                return _instance;
            }
        }
        
        public IEnumerable<OrganisationRole> Roles { get; set; }
        
        public EmployeeSummary LoggedInUser { get; set; }
        
        public OrganisationDetails Organisation { get; set; }
        
        public List<Guid> EntryWithAttachment { get; set; }
    }
}
