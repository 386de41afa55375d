// The program's start: `dotnet run --project stubs/Player [--scene NAME] [commands-file]`.
// Starts the game at its first scene and runs typed commands from standard input or the file.
using System;
using System.IO;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = null, file = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else file = args[i];
            }
            var host = new Host(scene);
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            string line;
            while (!host.Quit && (line = input.ReadLine()) != null)
            {
                Console.Out.WriteLine("> " + line);
                string output = host.Command(line);
                if (output.Length > 0) Console.Out.Write(output.EndsWith("\n") ? output : output + "\n");
            }
            if (!host.Quit) host.Command("quit");
            return 0;
        }
    }
}
