// The stand-in phone's program: starts the app, prints its screen, then reads one touch per line
// from standard input and prints the screen after each.
using System;

namespace AndroidDevice
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    if (!phone.Command(line))
                        break;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("! " + (ex.InnerException ?? ex).Message);
                }
                Console.WriteLine(phone.Screen());
            }
        }
    }
}
