using System;
using UnityEngine;

/// <summary>
/// The console start: builds the scene, then plays it by the commands typed on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Player.Run(Console.In);
    }
}
