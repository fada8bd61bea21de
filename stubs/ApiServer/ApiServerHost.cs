// Stands in for the clinic's mobile API: the routes of the app's IMobileApi, started in-process or by Program.
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// Runs an ASP.NET Core minimal-API app in the calling process, with all state held in one
    /// Store built from the seed file and registered as a singleton. POST /token checks a password
    /// or a refresh token against the Store's accounts, prints any new two-factor security code to
    /// the console, and records a fresh access token and refresh token for the account. A filter on
    /// the /api group turns the bearer token into that account and keeps it in HttpContext.Items,
    /// where each /api handler reads it back to limit its answer to the caller's own records. The
    /// handlers lock the Store while they read or change it, because requests can run at the same
    /// time. JSON property names are written as declared, not camel-cased.
    /// </summary>
    public static class ApiServerHost
    {
        /// <summary>
        /// Starts the server on url (port 0 picks a free port) with the state of seedPath (default: seed.json
        /// beside the assembly). The bound address is app.Urls; the state is app.Services' Store.
        /// </summary>
        public static WebApplication Start(string url, string? seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                Args = new[] { "--hostBuilder:reloadConfigOnChange=false" }
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var store = new Store(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            MapToken(app, store);
            MapApi(app.MapGroup("/api"), store);
            app.Start();
            return app;
        }

        static IResult Error(string error, string description) =>
            Results.Json(new { error, error_description = description }, statusCode: 400);

        static async Task<JsonObject> Body(HttpRequest request) =>
            JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync(), Store.Options)!.AsObject();

        static JsonArray JsonList(IEnumerable<JsonObject> items) => new JsonArray(items.Select(i => (JsonNode)i).ToArray());

        /// <summary>
        /// POST /token: the password grant (password as base64 of SHA-512, 2FA for accounts that require it) and
        /// the refresh_token grant. Errors carry the LoginHttpError number in error_description.
        /// </summary>
        static void MapToken(WebApplication app, Store store)
        {
            app.MapPost("/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (store)
                {
                    JsonObject? account;
                    if (form["grant_type"] == "refresh_token")
                    {
                        if (!store.RefreshTokens.Remove(form["refresh_token"].ToString(), out var accountId))
                            return Error("invalid_grant", "The refresh token is invalid.");
                        account = store.Accounts.First(a => a.L("Id") == accountId);
                    }
                    else
                    {
                        account = store.Accounts.FirstOrDefault(a => string.Equals(a.S("UserName"), form["username"], StringComparison.OrdinalIgnoreCase));
                        if (account == null || account.S("PasswordHash") != form["password"])
                            return Error("invalid_grant", "The user name or password is incorrect.");

                        var device = (account.L("Id"), form["client_secret"].ToString());
                        if (account.B("Requires2FA") && !store.ConfirmedDevices.Contains(device))
                        {
                            string code = form["security_code"].ToString();
                            if (!store.PendingCodes.TryGetValue(device, out var pending))
                            {
                                pending = store.PendingCodes[device] = System.Security.Cryptography.RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                                Console.WriteLine($"Security code for {account.S("UserName")} on device {device.Item2}: {pending}");
                                return Error("unregistered_device", "1");
                            }
                            if (code != pending)
                                return Error("wrong_code", "2");
                            store.PendingCodes.Remove(device);
                            store.ConfirmedDevices.Add(device);
                        }
                    }

                    string access = Store.NewToken(), refresh = Store.NewToken();
                    var issued = DateTime.Now;
                    store.AccessTokens[access] = (account.L("Id"), issued.AddSeconds(store.TokenLifetimeSeconds));
                    store.RefreshTokens[refresh] = account.L("Id");
                    return Results.Json(new JsonObject
                    {
                        ["access_token"] = access,
                        ["token_type"] = "bearer",
                        ["expires_in"] = store.TokenLifetimeSeconds,
                        ["refresh_token"] = refresh,
                        ["userName"] = account.S("UserName"),
                        ["FirstName"] = account.S("FirstName"),
                        ["LastName"] = account.S("LastName"),
                        ["PatientId"] = account.L("Id"),
                        [".issued"] = issued,
                        [".expires"] = issued.AddSeconds(store.TokenLifetimeSeconds)
                    });
                }
            });
        }

        /// <summary>
        /// The /api routes: 401 without a valid bearer token; each answers for the token's account only.
        /// </summary>
        static void MapApi(RouteGroupBuilder api, Store store)
        {
            api.AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.ToString();
                JsonObject? account;
                lock (store)
                    account = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.Account(header[7..].Trim()) : null;
                if (account == null)
                    return Results.Unauthorized();
                context.HttpContext.Items["account"] = account;
                return await next(context);
            });
            static JsonObject Me(HttpContext context) => (JsonObject)context.Items["account"]!;
            static bool Mine(JsonObject record, JsonObject account) => record.L("PatientId") == account.L("Id");

            #region Patient

            JsonObject PatientOut(JsonObject account)
            {
                var patient = new JsonObject { ["Id"] = account.L("Id"), ["UserName"] = account.S("UserName") };
                foreach (var field in Store.PatientFields)
                    patient[field] = account[field]?.DeepClone();
                return patient;
            }

            api.MapGet("/patient", (HttpContext c) => { lock (store) return Results.Json(PatientOut(Me(c))); });

            api.MapPost("/patient", async (HttpContext c) =>
            {
                var body = await Body(c.Request);
                lock (store)
                {
                    foreach (var field in Store.PatientFields)
                        Me(c)[field] = body[field]?.DeepClone();
                    return Results.Json(PatientOut(Me(c)));
                }
            });

            api.MapPost("/patient/password", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                lock (store)
                {
                    if (Me(c).S("PasswordHash") != form["old_password"])
                        return Results.Json(new { Message = "The old password is incorrect." }, statusCode: 400);
                    if (string.IsNullOrWhiteSpace(form["new_password"]))
                        return Results.Json(new { Message = "The new password is empty." }, statusCode: 400);
                    Me(c)["PasswordHash"] = Store.Hash(form["new_password"].ToString());
                    return Results.Ok();
                }
            });

            api.MapPost("/patient/alerts", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                lock (store)
                    store.PushTokens[Me(c).L("Id")] = form.ToDictionary(f => f.Key, f => f.Value.ToString());
                return Results.Ok();
            });

            #endregion

            #region Appointments and physicians

            JsonObject AppointmentOut(JsonObject appointment)
            {
                var result = appointment.DeepClone().AsObject();
                var physician = store.Physician(appointment.L("PhysicianId"));
                result["PhysicianName"] = Store.PhysicianName(physician);
                result["MedicalUnitName"] = physician.S("MedicalUnitName");
                result["SpecialityId"] = physician.L("SpecialityId");
                return result;
            }

            api.MapGet("/patient/appointments", (HttpContext c) =>
            {
                lock (store)
                    return Results.Json(JsonList(store.Appointments.Where(a => Mine(a, Me(c)) && Store.Local(a.T("From")) > DateTime.Now)
                        .OrderBy(a => a.T("From")).Select(AppointmentOut)));
            });

            // A new appointment takes one of the physician's free slots; a slot already booked answers 409.
            api.MapPost("/patient/appointments", async (HttpContext c) =>
            {
                var appointment = await Body(c.Request);
                lock (store)
                {
                    var physician = store.Physician(appointment.L("PhysicianId"));
                    if (physician == null)
                        return Results.BadRequest();
                    var from = Store.Local(appointment.T("From"));
                    if (!store.FreeSlots(physician, from).Contains(from))
                        return Results.Conflict();
                    appointment["Id"] = store.NextId("Appointments");
                    appointment["PatientId"] = Me(c).L("Id");
                    appointment["Status"] = 2; // Requested
                    store.Appointments.Add(appointment);
                    return Results.Json(AppointmentOut(appointment));
                }
            });

            // For messages: the physicians the patient is linked to (favourites, appointments, prescriptions, messages).
            api.MapGet("/patient/physicians", (HttpContext c) =>
            {
                lock (store)
                {
                    var me = Me(c);
                    var ids = me.Ids("FavouritePhysicianIds")
                        .Concat(store.Appointments.Concat(store.Prescriptions).Concat(store.Messages).Where(r => Mine(r, me)).Select(r => r.L("PhysicianId")))
                        .ToHashSet();
                    return Results.Json(JsonList(store.Physicians.Where(p => ids.Contains(p.L("Id"))).OrderBy(Store.PhysicianName).Select(p => store.PhysicianOut(p))));
                }
            });

            // For appointments: a non-zero Criteria lists the favourites; otherwise the filter's specialities, name,
            // CAS contract, in-office or remote, and range (km, when above 0) from the sent location.
            api.MapPost("/patient/physicians", async (HttpContext c) =>
            {
                var filter = await Body(c.Request);
                lock (store)
                {
                    var location = filter["Geolocation"];
                    double range = location.D("DistanceInKm");
                    var specialities = filter.Ids("SpecialitiesIds");
                    var name = filter.S("Name");
                    bool inOffice = filter.B("InOffice");
                    var from = filter.T("Date") == default ? DateTime.Now : Store.Local(filter.T("Date"));
                    var favourites = Me(c).Ids("FavouritePhysicianIds");

                    var physicians = filter.L("Criteria") != 0
                        ? store.Physicians.Where(p => favourites.Contains(p.L("Id")))
                        : store.Physicians.Where(p =>
                            (specialities.Count == 0 || specialities.Contains(p.L("SpecialityId")))
                            && (string.IsNullOrWhiteSpace(name) || Store.PhysicianName(p).Contains(name.Trim(), StringComparison.OrdinalIgnoreCase))
                            && (!filter.B("CasContract") || p.B("CasContract"))
                            && (inOffice ? p.B("InOffice") : p.B("Remote"))
                            && (range <= 0 || (Store.Distance(p, location) ?? 0) <= range));
                    return Results.Json(JsonList(physicians.OrderBy(p => Store.Distance(p, location) ?? 0).ThenBy(Store.PhysicianName)
                        .Select(p => store.PhysicianOut(p, location, from, inOffice))));
                }
            });

            #endregion

            #region Prescriptions and investigations

            api.MapGet("/patient/prescriptions", (HttpContext c) =>
            {
                lock (store)
                    return Results.Json(JsonList(store.Prescriptions.Where(p => Mine(p, Me(c))).OrderByDescending(p => p.T("Date")).Select(p => p.DeepClone().AsObject())));
            });

            // The prescription's PDF, as a JSON string of its base64 bytes.
            api.MapGet("/patient/prescriptions/{id:long}", (HttpContext c, long id) =>
            {
                lock (store)
                {
                    var p = store.Prescriptions.FirstOrDefault(r => r.L("Id") == id && Mine(r, Me(c)));
                    if (p == null)
                        return Results.NotFound();
                    var lines = new List<string>
                    {
                        $"Reteta {p.S("Series")} {p.S("No")} din {p.T("Date"):dd.MM.yyyy}",
                        $"Medic: {p.S("PhysicianName")}, {p.S("MedicalUnit")}",
                        $"Pacient: {p.S("LastName")} {p.S("FirstName")}",
                        ""
                    };
                    lines.AddRange(p["Drugs"]!.AsArray().Select(d =>
                        $"{d.L("Crt")}. {d.S("ComercialName")} ({d.S("ActiveSubstance")}) - {d.S("Dose")}, {d.D("Quantity")} buc., {d.L("NoDaysTreatment")} zile"));
                    return Results.Json(Convert.ToBase64String(Pdf.Create(lines)));
                }
            });

            api.MapGet("/patient/investigations", (HttpContext c) =>
            {
                lock (store)
                    return Results.Json(JsonList(store.Investigations.Where(i => Mine(i, Me(c))).OrderByDescending(i => i.T("Date")).Select(i => i.DeepClone().AsObject())));
            });

            #endregion

            #region Messages and documents

            JsonObject MessageOut(JsonObject message)
            {
                var result = message.DeepClone().AsObject();
                result["Physician"] = store.PhysicianOut(store.Physician(message.L("PhysicianId"))!);
                return result;
            }

            api.MapGet("/patient/messages", (HttpContext c) =>
            {
                lock (store)
                    return Results.Json(JsonList(store.Messages.Where(m => Mine(m, Me(c))).OrderBy(m => m.T("Date")).Select(MessageOut)));
            });

            // Id 0 sends a new message to the physician; an existing id updates its status (marked read).
            api.MapPost("/patient/messages", async (HttpContext c) =>
            {
                var body = await Body(c.Request);
                lock (store)
                {
                    var message = store.Messages.FirstOrDefault(m => m.L("Id") == body.L("Id") && Mine(m, Me(c)));
                    if (body.L("Id") != 0)
                    {
                        if (message == null)
                            return Results.NotFound();
                        message["Status"] = body.L("Status");
                        return Results.Json(MessageOut(message));
                    }
                    if (store.Physician(body["Physician"].L("Id")) == null)
                        return Results.BadRequest();
                    message = new JsonObject
                    {
                        ["Id"] = store.NextId("Messages"),
                        ["PatientId"] = Me(c).L("Id"),
                        ["PhysicianId"] = body["Physician"].L("Id"),
                        ["Subject"] = body.S("Subject"),
                        ["Content"] = body.S("Content"),
                        ["Date"] = body.T("Date") == default ? DateTime.Now : body.T("Date"),
                        ["Received"] = false,
                        ["Status"] = body.L("Status"),
                        ["DocumentId"] = 0
                    };
                    store.Messages.Add(message);
                    return Results.Json(MessageOut(message));
                }
            });

            // Message attachments (documents with a MessageId) come with their messages, not in this list.
            api.MapGet("/patient/documents", (HttpContext c) =>
            {
                lock (store)
                    return Results.Json(JsonList(store.Documents.Where(d => Mine(d, Me(c)) && d.L("MessageId") == 0).Select(d => d.DeepClone().AsObject())));
            });

            // Multipart: the file in "fileAsStream", the Document as JSON in "document"; answers the new id as a
            // JSON string. A MessageId makes it that message's attachment.
            api.MapPost("/patient/documents", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                var file = form.Files["fileAsStream"];
                var json = form["document"].ToString();
                if (json.Length == 0 && form.Files["document"] is { } part)
                    json = await new StreamReader(part.OpenReadStream()).ReadToEndAsync();
                if (file == null || json.Length == 0)
                    return Results.BadRequest();
                var document = JsonNode.Parse(json, Store.Options)!.AsObject();
                using var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                lock (store)
                {
                    long id = store.NextId("Documents");
                    document["Id"] = id;
                    document["PatientId"] = Me(c).L("Id");
                    document["FileName"] = document.S("FileName") ?? file.FileName;
                    document["Name"] = document.S("Name") ?? Path.GetFileNameWithoutExtension(document.S("FileName"));
                    document["IssuedDate"] = document.T("IssuedDate") == default ? DateTime.Now : document.T("IssuedDate");
                    document["LastModified"] = DateTime.Now;
                    store.Documents.Add(document);
                    store.Files[id] = bytes.ToArray();
                    var message = store.Messages.FirstOrDefault(m => m.L("Id") == document.L("MessageId") && Mine(m, Me(c)));
                    if (message != null)
                        message["DocumentId"] = id;
                    return Results.Json(id.ToString());
                }
            });

            api.MapGet("/patient/documents/{id:long}", (HttpContext c, long id) =>
            {
                lock (store)
                {
                    var document = store.Documents.FirstOrDefault(d => d.L("Id") == id && Mine(d, Me(c)));
                    if (document == null)
                        return Results.NotFound();
                    var fileName = document.S("FileName")!;
                    var contentType = Path.GetExtension(fileName).ToLowerInvariant() switch
                    {
                        ".pdf" => "application/pdf",
                        ".png" => "image/png",
                        ".jpg" or ".jpeg" => "image/jpeg",
                        _ => "application/octet-stream"
                    };
                    return Results.File(store.Files[id], contentType, fileName);
                }
            });

            #endregion

            #region Payment (billing stand-in)

            api.MapPost("/iPayBt/payment", async (HttpContext c) =>
            {
                var order = await Body(c.Request);
                lock (store)
                {
                    var orderId = Guid.NewGuid().ToString();
                    order["PatientId"] = Me(c).L("Id");
                    store.Orders[orderId] = order;
                    return Results.Json(new { OrderId = orderId, FormUrl = (string?)null, ErrorCode = 0, ErrorMessage = (string?)null });
                }
            });

            // Orders are never paid here: registered, no payment attempt.
            api.MapGet("/iPayBt/payment/{orderId}", (HttpContext c, string orderId) =>
            {
                lock (store)
                {
                    if (!store.Orders.TryGetValue(orderId, out var order) || !Mine(order, Me(c)))
                        return Results.NotFound();
                    return Results.Json(new { ActionCode = -100, ActionCodeDescription = "No payment attempts", OrderStatus = 0 });
                }
            });

            #endregion
        }
    }
}
