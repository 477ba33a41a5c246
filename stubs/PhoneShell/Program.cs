// Stand-in for the phone's shell: runs the app named on the command line, one command a line
// from standard input, and prints its screen to standard output.
using System;

static class Program
{
    static int Main(string[] args)
    {
        return Microsoft.Phone.PhoneHost.Run(args, Console.In, Console.Out);
    }
}
