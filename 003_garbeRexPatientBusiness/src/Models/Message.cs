/*
 * Patient message with status, group key, server Id and document Id. Physician is serialized with
 * it, while Attachment is JsonIgnore, so Newtonsoft.Json leaves it out and it must be set after
 * deserializing.
 */
using System;
using Newtonsoft.Json;

namespace garbeRex.Patient.Business.Models
{
    public class Message
    {
        public long Id { get; set; }
        public long PatientId { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public DateTime Date { get; set; }
        public DateTime? SyncDate { get; set; }
        public bool Received { get; set; }
        public MessageStatus Status { get; set; }
        public string Group { get; set; }
        public long ServerId { get; set; }

        public long DocumentId { get; set; }

        public Physician Physician { get; set; }
        [JsonIgnore]
        public MessageAttachment Attachment { get; set; }

    }
}
