// The phone program (stubs/Device), not a stand-in: the interactive text phone. Starts the app (see
// AppLaunch.cs for the settings it reads), prints the first screen, then reads one command a line from
// standard input and prints the screen after each, until `quit` or the end of the input.
using System;
using System.Threading.Tasks;

namespace CalreRel.Device
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            bool prompt = !Console.IsInputRedirected;
            Phone phone;
            try { phone = await Phone.Start(); }
            catch (Exception e)
            {
                Console.Error.WriteLine("The phone could not start the app: " + e);
                return 1;
            }
            await using (phone)
            {
                Console.WriteLine(phone.Screen);
                if (prompt) Console.WriteLine(Phone.Help);
                while (true)
                {
                    if (prompt) Console.Write("> ");
                    var line = Console.ReadLine();
                    if (line == null || line.Trim() == "quit") break;
                    string output;
                    try { output = await phone.Do(line); }
                    catch (Exception e) { output = "error: " + e.GetType().Name + ": " + e.Message; }
                    Console.WriteLine(output);
                }
            }
            return 0;
        }
    }
}
