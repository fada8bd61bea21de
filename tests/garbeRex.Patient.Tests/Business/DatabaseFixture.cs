using System;
using System.Globalization;
using System.IO;
using garbeRex.Patient.Business.Repositories;
using garbeRex.Patient.Business.Translations;
using Xunit;

namespace garbeRex.Patient.Tests.Business
{
    /// <summary>
    /// Points the device stand-in at a fresh folder before the first database access and creates
    /// the tables. BaseDatabase keeps one static connection, so every test of this collection
    /// shares the file and uses its own patient ids. The culture is set as the loading page sets
    /// it, since the speciality catalogue reads it.
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            var deviceDir = Path.Combine(Path.GetTempPath(), "garbeRex-business-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(deviceDir);
            Environment.SetEnvironmentVariable("GARBEREX_DEVICE_DIR", deviceDir);
            TextResource.Culture = new CultureInfo("ro-RO");
            BaseRepository.CreateBaseDatabase().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("Business database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
