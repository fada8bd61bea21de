using System.Collections.Generic;
using garbeRex.Patient.Sections.Documents.Models;

namespace garbeRex.Patient.Sections.Documents.Helpers
{
    /// <summary>
    /// Orders threads with unread messages first, then everything newest first. Equal dates never
    /// return 0, so ties give no stable order.
    /// </summary>
    public class CommunicationComparer : IComparer<CommunicationItem>
    {
        public int Compare(CommunicationItem x, CommunicationItem y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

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
                    return x.Date > y.Date ? -1 : 1;
                }
                return -1;
            }

            if (y.GroupedMessage?.Count > 0)
            {
                return 1;
            }

            return x.Date > y.Date ? -1 : 1;
        }
    }
}
