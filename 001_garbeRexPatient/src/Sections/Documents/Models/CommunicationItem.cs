/*
 * One row of the combined list: a document or a grouped message thread, plus the date the comparer
 * sorts by.
 */
using System;
using garbeRex.Patient.Business.Models;

namespace garbeRex.Patient.Sections.Documents.Models
{
    public class CommunicationItem
    {
        public GroupedMessages GroupedMessage { get; set; }
        public Document Document { get; set; }
        public DateTime Date { get; set; }
    }
}
