// Stands in for the resource platform's servers as a program: starts Server on a port over a folder until Enter or the end of input.
using System;
using System.IO;

namespace ResourceServer
{
    public static class Program
    {
        // ResourceServer.exe [--port N] [--root FOLDER]   (defaults: 8090, ./ResourceServerData)
        public static int Main(string[] args)
        {
            int port = 8090;
            string root = Path.GetFullPath("ResourceServerData");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--root")
                {
                    root = Path.GetFullPath(args[i + 1]);
                }
            }
            Server server = Server.Start(root, port);
            server.Logged += Console.WriteLine;
            Console.WriteLine("Resource server at " + server.Url + " over " + root + " (Enter stops it)");
            Console.ReadLine();
            server.Stop();
            return 0;
        }
    }
}
