using System;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Sections.Documents.Helpers;
using garbeRex.Patient.Sections.Documents.Models;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// The communication list (D1) is sorted with this comparer: unread threads first, then newest
    /// first. Items of the same date are equal, in both groups.
    /// </summary>
    public class CommunicationComparerTests
    {
        [Fact]
        public void ItemsOfTheSameDateAreEqual()
        {
            var comparer = new CommunicationComparer();
            var document = new CommunicationItem { Document = new Document(), Date = DateTime.Today };
            var thread = new CommunicationItem { GroupedMessage = new GroupedMessages(), Date = DateTime.Today };
            var unread = new CommunicationItem { GroupedMessage = new GroupedMessages { Count = 1 }, Date = DateTime.Today };

            Assert.Equal(0, comparer.Compare(document, document));
            Assert.Equal(0, comparer.Compare(document, thread));
            Assert.Equal(0, comparer.Compare(unread, unread));
        }
    }
}
