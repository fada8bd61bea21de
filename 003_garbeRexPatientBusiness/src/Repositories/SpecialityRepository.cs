/*
 * Groups the specialities returned by SpecialitiesData.Get into one entry per Code. Each entry
 * keeps its specialities in source order, and entries are sorted by Code ascending.
 */
using garbeRex.Patient.Business.Data;
using garbeRex.Patient.Business.Models;
using System.Collections.Generic;
using System.Linq;

namespace garbeRex.Patient.Business.Repositories
{
    public abstract class SpecialityRepository
    {
        public static List<GroupedSpecialities> GetGrouped() =>
            SpecialitiesData.Get()
                .GroupBy(s => s.Code)
                .Select(sp => new GroupedSpecialities
                {
                    Code = sp.First().Code,
                    Specialities = sp.ToList()
                }).OrderBy(s => s.Code).ToList();
    }
}
