// stubs/Host: the stand-in for the Android host. Starts the app, prints its screen and takes
// commands, one a line, from standard input (see README).
using System;
using WelteNor.Host;

var driver = Driver.Start(Console.WriteLine);
Console.WriteLine(driver.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine($"> {line}");
    Console.WriteLine(driver.Run(line));
}
