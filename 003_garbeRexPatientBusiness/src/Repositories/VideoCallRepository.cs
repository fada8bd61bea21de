/*
 * Static data access for a patient's video calls kept in local SQLite tables through the
 * DatabaseConnection from BaseRepository. Reads map each DbVideoCall row to a VideoCall and attach
 * its physician from the physician table; saving stores the physician first when it is absent,
 * then the call row, so later reads can find that physician. The class is abstract and has only
 * static members, so it is used without an instance.
 */
using System;
using garbeRex.Patient.Business.Mappers;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Data;
using garbeRex.Patient.Data.Models;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace garbeRex.Patient.Business.Repositories
{
    public abstract class VideoCallRepository : BaseRepository
    {
        protected VideoCallRepository()
        {
        }


        public static async Task<int> CountAsync(int patientId)
        {
            return await DatabaseConnection.Table<DbVideoCall>().CountAsync(d=>d.PatientId==patientId);
        }

        public static async Task<List<VideoCall>> GetAllAsync(int patientId)
        {
            // Calls come newest first; all physicians are loaded once and matched in memory for
            // each call, and a call whose physician row is missing keeps a null Physician.
            var dbVideoCalls = await DatabaseConnection.Table<DbVideoCall>().Where(a=>a.PatientId==patientId).OrderByDescending(a=>a.Date).ToListAsync();
            var dbPhysicians = await DatabaseConnection.Table<DbPhysician>().ToListAsync();
            var videoCalls = new List<VideoCall>();
            if (dbVideoCalls.Count > 0)
            {
                foreach (var dbVideoCall in dbVideoCalls)
                {
                    var videoCall = new VideoCall();
                    videoCall.Id = dbVideoCall.Id;
                    videoCall.PatientId = patientId;
                    videoCall.SessionId = dbVideoCall.SessionId;
                    videoCall.Date = dbVideoCall.Date;
                    videoCall.Duration = dbVideoCall.Duration;

                    var dbPhysician = dbPhysicians.FirstOrDefault(ph => ph.Id == dbVideoCall.PhysicianId);
                    if (dbPhysician != null)
                    {
                        videoCall.Physician = dbPhysician.Map();
                    }
                    videoCalls.Add(videoCall);
                }
               

            }

            return videoCalls;
        }

        public static async Task<bool> SaveAsync(VideoCall videoCall, int patientId)
        {
            // videoCall.Physician must be non-null, since its Id is read here and below; an
            // existing physician row is reused and a missing one is inserted.
            var dbPhysician = await DatabaseConnection.Table<DbPhysician>().FirstOrDefaultAsync(ph => ph.Id == videoCall.Physician.Id);
            if (null == dbPhysician)
            {
                dbPhysician = videoCall.Physician.Map();
                await DatabaseConnection.InsertAsync(dbPhysician);
            }
            var dbVideoCall = new DbVideoCall();
            dbVideoCall.PatientId = patientId;
            dbVideoCall.PhysicianId = videoCall.Physician.Id;
            dbVideoCall.SessionId = videoCall.SessionId;
            dbVideoCall.Date = videoCall.Date;
            dbVideoCall.Duration = videoCall.Duration;
            // InsertAsync returns the number of rows added, so true means the call row was stored;
            // its Id is then copied back onto videoCall.
            int result = await DatabaseConnection.InsertAsync(dbVideoCall);
            videoCall.Id = dbVideoCall.Id;
            return result > 0;
        }
    }
}
