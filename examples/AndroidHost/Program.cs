/*
 * Runs the app under a text-only Android host, driven by commands read line by line from standard
 * input, until end of input or "quit". Main starts the host from a manifest, prints the settled
 * screen, then hands each line to Run. Run turns the command into a host call, a built Intent sent
 * through Deliver, or a change to OtherApps.Picked. After every line, whether it worked or threw,
 * Settle prints the screen again once it has stopped changing. Failures are printed with a leading
 * "!" and never end the loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;

namespace DorvaLin.AndroidHost
{
    /// <summary>
    /// Starts the gW app as an Android host would and shows what it shows, as text; reads taps, typed text and
    /// intents from standard input (see the README and "help").
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Text printed by "help". Its columns match how Run splits a line into a command, a first
        /// argument and the rest.
        /// </summary>
        const string Help =
@"tap ID|TEXT        tap the view with that id (#name or #name.2 as shown), or else the one showing that text
longtap ID|TEXT    a long tap on that view (a list item: its radial menu)
touch ID X Y [N]   N quick taps (2: a double tap) on that view at X, Y of its own
swipe ID X Y X2 Y2 a finger down on that view at X, Y of its own, moved to X2, Y2 and lifted
type ID TEXT       put TEXT into the field with that id
search ID          press the keyboard's search key in the field with that id
keys DIGITS        press these digit keys; they go to the view in focus (a PIN entry)
back               press the back button
open FILE          open a file with the app (VIEW; .vcf and .gbt are the app's types)
share FILE         share a file to the app (SEND)
link URL           open a link (VIEW), e.g. gw-mobile://... or https://application.example/smartdesign/...
js NAME.METHOD [ARGS]  call, as the page's script would, a method of the object NAME the app hands to the web view's page
fetch PATH         get PATH relative to the web view's page, as the page's script would (its status and body)
weblink URL        tap a link to URL on the page of the web view in front
push KEY=VALUE...  tap a push notification carrying these extras
shortcut KEY=VALUE...  send the desktop shortcut broadcast with these extras
pick FILE          the file that the next camera shot, photo or file pick, or barcode scan returns (once)
rotate             turn the device to landscape (1920 x 1080 px)
show               show the current activity again
quit               end";

        public static int Main(string[] args)
        {
            // The first argument names the manifest. Without one, AndroidManifest.xml beside the
            // executable is used.
            var manifest = args.FirstOrDefault() ?? Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            var host = new AndroidHost(manifest);
            try
            {
                // A failed start ends the program with exit code 1. Nothing is read from input in
                // that case.
                host.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine("! the app did not start: " + e.GetType().Name + ": " + e.Message);
                return 1;
            }
            Console.WriteLine(Settle(host));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splitting into at most three words keeps everything after the second word
                // together. "touch #list 10 20 2" gives "touch", "#list" and "10 20 2", and Run
                // splits that last word again.
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    if (!Run(host, words))
                    {
                        return 0;
                    }
                }
                catch (Exception e)
                {
                    // Bad input, such as a missing or non-numeric coordinate, lands here. It is
                    // printed and the next line is read.
                    Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
                }
                Console.WriteLine(Settle(host));
            }
            return 0;
        }

        /// <summary>
        /// Returns false only for quit or exit, which ends Main. Every other command returns true,
        /// known or not.
        /// </summary>
        static bool Run(AndroidHost host, string[] words)
        {
            // Everything after the command, rejoined with single spaces. This lets a tap target or
            // a file path contain spaces.
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "quit":
                case "exit":
                    return false;
                case "help":
                    Console.WriteLine(Help);
                    break;
                case "tap":
                    Report(host.Tap(rest), "no view " + rest);
                    break;
                case "longtap":
                    Report(host.LongTap(rest), "no view " + rest);
                    break;
                case "touch":
                    // With no "X Y" part, words[2] does not exist and the exception is reported by
                    // Main. The tap count defaults to 1 when N is left out.
                    var at = words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Report(host.Touch(words[1], float.Parse(at[0]), float.Parse(at[1]), at.Length > 2 ? int.Parse(at[2]) : 1), "no view " + words[1]);
                    break;
                case "swipe":
                    var to = words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
                    Report(host.Swipe(words[1], to[0], to[1], to[2], to[3]), "no view " + words[1]);
                    break;
                case "type":
                    // Without text, an empty string is passed to the field.
                    Report(host.Type(words[1], words.Length > 2 ? words[2] : ""), "no field " + words[1]);
                    break;
                case "search":
                    Report(host.Search(rest), "no field " + rest);
                    break;
                case "keys":
                    Report(host.Keys(rest), "no view in focus");
                    break;
                case "back":
                    host.Back();
                    break;
                case "open":
                case "share":
                    var path = Path.GetFullPath(rest);
                    var file = new Intent(words[0] == "open" ? Intent.ActionView : Intent.ActionSend);
                    file.Data = global::Android.Net.Uri.Parse(new Uri(path).AbsoluteUri);
                    file.Type = MimeType(path);
                    Deliver(host, file.AddCategory(Intent.CategoryDefault));
                    break;
                case "link":
                    Deliver(host, new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(rest)).AddCategory(Intent.CategoryBrowsable));
                    break;
                case "push":
                    Deliver(host, Extras(new Intent("NOTIFICATION_CLICK"), words.Skip(1)));
                    break;
                case "shortcut":
                    // The broadcast action is built from the app's package name plus
                    // ".DESKTOP_SHORTCUT".
                    Deliver(host, Extras(new Intent(host.Package + ".DESKTOP_SHORTCUT"), words.Skip(1)));
                    break;
                case "js":
                    // The arguments default to "[]" when none are given. A null result prints as
                    // "(nothing)".
                    Console.WriteLine("= " + (host.CallPage(words[1], words.Length > 2 ? words[2] : "[]") ?? "(nothing)"));
                    break;
                case "fetch":
                    Console.WriteLine("= " + (host.FetchPage(rest) ?? "(nothing)"));
                    break;
                case "weblink":
                    Report(host.FollowLink(rest), "no web view");
                    break;
                case "pick":
                    // A missing file is reported, and any earlier pick is kept unchanged.
                    Report(File.Exists(rest), "no file " + rest);
                    OtherApps.Picked = File.Exists(rest) ? Path.GetFullPath(rest) : OtherApps.Picked;
                    break;
                case "rotate":
                    host.Rotate();
                    break;
                case "show":
                    // Does nothing here. Main's Settle call after Run prints the screen again.
                    break;
                default:
                    Console.WriteLine("? " + words[0] + " (help lists the commands)");
                    break;
            }
            return true;
        }

        static void Deliver(AndroidHost host, Intent intent)
        {
            // The host returns the name of the component that took the intent, or a non-string
            // value when none did.
            Console.WriteLine(host.Deliver(intent) is string component ? "-> " + component : "! no component of the app takes this intent");
        }

        /// <summary>
        /// Adds one string extra per KEY=VALUE pair. Pairs may arrive packed into the third word,
        /// so each word is split again on spaces. "a=1 b=x=y c" gives a="1", b="x=y" (only the
        /// first "=" splits) and c="". A value cannot contain a space.
        /// </summary>
        static Intent Extras(Intent intent, System.Collections.Generic.IEnumerable<string> pairs)
        {
            foreach (var pair in pairs.SelectMany(p => p.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                var parts = pair.Split('=', 2);
                intent.PutExtra(parts[0], parts.Length > 1 ? parts[1] : "");
            }
            return intent;
        }

        static string MimeType(string path)
        {
            // The match ignores case, so ".VCF" is treated as ".vcf".
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".vcf":
                    return "text/vcard";
                case ".gbt":
                    return "application/gbt";
                default:
                    return "application/octet-stream";
            }
        }

        static void Report(bool done, string failure)
        {
            if (!done)
            {
                Console.WriteLine("! " + failure);
            }
        }

        // What the app shows once it has stopped changing (the app starts and navigates asynchronously).
        static string Settle(AndroidHost host)
        {
            // Polls Show every 100 ms. It returns once the text has stayed the same for 700 ms, so
            // every call waits at least that long, and it gives up after 15 s with the latest
            // text. For example, a screen that changes at 300 ms is returned at about 1000 ms.
            string last = host.Show();
            var end = DateTime.UtcNow.AddSeconds(15);
            var stableSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end && DateTime.UtcNow - stableSince < TimeSpan.FromMilliseconds(700))
            {
                Thread.Sleep(100);
                var now = host.Show();
                if (now != last)
                {
                    last = now;
                    stableSince = DateTime.UtcNow;
                }
            }
            return last;
        }
    }
}
