// Starts the backend stand-in on the address given with --urls, e.g. --urls http://127.0.0.1:5000
var app = Backend.Create(args);
await app.StartAsync();
System.Console.WriteLine("Backend stand-in on " + string.Join(", ", app.Urls));
await Microsoft.Extensions.Hosting.HostingAbstractionsHostExtensions.WaitForShutdownAsync(app);
