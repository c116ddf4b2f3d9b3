// The start: stands in for the Unity player. It sets up the first scene and runs frames; nothing more.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("Player: started");
        return 0;
    }
}
