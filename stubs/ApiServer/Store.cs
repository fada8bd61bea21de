// Stands in for the clinic's mobile API: its state, kept in memory and seeded from seed.json.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ApiServer
{
    /// <summary>
    /// Accounts, physicians and each patient's records, held as JSON objects with the names the app's models
    /// carry. Handlers lock the store while they read or change it.
    /// </summary>
    public class Store
    {
        public static readonly JsonNodeOptions Options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// The fields of an account that GET/POST /api/patient exchange (PatientServer / Patient).
        /// </summary>
        public static readonly string[] PatientFields = { "FirstName", "LastName", "PhoneNumber", "Email", "CountryId", "CountyId", "CityId", "Street", "StreetNo", "Block", "Stair", "Appartment", "Photo" };

        public readonly List<JsonObject> Accounts, Physicians, Appointments, Messages, Documents, Prescriptions, Investigations;
        public readonly Dictionary<long, byte[]> Files = new();
        public readonly Dictionary<string, (long AccountId, DateTime Expires)> AccessTokens = new();
        public readonly Dictionary<string, long> RefreshTokens = new();
        /// <summary>
        /// 2FA: the code waiting for (account id, device id), and the devices already confirmed.
        /// </summary>
        public readonly Dictionary<(long, string), string> PendingCodes = new();
        public readonly HashSet<(long, string)> ConfirmedDevices = new();
        /// <summary>
        /// The last push tokens form each account posted to /api/patient/alerts.
        /// </summary>
        public readonly Dictionary<long, Dictionary<string, string>> PushTokens = new();
        public readonly Dictionary<string, JsonObject> Orders = new();
        public readonly int TokenLifetimeSeconds;

        readonly Dictionary<string, long> _lastIds = new();
        readonly DateTime _today = DateTime.Today;

        public Store(string seedPath)
        {
            var seed = JsonNode.Parse(File.ReadAllText(seedPath), Options)!.AsObject();
            ResolveDates(seed);
            TokenLifetimeSeconds = (int)seed.L("TokenLifetimeSeconds");

            List<JsonObject> Take(string name)
            {
                var list = seed[name]!.AsArray().Select(n => n!.DeepClone().AsObject()).ToList();
                _lastIds[name] = list.Count == 0 ? 0 : list.Max(o => o.L("Id"));
                return list;
            }
            Accounts = Take("Accounts");
            Physicians = Take("Physicians");
            Appointments = Take("Appointments");
            Messages = Take("Messages");
            Documents = Take("Documents");
            Prescriptions = Take("Prescriptions");
            Investigations = Take("Investigations");

            foreach (var prescription in Prescriptions)
                foreach (var drug in prescription["Drugs"]!.AsArray())
                    drug!["PrescriptionId"] = prescription.L("Id");

            // Nested lists are never null on the wire.
            foreach (var consult in Investigations)
            {
                consult["Investigations"] ??= new JsonArray();
                foreach (var investigation in consult["Investigations"]!.AsArray())
                    investigation!["ParameterValues"] ??= new JsonArray();
            }

            // Seeded files: a PDF written from its text lines, or bytes given as base64.
            foreach (var document in Documents)
            {
                Files[document.L("Id")] = document["PdfText"] is JsonArray lines
                    ? Pdf.Create(lines.Select(l => l!.ToString()))
                    : Convert.FromBase64String(document.S("Content")!);
                document.Remove("PdfText");
                document.Remove("Content");
            }
        }

        /// <summary>
        /// Next id of a type (the seed's list name): ids are unique per type.
        /// </summary>
        public long NextId(string type) => ++_lastIds[type];

        public static string Hash(string password) => Convert.ToBase64String(SHA512.HashData(Encoding.UTF8.GetBytes(password)));

        public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

        public JsonObject? Account(string accessToken)
        {
            if (!AccessTokens.TryGetValue(accessToken, out var token) || token.Expires < DateTime.Now)
                return null;
            return Accounts.First(a => a.L("Id") == token.AccountId);
        }

        public JsonObject? Physician(long id) => Physicians.FirstOrDefault(p => p.L("Id") == id);

        public static string PhysicianName(JsonObject? physician) => $"{physician.S("LastName")} {physician.S("FirstName")}";

        /// <summary>
        /// A physician as the app reads it; with a location the distance to it, with a start date the free slots
        /// from then on (in "Appointments", each an Appointment with From, To and the office).
        /// </summary>
        public JsonObject PhysicianOut(JsonObject physician, JsonNode? location = null, DateTime? slotsFrom = null, bool inOffice = false)
        {
            var result = physician.DeepClone().AsObject();
            result.Remove("Slots");
            result["FullName"] = PhysicianName(physician);
            var address = physician.S("Address")?.Split(", ", 2);
            result["AdressLine"] = address?[0];
            result["AdressCity"] = address?.Length > 1 ? address[1] : null;
            var km = Distance(physician, location);
            result["DistanceInKm"] = Math.Round(km ?? 0, 2);
            result["DistanceInMeters"] = Math.Round((km ?? 0) * 1000);
            if (slotsFrom != null)
                result["Appointments"] = new JsonArray(FreeSlots(physician, slotsFrom.Value).Select(from => (JsonNode)new JsonObject
                {
                    ["PhysicianId"] = physician.L("Id"),
                    ["OfficeId"] = physician.L("OfficeId"),
                    ["SubOfficeId"] = physician.L("SubOfficeId"),
                    ["From"] = from,
                    ["To"] = from.AddMinutes(physician["Slots"].L("Minutes")),
                    ["InOffice"] = inOffice
                }).ToArray());
            return result;
        }

        /// <summary>
        /// Kilometres between the physician and a sent location; null when no location was sent (0,0).
        /// </summary>
        public static double? Distance(JsonObject physician, JsonNode? location)
        {
            double lat = location.D("Latitude"), lon = location.D("Longitude");
            if (lat == 0 && lon == 0)
                return null;
            double R(double deg) => deg * Math.PI / 180;
            double dLat = R(physician.D("Latitude") - lat), dLon = R(physician.D("Longitude") - lon);
            var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(R(lat)) * Math.Cos(R(physician.D("Latitude"))) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// The physician's slots (seed: days after the start day × times of day) that are still ahead, from the
        /// given date on, and not booked.
        /// </summary>
        public IEnumerable<DateTime> FreeSlots(JsonObject physician, DateTime from)
        {
            var slots = physician["Slots"];
            if (slots == null)
                yield break;
            foreach (var day in slots["Days"]!.AsArray())
                foreach (var time in slots["Times"]!.AsArray())
                {
                    var start = _today.AddDays((long)day!).Add(TimeSpan.Parse(time!.ToString()));
                    if (start > DateTime.Now && start >= from && !IsBooked(physician.L("Id"), start))
                        yield return start;
                }
        }

        public bool IsBooked(long physicianId, DateTime from) =>
            Appointments.Any(a => a.L("PhysicianId") == physicianId && Local(a.T("From")) == Local(from) && a.L("Status") != 4);

        public static DateTime Local(DateTime date) => date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;

        /// <summary>
        /// Seed dates are written relative to the start: "now-3d" or "now+7d 11:00" (days from today, time of day).
        /// </summary>
        static void ResolveDates(JsonNode? node)
        {
            var children = node switch
            {
                JsonObject o => o.Select(p => (Key: (object)p.Key, p.Value)).ToList(),
                JsonArray a => a.Select((v, i) => (Key: (object)i, Value: v)).ToList(),
                _ => new()
            };
            foreach (var (key, value) in children)
            {
                var match = value is JsonValue v && v.TryGetValue<string>(out var s) ? Regex.Match(s, @"^now([+-]\d+)d(?: (\d{1,2}:\d{2}))?$") : Match.Empty;
                if (!match.Success)
                    ResolveDates(value);
                else
                {
                    var date = DateTime.Today.AddDays(int.Parse(match.Groups[1].Value)).Add(match.Groups[2].Success ? TimeSpan.Parse(match.Groups[2].Value) : TimeSpan.Zero);
                    if (key is string name) node![name] = date; else node![(int)key] = date;
                }
            }
        }
    }

    /// <summary>
    /// Reading values of JSON objects whatever their source (seed, request body or set here).
    /// </summary>
    public static class JsonRead
    {
        public static long L(this JsonNode? node, string key) =>
            node?[key] is JsonValue v ? (v.TryGetValue<long>(out var l) ? l : v.TryGetValue<double>(out var d) ? (long)d : long.TryParse(v.ToString(), out l) ? l : 0) : 0;

        public static double D(this JsonNode? node, string key) =>
            node?[key] is JsonValue v ? (v.TryGetValue<double>(out var d) ? d : double.TryParse(v.ToString(), System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0) : 0;

        public static bool B(this JsonNode? node, string key) => node?[key] is JsonValue v && v.TryGetValue<bool>(out var b) && b;

        public static string? S(this JsonNode? node, string key) => node?[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

        public static DateTime T(this JsonNode? node, string key) => node?[key] is JsonValue v && v.TryGetValue<DateTime>(out var t) ? t : default;

        public static List<long> Ids(this JsonNode? node, string key) => node?[key] is JsonArray a ? a.Select(n => (long)n!).ToList() : new();
    }
}
