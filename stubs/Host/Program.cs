// The device stand-in's console: starts the app against the backend address given, prints each
// page shown, alert, toast and share, and takes a finger's input, one line each:
//   show | tap <text, image or name> | type <name> <text> | enter <name> | select <index>
//   | swipe | refresh | back
// It runs until the app quits or the input closes. The Facebook sign-in answers with the user that
// CALNORO_FACEBOOK_USER names as "id,first name,last name,email,picture" (email and picture may be
// empty), and fails where it is not set.
using System;
using System.Linq;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using Host;
using Xamarin.Forms;
using Xamarin.Forms.Social.Data;

var phone = new Phone(args.Length > 0 ? args[0] : "http://127.0.0.1:5000");
if (Environment.GetEnvironmentVariable("CALNORO_FACEBOOK_USER")?.Split(',') is { Length: 5 } facebook)
    phone.FacebookUser = new FacebookUser(facebook[0], "", facebook[1], facebook[2], facebook[3] == "" ? null : facebook[3], facebook[4]);
var input = Console.In;
string line = null;
var reading = Task.Run(input.ReadLine);
phone.Start();
while (true)
{
    phone.WaitFor(() => phone.HasQuit || reading.IsCompleted, TimeSpan.FromDays(3650).TotalSeconds);
    if (phone.HasQuit || (line = reading.Result) == null)
        break;
    var words = line.Trim().Split(' ', 3);
    try
    {
        switch (words[0])
        {
            case "show":
                foreach (var text in Phone.Descendants(phone.Current).Select(element => element switch
                    {
                        Label label => "  " + (label.Text ?? label.FormattedText?.ToString()),
                        Button button => "  [" + button.Text + "]",
                        InputView entry => "  " + entry.StyleId + ": " + entry.Text,
                        ListView list => "  list: " + string.Join(" | ", list.ItemsSource?.Cast<object>().Select(item =>
                            item.GetType().GetProperty("title")?.GetValue(item) ?? item.GetType().GetProperty("post_title")?.GetValue(item)) ?? Enumerable.Empty<object>()),
                        _ => null,
                    }).Where(text => text != null))
                    Console.WriteLine(text);
                break;
            case "tap": phone.Tap(line.Trim().Substring(4)); break;
            case "type": phone.Type(words[1], words.Length > 2 ? words[2] : ""); break;
            case "enter": phone.Enter(words[1]); break;
            case "select": phone.Select(int.Parse(words[1])); break;
            case "swipe": phone.Do(() => Phone.Descendants(phone.Current).OfType<CarouselViewControl>().First().Position++); break;
            case "refresh": phone.Do(() => ((IListViewController)phone.List).SendRefreshing()); break;
            case "back": phone.Back(); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("CANNOT " + line + ": " + e.Message);
    }
    reading = Task.Run(input.ReadLine);
}
