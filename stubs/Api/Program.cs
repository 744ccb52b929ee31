// Stand-in for the VelvoTec app's REST server (no real server behind it): entry point.
// Run: dotnet run --project stubs/Api -- --urls http://127.0.0.1:5080 [--seed path/to/seed.json]
VelvoTec.Api.ApiServer.Build(args).Run();
