/*
 * Document model whose IssuedDate, SyncDate and IsExpanded setters raise change notifications.
 * IsSynced is derived from SyncDate, so the SyncDate setter raises notifications for both SyncDate
 * and IsSynced; without the second call a view bound to IsSynced would keep showing its old state.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;

namespace garbeRex.Patient.Business.Models
{
    public class Document : BaseModel
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public string Observations { get; set; }
        public string Issuer { get; set; }
        public bool Medical { get; set; }
        public bool IsPublic { get; set; }
        public DateTime? _issuedDate;
        public DateTime? IssuedDate
        {
            get => _issuedDate;
            set
            {
                _issuedDate = value;
                RaisePropertyChanged(nameof(IssuedDate));
            }
        }
        public long PatientId { get; set; }
        public DateTime LastModified { get; set; }

        private DateTime? _syncDate;
        public DateTime? SyncDate
        {
            get => _syncDate;
            set
            {
                _syncDate = value;
                RaisePropertyChanged(nameof(SyncDate));
                RaisePropertyChanged(nameof(IsSynced));
            }
        }

        private bool _isExpanded;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Any date counts as synced, and setting SyncDate back to null makes this false again.
        /// </summary>
        public bool IsSynced => SyncDate.HasValue;


        public long ServerId { get; set; }

        public long MessageId { get; set; }
    }
}
