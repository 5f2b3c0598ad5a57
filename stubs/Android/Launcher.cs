// Stand-in for the phone's launcher, compiled into the app: starts the app's MainLauncher
// activity on the Android stand-in, with the screen on standard output and touch on standard
// input.
static class Launcher
{
    static void Main() => AndroidStub.Phone.Run(typeof(Launcher).Assembly, System.Console.In);
}
