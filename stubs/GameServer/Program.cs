// Starts the game's API server stand-in on 127.0.0.1:
//   dotnet GameServer.dll [--port 5080] [--min-ver 1.0.0] [--ad-app ID] [--ad-main-banner ID]
int port = 5080;
Dictionary<string, string> settings = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    settings[args[i]] = args[i + 1];
}
if (settings.ContainsKey("--port")) port = int.Parse(settings["--port"]);
ApiServer server = new ApiServer(port);
if (settings.ContainsKey("--min-ver")) server.MinVer = settings["--min-ver"];
if (settings.ContainsKey("--ad-app")) server.AdApp = settings["--ad-app"];
if (settings.ContainsKey("--ad-main-banner")) server.AdMainBanner = settings["--ad-main-banner"];
server.Start();
Console.WriteLine("Game API server stand-in on http://127.0.0.1:" + port + "/ (minVer " + server.MinVer + ", adApp " + server.AdApp + ", adMainBanner " + server.AdMainBanner + ")");
Thread.Sleep(Timeout.Infinite);
