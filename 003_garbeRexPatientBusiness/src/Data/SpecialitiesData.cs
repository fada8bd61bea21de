/*
 * Supplies the fixed catalogue of medical specialities as in-memory data, picking one of two lists
 * by the name of the culture held in TextResource.Culture. The two lists have the same Ids and the
 * same Romanian Names in the same order, and differ only in Code: Romanian short codes for
 * "ro-RO", English-style codes for any other culture. Every call builds a new list, so nothing is
 * shared between callers and the result reflects whatever culture is set at the moment of the
 * call.
 */
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Business.Models;
using System.Collections.Generic;

namespace garbeRex.Patient.Business.Data
{
    /// <summary>
    /// Static holder with no fields; all data lives in the object initialisers inside Get, so
    /// adding or changing a speciality means editing both lists below and keeping their Ids in
    /// step.
    /// </summary>
    public static class SpecialitiesData
    {
        /// <summary>
        /// Returns a newly allocated List on each call, so a caller may add to, remove from or sort
        /// its copy without affecting later calls. Id is unique within each list, but Name and Code
        /// are not. For example, "STOMATOLOGIE" appears under Ids 57, 60, 69, 75, 97, 98 and 99,
        /// and "ONCOLOGIE" under 15 and 25. Looking a speciality up by Name or Code can therefore
        /// match several entries; only Id identifies one.
        /// </summary>
        public static List<Speciality> Get()
        {
            // Exact, case-sensitive string comparison on the culture name. Only "ro-RO" selects
            // the Romanian codes; "en-US", a neutral "ro" or any other name falls through to the
            // second list. Because the check runs on every call, changing TextResource.Culture
            // between calls changes which codes are returned.
            if (TextResource.Culture.Name == "ro-RO")
            {
                // Romanian branch. Several Ids share one Code here: "CHIR" covers 33, 34, 35, 36,
                // 37, 39 and 40, and "IMAG" covers 55, 66, 67 and 68. Grouping or filtering by
                // Code thus merges those specialities, while 38 ("CHIR PLAST") and 84 ("CHIR PED")
                // stay apart.
                return new List<Speciality>()
                {
                    new Speciality(){ Id=3, Name="ALERGOLOGIE", Code="ALERGO"},
                    new Speciality(){ Id=5, Name="BOLI INFECTIOASE", Code="INFECT"},
                    new Speciality(){ Id=6, Name="CARDIOLOGIE", Code="CARDIO"},
                    new Speciality(){ Id=7, Name="DERMATOLOGIE", Code="DERMATO"},
                    new Speciality(){ Id=8, Name="DIABET", Code="DIABET"},
                    new Speciality(){ Id=9, Name="ENDOCRINOLOGIE", Code="ENDOCRINE"},
                    new Speciality(){ Id=12, Name="GASTROENTEROLOGIE", Code="GASTRO"},
                    new Speciality(){ Id=13, Name="GENETICA", Code="GENETICA"},
                    new Speciality(){ Id=14, Name="GERIATRIE", Code="GERIATRIE"},
                    new Speciality(){ Id=15, Name="ONCOLOGIE", Code="ONCO"},
                    new Speciality(){ Id=16, Name="MEDICINA DE FAMILIE", Code="FAMILIE"},
                    new Speciality(){ Id=18, Name="MEDICINA INTERNA", Code="INTERNE"},
                    new Speciality(){ Id=21, Name="NEFROLOGIE", Code="NEFRO"},
                    new Speciality(){ Id=22, Name="NEONATOLOGIE", Code="NEONAT"},
                    new Speciality(){ Id=23, Name="NEUROLOGIE", Code="NEURO"},
                    new Speciality(){ Id=24, Name="NEUROLOGIE PEDIATRICA", Code="NEURO PED"},
                    new Speciality(){ Id=25, Name="ONCOLOGIE", Code="ONCO"},
                    new Speciality(){ Id=26, Name="PEDIATRIE", Code="PEDIATRIE"},
                    new Speciality(){ Id=27, Name="PNEUMOLOGIE", Code="PNEUMO"},
                    new Speciality(){ Id=28, Name="PSIHIATRIE", Code="PSIHIATRIE"},
                    new Speciality(){ Id=29, Name="PSIHIATRIE PEDIATRICA", Code="NPI"},
                    new Speciality(){ Id=32, Name="REUMATOLOGIE", Code="REUMATO"},
                    new Speciality(){ Id=33, Name="CHIRURGIE GENERALA", Code="CHIR"},
                    new Speciality(){ Id=34, Name="CHIRURGIE CARDIOVASCULARA", Code="CHIR"},
                    new Speciality(){ Id=35, Name="CHIRURGIE GENERALA", Code="CHIR"},
                    new Speciality(){ Id=36, Name="CHIRURGIE ORALA", Code="CHIR"},
                    new Speciality(){ Id=37, Name="CHIRURGIE PEDIATRICA", Code="CHIR"},
                    new Speciality(){ Id=38, Name="CHIRURGIE PLASTICA", Code="CHIR PLAST"},
                    new Speciality(){ Id=39, Name="CHIRURGIE TORACICA", Code="CHIR"},
                    new Speciality(){ Id=40, Name="CHIRURGIE VASCULARA", Code="CHIR"},
                    new Speciality(){ Id=41, Name="NEUROCHIRURGIE", Code="NEUROCHIR"},
                    new Speciality(){ Id=42, Name="OBSTETRICA-GINECOLOGIE", Code="GINECO"},
                    new Speciality(){ Id=43, Name="OFTALMOLOGIE", Code="OFTALMO"},
                    new Speciality(){ Id=44, Name="ORTOPEDIE PEDIATRICA", Code="ORTOPED"},
                    new Speciality(){ Id=45, Name="ORTOPEDIE", Code="ORTOPED"},
                    new Speciality(){ Id=46, Name="ORL", Code="ORL"},
                    new Speciality(){ Id=47, Name="UROLOGIE", Code="URO"},
                    new Speciality(){ Id=55, Name="RADIOLOGIE", Code="IMAG"},
                    new Speciality(){ Id=57, Name="STOMATOLOGIE", Code="STOMA"},
                    new Speciality(){ Id=58, Name="CHIRURGIE ORALA", Code="STOMA"},
                    new Speciality(){ Id=59, Name="CHIRURGIE DENTO-ALVEOLARA", Code="STOMA"},
                    new Speciality(){ Id=60, Name="STOMATOLOGIE", Code="STOMA"},
                    new Speciality(){ Id=65, Name="ECOGRAFIE", Code="ECO"},
                    new Speciality(){ Id=66, Name="IMAGISTICA", Code="IMAG"},
                    new Speciality(){ Id=67, Name="IMAGISTICA", Code="IMAG"},
                    new Speciality(){ Id=68, Name="IMAGISTICA", Code="IMAG"},
                    new Speciality(){ Id=69, Name="STOMATOLOGIE", Code="STOMA"},
                    new Speciality(){ Id=71, Name="MEDICINA GENERALA", Code="FAMILIE"},
                    new Speciality(){ Id=75, Name="STOMATOLOGIE", Code="STOMA"},
                    new Speciality(){ Id=84, Name="CHIRURGIE PEDIATRICA", Code="CHIR PED"},
                    new Speciality(){ Id=85, Name="PSIHOLOGIE", Code="PSIHO"},
                    new Speciality(){ Id=88, Name="CARDIOLOGIE INTERVENTIONALA", Code="CARDIO"},
                    new Speciality(){ Id=97, Name="STOMATOLOGIE", Code="STOMA"},
                    new Speciality(){ Id=98, Name="STOMATOLOGIE", Code="STOMA"},
                    new Speciality(){ Id=99, Name="STOMATOLOGIE", Code="STOMA"}
                };
            }
            // Fallback branch for every culture other than "ro-RO". It uses the same Ids and Names
            // as above, so a stored Id resolves to the same speciality under either culture and
            // only Code changes. For example, Id 46 yields Code "ORL" under "ro-RO" and "ENT"
            // here, and Id 34 yields "CHIR" there but "VESSELS SURG" here. Some codes, such as
            // "CARDIO", "NEURO" and "GASTRO", are identical in both lists.
            return new List<Speciality>()
            {
                new Speciality(){Id=3,Name="ALERGOLOGIE",Code="ALERGO"},
                new Speciality(){Id=5,Name="BOLI INFECTIOASE",Code="INFECT"},
                new Speciality(){Id=6,Name="CARDIOLOGIE",Code="CARDIO"},
                new Speciality(){Id=7,Name="DERMATOLOGIE",Code="DERMATO"},
                new Speciality(){Id=8,Name="DIABET",Code="DIABETES"},
                new Speciality(){Id=9,Name="ENDOCRINOLOGIE",Code="ENDOCRINO"},
                new Speciality(){Id=12,Name="GASTROENTEROLOGIE",Code="GASTRO"},
                new Speciality(){Id=13,Name="GENETICA",Code="GENETICS"},
                new Speciality(){Id=14,Name="GERIATRIE",Code="GERIATRY"},
                new Speciality(){Id=15,Name="ONCOLOGIE",Code="ONCOLOGY"},
                new Speciality(){Id=16,Name="MEDICINA DE FAMILIE",Code="GP(FAMILY)"},
                new Speciality(){Id=18,Name="MEDICINA INTERNA",Code="INTERNAL"},
                new Speciality(){Id=21,Name="NEFROLOGIE",Code="NEPHRO"},
                new Speciality(){Id=22,Name="NEONATOLOGIE",Code="NEONATO"},
                new Speciality(){Id=23,Name="NEUROLOGIE",Code="NEURO"},
                new Speciality(){Id=24,Name="NEUROLOGIE PEDIATRICA",Code="PED.NEURO"},
                new Speciality(){Id=25,Name="ONCOLOGIE",Code="ONCOLOGY"},
                new Speciality(){Id=26,Name="PEDIATRIE",Code="PEDIATRY"},
                new Speciality(){Id=27,Name="PNEUMOLOGIE",Code="PNEUMO"},
                new Speciality(){Id=28,Name="PSIHIATRIE",Code="PSYCHIATRY"},
                new Speciality(){Id=29,Name="PSIHIATRIE PEDIATRICA", Code="CHD NEUROPSI"},
                new Speciality(){Id=32,Name="REUMATOLOGIE",Code="REUMATO"},
                new Speciality(){Id=33,Name="CHIRURGIE GENERALA",Code="SURGERY"},
                new Speciality(){Id=34,Name="CHIRURGIE CARDIOVASCULARA",Code="VESSELS SURG"},
                new Speciality(){Id=35,Name="CHIRURGIE GENERALA",Code="SURGERY"},
                new Speciality(){Id=36,Name="CHIRURGIE ORALA",Code="SURGERY"},
                new Speciality(){Id=37,Name="CHIRURGIE PEDIATRICA",Code="SURGERY"},
                new Speciality(){Id=38,Name="CHIRURGIE PLASTICA",Code="PLASTIC SURG"},
                new Speciality(){Id=39,Name="CHIRURGIE TORACICA",Code="SURGERY"},
                new Speciality(){Id=40,Name="CHIRURGIE VASCULARA",Code="SURGERY"},
                new Speciality(){Id=41,Name="NEUROCHIRURGIE",Code="NEUROSURG"},
                new Speciality(){Id=42,Name="OBSTETRICA-GINECOLOGIE",Code="GYNECO"},
                new Speciality(){Id=43,Name="OFTALMOLOGIE",Code="OPHTALMO"},
                new Speciality(){Id=44,Name="ORTOPEDIE PEDIATRICA",Code="ORTHOPEDY"},
                new Speciality(){Id=45,Name="ORTOPEDIE",Code="ORTHOPEDY"},
                new Speciality(){Id=46,Name="ORL",Code="ENT"},
                new Speciality(){Id=47,Name="UROLOGIE",Code="URHOLOGY"},
                new Speciality(){Id=55,Name="RADIOLOGIE",Code="IMAGISTICS"},
                new Speciality(){Id=57,Name="STOMATOLOGIE",Code="DENTIST"},
                new Speciality(){Id=58,Name="CHIRURGIE ORALA",Code="DENTIST"},
                new Speciality(){Id=59,Name="CHIRURGIE DENTO-ALVEOLARA",Code="DENTIST"},
                new Speciality(){Id=60,Name="STOMATOLOGIE",Code="DENTIST"},
                new Speciality(){Id=65,Name="ECOGRAFIE",Code="ULTRASOUND"},
                new Speciality(){Id=66,Name="IMAGISTICA",Code="IMAGISTICS"},
                new Speciality(){Id=67,Name="IMAGISTICA",Code="IMAGISTICS"},
                new Speciality(){Id=68,Name="IMAGISTICA",Code="IMAGISTICS"},
                new Speciality(){Id=69,Name="STOMATOLOGIE",Code="DENTIST"},
                new Speciality(){Id=71,Name="MEDICINA GENERALA",Code="GP(FAMILY)"},
                new Speciality(){Id=75,Name="STOMATOLOGIE",Code="DENTIST"},
                new Speciality(){Id=84,Name="CHIRURGIE PEDIATRICA",Code="PED SURG"},
                new Speciality(){Id=85,Name="PSIHOLOGIE",Code="PSYCHO"},
                new Speciality(){Id=88,Name="CARDIOLOGIE INTERVENTIONALA",Code="CARDIO"},
                new Speciality(){Id=97,Name="STOMATOLOGIE",Code="DENTIST"},
                new Speciality(){Id=98,Name="STOMATOLOGIE",Code="DENTIST"},
                new Speciality(){Id=99,Name="STOMATOLOGIE",Code="DENTIST"}
            };
        }
    }
}
