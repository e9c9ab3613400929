// Stand-in for the phone that hosts the app: a console program that starts the app and reads the
// screen commands (show, tap, type, swipe, back, wait) from standard input, one a line.
namespace DeviceHost
{
    public static class Program
    {
        public static void Main()
        {
            var host = Host.Start();
            string? line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    string answer = host.Run(line);
                    if (answer.Length > 0)
                    {
                        Console.WriteLine(answer.TrimEnd('\n'));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("cannot run '" + line + "': " + ex.Message);
                }
            }
            // The end of input ends the program once queued work is done.
            do
            {
                Thread.Sleep(500);
            }
            while (!Host.IsIdle);
        }
    }
}
