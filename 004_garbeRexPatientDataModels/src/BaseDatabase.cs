/*
 * Keeps one shared, lazily opened SQLite connection to the file "garbeRexMobile.db3" in the app
 * data directory, and a helper that creates a table for each model type. The connection is built
 * on the first read of DatabaseConnection, and every subclass shares that static instance.
 * CreateDatabase awaits each table creation in turn and returns true only after the last one
 * completes.
 */
using garbeRex.Patient.Data.Models;
using SQLite;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace garbeRex.Patient.Data
{
    public abstract class BaseDatabase
    {
        static readonly string _databasePath = Path.Combine(FileSystem.AppDataDirectory, "garbeRexMobile.db3");
        /// <summary>
        /// Lazy&lt;T&gt; opens a single connection even if several threads read it at once.
        /// storeDateTimeAsTicks makes every DateTime column hold ticks, so flipping it would change
        /// how dates already on disk are read.
        /// </summary>
        static readonly Lazy<SQLiteAsyncConnection> _lazyDatabaseConnection = new Lazy<SQLiteAsyncConnection>(() => new SQLiteAsyncConnection(_databasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, storeDateTimeAsTicks: true));

        public static SQLiteAsyncConnection DatabaseConnection
        {
            get
            {
                return _lazyDatabaseConnection.Value;
            }
        }

        protected static async Task<bool> CreateDatabase()
        {
            // With sqlite-net, an existing table is kept and only missing columns are added.
            // CreateFlags.None adds no implicit keys or indexes beyond the attributes on each
            // model.
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbPhysician));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbInvestigationConsult));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbInvestigationValue));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbInvestigation));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbPrescriptionDrug));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbPrescription));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbAppointment));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbPatient));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbMessage));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbDocument));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbMessageAttachment));
            await DatabaseConnection.CreateTablesAsync(CreateFlags.None, typeof(DbVideoCall));
            // A failing creation throws out of the await, so false is never returned.
            return true;
        }
    }
}
