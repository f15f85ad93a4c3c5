/*
 * Holds the state of an offer being edited. It carries the offer's status, the step currently open
 * and the steps before it, permission flags for booking, deleting, navigating and copying, and the
 * offer's message thread.
 */
using System.Collections.Generic;

namespace NorbeRio.Offer
{
    public class OfferEditor
    {
        public string Id { get; set; }
        public OfferStatus Status { get; set; }
        public string Title { get; set; }
        public string? Icon { get; set; }

        public bool FullWidth { get; set; } = false;
        public DataForm? InfoForm { get; set; }
        public OfferStepEditor CurrentStepEditor { get; set; }
        public IList<OfferStepEditor> PreviousStepEditors { get; set; } = new List<OfferStepEditor>();
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// These flags only report what is allowed, and nothing in this class enforces them.
        /// </summary>
        public bool CanBook { get; set; }
        public bool CanDelete { get; set; }
        public bool CanGoBack { get; set; }
        public bool CanGoNext { get; set; }

        public IList<OfferMessage> Messages { get; set; } = new List<OfferMessage>();
        public bool CanSendMessage { get; set; }

        public bool CanCopy { get; set; }
    }

}
