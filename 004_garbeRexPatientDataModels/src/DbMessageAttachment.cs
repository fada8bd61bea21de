/*
 * Row model for the MessageAttachments table, holding one attached file name per row.
 */
using SQLite;

namespace garbeRex.Patient.Data.Models
{
    [Table("MessageAttachments")]
    public class DbMessageAttachment
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public long MessageId { get; set; }

        public long ServerId { get; set; }

        public string FileNameWithExtension { get; set; }
    }
}
