// Stand-in for the Norvenor platform (the real one can't be had here): the JSON API under
// "user/api/" that the app calls, the app-version records, and the sign-up and deposit web pages.
// Its data is held in memory, seeded from seed.json beside it.
var app = NorvenorServer.Platform.CreateServer(args);
app.Run();
