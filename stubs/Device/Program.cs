// The stand-in phone: starts the app's MainLauncher activity, then reads one command a line from standard input
// (type ID TEXT, click ID, check ID, menu TITLE, ok, back, screen) and prints the screen after each.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Widget;
using StandIn;

Phone.Quiet = 500;
Type launcher = typeof(Vizinhos.MainActivity).Assembly.GetTypes().First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
Phone.Run(() => Phone.Start(launcher));
Print();
string line;
while (Phone.Crash == null && Phone.Top != null && (line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    string rest = words.Length > 1 ? words[1] : "";
    string[] typed = rest.Split(' ', 2);
    try
    {
        switch (words[0])
        {
            case "type": Phone.Type(typed[0], typed.Length > 1 ? typed[1] : ""); break;
            case "click": Phone.Click(rest); break;
            case "check": Phone.Check(rest); break;
            case "menu": Phone.Menu(rest); break;
            case "ok": Phone.Ok(); break;
            case "back": Phone.Back(); break;
            case "screen": break;
            default: Console.WriteLine("Comandos: type ID TEXTO, click ID, check ID, menu TÍTULO, ok, back, screen"); continue;
        }
    }
    catch (ArgumentException e)
    {
        Console.WriteLine(e.Message);
        continue;
    }
    Print();
}
if (Phone.Crash != null)
    Console.WriteLine("O app parou: " + Phone.Crash);

void Print()
{
    Activity top = Phone.Top;
    Console.WriteLine(top == null ? "== (nenhuma atividade: o app terminou)" : $"== {top.GetType().Name}: {top.ActionBar.Title}");
    foreach (var view in top?.Views ?? new())
        Console.WriteLine($"  {view.Name}: " + view switch
        {
            RadioButton radio => (radio.Checked ? "(x) " : "( ) ") + radio.Text,
            TextView text => text.Text,
            _ => "[botão]",
        });
    if (top?.Menu.Items.Count > 0)
        Console.WriteLine("  menu: " + string.Join(" | ", top.Menu.Items.Select(item => item.Title)));
    var map = Phone.Map;
    if (map?.CameraPosition != null)
        Console.WriteLine(FormattableString.Invariant($"  mapa: câmera {map.CameraPosition.Target.Latitude}, {map.CameraPosition.Target.Longitude} zoom {map.CameraPosition.Zoom}"));
    foreach (var marker in map?.Markers ?? new())
        Console.WriteLine(FormattableString.Invariant($"  marcador \"{marker.Title}\" em {marker.Position.Latitude}, {marker.Position.Longitude} matiz {marker.Hue}"));
    if (Phone.Dialog != null)
        Console.WriteLine($"  diálogo: {Phone.Dialog.Title} | {Phone.Dialog.Message} | [{Phone.Dialog.Button}]");
    foreach (string uri in Phone.Opened)
        Console.WriteLine("  aberto no navegador: " + uri);
}
