using System.Linq;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Repositories;
using Xunit;
using PatientModel = garbeRex.Patient.Business.Models.Patient;

namespace garbeRex.Patient.Tests.Business
{
    [Collection("Business database")]
    public class PatientsRepositoryTests
    {
        [Fact]
        public async Task PatientIsFoundByUsernameAndServerIdAndUpdated()
        {
            var patient = new PatientModel { Username = "ana-601", ServerId = 60101, FirstName = "Ana", LastName = "Pop", PhoneNumber = "0744", CountryId = 1, CountyId = 12, CityId = 120, Street = "Lunga", Photo = "p.jpg" };
            Assert.True(await PatientsRepository.SaveAsync(patient));
            Assert.True(patient.Id > 0);

            var byName = await PatientsRepository.GetAsync("ana-601");
            Assert.Equal((patient.Id, "0744", 120L, "Lunga", "p.jpg"), (byName.Id, byName.PhoneNumber, byName.CityId, byName.Street, byName.Photo));
            Assert.Equal(patient.Id, (await PatientsRepository.GetByServerIdAsync(60101)).Id);

            patient.ServerId = 60102;
            patient.Email = "ana@example.org";
            Assert.True(await PatientsRepository.UpdateAsync(patient));
            Assert.Null(await PatientsRepository.GetByServerIdAsync(60101));
            Assert.Equal("ana@example.org", (await PatientsRepository.GetByServerIdAsync(60102)).Email);
            Assert.Contains(await PatientsRepository.GetAllAsync(), p => p.Username == "ana-601");
            Assert.True(await PatientsRepository.CountAsync() > 0);

            Assert.False(await PatientsRepository.UpdateAsync(new PatientModel { Username = "nobody-601" }));
            Assert.Null(await PatientsRepository.GetAsync("nobody-601"));
        }
    }
}
