/*
 * Tests DocumentsRepository. A local document awaits upload until its SyncDate is set. A later
 * server list is merged by file name into this patient's uploaded documents, and unmatched server
 * entries are added as synced rows. The second test shows that matching never crosses to another
 * patient's rows, and that a server document without an IssuedDate is still stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Repositories;
using Xunit;

namespace garbeRex.Patient.Tests.Business
{
    [Collection("Business database")]
    public class DocumentsRepositoryTests
    {
        [Fact]
        public async Task UploadedDocumentGetsItsServerIdAndNewServerDocumentsAreAdded()
        {
            const int patientId = 401;
            var local = new Document { Name = "scan-401", FileName = "scan-401.pdf", LastModified = DateTime.Now, Medical = true };
            Assert.True(await DocumentsRepository.SaveAsync(local, patientId));
            Assert.True(local.Id > 0);
            // A saved local document without a SyncDate is the only one awaiting upload.
            Assert.Equal(local.Id, Assert.Single(await DocumentsRepository.GetAllNotUploadedAsync(patientId)).Id);

            local.SyncDate = DateTime.Now;
            Assert.True(await DocumentsRepository.UpdateAsync(local));
            Assert.Empty(await DocumentsRepository.GetAllNotUploadedAsync(patientId));

            var issued = DateTime.Today.AddDays(-3);
            var server = new List<Document>
            {
                new Document { Id = 40150, FileName = "scan-401.pdf", IssuedDate = issued },
                new Document { Id = 40151, FileName = "result-401.pdf", IssuedDate = issued, Issuer = "Lab" }
            };
            Assert.True(await DocumentsRepository.SaveAllAsync(server, patientId));
            // A second save of the same list must leave two rows, not four.
            Assert.True(await DocumentsRepository.SaveAllAsync(server, patientId));

            var stored = (await DocumentsRepository.GetAllAsync(patientId)).OrderBy(d => d.ServerId).ToList();
            Assert.Equal(new long[] { 40150, 40151 }, stored.Select(d => d.ServerId));
            // 40150 matched the uploaded local document by its file name, so that row keeps its
            // local Id and gains the server id.
            Assert.Equal(local.Id, stored[0].Id);
            // The new row's Name is the file name without its extension, and its LastModified is
            // the server's IssuedDate.
            Assert.Equal(("result-401", "Lab", issued), (stored[1].Name, stored[1].Issuer, stored[1].LastModified));
            Assert.True(stored[1].IsSynced);

            Assert.True(await DocumentsRepository.DeleteAsync(stored[1].Id));
            Assert.Equal(1, await DocumentsRepository.CountAsync(patientId));
        }

        [Fact]
        public async Task SyncMatchesOnlyThisPatientsUploadsAndStoresDocumentsWithoutAnIssuedDate()
        {
            // Another patient on this phone uploaded a file of the same name.
            var other = new Document { Name = "scan", FileName = "scan-402.pdf", LastModified = DateTime.Now, SyncDate = DateTime.Now };
            Assert.True(await DocumentsRepository.SaveAsync(other, 403));
            Assert.True(await DocumentsRepository.UpdateAsync(other));

            var modified = DateTime.Today.AddDays(-1);
            var server = new List<Document>
            {
                new Document { Id = 40250, FileName = "scan-402.pdf", IssuedDate = DateTime.Today },
                new Document { Id = 40251, FileName = "note-402.pdf", LastModified = modified }
            };
            Assert.True(await DocumentsRepository.SaveAllAsync(server, 402));

            // Patient 403's upload of the same file name stays unmatched, with ServerId 0.
            Assert.Equal(0, Assert.Single(await DocumentsRepository.GetAllAsync(403)).ServerId);
            var stored = (await DocumentsRepository.GetAllAsync(402)).OrderBy(d => d.ServerId).ToList();
            Assert.Equal(new long[] { 40250, 40251 }, stored.Select(d => d.ServerId));
            // With no IssuedDate, the server's LastModified is kept.
            Assert.Equal(modified, stored[1].LastModified);
        }
    }
}
