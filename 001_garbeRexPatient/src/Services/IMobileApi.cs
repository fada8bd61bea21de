/*
 * Refit interface describing the patient app's HTTP API, where each method maps to a verb and a
 * route resolved against the client's base address. Every method returns the raw
 * HttpResponseMessage, so callers check the status and read or deserialize the content themselves.
 * Request bodies are either JSON objects or URL-encoded form dictionaries, and one route uploads a
 * multipart file.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using System.Collections.Generic;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Models.BtPayment;

namespace garbeRex.Patient.Services
{
    /// <summary>
    /// This header applies to every route here, including the /token calls.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IMobileApi
    {
        // Autentificare 
        [Post("/token")]
        Task<HttpResponseMessage> Login([Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> data);

        /// <summary>
        /// Same route and encoding as Login; only the form fields the caller puts in the dictionary
        /// set the two apart.
        /// </summary>
        [Post("/token")]
        Task<HttpResponseMessage> RefreshToken([Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> data);

        [Get("/api/patient/appointments")]
        Task<HttpResponseMessage> GetAppointments();

        [Post("/api/patient/appointments")]
        Task<HttpResponseMessage> PostAppointment([Body] Appointment appointment);

        [Get("/api/patient/investigations")]
        Task<HttpResponseMessage> GetInvestigations();

        // Retete 
        [Get("/api/patient/prescriptions")]
        Task<HttpResponseMessage> GetPrescriptions();

        /// <summary>
        /// The id fills the {id} route segment.
        /// </summary>
        [Get("/api/patient/prescriptions/{id}")]
        Task<HttpResponseMessage> GetPrescriptionFile(long id);

        // Mesaje 
        [Get("/api/patient/messages")]
        Task<HttpResponseMessage> GetMessages();

        [Post("/api/patient/messages")]
        Task<HttpResponseMessage> PostMessage([Body] Message message);

        [Get("/api/patient/documents")]
        Task<HttpResponseMessage> GetDocuments();

        [Get("/api/patient/physicians")]
        Task<HttpResponseMessage> GetPhysiciansForMessage();

        /// <summary>
        /// This is a POST despite the Get name; the filter travels in the JSON body.
        /// </summary>
        [Post("/api/patient/physicians")]
        Task<HttpResponseMessage> GetPhysiciansForAppointment([Body] PhysicianFilter physicianFilter);

        /// <summary>
        /// Sends two parts, the file stream under fileAsStream and the document under document.
        /// </summary>
        [Multipart]
        [Post("/api/patient/documents")]
        Task<HttpResponseMessage> PostDocumentFile([AliasAs("fileAsStream")] StreamPart stream, [AliasAs("document")] Document document);

        [Get("/api/patient/documents/{id}")]
        Task<HttpResponseMessage> GetDocumentFile(long id);

        [Post("/api/patient/password")]
        Task<HttpResponseMessage> PostPassword([Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> data);

        [Post("/api/patient/alerts")]
        Task<HttpResponseMessage> PostPushTokens([Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> data);

        [Get("/api/patient")]
        Task<HttpResponseMessage> GetPatient();

        /// <summary>
        /// Fully qualified because a bare Patient would resolve to the garbeRex.Patient namespace.
        /// </summary>
        [Post("/api/patient")]
        Task<HttpResponseMessage> PostPatient([Body] Business.Models.Patient patient);

        [Post("/api/iPayBt/payment")]
        Task<HttpResponseMessage> PostBtPaymentRequest([Body] PaymentRequest payment);

        [Get("/api/iPayBt/payment/{orderId}")]
        Task<HttpResponseMessage> GetBtPaymentOrderStatus(string orderId);
    }
}
