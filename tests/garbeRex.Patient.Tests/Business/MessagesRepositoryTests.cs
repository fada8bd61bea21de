/*
 * Tests MessagesRepository. Server messages are stored once per server id, and a locally written
 * message with an attachment is queued for upload. Messages are grouped per physician with the
 * count of unread received ones. The test then follows reading, a document download and the upload
 * of the sent message, checking that the unread counts, the upload queue and the stored attachment
 * names change with them.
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
    public class MessagesRepositoryTests
    {
        [Fact]
        public async Task MessagesAreGroupedByPhysicianWithTheirUnreadCount()
        {
            const int patientId = 501;
            var doctorA = new Physician { Id = 50101, FirstName = "Ion", LastName = "Popescu", PhoneNo = "0722" };
            var doctorB = new Physician { Id = 50102, FirstName = "Maria", LastName = "Ionescu" };
            var server = new List<Message>
            {
                new Message { Id = 50111, Physician = doctorA, Subject = "a1", Received = true, Status = MessageStatus.Read, Date = DateTime.Now.AddDays(-3) },
                new Message { Id = 50112, Physician = doctorA, Subject = "a2", Received = true, Status = MessageStatus.Unread, Date = DateTime.Now.AddDays(-1), DocumentId = 50190 },
                new Message { Id = 50113, Physician = doctorB, Subject = "b1", Received = false, Date = DateTime.Now.AddDays(-2) }
            };
            Assert.True(await MessagesRepository.SaveAllAsync(server, patientId));
            Assert.True(await MessagesRepository.SaveAllAsync(server, patientId));
            Assert.Equal(3, await MessagesRepository.CountAsync(patientId));
            // Messages from the server count as uploaded.
            Assert.Empty(await MessagesRepository.GetAllNotUploadedAsync(patientId));

            var sent = new Message { Physician = doctorB, Subject = "b2", Content = "text", Date = DateTime.Now, Attachment = new MessageAttachment { FileNameWithExtension = "photo-501.jpg" } };
            Assert.True(await MessagesRepository.SaveAsync(sent, patientId));
            Assert.True(sent.Id > 0);
            var notUploaded = Assert.Single(await MessagesRepository.GetAllNotUploadedAsync(patientId));
            // The queued message carries its attachment, whose MessageId is set to the message's
            // new local Id.
            Assert.Equal((sent.Id, "photo-501.jpg", sent.Id), (notUploaded.Id, notUploaded.Attachment.FileNameWithExtension, notUploaded.Attachment.MessageId));

            var groups = await MessagesRepository.GetAllGroupedAsync(patientId);
            // Groups are ordered by their latest message, newest first, so the physician of b2,
            // written now, comes before the one whose latest message is a day old.
            Assert.Equal(new[] { "b2", "a2" }, groups.Select(g => g.LastMessage.Subject));
            // Count covers only unread received messages: b1 and b2 were sent, and a2 is the one
            // unread.
            Assert.Equal(new[] { 0, 1 }, groups.Select(g => g.Count));
            // Inside a group, messages run oldest first.
            Assert.Equal(new[] { "a1", "a2" }, groups[1].Messages.Select(m => m.Subject));
            Assert.Equal("Popescu Ion", groups[1].LastMessage.Physician.FullName);
            Assert.Equal("Ionescu Maria", (await MessagesRepository.GetLastMessageAsync(patientId)).Physician.FullName);

            var thread = await MessagesRepository.GetAllAsync(patientId, doctorA.Id);
            Assert.Equal(new long[] { 50111, 50112 }, thread.Select(m => m.ServerId));
            Assert.Null(thread[0].Attachment);
            // A server DocumentId becomes the attachment's ServerId; a message without one has no
            // attachment.
            Assert.Equal(50190, thread[1].Attachment.ServerId);

            Assert.True(await MessagesRepository.Exists(patientId, doctorA.Id, 50112));
            // Exists needs patient, physician and server id to match together.
            Assert.False(await MessagesRepository.Exists(patientId, doctorB.Id, 50112));
            Assert.False(await MessagesRepository.Exists(502, doctorA.Id, 50112));

            // Reading the unread message, downloading its document and uploading the sent one.
            thread[1].Status = MessageStatus.Read;
            thread[1].Attachment.FileNameWithExtension = "doc-501.pdf";
            Assert.True(await MessagesRepository.UpdateAsync(thread[1]));
            sent.ServerId = 50160;
            sent.SyncDate = DateTime.Now;
            Assert.True(await MessagesRepository.UpdateAsync(sent));

            Assert.Empty(await MessagesRepository.GetAllNotUploadedAsync(patientId));
            // With a2 read, every group's unread count drops to 0.
            Assert.All(await MessagesRepository.GetAllGroupedAsync(patientId), g => Assert.Equal(0, g.Count));
            Assert.Equal("doc-501.pdf", (await MessagesRepository.GetAllAsync(patientId, doctorA.Id))[1].Attachment.FileNameWithExtension);
            // After its update, the sent message holds the server id 50160.
            Assert.Equal(50160, (await MessagesRepository.GetLastMessageAsync(patientId)).ServerId);
        }

        [Fact]
        public async Task NoMessagesGiveNoLastMessageAndNoGroups()
        {
            // A patient with no messages gives null and an empty group list.
            Assert.Null(await MessagesRepository.GetLastMessageAsync(503));
            Assert.Empty(await MessagesRepository.GetAllGroupedAsync(503));
        }
    }
}
