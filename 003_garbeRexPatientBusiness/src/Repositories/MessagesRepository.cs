using garbeRex.Patient.Business.Mappers;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace garbeRex.Patient.Business.Repositories
{
    /// <summary>
    /// Static data access for messages, their attachments and the physicians they are exchanged
    /// with, over the shared SQLite connection from BaseRepository.
    /// </summary>
    public abstract class MessagesRepository : BaseRepository
    {
        public static Task<int> CountAsync(int patientId)
        {
            return DatabaseConnection.Table<DbMessage>().CountAsync(m => m.PatientId == patientId);
        }

        /// <summary>
        /// Returns the patient's newest message with its physician, or null when there is none.
        /// </summary>
        public static async Task<Message> GetLastMessageAsync(int patientId)
        {
            var dbMessage = await DatabaseConnection.Table<DbMessage>().Where(m => m.PatientId == patientId).OrderByDescending(m => m.Date).FirstOrDefaultAsync();
            if (dbMessage == null)
            {
                return null;
            }

            var dbPhysicians = await DatabaseConnection.Table<DbPhysician>().Where(ph => ph.Id == dbMessage.PhysicianId).ToListAsync();
            var dbAttachments = await DatabaseConnection.Table<DbMessageAttachment>().Where(a => a.MessageId == dbMessage.Id).ToListAsync();

            return CreateMessage(dbMessage, dbPhysicians, dbAttachments);
        }

        /// <summary>
        /// One group per physician, newest conversation first. Count is the number of received
        /// messages still unread, so threads waiting for the patient can be listed first.
        /// </summary>
        public static async Task<List<GroupedMessages>> GetAllGroupedAsync(int patientId)
        {
            var messages = await GetMessagesAsync(await DatabaseConnection.Table<DbMessage>().Where(m => m.PatientId == patientId).OrderBy(m => m.Date).ToListAsync());

            return messages.GroupBy(m => m.Physician?.Id ?? 0)
                .Select(g => new GroupedMessages
                {
                    Messages = g.ToList(),
                    LastMessage = g.Last(),
                    Count = g.Count(m => m.Received && m.Status == MessageStatus.Unread)
                })
                .OrderByDescending(g => g.LastMessage.Date)
                .ToList();
        }

        /// <summary>
        /// The conversation with one physician, oldest message first.
        /// </summary>
        public static async Task<List<Message>> GetAllAsync(int patientId, long physicianId)
        {
            return await GetMessagesAsync(await DatabaseConnection.Table<DbMessage>().Where(m => m.PatientId == patientId && m.PhysicianId == physicianId).OrderBy(m => m.Date).ToListAsync());
        }

        /// <summary>
        /// A null SyncDate marks a message written here that has not reached the server yet.
        /// </summary>
        public static async Task<List<Message>> GetAllNotUploadedAsync(int patientId)
        {
            return await GetMessagesAsync(await DatabaseConnection.Table<DbMessage>().Where(m => m.PatientId == patientId && m.SyncDate == null).OrderBy(m => m.Date).ToListAsync());
        }

        /// <summary>
        /// Stores the physician first if unknown, then the message and its attachment. The generated
        /// local key is copied back into the message, as the later UpdateAsync finds the row by it.
        /// </summary>
        public static async Task<bool> SaveAsync(Message message, int patientId)
        {
            if (message.Physician != null && await DatabaseConnection.Table<DbPhysician>().FirstOrDefaultAsync(ph => ph.Id == message.Physician.Id) == null)
            {
                await DatabaseConnection.InsertAsync(message.Physician.Map());
            }

            var dbMessage = CreateDbMessage(message, patientId);
            var result = await DatabaseConnection.InsertAsync(dbMessage);
            message.Id = dbMessage.Id;

            if (message.Attachment != null)
            {
                var dbAttachment = new DbMessageAttachment
                {
                    MessageId = dbMessage.Id,
                    ServerId = message.Attachment.ServerId,
                    FileNameWithExtension = message.Attachment.FileNameWithExtension
                };
                await DatabaseConnection.InsertAsync(dbAttachment);
                message.Attachment.Id = dbAttachment.Id;
                message.Attachment.MessageId = dbMessage.Id;
            }

            return result > 0;
        }

        /// <summary>
        /// Inserts the server messages whose id is not stored yet, with their physicians. A message
        /// carrying a DocumentId gets an attachment row with that server id; its file is fetched
        /// when first opened.
        /// </summary>
        public static async ValueTask<bool> SaveAllAsync(List<Message> messages, int patientId)
        {
            // Null or empty server data is treated as success and changes nothing.
            if (messages == null || messages.Count == 0)
            {
                return true;
            }

            // Server ids of every stored message, of any patient, so a known message is never
            // inserted a second time.
            var dbMessagesServerIds = (await DatabaseConnection.Table<DbMessage>().ToListAsync()).Select(m => m.ServerId).ToList();
            var dbPhysiciansIds = (await DatabaseConnection.Table<DbPhysician>().ToListAsync()).Select(ph => ph.Id).ToList();

            var newMessages = messages.Where(m => !dbMessagesServerIds.Contains(m.Id)).ToList();
            var dbPhysiciansToSave = new List<DbPhysician>();
            var dbMessagesToSave = new List<DbMessage>();

            foreach (var message in newMessages)
            {
                // The batch is checked too, so two messages from one physician queue one row.
                if (message.Physician != null && !dbPhysiciansIds.Contains(message.Physician.Id) && !dbPhysiciansToSave.Any(ph => ph.Id == message.Physician.Id))
                {
                    dbPhysiciansToSave.Add(message.Physician.Map());
                }

                var dbMessage = CreateDbMessage(message, patientId);
                dbMessage.ServerId = message.Id;
                // These rows came from the server, so GetAllNotUploadedAsync never returns them.
                dbMessage.SyncDate = DateTime.Now;
                dbMessagesToSave.Add(dbMessage);
            }

            await DatabaseConnection.InsertAllAsync(dbPhysiciansToSave, true);
            // The insert fills in each generated key, which the attachment rows below refer to.
            await DatabaseConnection.InsertAllAsync(dbMessagesToSave, true);

            var dbAttachmentsToSave = new List<DbMessageAttachment>();
            for (int i = 0; i < newMessages.Count; i++)
            {
                if (newMessages[i].DocumentId > 0)
                {
                    dbAttachmentsToSave.Add(new DbMessageAttachment { MessageId = dbMessagesToSave[i].Id, ServerId = newMessages[i].DocumentId });
                }
            }

            await DatabaseConnection.InsertAllAsync(dbAttachmentsToSave, true);

            return true;
        }

        /// <summary>
        /// Writes the status, sync date and server id of the message, matched by its local Id, and
        /// the server id and file name of its attachment. PatientId is not written.
        /// </summary>
        public static async Task<bool> UpdateAsync(Message message)
        {
            var dbMessage = await DatabaseConnection.Table<DbMessage>().FirstOrDefaultAsync(m => m.Id == message.Id);
            if (dbMessage == null)
            {
                return false;
            }

            dbMessage.Status = (int)message.Status;
            dbMessage.SyncDate = message.SyncDate;
            dbMessage.ServerId = message.ServerId;

            if (message.Attachment != null)
            {
                var dbAttachment = await DatabaseConnection.Table<DbMessageAttachment>().FirstOrDefaultAsync(a => a.MessageId == dbMessage.Id);
                if (dbAttachment != null)
                {
                    dbAttachment.ServerId = message.Attachment.ServerId;
                    dbAttachment.FileNameWithExtension = message.Attachment.FileNameWithExtension;
                    await DatabaseConnection.UpdateAsync(dbAttachment);
                }
            }

            return await DatabaseConnection.UpdateAsync(dbMessage) > 0;
        }

        /// <summary>
        /// True when the patient already holds the server message from this physician.
        /// </summary>
        public static async Task<bool> Exists(int patientId, long physicianId, long serverId)
        {
            return await DatabaseConnection.Table<DbMessage>().CountAsync(m => m.PatientId == patientId && m.PhysicianId == physicianId && m.ServerId == serverId) > 0;
        }

        /// <summary>
        /// All physicians and attachments are loaded once and matched in memory, so each message
        /// needs no separate query.
        /// </summary>
        private static async Task<List<Message>> GetMessagesAsync(List<DbMessage> dbMessages)
        {
            var dbPhysicians = await DatabaseConnection.Table<DbPhysician>().ToListAsync();
            var dbAttachments = await DatabaseConnection.Table<DbMessageAttachment>().ToListAsync();

            return dbMessages.Select(m => CreateMessage(m, dbPhysicians, dbAttachments)).ToList();
        }

        private static Message CreateMessage(DbMessage dbMessage, List<DbPhysician> dbPhysicians, List<DbMessageAttachment> dbAttachments)
        {
            var message = new Message
            {
                Id = dbMessage.Id,
                PatientId = dbMessage.PatientId,
                Subject = dbMessage.Subject,
                Content = dbMessage.Content,
                Date = dbMessage.Date,
                SyncDate = dbMessage.SyncDate,
                Received = dbMessage.Received,
                Status = (MessageStatus)dbMessage.Status,
                ServerId = dbMessage.ServerId
            };

            // A message whose physician row is missing is still returned, with Physician left
            // unset.
            var dbPhysician = dbPhysicians.FirstOrDefault(ph => ph.Id == dbMessage.PhysicianId);
            if (dbPhysician != null)
            {
                message.Physician = dbPhysician.Map();
            }

            var dbAttachment = dbAttachments.FirstOrDefault(a => a.MessageId == dbMessage.Id);
            if (dbAttachment != null)
            {
                message.Attachment = new MessageAttachment
                {
                    Id = dbAttachment.Id,
                    MessageId = dbAttachment.MessageId,
                    ServerId = dbAttachment.ServerId,
                    FileNameWithExtension = dbAttachment.FileNameWithExtension
                };
            }

            return message;
        }

        /// <summary>
        /// The local patient id goes to PatientId; ServerId and SyncDate are copied as given.
        /// </summary>
        private static DbMessage CreateDbMessage(Message message, long patientId)
        {
            return new DbMessage
            {
                PatientId = patientId,
                PhysicianId = message.Physician?.Id ?? 0,
                Subject = message.Subject,
                Content = message.Content,
                Date = message.Date,
                SyncDate = message.SyncDate,
                Received = message.Received,
                Status = (int)message.Status,
                ServerId = message.ServerId
            };
        }
    }
}
