// Stands in for the clinic's mobile API: runs it on the address given with --urls (and the state of --seed).
var options = new ConfigurationBuilder().AddCommandLine(args).Build();
var app = ApiServer.ApiServerHost.Start(options["urls"] ?? "http://127.0.0.1:5080", options["seed"]);
Console.WriteLine($"Mobile API stand-in listening on {string.Join(", ", app.Urls)}");
app.WaitForShutdown();
