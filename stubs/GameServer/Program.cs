// Game server stand-in: the start. dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080 [--maintenance]
int i = Array.IndexOf(args, "--urls");
GameServer.Server.Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080", args.Contains("--maintenance")).WaitForShutdown();
