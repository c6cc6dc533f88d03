// Stand-in for the Android device: a console program; one command a line on standard input (see README.md).
using System;

namespace FieldServiceApp.Device
{
    public static class Program
    {
        public static void Main()
        {
            var session = new DeviceSession();
            Console.Write(session.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Console.Write(session.Execute(line));
            }
        }
    }
}
