// Stand-in for the Android device's launcher: runs the app of 003 through stubs/Android/Host.cs.
Android.StandIn.Host.Main(args.Length > 0 ? args : new[] { "PELLATIA.Droid" });
