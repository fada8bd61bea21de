/*
 * Turns prescription codes into Romanian display labels by looking them up in dictionaries. Each
 * dictionary is built on the first call that needs it and kept in a static field for later calls.
 * The prescription source lookup is public and the patient type lookup is private. Both use the
 * dictionary indexer, so a value with no entry throws KeyNotFoundException.
 */
using System.Collections.Generic;
using static garbeRex.Patient.Business.Models.Prescription.XsdModels.CommonTypes;

namespace garbeRex.Patient.Sections.Prescriptions.Helpers
{
    public static class PrescriptionParser
    {
        /// <summary>
        /// Stays null until the first ParsePrescriptionSource call fills it, and the null check is
        /// not locked.
        /// </summary>
        private static Dictionary<PrescriptionTypeSource, string> _prescriptionSources;
        public static string ParsePrescriptionSource(PrescriptionTypeSource source)
        {
            if (_prescriptionSources == null)
            {
                _prescriptionSources = new Dictionary<PrescriptionTypeSource, string>
                {
                    { PrescriptionTypeSource.FamilyPhysician, "Medic de familie"},
                    { PrescriptionTypeSource.Policlinic, "Ambulatoriu"},
                    { PrescriptionTypeSource.Hospital, "Spital"},
                    { PrescriptionTypeSource.Ambulance, "Ambulanţă"},
                    { PrescriptionTypeSource.Others, "Altele"},
                    { PrescriptionTypeSource.Mfmm, "MF - MM"},
                    { PrescriptionTypeSource.Others1, "Altele 1"},
                    { PrescriptionTypeSource.Others2, "Altele 2"}
                };
            }

            // A source value with no entry, such as an undefined number cast to the enum, throws
            // here.
            return _prescriptionSources[source];
        }

        /// <summary>
        /// Keyed by the short patient type code, matched exactly because the dictionary uses the
        /// default case-sensitive string comparer.
        /// </summary>
        private static Dictionary<string, string> _patientTypes;
        /// <summary>
        /// Returns the label for a patient type code, so "PENS" gives "Pensionari".
        /// </summary>
        private static string ParsePatientType(string patientType)
        {
            if (_patientTypes == null)
            {
                _patientTypes = new Dictionary<string, string>
                {
                    {"ALTE2", "Alte categorii -  compensarea din lista, pers care nu se incadreaza in cat. de asig specificate"},
                    {"ALTE1", "Alte categorii - compensare 100%, beneficiari ale altor legi speciale decat cele specificate"},
                    {"SAL", "Salariati"},
                    {"COASIG", "Co-asigurat"},
                    {"PENS", "Pensionari"},
                    {"COPIL", "Copiii pana la 18 ani"},
                    {"ELEV", "Elev/Ucenic/Student (18 - 26 ani)"},
                    {"GRAV", "Gravida/Lehuza"},
                    {"PLDIR", "Plata directa"},
                    {"VET", "Veterani de razboi"},
                    {"REV", "Revolutionari/Eroi/Martiri"},
                    {"HAND", "Handicapat"},
                    {"PNS", "Beneficiari PNS"},
                    {"AJSOC", "Ajutor social"},
                    {"SOM", "Indemizatie somaj"},
                    {"ALTE", "Alte categorii"},
                    {"PDT", "Plecat din tara"},
                    {"DO", "Disponibilizat prin ordonanta"},
                    {"CC2", "Concediu pentru ingrijirea copilului pana la doi ani"},
                    {"M", "Militari"},
                    {"PEVTP", "Pers.expulzate/Victime trafic persoane"},
                    {"PL", "Pers. private de libertate"},
                    {"PPMP", "Persoane persecutate din motive politice"},
                    {"CITM", "Concediu pentru incapacitate temporara de munca"},
                    {"LIBER", "Liber profesionist"},
                    {"CE", "Card european"},
                    {"ACORD", "Acorduri internationale"},
                    {"PCTR", "Personal Contractual"},
                    {"PENS600", "PENSIONARI CU VENITURI MICI (0-700 LEI/LUNA)"},
                    {"ALTE3", "Beneficiari ai formularelor europene emise in baza Regulamentului CEE nr. 1408/1971"}
                };
            }

            // A null code throws ArgumentNullException. An unlisted or differently cased code,
            // such as "pens", throws KeyNotFoundException.
            return _patientTypes[patientType];
        }
    }
}
