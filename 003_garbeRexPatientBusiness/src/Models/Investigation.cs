/*
 * Investigation result that extends InvestigationValue, so it carries its own value, unit, trend
 * and Id, and adds patient and sample details plus a list of parameter values.
 */
using System;
using System.Collections.Generic;

namespace garbeRex.Patient.Business.Models
{
    public class Investigation : InvestigationValue
    {
        public string FirstName { get; set; }
        public string LastName { get; set;}

        public string  PatientCode { get; set; }

        public string SampleId { get; set; }

        public DateTime RequestDate { get; set; }

        public List<InvestigationValue> ParameterValues { get; set; }

        public bool HasParamaters { get; set; }


        public int InvestigationGroup { get; set; }


        public long InvestigationId { get; set; }
        public long ConsultationId { get; set; }
    }
}
