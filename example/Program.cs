using System;
using UnityStandIn;

/// <summary>
/// Does Unity's part: builds the scene, then runs the frames, shows the screen as text and takes
/// typed button names until the input ends or the game quits. Debug.Log goes to standard error.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Engine.Run(Console.In, Console.IsInputRedirected);
    }
}
