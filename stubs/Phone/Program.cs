// The phone: starts the app as Android does and shows its screens as text; see Phone.cs.
var phone = Phone.Phone.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
Console.WriteLine(phone.Screen());
while (Console.ReadLine() is { } line && line.Trim() != "quit")
{
    var answer = phone.Do(line);
    if (phone.Looper.Crash != null)
    {
        Console.WriteLine(phone.Looper.Crash);
        return 1;
    }
    if (answer != null)
        Console.WriteLine(answer);
    Console.WriteLine(phone.Screen());
}
return 0;
