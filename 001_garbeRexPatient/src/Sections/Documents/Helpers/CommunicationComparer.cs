/*
 * Sorts communication entries so that entries whose grouped-message collection has at least one
 * element come before all others, and null entries go last. Within each of those two groups, later
 * dates come first.
 */
using System.Collections.Generic;
using garbeRex.Patient.Sections.Documents.Models;

namespace garbeRex.Patient.Sections.Documents.Helpers
{
    /// <summary>
    /// Orders threads with unread messages first, then everything newest first; equal dates are
    /// equal.
    /// </summary>
    public class CommunicationComparer : IComparer<CommunicationItem>
    {
        public int Compare(CommunicationItem x, CommunicationItem y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            // A null x sorts after any non-null y. Together with the check below, this collects
            // nulls at the end of a sorted list.
            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            //1. have unread messages
            if (x.GroupedMessage?.Count > 0)
            {
                if (y.GroupedMessage?.Count > 0)
                {
                    // The arguments are swapped so that the order is descending. If x is one hour
                    // later than y, y.Date.CompareTo(x.Date) is negative and x goes first.
                    return y.Date.CompareTo(x.Date);
                }
                return -1;
            }

            if (y.GroupedMessage?.Count > 0)
            {
                return 1;
            }

            return y.Date.CompareTo(x.Date);
        }
    }
}
